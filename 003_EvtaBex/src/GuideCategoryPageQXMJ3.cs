/*
 * Builds a help page for one watch model with two categories, world time and stopwatch, each shown
 * as the watch picture with a line drawing laid over it and text balloons and labels placed around
 * it. The base GuideCategoryPage reads the sizes, counts and lists that the overrides here return.
 * InitializeView fills mGuideContent and mWatchView and creates the empty mDetailLabels
 * dictionary. SetLabels then creates every balloon, tap area and label, adds each one to its
 * category's layout in mDetailLayouts and records it in mDetailLabels under a LabelId key.
 * LayoutLabels reads those entries back to give each view absolute bounds, shows world time first
 * and finally drops mDetailLabels, so the three steps must run in that order.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex
{
	/// <summary>
	/// QXMJ3ガイド「カテゴリ一覧」ページ
	/// </summary>
	internal sealed class GuideCategoryPageQXMJ3 : GuideCategoryPage
	{
		// カテゴリ バーの高さ
		private const double CATEGORY_BAR_HEIGHT	= 31.0;

		// カテゴリ バーの列数
		private const int CATEGORY_BAR_COLUMN		= 2;

		// カテゴリ バーの行数
		private const int CATEGORY_BAR_ROW			= 1;

		// カテゴリ項目の高さ
		private const double CATEGORY_ITEM_HEIGHT	= 30.0;

		// カテゴリ フォントサイズ
		private const double CATEGORY_FONT_SIZE		= 11.0;

		// 時計画像中央Y絶対値（ビューの上端から計った配置位置）
		private const double WATCH_CENTER_ABSOLUTE_Y = 316.0;

		// 時計画像幅
		private const double WATCH_WIDTH				= 270.0;

		// 時計画像高
		private const double WATCH_HEIGHT				= 420.0;

		// 詳細説明部分の高さ
		private const double DETAIL_VIEW_HEIGHT		= 480.0;

		// 線画像の画像幅
		private const double LINE_IMAGE_WIDTH		= 270.0;

		// 線画像の画像高
		private const double LINE_IMAGE_HEIGHT		= 420.0;
		
		// 説明文の位置オフセット（左）
		private const double LABEL_OFFSET_LEFT		= 105.0;

		// 説明文の位置オフセット（右）
		private const double LABEL_OFFSET_RIGHT		= 105.0;

		// 説明文の位置オフセット（上）
		private const double LABEL_OFFSET_TOP		= 130.0;

		// 説明文の位置オフセット（下）
		private const double LABEL_OFFSET_BOTTOM		= 130.0;

		// 説明ラベル間のスペース
		private const double LABEL_SPACING			= 8.0;

		// 線&説明ラベルのスペース
		private const double LINE_LABEL_SPACING		= 3.0;

		// ガイド画面に応じたカテゴリ
		private static readonly List<CateId> mCategories = new List<CateId> {
			CateId.WorldTime,
			CateId.StopWatch
		};

		// ガイド画面に応じた時計表示制御
		private static readonly WatchView.WatchMode[] mWatchModes = {
			WatchView.WatchMode.GuideCate_WorldTime,
			WatchView.WatchMode.GuideCate_StopWatch
		};


		// 説明テキストを配置するラベル
		private enum LabelId
		{
			/// <summary>
			/// Keys for mDetailLabels. SetGuideLabels_WorldTime fills the WorldTime_ entries and
			/// SetGuideLabels_StopWatch fills the StopWatch_ entries, each exactly once, since
			/// Dictionary.Add throws ArgumentException on a repeated key.
			/// </summary>
			WorldTime_BlnConnect,
			WorldTime_BlnConnectTapArea,
			WorldTime_BlnMode,
			WorldTime_BlnSwapHTWT,
			WorldTime_BlnReceive,
			WorldTime_BlnReceiveTapArea,

			/// <summary>
			/// Keys for the world time DordarioLabel texts; the layout code casts these entries
			/// back to DordarioLabel.
			/// </summary>
			WorldTime_LblWorldTime,
			WorldTime_LblWeek,
			WorldTime_LblHand24hour,

			/// <summary>
			/// Stopwatch balloon keys: one connect balloon with its tap area and one mode balloon,
			/// with no second tap area as world time has.
			/// </summary>
			StopWatch_BlnConnect,
			StopWatch_BlnConnectTapArea,
			StopWatch_BlnMode,

			/// <summary>
			/// Keys for the five stopwatch DordarioLabel texts.
			/// </summary>
			StopWatch_LblHandSec,
			StopWatch_LblStartStop,
			StopWatch_LblReset,
			StopWatch_LblMode,
			StopWatch_LblHandHourMin,
		}

		/// <summary>
		/// Holds each view under its LabelId only between SetLabels and LayoutLabels. It is created
		/// empty in InitializeView and set back to null at the end of LayoutLabels, so an Add after
		/// layout would throw NullReferenceException unless InitializeView runs again.
		/// </summary>
		private Dictionary<LabelId, View> mDetailLabels = null;

		// ヘルパーユーティリティ
		private readonly IDependencyUtils mUtil = DependencyService.Get<IDependencyUtils>();

		/// <summary>
		/// 時計表示位置Y絶対値(=ビューの上端から計った配置位置) を、
		/// AbsuleLayoutにおける時計表示Top位置を算出する。
		/// </summary>
		private static double CalcWatchTopYpos(double aCenterY, double aHeight)
		{
			// Subtracts half the height to go from the centre to the top, then subtracts the
			// status bar, navigation bar and 31-unit category bar, because AbsoluteLayout
			// coordinates start below them. Example: centre 316 and height 420 give 316 − 210 − 31
			// = 75, minus the two bar heights. With height 0 the result is the watch centre line,
			// 285 minus the two bar heights.
			return (aCenterY - aHeight / 2.0) - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT - CATEGORY_BAR_HEIGHT;
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GuideCategoryPageQXMJ3(ShowType aShowType) : base(aShowType)
		{
			StatusBarBackgroundVisible = true;
		}

		/// <summary>
		/// 表示するカテゴリ一覧
		/// </summary>
		protected override List<CateId> Categories()
		{
			// Returns the shared static list itself, not a copy. Index 0 is world time, the index
			// that LayoutLabels passes to SwitchCategorySelector.
			return mCategories;
		}

		/// <summary>
		/// Listed in the same order as mCategories, so the same index gives world time or stopwatch
		/// in both.
		/// </summary>
		protected override WatchView.WatchMode[] WatchModes()
		{
			return mWatchModes;
		}

		protected override double DetailViewHeight()
		{
			return DETAIL_VIEW_HEIGHT;
		}

		protected override double CategoryBarHeight()
		{
			return CATEGORY_BAR_HEIGHT;
		}

		/// <summary>
		/// Two columns in one row give two cells, one for each of the two categories in
		/// mCategories.
		/// </summary>
		protected override int CategoryBarColumn()
		{
			return CATEGORY_BAR_COLUMN;
		}

		protected override int CategoryBarRow()
		{
			return CATEGORY_BAR_ROW;
		}

		protected override double CategoryItemHeight()
		{
			return CATEGORY_ITEM_HEIGHT;
		}

		protected override double CategoryFontSize()
		{
			return CATEGORY_FONT_SIZE;
		}

		/// <summary>
		/// レイアウト
		/// </summary>
		protected override void InitializeView()
		{
			// ガイドに表示するデータ設定

			mGuideContent = new Dictionary<CateId, GuideCategoryPage.GuideContent>
			{
				{
					CateId.WorldTime,
					new GuideCategoryPage.GuideContent
					{
						CategoryName = AppResources.guide_world_time,
						ImageSourceName = "qx_mj3_guide_line_cate_wt",
						ImagePosX = 0.5,
						ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT), // 実際は絶対値
						ImageWidth = LINE_IMAGE_WIDTH,
						ImageHeight = LINE_IMAGE_HEIGHT,
						LayoutFlags = AbsoluteLayoutFlags.XProportional
					}
				},
				{
					CateId.StopWatch,
					new GuideCategoryPage.GuideContent
					{
						CategoryName = AppResources.guide_stopwatch,
						ImageSourceName = "qx_mj3_guide_line_cate_sw",
						ImagePosX = 0.5,
						ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT), // 実際は絶対値
						ImageWidth = LINE_IMAGE_WIDTH,
						ImageHeight = LINE_IMAGE_HEIGHT,
						LayoutFlags = AbsoluteLayoutFlags.XProportional
					}
				}
			};

			// 時計画像

			mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ3, WatchView.WatchMode.GuideCategory);
			// The top is computed with LINE_IMAGE_HEIGHT, which equals WATCH_HEIGHT (both 420),
			// and both widths are 270. The watch and the line images in mGuideContent therefore
			// share one rectangle, so the lines sit on the watch. X 0.5 is a proportion that
			// centres the view horizontally, while Y, width and height stay absolute.
			AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT), WATCH_WIDTH, WATCH_HEIGHT));
			// Only X is proportional. Without this flag, 0.5 would be read as an absolute half
			// unit from the left edge.
			AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);

			// 説明ラベル系

			mDetailLabels = new Dictionary<LabelId, View>();
		}

		/// <summary>
		/// ガイド用説明ラベルを設定
		/// </summary>
		protected override void SetLabels()
		{
			// World time first, then stopwatch. Each call adds to its own layout from
			// mDetailLayouts and to mDetailLabels, which InitializeView must already have created.
			SetGuideLabels_WorldTime();
			SetGuideLabels_StopWatch();
		}

		/// <summary>
		/// ガイド用説明ラベルをレイアウト
		/// </summary>
		protected override void LayoutLabels()
		{
			// Both layout methods look up views in mDetailLabels, so they must run before the
			// dictionary is cleared below. Each also makes its category's background panel
			// visible.
			LayoutGuideLabels_WorldTime();
			LayoutGuideLabels_StopWatch();

			// ワールドタイムを表示
			SwitchCategorySelector(0);

			// レイアウトに関する諸要素を削除
			mDetailLabels = null;
		}

		/// <summary>
		/// ガイド用説明ラベルを設定 - ワールドタイム
		/// </summary>
		private void SetGuideLabels_WorldTime()
		{
			// This titled balloon gets a tap area that opens the connection guide. The other
			// titled balloons use TitleAndLinkNone and get no tap area.
			GuideBalloonView lView1 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNext) {
				Title				= AppResources.guide_hold_2_5s,
				TitleAutomationId	= "ATLabel_WorldTimeView1Title",
				Detail				= AppResources.guide_connection,
				DetailAutomationId	= "ATLabel_WorldTimeView1Detail",
			};
			// Children are added in this order so each tap area follows its balloon and is drawn
			// above it in the layout.
			mDetailLayouts[CateId.WorldTime].Children.Add(lView1);

			// View外部領域タップ可能領域
			var view1TapArea = new DordarioCompoundControl {
				AutomationId	= "ATControl_Detail1"
			};
			// Uses the same handler as the stopwatch connect area, so both open the same
			// connection guide page.
			view1TapArea.Clicked += View1TapArea_Clicked;
			mDetailLayouts[CateId.WorldTime].Children.Add(view1TapArea);

			GuideBalloonView lView2 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
				Title				= AppResources.guide_short_press,
				TitleAutomationId	= "ATLabel_WorldTimeView2Title",
				Detail				= AppResources.guide_mode,
				DetailAutomationId	= "ATLabel_WorldTimeView2Detail",
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(lView2);

			GuideBalloonView lView3 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
				Title				= AppResources.guide_hold_3s,
				TitleAutomationId	= "ATLabel_WorldTimeView3Title",
				Detail				= GarrezoAppPage.ReplaceLineCode(AppResources.guide_home_time_world_time_swapping_vertical),
				DetailAutomationId	= "ATLabel_WorldTimeView3Detail",
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(lView3);

			// Has no title. Its tap area, view4TapArea, opens GuideTimeReceptionPageQXMJ3 through
			// View4TapArea_Clicked.
			GuideBalloonView lView4 = new GuideBalloonView(GuideBalloonView.WinType.NoTitleAndLinkNext) {
				Detail				= AppResources.guide_time_adjustment,
				DetailAutomationId	= "ATLabel_WorldTimeView4Detail",
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(lView4);

			// View外部領域タップ可能領域
			var view4TapArea = new DordarioCompoundControl {
				AutomationId = "ATControl_Detail2"
			};
			view4TapArea.Clicked += View4TapArea_Clicked;
			mDetailLayouts[CateId.WorldTime].Children.Add(view4TapArea);

			// "ワールドタイム"ラベル
			var label1 = new DordarioLabel {
				Text				= AppResources.guide_world_time,
				AutomationId		= "ATLabel_WorldTimeLabel1",
				Style				= GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(label1);

			// "曜日"ラベル
			var label2 = new DordarioLabel {
				Text				= AppResources.guide_day,
				AutomationId		= "ATLabel_WorldTimeLabel2",
				Style				= GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(label2);

			// "24時間針"ラベル
			var label3 = new DordarioLabel {
				Text				= AppResources.guide_24_hour_hand,
				AutomationId		= "ATLabel_WorldTimeLabel3",
				Style				= GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.White
			};
			// Aligned to End instead of Center. Layout later gives this label explicit bounds from
			// AdjustLabelWidthAndLeftMargin instead of AutoSize.
			mDetailLayouts[CateId.WorldTime].Children.Add(label3);

			// Registers every view created above under its key. LayoutGuideLabels_WorldTime casts
			// them back by key, so storing the wrong view type under a key makes that cast throw
			// InvalidCastException.
			mDetailLabels.Add(LabelId.WorldTime_BlnConnect, lView1);
			mDetailLabels.Add(LabelId.WorldTime_BlnConnectTapArea, view1TapArea);
			mDetailLabels.Add(LabelId.WorldTime_BlnMode, lView2);
			mDetailLabels.Add(LabelId.WorldTime_BlnSwapHTWT, lView3);
			mDetailLabels.Add(LabelId.WorldTime_BlnReceive, lView4);
			mDetailLabels.Add(LabelId.WorldTime_BlnReceiveTapArea, view4TapArea);
			mDetailLabels.Add(LabelId.WorldTime_LblWorldTime, label1);
			mDetailLabels.Add(LabelId.WorldTime_LblWeek, label2);
			mDetailLabels.Add(LabelId.WorldTime_LblHand24hour, label3);
		}

		/// <summary>
		/// ガイド用説明ラベルを設定 - ストップウォッチ
		/// </summary>
		private void SetGuideLabels_StopWatch()
		{
			// Same connect and mode balloons as world time, with their own automation IDs and tap
			// area ATControl_Detail3.
			GuideBalloonView lView1 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNext) {
				Title				= AppResources.guide_hold_2_5s,
				TitleAutomationId	= "ATLabel_StopWatchView1Title",
				Detail				= AppResources.guide_connection,
				DetailAutomationId	= "ATLabel_StopWatchView1Detail",
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(lView1);

			// View外部領域タップ可能領域
			var view1TapArea = new DordarioCompoundControl {
				AutomationId	= "ATControl_Detail3"
			};
			// Shares View1TapArea_Clicked with the world time connect area.
			view1TapArea.Clicked += View1TapArea_Clicked;
			mDetailLayouts[CateId.StopWatch].Children.Add(view1TapArea);

			GuideBalloonView lView2 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone){
				Title				= AppResources.guide_short_press,
				TitleAutomationId	= "ATLabel_StopWatchView2Title",
				Detail				= AppResources.guide_mode,
				DetailAutomationId	= "ATLabel_StopWatchView2Detail",
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(lView2);

			// "5時計回"ラベル
			var label1 = new DordarioLabel
			{
				Text = AppResources.guide_stopwatch_seconds,
				AutomationId = "ATLabel_StopWatchLabel1",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White
			};
			// None of the five stopwatch labels gets a tap area; only the connect balloon is
			// clickable in this category.
			mDetailLayouts[CateId.StopWatch].Children.Add(label1);

			// "9"ラベル
			var label2 = new DordarioLabel
			{
				Text = AppResources.guide_start_stop,
				AutomationId = "ATLabel_StopWatchLabel2",
				Style = GuideStyle.GuideLabelStyle(),
				TextColor = Color.White,
				HorizontalTextAlignment = TextAlignment.Center
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(label2);

			// "10"ラベル
			var label3 = new DordarioLabel
			{
				Text = AppResources.guide_reset,
				AutomationId = "ATLabel_StopWatchLabel3",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(label3);

			// "モード"ラベル
			var label4 = new DordarioLabel
			{
				Text = GarrezoAppPage.ReplaceLineCode(AppResources.guide_stopwatch_mode),
				AutomationId = "ATLabel_StopWatchLabel4",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White
			};
			// Two of these labels run their text through ReplaceLineCode, unlike the other three.
			mDetailLayouts[CateId.StopWatch].Children.Add(label4);

			// "3時針/2分針"
			var label5 = new DordarioLabel
			{
				Text = GarrezoAppPage.ReplaceLineCode(AppResources.guide_stopwatch_hours_minutes),
				AutomationId = "ATLabel_StopWatchLabel5",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(label5);

			// LayoutGuideLabels_StopWatch reads all eight entries back. It casts the two balloon
			// entries to GuideBalloonView and the five label entries to DordarioLabel, and uses
			// the tap area uncast as a View.
			mDetailLabels.Add(LabelId.StopWatch_BlnConnect, lView1);
			mDetailLabels.Add(LabelId.StopWatch_BlnConnectTapArea, view1TapArea);
			mDetailLabels.Add(LabelId.StopWatch_BlnMode, lView2);
			mDetailLabels.Add(LabelId.StopWatch_LblHandSec, label1);
			mDetailLabels.Add(LabelId.StopWatch_LblStartStop, label2);
			mDetailLabels.Add(LabelId.StopWatch_LblReset, label3);
			mDetailLabels.Add(LabelId.StopWatch_LblMode, label4);
			mDetailLabels.Add(LabelId.StopWatch_LblHandHourMin, label5);
		}

		/// <summary>
		/// ガイド用説明ラベルをレイアウト - ワールドタイム
		/// </summary>
		private void LayoutGuideLabels_WorldTime()
		{
			// Height 0 makes this the watch centre line rather than its top: 316 − 31 minus the
			// status and navigation bar heights. Every position below is measured from it.
			double lWatchTopPosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

			/*
				ボール&線部分を配置
			*/
			Point lPos;
			// The mode balloon is placed first because the connect balloon is stacked using its
			// measured height.
			GuideBalloonView lOpeNoteView1 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnMode);
			double lWidth1 = lOpeNoteView1.GetWidth();
			double lHeight1 = lOpeNoteView1.GetHeight();
			// The helper takes the centre line, offsets 105 and 130 and the balloon's measured
			// size, and its point is used as the rectangle's top-left. The size stays AutoSize so
			// the balloon sizes itself.
			lPos = ToScreenPositonBottomLeft (lWatchTopPosY, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, lWidth1, lHeight1);
			// Flags None makes all four bound values absolute.
			AbsoluteLayout.SetLayoutFlags (lOpeNoteView1, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lOpeNoteView1, new Rectangle (lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			/*
				一列目に表示するガイダンス文
			*/
			GuideBalloonView lOpeNoteView0 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnConnect);
			double lWidth0 = lOpeNoteView0.GetWidth();
			double lHeight0 = lOpeNoteView0.GetHeight();
			// Example: a mode balloon 40 high gives lTop = 130 + 40 + 8 = 178, so the connect
			// balloon sits 8 units beyond it.
			double lTop = LABEL_OFFSET_BOTTOM + lHeight1 + LABEL_SPACING; // 一つ上のガイダンス文に間隔分を足して計算
			lPos = ToScreenPositonBottomLeft (lWatchTopPosY, LABEL_OFFSET_LEFT, lTop, lWidth0, lHeight0);
			AbsoluteLayout.SetLayoutFlags (lOpeNoteView0, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lOpeNoteView0, new Rectangle (lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// タップ可能な領域
			var lConnectArea = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnConnectTapArea);
			AbsoluteLayout.SetLayoutFlags(lConnectArea, AbsoluteLayoutFlags.None);
			// Reuses lPos and the measured size of the connect balloon, so the tap area covers it
			// exactly. This must stay before lPos is reassigned below.
			AbsoluteLayout.SetLayoutBounds(lConnectArea, new Rectangle(lPos.X, lPos.Y, lWidth0, lHeight0));

			/*
				二列目に表示するガイダンス文
			*/
			GuideBalloonView lOpeNoteView2 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnSwapHTWT);
			double lWidth2 = lOpeNoteView2.GetWidth();
			double lHeight2 = lOpeNoteView2.GetHeight();
			// Top-right placement uses the right and top offsets, the same 105 and 130 values as
			// the left and bottom offsets.
			lPos = ToScreenPositonTopRight (lWatchTopPosY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, lWidth2, lHeight2);
			AbsoluteLayout.SetLayoutFlags (lOpeNoteView2, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lOpeNoteView2, new Rectangle (lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			/*
				三列目に表示するガイダンス文
			*/
			GuideBalloonView lOpeNoteView4 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnReceive);
			double lWidth4 = lOpeNoteView4.GetWidth();
			double lHeight4 = lOpeNoteView4.GetHeight();
			// The point and size computed here are reused by the receive tap area below, which
			// covers this balloon.
			lPos = ToScreenPositonBottomRight (lWatchTopPosY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_BOTTOM, lWidth4, lHeight4);
			AbsoluteLayout.SetLayoutFlags (lOpeNoteView4, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lOpeNoteView4, new Rectangle (lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// タップ可能な領域
			var lReceiveArea = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnReceiveTapArea);
			AbsoluteLayout.SetLayoutFlags(lReceiveArea, AbsoluteLayoutFlags.None);
			// Explicit width and height, not AutoSize, because the tap control has no content of
			// its own to size from.
			AbsoluteLayout.SetLayoutBounds(lReceiveArea, new Rectangle(lPos.X, lPos.Y, lWidth4, lHeight4));

			/*
				ラベル部分を配置
			*/
			var lVLabel1 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWorldTime);
			double lLblWidth1 = GetWidth(lVLabel1) + 1.0F;	// 横幅までギリギリで固定すると、端末依存で折り返すのを防ぐ
			// GetHeight2 measures the label at the widened width through the platform helper
			// resolved by DependencyService, so the height matches the wrap at that width.
			double lLblHeight1 = mUtil.GetHeight2(lVLabel1, lLblWidth1);
			// Offset 188 is a fixed value for this label, not one of the shared offset constants.
			lPos = ToScreenPositonBottomCenter(lWatchTopPosY, 188, lLblWidth1, lLblHeight1);
			AbsoluteLayout.SetLayoutFlags(lVLabel1, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lVLabel1, new Rectangle(lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			var lVLabel2 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWeek);
			double lLblWidth2 = GetWidth(lVLabel2) + 1.0F;
			double lLblHeight2 = mUtil.GetHeight2(lVLabel2, lLblWidth2);
			// Offsets 136 and 36 are likewise fixed for this label.
			lPos = ToScreenPositonTopLeft(lWatchTopPosY, 136, 36, lLblWidth2, lLblHeight2);
			AbsoluteLayout.SetLayoutFlags(lVLabel2, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lVLabel2, new Rectangle(lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// ラベル左側配置
			var lVLabel4 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblHand24hour);
			double lWidth5 = GetWidth(lVLabel4) + 1.0F;
			double lHeight5 = mUtil.GetHeight2(lVLabel4, lWidth5);
			// Passes a negative offset of −126. The rectangle returned by
			// AdjustLabelWidthAndLeftMargin is then used as the bounds as it is, so this label
			// gets an explicit width and left margin instead of AutoSize.
			lPos = ToScreenPositonLeft(lWatchTopPosY, 86, -126, lWidth5, lHeight5);
			Rectangle tmpRect = AdjustLabelWidthAndLeftMargin(lPos.X, lPos.Y, lWidth5, lHeight5);
			AbsoluteLayout.SetLayoutFlags(lVLabel4, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lVLabel4, tmpRect);

			// 背景を表示
			var lOpeDetailPanelQXA700X = mDetailBackground.GetValueOrDefault(CateId.WorldTime);
			// The panel comes from the base class's mDetailBackground. GetValueOrDefault returns
			// null for a missing key, and setting IsVisible on null would throw here.
			lOpeDetailPanelQXA700X.IsVisible = true;
		}

		/// <summary>
		/// ガイド用説明ラベルをレイアウト - ストップウォッチ
		/// </summary>
		private void LayoutGuideLabels_StopWatch()
		{
			// Same centre line as world time, so both categories measure from one origin.
			double lWatchTopPosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

			/*
				ボール&線部分を配置
			*/
			Point lPos;
			// As in world time, the mode balloon is placed first so the connect balloon can be
			// stacked on its height.
			GuideBalloonView lOpeNoteView1 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnMode);
			double lWidth1 = lOpeNoteView1.GetWidth();
			double lHeight1 = lOpeNoteView1.GetHeight();
			lPos = ToScreenPositonBottomLeft (lWatchTopPosY, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, lWidth1, lHeight1);
			AbsoluteLayout.SetLayoutFlags (lOpeNoteView1, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lOpeNoteView1, new Rectangle (lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			/*
				一列目に表示するガイダンス文
			*/
			GuideBalloonView lOpeNoteView0 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnConnect);
			double lWidth0 = lOpeNoteView0.GetWidth();
			double lHeight0 = lOpeNoteView0.GetHeight();
			// The same stacking formula as world time: 130 plus the mode balloon height plus 8.
			double lTop = LABEL_OFFSET_BOTTOM + lHeight1 + LABEL_SPACING; // 一つ上のガイダンス文に間隔分を足して計算
			lPos = ToScreenPositonBottomLeft (lWatchTopPosY, LABEL_OFFSET_LEFT, lTop, lWidth0, lHeight0);
			AbsoluteLayout.SetLayoutFlags (lOpeNoteView0, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lOpeNoteView0, new Rectangle (lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// タップ可能な領域
			var lConnectArea = mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnConnectTapArea);
			AbsoluteLayout.SetLayoutFlags(lConnectArea, AbsoluteLayoutFlags.None);
			// The tap area takes the connect balloon's point and size, so it must come before lPos
			// changes.
			AbsoluteLayout.SetLayoutBounds(lConnectArea, new Rectangle(lPos.X, lPos.Y, lWidth0, lHeight0));

			/*
				2-1 "5時計回"ラベル
			*/
			var lVLabel1 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandSec);
			// Unlike the world time labels, widths here are used as measured, without the extra
			// 1.0.
			double lLblWidth1 = GetWidth(lVLabel1);
			double lLblHeight1 = mUtil.GetHeight2(lVLabel1, lLblWidth1);
			// The mode balloon and these three labels take one corner each (bottom-left, top-left,
			// top-right and bottom-right), all at offsets 105 and 130.
			lPos = ToScreenPositonTopLeft (lWatchTopPosY, LABEL_OFFSET_LEFT, LABEL_OFFSET_TOP, lLblWidth1, lLblHeight1);
			AbsoluteLayout.SetLayoutFlags (lVLabel1, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lVLabel1, new Rectangle (lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			/*
				2-2 "9"ラベル
			*/
			var lVLabel2 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblStartStop);
			double lLblWidth2 = GetWidth(lVLabel2);
			double lLblHeight2 = mUtil.GetHeight2(lVLabel2, lLblWidth2);
			lPos = ToScreenPositonTopRight (lWatchTopPosY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, lLblWidth2, lLblHeight2);
			AbsoluteLayout.SetLayoutFlags (lVLabel2, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lVLabel2, new Rectangle(lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			/*
				3-10 "10"ラベル
			*/
			var lVLabel3 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblReset);
			double lLblWidth3 = GetWidth(lVLabel3);
			double lLblHeight3 =  mUtil.GetHeight2(lVLabel3, lLblWidth3);
			lPos = ToScreenPositonBottomRight (lWatchTopPosY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_BOTTOM, lLblWidth3, lLblHeight3);
			AbsoluteLayout.SetLayoutFlags (lVLabel3, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lVLabel3, new Rectangle(lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			/*
				4 "モード"ラベル
			*/
			var lVLabel4 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblMode);
			double lLblWidth4 = GetWidth(lVLabel4);
			double lLblHeight4 = mUtil.GetHeight2(lVLabel4, lLblWidth4);
			// Offsets 70 and 130 + 74 = 204, against 105 and 130 for the reset label at the same
			// corner helper.
			lPos = ToScreenPositonBottomRight (lWatchTopPosY, 70, LABEL_OFFSET_BOTTOM + 74, lLblWidth4, lLblHeight4);
			AbsoluteLayout.SetLayoutFlags (lVLabel4, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lVLabel4, new Rectangle(lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			/*
				5 "3時針/2分針"ラベル
			*/
			var lVLabel5 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandHourMin);
			double lLblWidth5 = GetWidth(lVLabel5);
			double lLblHeight5 = mUtil.GetHeight2(lVLabel5, lLblWidth5);
			// Bottom offset 130 + 33 = 163, placed with the same centred helper as the world time
			// label at 188.
			lPos = ToScreenPositonBottomCenter (lWatchTopPosY, LABEL_OFFSET_BOTTOM + 33, lLblWidth5, lLblHeight5);
			AbsoluteLayout.SetLayoutFlags (lVLabel5, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds (lVLabel5, new Rectangle(lPos.X, lPos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			
			// 背景を表示

			var lOpeDetailPanel = mDetailBackground.GetValueOrDefault(CateId.StopWatch);
			// Shows the stopwatch background as well. LayoutLabels then calls
			// SwitchCategorySelector(0) to choose world time as the first category shown.
			lOpeDetailPanel.IsVisible = true;
		}



		/// <summary>
		/// View1 外部タップ可能領域タップ時
		/// </summary>
		private void View1TapArea_Clicked (object aSender, EventArgs aArg)
		{
			// Casts the sender back to the tap control and passes it to the base OnTapAction
			// together with a new connection guide page. A new page is built on every click, from
			// either category.
			OnTapAction ((DordarioCompoundControl)aSender, new GuideBLEConnectionPageQXMJ3());
		}

		/// <summary>
		/// View4 外部タップ可能領域タップ時
		/// </summary>
		private void View4TapArea_Clicked (object aSender, EventArgs aArg)
		{
			// Only the world time receive tap area is wired to this handler. It passes a new
			// GuideTimeReceptionPageQXMJ3 on each click.
			OnTapAction ((DordarioCompoundControl)aSender, new GuideTimeReceptionPageQXMJ3());
		}
	}
}
