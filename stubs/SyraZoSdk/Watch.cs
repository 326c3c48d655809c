// Stand-in for the vendor watch SDK: the one simulated watch in range, and the watch-features service
// (Com.Dordario.Syrazo.Ble.Client.RemoteDordarioWatchFeaturesService) that reads and writes its settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Bluetooth;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Common;

namespace Com.Dordario.Syrazo.Ble.Client
{
    // The watch keeps every value written to it (in the app's data folder, so a second start of the
    // app meets the same watch) and counts its time from the machine's clock.
    public class SimulatedWatch
    {
        // Set by the host before the app starts: the advertised model name (parsed into the device
        // type) and the watch's own name (the model's unless set).
        public static string Model { get; set; } = "GST-B200";
        static string name;
        public static string Name { get => name ?? Model; set => name = value; }

        // The watch's connect button (the SDK's kind of connection: 0 normal, 2 find the phone, 3 time adjustment ...).
        public static void PressConnectButton(int kindOfConnection = 0) =>
            GattClientService.Current?.WatchConnects(kindOfConnection);

        internal const string Address = "D0:5A:00:00:00:01";
        internal const int Rssi = -58;
        internal static BluetoothDevice Device => BluetoothAdapter.DefaultAdapter.GetRemoteDevice(Address);

        static SimulatedWatch instance;
        internal static SimulatedWatch Instance => instance ??= Load();

        static string FilePath => Path.Combine(Android.Content.Context.DataFolder, "simulated_watch.json");

        public Dictionary<string, byte[]> Values { get; set; } = new Dictionary<string, byte[]>();

        static SimulatedWatch Load()
        {
            try { return JsonSerializer.Deserialize<SimulatedWatch>(File.ReadAllText(FilePath)); }
            catch (Exception) { return new SimulatedWatch(); }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
        }

        // A characteristic never written holds zeros (20 bytes, one BLE packet); unit-addressed ones
        // start with their unit byte.
        internal byte[] Read(string key, sbyte unit = -1)
        {
            if (Values.TryGetValue(key, out var v)) return (byte[])v.Clone();
            var empty = new byte[20];
            if (unit != -1) empty[0] = (byte)unit;
            return empty;
        }

        internal void Write(string key, byte[] value)
        {
            Values[key] = (byte[])(value ?? new byte[0]).Clone();
            Save();
        }

        // A full battery on the 20-step scale until something else is stored.
        internal int Battery => Values.TryGetValue("Battery", out var b) ? b[0] : 20;

        internal bool Paired
        {
            get => Values.ContainsKey("Paired");
            set { if (value) Write("Paired", new byte[] { 1 }); else { Values.Remove("Paired"); Save(); } }
        }

        // The phone set the watch's clock: the watch's time is the machine's clock plus this offset.
        internal void SetTime(long phoneTimeMillis) =>
            Write("TimeOffset", BitConverter.GetBytes(phoneTimeMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));

        // Cities: "HT" (home time) and "WT1".."WT5" (world time), each a city number and a DST setting.
        internal (int CityNo, DSTCityInfo.DSTSetting Dst)? GetCity(string slot)
        {
            if (!Values.TryGetValue(slot, out var v)) return null;
            return (BitConverter.ToInt32(v, 0), DSTCityInfo.DSTSetting.FromIndex(v[4]));
        }

        internal void SetCity(string slot, int cityNo, DSTCityInfo.DSTSetting dst)
        {
            var v = new byte[5];
            BitConverter.GetBytes(cityNo).CopyTo(v, 0);
            v[4] = (byte)dst.Index;
            Write(slot, v);
        }

