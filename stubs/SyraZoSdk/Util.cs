// Stand-in for the vendor watch SDK: utilities and settings (Com.Dordario.Syrazo.Util), the corrected clock
// (Gts), location and country services (Location), the phone finder, analytics test data and Firebase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Android.Bluetooth;
using Android.Content;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Location;

namespace Com.Dordario.Syrazo.Util
{
    // The SDK's settings, kept in the app's shared preferences.
    public static class SyraZoPrefs
    {
        static ISharedPreferences P(Context c) => c.GetSharedPreferences("syrazo_prefs", FileCreationMode.Private);
        static bool Get(Context c, string k, bool d) => P(c).GetBoolean(k, d);
        static int Get(Context c, string k, int d) => P(c).GetInt(k, d);
        static long Get(Context c, string k, long d) => P(c).GetLong(k, d);
        static double Get(Context c, string k, double d) => BitConverter.Int64BitsToDouble(P(c).GetLong(k, BitConverter.DoubleToInt64Bits(d)));
        static string Get(Context c, string k, string d) => P(c).GetString(k, d);
        static void Set(Context c, string k, bool v) => P(c).Edit().PutBoolean(k, v).Apply();
        static void Set(Context c, string k, int v) => P(c).Edit().PutInt(k, v).Apply();
        static void Set(Context c, string k, long v) => P(c).Edit().PutLong(k, v).Apply();
        static void Set(Context c, string k, double v) => P(c).Edit().PutLong(k, BitConverter.DoubleToInt64Bits(v)).Apply();
        static void Set(Context c, string k, string v) => P(c).Edit().PutString(k, v).Apply();

        public static bool IsUseAirDataAWSServer(Context c) => Get(c, "airdata_aws", false);
        public static void SetUseAirDataAWSServer(Context c, bool v) => Set(c, "airdata_aws", v);
        public static bool IsUseAirDataTestServer(Context c) => Get(c, "airdata_test_server", false);
        public static void SetUseAirDataTestServer(Context c, bool v) => Set(c, "airdata_test_server", v);
        public static bool IsAirDataAutoDownloadEnabled(Context c) => Get(c, "airdata_auto_download", true);
        public static void SetAirDataAutoDownloadEnabled(Context c, bool v) => Set(c, "airdata_auto_download", v);
        public static long GetAirDataServerNextAccessTime(Context c) => Get(c, "airdata_next_access", 0L);
        internal static void SetAirDataServerNextAccessTime(Context c, long v) => Set(c, "airdata_next_access", v);
        public static int GetAirDataWriteConvoyDataInterval(Context c) => Get(c, "airdata_convoy_interval", 0);
        public static void SetAirDataWriteConvoyDataInterval(Context c, int v) => Set(c, "airdata_convoy_interval", v);

        public static bool IsUseAutoConnect(Context c) => Get(c, "auto_connect", true);
        public static void SetUseAutoConnect(Context c, bool v) => Set(c, "auto_connect", v);
        public static int GetScanMode(Context c) => Get(c, "scan_mode", 0);
        public static void SetScanMode(Context c, int v) => Set(c, "scan_mode", v);
        public static bool IsEnableAutoUpdateConnectMode(Context c) => Get(c, "auto_update_connect_mode", true);
        public static void SetEnableAutoUpdateConnectMode(Context c, bool v) => Set(c, "auto_update_connect_mode", v);
        public static bool IsEnableAutoUpdateScanMode(Context c) => Get(c, "auto_update_scan_mode", true);
        public static void SetEnableAutoUpdateScanMode(Context c, bool v) => Set(c, "auto_update_scan_mode", v);
        public static void ResetBluetoothApiSettings(Context c) =>
            P(c).Edit().Remove("auto_connect").Remove("scan_mode").Remove("auto_update_connect_mode").Remove("auto_update_scan_mode").Apply();

        public static bool IsUseTestLocationForHTCity(Context c) => Get(c, "ht_test_location", false);
        public static void SetUseTestLocationForHTCity(Context c, bool v) => Set(c, "ht_test_location", v);
        public static double GetTestLatitudeForHTCity(Context c) => Get(c, "ht_test_latitude", 0.0);
        public static void SetTestLatitudeForHTCity(Context c, double v) => Set(c, "ht_test_latitude", v);
        public static double GetTestLongitudeForHTCity(Context c) => Get(c, "ht_test_longitude", 0.0);
        public static void SetTestLongitudeForHTCity(Context c, double v) => Set(c, "ht_test_longitude", v);

