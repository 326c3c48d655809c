/*
 * Builds a two-chapter guide screen, world time first and stopwatch second, by handing sizes,
 * chapter lists and watch modes to the base guide page and filling in its content and layout
 * hooks. InitializeView fills the guide content map, creates and places the watch view, and
 * creates the label dictionary. SetLabels builds the balloons, tap areas and labels, adds each one
 * to its chapter's detail layout and records it under a LabelId. LayoutLabels reads those entries
 * back, turns offsets from the watch centre into absolute bounds, selects the first chapter and
 * then drops the dictionary. The order matters: SetLabels needs the dictionary from
 * InitializeView, and after LayoutLabels it is null.
 */
using System.Collections.Generic;
using AdobeAnalytics;
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex
{
	// ガイドページ：時刻修正/ワールドタイムの章
	internal sealed class GuideCategoryPageQXMJ6 : GuideCategoryPage
	{
		// 画面仕様
		private const double CATEGORY_BAR_HEIGHT = 31;
		/// <summary>
		/// Two columns by one row gives exactly one cell for each of the two entries in
		/// mCategories.
		/// </summary>
		private const int CATEGORY_BAR_COLUMN = 2;
		private const int CATEGORY_BAR_ROW = 1;
		private const double CATEGORY_ITEM_HEIGHT = 30;
		private const double CATEGORY_FONT_SIZE = 11;
		/// <summary>
		/// Watch centre in full-screen coordinates, before the status, navigation and category bars
		/// are subtracted by CalcWatchTopYpos.
		/// </summary>
		private const double WATCH_CENTER_ABSOLUTE_Y = 316;
		/// <summary>
		/// Turns a full-screen centre into the top edge of a view of height aHeight, measured
		/// inside the content area below the three bars. For example, aHeight 420 gives 316 - 210 =
		/// 106 minus both bar heights minus 31. With aHeight 0 the result is the centre itself in
		/// content coordinates, which both layout methods use.
		/// </summary>
		private static double CalcWatchTopYpos(double aCenterY, double aHeight) {
			return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT - CATEGORY_BAR_HEIGHT;
		}
		private const double WATCH_WIDTH = 270;
		private const double WATCH_HEIGHT = 420;
		private const double DETAIL_VIEW_HEIGHT = 480;
		private const double LINE_IMAGE_WIDTH = 270;
		private const double LINE_IMAGE_HEIGHT = 400;
		/// <summary>
		/// Left and right offsets are equal, and so are top and bottom, so balloons sit
		/// symmetrically around the watch centre.
		/// </summary>
		private const double LABEL_OFFSET_LEFT = 105;
		private const double LABEL_OFFSET_RIGHT = LABEL_OFFSET_LEFT;
		private const double LABEL_OFFSET_TOP = 130;
		private const double LABEL_OFFSET_BOTTOM = LABEL_OFFSET_TOP;
		/// <summary>
		/// Vertical gap left between the mode balloon and the connect balloon stacked above it.
		/// </summary>
		private const double LABEL_SPACING = 8;
		private const double LINE_LABEL_SPACING = 3;

		/// <summary>
		/// Platform service resolved when the page is constructed; the layout methods use its
		/// GetHeight2 to measure a label's height at a given width.
		/// </summary>
		private readonly IDependencyUtils mUtil =
		    DependencyService.Get<IDependencyUtils>();

		// 章ラベル一覧
		private static readonly List<CateId> mCategories = new List<CateId> {
			CateId.WorldTime,
			CateId.StopWatch,
		};
		// 腕時計コントロールのモード
		private static readonly WatchView.WatchMode[] mWatchModes = new WatchView.WatchMode[] {
			WatchView.WatchMode.GuideCate_WorldTime,
			WatchView.WatchMode.GuideCate_StopWatch,
		};
		/// <summary>
		/// Keys under which SetLabels stores each created view so that the layout methods can fetch
		/// it by role.
		/// </summary>
		private enum LabelId {
			WorldTime_BlnConnect,
			WorldTime_BlnConnectTapArea,
			WorldTime_BlnMode,
			WorldTime_BlnSwapHTWT,
			WorldTime_BlnReceive,
			WorldTime_BlnReceiveTapArea,
			WorldTime_LblWorldTime,
			WorldTime_LblWeek,
			WorldTime_LblHand24hour,
			StopWatch_BlnConnect,
			StopWatch_BlnConnectTapArea,
			StopWatch_BlnMode,
			StopWatch_LblHandSec,
			StopWatch_LblStartStop,
			StopWatch_LblReset,
			StopWatch_LblHandHourMin,
			StopWatch_LblMode,
		};

		// コンストラクタ
		public GuideCategoryPageQXMJ6(GuideCategoryPage.ShowType aShowType)
			: base(aShowType)
		{
			StatusBarBackgroundVisible = true;
		}

		// 章ラベル一覧
		protected override List<CateId> Categories()
		{
			// Returns the shared static list itself. Index i pairs with mWatchModes[i], and index
			// 0 (WorldTime) is the chapter selected by LayoutLabels.
			return mCategories;
		}

		// 腕時計コントロールのモード
		protected override WatchView.WatchMode[] WatchModes()
		{
			return mWatchModes;
		}

		// 詳細画面の高さ
		protected override double DetailViewHeight()
		{
			return DETAIL_VIEW_HEIGHT;
		}

		// 章ラベルの高さ
		protected override double CategoryBarHeight()
		{
			return CATEGORY_BAR_HEIGHT;
		}

		// 章ラベルの列数
		protected override int CategoryBarColumn()
		{
			return CATEGORY_BAR_COLUMN;
		}

		// 章ラベルの行数
		protected override int CategoryBarRow()
		{
			return CATEGORY_BAR_ROW;
		}

		// 章ラベルのビューの高さ
		protected override double CategoryItemHeight()
		{
			return CATEGORY_ITEM_HEIGHT;
		}

		// 章ラベルのフォントサイズ
		protected override double CategoryFontSize()
		{
			return CATEGORY_FONT_SIZE;
		}

		// ビューの初期化
		protected override void InitializeView()
		{
			// Both line images are centred horizontally (proportional X 0.5), and their Y comes
			// from the same watch centre as the watch view. The image is 400 high against the
			// watch's 420, so its top sits 210 - 200 = 10 below the watch's top.
			mGuideContent = new Dictionary<CateId, GuideContent>
			{
				{
					CateId.WorldTime, new GuideContent {
						CategoryName = AppResources.guide_world_time,
						ImageSourceName = "qx_mj6_guide_line_cate_wt",
						ImagePosX = 0.5,
						ImagePosY = CalcWatchTopYpos(
						    WATCH_CENTER_ABSOLUTE_Y,
						    LINE_IMAGE_HEIGHT),
						ImageWidth = LINE_IMAGE_WIDTH,
						ImageHeight = LINE_IMAGE_HEIGHT,
						LayoutFlags = AbsoluteLayoutFlags.XProportional,
					}
				},
				{
					CateId.StopWatch, new GuideContent {
						CategoryName = AppResources.guide_stopwatch,
						ImageSourceName = "qx_mj6_guide_line_cate_sw",
						ImagePosX = 0.5,
						ImagePosY = CalcWatchTopYpos(
						    WATCH_CENTER_ABSOLUTE_Y,
						    LINE_IMAGE_HEIGHT),
						ImageWidth = LINE_IMAGE_WIDTH,
						ImageHeight = LINE_IMAGE_HEIGHT,
						LayoutFlags = AbsoluteLayoutFlags.XProportional,
					}
				},
			};

			// 腕時計コントロールの生成
			mWatchView = WatchView.Create(
			    WatchConstants.WatchModel.QXMJ6,
			    WatchView.WatchMode.GuideCategory);

			// レイアウト設定
			AbsoluteLayout.SetLayoutBounds(
			    mWatchView,
			    new Rectangle(
			        0.5,
			        CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT),
			        WATCH_WIDTH,
			        WATCH_HEIGHT));
			// XProportional makes only the X of 0.5 a fraction of the layout width, which centres
			// the watch. Y, width and height stay absolute units.
			AbsoluteLayout.SetLayoutFlags(
			    mWatchView,
			    AbsoluteLayoutFlags.XProportional);
			
			// Created here because SetLabels adds to it. LayoutLabels later sets it to null.
			mDetailLabels = new Dictionary<LabelId, Xamarin.Forms.View>();
		}
		/// <summary>
		/// Holds the views only from SetLabels until the end of LayoutLabels. During that time it
		/// is the only link between creating a view and placing it.
		/// </summary>
		private Dictionary<LabelId, Xamarin.Forms.View> mDetailLabels;

		// 各詳細ビューのラベル設定
		protected override void SetLabels()
		{
			// ワールドタイム
			SetGuideLabels_WorldTime();

			// ストップウォッチ
			SetGuideLabels_StopWatch();
		}
		
		#region Xamarin.Formsラベルコントロールの設定
		// ワールドタイムガイドのラベル設定
		private void SetGuideLabels_WorldTime()
		{
			// 説明文（アプリとつなぐ）
			GuideBalloonView welabel_bln_connection =
			    new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNext) {
				Title = AppResources.guide_hold_3_5s,
				TitleAutomationId = "ATLabel_WorldTimeView1Title",
				Detail = AppResources.guide_connection,
				DetailAutomationId = "ATLabel_WorldTimeView1Detail",
			};
			// Each view goes into the WorldTime chapter's detail layout. Its bounds stay unset
			// until LayoutGuideLabels_WorldTime runs.
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_bln_connection);

			// コントロールエリア（アプリとつなぐ）
			var welabel_area1 = new DordarioCompoundControl() {
				AutomationId = "ATControl_Detail1"
			};
			// The tap area is added after its balloon, so it comes later in Children and is drawn
			// above it. The layout step gives it the balloon's exact rectangle, so taps on the
			// balloon land on this control.
			welabel_area1.Clicked += View1TapArea_Clicked;
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_area1);

			// 説明文（モード）
			GuideBalloonView welabel_bln_mode =
			    new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
				Title = AppResources.guide_short_press,
				TitleAutomationId = "ATLabel_WorldTimeView2Title",
				Detail = AppResources.guide_mode,
				DetailAutomationId = "ATLabel_WorldTimeView2Detail",
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_bln_mode);

			// 説明文（24時針⇔ワールドタイム長針入れ替え）
			GuideBalloonView welabel_bln_swap_htwt = new GuideBalloonView(
			    GuideBalloonView.WinType.TitleAndLinkNone) {
				Title = AppResources.guide_hold_3s,
				TitleAutomationId = "ATLabel_WorldTimeView3Title",
				Detail = ReplaceLineCode(AppResources.guide_home_time_world_time_swapping_vertical),
				DetailAutomationId = "ATLabel_WorldTimeView3Detail",
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_bln_swap_htwt);

			// 説明文（時刻修正情報受信/スマホ探す）
			GuideBalloonView welabel_bln_reception_finder =
			    new GuideBalloonView(GuideBalloonView.WinType.NoTitleAndLinkAtBottom) {
				Detail = ReplaceLineCode(AppResources.guide_time_adjustment + "\n" + AppResources.guide_phone_finder),
				DetailAutomationId = "ATLabel_WorldTimeView4Detail",
			};
			// The detail text joins two resource strings with a newline before ReplaceLineCode, so
			// both topics share one balloon.
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_bln_reception_finder);

			// コントロールエリア（時刻修正情報受信・スマホ探す）
			var welabel_area4 = new DordarioCompoundControl() {
				AutomationId = "ATControl_Detail2"
			};
			// Tapping this area opens the reception page through View4TapArea_Clicked. The mode
			// and swap balloons get no tap area.
			welabel_area4.Clicked += View4TapArea_Clicked;
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_area4);

			// ラベル（WorldTime）
			var welabel_world_time = new DordarioLabel {
				Text = AppResources.guide_world_time,
				AutomationId = "ATLabel_WorldTimeLabel1",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_world_time);

			// ラベル（曜日）
			var welabel_week = new DordarioLabel {
				Text = AppResources.guide_day,
				AutomationId = "ATLabel_WorldTimeLabel2",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
			};
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_week);

			// ラベル（24時針）
			var welabel_24hour = new DordarioLabel {
				Text = AppResources.guide_24_hour_hand,
				AutomationId = "ATLabel_WorldTimeLabel3",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Color.White,
			};
			// This label is aligned End, while the other two WorldTime labels are centred.
			mDetailLayouts[CateId.WorldTime].Children.Add(welabel_24hour);

			// Dictionary.Add throws ArgumentException on a key that is already present, so these
			// labels can be registered only once for each dictionary.
			mDetailLabels.Add(LabelId.WorldTime_BlnConnect, welabel_bln_connection);
			mDetailLabels.Add(LabelId.WorldTime_BlnConnectTapArea, welabel_area1);
			mDetailLabels.Add(LabelId.WorldTime_BlnMode, welabel_bln_mode);
			mDetailLabels.Add(LabelId.WorldTime_BlnSwapHTWT, welabel_bln_swap_htwt);
			mDetailLabels.Add(LabelId.WorldTime_BlnReceive, welabel_bln_reception_finder);
			mDetailLabels.Add(LabelId.WorldTime_BlnReceiveTapArea, welabel_area4);
			mDetailLabels.Add(LabelId.WorldTime_LblWorldTime, welabel_world_time);
			mDetailLabels.Add(LabelId.WorldTime_LblWeek, welabel_week);
			mDetailLabels.Add(LabelId.WorldTime_LblHand24hour, welabel_24hour);
		}

		// ストップウォッチガイドのラベル設定
		private void SetGuideLabels_StopWatch()
		{
			// 説明文（アプリとつなぐ）
			GuideBalloonView swlabel_bln_connection =
			    new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNext) {
				Title = AppResources.guide_hold_3_5s,
				TitleAutomationId = "ATLabel_StopWatchView1Title",
				Detail = AppResources.guide_connection,
				DetailAutomationId = "ATLabel_StopWatchView1Detail",
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_bln_connection);

			// コントロールエリア（アプリとつなぐ）
			var swlabel_area1 = new DordarioCompoundControl() {
				AutomationId = "ATControl_Detail3"
			};
			// Uses the same handler as the WorldTime connect area, so both chapters open the same
			// connection page.
			swlabel_area1.Clicked += View1TapArea_Clicked;
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_area1);

			// 説明文（モード）
			GuideBalloonView swlabel_bln_mode =
			    new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
				Title = AppResources.guide_short_press,
				TitleAutomationId = "ATLabel_StopWatchView2Title",
				Detail = AppResources.guide_mode,
				DetailAutomationId = "ATLabel_StopWatchView2Detail",
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_bln_mode);

			// ラベル（秒針）
			var swlabel_hand_sec = new DordarioLabel {
				Text = AppResources.guide_stopwatch_seconds,
				AutomationId = "ATLabel_StopWatchLabel1",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_hand_sec);

			// ラベル（スタート/ストップ）
			var swlabel_startstop = new DordarioLabel {
				Text = AppResources.guide_start_stop,
				AutomationId = "ATLabel_StopWatchLabel2",
				Style = GuideStyle.GuideLabelStyle(),
				TextColor = Color.White,
				HorizontalTextAlignment = TextAlignment.Center,
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_startstop);

			// ラベル（ラップ/リセット）
			var swlabel_reset = new DordarioLabel {
				Text = AppResources.guide_reset,
				AutomationId = "ATLabel_StopWatchLabel3",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_reset);

			// ラベル（時針・分針）
			var swlabel_hand_hour_min = new DordarioLabel {
				Text = ReplaceLineCode(AppResources.guide_stopwatch_hours_minutes),
				AutomationId = "ATLabel_StopWatchLabel4",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_hand_hour_min);

			// ラベル（モード）
			var swlabel_mode = new DordarioLabel {
				Text = ReplaceLineCode(AppResources.guide_stopwatch_mode),
				AutomationId = "ATLabel_StopWatchLabel5",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
			};
			mDetailLayouts[CateId.StopWatch].Children.Add(swlabel_mode);

			// Registers the stopwatch views under their own keys, which are distinct from the
			// WorldTime keys, so both methods can fill the one dictionary.
			mDetailLabels.Add(LabelId.StopWatch_BlnConnect, swlabel_bln_connection);
			mDetailLabels.Add(LabelId.StopWatch_BlnConnectTapArea, swlabel_area1);
			mDetailLabels.Add(LabelId.StopWatch_BlnMode, swlabel_bln_mode);
			mDetailLabels.Add(LabelId.StopWatch_LblHandSec, swlabel_hand_sec);
			mDetailLabels.Add(LabelId.StopWatch_LblStartStop, swlabel_startstop);
			mDetailLabels.Add(LabelId.StopWatch_LblReset, swlabel_reset);
			mDetailLabels.Add(LabelId.StopWatch_LblHandHourMin, swlabel_hand_hour_min);
			mDetailLabels.Add(LabelId.StopWatch_LblMode, swlabel_mode);
		}
		#endregion

		// 各詳細ビューのラベル配置
		protected override void LayoutLabels()
		{
			// ワールドタイムガイドのラベル配置
			LayoutGuideLabels_WorldTime();

			// ストップウォッチガイドのラベル配置
			LayoutGuideLabels_StopWatch();

			// 初期表示は腕時計画像（ワールドタイム）
			SwitchCategorySelector(0);
			
			// Runs after both chapters are placed and the first chapter is selected. Any later
			// read of mDetailLabels, such as a second LayoutLabels call, throws
			// NullReferenceException.
			mDetailLabels = null;
		}
		
		#region 座標計算の手順
		// 座標には下記３つの座標系が存在するため注意が必要
		// １）Xamarin.Forms.AbsoluteLayout上の絶対座標（Xamarin.FormsのAbsoluteLayoutFlagsでWidthProportionalのレイアウトする場合の座標値が当てはまる）
		// ２）Android/iOS（仮想）画面上の絶対座標（左上が(0, 0)の座標系）
		// ３）PCで作成する、DR.xd画像上の絶対座標（左上が(0, 0)の座標系。２）の値を1.4倍にして、ステータスバー等の値(90pt)を２）の値に加算した値が当てはまる）

		// ワールドタイムガイドのラベル配置データを取得する
		//  腕時計の中心座標から計算する
		//  計算方法は下記コメントで１)〜12）にて記載
		private void LayoutGuideLabels_WorldTime()
		{
			// １）腕時計（中心座標）のv3.0画面上のY座標を求める
			double watchCenterY =
			    CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

			// ２）「モード」の左下の、v3.0画面での座標を求めたいので、腕時計図座標系（３）を求める
			//  上記計算結果の(水色\線ボタン上)座標 － LABEL_OFFSET_LEFTをx
			//  上記計算結果の(水色\線ボタン上)座標 － LABEL_OFFSET_BOTTOMをy
			Point pt;
			// GetValueOrDefault returns null for a missing key, and the next line would then
			// throw. SetLabels must therefore have stored this entry.
			var wemode = (GuideBalloonView) mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnMode);
			// The size is measured before placement because the position helper needs it to turn a
			// corner anchor into the top-left point used below.
			double wemode_w = wemode.GetWidth(), wemode_h = wemode.GetHeight();
			pt = ToScreenPositonBottomLeft(watchCenterY, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, wemode_w, wemode_h);
			
			// ４）２）の座標をAbsoluteLayout座標に置き換える
			//  ２）の値からCASIOv3.0画面の絶対座標に変換する
			//  v3.0の絶対座標をpx or dp（今は画像のpx数と同じ値としている）に変換し、絶対サイズ座標となるAbsoluteLayoutを生成する
			AbsoluteLayout.SetLayoutFlags(wemode, AbsoluteLayoutFlags.None);
			// Flags None makes X and Y absolute units, replacing any proportional flags. AutoSize
			// lets the balloon size itself.
			AbsoluteLayout.SetLayoutBounds(wemode, new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			
			// ５）「アプリとつなぐ」の左下の、v3.0画面での座標を求めたいので、４）と同様
			var weblnconnection = (GuideBalloonView) mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnConnect);
			double weblnconnection_w = weblnconnection.GetWidth(), weblnconnection_h = weblnconnection.GetHeight();
			// Stacks the connect balloon above the mode balloon with an 8-unit gap. For example, a
			// mode height of 50 gives a bottom offset of 130 + 50 + 8 = 188.
			double bottomY_conn = LABEL_OFFSET_BOTTOM + wemode_h + LABEL_SPACING;
			pt = ToScreenPositonBottomLeft(watchCenterY, LABEL_OFFSET_LEFT, bottomY_conn, weblnconnection_w, weblnconnection_h);

			// ６）５）の座標に「アプリとつなぐ」のエリアコントロールを配置する
			AbsoluteLayout.SetLayoutFlags(weblnconnection, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(weblnconnection, new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			var weblnconnectiontap = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnConnectTapArea);
			AbsoluteLayout.SetLayoutFlags(weblnconnectiontap, AbsoluteLayoutFlags.None);
			// The tap area gets the balloon's measured width and height explicitly rather than
			// AutoSize, so it covers the same rectangle as the balloon placed at the same point.
			AbsoluteLayout.SetLayoutBounds(weblnconnectiontap, new Rectangle(pt.X, pt.Y, weblnconnection_w, weblnconnection_h));
			
			// ７）
			var weblnSwapHT2WT = (GuideBalloonView) mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnSwapHTWT);
			double weblnSwapHT2WT_w = weblnSwapHT2WT.GetWidth(), weblnSwapHT2WT_h = weblnSwapHT2WT.GetHeight();
			// Mirrors the mode balloon using the right and top offsets, so this balloon sits on
			// the opposite side of the watch centre.
			pt = ToScreenPositonTopRight(watchCenterY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, weblnSwapHT2WT_w, weblnSwapHT2WT_h);
			AbsoluteLayout.SetLayoutFlags(weblnSwapHT2WT, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(weblnSwapHT2WT, new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			
			// ８）
			var weblnreception = (GuideBalloonView) mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnReceive);
			double weblnreception_w = weblnreception.GetWidth(), weblnreception_h = weblnreception.GetHeight();
			// The point is kept for the tap area below, which must line up with this balloon.
			pt = ToScreenPositonBottomRight(watchCenterY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_BOTTOM, weblnreception_w, weblnreception_h);
			AbsoluteLayout.SetLayoutFlags(weblnreception, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(weblnreception, new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// ９）８）の座標に「時刻修正情報受信」と「スマホ探す」のエリアコントロールを配置する
			var weblnreceptiontap = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnReceiveTapArea);
			AbsoluteLayout.SetLayoutFlags(weblnreceptiontap, AbsoluteLayoutFlags.None);
			// Same pairing as the connect area: same X and Y, with explicit measured size.
			AbsoluteLayout.SetLayoutBounds(weblnreceptiontap, new Rectangle(pt.X, pt.Y, weblnreception_w, weblnreception_h));
			
			// 10）ワールドタイム
			var lblWorldTime = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWorldTime);
			// One unit is added to the measured width before the height is measured at that width.
			// The measured size only feeds the position helper, because the bounds themselves use
			// AutoSize.
			double lblWorldTime_w = GetWidth(lblWorldTime) + 1, lblWorldTime_h = mUtil.GetHeight2(lblWorldTime, lblWorldTime_w);
			// Only a vertical offset of 188 is passed, because the helper's centre anchoring fixes
			// the horizontal position.
			pt = ToScreenPositonBottomCenter(watchCenterY, 188, lblWorldTime_w, lblWorldTime_h);
			AbsoluteLayout.SetLayoutFlags(lblWorldTime, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lblWorldTime, new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// 11）曜日
			var lblWeek = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWeek);
			double lblWeek_w = GetWidth(lblWeek) + 1, lblWeek_h = mUtil.GetHeight2(lblWeek, lblWeek_w);
			// Fixed offsets 136 and 36 are used here instead of the shared LABEL_OFFSET constants.
			pt = ToScreenPositonTopLeft(watchCenterY, 136, 36, lblWeek_w, lblWeek_h);
			AbsoluteLayout.SetLayoutFlags(lblWeek, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lblWeek, new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			
			// 12）24時針
			var lblHandHour = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblHand24hour);
			double lblHandHour_w = GetWidth(lblHandHour) + 1, lblHandHour_h = mUtil.GetHeight2(lblHandHour, lblHandHour_w);
			// The second offset evaluates to -(140 - 14) = -126, a negative value.
			pt = ToScreenPositonLeft(watchCenterY, 86, -(140 - 14), lblHandHour_w, lblHandHour_h);
			// The returned rectangle is used as the full bounds, including width and height,
			// instead of AutoSize as the other labels use.
			Rectangle rectLblHandHour = AdjustLabelWidthAndLeftMargin(pt.X, pt.Y, lblHandHour_w, lblHandHour_h);
			AbsoluteLayout.SetLayoutFlags(lblHandHour, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lblHandHour, rectLblHandHour);

			// 背景の詳細説明ビューを表示
			var wedetail = mDetailBackground.GetValueOrDefault(CateId.WorldTime);
			// The chapter's background detail view is shown only after all of its views have
			// bounds.
			wedetail.IsVisible = true;
		}

		// ストップウォッチガイドのラベル配置データを取得する
		//  腕時計の中心座標から計算する
		//  計算方法は下記コメントで１)〜11）にて記載
		private void LayoutGuideLabels_StopWatch()
		{
			// １）
			double watchCenterY =
			    CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

			// ２）
			Point pt;
			// Same scheme as WorldTime: the mode balloon is placed first because the connect
			// balloon's offset depends on its height.
			var welmode = (GuideBalloonView) mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnMode);
			double welmode_w = welmode.GetWidth(), welmode_h = welmode.GetHeight();
			pt = ToScreenPositonBottomLeft(watchCenterY, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, welmode_w, welmode_h);

			// ３）
			AbsoluteLayout.SetLayoutFlags(welmode,
			    AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(welmode,
			    new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// ４）
			var welweb = (GuideBalloonView) mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnConnect);
			double welweb_w = welweb.GetWidth(), welweb_h = welweb.GetHeight();
			// Bottom offset is 130 + mode height + 8, so a mode height of 50 again gives 188.
			pt = ToScreenPositonBottomLeft(
			    watchCenterY, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM + welmode_h + LABEL_SPACING,
			    welweb_w, welweb_h);

			// ５）
			AbsoluteLayout.SetLayoutFlags(welweb,
			    AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(welweb,
			    new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// ６）
			var welctrl = mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnConnectTapArea);

			AbsoluteLayout.SetLayoutFlags(welctrl,
			    AbsoluteLayoutFlags.None);
			// Uses the same point as the connect balloon and its measured size, so the tap area
			// overlays it exactly.
			AbsoluteLayout.SetLayoutBounds(welctrl,
			    new Rectangle(pt.X, pt.Y, welweb_w, welweb_h));

			// ７）
			var welstsec = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandSec);
			// Here the measured width is used as is, without the +1 that the WorldTime labels add.
			double welstsec_w = GetWidth(welstsec), welstsec_h = mUtil.GetHeight2(welstsec, welstsec_w);
			// Placed with the same left and top offsets as the shared constants, so it sits
			// above-left of the centre, opposite the start/stop label.
			pt = ToScreenPositonTopLeft(watchCenterY, LABEL_OFFSET_LEFT, LABEL_OFFSET_TOP, welstsec_w, welstsec_h);
			AbsoluteLayout.SetLayoutFlags(welstsec,
			    AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(welstsec,
			    new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// ８）
			var welss = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblStartStop);
			double welss_w = GetWidth(welss), welss_h = mUtil.GetHeight2(welss, welss_w);
			pt = ToScreenPositonTopRight(watchCenterY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, welss_w, welss_h);
			AbsoluteLayout.SetLayoutFlags(welss,
			    AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(welss,
			    new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// ９）
			var welreset = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblReset);
			double welreset_w = GetWidth(welreset), welreset_h = mUtil.GetHeight2(welreset, welreset_w);
			// Bottom-right, mirroring the mode balloon's bottom-left position across the watch
			// centre.
			pt = ToScreenPositonBottomRight(watchCenterY, LABEL_OFFSET_RIGHT, LABEL_OFFSET_BOTTOM, welreset_w, welreset_h);
			AbsoluteLayout.SetLayoutFlags(welreset,
			    AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(welreset,
			    new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// 10）
			var welwatch = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandHourMin);
			double welwatch_w = GetWidth(welwatch), welwatch_h = mUtil.GetHeight2(welwatch, welwatch_w);
			// Fixed offsets 70 and 204 replace the shared constants, placing this label farther
			// below the centre than the reset label.
			pt = ToScreenPositonBottomRight(watchCenterY, 70, 204, welwatch_w, welwatch_h);
			AbsoluteLayout.SetLayoutFlags(welwatch,
			    AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(welwatch,
			    new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// 11）
			var welmode2 = (DordarioLabel) mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblMode);
			double welmode2_w = GetWidth(welmode2), welmode2_h = mUtil.GetHeight2(welmode2, welmode2_w);
			// A centre-anchored vertical offset of 163, compared with 188 for the WorldTime
			// chapter's label.
			pt = ToScreenPositonBottomCenter(watchCenterY, 163, welmode2_w, welmode2_h);
			AbsoluteLayout.SetLayoutFlags(welmode2,
			    AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(welmode2,
			    new Rectangle(pt.X, pt.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// 背景の詳細説明ビューを表示
			var ssdetail = mDetailBackground.GetValueOrDefault(CateId.StopWatch);
			// Shown last so the stopwatch chapter appears only once it is laid out. LayoutLabels
			// then selects chapter 0.
			ssdetail.IsVisible = true;
		}

		// 詳細説明ビューをタップした
		private void View1TapArea_Clicked(object aSender, System.EventArgs aArg)
		{
			// 「アプリとつなぐ」解説ページへ
			OnTapAction((DordarioCompoundControl) aSender, new GuideBLEConnectionPageQXMJ6());
		}

		// 詳細説明ビューをタップした
		private void View4TapArea_Clicked(object aSender, System.EventArgs aArg)
		{
			// 「時刻修正情報受信・スマホ探す」解説ページへ
			OnTapAction((DordarioCompoundControl) aSender, new GuideTimeReceptionPageQXMJ6());
		}
		#endregion
	}
}
