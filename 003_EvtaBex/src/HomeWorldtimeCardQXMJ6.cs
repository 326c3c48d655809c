using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using SyraZo;
using DORDARIO_UI_Kit;
using AdobeAnalytics;
using SyraZo.Native;

namespace EvtaBex
{
    class HomeWorldtimeCardQXMJ6 : CardItemQXMJ6
    {
        internal const uint SWIPE_ANIM_DURATION = 600;
        internal const uint PAGE_SHOW_ANIM_DURATION = 800;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        public static readonly double SWAP_BUTTON_ICON_WIDTH = 25;
        public static readonly double SWAP_BUTTON_ICON_HEIGHT = 20;
        public static readonly double SWAP_BUTTON_SIZE = 44;

        private readonly IWatchProvider mWatchProvider;
        readonly SyraZo.LocationManager mLocationManager = SyraZo.LocationManager.Instance;

        private List<View> mFadedOutViews = new List<View>();
        private List<View> mFadedInViews = new List<View>();
        private List<View> mTranslatedViews = new List<View>();

        private bool mIsChina;

        private HomeWorldtimeCityInfoViewQXMJ6 mWtInfoView;
        private HomeWorldtimeCityInfoViewQXMJ6 mHtInfoView;
        private DordarioImageButton mSwapButton;
        private DordarioButton mSendButton;
        private DordarioButton mCancelButton;
        private DordarioLabel mMessageLabel;
        private BoxView mMaskView;
        private LoadingOverlay mOverlay;

        // info lines
        private DordarioImage mInfoLine;
        private BoxView mHorizInfoLine;
        private DordarioImage mHorizInfoPoint;
        private BoxView mVertInfoLine;

        private DordarioImage mMapBg;

        // Worldtime Button
        private DordarioButton mWorldtimeButton;

        // Cancel View
        private Image mCancelView;

        internal IWatch Watch
        {
            get
            {
                if (mWatchProvider != null)
                {
                    return mWatchProvider.GetWatch();
                }
                return null;
            }
        }

        private City mWtCityForSwap;
        private City mHtCityForSwap;

        private bool IsInSwapCity { get { return mFadedInViews.Count > 0; } }

        private string mSwapAnimName;
        private string mSwapFinishAnimName;

        private CardNavigationControlQXMJ6 mCardNavigation;

        public override CardNavigationControl CardNavigation
        {
            get
            {
                return mCardNavigation;
            }
            set
            {
                mCardNavigation = value as CardNavigationControlQXMJ6;
                mHtInfoView.CardNavigation = mCardNavigation;
                mWtInfoView.CardNavigation = mCardNavigation;
            }
        }

        public HomeWorldtimeCardQXMJ6(IWatchProvider watchProvider)
        {
            mWatchProvider = watchProvider;

            TabTitle = Resx.AppResources.world_time_big;
            WaveBottomMargin = 0;
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            InitContent();
        }

        private void InitContent()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.InitContent()");

            IDordarioTheme theme = App.Model.AppTheme();

            // mask view
            mMaskView = new BoxView { BackgroundColor = Color.FromRgba(0x00, 0x00, 0x00, 0x4c), InputTransparent = true };
            Elements.Add(new CardItemElement { View = mMaskView });

            // Map
            mMapBg = new DordarioImage() { Source = "cmn_map_bg", InputTransparent = true };
            Elements.Add(new CardItemElement { View = mMapBg });

            // WT info
            mWtInfoView = new HomeWorldtimeCityInfoViewQXMJ6(mCardNavigation, false) { InputTransparent = true };
            Elements.Add(new CardItemElement { View = mWtInfoView });

            // Worldtime Button
            mWorldtimeButton = new DordarioButton()
            {
                AutomationId = "ATImage_Disclosure",
                BackgroundColor = Color.Transparent
            };
            mWorldtimeButton.Clicked += MWorldtimeButton_Clicked;
            Elements.Add(new CardItemElement { View = mWorldtimeButton });

            // HT info
            mHtInfoView = new HomeWorldtimeCityInfoViewQXMJ6(mCardNavigation, true) { InputTransparent = true };
            Elements.Add(new CardItemElement { View = mHtInfoView });

            // info lines
            mInfoLine = new DordarioImage() { Source = "qx_mj5_infoline", InputTransparent = true };
            Elements.Add(new CardItemElement { View = mInfoLine });
            mHorizInfoLine = new BoxView() { BackgroundColor = Color.FromHex("008AD7"), InputTransparent = true };
            Elements.Add(new CardItemElement { View = mHorizInfoLine });
            mHorizInfoPoint = new DordarioImage() { Source = "qx_mj5_infoline_side", InputTransparent = true };
            Elements.Add(new CardItemElement { View = mHorizInfoPoint });
            mVertInfoLine = new BoxView() { BackgroundColor = Color.FromHex("008AD7"), InputTransparent = true };
            Elements.Add(new CardItemElement { View = mVertInfoLine });

            // Send button
            mSendButton = new DordarioButton()
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14.0f,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Source = "cmn_button_icon_send_watch",
                Text = Resx.AppResources.send_setting_to_watch,
            };
            mSendButton.Clicked += MSendButton_Clicked;
            Elements.Add(new CardItemElement { View = mSendButton });

            // Cancel button
            mCancelButton = new DordarioButton()
            {
                AutomationId = "ATButton_Cancel",
                BackgroundColor = Color.Transparent,
                Text = Resx.AppResources.cancel,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                FontSize = CANCEL_BUTTON_TEXT_SIZE,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                HeightRequest = CANCEL_BUTTON_HEIGHT,
                Spacing = 0,
            };
            mCancelButton.Clicked += MCancelButton_Clicked;
            Elements.Add(new CardItemElement { View = mCancelButton });

            mMessageLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Guide",
                Text = Resx.AppResources.the_main_hands_lower_dial_small_hands_are_switched,
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                InputTransparent = true
            };
            Elements.Add(new CardItemElement { View = mMessageLabel });

            // Swap button
            mSwapButton = new DordarioImageButton()
            {
                AutomationId = "ATButton_Swap",
                Source = "cmn_button_exchange_time",
                WidthRequest = SWAP_BUTTON_ICON_WIDTH,
                HeightRequest = SWAP_BUTTON_ICON_HEIGHT,
                Padding = new Thickness((SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_WIDTH) / 2, (SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_HEIGHT) / 2)
            };
            mSwapButton.Clicked += MSwapButton_Clicked;
            Elements.Add(new CardItemElement { View = mSwapButton });

            // Cancel View
            mCancelView = new Image() { Opacity = 0, IsVisible = false };
            Elements.Add(new CardItemElement { View = mCancelView });
        }

        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.LayoutContents({0}, {1})", parentWidth, parentHeight);

            base.LayoutContents(parentWidth, parentHeight);

            // watch
            WatchBounds = new Rectangle((parentWidth - CardNavigation.WATCH_WIDTH) / 2,
                                        parentHeight * 0.33f - CardNavigation.WATCH_HEIGHT / 2,
                                        CardNavigation.WATCH_WIDTH,
                                        CardNavigation.WATCH_HEIGHT);


            // city info
            double userPosY = parentHeight - CardNavigationControl.TAB_HEIGHT - 24 - HomeWorldtimeCityInfoViewQXMJ6.HEIGHT;
            double halfWidth = parentWidth / 2;

            var infoBounds = new Rectangle(0, userPosY, halfWidth, HomeWorldtimeCityInfoViewQXMJ6.HEIGHT);

            FindElement(mWtInfoView).Bounds = infoBounds;
            FindElement(mWorldtimeButton).Bounds = infoBounds;

            // swap button
            var swapButtonBounds = new Rectangle((parentWidth - SWAP_BUTTON_SIZE) / 2,
                                                 userPosY + (HomeWorldtimeCityInfoViewQXMJ6.HEIGHT - SWAP_BUTTON_SIZE) / 2,
                                                 SWAP_BUTTON_SIZE,
                                                 SWAP_BUTTON_SIZE);
            FindElement(mSwapButton).Bounds = swapButtonBounds;

            infoBounds = infoBounds.Offset(new Point(halfWidth, 0));
            FindElement(mHtInfoView).Bounds = infoBounds;
            mHtInfoView.LayoutContents(halfWidth);
            mWtInfoView.LayoutContents(halfWidth);

            // send button
            FindElement(mSendButton).Bounds = new Rectangle(0, parentHeight, parentWidth, 65);

            // cancel button
            double buttonHeight = 39 - (CANCEL_BUTTON_HEIGHT - CANCEL_BUTTON_TEXT_SIZE) / 2 - CANCEL_BUTTON_TEXT_SIZE + DordarioViewConstants.STATUS_BAR_HEIGHT;
            FindElement(mCancelButton).Bounds = new Rectangle(15, buttonHeight, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            double labelHeight = 80 + DordarioViewConstants.STATUS_BAR_HEIGHT;
            if (App.ScreenType == App.AppScreenType.ScreenType4_3) 
            {
                labelHeight -= 30;
            }
            FindElement(mMessageLabel).Bounds = new Rectangle(15, labelHeight, parentWidth - 30, AbsoluteLayout.AutoSize);

            // mask view
            FindElement(mMaskView).Bounds = new Rectangle(0, parentHeight, parentWidth, parentHeight);

            // Cancel View
            FindElement(mCancelView).Bounds = new Rectangle(0, 0, parentWidth, parentHeight);

            // info lines
            Rectangle infoLineBounds = new Rectangle(WatchBounds.Center.X - 5, 
                                                     WatchBounds.Center.Y + 30,
                                                     10,
                                                     105);
            FindElement(mInfoLine).Bounds = infoLineBounds;

            Rectangle infoCityLineBounds = FindElement(mWtInfoView).Bounds;
            // WT
            Rectangle horizInfoPointBounds = new Rectangle(infoCityLineBounds.Center.X + 43 + 5,
                                                           infoCityLineBounds.Y + 0.5,
                                                           9,
                                                           7);
            FindElement(mHorizInfoPoint).Bounds = horizInfoPointBounds;
            Rectangle horizInfoLineBounds = new Rectangle(horizInfoPointBounds.Center.X,
                                                          horizInfoPointBounds.Center.Y - 0.5,
                                                          parentWidth / 2 + 0.5 - horizInfoPointBounds.Center.X,
                                                          1);
            FindElement(mHorizInfoLine).Bounds = horizInfoLineBounds;

            double vertInfoLineLength = infoLineBounds.Bottom - 1;
            Rectangle vertInfoLineBounds = new Rectangle(parentWidth / 2 - 0.5,
                                                         vertInfoLineLength,
                                                         1,
                                                         horizInfoLineBounds.Bottom - vertInfoLineLength);
            FindElement(mVertInfoLine).Bounds = vertInfoLineBounds;

            double mapRatio = (320f / 190f);
            double mapHeight = parentWidth / mapRatio;
            FindElement(mMapBg).Bounds = new Rectangle(0, parentHeight - 20 - mapHeight, parentWidth, mapHeight);
        }

        public override void OnAppearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.OnAppearingStarted({0})", isPageTransition);

            base.OnAppearingStarted(isPageTransition);

            mIsChina = (mLocationManager.GetCountryCode() == CountryCode.CN || mLocationManager.GetCountryCode() == CountryCode.HK);

            RefreshCityInfo();

            if (isPageTransition)
            {
                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);
            }

            mCancelButton.Opacity = 0;
            mMaskView.Opacity = 0;
            mMessageLabel.Opacity = 0;

            mInfoLine.Opacity = 0;
            mHorizInfoLine.Opacity = 0;
            mHorizInfoPoint.Opacity = 0;
            mVertInfoLine.Opacity = 0;

            if (isPageTransition)
            {
                bool conn = Watch is ConnectingWatch;
                SetInfoLineVisible(conn);

                mMapBg.Opacity = mIsChina ? 0 : 1;
            }
            else
            {
                SetInfoLineVisible(false);
                mMapBg.Opacity = 0;
            }
        }

        public override void OnAppearingFinished()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.OnAppearingFinished()");

            base.OnAppearingFinished();

            // fade out views may have been inappropriate opacity.
            mCancelButton.IsVisible = false;
            mMessageLabel.IsVisible = false;
            mMaskView.IsVisible = false;

            var conn = Watch is ConnectingWatch;
            mSwapButton.IsVisible = conn;
        }

        public override void OnDisappearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.OnDisappearingStarted()");

            base.OnDisappearingStarted(isPageTransition);

            if (Watch is ConnectingWatch connectingWatch)
            {
                connectingWatch.OnWriteResponse -= Watch_OnWriteResponse;
            }
            if (mOverlay != null)
            {
                CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                mOverlay = null;
            }

        }

        public override void OnDisappearingFinished()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.OnDisappearingFinished()");

            base.OnDisappearingFinished();

            if (IsInSwapCity)
            {
                RevertViewsAfterSwapAnimation();
            }

        }

        public override bool OnBackButtonPressed()
        {
            bool handled = false;

            if (CardNavigation.CurrentCard == this)
            {

                if (IsInSwapCity)
                {
                    MCancelButton_Clicked(null, null);
                    handled = true;
                }
            }

            if (!handled)
            {
                handled = base.OnBackButtonPressed();
            }

            return handled;
        }

        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.InitTransitionAnimations({0}, {1})", willAppear, aAnimate);

            base.InitTransitionAnimations(willAppear, aAnimate);

            var isConnected = mWatchProvider.GetWatch() is ConnectingWatch;

            if (willAppear)
            {
                if (isConnected)
                {
                    // info lines
                    var c = new CardAnimation(0.5, 1.0f,
                                              (o) =>
            {
                mInfoLine.Opacity = o;
                mVertInfoLine.Opacity = o;
                mHorizInfoLine.Opacity = o;
                mHorizInfoPoint.Opacity = o;
            },
                                              0, 1);
                    AddPageCardAnimation(c);
                }

                // city info
                var d = new CardAnimation(0.0f, 0.5f,
                                          (o) =>
            {
                mWtInfoView.SetOpacity(o, isConnected);
                mHtInfoView.SetOpacity(o, isConnected);
                mSwapButton.Opacity = (isConnected ? 1 : 0) * o;
            },
                                          0, 1);
                AddPageCardAnimation(d);

                if (mIsChina)
                {
                    mMapBg.Opacity = 0;
                }
                else
                {
                    var e = new CardAnimation(0.5, 1.0f,
                                              (o) =>
            {
                mMapBg.Opacity = o;
            },
                                              0, 1);
                    AddPageCardAnimation(e);
                }

                // menu mode
                var f = new CardAnimation(0.5, 1.0f,
                                         (p) => CardNavigation.WatchView.FadeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop, p),
                                          0, 1);
                AddPageCardAnimation(f);
            }
            else
            {
                if (isConnected)
                {
                    // info lines
                    var g = new CardAnimation(0.0f, 1.0f,
                                              (o) =>
            {
                mInfoLine.Opacity = o;
                mVertInfoLine.Opacity = o;
                mHorizInfoLine.Opacity = o;
                mHorizInfoPoint.Opacity = o;
            },
                                              1, 0);
                    AddPageCardAnimation(g);
                }

                if (mIsChina)
                {
                    mMapBg.Opacity = 0;
                }
                else
                {
                    var h = new CardAnimation(0, 1,
                                              (o) =>
            {
                mMapBg.Opacity = o;
            },
                                              1, 0);
                    AddPageCardAnimation(h);
                }
            }
        }

        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.OnTransitionAnimationFinished({0})", willAppear);

            base.OnTransitionAnimationFinished(willAppear);

            var conn = mWatchProvider.GetWatch() is ConnectingWatch;

            if (willAppear)
            {
                if (conn)
                {
                    mInfoLine.Opacity = 1;
                    mVertInfoLine.Opacity = 1;
                    mHorizInfoLine.Opacity = 1;
                    mHorizInfoPoint.Opacity = 1;
                }

                mMapBg.Opacity = mIsChina ? 0 : 1;

                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);
            }
            else
            {
                if (conn)
                {
                    mInfoLine.Opacity = 0;
                    mVertInfoLine.Opacity = 0;
                    mHorizInfoLine.Opacity = 0;
                    mHorizInfoPoint.Opacity = 0;
                }
                mMapBg.Opacity = 0;
            }
        }

        private void RefreshCityInfo()
        {
            City htCity = null;
            City wtCity = null;

            var isConnecting = false;

            if (Watch != null)
            {
                if (Watch is ConnectingWatch connectingWatch)
                {
                    isConnecting = true;
                    htCity = connectingWatch.HTCity;
                    wtCity = connectingWatch.WTCity;
                }
                else if (Watch is RegisteredWatch registeredWatch)
                {
                    htCity = registeredWatch.HTCity;
                    wtCity = registeredWatch.WTCity;
                }
            }

            var updaterRunning = CardNavigation.IsClockUpdaterRunning;

            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);

            if (htCity != null && wtCity != null)
            {
                mHtInfoView.SetCity(htCity);
                mWtInfoView.SetCity(wtCity);

                CardNavigation.RegisterClock(mHtInfoView, htCity);
                CardNavigation.RegisterClock(mWtInfoView, wtCity);

            }
            else
            {
                var tokyo = CityData.Instance.GetCity(281);
                var newyork = CityData.Instance.GetCity(202);

                mHtInfoView.SetCity(tokyo);
                mWtInfoView.SetCity(newyork);

                CardNavigation.RegisterClock(mHtInfoView, tokyo);
                CardNavigation.RegisterClock(mWtInfoView, newyork);

            }

            mHtInfoView.SetIsConnected(isConnecting);
            mWtInfoView.SetIsConnected(isConnecting);
            mSwapButton.Opacity = isConnecting ? 1 : 0;
            mSwapButton.IsVisible = isConnecting;
            mWorldtimeButton.IsVisible = isConnecting;
            mWorldtimeButton.InputTransparent = !isConnecting;

            var watchView = CardNavigation.WatchView;
            watchView.AdjustWorldCity(wtCity);

            if (updaterRunning)
            {
        	    CardNavigation.StartClockUpdater();
            }
        }

        private void MWorldtimeButton_Clicked(object sender, EventArgs e)
        {
            City htCity = null;
            City wtCity = null;

            if (Watch != null)
            {
                if (Watch is ConnectingWatch connectingWatch)
                {
                    htCity = connectingWatch.HTCity;
                    wtCity = connectingWatch.WTCity;
                }
                else if (Watch is RegisteredWatch registeredWatch)
                {
                    htCity = registeredWatch.HTCity;
                    wtCity = registeredWatch.WTCity;
                }
            }

            AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
            if (htCity != null && wtCity != null)
            {
                analytics.ActionStartWorldTimeSetting(htCity.CityName, wtCity.CityName);
            }

            if (!IsInSwapCity && Watch is ConnectingWatch connecting)
            {
                var page = new WorldtimePage();
                CardNavigation.Owner.Navigation.Push(page, 
                                                     AppModel.CreatePlainBackgroundView(), 
                                                     true, 
                                                     null, 
                                                     null,
                                                     false);
            }

        }

        private async void MSwapButton_Clicked(object sender, EventArgs e)
        {
            City htCity = null;
            City wtCity = null;

            if (Watch != null)
            {
                if (Watch is ConnectingWatch connectingWatch)
                {
                    htCity = connectingWatch.HTCity;
                    wtCity = connectingWatch.WTCity;
                }
                else if (Watch is RegisteredWatch registeredWatch)
                {
                    htCity = registeredWatch.HTCity;
                    wtCity = registeredWatch.WTCity;
                }
            }

            AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
            if (htCity != null && wtCity != null)
            {
                analytics.ActionStartWorldTimeSwitching(htCity.CityName, wtCity.CityName);
            }

            if (mWatchProvider.GetWatch() is ConnectingWatch watch)
            {
                if (!watch.EnabledSwapHTWTCity)
                {
                    await CardNavigation.Owner.DisplayAlert("", Resx.AppResources.city_swapping_is_not, Resx.AppResources.ok);
                }
                else if (!IsInSwapCity)
                {
                    ExecuteSwapHtWtAnimation();
                }
            }
        }

        private void MSendButton_Clicked(object sender, EventArgs e)
        {
            if (Watch is ConnectingWatch watch)
            {
                mOverlay = new LoadingOverlay();
                CardNavigation.Owner.Navigation.ShowOverlay(mOverlay);
                watch.OnWriteResponse += Watch_OnWriteResponse;
                watch.WriteSwapHTWTCity();

                AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
                analytics.ActionStartBLECommunication(Watch.ModelName, AdobeAnalytics.ReasonOfConnection.SendWorldtimeSwap);
            }
        }
        private void Watch_OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            if (e.Target == WatchConstants.GattTarget.SwapHTWTCity)
            {
                if (Watch is ConnectingWatch watch)
                {
                    // delete event handler
                    watch.OnWriteResponse -= Watch_OnWriteResponse;
                }

                if (mOverlay != null)
                {
                    var isSuccess = e.Result == WatchConstants.GattResult.Success;
                    mOverlay.RequestHide(() =>
                    {
                        CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                        mOverlay = null;
                        if (!isSuccess)
                        {
                            var city = mWtCityForSwap;
                            mWtCityForSwap = mHtCityForSwap;
                            mHtCityForSwap = city;
                        }
                        ExecuteSwapHtWtFinishAnimation();
                    },
                    isSuccess);
                }

                AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
                if (e.Result == WatchConstants.GattResult.Success)
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    if (Watch is ConnectingWatch connectedWatch)
                    {
                        dictionary.Add("after_ht_city", connectedWatch.HTCity.CityName);
                        dictionary.Add("after_wt_city", connectedWatch.WTCity.CityName);
                    }
                    analytics.ActionSuccessBLECommunication();
                    analytics.TrackState(AdobeTrackState.WorldTimeSwapCitySuccess, dictionary);
                }
                else
                {
                    analytics.ActionFailedBLECommunication();
                }
            }
        }

        void MCancelButton_Clicked(object sender, EventArgs e)
        {
            if (IsInSwapCity)
            {
                ExecuteSwapHtWtCancelAnimation();
            }
        }

        void SetInfoLineVisible(bool visible)
        {
            double o = visible ? 1 : 0;
            mInfoLine.Opacity = o;
            mHorizInfoLine.Opacity = o;
            mHorizInfoPoint.Opacity = o;
            mVertInfoLine.Opacity = o;
        }

        public override void OnAnimationAborted(string name)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ6.OnAnimationAborted({0})", name);

            base.OnAnimationAborted(name);

            if (name == mSwapAnimName ||
                name == mSwapFinishAnimName)
            {
                RevertViewsAfterSwapAnimation();
                mCardNavigation.OnEnvironmentalBackgroundSwitchAnimationAborted();
            }

        }
        private void ExecuteSwapHtWtFinishAnimation()
        {

            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            // disable user interaction
            CardNavigation.Owner.IsUserInteractionEnable = false;

            var watchView = CardNavigation.WatchView;

            // reset translation of city info
            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;
            mWtInfoView.SetCity(mHtCityForSwap);

            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;
            mHtInfoView.SetCity(mWtCityForSwap);

            // animation parameter
            var animName = "";
            var animation = new Animation();
            uint totalTime = 1200;

            // background animation
            mCardNavigation.AddEnvironmentalBackgroundSwitchAnimation(mCardNavigation.Owner, mWatchProvider, animation, totalTime);

            if (Device.RuntimePlatform == Device.Android)
            {
                var filename = CardNavigationControl.GetEnvironmentalBackgroundFilename(Watch);
                mCardNavigation.Owner.Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(filename);
                mCardNavigation.Owner.StatusBarBackgroundVisible = true;
            }

            // hide send button
            animation.Add(0, (double)700 / totalTime, new Animation(y => mSendButton.TranslationY = y,
                                                                    mSendButton.TranslationY,
                                                                    0,
                                                                    Easing.CubicOut,
                                                                    () => mSendButton.TranslationY = 0));

            // watch
            var point = WatchOffset();
            animation.Add(0, (double)700 / totalTime, new Animation(y => watchView.TranslationY = y,
                                                                    watchView.TranslationY,
                                                                    point.Y,
                                                                    Easing.CubicOut));

            // show fade in view & hide fade out view
            mFadedOutViews.Remove(mInfoLine);
            mFadedOutViews.Remove(mHorizInfoLine);
            mFadedOutViews.Remove(mHorizInfoPoint);
            mFadedOutViews.Remove(mVertInfoLine);

            animation.Add(0, (double)700 / totalTime,
                          new Animation(o =>
            {
                foreach (var view in mFadedOutViews)
                {
                    view.Opacity = o;
                }
                CardNavigation.Owner.NavigationBar.Opacity = o;
                foreach (var view in mFadedInViews)
                {
                    view.Opacity = 1 - o;
                }
            },
                                        0, 1));

            // fade out hands
            animation.Add(0, (double)700 / totalTime,
                          new Animation(o => CardNavigation.WatchView.FadeCasioMenuMode4SwapCity(o),
                          1, 0));

            // city info
            animation.Add(0, (double)700 / totalTime, new Animation(y =>
            {
                mWtInfoView.TranslationY = y;
                mHtInfoView.TranslationY = y;
            },
                                                                    mWtInfoView.TranslationY,
                                                                    0,
                                                                    Easing.CubicOut));

            // info lines
            animation.Add((double)500 / totalTime,
                          (double)1200 / totalTime,
                          new Animation(o =>
            {
                mInfoLine.Opacity = o;
                mHorizInfoLine.Opacity = o;
                mHorizInfoPoint.Opacity = o;
                mVertInfoLine.Opacity = o;
            },
                                        0, 1));

            animName = CardNavigation.Owner.StartAnimation(animation, totalTime, null, () =>
            {
                mSwapFinishAnimName = null;

                mFadedInViews.Clear();
                mFadedOutViews.Clear();
                mTranslatedViews.Clear();

                if (mWatchProvider.GetWatch() is ConnectingWatch watch)
                {
                    // register city info to clock updater
                    CardNavigation.RegisterClock(mHtInfoView, watch.HTCity);
                    CardNavigation.RegisterClock(mWtInfoView, watch.WTCity);
                    CardNavigation.StartClockUpdater();
                }

                mHtCityForSwap = null;
                mWtCityForSwap = null;

                mMaskView.IsVisible = false;
                mCancelButton.IsVisible = false;
                mMessageLabel.IsVisible = false;
                mMaskView.TranslationY = 0;

                // enable user interaction
                CardNavigation.Owner.IsUserInteractionEnable = true;
                CardNavigation.IsFlickEnable = true;

            }, 30);

            mSwapFinishAnimName = animName;
        }

        private void ExecuteSwapHtWtCancelAnimation()
        {

            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            // disable user interaction
            CardNavigation.Owner.IsUserInteractionEnable = false;

            var task = DependencyService.Get<IDependencyUtils>().CaptureScreen("worldtime_cencel.png", 0.5);

            Task.Run(async () =>
            {
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                try
                {
                    await task;
                }
                catch (Exception)
                {
                }
                await Task.Delay(100);

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                    {
                        sw.Stop();
                        var diff = (uint)Math.Min(sw.ElapsedMilliseconds, 700);
                        var duration = 1000 - diff + 700;

                        var page = CardNavigation.Owner as HomePage;

                        // animation parameter
                        var animation2 = new Animation();

                        mCancelView.Opacity = 1;
                        mCancelView.Source = task.Result;
                        mCancelView.IsVisible = true;

                        bool first = true;
                        AnimUtils.AddAnimation(animation2,
                                               (v) =>
                        {
                            if (first)
                            {
                                first = false;

                                var watch = mWatchProvider.GetWatch() as ConnectingWatch;
                                if (watch == null)
                                {
                                    return;
                                }

                                // reset views
                                foreach (var view in mFadedOutViews)
                                {
                                    if (view != CardNavigation.Owner.NavigationBar)
                                    {
                                        view.Opacity = 1;
                                    }
                                }
                                foreach (var view in mFadedInViews)
                                {
                                    view.Opacity = 0;
                                }

                                var watchView = CardNavigation.WatchView;
                                watchView.FadeCasioMenuMode4SwapCity(0);
                                watchView.AdjustWorldCity(watch.WTCity);

                                foreach (var view in mTranslatedViews)
                                {
                                    if (view == watchView)
                                    {
                                        var point = WatchOffset();
                                        watchView.TranslationY = point.Y;
                                    }
                                    else
                                    {
                                        view.TranslationX = 0;
                                        view.TranslationY = 0;
                                    }
                                }
                                mFadedInViews.Clear();
                                mFadedOutViews.Clear();
                                mTranslatedViews.Clear();

                                CardNavigation.RegisterClock(mHtInfoView, watch.HTCity);
                                CardNavigation.RegisterClock(mWtInfoView, watch.WTCity);
                                CardNavigation.StartClockUpdater();

                                mHtCityForSwap = null;
                                mWtCityForSwap = null;

                                mMaskView.IsVisible = false;
                                mCancelButton.IsVisible = false;
                                mMessageLabel.IsVisible = false;
                                mMaskView.TranslationY = 0;

                            }
                        }, duration, 200, 100, 0, 1, Easing.Linear);
                        AnimUtils.AddAnimation(animation2,
                                               (v) =>
                        {
                            CardNavigation.Owner.NavigationBar.Opacity = 1 - v;
                            mCancelView.Opacity = v;
                        },
                                               duration, 1000 - diff, 700, 1, 0, Easing.Linear);
                        mSwapFinishAnimName = CardNavigation.Owner.StartAnimation(animation2, duration, null, () =>
                        {
                            // delete it because it is likely to keep on old regsiter.
                            mCancelView.Source = null;

                            // enable user interaction
                            CardNavigation.Owner.IsUserInteractionEnable = true;
                            CardNavigation.IsFlickEnable = true;

                        }, 20);
                    }
                    else
                    {
                        RevertViewsAfterSwapAnimation();

                        // enable user interaction
                        CardNavigation.Owner.IsUserInteractionEnable = true;
                    }
                });
            });
        }

        private void ExecuteSwapHtWtAnimation()
        {
            CardNavigation.AbortCardAnimation();
            CardNavigation.StopWatchMoveAnimationTimer();

            CardNavigation.Owner.IsUserInteractionEnable = false;

            // show mask view, cancel button and message
            mMaskView.IsVisible = true;
            mCancelButton.IsVisible = true;
            mMessageLabel.IsVisible = true;
            mMaskView.TranslationY = -mMaskView.Height;

            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);

            // fade out views
            mFadedOutViews.Clear();
            mFadedOutViews.Add(CardNavigation.Owner.NavigationBar);
            mFadedOutViews.Add(mSwapButton);
            mFadedOutViews.Add(mWtInfoView.DisclosureIcon);
            mFadedOutViews.Add(mCardNavigation.Border);
            mFadedOutViews.Add(mCardNavigation.BorderMarker);
            mFadedOutViews.AddRange(mCardNavigation.Tabs);

            // info lines
            mFadedOutViews.Add(mInfoLine);
            mFadedOutViews.Add(mHorizInfoLine);
            mFadedOutViews.Add(mHorizInfoPoint);
            mFadedOutViews.Add(mVertInfoLine);

            // map
            if (!mIsChina)
            {
                mFadedOutViews.Add(mMapBg);
            }

            // fade in views
            mFadedInViews.Clear();
            mFadedInViews.Add(mMaskView);
            mFadedInViews.Add(mCancelButton);
            mFadedInViews.Add(mMessageLabel);

            // translated views
            mTranslatedViews.Clear();
            mTranslatedViews.Add(CardNavigation.WatchView);
            mTranslatedViews.Add(mHtInfoView);
            mTranslatedViews.Add(mHtInfoView.CityNameLabel);
            mTranslatedViews.Add(mHtInfoView.DateView);
            mTranslatedViews.Add(mHtInfoView.ClockView);
            mTranslatedViews.Add(mWtInfoView);
            mTranslatedViews.Add(mWtInfoView.CityNameLabel);
            mTranslatedViews.Add(mWtInfoView.DateView);
            mTranslatedViews.Add(mWtInfoView.ClockView);
            mTranslatedViews.Add(mSendButton);

            // animation parameter
            uint totalTime = 6500; // ms
            var animation = new Animation();

            var watch = mWatchProvider.GetWatch() as ConnectingWatch;
            mWtCityForSwap = watch.WTCity.Clone;
            mHtCityForSwap = watch.HTCity.Clone;

            var watchView = CardNavigation.WatchView;

            // secound hand animation
            var sec = -1;
            animation.Add(0 / (double)totalTime, 3500 / (double)totalTime,
                          new Animation(v =>
            {
                var second = watch.HTCityTimeInfo.DateTime.Second;
                if (sec != second)
                {
                    sec = second;
                    watchView.AdjustHand(HandType.HomeTimeSecond, sec * 6);
                }
            },
                                        0, 1));


            // reverse views
            animation.Add(200 / (double)totalTime,
                          800 / (double)totalTime,
                          new Animation(o =>
            {
                CardNavigation.Owner.NavigationBar.Opacity = o;
                mSwapButton.Opacity = o;
                mWtInfoView.DisclosureIcon.Opacity = o;

                // info lines
                mInfoLine.Opacity = o;
                mHorizInfoLine.Opacity = o;
                mHorizInfoPoint.Opacity = o;
                mVertInfoLine.Opacity = o;

                if (!mIsChina)
                {
                    mMapBg.Opacity = o;
                }

                mMaskView.Opacity = 1 - o;
                mCardNavigation.Border.Opacity = o;
                mCardNavigation.BorderMarker.Opacity = o;
                foreach (var label in mCardNavigation.Tabs)
                {
                    label.Opacity = o;
                }
            },
                                        1, 0));

            // Show yellow hands and active lines
            animation.Add(500 / (double)totalTime,
                          1500 / (double)totalTime,
                          new Animation(o => CardNavigation.WatchView.FadeCasioMenuMode4SwapCity(o),
                                        0, 1));

            // watch
            var point = WatchOffset();
            var originalY = CardNavigation.Height * 0.44;
            var posY = originalY - CardNavigation.WATCH_HEIGHT / 2;

            animation.Add(500 / (double)totalTime,
                          1500 / (double)totalTime,
                          new Animation(y => watchView.TranslationY = y,
                                        point.Y, posY -watchView.Y,
                                        Easing.CubicOut));

            // city info
            animation.Add(500 / (double)totalTime, 1500 / (double)totalTime,
                          new Animation(y =>
            {
                mWtInfoView.TranslationY = y;
                mHtInfoView.TranslationY = y;
            },
                                        0, -20,
                                        Easing.CubicOut));

            // fade in cancel button and message
            animation.Add(500 / (double)totalTime, 1500 / (double)totalTime,
                          new Animation(o =>
            {
                mCancelButton.Opacity = o;
                mMessageLabel.Opacity = o;
            },
                                        0, 1));

            // translate city names
            var dx = mHtInfoView.X - mWtInfoView.X;
            animation.Add(1800 / (double)totalTime, 2500 / (double)totalTime,
                          new Animation(x =>
            {
                mWtInfoView.CityNameLabel.TranslationX = x;
                mHtInfoView.CityNameLabel.TranslationX = -x;
            },
                                        0, dx, Easing.CubicOut));

            // translate date and clock
            animation.Add(2000 / (double)totalTime, 2700 / (double)totalTime,
                          new Animation(x =>
            {
                mWtInfoView.DateView.TranslationX = x;
                mWtInfoView.ClockView.TranslationX = x;
                mHtInfoView.DateView.TranslationX = -x;
                mHtInfoView.ClockView.TranslationX = -x;
            },
                                        0, dx, Easing.CubicOut));

            // =============
            // hands and wheels
            var htDateTime = mHtCityForSwap.CityTimeInfo.DateTime;
            var wtdateTime = mWtCityForSwap.CityTimeInfo.DateTime;

            var htSeconds = htDateTime.Hour * 3600 + htDateTime.Minute * 60 + htDateTime.Second + 6;
            var wtSeconds = wtdateTime.Hour * 3600 + wtdateTime.Minute * 60 + wtdateTime.Second + 6;

            // main hands moving seconds and angles of second hand
            var htMovingSeconds = wtSeconds - htSeconds;
            if (htMovingSeconds < 0)
            {
                htMovingSeconds += 86400;
            }
            var htSecondHandMoving = Math.Min(180, htMovingSeconds) + htMovingSeconds % 60;

            // lower hands moving seconds
            var wtMovingSeconds = htSeconds - wtSeconds;
            if (wtMovingSeconds < 0)
            {
                wtMovingSeconds += 86400;
            }

            // World Wheel angles
            var wtDiscStartAngle = watchView.GetWorldWheelAngle(mWtCityForSwap);
            var wtDiscAngle = watchView.GetWorldWheelAngle(mHtCityForSwap) - wtDiscStartAngle;
            if (wtDiscAngle > 180)
            {
                wtDiscAngle -= 360;
            }
            else if (wtDiscAngle < -180)
            {
                wtDiscAngle += 360;
            }

            // date wheel moving angle
            var dateWheelStartAngle = watchView.GetDateWheelAngle(mHtCityForSwap.CityTimeInfo.DateTime.Day);
            var dateWheelAngles = watchView.GetDateWheelAngle(mWtCityForSwap.CityTimeInfo.DateTime.Day) - dateWheelStartAngle;
            if (dateWheelAngles < 0)
            {
                dateWheelAngles += 360;
            }

            // calendar moving angle
            var weekStartAngle = watchView.GetCalendarAngle(mHtCityForSwap.CityTimeInfo.DateTime.DayOfWeek);
            var weekAngles = watchView.GetCalendarAngle(mWtCityForSwap.CityTimeInfo.DateTime.DayOfWeek) - weekStartAngle;
            if (weekAngles < 0)
            {
                weekAngles += 360;
            }

            animation.Add((double)3500 / totalTime,
                          (double)4500 / totalTime,
                          new Animation(v =>
            {
                // main hands
                double sac = (htSeconds + htMovingSeconds * v) % 86400; // seconds after change
                double htsh = (htSeconds + htSecondHandMoving * v) % 60 * 6; // second hand angle
                double htmh = sac / 60 % 60 * 6; // minute hand angle
                double hthh = sac / 60 / 60 % 12 * 30; // hour hand angle 
                double httk = sac / 60 / 60 * 15; // ticker angle
                watchView.AdjustHand(HandType.HomeTimeSecond, htsh);
                watchView.AdjustHand(HandType.HomeTimeMinute, htmh);
                watchView.AdjustHand(HandType.HomeTimeHour12, hthh);
                watchView.AdjustHand(HandType.HomeTimeHour24, httk);

                // date and calendar wheel
                var df = dateWheelStartAngle + dateWheelAngles * v;
                watchView.AdjustHand(HandType.Datewheel, df);

                // world wheel
                var wlf = wtDiscStartAngle + wtDiscAngle * v;
                watchView.AdjustHand(HandType.FunctionDisc1, wlf);

                var wlw = weekStartAngle + weekAngles * v;
                watchView.AdjustHand(HandType.Function1, wlw);

                // lower hands
                double swc = (wtSeconds + wtMovingSeconds * v) % 86400; // seconds after change
                double mwc = swc / 60 % 60 * 6; // minute hand angle
                double hwc = swc / 60 / 60 % 12 * 30; // hour hand angle 
                double twc = swc / 60 / 60 * 15; // ticker angle
                watchView.AdjustHand(HandType.WorldTimeMinute, mwc);
                watchView.AdjustHand(HandType.WorldTimeHour12, hwc);
                watchView.AdjustHand(HandType.WorldTimeHour24, twc);

            },
                                        0, 1,
                                        Easing.CubicInOut));

            // flashing yellow hands and navigation icon
            animation.Add((double)4800 / totalTime,
                          (double)5400 / totalTime,
                          new Animation(t =>
            {
                var p = (1 - Math.Cos(2 * Math.PI * t)) / 2;
                watchView.FlashHands(p);
                watchView.FlashFace(p);
            },
                                        0, 1,
                                        Easing.Linear,
                                        () =>
                                        {
                watchView.FlashHands(0);
                watchView.FlashFace(0);
            }));

            // hide send button
            animation.Add((double)5800 / totalTime,
                          (double)6500 / totalTime,
                          new Animation(y => mSendButton.TranslationY = y,
                 0, -mSendButton.Height,
                                        Easing.CubicOut));


            mSwapAnimName = CardNavigation.Owner.StartAnimation(animation, totalTime,
                                                                null, () =>
            {
                // enable user interaction
                CardNavigation.Owner.IsUserInteractionEnable = true;
                CardNavigation.IsFlickEnable = false;

            }, 30);
        }

        void RevertViewsAfterSwapAnimation()
        {
            mSwapFinishAnimName = null;
            mSwapAnimName = null;

            var watchView = CardNavigation.WatchView;

            // reset translation of city info
            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;

            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;

            mSendButton.TranslationY = 0;
            mWtInfoView.TranslationY = 0;
            mHtInfoView.TranslationY = 0;

            // show fade out views
            foreach (var view in mFadedOutViews)
            {
                view.Opacity = 1;
            }
            CardNavigation.Owner.NavigationBar.Opacity = 1;

            // hide fade in views
            foreach (var view in mFadedInViews)
            {
                view.Opacity = 0;
            }

            watchView.FadeCasioMenuMode4SwapCity(0);
            watchView.FlashHands(0);
            watchView.FlashFace(0);
            mWtInfoView.Caption.TranslationX = 0;

            var point = WatchOffset();
            CardNavigation.WatchView.TranslationY = point.Y;

            mFadedInViews.Clear();
            mFadedOutViews.Clear();
            mTranslatedViews.Clear();

            var watch = mWatchProvider.GetWatch() as ConnectingWatch;
            if (watch != null && watch.ConnectionState == ConnectionState.Connected)
            {
                // register city info to clock updater
                CardNavigation.StopClockUpdater();
                CardNavigation.RegisterClock(mHtInfoView, watch.HTCity);
                CardNavigation.RegisterClock(mWtInfoView, watch.WTCity);
                CardNavigation.StartClockUpdater();
            }

            mHtCityForSwap = null;
            mWtCityForSwap = null;

            mMaskView.IsVisible = false;
            mCancelButton.IsVisible = false;
            mMessageLabel.IsVisible = false;
            mMaskView.TranslationY = 0;

            mCancelView.Source = null;
            mCancelView.IsVisible = false;

            // enable flick
            CardNavigation.IsFlickEnable = true;
        }

        private Point WatchOffset()
        {
            var c = CardNavigation.CardItems[(int)CardNavigation.DefaultCardIndex];
            var n = CardNavigation.CardItems[(int)CardNavigation.CardIndex];
            var c0 = c.WatchBounds;
            var n0 = n.WatchBounds;

            return new Point(n0.X - c0.X, n0.Y - c0.Y);
        }

        private static readonly double CANCEL_BUTTON_TEXT_SIZE = 13;
        private static readonly double CANCEL_BUTTON_HEIGHT = 65;
    }

}
