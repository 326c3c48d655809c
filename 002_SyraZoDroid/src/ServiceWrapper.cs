/*
 * Bridges callbacks from a Bluetooth LE GATT client service into Xamarin.Forms events, and answers
 * status queries about watches. ServiceWrapper is a single shared object that registers itself and
 * two inner adapter objects as listeners on whatever GattClientService is assigned to its Service
 * property. Most callbacks are then re-posted to the Forms main thread and raised as internal
 * events. AndroidStatusData is handed out through the Forms dependency service and reaches watch
 * records through that same object, so Service must be assigned before its queries run.
 * SyraZoApplicationApiImpl passes a coordinate conversion to whatever handler is attached to its
 * event and writes the result back into the given Location.
 */
using System;
using System.Collections.Generic;

using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Ble.Common;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Airdata.Dstinfo;
using Com.Dordario.Syrazo.Airdata;
using Com.Dordario.Syrazo.Location;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Com.Dordario.Syrazo.Command;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidStatusData))]
namespace SyraZo.Droid
{
    // デリゲート定義
    internal delegate void OnBluetoothStateChange(int state);
    /// <summary>
    /// Signatures for the internal events declared below; each one matches the parameters of its
    /// listener callback, so arguments pass straight through to subscribers.
    /// </summary>
    internal delegate void OnConnectionStateChange(OnConnectionStateChangeListenerConnectionStateChangeArgs args);
    internal delegate void OnChangedAdvertiseState(WatchInfo watchInfo);
    internal delegate void OnLocationSettingsStateChange(bool enable);
    internal delegate void OnUpdateTimeConnectionLogHistory(BluetoothDevice device, IList<Java.Util.Calendar> history, int wfsBlefKindsOfConnection, bool isNewConnect);
    internal delegate void OnFixedKindsOfConnection(BluetoothDevice device, Java.Util.Calendar utcTime, int wfsBlefKindsOfConnection, bool isNewConnect);
    internal delegate void OnGtsUpdated(bool isUpdated);
    internal delegate void OnAppTimeZoneChanged(OnExtraBleEventListenerChangeTimeZoneType type, CityInfo cityInfo);
    internal delegate void OnAirDataUpdateAsked(BluetoothDevice device, AirData.Type dataType);
    internal delegate void OnAirDataCannotUpdated(BluetoothDevice device, AirData.Type dataType, int reasonOnConvoy);
    internal delegate void OnAirDataProgressUpdated(BluetoothDevice device, AirData.Type dataType, int progress, bool canceled);
    internal delegate void OnAirDataUpdateCompleted(BluetoothDevice device, AirData.Type dataType, bool success);
    internal delegate void OnWatchDataTransmitAsked(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType);
    internal delegate void OnWatchDataTransmitProgressUpdated(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType, int progress, bool canceled);
    internal delegate void OnWatchDataTransmitCompleted(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType, bool success, bool showPopup, int reasonOnConvoy, byte[] data);
    internal delegate void OnWatchDataDeleteCompleted(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType, bool success, int reasonOnConvoy);
    internal delegate void OnWatchDataTransmitNoData(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType);
    internal delegate void OnLogHeaderDataReceived(BluetoothDevice device, IList<GattClientService.WatchDataUserInterfaceBase.LogHeaderDataInfo> logHeaderDataList);
    internal delegate void OnLogAndPointMemoryDataReceived(BluetoothDevice device, IList<GattClientService.WatchDataUserInterfaceBase.LogDataInfo> logDataList, IList<GattClientService.WatchDataUserInterfaceBase.PointMemoryDataInfo> pointMemoryDataList);
    internal delegate void OnMissionLogReceived(BluetoothDevice device, sbyte commandId, Java.Util.Calendar endDateAndTime);
    internal delegate void OnExternalObjectDisposing(string name, Java.Lang.Object instance);

