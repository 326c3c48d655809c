/*
 * Supplies the watch-settings page for one watch model by overriding the group builders and the
 * connection-state hook of SettingsConnectedWatchPage. The app group holds a single phone-finder
 * row. The watch group holds six rows separated by styled separators, and each row's Clicked
 * handler pushes a freshly created page. ChangeButtonState enables or disables four of those rows
 * from the connection state, and for the summer-time row also from the connected watch's home-city
 * DST type. It uses the row fields assigned in CreateWatchGroupLayout, so that method must have
 * run before it.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using WatchModel = SyraZo.WatchConstants.WatchModel;
namespace EvtaBex
{
    class SettingsConnectedWatchPageQXMJ6 : SettingsConnectedWatchPage
    {
        /// <summary>
        /// These rows are kept as fields so ChangeButtonState can toggle them later; they are null
        /// until CreateWatchGroupLayout assigns them.
        /// </summary>
        DordarioSettingLineButton lineConnectTime;
        DordarioSettingLineButton lineSynchroTime;
        DordarioSettingLineButton lineAdjustHandset;
        DordarioSettingLineButton lineSummerTime;
        DordarioSettingLineButton lineCertificate;
        DordarioSettingLineButton lineGuidanceList;

        /// <summary>
        /// Passed to AdjustHandsetPage.Create so the home-position page is built for this model.
        /// </summary>
        readonly WatchModel mWatchModel = WatchModel.QXMJ6;

        public SettingsConnectedWatchPageQXMJ6(IWatch watch) : base(watch)
        {
            StatusBarBackgroundVisible = true;
        }

        protected override StackLayout CreateAPPGroupLayout(IDordarioTheme aTheme, IWatch watch)
        {
            var groupTitle = new DordarioLabel()
            {
                AutomationId = "ATLabel_Apprication",
                Style = SettingsStyle.SettingGroupTitleStyle(),
                TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Text = AppResources.app
            };
            var lineFindMe = CreateLineButton(AppResources.phone_finder_settings, "FindMe");
            // The handler creates a new page on every click rather than reusing one.
            lineFindMe.Clicked += (s, a) =>
            {
                var settingFindMePage = new SettingsPhoneFinderPage();
                Navigation.Push(settingFindMePage);
            };
            var groupArea = new StackLayout()
            {
                Style = SettingsStyle.SettingGroupStyle(aTheme),
                Children =
                {
                    new DordarioSeparator(),
                    lineFindMe,
                    new DordarioSeparator()
                }
            };
            var layout = new StackLayout()
            {
                Spacing = 0,
                Children =
                {
                    groupTitle,
                    groupArea
                }
            };
            return layout;
        }

        protected override StackLayout CreateWatchGroupLayout(IDordarioTheme aTheme, IWatch aWatch)
        {
            var groupTitle = new DordarioLabel()
            {
                AutomationId = "ATLabel_Watch",
                Style = SettingsStyle.SettingGroupTitleStyle(),
                TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Text = AppResources.watch
            };

            lineConnectTime = CreateLineButton(AppResources.set_the_time_for_connecting, "ConnectTime");
            lineConnectTime.Clicked += (s, a) =>
            {
                var page = new SettingsConnectTimePage();
                Navigation.Push(page);
            };

            lineSynchroTime = CreateLineButton(AppResources.time_adjustment, "SynchroTime");
            lineSynchroTime.Clicked += (s, a) =>
            {
                var synchroTimePage = new SettingsSynchroTimePage();
                Navigation.Push(synchroTimePage);
            };

            lineAdjustHandset = CreateLineButton(AppResources.adjusting_the_home_positions, "AdjustHandset");
            lineAdjustHandset.Clicked += (s, a) =>
            {
                var page = AdjustHandsetPage.Create(mWatchModel);
                Navigation.Push(page);
            };

            lineSummerTime = CreateLineButton(AppResources.summer_time_setting_for_home_time, "SummerTime");
            lineSummerTime.Clicked += (s, a) =>
            {
                var hometime = new SettingsHomeTimePage();
                // The home-time page is pushed over a plain background view, unlike the rows
                // above, which push the page alone.
                var backgroundView = AppModel.CreatePlainBackgroundView();
                Navigation.Push(hometime, backgroundView);
            };

            lineCertificate = CreateLineButton(AppResources.premium_production_line_certificate, "Certificate");
            lineCertificate.Clicked += (s, a) =>
            {
                // The certificate page gets its own black background instead of the shared plain
                // one.
                var backgroundView = new BoxView()
                {
                    BackgroundColor = Color.Black
                };

                // The page is sized to the navigation content area as measured at click time, not
                // at build time.
                var page = new SettingsCertificatePage(aWatch.Identifier, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
                Navigation.Push(page, backgroundView);
            };

            lineGuidanceList = CreateLineButton(AppResources.past_notification_list, "GuidanceList");
            lineGuidanceList.Clicked += (s, a) =>
            {
                var guidancePage = new SettingsGuidanceListPage(aWatch);
                Navigation.Push(guidancePage);
            };

            // The first and last separators use the default style and the ones between rows use
            // the line style, so only the group edges look different.
            var groupArea = new StackLayout()
            {
                Style = SettingsStyle.SettingGroupStyle(aTheme),
                Children =
                {
                    new DordarioSeparator(),
                    lineConnectTime,
                    new DordarioSeparator {Style = SettingsStyle.SettingLineSeparatorStyle()},
                    lineSynchroTime,
                    new DordarioSeparator {Style = SettingsStyle.SettingLineSeparatorStyle()},
                    lineAdjustHandset,
                    new DordarioSeparator {Style = SettingsStyle.SettingLineSeparatorStyle()},
                    lineSummerTime,
                    new DordarioSeparator {Style = SettingsStyle.SettingLineSeparatorStyle()},
                    lineCertificate,
                    new DordarioSeparator {Style = SettingsStyle.SettingLineSeparatorStyle()},
                    lineGuidanceList,
                    new DordarioSeparator(),
                }
            };

            var watchArea = new StackLayout()
            {
                Spacing = 0,
                Children =
                {
                    groupTitle,
                    groupArea
                }
            };
            return watchArea;
        }
        /// <summary>
        /// Only the connect-time, time-adjustment, home-position and summer-time rows change here;
        /// the certificate and past-notification rows keep whatever state they had.
        /// </summary>
        protected override void ChangeButtonState(bool aConnectionStatus, IWatch aWatch)
        {
            // When disconnected, all four rows are disabled, whatever the watch is.
            if (!aConnectionStatus)
            {
                lineConnectTime.IsEnabled = false;
                lineSynchroTime.IsEnabled = false;
                lineAdjustHandset.IsEnabled = false;
                lineSummerTime.IsEnabled = false;
            }
            else
            {
                lineConnectTime.IsEnabled = true;
                lineSynchroTime.IsEnabled = true;
                lineAdjustHandset.IsEnabled = true;
                if (aWatch != null)
                {
                    // A non-null watch that is not a ConnectingWatch falls through both branches,
                    // so the summer-time row keeps its previous enabled state.
                    if (aWatch is ConnectingWatch watch)
                    {
                        // A home city on a fixed DST period disables the summer-time row even
                        // while connected; any other period type enables it.
                        if (watch.HTCity.DstPeriod.Type == CityConstants.DstPeriodType.FixedDst)
                        {
                            lineSummerTime.IsEnabled = false;
                        }
                        else
                        {
                            lineSummerTime.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    // When connected but with no watch, the summer-time row is disabled.
                    lineSummerTime.IsEnabled = false;
                }
            }
        }
    }
}
