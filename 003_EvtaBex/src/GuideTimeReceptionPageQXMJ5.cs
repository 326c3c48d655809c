/*
 * Builds the time-adjustment guide screen for one watch model. It shows a watch image and a single
 * Detail category whose line image sits beside four instruction balloons, plus two white captions.
 * InitializeView places the watch and the line image around one shared center Y and creates
 * mDetailLabels. SetLabels then fills the Detail layout and registers each view in that map.
 * LayoutLabels reads the map back to stack the balloons, place the captions and size the content,
 * then releases the map. The three must run in that order, because each one uses state the
 * previous one creates.
 */
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using EvtaBex;
using EvtaBex.Resx;
using System.Collections.Generic;

namespace EvtaBex
{
    class GuideTimeReceptionPageQXMJ5 : GuideSubPage {
        /// <summary>
        /// Screen Y of the center shared by the watch and the line image. Both go through
        /// CalcWatchTopYpos with this value, so they stay centered on the same horizontal line.
        /// </summary>
        private const double WATCH_CENTER_ABSOLUTE_Y = 256.0;
        private const double WATCH_WIDTH = 270.0;
        private const double WATCH_HEIGHT = 420.0;
        private const double DETAIL_VIEW_HEIGHT = 462.00000000000006;
        /// <summary>
        /// Size of the guide line image. Its width also sets where the balloon column starts in
        /// LayoutLabels.
        /// </summary>
        private const double LINE_IMAGE_WIDTH = 148;
        private const double LINE_IMAGE_HEIGHT = 206;
        /// <summary>
        /// Spacing used by LayoutLabels: balloons start 18 below the line image top and 10 right of
        /// it, stop 8 short of the content width, and sit 20 apart. Caption 1 is at a fixed 45, and
        /// caption 2 is 100 below the last balloon.
        /// </summary>
        private const double GUIDE_LINE_TOP_MARGIN = 18;
        private const double BALLOON_LEFT_MARGIN = 10;
        private const double BALLOON_RIGHT_MARGIN = 8;
        private const double BALLOON_INTER_MARGIN = 20;
        private const double DESCRIPTION1_MARGIN_TOP = 45;
        private const double DESCRIPTION2_MARGIN_TOP = 100;

        /// <summary>
        /// Keys for mDetailLabels: the four Bln entries are the balloons in top-to-bottom order,
        /// and the two Lbl entries are the captions.
        /// </summary>
        private enum LabelId {
            BlnAdjustResult = 0,
            BlnSmartPhoneTime,
            BlnRadioTime,
            BlnPhoneFinder,
            LblDescription1,
            LblDescription2
        }
        /// <summary>
        /// The page has only the Detail category. Every instance returns this same static list from
        /// Categories, so a change made through it would be seen by all of them.
        /// </summary>
        private static readonly List<GuideCategoryPage.CateId> mCategories = new List<GuideCategoryPage.CateId>() {
            GuideCategoryPage.CateId.Detail
        };

        protected override string ScreenNameForAnalytics
        {
            get { return ScreenNameResources.guide_time_adjustment; }
        }
        /// <summary>
        /// Created empty by InitializeView, filled by SetLabels, and read and then set to null by
        /// LayoutLabels.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;
        /// <summary>
        /// Turns a screen center Y and a height into a top Y inside the area below the status and
        /// navigation bars. For the line image, 256 - 206/2 gives 153 before both bar heights are
        /// subtracted; for the watch, 256 - 420/2 gives 46.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - aHeight / 2.0 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }
        public GuideTimeReceptionPageQXMJ5()
        {}

        protected override List<GuideCategoryPage.CateId> Categories()
        {
            return mCategories;
        }

        protected override double DetailViewHeight()
        {
            return DETAIL_VIEW_HEIGHT;
        }

        protected override void InitializeView()
        {
            Title = AppResources.guide_time_adjustment;

            // Card is added as page background, so StatusBar should be shown for control color
            StatusBarBackgroundVisible = true;
            // The single Detail entry puts the line image at x 0, with its top taken from the
            // shared center, so the image and the watch share a vertical center.
            mGuideContent = new Dictionary<GuideCategoryPage.CateId, GuideCategoryPage.GuideContent>() {
                { GuideCategoryPage.CateId.Detail, new GuideCategoryPage.GuideContent() {
                        // Detail
                        CategoryName = "",
                        ImageSourceName = "qx_mj5_guide_line_detai_jushin",
                        ImagePosX = 0.0,
                        ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth = LINE_IMAGE_WIDTH,
                        ImageHeight = LINE_IMAGE_HEIGHT,
                        LayoutFlags = AbsoluteLayoutFlags.None,
                    }
                },
            };

            mWatchView = WatchView.Create(SyraZo.WatchConstants.WatchModel.QXMJ5, WatchView.WatchMode.GuideDetail_TimeRecept);
            // x is -135, half the 270 watch width, so with no proportional flags the watch's left
            // edge starts that far left of the layout origin.
            double x = -(270.0 / 2.0);
            double y = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(x, y, WATCH_WIDTH, WATCH_HEIGHT));

