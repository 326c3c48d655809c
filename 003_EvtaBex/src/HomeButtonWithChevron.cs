/*
 * A fixed 148×46 button that pairs a text label with a chevron image on the right, both placed on
 * an absolute layout inherited from DordarioCompoundControl. The constructor builds both children,
 * computes the label's vertical offset from the font descent that IDependencyUtils reports, and
 * then applies the app theme's font and text color when one is available. The Text property reads
 * and writes the label directly, so it can be changed after construction. TextHeight, TextDecent
 * and the internal target offsets expose the layout constants to code that positions content
 * relative to this button.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// ホームボタン「本モデルの使い方」
    /// </summary>
    class HomeButtonWithChevron : DordarioCompoundControl
    {
        /// <summary>
        /// Font name passed to the descent lookup in TextDecent; it is read separately from
        /// mFontDesign, which holds the theme font.
        /// </summary>
        private static readonly string FONT_DESIGN = DordarioLabel.ROBOTO_REGULAR;

        /// <summary>
        /// Used as the label's left inset, the chevron's right margin, and the value returned by
        /// both target offsets.
        /// </summary>
        private const double MY_MARGIN = 15;

        private const double FONT_SIZE = 15;

        public string Text { get { return mLabel.Text; } set { mLabel.Text = value; } }

        /// <summary>
        /// フォントサイズから求めた文字の高さ
        /// </summary>
        public double TextHeight { get { return FONT_SIZE; } }

        /// <summary>文字列の余白の深さ</summary>
        public double TextDecent { get { return mDependencyUtil.GetFontMetricsDescent(FONT_DESIGN, FONT_SIZE); } }

        private readonly string mFontDesign;

        /// <summary>
        /// Resolved at field initialization, before the constructor body runs, so TextDecent can
        /// use it while the label is being positioned.
        /// </summary>
        private readonly IDependencyUtils mDependencyUtil = DependencyService.Get<IDependencyUtils>(DependencyFetchTarget.GlobalInstance);

        private DordarioLabel mLabel;

        public HomeButtonWithChevron(string aText)
        {
            mLabel = new DordarioLabel
            {
                FontSize = FONT_SIZE,
                Text = aText,
            };
            // With no proportional flags, the bounds below are absolute units, so the label starts
            // 15 units from the left edge.
            AbsoluteLayout.SetLayoutFlags(mLabel, AbsoluteLayoutFlags.None);


            // The label's top is half of what is left after subtracting the descent from 31. For
            // example, a descent of 3 gives (31 - 3) / 2 = 14.
            double top = (31 - TextDecent) / 2;
            AbsoluteLayout.SetLayoutBounds(mLabel, new Rectangle(MY_MARGIN, top, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            DordarioImage chevron = new DordarioImage()
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, MY_MARGIN, 0),
                WidthRequest = 10,
                HeightRequest = 16,
                Source = "cmn_button_status_arrow",
            };

            DordarioImage rightImage = chevron;
            AbsoluteLayout.SetLayoutFlags(rightImage, AbsoluteLayoutFlags.PositionProportional);
            // With PositionProportional, x = 1 puts the chevron's right edge at the layout's right
            // edge, and its 15-unit right margin keeps it inset. y = 0.5 centers it vertically.
            AbsoluteLayout.SetLayoutBounds(rightImage, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            this.WidthRequest = 148;
            this.HeightRequest = 46;
            // The label is added before the chevron, so the chevron is drawn above it wherever the
            // two overlap.
            Children.Add(mLabel);
            Children.Add(rightImage);

            var themeProvider = Application.Current as IDordarioUIKit;
            if (themeProvider != null)
            {
                var theme = themeProvider.GetTheme();
                // The theme font is applied only when the application provides IDordarioUIKit;
                // otherwise the label keeps its default font and color.
                this.mFontDesign = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR);
                this.mLabel.DesignFont = mFontDesign;
                this.mLabel.TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_CHEVRON_BUTTON);

            }
        }

        /// <summary>
        /// ターゲットエリアのXオフセット
        /// </summary>
        internal double TargetOffsetX { get { return MY_MARGIN; } }

        /// <summary>
        /// ターゲットエリアのYオフセット
        /// </summary>
        internal double TargetOffsetY { get { return MY_MARGIN; } }
    }
}
