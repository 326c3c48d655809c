/*
 * Maps an elapsed time onto a value between start and end within a begin–finish window and passes
 * it to a callback. Before the window it runs the start action, or sends the start value, and
 * after the window the finish action or the end value. Each edge fires once unless repeat is set,
 * in which case it fires on every call. Inside the window the eased value is sent on every call,
 * and the mode field records which edge last fired.
 */
using System;
using Xamarin.Forms;


namespace EvtaBex
{
    public class CardAnimation
    {
        Action<double> mCallback;
        double mBeginAt;
        double mFinishAt;

        double mStart;
        double mEnd;

        Easing mEasing;

        Action mStarted;
        AnimationMode mMode;

        Action mFinished;

        bool mRepeat;

        public CardAnimation(double beginAt, double finishAt, Action<double> callback,
                             double start = 0, double end = 1, Easing easing = null,
                             Action started = null, Action finished = null, Boolean repeat = false)
        {
            mCallback = callback;
            mBeginAt = beginAt;
            mFinishAt = finishAt;
            mStart = start;
            mEnd = end;
            mEasing = easing;
            mStarted = started;
            mFinished = finished;

            mMode = AnimationMode.None;

            mRepeat = repeat;
        }

        public void Animate(double time)
        {
            if ((time) <= mBeginAt)
            {
                // まだ始まらない
                if ((mMode != AnimationMode.Started) || mRepeat)
                {
                    if (mStarted != null)
                    {
                        mStarted();
                    }
                    else
                    {
                        if (mCallback != null)
                        {
                            mCallback(mStart);
                        }
                    }
                    mMode = AnimationMode.Started;
                }
            }
            else if ((time) >= mFinishAt)
            {
                // 終わってる
                if ((mMode != AnimationMode.Finished) || mRepeat)
                {
                    if (mFinished != null)
                    {
                        mFinished();
                    }
                    else
                    {
                        if (mCallback != null)
                        {
                            mCallback(mEnd);
                        }
                    }
                    mMode = AnimationMode.Finished;
                }
            }
            else
            {
                // 今はアニメーション中
                mMode = AnimationMode.Animate;

                Easing easing = mEasing ?? Easing.Linear;

                double t = mFinishAt - mBeginAt;
                // For example, with begin 100, finish 300, start 0, end 50, linear easing and time
                // 150, the ratio is 0.25 and the value is 12.5. When begin equals finish, this
                // branch is never reached.
                double currentRatio = (time - mBeginAt) / t;

                double val = easing.Ease(currentRatio);
                val = ((mEnd - mStart) * val) + mStart;

                if (mCallback != null)
                {
                    mCallback(val);
                }
            }
        }

        private enum AnimationMode
        {
            None,
            Started,
            Animate,
            Finished,
        }
    }
}
