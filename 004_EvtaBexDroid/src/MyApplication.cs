/*
 * Runs application-wide Android setup and keeps a demo escape overlay in line with which
 * activities are showing. OnCreate initialises Forms and ViewUtils, registers this object for
 * activity lifecycle callbacks, and starts the library init. The one-shot completion handler marks
 * the library ready and notifies AppController and AppSettings. Through INativeAppInterface,
 * shared code can ask for the overlay, made of three window-manager views, to be shown or removed,
 * or for Bluetooth or location settings to open. A tap on any overlay view raises AppEventHandler.
 * Static resume and pause counters decide foreground state: resuming re-adds the overlay while its
 * flag is set, and pausing or stopping removes it once nothing is in the foreground.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Java.Interop;

using AndroidColor = Android.Graphics.Color;
using AndroidFont = Android.Graphics.Typeface;
using AbsoluteLayoutParams = Android.Views.ViewGroup.LayoutParams;
using AndroidApp = Android.App.Application;
using XF_Application = Xamarin.Forms.Application;
using System.Diagnostics;
using Fabric;

namespace EvtaBex.Droid
{
	[Application]
	public class MyApplication : AndroidApp, AndroidApp.IActivityLifecycleCallbacks, INativeAppInterface
	{
		/// <summary>
		/// The three overlay views are added together and removed together. A non-null
		/// mDemoEscapeButton means the overlay is currently on screen.
		/// </summary>
		private Android.Views.View mDemoEscapeButton;
        private ImageView mImageView;
        private TextView mTextView;
        private int CountVisibleActivities { get; set; }
        /// <summary>
        /// Records the requested overlay state. The views exist only while this is true and an
        /// activity is resumed, so the flag survives the views being removed and re-added.
        /// </summary>
        private bool IsDemoEscapeButtonActive { get; set; }
		/// <summary>
		/// Both counters are static and never reset. Foreground means more resumes than pauses: A
		/// resumed (1,0) is foreground, A paused (1,1) is not, and B resumed (2,1) is foreground
		/// again.
		/// </summary>
		private static int mResumed;
		private static int mPaused;

        public event NativeAppEventHandlerImpl AppEventHandler;

        public static bool IsApplicationInForeground()
        {
            return mResumed > mPaused;
        }

        public bool IsLibraryInitialized { get; private set; }
        internal readonly SyraZo.Droid.AndroidLibrary DroidLibrary = new SyraZo.Droid.AndroidLibrary();
        private readonly SyraZo.Droid.AndroidLog mLog = new SyraZo.Droid.AndroidLog();

        public MyApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { 
        }

		public override void OnCreate()
		{
			base.OnCreate();
            mLog.Debug("MyApplication", "OnCreate()");

			// Initialises Forms with the Application and no bundle, so Forms can be used before
			// any activity exists. MainActivity initialises it again with itself.
			Xamarin.Forms.Forms.Init(this, null);

			ViewUtils.Init(ApplicationContext);

            CountVisibleActivities = 0;
            IsDemoEscapeButtonActive = false;

            RegisterActivityLifecycleCallbacks(this);

			// Subscribed before Init so that a completion raised during Init is not missed.
			DroidLibrary.OnInitCompleted += OnLibraryInitCompleted;
			DroidLibrary.Init(this);

			App.ProcessDigitalAttentionNextConnected = true;
		}

        public override void OnTerminate()
		{
			base.OnTerminate();
            mLog.Debug("MyApplication", "OnTerminate()");

            UnregisterActivityLifecycleCallbacks(this);

            StopDemoEscapeButton();
        }

		private void OnLibraryInitCompleted(object sender, EventArgs args)
		{
            mLog.Debug("MyApplication", "OnLibraryInitCompleted()");
			// Unsubscribes itself, so completion is handled once.
			DroidLibrary.OnInitCompleted -= OnLibraryInitCompleted;
			bool optionGoogleAnalytics = Library.Instance.PrivacySetting.OptionGoogleAnalytics;
			// Set before AppController is notified, so code run from that call already sees the
			// library as initialised.
			IsLibraryInitialized = true;
			AppController.Instance.OnLibraryInitCompleted();
            AppSettings.Instance.SetOnce();
		}

        /// <summary>
        /// Calls to this and the next method are removed at compile time unless
        /// __SEND_EXCEPTION_TO_GA__ is defined.
        /// </summary>
        [Conditional("__SEND_EXCEPTION_TO_GA__")]
        private void RegisterUnhandledExceptionEventHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += HandleExceptions;
        }

        [Conditional("__SEND_EXCEPTION_TO_GA__")]
        private void UnregisterUnhandledExceptionEventHandler()
        {
            AppDomain.CurrentDomain.UnhandledException -= HandleExceptions;
        }

        /// <summary>
        /// Calls to this method are kept only when __CRASHLYTICS__ is defined. It also records
        /// whether the app is exempt from battery optimisation.
        /// </summary>
        [Conditional("__CRASHLYTICS__")]
        private void EnableCrashlytics()
        {
            mLog.Debug("MyApplication", "EnableCrashlytics()");
            Fabric.Fabric.With(this, new Crashlytics.Crashlytics());
            Crashlytics.Crashlytics.HandleManagedExceptions(true);

            bool isIgnoringBatteryOptimizations = PowerManager.FromContext(this).IsIgnoringBatteryOptimizations(PackageName);
            Crashlytics.Crashlytics.SetBool("IsIgnoringBatteryOptimizations", isIgnoringBatteryOptimizations);
        }

        /// <summary>
        /// Sends the exception's type name as one field, and its message and stack trace joined by
        /// "|ST: " as another, then logs the type name.
        /// </summary>
        static void HandleExceptions(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;

            Analytics.Instance.SendEventTracker("Exception", exception.GetType().Name, exception.Message + "|ST: " + exception.StackTrace, 0L);
            SyraZo.Log.Debug("MyApplication",
                $"HandleExceptions() Name={exception.GetType().Name}");
        }

        /// <summary>
        /// Returns 0 for every command. Unlisted commands are ignored and args is not read.
        /// </summary>
        int INativeAppInterface.HandleCommand(NativeAppCommand cmd, object args)
        {
            switch (cmd)
            {
                case NativeAppCommand.StartDemoEscapeButton:
                    StartDemoEscapeButton();
                    break;

                case NativeAppCommand.StopDemoEscapeButton:
                    StopDemoEscapeButton();
                    break;

                case NativeAppCommand.LaunchBluetoothSettings:
                    LaunchBluetoothSettings();                    
                    break;

                case NativeAppCommand.LaunchLocationSourceSettings:
                    LaunchLocationSourceSettings();
                    break;
            }

            return 0;
        }

        private void StartDemoEscapeButton()
        {
            IsDemoEscapeButtonActive = true;
            ResumeDemoEscapeButton();
        }

        /// <summary>
        /// The views are removed before the flag is cleared. Start sets the flag first, because
        /// ResumeDemoEscapeButton only adds views while the flag is true.
        /// </summary>
        private void StopDemoEscapeButton()
        {
            PauseDemoEscapeButton();
            IsDemoEscapeButtonActive = false;
        }

        private void LaunchBluetoothSettings()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
            // NewTask is needed because the activity is started from the Application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            this.StartActivity(intent);
        }

        private void LaunchLocationSourceSettings()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            intent.AddFlags(ActivityFlags.NewTask);
            this.StartActivity(intent);
        }

        private void ResumeDemoEscapeButton()
        {
            // The null check stops the views from being added twice when several activities
            // resume.
            if (IsDemoEscapeButtonActive && mDemoEscapeButton == null)
            {
                // 座標系をAbsoluteではなくWindowManagerにしているのはステータスバーに影響を与えないようにするため

                IDordarioTheme theme = App.Model.AppTheme();

                Xamarin.Forms.Color buttonBgColor = theme.GetBackgroundColor(AppTheme.COLOR_UNSET_BUTTON);
                Xamarin.Forms.Color buttonTextColor = theme.GetTextColor(AppTheme.COLOR_UNSET_BUTTON);

                IWindowManager wm = Context.GetSystemService("window").JavaCast<IWindowManager>();

                // Width of the label in dp at 10 dp, measured by TextWidth.
                var w = this.TextWidth(AppResources.unset, 10);

                int buttonCornerPixels = 2;
                // Radii are four x/y pairs in pixels for top-left, top-right, bottom-right and
                // bottom-left. Only the two left corners are rounded, by 2 px.
                var backgrounds = new float[8]{
                    buttonCornerPixels, buttonCornerPixels,
                    0, 0,
                    0, 0,
                    buttonCornerPixels, buttonCornerPixels
            };

                var gradientDrawable = new Android.Graphics.Drawables.GradientDrawable();
                gradientDrawable.SetCornerRadii(backgrounds);
                gradientDrawable.SetStroke(0, AndroidColor.White);
                gradientDrawable.SetColor(buttonBgColor.ToAndroid());

                mDemoEscapeButton = new Android.Views.View(ApplicationContext);
                // The layout is 27 dp before the label, then the label, then 10 dp after it. With
                // w = 30 the button is 67 dp wide and placed at screenWidth - 67, so its right
                // edge meets the screen edge. Its top sits 5 dp below the combined status and
                // navigation bar heights.
                int touchableDpWidth = 27 + w + 10;  // dp
                int touchableDpHeight = 25;          // dp
                int statusAndNaviBarHeightDp = (int)(DordarioViewConstants.STATUS_BAR_HEIGHT + DordarioViewConstants.NAVIGATION_BAR_HEIGHT+5);
                Android.Graphics.Point displaySize = new Android.Graphics.Point();
                wm.DefaultDisplay.GetSize(displaySize);

                Android.Util.Size screenSize = ViewUtils.GetScreenSizeDp();
                Rect r = ViewUtils.DpToPixels(
                    screenSize.Width - touchableDpWidth,
                    statusAndNaviBarHeightDp,
                    touchableDpWidth,
                    touchableDpHeight);
                // The window type is Phone below API 26 and ApplicationOverlay from 26 on.
                // NotFocusable and NotTouchModal let key input and touches outside the view reach
                // the windows behind. Left|Top gravity measures x and y from the top-left corner.
                WindowManagerLayoutParams lp = new WindowManagerLayoutParams(
                    r.Width(),
                    r.Height(),
                    r.Left,
                    r.Top,
                    (Int32)Build.VERSION.SdkInt < 26 ? WindowManagerTypes.Phone : WindowManagerTypes.ApplicationOverlay,
                    WindowManagerFlags.NotFocusable | WindowManagerFlags.NotTouchModal,
                    Android.Graphics.Format.Transparent)
                {
                    Gravity = GravityFlags.Left | GravityFlags.Top
                };
                mDemoEscapeButton.ContentDescription = "ATButton_Unset";
                mDemoEscapeButton.SetBackground(gradientDrawable);
                mDemoEscapeButton.Click += MDemoEscapeButton_Click;
                wm.AddView(mDemoEscapeButton, lp);

                // closeImage
                var closeDpWidth = 12;
                var closeDpHeight = 15;
                mImageView = new ImageView(ApplicationContext);
                var rC = ViewUtils.DpToPixels(
                    screenSize.Width - touchableDpWidth + 10,
                    statusAndNaviBarHeightDp + 5,
                    closeDpWidth,
                    closeDpHeight);
                var lpC = new WindowManagerLayoutParams(
                    rC.Width(),
                    rC.Height(),
                    rC.Left,
                    rC.Top,
                    (Int32)Build.VERSION.SdkInt < 26 ? WindowManagerTypes.Phone : WindowManagerTypes.ApplicationOverlay,
                    WindowManagerFlags.NotFocusable | WindowManagerFlags.NotTouchModal,
                    Android.Graphics.Format.Transparent)
                {
                    Gravity = GravityFlags.Left | GravityFlags.Top
                };
                mImageView.SetScaleType(ImageView.ScaleType.Center);
                mImageView.SetImageResource(Resource.Drawable.ks_sw_close);
                mImageView.Click += MDemoEscapeButton_Click;
                wm.AddView(mImageView, lpC);

                // textView
                var textViewHeight = 15;
                mTextView = new TextView(ApplicationContext);
                var rT = ViewUtils.DpToPixels(
                    screenSize.Width - touchableDpWidth + 27,
                    statusAndNaviBarHeightDp + 5,
                    w,
                    textViewHeight);
                var lpT = new WindowManagerLayoutParams(
                    rT.Width(),
                    rT.Height(),
                    rT.Left,
                    rT.Top,
                    (Int32)Build.VERSION.SdkInt < 26 ? WindowManagerTypes.Phone : WindowManagerTypes.ApplicationOverlay,
                    WindowManagerFlags.NotFocusable | WindowManagerFlags.NotTouchModal,
                    Android.Graphics.Format.Transparent)
                {
                    Gravity = GravityFlags.Left | GravityFlags.Top
                };

                mTextView.ContentDescription = "ATLabel_Unset";
                mTextView.SetTextColor(buttonTextColor.ToAndroid());
                mTextView.SetTextSize(ComplexUnitType.Dip, 10f);
                mTextView.Gravity = GravityFlags.CenterVertical;
                mTextView.SetText(AppResources.unset, TextView.BufferType.Normal);
                mTextView.Click += MDemoEscapeButton_Click;
                wm.AddView(mTextView, lpT);
            }
        }

        private int TextWidth(string aText, int aFontSize)
        {
            // Measures at aFontSize × density pixels, then divides by density to get dp and rounds
            // up. For example, size 10 at density 3 gives a 30 px text size; a 91 px measurement
            // becomes 30.33, which rounds up to 31.
            double result = -1;
            using (AndroidFont typeface = AndroidFont.SansSerif)
            using (Paint paint = new Paint())
            {
                var txt = aText;
                double density = AndroidApp.Context.Resources.DisplayMetrics.Density;

                paint.SetTypeface(typeface);
                paint.TextSize = (float)(aFontSize * density);
                result = paint.MeasureText(txt);
                result /= density;
            }
            return (int)Math.Ceiling(result);
        }
        private void MDemoEscapeButton_Click(object sender, EventArgs e)
        {
            // Null when nothing is subscribed, including after MainActivity has been destroyed.
            if (AppEventHandler != null)
            {
                AppEventHandler(NativeAppEvent.DemoEscapeButtonClick, null);
            }
        }

        private void PauseDemoEscapeButton()
        {
            // The button's reference guards all three removals, so the image and label are removed
            // only while the button is present.
            if (mDemoEscapeButton != null)
            {
                IWindowManager wm = Context.GetSystemService("window").JavaCast<IWindowManager>();
                wm.RemoveView(mDemoEscapeButton);
                if (mImageView != null)
                {
                    wm.RemoveView(mImageView);
                    mImageView = null;
                }
                if (mTextView != null)
                {
                    wm.RemoveView(mTextView);
                    mTextView = null;
                }
                mDemoEscapeButton = null;
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            mLog.Debug("MyApplication", string.Format("OnActivityCreated() activity={0}, savedInstanceState={1}", activity.ComponentName.ClassName, savedInstanceState));
        }

        public void OnActivityDestroyed(Activity activity)
		{
            mLog.Debug("MyApplication", string.Format("OnActivityDestroyed() activity={0}", activity.ComponentName.ClassName));

            // When MainActivity goes away, Forms is re-initialised against the Application, demo
            // mode is left, and every AppEventHandler subscriber is dropped.
            if (activity is MainActivity)
			{
				Xamarin.Forms.Forms.Init(this, null);
                App.Model.EscapeDemoMode(false);
				AppEventHandler = null;
            }
		}

		public void OnActivityPaused(Activity activity)
		{
            mLog.Debug("MyApplication", string.Format("OnActivityPaused() activity={0}", activity.ComponentName.ClassName));

			mPaused++;

            // SplashActivity pauses do not schedule a removal. For others, the one-shot 1-second
            // timer (it returns false) lets the next activity resume first, so switching between
            // activities does not remove and re-add the overlay.
            if (!(activity is SplashActivity)) // SplashActivityはスリープ状態にしておきたいためスルー
            {
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (!IsApplicationInForeground())
                    {
                        PauseDemoEscapeButton();
                    }
                    return false;
                });
            }
		}

		public void OnActivityResumed(Activity activity)
		{
            mLog.Debug("MyApplication", string.Format("OnActivityResumed() activity={0}", activity.ComponentName.ClassName));

            // Incremented on each resume and decremented on stop, but never below 0.
            CountVisibleActivities++;

            mResumed++;

            // ResumeDemoEscapeButton adds views only while the demo flag is set, so resuming alone
            // shows nothing.
            if (IsApplicationInForeground())
            {
                ResumeDemoEscapeButton();
            }
		}

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            mLog.Debug("MyApplication", string.Format("OnActivitySaveInstanceState() activity={0}, outState={1}", activity.ComponentName.ClassName, outState));
        }

		public void OnActivityStarted(Activity activity)
		{
            mLog.Debug("MyApplication", string.Format("OnActivityStarted() activity={0}", activity.ComponentName.ClassName));
		}

		public void OnActivityStopped(Activity activity)
		{
            mLog.Debug("MyApplication", string.Format("OnActivityStopped() activity={0}", activity.ComponentName.ClassName));

            if (CountVisibleActivities > 0)
            {
                CountVisibleActivities--;
            }
            // Unlike the pause path, stopping removes the overlay at once when no activity is left
            // resumed.
            if (!IsApplicationInForeground())
            {
                PauseDemoEscapeButton();
            }
		}

		/// <summary>
		/// Calls are kept only in DEBUG builds.
		/// </summary>
		[Conditional("DEBUG")]
		private void LogActivityLifecycle()
		{
            mLog.Debug("MyApplication", string.Format("IsApplicationInForeground()={0}", IsApplicationInForeground()));
		}
	}
}