        public static string GetPhoneFinderSoundName(Context c) => Get(c, "phone_finder_sound", (string)null);
        public static void SetPhoneFinderSoundName(Context c, string v) => Set(c, "phone_finder_sound", v);
        public static int GetPhoneFinderVolume(Context c) => Get(c, "phone_finder_volume", 0);
        public static void SetPhoneFinderVolume(Context c, int v) => Set(c, "phone_finder_volume", Math.Clamp(v, -1000, 1000));

        public static bool IsGlobalTimeSyncEnabled(Context c) => Get(c, "gts_enabled", true);
        public static void SetGlobalTimeSyncEnabled(Context c, bool v) => Set(c, "gts_enabled", v);
        public static bool IsGlobalTimeSyncTestEnabled(Context c) => Get(c, "gts_test", false);
        public static void SetGlobalTimeSyncTestEnabled(Context c, bool v) => Set(c, "gts_test", v);

        public static bool IsUseTestCountryCode(Context c) => Get(c, "test_country", false);
        public static void SetUseTestCountryCode(Context c, bool v) => Set(c, "test_country", v);
        public static CountryJudgmentServer.CountryType GetTestCountryCode(Context c) => (CountryJudgmentServer.CountryType)Get(c, "test_country_code", (int)CountryJudgmentServer.CountryType.Unknown);
        public static void SetTestCountryCode(Context c, CountryJudgmentServer.CountryType v) => Set(c, "test_country_code", (int)v);

        public static bool IsWatchDataLogAutoTransmitEnabled(Context c) => Get(c, "log_auto_transmit", false);
        public static void SetWatchDataLogAutoTransmitEnabled(Context c, bool v) => Set(c, "log_auto_transmit", v);
        public static bool IsCEPDataAutoDownloadEnabled(Context c) => Get(c, "cep_auto_download", false);
        public static void SetCEPDataAutoDownloadEnabled(Context c, bool v) => Set(c, "cep_auto_download", v);

        public static bool GetLocationAndHeightUseTestPreservationLocation(Context c) => Get(c, "lah_test_preservation", false);
        public static void SetLocationAndHeightUseTestPreservationLocation(Context c, bool v) => Set(c, "lah_test_preservation", v);
        public static double GetLocationAndHeightTestPreservationLocationLatitude(Context c) => Get(c, "lah_preservation_latitude", 0.0);
        public static void SetLocationAndHeightTestPreservationLocationLatitude(Context c, double v) => Set(c, "lah_preservation_latitude", v);
        public static double GetLocationAndHeightTestPreservationLocationLongitude(Context c) => Get(c, "lah_preservation_longitude", 0.0);
        public static void SetLocationAndHeightTestPreservationLocationLongitude(Context c, double v) => Set(c, "lah_preservation_longitude", v);
        public static bool GetLocationAndHeightUseTestCalculatesLocation(Context c) => Get(c, "lah_test_calculates", false);
        public static void SetLocationAndHeightUseTestCalculatesLocation(Context c, bool v) => Set(c, "lah_test_calculates", v);
        public static long GetLocationAndHeightTestCalculatesLocationDistance(Context c) => Get(c, "lah_calculates_distance", 0L);
        public static void SetLocationAndHeightTestCalculatesLocationDistance(Context c, long v) => Set(c, "lah_calculates_distance", v);
        public static int GetLocationAndHeightTestCalculatesLocationAzimuth(Context c) => Get(c, "lah_calculates_azimuth", 0);
        public static void SetLocationAndHeightTestCalculatesLocationAzimuth(Context c, int v) => Set(c, "lah_calculates_azimuth", v);
        public static bool GetLocationAndHeightUseTestCorrectAltitude(Context c) => Get(c, "lah_test_altitude", false);
        public static void SetLocationAndHeightUseTestCorrectAltitude(Context c, bool v) => Set(c, "lah_test_altitude", v);
        public static int GetLocationAndHeightTestCorrectAltitude(Context c) => Get(c, "lah_altitude", 0);
        public static void SetLocationAndHeightTestCorrectAltitude(Context c, int v) => Set(c, "lah_altitude", v);
        public static bool GetLocationAndHeightUseAutoCorrectAltitude(Context c, string id) => Get(c, "lah_auto_altitude_" + id, false);
        public static void SetLocationAndHeightUseAutoCorrectAltitude(Context c, string id, bool v) => Set(c, "lah_auto_altitude_" + id, v);

