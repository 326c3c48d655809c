// Stand-in for Android: Android.OS, Android.Runtime, Android.Bluetooth, Android.Locations and Android.Util.
using System;
using Android.Content;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public interface IBinder { }
    public class Binder : Java.Lang.Object, IBinder { }

    public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
        }
    }

    public class PowerManager : Java.Lang.Object
    {
        public static PowerManager FromContext(Context context) => new PowerManager();
        public bool IsIgnoringBatteryOptimizations(string packageName) => false;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
    }
}

namespace Android.Bluetooth
{
    // One adapter; the host switches it with Enabled, and StateChanged tells listeners (the broadcast).
    public class BluetoothAdapter : Java.Lang.Object
    {
        static bool enabled = true;
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        public static event Action<bool> StateChanged;

        public static bool Enabled
        {
            get => enabled;
            set { if (enabled == value) return; enabled = value; StateChanged?.Invoke(value); }
        }

        public bool IsEnabled => enabled;
        public BluetoothDevice GetRemoteDevice(string address) => new BluetoothDevice(address, null);
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string address, string name) { Address = address; Name = name; }
        public string Address { get; }
        public string Name { get; }
        public override bool Equals(object obj) => obj is BluetoothDevice d && d.Address == Address;
        public override int GetHashCode() => Address.GetHashCode();
        public override string ToString() => Address;
    }
}

namespace Android.Locations
{
    public enum Accuracy { NoRequirement = 0, Fine = 1, Coarse = 2, Low = 1, Medium = 2, High = 3 }
    public enum Power { NoRequirement = 0, Low = 1, Medium = 2, High = 3 }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy HorizontalAccuracy { get; set; }
        public Accuracy Accuracy => HorizontalAccuracy >= Accuracy.High ? Accuracy.Fine : Accuracy.Coarse;
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    // The phone's location switch; the host sets Enabled, and StateChanged tells listeners (the broadcast).
    public class LocationManager : Java.Lang.Object
    {
        internal static readonly LocationManager Instance = new LocationManager();
        static bool enabled = true;
        public static event Action<bool> StateChanged;

        public static bool Enabled
        {
            get => enabled;
            set { if (enabled == value) return; enabled = value; StateChanged?.Invoke(value); }
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class Size : Java.Lang.Object
    {
        public Size(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}
