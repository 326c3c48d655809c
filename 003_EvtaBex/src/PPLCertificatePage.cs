/*
 * Builds a full-screen certificate page for a watch from a serial-check status and a serial
 * string, then hands control back to a home page. The constructor stores the watch and status and
 * sizes the page, then InitLayout picks either the layout with a serial box or the one without and
 * wraps it in a ScrollView. Both layouts stack, in drawing order, a black fill, bottom-anchored
 * background art, a figure image, a shadowed block with a description, and a bottom OK strip.
 * Vertical positions come from YMargin and a measured label height. The OK strip and the back
 * button on a Failed status both go through nextPageNavigation, which stores the serial and puts a
 * home page beneath this one before popping. The appearing hooks set a black status bar and
 * restore the app colour when leaving, and a Failed status also raises a network error overlay
 * once appearing finishes.
 */
using System;
using Xamarin.Forms;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex
{
    public class PPLCertificatePage : GarrezoAppPage
    {
        /// <summary>
        /// Kept so that OnBackButtonPressed, which gets no arguments, can still navigate for the
        /// watch this page was built for.
        /// </summary>
        IWatch mWatch;
        /// <summary>
        /// Overwritten by the constructor. OnAppearingFinished and OnBackButtonPressed read it
        /// later to handle the Failed case.
        /// </summary>
        PPLSerialStatus mState = PPLSerialStatus.Success;

        public PPLCertificatePage(IWatch aWatch, String aSerialNo, PPLSerialStatus aState, double aWidth, double aHeight) : base()
        {
            mWatch = aWatch;
            mState = aState;
            // The layout builders read WidthRequest and HeightRequest to size the backdrop,
            // background art and bottom button, so both must be set before InitLayout runs.
            WidthRequest = aWidth;
            HeightRequest = aHeight;
            ExpandContentToNavigationBar = true;
            StatusBarBackgroundVisible = true;
            BackgroundColor = Color.Black;

            // Runs last because every builder depends on the size and colour values assigned
            // above.
            this.InitLayout(aWatch, aSerialNo, aState);
        }

        /// <summary>
        /// Picks a layout from the status and the serial, wraps it in a ScrollView so tall text can
        /// scroll, and sets that as the page content.
        /// </summary>
        void InitLayout(IWatch aWatch, String aSerialNo, PPLSerialStatus aState)
        {
            ScrollView scrollView = new ScrollView();

            if (aState == PPLSerialStatus.Success)
            {
                // The serial box appears only for a Success status with a real serial. A null,
                // empty or literal "NG" serial falls through to the layout without a serial box,
                // the same as any non-Success status.
                if(aSerialNo != string.Empty && aSerialNo != null && aSerialNo != "NG")
                {
                    scrollView.Content = CreateContentLayout(aWatch, aSerialNo);
                }
                else
                {
                    scrollView.Content = CreateNoSerialContentLayout(aWatch);
                }
            }
            else
            {
                scrollView.Content = CreateNoSerialContentLayout(aWatch);
            }

            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.PositionProportional);
            // The origin is (0, 0) and the size is taken as absolute values, so the scroll area
            // matches the page's requested width and height.
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, WidthRequest, HeightRequest));

            this.Content = scrollView;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            // Black matches the page background. OnDisappearingStarted restores the app-wide
            // colour, so these two hooks must stay paired.
            Navigation.StatusBarBackgroundColor = Color.FromHex("000000");
            NavigationBar.LeftButton.IsVisible = false;
            NavigationBar.BackgroundColor = Color.Transparent;
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            // The overlay is raised here rather than in the constructor, so it appears only after
            // the page has finished appearing.
            if (mState == PPLSerialStatus.Failed)
            {
                this.ShowNetworkErrorOverlay();
            }
        }

        protected override void OnDisappearingStarted()
        {
            base.OnDisappearingStarted();
            Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
        }

        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }

        /// <summary>
        /// Shared exit for the OK buttons and the failed back press. It first saves the serial that
        /// PPLAuthenticate holds for this watch's identifier, then inserts a home page at index 0
        /// beneath this page and pops with a slide-down animation.
        /// </summary>
        private void nextPageNavigation(IWatch aWatch) {
            String watch = aWatch.Identifier;
            AppSettings.Instance.SetWatchSerialNo(watch, PPLAuthenticate.Instance.GetSerial(watch));

            if (App.Model.IsConnected)
            {
                // While connected, the home page is built for the passed watch, and its backdrop
                // is a BoxView tinted with the status-bar colour of the watch's environmental
                // background file.
                HomePage homePage = HomePage.Create(aWatch, false);
                String fileName = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatch);
                BoxView barView = new BoxView { BackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(fileName) };
                Navigation.InsertPage(homePage, 0, barView);
                Navigation.Pop(true, PageSlideDownAnimation, App.Model.IsShowDigitalAttention);
            }
            else
            {
                // While disconnected, the home page uses the last connected watch instead of the
                // passed one. RemoveAllBackgroundPages is handed to Pop as its third argument.
                HomePage homePage = HomePage.Create(BLEManager.Instance.LastConnectedWatch, false);
                Navigation.InsertPage(homePage, 0, AppModel.CreateHomeBackgroundView(homePage.Watch));
                Navigation.Pop(true, PageSlideDownAnimation, Navigation.RemoveAllBackgroundPages);
            }
        }

        /// <summary>
        /// Builds the success layout: a figure, a transparent block holding the description and the
        /// serial box, and a full-width OK strip at the bottom. The backdrop and background art
        /// come first because later children draw on top.
        /// </summary>
        AbsoluteLayout CreateContentLayout(IWatch aWatch, String aSerialNo)
        {
            var theme = App.Model.AppTheme();
            var dependencyUtils = DependencyService.Get<IDependencyUtils>();

            double STATUS_BAR_HEIGHT = DordarioViewConstants.STATUS_BAR_HEIGHT;
            double NAVIGATION_BAR_HEIGHT = DordarioViewConstants.NAVIGATION_BAR_HEIGHT;

            AbsoluteLayout contentLayout = new AbsoluteLayout
            {
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest
            };

            // Fills the whole page area behind the background art, which is only 5/4 of the width
            // tall and may not cover the page.
            BoxView blackBox = new BoxView { BackgroundColor = Color.FromRgb(0, 0, 0)};
            AbsoluteLayout.SetLayoutFlags(blackBox, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(blackBox, new Rectangle(0, 0, WidthRequest, HeightRequest));
            contentLayout.Children.Add(blackBox);

            RelativeLayout backgroundLayout = CreateBackgroundLayout();
            AbsoluteLayout.SetLayoutFlags(backgroundLayout, AbsoluteLayoutFlags.PositionProportional);
            // Proportional position (0.5, 1) with auto size centres the art horizontally and pins
            // its bottom edge to the bottom of the layout.
            AbsoluteLayout.SetLayoutBounds(backgroundLayout, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            contentLayout.Children.Add(backgroundLayout);

            DordarioImage figurePPLImage = new DordarioImage
            {
                AutomationId = "ATImage_PPL",
                Source = "cmn_figure_ppl"
            };

            AbsoluteLayout.SetLayoutFlags(figurePPLImage, AbsoluteLayoutFlags.XProportional);
            // The figure's top is 46 minus YMargin, which gives 26 on Android and 46 on iOS. It is
            // 102 tall, and the text block below starts 30 under it.
            AbsoluteLayout.SetLayoutBounds(figurePPLImage, new Rectangle(0.5, 46 - YMargin(), 194, 102));
            contentLayout.Children.Add(figurePPLImage);

            // Has no children. It only carries the shadow effect, and it takes the same bounds as
            // contentLayout1 so the shadow sits behind the text layer added after it.
            AbsoluteLayout TitleTextContent = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5)
            };
            TitleTextContent.Effects.Add(Effect.Resolve("EffectType.ShadowEffect"));

            AbsoluteLayout contentLayout1 = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
            };

            DordarioLabel descriptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                Text = AppResources.this_certificate_proves,
                FontSize = 11,
                LineSpacingExtra = 5
            };

            RelativeLayout serialLayout = CreateSerialLayout(aSerialNo);

            // Measures the description's height at a width of 260. The label is later given that
            // same width, so the two numbers must change together.
            double labelSize = dependencyUtils.GetHeight2(descriptionLabel, 260);
            // Block height is a top pad of 20, the label, a gap of 30, the 43-tall serial box and
            // a bottom pad of 30. With a label height of 60 this gives 183, and the serial box's
            // top at 20+60+30=110.
            double pplLayoutHeight = (20 + labelSize + 30 + 43 + 30);

            AbsoluteLayout.SetLayoutFlags(TitleTextContent, AbsoluteLayoutFlags.XProportional);
            // Top is 46-YMargin+102+30, which is 158 on Android and 178 on iOS, just below the
            // figure.
            AbsoluteLayout.SetLayoutBounds(TitleTextContent, new Rectangle(0.5, 46 - YMargin() + 102 + 30, 300, pplLayoutHeight));
            contentLayout.Children.Add(TitleTextContent);

            AbsoluteLayout.SetLayoutFlags(descriptionLabel, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(descriptionLabel, new Rectangle(0.5, 20, 260, labelSize));
            contentLayout1.Children.Add(descriptionLabel);

            AbsoluteLayout.SetLayoutFlags(serialLayout, AbsoluteLayoutFlags.XProportional);
            // Placed inside contentLayout1, so its Y is relative to the block: it sits 30 below
            // the description's bottom edge.
            AbsoluteLayout.SetLayoutBounds(serialLayout, new Rectangle(0.5, 20 + labelSize + 30, 200, 43));
            contentLayout1.Children.Add(serialLayout);

            AbsoluteLayout.SetLayoutFlags(contentLayout1, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(contentLayout1, new Rectangle(0.5, 46 - YMargin() + 102 + 30, 300, pplLayoutHeight));
            contentLayout.Children.Add(contentLayout1);

            DordarioButton startButton = this.CreateStartButton();
            // The handler captures aWatch, so a tap always navigates for the watch passed in at
            // construction.
            startButton.Clicked += (sender, e) =>
            {
                this.nextPageNavigation(aWatch);
            };
            AbsoluteLayout.SetLayoutFlags(startButton, AbsoluteLayoutFlags.XProportional);
            // Full width and 50 tall, with its top at HeightRequest-50, so the strip sits flush
            // with the bottom of the page.
            AbsoluteLayout.SetLayoutBounds(startButton, new Rectangle(0.5, HeightRequest - 50, WidthRequest, 50));

            contentLayout.Children.Add(startButton);

            return contentLayout;
        }

        /// <summary>
        /// Same structure and coordinates as CreateContentLayout, but without the serial box. The
        /// block height therefore drops the 43+30, for example 20+60+30=110 with a 60-tall label.
        /// </summary>
        AbsoluteLayout CreateNoSerialContentLayout(IWatch aWatch)
        {
            var theme = App.Model.AppTheme();
            var dependencyUtils = DependencyService.Get<IDependencyUtils>();

            double STATUS_BAR_HEIGHT = DordarioViewConstants.STATUS_BAR_HEIGHT;
            double NAVIGATION_BAR_HEIGHT = DordarioViewConstants.NAVIGATION_BAR_HEIGHT;

            AbsoluteLayout contentLayout = new AbsoluteLayout
            {
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest
            };

            BoxView blackBox = new BoxView { BackgroundColor = Color.FromRgb(0, 0, 0) };
            AbsoluteLayout.SetLayoutFlags(blackBox, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(blackBox, new Rectangle(0, 0, WidthRequest, HeightRequest));
            contentLayout.Children.Add(blackBox);

            RelativeLayout backgroundLayout = CreateBackgroundLayout();
            AbsoluteLayout.SetLayoutFlags(backgroundLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(backgroundLayout, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            contentLayout.Children.Add(backgroundLayout);

            DordarioImage figurePPLImage = new DordarioImage
            {
                AutomationId = "ATImage_PPL",
                Source = "cmn_figure_ppl"
            };

            AbsoluteLayout.SetLayoutFlags(figurePPLImage, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(figurePPLImage, new Rectangle(0.5, 46 - YMargin(), 194, 102));
            contentLayout.Children.Add(figurePPLImage);

            AbsoluteLayout TitleTextContent = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5)
            };
            TitleTextContent.Effects.Add(Effect.Resolve("EffectType.ShadowEffect"));

            AbsoluteLayout contentLayout1 = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
            };

            DordarioLabel descriptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                Text = AppResources.this_certificate_proves,
                FontSize = 11,
                LineSpacingExtra = 5
            };

            double labelSize = dependencyUtils.GetHeight2(descriptionLabel, 260);
            double pplLayoutHeight = (20 + labelSize + 30);


            AbsoluteLayout.SetLayoutFlags(TitleTextContent, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(TitleTextContent, new Rectangle(0.5, 46 - YMargin() + 102 + 30, 300, pplLayoutHeight));
            contentLayout.Children.Add(TitleTextContent);

            AbsoluteLayout.SetLayoutFlags(descriptionLabel, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(descriptionLabel, new Rectangle(0.5, 20, 260, labelSize));
            contentLayout1.Children.Add(descriptionLabel);
            
            AbsoluteLayout.SetLayoutFlags(contentLayout1, AbsoluteLayoutFlags.XProportional);
            // Must keep the same bounds as TitleTextContent above so that the shadow layer and the
            // text layer line up.
            AbsoluteLayout.SetLayoutBounds(contentLayout1, new Rectangle(0.5, 46 - YMargin() + 102 + 30, 300, pplLayoutHeight));
            contentLayout.Children.Add(contentLayout1);

            DordarioButton startButton = this.CreateStartButton();
            startButton.Clicked += (sender, e) =>
            {
                this.nextPageNavigation(aWatch);
            };
            AbsoluteLayout.SetLayoutFlags(startButton, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(startButton, new Rectangle(0.5, HeightRequest - 50, WidthRequest, 50));

            contentLayout.Children.Add(startButton);

            return contentLayout;
        }

        /// <summary>
        /// Lays the serial text over a box image. The label has no height constraint and is
        /// positioned relative to the image's measured bounds.
        /// </summary>
        RelativeLayout CreateSerialLayout(String aSerialNo)
        {
            RelativeLayout relativeLayout = new RelativeLayout
            {
            };

            DordarioImage image1 = new DordarioImage
            {
                AutomationId = "ATImage_SerialBox",
                Source = "cmn_figure_serialbox"
            };

            DordarioLabel label1 = new DordarioLabel
            {
                AutomationId = "ATLabel_SerialNo",
                DesignFont = DordarioLabel.CRIMSONTEXT_ROMAN,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = String.Format("No.{0:X11}", aSerialNo),
                FontSize = 22
            };

            // Null width and height let the image keep its own size. The label below takes its
            // width from it.
            relativeLayout.Children.Add(image1,
                Constraint.Constant(0),
                Constraint.Constant(0),
                null, null
            );
            relativeLayout.Children.Add(label1,
                Constraint.Constant(0), //X
                Constraint.RelativeToView(image1,
                            (layout, view) => view.Y + view.Height - 10 - 22), //Y
                Constraint.RelativeToView(image1,
                            (layout, view) => view.Width), //Width
                null //Height
            );

            return relativeLayout;
        }

        /// <summary>
        /// Builds the background art with a centred logo near its bottom and a company label above
        /// the logo. The image's fixed size drives every other position.
        /// </summary>
        RelativeLayout CreateBackgroundLayout()
        {
            RelativeLayout backgroundLayout = new RelativeLayout
            {
                Margin = new Thickness(0, 0, 0, 0)
            };

            DordarioImage bgImage = new DordarioImage
            {
                AutomationId = "ATImage_BackGroundPPL",
                Aspect = Aspect.Fill,
                Source = "cmn_bg_ppl"
            };

            DordarioLabel companyLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Company",
                Text = AppResources.yamagata_dordario,
                FontSize = 11,
                HorizontalTextAlignment = TextAlignment.Center
            };


            DordarioImage companyLogoImage = new DordarioImage
            {
                Source = "cmn_figure_ppl_casiologo"
            };

            backgroundLayout.Children.Add(bgImage,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.Constant(WidthRequest),
                Constraint.Constant((double)5 * WidthRequest / 4)
            );

            backgroundLayout.Children.Add(companyLogoImage,
                Constraint.RelativeToView(bgImage,
                (relativeLayout, view) => (view.Width - 48) / 2),
                Constraint.RelativeToView(bgImage,
                (relativeLayout, view) => view.Y + view.Height - 50 - 15 - 9),
                null, null
            );

            var dependencyUtils = DependencyService.Get<IDependencyUtils>();
            // Measured once when the layout is built. The closure below reuses that width to
            // centre the label, so later text changes are not re-measured.
            double labelWidth = dependencyUtils.GetMeasureText(companyLabel);
            backgroundLayout.Children.Add(companyLabel,
                Constraint.RelativeToView(bgImage,
                (relativeLayout, view) => (view.Width - labelWidth) / 2),
                Constraint.RelativeToView(companyLogoImage,
                (relativeLayout, view) => view.Y - 10 - 11),
                null, null
            );

            return backgroundLayout;
        }

        /// <summary>
        /// Builds a black, square-cornered button whose content is an OK label followed by a
        /// disclosure arrow. Both are sized from the measured label width and centred as one unit.
        /// </summary>
        DordarioButton CreateStartButton()
        {
            var dependencyUtils = DependencyService.Get<IDependencyUtils>();

            DordarioButton startButton = new DordarioButton
            {
                AutomationId = "ATButton_Close",
                BackgroundColor = Color.Black,
                CornerRadius = 0,
                Spacing = 0
            };

            AbsoluteLayout contentLayout = new AbsoluteLayout { };

            DordarioLabel startLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Start",
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Text = AppResources.ok,
                FontSize = 14,
            };
            contentLayout.Children.Add(startLabel);

            DordarioImage nextButtonImage = new DordarioImage()
            {
                Source = "cmn_cell_disclosure_indicator"
            };
            contentLayout.Children.Add(nextButtonImage);

            // Adds a tenth of YMargin to the measured text width, which is 2 on Android and 0 on
            // iOS. A measured 20 therefore gives 22 on Android.
            double startLabelWidth = dependencyUtils.GetMeasureText(startLabel) + YMargin()*0.1;
            // Label, a 10 gap and a 10-wide arrow. Continuing the example, the arrow sits at X 32
            // and the unit is 42 wide.
            double layoutWidth = startLabelWidth + 10 + 10;
            AbsoluteLayout.SetLayoutFlags(startLabel, AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(startLabel, new Rectangle(0, 0.5, startLabelWidth, 15));

            AbsoluteLayout.SetLayoutFlags(nextButtonImage, AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(nextButtonImage, new Rectangle(startLabelWidth + 10, 0.5, 10, 15));

            AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.PositionProportional);
            // Proportional position (0.5, 0.5) centres the 21-tall unit inside the button.
            AbsoluteLayout.SetLayoutBounds(contentLayout, new Rectangle(0.5, 0.5, layoutWidth, 21));

            startButton.Children.Add(contentLayout);

            return startButton;
        }

        /// <summary>
        /// Builds a 30% black dimming overlay with a centred 290-wide white card holding a network
        /// error message and an OK button. The OK button calls nextPageNavigation for the given
        /// watch.
        /// </summary>
        AbsoluteLayout CreateNoPPLLayout(IWatch aWatch)
        {
            AbsoluteLayout noPPLLayout = new AbsoluteLayout()
            { 
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.3)
            };

            DordarioShapeView shapeView = new DordarioShapeView { BackgroundColor = Color.White, BorderWidth = 1, CornerRadius = 4 };
            DordarioLabel unableLabel = new DordarioLabel
            {
                Margin = new Thickness(20, 20, 20, 20),
                Text = AppResources.unable_to_connect_to_network,
                FontSize = 14,
                TextColor = Color.Black
            };

            DordarioButton okButton = new DordarioButton
            {
                Margin = new Thickness(20, 20, 20, 20),
                Text = AppResources.ok,
                Spacing = 0,
                FontSize = 14,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("333333")
            };
            okButton.Clicked += (s, e) =>
            {
                this.nextPageNavigation(aWatch);
            };

            RelativeLayout relativeLayout = new RelativeLayout();
            relativeLayout.Children.Add(shapeView,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(p => p.Width),
                        Constraint.RelativeToView(okButton, (layout, view) => view.Y + view.Height + 20)
                    );
            relativeLayout.Children.Add(unableLabel,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(p => p.Width),
                        null
                    );
            relativeLayout.Children.Add(okButton,
                        Constraint.Constant(0),
                        Constraint.RelativeToView(unableLabel, (layout, view) => view.Y + view.Height),
                        Constraint.RelativeToParent(p => p.Width),
                        Constraint.Constant(90)
                    );

            AbsoluteLayout.SetLayoutFlags(relativeLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(relativeLayout, new Rectangle(0.5, 0.5, 290, AbsoluteLayout.AutoSize));
            noPPLLayout.Children.Add(relativeLayout);

            return noPPLLayout;
        }

        /// <summary>
        /// Vertical adjustment per platform: 20 on Android and 0 on iOS or any other platform. It
        /// is subtracted from top offsets and scaled into the start label's width.
        /// </summary>
        double YMargin()
        {
            switch(Device.RuntimePlatform)
            {
                case (Device.Android):
                    return 20;
                case (Device.iOS):
                    return 0;
            }
            return 0;
        }

        protected override bool OnBackButtonPressed()
        {
            // A Failed status leaves the page the same way as the OK button. Any other status only
            // clears the background pages. Both branches return false.
            if (mState == PPLSerialStatus.Failed)
            {
                nextPageNavigation(mWatch);
            }
            else
            {
                Navigation.RemoveAllBackgroundPages();
            }
            return false;
        }
    }
}