        public static long GetLocationAndHeightMinimumTime(Context c) => Get(c, "lah_min_time", 1000L);
        public static void SetLocationAndHeightMinimumTime(Context c, long v) => Set(c, "lah_min_time", v);
        public static int GetLocationAndHeightMinimumDistance(Context c) => Get(c, "lah_min_distance", 0);
        public static void SetLocationAndHeightMinimumDistance(Context c, int v) => Set(c, "lah_min_distance", v);
        public static bool GetLocationAndHeightAltitudeRequired(Context c) => Get(c, "lah_altitude_required", true);
        public static void SetLocationAndHeightAltitudeRequired(Context c, bool v) => Set(c, "lah_altitude_required", v);
        public static bool GetLocationAndHeightCostAllowed(Context c) => Get(c, "lah_cost_allowed", false);
        public static void SetLocationAndHeightCostAllowed(Context c, bool v) => Set(c, "lah_cost_allowed", v);
        public static int GetLocationAndHeightHorizontalAccuracy(Context c) => Get(c, "lah_horizontal_accuracy", 3);
        public static void SetLocationAndHeightHorizontalAccuracy(Context c, int v) => Set(c, "lah_horizontal_accuracy", v);
        public static int GetLocationAndHeightPowerRequirement(Context c) => Get(c, "lah_power", 3);
        public static void SetLocationAndHeightPowerRequirement(Context c, int v) => Set(c, "lah_power", v);
        public static int GetLocationAndHeightVerticalAccuracy(Context c) => Get(c, "lah_vertical_accuracy", 3);
        public static void SetLocationAndHeightVerticalAccuracy(Context c, int v) => Set(c, "lah_vertical_accuracy", v);
        public static long GetLocationAndHeightTimeFilter(Context c) => Get(c, "lah_time_filter", 0L);
        public static void SetLocationAndHeightTimeFilter(Context c, long v) => Set(c, "lah_time_filter", v);
        public static int GetLocationAndHeightHorizontalAccuracyFilter(Context c) => Get(c, "lah_horizontal_filter", 0);
        public static void SetLocationAndHeightHorizontalAccuracyFilter(Context c, int v) => Set(c, "lah_horizontal_filter", v);
        public static int GetLocationAndHeightVerticalAccuracyFilter(Context c) => Get(c, "lah_vertical_filter", 0);
        public static void SetLocationAndHeightVerticalAccuracyFilter(Context c, int v) => Set(c, "lah_vertical_filter", v);
        public static bool GetLocationAndHeightKalmanFilter(Context c) => Get(c, "lah_kalman", false);
        public static void SetLocationAndHeightKalmanFilter(Context c, bool v) => Set(c, "lah_kalman", v);
        public static long GetLocationAndHeightTimeout(Context c) => Get(c, "lah_timeout", 60000L);
        public static void SetLocationAndHeightTimeout(Context c, long v) => Set(c, "lah_timeout", v);
    }

    public static class SyraZoUtil
    {
        // A watch model, known by the model code in the name the watch advertises.
        public sealed class DeviceType
        {
            readonly string code;
            DeviceType(string code) { this.code = code; }
            public override string ToString() => code;

            public static DeviceType GetDeviceType(string deviceName) =>
                deviceName == null ? null : All.Where(d => deviceName.ToUpperInvariant().Contains(d.code)).OrderByDescending(d => d.code.Length).FirstOrDefault();

