using System;

namespace SyraZo.Internal
{
	/// <summary>
	/// Define a motor
	/// </summary>
	internal abstract class Motor
	{

		private int mStep = 0;
		/// <summary>
		/// Get and set current step
		/// </summary>
		public  int Step
		{
			get => mStep;
			// Every assignment is wrapped into [0, MaxStep); for example, with MaxStep 360,
			// assigning -10 stores 350.
			set => mStep = GetEnabledStep(value);
		}
		/// <summary>
		/// Get and set standard position step
		/// You can get if ineed 100% standard time position step without calling "UpdateStandardPositionStep".
		/// Because handUtils.getHand() set the step using the local time of the of the terminal. 
		/// If you want to update to the local time of SmartPhone or the above subMotor to let standardPositionStep interlock 
		/// so that gears like day of week and date are not xchanged. You need to call "UpdateStandardPositionStep".
		/// </summary>
		public int StandardPositionStep { get; protected set; } = 0;
		/// <summary>
		/// Get if hand is on standard position step
		/// </summary>
		public bool IsStepOnStandardPosition => Step == GetEnabledStep(StandardPositionStep);
		/// <summary>
		/// Get if add value of step on to move right(timer-setting)
		/// </summary>
		public virtual bool AddStepOnMoveRight => true;
		/// <summary>
		/// Get automatic hand set type that supported by the defintion file
		/// </summary>
		public virtual AutomaticHandSetType AutomaticHandSetType => AutomaticHandSetType.Unsupport;
		/// <summary>
		/// Get a set after automatic hand set that supported by the defintion file
		/// </summary>
		public virtual HandSetHour24AfterAutomatic HandSetHour24AfterAutomatic => null;
		/// <summary>
		/// Get a min step used by MoveRight
		/// </summary>
		public virtual int MinOneStep => 1;
		public abstract Hand[] Hands { get; }
		public abstract int MotorNum { get; }
		/// <summary>
		/// Set the step of the hand selecting position
		/// </summary>
		public abstract void SetSelectHandStep();

