/*
 * Builds a full-page layout with a fixed title strip above a scrolling column of description text,
 * an image and a tappable help row that opens one of two web addresses depending on IsJapanese.
 * The constructor stores the requested size, then InitLayout builds every view once. Each child's
 * position comes from RelativeLayout constraints chained so that it sits below the view before it.
 * One constraint on the trailing spacer also checks for overflow and toggles the shared mSeparator
 * field. PlatformMargin and PlatformMargin2 supply per-platform offsets for these constraints.
 */
using DORDARIO_UI_Kit;
using System;
using Xamarin.Forms;
using SyraZo;
using EvtaBex.Resx;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace EvtaBex
{
    public class DAChargingPage : GarrezoAppPage
    {
        const uint ANIM_MAX_TIME = 500;

        ScrollView mScrollView;
        RelativeLayout mLayout;
        /// <summary>
        /// Divider below the title strip, assigned in InitLayout before the spacer constraint that
        /// toggles its visibility by whether the scrolled content overruns the visible scroll area.
        /// </summary>
        DordarioSeparator mSeparator;

        /// <summary>
        /// Opened when IsJapanese returns true, the English address otherwise; each tap parses the
        /// chosen string with new Uri.
        /// </summary>
        readonly string JUDEN_JA_URI = "http://support.watchmaker-jp.example/information.php?cid=002&pid=1296";
        readonly string JUDEN_EN_URI = "http://support.watchmaker.example/storage/en/support/download_files/en/009/SOLAR02_E_FA_pass.pdf";
        /// <summary>
        /// Applied only to the title label.
        /// </summary>
        readonly int FONTSIZE = 16;
        readonly int MINIMUM_FONTSIZE = 12;

        public DAChargingPage(double aWidth, double aHeight)
        {
            ExpandContentToNavigationBar = true;
            NavigationBar.BackgroundColor = Color.Transparent;
            // Both sizes must be set before InitLayout, which reads them for widths and the
            // overflow limit; otherwise it would see the Xamarin.Forms default of -1.
            WidthRequest = aWidth;
            HeightRequest = aHeight;

            InitLayout();
        }

        private void InitLayout()
        {
            var theme = App.Model.AppTheme();

            // Passed to the help button style, e.g. a 375-wide page gives 310.
            double descriptionWidth = WidthRequest - 65;

            var title = new DordarioLabel
            {
                AutomationId = "ATLabel_Title",
                Text = EvtaBex.Resx.AppResources.lack_of_charge,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                DesignFont = DordarioLabel.HIRA_KAKU_PRO_N_W6,
                FontSize = FONTSIZE,
                Margin = new Thickness(42,0,42,0),
                MinimumFontSize = MINIMUM_FONTSIZE
            };

            var layout = new RelativeLayout();
            // The title fills the parent width at a fixed 44 height, the same 44 subtracted from
            // the scroll area height below.
            layout.Children.Add(title,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((p) => { return p.Width; }),
                Constraint.Constant(44));
            
            // Kept in a field so the spacer constraint closure can change its visibility at layout
            // time.
            mSeparator = new DordarioSeparator { IsVisible = false };

            var description = new DordarioLabel
                {
                AutomationId = "ATView_Description",
                Text = EvtaBex.Resx.AppResources.the_amount_of_charge_is_insufficient_ + "\r\n" + 
                    EvtaBex.Resx.AppResources.please_use_the_watch_in_conditions + "\r\n" +
                    EvtaBex.Resx.AppResources.also_when_you_remove_the_watch + "\r\n\r\n" +
                    EvtaBex.Resx.AppResources.the_guideline_for_the_amount,
                Style = SettingsStyle.DescriptionTextStyle(),
                Margin = new Thickness(15,0,15,0),
                LineSpacingExtra = 3
            };

            var image = new DordarioImage
            {
                Source = "cmn_figure_guide01"
            };

            var separator = new DordarioSeparator();

            var text = new DordarioLabel
            {
                AutomationId = "ATLabel_Recommended",
                Text = EvtaBex.Resx.AppResources.daily_charging_recommended,
                Style = SettingsStyle.SettingCellNameStyle()
            };

            var recommend = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    text,
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };

            AbsoluteLayout.SetLayoutFlags(recommend, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(recommend, new Rectangle(0, 0, 1, 1));

            var button = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Recommended",
                Style = SettingsStyle.SettingHelpButton(text, descriptionWidth),
                Children =
                {
                    recommend
                }
            };

            button.Clicked += (object s, EventArgs a) =>
            {
                // IsJapanese is evaluated on every tap, not once when the page is built.
                string uri = IsJapanese() ? JUDEN_JA_URI : JUDEN_EN_URI;
                Device.OpenUri(new Uri(uri));
            };

            var separator2 = new DordarioSeparator();

            var boxView = new BoxView();

            var sublayout = new RelativeLayout();
            
            // The description starts 45 below the scroll content top, and its height comes from
            // its text because no height constraint is given.
            sublayout.Children.Add(description,
                Constraint.Constant(0),
                Constraint.Constant(45),
                Constraint.RelativeToParent((p) => { return p.Width; }));
            
            // The image is centred by placing its 240 width at half the parent width minus 120,
            // e.g. x = 67.5 on a 375 width, and sits 28.5 below the description.
            sublayout.Children.Add(image,
                Constraint.RelativeToParent((p) => { return p.Width / 2 - 120; }),
                Constraint.RelativeToView(description, (relativeLayout, view) => { return view.Y + view.Height + 30 - 1.5; }),
                Constraint.Constant(240),
                Constraint.Constant(60));

            // Width is fixed to WidthRequest rather than tracking the parent.
            sublayout.Children.Add(separator,
                Constraint.Constant(0),
                Constraint.RelativeToView(image, (relativeLayout, view) => { return view.Y + view.Height + 30; }),
                Constraint.Constant(WidthRequest));

            // The button sits directly under the first separator, and the second separator sits
            // directly under the button.
            sublayout.Children.Add(button,
                Constraint.Constant(0),
                Constraint.RelativeToView(separator, (relativeLayout, view) => { return view.Y + view.Height; }),
                Constraint.RelativeToParent((p) => { return p.Width; }));
            
            sublayout.Children.Add(separator2,
                Constraint.Constant(0),
                Constraint.RelativeToView(button, (relativeLayout, view) => { return view.Y + view.Height; }),
                Constraint.Constant(WidthRequest));

            // Besides placing a 30-high spacer, this Y constraint sets mSeparator visibility. On
            // iOS with HeightRequest 667, the limit is 667 - 20 - 44 = 603, so a separator2 bottom
            // of 590 gives y = 620 and shows the divider.
            sublayout.Children.Add(boxView,
                Constraint.Constant(0),
                Constraint.RelativeToView(separator2, (relativeLayout, view) =>
                {
                    double y = view.Y + view.Height + 30;
                    double scrollViewMaxHeight = HeightRequest - PlatformMargin2() - 44;
                    if (y > scrollViewMaxHeight)
                    {
                        mSeparator.IsVisible = true;
                    }
                    else
                    {
                        mSeparator.IsVisible = false;
                    }
                    // The returned Y is separator2's bottom; the extra 30 counts only in the
                    // overflow check.
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent((p) => { return p.Width - 30; }),
                Constraint.Constant(30));

            mScrollView = new ScrollView();
            mScrollView.Content = sublayout;

            mLayout = new RelativeLayout();

            mLayout.Children.Add(layout,
                Constraint.Constant(0),
                Constraint.Constant(PlatformMargin()),
                Constraint.RelativeToParent((p) => { return p.Width; }),
                Constraint.Constant(44));

            // The scroll view starts under the title strip and fills the rest of the height, e.g.
            // on iOS at 667 it has y = 64 and height 603.
            mLayout.Children.Add(mScrollView,
                Constraint.Constant(0),
                Constraint.RelativeToView(layout, (relativeLayout, view) => { return view.Y + view.Height; }),
                Constraint.RelativeToParent((p) => { return p.Width; }),
                Constraint.RelativeToParent((p) => { return p.Height - PlatformMargin() - 44; }));

            // Drawn after the scroll view, at the same top edge, so it overlays the first pixels
            // of the scrolled content.
            mLayout.Children.Add(mSeparator,
                Constraint.Constant(0),
                Constraint.RelativeToView(layout, (relativeLayout, view) => { return view.Y + view.Height; }),
                Constraint.RelativeToParent((p) => { return p.Width; }));

            AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            
            Content = mLayout;
        }

        /// <summary>
        /// Top offset for the title strip: 20 on iOS, 0 on Android and other platforms.
        /// </summary>
        private double PlatformMargin()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return 0;
                case Device.iOS:
                    return 20;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Offset used only in the overflow check: 3 on Android, 20 on iOS, 0 on other platforms.
        /// </summary>
        private double PlatformMargin2()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return 3;
                case Device.iOS:
                    return 20;
                default:
                    return 0;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false reports the press as unhandled, so Xamarin.Forms applies its default
            // back behaviour.
            return false;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
        }

        protected override void OnDisappearingStarted()
        {
            base.OnDisappearingStarted();
        }

        public override bool VerifyLayoutCompletion()
        {
            // Layout completion is delegated entirely to the base helper.
            return VerifyStackLayoutCompletion();
        }
    }
}
