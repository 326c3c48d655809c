// Stand-in for the UI kit's label: a Forms Label with design font, ellipsizing, minimum font size and line spacing.
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public class DordarioLabel : Label
    {
        public enum DordarioLabelTruncate
        {
            None, End, Middle, Marquee, Multiline,
            END = End, TRUNCATE_TAIL = End, TailTruncate = End, TailTruncation = End, MIDDLE = Middle
        }

        public enum DordarioLabelFontFamily { Default }

        public static readonly string ThemeKey = "DordarioLabel";

        public const string ROBOTO_LIGHT = "Roboto-Light";
        public const string ROBOTO_REGULAR = "Roboto-Regular";
        public const string ROBOTO_MEDIUM = "Roboto-Medium";
        public const string ROBOTO_BOLD = "Roboto-Bold";
        public const string HIRA_KAKU_PRO_N_W6 = "HiraKakuProN-W6";
        public const string CO2_REGULAR = "CO2-Regular";
        public const string HELVETICA_NEUE_LIGHT = "HelveticaNeue-Light";
        public const string HELVETICA_NEUE_REGULAR = "HelveticaNeue";
        public const string HELVETICA_NEUE_MEDIUM = "HelveticaNeue-Medium";
        public const string HELVETICA_NEUE_BOLD = "HelveticaNeue-Bold";
        public const string CRIMSONTEXT_ROMAN = "CrimsonText-Roman";
        public const string TITLE = HIRA_KAKU_PRO_N_W6;

        public static readonly BindableProperty EllipsizeProperty = BindableProperty.Create(nameof(Ellipsize),
            typeof(DordarioLabelTruncate), typeof(DordarioLabel), DordarioLabelTruncate.None,
            propertyChanged: (b, o, n) => ((DordarioLabel)b).LineBreakMode = ToLineBreakMode((DordarioLabelTruncate)n));

        public static readonly BindableProperty LineSpacingExtraProperty = BindableProperty.Create(nameof(LineSpacingExtra),
            typeof(double), typeof(DordarioLabel), 0.0);

        public DordarioLabelTruncate Ellipsize
        {
            get { return (DordarioLabelTruncate)GetValue(EllipsizeProperty); }
            set { SetValue(EllipsizeProperty, value); }
        }

        public double LineSpacingExtra
        {
            get { return (double)GetValue(LineSpacingExtraProperty); }
            set { SetValue(LineSpacingExtraProperty, value); }
        }

        public string DesignFont { get; set; }
        public DordarioLabelFontFamily NonJapaneseFontFamily { get; set; }
        public double MinimumFontSize { get; set; }
        public ImageSource BackgroundSource { get; set; }

        static LineBreakMode ToLineBreakMode(DordarioLabelTruncate aTruncate)
        {
            switch (aTruncate)
            {
                case DordarioLabelTruncate.End:
                case DordarioLabelTruncate.Multiline: return LineBreakMode.TailTruncation;
                case DordarioLabelTruncate.Middle: return LineBreakMode.MiddleTruncation;
                case DordarioLabelTruncate.Marquee: return LineBreakMode.NoWrap;
                default: return LineBreakMode.WordWrap;
            }
        }

        // Distance from the baseline to the bottom of the line box.
        public double GetFontMetricDescent()
        {
            return FontSize * 0.2;
        }

        // Width of the text on one line at this label's font size.
        public double GetMesureText(string aText)
        {
            return (aText ?? string.Empty).Length * FontSize * 0.6;
        }
    }
}
