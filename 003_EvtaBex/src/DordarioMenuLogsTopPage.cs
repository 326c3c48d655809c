/*
 * Builds the top-level logs menu: eight tappable rows, each framed by a spacer box and separators,
 * that push a specific log page onto the navigation stack. OnAppearingStarted rebuilds the whole
 * column on each appearance, and OnDisappearingFinished clears it. Every row comes from
 * MakeSettingLineButton, which gives its label the automation id passed in and attaches the
 * caller's handler to the button's Clicked event. Most titles come from AppResources. The Self
 * Adjust, Google Analytics and Firebase rows use fixed English text.
 */
using System;
using AdobeAnalytics;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    public class DordarioMenuLogsTopPage : GarrezoAppPage
    {
        public DordarioMenuLogsTopPage()
        {
            // Page Title
            Title = AppResources.logs;

            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // Rows repeat the pattern spacer box, separator, button, separator, and one final
            // spacer ends the column. A new row should copy this pattern to keep the spacing even.
            Content = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                    new DordarioSeparator(),

                    MakeSettingLineButton(
                        AppResources.accurate_time_logs,
                        "ATLabel_AccurateTimeLogs",
                        (s, a) =>
                        {
                            // Each handler creates a fresh page on every tap, so the target page
                            // always starts from its own constructor state.
                            Navigation.Push(new DordarioMenuGlobalTimeSyncLogsPage());
                        }),
                    new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                    new DordarioSeparator(),

                    MakeSettingLineButton(
                        AppResources.time_adjustment_logs,
                        "ATLabel_TimeAdjustmentLogs",
                        (s, a) =>
                        {
                            // Rows differ only in title, automation id and the page type pushed.
                            // The order of the Children entries is the order shown on screen.
                            Navigation.Push(new CasioMenuTimeAdjustmentLogsPage());
                        }),
                    new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                    new DordarioSeparator(),

                    MakeSettingLineButton(
                        AppResources.connection_logs,
                        "ATLabel_ConnectionLogs",
                        (s, a) =>
                        {
                            Navigation.Push(new DordarioMenuConnectionLogsPage());
                        }),
                    new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                    new DordarioSeparator(),

                    MakeSettingLineButton(
                        AppResources.watch_battery_logs,
                        "ATLabel_WatchBatteryLogs",
                        (s, a) =>
                        {
                            Navigation.Push(new CasioMenuWatchBatteryLogsPage()); ;
                        }),
                    new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                    new DordarioSeparator(),

                    MakeSettingLineButton(
                        AppResources.self_charge_logs,
                        "ATLabel_SelfChargeLogs",
                        (s, a) =>
                        {
                            Navigation.Push(new CasioMenuSelfChargeLogsPage());
                        }),
                    new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                     new DordarioSeparator(),

                     MakeSettingLineButton(
                         "Self Adjust Logs",
                         "ATLabel_SelfAdjustLogs",
                         (s, a) =>
                         {
                             // Like the Google Analytics and Firebase rows, this title is a
                             // literal rather than a resource, so it is not localised with the
                             // others.
                             Navigation.Push(new CasioMenuSelfAdjustLogsPage());
                         }),
                     new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                    new DordarioSeparator(),

                    MakeSettingLineButton(
                        "Google Analytics Logs",
                        "ATLabel_GoogleAnalyticss",
                        (s, a) =>
                        {
                            Navigation.Push(new DordarioMenuGoogleAnalyticsLogsPage());
                        }),
                    new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                    new DordarioSeparator(),

                    MakeSettingLineButton(
                        "Firebase Logs",
                        "ATLabel_FirebaseLogs",
                        (s, a) =>
                        {
                            Navigation.Push(new DordarioMenuFirebaseLogsPage());
                        }),
                    new DordarioSeparator(),

                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                }
            };
        }

        /// <summary>
        /// Shared builder for every row. The title and automation id go on the left label, a
        /// style-driven indicator image sits beside it, and the handler runs when the row is
        /// tapped.
        /// </summary>
        DordarioSettingLineButton MakeSettingLineButton(string title, string automationId, EventHandler handler)
        {
            var textLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel {
                        // The id is set on the label inside the row, so anything looking rows up
                        // by automation id finds the label rather than the button.
                        AutomationId = automationId,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = title
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };

            // As in the Google Analytics list, flags All with bounds (0,0,1,1) stretch the text
            // row to the button's full size.
            AbsoluteLayout.SetLayoutFlags(textLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(textLayout, new Rectangle(0, 0, 1, 1));

            var settingLineButton = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    textLayout,
                }
            };

            // Each button gets only the handler passed for it, so the caller alone decides which
            // page a row opens.
            settingLineButton.Clicked += handler;

            return settingLineButton;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Drops the built menu. The next appearance rebuilds it through OnAppearingStarted.
            Content = null;
        }

        //==============================
        // Layout Verification
        //==============================
        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }
    }
}
