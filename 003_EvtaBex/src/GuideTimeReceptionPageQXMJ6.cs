/*
 * Builds the QXMJ6 time-adjustment guide page by filling in the hooks of GuideSubPage: one Detail
 * category, a guide-line image, a watch view, four balloons and two description labels.
 * InitializeView sets up the content map, places the watch and creates an empty mDetailLabels.
 * SetLabels adds each view to the Detail layout and records it in mDetailLabels. LayoutLabels
 * reads the views back, stacks the balloons down from the guide-line tip and sets the content
 * height. Because all three share mDetailLabels, they must run in that order, and LayoutLabels
 * clears the dictionary when it finishes.
 */
using System.Collections.Generic;

using DORDARIO_UI_Kit;
using Xamarin.Forms;
using static EvtaBex.GuideCategoryPage;

namespace EvtaBex
{
    /// <summary>
    /// 「時差・時間の合わせ方」ガイド表示ページ(QXMJ6)
    /// <para>
    /// GuideSubPageを継承し、
    /// 「時差・時間の合わせ方」ガイドに表示するアイテムの初期化、
    /// およびそれらの配置を行う。
    /// </para>
    /// </summary>
    internal class GuideTimeReceptionPageQXMJ6 : GuideSubPage
    {
        // 吹き出しのタイプ。
        private enum LabelId
        {
            /// <summary>
            /// Keys for mDetailLabels. The four balloon keys are placed top to bottom in this order
            /// by LayoutLabels; the two label keys are the description texts.
            /// </summary>
            BlnAdjustResult,    // 短押し：前回の時刻校正結果
            BlnSmartPhoneTime,  // 0.5秒以上押す：スマートフォンの時刻合わせ
            BlnRadioTime,       // 1.5秒以上押す：電波受信
            BlnPhoneFinder,     // 4.5秒以上押す：PHONE FINDER

            LblDescription1,    // 説明１
            LblDescription2     // 説明２
        }

        // ガイド詳細部分の表示要素
        private Dictionary<LabelId, View> mDetailLabels;

        // ガイドしたい要素を、ガイド効果画面の上からどれくらい離した位置に表示するかを表す。
        private const double WATCH_CENTER_ABSOLUTE_Y = 256;
        /// <summary>
        /// ガイド詳細時計表示の幅
        /// </summary>
        private const double WATCH_WIDTH = 270;
        /// <summary>
        /// ガイド詳細時計表示の高さ
        /// </summary>
        private const double WATCH_HEIGHT = 420;
        /// <summary>
        /// ガイド詳細部分(QXMJ6)の高さ
        /// </summary>
        private const double DETAIL_VIEW_HEIGHT = 462.00000000000006;
        /// <summary>
        /// 機能説明画像の横幅
        /// </summary>
        private const double LINE_IMAGE_WIDTH = 294;
        /// <summary>
        /// 機能説明画像の高さ
        /// </summary>
        private const double LINE_IMAGE_HEIGHT = 210;
        /// <summary>
        /// ガイド線の上端マージン
        /// </summary>
        private const double GUIDE_LINE_TOP_MARGIN = 18;
        /// <summary>
        /// 吹き出しの左端マージン
        /// </summary>
        private const double BALLOON_LEFT_MARGIN = 10;
        /// <summary>
        /// 吹き出しの右端マージン
        /// </summary>
        private const double BALLOON_RIGHT_MARGIN = 8;
        /// <summary>
        /// 吹き出し間のマージン
        /// </summary>
        private const double BALLOON_INTER_MARGIN = 20;
        /// <summary>
        /// 説明文１の上端のマージン
        /// </summary>
        private const double DESCRIPTION1_MARGIN_TOP = 45;
        /// <summary>
        /// 説明文２の上端のマージン
        /// </summary>
        private const double DESCRIPTION2_MARGIN_TOP = 100;

        // カテゴリーID（「時差・時間の合わせ方」(QXMJ6)は詳細ガイドのみのリストを作る）
        private static readonly List<CateId> mCategories = new List<CateId>
        {
            CateId.Detail,  // 詳細
        };

        /// <summary>
        /// Screen name sent to analytics for this page, read from the screen-name resource strings.
        /// </summary>
        protected override string ScreenNameForAnalytics => Resx.ScreenNameResources.guide_time_adjustment;

