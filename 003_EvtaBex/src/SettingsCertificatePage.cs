/*
* ==============================================================================
*
* Filename: SettingsCertificatePage.cs
*
* Description: Settings Certificate Page
*
* Version: 1.0
* Created: 2018/6/1
*
* ==============================================================================
*/
using System;

using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;
using SyraZo.Native;
using EvtaBex.Resx;

namespace EvtaBex
{
    /// <summary>
    /// Settings Certificate Page
    /// </summary>
    public partial class SettingsCertificatePage : GarrezoAppPage
    {
        // Overlay
        private LoadingOverlay mLoadingOverlay;

        /// <summary>
        /// Kept so the network error overlay can be managed after an incomplete authentication
        /// result.
        /// </summary>
        private NetworkErrorOverlay mNetworkErrorOverlay;
        /// <summary>
        /// Only its zero value is tested; it is incremented when the loading overlay is first shown
        /// and when the authentication result arrives.
        /// </summary>
        private int tapCount = 0;

        // PPL SDK instance
        private PPLAuthenticate mPPLAuthenticate = null;

        // Screen name for analytics
        protected override string ScreenNameForAnalytics { get { return "Premium Production Line Certificate"; }}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aIdentifier">Identifier.</param>
        public SettingsCertificatePage(string aIdentifier, double aWidth, double aHeight)
        {
            // The content extends under the navigation bar, which OnAppearingStarted makes
            // transparent, so the black page shows behind it.
            this.ExpandContentToNavigationBar = true;
            StatusBarBackgroundVisible = true;
            this.BackgroundColor = Color.Black;
            // The requested size given here is reused by every layout builder below as the page's
            // width and height.
            this.WidthRequest = aWidth;
            this.HeightRequest = aHeight;

            // PPL SDK call function
            mPPLAuthenticate = PPLAuthenticate.Instance;
            // The handler is attached before the request is made, so a result raised during
            // RequestAuthenticate is still received.
            mPPLAuthenticate.OnAuthenticateFinished += OnAuthenticateFinishedEvent;
            mPPLAuthenticate.RequestAuthenticate(aIdentifier);
        }

        /// <summary>
        /// OnAuthenticateFinishedEvent
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void OnAuthenticateFinishedEvent(object sender, OnAuthenticateFinishedEventArgs e)
        {
            // The instance is shared, so the handler detaches itself on the first result, and
            // later results cannot rebuild this page.
            mPPLAuthenticate.OnAuthenticateFinished -= OnAuthenticateFinishedEvent;

            // Page content is built only here, once the result is known; until then the page shows
            // its black background and the loading overlay.
            InitLayout(e.Serial, e.ResultStatus);
            // If the result arrives before OnAppearingStarted runs, tapCount is already 1 and the
            // loading overlay is never shown.
            tapCount++;

            // hide Overlay
            if (mLoadingOverlay != null)
            {
                // The overlay is hidden and the field cleared, so a later result cannot hide it a
                // second time.
                Navigation.HideOverlay(mLoadingOverlay);
                mLoadingOverlay = null;
            }

            // An incomplete status has already produced the no-serial layout above, so the error
            // overlay is drawn over that layout.
            if (e.ResultStatus == PPLSerialStatus.Incomplete)
            {
                ShowNetworkErrorOverlay();
            }
        }

        /// <summary>
        /// Init page
        /// </summary>
        ///
        /// <param name="aSerialNo">Serial number.</param>
        /// <param name="aState">Status.</param>
        private void InitLayout(string aSerialNo, PPLSerialStatus aState)
        {
            ScrollView sv = new ScrollView();

            if (aState == PPLSerialStatus.Success)
            {
                // A serial is shown only when the status is Success and the value is non-null,
                // non-empty and not "NG"; Success with "NG" falls back to the no-serial layout.
                if (aSerialNo != string.Empty && aSerialNo != null && aSerialNo != "NG")
                {
                    sv.Content = CreateContentLayout(aSerialNo);
                }
                else
                {
                    sv.Content = CreateNoSerialContentLayout();
                }
            }
            else
            {
                sv.Content = CreateNoSerialContentLayout();
            }

            AbsoluteLayout.SetLayoutFlags(sv, AbsoluteLayoutFlags.PositionProportional);
            // With PositionProportional, the 0, 0 position is a proportion, while the width and
            // height are absolute values taken from the requested page size.
            AbsoluteLayout.SetLayoutBounds(sv, new Rectangle(0, 0, WidthRequest, HeightRequest));
            Content = sv;
        }

