/*
 * Connects one Android Bluetooth device to the shared ConnectingWatch API. Watch info and city
 * data are read through the singleton service wrapper, and read, write and CCC requests are routed
 * by GattTarget to per-target helper methods. Each helper either answers at once (not connected,
 * no feature service, or a cached value) or registers a one-shot callback in the nested listener
 * and then starts the GATT operation. When the service reports back, the listener removes that
 * callback, moves to the main thread and raises OnUpdatedResponse, OnWriteResponse or
 * OnWriteCCCResponse. OnConnectionStateUpdate must report Connected before feature requests can
 * succeed, because that is where the feature service is fetched and the listeners are attached.
 */
using System;
using System.Collections.Generic;

using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Com.Dordario.Syrazo.Airdata.Dstinfo;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Ble.Common;
using Com.Dordario.Syrazo.Util;

using SyraZo.Native;
using Xamarin.Forms;

namespace SyraZo.Droid
{
    /// <summary>
    /// Keeps the connection state, the cached HT and WT cities, and the listener objects for a
    /// single BluetoothDevice. Results reach callers only through the three response events and the
    /// base RSSI notification, never through return values, so callers must subscribe before
    /// issuing a request.
    /// </summary>
    public class AndroidConnectingWatch : ConnectingWatch
    {
        /// <summary>
        /// Shared singleton through which every service call in this class is made. Service is read
        /// from it at each use rather than stored; the one exception is mWatchFeatureService, which
        /// is captured when the state becomes Connected.
        /// </summary>
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;
        
        /// <summary>
        /// The device this object represents, set once in the constructor. Its address is the
        /// Identifier, and it is the key used to look up WatchInfo in the service.
        /// </summary>
        private readonly BluetoothDevice mDevice;

        /// <summary>
        /// Created once in the constructor, so the same instance is passed to
        /// AddOnRemoteRssiChangedListener on Connected and to RemoveOnRemoteRssiChangedListener on
        /// Disconnected.
        /// </summary>
        private readonly OnRemoteRssiChangedListener mOnRemoteRssiChangedListener;
        
        /// <summary>
        /// Holds the pending read, write, CCC-write and change callbacks for each GattTarget. It
        /// lives as long as this object, so a callback registered for one request stays in place
        /// until the matching service callback removes it.
        /// </summary>
        private readonly RemoteWatchFeatureServiceListener mWatchFeatureServiceListener;
        
        /// <summary>
        /// Null until the first Connected update, and it stays null if the service has no feature
        /// service at that point. While it is null, every Request helper reports Failed at once
        /// instead of starting a GATT operation.
        /// </summary>
        private RemoteDordarioWatchFeaturesService mWatchFeatureService = null;
        
        /// <summary>
        /// Starts as Disconnected and is changed only in OnConnectionStateUpdate. Each public
        /// request and write method checks this field first and reports Failed when it is anything
        /// other than Connected.
        /// </summary>
        private global::SyraZo.Native.ConnectionState mConnectionState = ConnectionState.Disconnected;

        /// <summary>
        /// Fetched from the service on every access and not cached here. BatteryLevel copies it to
        /// a local so that all its fields come from one lookup, and the NickName setter edits a
        /// fetched instance and saves it back.
        /// </summary>
        private WatchInfo WatchInfo
        {
            get
            {
                return mServiceWrapper.Service.GetWatchInfo(mDevice);
            }
        }
        
        /// <summary>
        /// Cached HT city. Null means it has not been loaded yet, or it was cleared by the
        /// completion callback of an HT DST write or an HT/WT swap.
        /// </summary>
        private AndroidCity mHTCity = null;
        
        /// <summary>
        /// Cached WT city. It is cleared by the callbacks of WriteWTCity, WriteWT5City and both
        /// WriteSwapHTWTCity overloads, so the next read of WTCity goes back to the watch.
        /// </summary>
        private AndroidCity mWTCity = null;

        /// <summary>
        /// Each event starts with a no-op handler, so the Notify methods can raise it without a
        /// null check even when no caller has subscribed.
        /// </summary>
        public override event EventHandler<UpdatedResponseEventArgs> OnUpdatedResponse = (sender, args) => { };
        
        public override event EventHandler<WriteResponseEventArgs> OnWriteResponse = (sender, args) => { };

        public override event EventHandler<WriteResponseEventArgs> OnWriteCCCResponse = (sender, args) => { };
        
        /// <summary>
        /// Uses the Bluetooth hardware address of the device, so two objects created for the same
        /// device report the same identifier.
        /// </summary>
        public override string Identifier
        {
            get
            {
                return mDevice.Address;
            }
        }

        /// <summary>
        /// Derived from ModelName on every access, which means every access also does a WatchInfo
        /// lookup in the service.
        /// </summary>
        public override WatchConstants.WatchModel WatchModel
        {
            get
            {
                return NativeConverter.GetWatchModel(ModelName);
            }
        }

        /// <summary>
        /// Returns the DeviceName stored in the service's WatchInfo record, not the name of the
        /// live Bluetooth device.
        /// </summary>
        public override string ModelName
        {
            get
            {
                return WatchInfo.DeviceName;
            }
        }

        public override string NickName
        {
            get
            {
                return WatchInfo.Name;
            }
            set
            {
                // Read, modify, save: the new name is persisted through SaveWatchInfo and nothing
                // is kept on this object. The getter then sees the new value because it fetches
                // WatchInfo again.
                var info = WatchInfo;
                info.Name = value;
                mServiceWrapper.Service.SaveWatchInfo(info);
            }
        }

        public override ConnectionState ConnectionState
        {
            get
            {
                return mConnectionState;
            }
        }

        public override City HTCity
        {
            get
            {
                // If nothing is cached and the watch is not connected, the result is null. A city
                // cached before a disconnect is still returned afterwards, because this check only
                // applies when mHTCity is null.
                if (mHTCity == null && this.ConnectionState != ConnectionState.Connected)
                {
                    return null;
                }
                else if (mHTCity == null)
                {
                    // The device type is worked out from the model name on each load and passed to
                    // the service read, so the HT city is read in the layout that matches that
                    // model.
                    SyraZoUtil.DeviceType deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);
                    // Tries the service read first. If that yields null, it falls back to the city
                    // stored in WatchInfo. If both are null, the property returns null and nothing
                    // is cached, so the next access tries again.
                    DSTCityInfo gattTime = CityReaderWriter.GetHTCity(mServiceWrapper.Service, deviceType);
                    if (gattTime == null)
                    {
                        gattTime = CityReaderWriter.GetHTCity(WatchInfo);
                    }
                    if (gattTime == null)
                    {
                        return null;
                    }

                    // Converts the DST setting from the service's representation to the shared
                    // CityConstants value before building the city.
                    CityConstants.DstSetting dstSetting = NativeConverter.GetDstSetting(gattTime.GetDSTSetting());

                    // Cached until a city write callback sets mHTCity back to null.
                    mHTCity = new AndroidCity(gattTime.CityInfo, dstSetting);
                }
                // Returns a new AndroidCity built from the cached one rather than the cached
                // instance itself.
                return new AndroidCity(mHTCity);
            }
        }

