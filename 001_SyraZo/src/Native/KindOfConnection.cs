namespace SyraZo.Native
{
    /// <summary>
    /// Unknown is pinned to 0 and NewConnect to 1. The rest follow in order, so new kinds go at the
    /// end.
    /// </summary>
    public enum KindOfConnection
    {
        Unknown = 0,
        //新規接続
        NewConnect = 1,
        //再接続
        Reconnect,
        //見つけるアラーム
        FindMe,
        //時刻合わせ
        AutoTimeConnect,
        //時刻取得
        GetTimeConnect,
        //ストップウォッチ
        Stopwatch,
        //現在地(位置情報)
        LocationPoint,
        //現在地ポイント登録（位置情報）
        LocationIndicator,
        // MissionLog
        MissionLog,
        // Firmware update
        FirmwareUpdate
    }
}