        /// <summary>
        /// Get certificate AbsoluteLayout
        /// </summary>
        /// <param name="aSerialNo">Serial number.</param>
        private AbsoluteLayout CreateContentLayout(string aSerialNo)
        {
            //Get theme
            IDordarioTheme theme = App.Model.AppTheme();
            // Get platform dependency utils
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();

            // The outer layout takes the page's requested size, so the full black BoxView and the
            // proportionally placed children share the same box.
            AbsoluteLayout absoluteLayout = new AbsoluteLayout
            {
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest,
            };

            var content = new BoxView
            {
                BackgroundColor = Color.FromRgb(0, 0, 0)
            };

            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, WidthRequest, HeightRequest));

            absoluteLayout.Children.Add(content);

            RelativeLayout rl = CreateBackgroundLayout();

            AbsoluteLayout.SetLayoutFlags(rl, AbsoluteLayoutFlags.PositionProportional);
            // Proportional x 0.5 and y 1 anchor the background layout at the bottom centre of the
            // page.
            AbsoluteLayout.SetLayoutBounds(rl, new Rectangle(0.5d, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            absoluteLayout.Children.Add(rl);

            // Title PPL
            DordarioImage logo = new DordarioImage
            {
                AutomationId = "ATImage_PPL",
                Source = "cmn_figure_ppl",
            };

            AbsoluteLayout.SetLayoutFlags(logo, AbsoluteLayoutFlags.XProportional);
            // XProportional centres the 194×102 logo, while y stays absolute: 46 minus YMargin, so
            // 26 on Android and 46 on iOS.
            AbsoluteLayout.SetLayoutBounds(logo, new Rectangle(
                0.5, 46 - YMargin(),
                194, 102));

            absoluteLayout.Children.Add(logo);

            AbsoluteLayout tempLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5)
            };

            // The shadow effect goes on a transparent layer with the same bounds as
            // certificateLayout; the certificate content is added after it, so it draws above the
            // shadow.
            tempLayout.Effects.Add(Effect.Resolve("EffectType.ShadowEffect"));

