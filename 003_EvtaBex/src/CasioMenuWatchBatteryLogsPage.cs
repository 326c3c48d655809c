/*
 * Builds a scrollable battery-log list for the registered watches. Each row shows the watch's
 * nickname, its latest battery log value in hexadecimal, up to twelve history values in
 * hexadecimal, and the level text from WatchUtils.GetBatteryLevel. The whole layout is rebuilt
 * from BLEManager.Instance.RegisteredWatches each time the page starts appearing, and it is
 * dropped again when the page finishes disappearing. When the list is empty, a centred message
 * between two separators takes the place of the rows.
 */
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using static EvtaBex.Resx.AppResources;

namespace EvtaBex
{
    public class CasioMenuWatchBatteryLogsPage : GarrezoAppPage
    {
        /// <summary>
        /// Reassigned from the BLE manager on every appearance and read only inside
        /// OnAppearingStarted.
        /// </summary>
        private List<RegisteredWatch> mRegisteredWatches;
        public CasioMenuWatchBatteryLogsPage() : base()
        {
            Title = watch_battery_logs;
            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            IDordarioTheme theme = App.Model.AppTheme();

            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            StackLayout mainStackLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                    {
                        new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() }
                    }
            };

            // Each row from CreateLineLayout starts with its own separator, so a single separator
            // added after the loop closes the last row.
            if (mRegisteredWatches.Count > 0)
            {
                foreach (var registeredWatch in mRegisteredWatches)
                {
                    mainStackLayout.Children.Add(CreateLineLayout(registeredWatch));
                }

                mainStackLayout.Children.Add(new DordarioSeparator());
            }
            else
            {
                mainStackLayout.Children.Add(new DordarioSeparator());

                DordarioLabel noTextLabel = new DordarioLabel
                {
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    HeightRequest = 100,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Text = no_watch_is_currently_registered
                };

                mainStackLayout.Children.Add(noTextLabel);
                mainStackLayout.Children.Add(new DordarioSeparator());
            }

            ScrollView accountSettingScrollView = new ScrollView
            {
                Content = mainStackLayout,
            };

            // Replaces any earlier content with a freshly built tree, so the page reflects the
            // watch list as it stood at this appearance.
            Content = accountSettingScrollView;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Releases the view tree while the page is hidden; OnAppearingStarted rebuilds it, so
            // the page can appear again without stale rows.
            Content = null;
        }

        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }

        public StackLayout CreateLineLayout(RegisteredWatch aRegisteredWatch)
        {
            // The history text is computed first because the label concatenates it. For example, a
            // nickname "A", a latest value of 255 and histories {1, 16} give "A\nNew ff\nData 1 10
            // \n" followed by the level text.
            string logStrings = CreateBatteryLogHistories(aRegisteredWatch.BatteryLogHistories);
            
            StackLayout lineLayout;
            {

                lineLayout = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new DordarioSeparator(),
                        new DordarioLabel
                        {
                            Style = SettingsStyle.SettingCellNameStyle(),
                            Margin = new Thickness(15, 30, 15, 30),
                            Text = aRegisteredWatch.NickName + "\nNew " + aRegisteredWatch.BatteryLogLatest.ToString("x") + "\nData " + logStrings + "\n" +
                                   WatchUtils.GetBatteryLevel(aRegisteredWatch.BatteryLogLatest, aRegisteredWatch.BatteryLogHistories, aRegisteredWatch.WatchModel)
                        }
                    }
                };
            }

            return lineLayout;
        }

        private string CreateBatteryLogHistories(uint[] aLogs)
        {
            var logs = "";
            // Arrays longer than 12 are cut to their first 12 entries, and shorter ones are shown
            // whole. An empty array yields "", while a null array throws on Length.
            if (aLogs.Length > 12)
            {
                for (var i = 0; i < 12; i++)
                {
                    // The "x" format gives lowercase hexadecimal, so 255 becomes "ff". Every value
                    // is followed by a space, which leaves a trailing space.
                    logs +=  aLogs[i].ToString("x") + " ";
                }
            }
            else
            {
                foreach (var log in aLogs)
                {
                    logs += log.ToString("x") + " ";
                }
            }
            return logs;
        }
    }
}
