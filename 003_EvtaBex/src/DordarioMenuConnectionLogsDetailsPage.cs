/*
 * Shows the stored connection log dumps for one registered watch as a plain vertical list of text
 * rows. The constructor builds the whole layout once through InitLayout. InitLayout calls
 * SqueezeConnectionHistory to copy at most the first 100 history entries into ConnectionList
 * wrappers, then calls CreateData to turn each entry into a fixed-height label. Because the
 * content is built at construction, entries added while the page is open appear only on a newly
 * created page.
 */
using System.Collections.ObjectModel;

using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;


namespace EvtaBex
{
    public class DordarioMenuConnectionLogsDetailsPage : GarrezoAppPage
    {
        const int LEFTMARGIN = 15;	//	左側余白
        const int RIGHTMARGIN = 15;	//	右側余白
        const int TOPMARGIN = 35;	// 上余白
        const int BUTTONMARGIN = 30;	// 仕切り左余白

        const int LINEHEIGHT = 45;	//	1ライン当たりの高さ

        RegisteredWatch mRegisteredWatch;

        ObservableCollection<ConnectionList> mConnectionHistories;

        public DordarioMenuConnectionLogsDetailsPage(RegisteredWatch aRegisteredWatch)
        {
            //	ページのタイトルを表示する
            Title = aRegisteredWatch.NickName;

            // Must be set before InitLayout runs below, because InitLayout reads the watch from
            // this field.
            mRegisteredWatch = aRegisteredWatch;

            StatusBarBackgroundVisible = true;

            Content = InitLayout();
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
        }

        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }

        private ScrollView InitLayout()
        {
            var theme = App.Model.AppTheme();

            //	通信ログリストからログを取得する
            mConnectionHistories = SqueezeConnectionHistory(mRegisteredWatch);

            //	詳細情報用layoutを作成
            var detailHeaderLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Each entry becomes a label followed by a separator, so n entries give 2n children.
            foreach (var list in mConnectionHistories)
            {
                detailHeaderLayout.Children.Add(CreateData(theme,list));

                //	仕切り線
                detailHeaderLayout.Children.Add(new DordarioSeparator());
            }

            // A top gap and separator, then the rows, then a bottom gap; Spacing 0 keeps these
            // pieces flush.
            var detailLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    new BoxView(){HeightRequest = TOPMARGIN},

                    new DordarioSeparator(), 

                    detailHeaderLayout, 

                    new BoxView(){HeightRequest = BUTTONMARGIN}

                    
                }
            };

            var detailScrollLayout = new ScrollView()
            {
                Content = detailLayout,
            };

            return detailScrollLayout;

        }

        /// <summary>
        /// Builds one row: a single label of LINEHEIGHT, inset by LEFTMARGIN and RIGHTMARGIN, that
        /// shows the entry's text.
        /// </summary>
        private DordarioLabel CreateData(IDordarioTheme theme, ConnectionList aData)
        {
            //	項目左側テキスト
            var label = new DordarioLabel
            {
                HeightRequest = LINEHEIGHT,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(LEFTMARGIN, 0, RIGHTMARGIN, 0),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 11,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                Text = aData.ListItem.ToString(),
            };

            return label;
        }

        /// <summary>
        /// Wraps one line of text for the list; ListItem can be set only through the constructor.
        /// </summary>
        private class ConnectionList
        {
            public ConnectionList(string listItem)
            {
                ListItem = listItem;
            }

            public string ListItem { get; private set; }
        }

        /// <summary>
        /// Copies the watch's histories in index order, capped at 100. For example, 250 entries
        /// give the first 100, exactly 100 give all 100, 7 give all 7 and 1 gives that one. With 0
        /// entries a single "No Connection Histories." row is added, so the list is never empty.
        /// </summary>
        private ObservableCollection<ConnectionList> SqueezeConnectionHistory(RegisteredWatch aRegisteredWatch)
        {
            ObservableCollection<ConnectionList> tempConnectionList = new ObservableCollection<ConnectionList>();

            if (aRegisteredWatch.ConnectionHistories.Count > 100)
            {
                for (int index = 0; index < 100; index++)
                {
                    tempConnectionList.Add(new ConnectionList(aRegisteredWatch.ConnectionHistories[index].DumpLogs));
                }
            }
            else if (aRegisteredWatch.ConnectionHistories.Count > 1)
            {
                for (int index = 0; index < aRegisteredWatch.ConnectionHistories.Count; index++)
                {
                    tempConnectionList.Add(new ConnectionList(aRegisteredWatch.ConnectionHistories[index].DumpLogs));
                }
            }
            else if (aRegisteredWatch.ConnectionHistories.Count > 0)
            {
                tempConnectionList.Add(new ConnectionList(aRegisteredWatch.ConnectionHistories[0].DumpLogs));
            }
            else
            {
                tempConnectionList.Add(new ConnectionList("No Connection Histories."));
            }

            return tempConnectionList;
        }
    }
}
