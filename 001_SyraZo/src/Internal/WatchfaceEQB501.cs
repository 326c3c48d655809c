/*
 * Describes the EQB-501 movement as five motors that drive shared static Hand objects. Each
 * motor's MaxStep is the largest RoundStep among its hands, and its MotorNum equals its index in
 * Motors. The function hand and the date wheel work as a pair. FunctionMotor inherits
 * DatewheelMotor's single-step GetHandSetData, so any date wheel step goes out as two commands: a
 * fine counter for motor 3 and a date index for motor 4. The Hand objects are static and mutable,
 * so setting IsCW or StepOnZeroAngle on one changes it for every instance of this watchface.
 */
using System;

namespace SyraZo.Internal
{
	/// <summary>
	/// Definitions of STEP-GEAR, subgear and hands arrangement etc. for EQB-501
	/// </summary>
	internal class WatchfaceEQB501 : Watchface
	{
		private class HomeTimeSecondMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeSecondHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 0;

			public override void SetSelectHandStep()
			{
				// With the 60-step second hand this gives 60 * 34 / 60 = 34.
				Step = HomeTimeSecondHand.RoundStep * 34 / 60;
			}
		}

		private class HomeTimeMinuteHourMotor : Motor
		{
			private Hand[] mHands = new Hand[]
			{
				HomeTimeMinuteHand,
				HomeTimeHour12Hand,
				HomeTimeHour24Hand,
			};
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			/// <summary>
			/// Speed is scaled by the 12-hour hand's 4320 steps instead of MaxStep 8640, so
			/// GetHandMoveController's Level3 moves 4320 / 180 = 24 steps at a time rather than 48.
			/// </summary>
			internal override int MoveHandBaseStep => HomeTimeHour12Hand.RoundStep;

			public override void SetSelectHandStep()
			{
				const long secondTimeAdjust = 22 * 3600 + 9 * 60 + 34;  // 22hour 9min 34sec.
				// MaxStep is 8640 here, set by the 24-hour hand; the long constant keeps the
				// product 64-bit, and 8640 * 79774 / 86400 truncates 7977.4 to 7977.
				Step = (int)(MaxStep * secondTimeAdjust / 24 / 3600);
			}

			public override void UpdateStandardPositionStep(DateTime htDateTime)
			{
				// If day of week used, day of week index is hour12Hand index and day index is hour12Hand index + 1
				int hour12HandIndex = htDateTime.Hour;
				// One minute-hand round of 360 steps per hour index plus one, wrapped to 8640:
				// hour 13 gives 360 * 14 = 5040, and hour 23 gives 8640, which wraps to 0.
				StandardPositionStep = GetEnabledStep(HomeTimeMinuteHand.RoundStep * (hour12HandIndex + 1));
			}
		}

		private class WorldTimeMotor : Motor
		{
			private Hand[] mHands = new Hand[]
			{
				WorldTimeMinuteHand,
				WorldTimeHour12Hand,
				WorldTimeHour24Hand,
			};
			public override Hand[] Hands => mHands;
			public override int MotorNum => 2;
			internal override int MoveHandBaseStep => WorldTimeHour12Hand.RoundStep;

			public override void SetSelectHandStep()
			{
				const long secondTimeAdjust = 22 * 3600 + 36 * 60; // 22hour 36min 0sec.
				// 1440 * 81360 / 86400 = 1356 exactly.
				Step = (int)(MaxStep * secondTimeAdjust / 24 / 3600);
			}
		}

		private class FunctionMotor : DatewheelMotor
		{
			private Hand[] mHands = new Hand[]
			{
				FunctionHand,
			};
			public override Hand[] Hands => mHands;
			public override int MotorNum => FunctionMotorNum;
			/// <summary>
			/// Replaces the inherited 360 so this motor's hand moves one step at a time.
			/// </summary>
			public override int MinOneStep => 1;

			public override void SetSelectHandStep()
			{
				// 240 - 5 = 235, measured from the function hand's zero-angle step.
				Step = 240 - FunctionHand.StepOnZeroAngle;
			}

