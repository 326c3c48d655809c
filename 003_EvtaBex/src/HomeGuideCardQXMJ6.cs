/*
 * Builds a guide tab card holding a watch-name label and a button that pushes the guide category
 * page. It also shows an animated connect-button hint with a balloon, added to the owner page's
 * content layout rather than to the card. LayoutContents sets WatchBounds, which ShowBalloon reads
 * to place the hint. Appearing with a page transition sets up the watch view and shows the hint at
 * once. Appearing without one hides the label and button so InitTransitionAnimations can fade them
 * in and OnTransitionAnimationFinished can show the hint. IsBalloonAnimating is just
 * mAnimConnectGuideView != null, and DisposeBalloon removes both hint views and clears both
 * fields.
 */
using System.Collections.Generic;
using AdobeAnalytics;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class HomeGuideCardQXMJ6 : CardItemQXMJ6
    {
        /// <summary>
        /// 時計の名前のテキストの色
        /// </summary>
        static readonly Color WATCH_NAME_TEXT_COLOR = Color.White;

        /// <summary>
        /// 時計の名前のテキストのサイズ
        /// </summary>
        static readonly double WATCH_NAME_TEXT_SIZE = 14d;

        /// <summary>
        /// Durations given to the base card's swipe, page-show and page-hide animation settings in
        /// the constructor.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;

        internal const uint PAGE_SHOW_ANIM_DURATION = 400;

        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        public override CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// Watch Name Label
        /// </summary>
        /// <remarks>
        /// QXMJ6
        /// </remarks>
        private DordarioLabel mWatchNameLabel;

        private HomeGuideUsageButton mShowGuideButton;

        /// <summary>
        /// Page whose Navigation is used to push the guide category page when the button is
        /// clicked.
        /// </summary>
        private readonly GarrezoAppPage Owner;
        /// <summary>
        /// Queried on each access through Watch, so the name, watch mode and city follow the
        /// provider's current watch.
        /// </summary>
        private readonly IWatchProvider mWatchProvider;

        // 再接続ボタンアニメ
        private AnimConnectGuideView mAnimConnectGuideView;

        // 再接続ボタン吹き出し
        private DordarioBalloonView mBalloonView;

        /// <summary>
        /// True while the hint exists, whether or not its animation is currently running.
        /// </summary>
        private bool IsBalloonAnimating => mAnimConnectGuideView != null;

        /// <summary>
        /// 時計情報
        /// </summary>
        private IWatch Watch => mWatchProvider?.GetWatch();

        /// <summary>
        /// 時計画面モード
        /// </summary>
        private WatchView.WatchMode CurrentWatchMode => Watch is ConnectingWatch ? WatchView.WatchMode.CasioMenu_GuideTop_Postconnect : WatchView.WatchMode.CasioMenu_GuideTop_Preconnect;

        public HomeGuideCardQXMJ6(GarrezoAppPage owner, IWatchProvider watchProvider)
        {
            Owner = owner;
            mWatchProvider = watchProvider;
            TabTitle = Resx.AppResources.guide_a;
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // 時計の名前
            mWatchNameLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Nickname",
                Text = "",
                TextColor = WATCH_NAME_TEXT_COLOR,
                FontSize = WATCH_NAME_TEXT_SIZE,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            // Registering the label as a card element lets LayoutContents look it up with
            // FindElement and set its bounds.
            this.Elements.Add(new CardItemElement
            {
                View = this.mWatchNameLabel,
            });

            this.mShowGuideButton = new HomeGuideUsageButton(Resx.AppResources.view_guide)
            {
                AutomationId = "ATButton_Guide"
            };

            // This handler is detached again in DisposeItem.
            this.mShowGuideButton.Clicked += MShowGuideButton_Clicked;
            this.Elements.Add(new CardItemElement
            {
                View = this.mShowGuideButton,
            });
        }

        public override void OnAppearingStarted(bool isPageTransition = false)
        {
            base.OnAppearingStarted(isPageTransition);

            // With a page transition, the watch view switches straight to its final mode and the
            // hint is shown now. Otherwise the hint is removed and the label and button are made
            // transparent, ready for the fade in InitTransitionAnimations.
            if (isPageTransition)
            {
                var cardNavigation = this.CardNavigation;
                var watchView = cardNavigation.WatchView;

                watchView.ChangeCasioMenuMode(CurrentWatchMode);
                // The world-time city comes from a connecting or registered watch. For any other
                // watch, or none, the city is left unchanged.
                if (Watch is ConnectingWatch cw)
                {
                    watchView.AdjustWorldCity(cw.WTCity);
                }
                else if (Watch is RegisteredWatch rw)
                {
                    watchView.AdjustWorldCity(rw.WTCity);
                }

                ShowBalloon();
            }
            else
            {
                DisposeBalloon();

                mWatchNameLabel.Opacity = 0;
                mShowGuideButton.Opacity = 0;
            }

            // ラベルの中身を更新してから表示する
            string watchName = "";
            // A registered or connecting watch shows its nickname. Any other watch shows its
            // converted model name, and no watch gives an empty string.
            if(Watch != null)
            {
                if (Watch is RegisteredWatch reg)
                {
                    watchName = reg.NickName;
                }
                else if (Watch is ConnectingWatch conn)
                {
                    watchName = conn.NickName;
                }
                else
                {
                    watchName = GarrezoAppPage.ConvertModelName(Watch.ModelName);
                }
            }
            mWatchNameLabel.Text = watchName;

            var am = AdobeMobileAnalytics.Instance;
            var infoString = new Dictionary<string, string>();
            // A missing watch is reported with an empty model name.
            infoString.Add("app_watch_model", Watch?.ModelName ?? "");
            am.TrackState(AdobeAnalytics.AdobeTrackState.TimeAdjustmentGuideHome, infoString);
        }

        public override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            // The hint lives in the owner page's layout, so it is removed explicitly when the card
            // disappears.
            DisposeBalloon();
        }

        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            base.LayoutContents(parentWidth, parentHeight);
            // The watch is centered horizontally, with its vertical center at 44% of the parent
            // height; e.g. parentHeight 800 puts that center at 352.
            this.WatchBounds = new Rectangle(
                x: (parentWidth - CardNavigation.WATCH_WIDTH) / 2,
                y: parentHeight * 0.44f - CardNavigation.WATCH_HEIGHT / 2,
                width: CardNavigation.WATCH_WIDTH,
                height: CardNavigation.WATCH_HEIGHT);

            // The name label spans the full width, 72 units below the status bar. Its height is
            // the font size plus 10 (14 + 10 = 24).
            var watchNameLabelRect = new Rectangle(0, DordarioViewConstants.STATUS_BAR_HEIGHT + 72, parentWidth, mWatchNameLabel.FontSize + 10);
            this.FindElement(mWatchNameLabel).Bounds = watchNameLabelRect;


            var isIPhoneX = App.ScreenType == App.AppScreenType.ScreenType16_9;
            double iPhoneXMargin = 40;
            var buttonSize = mShowGuideButton.WidthRequest;
            var height = mShowGuideButton.HeightRequest;
            var xPos = (parentWidth - buttonSize) / 2;
            // Button top = parentHeight - TAB_HEIGHT - margin - OffsetBottom, where the margin is
            // 40 for ScreenType16_9 and 10 otherwise. xPos centers the button using its
            // WidthRequest.
            var yPos = parentHeight
                    - CardNavigationControl.TAB_HEIGHT
                    - (isIPhoneX ? iPhoneXMargin : 10)
                    - mShowGuideButton.OffsetBottom;

            var shopButtonRect = new Rectangle(xPos, yPos, buttonSize, height);
            this.FindElement(mShowGuideButton).Bounds = shopButtonRect;
        }

        protected override void DisposeItem()
        {
            mWatchNameLabel = null;
            // Detaching the handler drops the button's reference to this card before the button is
            // released.
            this.mShowGuideButton.Clicked -= MShowGuideButton_Clicked;
            this.mShowGuideButton = null;
            DisposeBalloon();
            base.DisposeItem();
        }

        private void DisposeBalloon()
        {
            if (mAnimConnectGuideView != null)
            {
                // While the hint is animating, removal and clearing happen inside AbortAnimation's
                // callback. Otherwise they happen at once.
                if (mAnimConnectGuideView.IsAnimating)
                {
                    mAnimConnectGuideView.AbortAnimation(() =>
                    {
                        // ShowBalloon added both views to the owner page's content layout, so they
                        // are removed from there.
                        var parent = CardNavigation.Owner.Content as Layout<View>;
                        parent.Children.Remove(this.mAnimConnectGuideView);
                        parent.Children.Remove(this.mBalloonView);
                        mAnimConnectGuideView = null;
                        mBalloonView = null;
                    });
                }
                else
                {
                    var parent = CardNavigation.Owner.Content as Layout<View>;
                    parent.Children.Remove(this.mAnimConnectGuideView);
                    parent.Children.Remove(this.mBalloonView);
                    mAnimConnectGuideView = null;
                    mBalloonView = null;
                }
            }
        }

        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            base.InitTransitionAnimations(willAppear, aAnimate);

            if (willAppear)
            {
                // An existing hint is made fully visible before the card's elements fade in.
                if (IsBalloonAnimating)
                {
                    mAnimConnectGuideView.Opacity = 1;
                    mBalloonView.Opacity = 1;
                }

                // The mode is read once here, so the fade targets the mode that held when the
                // transition was set up.
                var watchMode = CurrentWatchMode;

                // Label and button opacity follow the animation value p with linear easing.
                AddPageCardAnimation(new CardAnimation(0, 1, 
                    p =>
                    {
                        mWatchNameLabel.Opacity = p;
                        mShowGuideButton.Opacity = p;
                    }, 0, 1, Easing.Linear, null, null, false));
                AddPageCardAnimation(new CardAnimation(0, 1, p => CardNavigation.WatchView.FadeCasioMenuMode(watchMode, p)));
            }
            else
            {
                View[] viewBalloon = { mAnimConnectGuideView, mBalloonView };
                View[] views = { mWatchNameLabel, mShowGuideButton };
                AddPageCardAnimation(new CardAnimation(0, 1,
                    p =>
                    {
                        foreach (var v in views)
                        {
                            // Math.Min means each step can only lower a view's opacity, so a view
                            // already dimmer than p keeps its opacity.
                            v.Opacity = System.Math.Min(p, v.Opacity);
                        }
                        // Checked on every step, so the hint views are faded only while
                        // mAnimConnectGuideView is non-null.
                        if (IsBalloonAnimating)
                        {
                            foreach (var v in viewBalloon)
                            {

                                v.Opacity = System.Math.Min(p, v.Opacity);
                            }
                        }
                    }, 1, 0));
            }
        }

        public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
            base.SetElementVisibilities(isVisible, isPageTransition);

            // Hiding the card's elements also takes the hint off the owner page.
            if (!isVisible)
            {
                DisposeBalloon();
            }
        }

        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            base.OnTransitionAnimationFinished(willAppear);

            if (willAppear)
            {
                // After the appear transition, the hint is shown and the label and button become
                // fully opaque. The watch view then takes the final mode and city, matching the
                // direct path in OnAppearingStarted.
                ShowBalloon();

                mWatchNameLabel.Opacity = 1;
                mShowGuideButton.Opacity = 1;

                var watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(CurrentWatchMode);
                if (Watch is ConnectingWatch cw)
                {
                    watchView.AdjustWorldCity(cw.WTCity);
                }
                else if (Watch is RegisteredWatch rw)
                {
                    watchView.AdjustWorldCity(rw.WTCity);
                }
            }
        }

        /// <summary>
        /// ガイドボタンをクリックした時の処理
        /// </summary>
        /// <param name="sender">イベント送信源</param>
        /// <param name="e">イベントデータ</param>
        private void MShowGuideButton_Clicked(object sender, System.EventArgs e)
        {
            AdobeMobileAnalytics am = AdobeMobileAnalytics.Instance;
            // The analytics action is tracked before the guide category page for the current watch
            // is pushed.
            am.ActionShowGuide();

            // 詳細ガイド表示へ遷移する
            Owner.Navigation.Push(GuideCategoryPage.Create(Watch), 
                AppModel.CreateBackgroundView(true));
        }

        private void ShowBalloon()
        {
            // A call while the hint already exists creates nothing new; it only makes the
            // connect-button view opaque again.
            if (!IsBalloonAnimating)
            {
                bool isConnecting = mWatchProvider.GetWatch() is ConnectingWatch;
                var parent = CardNavigation.Owner.Content as Layout<View>;
                // 横の中心位置
                var parentWidth = (CardNavigation as View).Width;
                // Horizontal positions use the card navigation's width; e.g. width 375 gives
                // center 187.5 and a button left of 12.5.
                var center = parentWidth / 2;

                //Button
                mAnimConnectGuideView = new AnimConnectGuideView();

                double connectButtonLeft = center - 175;
                // Vertical positions come from WatchBounds, so LayoutContents must have run first;
                // e.g. a watch top of 100 puts the button at 295 and the balloon at 410.
                double connectButtonTop = WatchBounds.Top + 195;
                AbsoluteLayout.SetLayoutBounds(mAnimConnectGuideView,
                    new Rectangle(connectButtonLeft, connectButtonTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                // (アニメ再接続ボタン)
                parent.Children.Add(mAnimConnectGuideView);

                //Label
                bool isKana = false;
                var labelTitleText = Resx.AppResources.shortpress;
                var labelMessageText = Resx.AppResources.to_cancel_the_connection_please_press_connect_button;
                // A connecting watch gets the short-press texts. Otherwise the hold texts are
                // used, and isKana becomes true only for the listed languages.
                if (!isConnecting)
                {
                    labelTitleText = Resx.AppResources.hold_35_s;
                    labelMessageText = Resx.AppResources.hold_down_the_connect_button_and_connect_to_the_watch_c;

                    if (GarrezoAppPage.IsEnglish() || GarrezoAppPage.IsSpain() || GarrezoAppPage.IsFrance()
                    || GarrezoAppPage.IsRussian() || GarrezoAppPage.IsItaliano() || GarrezoAppPage.IsPortuguese() || GarrezoAppPage.IsDeutsch())
                    {
                        isKana = true;
                    }
                }

                mBalloonView = new DordarioBalloonView(false)
                {
                    Title = labelTitleText,
                    Message = labelMessageText
                };
                // (再接続ボタン吹き出し)

                double labelTop = WatchBounds.Top + 310;
                // XProportional with x 0.5 centers the balloon horizontally; its top stays
                // absolute.
                AbsoluteLayout.SetLayoutFlags(mBalloonView, AbsoluteLayoutFlags.XProportional);
                AbsoluteLayout.SetLayoutBounds(mBalloonView,
                    new Rectangle(0.5, labelTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                mBalloonView.UpdateLayout(isKana);

                parent.Children.Add(mBalloonView);

                // The animation gets the balloon and a flag that is true when the current watch is
                // not connecting.
                mAnimConnectGuideView.StartAnimation(mBalloonView, !isConnecting);
            }
            else
            {
                if (mAnimConnectGuideView != null)
                {
                    mAnimConnectGuideView.Opacity = 1;
                }
            }
        }
    }
}
