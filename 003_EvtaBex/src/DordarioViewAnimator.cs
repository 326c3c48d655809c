/*
 * Gathers translate and fade steps for views into one parent Xamarin.Forms Animation and runs them
 * together on an owner element. Callers add steps and then call RunAnimation. The completion
 * handler drops the gathered animation and clears IsRunning, so the next add starts a new batch.
 * While a batch runs, adds and runs are refused with a debug log.
 */
using System;
using Xamarin.Forms;
using SyraZo;

namespace EvtaBex
{
	public class DordarioViewAnimator
	{
		private static readonly string TAG = "ViewAnimator";
		/// <summary>
		/// Length passed to Commit, in milliseconds.
		/// </summary>
		public static readonly uint DEFAULT_DURATION = 350;

		/// <summary>
		/// Element the animation is committed on.
		/// </summary>
		private readonly IAnimatable mOwner;

		private Animation mAnimation;
		/// <summary>
		/// Created lazily so successive adds join one parent until a run completes or Reset clears
		/// it.
		/// </summary>
		public Animation CurrentAnimation
		{
			get
			{
				if (mAnimation == null)
				{
					mAnimation = new Animation();
				}
				return mAnimation;
			}
		}

		/// <summary>
		/// Set just before Commit and cleared in its finished callback.
		/// </summary>
		public bool IsRunning { get; private set; }

		public uint Duration { get; set; } = DEFAULT_DURATION;

		public Easing Easing { get; set; } = Easing.CubicOut;

		public DordarioViewAnimator(IAnimatable owner)
		{
			mOwner = owner;
		}

        /// <summary>
        /// Example: view.X 10 and position.X 110 animate TranslationX from 0 to 100. Translation
        /// starts from 0, so any existing translation is ignored.
        /// </summary>
        public void AddTranslateAnimation(View view, Point position, bool update)
		{
			if (IsRunning)
			{
				Log.Debug(TAG, "busy");
				return;
			}
            
            // Children spanning 0 to 1 run over the whole Duration, in parallel with every other
            // step.
            CurrentAnimation.Add(0, 1,
			                     new Animation(x =>
			                                   {
			                                   	view.TranslationX = x;
			                                   },
			                                   0, position.X - view.X));
			CurrentAnimation.Add(0, 1,
			                     new Animation(y =>
			                                   {
			                                   	view.TranslationY = y;
			                                   },
			                                   0, position.Y - view.Y, null, () =>
			                                   {
			                                   	// With update, bounds move to the target and the
			                                   	// translation resets, so the view stays put
			                                   	// visually; the bounds only count under an
			                                   	// AbsoluteLayout.
			                                   	if (update)
			                                   	{
			                                   		var size = new Size(view.Width, view.Height);
			                                   		AbsoluteLayout.SetLayoutBounds(view,
			                                   		                               new Rectangle(position, size));
			                                   		view.TranslationX = 0;
			                                   		view.TranslationY = 0;
			                                   	}
			                                   }
			                                  )
			                    );
		}

		public void AddFadeAnimation(View view, double opacity, bool update)
		{
			if (IsRunning)
			{
				Log.Debug(TAG, "busy");
				return;
			}

			// The start opacity is read when the step is added, not when it runs.
			CurrentAnimation.Add(0, 1,
			                     new Animation(o =>
			                                   {
			                                   	view.Opacity = o;
			                                   },
			                                   view.Opacity, opacity));
		}

		/// <summary>
		/// アニメーション終了後、AddAnimationで追加した内容をクリアする。
		/// resetを呼び出して内容をクリアすることもできる。
		/// </summary>
		public void RunAnimation(Action finished = null)
		{
			// If nothing was added, nothing runs and finished is never invoked.
			if (mAnimation != null)
			{
				if (!IsRunning)
				{
					IsRunning = true;
					// Ticks every 16 ms; Duration and Easing are read now, so later changes affect
					// only the next run.
					mAnimation.Commit(mOwner, "ViewAnimator", 16, Duration, Easing,
					                  (aValue, aFeedback) =>
					                  {
					                  	mAnimation = null;
					                  	IsRunning = false;

                                        if (finished != null)
                                        {
                                            finished.Invoke();
                                        }
					                  });
				}
				else
				{
					Log.Debug(TAG, "busy");
				}
			}
		}

		public void Reset()
		{
			// A running batch is kept, but Duration is still restored to the default for later
			// runs.
			if (!IsRunning)
			{
				mAnimation = null;
			}
			Duration = DEFAULT_DURATION;
		}
	}
}