        // Hand setting: each command is 4 bytes (motor in the high nibble, command id in the low one,
        // a 24-bit counter) after a length byte. The watch moves the motor and, for "send set position"
        // and the automatic searches, answers with an indication.
        internal byte[] HandSet(byte[] value)
        {
            byte[] answer = null;
            for (var i = 1; i + 3 < value.Length && i <= value[0]; i += 4)
            {
                int motor = value[i] >> 4, command = value[i] & 0xf;
                var counter = new[] { value[i + 1], value[i + 2], value[i + 3] };
                switch (command)
                {
                    case 2: Write("HandSetMotor", new[] { (byte)motor }); break;
                    case 6: Write("HandSetMode", new byte[] { 1 }); break;
                    case 7: Values.Remove("HandSetMode"); Save(); break;
                    case 8: Write("HandPosition/" + motor, counter); answer = Command(motor, 0, counter); break;
                    case 9: Write("HandNormalPosition/" + motor, counter); break;
                    case 4: Write("HandPosition/" + motor, Read("HandNormalPosition/" + motor).Take(3).ToArray()); break;
                    case 10: case 11:
                        // The hands find their reference positions: each motor goes back to its normal position.
                        foreach (var key in Values.Keys.Where(k => k.StartsWith("HandNormalPosition/")).ToList())
                            Values["HandPosition/" + key.Substring(19)] = Values[key];
                        Save();
                        answer = Command(motor, 12, new byte[3]);
                        break;
                }
            }
            return answer;
        }

        static byte[] Command(int motor, int command, byte[] counter) =>
            new byte[] { 4, (byte)(motor << 4 | command), counter[0], counter[1], counter[2] };
    }

    // Reads and writes the watch's settings; each answer arrives later through the listeners with a
    // GATT status (0 success, 133 not connected).
    public class RemoteDordarioWatchFeaturesService
    {
        const int GattError = 133;
        readonly GattClientService service;
        readonly List<RemoteWatchFeatureServiceListenerBase> listeners = new List<RemoteWatchFeatureServiceListenerBase>();
        bool handSetIndication;

        internal RemoteDordarioWatchFeaturesService(GattClientService service) { this.service = service; }

        public void AddListener(RemoteWatchFeatureServiceListenerBase l) { if (!listeners.Contains(l)) listeners.Add(l); }
        public void RemoveListener(RemoteWatchFeatureServiceListenerBase l) => listeners.Remove(l);

        RemoteValueCache Cache => service.RemoteValueCache;
        static string Key(BleConstants.GattUuid characteristic) => BleConstants.GattUuid.DordarioWatchFeaturesService + "/" + characteristic;

        void Answer(Action<RemoteWatchFeatureServiceListenerBase> call, int ms = 50) =>
            GattClientService.Later(ms, () => { foreach (var l in listeners.ToArray()) call(l); });

        void Read(string key, string cacheKey, sbyte unit, Action<RemoteWatchFeatureServiceListenerBase, int, byte[]> answer)
        {
            if (!service.IsConnected) { Answer(l => answer(l, GattError, null)); return; }
            var value = SimulatedWatch.Instance.Read(key, unit);
            service.RemoteValueCache.Put(cacheKey, value);
            Answer(l => answer(l, 0, value));
        }

        void Write(string key, string cacheKey, byte[] value, Action<RemoteWatchFeatureServiceListenerBase, int> answer)
        {
            if (!service.IsConnected) { Answer(l => answer(l, GattError)); return; }
            SimulatedWatch.Instance.Write(key, value);
            service.RemoteValueCache.Put(cacheKey, value);
            Answer(l => answer(l, 0));
        }

        void Read(BleConstants.GattUuid c, Action<RemoteWatchFeatureServiceListenerBase, int, byte[]> answer) => Read(c.ToString(), Key(c), -1, answer);
        void Write(BleConstants.GattUuid c, byte[] value, Action<RemoteWatchFeatureServiceListenerBase, int> answer) => Write(c.ToString(), Key(c), value, answer);
        void ReadUnit(string name, sbyte unit, Action<RemoteWatchFeatureServiceListenerBase, int, byte[]> answer) => Read(name + "/" + unit, name + "/" + unit, unit, answer);
        void WriteUnit(string name, byte[] value, Action<RemoteWatchFeatureServiceListenerBase, int> answer)
        {
            var unit = value != null && value.Length > 0 ? (sbyte)value[0] : (sbyte)-1;
            Write(name + "/" + unit, name + "/" + unit, value, answer);
        }