        /// <summary>
        /// 「時差・時間の合わせ方」ページ(QXMJ6)を生成する
        /// </summary>
        public GuideTimeReceptionPageQXMJ6()
        {
        }

        /// <summary>
        /// 起動ガイド部分の高さを取得する
        /// </summary>
        /// <returns>起動ガイド部分の高さ</returns>
        protected override double DetailViewHeight()
        {
            // The detail part keeps this fixed height. mGuideContentLayout.HeightRequest, by
            // contrast, is computed in LayoutLabels from the measured views.
            return DETAIL_VIEW_HEIGHT;
        }

        /// <summary>
        /// カテゴリーを定義する
        /// </summary>
        /// <returns>カテゴリーID一覧</returns>
        protected override List<CateId> Categories()
        {
            // Returns the shared static list that holds only CateId.Detail, so this page has a
            // single category. The same list instance is returned on every call.
            return mCategories;
        }

        /// <summary>
        /// 画面の初期化を行う
        /// </summary>
        protected override void InitializeView()
        {
            Title = Resx.AppResources.guide_time_adjustment;
            StatusBarBackgroundVisible = true;

            // mGuideContent has one entry, for Detail. With LayoutLabels set to None, the position
            // and size are plain units rather than proportions. ImagePosX = -294/2 = -147, which
            // is half the image to the left of x = 0. ImagePosY = 256 - 210/2 = 151, less both bar
            // heights, so the image is vertically centered on WATCH_CENTER_ABSOLUTE_Y.
            mGuideContent = new Dictionary<CateId, GuideContent>
            {
                {   // 詳細
                    CateId.Detail,
                    new GuideContent()
                    {
                        // ※CategoryNameは未使用なのでダミー。
                        CategoryName    = "",
                        // ※画面の中央に配置する。
                        ImageSourceName = "qx_mj6_guide_line_detai_jushin",
                        ImagePosX       = -LINE_IMAGE_WIDTH / 2,
                        ImagePosY       = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT),
                        ImageWidth      = LINE_IMAGE_WIDTH,
                        ImageHeight     = LINE_IMAGE_HEIGHT,
                        LayoutFlags     = AbsoluteLayoutFlags.None,
                    }
                },
            };

