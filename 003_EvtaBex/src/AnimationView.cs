/*
 * Three independent motion helpers: a damped spring that pulls a point toward a target on each
 * step, a loop that raises an event repeatedly with a pause between raises, and a filter that
 * smooths small horizontal jitter between successive pointer positions. Each keeps its own state
 * between calls, so a caller must reuse one instance across frames for the effect to build up.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace EvtaBex
{
    public class Spring
    {
        public Point Point{ get; set; }

        private Point mPoint;
        private double mK;
        private double mF;
        private double mVx;
        private double mVy;

        /// <param name="aK">バネ係数</param>
        /// <param name="aF">摩擦係数</param>
        /// <param name="aSx">バネの初期位置X</param>
        /// <param name="aSy">バネの初期位置Y</param>
        public Spring(double aK, double aF, double aSx, double aSy)
        {
            mK = aK;
            mF = aF;

            mPoint = new Point(aSx, aSy);
            mVx = 0;
            mVy = 0;
        }

        /// <summary>
        /// バネでついてくる
        /// </summary>
        /// <param name="aCx">目標のx</param>
        /// <param name="aCy">目標のy</param>
        public Point Move(double aCx, double aCy)
        {
            // The velocity gains spring force in proportion to the distance to the target and
            // loses friction in proportion to itself. With K=0.1, F=0.2, the point at 0, the
            // target at 100 and velocity 0, the first step gives velocity 10 and point 10; the
            // next gives 10 + 9 - 2 = 17 and point 27.
            mVx += (aCx - mPoint.X) * mK - mVx * mF;
            mVy += (aCy - mPoint.Y) * mK - mVy * mF;

            mPoint.X += mVx;
            mPoint.Y += mVy;

            // Point is a struct, so the caller gets a copy, and changing it does not move the
            // spring.
            return mPoint;
        }
    }

    public class AnimationTimer : IDisposable
    {
        public int WaitTime { get; set; }

        public event EventHandler Elapsed;

        /// <summary>
        /// mBusy drops a raise that happens while handlers from an earlier raise are still running,
        /// for example when Start has been called twice on one instance.
        /// </summary>
        protected virtual void OnTimerElapsed()
        {
            if (!mBusy)
            {
                mBusy = true;
                if (Elapsed != null)
                {
                    Elapsed(this, new EventArgs());
                }
                mBusy = false;
            }
        }

        public AnimationTimer(int aWaitTime)
        {
            WaitTime = aWaitTime;
        }

        /// <summary>
        /// The first raise runs synchronously inside the caller. Each later raise comes after the
        /// delay, so the spacing is handler time plus WaitTime. Stop only ends the loop once the
        /// current delay has finished.
        /// </summary>
        public async void Start()
        {
            mBusy = false;
            mIsRunning = true;
            while (mIsRunning)
            {
                OnTimerElapsed();
                await Task.Delay(WaitTime);
            }
        }

        public void Stop()
        {
            mIsRunning = false;
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Disposing only ends the loop; handlers attached to Elapsed stay attached.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    mIsRunning = false;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        private volatile bool mIsRunning;
        private volatile bool mBusy;
    }



    public class MovePointer
    {
        private const int MIN_RANGE = 1;
        private Point mStartPoint;
        private Point mBeforeMovePoint;

        public MovePointer(Point aStartPoint)
        {
            mStartPoint = aStartPoint;
            // The X value -1 means there is no previous point yet, so any incoming point whose X
            // is -1 is handled as a first point.
            mBeforeMovePoint = new Point(-1, -1);
        }

        public Point Move(Point aMovePoint)
        {
            var ret = aMovePoint;
            if (mBeforeMovePoint.X == -1)
            {
                mBeforeMovePoint = aMovePoint;
            }
            else
            {
                // A move of under MIN_RANGE in X returns the midpoint and keeps the stored point.
                // For example, with 10 stored and 10.6 incoming, the result is 10.3 and 10 stays
                // stored. Larger moves pass through unchanged and become the new stored point. Y
                // is never altered.
                if (Math.Abs(mBeforeMovePoint.X - aMovePoint.X) < MIN_RANGE)
                {
                    ret.X = (mBeforeMovePoint.X + aMovePoint.X) / 2;
                }
                else
                {
                    mBeforeMovePoint = aMovePoint;
                }
            }

            return ret;
        }
    }
}
