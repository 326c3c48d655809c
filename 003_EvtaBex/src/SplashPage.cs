/*
 * Shows a splash screen whose logo fades and grows in, then sends the user on to the next page.
 * After the page appears, it applies the analytics privacy state, records lifecycle and activation
 * data, hides the navigation bar and starts the animation. When the animation completes, routing
 * happens only if the page is still appearing and is the only page on the stack. In that case it
 * goes to the first page if the EULA is agreed and privacy has been answered, and otherwise slides
 * up the privacy policy page.
 */
using System;

using AdobeAnalytics;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;


namespace EvtaBex
{
	public class SplashPage : GarrezoAppPage
	{
		private static string ANIMATION_HANDLE = "ANIMATION_LOGO";

		private AbsoluteLayout mRootLayout;
		private DordarioImage mLogo;

        protected override string ScreenNameForAnalytics
        {
            get { return Resx.ScreenNameResources.sr_splash; }
        }

        public SplashPage()
		{
			Log.Debug("Splash", "SplashPage()");

			Title = String.Empty;
            Content = InitContent();
        }

        private Layout InitContent()
        {
            ExpandContentToNavigationBar = true;

            mLogo = new DordarioImage() { Source = "cmn_renlelor_logo", Opacity = 0.0f };
            AbsoluteLayout.SetLayoutFlags(mLogo, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mLogo, new Rectangle(0.5f, 0.5f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            mRootLayout = new AbsoluteLayout() { Children = { mLogo } };

            return mRootLayout;
        }

        /// <summary>
        /// Returning true consumes the back button, so it cannot dismiss the splash.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override void OnAppearingFinished()
		{
			base.OnAppearingFinished();

			AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
			// The privacy state is set only when the setting is mandatory, following
			// OptionGoogleAnalytics; otherwise no privacy state is set here.
			if (Library.Instance.PrivacySetting.Mandatory)
			{
				if (Library.Instance.PrivacySetting.OptionGoogleAnalytics)
				{
					analytics.SetPrivacyState(PrivacyStatus.OPTED_IN);
				}
				else
				{
					analytics.SetPrivacyState(PrivacyStatus.OPTED_OUT);
				}
			}
			analytics.CollectLifecycleData();
			analytics.TrackState(AdobeTrackState.ACTIVATE, null);

			Log.Debug("Splash", "OnAppearingFinished()");

			View view = NavigationBar.Content;
			view.IsVisible = false;

			IsVisiblePageContent = true;
			StartAnimation();
		}

		private void StartAnimation()
		{
			var animation = new Animation();

			// Maps progress v from 0 to 1 to opacity 0→1 and scale 0.95→1.0; for example, at v =
			// 0.5 the scale is 0.975.
			Action<double> logoTranslation = (double v) =>
            {
				mLogo.Opacity = v;
                mLogo.Scale = 0.95 + v * 0.05;
            };

			// The summed literals come to 2300, which matches the 2300 ms length passed to Commit.
			AnimUtils.AddAnimation(animation, logoTranslation, 1000f + 1300f + 0f, 0f, 1000f + 1300f + 0f + 0f, 0.0f, 1.0f, Easing.Linear);

			Action<double, bool> onCompleted = (double d, bool b) =>
			{
				// Routing happens only if the page is still in its appearing state when the
				// animation ends.
				if (State == DordarioContentPage.PageState.Appearing)
				{
					mLogo.Scale = 1;
					if (Navigation.CountPages == 1)
					{
						PrivacySetting privacySetting = AppModel.PrivacySetting;
						if (AppSettings.Instance.IsEulaAgreed && privacySetting.IsAnswered)
                        {
							App.Model.GoToFirstPage();
                        }
						else
						{
							var page = new PrivacyPolicyPage();
							View backgroundView = AppModel.CreateBackgroundView(true);
							Navigation.Push(page, backgroundView, true, SlideUpAnimation, Navigation.RemoveAllBackgroundPages);
						}
					}
				}
			};

			// Runs the animation for 2300 ms, with a 20 ms frame rate, under the handle name
			// stored in ANIMATION_HANDLE.
			animation.Commit(this, ANIMATION_HANDLE, 20u, 2300u, Easing.Linear, onCompleted);
		}
	}
}
