using System;
using System.Collections.Generic;
using SyraZo.Native;

namespace SyraZo
{
    /// <summary>
    /// This class manages data received from a watch.
    /// </summary>
    public class WatchDataManager
    {
        /// <summary>
        /// A native object of this object that supports each platform.
        /// </summary>
        private readonly IWatchDataManager mWatchDataManager;

        /// <summary>
        /// Sets Enabled/Disabled of transmitting automatically on connecting with watch.
        /// </summary>
        public bool EnabledDataTransmitOnConnection
        {
            get
            {
                return mWatchDataManager.EnabledDataTransmitOnConnection;
            }
            set
            {
                mWatchDataManager.EnabledDataTransmitOnConnection = value;
            }
        }

        /// <summary>
        /// Called when the application asks to transmit or cancel transmitting the specified data.
        /// </summary>
        public event EventHandler<OnWatchDataTransmitAskedEventArgs> OnWatchDataTransmitAsked = delegate { };

        /// <summary>
        /// Called when it reports the progress of transmitting data.
        /// </summary>
        public event EventHandler<OnWatchDataTransmitProgressUpdatedEventArgs> OnWatchDataTransmitProgressUpdated = delegate { };

        /// <summary>
        /// Called after transmitting data.
        /// </summary>
        public event EventHandler<OnWatchDataTransmitCompletedEventArgs> OnWatchDataTransmitCompleted = delegate { };

        /// <summary>
        /// Called when no data exists in a watch at starting transmitting data.
        /// </summary>
        public event EventHandler<OnWatchDataTransmitNoDataEventArgs> OnWatchDataTransmitNoData = delegate { };

        /// <summary>
        /// Called when it reports the result of downloading the specified log data.
        /// </summary>
        public event EventHandler<OnWatchDataDownloadedEventArgs> OnWatchDataDownloaded = delegate { };

        /// <summary>
        /// Called after deleting the specified data.
        /// </summary>
        public event EventHandler<OnWatchDataDeleteCompletedEventArgs> OnWatchDataDeleteCompleted = delegate { };

        /// <summary>
        /// Called when the log header received.
        /// </summary>
        public event EventHandler<OnLogHeaderReceivedEventArgs> OnLogHeaderReceived = delegate { };

        /// <summary>
        /// Called when the log and point memory received.
        /// </summary>
        public event EventHandler<OnLogAndPointMemoryReceivedEventArgs> OnLogAndPointMemoryReceived = delegate { };

        /// <summary>
        /// A static object of the WatchDataManager class.
        /// </summary>
        public static WatchDataManager Instance { get; } = new WatchDataManager();

        /// <summary>
        /// For AutoTest. A map of next watch data to transmit.
        /// <para>The outer map is to set different data by identifiers.</para>
        /// <para>The inner map is to set different next data by WatchData.</para>
        /// </summary>
        private Dictionary<string, Dictionary<WatchData, OnWatchDataTransmitCompletedEventArgs>>
            mAutoTest_NextTransmitWatchDataMap
            = new Dictionary<string, Dictionary<WatchData, OnWatchDataTransmitCompletedEventArgs>>();

        /// <summary>
        /// Constructor.
        /// </summary>
        private WatchDataManager()
        {
            // Initialization fails if no IWatchDataManager is registered with DependencyService
            // when Instance is first used.
            mWatchDataManager = Xamarin.Forms.DependencyService.Get<IWatchDataManager>();
            // Each platform event is forwarded with this wrapper as the sender, so subscribers
            // never see the platform object.
            mWatchDataManager.OnWatchDataTransmitAsked +=
                (sender, args) => OnWatchDataTransmitAsked(this, args);
            mWatchDataManager.OnWatchDataTransmitProgressUpdated +=
                (sender, args) => OnWatchDataTransmitProgressUpdated(this, args);
            mWatchDataManager.OnWatchDataTransmitCompleted +=
                (sender, args) => OnWatchDataTransmitCompleted(this, args);
            mWatchDataManager.OnWatchDataTransmitNoData +=
                (sender, args) => OnWatchDataTransmitNoData(this, args);
            mWatchDataManager.OnWatchDataDownloaded +=
                (sender, args) => OnWatchDataDownloaded(this, args);
            mWatchDataManager.OnWatchDataDeleteCompleted +=
                (sender, args) => OnWatchDataDeleteCompleted(this, args);
            mWatchDataManager.OnLogHeaderReceived +=
                (sender, args) => OnLogHeaderReceived(this, args);
            mWatchDataManager.OnLogAndPointMemoryReceived +=
                (sender, args) => OnLogAndPointMemoryReceived(this, args);
        }

        /// <summary>
        /// This method returns whether the automatically transmit is enabled.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <returns>
        /// Whether the automatically transmit is enabled.
        /// True if the automatically transmit is enabled, false otherwise.
        /// </returns>
        public bool IsEnabledAutoTransmit(WatchData watchData)
        {
            return mWatchDataManager.IsEnabledAutoTransmit(watchData);
        }

