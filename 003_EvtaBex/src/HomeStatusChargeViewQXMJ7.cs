/*
 * Builds a two-part charging status screen. The dark upper panel holds titles, a latest-update
 * line, a description and a graph filled from HomeStatusUtils battery data for the given day. The
 * lower panel centers a caption, a text and a battery meter. The constructor does all the layout
 * once: it measures label heights through IDependencyUtils and captures them in constraint
 * lambdas, so later text changes are not remeasured. Update pushes a new time and battery level
 * into the date label and the meter, while StartAnimation and ResetAnimation drive the graph and
 * the meter together.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class HomeStatusChargeViewQXMJ7 : RelativeLayout
    {
        /// <summary>
        /// Shared by all instances, so Update formats dates with US culture whatever the device
        /// locale is.
        /// </summary>
        static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");
        readonly string mIdentifier;
        DordarioLabel mDateTimeLabel;
        DordarioGraphView mGraphView;
        DordarioBatteryMeter mBatteryMeter;
        RelativeLayout mUnderPanel;

        /// <summary>
        /// Setter-only, like the two properties below; it touches the graph and meter only, so the
        /// labels keep their own opacity.
        /// </summary>
        internal double ChildrenOpacity
        {
            set
            {
                mGraphView.Opacity = value;
                mBatteryMeter.Opacity = value;
            }
        }

        internal bool IsChildrenVisible
        {
            set
			{
				mGraphView.IsVisible = value;
				mBatteryMeter.IsVisible = value;
			}
        }

        /// <summary>
        /// Toggles the whole inner lower panel, so the caption, the description and the meter hide
        /// or show together, not the meter alone.
        /// </summary>
        internal bool IsBatteryMeterVisible
        {
            set
            {
                mUnderPanel.IsVisible = value;
            }
        }

		public HomeStatusChargeViewQXMJ7(bool aOblong, string aIdentifier, DateTime aToday)
        {
            // Oblong layouts get an upper panel 35 units taller (325 against 290), and the graph
            // top further down moves by 15 (101 against 86).
            double upperHeight = aOblong ? 325 : 290;
            double w = App.Model.Navigation.ContentsArea.Width;

            Constraint l0 = Constraint.Constant(0);
            Constraint l15 = Constraint.Constant(15);
            Constraint l20 = Constraint.Constant(20);
            Constraint w_ = Constraint.Constant(w);
            // Width inside the 15-unit margins on each side; for example, a 375-wide contents area
            // gives 345.
            Constraint wm15m15 = Constraint.Constant(w - 15 - 15);


            IDependencyUtils util = DependencyService.Get<IDependencyUtils>();



            //
            //Upper Area
			//
            IDordarioTheme theme = App.Model.AppTheme();

            AbsoluteLayout upperPanel = new AbsoluteLayout() { BackgroundColor = Color.FromHex("#0B2346") };

			DordarioLabel subtitle = new DordarioLabel()
			{
				AutomationId = "ATLabel_Subtitle2",
				DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                LineSpacingExtra = 0,
				TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
				Text = Resx.AppResources.solar_charging_power
			};

            mDateTimeLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_DateTime",
				DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
				FontSize = 9,
				TextColor = Color.FromHex("#CCCCCC")
			};

            DordarioLabel body = new DordarioLabel()
            {
                AutomationId = "ATLabel_Body2",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = Resx.AppResources.displays_the_amount
            };

			// The graph points, the total count and both label lists are all requested from
			// HomeStatusUtils with the same identifier, battery state and day.
			List<double> graphData = new List<double>();
			HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, DordarioGraphView.GraphState.Battery, aToday);
            int totalDataCount = HomeStatusUtils.StatusCount(aIdentifier, DordarioGraphView.GraphState.Battery, aToday);
			List<string> horzPeriodLabels = new List<string>();
			HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, horzPeriodLabels, DordarioGraphView.GraphState.Battery, aToday);
			List<string> vertPeriodLabels = new List<string>();
			HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, vertPeriodLabels, DordarioGraphView.GraphState.Battery, aToday);

            mGraphView = new DordarioGraphView()
            {
				State = DordarioGraphView.GraphState.Battery,
                GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
                TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.Battery),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.Battery),
                LevelLabelText = HomeStatusUtils.CreateLevelLabelString(DordarioGraphView.GraphState.Battery),
				GraphData = graphData,
                TotalDataCount = totalDataCount,
                HorizontalPeriodLabelText = horzPeriodLabels,
                VerticalPeriodLabelText = vertPeriodLabels
			};



            //
			//Under Area
			//
            //
            //	+--------------------+
            //	|       caption      |
            //	|        body        |
            //	|        meter       |
            //	+--------------------+
            //
			DordarioLabel underCaption = new DordarioLabel()
            {
                AutomationId = "ATLabel_UnderCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
				FontSize = 19,
				TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = Resx.AppResources.battery_level
            };

            DordarioLabel underBody = new DordarioLabel()
            {
                AutomationId = "ATLabel_UnderBody",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 10,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = Resx.AppResources.display_current_batterys
            };

            // Starts in the BatteryFlashing state with no level set here; the level arrives only
            // through Update, and the size is fixed at 240 by 32 when the meter is added below.
            mBatteryMeter = new DordarioBatteryMeter()
            {
                State = DordarioBatteryMeter.MetterState.BatteryFlashing,
                FrameImage = "cmn_figure_battery_base",
                GageImage = "cmn_figure_battery_line",
                GageImageLow = "cmn_figure_battery_line_red",
                Round = 6,
                MaskedMargin = new Thickness(0, 36, 0, 15)
            };

            mUnderPanel = new RelativeLayout();
            IRelativeList<View> ulc = mUnderPanel.Children;
            //caption
            Constraint l_caption0 = Constraint.RelativeToParent((parent) => (parent.Width - underCaption.Width) * 0.5);
            // The height and descent are measured once here and captured by the lambdas, so the
            // body top is caption.Y + height0 − decent0, plus 15 on oblong layouts or plus 5
            // otherwise.
            double height0 = util.GetHeight2(underCaption, -1);
            double decent0 = util.GetFontMetricsDescent(underCaption.DesignFont, underCaption.FontSize);
            ulc.Add(underCaption, l_caption0, l0);

            //body
            Constraint l_body = Constraint.RelativeToParent((parent) => (parent.Width - underBody.Width) * 0.5);
            Constraint t_body = Constraint.RelativeToView(underCaption, (parent, sibling) => sibling.Y + height0 - decent0 + (aOblong ? 15 : 5));
            double height1 = util.GetHeight2(underBody, -1);
            double decent1 = util.GetFontMetricsDescent(underBody.DesignFont, underBody.FontSize);
            ulc.Add(underBody, l_body, t_body);

            //meter
            Constraint l_meter = Constraint.RelativeToParent((parent) => (parent.Width - mBatteryMeter.Width) * 0.5);
            // The meter sits 10 below the body, computed by the same rule from height1 and
            // decent1.
            Constraint t_meter = Constraint.RelativeToView(underBody, (parent, sibling) => sibling.Y + height1 - decent1 + 10);
            ulc.Add(mBatteryMeter, l_meter, t_meter, Constraint.Constant(240), Constraint.Constant(32));
			// A proportional position of 0.5, 0.5 with AutoSize centers the inner panel both ways
			// inside the AbsoluteLayout that wraps it.
			AbsoluteLayout.SetLayoutFlags(mUnderPanel, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(mUnderPanel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout underPanel = new AbsoluteLayout();
            underPanel.Children.Add(mUnderPanel);




			//
			//main
			//
			Children.Add(upperPanel, l0, l0, w_, Constraint.Constant(upperHeight));
			double subtitleHeight = util.GetHeight2(subtitle, w - 15 - 15);
			double subtitleHeight1 = util.GetHeight2(subtitle, -1);
            Children.Add(subtitle, l15, l20, wm15m15, Constraint.Constant(subtitleHeight));
			double bodyHeight = util.GetHeight2(body, w - 15 - 15);
			double bodyHeight1 = util.GetHeight2(body, -1);
            double gapAfterSubtitle, gapAfterDateTime;
            // Each label is measured at the content width w − 30 and again with -1. If the first
            // height is larger for both labels, the gaps are 5 and 5. If it is larger only for the
            // subtitle, they are 5 and 15. Otherwise, including when only the body is larger, they
            // are 10 and 15.
            if(subtitleHeight > subtitleHeight1 && bodyHeight > bodyHeight1)
            {
				gapAfterSubtitle = 5;
				gapAfterDateTime = 5;
            }
            else if(subtitleHeight > subtitleHeight1)
			{
				gapAfterSubtitle = 5;
				gapAfterDateTime = 15;
			}
			else
			{
                gapAfterSubtitle = 10;
				gapAfterDateTime = 15;
			}
			Constraint l_mDateTimeLabel = l15;
            // The top is the subtitle's bottom minus the descent that GetFontMetricDescent
            // reports, plus the chosen gap.
            Constraint t_mDateTimeLabel = Constraint.RelativeToView(subtitle, (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel) sibling).GetFontMetricDescent() + gapAfterSubtitle);
            Constraint wm15m15_lmDateTimeLabel = wm15m15;
            Children.Add(mDateTimeLabel, l_mDateTimeLabel, t_mDateTimeLabel, wm15m15_lmDateTimeLabel);

            // Passed as the y argument: the body starts below the date label by the same
            // descent-adjusted rule, using gapAfterDateTime.
            Constraint l_body_ = Constraint.RelativeToView(mDateTimeLabel, (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + gapAfterDateTime);
            Children.Add(body, l15, l_body_, wm15m15, Constraint.Constant(bodyHeight));

            Constraint t_graphView = Constraint.Constant(aOblong ? 101 : 86);
            // The graph top is a fixed 101 or 86 rather than tied to the labels, and the null
            // height lets the graph use its own requested height.
            Children.Add(mGraphView, l0, t_graphView, w_, null);

            // Passed as the height: the lower area takes whatever is left under the upper panel;
            // for example, a 600-high view with the oblong 325 leaves 275.
            Constraint l_underPanel = Constraint.RelativeToParent((parent) => parent.Height - upperHeight);
            Children.Add(underPanel, l0, Constraint.Constant(upperHeight), w_, l_underPanel);
		}

        public void Update (DateTime aDateTime, int aBatteryLevel)
        {
            // DateTime.MinValue leaves the current text unchanged, so a caller can update the
            // level alone.
            if (aDateTime != DateTime.MinValue)
            {
                // The format comes from a resource string and is applied with US culture; the
                // label shows the latest_update text, a slash, then this time.
                string latestUpdateText = aDateTime.ToString(Resx.AppResources.mmm_dd_yyyy_h_mm_ss, CULTUREINFO_US);
                mDateTimeLabel.Text = Resx.AppResources.latest_update + " / " + latestUpdateText;
            }
            // Only negative levels are skipped; a level of 0 is still applied to the meter.
            if (aBatteryLevel >= 0)
            {
				mBatteryMeter.BatteryLevel = aBatteryLevel;
            }
        }

        /// <summary>
        /// The graph and the meter are always started and reset as a pair.
        /// </summary>
        internal void StartAnimation()
		{
			mGraphView.StartAnimation();
			mBatteryMeter.StartAnimation();
		}

        internal void ResetAnimation()
		{
			mGraphView.ResetAnimation();
			mBatteryMeter.ResetAnimation();
		}
    }
}