        public void ReadDordarioSettingForBLE() => Read(BleConstants.GattUuid.DordarioSettingForBle, (l, s, v) => l.OnReadSettingForBLE(s, v, true));
        public void WriteDordarioSettingForBLE(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForBle, v, (l, s) => l.OnWriteSettingForBLE(s, true));
        public void ReadDordarioSettingForBasic() => Read(BleConstants.GattUuid.DordarioSettingForBasic, (l, s, v) => l.OnReadSettingForBasic(s, v));
        public void WriteDordarioSettingForBasic(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForBasic, v, (l, s) => l.OnWriteSettingForBasic(s));
        public void ReadDordarioSettingForALM() => Read(BleConstants.GattUuid.DordarioSettingForAlm, (l, s, v) => l.OnReadSettingForALM(s, v));
        public void WriteDordarioSettingForALM(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForAlm, v, (l, s) => l.OnWriteSettingForALM(s));
        public void ReadDordarioSettingForTMR() => Read(BleConstants.GattUuid.DordarioSettingForTmr, (l, s, v) => l.OnReadSettingForTMR(s, v));
        public void WriteDordarioSettingForTMR(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForTmr, v, (l, s) => l.OnWriteSettingForTMR(s));
        public void ReadDordarioSettingForSTWTargetTime() => Read(BleConstants.GattUuid.DordarioSettingForStwTargetTime, (l, s, v) => l.OnReadSettingForSTWTargetTime(s, v));
        public void WriteDordarioSettingForSTWTargetTime(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForStwTargetTime, v, (l, s) => l.OnWriteSettingForSTWTargetTime(s));
        public void ReadDordarioSettingForProgramTMR() => Read(BleConstants.GattUuid.DordarioSettingForProgramTmr, (l, s, v) => l.OnReadSettingForProgramTMR(s, v));
        public void WriteDordarioSettingForProgramTMR(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForProgramTmr, v, (l, s) => l.OnWriteSettingForProgramTMR(s));
        public void ReadDordarioSTWControl() => Read(BleConstants.GattUuid.DordarioStwControl, (l, s, v) => l.OnReadSTWControl(s, v));
        public void ReadDordarioSettingForExercise() => Read(BleConstants.GattUuid.DordarioSettingForExercise, (l, s, v) => l.OnReadSettingForExercise(s, v));
        public void WriteDordarioSettingForExercise(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForExercise, v, (l, s) => l.OnWriteSettingForExercise(s));
        public void ReadDordarioTideData() => Read(BleConstants.GattUuid.DordarioTideData, (l, s, v) => l.OnReadTideData(s, v));
        public void WriteDordarioTideData(byte[] v) => Write(BleConstants.GattUuid.DordarioTideData, v, (l, s) => l.OnWriteTideData(s));
        public void ReadDordarioSettingForSensor() => Read(BleConstants.GattUuid.DordarioSettingForSensor, (l, s, v) => l.OnReadSettingForSensor(s, v));
        public void WriteDordarioSettingForSensor(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForSensor, v, (l, s) => l.OnWriteSettingForSensor(s));
        public void ReadDordarioSettingForSTWTargetLastTime() => Read(BleConstants.GattUuid.DordarioSettingForStwTargetLastTime, (l, s, v) => l.OnReadSettingForSTWTargetLastTime(s, v));
        public void WriteDordarioSettingForSTWTargetLastTime(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForStwTargetLastTime, v, (l, s) => l.OnWriteSettingForSTWTargetLastTime(s));
        public void ReadDordarioCorrectSensor() => Read(BleConstants.GattUuid.DordarioCorrectSensor, (l, s, v) => l.OnReadCorrectSensor(s, v));
        public void WriteDordarioCorrectSensor(byte[] v) => Write(BleConstants.GattUuid.DordarioCorrectSensor, v, (l, s) => l.OnWriteCorrectSensor(s, v));
        public void ReadDordarioSettingForModeCustomize() => Read(BleConstants.GattUuid.DordarioSettingForModeCustomize, (l, s, v) => l.OnReadSettingForModeCustomize(s, v));
        public void WriteDordarioSettingForModeCustomize(byte[] v) => Write(BleConstants.GattUuid.DordarioSettingForModeCustomize, v, (l, s) => l.OnWriteSettingForModeCustomize(s));

