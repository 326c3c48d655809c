/*
 * Drives the home-tab card that shows the current watch's name and a button opening the QXMJ7
 * time-reception guide. On appearing and after transitions, it switches the shared WatchView to a
 * connected or not-connected menu mode and adjusts its city. It also overlays an animated guide
 * view and a text balloon on the owner page's content layout. Whether those two overlay views
 * exist is the card's shared state: ShowBalloon creates them, and every disappear or dispose path
 * goes through DisposeBalloon to remove them. Transition animations fade the name label and button
 * in, and fade them out without ever raising their opacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace EvtaBex
{
    /// @brief HomeGuideCardQXMJ7
    /// ホームタブの中の使用ガイド(ホームGuideCard) 足元画像にボタンを配置したタイプ
    /// 
    /// <描画ブロック概観>
    /// HomeGuideCardQXMJ7@--+--WatchNameLabel*
    ///                      +--ShowGuideButton*
    /// 
    /// * : 各View
    /// @ : 下記CardItemQXMJ7型のView
    /// </描画ブロック概観>
    public class HomeGuideCardQXMJ7: CardItemQXMJ7
    {
        /// @brief 親ページ
        private readonly GarrezoAppPage Owner;

        /// @brief WatchViewやWatchを提供するインターフェイス
        private readonly IWatchProvider mWatchProvider;

        #region ビュー

        /// @brief 腕時計の名前ラベル
        private DORDARIO_UI_Kit.DordarioLabel mWatchNameLabel;

        /// @brief 使用ガイドボタン
        private HomeGuideUsageButton mShowGuideButton;

        /// @brief 昇り竜アニメ用View
        private AnimConnectGuideView mAnimConnectGuideView;

        /// @brief 昇り竜背後の吹き出しView
        private DordarioBalloonView mBalloonView;

        #endregion

        #region カスタマイズ可能なデザイン定数


        /// @brief 腕時計の名前ラベルの文字色
        private static readonly Color WATCH_NAME_TEXT_COLOR = Color.White;

        /// @brief 腕時計の名前ラベルの文字サイズ(単位: 論理ポイント)
        private static readonly double WATCH_NAME_TEXT_SIZE = 14.0;

        
        /// @brief カードのスワイプ時のアニメ時間 (ms)
        internal const uint SWIPE_ANIM_DURATION = 600;

        /// @brief カードの表示/非表示時アニメ時間 (ms)
        internal const uint PAGE_SHOW_ANIM_DURATION = 400;

        /// @copydoc PAGE_SHOW_ANIM_DURATION
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        #endregion

        #region プロパティ

        /// @copydoc CardItemQXMJ7.CardNavigation
        public override CardNavigationControl CardNavigation
        {
            // Plain auto-property; its WatchView, Owner and Width are used throughout for layout
            // and for the balloon overlay.
            get;
            set;
        }

        /// @brief 吹き出しアニメ中かどうか
        private bool IsBalloonAnimating
        {
            // True from the moment ShowBalloon creates the view until DisposeBalloon clears it,
            // whether or not an animation is actually running.
            get { return mAnimConnectGuideView != null; }
        }

        /// @brief 使用中の腕時計
        private SyraZo.IWatch Watch
        {
            // Asks the provider on every read without caching, so repeated reads within one method
            // can each call GetWatch.
            get
            {
                if (mWatchProvider != null)
                {
                    // May itself return null; callers treat null like a not-connected watch.
                    return mWatchProvider.GetWatch();
                }
                return null;
            }
        }

        /// @brief WatchView でCasio Menuを表示するモード
        private WatchView.WatchMode CurrentWatchMode
        {
            // Only a ConnectingWatch selects the post-connect menu; a RegisteredWatch, any other
            // watch or null selects pre-connect.
            get
            {
                var watch = Watch;
                if (watch is SyraZo.ConnectingWatch)
                {
                    return WatchView.WatchMode.CasioMenu_GuideTop_Postconnect;
                }
                else
                {
                    return WatchView.WatchMode.CasioMenu_GuideTop_Preconnect;
                }
            }
        }

        #endregion

        /// @brief コンストラクタ
        public HomeGuideCardQXMJ7(
            GarrezoAppPage owner, 
            IWatchProvider watchProvider)
        {
            // Owner is only used to push the guide page; the watch provider is queried on every
            // Watch read.
            Owner = owner;
            mWatchProvider = watchProvider;

            // 各種設定
            TabTitle = EvtaBex.Resx.AppResources.guide_a; // 使用ガイド
            // These durations come from the design constants above and are handed to the base
            // card.
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // ウォッチ名
            mWatchNameLabel = new DORDARIO_UI_Kit.DordarioLabel
            {
                AutomationId = "ATLabel_Nickname",
                Text = "",
                TextColor = WATCH_NAME_TEXT_COLOR,
                FontSize = WATCH_NAME_TEXT_SIZE,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // The label starts empty and gets its text in OnAppearingStarted; FindElement later
            // finds its element for layout.
            Elements.Add(new CardItemElement()
            {
                View = mWatchNameLabel
            });

            mShowGuideButton = new HomeGuideUsageButton(EvtaBex.Resx.AppResources.view_guide) { AutomationId = "ATButton_Guide" };
            // Subscribed here and removed in DisposeItem.
            mShowGuideButton.Clicked += MShowGuideButton_Clicked;
            Elements.Add(new CardItemElement()
            {
                View = mShowGuideButton
            });
        }

        #region Overrides
        
        /// @copydoc CardItemQXMJ7.OnAppearingStarted()
        public override void OnAppearingStarted(bool isPageTransition = false)
        {
            base.OnAppearingStarted(isPageTransition);

            // With a page transition, the watch menu and balloon are set up at once. Otherwise any
            // balloon is removed and the name label and button drop to 0 opacity, so the appear
            // animation can fade them in from nothing.
            if (isPageTransition)
            {
                // Wakeupメニューを表示
                WatchView watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(CurrentWatchMode);

                // 都市名の調整
                var watch = Watch;
                // Only connected or registered watches carry a city; for any other watch, the
                // WatchView city is left as it was.
                if (watch is SyraZo.ConnectingWatch)
                {
                    watchView.AdjustWorldCity(((SyraZo.ConnectingWatch)watch).WTCity);
                }
                else if (watch is SyraZo.RegisteredWatch)
                {
                    watchView.AdjustWorldCity(((SyraZo.RegisteredWatch)watch).WTCity);
                }

                ShowBalloon();
            }
            else
            {
                DisposeBalloon();
                mWatchNameLabel.Opacity = 0.0;
                mShowGuideButton.Opacity = 0.0;
            }

            // ウォッチ名
            string watchName = "";
            // A registered watch is checked before a connecting one. Any other watch falls back to
            // its converted model name, and with no watch the label is set to the empty string.
            if (Watch != null)
            {
                if (Watch is SyraZo.RegisteredWatch)
                {
                    watchName = ((SyraZo.RegisteredWatch)Watch).NickName;
                }
                else if (Watch is SyraZo.ConnectingWatch)
                {
                    watchName = ((SyraZo.ConnectingWatch)Watch).NickName;
                }
                else {
                    watchName = GarrezoAppPage.ConvertModelName(Watch.ModelName);
                }
            }
            mWatchNameLabel.Text = watchName;

            #region ADBMobile
            // モデルにあわせてアナリティクス送信処理を追加
            AdobeAnalytics.AdobeMobileAnalytics adbMobile
                = AdobeAnalytics.AdobeMobileAnalytics.Instance;
            // Sends the GuideTop state with the current model on every appearance, whether or not
            // it is a page transition.
            Dictionary<string, string> contextData = new Dictionary<string, string>();
            // With no watch an empty model is sent, as the watch-name block above allows for.
            contextData.Add("app_watch_model", Watch?.ModelName ?? "");
            adbMobile.TrackState(AdobeAnalytics.AdobeTrackState.GuideTop, contextData);
            #endregion
        }

        /// @copydoc CardItemQXMJ7.OnDisappearingFinished()
        public override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Removes the overlay views once the card has fully disappeared, since they live on
            // the owner page rather than in the card's elements.
            DisposeBalloon();
        }

        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            // After the base layout, the watch is centred horizontally with its vertical centre at
            // 44% of the parent height. For example, a parentHeight of 600 puts the centre at 264
            // and the top at 264 minus half of WATCH_HEIGHT. ShowBalloon later positions its
            // overlay views from this top.
            base.LayoutContents(parentWidth, parentHeight);

            //
            // レイアウトパラメータチェック
            //

            // ウォッチ画像の上辺は上から44%程度
            WatchBounds = new Rectangle(
                (parentWidth - CardNavigation.WATCH_WIDTH) / 2,
                parentHeight * 0.44f - CardNavigation.WATCH_HEIGHT / 2,
                CardNavigation.WATCH_WIDTH,
                CardNavigation.WATCH_HEIGHT
            );

            // The name label spans the full width, 72 below the status bar, and is as tall as its
            // font size plus 10 (24 at size 14).
            FindElement(mWatchNameLabel).Bounds = new Rectangle(
                0,
                72 + DORDARIO_UI_Kit.DordarioViewConstants.STATUS_BAR_HEIGHT,
                parentWidth,
                mWatchNameLabel.FontSize + 10
            );

            bool is16_9 = App.ScreenType == App.AppScreenType.ScreenType16_9;
            double buttonWidth = mShowGuideButton.WidthRequest;
            double buttonHeight = mShowGuideButton.HeightRequest;
            double left = (parentWidth - buttonWidth) / 2;
            // The button sits above the tab bar, with a 40 gap on 16:9 screens and 10 otherwise,
            // raised further by the button's OffsetBottom.
            double top = parentHeight - CardNavigationControl.TAB_HEIGHT - (is16_9 ? 40 : 10) - mShowGuideButton.OffsetBottom;
            FindElement(mShowGuideButton).Bounds = new Rectangle(left, top, buttonWidth, buttonHeight);
        }

        /// @copydoc CardItemQXMJ7.DisposeItem()
        protected override void DisposeItem()
        {
            // The click handler is detached before the button reference is dropped; DisposeBalloon
            // only touches the overlay fields and CardNavigation.
            mWatchNameLabel = null;

            mShowGuideButton.Clicked -= MShowGuideButton_Clicked;
            mShowGuideButton = null;

            DisposeBalloon();
            base.DisposeItem();
        }

        /// @brief 吹き出しを破棄
        private void DisposeBalloon()
        {
            // Does nothing when no overlay exists. While the guide view is animating, removal and
            // clearing of both fields are deferred to the abort callback, so IsBalloonAnimating
            // stays true until that callback runs.
            if (mAnimConnectGuideView != null)
            {
                if (mAnimConnectGuideView.IsAnimating)
                {
                    // 吹き出しアニメ中なので、アニメ中断コールバックをセット。
                    // （今回のページ遷移の演出を極力阻害しないように中断させる）
                    mAnimConnectGuideView.AbortAnimation(
                        () =>
                        {
                            // Removes both views from the owner page's content layout, the same
                            // layout ShowBalloon added them to.
                            var owner = CardNavigation.Owner.Content as Layout<View>;
                            owner.Children.Remove(mAnimConnectGuideView);
                            owner.Children.Remove(mBalloonView);
                            mAnimConnectGuideView = null;
                            mBalloonView = null;
                        }
                    );
                }
                else
                {
                    // 吹き出しアニメ中でないので親ページから削除
                    var owner = CardNavigation.Owner.Content as Layout<View>;
                    // Not animating, so the views are removed and the fields cleared right away.
                    owner.Children.Remove(mAnimConnectGuideView);
                    owner.Children.Remove(mBalloonView);
                    mAnimConnectGuideView = null;
                    mBalloonView = null;
                }
            }
        }

        /// @copydoc CardItemQXMJ7.InitTransitionAnimations()
        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            base.InitTransitionAnimations(willAppear, aAnimate);
            // When appearing, the name label and button fade in from 0 to 1 with linear easing,
            // and the WatchView fades into its menu mode. When hiding, every view's opacity is
            // capped by the animation value, including the overlay views only while they exist.
            if (willAppear)
            {
                // 表示
                if (IsBalloonAnimating)
                {
                    // 共通仕様：表示時は「アニメ前相当」の状態にすること
                    // → 吹き出しアニメ中はOpacity=1
                    mAnimConnectGuideView.Opacity = 1.0;
                    // Existing overlay views start fully visible for the appear transition instead
                    // of fading in with the rest.
                    mBalloonView.Opacity = 1.0;
                }
                // The mode is read once here, so every frame of the fade uses the same mode even
                // if the watch state changes during the animation.
                var watchMode = CurrentWatchMode;
                CardAnimation anim = new CardAnimation(
                    0.0,
                    1.0,
                    o =>
                    {
                        // 文言を徐々に表示
                        mWatchNameLabel.Opacity = o;
                        mShowGuideButton.Opacity = o;
                    },
                    0.0,
                    1.0,
                    Easing.Linear
                );
                AddPageCardAnimation(anim);
                CardAnimation anim2 = new CardAnimation(
                    0.0,
                    1.0,
                    p =>
                    {
                        // WatchViewを徐々に表示
                        CardNavigation.WatchView.FadeCasioMenuMode(watchMode, p);
                    },
                    end: 1.0
                );
                // The text fade and the watch fade are registered as two separate page animations.
                AddPageCardAnimation(anim2);

            }
            else
            {
                // 非表示
                Xamarin.Forms.View[] viewBalloon = new Xamarin.Forms.View[] {
                    mAnimConnectGuideView, mBalloonView
                };
                // The overlay views are kept apart in viewBalloon so the callback touches them
                // only while a balloon exists.
                Xamarin.Forms.View[] views = new Xamarin.Forms.View[] {
                    mWatchNameLabel, mShowGuideButton
                };

                // Math.Min only ever lowers opacity: a view already at 0.3 stays at 0.3 when o is
                // 0.8, and follows o once o drops below 0.3.
                CardAnimation anim = new CardAnimation(
                    0.0,
                    1.0,
                    o =>
                    {
                        // (※) アニメ開始時、Opacityが下がっていることが前提
                        foreach (Xamarin.Forms.View v in views)
                        {
                            // 非表示アニメの途中でOpacityを上げないため
                            v.Opacity = Math.Min(o, v.Opacity);
                        }

                        // Checked on each frame, so a balloon removed during the animation is no
                        // longer faded.
                        if (IsBalloonAnimating)
                        {
                            foreach (Xamarin.Forms.View v in viewBalloon)
                            {
                                // 非表示アニメの途中でOpacityを上げないため
                                v.Opacity = Math.Min(o, v.Opacity);
                            }
                        }
                    },
                    1.0,
                    0.0
                );
                AddPageCardAnimation(anim);
            }
        }

        public override void SetElementVisibilities(
            bool isVisible, bool isPageTransition = false)
        {
            base.SetElementVisibilities(isVisible, isPageTransition);

            // Hiding the card's elements also removes the page-level overlay, which
            // SetElementVisibilities would not otherwise reach.
            if (isVisible == false)
            {
                DisposeBalloon();
            }
        }

        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            base.OnTransitionAnimationFinished(willAppear);

            // After an appear transition, this brings the card to its final state: balloon shown,
            // text fully opaque, and the same watch mode and city setup as the page-transition
            // branch of OnAppearingStarted.
            if (willAppear)
            {
                // HomeCARDのIconViewの文言表示(使用ガイド)開始
                ShowBalloon();
                mWatchNameLabel.Opacity = 1.0;
                mShowGuideButton.Opacity = 1.0;

                // WatchView表示開始
                WatchView watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(CurrentWatchMode);
                var watch = Watch;
                if (watch is SyraZo.ConnectingWatch)
                {
                    watchView.AdjustWorldCity(((SyraZo.ConnectingWatch)watch).WTCity);
                }
                else if (watch is SyraZo.RegisteredWatch)
                {
                    watchView.AdjustWorldCity(((SyraZo.RegisteredWatch)watch).WTCity);
                }
            }
        }

        #endregion Overrides

        /// <summary>
        /// Records the guide action for analytics first, then pushes a new guide page with a newly
        /// created background view.
        /// </summary>
        private void MShowGuideButton_Clicked(object sender, EventArgs e)
        {
            #region ADBMobile
            AdobeAnalytics.AdobeMobileAnalytics adbMobile
                = AdobeAnalytics.AdobeMobileAnalytics.Instance;
            adbMobile.ActionShowGuide();
            #endregion

            // 使用ガイド画面を開く
            Owner.Navigation.Push(
                new GuideTimeReceptionPageQXMJ7(),
                AppModel.CreateBackgroundView(true));
        }

        #region 吹き出し

        /// @brief 吹き出しをセットアウトして表示
        private void ShowBalloon()
        {
            // When the overlay already exists, this only restores the guide view's opacity, so
            // repeated calls never stack duplicate views.
            if (!IsBalloonAnimating)
            {
                // Decides which wording the balloon shows and is passed, inverted, to
                // StartAnimation.
                bool isConnected = mWatchProvider.GetWatch() is SyraZo.ConnectingWatch;

                var owner = CardNavigation.Owner.Content as Layout<View>;

                double contentsWidth = CardNavigation.Width;

                // セットアウトGL画像のサイズ=幅200高200
                mAnimConnectGuideView = new AnimConnectGuideView();
                // Horizontal centre minus half the view's width, plus 100. If WidthRequest is 200,
                // as the size note says, its left edge lands exactly on the centre: 187.5 - 100 +
                // 100 = 187.5 for a 375-wide card.
                double x = contentsWidth / 2
                         - mAnimConnectGuideView.WidthRequest / 2
                         + 100;  // Sn410 : 昇り竜画像上下そのまま下に下げるのがデザイナー指示、微調整含む
                // Uses WatchBounds from LayoutContents, so the overlay follows the watch image
                // vertically.
                double y = WatchBounds.Top + 190;
                AbsoluteLayout.SetLayoutBounds(
                    mAnimConnectGuideView,
                    new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                owner.Children.Add(mAnimConnectGuideView);

                #region 吹き出しの文言

                // Stays false for the connected wording; it becomes true only for the
                // not-connected wording in the listed languages, and is passed to UpdateLayout.
                bool isTitle = false;
                string title;
                string message;
                if (isConnected)
                {
                    title = EvtaBex.Resx.AppResources.shortpress;
                    message = EvtaBex.Resx.AppResources.to_cancel_the_connection_please_press_connect_button;
                }
                else
                {
                    title = EvtaBex.Resx.AppResources.hold_25_s;
                    message = EvtaBex.Resx.AppResources.to_connect_the_watch_press_and_hold_c2;

                    // 上限を超えているなら2行表示に折り返す
                    if (GarrezoAppPage.IsEnglish()
                            || GarrezoAppPage.IsSpain()
                            || GarrezoAppPage.IsFrance()
                            || GarrezoAppPage.IsRussian()
                            || GarrezoAppPage.IsItaliano()
                            || GarrezoAppPage.IsPortuguese()
                            || GarrezoAppPage.IsDeutsch()
                            )
                    {
                        isTitle = true;
                    }
                }

                #endregion 吹き出しの文言

                mBalloonView = new DordarioBalloonView(true)
                {
                    Title = title,
                    Message = message,
                };
                // The balloon top is 120 below the guide view's top. Proportional x 0.5 centres it
                // horizontally while the y stays absolute.
                double balloonTop = WatchBounds.Top + 310;
                AbsoluteLayout.SetLayoutFlags(mBalloonView, AbsoluteLayoutFlags.XProportional);
                AbsoluteLayout.SetLayoutBounds(
                    mBalloonView,
                    new Rectangle(0.5, balloonTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                // 吹き出し伸縮
                mBalloonView.UpdateLayout(isTitle);
                owner.Children.Add(mBalloonView);

                // Starts the animation with the balloon to drive; !isConnected is true for the
                // hold-to-connect wording.
                mAnimConnectGuideView.StartAnimation(mBalloonView, !isConnected);
            }
            else
            {
                if (mAnimConnectGuideView != null)
                {
                    // Only the guide view's opacity is restored here; the balloon's opacity is set
                    // back to 1 in InitTransitionAnimations.
                    mAnimConnectGuideView.Opacity = 1.0;
                }
            }
        }

        #endregion
    }
}
