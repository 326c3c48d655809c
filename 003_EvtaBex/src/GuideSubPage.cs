/*
 * Builds a scrollable guide page from per-category content and leaves the labels and their
 * placement to subclasses. The constructor runs InitializePage, which steps through a fixed order.
 * First it calls the subclass's InitializeView, where the watch view and content dictionary are
 * supplied through the setters. Then it builds an AbsoluteLayout holding the optional watch view
 * and one detail layout per category from Categories(), and calls SetLabels. Last, it makes the
 * ScrollView the page content and calls LayoutLabels. Per-category background images are reachable
 * through DetailBackground only during SetLabels and LayoutLabels.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using DORDARIO_UI_Kit;


namespace EvtaBex
{
    abstract class GuideSubPage : GarrezoAppPage
    {
        protected override string ScreenNameForAnalytics => string.Empty;

        // 各UI要素
        protected Dictionary<GuideCategoryPage.CateId, GuideCategoryPage.GuideContent> mGuideContent = null;

        // 時計画像
        protected WatchView mWatchView = null;

        // ベース
        Layout mBaseLayout = null;

        // コンテンツエリア
        protected AbsoluteLayout mGuideContentLayout = null;

        // 各説明レイアウト
        protected Dictionary<GuideCategoryPage.CateId, AbsoluteLayout> mDetailLayouts = null;
        /// <summary>
        /// Maps each category to its background image; it exists only while InitializePage runs and
        /// is set to null afterwards, so DetailBackground() returns null once construction ends.
        /// </summary>
        Dictionary<GuideCategoryPage.CateId, View>    mDetailBackground = null;
        /// <summary>
        /// Holds the image of the last category that had one, so GuideImage() returns a single
        /// reference, not one per category.
        /// </summary>
        DordarioImage                                    mBackgroundImage = null;

        //=============================================================================
        // 派生クラスで実装
        protected abstract void SetLabels();
        protected abstract void LayoutLabels();
        protected abstract void InitializeView();
        protected abstract List<GuideCategoryPage.CateId> Categories();
        protected abstract double DetailViewHeight();

        //=============================================================================
        /**
         * コンストラクタ
         */
        public GuideSubPage()
        {
            // This runs before any derived constructor body, so the abstract members called from
            // here cannot rely on state set in a derived constructor.
            InitializePage();
        }

        //=============================================================================
        /**
         * 初期化処理
         *
         * I/F仕様に記載のある "画面表示" 要素以外の初期化処理
         */
        void InitializePage()
        {
            mDetailLayouts = new Dictionary<GuideCategoryPage.CateId, AbsoluteLayout>();
            mDetailBackground = new Dictionary<GuideCategoryPage.CateId, View>();
            // This must come before InitializeContentLayout, which reads mWatchView and
            // mGuideContent that the subclass supplies here; a null mGuideContent makes the
            // per-category lookup throw.
            InitializeView();
            mBaseLayout = InitializeContentLayout();

            // これが最後の初期化処理であること
            this.Content = mBaseLayout;

            // ラベルのレイアウト
            LayoutLabels();

            // After LayoutLabels no further use of the background map happens here, so it is
            // released; later calls to DetailBackground() see null.
            mDetailBackground = null;
        }

        //-----------------------------------------------------------------------------
        Layout InitializeContentLayout()
        {
            mGuideContentLayout = new AbsoluteLayout();

            // 時計表示
            if (null != mWatchView)
                mGuideContentLayout.Children.Add(mWatchView);

            // カテゴリ毎の説明
            foreach(GuideCategoryPage.CateId cate_id in Categories()) {
                // 共通部分の設定
                AbsoluteLayout detail_layout = new AbsoluteLayout();
                // Dictionary.Add throws on a duplicate key, so Categories() must list each id
                // once.
                mDetailLayouts.Add(cate_id, detail_layout);

                // 個別情報
                GuideCategoryPage.GuideContent content = mGuideContent.GetValueOrDefault(cate_id);
                // A category with no image source gets an empty detail layout and no entry in the
                // background map.
                if (null != content.ImageSourceName) {
                    mBackgroundImage = new DordarioImage
                    {
                        Source = content.ImageSourceName,
                    };
                    AbsoluteLayout.SetLayoutBounds(mBackgroundImage, new Xamarin.Forms.Rectangle(content.ImagePosX, content.ImagePosY, content.ImageWidth, content.ImageHeight));
                    AbsoluteLayout.SetLayoutFlags(mBackgroundImage, content.LayoutFlags);

                    detail_layout.Children.Add(mBackgroundImage);
                    mDetailBackground.Add(cate_id, mBackgroundImage);
                }

                // Position 0,0 and width 1 are proportional, so every detail layout starts at the
                // top-left and spans the full width. The height from DetailViewHeight() stays
                // absolute: a value of 200 gives a strip 200 units tall.
                AbsoluteLayout.SetLayoutBounds(detail_layout, new Rectangle(0, 0, 1, DetailViewHeight()));
                AbsoluteLayout.SetLayoutFlags(detail_layout, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);


                mGuideContentLayout.Children.Add(detail_layout);
            }

            // Runs after every detail layout exists, so subclasses can fill them through
            // mDetailLayouts and the background map.
            SetLabels();

            var sv = new ScrollView
            {
                Content = mGuideContentLayout
            };
            return sv;
        }



        //=============================================================================
        // SetXXX
        protected void SetWatchView(WatchView aWatchView) => mWatchView = aWatchView;
        protected void SetGuideContent(Dictionary<GuideCategoryPage.CateId, GuideCategoryPage.GuideContent> aGuideContent) => mGuideContent = aGuideContent;

        //=============================================================================
        // getters
        protected Dictionary<GuideCategoryPage.CateId, AbsoluteLayout> DetailLayouts() => mDetailLayouts;
        protected Dictionary<GuideCategoryPage.CateId, View> DetailBackground() => mDetailBackground;
        protected DordarioImage GuideImage() => mBackgroundImage;

        /// <summary>
        /// A null next page means go back one level; any other page is pushed on top of the
        /// navigation stack.
        /// </summary>
        protected void OnTapAction(DordarioCompoundControl tapped_control, DordarioContentPage next_page)
        {
            if ( null == next_page )
            {
                Navigation.Pop();
            }
            else
            {
                Navigation.Push(next_page);
            }
        }

        /// <summary>
        /// Fits an image to the content-area width while keeping its aspect ratio. With a 360-wide
        /// area and a 720×480 image, the height is 360 × 480 / 720 = 240. A zero image width gives
        /// an infinite or NaN height.
        /// </summary>
        protected Size CalcImageSize(double aImageWidth, double aImageHeight)
        {
            Size image_size = default(Size);
            image_size.Width =  App.Model.Navigation.ContentsArea.Width;
            image_size.Height = image_size.Width * aImageHeight / aImageWidth;
            return image_size;
        }
        //=============================================================================
    }
}
