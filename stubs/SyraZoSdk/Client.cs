// Stand-in for the vendor watch SDK (Com.Dordario.Syrazo.Ble.Client): the BLE client service and its
// sub-services, which talk to the one simulated watch (SimulatedWatch) instead of a radio.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Com.Dordario.Syrazo.Airdata;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Common;
using Com.Dordario.Syrazo.Location;
using Com.Dordario.Syrazo.Util;
using Xamarin.Forms.Platform.Android;

namespace Com.Dordario.Syrazo.Ble.Client
{
    public interface IOnConnectionStateChangeListener
    {
        void OnBluetoothStateChange(int state);
        void OnConnectionStateChange(OnConnectionStateChangeListenerConnectionStateChangeArgs args);
        void OnChangedAdvertiseState(WatchInfo watchInfo);
    }

    public class OnConnectionStateChangeListenerConnectionStateChangeArgs
    {
        public GattClientService.ConnectionState MConnectionState;
        public BluetoothDevice MDevice;
        public bool MWaitForConnection;
        public int MWfsBlefKindsOfConnection;
        public bool MIsNewConnect;
        public string MConnectedMessage;
        public bool MIsDisconnectedForUpdateWatchSoft;
    }

    public interface IOnRemoteRssiChangedListener
    {
        void OnChangedRemoteRssi(int[] rssiArray);
    }

    // The service the app binds to. Work that a radio would do later is posted to the main loop.
    public class GattClientService : Service
    {
        public enum ConnectionState { Disconnected, Connecting, Connected }

        public interface IServiceLifecycleCallbacks
        {
            void OnServiceDestroy(Service service);
        }

        public class LocalBinder : Binder
        {
            internal LocalBinder(GattClientService service) { Service = service; }
            public GattClientService Service { get; }
        }

        internal static GattClientService Current;
        internal static void Later(int ms, Action work) => MainLoop.Post(TimeSpan.FromMilliseconds(ms), work);

        readonly List<IOnConnectionStateChangeListener> connectionListeners = new List<IOnConnectionStateChangeListener>();
        readonly List<AirDataUserInterfaceBase> airDataUis = new List<AirDataUserInterfaceBase>();
        readonly List<WatchDataUserInterfaceBase> watchDataUis = new List<WatchDataUserInterfaceBase>();
        readonly List<IOnExtraBleEventListener> extraListeners = new List<IOnExtraBleEventListener>();
        readonly List<IServiceLifecycleCallbacks> lifecycleCallbacks = new List<IServiceLifecycleCallbacks>();
        readonly List<IOnRemoteRssiChangedListener> rssiListeners = new List<IOnRemoteRssiChangedListener>();
        readonly Dictionary<string, Java.Lang.Object> externalObjects = new Dictionary<string, Java.Lang.Object>();
        readonly Dictionary<string, WatchInfo> watchInfos = WatchInfo.LoadAll();
        ConnectionState state = ConnectionState.Disconnected;
        BluetoothDevice device;
        int kindOfConnection;
        bool scanning, forceStopped, autoConnect, airDataAsked;

        public static void BindService(Context context, IServiceConnection connection)
        {
            // Unlike Android, where the system creates a bound service and calls OnCreate on it,
            // this stub builds the one instance itself, calls OnCreate by hand on the first bind
            // only, and hands that same instance to every later bind.
            if (Current == null)
            {
                Current = new GattClientService();
                Current.OnCreate();
            }
            var service = Current;
            Later(0, () => connection.OnServiceConnected(new ComponentName(context.PackageName, typeof(GattClientService).FullName), new LocalBinder(service)));
        }

        public static bool IsBluetoothEnabled(Context context) => BluetoothAdapter.DefaultAdapter.IsEnabled;

