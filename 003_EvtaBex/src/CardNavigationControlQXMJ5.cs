/*
 * Runs a card navigation control with three moving parts: a bottom tab strip with one label per
 * card, a watch view that springs between each card's watch position, and a layered background
 * made of scrolling wave images and an environmental image that can cross-fade. CreateTabs builds
 * the labels and the marker line. InitializeLayout records the size, lays out the background and
 * tabs, and on init also lays out every card and places the watch. A switch first runs
 * InitCardIndexAnimated, which registers swipe animations for the waves, marker, tab offset and
 * tab colours and drives the watch from a 16 ms timer. SetCardIndexImplNoAnim then commits the
 * index and plays the page-show animation. The wave view runs an endless one-second scroll that
 * restarts itself until StopAnimation sets its abort flag.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	public class CardNavigationControlQXMJ5 : CardNavigationControl
	{
		/// <summary>
		/// Text colour of the current tab. The tab colour animation blends each RGB channel between
		/// this colour and UNFOCUS_COLOR.
		/// </summary>
		public static readonly Color FOCUS_COLOR = Color.FromRgb(0, 139, 216);
		public static readonly Color UNFOCUS_COLOR = Color.White;

		/// <summary>
		/// Padding added on each side of a tab's measured text width and font-size height. Label
		/// bounds, and so FindTab hit areas and the marker width, reach this far past the text.
		/// </summary>
		private static readonly double TAB_TAP_MARGIN = 10.0;

		/// <summary>
		/// Horizontal shift applied to every tab during a switch so the new current tab lands where
		/// the old one was centred. It is negative when moving to a tab on the right, and it is
		/// reset to 0 when the tab translate animation finishes.
		/// </summary>
		private double mTabDx;
		/// <summary>
		/// A 16 ms timer whose handler feeds TransitionAnimPosition to mWatchAnimation. It is
		/// replaced on each StartWatchMoveAnimationTimer call and cleared by
		/// StopWatchMoveAnimationTimer.
		/// </summary>
		private AnimationTimer mAnimationTimer;
		private Spring mSpring;
		private CardAnimation mWatchAnimation;
		/// <summary>
		/// Time of day in milliseconds when the watch animation started. Together with
		/// mWatchAnimationCount, the number of spring steps already taken, it lets the spring
		/// advance once per elapsed 1/60 s.
		/// </summary>
		private double mWatchAnimationTime;
		private int mWatchAnimationCount;
		private IWatchProvider mWatchProvider;
		/// <summary>
		/// Last size given to InitializeLayout. SetCardIndexImplNoAnim reuses it because it has no
		/// size of its own.
		/// </summary>
		private double mWidth;
		private double mHeight;
		/// <summary>
		/// The tab at index i belongs to CardItems[i]. This holds because CreateTabs adds exactly
		/// one label per card, in order.
		/// </summary>
		internal readonly IList<DordarioLabel> Tabs = new List<DordarioLabel>();

		internal View Border { get; private set; }

		internal View BorderMarker { get; private set; }

		/// <summary>
		/// Every child of the control whose Id the background view does not claim is shown or
		/// hidden together. Each card's elements are then made visible only when content is visible
		/// and that card is the current one.
		/// </summary>
		protected override void SetBackgroundOnly(bool isVisibleCardContent)
		{
			BackgroundViewQXMJ5 bg = BackgroundView as BackgroundViewQXMJ5;
			foreach (View v in Children)
			{
				if (bg.IsBackgroundView(v.Id) == false)
				{
					v.IsVisible = isVisibleCardContent;
				}
			}
			for (int i = 0; i < CardItems.Count; ++i)
			{
				CardItem item = CardItems[i];
				item.SetElementVisibilities(isVisibleCardContent && i == CardIndex, false);
			}
		}

		/// <summary>
		/// File name of the environmental background on display. UpdateEnvironmentalBackground sets
		/// it, and it changes again when a cross-fade completes.
		/// </summary>
		public string BgEnvFilename
		{
			get
			{
				BackgroundViewQXMJ5 bg = BackgroundView as BackgroundViewQXMJ5;
				return bg.mBgEnvFilename;
			}
		}

		/// <summary>
		/// Builds a new background view, using the owner page as the wave animator, and passes
		/// everything on to the other constructor.
		/// </summary>
		public CardNavigationControlQXMJ5(
			GarrezoAppPage owner,
			IWatchProvider watchProvider,
			string backgroundImage,
			IList<CardItem> cardItems,
			uint defaultItemIndex = 0)
			: this(owner, watchProvider, new BackgroundViewQXMJ5(owner), cardItems, defaultItemIndex)
		{
		}

		/// <summary>
		/// Many members cast BackgroundView to BackgroundViewQXMJ5 and use the result directly, so
		/// the view passed here is expected to be of that type.
		/// </summary>
		public CardNavigationControlQXMJ5(
			GarrezoAppPage owner,
			IWatchProvider watchProvider,
			View backgroundView,
			IList<CardItem> cardItems,
			uint defaultItemIndex = 0)
			: base(owner, watchProvider, backgroundView, cardItems, defaultItemIndex)
		{
			// The provider is kept so OnAppearingStarted can look up the environmental background
			// for the current watch.
			mWatchProvider = watchProvider;
		}

		/// <summary>
		/// The border and marker are added before the labels so the labels are drawn above them.
		/// Labels get the automation ids ATLabel_Tab0, ATLabel_Tab1 and so on. A null or empty
		/// title throws ArgumentException after the border and marker have already been added.
		/// </summary>
		protected override void CreateTabs()
		{
			Border = new BoxView { BackgroundColor = Color.FromRgb(0, 138, 215), InputTransparent = false };
			Children.Add(Border);
			BorderMarker = new ClippingLine { LineColor = Color.FromRgb(0, 138, 215), InputTransparent = false };
			Children.Add(BorderMarker);

			int index = 0;
			foreach (CardItem item in CardItems)
			{
				if (string.IsNullOrEmpty(item.TabTitle))
				{
					throw new ArgumentException("Tab title must not be empty");
				}
				DordarioLabel label = new DordarioLabel
				{
					AutomationId = String.Format("ATLabel_Tab{0}", index),
					BackgroundColor = Color.Transparent,
					Text = item.TabTitle,
					DesignFont = DordarioLabel.ROBOTO_REGULAR,
				};
				++index;
				Children.Add(label);
				Tabs.Add(label);
			}
		}

		/// <summary>
		/// Sets up every swipe-driven animation for the move from aPrevCardIndex to aCardIndex.
		/// When animating, it also starts the page-hide animation of the previous card. The index
		/// itself is committed later, in SetCardIndexImplNoAnim.
		/// </summary>
		protected override void InitCardIndexAnimated(uint aCardIndex, uint aPrevCardIndex, bool aNotAnimate)
		{
			base.InitCardIndexAnimated(aCardIndex, aPrevCardIndex, aNotAnimate);

			// The cast results are used without a null check, so every card is expected to be a
			// CardItemQXMJ5.
			CardItemQXMJ5 prevCard = CardItems[(int)aPrevCardIndex] as CardItemQXMJ5;
			CardItemQXMJ5 nextCard = CardItems[(int)aCardIndex] as CardItemQXMJ5;

			// An animated switch first aborts any running card animation. It also hides the
			// incoming card's elements, which SetCardIndexImplNoAnim shows again.
			if (!aNotAnimate)
			{
				AbortCardAnimation();
				nextCard.SetElementVisibilities(false);
			}

			prevCard.OnDisappearingStarted(false);
			Log.Debug("", "***** prevCard.OnDisappearingStarted(false):" + aPrevCardIndex);
			ClockUpdater.UpdateClocks();

			// Both cards stay disabled during the transition. SetCardIndexImplNoAnim re-enables
			// the incoming one.
			nextCard.SetElementEnabled(false);
			prevCard.SetElementEnabled(false);

			DordarioLabel prevLabel = Tabs[(int)aPrevCardIndex];
			DordarioLabel nextLabel = Tabs[(int)aCardIndex];
			Rectangle prevRect = prevLabel.Bounds;
			Rectangle nextRect = nextLabel.Bounds;
			// Example: previous tab centred at x 160 and next tab at x 230 gives mTabDx -70, so
			// the whole strip slides 70 to the left.
			mTabDx = -(nextRect.Center.X - prevRect.Center.X);

			// The watch view is laid out at card 1's watch bounds and moved only through
			// translation. UpdateWatchPosition and InitializeLayout use the same base, so the
			// control needs at least two cards.
			Rectangle watchRect = CardItems[1].WatchBounds;
			AbsoluteLayout.SetLayoutBounds(this.WatchView, watchRect);
			double watchDx = nextCard.WatchBounds.X - prevCard.WatchBounds.X;
			double watchDy = nextCard.WatchBounds.Y - prevCard.WatchBounds.Y;
			mSpring = new Spring(0.06, 0.5, 0, 0);
			// The watch animation covers the first 400 ms of the swipe, expressed as a fraction of
			// SwipeAnimDuration. Its progress p runs from 0 to 1, and the spring targets p times
			// the full watch offset.
			mWatchAnimation = new CardAnimation(0, 400.0 / SwipeAnimDuration,
				(p) =>
				{
					DateTime now = DateTime.Now;
					// Counts the 60 fps frames since the start and takes the missing spring steps,
					// so the spring's pace does not depend on when the timer fires. Example: 50 ms
					// elapsed gives 3.0 frames; with a count of 1, the loop runs 2 steps, and a
					// fractional remainder rounds the step count up.
					double frameCount = (now.TimeOfDay.TotalMilliseconds - mWatchAnimationTime) * 60.0 / 1000.0;
					double nextFrameCount = frameCount - mWatchAnimationCount;
					for (int i = 0; i < nextFrameCount; ++i)
					{
						Point pos = mSpring.Move(watchDx * p, watchDy * p);
						// Adding the previous card's offset from the card-1 base means a spring
						// position of zero keeps the watch at the previous card's spot.
						this.WatchView.TranslationX = pos.X + (prevCard.WatchBounds.X - watchRect.X);
						this.WatchView.TranslationY = pos.Y + (prevCard.WatchBounds.Y - watchRect.Y);
						++mWatchAnimationCount;
					}

				},
				0.0, 1.0, Easing.Linear,
				() =>
				{
					// The start callback stamps the start time and counts the first spring step,
					// taken from rest.
					DateTime now = DateTime.Now;
					mWatchAnimationTime = now.TimeOfDay.TotalMilliseconds;
					mWatchAnimationCount = 1;
					Point pos = mSpring.Move(0.0, 0.0);
					this.WatchView.TranslationX = pos.X + (prevCard.WatchBounds.X - watchRect.X);
					this.WatchView.TranslationY = pos.Y + (prevCard.WatchBounds.Y - watchRect.Y);
				},
				() =>
				{
					// The finish callback takes one last spring step toward the full offset.
					Point pos = mSpring.Move(watchDx, watchDy);
					this.WatchView.TranslationX = pos.X + (prevCard.WatchBounds.X - watchRect.X);
					this.WatchView.TranslationY = pos.Y + (prevCard.WatchBounds.Y - watchRect.Y);
				}, true);
			StartWatchMoveAnimationTimer();

			double prevW = 15.0 * (Owner.Navigation.ContentsArea.Width / 320.0);

			double ratio = 1.1443661451339722;
			double bgCardWidth = Owner.Navigation.ContentsArea.Height * ratio;
			double bgPrevX;
			if (CardItems.Count > 1)
			{
				bgPrevX = -((bgCardWidth - Owner.Navigation.ContentsArea.Width) / (CardItems.Count - 1)) * CardIndex;
			}
			else
			{
				bgPrevX = (Owner.Navigation.ContentsArea.Width - bgCardWidth) / 2;
			}

			// Background wave
			double translateTopWave = -504.0 * ((int)aCardIndex - (int)aPrevCardIndex);
			double translateUnderWave = -693.0 * ((int)aCardIndex - (int)aPrevCardIndex);
			BackgroundWaveView waveView = (BackgroundView as BackgroundViewQXMJ5).WaveView;
			CardAnimation topWaveAnim = waveView.CreateTopWaveMoveAnimation(300.0f / SwipeAnimDuration, 1.0, translateTopWave);
			AddSwipeCardAnimation(topWaveAnim);
			CardAnimation underWaveAnim = waveView.CreateUnderWaveMoveAnimation(0.0, 700.0f / SwipeAnimDuration, translateUnderWave);
			AddSwipeCardAnimation(underWaveAnim);
			// Moves every wave image vertically from its current TranslationY to the incoming
			// card's WaveBottomMargin.
			CardAnimation margin = waveView.CreateBottomMarginTranslateAnimation(0.0, 700.0f / SwipeAnimDuration, nextCard.WaveBottomMargin);
			AddSwipeCardAnimation(margin);
			double nextBorderMarkerW = nextLabel.Width;
			double prevBorderMarkerW = prevLabel.Width;
			// The marker width goes from the old label's width to the new one's, and TranslationX
			// keeps the line centred. Example: control width 320 and w 80 gives TranslationX 120.
			// The end callback pins the final width.
			CardAnimation border = new CardAnimation(0.0, 400.0 / SwipeAnimDuration, 
				(w) =>
				{
					var line = BorderMarker as ClippingLine;
					line.TranslationX = (this.Width - w) / 2;
					line.LineWidth(w);
				},
				prevBorderMarkerW, nextBorderMarkerW, Easing.CubicOut, null,
				() =>
				{
					var line = BorderMarker as ClippingLine;
					line.TranslationX = (this.Width - nextBorderMarkerW) / 2;
					line.LineWidth(nextBorderMarkerW);
				}, false);
			AddSwipeCardAnimation(border);

			// All tabs start unfocused. The colour animation then gives the current and previous
			// tabs their blended colours.
			foreach (DordarioLabel label in Tabs)
			{
				label.TextColor = UNFOCUS_COLOR;
			}
			// Every tab slides together from 0 to mTabDx. When the slide finishes, the offset is
			// moved into each label's layout bounds and the translation is reset, so the next
			// switch starts from zero.
			CardAnimation tabTranslate = new CardAnimation(0.0, 400.0 / SwipeAnimDuration,
				(x) =>
				{
					foreach (DordarioLabel label in Tabs)
					{
						label.TranslationX = x;
					}
				},
				0.0, mTabDx, Easing.CubicOut, null,
				() =>
				{
					foreach (DordarioLabel label in Tabs)
					{
						AbsoluteLayout.SetLayoutBounds(label, label.Bounds.Offset(mTabDx, 0.0));
						label.TranslationX = 0.0;
					}
					mTabDx = 0;
				}, false);
			AddSwipeCardAnimation(tabTranslate);
			CardAnimation tabColor = new CardAnimation(0.0, 400.0 / SwipeAnimDuration,
				(p) =>
				{
					// colorA fades from focus to white and colorB fades from white to focus as p
					// goes from 0 to 1. Xamarin.Forms channels run from 0 to 1, so they are scaled
					// to 0 to 255.
					double[] rgbA = new double[]
					{
						FOCUS_COLOR.R + (UNFOCUS_COLOR.R - FOCUS_COLOR.R) * p,
						FOCUS_COLOR.G + (UNFOCUS_COLOR.G - FOCUS_COLOR.G) * p,
						FOCUS_COLOR.B + (UNFOCUS_COLOR.B - FOCUS_COLOR.B) * p
					};
					Color colorA = Color.FromRgb((int)(rgbA[0] * 255), (int)(rgbA[1] * 255), (int)(rgbA[2] * 255));
					double[] rgbB = new double[]
					{
						UNFOCUS_COLOR.R + (FOCUS_COLOR.R - UNFOCUS_COLOR.R) * p,
						UNFOCUS_COLOR.G + (FOCUS_COLOR.G - UNFOCUS_COLOR.G) * p,
						UNFOCUS_COLOR.B + (FOCUS_COLOR.B - UNFOCUS_COLOR.B) * p
					};
					Color colorB = Color.FromRgb((int)(rgbB[0] * 255), (int)(rgbB[1] * 255), (int)(rgbB[2] * 255));

					for (int i = 0; i < Tabs.Count; ++i)
					{
						DordarioLabel label = Tabs[i];
						// CardIndex is read on each frame, so whichever card is current at that
						// moment gets the colour moving toward focus; only the previous tab fades
						// out, and the others stay unfocused.
						label.TextColor = (i == CardIndex) ? colorB : ((i == aPrevCardIndex) ? colorA : UNFOCUS_COLOR);
					}
				},
				0.0, 1.0, Easing.Linear);
			AddSwipeCardAnimation(tabColor);

			// Starts page animations if notAnimate is false.
			if (!aNotAnimate)
			{
				// The page-hide animation drives the previous card over its PageHideAnimDuration
				// at a 16 ms rate. When it finishes, the card is hidden and told it has
				// disappeared, and mCardAnimationName is cleared. The wave scroll is stopped while
				// the swipe runs.
				nextCard.SetElementEnabled(false);
				prevCard.SetElementEnabled(false);
				uint duration = prevCard.PageHideAnimDuration;
				Animation pageTranslateAnim = new Animation();
				pageTranslateAnim.Add(
						0.0,
						1.0,
						new Animation(
								(p) => {
									prevCard.AnimatePageCard(p);
								},
								0.0, 1.0, Easing.Linear, () =>
								{
									prevCard.OnTransitionAnimationFinished(false);
									Log.Debug("", "***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnTransitionAnimationFinished(false) " + aPrevCardIndex);
									prevCard.SetElementVisibilities(false);
									prevCard.OnDisappearingFinished();
									Log.Debug("", "***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnDisappearingFinished():" + aPrevCardIndex);
									mCardAnimationName = null;
								}));
				// The name returned here is what OnAnimationAborted compares against to recognise
				// this control's page animation.
				mCardAnimationName = Owner.StartAnimation(pageTranslateAnim, duration, Easing.Linear, null, 16);
				waveView.StopAnimation();
			}
			else
			{
				// Without animation, the incoming card is shown at once if card content is
				// visible.
				nextCard.SetElementVisibilities(IsVisibleCardContent);
			}
		}

		/// <summary>
		/// The old timer is stopped first, so at most one watch timer runs at a time.
		/// </summary>
		public override void StartWatchMoveAnimationTimer()
		{
			StopWatchMoveAnimationTimer();
			mAnimationTimer = new AnimationTimer(16);
			mAnimationTimer.Elapsed += AnimationTimerEventHandler;
			mAnimationTimer.Start();
		}

		public override void StopWatchMoveAnimationTimer()
		{
			if (mAnimationTimer != null)
			{
				mAnimationTimer.Stop();
				mAnimationTimer = null;
			}
		}

		public override void UpdateWatchPosition()
		{
			// The translation is measured from card 1's watch bounds, where InitializeLayout lays
			// the watch out.
			Rectangle defaultWatchRect = CardItems[1].WatchBounds;
			Rectangle currentWatchRect = CardItems[(int)CardIndex].WatchBounds;
			// Example: card 1's watch at (100, 200) and the current card's at (40, 200) gives
			// TranslationX -60 and TranslationY 0.
			this.WatchView.TranslationX = currentWatchRect.X - defaultWatchRect.X;
			this.WatchView.TranslationY = currentWatchRect.Y - defaultWatchRect.Y;
		}

		/// <summary>
		/// The handler does nothing until the first switch creates mWatchAnimation. After that it
		/// re-applies TransitionAnimPosition on every tick until the timer is stopped, for example
		/// by InitializeLayout with init.
		/// </summary>
		public void AnimationTimerEventHandler(object source, EventArgs e)
		{
			if (mWatchAnimation != null)
			{
				mWatchAnimation.Animate(TransitionAnimPosition);
			}
		}

		/// <summary>
		/// When the aborted animation is this control's page animation, the current card gets
		/// OnTransitionAnimationFinished(true) instead of the base handling.
		/// </summary>
		public override void OnAnimationAborted(string name)
		{
			if (name == mCardAnimationName)
			{
				CardItem curItem = CardItems[(int)CardIndex];
				curItem.OnTransitionAnimationFinished(true);
			}
			else
				base.OnAnimationAborted(name);
		}

		/// <summary>
		/// The index is clamped to the last card; for example, 5 with three cards becomes 2. The
		/// value is unsigned, so Math.Max with 0 never changes it.
		/// </summary>
		protected override void SetCardIndexImplNoAnim(uint index, bool force = false)
		{
			AbortCardAnimation();
			uint tempIndex = Math.Max(0, Math.Min(index, (uint)(CardItems.Count - 1)));
			uint prev = CardIndex;
			CardIndex = tempIndex;
			// The forced path switches synchronously, with no page animation. The old card only
			// receives the disappearing calls if the index actually changed. It then runs a full
			// init layout and starts the wave scroll and, if needed, the clock updater.
			if (force)
			{
				CardItem nextCard = CardItems[(int)CardIndex];
				CardItem prevCard = CardItems[(int)prev];

				if (CardIndex != prev)
				{
					prevCard.OnDisappearingStarted(false);
					prevCard.OnDisappearingFinished();
				}

				nextCard.SetElementEnabled(true);
				nextCard.OnAppearingStarted(force);
				Log.Debug("", "***** nextCard.OnAppearingStarted():" + CardIndex);

				InitializeLayout(mWidth, mHeight, true);

				nextCard.OnAppearingFinished();

				BackgroundWaveView waveView = (BackgroundView as BackgroundViewQXMJ5).WaveView;
				waveView.StartAnimation();
				if (!ClockUpdater.IsRunning)
				{
					ClockUpdater.UpdateClocks();
					ClockUpdater.Start();
				}
			}
			else
			{
				// Re-selecting the same card pairs it with PrevCardIndex from the base rather than
				// with itself, and replays the page-show animation from 0.
				if (CardIndex == prev)
				{
					// Same card
					CardItem nextCard = CardItems[(int)CardIndex];
					CardItem prevCard = CardItems[(int)PrevCardIndex];
					nextCard.SetElementEnabled(true);
					nextCard.OnAppearingStarted(force);
					Log.Debug("", "***** nextCard.OnAppearingStarted():" + CardIndex);

					// Transition animations are initialised without page animation, and the tabs
					// are re-laid around the new current tab before the page-show animation
					// starts.
					InitTransitionAnimations(CardIndex, PrevCardIndex, true);
					nextCard.AnimatePageCard(0.0);
					InitializeTabLayout(mWidth, mHeight, false);

					nextCard.SetElementVisibilities(IsVisibleCardContent);
					prevCard.SetElementVisibilities(false);

					uint duration = nextCard.PageShowAnimDuration;

					ClockUpdater.UpdateClocks();
					Animation translateAnim = new Animation();
					translateAnim.Add(
						0.0,
						1.0,
						new Animation(
							(p) => {
								nextCard.AnimatePageCard(p);
							},
							0.0, 1.0, Easing.Linear,
							() =>
							{
								// When the page-show animation ends, the background and tabs are
								// re-laid without init. The card is told its transition and
								// appearing have finished, and the wave scroll and clock resume.
								InitializeLayout(mWidth, mHeight, false);
								Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):" + CardIndex);
								nextCard.OnTransitionAnimationFinished(true);
								Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():" + CardIndex);
								nextCard.OnAppearingFinished();
								mCardAnimationName = null;
								BackgroundWaveView waveView = (BackgroundView as BackgroundViewQXMJ5).WaveView;
								waveView.StartAnimation();
								if (!ClockUpdater.IsRunning)
								{
									ClockUpdater.UpdateClocks();
									ClockUpdater.Start();
								}
							}));
					mCardAnimationName = Owner.StartAnimation(translateAnim, duration, Easing.Linear, null, 16);
				}
				else
				{
					// A different card runs the same show sequence, paired with the card that was
					// current before the clamp.
					CardItem nextCard = CardItems[(int)CardIndex];
					CardItem prevCard = CardItems[(int)prev];
					nextCard.SetElementEnabled(true);
					nextCard.OnAppearingStarted(false);
					Log.Debug("", "***** nextCard.OnAppearingStarted() :" + CardIndex);
					InitTransitionAnimations(CardIndex, prev, true);
					nextCard.AnimatePageCard(0.0);
					InitializeTabLayout(mWidth, mHeight, false);

					nextCard.SetElementVisibilities(IsVisibleCardContent);
					prevCard.SetElementVisibilities(false);

					uint duration = nextCard.PageShowAnimDuration;

					ClockUpdater.UpdateClocks();
					Animation translateAnim = new Animation();
					translateAnim.Add(
						0.0,
						1.0,
						new Animation(
							(p) => {
								nextCard.AnimatePageCard(p);
							},
							0.0, 1.0, Easing.Linear,
							() =>
							{
								InitializeLayout(mWidth, mHeight, false);
								Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):" + CardIndex);
								nextCard.OnTransitionAnimationFinished(true);
								Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():" + CardIndex);
								nextCard.OnAppearingFinished();
								mCardAnimationName = null;
								BackgroundWaveView waveView = (BackgroundView as BackgroundViewQXMJ5).WaveView;
								waveView.StartAnimation();
								if (!ClockUpdater.IsRunning)
								{
									ClockUpdater.UpdateClocks();
									ClockUpdater.Start();
								}
							}));
					mCardAnimationName = Owner.StartAnimation(translateAnim, duration, Easing.Linear, null, 16);
				}

			}
		}

		/// <summary>
		/// Only the card at aCardIndex can be visible, and only while card content is visible.
		/// </summary>
		private void SetElementVisibilities(uint aCardIndex)
		{
			for (int i = 0; i < CardItems.Count; ++i)
			{
				CardItem item = CardItems[i];
				item.SetElementVisibilities(i == aCardIndex && IsVisibleCardContent);
			}
		}

		/// <summary>
		/// The environmental background is refreshed from the watch provider's current watch each
		/// time the control starts appearing.
		/// </summary>
		public override void OnAppearingStarted()
		{
			base.OnAppearingStarted();
			BackgroundViewQXMJ5 bg = BackgroundView as BackgroundViewQXMJ5;
			bg.UpdateEnvironmentalBackground(mWatchProvider);
		}

		/// <summary>
		/// The wave scroll runs only between appearing-finished and disappearing-started.
		/// </summary>
		public override void OnAppearingFinished()
		{
			base.OnAppearingFinished();
			BackgroundWaveView waveView = (BackgroundView as BackgroundViewQXMJ5).WaveView;
			waveView.StartAnimation();
		}

		public override void OnDisappearingStarted()
		{
			BackgroundWaveView waveView = (BackgroundView as BackgroundViewQXMJ5).WaveView;
			waveView.StopAnimation();

			base.OnDisappearingStarted();
		}

		/// <summary>
		/// Returns the first tab whose bounds, including the tap margin, contain the point, or -1
		/// if none does.
		/// </summary>
		protected override int FindTab(Point point)
		{
			int index = -1;
			for (int i = 0; i < Tabs.Count; ++i)
			{
				if (Tabs[i].Bounds.Contains(point))
				{
					index = i;
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// The current tab takes the given opacity and the others are capped at 0.4. For example,
		/// 1.0 gives 0.4 and 0.2 stays 0.2.
		/// </summary>
		public override void ChangeTabOpacity(double aOpacity)
		{
			for (int i = 0; i < Tabs.Count; ++i)
			{
				DordarioLabel label = Tabs[i];

				if (i == (int)CardIndex)
				{
					label.Opacity = aOpacity;
				}
				else
				{
					label.Opacity = Math.Min((float)0.4, aOpacity);
				}
			}
		}

		/// <summary>
		/// The flick threshold is half the width; a width of 360 gives 180.
		/// </summary>
		public override void InitializeLayout(double width, double height, bool init)
		{
			mWidth = width;
			mHeight = height;
			FlickThreshold = (float)(width/2);


			BackgroundViewQXMJ5 bg = BackgroundView as BackgroundViewQXMJ5;
			Rectangle bgBounds = new Rectangle(0, 0, mWidth, mHeight);
			AbsoluteLayout.SetLayoutBounds(bg, bgBounds);
			bg.LayoutContent(mWidth, mHeight);
			InitializeTabLayout(width, height, init);


			// Only an init layout lays out every card. It also stops the watch timer and puts the
			// watch at card 1's bounds, translated to the current card.
			if (init)
			{
				for (int i = 0; i < CardItems.Count; ++i)
				{
					CardItem item = CardItems[i];
					LayoutContents(item);
					item.SetElementVisibilities(i == CardIndex && IsVisibleCardContent);
				}

				StopWatchMoveAnimationTimer();
				Rectangle watchRect = CardItems[1].WatchBounds;
				AbsoluteLayout.SetLayoutBounds(this.WatchView, watchRect);
				UpdateWatchPosition();
			}
		}

		/// <summary>
		/// The 0.5-high border and 5-high marker sit at the top of the tab area. The current label
		/// is centred horizontally, and the other labels are placed outward from it, left and
		/// right.
		/// </summary>
		private void InitializeTabLayout(double width, double height, bool init)
		{
			double y = height - TAB_HEIGHT;
			AbsoluteLayout.SetLayoutBounds(Border, new Rectangle(0, y, width, 0.5));
			AbsoluteLayout.SetLayoutBounds(BorderMarker, new Rectangle(0, y, width, 5));

			CardItem curCard = CardItems[(int)CardIndex];
			DordarioLabel curLabel = Tabs[(int)CardIndex];
			double markerWidth = MeasureLabelWidth(curLabel) + TAB_TAP_MARGIN * 2;
			var line = BorderMarker as ClippingLine;
			line.TranslationX = (width - markerWidth) / 2;
			line.LineWidth(markerWidth);

			// Vertical centre of the tab area, leaving out its bottom 11 units. Example: height
			// 600 and TAB_HEIGHT 51 give 600 - 11 - 20 = 569.
			double centerY = height - 11 - (TAB_HEIGHT - 11) / 2;

			Rectangle rect = Rectangle.Zero;
			Rectangle fRect;



			DordarioLabel curCardLabel = Tabs[(int)CardIndex];
			curCardLabel.TextColor = FOCUS_COLOR;
			curCardLabel.VerticalTextAlignment = TextAlignment.Center;
			curCardLabel.HorizontalTextAlignment = TextAlignment.Center;
			curCardLabel.FontSize = TAB_TEXT_SIZE;
			double textWidth = MeasureLabelWidth(curCardLabel) + TAB_TAP_MARGIN * 2;
			double textHeight = curCardLabel.FontSize + TAB_TAP_MARGIN * 2;
			rect = new Rectangle((width - textWidth) / 2, centerY - textHeight / 2, textWidth, textHeight);
			AbsoluteLayout.SetLayoutBounds(curCardLabel, rect);

			fRect = rect;

			// Spacing scales with width. At width 320, preMarginHalf is 15 and margin is 44, so
			// the gap between padded labels is 44 - 20 = 24. At width 360 the gap is 27.75.
			double preMarginHalf = 15 * (width / 320);
			double margin = preMarginHalf * 2 + 14;

			// Tabs left of the current one are placed from right to left, each ending one gap
			// before the previous rectangle.
			for (int i = (int)CardIndex - 1; i >= 0; --i)
			{
				DordarioLabel label = Tabs[i];
				label.TextColor = UNFOCUS_COLOR;
				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.FontSize = TAB_TEXT_SIZE;
				textWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
				textHeight = label.FontSize + TAB_TAP_MARGIN * 2;
				rect = new Rectangle(rect.Left - (margin - TAB_TAP_MARGIN * 2) - textWidth, centerY - textHeight / 2, textWidth, textHeight);
				AbsoluteLayout.SetLayoutBounds(label, rect);
			}

			// Restores the current tab's rectangle as the anchor for the tabs on its right.
			rect = fRect;

			for (int i = (int)CardIndex + 1; i < CardItems.Count; ++i)
			{
				DordarioLabel label = Tabs[i];
				label.TextColor = UNFOCUS_COLOR;
				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.FontSize = TAB_TEXT_SIZE;
				textWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
				textHeight = label.FontSize + TAB_TAP_MARGIN * 2;
				rect = new Rectangle(rect.Right + (margin - TAB_TAP_MARGIN * 2), centerY - textHeight / 2, textWidth, textHeight);
				AbsoluteLayout.SetLayoutBounds(label, rect);
			}
		}

		/// <summary>
		/// Both environmental-background members below only forward to the background view.
		/// </summary>
		internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation aAnim, uint aDuration)
		{
			BackgroundViewQXMJ5 bg = BackgroundView as BackgroundViewQXMJ5;
			bg.AddEnvironmentalBackgroundSwitchAnimation(aOwner, aWatchProvider, aAnim, aDuration);
		}

		internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
		{
			BackgroundViewQXMJ5 bg = BackgroundView as BackgroundViewQXMJ5;
			bg.OnEnvironmentalBackgroundSwitchAnimationAborted();
		}

		/// <summary>
		/// The background view is disposed before the base control.
		/// </summary>
		public override void Dispose()
		{
			BackgroundViewQXMJ5 bg = BackgroundView as BackgroundViewQXMJ5;
			if (bg != null)
			{
				bg.Dispose();
			}
			base.Dispose();
		}

		/// <summary>
		/// Three layers are stacked in child order: the environmental image container at the
		/// bottom, the waves, and a top image. Each is sized proportionally to fill the view.
		/// </summary>
		private sealed class BackgroundViewQXMJ5 : AbsoluteLayout
		{
			private DordarioImage mBgTopView;
			private AbsoluteLayout mBgEnvViewContainer;
			private DordarioImage mBgEnvView;
			private BackgroundWaveView mBgWaveView;
			internal String mBgEnvFilename;
			/// <summary>
			/// The incoming image and its file name during a cross-fade. Both are null when no
			/// switch is pending.
			/// </summary>
			private DordarioImage mBgEnvViewForSwitching;
			private String mBgEnvFilenameForSwitching;
			public BackgroundWaveView WaveView
			{
				get { return mBgWaveView; }
			}
			public BackgroundViewQXMJ5(DordarioContentPage aOwner)
			{
				mBgEnvViewContainer = new AbsoluteLayout();
				AbsoluteLayout.SetLayoutFlags(mBgEnvViewContainer, AbsoluteLayoutFlags.SizeProportional);
				AbsoluteLayout.SetLayoutBounds(mBgEnvViewContainer, new Rectangle(0, 0, 1, 1));
				Children.Add(mBgEnvViewContainer);
				mBgEnvView = new DordarioImage { Aspect = Aspect.AspectFill };
				AbsoluteLayout.SetLayoutFlags(mBgEnvView, AbsoluteLayoutFlags.SizeProportional);
				AbsoluteLayout.SetLayoutBounds(mBgEnvView, new Rectangle(0, 0, 1, 1));
				mBgEnvViewContainer.Children.Add(mBgEnvView);
				mBgWaveView = new BackgroundWaveView(aOwner);
				AbsoluteLayout.SetLayoutFlags(mBgWaveView, AbsoluteLayoutFlags.SizeProportional);
				AbsoluteLayout.SetLayoutBounds(mBgWaveView, new Rectangle(0, 0, 1, 1));
				Children.Add(mBgWaveView);
				mBgTopView = new DordarioImage
				{
					Aspect = Aspect.AspectFill,
					Source = "cmn_background_top",
				};
				AbsoluteLayout.SetLayoutFlags(mBgTopView, AbsoluteLayoutFlags.SizeProportional);
				AbsoluteLayout.SetLayoutBounds(mBgTopView, new Rectangle(0, 0, 1, 1));
				Children.Add(mBgTopView);
			}
			public void LayoutContent(double aWidth, double aHeight)
			{
				mBgWaveView.LayoutContent(aWidth, aHeight);
			}
			/// <summary>
			/// Recognises the view itself and its three direct layers. Images inside the container
			/// are not included.
			/// </summary>
			public bool IsBackgroundView(Guid aId)
			{
				return aId == Id || aId == mBgTopView.Id || aId == mBgEnvViewContainer.Id || aId == mBgWaveView.Id;
			}
			/// <summary>
			/// A fade is added only when an animation is given, the page has finished appearing,
			/// the current image is still in the container, and the watch's file name differs. Any
			/// earlier pending switch is completed first. The new image is inserted below the
			/// current one at opacity 0 and fades in over the first 100 ms of the given duration;
			/// for example, 500 ms gives the range 0 to 0.2.
			/// </summary>
			internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation anim, uint duration)
			{
				if (anim != null && mBgEnvView != null && aOwner.State == DordarioContentPage.PageState.ON_APPEARING_FINISHED)
				{
					int i = mBgEnvViewContainer.Children.IndexOf(mBgEnvView);
					if (i != -1)
					{
						string filename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
						if (filename != mBgEnvFilename)
						{
							ReplaceBgEnvView();
							mBgEnvFilenameForSwitching = filename;
							mBgEnvViewForSwitching = new DordarioImage { Aspect = Aspect.AspectFill, Opacity = 0, Source = mBgEnvFilenameForSwitching };
							AbsoluteLayout.SetLayoutBounds(mBgEnvViewForSwitching, mBgEnvView.Bounds);
							mBgEnvViewContainer.Children.Insert(0, mBgEnvViewForSwitching);
							anim.Add(
								0, 100.0 / duration,
								new Animation(
									(o) =>
									{
										mBgEnvViewForSwitching.Opacity = o;
										mBgEnvView.Opacity = 1 - o;
									},
									0, 1, Easing.Linear, ReplaceBgEnvView));
						}
					}
				}
			}
			/// <summary>
			/// Completes a pending switch immediately, so the new image ends up shown at full
			/// opacity.
			/// </summary>
			internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
			{
				ReplaceBgEnvView();
			}
			internal void UpdateEnvironmentalBackground(IWatchProvider aWatchProvider)
			{
				mBgEnvFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
				mBgEnvView.Source = mBgEnvFilename;
			}
			/// <summary>
			/// Does nothing when no switch is pending. Otherwise the incoming image is made opaque,
			/// the old one is removed and disposed, and the incoming image and its file name become
			/// current.
			/// </summary>
			private void ReplaceBgEnvView()
			{
				if (mBgEnvViewForSwitching != null)
				{
					DordarioImage cimg = mBgEnvViewForSwitching;
					mBgEnvViewForSwitching = null;
					cimg.Opacity = 1;
					mBgEnvViewContainer.Children.Remove(mBgEnvView);
					mBgEnvView.Dispose();
					mBgEnvView = cimg;
					mBgEnvFilename = mBgEnvFilenameForSwitching;
					mBgEnvFilenameForSwitching = null;
				}
			}
			public void Dispose()
			{
				if (mBgWaveView != null)
				{
					mBgWaveView.Dispose();
				}

				if (mBgEnvView != null)
				{
					mBgEnvView.Dispose();
				}

				if (mBgTopView != null)
				{
					mBgTopView.Dispose();
				}

				if (mBgEnvViewForSwitching != null)
				{
					mBgEnvViewForSwitching.Dispose();
				}
			}
		}

		/// <summary>
		/// Each wave layer is two copies of one image placed side by side, so moving both by up to
		/// one image width keeps the strip covered. A one-second animation committed on the owner
		/// page scrolls them and is chained for as long as it is not aborted.
		/// </summary>
		private sealed class BackgroundWaveView : AbsoluteLayout, IDisposable
		{
			private static readonly string WAVE_ANIM_NAME = "bg_wave_anim";

			private static readonly double TOP_WAVE_WIDTH = 1138.0;
			private static readonly double TOP_WAVE_HEIGHT = 330.0;
			private static readonly double UNDER_WAVE_WIDTH = 1167.0;
			private static readonly double UNDER_WAVE_HEIGHT = 235.0;

			/// <summary>
			/// The page on which the scroll animation is committed and aborted by name.
			/// </summary>
			private DordarioContentPage mAnimator;
			private DordarioImage mUnderImage0;
			private DordarioImage mUnderImage1;
			private DordarioImage mTopImage0;
			private DordarioImage mTopImage1;
			private Animation mAnimation;
			/// <summary>
			/// Translation each layer started from when the current one-second cycle began. The
			/// wrap logic adjusts it.
			/// </summary>
			private double mTopInitialTransX;
			private double mUnderInitialTransX;
			/// <summary>
			/// StopAnimation sets this flag, and the frame and finish callbacks check it, so a
			/// stopped scroll neither moves nor restarts.
			/// </summary>
			private volatile bool mIsAborted;

			public BackgroundWaveView(DordarioContentPage animator)
			{
				mAnimator = animator;

				// UnderWave
				mUnderImage0 = new DordarioImage {
					Aspect = Aspect.AspectFill,
					Source = "cmn_background_wave_under"
				};
				Children.Add(mUnderImage0);

				mUnderImage1 = new DordarioImage {
					Aspect = Aspect.AspectFill,
					Source = "cmn_background_wave_under"
				};
				Children.Add(mUnderImage1);

				// TopWave
				mTopImage0 = new DordarioImage {
					Aspect = Aspect.AspectFill,
					Source = "cmn_background_wave_top"
				};
				Children.Add(mTopImage0);

				mTopImage1 = new DordarioImage {
					Aspect = Aspect.AspectFill,
					Source = "cmn_background_wave_top"
				};
				Children.Add(mTopImage1);
			}

			/// <summary>
			/// Both layers are anchored to the bottom edge. Example: height 600 puts the top images
			/// at y 270, with the second copy at x 1138.
			/// </summary>
			public void LayoutContent(double width, double height)
			{
				Rectangle rect = new Rectangle(0, height - TOP_WAVE_HEIGHT, TOP_WAVE_WIDTH, TOP_WAVE_HEIGHT);
				AbsoluteLayout.SetLayoutBounds(mTopImage0, rect);
				rect = rect.Offset(TOP_WAVE_WIDTH, 0);
				AbsoluteLayout.SetLayoutBounds(mTopImage1, rect);

				rect = new Rectangle(0, height - UNDER_WAVE_HEIGHT, UNDER_WAVE_WIDTH, UNDER_WAVE_HEIGHT);
				AbsoluteLayout.SetLayoutBounds(mUnderImage0, rect);
				rect = rect.Offset(UNDER_WAVE_WIDTH, 0);
				AbsoluteLayout.SetLayoutBounds(mUnderImage1, rect);
			}

			public void StartAnimation()
			{
				mIsAborted = false;
				StartAnimationImpl();
			}

			/// <summary>
			/// The lock keeps mAnimation to a single committed cycle. Each cycle moves the top wave
			/// 15 and the under wave 30 to the left over 1000 ms, and its finish callback clears
			/// mAnimation and commits the next cycle unless aborted.
			/// </summary>
			private void StartAnimationImpl()
			{
				lock (this)
				{
					if (mAnimation == null)
					{
						mAnimation = new Animation();
						mTopInitialTransX = mTopImage0.TranslationX;
						mAnimation.Add(0.0, 1.0,
							new Animation(
								(x) =>
								{
									if (!mIsAborted)
									{
										mTopImage0.TranslationX = mTopInitialTransX + x;
										mTopImage1.TranslationX = mTopInitialTransX + x;
										// Once the first copy has moved a full width left, both
										// copies jump right by that width. The base is reset to -x
										// so base plus the current offset is zero for the rest of
										// the cycle.
										if (mTopImage0.TranslationX <= -TOP_WAVE_WIDTH)
										{
											mTopImage0.TranslationX += TOP_WAVE_WIDTH;
											mTopImage1.TranslationX += TOP_WAVE_WIDTH;
											mTopInitialTransX = -x;
										}
									}
								},
								start: 0.0, end: -15.0));
						mUnderInitialTransX = mUnderImage0.TranslationX;
						mAnimation.Add(0.0, 1.0,
							new Animation(
								(x) =>
								{
									if (!mIsAborted)
									{
										mUnderImage0.TranslationX = mUnderInitialTransX + x;
										mUnderImage1.TranslationX = mUnderInitialTransX + x;
										if (mUnderImage0.TranslationX <= -UNDER_WAVE_WIDTH)
										{
											mUnderImage0.TranslationX += UNDER_WAVE_WIDTH;
											mUnderImage1.TranslationX += UNDER_WAVE_WIDTH;
											mUnderInitialTransX = -x;
										}
									}
								},
								start: 0.0, end: -30.0));
						mAnimation.Commit(mAnimator, WAVE_ANIM_NAME, length: 1000, easing: Easing.Linear, finished: (d, b) =>
						{
							mAnimation = null;
							if (!mIsAborted)
							{
								StartAnimationImpl();
							}
						});
					}
				}
			}

			/// <summary>
			/// The flag is set before aborting so the finish callback does not commit another
			/// cycle.
			/// </summary>
			public void StopAnimation()
			{
				lock (this)
				{
					if (mAnimation != null)
					{
						mIsAborted = true;
						mAnimator.AbortAnimation(WAVE_ANIM_NAME);
					}
				}
			}

			public void SetBottomMargin(double margin)
			{
				mTopImage0.TranslationY = margin;
				mTopImage1.TranslationY = margin;
				mUnderImage0.TranslationY = margin;
				mUnderImage1.TranslationY = margin;
			}

			/// <summary>
			/// Adds the offsets and wraps each layer once into one image width. Example: top at
			/// -1100 with -100 gives -1200, which wraps to -62; top at -20 with +50 gives 30, which
			/// wraps to -1108.
			/// </summary>
			public void SetWaveTranslate(double topWaveX, double underWaveX)
			{
				double x = mTopImage0.TranslationX + topWaveX;
				if (x < -TOP_WAVE_WIDTH)
				{
					x += TOP_WAVE_WIDTH;
				}
				else
				{
					if (x > 0)
					{
						x -= TOP_WAVE_WIDTH;
					}
				}
				mTopImage0.TranslationX = x;
				mTopImage1.TranslationX = x;

				x = mUnderImage0.TranslationX + underWaveX;
				if (x < -UNDER_WAVE_WIDTH)
				{
					x += UNDER_WAVE_WIDTH;
				}
				else
				{
					if (x > 0)
					{
						x -= UNDER_WAVE_WIDTH;
					}
				}
				mUnderImage0.TranslationX = x;
				mUnderImage1.TranslationX = x;
			}
			/// <summary>
			/// The margin animation starts from the top image's current TranslationY and eases out
			/// to the target.
			/// </summary>
			public CardAnimation CreateBottomMarginTranslateAnimation(double beginAt, double finishAt, double margin)
			{
				return new CardAnimation(beginAt, finishAt,
					(y) =>
					{
						mTopImage0.TranslationY = y;
						mTopImage1.TranslationY = y;
						mUnderImage0.TranslationY = y;
						mUnderImage1.TranslationY = y;
					},
					start: mTopImage0.TranslationY, end: margin, easing: Easing.CubicOut);
			}

			/// <summary>
			/// Start and end are captured when the animation is created, and each frame wraps the
			/// value once. Example: start -1000 with dx -504 ends at -1504, and a frame value of
			/// -1200 is drawn at -62.
			/// </summary>
			public CardAnimation CreateTopWaveMoveAnimation(double beginAt, double finishAt, double dx)
			{
				return new CardAnimation(beginAt, finishAt,
					(x) =>
					{
						if (x <= -TOP_WAVE_WIDTH)
						{
							x += TOP_WAVE_WIDTH;
						}
						else
						{
							if (x >= 0.0)
							{
								x -= TOP_WAVE_WIDTH;
							}
						}
						mTopImage0.TranslationX = x;
						mTopImage1.TranslationX = x;
					},
					start: mTopImage0.TranslationX, end: mTopImage0.TranslationX + dx, easing: Easing.CubicOut);
			}

			public CardAnimation CreateUnderWaveMoveAnimation(double beginAt, double finishAt, double dx)
			{
				return new CardAnimation(beginAt, finishAt,
					(x) =>
					{
						if (x <= -UNDER_WAVE_WIDTH)
						{
							x += UNDER_WAVE_WIDTH;
						}
						else
						{
							if (x >= 0.0)
							{
								x -= UNDER_WAVE_WIDTH;
							}
						}
						mUnderImage0.TranslationX = x;
						mUnderImage1.TranslationX = x;
					},
					start: mUnderImage0.TranslationX, end: mUnderImage0.TranslationX + dx, easing: Easing.CubicOut);
			}

			/// <summary>
			/// Stops the scroll, removes the images, then disposes and drops them.
			/// </summary>
			public void Dispose()
			{
				StopAnimation();
				Children.Clear();

				mUnderImage0.Dispose();
				mUnderImage1.Dispose();
				mTopImage0.Dispose();
				mTopImage1.Dispose();

				mUnderImage0 = null;
				mUnderImage1 = null;
				mTopImage0 = null;
				mTopImage1 = null;
			}
		}
	}
}
