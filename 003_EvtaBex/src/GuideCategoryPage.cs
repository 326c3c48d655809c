/*
 * Builds a guide page that pairs a grid of category selector tiles with a scrollable detail area
 * holding one hidden layout, with an image, per category. Create picks a per-model subclass, which
 * supplies the categories, contents, grid size and heights through the abstract members; these run
 * inside the base constructor, before any subclass constructor body. Tapping a tile reaches
 * OnChangeButtonState through the radio group, and SwitchCategory then recolors the tiles, updates
 * the watch view and fades to the chosen detail layout. The static position helpers place items
 * relative to the horizontal center of the navigation content area and clamp them to an 8-unit
 * screen margin.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex {
    /// <summary>
    /// Acts as the radio group for its own category tiles, so each tile's state change is reported
    /// back to this page.
    /// </summary>
    internal abstract class GuideCategoryPage :GarrezoAppPage, IRadioGroupObserver {

        /// <summary>
        /// Names the category fade animation so a new switch can abort one still running.
        /// </summary>
        private static String ANIMATION_HANDLE = "ANIMATION_GUIDE_CATEGORY";

        /// <summary>
        /// Set only when leaving through the back action; OnDisappearingFinished then drops the
        /// views, while a page merely covered by a pushed page keeps them.
        /// </summary>
        private bool mIsBackToPrevPage = false;

        //--------------------------------------------------
	    // Member
        private ShowType mShowType;

        /// <summary>
        /// Not created here: InitializeView must fill it before InitializeContentLayout and
        /// CategoryBarLayout read it, with an entry for every category in Categories().
        /// </summary>
        protected Dictionary<CateId, GuideContent> mGuideContent;
        /// <summary>
        /// Optional; when a subclass sets it, it is added to the detail area before the category
        /// layouts, so those draw over it, and it is told the watch mode of each newly selected
        /// category.
        /// </summary>
        protected WatchView mWatchView = null;

	    /// <summary>
	    /// One layout per category inside the scrolled detail area; once a switch finishes only the
	    /// selected one stays visible.
	    /// </summary>
	    protected Dictionary<CateId, AbsoluteLayout> mDetailLayouts;
		/// <summary>
		/// Index into both Categories() and WatchModes(), so those two lists must keep the same
		/// order. Starts at 0, so the first category is shown on opening.
		/// </summary>
		protected int mCateSelectIndex = 0;
        protected Dictionary<CateId, DordarioLabel> mCategoryLabels;
        protected Dictionary<CateId, DordarioCheckboxContainer> mCategoryItems;
	    /// <summary>
	    /// Holds each category's image only while the page is built; InitializePage sets it to null
	    /// afterward, so later code must not read it.
	    /// </summary>
	    protected Dictionary<CateId, View> mDetailBackground;

        //--------------------------------------------------
        // Constant
        protected const double CATEGORY_V_SEPARATOR_WIDTH = 0.5;
        /// <summary>
        /// Separator thicknesses are absolute units, while their length is proportional to the bar.
        /// </summary>
        protected const double CATEGORY_H_SEPARATOR_HEIGHT = 0.5;
        /// <summary>
        /// Minimum gap kept between positioned items and the left or right screen edge.
        /// </summary>
        private const double SCREEN_MARGIN = 8.0;

        //=========================================================================================
        // Static Method

        #region "Create"
        /// <summary>
        /// 機種毎にGuideCategoryPageを分ける
        /// </summary>
        /// <param name="aWatchModel">A watch model.</param>
        public static GuideCategoryPage Create(WatchConstants.WatchModel aWatchModel, ShowType aShowType) {
            // Any model without its own case falls back to the QXMJ3 layout.
            switch (aWatchModel) {
            case WatchConstants.WatchModel.QXMJ3:         return new GuideCategoryPageQXMJ3(aShowType);
            case WatchConstants.WatchModel.QXMJ5:        return new GuideCategoryPageQXMJ5(aShowType);
            case WatchConstants.WatchModel.QXMJ6:       return new GuideCategoryPageQXMJ6(aShowType);
            case WatchConstants.WatchModel.QXMJ8:        return new GuideCategoryPageQXMJ8(aShowType);
            default:                                        return new GuideCategoryPageQXMJ3(aShowType);
            }
        }

        /// <summary>
        /// Opens as a pushed page, never as a slide-up modal.
        /// </summary>
        public static GuideCategoryPage Create(IWatch aWatch) {
            return Create(aWatch.WatchModel, ShowType.Push);
        }

        #endregion "Create"

        /// <summary>
        /// All page setup, including the calls to the subclass overrides, happens here.
        /// </summary>
        protected GuideCategoryPage(ShowType show_type) {
            InitializePage(show_type);
        }

        #region "Overriding Page life-cycle method"
        protected override void OnAppearingStarted() {
            base.OnAppearingStarted();
            Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
        }

        #endregion "Overriding Page life-cycle method"

        #region IRadioGroupObserver
        /// <summary>
        /// Finds which tile reported the change by scanning Categories(); that tile's position in
        /// the list becomes the new selection index, and SwitchCategory ignores it when it equals
        /// the current one.
        /// </summary>
        public void OnChangeButtonState(IRadioGroupProperty aCheckBox) {
            int index = -1;
            foreach (CateId key in Categories()) {
                if (aCheckBox.Equals(mCategoryItems[key])) {
                    index = Categories().IndexOf(key);
                }
            }
            SwitchCategory(index, true);
        }

        #endregion

        //=========================================================================================
        // Private Method
        private void InitializePage(ShowType show_type) {
            IDordarioTheme theme = App.Model.AppTheme();
            mShowType = show_type;
            Title = Resx.AppResources.guide;

            mCategoryLabels = new Dictionary<CateId, DordarioLabel>();
            mCategoryItems = new Dictionary<CateId, DordarioCheckboxContainer>();
            mDetailLayouts = new Dictionary<CateId, AbsoluteLayout>();
            mDetailBackground = new Dictionary<CateId, View>();

            // Must come first: it supplies mGuideContent and optionally mWatchView, which the
            // content layout built below depends on.
            InitializeView();

            // A slide-up modal shows a close icon in place of the default left image.
            if (mShowType == ShowType.ModalSlideUp) {
                NavigationBar.LeftImage = "cmn_btn_close_wh";
            }
            ///////////////////////////////////////////////////////////////////
            // Callback
            NavigationBar.LeftButtonTapped += NavigationBar_LeftButtonTapped;

            // SetLabels runs inside InitializeContentLayout, after the detail layouts exist;
            // LayoutLabels runs only once Content is set.
            Content = InitializeContentLayout();
            LayoutLabels();

            // Shows the initial category, index 0, at full opacity without a fade and hides the
            // rest.
            SwitchCategoryDetail(false);

            mDetailBackground = null;
        }

        /// <summary>
        /// Stacks the category bar above a scroll view whose content is an absolute layout holding
        /// the watch view and every per-category detail layout, then wraps the stack in an absolute
        /// layout sized to fill the page.
        /// </summary>
        private AbsoluteLayout InitializeContentLayout() {
            AbsoluteLayout CategoryBar = CategoryBarLayout();
            AbsoluteLayout DetailView = new AbsoluteLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            if ( mWatchView != null ) {
                DetailView.Children.Add(mWatchView);
            }

            // Each detail layout spans the full width proportionally but uses this absolute
            // height, so all categories share one scrollable height.
            double vHeight = DetailViewHeight();
            foreach (CateId key in Categories()) {
                AbsoluteLayout vDetailLayout = new AbsoluteLayout();
                vDetailLayout.IsVisible = false;
                mDetailLayouts.Add(key, vDetailLayout);

                // A category missing from mGuideContent yields null here and the next statement
                // throws.
                GuideContent vContent = mGuideContent.GetValueOrDefault(key);
                // Hidden at first; its bounds are read as proportional or absolute according to
                // the content's LayoutFlags.
                var vImage = new DordarioImage {
                    Source = vContent.ImageSourceName,
                    IsVisible = false
                };
                AbsoluteLayout.SetLayoutFlags(vImage, vContent.LayoutFlags);
                AbsoluteLayout.SetLayoutBounds(vImage, new Rectangle(vContent.ImagePosX, vContent.ImagePosY, vContent.ImageWidth, vContent.ImageHeight));
                mDetailBackground.Add(key, vImage);

                vDetailLayout.Children.Add(vImage);

                AbsoluteLayout.SetLayoutFlags(vDetailLayout, AbsoluteLayoutFlags.WidthProportional);
                AbsoluteLayout.SetLayoutBounds(vDetailLayout, new Rectangle(0, 0, 1, vHeight));
                DetailView.Children.Add(vDetailLayout);
            }

            SetLabels();

            var vScrollView = new ScrollView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = DetailView,
            };

            var vStackLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                Children = {
                    CategoryBar,
                    vScrollView
                }
            };
            AbsoluteLayout.SetLayoutFlags(vStackLayout, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(vStackLayout, new Rectangle(0F, 0F, 1F, 1F));

            var vAbsoluteLayout = new AbsoluteLayout();
            vAbsoluteLayout.Children.Add(vStackLayout);

            return vAbsoluteLayout;
        }

        /// <summary>
        /// Places one tile per category on a column-by-row grid using proportional bounds, hides
        /// tiles beyond the grid's capacity, then draws vertical separators between columns and a
        /// horizontal separator under every row.
        /// </summary>
        protected virtual AbsoluteLayout CategoryBarLayout() {
            double vHeight = CategoryBarHeight();
            int vColumn = CategoryBarColumn();
            int vRow = CategoryBarRow();
            int vCount = vColumn * vRow;
            // Tile size as fractions of the bar: with 3 columns and 1 row each tile is 1/3 wide
            // and full height.
            double vWidth = 1.0 / (double)vColumn;
            double vVsepHeight = 1.0 / (double)vRow;
            double vFontSize = CategoryFontSize();

            AbsoluteLayout vCategoryBar = new AbsoluteLayout {
                HeightRequest = vHeight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            int vCounter = 0;
            foreach (CateId key in Categories()) {
	            // Automation ids append the numeric CateId, so StopWatch gives ATLabel_Cate1.
	            var vLabel = new DordarioLabel() {
		            AutomationId = "ATLabel_Cate" + (int) key,
		            Text = mGuideContent[key].CategoryName,
		            NonJapaneseFontFamily = mGuideContent[key].NonJapaneseFontFamilyForCategory,
		            VerticalTextAlignment = TextAlignment.Center,
		            HorizontalTextAlignment = TextAlignment.Center,
		            FontSize = vFontSize,
	            };
	            AbsoluteLayout.SetLayoutFlags(vLabel, AbsoluteLayoutFlags.SizeProportional);
	            AbsoluteLayout.SetLayoutBounds(vLabel, new Rectangle(0, 0, 1, 1));
	            mCategoryLabels.Add(key, vLabel);

	            // Switch mode with this page as RadioGroup makes the tile report taps to
	            // OnChangeButtonState.
	            var vItem = new DordarioCheckboxContainer() {
		            AutomationId = "ATCheckbox_Cate" + (int) key,
		            StateMode = CheckBoxMode.Switch,
		            RadioGroup = this
	            };
	            vItem.Children.Add(vLabel);

	            double xPos = 0;
	            double yPos = 0;

	            // Proportional X places a child at x times the spare width, so column c of n sits
	            // at c/(n-1): with 3 columns, 0, 0.5 and 1 put tiles flush left, centered and
	            // flush right. Rows use integer division: in a 2-by-2 grid the third tile, counter
	            // 2, lands at x 0, y 1. A single column or row keeps position 0, avoiding division
	            // by zero.
	            if ( vCounter < vCount) {
	                if ( 2 <= vColumn ) {
	                    xPos = (double)(vCounter % vColumn) / (double)(vColumn - 1);
	                }
                    if ( 2 <= vRow ) {
	                    yPos = (double)(vCounter / vColumn) / (double)(vRow - 1);
	                }
	            } else {
	                // Categories beyond columns times rows get no slot and stay hidden.
	                vItem.IsVisible = false;
	            }
	            AbsoluteLayout.SetLayoutFlags(vItem, AbsoluteLayoutFlags.All);
	            AbsoluteLayout.SetLayoutBounds(vItem, new Rectangle(xPos, yPos, vWidth, vVsepHeight));

            	mCategoryItems.Add(key, vItem);
                vCategoryBar.Children.Add(vItem);

                ++vCounter;
            }

            vCounter = 1;
            // Vertical lines go only between columns: counters 1 to columns minus one, at x =
            // counter/columns.
            while ( vCounter < vColumn ) {
            	var vVseparator = new DordarioSeparator();
                double xPos = (double)vCounter / (double)vColumn;
            	AbsoluteLayout.SetLayoutFlags(vVseparator, AbsoluteLayoutFlags.HeightProportional|AbsoluteLayoutFlags.XProportional);
            	AbsoluteLayout.SetLayoutBounds(vVseparator, new Rectangle(xPos, 0, CATEGORY_V_SEPARATOR_WIDTH, 1));
            	vCategoryBar.Children.Add(vVseparator);

                ++vCounter;
            }

            vCounter = 1;
            // Runs up to and including the row count, so the last line sits at y 1, the bottom
            // edge; a one-row bar gets a single bottom line.
            while ( vCounter <= vRow ) {
            	var vHseparator = new DordarioSeparator();
                double yPos = (double)vCounter / (double)vRow;
            	AbsoluteLayout.SetLayoutFlags(vHseparator, AbsoluteLayoutFlags.WidthProportional|AbsoluteLayoutFlags.YProportional);
            	AbsoluteLayout.SetLayoutBounds(vHseparator, new Rectangle(0, yPos, 1, CATEGORY_H_SEPARATOR_HEIGHT));
            	vCategoryBar.Children.Add(vHseparator);

                ++vCounter;
            }

			return vCategoryBar;
		}

        /// <summary>
        /// Returns a point above the anchor: x starts at the content area's center minus half the
        /// item width, shifted right by aX; y is aYOffset minus the height and aY. Example: width
        /// 360, item 100 wide, aX 150 gives x 280; its right edge 380 passes 352, so
        /// CheckScreenRightMargin moves x to 252.
        /// </summary>
        internal static Point ToScreenPositonTopRight(double aYOffset, double aX, double aY, double aSizeWidth, double aSizeHeight) {
            double x0 = App.Model.Navigation.ContentsArea.Width / 2.0;
            double y0 = aYOffset;

            double sx = x0 - aSizeWidth / 2.0 + aX;
            double sy = y0 - aSizeHeight - aY;

            var p = CheckScreenRightMargin(sx, sy, aSizeWidth);
            return p;
        }

        /// <summary>
        /// Mirror of the top-right case: shifted left by aX, then kept at least 8 units from the
        /// left edge.
        /// </summary>
        internal static Point ToScreenPositonTopLeft(double aYOffset, double aX, double aY, double aSizeWidth, double aSizeHeight) {
            double x0 = App.Model.Navigation.ContentsArea.Width / 2.0;
            double y0 = aYOffset;

            double sx = x0 - aSizeWidth / 2.0 - aX;
            double sy = y0 - aSizeHeight - aY;

            var p = CheckScreenLeftMargin(sx, sy, aSizeWidth);
            return p;
        }

        /// <summary>
        /// Centered horizontally and placed above the anchor, with no margin clamping.
        /// </summary>
        internal static Point ToScreenPositonTopCenter(double aYOffset, double aY, double aSizeWidth, double aSizeHeight) {
            double x0 = App.Model.Navigation.ContentsArea.Width / 2.0;
            double y0 = aYOffset;

            double sx = x0 - aSizeWidth / 2.0;
            double sy = y0 - aY - aSizeHeight;

            return new Point(sx, sy);
        }

        /// <summary>
        /// Below the anchor: y is aYOffset plus aY, and x follows the top-right rule with
        /// right-margin clamping.
        /// </summary>
        internal static Point ToScreenPositonBottomRight(double aYOffset, double aX, double aY, double aSizeWidth, double aSizeHeight) {
            double x0 = App.Model.Navigation.ContentsArea.Width / 2.0;
            double y0 = aYOffset;

            double sx = x0 - aSizeWidth / 2.0 + aX;
            double sy = y0 + aY;

            var p = CheckScreenRightMargin(sx, sy, aSizeWidth);
            return p;
        }

        /// <summary>
        /// Below the anchor, shifted left by aX and clamped to the left margin.
        /// </summary>
        internal static Point ToScreenPositonBottomLeft(double aYOffset, double aX, double aY, double aSizeWidth, double aSizeHeight) {
            double x0 = App.Model.Navigation.ContentsArea.Width / 2.0;
            double y0 = aYOffset;

            double sx = x0 - aSizeWidth / 2.0 - aX;
            double sy = y0 + aY;

            var p = CheckScreenLeftMargin(sx, sy, aSizeWidth);
            return p;
        }

        /// <summary>
        /// Centered horizontally below the anchor, without clamping.
        /// </summary>
        public static Point ToScreenPositonBottomCenter(double aYOffset, double aY, double aSizeWidth, double aSizeHeight) {
            double x0 = App.Model.Navigation.ContentsArea.Width / 2.0;
            double y0 = aYOffset;

            double sx = x0 - aSizeWidth / 2.0;
            double sy = y0 + aY;

            return new Point(sx, sy);
        }

        /// <summary>
        /// Puts the item's right edge aX left of center, vertically centered on aYOffset plus aY;
        /// not clamped.
        /// </summary>
        public static Point ToScreenPositonLeft(double aYOffset, double aX, double aY, double aSizeWidth, double aSizeHeight) {
            double x0 = App.Model.Navigation.ContentsArea.Width / 2.0;
            double y0 = aYOffset;

            double sx = x0 - aSizeWidth - aX;
            double sy = y0 + aY - aSizeHeight / 2;

            return new Point(sx, sy);
        }

        /// <summary>
        /// Raises x to the margin when it falls inside it; y passes through unchanged.
        /// </summary>
        public static Point CheckScreenLeftMargin(double aX, double aY, double aWidth) {
            if ( aX < SCREEN_MARGIN ) {
                aX = SCREEN_MARGIN;
            }
            return new Point(aX, aY);
        }

        /// <summary>
        /// Moves x left just enough that the right edge ends 8 units inside the content width.
        /// </summary>
        public static Point CheckScreenRightMargin(double aX, double aY, double aWidth) {
            if ( aX + aWidth > App.Model.Navigation.ContentsArea.Width - SCREEN_MARGIN) {
                aX = App.Model.Navigation.ContentsArea.Width - aWidth - SCREEN_MARGIN;
            }
            return new Point(aX, aY);
        }

        /// <summary>
        /// Keeps the right edge in place when x is inside the margin: x 2 with width 100 becomes x
        /// 8 and width 94, and the height becomes AutoSize; otherwise the bounds are returned as
        /// given.
        /// </summary>
        protected Rectangle AdjustLabelWidthAndLeftMargin(double aX, double aY, double aWidth, double aHeight) {
            if ( aX < SCREEN_MARGIN ) {
                return new Rectangle(SCREEN_MARGIN, aY, aWidth - (SCREEN_MARGIN - aX), AbsoluteLayout.AutoSize);
            }
            return new Rectangle(aX, aY, aWidth, aHeight);
        }

        /// <summary>
        /// A null next page pops this page instead of pushing one.
        /// </summary>
        protected void OnTapAction(DordarioCompoundControl tapped_control, GarrezoAppPage next_page) {
            if ( next_page == null ) {
                Navigation.Pop();
                return;
            }
            Navigation.Push(next_page);
        }

        /// <summary>
        /// Does nothing when the index is already selected, so re-tapping the current tile starts
        /// no fade.
        /// </summary>
        protected void SwitchCategory(int aSelectIndex, bool aAnimate) {
            if ( aSelectIndex != mCateSelectIndex ) {
                SwitchCategorySelector(aSelectIndex);
                SwitchCategoryDetail(aAnimate);
                KeepConnection();
            }
        }

        /// <summary>
        /// Hides the currently selected tile; SwitchCategorySelector makes the tile it selects
        /// visible again.
        /// </summary>
        protected void HideCategorySelector() {
            var vId = Categories()[mCateSelectIndex];
            mCategoryItems[vId].IsVisible = false;
        }

        /// <summary>
        /// Updates mCateSelectIndex first, then colors every tile: text is white in both states, so
        /// only the themed background marks the selection. The selected tile is made visible and
        /// the watch view gets the matching entry of WatchModes().
        /// </summary>
        protected void SwitchCategorySelector(int aCateSelectIndex) {
            IDordarioTheme theme = App.Model.AppTheme();
            var vSelectOnColor = Color.White;
            var vSelectOffColor = Color.White;
            var vBgOnColor = theme.GetBackgroundColor(AppTheme.COLOR_GUIDE_CATE_ON);
            var vBgOffColor = theme.GetBackgroundColor(AppTheme.COLOR_GUIDE_CATE_OFF);
            mCateSelectIndex = aCateSelectIndex;
            var vShowCateId = Categories()[mCateSelectIndex];

            foreach (CateId key in Categories()) {
                mCategoryLabels[key].TextColor = key == vShowCateId ? vSelectOnColor : vSelectOffColor;
                mCategoryItems[key].BackgroundColor = key == vShowCateId ? vBgOnColor : vBgOffColor;
                if ( key == vShowCateId ) {
                    mCategoryItems[key].IsVisible = true;
                    if ( mWatchView != null ) {
                        mWatchView.ChangeGuideCategory(WatchModes()[mCateSelectIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the selected detail layout either at once or with a 100 ms cross-fade.
        /// </summary>
        private void SwitchCategoryDetail(bool isFadeAnimation) {
            // Stops any fade still running before starting over.
            AbortAnimation(ANIMATION_HANDLE);
            if (isFadeAnimation) {
                uint vFadeMilliSeconds = 100;

                var vShowCateId = Categories()[mCateSelectIndex];
                foreach (CateId key in Categories()) {
                    // Starting opacities: layouts visible now begin at 1 and hidden ones at 0, and
                    // the new one is made visible so it can fade in.
                    mDetailLayouts[key].Opacity = mDetailLayouts[key].IsVisible ? 1.0 : 0;
                    if ( vShowCateId == key) {
                        mDetailLayouts[key].IsVisible = true;
                    }
                }

                Animation v_animation = new Animation();
                // For progress v from 0 to 1 the selected layout's opacity rises with v while
                // every other one falls as 1 - v.
                System.Action<double> v_lambda = (double v) => {
                    foreach (CateId key in Categories()) {
                        mDetailLayouts[key].Opacity = vShowCateId == key ? v : 1.0 - v;
                    }
                };
                AnimUtils.AddAnimation(v_animation, v_lambda, vFadeMilliSeconds, 0.0, 1000.0, 0.0, 1.0, Easing.Linear);
                // Frames every 20 ms over 100 ms; when it finishes, only the selected layout stays
                // visible.
                v_animation.Commit(this, ANIMATION_HANDLE,
                                   20, vFadeMilliSeconds, null,
                                   (arg1, arg2) => {
                foreach (CateId key in Categories()) {
                    mDetailLayouts[key].IsVisible = vShowCateId == key;
                }
                });
            } else {
                // Instant path used while building the page: the selected layout is shown at full
                // opacity and all others hidden.
                CateId vShowCateId = Categories()[mCateSelectIndex];
                foreach (CateId key in Categories()) {
                    if (vShowCateId == key) {
                        mDetailLayouts[key].IsVisible = true;
                        mDetailLayouts[key].Opacity = 1.0;
                    } else {
                        mDetailLayouts[key].IsVisible = false;
                    }
                }
            }
        }
        #region "Page Back Action - Override Page method"
        /// <summary>
        /// Routes the navigation bar's left button through the same back logic as the system back
        /// key.
        /// </summary>
        private void NavigationBar_LeftButtonTapped(object sender, EventArgs e) {
            OnBackButtonPressed();
        }

        /// <summary>
        /// Unsubscribes the left-button handler first so further taps cannot start another pop.
        /// Slide-up modals leave with a slide-down transition, pushed pages with a plain pop;
        /// returning true reports the back press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            NavigationBar.LeftButtonTapped -= NavigationBar_LeftButtonTapped;
            mIsBackToPrevPage = true;
            if (mShowType == ShowType.ModalSlideUp) {
                Navigation.Pop(true, pageTransitionCreator:new PageTransitionAnimationCreator(PageSlideDownAnimation));
            } else {
                Navigation.Pop();
            }

            return true;
        }

        /// <summary>
        /// Releases the watch view and content only when the page was left through the back action.
        /// </summary>
        protected override void OnDisappearingFinished() {
            if ( mIsBackToPrevPage ) {
                mWatchView = null;
                Content = null;
            }
            base.OnDisappearingFinished();
        }
        #endregion "Page Back Action - Override Page method"

        #region "Label"
        /// <summary>
        /// Measures each newline-separated line by putting it into the label's Text and asking the
        /// platform measurer, keeps the widest, then restores the original text; for example, ab
        /// newline cdef measures ab, then cdef. A WidthRequest above -1 replaces the measured
        /// value. Text must not be null.
        /// </summary>
        internal static double GetWidth(DordarioLabel aLabel) {
            String vText = aLabel.Text;
            String NEW_LINE_STRING = "\n";

            int vMatchIndex = 0;
            string vRemainText = vText;
            double vMaxWidth = 0;
            double vWidth = 0;
            while ((vMatchIndex = vRemainText.IndexOf(NEW_LINE_STRING)) >= 0) {
                String vLineText = vRemainText.Substring(0, vMatchIndex);
                vRemainText = vRemainText.Substring(vMatchIndex + NEW_LINE_STRING.Length);
                aLabel.Text = vLineText;

                vWidth = DependencyService.Get<IDependencyUtils>().GetMeasureText(aLabel);
                vMaxWidth = Math.Max(vWidth, vMaxWidth);
            }
            // Whatever follows the last newline, or the whole text when there is none, is measured
            // here.
            aLabel.Text = vRemainText;

            vWidth = DependencyService.Get<IDependencyUtils>().GetMeasureText(aLabel);
            vMaxWidth = Math.Max(vWidth, vMaxWidth);

            aLabel.Text = vText;

            if (aLabel.WidthRequest > -1) {
                vMaxWidth = aLabel.WidthRequest;
            }
            return vMaxWidth;
        }
        #endregion "Label"

        //----------------------------------------------------------------------
        #region "Definition"

        protected abstract void SetLabels();
        /// <summary>
        /// Most of these overrides are called from the base constructor; Categories() sets tile
        /// order and selection indices and is called many times, so it must return the same order
        /// on each call.
        /// </summary>
        protected abstract void LayoutLabels();
        protected abstract void InitializeView();
        protected abstract List<CateId> Categories();
        protected abstract WatchView.WatchMode[] WatchModes();
        protected abstract double DetailViewHeight();

        protected abstract double CategoryBarHeight();
        protected abstract int CategoryBarColumn();
        protected abstract int CategoryBarRow();
        protected abstract double CategoryItemHeight();
        protected abstract double CategoryFontSize();

        /// <summary>
        /// Screen name reported to analytics for this page.
        /// </summary>
        protected override string ScreenNameForAnalytics {
            get {
                return Resx.ScreenNameResources.guide;
            }
        }

        /// <summary>
        /// Per-category data: the tile caption and its non-Japanese font, plus the detail image's
        /// source and bounds, interpreted according to LayoutFlags.
        /// </summary>
        internal class GuideContent {
            internal string CategoryName {
                get; set;
            }
            internal DordarioLabel.DordarioLabelFontFamily NonJapaneseFontFamilyForCategory {
                get; set;
            }
            internal string ImageSourceName {
                get; set;
            }
            internal double ImagePosX {
                get; set;
            }
            internal double ImagePosY {
                get; set;
            }
            internal double ImageWidth {
                get; set;
            }
            internal double ImageHeight {
                get; set;
            }
            internal AbsoluteLayoutFlags LayoutFlags {
                get; set;
            }
        }
        #endregion "Definition"
        /// <summary>
        /// ModalSlideUp gets a close icon and a slide-down exit; Push uses the default left image
        /// and a plain pop.
        /// </summary>
        internal enum ShowType {
            ModalSlideUp,
            Push
        }
        /// <summary>
        /// Numeric values feed the tile automation ids.
        /// </summary>
        internal enum CateId {
            WorldTime,
            StopWatch,
            Detail
        }
    }
}
