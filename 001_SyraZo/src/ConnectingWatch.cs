/*
 * Base class for a watch while it is connected over BLE. Subclasses supply the GATT reads and
 * writes and the state the watch reports, and this class keeps the world-time city history and
 * raises the battery and signal notices. The city history and the battery notice times live in
 * SyraZoProperties, keyed by Identifier, so Identifier must be usable before either is touched.
 * EnableSaveData gates every write from here back to that store; when it is false, updates are
 * still computed but then dropped. Both history methods keep one ordering rule: favorites stay in
 * a leading run, and the other cities follow, newest first.
 */
using System;
using System.Collections.Generic;
using SyraZo.Internal;
using SyraZo.Native;
using static SyraZo.WatchConstants;

namespace SyraZo
{
    /// <summary>
    /// 接続後の時計
    /// </summary>
    public abstract class ConnectingWatch : IWatch
    {
        /// <summary>
        /// Maximum number of entries kept in the world-time city history.
        /// </summary>
        private const int
            WTCityHistoriesSize = 6;

        /// <summary>
        /// 接続後　識別ID
        /// </summary>
        public abstract string Identifier { get; }
        public abstract WatchModel WatchModel { get; }
        public abstract string ModelName { get; }

        // 時計からの返却されるデータを取得
        // Update Characteristic	：READ指定を行って値が返ってくる場合に通知される
        // CCC                      ：Notify指定を行った場合に通知される
        public abstract event EventHandler<UpdatedResponseEventArgs> OnUpdatedResponse;

        // 時計へのデータ送信結果を取得
        public abstract event EventHandler<WriteResponseEventArgs> OnWriteResponse;

        // Descriptorへの書きこみ結果を取得
        public abstract event EventHandler<WriteResponseEventArgs> OnWriteCCCResponse;

        /// <summary>
        /// Starts with a no-op handler, so raising it in NotifyOnChangedRssiLevel works even with
        /// no subscribers.
        /// </summary>
        public event EventHandler OnChangedRssiLevel =
            (sender, e) => { };

        public abstract string NickName { get; set; }
        public abstract ConnectionState ConnectionState { get; }
        public abstract City HTCity { get; }
        public abstract City WTCity { get; }
        public abstract WT5CityInfo WT5CityInfo { get; }
        public abstract CityTimeInfo HTCityTimeInfo { get; }
        public abstract CityTimeInfo WTCityTimeInfo { get; }
        public abstract BatteryLevel BatteryLevel { get; }
        public abstract List<string> TimeAdjustmentHistories { get; }

        /// <summary>
        /// データ保存を有効にするか。
        /// <br/>※時計からの受信データの保存のこと。（Write系には無効。）
        /// </summary>
        internal bool EnableSaveData { get; set; } = true;

        /// <summary>
        /// Each get reads a fresh list from the store, so edits to the returned list only stick
        /// once it is assigned back through the private setter.
        /// </summary>
        public List<CityHistory> WTCityHistories
        {
            get => SyraZoProperties.GetWatchWTCityHistories(Identifier);
            // The write is skipped when EnableSaveData is false, so the next get returns the
            // previously stored list.
            private set
            {
                if (EnableSaveData)
                {
                    SyraZoProperties.SetWatchWTCityHistories(Identifier, value);
                }
            }
        }

        /// <summary>
        /// Stays at Level0 until a subclass reports a signal strength through
        /// NotifyOnChangedRssiLevel.
        /// </summary>
        public RssiLevel RssiLevel { get; private set; } = RssiLevel.Level0;
        public bool EnabledSwapHTWTCity => WatchUtils.IsEnabledSwapHTWTCity(HTCity, WTCity);

        /// <summary>
        /// Set-only hook with an empty body; unless a subclass overrides it, the value is
        /// discarded.
        /// </summary>
        public virtual bool EnableCheckConnectionProcess
        {
            set { }
        }

        /// <summary>
        /// Unpacks the payload's target and bytes and forwards them to the abstract byte-level
        /// write.
        /// </summary>
        public void WriteCharacteristic(IWatchData watchData)
        {
            WriteCharacteristic(watchData.Target, watchData.Value);
        }

        public abstract void ReadCharacteristic(GattTarget target, int unit = -1);
        public abstract void WriteCharacteristic(GattTarget target, byte[] value);
        public abstract void WriteEnabledCCCDescriptor(GattTarget target, bool enabled);
        public abstract void WriteLinkCheck();
        public abstract void WriteHTCityDstSetting(CityConstants.DstSetting dstSetting);
        public abstract void WriteWTCity(uint cityNo, CityConstants.DstSetting dstSetting);
        public abstract void WriteWT5City(WT5CityInfo wt5CityInfo);
        public abstract void WriteSwapHTWTCity();
        public abstract void WriteSwapHTWTCity(int wtCityNo);
        public abstract void KeepConnection();

