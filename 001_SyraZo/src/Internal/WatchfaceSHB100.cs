/*
 * Describes the SHB100 watch face as four motors, each owning one or more Hand definitions shared
 * as static instances. Each motor sets its selection position through SetSelectHandStep. The
 * home-time motors split a single combined step into two hand-set commands: one for a fine motor
 * number, counted within one round, and one for a coarse motor number, counted in whole rounds.
 * The date-wheel reference position is derived from the day of the month.
 */
using System;

namespace SyraZo.Internal
{
    class WatchfaceSHB100 : Watchface
    {
        static readonly Hand HomeTimeSecondHand = new Hand(HandType.HomeTimeSecond, 60);                 //0x00, 時秒針
        static readonly Hand HomeTimeMinuteHand = new Hand(HandType.HomeTimeMinute, 60 * 60);            //0x01, 時分針
        static readonly Hand HomeTimeHour12Hand = new Hand(HandType.HomeTimeHour12, 60 * 12);            //0x02, 時時針(12時間)
        static readonly Hand WorldTimeMinuteHand = new Hand(HandType.WorldTimeMinute, 60);                //0x08, 国際時分針
        static readonly Hand WorldTimeHour12Hand = new Hand(HandType.WorldTimeHour12, 60 * 12);          //0x09, 国際時時針(12時間)
        /// <summary>
        /// One round is 60*24*31 = 44640 steps, exactly 1440 per day of a 31-day wheel, and the
        /// zero angle sits 720 steps in.
        /// </summary>
        static readonly Hand DatewheelHand = new Hand(HandType.Datewheel, 60 * 24 * 31) { StepOnZeroAngle = 60 * 12 }; //0x0c, 日車


        public override Motor[] Motors { get { return mMotors; } }
        /// <summary>
        /// Array order is not motor-number order: the motors report 0, 3, 2 and 4.
        /// </summary>
        Motor[] mMotors = new Motor[] { new HomeTimeSecondMinuteMotor(), new DatewheelMotor(), new HomeTimeHourDatewheelMotor(), new WorldTimeMotor() };


        /// <summary>
        /// 時秒針モーター
        /// </summary>
        class HomeTimeSecondMinuteMotor : Motor
        {
            public const int SecondMotorNum = 0;
            public const int MinuteMotorNum = 1;

            public override Hand[] Hands { get { return mHands; } }
            Hand[] mHands = new Hand[] { HomeTimeSecondHand, HomeTimeMinuteHand };

            public override int MotorNum { get { return 0; } }

            public override void SetSelectHandStep()
            {
                // 8 min 24 s is 504 s of a 3600 s round. Multiplying as long keeps MaxStep * 504
                // from overflowing before the division.
                long SetSecondingTimeStn = 8 * 60 + 24;
                Step = (int)(MaxStep * SetSecondingTimeStn / 3600);
            }

            public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, int step)
            {
                // The round is the second hand's 60 steps, so a step of 125 sends a minute-motor
                // counter of 2. The second-motor counter comes from GetEnabledStep with the same
                // step and round.
                int round = HomeTimeSecondHand.RoundStep;

                WatchSettingForHandSetData watchSettingForHandSetData = new WatchSettingForHandSetData();

                watchSettingForHandSetData.Commands.Add(new HandSetCommand
                {
                    CommandId = commandId,
                    MotorNum = SecondMotorNum,
                    Counter = (UInt32)GetEnabledStep(step, round),
                });

                watchSettingForHandSetData.Commands.Add(new HandSetCommand
                {
                    CommandId = commandId,
                    MotorNum = MinuteMotorNum,
                    Counter = (UInt32)(step / round),
                });

                return watchSettingForHandSetData;
            }
        }


        /// <summary>
        /// 時時針・日車モーター
        /// </summary>
        class HomeTimeHourDatewheelMotor : Motor
        {
            public const int HourMotorNum = 2;
            public const int DatewheelMotorNum = 3;

            public override Hand[] Hands { get { return mHands; } }
            Hand[] mHands = new Hand[] { HomeTimeHour12Hand, DatewheelHand };

