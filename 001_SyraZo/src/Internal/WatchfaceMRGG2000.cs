/*
 * Describes the MRG-G2000 movement as seven motors over shared static Hand objects. The hand round
 * steps, motor numbers and hand-setting arithmetic are the same as in the GPW-2000 definitions;
 * only the function hand's and the function disc's hand-selecting steps differ. Each motor's
 * MaxStep is the largest RoundStep among its hands, and its MotorNum equals its index in Motors.
 * The three home time motors report fully automatic hand setting. Date positions go out as a
 * command pair: FunctionMotor inherits DatewheelMotor's single-step GetHandSetData, which splits a
 * date wheel step into a fine counter for motor 4 and a date index for motor 5.
 */
using System;

namespace SyraZo.Internal
{
    /// <summary>
    /// Each instance builds its own Motors array, but the Hand objects below are static and
    /// mutable, so setting IsCW or StepOnZeroAngle on one changes it for every instance.
    /// </summary>
    internal class WatchfaceMRGG2000 : Watchface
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
        /// Counter-clockwise, so GetAngle gives the disc negative angles.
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
                // 360 * 516 / 3600 = 51.6, truncated to 51; the long constant makes the arithmetic
                // 64-bit.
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
            /// Scaling by 720 rather than MaxStep 1440 makes GetHandMoveController's Level3 move 4
            /// steps at a time. At Level2, 720 / 4320 rounds to 0 and is raised to 1 step with a 3
            /// ms interval.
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
            /// Replaces the 60 inherited from DatewheelMotor, so moves use single steps.
            /// </summary>
            public override int MinOneStep => 1;

            public override void SetSelectHandStep()
            {
                // 52 of the function hand's 60 steps.
                Step = 52;
            }

            public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId,
                int fromStep, int toStep)
            {
                int functionHandRoundStep = FunctionHand.RoundStep;
                int functionHandHalfRoundStep = functionHandRoundStep / 2;

                // fromStep is moved by whole 60-step rounds to the congruent value in (toStep -
                // 30, toStep + 30], so diff takes the shorter way: from 5 to 55 gives fromStep 65
                // and diff -10.
                int fromHandSetTime = toStep - functionHandHalfRoundStep;
                fromStep = GetEnabledStep(fromStep, functionHandRoundStep) - functionHandRoundStep;
                while (fromStep <= fromHandSetTime)
                    fromStep += functionHandRoundStep;
                int diff = toStep - fromStep;
                // The target is overshot by diff and wrapped to 22320. The 5 to 55 case yields 45,
                // which the DatewheelMotor overload sends as counter 45 to motor 4 and 0 to motor
                // 5.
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
            /// Moves count in whole 60-step function-hand rounds, so GetHandMoveController raises
            /// the Level2 step of 22320 / 4320 = 5 to 60.
            /// </summary>
            public override int MinOneStep => FunctionHand.RoundStep;

            public override void SetSelectHandStep()
            {
                // Four dates of 720 steps: 2880.
                Step = (DatewheelHand.RoundStep / 31) * 4;
            }

            public override void UpdateStandardPositionStep(DateTime htDateTime)
            {
                int day = htDateTime.Day;
                // Day 31 gives 720 * 30 = 21600, the last date in the 22320-step round.
                StandardPositionStep = DatewheelHand.RoundStep * (day - 1) / 31;
            }

            public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, int step)
            {
                // Step 21645 sends 21645 mod 720 = 45 to motor 4 and 21645 / 720 = 30 to motor 5.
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
                // The hand-selecting position is the disc's step 0.
                Step = 0;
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
