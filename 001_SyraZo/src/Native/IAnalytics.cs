/*
 * Analytics contract that sends screen and event hits to a tracker and to Firebase, and exposes
 * logged watch connections as string dictionaries.
 */
using System.Collections.Generic;

namespace SyraZo.Native
{
    public interface IAnalytics
    {
        void SendScreenTracker(string screenName);
        void SendEventTracker(string category, string action, string label, long value);
        void SendScreenTrackerToFirebase(string screenName, string screenClassOverride);
        void SendLogEventToFirebase(string name);
        List<Dictionary<string, string>> FirebaseWatchConnectionLogs { get; }
    }
}
