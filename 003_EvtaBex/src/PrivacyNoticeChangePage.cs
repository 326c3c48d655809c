/*
 * Builds a settings-style page with two tappable rows: one re-runs the privacy notice agreement
 * and one opens the withdrawal confirmation page. Tapping the change row pushes a
 * PrivacyNoticeAgreementPage, and when that page reports completion, crash reporting is enabled if
 * the Google Analytics option is set and navigation returns to the page that opened this one.
 * Reconnection on App.Model is turned off when the page starts appearing and turned back on when
 * it is disposed.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;
using Device = Xamarin.Forms.Device;
using SyraZo;

namespace EvtaBex
{
    public class PrivacyNoticeChangePage : GarrezoAppPage
    {
        /// <summary>
        /// Page given by the caller; the change flow returns to it with PopTo, so this page and the
        /// agreement page are left in one step.
        /// </summary>
        private readonly GarrezoAppPage mPageFrom;

        public PrivacyNoticeChangePage(GarrezoAppPage pageFrom)
        {
            mPageFrom = pageFrom;

            Title = AppResources.change_agreement_to_privacy_notice;
            StatusBarBackgroundVisible = true;

            var theme = App.Model.AppTheme();
            // Each row is a StackLayout, which raises no click of its own, so a
            // TapGestureRecognizer is attached after the row is built.
            var buttonChange = new StackLayout
            {
                AutomationId = "ATButton_Change",
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children = {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_Change",
                        Text = AppResources.change_of_agreement_concerning_analysis_of_app_operation_status,
                        FontSize = 13,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(15, 15, 15, 15),
                        LineSpacingExtra = 3
                    },
                    new DordarioImage
                    {
                        AutomationId = "ATImage_Change",
                        Source = "cmn_cell_disclosure_indicator",
                        Margin = new Thickness(0, 15, 15, 15)
                    }
                }
            };
            var changeTapRecognizer = new TapGestureRecognizer();
            changeTapRecognizer.Tapped += ChangeButtonTapRecognizer_Tapped;
            buttonChange.GestureRecognizers.Add(changeTapRecognizer);

            // Unlike the change row, this row has no disclosure image and uses the fatal text
            // colour.
            var buttonWithdraw = new StackLayout
            {
                AutomationId = "ATButton_Withdraw",
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children = {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_Withdraw",
                        Text = AppResources.withdrawal_of_agreement_contents_service_suspension,
                        FontSize = 13,
                        TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_FATALTEXT),
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(15, 15, 15, 15),
                        LineSpacingExtra = 3
                    }
                }
            };
            var withdrawTapRecognizer = new TapGestureRecognizer();
            withdrawTapRecognizer.Tapped += WithdrawButtonTapRecognizer_Tapped;
            buttonWithdraw.GestureRecognizers.Add(withdrawTapRecognizer);

            var description = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                Text = AppResources.customers_who_do_not_agree_with_the_provision_of_functions_for_information_collection,
                FontSize = 12,
                LineSpacingExtra = 3,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                Margin = new Thickness(15, 10, 15, 0)
            };

            // Each row sits between two separators, and the separator above it has a top margin of
            // 35 to open a gap; Spacing 0 keeps the separators flush against the rows.
            var scrollView = new ScrollView()
            {
                Orientation = ScrollOrientation.Vertical,
                Content = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Children =
                    {
                        new DordarioSeparator{ Margin = new Thickness(0, 35, 0, 0) },
                        buttonChange,
                        new DordarioSeparator{ Margin = new Thickness(0, 0, 0, 0) },
                        new DordarioSeparator{ Margin = new Thickness(0, 35, 0, 0) },
                        buttonWithdraw,
                        new DordarioSeparator{ Margin = new Thickness(0, 0, 0, 0) },
                        description
                    }
                }
            };

            Content = scrollView;
        }

        /// <summary>
        /// Undoes the call in OnAppearingStarted; this runs on every dispose, even if the page
        /// never appeared.
        /// </summary>
        public override void Dispose()
        {
            App.Model.SetReconnectionEnabled(true);

            base.Dispose();
        }

        /// <summary>
        /// Disables reconnection after the base appearing logic has run, for as long as this page
        /// is in use.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            App.Model.SetReconnectionEnabled(false);
        }

        private void ChangeButtonTapRecognizer_Tapped(object sender, EventArgs e)
        {
            // The terms-of-use flow creates the same page with true; this page passes false.
            var page = new PrivacyNoticeAgreementPage(false);
            // The Google Analytics flag is read when the event fires, not when the page is built.
            page.AgreementFinished += delegate
            {
                if (Library.Instance.PrivacySetting.OptionGoogleAnalytics)
                {
                    DependencyService.Get<IDependencyUtils>().EnableCrashlytics();
                }

                Navigation.PopTo(mPageFrom, true);
            };
            Navigation.Push(page, true);
        }

        private void WithdrawButtonTapRecognizer_Tapped(object sender, EventArgs e)
        {
            var page = new PrivacyNoticeWithdrawPage();
            // No completion handler is attached here; the withdraw page does its own navigation
            // when it finishes.
            Navigation.Push(page, true);
        }
    }
}
