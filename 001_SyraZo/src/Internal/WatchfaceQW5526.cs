/*
 * Describes a four-motor movement with separate motors for the home-time second, minute and hour
 * hands, plus a datewheel. The hour motor carries both the 12-hour and 24-hour hands. Each motor
 * fixes its MotorNum, its hands, and the Step fraction of MaxStep that SetSelectHandStep assigns.
 * The datewheel motor also derives StandardPositionStep from the day of the home-time date.
 */
using System;

namespace SyraZo.Internal
{
	/// <summary>Hand and motor layout for MRG-B1000, OCW-S4000, MTG-B1000, OCW-T3000 and GBD-200.</summary>
	internal class WatchfaceQW5526 : Watchface
	{
		private static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 360);
		private static readonly Hand HomeTimeHour24Hand = new Hand(HandType.HomeTimeHour24, 720);
		private static readonly Hand DatewheelHand = new Hand(HandType.Datewheel, 31);

		private class HomeTimeSecondMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeSecondHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 0;
			/// <summary>
			/// 36/60 puts Step at 60% of MaxStep; with a MaxStep of 120, Step is 72.
			/// </summary>
			public override void SetSelectHandStep() => Step = MaxStep * 36 / 60;
		}

		private class HomeTimeMinuteMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeMinuteHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			/// <summary>
			/// 8 min 36 s is 516 of 3,600 seconds, so Step is about 14.3% of MaxStep.
			/// </summary>
			public override void SetSelectHandStep() => Step = MaxStep * (8 * 60 + 36) / 3600;  // 8 min 36 sec.
		}

		private class HomeTimeHourMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeHour12Hand, HomeTimeHour24Hand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 2;
			/// <summary>
			/// 22 h 8 min is 79,680 of 86,400 seconds, so Step is about 92% of MaxStep, computed in
			/// long.
			/// </summary>
			public override void SetSelectHandStep() => Step = (int)(MaxStep * (22L * 3600 + 8 * 60) / (24 * 3600));  // 22 hour 8 min.
		}

		private class DatewheelMotor : Motor
		{
			private Hand[] mHands = new Hand[] { DatewheelHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 3;
			public override void SetSelectHandStep() => Step = 0;
			/// <summary>
			/// Day 1 gives 0, and each later day adds about RoundStep / 31, truncated.
			/// </summary>
			public override void UpdateStandardPositionStep(DateTime htDateTime) => StandardPositionStep = DatewheelHand.RoundStep * (htDateTime.Day - 1) / 31;
		}

		public WatchfaceQW5526(WatchConstants.WatchModel watchModel) { }

		private Motor[] mMotors = new Motor[]
		{
			new HomeTimeSecondMotor(),
			new HomeTimeMinuteMotor(),
			new HomeTimeHourMotor(),
			new DatewheelMotor(),
		};
		public override Motor[] Motors => mMotors;
	}
}
