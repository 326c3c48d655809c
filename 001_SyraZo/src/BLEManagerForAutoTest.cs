/*
 * Implements IBLEManager without talking to a device, so that automated tests can drive connection
 * and registration state by hand. Tests call the AutoTest_ methods, which store the new state
 * first and then raise the matching interface event, so handlers read updated properties.
 * ConnectWatch and DisconnectWatch both go through AutoTest_Invoke_OnConnectionStateUpdated. That
 * method is the one place that replaces or clears the connecting watch, and it registers the watch
 * on a new or repeated connection. Registered watches sit in a private list. Each entry removes
 * itself when its OnWatchDeleted event fires, and every add or removal is reported through
 * BLEManager.Instance.
 */
using System;
using System.Collections.Generic;
using SyraZo.Internal;
using SyraZo.Native;
using Xamarin.Forms.Internals;

namespace SyraZo
{
    public class BLEManagerForAutoTest : IBLEManager
    {
        /// <summary>
        /// Starts as Enable and changes only through AutoTest_Invoke_OnBLEManagerStateUpdated.
        /// </summary>
        private BLEManagerState mBLEManagerState = BLEManagerState.Enable;
        public BLEManagerState BLEManagerState => mBLEManagerState;

        /// <summary>
        /// Changes only through AutoTest_Invoke_OnConnectionStateUpdated; it starts as
        /// Disconnected, which matches a null connecting watch.
        /// </summary>
        private ConnectionState mConnectionState = ConnectionState.Disconnected;
        public ConnectionState ConnectionState => mConnectionState;

        /// <summary>
        /// Null while disconnected, otherwise rebuilt on each connection-state update, so values
        /// set on it by the AutoTest_Set...OnCurrentConnectingWatch methods last only until the
        /// next update.
        /// </summary>
        private VirtualConnectingWatch mConnectingWatch = null;
        public ConnectingWatch ConnectingWatch => mConnectingWatch;

        private List<VirtualRegisteredWatch> mRegisteredWatches = new List<VirtualRegisteredWatch>();
        /// <summary>
        /// Returns a fresh copy on each read, so callers that add or remove items do not touch the
        /// internal list.
        /// </summary>
        public List<RegisteredWatch> RegisteredWatches => new List<RegisteredWatch>(mRegisteredWatches);

        /// <summary>
        /// Model given to every watch this class creates on connect or auto-registration; set it
        /// with AutoTest_SetConnectWatchModel before connecting, otherwise Unknown is used.
        /// </summary>
        private WatchConstants.WatchModel mConnectingWatchModel = WatchConstants.WatchModel.Unknown; 

        #region IBLEManager API

        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers does not
        /// throw a NullReferenceException.
        /// </summary>
        public event EventHandler<BLEManagerStateUpdateEventArgs> OnBLEManagerStateUpdated = delegate { };
        public event EventHandler<WatchDiscoveredEventArgs> OnWatchDiscovered = delegate { };
        public event EventHandler<ConnectionStateUpdateEventArgs> OnConnectionStateUpdated = delegate { };
        public event EventHandler<ConnectionWaitedEventArgs> OnConnectionWaited = delegate { };

        public event EventHandler<OnAirDataUpdateAskedEventArgs> OnAirDataUpdateAsked = delegate { };
        public event EventHandler<OnAirDataCannotUpdatedEventArgs> OnAirDataCannotUpdated = delegate { };
        public event EventHandler<OnAirDataWriteProgressUpdatedEventArgs> OnAirDataWriteProgressUpdated = delegate { };
        public event EventHandler<OnAirDataUpdateCompletedEventArgs> OnAirDataUpdateCompleted = delegate { };

        public event EventHandler<OnMissionStampUpdatedEventArgs> OnMissionStampUpdated = delegate { };
        public event EventHandler<OnMisssionLogUpdatedEventArgs> OnMissionLogUpdated = delegate { };

        /// <summary>
        /// Always reads false and ignores writes, so this manager never waits for connections.
        /// </summary>
        public bool EnabledWaitForConnection { get => false; set { } }

        /// <summary>
        /// Has no effect here, like the other request and result methods below; tests change state
        /// through the AutoTest_ methods instead.
        /// </summary>
        public void RequestCancelReconnectRegisteredWatches()
        {
        }

        public void RequestReconnectRegisteredWatches()
        {
        }

        public void RequestReconnectRegisteredWatchesAndScanWatches()
        {
        }

