/*
 * Builds a status panel with a dark upper band and a lower area split by a thin vertical
 * separator. The band holds a title, a caption and a day-range graph; the lower left shows the
 * latest adjustment date and time, and the lower right shows caption text about the systems used.
 * All positions and sizes are worked out once in the constructor from the navigation contents
 * width and the oblong flag. The graph's points, total count and axis labels come from
 * HomeStatusUtils for the Day state and the given date. Afterwards, Update fills the date and time
 * labels, and the two animation methods are passed through to the graph.
 */
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// Lays out its children with absolute constant constraints or constraints relative to
    /// siblings, so its look depends on the width captured at construction rather than on later
    /// resizes.
    /// </summary>
    internal class HomeStatusAdjustViewQXMJ7 : RelativeLayout
    {
        /// <summary>
        /// Fixed culture, so the date and time text from Update is formatted with en-US rules
        /// whatever the device locale is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");
        private readonly string mIdentifier;
        private DordarioGraphView mGraphView;
        private DordarioLabel mDateLabel;
        private DordarioLabel mTimeLabel;

        /// <summary>
        /// Write-only, and it affects only the graph; the background band and the labels keep their
        /// own opacity.
        /// </summary>
        internal double ChildrenOpacity { set { mGraphView.Opacity = value; } }
        /// <summary>
        /// Like ChildrenOpacity, this hides or shows only the graph, not the rest of the panel.
        /// </summary>
        internal bool IsChildrenVisible { set { mGraphView.IsVisible = value; } }

        /// <summary>
        /// aOblong switches two values: the band height (325 vs 290) and the graph's top (101 vs
        /// 86), so the graph keeps its place inside the taller or shorter band.
        /// </summary>
        public HomeStatusAdjustViewQXMJ7(bool aOblong, string aIdentifier, DateTime aToday)
        {
            // Serves as the band's height, the lower area's top, and the amount taken off the
            // parent height for the lower area. For example, with aOblong and a parent 500 high,
            // the lower area gets 500 - 325 = 175.
            var upperHeight = aOblong ? 325d : 290d;
            // Read once here; every width and half width below is wrapped in Constraint.Constant,
            // so a later change of the contents area does not reflow this view.
            var width = App.Model.Navigation.ContentsArea.Width;
            var halfWidth = width / 2;
            var left = Constraint.Constant(0);
            var widthConstraint = Constraint.Constant(width);
            var halfWidthConstraint = Constraint.Constant(halfWidth);
            var theme = App.Model.AppTheme();

            // 背景.
            var upperView = new AbsoluteLayout()
            {
                BackgroundColor = Color.FromHex("#0B2346"),
            };
            // 補正回数ラベル.
            var captionTitleLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Subtitle1",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.number_of_times,
            };
            // 補正回数説明ラベル.
            var captionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Body1",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.display_the_number_a,
            };

            // Each of the four helper calls below gets the same identifier, the Day state and
            // aToday, so the plotted points, the total and the axis labels all describe the same
            // period. The empty lists are passed in for the helpers to fill.
            var graphData = new List<double>();
            // Fills graphData with the points handed to GraphData below.
            HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, DordarioGraphView.GraphState.Day, aToday);
            // Returned as a value rather than filled into a list; it becomes TotalDataCount on the
            // graph.
            var totalCount = HomeStatusUtils.StatusCount(aIdentifier, DordarioGraphView.GraphState.Day, aToday);
            var horizontalLabelStrings = new List<string>();
            // Fills the horizontal axis labels, matched to the points from CreateGraphEdgePoint
            // for the same state and date.
            HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, horizontalLabelStrings, DordarioGraphView.GraphState.Day, aToday);
            var verticalLabelStrings = new List<string>();
            // Fills the vertical axis labels for the same identifier, state and date.
            HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, verticalLabelStrings, DordarioGraphView.GraphState.Day, aToday);
            // グラフ.
            mGraphView = new DordarioGraphView
            {
                State = DordarioGraphView.GraphState.Day,
                GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),

                TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.Day),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.Day),
                GraphData = graphData,
                TotalDataCount = totalCount,
                HorizontalPeriodLabelText = horizontalLabelStrings,
                VerticalPeriodLabelText = verticalLabelStrings,
            };
            // セパレーター.
            var separator = new DordarioSeparator
            {
                HeightRequest = 82,
                WidthRequest = 0.5,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_ADJUST_SEPARATOR),
            };
            // 最終補正日.
            var adjustDateCaptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                LineSpacingExtra = 0,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = AppResources.latest_correction_date,
            };
            // 補正日ラベル.
            mDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftDate",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " ",
            };
            // 補正時ラベル.
            mTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftTime",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 12,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " ",
            };
            // 補正システムラベルのタイトル.
            var systemCaptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_RightCaption",
                FontSize = 12,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.utilizing_these_systems,
            };
            // 補正システムラベルの説明ラベル.
            var systemLabel1 = new DordarioLabel
            {
                AutomationId = "ATLabel_RightBody1",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.time_server_system,
            };
            // 補正システムラベルの説明ラベル.
            var systemLabel2 = new DordarioLabel
            {
                AutomationId = "ATLabel_RightBody2",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.radio_signal_system,
            };
            // 最終補正日ビュー.
            var adjustDateView = new RelativeLayout();
            // The separator sits at half the width and is centred vertically, using its 82-unit
            // requested height. With a lower area 175 high, its top is (175 - 82) / 2 = 46.5, and
            // every right-column label and the left caption hang off this position.
            adjustDateView.Children.Add(separator,
                xConstraint: halfWidthConstraint,
                yConstraint: Constraint.RelativeToParent((RelativeLayout parent) => { return (parent.Height - separator.Height) / 2; })
            );
            // Tops out 8 below the separator's top. Its height is measured beforehand with
            // GetHeight2 at half the width, because a constant height constraint does not grow
            // with the text.
            adjustDateView.Children.Add(adjustDateCaptionLabel,
                xConstraint: left,
                yConstraint: Constraint.RelativeToView(separator, (RelativeLayout parent, View sibling) => { return sibling.Y + 8; }),
                widthConstraint: halfWidthConstraint,
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(adjustDateCaptionLabel, halfWidth))
            );
            // The top is the caption's bottom minus its font descent plus 16, so the gap is
            // measured from the text baseline rather than the box edge. For example, Y 54.5,
            // Height 20 and descent 4 give 54.5 + 20 - 4 + 16 = 86.5.
            adjustDateView.Children.Add(mDateLabel,
                xConstraint: left,
                yConstraint: Constraint.RelativeToView(adjustDateCaptionLabel, (RelativeLayout parent, View sibling) => { return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16; }),
                widthConstraint: halfWidthConstraint,
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(mDateLabel, halfWidth))
            );
            // Chained to the date label the same way with a gap of 10, so changing the date
            // label's font or height moves this label too.
            adjustDateView.Children.Add(mTimeLabel,
                xConstraint: left,
                yConstraint: Constraint.RelativeToView(mDateLabel, (RelativeLayout parent, View sibling) => { return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 10; }),
                widthConstraint: halfWidthConstraint,
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(mTimeLabel, halfWidth))
            );
            // 補正システム.
            adjustDateView.Children.Add(systemCaptionLabel,
                xConstraint: Constraint.RelativeToView(separator, (RelativeLayout parent, View sibling) => { return sibling.X + 20; }),
                yConstraint: Constraint.RelativeToView(separator, (RelativeLayout parent, View sibling) => { return sibling.Y + 8; }),
                widthConstraint: Constraint.Constant(halfWidth - 20 - 20),
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(systemCaptionLabel, halfWidth - 20 - 20))
            );
            // The right column starts 20 past the separator and is halfWidth - 40 wide, leaving 20
            // on each side. A width of 375 gives 187.5 - 40 = 147.5. The heights are measured at
            // that same width so wrapping matches.
            adjustDateView.Children.Add(systemLabel1,
                xConstraint: Constraint.RelativeToView(separator, (RelativeLayout parent, View sibling) => { return sibling.X + 20; }),
                yConstraint: Constraint.RelativeToView(systemCaptionLabel, (RelativeLayout parent, View sibling) => { return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16; }),
                widthConstraint: Constraint.Constant(halfWidth - 20 - 20),
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(systemLabel1, halfWidth - 20 - 20))
            );
            // Follows the first body label baseline with a tighter gap of 5, so the two body lines
            // read as one block.
            adjustDateView.Children.Add(systemLabel2,
                xConstraint: Constraint.RelativeToView(separator, (RelativeLayout parent, View sibling) => { return sibling.X + 20; }),
                yConstraint: Constraint.RelativeToView(systemLabel1, (RelativeLayout parent, View sibling) => { return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 5; }),
                widthConstraint: Constraint.Constant(halfWidth - 20 - 20),
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(systemLabel2, halfWidth - 20 - 20))
            );

            // タイトル.
            var titleX = Constraint.Constant(15);
            // Leaves 15 on each side for the title and caption; GetHeight2 below is given the same
            // width, so the measured heights fit the wrapping.
            var titleWidthSize = Constraint.Constant(width - 15 - 15);
            // Added first, so the band lies behind the title, caption and graph added after it.
            Children.Add(upperView, left, left, widthConstraint, Constraint.Constant(upperHeight));
            // Fixed at 20 from the top, and it anchors the caption below it.
            Children.Add(captionTitleLabel,
                xConstraint: titleX,
                yConstraint: Constraint.Constant(20),
                widthConstraint: titleWidthSize,
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(captionTitleLabel, width - 15 - 15))
            );
            // Placed 20 below the title's baseline (bottom minus descent), the same way as the
            // labels in the lower area.
            Children.Add(captionLabel,
                xConstraint: titleX,
                yConstraint: Constraint.RelativeToView(captionTitleLabel, (RelativeLayout parent, View sibling) => { return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 20; }),
                widthConstraint: titleWidthSize,
                heightConstraint: Constraint.Constant(DependencyService.Get<IDependencyUtils>().GetHeight2(captionLabel, width - 15 - 15))
            );
            // グラフ.
            Children.Add(mGraphView,
                xConstraint: left,
                yConstraint: Constraint.Constant(aOblong ? 101 : 86),
                widthConstraint: widthConstraint,
                heightConstraint: null
            );
            // ビュー.
            Children.Add(adjustDateView,
                xConstraint: left,
                yConstraint: Constraint.Constant(upperHeight),
                widthConstraint: widthConstraint,
                heightConstraint: Constraint.RelativeToParent((RelativeLayout parent) => { return parent.Height - upperHeight; })
            );
        }

        /// <summary>日時ラベルの更新.</summary>
        /// <param name="aDateTime">日時情報.</param>
        internal void Update(DateTime aDateTime)
        {
            // 日時情報チェック.
            if (aDateTime == DateTime.MinValue)
            {
                // MinValue is left out, so the labels keep their current text; before any real
                // value arrives, that is the single space set in the constructor.
                return;
            }

            // The format pattern comes from resources, while the culture stays en-US, so only the
            // pattern varies with the resource set.
            mDateLabel.Text = aDateTime.ToString(AppResources.mmm_dd_yyyy, CULTUREINFO_US);
            // Uses the same fixed culture as the date line; the two labels are always set
            // together.
            mTimeLabel.Text = aDateTime.ToString(AppResources.h_mm_ss, CULTUREINFO_US);
        }

        /// <summary>.アニメーション開始.</summary>
        internal void StartAnimation()
        {
            // Only the graph animates; the labels and the band stay static.
            mGraphView.StartAnimation();
        }

        /// <summary>.アニメーション状態を消去.</summary>
        internal void ResetAnimation()
        {
            // Passed straight to the graph, so a later StartAnimation can replay from the reset
            // state.
            mGraphView.ResetAnimation();
        }
    }
}
