/*
 * Builds a guide page for the QXMJ6 that explains the Bluetooth connection under a single Detail
 * category. The page shows a centered watch view, a line image behind it, a disconnect balloon
 * covered by a tap area, a description label and a connecting label. InitializeView, SetLabels and
 * LayoutLabels share the label map and must run in that order: the first creates it, the second
 * fills it, and the third reads it and then sets it to null. Vertical positions start from a fixed
 * center Y of 316, which CalcWatchTopYpos turns into layout coordinates so they do not follow the
 * screen height.
 */
using System;
using System.Collections.Generic;

using SyraZo;
using static SyraZo.WatchConstants;
using DORDARIO_UI_Kit;

using Xamarin.Forms;
using static EvtaBex.GuideCategoryPage;

namespace EvtaBex {
    class GuideBLEConnectionPageQXMJ6 : GuideSubPage {

        protected override string ScreenNameForAnalytics => Resx.ScreenNameResources.guide_connection;

        private const double WATCH_CENTER_ABSOLUTE_Y = 316.0; //画面の高さに依存しないよう、Y座標は絶対座標で指定（NOTIFICATION、CONMMONCONTROLに依存するため）
        private const double WATCH_WIDTH = 270.0;
        private const double WATCH_HEIGHT = 420.0;

        private const double DETAIL_VIEW_HEIGHT = 462.00000000000006;

        private const double LINE_IMAGE_WIDTH = WATCH_WIDTH; // 270
        private const double LINE_IMAGE_HEIGHT = 400.0;

        private const double LABEL_OFFSET_LEFT = 105.0;
        private const double LABEL_OFFSET_RIGHT = 105.0;

        private const double LABEL_OFFSET_TOP = 130.0;
        private const double LABEL_OFFSET_BOTTOM = 165.0;

        /// <summary>
        /// Only the Detail category is listed, so every view on the page goes into that category's
        /// layout; Categories returns this shared static list.
        /// </summary>
        private static readonly List<GuideCategoryPage.CateId> mCategories = new List<GuideCategoryPage.CateId> {
            GuideCategoryPage.CateId.Detail,
        };

        //-------------------------------------------------------
        // Label
        //-------------------------------------------------------
        private enum LabelId {
            BlnDisconnect,      // Balloon about "Disconnecting bluetooth"
            /// <summary>
            /// Control placed over the disconnect balloon with the balloon's measured size, so taps
            /// on the balloon reach View1TapArea_Clicked.
            /// </summary>
            BlnDisconnectTapArea,
            LblDescription,
            LblConnecting,      // Label "CONNECTING..."
        }

        /// <summary>
        /// Created empty in InitializeView, filled with one entry per LabelId in SetLabels, and
        /// read then cleared to null at the end of LayoutLabels.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;

        //-------------------------------------------------------
        // Initialize
        //-------------------------------------------------------
        protected override List<GuideCategoryPage.CateId> Categories() => mCategories;

        /// <summary>
        /// Converts a center Y and a height into a top Y below the status and navigation bars: the
        /// center, minus half the height, minus both bar heights. For the watch, 316 - 420 / 2 =
        /// 106, less the two bar heights; a height of 0 yields the center itself.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - (aHeight / 2.0) - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }

        /// <summary>
        /// Returns the fixed constant instead of a measured height, so the detail area does not
        /// depend on content size.
        /// </summary>
        protected override double DetailViewHeight()
        {
            return DETAIL_VIEW_HEIGHT;
        }

        protected override void InitializeView()
        {
            //-------------------------------------------------------
            Title = Resx.AppResources.guide_connection;
            StatusBarBackgroundVisible = true;

            //=======================================================
            //
            //  Get ready
            //
            //=======================================================
            //-------------------------------------------------------
            mGuideContent = new Dictionary<GuideCategoryPage.CateId, GuideCategoryPage.GuideContent> {
                {GuideCategoryPage.CateId.Detail, new GuideCategoryPage.GuideContent {
                    CategoryName = "",
                    ImageSourceName = "qx_mj6_guide_line_detai_connect",
					ImagePosX       = 0.5, 
					ImagePosY       = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                    ImageWidth      = LINE_IMAGE_WIDTH,
                    ImageHeight     = LINE_IMAGE_HEIGHT,
                    LayoutFlags     = AbsoluteLayoutFlags.XProportional,
                }},
            };

            //==========================================
            // Watch view @ center
            //==========================================
            mWatchView = WatchView.Create(WatchModel.QXMJ6, WatchView.WatchMode.GuideDetail_Connect);

            // The watch is placed like the line image above it. An X of 0.5 with XProportional
            // centers it, and its top Y is 316 - 420 / 2 = 106 less the bar heights. The image's
            // top is 316 - 400 / 2 = 116 less the same bar heights, so both share the center at
            // 316.
            double watchTopY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, watchTopY, WATCH_WIDTH, WATCH_HEIGHT));

