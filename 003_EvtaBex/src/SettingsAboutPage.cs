/*
 * Builds an About settings page each time it appears. The page holds a version row, a time-zone
 * data row with a reload button, a group of policy and licence rows, and a tappable logo, all
 * inside one scroll view. The reload button shows a loading overlay, starts a DST data update and
 * subscribes Data_OnUpdatedResponse. That handler refreshes the time-zone label, shows the result,
 * unsubscribes and removes the overlay. The disappearing hooks drop the subscription and overlay
 * and clear the content, so OnAppearingStarted must rebuild the whole layout on the next
 * appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// Controls live in fields so that the update callback and the disappearing hooks can reach
    /// what OnAppearingStarted built.
    /// </summary>
    public class SettingsAboutPage : GarrezoAppPage
    {
        DordarioSettingLineButton mVersionButton;
        DordarioLabel mLabelTimezone;
        DordarioCompoundControl mCasioButton;
        /// <summary>
        /// Assigned only in OnAppearingStarted, which is why OnDisappearingStarted checks it for
        /// null before unsubscribing.
        /// </summary>
        AirDataManager mAirDataManager;
        StackLayout mLicenceGroup;
        /// <summary>
        /// Set only between a reload tap and the overlay's removal; Data_OnUpdatedResponse shows
        /// its alert only while this is non-null.
        /// </summary>
        LoadingOverlay mLoadingOverlay;
        /// <summary>
        /// Fixed when the page is built and reused after an update, so both version lookups read
        /// the same model's data.
        /// </summary>
        private WatchConstants.WatchModel mWatchModel;

        /// <summary>
        /// Only the title and status bar are set here; all content is built in OnAppearingStarted
        /// because OnDisappearingFinished discards it.
        /// </summary>
        public SettingsAboutPage()
        {
            Title = AppResources.about_renlelor;
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Runs on every appearance and rebuilds every control, so state held in locals, such as
        /// the tap counters below, starts again from zero each time.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            IDordarioTheme theme = App.Model.AppTheme();

            string versionName = Library.Instance.AppVersionName;
            DordarioLabel label = new DordarioLabel
            {
                AutomationId = "ATLabel_VersionName",
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = versionName
            };
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    label
                }
            };

            // Proportional flags with bounds (0, 0, 1, 1) make the label stack fill the whole
            // button cell; the other rows use the same pattern.
            AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0, 1, 1));

            // Captured by the click closure, so the count survives between taps but not between
            // rebuilds of the page.
            int versionTapCount = 0;
            mVersionButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_VersionName",
                BackgroundColor = Color.Transparent,
                ButtonClickDisablePeriod = 25,
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    stackLayout
                }
            };

            mVersionButton.Clicked += (sender, e) =>
            {
                versionTapCount++;
                // The counter returns to zero on each second tap, so taps 2, 4, 6 and so on each
                // run the check below.
                if (versionTapCount == 2)
                {
                    versionTapCount = 0;
                    List<RegisteredWatch> list = BLEManager.Instance.RegisteredWatches;
                    if (list.Any())
                    {
                        // Keeps only watches whose model supports air data, newest connection
                        // first; only whether any remain decides the branch.
                        List<RegisteredWatch> receivedDatas = list
                            .Where(r => AppModel.EnableAirDataModel(r.WatchModel))
                            .OrderByDescending(o => o.ConnectedOrder).ToList();
                        // If registered watches exist but none support air data, the double tap
                        // does nothing.
                        if (receivedDatas.Any())
                        {
                            SettingsWatchSoftwareData watchSoftwareData = new SettingsWatchSoftwareData();
                            Navigation.Push(watchSoftwareData, true);
                            return;
                        }
                    }
                    else
                    {
                        // With no registered watches, the tap is reported only when the privacy
                        // setting allows analytics. Throwing before catching gives the exception a
                        // stack trace to send.
                        if (Library.Instance.PrivacySetting.OptionGoogleAnalytics)
                        {
                            try
                            {
                                throw new InvalidOperationException("VersionName was tapped twice.");
                            }
                            catch (Exception exception)
                            {
                                DependencyService.Get<IDependencyUtils>().SendCrashlyticsLogException(exception);
                            }
                        }
                    }
                }
            };

            // The version is read from the DST data of one fixed watch model.
            mAirDataManager = AirDataManager.Instance;
            AirData airData = AirData.Dst;
            mWatchModel = WatchConstants.WatchModel.QXMJ3;
            List<AirDataVersionInfo> versionInfoList = mAirDataManager.GetVersionInfoList(airData, mWatchModel);

            mLabelTimezone = new DordarioLabel()
            {
                AutomationId = "ATLabel_TimeZoneDataName",
                Style = SettingsStyle.SettingCellNameStyle(),
                Margin = new Thickness(15, 0, 0, 0)
            };

            // The first entry named dst_version.txt supplies the label text. If no entry matches,
            // the label keeps no text.
            for (int i = 0; i < versionInfoList.Count; i++)
            {
                if ("dst_version.txt".Equals(versionInfoList[i].FileName))
                {
                    mLabelTimezone.Text = versionInfoList[i].VersionName;
                    break;
                }
            }
            
            DordarioImageButton imageButton = new DordarioImageButton
            {
                AutomationId = "ATButton_Reload",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 5, 0),
                Padding = new Thickness(10, 10, 10, 10),
                Source = "cmn_cell_icon_reload"
            };

            // Each tap creates a new overlay, stores it in mLoadingOverlay and starts an update of
            // the DST data.
            imageButton.Clicked += (s, a) =>
            {
                mLoadingOverlay = new LoadingOverlay();
                Navigation.ShowOverlay(mLoadingOverlay);

                // The same value is added twice, so the set holds a single element.
                HashSet<AirData> airDataScopes = new HashSet<AirData>();
                airDataScopes.Add(AirData.Dst);
                airDataScopes.Add(AirData.Dst);
                mAirDataManager.StartUpdate(airDataScopes);

                // Removed again by Data_OnUpdatedResponse after the alert, or by
                // OnDisappearingStarted if the page leaves first.
                mAirDataManager.OnDataUpdated += Data_OnUpdatedResponse;
            };

            StackLayout disclaimerLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_UserLicenceAgreement",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = AppResources.user_licence_agreement
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(disclaimerLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(disclaimerLayout, new Rectangle(0, 0, 1, 1));
            var disclaimerButton = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    disclaimerLayout
                }
            };
            // Opens the licence-agreement policy page built by SettingsPolicyPage.NewEulaPage.
            disclaimerButton.Clicked += (s, a) =>
            {
                SettingsPolicyPage versionNoticePage = SettingsPolicyPage.NewEulaPage();
                Navigation.Push(versionNoticePage, true);
            };

            StackLayout privacyNoticeLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_PrivacyNotice",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = AppResources.privacy_notice
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    }
                }
            };

            AbsoluteLayout.SetLayoutFlags(privacyNoticeLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(privacyNoticeLayout, new Rectangle(0, 0, 1, 1));
            var privacyNoticeButton = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    privacyNoticeLayout
                }
            };
            // Opens the privacy-notice variant of the same policy page type.
            privacyNoticeButton.Clicked += (s, a) =>
            {
                SettingsPolicyPage privacyNoticePage = SettingsPolicyPage.NewPrivacyNoticePage();
                Navigation.Push(privacyNoticePage, true);
            };

            StackLayout checkAgreementLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_PrivacyNoticeAgreement",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = AppResources.change_agreement_to_privacy_notice
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(checkAgreementLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(checkAgreementLayout, new Rectangle(0, 0, 1, 1));
            var checkAgreementButton = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    checkAgreementLayout
                }
            };
            // Passes this page to the change page so that page gets a reference to the page that
            // opened it.
            checkAgreementButton.Clicked += (s, a) =>
            {
                PrivacyNoticeChangePage privacyNoticeChangePage = new PrivacyNoticeChangePage(this);
                Navigation.Push(privacyNoticeChangePage, true);
            };

            // The group starts with a separator, the agreement row, the privacy notice row and the
            // consent change row; the licence row is appended further down.
            mLicenceGroup = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(theme),
                Children =
                {
                    new DordarioSeparator(),
                    disclaimerButton,
                    new DordarioSeparator
                    {
                        Style = SettingsStyle.SettingLineSeparatorStyle()
                    },
                    privacyNoticeButton,
                    new DordarioSeparator
                    {
                        Style = SettingsStyle.SettingLineSeparatorStyle()
                    },
                    checkAgreementButton
                }
            };

            StackLayout licenceTitle = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_Licenses",
                        Text = AppResources.licenses,
                        Style = SettingsStyle.SettingCellNameStyle()
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(licenceTitle, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(licenceTitle, new Rectangle(0, 0, 1, 1));

            DordarioSettingLineButton licenceButton = new DordarioSettingLineButton()
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    licenceTitle
                }
            };
            licenceButton.Clicked += (s, a) =>
            {
                SettingsLicencePage licencePage = new SettingsLicencePage();
                Navigation.Push(licencePage, true);
            };
            // Appended after the group initializer, so the licence row comes last and a plain
            // separator closes the group.
            mLicenceGroup.Children.Add(new DordarioSeparator()
            {
                Style = SettingsStyle.SettingLineSeparatorStyle()
            });
            mLicenceGroup.Children.Add(licenceButton);
            mLicenceGroup.Children.Add(new DordarioSeparator());

            // Counts taps on the logo for the hidden menu; like versionTapCount, it resets only
            // when the page is rebuilt.
            int tapCount = 0;

            var image = new Image
            {
                Source = "cmn_logo_casio"
            };

            mCasioButton = new DordarioCompoundControl
            {
                AutomationId = "ATRecognizer_CasioMenu",
                BackgroundColor = Color.Transparent,
                ButtonClickDisablePeriod = 25,
                Padding = new Thickness(5, 5),
            };
            mCasioButton.Clicked += (sender, e) =>
            {
                tapCount++;
                // The test is equality and the counter is never reset, so only the fifth tap opens
                // the menu; taps six and later push nothing until the page is rebuilt.
                if (tapCount == 5)
                {
                    DordarioMenuTopPage casioMenuTopPage = new DordarioMenuTopPage();
                    Navigation.Push(casioMenuTopPage, true);
                }
            };
            mCasioButton.Children.Add(image);

            // Top to bottom: version title and row, time-zone title and row with reload, an
            // untitled spacer, the policy and licence group, then the logo.
            ScrollView scrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new DordarioLabel()
                        {
                            AutomationId = "ATLabel_Version",
                            Text = AppResources.version,
                            TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                            Style = SettingsStyle.SettingGroupTitleStyle()
                        },
                        new DordarioSeparator(),
                        new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            HeightRequest = 45,
                            BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                            Children =
                            {
                                mVersionButton
                            }
                        },
                        new DordarioSeparator(),
                        new DordarioLabel()
                        {
                            AutomationId = "ATLabel_TimeZoneData",
                            Text = AppResources.time_zone_data,
                            Style = SettingsStyle.SettingGroupTitleStyle(),
                            TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE)
                        },
                        new DordarioSeparator(),
                        new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            HeightRequest = 45,
                            BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                            Children =
                            {
                                mLabelTimezone,
                                imageButton
                            }
                        },
                        new DordarioSeparator(),
                        new BoxView
                        {
                            Style=SettingsStyle.SettingGroupNoTitleStyle()
                        },
                        mLicenceGroup,
                        new StackLayout
                        {
                            Spacing = 0,
                            Margin = new Thickness(0, 25, 0, 33),
                            HorizontalOptions=LayoutOptions.Center,
                            VerticalOptions=LayoutOptions.Center,
                            Children =
                            {
                                mCasioButton,
                            }
                        }
                    }
                }
            };

            // Replaces any earlier content; OnDisappearingFinished sets Content to null so it can
            // be built again here.
            Content = scrollView;
        }

        /// <summary>
        /// Builds one row labelled with the watch's model name and appends it to aLayout; tapping
        /// the row opens the software data page for that watch.
        /// </summary>
        void AddItem(StackLayout aLayout, RegisteredWatch registeredWatch)
        {
            IDordarioTheme theme = App.Model.AppTheme();

            string modelName = WatchUtils.GetModelName(registeredWatch.WatchModel);
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_Name",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = modelName
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0, 1, 1));

            DordarioSettingLineButton button = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    stackLayout
                }
            };
            button.Clicked += (s, a) =>
            {
                SettingsSoftwareDataPage softwareDataPage = new SettingsSoftwareDataPage(registeredWatch);
                Navigation.Push(softwareDataPage, true);
            };
            aLayout.Children.Add(button);
        }

        /// <summary>
        /// Maps the update result to a message. AlreadyUpToDate gives the up-to-date text, Updated
        /// gives the updated text with a notification and a fresh label, and any other result gives
        /// the connection error.
        /// </summary>
        void Data_OnUpdatedResponse(object sender, AirDataUpdateEventArgs e)
        {
            string message;
            bool needNotification = false;
            // Only Updated re-reads the version list; the other outcomes leave the label as it
            // was.
            if (e.UpdateResult == UpdateResult.AlreadyUpToDate)
            {
                message = AppResources.the_data_is_up_to_date;
            }
            else if (e.UpdateResult == UpdateResult.Updated)
            {
                message = AppResources.the_data_was_updated;
                needNotification = true;
                AirData airData = AirData.Dst;
                // Uses the same DST data and mWatchModel as the build-time lookup, so the label
                // shows the new version of the same file.
                List <AirDataVersionInfo> versionInfoList = mAirDataManager.GetVersionInfoList(airData, mWatchModel);

                // The same first-match search on dst_version.txt as in OnAppearingStarted; with no
                // match the old text stays.
                for (int i = 0; i < versionInfoList.Count; i++)
                {
                    if ("dst_version.txt".Equals(versionInfoList[i].FileName))
                    {
                        mLabelTimezone.Text = versionInfoList[i].VersionName;
                        break;
                    }
                }
            }
            else
            {
                message = AppResources.cannot_connect_to_the_server;
            }

            // The alert, the unsubscribe and the overlay removal all run in the hide callback,
            // after the overlay finishes hiding. If OnDisappearingStarted already cleared the
            // overlay, no alert is shown.
            if (mLoadingOverlay != null)
            {
                // needNotification is true only for the Updated outcome and is handed to the
                // overlay's hide request.
                mLoadingOverlay.RequestHide(() =>
                {
                    DisplayAlert(null, message, AppResources.ok);
                    // Unsubscribing here ends the handler's link to this update run; another
                    // reload tap subscribes again.
                    mAirDataManager.OnDataUpdated -= Data_OnUpdatedResponse;
                    Navigation.HideOverlay(mLoadingOverlay);
                    mLoadingOverlay = null;
                }, needNotification);
            }
        }

        /// <summary>
        /// Runs before the base hook so an update finishing after the page leaves does not touch
        /// this page's controls or overlay.
        /// </summary>
        protected override void OnDisappearingStarted()
        {
            // Null when the page disappears before OnAppearingStarted has assigned the manager.
            if (mAirDataManager != null)
            {
                mAirDataManager.OnDataUpdated -= Data_OnUpdatedResponse;
            }

            // Clearing the field here also stops a late Data_OnUpdatedResponse from showing its
            // alert, since that path checks mLoadingOverlay for null.
            if (mLoadingOverlay != null)
            {
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }

            base.OnDisappearingStarted();
        }

        /// <summary>
        /// Drops the content and control references once the page is gone; OnAppearingStarted
        /// creates them again on the next appearance.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            Content = null;
            mLabelTimezone = null;
            mCasioButton = null;
            mLicenceGroup = null;
        }

        /// <summary>
        /// Layout completion is decided by the base class's stack-layout check.
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
