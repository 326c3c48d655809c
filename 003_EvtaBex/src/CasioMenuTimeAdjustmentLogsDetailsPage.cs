/*
 * Shows the time-adjustment history of one registered watch as a scrolling list of labels, with
 * the watch's nickname as the page title. The constructor only stores the watch. Each time the
 * page starts appearing, OnAppearingStarted takes at most 100 history strings through
 * SqueezeTimeAdjustmentHistories, turns each into a label with CreateData, and stacks the labels
 * between separators. When the page has finished disappearing, its content is dropped, so the list
 * is rebuilt from the watch's current histories on every appearance.
 */
using SyraZo;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    public class CasioMenuTimeAdjustmentLogsDetailsPage : GarrezoAppPage
    {
        private const int LEFTMARGIN = 15;
        private const int RIGHTMARGIN = 15;
        private const int TOPMARGIN = 35;
        private const int BUTTONMARGIN = 30;
        private const int LINEHEIGHT = 45;
        /// <summary>
        /// The watch is kept so that its histories are read when the page appears, not when it is
        /// constructed.
        /// </summary>
        private RegisteredWatch mRegisteredWatch;
        private ObservableCollection<TimeAdjustmentList> mTimeAdjustmentHistories;

        /// <summary>
        /// Holds one display line; ListItem can be set only through the constructor.
        /// </summary>
        private class TimeAdjustmentList
        {
            public string ListItem { private set; get; }
            public TimeAdjustmentList(string listItem)
            {
                ListItem = listItem;
            }
        }

        /// <summary>
        ///  初期化
        /// </summary>
        public CasioMenuTimeAdjustmentLogsDetailsPage(RegisteredWatch aRegisteredWatch)
        {
            Title = aRegisteredWatch.NickName;
            mRegisteredWatch = aRegisteredWatch;
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        ///  画面遷移アニメーション後の処理
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            IDordarioTheme theme = App.Model.AppTheme();

            mTimeAdjustmentHistories = SqueezeTimeAdjustmentHistories(mRegisteredWatch);

            StackLayout logsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Each entry gets its own label followed by a separator, so the list ends with a
            // separator; together with the leading separator added below, every row is framed
            // above and below.
            foreach (var item in mTimeAdjustmentHistories)
            {
                logsLayout.Children.Add(CreateData(theme, item));
                logsLayout.Children.Add(new DordarioSeparator());
            }

            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
					new DordarioSeparator(),
                    logsLayout,
                }
            };

            // The vertical margins keep the list TOPMARGIN (35) below the top of the page and
            // BUTTONMARGIN (30) above the bottom.
            ScrollView view = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, TOPMARGIN, 0, BUTTONMARGIN),
                Content = layout,
            };

            Content = view;
        }

        /// <summary>
        ///  Labelを作る
        /// </summary>
        private DordarioLabel CreateData(IDordarioTheme theme, TimeAdjustmentList aData)
        {
            // Each row requests a fixed LINEHEIGHT (45) and is inset by 15 on both sides, with the
            // text centred vertically in that height.
            DordarioLabel label = new DordarioLabel
            {
                HeightRequest = LINEHEIGHT,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(LEFTMARGIN, 0, RIGHTMARGIN, 0),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 11,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                Text = aData.ListItem
            };

            return label;
        }

        /// <summary>
        ///  表示が閉じられて移動アニメーション完了後に呼ばれる
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            // Nothing needed later is lost here, because OnAppearingStarted builds a new view tree
            // each time.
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
        ///  履歴リストをSquezzeする
        /// </summary>
        private ObservableCollection<TimeAdjustmentList> SqueezeTimeAdjustmentHistories(RegisteredWatch aRegisteredWatch)
        {
            // The result holds at most the first 100 histories, in their stored order. For
            // example, 250 entries give items 0 to 99, and 7 entries are all copied. No entries
            // give the single placeholder line "No Time Adjustment Histories.", and exactly one
            // entry falls through to the last branch and copies entry 0. The returned list is
            // therefore never empty.
            ObservableCollection<TimeAdjustmentList> squeezedItems = new ObservableCollection<TimeAdjustmentList>();

            if (aRegisteredWatch.TimeAdjustmentHistories.Count > 100){
                for (int ii = 0; ii < 100; ii++){
                    squeezedItems.Add(new TimeAdjustmentList(aRegisteredWatch.TimeAdjustmentHistories[ii]));
                }
            }else if(aRegisteredWatch.TimeAdjustmentHistories.Count > 1){
                for (int ii = 0; ii < aRegisteredWatch.TimeAdjustmentHistories.Count; ii++){
                    squeezedItems.Add(new TimeAdjustmentList(aRegisteredWatch.TimeAdjustmentHistories[ii]));
                }
            }else if(aRegisteredWatch.TimeAdjustmentHistories.Count == 0){
                squeezedItems.Add(new TimeAdjustmentList("No Time Adjustment Histories."));
            }else{
                squeezedItems.Add(new TimeAdjustmentList(aRegisteredWatch.TimeAdjustmentHistories[0]));
            }

            return squeezedItems;
        }
    }
}
