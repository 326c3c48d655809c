/*
 * Lists every watch in BLEManager.Instance.RegisteredWatches as a tappable row showing its
 * nickname and adjustment time, and opens CasioMenuTimeAdjustmentLogsDetailsPage for the tapped
 * watch. OnAppearingStarted rebuilds the whole list each time the page starts appearing, and
 * OnDisappearingFinished releases it, so the rows match the registered watches at appearance time.
 * CreateLineLayout puts a separator above the button built by CreateLineButton, which formats the
 * time through CreateaAdjustmentTimeString. When no watch is registered, a centred message
 * replaces the rows.
 */
using SyraZo;
using System.Globalization;
using System.Collections.Generic;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex
{
    /// <summary>
    /// 時刻修正ログページ
    /// </summary>
    public class CasioMenuTimeAdjustmentLogsPage : GarrezoAppPage
    {
        private List<RegisteredWatch> mRegisteredWatches;
        /// <summary>
        /// A fixed en-US culture keeps the digits in the time string independent of the device's
        /// culture settings.
        /// </summary>
        private readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        /// <summary>
        ///  初期化
        /// </summary>
        public CasioMenuTimeAdjustmentLogsPage()
        {
            Title = AppResources.time_adjustment_logs;
            StatusBarBackgroundVisible = true;
        }
            
        /// <summary>
        ///  画面遷移アニメーション後の処理
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            IDordarioTheme theme = App.Model.AppTheme();

            // The list is read from the shared BLEManager instance on every appearance, not once
            // at construction, so watches registered since the last visit appear.
            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            // レイアウトを作る
            StackLayout lWatchListLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children = {
                    new BoxView {
                        // The first child is a BoxView styled as an untitled group header, and all
                        // rows are appended after it.
                        Style = SettingsStyle.SettingGroupNoTitleStyle(),
                    },
                }
            };

            // Each row brings its own separator above it, so only one closing separator is added
            // after the loop. For example, two watches give: header, separator, button, separator,
            // button, separator.
            if (mRegisteredWatches.Count > 0)
            {
                foreach (RegisteredWatch watch in mRegisteredWatches)
                {
                    lWatchListLayout.Children.Add(CreateLineLayout(watch));
                }

                lWatchListLayout.Children.Add(new DordarioSeparator());
            }
            else
            {
                // In the empty case the message label is framed by separators above and below,
                // like a single row. Its width is taken from the navigation contents area so it
                // spans that area.
                lWatchListLayout.Children.Add(new DordarioSeparator());

                DordarioLabel noWatch = new DordarioLabel
                {
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    HeightRequest = 100,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Text = AppResources.no_watch_is_currently_registered,
                };
                lWatchListLayout.Children.Add(noWatch);
                lWatchListLayout.Children.Add(new DordarioSeparator());
            }
            ScrollView scrollview = new ScrollView
            {
                Content = lWatchListLayout,
            };
            Content = scrollview;
        }

        /// <summary>
        ///  表示が閉じられて移動アニメーション完了後に呼ばれる
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            Content = null; // 表示に使ったGUIを解放
        }

        /// <summary>
        ///  画面のレイアウトが完成してるか確認する
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }

        /// <summary>
        /// 腕時計のタイトルのレイアウトを作る
        /// </summary>
        public StackLayout CreateLineLayout(RegisteredWatch aRegisteredWatch)
        {
            // One row is a separator above the watch's button; the caller adds the final separator
            // after the last row.
            var layout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children = {
                    new DordarioSeparator(),
                    CreateLineButton(aRegisteredWatch),
                }
            };
            return layout;
        }


        /// <summary>
        /// DordarioSettingLineButtonを作る
        /// </summary>
        public DordarioSettingLineButton CreateLineButton(RegisteredWatch aRegisteredWatch)
        {
            // The horizontal row holds the nickname, the formatted adjustment time and an
            // indicator image, in that order.
            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioLabel {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = aRegisteredWatch.NickName,
                    },
                    new DordarioLabel {
                        Style = SettingsStyle.SettingCellStatusStyle(),
                        Text = CreateaAdjustmentTimeString(aRegisteredWatch.TimeAdjustmentTime),
                    },
                    new DordarioImage {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    }
                }
            };
            // These attached properties take effect only when the parent is an AbsoluteLayout.
            // With the All flags, bounds (0,0,1,1) are proportional and make the row cover the
            // parent's full width and height.
            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

            
            DordarioSettingLineButton button = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = { layout }
            };

            // The handler captures this row's watch, so a tap opens the details page for that
            // watch; a new page is created on every tap.
            button.Clicked += (s, a) =>
            {
                CasioMenuTimeAdjustmentLogsDetailsPage page = new CasioMenuTimeAdjustmentLogsDetailsPage(aRegisteredWatch);
                Navigation.Push(page);
            };

            return button;
        }

        /// <summary>
        /// 修正時刻の文字列を作る
        /// </summary>
        public string CreateaAdjustmentTimeString(int aAdjustmentTime)
        {
            // Converts a minute count to H:MM. For example, 485 gives hour 8 and minute 5, and
            // because 5 < 10 a zero is inserted, giving "8:05"; 750 gives "12:30". Hours are not
            // wrapped at 24, so 1500 gives "25:00".
            string timeStr;

            if(aAdjustmentTime != -1){
                int hour = aAdjustmentTime / 60;
                int minute = aAdjustmentTime % 60;
                if (minute < 10)
                {
                    timeStr = hour.ToString(CULTUREINFO_US) + ":0" + minute.ToString(CULTUREINFO_US);
                }
                else
                {
                    timeStr = hour.ToString(CULTUREINFO_US) + ":" + minute.ToString(CULTUREINFO_US);
                }
            }else{
                // The value -1 is not converted to a time and comes back as the text "-1".
                timeStr = aAdjustmentTime.ToString(CULTUREINFO_US);
            }
            return timeStr;
        }
    }
}
