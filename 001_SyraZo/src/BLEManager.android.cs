/*
 * Puts one shared BLE facade in front of two interchangeable back ends: the platform IBLEManager
 * from DependencyService and a BLEManagerForAutoTest. The field mBLEManager points at whichever is
 * active; calls go to it, and the auto-test methods switch it. The constructor subscribes to both
 * back ends' events, but native events are forwarded only while the test back end is not active.
 * Native connection-state updates are also filtered for repeats, and they drive registration
 * events, battery checks and cleanup of data for watches no longer registered. Virtual watch mode
 * overrides the reported connection state and connecting watch without touching either back end.
 */
using System;
using System.Collections.Generic;
using SyraZo.Internal;
using SyraZo.Native;
using Xamarin.Forms;

namespace SyraZo
{
    /// <summary>
    /// BLE接続を管理するインターフェイス
    /// </summary>
    public class BLEManager
    {


        /// <summary>
        /// 仮想スマートウォッチId
        /// </summary>
        public const string VirtualWatchIdentifier = "virtual_watch_identifier";

        /// <summary>
        /// BLEマネージャの状態
        /// </summary>
        public BLEManagerState BLEManagerState
        {
            get
            {
                return mBLEManager.BLEManagerState;
            }
        }


		/// <summary>
		/// 接続状態
		/// </summary>
		public ConnectionState ConnectionState
        {
            get
            {
                // While a virtual watch exists, Connected is reported whatever state the active
                // back end holds.
                if (mVirtualConnectingWatch != null)
                {
                    return ConnectionState.Connected;
                }
                return mBLEManager.ConnectionState;
            }
        }

		/// <summary>
		/// 接続対象/接続中のウォッチ
		/// </summary>
		public ConnectingWatch ConnectingWatch
        {
            get
            {
                // The virtual watch takes precedence, so callers see it as the connected watch
                // during virtual mode.
                if (mVirtualConnectingWatch != null)
                {
                    return mVirtualConnectingWatch;
                }
                return mBLEManager.ConnectingWatch;
            }
        }

		/// <summary>
		/// 登録済みウォッチ
		/// </summary>
		public List<RegisteredWatch> RegisteredWatches
        {
            get { return mBLEManager.RegisteredWatches; }
        }

		/// <summary>
		/// 最後に接続したウォッチ
		/// </summary>
		public RegisteredWatch LastConnectedWatch
        {
            get
            {
                RegisteredWatch lastConnectedWatch = null;
                // Keeps the watch with the highest ConnectedOrderInternal; the test is strict, so
                // on a tie the earlier watch in the list wins. For example, orders 3, 7, 7 return
                // the first watch with 7. An empty list returns null.
                foreach (var watch in RegisteredWatches)
                {
                    if (lastConnectedWatch == null || lastConnectedWatch.ConnectedOrderInternal < watch.ConnectedOrderInternal)
                    {
                        lastConnectedWatch = watch;
                    }
                }
                return lastConnectedWatch;
            }
        }

        /// <summary>
        /// ウォッチへの接続が可能になるまで待機するか
        /// </summary>
        public bool EnabledWaitForConnection
        {
            get { return mBLEManager.EnabledWaitForConnection; }
            // The assigned value is discarded; EnabledWaitForConnectionForce is the property that
            // changes this flag.
            set
            {
                //上書きさせない
            }
        }

        /// <summary>
        /// ウォッチとの接続状態を監視して接続可能になるまで待機するか
        /// </summary>
        public bool EnabledWaitForConnectionForce
        {
            // Reads the same back-end flag as EnabledWaitForConnection, and its setter writes it.
            get { return mBLEManager.EnabledWaitForConnection; }
            set { mBLEManager.EnabledWaitForConnection = value; }
        }

        /// <summary>
        /// 接続を確立したデバイス
        /// </summary>
        public KindOfConnection KindOfConnection { get; private set; } = KindOfConnection.Unknown;

        #region イベント登録

