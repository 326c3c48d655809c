/*
 * Builds the QXMJ5 guide page with two categories, world time and stopwatch, on top of the shared
 * GuideCategoryPage base. Each category gets a line image drawn over a watch view, plus balloons,
 * white labels and transparent tap areas that sit in that category's detail layout. InitializeView
 * must run first because it creates mDetailLabels. SetLabels then creates every view, adds it to
 * its layout and records it under a LabelId. LayoutLabels measures each view and places it
 * relative to the watch center, shows the backgrounds, selects the first category and then drops
 * the lookup table.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    internal sealed class GuideCategoryPageQXMJ5 : GuideCategoryPage
    {
        /// <summary>
        /// Resolved through the Xamarin.Forms DependencyService, so the platform implementation
        /// supplies GetHeight2, the label height measured at a given width that the layout methods
        /// use.
        /// </summary>
        private readonly IDependencyUtils mUtil = DependencyService.Get<IDependencyUtils>();

        #region 定数
        /// <summary>
        /// Also subtracted in CalcWatchTopYpos, so changing the bar height moves the watch, the
        /// images and every label placed relative to it.
        /// </summary>
        private const double CATEGORY_BAR_HEIGHT = 31;
        /// <summary>
        /// Two columns in one row give one cell to each of the two entries in mCategories.
        /// </summary>
        private const int    CATEGORY_BAR_COLUMN = 2;
        private const int    CATEGORY_BAR_ROW    = 1;
        private const double CATEGORY_ITEM_HEIGHT = 30;
        private const double CATEGORY_FONT_SIZE = 11;

        /// <summary>
        /// Given in screen coordinates that include the status, navigation and category bars;
        /// CalcWatchTopYpos subtracts those bars to get a y inside the page content.
        /// </summary>
        private const double WATCH_CENTER_ABSOLUTE_Y = 316;
        /// <summary>
        /// The watch view and both category line images share this width and height, so the line
        /// art lines up with the watch drawn beneath it.
        /// </summary>
        private const double WATCH_WIDTH  = 270;
        private const double WATCH_HEIGHT = 420;
        private const double DETAIL_VIEW_HEIGHT = 480;

        private const double LINE_IMAGE_WIDTH  = 270;	//[px]
        private const double LINE_IMAGE_HEIGHT = 420;	//[px]

        /// <summary>
        /// Used by the balloons and by the stopwatch second-hand, start/stop and reset labels; the
        /// other labels pass their own literal offsets to the position helpers.
        /// </summary>
        private const double LABEL_OFFSET_LEFT   = 105;	//[px] 基準点とラベル開始位置の間隔
        private const double LABEL_OFFSET_RIGHT  = 105;	//[px]
        private const double LABEL_OFFSET_TOP    = 130; //[px]
        private const double LABEL_OFFSET_BOTTOM = 130; //[px]
        /// <summary>
        /// Only the gap between the Mode balloon and the Connect balloon stacked above it uses
        /// this.
        /// </summary>
        private const double LABEL_SPACING       = 8;	//[px] 縦に並べる時のラベル間・ボタンラベル間のスペース
        private const double LINE_LABEL_SPACING  = 3;	//[px] 1ラベルを改行する時の行間
        #endregion

        #region ラベルID
        /// <summary>
        /// Keys for mDetailLabels. Each TapArea entry holds the transparent control laid over a
        /// balloon, not the balloon itself.
        /// </summary>
        private enum LabelId
        {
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
        }
        /// <summary>
        /// Created in InitializeView, filled by SetLabels, read by LayoutLabels and set to null at
        /// the end of LayoutLabels, so any later SetLabels or LayoutLabels call throws a
        /// NullReferenceException.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;
        #endregion

        #region カテゴリー設定
        /// <summary>
        /// Parallel to mWatchModes: index 0 is WorldTime and index 1 is StopWatch, so reordering
        /// one array without the other pairs a category with the wrong watch mode.
        /// </summary>
        private static readonly List<GuideCategoryPage.CateId> mCategories = new List<GuideCategoryPage.CateId>()
        {
            CateId.WorldTime, CateId.StopWatch
        };

        private static readonly WatchView.WatchMode[] mWatchModes = new WatchView.WatchMode[]
        {
            WatchView.WatchMode.GuideCate_WorldTime, WatchView.WatchMode.GuideCate_StopWatch
        };
        #endregion

        /// <summary>
        /// Subtracts half the height from the center y, then the status, navigation and category
        /// bar heights. For the watch (316, 420) this gives 316 - 210 - 31 = 75 minus the two bar
        /// heights. Passing a height of 0 returns the center line itself.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT - CATEGORY_BAR_HEIGHT;
        }

        /// <summary>
        /// Only turns on the status bar background; the base constructor receives the show type
        /// unchanged.
        /// </summary>
        public GuideCategoryPageQXMJ5(GuideCategoryPage.ShowType aShowType) : base(aShowType)
        {
            StatusBarBackgroundVisible = true;
        }

        #region View初期化
        /// <summary>
        /// These overrides let the base page build the category bar and detail area from this
        /// model's constants and arrays.
        /// </summary>
        protected override List<GuideCategoryPage.CateId> Categories() { return mCategories; }
        protected override WatchView.WatchMode[] WatchModes() { return mWatchModes; }
        protected override double DetailViewHeight() { return DETAIL_VIEW_HEIGHT; }
        protected override double CategoryBarHeight() { return CATEGORY_BAR_HEIGHT; }
        protected override int CategoryBarColumn() { return CATEGORY_BAR_COLUMN; }
        protected override int CategoryBarRow() { return CATEGORY_BAR_ROW; }
        protected override double CategoryItemHeight() { return CATEGORY_ITEM_HEIGHT; }
        protected override double CategoryFontSize() { return CATEGORY_FONT_SIZE; }

        /// <summary>
        /// Builds the per-category image table and the watch view; mDetailLabels must be created
        /// here before SetLabels adds to it.
        /// </summary>
        protected override void InitializeView()
        {
            #region カテゴリー画像名テーブル初期化
            // Both entries share the same geometry. X is 0.5 under XProportional, so the image is
            // centered horizontally, while Y, width and height stay absolute.
            mGuideContent = new Dictionary<CateId, GuideContent>()
            {
                { CateId.WorldTime, new GuideContent()
                    {
                        CategoryName = EvtaBex.Resx.AppResources.guide_world_time,
                        ImageSourceName = "qx_mj5_guide_line_cate_wt",
                        ImagePosX = 0.5,
                        ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT),
                        ImageWidth  = WATCH_WIDTH,
                        ImageHeight = WATCH_HEIGHT,
                        LayoutFlags = AbsoluteLayoutFlags.XProportional
                    }
                },
                { CateId.StopWatch, new GuideContent()
                    {
                        CategoryName = EvtaBex.Resx.AppResources.guide_stopwatch,
                        ImageSourceName = "qx_mj5_guide_line_cate_sw",
                        ImagePosX = 0.5,
                        ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT),
                        ImageWidth  = WATCH_WIDTH,
                        ImageHeight = WATCH_HEIGHT,
                        LayoutFlags = AbsoluteLayoutFlags.XProportional
                    }
                },
            };
            #endregion

            // The watch starts in the generic GuideCategory mode; the per-category modes come from
            // WatchModes().
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ5, WatchView.WatchMode.GuideCategory);
            // Uses the same bounds as the category images, so the line art exactly covers the
            // watch.
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT), WATCH_WIDTH, WATCH_HEIGHT));
            // Only X is proportional. The 0.5 centers the watch, and the remaining values are
            // device-independent units.
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);

            // Must be an empty, fresh dictionary: the Add calls in SetLabels throw if a key is
            // already present.
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        /// <summary>
        /// Creation and layout are split: every view must exist and be attached before LayoutLabels
        /// measures it.
        /// </summary>
        protected override void SetLabels()
        {
            SetGuideLabels_WorldTime();
            SetGuideLabels_StopWatch();
        }

        /// <summary>
        /// Both categories are laid out up front, even though only one is selected afterwards.
        /// </summary>
        protected override void LayoutLabels()
        {
            LayoutGuideLabels_WorldTime();
            LayoutGuideLabels_StopWatch();
            // Index 0 selects the first entry of mCategories, WorldTime, as the initial category.
            SwitchCategorySelector(0);

            // The views stay attached to mDetailLayouts; only the lookup table is released.
            mDetailLabels = null;
        }
        #endregion

        #region ラベル追加
        /// <summary>
        /// Adds six visible views and two tap controls to the WorldTime detail layout, then
        /// registers all eight under their LabelIds for LayoutGuideLabels_WorldTime.
        /// </summary>
        void SetGuideLabels_WorldTime()
        {
            //接続
            GuideBalloonView blnConnect = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNext);
            blnConnect.Title = EvtaBex.Resx.AppResources.guide_hold_3_5s;
            blnConnect.TitleAutomationId = "ATLabel_WorldTimeView1Title";
            blnConnect.Detail = EvtaBex.Resx.AppResources.guide_connection;
            blnConnect.DetailAutomationId = "ATLabel_WorldTimeView1Detail";
            // Children order sets drawing order in the layout. The tap control added right after a
            // balloon is drawn above it.
            mDetailLayouts[CateId.WorldTime].Children.Add(blnConnect);

            // An empty compound control that LayoutGuideLabels_WorldTime sizes to the balloon's
            // measured width and height, so taps on the balloon reach this control's Clicked.
            DordarioCompoundControl view_Detail1 = new DordarioCompoundControl { AutomationId = "ATControl_Detail1" };
            // Shared with the StopWatch connect tap control and opens the BLE connection guide.
            view_Detail1.Clicked += View1TapArea_Clicked;
            mDetailLayouts[CateId.WorldTime].Children.Add(view_Detail1);

            //モード
            GuideBalloonView blnMode = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone);
            blnMode.Title = EvtaBex.Resx.AppResources.guide_short_press;
            blnMode.TitleAutomationId = "ATLabel_WorldTimeView2Title";
            blnMode.Detail = EvtaBex.Resx.AppResources.guide_mode;
            blnMode.DetailAutomationId = "ATLabel_WorldTimeView2Detail";
            mDetailLayouts[CateId.WorldTime].Children.Add(blnMode);

            //home/worldTime入替
            GuideBalloonView blnSwapHTWT = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone);
            blnSwapHTWT.Title = EvtaBex.Resx.AppResources.guide_hold_3s;
            blnSwapHTWT.TitleAutomationId = "ATLabel_WorldTimeView3Title";
            // ReplaceLineCode runs on the resource text before it is assigned. Its measured size
            // later drives the balloon's placement.
            blnSwapHTWT.Detail = ReplaceLineCode(EvtaBex.Resx.AppResources.guide_home_time_world_time_swapping_vertical);
            blnSwapHTWT.DetailAutomationId = "ATLabel_WorldTimeView3Detail";
            mDetailLayouts[CateId.WorldTime].Children.Add(blnSwapHTWT);

            //時刻受信
            GuideBalloonView blnReceive = new GuideBalloonView(GuideBalloonView.WinType.NoTitleAndLinkAtBottom);
            // The two resource strings are joined with a newline before ReplaceLineCode runs, so
            // one balloon shows both texts.
            blnReceive.Detail = ReplaceLineCode(EvtaBex.Resx.AppResources.guide_time_adjustment + "\n" + EvtaBex.Resx.AppResources.guide_phone_finder);
            blnReceive.DetailAutomationId = "ATLabel_WorldTimeView4Detail";
            mDetailLayouts[CateId.WorldTime].Children.Add(blnReceive);

            // Covers the reception balloon and opens the time reception guide through
            // View4TapArea_Clicked.
            DordarioCompoundControl view_Detail2 = new DordarioCompoundControl { AutomationId = "ATControl_Detail2" };
            view_Detail2.Clicked += View4TapArea_Clicked;
            mDetailLayouts[CateId.WorldTime].Children.Add(view_Detail2);

            //world time
            DordarioLabel lblWorldTime = new DordarioLabel()
            {
                Text = EvtaBex.Resx.AppResources.guide_world_time,
                AutomationId = "ATLabel_WorldTimeLabel1",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblWorldTime);

            //day
            DordarioLabel lblWeek = new DordarioLabel()
            {
                Text = EvtaBex.Resx.AppResources.guide_day,
                AutomationId = "ATLabel_WorldTimeLabel2",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblWeek);

            //24-Hour
            DordarioLabel lblHand24hour = new DordarioLabel()
            {
                Text = EvtaBex.Resx.AppResources.guide_24_hour_hand,
                AutomationId = "ATLabel_WorldTimeLabel3",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            // The 24-hour label is the only one aligned to the end. Its final bounds come from
            // AdjustLabelWidthAndLeftMargin rather than AutoSize.
            mDetailLayouts[CateId.WorldTime].Children.Add(lblHand24hour);

            // Dictionaryに各ラベルを追加
            mDetailLabels.Add(LabelId.WorldTime_BlnConnect, blnConnect);
            // Every key is added with Add, so calling this method twice on the same dictionary
            // throws an ArgumentException on the first duplicate.
            mDetailLabels.Add(LabelId.WorldTime_BlnConnectTapArea, view_Detail1);
            mDetailLabels.Add(LabelId.WorldTime_BlnMode, blnMode);
            mDetailLabels.Add(LabelId.WorldTime_BlnSwapHTWT, blnSwapHTWT);
            mDetailLabels.Add(LabelId.WorldTime_BlnReceive, blnReceive);
            mDetailLabels.Add(LabelId.WorldTime_BlnReceiveTapArea, view_Detail2);
            mDetailLabels.Add(LabelId.WorldTime_LblWorldTime, lblWorldTime);
            mDetailLabels.Add(LabelId.WorldTime_LblWeek, lblWeek);
            mDetailLabels.Add(LabelId.WorldTime_LblHand24hour, lblHand24hour);
        }

        /// <summary>
        /// Mirrors the WorldTime setup for StopWatch: two balloons, one tap control and five
        /// labels, registered as eight LabelId entries.
        /// </summary>
        void SetGuideLabels_StopWatch()
        {
            //Bln接続
            GuideBalloonView blnConnect = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNext);
            blnConnect.Title = EvtaBex.Resx.AppResources.guide_hold_3_5s;
            blnConnect.TitleAutomationId = "ATLabel_StopWatchView1Title";
            blnConnect.Detail = EvtaBex.Resx.AppResources.guide_connection;
            blnConnect.DetailAutomationId = "ATLabel_StopWatchView1Detail";
            mDetailLayouts[CateId.StopWatch].Children.Add(blnConnect);

            // Laid over the StopWatch Connect balloon; it reuses View1TapArea_Clicked, so both
            // categories open the same connection guide.
            DordarioCompoundControl view_Detail3 = new DordarioCompoundControl { AutomationId = "ATControl_Detail3" };
            view_Detail3.Clicked += View1TapArea_Clicked;
            mDetailLayouts[CateId.StopWatch].Children.Add(view_Detail3);

            //Blnモード
            GuideBalloonView blnMode = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone);
            blnMode.Title = EvtaBex.Resx.AppResources.guide_short_press;
            blnMode.TitleAutomationId = "ATLabel_StopWatchView2Title";
            blnMode.Detail = EvtaBex.Resx.AppResources.guide_mode;
            blnMode.DetailAutomationId = "ATLabel_StopWatchView2Detail";
            mDetailLayouts[CateId.StopWatch].Children.Add(blnMode);

            //秒針
            DordarioLabel lblHandSec = new DordarioLabel()
            {
                Text = EvtaBex.Resx.AppResources.guide_stopwatch_seconds,
                AutomationId = "ATLabel_StopWatchLabel1",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblHandSec);

            //スタート/ストップ
            DordarioLabel lblStartStop = new DordarioLabel()
            {
                Text = EvtaBex.Resx.AppResources.guide_start_stop,
                AutomationId = "ATLabel_StopWatchLabel2",
                Style = GuideStyle.GuideLabelStyle(),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblStartStop);

            //リセット
            DordarioLabel lblReset = new DordarioLabel()
            {
                Text = EvtaBex.Resx.AppResources.guide_reset,
                AutomationId = "ATLabel_StopWatchLabel3",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblReset);

            //針（時分）
            DordarioLabel lblHandHourMin = new DordarioLabel()
            {
                Text = ReplaceLineCode(EvtaBex.Resx.AppResources.guide_stopwatch_hours_minutes),
                AutomationId = "ATLabel_StopWatchLabel4",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblHandHourMin);

            //モード
            DordarioLabel lblMode = new DordarioLabel()
            {
                Text = ReplaceLineCode(EvtaBex.Resx.AppResources.guide_stopwatch_mode),
                AutomationId = "ATLabel_StopWatchLabel5",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblMode);

            // Dictionaryに各ラベルを追加
            mDetailLabels.Add(LabelId.StopWatch_BlnConnect, blnConnect);
            // The keys are distinct from the WorldTime ones, so both methods can fill the same
            // dictionary without a clash.
            mDetailLabels.Add(LabelId.StopWatch_BlnConnectTapArea, view_Detail3);
            mDetailLabels.Add(LabelId.StopWatch_BlnMode, blnMode);
            mDetailLabels.Add(LabelId.StopWatch_LblHandSec, lblHandSec);
            mDetailLabels.Add(LabelId.StopWatch_LblStartStop, lblStartStop);
            mDetailLabels.Add(LabelId.StopWatch_LblReset, lblReset);
            mDetailLabels.Add(LabelId.StopWatch_LblHandHourMin, lblHandHourMin);
            mDetailLabels.Add(LabelId.StopWatch_LblMode, lblMode);
        }
        #endregion

        #region ラベル配置
        /// <summary>
        /// Places each WorldTime view relative to the watch center using the base position helpers,
        /// then shows the category background. A missing key or a view of the wrong type throws at
        /// the cast or at the first measurement.
        /// </summary>
        void LayoutGuideLabels_WorldTime()
        {
            const double CENTER_VIEW_HEIGHT = 0;
            // With a height of 0, CalcWatchTopYpos returns the watch center y, not its top. All
            // offsets below are measured from that center.
            double watch_top_ypos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, CENTER_VIEW_HEIGHT);

            //Bln Mode
            {
                // The Mode balloon is placed first because the Connect balloon's offset depends on
                // its measured height.
                GuideBalloonView view = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnMode);
                double w = view.GetWidth();
                double h = view.GetHeight();

                // Only pos comes from the measured w and h. The bounds keep AutoSize, so the
                // balloon sizes itself.
                Point pos = ToScreenPositonBottomLeft(watch_top_ypos, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Bln接続
            {
                GuideBalloonView view = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnConnect);
                double w = view.GetWidth();
                double h = view.GetHeight();

                // Stacks Connect above Mode. For example, if Mode measures 60 high, offsetY is 130
                // + 60 + 8 = 198 from the reference point.
                double prevY = LABEL_OFFSET_BOTTOM + ((GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnMode)).GetHeight();
                double offsetY = prevY + LABEL_SPACING;
                Point pos = ToScreenPositonBottomLeft(watch_top_ypos, LABEL_OFFSET_LEFT, offsetY, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                {
                    View view_Tap = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnConnectTapArea);
                    AbsoluteLayout.SetLayoutFlags(view_Tap, AbsoluteLayoutFlags.None);
                    // Uses the same origin and the measured size as the balloon, so the tap
                    // control covers it exactly rather than auto-sizing.
                    AbsoluteLayout.SetLayoutBounds(view_Tap, new Rectangle(pos.X, pos.Y, w, h));
                }
            }

            //Bln home/worldTime入替
            {
                GuideBalloonView view = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnSwapHTWT);
                double w = view.GetWidth();
                double h = view.GetHeight();

                // Placed top right at the same right and top offsets as the other corner labels,
                // so it sits opposite the left-hand balloons.
                Point pos = ToScreenPositonTopRight(watch_top_ypos, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Bln 時刻受信
            {
                GuideBalloonView view = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnReceive);
                double w = view.GetWidth();
                double h = view.GetHeight();

                // Bottom-right counterpart of the Mode balloon, at the same bottom offset.
                Point pos = ToScreenPositonBottomRight(watch_top_ypos, LABEL_OFFSET_RIGHT, LABEL_OFFSET_BOTTOM, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                {
                    View view_Tap = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnReceiveTapArea);
                    AbsoluteLayout.SetLayoutFlags(view_Tap, AbsoluteLayoutFlags.None);
                    // As with Connect, the tap control gets explicit w and h because an empty
                    // control would not size itself.
                    AbsoluteLayout.SetLayoutBounds(view_Tap, new Rectangle(pos.X, pos.Y, w, h));
                }
            }

            //Lbl world time
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWorldTime);
                double w = GetWidth(view) + 1;  //fontの問題で折り返してしまうので、ちょっと広げておく。
                // The height is measured at the widened width, so it matches the line wrapping the
                // text will actually get.
                double h = mUtil.GetHeight2(view, w);

                // Centered horizontally, 188 below the reference point. This overload takes no
                // horizontal offset.
                Point pos = ToScreenPositonBottomCenter(watch_top_ypos, 188, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Lbl week
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWeek);
                double w = GetWidth(view) + 1;  //centeringの問題で、文字列を短く表示するため、ちょっと長めに幅を取っていおく。
                double h = mUtil.GetHeight2(view, w);

                // Literal offsets 136 and 36 place this label away from the shared corner offsets.
                Point pos = ToScreenPositonTopLeft(watch_top_ypos, 136, 36, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Lbl 24-Hour
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblHand24hour);
                double w = GetWidth(view) + 1;  //centeringの問題で、文字列を短く表示するため、ちょっと長めに幅を取っていおく。
                double h = mUtil.GetHeight2(view, w);

                // A negative vertical offset of -126 is passed here, unlike the positive offsets
                // elsewhere.
                Point pos = ToScreenPositonLeft(watch_top_ypos, 86, -126, w, h);
                // The returned rectangle is used as the bounds without change, replacing the
                // AutoSize width and height the other labels use.
                Rectangle bounds = AdjustLabelWidthAndLeftMargin(pos.X, pos.Y, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, bounds);
            }

            //背景画像の表示
            {
                // Backgrounds come from the base page's mDetailBackground. Both categories have
                // theirs shown here, and which one the user sees presumably depends on the
                // category selection.
                View view = mDetailBackground.GetValueOrDefault(CateId.WorldTime);
                view.IsVisible = true;
            }
        }


        /// <summary>
        /// Same scheme as the WorldTime layout: the reference point is the watch center, Mode is
        /// placed before Connect, and the background is shown last.
        /// </summary>
        void LayoutGuideLabels_StopWatch()
        {
            const double CENTER_VIEW_HEIGHT = 0;
            double watch_top_ypos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, CENTER_VIEW_HEIGHT);

            //Bln Mode
            {
                GuideBalloonView view = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnMode);
                double w = view.GetWidth();
                double h = view.GetHeight();

                // Same corner and offsets as the WorldTime Mode balloon, so the two categories
                // share the left balloon positions.
                Point pos = ToScreenPositonBottomLeft(watch_top_ypos, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Bln接続
            {
                GuideBalloonView view = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnConnect);
                double w = view.GetWidth();
                double h = view.GetHeight();

                // For example, a Mode height of 60 gives 130 + 60 + 8 = 198, the same stacking as
                // WorldTime.
                double prevY = LABEL_OFFSET_BOTTOM + ((GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnMode)).GetHeight();
                double offsetY = prevY + LABEL_SPACING;
                Point pos = ToScreenPositonBottomLeft(watch_top_ypos, LABEL_OFFSET_LEFT, offsetY, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                {
                    View view_Tap = mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnConnectTapArea);
                    AbsoluteLayout.SetLayoutFlags(view_Tap, AbsoluteLayoutFlags.None);
                    // Sized to the Connect balloon's measured w and h so the whole balloon is
                    // tappable.
                    AbsoluteLayout.SetLayoutBounds(view_Tap, new Rectangle(pos.X, pos.Y, w, h));
                }
            }

            //Lbl 秒針
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandSec);
                // Unlike the WorldTime labels, no extra unit is added to the width here.
                double w = GetWidth(view);
                double h = mUtil.GetHeight2(view, w);

                // The second-hand, start/stop and reset labels take three of the four corners
                // around the center, at the shared LABEL_OFFSET values.
                Point pos = ToScreenPositonTopLeft(watch_top_ypos, LABEL_OFFSET_LEFT, LABEL_OFFSET_TOP, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Lbl スタート/ストップ
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblStartStop);
                double w = GetWidth(view);
                double h = mUtil.GetHeight2(view, w);

                Point pos = ToScreenPositonTopRight(watch_top_ypos, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Lbl リセット
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblReset);
                double w = GetWidth(view);
                double h = mUtil.GetHeight2(view, w);

                // The reset label uses the same bottom-right offsets as the WorldTime reception
                // balloon.
                Point pos = ToScreenPositonBottomRight(watch_top_ypos, LABEL_OFFSET_RIGHT, LABEL_OFFSET_BOTTOM, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Lbl 針（時分）
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandHourMin);
                double w = GetWidth(view);
                double h = mUtil.GetHeight2(view, w);

                // Also bottom right, but with literal offsets 70 and 204 it sits further down and
                // closer to the center than the reset label.
                Point pos = ToScreenPositonBottomRight(watch_top_ypos, 70, 204, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //Lbl モード
            {
                DordarioLabel view = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblMode);
                double w = GetWidth(view);
                double h = mUtil.GetHeight2(view, w);

                // Centered below the watch center at 163, above the 188 used by the WorldTime
                // label at the same anchor.
                Point pos = ToScreenPositonBottomCenter(watch_top_ypos, 163, w, h);

                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //背景画像の表示
            {
                View view = mDetailBackground.GetValueOrDefault(CateId.StopWatch);
                // Both backgrounds end up visible, as in the WorldTime layout.
                view.IsVisible = true;
            }
        }
        #endregion

        #region ボタンクリック
        /// <summary>
        /// This handler is shared by the connect tap controls of both categories. The sender is
        /// always one of those DordarioCompoundControl instances.
        /// </summary>
        void View1TapArea_Clicked(object aSender, System.EventArgs aArg)
        {
            // A new GuideBLEConnectionPageQXMJ5 is built on every tap and passed with the tapped
            // control to the base OnTapAction.
            OnTapAction((DordarioCompoundControl)aSender, new GuideBLEConnectionPageQXMJ5());
        }

        /// <summary>
        /// Wired only to the WorldTime reception tap control, so the sender cast to
        /// DordarioCompoundControl holds for the views this class creates.
        /// </summary>
        void View4TapArea_Clicked(object aSender, System.EventArgs aArg)
        {
            // A new GuideTimeReceptionPageQXMJ5 is created on every tap and handed to the base
            // OnTapAction.
            OnTapAction((DordarioCompoundControl)aSender, new GuideTimeReceptionPageQXMJ5());
        }
        #endregion
    }
}
