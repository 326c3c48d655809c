/*
 * Supplies factory methods, each of which builds a fresh Xamarin.Forms Style for settings screens
 * from one shared set of margins and heights, so that titles, cells, separators and buttons line
 * up. Every call returns a new Style instance, and nothing is cached between callers. Each style
 * names the view type it targets, so a caller must set it on that type or a subtype. Some variants
 * take a theme to fill in cell background colours or an indicator image at call time.
 * SettingHelpButton first measures a label through a platform dependency service and then sizes
 * its row from that height.
 */
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    /// <summary>
    /// Holds no instance state; callers use only the static factories and the private constants.
    /// </summary>
    public class SettingsStyle
    {
        // Define Style -----------------------------
        private const int RIGHTMARGIN = 15;
        //맨 왼쪽 margin
        private const int LEFTMARGIN = 15;
        //cell 높이
        private const int LINEHEIGHT = 45;
        //두줄짜리 cell 높이
        private const int DOUBLELINEHEIGHT = 55;
        //Send To Watch button height
        private const int SEND_WATCH_HEIGHT = 65;
        //cell 행간
        private const int LINESPACING = 3;
        /// <summary>
        /// The group caption gets 31 above and 8 below to set each group apart from the one before
        /// it, and its font size of 11 is smaller than the 13 used for cell text.
        /// </summary>
        public static Style SettingGroupTitleStyle()
        {
            Style style = new Style(typeof(DordarioLabel))
            {
                Setters = 
                {
                    new Setter { Property = DordarioLabel.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = DordarioLabel.MarginProperty, Value = new Thickness(LEFTMARGIN, 31, RIGHTMARGIN, 8) },
                    new Setter { Property = DordarioLabel.FontSizeProperty, Value = 11},
                },
            };
            return style;
        }

        /// <summary>
        /// A fixed 35-high BoxView spacer, with no text and no colour setters.
        /// </summary>
        public static Style SettingGroupNoTitleStyle()
        {
            Style style = new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter { Property = BoxView.HeightRequestProperty, Value = 35 },
                },
            };
            return style;
        }

        /// <summary>
        /// The background colour is read from the theme when this method is called, so a later
        /// theme change needs a new style; spacing 0 lets rows and separators sit flush.
        /// </summary>
        public static Style SettingGroupStyle(IDordarioTheme aTheme) 
        {
            Style style = new Style(typeof(StackLayout))
            {
                Setters = 
                {
                    new Setter { Property = StackLayout.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0 },
                    new Setter { Property = StackLayout.BackgroundColorProperty, Value = aTheme.GetBackgroundColor(AppTheme.COLOR_CELL) },
                },
            };
            return style;
        }
        /// <summary>
        /// A 45-high row with 15 of padding on the left and right and none on the top or bottom, so
        /// the children centre vertically within the 45.
        /// </summary>
        public static Style SettingCellSingleStyle()
        {
            // The style targets DordarioSettingLineButton, so any view it is set on must fit that
            // type.
            Style style = new Style(typeof(DordarioSettingLineButton))
            {
                Setters =
                {
                    new Setter { Property = DordarioSettingLineButton.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = DordarioSettingLineButton.HeightRequestProperty, Value = LINEHEIGHT },
                    new Setter { Property = DordarioSettingLineButton.PaddingProperty, Value = new Thickness(LEFTMARGIN, 0, RIGHTMARGIN, 0) },
                },
            };
            return style;
        }
        /// <summary>
        /// Identical to the single-line cell except for the height of 55 for two-line content.
        /// </summary>
        public static Style SettingCellDoubleStyle()
        {
            Style style = new Style(typeof(DordarioSettingLineButton))
            {
                Setters =
                {
                    new Setter { Property = DordarioSettingLineButton.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = DordarioSettingLineButton.HeightRequestProperty, Value = DOUBLELINEHEIGHT },
                    new Setter { Property = DordarioSettingLineButton.PaddingProperty, Value = new Thickness(LEFTMARGIN, 0, RIGHTMARGIN, 0) },
                },
            };
            return style;
        }
        /// <summary>
        /// FillAndExpand takes the spare width of a horizontal row, so any status label after it
        /// lands at the right edge.
        /// </summary>
        public static Style SettingCellNameStyle()
        {
            Style style = new Style(typeof(DordarioLabel))
            {
                Setters = 
                {
                    new Setter { Property = DordarioLabel.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = DordarioLabel.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = DordarioLabel.FontSizeProperty, Value = 13 },
                },
            };
            return style;
        }
        /// <summary>
        /// The 5 on the right keeps the image clear of whatever follows it in the row.
        /// </summary>
        public static Style SettingCellImageStyle()
        {
            Style style = new Style(typeof(DordarioImage))
            {
                Setters =
                {
                    new Setter { Property = DordarioImage.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = DordarioImage.MarginProperty, Value = new Thickness(0, 0, 5, 0) },
                },
            };
            return style;
        }

        /// <summary>
        /// Font size 12, one step below cell names, filling the available width.
        /// </summary>
        public static Style DescriptionTextStyle()
        {
            Style style = new Style(typeof(DordarioLabel))
            {
                Setters =
                {
                    new Setter { Property = DordarioLabel.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = DordarioLabel.VerticalOptionsProperty, Value = LayoutOptions.Center  },
                    new Setter { Property = DordarioLabel.FontSizeProperty, Value = 12 },
                },
            };
            return style;
        }

        /// <summary>
        /// Long text is cut at the end rather than wrapping, so the cell keeps its single-line
        /// height.
        /// </summary>
        public static Style SettingCellSubTextStyle()
        {
            Style style = new Style(typeof(DordarioLabel))
            {
                Setters = {
                    new Setter { Property = DordarioLabel.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand  },
                    new Setter { Property = DordarioLabel.EllipsizeProperty, Value = DordarioLabel.DordarioLabelTruncate.End },
                    new Setter { Property = DordarioLabel.FontSizeProperty, Value = 12 },
                },
            };
            return style;
        }

        /// <summary>
        /// With no horizontal options set, the label keeps its natural width next to a name label
        /// that expands.
        /// </summary>
        public static Style SettingCellStatusStyle()
        {
            Style style = new Style(typeof(DordarioLabel))
            {
                Setters =
                {
                    new Setter { Property = DordarioLabel.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = DordarioLabel.FontSizeProperty, Value = 13 },
                },
            };
            return style;
        }

        /// <summary>
        /// Uses a fixed image name; the overload below takes the image from the theme instead.
        /// </summary>
        public static Style SettingCellIndicatorStyle()
        {
            Style style = new Style(typeof(DordarioImage))
            {
                Setters =
                {
                    new Setter { Property = DordarioImage.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = DordarioImage.MarginProperty, Value = new Thickness(5, 0, 0, 0) },
                    new Setter { Property = DordarioImage.SourceProperty, Value = "cmn_cell_disclosure_indicator" },
                },
            };
            return style;
        }
        /// <summary>
        /// The image string is read from the theme at call time, with the same centring and 5-wide
        /// left gap as the fixed-image version.
        /// </summary>
        public static Style SettingCellIndicatorStyle(IDordarioTheme aTheme)
        {
            Style style = new Style(typeof(DordarioImage))
            {
                Setters =
                {
                    new Setter { Property = DordarioImage.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = DordarioImage.MarginProperty, Value = new Thickness(5, 0, 0, 0) },
                    new Setter { Property = DordarioImage.SourceProperty, Value = aTheme.GetImageString( AppTheme.IMAGE_SETTING_INDICATOR) },
                },
            };
            return style;
        }


        /// <summary>
        /// Indented on the left only, so each line starts under the cell text at 15 and runs to the
        /// right edge.
        /// </summary>
        public static Style SettingLineSeparatorStyle()
        {
            Style style = new Style(typeof(DordarioSeparator))
            {
                Setters =
                {
                    new Setter { Property = DordarioSeparator.MarginProperty, Value = new Thickness(LEFTMARGIN, 0, 0, 0) },
                },
            };
            return style;
        }

        /// <summary>
        /// Text is centred vertically and indented 15 to match the cell padding elsewhere, at the
        /// same font size of 13 as cell names.
        /// </summary>
        public static Style SettingRadioLabelStyle() 
        {
            Style style = new Style(typeof(DordarioLabel))
            {
                Setters = 
                    {
                        new Setter { Property = DordarioLabel.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                        new Setter { Property = DordarioLabel.MarginProperty, Value = new Thickness(LEFTMARGIN, 0, 0, 0) },
                        new Setter { Property = DordarioLabel.FontSizeProperty, Value = 13 },
                    },
            };
            return style;
        }

        /// <summary>
        /// The 15 on the right keeps the radio image off the screen edge, mirroring the label's
        /// left indent.
        /// </summary>
        public static Style SettingRadioImageStyle()
        {
            Style style = new Style(typeof(DordarioImage))
            {
                Setters =
                    {
                        new Setter { Property = DordarioImage.MarginProperty, Value = new Thickness(0, 0, RIGHTMARGIN, 0) },
                    },
            };
            return style;
        }
        /// <summary>
        /// The container uses the standard 45 row height and the theme's cell background, so radio
        /// rows match the other cells.
        /// </summary>
        public static Style SettingRadioContainerStyle(IDordarioTheme aTheme)
        {
            Style style = new Style(typeof(DordarioCheckboxContainer))
            {
                Setters =
                    {
                        new Setter { Property = DordarioCheckboxContainer.HeightRequestProperty, Value = LINEHEIGHT },
                        new Setter { Property = DordarioCheckboxContainer.BackgroundColorProperty, Value = aTheme.GetBackgroundColor(AppTheme.COLOR_CELL) },
                    },
            };
            return style;
        }

        /// <summary>
        /// TranslationY moves the drawn button 66 down after layout without changing the 65-high
        /// space it is given, and the zero corner radius gives square edges.
        /// </summary>
        public static Style SettingButtonStyle()
        {
            Style style = new Style(typeof(DordarioButton))
            {
                Setters =
                {
                    new Setter { Property = DordarioButton.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = DordarioButton.MarginProperty, Value = new Thickness(0, 0, 0, 0) },
                    new Setter { Property = DordarioButton.HeightRequestProperty, Value = SEND_WATCH_HEIGHT },
                    new Setter { Property = DordarioButton.TranslationYProperty, Value = 66d },
                    new Setter { Property = DordarioButton.CornerRadiusProperty, Value = 0f },
                },

            };
            return style;
        }
        public static Style SettingHelpButton(DordarioLabel aLabel, double aLabelWidth)
        {
            // DependencyService.Get returns null when no platform implementation is registered,
            // and this line would then throw; otherwise GetHeight2 measures the label at the given
            // width.
            double helpTextHeight = Xamarin.Forms.DependencyService.Get<IDependencyUtils>().GetHeight2(aLabel, aLabelWidth);
            // The measured text is padded by 15 above and 15 below, so a label 40 high gives a
            // 70-high row; RIGHTMARGIN serves as the bottom padding here.
            double settingHelpButtonHeight = LEFTMARGIN + helpTextHeight + RIGHTMARGIN;

            Style style = new Style(typeof(DordarioSettingLineButton))
            {
                Setters =
                {
                    new Setter { Property = DordarioSettingLineButton.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = DordarioSettingLineButton.HeightRequestProperty, Value = settingHelpButtonHeight },
                    new Setter { Property = DordarioSettingLineButton.PaddingProperty, Value = new Thickness(LEFTMARGIN, 0, RIGHTMARGIN, 0) },
                },
            };
            return style;
        }
    }
}
