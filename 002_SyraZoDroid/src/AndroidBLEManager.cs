/*
 * Adapts the native GATT client service, reached through the shared ServiceWrapper singleton, to
 * the cross-platform IBLEManager interface and registers itself as its Xamarin.Forms dependency.
 * Requests from shared code identify a watch by string, are resolved to a WatchInfo and are passed
 * to the service. In the other direction, the constructor subscribes to the wrapper's native
 * callbacks and re-raises them as .NET events with converted arguments. The class keeps two pieces
 * of state. One is the tracked AndroidConnectingWatch, seeded from the service's connection device
 * at construction and kept in step by OnConnectionStateChange. The other is a scanning flag that
 * gates discovery events.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Util;
using SyraZo.Native;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Ble.Common;
using Com.Dordario.Syrazo.Util;
using Java.Lang;
using Java.Util;
using static SyraZo.Native.IBLEManager;
using NativeConnectionState = SyraZo.Native.ConnectionState;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidBLEManager))]
namespace SyraZo.Droid
{
    public class AndroidBLEManager : Java.Lang.Object, IBLEManager
    {
        /// <summary>
        /// Returns Enable when the adapter is on. When the adapter is off but the service's own
        /// check still reports Bluetooth enabled, it returns Reboot; otherwise it returns Disable.
        /// The adapter is checked first, so Reboot can only appear while the adapter reads as
        /// disabled.
        /// </summary>
        public BLEManagerState BLEManagerState
        {
            get
            {
                if (SyraZoUtil.GetBluetoothAdapter(mServiceWrapper.Service).IsEnabled)
                    return BLEManagerState.Enable;
                if (GattClientService.IsBluetoothEnabled(mServiceWrapper.Service))
                    return BLEManagerState.Reboot;
                return BLEManagerState.Disable;
            }
        }

        public NativeConnectionState ConnectionState
        {
            get
            {
                // Reads the live state from the service on every access and converts it to the
                // shared enum; nothing is cached.
                GattClientService.ConnectionState connectionState = mServiceWrapper.Service.GetConnectionState();
                return NativeConverter.GetConnectionState(connectionState);
            }
        }

        public ConnectingWatch ConnectingWatch
        {
            get
            {
                return mConnectingWatch;
            }
            // The setter casts, so only an AndroidConnectingWatch can be stored; any other
            // ConnectingWatch would throw InvalidCastException.
            private set
            {
                mConnectingWatch = (AndroidConnectingWatch)value;
            }
        }

        public List<RegisteredWatch> RegisteredWatches
        {
            get
            {
                // Builds a fresh list on each access, so callers can change it without affecting
                // the service.
                var list = new List<RegisteredWatch>();
                foreach (WatchInfo watchInfo in mServiceWrapper.Service.AndUpdateWatchInfoList)
                {
                    // Only paired entries are returned.
                    if (watchInfo.IsPaired)
                        list.Add(new AndroidRegisteredWatch(watchInfo.Device));
                }
                // Reversal happens after filtering. For a service order of A, B (unpaired), C, the
                // result is C, A.
                list.Reverse();
                return list;
            }
        }

        public bool EnabledWaitForConnection
        {
            get
            {
                // Passes straight through to the service; no copy of the flag is held here.
                return mServiceWrapper.Service.EnabledWaitForConnection;
            }
            set
            {
                mServiceWrapper.Service.EnabledWaitForConnection = value;
            }
        }

        public Java.Lang.Object FindExternalObject(string name)
        {
            // External objects are stored by name on the service rather than in this class; their
            // disposal is reported through OnExternalObjectDisposing.
            return mServiceWrapper.Service.GetExternalObject(name);
        }

        public void AddExternalObject(string name, Java.Lang.Object instance)
        {
            mServiceWrapper.Service.AddExternalObject(name, instance);
        }

        /// <summary>
        /// Every event starts with an empty handler, so raising it with no subscribers never meets
        /// a null delegate; the same holds for all the events below.
        /// </summary>
        public event EventHandler<OnExternalObjectDisposingEventArgs> OnExternalObjectDisposing = (e, a) => { };

        public event EventHandler<BLEManagerStateUpdateEventArgs> OnBLEManagerStateUpdated = (e, a) => { };

        public event EventHandler<WatchDiscoveredEventArgs> OnWatchDiscovered = (e, a) => { };

        public event EventHandler<ConnectionStateUpdateEventArgs> OnConnectionStateUpdated = (e, a) => { };

        public event EventHandler<ConnectionWaitedEventArgs> OnConnectionWaited = (e, a) => { };

        public event EventHandler<OnAirDataUpdateAskedEventArgs> OnAirDataUpdateAsked = (e, a) => { };

        public event EventHandler<OnAirDataCannotUpdatedEventArgs> OnAirDataCannotUpdated = (e, a) => { };

        public event EventHandler<OnAirDataWriteProgressUpdatedEventArgs> OnAirDataWriteProgressUpdated = (e, a) => { };

        public event EventHandler<OnAirDataUpdateCompletedEventArgs> OnAirDataUpdateCompleted = (e, a) => { };

        public event EventHandler<OnMissionStampUpdatedEventArgs> OnMissionStampUpdated = (e, a) => { };

        public event EventHandler<OnMisssionLogUpdatedEventArgs> OnMissionLogUpdated = (e, a) => { };

        /// <summary>
        /// Field initializers run before the constructor body, so the singleton is already
        /// available there. The Service it exposes may still be null, and the constructor only logs
        /// that case.
        /// </summary>
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;
        private readonly AirDataUserInterface mAirDataUserInterface;

        /// <summary>
        /// Set only by RequestReconnectRegisteredWatchesAndScanWatches and cleared by the other two
        /// reconnect requests; OnChangedAdvertiseState emits nothing while it is false.
        /// </summary>
        private bool mIsScanning = false;
        /// <summary>
        /// The watch whose connection is being followed, or null; OnConnectionStateChange replaces
        /// and clears it.
        /// </summary>
        private AndroidConnectingWatch mConnectingWatch = null;

        public AndroidBLEManager()
        {
            AndroidLog log = new AndroidLog();
            log.Debug("SyraZo", "AndroidBLEManager() [in]");

            if (mServiceWrapper.Service == null)
                log.Error("SyraZo", "AndroidBLEManager() Service is null.");
            else
            {
                BluetoothDevice device = mServiceWrapper.Service.ConnectionDevice;
                // When the service already has a connection device, a tracked watch is created and
                // immediately given the current state, so it does not start out with no state.
                if (device != null)
                {
                    mConnectingWatch = new AndroidConnectingWatch(device);
                    mConnectingWatch.OnConnectionStateUpdate(ConnectionState);
                }
            }

            // Must be created before the subscriptions below, because four of them bind to its
            // methods.
            mAirDataUserInterface = new AirDataUserInterface(this);
            // None of these subscriptions is removed in this class, so every constructed instance
            // keeps receiving the wrapper's callbacks.
            mServiceWrapper.OnBluetoothStateChangeEvent += new OnBluetoothStateChange(OnBluetoothStateChange);
            mServiceWrapper.OnConnectionStateChangeEvent += new OnConnectionStateChange(OnConnectionStateChange);
            mServiceWrapper.OnChangedAdvertiseStateEvent += new OnChangedAdvertiseState(OnChangedAdvertiseState);
            mServiceWrapper.OnAirDataUpdateAskedEvent += new OnAirDataUpdateAsked(mAirDataUserInterface.OnAirDataUpdateAsked);
            mServiceWrapper.OnAirDataCannotUpdatedEvent += new OnAirDataCannotUpdated(mAirDataUserInterface.OnAirDataCannotUpdated);
            mServiceWrapper.OnAirDataProgressUpdatedEvent += new OnAirDataProgressUpdated(mAirDataUserInterface.OnAirDataProgressUpdated);
            mServiceWrapper.OnAirDataUpdateCompletedEvent += new OnAirDataUpdateCompleted(mAirDataUserInterface.OnAirDataUpdateCompleted);
            mServiceWrapper.OnUpdateTimeConnectionLogHistoryEvent += new OnUpdateTimeConnectionLogHistory(OnUpdateTimeConnectionLogHistory);
            mServiceWrapper.OnFixedKindsOfConnectionEvent += new OnFixedKindsOfConnection(OnFixedKindsOfConnection);
            mServiceWrapper.OnExternalObjectDisposingEvent += new OnExternalObjectDisposing(OnExternalObjectDisposingEventHandler);
            mServiceWrapper.OnMissionLogReceivedEvent += new OnMissionLogReceived(OnMissionLogReceivedEvent);
        }

        /// <summary>
        /// Packs the wrapper's two-argument callback into event args, so shared code receives the
        /// name and the object being disposed.
        /// </summary>
        private void OnExternalObjectDisposingEventHandler(string name, Java.Lang.Object instance)
        {
            OnExternalObjectDisposing(this, new OnExternalObjectDisposingEventArgs()
                                            {
                                                Name = name,
                                                Instance = instance,
                                            });
        }

        private void OnMissionLogReceivedEvent(BluetoothDevice device, sbyte commandId, Calendar endDateAndTime)
        {
            // A null end time becomes DateTime.MinValue instead of being converted. The signed
            // byte is cast directly to MissionLogCommand, so any value passes through, including
            // one the enum does not name.
            OnMissionLogUpdated(this, new OnMisssionLogUpdatedEventArgs()
                                      {
                                          Watch = new Watch(device),
                                          Command = (MissionLogCommand)commandId,
                                          EndDateAndTime = endDateAndTime == null ? DateTime.MinValue
                                                                                  : NativeConverter.GetDateTime(endDateAndTime),
                                      });
        }

        public void RequestCancelReconnectRegisteredWatches()
        {
            // Clears the scanning flag, then asks the service to force-stop both scanning and
            // reconnection.
            mIsScanning = false;
            mServiceWrapper.Service.ForceStopScanAndReconnect();
        }

        public void RequestReconnectRegisteredWatches()
        {
            // Clearing the flag stops discovery events; a prior force stop is lifted before the
            // scan is stopped.
            mIsScanning = false;
            mServiceWrapper.Service.CancelForceStopScanAndReconnect();
            mServiceWrapper.Service.StopScan();
        }

        public void RequestReconnectRegisteredWatchesAndScanWatches()
        {
            // The flag must be set before the call below, otherwise OnChangedAdvertiseState
            // returns at once. With the flag set, subscribers get the current list of advertising
            // unpaired watches before the scan starts.
            mIsScanning = true;
            OnChangedAdvertiseState(null);
            mServiceWrapper.Service.CancelForceStopScanAndReconnect();
            mServiceWrapper.Service.StartScan();
        }

        public void ConnectWatch(string identifier)
        {
            // An identifier with no WatchInfo is ignored silently; the methods that follow use the
            // same lookup-or-ignore pattern.
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null)
                mServiceWrapper.Service.Connect(watchInfo.Device);
        }

        public void SetWaitForConnectionResult(string identifier, bool connect)
        {
            Log.Debug("SyraZo", "SetWaitForConnectionResult() identifier=" + identifier +
                                  ", connect=" + connect.ToString());
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null)
                mServiceWrapper.Service.SetWaitForConnectionResult(watchInfo.Device, connect);
        }

        public void SetAirDataUpdateAskResult(string identifier, AirData airData, bool update)
        {
            Log.Debug("SyraZo", "SetAirDataUpdateAskResult() identifier=" + identifier +
                                  ", airData=" + airData + ", update=" + update.ToString());
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            // The shared AirData value is converted to its native form before it is handed to the
            // service along with the update choice.
            if (watchInfo != null)
                mServiceWrapper.Service.NotifyAirDataUpdateAskResult(watchInfo.Device,
                                                                     NativeConverter.GetNativeAirData(airData),
                                                                     update);
        }

        public void CancelAirDataUpdate(string identifier, AirData airData)
        {
            WatchInfo watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null)
                mServiceWrapper.Service.NotifyAirDataUpdateCancelRequest(watchInfo.Device,
                                                                         NativeConverter.GetNativeAirData(airData));
        }

        /// <summary>
        /// Does not touch mConnectingWatch directly; the tracked watch is cleared later, when a
        /// Disconnected callback for that device arrives.
        /// </summary>
        public void DisconnectWatch()
        {
            mServiceWrapper.Service.DisconnectCompatible();
        }

        /// <summary>
        /// Returns the first paired watch whose identifier matches, or null when none matches; an
        /// unpaired entry with the same identifier is skipped.
        /// </summary>
        public RegisteredWatch GetRegisteredWatch(string identifier)
        {
            RegisteredWatch watch = null;
            foreach (WatchInfo watchInfo in mServiceWrapper.Service.AndUpdateWatchInfoList)
            {
                if (watchInfo.IsPaired &&
                    ServiceWrapper.GetIdentifier(watchInfo).Equals(identifier))
                {
                    watch = new AndroidRegisteredWatch(watchInfo.Device);
                    break;
                }
            }
            return watch;
        }

        /// <summary>
        /// The native state integer is not used; the event carries BLEManagerState recomputed from
        /// the adapter and the service at the time of the call.
        /// </summary>
        public void OnBluetoothStateChange(int state)
        {
            BLEManagerStateUpdateEventArgs args = new BLEManagerStateUpdateEventArgs();
            args.BLEManagerState = BLEManagerState;
            OnBLEManagerStateUpdated(this, args);
        }

        public void OnChangedAdvertiseState(WatchInfo changedWatchInfo)
        {
            // Nativeの状態を通知するのではなく、「スキャン開始」を指示したときのみ、スキャン中の状態を通知する。
            if (!mIsScanning) return;

            // The argument is ignored. Each call rebuilds the whole list of watches that are
            // advertising and not paired, which is why passing null works.
            WatchDiscoveredEventArgs args = new WatchDiscoveredEventArgs();
            var watches = new List<IWatch>();
            foreach (WatchInfo watchInfo in mServiceWrapper.Service.AndUpdateWatchInfoList)
            {
                if (watchInfo.IsAdvertising && !watchInfo.IsPaired)
                    watches.Add(new Watch(watchInfo));
            }
            args.Watches = watches;
            OnWatchDiscovered(this, args);
        }

        /// <summary>
        /// Keeps mConnectingWatch in step with native callbacks, then raises one event per call.
        /// Example: while tracking A, Connecting for B first tells A it is Disconnected and drops
        /// it, then starts tracking B with Connecting. Disconnected for B while tracking A leaves A
        /// untouched.
        /// </summary>
        public void OnConnectionStateChange(OnConnectionStateChangeListenerConnectionStateChangeArgs nativeArgs)
        {
            var state = NativeConverter.GetConnectionState(nativeArgs.MConnectionState);
            if (this.mConnectingWatch != null)
            {
                // Same device: the state is forwarded unchanged, including Disconnected.
                if (mConnectingWatch.Identifier.Equals(ServiceWrapper.GetIdentifier(nativeArgs.MDevice)))
                    this.mConnectingWatch.OnConnectionStateUpdate(state);
                else
                {
                    // A live state from a different device ends tracking of the old watch, which
                    // is told Disconnected first.
                    if (state != NativeConnectionState.Disconnected)
                    {
                        this.mConnectingWatch.OnConnectionStateUpdate(NativeConnectionState.Disconnected);
                        this.mConnectingWatch = null;
                    }
                }
            }
            // Runs after the identity check, so a Disconnected from the tracked device clears the
            // tracked watch, and a live state creates one when none is tracked.
            if (state == NativeConnectionState.Disconnected)
            {
                if (mConnectingWatch != null &&
                    mConnectingWatch.Identifier.Equals(ServiceWrapper.GetIdentifier(nativeArgs.MDevice)))
                    this.mConnectingWatch = null;
            }
            else if (mConnectingWatch == null)
            {
                mConnectingWatch = new AndroidConnectingWatch(nativeArgs.MDevice);
                mConnectingWatch.OnConnectionStateUpdate(state);
            }

            // A Connecting state flagged as waiting for connection raises OnConnectionWaited
            // instead of a state update, so subscribers get one event or the other, never both.
            if (state == NativeConnectionState.Connecting &&
                nativeArgs.MWaitForConnection)
            {
                ConnectionWaitedEventArgs args = new ConnectionWaitedEventArgs();
                args.Watch = new Watch(nativeArgs.MDevice);
                OnConnectionWaited(this, args);
            }
            else
            {
                ConnectionStateUpdateEventArgs args = new ConnectionStateUpdateEventArgs();
                args.Watch = new Watch(nativeArgs.MDevice);
                args.ConnectionState = state;
                // Only Connected carries a connection kind and the connected message. The kind is
                // built from the native kind value and the new-connection flag; every other state
                // reports Unknown.
                if (args.ConnectionState == NativeConnectionState.Connected)
                {
                    args.KindOfConnection = NativeConverter.GetKindOfConnection(nativeArgs.MWfsBlefKindsOfConnection,
                                                                                nativeArgs.MIsNewConnect);
                    args.ConnectedMessage = nativeArgs.MConnectedMessage;
                
                }
                else
                {
                    args.KindOfConnection = KindOfConnection.Unknown;
                }
                args.IsDisconnectedForUpdateWatchSoft = nativeArgs.MIsDisconnectedForUpdateWatchSoft;
                OnConnectionStateUpdated(this, args);

                // Logs the thread and culture that delivered the callback; this has no effect on
                // the event.
                System.Threading.Thread t = System.Threading.Thread.CurrentThread;
                Log.Debug("SyraZo", "CurrentThread.ManagedThreadId={0}", t.ManagedThreadId);
                Log.Debug("SyraZo", "CurrentThread.Name={0}", t.Name);
                Log.Debug("SyraZo", "CurrentThread.CurrentCulture.Name={0}", t.CurrentCulture.Name);
                Log.Debug("SyraZo", "CurrentThread.CurrentCulture.NativeName={0}", t.CurrentCulture.NativeName);
                Log.Debug("SyraZo", "CurrentThread.CurrentUICulture.Name={0}", t.CurrentUICulture.Name);
                Log.Debug("SyraZo", "CurrentThread.CurrentUICulture.NativeName={0}", t.CurrentUICulture.NativeName);
            }
        }

        public void OnUpdateTimeConnectionLogHistory(BluetoothDevice device, IList<Calendar> nativeHistory, int wfsBlefKindsOfConnection, bool isNewConnect)
        {
            Watch watch = new Watch(device);
            // Stamps are raised only when the model gate passes. Each Calendar is converted in
            // order, so the list keeps the length and order of nativeHistory.
            if (IsEnableOnMissionStampUpdated(watch.WatchModel, wfsBlefKindsOfConnection, isNewConnect))
            {
                var history = new List<DateTime>();
                foreach (var calendar in nativeHistory)
                {
                    var date = NativeConverter.GetDateTime(calendar);
                    history.Add(date);
                    Log.Debug("SyraZo", "MissionStampUpdated dateTime=" +
                        date.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                OnMissionStampUpdatedEventArgs args = new OnMissionStampUpdatedEventArgs();
                args.Watch = watch;
                args.StampList = history;
                args.KindOfConnection = NativeConverter.GetKindOfConnection(wfsBlefKindsOfConnection, isNewConnect);
                OnMissionStampUpdated(this, args);
            }
        }

        private void OnFixedKindsOfConnection(BluetoothDevice device, Calendar utcTime, int wfsBlefKindsOfConnection, bool isNewConnect)
        {
            // For the four listed models, the single UTC time is wrapped in a one-item list and
            // routed through the history handler, so it must still pass
            // IsEnableOnMissionStampUpdated. All other models are ignored here.
            switch (new Watch(device).WatchModel)
            {
                case WatchConstants.WatchModel.GrawaterVorg:
                case WatchConstants.WatchModel.GrawaterTarg:
                case WatchConstants.WatchModel.Gbdh1000:
                case WatchConstants.WatchModel.GwB5000:
                    List<Calendar> list = new List<Calendar>{ utcTime };
                    OnUpdateTimeConnectionLogHistory(device, list , wfsBlefKindsOfConnection, isNewConnect);
                    break;
            }
        }

        private static bool IsEnableOnMissionStampUpdated(WatchConstants.WatchModel watchModel, int wfsBlefKindsOfConnection, bool isNewConnect)
        {
            // PremiumMsgMudmaster always qualifies. The four models that OnFixedKindsOfConnection
            // handles qualify only when the kind value is 4 and the connection is not new: (4,
            // false) gives true, while (4, true) or (3, false) gives false. Every other model
            // returns false.
            switch (watchModel)
            {
                case WatchConstants.WatchModel.PremiumMsgMudmaster:
                    return true;

                case WatchConstants.WatchModel.GrawaterVorg:
                case WatchConstants.WatchModel.GrawaterTarg:
                case WatchConstants.WatchModel.Gbdh1000:
                case WatchConstants.WatchModel.GwB5000:
                    return wfsBlefKindsOfConnection == 4 && !isNewConnect;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Receives the native air-data callbacks and raises the owning manager's matching events.
        /// It converts the device to a Watch and the native type to the shared AirData value; being
        /// nested lets it invoke the outer class's events.
        /// </summary>
        private class AirDataUserInterface : GattClientService.AirDataUserInterfaceBase
        {
            private AndroidBLEManager mBLEManager;

            public AirDataUserInterface(AndroidBLEManager bleManager)
            {
                this.mBLEManager = bleManager;
            }

            public override void OnAirDataUpdateAsked(BluetoothDevice device, Com.Dordario.Syrazo.Airdata.AirData.Type dataType)
            {
                OnAirDataUpdateAskedEventArgs args = new OnAirDataUpdateAskedEventArgs();
                args.Watch = new Watch(device);
                args.AirData = NativeConverter.GetAirData(dataType);
                // The manager, not this helper, is passed as sender, so subscribers see the same
                // sender as for the manager's other events.
                mBLEManager.OnAirDataUpdateAsked(this.mBLEManager, args);
            }
            public override void OnAirDataCannotUpdated(BluetoothDevice device, Com.Dordario.Syrazo.Airdata.AirData.Type dataType, int reasonOnConvoy)
            {
                OnAirDataCannotUpdatedEventArgs args = new OnAirDataCannotUpdatedEventArgs();
                args.Watch = new Watch(device);
                args.AirData = NativeConverter.GetAirData(dataType);
                // The native reason integer is mapped to the shared reason by NativeConverter.
                args.Reason = NativeConverter.GetAirDataCannotUpdatedReason(reasonOnConvoy);
                mBLEManager.OnAirDataCannotUpdated(this.mBLEManager, args);
            }

            public override void OnAirDataProgressUpdated(BluetoothDevice device, Com.Dordario.Syrazo.Airdata.AirData.Type dataType, int progress, bool canceled)
            {
                OnAirDataWriteProgressUpdatedEventArgs args = new OnAirDataWriteProgressUpdatedEventArgs();
                args.Watch = new Watch(device);
                args.AirData = NativeConverter.GetAirData(dataType);

                // Cancellation takes precedence over progress. (55, canceled) gives Canceled,
                // (100, not canceled) gives Completed and (55, not canceled) gives Writing; the
                // raw progress is copied in every case.
                if (canceled)
                    args.ProgressState = AirDataWriteProgressState.Canceled;
                else if (progress >= 100)
                    args.ProgressState = AirDataWriteProgressState.Completed;
                else
                    args.ProgressState = AirDataWriteProgressState.Writing;
                args.Progress = (uint)progress;

                mBLEManager.OnAirDataWriteProgressUpdated(this.mBLEManager, args);
            }

            public override void OnAirDataUpdateCompleted(BluetoothDevice device, Com.Dordario.Syrazo.Airdata.AirData.Type dataType, bool success)
            {
                OnAirDataUpdateCompletedEventArgs args = new OnAirDataUpdateCompletedEventArgs();
                args.Watch = new Watch(device);
                args.AirData = NativeConverter.GetAirData(dataType);
                args.Success = success;

                mBLEManager.OnAirDataUpdateCompleted(this.mBLEManager, args);
            }
        }
    }
}
