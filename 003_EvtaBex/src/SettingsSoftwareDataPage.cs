/*
 * Builds a scrollable settings screen for one registered watch that lists air-data versions and a
 * watch-data version string. On each appearance OnAppearingStarted walks the AirData enum and
 * keeps a subset that depends on whether the watch model has GPS features. For each kept value it
 * appends a caption, a separator, a group of version rows and another separator to one vertical
 * stack. Version rows come from AirDataManager for the value and model, and a null or empty result
 * becomes a single "No data" row. The watch-data section takes its text from the registered
 * watch's display-data entry whose title matches a fixed string. The view tree is rebuilt on every
 * appearance and released once the page has finished disappearing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    /// <summary>
    /// The watch and its model arrive through the constructor, but mAirDataManager is only assigned
    /// in OnAppearingStarted, so AddVersionListLayout must never run before that point.
    /// </summary>
    public class SettingsSoftwareDataPage : GarrezoAppPage
    {
        // define
        private const int RIGHTMARGIN = 15;
        private const int LEFTMARGIN = 15;
        private const int LINEHEIGHT = 45;

        private const int CASIOTOPMARGIN = 30;
        private const int CASIOBOTTOMMARGIN = 38;
        /// <summary>
        /// Stays null until the first OnAppearingStarted, which fetches AirDataManager.Instance
        /// again on every appearance.
        /// </summary>
        private SyraZo.AirDataManager mAirDataManager;
        private SyraZo.WatchConstants.WatchModel mWatchModel;
        private SyraZo.RegisteredWatch mRegisteredWatch;
        /// <summary>
        /// Both watch-data helpers compare this exact, case-sensitive text with each
        /// WatchDisplayData.Title, so changing it changes which entry, if any, feeds the watch-data
        /// section.
        /// </summary>
        private string displayStringAirDataVersionInformation = "Air Data Version Information";

        // Constructor
        public SettingsSoftwareDataPage(SyraZo.RegisteredWatch registeredWatch)
            : base()
        {
            // Get the current WatchModel
            mRegisteredWatch = registeredWatch;
            // registeredWatch is dereferenced here, so a null argument throws before the page
            // exists; the model read here drives the title and the GPS feature check on every
            // appearance.
            mWatchModel = registeredWatch.WatchModel;

            // Set the navigation bar in the current Model Name
            this.Title = WatchUtils.GetModelName(mWatchModel);

            // Navigation bar fixed
            this.StatusBarBackgroundVisible = true;
        }

        // Display start
        protected override void OnAppearingStarted() 
        {
            // The base hook runs before any content is built.
            base.OnAppearingStarted();

            IDordarioTheme theme = App.Model.AppTheme();

            // Cached in the field so AddVersionListLayout can query version lists for mWatchModel.
            mAirDataManager = AirDataManager.Instance;

            // View generate
            var padLayout = new StackLayout() { Spacing = 0 };

            // Image File Data
            foreach (AirData airData in Enum.GetValues(typeof(AirData)))
            {
                // Sensor type - if GPS 
                bool addDataList = false;
                // GPS-capable models get the wider set of data kinds, and other models get only
                // WatchSoft and Map; for example, LeapSecond appears for a GPS model and is
                // skipped for any other model.
                if (AppModel.HasFeaturesGPS(mWatchModel))
                {
                    // Sections appear in the order Enum.GetValues returns, which is ascending by
                    // underlying value, not in the order the values are tested here.
                    if ((airData == AirData.WatchSoft) || (airData == AirData.Map) ||
                        (airData == AirData.Map) || (airData == AirData.LeapSecond) ||
                        (airData == AirData.SonyFirm) || (airData == AirData.DordarioFirm))
                        addDataList = true;
                }
                else
                {
                    if ((airData == AirData.WatchSoft) || (airData == AirData.Map))
                        addDataList = true;
                }
                // Each kept value adds exactly four children in order: caption, separator, version
                // group, separator.
                if (addDataList)
                {
                    AddTitle(padLayout, airData);

                    padLayout.Children.Add(new DordarioSeparator());

                    AddVersionListLayout(padLayout, airData);

                    padLayout.Children.Add(new DordarioSeparator());
                }
            }

            // Watch Data Version Information
            AddWatchDataVersionTitle(padLayout, mRegisteredWatch);
            // The watch-data caption may be missing when no display entry matches, but these
            // separators and the value group are always added.
            padLayout.Children.Add(new DordarioSeparator());
            AddWatchDataVersion(padLayout, mRegisteredWatch);
            padLayout.Children.Add(new DordarioSeparator());


            // Bottom margin
            padLayout.Children.Add(new BoxView { HeightRequest = CASIOBOTTOMMARGIN });

            // Display on screen
            Content = new Xamarin.Forms.ScrollView { Content = padLayout };
        }


        // Title
        private void AddTitle(StackLayout aLayout, AirData airData)
        {
            string titleDisplayAirData;
            // The two firmware values get fixed short captions, and every other value shows its
            // enum name, so AirData.Map is captioned "Map".
            switch (airData)
            {
                case AirData.SonyFirm:
                    titleDisplayAirData = "S-Firm";
                    break;
                case AirData.DordarioFirm:
                    titleDisplayAirData = "C-Firm";
                    break;
                default:
                    titleDisplayAirData = airData.ToString();
                    break;
            }

            // Title 
            var theme = App.Model.AppTheme();
            // The AutomationId is built from the caption, for example "ATLabel_GroupMap", so
            // renaming a caption or an enum value also changes the id that UI automation finds.
            var title = new DordarioLabel
            {
                AutomationId = "ATLabel_Group" + titleDisplayAirData,
                Text = titleDisplayAirData,
                TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Style = SettingsStyle.SettingGroupTitleStyle(),
            };
            aLayout.Children.Add(title);
        }

        // Version List Layout generate [Stack Type]
        private void AddVersionListLayout(StackLayout aLayout, AirData airData)
        {
            // Get color (theme) 
            IDordarioTheme theme = App.Model.AppTheme();

            // The manager may return null or an empty list; both cases are turned into a one-entry
            // list below, so every group shows at least one row.
            List<AirDataVersionInfo> versionInfoList = mAirDataManager.GetVersionInfoList(airData, mWatchModel);
            if (versionInfoList == null || versionInfoList.Count == 0)
            {
                if (versionInfoList == null) versionInfoList = new List<AirDataVersionInfo>();
                // The placeholder has an empty VersionName, so the row label later falls back to
                // "No data"; its FileName is not displayed by this page.
                versionInfoList.Add(new AirDataVersionInfo() { FileName = "No data", VersionName = "" });
            }
            // Separators go between rows only, so three entries produce two indented separators
            // and one entry produces none.
            bool first = true;

            // Version and Enable Disable Show 
            StackLayout groupLayout = new StackLayout { Style = SettingsStyle.SettingGroupStyle(theme), };
            foreach (AirDataVersionInfo versionInfo in versionInfoList)
            {
                // separator
                if (first)
                    first = false;
                else
                    groupLayout.Children.Add(new DordarioSeparator
                    {
                        Style = SettingsStyle.SettingLineSeparatorStyle(),
                    });
                
                // The row shows VersionName, not FileName; VersionName must be non-null here
                // because Equals is called on it, and an empty value displays "No data".
                var fileNameLabel = new DordarioLabel
                {
                    Style = SettingsStyle.SettingCellNameStyle(),
                    TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                    Text = versionInfo.VersionName.Equals(string.Empty) ? "No data" : versionInfo.VersionName,
                };

                // The Enable flag alone picks the status text, shown at the right of the row.
                var enableDisableLabel = new DordarioLabel 
                {
                    Style = SettingsStyle.SettingCellStatusStyle(),
                    TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                    Text = versionInfo.Enable ? "Enable" : "Disable",
                };

                // SettingCellSingleStyle targets DordarioSettingLineButton. Setting it on a
                // StackLayout only works when the style's target type fits the element's type.
                StackLayout layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center, //CASIO-179
                    Style = SettingsStyle.SettingCellSingleStyle(),
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL) //CASIO-179
                };

                // Name first and status second gives a left-to-right row in which the
                // FillAndExpand name pushes the status to the right.
                layout.Children.Add(fileNameLabel);
                layout.Children.Add(enableDisableLabel);
                groupLayout.Children.Add(layout);
            }
            // The group is attached only after all rows are in it, as one child of the page stack.
            aLayout.Children.Add(groupLayout);
        }

        // Watch Data Version 
        private void AddWatchDataVersionTitle(StackLayout aLayout, SyraZo.RegisteredWatch registeredWatch)
        {
            // The loop stops at the first match, so the caption is added at most once, and not at
            // all when DisplayDataList has no entry with the matching title.
            IDordarioTheme theme = App.Model.AppTheme();
            // Title 
            foreach (WatchDisplayData displayData in registeredWatch.DisplayDataList)
            {
                if (displayData.Title == displayStringAirDataVersionInformation)
                {
                    var wdvTitle = new DordarioLabel
                    {
                        AutomationId = "ATLabel_Group_WatchDataVersion",
                        Text = "WatchDataVersion",
                        TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                        Style = SettingsStyle.SettingGroupTitleStyle(),
                    };
                    aLayout.Children.Add(wdvTitle);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike the caption, the value group is always added, and a fallback text is used when
        /// nothing matches.
        /// </summary>
        private void AddWatchDataVersion(StackLayout aLayout, SyraZo.RegisteredWatch registeredWatch)
        {
            IDordarioTheme theme = App.Model.AppTheme();

            // Version and Enable Disable Show 
            StackLayout groupLayout = new StackLayout { Style = SettingsStyle.SettingGroupStyle(theme), };

            // null marks "not found" so the fallback below can tell a missing entry from one that
            // was found.
            string wdvString = null;
            // Watch Data Version String
            foreach (WatchDisplayData displayData in registeredWatch.DisplayDataList)
            {
                if (displayData.Title == displayStringAirDataVersionInformation)
                {
                    // The first matching entry wins, and any later entry with the same title is
                    // ignored.
                    wdvString = displayData.Contents;
                    break;
                }
            }
            // This also catches a matching entry whose Contents is null, not only the case of no
            // match.
            if (wdvString == null) wdvString = "No data";

            // The margin is 15 on all four sides, since LEFTMARGIN and RIGHTMARGIN both serve as
            // side and vertical spacing, which pads this free-height row.
            DordarioLabel watchDataVersion = new DordarioLabel
            {
                Style = SettingsStyle.SettingCellNameStyle(),
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                Text = wdvString,
                Margin = new Thickness(LEFTMARGIN, RIGHTMARGIN, LEFTMARGIN, RIGHTMARGIN)
            };

            // No cell style is set, so the row height follows the padded label instead of the
            // fixed 45 of the air-data rows.
            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center, //CASIO-179
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL) //CASIO-179
            };

            layout.Children.Add(watchDataVersion);
            groupLayout.Children.Add(layout);
            aLayout.Children.Add(groupLayout);
            
        }
        // Screen non display
        protected override void OnDisappearingFinished() 
        {
            base.OnDisappearingFinished();
            // Drops the whole view tree; OnAppearingStarted rebuilds it from scratch and re-reads
            // version data the next time the page appears.
            Content = null;
        }
        public override bool VerifyLayoutCompletion()
        {
            // Completion is judged by the base stack-layout check alone.
            var result = base.VerifyStackLayoutCompletion();
            return result;
        }
    }
}
