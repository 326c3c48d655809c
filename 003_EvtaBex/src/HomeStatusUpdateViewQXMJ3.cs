/*
 * Shows an update history as a title label, a separator band with a table header drawn over it,
 * and a vertical scroll list below. The header has a left column, a right column 89 wide, and
 * between them a middle column 80.5 wide split into two 40-wide sub-columns. Half-point gaps let
 * the band's colour show between the cells as lines. Update rebuilds the list from
 * SelfUpdateStatus entries: each entry adds a section row for its version, followed by one row per
 * item in it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex
{
    /**
     * @brief 自己更新履歴（QXMJ用）
     */
    class HomeStatusUpdateViewQXMJ3 : RelativeLayout
    {
        private static readonly CultureInfo CULTUREINFO_US
            = new CultureInfo("en-US");                         // 言語圏

        /// <summary>
        /// Title label at the top left. The separator band is positioned from its laid-out height.
        /// </summary>
        private DordarioLabel mDateLabel;                          // 更新日

        /// <summary>
        /// Holds the history rows. Update clears and refills it each time.
        /// </summary>
        private StackLayout mContentStack;                      // 情報
        /// <summary>
        /// Scrolls mContentStack in the space between the separator's bottom and the bottom of the
        /// view.
        /// </summary>
        private ScrollView mTableContent;                       // テーブル

        /// <summary>
        /// aWidth is used only for the width of the left header label; every other width comes from
        /// the contents area.
        /// </summary>
        public HomeStatusUpdateViewQXMJ3(bool aOblong, double aWidth, double aHeight)
        {
            double width = App.Model.Navigation.ContentsArea.Width;

            Constraint left = Constraint.Constant(0);
            Constraint contentsWidth = Constraint.Constant(width);

            // テーマ
            IDordarioTheme theme = App.Model.AppTheme();

            // 更新日ラベル
            mDateLabel = new DordarioLabel
                             {
                                 AutomationId = "ATLabel_Subtitle3",
                                 DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                                 FontSize = 19,
                                 TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                                 Text = AppResources.latest_update
                             };

            // 区切り線
            var separator
                = new DordarioSeparator
                      {
                          HeightRequest = 41.5,
                          BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR)
                      };

            // テーブルヘッダーレイアウト
            var tableHeaderItemLeft
                = new DordarioLabel
                      {
                          AutomationId = "ATLabel_LeftTitle",
                          FontSize = 10,
                          TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          Text = AppResources.target_countries_regions,
                      };
            // Only Y is proportional: the label sits at X 15 and is vertically centred (0.5) in
            // its header cell.
            AbsoluteLayout.SetLayoutFlags(tableHeaderItemLeft, AbsoluteLayoutFlags.YProportional);
            // Removes the left inset and the middle and right column widths. For example, an
            // aWidth of 360 gives 360 - 15 - 80.5 - 89 = 175.5.
            var width2 = aWidth - 15.0 - 80.5 - 89.0;
            AbsoluteLayout.SetLayoutBounds(
                tableHeaderItemLeft,
                new Rectangle(15.0, 0.5, width2, AbsoluteLayout.AutoSize));
            // The left header background. Its width is set later to end 0.5 before the middle
            // column.
            var tableHeaderLeft
                = new AbsoluteLayout
                      {
                          BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          Children = { tableHeaderItemLeft }
                      };

            // The top half of the middle column (80.5 x 19.25); the two sub-column labels sit
            // under it.
            var tableHeaderItemMiddleHigh
                = new DordarioLabel
                      {
                          AutomationId = "ATLabel_MiddleHighTitle",
                          HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          FontSize = 10,
                          TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          Text = AppResources.time_zone
                      };
            var tableHeaderItemMiddleLow1
                = new DordarioLabel
                      {
                          AutomationId = "ATLabel_MiddleLeftTitle",
                          HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          FontSize = 8,
                          TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          Text = AppResources.before
                      };
            var tableHeaderItemMiddleLow2
                = new DordarioLabel
                      {
                          AutomationId = "ATLabel_MiddleRightTitle",
                          HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          FontSize = 8,
                          TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          Text = AppResources.after
                      };

            var tableHeaderItemRight
                = new DordarioLabel
                      {
                          AutomationId = "ATLabel_RightTitle",
                          HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                          BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          FontSize = 10,
                          TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                          Text = AppResources.summertime,
                      };

            // 更新履歴内容
            mContentStack
                = new StackLayout
                      {
                          Orientation = StackOrientation.Vertical,
                          HorizontalOptions = LayoutOptions.FillAndExpand,
                          Spacing = 0
                      };
            // 更新履歴テーブル
            mTableContent
                = new ScrollView
                      {
                          Orientation = ScrollOrientation.Vertical,
                          HorizontalOptions = LayoutOptions.FillAndExpand,
                          Content = mContentStack
                      };

            // 日付ラベルを配置
            Children.Add(
                mDateLabel,
                Constraint.Constant(15.0),
                Constraint.Constant(20.0),
                null,
                null);

            // 区切り線の上端
            Constraint separatorY
                = Constraint.RelativeToView(mDateLabel, (parent, sibling) => sibling.Y + sibling.Height + 20.0);

            // 区切り線を配置
            Children.Add(
                separator,
                left,
                separatorY,
                contentsWidth,
                null);

            // 表ヘッダの上端と高さ
            Constraint headerY = Constraint.RelativeToView(separator, (parent, sibling) => sibling.Y + 2);
            // The header is 39 high and starts 2 below the band's top, so it covers 2..41 of the
            // 41.5 band. The band shows as a 2-point line above the header and a 0.5-point line
            // below it.
            Constraint headerHeight = Constraint.Constant(39.0);

            // 表ヘッダを配置
            Children.Add(
                tableHeaderItemRight,
                Constraint.RelativeToParent(parent => parent.Width - 89.0),
                headerY,
                Constraint.Constant(89.0),
                headerHeight);

            // With a parent width of 360 the right column is at X 271, so the middle starts at 271
            // - 80.5 - 0.5 = 190 and ends at 270.5, leaving a 0.5 line before the right column.
            Constraint middleX
                = Constraint.RelativeToView(tableHeaderItemRight, (parent, sibling) => sibling.X - 80.5 - 0.5/*左上帯ビューの右端線を共有するため*/);
            Children.Add(
                tableHeaderItemMiddleHigh,
                middleX,
                headerY,
                Constraint.Constant(80.5),
                Constraint.Constant(19.25));

            // The lower row starts 0.5 under the upper half, so 19.25 + 0.5 + 19 = 38.75 stays
            // inside the 39 header.
            Constraint middleLowY
                = Constraint.RelativeToView(tableHeaderItemMiddleHigh, (parent, sibling) => sibling.Y + sibling.Height + 0.5);
            Children.Add(
                tableHeaderItemMiddleLow1,
                middleX,
                middleLowY,
                Constraint.Constant(40.0),
                Constraint.Constant(19.0));

            // At X 271 - 40.5 = 230.5 this sits 0.5 after the left sub-column (190 to 230) and
            // ends 0.5 before the right column.
            Children.Add(
                tableHeaderItemMiddleLow2,
                Constraint.RelativeToView(tableHeaderItemRight, (parent, sibling) => sibling.X - 40.0 - 0.5/*左上帯ビューの右端線を共有するため*/),
                middleLowY,
                Constraint.Constant(40.0),
                Constraint.Constant(19.0));

            // The width is middle.X - 0.5, which is 189.5 in the 360 example, leaving a half-point
            // line before the middle column.
            Children.Add(
                tableHeaderLeft,
                left,
                headerY,
                Constraint.RelativeToView(tableHeaderItemMiddleHigh, (parent, sibling) => sibling.X - 0.5/*左上帯ビューの右端線を共有するため*/),
                headerHeight);

            // 更新履歴スクロールビュー
            Children.Add(
                mTableContent,
                left,
                Constraint.RelativeToView(separator, (parent, sibling) => sibling.Y + sibling.Height),
                contentsWidth,
                Constraint.RelativeToView(separator, (parent, sibling) => parent.Height - (sibling.Y + sibling.Height)));
        }

        /**
         * 更新履歴を更新します
         */
        internal void Update(List<SelfUpdateStatus> aContents)
        {
            // Colours are read from the current theme on every call, so rows built here use the
            // theme active at that moment.
            IDordarioTheme theme = App.Model.AppTheme();

            Color cellColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL);
            Color separatorColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR);

            // Clearing first makes each call replace the rows instead of adding to them. An empty
            // list leaves the table empty.
            mContentStack.Children.Clear();

            // Only the first section gets this icon, because the name is set to null after the
            // first entry is processed.
            string imageName = "cmn_icon_new";

            foreach (var content in aContents)
            {
                var view
                    = new DordarioStatusListSectionView
                          {
                              Title = content.Version,
                              IconSource = imageName
                          };
                view.SetTheme(theme);
                mContentStack.Children.Add(view);

                foreach (var item in content.Contents)
                {
                    var cellView
                        = new DordarioStatusListItemView
                              {
                                  BackgroundColor = cellColor,
                                  SeparatorColor = separatorColor,
                                  TargetText = item.CityName + "," + item.CountryName,
                                  TimeZoneBefor = item.TimeZoneBefore,
                                  TimeZoneAfter = item.TimeZoneAfter,
                                  SummerTime = item.SummerTime
                              };
                    mContentStack.Children.Add(cellView);
                }
                // Every section after the first gets a null icon source.
                imageName = null;
            }
        }
    }
}
