namespace SyraZo
{
    /// <summary>
    /// データ送信　インターフェイス
    /// </summary>
    public interface IWatchData
    {
        /// <summary>
        /// 送信先を示すGattTarget
        /// </summary>
        WatchConstants.GattTarget Target { get; }

        /// <summary>
        /// 送信するバイナリデータ
        /// </summary>
        byte[] Value { get; }
    }
}