            public static readonly DeviceType DordarioEqb700 = new DeviceType("EQB-700"), DordarioEqb501 = new DeviceType("EQB-501"),
                DordarioEqb600 = new DeviceType("EQB-600"), SheenShb100 = new DeviceType("SHB-100"), SheenShb200 = new DeviceType("SHB-200"),
                DordarioStb1000 = new DeviceType("STB-1000"), Gpw2000 = new DeviceType("GPW-2000"), GstB100 = new DeviceType("GST-B100"),
                MrgG2000 = new DeviceType("MRG-G2000"), MrgB1000 = new DeviceType("MRG-B1000"), MtgB1000 = new DeviceType("MTG-B1000"),
                Gba800 = new DeviceType("GBA-800"), BsaB100 = new DeviceType("BSA-B100"), Gbd800 = new DeviceType("GBD-800"),
                GmaB800 = new DeviceType("GMA-B800"), OcwG2000 = new DeviceType("OCW-G2000"), OcwS4000 = new DeviceType("OCW-S4000"),
                OcwT3000 = new DeviceType("OCW-T3000"), LiwB1000 = new DeviceType("LIW-B1000"), GprB1000 = new DeviceType("GPR-B1000"),
                GmwB5000 = new DeviceType("GMW-B5000"), GwB5600 = new DeviceType("GW-B5600"), GrB100 = new DeviceType("GR-B100"),
                Ecb800 = new DeviceType("ECB-800"), Ecb900 = new DeviceType("ECB-900"), GstB200 = new DeviceType("GST-B200"),
                GmcB100 = new DeviceType("GMC-B100"), GgB100 = new DeviceType("GG-B100"), PrtB50 = new DeviceType("PRT-B50"),
                GwrB1000 = new DeviceType("GWR-B1000"), OcwT200 = new DeviceType("OCW-T200"), OcwS5000 = new DeviceType("OCW-S5000"),
                OcwB1200 = new DeviceType("OCW-B1200"), Eqb1000 = new DeviceType("EQB-1000"), OcwB1300 = new DeviceType("OCW-B1300"),
                OcwB1400 = new DeviceType("OCW-B1400"), Ga1100 = new DeviceType("GA-1100"), Gbd100 = new DeviceType("GBD-100"),
                Gbd200 = new DeviceType("GBD-200");

            static DeviceType[] All => typeof(DeviceType).GetFields().Where(f => f.IsStatic && f.FieldType == typeof(DeviceType)).Select(f => (DeviceType)f.GetValue(null)).ToArray();
        }

        public static string GetApplicationVersionName(Context context) =>
            (System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0)).ToString(3);

        public static BluetoothAdapter GetBluetoothAdapter(Context context) => BluetoothAdapter.DefaultAdapter;

        // A fixed-offset zone, e.g. 330 minutes gives "GMT+05:30".
        public static Java.Util.TimeZone GetTimeZone(int minutes) =>
            Java.Util.TimeZone.GetTimeZone($"GMT{(minutes < 0 ? '-' : '+')}{Math.Abs(minutes) / 60:00}:{Math.Abs(minutes) % 60:00}");

        // From Android 6 (M) a BLE scan needs location to be on.
        public static bool IsNeedLocationSettingsForScan => Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M;

        public static bool IsUri(string s) => s != null && s.Contains("://");

