/*
 * Builds the settings page for the QXMJ5 watch model on top of SettingsConnectedWatchPage,
 * overriding the hooks that create the application and watch groups and that update button state.
 * Each group is a title label over a styled stack of line buttons framed by separators, and each
 * button pushes its own settings page onto Navigation when clicked. CreateWatchGroupLayout stores
 * its buttons in fields. ChangeButtonState later enables or disables four of them from the
 * connection status and the home city's summer-time rule, so the watch group must be built before
 * button state is changed.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using static DORDARIO_UI_Kit.GeneralDialog;
using EvtaBex.Resx;

namespace EvtaBex
{
    internal class SettingsConnectedWatchPageQXMJ5 : SettingsConnectedWatchPage
    {
        /// <summary>
        /// These line buttons are assigned in CreateWatchGroupLayout and stay null until it runs.
        /// </summary>
        DordarioSettingLineButton lineConnectTime;
        DordarioSettingLineButton lineSynchroTime;
        DordarioSettingLineButton lineAdjustHandset;
        DordarioSettingLineButton lineSummerTime;
        DordarioSettingLineButton lineCertificate;
        DordarioSettingLineButton lineGuidanceList;
        /// <summary>
        /// This fixed model is passed to AdjustHandsetPage.Create, so the home-position page is
        /// created for QXMJ5.
        /// </summary>
        private readonly SyraZo.WatchConstants.WatchModel mWatchModel = SyraZo.WatchConstants.WatchModel.QXMJ5;

        protected override StackLayout CreateAPPGroupLayout(IDordarioTheme aTheme, IWatch watch)
        {
            var label = new DordarioLabel();
            label.AutomationId = "ATLabel_Apprication";
            label.Style = SettingsStyle.SettingGroupTitleStyle();
            label.TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE);
            label.Text = AppResources.app;

            // The application group holds a single phone-finder entry between two full separators.
            var btnPhoneFinder = CreateLineButton(AppResources.phone_finder_settings, "FindMe");
            btnPhoneFinder.Clicked += (s, a) =>
            {
                var page = new SettingsPhoneFinderPage();

                Navigation.Push(page, animation: false);
            };

            var buttons = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(aTheme),
                Children = {
                    new DordarioSeparator(),
                    btnPhoneFinder,
                    new DordarioSeparator()
                }
            };

            var layout = new StackLayout
            {
                Spacing = 0,
                Children = {
                    label,
                    buttons
                }
            };

            return layout;
        }

        protected override StackLayout CreateWatchGroupLayout(IDordarioTheme aTheme, IWatch aWatch)
        {
            var label = new DordarioLabel();
            label.AutomationId = "ATLabel_Watch";
            label.Style = SettingsStyle.SettingGroupTitleStyle();
            label.TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE);
            label.Text = AppResources.watch;

            lineConnectTime = CreateLineButton(AppResources.set_the_time_for_connecting, "ConnectTime");
            lineConnectTime.Clicked += (s, a) =>
            {
                var page = new SettingsConnectTimePage();
                Navigation.Push(page, animation: false);
            };

            lineSynchroTime = CreateLineButton(AppResources.time_adjustment, "SynchroTime");
            lineSynchroTime.Clicked += (s, a) =>
            {
                var page = new SettingsSynchroTimePage();
                Navigation.Push(page, animation: false);
            };

            lineAdjustHandset = CreateLineButton(AppResources.adjusting_the_home_positions, "AdjustHandset");
            lineAdjustHandset.Clicked += (s, a) =>
            {
                var page = AdjustHandsetPage.Create(mWatchModel);
                Navigation.Push(page, animation: false);
            };

            lineSummerTime = CreateLineButton(AppResources.summer_time_setting_for_home_time, "SummerTime");
            lineSummerTime.Clicked += (s, a) =>
            {
                var page = new SettingsHomeTimePage();
                // The summer-time page is pushed with a plain background view instead of the
                // animation flag that the other entries pass.
                Navigation.Push(page, AppModel.CreatePlainBackgroundView());
            };

            lineCertificate = CreateLineButton(AppResources.premium_production_line_certificate, "Certificate");
            lineCertificate.Clicked += (s, a) =>
            {
                var background = new BoxView { BackgroundColor = Color.Black };
                // The certificate page gets the watch identifier and the content-area size read at
                // click time, and is shown over a black background.
                var page = new SettingsCertificatePage(aWatch.Identifier, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
                Navigation.Push(page, background, animation: false);
            };

            lineGuidanceList = CreateLineButton(AppResources.past_notification_list, "GuidanceList");
            lineGuidanceList.Clicked += (s, a) =>
            {
                // aWatch is captured when the layout is built, so this entry and the certificate
                // entry use that watch, not whichever watch is current at click time.
                var page = new SettingsGuidanceListPage(aWatch);
                Navigation.Push(page, animation: false);
            };

            // Full separators frame the group, and line-separator styles go between the entries.
            var buttons = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(aTheme),
                Children = {
                    new DordarioSeparator(),
                    lineConnectTime,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineSynchroTime,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineAdjustHandset,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineSummerTime,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineCertificate,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineGuidanceList,
                    new DordarioSeparator()
                }
            };

            var layout = new StackLayout
            {
                Spacing = 0,
                Children = {
                    label,
                    buttons
                }
            };

            return layout;
        }

        /// <summary>
        /// Only the connect-time, synchro-time, adjust-handset and summer-time entries follow the
        /// connection. The certificate and past-notification entries are not changed here.
        /// </summary>
        protected override void ChangeButtonState(bool aConnectionStatus, SyraZo.IWatch aWatch)
        {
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

                // While connected, summer time is enabled only when the home city has a DST
                // period. A null watch disables it, and a ConnectingWatch whose home city is NoDst
                // disables it. A non-null watch that is not a ConnectingWatch leaves the entry's
                // state unchanged.
                if (aWatch != null)
                {
                    var connectingWatch = aWatch as SyraZo.ConnectingWatch;
                    if (connectingWatch != null)
                    {
                        if (connectingWatch.HTCity.DstPeriod.Type == SyraZo.CityConstants.DstPeriodType.NoDst)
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
                    lineSummerTime.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// The watch goes to the base page; this constructor only turns on the status bar
        /// background.
        /// </summary>
        public SettingsConnectedWatchPageQXMJ5(IWatch watch) : base(watch)
        {
            StatusBarBackgroundVisible = true;
        }
    }
}
