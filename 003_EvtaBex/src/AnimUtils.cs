/*
 * Places child animations on a parent Xamarin.Forms Animation by turning absolute times into
 * fractions of a given total length, either once or repeated back to back. The caller must commit
 * the parent with a length equal to that total for the times to hold.
 */
using System;
using Xamarin.Forms;

namespace EvtaBex
{
    public static class AnimUtils
    {
        // ------------------------------------------------------------
        // public関数/メソッド

        /// <summary>
        /// 引数のアニメーションにアニメーションを追加するメソッド
        /// (１回アニメーション)
        /// </summary>
        public static void AddAnimation(this Animation aAnimation, Action<double> aAnimCallback, double aTotalTime, double aOffset, double aAnimTime, double aStartVal, double aEndVal, Easing aEasing = null)
        {
            // 開始と終了の割合。
            var lRateToBegin = aAnimTime / aTotalTime;
            // Example: total 1000, offset 300 and time 400 give begin 0.3 and finish 0.7. Both are
            // clamped to 1.0, so a child starting past the total becomes an empty span at the end.
            var lRateOffset = aOffset / aTotalTime;
            var lBeginAt = Math.Min(lRateOffset, 1.0);
            var lFinishAt = Math.Min(lBeginAt + lRateToBegin, 1.0);

            // 親に別のアニメーションを追加しちゃおう！
            Animation lChildAnimation = new Animation(aAnimCallback, aStartVal, aEndVal, aEasing);
            aAnimation.Add(lBeginAt, lFinishAt, lChildAnimation);
        }

        /// <summary>
        /// 引数のアニメーションにアニメーションを追加するメソッド
        /// (無限ループアニメーション:aTotalTimeを超えるとアニメは止まります)
        /// </summary>
        public static void AddLoopAnimation(Animation aAnimation, Action<double> aAnimCallback, double aTotalTime, double aAnimTime, double aStartVal, double aEndVal, Easing aEasing)
        {
            // Uses offset 0 and a cycle length equal to the animation time, so the repeats run
            // back to back from the start.
            AddLoopAnimation(aAnimation, aAnimCallback, aTotalTime, 0.0, aAnimTime, aAnimTime, aStartVal, aEndVal, aEasing);
        }
        /// <summary>
        /// 引数のアニメーションにアニメーションを追加するメソッド
        /// (無限ループアニメーション:aTotalTimeを超えるとアニメは止まります)
        /// </summary>
        public static void AddLoopAnimation(Animation aAnimation, Action<double> aAnimCallback, double aTotalTime, double aOffset, double aDuration, double aAnimTime, double aStartVal, double aEndVal, Easing aEasing)
        {

            // 開始と終了の割合。
            var lRateToBegin = aAnimTime / aTotalTime;
            var lRateOffset = aOffset / aTotalTime;
            var lDurationSec = aDuration / aTotalTime;

            // Makes one child per cycle until the total is covered. For example, total 600000,
            // offset 300 and cycle 2300 give ceil(599700/2300) = 261 children, the last one
            // clamped at 1.0.
            int lGroupCount = (int)Math.Ceiling((aTotalTime - aOffset) / aDuration);

            for (int i = 0; i < lGroupCount; i++)
            {
                // iはGroup番号。(0のとき開始０秒経過後、1のとき０＋待ち時間後まつ
                // 停止時間は(Durationにある)
                var lBeginAt = Math.Min((lDurationSec * i) + lRateOffset, 1.0);
                var lFinishAt = Math.Min(lBeginAt + lRateToBegin, 1.0);

                Animation lChildAnimation = new Animation(aAnimCallback, aStartVal, aEndVal, aEasing);
                aAnimation.Add(lBeginAt, lFinishAt, lChildAnimation);
            }

        }
    }
}