        public static void NotifyMessage(Context context, string msg, int kind) => Android.App.HostLog.Add($"notification ({kind}): {msg}");
    }

    public static class Log
    {
        public static void DebugForXamarin(string tag, string message) => System.Diagnostics.Debug.WriteLine($"D/{tag}: {message}");
        public static void WarnForXamarin(string tag, string message) => System.Diagnostics.Debug.WriteLine($"W/{tag}: {message}");
        public static void ErrorForXamarin(string tag, string message) => System.Diagnostics.Debug.WriteLine($"E/{tag}: {message}");
    }

    public class AccurateTimeCollectLog
    {
        public int MId { get; set; }
        public string MGtsCurrentTime { get; set; }
        public long MGtsCurrentTimeMillis { get; set; }
    }

    public class WatchConnectionCollectLog
    {
        public string MWatchId { get; set; }
        public string MCollectTime { get; set; }
        public string MLogType { get; set; }
        public string MBatteryLevel { get; set; }
        public string MIsBatteryCharging { get; set; }
        public string MClearOSPairingFlag { get; set; }
        public string MAppState { get; set; }
        public string MClearAppPairingFlag { get; set; }
        public string MBLEWatchModel { get; set; }
        public string MBLEConnectType { get; set; }
        public string MBLEDisconnectedState { get; set; }
        public string MBLEConnectionTime { get; set; }
        public string MBLEDisconnectedReason { get; set; }
        public string MAirDataResult { get; set; }
        public string MAirDataWatchVersion { get; set; }
        public string MAirDataAppVersion { get; set; }
        public string MAirDataCategories { get; set; }
        public string MAirDataBatteryLevel { get; set; }
        public string MAirDataTemperature { get; set; }
        public string MAirDataFlashStatus { get; set; }
        public string MAirDataStartStateReason { get; set; }
        public string MAirDataMtuSize { get; set; }
        public string MAirDataRestartSectorCount { get; set; }
    }

    public class WatchDataInfo
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public byte[] Data { get; set; }
        public byte[] GetData() => Data;
        public void SetData(byte[] data) => Data = data;
    }

    // The SDK's database, kept as one file in the app's databases folder (location results stay in memory).
    public class SyraZoDBHelper
    {
        [JsonInclude] internal List<WatchInfo.StatusInfo> Status { get; set; } = new List<WatchInfo.StatusInfo>();
        [JsonInclude] internal List<Phonefinder.SoundListInfo> Music { get; set; } = new List<Phonefinder.SoundListInfo>();
        [JsonInclude] internal List<AccurateTimeCollectLog> AccurateTimeLogs { get; set; } = new List<AccurateTimeCollectLog>();
        [JsonInclude] internal List<WatchConnectionCollectLog> ConnectionLogs { get; set; } = new List<WatchConnectionCollectLog>();
        [JsonInclude] internal Dictionary<int, List<string>> Logs { get; set; } = new Dictionary<int, List<string>>();
        [JsonInclude] internal List<WatchDataInfo> WatchData { get; set; } = new List<WatchDataInfo>();
        readonly List<(string Id, int Kind, LocationAndHeightManager.LocationResultInfo Info)> locations = new List<(string, int, LocationAndHeightManager.LocationResultInfo)>();
        string path;

        public SyraZoDBHelper() { }

        internal SyraZoDBHelper(Context context)
        {
            path = Path.Combine(Context.DataFolder, "databases", "syrazo.json");
            try
            {
                var stored = JsonSerializer.Deserialize<SyraZoDBHelper>(File.ReadAllText(path));
                Status = stored.Status; Music = stored.Music; AccurateTimeLogs = stored.AccurateTimeLogs;
                ConnectionLogs = stored.ConnectionLogs; Logs = stored.Logs; WatchData = stored.WatchData;
            }
            catch (Exception) { }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(this));
        }

        // Newest day first, as the digital attention checks and the status graphs read it.
        public IEnumerable<WatchInfo.StatusInfo> GetWatchStatusList(BluetoothDevice device, int fromDate, int toDate) =>
            Status.Where(s => s.Address == device.Address && s.Date >= fromDate && s.Date <= toDate).OrderByDescending(s => s.Date).ToList();

        // One more time setting by this app today, and a connection log.
        internal void CountSetTime(BluetoothDevice device, long now)
        {
            var date = WatchInfo.StatusInfo.GetDateFromTime(now);
            var row = Status.FirstOrDefault(s => s.Address == device.Address && s.Date == date);
            if (row == null) Status.Add(row = new WatchInfo.StatusInfo { Address = device.Address, Date = date });
            row.SetTimeCount = Math.Max(row.SetTimeCount, 0) + 1;
            ConnectionLogs.Add(new WatchConnectionCollectLog
            {
                MWatchId = device.Address,
                MCollectTime = DateTimeOffset.FromUnixTimeMilliseconds(now).UtcDateTime.ToString("yyyy/MM/dd HH:mm:ss"),
                MLogType = "connect",
                MBLEWatchModel = SimulatedWatch.Model,
            });
            Save();
        }

        internal void ReplaceStatus(BluetoothDevice device, IEnumerable<WatchInfo.StatusInfo> rows)
        {
            Status.RemoveAll(s => s.Address == device.Address);
            Status.AddRange(rows);
            Save();
        }

        public IList<AccurateTimeCollectLog> AccurateTimeCollectLogList => AccurateTimeLogs.ToList();

        internal void AddAccurateTimeLog(long millis)
        {
            AccurateTimeLogs.Add(new AccurateTimeCollectLog
            {
                MId = AccurateTimeLogs.Count + 1,
                MGtsCurrentTime = DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime.ToString("yyyy/MM/dd HH:mm:ss.fff"),
                MGtsCurrentTimeMillis = millis,
            });
            Save();
        }

        public IEnumerable<WatchConnectionCollectLog> WatchConnectionCollectLogList => ConnectionLogs.ToList();

        public IEnumerable<Phonefinder.SoundListInfo> GetMusicList() => Music.ToList();
        public void SaveMusicList(IList<Phonefinder.SoundListInfo> list) { Music = list.ToList(); Save(); }

        public IEnumerable<string> GetLogList(int kind) => Logs.TryGetValue(kind, out var l) ? l.ToList() : new List<string>();

        public IEnumerable<string> GetWatchDataNameList(WatchDataManager.WatchDataType type) =>
            WatchData.Where(w => w.Type == type.ToString()).Select(w => w.Name).ToList();

        public void DeleteWatchData(string name, WatchDataManager.WatchDataType type)
        {
            WatchData.RemoveAll(w => w.Name == name && w.Type == type.ToString());
            Save();
        }

        public WatchDataInfo GetWatchDataInfo(string name, WatchDataManager.WatchDataType type) =>
            WatchData.FirstOrDefault(w => w.Name == name && w.Type == type.ToString());

        public void InsertOrUpdateWatchDataInfo(WatchDataInfo info)
        {
            if (!WatchData.Contains(info)) WatchData.Add(info);
            Save();
        }

        // Location results: kind 0 is the history, 1 the preservation location, 3 the altimeter correction.
        internal void AddLocationResult(string id, int kind, LocationAndHeightManager.LocationResultInfo info)
        {
            if (kind != 0) locations.RemoveAll(l => l.Id == id && l.Kind == kind);
            locations.Add((id, kind, info));
        }

        public IEnumerable<LocationAndHeightManager.LocationResultInfo> GetLocationResultInfoList(string id) =>
            locations.Where(l => l.Id == id && l.Kind == 0).Select(l => l.Info).ToList();

        public LocationAndHeightManager.LocationResultInfo GetLocationResultInfoOnWriteWatch(string id, int kind) =>
            locations.Where(l => l.Id == id && l.Kind == kind).Select(l => l.Info).LastOrDefault();

        public void DeleteLocationResultInfoOnWriteWatch(string id, int kind) => locations.RemoveAll(l => l.Id == id && l.Kind == kind);
        public void DeleteAllLocationResultInfo(string id) => locations.RemoveAll(l => l.Id == id && l.Kind == 0);
        public void DeleteAllLocationResultInfo(string id, int eventNo) => locations.RemoveAll(l => l.Id == id && l.Kind == 0 && l.Info.MEvent == eventNo);
    }
}

