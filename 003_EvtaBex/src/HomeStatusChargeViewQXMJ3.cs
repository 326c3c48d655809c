/*
 * Builds a status screen with a dark upper panel and a lower panel. The upper panel holds a
 * caption, a date-time line, a body text and a multi-day graph; the lower panel holds a centred
 * caption, a line of text and a battery meter. The constructor fills the graph's data, total count
 * and axis labels from HomeStatusUtils for one identifier and day, and measures the labels to
 * choose vertical gaps. After construction, Update fills in the date line and the battery level.
 * The animation methods and the opacity and visibility setters act on the graph and meter the
 * constructor created.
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
     * @brief ソーラー発電電力画面（QXMJ用）
     *
     */
    class HomeStatusChargeViewQXMJ3 : RelativeLayout
    {
        /// <summary>
        /// Update formats dates with this culture, so month names from the resource format string
        /// come out in US English whatever the device culture is.
        /// </summary>
        readonly static private System.Globalization.CultureInfo CULTUREINFO_US = new System.Globalization.CultureInfo("en-US");

        /// 時計モデルID
        readonly private string mIdentifier;

        /// 現在時刻ラベル
        private DordarioLabel mDateTimeLabel;

        /// グラフ
        private DordarioGraphView mGraphView;

        /// バッテリーメーター
        private DordarioBatteryMeter mBatteryMeter;

        /// （下パネル）
        private RelativeLayout mUnderPanel;

        /**
         * グラフと電池残量メーターのopacityを設定します
         */
        internal double ChildrenOpacity
        {
            set
            {
                // Only the graph and the meter change opacity; the captions, labels and panels
                // stay as they are.
                mGraphView.Opacity = value;
                mBatteryMeter.Opacity = value;
            }
        }

        /**
         * グラフと電池残量メーターのvisibleを設定します
         */
        internal bool IsChildrenVisible
        {
            set
            {
                // Graph and meter visibility change together; the panel backgrounds and labels
                // around them stay visible.
                mGraphView.IsVisible = value;
                mBatteryMeter.IsVisible = value;
            }
        }

        /**
         * 電池残量メーターのvisibleを設定します
         */
        internal bool IsBatteryMeterVisible
        {
            set
            {
                // This hides the whole lower panel, including the 'battery level' caption and its
                // text, not just the meter.
                mUnderPanel.IsVisible = value;
            }
        }

        /// <summary>
        /// aOblong selects the taller layout throughout: upper height 325 vs 290, graph top 101 vs
        /// 86, and a 15 vs 5 gap between the two lower labels.
        /// </summary>
        public HomeStatusChargeViewQXMJ3(bool aOblong, string aIdentifier, DateTime aToday)
        {
            // The lower panel takes whatever height is left below this value (parent.Height -
            // upperHeight).
            double upperHeight = aOblong ? 325.0 : 290.0;
            // The width is read once, so every width and margin constraint below is a constant and
            // does not follow later size changes of the contents area.
            double width = App.Model.Navigation.ContentsArea.Width;

            // A constant zero, used as both the X and the Y origin for full-width children.
            Constraint ConstraintCenter = Constraint.Constant(0);
            Constraint ConstraintWidth = Constraint.Constant(width);

            // タイポグラフィ
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();

            // テーマ
            IDordarioTheme theme = App.Model.AppTheme();

            // 上パネル
            var upperPanel
                = new AbsoluteLayout
                      {
                          BackgroundColor = Color.FromHex("#0B2346")
                      };

            // キャプション
            var caption = new DordarioLabel
                              {
                                  AutomationId = "ATLabel_Subtitle2",
                                  DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                                  FontSize = 19,
                                  LineSpacingExtra = 0,
                                  TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                                  Text = AppResources.solar_charging_power
                              };

            // 現在時刻ラベル
            mDateTimeLabel = new DordarioLabel
                                 {
                                     AutomationId = "ATLabel_DateTime",
                                     DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                                     FontSize = 9,
                                     TextColor = Color.FromHex("#CCCCCC")
                                 };

            // ボディ
            var body = new DordarioLabel
                           {
                               AutomationId = "ATLabel_Body2",
                               FontSize = 9,
                               LineSpacingExtra = 3,
                               TextColor = Color.FromHex("#CCCCCC"),
                               Text = AppResources.displays_the_amount
                           };

            // グラフデータ
            var graphData = new List<double>();
            // The helper appends into graphData in place. The four helper calls all get the same
            // MultiDay state and aToday, so the data, the total and both label sets describe the
            // same period.
            HomeStatusUtils.CreateGraphEdgePoint(aIdentifier, graphData, DordarioGraphView.GraphState.MultiDay, aToday);
            // The total goes to TotalDataCount on its own and is not taken from graphData.Count.
            int total = HomeStatusUtils.StatusCount(aIdentifier, DordarioGraphView.GraphState.MultiDay, aToday);
            // 横ラベル
            var horizontalLabels = new List<string>();
            HomeStatusUtils.CreateHorizontalLabelStrings(aIdentifier, horizontalLabels, DordarioGraphView.GraphState.MultiDay, aToday);
            // 縦ラベル
            var verticalLabels = new List<string>();
            HomeStatusUtils.CreateVerticalLabelStrings(aIdentifier, verticalLabels, DordarioGraphView.GraphState.MultiDay, aToday);

            // グラフ
            mGraphView = new DordarioGraphView
                             {
                                 State = DordarioGraphView.GraphState.MultiDay, // 状態
                                 GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
                                 TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.MultiDay), // タイトルには状態によるラベルをセット
                                 PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.MultiDay), // 期間ラベルには状態によるラベルをセット
                                 LevelLabelText = HomeStatusUtils.CreateLevelLabelString(DordarioGraphView.GraphState.MultiDay), // レベルラベルには状態によるラベルをセット
                                 GraphData = graphData,
                                 TotalDataCount = total,
                                 HorizontalPeriodLabelText = horizontalLabels,
                                 VerticalPeriodLabelText = verticalLabels
                             };

            // 「残量」ラベル
            var underCaption = new DordarioLabel
                                   {
                                       AutomationId = "ATLabel_UnderCaption",
                                       HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                                       DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                                       FontSize = 19,
                                       TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                                       Text = AppResources.battery_level
                                   };

            // 「last charged」ラベル
            var underBody = new DordarioLabel
                                {
                                    AutomationId = "ATLabel_UnderBody",
                                    HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                                    DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                                    FontSize = 10,
                                    TextColor = Color.FromHex("#CCCCCC"),
                                    Text = AppResources.display_current_batterys
                                };

            // 充電メーター
            mBatteryMeter
                = new DordarioBatteryMeter
                      {
                          State = DordarioBatteryMeter.MetterState.Normal,
                          FrameImage = "cmn_figure_battery_base",
                          GageImage = "cmn_figure_battery_line",
                          GageImageLow = "cmn_figure_battery_line_red",
                          Round = 6.0,
                          MaskedMargin = new Thickness(0, 36.0, 0, 15.0)
                      };

            // 下パネルのラベルの高さとディセント
            double underCaptionHeight = utils.GetHeight2(underCaption, -1);
            // Subtracting the descent places the next label under the caption's baseline instead
            // of under its full line box. For example, a height of 25, a descent of 5 and aOblong
            // give underBody.Y = caption.Y + 25 - 5 + 15 = caption.Y + 35.
            double underCaptionDescent = utils.GetFontMetricsDescent(underCaption.DesignFont, underCaption.FontSize);
            double underBodyHeight = utils.GetHeight2(underBody, -1);
            double underBodyDescent = utils.GetFontMetricsDescent(underBody.DesignFont, underBody.FontSize);

            // パワーグラフビュー下パネル
            mUnderPanel
                = new RelativeLayout
                      {
                          //パワーグラフ下ラベルを配置
                          Children = 
                          { 
                              // 残量
                              {
                                  underCaption,
                                  Constraint.RelativeToParent(parent => (parent.Width - underCaption.Width) / 2),
                                  ConstraintCenter,
                                  null,
                                  null
                              },
                              // last charged
                              {
                                  underBody,
                                  Constraint.RelativeToParent(parent => (parent.Width - underBody.Width) / 2),
                                  Constraint.RelativeToView(underCaption, (parent, sibling) => sibling.Y + underCaptionHeight - underCaptionDescent + (aOblong ? 15.0 : 5.0)),
                                  null,
                                  null
                              },
                              // 充電メーター
                              {
                                  mBatteryMeter,
                                  Constraint.RelativeToParent(parent => (parent.Width - mBatteryMeter.Width) / 2),
                                  Constraint.RelativeToView(underBody, (parent, sibling) => sibling.Y + underBodyHeight - underBodyDescent + 10.0),
                                  Constraint.Constant(240.0),
                                  Constraint.Constant(32.0)// バー(19)にヒゲの高さ(13)を足した数
                              }
                          }
                      };
            // The proportional position (0.5, 0.5) with auto size centres the lower panel inside
            // underPanelParent, which is stretched over the remaining height further down.
            AbsoluteLayout.SetLayoutFlags(mUnderPanel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mUnderPanel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            // パワーグラフビュー下パネルを包み込むパネル
            var underPanelParent
                = new AbsoluteLayout
                      {
                          Children = { mUnderPanel }
                      };

            // 左右マージンラベルレイアウト位置定数
            Constraint LabelConstraintCenter = Constraint.Constant(15.0);
            // The labels use a 15-point margin on each side. With a width of 360 they start at X
            // 15 and are 330 wide.
            Constraint LabelConstraintWidth = Constraint.Constant(width - 15.0 - 15.0);

            // 上パネルを配置
            Children.Add(
                upperPanel,
                ConstraintCenter,
                ConstraintCenter,
                ConstraintWidth,
                Constraint.Constant(upperHeight));

            // キャプションを配置
            Constraint captionX = Constraint.Constant(20); // キャプション領域の始端から20pt離す
            // Two measurements: one with the margin-limited width and one with -1. A larger first
            // value means the caption wraps onto more lines under the width limit.
            double height = utils.GetHeight2(caption, width - 15.0 - 15.0);
            double fheight = utils.GetHeight2(caption, -1);
            Children.Add(
                caption,
                LabelConstraintCenter,
                captionX,
                LabelConstraintWidth,
                Constraint.Constant(height));

            // キャプションとパワーグラフ情報が複数行になるかどうかで余白を決める
            double bodyHeight = utils.GetHeight2(body, width - 15.0 - 15.0);
            // The same pair of measurements for the body text.
            double bodyFheight = utils.GetHeight2(body, -1);
            double gapAfterSubtitle;
            double gapAfterDateTime;
            // Gaps after the caption and after the date line: 5/5 when both texts wrap, 5/15 when
            // only the caption wraps, and 10/15 otherwise, which includes the case where only the
            // body wraps.
            if ((height > fheight) && (bodyHeight > bodyFheight))
            {
                gapAfterSubtitle = 5.0;
                gapAfterDateTime = 5.0;
            }
            else if (height > fheight)
            {
                gapAfterSubtitle = 5.0;
                gapAfterDateTime = 15.0;
            }
            else
            {
                gapAfterSubtitle = 10.0;
                gapAfterDateTime = 15.0;
            }
            // The date line is placed from the caption's laid-out Y and height, minus its descent,
            // plus the chosen gap. The cast holds because the sibling is the caption label.
            Constraint captionY
                = Constraint.RelativeToView(
                      caption,
                      (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + gapAfterSubtitle);

            // 現在時刻ラベルを配置
            Children.Add(
                mDateTimeLabel,
                LabelConstraintCenter,
                captionY,
                LabelConstraintWidth,
                null);

            // パワーグラフ情報ラベルを配置
            Constraint bodyY
                    = Constraint.RelativeToView(
                          mDateTimeLabel,
                          (parent, sibling) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + gapAfterDateTime);
            // The body gets the width-limited height measured earlier as a fixed height, so its
            // wrapped lines are not clipped.
            Children.Add(
                body,
                LabelConstraintCenter,
                bodyY,
                LabelConstraintWidth,
                Constraint.Constant(bodyHeight));

            // グラフを配置
            Children.Add(
                mGraphView,
                ConstraintCenter,
                Constraint.Constant(aOblong ? 101.0 : 86.0),
                ConstraintWidth,
                null);

            // パワーグラフビュー下パネルを配置（残りのスペースを満たす）
            Children.Add(
                underPanelParent,
                ConstraintCenter,
                Constraint.Constant(upperHeight),
                ConstraintWidth,
                Constraint.RelativeToParent(parent => 
                    parent.Height - upperHeight));
        }

        /**
         * 更新日時と電池残量を更新します
         */
        public void Update(DateTime aDateTime, int aBatteryLevel)
        {
            // DateTime.MinValue means no date; in that case the date label keeps its previous
            // text.
            if (aDateTime != DateTime.MinValue)
            {
                // The resource format string is rendered with the fixed US culture above.
                string date
                    = aDateTime.ToString(
                            AppResources.mmm_dd_yyyy_h_mm_ss,
                            CULTUREINFO_US);
                // The label reads as the resource 'latest update' text, then " / ", then the
                // formatted date.
                mDateTimeLabel.Text
                    = AppResources.latest_update + " / " + date;
            }
            // A negative level means no value, and the meter keeps its current level; no upper
            // bound is checked here.
            if (aBatteryLevel >= 0)
            {
                mBatteryMeter.BatteryLevel = aBatteryLevel;
            }
        }

        /**
         * アニメーションを開始します
         */
        internal void StartAnimation()
        {
            // バーなどアニメーションの開始
            mGraphView.StartAnimation();
            // The graph and the meter start their animations together; ResetAnimation undoes both.
            mBatteryMeter.StartAnimation();
        }
        /**
         * アニメーションを停止して初期化します
         */
        internal void ResetAnimation()
        {
            // バーなどアニメーションのリセット
            mGraphView.ResetAnimation();
            // Resets both animations, so StartAnimation can run them again from the start.
            mBatteryMeter.ResetAnimation();
        }

    }
}
