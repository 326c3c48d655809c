using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SyraZo;

[assembly: Xamarin.Forms.Dependency(typeof(EvtaBex.Droid.NotificationsManagerImpl))]
namespace EvtaBex.Droid
{
    public class NotificationsManagerImpl : INotificationsManager
    {
        public void Notify(int id, string text, bool isBigText, bool isPlaySound)
        {
            // Sound playback is expressed only through the message type: with a ringtone when a
            // sound should play, a plain application message otherwise.
            var notifyType = isPlaySound ? SyraZo.Native.NotifyMessageType.ApplicationWithRingtone : SyraZo.Native.NotifyMessageType.Application;
            // The id and isBigText arguments are never used here.
            LibraryUtils.Instance.NotifyMessage(text, notifyType);
        }
    }
}
