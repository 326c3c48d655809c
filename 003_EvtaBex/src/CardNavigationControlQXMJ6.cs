/*
 * Switches between cards in a control that shows a row of text tabs above a thin blue border line,
 * moves a shared watch view between cards with a spring, and draws a layered background of an
 * environment image plus two scrolling wave strips. InitCardIndexAnimated prepares a swipe. It
 * queues animations for the waves, the tab-row slide, the border marker and the tab colours, and
 * steps the watch from a timer. SetCardIndexImplNoAnim switches cards with the card's own
 * page-show animation, then restarts the waves and clock updates when it finishes.
 * InitializeLayout stores the size that later switches reuse and lays the watch out at card 1.
 * Every watch position is an offset from that card, so at least two cards are needed.
 * mCardAnimationName holds the name of the running page animation so OnAnimationAborted can
 * recognise it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// Tabs are created and laid out here, and card order, tab order and index order are the same
	/// throughout.
	/// </summary>
	public class CardNavigationControlQXMJ6
		: CardNavigationControl
	{
		/// <summary>
		/// Horizontal shift applied to every tab during a swipe: minus the distance between the new
		/// and old tab centres. For example, an old centre at 160 and a new one at 240 gives -80,
		/// so the row slides left until the new tab sits where the old one was. The tab slide's
		/// final callback resets it to 0.
		/// </summary>
		double mTabDx;

		/// <summary>
		/// Recreated by each StartWatchMoveAnimationTimer call. Its Elapsed handler advances
		/// mWatchAnimation to TransitionAnimPosition.
		/// </summary>
		AnimationTimer mAnimationTimer;

		/// <summary>
		/// A new spring is made for each transition. Its Move is called once per 1/60 s step, so
		/// how far the watch has travelled depends on the number of steps taken.
		/// </summary>
		Spring mSpring;

		CardAnimation mWatchAnimation;
		/// <summary>
		/// Time of day in milliseconds when the watch animation's step clock was reset.
		/// </summary>
		double mWatchAnimationTime;
		/// <summary>
		/// Spring steps already taken since that reset. Each progress callback takes only the
		/// missing steps, so the spring stays in step with real time.
		/// </summary>
		int mWatchAnimationCount;

		IWatchProvider mWatchProvider;

		/// <summary>
		/// Last size given to InitializeLayout. SetCardIndexImplNoAnim has no size parameters and
		/// lays out with these, so they are 0 until InitializeLayout has run.
		/// </summary>
		double mWidth;
		double mHeight;
		/// <summary>
		/// A 0.5-high line across the full width at the top of the tab strip. It is null until
		/// CreateTabs runs.
		/// </summary>
		internal View Border { get; private set; } // BoxView
		/// <summary>
		/// A 5-high ClippingLine whose width and TranslationX are set so it sits centred under the
		/// selected tab.
		/// </summary>
		internal View BorderMarker { get; private set; }

		/// <summary>
		/// Hides or shows every direct child except the background layers. It then lets only the
		/// current card's elements show, and only when isVisibleCardContent is true.
		/// </summary>
		protected override void SetBackgroundOnly(bool isVisibleCardContent)
		{
			BackgroundViewQXMJ6 background = (BackgroundViewQXMJ6)BackgroundView;

			foreach (View child in Children)
			{
				// Backgroundは非表示にしない
				if (!background.IsBackgroundView(child.Id))
				{
					child.IsVisible = isVisibleCardContent;
				}
			}

			// いま表示しているカードの要素も一時的に非表示にする. カードスクロール中に一時的にBackgroundを表示するため.
			for (int i = 0; i < CardItems.Count; i++)
			{
				var card = CardItems[i];
				card.SetElementVisibilities(isVisibleCardContent && i == CardIndex, false);
			}
		}

		/// <summary>
		/// Reads the background view's current file name by casting BackgroundView, so it depends
		/// on the control having a BackgroundViewQXMJ6, as the first constructor creates.
		/// </summary>
		public string BgEnvFilename
		{
			get
			{
				BackgroundViewQXMJ6 background = (BackgroundViewQXMJ6)BackgroundView;
				return background.mBgEnvFilename;
			}
		}

		/// <summary>
		/// Builds the BackgroundViewQXMJ6 that the rest of the class casts BackgroundView to, then
		/// defers to the main constructor.
		/// </summary>
		public CardNavigationControlQXMJ6(GarrezoAppPage owner, IWatchProvider watchProvider,
			string backgroundImage, IList<CardItem> cardItems,
			uint defaultItemIndex = 0)
			: this(owner, watchProvider,
				new BackgroundViewQXMJ6(owner),
				cardItems, defaultItemIndex)
		{
		}

		/// <summary>
		/// One label per card, in CardItems order, filled by CreateTabs. Tab i belongs to card i.
		/// Field initialisers run before the base constructor, so the list exists during base
		/// construction.
		/// </summary>
		internal readonly IList<DordarioLabel> Tabs = new List<DordarioLabel>();

		public CardNavigationControlQXMJ6(GarrezoAppPage owner, IWatchProvider watchProvider, View backgroundView,
			IList<CardItem> cardItems, uint defaultItemIndex = 0)
			: base(owner, watchProvider, backgroundView, cardItems, defaultItemIndex)
		{
			// Assigned only after the base constructor returns, so it is still null during any
			// work done inside base construction.
			mWatchProvider = watchProvider;
		}

		/// <summary>
		/// Adds Border, then BorderMarker, then one label per card to Children. It throws
		/// ArgumentException at the first card whose TabTitle is null or empty. By then the lines
		/// and any earlier tabs have already been added.
		/// </summary>
		protected override void CreateTabs()
		{
			Border = new BoxView()
			{
				BackgroundColor = Color.FromRgb(0, 138, 215),
				InputTransparent = false
			};
			Children.Add(Border);
			BorderMarker = new ClippingLine()
			{
				LineColor = Color.FromRgb(0, 138, 215),
				InputTransparent = false
			};
			Children.Add(BorderMarker);

			int j = 0;
			foreach (var card in CardItems)
			{
				if (string.IsNullOrEmpty(card.TabTitle))
				{
					throw new ArgumentException("Tab title must not be empty");
				}

				// AutomationId uses the zero-based card position, for example ATLabel_Tab0 for the
				// first tab.
				DordarioLabel tab = new DordarioLabel()
				{
					AutomationId = string.Format("ATLabel_Tab{0}", j),
					BackgroundColor = Color.Transparent,
					Text = card.TabTitle,
					DesignFont = DordarioLabel.ROBOTO_REGULAR
				};
				j++;
				Children.Add(tab);
				Tabs.Add(tab);
			}
		}

		/// <summary>
		/// Prepares a card change after the base call. It hides the incoming card while it
		/// animates, starts the old card's disappearing, disables both cards and builds the watch
		/// spring animation. It then queues the wave, margin, marker, tab-slide and tab-colour
		/// animations through AddSwipeCardAnimation. When animating, it also runs the old card's
		/// page-hide animation on Owner. Both cards must be CardItemQXMJ6, because the "as" casts
		/// give null otherwise.
		/// </summary>
		protected override void InitCardIndexAnimated(uint aCardIndex, uint aPrevCardIndex, bool aNotAnimate)
		{
			base.InitCardIndexAnimated(aCardIndex, aPrevCardIndex, aNotAnimate);

			CardItemQXMJ6 prevCard = CardItems[(int)aPrevCardIndex] as CardItemQXMJ6;
			CardItemQXMJ6 nextCard = CardItems[(int)aCardIndex] as CardItemQXMJ6;

			// ウォッチのアニメーションさせるのでアニメーション中は非表示にしておく.
			if (!aNotAnimate)
			{
				// Any running card animation is stopped before the incoming card's elements are
				// hidden for the watch move.
				AbortCardAnimation();
				nextCard.SetElementVisibilities(false, false);
			}

			prevCard.OnDisappearingStarted(false);

			Log.Debug("", "***** prevCard.OnDisappearingStarted(false):" + aPrevCardIndex);

			ClockUpdater.UpdateClocks();
			nextCard.SetElementEnabled(false);
			prevCard.SetElementEnabled(false);

			// タブアニメーション
			DordarioLabel prevTab = Tabs[(int)aPrevCardIndex];
			DordarioLabel nextTab = Tabs[(int)aCardIndex];
			Rectangle prevTabBounds = prevTab.Bounds;
			Rectangle nextTabBounds = nextTab.Bounds;
			// Negative of the centre-to-centre distance, because the row must move opposite to the
			// direction of the newly selected tab.
			mTabDx = -(nextTabBounds.Center.X - prevTabBounds.Center.X);

			// カードのアニメーション
			Rectangle watchRect = CardItems[1].WatchBounds;
			AbsoluteLayout.SetLayoutBounds(WatchView, watchRect);
			// Total watch displacement from the old card's watch bounds to the new card's watch
			// bounds.
			double watchDx = nextCard.WatchBounds.X - prevCard.WatchBounds.X;
			double watchDy = nextCard.WatchBounds.Y - prevCard.WatchBounds.Y;
			mSpring = new Spring(0.06d, 0.5d, 0, 0);
			// Ends at 400 / SwipeAnimDuration of the swipe, for example 0.5 when SwipeAnimDuration
			// is 800.
			mWatchAnimation = new CardAnimation(0, 400.0 / SwipeAnimDuration, (p) => {
				var currentTime = DateTime.Now;
				// Number of 1/60 s steps due since the clock was reset. For example, 50 ms gives 3
				// steps; with mWatchAnimationCount at 1, tick is 2, so the loop moves the spring
				// twice.
				var dif = (currentTime.TimeOfDay.TotalMilliseconds - mWatchAnimationTime) * 60 / 1000;
				var tick = dif - mWatchAnimationCount;
				for (int i = 0; i < tick; i++) {
					// The spring target is the displacement scaled by progress p. The old card's
					// offset from card 1 is added because the watch is laid out at card 1.
					var center = mSpring.Move(watchDx * p, watchDy * p);
					WatchView.TranslationX = center.X + (prevCard.WatchBounds.X - watchRect.X);
					WatchView.TranslationY = center.Y + (prevCard.WatchBounds.Y - watchRect.Y);
					mWatchAnimationCount++;
				}
			}, 0, 1, Easing.Linear, () => {
				// Resets the step clock and counts the single Move made here as step 1, so tick
				// counting in the progress callback starts from this moment at the old position.
				var currentTime = DateTime.Now;
				mWatchAnimationTime = currentTime.TimeOfDay.TotalMilliseconds;
				mWatchAnimationCount = 1;
				var center = mSpring.Move(0, 0);
				WatchView.TranslationX = center.X + (prevCard.WatchBounds.X - watchRect.X);
				WatchView.TranslationY = center.Y + (prevCard.WatchBounds.Y - watchRect.Y);
			}, () => {
				// Moves the spring once toward the full displacement, so the watch ends at the
				// target.
				var center = mSpring.Move(watchDx, watchDy);
				WatchView.TranslationX = center.X + (prevCard.WatchBounds.X - watchRect.X);
				WatchView.TranslationY = center.Y + (prevCard.WatchBounds.Y - watchRect.Y);
			}, true);
			// Starts the timer whose handler feeds TransitionAnimPosition into mWatchAnimation.
			StartWatchMoveAnimationTimer();
			// Signed number of cards moved. Going from card 0 to card 2 gives 2, so dxEnv is -1008
			// and dyEnv is -1386. Going back from 2 to 0 gives the positive values.
			double envRatio = (double)aCardIndex - (double)aPrevCardIndex;
			const double envDx = -504.0;
			const double envDy = -693;
			double dxEnv = envDx * envRatio;
			double dyEnv = envDy * envRatio;

			BackgroundWaveView waveView = ((BackgroundViewQXMJ6)BackgroundView).WaveView;
			// The top wave starts at 300 / SwipeAnimDuration and runs to the end of the swipe,
			// shifting horizontally by dxEnv.
			CardAnimation topWave = waveView.CreateTopWaveMoveAnimation(300.0f / (float)SwipeAnimDuration, 1, dxEnv);
			AddSwipeCardAnimation(topWave);
			// The under wave also moves horizontally, by dyEnv, from the start of the swipe until
			// 700 / SwipeAnimDuration.
			CardAnimation underWave = waveView.CreateUnderWaveMoveAnimation(0 / SwipeAnimDuration, 700.0f / (float)SwipeAnimDuration, dyEnv);
			AddSwipeCardAnimation(underWave);
			// Moves the wave strips vertically from their current TranslationY to the new card's
			// WaveBottomMargin.
			CardAnimation bgEnv = waveView.CreateBottomMarginTranslateAnimation(0 / SwipeAnimDuration, 700.0f / (float)SwipeAnimDuration, nextCard.WaveBottomMargin);
			AddSwipeCardAnimation(bgEnv);
			double nextBorderMarkerW = nextTab.Width;
			double prevBorderMarkerW = prevTab.Width;
			// Widens or narrows the marker from the old tab's width to the new one's and keeps it
			// centred. With Width 320 and w 80, TranslationX is 120.
			CardAnimation borderMarkerW = new CardAnimation(0 / SwipeAnimDuration, 400.0 / SwipeAnimDuration, (w) =>
			{
				ClippingLine @lineView = (ClippingLine)BorderMarker;
				@lineView.TranslationX = (Width - w) / 2;
				@lineView.LineWidth(w);
			}, prevBorderMarkerW, nextBorderMarkerW, Easing.CubicOut, null, () => {
				ClippingLine @lineView = (ClippingLine)BorderMarker;
				@lineView.TranslationX = (Width - nextBorderMarkerW) / 2;
				@lineView.LineWidth(nextBorderMarkerW);
			});
			AddSwipeCardAnimation(borderMarkerW);

			CardAnimation tabXText;
			foreach (DordarioLabel tab in Tabs)
			{
				// All tabs become unfocused at once. The colour animation below then fades the new
				// and old tabs.
				tab.TextColor = UNFOCUS_COLOR;
			}

			// Slides all tabs together from 0 to mTabDx. The final callback moves the offset into
			// each label's layout bounds and clears TranslationX and mTabDx, so later layouts
			// start from a zero offset.
			tabXText = new CardAnimation(0 / SwipeAnimDuration, 400.0 / SwipeAnimDuration, (x) => {
				foreach (DordarioLabel label in Tabs)
				{
					label.TranslationX = x;
				}
			}, 0, mTabDx, Easing.CubicOut, null, () => {
				foreach (DordarioLabel label in Tabs)
				{
					AbsoluteLayout.SetLayoutBounds(label, label.Bounds.Offset(mTabDx, 0));
					label.TranslationX = 0;
				}

				mTabDx = 0;
			});
			AddSwipeCardAnimation(tabXText);
			// Blends linearly with p from 0 to 1: the incoming tab goes from unfocused to focused
			// and the outgoing tab the other way. Channels are 0–1 doubles scaled to 0–255 and
			// truncated. For red, with focus 0 and white 1 at p = 0.5, the outgoing tab gets 0.5 ×
			// 255 = 127.
			CardAnimation tabColor = new CardAnimation(0 / SwipeAnimDuration, 400.0 / SwipeAnimDuration, (p) => {
				double[] aUnfocusColorTabText = {
					FOCUS_COLOR.R + (UNFOCUS_COLOR.R - FOCUS_COLOR.R) * p,
					FOCUS_COLOR.G + (UNFOCUS_COLOR.G - FOCUS_COLOR.G) * p,
					FOCUS_COLOR.B + (UNFOCUS_COLOR.B - FOCUS_COLOR.B) * p
				};
				var aUnfocusColorTabTextAppliedColor = Color.FromRgb(
															(int)(aUnfocusColorTabText[0] * 255),
															(int)(aUnfocusColorTabText[1] * 255),
															(int)(aUnfocusColorTabText[2] * 255)
														);
				double[] aFocusColorTabText = {
					UNFOCUS_COLOR.R + (FOCUS_COLOR.R - UNFOCUS_COLOR.R) * p,
					UNFOCUS_COLOR.G + (FOCUS_COLOR.G - UNFOCUS_COLOR.G) * p,
					UNFOCUS_COLOR.B + (FOCUS_COLOR.B - UNFOCUS_COLOR.B) * p
				};
				var aFocusColorTabTextAppliedColor = Color.FromRgb(
															(int)(aFocusColorTabText[0] * 255),
															(int)(aFocusColorTabText[1] * 255),
															(int)(aFocusColorTabText[2] * 255)
														);
				for (int i = 0; i < Tabs.Count; i++)
				{
					DordarioLabel label = Tabs[i];
					// CardIndex is already the new index at this point. Only that tab fades in,
					// the previous tab fades toward unfocused, and the others stay unfocused.
					label.TextColor = (i == CardIndex) ? aFocusColorTabTextAppliedColor : ((i == aPrevCardIndex) ? aUnfocusColorTabTextAppliedColor : UNFOCUS_COLOR);
				}

			}, 0, 1, Easing.Linear, null, null);
			AddSwipeCardAnimation(tabColor);
			if (!aNotAnimate)
			{
				nextCard.SetElementEnabled(false);
				prevCard.SetElementEnabled(false);
				// The old card's hide animation runs for that card's own PageHideAnimDuration.
				uint prevDuration = prevCard.PageHideAnimDuration;
				var prevAnim = new Animation();
				// Drives the old card's page animation. When it completes, the callback hides the
				// card, finishes its disappearing and clears mCardAnimationName.
				prevAnim.Add(0, 1, new Animation((p) => {
					prevCard.AnimatePageCard(p);
				}, 0, 1, Easing.Linear, () => {
					prevCard.OnTransitionAnimationFinished(false);
					Log.Debug("", "***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnTransitionAnimationFinished(false) " + aPrevCardIndex);
					prevCard.SetElementVisibilities(false, false);

					prevCard.OnDisappearingFinished();
					Log.Debug("", "***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnDisappearingFinished():" + aPrevCardIndex);
					mCardAnimationName = null;
				}));
				// The returned name is stored so OnAnimationAborted can tell this animation apart
				// from others.
				mCardAnimationName = Owner.StartAnimation(prevAnim, prevDuration, Easing.Linear, null);
				// The looping wave animation also writes the strips' TranslationX, so it is
				// stopped while the swipe animations move them.
				waveView.StopAnimation();
			}
			else
			{
				// Without animation, the incoming card shows at once if card content is currently
				// visible.
				nextCard.SetElementVisibilities(IsVisibleCardContent, false);
			}
		}

		/// <summary>
		/// Stops any existing timer first, so only one timer at a time drives mWatchAnimation.
		/// </summary>
		public override void StartWatchMoveAnimationTimer()
		{
			StopWatchMoveAnimationTimer();
			mAnimationTimer = new AnimationTimer(16);
			mAnimationTimer.Elapsed += AnimationTimerEventHandler;
			mAnimationTimer.Start();
		}

		/// <summary>
		/// Safe to call repeatedly. The field is nulled, so a second call does nothing.
		/// </summary>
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
			// Watch translation is measured from card 1's bounds, because InitializeLayout lays
			// the watch out at card 1.
			Rectangle currentWatchRect = CardItems[1].WatchBounds;
			Rectangle nextWatchRect = CardItems[(int)CardIndex].WatchBounds;
			// For example, card 1's watch at X 100 and the current card's at X 40 give
			// TranslationX -60.
			WatchView.TranslationX = nextWatchRect.X - currentWatchRect.X;
			WatchView.TranslationY = nextWatchRect.Y - currentWatchRect.Y;
		}

		/// <summary>
		/// Does nothing until a transition has created mWatchAnimation. After that it re-applies
		/// the latest transition position on every tick.
		/// </summary>
		public void AnimationTimerEventHandler(System.Object source, EventArgs e)
		{
			if (mWatchAnimation != null)
			{
				mWatchAnimation.Animate(TransitionAnimPosition);
			}
		}

		/// <summary>
		/// If the aborted animation is the stored page animation, the card at the current CardIndex
		/// is told its transition finished with true. Any other name goes to the base class.
		/// </summary>
		public override void OnAnimationAborted(string name)
		{
			if (name == mCardAnimationName) {
				CardItem prevCard = CardItems[(int)CardIndex];
				prevCard.OnTransitionAnimationFinished(true);
			}
			else
			{
				base.OnAnimationAborted(name);
			}
		}

		/// <summary>
		/// Switches cards without a swipe. force swaps immediately with a full relayout. Otherwise
		/// the new card plays its page-show animation, and on completion the layout is refreshed,
		/// the appearing events finish, and the waves and clocks restart.
		/// </summary>
		protected override void SetCardIndexImplNoAnim(uint index, bool force = false)
		{
			AbortCardAnimation();

			// Caps the index at the last card, so 7 with three cards becomes 2.
			uint clampedIndex = Math.Max(0, Math.Min(index, (uint)(CardItems.Count - 1)));

			uint prevCardIndex = CardIndex;
			CardIndex = clampedIndex;


			if (force) {  // 強制的にアニメーション無しでカードを切り替え
				CardItem nextCard = CardItems[(int)CardIndex];
				CardItem prevCard = CardItems[(int)prevCardIndex];

				// 一つしか動いてないときは内部で呼ばれているので二つ呼ぶことはしない
				if (CardIndex != prevCardIndex)
				{
					prevCard.OnDisappearingStarted(false);
					prevCard.OnDisappearingFinished();
				}

				nextCard.SetElementEnabled(true);
				nextCard.OnAppearingStarted(force);
				Log.Debug("", "***** nextCard.OnAppearingStarted():" + CardIndex);
				// init is true, so every card is laid out again, the watch is reset to the current
				// card and its timer is stopped.
				InitializeLayout(mWidth, mHeight, true);
				nextCard.OnAppearingFinished();

				CardNavigationControlQXMJ6.BackgroundWaveView waveView = ((CardNavigationControlQXMJ6.BackgroundViewQXMJ6)BackgroundView).WaveView;
				waveView.StartAnimation();

				// Clocks are refreshed and the updater is started only if it is not already
				// running.
				if (!ClockUpdater.IsRunning) {
					ClockUpdater.UpdateClocks ();
					ClockUpdater.Start ();
				}
				return;
			}

			int duration;

			// 同じカード
			if (CardIndex == prevCardIndex)
			{
				CardItem nextCard = CardItems[(int)CardIndex];
				CardItem prevCard = CardItems[(int)PrevCardIndex];

				nextCard.SetElementEnabled(true);
				nextCard.OnAppearingStarted(force);
				Log.Debug("", "***** nextCard.OnAppearingStarted():" + CardIndex);
				// Transitions are initialised before AnimatePageCard(0.0) puts the card at its
				// first frame, and before the tabs are laid out for the new index with the stored
				// size.
				InitTransitionAnimations(CardIndex, PrevCardIndex, true);
				nextCard.AnimatePageCard(0.0);
				InitializeTabLayout(mWidth, mHeight, false);
				// Backgroundは最前面にあるので表示してmActiveCardだけ非表示にすると、表示要素が重なって見えてしまう
				nextCard.SetElementVisibilities(IsVisibleCardContent, false);
				prevCard.SetElementVisibilities(false, false);

				// The show animation runs for the incoming card's PageShowAnimDuration.
				duration = (int)nextCard.PageShowAnimDuration;

				ClockUpdater.UpdateClocks();
				Animation anim = new Animation();
				anim.Add(0, 1, new Animation((p) => {
					nextCard.AnimatePageCard(p);
				}, 0, 1, Easing.Linear, () => {
					// アニメーションは完了しているが、AnimationとCardNavigationControlのサイズが一致していない場合があるので再計算する
					InitializeLayout(mWidth, mHeight, false);
					Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):" + CardIndex);
					nextCard.OnTransitionAnimationFinished(true);
					Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():" + CardIndex);
					nextCard.OnAppearingFinished();
					mCardAnimationName = null;

					BackgroundWaveView waveView = ((BackgroundViewQXMJ6)BackgroundView).WaveView;
					// Waves and clocks restart only after the show animation has finished.
					waveView.StartAnimation();

					if (!ClockUpdater.IsRunning) {
						ClockUpdater.UpdateClocks ();
						ClockUpdater.Start ();
					}
				}));

				mCardAnimationName = Owner.StartAnimation(anim, (uint)duration, Easing.Linear, null);
			}
			// 別のカード
			else
			{
				// A different card was chosen. The old card is hidden at once while the new one
				// plays its page-show animation, with the same completion steps as the same-index
				// branch.
				CardItem nextCard = CardItems[(int)CardIndex];
				CardItem prevCard = CardItems[(int)prevCardIndex];

				nextCard.SetElementEnabled(true);
				nextCard.OnAppearingStarted(force);
				Log.Debug("", "***** nextCard.OnAppearingStarted() :" + CardIndex);
				InitTransitionAnimations(CardIndex, prevCardIndex, true);
				nextCard.AnimatePageCard(0.0);
				InitializeTabLayout(mWidth, mHeight, false);
				nextCard.SetElementVisibilities(IsVisibleCardContent, false);
				prevCard.SetElementVisibilities(false, false);

				duration = (int)nextCard.PageShowAnimDuration;

				ClockUpdater.UpdateClocks();
				Animation anim = new Animation();
				anim.Add(0, 1, new Animation((p) => {
					nextCard.AnimatePageCard(p);
				}, 0, 1, Easing.Linear, () => {
					// アニメーションは完了しているが、AnimationとCardNavigationControlのサイズが一致していない場合があるので再計算する
					InitializeLayout(mWidth, mHeight, false);
					Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):" + CardIndex);
					nextCard.OnTransitionAnimationFinished(true);
					Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():" + CardIndex);
					nextCard.OnAppearingFinished();
					mCardAnimationName = null;

					BackgroundWaveView waveView = ((BackgroundViewQXMJ6)BackgroundView).WaveView;
					waveView.StartAnimation();

					if (!ClockUpdater.IsRunning) {
						ClockUpdater.UpdateClocks ();
						ClockUpdater.Start ();
					}
				}));
				mCardAnimationName = Owner.StartAnimation(anim, (uint)duration, Easing.Linear, null);
			}
		}

		/// <summary>
		/// Leaves elements visible only on the card at aCardIndex, and only while card content is
		/// visible.
		/// </summary>
		void SetElementVisibilities(uint aCardIndex)
		{
			for (int i = 0; i < CardItems.Count; i++)
			{
				CardItem card = CardItems[i];
				card.SetElementVisibilities(i == aCardIndex && IsVisibleCardContent, false);
			}
		}

		/// <summary>
		/// On each appearance, the environment image is refreshed from the watch provider's current
		/// watch.
		/// </summary>
		public override void OnAppearingStarted()
		{
			base.OnAppearingStarted();
			BackgroundViewQXMJ6 background = (BackgroundViewQXMJ6)BackgroundView;
			background.UpdateEnvironmentalBackground(mWatchProvider);
		}

		public override void OnAppearingFinished()
		{
			base.OnAppearingFinished();
			CardNavigationControlQXMJ6.BackgroundWaveView waveView = ((CardNavigationControlQXMJ6.BackgroundViewQXMJ6)BackgroundView).WaveView;
			waveView.StartAnimation();
		}

		/// <summary>
		/// The waves are stopped before the base class handles disappearing.
		/// </summary>
		public override void OnDisappearingStarted()
		{
			CardNavigationControlQXMJ6.BackgroundWaveView waveView = ((CardNavigationControlQXMJ6.BackgroundViewQXMJ6)BackgroundView).WaveView;
			waveView.StopAnimation();

			base.OnDisappearingStarted();
		}

		/// <summary>
		/// Returns the index of the first tab whose Bounds contain point, or -1 if none does.
		/// </summary>
		protected override int FindTab(Point point)
		{
			int result = -1;

			for (int i = 0; i < Tabs.Count; i++)
			{
				var tab = Tabs[i];

				if (tab.Bounds.Contains(point))
				{
					result = i;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// The selected tab takes aOpacity and the others are capped at 0.4. An opacity of 1 gives
		/// 0.4 to the others, and 0.2 gives 0.2 to all tabs.
		/// </summary>
		public override void ChangeTabOpacity(double aOpacity)
		{
			for (int i = 0; i < Tabs.Count; i++)
			{
				View label = Tabs[i];
				if (i == CardIndex)
				{
					label.Opacity = aOpacity;
				}
				else
				{
					label.Opacity = Math.Min(0.4f, aOpacity);
				}
			}
		}

		/// <summary>
		/// Stores the size and sets the flick threshold to half the width, so 360 gives 180. It
		/// sizes the background and waves and lays out the tabs. With init, it also lays out every
		/// card, sets their visibility and resets the watch.
		/// </summary>
		public override void InitializeLayout(double width, double height, bool init)
		{
			mWidth = width;
			mHeight = height;
			FlickThreshold = (float)(width / 2.0);

			// ウェーブの後ろに表示される背景

			BackgroundViewQXMJ6 background = BackgroundView as BackgroundViewQXMJ6;
			Rectangle backgroundBounds = new Rectangle(0, 0, mWidth, mHeight);
			AbsoluteLayout.SetLayoutBounds(background, backgroundBounds);

			background.LayoutContent(mWidth, mHeight);

			InitializeTabLayout(width, height, init);

			if (init)
			{
				for (int i = 0; i < CardItems.Count; i++)
				{
					CardItem card = CardItems[i];
					LayoutContents(card);
					card.SetElementVisibilities(i == CardIndex && IsVisibleCardContent, false);
				}

				// The timer is stopped so a leftover spring animation cannot overwrite the
				// position UpdateWatchPosition sets next.
				StopWatchMoveAnimationTimer();
				Rectangle watchRect = CardItems[1].WatchBounds;
				AbsoluteLayout.SetLayoutBounds(WatchView, watchRect);
				UpdateWatchPosition();
			}
		}

		/// <summary>
		/// Centres the selected tab and places the other tabs outward from it on both sides, on the
		/// same row. It also centres the marker under the selected tab. The marker's width is the
		/// measured label width plus TAB_TAP_MARGIN on each side; for example, 60 gives 80, and at
		/// width 320 TranslationX is 120.
		/// </summary>
		void InitializeTabLayout(double width, double height, bool init)
		{
			double y = height - TAB_HEIGHT;

			AbsoluteLayout.SetLayoutBounds(Border, new Rectangle(0, y, width, 0.5));
			AbsoluteLayout.SetLayoutBounds(BorderMarker, new Rectangle(0, y, width, 5));

			DordarioLabel nextTab = Tabs[(int)CardIndex];

			double textWidth = MeasureLabelWidth(nextTab) + TAB_TAP_MARGIN * 2;
			ClippingLine lineView = (ClippingLine)BorderMarker;
			lineView.TranslationX = (width - textWidth) / 2;
			lineView.LineWidth(textWidth);

			// Vertical centre for the labels. Each label is FontSize plus 2 × TAB_TAP_MARGIN high
			// and centred on this y.
			y = height - 11 - (TAB_HEIGHT - 11) / 2;
			Rectangle bounds = Rectangle.Zero;

			Rectangle nextBounds;
			double tabMarginSelected;
			double tabMargin;
			{
				DordarioLabel label = Tabs[(int)CardIndex];
				label.TextColor = FOCUS_COLOR;
				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.FontSize = TAB_TEXT_SIZE;
				textWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
				double textHeight = label.FontSize + TAB_TAP_MARGIN * 2;

				bounds = new Rectangle((width - textWidth) / 2, (y - textHeight / 2), textWidth, textHeight);
				AbsoluteLayout.SetLayoutBounds(label, bounds);

				nextBounds = bounds;
				// Scales with width. At width 320, tabMarginSelected is 15 and tabMargin is 44,
				// leaving a gap of 44 - 20 = 24 between neighbouring label bounds.
				tabMarginSelected = 15 * width / 320;
				tabMargin = tabMarginSelected * 2 + 14;
			}
			// Walks left from the selected tab. Each label's right edge sits the gap to the left
			// of the previously placed label's left edge.
			for (int i = (int)CardIndex - 1; i >= 0; i--)
			{
				DordarioLabel label = Tabs[i];
				label.TextColor = UNFOCUS_COLOR;
				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.FontSize = TAB_TEXT_SIZE;
				textWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
				double textHeight = label.FontSize + TAB_TAP_MARGIN * 2;

				bounds = new Rectangle(bounds.Left - (tabMargin - TAB_TAP_MARGIN * 2) - textWidth, (y - textHeight / 2), textWidth, textHeight);
				AbsoluteLayout.SetLayoutBounds(label, bounds);
			}
			// Goes back to the selected tab's bounds so the right-hand tabs are measured from it,
			// not from the leftmost tab.
			bounds = nextBounds;
			for (int i = (int)CardIndex + 1; i < CardItems.Count; i++)
			{
				DordarioLabel label = Tabs[i];
				label.TextColor = UNFOCUS_COLOR;
				label.VerticalTextAlignment = TextAlignment.Center;
				label.HorizontalTextAlignment = TextAlignment.Center;
				label.FontSize = TAB_TEXT_SIZE;
				textWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
				double textHeight = label.FontSize + TAB_TAP_MARGIN * 2;

				bounds = new Rectangle(bounds.Right + (tabMargin - TAB_TAP_MARGIN * 2), (y - textHeight / 2), textWidth, textHeight);
				AbsoluteLayout.SetLayoutBounds(label, bounds);
			}
		}

		/// <summary>
		/// Hands the crossfade setup to the background view, which adds it to aAnim.
		/// </summary>
		internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation aAnim, uint aDuration)
		{
			// 1. 環境背景の切り替えアニメーション
			BackgroundViewQXMJ6 background = (BackgroundViewQXMJ6)BackgroundView as BackgroundViewQXMJ6;
			background.AddEnvironmentalBackgroundSwitchAnimation(aOwner, aWatchProvider, aAnim, aDuration);
		}

		internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
		{
			BackgroundViewQXMJ6 background = (BackgroundViewQXMJ6)BackgroundView as BackgroundViewQXMJ6;
			background.OnEnvironmentalBackgroundSwitchAnimationAborted();
		}

		/// <summary>
		/// Disposes the background view when it is a BackgroundViewQXMJ6, then the base control.
		/// </summary>
		public override void Dispose()
		{
			BackgroundViewQXMJ6 backgrougd = BackgroundView as BackgroundViewQXMJ6;
			if (backgrougd != null) {
				backgrougd.Dispose ();
			}
			base.Dispose ();
		}

		public static readonly Color FOCUS_COLOR = Color.FromRgb(0, 139, 216);
		public static readonly Color UNFOCUS_COLOR = Color.White;
		/// <summary>
		/// Padding added on each side of a tab label. It widens both the label bounds and the
		/// marker.
		/// </summary>
		static readonly double TAB_TAP_MARGIN = 10;

		/// <summary>
		/// Stacks three full-size layers in child order: the environment image container at the
		/// back, then the waves, then the top image.
		/// </summary>
		sealed class BackgroundViewQXMJ6
			: AbsoluteLayout
		{
			DordarioImage mBgTopView;
			AbsoluteLayout mBgEnvViewContainer; // Transitionのとき表示する背景ビュー2つをまとめる.
			DordarioImage mBgEnvView;
			BackgroundWaveView mBgWaveView;
			internal string mBgEnvFilename;

			/// <summary>
			/// The incoming environment image and its file name during a crossfade. Both are null
			/// when no switch is pending.
			/// </summary>
			DordarioImage mBgEnvViewForSwitching;
			string mBgEnvFilenameForSwitching;

			public BackgroundWaveView WaveView { get { return mBgWaveView; } }

			public BackgroundViewQXMJ6(DordarioContentPage aOwner)
				: base()
			{
				//
				// Transitionのとき表示する背景ビュー2つをまとめる.
				//
				mBgEnvViewContainer = new AbsoluteLayout();
				// SizeProportional with bounds (0, 0, 1, 1) makes the layer fill this layout.
				AbsoluteLayout.SetLayoutFlags(mBgEnvViewContainer, AbsoluteLayoutFlags.SizeProportional);
				AbsoluteLayout.SetLayoutBounds(mBgEnvViewContainer, new Rectangle(0, 0, 1, 1));
				Children.Add(mBgEnvViewContainer);

				// 環境背景ビュー
				mBgEnvView = new DordarioImage
				{
					Aspect = Aspect.AspectFill
				};
				AbsoluteLayout.SetLayoutFlags(mBgEnvView, AbsoluteLayoutFlags.SizeProportional);
				AbsoluteLayout.SetLayoutBounds(mBgEnvView, new Rectangle(0, 0, 1, 1));
				mBgEnvViewContainer.Children.Add(mBgEnvView);

				// ウェーブ背景ビュー
				mBgWaveView = new CardNavigationControlQXMJ6.BackgroundWaveView(aOwner);
				AbsoluteLayout.SetLayoutFlags(mBgWaveView, AbsoluteLayoutFlags.SizeProportional);
				AbsoluteLayout.SetLayoutBounds(mBgWaveView, new Rectangle(0, 0, 1, 1));
				Children.Add(mBgWaveView);

				// 背景のトップ側のビュー
				mBgTopView = new DordarioImage
				{
					Aspect = Aspect.AspectFill,
					Source = ImageSource.FromFile("cmn_background_top")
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
			/// Matches this view and its three direct children. mBgEnvView is not listed because it
			/// sits inside the container. SetBackgroundOnly uses this to keep these layers visible.
			/// </summary>
			public bool IsBackgroundView(Guid aId)
			{
				// 面倒だけど、例えば上二つのビューの親に一つ挟むなりして、ここが増殖しないようにしておく
				return (aId == Id || aId == mBgTopView.Id || aId == mBgEnvViewContainer.Id || aId == mBgWaveView.Id);
			}

			/// <summary>
			/// Acts only when anim is given, the page has finished appearing, the current image is
			/// still in the container and the file name has changed. It finishes any pending
			/// switch, inserts a transparent new image behind the old one, and crossfades over the
			/// first 100 / duration of anim. For example, a duration of 500 gives 0.2.
			/// </summary>
			internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation anim, uint duration)
			{
				if (anim != null && mBgEnvView != null && aOwner.State == DordarioContentPage.PageState.AppearingCompleted)
				{
					// GC.5-10.安定動作対応を使用して、「bgEnvView」が非表示のときは切り替わらないようにする
					int index = mBgEnvViewContainer.Children.IndexOf(mBgEnvView);
					if (index != -1)
					{
						string nextFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
						if (nextFilename != mBgEnvFilename)
						{
							ReplaceBgEnvView();
							mBgEnvFilenameForSwitching = nextFilename;

							mBgEnvViewForSwitching = new DordarioImage()
							{
								Aspect = Aspect.AspectFill
							};
							mBgEnvViewForSwitching.Opacity = 0.0;
							mBgEnvViewForSwitching.Source = mBgEnvFilenameForSwitching;
							AbsoluteLayout.SetLayoutBounds(mBgEnvViewForSwitching, mBgEnvView.Bounds);
							mBgEnvViewContainer.Children.Insert(0, mBgEnvViewForSwitching);
							anim.Add(0, 100.0 / duration, new Animation((o) => {
								mBgEnvViewForSwitching.Opacity = o;
								mBgEnvView.Opacity = 1.0 - o;
							}, 0, 1, Easing.Linear, () => {
								// When the fade ends, the new image becomes the current one.
								ReplaceBgEnvView();
							}));
						}
					}
				}
			}

			internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
			{
				ReplaceBgEnvView();
			}
			/// <summary>
			/// Sets the current image directly, without a crossfade, and records its file name.
			/// </summary>
			internal void UpdateEnvironmentalBackground(IWatchProvider aWatchProvider) {
				mBgEnvFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
				mBgEnvView.Source = mBgEnvFilename;
			}

			/// <summary>
			/// Does nothing when no switch is pending. Otherwise it makes the incoming image
			/// opaque, removes and disposes the old one, and makes the incoming image and file name
			/// current. It is called at the start of a new switch, when a fade ends and on abort.
			/// </summary>
			void ReplaceBgEnvView()
			{
				if (mBgEnvViewForSwitching != null)
				{
					DordarioImage tmp = mBgEnvViewForSwitching;
					mBgEnvViewForSwitching = null;
					tmp.Opacity = 1.0;
					mBgEnvViewContainer.Children.Remove(mBgEnvView);
					mBgEnvView.Dispose();
					mBgEnvView = tmp;
					mBgEnvFilename = mBgEnvFilenameForSwitching;
					mBgEnvFilenameForSwitching = null;
				}
			}
			/// <summary>
			/// Also disposes an incoming image left from an unfinished switch.
			/// </summary>
			public void Dispose()
			{
				if (mBgWaveView != null) {
					mBgWaveView.Dispose ();
				}
				if (mBgEnvView != null) {
					mBgEnvView.Dispose ();
				}
				if (mBgTopView != null) {
					mBgTopView.Dispose ();
				}
				if (mBgEnvViewForSwitching != null) {
					mBgEnvViewForSwitching.Dispose ();
				}
			}

		}
		/// <summary>
		/// Two wave strips, top and under. Each has two copies placed side by side, so shifting a
		/// strip left by up to one image width still covers the view. Scrolling loops until
		/// stopped, and swipe animations can move the strips too.
		/// </summary>
		private sealed class BackgroundWaveView
		: AbsoluteLayout, IDisposable
		{
			static readonly string WAVE_ANIM_NAME = "bg_wave_anim";
			static readonly double TOP_WAVE_WIDTH = 1138;
			static readonly double TOP_WAVE_HEIGHT = 330;
			static readonly double UNDER_WAVE_WIDTH = 1167;
			static readonly double UNDER_WAVE_HEIGHT = 235;

			DordarioContentPage mAnimator;
			DordarioImage mUnderImage0;
			DordarioImage mUnderImage1;
			DordarioImage mTopImage0;
			DordarioImage mTopImage1;
			Animation mAnimation;
			double mTopInitialTransX;
			double mUnderInitialTransX;
			/// <summary>
			/// Read inside animation callbacks. Setting it stops them from moving the strips and
			/// stops the completion callback from starting another cycle.
			/// </summary>
			volatile bool mIsAborted = false;

			public BackgroundWaveView(DordarioContentPage animator)
				: base()
			{
				mAnimator = animator;

				// アンダー側のビュー
				mUnderImage0 = new DordarioImage
				{
					Aspect = Aspect.AspectFill,
					Source = ImageSource.FromFile("cmn_background_wave_under")
				};
				Children.Add(mUnderImage0);
				mUnderImage1 = new DordarioImage
				{
					Aspect = Aspect.AspectFill,
					Source = ImageSource.FromFile("cmn_background_wave_under")
				};
				Children.Add(mUnderImage1);

				// トップ側のビュー
				mTopImage0 = new DordarioImage
				{
					Aspect = Aspect.AspectFill,
					Source = ImageSource.FromFile("cmn_background_wave_top")
				};
				Children.Add(mTopImage0);
				mTopImage1 = new DordarioImage
				{
					Aspect = Aspect.AspectFill,
					Source = ImageSource.FromFile("cmn_background_wave_top")
				};
				Children.Add(mTopImage1);
			}

			/// <summary>
			/// Anchors both strips to the bottom edge, with each second copy placed one image width
			/// to the right.
			/// </summary>
			public void LayoutContent(double width, double height)
			{
				Rectangle topImageBounds = new Rectangle(0, height - TOP_WAVE_HEIGHT, TOP_WAVE_WIDTH, TOP_WAVE_HEIGHT);
				AbsoluteLayout.SetLayoutBounds(mTopImage0, topImageBounds);
				topImageBounds = topImageBounds.Offset(TOP_WAVE_WIDTH, 0);
				AbsoluteLayout.SetLayoutBounds(mTopImage1, topImageBounds);

				Rectangle underImageBounds = new Rectangle(0, height - UNDER_WAVE_HEIGHT, UNDER_WAVE_WIDTH, UNDER_WAVE_HEIGHT);
				AbsoluteLayout.SetLayoutBounds(mUnderImage0, underImageBounds);
				underImageBounds = underImageBounds.Offset(UNDER_WAVE_WIDTH, 0);
				AbsoluteLayout.SetLayoutBounds(mUnderImage1, underImageBounds);
			}

			public void StartAnimation()
			{
				mIsAborted = false;
				StartAnimationImpl();
			}

			/// <summary>
			/// Under the lock, a cycle starts only if none is running. Each one-second commit moves
			/// the top strip 15 and the under strip 30 to the left of their starting translations.
			/// When the first copy passes minus its width, both copies jump right by a width and
			/// the base is rebased, so the motion stays continuous. The completion callback clears
			/// mAnimation and starts the next cycle unless aborted.
			/// </summary>
			void StartAnimationImpl()
			{
				lock (this)
				{
					if (mAnimation == null)
					{
						mAnimation = new Animation();

						mTopInitialTransX = this.mTopImage0.TranslationX;
						mAnimation.Add(0, 1, new Animation((x) => {
							if (!mIsAborted)
							{
								mTopImage0.TranslationX = mTopInitialTransX + x;
								mTopImage1.TranslationX = mTopInitialTransX + x;
								// For example, base -1130 with x -8 reaches -1138 and wraps to 0.
								// The base becomes 8, so x -9 next gives -1.
								if (mTopImage0.TranslationX <= -TOP_WAVE_WIDTH)
								{
									mTopImage0.TranslationX += TOP_WAVE_WIDTH;
									mTopImage1.TranslationX += TOP_WAVE_WIDTH;
									mTopInitialTransX = -x;
								}
							}
						}, 0, -15, null, null));

						mUnderInitialTransX = this.mUnderImage0.TranslationX;
						mAnimation.Add(0, 1, new Animation((x) => {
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
						}, 0, -30, null, null));

						// Rate 16 and length 1000 give about 60 updates over a one-second cycle,
						// after which the completion callback decides whether to loop.
						mAnimation.Commit(mAnimator, WAVE_ANIM_NAME, 16, 1000, Easing.Linear, (arg1, arg2) => {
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
			/// The abort flag is set before the abort, so the completion callback does not start a
			/// new cycle. StartAnimation clears the flag again.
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

			/// <summary>
			/// Moves all four images down by the same margin.
			/// </summary>
			public void SetBottomMargin(double margin)
			{
				mTopImage0.TranslationY = margin;
				mTopImage1.TranslationY = margin;
				mUnderImage0.TranslationY = margin;
				mUnderImage1.TranslationY = margin;
			}

			/// <summary>
			/// Adds the offsets and wraps the result once back into range. For example, top at
			/// -1100 plus -100 gives -1200, which becomes -62; -10 plus 50 gives 40, which becomes
			/// -1098.
			/// </summary>
			public void SetWaveTranslate(double topWaveX, double underWaveX)
			{
				double x = mTopImage0.TranslationX + topWaveX;
				if (x < -TOP_WAVE_WIDTH)
				{
					x += TOP_WAVE_WIDTH;
				}
				else if (x > 0)
				{
					x -= TOP_WAVE_WIDTH;
				}
				mTopImage0.TranslationX = x;
				mTopImage1.TranslationX = x;

				x = mUnderImage0.TranslationX + underWaveX;
				if (x < -UNDER_WAVE_WIDTH)
				{
					x += UNDER_WAVE_WIDTH;
				}
				else if (x > 0)
				{
					x -= UNDER_WAVE_WIDTH;
				}
				mUnderImage0.TranslationX = x;
				mUnderImage1.TranslationX = x;
			}

			/// <summary>
			/// Animates from the top image's TranslationY when the animation is created to margin,
			/// and applies it to all four images.
			/// </summary>
			public CardAnimation CreateBottomMarginTranslateAnimation(double beginAt, double finishAt, double margin)
			{
				return new CardAnimation(beginAt, finishAt, (y) =>
						{
							mTopImage0.TranslationY = y;
							mTopImage1.TranslationY = y;
							mUnderImage0.TranslationY = y;
							mUnderImage1.TranslationY = y;
						},
						mTopImage0.TranslationY, margin, Easing.CubicOut, null, null);
			}

			/// <summary>
			/// Runs from the current TranslationX to that value plus dx, wrapping each frame once
			/// into the open range between minus the width and 0. An exact 0 becomes -1138.
			/// </summary>
			public CardAnimation CreateTopWaveMoveAnimation(double beginAt, double finishAt, double dx)
			{
				return new CardAnimation(beginAt, finishAt, (x) =>
						{
							if (x <= -TOP_WAVE_WIDTH)
							{
								x += TOP_WAVE_WIDTH;
							}
							else if (x >= 0)
							{
								x -= TOP_WAVE_WIDTH;
							}
							mTopImage0.TranslationX = x;
							mTopImage1.TranslationX = x;
						},
						mTopImage0.TranslationX, mTopImage0.TranslationX + dx, Easing.CubicOut, null, null);
			}

			/// <summary>
			/// Same as the top wave, using the under-strip width of 1167.
			/// </summary>
			public CardAnimation CreateUnderWaveMoveAnimation(double beginAt, double finishAt, double dx)
			{
				return new CardAnimation(beginAt, finishAt, (x) =>
						{
							if (x <= -UNDER_WAVE_WIDTH)
							{
								x += UNDER_WAVE_WIDTH;
							}
							else if (x >= 0)
							{
								x -= UNDER_WAVE_WIDTH;
							}
							mUnderImage0.TranslationX = x;
							mUnderImage1.TranslationX = x;
						},
						mUnderImage0.TranslationX, mUnderImage0.TranslationX + dx, Easing.CubicOut, null, null);
			}
			/// <summary>
			/// Stops the loop before clearing children and disposing the images, then nulls the
			/// fields.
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