            public override int MotorNum { get { return HourMotorNum; } }

            /// <summary>
            /// 720 * 2 = 1440 steps, which equals one day on the date wheel.
            /// </summary>
            internal override int MoveHandBaseStep { get { return HomeTimeHour12Hand.RoundStep * 2; } }

            public override void SetSelectHandStep()
            {
                // 10:08:24 is 36504 s, so Step = 720 * 36504 / 43200 = 608.4, truncated to 608.
                long SetHome12HStn = 10 * 3600 + 8 * 60 + 24;
                Step = (int)(HomeTimeHour12Hand.RoundStep * SetHome12HStn / (12 * 3600));
            }

            public override void UpdateStandardPositionStep(DateTime htDateTime)
            {
                int day = htDateTime.Day;
                // Day 1 gives 720; day 15 gives 44640 * 14 / 31 + 720 = 20880. The multiplication
                // comes before the division, so the result is exact for every day.
                StandardPositionStep = DatewheelHand.RoundStep * (day - 1) / 31 + DatewheelHand.StepOnZeroAngle;       //基準位置ステップ数
            }

            public override WatchSettingForHandSetData GetHandSetData(HandSetCommandId commandId, int step)
            {
                // 44640 / 31 = 1440 steps per day, so a step of 3000 gives a date-wheel counter of
                // 2.
                int round = DatewheelHand.RoundStep / 31;

                WatchSettingForHandSetData watchSettingForHandSetData = new WatchSettingForHandSetData();

                watchSettingForHandSetData.Commands.Add(new HandSetCommand
                {
                    CommandId = commandId,
                    MotorNum = HourMotorNum,
                    Counter = (UInt32)GetEnabledStep(step, round),
                });

                watchSettingForHandSetData.Commands.Add(new HandSetCommand
                {
                    CommandId = commandId,
                    MotorNum = DatewheelMotorNum,
                    Counter = (UInt32)(step / round),
                });

                return watchSettingForHandSetData;
            }
        }

        /// <summary>
        /// 日車モーター
        /// </summary>
        class DatewheelMotor : HomeTimeHourDatewheelMotor
        {
            public override Hand[] Hands { get { return mHands; } }
            Hand[] mHands = new Hand[] { DatewheelHand };

            /// <summary>
            /// Reports motor 3 but inherits GetHandSetData, so its hand-set data still carries
            /// commands for both motor 2 and motor 3.
            /// </summary>
            public override int MotorNum { get { return DatewheelMotorNum; } }

            /// <summary>
            /// The smallest move is one home-hour round, 720 steps, which is half a day on the
            /// wheel.
            /// </summary>
            public override int MinOneStep { get { return HomeTimeHour12Hand.RoundStep; } }

            public override void SetSelectHandStep()
            {
                // Selection parks the wheel at its zero-angle offset, step 720.
                Step = DatewheelHand.StepOnZeroAngle;
            }

            public override void UpdateStandardPositionStep(DateTime htDateTime)
            {
                int day = htDateTime.Day;
                // Same day-of-month formula as the parent motor, so both motors agree on the
                // reference step.
                StandardPositionStep = DatewheelHand.RoundStep * (day - 1) / 31 + DatewheelHand.StepOnZeroAngle;       //基準位置ステップ数
            }
        }

        /// <summary>
        /// 国際時針モーター
        /// </summary>
        class WorldTimeMotor : Motor
        {
            public override Hand[] Hands { get { return mHands; } }
            Hand[] mHands = new Hand[] { WorldTimeMinuteHand, WorldTimeHour12Hand };

            /// <summary>
            /// Motor number 4 lies outside the 0 to 3 constants used by the other motors.
            /// </summary>
            public override int MotorNum { get { return 4; } }

            public override void SetSelectHandStep()
            {
                // 10:08:00 is 36480 s of a 43200 s twelve-hour round, so Step is MaxStep * 0.8444
                // truncated: 608 when MaxStep is 720.
                long SetStn = 10 * 3600 + 8 * 60;
                Step = (int)(MaxStep * SetStn / (12 * 3600));
            }
        }

    }
}