        public override City WTCity
        {
            get
            {
                // Same rule as HTCity: a cached WT city survives a disconnect, but with nothing
                // cached and no connection the result is null.
                if (mWTCity == null && this.ConnectionState != ConnectionState.Connected)
                {
                    return null;
                }
                else if (mWTCity == null)
                {
                    SyraZoUtil.DeviceType deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);
                    // Service read first, then the WatchInfo fallback. A null from both returns
                    // null and leaves the cache empty for the next attempt.
                    DSTCityInfo gattTime = CityReaderWriter.GetWTCity(mServiceWrapper.Service, deviceType);
                    if (gattTime == null)
                    {
                        gattTime = CityReaderWriter.GetWTCity(WatchInfo);
                    }
                    if (gattTime == null)
                    {
                        return null;
                    }

                    CityConstants.DstSetting dstSetting = NativeConverter.GetDstSetting(gattTime.GetDSTSetting());

                    // Cached until WriteWTCity, WriteWT5City or a swap completes and clears it.
                    mWTCity = new AndroidCity(gattTime.CityInfo, dstSetting);
                }
                // Hands out a new AndroidCity built from the cache, as HTCity does.
                return new AndroidCity(mWTCity);
            }
        }

        public override WT5CityInfo WT5CityInfo
        {
            get
            {
                // Unlike HTCity and WTCity, this property has no cache and no connection check.
                // Every access goes to the service for all five slots, and each slot falls back on
                // its own to the stored WatchInfo.
                SyraZoUtil.DeviceType deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);
                // Slot numbers 1 to 5 are passed straight to CityReaderWriter. The service read
                // for each slot is tried before the stored copy.
                DSTCityInfo gattTime1 = CityReaderWriter.GetWTCity(mServiceWrapper.Service, deviceType, 1);
                if (gattTime1 == null)
                {
                    gattTime1 = CityReaderWriter.GetWTCity(WatchInfo, 1);
                }
                DSTCityInfo gattTime2 = CityReaderWriter.GetWTCity(mServiceWrapper.Service, deviceType, 2);
                if (gattTime2 == null)
                {
                    gattTime2 = CityReaderWriter.GetWTCity(WatchInfo, 2);
                }
                DSTCityInfo gattTime3 = CityReaderWriter.GetWTCity(mServiceWrapper.Service, deviceType, 3);
                if (gattTime3 == null)
                {
                    gattTime3 = CityReaderWriter.GetWTCity(WatchInfo, 3);
                }
                DSTCityInfo gattTime4 = CityReaderWriter.GetWTCity(mServiceWrapper.Service, deviceType, 4);
                if (gattTime4 == null)
                {
                    gattTime4 = CityReaderWriter.GetWTCity(WatchInfo, 4);
                }
                DSTCityInfo gattTime5 = CityReaderWriter.GetWTCity(mServiceWrapper.Service, deviceType, 5);
                if (gattTime5 == null)
                {
                    gattTime5 = CityReaderWriter.GetWTCity(WatchInfo, 5);
                }

                // A slot whose service read and WatchInfo fallback were both null becomes null
                // here. The returned object can therefore be partly empty, which WriteWT5City
                // would reject if it were written back unchanged.
                return new WT5CityInfo
                {
                    WTCity1 = gattTime1 == null ? null : new AndroidCity(gattTime1.CityInfo, NativeConverter.GetDstSetting(gattTime1.GetDSTSetting())),
                    WTCity2 = gattTime2 == null ? null : new AndroidCity(gattTime2.CityInfo, NativeConverter.GetDstSetting(gattTime2.GetDSTSetting())),
                    WTCity3 = gattTime3 == null ? null : new AndroidCity(gattTime3.CityInfo, NativeConverter.GetDstSetting(gattTime3.GetDSTSetting())),
                    WTCity4 = gattTime4 == null ? null : new AndroidCity(gattTime4.CityInfo, NativeConverter.GetDstSetting(gattTime4.GetDSTSetting())),
                    WTCity5 = gattTime5 == null ? null : new AndroidCity(gattTime5.CityInfo, NativeConverter.GetDstSetting(gattTime5.GetDSTSetting()))
                };
            }
        }

        public override CityTimeInfo HTCityTimeInfo
        {
            get
            {
                // Uses the cached field directly when it is loaded. Otherwise it goes through
                // HTCity, which may read and cache the city. For example, while disconnected with
                // nothing cached, HTCity returns null and so does this property.
                var city = (this.mHTCity == null) ? this.HTCity : this.mHTCity;
                return (city == null) ? null : city.CityTimeInfo;
            }
        }

        public override CityTimeInfo WTCityTimeInfo
        {
            get
            {
                // Same lookup as HTCityTimeInfo, applied to the WT cache and the WTCity property.
                var city = (this.mWTCity == null) ? this.WTCity : this.mWTCity;
                return (city == null) ? null : city.CityTimeInfo;
            }
        }

        public override WatchConstants.BatteryLevel BatteryLevel
        {
            get
            {
                // Copied to a local so that the latest log and the history both come from a single
                // service lookup.
                WatchInfo watchInfo = WatchInfo;
                // Widened to uint to match what WatchUtils.GetBatteryLevel expects.
                uint batteryLog = (uint)watchInfo.BatteryLogLatest;
                // The history arrives as bytes. Each byte is widened to uint below without a sign
                // change, because C# bytes are unsigned: a byte of 200 becomes 200u.
                byte[] batteryLogHistory = watchInfo.GetBatteryLogHistory();

                // The array has the same length as the history. An empty history gives an empty
                // array, which is still passed on to GetBatteryLevel.
                uint[] logHistories = new uint[batteryLogHistory.Length];
                for (int i = 0; i < batteryLogHistory.Length; i++)
                {
                    logHistories[i] = batteryLogHistory[i];
                }
                // The watch model is also passed in, so GetBatteryLevel receives everything it
                // works from: the latest value, the history and the model.
                return WatchUtils.GetBatteryLevel(batteryLog, logHistories, WatchModel);
            }
        }

        public override List<string> TimeAdjustmentHistories
        {
            get
            {
                // Builds a new list on every access, so a caller that modifies the result does not
                // change what the service holds. The entries are copied from the stored
                // auto-connect history.
                List<string> timeAdjustmentHistories = new List<string>();
                foreach (String history in WatchInfo.AutoConnectHistory)
                {
                    timeAdjustmentHistories.Add(history);
                }
                return timeAdjustmentHistories;
            }
        }

        public override bool EnableCheckConnectionProcess
        {
            set
            {
                // Setting this while not connected does nothing. The value is not remembered, so
                // it has to be set again after reconnecting.
                if (ConnectionState != ConnectionState.Connected)
                {
                    return;
                }
                
                // True starts the normal TX power read cycle and false the long-interval one; both
                // are delegated to the service.
                if(value)
                {
                    mServiceWrapper.Service.ReadyReadTxPower();
                }
                else
                {
                    mServiceWrapper.Service.ReadyReadTxPowerForLongInterval();
                }
            }
        }

        public AndroidConnectingWatch(BluetoothDevice device)
        {
            // Only stores the device and builds the listeners. No service listener is attached
            // until OnConnectionStateUpdate reports Connected.
            Log.Debug("SyraZo", "AndroidConnectingWatch constract. device=" + device);
            this.mDevice = device;
            // The RSSI listener forwards the RSSI value to the base class notification. Because
            // the listener posts this call with BeginInvokeOnMainThread, base subscribers are
            // notified on the main thread.
            this.mOnRemoteRssiChangedListener = new OnRemoteRssiChangedListener(rssi =>
            {
                base.NotifyOnChangedRssiLevel(rssi);
            });
            // One listener is kept for the whole life of the object and is attached to and
            // detached from the feature service as the connection changes.
            this.mWatchFeatureServiceListener = new RemoteWatchFeatureServiceListener();
        }
        
        public void OnConnectionStateUpdate(ConnectionState connectionState)
        {
            Log.Debug("SyraZo", "AndroidConnectingWatch OnConnectionStateUpdate. device=" + this.mDevice + ", state=" + connectionState);

            // The new state is stored first, for every state value, so that the ConnectionState
            // checks in other methods see it immediately. Only Connected and Disconnected also
            // change listener registrations.
            this.mConnectionState = connectionState;
            if (connectionState == ConnectionState.Connected)
            {
                // On Connected the RSSI listener is attached, and the feature service reference is
                // refreshed from the service before the callback listener is added to it.
                this.mServiceWrapper.Service.AddOnRemoteRssiChangedListener(mOnRemoteRssiChangedListener);
                // If the service has no feature service, this stays null and every per-target
                // request fails at once, while the city and link-check methods can still work.
                this.mWatchFeatureService = this.mServiceWrapper.Service.DordarioWatchFeaturesService;
                if (this.mWatchFeatureService != null)
                {
                    this.mWatchFeatureService.AddListener(this.mWatchFeatureServiceListener);
                }
            }
            else if (connectionState == ConnectionState.Disconnected)
            {
                // On Disconnected both listeners are detached. mWatchFeatureService keeps its
                // reference, and the ConnectionState checks in the public methods stop new
                // requests from reaching it.
                this.mServiceWrapper.Service.RemoveOnRemoteRssiChangedListener(mOnRemoteRssiChangedListener);
                if (this.mWatchFeatureService != null)
                {
                    this.mWatchFeatureService.RemoveListener(this.mWatchFeatureServiceListener);
                }
            }
        }

        /// <summary>
        /// Raises the event synchronously on the calling thread. Cache hits and immediate failures
        /// therefore reach subscribers on the requester's thread, while results from the listener
        /// arrive on the main thread.
        /// </summary>
        private void NotifyOnUpdatedResponse(WatchConstants.GattResult result, WatchConstants.GattTarget target, byte[] value)
        {
            UpdatedResponseEventArgs args = new UpdatedResponseEventArgs();
            args.Result = result;
            args.Target = target;
            args.Value = value;
            OnUpdatedResponse(this, args);
        }

        /// <summary>
        /// Used for ordinary writes, link checks and city writes. The target tells subscribers
        /// which operation the result belongs to.
        /// </summary>
        private void NotifyOnWriteResponse(WatchConstants.GattResult result, WatchConstants.GattTarget target)
        {
            WriteResponseEventArgs args = new WriteResponseEventArgs();
            args.Result = result;
            args.Target = target;
            OnWriteResponse(this, args);
        }

        /// <summary>
        /// Reports the outcome of enabling or disabling a CCC descriptor. Values pushed by the
        /// watch afterwards arrive through OnUpdatedResponse, not here.
        /// </summary>
        private void NotifyOnWriteCCCResponse(WatchConstants.GattResult result, WatchConstants.GattTarget target)
        {
            WriteResponseEventArgs args = new WriteResponseEventArgs();
            args.Result = result;
            args.Target = target;
            OnWriteCCCResponse(this, args);
        }

        /// <summary>
        /// The unit parameter is used only for ReminderName, ReminderSetting, CountDownAlarmName
        /// and CountDownAlarmSetting; its default is -1. It is cast to sbyte before use, so a unit
        /// of 300 would wrap to 44.
        /// </summary>
        public override void ReadCharacteristic(WatchConstants.GattTarget target, int unit = -1)
        {
            // This check comes before the switch, so a target with no read support reports Failed
            // while disconnected and only throws NotImplementedException when connected.
            if (ConnectionState != ConnectionState.Connected)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }
            switch (target)
            {
                case WatchConstants.GattTarget.BLESetting:
                    RequestReadBLESetting();
                    break;
                case WatchConstants.GattTarget.BasicSetting:
                    RequestReadBasicSetting();
                    break;
                case WatchConstants.GattTarget.AlarmSetting:
                    RequestReadAlarmSetting();
                    break;
                case WatchConstants.GattTarget.TimerSetting:
                    RequestReadTimerSetting();
                    break;
                case WatchConstants.GattTarget.CityNameForHarbor:
                    RequestReadCityNameForHarbor();
                    break;
                case WatchConstants.GattTarget.STWTargetTimeSetting:
                    RequestReadSTWTargetTimeSetting();
                    break;
                case WatchConstants.GattTarget.ProgramTMRSetting:
                    RequestReadProgramTMRSetting();
                    break;
                case WatchConstants.GattTarget.STWControl:
                    RequestReadSTWControl();
                    break;
                case WatchConstants.GattTarget.ExerciseSetting:
                    RequestReadExerciseSetting();
                    break;
                case WatchConstants.GattTarget.TideData:
                    RequestReadTideData();
                    break;
                case WatchConstants.GattTarget.SensorSetting:
                    RequestReadSensorSetting();
                    break;
                case WatchConstants.GattTarget.ReminderName:
                    RequestReadReminderName(unit);
                    break;
                case WatchConstants.GattTarget.ReminderSetting:
                    RequestReadReminderSetting(unit);
                    break;
                case WatchConstants.GattTarget.CountDownAlarmName:
                    RequestReadCountDownAlarmName(unit);
                    break;
                case WatchConstants.GattTarget.CountDownAlarmSetting:
                    RequestReadCountDownAlarmSetting(unit);
                    break;
                case WatchConstants.GattTarget.STWTargetLastTimeSetting:
                    RequestReadSTWTargetLastTimeSetting();
                    break;
                case WatchConstants.GattTarget.CorrectSensor:
                    RequestReadCorrectSensor();
                    break;
                case WatchConstants.GattTarget.ModeCustomizeSetting:
                    RequestReadModeCustomizeSetting();
                    break;
                // LinkCheck and HandSetSetting, for example, have no case here. Reading them while
                // connected throws instead of raising an event.
                default:
                    throw new NotImplementedException("ReadCharacteristic target=" + target);
            }
        }

        /// <summary>
        /// Routes each writable target to its Request helper. Each write result is reported through
        /// OnWriteResponse, either immediately or when the watch answers.
        /// </summary>
        public override void WriteCharacteristic(WatchConstants.GattTarget target, byte[] value)
        {
            // A disconnected write reports Failed before the switch, so even unsupported targets
            // get an event instead of an exception.
            if (ConnectionState != ConnectionState.Connected)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }
            switch (target)
            {
                // The value argument is ignored for LinkCheck, which writes an alert level instead
                // of caller bytes.
                case WatchConstants.GattTarget.LinkCheck:
                    WriteLinkCheck();
                    break;
                case WatchConstants.GattTarget.BLESetting:
                    RequestWriteBLESetting(value);
                    break;
                case WatchConstants.GattTarget.BasicSetting:
                    RequestWriteBasicSetting(value);
                    break;
                case WatchConstants.GattTarget.AlarmSetting:
                    RequestWriteAlarmSetting(value);
                    break;
                case WatchConstants.GattTarget.TimerSetting:
                    RequestWriteTimerSetting(value);
                    break;
                // HandSetSetting can be written but not read through ReadCharacteristic. Its
                // current value arrives through the change callback after its CCC descriptor is
                // enabled.
                case WatchConstants.GattTarget.HandSetSetting:
                    RequestWriteHandSetSetting(value);
                    break;
                case WatchConstants.GattTarget.CityNameForHarbor:
                    RequestWriteCityNameForHarbor(value);
                    break;
                case WatchConstants.GattTarget.STWTargetTimeSetting:
                    RequestWriteSTWTargetTimeSetting(value);
                    break;
                case WatchConstants.GattTarget.ProgramTMRSetting:
                    RequestWriteProgramTMRSetting(value);
                    break;
                case WatchConstants.GattTarget.ExerciseSetting:
                    RequestWriteExerciseSetting(value);
                    break;
                case WatchConstants.GattTarget.TideData:
                    RequestWriteTideData(value);
                    break;
                case WatchConstants.GattTarget.SensorSetting:
                    RequestWriteSensorSetting(value);
                    break;
                case WatchConstants.GattTarget.ReminderName:
                    RequestWriteReminderName(value);
                    break;
                case WatchConstants.GattTarget.ReminderSetting:
                    RequestWriteReminderSetting(value);
                    break;
                case WatchConstants.GattTarget.CountDownAlarmName:
                    RequestWriteCountDownAlarmName(value);
                    break;
                case WatchConstants.GattTarget.CountDownAlarmSetting:
                    RequestWriteCountDownAlarmSetting(value);
                    break;
                case WatchConstants.GattTarget.STWTargetLastTimeSetting:
                    RequestWriteSTWTargetLastTimeSetting(value);
                    break;
                case WatchConstants.GattTarget.CorrectSensor:
                    RequestWriteCorrectSensor(value);
                    break;
                case WatchConstants.GattTarget.ModeCustomizeSetting:
                    RequestWriteModeCustomizeSetting(value);
                    break;
                default:
                    throw new NotImplementedException("WriteCharacteristic target=" + target);
            }
        }

        /// <summary>
        /// Only HandSetSetting and STWControl support CCC changes. Other targets throw
        /// NotImplementedException when connected, and report Failed while disconnected.
        /// </summary>
        public override void WriteEnabledCCCDescriptor(WatchConstants.GattTarget target, bool enabled)
        {
            if (ConnectionState != ConnectionState.Connected)
            {
                NotifyOnWriteCCCResponse(WatchConstants.GattResult.Failed, target);
                return;
            }
            switch (target)
            {
                case WatchConstants.GattTarget.HandSetSetting:
                    RequestWriteHandSetSettingCCC(enabled);
                    break;
                case WatchConstants.GattTarget.STWControl:
                    RequestWriteSTWControlCCC(enabled);
                    break;
                default:
                    throw new NotImplementedException("WriteEnabledCCCDescriptor target=" + target);
            }
        }

        /// <summary>
        /// Reports Success as soon as the alert-level write has been issued. No GATT completion is
        /// waited for, and no callback is registered in the listener.
        /// </summary>
        public override void WriteLinkCheck()
        {
            WatchConstants.GattResult result = WatchConstants.GattResult.Failed;
            RemoteImmediateAlertService alertService = this.mServiceWrapper.Service.ImmediateAlertService;

            // Fails if the watch is disconnected or the service has no immediate-alert service.
            // Either way the result is still raised as a write response for LinkCheck.
            if (ConnectionState == ConnectionState.Connected && alertService != null)
            {
                alertService.WriteAlertLevel(BleConstants.AlertLevel.HighAlert);
                result = WatchConstants.GattResult.Success;
            }

            NotifyOnWriteResponse(result, WatchConstants.GattTarget.LinkCheck);
        }

        /// <summary>
        /// Writes only the DST setting of the HT city through CityReaderWriter. Completion comes
        /// back through WriteCityCallback, not through the feature-service listener.
        /// </summary>
        public override void WriteHTCityDstSetting(CityConstants.DstSetting dstSetting)
        {
            if (ConnectionState != ConnectionState.Connected)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, WatchConstants.GattTarget.HTCityDstSetting);
                return;
            }

            // The cache is cleared before the event is raised, so a subscriber that reads HTCity
            // in its handler gets a fresh read instead of the old DST setting. The cache is
            // cleared on failure as well.
            WriteCityCallback callback = new WriteCityCallback(
                result =>
                {
                    this.mHTCity = null;
                    NotifyOnWriteResponse(result, WatchConstants.GattTarget.HTCityDstSetting);
                });
            
            // The device type comes from the model name, as it does for the city reads, so the
            // write uses the same per-model layout.
            var deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);
            var nativeDstSetting = NativeConverter.GetNativeDstSetting(dstSetting);

            CityReaderWriter.WriteHTDst(this.mServiceWrapper.Service, callback, deviceType, nativeDstSetting);
        }

        public override void WriteWTCity(uint cityNo, CityConstants.DstSetting dstSetting)
        {
            Com.Dordario.Syrazo.Airdata.Dstinfo.CityInfo targetCity = null;
            // Linear search of the global city list for the given city number. The first match
            // wins, and an unknown number leaves targetCity null.
            foreach (Com.Dordario.Syrazo.Airdata.Dstinfo.CityInfo city in Com.Dordario.Syrazo.Application.SyraZo.Instance.AirData.DstInfo.CityInfoList)
            {
                if (city.CityNo == cityNo)
                {
                    targetCity = city;
                    break;
                }
            }
            // An unknown city number and a lost connection both produce the same Failed event for
            // WTCity, with no way to tell them apart.
            if (ConnectionState != ConnectionState.Connected || targetCity == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, WatchConstants.GattTarget.WTCity);
                return;
            }

            // Clears the WT cache when the write completes, whether it succeeded or not, before
            // notifying subscribers.
            WriteCityCallback callback = new WriteCityCallback(
                result =>
                {
                    this.mWTCity = null;
                    NotifyOnWriteResponse(result, WatchConstants.GattTarget.WTCity);
                });
            
            var deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);
            var nativeDstSetting = NativeConverter.GetNativeDstSetting(dstSetting);

            CityReaderWriter.WriteWTCity(this.mServiceWrapper.Service, callback, deviceType, targetCity, nativeDstSetting);
        }

        /// <summary>
        /// Writes all five WT slots in one CityReaderWriter call. The result is reported under the
        /// WTCity target, the same target WriteWTCity uses.
        /// </summary>
        public override void WriteWT5City(WT5CityInfo wt5CityInfo)
        {
            if (ConnectionState != ConnectionState.Connected)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, WatchConstants.GattTarget.WTCity);
                return;
            }

            // All five slots are required. A WT5CityInfo from the getter with any empty slot fails
            // here and is logged as a warning.
            if (wt5CityInfo.WTCity1 == null || wt5CityInfo.WTCity2 == null || 
                wt5CityInfo.WTCity3 == null || wt5CityInfo.WTCity4 == null || wt5CityInfo.WTCity5 == null)
            {
                Log.Warn("SyraZo", "WriteWT5City() argument is null.");
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, WatchConstants.GattTarget.WTCity);
                return;
            }
            else if (!(wt5CityInfo.WTCity1 is AndroidCity) || !(wt5CityInfo.WTCity2 is AndroidCity) || 
                !(wt5CityInfo.WTCity3 is AndroidCity) || !(wt5CityInfo.WTCity4 is AndroidCity) || 
                !(wt5CityInfo.WTCity5 is AndroidCity))
            {
                // Only AndroidCity instances carry the native CityInfo needed below, so a slot of
                // any other City type is rejected before the casts.
                Log.Warn("SyraZo", "WriteWT5City() WT City instance is unsupported class.");
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, WatchConstants.GattTarget.WTCity);
                return;
            }

            // Clears the single-WT cache on completion, so WTCity re-reads after a five-slot write
            // as well.
            WriteCityCallback callback = new WriteCityCallback(
                result =>
                {
                    this.mWTCity = null;
                    NotifyOnWriteResponse(result, WatchConstants.GattTarget.WTCity);
                });

            var deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);
            AndroidCity gattTimeCity1 = (AndroidCity)wt5CityInfo.WTCity1;
            AndroidCity gattTimeCity2 = (AndroidCity)wt5CityInfo.WTCity2;
            AndroidCity gattTimeCity3 = (AndroidCity)wt5CityInfo.WTCity3;
            AndroidCity gattTimeCity4 = (AndroidCity)wt5CityInfo.WTCity4;
            AndroidCity gattTimeCity5 = (AndroidCity)wt5CityInfo.WTCity5;

            // Each slot's native city info and converted DST setting go into the matching numbered
            // fields, slot 1 to MCityInfo1 and MDSTSetting1, and so on up to slot 5.
            CityReaderWriter.WT5CityInfo wt5Info = new CityReaderWriter.WT5CityInfo();
            wt5Info.MCityInfo1 = gattTimeCity1.CityInfo;
            wt5Info.MDSTSetting1 = NativeConverter.GetNativeDstSetting(gattTimeCity1.DstSetting);
            wt5Info.MCityInfo2 = gattTimeCity2.CityInfo;
            wt5Info.MDSTSetting2 = NativeConverter.GetNativeDstSetting(gattTimeCity2.DstSetting);
            wt5Info.MCityInfo3 = gattTimeCity3.CityInfo;
            wt5Info.MDSTSetting3 = NativeConverter.GetNativeDstSetting(gattTimeCity3.DstSetting);
            wt5Info.MCityInfo4 = gattTimeCity4.CityInfo;
            wt5Info.MDSTSetting4 = NativeConverter.GetNativeDstSetting(gattTimeCity4.DstSetting);
            wt5Info.MCityInfo5 = gattTimeCity5.CityInfo;
            wt5Info.MDSTSetting5 = NativeConverter.GetNativeDstSetting(gattTimeCity5.DstSetting);

            CityReaderWriter.WriteWTCity(this.mServiceWrapper.Service, callback, deviceType, wt5Info);

        }

        public override void WriteSwapHTWTCity()
        {
            // A swap changes both cities, so the callback below clears both caches before
            // reporting the result.
            if (ConnectionState != ConnectionState.Connected)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, WatchConstants.GattTarget.SwapHTWTCity);
                return;
            }

            WriteCityCallback callback = new WriteCityCallback(
                result =>
                {
                    this.mHTCity = null;
                    this.mWTCity = null;
                    NotifyOnWriteResponse(result, WatchConstants.GattTarget.SwapHTWTCity);
                });
            
            var deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);

            CityReaderWriter.WriteReplaceHTWT(this.mServiceWrapper.Service, callback, deviceType);

        }

        //WTの番号を指定して交換する
        public override void WriteSwapHTWTCity(int wtCityNo)
        {
            // The same as the overload without a parameter, except that wtCityNo is passed through
            // to choose which WT slot is swapped with HT. The value is not range-checked here.
            if (ConnectionState != ConnectionState.Connected)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, WatchConstants.GattTarget.SwapHTWTCity);
                return;
            }

            // Both caches are cleared in the completion callback, whatever the result, so HTCity
            // and WTCity are read again afterwards.
            WriteCityCallback callback = new WriteCityCallback(
                result =>
                {
                    this.mHTCity = null;
                    this.mWTCity = null;
                    NotifyOnWriteResponse(result, WatchConstants.GattTarget.SwapHTWTCity);
                });

            var deviceType = SyraZoUtil.DeviceType.GetDeviceType(ModelName);

            CityReaderWriter.WriteReplaceHTWT(this.mServiceWrapper.Service, callback, deviceType, wtCityNo);

        }

        public override void KeepConnection()
        {
            // Does nothing and raises no event when disconnected, or when the service has no
            // extend-connecting server.
            if (ConnectionState != ConnectionState.Connected)
            {
                return;
            }

            var extendConnectingServer = mServiceWrapper.Service.ExtendConnectingServer;
            if (extendConnectingServer != null)
            {
                extendConnectingServer.RequestExtention();
            }
        }

        /// <summary>
        /// The pattern shared by the cached read helpers: fail if there is no feature service,
        /// answer from the value cache if possible, otherwise register a one-shot read callback and
        /// start the GATT read.
        /// </summary>
        private void RequestReadBLESetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.BLESetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // A cache hit raises Success synchronously with the cached bytes, and no GATT read
            // takes place.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForBle))
            {
                return;
            }

            // The callback is registered before the read starts, so a fast response still finds
            // it. If a BLESetting read callback is already pending, SetCallback keeps the old one,
            // and the next response goes to it.
            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForBLE();
        }
        
        /// <summary>
        /// The pattern shared by the write helpers: fail if there is no feature service, otherwise
        /// register a one-shot write callback keyed by target and then start the GATT write with
        /// the caller's bytes.
        /// </summary>
        private void RequestWriteBLESetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.BLESetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // Keyed by the BLESetting target in the write map, which is separate from the read
            // map, so a pending read and a pending write for the same target do not replace each
            // other.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForBLE(value);
        }

        private void RequestReadBasicSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.BasicSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // The cache is looked up by the feature service UUID and the basic-setting
            // characteristic UUID. A cached value suppresses the GATT read.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForBasic))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForBasic();
        }

        private void RequestWriteBasicSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.BasicSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // The listener's OnWriteSettingForBasic removes this callback when the watch answers
            // and reports the status converted by NativeConverter.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForBasic(value);
        }

        private void RequestReadAlarmSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.AlarmSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // The alarm-setting cache entry checked here is the one that
            // RequestWriteModeCustomizeSetting clears, so after a mode-customize write this read
            // goes to the watch.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForAlm))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForALM();
        }

        private void RequestWriteAlarmSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.AlarmSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // A successful alarm write does not update or clear the cache entry used by
            // RequestReadAlarmSetting.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForALM(value);
        }

        private void RequestReadTimerSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.TimerSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // A cache hit for the timer characteristic answers at once. Otherwise the read
            // callback is registered under TimerSetting.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForTmr))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForTMR();
        }

        private void RequestWriteTimerSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.TimerSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // The pending callback is consumed by OnWriteSettingForTMR in the listener.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForTMR(value);
        }

        /// <summary>
        /// Writes the hand-set setting. The completion arrives through OnWriteSettingForHandSet and
        /// is reported through OnWriteResponse.
        /// </summary>
        private void RequestWriteHandSetSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.HandSetSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForHandSet(value);
        }

        private void RequestWriteHandSetSettingCCC(bool enabled)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.HandSetSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteCCCResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // Pushed values for HandSetSetting are reported as Success through OnUpdatedResponse
            // with the new bytes.
            OnReadCallback changedCallback = (result, value) =>
            {
                NotifyOnUpdatedResponse(result, target, value);
            };

            // When enabling, the change callback is registered; when disabling, null removes any
            // existing one, so pushes stop being forwarded even before the descriptor write
            // completes.
            this.mWatchFeatureServiceListener.SetCccCallback(target,
                result =>
                {
                    NotifyOnWriteCCCResponse(result, target);
                },
                enabled ? changedCallback : null
                );

            // The CCC write result comes back through OnWriteWfsSettingForHandSetCcc, which
            // consumes the callback registered above.
            this.mWatchFeatureService.WriteEnabledDordarioSettingForHandSetIndication(enabled);
        }

        private void RequestReadCityNameForHarbor()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CityNameForHarbor;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // The city name is cached per unit. Only unit 16 is requested here, and the listener's
            // OnReadCityName accepts only unit 16 or -1.
            RemoteValueCache valueCache = this.mServiceWrapper.Service.RemoteValueCache;
            // A cache miss starts a GATT read for unit 16 and waits for the listener callback.
            byte[] valueWithUnit = valueCache.GetCityNameValue((sbyte)16);
            if (valueWithUnit == null)
            {
                this.mWatchFeatureServiceListener.SetCallback(target,
                    (result, value) =>
                    {
                        NotifyOnUpdatedResponse(result, target, value);
                    });
                this.mWatchFeatureService.ReadDordarioCityName((sbyte)16);
            }
            else
            {
                byte[] value = null;
                // A cached entry holds the unit byte followed by the name, and the first byte is
                // dropped. For example, [16, 0x41, 0x42] becomes [0x41, 0x42]; an entry of length
                // 1 gives null, yet it is still reported as Success.
                if (valueWithUnit != null && 1 < valueWithUnit.Length)
                {
                    value = new byte[valueWithUnit.Length - 1];
                    Array.Copy(valueWithUnit, 1, value, 0, value.Length);
                }
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Success, target, value);
            }
        }

        private void RequestWriteCityNameForHarbor(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CityNameForHarbor;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // A null value is treated as empty, so the write sends only the unit byte.
            byte[] val = value;
            if(val == null)
            {
                val = new byte[0];
            }
            // Adds the unit byte in front of the caller's bytes, the reverse of the stripping on
            // read. For example, [0x41, 0x42] is sent as [16, 0x41, 0x42], and null is sent as
            // [16].
            byte[] valueWithUnit = new byte[val.Length + 1];
            valueWithUnit[0] = 16;
            Array.Copy(val, 0, valueWithUnit, 1, val.Length);

            // Completion is matched in OnWriteCityName, which ignores units other than 16 and -1,
            // so this callback waits for a response with one of those units.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioCityName(valueWithUnit);
        }

        private void RequestReadSTWTargetTimeSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.STWTargetTimeSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Checks the cache entry for the STW target time characteristic before reading.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService,
                BleConstants.GattUuid.DordarioSettingForStwTargetTime))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForSTWTargetTime();
        }

        private void RequestWriteSTWTargetTimeSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.STWTargetTimeSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // OnWriteSettingForSTWTargetTime consumes this callback.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForSTWTargetTime(value);
        }

        private void RequestReadProgramTMRSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ProgramTMRSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // A cached program timer value answers at once. Otherwise the callback is stored under
            // ProgramTMRSetting.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForProgramTmr))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForProgramTMR();
        }

        private void RequestWriteProgramTMRSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ProgramTMRSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // The write result comes from OnWriteSettingForProgramTMR through the write map.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForProgramTMR(value);
        }

        /// <summary>
        /// No descriptor write is issued. Only the change callback is registered or removed, and
        /// Success is reported at once.
        /// </summary>
        private void RequestWriteSTWControlCCC(bool enabled)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.STWControl;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteCCCResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            OnReadCallback changedCallback = (result, value) =>
            {
                NotifyOnUpdatedResponse(result, target, value);
            };

            // A null write callback means SetCccCallback leaves the CCC write map untouched for
            // STWControl. Only the change registration is altered.
            this.mWatchFeatureServiceListener.SetCccCallback(target,
                null,
                enabled ? changedCallback : null
                );

            // Reported synchronously on the caller's thread, because there is no GATT completion
            // to wait for.
            NotifyOnWriteCCCResponse(WatchConstants.GattResult.Success, target);
        }

        private void RequestReadSTWControl()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.STWControl;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Cached STW control bytes answer at once. Otherwise OnReadSTWControl delivers the
            // result later.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioStwControl))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSTWControl();
        }
        
        private void RequestReadExerciseSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ExerciseSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Checks the exercise-setting cache entry first.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForExercise))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForExercise();
        }

        private void RequestWriteExerciseSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ExerciseSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // OnWriteSettingForExercise removes and invokes this callback.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForExercise(value);
        }

        private void RequestReadTideData()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.TideData;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Tide data is answered from the cache when present, like the other single-value
            // reads.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioTideData))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioTideData();
        }

        private void RequestWriteTideData(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.TideData;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // The result comes back through OnWriteTideData.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioTideData(value);
        }

        private void RequestReadSensorSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.SensorSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Checks the sensor-setting cache entry before reading from the watch.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForSensor))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            
            this.mWatchFeatureService.ReadDordarioSettingForSensor();
        }

        private void RequestWriteSensorSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.SensorSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // OnWriteSettingForSensor consumes this callback.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            
            this.mWatchFeatureService.WriteDordarioSettingForSensor(value);
        }

        private void RequestReadReminderName(int unit)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ReminderName;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Reminder names are cached per unit rather than by characteristic UUID, so the
            // unit-aware cache accessor is used instead of NotifyHasReadValueCache.
            RemoteValueCache valueCache = this.mServiceWrapper.Service.RemoteValueCache;
            byte[] value = valueCache.GetReminderNameValue((sbyte)unit);
            if (value == null)
            {
                // The lambda parameter is named val to avoid clashing with the local value. On a
                // miss the read is issued for the same unit.
                this.mWatchFeatureServiceListener.SetCallback(target,
                    (result, val) =>
                    {
                        NotifyOnUpdatedResponse(result, target, val);
                    });
                this.mWatchFeatureService.ReadDordarioReminderName((sbyte)unit);
            }
            else
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Success, target, value);
            }
        }

        private void RequestWriteReminderName(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ReminderName;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // The value is written as given. Any unit information has to be inside the caller's
            // bytes, because this method adds nothing.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            this.mWatchFeatureService.WriteDordarioReminderName(value);
        }

        private void RequestReadReminderSetting(int unit)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ReminderSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Reminder settings also use a per-unit cache lookup. A hit raises Success
            // synchronously.
            RemoteValueCache valueCache = this.mServiceWrapper.Service.RemoteValueCache;
            byte[] value = valueCache.GetSettingForReminderValue((sbyte)unit);
            if (value == null)
            {
                this.mWatchFeatureServiceListener.SetCallback(target,
                    (result, val) =>
                    {
                        NotifyOnUpdatedResponse(result, target, val);
                    });
                this.mWatchFeatureService.ReadDordarioSettingForReminder((sbyte)unit);
            }
            else
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Success, target, value);
            }
        }

        private void RequestWriteReminderSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ReminderSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // The completion comes from OnWriteSettingForReminder.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            this.mWatchFeatureService.WriteDordarioSettingForReminder(value);
        }

        private void RequestReadCountDownAlarmName(int unit)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CountDownAlarmName;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Countdown alarm names are looked up in the per-unit cache before a GATT read.
            RemoteValueCache valueCache = this.mServiceWrapper.Service.RemoteValueCache;
            byte[] value = valueCache.GetCountDownAlarmNameValue((sbyte)unit);
            if (value == null)
            {
                this.mWatchFeatureServiceListener.SetCallback(target,
                    (result, val) =>
                    {
                        NotifyOnUpdatedResponse(result, target, val);
                    });
                this.mWatchFeatureService.ReadDordarioCountDownAlarmName((sbyte)unit);
            }
            else
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Success, target, value);
            }
        }

        private void RequestWriteCountDownAlarmName(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CountDownAlarmName;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // OnWriteCountDownAlarmName consumes this callback.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            this.mWatchFeatureService.WriteDordarioCountDownAlarmName(value);
        }

        private void RequestReadCountDownAlarmSetting(int unit)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CountDownAlarmSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // This helper does not consult the value cache: each countdown alarm setting read goes
            // to the watch for the given unit.
            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            this.mWatchFeatureService.ReadDordarioSettingForCountDownAlarm((sbyte)unit);
        }

        private void RequestWriteCountDownAlarmSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CountDownAlarmSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // The result is delivered by OnWriteSettingForCountDownAlarm.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            this.mWatchFeatureService.WriteDordarioSettingForCountDownAlarm(value);
        }

        private void RequestReadSTWTargetLastTimeSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.STWTargetLastTimeSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Checks the cache entry for the STW target last time characteristic.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForStwTargetLastTime))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            this.mWatchFeatureService.ReadDordarioSettingForSTWTargetLastTime();
        }

        private void RequestWriteSTWTargetLastTimeSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.STWTargetLastTimeSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // OnWriteSettingForSTWTargetLastTime consumes this callback.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            this.mWatchFeatureService.WriteDordarioSettingForSTWTargetLastTime(value);
        }

        private void RequestReadCorrectSensor()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CorrectSensor;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Cached correct-sensor bytes answer at once. Otherwise the read goes to the watch.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioCorrectSensor))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            this.mWatchFeatureService.ReadDordarioCorrectSensor();
        }

        private void RequestWriteCorrectSensor(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.CorrectSensor;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // OnWriteCorrectSensor ignores the value it receives and reports only the status.
            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            this.mWatchFeatureService.WriteDordarioCorrectSensor(value);
        }

        private void RequestReadModeCustomizeSetting()
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ModeCustomizeSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnUpdatedResponse(WatchConstants.GattResult.Failed, target, null);
                return;
            }

            // Checks the mode-customize cache entry before reading.
            if (NotifyHasReadValueCache(target, BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForModeCustomize))
            {
                return;
            }

            this.mWatchFeatureServiceListener.SetCallback(target,
                (result, value) =>
                {
                    NotifyOnUpdatedResponse(result, target, value);
                });
            this.mWatchFeatureService.ReadDordarioSettingForModeCustomize();
        }

        private void RequestWriteModeCustomizeSetting(byte[] value)
        {
            WatchConstants.GattTarget target = WatchConstants.GattTarget.ModeCustomizeSetting;

            if (this.mWatchFeatureService == null)
            {
                NotifyOnWriteResponse(WatchConstants.GattResult.Failed, target);
                return;
            }

            // Clears the cached alarm-setting value before the mode-customize write, so the next
            // RequestReadAlarmSetting reads from the watch instead of returning the earlier bytes.
            ClearValueCache(BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForAlm);

            this.mWatchFeatureServiceListener.SetCallback(target,
                result =>
                {
                    NotifyOnWriteResponse(result, target);
                });
            this.mWatchFeatureService.WriteDordarioSettingForModeCustomize(value);
        }

        /// <summary>
        /// Returns true when a cached value exists and has already been reported as Success. The
        /// caller must then return without starting a GATT read. A false result raises nothing.
        /// </summary>
        private bool NotifyHasReadValueCache(WatchConstants.GattTarget target,
            Com.Dordario.Syrazo.Ble.Common.BleConstants.GattUuid serviceUuid,
            Com.Dordario.Syrazo.Ble.Common.BleConstants.GattUuid characteristicUuid)
        {
            RemoteValueCache valueCache = this.mServiceWrapper.Service.RemoteValueCache;
            byte[] value = valueCache.Get(serviceUuid, characteristicUuid);
            // Only null counts as a miss. An empty cached array is reported as a successful read
            // with zero bytes.
            if (value == null)
            {
                return false;
            }
            
            NotifyOnUpdatedResponse(WatchConstants.GattResult.Success, target, value);
            return true;
        }

        private void ClearValueCache(Com.Dordario.Syrazo.Ble.Common.BleConstants.GattUuid serviceUuid,
            Com.Dordario.Syrazo.Ble.Common.BleConstants.GattUuid characteristicUuid)
        {
            // Stores null under the key. NotifyHasReadValueCache treats a null value as a miss, so
            // the next read of that characteristic goes to the watch.
            RemoteValueCache valueCache = this.mServiceWrapper.Service.RemoteValueCache;
            valueCache.Put(serviceUuid, characteristicUuid, null);
        }

        /// <summary>
        /// Receives RSSI updates from the service and forwards them to the callback on the main
        /// thread.
        /// </summary>
        private class OnRemoteRssiChangedListener : Java.Lang.Object, IOnRemoteRssiChangedListener
        {
            private OnChangedRssiCallback mCallback;
            public OnRemoteRssiChangedListener(OnChangedRssiCallback callback)
            {
                this.mCallback = callback;
            }
            
            public void OnChangedRemoteRssi(int[] rssiArray)
            {
                // Null or empty arrays are ignored, so no RSSI event is raised for them.
                if (rssiArray == null || rssiArray.Length == 0)
                {
                    return;
                }

                // Only the first element is forwarded. For example, [-60, -62] reports -60, and
                // the remaining values are dropped.
                Device.BeginInvokeOnMainThread(() => mCallback(rssiArray[0]));
            }
        }

        /// <summary>
        /// Adapts CityReaderWriter's boolean completion to the GattResult-based OnWriteCallback
        /// used by the city write methods.
        /// </summary>
        private class WriteCityCallback : Java.Lang.Object, CityReaderWriter.IWriteCallback
        {
            private OnWriteCallback mCallback;
            public WriteCityCallback(OnWriteCallback callback)
            {
                this.mCallback = callback;
            }

            public void OnWrite(bool success)
            {
                // True maps to Success and false to Failed, with no other result possible. Here
                // the callback is invoked directly, with no main-thread dispatch.
                this.mCallback(success ? WatchConstants.GattResult.Success : WatchConstants.GattResult.Failed);
            }
        }

        /// <summary>
        /// Routes feature-service callbacks to the callbacks registered by the Request helpers.
        /// Each result handler dispatches on the main thread. Read, write and CCC callbacks are
        /// one-shot; change callbacks stay until they are removed.
        /// </summary>
        private class RemoteWatchFeatureServiceListener : RemoteDordarioWatchFeaturesService.RemoteWatchFeatureServiceListenerBase
        {
            /// <summary>
            /// Pending one-shot read callbacks, at most one per target. An entry is removed when
            /// its response arrives.
            /// </summary>
            private readonly Dictionary<WatchConstants.GattTarget, OnReadCallback> mReadCallbackMap;
            /// <summary>
            /// Pending one-shot write callbacks, kept apart from reads so that both can be
            /// outstanding for the same target.
            /// </summary>
            private readonly Dictionary<WatchConstants.GattTarget, OnWriteCallback> mWriteCallbackMap;
            /// <summary>
            /// Pending CCC descriptor write callbacks. Only HandSetSetting ever has an entry here.
            /// </summary>
            private readonly Dictionary<WatchConstants.GattTarget, OnWriteCallback> mWriteCccCallbackMap;
            /// <summary>
            /// Persistent callbacks for values pushed by the watch. They are invoked on every
            /// change until SetCccCallback removes them.
            /// </summary>
            private readonly Dictionary<WatchConstants.GattTarget, OnReadCallback> mChangeCallbackMap;

            public RemoteWatchFeatureServiceListener()
            {
                this.mReadCallbackMap = new Dictionary<WatchConstants.GattTarget, OnReadCallback>();
                this.mWriteCallbackMap = new Dictionary<WatchConstants.GattTarget, OnWriteCallback>();
                this.mWriteCccCallbackMap = new Dictionary<WatchConstants.GattTarget, OnWriteCallback>();
                this.mChangeCallbackMap = new Dictionary<WatchConstants.GattTarget, OnReadCallback>();
            }

            public void SetCallback(WatchConstants.GattTarget target, OnReadCallback callback)
            {
                // Add only if the target is absent. If a read for this target is still pending,
                // the new callback is dropped and the earlier one receives the next response.
                if (!this.mReadCallbackMap.ContainsKey(target))
                {
                    this.mReadCallbackMap.Add(target, callback);
                }
            }

            public void SetCallback(WatchConstants.GattTarget target, OnWriteCallback callback)
            {
                // Same first-one-wins rule for writes: a second write issued before the first
                // completes does not replace the pending callback.
                if (!this.mWriteCallbackMap.ContainsKey(target))
                {
                    this.mWriteCallbackMap.Add(target, callback);
                }
            }

            public void SetCccCallback(WatchConstants.GattTarget target, OnWriteCallback writeCallback, OnReadCallback changeCallback)
            {
                // A null writeCallback skips the CCC map, which is how STWControl registers only
                // the change callback.
                if (writeCallback != null && !this.mWriteCccCallbackMap.ContainsKey(target))
                {
                    this.mWriteCccCallbackMap.Add(target, writeCallback);
                }

                // A null changeCallback removes any existing registration. A non-null one is added
                // only if none exists, so enabling twice keeps the first callback.
                if (changeCallback == null)
                {
                    if (this.mChangeCallbackMap.ContainsKey(target))
                    {
                        this.mChangeCallbackMap.Remove(target);
                    }
                }
                else
                {
                    if (!this.mChangeCallbackMap.ContainsKey(target))
                    {
                        this.mChangeCallbackMap.Add(target, changeCallback);
                    }
                }
            }

            public override void OnReadSettingForBLE(int status, byte[] value, bool findCharacteristic)
            {
                // Dispatches to the main thread, then removes and invokes the pending BLESetting
                // read callback. If none is pending, the null-conditional call does nothing.
                Device.BeginInvokeOnMainThread(() =>
                {
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.BLESetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForBLE(int status, bool findCharacteristic)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // findCharacteristic is not used. Only the status is converted and reported.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.BLESetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForBasic(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Removes the BasicSetting read callback inside the main-thread dispatch, so
                    // the lookup and the removal run on the main thread.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.BasicSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForBasic(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the pending BasicSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.BasicSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForALM(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the alarm read result together with the raw bytes.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.AlarmSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForALM(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the pending AlarmSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.AlarmSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForTMR(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the timer read to the TimerSetting callback.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.TimerSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForTMR(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the TimerSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.TimerSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnWriteSettingForHandSet(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A hand-set write completion goes to the ordinary write map, not the CCC map.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.HandSetSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnWriteWfsSettingForHandSetCcc(int status, bool findDescriptor)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A CCC descriptor completion for hand-set goes to the CCC map; findDescriptor
                    // is not used.
                    GetAndRemove(this.mWriteCccCallbackMap, WatchConstants.GattTarget.HandSetSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnChangedWfsSettingForHandSet(byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Pushed values look up the change map without removing the entry, so every
                    // later push is delivered as well. With no registration, the push is dropped.
                    if (this.mChangeCallbackMap.ContainsKey(WatchConstants.GattTarget.HandSetSetting))
                    {
                        this.mChangeCallbackMap[WatchConstants.GattTarget.HandSetSetting](
                            WatchConstants.GattResult.Success,
                            value);
                    }
                });
            }

            public override void OnReadCityName(int status, byte[] valueWithUnit)
            {
                //先頭1バイトがunitを示すので取得する
                sbyte unit = (valueWithUnit != null && 1 <= valueWithUnit.Length) ? (sbyte)valueWithUnit[0] : (sbyte)-1;
                // Stays null when the payload has no bytes after the unit byte.
                byte[] value = null;
                //先頭1バイトを除くバイト配列がmnemonic setting
                if (valueWithUnit != null && 1 < valueWithUnit.Length)
                {
                    // The bytes after the unit byte are copied. For example, [16, 0x41] gives unit
                    // 16 and value [0x41]; null or [] gives unit -1 and value null.
                    value = new byte[valueWithUnit.Length - 1];
                    Array.Copy(valueWithUnit, 1, value, 0, value.Length);
                }

                //Basic cityのみを対象とする
                if (unit == -1 || unit == 16)
                {
                    // Other units are ignored entirely, and the pending CityNameForHarbor callback
                    // stays registered.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.CityNameForHarbor)?.Invoke(
                                NativeConverter.GetGattResult(status),
                                value);
                    });
                }
            }

            public override void OnWriteCityName(int status, sbyte unit)
            {
                //Basic cityのみを対象とする
                if (unit == -1 || unit == 16)
                {
                    // Write completions for other units are ignored in the same way, leaving the
                    // harbor write callback in place.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.CityNameForHarbor)?.Invoke(NativeConverter.GetGattResult(status));
                    });
                }
            }

            public override void OnReadSettingForSTWTargetTime(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the STW target time read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.STWTargetTimeSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForSTWTargetTime(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the STWTargetTimeSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.STWTargetTimeSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForProgramTMR(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the program timer read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.ProgramTMRSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForProgramTMR(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the ProgramTMRSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.ProgramTMRSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnChangedSTWControl(byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Like the hand-set push: the STWControl change callback is kept and invoked
                    // as Success on every push.
                    if (this.mChangeCallbackMap.ContainsKey(WatchConstants.GattTarget.STWControl))
                    {
                        this.mChangeCallbackMap[WatchConstants.GattTarget.STWControl](
                            WatchConstants.GattResult.Success,
                            value);
                    }
                });
            }

            public override void OnReadSTWControl(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A read of STW control uses the one-shot read map, separate from the
                    // persistent change callback for the same target.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.STWControl)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnReadSettingForExercise(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the exercise read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.ExerciseSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForExercise(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the ExerciseSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.ExerciseSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadTideData(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the tide data read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.TideData)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteTideData(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the TideData write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.TideData)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForSensor(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the sensor read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.SensorSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForSensor(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the SensorSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.SensorSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadReminderName(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The reminder name result is delivered without any unit check. Whichever
                    // ReminderName read is pending receives it.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.ReminderName)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteReminderName(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the ReminderName write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.ReminderName)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForReminder(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Reminder setting reads are not filtered by unit either.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.ReminderSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForReminder(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the ReminderSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.ReminderSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadCountDownAlarmName(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the countdown alarm name read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.CountDownAlarmName)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteCountDownAlarmName(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the CountDownAlarmName write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.CountDownAlarmName)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForCountDownAlarm(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the countdown alarm setting read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.CountDownAlarmSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForCountDownAlarm(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the CountDownAlarmSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.CountDownAlarmSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForSTWTargetLastTime(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the STW target last time read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.STWTargetLastTimeSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForSTWTargetLastTime(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the STWTargetLastTimeSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.STWTargetLastTimeSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadCorrectSensor(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the correct-sensor read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.CorrectSensor)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteCorrectSensor(int status, byte[] aValue)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // aValue is not passed on; only the converted status is reported.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.CorrectSensor)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            public override void OnReadSettingForModeCustomize(int status, byte[] value)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Delivers the mode-customize read result.
                    GetAndRemove(this.mReadCallbackMap, WatchConstants.GattTarget.ModeCustomizeSetting)?.Invoke(
                            NativeConverter.GetGattResult(status),
                            value);
                });
            }

            public override void OnWriteSettingForModeCustomize(int status)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Consumes the ModeCustomizeSetting write callback.
                    GetAndRemove(this.mWriteCallbackMap, WatchConstants.GattTarget.ModeCustomizeSetting)?.Invoke(NativeConverter.GetGattResult(status));
                });
            }

            /// <summary>
            /// Takes a callback out of the map so that it runs at most once. For a target with no
            /// entry it returns default(T), which is null for these delegate types, so callers use
            /// ?.Invoke.
            /// </summary>
            private static T GetAndRemove<T>(Dictionary<WatchConstants.GattTarget, T> dictionary, WatchConstants.GattTarget target)
            {
                T callback = default(T);
                if (dictionary.ContainsKey(target))
                {
                    callback = dictionary[target];
                    dictionary.Remove(target);
                }
                return callback;
            }
        }

        /// <summary>
        /// Carries the first RSSI value from the listener to the base class notification.
        /// </summary>
        private delegate void OnChangedRssiCallback(int rssi);

        /// <summary>
        /// Used both for one-shot read results and for persistent change callbacks, which always
        /// report Success with the pushed bytes.
        /// </summary>
        private delegate void OnReadCallback(WatchConstants.GattResult result, byte[] value);

        /// <summary>
        /// Used for GATT writes, CCC writes and city writes alike. Only the result is carried, with
        /// no value.
        /// </summary>
        private delegate void OnWriteCallback(WatchConstants.GattResult result);
    }
}
