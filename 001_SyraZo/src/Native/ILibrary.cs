/*
 * Library entry contract: Init with an OnInitCompleted event, a version name, and a privacy
 * setting that can be read and set, with its own completion event.
 */
using System;

namespace SyraZo.Native
{
    public interface ILibrary
    {
        event EventHandler OnInitCompleted;
        event EventHandler OnServiceDestroyed;

        string AppVersionName { get; }

        void Init();

        event EventHandler<OnPrivacySettingCompletedEventArgs> OnPrivacySettingCompleted;

        void SetPrivacySetting(PrivacySetting privacySetting);

        PrivacySetting PrivacySetting { get; }
    }
}
