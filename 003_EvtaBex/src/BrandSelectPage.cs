/*
 * Builds a brand selection screen whose content is rebuilt each time the page starts appearing: a
 * logo, spacers, and one tappable row between two separators. The row holds a background image,
 * two text labels and a disclosure arrow. Tapping the row pushes a new ModelSelectPage. The page
 * title is also used as the analytics screen name, and its numbered prefix depends on whether the
 * navigation already holds pages.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class BrandSelectPage : GarrezoAppPage
    {
        /// <summary>
        /// The analytics screen name reuses the page title, so it carries whichever numbered prefix
        /// the constructor chose.
        /// </summary>
        protected override string ScreenNameForAnalytics
        {
            get { return base.Title; }
        }

        public BrandSelectPage()
        {
            // If App.Model is null, the lifted comparison is false, just as it is for a page count
            // of zero, and the "(15)" title is used; any count above zero gives "(16)".
            this.Title = (App.Model?.Navigation.CountPages > 0) ? "(16)ブランド選択" : "(15)ブランド選択";

            SettingsNavigationEnabled = true;

            ExpandContentToNavigationBar = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // Content is replaced on every appearance, so each appearance creates fresh controls
            // and attaches a fresh click handler to the new button.
            base.Content = this.InitContent();
        }

        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }

        private Layout InitContent()
        {
            // The theme supplies the sub-text and main-text colors for the two labels in the row.
            var theme = App.Model.AppTheme();

            NavigationBar.BackgroundColor = Color.Transparent;

            var logo = new DordarioImage
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("cmn_renlelor_title_logo")
            };

            var back = new DordarioImage
            {
                Source = ImageSource.FromFile("cmn_qx_mj3_bg"),
                FitSize = DordarioImage.FitSizeFlags.ByWidth
            };
            // The background's width request comes from the navigation content area, and the
            // proportional bounds below also stretch it across the row.
            back.WidthRequest = App.Model.Navigation.ContentsArea.Width;

            AbsoluteLayout.SetLayoutFlags(back, AbsoluteLayoutFlags.WidthProportional);
            // With WidthProportional, x and y stay absolute at 0, width 1.0 means the full width
            // of the parent, and the height is sized automatically.
            AbsoluteLayout.SetLayoutBounds(back, new Rectangle(0.0, 0.0, 1.0, AbsoluteLayout.AutoSize));

            var label = new StackLayout
            {
                Margin = new Thickness(15, 0, 0, 20),
                Orientation = StackOrientation.Vertical,
                Spacing = 15,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_SubText",
                        Text = "GPS Hybrid Wave Ceptor",
                        FontSize = 11,
                        TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT)
                    },
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_Text",
                        Text = "QX-MJ3",
                        FontSize = 13,
                        TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT)
                    }
                }
            };

            AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.PositionProportional);
            // Proportional position (0, 1) anchors the labels at the bottom-left corner, and the
            // margin keeps them 15 from the left and 20 from the bottom.
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0.0, 1.0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var arrow = new DordarioImage
            {
                Margin = new Thickness(0, 0, 15, 20),
                Source = ImageSource.FromFile("cmn_cell_disclosure_indicator")
            };

            AbsoluteLayout.SetLayoutFlags(arrow, AbsoluteLayoutFlags.PositionProportional);
            // Proportional position (1, 1) anchors the arrow at the bottom-right corner, inset 15
            // from the right and 20 from the bottom by its margin.
            AbsoluteLayout.SetLayoutBounds(arrow, new Rectangle(1.0, 1.0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var button = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_RENLELOR"
            };

            // Children added later are drawn on top, so the background goes first and the labels
            // and arrow sit over it.
            button.Children.Add(back);
            button.Children.Add(label);
            button.Children.Add(arrow);

            button.Clicked += (sender, e) =>
            {
                var page = new ModelSelectPage();
                // Each tap creates and pushes a new ModelSelectPage instance.
                Navigation.Push(page);
            };

            var ccFront = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new BoxView
                    {
                        // With Spacing 0, only these two boxes (52 and 49 high) and the separators
                        // set the vertical gaps around the logo.
                        HeightRequest = 52
                    },
                    logo,
                    new BoxView
                    {
                        HeightRequest = 49
                    },
                    new DordarioSeparator(),
                    button,
                    new DordarioSeparator()
                }
            };

            return ccFront;
        }
    }
}
