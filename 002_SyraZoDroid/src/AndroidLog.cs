/*
 * Implements ILog for Android, registered with the Xamarin.Forms dependency service by the
 * assembly attribute, so that shared code resolving ILog gets this class; each level's tag and
 * message are passed unchanged to the matching native Log helper.
 */
using SyraZo.Native;
using Com.Dordario.Syrazo.Util;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidLog))]
namespace SyraZo.Droid
{
    public class AndroidLog : ILog
    {
        /// <summary>
        /// Call Log
        /// </summary>
        /// <param name="tag">event</param>
        /// <param name="message">detail</param>
        public void Debug(string tag, string message)
        {
            Com.Dordario.Syrazo.Util.Log.DebugForXamarin(tag, message);
        }

        public void Warn(string tag, string message)
        {
            Com.Dordario.Syrazo.Util.Log.WarnForXamarin(tag, message);
        }

        public void Error(string tag, string message)
        {
            var context = Xamarin.Forms.Forms.Context;
            Com.Dordario.Syrazo.Util.Log.ErrorForXamarin(tag, message);

        }
    }
}
