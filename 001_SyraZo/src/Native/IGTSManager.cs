/*
 * Time update contract with enable and test flags, a log dump string and StartUpdate;
 * OnTimeUpdated carries plain EventArgs, while OnTimeZoneChanged carries typed arguments.
 */
using System;

namespace SyraZo.Native
{
    public enum ChangeTimeZoneType
    {
        Change,
        ChangeCity,
        ChangeUnknown
    }

    public interface IGTSManager
    {
        event EventHandler OnTimeUpdated;
        event EventHandler<OnTimeZoneChangedEventArgs> OnTimeZoneChanged;

        bool Enabled { get; set; }
        bool EnabledTestMode { get; set; }
        bool EnabledLocationNotification { get; set; }
        string DumpLogs { get; }

        void StartUpdate();
    }
}