        public override void OnCreate()
        {
            AddOnConnectionStateChangeListener(SyraZo.Instance.FindMeHandler);
            Java.Util.TimeZone.DefaultChanged += OnTimeZoneChanged;
            DordarioWatchFeaturesService = new RemoteDordarioWatchFeaturesService(this);
            ImmediateAlertService = new RemoteImmediateAlertService(this);
            ExtendConnectingServer = new ExtendConnectingServer();
            ConvoyDataReceiveServer = new ConvoyDataReceiveServer(this);
            CountryJudgmentServer = new CountryJudgmentServer();
            LocationAndHeightManager = new LocationAndHeightManager(this);
            LocationAndHeightServer = new LocationAndHeightServer(this);
            LocationSettings = new LocationSettings();
            WatchSerialGetter = new WatchSerialGetter(this);
            ReloadScanConnector();
            BluetoothAdapter.StateChanged += OnAdapterStateChanged;
        }

        public override void OnDestroy()
        {
            BluetoothAdapter.StateChanged -= OnAdapterStateChanged;
            foreach (var c in lifecycleCallbacks.ToArray()) c.OnServiceDestroy(this);
        }

        void OnAdapterStateChanged(bool enabled)
        {
            // The links drop as Bluetooth turns off, then Android's BluetoothAdapter.STATE_ON / STATE_OFF.
            if (!enabled) SetDisconnected();
            foreach (var l in connectionListeners.ToArray()) l.OnBluetoothStateChange(enabled ? 12 : 10);
        }

        // Sub-services.
        public RemoteDordarioWatchFeaturesService DordarioWatchFeaturesService { get; private set; }
        public RemoteImmediateAlertService ImmediateAlertService { get; private set; }
        public RemoteValueCache RemoteValueCache => WatchInfoOf(SimulatedWatch.Device).RemoteValueCache;
        public ExtendConnectingServer ExtendConnectingServer { get; private set; }
        public ConvoyDataReceiveServer ConvoyDataReceiveServer { get; private set; }
        public CountryJudgmentServer CountryJudgmentServer { get; private set; }
        public LocationAndHeightManager LocationAndHeightManager { get; private set; }
        public LocationAndHeightServer LocationAndHeightServer { get; private set; }
        public LocationSettings LocationSettings { get; private set; }
        public WatchSerialGetter WatchSerialGetter { get; private set; }

        // Listener hubs.
        public void AddOnConnectionStateChangeListener(IOnConnectionStateChangeListener l) => connectionListeners.Add(l);
        public void RemoveOnConnectionStateChangeListener(IOnConnectionStateChangeListener l) => connectionListeners.Remove(l);
        public void AddAirDataUserInterface(AirDataUserInterfaceBase ui) => airDataUis.Add(ui);
        public void RemoveAirDataUserInterface(AirDataUserInterfaceBase ui) => airDataUis.Remove(ui);
        public void AddWatchDataUserInterface(WatchDataUserInterfaceBase ui) => watchDataUis.Add(ui);
        public void RemoveWatchDataUserInterface(WatchDataUserInterfaceBase ui) => watchDataUis.Remove(ui);
        public void AddOnExtraBleEventListener(IOnExtraBleEventListener l) => extraListeners.Add(l);
        public void RemoveOnExtraBleEventListener(IOnExtraBleEventListener l) => extraListeners.Remove(l);
        public void AddServiceLifecycleCallbacks(IServiceLifecycleCallbacks c) => lifecycleCallbacks.Add(c);
        public void RemoveServiceLifecycleCallbacks(IServiceLifecycleCallbacks c) => lifecycleCallbacks.Remove(c);
        public void AddOnRemoteRssiChangedListener(IOnRemoteRssiChangedListener l) => rssiListeners.Add(l);
        public void RemoveOnRemoteRssiChangedListener(IOnRemoteRssiChangedListener l) => rssiListeners.Remove(l);

        internal void ForWatchDataUis(Action<WatchDataUserInterfaceBase> call) { foreach (var ui in watchDataUis.ToArray()) call(ui); }
        internal void ForExtraListeners(Action<IOnExtraBleEventListener> call) { foreach (var l in extraListeners.ToArray()) call(l); }

        // Objects the app parks in the service.
        public IEnumerable<string> ExternalObjectNames => externalObjects.Keys.ToList();
        public Java.Lang.Object GetExternalObject(string name) => externalObjects.TryGetValue(name, out var o) ? o : null;
        public void AddExternalObject(string name, Java.Lang.Object instance) => externalObjects[name] = instance;

