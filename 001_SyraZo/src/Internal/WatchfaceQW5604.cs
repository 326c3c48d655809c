/*
 * Describes a four-motor movement in which one motor carries the home-time minute, 12-hour and
 * 24-hour hands. Beside it are a second-hand motor, a function motor and a datewheel. Each motor
 * fixes its MotorNum, its hands, and the Step fraction of MaxStep that SetSelectHandStep assigns.
 * The datewheel motor also derives StandardPositionStep from the home-time day.
 */
using System;

namespace SyraZo.Internal
{
	/// <summary>Hand and motor layout for EQB-1000, laid out like EQB-501.</summary>
	internal class WatchfaceQW5604 : Watchface
	{
		private static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 4320);
		/// <summary>
		/// The 24-hour hand is given 8640, twice the 4320 of the 12-hour hand that shares its
		/// motor.
		/// </summary>
		private static readonly Hand HomeTimeHour24Hand = new Hand(HandType.HomeTimeHour24, 8640);
		private static readonly Hand FunctionHand = new Hand(HandType.Function1, 360);
		private static readonly Hand DatewheelHand = new Hand(HandType.Datewheel, 31);

		private class HomeTimeSecondMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeSecondHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 0;
			public override void SetSelectHandStep() => Step = MaxStep * 36 / 60;
		}

		private class HomeTimeMinuteHourMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeMinuteHand, HomeTimeHour12Hand, HomeTimeHour24Hand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			/// <summary>
			/// The moves of this three-hand motor are based on the RoundStep of the 12-hour hand.
			/// </summary>
			internal override int MoveHandBaseStep => HomeTimeHour12Hand.RoundStep;
			/// <summary>
			/// Although the motor carries the minute hand, its selection Step uses a day scale:
			/// 79,680 of 86,400 seconds, about 92% of MaxStep.
			/// </summary>
			public override void SetSelectHandStep() => Step = (int)(MaxStep * (22L * 3600 + 8 * 60) / (24 * 3600));  // 22 hour 8 min.
		}

		private class FunctionMotor : Motor
		{
			private Hand[] mHands = new Hand[] { FunctionHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 2;
			/// <summary>
			/// The function hand is given 360, but its selection Step is still 42/60 of MaxStep,
			/// which is 70%.
			/// </summary>
			public override void SetSelectHandStep() => Step = MaxStep * 42 / 60;
		}

		private class DatewheelMotor : Motor
		{
			private Hand[] mHands = new Hand[] { DatewheelHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 3;
			public override void SetSelectHandStep() => Step = 0;
			/// <summary>
			/// Day 1 gives 0, and day 31 gives RoundStep * 30 / 31 after truncation.
			/// </summary>
			public override void UpdateStandardPositionStep(DateTime htDateTime) => StandardPositionStep = DatewheelHand.RoundStep * (htDateTime.Day - 1) / 31;
		}

		private Motor[] mMotors = new Motor[]
		{
			new HomeTimeSecondMotor(),
			new HomeTimeMinuteHourMotor(),
			new FunctionMotor(),
			new DatewheelMotor(),
		};
		public override Motor[] Motors => mMotors;
	}
}