    /**
     * このクラスは外部公開が実質的に禁止されていますのでご注意ください。
     */
    public class ServiceWrapper : Java.Lang.Object,
                                  IOnConnectionStateChangeListener,
                                  LocationSettings.IOnStateChangeListener,
                                  IOnExtraBleEventListener,
                                  GattClientService.IServiceLifecycleCallbacks
    {
        /// <summary>
        /// ServiceWrapperのインスタンスを返却する
        /// </summary>
        public static ServiceWrapper Instance { get; } = new ServiceWrapper();

        /// <summary>
        /// Swaps the service this wrapper listens to. Named external objects are first copied out
        /// of the current service. Only when a different service is assigned does the setter
        /// unregister every listener from the old one, register the same listener instances on the
        /// new one, and hand over the copied objects. Assigning the current service again changes
        /// nothing, so listeners are never registered twice on one service.
        /// </summary>
        public GattClientService Service
        {
            get
            {
                return mService;
            }
            set
            {
                // Removeの前に外部公開ストックオブジェクトを新サービスに退避する
                Dictionary<string, Java.Lang.Object> stockObjects = new Dictionary<string, Java.Lang.Object>();
                // On the first assignment mService is null, so nothing is copied and no removal
                // runs; the new service is simply registered.
                if (mService != null)
                {
                    foreach (var name in mService.ExternalObjectNames)
                    {
                        // Dictionary.Add throws ArgumentException if the same name appears twice
                        // in ExternalObjectNames.
                        stockObjects.Add(name, mService.GetExternalObject(name));
                    }
                }

                // This one flag controls both removal and registration; when it is false, the
                // snapshot taken above is simply discarded.
                var serviceChanged = (mService != value);

                // 既存サービスのRemove
                if (mService != null && serviceChanged)
                {
                    // Removal passes the same instances that were added, including the two
                    // adapters held in readonly fields, so the old service stops calling back into
                    // this wrapper.
                    mService.RemoveOnConnectionStateChangeListener(this);
                    mService.RemoveAirDataUserInterface(mAirDataUserInterface);
                    mService.RemoveWatchDataUserInterface(mWatchDataUserInterface);
                    mService.LocationSettings.RemoveListener(this);
                    mService.RemoveOnExtraBleEventListener(this);
                    mService.RemoveServiceLifecycleCallbacks(this);
                }

                // Assigned between removal and registration so that the Add calls below target the
                // new service and the Remove calls above targeted the old one.
                mService = value;

                // 新サービスのAdd
                if (serviceChanged)
                {
                    // The new value is dereferenced from here on whenever it differs from the
                    // previous one.
                    mLog.Debug("SyraZo", "new service initialize.");
                    mService.AddOnConnectionStateChangeListener(this);
                    mService.AddAirDataUserInterface(mAirDataUserInterface);
                    mService.AddWatchDataUserInterface(mWatchDataUserInterface);
                    mService.LocationSettings.AddListener(this);
                    mService.AddOnExtraBleEventListener(this);
                    mService.AddServiceLifecycleCallbacks(this);

                    // 外部公開ストックオブジェクトを新サービスに送る
                    foreach (var name in stockObjects.Keys)
                    {
                        // The copied objects are placed on the new service under their previous
                        // names; nothing here removes them from the old service.
                        mService.AddExternalObject(name, stockObjects[name]);
                    }
                }
            }
        }

        // private本体
        private GattClientService mService = null;
        private readonly AndroidLog mLog = new AndroidLog();

        /// <summary>
        /// Private, so Instance is the only object. The adapters are built here because they need
        /// this reference, and they live as long as the wrapper so the setter can later remove
        /// exactly the instances it added.
        /// </summary>
        private ServiceWrapper()
        {
            mAirDataUserInterface = new AirDataUserInterface(this);
            mWatchDataUserInterface = new WatchDataUserInterface(this);
        }

        /// <summary>
        /// WatchInfoのリストから指定Identifierに一致するものを返却する
        /// <para>一致するものがない場合、nullを返却します</para>
        /// <para>引数に指定できるのはタイムウォッチのみです</para>
        /// </summary>
        /// <param name="identifier">タイムウォッチのID</param>
        /// <returns>WatchInfo or null</returns>
        internal WatchInfo GetWatchInfo(string identifier)
        {
            // Reads Service, so a service must already be assigned. Returns the first entry whose
            // device address equals identifier; identifier must be non-null because Equals is
            // called on it.
            var watchInfoList = Service.AndUpdateWatchInfoList;
            foreach (var watchInfo in watchInfoList)
            {
                if (identifier.Equals(GetIdentifier(watchInfo)))
                {
                    return watchInfo;
                }
            }

            return null;
        }

        internal static string GetIdentifier(WatchInfo watchInfo)
        {
            // A null WatchInfo yields null instead of throwing, and so does a WatchInfo whose
            // Device is null.
            return watchInfo == null ? null : GetIdentifier(watchInfo.Device);
        }

        internal static string GetIdentifier(BluetoothDevice device)
        {
            // The identifier used throughout this file is the Bluetooth device address string.
            return device == null ? null : device.Address;
        }

        // IServiceLifecycleCallbacks implements

        public void OnServiceDestroy(Android.App.Service service)
        {
            // Unlike the other callbacks, this one has no Forms initialization check and no
            // main-thread hop, so subscribers run synchronously on the thread that calls it.
            Log.Debug("SyraZo", $"OnServiceDestroy {service.GetHashCode()}");
            OnServiceDestroyEvent(this, new EventArgs());
        }

        // Delegate implements

        internal event EventHandler OnServiceDestroyEvent = delegate { };

        // IOnConnectionStateChangeListener implements

        public void OnBluetoothStateChange(int state)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            // Callbacks that arrive before Xamarin.Forms is initialized are dropped, not queued.
            // Later ones are posted asynchronously to the main thread, so this method returns
            // before any subscriber runs.
            Device.BeginInvokeOnMainThread(() => {
                OnBluetoothStateChangeEvent(state);
            });
        }
        /// <summary>
        /// Every event starts with an empty delegate, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        internal event OnBluetoothStateChange OnBluetoothStateChangeEvent = delegate { };