        // Watch records: every watch paired with this phone, and the watch a scan found.
        public IEnumerable<WatchInfo> AndUpdateWatchInfoList => watchInfos.Values.ToList();
        public WatchInfo GetWatchInfo(BluetoothDevice device) => device != null && watchInfos.TryGetValue(device.Address, out var i) ? i : null;
        public void SaveWatchInfo(WatchInfo info) { watchInfos[info.Device.Address] = info; info.Save(); }
        public void DeleteWatchInfo(BluetoothDevice device)
        {
            if (watchInfos.TryGetValue(device.Address, out var info)) { watchInfos.Remove(device.Address); info.Delete(); }
        }

        internal WatchInfo WatchInfoOf(BluetoothDevice device)
        {
            var info = GetWatchInfo(device);
            if (info == null) watchInfos[device.Address] = info = new WatchInfo(device, SimulatedWatch.Model, SimulatedWatch.Name);
            return info;
        }

        internal bool IsConnectedTo(BluetoothDevice d) => state == ConnectionState.Connected && d != null && d.Address == device.Address;
        bool IsLinkedTo(BluetoothDevice d) => state != ConnectionState.Disconnected && d != null && d.Address == device.Address;
        internal bool IsConnected => state == ConnectionState.Connected;

        // Scanning and connecting.
        public ConnectionState GetConnectionState() => state;
        public BluetoothDevice ConnectionDevice => state == ConnectionState.Disconnected ? null : device;
        public bool EnabledWaitForConnection { get; set; }

        public void ReloadScanConnector()
        {
            autoConnect = SyraZoPrefs.IsUseAutoConnect(this);
        }

        // The user holds the watch's connect button as the app's guidance says: a watch paired with
        // this phone reconnects, a new one advertises for the scan.
        public void StartScan()
        {
            scanning = true;
            Later(200, () => { if (scanning) WatchConnects(0); });
        }

        public void StopScan()
        {
            scanning = false;
            var info = GetWatchInfo(SimulatedWatch.Device);
            if (info != null) info.IsAdvertising = false;
        }

        public void ForceStopScanAndReconnect() { forceStopped = true; StopScan(); }
        public void CancelForceStopScanAndReconnect() => forceStopped = false;

        // The watch is in range and advertises while it is not connected; a scan hears it (from Android 6
        // only while location is on).
        void Advertise()
        {
            if (!scanning || state != ConnectionState.Disconnected || !BluetoothAdapter.DefaultAdapter.IsEnabled) return;
            if (SyraZoUtil.IsNeedLocationSettingsForScan && !LocationSettings.IsEnabled) return;
            var info = WatchInfoOf(SimulatedWatch.Device);
            info.IsAdvertising = true;
            foreach (var l in connectionListeners.ToArray()) l.OnChangedAdvertiseState(info);
        }

        public void Connect(BluetoothDevice target)
        {
            if (target?.Address != SimulatedWatch.Address || state != ConnectionState.Disconnected || !BluetoothAdapter.DefaultAdapter.IsEnabled) return;
            StartConnecting(target, 0, false);
        }

        // The watch's connect button: a watch paired with this phone connects to it (when the phone
        // reconnects automatically); an unpaired one advertises for a scan to find.
        internal void WatchConnects(int kind)
        {
            if (state != ConnectionState.Disconnected || !BluetoothAdapter.DefaultAdapter.IsEnabled) return;
            var info = GetWatchInfo(SimulatedWatch.Device);
            if (info == null || !info.IsPaired || !SimulatedWatch.Instance.Paired || forceStopped || !autoConnect)
            {
                Advertise();
                return;
            }
            StartConnecting(info.Device, kind, EnabledWaitForConnection);
        }

        void StartConnecting(BluetoothDevice target, int kind, bool waitForAnswer)
        {
            device = target;
            kindOfConnection = kind;
            state = ConnectionState.Connecting;
            airDataAsked = false;
            WatchInfoOf(target).IsAdvertising = false;
            RaiseConnectionState(waitForAnswer, false);
            if (!waitForAnswer) Later(300, CompleteConnection);
        }

