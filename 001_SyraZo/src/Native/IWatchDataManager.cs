/*
 * Watch data transfer contract. It covers nine WatchData kinds and eight events for transmit asks,
 * progress, completion, no data, download, deletion and log headers. It also provides per-kind
 * auto transmit and download switches, and storage operations on transmitted files sorted by a
 * group string.
 */
using System;
using System.Collections.Generic;

namespace SyraZo.Native
{
    /// <summary>
    /// LogAndPointMemory is 0 and the default; Altitude is 8.
    /// </summary>
    public enum WatchData
    {
        LogAndPointMemory,
        CEP,
        CourseDataAndPOI,
        Split,
        SplitSingle,
        LapSingle,
        Exercise,
        ExerciseQW5594,
        Altitude
    }

    public interface IWatchDataManager
    {
        event EventHandler<OnWatchDataTransmitAskedEventArgs> OnWatchDataTransmitAsked;
        event EventHandler<OnWatchDataTransmitProgressUpdatedEventArgs> OnWatchDataTransmitProgressUpdated;
        event EventHandler<OnWatchDataTransmitCompletedEventArgs> OnWatchDataTransmitCompleted;
        event EventHandler<OnWatchDataTransmitNoDataEventArgs> OnWatchDataTransmitNoData;
        event EventHandler<OnWatchDataDownloadedEventArgs> OnWatchDataDownloaded;
        event EventHandler<OnWatchDataDeleteCompletedEventArgs> OnWatchDataDeleteCompleted;
        event EventHandler<OnLogHeaderReceivedEventArgs> OnLogHeaderReceived;
        event EventHandler<OnLogAndPointMemoryReceivedEventArgs> OnLogAndPointMemoryReceived;

        bool EnabledDataTransmitOnConnection { get; set; }

        /// <summary>
        /// Auto transmit and auto download each have a get/set pair taking WatchData, so each kind
        /// is switched separately.
        /// </summary>
        bool IsEnabledAutoTransmit(WatchData watchData);
        void SetEnabledAutoTransmit(WatchData watchData, bool enable);
        bool IsEnabledAutoDownload(WatchData watchData);
        void SetEnabledAutoDownload(WatchData watchData, bool enable);

        void StartWatchDataTransmit(string identifier, WatchData watchData, string group);
        /// <summary>
        /// Takes the same identifier, kind and group as StartWatchDataTransmit, plus the transmit
        /// answer.
        /// </summary>
        void SetWatchDataTransmitAskResult(string identifier, WatchData watchData, bool transmit, string group);
        void CancelWatchDataTransmit(string identifier, WatchData watchData, string group);
        void StartDownloadWatchData(WatchData watchData);

        List<string> GetTransmittedDataList(WatchData watchData, string group);
        /// <summary>
        /// Stored items are addressed by WatchData, fileName and group together;
        /// GetWatchDataGroupList lists a kind's groups.
        /// </summary>
        void DeleteTransmittedData(WatchData watchData, string fileName, string group);
        void DeleteAllTransmittedData(WatchData watchData, string group);
        WatchDataInfo GetWatchDataInfo(WatchData watchData, string fileName, string group);
        void UpdateWatchDataInfo(WatchDataInfo watchDataInfo, WatchData watchData, string fileName, string group);
        List<string> GetWatchDataGroupList(WatchData watchData);

        void StartDeleteWatchData(string identifier, WatchData watchData);
        /// <summary>
        /// Takes the chosen log header dates as a DateTime list.
        /// </summary>
        void SelectLogHeaderAndTransmit(string identifier, List<DateTime> logHeaderDateList);
        void SendRouteData(byte[] routeHeaderData, byte[] routeData);

        List<string> CEPAccessHistories { get; }
    }
}
