/*
 * Runs the guide card on the home screen: a centered watch-name label, a button that opens the
 * guide and, while the card is shown, an animated hint with a balloon saying which watch button to
 * press. The hint views are added to the owning navigation page's content, not to the card, so
 * DisposeBalloon must remove them on hide, disappear and dispose. The lifecycle overrides share
 * the two hint fields and the current watch. OnAppearingStarted or OnTransitionAnimationFinished
 * shows the hint, and InitTransitionAnimations fades the content in or out. Whether the watch is
 * connecting picks both the watch-face mode and the balloon text.
 */
using System;
using System.Collections.Generic;
using AdobeAnalytics;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    public class HomeGuideCardQXMJ5 : CardItemQXMJ5
    {
        private static readonly Color WATCH_NAME_TEXT_COLOR = Color.White;
        private static readonly double WATCH_NAME_TEXT_SIZE = 14;

        /// <summary>
        /// CasioMenu wipe animation duration
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;

        /// <summary>
        /// Page show/hide animation duration
        /// </summary>
        internal const uint PAGE_SHOW_ANIM_DURATION = 400;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        /// <summary>
        /// Parent GarrezoAppPage
        /// </summary>
        private readonly GarrezoAppPage Owner;

        /// <summary>
        /// Target watch provider
        /// </summary>
        private readonly IWatchProvider mWatchProvider;

        private DordarioLabel mWatchNameLabel;

        // Guide button
        private HomeGuideUsageButton mShowGuideButton;

        /// <summary>
        /// Hint animation view and its balloon. ShowBalloon creates both together and adds them to
        /// CardNavigation.Owner.Content, and DisposeBalloon clears both together. A non-null
        /// mAnimConnectGuideView marks the hint as present.
        /// </summary>
        private AnimConnectGuideView mAnimConnectGuideView;
        private DordarioBalloonView mBalloonView;

        /// <summary>
        /// Never assigned in this class, yet every layout, animation and hint method reads it, so
        /// it must be set before the card appears or is laid out.
        /// </summary>
        public override CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// True whenever the hint view exists, even after its animation ends. When an animation is
        /// aborted, it stays true until the abort callback clears the field.
        /// </summary>
        private bool IsBalloonAnimating
        {
            get
            {
                return mAnimConnectGuideView != null;
            }
        }

        /// <summary>
        /// Fetched from the provider on every read, so repeated reads can see different watches. It
        /// is null when there is no provider or no watch.
        /// </summary>
        private SyraZo.IWatch Watch
        {
            get
            {
                return mWatchProvider?.GetWatch();
            }
        }

        /// <summary>
        /// Any watch that is not connecting gets the pre-connect mode, and so does no watch at all.
        /// </summary>
        private WatchView.WatchMode CurrentWatchMode
        {
            get
            {
                return (Watch is SyraZo.ConnectingWatch) ?
                    /* Do not use same style, to avoid animation error */
                    WatchView.WatchMode.CasioMenu_GuideTop_Postconnect :
                    WatchView.WatchMode.CasioMenu_GuideTop_Preconnect;
            }
        }

        public HomeGuideCardQXMJ5(GarrezoAppPage owner, IWatchProvider watchProvider)
        {
            Owner = owner;
            mWatchProvider = watchProvider;

            TabTitle = AppResources.guide_a;

            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // Card content
            mWatchNameLabel = new DordarioLabel {
                AutomationId = "ATLabel_Nickname",
                Text = "",
                TextColor = WATCH_NAME_TEXT_COLOR,
                FontSize = WATCH_NAME_TEXT_SIZE,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Elements.Add(new CardItemElement() { View = mWatchNameLabel });

            mShowGuideButton = new HomeGuideUsageButton(AppResources.view_guide) {
                AutomationId = "ATButton_Guide"
            };
            // Unsubscribed in DisposeItem.
            mShowGuideButton.Clicked += MShowGuideButton_Clicked;
            Elements.Add(new CardItemElement() { View = mShowGuideButton });
        }

        public override void OnAppearingStarted(bool isPageTransition = false)
        {
            base.OnAppearingStarted(isPageTransition);

            // When the card is reached by page transition, the watch-face mode and world city are
            // applied at once and the hint is shown. Otherwise the hint is removed and the label
            // and button are hidden, so the fade from InitTransitionAnimations brings them back
            // from 0.
            if (isPageTransition)
            {
                // Start page transition from this page
                var watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(CurrentWatchMode);
                #region Same as Casio Menu
                // Only connecting and registered watches carry a world city; for other watch types
                // the watch view's city is left as it is.
                if (Watch is SyraZo.ConnectingWatch)
                {
                    watchView.AdjustWorldCity(((SyraZo.ConnectingWatch)Watch).WTCity);
                }
                else if (Watch is SyraZo.RegisteredWatch)
                {
                    watchView.AdjustWorldCity(((SyraZo.RegisteredWatch)Watch).WTCity);
                }
                #endregion
                ShowBalloon();
            }
            else
            {
                // Return to this page from other page
                DisposeBalloon();
                mWatchNameLabel.Opacity = 0;
                mShowGuideButton.Opacity = 0;
            }

            // A registered or connecting watch shows its nickname, any other watch shows its
            // converted model name, and no watch leaves the label empty.
            var watchName = "";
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
                else
                {
                    watchName = GarrezoAppPage.ConvertModelName(Watch.ModelName);
                }
            }
            mWatchNameLabel.Text = watchName;

            // AnalyticsData
            var analytics = AdobeMobileAnalytics.Instance;
            Dictionary<string, string> optionData = new Dictionary<string, string>();
            // As in the name lookup above, an empty value is used when there is no watch.
            optionData.Add("app_watch_model", Watch?.ModelName ?? "");
            analytics.TrackState(AdobeTrackState.HomeGuide, optionData);
        }

        public override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            DisposeBalloon();
        }

        /// <summary>
        /// Centers the watch horizontally, with its middle at 44% of the card height; for an
        /// 800-high card, its top is 352 minus half the watch height. The name label spans the full
        /// width 72 below the status bar, and its height is the font size plus 10 (24).
        /// </summary>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            base.LayoutContents(parentWidth, parentHeight);

            // Update WatchBounds
            WatchBounds = new Rectangle(
                (parentWidth - CardNavigation.WATCH_WIDTH) / 2,
                parentHeight * 0.44f - CardNavigation.WATCH_HEIGHT / 2,
                CardNavigation.WATCH_WIDTH,
                CardNavigation.WATCH_HEIGHT
            );

            // Layout contents
            // WatchName label
            double wnY = 72 + DordarioViewConstants.STATUS_BAR_HEIGHT;
            FindElement(mWatchNameLabel).Bounds = new Rectangle(
                0,wnY, parentWidth, mWatchNameLabel.FontSize + 10
            );

            // Check whether it is applied 16:9 aspect ratio
            bool isAppRatio16To9 = App.ScreenType == App.AppScreenType.ScreenType16_9;

            // Guid button
            double ugBtnW = mShowGuideButton.WidthRequest;
            double ugBtnH = mShowGuideButton.HeightRequest;
            double bgBtnX = (parentWidth - ugBtnW) / 2;
            // The button's top is the card height, less the tab bar, less a gap (40 on 16:9
            // screens, 10 otherwise), less the button's own bottom offset.
            double bgBtnY = parentHeight - CardNavigationControl.TAB_HEIGHT - (isAppRatio16To9 ? 40.0 : 10.0) - mShowGuideButton.OffsetBottom;
            FindElement(mShowGuideButton).Bounds = new Rectangle(bgBtnX, bgBtnY, ugBtnW, ugBtnH);

        }

        /// <summary>
        /// Detaches the click handler before releasing the button, then removes the hint, then runs
        /// the base disposal.
        /// </summary>
        protected override void DisposeItem()
        {
            mWatchNameLabel = null;
            mShowGuideButton.Clicked -= MShowGuideButton_Clicked;
            mShowGuideButton = null;
            DisposeBalloon();
            base.DisposeItem();
        }

        /// <summary>
        /// If the hint exists and its animation is running, removal waits for AbortAnimation's
        /// callback, so both fields stay set until that runs. Otherwise both views are removed from
        /// the page content and cleared at once. With no hint, nothing happens.
        /// </summary>
        private void DisposeBalloon()
        {
            if (mAnimConnectGuideView != null)
            {
                if (mAnimConnectGuideView.IsAnimating)
                {
                    mAnimConnectGuideView.AbortAnimation(() => {
                        var base_content = CardNavigation.Owner.Content as Layout<View>;
                        base_content.Children.Remove(mAnimConnectGuideView);
                        base_content.Children.Remove(mBalloonView);
                        base_content = null;
                        mAnimConnectGuideView = null;
                        mBalloonView = null;
                    });
                }
                else
                {
                    var base_content = CardNavigation.Owner.Content as Layout<View>;
                    base_content.Children.Remove(mAnimConnectGuideView);
                    base_content.Children.Remove(mBalloonView);
                    base_content = null;
                    mAnimConnectGuideView = null;
                    mBalloonView = null;
                }
            }
        }

        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            base.InitTransitionAnimations(willAppear, aAnimate);

            // On appear, an existing hint is made fully visible and the label and button fade in
            // linearly from 0 to 1. The watch face wipes to the mode read once at setup, and the
            // last callback switches to that same mode outright. So the face ends in the mode the
            // wipe used, even if the watch changed state during the wipe.
            if (willAppear)
            {
                if (IsBalloonAnimating)
                {
                    mAnimConnectGuideView.Opacity = 1;
                    mBalloonView.Opacity = 1;
                }

                // For CasioMenu wipe
                var origWatchMode = CurrentWatchMode;
                // Contents will be visible
                AddPageCardAnimation(new CardAnimation(0, 1, o => {
                    // Set in order not to be overlapped with CasioMenu wipe
                    mWatchNameLabel.Opacity = o;
                    mShowGuideButton.Opacity = o;
                }, 0, 1, Easing.Linear));

                AddPageCardAnimation(new CardAnimation(0, 1, p => {
                    // Wipe animation
                    CardNavigation.WatchView.FadeCasioMenuMode(origWatchMode, p);
                }, 0, 1, null, null, () => {
                    // Set Working context here
                    // Clipping settings should not be changed in wipe animations.
                    CardNavigation.WatchView.ChangeCasioMenuMode(origWatchMode);
                }));
            }
            else
            {
                // Contents will be invisible
                var viewBalloon = new View[] {
                    mAnimConnectGuideView,
                    mBalloonView
                };
                // On disappear, each frame lowers opacity to the animation value but never raises
                // it: a view at 0.3 stays 0.3 while the value is 0.8. The hint views are captured
                // when the animation is set up and are touched only while a hint exists.
                var views = new View[] {
                    mWatchNameLabel,
                    mShowGuideButton
                };
                AddPageCardAnimation(new CardAnimation(0, 1, o => {
                    foreach (View view in views) view.Opacity = Math.Min(o, view.Opacity);
                    if (IsBalloonAnimating)
                    {
                        foreach (View view in viewBalloon) view.Opacity = Math.Min(o, view.Opacity);
                    }
                },1,0));
            }
        }

        public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
            base.SetElementVisibilities(isVisible, isPageTransition);

            // Becoming visible again does not recreate the hint here; OnAppearingStarted or
            // OnTransitionAnimationFinished does that.
            if (!isVisible)
            {
                // NOTE:
                // In order to avoid dragging balloon,
                // balloon visibility must be controlled at here.
                DisposeBalloon();
            } 
        }

        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            base.OnTransitionAnimationFinished(willAppear);

            // After the base class finishes, the hint is shown if none exists. The label and
            // button are then set to full opacity whatever value the fade left them at, and the
            // watch-face mode and world city are applied again as in OnAppearingStarted.
            if (willAppear)
            {
                ShowBalloon(); //キャンセルされる可能性があるので、共通処理終了後でアニメーション開始。

                mWatchNameLabel.Opacity = 1;
                mShowGuideButton.Opacity = 1;
                CardNavigation.WatchView.ChangeCasioMenuMode(CurrentWatchMode);
                #region Same as Casio Menu
                if (Watch is SyraZo.ConnectingWatch)
                {
                    CardNavigation.WatchView.AdjustWorldCity(((SyraZo.ConnectingWatch)Watch).WTCity);
                }
                else if (Watch is SyraZo.RegisteredWatch)
                {
                    CardNavigation.WatchView.AdjustWorldCity(((SyraZo.RegisteredWatch)Watch).WTCity);
                }
                #endregion
            }
        }

        /// <summary>
        /// Logs the guide action, then pushes the guide category page for the current watch, which
        /// may be null, over a new background view.
        /// </summary>
        private void MShowGuideButton_Clicked(object sender, EventArgs e)
        {
            // AnalyticsData
            var analytics = AdobeMobileAnalytics.Instance;
            analytics.ActionShowGuide();
            Owner.Navigation.Push(GuideCategoryPage.Create(Watch), AppModel.CreateBackgroundView(true), true);
        }



        /// <summary>
        /// Builds the hint only if none exists. A connecting watch gets press-to-cancel text; any
        /// other watch, or none, gets hold-to-connect text. Both views are placed relative to
        /// WatchBounds, so LayoutContents must have run first.
        /// </summary>
        private void ShowBalloon()
        {
            if (!IsBalloonAnimating)
            {
                bool isGuideTouch = (mWatchProvider.GetWatch() is SyraZo.ConnectingWatch);
                var base_content = CardNavigation.Owner.Content as Layout<View>;
                var cardWidth = CardNavigation.Width;

                // アニメーション表示部表示
                mAnimConnectGuideView = new AnimConnectGuideView();
                // manalの文字盤部の時刻表示調整アイコン中に座標合わせたい
                // アニメーション表示部表示位置がXamarin.iOSと同じ位置になるように、表示領域の左上を原点に、350x350のバウンズを指定。
                double AnimConnectGuideViewWindowX = cardWidth / 2 - 350.0 / 2;
                // The animation view sits in a 350-wide box centered on the card: on a 375-wide
                // card, x is 187.5 - 175 = 12.5. Its top is 195 below the watch's top.
                double AnimConnectGuideViewWindowY = WatchBounds.Top + 195;
                AbsoluteLayout.SetLayoutBounds(mAnimConnectGuideView, new Rectangle(AnimConnectGuideViewWindowX, AnimConnectGuideViewWindowY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                base_content.Children.Add(mAnimConnectGuideView);

                bool isShowLeft = false;
                string title;
                string message;
                if (isGuideTouch)
                {
                    title = AppResources.shortpress;
                    message = AppResources.to_cancel_the_connection_please_press_connect_button;
                }
                else
                {
                    title = AppResources.hold_35_s;
                    message = AppResources.hold_down_the_connect_button_and_connect_to_the_watch_c;

                    // アニメーション表示部の大きさが違うので、英語の場合のみ幅を大きくする。
                    if (GarrezoAppPage.IsEnglish() || GarrezoAppPage.IsSpain() || GarrezoAppPage.IsFrance() || GarrezoAppPage.IsRussian() || GarrezoAppPage.IsItaliano() || GarrezoAppPage.IsPortuguese() || GarrezoAppPage.IsDeutsch())
                    {
                        // For English, Spanish, French, Russian, Italian, Portuguese and German,
                        // the balloon is laid out with isShowLeft. The connecting-watch text never
                        // uses it.
                        isShowLeft = true;
                    }
                }

                // 同じく表示領域の左上を原点に、そこからマージン分座標を増減させる
                mBalloonView = new DordarioBalloonView(false) { Title = title, Message = message };
                double BalloonWindowY = WatchBounds.Top + 310;
                // XProportional with 0.5 centers the balloon horizontally, while y stays absolute
                // at 310 below the watch top, which is 115 below the animation view's top.
                // UpdateLayout runs before the balloon is added to the page.
                AbsoluteLayout.SetLayoutFlags(mBalloonView, AbsoluteLayoutFlags.XProportional);
                AbsoluteLayout.SetLayoutBounds(mBalloonView, new Rectangle(0.5, BalloonWindowY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                mBalloonView.UpdateLayout(isShowLeft);
                base_content.Children.Add(mBalloonView);

                // The animation is given the balloon and a flag saying whether the watch is not
                // connecting.
                mAnimConnectGuideView.StartAnimation(mBalloonView, !isGuideTouch, 0, 100);
            }
            else
            {
                // NOTE:
                // When balloon visibility is controlled by animation from other source,
                // then changing flowing transitions, the cancellation cannot be detect.
                // Balloon animation should be cleared here.
                if (mAnimConnectGuideView != null)
                {
                    // Only the animation view's opacity is restored here; the balloon keeps
                    // whatever opacity it had.
                    mAnimConnectGuideView.Opacity = 1;
                }
            }
        }
    }
}