            // 時計を表示する
            var watchModel = SyraZo.WatchConstants.WatchModel.QXMJ6;
            // The watch is created in the guide-detail time-reception mode and then given a fixed
            // 270 x 420 box.
            this.mWatchView = WatchView.Create(watchModel, WatchView.WatchMode.GuideDetail_TimeRecept);
            var left = -WATCH_WIDTH / 2;
            // Uses the same centering rule as the image: 256 - 420/2 = 46 before the bar heights
            // are subtracted. The watch and the guide-line image therefore share a vertical
            // center.
            var top = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT);
            // With no proportional flags, the watch sits at left -135 (half its width), at the
            // computed top, with its full size.
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(left, top, WATCH_WIDTH, WATCH_HEIGHT));

            // Created empty here. SetLabels fills it and LayoutLabels reads it, so both depend on
            // this method having run first.
            mDetailLabels = new Dictionary<LabelId, View>();
        }
        /// <summary>
        /// Turns a vertical center, measured from the top of the guide effect screen, into the top
        /// edge of an item of height aHeight. It then subtracts the status and navigation bar
        /// heights. For the watch: 256 - 420/2 = 46, minus both bars.
        /// </summary>
        private static double CalcWatchTopYpos(double aCenterY, double aHeight)
        {
            return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
        }

        /// <summary>
        /// 表示要素（ラベル）を作成する
        /// <para>
        /// ガイドに表示する表示要素を
        /// ガイド効果カテゴリーごとに作成し、
        /// mGuideContentに反映する
        /// </para>
        /// </summary>
        protected override void SetLabels()
        {
            // 吹き出しを生成する
            var balloon1 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = Resx.AppResources.guide_short_press,
                TitleAutomationId = "ATLabel_DetailView1Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = Resx.AppResources.guide_the_most_recently_time_adjust_result,
                DetailAutomationId = "ATLabel_DetailView1Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            // Adding to mDetailLayouts[CateId.Detail] makes the balloon a child of the Detail
            // layout. Its position is set later, in LayoutLabels.
            mDetailLayouts[CateId.Detail].Children.Add(balloon1);

            // Balloons 2 to 4 repeat balloon1's setup and differ only in their texts and
            // automation ids. All titles and details are start-aligned.
            var balloon2 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = Resx.AppResources.guide_hold_0_5s_a,
                TitleAutomationId = "ATLabel_DetailView2Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = Resx.AppResources.guide_smartphone_time_position,
                DetailAutomationId = "ATLabel_DetailView2Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(balloon2);

            var balloon3 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = Resx.AppResources.guide_hold_1_5s_c,
                TitleAutomationId = "ATLabel_DetailView3Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = Resx.AppResources.guide_radio_signal,
                DetailAutomationId = "ATLabel_DetailView3Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(balloon3);

            var balloon4 = new GuideBalloonView(GuideBalloonView.WinType.TitleAndLinkNone)
            {
                Title = Resx.AppResources.guide_hold_4_5s_a,
                TitleAutomationId = "ATLabel_DetailView4Title",
                TitleHorizontalOptions = LayoutOptions.Start,
                Detail = Resx.AppResources.guide_phone_finder,
                DetailAutomationId = "ATLabel_DetailView4Detail",
                DetailHorizontalOptions = LayoutOptions.Start,
                DetailHorizontalAlignment = TextAlignment.Start,
            };
            mDetailLayouts[CateId.Detail].Children.Add(balloon4);

            // Both description labels use the shared guide description style with white text. Only
            // description2 raises MaxLines, to 20.
            var description1 = new DordarioLabel()
            {
                AutomationId = "ATLabel_DetailLabel1",
                Text = Resx.AppResources.guide_adjust_the_time_using_the_watch_button_operation,
                Style = GuideStyle.GuideDescriptionStyle(),
                TextColor = Xamarin.Forms.Color.White,
            };
            mDetailLayouts[CateId.Detail].Children.Add(description1);

            var description2 = new DordarioLabel()
            {
                AutomationId = "ATLabel_DetailLabel2",
                Text = Resx.AppResources.press_and_hold_for_0_5_seconds_radio,
                Style = GuideStyle.GuideDescriptionStyle(),
                TextColor = Xamarin.Forms.Color.White,
                MaxLines = 20,
            };
            mDetailLayouts[CateId.Detail].Children.Add(description2);

            // 後でQX_MJ6で必要な要素として辞書に保持。
            mDetailLabels.Add(LabelId.BlnAdjustResult, balloon1);
            // Dictionary.Add throws on a repeated key, so each LabelId can be added only once per
            // dictionary.
            mDetailLabels.Add(LabelId.BlnSmartPhoneTime, balloon2);
            mDetailLabels.Add(LabelId.BlnRadioTime, balloon3);
            mDetailLabels.Add(LabelId.BlnPhoneFinder, balloon4);
            mDetailLabels.Add(LabelId.LblDescription1, description1);
            mDetailLabels.Add(LabelId.LblDescription2, description2);

        }

        /// <summary>
        /// ガイドの部品を画面上に配置する
        /// </summary>
        protected override void LayoutLabels()
        {
            // helper is used only once, below, to measure description2's height at sizeWidth.
            var helper = DependencyService.Get<IDependencyUtils>();

            // 吹き出し領域の反映
            //---------------------------------------
            // ガイド線の矢じり先端座標を取得
            Point guideLineTipPoint = ToScreenPositonLeft(LINE_IMAGE_WIDTH / 2, BALLOON_LEFT_MARGIN, GUIDE_LINE_TOP_MARGIN, 0, 0);
            // The arrow tip is at x = 147 + 10 = 157 and y = 18 below the guide-line image's top
            // (151 less the bar heights). The first balloon starts at that point.
            double xpos = guideLineTipPoint.X;
            double ypos = guideLineTipPoint.Y;

            // 画面左右いっぱいに吹き出しを配置する。
            double sizeWidth = App.Model.Navigation.ContentsArea.Width - xpos - BALLOON_RIGHT_MARGIN;

            // 吹き出し表示_詳細1
            var balloon1 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnAdjustResult);
            // sizeWidth is the content-area width minus the tip x and the 8-unit right margin,
            // e.g. 375 - 157 - 8 = 210. SetWidth runs before GetHeight so the height is read at
            // the width actually used.
            balloon1.SetWidth(sizeWidth);
            var height1 = balloon1.GetHeight();
            AbsoluteLayout.SetLayoutFlags(balloon1, AbsoluteLayoutFlags.None);
            // AutoSize keeps the size the balloon set for itself; only its top-left corner is
            // fixed here.
            AbsoluteLayout.SetLayoutBounds(balloon1, new Rectangle(xpos, ypos, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 吹き出し表示_詳細2
            var balloon2 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnSmartPhoneTime);
            balloon2.SetWidth(sizeWidth);
            var height2 = balloon2.GetHeight();
            // Each following balloon starts below the previous one plus a 20-unit gap. For
            // example, a first balloon at ypos 100 with height 60 puts the second at 180.
            ypos += height1 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(balloon2, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloon2, new Rectangle(xpos, ypos, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 吹き出し表示_詳細3
            var balloon3 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnRadioTime);
            balloon3.SetWidth(sizeWidth);
            var height3 = balloon3.GetHeight();
            ypos += height2 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(balloon3, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloon3, new Rectangle(xpos, ypos, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 吹き出し表示_詳細4
            var balloon4 = (GuideBalloonView)mDetailLabels.GetValueOrDefault(LabelId.BlnPhoneFinder);
            balloon4.SetWidth(sizeWidth);
            var height4 = balloon4.GetHeight();
            // ypos is advanced before SetLayoutBounds, so after this step it holds balloon4's top,
            // which description2's position builds on.
            ypos += height3 + BALLOON_INTER_MARGIN;
            AbsoluteLayout.SetLayoutFlags(balloon4, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(balloon4, new Rectangle(xpos, ypos, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 説明文１の反映
            //------------------------------
            var descriptoin1 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription1);
            // WidthProportional with width 1 stretches description1 across the whole layout from x
            // 0. Its top is a fixed 45 units and does not depend on ypos.
            AbsoluteLayout.SetLayoutFlags(descriptoin1, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(descriptoin1, new Rectangle(0, DESCRIPTION1_MARGIN_TOP, 1, AbsoluteLayout.AutoSize));

            // 説明文２の反映
            //------------------------------
            var description2 = (DordarioLabel)mDetailLabels.GetValueOrDefault(LabelId.LblDescription2);
            // description2 starts 100 units below balloon4's bottom edge.
            ypos += height4 + DESCRIPTION2_MARGIN_TOP;
            // This height is used only for the total content height below; the label itself is
            // laid out with AutoSize height.
            var height5 = helper.GetHeight2(description2, sizeWidth);
           
            AbsoluteLayout.SetLayoutFlags(description2, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(description2, new Rectangle(0, ypos, 1, AbsoluteLayout.AutoSize));

            // The content bottom is description2's top plus its height plus a 30-unit gap; e.g.
            // top 600 and height 80 give 710.
            double guideContentBottom = ypos + height5 + 30;

            // HeightRequest makes the guide content tall enough to contain description2.
            mGuideContentLayout.HeightRequest = guideContentBottom;
            // Only the dictionary is released; the views stay children of the Detail layout.
            // Another layout pass needs InitializeView and SetLabels to run again first.
            mDetailLabels = null;
        }

        /// <summary>
        /// ガイド線の矢印先端座標（左側）<br/>
        /// ※ガイド線の情報で計算する。
        /// </summary>
        /// <param name="aXOffset">ガイド線画像左上座標</param>
        /// <param name="aX">矢印先端座標オフセットX</param>
        /// <param name="aY">矢印先端座標オフセットY</param>
        /// <param name="aSizeWidth">表示ビュー幅</param>
        /// <param name="aSizeHeight">表示ビュー高さ</param>
        /// <returns>Point：矢印先端：ガイド効果画面の左上からのオフセット</returns>
        private Point ToScreenPositonLeft(double aXOffset, double aX, double aY, double aSizeWidth, double aSizeHeight)
        {
            var imageTop = CalcWatchTopYpos(WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT);
            // The tip is (aXOffset + aX, imageTop + aY). imageTop uses the same formula as
            // ImagePosY in InitializeView, so the tip follows the drawn guide-line image.
            return new Point(aXOffset + aX, imageTop + aY);
        }
    }
}
