// Stand-in for the vendor watch SDK (Com.Dordario.Syrazo.Application): the library root, the records of
// paired watches, cities and DST settings on the watch, privacy settings, serial and data transfers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Android.Bluetooth;
using Android.Content;
using Com.Dordario.Syrazo.Airdata;
using Com.Dordario.Syrazo.Airdata.Dstinfo;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Gts;
using Com.Dordario.Syrazo.Util;

namespace Com.Dordario.Syrazo.Application
{
    public class SyraZo
    {
        public static SyraZo Instance { get; } = new SyraZo();

        internal Context Context { get; private set; }
        public SyraZoDBHelper DBHelper { get; private set; }
        public AirData AirData { get; private set; }
        public FindMeHandler FindMeHandler { get; } = new FindMeHandler();
        public AnalyticsSender Analytics { get; } = new AnalyticsSender();
        public Com.Dordario.Syrazo.Firebase.Firebase Firebase { get; } = new Com.Dordario.Syrazo.Firebase.Firebase();

        public void Init(Context context, SyraZoConfig config)
        {
            Context = context;
            DBHelper = new SyraZoDBHelper(context);
            AirData = new AirData();
        }
    }

    public class SyraZoConfig
    {
        public static SyraZoConfig Load(Context context) => new SyraZoConfig();
    }

    public abstract class SyraZoApplicationApi
    {
        internal static SyraZoApplicationApi Current;
        public static void SetApplicationApi(SyraZoApplicationApi api) => Current = api;
        public abstract Android.Locations.Location ConvertGPSLatLngToChinaLatLng(Android.Locations.Location location);
    }

    // The phone rings while the watch is connected to find it (kind 2): the sound and volume the app stored
    // (a missing or invalid sound: the first preset), until that connection ends.
    public class FindMeHandler : IOnConnectionStateChangeListener
    {
        Phonefinder.PhoneFinderSoundPlayer ringing;

        public string DefaultSoundFileName => Phonefinder.PhoneFinderSoundPlayer.GetSoundList().First();

        public void OnConnectionStateChange(OnConnectionStateChangeListenerConnectionStateChangeArgs args)
        {
            var context = SyraZo.Instance.Context;
            if (args.MConnectionState == GattClientService.ConnectionState.Connected && args.MWfsBlefKindsOfConnection == 2 && ringing == null)
            {
                var sound = SyraZoPrefs.GetPhoneFinderSoundName(context);
                if (!Phonefinder.PhoneFinderSoundPlayer.IsValidMusicUri(context, sound) || Phonefinder.PhoneFinderSoundPlayer.GetSoundName(context, sound, true) == null)
                    sound = DefaultSoundFileName;
                ringing = new Phonefinder.PhoneFinderSoundPlayer(context, context.Assets);
                ringing.PlaySound(context, sound, -1L);
            }
            else if (args.MConnectionState == GattClientService.ConnectionState.Disconnected && ringing != null)
            {
                ringing.Reset(context);
                ringing = null;
            }
        }

        public void OnBluetoothStateChange(int state) { }
        public void OnChangedAdvertiseState(WatchInfo watchInfo) { }
    }

    // Keeps what was tracked; sends nothing.
    public class AnalyticsSender
    {
        internal readonly List<string> Tracked = new List<string>();
        public void SendScreenTracker(string screenName) => Tracked.Add("screen " + screenName);
        public void SendEventTracker(string category, string action, string label, long value) => Tracked.Add($"event {category}/{action}/{label}/{value}");
    }

    // A watch known to this phone: paired, or found by a scan. Paired ones are kept in preferences.
    public class WatchInfo
    {
        public enum TimeDataType { SetTimeLatest, GetGoogleAnalyticsDataLatest }

        public WatchInfo() { }
        internal WatchInfo(BluetoothDevice device, string deviceName, string name) { Address = device.Address; DeviceName = deviceName; Name = name; }

