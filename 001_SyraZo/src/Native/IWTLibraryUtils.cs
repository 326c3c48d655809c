/*
 * Notification contract: NotifyMessage takes the text and a NotifyMessageType, whose default 0 is
 * Other.
 */
namespace SyraZo.Native
{
    #region 通知メッセージ

    public enum NotifyMessageType
    {
        Other,
        BatteryCharge,
        Application,
        ApplicationWithRingtone,
        TIME_ADJUSTMENT_SUCCESS,
        TIME_ADJUSTMENT_ERROR,
        TIME_ADJUSTMENT_INFO
    }

    public interface ILibraryUtils
    {
        void NotifyMessage(string msg, NotifyMessageType type);
    }
    #endregion
}
