namespace SyraZo.Internal
{
	/// <summary>
	/// Define a hand that can be driven by the motor
	/// </summary>
	internal sealed class Hand
	{
		/// <summary>
		/// Get hand type
		/// </summary>
		public HandType HandType { get; }
		/// <summary>
		/// Get the number of steps required for one round of driving the hand
		/// </summary>
		public int RoundStep { get; }
		/// <summary>
		/// Set and get the direction to normally drive the hand(Clockwise: true, Counter clockwise: false)
		/// </summary>
		public bool IsCW { get; set; } = true;
		/// <summary>
		/// Set and get step of hand pointing to 0 degree
		/// </summary>
		public int StepOnZeroAngle { get; set; } = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="handType">hand type</param>
		/// <param name="roundStep">number of steps needede for one round of hand</param>
		public Hand(HandType handType, int roundStep)
		{
			// RoundStep must be positive, since Motor uses it as a modulo divisor.
			HandType = handType;
			RoundStep = roundStep;
		}
	}
}
