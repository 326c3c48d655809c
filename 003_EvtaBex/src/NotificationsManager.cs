/*
 * Maps a notification type to an id and a sound flag, then hands the text to the platform
 * INotificationsManager obtained from DependencyService.
 */
using Xamarin.Forms;
namespace EvtaBex
{
    public class NotificationsManager
    {
        private const int ID_MISSION_STUMP = 1000;
        private const int ID_TIMEZONE_CHANGED = 1001;
        /// <summary>
        /// Used for any NotifyType value that the switch does not match, and that case plays no
        /// sound.
        /// </summary>
        private const int ID_OTHER = 1999;


        public enum NotifyType {
            MissionStump = 1,

            TimezoneChanged = 2,
        }

        public static void NotifyMessage(string aText, NotifyType aType)
        {
            bool isPlaySound = false;
            int id = ID_OTHER;
            switch (aType)
            {
                case NotifyType.MissionStump:
                    id = ID_MISSION_STUMP;
                    isPlaySound = true;
                    break;
                case NotifyType.TimezoneChanged:
                    id = ID_TIMEZONE_CHANGED;
                    isPlaySound = false;
                    break;
            }




            // Big text is always requested, and only MissionStump plays a sound.
            Notify(id, aText, true, isPlaySound);
        }

        static void Notify(int id, string text, bool isBigText, bool isPlaySound)
        {
            INotificationsManager notificationsManager = DependencyService.Get<INotificationsManager>();
            notificationsManager.Notify(id, text, isBigText, isPlaySound);
        }
    }
}
