/*
 * Describes the GST-B100 movement as four motors: home-time second, one motor carrying both the
 * minute and 12-hour hands, function, and datewheel. Each motor fixes its MotorNum, its hands, and
 * the Step fraction of MaxStep that SetSelectHandStep assigns. Only the datewheel motor also
 * derives StandardPositionStep from the home-time day.
 */
using System;

namespace SyraZo.Internal
{
	/// <summary>Hand and motor layout for GST-B100.</summary>
	internal class WatchfaceQW5513 : Watchface
	{
		private static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		/// <summary>
		/// The 12-hour hand is given 4320 here, against 360 for the minute hand that shares motor 1
		/// with it.
		/// </summary>
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 4320);
		private static readonly Hand FunctionHand = new Hand(HandType.Function1, 60);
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
			private Hand[] mHands = new Hand[] { HomeTimeMinuteHand, HomeTimeHour12Hand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			/// <summary>
			/// 10 h 8 min is 36,480 of 43,200 seconds, so Step is about 84% of MaxStep. It is
			/// computed in long and truncated by the cast.
			/// </summary>
			public override void SetSelectHandStep() => Step = (int)(MaxStep * (10L * 3600 + 8 * 60) / (12 * 3600));  // 10 hour 8 min.
		}

		private class FunctionMotor : Motor
		{
			private Hand[] mHands = new Hand[] { FunctionHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 2;
			public override void SetSelectHandStep() => Step = MaxStep * 42 / 60;
		}

		private class DatewheelMotor : Motor
		{
			private Hand[] mHands = new Hand[] { DatewheelHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 3;
			public override void SetSelectHandStep() => Step = 0;
			/// <summary>
			/// On day 15 this gives RoundStep * 14 / 31, truncated; on day 1 it gives 0.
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
