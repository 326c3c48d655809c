// Stand-in for Android: Android.Content (context, intents, preferences, assets, resources), Android.Provider,
// Android.Net, Android.Preferences, Android.Database, Android.Support and the Android root classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
        }
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    // The app's data lives in DataFolder, which the host sets (files, preferences, granted permissions).
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string WindowService = "window";
        public static string DataFolder = Path.GetFullPath("appdata");
        public static string Package = "com.dordario.premium.renlelor";
        static HashSet<string> granted;

        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;
        public AssetManager Assets => AssetManager.Instance;
        /// <summary>
        /// All contexts share Resources.System here; on Android a context's Resources include the
        /// app's own, and Resources.System only the platform's.
        /// </summary>
        public Resources Resources => Resources.System;
        public string PackageName => Package;
        public Java.IO.File FilesDir => GetDir("files");

        public Java.IO.File GetDir(string name, FileCreationMode mode) => GetDir("app_" + name);
        static Java.IO.File GetDir(string name) => new Java.IO.File(Directory.CreateDirectory(Path.Combine(DataFolder, name)).FullName);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            SharedPreferences.Open(Path.Combine(DataFolder, "shared_prefs", name));

        /// <summary>
        /// Only the window and location services exist; other names give null, where Android
        /// returns that system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == WindowService ? WindowManagerImpl.Instance : name == LocationService ? LocationManager.Instance : (Java.Lang.Object)null;

        /// <summary>
        /// Only logs; Android starts a matching activity or throws ActivityNotFoundException.
        /// </summary>
        public void StartActivity(Intent intent) => HostLog.Add("start activity: " + intent);
        public void UnbindService(IServiceConnection conn) { }

        /// <summary>
        /// Install-time permissions count as denied here until granted, since only names in the
        /// permissions file count.
        /// </summary>
        public Permission CheckSelfPermission(string permission)
        {
            Load();
            return granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        protected static void Grant(IEnumerable<string> permissions)
        {
            Load();
            granted.UnionWith(permissions);
            Directory.CreateDirectory(DataFolder);
            File.WriteAllLines(Path.Combine(DataFolder, "permissions"), granted);
        }

        static void Load()
        {
            var file = Path.Combine(DataFolder, "permissions");
            granted ??= new HashSet<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
        }
    }

    public class ContextWrapper : Context { }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className) { PackageName = packageName; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionPick = "android.intent.action.PICK";
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ClipData ClipData { get; set; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>
        /// Keeps any type already set; Android's SetData and SetType clear each other.
        /// </summary>
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public override string ToString() =>
            "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "") + (Flags != 0 ? " flg=0x" + ((int)Flags).ToString("x") : "") + " }";
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();
        public ClipData(params Item[] items) { this.items.AddRange(items); }
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri) { Uri = uri; }
            public Android.Net.Uri Uri { get; }
        }
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    // One file per name, a line "key=value" each (both escaped); values are kept as invariant text.
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly List<Action> pending = new List<Action>();

        SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
                foreach (var line in File.ReadAllLines(file).Select(l => l.Split('=')))
                    values[Uri.UnescapeDataString(line[0])] = Uri.UnescapeDataString(line[1]);
        }

        internal static ISharedPreferences Open(string file)
        {
            lock (open)
                return open.TryGetValue(file, out var p) ? p : open[file] = new SharedPreferences(file);
        }

        string Get(string key) { lock (values) return values.TryGetValue(key, out var v) ? v : null; }
        public bool Contains(string key) => Get(key) != null;
        public string GetString(string key, string defValue) => Get(key) ?? defValue;
        /// <summary>
        /// Values are untyped text: GetInt parses whatever was put, so a numeric PutString reads
        /// back and other text throws FormatException, where Android throws ClassCastException.
        /// </summary>
        public int GetInt(string key, int defValue) => Get(key) is string v ? int.Parse(v) : defValue;
        public long GetLong(string key, long defValue) => Get(key) is string v ? long.Parse(v) : defValue;
        public float GetFloat(string key, float defValue) => Get(key) is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defValue;
        public bool GetBoolean(string key, bool defValue) => Get(key) is string v ? bool.Parse(v) : defValue;
        /// <summary>
        /// Each Edit returns this same object, so editors of one file share pending edits; Android
        /// gives a separate editor per call.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;

        ISharedPreferencesEditor Put(string key, object value)
        {
            lock (pending) pending.Add(() => values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            return this;
        }
        public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
        public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
        public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
        public ISharedPreferencesEditor Remove(string key) { lock (pending) pending.Add(() => values.Remove(key)); return this; }
        /// <summary>
        /// Clear runs in call order, dropping earlier puts; Android's commit clears first whatever
        /// the order.
        /// </summary>
        public ISharedPreferencesEditor Clear() { lock (pending) pending.Add(values.Clear); return this; }
        /// <summary>
        /// Writes synchronously; Android's Apply writes to disk in the background.
        /// </summary>
        public void Apply() => Commit();

        public bool Commit()
        {
            lock (values)
            {
                lock (pending) { pending.ForEach(a => a()); pending.Clear(); }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllLines(file, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
            }
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    // One screen; the host may change System.DisplayMetrics before the activity is created.
    // There are no platform resources, so identifiers are not found (0).
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3 };
        public int GetIdentifier(string name, string defType, string defPackage) => 0;
        /// <summary>
        /// Gives 0 where Android throws Resources.NotFoundException for an unknown id.
        /// </summary>
        public int GetDimensionPixelSize(int id) => 0;
    }

    // Files come from Folder (settable); by default the first 004_EvtaBexDroid/Assets above the program.
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
        public static string Folder = FindFolder();

        static string FindFolder()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "004_EvtaBexDroid", "Assets")))
                    return Path.Combine(dir.FullName, "004_EvtaBexDroid", "Assets");
            return Path.GetFullPath("Assets");
        }

        public Stream Open(string fileName)
        {
            var path = Path.Combine(Folder, fileName);
            if (!File.Exists(path)) throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}

namespace Android.Net
{
    /// <summary>
    /// Has no Equals override, so two Uris of the same text are unequal; Android compares Uris by
    /// their text.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        /// <summary>
        /// Joins the parts unencoded; Android's FromParts encodes the scheme-specific part and
        /// fragment.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) => new Uri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionManageOverlayPermission = "android.settings.action.MANAGE_OVERLAY_PERMISSION";
        internal const string SystemAlertWindow = "android.permission.SYSTEM_ALERT_WINDOW";
        public static bool CanDrawOverlays(Context context) => context.CheckSelfPermission(SystemAlertWindow) == Permission.Granted;
    }

    public static class MediaStore
    {
        public static class Audio
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/audio/media");
            }
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable { }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}