        public void ConnectWatch(string identifier)
        {
            // A call while a watch is connecting or connected is ignored, so switching to another
            // identifier needs a DisconnectWatch first.
            if (mConnectingWatch == null)
            {
                ConnectionStateUpdateEventArgs e = new ConnectionStateUpdateEventArgs();
                // The invoke method builds the stored ConnectingWatch anew from this identifier,
                // so it is a different object from the one sent to handlers.
                e.Watch = new VirtualConnectingWatch(identifier, mConnectingWatchModel);
                e.ConnectionState = ConnectionState.Connecting;
                AutoTest_Invoke_OnConnectionStateUpdated(e);
            }
        }

        public void SetWaitForConnectionResult(string identifier, bool connect)
        {
        }

        public void SetAirDataUpdateAskResult(string identifier, AirData airData, bool update)
        {
        }

        public void CancelAirDataUpdate(string identifier, AirData airData)
        {
        }

        public void DisconnectWatch()
        {
            // Reads the field once into a local, because the invoke below sets the field to null.
            VirtualConnectingWatch watch = mConnectingWatch;
            if (watch != null)
            {
                ConnectionStateUpdateEventArgs e = new ConnectionStateUpdateEventArgs();
                e.Watch = watch;
                e.ConnectionState = ConnectionState.Disconnected;
                AutoTest_Invoke_OnConnectionStateUpdated(e);
            }
        }

