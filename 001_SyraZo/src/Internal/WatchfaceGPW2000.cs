/*
 * Describes the GPW-2000 movement as seven motors that drive shared static Hand objects. Each
 * motor's MaxStep is the largest RoundStep among its hands, and its MotorNum equals its index in
 * Motors. The three home time motors report fully automatic hand setting; the others keep the base
 * Unsupport type. Function hand and date wheel positions go out as one pair of commands:
 * FunctionMotor reuses DatewheelMotor's single-step GetHandSetData, which splits a date wheel step
 * into a counter for motor 4 and a date index for motor 5. Each SetSelectHandStep puts its motor
 * at a fixed hand-selecting step.
 */
using System;

namespace SyraZo.Internal
{
	/// <summary>
	/// Definitions of STEP-GEAR, subgear and hands arrangement etc. for GPW-2000
	/// </summary>
	internal class WatchfaceGPW2000 : Watchface
	{
		private static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);
		private static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 360);
		private static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 360);
		private static readonly Hand HomeTimeHour24Hand = new Hand(HandType.HomeTimeHour24, 720);
		private static readonly Hand WorldTimeMinuteHand = new Hand(HandType.WorldTimeMinute, 60);
		private static readonly Hand WorldTimeHour12Hand = new Hand(HandType.WorldTimeHour12, 720);
		private static readonly Hand WorldTimeHour24Hand = new Hand(HandType.WorldTimeHour24, 1440);
		private static readonly Hand FunctionHand = new Hand(HandType.Function1, 60);
		/// <summary>
		/// 22320 steps make 31 dates of 720 steps each.
		/// </summary>
		private static readonly Hand DatewheelHand = new Hand(HandType.Datewheel, 22320);
		/// <summary>
		/// Counter-clockwise, so GetAngle returns negative angles for the disc.
		/// </summary>
		private static readonly Hand FunctionDisc = new Hand(HandType.FunctionDisc1, 2400) { IsCW = false };

		private class HomeTimeSecondMotor : Motor
		{
			private Hand[] mHands = new Hand[] { HomeTimeSecondHand };
			public override Hand[] Hands => mHands;
			public override int MotorNum => 0;
			public override AutomaticHandSetType AutomaticHandSetType => AutomaticHandSetType.AllAutomatic;

			public override void SetSelectHandStep()
			{
				// 60 * 36 / 60 = 36.
				Step = MaxStep * 36 / 60;
			}
		}

		private class HomeTimeMinuteMotor : Motor
		{
			private Hand[] mHands = new Hand[]
			{
				HomeTimeMinuteHand,
			};
			public override Hand[] Hands => mHands;
			public override int MotorNum => 1;
			public override AutomaticHandSetType AutomaticHandSetType => AutomaticHandSetType.AllAutomatic;

			public override void SetSelectHandStep()
			{
				const long secondTimeAdjust = 8 * 60 + 36;  // 8 min 36 sec.
				// 360 * 516 / 3600 truncates 51.6 to 51.
				Step = (int)(MaxStep * secondTimeAdjust / 3600);
			}
		}

		private class HomeTimeHourMotor : Motor
		{
			private Hand[] mHands = new Hand[]
			{
				HomeTimeHour12Hand,
				HomeTimeHour24Hand,
			};
			public override Hand[] Hands => mHands;
			public override int MotorNum => 2;
			public override AutomaticHandSetType AutomaticHandSetType => AutomaticHandSetType.AllAutomatic;

			public override void SetSelectHandStep()
			{
				const long secondTimeAdjust = 22 * 3600 + 8 * 60 + 36;  // 22hour 8min 36sec.
				// MaxStep is 720, set by the 24-hour hand: 720 * 79716 / 86400 truncates 664.3 to
				// 664.
				Step = (int)(MaxStep * secondTimeAdjust / 24 / 3600);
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
			public override int MotorNum => 3;
			/// <summary>
			/// Speed uses the 12-hour hand's 720 steps rather than MaxStep 1440, so
			/// GetHandMoveController's Level3 moves 720 / 180 = 4 steps at a time instead of 8.
			/// </summary>
			internal override int MoveHandBaseStep => WorldTimeHour12Hand.RoundStep;

			public override void SetSelectHandStep()
			{
				const long secondTimeAdjust = 13 * 3600 + 8 * 60;  // 13hour 8min 0sec.
				// 1440 * 47280 / 86400 = 788 exactly.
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
			/// Replaces the inherited 60 so the function hand moves one step at a time.
			/// </summary>
			public override int MinOneStep => 1;

			public override void SetSelectHandStep()
			{
				Step = 42;
			}

			public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, 
				int fromStep, int toStep)
			{
				int functionHandRoundStep = FunctionHand.RoundStep;
				int functionHandHalfRoundStep = functionHandRoundStep / 2;

				// fromStep is shifted by whole 60-step rounds to the congruent value just above
				// toStep - 30, so diff lies in [-30, 30) along the shorter way: from 55 to 5 gives
				// fromStep -5 and diff 10.
				int fromHandSetTime = toStep - functionHandHalfRoundStep;
				fromStep = GetEnabledStep(fromStep, functionHandRoundStep) - functionHandRoundStep;
				while (fromStep <= fromHandSetTime)
					fromStep += functionHandRoundStep;
				int diff = toStep - fromStep;
				// toStep + diff overshoots the target by the distance moved and wraps to 22320.
				// The 55 to 5 case gives 15, which the DatewheelMotor overload sends as counter 15
				// to motor 4 and 0 to motor 5.
				int hChgStep = GetEnabledStep(toStep + diff, DatewheelHand.RoundStep);
				return GetHandSetData(commandId, hChgStep);
			}
		}

		private class DatewheelMotor : Motor
		{
			public const int FunctionMotorNum = 4;
			public const int DatewheelMotorNum = 5;
			private Hand[] mHands = new Hand[]
			{
				DatewheelHand,
			};
			public override Hand[] Hands => mHands;
			public override int MotorNum => DatewheelMotorNum;
			/// <summary>
			/// Moves count in whole 60-step function-hand rounds, so GetHandMoveController's Level3
			/// step of 22320 / 180 = 124 is rounded down to 120.
			/// </summary>
			public override int MinOneStep => FunctionHand.RoundStep;

			public override void SetSelectHandStep()
			{
				// 720 steps per date times 4 gives 2880.
				Step = (DatewheelHand.RoundStep / 31) * 4;
			}

			public override void UpdateStandardPositionStep(DateTime htDateTime)
			{
				int day = htDateTime.Day;
				// 720 steps per date with no zero offset: day 15 gives 720 * 14 = 10080.
				StandardPositionStep = DatewheelHand.RoundStep * (day - 1) / 31;
			}

			public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, int step)
			{
				// 22320 / 31 = 720; step 10110 sends 10110 mod 720 = 30 to the function motor and
				// 10110 / 720 = 14 to the date wheel motor.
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

		private class FunctionDiscMotor : Motor
		{
			private Hand[] mHands = new Hand[]
			{
				FunctionDisc,
			};
			public override Hand[] Hands => mHands;
			/// <summary>
			/// Only this motor in the watchface reports false here.
			/// </summary>
			public override bool AddStepOnMoveRight => false;
			public override int MotorNum => 6;

			public override void SetSelectHandStep()
			{
				// 1840 of the disc's 2400 steps.
				Step = 1840;
			}
		}

		private Motor[] mMotors = new Motor[]
		{
			new HomeTimeSecondMotor(),
			new HomeTimeMinuteMotor(),
			new HomeTimeHourMotor(),
			new WorldTimeMotor(),
			new FunctionMotor(),
			new DatewheelMotor(),
			new FunctionDiscMotor(),
		};
		/// <summary>
		/// Array order matches MotorNum 0 to 6.
		/// </summary>
		public override Motor[] Motors => mMotors;
	}
}
