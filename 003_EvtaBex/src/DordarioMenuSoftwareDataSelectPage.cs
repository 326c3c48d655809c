/*
 * Builds a settings list of the AirData kinds that apply to one watch model, and shows each kind's
 * ON/OFF state as reported by AirDataManager. The constructor only stores the model. The list is
 * built in OnAppearingStarted, which calls AddTitle once and then AddItem for each kind that
 * passes the model filter. Each row opens DordarioMenuSoftwareDataSettingPage for its kind and
 * model. OnDisappearingFinished discards the content, so the page is rebuilt and statuses are
 * re-read every time it appears.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo;
using SyraZo.Native;
using EvtaBex;

using System;
using Xamarin.Forms.StyleSheets;
using DORDARIO_UI_Kit;
using System.Linq;

namespace EvtaBex
{
    public class DordarioMenuSoftwareDataSelectPage : GarrezoAppPage
    {
        private const int RIGHTMARGIN = 15;
        private const int LEFTMARGIN = 15;
        private const int LINEHEIGHT = 45;

        private const int CASIOTOPMARGIN = 30;
        private const int CASIOBOTTOMMARGIN = 38;
        private WatchConstants.WatchModel mWatchModel;
        /// <summary>
        /// Returns true only for QXMJ3. That model shows only the SonyFirm and BLEFirm rows, and
        /// every other model shows every kind except those two, so the two row sets never overlap.
        /// </summary>
        private static bool HasFeaturesGPS(WatchConstants.WatchModel watchModel)
        {
            return watchModel == WatchConstants.WatchModel.QXMJ3;
        }

        public DordarioMenuSoftwareDataSelectPage(WatchConstants.WatchModel aWatchModel) : base()
        {
            Title = "AirDataSelect";
            mWatchModel = aWatchModel;

            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Runs on each appearance and builds the content from scratch. Any change made on the
        /// setting page, such as deleted data, is therefore reflected when the user navigates back.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            var theme = App.Model.AppTheme();

            StackLayout layout = new StackLayout { Spacing = 0 };

            AddTitle(layout, mWatchModel);

            StackLayout _layout = null;

            _layout = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(theme)
            };
            // Stays true until the first row has been added. Only that row gets an unstyled
            // separator above it; later rows get the thin line-separator style.
            var i = true;
            // Enum.GetValues yields the kinds in order of their underlying values, so rows appear
            // in that order. For QXMJ3 only the two firmware kinds pass the filter below, giving
            // two rows.
            foreach (AirData airData in Enum.GetValues(typeof(AirData)))
            {
                if (HasFeaturesGPS(mWatchModel))
                {
                    if (airData == AirData.SonyFirm || airData == AirData.BLEFirm)
                    {
                        if (i)
                        {
                            _layout.Children.Add(new DordarioSeparator());
                            i = false;
                        }
                        else
                        {
                            _layout.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });
                        }
                        AddItem(_layout, airData, mWatchModel);
                    }
                }
                else
                {
                    // This branch is the exact inverse of the filter above, used for every model
                    // except QXMJ3.
                    if (airData != AirData.SonyFirm && airData != AirData.BLEFirm)
                    {
                        if (i)
                        {
                            _layout.Children.Add(new DordarioSeparator());
                            i = false;
                        }
                        else
                        {
                            _layout.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });
                        }
                        AddItem(_layout, airData, mWatchModel);
                    }
                }
            }

            // Closes the group with an unstyled separator after the last row. It is added even
            // when no kind passed the filter.
            _layout.Children.Add(new DordarioSeparator());
            layout.Children.Add(_layout);

            Content = new ScrollView { Content = layout };
        }

        private void AddTitle(StackLayout aLayout, WatchConstants.WatchModel watchModel)
        {
            string titleText = WatchUtils.GetModelName(watchModel);
            var theme = App.Model.AppTheme();

            var titleLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Group",
                Text = titleText,
                TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Style = SettingsStyle.SettingGroupTitleStyle()
            };
            aLayout.Children.Add(titleLabel);
        }

        private void AddItem(StackLayout aLayout, AirData airData, WatchConstants.WatchModel watchModel)
        {
            var theme = App.Model.AppTheme();

            // subtitle
            string subtitle = (airData == AirData.SonyFirm) ? "S-Firm" : airData.ToString();
            // Status comes from the version list. A null or empty list gives "No data". A single
            // entry gives its own Enable flag. Several entries are combined below.
            string status;

            var airDataManager = AirDataManager.Instance;
            List<AirDataVersionInfo> versionInfoList = airDataManager.GetVersionInfoList(airData, watchModel);
            if (versionInfoList == null || versionInfoList.Count == 0)
            {
                status = "No data";
            }
            else if (versionInfoList.Count == 1)
            {
                status = (versionInfoList[0].Enable) ? "ON" : "OFF";
            }
            else
            {
                // ON only when every entry is enabled. For example, Enable values true, false,
                // true give ret = true & false & true = false, so the status is OFF.
                var ret = true;
                versionInfoList.ForEach(airDataVersionInfo =>
                {
                    ret &= airDataVersionInfo.Enable;
                });
                status = ret ? "ON" : "OFF";
            }

            // The row shows the kind name on the left, the status in the subtext colour, and an
            // indicator image.
            var airDataButton = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            new DordarioLabel
                            {
                                Style = SettingsStyle.SettingCellNameStyle(),
                                Text = subtitle
                            },
                            new DordarioLabel()
                            {
                                Style = SettingsStyle.SettingCellStatusStyle(),
                                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                                Text = status
                            },
                            new DordarioImage()
                            {
                                Style = SettingsStyle.SettingCellIndicatorStyle()
                            },
                        }
                    }.Apply(sl =>
                    {
                        // All-proportional flags with bounds (0,0,1,1) make the inner row span the
                        // button's full width and height.
                        AbsoluteLayout.SetLayoutFlags(sl, AbsoluteLayoutFlags.All);
                        AbsoluteLayout.SetLayoutBounds(sl, new Rectangle(0, 0, 1, 1));
                    })
                }
            };
            // airData and watchModel are captured per row, so each button opens the setting page
            // for its own kind.
            airDataButton.Clicked += (s, a) =>
            {
                var page = new DordarioMenuSoftwareDataSettingPage(airData, watchModel);
                Navigation.Push(page);
            };
            aLayout.Children.Add(airDataButton);
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            // Dropping the content here is what forces OnAppearingStarted to rebuild the list with
            // fresh statuses.
            Content = null;
        }

        [Obsolete]
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