        /// <summary>
        /// BLEマネージャの状態更新イベント
        /// </summary>
        public event EventHandler<BLEManagerStateUpdateEventArgs> OnBLEManagerStateUpdated = delegate { };

        /// <summary>
        /// BLE-CASIO製スマートウォッチの発見通知イベント
        /// </summary>
        public event EventHandler<WatchDiscoveredEventArgs> OnWatchDiscovered = delegate { };

        /// <summary>
        /// 登録済みウォッチの更新通知イベント
        /// </summary>
        public event EventHandler<WatchRegisteredUpdateEventArgs> OnWatchRegisteredUpdated = delegate { };

        /// <summary>
        /// 接続状態が変更されたイベント
        /// </summary>
        public event EventHandler<ConnectionStateUpdateEventArgs> OnConnectionStateUpdated = delegate { };

        /// <summary>
        /// ウォッチに接続が出来るまで待機するかの確認通知イベント
        /// </summary>
        public event EventHandler<ConnectionWaitedEventArgs> OnConnectionWaited = delegate { };
   		#endregion

		#region 付属データ用イベント登録
		/// <summary>
		/// 付属データ更新の確認イベント
		/// </summary>
		public event EventHandler<OnAirDataUpdateAskedEventArgs> OnAirDataUpdateAsked = delegate { };

		/// <summary>
		/// 付属データが更新できなかった通知
		/// </summary>
		public event EventHandler<OnAirDataCannotUpdatedEventArgs> OnAirDataCannotUpdated = delegate { };

		/// <summary>
		/// 付属データ書き込みの進捗更新通知
		/// </summary>
		public event EventHandler<OnAirDataWriteProgressUpdatedEventArgs> OnAirDataWriteProgressUpdated = delegate { };

		/// <summary>
		/// 付属データ更新完了通知
		/// </summary>
		public event EventHandler<OnAirDataUpdateCompletedEventArgs> OnAirDataUpdateCompleted = delegate { };

		/// <summary>
		/// ミッションスタンプ更新通知
		/// </summary>
		public event EventHandler<OnMissionStampUpdatedEventArgs> OnMissionStampUpdated = delegate { };

		/// <summary>
		/// ミッションログ更新通知
		/// </summary>
		public event EventHandler<OnMisssionLogUpdatedEventArgs> OnMissionLogUpdated = delegate { };


		#endregion

		/// <summary>
		/// BLE通信を管理するContext(Singleton)
		/// </summary>
		public static BLEManager Instance { get; } = new BLEManager();
        /// <summary>
        /// Platform back end, fixed for the life of the object.
        /// </summary>
        private readonly IBLEManager mNativeBLEManager;
        /// <summary>
        /// Test back end; always created, but it only receives calls once auto-test mode makes it
        /// active.
        /// </summary>
        private readonly BLEManagerForAutoTest mAutoTest_BLEManager;

        /// <summary>
        /// Active back end: native after construction, switched by the AutoTest_ methods.
        /// </summary>
        private IBLEManager mBLEManager;
        /// <summary>
        /// Non-null only during virtual watch mode.
        /// </summary>
        private VirtualConnectingWatch mVirtualConnectingWatch = null;
        /// <summary>
        /// Last connection state passed on from the native back end, used to drop repeats.
        /// </summary>
        private ConnectionState mLastCallbackedConnectionState = ConnectionState.Disconnected;

        /// <summary>
        /// Identifier of a watch first seen Connecting while not yet registered, kept until the
        /// next forwarded state.
        /// </summary>
        private string mNewRegisteredWatchIdentifier = null;

        private bool IsAutoTest
        {
            get
            {
                // Reference comparison, so it is true only while the test back end is the active
                // one.
                return (mBLEManager == mAutoTest_BLEManager);
            }
        }

