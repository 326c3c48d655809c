/*
 * Shows every stored version entry for one AirData kind on one watch model, and lets the user
 * delete the downloaded data for that pair. The static parts (title, version container, spacer,
 * delete button) are built once in the constructor. Only mVersionListLayout is refilled, by
 * UpdateVersionListLayout, on each appearance and after each delete. Both the list and the delete
 * go through the shared AirDataManager instance for the same kind and model.
 */
using System;
using System.Collections.Generic;

using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class DordarioMenuSoftwareDataSettingPage : GarrezoAppPage
    {
        private readonly AirData mAirData;
        private readonly WatchConstants.WatchModel mWatchModel;
        private readonly AirDataManager mAirDataManager = AirDataManager.Instance;
        /// <summary>
        /// Holds only the version rows. It is cleared and refilled on every refresh, while the rest
        /// of the page stays as built.
        /// </summary>
        private StackLayout mVersionListLayout;
        private const string TEXT_DELETE_DOWNLOAD_DATA = "Delete download data";

        /// <summary>
        /// The title reads "&lt;model name&gt; - &lt;kind&gt;", using "S-Firm" for SonyFirm just as
        /// the selection page does. The version container starts empty until the first appearance
        /// fills it.
        /// </summary>
        public DordarioMenuSoftwareDataSettingPage(AirData aAirData, WatchConstants.WatchModel aWatchModel)
        {
            Title = "DataSettingPage";
            StatusBarBackgroundVisible = true;
            var theme = App.Model.AppTheme();

            mAirData = aAirData;
            mWatchModel = aWatchModel;
            StackLayout layout = new StackLayout { Spacing = 0 };

            var titleLabel = new DordarioLabel
            {
                Text = string.Format("{0} - {1}", WatchUtils.GetModelName(mWatchModel),
                                                    (mAirData == AirData.SonyFirm) ? "S-Firm" : mAirData.ToString()),
                Style = SettingsStyle.SettingGroupTitleStyle(),
                TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE)
            };

            layout.Children.Add(titleLabel);

            mVersionListLayout = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(theme)
            };

            layout.Children.Add(mVersionListLayout);
            layout.Children.Add(new DordarioSeparator());

            layout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });

            var deleteButton = new DordarioButton
            {
                Text = TEXT_DELETE_DOWNLOAD_DATA,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14,
                HeightRequest = 50,
                Margin = new Thickness(15, 0, 15, 0),
            };
            // Deletes through the manager and then rebuilds the rows right away. An emptied list
            // then shows the "No data" placeholder without leaving the page.
            deleteButton.Clicked += (sender, args) =>
            {
                mAirDataManager.DeleteDownloadData(mAirData, mWatchModel);
                UpdateVersionListLayout();
            };
            layout.Children.Add(deleteButton);

            var scrollView = new ScrollView { Content = layout };

            Content = scrollView;

        }

        /// <summary>
        /// Refreshes the rows each time the page appears, so they match the manager's current data.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            UpdateVersionListLayout();
        }


        /// <summary>
        /// Content is not cleared here, unlike the list pages. It is built only in the constructor,
        /// so clearing it would leave the page blank when it reappears.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
        }

        private void UpdateVersionListLayout()
        {
            var theme = App.Model.AppTheme();

            List<AirDataVersionInfo> versionInfoList = mAirDataManager.GetVersionInfoList(mAirData, mWatchModel);

            // A null or empty list is replaced by one placeholder entry named "No data" with an
            // empty version. Its Enable flag is left at its default, so the row shows OFF.
            if (versionInfoList == null || versionInfoList.Count == 0)
            {
                if (versionInfoList == null)
                {
                    versionInfoList = new List<AirDataVersionInfo>();
                }
                versionInfoList.Add(new AirDataVersionInfo
                {
                    FileName = "No data",
                    VersionName = ""
                });
            }

            var first = true;
            // Clearing first keeps repeated refreshes from stacking duplicate rows. The first row
            // then gets an unstyled separator and later rows get the line-separator style.
            mVersionListLayout.Children.Clear();
            foreach (var airDataVersionInfo in versionInfoList)
            {
                if (first)
                {
                    mVersionListLayout.Children.Add(new DordarioSeparator());
                    first = false;
                }
                else
                {
                    mVersionListLayout.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });
                }

                // The upper label shows FileName and the lower, subtext-coloured label shows
                // VersionName, stacked 7 units apart in phoneStackLayout.
                var versionLabel = new DordarioLabel
                {
                    Style = SettingsStyle.SettingCellNameStyle(),
                    Text = airDataVersionInfo.FileName
                };

                var fileNameLabel = new DordarioLabel()
                {
                    Style = SettingsStyle.SettingCellStatusStyle(),
                    TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                    Text = airDataVersionInfo.VersionName
                };

                var phoneStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 7,
                    Children =
                        {
                            versionLabel,
                            fileNameLabel
                        }
                };

                // Each entry's own Enable flag is shown. Unlike the selection page, entries are
                // not combined.
                var enableStatusLabel = new DordarioLabel
                {
                    Style = SettingsStyle.SettingCellStatusStyle(),
                    TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                    Text = airDataVersionInfo.Enable ? "ON" : "OFF"
                };

                // The name/version column expands to fill the width, pushing the ON/OFF label to
                // the right edge of the cell.
                var versionStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Style = SettingsStyle.SettingCellDoubleStyle(),
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    Children =
                        {
                            phoneStackLayout,
                            enableStatusLabel,
                        }
                };

                mVersionListLayout.Children.Add(versionStackLayout);
            }
        }

        [Obsolete]
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