        /// <summary>
        /// Moves the written city to its place in the history. An existing entry is taken out and
        /// reused with its Favorite flag; a new one starts as non-favorite. A favorite goes to the
        /// front, and a non-favorite goes right after the leading run of favorites. Example: with
        /// [A★, B★, C, D, E, F], writing new city G gives index 2, so the list becomes [A★, B★, G,
        /// C, D, E, F], and trimming drops F.
        /// </summary>
        public void UpdateWTCityHistoriesOnWrite(uint wtCityNo)
        {
            // Cities of any other type, DST cities included, are left out of the history.
            if (CityUtils.GetCityType(wtCityNo) != CityConstants.CityType.WTApp) // DSTも含めて、通常都市のみ履歴管理
                return;

            var list = WTCityHistories;
            var cityHistory = new CityHistory { CityNo = wtCityNo, Favorite = false };

            // 都市Noが一致するものがあるか
            foreach (var value in list)
            {
                // あったので元のものを削除
                if (value.CityNo == wtCityNo)
                {
                    // Keeps the stored entry so its Favorite flag survives the move; the immediate
                    // break is needed because the list was changed inside the foreach.
                    cityHistory = value;
                    list.Remove(value);
                    break;
                }
            }

            // 挿入位置決定。
            int index = 0;
            // For a favorite, index stays 0, which puts it at the front ahead of the other
            // favorites.
            if (!cityHistory.Favorite)
            {
                foreach (var value in list)
                {
                    if (value.Favorite == false)
                        break;

                    ++index;
                }
            }
            list.Insert(index, cityHistory);
            // GetRange keeps the first six entries and needs at least six entries after the
            // insert.
            WTCityHistories = list.GetRange(0, WTCityHistoriesSize);
        }

        /// <summary>
        /// Sets a city's favorite flag and places it right after the leading run of favorites,
        /// whatever the new flag is; cities not already in the history are ignored. Example: in
        /// [A★, B, C], making C a favorite first gives [A★, B], then C★ is inserted at index 1,
        /// giving [A★, C★, B]. The length does not change, so no trimming is needed.
        /// </summary>
        public void UpdateWTCityHistoriesOnFavorite(uint cityNo, bool favorite)
        {
            var list = WTCityHistories;

            // 都市Noが一致するものがあるか
            var found = false;
            foreach (var value in list)
            {
                // あったので削除
                if (value.CityNo == cityNo)
                {
                    // Breaking right after the remove ends the enumeration before the changed list
                    // is walked again.
                    found = true;
                    list.Remove(value);
                    break;
                }
            }
            // 履歴に追加できる状態になっていない場合は処理なし
            if(!found)
                return;

            // 履歴に追加

            var cityHistory = new CityHistory { CityNo = cityNo, Favorite = favorite };
            // 挿入位置決定。
            int index = 0;
            // index counts the leading favorites, and the new entry goes after them.
            foreach (var value in list)
            {
                if (value.Favorite == false)
                    break;
                ++index;
            }
            list.Insert(index, cityHistory);
            WTCityHistories = list;
        }

        /// <summary>
        /// BLE受信の強度通知
        /// </summary>
        /// <param name="rssi"></param>
        protected void NotifyOnChangedRssiLevel(int rssi)
        {
            // The level is stored before the event fires, so handlers that read RssiLevel see the
            // new value.
            RssiLevel = WatchUtils.GetRssiLevel(rssi);
            OnChangedRssiLevel(this, new EventArgs());
        }

        /// <summary>
        /// 電池不足通知を行う
        /// </summary>
        internal void NotifyBatteryChargeIfNeeded(KindOfConnection kindOfConnection)
        {
            // 未接続、または、FindMe接続時は処理をスキップ
            if (kindOfConnection == KindOfConnection.Unknown ||
                kindOfConnection == KindOfConnection.FindMe)
                return;

            // 電池不足通知
            string message = null;

            // Read once, so both branches test the same value.
            var batteryLevel = BatteryLevel;
            if (batteryLevel == BatteryLevel.Level5ChargeTry)
            {
                // 前回通知時刻と比較し、日にちが同じ場合は、通知しない
                var watchNotifyTimeBatteryChargeTry = SyraZoProperties.GetWatchNotifyTimeBatteryChargeTry(Identifier);
                // Each low level notifies at most once per UTC day. Try and Now keep separate
                // timestamps, so moving from one level to the other can notify twice in one day.
                if (LibraryUtils.IsTodayOnUTC(watchNotifyTimeBatteryChargeTry))
                {
                    Log.Debug(Library.TAG, "Cancel battery charge try notify, requested on same day.");
                    return;
                }

                // With saving off, the time is not recorded, so the same-day check keeps comparing
                // against the last stored time.
                if (EnableSaveData)
                {
                    SyraZoProperties.SetWatchNotifyTimeBatteryChargeTry(Identifier, LibraryUtils.UTCTime);
                }

                message = Resx.SyraZoResources.lib_the_battery_level_in;
            }
            else if (batteryLevel == BatteryLevel.Level5ChargeNow)
            {
                // 前回通知時刻と比較し、日にちが同じ場合は、通知しない
                var watchNotifyTimeBatteryChargeNow = SyraZoProperties.GetWatchNotifyTimeBatteryChargeNow(Identifier);
                if (LibraryUtils.IsTodayOnUTC(watchNotifyTimeBatteryChargeNow))
                {
                    Log.Debug(Library.TAG, "Cancel battery charge now notify, requested on same day.");
                    return;
                }

                if (EnableSaveData)
                {
                    SyraZoProperties.SetWatchNotifyTimeBatteryChargeNow(Identifier, LibraryUtils.UTCTime);
                }

                message = Resx.SyraZoResources.lib_the_watch_has_only_a_slight;
            }
            // Battery levels other than the two low ones leave message null, and nothing is sent.
            if (message != null)
            {
                LibraryUtils.Instance.NotifyMessage(message, NotifyMessageType.BatteryCharge);
            }
        }
    }
}