        // IOnConnectionStateChangeListener implements

        public void OnConnectionStateChange(OnConnectionStateChangeListenerConnectionStateChangeArgs args)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            // Uses the same guard and main-thread hand-off as OnBluetoothStateChange; subscribers
            // therefore always run on the UI thread.
            Device.BeginInvokeOnMainThread(() => {
                OnConnectionStateChangeEvent(args);
            });
        }
        internal event OnConnectionStateChange OnConnectionStateChangeEvent = delegate { };

        public void OnChangedAdvertiseState(WatchInfo watchInfo)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            Device.BeginInvokeOnMainThread(() => {
                // Raises OnChangedAdvertiseStateEvent on the UI thread with the watchInfo passed
                // to the callback.
                OnChangedAdvertiseStateEvent(watchInfo);
            });
        }

        internal event OnChangedAdvertiseState OnChangedAdvertiseStateEvent = delegate { };

        // LocationSettings.IOnStateChangeListener

        public void OnSettingsStateChange(bool enable)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            Device.BeginInvokeOnMainThread(() => {
                // Raises OnLocationSettingsStateChangeEvent on the UI thread with the enable value
                // passed to the callback.
                OnLocationSettingsStateChangeEvent(enable);
            });
        }
        internal event OnLocationSettingsStateChange OnLocationSettingsStateChangeEvent = delegate { };

        // IOnExtraBleEventListener implements

        public void OnUpdateTimeConnectionLogHistory(BluetoothDevice device, IList<Java.Util.Calendar> history, int wfsBlefKindsOfConnection, bool isNewConnect)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            Device.BeginInvokeOnMainThread(() => {
                // The lambda captures all four arguments, so subscribers receive them exactly as
                // the callback received them, only later and on the UI thread.
                OnUpdateTimeConnectionLogHistoryEvent(device, history, wfsBlefKindsOfConnection, isNewConnect);
            });
        }

        internal event OnUpdateTimeConnectionLogHistory OnUpdateTimeConnectionLogHistoryEvent = delegate { };

        // IOnExtraBleEventListener implements

        public void OnFixedKindsOfConnection(BluetoothDevice device, Java.Util.Calendar utcTime, int wfsBlefKindsOfConnection, bool isNewConnect)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            Device.BeginInvokeOnMainThread(() => {
                // Raises OnFixedKindsOfConnectionEvent on the UI thread with the same four
                // arguments the callback received.
                OnFixedKindsOfConnectionEvent(device, utcTime, wfsBlefKindsOfConnection, isNewConnect);
            });
        }

        internal event OnFixedKindsOfConnection OnFixedKindsOfConnectionEvent = delegate { };

        // IOnExtraBleEventListener implements

        public void OnGtsUpdated(bool isUpdated)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            Device.BeginInvokeOnMainThread(() => {
                // Raises OnGtsUpdatedEvent, declared further below, on the UI thread.
                OnGtsUpdatedEvent(isUpdated);
            });
        }

        // IOnExtraBleEventListener implements

        public void OnAppTimeZoneChanged(OnExtraBleEventListenerChangeTimeZoneType type, CityInfo cityInfo)
        {
            // 呼び元が制御しきれないので初発以外のチェックを行う
            if (!Forms.IsInitialized) return;

            Device.BeginInvokeOnMainThread(() => {
                // Raises OnAppTimeZoneChangedEvent on the UI thread with the type and cityInfo
                // passed to the callback.
                OnAppTimeZoneChangedEvent(type, cityInfo);
            });
        }

        internal event OnGtsUpdated OnGtsUpdatedEvent = delegate { };

        internal event OnAppTimeZoneChanged OnAppTimeZoneChangedEvent = delegate { };

        /// <summary>
        /// Adapter registered through AddAirDataUserInterface. Each override keeps the Forms
        /// initialization guard and main-thread hop, then raises the matching air data event on the
        /// wrapper.
        /// </summary>
        private class AirDataUserInterface : GattClientService.AirDataUserInterfaceBase
        {
            private readonly ServiceWrapper mOuterClass;
            internal AirDataUserInterface(ServiceWrapper outerClass)
            {
                // The wrapper is held so that its events can be raised. C# lets a nested class
                // invoke a field-like event of its containing class directly.
                mOuterClass = outerClass;
            }

            // AirDataUserInterfaceBase implements

            public override void OnAirDataUpdateAsked(BluetoothDevice device, AirData.Type dataType)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // Raises the wrapper's OnAirDataUpdateAskedEvent on the UI thread.
                    mOuterClass.OnAirDataUpdateAskedEvent(device, dataType);
                });
            }
            public override void OnAirDataCannotUpdated(BluetoothDevice device, AirData.Type dataType, int reasonOnConvoy)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // reasonOnConvoy is passed through untouched; nothing in this file interprets
                    // it.
                    mOuterClass.OnAirDataCannotUpdatedEvent(device, dataType, reasonOnConvoy);
                });
            }
            public override void OnAirDataProgressUpdated(BluetoothDevice device, AirData.Type dataType, int progress, bool canceled)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // progress and canceled are forwarded as received; no range is checked here.
                    mOuterClass.OnAirDataProgressUpdatedEvent(device, dataType, progress, canceled);
                });
            }
            public override void OnAirDataUpdateCompleted(BluetoothDevice device, AirData.Type dataType, bool success)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // success is passed on to subscribers unchanged.
                    mOuterClass.OnAirDataUpdateCompletedEvent(device, dataType, success);
                });
            }
        }

        /// <summary>
        /// Kept in a field so the Service setter can add and later remove this exact instance.
        /// </summary>
        private readonly AirDataUserInterface mAirDataUserInterface;

        /// <summary>
        /// The four air data events are raised only from AirDataUserInterface, never directly by
        /// the wrapper's own methods.
        /// </summary>
        internal event OnAirDataUpdateAsked OnAirDataUpdateAskedEvent = delegate { };
        internal event OnAirDataCannotUpdated OnAirDataCannotUpdatedEvent = delegate { };
        internal event OnAirDataProgressUpdated OnAirDataProgressUpdatedEvent = delegate { };
        internal event OnAirDataUpdateCompleted OnAirDataUpdateCompletedEvent = delegate { };

        /// <summary>
        /// Adapter registered through AddWatchDataUserInterface. It follows the same pattern as
        /// AirDataUserInterface and raises the wrapper's watch data events on the main thread.
        /// </summary>
        private class WatchDataUserInterface : GattClientService.WatchDataUserInterfaceBase
        {
            private readonly ServiceWrapper mOuterClass;
            internal WatchDataUserInterface(ServiceWrapper outerClass)
            {
                // The wrapper is held so that its watch data events can be raised.
                mOuterClass = outerClass;
            }

            // WatchDataUserInterface implements

            public override void OnWatchDataTransmitAsked(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // Raises OnWatchDataTransmitAskedEvent on the UI thread with the device and
                    // data type.
                    mOuterClass.OnWatchDataTransmitAskedEvent(device, watchDataType);
                });
            }
            public override void OnWatchDataTransmitProgressUpdated(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType, int progress, bool canceled)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // progress and canceled are forwarded as received, with no range check.
                    mOuterClass.OnWatchDataTransmitProgressUpdatedEvent(device, watchDataType, progress, canceled);
                });
            }
            public override void OnWatchDataTransmitCompleted(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType, bool success, bool showPopup, int reasonOnConvoy, byte[] data)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // All six arguments, including the data byte array, are handed to subscribers
                    // as received.
                    mOuterClass.OnWatchDataTransmitCompletedEvent(device, watchDataType, success, showPopup, reasonOnConvoy, data);
                });
            }
            public override void OnWatchDataDeleteCompleted(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType, bool success, int reasonOnConvoy)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // Raises OnWatchDataDeleteCompletedEvent with the success flag and
                    // reasonOnConvoy, unchanged.
                    mOuterClass.OnWatchDataDeleteCompletedEvent(device, watchDataType, success, reasonOnConvoy);
                });
            }
            public override void OnWatchDataTransmitNoData(BluetoothDevice device, Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType watchDataType)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // Raises OnWatchDataTransmitNoDataEvent with the device and the data type that
                    // had no data.
                    mOuterClass.OnWatchDataTransmitNoDataEvent(device, watchDataType);
                });
            }
            public override void OnLogHeaderDataReceived(BluetoothDevice device, IList<GattClientService.WatchDataUserInterfaceBase.LogHeaderDataInfo> logHeaderDataList)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // The header list is passed on as received; nothing here filters or sorts it.
                    mOuterClass.OnLogHeaderDataReceivedEvent(device, logHeaderDataList);
                });
            }
            public override void OnLogAndPointMemoryDataReceived(BluetoothDevice device, IList<GattClientService.WatchDataUserInterfaceBase.LogDataInfo> logDataList, IList<GattClientService.WatchDataUserInterfaceBase.PointMemoryDataInfo> pointMemoryDataList)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;

                Device.BeginInvokeOnMainThread(() => {
                    // Both lists are forwarded together in one event, in the order the callback
                    // received them.
                    mOuterClass.OnLogAndPointMemoryDataReceivedEvent(device, logDataList, pointMemoryDataList);
                });
            }
            public override void OnMissionLogReceived(BluetoothDevice device, sbyte commandId, Java.Util.Calendar endDateAndTime)
            {
                // 呼び元が制御しきれないので初発以外のチェックを行う
                if (!Forms.IsInitialized) return;
                
                Device.BeginInvokeOnMainThread(() => {
                    // commandId is a signed byte and is forwarded without any conversion.
                    mOuterClass.OnMissionLogReceivedEvent(device, commandId, endDateAndTime);
                });
            }
        }

        /// <summary>
        /// Kept in a field so the Service setter can remove the same instance it registered.
        /// </summary>
        private readonly WatchDataUserInterface mWatchDataUserInterface;

        /// <summary>
        /// The watch data events are raised only from WatchDataUserInterface.
        /// </summary>
        internal event OnWatchDataTransmitAsked OnWatchDataTransmitAskedEvent = delegate { };
        internal event OnWatchDataTransmitProgressUpdated OnWatchDataTransmitProgressUpdatedEvent = delegate { };
        internal event OnWatchDataTransmitCompleted OnWatchDataTransmitCompletedEvent = delegate { };
        internal event OnWatchDataDeleteCompleted OnWatchDataDeleteCompletedEvent = delegate { };
        internal event OnWatchDataTransmitNoData OnWatchDataTransmitNoDataEvent = delegate { };
        internal event OnLogHeaderDataReceived OnLogHeaderDataReceivedEvent = delegate { };
        internal event OnLogAndPointMemoryDataReceived OnLogAndPointMemoryDataReceivedEvent = delegate { };
        internal event OnMissionLogReceived OnMissionLogReceivedEvent = delegate { };
        internal event OnExternalObjectDisposing OnExternalObjectDisposingEvent = delegate { };
    }

    /// <summary>
    /// Registered through the assembly-level Dependency attribute, so Forms code can obtain it as
    /// IStatusData from DependencyService. Each query looks the watch up by address through the
    /// shared wrapper. An unknown or unpaired watch is treated as having no data: DateTime.MinValue
    /// for dates, an empty list, or false.
    /// </summary>
    public class AndroidStatusData : IStatusData
    {
        /**
         * Service取得はwrapperに定義されている能動的なアクセサを使用します
         */
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        public System.DateTime LastAdjustDate(string identifier)
        {
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            // Both conditions must hold; a watch that is known but not paired gives the same
            // result as an unknown one.
            if (watchInfo != null && watchInfo.IsPaired)
            {
                long time = watchInfo.GetTime(WatchInfo.TimeDataType.SetTimeLatest);
                // A stored time of zero or less is also returned as MinValue, so callers cannot
                // tell it apart from an unknown watch.
                if (time <= 0)
                {
                    return System.DateTime.MinValue;
                }
                Java.Util.Calendar localTime = Com.Dordario.Syrazo.Gts.TimeCorrectInfo.GetCommonCalendarUTC(time);
                // The stored value becomes a Java Calendar through GetCommonCalendarUTC, and
                // NativeConverter then turns that into a .NET DateTime.
                return NativeConverter.GetDateTime(localTime);
            }
            return System.DateTime.MinValue;
        }

        public System.DateTime LastChargeDate(string identifier)
        {
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null && watchInfo.IsPaired)
            {
                // Same flow as LastAdjustDate, but it reads a different TimeDataType slot.
                long time = watchInfo.GetTime(WatchInfo.TimeDataType.GetGoogleAnalyticsDataLatest);
                if (time <= 0)
                {
                    return System.DateTime.MinValue;
                }
                Java.Util.Calendar localTime = Com.Dordario.Syrazo.Gts.TimeCorrectInfo.GetCommonCalendarUTC(time);
                return NativeConverter.GetDateTime(localTime);
            }
            return System.DateTime.MinValue;
        }

        /// <summary>
        /// Builds one WatchStatus per database row for this device, from date key 0 up to today's
        /// key. Rows are added in the order the helper returns them. An unknown or unpaired watch
        /// gives an empty list, never null.
        /// </summary>
        public List<WatchStatus> WatchStatusList(string identifier)
        {
            List<WatchStatus> statusList = new List<WatchStatus>();
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null && watchInfo.IsPaired)
            {
                // Today comes from TimeCorrectInfo.Instance.CurrentTimeMillis, not DateTime.Now.
                // It is converted to a UTC calendar and reduced by GetDateFromTime to the date key
                // used as the upper bound.
                long time = Com.Dordario.Syrazo.Gts.TimeCorrectInfo.Instance.CurrentTimeMillis();
                Java.Util.Calendar utc = Com.Dordario.Syrazo.Gts.TimeCorrectInfo.GetCommonCalendarUTC(time);
                int today = WatchInfo.StatusInfo.GetDateFromTime(utc.TimeInMillis);
                Com.Dordario.Syrazo.Util.SyraZoDBHelper db = Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper;
                foreach (WatchInfo.StatusInfo list in db.GetWatchStatusList(watchInfo.Device, 0, today))
                {
                    // Merges the two set-time counts. A negative own count is replaced, not added
                    // to. For example, 3 and 2 give 5, while -1 and 2 give 2. When the other count
                    // is zero or less, the own count is kept as it is, even if negative.
                    int selfCount = list.SetTimeCount;
                    if (0 < list.SetTimeOtherBLECount)
                    {
                        if (selfCount < 0)
                        {
                            selfCount = list.SetTimeOtherBLECount;
                        } else
                        {
                            selfCount += list.SetTimeOtherBLECount;
                        }
                    }
                    // The merged count goes into SelfAdjust; ChargePower and Date are copied
                    // straight from the row.
                    statusList.Add(new WatchStatus
                    {
                        Date = list.Date,
                        SelfAdjust = selfCount,
                        SelfCharge = list.ChargePower
                    });
                }
            }
            return statusList;
        }

        /// <summary>
        /// Turns the DST history table into groups. A row whose first field is not blank starts a
        /// new group for that version. Any row with at least six fields adds one content entry to
        /// the current group. The group is stored in the result only when the next header arrives
        /// or the loop ends. The identifier argument does not take part in this.
        /// </summary>
        public List<SelfUpdateStatus> SelfUpdateStatusList(string identifier)
        {
            List<SelfUpdateStatus> statusList = new List<SelfUpdateStatus>();
            DstHistory db = DstHistory.LoadDstHistory(mServiceWrapper.Service);
            SelfUpdateStatus data = new SelfUpdateStatus();
            for (int n = 0; n < db.Size; n++)
            {
                string[] info = db.GetData(n);
                // バージョンヘッダならバージョンとリスト生成
                string version = info[0] == null ? "" : info[0].Trim();
                if (0 < version.Length)
                {
                    // The pending group is flushed only if it has a version, so the initial empty
                    // placeholder is never emitted.
                    if (data.Version != null)
                    {
                        statusList.Add(data);
                    }
                    data = new SelfUpdateStatus();
                    data.Version = version;
                    data.Contents = new List<SelfUpdateContent>();
                }
                // 通常行なら情報追加
                if (6 <= info.Length)
                {
                    // This also runs for a header row. For example, a row with version v2 and five
                    // more fields both starts group v2 and becomes its first content entry. Rows
                    // with fewer than six fields add no content.
                    SelfUpdateContent content = new SelfUpdateContent();
                    content.CityName = info[1].Trim();
                    content.CountryName = info[2].Trim();
                    content.TimeZoneBefore = info[3].Trim();
                    content.TimeZoneAfter = info[4].Trim();
                    content.SummerTime = info[5].Trim();
                    data.Contents.Add(content);
                }
            }
            // Flushes the last group, which no later header would otherwise close.
            if (data.Version != null)
            {
                statusList.Add(data);
            }
            return statusList;
        }

        /// <summary>
        /// Test data is loaded only for a known, paired watch. The loader gets the current service
        /// and the watch's device, and its result is returned.
        /// </summary>
        public bool ReplaceTestData(string identifier)
        {
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null && watchInfo.IsPaired)
            {
                return Com.Dordario.Syrazo.Analytics.WatchStatusTestDataLoader.Load(mServiceWrapper.Service, watchInfo.Device);
            }
            return false;
        }
    }

    /// <summary>
    /// A single shared instance with a private constructor. Conversion is delegated to the
    /// OnConvertGPSLatLngToChinaLatLng event.
    /// </summary>
    public class SyraZoApplicationApiImpl : SyraZoApplicationApi
    {
        public static SyraZoApplicationApiImpl Instance { get; } = new SyraZoApplicationApiImpl();

        private SyraZoApplicationApiImpl()
        {
        }

        /// SyraZoApplicationApi

        public override Android.Locations.Location ConvertGPSLatLngToChinaLatLng(Android.Locations.Location location)
        {
            // Copies the coordinates into a LatLng, asks the event for a converted value, and
            // writes that value back into the same Location object, which is then returned.
            var inputLatLng = new SyraZo.Native.LatLng { Latitude = location.Latitude, Longitude = location.Longitude };
            var convertedLatLng = OnConvertGPSLatLngToChinaLatLng(inputLatLng);

            location.Latitude = convertedLatLng.Latitude;
            location.Longitude = convertedLatLng.Longitude;
            return location;
        }

        /// <summary>
        /// For a multicast delegate, the return value comes from the last handler invoked. With no
        /// handler added, the initial delegate returns default(LatLng), so the location is set to
        /// latitude 0 and longitude 0.
        /// </summary>
        public event SyraZo.Native.ConvertGPSLatLngToChinaLatLng OnConvertGPSLatLngToChinaLatLng = delegate { return default(SyraZo.Native.LatLng); };
    }
}