        [JsonInclude] internal string Address { get; set; }
        [JsonIgnore] public BluetoothDevice Device => BluetoothAdapter.DefaultAdapter.GetRemoteDevice(Address);
        [JsonInclude] public string DeviceName { get; internal set; }
        [JsonInclude] public string Name { get; set; }
        [JsonInclude] public bool IsPaired { get; internal set; }
        [JsonIgnore] public bool IsAdvertising { get; internal set; }
        [JsonInclude] public string Serial { get; internal set; }
        [JsonInclude] public string ModelNameGlobal { get; internal set; }
        [JsonInclude] public string WarrantyStartDate { get; internal set; }
        [JsonInclude] public string WarrantyPeriod { get; internal set; }
        [JsonInclude] public bool EnableUpdateDigitalAttentionData { get; set; } = true;
        [JsonInclude] public int BatteryLogLatest { get; internal set; }
        [JsonInclude] internal byte[] BatteryLogHistory { get; set; } = new byte[0];
        [JsonInclude] internal List<long> AutoConnectTimes { get; set; } = new List<long>(); // newest first
        [JsonInclude] internal List<string> ConnectionHistory { get; set; } = new List<string>();
        [JsonInclude] public int AutoConnectTime { get; internal set; }
        [JsonInclude] public int ConnectedOrder { get; internal set; }
        [JsonInclude] internal Dictionary<string, long> Times { get; set; } = new Dictionary<string, long>();
        [JsonInclude] internal Dictionary<string, byte[]> Cities { get; set; } = new Dictionary<string, byte[]>();
        [JsonInclude] public RemoteValueCache RemoteValueCache { get; internal set; } = new RemoteValueCache();
        [JsonInclude] public RemoteValueCache RemoteValueCacheForDisplay { get; internal set; } = new RemoteValueCache();

        public byte[] GetBatteryLogHistory() => BatteryLogHistory;
        public IEnumerable<string> AutoConnectHistory => AutoConnectTimes.Select(t => DateTimeOffset.FromUnixTimeMilliseconds(t).UtcDateTime.ToString("yyyy/MM/dd HH:mm:ss"));
        public IEnumerable<object> GetConnectionHistory() => ConnectionHistory;
        public byte[] GetTransGoogleAnalyticsData() => RemoteValueCacheForDisplay.Get("Analytics");
        public long GetTime(TimeDataType type) => Times.TryGetValue(type.ToString(), out var t) ? t : 0;

        // What the phone learns from the watch at each connection.
        internal void Connected(SimulatedWatch watch, long now, int order, int kind)
        {
            Times[TimeDataType.SetTimeLatest.ToString()] = now;
            AutoConnectTimes.Insert(0, now);
            AutoConnectTime = (int)(DateTimeOffset.FromUnixTimeMilliseconds(now).UtcDateTime.TimeOfDay.TotalMinutes);
            ConnectedOrder = order;
            ConnectionHistory.Add($"{DateTimeOffset.FromUnixTimeMilliseconds(now).UtcDateTime:yyyy/MM/dd HH:mm:ss} kind={kind}");
            BatteryLogLatest = watch.Battery;
            BatteryLogHistory = BatteryLogHistory.Concat(new[] { (byte)BatteryLogLatest }).TakeLast(30).ToArray();
            foreach (var c in new[] { Ble.Common.BleConstants.GattUuid.DordarioVersionInformation, Ble.Common.BleConstants.GattUuid.DordarioModuleId })
                RemoteValueCacheForDisplay.Put(Ble.Common.BleConstants.GattUuid.DordarioWatchFeaturesService, c, watch.Read(c.ToString()));
            CopyCities(watch);
            ReadSerial();
        }

        // The serial the watch reports (its address digits), with the model and the day the warranty
        // started (the first reading).
        internal void ReadSerial()
        {
            Serial = Address.Replace(":", "");
            ModelNameGlobal = DeviceName;
            WarrantyStartDate ??= DateTimeOffset.FromUnixTimeMilliseconds(TimeCorrectInfo.Instance.CurrentTimeMillis()).UtcDateTime.ToString("yyyyMMdd");
            WarrantyPeriod ??= "1";
        }

        internal void CopyCities(SimulatedWatch watch)
        {
            foreach (var slot in new[] { "HT", "WT1", "WT2", "WT3", "WT4", "WT5" })
                if (watch.Values.TryGetValue(slot, out var v)) Cities[slot] = v; else Cities.Remove(slot);
        }

