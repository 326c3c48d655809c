/*
 * Builds the connection guide page for the QXMJ5 watch: a single Detail category with a guide line
 * image, a watch view placed over it, and a balloon, its tap area and two labels around the watch.
 * InitializeView sets the content, the watch view and an empty label dictionary. SetLabels creates
 * the views, adds them to the Detail layout and records them by LabelId. LayoutLabels then reads
 * that dictionary to place each view and drops it, so the three must run in that order. Every
 * vertical position starts from one fixed watch center Y, shifted into content coordinates by
 * removing the status and navigation bar heights.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using static SyraZo.WatchConstants;
using ResImage = EvtaBex.Resx.ImageResources;
using ResApp = EvtaBex.Resx.AppResources;
using ResScreen = EvtaBex.Resx.ScreenNameResources;
using static EvtaBex.GuideCategoryPage;


namespace EvtaBex
{
    class GuideBLEConnectionPageQXMJ5 : GuideSubPage
    {
        // ===========================================================================
        #region Listed per a.guide_connected.png

        private const double WATCH_CENTER_ABSOLUTE_Y = 316.0;
        /// <summary>
        /// Watch view size; its height is halved to find the watch's top edge from the shared
        /// center Y.
        /// </summary>
        private const double WATCH_WIDTH = 270.0;
        private const double WATCH_HEIGHT = 420.0;
        private const double DETAIL_VIEW_HEIGHT = 462.00000000000006;
        /// <summary>
        /// The line image is centered on the same Y as the watch, so its top sits 10 units lower:
        /// 316 - 200 = 116 against 316 - 210 = 106, before the bar heights are removed.
        /// </summary>
        private const double LINE_IMAGE_WIDTH = 270.0;
        private const double LINE_IMAGE_HEIGHT = 400.0;
        /// <summary>
        /// Offsets from the watch center, passed to the screen-position helpers: left and bottom
        /// place the balloon, right and top place the Connected label.
        /// </summary>
        private const double LABEL_OFFSET_LEFT = 105.0;
        private const double LABEL_OFFSET_RIGHT = 105.0;
        private const double LABEL_OFFSET_TOP = 130.0;
        private const double LABEL_OFFSET_BOTTOM = 165.0;

        #endregion ==================================================================

        /// <summary>
        /// Static and shared by every instance; Categories returns this one-entry list, so only the
        /// Detail layout is used.
        /// </summary>
        private static readonly List<CateId> mCategories = new List<CateId>() { CateId.Detail };

        // LaybelIDs (for this page only)
        private enum LabelId
        {
            BlnDisconnect,
            BlnDisconnectTapArea,
            LblDescription,
            LblConnecting,
        }

        /// <summary>
        /// Filled by SetLabels and read by LayoutLabels, which sets it to null when done.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;

        /************************************************/
        protected override string ScreenNameForAnalytics { get { return ResScreen.guide_connection; } }

        /// <summary>
        /// Turns a center Y and a height into a top Y below the bars, e.g. 316 - 420 / 2 = 106,
        /// minus both bar heights; with a height of 0 it gives the center itself in content
        /// coordinates.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT -
                DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }


        /**************************************/
        protected override List<CateId> Categories() { return mCategories; }
        protected override double DetailViewHeight() { return DETAIL_VIEW_HEIGHT; }

        /**************************************/
        protected override void InitializeView()
        {
            Title = ResApp.guide_connection;
            StatusBarBackgroundVisible = true;

            // Initialize GuideContent
            mGuideContent = new Dictionary<CateId, GuideContent>()
            {
                {   CateId.Detail,  new GuideContent {
                        CategoryName    = "",
                        ImageSourceName = ResImage.qx_mj5_guide_line_detai_connect,
                        ImagePosX       = 0.5,
                        ImagePosY       = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth      = LINE_IMAGE_WIDTH,
                        ImageHeight     = LINE_IMAGE_HEIGHT,
                        LayoutFlags     = AbsoluteLayoutFlags.XProportional,
                    }
                }
            };

            // Set a watch with proper design/size that are positioned above specified detail line
            mWatchView = WatchView.Create(WatchModel.QXMJ5, WatchView.WatchMode.GuideDetail_Connect);
            // Same formula as the line image, so the watch and the line image share a vertical
            // center.
            double watchTopYpos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            // XProportional makes the 0.5 X a proportion that centers the watch horizontally,
            // while Y, width and height stay absolute.
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, watchTopYpos, WATCH_WIDTH, WATCH_HEIGHT));

            // Create the balloons and positioning labels
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        protected override void SetLabels()
        {
            /**********************************/
            /*             Detail             */
            /**********************************/
            // View 1: Balloon @ "Short Press to back/disconnect"
            GuideBalloonView blnDisconnected = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkBack)
            {
                Title = ResApp.guide_short_press,
                TitleAutomationId = GuideAT.DETAIL_VIEW_1_TITLE_LABEL,
                Detail = ResApp.guide_disconnect,
                DetailAutomationId = GuideAT.DETAIL_VIEW_1_DETAIL_LABEL,
            };
            // The balloon is added before its tap area, so the tap area is drawn above it and
            // receives the taps.
            mDetailLayouts[CateId.Detail].Children.Add(blnDisconnected);

            // View 1: Tap area on the balloon
            DordarioCompoundControl blnDetail1TapArea = new DordarioCompoundControl { AutomationId = GuideAT.DETAIL_CONTROL_1 };
            // Taps are routed through View1TapArea_Clicked to the base OnTapAction.
            blnDetail1TapArea.Clicked += View1TapArea_Clicked;
            mDetailLayouts[CateId.Detail].Children.Add(blnDetail1TapArea);

            // View 1: Label @ ": Shows that your device is connected to the G-SHOCK App."
            DordarioLabel lblDetailDesc = new DordarioLabel
            {
                Text = ReplaceLineCode(ResApp.guide_connected_pointing_at_position_c),
                AutomationId = GuideAT.DETAIL_LABEL_1,
                Style = GuideStyle.GuideDescriptionStyle(),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Xamarin.Forms.Color.White,
            };
            mDetailLayouts[CateId.Detail].Children.Add(lblDetailDesc);

            // View 1: Label @ "Connected"
            DordarioLabel lblConnecting = new DordarioLabel
            {
                Text = ResApp.guide_connected,
                AutomationId = GuideAT.DETAIL_LABEL_2,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Xamarin.Forms.Color.White,
            };
            mDetailLayouts[CateId.Detail].Children.Add(lblConnecting);

            // Dictionary.Add throws on a duplicate key, so each SetLabels call needs a fresh
            // dictionary from InitializeView.
            mDetailLabels.Add(LabelId.BlnDisconnect, blnDisconnected);
            mDetailLabels.Add(LabelId.BlnDisconnectTapArea, blnDetail1TapArea);
            mDetailLabels.Add(LabelId.LblDescription, lblDetailDesc);
            mDetailLabels.Add(LabelId.LblConnecting, lblConnecting);
        }

        protected override void LayoutLabels()
        {
            IDependencyUtils dependencyUtils = DependencyService.Get<IDependencyUtils>();

            double watchTopYpos, watchCenterX;
            Point pos;

            /**********************************/
            /*             Detail             */
            /**********************************/
            // Detail label @ blnDisconnect, BL at (+105px, +165px) offset from the Watch CC
            watchTopYpos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0.0);
            GuideBalloonView blnDisconnect = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnect);
            double blnWidth = blnDisconnect.GetWidth(), blnHeight = blnDisconnect.GetHeight();
            // The balloon's own width and height are passed with the offsets; the returned point
            // becomes the top-left of its bounds.
            pos = ToScreenPositonBottomLeft(watchTopYpos, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, blnWidth, blnHeight);
            AbsoluteLayout.SetLayoutFlags(blnDisconnect, AbsoluteLayoutFlags.None);    // use absolute pos/size
            AbsoluteLayout.SetLayoutBounds(blnDisconnect,
                new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Detail label TapArea @ blnDisconnect (see layouting the label as above)
            View blnDisconnectTapArea = mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnectTapArea);
            // The tap area reuses the balloon's point but takes its width and height explicitly
            // instead of AutoSize, so it covers the balloon's measured area.
            AbsoluteLayout.SetLayoutFlags(blnDisconnectTapArea, AbsoluteLayoutFlags.None);    // use absolute pos/size
            AbsoluteLayout.SetLayoutBounds(blnDisconnectTapArea,
                new Rectangle(pos.X, pos.Y, blnWidth, blnHeight));

            // Detail label @ lblDetailDesc. full width, 45px down from the Top.
            DordarioLabel lblDetailDesc = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription);
            // X 0 with proportional width 1.0 spans the whole layout width; Y 45 and the auto
            // height stay absolute.
            AbsoluteLayout.SetLayoutFlags(lblDetailDesc,
                AbsoluteLayoutFlags.WidthProportional);    // use proportional w and absolute x/y/h
            AbsoluteLayout.SetLayoutBounds(lblDetailDesc,
                new Rectangle(0.0, 45.0, 1.0, AbsoluteLayout.AutoSize));

            // Detail label @ lblConnecting at (+105px, +130px) offset from the Watch CC
            DordarioLabel lblConnecting = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblConnecting);
            // The Connected label is measured through the platform service, width first and then
            // height at that width, because the top-right anchor needs its size before placement.
            double measuredWidth = dependencyUtils.GetMeasureText(lblConnecting);
            double measureHeight = dependencyUtils.GetHeight2(lblConnecting, measuredWidth);
            pos = ToScreenPositonTopRight(watchTopYpos, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, measuredWidth, measureHeight);
            AbsoluteLayout.SetLayoutFlags(lblConnecting, AbsoluteLayoutFlags.None);    // use absolute pos/size
            AbsoluteLayout.SetLayoutBounds(lblConnecting,
                new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Once cleared, another LayoutLabels call finds no dictionary unless InitializeView
            // and SetLabels run again first.
            mDetailLabels = null;
        }

        /**************************************/
        private void View1TapArea_Clicked(object aSender, EventArgs aArg)
        {
            // The sender is the tap area control from SetLabels; no extra argument is passed.
            OnTapAction((DordarioCompoundControl)aSender, null);
        }
    }
}
