/*
 * Lets the user view the watch's home-time city on a world map, change its summer-time (DST)
 * setting and send that setting to the connected watch. OnAppearingStarted builds the map, city
 * view and send button and reads the home city from the watch. OnAppearingFinished fills the map
 * and applies the stored display mode, and the disappearing handlers tear the views down again.
 * User choices and the watch's write responses move the page through DisplayMode via
 * TransitViewMode, which slides the send button in or out and shows or hides a loading overlay.
 * mHomeCity, mOriginalDST and mDisplayMode survive between appearances and are cleared only after
 * the back button has set the Close mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using static DORDARIO_UI_Kit.DordarioWorldtimeMapView;
using static EvtaBex.AppTheme;

namespace EvtaBex
{
    /// <summary>
    /// Implements IWatchProvider so that the hometime and worldtime providers built in the
    /// constructor, which receive this page, can reach the watch through it.
    /// </summary>
    internal class SettingsHomeTimePage : GarrezoAppPage, IWatchProvider
    {
        private readonly ConnectingWatch mWatch;
        private readonly DordarioClockUpdater mClockTick;

        private List<CityInfo> mCityList;
        /// <summary>
        /// Action-sheet entries. Indexes 0, 1 and 2 map to DstSetting Auto, On and Off in
        /// SummertimeButton_Clicked, so the order here must match that method.
        /// </summary>
        private readonly string[] mMenuContents = { AppResources.auto, AppResources.on_a, AppResources.off_a };
        private readonly string mCancelCaption = AppResources.cancel;

        private City mHomeCity;
        /// <summary>
        /// DST setting as last read from the watch. SummertimeButton_Clicked compares the edited
        /// value against it to decide whether the send button is offered, and OnSendingCompleted
        /// refreshes it after a successful write.
        /// </summary>
        private CityConstants.DstSetting mOriginalDST;

        /// <summary>
        /// Result of the most recent write response for any target, kept so that the alert shown
        /// after the loading overlay hides can report it.
        /// </summary>
        private WatchConstants.GattResult mLatestResult;

        private readonly LocationManager mLocationManager = LocationManager.Instance;

        /// <summary>
        /// Initial is the default value before the first appearance or after a closed session.
        /// Default hides the send button, Sendable shows it and Sending shows the loading overlay.
        /// Close is set only by the back button so that OnDisappearingFinished clears the session;
        /// TransitViewMode has no case for Close.
        /// </summary>
        private enum DisplayMode
        {
            Initial,
            Default,
            Sendable,
            Sending,
            Close
        }

        private DisplayMode mDisplayMode;

        /// <summary>
        /// True from the end of OnAppearingStarted until OnDisappearingStarted. While it is false,
        /// TransitViewMode records the mode but touches no views.
        /// </summary>
        private bool mForeground;

        private LoadingOverlay mLoadingOverlay;

        private AbsoluteLayout mDefaultLayout;

        private IWorldtimeMapView mMapView;
        private HomeTimeCityView mCityView;
        private DordarioButton mSendButton;

        protected override string ScreenNameForAnalytics => ScreenNameResources.summer_time_setting_for_home_time;

        /// <summary>
        /// A country code of CN or HK selects the AMap-based map view, black city names and no
        /// selected-marker image, and is also passed to HomeTimeCityView.
        /// </summary>
        private bool IsChina
        {
            get
            {
                return (mLocationManager.GetCountryCode() == CountryCode.CN || mLocationManager.GetCountryCode() == CountryCode.HK);
            }
        }

        /// <summary>
        /// Height of the send-button strip. Views that should be hidden are translated down by
        /// exactly this amount, so the strip goes below the bottom edge.
        /// </summary>
        const double SEND_BUTTON_HEIGHT = 65;
        const float MAP_SCALE_DEFAULT = 2;          // 地図縮尺(国内タイムゾーンを拡大表示)
        const float MAP_SCALE_VIRTUAL_CITY = 1;     // 地図縮尺(仮想都市が含まれる場合)
        const float MAP_SCALE_INITIAL = 5;          // 地図縮尺(画面に必要な情報を表示するための一時的な縮尺)

        // 地図表示の初期値
        const double MAP_DEFAULT_LATITUDE = 50;     // 緯度
        const double MAP_DEFAULT_LONGITUDE = -11;   // 経度
        const float MAP_DEFAULT_VOFFSET = 0;        // 垂直方向中心オフセット


        /// <summary>
        /// The connected watch is taken once here, so mWatch stays the same object for the page's
        /// lifetime, while GetWatch asks BLEManager again on each call.
        /// </summary>
        public SettingsHomeTimePage()
        {
            Title = AppResources.summer_time_setting_for_home_time;

            // Watch
            mWatch = BLEManager.Instance.ConnectingWatch;

            // UpdateClock
            var hometimeProvider = new HometimeProvider(this);
            var worldtimeProvider = new WorldtimeProvider(this);
            mClockTick = new DordarioClockUpdater(hometimeProvider, worldtimeProvider);
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Detaches the handlers this page added, so the city view and the watch no longer call
        /// back into a disposed page.
        /// </summary>
        public override void Dispose()
        {
            mMapView?.Dispose();

            if (mCityView != null)
            {
                mCityView.DSTButtonClicked -= SummertimeButton_Clicked;
                mCityView = null;
            }

            mClockTick?.Dispose();
            if (mWatch != null)
            {
                mWatch.OnWriteResponse -= OnSendingCompleted;
            }

            base.Dispose();
        }

        protected override void OnAppearingStarted()
        {
            Log.Debug("", "SettingsHomeTimePage.OnAppearingStarted()");
            base.OnAppearingStarted();
            IDordarioTheme theme = App.Model.AppTheme();

            // Subscribing only in Initial mode keeps the write-response handler from being added a
            // second time when the page reappears without having been closed. The home city and
            // its baseline DST are read from the watch only at the start of a session.
            if (mWatch != null && mWatch.ConnectionState != SyraZo.Native.ConnectionState.Disconnected && mDisplayMode == DisplayMode.Initial)
            {
                mWatch.OnWriteResponse += OnSendingCompleted;
                mHomeCity = mWatch.HTCity;
                mOriginalDST = mHomeCity.DstSetting;
            }

            // The usable area is the contents area minus the status and navigation bars. It sizes
            // the map view and sets the width of the bottom views.
            Rectangle mainRectangle = new Rectangle
            {
                Width = Navigation.ContentsArea.Width,
                Height = Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT
            };

            // Map view
            if (IsChina)
            {
                // The map is display-only (IsEnabled false), and the proportional bounds set below
                // stretch it over the whole layout.
                mMapView = new AlbWorldtimeMapView(mainRectangle, App.Model.AMapApiKey)
                {
                    IsEnabled = false,
                    LogoPosition = new Point(0, 10)
                };
            }
            else
            {
                mMapView = new DordarioWorldtimeMapView(mainRectangle) { IsEnabled = false };
            }

            mMapView.MapStarted += MapView_MapStarted;
            View mapView = mMapView as View;
            AbsoluteLayout.SetLayoutFlags(mapView, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(mapView, new Rectangle(0, 0, 1, 1));

            // An empty control sized to the whole area, placed between the map and the city view
            // in the child order.
            DordarioCompoundControl mapOverlay = new DordarioCompoundControl();
            {
                AbsoluteLayout.SetLayoutFlags(mapOverlay, AbsoluteLayoutFlags.SizeProportional);
                AbsoluteLayout.SetLayoutBounds(mapOverlay, new Rectangle(0, 0, 1, 1));
            }

            // HomeTime View
            if (mCityView == null)
            {
                // The city view is created once and kept across appearances, unlike the map,
                // button and layout, which are rebuilt each time. Its starting TranslationY pushes
                // its lower SEND_BUTTON_HEIGHT strip off screen.
                Log.Debug("", "SettingsHomeTimePage.OnAppearingStarted() : created HomeTimeCityView class");
                mCityView = new HomeTimeCityView(Navigation.ContentsArea.Width, IsChina)
                {
                    TranslationY = SEND_BUTTON_HEIGHT,
                    City = mHomeCity
                };

                AbsoluteLayout.SetLayoutFlags(mCityView, AbsoluteLayoutFlags.PositionProportional);
                // Anchored to the bottom (y = 1 with proportional position) and made
                // SEND_BUTTON_HEIGHT taller than requested, so the send button, added later in the
                // child order, covers that extra strip when it slides in. Example: a HeightRequest
                // of 180 gives a 245-high view whose lower 65 units sit behind the button.
                Rectangle rect = new Rectangle(0, 1, mainRectangle.Width, mCityView.HeightRequest + SEND_BUTTON_HEIGHT);
                AbsoluteLayout.SetLayoutBounds(mCityView, rect);
                mCityView.DSTButtonClicked += SummertimeButton_Clicked;
            }
            // Registered on every appearance and unregistered in OnDisappearingFinished, so each
            // register has a matching unregister. The TimeProvoder wraps the current home city,
            // including its DST setting.
            mClockTick.RegisterClock(mCityView, new TimeProvoder(mHomeCity));
            mClockTick.UpdateClocks();

            // Send Button
            mSendButton = new DordarioButton
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),

                Spacing = 15,
                BackgroundColor = theme.GetBackgroundColor(COLOR_SEND_WATCH),
                FontSize = 14,
                TextColor = theme.GetTextColor(COLOR_SEND_WATCH),
                Source = theme.GetImageString(IMAGE_SEND_WATCH),
                Text = AppResources.send_setting_to_watch
            };
            // Uses the same bottom anchoring as the city view. TransitViewMode later decides
            // whether the button is visible and where it sits.
            AbsoluteLayout.SetLayoutFlags(mSendButton, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mSendButton, new Rectangle(0, 1, mainRectangle.Width, SEND_BUTTON_HEIGHT));
            mSendButton.Clicked += SendButton_Clicked;

            // Layout
            mDefaultLayout = new AbsoluteLayout
            {
                Children =
                {
                    mapView,
                    mapOverlay,
                    mCityView,
                    mSendButton
                }
            };
            AbsoluteLayout.SetLayoutFlags(mDefaultLayout, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mDefaultLayout, new Rectangle(0, 0, mainRectangle.Width, mainRectangle.Height));

            // Must run after the city view exists, because the map's vertical offset is derived
            // from its HeightRequest. The map view's background is then taken from the parameters
            // just written.
            InitMapViewParams(mMapView);
            mapView.BackgroundColor = mMapView.MapViewParams.BackgroundColor;


            Content = mDefaultLayout;

            mForeground = true;
        }

        protected override void OnAppearingFinished()
        {
            Log.Debug("", "SettingsHomeTimePage.OnAppearingFinished()");
            base.OnAppearingFinished();

            // Leaves at once when no watch is connected, before the clock, city list or map are
            // started.
            if (!App.Model.IsConnected)
            {
                App.Model.BackToHomePage(null, null, false);
                return;
            }

            mClockTick.Start();

            mCityList = CreateCityList();

            // Sets a temporary large scale with other cities hidden. ShowCityOnMap may replace the
            // scale for the no-home-city, unknown-city and virtual-city cases.
            mMapView.MapScale = MAP_SCALE_INITIAL;
            mMapView.OtherCitiesVisible = false;
            mMapView.IsTimezoneHighlight = true;
            mMapView.SetTimezoneHighlight(true);

            mCityView.City = mHomeCity;

            Log.Debug("", "SettingsHomeTimePage.OnAppearingFinished() : call to TransitViewMode({0})", mDisplayMode);
            // Reapplies the stored mode now that mForeground is true. Because prevMode equals the
            // new mode here, Default and Sendable only set their final translations without
            // animating, and Sending creates no new overlay. Initial lays out the city view, hides
            // the button and becomes Default.
            TransitViewMode(mDisplayMode);

            // The selection and scale are set before StartMapView receives the same list.
            ShowCityOnMap(mCityList);
            mMapView.StartMapView(mCityList);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            mCityView.ApplyLayout();
        }

        protected override void OnDisappearingStarted()
        {
            Log.Debug("", "SettingsHomeTimePage.OnDisappearingStarted()");
            mMapView?.StopMapView();
            mCityList = null;
            mClockTick?.Stop();

            // From here on, TransitViewMode calls, such as one triggered by a write response while
            // the page is hidden, only record the mode. OnAppearingFinished applies it when the
            // page shows again.
            mForeground = false;

            base.OnDisappearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            Log.Debug("", "SettingsHomeTimePage.OnDisappearingFinished()");

            // The views built in OnAppearingStarted are released here, but the city view itself is
            // kept for the next appearance.
            mClockTick.UnregisterClock(mCityView);

            if (mMapView != null)
            {
                mMapView.MapStarted -= MapView_MapStarted;
                mMapView.Dispose();
                mMapView = null;
            }

            if (mSendButton != null)
            {
                mSendButton.Clicked -= SendButton_Clicked;
                mSendButton = null;
            }

            if (mLoadingOverlay != null)
            {
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }

            mDefaultLayout = null;
            Content = null;

            // Only a back-button close ends the session. The home city is dropped, the
            // write-response handler is removed and the mode returns to Initial, so the next
            // appearance reads the watch again and resubscribes.
            if (mDisplayMode == DisplayMode.Close)
            {
                mHomeCity = null;
                if (mWatch != null)
                {
                    mWatch.OnWriteResponse -= OnSendingCompleted;
                }

                mDisplayMode = DisplayMode.Initial;
            }

            base.OnDisappearingFinished();
        }

        protected override bool OnBackButtonPressed()
        {
            // Close is recorded after the base handler runs, whatever that handler returns, and
            // OnDisappearingFinished acts on it.
            bool handled = base.OnBackButtonPressed();

            mDisplayMode = DisplayMode.Close;

            return handled;
        }

        #region Map

        void MapView_MapStarted()
        {
        }

        #endregion

        private async void SummertimeButton_Clicked(object aSender, EventArgs aArg)
        {
            // DisplayActionSheet returns the chosen text, the cancel caption, or null when
            // dismissed. Matching is done by text against mMenuContents.
            string action = await DisplayActionSheet(null, mCancelCaption, null, mMenuContents);
            if (action == mMenuContents[0])
            {
                mHomeCity.DstSetting = CityConstants.DstSetting.Auto;
            }
            else if (action == mMenuContents[1])
            {
                mHomeCity.DstSetting = CityConstants.DstSetting.On;
            }
            else if (action == mMenuContents[2])
            {
                mHomeCity.DstSetting = CityConstants.DstSetting.Off;
            }

            // The clock is rebound with a fresh TimeProvoder only when an entry was picked, so the
            // shown time follows the new DST setting.
            if (action != null && action != mCancelCaption)
            {
                mClockTick.UnregisterClock(mCityView);
                mClockTick.RegisterClock(mCityView, new TimeProvoder(mHomeCity));
                mClockTick.UpdateClocks();
            }

            // Picking the original setting again returns to Default and slides the button away.
            // Example: if the watch value is Auto and the user picks On, the mode becomes
            // Sendable; picking Auto afterwards gives Default. A cancel leaves the setting
            // unchanged and still reapplies the mode that matches it.
            if (mHomeCity.DstSetting != mOriginalDST)
            {
                Log.Debug("", "SettingsHomeTimePage.SummertimeButton_Clicked() : call to TransitViewMode(Sendable)");
                TransitViewMode(DisplayMode.Sendable);
            }
            else
            {
                Log.Debug("", "SettingsHomeTimePage.SummertimeButton_Clicked() : call to TransitViewMode(Default)");
                TransitViewMode(DisplayMode.Default);
            }
        }

        /// <summary>
        /// Only the DST setting is written. The outcome arrives later in OnSendingCompleted through
        /// OnWriteResponse, while the Sending mode shows the loading overlay.
        /// </summary>
        private void SendButton_Clicked(object aSender, EventArgs aArg)
        {
            mWatch.WriteHTCityDstSetting(mHomeCity.DstSetting);
            Log.Debug("", "SettingsHomeTimePage.SendButton_Clicked() : call to mWatch.WriteHTCityDstSetting()");

            Log.Debug("", "SettingsHomeTimePage.SendButton_Clicked() : call to TransitViewMode(Sending)");
            TransitViewMode(DisplayMode.Sending);
        }

        /// <summary>
        /// mLatestResult is stored before the target check, so responses for other targets also
        /// overwrite it; only HTCityDstSetting responses change the mode.
        /// </summary>
        private void OnSendingCompleted(object aSender, WriteResponseEventArgs aArg)
        {
            Log.Debug("", "SettingsHomeTimePage.OnSendingCompleted() : aArg.Result = {0}", aArg.Result);
            mLatestResult = aArg.Result;

            if (aArg.Target != WatchConstants.GattTarget.HTCityDstSetting)
            {
                return;
            }

            // On failure the edited value stays in mHomeCity and the mode returns to Sendable, so
            // the user can send again. The Sendable case hides the overlay and shows the alert.
            if (aArg.Result != WatchConstants.GattResult.Success)
            {
                Log.Debug("", "SettingsHomeTimePage.OnSendingCompleted() : call to TransitViewMode(DisplayMode.Sendable)");
                TransitViewMode(DisplayMode.Sendable);
                return;
            }

            // On success the home city is read back from the watch and becomes the new baseline,
            // so the send button stays hidden until the setting is changed again.
            mHomeCity = mWatch.HTCity;
            mOriginalDST = mHomeCity.DstSetting;

            mCityView.City = mHomeCity;
            mClockTick.UnregisterClock(mCityView);
            mClockTick.RegisterClock(mCityView, new TimeProvoder(mHomeCity));

            Log.Debug("", "SettingsHomeTimePage.OnSendingCompleted() : call to TransitViewMode(DisplayMode.Default)");
            TransitViewMode(DisplayMode.Default);
        }

        private void InitMapViewParams(IWorldtimeMapView aWatchView)
        {
            IDordarioTheme theme = App.Model.AppTheme();

            // 背景色
            DordarioWorldtimeMapView.ViewParams view = aWatchView.MapViewParams;
            // The parameters are read, changed and assigned back as a whole at the end of this
            // method.
            view.BackgroundColor = Color.FromHex("#082345");

            // Shifting the map centre up by half the city view's height lifts the map above the
            // panel. For a HeightRequest of 180 the offset is -90.
            view.VerticalCenterOffset = (float)(-mCityView.HeightRequest / 2);   // 地図表示を上に上げる
            view.DotSize = 2.5f;
            view.DotInnerSide = 1.5f;
            view.DotGroundColor = theme.GetTextColor(COLOR_WORLD_HOME_UNSELECT);
            view.DotTzColor = theme.GetTextColor(COLOR_WORLD_HOME_SELECTED);
            view.SelectedMarkerImage = "cmn_figure_map_select";
            view.SelectedMarkerSize = 72;
            view.SelectedCityNameTypeface = theme.GetDesignFont(FONT_ALPHA_REGULAR);
            view.SelectedCityNameTextSize = 15;
            view.SelectedCityNameMargin = 18;

            // For CN and HK, city names are drawn in black and no selected-marker image is used.
            if (IsChina)
            {
                view.CityNameColor = Color.Black;
                view.SelectedMarkerImage = null;
            }

            aWatchView.MapViewParams = view;
        }

        private List<CityInfo> CreateCityList()
        {
            List<CityInfo> cityList = new List<CityInfo>();

            // Keeps cities with a non-zero number whose type is WTApp or WTAppVirtual, ordered by
            // CityNo, so aCityList[0] in ShowCityOnMap is the lowest-numbered such city.
            IOrderedEnumerable<City> orderedCityListTemp = CityData.Instance.WTAppCityList
                .Where(city =>
                {
                    return IsMapCity(city);
                })
                .OrderBy(city => city.CityNo);

            foreach (City city in orderedCityListTemp)
            {
                // DST is forced Off on the value returned by Clone before TimeZone is read, so
                // each entry holds the standard offset whatever the city's own summer-time
                // setting. ShowCityOnMap obtains home-city offsets the same way before comparing.
                City sunCity = city.Clone;
                sunCity.DstSetting = CityConstants.DstSetting.Off;
                int tz = sunCity.CityTimeInfo.TimeZone;
                CityInfo info = new CityInfo()
                {
                    Group = (int)city.WTGroupNo,
                    CityNo = (int)city.CityNo,
                    CityName = city.CityName,
                    Timezone = tz,
                    Latitude = city.Latitude,
                    Longitude = city.Longitude
                };
                cityList.Add(info);
            }

            return cityList;
        }

        private static bool IsMapCity(City city)
        {
            // CityNo 0 is excluded; ShowCityOnMap treats that same value as meaning there is no
            // home city.
            bool result = city.CityNo != 0 && (CityUtils.GetCityType(city.CityNo) == CityConstants.CityType.WTApp || CityUtils.GetCityType(city.CityNo) == CityConstants.CityType.WTAppVirtual);
            return result;
        }

        /// <summary>
        /// Chooses what the map shows for the home city. A CityNo of 0 gives the default position,
        /// a WTApp city is selected directly, and any other city falls back to a same-city WTApp
        /// entry or to a WTAppVirtual entry with the same standard offset.
        /// </summary>
        private void ShowCityOnMap(List<CityInfo> aCityList)
        {
            if (mHomeCity.CityNo == 0)
            {
                // Sin tiempo domestico ubicación predeterminada
                mMapView.CancelSelection();
                mMapView.MapScale = MAP_SCALE_DEFAULT;
                mMapView.IsTimezoneHighlight = true;
                mMapView.SetTimezoneHighlight(true);
                mMapView.MoveTo(MAP_DEFAULT_LATITUDE, MAP_DEFAULT_LONGITUDE, 0f, true, 0L, 0);
                return;
            }

            CityConstants.CityType cityType = CityUtils.GetCityType(mHomeCity.CityNo);
            if (cityType == CityConstants.CityType.WTApp)
            {
                // Ver el punto de la ciudad
                mMapView.SelectedCityNo = (int)mHomeCity.CityNo;
                return;
            }
            else if (cityType == CityConstants.CityType.Unknown)
            {
                City homeCity = mHomeCity.Clone;
                homeCity.DstSetting = CityConstants.DstSetting.Off;
                int tz = homeCity.CityTimeInfo.TimeZone;
                // A virtual city is matched by standard offset only, and the first match in CityNo
                // order is used. When there is no match, the map is centred on the default
                // position with the timezone highlight off.
                CityInfo cityInfo = aCityList.Find(item => item.Timezone == tz && CityUtils.GetCityType((uint)item.CityNo) == CityConstants.CityType.WTAppVirtual);
                if (cityInfo == null)
                {
                    mMapView.MapScale = MAP_SCALE_DEFAULT;
                    mMapView.IsTimezoneHighlight = false;
                    mMapView.SetTimezoneHighlight(false);
                    mMapView.MoveTo(MAP_DEFAULT_LATITUDE, MAP_DEFAULT_LONGITUDE, 0f, false, 0L, int.MinValue);
                }
                else
                {
                    mMapView.MapScale = MAP_SCALE_VIRTUAL_CITY;
                    mMapView.SelectedCityNo = cityInfo.CityNo;
                }

                mMapView.CancelSelection();
                return;
            }
            else
            {
                // A home city of another type may have a WTApp counterpart for the same place, and
                // that counterpart is selected directly.
                City equaivalentCity = CityUtils.GetWTAppCityOnSameCity(mHomeCity.CityNo);
                if (equaivalentCity != null)
                {
                    mMapView.SelectedCityNo = (int)equaivalentCity.CityNo;
                    return;
                }
                else
                {
                    City homeCity = mHomeCity.Clone;
                    homeCity.DstSetting = CityConstants.DstSetting.Off;
                    int tz = homeCity.CityTimeInfo.TimeZone;
                    CityInfo cityInfo = aCityList.Find(item => item.Timezone == tz && CityUtils.GetCityType((uint)item.CityNo) == CityConstants.CityType.WTAppVirtual);
                    if (cityInfo == null)
                    {
                        // No mostrar tiempo de hogar (solo mostrar tiempo mundial)
                        mMapView.IsTimezoneHighlight = false;
                        // With no matching offset, the timezone highlight is turned off and the
                        // first list entry is selected, which requires aCityList to be non-empty.
                        mMapView.SetTimezoneHighlight(false);
                        // Ciudad primaria
                        mMapView.SelectedCityNo = aCityList[0].CityNo;
                    }
                    else
                    {
                        mMapView.MapScale = MAP_SCALE_VIRTUAL_CITY;
                        mMapView.SelectedCityNo = cityInfo.CityNo;
                    }
                }

                mMapView.CancelSelection();
            }
        }

        /// <summary>
        /// Because this is async void, callers continue before the animations finish. mDisplayMode
        /// is set to aMode before anything awaits, so a second call made during an animation sees
        /// the new mode as prevMode.
        /// </summary>
        private async void TransitViewMode(DisplayMode aMode)
        {
            DisplayMode prevMode = mDisplayMode;
            mDisplayMode = aMode;

            if (!mForeground)
            {
                Log.Debug("", "SettingsHomeTimePage.TransitViewMode() : mForeground = false");
                return;
            }

            switch (aMode)
            {
                // 初期状態
                case DisplayMode.Initial:
                    {
                        AbsoluteLayout.SetLayoutFlags(mCityView, AbsoluteLayoutFlags.PositionProportional);
                        Rectangle rect = new Rectangle(0, 1, Navigation.ContentsArea.Width, mCityView.HeightRequest + SEND_BUTTON_HEIGHT);
                        AbsoluteLayout.SetLayoutBounds(mCityView, rect);

                        mDefaultLayout.ForceLayout();
                        mSendButton.IsVisible = false;
                        // Initial never stays as the displayed mode. It lays out the view and
                        // switches straight to Default without running the Default case.
                        mDisplayMode = DisplayMode.Default;
                    }
                    break;

                case DisplayMode.Default:
                    {
                        // Leaving Sending hides the overlay with the RequestHide flag true, while
                        // Sendable passes false. The callback then shows the alert for
                        // mLatestResult before clearing the field.
                        if (prevMode == DisplayMode.Sending && mLoadingOverlay != null)
                        {
                            mLoadingOverlay.RequestHide(async () =>
                            {
                                Navigation.HideOverlay(mLoadingOverlay);
                                await DisplayWriteResponseAlert(mLatestResult);
                                mLoadingOverlay = null;
                            }, true);
                        }

                        // Slides both views down by SEND_BUTTON_HEIGHT over 200 ms and then hides
                        // the button. The assignments after this block also fix the final position
                        // when nothing animates.
                        if (prevMode != DisplayMode.Default)
                        {
                            Task t0 = mCityView.TranslateTo(0, SEND_BUTTON_HEIGHT, 200, Easing.CubicIn);
                            Task t1 = mSendButton.TranslateTo(0, SEND_BUTTON_HEIGHT, 200, Easing.CubicIn);
                            await Task.WhenAll(t0, t1);
                            mSendButton.IsVisible = false;
                        }

                        mCityView.TranslationY = SEND_BUTTON_HEIGHT;
                        mSendButton.TranslationY = SEND_BUTTON_HEIGHT;
                    }
                    break;

                case DisplayMode.Sendable:
                    {
                        // Coming from Sending, the views are already raised, so only the overlay
                        // is hidden. Coming from Default, the button is made visible and both
                        // views slide up to 0. Coming from Sendable, nothing animates.
                        if (prevMode == DisplayMode.Sending)
                        {
                            if (mLoadingOverlay != null)
                            {
                                mLoadingOverlay.RequestHide(async () =>
                                {
                                    Navigation.HideOverlay(mLoadingOverlay);
                                    await DisplayWriteResponseAlert(mLatestResult);
                                    mLoadingOverlay = null;
                                }, false);
                            }
                        }
                        else if (prevMode == DisplayMode.Default)
                        {
                            mSendButton.IsVisible = true;

                            Task t0 = mCityView.TranslateTo(0, 0, 200, Easing.CubicOut);
                            Task t1 = mSendButton.TranslateTo(0, 0, 200, Easing.CubicOut);
                            await Task.WhenAll(t0, t1);
                        }

                        mCityView.TranslationY = 0;
                        mSendButton.TranslationY = 0;
                    }
                    break;

                case DisplayMode.Sending:
                    {
                        // The overlay is created only on entering Sending, so a repeated Sending
                        // call does not stack a second overlay.
                        if (prevMode != DisplayMode.Sending)
                        {
                            mLoadingOverlay = new LoadingOverlay();
                            Navigation.ShowOverlay(mLoadingOverlay);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Asks BLEManager for the current watch on every call instead of returning mWatch.
        /// </summary>
        public IWatch GetWatch()
        {
            return BLEManager.Instance.ConnectingWatch;
        }
    }
}
