/*
 * Shows a read-only page of the accurate-time log text. Each time the page starts appearing, it
 * builds a scrolling column with a group title, a separator and one label that holds the text of
 * GTSManager.Instance.DumpLogs. Once the page has finished disappearing, it drops that content
 * again.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Realms;
using Xamarin.Forms;

using EvtaBex.Resx;
using AdobeAnalytics;

namespace EvtaBex
{
    public class DordarioMenuGlobalTimeSyncLogsPage : GarrezoAppPage
    {
        private GTSManager mGTSManager;

        public DordarioMenuGlobalTimeSyncLogsPage()
        {
            // Page Title
            Title = AppResources.accurate_time_logs;

            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            // The dump is read once, when the label is built. The label is a snapshot taken as the
            // page starts appearing, and it does not follow later changes until the page appears
            // again.
            mGTSManager = GTSManager.Instance;

            // The label's width is fixed to the navigation content area and MaxLines is set high,
            // so a long multi-line dump wraps inside the scroll view instead of being cut off.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new DordarioLabel
                        {
                            Style = SettingsStyle.SettingGroupTitleStyle (),
                            Text = AppResources.dump_of_time_correct_info,
                        },
                        new DordarioSeparator(),
                        new DordarioLabel
                        {
                            WidthRequest = App.Model.Navigation.ContentsArea.Width,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(15,30,15,30),
                            Text = mGTSManager.DumpLogs,
                            FontSize = 13,
                            MaxLines = 1000
                        },
                    }
                }
            };
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Clearing Content releases the views built in OnAppearingStarted, and the next
            // appearance rebuilds them. Both overrides must stay paired.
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
