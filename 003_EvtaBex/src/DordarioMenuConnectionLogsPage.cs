/*
 * Lists each watch that BLEManager holds as registered, with one tappable row per watch, and opens
 * a connection log details page for the tapped watch. OnAppearingStarted rebuilds the list from
 * BLEManager on each appearance, and OnDisappearingFinished clears Content again. The list
 * therefore reflects the registered watches as of the latest appearance. CreateLineLayout puts a
 * separator above each row built by CreateLineButton, and one closing separator follows the last
 * row.
 */
using System.Collections.Generic;
using DORDARIO_UI_Kit;
using SyraZo;
using Xamarin.Forms;


namespace EvtaBex
{
    public class DordarioMenuConnectionLogsPage : GarrezoAppPage
    {
        /// <summary>
        /// Reassigned on each appearance and read only while the rows are built.
        /// </summary>
        List<RegisteredWatch> mRegisteredWatches;

        public DordarioMenuConnectionLogsPage()
        {
            //	ページのタイトルを表示する
            this.Title = Resx.AppResources.connection_logs;

            StatusBarBackgroundVisible = true;

        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            //	登録済みの時計リストを取得する
            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            //
            //	画面全体を作成する
            //
            var layoutContent = new StackLayout() //	レイアウト情報などの記述
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle() },
                }
            };

            //	スクロールにより、画面領域外の表示を可能にする
            var tabFrame = new ScrollView()
            {
                Content = layoutContent           //	表示部分
            };

            // With no watches, a centered message row framed by separators takes the place of the
            // list.
            if(mRegisteredWatches.Count > 0)
            {
                //	登録済み時計の数分、ライン作成を繰り返す
                foreach (var value in mRegisteredWatches)
                {
                    layoutContent.Children.Add(CreateLineLayout(value));
                }
                // Closes the list with a bottom line; each row already carries its own top
                // separator.
                layoutContent.Children.Add(new DordarioSeparator());
            }

            else
            {
                //	情報取得対象の時計が存在しない場合、次のメッセージを表示する
                layoutContent.Children.Add(new DordarioSeparator());
                layoutContent.Children.Add(new DordarioLabel()
                {
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    HeightRequest = 100,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Text = Resx.AppResources.no_watch_is_currently_registered,
                });
                layoutContent.Children.Add(new DordarioSeparator());
            }

            Content = tabFrame;

        }

        /// <summary>
        /// Create line of items.(a separator)
        /// </summary>
        /// <param name="aRegisteredWatch"></param>
        /// <returns></returns>
        public StackLayout CreateLineLayout(RegisteredWatch aRegisteredWatch)
        {
            //
            //	登録対象の時刻リストの情報を取得し、項目リストを作成する
            //
            //	独自項目を登録するコンポーネントの配列作成
            var layoutContent = new StackLayout() //	レイアウト情報などの記述
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new DordarioSeparator(),
                    CreateLineButton(aRegisteredWatch),
                }
            };

            return layoutContent;
        }

        /// <summary>
        /// Builds the clickable row, with the nickname on the left and an indicator image beside
        /// it, wrapped in a line button.
        /// </summary>
        public DordarioSettingLineButton CreateLineButton(RegisteredWatch aRegisteredWatch)
        {
            var stack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioLabel { 
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = aRegisteredWatch.NickName},
                    new DordarioImage { 
                        Style = SettingsStyle.SettingCellIndicatorStyle()},
                }
            };
            // With all flags set, every bound is proportional, so the rectangle 0,0,1,1 makes the
            // row content fill its absolute-layout parent.
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0, 0, 1, 1));

            var item = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = {
                    stack,
                }
            };

            // The handler captures this row's watch, so each row opens the details page for its
            // own watch.
            item.Clicked += (s,a) =>
            {
                //	通信ログ確認リストを表示する
                var page = new DordarioMenuConnectionLogsDetailsPage(aRegisteredWatch);
                this.Navigation.Push(page, true);
            };

            return item;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Drops the view tree once the page is gone; OnAppearingStarted builds a new one
            // before the page shows again.
            Content = null;
        }

        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }
    }
}
