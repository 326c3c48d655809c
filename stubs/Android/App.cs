// Stand-in for Android: Android.App (application, activity, service) and a log of what the app asks of the system.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    // Intents started, notifications posted and permission requests made, for the host to print.
    public static class HostLog
    {
        public static readonly List<string> Entries = new List<string>();
        public static event Action<string> Added;
        public static void Add(string entry)
        {
            lock (Entries) Entries.Add(entry);
            Added?.Invoke(entry);
        }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : ContextWrapper
    {
        static Application current;
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { current = this; }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public static Context Context => current;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);
        internal void Dispatch(Action<IActivityLifecycleCallbacks> call) { foreach (var c in callbacks.ToArray()) call(c); }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    // The host drives the lifecycle through the Perform* methods, as Android's activity thread does;
    // each base On* reports to the application's lifecycle callbacks.
    public class Activity : ContextWrapper
    {
        readonly Window window = new Window();

        public Application Application => (Application)Android.App.Application.Context;
        public ComponentName ComponentName =>
            new ComponentName(PackageName, GetType().GetCustomAttribute<ActivityAttribute>()?.Name ?? GetType().FullName);
        public IWindowManager WindowManager => WindowManagerImpl.Instance;
        public Window Window => window;
        public bool IsFinishing { get; private set; }

        public T FindViewById<T>(int id) where T : View => window.DecorView.FindById(id) as T;

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();

        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));

        public virtual void OnBackPressed() => Finish();
        /// <summary>
        /// Only marks the activity finishing and logs it; Android would go on to pause, stop and
        /// destroy it, but here no On* callback follows unless the host calls the Perform* methods.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            HostLog.Add("finish: " + ComponentName.ClassName);
        }

        // Every permission asked for is granted; the answer arrives later on the main loop, as on Android.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            HostLog.Add("permission request: " + string.Join(", ", permissions));
            Grant(permissions);
            MainLoop.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        // The overlay-permission screen grants the permission and comes back at once; any other screen
        // started for a result (the music picker) stays open, with this activity paused, until AnswerPicker.
        int? pickerRequest;

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            HostLog.Add("start activity for result: " + intent);
            if (intent.Action == Android.Provider.Settings.ActionManageOverlayPermission)
            {
                Grant(new[] { Android.Provider.Settings.SystemAlertWindow });
                MainLoop.Post(() => OnActivityResult(requestCode, Result.Ok, null));
                return;
            }
            // Only OnPause runs while the picker is open; Android would also stop an activity that
            // a full-screen activity covers, then restart and start it before it resumes.
            pickerRequest = requestCode;
            PerformPause();
        }

        // The open picker comes back with these URIs (one in Data, several in ClipData; none: cancelled),
        // then this activity resumes.
        public void AnswerPicker(string[] uris)
        {
            var requestCode = pickerRequest ?? throw new InvalidOperationException("no picker is open");
            pickerRequest = null;
            var data = uris.Length == 0 ? null : new Intent((string)null);
            if (uris.Length == 1)
                data.SetData(Android.Net.Uri.Parse(uris[0]));
            else if (uris.Length > 1)
                data.ClipData = new ClipData(uris.Select(u => new ClipData.Item(Android.Net.Uri.Parse(u))).ToArray());
            OnActivityResult(requestCode, data == null ? Result.Canceled : Result.Ok, data);
            PerformResume();
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
    }
}
