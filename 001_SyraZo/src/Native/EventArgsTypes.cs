/*
 * BLE manager and connection state enums.
 */
namespace SyraZo.Native
{
    #region BLEManager
    /// <summary>
    /// Enable is 0, so an uninitialized state reads as Enable.
    /// </summary>
    public enum BLEManagerState
    {
        Enable,
        Disable,
        /// <summary>
        /// 再起動が必要なステータス
        /// Bluetoothの電波状態の問題かWatchアプリ側の問題かは区別しない
        /// </summary>
        Reboot
    }

    /// <summary>
    /// Disconnected is 0 and the default.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }
    #endregion
}
