/*
 * Drives a swipeable card screen with these layers: an environment image, two scrolling wave
 * layers and a top overlay as background, a row of text tabs with a sliding marker line, a watch
 * view that springs between per-card positions, and the card contents. InitializeLayout stores the
 * size and places the background, tabs, cards and watch. InitCardIndexAnimated and
 * SetCardIndexImplNoAnim then build card transitions: they register tab, marker and wave
 * animations with the base class and step the watch from a 16 ms timer. The wave view scrolls on
 * its own loop, which is stopped when an animated card change starts or the page disappears, and
 * restarted once a card has appeared. Tabs, Border and BorderMarker exist only after CreateTabs
 * has run, and Tabs uses the same indexes as CardItems.
 */
using DORDARIO_UI_Kit;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Log = SyraZo.Log;

namespace EvtaBex
{
    /// <summary>
    /// スワイプナビゲーションコントロール
    /// </summary>
    public class CardNavigationControlQXMJ7 : CardNavigationControl
    {
        // QXMJ-7X用
        public static readonly Color FOCUS_COLOR = Color.FromRgb(0x0, 0x8b, 0xd8);
        /// <summary>
        /// Unfocused tabs use white text. The tab colour animation blends each RGB channel between
        /// this and FOCUS_COLOR.
        /// </summary>
        public static readonly Color UNFOCUS_COLOR = Color.White;
        /// <summary>
        /// Padding added on each side of a tab label's measured width and font height, so a tab's
        /// bounds (and its tap area in FindTab) are 20 units wider and taller than the text.
        /// </summary>
        private static readonly double TAB_TAP_MARGIN = 10;

        /// <summary>
        /// 背景ビュー
        /// </summary>
        private sealed class BackgroundViewQXMJ7 : AbsoluteLayout
        {
            private DordarioImage mBgTopView;
            private AbsoluteLayout mBgEnvViewContainer;
            private DordarioImage mBgEnvView;
            private BackgroundWaveView mBgWaveView;

            /// <summary>
            /// File name of the environment image currently shown by mBgEnvView; compared against
            /// the newly computed name to decide whether a cross-fade is needed.
            /// </summary>
            internal string mBgEnvFilename;

            // 切り替えアニメ用
            private DordarioImage mBgEnvViewForSwitching;
            /// <summary>
            /// Set only while a cross-fade is pending; ReplaceBgEnvView promotes them to mBgEnvView
            /// and mBgEnvFilename and clears them.
            /// </summary>
            private string     mBgEnvFilenameForSwitching;

            public BackgroundWaveView WaveView => mBgWaveView;