        public RegisteredWatch GetRegisteredWatch(string identifier)
        {
            return GetVirtualRegisteredWatch(identifier);
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// Linear search with case-sensitive ordinal string equality; a null or unmatched
        /// identifier returns null.
        /// </summary>
        private VirtualRegisteredWatch GetVirtualRegisteredWatch(string identifier)
        {
            foreach (VirtualRegisteredWatch watch in mRegisteredWatches)
            {
                if (watch.Identifier.Equals(identifier))
                {
                    return watch;
                }
            }

            return null;
        }

        internal void AutoTest_SetConnectWatchModel(WatchConstants.WatchModel watchModel)
        {
            mConnectingWatchModel = watchModel;
        }

        /// <summary>
        /// 登録済機器の設定
        /// </summary>
        public void AutoTest_AddRegisteredWatch(string identifier, WatchConstants.WatchModel watchModel)
        {
            // An identifier already present keeps its original model, because watchModel is only
            // used when a new entry is created.
            VirtualRegisteredWatch watch = GetVirtualRegisteredWatch(identifier);
            if (watch == null)
            {
                watch = new VirtualRegisteredWatch(identifier, watchModel);
                mRegisteredWatches.Add(watch);
                BLEManager.Instance.InvokeOnWatchRegisteredUpdatedEvent(identifier, true);
                // The handler captures this watch and identifier, so deleting it removes exactly
                // this entry and reports it as no longer registered.
                watch.OnWatchDeleted += delegate 
                {
                    mRegisteredWatches.Remove(watch);
                    BLEManager.Instance.InvokeOnWatchRegisteredUpdatedEvent(identifier, false);
                };
            }

            // Runs for new and existing watches alike and puts this watch one above the highest
            // order among the others. Example: A, B and C hold 1, 2 and 3; adding A again gives
            // max(2, 3) + 1 = 4, so A becomes the latest. With no other watches the order is 1.
            uint maxOrder = 0;
            foreach (VirtualRegisteredWatch w in mRegisteredWatches)
            {
                if (!w.Identifier.Equals(identifier))
                {
                    maxOrder = Math.Max(maxOrder, w.ConnectedOrderImpl);
                }
            }
            watch.ConnectedOrderImpl = maxOrder + 1;
        }

        /// <summary>
        /// ダミー機器のGetする
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="watchModel"></param>
        /// <returns></returns>
        public IWatch AutoTest_GetVirtualWatch(string identifier, WatchConstants.WatchModel watchModel)
        {
            // Returns a new detached watch on each call; it is stored neither as the connecting
            // watch nor as a registered one.
            return new VirtualConnectingWatch(identifier, watchModel);
        }

        /// <summary>
        /// 接続中の機器に、結果を返すものを一括で設定する
        /// </summary>
        /// <param name="result"></param>
        public void AutoTest_SetAllGattResultOnCurrentConnectingWatch(WatchConstants.GattResult result)
        {
            // With no connecting watch, this setter and the next two do nothing.
            if (mConnectingWatch != null)
            {
                mConnectingWatch.GattResultForCallback = result;
            }
        }

        /// <summary>
        /// 接続中の機器に、電圧を設定する
        /// </summary>
        /// <param name="batteryLevel"></param>
        public void AutoTest_SetBatteryLevelOnCurrentConnectingWatch(WatchConstants.BatteryLevel batteryLevel)
        {
            if (mConnectingWatch != null)
            {
                mConnectingWatch.BatteryLevelImpl = batteryLevel;
            }
        }

        /// <summary>
        /// 接続中の機器に、現在日時補正履歴を設定する
        /// </summary>
        /// <param name="histories"></param>
        public void AutoTest_SetTimeAdjustmentHistoriesOnCurrentConnectingWatch(List<string> histories)
        {
            if (mConnectingWatch != null)
            {
                // Replaces the whole history; a null list throws from AddRange after the old
                // entries have already been cleared.
                mConnectingWatch.TimeAdjustmentHistoriesImpl.Clear();
                mConnectingWatch.TimeAdjustmentHistoriesImpl.AddRange(histories);
            }
        }


        /// <summary>
        /// 状態変化を通知する
        /// </summary>
        /// <param name="args"></param>
        public void AutoTest_Invoke_OnBLEManagerStateUpdated(BLEManagerStateUpdateEventArgs args)
        {
            mBLEManagerState = args.BLEManagerState;
            OnBLEManagerStateUpdated(this, args);
        }

        /// <summary>
        /// 機器が発見されたことを通知する
        /// </summary>
        /// <param name="args"></param>
        public void AutoTest_Invoke_OnWatchDiscovered(WatchDiscoveredEventArgs args)
        {
            OnWatchDiscovered(this, args);
        }

        /// <summary>
        /// 機器との接続状態の変化を通知する
        /// </summary>
        /// <param name="args"></param>
        public void AutoTest_Invoke_OnConnectionStateUpdated(ConnectionStateUpdateEventArgs args)
        {
            mConnectionState = args.ConnectionState;
            // Any state other than Disconnected builds a new connecting watch from
            // args.Watch.Identifier, so args.Watch must be non-null then, and values set earlier
            // by the AutoTest_Set...OnCurrentConnectingWatch methods are lost. Example: Connecting
            // followed by Connected creates two watches, so set Gatt results or battery level
            // after the Connected update.
            mConnectingWatch = args.ConnectionState == ConnectionState.Disconnected ? null : new VirtualConnectingWatch(args.Watch.Identifier, mConnectingWatchModel);
            if (mConnectingWatch != null)
            {
                mConnectingWatch.ConnectionStateImpl = args.ConnectionState;
            }

            // 新規接続・再接続の場合は、登録済機器に追加する（万が一の時の保険）
            if (args.ConnectionState == ConnectionState.Connected
                && (args.KindOfConnection == KindOfConnection.NewConnect || args.KindOfConnection == KindOfConnection.Reconnect))
            {
                // Through the re-add path in AutoTest_AddRegisteredWatch, a watch that is already
                // registered moves to the newest connected order instead of being duplicated.
                AutoTest_AddRegisteredWatch(args.Watch.Identifier, mConnectingWatchModel);
            }

            // Raised after registration, so a handler on a Connected NewConnect update already
            // finds the watch in RegisteredWatches.
            OnConnectionStateUpdated(this, args);
        }

        /// <summary>
        /// 機器における空間データの更新要求を通知する
        /// </summary>
        /// <param name="args"></param>
        public void AutoTest_Invoke_OnAirDataUpdateAsked(OnAirDataUpdateAskedEventArgs args)
        {
            // This method and the remaining air-data invoke methods only forward args to their
            // event and keep no state.
            OnAirDataUpdateAsked(this, args);
        }

        /// <summary>
        /// 機器に空間データを更新できないことを通知する
        /// </summary>
        /// <param name="args"></param>
        public void AutoTest_Invoke_OnAirDataCannotUpdated(OnAirDataCannotUpdatedEventArgs args)
        {
            OnAirDataCannotUpdated(this, args);
        }

        /// <summary>
        /// 空間データ書込み中の進捗状態の変化を通知する
        /// </summary>
        /// <param name="args"></param>
        public void AutoTest_Invoke_OnAirDataWriteProgressUpdated(OnAirDataWriteProgressUpdatedEventArgs args)
        {
            OnAirDataWriteProgressUpdated(this, args);
        }

        /// <summary>
        /// 機器における空間データの更新完了を通知する
        /// </summary>
        /// <param name="args"></param>
        public void AutoTest_Invoke_OnAirDataUpdateCompleted(OnAirDataUpdateCompletedEventArgs args)
        {
            OnAirDataUpdateCompleted(this, args);
        }

        #endregion
    }
}