namespace Com.Dordario.Syrazo.Gts
{
    // The corrected common clock: the machine's clock (this machine's time is taken as accurate).
    public class TimeCorrectInfo
    {
        public static TimeCorrectInfo Instance { get; } = new TimeCorrectInfo();
        long lastUpdate;

        public long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        internal bool Update()
        {
            lastUpdate = CurrentTimeMillis();
            return true;
        }

        public string DumpText => $"TimeCorrectInfo current={CurrentTimeMillis()} correction=0 lastUpdate={lastUpdate}";

        static readonly Java.Util.TimeZone Gmt = Java.Util.TimeZone.GetTimeZone("GMT+00:00");

        public static Java.Util.Calendar CommonCalendarUTC => GetCommonCalendarUTC(Instance.CurrentTimeMillis());
        public static Java.Util.Calendar GetCommonCalendarUTC(long millis) => GetCommonCalendar(Gmt, millis);
        public static Java.Util.Calendar GetCommonCalendar(Java.Util.TimeZone zone, long millis) => new Java.Util.Calendar(zone) { TimeInMillis = millis };
        public static Java.Util.TimeZone GetCommonTimeZoneGMT(Java.Util.TimeZone zone) => zone;
        public static Java.Util.Calendar GetDeviceCalendar(long millis) => new Java.Util.Calendar(Java.Util.TimeZone.Default) { TimeInMillis = millis };
    }
}

namespace Com.Dordario.Syrazo.Location
{
    // Which country a place is in, judged offline: by the phone's locale, or by a coordinate box.
    public class CountryJudgmentServer
    {
        public enum CountryType { Cn, Tw, Kr, Oth, Unknown }

        public CountryType GetCountryType()
        {
            switch (Java.Util.Locale.Default.Country)
            {
                case "CN": return CountryType.Cn;
                case "TW": return CountryType.Tw;
                case "KR": return CountryType.Kr;
                case "": return CountryType.Unknown;
                default: return CountryType.Oth;
            }
        }

        public static CountryType GetCountryType(Context context, double latitude, double longitude)
        {
            if (latitude >= 21.8 && latitude <= 25.4 && longitude >= 119.3 && longitude <= 122.1) return CountryType.Tw;
            if (latitude >= 33.0 && latitude <= 38.7 && longitude >= 124.5 && longitude <= 131.0) return CountryType.Kr;
            if (latitude >= 18.0 && latitude <= 53.6 && longitude >= 73.5 && longitude <= 135.1) return CountryType.Cn;
            return CountryType.Oth;
        }
    }