        private BLEManager()
        {
            mNativeBLEManager = DependencyService.Get<IBLEManager>();

            mNativeBLEManager.OnBLEManagerStateUpdated += (sender, args) =>
            {
                // Native events are dropped in auto-test mode so subscribers see only the test
                // back end's events.
                if (IsAutoTest == false)
                    OnBLEManagerStateUpdated(this, args);
            };

            mNativeBLEManager.OnWatchDiscovered += (sender, args) =>
            {

                if (IsAutoTest == false)
                    OnWatchDiscovered(this, args);
            };

            // Seeded from the current native state, so a first update that repeats it is filtered
            // out.
            mLastCallbackedConnectionState = mNativeBLEManager.ConnectionState;
            mNativeBLEManager.OnConnectionStateUpdated += (sender, args) =>
            {
                if (IsAutoTest == false)
                {
                    // Forwards a new state, or a repeated Disconnected while waiting for
                    // connection is on. For example, Connected after Connected is dropped, but
                    // Disconnected after Disconnected passes when EnabledWaitForConnection is
                    // true.
                    if (args.ConnectionState != mLastCallbackedConnectionState ||
                        (EnabledWaitForConnection == true && args.ConnectionState == ConnectionState.Disconnected))
                    {
                        Log.Debug(Library.TAG, "BLEManager.OnConnectionStateUpdated state=" + args.ConnectionState);
                        mLastCallbackedConnectionState = args.ConnectionState;

                        // Updated only for updates that pass the filter, before subscribers are
                        // notified.
                        KindOfConnection = args.KindOfConnection;
                        if (args.ConnectionState == ConnectionState.Connecting)
                        {
                            // Callback for Registeringを呼ぶ場合がある。
                            // データベースに保存する前を想定しているので、データベース内に存在しないことを確認する。
                            mNewRegisteredWatchIdentifier = null == GetRegisteredWatch(args.Watch.Identifier) ?
                                       args.Watch.Identifier :
                                       null;
                        }
                        else if (mNewRegisteredWatchIdentifier != null)
                        {
                            // 保存済みの可能性を加味して確認する
                            if ((args.ConnectionState == ConnectionState.Connected ||
                                 args.ConnectionState == ConnectionState.Connecting) &&
                                GetRegisteredWatch(mNewRegisteredWatchIdentifier) != null)
                            {
                                // Reports registration only when the pending watch has reached
                                // Connected and now appears as registered.
                                InvokeOnWatchRegisteredUpdatedEvent(mNewRegisteredWatchIdentifier, true);
                            }
                            // Cleared even when no event fired, so registration is reported at
                            // most once for each Connecting.
                            mNewRegisteredWatchIdentifier = null;
                        }

                        if (args.ConnectionState == ConnectionState.Connected)
                        {
                            // Returns the virtual watch in virtual mode, so the battery check runs
                            // against it.
                            var watch = ConnectingWatch;
            
                            if (watch != null)
                            {
                                
                                // Models that use DigitalAttention check the battery through it;
                                // all others use the watch's own notification.
                                if (WatchUtils.IsUseDigitalAttention(watch.WatchModel))
                                {
                                    new DigitalAttention(watch.Identifier, args.KindOfConnection, true, true).CheckBattery();
                                }
                                else
                                {
                                    watch.NotifyBatteryChargeIfNeeded(args.KindOfConnection);
                                }
                            }
                        }
                        else if (args.ConnectionState == ConnectionState.Disconnected)
                        {		
                            // 登録解除されたウォッチのデータを削除する
                            if (GetRegisteredWatch(args.Watch.Identifier) == null)
                            {
                                Log.Debug(Library.TAG,
                                    "Removed watch:" + args.Watch.Identifier + " on disconnect. Delete PCL watch data.");
                                SyraZoProperties.DeleteWatchData(args.Watch.Identifier);
                                InvokeOnWatchRegisteredUpdatedEvent(args.Watch.Identifier, false);
                            }
                        }
                    

                        // Raised after the steps above, so KindOfConnection and any registration
                        // events are already updated when handlers run.
                        OnConnectionStateUpdated(this, args);
                    }
                }
            };

            mNativeBLEManager.OnConnectionWaited += (sender, args) =>
            {
                if (IsAutoTest == false)
                    OnConnectionWaited(this, args);
            };



            // Related watch settings
            mNativeBLEManager.OnAirDataUpdateAsked += (sender, args) =>
            {
                if (IsAutoTest == false)
                    OnAirDataUpdateAsked(this, args);
            };

            mNativeBLEManager.OnAirDataCannotUpdated += (sender, args) =>
            {
                if (IsAutoTest == false)
                    OnAirDataCannotUpdated(this, args);
            };

            mNativeBLEManager.OnAirDataWriteProgressUpdated += (sender, args) =>
            {
                if (IsAutoTest == false)
                    OnAirDataWriteProgressUpdated(this, args);
            };

            mNativeBLEManager.OnAirDataUpdateCompleted += (sender, args) =>
            {
                if (IsAutoTest == false)
                    OnAirDataUpdateCompleted(this, args);
            };

            // Common
            mNativeBLEManager.OnMissionStampUpdated += (sender, args) =>
            {
                if (IsAutoTest == false)
                {
                    OnMissionStampUpdated(this, args);
                }
            };

            mNativeBLEManager.OnMissionLogUpdated += (sender, args) =>
            {
                if (IsAutoTest == false)
                {
                    OnMissionLogUpdated(this, args);
                }
            };

            mAutoTest_BLEManager = new BLEManagerForAutoTest();
            // Test back-end events are forwarded with no IsAutoTest check, so they reach
            // subscribers whichever back end is active.
            mAutoTest_BLEManager.OnBLEManagerStateUpdated += (sender, args) => OnBLEManagerStateUpdated(this, args);
            mAutoTest_BLEManager.OnWatchDiscovered += (sender, args) => OnWatchDiscovered(this, args);
            mAutoTest_BLEManager.OnConnectionStateUpdated += (sender, args) => OnConnectionStateUpdated(this, args);
            mAutoTest_BLEManager.OnConnectionWaited += (sender, args) => OnConnectionWaited(this, args);
            mAutoTest_BLEManager.OnAirDataUpdateAsked += (sender, args) => OnAirDataUpdateAsked(this, args);
            mAutoTest_BLEManager.OnAirDataCannotUpdated += (sender, args) => OnAirDataCannotUpdated(this, args);
            mAutoTest_BLEManager.OnAirDataWriteProgressUpdated +=
                (sender, args) => OnAirDataWriteProgressUpdated(this, args);
            mAutoTest_BLEManager.OnAirDataUpdateCompleted += (sender, args) => OnAirDataUpdateCompleted(this, args);
            mAutoTest_BLEManager.OnMissionStampUpdated += (sender, args) => OnMissionStampUpdated(this, args);
            mAutoTest_BLEManager.OnMissionLogUpdated += (sender, args) => OnMissionLogUpdated(this, args);

            // Native becomes active only after every subscription is in place.
            mBLEManager = mNativeBLEManager;
        }

