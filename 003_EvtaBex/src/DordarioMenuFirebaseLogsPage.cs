/*
 * Shows the watch connection logs held by Analytics.Instance as a read-only list, one label per
 * log entry. The constructor takes the list reference once and builds the view immediately, and
 * OnAppearingStarted adds nothing, so later appearances reuse that view. A null or empty list
 * gives a fixed no-data view. Otherwise CreateList stacks one label per dictionary, each built by
 * CreateData from the keys in CHECK_KEY.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// このクラスは、background:囲にスクロール機能をつけていますので、
    /// ご注意下さい。
    /// </summary>
    class DordarioMenuFirebaseLogsPage : GarrezoAppPage
    {
        /// <summary>
        /// Sets which log fields are shown and in what order. CreateData prints only these keys, in
        /// this order, and skips any key an entry lacks; keys not listed here are never shown.
        /// </summary>
        private readonly List<string> CHECK_KEY = new List<string>()
        {
            "v01","v02",
            "v16","v17","v18","v19","v20","v21","v22","v23","v24","v25","v26",
            "v31","v32","v33","v34","v35","v36","v37","v38","v39","v40",
        };

        private List<Dictionary<string,string>> mFirebaseWatchConnectionLogs;

        public DordarioMenuFirebaseLogsPage() : base()
        {
            Title = "Firebase Logs";
            StatusBarBackgroundVisible = true;

            mFirebaseWatchConnectionLogs = Analytics.Instance.FirebaseWatchConnectionLogs;

            InitLayout();
        }

        /// <summary>
        /// レイアウト初期化
        /// </summary>
        private void InitLayout()
        {
            // A null list and a zero count are both treated as no data.
            if (mFirebaseWatchConnectionLogs != null && mFirebaseWatchConnectionLogs.Count > 0)
            {
                Content = CreateList();
            }
            else
            {
                Content = CreateNoList();
            } 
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


        private ScrollView CreateList() 
        {
            IDordarioTheme theme;

            theme = App.Model.AppTheme();//ダーク or ノーマル

            List<Dictionary<string, string>> aLogData = mFirebaseWatchConnectionLogs;

            StackLayout aContents = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand };

            // A separator follows every entry, including the last.
            foreach (Dictionary<string, string> aLogDatum in aLogData)
            {
                aContents.Children.Add(CreateData(aLogDatum));
                aContents.Children.Add(new DordarioSeparator());
            }

            StackLayout solidBackground = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    new BoxView() { HeightRequest = 35 }, //一番うえの余白
                    new DordarioSeparator(),
                    aContents,
                    new BoxView() { HeightRequest = 30 } //一番したの余白
                },
            };

            ScrollView aBackgroundContents = new ScrollView()
            {
                Content = solidBackground,
            };

            return aBackgroundContents;
        }

        private DordarioLabel CreateData(Dictionary<string, string> aLogData)
        {
            // The text starts with a line break, so each label begins with an empty line. Example:
            // for v02 = x, v01 = y, v99 = z the text is a break, then "v01: y", then "v02: x",
            // each ending in a break; v99 is dropped. An entry with none of the keys gives only
            // the leading break.
            string mTextLogData = "\r\n";

            foreach (string aKey in CHECK_KEY)
            {
                if (aLogData.ContainsKey(aKey))
                {
                    mTextLogData = mTextLogData + aKey + ": " + aLogData[aKey] + "\r\n";
                }
            }

            DordarioLabel mEditText = new DordarioLabel
            {
                FontSize = 11,
                VerticalTextAlignment = TextAlignment.Center,
                Text = mTextLogData,
                Margin = new Thickness(15, 0, 15, 0),
                LineSpacingExtra = 3
            };

            return mEditText;
        }


        /// <summary>
        /// Unlike CreateList, this view is not wrapped in a ScrollView. It holds a single
        /// fixed-height message row between separators, with the same top and bottom spacers.
        /// </summary>
        private StackLayout CreateNoList()
        {
            StackLayout aContents = new StackLayout()
            {
                Spacing = 0,
                Children =
                    {
                        new BoxView() { HeightRequest = 35 }, //一番うえの余白

                        new DordarioSeparator(),
                        new DordarioLabel
                        {
                            HeightRequest = 45,
                            VerticalTextAlignment = TextAlignment.Center,
                            Margin = new Thickness(15, 0, 15, 0),
                            Text = "no data."
                        },

                        new DordarioSeparator(),

                        new BoxView() { HeightRequest = 30 } //一番したの余白
                    },
            };
            return aContents;
        }
    }
}
