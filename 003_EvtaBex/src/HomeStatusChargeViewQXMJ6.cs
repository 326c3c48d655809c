/*
 * Builds a home-screen panel in two stacked regions: an upper region of fixed height (325 when
 * oblong, else 290) with a dark background, a subtitle, a date-time label, a description label and
 * a power graph, and a lower region that fills the rest of the parent height with a centered
 * caption, body text and battery meter. The constructor fills the graph once from HomeStatusUtils,
 * using the identifier, today's date and the POWER graph state throughout. After that, Update only
 * rewrites the date-time text and the battery level. The property setters and the animation
 * methods pass through to the graph and meter, which exist only once the constructor has run.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using DORDARIO_UI_Kit;
using SyraZo;
using System.Globalization;
using EvtaBex.Resx;

namespace EvtaBex
{
    /// <summary>
    /// 充電ステータスViewQXMJ6
    /// </summary>
    class HomeStatusChargeViewQXMJ6 : RelativeLayout
	{
        /// <summary>
        ///  カルチャ情報
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        /// <summary>
        /// 識別コード
        /// </summary>
        private readonly string mIdentifier;

        /// <summary>
        /// 日時
        /// </summary>
        private DordarioLabel mDateTimeLabel;

        /// <summary>
        /// グラフ
        /// </summary>
        private DordarioGraphView mGraphView;

        /// <summary>
        /// バッテリーメーター
        /// </summary>
        private DordarioBatteryMeter mBatteryMeter;

        /// <summary>
        /// バッテリーメーター関連
        /// </summary>
        private RelativeLayout mUnderPanel;

        /// <summary>
        /// 子要素の透明度
        /// </summary>
        internal double ChildrenOpacity
        {
            // Setter only; the same opacity goes to the graph and meter, while the labels and the
            // rest of the lower panel keep theirs.
            set
            {
                mGraphView.Opacity = value;
                mBatteryMeter.Opacity = value;
            }
        }

        /// <summary>
        /// 子要素が表示されているか
        /// </summary>
        internal bool IsChildrenVisible
        {
            // Shows or hides just the graph and the meter; every label stays as it is.
            set
            {
                mGraphView.IsVisible = value;
                mBatteryMeter.IsVisible = value;
            }
        }

        /// <summary>
        /// バッテリーメーターが表示されているか
        /// </summary>
        internal bool IsBatteryMeterVisible
        {
            // Hides the whole lower panel, caption and body labels included, whereas
            // IsChildrenVisible affects only the meter inside it.
            set
            {
                mUnderPanel.IsVisible = value;
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aOblong">長方形か</param>
        /// <param name="aIdentifier">アイテム識別子</param>
        /// <param name="aToday">今日の日付</param>
        public HomeStatusChargeViewQXMJ6(bool aOblong, string aIdentifier, DateTime aToday)
        {
            // This height fixes the upper background's size, where the lower container begins, and
            // what the lower height subtracts from the parent's height.
            double upperHeight = aOblong ? 325 : 290;

            // Read once here; the widths built from it do not follow a later change of the content
            // area width.
            double contentWidth = App.Model.Navigation.ContentsArea.Width;

            // 上のパネル
            Constraint upperPanelTopContraint = Constraint.Constant(0);
            Constraint upperPanelLeftContraint = Constraint.Constant(0);
            Constraint upperPanelWidthContraint = Constraint.Constant(contentWidth);
            Constraint upperPanelHeightContraint = Constraint.Constant(upperHeight);

            // テーマ
            var theme = App.Model.AppTheme();

            // 上のパネルのパーツ

            // グラフレイアウトの作成
            var graphFrame = new AbsoluteLayout()
            {
                BackgroundColor = Color.FromHex("#0B2346")
            };

            // サブタイトルラベル追加
            var subtitle2Label = new DordarioLabel()
            {
                AutomationId = "ATLabel_Subtitle2",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                LineSpacingExtra = 0,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.solar_charging_power
            };


            // 日時ラベル追加
            mDateTimeLabel = new DordarioLabel() {
                AutomationId = "ATLabel_DateTime",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 9,
                TextColor = Color.FromHex("#CCCCCC")
            };

            // 解説ラベル追加
            var body2Label = new DordarioLabel() {
                AutomationId = "ATLabel_Body2",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.displays_the_amount
            };

            // グラフの初期値を作る
            List<double> graphData = new List<double>();
            // graphData and the two label lists start empty and are passed to HomeStatusUtils with
            // the identifier, POWER state and aToday; the same list instances are then assigned to
            // the graph view below.
            HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, DordarioGraphView.GraphState.POWER, aToday);

            // Derived from the same identifier, state and date as the graph data, so the count and
            // the points describe the same period.
            int totalDataCount = HomeStatusUtils.StatusCount(aIdentifier, DordarioGraphView.GraphState.POWER, aToday);

            var horizontalPeriodLabelText = new List<string>();
            HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, horizontalPeriodLabelText, DordarioGraphView.GraphState.POWER, aToday);

            var verticalPeriodLabelText = new List<string>();
            HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, verticalPeriodLabelText, DordarioGraphView.GraphState.POWER, aToday);

            // 電池グラフ追加
            mGraphView = new DordarioGraphView()
            {
                State = DordarioGraphView.GraphState.POWER,
                GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
                TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.POWER),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.POWER),
                LevelLabelText = HomeStatusUtils.CreateLevelLabelString(DordarioGraphView.GraphState.POWER),
                GraphData = graphData,
                TotalDataCount = totalDataCount,
                HorizontalPeriodLabelText = horizontalPeriodLabelText,
                VerticalPeriodLabelText = verticalPeriodLabelText
            };

            // Under Capitionラベル追加
            var underCaption = new DordarioLabel() {
                AutomationId = "ATLabel_UnderCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.battery_level
            };

            // Under Bodyラベル追加
            var underBody = new DordarioLabel() {
                AutomationId = "ATLabel_UnderBody",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 10,
                TextColor = Color.FromHex("#CCCCCC"),
                Text = AppResources.display_current_batterys
            };

            // バッテリーメータ追加
            mBatteryMeter = new DordarioBatteryMeter()
            {
                State = DordarioBatteryMeter.MetterState.NORMAL,
                FrameImage = "cmn_figure_battery_base",
                GageImage = "cmn_figure_battery_line",
                GageImageLow = "cmn_figure_battery_line_red",
                Round = 6f,
                MaskedMargin = new Thickness(0, 36, 0, 15)
            };

            // バッテリーメーター関連
            mUnderPanel = new RelativeLayout();

            // UnderPanelの子要素の位置
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();

            // Under Capitionラベル
            var underCaptionTop = Constraint.Constant(0);
            // Centers the caption horizontally: a 360-wide parent and a 120-wide caption give X =
            // 120.
            var underCaptionLeft = Constraint.RelativeToParent((parent) => {
                return (parent.Width - underCaption.Width) / 2;
            });

            // Height and descent are measured once here and captured by the constraint lambdas
            // below, so later font or text changes do not move the rows beneath.
            var height0 = utils.GetHeight2(underCaption, -1);
            var decent0 = utils.GetFontMetricsDescent(underCaption.DesignFont, underCaption.FontSize);

            mUnderPanel.Children.Add(underCaption, underCaptionLeft, underCaptionTop);

            // Under Bodyラベル
            var underBodyTop = Constraint.RelativeToView(underCaption, (parent, sibling) => {
                // Places the body under the caption's baseline rather than its bottom edge:
                // caption Y 0, height 26, descent 5, oblong gives 0 + 26 − 5 + 15 = 36.
                return sibling.Y + height0 - decent0 + (aOblong ? 15 : 5);
            });
            var underBodyLeft = Constraint.RelativeToParent((parent) => {
                return (parent.Width - underBody.Width) / 2;
            });

            var height1 = utils.GetHeight2(underBody, -1);
            var decent1 = utils.GetFontMetricsDescent(underBody.DesignFont, underBody.FontSize);
            mUnderPanel.Children.Add(underBody, underBodyLeft, underBodyTop);

            // バッテリー
            var batteryTop = Constraint.RelativeToView(underBody, (parent, sibling) => {
                // Same baseline rule as the body row, with a fixed 10-unit gap before the meter.
                return sibling.Y + height1 - decent1 + 10;
            });
            var batteryLeft = Constraint.RelativeToParent((parent) => {
                return (parent.Width - mBatteryMeter.Width) / 2;
            });
            // The meter is given a fixed 240×32 size and centered like the two labels above it.
            mUnderPanel.Children.Add(mBatteryMeter, batteryLeft, batteryTop, Constraint.Constant(240), Constraint.Constant(32));


            // Proportional position 0.5, 0.5 with auto size centers the whole lower panel both
            // ways inside its container.
            AbsoluteLayout.SetLayoutFlags(mUnderPanel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mUnderPanel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // AbsoluteLayout
            var batteryMeterContainer = new AbsoluteLayout();
            batteryMeterContainer.Children.Add(mUnderPanel);

            var graphMargin = 15;

            // 上のパネルのパーツ
            var labelsLeft = Constraint.Constant(15);
            // Labels get a 15-unit margin on each side, matching labelsLeft: a content width of
            // 360 gives a label width of 330.
            var labelsWidth = Constraint.Constant(contentWidth -graphMargin - graphMargin);

            // 背景を配置
            Children.Add(graphFrame, upperPanelLeftContraint, upperPanelTopContraint, upperPanelWidthContraint, upperPanelHeightContraint);

            var subtitle2LabelTop = Constraint.Constant(20);
            // Measuring at the label width and again unconstrained (−1) shows whether the subtitle
            // wraps: a wrapped height is larger than the single-line height.
            var subtitle2LabelHeight = utils.GetHeight2(subtitle2Label, contentWidth - graphMargin - graphMargin);
            var capHeight = utils.GetHeight2(subtitle2Label, -1);

            // GraphFrameの前面に、SubtitleLabelを配置
            Children.Add(subtitle2Label, labelsLeft, subtitle2LabelTop, labelsWidth, Constraint.Constant(subtitle2LabelHeight));

            var body2LabelHeight = utils.GetHeight2(body2Label, contentWidth - graphMargin - graphMargin);
            var body2LabelSingleHeight = utils.GetHeight2(body2Label, -1);

            // Gaps after the subtitle and after the date-time: both texts multi-line gives 5/5,
            // only the subtitle multi-line gives 5/15, and a single-line subtitle gives 10/15
            // whether or not the body wraps.
            var gapAfterSubtitle = 5.0;
            var gapAfterDateTime = 5.0;

            // サブタイトルと解説がともに複数行のとき
            if ((subtitle2LabelHeight > capHeight) && (body2LabelHeight > body2LabelSingleHeight)) {
                gapAfterSubtitle = 5;
                gapAfterDateTime = 5;
            }
            else {
                // サブタイトルのみ複数行のとき
                if (subtitle2LabelHeight > capHeight) {
                    gapAfterSubtitle = 5;
                    gapAfterDateTime = 15;
                }
                else {
                    // A single-line subtitle lands here, so a body that wraps on its own also gets
                    // 10/15.
                    gapAfterSubtitle = 10;
                    gapAfterDateTime = 15;
                }
            }

            // GraphFrameの前面に、DateTimeLabelを配置
            var dateTimeLabelTop = Constraint.RelativeToView(subtitle2Label, (parent, sibling) => {
                // Unlike the lower panel, this reads the subtitle's actual bounds and descent at
                // layout time, so the date-time row follows the rendered subtitle.
                return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + gapAfterSubtitle;
            });

            // No height constraint; the label sizes to its own text, which stays empty until
            // Update sets it.
            Children.Add(mDateTimeLabel, labelsLeft, dateTimeLabelTop, labelsWidth);

            // GraphFrameの前面に、Body2Labelを配置
            var body2LabelTop = Constraint.RelativeToView(mDateTimeLabel, (parent, sibling) => {
                // Same baseline rule, measured from the date-time label, so the description moves
                // when Update changes that label's text.
                return sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + gapAfterDateTime;
            });

            Children.Add(body2Label, labelsLeft, body2LabelTop, labelsWidth, Constraint.Constant(body2LabelHeight));

            // 背景グラフを配置
            var graphTop = Constraint.Constant(aOblong ? 101 : 86);
            var graphLeft = Constraint.Constant(0);
            var graphWidth = Constraint.Constant(contentWidth);
            // Graph spans the full content width with no height constraint, starting 101 (oblong)
            // or 86 from the top inside the upper region.
            Children.Add(mGraphView, graphLeft, graphTop, graphWidth);

            // 下のパネル
            var underHeightConstraint = Constraint.RelativeToParent((parent) =>
            {
                // Lower region takes whatever height remains: a parent of 600 with an oblong upper
                // region gives 600 − 325 = 275.
                return parent.Height - upperHeight;
            });

            // Starts exactly where the upper region ends and reuses the graph's left (0) and full
            // content width.
            Children.Add(batteryMeterContainer, graphLeft, Constraint.Constant(upperHeight), graphWidth, underHeightConstraint);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="aDateTime">日時</param>
        /// <param name="aBatteryLevel">バッテリーレベル</param>
        public void Update(DateTime aDateTime, int aBatteryLevel)
        {
            // 最終更新
            if (aDateTime != DateTime.MinValue) {
                // DateTime.MinValue means "leave the label unchanged"; formatting with en-US keeps
                // month names and AM/PM in English whatever the device culture.
                string text = aDateTime.ToString(AppResources.mmm_dd_yyyy_h_mm_ss, CULTUREINFO_US);
                // Shown as the latest-update resource text, then " / ", then the formatted time.
                mDateTimeLabel.Text = AppResources.latest_update + " / " + text;
            }

            // バッテリレベル
            if (aBatteryLevel >= 0) {
                // A negative level leaves the meter as it was; zero and above are applied.
                mBatteryMeter.BatteryLevel = aBatteryLevel;
            }
        }

        /// <summary>
        /// アニメーションを開始します。
        /// </summary>
        internal void StartAnimation()
        {
            // Graph and meter always start together, so callers need only this one call.
            mGraphView.StartAnimation();
            mBatteryMeter.StartAnimation();
        }

        /// <summary>
        /// アニメーションをリセットします。
        /// </summary>
        internal void ResetAnimation()
        {
            // Resets both so that a later StartAnimation replays from the beginning on each.
            mGraphView.ResetAnimation();
            mBatteryMeter.ResetAnimation();
        }
    }
}
