/*
 * Steps a Motor toward a target position once every fixed number of ticks, or keeps it turning one
 * way while no target is set. Setting ToStep also picks the direction, and each Move call counts a
 * tick; on due ticks it either shifts Motor.Step by a fixed amount or calls MoveToStep, which
 * snaps to the target once it is within one move, directly or across MaxStep.
 */
using System;

namespace SyraZo.Internal
{
    /// <summary>
    /// 針の移動制御
    /// </summary>
    internal class HandMoveController
    {
        /// <summary>
        /// モーター
        /// </summary>
        public Motor Motor { get; private set; }
        /// <summary>
        /// 目的地のステップ
        /// 無効値の場合は-1
        /// </summary>
        public int ToStep
        {
            get
            {
                return mToStep;
            }
            set
            {
                var motor = Motor;
                mToStep = motor.GetEnabledStep(value);
                var max = motor.MaxStep;
                var step = motor.GetEnabledStep(mToStep - motor.Step);
                // Goes forward when the forward distance is at most two thirds of MaxStep; with
                // MaxStep 180 the limit is 120, so a distance of 121 moves backward.
                StepAdd = (step <= max * 2 / 3);
            }
        }
        /// <summary>
        /// 目的地に到達しているか
        /// </summary>
        public bool EqualsToStep
        {
            get
            {
                return (ToStep == Motor.Step);
            }
        }
        /// <summary>
        /// 移動量
        /// </summary>
        private readonly int mMoveStep;
        /// <summary>
        /// 移動間隔
        /// </summary>
        private readonly uint mUpdateInterval;

        private uint mCount = 0;

        /// <summary>
        /// 足し算をするか(true: +1, false: -1)
        /// </summary>
        public bool StepAdd { get; set; } = true;

        private int mToStep = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="motor">操作するモーター</param>
        /// <param name="moveStep">移動量</param>
        /// <param name="updateInterval">移動間隔</param>
        public HandMoveController(Motor motor, int moveStep, uint updateInterval)
        {
            Motor = motor;
            mMoveStep = moveStep;
            mUpdateInterval = updateInterval;
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <returns>このタイミングで移動したか</returns>
        public bool Move()
        {
            // Acts on every mUpdateInterval-th call, counting from the first; with interval 3 the
            // motor moves on calls 1, 4 and 7.
            var ret = ((mCount % mUpdateInterval) == 0);
            if (ret)
            {
                // A negative target, as with the initial -1, means no target: the motor keeps
                // moving in the StepAdd direction.
                if (ToStep < 0)
                {
                    Motor.Step += mMoveStep * (StepAdd ? 1 : -1);
                }
                else
                {
                    MoveToStep();
                }
            }
            mCount++;
            return ret;
        }

        /// <summary>
        /// 目標地点まで移動させる
        /// </summary>
        private void MoveToStep()
        {
            var motor = Motor;
            var step = motor.Step;
            var max = motor.MaxStep;
            var addStep = mMoveStep;
            var toStep = ToStep;
            // Snaps when the target is closer than one move, either directly or across the MaxStep
            // wrap point.
            var move = (Math.Abs(step - ToStep) < addStep);
            if (!move)
            {
                if (step < toStep)
                {
                    move = (Math.Abs((step + max) - toStep) < addStep);
                }
                else
                {
                    // With MaxStep 60, step 58, target 1 and a move of 5, 1 + 60 - 58 = 3 is below
                    // 5, so the motor snaps to 1.
                    move = (Math.Abs((toStep + max) - step) < addStep);
                }
            }

            if (move)
            {
                motor.Step = toStep;
            }
            else
            {
                motor.Step = step + addStep * (StepAdd ? 1 : -1);
            }
        }
    }
}
