// Stand-in for Android: Xamarin.Forms' Android platform (Forms.Init, FormsAppCompatActivity, ColorExtensions),
// here a headless Forms platform on one main loop that the host pumps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AppCompatSpecific = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.Application;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            MainLoop.Attach();
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            Ticker.SetDefault(new MainLoop.LoopTicker());
            Dialogs.Subscribe();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    // The main thread's work: posted actions, timers and animation frames, each run when due.
    // The clock is real time, pumped fast: the app also waits with Task.Delay and the simulated watch counts
    // the machine's clock, so a virtual clock would run Forms timers ahead of both.
    public static class MainLoop
    {
        const int FrameMs = 16;
        static readonly List<(long Due, long Seq, bool Soon, Action Work)> queue = new List<(long, long, bool, Action)>();
        static long seq;
        static int mainThread = -1;

        static long Now => Environment.TickCount64;
        public static bool IsMainThread => Environment.CurrentManagedThreadId == mainThread;

        public static void Post(Action work) => Post(TimeSpan.Zero, work);
        public static void Post(TimeSpan delay, Action work)
        {
            lock (queue) queue.Add((Now + (long)delay.TotalMilliseconds, seq++, delay <= TimeSpan.Zero, work));
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick() { if (callback()) Post(interval, Tick); }
            Post(interval, Tick);
        }

        // Runs everything due now, and what that work posts without delay; timers that come due meanwhile
        // wait for the next pump, so a late timer cannot keep a pump going.
        public static void Pump()
        {
            Attach();
            var now = Now;
            while (true)
            {
                Action work;
                lock (queue)
                {
                    var due = queue.Where(q => q.Due <= now || q.Soon).OrderBy(q => q.Due).ThenBy(q => q.Seq).ToList();
                    if (due.Count == 0) return;
                    queue.Remove(due[0]);
                    work = due[0].Work;
                }
                work();
            }
        }

        public static void RunFor(TimeSpan span)
        {
            var end = Now + (long)span.TotalMilliseconds;
            do
            {
                Pump();
                Thread.Sleep(2);
            } while (Now < end);
            Pump();
        }

        // The calling thread becomes the main thread; awaits on it continue on the loop.
        internal static void Attach()
        {
            mainThread = Environment.CurrentManagedThreadId;
            if (!(SynchronizationContext.Current is LoopContext))
                SynchronizationContext.SetSynchronizationContext(new LoopContext());
        }

        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
        }

        internal class LoopTicker : Ticker
        {
            int generation;
            long last;

            protected override void EnableTimer()
            {
                var gen = ++generation;
                last = Now;
                void Frame()
                {
                    if (gen != generation) return;
                    var now = Now;
                    SendSignals((int)(now - last));
                    last = now;
                    if (gen == generation) Post(TimeSpan.FromMilliseconds(FrameMs), Frame);
                }
                Post(TimeSpan.FromMilliseconds(FrameMs), Frame);
            }

            protected override void DisableTimer() => generation++;
        }
    }

    // Alerts and action sheets the app shows and nobody has answered (nor the app dismissed) yet; the last one is on top.
    public static class Dialogs
    {
        public static readonly List<object> Open = new List<object>();
        static readonly object subscriber = new object();

        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Add(args, args.Result.Task));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => Add(args, args.Result.Task));
        }

        static void Add(object dialog, Task answered)
        {
            Open.Add(dialog);
            answered.ContinueWith(t => Open.Remove(dialog), TaskContinuationOptions.ExecuteSynchronously);
        }

        public static object Top => Open.LastOrDefault();

        // Presses a button of the top dialog: an alert answers true for its accept button, false otherwise;
        // an action sheet answers the button's text (null when Back cancels it).
        public static void Answer(string button)
        {
            var top = Open[Open.Count - 1];
            Open.RemoveAt(Open.Count - 1);
            if (top is AlertArguments alert) alert.SetResult(button != null && button == alert.Accept);
            else ((ActionSheetArguments)top).SetResult(button);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color(Part(self.R), Part(self.G), Part(self.B), Part(self.A));

        static int Part(double v) => (int)(Math.Max(0, Math.Min(1, v)) * 255);
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Xamarin.Forms.Application application;
        bool started, paused;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        // Screen size in Forms units, from the display metrics.
        public static Rectangle Screen
        {
            get
            {
                var m = Resources.System.DisplayMetrics;
                return new Rectangle(0, 0, m.WidthPixels / m.Density, m.HeightPixels / m.Density);
            }
        }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            this.application = application;
            Xamarin.Forms.Application.Current = application;
            application.DescendantAdded += (s, e) => Enable(e.Element);
            application.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") Show(application.MainPage); };
            application.ModalPushed += (s, e) => Show(e.Modal);
            Show(application.MainPage);
        }

        static void Show(Page page)
        {
            if (page == null) return;
            Enable(page);
            page.Layout(Screen);
        }

        static void Enable(Element element)
        {
            foreach (var e in new[] { element }.Concat(element.Descendants()))
                if (e is VisualElement v) v.IsPlatformEnabled = true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started) application?.SendStart();
            started = true;
        }

        // After a pause the application resumes and, unless the app turned it off (AppCompat's
        // SendAppearingEventOnResume, on by default), the current page appears again.
        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                application?.SendResume();
                if (application != null && AppCompatSpecific.GetSendAppearingEventOnResume(application))
                    CurrentPage?.SendAppearing();
            }
            paused = false;
        }

        // The current page disappears (SendDisappearingEventOnPause, on by default) and the application sleeps.
        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            if (application != null && AppCompatSpecific.GetSendDisappearingEventOnPause(application))
                CurrentPage?.SendDisappearing();
            application?.SendSleep();
        }

        Page CurrentPage => (application?.MainPage as IPageContainer<Page>)?.CurrentPage;

        // An open alert or action sheet takes Back first and is cancelled (an alert answers false, a sheet null,
        // as the Android dialog's cancel does); else the top page (modal first) handles it; if it does not, the activity finishes.
        public override void OnBackPressed()
        {
            if (Dialogs.Top != null) { Dialogs.Answer(null); return; }
            var top = application?.NavigationProxy.ModalStack.LastOrDefault() ?? application?.MainPage;
            if (top != null && top.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }
    }

    class HeadlessPlatformServices : IPlatformServices
    {
        static bool loaded;

        public bool IsInvokeRequired => !MainLoop.IsMainThread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);
        public Ticker CreateTicker() => new MainLoop.LoopTicker();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromException<Stream>(new NotSupportedException("no network: " + uri));
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => global::Android.App.HostLog.Add("open uri: " + uri);
        public void QuitApplication() => global::Android.App.HostLog.Add("quit application");

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 22;
                case NamedSize.Header: return 24;
                default: return 14;
            }
        }

        // DependencyService reads [assembly: Dependency] once, from these: load every assembly beside the program first.
        public Assembly[] GetAssemblies()
        {
            if (!loaded)
            {
                loaded = true;
                foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); }
                    catch (Exception) { }
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        // Text is 0.6 of the font size wide per character and 1.2 high per line, wrapped at the width given.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text;
            double size;
            if (view is Label label) { text = label.Text ?? label.FormattedText?.ToString(); size = label.FontSize; }
            else if (view is Button button) { text = button.Text; size = button.FontSize; }
            else return new SizeRequest(new Size(40, 40));
            double width = 0, lines = 0;
            foreach (var line in (text ?? "").Split('\n'))
            {
                var w = line.Length * size * 0.6;
                var n = widthConstraint > 0 && w > widthConstraint && !double.IsInfinity(widthConstraint) ? Math.Ceiling(w / widthConstraint) : 1;
                width = Math.Max(width, n > 1 ? widthConstraint : w);
                lines += n;
            }
            if (view is Label l && l.MaxLines > 0) lines = Math.Min(lines, l.MaxLines);
            return new SizeRequest(new Size(width, lines * size * 1.2));
        }
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics M => Resources.System.DisplayMetrics;
        public override Size PixelScreenSize => new Size(M.WidthPixels, M.HeightPixels);
        public override Size ScaledScreenSize => new Size(M.WidthPixels / M.Density, M.HeightPixels / M.Density);
        public override double ScalingFactor => M.Density;
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties, kept in the app's data folder.
    class PropertiesDeserializer : IDeserializer
    {
        static string File => Path.Combine(Context.DataFolder, "PropertyStore.forms");
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!System.IO.File.Exists(File)) return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = System.IO.File.OpenRead(File))
                return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Context.DataFolder);
            using (var stream = System.IO.File.Create(File))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }
}
