/*
 * Provides two label styles for guide screens: a compact one, vertically centered at size 11 with
 * zero padding, and a description one at size 12 with 15-unit side margins and 3 units of extra
 * line spacing. Each call builds a new Style.
 */
using Xamarin.Forms;


namespace EvtaBex {
    internal class GuideStyle {
        /// <summary>
        /// Side margins apply only to the description style.
        /// </summary>
        private const double DESCRIPTION_LEFTMARGIN = 15;
        private const double DESCRIPTION_RIGHTMARGIN = 15;

        private const double DESCRIPTION_LINE_SPACING = 3;

        internal static Style GuideLabelStyle() {
            var v_style = new Style(typeof(DORDARIO_UI_Kit.DordarioLabel)) {
	            Setters = {
		            new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
		            new Setter { Property = Label.FontSizeProperty, Value = 11.0 },
		            new Setter { Property = DORDARIO_UI_Kit.DordarioLabel.PaddingProperty, Value = new Thickness(0) },
	            }
	        };
            return v_style;
        }

        internal static Style GuideDescriptionStyle() {
            var v_style = new Style(typeof(DORDARIO_UI_Kit.DordarioLabel)) {
	            Setters = {
		            new Setter { Property = Label.FontSizeProperty, Value = 12.0 },
		            new Setter { Property = View.MarginProperty, Value = new Thickness(DESCRIPTION_LEFTMARGIN, 0, DESCRIPTION_RIGHTMARGIN, 0) },
		            new Setter { Property = DORDARIO_UI_Kit.DordarioLabel.LineSpacingExtraProperty, Value = DESCRIPTION_LINE_SPACING },
	            }
	        };
            return v_style;
        }
	}
}
