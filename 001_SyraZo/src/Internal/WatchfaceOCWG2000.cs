/*
 * Describes the OCW-G2000 movement as six motors and the hands each one drives, exposed through
 * the Motors override. Each nested motor fixes its MotorNum, its hands, and the Step that
 * SetSelectHandStep assigns as a fraction of MaxStep. The datewheel motor also sets
 * StandardPositionStep from the home-time date. The Hand objects are static, so every instance of
 * this class shares them, while each instance builds its own motors.
 */
using System;

namespace SyraZo.Internal
{
	/// <summary>Hand and motor layout for OCW-G2000, laid out like the other GPS models GPW-2000 and MRG-G2000.</summary>
	internal class WatchfaceOCWG2000 : Watchface
	{
		/// <summary>
		/// The number given with each hand varies by hand: 60 for the second hand, 360 for the
		/// home-time minute hand and 1440 for the world-time 24-hour hand.
		/// </summary>
		private static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 360);
		private static readonly Hand HomeTimeHour24Hand = new Hand(HandType.HomeTimeHour24, 720);
		private static readonly Hand WorldTimeMinuteHand = new Hand(HandType.WorldTimeMinute, 60);
		private static readonly Hand WorldTimeHour12Hand = new Hand(HandType.WorldTimeHour12, 720);
		private static readonly Hand WorldTimeHour24Hand = new Hand(HandType.WorldTimeHour24, 1440);
		private static readonly Hand FunctionHand = new Hand(HandType.Function1, 60);
		private static readonly Hand DatewheelHand = new Hand(HandType.Datewheel, 31);

		private class HomeTimeSecondMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeSecondHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 0;
			/// <summary>
			/// Only the three home-time motors here declare AllAutomatic; the world-time, function
			/// and datewheel motors keep the base Motor's value.
			/// </summary>
			public override AutomaticHandSetType AutomaticHandSetType => AutomaticHandSetType.AllAutomatic;
			public override void SetSelectHandStep() => Step = MaxStep * 36 / 60;
		}

		private class HomeTimeMinuteMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeMinuteHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			public override AutomaticHandSetType AutomaticHandSetType => AutomaticHandSetType.AllAutomatic;
			public override void SetSelectHandStep() => Step = MaxStep * (8 * 60 + 36) / 3600;  // 8 min 36 sec.
		}

		private class HomeTimeHourMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeHour12Hand, HomeTimeHour24Hand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 2;
			public override AutomaticHandSetType AutomaticHandSetType => AutomaticHandSetType.AllAutomatic;
			/// <summary>
			/// 22 h 8 min is 79,680 of the 86,400 seconds in a day, so Step is about 92% of
			/// MaxStep. The 22L keeps the product in long until the division, and the cast
			/// truncates the result back to int.
			/// </summary>
			public override void SetSelectHandStep() => Step = (int)(MaxStep * (22L * 3600 + 8 * 60) / (24 * 3600));  // 22 hour 8 min.
		}

		private class WorldTimeMotor : Motor
		{
			private Hand[] mHands = new Hand[] { WorldTimeMinuteHand, WorldTimeHour12Hand, WorldTimeHour24Hand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 3;
			/// <summary>
			/// This motor carries three hands, and its moves are based on the RoundStep of the
			/// 12-hour world-time hand.
			/// </summary>
			internal override int MoveHandBaseStep => WorldTimeHour12Hand.RoundStep;
			public override void SetSelectHandStep() => Step = (int)(MaxStep * (13L * 3600 + 8 * 60) / (24 * 3600));  // 13 hour 8 min.
		}

		private class FunctionMotor : Motor
		{
			private Hand[] mHands = new Hand[] { FunctionHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 4;
			public override void SetSelectHandStep() => Step = MaxStep * 42 / 60;
		}

		private class DatewheelMotor : Motor
		{
			private Hand[] mHands = new Hand[] { DatewheelHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 5;
			public override void SetSelectHandStep() => Step = 0;
			/// <summary>
			/// Day 1 gives 0, and day 31 gives RoundStep * 30 / 31 after truncation.
			/// </summary>
			public override void UpdateStandardPositionStep(DateTime htDateTime) => StandardPositionStep = DatewheelHand.RoundStep * (htDateTime.Day - 1) / 31;
		}

		/// <summary>
		/// The MotorNum values run 0 to 5 in the same order as this array.
		/// </summary>
		private Motor[] mMotors = new Motor[]
		{
			new HomeTimeSecondMotor(),
			new HomeTimeMinuteMotor(),
			new HomeTimeHourMotor(),
			new WorldTimeMotor(),
			new FunctionMotor(),
			new DatewheelMotor(),
		};
		public override Motor[] Motors => mMotors;
	}
}
