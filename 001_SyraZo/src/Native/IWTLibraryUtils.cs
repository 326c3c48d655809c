namespace SyraZo.Native
{
    #region 通知メッセージ

    /// <summary>
    /// Other = 0 is the default type.
    /// </summary>
    public enum NotifyMessageType
    {
        Other,
        BatteryCharge,
        Application,
        ApplicationWithRingtone
    }

    public interface ILibraryUtils
    {
        void NotifyMessage(string msg, NotifyMessageType type);
    }
    #endregion
}