            AbsoluteLayout certificateLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
            };

            // Description
            DordarioLabel lbDescription = new DordarioLabel()
            {
                AutomationId = "ATLabel_Description",
                Text = AppResources.this_certificate_proves,
                FontSize = 11,
                LineSpacingExtra = 5,
            };

            RelativeLayout serialLayout = CreateSerialLayout(aSerialNo);

            // The description height is measured at the 260 width it is given below, so the card
            // can grow with the text.
            double descriptionHeight = utils.GetHeight2(lbDescription, 260);

            // The card height is a 20 top gap, the description, a 30 gap, the 43-high serial row
            // and a 30 bottom gap; a 60 description gives 183.
            double certificateHeight = 20 + descriptionHeight + 30 + 43 + 30;

            AbsoluteLayout.SetLayoutFlags(tempLayout, AbsoluteLayoutFlags.XProportional);
            // The top edge is the logo top plus its 102 height plus a 30 gap: 178 on iOS and 158
            // on Android.
            AbsoluteLayout.SetLayoutBounds(tempLayout, new Rectangle(
                0.5, 46 - YMargin() + 102 + 30,
                300, certificateHeight));

            absoluteLayout.Children.Add(tempLayout);

            AbsoluteLayout.SetLayoutFlags(lbDescription, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(lbDescription, new Rectangle(
                0.5, 20,
                260, descriptionHeight));

            certificateLayout.Children.Add(lbDescription);

            AbsoluteLayout.SetLayoutFlags(serialLayout, AbsoluteLayoutFlags.XProportional);
            // The serial row starts 30 below the description and is 200×43, which matches the 43
            // in certificateHeight.
            AbsoluteLayout.SetLayoutBounds(serialLayout, new Rectangle(
                0.5, 20 + descriptionHeight + 30,
                200, 43));

            certificateLayout.Children.Add(serialLayout);

            AbsoluteLayout.SetLayoutFlags(certificateLayout, AbsoluteLayoutFlags.XProportional);
            // These bounds match the shadow layer exactly, so the shadow and the card content line
            // up.
            AbsoluteLayout.SetLayoutBounds(certificateLayout, new Rectangle(
                0.5, 46 - YMargin() + 102 + 30,
                300, certificateHeight));

            absoluteLayout.Children.Add(certificateLayout);

            return absoluteLayout;
        }

        /// <summary>
        /// Get no serialnumber AbsoluteLayout
        /// </summary>
        private AbsoluteLayout CreateNoSerialContentLayout()
        {
            //Get theme
            IDordarioTheme theme = App.Model.AppTheme();

            // Get platform dependency utils
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();

            AbsoluteLayout absoluteLayout = new AbsoluteLayout
            {
                WidthRequest = WidthRequest,
                HeightRequest = HeightRequest
            };

            var content = new BoxView
            {
                BackgroundColor = Color.FromRgb(0, 0, 0)
            };

            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, WidthRequest, HeightRequest));

            absoluteLayout.Children.Add(content);

            RelativeLayout rl = CreateBackgroundLayout();

            AbsoluteLayout.SetLayoutFlags(rl, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(rl, new Rectangle(0.5d, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            absoluteLayout.Children.Add(rl);

            // Title PPL
            DordarioImage logo = new DordarioImage
            {
                AutomationId = "ATImage_PPL",
                Source = "cmn_figure_ppl",
            };

            AbsoluteLayout.SetLayoutFlags(logo, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(logo, new Rectangle(
                0.5, 46 - YMargin(),
                194, 102));

            absoluteLayout.Children.Add(logo);

            AbsoluteLayout tempLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5)
            };

            tempLayout.Effects.Add(Effect.Resolve("EffectType.ShadowEffect"));

            AbsoluteLayout certificateLayout = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
            };

            // Description
            DordarioLabel lbDescription = new DordarioLabel()
            {
                AutomationId = "ATLabel_Description",
                Text = AppResources.this_certificate_proves,
                FontSize = 11,
                LineSpacingExtra = 5,
            };

            double descriptionHeight = utils.GetHeight2(lbDescription, 260);

            // Without a serial row, the 43 row and the 30 bottom gap are dropped; a 60 description
            // gives a card height of 110.
            double certificateHeight = 20 + descriptionHeight + 30;

            AbsoluteLayout.SetLayoutFlags(tempLayout, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(tempLayout, new Rectangle(
                0.5, 46 - YMargin() + 102 + 30,
                300, certificateHeight));

            absoluteLayout.Children.Add(tempLayout);

            AbsoluteLayout.SetLayoutFlags(lbDescription, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(lbDescription, new Rectangle(
                0.5, 20,
                260, descriptionHeight));

            certificateLayout.Children.Add(lbDescription);

            AbsoluteLayout.SetLayoutFlags(certificateLayout, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(certificateLayout, new Rectangle(
                0.5, 46 - YMargin() + 102 + 30,
                300, certificateHeight));

            absoluteLayout.Children.Add(certificateLayout);

            return absoluteLayout;
        }

        /// <summary>
        /// Create serialnumber layout
        /// </summary>
        /// <returns>The serial layout.</returns>
        /// <param name="aSerialNo">Serial number.</param>
        private RelativeLayout CreateSerialLayout(string aSerialNo)
        {
            RelativeLayout rl = new RelativeLayout();
            var serialBox = new DordarioImage
            {
                AutomationId = "ATImage_SerialBox",
                Source = "cmn_figure_serialbox"
            };
            var serialText = new DordarioLabel
            {
                AutomationId = "ATLabel_SerialNo",
                DesignFont = DordarioLabel.CRIMSONTEXT_ROMAN,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = String.Format("No.{0:X11}", aSerialNo), //This processing of notation doesn't matter now. [No,1A2B3C4D5E6F]
                FontSize = 22
            };

            // The box image sits at the origin at its natural size and sets the reference for the
            // text.
            rl.Children.Add(serialBox,
                Constraint.Constant(0), Constraint.Constant(0),
                null, null);

            // The text width follows the box width, so centred text stays centred within the box.
            rl.Children.Add(serialText,
                Constraint.Constant(0),
                Constraint.RelativeToView(serialBox, (relativeLayout, view) =>
                {
                    // The text top is 32 above the box bottom: a 10 inset plus the 22 font size.
                    return view.Y + view.Height - 10 - 22;
                }),
                Constraint.RelativeToView(serialBox, (relativeLayout, view) => { return view.Width; }),
                null);

            return rl;
        }

        /// <summary>
        /// Background Layout
        /// </summary>
        private RelativeLayout CreateBackgroundLayout()
        {
            // Get platform dependency utils
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();
            RelativeLayout rl = new RelativeLayout();

            DordarioImage bgImage = new DordarioImage
            {
                AutomationId = "ATImage_BackGroundPPL",
                Aspect = Aspect.AspectFill,
                Source = "cmn_bg_ppl",
            };

            DordarioLabel companyName = new DordarioLabel
            {
                AutomationId = "ATLabel_Company",
                Text = AppResources.yamagata_dordario,
                FontSize = 11,
                HorizontalTextAlignment = TextAlignment.Center
            };

            DordarioImage bottomCasioLogo = new DordarioImage
            {
                Source = "cmn_figure_ppl_casiologo",
            };

            // The background is as wide as the page and 5/4 as tall; a width of 320 gives 400, and
            // AspectFill crops the image to that box.
            rl.Children.Add(bgImage,
                Constraint.Constant(0), Constraint.Constant(0),
                Constraint.Constant(WidthRequest), Constraint.Constant(5 * WidthRequest / 4));

            // The x position centres an image taken to be 48 wide, and its top is 24 (15 + 9)
            // above the bottom of the background.
            rl.Children.Add(bottomCasioLogo,
                Constraint.RelativeToView(bgImage, (relativeLayout, view) => { return (view.Width - 48) / 2; }),
                Constraint.RelativeToView(bgImage, (relativeLayout, view) => { return view.Y + view.Height - 15 - 9; }),
                null, null);
            
            // The label width is measured beforehand, because the x constraint needs it to centre
            // the label over the background.
            double labelWidth = utils.GetMeasureText(companyName);

            rl.Children.Add(companyName,
                Constraint.RelativeToView(bgImage, (relativeLayout, view) => { return (view.Width - labelWidth) / 2; }),
                Constraint.RelativeToView(bottomCasioLogo, (relativeLayout, view) => { return view.Y - 10 - 11; }),
                null, null);

            return rl;
        }

        /// <summary>
        /// The value is subtracted from every top offset: 20 on Android and 0 on iOS and on all
        /// other platforms.
        /// </summary>
        private double YMargin()
        {
            switch (Xamarin.Forms.Device.RuntimePlatform)
            {
                case Device.Android:
                    return 20;
                case Device.iOS:
                    return 0;
                default:
                    return 0;
            }
        }

        protected override void OnAppearingStarted()
        {
            // Do the processing here to display animation smoothly
            base.OnAppearingStarted();

            // A transparent bar lets the black background, laid out under the navigation bar, show
            // through.
            NavigationBar.BackgroundColor = Color.Transparent;

            // tapCount stops the loading overlay from being shown once the result has come, or
            // again when the page reappears, for example after returning from another page.
            if (tapCount == 0)
            {
                mLoadingOverlay = new LoadingOverlay();
                Navigation.ShowOverlay(mLoadingOverlay);
                tapCount++;
            }
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            //Modify the color of the status bar.
            Navigation.StatusBarBackgroundColor = Color.FromHex("000000");

        }

        protected override void OnDisappearingStarted()
        {
            // The app's default status bar colour is restored before the base disappearing logic
            // runs.
            Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;

            base.OnDisappearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
        }

        protected override bool OnBackButtonPressed()
        {
            // The page pops itself with animation and returns true, so the default back handling
            // does not pop a second time.
            Navigation.Pop(true);
            return true;
        }

        public override bool VerifyLayoutCompletion()
        {
            // The layout check is handed to the base helper for stack layouts.
            return VerifyStackLayoutCompletion();
        }
    }
}