        public void SetWaitForConnectionResult(BluetoothDevice target, bool connect)
        {
            if (state != ConnectionState.Connecting || target?.Address != device.Address) return;
            if (connect) Later(300, CompleteConnection);
            else SetDisconnected();
        }

        // Pairing and the connection's own work: the phone sets the watch's clock, and a new watch gets
        // the phone's home city and UTC as world time.
        void CompleteConnection()
        {
            if (state != ConnectionState.Connecting) return;
            var watch = SimulatedWatch.Instance;
            // A watch holding older DST data than the phone's (a new one holds the preset's) is asked
            // once while it connects; the connection goes on after the answer and the transfer.
            var held = watch.Values.TryGetValue("AirData/" + AirData.Type.DstInfo, out var v)
                ? System.Text.Encoding.UTF8.GetString(v) : Airdata.Dstinfo.DstInfo.Preset.DisplayVersion;
            if (!airDataAsked && AirData.IsNewer(AirData.VersionOf(AirData.Type.DstInfo), held))
            {
                airDataAsked = true;
                foreach (var ui in airDataUis.ToArray()) ui.OnAirDataUpdateAsked(device, AirData.Type.DstInfo);
                return;
            }
            var info = WatchInfoOf(device);
            var isNew = !info.IsPaired || !watch.Paired;
            info.IsPaired = true;
            watch.Paired = true;
            var now = Gts.TimeCorrectInfo.Instance.CurrentTimeMillis();
            watch.SetTime(now);
            if (watch.GetCity("HT") == null) watch.SetCity("HT", DstWatchStateValuesCreator.GetHTCityInfo(this).CityNo, DSTCityInfo.DSTSetting.Auto);
            if (watch.GetCity("WT1") == null) watch.SetCity("WT1", SyraZo.Instance.AirData.DstInfo.UtcCityInfo.CityNo, DSTCityInfo.DSTSetting.Auto);
            info.Connected(watch, now, watchInfos.Values.Max(i => i.ConnectedOrder) + 1, kindOfConnection);
            SaveWatchInfo(info);
            SyraZo.Instance.DBHelper.CountSetTime(device, now);
            state = ConnectionState.Connected;
            RaiseConnectionState(false, isNew);
            var history = info.AutoConnectTimes.Select(Gts.TimeCorrectInfo.GetCommonCalendarUTC).ToList();
            var connectedDevice = device;
            var kind = kindOfConnection;
            ForExtraListeners(l => l.OnFixedKindsOfConnection(connectedDevice, Gts.TimeCorrectInfo.GetCommonCalendarUTC(now), kind, isNew));
            ForExtraListeners(l => l.OnUpdateTimeConnectionLogHistory(connectedDevice, history, kind, isNew));
        }

        public void DisconnectCompatible() => SetDisconnected();

        void SetDisconnected()
        {
            if (state == ConnectionState.Disconnected) return;
            state = ConnectionState.Disconnected;
            RaiseConnectionState(false, false);
        }

        void RaiseConnectionState(bool waitForConnection, bool isNewConnect)
        {
            var args = new OnConnectionStateChangeListenerConnectionStateChangeArgs
            {
                MConnectionState = state,
                MDevice = device,
                MWaitForConnection = waitForConnection,
                MWfsBlefKindsOfConnection = kindOfConnection,
                MIsNewConnect = isNewConnect,
                MConnectedMessage = state == ConnectionState.Connected ? SimulatedWatch.Name : null,
            };
            foreach (var l in connectionListeners.ToArray()) l.OnConnectionStateChange(args);
        }

        // Signal strength of the watch in range (dBm), read while connected.
        public void ReadyReadTxPower() => ReadRssi(500);
        public void ReadyReadTxPowerForLongInterval() => ReadRssi(5000);

