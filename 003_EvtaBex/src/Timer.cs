/*
 * Wraps Device.StartTimer in a cancellable timer. Start acts only once per instance because
 * IsStarted is never reset, and Stop or Dispose makes the next tick skip the callback and end the
 * timer.
 */
using System;
using Xamarin.Forms;

namespace EvtaBex
{
	class Timer : IDisposable
	{
		readonly object mLock = new object();
		int mLoop;
		bool mIsCanceled;

		internal bool IsStarted
		{
			get;
			private set;
		}

		public void Start(TimeSpan duration, Action callback, int loop = 0)
		{
			lock (mLock)
			{
				if (!IsStarted && callback != null)
				{
					IsStarted = true;
					mLoop = loop;
					Device.StartTimer(duration, () =>
					{
						bool ret = false;
						lock (mLock)
						{
							if (!mIsCanceled)
							{
								callback();
								// Loop 0 runs the callback once, n runs it n+1 times and -1
								// repeats until Stop. For loop 2 it runs with 2 left, then with 1
								// left, then runs a third time and stops.
								ret = mLoop == -1 || mLoop > 0;
								if (mLoop > 0)
								{
									mLoop--;
								}
							}
						}
						return ret;
					});
				}
			}
		}

		public void Dispose()
		{
			Stop();
		}

		internal void Stop()
		{
			lock (mLock)
			{
				mIsCanceled = true;
			}
		}
	}
}
