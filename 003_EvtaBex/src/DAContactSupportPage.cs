/*
 * Builds a support-contact page whose title warns of battery or solar cell deterioration,
 * depending on the constructor flag. Below it are a description and a tappable row that opens a
 * support web page chosen by the app language. The constructor stores the flag and size and then
 * calls InitLayout once. InitLayout nests RelativeLayouts: a 44-unit title bar pushed down by a
 * platform margin, over a ScrollView whose children are each placed below the previous one. A
 * separator under the title is shown or hidden from inside a layout constraint, according to
 * whether the scrolled content reaches past the visible height.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

using EvtaBex.Resx;


namespace EvtaBex
{
    /// <summary>
    /// data_contacting_supoort page
    /// </summary>
    public class DAContactSupportPage : GarrezoAppPage
    {
        //time of page push animation
        const uint ANIM_MAX_TIME = 500;

        /// <summary>
        /// Only one of these is opened per tap: the first when GarrezoAppPage.IsJapanese() returns
        /// true, the second for every other language.
        /// </summary>
        private readonly string MADOGUCHI_JA_URI = "https://members.vendor.example/jp/support/repair/g001.php?ct=20";
        private readonly string MADOGUCHI_EN_URI = "http://world.vendor.example/support/changecountry/";

        private ScrollView mScrollView;                 //scroll view
        private RelativeLayout mLayout;

        private readonly int FONTSIZE = 16;
        private readonly int MINIMUM_FONTSIZE = 12;
        /// <summary>
        /// Created hidden in InitLayout and toggled while the white box is laid out, so it appears
        /// as a divider under the title only when the content is taller than the space below it.
        /// </summary>
        private DordarioSeparator mSeparator;
        /// <summary>
        /// True selects the battery deterioration title, false the solar cell one; it is read only
        /// in InitLayout.
        /// </summary>
        private bool mFlag;

        /// <summary>
        /// Initializes a new instance of the CASIOID.DAContactSupportPage class.
        /// </summary>
        /// <param name="aFlag">If set to <c>true</c> a flag.</param>
        /// <param name="aWidth">WidthRequest</param>
        /// <param name="aHeight">HeightRequest</param>
        public DAContactSupportPage(bool aFlag, double aWidth, double aHeight)
        {
            // The flag and both size requests must be set before InitLayout, which reads them for
            // the title text, constant widths and the overflow threshold.
            mFlag = aFlag;
            ExpandContentToNavigationBar = true;
            NavigationBar.BackgroundColor = Color.Transparent;

            WidthRequest = aWidth;
            HeightRequest = aHeight;

            InitLayout();
        }

        //ページの初期化
        void InitLayout()
        {
            var aTheme = App.Model.AppTheme();
            // Width passed to the help button style; for example a 375-wide page gives 310.
            double width = WidthRequest - 65;

            var titleLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Title",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                DesignFont = DordarioLabel.HIRA_KAKU_PRO_N_W6,
                FontSize = FONTSIZE,
                Margin = new Thickness(42, 0, 42, 0),
                MinimumFontSize = MINIMUM_FONTSIZE
            };

            if (mFlag)
            {
                titleLabel.Text = AppResources.possibility_of_battery_deterioration;
            }
            else
            {
                titleLabel.Text = AppResources.possibility_of_solar_cell_deterioration;
            }
            RelativeLayout titleLayout = new RelativeLayout();
            // The label spans the full width at a fixed 44 height, and its 42-unit side margins
            // narrow the text area; MinimumFontSize lets the text shrink from 16 to 12.
            titleLayout.Children.Add(
                titleLabel, 
                Constraint.Constant(0), 
                Constraint.Constant(0), 
                Constraint.RelativeToParent(p => p.Width), 
                Constraint.Constant(44));


            mSeparator = new DordarioSeparator { IsVisible = false };

            var deButton = new DordarioLabel
            {
                AutomationId = "ATView_Description",
                Text = AppResources.we_would_like_to_confirm_the_state,
                Style = SettingsStyle.DescriptionTextStyle(),
                Margin = new Thickness(15, 0, 15, 0),
                LineSpacingExtra = 3

            };

            var SeparatorTop = new DordarioSeparator();

            var descriptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Recommended",
                Text = AppResources.postal_bringin_repair,
                Style = SettingsStyle.SettingCellNameStyle(),
            };

            var iconExLayout = new StackLayout
            {
                Children =
                        {
                            descriptionLabel,
                            new DordarioImage
                            {
                                Style = SettingsStyle.SettingCellIndicatorStyle()
                            }
                        },
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            // Flags All with bounds (0,0,1,1) make the icon row fill the button's whole width and
            // height proportionally.
            AbsoluteLayout.SetLayoutFlags(iconExLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(iconExLayout, new Rectangle(0, 0, 1, 1));

            var button = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Recommended",
                Style = SettingsStyle.SettingHelpButton(descriptionLabel, width),
            };
            button.Children.Add(iconExLayout);
            // The URI is chosen at tap time, so the current language decides which page opens.
            button.Clicked += (s, a) =>
            {
                string uri = GarrezoAppPage.IsJapanese() ? MADOGUCHI_JA_URI : MADOGUCHI_EN_URI;
                Device.OpenUri(new System.Uri(uri));
            };

            DordarioSeparator binFooter = new DordarioSeparator();

            var whiteBox = new BoxView();

            RelativeLayout cellLayout = new RelativeLayout();
            // The description starts 45 units below the top of the scroll content; with no height
            // constraint it sizes to its wrapped text.
            cellLayout.Children.Add(deButton,
                Constraint.Constant(0),
                Constraint.Constant(45),
                Constraint.RelativeToParent(p => p.Width)
            );

            // Each following child takes its Y from the bottom of the view above it, so a taller
            // description pushes the separator, button and footer down together; here the gap is
            // 30.
            cellLayout.Children.Add(SeparatorTop,
                Constraint.Constant(0),
                Constraint.RelativeToView(deButton, (relativeLayout, view) =>
                {
                    return view.Y + view.Height + 30;
                }),
                Constraint.Constant(WidthRequest)
            );


            // The button sits flush under the separator, with no gap.
            cellLayout.Children.Add(button,
                Constraint.Constant(0),
                Constraint.RelativeToView(SeparatorTop, (relativeLayout, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent(p => p.Width)
            );



            cellLayout.Children.Add(binFooter,
                Constraint.Constant(0),
                Constraint.RelativeToView(button, (relativeLayout, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.Constant(WidthRequest)
            );

            cellLayout.Children.Add(whiteBox,
                Constraint.Constant(0),
                Constraint.RelativeToView(binFooter, (relativeLayout, view) =>
                {
                    // The bottom of the 30-high white box is compared with the visible limit. On
                    // iOS with HeightRequest 667 the limit is 667-20-44=603, so a footer ending at
                    // 590 gives 620 and shows the separator. On Android the limit is 667-3-44=620,
                    // where 620 is not greater and the separator stays hidden.
                    double tmpY = view.Y + view.Height + 30;
                    double tmpMax = HeightRequest - PlatformMargin2() - 44;
                    if (tmpY > tmpMax)
                    {
                        mSeparator.IsVisible = true;
                    }
                    else
                    {
                        mSeparator.IsVisible = false;
                    }

                    // The box starts right at the footer's bottom; this lambda runs whenever
                    // layout is recomputed, which is when the separator's visibility is refreshed.
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent(p => p.Width - 30),
                Constraint.Constant(30)
            );

            mScrollView = new ScrollView
            {
                Content = cellLayout,
            };

            mLayout = new RelativeLayout();
            // The title bar starts at y=20 on iOS and y=0 on Android and other platforms.
            mLayout.Children.Add(
                titleLayout,
                Constraint.Constant(0),
                Constraint.Constant(PlatformMargin()), 
                Constraint.RelativeToParent(p => p.Width), 
                Constraint.Constant(44));

            // The scroll view fills the rest of the page, for example 667-20-44=603 on iOS, so the
            // title and scroll area together match the parent's height.
            mLayout.Children.Add(mScrollView,
                Constraint.Constant(0),
                Constraint.RelativeToView(titleLayout, (relativeLayout, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent(p => p.Width),
                Constraint.RelativeToParent(p => p.Height - PlatformMargin() - 44)
            );

            // Added last so it is drawn above the top edge of the scroll view; it has no height
            // constraint and takes its own size.
            mLayout.Children.Add(mSeparator,
                Constraint.Constant(0),
                Constraint.RelativeToView(titleLayout, (relativeLayout, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent(p => p.Width)
            );

            // These attached values are read only by an AbsoluteLayout parent and place mLayout at
            // the origin with its own size.
            AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            Content = mLayout;
        }

        //プラットフォーム毎のマージン
        double PlatformMargin()
        {
            // Top offset for the title bar: 20 on iOS, 0 elsewhere.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return 0;

                case Device.iOS:
                    return 20;
            }
            return 0;
        }

        /// <summary>
        /// Used only in the overflow threshold, not for placement; it differs from PlatformMargin
        /// only on Android, where it is 3 instead of 0.
        /// </summary>
        double PlatformMargin2()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return 3;

                case Device.iOS:
                    return 20;
            }
            return 0;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the back press unhandled here, so the default back navigation
            // proceeds.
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
            // Layout completion is decided entirely by the base stack-layout check.
            return base.VerifyStackLayoutCompletion();
        }
    }
}
