using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using static EvtaBex.GuideCategoryPage;

namespace EvtaBex
{
    /// <summary>
    /// Shows the connecting guide images.
    /// </summary>
    internal class GuideBLEConnectionPageQXMJ8 : GuideSubPage
    {
        /// <summary>
        /// Watch image width
        /// </summary>
        private const double WATCH_WIDTH = 270;

        /// <summary>
        /// Watch image height
        /// </summary>
        private const double WATCH_HEIGHT = 420;

        /// <summary>
        /// DetailViewHeight
        /// </summary>
        private const double DETAIL_VIEW_HEIGHT = 330 * 1.4;

        /// <summary>
        /// Guide Line image width.
        /// </summary>
        private const double LINE_IMAGE_WIDTH = 270;
        /// <summary>
        /// Guide Line image height.
        /// </summary>
        private const double LINE_IMAGE_HEIGHT = 400;
        /// <summary>
        /// List of Categories in this page.
        /// </summary>
        private static readonly List<CateId> mCategories = new List<CateId> { CateId.Detail };

        /// <summary>
        /// The offset of the label from the left.
        /// </summary>
        private const double LABEL_OFFSET_LEFT = 105;
        /// <summary>
        /// The offset of the label from the right.
        /// </summary>
        private const double LABEL_OFFSET_RIGHT = 105;
        /// <summary>
        /// The offset of the label from the top.
        /// </summary>
        private const double LABEL_OFFSET_TOP = 130;
        /// <summary>
        /// The offset of the label from the bottom.
        /// </summary>
        private const double LABEL_OFFSET_BOTTOM = 165;

        /// <summary>
        /// Dictionary that maps a label id to a label instance.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;
        /// <summary>
        /// Names of the labels that appear on QX-MJ8.
        /// </summary>
        private enum LabelId
        {
            /// <summary>
            /// A label that appears in the short press direction.
            /// </summary>
            BlnDisconnect,
            /// <summary>
            /// A tappable area that appears in the short press direction.
            /// </summary>
            BlnDisconnectTapArea,
            /// <summary>
            /// A label that appears at the upper left of the watch.
            /// </summary>
            LblDescription,
            /// <summary>
            /// A label that appears at the upper right of the watch.
            /// </summary>
            LblConnecting,
        }
        /// <summary>
        /// Get analytics display name.
        /// </summary>
        protected override string ScreenNameForAnalytics => ScreenNameResources.guide_connection;

        /// <summary>
        /// Converts a center Y in absolute screen coordinates into the top Y of a view of the given
        /// height, relative to the area below the status bar and navigation bar. Passing a height
        /// of 0 gives the center line itself in those coordinates.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }
        /// <summary>
        /// The watch center sits 42% down the contents area, measured from the top of the screen.
        /// It is read on every call, so it follows the current contents area height.
        /// </summary>
        private static double WATCH_CENTER_ABSOLUTE_Y => DordarioViewConstants.STATUS_BAR_HEIGHT + CONTENTS_AREA_HEIGHT * 0.42;

        /// <summary>
        /// Contents area height with the status bar height removed.
        /// </summary>
        private static double CONTENTS_AREA_HEIGHT => App.Model.Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT;
        /// <summary>
        /// Object constructor.
        /// </summary>
        public GuideBLEConnectionPageQXMJ8() : base()
        {
        }

        /// <summary>
        /// Gets list of Categories.
        /// </summary>
        /// <returns>A list that contains Categories which are to be displayed on the page.</returns>
        protected override List<CateId> Categories()
        {
            // Only the Detail category is shown, so mGuideContent and mDetailLayouts are read only
            // with CateId.Detail.
            return mCategories;
        }

        /// <summary>
        /// Gets height which the detailed view occupy
        /// </summary>
        /// <returns>The height of the detailed view.</returns>
        protected override double DetailViewHeight()
        {
            // Constant 330 * 1.4 = 462.
            return DETAIL_VIEW_HEIGHT;
        }

