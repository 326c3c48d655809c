/*
 * Builds a "latest update" screen: a title label, then a separator bar with a column header laid
 * over it (country area, time zone with before/after sub-cells, and summertime), and below that a
 * vertically scrolling stack that fills the remaining height. Header columns are placed right to
 * left from the parent's right edge: summertime is 89 wide, time zone 80.5 wide with two 40-wide
 * halves beneath it, and 0.5 gaps between cells; the country area takes whatever width is left.
 * Update rebuilds the stack from scratch, adding one section view per SelfUpdateStatus followed by
 * one row per entry in its Contents.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// 更新ステータスViewQXMJ6
    /// </summary>
    class HomeStatusUpdateViewQXMJ6 : RelativeLayout
    {
        /// <summary>
        ///  カルチャ情報
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        /// <summary>
        /// 日付表示ラベル
        /// </summary>
        private DordarioLabel mDateLabel;

        /// <summary>
        /// コンテンツスタック
        /// </summary>
        private StackLayout mContentStack;

        /// <summary>
        /// テーブルコンテンツ
        /// </summary>
        private ScrollView mTableContent;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aOblong">長方形か</param>
        /// <param name="aWidth">横幅</param>
        /// <param name="aHeight">縦幅</param>
        public HomeStatusUpdateViewQXMJ6(bool aOblong, double aWidth, double aHeight)
        {
            // コンテンツエリアに対して配置する
            Constraint mainAreaLeftConstraint = Constraint.Constant(0);

            // Width is read once from the content area, so the separator and list do not follow a
            // later change of that width.
            Constraint mainAreaWidthConstraint = Constraint.Constant(App.Model.Navigation.ContentsArea.Width);

            // テーマ
            var theme = App.Model.AppTheme();

            // Dateラベル追加
            mDateLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Subtitle3",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.latest_update
            };

            // セパレータ追加
            var separator = new DordarioSeparator()
            {
                HeightRequest = 41.5,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR),
            };

            // 0列目ラベル追加
            var label0 = new DordarioLabel()
            {
                AutomationId = "ATLabel_LeftTitle",
                FontSize = 10,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = AppResources.target_countries_regions
            };

            // YProportional makes Y = 0.5 center the label vertically inside headerBkg, while X =
            // 15 stays absolute.
            AbsoluteLayout.SetLayoutFlags(label0, AbsoluteLayoutFlags.YProportional);
            // Leaves room for the 15 margin and the two fixed columns: aWidth 375 gives 375 − 15 −
            // 80.5 − 89 = 190.5.
            var label0Width = aWidth - 15 - 80.5 - 89;
            AbsoluteLayout.SetLayoutBounds(label0, new Rectangle(15, 0.5, label0Width, AbsoluteLayout.AutoSize));

            var headerBkg = new AbsoluteLayout()
            {
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER)
            };
            // headerBkg is this label's only parent; the other header cells carry their own
            // background color.
            headerBkg.Children.Add(label0);

            // 1列目ラベル追加
            var label1 = new DordarioLabel()
            {
                AutomationId = "ATLabel_MiddleHighTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment =  TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 10,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = AppResources.time_zone
            };

            // 時差表示ラベル追加
            var label1_before = new DordarioLabel()
            {
                AutomationId = "ATLabel_MiddleLeftTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 8,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = AppResources.before
            };

            var label1_after = new DordarioLabel()
            {
                AutomationId = "ATLabel_MiddleRightTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 8,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = AppResources.after
            };

            // サマータイムラベル追加
            var label3 = new DordarioLabel()
            {
                AutomationId = "ATLabel_RightTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 10,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = AppResources.summertime
            };

            // ステータス一覧用テーブル
            mContentStack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // Holds the rows built by Update, so a long history scrolls instead of growing the
            // view.
            mTableContent = new ScrollView()
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = mContentStack
            };

            // 更新のDateLabel
            Constraint dateLabelLeft = Constraint.Constant(15);
            Constraint dateLabelTop = Constraint.Constant(20);

            // No size constraints; the title sizes itself from its text.
            this.Children.Add(mDateLabel, dateLabelLeft, dateLabelTop);

            // Separator starts 20 below the title's bottom edge, following the title's rendered
            // height.
            Constraint separatorTop = Constraint.RelativeToView(mDateLabel, (parent, sibling) => {
                return sibling.Y + sibling.Height + 20;
            });

            this.Children.Add(separator,
                              mainAreaLeftConstraint,
                              separatorTop,
                              mainAreaWidthConstraint);

            // 見出しの上端
            var headTop = Constraint.RelativeToView(separator, (parent, sibling) => {
                // Header cells start 2 below the separator's top; their 39 height ends 0.5 above
                // its 41.5 bottom.
                return sibling.Y + 2;
            });

            var headHeight = Constraint.Constant(39);

            // サマータイムの見出しラベル
            var headRightRight = Constraint.RelativeToParent((parent) => {
                // Right column's left edge: a 375-wide parent gives 375 − 89 = 286.
                return parent.Width - 89;
            });

            var headRightWidth = Constraint.Constant(89);

            this.Children.Add(label3, headRightRight, headTop, headRightWidth, headHeight);

            // 時差エリアの見出しラベル
            var cellAfterRight = Constraint.RelativeToView(label3, (parent, sibling) => {
                // 80.5 width plus a 0.5 gap to the left of the summertime cell: with label3 at 286
                // this gives 205.
                return sibling.X - 80.5 - 0.5;
            });
            var cellAfterTop = headTop;

            var cellAfterWidth = Constraint.Constant(80.5);
            // 19.25 + 0.5 gap + 19 = 38.75, which fits inside the 39-high header row.
            var cellAfterHeight = Constraint.Constant(19.25);

            this.Children.Add(label1, cellAfterRight, cellAfterTop, cellAfterWidth, cellAfterHeight);

            // 前の時差表記
            var cellBeforeTop = Constraint.RelativeToView(label1, (parent, sibling) => {
                // Before/after row starts 0.5 below the time-zone cell.
                return sibling.Y + sibling.Height + 0.5;
            });
            var cellBeforeHeight = Constraint.Constant(19);

            var cellBeforeWidth = Constraint.Constant(40);
            // "Before" shares the time-zone cell's left edge (205 in the example), 40 wide.
            this.Children.Add(label1_before, cellAfterRight, cellBeforeTop, cellBeforeWidth, cellBeforeHeight);

            // 後ろの時差表記
            var cellRight = Constraint.RelativeToView(label3, (parent, sibling) => {
                // "After" sits 40.5 left of the summertime cell (245.5), leaving a 0.5 gap after
                // "before", which ends at 245.
                return sibling.X - 40 - 0.5;
            });
            this.Children.Add(label1_after, cellRight, cellBeforeTop, cellBeforeWidth, cellBeforeHeight);

            // 国エリアの見出しラベル
            var headLeftWidth = Constraint.RelativeToView(label1, (parent, sibling) => {
                // Country header fills from 0 up to 0.5 short of the time-zone cell: 205 − 0.5 =
                // 204.5.
                return sibling.X - 0.5;
            });

            this.Children.Add(headerBkg, mainAreaLeftConstraint, headTop, headLeftWidth, headHeight);

            // リスト
            var listTop = Constraint.RelativeToView(separator, (parent, sibling) => {
                // The list begins at the separator's bottom edge, directly under the header.
                return sibling.Y + sibling.Height;
            });

            var listHeight = Constraint.RelativeToView(separator, (parent, sibling) => {
                // Height is whatever remains below the separator, so the list reaches the parent's
                // bottom.
                return parent.Height - (sibling.Y + sibling.Height);
            });

            this.Children.Add(mTableContent, mainAreaLeftConstraint, listTop, mainAreaWidthConstraint, listHeight);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="aContents">更新履歴リスト</param>
        internal void Update(List<SelfUpdateStatus> aContents)
        {
            // Theme colors are read on each call, so rows built later pick up the current theme.
            var theme = App.Model.AppTheme();
            var cellColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL);
            var separatorColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR);

            // Clearing first makes repeated calls replace the rows instead of adding to them; an
            // empty list leaves the stack empty.
            mContentStack.Children.Clear();

            // Only the first section shows this icon; iconSource is set to null at the end of the
            // first pass.
            var iconSource = "cmn_icon_new";

            foreach (var item in aContents)
            {
                // Each section is headed by the status's Version and added before its own rows,
                // keeping the order of the input.
                var sectionView = new DordarioStatusListSectionView()
                {
                    Title = item.Version,
                    IconSource = iconSource
                };
                sectionView.SetTheme(theme);
                mContentStack.Children.Add(sectionView);
                foreach (var content in item.Contents)
                {
                    // Rows read as CityName,CountryName with no space after the comma, followed by
                    // the before and after time zones and the summertime value.
                    var itemView = new DordarioStatusListItemView
                    {
                        BackgroundColor = cellColor,
                        SeparatorColor = separatorColor,
                        // 国名・都市名
                        TargetText = content.CityName + "," + content.CountryName,
                        // 前回の時差
                        TimeZoneBefor = content.TimeZoneBefore,
                        // 今回の時差
                        TimeZoneAfter = content.TimeZoneAfter,
                        // サマータイム
                        SummerTime = content.SummerTime
                    };
                    // Rows go directly into the shared stack after their section, not into the
                    // section view itself.
                    mContentStack.Children.Add(itemView);
                }

                // 2件め以降は、アイコン非表示にする
                iconSource = null;
            }
        }
    }
}
