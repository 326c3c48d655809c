/*
 * Builds a home-screen panel that shows a weekly graph of status counts, the latest adjustment
 * date and time, and several text labels from resources. The constructor works out all geometry
 * once from the navigation contents-area width. It fills the graph's points, count and axis labels
 * from HomeStatusUtils for the weekly state and the given day. It then places the children with
 * RelativeLayout constraints, most of them chained so each label sits below the one before it.
 * After construction, Update rewrites the date and time labels, while the two setters and both
 * animation methods act on the graph view alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex {
	/// <summary>
	/// 時刻修正状態表示ビュー
	/// </summary>
	class HomeStatusAdjustViewQXMJ6 : RelativeLayout {
		private readonly string mIdentifier;

		/// <summary>
		/// Kept as a field because both property setters and both animation methods forward to this
		/// view.
		/// </summary>
		private DordarioGraphView mGraphView;
		/// <summary>
		/// Kept so Update can replace the text; both labels start as a single space.
		/// </summary>
		private DordarioLabel mDateLabel;
		private DordarioLabel mTimeLabel;

		/// <summary>
		/// 子要素透明度
		/// </summary>
		internal double ChildrenOpacity {
			// Only the graph's opacity changes; the background and labels keep their own.
			set {
				mGraphView.Opacity = value;
			}
		}

		/// <summary>
		/// 子要素表示可否
		/// </summary>
		internal bool IsChildrenVisible {
			// Shows or hides only the graph; the rest of the panel stays as it is.
			set {
				mGraphView.IsVisible = value;
			}
		}

		/// <summary>
		/// A fixed en-US culture makes the resource date patterns produce the same month names and
		/// separators whatever the device culture is.
		/// </summary>
		private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

		public HomeStatusAdjustViewQXMJ6(bool aOblong, string aIdentifier, DateTime aToday) {
			// aOblong picks the taller upper area (325 vs 290). That height sizes the background
			// and is also the top edge of the lower status layout; the graph's top (101 vs 86)
			// follows the same flag.
			var upperHeight = aOblong ? 325.0 : 290.0;
			// Read once, so every position and width below stays fixed. For example, a width of
			// 360 gives halfWidth 180, and the right-hand labels start at 200 with width 140.
			var screenWidth = App.Model.Navigation.ContentsArea.Width;
			var halfWidth = screenWidth / 2.0;

			var constLeft = Constraint.Constant(0.0);
			var constFill = Constraint.Constant(screenWidth);
			var constHalf = Constraint.Constant(halfWidth);
			var dependency = DependencyService.Get<IDependencyUtils>();
			var theme = App.Model.AppTheme();

			// 状態を表示している背景のレイアウト
			var background = new AbsoluteLayout() {
				BackgroundColor = Color.FromHex("#0B2346"),
			};

			// 時刻修正状態得られた回数
			var ratioLabel = new DordarioLabel() {
				AutomationId = "ATLabel_Subtitle1",
				DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
				FontSize = 19.0,
				TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
				Text = AppResources.number_of_times,
			};

			// 時刻修正状態得られた回数説明
			var ratioDescLabel = new DordarioLabel() {
				AutomationId = "ATLabel_Body1",
				FontSize = 9.0,
				LineSpacingExtra = 3.0,
				TextColor = Color.FromHex("#CCCCCC"),
				Text = AppResources.display_the_number_a,
			};

			// All four HomeStatusUtils calls get the same identifier, weekly state and day, so
			// points, total count and axis labels describe one period; each call fills the list
			// passed to it.
			var graphData = new List<double>();
			HomeStatusUtils.CreateGraphEdgePoint(
				aIdentifier, graphData, DordarioGraphView.GraphState.GS_WEEKLY, aToday);
			var totalDataCount = HomeStatusUtils.StatusCount(aIdentifier, 
				DordarioGraphView.GraphState.GS_WEEKLY, aToday);
			var horizontalLabelStrings = new List<String>();
			HomeStatusUtils.CreateHorizontalLabelStrings(
				aIdentifier, horizontalLabelStrings, DordarioGraphView.GraphState.GS_WEEKLY, aToday);
			var verticalLabelStrings = new List<String>();
			HomeStatusUtils.CreateVerticalLabelStrings(
				aIdentifier, verticalLabelStrings, DordarioGraphView.GraphState.GS_WEEKLY, aToday);
			mGraphView = new DordarioGraphView() {
				State = DordarioGraphView.GraphState.GS_WEEKLY,
				GraphTodayPoint = theme.GetImageString(AppTheme.IMAGE_STATUS_GRAPH_POINT),
				TitleLabelText = HomeStatusUtils.CreateTitleLabelString(DordarioGraphView.GraphState.GS_WEEKLY),
				PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString(DordarioGraphView.GraphState.GS_WEEKLY),
				GraphData = graphData,
				TotalDataCount = totalDataCount,
				HorizontalPeriodLabelText = horizontalLabelStrings,
				VerticalPeriodLabelText = verticalLabelStrings,
			};

			// 時刻修正状態セパレータ
			var separator = new DordarioSeparator() {
				HeightRequest = 82.0,
				WidthRequest = 0.5,
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_ADJUST_SEPARATOR),
			};

			var leftCaptionLabel = new DordarioLabel() {
				AutomationId = "ATLabel_LeftCaption",
				HorizontalTextAlignment = TextAlignment.Center,
				DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
				FontSize = 12.0,
				LineSpacingExtra = 0.0,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
				Text = AppResources.latest_correction_date,
			};

			// Its height is measured by GetHeight2 at construction, while the text is still a
			// single space.
			mDateLabel = new DordarioLabel() {
				AutomationId = "ATLabel_LeftDate",
				HorizontalTextAlignment = TextAlignment.Center,
				DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
				FontSize = 18.0,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
				Text = " ",
			};

			mTimeLabel = new DordarioLabel() {
				AutomationId = "ATLabel_LeftTime",
				HorizontalTextAlignment = TextAlignment.Center,
				DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
				FontSize = 12.0,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_ADJUST_TEXT),
				Text = " ",
			};

			var rightCaptionLabel = new DordarioLabel() {
				AutomationId = "ATLabel_RightCaption",
				FontSize = 12.0,
				TextColor = Color.FromHex("#CCCCCC"),
				Text = AppResources.utilizing_these_systems,
			};

			var rightBody1Label = new DordarioLabel() {
				AutomationId = "ATLabel_RightBody1",
				FontSize = 9.0,
				LineSpacingExtra = 0.0,
				TextColor = Color.FromHex("#CCCCCC"),
				Text = AppResources.time_server_system,
			};

			var rightBody2Label = new DordarioLabel() {
				AutomationId = "ATLabel_RightBody2",
				FontSize = 9.0,
				LineSpacingExtra = 0.0,
				TextColor = Color.FromHex("#CCCCCC"),
				Text = AppResources.radio_signal_system,
			};

			// 状態表示レイアウト
			var layout = new RelativeLayout();

			// Separator X is the screen midpoint. Y centres it vertically as (parent height −
			// separator height) / 2. Null width and height leave its requested 0.5 × 82 size.
			layout.Children.Add(separator,
				Constraint.Constant(halfWidth),
				Constraint.RelativeToParent(parent =>
					(parent.Height - separator.Height) / 2.0),
				null,
				null);
			// Top aligns 8 units below the separator's top, and the label is centred within the
			// left half.
			layout.Children.Add(leftCaptionLabel,
				constLeft,
				Constraint.RelativeToView(separator, (parent, sibling) =>
					sibling.Y + 8.0),
				constHalf,
				Constraint.Constant(dependency.GetHeight2(leftCaptionLabel, halfWidth)));
			// Stacks under the caption: previous Y + height − font descent + gap. Subtracting the
			// descent measures the gap from the text's baseline instead of the box bottom.
			// Example: Y 20, height 16, descent 4 gives 20 + 16 − 4 + 16 = 48.
			layout.Children.Add(mDateLabel,
				constLeft,
				Constraint.RelativeToView(leftCaptionLabel, (parent, sibling) =>
					sibling.Y + sibling.Height - (sibling as DordarioLabel).GetFontMetricDescent() + 16.0),
				constHalf,
				Constraint.Constant(dependency.GetHeight2(mDateLabel, halfWidth)));
			// Same stacking rule as the date label, with a 10-unit gap.
			layout.Children.Add(mTimeLabel,
				constLeft,
				Constraint.RelativeToView(mDateLabel, (parent, sibling) =>
					sibling.Y + sibling.Height - (sibling as DordarioLabel).GetFontMetricDescent() + 10.0),
				constHalf,
				Constraint.Constant(dependency.GetHeight2(mTimeLabel, halfWidth)));
			// Right column starts 20 past the separator and is halfWidth − 40 wide, so it ends 20
			// short of the screen edge.
			layout.Children.Add(rightCaptionLabel,
				Constraint.RelativeToView(separator, (parent, sibling) =>
					sibling.X + 20.0),
				Constraint.RelativeToView(separator, (parent, sibling) =>
					sibling.Y + 8.0),
				Constraint.Constant(halfWidth - 40.0),
				Constraint.Constant(dependency.GetHeight2(rightCaptionLabel, halfWidth - 40.0)));
			layout.Children.Add(rightBody1Label,
				Constraint.RelativeToView(separator, (parent, sibling) =>
					sibling.X + 20.0),
				Constraint.RelativeToView(rightCaptionLabel, (parent, sibling) =>
					sibling.Y + sibling.Height - (sibling as DordarioLabel).GetFontMetricDescent() + 16.0),
				Constraint.Constant(halfWidth - 40.0),
				Constraint.Constant(dependency.GetHeight2(rightBody1Label, halfWidth - 40.0)));
			// Same stacking rule under the first body label, with a tighter 5-unit gap.
			layout.Children.Add(rightBody2Label,
				Constraint.RelativeToView(separator, (parent, sibling) =>
					sibling.X + 20.0),
				Constraint.RelativeToView(rightBody1Label, (parent, sibling) =>
					sibling.Y + sibling.Height - (sibling as DordarioLabel).GetFontMetricDescent() + 5.0),
				Constraint.Constant(halfWidth - 40.0),
				Constraint.Constant(dependency.GetHeight2(rightBody2Label, halfWidth - 40.0)));

			//更に上のレイアウトの子レイアウトを配置
			this.Children.Add(background, constLeft, constLeft, constFill, Constraint.Constant(upperHeight));

			// A 15-unit margin on each side; the height is measured for that inner width.
			this.Children.Add(ratioLabel,
				Constraint.Constant(15.0),
				Constraint.Constant(20.0),
				Constraint.Constant(screenWidth - 15.0 - 15.0),
				Constraint.Constant(dependency.GetHeight2(ratioLabel, screenWidth - 15.0 - 15.0)));
			// Placed 20 units below the headline's baseline, using the same descent correction.
			this.Children.Add(ratioDescLabel,
				Constraint.Constant(15.0),
				Constraint.RelativeToView(ratioLabel, (parent, sibling) =>
					sibling.Y + sibling.Height - (sibling as DordarioLabel).GetFontMetricDescent() + 20.0),
				Constraint.Constant(screenWidth - 15.0 - 15.0),
				Constraint.Constant(dependency.GetHeight2(ratioDescLabel, screenWidth - 15.0 - 15.0)));

			//グラフ
			this.Children.Add(mGraphView,
				constLeft,
				Constraint.Constant(aOblong ? 101.0 : 86.0),
				constFill,
				null);
			// Fills the rest of the panel below the upper area. Example: a parent height of 600
			// with upperHeight 290 gives 310. Children added later draw over earlier ones, so the
			// graph and labels sit above the background.
			this.Children.Add(layout,
				constLeft,
				Constraint.Constant(upperHeight),
				constFill,
				Constraint.RelativeToParent(parent =>
					parent.Height - upperHeight));
		}

		/// <summary>
		/// 時刻修正状態の更新
		/// </summary>
		/// <param name="aDateTime">時刻</param>
		/// <returns>なし</returns>
		internal void Update(DateTime aDateTime) {
			// 時刻修正状態の更新
			if (aDateTime != DateTime.MinValue) {
				// DateTime.MinValue is skipped, so the labels keep their previous text, which is a
				// blank space before the first real value.
				mDateLabel.Text = aDateTime.ToString(AppResources.mmm_dd_yyyy, CULTUREINFO_US);
				mTimeLabel.Text = aDateTime.ToString(AppResources.h_mm_ss, CULTUREINFO_US);
			}
		}

		/// <summary>
		/// アニメーション開始
		/// </summary>
		internal void StartAnimation() {
			// Starts the graph's animation; the labels are not animated.
			mGraphView.StartAnimation();
		}

		/// <summary>
		/// アニメーション初期化
		/// </summary>
		internal void ResetAnimation() {
			// Resets the graph's animation so StartAnimation can run it again.
			mGraphView.ResetAnimation();
		}
	}
}