        void ReadRssi(int delayMs)
        {
            Later(delayMs, () =>
            {
                if (!IsConnected) return;
                foreach (var l in rssiListeners.ToArray()) l.OnChangedRemoteRssi(new[] { SimulatedWatch.Rssi });
            });
        }

        // Air data: the watch is offered the app's data kind and takes it when the user agrees; then its
        // connection goes on.
        public void NotifyAirDataUpdateAskResult(BluetoothDevice target, AirData.Type type, bool update)
        {
            if (!update) { Later(300, CompleteConnection); return; }
            if (!IsLinkedTo(target))
            {
                foreach (var ui in airDataUis.ToArray()) ui.OnAirDataCannotUpdated(target, type, -2);
                return;
            }
            for (var p = 0; p <= 100; p += 25)
            {
                var progress = p;
                Later(100 + p * 4, () => { foreach (var ui in airDataUis.ToArray()) ui.OnAirDataProgressUpdated(target, type, progress, false); });
            }
            Later(600, () =>
            {
                var ok = IsLinkedTo(target);
                if (ok) SimulatedWatch.Instance.Write("AirData/" + type, System.Text.Encoding.UTF8.GetBytes(AirData.VersionOf(type) ?? ""));
                foreach (var ui in airDataUis.ToArray()) ui.OnAirDataUpdateCompleted(target, type, ok);
                Later(300, CompleteConnection);
            });
        }

        public void NotifyAirDataUpdateCancelRequest(BluetoothDevice target, AirData.Type type)
        {
            foreach (var ui in airDataUis.ToArray()) ui.OnAirDataProgressUpdated(target, type, 0, true);
        }

        // Watch data: the simulated watch records no logs, so every transfer finds nothing to send.
        public bool EnabledDataTransmitOnConnection { get; set; }

        public void NotifyWatchDataTransmitAskResult(BluetoothDevice target, WatchDataManager.WatchDataType type, bool transmit)
        {
            if (transmit) Later(100, () => ForWatchDataUis(ui => ui.OnWatchDataTransmitNoData(target, type)));
        }

        public void NotifyWatchDataTransmitCancelRequest(BluetoothDevice target, WatchDataManager.WatchDataType type)
        {
            ForWatchDataUis(ui => ui.OnWatchDataTransmitProgressUpdated(target, type, 0, true));
        }

        public void NotifySelectLogHeaderAndTransmit(BluetoothDevice target, IList<Java.Util.Calendar> headers)
        {
            Later(100, () => ForWatchDataUis(ui => ui.OnLogAndPointMemoryDataReceived(target,
                new List<WatchDataUserInterfaceBase.LogDataInfo>(), new List<WatchDataUserInterfaceBase.PointMemoryDataInfo>())));
        }

        // Global time sync: the corrected clock is the machine's clock.
        public void SetGlobalTimeSyncEnabled(bool enabled) { if (enabled) RequestUpdateTimeCorrectInfoForDemoMode(); }
        public void SetGlobalTimeSyncTestEnabled(bool enabled) { }

        public void RequestUpdateTimeCorrectInfoForDemoMode()
        {
            Later(100, () =>
            {
                var updated = Gts.TimeCorrectInfo.Instance.Update();
                SyraZo.Instance.DBHelper.AddAccurateTimeLog(Gts.TimeCorrectInfo.Instance.CurrentTimeMillis());
                ForExtraListeners(l => l.OnGtsUpdated(updated));
            });
        }

        // The phone's time zone changed: a change of city when a home city of the table has that zone,
        // else an unknown change (with the home city found by offset).
        void OnTimeZoneChanged()
        {
            var city = DstWatchStateValuesCreator.GetHTCityInfo(this);
            var type = city.TimeZoneId == TimeZoneInfo.Local.Id ? OnExtraBleEventListenerChangeTimeZoneType.ChangeCity : OnExtraBleEventListenerChangeTimeZoneType.ChangeUnknown;
            ForExtraListeners(l => l.OnAppTimeZoneChanged(type, city));
        }

