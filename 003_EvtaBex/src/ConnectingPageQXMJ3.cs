/*
 * Supplies the QXMJ3 watch model's versions of three shared screens: a connecting page, a popup
 * that shows the detected watch's logo and short model name, and a one-step connection guide. The
 * guide page builds its content in stages that must run in order. InitializeView sets up the guide
 * image and the watch view and creates an empty label dictionary. SetLabels adds four views to the
 * detail layout and records each in that dictionary. LayoutLabels reads those entries back,
 * positions each view around the watch's centre, and then drops the dictionary.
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
    /// Adds nothing to ConnectingPage; the page name goes unchanged to the base constructor.
    /// </summary>
    internal sealed class ConnectingPageQXMJ3 : ConnectingPage
    {
        public ConnectingPageQXMJ3(String name) : base(name)
        {
        }
    }

    internal sealed class DetectWatchPopupQXMJ3 : DetectWatchPopup
    {
        protected override string BrandLogName => "cmn_renlelor_title_logo_blue";
        /// <summary>
        /// mWatchModel is set by a field initializer, which C# runs before the base constructor, so
        /// this property already returns the QXMJ3 short name if the base class reads it during
        /// construction.
        /// </summary>
        protected override string ModelName => WatchUtils.GetShortModelName(mWatchModel);
        readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ3;

        public DetectWatchPopupQXMJ3()
        {
        }
    }

    /// <summary>
    /// Connection guide for QXMJ3, with a single Detail category: a watch picture with a tappable
    /// disconnect balloon and two text labels.
    /// </summary>
    class GuideBLEConnectionPageQXMJ3 : GuideSubPage
    {
        // Definition of sequence of guide
        static readonly List<GuideCategoryPage.CateId> mCategories = new List<GuideCategoryPage.CateId>  {
            GuideCategoryPage.CateId.Detail
        };

        // Absolute Y posion to center of watch (disconnect layout is specified this position)
        const double WATCH_CENTER_ABSOLUTE_Y = 316;
        // Image size
        const double WATCH_WIDTH = 270d;
        const double WATCH_HEIGHT = 420d;
        /// <summary>
        /// 420 × 1.1 = 462, so the detail area is taller than the watch image.
        /// </summary>
        const double DETAIL_VIEW_HEIGHT = WATCH_HEIGHT * 1.1;

        const double LINE_IMAGE_WIDTH = 270d;
        const double LINE_IMAGE_HEIGHT = 420d;

        // L/R,T/B offset for layout
        const double LABEL_OFFSET_LEFT = 105;
        const double LABEL_OFFSET_RIGHT = 105;
        const double LABEL_OFFSET_TOP = 130;
        const double LABEL_OFFSET_BOTTOM = 165;

        protected override string ScreenNameForAnalytics => ScreenNameResources.guide_connection;

        enum LabelId
        {
            BlnDisconnect,
            BlnDisconnectTapArea,
            LblDescription,
            LblConnecting,
        };

        /// <summary>
        /// Holds the views created in SetLabels until LayoutLabels positions them; InitializeView
        /// creates it and LayoutLabels sets it back to null.
        /// </summary>
        Dictionary<LabelId, View> mDetailLabels;

        /// <summary>
        /// Turns a centre Y measured from the screen top into a top Y inside the content area; for
        /// example, centre 316 and height 420 give 316 − 210 = 106, less the status and navigation
        /// bar heights.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - (aHeight / 2) - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }

        public GuideBLEConnectionPageQXMJ3()
        {

        }

        protected override List<GuideCategoryPage.CateId> Categories()
        {
            // Every instance gets the same static list object, so changing it would change the
            // categories for all instances.
            return mCategories;
        }

        protected override double DetailViewHeight()
        {
            return DETAIL_VIEW_HEIGHT;
        }

        protected override void InitializeView()
        {
            Title = AppResources.guide_connection;
            StatusBarBackgroundVisible = true;

            // The line image has the same height as the watch, so it is centred on the same point;
            // ImagePosX 0.5 with XProportional centres it horizontally.
            mGuideContent = new Dictionary<GuideCategoryPage.CateId, GuideCategoryPage.GuideContent>
            {
                { GuideCategoryPage.CateId.Detail,
                    new GuideCategoryPage.GuideContent {
                        CategoryName = "",
                        ImageSourceName = "qx_mj3_guide_line_detai_connect",
                        ImagePosX = 0.5,
                        ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth = LINE_IMAGE_WIDTH,
                        ImageHeight = LINE_IMAGE_HEIGHT,
                        LayoutFlags = AbsoluteLayoutFlags.XProportional,
                    } },
            };
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ3, WatchView.WatchMode.GuideDetail_Connect);
            double watchTopYpos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            // X is proportional (0.5 means centred) while Y, width and height are absolute units.
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, watchTopYpos, WATCH_WIDTH, WATCH_HEIGHT));

            // SetLabels adds to this dictionary, so this method must run first.
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        protected override void SetLabels()
        {
            GuideBalloonView balloonView1 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkBack)
            {
                Title = AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_DetailView1Title",
                Detail = AppResources.guide_disconnect,
                DetailAutomationId = @"ATLabel_DetailView1Detail",
            };
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(balloonView1);

            // This control is invisible; LayoutLabels gives it the balloon's exact bounds so that
            // a tap anywhere on the balloon is caught.
            DordarioCompoundControl view1TapArea = new DordarioCompoundControl()
            {
                AutomationId = "ATControl_Detail1",
            };
            view1TapArea.Clicked += View1TapArea_Clicked;
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(view1TapArea);

            DordarioLabel lblDescription = new DordarioLabel()
            {
                AutomationId = "ATLabel_DetailLabel1",
                Text = GarrezoAppPage.ReplaceLineCode(AppResources.guide_connected_pointing_at_position_c),
                Style = GuideStyle.GuideDescriptionStyle(),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White,
            };
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(lblDescription);

            DordarioLabel lblConnecting = new DordarioLabel()
            {
                AutomationId = "ATLabel_DetailLabel2",
                Text = AppResources.guide_connected,
                Style = GuideStyle.GuideLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
            };
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(lblConnecting);

            // Dictionary.Add throws on a duplicate key, so SetLabels can run only once for each
            // dictionary that InitializeView creates.
            mDetailLabels.Add(LabelId.BlnDisconnect, balloonView1);
            mDetailLabels.Add(LabelId.BlnDisconnectTapArea, view1TapArea);
            mDetailLabels.Add(LabelId.LblDescription, lblDescription);
            mDetailLabels.Add(LabelId.LblConnecting, lblConnecting);
        }

        protected override void LayoutLabels()
        {
            IDependencyUtils dependency = DependencyService.Get<IDependencyUtils>();
            // A height of 0 gives the watch's centre Y rather than its top (316 minus the bar
            // heights), and every label offset below is measured from that centre.
            double watchTopYpos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0);

            Point pos;
            {
                // The balloon must be present, or the cast result is null and GetWidth throws.
                GuideBalloonView balloonView = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnect);
                double width = balloonView.GetWidth();
                double height = balloonView.GetHeight();
                // The balloon is placed 105 units left of and 165 units below the centre, using
                // its own measured size.
                pos = GuideCategoryPage.ToScreenPositonBottomLeft(watchTopYpos, LABEL_OFFSET_LEFT, LABEL_OFFSET_BOTTOM, width, height);
                AbsoluteLayout.SetLayoutFlags(balloonView, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(balloonView, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                View tapArea = mDetailLabels.GetValueOrDefault(LabelId.BlnDisconnectTapArea);
                AbsoluteLayout.SetLayoutFlags(tapArea, AbsoluteLayoutFlags.None);
                // Explicit width and height are used here instead of AutoSize because the tap area
                // has no content to size itself from.
                AbsoluteLayout.SetLayoutBounds(tapArea, new Rectangle(pos.X, pos.Y, width, height));
            }
            {
                DordarioLabel lblDescription = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription);
                AbsoluteLayout.SetLayoutFlags(lblDescription, AbsoluteLayoutFlags.WidthProportional);
                // WidthProportional makes width 1 span the full layout, while Y stays fixed at 45
                // units from the top.
                AbsoluteLayout.SetLayoutBounds(lblDescription, new Rectangle(0, 45, 1, AbsoluteLayout.AutoSize));
            }
            {
                DordarioLabel lblConnecting = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblConnecting);
                // The text is measured first because the top-right placement needs the label's
                // size to find its corner.
                double textWidth = dependency.GetMeasureText(lblConnecting);
                double textHeight = dependency.GetHeight2(lblConnecting, textWidth);
                pos = GuideCategoryPage.ToScreenPositonTopRight(watchTopYpos, LABEL_OFFSET_LEFT, LABEL_OFFSET_TOP, textWidth, textHeight);
                AbsoluteLayout.SetLayoutFlags(lblConnecting, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(lblConnecting, new Rectangle(pos.X, pos.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            }

            // After this, LayoutLabels and SetLabels both need InitializeView to run again,
            // because they read or add to this dictionary.
            mDetailLabels = null;
        }

        /// <summary>
        /// Passes the tapped control to the base OnTapAction with no extra argument.
        /// </summary>
        private void View1TapArea_Clicked(object aSender, EventArgs aArg)
        {
            // The sender is cast to DordarioCompoundControl, so this handler must only be attached to
            // that control type.
            OnTapAction((DordarioCompoundControl)aSender, null);
        }
    }

}