        static ISharedPreferences Prefs => SyraZo.Instance.Context.GetSharedPreferences("syrazo_watch_info", FileCreationMode.Private);

        internal static Dictionary<string, WatchInfo> LoadAll()
        {
            var all = new Dictionary<string, WatchInfo>();
            foreach (var address in (Prefs.GetString("addresses", "") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                all[address] = JsonSerializer.Deserialize<WatchInfo>(Prefs.GetString(address, "{}"));
            return all;
        }

        internal void Save()
        {
            var addresses = (Prefs.GetString("addresses", "") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Append(Address).Distinct();
            Prefs.Edit().PutString(Address, JsonSerializer.Serialize(this)).PutString("addresses", string.Join(",", addresses)).Commit();
        }

        internal void Delete()
        {
            var addresses = (Prefs.GetString("addresses", "") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Where(a => a != Address);
            Prefs.Edit().Remove(Address).PutString("addresses", string.Join(",", addresses)).Commit();
        }

        // One row of the daily status history (Date is yyyyMMdd in UTC).
        public class StatusInfo
        {
            public static int GetDateFromTime(long millis) => int.Parse(DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime.ToString("yyyyMMdd"));

            public string Address { get; set; }
            public int Date { get; set; }
            public int SetTimeCount { get; set; }
            public int SetTimeOtherBLECount { get; set; }
            public int ChargePower { get; set; }
            public int AutoHandSetHands { get; set; }
            public int BatteryPeak { get; set; }
            public int ChargePowerDa { get; set; }
            public int SleepTime { get; set; }
            public int GpsTimePlaceGetCount { get; set; }

            public override string ToString() => $"{Date} setTime={SetTimeCount}/{SetTimeOtherBLECount} charge={ChargePower}/{ChargePowerDa} battery={BatteryPeak} hands={AutoHandSetHands} sleep={SleepTime} gps={GpsTimePlaceGetCount}";
        }
    }

    public class WatchDataManager
    {
        public sealed class WatchDataType
        {
            readonly string name;
            WatchDataType(string name) { this.name = name; }
            public override string ToString() => name;

            public static readonly WatchDataType Split = new WatchDataType("Split");
            public static readonly WatchDataType SplitSingle = new WatchDataType("SplitSingle");
            public static readonly WatchDataType LapSingle = new WatchDataType("LapSingle");
            public static readonly WatchDataType Exercise = new WatchDataType("Exercise");
            public static readonly WatchDataType LogAndPointMemory = new WatchDataType("LogAndPointMemory");
            public static readonly WatchDataType Cep = new WatchDataType("Cep");
            public static readonly WatchDataType Course = new WatchDataType("Course");
            public static readonly WatchDataType ExerciseQw5594 = new WatchDataType("ExerciseQw5594");
            public static readonly WatchDataType Altitude = new WatchDataType("Altitude");
        }
    }

    // A city as set on a watch, with its DST setting.
    public class DSTCityInfo
    {
        public sealed class DSTSetting
        {
            internal readonly int Index;
            DSTSetting(int index) { Index = index; }
            public static readonly DSTSetting DstOff = new DSTSetting(0);
            public static readonly DSTSetting DstOn = new DSTSetting(1);
            public static readonly DSTSetting Auto = new DSTSetting(2);
            internal static DSTSetting FromIndex(int i) => i == 0 ? DstOff : i == 1 ? DstOn : Auto;
            public override string ToString() => Index == 0 ? "DstOff" : Index == 1 ? "DstOn" : "Auto";
        }

        readonly DSTSetting dstSetting;
        internal DSTCityInfo(CityInfo city, DSTSetting dst) { CityInfo = city; dstSetting = dst; }
        public CityInfo CityInfo { get; }
        public DSTSetting GetDSTSetting() => dstSetting;

        internal static DSTCityInfo From(byte[] slot)
        {
            if (slot == null) return null;
            var city = SyraZo.Instance.AirData.DstInfo.Find(BitConverter.ToInt32(slot, 0));
            return city == null ? null : new DSTCityInfo(city, DSTSetting.FromIndex(slot[4]));
        }
    }

    // Home-time (HT) and world-time (WT, slots 1..5) cities on the watch.
    public static class CityReaderWriter
    {
        public interface IWriteCallback
        {
            void OnWrite(bool success);
        }

        public class WT5CityInfo
        {
            public CityInfo MCityInfo1, MCityInfo2, MCityInfo3, MCityInfo4, MCityInfo5;
            public DSTCityInfo.DSTSetting MDSTSetting1, MDSTSetting2, MDSTSetting3, MDSTSetting4, MDSTSetting5;
        }

        static GattClientService Service(Context context) => GattClientService.Current;

        // Read from the connected watch; null when no watch is connected.
        public static DSTCityInfo GetHTCity(Context context, SyraZoUtil.DeviceType deviceType) => Read(context, "HT");
        public static DSTCityInfo GetWTCity(Context context, SyraZoUtil.DeviceType deviceType) => Read(context, "WT1");
        public static DSTCityInfo GetWTCity(Context context, SyraZoUtil.DeviceType deviceType, int slot) => Read(context, "WT" + slot);

        // What the phone last learned from that watch.
        public static DSTCityInfo GetHTCity(WatchInfo info) => DSTCityInfo.From(info.Cities.TryGetValue("HT", out var v) ? v : null);
        public static DSTCityInfo GetWTCity(WatchInfo info) => GetWTCity(info, 1);
        public static DSTCityInfo GetWTCity(WatchInfo info, int slot) => DSTCityInfo.From(info.Cities.TryGetValue("WT" + slot, out var v) ? v : null);

        static DSTCityInfo Read(Context context, string slot) =>
            Service(context)?.IsConnected == true && SimulatedWatch.Instance.Values.TryGetValue(slot, out var v) ? DSTCityInfo.From(v) : null;

        public static void WriteHTDst(Context context, IWriteCallback callback, SyraZoUtil.DeviceType deviceType, DSTCityInfo.DSTSetting dst) =>
            Write(context, callback, w =>
            {
                var ht = w.GetCity("HT");
                if (ht == null) return false;
                w.SetCity("HT", ht.Value.CityNo, dst);
                return true;
            });

        public static void WriteWTCity(Context context, IWriteCallback callback, SyraZoUtil.DeviceType deviceType, CityInfo city, DSTCityInfo.DSTSetting dst) =>
            Write(context, callback, w => { w.SetCity("WT1", city.CityNo, dst); return true; });

        public static void WriteWTCity(Context context, IWriteCallback callback, SyraZoUtil.DeviceType deviceType, WT5CityInfo cities) =>
            Write(context, callback, w =>
            {
                w.SetCity("WT1", cities.MCityInfo1.CityNo, cities.MDSTSetting1);
                w.SetCity("WT2", cities.MCityInfo2.CityNo, cities.MDSTSetting2);
                w.SetCity("WT3", cities.MCityInfo3.CityNo, cities.MDSTSetting3);
                w.SetCity("WT4", cities.MCityInfo4.CityNo, cities.MDSTSetting4);
                w.SetCity("WT5", cities.MCityInfo5.CityNo, cities.MDSTSetting5);
                return true;
            });

        public static void WriteReplaceHTWT(Context context, IWriteCallback callback, SyraZoUtil.DeviceType deviceType) =>
            WriteReplaceHTWT(context, callback, deviceType, 1);

        public static void WriteReplaceHTWT(Context context, IWriteCallback callback, SyraZoUtil.DeviceType deviceType, int wtCityNo) =>
            Write(context, callback, w =>
            {
                var ht = w.GetCity("HT");
                var wt = w.GetCity("WT" + wtCityNo);
                if (ht == null || wt == null) return false;
                w.SetCity("HT", wt.Value.CityNo, wt.Value.Dst);
                w.SetCity("WT" + wtCityNo, ht.Value.CityNo, ht.Value.Dst);
                return true;
            });

        static void Write(Context context, IWriteCallback callback, Func<SimulatedWatch, bool> change)
        {
            var service = Service(context);
            var ok = service != null && service.IsConnected && change(SimulatedWatch.Instance);
            if (ok)
            {
                var info = service.WatchInfoOf(service.ConnectionDevice);
                info.CopyCities(SimulatedWatch.Instance);
                service.SaveWatchInfo(info);
            }
            GattClientService.Later(50, () => callback.OnWrite(ok));
        }
    }

    public static class DstWatchStateValuesCreator
    {
        // The phone's home city: the table city nearest to the test location when that is on, else
        // the one whose zone matches the machine's, else the one whose offset matches now.
        public static CityInfo GetHTCityInfo(Context context)
        {
            var info = SyraZo.Instance.AirData.DstInfo;
            if (SyraZoPrefs.IsUseTestLocationForHTCity(context))
                return info.Nearest(SyraZoPrefs.GetTestLatitudeForHTCity(context), SyraZoPrefs.GetTestLongitudeForHTCity(context));
            var now = DateTimeOffset.UtcNow;
            var offset = (int)TimeZoneInfo.Local.GetUtcOffset(now).TotalMinutes;
            return info.HomeCities.FirstOrDefault(c => c.TimeZoneId == TimeZoneInfo.Local.Id)
                ?? info.HomeCities.FirstOrDefault(c => c.OffsetAt(now.ToUnixTimeMilliseconds()) == offset)
                ?? info.UtcCityInfo;
        }

        public static bool IsEnableDstRule(int cityNo) => SyraZo.Instance.AirData.DstInfo.Find(cityNo)?.GetDstRule(null) > 0;
    }

    public static class PrivacySettings
    {
        public class Settings
        {
            public bool MIsAnswered, MMandatory, MOptionGoogleAnalytics, MOptionAdobeAnalytics;
        }

        static ISharedPreferences Prefs(Context context) => context.GetSharedPreferences("syrazo_privacy", FileCreationMode.Private);

        public static Settings GetSettings(Context context)
        {
            var p = Prefs(context);
            return new Settings
            {
                MIsAnswered = p.GetBoolean("answered", false),
                MMandatory = p.GetBoolean("mandatory", false),
                MOptionGoogleAnalytics = p.GetBoolean("google_analytics", false),
                MOptionAdobeAnalytics = p.GetBoolean("adobe_analytics", false),
            };
        }

        public static void SetSettings(Context context, Settings settings, IOnResultCallback callback)
        {
            var ok = Prefs(context).Edit()
                .PutBoolean("answered", settings.MIsAnswered)
                .PutBoolean("mandatory", settings.MMandatory)
                .PutBoolean("google_analytics", settings.MOptionGoogleAnalytics)
                .PutBoolean("adobe_analytics", settings.MOptionAdobeAnalytics)
                .Commit();
            GattClientService.Later(0, () => callback.OnResult(ok));
        }
    }

    public interface IOnResultCallback
    {
        void OnResult(bool success);
    }

    // Reads the serial of the connected watch again (each connection reads it too) and answers with
    // what is recorded.
    public class WatchSerialGetter
    {
        readonly GattClientService service;
        internal WatchSerialGetter(GattClientService service) { this.service = service; }

        public interface IOnGetSerialCallback
        {
            void OnFinish(GetSerialResponse response);
        }

        public class GetSerialResponse
        {
            public string MGetSerial, MSavedSerial, MModelNameGlobal, MWarrantyStartDate, MWarrantyPeriod;
        }

        public void Request(BluetoothDevice device, IOnGetSerialCallback callback)
        {
            var info = service.GetWatchInfo(device);
            var response = new GetSerialResponse { MGetSerial = "NG", MSavedSerial = info?.Serial };
            if (info != null && service.IsConnectedTo(device))
            {
                info.ReadSerial();
                service.SaveWatchInfo(info);
                response = new GetSerialResponse
                {
                    MGetSerial = info.Serial, MSavedSerial = info.Serial, MModelNameGlobal = info.ModelNameGlobal,
                    MWarrantyStartDate = info.WarrantyStartDate, MWarrantyPeriod = info.WarrantyPeriod,
                };
            }
            GattClientService.Later(100, () => callback.OnFinish(response));
        }
    }

    // Stopwatch split data from the watch; the simulated watch has recorded none.
    public class ConvoyDataReceiveServer
    {
        readonly GattClientService service;
        internal ConvoyDataReceiveServer(GattClientService service) { this.service = service; }

        public sealed class DataType
        {
            internal readonly WatchDataManager.WatchDataType WatchDataType;
            DataType(WatchDataManager.WatchDataType type) { WatchDataType = type; }
            public static readonly DataType Split = new DataType(WatchDataManager.WatchDataType.Split);
            public static readonly DataType SplitSingle = new DataType(WatchDataManager.WatchDataType.SplitSingle);
            public static readonly DataType LapSingle = new DataType(WatchDataManager.WatchDataType.LapSingle);
        }

        public enum TimeOutType { Abort }

        public void StartDataTransfer(DataType type, TimeOutType timeOut)
        {
            var device = service.ConnectionDevice;
            GattClientService.Later(100, () => service.ForWatchDataUis(ui =>
            {
                if (service.IsConnectedTo(device)) ui.OnWatchDataTransmitNoData(device, type.WatchDataType);
                else ui.OnWatchDataTransmitCompleted(device, type.WatchDataType, false, false, -2, null);
            }));
        }
    }

    // Log and point-memory data from the watch; the simulated watch has recorded none.
    public class WatchDataForLogReceiver
    {
        readonly BluetoothDevice device;
        readonly IOnFinishListener listener;
        public WatchDataForLogReceiver(Context context, BluetoothDevice device, IOnFinishListener listener) { this.device = device; this.listener = listener; }

        public interface IOnFinishListener
        {
            void OnFinish(bool success);
        }

        public void LoadLogAndPointMemory()
        {
            var service = GattClientService.Current;
            GattClientService.Later(100, () =>
            {
                var ok = service.IsConnectedTo(device);
                if (ok) service.ForWatchDataUis(ui => ui.OnLogHeaderDataReceived(device, new List<GattClientService.WatchDataUserInterfaceBase.LogHeaderDataInfo>()));
                listener.OnFinish(ok);
            });
        }
    }

    // Writes course and CEP files to the watch, which keeps them.
    public class WatchDataWriter
    {
        readonly BluetoothDevice device;
        readonly IWriteCallback callback;
        public WatchDataWriter(Context context, BluetoothDevice device, IWriteCallback callback) { this.device = device; this.callback = callback; }

        public interface IWriteCallback
        {
            void OnFinish();
        }

        public void WriteWatchData(WatchDataManager.WatchDataType type) => WriteWatchData(type, null);

        public void WriteWatchData(WatchDataManager.WatchDataType type, string group)
        {
            var files = type == WatchDataManager.WatchDataType.Course
                ? Airdata.Course.CourseData.GetCourseAndPOIFiles(group).Select(f => f.AbsolutePath)
                : Airdata.Cep.CEPData.Files(SyraZo.Instance.Context);
            var data = files.SelectMany(System.IO.File.ReadAllBytes).ToArray();
            Transfer(type, data.Length == 0 ? null : data);
        }

        public void WriteCourseData(byte[] header, byte[] data) => Transfer(WatchDataManager.WatchDataType.Course, header.Concat(data).ToArray());

        public void DeleteCourseData()
        {
            var service = GattClientService.Current;
            GattClientService.Later(100, () =>
            {
                var ok = service.IsConnectedTo(device);
                if (ok) SimulatedWatch.Instance.Write("WatchData/Course", new byte[0]);
                service.ForWatchDataUis(ui => ui.OnWatchDataDeleteCompleted(device, WatchDataManager.WatchDataType.Course, ok, ok ? 0 : -2));
                callback.OnFinish();
            });
        }

        void Transfer(WatchDataManager.WatchDataType type, byte[] data)
        {
            var service = GattClientService.Current;
            GattClientService.Later(100, () =>
            {
                if (data == null) service.ForWatchDataUis(ui => ui.OnWatchDataTransmitNoData(device, type));
                else
                {
                    var ok = service.IsConnectedTo(device);
                    if (ok)
                    {
                        SimulatedWatch.Instance.Write("WatchData/" + type, data);
                        service.ForWatchDataUis(ui => ui.OnWatchDataTransmitProgressUpdated(device, type, 100, false));
                    }
                    service.ForWatchDataUis(ui => ui.OnWatchDataTransmitCompleted(device, type, ok, true, ok ? 0 : -2, data));
                }
                callback.OnFinish();
            });
        }
    }
}