        public abstract class AirDataUserInterfaceBase : Java.Lang.Object
        {
            public virtual void OnAirDataUpdateAsked(BluetoothDevice device, AirData.Type dataType) { }
            public virtual void OnAirDataCannotUpdated(BluetoothDevice device, AirData.Type dataType, int reasonOnConvoy) { }
            public virtual void OnAirDataProgressUpdated(BluetoothDevice device, AirData.Type dataType, int progress, bool canceled) { }
            public virtual void OnAirDataUpdateCompleted(BluetoothDevice device, AirData.Type dataType, bool success) { }
        }

        public abstract class WatchDataUserInterfaceBase : Java.Lang.Object
        {
            public virtual void OnWatchDataTransmitAsked(BluetoothDevice device, WatchDataManager.WatchDataType type) { }
            public virtual void OnWatchDataTransmitProgressUpdated(BluetoothDevice device, WatchDataManager.WatchDataType type, int progress, bool canceled) { }
            public virtual void OnWatchDataTransmitCompleted(BluetoothDevice device, WatchDataManager.WatchDataType type, bool success, bool showPopup, int reasonOnConvoy, byte[] data) { }
            public virtual void OnWatchDataDeleteCompleted(BluetoothDevice device, WatchDataManager.WatchDataType type, bool success, int reasonOnConvoy) { }
            public virtual void OnWatchDataTransmitNoData(BluetoothDevice device, WatchDataManager.WatchDataType type) { }
            public virtual void OnLogHeaderDataReceived(BluetoothDevice device, IList<LogHeaderDataInfo> logHeaderDataList) { }
            public virtual void OnLogAndPointMemoryDataReceived(BluetoothDevice device, IList<LogDataInfo> logDataList, IList<PointMemoryDataInfo> pointMemoryDataList) { }
            public virtual void OnMissionLogReceived(BluetoothDevice device, sbyte commandId, Java.Util.Calendar endDateAndTime) { }

            public class LogHeaderDataInfo { public int MDataCount; public Java.Util.Calendar MDate; }

            public class LogDataInfo
            {
                public Java.Util.Calendar MLogHeaderDate, MDate;
                public double MLatitude, MLongitude;
                public float MAltitude;
                public long MPressure, MTemperature;
            }

            public class PointMemoryDataInfo
            {
                public Java.Util.Calendar MDate;
                public double MLatitude, MLongitude;
                public float MAltitude;
                public long MPressure, MTemperature, MIconID;
            }
        }
    }

    // Keeps the link up; the simulated link never drops on its own, so there is nothing to extend.
    public class ExtendConnectingServer
    {
        public void RequestExtention() { }
    }

    // Makes the watch alert (the phone finding the watch).
    public class RemoteImmediateAlertService
    {
        readonly GattClientService service;
        internal RemoteImmediateAlertService(GattClientService service) { this.service = service; }

        public void WriteAlertLevel(BleConstants.AlertLevel level)
        {
            if (service.IsConnected) SimulatedWatch.Instance.Write("AlertLevel", new[] { (byte)level });
        }
    }

    // The last value read from or written to each characteristic of a watch.
    public class RemoteValueCache
    {
        [JsonInclude] internal Dictionary<string, byte[]> Values { get; set; } = new Dictionary<string, byte[]>();

        public byte[] Get(BleConstants.GattUuid service, BleConstants.GattUuid characteristic) => Get(service + "/" + characteristic);
        public void Put(BleConstants.GattUuid service, BleConstants.GattUuid characteristic, byte[] value) => Put(service + "/" + characteristic, value);
        public byte[] GetCityNameValue(sbyte unit) => Get("CityName/" + unit);
        public byte[] GetReminderNameValue(sbyte unit) => Get("ReminderName/" + unit);
        public byte[] GetSettingForReminderValue(sbyte unit) => Get("SettingForReminder/" + unit);
        public byte[] GetCountDownAlarmNameValue(sbyte unit) => Get("CountDownAlarmName/" + unit);

        internal byte[] Get(string key) => Values.TryGetValue(key, out var v) ? v : null;
        internal void Put(string key, byte[] value) { if (value == null) Values.Remove(key); else Values[key] = value; }
    }
}
