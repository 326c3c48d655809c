/*
 * Forwards a shared message to the native notifier with the application context, picking a numeric
 * code from the message type.
 */
using SyraZo.Native;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidLibraryUtils))]
namespace SyraZo.Droid
{
    public class AndroidLibraryUtils : ILibraryUtils
    {
        /// <summary>
        /// Each of the three time-adjustment types has its own code (4, 100, 101); every other type
        /// shares 998.
        /// </summary>
        public void NotifyMessage(string msg, NotifyMessageType type)
        {
            if (type == NotifyMessageType.TIME_ADJUSTMENT_SUCCESS)
            {
                Com.Dordario.Syrazo.Util.SyraZoUtil.NotifyMessage(Xamarin.Forms.Forms.Context.ApplicationContext, msg, 4);
            }
            else if (type == NotifyMessageType.TIME_ADJUSTMENT_ERROR)
            {
                Com.Dordario.Syrazo.Util.SyraZoUtil.NotifyMessage(Xamarin.Forms.Forms.Context.ApplicationContext, msg, 100);
            }
            else if (type == NotifyMessageType.TIME_ADJUSTMENT_INFO)
            {
                Com.Dordario.Syrazo.Util.SyraZoUtil.NotifyMessage(Xamarin.Forms.Forms.Context.ApplicationContext, msg, 101);
            }
            else
            {
                Com.Dordario.Syrazo.Util.SyraZoUtil.NotifyMessage(Xamarin.Forms.Forms.Context.ApplicationContext, msg, 998);
            }
        }
    }
}
