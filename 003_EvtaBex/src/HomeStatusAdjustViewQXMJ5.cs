/*
 * Builds a home-screen status panel: a dark upper band with a title, a note and a graph, above a
 * two-column strip that shows the latest correction date and time on the left and sync-method
 * captions on the right. The constructor lays out everything once, using RelativeLayout
 * constraints taken from the contents-area width and stacking labels by chaining each one's
 * position to the label above it. HomeStatusUtils fills the graph's data lists for the Normal
 * state and the given day before the graph is created. After that, callers only push a new
 * timestamp through Update and drive the graph's animation, opacity and visibility through the
 * internal members.
 */
using System;
using Xamarin.Forms;
using EvtaBex.Resx;
using System.Collections.Generic;
using System.Globalization;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    class HomeStatusAdjustViewQXMJ5 : RelativeLayout
    {
        /// <summary>
        /// Shared by every instance, so Update formats dates with en-US conventions whatever the
        /// device's current culture is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        private readonly string mIdentifier;

        /// <summary>
        /// Kept as fields because the property setters and animation methods act on the graph after
        /// construction.
        /// </summary>
        private DordarioGraphView mGraphView;
        /// <summary>
        /// Kept as fields so Update can rewrite the date and time text after construction.
        /// </summary>
        private DordarioLabel mDateLabel;
        private DordarioLabel mTimeLabel;

        /// <summary>
        /// Set-only, and despite the name it changes only the graph's opacity; the labels,
        /// background and lower strip keep theirs.
        /// </summary>
        internal double ChildrenOpacity
        {
            set
            {
                mGraphView.Opacity = value;
            }
        }

        /// <summary>
        /// Set-only; it shows or hides just the graph and leaves the rest of the panel in place.
        /// </summary>
        internal bool IsChildrenVisible
        {
            set
            {
                mGraphView.IsVisible = value;
            }
        }

        public HomeStatusAdjustViewQXMJ5(bool aOblong, string aIdentifier, DateTime aToday)
        {
            // Height of the dark upper band. The oblong variant is 35 units taller and also moves
            // the graph down from 86 to 101, so these two values must change together.
            double upperHeight = aOblong ? 325 : 290;
            double width = App.Model.Navigation.ContentsArea.Width;
            // Half the width, not a height: it is the separator's x position and the left column's
            // width. For a 360-wide area, the separator sits at 180, the left labels span 0 to
            // 180, and the right labels start at 200 and are 140 wide.
            double height = width / 2;

            Constraint backgroundViewZero = Constraint.Constant(0);
            Constraint backgroundViewWidthConstraint = Constraint.Constant(width);

            Constraint labelInitialXConstraint = Constraint.Constant(0);
            Constraint separatorXConstraint = Constraint.Constant(height);
            // Right-column width. With the 20-unit offset past the separator it leaves a 20-unit
            // right margin, since 180 + 20 + 140 = 340 of 360.
            Constraint labelWidthConstraint2 = Constraint.Constant(height - 40);

            // Fetched once and reused for every GetHeight2 call below. Each of those calls fixes a
            // label's height as a constant at construction time, not at layout time.
            IDependencyUtils dependencyUtils = DependencyService.Get<IDependencyUtils>(DependencyFetchTarget.GlobalInstance);

            IDordarioTheme theme = App.Model.AppTheme();

            var backgroundView = new AbsoluteLayout
            {
                BackgroundColor = Color.FromHex("#0B2346")
            };

            var mustBeCorrectedLavel = new DordarioLabel
            {
                AutomationId = "ATLabel_Subtitle1",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.number_of_times
            };

            var noteLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Body1",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.display_the_number_a
            };

            // Filled with the same identifier, Normal state and day as the axis-label lists, so
            // the points and labels describe one period. All of these lists must be filled before
            // the graph initializer below reads them.
            var graphData = new List<double>();
            HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, DordarioGraphView.GraphState.Normal, aToday);
            int totalPlotDataNumber = HomeStatusUtils.StatusCount(aIdentifier, DordarioGraphView.GraphState.Normal, aToday);
            List<string> horizontalData = new List<string>();
            HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, horizontalData, DordarioGraphView.GraphState.Normal, aToday);
            List<string> verticalData = new List<string>();
            HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, verticalData, DordarioGraphView.GraphState.Normal, aToday);

            // When it is added, it gets no height constraint, so it keeps its own requested
            // height; only its x, y and full-width constraints are given.
            mGraphView = new DordarioGraphView
            {
                State = DordarioGraphView.GraphState.Normal,
                GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
                TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.Normal),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.Normal),
                GraphData = graphData,
                TotalDataCount = totalPlotDataNumber,
                HorizontalPeriodLabelText = horizontalData,
                VerticalPeriodLabelText = verticalData
            };

            // Vertically centred in the lower strip, and its Y is the anchor for the first line of
            // both columns.
            var separatorView = new DordarioSeparator
            {
                HeightRequest = 82,
                WidthRequest = 0.5,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_ADJUST_SEPARATOR)
            };

            // Shared by the left caption and the right caption, so both columns start 8 units
            // below the separator's top.
            Constraint labelSecondLineYconstraint = Constraint.RelativeToView(separatorView, (parent, sibling) => sibling.Y + 8);

            var correctionDateCaptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                LineSpacingExtra = 0,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = AppResources.latest_correction_date
            };

            // Holds a single space until Update supplies a date, and its constant height below is
            // computed while it still holds that one-space text.
            mDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftDate",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " "
            };

            mTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftTime",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 12,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " "
            };

            var synchLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_RightCaption",
                FontSize = 12,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.utilizing_these_systems
            };

            var timeServerLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_RightBody1",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.time_server_system
            };

            var radioLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_RightBody2",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.radio_signal_system
            };

            // The lower strip is built as its own layout and then placed at upperHeight in the
            // outer layout.
            var synchView = new RelativeLayout();
            // The y constraint uses the separator's laid-out Height, so it centres the 82-unit
            // line within whatever height the strip finally gets.
            synchView.Children.Add(separatorView,
                                 xConstraint: separatorXConstraint,
                                 yConstraint: Constraint.RelativeToParent((parent) => { return (parent.Height - separatorView.Height) / 2; })
            );

            synchView.Children.Add(correctionDateCaptionLabel,
                                 xConstraint: labelInitialXConstraint,
                                 yConstraint: labelSecondLineYconstraint,
                                 widthConstraint: separatorXConstraint,
                                 heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(correctionDateCaptionLabel, height))
            );

            // Each stacked label's top is the previous label's bottom, minus the value from
            // GetFontMetricDescent, plus a gap: 16 under the caption and 10 under the date.
            // Changing a gap shifts every label chained below it.
            synchView.Children.Add(mDateLabel,
                                 xConstraint: labelInitialXConstraint,
                                 yConstraint: Constraint.RelativeToView(correctionDateCaptionLabel, (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16),
                                 widthConstraint: separatorXConstraint,
                                 heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(mDateLabel, height))
            );

            synchView.Children.Add(mTimeLabel,
                                 xConstraint: labelInitialXConstraint,
                                 yConstraint: Constraint.RelativeToView(mDateLabel, (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 10),
                                 widthConstraint: separatorXConstraint,
                                 heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(mTimeLabel, height))
            );

            // The right column mirrors the left one: x is 20 past the separator, heights are
            // computed for the narrower height - 40 width, and the stacking gaps are 16 and then
            // 5.
            synchView.Children.Add(synchLabel,
                                 xConstraint: Constraint.RelativeToView(separatorView, (parent, sibling) => sibling.X + 20),
                                 yConstraint: labelSecondLineYconstraint,
                                 widthConstraint: labelWidthConstraint2,
                                 heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(synchLabel, height - 40))
            );

            synchView.Children.Add(timeServerLabel,
                                 xConstraint: Constraint.RelativeToView(separatorView, (parent, sibling) => sibling.X + 20),
                                 yConstraint: Constraint.RelativeToView(synchLabel, (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16),
                                 widthConstraint: labelWidthConstraint2,
                                 heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(timeServerLabel, height - 40))
            );

            synchView.Children.Add(radioLabel,
                                 xConstraint: Constraint.RelativeToView(separatorView, (parent, sibling) => sibling.X + 20),
                                 yConstraint: Constraint.RelativeToView(timeServerLabel, (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 5),
                                 widthConstraint: labelWidthConstraint2,
                                 heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(radioLabel, height - 40))
            );

            // Inset used for the title and note: 15 units from the left and width - 30 wide, which
            // leaves 15 on each side. The title sits at y 20 and the note 20 below the title.
            var tempLabelX = Constraint.Constant(15);
            var tempLabelW = Constraint.Constant(width - 30);

            // Added first, so every later child draws on top of it. It covers only the top
            // upperHeight units, and the strip added last fills the rest of the parent's height
            // below that point.
            Children.Add(backgroundView,
                        xConstraint: backgroundViewZero,
                        yConstraint: backgroundViewZero,
                        widthConstraint: backgroundViewWidthConstraint,
                        heightConstraint: Constraint.Constant(upperHeight)
            );

            //分数 of 回数
            Children.Add(mustBeCorrectedLavel,
                        xConstraint: tempLabelX,
                        yConstraint: Constraint.Constant(20),
                        widthConstraint: tempLabelW,
                        heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(mustBeCorrectedLavel, width - 30))
            );

            // 説明文
            Children.Add(noteLabel,
                        xConstraint: tempLabelX,
                        yConstraint: Constraint.RelativeToView(mustBeCorrectedLavel, (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 20),
                        widthConstraint: tempLabelW,
                        heightConstraint: Constraint.Constant(dependencyUtils.GetHeight2(noteLabel, width - 30))
            );

            //グラフ部分
            Children.Add(mGraphView,
                        xConstraint: backgroundViewZero,
                        yConstraint: Constraint.Constant(aOblong ? 101 : 86),
                        widthConstraint: backgroundViewWidthConstraint
            );

            //情報データ
            Children.Add(synchView,
                        xConstraint: backgroundViewZero,
                        yConstraint: Constraint.Constant(upperHeight),
                        widthConstraint: backgroundViewWidthConstraint,
                        heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height - upperHeight; })
            );

        }

        internal void Update(DateTime aDateTime)
        {
            // DateTime.MinValue means there is no date to show. In that case both labels keep
            // their current text, which is a single space until the first real value arrives.
            if (aDateTime != DateTime.MinValue)
            {
                // Both format patterns come from AppResources, so the pattern can differ per
                // resource language while the culture stays en-US.
                mDateLabel.Text = aDateTime.ToString(AppResources.mmm_dd_yyyy, CULTUREINFO_US);
                mTimeLabel.Text = aDateTime.ToString(AppResources.h_mm_ss, CULTUREINFO_US);
            }
        }

        /// <summary>
        /// Only the graph animates; the labels and background stay static.
        /// </summary>
        internal void StartAnimation()
        {
            mGraphView.StartAnimation();
        }

        /// <summary>
        /// Forwards to the graph, so it can be paired with StartAnimation to replay the graph's
        /// animation.
        /// </summary>
        internal void ResetAnimation()
        {
            mGraphView.ResetAnimation();
        }
    }
}
