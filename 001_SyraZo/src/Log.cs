/*
 * Static logging helpers format a message and pass it, with its tag, to a platform logger resolved
 * once when the class is initialized.
 */
using System;
using Xamarin.Forms;

namespace SyraZo
{
    public class Log
    {
        private static Log sInstance = new Log();

        private readonly Native.ILog mLog;

        private Log()
        {
            mLog = DependencyService.Get<Native.ILog>();
        }

        public static void Debug(string tag, string message, params object[] args)
        {
            // Formatting runs only when arguments are given, so Debug("T", "{x}") logs "{x}"
            // unchanged instead of String.Format throwing on the brace text.
            string lMessage = args == null || args.Length == 0 ? message : String.Format(message, args);
            sInstance.mLog.Debug(tag, lMessage);
        }

        public static void Warn(string tag, string message, params object[] args)
        {
            string lMessage = args == null || args.Length == 0 ? message : String.Format(message, args);
            sInstance.mLog.Warn(tag, lMessage);
        }

        public static void Error(string tag, string message, params object[] args)
        {
            string lMessage = args == null || args.Length == 0 ? message : String.Format(message, args);
            sInstance.mLog.Error(tag, lMessage);
        }
    }
}
