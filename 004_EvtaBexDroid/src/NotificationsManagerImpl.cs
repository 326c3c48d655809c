using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SyraZo;

namespace EvtaBex.Droid
{
    public class NotificationsManagerImpl : INotificationsManager
    {
        public void Notify(int id, string text, bool isBigText, bool isPlaySound)
        {
            // Sound playback is expressed only through the message type: SESSION when a sound
            // should play, SYSTEM otherwise.
            var notifyType = isPlaySound ? SyraZo.Native.NotifyMessageType.SESSION : SyraZo.Native.NotifyMessageType.SYSTEM;
            // The id and isBigText arguments are never used here.
            LibraryUtils.Instance.NotifyMessage(text, notifyType);
        }
    }
}