        /// <summary>
        /// 登録済みウォッチへの再接続キャンセルをリクエスト
        /// ``OnConnectionStateUpdated``で通知が飛んでくる
        /// </summary>
        public void RequestCancelReconnectRegisteredWatches()
        {
            // This request and the ones below go to the active back end, so in auto-test mode the
            // native manager never receives them.
            mBLEManager.RequestCancelReconnectRegisteredWatches();
        }


        /// <summary>
        /// 登録済みウォッチへの再接続をリクエスト
        /// ``OnConnectionStateUpdated``で通知が飛んでくる
        /// </summary>
        public void RequestReconnectRegisteredWatches()
        {
            mBLEManager.RequestReconnectRegisteredWatches();
        }


        /// <summary>
        /// ウォッチのスキャンをして、登録済みウォッチへの再接続をリクエスト
        /// ``OnConnectionStateUpdated``で通知が飛んでくる
        /// </summary>
        public void RequestReconnectRegisteredWatchesAndScanWatches()
        {
            mBLEManager.RequestReconnectRegisteredWatchesAndScanWatches();
        }


        /// <summary>
        /// 指定したウォッチに接続
        /// </summary>
        public void ConnectWatch(string identifier)
        {
            mBLEManager.ConnectWatch(identifier);
        }


        /// <summary>
        /// OnConnectionWaitedの受信に対する応答
        /// </summary>
        public void SetWaitForConnectionResult(string identifier, bool connect)
        {
            // The identifier should be the one carried by the OnConnectionWaited event being
            // answered.
            mBLEManager.SetWaitForConnectionResult(identifier, connect);
        }


