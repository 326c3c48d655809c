/*
 * Builds a settings page that lists registered watches whose models support air data, one row per
 * model, under a header with a reload button. The reload button asks the shared AirDataManager to
 * update a set of AirData kinds. While that runs, a loading overlay is shown and
 * Data_OnSoftwareUpdatedResponse is subscribed to OnDataUpdated. When the result arrives, that
 * handler shows it in an alert, unsubscribes itself and removes the overlay. If the page leaves
 * first, OnDisappearingStarted undoes both, and OnDisappearingFinished drops the view tree, which
 * OnAppearingStarted rebuilds on every appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdobeAnalytics;
using EvtaBex.Resx;
using SyraZo;
using SyraZo.Native;
using static SyraZo.WatchConstants;
using DORDARIO_UI_Kit;
using Xamarin.Forms;


namespace EvtaBex
{
    public class SettingsWatchSoftwareData : GarrezoAppPage
    {
        /// <summary>
        /// Null until the first OnAppearingStarted, which is why OnDisappearingStarted checks it
        /// before unsubscribing.
        /// </summary>
        private AirDataManager mAirDataManager;
        /// <summary>
        /// Set only between a reload click and either the update response or the page disappearing;
        /// both of those hide it and reset it to null.
        /// </summary>
        private LoadingOverlay mLoadingOverlay;
        /// <summary>
        /// True when at least one watch is registered; it controls the visibility of the whole
        /// update group.
        /// </summary>
        private bool isShowWatchSoftUpdate;

        public SettingsWatchSoftwareData (){
            Title = AppResources.watch_software_data;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            IDordarioTheme mCasioTheme = App.Model.AppTheme();

            mAirDataManager = AirDataManager.Instance;

            #region SoftwareUpdate

            DordarioLabel mLabelWatchSoftwareUpdate = new DordarioLabel()
            {
                AutomationId = "ATLabel_WatchSoftwareUpdate",
                Style = SettingsStyle.SettingCellNameStyle(),
                Margin = new Thickness(15, 0, 0, 0),
                Text = AppResources.watch_software_data_update
            };

            var mButtonRotating = new DordarioImageButton()
            {
                AutomationId = "ATButton_WatchSoftwareUpdate",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 15, 0),
                Source = "cmn_cell_icon_reload"

            };

            // The response handler is subscribed after StartUpdate is called, and
            // Data_OnSoftwareUpdatedResponse removes it once the result has been shown.
            mButtonRotating.Clicked += delegate (object s, EventArgs a)
            {
                mLoadingOverlay = new LoadingOverlay();
                Navigation.ShowOverlay(mLoadingOverlay);

                // Collects the AirData values to request: None is skipped, and Dst is also skipped
                // on Android, so Android requests one kind fewer than other platforms.
                HashSet<AirData> hashSetAirData = new HashSet<AirData>();
                foreach (AirData airData in Enum.GetValues(typeof(AirData)))
                {
                    if (airData == AirData.None || airData == AirData.None)
                    {
                        continue;
                    }

                    if (airData == AirData.Dst && Device.RuntimePlatform == Device.Android)
                    {
                        continue;
                    }

                    hashSetAirData.Add(airData);
                }

                mAirDataManager.StartUpdate(hashSetAirData);
                mAirDataManager.OnDataUpdated += Data_OnSoftwareUpdatedResponse;
            };

            var mStackLayoutWatch = new StackLayout { Spacing = 0 };
            List<RegisteredWatch> registeredWatches = BLEManager.Instance.RegisteredWatches;
            // Visibility is based on any registered watch, before the air-data filter below, so
            // the group can show only its header when no registered model supports air data.
            isShowWatchSoftUpdate = registeredWatches.Count > 0;
            if (isShowWatchSoftUpdate)
            {
                // Keeps only watches whose model supports air data, ordered with the highest
                // ConnectedOrder first.
                List<RegisteredWatch> sortRegisteredWatches = registeredWatches
                    .Where(e => AppModel.EnableAirDataModel(e.WatchModel))
                    .OrderByDescending(o => o.ConnectedOrder).ToList();
                List<WatchModel> watchModelSelects = sortRegisteredWatches.Select(s => s.WatchModel).Distinct()
                    .ToList();

                // For each distinct model, keeps the first watch in that order, which is the one
                // with the highest ConnectedOrder; for example, two watches of one model with
                // orders 3 and 5 yield a single row for the one with 5.
                List<RegisteredWatch> selectRegisteredWatches = new List<RegisteredWatch>();
                foreach (WatchModel selectWatchModel in watchModelSelects)
                {
                    if (sortRegisteredWatches.Any(a => a.WatchModel == selectWatchModel))
                    {
                        selectRegisteredWatches.Add(sortRegisteredWatches.First(f => f.WatchModel == selectWatchModel));
                    }
                }

                // On Android the first row gets no separator above it; on other platforms every
                // row, including the first, is preceded by a separator.
                bool isFirst = true;
                foreach (RegisteredWatch registeredWatch in selectRegisteredWatches)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            AddItem(mStackLayoutWatch, registeredWatch);
                            continue;
                        }
                    }
                    mStackLayoutWatch.Children.Add(new DordarioSeparator()
                    {
                        Style = SettingsStyle.SettingLineSeparatorStyle()
                    });

                    AddItem(mStackLayoutWatch, registeredWatch);
                }
            }

            // The group holds the header row (label and reload button), the per-model rows and a
            // closing separator, and is hidden when no watch is registered.
            StackLayout stackLayout = new StackLayout()
            {
                IsVisible = isShowWatchSoftUpdate,
                Style =
                    SettingsStyle.SettingGroupStyle(mCasioTheme), 
                Children =
                {
                    new StackLayout()
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        HeightRequest = 45,
                        BackgroundColor = mCasioTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
                        Children =
                        {
                            mLabelWatchSoftwareUpdate,
                            mButtonRotating,
                        }  
                    },
                    mStackLayoutWatch,
                    new DordarioSeparator()
                }
            };

            var layout = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new BoxView{ Style = SettingsStyle.SettingGroupNoTitleStyle() },
                        new DordarioSeparator(),
                        stackLayout
                    }
                }
            };

            #endregion

            Content = layout;

        }
        /// <summary>
        /// Appends one tappable row showing the model name and an indicator arrow, using the model
        /// name in the row's AutomationId. Tapping the row pushes a SettingsSoftwareDataPage for
        /// the captured watch.
        /// </summary>
        private void AddItem(StackLayout aLayout, RegisteredWatch registeredWatch)
        {
            IDordarioTheme mCasioTheme = App.Model.AppTheme();

            String modelName = WatchUtils.GetModelName(registeredWatch.WatchModel);
            DordarioLabel mLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_" + modelName,
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = modelName
            };

            DordarioImage mImageViewArrow = new DordarioImage()
            {
                Style = SettingsStyle.SettingCellIndicatorStyle(),
            };

            var tStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    mLabel,
                    mImageViewArrow
                }
            };
            // Proportional flags with bounds (0, 0, 1, 1) make the stack fill its parent when it
            // is laid out by an AbsoluteLayout.
            AbsoluteLayout.SetLayoutFlags(tStackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(tStackLayout, new Rectangle(0, 0, 1, 1));


            var mCasioSettingLineButton = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    tStackLayout
                }
            };

            mCasioSettingLineButton.Clicked += delegate (object s, EventArgs a)
            {
                SettingsSoftwareDataPage page = new SettingsSoftwareDataPage(registeredWatch);
                Navigation.Push(page);
            };

            aLayout.Children.Add(mCasioSettingLineButton);
        }
        /// <summary>
        /// Maps the update result to an alert message. AlreadyUpToDate and Updated each have their
        /// own text, and any other result is reported as a server connection failure. Only Updated
        /// sets isNeedSyncData, which is passed to RequestHide.
        /// </summary>
        private void Data_OnSoftwareUpdatedResponse(object sender, AirDataUpdateEventArgs e)
        {
            string message;
            bool isNeedSyncData = false;
            if (e.UpdateResult == UpdateResult.AlreadyUpToDate)
            {
                message = AppResources.the_data_is_up_to_date;
            }
            else if (e.UpdateResult == UpdateResult.Updated)
            {
                message = AppResources.the_data_was_updated;
                isNeedSyncData = true;
            }
            else
            {
                message = AppResources.cannot_connect_to_the_server;
            }

            // If the page has already disappeared, the overlay is null and nothing runs, because
            // OnDisappearingStarted already removed the subscription. Otherwise the alert, the
            // unsubscription and the overlay removal all happen in the callback given to
            // RequestHide.
            mLoadingOverlay?.RequestHide(() =>
            {
                DisplayAlert(null, message, AppResources.ok);
                mAirDataManager.OnDataUpdated -= Data_OnSoftwareUpdatedResponse;
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }, isNeedSyncData);
        }

        /// <summary>
        /// Removes the response handler and any open overlay, so an update result that arrives
        /// after the page leaves does not show an alert.
        /// </summary>
        protected override void OnDisappearingStarted()
        {
            if (mAirDataManager != null)
            {
                mAirDataManager.OnDataUpdated -= Data_OnSoftwareUpdatedResponse;
            }
            
            if (mLoadingOverlay != null)
            {
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }
            
            base.OnDisappearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Releases the built view tree; OnAppearingStarted rebuilds it on the next appearance.
            Content = null;
        }

        public override bool VerifyLayoutCompletion ()
		{
			return VerifyStackLayoutCompletion ();
		}
    }
}