    // The phone's location switch (Android's, which the host sets); listeners hear each change.
    public class LocationSettings
    {
        public interface IOnStateChangeListener
        {
            void OnSettingsStateChange(bool enable);
        }

        readonly List<IOnStateChangeListener> listeners = new List<IOnStateChangeListener>();
        public LocationSettings() { Android.Locations.LocationManager.StateChanged += e => { foreach (var l in listeners.ToArray()) l.OnSettingsStateChange(e); }; }
        public bool IsEnabled => Android.Locations.LocationManager.Enabled;
        public void AddListener(IOnStateChangeListener l) => listeners.Add(l);
        public void RemoveListener(IOnStateChangeListener l) => listeners.Remove(l);
    }

    // GPS fixes for the watch. This machine has no GPS, so each request ends without a position.
    public class LocationAndHeightManager
    {
        readonly GattClientService service;
        readonly List<IRequestFinishListener> listeners = new List<IRequestFinishListener>();
        internal LocationAndHeightManager(GattClientService service) { this.service = service; }

        public interface IRequestFinishListener
        {
            void OnRequestGetLocationFinish(LocationResultInfo result);
        }

        public class LocationResultInfo
        {
            public IEnumerable<long> MRequestTimeList;
            public int MEvent;
            public Java.Util.Calendar MCalendar;
            public double MLatitude, MLongitude, MAltitude, MGeoidHeight;
            public float MAccuracy, MVerticalAccuracy;
            public string MProvider, MSequencePath, MErrorMessage;
            public int MWatchResult;
        }

        public void AddLocationResultListener(IRequestFinishListener l) => listeners.Add(l);

        public void RequestGetLocationFromGps(string identifier, int eventNo, IRequestFinishListener listener)
        {
            var now = Gts.TimeCorrectInfo.Instance.CurrentTimeMillis();
            var result = new LocationResultInfo
            {
                MRequestTimeList = new List<long> { now },
                MEvent = eventNo,
                MCalendar = Gts.TimeCorrectInfo.GetCommonCalendarUTC(now),
                MLatitude = double.NaN, MLongitude = double.NaN, MAltitude = double.NaN, MGeoidHeight = double.NaN,
                MAccuracy = float.NaN, MVerticalAccuracy = float.NaN,
                MProvider = "gps",
                MSequencePath = "no location provider",
                MErrorMessage = "no location provider",
            };
            GattClientService.Later(100, () =>
            {
                SyraZo.Instance.DBHelper.AddLocationResult(identifier, 0, result);
                listener?.OnRequestGetLocationFinish(result);
                foreach (var l in listeners.ToArray()) l.OnRequestGetLocationFinish(result);
            });
        }

        public void ExportHistory(string identifier)
        {
            var lines = SyraZo.Instance.DBHelper.GetLocationResultInfoList(identifier)
                .Select(r => string.Join(",", r.MEvent, r.MCalendar.TimeInMillis, r.MLatitude, r.MLongitude, r.MAltitude, r.MProvider, r.MErrorMessage));
            File.WriteAllLines(Path.Combine(service.FilesDir.AbsolutePath, "location_history_" + identifier.Replace(":", "") + ".csv"), lines);
        }
    }

    // Corrects the watch's altimeter to a given altitude (without one it needs a GPS fix, which this machine lacks).
    public class LocationAndHeightServer
    {
        readonly GattClientService service;
        internal LocationAndHeightServer(GattClientService service) { this.service = service; }

        public interface IOnCorrectAltimeterListener
        {
            void OnFinishCorrectAltimeter(bool success);
        }

        public void RequestCorrectAltimeter(IOnCorrectAltimeterListener listener) =>
            GattClientService.Later(100, () => listener.OnFinishCorrectAltimeter(false));

        public void RequestCorrectAltimeter(IOnCorrectAltimeterListener listener, int altitude)
        {
            var ok = service.IsConnected;
            if (ok) SimulatedWatch.Instance.Write("CorrectAltitude", BitConverter.GetBytes(altitude));
            GattClientService.Later(100, () => listener.OnFinishCorrectAltimeter(ok));
        }
    }
}

namespace Com.Dordario.Syrazo.Location.Util
{
    internal static class Placeholder { }
}

