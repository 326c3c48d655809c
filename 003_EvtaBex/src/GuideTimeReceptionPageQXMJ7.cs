/*
 * Builds the time-reception guide page for the QXMJ7 watch: a watch image and a line image centred
 * on one vertical point, plus four explanation balloons and a note label stacked below them.
 * InitializeView describes the single Detail category and places the watch. SetLabels creates the
 * five text views, adds them to the Detail layout and records them in mDetailLabels. LayoutLabels
 * reads that map back to position each view below the previous one by its measured height, then
 * clears the map.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;
using static EvtaBex.GuideCategoryPage;

namespace EvtaBex
{
    class GuideTimeReceptionPageQXMJ7 : GuideSubPage
    {
        /// <summary>
        /// Vertical centre shared by the watch and the line image; CalcWatchTopYpos turns it into a
        /// top edge for each height.
        /// </summary>
        private const double WATCH_CENTER_ABSOLUTE_Y = 177;
        private const double WATCH_WIDTH = 270;
        private const double WATCH_HEIGHT = 420;

        /// <summary>
        /// Returned as-is by DetailViewHeight.
        /// </summary>
        private const double DETAIL_VIEW_HEIGHT = 462.00000000000006;

        private const double LINE_IMAGE_WIDTH = 270;
        private const double LINE_IMAGE_HEIGHT = 320;

        /// <summary>
        /// Offset from the horizontal centre of the content area to the left edge of every text
        /// block; for example, a 375-wide area gives x = 187.5 - 120 = 67.5.
        /// </summary>
        private const double DESCRIPTION_MARGIN_LEFT = -120;
        private const double DESCRIPTION_MARGIN_TOP = 10;
        /// <summary>
        /// Gap added below each text block before the next, except after the second balloon, which
        /// uses 5.
        /// </summary>
        private const double DESCRIPTION_MARGIN_INTER = 20;

        /// <summary>
        /// Keys for mDetailLabels: four balloon views and one plain label. SetLabels adds each key
        /// exactly once, and LayoutLabels casts each value back to its concrete type.
        /// </summary>
        private enum LabelId
        {
            BlnShortPress = 0,
            BlnHold05,
            BlnHold25,
            BlnHold5,
            LblDescription,
        }

        /// <summary>
        /// Created empty in InitializeView, filled in SetLabels and set to null at the end of
        /// LayoutLabels, so it holds views only between those calls.
        /// </summary>
        private Dictionary<LabelId, View> mDetailLabels;

        /// <summary>
        /// A static list holding only the Detail category; Categories hands out this same instance
        /// to every page.
        /// </summary>
        private static readonly List<CateId> mCategories = new List<CateId>()
        {
            CateId.Detail
        };

        protected override string ScreenNameForAnalytics => EvtaBex.Resx.ScreenNameResources.guide_time_adjustment;

        /// <summary>
        /// Converts an absolute centre y into a top y below the status and navigation bars by
        /// subtracting half the height and both bar heights. With centre 177, the 320-high line
        /// image gives 17 and the 420-high watch gives -33, each before the bar heights are
        /// subtracted, so both images share the same centre.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }

        public GuideTimeReceptionPageQXMJ7()
            : base()
        {
        }

        #region CategoryオブジェクトGetterをオーバーライド

        protected override List<CateId> Categories()
        {
            return mCategories;
        }

        #endregion Categoryオブジェクトをオーバーライド

        #region 1. 詳細切り替え画面高の調整

        /// <summary>
        ///  詳細切り替え画面の高さ
        /// </summary>
        /// <returns></returns>
        protected override double DetailViewHeight()
        {
            return DETAIL_VIEW_HEIGHT;
        }

        #endregion 詳細切り替え画面高の調整

        /// <summary>
        /// The line image sits at proportional x 0.5, so it is centred horizontally; its y, width
        /// and height stay absolute.
        /// </summary>
        protected override void InitializeView()
        {
            // 時刻合わせ
            Title = EvtaBex.Resx.AppResources.guide_time_adjustment;

            StatusBarBackgroundVisible = true;

            // カテゴリごとのコンテンツ作成
            mGuideContent = new Dictionary<CateId, GuideContent>
            {
                // 時刻合わせタブ ライン画像
                { CateId.Detail, new GuideContent
                    {
                        CategoryName="",
                        ImageSourceName="qx_mj7_guide_line_detai_jushin",
                        ImagePosX=0.5, ImagePosY=CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT), ImageWidth=LINE_IMAGE_WIDTH, ImageHeight=LINE_IMAGE_HEIGHT,
                        LayoutFlags=AbsoluteLayoutFlags.XProportional,
                    }
                }
            };

            // ウォッチ
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ7, WatchView.WatchMode.GuideDetail_TimeRecept);
            // The watch uses the same centre y as the line image but its own 420 height, so its
            // top is 50 units higher than the line image's top.
            double watchTop = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, watchTop, WATCH_WIDTH, WATCH_HEIGHT));

            // Must exist before SetLabels runs, which adds into it; Dictionary.Add throws on a
            // repeated key.
            mDetailLabels = new Dictionary<LabelId, View>();
        }

        /// <summary>
        /// 文言ラベルの設定
        /// </summary>
        protected override void SetLabels()
        {
            // [詳細]ラベル1
            GuideBalloonView lblDesc1 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = EvtaBex.Resx.AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_DetailView1Title",
                TitleHorizontalOptions = LayoutOptions.Start,

                Detail = EvtaBex.Resx.AppResources.guide_the_most_recently_time_adjust_result_2,
                DetailAutomationId = "ATLabel_DetailView1Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            // Each view is added to the Detail layout here for display, and also recorded in
            // mDetailLabels at the end so LayoutLabels can position it.
            mDetailLayouts[CateId.Detail].Children.Add(lblDesc1);

            // [詳細]ラベル2
            GuideBalloonView lblDesc2 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = EvtaBex.Resx.AppResources.guide_hold_0_5s,
                TitleAutomationId = "ATLabel_DetailView2Title",
                TitleHorizontalOptions = LayoutOptions.Start,

                Detail = EvtaBex.Resx.AppResources.guide_time_adjustment_smaetphone_position_c,
                DetailAutomationId = "ATLabel_DetailView2Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(lblDesc2);

            // [詳細]ラベル3
            GuideBalloonView lblDesc3 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = EvtaBex.Resx.AppResources.guide_hold_2_5s_a,
                TitleAutomationId = "ATLabel_DetailView3Title",
                TitleHorizontalOptions = LayoutOptions.Start,

                Detail = EvtaBex.Resx.AppResources.guide_connection,
                DetailAutomationId = "ATLabel_DetailView3Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(lblDesc3);

            // [詳細]ラベル4
            GuideBalloonView lblDesc4 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = EvtaBex.Resx.AppResources.guide_hold_5s_a,
                TitleAutomationId = "ATLabel_DetailView4Title",
                TitleHorizontalOptions = LayoutOptions.Start,

                Detail = EvtaBex.Resx.AppResources.guide_phone_finder,
                DetailAutomationId = "ATLabel_DetailView4Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(lblDesc4);

            // [詳細]説明文
            DordarioLabel lblDescription = new DordarioLabel
            {
                Text = GarrezoAppPage.ReplaceLineCode(EvtaBex.Resx.AppResources.guide_when_not_paired + "\n     "
                    + EvtaBex.Resx.AppResources.guide_time_adjustment_radio_position_rc),
                AutomationId = "ATLabel_DetailLabel1",
                Style = GuideStyle.GuideLabelStyle(),
                FontSize = 9.5,
                LineSpacingExtra = 3,
                TextColor = Color.White,
            };
            // The note label joins the layout after the four balloons in the child list, although
            // LayoutLabels positions it third.
            mDetailLayouts[CateId.Detail].Children.Add(lblDescription);

            // Stores every view under its LabelId; LayoutLabels looks up all five, so each key has
            // to be present.
            mDetailLabels.Add(LabelId.BlnShortPress, lblDesc1);
            mDetailLabels.Add(LabelId.BlnHold05, lblDesc2);
            mDetailLabels.Add(LabelId.BlnHold25, lblDesc3);
            mDetailLabels.Add(LabelId.BlnHold5, lblDesc4);
            mDetailLabels.Add(LabelId.LblDescription, lblDescription);
        }

        /// <summary>
        /// Stacks the views top-down from a running yMessage. Each step adds the previous view's
        /// measured height plus a gap, and all five views share the x offset from the centre. The
        /// order is short press, hold 0.5s, note label, hold 2.5s, hold 5s.
        /// </summary>
        protected override void LayoutLabels()
        {
            IDependencyUtils depUtils = DependencyService.Get<IDependencyUtils>();

            // The horizontal centre comes from the navigation contents area width, not from this
            // page's own width.
            Rectangle area = App.Model.Navigation.ContentsArea;
            double centerX = area.Width / 2;

            // ウォッチ表示文言の横座標
            double xMessage = centerX + DESCRIPTION_MARGIN_LEFT;
            // Passing height 0 gives the bare centre minus the bars; adding half the line-image
            // height (160) gives its bottom edge, 337 before the bars are subtracted.
            double yMessage = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, 0) + LINE_IMAGE_HEIGHT / 2;

            // [詳細]説明文1
            GuideBalloonView lblDescription1 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnShortPress);
            double h1 = lblDescription1.GetHeight();
            // The first balloon starts 10 below the line image's bottom edge.
            yMessage += DESCRIPTION_MARGIN_TOP;
            AbsoluteLayout.SetLayoutFlags(lblDescription1, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblDescription1, new Rectangle(xMessage, yMessage, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // [詳細]説明文2
            GuideBalloonView lblDescription2 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnHold05);
            double h2 = lblDescription2.GetHeight();
            // The running y moves down by the first balloon's measured height plus the 20 gap.
            yMessage += h1 + DESCRIPTION_MARGIN_INTER;
            AbsoluteLayout.SetLayoutFlags(lblDescription2, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblDescription2, new Rectangle(xMessage, yMessage, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // [詳細]説明文3
            DordarioLabel casioLabelDescription = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription);
            // The plain label is measured through the platform dependency service rather than the
            // balloon's own GetHeight.
            double h3 = depUtils.GetHeight2(casioLabelDescription, -1);
            // Only 5, not DESCRIPTION_MARGIN_INTER, separates the second balloon from the note
            // label.
            yMessage += h2 + 5;
            AbsoluteLayout.SetLayoutFlags(casioLabelDescription, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(casioLabelDescription, new Rectangle(xMessage, yMessage, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // [詳細]説明文4
            GuideBalloonView lblDescription4 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnHold25);
            double h4 = lblDescription4.GetHeight();
            // The hold 2.5s balloon goes below the note label, using the note label's measured
            // height.
            yMessage += h3 + DESCRIPTION_MARGIN_INTER;
            AbsoluteLayout.SetLayoutFlags(lblDescription4, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblDescription4, new Rectangle(xMessage, yMessage, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // [詳細]説明文5
            GuideBalloonView lblDescription5 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnHold5);
            double h5 = lblDescription5.GetHeight();
            yMessage += h4 + DESCRIPTION_MARGIN_INTER;
            AbsoluteLayout.SetLayoutFlags(lblDescription5, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(lblDescription5, new Rectangle(xMessage, yMessage, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Clears the map after layout, so a later LayoutLabels call needs SetLabels to have
            // run again.
            mDetailLabels = null;
        }
    }
}