        /// <summary>
        /// OnAirDataUpdateAskedの受信に対する応答
        /// </summary>
        public void SetAirDataUpdateAskResult(string identifier, AirData airData, bool update)
        {
            // Answers an OnAirDataUpdateAsked event for that watch and data kind.
            mBLEManager.SetAirDataUpdateAskResult(identifier, airData, update);
        }

        /// <summary>
        /// 付属データ同期キャンセル
        /// </summary>
        public void CancelAirDataUpdate(string identifier, AirData airData)
        {
            mBLEManager.CancelAirDataUpdate(identifier, airData);
        }
 
        /// <summary>
        /// 現在接続中のウォッチとの接続を切断
        /// ``OnConnectionStateUpdated``で通知が飛んでくる
        /// </summary>
        public void DisconnectWatch()
        {
            mBLEManager.DisconnectWatch();
        }


        /// <summary>
        /// 指定したIdentifierの登録済みウォッチを取得
        /// </summary>
        public RegisteredWatch GetRegisteredWatch(string identifier)
        {
            // Also used by the connection-state handling above, so registration checks query
            // whichever back end is active.
            return mBLEManager.GetRegisteredWatch(identifier);
        }

        internal void InvokeOnWatchRegisteredUpdatedEvent(string identifier, bool registered)
        {
            // Internal so other library code can raise the event, as the connection-state handler
            // does here.
            Log.Debug(Library.TAG, "InvokeOnWatchRegisteredUpdatedEvent() identifier=" + identifier + ", registered=" + registered);

            OnWatchRegisteredUpdated(this, new WatchRegisteredUpdateEventArgs()
            {
                Identifier = identifier,
                Registered = registered
            });
        }


        internal void StartVirtualWatchMode(WatchConstants.WatchModel watchModel)
        {
            // From here on ConnectionState reports Connected and ConnectingWatch returns this
            // object until StopVirtualWatchMode.
            mVirtualConnectingWatch = new VirtualConnectingWatch(VirtualWatchIdentifier, watchModel);
        }


        internal void StopVirtualWatchMode()
        {
            // Does nothing when virtual mode is off; otherwise closes the watch and clears it, so
            // the back end's values are reported again.
            if (mVirtualConnectingWatch != null)
            {
                mVirtualConnectingWatch.Close();
                mVirtualConnectingWatch = null;
            }
        }

        internal void AutoTest_StartAutoTestMode(WatchConstants.WatchModel watchModel)
        {
            // The model is set before the switch, so the test back end is configured by the time
            // calls reach it.
            mAutoTest_BLEManager.AutoTest_SetConnectWatchModel(watchModel);
            // IsAutoTest turns true, so native events stop reaching subscribers.
            mBLEManager = mAutoTest_BLEManager;
        }

        internal void AutoTest_StopAutoTestMode()
        {
            // Native events flow again; mLastCallbackedConnectionState still holds the state from
            // before test mode.
            mBLEManager = mNativeBLEManager;
        }

        public BLEManagerForAutoTest AutoTest_GetBLEManagerForAutoTest()
        {
            // Returned even when test mode is off, letting callers configure the test back end
            // before activating it.
            return mAutoTest_BLEManager;
        }
    }
}