        /// <summary>
        /// Initialize the view.
        /// </summary>
        protected override void InitializeView()
        {
            Title = AppResources.guide_connection;
            StatusBarBackgroundVisible = true;

            // The guide line image and the watch image share the center Y from
            // WATCH_CENTER_ABSOLUTE_Y. With heights 400 and 420 the line image top is 10 points
            // below the watch top, so both stay centered on the same point.
            mGuideContent = new Dictionary<CateId, GuideContent>
            {
                {
                    CateId.Detail, 
                    new GuideContent
                    {
                        CategoryName = "",
                        ImageSourceName = "qx_mj8_guide_line_detai_connect",
                        ImagePosX = 0.5,
                        ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y,LINE_IMAGE_HEIGHT),
                        ImageWidth = LINE_IMAGE_WIDTH,
                        ImageHeight = LINE_IMAGE_HEIGHT,
                        LayoutFlags = AbsoluteLayoutFlags.XProportional
                    }
                },
            };
            // X is proportional with 0.5, so the watch is centered horizontally, while Y, width
            // and height stay absolute.
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ8, WatchView.WatchMode.GuideDetail_Connect);
            var watchYPos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, watchYPos, WATCH_WIDTH, WATCH_HEIGHT));

            // Filled by SetLabels and read by LayoutLabels, so this must run before both.
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        /// <summary>
        /// Sets the label masks and labels.
        /// </summary>
        protected override void SetLabels()
        {
            GuideBalloonView label1 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkBack)
            {
                Title = AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_DetailView1Title",
                Detail = AppResources.guide_disconnect,
                DetailAutomationId = "ATLabel_DetailView1Detail",
            };

            // The balloon goes in first, so the tap area added after it lies above it and takes
            // the taps.
            mDetailLayouts[CateId.Detail].Children.Add(label1);

            DordarioCompoundControl tapArea1 = new DordarioCompoundControl
            {
                AutomationId = "ATControl_Detail1"
            };
            tapArea1.Clicked += View1TapArea_Clicked;
            mDetailLayouts[CateId.Detail].Children.Add(tapArea1);

            DordarioLabel description = new DordarioLabel
            {
                Text = ReplaceLineCode(AppResources.guide_connected_pointing_at_position_c),
                AutomationId = "ATLabel_DetailLabel1",
                Style = GuideStyle.GuideDescriptionStyle(),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.Detail].Children.Add(description);

            DordarioLabel connecting = new DordarioLabel
            {
                Text = AppResources.guide_connected,
                AutomationId = "ATLabel_DetailLabel2",
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.Detail].Children.Add(connecting);

            // Each id is added only once; Dictionary.Add throws if SetLabels runs again on the
            // same dictionary without InitializeView resetting it.
            mDetailLabels.Add(LabelId.BlnDisconnect, label1);
            mDetailLabels.Add(LabelId.BlnDisconnectTapArea, tapArea1);
            mDetailLabels.Add(LabelId.LblDescription, description);
            mDetailLabels.Add(LabelId.LblConnecting, connecting);
        }

        /// <summary>
        ///  Layout labels on the screen.
        /// </summary>
        protected override void LayoutLabels()
        {
            ////ShortDirecction
            IDependencyUtils lUtils = DependencyService.Get<IDependencyUtils>();
            // Height 0 gives the watch center line, not the watch top. The label offsets below are
            // measured from this center.
            var watchYPos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

            Point iPoint;
            // BlnDisconnect
            GuideBalloonView bln = (EvtaBex.GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnect);
            // The balloon size is read before it is placed, because the bottom-left anchor needs
            // the height and the tap area gets the same width and height.
            double balWidth = bln.GetWidth();
            double balHeight = bln.GetHeight();

            iPoint = ToScreenPositonBottomLeft(watchYPos, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, balWidth, balHeight);

            AbsoluteLayout.SetLayoutFlags(bln, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(bln, new Rectangle(iPoint.X, iPoint.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // BlnDisconnectTapArea
            View blnTapArea = mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnectTapArea);
            AbsoluteLayout.SetLayoutFlags(blnTapArea, AbsoluteLayoutFlags.None);
            // Same origin and size as the balloon, so a tap anywhere on the balloon reaches
            // View1TapArea_Clicked.
            AbsoluteLayout.SetLayoutBounds(blnTapArea, new Rectangle(iPoint.X, iPoint.Y, balWidth, balHeight));

            // LblDescription
            DordarioLabel description = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription);
            AbsoluteLayout.SetLayoutFlags(description, AbsoluteLayoutFlags.WidthProportional);
            // Spans the full width (proportional width 1) at a fixed top of 45, independent of the
            // watch position.
            AbsoluteLayout.SetLayoutBounds(description, new Rectangle(0, 45, 1, AbsoluteLayout.AutoSize));

            // LblConnecting
            DordarioLabel connecting = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblConnecting);
            // The text is measured first because the top-right anchor needs the label's width and
            // height to work out its origin.
            double width = lUtils.GetMeasureText(connecting);
            double height = lUtils.GetHeight2(connecting, width);

            iPoint = ToScreenPositonTopRight(watchYPos, LABEL_OFFSET_RIGHT, LABEL_OFFSET_TOP, width, height);
            AbsoluteLayout.SetLayoutFlags(connecting, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(connecting, new Rectangle(iPoint.X, iPoint.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // The dictionary is released after layout. A second call to LayoutLabels without
            // SetLabels and InitializeView running again would throw on the null dictionary.
            mDetailLabels = null;
        }

        /// <summary>
        /// Menu selected through an item in the tap area1。
        /// </summary>
        /// <param name="aSender">a sender</param>
        /// <param name="aArg">an argument</param>
        private void View1TapArea_Clicked(object aSender, EventArgs aArg)
        {
            // The sender is always the tap area that was subscribed in SetLabels, so the cast
            // holds.
            OnTapAction((DordarioCompoundControl)aSender, null);
        }
    }
}
