/*
 * Shows a Bluetooth guidance screen for one watch model, with a watch drawing, the model name, a
 * guide button, a connect animation and a balloon hint, and offers to connect any unregistered
 * watch it discovers. Subclasses supply the model, the balloon text and fonts through virtual
 * properties, and Create picks the subclass for a model. OnAppearingStarted builds the content and
 * the clock updater. OnAppearingFinished depends on those, then adds the animation, subscribes to
 * BLEManager events and starts the clock. OnDisappearingStarted stops and unsubscribes, and
 * OnDisappearingFinished disposes the updater and drops the content, so every appearance rebuilds
 * it.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using System.Collections.Generic;
using AdobeAnalytics;
using static DORDARIO_UI_Kit.DordarioLabel;

namespace EvtaBex
{
    /// <summary>
    /// Base for per-model guidance pages. The base reads WatchModel, WatchMode, GuideTitle and
    /// GuideMessage when it builds the layout and the balloon, so a page that keeps the defaults
    /// shows an Unknown model and empty balloon text.
    /// </summary>
    abstract class BtOnGuidancePage : GarrezoAppPage, IWatchProvider
    {
        internal enum ShowType
        {
            ModalSlideUp, Push
        }

        /// <summary>
        /// Shared singleton. This page's handlers are added in OnAppearingFinished and removed in
        /// OnDisappearingStarted, so events reach the page only while it is fully shown.
        /// </summary>
        protected readonly BLEManager mBLEManager = BLEManager.Instance;
        /// <summary>
        /// Snapshot of the connection state, taken at the start of each appearance and overwritten
        /// by OnConnectionStateUpdated.
        /// </summary>
        private ConnectionState mConnectionState;
        protected AbsoluteLayout RootLayout { get; set; }
        protected AnimConnectGuideView AnimConnectGuideView { get; set; }

        private const double WATCH_WIDTH = 270F;
        private const double WATCH_HEIGHT = 420F;
        /// <summary>
        /// Puts the watch centre at 44% of the content height. With a height of 600: 600 * 0.44 =
        /// 264, minus 420 / 2 = 54, times a ratio of 1 gives a top of 54. This instance initializer
        /// reads App.Model when the page is constructed, so the contents area must already be sized
        /// then.
        /// </summary>
        readonly double WATCH_TOP = (App.Model.Navigation.ContentsArea.Height * 0.44 - WATCH_HEIGHT / 2) * mSizeRatio;

        private const double mSizeRatio = 1F;

        protected WatchView mWatchView;
        protected DordarioLabel mWatchNameLabel;
        private DordarioLabel mGuideLabel;
        private DordarioImage mIndicator;
        protected DordarioCompoundControl mGuideButton;
        protected ShowType mShowType;

        protected IWatch mWatch;

        public DordarioClockUpdater ClockUpdater { get; private set; }

        /// <summary>
        /// The default unless a subclass overrides it. It feeds WatchView.Create, the model name
        /// label and GuideCategoryPage.Create.
        /// </summary>
        protected virtual WatchConstants.WatchModel WatchModel
        {
            get { return WatchConstants.WatchModel.Unknown; }
        }

        protected virtual WatchView.WatchMode WatchMode
        {
            get { return WatchView.WatchMode.BtOnGuidance; }        }

        protected virtual string GuideTitle
        {
            get { return string.Empty; }
        }

        protected virtual DordarioLabelFontFamily GuideTitleNonJapaneseFontFamily
        {
            get { return default(DordarioLabelFontFamily); }
        }

        protected virtual string GuideMessage
        {
            get { return string.Empty; }
        }

        protected virtual DordarioLabelFontFamily GuideMessageNonJapaneseFontFamily
        {
            get { return default(DordarioLabelFontFamily); }
        }

        private IWatch mDetectWatch;
        private DetectWatchPopup mDetectWatchPopup;

        /// <summary>
        /// ModalSlideUp hides the settings entry. Push enables it and clears the bar separator. The
        /// left-button handler is attached only here and is removed on the first back press, so
        /// after any back press the left button no longer pops the page.
        /// </summary>
        protected BtOnGuidancePage(ShowType show_type, IWatch watch = null) : base()
        {
            var theme = App.Model.AppTheme();

            mShowType = show_type;
            mWatch = watch;
            ExpandContentToNavigationBar = true;
            switch (mShowType)
            {
                case ShowType.ModalSlideUp:
                    SettingsNavigationEnabled = false;
                    break;
                case ShowType.Push:
                    SettingsNavigationEnabled = true;
                    NavigationBar.SeparatorColor = Color.Transparent;
                    break;
            }

            NavigationBar.LeftButtonTapped += NavigationBar_LeftButtonTapped;
        }


        /// <summary>
        /// Maps a model to its page subclass. Any model not listed, Unknown included, falls back to
        /// the QXMJ3 page.
        /// </summary>
        public static BtOnGuidancePage Create(WatchConstants.WatchModel aWatchModel, ShowType aShowType, IWatch aWatch = null)
        {
            switch (aWatchModel)
            {
                case WatchConstants.WatchModel.QXMJ3:
                    return new BtOnGuidancePageQXMJ3(aShowType, aWatch);

                case WatchConstants.WatchModel.QXMJ5:
                    return new BtOnGuidancePageQXMJ5(aShowType, aWatch);

                case WatchConstants.WatchModel.QXMJ6:
                    return new BtOnGuidancePageQXMJ6(aShowType, aWatch);

                case WatchConstants.WatchModel.QXMJ7:
                    return new BtOnGuidancePageQXMJ7(aShowType, aWatch);

                case WatchConstants.WatchModel.QXMJ8:
                    return new BtOnGuidancePageQXMJ8(aShowType, aWatch);

                default:
                    return new BtOnGuidancePageQXMJ3(aShowType, aWatch);
            }
        }

        private void NavigationBar_LeftButtonTapped(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }

        /// <summary>
        /// Pops in the same style the page was shown with: a slide-down animation for modal and a
        /// plain pop for push. Returning true marks the back press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            NavigationBar.LeftButtonTapped -= NavigationBar_LeftButtonTapped;
            switch (mShowType)
            {
                case ShowType.ModalSlideUp:
                    Navigation.Pop(true, PageSlideDownAnimation);
                    break;
                case ShowType.Push:
                    Navigation.Pop(true);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Runs on every OnAppearingStarted and sets mWatchView, mWatchNameLabel, mGuideButton and
        /// RootLayout. OnAppearingFinished and the teardown methods later use these fields.
        /// </summary>
        protected virtual Layout InitContentLayout()
        {
            var theme = App.Model.AppTheme();
            var contents_width = App.Model.Navigation.ContentsArea.Width;
            var view_width = WATCH_WIDTH;
            var view_height = WATCH_HEIGHT;
            double space = 3;
            // Top margin of the name label. If the status bar height were 20, this gives 72 - 20 -
            // 1.5 = 50.5.
            double marginTop = 72 - DordarioViewConstants.STATUS_BAR_HEIGHT - space / 2;

            // Init root layout.
            RootLayout = new AbsoluteLayout();
            RootLayout.WidthRequest = App.Model.Navigation.ContentsArea.Width;
            RootLayout.HeightRequest = App.Model.Navigation.ContentsArea.Height;

            // Init watch view.
            mWatchView = WatchView.Create(WatchModel, WatchMode);
            // Centres the watch horizontally. With a content width of 360: (360 - 270) / 2 = 45.
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle((contents_width - view_width) / 2, WATCH_TOP, view_width, view_height));
            RootLayout.Children.Add(mWatchView);

            // Init watch model name label.
            mWatchNameLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_ModelName",
                Margin = new Thickness(0, marginTop, 0, 0),
                Text = WatchUtils.GetShortModelName(WatchModel),
                TextColor = Color.White,
                FontSize = 14,
                LineSpacingExtra = space
            };

            AbsoluteLayout.SetLayoutFlags(mWatchNameLabel, AbsoluteLayoutFlags.PositionProportional);
            // PositionProportional with x 0.5 centres the label horizontally and y 0 pins it to
            // the top. The label's Margin supplies the vertical offset.
            AbsoluteLayout.SetLayoutBounds(mWatchNameLabel, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            RootLayout.Children.Add(mWatchNameLabel);

            //New Guide Button
            mGuideButton = new DordarioCompoundControl()
            {
                AutomationId = "ATCompoundControl_Guide",
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(5, 5),
            };

            mGuideButton.Clicked += GuideButton_Clicked;          

            mGuideLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Guide",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = EvtaBex.Resx.AppResources.view_guide,
                DesignFont = DordarioLabel.ROBOTO_REGULAR,
                FontSize = 13,
                TextColor = Color.White,
            };

            mGuideButton.Children.Add(mGuideLabel);

            mIndicator = new DordarioImage()
            {
                Source = "cmn_cell_disclosure_indicator",
            };
            mGuideButton.Children.Add(mIndicator);

            double guidYpos;
            // The guide button sits above the tab bar. It is offset by 40 plus 13 on 16:9 screens
            // and by 10 plus 13 on others. With a height of 600 and a tab height of 50, y is 497
            // on 16:9 and 527 otherwise.
            if (App.ScreenType == App.AppScreenType.ScreenType16_9)
            {
                var black_offset_ypos = 40;
                var text_offset_ypos = 13;
                guidYpos = App.Model.Navigation.ContentsArea.Height - CardNavigationControl.TAB_HEIGHT - black_offset_ypos - text_offset_ypos;
            }
            else
            {
                var black_offset_ypos = 10;
                var text_offset_ypos = 13;
                guidYpos = App.Model.Navigation.ContentsArea.Height - CardNavigationControl.TAB_HEIGHT - black_offset_ypos - text_offset_ypos;
            }     

            // The button width is the measured text plus 5 left padding, a 10 gap, the 10-wide
            // indicator and 5 right padding. For text 80 wide that is 110. The indicator x is
            // w_text + 10, which places it right after the gap.
            double w_text = DependencyService.Get<IDependencyUtils>().GetMeasureText(mGuideLabel);
            double w = 5 + w_text + 10 + 10 + 5;
            AbsoluteLayout.SetLayoutFlags(mGuideLabel, AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(mGuideLabel, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(mIndicator, AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(mIndicator, new Rectangle(w_text + 10, 0.5, 10, 15));
            AbsoluteLayout.SetLayoutFlags(mGuideButton, AbsoluteLayoutFlags.None);
            // The button is centred with absolute bounds. Width 360 and w 110 give x = 125, with a
            // fixed height of 25.
            AbsoluteLayout.SetLayoutBounds(mGuideButton, new Rectangle((App.Model.Navigation.ContentsArea.Width - w)/2, guidYpos, w, 25));
            RootLayout.Children.Add(mGuideButton);


            return RootLayout;
        }

        /// <summary>
        /// Stops and drops the animation before pushing the guide pages. AnimConnectGuideView is
        /// set to null here, so the abort in OnDisappearingStarted is skipped.
        /// </summary>
        protected virtual void GuideButton_Clicked(object aSender, EventArgs aArg)
        {
            if (AnimConnectGuideView != null)
            {
                AnimConnectGuideView.AbortAnimation();
                AnimConnectGuideView = null;
            }

            //Adobe
            var analytics = AdobeMobileAnalytics.Instance;
            analytics.ActionShowGuide();

            Navigation.Push(GuideCategoryPage.Create(WatchModel, GuideCategoryPage.ShowType.ModalSlideUp), AppModel.CreateBackgroundView(true), true, SlideUpAnimation);
        }

        /// <summary>
        /// Captures the connection state, builds the content and creates a clock updater. The
        /// updater is registered with the watch view and drawn once. Ticking waits for
        /// OnAppearingFinished.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            mConnectionState = mBLEManager.ConnectionState;

            NavigationBar.BackgroundColor = Color.Transparent;

            Content = InitContentLayout();

            var htProvider = new HTProvider();
            var wtProvider = new WTProvider();
            ClockUpdater = new DordarioClockUpdater(htProvider, wtProvider);
            ClockUpdater.RegisterWatch(mWatchView);
            ClockUpdater.UpdateClocks();
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            //Adobe
            var analytics = AdobeMobileAnalytics.Instance;
            var datas = new Dictionary<string, string>();
            // The model name label text is sent as the watch model value.
            datas.Add("App_watch_model", mWatchNameLabel.Text);
            analytics.TrackState(AdobeTrackState.GuideTop, datas);

            var contents_width = App.Model.Navigation.ContentsArea.Width;
            // Recomputes the top from the view's own BODY_HEIGHT rather than WATCH_HEIGHT. The
            // animation then sits 195 below that top and the balloon 310 below it.
            double wath_top = (App.Model.Navigation.ContentsArea.Height * 0.44 - mWatchView.BODY_HEIGHT / 2) * mSizeRatio;

            AnimConnectGuideView = new AnimConnectGuideView();
            // Puts the animation's left edge 175 left of centre. Width 360 gives 5.
            var animview_xpos = contents_width / 2 - 175;
            var animview_ypos = wath_top + 195;
            AbsoluteLayout.SetLayoutFlags(AnimConnectGuideView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(AnimConnectGuideView, new Rectangle(animview_xpos, animview_ypos, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            RootLayout.Children.Add(AnimConnectGuideView);

            var ballon = new DordarioBalloonView(aRightTail: false)
            {
                AutomationId = "ATBalloonView_Guide",
                Title = GuideTitle,
                Message = GuideMessage,
            };
            bool vertical_move = false;
            // For these languages the balloon is laid out with vertical_move set to true. All
            // other languages get false.
            if (IsEnglish() || IsSpain() || IsFrance() || IsRussian() || IsItaliano() || IsPortuguese() || IsDeutsch())
            {
                vertical_move = true;
            }
            ballon.UpdateLayout(vertical_move);
            double ballon_ypos = wath_top + 310;
            AbsoluteLayout.SetLayoutFlags(ballon, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(ballon, new Rectangle(0.5, ballon_ypos, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            RootLayout.Children.Add(ballon);

            // The animation is started together with the balloon that was just added.
            AnimConnectGuideView.StartAnimation(ballon, true);

            mBLEManager.OnBLEManagerStateUpdated += OnBLEManagerStateUpdated;
            mBLEManager.OnWatchDiscovered += OnWatchDiscovered;

            // Only pushed pages ask BLEManager to reconnect and scan, which is the request that
            // leads to discovery events. The modal variant requests nothing here.
            switch (mShowType)
            {
                case ShowType.ModalSlideUp:
                    // no process here
                    break;
                case ShowType.Push:
                    mBLEManager.RequestReconnectRegisteredWatchesAndScanWatches();
                    break;
            }

            // The reboot popup check runs once here and again on every BLE state update.
            App.Model.ShowBluetoothRebootPopupIfNeed();
            ClockUpdater.Start();
            CheckLocationPermission();
        }

        /// <summary>
        /// Reverses OnAppearingFinished: abort the animation, stop the clock and detach the BLE
        /// handlers. Pushed pages then ask only for reconnection of registered watches, with no
        /// scan.
        /// </summary>
        protected override void OnDisappearingStarted()
        {
            if (AnimConnectGuideView != null)
            {
                AnimConnectGuideView.AbortAnimation();
                AnimConnectGuideView = null;
            }
            ClockUpdater.Stop();
            mBLEManager.OnBLEManagerStateUpdated -= OnBLEManagerStateUpdated;
            mBLEManager.OnWatchDiscovered -= OnWatchDiscovered;

            switch (mShowType)
            {
                case ShowType.ModalSlideUp:
                    // no process here
                    break;
                case ShowType.Push:
                    mBLEManager.RequestReconnectRegisteredWatches();
                    break;
            }

            base.OnDisappearingStarted();
            HideLocationPermission();
        }

        /// <summary>
        /// Unregisters and disposes the updater and clears Content. OnAppearingStarted must
        /// therefore run again before the page is usable.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            ClockUpdater.UnregisterWatch(mWatchView);
            ClockUpdater.Dispose();
            Content = null;
        }

        protected void OnBLEManagerStateUpdated(object sender, BLEManagerStateUpdateEventArgs e)
        {
            App.Model.ShowBluetoothRebootPopupIfNeed();
        }

        /// <summary>
        /// If the watch in the open popup is still among those discovered, nothing changes.
        /// Otherwise the first unregistered watch opens the popup and the loop stops. An empty list
        /// hides the popup. If every listed watch is registered and none matches the current one,
        /// the popup is left as it is.
        /// </summary>
        protected void OnWatchDiscovered(object sender, WatchDiscoveredEventArgs e)
        {
            Log.Debug("", "BtOnGuidancePage.OnWatchDiscovered| e.Watches.Count={0}", e.Watches.Count);
            if (e.Watches.Count > 0)
            {
                if (mDetectWatch != null)
                {
                    if (e.Watches.Find(w => w.Identifier == mDetectWatch.Identifier) != null)
                    {
                        return;
                    }
                }
                foreach (var watch in e.Watches)
                {
                    RegisteredWatch registerd_watch = mBLEManager.GetRegisteredWatch(watch.Identifier);
                    Log.Debug("", "BtOnGuidancePage.OnWatchDiscovered| watch.Identifier={0}, registerd={1}", watch.Identifier, registerd_watch != null);
                    if (registerd_watch == null)
                    {
                        ShowDetectWatchPopup(watch);
                        break;
                    }
                }
            }
            else
            {
                HideDetectWatchPopup();
            }
        }

        private void OnConnectionStateUpdated(object sender, ConnectionStateUpdateEventArgs e)
        {
            Log.Debug("", "BtOnGuidancePage.OnConnectionStateUpdated| e.ConnectionState={0}", e.ConnectionState);

            switch (mConnectionState)
            {
                case ConnectionState.Connected:
                    switch (e.ConnectionState)
                    {
                        case ConnectionState.Connecting:
                            // no process here
                            break;
                        case ConnectionState.Connected:
                            // no process here
                            break;
                        case ConnectionState.Disconnected:
                            // no process here
                            break;
                    }
                    break;
                case ConnectionState.Disconnected:
                    switch (e.ConnectionState)
                    {
                        case ConnectionState.Connecting:
                            // no process here
                            break;
                        case ConnectionState.Disconnected:
                            // no process here
                            break;
                        case ConnectionState.Connected:
                            // no process here
                            break;
                    }
                    break;
            }
            mConnectionState = e.ConnectionState;
        }

        protected override void OnSettingsNavigationClicked()
        {
            var page = new SettingsPage();
            Navigation.Push(page, true);            
        }

        public override void HideOverlay()
        {
            HideDetectWatchPopup();
        }

        /// <summary>
        /// Closes any earlier popup first, so at most one is open. The watch is stored for the OK
        /// handler and for the early return in OnWatchDiscovered.
        /// </summary>
        public void ShowDetectWatchPopup(IWatch watch)
        {
            HideDetectWatchPopup();
            mDetectWatch = watch;
            mDetectWatchPopup = DetectWatchPopup.Create(watch.WatchModel);
            mDetectWatchPopup.ShowEvent = DetectWatchPopupShowEvent;
            mDetectWatchPopup.HideEvent = DetectWatchPopupHideEvent;
            mDetectWatchPopup.OnOK += DetectWatchPopup_OnOK;
            mDetectWatchPopup.OnCancel += DetectWatchPopup_OnCancel;
            Navigation.ShowOverlay(mDetectWatchPopup);
        }

        /// <summary>
        /// Hides the page content while the popup is shown.
        /// </summary>
        public void DetectWatchPopupShowEvent(object sender, EventArgs e)
        {
            mDetectWatchPopup.OnShowOverlay -= DetectWatchPopupShowEvent;            
            IsVisiblePageContent = false;                     
        }

        /// <summary>
        /// Restores the page content and forgets the popup once it has been hidden.
        /// </summary>
        public void DetectWatchPopupHideEvent(object sender, EventArgs e)
        {
            mDetectWatchPopup.OnHideOverlay -= DetectWatchPopupHideEvent;         
            IsVisiblePageContent = true;
            mDetectWatchPopup = null;
        }

        /// <summary>
        /// Detaches both button handlers so the popup can act only once. App.Model.DetectWatch is
        /// set before the connect request. mDetectWatch is kept, so later discovery events that
        /// still list this watch return early.
        /// </summary>
        private void DetectWatchPopup_OnOK(object sender, EventArgs e)
        {
            mDetectWatchPopup.OnOK -= DetectWatchPopup_OnOK;
            mDetectWatchPopup.OnCancel -= DetectWatchPopup_OnCancel;
            App.Model.DetectWatch = mDetectWatch;
            mBLEManager.ConnectWatch(mDetectWatch.Identifier);

        }

        /// <summary>
        /// Clearing mDetectWatch lets the next discovery event offer the same watch again.
        /// </summary>
        private void DetectWatchPopup_OnCancel(object sender, EventArgs e)
        {
            mDetectWatchPopup.OnOK -= DetectWatchPopup_OnOK;
            mDetectWatchPopup.OnCancel -= DetectWatchPopup_OnCancel;
            mDetectWatch = null;
        }

        /// <summary>
        /// Also works when no popup is open. It then only clears mDetectWatch and shows the
        /// navigation bar and page content.
        /// </summary>
        public void HideDetectWatchPopup()
        {
            mDetectWatch = null;
            if (mDetectWatchPopup != null)
            {
                mDetectWatchPopup.OnOK -= DetectWatchPopup_OnOK;
                mDetectWatchPopup.OnCancel -= DetectWatchPopup_OnCancel;

                Navigation.HideOverlay(mDetectWatchPopup);

                mDetectWatchPopup = null;
            }
            NavigationBar.Content.IsVisible = true;
            IsVisiblePageContent = true;
        }

        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }

        /// <summary>
        /// Prefers the watch currently connecting and falls back to the last connected watch. It
        /// returns null when neither exists.
        /// </summary>
        public IWatch GetWatch()
        {
            IWatch watch = BLEManager.Instance.ConnectingWatch;
            if (watch == null)
            {
                watch = BLEManager.Instance.LastConnectedWatch;
            }
            return watch;
        }

        /// <summary>
        /// Feeds the updater the time of the HT city from CityData.
        /// </summary>
        private sealed class HTProvider : IDordarioTimeProvider
        {
            public DateTime GetTime()
            {
                CityData cityData = CityData.Instance;
                City ht = cityData.HTCity;

                return ht.CityTimeInfo.DateTime;
            }
        }

        /// <summary>
        /// Feeds the updater the time of the city at index 0 of CityData.
        /// </summary>
        private sealed class WTProvider : IDordarioTimeProvider
        {
            public DateTime GetTime()
            {
                CityData cityData = CityData.Instance;
                City wt = cityData.GetCity(0); // WT is first.

                return wt.CityTimeInfo.DateTime;
            }
        }
    }
}