		private int mMaxRoundStep = -1;
		/// <summary>
		/// Get number of steps needed for once round of all stepgear
		/// </summary>
		public int MaxStep
		{
			get
			{
				// The value is computed once from Hands and cached; -1 means not yet computed.
				// Hands must be non-empty and fixed, or MaxStep is 0 or stale.
				if (mMaxRoundStep < 0)
				{
					int max = 0;
					foreach (Hand hand in Hands)
						if (max < hand.RoundStep)
							max = hand.RoundStep;
					mMaxRoundStep = max;
				}
				return mMaxRoundStep;
			}
		}
		/// <summary>
		/// Get amount of one base step for calculating torque of MoveHand and estimating torque
		/// For the same motor, the torque of MoveHand is increased if the value is small
		/// </summary>
		internal virtual int MoveHandBaseStep => MaxStep;
		/// <summary>
		/// Calculate enabled step by modulo operation
		/// For example, if the Hand's maximum step that can be driven is "maxEnabledStep", step 1.5 times larger than "maxEnabledStep" will become 0.5 times of it by modulo operation.
		/// </summary>
		/// <param name="step">step to calculate, you can set negative number</param>
		/// <returns>enabled step</returns>
		public int GetEnabledStep(int step) { return GetEnabledStep(step, MaxStep); }
		/// <summary>
		/// Calculate enabled step by modulo operation
		/// For example, if the Hand's maximum step that can be driven is "maxEnabledStep", step 1.5 times larger than "maxEnabledStep" will become 0.5 times of it by modulo operation.
		/// </summary>
		/// <param name="step">step to calculate, you can set negative number</param>
		/// <param name="maxStep">maximum enabled step, cannot to be zero or negativ number</param>
		/// <returns></returns>
		public static int GetEnabledStep(int step, int maxStep)
		{
			// C# % keeps the sign of the dividend, so a negative remainder is shifted up; for
			// example, -30 % 360 = -30, which becomes 330. A maxStep of zero throws.
			int enabledStep = step % maxStep;
			return enabledStep < 0 ? enabledStep + maxStep : enabledStep;
		}
		/// <summary>
		/// (Temporary implementation, currently only used in sample code) Get angle of hand
		/// </summary>
		/// <param name="hand">hand to get angle</param>
		/// <returns>angle (0 to +360 degrees(clockwise), 0 to -360 degrees(counter clockwise))</returns>
		public double GetAngle(Hand hand)
		{
			int maxStep = hand.RoundStep;
			// A negative difference gives a negative angle before the direction sign is applied.
			double angle = 360.0 * ((Step - hand.StepOnZeroAngle) % maxStep) / maxStep;
			return (hand.IsCW) ? angle : -angle;
		}
		/// <summary>
		/// Update StandardPositionStep
		/// </summary>
		/// <param name="htDateTime">HT DateTime</param>
		public virtual void UpdateStandardPositionStep(DateTime htDateTime)
		{
			StandardPositionStep = 0;
		}
		/// <summary>
		/// Get HandMoveController
		/// </summary>
		/// <param name="level">level</param>
		public virtual HandMoveController GetHandMoveController(HandMoveLevel level)
		{
			int baseStep = MinOneStep;
			int moveStep = baseStep;
			uint moveoMoveIntervalMillis = 1;
			int denomiatorOfMaxStep = 0;
			// Level2 moves one 4320th of the base, Level3 one 180th; other levels keep MinOneStep
			// at a 1 ms interval.
			if (level == HandMoveLevel.Level2)
				denomiatorOfMaxStep = 4320;
			else if (level == HandMoveLevel.Level3)
				denomiatorOfMaxStep = 180;

			if (denomiatorOfMaxStep > 0)
			{
				moveStep = MoveHandBaseStep / denomiatorOfMaxStep;
				// Rounds down to a multiple of MinOneStep, but never below one MinOneStep. For
				// example, with base 4320, Level3 and MinOneStep 1, the move is 24 steps.
				moveStep -= moveStep % baseStep;
				moveStep = Math.Max(moveStep, baseStep);
				float intervalMillis = (float)baseStep / ((float)MaxStep / (float)denomiatorOfMaxStep);
				intervalMillis = Math.Max(intervalMillis, 1);
				// The interval is clamped to the range 1–20 ms, then truncated to a whole number.
				intervalMillis = Math.Min(intervalMillis, 20);
				moveoMoveIntervalMillis = (uint)intervalMillis;
			}
			return new HandMoveController(this, moveStep, moveoMoveIntervalMillis);
		}
		/// <summary>
		/// Get hand set data
		/// </summary>
		/// <param name="commandId">command id</param>
		/// <param name="step">set step value</param>
		/// <returns>WatchSettingForHandSetData</returns>
		public virtual WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, int step)
		{
			WatchSettingForHandSetData watchSettingForHandSetData = new WatchSettingForHandSetData();
			watchSettingForHandSetData.Commands.Add(new HandSetCommand
			{
				CommandId = commandId,
				MotorNum = MotorNum,
				Counter = (uint)GetEnabledStep(step)
			});
			return watchSettingForHandSetData;
		}
		/// <summary>
		/// Get hand set data for drivings step below base value instead of base value
		/// </summary>
		/// <param name="commandId">command id</param>
		/// <param name="fromStep">start step</param>
		/// <param name="toStep">end step</param>
		/// <returns>WatchSettingForHandSetData</returns>
		public virtual WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, int fromStep, int toStep)
		{
			int diff = toStep - fromStep;
			// Targets a point past toStep by the same distance as from fromStep; for example,
			// 10→20 gives 30, wrapped.
			int hChgStep = GetEnabledStep(toStep + diff);
			return GetHandSetData(commandId, hChgStep);
		}
	}
}
