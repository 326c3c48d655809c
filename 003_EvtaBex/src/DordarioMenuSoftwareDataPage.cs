/*
 * Builds the Air Data settings page, which shows the download server, a test-server switch, an
 * auto-update switch with the next scheduled time, a manual update button, and one row per
 * air-data watch model. OnAppearingStarted builds the whole view each time the page appears. It
 * also subscribes OnCityDataUpdated to the shared AirDataManager, and OnDisappearingStarted
 * removes that subscription again. Pressing the update button shows a loading overlay and swaps
 * that handler for Data_OnSoftwareUpdatedResponse. That handler picks a result message, hides the
 * overlay and swaps the handlers back. UpdateLabels copies the manager's server and next-update
 * time into two labels that only exist after the page has been built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex {
    public class DordarioMenuSoftwareDataPage : GarrezoAppPage {
        private const string TEXT_START_UPDATE = "Start Update";
        private const string TEXT_DOWNLOAD_SERVER = "Download Server";
        private const string TEXT_USE_TEST_SERVER = "Use test server";
        private const string TEXT_ENABLED_AUTO_UPDATE = "Auto update air data";
        private const string TEXT_NEXT_AUTO_UPDATE_TIME = "Next auto update time";

        /// <summary>
        /// Created in OnAppearingStarted and written by UpdateLabels, so UpdateLabels must not run
        /// before the page has appeared.
        /// </summary>
        private Label mDownloadServer;
        private Label mNextAutoUpdateTime;

        /// <summary>
        /// Shared singleton: the switches write straight into it, and its OnDataUpdated event
        /// drives the alerts and label refreshes on this page.
        /// </summary>
        private readonly AirDataManager mAirDataManager = AirDataManager.Instance;

        /// <summary>
        /// Despite the name, this holds the ja-JP culture, and UpdateLabels formats the next
        /// auto-update time with it.
        /// </summary>
        private readonly CultureInfo CULTUREINFO_US = new CultureInfo("ja-JP");

        /// <summary>
        /// Non-null only while a manual update is in progress; the click handler sets it, and the
        /// response handler or page disappearance clears it.
        /// </summary>
        private LoadingOverlay mLoadingOverlay;

        /// <summary>
        /// Margins applied by hand to the start-update row, which sets its own padding and height
        /// instead of using the single-cell style.
        /// </summary>
        private const int RIGHTMARGIN = 15;
        private const int LEFTMARGIN = 15;

        private const int LINEHEIGHT = 45;

        public DordarioMenuSoftwareDataPage() {
            Title = "Air Data";
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// The content is rebuilt from scratch on every appearance, so the label fields always
        /// point to the controls currently on screen.
        /// </summary>
        protected override void OnAppearingStarted() {
            base.OnAppearingStarted();
            var theme = App.Model.AppTheme();

            var mainStack = new StackLayout {
                Spacing = 0
            };
            mainStack.Children.Add(new BoxView {
                Style = SettingsStyle.SettingGroupNoTitleStyle()
            });
            mainStack.Children.Add(new DordarioSeparator());

            var forms = new StackLayout {
                Style = SettingsStyle.SettingGroupStyle(theme)
            };

            // Download Server
            var downloadServerLabel = new DordarioLabel {
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = TEXT_DOWNLOAD_SERVER
            };
            // Status label filled by UpdateLabels rather than here.
            mDownloadServer = new DordarioLabel {
                Style = SettingsStyle.SettingCellStatusStyle(),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT)
            };

            var setupStack = new StackLayout {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL)
            };
            setupStack.Children.Add(downloadServerLabel);
            setupStack.Children.Add(mDownloadServer);

            forms.Children.Add(setupStack);
            forms.Children.Add(new DordarioSeparator {
                Style = SettingsStyle.SettingLineSeparatorStyle()
            });

            var testServerLabel = new DordarioLabel {
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = TEXT_USE_TEST_SERVER
            };
            var testServerSwitch = new DordarioSwitch {
                VerticalOptions = LayoutOptions.Center,
                IsToggled = mAirDataManager.UseTestServer,
            };
            // The setting is written to the manager as soon as the switch flips; nothing on the
            // page is refreshed afterwards.
            testServerSwitch.Toggled += (sender, e) => {
                mAirDataManager.UseTestServer = e.Value;
            };
            var testServerSetupStack = new StackLayout {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL)
            };
            testServerSetupStack.Children.Add(testServerLabel);
            testServerSetupStack.Children.Add(testServerSwitch);
            forms.Children.Add(testServerSetupStack);

            forms.Children.Add(new DordarioSeparator {
                Style = SettingsStyle.SettingLineSeparatorStyle()
            });

            var autoUpdateLabel = new DordarioLabel {
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = TEXT_ENABLED_AUTO_UPDATE
            };
            var autoUpdateSwitch = new DordarioSwitch {
                VerticalOptions = LayoutOptions.Center,
                IsToggled = mAirDataManager.EnabledAutoUpdate,
            };
            // Changing auto-update may change the next scheduled time, so the labels are refreshed
            // right after the manager is updated.
            autoUpdateSwitch.Toggled += (sender, e) => {
                mAirDataManager.EnabledAutoUpdate = e.Value;
                UpdateLabels();
            };
            var autoUpdateSetupStack = new StackLayout {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL)
            };
            autoUpdateSetupStack.Children.Add(autoUpdateLabel);
            autoUpdateSetupStack.Children.Add(autoUpdateSwitch);
            forms.Children.Add(autoUpdateSetupStack);

            forms.Children.Add(new DordarioSeparator {
                Style = SettingsStyle.SettingLineSeparatorStyle()
            });

            var nextAutoUpdateTimeLabel = new DordarioLabel {
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = TEXT_NEXT_AUTO_UPDATE_TIME
            };
            // Filled by UpdateLabels with the manager's NextAutoUpdateTime.
            mNextAutoUpdateTime = new DordarioLabel {
                Style = SettingsStyle.SettingCellStatusStyle(),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT)
            };
            var nextAutoUpdateTimeSetupStack = new StackLayout {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL)
            };
            nextAutoUpdateTimeSetupStack.Children.Add(nextAutoUpdateTimeLabel);
            nextAutoUpdateTimeSetupStack.Children.Add(mNextAutoUpdateTime);

            forms.Children.Add(nextAutoUpdateTimeSetupStack);

            forms.Children.Add(new DordarioSeparator {
                Style = SettingsStyle.SettingLineSeparatorStyle()
            });

            // Start Update
            var startUpdateLabel = new DordarioLabel {
                AutomationId = "ATLabel_WatchSoftwareUpdate",
                Style = SettingsStyle.SettingCellNameStyle(),
                Margin = new Thickness(LEFTMARGIN,0,0,0),
                Text = AppResources.watch_software_data_update
            };
            var startUpdateButton = new DordarioImageButton {
                AutomationId = "ATButton_WatchSoftwareUpdate",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0,0,RIGHTMARGIN,0),
                Source = "cmn_cell_icon_reload"
            };
            // Each click creates a new overlay and stores it in mLoadingOverlay, which
            // Data_OnSoftwareUpdatedResponse and OnDisappearingStarted later hide.
            startUpdateButton.Clicked += (s, a) => {
                mLoadingOverlay = new LoadingOverlay();
                Navigation.ShowOverlay(mLoadingOverlay);

                // Collects every AirData value for which the conditions below hold; the None
                // checks decide which values are left out.
                var watchTypes = new HashSet<AirData>();
                foreach (AirData elem in Enum.GetValues(typeof(AirData))) {
                    if (!(elem == AirData.None || elem == AirData.None)) {
                        if (!(elem == AirData.None && Xamarin.Forms.Device.RuntimePlatform == Device.Android)) {
                            watchTypes.Add(elem);
                        }
                    }
                }
                // The update is started before the handlers are swapped.
                mAirDataManager.StartUpdate(watchTypes);
                // Replaces the general handler with the update-response handler, so an update
                // result gives one localized alert rather than the raw result alert. The response
                // handler later puts the general handler back.
                mAirDataManager.OnDataUpdated -= OnCityDataUpdated; 
                mAirDataManager.OnDataUpdated += Data_OnSoftwareUpdatedResponse;
            };

            // Fixed LINEHEIGHT height stands in for the cell style the other rows use.
            var startUpdateLayout = new StackLayout {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = LINEHEIGHT,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children = {
                    startUpdateLabel,
                    startUpdateButton
                }
            };
            forms.Children.Add(startUpdateLayout);

            forms.Children.Add(new DordarioSeparator());

            mainStack.Children.Add(forms);

            mainStack.Children.Add(new BoxView {
                Style = SettingsStyle.SettingGroupNoTitleStyle()
            });

            var listStack = new StackLayout {
                Style = SettingsStyle.SettingGroupStyle(theme)
            };

            // Separator pattern: the first model gets a full separator and later models get a line
            // separator. With three models the list reads full, line, line, then the closing full
            // separator added after the loop.
            var isFirst = true;
            foreach (var watchModel in AppModel.ENABLE_AIRDATA_MODELS) {
                if (isFirst) {
                    listStack.Children.Add(new DordarioSeparator());
                    isFirst = false;
                } else {
                    listStack.Children.Add(new DordarioSeparator {
                        Style = SettingsStyle.SettingLineSeparatorStyle()
                    });
                }
                AddItem(listStack, watchModel);
            }

            listStack.Children.Add(new DordarioSeparator());
            mainStack.Children.Add(listStack);

            Content = new ScrollView {
                Content = mainStack,
            };

            // Subscribed after the view is built, so any OnDataUpdated event finds both labels in
            // place; OnDisappearingStarted removes this subscription.
            mAirDataManager.OnDataUpdated += OnCityDataUpdated;
            // Shows the current values right away instead of waiting for an update event.
            UpdateLabels();
        }

        /// <summary>
        /// Adds one tappable row to aLayout for watchModel, showing its name and whether a watch of
        /// that model is registered. Tapping the row pushes the selection page for that model.
        /// </summary>
        private void AddItem(StackLayout aLayout,
            WatchConstants.WatchModel watchModel) {
            var theme = App.Model.AppTheme();

            var modelName = WatchUtils.GetModelName(watchModel);
            // Linear scan of BLEManager's registered watches; the first watch with a matching
            // model sets the flag and ends the loop.
            var isRegistered = false;
            foreach (var registeredWatch in BLEManager.Instance
                .RegisteredWatches) {
                if (registeredWatch.WatchModel == watchModel) {
                    isRegistered = true;
                    break;
                }
            }
            var status = isRegistered ? "Registered" : "Unregistered";

            var nameLabel = new DordarioLabel {
                AutomationId = "ATLabel_Name",
                Text = modelName,
                Style = SettingsStyle.SettingCellNameStyle()
            };

            var dataLabel = new DordarioLabel {
                AutomationId = "ATLabel_Data",
                Text = status,
                Style = SettingsStyle.SettingCellStatusStyle(),
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT)
            };

            var layout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    nameLabel,
                    dataLabel,
                    new DordarioImage { 
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            // With every bound flagged proportional, the rectangle (0, 0, 1, 1) means full width
            // and full height, so the row's content covers the whole button.
            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

            var sensorSettingItem = new DordarioSettingLineButton {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = {
                    layout
                }
            };

            // watchModel is captured by the lambda, so each row opens the page for its own model.
            sensorSettingItem.Clicked += (s, a) => {
                var page = new DordarioMenuSoftwareDataSelectPage(watchModel);
                Navigation.Push(page);
            };

            aLayout.Children.Add(sensorSettingItem);
        }

        /// <summary>
        /// Reads both values from the manager each time it is called; it is called after the view
        /// is built, on the auto-update toggle and on each general update event.
        /// </summary>
        private void UpdateLabels() {
            mDownloadServer.Text = mAirDataManager.AirDataServer.ToString();
            mNextAutoUpdateTime.Text = mAirDataManager.NextAutoUpdateTime.ToString(CULTUREINFO_US);
       }

        #region life cycle of the page
        /// <summary>
        /// Removes both handlers, since either one may be subscribed depending on whether an update
        /// was in progress. It also hides any open overlay so nothing stays on screen after the
        /// page leaves.
        /// </summary>
        protected override void OnDisappearingStarted() {
            if (mAirDataManager != null) {
                mAirDataManager.OnDataUpdated -= OnCityDataUpdated;
                mAirDataManager.OnDataUpdated -= Data_OnSoftwareUpdatedResponse;
            }
            // Remove overlay
            if (mLoadingOverlay != null) {
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }
            base.OnDisappearingStarted();
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void OnDisappearingFinished() {
            base.OnDisappearingFinished();
        }

        /// <summary>
        /// General handler: shows the raw UpdateResult in an alert and refreshes both labels.
        /// </summary>
        private void OnCityDataUpdated(object sender, AirDataUpdateEventArgs e) {
            DisplayAlert("OnCityDataUpdated", $"Result: {e.UpdateResult}", "OK");
            UpdateLabels();
        }

        /// <summary>
        /// Maps the result to a message: AlreadyUpToDate gives the up-to-date text, Updated gives
        /// the updated text and sets the flag passed to RequestHide, and any other result gives the
        /// cannot-update text.
        /// </summary>
        private void Data_OnSoftwareUpdatedResponse(object sender, 
            AirDataUpdateEventArgs e) {
            string message;
            bool showGARREZOAppAlert = false;
            if (e.UpdateResult == UpdateResult.AlreadyUpToDate) {
                message = AppResources.watch_software_data_is_up_to_date;
            } else if (e.UpdateResult ==
                       UpdateResult.Updated) {
                message = AppResources.the_watch_software_updated;
                showGARREZOAppAlert = true;
            } else {
                message = AppResources.cannot_update_the_watch_software;
            }
            // Remove overlay
            if (mLoadingOverlay != null) {
                // All follow-up work runs in the hide callback: the alert is shown, the general
                // handler is restored and the overlay is released. If no overlay exists, nothing
                // is done and the subscriptions stay as they are.
                mLoadingOverlay.RequestHide(() => {
                    DisplayAlert(null, message, AppResources.ok);
                    mAirDataManager.OnDataUpdated -=
                        Data_OnSoftwareUpdatedResponse;
                    mAirDataManager.OnDataUpdated += OnCityDataUpdated;
                    Navigation.HideOverlay(mLoadingOverlay);
                    mLoadingOverlay = null;
                }, showGARREZOAppAlert);
            }
        }

        #endregion

        #region GarrezoApp restore

        /// <summary>
        /// Layout completion is decided by the base stack-layout check.
        /// </summary>
        public override bool VerifyLayoutCompletion() {
            return VerifyStackLayoutCompletion();
        }

        #endregion
    }
}
