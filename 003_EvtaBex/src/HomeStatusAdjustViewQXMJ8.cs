/*
 * Builds a two-part status panel: a dark upper band holding a subtitle, explanatory text and a
 * daily graph, and a lower area split by a thin vertical separator. The left side of the lower
 * area shows the latest correction date and time, and the right side shows explanatory captions.
 * The constructor first gathers the day's graph points, total count and axis label strings from
 * HomeStatusUtils for the given identifier and date. It then positions every child with
 * RelativeLayout constraints, sizing labels through IDependencyUtils.GetHeight2. Afterwards,
 * Update fills the date and time labels, and the opacity, visibility and animation members act on
 * the graph view alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class HomeStatusAdjustViewQXMJ8 : RelativeLayout
    {
        private readonly string mIdentifier;
        /// <summary>
        /// Graph view, the only child that ChildrenOpacity, IsChildrenVisible and the animation
        /// methods act on.
        /// </summary>
        private DordarioGraphView mGraphView;
        /// <summary>
        /// Date and time labels start as a single space, and that text stays until Update receives
        /// a value other than DateTime.MinValue.
        /// </summary>
        private DordarioLabel mDateLabel;
        private DordarioLabel mTimeLabel;

        public HomeStatusAdjustViewQXMJ8(bool aOblong, string aIdentifier, DateTime aToday)
        {
            // The aOblong flag raises the upper band from 290 to 325 and the graph top from 86 to
            // 101, so the graph keeps its offset of 39 from the band's bottom edge.
            double upperHeight = aOblong ? 325 : 290;
            double contentsWidth = App.Model.Navigation.ContentsArea.Width;
            // Half the content width serves as the lower area's column width. For example, a width
            // of 360 gives 180, so the left labels are 180 wide, the separator sits at x 180, and
            // the right labels start at 200 and are 140 wide.
            double graphViewHeight = contentsWidth / 2;
            // The constant `full` is a zero position, `rightOfFull` is used as a full-width size
            // constraint, and `half` is the separator's x position.
            var full = Constraint.Constant(0);
            var rightOfFull = Constraint.Constant(contentsWidth);
            var half = Constraint.Constant(graphViewHeight);

            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();
            IDordarioTheme theme = App.Model.AppTheme();

            var upperView = new AbsoluteLayout
            {
                BackgroundColor = Color.FromHex("#0B2346"),
            };
            var subtitleLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Subtitle1",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.number_of_times,
            };
            var subtitleLabel2 = new DordarioLabel
            {
                AutomationId = "ATLabel_Body1",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.display_the_number_a,
            };

            // The graph data, count and both label lists all use the same identifier, Day state
            // and date, so they describe one period; the lists are filled in place by the utility
            // calls.
            var graphData = new List<double>();
            HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, DordarioGraphView.GraphState.Day, aToday);

            var totalDataCount = HomeStatusUtils.StatusCount(aIdentifier, DordarioGraphView.GraphState.Day, aToday);

            var horizontalPeriodLabelText = new List<string>();
            HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, horizontalPeriodLabelText, DordarioGraphView.GraphState.Day, aToday);

            var verticalPeriodLabelText = new List<string>();
            HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, verticalPeriodLabelText, DordarioGraphView.GraphState.Day, aToday);

            // State is set to Day to match the Day state used to build the data and labels passed
            // in below.
            mGraphView = new DordarioGraphView
            {
                State = DordarioGraphView.GraphState.Day,
                GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
                TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.Day),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.Day),
                GraphData = graphData,
                TotalDataCount = totalDataCount,
                HorizontalPeriodLabelText = horizontalPeriodLabelText,
                VerticalPeriodLabelText = verticalPeriodLabelText,
            };

            // A separator 0.5 wide and 82 tall divides the lower area into the left date column
            // and the right caption column.
            var separator = new DordarioSeparator
            {
                HeightRequest = 82,
                WidthRequest = 0.5,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_ADJUST_SEPARATOR),
            };
            var leftCaptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                LineSpacingExtra = 0,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = AppResources.latest_correction_date,
            };
            mDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftDate",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " ",
            };
            mTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftTime",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 12,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
                Text = " ",
            };
            var rightCaptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_RightCaption",
                FontSize = 12,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.utilizing_these_systems,
            };
            var rightBodyLabel1 = new DordarioLabel
            {
                AutomationId = "ATLabel_RightBody1",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.time_server_system,
            };
            var rightBodyLabel2 = new DordarioLabel
            {
                AutomationId = "ATLabel_RightBody2",
                FontSize = 9,
                LineSpacingExtra = 0,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.radio_signal_system,
            };
            // The separator is centred vertically using its own height; for example, a parent of
            // 200 gives (200 - 82) / 2 = 59. Each stacked label sits at the previous label's Y
            // plus its height minus its font descent plus a gap, so gaps are measured from above
            // the descent. Label heights are fixed constants measured once here, while the date
            // and time labels still hold a single space.
            var lowerView = new RelativeLayout
            {
                Children = {
                    { separator,
                        half,
                        Constraint.RelativeToParent(parent => ((parent.Height - separator.Height) / 2)),
                        null,
                        null
                    },
                    { leftCaptionLabel,
                        full,
                        Constraint.RelativeToView(separator, (parent, sibling) => (sibling.Y + 8)),
                        half,
                        Constraint.Constant(utils.GetHeight2(leftCaptionLabel, graphViewHeight))
                    },
                    { mDateLabel,
                        full,
                        Constraint.RelativeToView(leftCaptionLabel, (parent, sibling) => (sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16)),
                        half,
                        Constraint.Constant (utils.GetHeight2(mDateLabel, graphViewHeight))
                    },
                    { mTimeLabel,
                        full,
                        Constraint.RelativeToView(mDateLabel, (parent, sibling) => (sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 10)),
                        half,
                        Constraint.Constant(utils.GetHeight2(mTimeLabel, graphViewHeight))
                    },
                    { rightCaptionLabel,
                        Constraint.RelativeToView(separator, (parent, sibling) => (sibling.X + 20)),
                        Constraint.RelativeToView(separator, (parent, sibling) => (sibling.Y +8)),
                        Constraint.Constant(graphViewHeight - 40),
                        Constraint.Constant(utils.GetHeight2(rightCaptionLabel, graphViewHeight-40))
                    },
                    { rightBodyLabel1,
                        Constraint.RelativeToView(separator, (parent, sibling) => (sibling.X + 20)),
                        Constraint.RelativeToView(rightCaptionLabel, (parent, sibling) => (sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 16)),
                        Constraint.Constant(graphViewHeight - 40),
                        Constraint.Constant (utils.GetHeight2(rightBodyLabel1, graphViewHeight-40))
                    },
                    { rightBodyLabel2,
                        Constraint.RelativeToView(separator, (parent, sibling) => (sibling.X + 20)),
                        Constraint.RelativeToView(rightBodyLabel1, (parent, sibling) => (sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 5)),
                        Constraint.Constant(graphViewHeight-40),
                        Constraint.Constant (utils.GetHeight2(rightBodyLabel2, graphViewHeight-40))
                    },
                }
            };

            // The upper band is added first so the subtitle and graph added later, which overlap
            // it, are drawn above it.
            Children.Add(upperView,
                full,
                full,
                rightOfFull,
                Constraint.Constant(upperHeight));
            // Margins of 15 on both sides give a label width of contentsWidth - 30, and that same
            // width is used to measure the label's height.
            Children.Add(subtitleLabel,
                Constraint.Constant(15),
                Constraint.Constant(20),
                Constraint.Constant(contentsWidth - 15 - 15),
                Constraint.Constant(utils.GetHeight2(subtitleLabel, contentsWidth - 15 - 15)));
            Children.Add(subtitleLabel2,
                Constraint.Constant(15),
                Constraint.RelativeToView(subtitleLabel, (parent, sibling) => (sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + 20)),
                Constraint.Constant(contentsWidth - 15 - 15),
                Constraint.Constant(utils.GetHeight2(subtitleLabel2, contentsWidth - 15 - 15)));
            // A null height lets the graph size itself, while its width spans the full content
            // width.
            Children.Add(mGraphView,
                full,
                Constraint.Constant(aOblong ? 101 : 86),
                rightOfFull,
                null);
            // The lower area fills from the band's bottom to the parent's bottom; for example, a
            // parent of 600 with aOblong set gives y 325 and height 275.
            Children.Add(lowerView,
                full,
                Constraint.Constant(upperHeight),
                rightOfFull,
                Constraint.RelativeToParent(parent => (parent.Height - upperHeight)));
        }

        /// <summary>
        /// This is a write-only property that changes only the graph's opacity; the labels are not
        /// affected.
        /// </summary>
        internal double ChildrenOpacity
        {
            set
            {
                mGraphView.Opacity = value;
            }
        }

        /// <summary>
        /// This is a write-only property that shows or hides only the graph; the labels stay
        /// visible.
        /// </summary>
        internal bool IsChildrenVisible
        {
            set
            {
                mGraphView.IsVisible = value;
            }
        }

        /// <summary>
        /// DateTime.MinValue is treated as "no date", so it leaves whatever text the labels already
        /// hold.
        /// </summary>
        internal void Update(DateTime aDateTime)
        {
            if (aDateTime == DateTime.MinValue)
            {
                return;
            }
            // Format strings come from resources, but the en-US culture fixes month names and
            // separators regardless of the device locale.
            mDateLabel.Text = aDateTime.ToString(AppResources.mmm_dd_yyyy, CULTUREINFO_US);
            mTimeLabel.Text = aDateTime.ToString(AppResources.h_mm_ss, CULTUREINFO_US);
        }

        /// <summary>
        /// Starts the graph's animation; ResetAnimation below resets it, and both only forward the
        /// call to the graph view.
        /// </summary>
        internal void StartAnimation()
        {
            mGraphView.StartAnimation();
        }

        internal void ResetAnimation()
        {
            mGraphView.ResetAnimation();
        }

        /// <summary>
        /// The en-US culture is created once and shared by all instances for date and time
        /// formatting.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");
    }
}