            /// <summary>
            /// Stacks three full-size layers by child order, so later children draw over earlier
            /// ones: the environment image container at the bottom, the wave view above it, and the
            /// fixed top image over both. The environment image lives in its own container so a
            /// second image can be cross-faded inside it without disturbing the other layers.
            /// </summary>
            public BackgroundViewQXMJ7(DordarioContentPage aOwner)
            {
                mBgEnvViewContainer = new AbsoluteLayout();
                AbsoluteLayout.SetLayoutFlags(mBgEnvViewContainer, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgEnvViewContainer, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgEnvViewContainer);

                // mBgEnvViewContainerの子
                mBgEnvView = new DordarioImage() { Aspect = Aspect.AspectFill };
                AbsoluteLayout.SetLayoutFlags(mBgEnvView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgEnvView, new Rectangle(0, 0, 1, 1));
                mBgEnvViewContainer.Children.Add(mBgEnvView);

                mBgWaveView = new BackgroundWaveView(aOwner);
                AbsoluteLayout.SetLayoutFlags(mBgWaveView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgWaveView, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgWaveView);

                // Added last so it covers the waves and the environment image.
                mBgTopView = new DordarioImage() { Aspect = Aspect.AspectFill, Source = "cmn_background_top" };
                AbsoluteLayout.SetLayoutFlags(mBgTopView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(mBgTopView, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgTopView);
            }

            /// <summary>
            /// コンテンツをレイアウトする
            /// </summary>
            /// <param name="aWidth">幅</param>
            /// <param name="aHeight">高さ</param>
            public void LayoutContent(double aWidth, double aHeight)
            {
                // Only the waves need size-dependent bounds; the other layers use proportional
                // bounds (0,0,1,1) and stretch automatically.
                mBgWaveView.LayoutContent(aWidth, aHeight);
            }

            /// <summary>
            /// 指定のIDに紐づくコンポーネントが背景ビューか。
            /// </summary>
            /// <param name="aId">ビューのID</param>
            public bool IsBackgroundView(Guid aId)
            {
                // Only this view and its three direct children match, not the images inside the
                // container or the wave images, which is enough for SetBackgroundOnly because it
                // checks only the control's direct children.
                return (aId == Id) || (aId == mBgTopView.Id) || (aId == mBgEnvViewContainer.Id) || (aId == mBgWaveView.Id);
            }

            /// <summary>
            /// 環境情報アニメのアニメーションを入れる
            /// </summary>
            /// <param name="aOwner"></param>
            /// <param name="aWatchProvider"></param>
            /// <param name="anim"></param>
            internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation anim, uint duration)
            {
                // Adds nothing unless the page is active, the current image is still in its
                // container and the computed file name differs; otherwise the caller's animation
                // runs without a background switch.
                if (null != anim && null != mBgEnvView)
                {
                    if (aOwner.State == DordarioContentPage.PageState.Actived)
                    {
                        int index = mBgEnvViewContainer.Children.IndexOf(mBgEnvView);
                        if (-1 != index)
                        {
                            var filename = GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());

                            if (filename != mBgEnvFilename)
                            {
                                // 余計な残骸があれば消す
                                ReplaceBgEnvView();
                                // Settles any half-finished switch first, so at most one switching
                                // image exists and mBgEnvView is always the image that is fully
                                // shown.
                                mBgEnvFilenameForSwitching = filename;

                                // ビューを作る
                                mBgEnvViewForSwitching = new DordarioImage() { Aspect = Aspect.AspectFill };
                                // Starts invisible and copies the current image's bounds so the
                                // two overlap exactly during the fade.
                                mBgEnvViewForSwitching.Opacity = 0;
                                mBgEnvViewForSwitching.Source = mBgEnvFilenameForSwitching;
                                AbsoluteLayout.SetLayoutBounds(mBgEnvViewForSwitching, mBgEnvView.Bounds);
                                // 現在表示しているものの前に挿入する
                                mBgEnvViewContainer.Children.Insert(0, mBgEnvViewForSwitching);

                                // The fade fills only the first 100 ms of the caller's animation:
                                // with duration 500 it runs over 0 to 0.2, the new image fading in
                                // while the old fades out, and ReplaceBgEnvView runs when that
                                // child finishes.
                                anim.Add(0, 100.0 / duration, new Animation((o) =>
                                {
                                    mBgEnvViewForSwitching.Opacity = o;
                                    mBgEnvView.Opacity = 1.0 - o;
                                }, 0, 1, Easing.Linear, ReplaceBgEnvView));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Completes the swap immediately when the parent animation is aborted, so the new
            /// image ends up fully opaque instead of stuck half faded.
            /// </summary>
            internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
            {
                ReplaceBgEnvView();
            }

            /// <summary>
            /// Sets the image directly with no fade; used when the control appears.
            /// </summary>
            internal void UpdateEnvironmentalBackground(IWatchProvider aWatchProvider)
            {
                mBgEnvFilename = GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
                mBgEnvView.Source = (ImageSource)mBgEnvFilename;
            }

            /// <summary>
            /// No-op when no switch is pending. Otherwise it makes the switching image fully
            /// opaque, removes and disposes the old one, and takes over its file name, so it is
            /// safe to call from the fade's finish, from an abort and before a new switch.
            /// </summary>
            private void ReplaceBgEnvView()
            {
                if (null != mBgEnvViewForSwitching)
                {
                    var tmp = mBgEnvViewForSwitching;
                    mBgEnvViewForSwitching = null;
                    tmp.Opacity = 1.0;
                    mBgEnvViewContainer.Children.Remove(mBgEnvView);
                    mBgEnvView.Dispose();
                    mBgEnvView = tmp;
                    mBgEnvFilename =             mBgEnvFilenameForSwitching;
                    mBgEnvFilenameForSwitching = null;
                }
            }

            /// <summary>
            /// Disposes every image it still holds, including a pending switching image; called
            /// from the control's Dispose.
            /// </summary>
            public void Dispose()
            {
                if (null != mBgWaveView)
                {
                    mBgWaveView.Dispose();
                }
                if (null != mBgEnvView)
                {
                    mBgEnvView.Dispose();
                }
                if (null != mBgTopView)
                {
                    mBgTopView.Dispose();
                }
                if (null != mBgEnvViewForSwitching)
                {
                    mBgEnvViewForSwitching.Dispose();
                }
            }
        }

        /// <summary>
        /// 背景の波のビュー
        /// </summary>
        private sealed class BackgroundWaveView : AbsoluteLayout, IDisposable
        {
            /// <summary>
            /// Name under which the scroll loop is committed on the owner page, so StopAnimation
            /// can abort it by name.
            /// </summary>
            private static readonly string WAVE_ANIM_NAME = "bg_wave_anim";

            /// <summary>
            /// Display sizes of the two wave images. Each layer uses two copies placed side by
            /// side, so shifting both by exactly one width looks identical, which is what the
            /// wrap-around steps below rely on.
            /// </summary>
            private static readonly double TOP_WAVE_WIDTH = 1138;
            private static readonly double TOP_WAVE_HEIGHT = 330;
            private static readonly double UNDER_WAVE_WIDTH = 1167;
            private static readonly double UNDER_WAVE_HEIGHT = 235;

            /// <summary>
            /// Page on which the scroll animation is committed and aborted.
            /// </summary>
            private DordarioContentPage mAnimator;
            private DordarioImage       mUnderImage0;
            private DordarioImage       mUnderImage1;
            private DordarioImage       mTopImage0;
            private DordarioImage       mTopImage1;

            private Animation mAnimation;

            /// <summary>
            /// Translation at the start of the current one-second scroll cycle; each tick sets the
            /// translation to this plus the animation value.
            /// </summary>
            private double mTopInitialTransX;
            private double mUnderInitialTransX;

            /// <summary>
            /// Written under the lock but read inside animation callbacks; once set it makes ticks
            /// leave the images untouched and stops the loop from restarting.
            /// </summary>
            private volatile bool mIsAborted;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="animator">アニメーションを行うページ</param>
            public BackgroundWaveView(DordarioContentPage animator)
            {
                // 変数初期化
                mAnimator = animator;

                // Under-wave images are added before the top-wave images, so the top wave draws
                // over the under wave.
                mUnderImage0 = new DordarioImage() { Aspect = Aspect.AspectFill, Source = "cmn_background_wave_under" };
                Children.Add(mUnderImage0);

                mUnderImage1 = new DordarioImage() { Aspect = Aspect.AspectFill, Source = "cmn_background_wave_under" };
                Children.Add(mUnderImage1);

                mTopImage0 = new DordarioImage() { Aspect = Aspect.AspectFill, Source = "cmn_background_wave_top" };
                Children.Add(mTopImage0);

                mTopImage1 = new DordarioImage() { Aspect = Aspect.AspectFill, Source = "cmn_background_wave_top" };
                Children.Add(mTopImage1);
            }

            /// <summary>
            /// コンテンツをレイアウトする
            /// </summary>
            /// <param name="width">画面の横幅</param>
            /// <param name="height">画面の高さ</param>
            public void LayoutContent(double width, double height)
            {
                // Both layers sit on the bottom edge: with height 800 the top wave spans y 470 to
                // 800 and the under wave y 565 to 800.
                var rc = new Rectangle(0, height - TOP_WAVE_HEIGHT, TOP_WAVE_WIDTH, TOP_WAVE_HEIGHT);
                AbsoluteLayout.SetLayoutBounds(mTopImage0, rc);
                // The second copy starts exactly one image width to the right of the first.
                rc = rc.Offset(TOP_WAVE_WIDTH, 0);
                AbsoluteLayout.SetLayoutBounds(mTopImage1, rc);

                rc = new Rectangle(0, height - UNDER_WAVE_HEIGHT, UNDER_WAVE_WIDTH, UNDER_WAVE_HEIGHT);
                AbsoluteLayout.SetLayoutBounds(mUnderImage0, rc);
                rc = rc.Offset(UNDER_WAVE_WIDTH, 0);
                AbsoluteLayout.SetLayoutBounds(mUnderImage1, rc);
            }

            /// <summary>
            /// 波の動きを開始する
            /// </summary>
            public void StartAnimation()
            {
                // Clears the abort flag before starting so the new loop is not cut off by an
                // earlier StopAnimation.
                mIsAborted = false;
                StartAnimationImpl();
            }

            private void StartAnimationImpl()
            {
                // Creates a loop only when none is running, so repeated StartAnimation calls do
                // not stack loops.
                lock (this)
                {
                    if (null == mAnimation)
                    {
                        mAnimation = new Animation();
                        // Each cycle continues from wherever the previous cycle or a swipe left
                        // the images.
                        mTopInitialTransX = mTopImage0.TranslationX;
                        // Over each 1000 ms cycle the top wave drifts 15 units left and the under
                        // wave 30, giving the two layers different speeds.
                        mAnimation.Add(0, 1, new Animation(t =>
                        {
                            if (!mIsAborted)
                            {
                                mTopImage0.TranslationX = mTopInitialTransX + t;
                                mTopImage1.TranslationX = mTopInitialTransX + t;

                                // After the image has moved one full width left, both copies jump
                                // right by that width, which looks identical. The start value is
                                // rebased to -t so later ticks in the same cycle continue from the
                                // jumped position.
                                if (mTopImage0.TranslationX <= -TOP_WAVE_WIDTH)
                                {
                                    mTopImage0.TranslationX += TOP_WAVE_WIDTH;
                                    mTopImage1.TranslationX += TOP_WAVE_WIDTH;
                                    mTopInitialTransX = -t;
                                }
                            }
                        }, 0, -15));

                        mUnderInitialTransX = mUnderImage0.TranslationX;
                        mAnimation.Add(0, 1, new Animation(t =>
                        {
                            if (!mIsAborted)
                            {
                                mUnderImage0.TranslationX = mUnderInitialTransX + t;
                                mUnderImage1.TranslationX = mUnderInitialTransX + t;

                                if (mUnderImage0.TranslationX <= -UNDER_WAVE_WIDTH)
                                {
                                    mUnderImage0.TranslationX += UNDER_WAVE_WIDTH;
                                    mUnderImage1.TranslationX += UNDER_WAVE_WIDTH;
                                    mUnderInitialTransX = -t;
                                }
                            }
                        }, 0, -30));

                        // One linear cycle of 1000 ms with 16 ms frames; the finish callback
                        // chains the next cycle to make the scroll endless.
                        mAnimation.Commit(mAnimator, WAVE_ANIM_NAME, rate: 16, length: 1000, easing: Easing.Linear, finished: (arg1, arg2) =>
                        {
                            // Cleared before restarting so StartAnimationImpl's null check lets it
                            // create the next cycle; if aborted, the loop ends here.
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
            /// 波の動きを終了する
            /// </summary>
            public void StopAnimation()
            {
                lock (this)
                {
                    if (null != mAnimation)
                    {
                        // The flag is set before aborting, so the finish callback that the abort
                        // triggers does not start another cycle.
                        mIsAborted = true;
                        mAnimator.AbortAnimation(WAVE_ANIM_NAME);
                    }
                }
            }

            /// <summary>
            /// Moves all four wave images vertically by the same offset, keeping both layers
            /// aligned.
            /// </summary>
            public void SetBottomMargin(double margin)
            {
                mTopImage0.TranslationY = margin;
                mTopImage1.TranslationY = margin;
                mUnderImage0.TranslationY = margin;
                mUnderImage1.TranslationY = margin;
            }

            /// <summary>
            /// 波を現在の位置から指定した量だけをさらに移動する。
            /// </summary>
            /// <param name="topWaveX">波の移動量</param>
            /// <param name="underWaveX">波の移動量</param>
            public void SetWaveTranslate(double topWaveX, double underWaveX)
            {
                // Adds the offset and wraps once into the range -width to 0. With a top wave at
                // -1100 and an offset of -100, x is -1200, which wraps to -62. An offset bigger
                // than one width is wrapped only once.
                var x = mTopImage0.TranslationX + topWaveX;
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
            /// Animates all four images' TranslationY from the top image's current value to margin;
            /// InitCardIndexAnimated uses it to move the waves to the next card's WaveBottomMargin.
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
                    mTopImage0.TranslationY, margin, Easing.CubicOut);
            }

            /// <summary>
            /// Eases the top wave from its current X to X + dx. Each value is wrapped into -1138 to
            /// 0 before it is applied, so any dx shows as a continuous scroll. A value of exactly 0
            /// becomes -1138, which shows the same picture because the second copy then covers the
            /// first's place.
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
                        else if (x >= 0)
                        {
                            x -= TOP_WAVE_WIDTH;
                        }
                        mTopImage0.TranslationX = x;
                        mTopImage1.TranslationX = x;
                    },
                    mTopImage0.TranslationX, mTopImage0.TranslationX + dx, Easing.CubicOut);
            }

            /// <summary>
            /// Same as the top wave animation but wraps by the under-wave width of 1167.
            /// </summary>
            public CardAnimation CreateUnderWaveMoveAnimation(double beginAt, double finishAt, double dx)
            {
                return new CardAnimation(beginAt, finishAt,
                    (x) =>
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
                    mUnderImage0.TranslationX, mUnderImage0.TranslationX + dx, Easing.CubicOut);
            }

            /// <summary>
            /// Stops the loop first so no tick touches the images after they are disposed; the
            /// fields are then nulled, so the view must not be laid out or animated afterwards.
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

        /// <summary>
        /// Thin divider line across the full width at the top of the tab bar.
        /// </summary>
        internal Xamarin.Forms.View Border { get; private set; }

        /// <summary>
        /// Coloured line under the focused tab. Its visible width and centring are set through
        /// ClippingLine.LineWidth and TranslationX, not through its layout bounds.
        /// </summary>
        internal Xamarin.Forms.View BorderMarker { get; private set; }

        // タブの移動量
        private double mTabDx;

        /// <summary>
        /// Drives the watch spring every 16 ms during a transition. Only one timer exists at a
        /// time, because starting one always stops the previous one.
        /// </summary>
        private AnimationTimer mAnimationTimer;
        /// <summary>
        /// Spring state for the current transition; each Move call advances it by one 60 Hz frame
        /// toward the given target.
        /// </summary>
        private Spring mSpring;

        /// <summary>
        /// Watch-movement animation for the running transition, which the timer handler advances to
        /// TransitionAnimPosition.
        /// </summary>
        private CardAnimation mWatchAnimation;

        /// <summary>
        /// Time of day in milliseconds when the watch animation started, and the number of spring
        /// frames already stepped since then.
        /// </summary>
        private double mWatchAnimationTime;
        private int    mWatchAnimationCount;

        private IWatchProvider mWatchProvider;
        /// <summary>
        /// Stored in InitializeLayout so layouts run later from animation callbacks can reuse the
        /// last size.
        /// </summary>
        private double mWidth;  // レイアウト処理を時間の経過と共に行うので、前回のレイアウト処理の情報が必要
        private double mHeight; // ↑

        /// <summary>
        /// Hides or shows the card content while keeping the background layers visible. Only the
        /// current card's descendant elements can become visible, and only when
        /// isVisibleCardContent is true.
        /// </summary>
        protected override void SetBackgroundOnly(bool isVisibleCardContent)
        {
            var backgroundViewQXMJ7 = BackgroundView as BackgroundViewQXMJ7;
            // 子要素の表示/非表示
            foreach (var child in Children)
            {
                if (!backgroundViewQXMJ7.IsBackgroundView(child.Id))
                {
                    // 背景要素でない場合のみ、子の表示属性を変更する(子孫要素は含まない)
                    child.IsVisible = isVisibleCardContent;
                }
            }

            // 子孫の表示/非表示
            for (int i = 0; i < CardItems.Count; i++)
            {
                var child = CardItems[i];
                // Only the card at CardIndex is shown, and only when content is visible; every
                // other card is hidden.
                child.SetElementVisibilities((isVisibleCardContent && (i == CardIndex)), false);
            }
        }

        /// <summary>
        /// 環境情報の背景画像のファイル名を返す。
        /// </summary>
        public string BgEnvFilename => (BackgroundView as BackgroundViewQXMJ7).mBgEnvFilename;

        /// <summary>
        /// Builds a BackgroundViewQXMJ7 for the owner page and delegates to the constructor that
        /// takes a background view.
        /// </summary>
        public CardNavigationControlQXMJ7(
            GarrezoAppPage owner,
            IWatchProvider watchProvider,
            string backgroundImage,
            IList<CardItem> cardItems,
            uint defaultItemIndex = 0) :
            this(owner, watchProvider, new BackgroundViewQXMJ7(owner), cardItems, defaultItemIndex)
        {
        }

        /// <summary>
        /// One label per card item, in CardItems order, filled by CreateTabs.
        /// </summary>
        internal readonly IList<DordarioLabel> Tabs = new List<DordarioLabel>();

        public CardNavigationControlQXMJ7(
            GarrezoAppPage owner,
            IWatchProvider watchProvider,
            View backgroundView,
            IList<CardItem> cardItems,
            uint defaultItemIndex = 0)
            : base(owner, watchProvider, backgroundView, cardItems, defaultItemIndex)
        {
            // Kept so OnAppearingStarted can pick the environment image for the current watch.
            mWatchProvider = watchProvider;
        }

        protected override void CreateTabs()
        {
            // Border and the blue marker are added before the labels, so the labels draw over
            // them.
            Border = new BoxView { BackgroundColor = Color.FromRgb(0x00, 0x8a, 0xd7), InputTransparent = false };
            Children.Add(Border);

            BorderMarker = new ClippingLine { LineColor = Color.FromRgb(0x00, 0x8a, 0xd7), InputTransparent = false };
            Children.Add(BorderMarker);

            int n = 0;
            foreach (var c in CardItems)
            {
                // Every card needs a tab title; an empty or null title aborts tab creation with an
                // ArgumentException.
                if (String.IsNullOrEmpty(c.TabTitle))
                {
                    throw new ArgumentException("Tab title must not be empty");
                }
                // AutomationId numbers the tabs from 0 in card order, for example ATLabel_Tab0 and
                // ATLabel_Tab1.
                var tab = new DordarioLabel { AutomationId = string.Format("ATLabel_Tab{0}", n), BackgroundColor = Color.Transparent, Text = c.TabTitle, DesignFont = DordarioLabel.ROBOTO_REGULAR };
                n++;
                Children.Add(tab);
                Tabs.Add(tab);
            }
        }

        // **************************************************************
        // Interface Override
        // **************************************************************

        // デフォルトのコンテンツから別コンテンツに遷移する
        protected override void InitCardIndexAnimated(uint aCardIndex, uint aPrevCardIndex, bool aNotAnimate)
        {
            // 初期化
            base.InitCardIndexAnimated(aCardIndex, aPrevCardIndex, aNotAnimate);

            // コンテンツの取得
            var prevCard = CardItems[(int)aPrevCardIndex] as CardItemQXMJ7;
            // Both cards must be CardItemQXMJ7; for any other type the as-cast gives null and the
            // calls below throw NullReferenceException.
            var nextCard = CardItems[(int)aCardIndex] as CardItemQXMJ7;

            // アニメーション作成
            if (!aNotAnimate)
            {
                //アニメーション中に同じ画面を選択した場合のクリア処理
                AbortCardAnimation();

                //子要素の表示/非表示の状態をクリアしておく
                //※これをやっておかないと、アニメーション中の入力を受け付けない仕組みの為に正常にレンダリングが動かない事がある。
                nextCard.SetElementVisibilities(false, false);
            }

            // ページ消去アニメーション
            prevCard.OnDisappearingStarted(false);
            Log.Debug("", $"***** prevCard.OnDisappearingStarted(false):{aPrevCardIndex}");

            // 時計を更新する
            ClockUpdater.UpdateClocks();

            // FrontMostが通過した後レイアウトを変更する
            nextCard.SetElementEnabled(false);
            // Input to both cards is disabled for the duration of the transition.
            prevCard.SetElementEnabled(false);

            // タブ座標
            var tabPrev = Tabs[(int)aPrevCardIndex];
            var tabNext = Tabs[(int)aCardIndex];
            Rectangle tabPrevB = tabPrev.Bounds;
            Rectangle tabNextB = tabNext.Bounds;
            // Shift applied to every tab so the next tab lands where the previous one was centred:
            // if the previous tab's centre is at 160 and the next one's at 250, mTabDx is -90 and
            // all tabs slide 90 left.
            mTabDx = -(tabNextB.Center.X - tabPrevB.Center.X);

            // ウォッチ移動
            var watchRect = CardItems[1].WatchBounds;
            // The watch is always laid out at card 1's watch bounds, and the card-specific
            // position is given by translation, so CardItems needs at least two items.
            AbsoluteLayout.SetLayoutBounds(WatchView, watchRect);
            double watchDx = nextCard.WatchBounds.X - prevCard.WatchBounds.X;
            double watchDy = nextCard.WatchBounds.Y - prevCard.WatchBounds.Y;
            // A new spring per transition, starting from rest at 0,0, so each watch move begins
            // fresh.
            mSpring = new Spring(0.06, 0.5, 0, 0);
            // Fractions of SwipeAnimDuration give times in milliseconds: this runs over the first
            // 400 ms of the swipe, which is 0.5 if SwipeAnimDuration were 800.
            mWatchAnimation = new CardAnimation(0, 400.0 / SwipeAnimDuration,
                (p) =>
                {
                    var now = DateTime.Now;
                    // Converts elapsed milliseconds into 60 Hz frames: 50 ms gives 3 frames. The
                    // spring is stepped once per frame not yet simulated, so its motion follows
                    // real time, not how often the timer fires.
                    var nowfc = (now.TimeOfDay.TotalMilliseconds - mWatchAnimationTime) * 60 / 1000;
                    var count = nowfc - mWatchAnimationCount;
                    // The target grows with p, and each translation is offset by the previous
                    // card's position relative to card 1, so the watch starts where the previous
                    // card had it.
                    for (int i = 0; i < count; i++)
                    {
                        var wp = mSpring.Move(watchDx * p, watchDy * p);
                        WatchView.TranslationX = wp.X + (prevCard.WatchBounds.X - watchRect.X);
                        WatchView.TranslationY = wp.Y + (prevCard.WatchBounds.Y - watchRect.Y);
                        mWatchAnimationCount++;
                    }
                },
                0, 1, Easing.Linear, () =>
                {
                    // On start the frame clock is reset with one frame counted, and the spring is
                    // moved once toward 0,0, placing the watch at the previous card's position.
                    var now = DateTime.Now;
                    mWatchAnimationTime = now.TimeOfDay.TotalMilliseconds;
                    mWatchAnimationCount = 1;
                    var wp = mSpring.Move(0, 0);
                    WatchView.TranslationX = wp.X + (prevCard.WatchBounds.X - watchRect.X);
                    WatchView.TranslationY = wp.Y + (prevCard.WatchBounds.Y - watchRect.Y);
                }, () =>
                {
                    // On finish the spring takes one more step toward the full distance, so the
                    // last frame aims at the next card's position.
                    var wp = mSpring.Move(watchDx, watchDy);
                    WatchView.TranslationX = wp.X + (prevCard.WatchBounds.X - watchRect.X);
                    WatchView.TranslationY = wp.Y + (prevCard.WatchBounds.Y - watchRect.Y);
                }, true);

            // Starts ticking mWatchAnimation; any earlier timer is stopped first.
            StartWatchMoveAnimationTimer();

            //波
            var topWaveMoveX = -1008.0 / 2 * ((double)aCardIndex - aPrevCardIndex);
            // The waves move 504 (top) and 693 (under) units per card step, opposite to the
            // direction of travel. The cast to double keeps the index difference signed: going
            // from 2 to 0 gives +1008 for the top wave instead of a uint wrap-around.
            var underMoveX = -1386.0 / 2 * ((double)aCardIndex - aPrevCardIndex);
            var bgWaveView = ((BackgroundViewQXMJ7)BackgroundView).WaveView;
            // The top wave moves from 300 ms to the end of the swipe, while the under wave and the
            // bottom margin move over the first 700 ms, so the layers move out of step.
            var topWaveAnimation = bgWaveView.CreateTopWaveMoveAnimation(300f / SwipeAnimDuration, 1, topWaveMoveX);
            AddSwipeCardAnimation(topWaveAnimation);
            var underWaveAnimation = bgWaveView.CreateUnderWaveMoveAnimation(0, 700f / SwipeAnimDuration, underMoveX);
            AddSwipeCardAnimation(underWaveAnimation);

            var bgMarginAnimation = bgWaveView.CreateBottomMarginTranslateAnimation(0, 700f / SwipeAnimDuration, nextCard.WaveBottomMargin);
            AddSwipeCardAnimation(bgMarginAnimation);

            // ネクストタブを出現、現在のタブを消去するアニメーション
            double nextBorderMarkerW = tabNextB.Width;
            double prevBorderMarkerW = tabPrevB.Width;
            // The marker width eases from the previous tab's width to the next one's, and the
            // marker stays centred on the control by shifting it half the spare width.
            var borderMarkerW = new CardAnimation(0, 400.0 / SwipeAnimDuration,
                (w) =>
                {
                    var bm = BorderMarker as ClippingLine;
                    bm.TranslationX = (this.Width - w) / 2;
                    bm.LineWidth(w);
                }, prevBorderMarkerW, nextBorderMarkerW, Easing.CubicOut, finished: () =>
                {
                    var bm = BorderMarker as ClippingLine;
                    bm.TranslationX = (this.Width - nextBorderMarkerW) / 2;
                    bm.LineWidth(nextBorderMarkerW);
                });
            AddSwipeCardAnimation(borderMarkerW);

            foreach (var t in Tabs)
            {
                // All tabs are reset to the unfocused colour first; the colour animation then
                // brings up the focused one.
                t.TextColor = UNFOCUS_COLOR;
            }

            // Only TranslationX moves during the slide. On finish the shift is added to each tab's
            // layout bounds and the translation is reset, so the final positions survive later
            // layouts, and mTabDx returns to 0.
            var tabX = new CardAnimation(0, 400.0 / SwipeAnimDuration,
                (x) =>
                {
                    foreach (var t in Tabs)
                    {
                        t.TranslationX = x;
                    }
                }, 0, mTabDx, Easing.CubicOut, finished: () =>
                {
                    foreach (var t in Tabs)
                    {
                        AbsoluteLayout.SetLayoutBounds(t, t.Bounds.Offset(mTabDx, 0));
                        t.TranslationX = 0;
                    }
                    mTabDx = 0;
                });
            AddSwipeCardAnimation(tabX);

            var tabColor = new CardAnimation(0, 400.0 / SwipeAnimDuration,
                (p) =>
                {
                    // Xamarin.Forms colour channels are 0 to 1, so each channel is blended
                    // linearly by p and scaled by 0xff before Color.FromRgb. At p = 0.5 white and
                    // the focus colour meet halfway, and the tab at CardIndex gets the blend
                    // moving toward the focus colour.
                    var prevColor = new[] { FOCUS_COLOR.R + (UNFOCUS_COLOR.R - FOCUS_COLOR.R) * p, FOCUS_COLOR.G + (UNFOCUS_COLOR.G - FOCUS_COLOR.G) * p, FOCUS_COLOR.B + (UNFOCUS_COLOR.B - FOCUS_COLOR.B) * p };
                    var unFocusColor = Color.FromRgb((int)(prevColor[0] * 0xff), (int)(prevColor[1] * 0xff), (int)(prevColor[2] * 0xff));
                    var nextColor = new[] { UNFOCUS_COLOR.R + (FOCUS_COLOR.R - UNFOCUS_COLOR.R) * p, UNFOCUS_COLOR.G + (FOCUS_COLOR.G - UNFOCUS_COLOR.G) * p, UNFOCUS_COLOR.B + (FOCUS_COLOR.B - UNFOCUS_COLOR.B) * p };
                    var focusColor = Color.FromRgb((int)(nextColor[0] * 0xff), (int)(nextColor[1] * 0xff), (int)(nextColor[2] * 0xff));
                    for (int i = 0; i < Tabs.Count; i++)
                    {
                        var t = Tabs[i];
                        t.TextColor = (i == CardIndex) ? focusColor : unFocusColor;
                    }
                }, 0, 1, Easing.Linear);
            AddSwipeCardAnimation(tabColor);

            // ページ表示アニメーション
            if (!aNotAnimate)
            {
                // 遷移中のページのFadeIn/Outを止める
                nextCard.SetElementEnabled(false);
                prevCard.SetElementEnabled(false);
                // The previous card's hide animation runs on the owner page for
                // PageHideAnimDuration. When it finishes, that card is marked finished, hidden and
                // told it has disappeared.
                uint duration = prevCard.PageHideAnimDuration;
                var anim = new Animation();
                anim.Add(0, 1, new Animation((p) => { prevCard.AnimatePageCard(p); },
                                             finished: () =>
                {
                    prevCard.OnTransitionAnimationFinished(false);
                    Log.Debug("", $"***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnTransitionAnimationFinished(false) {aPrevCardIndex}");
                    prevCard.SetElementVisibilities(false, false);
                    prevCard.OnDisappearingFinished();
                    Log.Debug("", $"***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnDisappearingFinished():{aPrevCardIndex}");
                    mCardAnimationName = null;
                }));
                // The returned name is kept so OnAnimationAborted can tell this animation apart
                // from others.
                mCardAnimationName = Owner.StartAnimation(anim, duration);
                // The wave loop is paused while the card changes; SetCardIndexImplNoAnim restarts
                // it when the next card has appeared.
                bgWaveView.StopAnimation();
                // Returns early, so in the animated case the next card is not made visible here.
                return;
            }

            // Without animation the next card is shown immediately, as far as content visibility
            // allows.
            nextCard.SetElementVisibilities(IsVisibleCardContent, false);
        }

        public override void StartWatchMoveAnimationTimer()
        {
            // A previous timer is stopped first so two timers never drive the watch at once.
            StopWatchMoveAnimationTimer();

            // Fires roughly 60 times a second, matching the spring's 60 Hz frame rate.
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
            // The watch's layout bounds are card 1's, so the current card's position is reached by
            // translation: a card whose watch sits at X 40 when card 1's is at 100 gets
            // TranslationX -60.
            var dwatchRect = CardItems[1].WatchBounds;
            var nwatchRect = CardItems[(int)CardIndex].WatchBounds;
            WatchView.TranslationX = nwatchRect.X - dwatchRect.X;
            WatchView.TranslationY = nwatchRect.Y - dwatchRect.Y;
        }

        // **************************************************************
        // Event Handler
        // **************************************************************

        public void AnimationTimerEventHandler(object source, EventArgs e)
        {
            if (null != mWatchAnimation)
            {
                // Advances the watch animation to the base class's current transition position;
                // does nothing when no transition has built one.
                mWatchAnimation.Animate(TransitionAnimPosition);
            }
        }

        /// <summary>
        /// アニメーションキャンセル時の処理
        /// </summary>
        /// <param name="name">アニメーション名</param>
        public override void OnAnimationAborted(string name)
        {
            // If the aborted animation is a card show or hide animation, the current card is
            // forced into its final, non-animated state; any other name goes to the base handling.
            if (name == mCardAnimationName)
            {
                // カードページを強制的にぶちぎり配置にする
                CardItem item = CardItems[(int)CardIndex];
                item.OnTransitionAnimationFinished(true);
            }
            else
            {
                base.OnAnimationAborted(name);
            }
        }

        // APIコールに呼応したカードページの表示（アニメーションなし）
        protected override void SetCardIndexImplNoAnim(uint index, bool force = false)
        {
            // アニメーションをキャンセルする
            AbortCardAnimation();

            // 指定値のSetter
            var prevCardIndex = CardIndex;
            // The previous index is captured before CardIndex changes so both cards can be
            // notified.
            CardIndex = index;

            // プロパティから値取得
            if (force)
            {
                // Forced path: no animation at all. The previous card disappears (when it
                // differs), the next card appears, everything is laid out at the stored size, and
                // the waves and clocks are restarted.
                var nextCard = CardItems[(int)CardIndex];
                CardItem prevCard = CardItems[(int)prevCardIndex];
                // 現在表示されている要素は現在のカードの要素でない場合
                if (CardIndex != prevCardIndex)
                {
                    // 前回表示されていた要素を削除する
                    prevCard.OnDisappearingStarted(false);
                    // Both disappearing calls run back to back because nothing is animated on this
                    // path.
                    prevCard.OnDisappearingFinished();
                }

                //配置の開始通知
                nextCard.SetElementEnabled(true);
                nextCard.OnAppearingStarted(force);
                Log.Debug("", $"***** nextCard.OnAppearingStarted():{CardIndex}");

                //要素配置
                InitializeLayout(mWidth, mHeight, true);
                // 配置の完了
                nextCard.OnAppearingFinished();

                //波のアニメーション開始
                BackgroundWaveView bgWaveView = ((BackgroundViewQXMJ7)BackgroundView).WaveView;
                // Restarts the wave loop that an animated card change may have stopped.
                bgWaveView.StartAnimation();

                // 時計更新アニメーションがストップしていたら開始する
                if (!ClockUpdater.IsRunning)
                {
                    // Clocks are refreshed first so the first displayed time is current, then the
                    // updater is started only if it is not already running.
                    ClockUpdater.UpdateClocks();
                    ClockUpdater.Start();
                }
            }
            else
            {
                if (CardIndex == prevCardIndex)
                {
                    // 表示上の変更箇所がない場合
                    var nextCard = CardItems[(int)CardIndex];
                    // Same-index path: the card is shown again with its show animation, and the
                    // other card held by PrevCardIndex is hidden.
                    var prevCard = CardItems[(int)PrevCardIndex];

                    //配置の開始通知
                    nextCard.SetElementEnabled(true);
                    nextCard.OnAppearingStarted(force);
                    Log.Debug("", $"***** nextCard.OnAppearingStarted():{CardIndex}");

                    //コンテンツのアニメーションで必要なデータを作る,最初はページ表示と書いたが、値を計算しているだけで、アニメはしない
                    InitTransitionAnimations(CardIndex, PrevCardIndex, true);

                    //ページ表示アニメーションの初期化,最初はページ表示と書いたが、値を計算しているだけで、アニメはしない
                    nextCard.AnimatePageCard(0);
                    // Only tabs are laid out here; the full InitializeLayout runs after the show
                    // animation, in its finished callback.
                    InitializeTabLayout(mWidth, mHeight, false);
                    nextCard.SetElementVisibilities(IsVisibleCardContent, false);
                    prevCard.SetElementVisibilities(false, false);

                    // The show animation runs for the card's PageShowAnimDuration. On finish it
                    // lays out, reports the card finished and appeared, clears the animation name,
                    // and restarts the waves and clocks.
                    uint duration = nextCard.PageShowAnimDuration;
                    //時計を更新する
                    ClockUpdater.UpdateClocks();
                    var anim = new Animation();
                    anim.Add(0, 1, new Animation((p) => { nextCard.AnimatePageCard(p); },
                                                 finished: () =>
                    {
                        // Layout runs with init false, so only the background and tabs are placed
                        // again, not the card contents or the watch.
                        InitializeLayout(mWidth, mHeight, false);
                        Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):{CardIndex}");
                        nextCard.OnTransitionAnimationFinished(true);
                        Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():{CardIndex}");
                        nextCard.OnAppearingFinished();
                        mCardAnimationName = null;
                        BackgroundWaveView bgWaveView = ((BackgroundViewQXMJ7)BackgroundView).WaveView;
                        bgWaveView.StartAnimation();

                        // 時計更新アニメーションがストップしていたら開始する
                        if (!ClockUpdater.IsRunning)
                        {
                            ClockUpdater.UpdateClocks();
                            ClockUpdater.Start();
                        }
                    }));
                    // Recorded so an abort of this animation is routed to the forced-finish branch
                    // of OnAnimationAborted.
                    mCardAnimationName = Owner.StartAnimation(anim, duration);
                }
                else
                {
                    // Different-index path without a swipe: same show sequence as above, except
                    // that the card being hidden is the one at the index saved before CardIndex
                    // changed.
                    var nextCard = CardItems[(int)CardIndex];
                    var prevCard = CardItems[(int)prevCardIndex];

                    //配置の開始通知
                    nextCard.SetElementEnabled(true);
                    nextCard.OnAppearingStarted(false);
                    Log.Debug("", $"***** nextCard.OnAppearingStarted() :{CardIndex}");

                    //コンテンツのアニメーションで必要なデータを作る,最初はページ表示と書いたが、値を計算しているだけで、アニメはしない
                    InitTransitionAnimations(CardIndex, prevCardIndex, true);

                    //ページ表示アニメーションの初期化,最初はページ表示と書いたが、値を計算しているだけで、アニメはしない
                    nextCard.AnimatePageCard(0);
                    InitializeTabLayout(mWidth, mHeight, false);
                    nextCard.SetElementVisibilities(IsVisibleCardContent, false);
                    prevCard.SetElementVisibilities(false, false);

                    uint duration = nextCard.PageShowAnimDuration;
                    //時計を更新する
                    ClockUpdater.UpdateClocks();
                    var anim = new Animation();
                    anim.Add(0, 1, new Animation((p) => { nextCard.AnimatePageCard(p); },
                                                 finished: () =>
                    {
                        InitializeLayout(mWidth, mHeight, false);
                        Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):{CardIndex}");
                        nextCard.OnTransitionAnimationFinished(true);
                        Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():{CardIndex}");
                        nextCard.OnAppearingFinished();
                        mCardAnimationName = null;
                        BackgroundWaveView bgWaveView = ((BackgroundViewQXMJ7)BackgroundView).WaveView;
                        bgWaveView.StartAnimation();

                        // 時計更新アニメーションがストップしていたら開始する
                        if (!ClockUpdater.IsRunning)
                        {
                            ClockUpdater.UpdateClocks();
                            ClockUpdater.Start();
                        }
                    }));
                    mCardAnimationName = Owner.StartAnimation(anim, duration);
                }
            }
        }

        /// <summary>
        /// Shows only the card at aCardIndex, and only when content is visible; all other cards are
        /// hidden.
        /// </summary>
        private void SetElementVisibilities(uint aCardIndex)
        {
            for (int i = 0; i < CardItems.Count; i++)
            {
                var child = CardItems[i];
                child.SetElementVisibilities((i == aCardIndex) && IsVisibleCardContent, false);
            }
        }

        public override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // 環境情報を更新
            var bgv = (BackgroundViewQXMJ7)BackgroundView;
            // The environment image is picked from the current watch each time the control
            // appears, with no fade.
            bgv.UpdateEnvironmentalBackground(mWatchProvider);
        }

        public override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            // 波のアニメーション開始
            var bgWaveView = ((BackgroundViewQXMJ7)BackgroundView).WaveView;
            // The wave loop starts only once the control has fully appeared.
            bgWaveView.StartAnimation();
        }

        public override void OnDisappearingStarted()
        {
            // 波のアニメーション停止
            var bgWaveView = ((BackgroundViewQXMJ7)BackgroundView).WaveView;
            // The waves are stopped before the base handling runs.
            bgWaveView.StopAnimation();

            base.OnDisappearingStarted();
        }

        protected override int FindTab(Point point)
        {
            // Returns the index of the first tab whose bounds contain the point, using the padded
            // bounds from InitializeTabLayout, or -1 when the point is on no tab.
            int idx = -1;
            for (int i = 0; i < Tabs.Count; i++)
            {
                if (Tabs[i].Bounds.Contains(point))
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }

        public override void ChangeTabOpacity(double aOpacity)
        {
            for (int i = 0; i < Tabs.Count; i++)
            {
                var tab = Tabs[i];
                if (i == CardIndex)
                {
                    tab.Opacity = aOpacity;
                }
                else
                {
                    // Other tabs never go above 0.4: with aOpacity 1 they get 0.4, with 0.2 they
                    // follow it down to 0.2.
                    tab.Opacity = Math.Min(0.4f, aOpacity);
                }
            }
        }

        public override void InitializeLayout(double width, double height, bool init)
        {
            mWidth = width;
            mHeight = height;
            // A swipe counts as a flick after half the width: 180 on a 360-wide screen.
            FlickThreshold = (float)(width / 2);

            // 背景
            var bgv = BackgroundView as BackgroundViewQXMJ7;
            // The background fills the whole control and its waves are re-anchored to the new
            // bottom edge.
            var rc = new Rectangle(0, 0, mWidth, mHeight);
            AbsoluteLayout.SetLayoutBounds(bgv, rc);
            bgv.LayoutContent(mWidth, mHeight);

            // タブ
            InitializeTabLayout(width, height, init);

            // カードコンテンツ
            if (init)
            {
                // コンテンツ
                for (int i = 0; i < CardItems.Count; i++)
                {
                    // With init, every card's contents are laid out, but only the current card is
                    // made visible.
                    var cardItem = CardItems[i];
                    LayoutContents(cardItem);
                    cardItem.SetElementVisibilities((i == CardIndex) && IsVisibleCardContent, false);
                }

                // ウォッチ
                StopWatchMoveAnimationTimer();
                // The watch timer is stopped so no transition frame overrides the position, then
                // the watch is anchored at card 1's bounds and translated to the current card.
                var watchRect = CardItems[1].WatchBounds;
                AbsoluteLayout.SetLayoutBounds(WatchView, watchRect);
                UpdateWatchPosition();
            }
        }

        private void InitializeTabLayout(double width, double height, bool init)
        {
            // The tab bar takes the bottom TAB_HEIGHT of the control; both lines are placed at its
            // top edge.
            var tabY = height - TAB_HEIGHT;

            // 仕切り線
            AbsoluteLayout.SetLayoutBounds(Border, new Rectangle(0, tabY, width, 0.5));

            // 青いバー
            AbsoluteLayout.SetLayoutBounds(BorderMarker, new Rectangle(0, tabY, width, 5));
            var curTab = Tabs[(int)CardIndex];
            // The marker is as wide as the focused label plus the padding on both sides and is
            // centred horizontally.
            double curMarkerW = MeasureLabelWidth(curTab) + TAB_TAP_MARGIN * 2;
            var bm = BorderMarker as ClippingLine;
            bm.TranslationX = (width - curMarkerW) / 2;
            bm.LineWidth(curMarkerW);

            // Vertical centre of the tab labels: the midpoint of the bar minus an 11-unit strip at
            // the bottom. Each label's padded rectangle is centred on it.
            var cy = height - 11 - ((TAB_HEIGHT - 11) / 2);

            // 当該タブのレイアウト設定
            var basePoint = Rectangle.Zero;
            var lastRect = new Rectangle();

            var t = Tabs[(int)CardIndex];
            t.TextColor = FOCUS_COLOR;
            t.VerticalTextAlignment = TextAlignment.Center;
            t.HorizontalTextAlignment = TextAlignment.Center;
            t.FontSize = TAB_TEXT_SIZE;
            var w = MeasureLabelWidth(t) + TAB_TAP_MARGIN * 2;
            var h = t.FontSize + TAB_TAP_MARGIN * 2;
            // The focused tab is centred horizontally; the other tabs are laid out outward from
            // it.
            basePoint = new Rectangle((width - w) / 2, cy - h / 2, w, h);
            AbsoluteLayout.SetLayoutBounds(t, basePoint);
            lastRect = basePoint;

            // 当該タブの前方に並ぶタブ
            var lineMargin = ((15 * (width / 320)) * 2) + 14;
            // The gap between padded tab rectangles scales with width. At 320 wide, lineMargin is
            // 30 + 14 = 44 and the gap is 44 - 20 = 24; at 640 it is 74 and 54.
            var fromPeviousMargin = lineMargin - (TAB_TAP_MARGIN * 2);
            for (int i = (int)CardIndex - 1; i >= 0; i--)
            {
                // その他タブ
                var ot = Tabs[i];
                ot.TextColor = UNFOCUS_COLOR;
                ot.VerticalTextAlignment = TextAlignment.Center;
                ot.HorizontalTextAlignment = TextAlignment.Center;
                ot.FontSize = TAB_TEXT_SIZE;
                w = MeasureLabelWidth(ot) + TAB_TAP_MARGIN * 2;
                h = ot.FontSize + TAB_TAP_MARGIN * 2;
                // Earlier tabs are placed right to left, each ending one gap to the left of the
                // tab placed before it.
                basePoint = new Rectangle(basePoint.Left - fromPeviousMargin - w, cy - h / 2, w, h);
                AbsoluteLayout.SetLayoutBounds(ot, basePoint);
            }

            // 当該タブの後方に並ぶタブ
            basePoint = lastRect;
            // basePoint is reset to the focused tab so the later tabs start from its right edge.
            for (int i = (int)CardIndex + 1; i < CardItems.Count; i++)
            {
                // その他タブ
                var ot = Tabs[i];
                ot.TextColor = UNFOCUS_COLOR;
                ot.VerticalTextAlignment = TextAlignment.Center;
                ot.HorizontalTextAlignment = TextAlignment.Center;
                ot.FontSize = TAB_TEXT_SIZE;
                w = MeasureLabelWidth(ot) + TAB_TAP_MARGIN * 2;
                h = ot.FontSize + TAB_TAP_MARGIN * 2;
                // Later tabs are placed left to right, each starting one gap after the previous
                // tab's right edge.
                basePoint = new Rectangle(basePoint.Right + fromPeviousMargin, cy - h / 2, w, h);
                AbsoluteLayout.SetLayoutBounds(ot, basePoint);
            }
        }

        internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation aAnim, uint aDuration)
        {
            // Passes the request to the background view, which adds a cross-fade only when the
            // page is active and the environment image has changed.
            var bgv = (BackgroundView as BackgroundViewQXMJ7);
            bgv.AddEnvironmentalBackgroundSwitchAnimation(aOwner, aWatchProvider, aAnim, aDuration);
        }

        internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
        {
            // Completes any pending background swap so the new image stays fully shown.
            var bgv = (BackgroundView as BackgroundViewQXMJ7);
            bgv.OnEnvironmentalBackgroundSwitchAnimationAborted();
        }

        public override void Dispose()
        {
            // 背景の状態を戻す。
            var bgv = BackgroundView as BackgroundViewQXMJ7;
            // The background view is disposed here, together with its wave loop and images, before
            // the base control is disposed.
            if (null != bgv)
            {
                bgv.Dispose();
            }

            base.Dispose();
        }
    }
}