        public void ReadDordarioCityName(sbyte unit) => ReadUnit("CityName", unit, (l, s, v) => l.OnReadCityName(s, v));
        public void WriteDordarioCityName(byte[] v) => WriteUnit("CityName", v, (l, s) => l.OnWriteCityName(s, v.Length > 0 ? (sbyte)v[0] : (sbyte)-1));
        public void ReadDordarioReminderName(sbyte unit) => ReadUnit("ReminderName", unit, (l, s, v) => l.OnReadReminderName(s, v));
        public void WriteDordarioReminderName(byte[] v) => WriteUnit("ReminderName", v, (l, s) => l.OnWriteReminderName(s));
        public void ReadDordarioSettingForReminder(sbyte unit) => ReadUnit("SettingForReminder", unit, (l, s, v) => l.OnReadSettingForReminder(s, v));
        public void WriteDordarioSettingForReminder(byte[] v) => WriteUnit("SettingForReminder", v, (l, s) => l.OnWriteSettingForReminder(s));
        public void ReadDordarioCountDownAlarmName(sbyte unit) => ReadUnit("CountDownAlarmName", unit, (l, s, v) => l.OnReadCountDownAlarmName(s, v));
        public void WriteDordarioCountDownAlarmName(byte[] v) => WriteUnit("CountDownAlarmName", v, (l, s) => l.OnWriteCountDownAlarmName(s));
        public void ReadDordarioSettingForCountDownAlarm(sbyte unit) => ReadUnit("SettingForCountDownAlarm", unit, (l, s, v) => l.OnReadSettingForCountDownAlarm(s, v));
        public void WriteDordarioSettingForCountDownAlarm(byte[] v) => WriteUnit("SettingForCountDownAlarm", v, (l, s) => l.OnWriteSettingForCountDownAlarm(s));

        // Hand setting: the watch moves its hands and indicates positions while indications are on, once
        // the hand has moved (a while after the write's answer, as a watch over Bluetooth does).
        public void WriteDordarioSettingForHandSet(byte[] v)
        {
            if (!service.IsConnected) { Answer(l => l.OnWriteSettingForHandSet(GattError)); return; }
            var indication = SimulatedWatch.Instance.HandSet(v);
            Answer(l => l.OnWriteSettingForHandSet(0));
            if (indication != null && handSetIndication) Answer(l => l.OnChangedWfsSettingForHandSet(indication), 150);
        }

        public void WriteEnabledDordarioSettingForHandSetIndication(bool enabled)
        {
            if (!service.IsConnected) { Answer(l => l.OnWriteWfsSettingForHandSetCcc(GattError, true)); return; }
            handSetIndication = enabled;
            Answer(l => l.OnWriteWfsSettingForHandSetCcc(0, true));
        }

