/*
 * Asks the user to confirm withdrawing privacy consent: a red bordered box holding an alert icon
 * and a description sits centred above a full-width OK button, and every element is placed by hand
 * in an AbsoluteLayout on each size change. Pressing OK while the watch is connected only shows an
 * alert and pops the page. Otherwise a loading overlay is shown, the three privacy flags are
 * cleared and the setting is written through App.Model. Its callback is moved to the main thread
 * and runs once the overlay is hidden: success wipes the app settings and makes a new
 * PrivacyPolicyPage the root, while failure shows a network alert and pops.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;
using Device = Xamarin.Forms.Device;
using SyraZo;

namespace EvtaBex
{
    public class PrivacyNoticeWithdrawPage : GarrezoAppPage
    {
        /// <summary>
        /// Layout sizes in device-independent units; the box is 270 wide, so the text inside is 270
        /// - 2 × 30 = 210 wide.
        /// </summary>
        private static readonly double DescriptionBorderAreaWidth = 270;
        private static readonly double BorderInnerMargin = 30.0;
        private static readonly double AlertIconSize = 24.0;
        private static readonly double AlertIconBottomMargin = 20.0;
        private static readonly double OkButtonHeight = 65;

        private DordarioShapeView mBorder;
        private DordarioImage mAlertIcon;
        private DordarioLabel mDescriptionLabel;
        private DordarioButton mOkButton;

        private LoadingOverlay mLoading;

        /// <summary>
        /// Set to true only on the disconnected path, and cleared at the end of the overlay-hide
        /// callback.
        /// </summary>
        public bool IsBusy
        {
            get; private set;
        }

        public PrivacyNoticeWithdrawPage() : base()
        {
             Title = AppResources.check;
            StatusBarBackgroundVisible = true;

            var layout = new AbsoluteLayout();

            // Children are added with no bounds; OnSizeChanged places them, and the button, added
            // last, is drawn on top.
            mBorder = new DordarioShapeView
            {
                Shape = DordarioShapeView.ShapeType.Rectangle,
                BorderWidth = 1,
                BorderRadius = 0,
                Color = Color.Red
            };
            layout.Children.Add(mBorder);

            mAlertIcon = new DordarioImage
            {
                Source = "cmn_gdpr_alert"
            };
            layout.Children.Add(mAlertIcon);

            mDescriptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                Text = AppResources.stop_using_this_app_and_delete_data_and_information_stored_on_the_server,
                FontSize = 13,
                LineSpacingExtra = 5
            };
            layout.Children.Add(mDescriptionLabel);

            mOkButton = new DordarioButton
            {
                AutomationId = "ATButton_Ok",
                Spacing = 0,
                Text = AppResources.agree_and_execute,
                FontSize = 14,
                TextColor = App.Model.AppTheme().GetTextColor(AppTheme.COLOR_SEND_WATCH),
                CornerRadius = 0
            };
            mOkButton.Clicked += MOkButton_Clicked;
            layout.Children.Add(mOkButton);

            Content = layout;
        }

        public override void OnSizeChanged()
        {
            base.OnSizeChanged();

            Size size = PageContent.Bounds.Size;
            // w1 = 270 - 60 = 210; h1 is the measured text height at that width, and the box
            // height is h1 + 60 + 24 + 20, e.g. 204 for h1 = 100.
            double w1 = DescriptionBorderAreaWidth - BorderInnerMargin * 2;
            double h1 = DependencyService.Get<IDependencyUtils>().GetHeight2(mDescriptionLabel, w1);
            double borderHeight = h1 + BorderInnerMargin * 2 + AlertIconSize + AlertIconBottomMargin;

            // Centred in the area above the button; on a 375×667 page with a 204 box, x = (375 -
            // 270) / 2 = 52.5 and y = (667 - 65 - 204) / 2 = 199.
            var borderBounds = new Rectangle(
                (size.Width - DescriptionBorderAreaWidth) / 2,
                (size.Height - OkButtonHeight - borderHeight) / 2,
                DescriptionBorderAreaWidth,
                borderHeight);
            AbsoluteLayout.SetLayoutBounds(mBorder, borderBounds);

            var alertIconBounds = new Rectangle(
                (size.Width - AlertIconSize) / 2,
                borderBounds.Top + BorderInnerMargin,
                AlertIconSize,
                AlertIconSize);
            AbsoluteLayout.SetLayoutBounds(mAlertIcon, alertIconBounds);

            // With x = (375 - 210) / 2 = 82.5 the text keeps the same 30-unit inset from the box
            // sides as the icon does from its top.
            var descriptionBounds = new Rectangle(
                (size.Width - w1) / 2,
                alertIconBounds.Bottom + AlertIconBottomMargin,
                w1,
                h1);
            AbsoluteLayout.SetLayoutBounds(mDescriptionLabel, descriptionBounds);

            // Full-width strip 65 high at the bottom, matching the height kept free in the box
            // centring.
            var okBounds = new Rectangle(0, size.Height - OkButtonHeight, size.Width, OkButtonHeight);
            AbsoluteLayout.SetLayoutBounds(mOkButton, okBounds);
        }

        #region private methods

        private async void MOkButton_Clicked(object sender, EventArgs e)
        {
            // While connected nothing is written; the page just explains and closes.
            if (App.Model.IsConnected)
            {
                await DisplayAlert(
                    AppResources.initialization_failed,
                    AppResources.please_disconnect_from_the_watch_and_try_again,
                    AppResources.ok);
                Navigation?.Pop(true);
            }
            else
            {
                IsBusy = true;
                mLoading = new LoadingOverlay();
                Navigation.ShowOverlay(mLoading);

                // All three flags are cleared before the one write, so consent is withdrawn as a
                // whole.
                var setting = AppModel.PrivacySetting;
                setting.Mandatory = false;
                setting.OptionAdobeAnalytics = false;
                setting.OptionGoogleAnalytics = false;

                // The result is passed on with BeginInvokeOnMainThread because OnWithdrawFinished
                // touches the overlay, navigation and alerts.
                App.Model.WritePrivacySetting(setting, (success) =>
                {
                    Device.BeginInvokeOnMainThread(() => OnWithdrawFinished(success));
                });
            }
        }

        private void OnWithdrawFinished(bool success)
        {
            // All follow-up runs inside the hide callback, so navigation and alerts come only
            // after the overlay has gone.
            mLoading.RequestHide(async () =>
            {
                if (success)
                {
                    // Local settings are cleared before the new first page is built.
                    AppSettings.Instance.DeleteSettings();
                    AppSettings.Instance.SetOnce();

                    var page = new PrivacyPolicyPage();
                    var background = AppModel.CreateBackgroundView(true);
                    // Inserting the policy page at index 0 and then popping to it without
                    // animation leaves it as the only page, so the settings screens can't be
                    // reached with Back.
                    Navigation?.InsertPage(page, 0, background);
                    Navigation?.PopTo(page, false);
                }
                else
                {
                    await DisplayAlert(
                        AppResources.initialization_failed,
                        AppResources.check_the_network_environment_and_try_again,
                        AppResources.ok);
                    Navigation?.Pop(true);
                }
                // Reached on both outcomes; on failure this comes only after the alert is
                // dismissed.
                IsBusy = false;
            }, true);
        }

        #endregion
    }
}
