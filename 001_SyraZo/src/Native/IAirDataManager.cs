/*
 * Contract for downloading and applying air data: an update event, server and auto-update
 * settings, and version lookup and deletion per AirData kind and watch model.
 */
using System;
using System.Collections.Generic;

namespace SyraZo.Native
{
    public enum AirDataServer
    {
        Azure,
        AWS_S3
    }

    public struct AirDataVersionInfo
    {
        public string FileName;
        public string VersionName;
        public bool Enable;
    }

    public interface IAirDataManager
    {
        event EventHandler<AirDataUpdateEventArgs> OnDataUpdated;

        AirDataServer AirDataServer { get; set; }
        bool UseTestServer { get; set; }
        bool EnabledAutoUpdate { get; set; }
        DateTime NextAutoUpdateTime { get; }
        uint WriteConvoyDataInterval { get; set; }

        void StartUpdate();
        /// <summary>
        /// Overload that limits the update to the given kinds; a HashSet holds each kind at most
        /// once.
        /// </summary>
        void StartUpdate(HashSet<AirData> airDatas);
        List<AirDataVersionInfo> GetVersionInfoList(AirData airData, WatchConstants.WatchModel watchModel);
        void DeleteDownloadData(AirData airData, WatchConstants.WatchModel watchModel);
    }
}
