/*
 * Builds a one-category guide page that shows a watch image, a guide-line image, four explanatory
 * balloons, a dot-line image and two description labels, all placed with absolute coordinates.
 * InitializeView sets up the content entry for the single Detail category, positions the watch
 * view and creates an empty label dictionary. SetLabels then creates the views, adds them to the
 * Detail layout and records them in that dictionary under LabelId keys. LayoutLabels reads them
 * back, stacks the balloons downward from the top of the guide-line image and finally drops the
 * dictionary. The watch, the line image, the balloons and the second description all take their Y
 * from one centre value through CalcWatchTopYpos, and the three methods must run in the order
 * given because each one depends on the dictionary the previous one filled.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using static EvtaBex.GuideCategoryPage;

namespace EvtaBex
{
    class GuideTimeReceptionPageQXMJ3 : GuideSubPage
    {
        //postion:
        private const double WATCH_CENTER_ABSOLUTE_Y = 256;
        private const double WATCH_WIDTH = 270;
        private const double WATCH_HEIGHT = 420;
        private const double DETAIL_VIEW_HEIGHT = 462.00000000000006;
        private const double LINE_IMAGE_WIDTH = 148;
        private const double LINE_IMAGE_HEIGHT = 206;
        private const double GUIDE_LINE_TOP_MARGIN = 18;
        private const double GUIDE_LINE_BOTTOM_MARGIN = 2;
        /// <summary>
        /// GUIDE_LINE_HEIGHT = 206 - 18 - 2 = 186, the part of the line image between its top and
        /// bottom margins; LayoutLabels adds it to the first balloon's top to place the second
        /// description below the line.
        /// </summary>
        private const double GUIDE_LINE_HEIGHT = LINE_IMAGE_HEIGHT - GUIDE_LINE_TOP_MARGIN - GUIDE_LINE_BOTTOM_MARGIN;
        /// <summary>
        /// Gap from the line image's right edge to the balloons (148 + 10 = 158); LayoutLabels also
        /// reuses it as the upward shift of the dot line relative to the fourth balloon.
        /// </summary>
        private const double BALLOON_LEFT_MARGIN = 10;
        private const double BALLOON_RIGHT_MARGIN = 8;
        private const double BALLOON_INTER_MARGIN = 20;
        /// <summary>
        /// The fourth balloon is indented by 20 + 20 + 6 = 46 beyond the other balloons to leave
        /// room for the dot-line image and the gaps on both sides of it.
        /// </summary>
        private const double DOTLINE_WIDTH = 20;
        private const double DOTLINE_HEIGHT = 20;
        private const double DOTLINE_MARGIN_LEFT = 20;
        private const double DOTLINE_MARGIN_RIGHT = 6;
        /// <summary>
        /// DESCRIPTION1_MARGIN_TOP is used as an absolute Y in the detail layout, while
        /// DESCRIPTION2_MARGIN_TOP is added below the end of the guide line.
        /// </summary>
        private const double DESCRIPTION1_MARGIN_TOP = 45;
        private const double DESCRIPTION2_MARGIN_TOP = 100;
        /// <summary>
        /// Keys for mDetailLabels; SetLabels adds each value once and LayoutLabels reads it back by
        /// key and casts it to the type stored there.
        /// </summary>
        private enum LabelId
        {
            BlnAdjustResult,
            BlnSmartPhoneTime,
            BlnGPSTime,
            BlnGPSTimePos,
            BlnGPSLine,
            LblDescription1,
            LblDescription2
        }
        /// <summary>
        /// Static, so every instance shares it, and Categories returns this same list object rather
        /// than a copy; a change a caller makes to it affects every page of this type.
        /// </summary>
        private static readonly System.Collections.Generic.List<CateId> mCategories
            = new System.Collections.Generic.List<CateId> {
           CateId.Detail
          };

        /// <summary>
        /// Holds exactly the seven views keyed by LabelId between SetLabels and the end of
        /// LayoutLabels, which sets it to null.
        /// </summary>
        private System.Collections.Generic.Dictionary<LabelId, View> mDetailLabels;

        protected override string ScreenNameForAnalytics { get { return ScreenNameResources.guide_time_adjustment; } }

        /// <summary>画像中心の絶対座標から、要素の上端のY座標を算出する。</summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            // For the line image this gives 256 - 206/2 = 153, and for the watch 256 - 420/2 = 46,
            // each minus both bar heights. Because both use the same centre, the watch and the
            // line image are vertically centred on each other.
            return aCenterY - (aHeight / 2) - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }

        public GuideTimeReceptionPageQXMJ3()
        {
        }

        protected override System.Collections.Generic.List<CateId> Categories()
        {
            return mCategories;
        }

        protected override double DetailViewHeight()
        {
            return DETAIL_VIEW_HEIGHT;
        }

        protected override void InitializeView()
        {
            this.Title = AppResources.guide_time_adjustment;
            this.StatusBarBackgroundVisible = true;

            // The Detail entry puts the line image at x = 0 with the same top that
            // ToScreenPositonLeft computes, so the balloon coordinates line up with the drawn
            // line.
            this.mGuideContent = new System.Collections.Generic.Dictionary<CateId, GuideContent>
            {
                { CateId.Detail, new GuideContent {
                    CategoryName = "",
                    ImageSourceName = "qx_mj3_guide_line_detai_jushin",
                    ImagePosX = 0,
                    ImagePosY = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                    ImageWidth = LINE_IMAGE_WIDTH,
                    ImageHeight = LINE_IMAGE_HEIGHT,
                    LayoutFlags = AbsoluteLayoutFlags.None
                }}
            };
            this.mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ3, WatchView.WatchMode.GuideDetail_TimeRecept);
            // -135 is minus half of WATCH_WIDTH, so the watch's horizontal centre falls on x = 0
            // and its left half lies left of that edge.
            double xpos = -135;
            double ypos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            AbsoluteLayout.SetLayoutFlags(this.mWatchView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(this.mWatchView,
                                           new Rectangle(xpos, ypos, WATCH_WIDTH, WATCH_HEIGHT));

            // Created empty here and filled by SetLabels, which would throw a
            // NullReferenceException if this step had not run.
            this.mDetailLabels = new System.Collections.Generic.Dictionary<LabelId, View>();

        }

        protected override void SetLabels()
        {
            // The first balloon's detail joins two resource strings with a newline before passing
            // them through ReplaceLineCode; the other three balloons take one string each.
            var balnAdjustResult = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_DetailView1Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = GarrezoAppPage.ReplaceLineCode("" +
                AppResources.guide_the_most_recently_time_adjust_result + "\n" +
                AppResources.guide_display_battery_level),
                DetailAutomationId = "ATLabel_DetailView1Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            // All seven views are added to the Detail layout as they are created, before any
            // bounds are set; LayoutLabels assigns their positions later.
            mDetailLayouts[CateId.Detail].Children.Add(balnAdjustResult);
            var balnSmartPhoneTime = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = AppResources.guide_hold_0_5s_a,
                TitleAutomationId = "ATLabel_DetailView2Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = AppResources.guide_smartphone_time_position,
                DetailAutomationId = "ATLabel_DetailView2Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(balnSmartPhoneTime);
            var balnGPSTime = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = AppResources.guide_hold_1_5s_a,
                TitleAutomationId = "ATLabel_DetailView3Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = AppResources.guide_gps_time,
                DetailAutomationId = "ATLabel_DetailView3Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(balnGPSTime);
            var balnGPSTimePos = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_DetailView4Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = AppResources.guide_gps_time_position,
                DetailAutomationId = "ATLabel_DetailView4Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(balnGPSTimePos);
            // The dot-line image is stored under BlnGPSLine and placed by LayoutLabels in the
            // indent to the left of the fourth balloon.
            var balnGPSLine = new DordarioImage
            {
                Source = "qx_mj3_guide_line_detai_dot"
            };
            mDetailLayouts[CateId.Detail].Children.Add(balnGPSLine);
            var lblDescription1 = new DordarioLabel
            {
                Text = AppResources.guide_adjust_the_time_using_the_watch_button_operation,
                AutomationId = "ATLabel_DetailLabel1",
                Style = GuideStyle.GuideDescriptionStyle(),
                TextColor = Color.White,
            };
            mDetailLayouts[CateId.Detail].Children.Add(lblDescription1);
            // Two strings joined by a newline, and only this label sets MaxLines, so it can wrap
            // over many lines.
            var lblDescription2 = new DordarioLabel
            {
                Text = GarrezoAppPage.ReplaceLineCode("" +
                AppResources.press_and_hold_for_0_5_seconds + "\n" +
                AppResources.gps1_does_not_receive_position),
                AutomationId = "ATLabel_DetailLabel2",
                Style = GuideStyle.GuideDescriptionStyle(),
                TextColor = Color.White,
                MaxLines = 20
            };
            mDetailLayouts[CateId.Detail].Children.Add(lblDescription2);
            // A second SetLabels without a new dictionary from InitializeView would throw
            // ArgumentException on these duplicate keys.
            mDetailLabels.Add(LabelId.BlnAdjustResult, balnAdjustResult);
            mDetailLabels.Add(LabelId.BlnSmartPhoneTime, balnSmartPhoneTime);
            mDetailLabels.Add(LabelId.BlnGPSTime, balnGPSTime);
            mDetailLabels.Add(LabelId.BlnGPSTimePos, balnGPSTimePos);
            mDetailLabels.Add(LabelId.BlnGPSLine, balnGPSLine);
            mDetailLabels.Add(LabelId.LblDescription1, lblDescription1);
            mDetailLabels.Add(LabelId.LblDescription2, lblDescription2);
        }

        protected override void LayoutLabels()
        {
            //左側のラベルの配置:
            //出力: mDetailLabels;
            //mDetailLabels = {BlnAdjustResult, BlnSmartPhoneTime, BlnGPSTime,
            //                 BlnGPSTimePos, lblDescription1}の、
            //各要素の位置とサイズ、及び DetailView全体のサイズ。

            //BlnAdjustResultラベルは、ガイドの一番上に表示。その余白の大きさを決定:
            Point fromLeftTopPos = ToScreenPositonLeft(LINE_IMAGE_WIDTH, BALLOON_LEFT_MARGIN, GUIDE_LINE_TOP_MARGIN, 0, 0);
            // With aXOffset = 148, aX = 10 and aY = 18, the first balloon starts at x = 158, just
            // right of the line image, and 18 below the line image's top.
            double screenX = fromLeftTopPos.X;
            double screenY = fromLeftTopPos.Y;

            GuideBalloonView balnAdjustResult = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnAdjustResult);
            // Each balloon fills the content area up to BALLOON_RIGHT_MARGIN from its right edge;
            // for a content width of 360 that is 360 - 158 - 8 = 194.
            balnAdjustResult.SetWidth(App.Model.Navigation.ContentsArea.Width - screenX - BALLOON_RIGHT_MARGIN);
            // Read after SetWidth; it does not place this balloon but offsets the next one.
            double height = balnAdjustResult.GetHeight();
            AbsoluteLayout.SetLayoutFlags(balnAdjustResult, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balnAdjustResult,
                                           new Rectangle(screenX, screenY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            GuideBalloonView balnSmartPhoneTime = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnSmartPhoneTime);
            balnSmartPhoneTime.SetWidth(App.Model.Navigation.ContentsArea.Width - screenX - BALLOON_RIGHT_MARGIN);
            double height2 = balnSmartPhoneTime.GetHeight();
            // Each top is the previous top plus the previous balloon's height plus 20; a first
            // balloon of height 60 at y0 puts the second at y0 + 80.
            screenY = screenY + height + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(balnSmartPhoneTime, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balnSmartPhoneTime,
                                           new Rectangle(screenX, screenY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            GuideBalloonView balnGPSTime = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnGPSTime);
            balnGPSTime.SetWidth(App.Model.Navigation.ContentsArea.Width - screenX - BALLOON_RIGHT_MARGIN);
            double height3 = balnGPSTime.GetHeight();
            screenY = screenY + height2 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(balnGPSTime, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balnGPSTime,
                                           new Rectangle(screenX, screenY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            //4つ目のガイドは点線が付くので、余白を狭くして配置:
            GuideBalloonView balnGPSTimePos = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnGPSTimePos);
            // The fourth balloon's x is 158 + 20 + 20 + 6 = 204, and its width shrinks by the same
            // 46 so its right edge still ends 8 from the content edge.
            double SCREEN_X = screenX + DOTLINE_MARGIN_LEFT + DOTLINE_WIDTH + DOTLINE_MARGIN_RIGHT;
            balnGPSTimePos.SetWidth(App.Model.Navigation.ContentsArea.Width - SCREEN_X - BALLOON_RIGHT_MARGIN);
            double height4 = balnGPSTimePos.GetHeight();
            screenY = screenY + height3 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(balnGPSTimePos, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balnGPSTimePos,
                                           new Rectangle(SCREEN_X, screenY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var line2 = (DordarioImage)mDetailLabels.GetValueOrDefault(LabelId.BlnGPSLine);
            // The dot line starts at x = 158 + 20 = 178 and, with width 20, ends at 198, leaving
            // the 6 of DOTLINE_MARGIN_RIGHT before the balloon at 204.
            double screenX2 = screenX + DOTLINE_MARGIN_LEFT;
            // Its top is 10 above the fourth balloon's top, because BALLOON_LEFT_MARGIN is
            // subtracted here as a vertical offset.
            double screenY2 = screenY - BALLOON_LEFT_MARGIN;
            AbsoluteLayout.SetLayoutFlags(line2, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(line2, new Rectangle(screenX2, screenY2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            DordarioLabel lblDescription1 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription1);
            // With WidthProportional, the width 1 means the full width of the layout while x and y
            // stay absolute; the text sits at y = 45 no matter where the balloons end.
            AbsoluteLayout.SetLayoutFlags(lblDescription1, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(lblDescription1, new Rectangle(0,DESCRIPTION1_MARGIN_TOP, 1, AbsoluteLayout.AutoSize));

            var lblDescription2 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription2);
            // Works out to the line image top + 18 + 186 + 100, that is 304 below the line image
            // top; it ignores the balloon heights, so tall balloons do not push it down.
            screenY = fromLeftTopPos.Y + GUIDE_LINE_HEIGHT + DESCRIPTION2_MARGIN_TOP;
            AbsoluteLayout.SetLayoutFlags(lblDescription2, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(lblDescription2, new Rectangle(0, screenY, 1, AbsoluteLayout.AutoSize));

            // After this, a second LayoutLabels call fails on its first lookup, and SetLabels
            // fails too unless InitializeView creates a new dictionary first.
            mDetailLabels = null;
        }

        /// <summary>
        /// 針のある、左側の画像上の位置から、物理座標に変換する。
        /// </summary>
        /// <returns>物理座標上の位置</returns>
        /// <param name="aXOffset">左上の画像のオフセット座標</param>
        /// <param name="aX">仮想Xの座標</param>
        /// <param name="aY">仮想Yの座標</param>
        /// <param name="aSizeWidth">画像のサイズ: WIDTH</param>
        /// <param name="aSizeHeight">画像のサイズ: HEIGHT</param>
        private Point ToScreenPositonLeft(double aXOffset, double aX, double aY, double aSizeWidth, double aSizeHeight)
        {
            // 水平方向: 左上の画像のオフセットを足せばいい。
            double screenXPos = aXOffset + aX;

            // 垂直方向: overview要素の上端の位置 + aY.
            double overviewTopYPos = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT);
            // Only the vertical position uses the line image's top; X needs no bar correction,
            // since CalcWatchTopYpos adjusts only Y.
            double screenYPos = overviewTopYPos + aY;

            return new Point(screenXPos, screenYPos);
        }
    }
}
