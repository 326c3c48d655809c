/*
 * A small tutorial-guide button with white 13-point text followed by a disclosure chevron. The
 * constructor measures the label text, places the chevron a fixed gap after it, centers the
 * label-plus-chevron group inside the control, and sizes the control from the measured width. The
 * font descent is read once at field initialization and feeds OffsetBottom. The press-state
 * overrides dim the control and its children to 0.7 while it is held down, and restore full
 * opacity on click or cancel.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// チュートリアルガイドのボタン
    /// </summary>
    class HomeGuideUsageButton : DordarioCompoundControl
    {
        private static readonly string FONT_DESIGN = DordarioLabel.HELVETICA_NEUE_REGULAR;

        private const double FONT_SIZE = 13;

        /// <summary>
        /// ボタン内の文字列の左右の間隔
        /// </summary>
        private const double PADDING = 5;

        private const double MY_HEIGHT = 23;

        /// <summary>ラベル</summary>
        private DordarioLabel mLabel;

        /// <summary>
        /// Field initializers run before the constructor body, so this descent is fixed for the
        /// control's lifetime and does not follow later text changes.
        /// </summary>
        private readonly double mDecent = DependencyService.Get<IDependencyUtils>(DependencyFetchTarget.GlobalInstance).GetFontMetricsDescent(FONT_DESIGN, FONT_SIZE);

        public string Text
        {
            get { return mLabel.Text; }
            set { mLabel.Text = value; }
        }

        /// <summary>
        /// Difference between the label's Y and this control's Y as currently laid out, so it only
        /// reflects real positions after a layout pass.
        /// </summary>
        public double OffsetTop { get { return mLabel.Y- this.Y; } }

        /// <summary>
        /// The fixed height minus 5 minus the descent. For example, a descent of 3 gives 23 - 5 - 3
        /// = 15.
        /// </summary>
        public double OffsetBottom { get { return MY_HEIGHT - 5 - mDecent; } }


        public HomeGuideUsageButton(string aText)
        {
            mLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Guide",
                FontSize = FONT_SIZE,
                TextColor = Color.White,
                Text = aText,
            };
            AbsoluteLayout.SetLayoutFlags(mLabel, AbsoluteLayoutFlags.PositionProportional);
            // Inside the inner layout, the label sits at the left edge (x = 0) and is centered
            // vertically (y = 0.5).
            AbsoluteLayout.SetLayoutBounds(mLabel, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // V字を表示するためDordarioImageのインスタンス生成
            DordarioImage rightImage = new DordarioImage()
            {
                WidthRequest = 10,
                HeightRequest = 15,
                Source = "cmn_cell_disclosure_indicator",
            };
            // Only Y is proportional, so the X given below is an absolute offset from the inner
            // layout's left edge.
            AbsoluteLayout.SetLayoutFlags(rightImage, AbsoluteLayoutFlags.YProportional);
            // 文字列長さ+10（文字とimageの左右マージン）
            var width = DependencyService.Get<IDependencyUtils>(DependencyFetchTarget.GlobalInstance).GetMeasureText(mLabel);
            // The chevron starts 10 units after the measured text. With a text width of 80, the
            // chevron occupies x = 90 to 100.
            AbsoluteLayout.SetLayoutBounds(rightImage, new Rectangle(width + 10, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            AbsoluteLayout layout = new AbsoluteLayout
            {
                Children = { mLabel, rightImage },
            };

            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.PositionProportional);
            // The inner layout auto-sizes to its two children and is centered in both directions
            // inside this control.
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            // The control is the text width plus 30, which is the 10-unit gap, the 10-unit chevron
            // and 10 more. A text width of 80 gives 110. Because this width is measured once here,
            // later Text changes do not resize the control.
            this.WidthRequest = width + 10 + 10 + 10;
            this.HeightRequest = MY_HEIGHT;

            Children.Add(layout);

            var themeProvider = Application.Current as IDordarioUIKit;
            if (themeProvider != null)
            {
                var theme = themeProvider.GetTheme();
            }
        }


        public override void OnClicked()
        {
            base.OnClicked();
            // Opacity is restored after the base click handling has run.
            this.Opacity = 1;
            SetOpacityChildren(this, 1f);
        }

        public override void OnCancel()
        {
            base.OnCancel();
            this.Opacity = 1;
            SetOpacityChildren(this, 1f);
        }

        public override void OnDown()
        {
            // Dimming is applied before the base press handling, the reverse of the order used in
            // OnClicked and OnCancel.
            this.Opacity = 0.7;
            SetOpacityChildren(this, 0.7f);
            base.OnDown();
        }
    }
}
