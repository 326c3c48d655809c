/*
 * Provides a base page whose subclasses share a set of overlays and alerts shown through the
 * navigation page: Bluetooth off, reboot loading, disconnect, location off, network error,
 * location permission and three DA overlays. Each overlay is held in one field, and the field is
 * non-null only while that overlay is tracked. A show method hides the current overlay, builds a
 * new one, wires its events and passes it to Navigation.ShowOverlay; a hide method or the
 * overlay's HideEvent detaches the handlers and clears the field. The DA overlays also add an
 * entry to AppSettings' DA history, keyed by the connected or last connected watch and stamped
 * with that watch's time. Page lifecycle overrides keep the watch connection, send screen
 * analytics and hide the Bluetooth overlays. Static helpers cover UI-language checks, page
 * transition animations, GATT result alerts and font fitting.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using SyraZo;
using EvtaBex.Resx;
using System.Threading.Tasks;
using System.Globalization;
using static SyraZo.WatchConstants;
using static EvtaBex.AppSettings;

namespace EvtaBex
{
    /// <summary>
    /// Garrezo app page.
    /// </summary>
    public class GarrezoAppPage : DordarioContentPage
    {
        #region Settings Navigation


        /// <summary>
        /// Two-letter language codes that the Is* helpers compare with
        /// CultureInfo.CurrentUICulture.TwoLetterISOLanguageName. string.Equals is ordinal and
        /// case-sensitive, so each code must be lowercase to match what the culture reports.
        /// </summary>
        private static string ISO639_1_JAPANESE = "ja";

        private static string ISO639_1_ENGLISH = "en";

        private static string ISO639_1_SPAIN = "es";

        private static string ISO639_1_FRANCE = "fr";

        private static string ISO639_1_RUSSIAN = "ru";

        private static string ISO639_1_ITALIANO = "it";

        private static string ISO639_1_PORTUGUESE = "pt";

        private static string ISO639_1_DEUTSCH = "de";

        /// <summary>
        /// Backing value for SettingsNavigationEnabled. Only that property's setter writes it, and
        /// it does so after the navigation bar has been updated.
        /// </summary>
        private bool mSettingsNavigationEnabled;

        /// <summary>
        /// Holds the exact delegate that was attached to RightButtonTapped. The setter needs this
        /// instance to detach it, because a newly created lambda would not match and the old
        /// handler would stay attached.
        /// </summary>
        private EventHandler mSettingsNavigationHandler;
        #endregion

        #region BtOff
        /// <summary>
        /// Non-null while a Bluetooth-off popup is tracked. HideBtOffPopup and BtOffPopupHideEvent
        /// both clear it, and IsBtOffPopup reports whether it is set.
        /// </summary>
        private BtOffPopup mBtOffPopup;
        #endregion

        #region BtReboot
        /// <summary>
        /// Loading overlay shown during the reboot step. No events are wired to it, so only
        /// HideBtRebootOverlay clears it, either when called directly or from
        /// OnDisappearingStarted.
        /// </summary>
        private LoadingOverlay mBtRebootOverlay;
        #endregion

        #region BtDisconnect
        private BtDisconnectOverlay mBtDisconnectOverlay;
        /// <summary>
        /// Set while the location-off alert is awaiting an answer. A second ShowLocationOffPopup
        /// call made during that time returns without opening another alert.
        /// </summary>
        private bool mIsShowLocationOffPopup;
        /// <summary>
        /// All three disconnect-overlay methods lock on this object, so a hide, a replace and a
        /// cancel cannot interleave their detach, hide and null steps.
        /// </summary>
        private object mBtDisconnectOverlayLock = new object();
        #endregion

        #region DALimit
        private DAChargingOverlay mDAChargingOverlay;
        private DAMagneticEnvironmentOverlay mDAMagneticEnvironmentOverlay;
        private DAContactSupportOverlay mDAContactSupportOverlay;
        /// <summary>
        /// Image source given to each DA overlay's BackgroundSource. Subclasses override it to
        /// supply a background; the base value is an empty string.
        /// </summary>
        protected virtual String DAOverlayBackgroundImage { get; } = string.Empty;
        /// <summary>
        /// Status bar colour captured in OnAppearingFinished, after the base appearing logic has
        /// run.
        /// </summary>
        private Color mOriginalStatusBarBackgroundColor;
        #endregion

        #region NetworkError
        /// <summary>
        /// Held so that HideNetworkErrorOverlay can detach the OK and cancel handlers before hiding
        /// the overlay.
        /// </summary>
        private NetworkErrorOverlay mNetworkErrorOverlay;
        #endregion

        #region CheckLocationPermission
        /// <summary>
        /// Non-null while the location-permission alert is tracked. CheckLocationPermission will
        /// not create a second alert while it is set.
        /// </summary>
        private AlertOverlay mAlertOverlay;
        #endregion

        #region Constructor
        public GarrezoAppPage()
        {
        }
        #endregion





        #region Bt Off
        /// <summary>
        /// Shows the bt off popup.
        /// </summary>
        public virtual void ShowBtOffPopup()
        {
            Log.Debug(string.Empty, "GarrezoAppPage.ShowBtOffPopup");
            // HideBtOffPopup always leaves the field null, so the check below always passes, and a
            // fresh popup replaces any popup that is already shown.
            HideBtOffPopup();

            if (mBtOffPopup == null)
            {
                mBtOffPopup = new BtOffPopup();
                // ShowEvent and HideEvent are assigned rather than added, so each popup carries
                // exactly one delegate of each kind. The hide paths null them again.
                mBtOffPopup.ShowEvent = new EventHandler(BtOffPopupShowEvent);
                mBtOffPopup.HideEvent = new EventHandler(BtOffPopupHideEvent);
                mBtOffPopup.OnOK += BtOffPopup_OnOK;
                mBtOffPopup.OnCancel += BtOffPopup_OnCancel;
                mBtOffPopup.OnErased += BtOffPopup_OnErased;
                // The popup is shown first, and then a screen view is sent under the Bluetooth-off
                // screen name.
                Navigation.ShowOverlay(mBtOffPopup);
                SendScreenTracker(ScreenNameResources.sr_btoff);
            }
        }

        /// <summary>
        /// When bt off popup show opverlay, display is complete.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void BtOffPopupShowEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When bt off popup hide overlay, display is complete.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        public void BtOffPopupHideEvent(object sender, EventArgs e)
        {
            // Runs when the popup reports it is hidden. It releases all handlers and clears the
            // field, so IsBtOffPopup turns false and the next show call builds a new popup. It
            // does not compare the sender, so it clears whichever popup the field holds at that
            // moment.
            if (mBtOffPopup != null)
            {
                mBtOffPopup.ShowEvent = null;
                mBtOffPopup.HideEvent = null;
                mBtOffPopup.OnOK -= BtOffPopup_OnOK;
                mBtOffPopup.OnCancel -= BtOffPopup_OnCancel;
                mBtOffPopup.OnErased -= BtOffPopup_OnErased;
                mBtOffPopup = null;
            }
        }
        private void BtOffPopup_OnOK(object sender, EventArgs e)
        {
            // Asks the native layer to open the system Bluetooth settings. This handler does not
            // hide the popup itself.
            App.Model.NativeAppInterface.HandleCommand(NativeAppCommand.LaunchBluetoothSettings, null);
        }
        private void BtOffPopup_OnCancel(object sender, EventArgs e)
        {
        }
        private void BtOffPopup_OnErased(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hides the bt off popup.
        /// </summary>
        public void HideBtOffPopup()
        {
            if (mBtOffPopup != null)
            {
                mBtOffPopup.ShowEvent = null;
                mBtOffPopup.HideEvent = null;
                mBtOffPopup.OnOK -= BtOffPopup_OnOK;
                mBtOffPopup.OnCancel -= BtOffPopup_OnCancel;
                mBtOffPopup.OnErased -= BtOffPopup_OnErased;
                Navigation.HideOverlay(mBtOffPopup);
                // The handlers are detached before hiding, so the field is cleared right away and
                // BtOffPopupHideEvent does not run for this popup.
                mBtOffPopup = null;
            }
        }

        /// <summary>
        /// Determines whether this instance is bt off popup.
        /// </summary>
        /// <returns><c>true</c> if this instance is bt off popup; otherwise, <c>false</c>.</returns>
        public bool IsBtOffPopup()
        {
            // True from ShowBtOffPopup until one of the two clearing paths runs.
            return (mBtOffPopup != null);
        }
        #endregion

        #region Bt Reboot

        /// <summary>
        /// Shows the bt reboot overlay.
        /// </summary>
        public void ShowBtRebootOverlay()
        {
            Log.Debug(string.Empty, "GarrezoAppPage.ShowBtRebootOverlay");
            // Same replace pattern as the Bluetooth-off popup: any current loading overlay is
            // hidden and nulled, so a new one is always created and shown.
            HideBtRebootOverlay();

            if (mBtRebootOverlay == null)
            {
                mBtRebootOverlay = new LoadingOverlay();
                Navigation.ShowOverlay(mBtRebootOverlay);
            }
        }

        /// <summary>
        /// Hides the bt reboot overlay.
        /// </summary>
        public void HideBtRebootOverlay()
        {
            if (mBtRebootOverlay != null)
            {
                Navigation.HideOverlay(mBtRebootOverlay);
                mBtRebootOverlay = null;
            }
        }
        #endregion

        #region LocationOff

        /// <summary>
        /// Shows the location off popup.
        /// </summary>
        public async void ShowLocationOffPopup()
        {
            Log.Debug(String.Empty, "GarrezoAppPage.ShowLocationOffPopup");
            // The flag is set before the await, so a call made while the alert is still open skips
            // the whole body.
            if (!mIsShowLocationOffPopup)
            {
                mIsShowLocationOffPopup = true;
                // The message is two resource strings joined by the platform newline, so the alert
                // shows them on two lines.
                String vContents = AppResources.activate_location_for_the_device + Environment.NewLine + AppResources.do_you_want_to_set;
                bool result = await DisplayAlert(null, vContents, AppResources.ok, AppResources.cancel);
                if (result)
                {
                    // Only the OK answer opens the location source settings; cancel simply closes
                    // the alert.
                    App.Model.NativeAppInterface.HandleCommand(NativeAppCommand.LaunchLocationSourceSettings, null);

                }
                // The flag is cleared after either answer, so a later call can show the alert
                // again.
                mIsShowLocationOffPopup = false;
            }
        }
        #endregion

        #region Bt Disconnect

        /// <summary>
        /// Hides the bt disconnect overlay.
        /// </summary>
        public void HideBtDisconnectOverlay()
        {
            // Detaches the cancel handler before hiding, so a late cancel from this overlay no
            // longer reaches BtDisconnectOverlay_OnCancel.
            lock (mBtDisconnectOverlayLock)
            {
                if (mBtDisconnectOverlay != null)
                {
                    mBtDisconnectOverlay.OnCancel -= BtDisconnectOverlay_OnCancel;
                    Navigation.HideOverlay(mBtDisconnectOverlay);
                    mBtDisconnectOverlay = null;
                }
            }
        }

        /// <summary>
        /// Shows the bt disconnect overlay.
        /// </summary>
        public void ShowBtDisconnectOverlay()
        {
            Log.Debug(string.Empty, "GarrezoAppPage.ShowBtDisconnectOverlay");
            lock (mBtDisconnectOverlayLock)
            {
                // Any current disconnect overlay is torn down inside the same lock, so at most one
                // is tracked and each call shows a new one.
                if (mBtDisconnectOverlay != null)
                {
                    mBtDisconnectOverlay.OnCancel -= BtDisconnectOverlay_OnCancel;
                    Navigation.HideOverlay(mBtDisconnectOverlay);
                    mBtDisconnectOverlay = null;
                }

                mBtDisconnectOverlay = new BtDisconnectOverlay();
                mBtDisconnectOverlay.OnCancel += BtDisconnectOverlay_OnCancel;
                Navigation.ShowOverlay(mBtDisconnectOverlay);
            }
        }
        private void BtDisconnectOverlay_OnCancel(object sender, EventArgs e)
        {
            // Cancel tears the overlay down the same way HideBtDisconnectOverlay does. The null
            // check covers a cancel arriving after a hide has already cleared the field.
            lock (mBtDisconnectOverlayLock)
            {
                if (mBtDisconnectOverlay != null)
                {
                    mBtDisconnectOverlay.OnCancel -= BtDisconnectOverlay_OnCancel;
                    Navigation.HideOverlay(mBtDisconnectOverlay);
                    mBtDisconnectOverlay = null;
                }
            }
        }

        /// <summary>
        /// Hides the overlay.
        /// </summary>
        public virtual void HideOverlay()
        {

        }
        #endregion

        #region Get Time Connect
        public void ShowGetTimeConnectPopup()
        {
            Log.Debug(string.Empty, "GarrezoAppPage.ShowGetTimeConnectPopup");
            // The returned task is not awaited, so this method returns as soon as the alert is
            // requested and does not wait for it to be dismissed.
            DisplayAlert(null, AppResources.the_watch_time_has_been_adjusted, AppResources.ok);
        }

        #endregion
        #region Find Me
        public Task ShowFindMePopup()
        {
            Log.Debug(string.Empty, "GarrezoAppPage.ShowFindMePopup");
            // The message is the literal text "Find Me", not a resource string. Only the button
            // label comes from AppResources.
            var task = DisplayAlert(null, "Find Me", AppResources.ok);
            // The continuation runs once the alert task completes, however it completes, and then
            // disconnects the watch. Callers that await the returned task resume only after that
            // disconnect call.
            return task.ContinueWith(t =>
            {
                BLEManager.Instance.DisconnectWatch();
            });
        }
        #endregion

        #region Da Charging
        public void ShowDAChargingOverlay(bool isSupportCenterButton, bool isSupportCenterSolarCell)
        {
            //Hide The Popup if showing.
            HideDAChargingOverlay();

            if (mDAChargingOverlay == null)
            {
                // The two flags go straight to the overlay. They decide which ClickedNext values
                // DAChargingOverlay_OnOk can receive for the center button or the center solar
                // cell.
                mDAChargingOverlay = new DAChargingOverlay(null, isSupportCenterButton, isSupportCenterSolarCell);
                var margin = DordarioNavigationPage.ContentsAreaMargin;
                // The overlay fills the contents area below the status bar. For example, a 400x800
                // navigation with a 10-unit margin on every side and a status bar height of 20
                // gives x 10, y 10+20=30, width 400-20=380 and height 800-20-20=760.
                Rectangle vBounds = new Rectangle(margin.Left, margin.Top + DordarioViewConstants.STATUS_BAR_HEIGHT, Navigation.Width - margin.HorizontalThickness, Navigation.Height - margin.VerticalThickness - DordarioViewConstants.STATUS_BAR_HEIGHT);

                //Show the overlay.
                mDAChargingOverlay.WidthRequest = vBounds.Width;
                mDAChargingOverlay.HeightRequest = vBounds.Height;
                // Width and height requests are set to the same size as the layout bounds, so the
                // overlay measures to exactly the rectangle it is placed in.
                AbsoluteLayout.SetLayoutBounds(mDAChargingOverlay, vBounds);
                mDAChargingOverlay.BackgroundSource = DAOverlayBackgroundImage;
                mDAChargingOverlay.ShowEvent = new EventHandler(DAChargingOverlay_ShowEvent);
                mDAChargingOverlay.HideEvent = new EventHandler(DAChargingOverlay_HideEvent);

                mDAChargingOverlay.OnOK += DAChargingOverlay_OnOk;
                mDAChargingOverlay.OnCancel += DAChargingOverlay_OnCancel;
                mDAChargingOverlay.OnErased += DAChargingOverlay_OnErased;
                Navigation.ShowOverlay(mDAChargingOverlay);

                // A LackOfCharge history entry is recorded each time a charging overlay is
                // created. This needs a connected or last connected watch, because
                // CreateWatchIdentifier dereferences it.
                AppSettings.Instance.AddDAHistory(CreateWatchIdentifier(), CreateWatchDateTimeNow(), DAHistory.DisplayType.LackOfCharge);
            }
        }

        public void HideDAChargingOverlay()
        {
            if (mDAChargingOverlay != null)
            {
                // Hiding does not detach the handlers here. DAChargingOverlay_HideEvent does that
                // when the overlay reports it is hidden and is still the tracked instance.
                Navigation.HideOverlay(mDAChargingOverlay);
                mDAChargingOverlay = null;
            }
        }

        private void DAChargingOverlay_ShowEvent(object sender, EventArgs e)
        {
            // Once the overlay is shown, any running animations are aborted and user interaction
            // on the navigation is forced on.
            AbortAllAnimations();
            Navigation.IsUserInteractionEnable = true;
        }

        private void DAChargingOverlay_HideEvent(object sender, EventArgs e)
        {
            // The next check may already show a new charging overlay when this one reports it is hidden.
            if (mDAChargingOverlay != null && mDAChargingOverlay == sender)
            {
                mDAChargingOverlay.ShowEvent = null;
                mDAChargingOverlay.HideEvent = null;
                mDAChargingOverlay.OnOK -= DAChargingOverlay_OnOk;
                mDAChargingOverlay.OnCancel -= DAChargingOverlay_OnCancel;
                mDAChargingOverlay.OnErased -= DAChargingOverlay_OnErased;
                mDAChargingOverlay = null;
            }
        }

        private void DAChargingOverlay_OnOk(object sender, EventArgs e)
        {
            // The branch depends on which button the overlay records as clicked. SupportSheet
            // opens a support document chosen by UI language. The center button and center solar
            // cell mark the support center as shown and open the contact-support overlay for the
            // battery or the solar cell. Any other value does nothing.
            if (mDAChargingOverlay.ClickedNext == (int)DAChargingOverlay.ClickedNextType.SupportSheet)
            {
                string supportSheetUri = null;
                if (IsJapanese())
                {
                    supportSheetUri = "http://support-jp.example/information.php?cid=002&pid=1296";
                }
                else
                {
                    supportSheetUri = "http://support-global.example/storage/en/support/download_files/en/009/SOLAR02_E_FA_pass.pdf";
                }
                // Device.OpenUri hands the address to the platform, which normally opens it
                // outside the app.
                Device.OpenUri(new Uri(supportSheetUri));
            }
            else if (mDAChargingOverlay.ClickedNext == (int)DAChargingOverlay.ClickedNextType.CenterButton)
            {
                App.Model.SetToShowSupportCenter();
                ShowDAContactSupportOverlay(true);
            }
            else if (mDAChargingOverlay.ClickedNext == (int)DAChargingOverlay.ClickedNextType.CenterSolarCell)
            {
                App.Model.SetToShowSupportCenter();
                ShowDAContactSupportOverlay(false);
            }

        }

        private void DAChargingOverlay_OnCancel(object sender, EventArgs e)
        {
            // Cancel only informs the model that the charge warning was closed. The overlay itself
            // is not hidden here.
            App.Model.SetToCloseChargeWarning();
        }

        private void DAChargingOverlay_OnErased(object sender, EventArgs e)
        {
            //do nothing
        }
        #endregion

        #region DAContactSupport (Battery or SolarCell)
        private void ShowDAContactSupportOverlay(bool isBattery)
        {
            //Hide The Popup if showing.
            HideDAContactSupportOverlay();

            if (mDAContactSupportOverlay == null)
            {
                // isBattery is passed to the overlay and also selects the history type recorded
                // below.
                mDAContactSupportOverlay = new DAContactSupportOverlay(null, isBattery);
                var margin = DordarioNavigationPage.ContentsAreaMargin;
                // Same contents-area rectangle as the charging overlay: the navigation size minus
                // the margins, then moved down and shortened by the status bar height.
                Rectangle vBounds = new Rectangle(margin.Left, margin.Top + DordarioViewConstants.STATUS_BAR_HEIGHT, Navigation.Width - margin.HorizontalThickness, Navigation.Height - margin.VerticalThickness - DordarioViewConstants.STATUS_BAR_HEIGHT);

                //Show the overlay.
                mDAContactSupportOverlay.WidthRequest = vBounds.Width;
                mDAContactSupportOverlay.HeightRequest = vBounds.Height;
                AbsoluteLayout.SetLayoutBounds(mDAContactSupportOverlay, vBounds);
                mDAContactSupportOverlay.BackgroundSource = DAOverlayBackgroundImage;
                mDAContactSupportOverlay.ShowEvent = new EventHandler(DAContactSupportOverlay_ShowEvent);
                mDAContactSupportOverlay.HideEvent = new EventHandler(DAContactSupportOverlay_HideEvent);

                mDAContactSupportOverlay.OnOK += DAContactSupportOverlay_OnOK;
                mDAContactSupportOverlay.OnCancel += DAContactSupportOverlay_OnCancel;
                mDAContactSupportOverlay.OnErased += DAContactSupportOverlay_OnErased;
                Navigation.ShowOverlay(mDAContactSupportOverlay);

                // The battery case records PossibilityOfBatteryDeterioration and the solar cell
                // case records PossibilityOfSolarCellDeterioration, with the same watch identifier
                // and watch time.
                if (isBattery)
                {
                    AppSettings.Instance.AddDAHistory(CreateWatchIdentifier(), CreateWatchDateTimeNow(), DAHistory.DisplayType.PossibilityOfBatteryDeterioration);
                }
                else
                {
                    AppSettings.Instance.AddDAHistory(CreateWatchIdentifier(), CreateWatchDateTimeNow(), DAHistory.DisplayType.PossibilityOfSolarCellDeterioration);
                }
            }
        }

        public void HideDAContactSupportOverlay()
        {
            if (mDAContactSupportOverlay != null)
            {
                Navigation.HideOverlay(mDAContactSupportOverlay);
                mDAContactSupportOverlay = null;
            }
        }

        private void DAContactSupportOverlay_ShowEvent(object sender, EventArgs e)
        {
            AbortAllAnimations();
            Navigation.IsUserInteractionEnable = true;
        }

        private void DAContactSupportOverlay_HideEvent(object sender, EventArgs e)
        {
            // Releases every handler and clears the field. There is no sender check, so it clears
            // whatever contact-support overlay the field holds when the event fires.
            if (mDAContactSupportOverlay != null)
            {
                mDAContactSupportOverlay.ShowEvent = null;
                mDAContactSupportOverlay.HideEvent = null;
                mDAContactSupportOverlay.OnOK -= DAContactSupportOverlay_OnOK;
                mDAContactSupportOverlay.OnCancel -= DAContactSupportOverlay_OnCancel;
                mDAContactSupportOverlay.OnErased -= DAContactSupportOverlay_OnErased;
                mDAContactSupportOverlay = null;
            }
        }

        private void DAContactSupportOverlay_OnOK(object sender, EventArgs e)
        {
            string supportSheetUri = null;
            // The support page is chosen only by whether the UI language is Japanese; every other
            // language gets the same page.
            if (IsJapanese())
            {
                supportSheetUri = "https://members-jp.example/jp/support/repair/g001.php?ct=20";
            }
            else
            {
                supportSheetUri = "http://world.example/support/changecountry/";
            }
            Device.OpenUri(new Uri(supportSheetUri));
        }

        private void DAContactSupportOverlay_OnCancel(object sender, EventArgs e)
        {
            // Cancel notifies the model that this overlay closed and leaves hiding to the other
            // paths.
            App.Model.NotifyDAContactSupportOverlayClose();
        }

        private void DAContactSupportOverlay_OnErased(object sender, EventArgs e)
        {
            //do nothing
        }
        #endregion

        #region DAMagneticEnvironment
        public void ShowDAMagneticEnvironmentOverlay()
        {
            //Hide The Popup if showing.
            HideDAMagneticEnvironmentOverlay();

            if (mDAMagneticEnvironmentOverlay == null)
            {
                // The connection state is read once here and passed to the overlay. Later
                // disconnects reach the overlay only through
                // DisconnectDAMagneticEnvironmentOverlay.
                mDAMagneticEnvironmentOverlay = new DAMagneticEnvironmentOverlay(App.Model.IsConnected, null);
                var margin = DordarioNavigationPage.ContentsAreaMargin;
                Rectangle vBounds = new Rectangle(margin.Left, margin.Top + DordarioViewConstants.STATUS_BAR_HEIGHT, Navigation.Width - margin.HorizontalThickness, Navigation.Height - margin.VerticalThickness - DordarioViewConstants.STATUS_BAR_HEIGHT);

                //Show the overlay.
                mDAMagneticEnvironmentOverlay.WidthRequest = vBounds.Width;
                mDAMagneticEnvironmentOverlay.HeightRequest = vBounds.Height;
                AbsoluteLayout.SetLayoutBounds(mDAMagneticEnvironmentOverlay, vBounds);
                mDAMagneticEnvironmentOverlay.BackgroundSource = DAOverlayBackgroundImage;
                mDAMagneticEnvironmentOverlay.ShowEvent = new EventHandler(DAMagneticEnvironmentOverlay_ShowEvent);
                mDAMagneticEnvironmentOverlay.HideEvent = new EventHandler(DAMagneticEnvironmentOverlay_HideEvent);

                mDAMagneticEnvironmentOverlay.OnOK += DAMagneticEnvironmentOverlay_OnOk;
                mDAMagneticEnvironmentOverlay.OnCancel += DAMagneticEnvironmentOverlay_OnCancel;
                mDAMagneticEnvironmentOverlay.OnErased += DAMagneticEnvironmentOverlay_OnErased;
                Navigation.ShowOverlay(mDAMagneticEnvironmentOverlay);


                // Records PossibilityOfMagneticInfluence in the DA history each time the overlay
                // is created.
                AppSettings.Instance.AddDAHistory(CreateWatchIdentifier(), CreateWatchDateTimeNow(), DAHistory.DisplayType.PossibilityOfMagneticInfluence);
            }
        }

        public void HideDAMagneticEnvironmentOverlay()
        {
            if (mDAMagneticEnvironmentOverlay != null)
            {
                Navigation.HideOverlay(mDAMagneticEnvironmentOverlay);
                mDAMagneticEnvironmentOverlay = null;
            }
        }

        public void DisconnectDAMagneticEnvironmentOverlay()
        {
            // Disables the buttons of the open overlay without hiding it. When no overlay is
            // tracked, nothing happens.
            if (mDAMagneticEnvironmentOverlay != null)
            {
                mDAMagneticEnvironmentOverlay.ButtonEnable = false;
            }
        }

        private void DAMagneticEnvironmentOverlay_OnOk(object sender, EventArgs e)
        {

            // SupportMagneticField opens a language-dependent support page. Any other ClickedNext
            // value is treated as closing: the model is told the magnetic field overlay was
            // closed, and the hand adjustment page for the connected watch's model is then pushed.
            if (mDAMagneticEnvironmentOverlay.ClickedNext == (int)DAMagneticEnvironmentOverlay.ClickedNextType.SupportMagneticField)
            {
                string supportSheetUri = null;
                if (IsJapanese())
                {
                    supportSheetUri = "http://support-jp.example/information.php?cid=002&pid=1295";
                }
                else
                {
                    supportSheetUri = "http://support-global.example/en/support/answer.php?cid=009001014002&qid=51557&num=4";
                }
                Device.OpenUri(new Uri(supportSheetUri));
            }
            else
            {
                //ClosedMagneticField
                App.Model.SetToCloseMagneticField();

                // With no connected watch, only the model update happens and no page is pushed.
                IWatch watch = App.Model.ConnectingWatch;

                if (watch != null)
                {
                    AdjustHandsetPage page = AdjustHandsetPage.Create(watch.WatchModel);
                    Navigation.Push(page, true, null, null, false);
                    return;
                }
            }

        }

        private void DAMagneticEnvironmentOverlay_OnCancel(object sender, EventArgs e)
        {
            // Cancel records the close in the model, the same as the non-support OK path, but
            // pushes no page.
            App.Model.SetToCloseMagneticField();
        }

        private void DAMagneticEnvironmentOverlay_OnErased(object sender, EventArgs e)
        {
            //do nothing
        }

        private void DAMagneticEnvironmentOverlay_ShowEvent(object sender, EventArgs e)
        {
            // Same as the other DA overlays: animations are aborted and interaction is turned back
            // on once the overlay is shown.
            AbortAllAnimations();
            Navigation.IsUserInteractionEnable = true;
        }

        private void DAMagneticEnvironmentOverlay_HideEvent(object sender, EventArgs e)
        {
            // Detaches every handler and clears the field, so the next
            // ShowDAMagneticEnvironmentOverlay starts from an empty field.
            if (mDAMagneticEnvironmentOverlay != null)
            {
                mDAMagneticEnvironmentOverlay.ShowEvent = null;
                mDAMagneticEnvironmentOverlay.HideEvent = null;
                mDAMagneticEnvironmentOverlay.OnOK -= DAMagneticEnvironmentOverlay_OnOk;
                mDAMagneticEnvironmentOverlay.OnCancel -= DAMagneticEnvironmentOverlay_OnCancel;
                mDAMagneticEnvironmentOverlay.OnErased -= DAMagneticEnvironmentOverlay_OnErased;
                mDAMagneticEnvironmentOverlay = null;
            }
        }


        #endregion
        private string CreateWatchIdentifier()
        {
            // Chooses the current watch while connected and otherwise the last connected one. The
            // chosen watch is dereferenced directly, so one of them must exist before a DA overlay
            // is shown.
            if (App.Model.IsConnected)
            {
                return BLEManager.Instance.ConnectingWatch.Identifier;
            }
            else
            {
                return BLEManager.Instance.LastConnectedWatch.Identifier;
            }
        }
        private DateTime CreateWatchDateTimeNow()
        {
            // History entries are stamped with the watch's own time from HTCityTimeInfo, not with
            // the phone clock. The watch is chosen the same way as for the identifier.
            if (App.Model.IsConnected)
            {
                return BLEManager.Instance.ConnectingWatch.HTCityTimeInfo.DateTime;
            }
            else
            {
                return BLEManager.Instance.LastConnectedWatch.HTCityTimeInfo.DateTime;
            }
        }

        #region NetworkError
        public void ShowNetworkErrorOverlay()
        {
            //Hide The Popup if showing.
            HideNetworkErrorOverlay();

            if (mNetworkErrorOverlay == null)
            {
                mNetworkErrorOverlay = new NetworkErrorOverlay();
                mNetworkErrorOverlay.OnCancel += NetworkErrorOverlay_OnCancel;
                mNetworkErrorOverlay.OnOK += NetworkErrorOverlay_OnOk;
                Navigation.ShowOverlay(mNetworkErrorOverlay);
            }
        }

        private void NetworkErrorOverlay_OnOk(object sender, EventArgs e)
        {
            // Only the OK handler is detached, and the field stays set. HideNetworkErrorOverlay
            // later detaches the rest and hides the overlay, and both buttons lead back through
            // OnBackButtonPressed.
            mNetworkErrorOverlay.OnOK -= NetworkErrorOverlay_OnOk;
            OnBackButtonPressed();
        }

        private void NetworkErrorOverlay_OnCancel(object sender, EventArgs e)
        {
            // Mirrors the OK path: only the cancel handler is detached before the back action
            // runs.
            mNetworkErrorOverlay.OnCancel -= NetworkErrorOverlay_OnCancel;
            OnBackButtonPressed();
        }

        public void HideNetworkErrorOverlay()
        {
            if (mNetworkErrorOverlay != null)
            {
                // Removing a handler that is already gone does nothing, so this is correct after
                // either button handler has run.
                mNetworkErrorOverlay.OnOK -= NetworkErrorOverlay_OnOk; ;
                mNetworkErrorOverlay.OnCancel -= NetworkErrorOverlay_OnCancel;
                Navigation.HideOverlay(mNetworkErrorOverlay);
                mNetworkErrorOverlay = null;
            }
        }

        #endregion
        /// <summary>
        /// Visual Page content enabled or no.
        /// </summary>
        public virtual bool IsVisiblePageContent
        {
            get
            {
                // Reads only the content's visibility. The setter also changes the navigation bar
                // buttons, but the getter does not check them.
                return Content.IsVisible;
            }
            set
            {
                // Each part is null-checked separately, so pages without content or without a left
                // or right button can still toggle the parts they have.
                if (Content != null)
                {
                    this.Content.IsVisible = value;
                }
                if (NavigationBar.RightButton != null)
                {
                    NavigationBar.RightButton.IsVisible = value;
                }
                if (NavigationBar.LeftButton != null)
                {
                    NavigationBar.LeftButton.IsVisible = value;
                }
            }
        }
        #region SettingsButton
        /// <summary>
        /// Settingses the navigation enabled.
        /// </summary>
        /// <value><c>true</c> if settings navigation enabled; otherwise, <c>false</c>.</value>
        public bool SettingsNavigationEnabled
        {
            get
            {
                return mSettingsNavigationEnabled;
            }
            set
            {
                //Check for an existing event handler and remove it.
                if (mSettingsNavigationHandler != null)
                {
                    // The previous handler is always removed first, so setting true twice leaves
                    // exactly one handler attached to RightButtonTapped.
                    NavigationBar.RightButtonTapped -= mSettingsNavigationHandler;
                    mSettingsNavigationHandler = null;
                }
                //Check if we want to enable or disable the button.
                if (value == true)
                {
                    //Set the correct image for the button.
                    NavigationBar.RightImage = AppConstants.BARBUTTON_SETTINGS;
                    //Handle the callback when clicked.
                    mSettingsNavigationHandler = (sender, e) => OnSettingsNavigationClicked();
                    // The handler calls the virtual OnSettingsNavigationClicked, so subclasses can
                    // change where the settings button leads.
                    NavigationBar.RightButtonTapped += mSettingsNavigationHandler;
                }
                else
                {
                    // Disabling clears the right-button image. The handler was already removed
                    // above.
                    NavigationBar.RightImage = null;
                }
                mSettingsNavigationEnabled = value;
            }
        }
        protected virtual void OnSettingsNavigationClicked()
        {
            var page = new SettingsPage();
            // Each tap creates a new SettingsPage and pushes it with the same arguments that the
            // DA magnetic OK path uses for its push.
            Navigation.Push(page, true, null, null, false);
        }

        #endregion

        #region GarrezoAppContentPage の初期化処理
        /// <summary>
        /// Raises the appearing finished event.
        /// </summary>
        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            // Each time a page finishes appearing, the connected watch, if any, is asked to keep
            // its connection.
            KeepConnection();

            // AnalyticsTracker
            String vTitle = ScreenNameForAnalytics;
            // ScreenNameForAnalytics falls back to the type name, so this check skips tracking
            // only when a subclass overrides it to return a blank name.
            if (!String.IsNullOrWhiteSpace(vTitle))
            {
                SendScreenTracker(ScreenNameForAnalytics);
            }

            mOriginalStatusBarBackgroundColor = Navigation.StatusBarBackgroundColor;
        }


        /// <summary>
        /// Raises the disappearing started event.
        /// </summary>
        protected override void OnDisappearingStarted()
        {
            // Only the Bluetooth overlays are hidden when the page starts to disappear. The DA,
            // network error and location permission overlays stay as they are.
            base.OnDisappearingStarted();

            //Final-up
            HideBtOffPopup();
            HideBtRebootOverlay();
            HideBtDisconnectOverlay();
        }
        protected virtual String ScreenNameForAnalytics
        {
            get
            {
                // A blank title falls back to the runtime class name. For example, a subclass
                // named SettingsPage with an empty Title is tracked as "SettingsPage".
                if (String.IsNullOrWhiteSpace(Title))
                {
                    return GetType().Name;
                }

                return Title;
            }
        }

        /// <summary>
        /// Sends the screen tracker.
        /// </summary>
        /// <param name="screenName">Screen name.</param>
        protected static void SendScreenTracker(string screenName)
        {
            // The same screen name is sent to two analytics targets, and the second call passes
            // null as its extra argument.
            Analytics.Instance.SendScreenTracker(screenName);
            Analytics.Instance.SendScreenTrackerToFirebase(screenName, null);
        }



        #endregion

        #region Utility

        #region 画面描画抑止の制御

        /// <summary>
        /// 表示を抑止しているか否かを判定する
        /// </summary>
        /// <value><c>true</c> if this instance is user interaction enable; otherwise, <c>false</c>.</value>
        public bool IsUserInteractionEnable
        {
            set
            {
                // The change is applied only while the page state is ENABLED. In any other state
                // the value is dropped and only a debug log is written, while the getter still
                // reports the navigation's value.
                if (State == PageState.ENABLED)
                {
                    Navigation.IsUserInteractionEnable = value;
                }
                else
                {
                    Log.Debug(GetType().Name, "failed to control user interaction. invalid state.");
                }
            }

            get
            {
                return Navigation.IsUserInteractionEnable;
            }
        }
        /// <summary>
        /// The is foreground page.
        /// </summary>
        /// <value><c>true</c> if is foreground page; otherwise, <c>false</c>.</value>
        public bool IsForegroundPage
        {
            get
            {
                // The page counts as foreground when it is the last page in the navigation stack.
                // With 3 pages, only the page at index 2 returns true.
                return (Navigation.PageIndex(this) == Navigation.CountPages - 1);
            }
        }
        #endregion

        #region 思い出のレスポンスで、リターンコードに応じて警告を出す

        /// <summary>
        /// Displaies the read response alert.
        /// </summary>
        /// <returns>The read response alert.</returns>
        /// <param name="aResult">A result.</param>
        protected async Task<bool> DisplayReadResponseAlert(GattResult aResult)
        {

            string vContents = null;
            bool ret = false;
            // Success returns true with no alert. Failed shows the retry text and MovingHand shows
            // the please-wait text, and both return false. Any other result returns false without
            // an alert.
            switch (aResult)
            {
                case GattResult.Success:
                    ret = true;
                    break;

                //思い出データが読み出せない
                case GattResult.Failed:

                    vContents = AppResources.retry;
                    break;

                //リモートデバイスが思い出データの送信要求を受けられる状態ではない
                case GattResult.MovingHand:

                    vContents = AppResources.please_wait;
                    break;

            }

            if (vContents != null)
            {
                // The alert is awaited, so callers resume only after it is dismissed. The title is
                // empty and the button label is the literal "OK".
                await DisplayAlert(String.Empty, vContents, "OK");
            }
            return ret;
        }

        /// <summary>
        /// Displaies the write response alert.
        /// </summary>
        /// <returns>The write response alert.</returns>
        /// <param name="aResult">A result.</param>
        protected async Task<bool> DisplayWriteResponseAlert(GattResult aResult)
        {
            string vContents = null;
            bool ret = false;
            // Unlike the read variant, Success also shows an alert, the completed message, before
            // returning true. Failed and MovingHand return false after their message, and other
            // results return false silently.
            switch (aResult)
            {
                case GattResult.Success:

                    vContents = AppResources.setting_completed;
                    ret = true;
                    break;

                //思い出データが更新できない
                case GattResult.Failed:

                    vContents = AppResources.unable_to_complete_setting;
                    break;

                //リモートデバイスが思い出データの受け取りを受けられる状態ではない
                case GattResult.MovingHand:

                    vContents = AppResources.please_wait;
                    break;

            }

            if (vContents != null)
            {
                await DisplayAlert(String.Empty, vContents, "OK");
            }
            return ret;
        }
        #endregion

        #region Animation
        /// <summary>
        /// Pages the fade out animation.
        /// </summary>
        /// <returns>The fade out animation.</returns>
        /// <param name="aPageFrom">A page from.</param>
        /// <param name="aPageTo">A page to.</param>
        /// <param name="aBGFrom">A BG from.</param>
        /// <param name="aBGTo">A BG to.</param>
        /// <param name="aNavigation">A navigation.</param>
        /// <param name="aImmediate">If set to <c>true</c> a immediate.</param>
        protected Animation PageFadeOutAnimation(DordarioContentPage aPageFrom, DordarioContentPage aPageTo, View aBGFrom, View aBGTo, DordarioNavigationPage aNavigation, bool aImmediate)
        {
            // Every child spans 0 to 1 of the parent, so all fades run at the same time. Nothing
            // here starts the animation; the caller must commit it.
            Animation out_animation = new Animation();

            // The background cross-fade is added only when both backgrounds are given. The target
            // background fades from 0 to 1, and the source background is set to 0 when that child
            // finishes.
            if (aBGFrom != null && aBGTo != null)
            {
                out_animation.Add(0, 1, new Animation((Action<Double>)(v =>
                {
                    aBGTo.Opacity = v;
                })
                , 0, 1, Easing.Linear
                , () =>
                {
                    aBGFrom.Opacity = 0;
                }) // end Animation
                                    );

                // Starting values are set now, not when the animation is committed, so both
                // backgrounds are already in their start state before the first frame.
                aBGFrom.Opacity = 1;
                aBGTo.Opacity = 0;
                aBGTo.TranslationX = 0;
                aBGTo.IsVisible = true;
            }

            // The source page content and navigation bar fade from 1 to 0 while the target page's
            // content and bar fade from 0 to 1.
            out_animation.Add(0, 1, new Animation((Action<Double>)(v =>
            {
                aPageFrom.PageContent.Opacity = v;
            })
            , 1, 0, Easing.Linear)
                                );
            out_animation.Add(0, 1, new Animation((Action<Double>)(v =>
            {
                aPageFrom.NavigationBar.Content.Opacity = v;
            })
            , 1, 0, Easing.Linear)
                                );

            out_animation.Add(0, 1, new Animation((Action<Double>)(v =>
            {
                aPageTo.PageContent.Opacity = v;
            })
            , 0, 1, Easing.Linear)
                                );
            out_animation.Add(0, 1, new Animation((Action<Double>)(v =>
            {
                aPageTo.NavigationBar.Content.Opacity = v;
            })
            , 0, 1, Easing.Linear)
                                );

            // The target page is made visible at opacity 0, and its translations and animation
            // positions are reset to 0, so it sits in place and only fades in.
            aPageTo.PageContent.Opacity = 0;
            aPageTo.PageContent.IsVisible = true;
            aPageTo.NavigationBar.Content.Opacity = 0;
            aPageTo.NavigationBar.Content.IsVisible = true;
            aPageTo.NavigationBar.AnimationPosition = 0;
            aPageTo.PageContent.TranslationX = 0;
            aPageTo.NavigationBar.Content.TranslationX = 0;
            aPageTo.PageContent.AnimationPosition = 0;


            return out_animation;
        }

        /// <summary>
        /// Slides up animation.
        /// </summary>
        /// <returns>The up animation.</returns>
        /// <param name="page_from">Page from.</param>
        /// <param name="page_to">Page to.</param>
        /// <param name="bg_from">Bg from.</param>
        /// <param name="bg_to">Bg to.</param>
        /// <param name="navigation">Navigation.</param>
        /// <param name="immediate">If set to <c>true</c> immediate.</param>
        public static Animation SlideUpAnimation(DordarioContentPage page_from, DordarioContentPage page_to, View bg_from, View bg_to, DordarioNavigationPage navigation, bool immediate)
        {
            Animation vAnimation = new Animation();

            // The slide distance is the navigation height. With a height of 800, the target starts
            // at TranslationY 800 and eases with CubicOut to 0.
            Double vHeight = navigation.Height;

            if (bg_to != null)
            {
                // When a target background is given, it starts one screen height down at full
                // opacity and slides up together with the page.
                bg_to.TranslationX = 0;
                bg_to.TranslationY = vHeight;
                bg_to.Opacity = 1;
                vAnimation.Add(0, 1, new Animation((Action<Double>)(v =>
                {
                    bg_to.TranslationY = v;
                })
                , vHeight, 0, Easing.CubicOut)
                                    );
            }
            // The target's content and navigation bar start off-screen below and are made visible
            // before the animation runs. The source page is not animated by this method.
            page_to.PageContent.AnimationPosition = 0;
            page_to.PageContent.TranslationY = vHeight;
            page_to.NavigationBar.Content.TranslationY = vHeight;

            page_to.PageContent.IsVisible = true;
            page_to.NavigationBar.Content.IsVisible = true;
            vAnimation.Add(0, 1, new Animation((Action<Double>)(v =>
            {
                page_to.PageContent.TranslationY = v;
                page_to.NavigationBar.Content.TranslationY = v;
            })
            , vHeight, 0, Easing.CubicOut)
                                );

            return vAnimation;
        }


        /// <summary>
        /// Pages the slide down animation.
        /// </summary>
        /// <returns>The slide down animation.</returns>
        /// <param name="page_from">Page from.</param>
        /// <param name="page_to">Page to.</param>
        /// <param name="bg_from">Bg from.</param>
        /// <param name="bg_to">Bg to.</param>
        /// <param name="navigation">Navigation.</param>
        /// <param name="immediate">If set to <c>true</c> immediate.</param>
        protected Animation PageSlideDownAnimation(DordarioContentPage page_from, DordarioContentPage page_to, View bg_from, View bg_to, DordarioNavigationPage navigation, bool immediate)
        {
            Animation vAnimation = new Animation();

            // The source background slides down with the page only when both backgrounds are
            // given. The target background is placed at 0, visible and opaque, so it is uncovered
            // as the source background moves away.
            if (bg_from != null && bg_to != null)
            {
                bg_from.TranslationY = 0;
                bg_to.TranslationX = 0;
                bg_to.TranslationY = 0;
                bg_to.Opacity = 1;
                bg_to.IsVisible = true;
                vAnimation.Add(0, 1, new Animation((Action<Double>)(v =>
                {
                    bg_from.TranslationY = v;
                })
                , 0, Navigation.Height, Easing.CubicOut)
                                    );
            }


            // The target page stays in place at TranslationY 0. The source page content and
            // navigation bar move from 0 down to the page's own Navigation.Height, uncovering the
            // target page.
            page_to.PageContent.TranslationY = 0;
            page_to.PageContent.AnimationPosition = 0;
            page_to.PageContent.IsVisible = true;
            page_to.NavigationBar.Content.IsVisible = true;

            vAnimation.Add(0, 1, new Animation((Action<Double>)(y =>
            {
                page_from.PageContent.TranslationY = y;
                page_from.NavigationBar.Content.TranslationY = y;
            })
            , 0, Navigation.Height, Easing.CubicOut)
                                );

            return vAnimation;
        }	// end PageSlideDownAnimation display
        #endregion

        #region Watch

        /// <summary>
        /// Images the of watch model.
        /// </summary>
        /// <returns>The of watch model.</returns>
        /// <param name="aWatchModel">A watch model.</param>
        public static string ImageOfWatchModel(WatchModel aWatchModel)
        {
            string ret = string.Empty;

            // Every model gets the same icon resource name.
            ret = "cmn_cell_icon_watch";

            return ret;
        }

        /// <summary>
        /// Converts the name of the model.
        /// </summary>
        /// <returns>The model name.</returns>
        /// <param name="aModelName">A model name.</param>
        public static String ConvertModelName(String aModelName)
        {
            // Removes every occurrence of the literal prefix together with its trailing space,
            // wherever it appears in the string. A null argument throws.
            return aModelName.Replace("CASIO ", "");
        }
        #endregion
        /// <summary>
        /// Determines whether this instance is japanese.
        /// </summary>
        /// <returns><c>true</c> if this instance is japanese; otherwise, <c>false</c>.</returns>
        public static bool IsJapanese()
        {
            // Uses the UI culture's neutral language, so "ja-JP" gives "ja" and returns true. The
            // DA handlers use this result to choose support addresses.
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_JAPANESE);
        }
        public static bool IsEnglish()
        {
            // The same exact comparison as IsJapanese, made against the English code.
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_ENGLISH);
        }
        public static bool IsSpain()
        {

            // The If/return form gives the same result as returning the comparison directly; the
            // helpers that follow use the same pattern for their codes.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_SPAIN) == true)
            {
                return true;
            }

            return false;
        }

        public static bool IsFrance()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_FRANCE) == true)
            {
                return true;
            }
            return false;
        }

        public static bool IsRussian()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_RUSSIAN) == true)
            {
                return true;
            }
            return false;
        }

        public static bool IsItaliano()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_ITALIANO) == true)
            {
                return true;
            }
            return false;
        }

        public static bool IsPortuguese()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_PORTUGUESE) == true)
            {
                return true;
            }
            return false;
        }

        public static bool IsDeutsch()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals(GarrezoAppPage.ISO639_1_DEUTSCH) == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the line code.
        /// </summary>
        /// <returns>The line code.</returns>
        /// <param name="aText">A text.</param>
        public static string ReplaceLineCode(string aText)
        {
            string ret = aText;

            // On iOS and on platforms other than Android, the text is returned unchanged.
            if (Device.RuntimePlatform == Device.iOS)
            {
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                // On Android every carriage return is removed, so "a\r\nb" becomes "a\nb". A null
                // aText throws here, but not on iOS.
                ret = aText.Replace("\r", string.Empty);

            }

            return ret;
        }

        /// <summary>
        /// Keepes the connection.
        /// </summary>
        public void KeepConnection()
        {
            var watch = BLEManager.Instance.ConnectingWatch;
            // If no watch is connected, nothing happens.
            watch?.KeepConnection();
        }
        /// <summary>
        /// Fits the size of the font.
        /// </summary>
        /// <param name="aLabel">A label.</param>
        /// <param name="aWidth">A width.</param>
        /// <param name="aMaxLine">A max line.</param>
        /// <param name="aMinimumFontSize">A minimum font size.</param>
        /// <param name="aEllipsize">If set to <c>true</c> a ellipsize.</param>
        public static void FitFontSize(DordarioLabel aLabel, Double aWidth, Int32 aMaxLine, Double aMinimumFontSize, bool aEllipsize)
        {
            IDependencyUtils vUtils = DependencyService.Get<IDependencyUtils>();

            // Stays -1 when the loop body never runs, which happens when the current size is
            // already below the minimum. In that case no ellipsis is applied.
            Int32 vLines = -1;
            Int32 vPreFontSize = (Int32)aLabel.FontSize;
            // Starts from the current font size truncated to an integer and shrinks it by 1 each
            // step. A fractional minimum such as 10.5 makes 11 the smallest size tried.
            for (Int32 vFontSize = vPreFontSize; vFontSize >= aMinimumFontSize; vFontSize--)
            {
                aLabel.FontSize = vFontSize;
                // A width of -1 measures a single unwrapped line. The second measurement wraps at
                // aWidth, and the line spacing extra for aMaxLine lines is subtracted from it.
                Double vOneLineHeight = vUtils.GetHeight2(aLabel, -1);
                Double vTextHeight = vUtils.GetHeight2(aLabel, aWidth) - aLabel.LineSpacingExtra * aMaxLine;
                // For example, a one-line height of 20 and a wrapped height of 65 with no extra
                // spacing give ceiling(3.25) = 4 lines. With aMaxLine 3 the size shrinks again; at
                // a wrapped height of 60 the result is exactly 3 and the loop stops.
                vLines = (Int32)Math.Ceiling(vTextHeight / vOneLineHeight);
                if (vLines <= aMaxLine)
                {
                    break;
                }
            }

            if (aEllipsize)
            {
                // If no size fits, the label stays at the last size tried and is capped with an
                // end ellipsis. MaxLines is not reset when the text does fit.
                if (vLines > aMaxLine)
                {
                    aLabel.MaxLines = aMaxLine;
                    aLabel.Ellipsize = DordarioLabel.DordarioLabelTruncate.END;
                }
            }
        }

        #region Location Setting

        protected void CheckLocationPermission()
        {
            var vUtils = DependencyService.Get<IDependencyUtils>();
            // The alert is built only when the permission check fails and no permission alert is
            // already tracked, so repeated calls show at most one.
            if (!vUtils.IsSetLocationPermission() && this.mAlertOverlay == null)
            {
                this.mAlertOverlay = new AlertOverlay();
                this.mAlertOverlay.Description = AppResources.to_use_this_app_you_need_to_turn_the_location;
                this.mAlertOverlay.LeftButtonMessage = AppResources.cancel;
                this.mAlertOverlay.RightButtonMessage = AppResources.ok;
                AbsoluteLayout.SetLayoutFlags(this.mAlertOverlay, AbsoluteLayoutFlags.None);
                // The overlay is placed with absolute, unflagged bounds covering the whole
                // navigation. Its content is laid out for that size before it is shown.
                AbsoluteLayout.SetLayoutBounds(this.mAlertOverlay, new Rectangle(0, 0, Navigation.Width, Navigation.Height));
                this.mAlertOverlay.LayoutContent(Navigation.Width, Navigation.Height);
                Navigation.ShowOverlay(this.mAlertOverlay);

                // Cancel hides the alert and opens the app's settings details. These handlers are
                // lambdas and are never detached, so each one checks the field before hiding.
                this.mAlertOverlay.OnCancel += (object sender, EventArgs e) =>
                {
                    if (this.mAlertOverlay != null)
                    {
                        Navigation.HideOverlay(this.mAlertOverlay);
                        vUtils.LaunchApplicationDetailsSettings();
                    }
                    mAlertOverlay = null;
                };

                // OK only hides the alert and clears the field, so a later CheckLocationPermission
                // call can show it again if the permission is still not set.
                this.mAlertOverlay.OnOK += (object sender, EventArgs e) =>
                {
                    if (this.mAlertOverlay != null)
                    {
                        Navigation.HideOverlay(this.mAlertOverlay);
                    }
                    mAlertOverlay = null;
                };

                // When the overlay reports it has been erased, only the field is cleared; the
                // overlay is not hidden again.
                this.mAlertOverlay.OnErased += (object sender, EventArgs e) =>
                {
                    mAlertOverlay = null;
                };
            }
        }

        protected void HideLocationPermission()
        {
            // Hides and forgets any tracked permission alert. The lambda handlers stay attached,
            // but they find a null field and skip hiding.
            if (this.mAlertOverlay != null)
            {
                if (this.mAlertOverlay != null)
                {
                    Navigation.HideOverlay(this.mAlertOverlay);
                }
                this.mAlertOverlay = null;
            }
        }

        #endregion

        #endregion

    }
}
