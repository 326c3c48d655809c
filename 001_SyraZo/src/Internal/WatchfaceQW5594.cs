/*
 * Describes a five-motor movement: home-time second, minute and 12-hour hands, a function hand,
 * and a function disc. Each motor fixes its MotorNum, its single hand, and the Step fraction of
 * MaxStep that SetSelectHandStep assigns. The disc is the only hand here marked not clockwise.
 */
namespace SyraZo.Internal
{
	/// <summary>Hand and motor layout for GG-B100 and PRT-B50.</summary>
	internal class WatchfaceQW5594 : Watchface
	{
		private static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 360);
		private static readonly Hand FunctionHand = new Hand(HandType.Function1, 60);
		/// <summary>
		/// The disc is given 2400, and IsCW is set to false in the initializer. Because the field
		/// is static, that setting holds for every instance of this class.
		/// </summary>
		private static readonly Hand FunctionDisc = new Hand(HandType.FunctionDisc1, 2400) { IsCW = false };

		private class HomeTimeSecondMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeSecondHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 0;
			public override void SetSelectHandStep() => Step = MaxStep * 36 / 60;
		}

		private class HomeTimeMinuteMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeMinuteHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			public override void SetSelectHandStep() => Step = MaxStep * (8 * 60 + 36) / 3600;  // 8 min 36 sec.
		}

		private class HomeTimeHourMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeHour12Hand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 2;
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
			public override int MotorNum => 3;
			public override void SetSelectHandStep() => Step = MaxStep * 42 / 60;
		}

		private class FunctionDiscMotor : Motor
		{
			private Hand[] mHands = new Hand[] { FunctionDisc };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 4;
			/// <summary>
			/// Only the disc motor overrides AddStepOnMoveRight, turning it off, and its selection
			/// Step is 0.
			/// </summary>
			public override bool AddStepOnMoveRight => false;
			public override void SetSelectHandStep() => Step = 0;
		}

		private Motor[] mMotors = new Motor[]
		{
			new HomeTimeSecondMotor(),
			new HomeTimeMinuteMotor(),
			new HomeTimeHourMotor(),
			new FunctionMotor(),
			new FunctionDiscMotor(),
		};
		public override Motor[] Motors => mMotors;
	}
}
