using System;
using System.Collections.Generic;

namespace SyraZo.Native
{   
    /// <summary>
    /// BLEManager Stateアップデートイベント引数
    /// </summary>
    public class BLEManagerStateUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// BLEManagerState [ android のみ ]
        /// </summary>
        public BLEManagerState BLEManagerState;
    }
    
    /// <summary>
    /// Watch検索情報更新イベント引数
    /// </summary>
    public class WatchDiscoveredEventArgs : EventArgs
    {
        /// <summary>
        /// 検出表示対象のWatchリスト
        /// </summary>
        public List<IWatch> Watches;
    }

    /// <summary>
    /// Watch登録状態更新イベント引数
    /// </summary>
    public class WatchRegisteredUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// 識別子
        /// </summary>
        public string Identifier;

        /// <summary>
        /// Watch登録状態のフラグ
        /// trueの場合は登録済。falseの場合は解除済
        /// </summary>
        public bool Registered;

        /// <summary>
        /// Fields are public and are filled in by the raiser after construction. Until then
        /// Identifier is null and Registered is false, so a handler cannot tell unset from
        /// unregistered.
        /// </summary>
        public WatchRegisteredUpdateEventArgs()
        {
        }
    }

    /// <summary>
    /// Watch接続通知イベント引数
    /// </summary>
    public class ConnectionStateUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 接続状態
        /// </summary>
        public ConnectionState ConnectionState;

        /// <summary>
        /// 接続経路
        /// </summary>
        public KindOfConnection KindOfConnection;

        /// <summary>
        /// 接続メッセージ
        /// </summary>
        public String ConnectedMessage;

        /// <summary>
        /// "ソフト確認・更新"実行によって切断した場合は true
        /// </summary>
        public Boolean IsDisconnectedForUpdateWatchSoft;
    }

    /// <summary>
    /// Watchへの操作時に接続できなかったことを通知するイベント引数
    /// </summary>
    public class ConnectionWaitedEventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;
    }

    /// <summary>
    /// AirData更新アクション要求
    /// [lib]更新実行時
    /// </summary>
    public class OnAirDataUpdateAskedEventArgs  : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// AirDataManager.StartUpdateAirDataの引数で渡したAirData
        /// </summary>
        public AirData AirData;
    }

    /// <summary>
    /// 時計へのAirData更新不可能通知
    /// [lib]時計、スマホの状態から転送不可能
    /// </summary>
    public class OnAirDataCannotUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// AirDataManager.StartUpdateAirDataの引数で渡したAirData
        /// </summary>
        public AirData AirData;

        /// <summary>
        /// 更新失敗理由
        /// </summary>
        public AirDataCannotUpdatedReason Reason;
    }

    /// <summary>
    /// AirDataの更新進捗イベント引数
    /// </summary>
    public class OnAirDataWriteProgressUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// AirDataManager.StartUpdateAirDataの引数で渡したAirData
        /// </summary>
        public AirData AirData;

        /// <summary>
        /// 進捗状態(書き込み中、ペアリングが必要 等)
        /// </summary>
        public AirDataWriteProgressState ProgressState;

        /// <summary>
        /// 転送率(%単位)
        /// </summary>
        public UInt32 Progress;
    }

    /// <summary>
    /// AirData更新完了イベント引数
    /// </summary>
    public class OnAirDataUpdateCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// AirDataManager.StartUpdateAirDataの引数で渡したAirData
        /// </summary>
        public AirData AirData;

        /// <summary>
        /// 処理成功か否か
        /// </summary>
        public Boolean Success;
    }

    /// <summary>
    /// ミッションスタンプ取得完了アクションイベント引数
    /// </summary>
    public class OnMissionStampUpdatedEventArgs : EventArgs
    { 
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// ミッションスタンプのリスト
        /// ※取得できていないミッションは1970年1月1日の値
        /// </summary>
        public List<DateTime> StampList;

        /// <summary>
        /// アトラクション実施時の接続種別
        /// </summary>
        public KindOfConnection KindOfConnection;
    }

    /// <summary>
    /// ミッションログ取得/送信 結果通知イベント引数
    /// </summary>
    public class OnMisssionLogUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 取得および送信コマンド
        /// </summary>
        public MissionLogCommand Command;

        /// <summary>
        /// 終了日時
        /// </summary>
        public DateTime EndDateAndTime;
    }

    /// <summary>
    /// 破棄要求アクションイベント引数
    /// </summary>
    public class OnExternalObjectDisposingEventArgs : EventArgs
    {
        /// <summary>
        /// 破棄対象の名称
        /// </summary>
        public String Name;

        /// <summary>
        /// 破棄対象のインスタンス
        /// </summary>
        public Object Instance;
    }

    /// <summary>
    /// 時計を探すアクションの引数
    /// </summary>
    public class FindMeInfo
    {
        /// <summary>
        /// 鳴動を停止するために使うタイトル（android用）
        /// </summary>
        public String Name;
        /// <summary>
        /// URL
        /// </summary>
        public String URL;
        /// <summary>
        /// 鳴動サウンド
        /// </summary>
        public FindMeSoundType SoundType;
    }

    /// <summary>
    /// リマインダ一覧受信通知イベント引数
    /// </summary>
    public class OnReminderSettingListResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 受信後に返却するリマインダリスト
        /// </summary>
        public List<ReminderData> ReminderList;
    }

    /// <summary>
    /// リマインダ設定通知イベント引数
    /// </summary>
    public class OnSendReminderSettingResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// リマインダ設定結果
        ///  true : リマインダ設定成功
        ///  false: リマインダ設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// ワールドタイム設定通知イベント引数
    /// </summary>
    public class OnSendWorldTimeSettingResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// ワールドタイム設定結果
        ///  true : ワールドタイム設定成功
        ///  false: ワールドタイム設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// UTCオフセットおよび サマータイム情報設定成否イベント引数
    /// </summary>
    public class OnSendHomeTimeDSTSettingResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// UTCオフセットおよび サマータイム情報設定結果
        ///  true : UTCオフセットおよび サマータイム情報設定成功
        ///  false: UTCオフセットおよび サマータイム情報設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// ライブラリ内でのタイムゾーン変更通知イベント引数
    /// </summary>
    public class OnTimeZoneChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 変更対象の都市種別
        /// </summary>
        public ChangeTimeZoneType Type;

        /// <summary>
        /// WatchCityNoの値で返却
        /// </summary>
        public uint CityNo;
    }
    
    /// <summary>
    /// プライバシー設定通知イベント引数
    /// </summary>
    public class OnPrivacySettingCompletedEventArgs : EventArgs
    { 
        /// <summary>
        /// 成否
        ///  true : プライバシー設定成功
        ///  false: プライバシー設定失敗
        /// </summary>
        public Boolean Success;

        /// <summary>
        /// プライバシー設定内容
        /// </summary>
        public PrivacySetting PrivacySetting;
    }

    /// <summary>
    /// 位置および高さ情報取得クラス
    /// </summary>
    public class LocationAndHeightInfo
    {
        /// <summary>
        /// 番号
        /// </summary>
        public int No;

        /// <summary>
        /// 取得時のイベント
        /// </summary>
        public int Event;

        /// <summary>
        /// 検出日時
        /// </summary>
        public DateTime DateTime;

        /// <summary>
        /// 緯度（度）（-90～90）
        /// </summary>
        public Double Latitude;

        /// <summary>
        /// 経度（度）（-180～180）
        /// </summary>
        public Double Longitude;

        /// <summary>
        /// ジオイド高（m）
        /// </summary>
        public Double GeoidHight;

        /// <summary>
        /// 標高（m）
        /// </summary>
        public Double Altitude;

        /// <summary>
        /// 取得時に時計が配置されているフロア
        /// </summary>
        public int Floor;

        /// <summary>
        /// 水平誤差（m）単位
        /// </summary>
        public Double HorizontalAccuracy;

        /// <summary>
        /// 垂直誤差（m）単位
        /// </summary>
        public Double VerticalAccuracy;

        /// <summary>
        /// 取得方式
        /// </summary>
        public String Provider;

        /// <summary>
        /// 端末でのreceiveTimeStamp
        /// </summary>
        public List<long> TimeStampList;

        /// <summary>
        /// Sequence番号
        /// </summary>
        public String Sequence;

        /// <summary>
        /// GPSデータ取得失敗原因
        /// 失敗した場合のみ値が入る
        /// </summary>
        public String FailReason;

        /// <summary>
        /// 取得時の時計の状態 (初期値 -1)
        /// </summary>
        public int WatchResult = -1;
    }

    /// <summary>
    /// 位置および高さ情報取得完了通知イベント引数
    /// </summary>
    public class OnGetLocationCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 取得結果
        /// true：取得完了
        /// false：取得失敗
        /// </summary>
        public Boolean Success;

        /// <summary>
        /// 時計からの取得失敗原因
        /// 失敗した場合のみ値が入る
        /// </summary>
        public String Reason;
    }

    /// <summary>
    /// 高度計の校正を行った結果を通知するイベント引数
    /// </summary>
    public class OnCorrectAltimeterCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 補正値の計算・時計への書き込み実行結果
        /// true:補正値の計算・時計への書き込み成功
        /// False:補正値の計算・時計への書き込み失敗
        /// </summary>
        public Boolean Success;
    }

    /// <summary>
    /// LocationManager Stateアップデートイベント引数
    /// </summary>
    public class LocationManagerStateUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// LocationManagerState
        /// </summary>
        public LocationManagerState LocationManagerState;
    }

    /// <summary>
    /// アプリ使用エリア情報取得通知イベント引数
    /// </summary>
    public class OnGetCountryCodeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 結果
        /// </summary>
        public CountryCode CountryCode;
    }

    /// <summary>
    /// プロフィール設定通知イベント引数
    /// </summary>
    public class OnSendProfileSettingResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// プロフィール設定結果
        ///  true : プロフィール設定成功
        ///  false: プロフィール設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// 度量設定通知イベント引数
    /// </summary>
    public class OnSendUnitSettingResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 度量設定結果
        ///  true : 度量設定成功
        ///  false: 度量設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// シリアル認証完了通知イベント引数
    /// </summary>
    public class OnAuthenticateFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// 認証を行ったWatchの識別子
        /// </summary>
        public String Identifier;

        /// <summary>
        /// シリアル認証の結果
        /// </summary>
        public PPLSerialStatus ResultStatus;

        /// <summary>
        /// シリアル認証で出力したシリアルコード
        /// </summary>
        public String Serial;

        /// <summary>
        /// 延長更新可否および有効期限
        /// </summary>
        public ProductWarrantyInfo ProductWarrantyInfo;
    }

    /// <summary>
    /// 潮位データ取得通知イベント引数
    /// </summary>
    public class OnTideDataUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// 設定結果
        /// true : 潮位データ取得成功
        /// false: 潮位データ取得失敗
        /// </summary>
        public Boolean Results;
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;
        /// <summary>
        /// The tide data received with this result. When Results is false, handlers should not
        /// assume this field is populated, because nothing here sets it.
        /// </summary>
        public TideData TideData;
    }

    /// <summary>
    /// 潮位データ送信通知イベント引数
    /// </summary>
    public class OnTideDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 設定結果
        /// true : 潮位データ送信成功
        /// false: 潮位データ送信失敗
        /// </summary>
        public Boolean Results;
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;
    }

    /// <summary>
    /// ルートデータ送信通知イベント引数
    /// </summary>
    public class OnRouteDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 設定結果
        /// true : ルートデータ送信成功
        /// false: ルートデータ送信失敗
        /// </summary>
        public Boolean Results;
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;
    }

    /// <summary>
    /// ルートデータ取消通知
    /// </summary>
    public class OnRouteClearResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 設定結果
        /// true : ルートデータ取消成功
        /// false: ルートデータ取消失敗
        /// </summary>
        public Boolean Results;
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;
    }

    /// <summary>
    /// ルートデータ中断通知
    /// </summary>
    public class OnRouteCancelResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 設定結果
        /// true : ルートデータ中断成功
        /// false: ルートデータ中断失敗
        /// </summary>
        public Boolean Results;
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;
    }

    /// <summary>
    /// ロググループ情報受信通知イベント引数
    /// </summary>
    public class OnLogGroupHeaderDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 受信後に返却するロググループ情報
        /// </summary>
        public List<LogHeaderInfo> LogGroupHeaderList;

        /// <summary>
        /// 設定結果
        /// true : ロググループ情報受信成功
        /// false: ロググループ情報受信失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// ログ記録データ受信通知イベント引数
    /// </summary>
    public class OnLogDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 受信後に返却する ログ記録データ
        /// </summary>
        public List<LogData> LogDataList;

        /// <summary>
        /// 受信後に返却するポイントメモリーデータ
        /// </summary>
        public List<PointMemoryData> PointMemoryDataList;

        /// <summary>
        /// 設定結果
        /// true : ログ記録データ受信成功
        /// false: ログ記録データ受信失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// インターバルデータ受信通知イベント引数
    /// </summary>
    public class OnIntervalTimerDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 設定結果
        /// true : インターバルデータ受信成功
        /// false: インターバルデータ受信失敗
        /// </summary>
        public Boolean Results;
    }
    
    /// <summary>
    /// インターバル情報設定通知イベント引数
    /// </summary>
    public class OnSendIntervalTimerDataEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 送信対象のインターバル情報
        /// </summary>
        public IntervalData IntervalData;

        /// <summary>
        /// 設定結果
        /// true : インターバル設定成功
        /// false: インターバル設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// ステップ・トラッカー情報設定通知イベント引数
    /// </summary>
    public class OnSendStepTrackerDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 送信対象のステップ・トラッカー情報
        /// </summary>
        public WatchDataForExercise WatchDataForExercise;

        /// <summary>
        /// 設定結果
        /// true : ステップ・トラッカー情報設定成功
        /// false: ステップ・トラッカー情報設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// StopWatchデータ受信通知イベント引数
    /// </summary>
    public class OnStopWatchDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 設定結果
        /// true : StopWatchデータ受信成功
        /// false: StopWatchデータ受信失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// ストップウオッチ情報設定通知イベント引数
    /// </summary>
    public class OnSendStopWatchDataEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 送信対象のストップウオッチ情報
        /// </summary>
        public StopWatchData StopWatchData;

        /// <summary>
        /// 設定結果
        /// true : ストップウオッチ情報設定成功
        /// false: ストップウオッチ情報設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// ストップウオッチログ情報設定通知イベント引数
    /// </summary>
    public class OnSendStopWatchLogDataEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 送信対象のストップウオッチ情報
        /// </summary>
        public WatchDataForSplit WatchDataForSplit;

        /// <summary>
        /// 設定結果
        /// true : ストップウオッチログ情報設定成功
        /// false: ストップウオッチログ情報設定失敗
        /// </summary>
        public Boolean Results;
    }

    /// <summary>
    /// タイマ情報設定通知イベント引数
    /// </summary>
    public class OnSettingDataResultsEventArgs : EventArgs
    {
        /// <summary>
        /// 要求したWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// 設定結果
        /// true : タイマ情報設定成功
        /// false: タイマ情報設定失敗
        /// </summary>
        public Boolean Results;
    }
    
    /// <summary>
    /// データ転送アクション要求
    /// </summary>
    public class OnWatchDataTransmitAskedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// TransmitWatchDataの引数で渡したWatchData
        /// </summary>
        public WatchData WatchData;

        /// <summary>
        /// アプリメンテナンスに関わる引数
        /// </summary>
        public String Group;
    }

    /// <summary>
    /// データ転送進捗通知イベント引数
    /// </summary>
    public class OnWatchDataTransmitProgressUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// TransmitWatchDataの引数で渡したWatchData
        /// </summary>
        public WatchData WatchData;

        /// <summary>
        /// アプリメンテナンスに関わる引数
        /// </summary>
        public String Group;

        /// <summary>
        /// データ転送進捗状態
        /// </summary>
        public WatchDataTransmitProgressState ProgressState;

        /// <summary>
        /// 転送率(%単位)
        /// </summary>
        public UInt32 Progress;
    }


    /// <summary>
    /// データ転送完了通知イベント引数
    /// </summary>
    public class OnWatchDataTransmitCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// TransmitWatchDataの引数で渡したWatchData
        /// </summary>
        public WatchData WatchData;

        /// <summary>
        /// アプリメンテナンスに関わる引数
        /// </summary>
        public String Group;

        /// <summary>
        /// 処理成功か否か
        /// </summary>
        public Boolean Success;

        /// <summary>
        /// ポップアップ表示の有無
        /// </summary>
        public Boolean ShowPopup;

        /// <summary>
        /// 転送不可理由
        /// </summary>
        public WatchDataCannotTransmitReason Reason;

        /// <summary>
        /// 返却値
        /// </summary>
        public Byte[] Value;
    }


    /// <summary>
    /// データ転送するデータがないためデータ転送を終了する
    /// </summary>
    public class OnWatchDataTransmitNoDataEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// TransmitWatchDataの引数で渡したWatchData
        /// </summary>
        public WatchData WatchData;

        /// <summary>
        /// アプリメンテナンスに関わる引数
        /// </summary>
        public String Group;
    }

    /// <summary>
    /// 入力されたユーザ固有データ等のダウンロード完了通知
    /// </summary>
    public class OnWatchDataDownloadedEventArgs : EventArgs
    {
        /// <summary>
        /// TransmitWatchDataの引数で渡したWatchData
        /// </summary>
        public WatchData WatchData;

        /// <summary>
        /// 処理成功か否か
        /// </summary>
        public Boolean Success;

    }

    /// <summary>
    /// 時計側に格納されているユーザ固有データの削除完了通知
    /// </summary>
    public class OnWatchDataDeleteCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;

        /// <summary>
        /// DeleteWatchData、DeleteRunningDetailLogsの引数で渡したWatchData
        /// </summary>
        public WatchData WatchData;

        /// <summary>
        /// 処理成功か否か
        /// </summary>
        public Boolean Success;

        /// <summary>
        /// 削除不可理由
        /// </summary>
        public WatchDataCannotTransmitReason Reason;
    }

    /// <summary>
    /// 時計からログヘッダ情報取得通知イベント引数
    /// </summary>
    public class OnLogHeaderReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;
        /// <summary>
        /// 取得したログヘッダ情報リスト
        /// </summary>
        public List<LogHeaderInfo> LogHeaderInfoList;
    }

    /// <summary>
    /// ログ記録データとポイントメモリデータ取得通知イベント引数
    /// </summary>
    public class OnLogAndPointMemoryReceivedEventArgs  : EventArgs
    {
        /// <summary>
        /// 操作対象のWatch
        /// </summary>
        public IWatch Watch;
        /// <summary>
        /// 取得したログデータリスト
        /// </summary>
        public List<LogData> logDataList;
        /// <summary>
        /// 取得したポインとメモリデータリスト
        /// </summary>
        public List<PointMemoryData> pointMemoryDataList;
    }
}
