/*
 * Describes a two-motor movement with no second hand. Motor 0 carries both the minute and 12-hour
 * hands, and motor 1 carries the function hand. Each motor fixes the Step fraction of MaxStep that
 * SetSelectHandStep assigns.
 */
namespace SyraZo.Internal
{
	/// <summary>Hand and motor layout for GBA-800, BSA-B100 and GMA-B800.</summary>
	internal class WatchfaceQW5554 : Watchface
	{
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 4320);
		private static readonly Hand FunctionHand = new Hand(HandType.Function1, 60);

		private class HomeTimeMinuteHourMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeMinuteHand, HomeTimeHour12Hand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 0;
			/// <summary>
			/// 10 h 8 min on a 12-hour scale is 36,480 of 43,200 seconds, so Step is about 84% of
			/// MaxStep.
			/// </summary>
			public override void SetSelectHandStep() => Step = (int)(MaxStep * (10L * 3600 + 8 * 60) / (12 * 3600));  // 10 hour 8 min.
		}

		private class FunctionMotor : Motor
		{
			private Hand[] mHands = new Hand[] { FunctionHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			public override void SetSelectHandStep() => Step = MaxStep * 42 / 60;
		}

		private Motor[] mMotors = new Motor[]
		{
			new HomeTimeMinuteHourMotor(),
			new FunctionMotor(),
		};
		public override Motor[] Motors => mMotors;
	}
}
