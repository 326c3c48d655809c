/*
 * Runs a horizontally swipeable set of cards over an optional background view and a watch view,
 * all children of one AbsoluteLayout. The touch handlers (OnDown, OnMove, OnUp, OnFlick, OnClick)
 * share one drag state: mFlickDirection, mPosX, mScreenWidth, CardIndex and PrevCardIndex.
 * InitDirection moves CardIndex to the target card as soon as a transition begins. OnMove then
 * turns finger travel into a 0..1 progress for AnimateSwipeCard, and StartAnimation plays the rest
 * of the transition forward or back on the owner page. Page lifecycle calls are passed to the
 * current card and control the clock updater that drives the watch view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public partial class CardNavigationControl : AbsoluteLayout, IDisposable
    {

        /// <summary>
        /// Set once in the constructor from the watch view's body size. Despite the upper-case
        /// names, these are mutable instance fields.
        /// </summary>
        public double WATCH_WIDTH;
        public double WATCH_HEIGHT;

        /// <summary>
        /// The owner page runs and aborts the transition animations, supplies the contents area
        /// size used for every position calculation, and its State decides whether the clock
        /// updater may start.
        /// </summary>
        public readonly GarrezoAppPage Owner;
        public AppTheme mTheme;

        /// <summary>
        /// The constructor rejects an empty list, so the Count checks in the lifecycle methods only
        /// fail after Dispose has cleared it.
        /// </summary>
        public readonly IList<CardItem> CardItems;
        /// <summary>
        /// Clamped into the valid index range by the constructor.
        /// </summary>
        public readonly uint DefaultCardIndex;

        /// <summary>
        /// While a transition is in progress this already holds the target card, and PrevCardIndex
        /// holds the card being left. Both are equal after construction.
        /// </summary>
        public uint CardIndex
        {
            get;
            protected set;
        }

        public uint PrevCardIndex
        {
            get;
            protected set;
        }

        internal WatchView WatchView
        {
            get { return mWatchView; }
        }
        internal View BackgroundView
        {
            get;
            private set;
        }

        public DordarioClockUpdater ClockUpdater
        {
            get;
            set;
        }

        /// <summary>
        /// Backed by FlickThresholdProperty, with a default of float.MaxValue.
        /// </summary>
        public float FlickThreshold
        {
            get { return (float)GetValue(FlickThresholdProperty); }
            set { SetValue(FlickThresholdProperty, value); }
        }

        public static readonly Color FOCUS_COLOR = Color.White;
        public static readonly Color UNFOCUS_COLOR = Color.White;
        public static readonly float UNFOCUS_ALPHA = 0.4f;

        /// <summary>
        /// IsTabRegion uses TAB_HEIGHT: a point within this distance of the bottom of the contents
        /// area counts as the tab strip.
        /// </summary>
        public static readonly float TAB_TEXT_SIZE = 13f;
        public static readonly double TAB_HEIGHT = 50;

        /// <summary>
        /// Created in the constructor for the owner page. Only its IsRunning flag is read here.
        /// </summary>
        private DordarioViewAnimator mAnimator;

        /// <summary>
        /// Despite its name, this holds the mPosX value captured when the current drag was last
        /// re-based. OnMove computes mPosX as this value minus the finger's horizontal travel.
        /// </summary>
        private double mScreenWidth;
        /// <summary>
        /// Drag position in the range 0 to the contents width. A Left transition runs from 0 up to
        /// the width and a Right transition runs from the width down to 0, so progress is
        /// mPosX/width for Left and 1 - mPosX/width for Right.
        /// </summary>
        private double mPosX;

        /// <summary>
        /// None when no transition is in progress. Otherwise it holds the direction that
        /// InitDirection committed to.
        /// </summary>
        private FlickDirection mFlickDirection;

        /// <summary>
        /// Created lazily on the first move, and replaced whenever OnMove sees a new down X.
        /// </summary>
        private MovePointer mMovePointer;

        /// <summary>
        /// The name returned by Owner.StartAnimation, non-null while a finishing animation runs.
        /// Each touch handler aborts it before acting, so the finger takes over from the animation.
        /// </summary>
        public string mCardTransitionAnimationName;
        public string mCardAnimationName;
        /// <summary>
        /// True only while a touch handler aborts the transition animation itself. This stops
        /// OnAnimationAborted from snapping the card index during that abort.
        /// </summary>
        private bool mFlickAbort;
        /// <summary>
        /// Records whether the current press began in the tab strip. OnMove ignores dragging while
        /// it is set.
        /// </summary>
        private bool mTouchTab;


        /// <summary>
        /// Extra animations driven with the same progress value as the cards.
        /// InitTransitionAnimations empties both lists at the start of every transition.
        /// </summary>
        private List<CardAnimation> mSwipeCardAnimation = new List<CardAnimation>();
        private List<CardAnimation> mPageCardAnimation = new List<CardAnimation>();

        private WatchView mWatchView;
        private IWatchProvider mWatchProvider;

        /// <summary>
        /// Bound two-way, with a default of float.MaxValue.
        /// </summary>
        public static BindableProperty FlickThresholdProperty = BindableProperty.Create("FlickThreshold", typeof(float), typeof(CardNavigationControl), float.MaxValue, BindingMode.TwoWay, null, null, null, null, null);

        /// <summary>
        /// When false, every touch handler returns immediately and leaves the drag state untouched.
        /// </summary>
        public bool IsFlickEnable { get; set; } = true;

        private bool mIsVisibleCardContent = true;

        // (#20231)(#19838)
        private double mDownPointX = -1;
        /// <summary>
        /// Stored by OnDown and tested again by OnFlick, which receives no point of its own.
        /// </summary>
        private Point mDownPoint = new Point(0.0 ,0.0);
        /// <summary>
        /// Setting this applies the visibility at once through SetBackgroundOnly.
        /// </summary>
        public bool IsVisibleCardContent
        {
            get
            {
                return mIsVisibleCardContent;
            }
            set
            {
                mIsVisibleCardContent = value;
                SetBackgroundOnly(mIsVisibleCardContent);
            }
        }

        /// <summary>
        /// Shows or hides every child except the background view. Card elements are then made
        /// visible only for the card at CardIndex, and only when content is visible. For example,
        /// with false only the background stays shown, and with true and CardIndex 1 only card 1's
        /// elements appear.
        /// </summary>
        protected virtual void SetBackgroundOnly(bool isVisibleCardContent)
        {
            foreach (var item in this.Children)
            {
                if (item.Id != this.BackgroundView.Id)
                {
                    item.IsVisible = isVisibleCardContent;
                }
            }
            for (int i = 0; i < CardItems.Count; i++)
            {
                var cardItem = CardItems[i];
                cardItem.SetElementVisibilities(isVisibleCardContent && i == CardIndex, false);
            }
        }
        public delegate float OnMeasureTextWidthHandler(string str, string fontName, float textSize);
        public event OnMeasureTextWidthHandler OnMeasureTextWidth;

        /// <summary>
        /// Returns null when CardIndex is out of range, which happens after Dispose has emptied
        /// CardItems.
        /// </summary>
        public CardItem CurrentCard
        {
            get
            {
                if (CardIndex < CardItems.Count)
                {
                    return CardItems[(int)CardIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Wraps the image source name in a DordarioImage and passes it to the main constructor.
        /// </summary>
        public CardNavigationControl(GarrezoAppPage owner, IWatchProvider watchProvider, string backgroundImage,
               IList<CardItem> cardItems, uint defaultItemIndex = 0u)
         : this(owner, watchProvider, new DordarioImage { Source = backgroundImage }, cardItems, defaultItemIndex) { }

        /// <summary>
        /// Child order matters here. The background is added first and the watch second, so the
        /// watch draws above the background. AddViewBehindWatch depends on the watch's position in
        /// Children.
        /// </summary>
        public CardNavigationControl(GarrezoAppPage owner, IWatchProvider watchProvider, View backgroundView,
               IList<CardItem> cardItems, uint defaultItemIndex = 0u)
        {
            if (cardItems.Count <= 0)
            {
                throw new ArgumentException("no items");
            }
            Owner = owner;
            mTheme = new AppTheme();
            mWatchProvider = watchProvider;
            CardItems = cardItems;
            // With 3 cards and defaultItemIndex 5, Min gives 2. The outer Max works on uint
            // values, so it can never produce a negative index.
            DefaultCardIndex = Math.Max(0, Math.Min(defaultItemIndex, (uint)CardItems.Count - 1));
            var homeTp = new HometimeProvider(watchProvider);
            var worldTp = new WorldtimeProvider(watchProvider);
            ClockUpdater = new DordarioClockUpdater(homeTp, worldTp);

            BackgroundView = backgroundView;
            // A null background is accepted here and is simply not added as a child.
            if (BackgroundView != null)
            {
                this.Children.Add(BackgroundView);
            }
			var watchModel = watchProvider.GetWatch().WatchModel;
			mWatchView = WatchView.Create(watchModel, WatchView.WatchMode.CasioMenu);
            mWatchView.AutomationId = "ATWatch";
            WATCH_WIDTH = WatchView.BODY_WIDTH;
            WATCH_HEIGHT = WatchView.BODY_HEIGHT;
            this.Children.Add(mWatchView);
            // Runs after the watch view is added, so anything it adds is stacked above the watch.
            CreateTabs();
            mAnimator = new DordarioViewAnimator(Owner);
            // CardIndex and PrevCardIndex start out equal, which means no transition is in
            // progress.
            CardIndex = DefaultCardIndex;
            PrevCardIndex = CardIndex;
        }

        /// <summary>
        /// Disposes the clock updater and each card, then empties CardItems and Children.
        /// Afterwards the lifecycle methods find no cards and skip the card calls.
        /// </summary>
        public virtual void Dispose()
        {
            ClockUpdater.Dispose();

            foreach (CardItem v in CardItems)
            {
                v.Dispose();
            }
            CardItems.Clear();
            this.Children.Clear();
            mWatchProvider = null;
        }

        /// <summary>
        /// Stops the clock updater first; this method does not restart it, which is left to
        /// StartClockUpdater. The current card's elements are shown according to
        /// IsVisibleCardContent, and its layout is reapplied only when the card marks it as
        /// changed.
        /// </summary>
        public virtual void OnAppearingStarted()
        {
            Log.Debug("", "CardNavigationControl.OnAppearingStarted()");
            
            ClockUpdater.Stop();

            if (CardItems.Count > 0)
            {
                CardItem card = CurrentCard;
                card.SetElementVisibilities(IsVisibleCardContent, true);
                card.OnAppearingStarted(true);

                if (card.IsLayoutChanged)
                {
                    foreach (var e in card.Elements)
                    {
                        View v = e.View;
                        if (v != null)
                        {
                            // Pushes each stored element bound into the layout before the watch
                            // bounds for this card are applied. The flag is then cleared so the
                            // next appearance skips this work.
                            AbsoluteLayout.SetLayoutBounds(v, e.Bounds);
                        }
                    }
                    AbsoluteLayout.SetLayoutBounds(this.WatchView, card.WatchBounds);
                    card.IsLayoutChanged = false;
                }

            }
            // City and clock setup happens only when the owner is a HomePage. Other owners get
            // card handling only.
            var home = Owner as HomePage;
            if (home != null)
            {
                // WatchViewに反映
                // 時計から都市情報を取得
                City homeCity = null;
                City worldCity = null;
                WatchConstants.BatteryLevel batteryLevel = new WatchConstants.BatteryLevel();
                // A connected watch is checked before a registered one. Any other watch type
                // leaves both cities null, and null is then passed to the Adjust calls.
                if (mWatchProvider.GetWatch() is ConnectingWatch)
                {
                    ConnectingWatch cw = mWatchProvider.GetWatch() as ConnectingWatch;
                    homeCity = cw.HTCity;
                    worldCity = cw.WTCity;
                    batteryLevel = cw.BatteryLevel;
                }
                else
                {
                    IWatch watch = mWatchProvider.GetWatch();
                    RegisteredWatch rw = watch as RegisteredWatch;
                    if (rw != null)
                    {
                        homeCity = rw.HTCity;
                        worldCity = rw.WTCity;
                    }
                }

                WatchView.AdjustHomeCity(homeCity);
                WatchView.AdjustWorldCity(worldCity);

                // Registers the watch view and updates the clocks once. The updater itself stays
                // stopped until StartClockUpdater runs.
                ClockUpdater.RegisterWatch(this.WatchView);
                ClockUpdater.UpdateClocks();
            }
        }

        public virtual void OnAppearingFinished()
        {
            // This handler and the three below act on the card at CardIndex, but only while the
            // list is not empty.
            if (CardItems.Count > 0)
            {
                CardItem c = CardItems[(int)CardIndex];
                c.OnAppearingFinished();
            }
        }

        public virtual void OnDisappearingStarted()
        {
            if (CardItems.Count > 0)
            {
                CardItem c = CardItems[(int)CardIndex];
                c.OnDisappearingStarted(true);
            }
        }
        public virtual void OnDisappearingFinished()
        {
            if (CardItems.Count > 0)
            {
                CardItem c = CardItems[(int)CardIndex];
                c.OnDisappearingFinished();
                // Hides the card's elements once the page has fully disappeared.
                // OnAppearingStarted shows them again.
                c.SetElementVisibilities(false, false);
            }
        }

        public bool OnBackButtonPressed()
        {
            // Returns false when there are no cards. Otherwise the current card decides whether it
            // handled the back press.
            bool ret = false;
            if (CardItems.Count > 0)
            {
                CardItem c = CardItems[(int)CardIndex];
                ret = c.OnBackButtonPressed();
            }
            return ret;
        }
        public void RegisterClock(IDordarioClockView clock, City city)
        {
            var ret = ClockUpdater.IsRunning;
            // Unregisters the clock first so the same clock is never registered twice. Each call
            // creates a new TimeProvoder for the given city.
            ClockUpdater.UnregisterClock(clock);
            ClockUpdater.RegisterClock(clock, new TimeProvoder(city));
        }
        public void UnregisterClock(IDordarioClockView clock)
        {
            var ret = ClockUpdater.IsRunning;
            ClockUpdater.UnregisterClock(clock);
        }

        public bool IsClockUpdaterRunning
        {
            get { return ClockUpdater.IsRunning; }
        }

        public void StopClockUpdater()
        {
            var ret = mAnimator.IsRunning;
            ClockUpdater.Stop();
        }

        public void StartClockUpdater()
        {
            var ret = mAnimator.IsRunning;
            // Starts the updater only while the owner page is appearing or has appeared. In any
            // other state the call does nothing.
            if (Owner.State == DordarioContentPage.PageState.Appearing
                || Owner.State == DordarioContentPage.PageState.Appeared)
            {
                ClockUpdater.Start();
            }
        }

        public void AddViewBehindWatch(View view)
        {
            // Inserting at the watch's index puts the view just below the watch and above
            // everything added before it. If the watch is not a child, IndexOf returns -1, Max
            // turns that into 0, and the view goes to the bottom.
            int posWatch = Math.Max(0, this.Children.IndexOf(this.WatchView));
            this.Children.Insert(posWatch, view);
        }

        /// <summary>
        /// Registrations last only until the next transition starts, because
        /// InitTransitionAnimations clears this list.
        /// </summary>
        protected void AddSwipeCardAnimation(CardAnimation aCardAnimation)
        {
            mSwipeCardAnimation.Add(aCardAnimation);
        }

        protected void AddPageCardAnimation(CardAnimation aCardAnimation)
        {
            mPageCardAnimation.Add(aCardAnimation);
        }

        /// <summary>
        /// Advances every registered animation, then the incoming card at aCardIndex, then the
        /// outgoing card at aPrevCardIndex, all to the same progress. Both indices must be valid
        /// positions in CardItems.
        /// </summary>
        protected void AnimateSwipeCard(uint aCardIndex, uint aPrevCardIndex, double time)
        {
            foreach (CardAnimation anim in mSwipeCardAnimation)
            {
                anim.Animate(time);
            }

            CardItem c1 = CardItems[(int)aPrevCardIndex];
            CardItem c2 = CardItems[(int)aCardIndex];

            c2.AnimateSwipeCard(time);
            c1.AnimateSwipeCard(time);
        }

        /// <summary>
        /// Works the same way as AnimateSwipeCard, but uses the page animation list and each card's
        /// page animation.
        /// </summary>
        protected void AnimatePageCard(uint aCardIndex, uint aPrevCardIndex, double time)
        {
            foreach (CardAnimation anim in mPageCardAnimation)
            {
                anim.Animate(time);
            }

            CardItem c1 = CardItems[(int)aPrevCardIndex];
            CardItem c2 = CardItems[(int)aCardIndex];

            c2.AnimatePageCard(time);
            c1.AnimatePageCard(time);
        }

        /// <summary>
        /// Progress of the current transition from 0 to 1, measured from the card being left toward
        /// CardIndex. OnMove sets it, and so does the running animation on every frame.
        /// </summary>
        protected double TransitionAnimPosition { get;  set; }

        /** スワイプまたはタップアニメーションの時間 */
        protected uint SwipeAnimDuration { get; set; }

        /// <summary>
        /// Overridable hook that InitDirection calls after it has changed the indices. The base
        /// version only prepares the transition animations.
        /// </summary>
        protected virtual void InitCardIndexAnimated(uint aCardIndex, uint aPrevCardIndex, bool aNotAnimate)
        {
            InitTransitionAnimations(aCardIndex, aPrevCardIndex, aNotAnimate);
        }

        /// <summary>
        /// アニメーションを中止します。
        /// </summary>
        public void AbortCardAnimation()
        {
            // Clears the name after aborting, so calling this again does nothing.
            if (mCardAnimationName != null)
            {
                Log.Debug("", "***** CardNavigationControlQXST8.InitCardIndexAnimated: AbortAnimation - 1");
                Owner.AbortAnimation(mCardAnimationName);
                mCardAnimationName = null;
            }
        }

        protected void InitTransitionAnimations(uint aCardIndex, uint aPrevCardIndex, bool aAnimate)
        {
            // Both registries are emptied first, so each transition starts with only the
            // animations added after this point.
            mSwipeCardAnimation.Clear();
            mPageCardAnimation.Clear();

            CardItem c1 = CardItems[(int)aPrevCardIndex];
            CardItem c2 = CardItems[(int)aCardIndex];

            // The incoming card's duration becomes the length used by every StartAnimation call in
            // the touch handlers.
            SwipeAnimDuration = c2.SwipeAnimDuration;
            var anim1Durantion = c1.SwipeAnimDuration;

            // The incoming card is prepared with true and the outgoing card with false, after its
            // role in the transition.
            c2.InitTransitionAnimations(true, aAnimate);
            c1.InitTransitionAnimations(false, aAnimate);
        }

        /// <summary>
        /// If the card transition was aborted by anything other than a touch handler, the view
        /// snaps to CardIndex and the drag state is cleared. Other animation names are passed on to
        /// every card.
        /// </summary>
        public virtual void OnAnimationAborted(string name)
        {
            if (name == mCardTransitionAnimationName)
            {
                if (mFlickAbort == false)
                {
                    SetCardIndexImplNoAnim(CardIndex, true);
                    mFlickDirection = FlickDirection.None;
                }
            }
            else
            {
                foreach (CardItem c in CardItems)
                {
                    c.OnAnimationAborted(name);
                }

            }
        }

        /// <summary>
        /// 現在有効なアニメーションが動いている場合は、強制的に終了します。
        /// </summary>
        public void ResetAnimation()
        {
            // Snaps to CardIndex, which is the target card during a transition, and returns to the
            // idle state. It does nothing when no transition is in progress.
            if (mFlickDirection != FlickDirection.None)
            {
                SetCardIndexImplNoAnim(CardIndex);
                mFlickDirection = FlickDirection.None;
            }
        }

        /// <summary>
        /// Lays out the card within the owner's contents area, then writes every element's
        /// resulting bounds into the AbsoluteLayout. IsLayoutChanged is cleared so
        /// OnAppearingStarted does not apply the bounds a second time.
        /// </summary>
        internal void LayoutContents(CardItem item)
        {
            var owner = Owner;
            double w = owner.Navigation.ContentsArea.Width;
            double h = owner.Navigation.ContentsArea.Height;
            int thisIndex = CardItems.IndexOf(item);
            double x = w * (thisIndex - CardIndex);

            item.LayoutContents(w, h);

            foreach (var e in item.Elements)
            {
                View v = e.View;
                if (v != null)
                {
                    Rectangle r = e.Bounds;
                    AbsoluteLayout.SetLayoutBounds(v, r);
                }
            }

            item.IsLayoutChanged = false;
        }

        /// <summary>
        /// Records where the press started and whether it landed in the tab strip. Later handlers
        /// base their decisions on these values.
        /// </summary>
        public void OnDown(Point downPoint)
        {
            if (IsFlickEnable == false)
            {
                return;
            }
            Log.Debug("CardNavigationControl", "***** OnDown");
            mDownPoint = downPoint;
            mTouchTab = IsTabRegion(downPoint);
        }

        public void OnUp(Point downPoint, Point upPoint)
        {
            if (IsFlickEnable == false)
            {
                return;
            }
            // Resetting the stored down X makes the next OnMove re-base its drag origin.
            mDownPointX = -1;
            // Aborts the finishing animation with mFlickAbort set, so OnAnimationAborted leaves
            // the indices alone. The animation's last frame has already updated mPosX, so the
            // decision below uses the visible position.
            if (mCardTransitionAnimationName != null)
            {
                mFlickAbort = true;
                Owner.AbortAnimation(mCardTransitionAnimationName);
                mCardTransitionAnimationName = null;
                mFlickAbort = false;
            }

            if (mTouchTab == false)
            {
                Log.Debug("CardNavigationControl", "***** OnUp");

                // Settles on whichever side of the midpoint the drag reached. Width 400 during a
                // Left transition with mPosX 250 gives Left, which completes the move. The same
                // mPosX during a Right transition gives Left against Right, which reverts.
                // StartAnimation does nothing when no transition is in progress.
                FlickDirection d = (mPosX > App.Model.Navigation.ContentsArea.Width / 2) ? FlickDirection.Left : FlickDirection.Right;

                StartAnimation(d, SwipeAnimDuration);
            }
            else
            {
                // During a transition CardIndex already points at the target, so PrevCardIndex is
                // the card the user actually sees.
                uint curIndex = mFlickDirection == FlickDirection.None ? CardIndex : PrevCardIndex;

                // Callers treat -1 as no tab hit. The base FindTab returns 0 for any point.
                int changeIdx = FindTab(downPoint);
                if (changeIdx != -1 && changeIdx != curIndex)
                {
                    Log.Debug("CardNavigationControl", "***** OnClick");

                    double halfScreenWidth = App.Model.Navigation.ContentsArea.Width / 2;

                    FlickDirection d = FlickDirection.None;
                    // A tab to the right of the current card means a Left flick. InitDirection
                    // moves by exactly one card, so with curIndex 0 and tab 2 the transition goes
                    // to card 1.
                    if (curIndex > changeIdx)
                    {
                        d = FlickDirection.Right;
                    }
                    else if (curIndex < changeIdx)
                    {
                        d = FlickDirection.Left;
                    }
                    // A new transition starts only when idle. If one is already running,
                    // StartAnimation finishes it when d matches its direction and reverses it
                    // otherwise.
                    if (mFlickDirection == FlickDirection.None)
                    {
                        InitDirection(d);
                    }
                    StartAnimation(d, SwipeAnimDuration);
                }
            }
        }

        public void OnFlick(FlickDirection direction)
        {
            if (IsFlickEnable == false)
            {
                return;
            }

            // OnFlick gets no point of its own, so the tab test is repeated on the point stored by
            // OnDown.
            mTouchTab = IsTabRegion(mDownPoint);

            // A flick from the tab strip is ignored while a transition is in progress.
            if (mTouchTab == true && mFlickDirection != FlickDirection.None)
            {
                return;
            }
            mDownPointX = -1;
            if (mCardTransitionAnimationName != null)
            {
                mFlickAbort = true;
                Owner.AbortAnimation(mCardTransitionAnimationName);
                mCardTransitionAnimationName = null;
                mFlickAbort = false;
            }

            if (mTouchTab == false)
            {
                Log.Debug("CardNavigationControl", "***** OnClick(Flick)");

                // Outside the tab strip, the gesture direction is used as it stands, whatever the
                // drag position.
                StartAnimation(direction, SwipeAnimDuration);
            }
            else
            {
                uint curIndex = mFlickDirection == FlickDirection.None ? CardIndex : PrevCardIndex;

                int changeIdx = FindTab(mDownPoint);

                if (changeIdx != -1 && changeIdx != curIndex)
                {
                    Log.Debug("CardNavigationControl", "***** OnFlick");

                    double halfScreenWidth = App.Model.Navigation.ContentsArea.Width / 2;

                    FlickDirection d = FlickDirection.None;
                    if (curIndex > changeIdx)
                    {
                        d = FlickDirection.Right;
                    }
                    else if (curIndex < changeIdx)
                    {
                        d = FlickDirection.Left;
                    }
                    if (mFlickDirection == FlickDirection.None)
                    {
                        InitDirection(d);
                    }
                    StartAnimation(d, SwipeAnimDuration);
                }
            }
        }

        /// <summary>
        /// クリックを処理します。
        /// </summary>
        /// <param name="downPoint">押下位置</param>
        /// <param name="upPoint">離した位置</param>
        public void OnClick(Point downPoint, Point upPoint)
        {
            if (IsFlickEnable == false)
            {
                return;
            }
            // Unlike OnUp, the tab test uses the down point and the tab lookup uses the up point.
            mTouchTab = IsTabRegion(downPoint);

            if (mTouchTab == true && mFlickDirection != FlickDirection.None)
            {
                return;
            }

            mDownPointX = -1;
            if (mCardTransitionAnimationName != null)
            {
                mFlickAbort = true;
                Owner.AbortAnimation(mCardTransitionAnimationName);
                mCardTransitionAnimationName = null;
                mFlickAbort = false;
            }

            uint curIndex = mFlickDirection == FlickDirection.None ? CardIndex : PrevCardIndex;

            int changeIdx = FindTab(upPoint);
            // If the click is not on another tab, it settles the transition by position, the same
            // way OnUp does.
            if (mTouchTab == true && changeIdx != -1 && changeIdx != curIndex)
            {
                Log.Debug("CardNavigationControl", "***** OnClick");

                double halfScreenWidth = App.Model.Navigation.ContentsArea.Width / 2;

                FlickDirection d = FlickDirection.None;
                if (curIndex > changeIdx)
                {
                    d = FlickDirection.Right;
                }
                else if (curIndex < changeIdx)
                {
                    d = FlickDirection.Left;
                }
                if (mFlickDirection == FlickDirection.None)
                {
                    InitDirection(d);
                }
                StartAnimation(d, SwipeAnimDuration);
            }
            else
            {
                Log.Debug("CardNavigationControl", "***** OnClick(OnUp)");

                FlickDirection d = (mPosX > App.Model.Navigation.ContentsArea.Width / 2) ? FlickDirection.Left : FlickDirection.Right;

                StartAnimation(d, SwipeAnimDuration);
            }
        }

        /// <summary>
        /// Drags that began in the tab strip are ignored. Otherwise any finishing animation is
        /// aborted so the finger controls the cards from where they are.
        /// </summary>
        public void OnMove(Point downPoint, Point upPoint)
        {
            if (IsFlickEnable == false)
            {
                return;
            }
            if (mTouchTab == true)
            {
                return;
            }

            if (mCardTransitionAnimationName != null)
            {
                mFlickAbort = true;
                Owner.AbortAnimation(mCardTransitionAnimationName);
                mCardTransitionAnimationName = null;
                mFlickAbort = false;
            }

            if (mMovePointer == null)
            {

                mMovePointer = new MovePointer(downPoint);
            }

            Point movePoint = mMovePointer.Move(upPoint);

            // Commits to a direction on the first horizontal movement only. Moving the finger left
            // gives Left, the next card. A move with no change in X commits nothing.
            if (mFlickDirection == FlickDirection.None)
            {
                Log.Debug("CardNavigationControl", "***** InitPosition");

                if (downPoint.X != upPoint.X)
                {
                    FlickDirection d = (downPoint.X > movePoint.X) ? FlickDirection.Left : FlickDirection.Right;

                    InitDirection(d);
                }
            }

            if (mFlickDirection != FlickDirection.None)
            {
                // A new down X means a new drag. The pointer is rebuilt and the current mPosX
                // becomes the base, so a drag that interrupts an animation continues from the
                // visible position instead of jumping.
                if (mDownPointX != downPoint.X)
                {
                    mMovePointer = new MovePointer(downPoint);
                    mMovePointer.Move(upPoint);

                    mScreenWidth = mPosX;

                    mDownPointX = downPoint.X;
                }

                double dis = movePoint.X - downPoint.X;
                // Width 400, Left transition based at 0, finger moved 100 to the left: dis is
                // -100, mPosX is 100 and progress is 0.25.
                mPosX = mScreenWidth - dis;

                // Going below 0 reverses a Left transition back to PrevCardIndex, or completes a
                // Right transition on CardIndex. Either way the state returns to idle.
                if (mPosX < 0)
                {
                    mPosX = 0;
                    Log.Debug("CardNavigationControl", "***** pos < 0 ");

                    if (mFlickDirection == FlickDirection.Right)
                    {
                        SetCardIndexImplNoAnim(CardIndex, CardIndex != 0);
                        mFlickDirection = FlickDirection.None;
                    }
                    else if (mFlickDirection == FlickDirection.Left)
                    {
                        SetCardIndexImplNoAnim(PrevCardIndex, PrevCardIndex != 0);
                        mFlickDirection = FlickDirection.None;
                    }
                }
                else if (mPosX > App.Model.Navigation.ContentsArea.Width)
                {
                    mPosX = App.Model.Navigation.ContentsArea.Width;
                    Log.Debug("CardNavigationControl", "***** pos > screen ");

                    if (mFlickDirection == FlickDirection.Left)
                    {
                        SetCardIndexImplNoAnim(CardIndex, CardIndex < CardItems.Count - 1);
                        mFlickDirection = FlickDirection.None;
                    }
                    else if (mFlickDirection == FlickDirection.Right)
                    {
                        SetCardIndexImplNoAnim(PrevCardIndex, PrevCardIndex < CardItems.Count - 1);
                        mFlickDirection = FlickDirection.None;
                    }
                }
                else
                {
                    // The Right case is inverted so progress always rises from the card being left
                    // toward CardIndex.
                    TransitionAnimPosition = ((mFlickDirection == FlickDirection.Right)
                        ? 1.0 - mPosX / App.Model.Navigation.ContentsArea.Width
                        : mPosX / App.Model.Navigation.ContentsArea.Width);

                    Log.Debug("CardNavigationControl", "***** time, mPosX, dis, screen, downPoint.X , movePoint.X = "
                        + TransitionAnimPosition + "," + mPosX + "," + dis + "," + mScreenWidth + "," +
                        downPoint.X + "," + movePoint.X);


                    AnimateSwipeCard(CardIndex, PrevCardIndex, TransitionAnimPosition);
                }
            }
        }

        /// <summary>
        /// The base version returns 0 for every point. Subclasses override it to hit-test their
        /// tabs.
        /// </summary>
        protected virtual int FindTab(Point point)
        {
            int i = 0;
            return i;
        }

        /// <summary>
        /// Left moves to the next card with mPosX starting at 0. Right moves to the previous card
        /// with mPosX starting at the full width. At either end of the list the direction stays
        /// None, so later moves and StartAnimation calls are ignored.
        /// </summary>
        internal void InitDirection(FlickDirection flickDirection)
        {
            if (flickDirection == FlickDirection.Left)
            {
                Log.Debug("CardNavigationControl", "***** INIT LEFT");

                if (CardIndex < CardItems.Count - 1)
                {
                    mScreenWidth = 0;
                    mPosX = 0;

                    // The indices are updated before InitCardIndexAnimated runs, because that
                    // method reads the cards at these indices.
                    PrevCardIndex = CardIndex;
                    CardIndex++;

                    InitCardIndexAnimated(CardIndex, PrevCardIndex, false);

                    mFlickDirection = flickDirection;

                    Log.Debug("CardNavigationControl", "***** INIT Card Index = " + CardIndex + ", " + PrevCardIndex);
                }
                else
                {
                    mFlickDirection = FlickDirection.None;
                }
            }
            else
            {
                Log.Debug("CardNavigationControl", "***** INIT RIGHT");
                if (CardIndex > 0)
                {
                    mScreenWidth = App.Model.Navigation.ContentsArea.Width;
                    mPosX = App.Model.Navigation.ContentsArea.Width;

                    PrevCardIndex = CardIndex;
                    CardIndex--;

                    InitCardIndexAnimated(CardIndex, PrevCardIndex, false);

                    mFlickDirection = flickDirection;

                    Log.Debug("CardNavigationControl", "***** INIT Card Index = " + CardIndex + ", " + PrevCardIndex);
                }
                else
                {
                    mFlickDirection = FlickDirection.None;
                }
            }
        }

        /// <summary>
        /// Does nothing when no transition is in progress. The remaining length is scaled by the
        /// distance left to travel: with aDuration 300 and startPos 0.6, continuing takes 120 and
        /// reversing takes 180.
        /// </summary>
        protected void StartAnimation(FlickDirection aMoveDirection, uint aDuration)
        {
            if (mFlickDirection != FlickDirection.None)
            {
                double startPos = ((mFlickDirection == FlickDirection.Right)
                    ? 1.0 - mPosX / App.Model.Navigation.ContentsArea.Width
                    : mPosX / App.Model.Navigation.ContentsArea.Width);

                Animation anim = new Animation();
                uint duration = 0;
                if (aMoveDirection == mFlickDirection)
                {
                    duration = (uint)((1.0 - startPos) * aDuration);

                    anim.Add(0.0, 1.0,
                        new Animation(p =>
                        {
                            // Each frame also rewrites mPosX from the progress. An interrupting
                            // touch therefore starts from where the cards are drawn.
                            TransitionAnimPosition = p;

                            mPosX = (mFlickDirection == FlickDirection.Right)
                                ? ((1.0 - p) * App.Model.Navigation.ContentsArea.Width)
                                : p * App.Model.Navigation.ContentsArea.Width;

                            AnimateSwipeCard(CardIndex, PrevCardIndex, TransitionAnimPosition);


                            return;
                        }
                        , startPos, 1.0,
                        Easing.Linear,
                        () =>
                        {
                            // Completing the transition settles on the target, CardIndex, and
                            // returns to the idle state.
                            SetCardIndexImplNoAnim(CardIndex, false);
                            mFlickDirection = FlickDirection.None;
                            return;
                        }));
                }
                else
                {
                    duration = (uint)(startPos * aDuration);

                    anim.Add(0.0, 1.0,
                        new Animation(p =>
                        {
                            TransitionAnimPosition = p;

                            mPosX = (mFlickDirection == FlickDirection.Right)
                                ? ((1.0 - p) * App.Model.Navigation.ContentsArea.Width)
                                : p * App.Model.Navigation.ContentsArea.Width;

                            AnimateSwipeCard(CardIndex, PrevCardIndex, TransitionAnimPosition);

                            return;
                        }
                        , startPos, 0.0,
                        Easing.Linear,
                        () =>
                        {
                            // Reversing settles back on PrevCardIndex.
                            SetCardIndexImplNoAnim(PrevCardIndex, false);
                            mFlickDirection = FlickDirection.None;
                            return;
                        }));
                }

                // The clock updater is stopped for the duration of the transition. The stored name
                // is what the touch handlers and OnAnimationAborted check.
                ClockUpdater.Stop();

                mCardTransitionAnimationName = Owner.StartAnimation(anim, duration, Easing.Linear, null, 16);
            }
        }

        private bool IsTabRegion(Point aPoint)
        {
            bool ret = false;

            // With a contents height of 600 and TAB_HEIGHT 50, only points with Y greater than 550
            // count as the tab strip.
            if (aPoint.Y > Owner.Navigation.ContentsArea.Height - TAB_HEIGHT)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// A clipping container around a full-size box. LineWidth slides the box sideways so that
        /// only aWidth of it stays inside the bounds. It reads Bounds.Width, so it needs a laid-out
        /// size.
        /// </summary>
        protected class ClippingLine : AbsoluteLayout
        {
            public enum Alignment
            {
                Right,
                Left
            };

            private BoxView mLine;

            public Color LineColor
            {
                get { return mLine.BackgroundColor; }
                set { mLine.BackgroundColor = value; }
            }

            public Alignment LineAlignment { get; set; }

            public ClippingLine()
            {
                this.BackgroundColor = Color.Transparent;
                // 表示範囲外の線を表示させない
                this.IsClippedToBounds = true;

                mLine = new BoxView { InputTransparent = false };
                this.Children.Add(mLine);

                AbsoluteLayout.SetLayoutFlags(mLine, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mLine, new Rectangle(0, 0, 1.0, 1.0));
            }

            public void LineWidth(double aWidth)
            {
                if (LineAlignment == Alignment.Left)
                {
                    // With width 100 and aWidth 30, Left alignment shifts the box 70 to the right,
                    // leaving the span from 70 to 100 visible. The other branch shifts it 70 to
                    // the left, leaving 0 to 30 visible.
                    mLine.TranslationX = this.Bounds.Width - aWidth;
                }
                else
                {
                    mLine.TranslationX = -(this.Bounds.Width - aWidth);
                }
            }

        }

        /// <summary>
        /// Left moves to the next, higher-index card and Right to the previous one. None means no
        /// transition is in progress.
        /// </summary>
        public enum FlickDirection
        {
            None,
            Left,
            Right
        };

        public float MeasureLabelWidth(DordarioLabel label)
        {
            // The width comes from the platform implementation that DependencyService resolves.
            return (float)DependencyService.Get<IDependencyUtils>().GetMeasureText(label);
        }

        public float MeasureTextWidth(string str, string fontName, float textSize)
        {
            // A null or empty string returns 0 without calling the platform service.
            if (!string.IsNullOrEmpty(str))
            {
                return (float)DependencyService.Get<IDependencyUtils>().GetMeasureText(str, fontName, textSize);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 環境に応じた背景画像ファイル名を取得
        /// </summary>
        /// <param name="watch">時計情報</param>
        /// <returns>環境に応じた背景画像ファイル名</returns>
        public static string GetEnvironmentalBackgroundFilename(IWatch watch)
        {
            // The hour comes from the home-city time for connected or registered watches, and from
            // the device's local time otherwise. It is then sorted into four-hour buckets: hour 14
            // gives "cmn_background_b", and 22 gives "cmn_background_d".
            int curHour = 0;

            // HOME時刻か現地時刻を取得(背景画像は現地で決まるので、Hometime/WorldTimeではない。)
            if (watch is ConnectingWatch)
            {
                ConnectingWatch cw = watch as ConnectingWatch;
                curHour = cw.HTCityTimeInfo.DateTime.Hour;
            }
            else if (watch is RegisteredWatch)
            {
                RegisteredWatch rw = watch as RegisteredWatch;
                curHour = rw.HTCityTimeInfo.DateTime.Hour;
            }
            else
            {
                curHour = System.DateTime.Now.Hour;
            }
            string backgroundName = "";
            if (0 <= curHour && curHour < 4)
            {
                backgroundName = "cmn_background_c";
            }
            else if (4 <= curHour && curHour < 8)
            {
                backgroundName = "cmn_background_b";
            }
            else if (8 <= curHour && curHour < 12)
            {
                backgroundName = "cmn_background_a";
            }
            else if (12 <= curHour && curHour < 16)
            {
                backgroundName = "cmn_background_b";
            }
            else if (16 <= curHour && curHour < 20)
            {
                backgroundName = "cmn_background_c";
            }
            else
            {
                backgroundName = "cmn_background_d";
            }

            return backgroundName;
        }

        /// <summary>
        /// 背景画像の状態バー色を取得
        /// </summary>
        /// <param name="bgFilename"></param>
        /// <returns>背景画像の状態バー色</returns>
        public static Color GetEnvironmentalBackgroundStatusBarColor(string bgFilename)
        {
            // Each of the four background names maps to a fixed color. Any other string, including
            // null, falls back to AppConstants.STATUS_BAR_BACKGROUND_COLOR.
            if (bgFilename == "cmn_background_a")
            {
                return Color.FromHex("#132241");
            }
            else if (bgFilename == "cmn_background_b")
            {
                return Color.FromHex("#0D142D");
            }
            else if (bgFilename == "cmn_background_c")
            {
                return Color.FromHex("#111831");
            }
            else if (bgFilename == "cmn_background_d")
            {
                return Color.FromHex("#070911");
            }
            else
            {
                return AppConstants.STATUS_BAR_BACKGROUND_COLOR;
            }
        }
    }
}
