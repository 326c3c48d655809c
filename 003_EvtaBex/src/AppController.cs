/*
 * Turns time zone change events from GTSManager into messages for the user. While the app is in
 * the foreground the message is an alert on the top page; otherwise it is a system notification.
 * The single instance subscribes when OnLibraryInitCompleted is called and unsubscribes on
 * Dispose.
 */
using System;
using SyraZo;
using SyraZo.Native;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	public sealed class AppController : IDisposable
	{
		public static AppController Instance
		{
			get { return mInstance; }
		}

		private BLEManager mBLEManager;
		private GTSManager mGTSManager;

        /// <summary>
        /// The top of the navigation stack, or null when there is no app, model, navigation or
        /// page, or the top page is not a GarrezoAppPage.
        /// </summary>
        private GarrezoAppPage CurrentPage
        {
            get
            {
                if (Application.Current == null)
                {
                    return null;
                }
                var model = App.Model;
                if (model == null)
					return null;
				var nav = model.Navigation;
                if (nav == null)
                	return null;
				if (nav.CountPages <= 0)
					return null;
				return nav.PageAt(nav.CountPages - 1) as GarrezoAppPage;
			}
		}

		private AppController()
        {
		}

		public void OnLibraryInitCompleted()
		{
			// Must run after the libraries are initialised. Each call adds the handler again.
			this.mBLEManager = BLEManager.Instance;
			this.mGTSManager = GTSManager.Instance;
			mGTSManager.OnTimeZoneChanged += GTSManager_OnTimeZoneChanged;
		}

		private void GTSManager_OnTimeZoneChanged(object sender, OnTimeZoneChangedEventArgs e)
		{
            // Changes are ignored until the EULA is agreed and the privacy question is answered.
            if (!AppSettings.Instance.IsEulaAgreed || !AppModel.PrivacySetting.IsAnswered)
            {
				return;
			}
			switch (e.Type)
			{
				case ChangeTimeZoneType.ChangeCity:
				case ChangeTimeZoneType.Change:
					// The city is looked up only for the log line. ChangeCity and Change show the
					// same message, and any other type is ignored.
					var city = CityData.Instance.GetCity(e.CityNo);
					Log.Debug(string.Empty, $"GTSManager_OnTimeZoneChanged() Type=ChangeCity, CityNo={e.CityNo:x}, City is {(city == null ? "null" : "not null")}");
					NotifyTimezoneChanged(AppResources.the_time_zone_was_changed);
					break;

				case ChangeTimeZoneType.ChangeUnknown:
					NotifyTimezoneChanged(AppResources.the_time_zone_unknown);
					break;
            }
		}

		private void NotifyTimezoneChanged(string message)
		{
            var isApplicationInForeground = DependencyService.Get<IDependencyUtils>().IsApplicationInForeground();
            // Without a current application there is no page to show an alert on, so the
            // notification path is used.
            if (Application.Current == null)
            {
				isApplicationInForeground = false;
			}

			if (isApplicationInForeground)
			{
				// If the top page is not a GarrezoAppPage, the in-app alert is dropped silently.
				CurrentPage?.DisplayAlert(string.Empty, message, AppResources.ok);
			}
			else
			{
				NotificationsManager.NotifyMessage(message, NotificationsManager.NotifyType.TimezoneChanged);
			}
		}

		public void Dispose()
		{
			if (!mIsDisposed)
			{
				// The flag is set first so that later calls do nothing; the shared Instance is not
				// cleared.
				mIsDisposed = true;
                if (mGTSManager != null)
                {
					mGTSManager.OnTimeZoneChanged -= GTSManager_OnTimeZoneChanged;
				}
            }
		}

		/// <summary>
		/// Created by the static initializer. The private constructor means no other instance can
		/// be built outside this class.
		/// </summary>
		private static AppController mInstance = new AppController();

		private bool mIsDisposed;
	}
}
