/*
 * Builds a home-status panel with a dark header and a battery section. The header shows a title,
 * an update timestamp, a description and a solar-charging graph. Below it sit a battery caption,
 * body text and a level meter. The constructor lays out every child once: it measures label
 * heights and font descents through the platform dependency service, and takes graph points, count
 * and axis labels from HomeStatusUtils for the solar charging state and the given day. Afterwards
 * callers use Update for the timestamp and battery level, StartAnimation and ResetAnimation for
 * the graph and meter, and the setter-only properties for opacity and visibility.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    class HomeStatusChargeView : RelativeLayout
    {
        /// <summary>
        /// Fixed culture, so the update timestamp uses US month names and separators whatever the
        /// device culture is.
        /// </summary>
        static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        readonly string mIdentifier;

        DordarioLabel mDateTimeLabel;
        DordarioGraphView mGraphView;
        DordarioBatteryMeter mBatteryMeter;
        RelativeLayout mUnderPanel;

        /// <summary>
        /// Applies to the graph and the battery meter only; the title, timestamp and description
        /// labels keep their own opacity. Setter-only, so the current value cannot be read back.
        /// </summary>
        internal double ChildrenOpacity
        {
            set
            {
                mGraphView.Opacity = value;
                mBatteryMeter.Opacity = value;
            }
        }
        /// <summary>
        /// Shows or hides the graph and the meter only; the battery caption and body labels in the
        /// under panel stay as they are.
        /// </summary>
        internal bool IsChildrenVisible
        {
            set
            {
                mGraphView.IsVisible = value;
                mBatteryMeter.IsVisible = value;
            }
        }

        /// <summary>
        /// Toggles the whole under panel, so the battery caption, its body text and the meter are
        /// hidden or shown together.
        /// </summary>
        internal bool IsBatteryMeterVisible
        {
            set
            {
                mUnderPanel.IsVisible = value;
            }
        }

        /// <summary>
        /// aOblong selects the taller layout: a 325 instead of 290 header, the graph at 101 instead
        /// of 86, and a 15 instead of 5 gap under the battery caption. aIdentifier and aToday go to
        /// every HomeStatusUtils call, so graph data, point count and axis labels all describe the
        /// same source and day.
        /// </summary>
        public HomeStatusChargeView(bool aOblong, string aIdentifier, DateTime aToday)
        {
            double upperHeight = aOblong ? 325 : 290;
            // The width is read once here and turned into constants, so the children do not follow
            // later changes of the contents area width.
            double width = App.Model.Navigation.ContentsArea.Width;
            var zeroConstraint = Constraint.Constant(0);
            var widthConstraint = Constraint.Constant(width);

            var dependencyUtil = DependencyService.Get<IDependencyUtils>();
            var theme = App.Model.AppTheme();

            var upperMaskView = new AbsoluteLayout()
            {
                BackgroundColor = Color.FromHex("#0B2346")
            };

            var title = new DordarioLabel()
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

            var desc = new DordarioLabel()
            {
                AutomationId = "ATLabel_Body2",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = Resx.AppResources.displays_the_amount
            };

            // These lists are passed to HomeStatusUtils and then handed to the graph view, so
            // whatever the helpers put in them becomes the graph data and axis labels.
            List<double> graphData = new List<double>();
            HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, DordarioGraphView.GraphState.StateSolarCharging, aToday);
            int count = HomeStatusUtils.StatusCount(aIdentifier, DordarioGraphView.GraphState.StateSolarCharging, aToday);

            List<string> hStrings = new List<string>();
            HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, hStrings, DordarioGraphView.GraphState.StateSolarCharging, aToday);

            List<string> vStrings = new List<string>();
            HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, vStrings, DordarioGraphView.GraphState.StateSolarCharging, aToday);

            mGraphView = new DordarioGraphView()
            {
                State = DordarioGraphView.GraphState.StateSolarCharging,
                GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
                TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.StateSolarCharging),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.StateSolarCharging),
                LevelLabelText = HomeStatusUtils.CreateLevelLabelString(DordarioGraphView.GraphState.StateSolarCharging),
                GraphData = graphData,
                TotalDataCount = count,
                HorizontalPeriodLabelText = hStrings,
                VerticalPeriodLabelText = vStrings
            };

            var underCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_UnderCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = Resx.AppResources.battery_level
            };

            var underBody = new DordarioLabel
            {
                AutomationId = "ATLabel_UnderBody",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 10,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = Resx.AppResources.display_current_batterys
            };

            // Starts in the normal state with no level set here; the level arrives later through
            // Update.
            mBatteryMeter = new DordarioBatteryMeter()
            {
                State = DordarioBatteryMeter.MetterState.StateNormal,
                FrameImage = "cmn_figure_battery_base",
                GageImage = "cmn_figure_battery_line",
                GageImageLow = "cmn_figure_battery_line_red",
                Round = 6,
                MaskedMargin = new Thickness(0, 36, 0, 15)
            };

            mUnderPanel = new RelativeLayout();

            // Null width and height let the caption size itself, and the centring lambda reads
            // that measured width to place it in the middle.
            mUnderPanel.Children.Add(
                underCaption,
                Constraint.RelativeToParent((parent) => { return (parent.Width - underCaption.Width) / 2; }),
                zeroConstraint,
                null,
                null);

            // Heights and descents are measured once here and captured by the lambdas below, so
            // later text changes in the caption or body do not move the rows beneath them.
            double height0 = dependencyUtil.GetHeight2(underCaption);
            double decent0 = dependencyUtil.GetFontMetricsDescent(underCaption.DesignFont, underCaption.FontSize);

            // Body top = caption top + caption height - caption descent + gap. For example, a
            // caption at 0 with height 26 and descent 6 on an oblong screen puts the body at 0 +
            // 26 - 6 + 15 = 35. Subtracting the descent measures from the text baseline rather
            // than the label box.
            mUnderPanel.Children.Add(
                underBody,
                Constraint.RelativeToParent((parent) => { return (parent.Width - underBody.Width) / 2; }),
                Constraint.RelativeToView(underCaption, (parent, sibling) => { return sibling.Y + height0 - decent0 + (aOblong ? 15 : 5); }),
                null,
                null);

            double height1 = dependencyUtil.GetHeight2(underBody);
            double decent1 = dependencyUtil.GetFontMetricsDescent(underBody.DesignFont, underBody.FontSize);

            // The meter is fixed at 240 by 32 and starts 10 below the body baseline, computed the
            // same way as above.
            mUnderPanel.Children.Add(
                mBatteryMeter,
                Constraint.RelativeToParent((parent) => { return (parent.Width - mBatteryMeter.Width) / 2; }),
                Constraint.RelativeToView(underBody, (parent, sibling) => { return sibling.Y + height1 - decent1 + 10; }),
                Constraint.Constant(240),
                Constraint.Constant(32));

            // Proportional position 0.5, 0.5 with auto size centres the under panel both ways
            // inside the veil, and the veil fills the area below the header.
            AbsoluteLayout.SetLayoutFlags(mUnderPanel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mUnderPanel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var upperVeil = new AbsoluteLayout();
            upperVeil.Children.Add(mUnderPanel);

            // upperConstraint serves as the X and lowerConstraint as the width of the header
            // labels: a 15 margin on each side, so a 375 wide area gives labels 345 wide.
            var upperConstraint = Constraint.Constant(15);
            var lowerConstraint = Constraint.Constant(width - 15 - 15);

            // Added first, so the dark header background lies behind the children added after it.
            Children.Add(upperMaskView, zeroConstraint, zeroConstraint, widthConstraint, Constraint.Constant(upperHeight));

            var titleGap = 20;
            var titleConstraint = Constraint.Constant(titleGap);

            // titleHeight is measured at the margined width and becomes the label's fixed height.
            // titleHeadAndTail is measured without a width and is used only in the comparison
            // below.
            double titleHeight = dependencyUtil.GetHeight2(title, width - 15 - 15);
            double titleHeadAndTail = dependencyUtil.GetHeight2(title);

            Children.Add(
                title,
                upperConstraint,
                titleConstraint,
                lowerConstraint,
                Constraint.Constant(titleHeight));

            double descHeight = dependencyUtil.GetHeight2(desc, width - 15 - 15);
            double descHeadAndTail = dependencyUtil.GetHeight2(desc);

            double titleGap2;
            double dateTimeGap2;

            // The gaps depend on whether each label is taller at the margined width than
            // unconstrained. Title and description both taller gives 5 and 5; title only gives 5
            // and 15; otherwise 10 and 15. A taller description alone falls into the last case.
            if (titleHeight > titleHeadAndTail && descHeight > descHeadAndTail)
            {
                titleGap2 = 5;
                dateTimeGap2 = 5;
            }
            else if (titleHeight > titleHeadAndTail)
            {
                titleGap2 = 5;
                dateTimeGap2 = 15;
            }
            else
            {
                titleGap2 = 10;
                dateTimeGap2 = 15;
            }
            // The timestamp starts titleGap2 below the title's baseline, using the descent the
            // label reports at layout time. Its height is left free, so text set later by Update
            // is measured.
            Children.Add(
                mDateTimeLabel,
                upperConstraint,
                Constraint.RelativeToView(title, (parent, sibling) => { return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + titleGap2; }),
                lowerConstraint,
                null);

            Children.Add(
                desc,
                upperConstraint,
                Constraint.RelativeToView(mDateTimeLabel, (parent, sibling) => { return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + dateTimeGap2; }),
                lowerConstraint,
                Constraint.Constant(descHeight));

            // The graph sits at a fixed offset instead of following the labels above, and takes
            // its own height.
            Children.Add(
                mGraphView,
                zeroConstraint,
                Constraint.Constant(aOblong ? 101 : 86),
                widthConstraint,
                null);

            // The veil fills everything under the header; for example, a 600 high parent with the
            // 290 header gives 310.
            var maskConstraint = Constraint.RelativeToParent((parent) => { return parent.Height - upperHeight; });

            Children.Add(
                upperVeil,
                zeroConstraint,
                Constraint.Constant(upperHeight),
                widthConstraint,
                maskConstraint);
        }

        /// <summary>
        /// Starts the graph and meter animations together; the labels have no animation.
        /// </summary>
        internal void StartAnimation()
        {
            mGraphView.StartAnimation();
            mBatteryMeter.StartAnimation();
        }

        /// <summary>
        /// Resets the same two animations that StartAnimation starts.
        /// </summary>
        internal void ResetAnimation()
        {
            mGraphView.ResetAnimation();
            mBatteryMeter.ResetAnimation();
        }

        /// <summary>
        /// Either value can be skipped. DateTime.MinValue leaves the timestamp text unchanged, and
        /// a negative level leaves the meter unchanged, so callers can update one value alone.
        /// </summary>
        public void Update(DateTime aDateTime, int aBatteryLevel)
        {
            if (aDateTime != DateTime.MinValue)
            {
                // The format string comes from resources and is applied with the US culture. The
                // result follows the localized prefix and a slash.
                var date = aDateTime.ToString(Resx.AppResources.mmm_dd_yyyy_h_mm_ss, CULTUREINFO_US);
                mDateTimeLabel.Text = Resx.AppResources.latest_update + " / " + date;
            }

            if (aBatteryLevel >= 0)
            {
                mBatteryMeter.BatteryLevel = aBatteryLevel;
            }
        }
    }
}
