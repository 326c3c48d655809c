/*
 * Shows a legal text, either the privacy notice or the licence agreement, as HTML in a full-page
 * web view. The two factory methods fetch the HTML for the current UI culture from the platform
 * IDependencyUtils service and pass it with a title to the private constructor. Links with an
 * external scheme are handed to the system instead of loading in the view.
 */
using System;
using Xamarin.Forms;
using EvtaBex.Resx;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
	public class SettingsPolicyPage : GarrezoAppPage
	{
		#region Create Instance

		public static SettingsPolicyPage NewPrivacyNoticePage ()
		{
			var service = DependencyService.Get<IDependencyUtils> ();
			// A culture name such as "en-US" selects which localized document the service returns.
			String culture = System.Globalization.CultureInfo.CurrentUICulture.Name;
			var html = service.GetPrivacyNoticeHtml (culture);
			return new SettingsPolicyPage (AppResources.privacy_notice, html);
		}

		public static SettingsPolicyPage NewEulaPage ()
		{
			var service = DependencyService.Get<IDependencyUtils> ();
			String culture = System.Globalization.CultureInfo.CurrentUICulture.Name;
			var html = service.GetEulaHtml (culture);
			return new SettingsPolicyPage (AppResources.user_licence_agreement, html);
		}

		#endregion

		#region Pure methods

		SettingsPolicyPage ()
		{
		}
		#endregion

		#region Private methods

		SettingsPolicyPage (String title, String html)
		{
			Title = title;

			this.StatusBarBackgroundVisible = true;

			var model = App.Model;
			var ui = model.AppTheme ();

			var absoluteLayout = new AbsoluteLayout ();
            
			var webView1 = new DordarioWebView {
				AutomationId = "ATWebView_Text1",
				BackgroundColor = Color.Transparent,
				Source = new HtmlWebViewSource {
					Html = html,
				}
			};

			AbsoluteLayout.SetLayoutFlags (webView1, AbsoluteLayoutFlags.SizeProportional);
			// SizeProportional with a width and height of 1 makes the web view fill the whole
			// page.
			AbsoluteLayout.SetLayoutBounds (webView1, new Rectangle (0, 0, 1, 1));

			webView1.Navigating += WebView_Navigating;

			absoluteLayout.Children.Add (webView1);

			Content = absoluteLayout;
		}

		void WebView_Navigating (object sender, WebNavigatingEventArgs e)
		{
			// The first load of the inline HTML must be allowed, or the page would stay blank.
			if (e.Source is HtmlWebViewSource) {
				e.Cancel = false;

			} else if (PrivacyNoticeAgreementPage.IsExternalUrlScheme (e.Url)) {
				Device.OpenUri (new Uri (e.Url));
				// Cancelling keeps the view on the document after the system opens the link. URLs
				// that match neither branch load inside the view, because Cancel is left unset.
				e.Cancel = true;
			}
		}

		#endregion

		#region overrides

		public override Boolean VerifyLayoutCompletion ()
		{
			return VerifyStackLayoutCompletion ();
		}

		#endregion
	}
}
