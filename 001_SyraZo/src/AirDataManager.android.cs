/*
 * Wraps a platform implementation of IAirDataManager in one shared instance and forwards every
 * property and call to it. The implementation is resolved once from the Xamarin.Forms
 * DependencyService when the static Instance is first built, so it must be registered before
 * Instance is first read. The constructor re-raises the implementation's OnDataUpdated event with
 * this wrapper as sender. The wrapper holds no state except that reference, and its two obsolete
 * members do no work.
 */
using System;
using System.Collections.Generic;
using SyraZo.Internal;
using SyraZo.Native;
using Xamarin.Forms;

namespace SyraZo
{
    /// <summary>
    /// 最新データを自動でダウンロード&イベント通知を行う
    /// </summary>
    public class AirDataManager
    {
        /// <summary>
        /// エアデータ更新サーバー
        /// </summary>
        public AirDataServer AirDataServer
        {
            get
            {
                return mAirDataManager.AirDataServer;
            }
            set
            {
                // The value goes straight through and no copy is kept here, so the implementation
                // alone decides what changing the server means.
                mAirDataManager.AirDataServer = value;
            }
        }

        /// <summary>
        /// テストサーバを利用するかどうか
        /// </summary>
        public bool UseTestServer
        {
            get
            {
                return mAirDataManager.UseTestServer;
            }
            set
            {
                // Also passed through unchanged, so reading it back returns whatever the
                // implementation stores.
                mAirDataManager.UseTestServer = value;
            }
        }

        /// <summary>
        /// バックグラウンドでの自動更新要求（イベント``OnAirDataUpdateRequested``の通知）をするかどうか
        /// </summary>
        public bool EnabledAutoUpdate
        {
            get
            {
                return mAirDataManager.EnabledAutoUpdate;
            }
            set
            {
                // Turning this on or off is handled by the implementation, which also computes
                // NextAutoUpdateTime.
                mAirDataManager.EnabledAutoUpdate = value;
            }
        }

        /// <summary>
        /// バックグラウンドでの自動更新要求（イベント``OnAirDataUpdateRequested``の通知）の次回通知時刻
        /// </summary>
		public DateTime NextAutoUpdateTime
        {
            get
            {
                // Read-only here: the time comes from the implementation and there is no setter to
                // change it through this wrapper.
                return mAirDataManager.NextAutoUpdateTime;
            }
        }

        /// <summary>
        /// 付属データスロットへのライン書き込みの最低間隔
        /// </summary>
        public uint WriteConvoyDataInterval
        {
            get { return mAirDataManager.WriteConvoyDataInterval; }
            set { mAirDataManager.WriteConvoyDataInterval = value; }
        }

        /// <summary>
        /// データが更新された際の通知イベント
        /// </summary>
        public event EventHandler<AirDataUpdateEventArgs> OnDataUpdated = delegate { };

        /// <summary>
        /// DSTルールバージョンの保存ファイル名
        /// </summary>
        public const string DstRuleVersionFileName = "dst_version.txt";

        /// <summary>
        /// Set once in the constructor and never replaced; every member of this class delegates to
        /// it.
        /// </summary>
        private readonly IAirDataManager mAirDataManager;

        /// <summary>
        /// AirDataManager(Singleton)
        /// </summary>
        public static AirDataManager Instance { get; } = new AirDataManager();

        /// <summary>
        /// Private, so the only instance is the one created for Instance.
        /// </summary>
        private AirDataManager()
        {
            mAirDataManager = DependencyService.Get<IAirDataManager>();
            // Re-raises with this as sender; since OnDataUpdated starts with an empty delegate,
            // raising it never fails when nobody has subscribed.
            mAirDataManager.OnDataUpdated += (sender, args) => OnDataUpdated(this, args);
        }

        /// <summary>
        /// AirData更新スタート
        /// </summary>
        public void StartUpdate()
        {
            mAirDataManager.StartUpdate();
        }

        /// <summary>
        /// 指定したAirData更新スタート
        /// </summary>
        /// <param name="airDatas">更新対象</param>
        public void StartUpdate(HashSet<AirData> airDatas)
        {
            // The set is handed over as given; which entries are downloaded is decided by the
            // implementation.
            mAirDataManager.StartUpdate(airDatas);
        }

        /// <summary>
        /// 取得可能なバージョン情報一覧
        /// </summary>
        /// <returns></returns>
        public List<AirDataVersionInfo> GetVersionInfoList(AirData airData, WatchConstants.WatchModel watchModel)
        {
            // The list comes from the implementation unchanged, for the given data kind and watch
            // model.
            return mAirDataManager.GetVersionInfoList(airData, watchModel);
        }

        /// <summary>
        /// ダウンロードと更新書き込みの自動実行の可否
        /// </summary>
        /// <param name="airData"></param>
        /// <param name="watchModel"></param>
        [Obsolete("削除予定", false)]
        public bool GetEnabledUpdateAndWrite(AirData airData, WatchConstants.WatchModel watchModel)
        {
            // Returns false whatever the arguments.
            return false;
        }

        /// <summary>
        /// ダウンロード&更新書き込みの自動実行可否を設定
        /// </summary>
        /// <param name="airData"></param>
        /// <param name="watchModel"></param>
        /// <param name="enabled"></param>
        [Obsolete("削除予定", false)]
        public void SetEnabledUpdateAndWrite(AirData airData, WatchConstants.WatchModel watchModel, bool enabled)
        {
        }
        
        /// <summary>
        /// ダウンロード済みのデータを削除する
        /// </summary>
        /// <param name="airData">削除対象AirData</param>
        /// <param name="watchModel">削除対象WatchModel</param>
        public void DeleteDownloadData(AirData airData, WatchConstants.WatchModel watchModel)
        {
            // Deletion is done entirely by the implementation for the given data kind and watch
            // model.
            mAirDataManager.DeleteDownloadData(airData, watchModel);
        }
    }
}
