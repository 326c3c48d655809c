/*
 * Builds a status panel as a RelativeLayout split into an upper band and a lower band. The upper
 * band holds a title, a caption and a DordarioGraphView whose points, total count and axis labels
 * come from HomeStatusUtils for the given identifier, date and the Initial graph state. A thin
 * vertical separator divides the lower band: the left half stacks a caption over date and time
 * labels, and the right half stacks four captions. After construction, Update fills the date and
 * time labels, and StartAnimation and ResetAnimation drive the graph.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;


namespace EvtaBex
{
    class HomeStatusAdjustViewQXMJ3 : RelativeLayout
    {
        /// <summary>
        /// Update formats with this fixed en-US culture, so month names and AM/PM designators do
        /// not follow the device culture; the format patterns themselves come from resources.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        private readonly string mIdentifier;

        /// <summary>
        /// Kept as a field so the opacity and visibility setters and the animation methods can
        /// reach the graph after construction.
        /// </summary>
        private DordarioGraphView mGraphView;
        /// <summary>
        /// Both labels start with a single space and only get real text in Update, while their
        /// layout heights are measured from that initial text.
        /// </summary>
        private DordarioLabel mDateLabel;
        private DordarioLabel mTimeLabel;

        /// <summary>
        /// Write-only, and it changes the graph view alone, so the title, captions and lower panel
        /// keep their opacity.
        /// </summary>
        internal double ChildrenOpacity
        {
            set
            {
                mGraphView.Opacity = value;
            }
        }

        /// <summary>
        /// Write-only, and like ChildrenOpacity it toggles only the graph view.
        /// </summary>
        internal bool IsChildrenVisible
        {
            set
            {
                mGraphView.IsVisible = value;
            }
        }

        public HomeStatusAdjustViewQXMJ3(bool aOblong, string aIdentifier, DateTime aToday)
        {
            // Height of the dark upper band. It also sets where the lower panel starts and how
            // tall it is, so the oblong layout makes the lower panel 35 shorter.
            double upperHeight = aOblong ? 325 : 290;

            double width = App.Model.Navigation.ContentsArea.Width;

            // A 360-wide contents area gives 180, which is both the width of each lower column and
            // the x of the separator.
            double halvedWidth = width / 2;

            Constraint constraintX_0 = Constraint.Constant(0);
            Constraint constraintX_width = Constraint.Constant(width);
            Constraint constraintW_halvedWidth = Constraint.Constant(halvedWidth);

#pragma warning disable CS0618
            // CS0618 is the obsolete-member warning, silenced only around this lookup. Here utils
            // supplies GetHeight2, which fixes each label's height for a given width once, at
            // construction.
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();
#pragma warning restore CS0618

            var theme = App.Model.AppTheme();

            var upperPanel = new AbsoluteLayout()
            {
                BackgroundColor = Color.FromHex("#0B2346")
            };

            var graphViewTitle = new DordarioLabel()
            {
                AutomationId = "ATLabel_Subtitle1",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.number_of_times
            };

            var graphViewCaption1 = new DordarioLabel()
            {
                AutomationId = "ATLabel_Body1",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.display_the_number
            };

            // グラフViewのデータ生成
            var graphViewState = DordarioGraphView.GraphState.Initial;
            var graphData = new List<double>();
            // Every HomeStatusUtils call uses the same identifier, Initial state and date, so the
            // points, total and both axis label lists describe the same range. The lists are
            // filled in place and then handed to the graph.
            HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, graphViewState, aToday);
            var totalDataCount = HomeStatusUtils.StatusCount(aIdentifier, graphViewState, aToday);
            var horizontalPeriodLabelText = new List<string>();
            HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, horizontalPeriodLabelText, graphViewState, aToday);
            var verticalPeriodLabelText = new List<string>();
            HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, verticalPeriodLabelText, graphViewState, aToday);

            mGraphView = new DordarioGraphView()
            {
                State = graphViewState,
                GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
                TitleLabelText = HomeStatusUtils.CreateTitleLabelString(graphViewState),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(graphViewState),
                GraphData = graphData,
                TotalDataCount = totalDataCount,
                HorizontalPeriodLabelText = horizontalPeriodLabelText,
                VerticalPeriodLabelText = verticalPeriodLabelText
            };

            var separator = new DordarioSeparator()
            {
                HeightRequest = 82,
                WidthRequest = 0.5,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_ADJUST_SEPARATOR)
            };

            var graphViewCaption2 = new DordarioLabel()
            {
                AutomationId = "ATLabel_LeftCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                LineSpacingExtra = 0,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = AppResources.latest_correction_date
            };

            mDateLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_LeftDate",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " "
            };

            mTimeLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_LeftTime",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 12,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " "
            };

            var adjustViewCaption1 = new DordarioLabel()
            {
                AutomationId = "ATLabel_RightCaption",
                FontSize = 12,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.utilizing_these_systems
            };

            var adjustViewCaption2 = new DordarioLabel()
            {
                AutomationId = "ATLabel_RightBody1",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.time_server_system
            };

            var adjustViewCaption3 = new DordarioLabel()
            {
                AutomationId = "ATLabel_RightBody2",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.radio_signal_system
            };

            var adjustViewCaption4 = new DordarioLabel()
            {
                AutomationId = "ATLabel_RightBody3",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.global_positioning_system
            };

            var lowerPanel = new RelativeLayout();
            // Placed at x = halvedWidth and centred vertically, so in a 275-tall lower panel it
            // sits at y = (275 - 82) / 2 = 96.5.
            lowerPanel.Children.Add(
                separator, constraintW_halvedWidth, Constraint.RelativeToParent(parent => (parent.Height - separator.Height) / 2));
            // The left caption starts 8 below the separator's top, the same offset the right
            // caption uses, so both columns begin on the same line.
            lowerPanel.Children.Add(
                graphViewCaption2, constraintX_0, Constraint.RelativeToView(separator, (parent, sibling) => {return sibling.Y + 8;}), constraintW_halvedWidth, Constraint.Constant(utils.GetHeight2(graphViewCaption2, halvedWidth)));
            // Each stacked label is placed from the one above: its Y plus its height, minus that
            // label's font descent, plus a gap. The 16 is therefore measured from above the bottom
            // of the previous box, not from its edge.
            lowerPanel.Children.Add(
                mDateLabel, constraintX_0, Constraint.RelativeToView(graphViewCaption2, (parent, sibling) => {return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16;}), constraintW_halvedWidth, Constraint.Constant(utils.GetHeight2(mDateLabel, halvedWidth)));
            lowerPanel.Children.Add(
                mTimeLabel, constraintX_0, Constraint.RelativeToView(mDateLabel, (parent, sibling) => {return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 10;}), constraintW_halvedWidth, Constraint.Constant(utils.GetHeight2(mTimeLabel, halvedWidth)));

            // With halvedWidth 180, width2 is 140. The right column then starts at separator.X +
            // 20 = 200 and ends at 340, leaving 20 before the 360 edge.
            double width2 = halvedWidth - 40; // 左右の差分を取って調整

            Constraint constraintX_separatorWidth20 = Constraint.RelativeToView(separator, (parent, sibling) => {return sibling.X + 20;});
            Constraint constraintY_separatorWidth8 = Constraint.RelativeToView(separator, (parent, sibling) => {return sibling.Y + 8;});
            Constraint constraintW_width2 = Constraint.Constant(width2);

            lowerPanel.Children.Add(
                adjustViewCaption1,
                constraintX_separatorWidth20,
                constraintY_separatorWidth8,
                constraintW_width2,
                Constraint.Constant(utils.GetHeight2(adjustViewCaption1, width2)));
            // The body lines use the same stacking, 16 below the right caption and then 5 between
            // each following pair.
            lowerPanel.Children.Add(
                adjustViewCaption2,
                constraintX_separatorWidth20,
                Constraint.RelativeToView(adjustViewCaption1, (parent, sibling) => {return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16;}),
                constraintW_width2,
                Constraint.Constant(utils.GetHeight2(adjustViewCaption2, width2)));
            lowerPanel.Children.Add(
                adjustViewCaption3,
                constraintX_separatorWidth20,
                Constraint.RelativeToView(adjustViewCaption2, (parent, sibling) => {return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 5;}),
                constraintW_width2,
                Constraint.Constant(utils.GetHeight2(adjustViewCaption3, width2)));
            lowerPanel.Children.Add(
                adjustViewCaption4,
                constraintX_separatorWidth20,
                Constraint.RelativeToView(adjustViewCaption3, (parent, sibling) => {return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 5;}),
                constraintW_width2,
                Constraint.Constant(utils.GetHeight2(adjustViewCaption4, width2)));

            // ここから AddViews

            Constraint constraintX10 = Constraint.Constant(15);
            // Upper band content is inset 15 on each side, so a 360 width gives 330. The same 330
            // is passed to GetHeight2, which keeps measured heights in line with the laid-out
            // width.
            Constraint constraintW20 = Constraint.Constant(width - 15 - 15);

            // Added first, so the title, caption and graph added afterwards are drawn over it.
            Children.Add(upperPanel, constraintX_0, constraintX_0, constraintX_width, Constraint.Constant(upperHeight));

            Children.Add(
                graphViewTitle, constraintX10, Constraint.Constant(20), constraintW20, Constraint.Constant(utils.GetHeight2(graphViewTitle, width - 15 - 15)));

            Children.Add(
                graphViewCaption1, constraintX10, Constraint.RelativeToView(graphViewTitle, (parent, sibling) => {return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 20;}), constraintW20, Constraint.Constant(utils.GetHeight2(graphViewCaption1, width - 15 - 15)));

            // The height constraint is null, so the graph's own size request decides its height.
            // Its top moves from 86 to 101 in the oblong layout.
            Children.Add(
                mGraphView, constraintX_0, Constraint.Constant(aOblong ? 101 : 86), constraintX_width, null);

            // Fills the height left under the upper band, so a 600-tall parent with the oblong 325
            // band gives a lower panel 275 tall.
            Children.Add(
                lowerPanel, constraintX_0, Constraint.Constant(upperHeight), constraintX_width, Constraint.RelativeToParent(parent => {return parent.Height - upperHeight;}));
        }

        internal void Update(DateTime aDateTime)
        {
            // DateTime.MinValue is treated as no value, and the labels then keep what they already
            // show, which at first is a single space.
            if (aDateTime != DateTime.MinValue)
            {
                // Date and time are formatted separately with resource-supplied patterns, while
                // their label heights stay at the values measured at construction.
                mDateLabel.Text = aDateTime.ToString(AppResources.mmm_dd_yyyy, CULTUREINFO_US);
                mTimeLabel.Text = aDateTime.ToString(AppResources.h_mm_ss, CULTUREINFO_US);
            }
        }

        /// <summary>
        /// Forwards to the graph, since no other child here is animated.
        /// </summary>
        internal void StartAnimation()
        {
            // グラフを描画
            mGraphView.StartAnimation();
        }

        internal void ResetAnimation()
        {
            // グラフをリセット
            mGraphView.ResetAnimation();
        }
    }
}