            // Must exist before SetLabels adds to it; running SetLabels twice on one map would
            // throw on the repeated keys.
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        protected override void SetLabels()
        {
            //==========================================
            // Button explanaion (LEFT)
            //==========================================
            {
                // The balloon's size is measured later in LayoutLabels and is also used to size
                // its tap area.
                var label = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkBack) {
                    Title = Resx.AppResources.guide_short_press,
                    TitleAutomationId = "ATLabel_DetailView1Title",
                    Detail = Resx.AppResources.guide_disconnect,
                    DetailAutomationId = "ATLabel_DetailView1Detail",
                };
                // All four views go into the Detail layout, the only listed category; the tap area
                // is added after the balloon, so it sits above it in drawing order.
                mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(label);

                // View 1 TapArea (LEFT)
                var buttonTapArea = new DordarioCompoundControl() {
                    AutomationId = "ATControl_Detail1",
                };

                // This subscription is the only link from the tap area to OnTapAction.
                buttonTapArea.Clicked += View1TapArea_Clicked;
                mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(buttonTapArea);

                // View 1 Discription (LEFT)
                var discription = new DordarioLabel() {
                    Text = ReplaceLineCode(Resx.AppResources.guide_connected_pointing_at_position_c),
                    AutomationId = "ATLabel_DetailLabel1",
                    Style = GuideStyle.GuideDescriptionStyle(),
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.White,
                };
                mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(discription);

                //==========================================
                // Connecting (Right Top)
                //==========================================
                var labelConnecting = new DordarioLabel() {
                    Text = Resx.AppResources.guide_connected,
                    AutomationId = "ATLabel_DetailLabel2",
                    Style = GuideStyle.GuideLabelStyle(),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                };
                mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(labelConnecting);

                //==========================================
                mDetailLabels.Add(LabelId.BlnDisconnect, label);
                // The keys let LayoutLabels find each view by its role; Add throws if a key is
                // already present.
                mDetailLabels.Add(LabelId.BlnDisconnectTapArea, buttonTapArea);
                mDetailLabels.Add(LabelId.LblDescription, discription);
                mDetailLabels.Add(LabelId.LblConnecting, labelConnecting);
            }
        }

        /// <summary>
        /// Positions the views registered by SetLabels and then sets mDetailLabels to null, so it
        /// can run only once after SetLabels. The balloon and the connecting label are placed
        /// relative to the watch center, and the description at a fixed offset.
        /// </summary>
        protected override void LayoutLabels()
        {
            //-------------------------------------------------------
            IDependencyUtils util = DependencyService.Get<IDependencyUtils>();

            // Passing a height of 0 makes this the watch center, 316 less the bar heights, not the
            // watch top; the offsets below are measured from that point.
            double watchTopY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

            //==========================================
            // Disconnect(Left Bottom)
            //==========================================
            {
                Point pos;

                // GetValueOrDefault gives null for a missing key, so this depends on SetLabels
                // having added the balloon.
                var label = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnect);

                double labelWidth = label.GetWidth();
                double labelHeight = label.GetHeight();

                // The balloon is placed from its measured size, 105 to the left of and 165 below
                // the center reference.
                pos = ToScreenPositonBottomLeft(watchTopY, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, labelWidth, labelHeight);

                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.None);
                // Flags None make X and Y absolute, and AutoSize lets the balloon keep its own
                // size.
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                //-------------------------------------------------------
                // Disconnect Tap Area
                var tapArea = mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnectTapArea);
                AbsoluteLayout.SetLayoutFlags(tapArea, AbsoluteLayoutFlags.None);
                // The tap area gets the same origin but an explicit measured width and height, so
                // it covers exactly the balloon.
                AbsoluteLayout.SetLayoutBounds(tapArea, new Rectangle(pos.X, pos.Y, labelWidth, labelHeight));
            }

            {
                var label = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription);
                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.WidthProportional);
                // Width 1 under WidthProportional spans the full layout width; X 0 and Y 45 are
                // absolute, and the height follows the text.
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 45, 1, AbsoluteLayout.AutoSize));
            }

            //==========================================
            // Connecting (Right Top)
            //==========================================
            {
                var label = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblConnecting);

                // The width is the measured text width, and the height is measured for that width
                // through the dependency service, which needs a registered platform implementation
                // of IDependencyUtils.
                double labelWidth = util.GetMeasureText(label);
                double labelHeight = util.GetHeight2(label, labelWidth);

                // Placed above and to the right of the center reference, with a horizontal offset
                // of 105 and a top offset of 130.
                var pos = ToScreenPositonTopRight(watchTopY, LABEL_OFFSET_LEFT, LABEL_OFFSET_TOP, labelWidth, labelHeight);


                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            //-------------------------------------------------------
            //-------------------------------------------------------
            mDetailLabels = null;
        }

        private void View1TapArea_Clicked(object aSender, EventArgs aArg)
        {
            // Forwards the tap area that raised the event, with null as the second argument.
            OnTapAction((DordarioCompoundControl)aSender, null);
        }

    }   // class GuideBLEConnectionPageQXMJ6
}   // namespace