			public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId,
				int fromStep, int toStep)
			{
				int functionHandRoundStep = FunctionHand.RoundStep;
				int functionHandHalfRoundStep = functionHandRoundStep / 2;

				// fromStep is shifted by whole 360-step rounds to the congruent value in (toStep -
				// 180, toStep + 180], so diff lies in [-180, 180) and takes the shorter way round;
				// from 350 to 10 gives fromStep -10 and diff 20, from 10 to 350 gives fromStep 370
				// and diff -20.
				int fromHandSetTime = toStep - functionHandHalfRoundStep;
				fromStep = GetEnabledStep(fromStep, functionHandRoundStep) - functionHandRoundStep;
				while (fromStep <= fromHandSetTime)
					fromStep += functionHandRoundStep;
				int diff = toStep - fromStep;
				// toStep + diff overshoots the target by the distance moved and wraps to the date
				// wheel's 133920 steps, giving 30 and 330 for the two cases above; the single-step
				// overload called next is DatewheelMotor's.
				int hChgStep = GetEnabledStep(toStep + diff, DatewheelHand.RoundStep);
				return GetHandSetData(commandId, hChgStep);
			}
		}

		private class DatewheelMotor : Motor
		{
			public const int FunctionMotorNum = 3;
			public const int DatewheelMotorNum = 4;
			private Hand[] mHands = new Hand[]
			{
				DatewheelHand,
			};
			public override Hand[] Hands => mHands;
			public override int MotorNum => DatewheelMotorNum;
			/// <summary>
			/// Moves count in whole function-hand rounds, so GetHandMoveController rounds the
			/// Level3 step of 133920 / 180 = 744 down to 720.
			/// </summary>
			public override int MinOneStep => FunctionHand.RoundStep;

			public override void SetSelectHandStep()
			{
				Step = DatewheelHand.StepOnZeroAngle;
			}

			public override void UpdateStandardPositionStep(DateTime htDateTime)
			{
				int day = htDateTime.Day;
				// 133920 / 31 = 4320 steps per date, plus 2010: day 1 gives 2010 and day 31 gives
				// 131610, both within one round.
				StandardPositionStep = DatewheelHand.RoundStep * (day - 1) / 31 + DatewheelHand.StepOnZeroAngle;
			}

			public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, int step)
			{
				// Step 23610 sends counter 23610 mod 4320 = 2010 to motor 3 and 23610 / 4320 = 5
				// to motor 4.
				int stepPerDate = DatewheelHand.RoundStep / 31;
				WatchSettingForHandSetData watchSettingForHandSetData = new WatchSettingForHandSetData();
				watchSettingForHandSetData.Commands.Add(new HandSetCommand
				{
					CommandId = commandId,
					MotorNum = FunctionMotorNum,
					Counter = (uint)GetEnabledStep(step, stepPerDate)
				});
				watchSettingForHandSetData.Commands.Add(new HandSetCommand
				{
					CommandId = commandId,
					MotorNum = DatewheelMotorNum,
					Counter = (uint)(step / stepPerDate)
				});
				return watchSettingForHandSetData;
			}
		}

		private static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 4320);
		private static readonly Hand HomeTimeHour24Hand = new Hand(HandType.HomeTimeHour24, 8640);
		private static readonly Hand WorldTimeMinuteHand = new Hand(HandType.WorldTimeMinute, 60);
		private static readonly Hand WorldTimeHour12Hand = new Hand(HandType.WorldTimeHour12, 720);
		private static readonly Hand WorldTimeHour24Hand = new Hand(HandType.WorldTimeHour24, 1440);
		private static readonly Hand FunctionHand = new Hand(HandType.Function1, 360) { StepOnZeroAngle = 5 };
		/// <summary>
		/// Counter-clockwise, so GetAngle returns negative angles for this hand.
		/// </summary>
		private static readonly Hand DatewheelHand = new Hand(HandType.Datewheel, 133920) { IsCW = false, StepOnZeroAngle = 2010 };
		private Motor[] mMotors = new Motor[]
		{
			new HomeTimeSecondMotor(),
			new HomeTimeMinuteHourMotor(),
			new WorldTimeMotor(),
			new FunctionMotor(),
			new DatewheelMotor(),
		};
		/// <summary>
		/// Array order matches MotorNum 0 to 4.
		/// </summary>
		public override Motor[] Motors => mMotors;
	}
}
