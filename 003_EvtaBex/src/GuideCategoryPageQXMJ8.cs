/*
 * Builds a guide screen for one watch model with two categories, world time and stopwatch, each
 * showing a line image, balloons, labels and tap areas placed around a shared watch view. The
 * overrides supply the category list, watch modes and bar sizes. InitializeView creates the
 * content descriptors, the watch view and the mDetailLabels dictionary. SetLabels then creates
 * every view, adds it to its category's detail layout and records it under a LabelId. LayoutLabels
 * reads those views back, positions them around the watch centre, selects category 0 and clears
 * the dictionary, so the three steps must run in that order and only once. Taps on the two kinds
 * of tap area open other guide pages through OnTapAction.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    //================================================
    // CATEGORY_BAR : n CategoryCell
    // CONTENT_AREA : WatchView, GuideLineView, GuideBalloonView
    // -----------------------------------------------
    // ※ All sizes are in px. However, it is omitted for readability.
    //================================================
    internal sealed class GuideCategoryPageQXMJ8 : GuideCategoryPage
    {
        // Size of guide items
        private const double CATEGORY_BAR_HEIGHT = 31;
        /// <summary>
        /// The bar is two columns by one row, and 2 × 1 matches the two entries in mCategories.
        /// </summary>
        private const int CATEGORY_BAR_COLUMN = 2;
        private const int CATEGORY_BAR_ROW = 1;
        private const double CATEGORY_ITEM_HEIGHT = 30;
        private const double CATEGORY_FONT_SIZE = 11;
        /// <summary>
        /// Watch and line-image sizes are both passed to CalcWatchTopYpos with the same centre, so
        /// the 250×340 line image and the 270×420 watch share one centre point.
        /// </summary>
        private const double WATCH_WIDTH = 270;
        private const double WATCH_HEIGHT = 420;
        private const double LINE_IMAGE_WIDTH  = 250;
        private const double LINE_IMAGE_HEIGHT = 340;

        // Offset of balloons in use
        // WorldTime
        private const double LABEL_OFFSET_WORLDTIME_LEFT             = 110;
        private const double LABEL_OFFSET_WORLDTIME_RIGHT            = 95;
        private const double LABEL_OFFSET_WORLDTIME_TOP              = 100;
        private const double LABEL_OFFSET_WORLDTIME_BOTTOM_LEFT      = 165;
        private const double LABEL_OFFSET_WORLDTIME_WEEK_BOTTOM      = 165;
        private const double LABEL_OFFSET_WORLDTIME_WEEK_LEFT        = 30;
        private const double LABEL_OFFSET_WORLDTIME_BOTTOM_RIGHT     = 130;

        // Stop watch
        private const double LABEL_OFFSET_STOPWATCH_TOP_R_L = 98;
        private const double LABEL_OFFSET_STOPWATCH_TOP_CENTER = 138;
        private const double LABEL_OFFSET_STOPWATCH_LEFT = 100;
        private const double LABEL_OFFSET_STOPWATCH_RIGHT = 105;
        private const double LABEL_OFFSET_STOPWATCH_BOTTOM_RIGHT = 130;

        /// <summary>
        /// Only used as LABEL_SPACING / 8, which adds 1 px to measured label widths.
        /// </summary>
        private const double LABEL_SPACING = 8;
        private const double LINE_LABEL_SPACING = 3;
        /// <summary>
        /// Vertical gap between balloon1_2 and balloon1_3, which are stacked in
        /// LayoutGuideLabels_WorldTime.
        /// </summary>
        private const double BALOON_SPACING = 10;
        /// <summary>
        /// Fixed Y of both mode-switching balloons and their tap areas inside the detail layout. It
        /// does not depend on the watch position.
        /// </summary>
        private const double CATEGORY_MODESWITCHING_SPACING = 13;

        /// <summary>
        /// Used as Thickness(horizontal, vertical), which gives 15 px left and right and 10 px top
        /// and bottom.
        /// </summary>
        private const double BALOON_PADDING_VERTICAL   = 10;
        private const double BALOON_PADDING_HORIZONTAL = 15;

        /// <summary>
        /// Keys for the views held in mDetailLabels between SetLabels and LayoutLabels. Each
        /// balloon and its overlaid tap area have separate keys because they are positioned
        /// separately.
        /// </summary>
        private enum LabelId
        {
            WorldTime_BlnConfirmHometimeName,
            WorldTime_BlnSwapHTWT,
            WorldTime_BlnAdjustConnectFind,
            WorldTime_BlnAdjustConnectFindTapArea,
            WorldTime_LblWorldTime,
            WorldTime_LblWeek,
            WorldTime_LblHand24hour,
            WorldTime_ModeSwitching,
            WorldTime_ModeSwitchingTapArea,
            StopWatch_LblHandSec,
            StopWatch_LblStartStop,
            StopWatch_LblReset,
            StopWatch_BlnAdjustConnectFind,
            StopWatch_BlnAdjustConnectFindTapArea,
            StopWatch_LblHandHourMin,
            StopWatch_LblMode,
            StopWatch_ModeSwitching,
            StopWatch_ModeSwitchingTapArea,
        }

        /// <summary>
        /// Static and shared by every instance. Its index order must match mWatchModes, and
        /// ViewModeSwitchingTapArea_Clicked turns mCateSelectIndex into a CateId through this list.
        /// </summary>
        private static readonly List<CateId> mCategories = new List<CateId>
        {
            CateId.WorldTime,
            CateId.StopWatch
        };

        /// <summary>
        /// Parallel to mCategories by index: entry 0 is world time and entry 1 is stopwatch.
        /// </summary>
        private static readonly WatchView.WatchMode[] mWatchModes = new WatchView.WatchMode[]
        {
            WatchView.WatchMode.GuideCate_WorldTime,
            WatchView.WatchMode.GuideCate_StopWatch
        };

        /// <summary>
        /// Created in InitializeView, filled by SetLabels, read by LayoutLabels and then set to
        /// null. Any use after LayoutLabels throws NullReferenceException.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;

        /// <summary>
        /// Resolved once per instance. GetHeight2 measures a label's height for a given width, and
        /// the layout methods use it because the labels have no rendered height yet.
        /// </summary>
        private readonly IDependencyUtils mUtil = DependencyService.Get<IDependencyUtils>();

        #region -=-=-=-=-=- Constructor -=-=-=-=-=-
        //================================================
        // constructor
        //================================================
        public GuideCategoryPageQXMJ8(ShowType aShowType)
            : base(aShowType)
        {
            StatusBarBackgroundVisible = true;
        }
        #endregion

        #region -=-=-=-=-=- AbstructMethods override -=-=-=-=-=-
        //================================================
        // Define categories
        //================================================
        protected override List<CateId> Categories()
        {
            // Returns the shared static list itself, so a caller that modifies it changes the
            // categories for every instance.
            return mCategories;
        }


        //================================================
        // Define watchModes
        //================================================
        protected override WatchView.WatchMode[] WatchModes()
        {
            return mWatchModes;
        }

        protected override double DetailViewHeight()
        {
            // Recomputed on each call from the current ContentsArea height. With, say, a 700 px
            // contents area, a 20 px status bar and a 44 px navigation bar, the result is 700 −
            // (20 + 44 + 31) = 605.
            return DETAIL_VIEW_HEIGHT;
        }
        protected override double CategoryBarHeight()
        {
            return CATEGORY_BAR_HEIGHT;
        }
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
        #endregion

        #region -=-=-=-=-=- Envoronment dependent  -=-=-=-=-=-
        //================================================
        // Watch centering absolute Y coordinate
        //================================================


        private static double WATCH_CENTER_ABSOLUTE_Y =>
                              DordarioViewConstants.STATUS_BAR_HEIGHT + CONTENTS_AREA_HEIGHT * 0.59;


        //================================================
        // View height of detail section
        //================================================
        private static double CONTENTS_AREA_HEIGHT =>
                              App.Model.Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT;


        //================================================
        // View height of detail section
        //================================================
        private static double DETAIL_VIEW_HEIGHT =>
                              App.Model.Navigation.ContentsArea.Height
                              - (DordarioViewConstants.STATUS_BAR_HEIGHT
                              + DordarioViewConstants.NAVIGATION_BAR_HEIGHT
                              + CATEGORY_BAR_HEIGHT);


        // Calculate the watch upper Y coordinate
        static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            // Converts an absolute centre Y into the top edge of a view of height aHeight,
            // measured from below the status, navigation and category bars. With the numbers
            // above, CONTENTS_AREA_HEIGHT = 680, so the centre is 20 + 680 × 0.59 = 421.2. The
            // watch top is then 421.2 − 210 − 20 − 44 − 31 = 116.2. Passing 0 as the height
            // returns the centre itself in detail coordinates, here 326.2.
            return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT - CATEGORY_BAR_HEIGHT;
        }
        #endregion
        #region -=-=-=-=-=- Initialize view  -=-=-=-=-=-
        //================================================
        // Define the content of the guide
        // Create a WatchView and attach it separately
        // * The WatchView component has the following roles
        //   - Watch display
        //   - Watch operation
        //   - 3D rotation of watch (rotation at the time of category movement)
        // * The setting position is the center position
        // * Other views are attached to the WatchView inside the WatchView
        //   - Under AbsoluteLayout, more than twice specification will be lost
        //   - Since the watch is rotated, the set position will shift, but the position offset is added as follows:
        //     -> Moving to the opposite of the 3D rotation angle
        //     -> Balloon of items other than the watch body part is fixed
        //================================================
        protected override void InitializeView()
        {
            // define contents
            mGuideContent = new Dictionary<CateId, GuideContent>()
            {
                // world timer
                { CateId.WorldTime,
                    new GuideContent()
                    {
                        CategoryName   = Resx.AppResources.guide_world_time,
                        ImageSourceName = "qx_mj8_guide_line_cate_wt",
                        ImagePosX      = 0.5,
                        ImagePosY      = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth     = LINE_IMAGE_WIDTH,
                        ImageHeight    = LINE_IMAGE_HEIGHT,
                        LayoutFlags    = AbsoluteLayoutFlags.XProportional,
                    }
                },
                
                // StopWatch
                { CateId.StopWatch,
                    new GuideContent()
                    {
                        CategoryName   = Resx.AppResources.guide_stopwatch,
                        ImageSourceName = "qx_mj8_guide_line_cate_sw",
                        ImagePosX      = 0.5,
                        ImagePosY      = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth     = LINE_IMAGE_WIDTH,
                        ImageHeight    = LINE_IMAGE_HEIGHT,
                        LayoutFlags    = AbsoluteLayoutFlags.XProportional,
                    }
                },
            };

            // set watch view
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ8, WatchView.WatchMode.GuideCategory);
            // X = 0.5 is proportional and centres the watch horizontally. Y, width and height are
            // absolute px, and Y puts the watch's centre at WATCH_CENTER_ABSOLUTE_Y.
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT),
                                                                     WATCH_WIDTH, WATCH_HEIGHT));
            // XProportional makes only X proportional; Y, width and height in the rectangle above
            // stay in px.
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);

            // Must exist before SetLabels runs, because both SetGuideLabels_* methods call Add on
            // it.
            mDetailLabels = new Dictionary<LabelId, View>();
        }
        #endregion
        #region -=-=-=-=-=- Define Label -=-=-=-=-=-

        protected override void SetLabels()
        {
            // Both methods use Dictionary.Add with distinct keys. A second SetLabels call would
            // throw on duplicate keys, or on null once LayoutLabels has run.
            SetGuideLabels_WorldTime();
            SetGuideLabels_StopWatch();
        }

        // World timer guide view definition
        private void SetGuideLabels_WorldTime()
        {
            // Title-and-detail balloon with both texts centred. LayoutGuideLabels_WorldTime places
            // it first and stacks balloon1_3 below it.
            var balloon1_2 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = Resx.AppResources.guide_hold_3s,
                TitleAutomationId = "ATLabel_WorldTimeView1Title",
                TitleHorizontalOptions = LayoutOptions.Center,
                Detail = Resx.AppResources.guide_home_time_world_time_swapping_vertical_2,
                DetailAutomationId = "ATLabel_WorldTimeView1Detail",
                DetailHorizontalOptions = LayoutOptions.Center,
            };
            // The indexer requires mDetailLayouts to already hold a layout for CateId.WorldTime,
            // otherwise it throws KeyNotFoundException.
            mDetailLayouts[CateId.WorldTime].Children.Add(balloon1_2);

            var balloon1_3 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = Resx.AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_WorldTimeView2Title",
                TitleHorizontalOptions = LayoutOptions.Center,
                Detail = Resx.AppResources.guide_home_time_name_confirmation,
                DetailAutomationId = "ATLabel_WorldTimeView2Detail",
                DetailHorizontalOptions = LayoutOptions.Center,
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(balloon1_3);

            // Three resource strings are joined with newlines into one right-aligned, three-line
            // detail.
            var balloon1_4 = new GuideBalloonView(GuideBalloonView.WinType.NoTitleAndLinkNext)
            {
                Detail = Resx.AppResources.guide_time_adjustment + "\n"
                         + Resx.AppResources.guide_connection + "\n"
                         + Resx.AppResources.guide_phone_finder,
                DetailAutomationId = "ATLabel_WorldTimeView4Detail",
                DetailHorizontalAlignment = TextAlignment.End
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(balloon1_4);

            // Gets exactly the position and size of balloon1_4 during layout. Because it is added
            // after the balloon, it sits above it in the AbsoluteLayout and receives the taps.
            var ballTapAreaView_Adjust = new DordarioCompoundControl()
            {
                AutomationId = "ATControl_Detail2",
            };
            // Opens the time-reception guide page through ViewAdjustConnectFindTapArea_Clicked.
            ballTapAreaView_Adjust.Clicked += ViewAdjustConnectFindTapArea_Clicked;
            mDetailLayouts[CateId.WorldTime].Children.Add(ballTapAreaView_Adjust);
            
            var lblWorldTime = new DordarioLabel
            {
                AutomationId = "ATLabel_WorldTimeLabel1",
                Text  = Resx.AppResources.guide_world_time,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblWorldTime);

            // Shares its resource text, guide_day, with the last line of the stopwatch lblMode
            // label.
            var lblWeek = new DordarioLabel
            {
                AutomationId = "ATLabel_WorldTimeLabel2",
                Text  = Resx.AppResources.guide_day,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblWeek);

            var lblHand24hour = new DordarioLabel
            {
                AutomationId = "ATLabel_WorldTimeLabel3",
                Text  = Resx.AppResources.guide_24_hour_hand,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(lblHand24hour);
            
            var padding = new Thickness(BALOON_PADDING_HORIZONTAL, BALOON_PADDING_VERTICAL);
            // A padded balloon whose text passes through ReplaceLineCode.
            // LayoutGuideLabels_WorldTime centres it horizontally at a fixed Y.
            var balloonModeSwitching = new GuideBalloonView(GuideBalloonView.WinType.NoTitleAndLinkNextPadding, padding)
            {
                Detail = ReplaceLineCode(Resx.AppResources.guide_mode_switch_2),
                DetailAutomationId = "ATLabel_WorldTimeModeSwitching",
            };
            mDetailLayouts[CateId.WorldTime].Children.Add(balloonModeSwitching);

            // Overlays balloonModeSwitching with the same bounds. Its click opens the
            // mode-switching guide for whichever category is selected.
            var ballTapAreaView_ModeSwitching = new DordarioCompoundControl()
            {
                AutomationId = "ATControl_WorldTimeModeSwitching",
            };
            ballTapAreaView_ModeSwitching.Clicked += ViewModeSwitchingTapArea_Clicked;
            mDetailLayouts[CateId.WorldTime].Children.Add(ballTapAreaView_ModeSwitching);

            // The layout method looks views up by these exact keys and casts them to
            // GuideBalloonView or DordarioLabel. Pairing a key with a view of the other type would
            // throw InvalidCastException there.
            mDetailLabels.Add(LabelId.WorldTime_BlnSwapHTWT, balloon1_2);
            mDetailLabels.Add(LabelId.WorldTime_BlnConfirmHometimeName, balloon1_3);
            mDetailLabels.Add(LabelId.WorldTime_BlnAdjustConnectFind, balloon1_4);
            mDetailLabels.Add(LabelId.WorldTime_BlnAdjustConnectFindTapArea, ballTapAreaView_Adjust);
            mDetailLabels.Add(LabelId.WorldTime_LblWorldTime, lblWorldTime);
            mDetailLabels.Add(LabelId.WorldTime_LblWeek, lblWeek);
            mDetailLabels.Add(LabelId.WorldTime_LblHand24hour, lblHand24hour);
            mDetailLabels.Add(LabelId.WorldTime_ModeSwitching, balloonModeSwitching);
            mDetailLabels.Add(LabelId.WorldTime_ModeSwitchingTapArea, ballTapAreaView_ModeSwitching);
        }

        // The stopwatch guide view definition
        private void SetGuideLabels_StopWatch()
        {
            // Four resource strings are joined by newlines into one centred, four-line label. Its
            // height is later measured with GetHeight2 at its own width.
            var lblHandSec = new DordarioLabel
            {
                AutomationId = "ATLabel_StopWatchLabel1",
                Text  = Resx.AppResources.during_measurements + "\n"
                        + Resx.AppResources.guide_stopwatch_seconds + "\n"
                        + Resx.AppResources.guide_during_reset_state_2 + "\n"
                        + Resx.AppResources.guide_home_time_seconds,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblHandSec);

            var lblStartStop = new DordarioLabel
            {
                AutomationId = "ATLabel_StopWatchLabel2",
                Text  = Resx.AppResources.guide_start_stop,
                Style = GuideStyle.GuideLabelStyle(),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblStartStop);

            var lblReset = new DordarioLabel
            {
                AutomationId = "ATLabel_StopWatchLabel3",
                Text  = Resx.AppResources.guide_reset,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblReset);

            // Same content and alignment as the world-time balloon1_4, with its own automation id.
            var balloon2_4 = new GuideBalloonView(GuideBalloonView.WinType.NoTitleAndLinkNext)
            {
                Detail = Resx.AppResources.guide_time_adjustment + "\n"
                         + Resx.AppResources.guide_connection + "\n"
                         + Resx.AppResources.guide_phone_finder,
                DetailAutomationId = "ATLabel_StopWatchView4Detail",
                DetailHorizontalAlignment = TextAlignment.End
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(balloon2_4);

            // Uses the same click handler as the world-time tap area, so both open the same
            // time-reception guide.
            var ballTapAreaView_Adjust = new DordarioCompoundControl()
            {
                AutomationId = "ATControl_StopWatchDetail2",
            };
            ballTapAreaView_Adjust.Clicked += ViewAdjustConnectFindTapArea_Clicked;
            mDetailLayouts[CateId.StopWatch].Children.Add(ballTapAreaView_Adjust);

            // Text passes through ReplaceLineCode, like the mode-switching balloons.
            var lblHandHourMin = new DordarioLabel
            {
                AutomationId = "ATLabel_StopWatchLabel4",
                Text  = ReplaceLineCode(Resx.AppResources.guide_stopwatch_hours_minutes),
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblHandHourMin);

            // Built like lblHandSec: four lines joined by newlines.
            var lblMode = new DordarioLabel
            {
                AutomationId = "ATLabel_StopWatchLabel5",
                Text  = Resx.AppResources.during_measurements + "\n"
                        + Resx.AppResources.guide_stopwatch_mode + "\n"
                        + Resx.AppResources.guide_during_reset_state_2 + "\n"
                        + Resx.AppResources.guide_day,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(lblMode);
                       
            var padding = new Thickness(BALOON_PADDING_HORIZONTAL, BALOON_PADDING_VERTICAL);
            var balloonModeSwitching = new GuideBalloonView(GuideBalloonView.WinType.NoTitleAndLinkNextPadding, padding)
            {
                Detail = ReplaceLineCode(Resx.AppResources.guide_mode_switch_2),
                DetailAutomationId = "ATLabel_StopWatchModeSwitching",
            };
            mDetailLayouts[CateId.StopWatch].Children.Add(balloonModeSwitching);

            var ballTapAreaView_ModeSwitching = new DordarioCompoundControl()
            {
                AutomationId = "ATControl_StopWatchModeSwitching",
            };
            ballTapAreaView_ModeSwitching.Clicked += ViewModeSwitchingTapArea_Clicked;
            mDetailLayouts[CateId.StopWatch].Children.Add(ballTapAreaView_ModeSwitching);

            // Keys must match those read in LayoutGuideLabels_StopWatch; a missing key yields null
            // and the following cast or size call fails.
            mDetailLabels.Add(LabelId.StopWatch_LblHandSec, lblHandSec);
            mDetailLabels.Add(LabelId.StopWatch_LblStartStop, lblStartStop);
            mDetailLabels.Add(LabelId.StopWatch_LblReset, lblReset);
            mDetailLabels.Add(LabelId.StopWatch_BlnAdjustConnectFind, balloon2_4);
            mDetailLabels.Add(LabelId.StopWatch_BlnAdjustConnectFindTapArea, ballTapAreaView_Adjust);
            mDetailLabels.Add(LabelId.StopWatch_LblHandHourMin, lblHandHourMin);
            mDetailLabels.Add(LabelId.StopWatch_LblMode, lblMode);
            mDetailLabels.Add(LabelId.StopWatch_ModeSwitching, balloonModeSwitching);
            mDetailLabels.Add(LabelId.StopWatch_ModeSwitchingTapArea, ballTapAreaView_ModeSwitching);
        }
        #endregion
        #region -=-=-=-=-=- Layout label -=-=-=-=-=-

        protected override void LayoutLabels()
        {
            // Both categories are laid out before selection, so each detail background is made
            // visible with its views already placed.
            LayoutGuideLabels_WorldTime();
            LayoutGuideLabels_StopWatch();

            // Selects index 0, the world-time category, as the initial view.
            SwitchCategorySelector(0);
            // Drops the lookup table once every view has its bounds. From here on the views are
            // reachable only through the detail layouts.
            mDetailLabels = null;
        }

        // layout the world timer guide view label
        private void LayoutGuideLabels_WorldTime()
        {
            // Watch center Y position setting (The Y-axis is positive from the watch center coordinates)
            // Offset when calculating the balloon as there is no VIEW height yet
            // The percentage of the watch height occupying the guide DETAIL section is taken
            double topY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

            var balloon1_2 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnSwapHTWT);
            // Sizes come from the balloon's own measurement, since layout has not happened yet.
            double width1_2 = balloon1_2.GetWidth();
            double height1_2 = balloon1_2.GetHeight();
            var pos = ToScreenPositonTopRight(topY, LABEL_OFFSET_WORLDTIME_RIGHT,
                                              LABEL_OFFSET_WORLDTIME_TOP, width1_2, height1_2);
            AbsoluteLayout.SetLayoutFlags(balloon1_2, AbsoluteLayoutFlags.None);
            // AutoSize lets the balloon size itself; only its X and Y come from the computed
            // position.
            AbsoluteLayout.SetLayoutBounds(balloon1_2, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var balloon1_3 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnConfirmHometimeName);
            double width1_3 = balloon1_3.GetWidth();
            double height1_3 = balloon1_3.GetHeight();
            // Stacks balloon1_3 under balloon1_2. If height1_2 is 60, top = 100 + 60 + 10 = 170.
            double top = LABEL_OFFSET_WORLDTIME_TOP + height1_2 + BALOON_SPACING;
            pos = ToScreenPositonTopRight(topY, LABEL_OFFSET_WORLDTIME_RIGHT,
                                              top, width1_3, height1_3);
            AbsoluteLayout.SetLayoutFlags(balloon1_3, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloon1_3, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            
            // Always on display
            var balloon1_4 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnAdjustConnectFind);
            double width1_3_4 = balloon1_4.GetWidth();
            double height1_3_4 = balloon1_4.GetHeight();
            // Anchored from the bottom-right using the BOTTOM_RIGHT offset of 130.
            pos = ToScreenPositonBottomRight(topY, LABEL_OFFSET_WORLDTIME_RIGHT,
                                             LABEL_OFFSET_WORLDTIME_BOTTOM_RIGHT, width1_3_4, height1_3_4);
            AbsoluteLayout.SetLayoutFlags(balloon1_4, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloon1_4, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Always on display TAP AREA
            var tap1_4 = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_BlnAdjustConnectFindTapArea);
            AbsoluteLayout.SetLayoutFlags(tap1_4, AbsoluteLayoutFlags.None);
            // Reuses balloon1_4's position and measured size, so the tap area covers the balloon
            // exactly.
            AbsoluteLayout.SetLayoutBounds(tap1_4, new Rectangle(pos.X, pos.Y, width1_3_4, height1_3_4));
            
            // World time
            var lblWorldTime = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWorldTime);
            // Adds 8 / 8 = 1 px to the width, then measures the height at that width.
            double width1_5 = GetWidth(lblWorldTime) + LABEL_SPACING / 8;
            double height1_5 = mUtil.GetHeight2(lblWorldTime, width1_5);
            pos = ToScreenPositonBottomLeft(topY, LABEL_OFFSET_WORLDTIME_LEFT,
                                            LABEL_OFFSET_WORLDTIME_BOTTOM_LEFT, width1_5, height1_5);

            AbsoluteLayout.SetLayoutFlags(lblWorldTime, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblWorldTime, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Week
            var LblWeek = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblWeek);
            double width1_6 = GetWidth(LblWeek) + LABEL_SPACING / 8;
            double height1_6 = mUtil.GetHeight2(LblWeek, width1_6);
            pos = ToScreenPositonBottomLeft(topY, LABEL_OFFSET_WORLDTIME_WEEK_LEFT,
                                            LABEL_OFFSET_WORLDTIME_WEEK_BOTTOM, width1_6, height1_6);
            AbsoluteLayout.SetLayoutFlags(LblWeek, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(LblWeek, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 24-hour hand
            var LblHand24hour = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_LblHand24hour);
            double width1_7 = GetWidth(LblHand24hour) + LABEL_SPACING / 8;
            double height1_7 = mUtil.GetHeight2(LblHand24hour, width1_7);
            pos = ToScreenPositonTopLeft(topY, LABEL_OFFSET_WORLDTIME_LEFT,
                                         LABEL_OFFSET_WORLDTIME_TOP, width1_7, height1_7);
            // Unlike the other labels, this one takes its bounds from the returned rectangle,
            // including its width and height, instead of AutoSize.
            var rect = AdjustLabelWidthAndLeftMargin(pos.X, pos.Y, width1_7, height1_7);
            AbsoluteLayout.SetLayoutFlags(LblHand24hour, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(LblHand24hour, rect);
         

            // Calculate the position where the balloon is always at the bottom center of the container
            // mode switching
            var balloonModeSwitching = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.WorldTime_ModeSwitching);
            double width____ = balloonModeSwitching.GetWidth();
            double height___ = balloonModeSwitching.GetHeight();

            // Centres horizontally in the contents area. For a 360 px width and a 200 px balloon,
            // xx = 180 − 100 = 80.
            double xx = (App.Model.Navigation.ContentsArea.Width / 2) - (width____ / 2);
            double yy = CATEGORY_MODESWITCHING_SPACING;

            AbsoluteLayout.SetLayoutFlags(balloonModeSwitching, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloonModeSwitching, new Rectangle(xx, yy, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Mode switching TAP AREA
            var tapAreaModeSwitching = mDetailLabels.GetValueOrDefault(LabelId.WorldTime_ModeSwitchingTapArea);
            AbsoluteLayout.SetLayoutFlags(tapAreaModeSwitching, AbsoluteLayoutFlags.None);
            // Same origin as the balloon, with its measured size, so the tap area covers the
            // balloon.
            AbsoluteLayout.SetLayoutBounds(tapAreaModeSwitching, new Rectangle(xx, yy, width____, height___));

            // Make guide view display
            var detail = mDetailBackground.GetValueOrDefault(CateId.WorldTime);
            // The key must be present in mDetailBackground, because GetValueOrDefault yields null
            // otherwise and this assignment would throw.
            detail.IsVisible = true;
        }


        // Stopwatch guide view Label layout
        private void LayoutGuideLabels_StopWatch()
        {
            // Watch center Y position setting (The Y-axis is positive from the watch center coordinates)
            // Offset when calculating the balloon as there is no VIEW height yet
            // The percentage of the watch height occupying the guide DETAIL section is taken
            double topY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

            // Declared once and reassigned by each placement call below.
            Point pos;

            var lblHandSec = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandSec);
            double width_1 = GetWidth(lblHandSec);
            double height_1 = mUtil.GetHeight2(lblHandSec, width_1);
            // Takes only a vertical offset because the label is centred horizontally, with its top
            // 138 px from the centre reference.
            pos = ToScreenPositonTopCenter(topY, LABEL_OFFSET_STOPWATCH_TOP_CENTER, width_1, height_1);

            AbsoluteLayout.SetLayoutFlags(lblHandSec, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblHandSec, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var lblStartStop = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblStartStop);
            double width_2 = GetWidth(lblStartStop);
            double height_2 = mUtil.GetHeight2(lblStartStop, width_2);
            // Combines the world-time right offset, 95, with the stopwatch top offset, 98.
            pos = ToScreenPositonTopRight(topY, LABEL_OFFSET_WORLDTIME_RIGHT,
                                          LABEL_OFFSET_STOPWATCH_TOP_R_L, width_2, height_2);

            AbsoluteLayout.SetLayoutFlags(lblStartStop, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblStartStop, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var lblReset = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblReset);
            // The 1 px widening keeps the measured height consistent with the width used.
            double width_3 = GetWidth(lblReset) + 1;
            double height_3 = mUtil.GetHeight2(lblReset, width_3);
            pos = ToScreenPositonBottomRight(topY, LABEL_OFFSET_WORLDTIME_RIGHT,
                                             LABEL_OFFSET_WORLDTIME_BOTTOM_RIGHT, width_3, height_3);
             // Saves the reset label's X before pos is reused, because balloon2_4 is aligned from
             // it.
             var x = pos.X;
            AbsoluteLayout.SetLayoutFlags(lblReset, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblReset, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Always on display
            var balloon2_4 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnAdjustConnectFind);
            double width2_4 = balloon2_4.GetWidth();
            double height2_4 = balloon2_4.GetHeight();
            // Places balloon2_4 5 px below the reset label. If the label is at Y 300 with height
            // 40, y = 345.
            var y = (pos.Y + height_3 + 5);
            // Starts 10 px left of the reset label and lets CheckScreenRightMargin adjust X for
            // the balloon's width. Only X is taken from the result; Y stays y.
            pos = CheckScreenRightMargin(x - 10, y, width2_4);

            AbsoluteLayout.SetLayoutFlags(balloon2_4, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloon2_4, new Rectangle(pos.X, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Always on display TAP AREA
            var tap2_4 = mDetailLabels.GetValueOrDefault(LabelId.StopWatch_BlnAdjustConnectFindTapArea);
            AbsoluteLayout.SetLayoutFlags(tap2_4, AbsoluteLayoutFlags.None);
            // Same X, y and size as balloon2_4, so the tap area overlays it.
            AbsoluteLayout.SetLayoutBounds(tap2_4, new Rectangle(pos.X, y, width2_4, height2_4));
             var lblHandHourMin = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblHandHourMin);
            // Widened by 1 px before measuring, like lblReset.
            double width_4 = GetWidth(lblHandHourMin) + 1;
            double height_4 = mUtil.GetHeight2(lblHandHourMin, width_4);
            pos = ToScreenPositonTopLeft(topY, LABEL_OFFSET_STOPWATCH_LEFT,
                                         LABEL_OFFSET_STOPWATCH_TOP_R_L, width_4, height_4);

            AbsoluteLayout.SetLayoutFlags(lblHandHourMin, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblHandHourMin, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var lblMode = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_LblMode);
            double width_5 = GetWidth(lblMode) + 1;
            double height_5 = mUtil.GetHeight2(lblMode, width_5);
            
            // LABEL_OFFSET_STOPWATCH_BOTTOM_RIGHT, 130, is used here as the bottom distance for a
            // bottom-left placement.
            pos = ToScreenPositonBottomLeft(topY, LABEL_OFFSET_STOPWATCH_LEFT,
                                            LABEL_OFFSET_STOPWATCH_BOTTOM_RIGHT, width_5, height_5);

            AbsoluteLayout.SetLayoutFlags(lblMode, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblMode, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            // mode switching
            var balloonModeSwitching = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.StopWatch_ModeSwitching);
            double width____ = balloonModeSwitching.GetWidth();
            double height___ = balloonModeSwitching.GetHeight();
            // Same horizontal centring and fixed Y as the world-time mode-switching balloon.
            double xx = (App.Model.Navigation.ContentsArea.Width / 2) - (width____ / 2);
            double yy = CATEGORY_MODESWITCHING_SPACING;

            AbsoluteLayout.SetLayoutFlags(balloonModeSwitching, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloonModeSwitching, new Rectangle(xx, yy, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var tapArea = mDetailLabels.GetValueOrDefault(LabelId.StopWatch_ModeSwitchingTapArea);
            AbsoluteLayout.SetLayoutFlags(tapArea, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(tapArea, new Rectangle(xx, yy, width____, height___));

            var detail = mDetailBackground.GetValueOrDefault(CateId.StopWatch);
            // Same requirement as the world-time background: the key must exist in
            // mDetailBackground.
            detail.IsVisible = true;
        }
        #endregion

        /// <summary>
        /// The cast holds because it is subscribed only on DordarioCompoundControl tap areas. A new
        /// target page is created on every tap.
        /// </summary>
        private void ViewAdjustConnectFindTapArea_Clicked(object aSender, System.EventArgs aArg) => OnTapAction((DordarioCompoundControl)aSender, new GuideTimeReceptionPageQXMJ8());
        
        private void ViewModeSwitchingTapArea_Clicked(object aSender, System.EventArgs aArg) {

            // mCateSelectIndex, the selected category index, must be 0 or 1, otherwise the list
            // indexer throws ArgumentOutOfRangeException. The resulting CateId tells the
            // mode-switching guide which category it came from.
            var category = mCategories[mCateSelectIndex];
            OnTapAction((DordarioCompoundControl)aSender, new GuideSettingModeSwitchingPageQXMJ8(category));
        }
    }
}
