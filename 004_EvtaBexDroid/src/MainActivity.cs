/*
 * Hosts the shared Xamarin.Forms app in an Android activity. OnCreate measures the screen in
 * density-independent units, publishes the size to App, builds and loads the App, and then
 * attaches a DordarioApplicationActivity that reads the saved state through the Bundle property.
 * Navigation status-bar events become window colour changes. Permission requests and activity
 * launches become single-shot callbacks, held in fields until Android reports back. OnStart and
 * OnDestroy switch App.Model's demo mode, and OnDestroy also unhooks the status-bar handler and
 * disposes the model. The [Export] methods forward to AutoTestUtils so that they can be called by
 * name from the Java side.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Graphics;
using Android.Views;

using DORDARIO_UI_Kit.Droid;
using EvtaBex.Droid;
using Xamarin.Forms;
using Java.Interop;

using AndroidColor = Android.Graphics.Color;

namespace EvtaBex.Droid
{
	/// <summary>
	/// SingleTask keeps at most one instance in its task. Listing ScreenSize and Orientation in
	/// ConfigurationChanges stops Android from recreating the activity on those changes, so the
	/// screen size computed in OnCreate is not recomputed on rotation.
	/// </summary>
	[Activity(Label = "RENLELOR",
		Name = "com.dordario.premium.renlelor.MainActivity",
		Icon = "@drawable/icon",
		Theme = "@style/MainTheme",
		LaunchMode = LaunchMode.SingleTask,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, DordarioApplicationActivity.IBundleHolder
	{
        /// <summary>
        /// Created at the end of OnCreate, and destroyed and set to null in OnDestroy.
        /// </summary>
        private DordarioApplicationActivity mDordarioApplication;
        /// <summary>
        /// Apart from loading, this field only acts as a flag in OnDestroy: App.Model is disposed
        /// only if this instance created an App.
        /// </summary>
        private App mApp;

        /// <summary>
        /// Only one request can be pending at a time, because a new request overwrites the stored
        /// callback. Each callback is set to null after it runs, so a later result cannot call it
        /// twice.
        /// </summary>
        private Action mRequestPermissionsResultCallback;
        private Action<Result, Intent> mResultCallback;

        /// <summary>
        /// Holds the bundle passed to OnCreate, which is null on a fresh launch.
        /// </summary>
        private Bundle mLastBundle;
        public Bundle Bundle
        {
            get { return mLastBundle; }
        }

		protected override void OnCreate(Bundle bundle)
		{
			// Both layouts are set before base.OnCreate and LoadApplication so the Forms tab bar
			// and toolbar are built from them.
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            Com.Adobe.Mobile.Config.SetContext(this);

			Xamarin.Forms.Forms.Init(this, bundle);

			// Returns 0 when the system has no status-bar dimension, which leaves the height
			// unchanged.
			int statusBarHeight = GetStatusBarHeight();
            int widthPixels = Resources.DisplayMetrics.WidthPixels;
			int heightPixels = Resources.DisplayMetrics.HeightPixels - statusBarHeight;

            float density = Resources.DisplayMetrics.Density;
            Display display = this.WindowManager.DefaultDisplay;

            Android.Graphics.Point size = new Android.Graphics.Point();
            Android.Graphics.Point realSize = new Android.Graphics.Point();
            display.GetRealSize(size);
            display.GetSize(realSize);

            // Pixels are converted to dp by dividing by density. For example, a width of 1080 px
            // at density 3 gives (1080 - 0.5) / 3 ≈ 359.83. A height of 1920 px with a 72 px
            // status bar gives (1848 - 0.5) / 3 ≈ 615.83.
            App.__ScreenWidth = (widthPixels - 0.5f) / density;
            App.__ScreenHeight = (heightPixels - 0.5f) / density;

			// Called only after both screen values have been set.
			App.UpdateScreenType();

            mApp = new App();

            // Subscribed before LoadApplication so that changes raised while the app loads reach
            // this activity. OnDestroy removes the subscription.
            App.Model.Navigation.OnStatusBarBackgroundChanged += Navigation_OnStatusBarBackgroundChanged;

			LoadApplication(mApp);

            // The 'as' cast yields null if the Application object does not implement
            // INativeAppInterface.
            App.Model.NativeAppInterface = Application as INativeAppInterface;

            // The bundle is stored before DordarioApplicationActivity is created, so it can read it
            // through the Bundle property.
            mLastBundle = bundle;
            mDordarioApplication = new DordarioApplicationActivity(this);
            mDordarioApplication.BundleHolder = this;
		}

        protected override void OnDestroy()
        {
            // Demo mode is left before the helper is destroyed and the model is disposed.
            App.Model.EscapeDemoMode(false);

            if (mDordarioApplication != null)
            {
                mDordarioApplication.Destroy();
                mDordarioApplication = null;
            }

            // Unsubscribed before Dispose so the model no longer refers to this destroyed
            // activity.
            App.Model.Navigation.OnStatusBarBackgroundChanged -= Navigation_OnStatusBarBackgroundChanged;

            if (mApp != null)
            {
                App.Model.Dispose();
                mApp = null;
            }

            base.OnDestroy();
        }

        protected override void OnStart()
        {
            base.OnStart();

            DependencyUtilsImpl d = new DependencyUtilsImpl();


            // A new DependencyUtilsImpl is created on every start. Demo mode is escaped (with
            // true) only when the launch-demo page is disabled.
            if (!d.IsEnableLunchDemoModePage())
            {
                App.Model.EscapeDemoMode(true);
            }

        }

        protected override void OnResume()
        {
            base.OnResume();

            // Walks two levels below the content view. The first grandchild is named and hidden
            // with Gone, so it takes no layout space; the second is only named. Each child is
            // checked against ChildCount before it is read, so missing views are skipped.
            ViewGroup contentView = FindViewById<ViewGroup>(Android.Resource.Id.Content);
            ViewGroup container = (contentView.ChildCount > 0) ? (contentView.GetChildAt(0) as ViewGroup) : null;
            if (container != null)
            {
                container.ContentDescription = "Child of ContentView";
                Android.Views.View grandson = (container.ChildCount > 0) ? container.GetChildAt(0) : null;
                if (grandson != null)
                {
                    grandson.ContentDescription = "Grandson0 of ContentView";
                    grandson.Visibility = ViewStates.Gone;
                }
                grandson = (container.ChildCount > 1) ? container.GetChildAt(1) : null;
                if (grandson != null)
                {
                    grandson.ContentDescription = "Grandson1 of ContentView";
                }
            }
        }

		/// <summary>
		/// Looks up the platform's status_bar_height dimension by name. An id of 0 means it was not
		/// found, and the method then returns 0.
		/// </summary>
		private int GetStatusBarHeight()
		{
			int statusBarHeight = 0;
            int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
			if (resourceId > 0)
			{
				statusBarHeight = Resources.GetDimensionPixelSize(resourceId);
			}
			return statusBarHeight;
		}

        /// <summary>
        /// Below API 23 nothing is requested and the callback is called at once. Location is
        /// asked for only while IsShowAccessFineLocationPermission is false. The flag is set to
        /// true on every call, so later calls ask for storage only. One request covers the whole
        /// list as soon as any entry is missing. If all are granted, the callback is called at
        /// once.
        /// </summary>
        public void RequestPermissions(Action resultCallback)
        {
            if (((int)Build.VERSION.SdkInt) >= 23)
            {
                // Stored before the request so OnRequestPermissionsResult can run it when Android
                // answers.
                mRequestPermissionsResultCallback = resultCallback;
                string[] permissionTypes = null;
                if (AppSettings.Instance.IsShowAccessFineLocationPermission)
                {
                    permissionTypes = new string[] {
						"android.permission.WRITE_EXTERNAL_STORAGE"
                    };
                }
                else
                {
                    permissionTypes = new string[] {
						"android.permission.WRITE_EXTERNAL_STORAGE",
						"android.permission.ACCESS_FINE_LOCATION"
                    };
                }
                // Set before the check below, so even a call in which everything is already
                // granted counts as having shown location.
                AppSettings.Instance.IsShowAccessFineLocationPermission = true;
                foreach (string permissionType in permissionTypes)
                {
                    if (CheckSelfPermission(permissionType) != Android.Content.PM.Permission.Granted)
                    {
						// Requests the whole list, granted entries included, with request code 0.
						// Returning here leaves the callback stored until the result arrives.
						RequestPermissions(permissionTypes, 0);
                        return;
                    }
                }
                // Cleared because nothing was requested, so an unrelated later result cannot
                // trigger it.
                mRequestPermissionsResultCallback = null;
            }
            // Reached below API 23 or when every permission is already granted. A null callback is
            // allowed.
            if (resultCallback != null)
            {
                resultCallback();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // The request code and grant results are ignored. The stored callback runs once for
            // any result and must check permissions itself.
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (mRequestPermissionsResultCallback != null)
            {
                mRequestPermissionsResultCallback();
                mRequestPermissionsResultCallback = null;
            }
        }

        /// <summary>
        /// Always uses request code 0. A second call before the first result replaces the first
        /// callback.
        /// </summary>
        public void StartActivityForResult(Intent intent, Action<Result, Intent> resultCallback)
        {
            mResultCallback = resultCallback;
            StartActivityForResult(intent, 0);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Runs for any request code and passes the result code and data unchanged, then clears
            // itself.
            if (mResultCallback != null)
            {
                mResultCallback(resultCode, data);
                mResultCallback = null;
            }
        }

        /// <summary>
        /// Raised by App.Model.Navigation. True shows the model's status-bar colour and false makes
        /// the bar transparent.
        /// </summary>
        void Navigation_OnStatusBarBackgroundChanged(bool statusBarBgVisible)
        {
            if (statusBarBgVisible)
            {
                ShowStatusBarBackground();
            }
            else
            {
                HideStatusBarBackground();
            }
        }

        private void ShowStatusBarBackground()
        {
            // Both branches act only on API 21 and above. Translucent status is cleared and
            // DrawsSystemBarBackgrounds is added so that SetStatusBarColor takes effect.
            if (((int)Build.VERSION.SdkInt) >= 21)
            {
                Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

                Xamarin.Forms.Color nativeStatusBarBGColor = App.Model.Navigation.StatusBarBackgroundColor;

                // Forms colour channels run from 0 to 1 and are scaled to 0–255 with truncation;
                // for example, R = 0.5 gives 127. The three-channel constructor makes the colour
                // opaque, so any Forms alpha is dropped.
                Window.SetStatusBarColor(new AndroidColor(
                    (int)(nativeStatusBarBGColor.R * 255),
                    (int)(nativeStatusBarBGColor.G * 255),
                    (int)(nativeStatusBarBGColor.B * 255)));
            }
        }

        private void HideStatusBarBackground()
        {
            if (((int)Build.VERSION.SdkInt) >= 21)
            {
                Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                // Transparent lets the content behind the status bar show through.
                Window.SetStatusBarColor(AndroidColor.Transparent);
            }
        }

        #region AutoTest

		/// <summary>
		/// Each [Export] registers the method with the Java side under the given name. Parameters
		/// named value are not used, and every method returns AutoTestUtils' string result
		/// unchanged.
		/// </summary>
		[Export("AutoTest_RunningMode")]
		public string AutoTest_RunningMode(string value)
		{
            return AutoTestUtils.AutoTest_RunningMode();
		}

        [Export("AutoTest_SetRunningMode")]
        public string AutoTest_SetRunningMode(string watchModel)
        {
            return AutoTestUtils.AutoTest_SetRunningMode(watchModel);
        }

        [Export("AutoTest_ResetRunningMode")]
        public string AutoTest_ResetRunningMode(string value)
        {
            return AutoTestUtils.AutoTest_ResetRunningMode();
        }

        [Export("AutoTest_RegisteredWatch")]
        public string AutoTest_RegisteredWatch(string watchModel, string watchId)
        {
            return AutoTestUtils.AutoTest_RegisteredWatch(watchModel, watchId);
        }

        [Export("AutoTest_OnNewWatchFound")]
        public string AutoTest_OnNewWatchFound(string watchModel, string watchId)
        {
            return AutoTestUtils.AutoTest_OnNewWatchFound(watchModel, watchId);
        }

        [Export("AutoTest_OnNewWatchNotFound")]
        public string AutoTest_OnNewWatchNotFound(string value)
        {
            return AutoTestUtils.AutoTest_OnNewWatchNotFound();
        }

		/// <summary>
		/// The three new-watch connect exports call the same method and differ only in the two
		/// flags: (true, false), (false, false) and (false, true).
		/// </summary>
		[Export("AutoTest_ConnectNewWatch")]
		public string AutoTest_ConnectNewWatch(string watchModel, string watchId)
		{
			return AutoTestUtils.AutoTest_ConnectNewWatch(watchModel, watchId, true, false);
		}

        [Export("AutoTest_ConnectNewWatchFailed")]
        public string AutoTest_ConnectNewWatchFailed(string watchModel, string watchId)
        {
            return AutoTestUtils.AutoTest_ConnectNewWatch(watchModel, watchId, false, false);
        }

        [Export("AutoTest_ConnectNewWatchFailedButRegistered")]
        public string AutoTest_ConnectNewWatchFailedButRegistered(string watchModel, string watchId)
        {
            return AutoTestUtils.AutoTest_ConnectNewWatch(watchModel, watchId, false, true);
        }

		[Export("AutoTest_ConnectingWatch")]
		public string AutoTest_ConnectingWatch(string watchModel, string watchId)
		{
            return AutoTestUtils.AutoTest_ConnectingWatch(watchModel, watchId, false);
		}

		/// <summary>
		/// The three connected-watch exports pass the same final argument of 3 and vary the two
		/// flags in the same pattern as the connect-new-watch group.
		/// </summary>
		[Export("AutoTest_ConnectedWatch")]
		public string AutoTest_ConnectedWatch(string watchModel, string watchId)
		{
			return AutoTestUtils.AutoTest_ConnectedWatch(watchModel, watchId, true, false, 3);
		}

		[Export("AutoTest_ConnectedWatchFailed")]
		public string AutoTest_ConnectedWatchFailed(string watchModel, string watchId)
		{
			return AutoTestUtils.AutoTest_ConnectedWatch(watchModel, watchId, false, false, 3);
		}

        [Export("AutoTest_ConnectedWatchFailedAndUnregistered")]
        public string AutoTest_ConnectedWatchFailedAndUnregistered(string watchModel, string watchId)
        {
            return AutoTestUtils.AutoTest_ConnectedWatch(watchModel, watchId, false, true, 3);
        }

		[Export("AutoTest_DisconnectWatch")]
		public string AutoTest_DisconnectWatch(string watchModel, string watchId)
		{
            return AutoTestUtils.AutoTest_DisconnectWatch(watchModel, watchId);
		}

		[Export("AutoTest_ManualSynchroTime")]
		public string AutoTest_ManualSynchroTime(string watchModel, string watchId)
		{
            return AutoTestUtils.AutoTest_ManualSynchroTime(watchModel, watchId);
		}

        [Export("AutoTest_AutoSynchroTime")]
        public string AutoTest_AutoSynchroTime(string watchModel, string watchId)
        {
            return AutoTestUtils.AutoTest_AutoSynchroTime(watchModel, watchId);
        }

        [Export("AutoTest_WriteSettingsFailed")]
        public string AutoTest_WriteSettingsFailed(string value)
        {
            return AutoTestUtils.AutoTest_WriteSettingsFailed();
        }

        [Export("AutoTest_WriteSettingsMovingHand")]
        public string AutoTest_WriteSettingsMovingHand(string value)
        {
            return AutoTestUtils.AutoTest_WriteSettingsMovingHand();
        }

        [Export("AutoTest_SetTimeAdjustmentHistoriesOnCurrentConnectingWatch")]
        public string AutoTest_SetTimeAdjustmentHistoriesOnCurrentConnectingWatch(int count)
        {
            return AutoTestUtils.AutoTest_SetTimeAdjustmentHistoriesOnCurrentConnectingWatch(count);
        }

		/// <summary>
		/// Serial-info exports follow the same scheme: (true, false), (false, false) and (false,
		/// true).
		/// </summary>
		[Export("AutoTest_SetSerialInfo")]
		public string AutoTest_SetSerialInfo(string watchModel, string watchId, string serialNo)
		{
			return AutoTestUtils.AutoTest_SetSerialInfo(watchModel, watchId, serialNo, true, false);
		}

        [Export("AutoTest_SetSerialInfoFailed")]
        public string AutoTest_SetSerialInfoFailed(string watchModel, string watchId, string serialNo)
        {
            return AutoTestUtils.AutoTest_SetSerialInfo(watchModel, watchId, serialNo, false, false);
        }

		[Export("AutoTest_SetSerialInfoNetworkError")]
		public string AutoTest_SetSerialInfoNetworkError(string watchModel, string watchId, string serialNo)
		{
			return AutoTestUtils.AutoTest_SetSerialInfo(watchModel, watchId, serialNo, false, true);
		}

        /// <summary>
        /// The charge-warning pair for battery, and the same pair for solar cell below, differ only
        /// in the single flag: false for the plain warning, true for the WithSupport variant.
        /// </summary>
        [Export("AutoTest_SetCheckBatteryResultChargeWarning")]
        public string AutoTest_SetCheckBatteryResultChargeWarning(string value)
        {
            return AutoTestUtils.AutoTest_SetCheckBatteryResult(false);
        }

        [Export("AutoTest_SetCheckBatteryResultChargeWarningAndSupport")]
        public string AutoTest_SetCheckBatteryResultChargeWarningAndSupport(string value)
        {
            return AutoTestUtils.AutoTest_SetCheckBatteryResult(true);
        }

        [Export("AutoTest_SetCheckSolarCellResultChargeWarning")]
        public string AutoTest_SetCheckSolarCellResultChargeWarning(string value)
        {
            return AutoTestUtils.AutoTest_SetCheckSolarCellResult(false);
        }

        [Export("AutoTest_SetCheckSolarCellResultChargeWarningAndSupport")]
        public string AutoTest_SetCheckSolarCellResultChargeWarningAndSupport(string value)
        {
            return AutoTestUtils.AutoTest_SetCheckSolarCellResult(true);
        }

		[Export("AutoTest_SetCheckMagneticFieldResult")]
		public string AutoTest_SetCheckMagneticFieldResult(string value)
		{
            return AutoTestUtils.AutoTest_SetCheckMagneticFieldResult();
		}

		[Export("AutoTest_SetBatteryLevelOnCurrentConnectingWatch")]
		public string AutoTest_SetBatteryLevelOnCurrentConnectingWatch(int batteryLevel)
		{
            return AutoTestUtils.AutoTest_SetBatteryLevelOnCurrentConnectingWatch(batteryLevel);
		}

        [Export("AutoTest_BleStatus")]
        public string AutoTest_BleStatus(string value)
        {
			return AutoTestUtils.AutoTest_BleStatus();
        }

        [Export("AutoTest_BleOff")]
        public string AutoTest_BleOff(string value)
        {
            return AutoTestUtils.AutoTest_BleOff();
        }

        [Export("AutoTest_BleOn")]
        public string AutoTest_BleOn(string value)
        {
            return AutoTestUtils.AutoTest_BleOn();
        }

        [Export("AutoTest_CultureInfo")]
        public string AutoTest_CultureInfo(string value)
        {
            return AutoTestUtils.AutoTest_CultureInfo();
        }

		[Export("AutoTest_SetCultureInfo")]
		public string AutoTest_SetCultureInfo(string cultureName)
		{
			return AutoTestUtils.AutoTest_SetCultureInfo(cultureName);
		}

		[Export("AutoTest_SetNextCultureInfo")]
		public string AutoTest_SetNextCultureInfo(string value)
		{
			return AutoTestUtils.AutoTest_SetNextCultureInfo();
		}

        #endregion
	}
}