        public abstract class RemoteWatchFeatureServiceListenerBase : Java.Lang.Object
        {
            public virtual void OnReadSettingForBLE(int status, byte[] value, bool findCharacteristic) { }
            public virtual void OnWriteSettingForBLE(int status, bool findCharacteristic) { }
            public virtual void OnReadSettingForBasic(int status, byte[] value) { }
            public virtual void OnWriteSettingForBasic(int status) { }
            public virtual void OnReadSettingForALM(int status, byte[] value) { }
            public virtual void OnWriteSettingForALM(int status) { }
            public virtual void OnReadSettingForTMR(int status, byte[] value) { }
            public virtual void OnWriteSettingForTMR(int status) { }
            public virtual void OnWriteSettingForHandSet(int status) { }
            public virtual void OnWriteWfsSettingForHandSetCcc(int status, bool findDescriptor) { }
            public virtual void OnChangedWfsSettingForHandSet(byte[] value) { }
            public virtual void OnReadCityName(int status, byte[] valueWithUnit) { }
            public virtual void OnWriteCityName(int status, sbyte unit) { }
            public virtual void OnReadSettingForSTWTargetTime(int status, byte[] value) { }
            public virtual void OnWriteSettingForSTWTargetTime(int status) { }
            public virtual void OnReadSettingForProgramTMR(int status, byte[] value) { }
            public virtual void OnWriteSettingForProgramTMR(int status) { }
            public virtual void OnChangedSTWControl(byte[] value) { }
            public virtual void OnReadSTWControl(int status, byte[] value) { }
            public virtual void OnReadSettingForExercise(int status, byte[] value) { }
            public virtual void OnWriteSettingForExercise(int status) { }
            public virtual void OnReadTideData(int status, byte[] value) { }
            public virtual void OnWriteTideData(int status) { }
            public virtual void OnReadSettingForSensor(int status, byte[] value) { }
            public virtual void OnWriteSettingForSensor(int status) { }
            public virtual void OnReadReminderName(int status, byte[] value) { }
            public virtual void OnWriteReminderName(int status) { }
            public virtual void OnReadSettingForReminder(int status, byte[] value) { }
            public virtual void OnWriteSettingForReminder(int status) { }
            public virtual void OnReadCountDownAlarmName(int status, byte[] value) { }
            public virtual void OnWriteCountDownAlarmName(int status) { }
            public virtual void OnReadSettingForCountDownAlarm(int status, byte[] value) { }
            public virtual void OnWriteSettingForCountDownAlarm(int status) { }
            public virtual void OnReadSettingForSTWTargetLastTime(int status, byte[] value) { }
            public virtual void OnWriteSettingForSTWTargetLastTime(int status) { }
            public virtual void OnReadCorrectSensor(int status, byte[] value) { }
            public virtual void OnWriteCorrectSensor(int status, byte[] aValue) { }
            public virtual void OnReadSettingForModeCustomize(int status, byte[] value) { }
            public virtual void OnWriteSettingForModeCustomize(int status) { }
        }
    }
}

namespace Com.Dordario.Syrazo.Ble.Common
{
    public static class BleConstants
    {
        public enum GattUuid
        {
            DordarioWatchFeaturesService, DordarioSettingForBle, DordarioSettingForBasic, DordarioSettingForAlm,
            DordarioSettingForTmr, DordarioSettingForStwTargetTime, DordarioSettingForProgramTmr, DordarioStwControl,
            DordarioSettingForExercise, DordarioTideData, DordarioSettingForSensor, DordarioSettingForStwTargetLastTime,
            DordarioCorrectSensor, DordarioSettingForModeCustomize, DordarioVersionInformation, DordarioModuleId,
        }

        public enum AlertLevel { HighAlert = 2 }
    }

    public enum OnExtraBleEventListenerChangeTimeZoneType { ChangeCity, ChangeUnknown }

    public interface IOnExtraBleEventListener
    {
        void OnUpdateTimeConnectionLogHistory(BluetoothDevice device, IList<Java.Util.Calendar> history, int wfsBlefKindsOfConnection, bool isNewConnect);
        void OnFixedKindsOfConnection(BluetoothDevice device, Java.Util.Calendar utcTime, int wfsBlefKindsOfConnection, bool isNewConnect);
        void OnGtsUpdated(bool isUpdated);
        void OnAppTimeZoneChanged(OnExtraBleEventListenerChangeTimeZoneType type, Airdata.Dstinfo.CityInfo cityInfo);
    }
}