            // Must exist before SetLabels adds to it. Creating it here also drops any entries from
            // an earlier pass.
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        /// <summary>
        /// Adds the four balloons and then the two captions to the Detail layout, and registers
        /// each under its LabelId so LayoutLabels can reach them by role. Dictionary.Add throws on
        /// a repeated key, so this can run only once after each InitializeView.
        /// </summary>
        protected override void SetLabels()
        {
            // Guide-Detail #1
            var label1 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
                Title = AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_DetailView1Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = AppResources.guide_the_most_recently_time_adjust_result,
                DetailAutomationId = "ATLabel_DetailView1Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start
            };
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(label1);
            // Guide-Detail #2
            var label2 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
                Title = AppResources.guide_hold_0_5s_a,
                TitleAutomationId = "ATLabel_DetailView2Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = AppResources.guide_smartphone_time_position,
                DetailAutomationId = "ATLabel_DetailView2Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start
            };
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(label2);
            // Guide-Detail #3
            var label3 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
                Title = AppResources.guide_hold_1_5s_c,
                TitleAutomationId = "ATLabel_DetailView3Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = AppResources.guide_radio_signal,
                DetailAutomationId = "ATLabel_DetailView3Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start
            };
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(label3);
            // Guide-Detail #4
            var label4 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone) {
                Title = AppResources.guide_hold_4_5s_a,
                TitleAutomationId = "ATLabel_DetailView4Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = AppResources.guide_phone_finder,
                DetailAutomationId = "ATLabel_DetailView4Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start
            };
            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(label4);

            // Both captions use the guide description style in white; the second one allows up to
            // 20 lines.
            var caption1 = new DordarioLabel() { Text = AppResources.guide_adjust_the_time_using_the_watch_button_operation, AutomationId = "ATLabel_DetailLabel1", Style = GuideStyle.GuideDescriptionStyle(), TextColor = Color.White };

            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(caption1);

            var caption2 = new DordarioLabel() { Text = AppResources.press_and_hold_for_0_5_seconds_radio, AutomationId = "ATLabel_DetailLabel2", Style = GuideStyle.GuideDescriptionStyle(), TextColor = Color.White, MaxLines=20 };

            mDetailLayouts[GuideCategoryPage.CateId.Detail].Children.Add(caption2);

            mDetailLabels.Add(LabelId.BlnAdjustResult, label1);
            mDetailLabels.Add(LabelId.BlnSmartPhoneTime, label2);
            mDetailLabels.Add(LabelId.BlnRadioTime, label3);
            mDetailLabels.Add(LabelId.BlnPhoneFinder, label4);
            mDetailLabels.Add(LabelId.LblDescription1, caption1);
            mDetailLabels.Add(LabelId.LblDescription2, caption2);
        }

        /// <summary>
        /// Positions every view in the Detail layout using the map SetLabels filled, then sets the
        /// content height so it fits them.
        /// </summary>
        protected override void LayoutLabels()
        {
            IDependencyUtils utility = DependencyService.Get<IDependencyUtils>();

            // Start of the balloon column: x = 148 + 10 = 158, and y = line image top + 18.
            // Balloons get the content area width minus 158 and 8; on a 375-wide area that is 209.
            Point point = ToScreenPositonLeft(LINE_IMAGE_WIDTH, BALLOON_LEFT_MARGIN, GUIDE_LINE_TOP_MARGIN, 0.0, 0.0);
            double x = point.X;
            double y = point.Y;
            double width = App.Model.Navigation.ContentsArea.Width - x - BALLOON_RIGHT_MARGIN;
            // Detail-0
            //   View1
            var view1 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnAdjustResult);
            // The width is set before GetHeight because a balloon's height depends on how its text
            // wraps at that width.
            view1.SetWidth(width);
            double h1 = view1.GetHeight();
            AbsoluteLayout.SetLayoutFlags(view1, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(view1, new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            //   View2
            var view2 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnSmartPhoneTime);
            view2.SetWidth(width);
            double h2 = view2.GetHeight();
            // Each balloon starts 20 below the bottom of the one before. With heights 60 and 50,
            // view2 starts at y + 80 and view3 at y + 150.
            y += h1 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(view2, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(view2, new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            //   View3
            var view3 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnRadioTime);
            view3.SetWidth(width);
            double h3 = view3.GetHeight();
            y += h2 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(view3, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(view3, new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            //   View4
            var view4 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnPhoneFinder);
            view4.SetWidth(width);
            double h4 = view4.GetHeight();
            y += h3 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(view4, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(view4, new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            //   Label1
            var label1 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription1);
            // Caption 1 does not follow the balloon stack: it spans the full layout width
            // (proportional width 1.0) at a fixed y of 45.
            AbsoluteLayout.SetLayoutFlags(label1, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(label1, new Rectangle(0.0, DESCRIPTION1_MARGIN_TOP, 1.0, AbsoluteLayout.AutoSize));
            //   Label2
            var label2 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription2);
            // Caption 2 goes 100 below the fourth balloon, and its height is measured at the
            // balloon width.
            y += h4 + DESCRIPTION2_MARGIN_TOP;
            double h = utility.GetHeight2(label2, width);
            AbsoluteLayout.SetLayoutFlags(label2, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(label2, new Rectangle(0.0, y, 1.0, AbsoluteLayout.AutoSize));
            // The content height covers caption 2 plus 30 below it. Continuing the example with
            // the third and fourth balloons 50 high and a 40-high caption, caption 2 starts at y +
            // 370 and the content is y + 440 high.
            double height = y + h + 30.0;

            mGuideContentLayout.HeightRequest = height;

            // Releases the map; the views stay in mDetailLayouts. Another LayoutLabels pass needs
            // InitializeView and SetLabels to run again first.
            mDetailLabels = null;
        }

        /// <summary>
        /// Offsets a point from the line image's top-left corner: x = aXOffset + aX and y = line
        /// image top + aY. With 148, 10 and 18 this gives (158, top + 18).
        /// </summary>
        private Point ToScreenPositonLeft(double aXOffset, double aX, double aY, double aSizeWidth, double aSizeHeight)
        {
            double topMargin = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT);
            return new Point(aXOffset + aX, topMargin + aY);
        }
    }
}
