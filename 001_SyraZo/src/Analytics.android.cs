using System.Collections.Generic;
using SyraZo.Internal;
using SyraZo.Native;
using Xamarin.Forms;

namespace SyraZo
{
    /// <summary>
    /// Analytics
    /// </summary>
    public class Analytics
    {
        /// <summary>
        /// Analytics(Singleton)
        /// </summary>
        public static Analytics Instance { get; } = new Analytics();

        /// <summary>
        /// Resolved once at construction; every tracker call below forwards to it without checks.
        /// </summary>
        private readonly IAnalytics mAnalytics;

        private Analytics()
        {
            // DependencyService must have an IAnalytics registered before Instance is first used,
            // otherwise every send call fails on a null field.
            mAnalytics = DependencyService.Get<IAnalytics>();
        }


        /// <summary>
        /// 画面表示を送信
        /// </summary>
        /// <param name="screenName"></param>
        public void SendScreenTracker(string screenName)
        {
            mAnalytics.SendScreenTracker(screenName);
        }


        /// <summary>
        /// アクション又はイベントの追跡を送信
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="label"></param>
        /// <param name="value"></param>
        public void SendEventTracker(string category, string action, string label, long value)
        {
            mAnalytics.SendEventTracker(category, action, label, value);
        }

        /// <summary>
        /// Firebase へ画面表示を送信
        /// </summary>
        /// <param name="screenName"></param>
        /// <param name="screenClassOverride"></param>
        public void SendScreenTrackerToFirebase(string screenName, string screenClassOverride)
        {
            mAnalytics.SendScreenTrackerToFirebase(screenName, screenClassOverride);
        }

        /// <summary>
        /// ログイベントを Firebase に送信する。
        /// </summary>
        /// <param name="name"></param>
        public void SendLogEventToFirebase(string name)
        {
            // The event name is passed through unchanged; any naming rules Firebase applies are
            // not checked here.
            mAnalytics.SendLogEventToFirebase(name);
        }

        /// <summary>
        /// Firebase 用のウォッチ接続ログ
        /// </summary>
        public List<Dictionary<string, string>> FirebaseWatchConnectionLogs => mAnalytics.FirebaseWatchConnectionLogs;
    }
}
