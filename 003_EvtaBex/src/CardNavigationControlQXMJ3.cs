/*
 * Drives a tabbed card carousel in Xamarin.Forms. It shows a row of text tabs along the bottom
 * edge, an underline marker under the focused tab, a watch view that follows each card's watch
 * bounds, and a layered background of an environment image, drifting wave images and a top
 * overlay. Card changes go through one of two methods: InitCardIndexAnimated registers swipe
 * animations for the tabs, marker, tab colours and waves and plays the previous card's hide
 * animation, while SetCardIndexImplNoAnim plays the new card's show animation. The watch view
 * moves by a spring stepped from a 16 ms timer. InitializeLayout stores the size that later
 * re-layouts reuse, and the nested background classes own the environment crossfade and the
 * looping wave drift.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex {
    public class CardNavigationControlQXMJ3 : CardNavigationControl {
        /// <summary>
        /// Padding added on each side of a tab's measured text width to form its tap rect and
        /// marker width, so text 60 wide gets a rect 80 wide.
        /// </summary>
        private static readonly double TAB_TAP_MARGIN     = 10d;

        /// <summary>
        /// Thin full-width line along the top of the tab strip.
        /// </summary>
        internal       View                Border        { get; private set; }
        /// <summary>
        /// Underline whose width and centring follow the focused tab; layout and animation code
        /// cast it to ClippingLine, so it must be one.
        /// </summary>
        internal       View                BorderMarker  { get; private set; }
        /// <summary>
        /// Horizontal shift, set in InitCardIndexAnimated, that the swipe applies to every tab to
        /// bring the new tab to the centre; it is reset to zero once committed to the layout
        /// bounds.
        /// </summary>
        private        double              mTabDx;
        /// <summary>
        /// Timer that pumps mWatchAnimation; starting a new one stops the previous one first.
        /// </summary>
        private        AnimationTimer      mAnimationTimer;

        /// <summary>
        /// Spring stepped once per 60 Hz frame to smooth the watch's move between cards.
        /// </summary>
        private        Spring              mSpring;
        /// <summary>
        /// Watch-move animation built for each card change; the timer drives it rather than the
        /// swipe animation list.
        /// </summary>
        private        CardAnimation       mWatchAnimation;
        /// <summary>
        /// Time of day in milliseconds when the watch animation started; with mWatchAnimationCount
        /// it tells how many spring steps are still owed.
        /// </summary>
        private        double              mWatchAnimationTime;

        /// <summary>
        /// Number of spring steps already applied since mWatchAnimationTime.
        /// </summary>
        private        int                 mWatchAnimationCount            = 0;

        /// <summary>
        /// Kept so OnAppearingStarted can look up the environment background for the current watch.
        /// </summary>
        private        IWatchProvider      mWatchProvider;
        /// <summary>
        /// Last size passed to InitializeLayout, reused when SetCardIndexImplNoAnim lays the
        /// control out again.
        /// </summary>
        private        double              mWidth;
        private        double              mHeight;

        /// <summary>
        /// Shows or hides every child except the background layers, then makes only the current
        /// card's elements visible, and only when content is to be visible; the background layers
        /// keep their visibility.
        /// </summary>
        protected override void SetBackgroundOnly(bool isVisibleCardContent) {
            var background = BackgroundView as BackgroundViewQXMJ3;
            foreach (var c in Children) {
                if (background.IsBackgroundView(c.Id)) {
                    continue;
                }
                c.IsVisible = isVisibleCardContent;
            }            
            for (int i = 0; i < CardItems.Count; i++) {
                CardItem item = CardItems[i];
                item.SetElementVisibilities(isVisibleCardContent && i == CardIndex, false);
            }
        }

        /// <summary>
        /// Filename of the environment image the background view currently shows; during a
        /// crossfade it still names the outgoing image until the switch is committed.
        /// </summary>
        public string BgEnvFilename {
            get {
                var background = BackgroundView as BackgroundViewQXMJ3;
                return background.mBgEnvFilename;
            }
        }

        /// <summary>
        /// Builds this control's own BackgroundViewQXMJ3 for the page and chains to the general
        /// constructor.
        /// </summary>
        public CardNavigationControlQXMJ3(GarrezoAppPage owner, IWatchProvider watchProvider, string backgroundImage, IList<CardItem> cardItems, uint defaultItemIndex = 0)
            : this(owner, watchProvider, new BackgroundViewQXMJ3(owner), cardItems, defaultItemIndex) {
            
        }

        /// <summary>
        /// Tab labels in card order, filled by CreateTabs, so Tabs[i] belongs to CardItems[i] and
        /// one index is used on both lists.
        /// </summary>
        internal readonly IList<DordarioLabel> Tabs            = new List<DordarioLabel>();

        /// <summary>
        /// Most members cast BackgroundView to BackgroundViewQXMJ3, so the view passed here is
        /// expected to be one.
        /// </summary>
        public CardNavigationControlQXMJ3(GarrezoAppPage owner, IWatchProvider watchProvider, View backgroundView, IList<CardItem> cardItems, uint defaultItemIndex = 0)
            :base(owner, watchProvider, backgroundView, cardItems, defaultItemIndex) {
            mWatchProvider = watchProvider;
        }

        /// <summary>
        /// Adds the border line, then the marker, then one label per card, so the labels come after
        /// the lines in child order; InitializeTabLayout sets their positions later.
        /// </summary>
        protected override void CreateTabs() {
            Border = new BoxView {
                BackgroundColor = Color.FromRgb(0, 138, 215),
                InputTransparent = false,
            };
            Children.Add(Border);
            BorderMarker = new ClippingLine {
                LineColor = Color.FromRgb(0, 138, 215),
                InputTransparent = false,
            };
            Children.Add(BorderMarker);

            int idx = 0;

            foreach (CardItem item in CardItems) {
                // Every card needs a tab title; a null or empty one throws ArgumentException after
                // the lines and any earlier labels have already been added.
                if (String.IsNullOrEmpty(item.TabTitle)) {
                    throw new ArgumentException("Tab title must not be empty");
                }
                // AutomationId runs ATLabel_Tab0, ATLabel_Tab1 and so on, following the card
                // index.
                DordarioLabel label = new DordarioLabel {
                    AutomationId = String.Format("ATLabel_Tab{0}", idx),
                    BackgroundColor = Color.Transparent,
                    Text = item.TabTitle,
                    DesignFont = DordarioLabel.ROBOTO_REGULAR
                };
                idx ++;

                Children.Add(label);
                Tabs.Add(label);
                
            }
        }

        /// <summary>
        /// Sets up a swipe from aPrevCardIndex to aCardIndex. The base call runs first; then this
        /// method builds the watch spring animation and adds swipe animations for the waves, the
        /// marker, the tab row and the tab colours. When animating, it also plays the previous
        /// card's hide animation on the owner page.
        /// </summary>
        protected override void InitCardIndexAnimated(uint aCardIndex, uint aPrevCardIndex, bool aNotAnimate) {
            base.InitCardIndexAnimated(aCardIndex, aPrevCardIndex, aNotAnimate);
            // Both cards are cast to CardItemQXMJ3, so every card item in this control is expected
            // to be that type.
            var prevCard = (CardItems[(int)aPrevCardIndex] as CardItemQXMJ3);
            var nextCard = (CardItems[(int)aCardIndex] as CardItemQXMJ3);


            // Before a new animated swipe, any card animation still running is aborted and the
            // incoming card's elements are hidden so they stay out of view during the swipe.
            if (!aNotAnimate) {
                AbortCardAnimation();

                nextCard.SetElementVisibilities(false, false);
            }
            prevCard.OnDisappearingStarted(false);
            Log.Debug("", "***** prevCard.OnDisappearingStarted(false):" + aPrevCardIndex);
            
            ClockUpdater.UpdateClocks();
            // Both cards are disabled for the transition; SetCardIndexImplNoAnim enables the
            // incoming card again.
            nextCard.SetElementEnabled(false);
            prevCard.SetElementEnabled(false);

            DordarioLabel prevTab = Tabs[(int)aPrevCardIndex];
            DordarioLabel nextTab = Tabs[(int)aCardIndex];
            Rectangle prevTabRect = prevTab.Bounds;
            Rectangle nextTabRect = nextTab.Bounds;
            // Negated centre distance: with the previous tab centred at 160 and the next at 260,
            // mTabDx is -100, and shifting every tab by it brings the next tab to where the
            // previous one was.
            mTabDx =  -(nextTabRect.Center.X - prevTabRect.Center.X);

            // The watch view's layout bounds are pinned to card 1's, and each card's position is
            // reached through TranslationX/Y offsets from there; this reads CardItems[1], so at
            // least two cards are needed.
            Rectangle watchRect = CardItems[1].WatchBounds;
            AbsoluteLayout.SetLayoutBounds(WatchView, watchRect);
            // Full move of the watch from the previous card's spot to the next card's.
            double watchDx = nextCard.WatchBounds.X - prevCard.WatchBounds.X;
            double watchDy = nextCard.WatchBounds.Y - prevCard.WatchBounds.Y;
            mSpring = new Spring(0.06, 0.5, 0, 0);
            // Runs over the first 400 / SwipeAnimDuration of the swipe timeline with progress p
            // from 0 to 1; the spring's target is the fraction p of the full move.
            mWatchAnimation = new CardAnimation(0, 400d / SwipeAnimDuration, (p) => {
                var now = DateTime.Now;
                // Turns elapsed milliseconds into 60 Hz frame counts and applies one spring step
                // per frame not yet applied, so the spring advances at a fixed rate however
                // irregular the timer is; at 50 ms n is 3, and with a count of 1 two steps run and
                // the count becomes 3.
                double n = ((now.TimeOfDay.TotalMilliseconds - mWatchAnimationTime) * 60) / 1000;
                double an = n - mWatchAnimationCount;
                for(int i=0; i<an; ++i) {
                    var point = mSpring.Move(watchDx*p, watchDy*p);
                    // Spring output is relative to the previous card, so the previous card's
                    // offset from card 1 is added to turn it into a WatchView translation; with
                    // card 1 at X 100 and the previous card at 40, a spring X of 0 gives -60.
                    WatchView.TranslationX = (point.X) + (prevCard.WatchBounds.X - watchRect.X);
                    WatchView.TranslationY = (point.Y) + (prevCard.WatchBounds.Y - watchRect.Y);
                    mWatchAnimationCount++;
                }

            }, 0, 1, Easing.Linear, () => {
                // Records the start time, counts the initial step as done and places the watch at
                // the previous card's position.
                var now = DateTime.Now;
                mWatchAnimationTime = now.TimeOfDay.TotalMilliseconds;
                mWatchAnimationCount = 1;

                var point = mSpring.Move(0, 0);
                WatchView.TranslationX = point.X + (prevCard.WatchBounds.X - watchRect.X);
                WatchView.TranslationY = point.Y + (prevCard.WatchBounds.Y - watchRect.Y);
            }, () => {
                // The other callback applies one spring step toward the full offset to the next
                // card.
                var point = mSpring.Move(watchDx, watchDy);
                WatchView.TranslationX = point.X + (prevCard.WatchBounds.X - watchRect.X);
                WatchView.TranslationY = point.Y + (prevCard.WatchBounds.Y - watchRect.Y);
            }, true);
            // Because this animation is not in the swipe list, the 16 ms timer calls it with
            // TransitionAnimPosition.
            StartWatchMoveAnimationTimer();

            double tabDt = 15d * (Owner.Navigation.ContentsArea.Width / 320d);

            double theta = 1.1443661451339722;
            double h = Owner.Navigation.ContentsArea.Height * theta;
            double itemTabDx;
            if (CardItems.Count > 1) {
                itemTabDx = -((h - Owner.Navigation.ContentsArea.Width) / (CardItems.Count - 1)) * CardIndex;
            }
            else {
                itemTabDx = (Owner.Navigation.ContentsArea.Width - h) / 2;
            }

            // Wave shifts grow with how many cards the swipe crosses and are negative when moving
            // to a higher index; going from card 0 to card 2 shifts the top wave by -1008 and the
            // under wave by -1386.
            double suDX = -504 * ((int)aCardIndex - (int)aPrevCardIndex);
            double suDX2 = -693 * ((int)aCardIndex - (int)aPrevCardIndex);

            BackgroundWaveView wave = ((BackgroundViewQXMJ3)BackgroundView).WaveView;
            // The top wave moves from 300 / SwipeAnimDuration of the swipe to its end, while the
            // under wave and the bottom margin move from the start until 700 / SwipeAnimDuration.
            CardAnimation anim0 = wave.CreateTopWaveMoveAnimation(300 / (float)SwipeAnimDuration, 1, suDX);
            AddSwipeCardAnimation(anim0);
            
            CardAnimation anim1 = wave.CreateUnderWaveMoveAnimation(0, 700 / (float)SwipeAnimDuration, suDX2);
            AddSwipeCardAnimation(anim1);

            // Slides all wave images vertically from their current offset to the incoming card's
            // WaveBottomMargin.
            CardAnimation anim2 = wave.CreateBottomMarginTranslateAnimation(0, 700 / (float)SwipeAnimDuration, nextCard.WaveBottomMargin);
            AddSwipeCardAnimation(anim2);

            double nextBorderMarkerW = nextTabRect.Width;
            double prevBorderMarkerW = prevTabRect.Width;
            // Interpolates the underline from the previous tab's width to the next tab's while
            // keeping it centred in the control: with Width 320 and x 80 the translation is 120.
            var borderMarkerAnim = new CardAnimation(0, 400d / SwipeAnimDuration, (x) => {
                ClippingLine line = (BorderMarker as ClippingLine);
                line.TranslationX = (Width - x) / 2;
                line.LineWidth(x);
            }, prevBorderMarkerW, nextBorderMarkerW, Easing.CubicOut, null, () => {
                ClippingLine line = (BorderMarker as ClippingLine);
                line.TranslationX = (Width- nextBorderMarkerW)/2;
                line.LineWidth(nextBorderMarkerW);
            });

            AddSwipeCardAnimation(borderMarkerAnim);

            //SCERW-3375==========
            //スワイプアニメ中に色が設定されるため、スワイプ前に設定する
            foreach (DordarioLabel tab in Tabs) {
                tab.TextColor = CardNavigationControl.UNFOCUS_COLOR;
            }
            //=============end

            CardAnimation labelTranslationAnim = new CardAnimation(0, 400d / SwipeAnimDuration, (x) => {
                // Moves the whole tab row together by the same interpolated offset, from 0 to
                // mTabDx.
                foreach (DordarioLabel tab in Tabs) {
                    tab.TranslationX = x;
                }
            }, 0, mTabDx, Easing.CubicOut, null, () => {
                foreach (DordarioLabel tab in Tabs) {
                    // Commits the shift into each tab's layout bounds and clears TranslationX, so
                    // later layout passes and FindTab, which reads Bounds, see the final position;
                    // mTabDx is then reset for the next swipe.
                    AbsoluteLayout.SetLayoutBounds(tab, tab.Bounds.Offset(mTabDx, 0));
                    tab.TranslationX = 0;
                }
                mTabDx = 0;
            });
            AddSwipeCardAnimation(labelTranslationAnim);

            //SCERW-3512: swipe animation時のlabel（Cardのタブ）の色が変になるため、修正
            CardAnimation infocusAndOutfocusTabColorAnim = new CardAnimation(0, 400d / SwipeAnimDuration, (p) => {
                // Colour components are doubles from 0 to 1, blended linearly by p; focusColor
                // goes from FOCUS_COLOR at p 0 to UNFOCUS_COLOR at p 1, and unfocusColor goes the
                // other way.
                double[] focusColors = {
                        CardNavigationControl.FOCUS_COLOR.R + (CardNavigationControl.UNFOCUS_COLOR.R - CardNavigationControl.FOCUS_COLOR.R) * p,
                        CardNavigationControl.FOCUS_COLOR.G + (CardNavigationControl.UNFOCUS_COLOR.G - CardNavigationControl.FOCUS_COLOR.G) * p,
                        CardNavigationControl.FOCUS_COLOR.B + (CardNavigationControl.UNFOCUS_COLOR.B - CardNavigationControl.FOCUS_COLOR.B) * p
                    };

                // Components are scaled to 0–255 and truncated for FromRgb, so a red of 0.75 gives
                // 191.
                Color focusColor = Color.FromRgb((int)(focusColors[0] * 255.0), (int)(focusColors[1] * 255.0), (int)(focusColors[2] * 255.0));

                double[] unfocusColors = {
                        CardNavigationControl.UNFOCUS_COLOR.R + (CardNavigationControl.FOCUS_COLOR.R - CardNavigationControl.UNFOCUS_COLOR.R) * p,
                        CardNavigationControl.UNFOCUS_COLOR.G + (CardNavigationControl.FOCUS_COLOR.G - CardNavigationControl.UNFOCUS_COLOR.G) * p,
                        CardNavigationControl.UNFOCUS_COLOR.B + (CardNavigationControl.FOCUS_COLOR.B - CardNavigationControl.UNFOCUS_COLOR.B) * p
                    };
                Color unfocusColor = Color.FromRgb((int)(unfocusColors[0] * 255.0), (int)(unfocusColors[1] * 255.0), (int)(unfocusColors[2] * 255.0));

                for (int i = 0; i < Tabs.Count; i++) {
                    DordarioLabel tab = Tabs[i];
                    // The tab at CardIndex takes the colour moving toward FOCUS_COLOR; every other
                    // tab takes the one moving toward UNFOCUS_COLOR.
                    tab.TextColor = (i == CardIndex) ? unfocusColor : focusColor;
                }
            }, 0, 1, Easing.Linear, null, null);

            AddSwipeCardAnimation(infocusAndOutfocusTabColorAnim);

            // For an animated swipe, plays the previous card's hide animation on the owner page
            // over its PageHideAnimDuration at a 16 ms rate. The returned name is kept in
            // mCardAnimationName so OnAnimationAborted can recognise it.
            if (aNotAnimate == false) {
                nextCard.SetElementEnabled(false);
                prevCard.SetElementEnabled(false);

                uint cardDuration = prevCard.PageHideAnimDuration;
                var nextAnimation = new Animation();
                nextAnimation.Add(0.0, 1.0, 
                    new Animation((p) => {
                        prevCard.AnimatePageCard(p);
                    }, 0.0, 1.0, Easing.Linear, () => {
                        // When the hide animation ends, the previous card is told the transition
                        // finished, hidden and given OnDisappearingFinished. The stored name is
                        // cleared so a later abort is not taken for this animation.
                        prevCard.OnTransitionAnimationFinished(willAppear: false);
                        Log.Debug("", "***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnTransitionAnimationFinished(false) " + aPrevCardIndex);
                        prevCard.SetElementVisibilities(false, false);
                        prevCard.OnDisappearingFinished();
                        Log.Debug("", "***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnDisappearingFinished():" + aPrevCardIndex);
                        mCardAnimationName = null;
                    }
                    ));
                this.mCardAnimationName = Owner.StartAnimation(nextAnimation, cardDuration, Easing.Linear, null, 16u);
                // The looping wave drift writes the same TranslationX values the swipe wave
                // animations write, so it is stopped here; it starts again when the new card's
                // show animation ends.
                wave.StopAnimation();
            }
            else {
                // Without animation, the incoming card's elements are shown at once if card
                // content is visible.
                nextCard.SetElementVisibilities(IsVisibleCardContent, false);
            }
        }

        /// <summary>
        /// Replaces any running timer with a new 16 ms one whose ticks advance mWatchAnimation.
        /// </summary>
        public override void StartWatchMoveAnimationTimer() {
            StopWatchMoveAnimationTimer();
            mAnimationTimer = new AnimationTimer(16);
            mAnimationTimer.Elapsed += AnimationTimerEventHandler;
            mAnimationTimer.Start();
        }
        /// <summary>
        /// Stopping drops the timer reference, so a second call does nothing.
        /// </summary>
        public override void StopWatchMoveAnimationTimer() {
            if (mAnimationTimer != null) {
                mAnimationTimer.Stop();
                mAnimationTimer = null;
            }
        }

        /// <summary>
        /// The watch view is offset from card 1's bounds, matching the layout bounds
        /// InitializeLayout sets from CardItems[1].
        /// </summary>
        public override void UpdateWatchPosition() {
            Rectangle watchRect = CardItems[1].WatchBounds;
            Rectangle rect2 = CardItems[(int)CardIndex].WatchBounds;
            // With card 1's watch at (100, 50) and the current card's at (40, 50), the translation
            // is (-60, 0).
            WatchView.TranslationX = rect2.X - watchRect.X;
            WatchView.TranslationY = rect2.Y - watchRect.Y;
        }

        /// <summary>
        /// Each tick replays the watch animation at the swipe's current position; before the first
        /// card change mWatchAnimation is null and ticks do nothing.
        /// </summary>
        public void AnimationTimerEventHandler(object source, EventArgs e) {
            if (mWatchAnimation != null) {
                mWatchAnimation.Animate(TransitionAnimPosition);
            }
        }

        /// <summary>
        /// Handles only the card page animation whose name this control stored, telling the current
        /// card its transition finished as appearing; any other name goes to the base class.
        /// </summary>
        public override void OnAnimationAborted(string name) {
            if (name == mCardAnimationName) {
                CardItem currentCard = CardItems[(int)CardIndex];
                currentCard.OnTransitionAnimationFinished(true);
            } else {
                base.OnAnimationAborted(name);
            }
        }

        /// <summary>
        /// Switches straight to index without a swipe. With force, the previous card is closed at
        /// once, the new card appears and the whole layout is rebuilt. Without force, the tabs are
        /// laid out for the new index and the new card's show animation plays on the owner page.
        /// Its end handler rebuilds the layout, finishes the card, restarts the wave drift and
        /// starts the clock updater if it is idle.
        /// </summary>
        protected override void SetCardIndexImplNoAnim(uint index, bool force = false) {
            AbortCardAnimation();

            uint newPrevCardIndex =  Math.Max(0, Math.Min(index, (uint)(CardItems.Count - 1)));

            uint oldPrevCardIndex = CardIndex;
            // CardIndex is set before any card work, so InitializeLayout, InitializeTabLayout and
            // the visibility calls below use the new index.
            CardIndex = index;
            if (force) {
                CardItem nextCard = CardItems[(int)CardIndex];
                CardItem prevCard = CardItems[(int)oldPrevCardIndex];

                // A forced call to the current index does not close and reopen that card; only a
                // real change closes the previous one.
                if (CardIndex != oldPrevCardIndex) {
                    prevCard.OnDisappearingStarted(false);
                    prevCard.OnDisappearingFinished();
                }

                nextCard.SetElementEnabled(true);
                nextCard.OnAppearingStarted(force);
                Log.Debug("", "***** nextCard.OnAppearingStarted():" + CardIndex);
                // init true lays out every card and pins the watch view to the new card's
                // position.
                InitializeLayout(mWidth, mHeight, true);
                nextCard.OnAppearingFinished();

                BackgroundWaveView waveView = ((BackgroundViewQXMJ3)BackgroundView).WaveView;
                waveView.StartAnimation();
                // The clock updater is started only when it is not already running, after an
                // immediate update so the clocks show the current time at once.
                if (!ClockUpdater.IsRunning) {
                    ClockUpdater.UpdateClocks();
                    ClockUpdater.Start();
                }
            }
            else {
                // When the index is unchanged, the card to hide is taken from PrevCardIndex, since
                // the old CardIndex is the same card.
                if (CardIndex == oldPrevCardIndex) {
                    //change div execution.

                    CardItem nextCard = CardItems[(int)CardIndex];
                    CardItem prevCard = CardItems[(int)PrevCardIndex];

                    nextCard.SetElementEnabled(true);
                    nextCard.OnAppearingStarted(force);
                    Log.Debug("", "***** nextCard.OnAppearingStarted():" + CardIndex);
                    InitTransitionAnimations(CardIndex, PrevCardIndex, true);
                    // The card's page animation is set to 0 so the card is drawn in its start
                    // state before the show animation begins.
                    nextCard.AnimatePageCard(0);
                    // Only the tab row is laid out now; the full layout waits until the show
                    // animation has ended.
                    InitializeTabLayout(mWidth, mHeight, false);
                    nextCard.SetElementVisibilities(IsVisibleCardContent, false);
                    prevCard.SetElementVisibilities(false, false);
                    uint nextCardDuration = nextCard.PageShowAnimDuration;
                    ClockUpdater.UpdateClocks();
                    
                    var nextAnimation = new Animation();
                    nextAnimation.Add(0.0, 1.0,
                        new Animation((p) => {
                            nextCard.AnimatePageCard(p);
                        }, 0.0, 1.0, Easing.Linear, () => {
                            // With init false, InitializeLayout repositions only the background
                            // and the tabs; card contents are left as they are.
                            InitializeLayout(mWidth, mHeight, false);
                            Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):" + CardIndex);
                            nextCard.OnTransitionAnimationFinished(willAppear: true);
                            Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():" + CardIndex);
                            nextCard.OnAppearingFinished();
                            mCardAnimationName = null;

                            //bgViewのコンストラクタにて親が決定するため、このタイミングでないと、animateに失敗する
                            BackgroundWaveView waveView = ((BackgroundViewQXMJ3)BackgroundView).WaveView;
                            waveView.StartAnimation();
                            if (!ClockUpdater.IsRunning) {
                                ClockUpdater.UpdateClocks();
                                ClockUpdater.Start();
                            }
                        }
                        )); 
                    // The name is stored so an abort reaches OnAnimationAborted's card branch; the
                    // end handler clears it.
                    this.mCardAnimationName = Owner.StartAnimation(nextAnimation, nextCardDuration, Easing.Linear, null, 16u);
                }
                else {
                    //change page execution.

                    CardItem nextCard = CardItems[(int)CardIndex];
                    // For a different index, the old CardIndex is the card being replaced; the
                    // remaining steps match the same-index branch.
                    CardItem prevCard = CardItems[(int)oldPrevCardIndex];

                    nextCard.SetElementEnabled(true);
                    nextCard.OnAppearingStarted(force);
                    Log.Debug("", "***** nextCard.OnAppearingStarted() :" + CardIndex);
                    InitTransitionAnimations(CardIndex, oldPrevCardIndex, true);
                    nextCard.AnimatePageCard(0);
                    InitializeTabLayout(mWidth, mHeight, false);
                    nextCard.SetElementVisibilities(IsVisibleCardContent, false);
                    prevCard.SetElementVisibilities(false, false);
                    uint nextCardDuration = nextCard.PageShowAnimDuration;
                    ClockUpdater.UpdateClocks();
                    var nextAnimation = new Animation();
                    nextAnimation.Add(0.0, 1.0, new Animation((p) => {
                        nextCard.AnimatePageCard(p);
                    }, 0.0, 1.0, Easing.Linear, () => {
                        InitializeLayout(mWidth, mHeight, false);
                        Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):" + CardIndex);
                        nextCard.OnTransitionAnimationFinished(willAppear: true);
                        Log.Debug("", "***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():" + CardIndex);
                        nextCard.OnAppearingFinished();
                        mCardAnimationName = null;

                        //bgViewのコンストラクタにて親が決定するため、このタイミングでないと、animateに失敗する
                        BackgroundWaveView waveView = ((BackgroundViewQXMJ3)BackgroundView).WaveView;
                        waveView.StartAnimation();
                        if (!ClockUpdater.IsRunning) {
                            ClockUpdater.UpdateClocks();
                            ClockUpdater.Start();
                        }
                    }
                        ));
                    this.mCardAnimationName = Owner.StartAnimation(nextAnimation, nextCardDuration, Easing.Linear, null, 16u);
                }
            }

        }

        /// <summary>
        /// Same visibility rule as the card loop in SetBackgroundOnly, for a given index.
        /// </summary>
        private void SetElementVisibilities(uint aCardIndex) {
            for (int i = 0; i < CardItems.Count; i++) {
                CardItem item = CardItems[i];
                bool visibility = i == aCardIndex && IsVisibleCardContent;
                item.SetElementVisibilities(visibility, false);
            }

        }

        /// <summary>
        /// Loads the environment background for the current watch before the page appears, with no
        /// crossfade.
        /// </summary>
        public override void OnAppearingStarted() {
            base.OnAppearingStarted();
            var background = (BackgroundViewQXMJ3)BackgroundView;
            background.UpdateEnvironmentalBackground(mWatchProvider);
        }

        /// <summary>
        /// Wave drift starts only once appearing has finished.
        /// </summary>
        public override void OnAppearingFinished() {
            base.OnAppearingFinished();
            
            BackgroundWaveView waveView = ((BackgroundViewQXMJ3)BackgroundView).WaveView;
            waveView.StartAnimation();
        }
        /// <summary>
        /// Wave drift is stopped before the base disappearing logic runs.
        /// </summary>
        public override void OnDisappearingStarted() {
            var waveView = ((BackgroundViewQXMJ3)BackgroundView).WaveView;
            waveView.StopAnimation();

            base.OnDisappearingStarted();
        }

        /// <summary>
        /// Returns the first tab whose layout bounds contain the point, or -1 when none does;
        /// committed swipe offsets are part of those bounds, but a TranslationX still in progress
        /// is not.
        /// </summary>
        protected override int FindTab(Point point) {
            int selectTab = -1;
            for (int i = 0; i < Tabs.Count; ++i) {
                if (Tabs[i].Bounds.Contains(point)) {
                    selectTab = i;
                    break;
                }
            }
            return selectTab;
        }

        /// <summary>
        /// The current tab gets aOpacity and the others are capped at 0.4: with 1.0 the others get
        /// 0.4, and with 0.2 every tab gets 0.2.
        /// </summary>
        public override void ChangeTabOpacity(double aOpacity) {
            for (int i=0; i< Tabs.Count; ++i) {
                DordarioLabel label = Tabs[i];
                if (i == CardIndex) {
                    label.Opacity = aOpacity;
                }
                else {
                    label.Opacity = Math.Min(0.4f, aOpacity);
                }
            }
        }


        /// <summary>
        /// Stores the size for later re-layouts, sets the flick threshold to half the width (160 at
        /// width 320), sizes the background to the full area and lays out the tab strip. With init
        /// true it also lays out every card, shows only the current one, stops the watch timer and
        /// pins the watch view to card 1's bounds before translating it to the current card.
        /// </summary>
        public override void InitializeLayout(double width, double height, bool init) {
            mWidth = width;
            mHeight = height;

            FlickThreshold = (float)(width / 2);

            BackgroundViewQXMJ3 background = BackgroundView as BackgroundViewQXMJ3;
            Rectangle bgRect = new Rectangle(0, 0, mWidth, mHeight);
            AbsoluteLayout.SetLayoutBounds(background, bgRect);
            background.LayoutContent(mWidth, mHeight);

            InitializeTabLayout(width, height, init);

            if (init) {
                for (int i = 0; i < CardItems.Count; i++) {
                    CardItem currentCard = CardItems[i];
                    LayoutContents(currentCard);
                    currentCard.SetElementVisibilities(i == CardIndex && IsVisibleCardContent, false);
                }

                // The timer is stopped so a watch animation tick cannot overwrite the position
                // UpdateWatchPosition sets.
                StopWatchMoveAnimationTimer();
                Rectangle rect2 = CardItems[1].WatchBounds;
                AbsoluteLayout.SetLayoutBounds(this.WatchView, rect2);

                UpdateWatchPosition();
            }
        }

        /// <summary>
        /// Centres the focused tab above the bottom edge and places the other tabs outward from it,
        /// to the left for lower indices and to the right for higher ones, with the same gap
        /// between each pair. It also resets the marker to the focused tab's width and sets every
        /// tab's colour, alignment and size.
        /// </summary>
        private void InitializeTabLayout(double width, double height, bool init) {
            // The strip starts TAB_HEIGHT above the bottom; the border (0.5 high) and the marker
            // (5 high) both sit at that top edge.
            var tabY = height - TAB_HEIGHT;


            AbsoluteLayout.SetLayoutBounds(Border, new Rectangle(0, tabY, width, 0.5));
            AbsoluteLayout.SetLayoutBounds(BorderMarker, new Rectangle(0, tabY, width, 5));

            var currentCard = CardItems[(int)CardIndex];
            var currentTab = Tabs[(int)CardIndex];
            // The marker width uses the same measure as the tab tap rect, so it matches the
            // focused tab's width.
            double currentMarkerWidth = MeasureLabelWidth(currentTab) + TAB_TAP_MARGIN * 2;
            ClippingLine markerLine = BorderMarker as ClippingLine;
            markerLine.TranslationX = (width- currentMarkerWidth) / 2;
            markerLine.LineWidth(currentMarkerWidth);
            

            double tabCenterY = height - 11 - (TAB_HEIGHT - 11) / 2; // index number position adjustment

            Rectangle rect = Rectangle.Zero;
            {
                DordarioLabel label = Tabs[(int)CardIndex];
                label.TextColor = FOCUS_COLOR;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.FontSize = TAB_TEXT_SIZE;
                double labelTapW = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
                double labelTapH = label.FontSize + TAB_TAP_MARGIN * 2;
                // Tap rect is the text width plus 10 on each side by the font size plus 10 above
                // and below, centred horizontally and on tabCenterY.
                rect = new Rectangle((width - labelTapW) / 2, tabCenterY - labelTapH / 2, labelTapW, labelTapH);
                AbsoluteLayout.SetLayoutBounds(label, rect);
            }

            Rectangle centerTabRect = rect;
            // Scales with width on a 320 base: at width 320, tabDt is 15 and tabObadrDt is 44, so
            // the gap between neighbouring tap rects after removing both tap margins is 24; at
            // width 640 the gap is 54.
            double tabDt = 15d * width / 320d;
            double tabObadrDt = tabDt * 2 + 14; // 欄外幅 = 窓枠左右余白 * 2 + ボタン幅


            // Walks left from the focused tab; each rect ends one gap before the left edge of the
            // rect placed before it.
            for (int i = (int)CardIndex - 1; i >= 0; --i) {
                DordarioLabel label = Tabs[i];
                label.TextColor = UNFOCUS_COLOR;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.FontSize = TAB_TEXT_SIZE;
                double labelTapW = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
                double labelTapH = label.FontSize + TAB_TAP_MARGIN * 2;
                rect = new Rectangle(rect.Left - (tabObadrDt - TAB_TAP_MARGIN * 2) - labelTapW, tabCenterY - labelTapH / 2, labelTapW, labelTapH);

                AbsoluteLayout.SetLayoutBounds(label, rect);
            }

            // Resets to the centre tab so the right-hand walk starts from it and not from the
            // leftmost rect.
            rect = centerTabRect;
            for (int i = (int)CardIndex + 1; i < CardItems.Count; ++i) {
                DordarioLabel label = Tabs[i];
                label.TextColor = UNFOCUS_COLOR;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.FontSize = TAB_TEXT_SIZE;
                double labelTapW = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
                double labelTapH = label.FontSize + TAB_TAP_MARGIN * 2;
                rect = new Rectangle(rect.Right + (tabObadrDt - TAB_TAP_MARGIN * 2), tabCenterY - labelTapH / 2, labelTapW, labelTapH);
                AbsoluteLayout.SetLayoutBounds(label, rect);
            }
        }

        /// <summary>
        /// Forwards to the background view, which adds a crossfade to aAnim only when the
        /// environment file actually changes.
        /// </summary>
        internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation aAnim, uint aDuration) {
            BackgroundViewQXMJ3 background = BackgroundView as BackgroundViewQXMJ3;
            background.AddEnvironmentalBackgroundSwitchAnimation(aOwner, aWatchProvider, aAnim, aDuration);
        }
        /// <summary>
        /// Commits any pending background switch at once.
        /// </summary>
        internal void OnEnvironmentalBackgroundSwitchAnimationAborted() {
            BackgroundViewQXMJ3 background = BackgroundView as BackgroundViewQXMJ3;
            background.OnEnvironmentalBackgroundSwitchAnimationAborted();
        }

        /// <summary>
        /// Disposes the background view's layers before the base disposal.
        /// </summary>
        public override void Dispose() {
            var background = BackgroundView as BackgroundViewQXMJ3;
            if (background != null) {
                background.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Background stack, bottom to top by child order: a container holding the environment
        /// image, the wave view, then the fixed top image. Each fills the layout through
        /// proportional bounds (0, 0, 1, 1).
        /// </summary>
        private sealed class BackgroundViewQXMJ3 : AbsoluteLayout {
            private BackgroundWaveView mBgWaveView;
            private DordarioImage mBgTopView;
            private AbsoluteLayout mBgEnvViewContainer;
            private DordarioImage mBgEnvView;

            /// <summary>
            /// Filename shown by mBgEnvView; read through BgEnvFilename.
            /// </summary>
            internal string mBgEnvFilename;

            /// <summary>
            /// Incoming environment image during a crossfade, with its filename below; both are
            /// null when no switch is pending.
            /// </summary>
            private DordarioImage mBgEnvViewForSwitching;
            private string mBgEnvFilenameForSwitching;

            public BackgroundWaveView WaveView {
                get {
                    return mBgWaveView;
                }
            }

            public BackgroundViewQXMJ3(DordarioContentPage aOwner) {
                mBgEnvViewContainer = new AbsoluteLayout();
                AbsoluteLayout.SetLayoutFlags(mBgEnvViewContainer, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgEnvViewContainer, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgEnvViewContainer);

                mBgEnvView = new DordarioImage {
                    Aspect = Aspect.AspectFill,
                };
                AbsoluteLayout.SetLayoutFlags(mBgEnvView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgEnvView, new Rectangle(0, 0, 1, 1));
                mBgEnvViewContainer.Children.Add(mBgEnvView);

                mBgWaveView = new BackgroundWaveView(aOwner);
                AbsoluteLayout.SetLayoutFlags(mBgWaveView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgWaveView, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgWaveView);

                mBgTopView = new DordarioImage {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_top",
                };
                AbsoluteLayout.SetLayoutFlags( mBgTopView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgTopView, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgTopView);
            }

            public void LayoutContent(double aWidth, double aHeight) {
                mBgWaveView.LayoutContent(aWidth, aHeight);
            }

            /// <summary>
            /// True for this view and its direct layers; SetBackgroundOnly uses it to leave those
            /// layers as they are.
            /// </summary>
            public bool IsBackgroundView(Guid aId) {
                return (aId == Id || aId == mBgTopView.Id || aId == mBgEnvViewContainer.Id || aId == mBgWaveView.Id);
            }

            /// <summary>
            /// Adds a crossfade to anim only if an animation is given, the environment image exists
            /// and is still in its container, the page is appearing, and the watch's background
            /// file differs from the one shown; otherwise nothing changes.
            /// </summary>
            internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation anim, uint duration) {
                if (anim == null) {
                    return;
                }
                if (mBgEnvView == null) {
                    return;
                }
                if (aOwner.State != DordarioContentPage.PageState.Appearing) {
                    return;
                }
                int bgEnvViewIndex = mBgEnvViewContainer.Children.IndexOf(mBgEnvView);
                if (bgEnvViewIndex == -1) {
                    return;
                }
                string bgEnvFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
                if (bgEnvFilename == mBgEnvFilename) {
                    return;
                }

                // A switch still pending is committed first, so two switches never overlap.
                ReplaceBgEnvView();
                mBgEnvFilenameForSwitching = bgEnvFilename;

                mBgEnvViewForSwitching = new DordarioImage {
                    Aspect = Aspect.AspectFill,
                    Opacity = 0,
                    Source = mBgEnvFilenameForSwitching,
                };
                AbsoluteLayout.SetLayoutBounds(mBgEnvViewForSwitching, mBgEnvView.Bounds);
                // Inserted at index 0, below the current image, at opacity 0; the current image
                // fades out while the new one fades in.
                mBgEnvViewContainer.Children.Insert(0, mBgEnvViewForSwitching);
                
                // The crossfade takes the first 100 / duration of the outer animation, so with a
                // duration of 400 it ends a quarter of the way through; its finish callback
                // commits the switch.
                anim.Add(0d, 100d / duration, new Animation((p) => {
                    mBgEnvViewForSwitching.Opacity = p;
                    mBgEnvView.Opacity = 1 - p;
                }, 0, 1, Easing.Linear, ReplaceBgEnvView));
            }

            /// <summary>
            /// An abort commits the switch at once, so the new image is shown fully.
            /// </summary>
            internal void OnEnvironmentalBackgroundSwitchAnimationAborted() {
                ReplaceBgEnvView();
            }

            /// <summary>
            /// Sets the image directly with no fade.
            /// </summary>
            internal void UpdateEnvironmentalBackground(IWatchProvider aWatchProvider) {
                mBgEnvFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
                mBgEnvView.Source = mBgEnvFilename;
            }

            /// <summary>
            /// Promotes the incoming image to the main one, removes and disposes the old image, and
            /// takes over the filename. With nothing pending it does nothing, so a second call
            /// after the finish or the abort path has no effect.
            /// </summary>
            private void ReplaceBgEnvView() {
                if (mBgEnvViewForSwitching != null) {
                    DordarioImage ovBgEnvView = mBgEnvViewForSwitching;
                    mBgEnvViewForSwitching = null;

                    ovBgEnvView.Opacity = 1;
                    mBgEnvViewContainer.Children.Remove(mBgEnvView);
                    mBgEnvView.Dispose();
                    mBgEnvView = ovBgEnvView;

                    mBgEnvFilename = mBgEnvFilenameForSwitching;
                    mBgEnvFilenameForSwitching = null;
                }
            }

            /// <summary>
            /// Disposes each layer that exists, including an image still waiting in a crossfade.
            /// </summary>
            public void Dispose() {
                if (mBgWaveView != null) {
                    mBgWaveView.Dispose();
                }
                if (mBgEnvView != null) {
                    mBgEnvView.Dispose();
                }
                if (mBgTopView != null) {
                    mBgTopView.Dispose();
                }
                if (mBgEnvViewForSwitching != null) {
                    mBgEnvViewForSwitching.Dispose();
                }
            }
        }

        /// <summary>
        /// Two copies of each wave image sit side by side, the second one image-width to the right.
        /// Shifting both by the same TranslationX and wrapping by one width keeps the pair covering
        /// the band.
        /// </summary>
        private sealed class BackgroundWaveView : AbsoluteLayout, IDisposable {
            private DordarioContentPage mAnimator;
            private DordarioImage mUnderImage0;
            private DordarioImage mUnderImage1;
            private DordarioImage mTopImage0;
            private DordarioImage mTopImage1;
            private Animation mAnimation;
            private double mTopInitialTransX;
            private double mUnderInitialTransX;
            /// <summary>
            /// Set by StopAnimation and read in animation callbacks; it halts frame updates and the
            /// restart of the loop.
            /// </summary>
            private volatile bool mIsAborted;


            private static readonly string WAVE_ANIM_NAME = "bg_wave_anim";
            /// <summary>
            /// Sizes of the wave images, used both for layout and for wrapping the horizontal
            /// offset.
            /// </summary>
            private static readonly double TOP_WAVE_WIDTH = 1138;
            private static readonly double TOP_WAVE_HEIGHT = 330;
            private static readonly double UNDER_WAVE_WIDTH = 1167;
            private static readonly double UNDER_WAVE_HEIGHT = 235;

            public BackgroundWaveView(DordarioContentPage animator) {
                mAnimator = animator;

                mUnderImage0 = new DordarioImage {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_under",
                };
                Children.Add(mUnderImage0);

                mUnderImage1 = new DordarioImage {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_under",
                };
                Children.Add(mUnderImage1);

                mTopImage0 = new DordarioImage {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_top",
                };
                Children.Add(mTopImage0);

                mTopImage1 = new DordarioImage {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_top",
                };
                Children.Add(mTopImage1);
            }

            public void LayoutContent(double width, double height) {
                // Bottom-aligned: with height 600 the top wave starts at Y 270 and its copy at X
                // 1138.
                var topImageBounds = new Rectangle(0, height - TOP_WAVE_HEIGHT, TOP_WAVE_WIDTH, TOP_WAVE_HEIGHT);

                AbsoluteLayout.SetLayoutBounds(mTopImage0, topImageBounds);
                topImageBounds = topImageBounds.Offset(TOP_WAVE_WIDTH, 0);
                AbsoluteLayout.SetLayoutBounds(mTopImage1, topImageBounds);

                var underImageBounds = new Rectangle(0, height - UNDER_WAVE_HEIGHT, UNDER_WAVE_WIDTH, UNDER_WAVE_HEIGHT);
                AbsoluteLayout.SetLayoutBounds(mUnderImage0, underImageBounds);
                underImageBounds = underImageBounds.Offset(UNDER_WAVE_WIDTH, 0);
                AbsoluteLayout.SetLayoutBounds(mUnderImage1, underImageBounds);
            }

            /// <summary>
            /// Clears the abort flag, then starts the loop; if a cycle already exists, no new one
            /// is added.
            /// </summary>
            public void StartAnimation() {
                mIsAborted = false;
                StartAnimationImpl();
            }

            private void StartAnimationImpl() {
                // The lock keeps concurrent callers from committing two cycles at once.
                lock (this) {
                    if (mAnimation == null) {
                        mAnimation = new Animation();
                        mTopInitialTransX = mTopImage0.TranslationX;
                        // Each 1000 ms cycle moves the top wave by -15 and the under wave by -30
                        // from where the cycle began, so the under wave drifts twice as fast.
                        mAnimation.Add(0.0, 1.0, new Animation((x) => {
                            if (mIsAborted) {
                                return;
                            }
                            mTopImage0.TranslationX = mTopInitialTransX + x;
                            mTopImage1.TranslationX = mTopInitialTransX + x;
                            // Once the first copy has moved a full width left, both copies move
                            // right by one width and the base is reset to -x.
                            if (mTopImage0.TranslationX <= -TOP_WAVE_WIDTH) {
                                mTopImage0.TranslationX += TOP_WAVE_WIDTH;
                                mTopImage1.TranslationX += TOP_WAVE_WIDTH;
                                mTopInitialTransX = -x;
                            }
                        }, 0f, -15f));

                        mUnderInitialTransX = mUnderImage0.TranslationX;
                        mAnimation.Add(0.0, 1.0, new Animation((x) => {
                            if (mIsAborted) {
                                return;
                            }

                            mUnderImage0.TranslationX = mUnderInitialTransX + x;
                            mUnderImage1.TranslationX = mUnderInitialTransX + x;
                            if (mUnderImage0.TranslationX <= -UNDER_WAVE_WIDTH) {
                                mUnderImage0.TranslationX += UNDER_WAVE_WIDTH;
                                mUnderImage1.TranslationX += UNDER_WAVE_WIDTH;
                                mUnderInitialTransX = -x;
                            }
                        }, 0f, -30f));

                        mAnimation.Commit(mAnimator,
                                WAVE_ANIM_NAME,
                                length: 1000,
                                easing: Easing.Linear,
                                finished: (value, cancelled) => {
                                    mAnimation = null;
                                    if (!mIsAborted) {
                                        // repeat
                                        StartAnimationImpl();
                                    }
                                    return;
                                });
                    }
                }
            }

            /// <summary>
            /// Acts only while a cycle exists and sets the flag before aborting, so the finished
            /// callback does not start a new cycle.
            /// </summary>
            public void StopAnimation() {
                lock (this) {
                    if (mAnimation != null) {
                        mIsAborted = true;
                        mAnimator.AbortAnimation(WAVE_ANIM_NAME);
                    }
                }
            }

            /// <summary>
            /// Shifts all four wave images vertically by the same margin.
            /// </summary>
            public void SetBottomMargin(double margin) {
                mTopImage0.TranslationY = margin;
                mTopImage1.TranslationY = margin;
                mUnderImage0.TranslationY = margin;
                mUnderImage1.TranslationY = margin;
            }

            /// <summary>
            /// Adds a shift to each wave pair and wraps the result into the range from minus one
            /// width to zero: a top wave at -1130 plus -20 gives -1150, which wraps to -12.
            /// </summary>
            public void SetWaveTranslate(double topWaveX, double underWaveX) {
                double x = mTopImage0.TranslationX + topWaveX;
                if (x < -TOP_WAVE_WIDTH) {
                    x += TOP_WAVE_WIDTH;
                }
                else if (x > 0) {
                    x -= TOP_WAVE_WIDTH;
                }
                mTopImage0.TranslationX = x;
                mTopImage1.TranslationX = x;

                x = mUnderImage0.TranslationX + underWaveX;
                if (x < -UNDER_WAVE_WIDTH) {
                    x += UNDER_WAVE_WIDTH;
                }
                else if (x > 0) {
                    x -= UNDER_WAVE_WIDTH;
                }
                mUnderImage0.TranslationX = x;
                mUnderImage1.TranslationX = x;
            }

            /// <summary>
            /// Starts from the top image's current TranslationY at the time the animation is
            /// created.
            /// </summary>
            public CardAnimation CreateBottomMarginTranslateAnimation(double beginAt, double finishAt, double margin) {
                return new CardAnimation(beginAt, finishAt, (y) => {
                    mTopImage0.TranslationY = y;
                    mTopImage1.TranslationY = y;
                    mUnderImage0.TranslationY = y;
                    mUnderImage1.TranslationY = y;
                }, mTopImage0.TranslationY, margin, Easing.CubicOut, null, null);
            }

            /// <summary>
            /// The start value is the top wave's TranslationX when the animation is created, and
            /// each frame is wrapped by one width, with exactly 0 also mapped to -1138; a frame at
            /// -1150 shows as -12.
            /// </summary>
            public CardAnimation CreateTopWaveMoveAnimation(double beginAt, double finishAt, double dx) {
                return new CardAnimation(beginAt, finishAt, (x) => {
                    if (x <= -TOP_WAVE_WIDTH) {
                        x += TOP_WAVE_WIDTH;
                    }
                    else if (x >= 0) {
                        x -= TOP_WAVE_WIDTH;
                    }

                    mTopImage0.TranslationX = x;
                    mTopImage1.TranslationX = x;
                }, mTopImage0.TranslationX, mTopImage0.TranslationX + dx, Easing.CubicOut, null, null);
            }

            /// <summary>
            /// Same as the top wave move, but with the under wave's width of 1167 and its own
            /// starting TranslationX.
            /// </summary>
            public CardAnimation CreateUnderWaveMoveAnimation(double beginAt, double finishAt, double dx) {
                return new CardAnimation(beginAt, finishAt, (x) => {
                    if (x <= -UNDER_WAVE_WIDTH) {
                        x += UNDER_WAVE_WIDTH;
                    }
                    else if (x >= 0) {
                        x -= UNDER_WAVE_WIDTH;
                    }

                    mUnderImage0.TranslationX = x;
                    mUnderImage1.TranslationX = x;
                }, mUnderImage0.TranslationX, mUnderImage0.TranslationX + dx, Easing.CubicOut, null, null);
            }

            /// <summary>
            /// Stops the drift first so no frame touches the images after they are removed, then
            /// clears the children, disposes the images and drops the references.
            /// </summary>
            public void Dispose() {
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