        /// <summary>
        /// This method enables/disables automatically transmit.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <param name="enable">
        /// Whether automatically transmit is enabled.
        /// </param>
        public void SetEnabledAutoTransmit(WatchData watchData, bool enable)
        {
            mWatchDataManager.SetEnabledAutoTransmit(watchData, enable);
        }

        /// <summary>
        /// This method returns whether the automatically download is enabled.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <returns>
        /// Whether the automatically download is enabled.
        /// True if the automatically download is enabled, false otherwise.
        /// </returns>
        public bool IsEnabledAutoDownload(WatchData watchData)
        {
            return mWatchDataManager.IsEnabledAutoDownload(watchData);
        }

        /// <summary>
        /// This method enables/disables automatically download.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <param name="enable">
        /// Whether automatically download is enabled.
        /// </param>
        public void SetEnabledAutoDownload(WatchData watchData, bool enable)
        {
            mWatchDataManager.SetEnabledAutoDownload(watchData, enable);
        }

        /// <summary>
        /// This method starts transmitting the specified data.
        /// </summary>
        /// <param name="identifier">
        /// Identifier of a watch, or null when transmitting received data from all watches.
        /// </param>
        /// <param name="watchData">
        /// Data to transmit.
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        public void StartWatchDataTransmit(string identifier, WatchData watchData, string group = null)
        {
            // for AutoTest.
            if (Library.Instance.RunningMode == RunningMode.AutoTest
                && identifier != null
                && mAutoTest_NextTransmitWatchDataMap.ContainsKey(identifier)
                && mAutoTest_NextTransmitWatchDataMap[identifier].ContainsKey(watchData))
            {
                Log.Debug(Library.TAG, "StartWatchDataTransmit callback test data.");
                OnWatchDataTransmitCompletedEventArgs tCallbackEventArgs = mAutoTest_NextTransmitWatchDataMap[identifier][watchData];
                mAutoTest_NextTransmitWatchDataMap[identifier].Remove(watchData);
                // The completion event is raised on the main thread after 5 seconds, which mimics
                // the asynchronous callback of a real transfer.
                System.Threading.Tasks.Task.Delay(5000).ContinueWith((t) => {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                        OnWatchDataTransmitCompleted(this, tCallbackEventArgs);
                    });
                });
            }
            else
            {
                mWatchDataManager.StartWatchDataTransmit(identifier, watchData, group);
            }
        }

        /// <summary>
        /// This method sets the result of asking to transmit or to cancel transmitting data from the application.
        /// </summary>
        /// <param name="identifier">
        /// Identifier of a watch.
        /// </param>
        /// <param name="watchData">
        /// Data to transmit.
        /// </param>
        /// <param name="transmit">
        /// Whether to transmit.
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        public void SetWatchDataTransmitAskResult(string identifier, WatchData watchData, bool transmit, string group = null)
        {
            mWatchDataManager.SetWatchDataTransmitAskResult(identifier, watchData, transmit, group);
        }

        /// <summary>
        /// This method cancels transmitting the specified data.
        /// </summary>
        /// <param name="identifier">
        /// Identifier of a watch.
        /// </param>
        /// <param name="watchData">
        /// Data to transmit.
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        public void CancelWatchDataTransmit(string identifier, WatchData watchData, string group = null)
        {
            mWatchDataManager.CancelWatchDataTransmit(identifier, watchData, group);
        }

        /// <summary>
        /// This method starts downloading the specified log data.
        /// </summary>
        /// <param name="watchData">
        /// Data to download.
        /// </param>
        public void StartDownloadWatchData(WatchData watchData)
        {
            mWatchDataManager.StartDownloadWatchData(watchData);
        }

        /// <summary>
        /// This method returns a list of received file names.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        /// <returns>
        /// A list of received file names.
        /// </returns>
        public List<string> GetTransmittedDataList(WatchData watchData, string group = null)
        {
            return mWatchDataManager.GetTransmittedDataList(watchData, group);
        }

        /// <summary>
        /// This method deletes the specified data files.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <param name="fileName">
        /// File name to delete.
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        public void DeleteTransmittedData(WatchData watchData, string fileName, string group = null)
        {
            mWatchDataManager.DeleteTransmittedData(watchData, fileName, group);
        }

        /// <summary>
        /// This method deletes all received data files of the specified type.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        public void DeleteAllTransmittedData(WatchData watchData, string group = null)
        {
            mWatchDataManager.DeleteAllTransmittedData(watchData, group);
        }

        /// <summary>
        /// This method returns the detail of the specified retention data.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <param name="fileName">
        /// File name.
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        /// <returns>
        /// The detail of the specified data.
        /// </returns>
        public WatchDataInfo GetWatchDataInfo(WatchData watchData, string fileName, string group = null)
        {
            WatchDataInfo tWatchDataInfo = mWatchDataManager.GetWatchDataInfo(watchData, fileName, group);

            // Update transmitted file format matches with mobile application format.
            switch (watchData)
            {
                case WatchData.Split:
                case WatchData.SplitSingle:
                case WatchData.LapSingle:
                    if (tWatchDataInfo.Value != null)
                    {
                        WatchDataForSplit tWatchDataForSplit;
                        switch (watchData)
                        {
                            case WatchData.Split:
                                tWatchDataForSplit = new WatchDataForSplitMultiRecord(tWatchDataInfo.Value);
                                break;
                            case WatchData.SplitSingle:
                                tWatchDataForSplit = new WatchDataForSplitSingleRecord(tWatchDataInfo.Value);
                                break;
                            default:
                                tWatchDataForSplit = new WatchDataForLapSingleRecord(tWatchDataInfo.Value);
                                break;
                        }
                        if (tWatchDataForSplit.Updated)
                        {
                            // Update the value if updated.
                            tWatchDataInfo.Value = tWatchDataForSplit.Value;
                            UpdateWatchDataInfo(tWatchDataInfo, watchData, fileName, group);
                        }
                    }
                    break;
            }
            return tWatchDataInfo;
        }

        /// <summary>
        /// This method updates the specified data, and notifies it.
        /// </summary>
        /// <param name="watchDataInfo">
        /// </param>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <param name="fileName">
        /// File name.
        /// </param>
        /// <param name="group">
        /// Group name.
        /// </param>
        public void UpdateWatchDataInfo(WatchDataInfo watchDataInfo, WatchData watchData, string fileName, string group)
        {
            mWatchDataManager.UpdateWatchDataInfo(watchDataInfo, watchData, fileName, group);
        }

        /// <summary>
        /// This method returns the specified group list.
        /// </summary>
        /// <param name="watchData">
        /// WatchData
        /// </param>
        /// <returns>
        /// A group list.
        /// </returns>
        public List<string> GetWatchDataGroupList(WatchData watchData)
        {
            return mWatchDataManager.GetWatchDataGroupList(watchData);
        }

        /// <summary>
        /// This method starts deleting received data from watch.
        /// </summary>
        /// <param name="identifier">
        /// Identifier of a watch, or null when transmitting received data from all watches.
        /// </param>
        /// <param name="watchData">
        /// WatchData to delete.
        /// </param>
        public void StartDeleteWatchData(string identifier, WatchData watchData)
        {
            mWatchDataManager.StartDeleteWatchData(identifier, watchData);
        }

        /// <summary>
        /// This method select log header and request to transmit all log date defined in log header.
        /// </summary>
        /// <param name="identifier">
        /// Identifier of a watch, or null when transmitting received data from all watches.
        /// </param>
        /// <param name="logHeaderDateList">
        /// Log header date of log data.
        /// </param>
        public void SelectLogHeaderAndTransmit(string identifier, List<DateTime> logHeaderDateList)
        {
            mWatchDataManager.SelectLogHeaderAndTransmit(identifier, logHeaderDateList);
        }

        /// <summary>
        /// This method sends the generated route data to watch.
        /// </summary>
        /// <param name="routeHeaderData">
        /// Route header to send watch.
        /// </param>
        /// <param name="routeData">
        /// Route data to send watch.
        /// </param>
        public void SendRouteData(byte[] routeHeaderData, byte[] routeData)
        {
            mWatchDataManager.SendRouteData(routeHeaderData, routeData);
        }

        /// <summary>
        /// Get Connect Event to cep histories.
        /// </summary>
        public List<string> CEPAccessHistories
        {
            get
            {
                return mWatchDataManager.CEPAccessHistories;
            }
        }

        /// <summary>
        /// For AutoTest. Sets the data to call back on the next transmit.
        /// </summary>
        /// <param name="onTransmitCompletedEventArgs"></param>
        public void AutoTest_SetNextTransmitWatchData(OnWatchDataTransmitCompletedEventArgs onTransmitCompletedEventArgs)
        {
            // The Watch property must be set. Test results are keyed by watch identifier, and a
            // null identifier here makes the dictionary throw.
            String tIdentifier = onTransmitCompletedEventArgs.Watch.Identifier;
            WatchData tWatchData = onTransmitCompletedEventArgs.WatchData;

            Dictionary<WatchData, OnWatchDataTransmitCompletedEventArgs> tWatchDataMap;
            if (mAutoTest_NextTransmitWatchDataMap.ContainsKey(tIdentifier))
            {
                tWatchDataMap = mAutoTest_NextTransmitWatchDataMap[tIdentifier];
            }
            else
            {
                tWatchDataMap = new Dictionary<WatchData, OnWatchDataTransmitCompletedEventArgs>();
                mAutoTest_NextTransmitWatchDataMap.Add(tIdentifier, tWatchDataMap);
            }

            // A later call for the same watch and data type replaces the queued result.
            if (tWatchDataMap.ContainsKey(tWatchData))
            {
                tWatchDataMap[tWatchData] = onTransmitCompletedEventArgs;
            }
            else
            {
                tWatchDataMap.Add(tWatchData, onTransmitCompletedEventArgs);
            }
        }
    }
}