namespace Com.Dordario.Syrazo.Bluetooth
{
    internal static class Placeholder { }
}

namespace Com.Dordario.Syrazo.Command
{
    internal static class Placeholder { }
}

namespace Com.Dordario.Syrazo.Phonefinder
{
    public class SoundListInfo
    {
        public SoundListInfo(string name, string fileName) { Name = name; FileName = fileName; }
        public string Name { get; }
        public string FileName { get; }
    }

    // Plays the find-me sound: a preset bundled with the SDK or the user's music (a URI). There is no
    // speaker here, so playing is recorded in the host log.
    public class PhoneFinderSoundPlayer
    {
        static readonly string[] Presets = { "phone_finder_1.ogg", "phone_finder_2.ogg", "phone_finder_3.ogg" };
        string playing;

        public PhoneFinderSoundPlayer(Context context, Android.Content.Res.AssetManager assets) { }

        public static IEnumerable<string> GetSoundList() => Presets;

        // Only music (a URI) can go missing; a preset's file name stays valid.
        public static bool IsValidMusicUri(Context context, string uri) =>
            !Util.SyraZoUtil.IsUri(uri) || !uri.StartsWith("file://") || File.Exists(uri.Substring(7));

        // A preset's name is "Sound n"; music is named after its file. With check set, music that is
        // no longer valid has no name.
        public static string GetSoundName(Context context, string url, bool check)
        {
            var preset = Array.IndexOf(Presets, url);
            if (preset >= 0) return "Sound " + (preset + 1);
            if (!Util.SyraZoUtil.IsUri(url) || (check && !IsValidMusicUri(context, url))) return null;
            return Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(url.TrimEnd('/').Split('/').Last()));
        }

        public void PlaySound(Context context, string url, long duration)
        {
            playing = url;
            Android.App.HostLog.Add($"play sound: {url} (volume {Util.SyraZoPrefs.GetPhoneFinderVolume(context)})");
        }

        public void Reset(Context context)
        {
            if (playing != null) Android.App.HostLog.Add("stop sound: " + playing);
            playing = null;
        }

        public void Release() => playing = null;
    }
}

namespace Com.Dordario.Syrazo.Analytics
{
    // Test data for the watch status history: 30 days ending today.
    public static class WatchStatusTestDataLoader
    {
        public static bool Load(Context context, BluetoothDevice device) => TestData.Load(device, (s, i) => { s.SetTimeCount = i % 4 - 1; s.SetTimeOtherBLECount = i % 3; s.ChargePower = i * 7 % 11; });
    }

    public static class DigitalAttentionTestDataLoader
    {
        // Days that meet each warning's rule: low charge peaks, little charging, the hour hand reset daily.
        public static bool Load(Context context, BluetoothDevice device) =>
            TestData.Load(device, (s, i) => { s.AutoHandSetHands = i % 8 | 1; s.BatteryPeak = i % 5; s.ChargePowerDa = i % 3; s.SleepTime = i % 5 * 60; s.GpsTimePlaceGetCount = i % 3; });
    }

    static class TestData
    {
        internal static bool Load(BluetoothDevice device, Action<WatchInfo.StatusInfo, int> fill)
        {
            var today = Gts.TimeCorrectInfo.Instance.CurrentTimeMillis();
            SyraZo.Instance.DBHelper.ReplaceStatus(device, Enumerable.Range(0, 30).Select(i =>
            {
                var s = new WatchInfo.StatusInfo { Address = device.Address, Date = WatchInfo.StatusInfo.GetDateFromTime(today - i * 86400000L) };
                fill(s, i);
                return s;
            }).ToList());
            return true;
        }
    }
}

namespace Com.Dordario.Syrazo.Firebase
{
    // Remote configuration (nothing fetched, so every key has its default) and what was logged.
    public class Firebase
    {
        readonly Dictionary<string, object> config = new Dictionary<string, object>();
        internal readonly List<string> Logged = new List<string>();

        public bool GetBoolean(string key) => config.TryGetValue(key, out var v) && (bool)v;
        public long GetLong(string key) => config.TryGetValue(key, out var v) ? (long)v : 0;
        public void SetCurrentScreen(Android.App.Activity activity, string screenName, string screenClassOverride) => Logged.Add("screen " + screenName);
        public void SendLogEvent(string name, Android.OS.Bundle parameters) => Logged.Add("event " + name);
    }
}
