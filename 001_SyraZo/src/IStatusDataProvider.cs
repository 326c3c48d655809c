/*
 * Status records and the IStatusData contract that serves them per watch: last adjust and charge
 * dates, WatchStatus rows and self-update histories, each looked up by a string identifier.
 * IGoogleAnalyticsOneData exposes log entries as read-only title and body strings.
 */
using System;
using System.Collections.Generic;

namespace SyraZo
{
    #region Status Data

    public struct WatchStatus
    {
        public int Date;
        public int SelfAdjust;
        public int SelfCharge;
    }

    public struct SelfUpdateContent
    {
        public string CityName;
        public string CountryName;
        /// <summary>
        /// Time zones before and after are kept as strings, not parsed offsets.
        /// </summary>
        public string TimeZoneBefore;
        public string TimeZoneAfter;
        public string SummerTime;
    }

    public struct SelfUpdateStatus
    {
        public string Version;
        /// <summary>
        /// Null in a default-initialized SelfUpdateStatus, so readers must check it before
        /// iterating.
        /// </summary>
        public List<SelfUpdateContent> Contents;
    }

    public interface IStatusData
    {
        DateTime LastAdjustDate(string identifier);

        DateTime LastChargeDate(string identifier);

        List<WatchStatus> WatchStatusList(string identifier);

        List<SelfUpdateStatus> SelfUpdateStatusList(string identifier);

        bool ReplaceTestData(string identifier);
    }

    /// <summary>
    /// Google Analytics Tracker出力データ
    /// NOTE: iOS版がアクセスするためinterfaceを継承する
    /// </summary>
    public interface IGoogleAnalyticsOneData {
        /// <summary>
        /// ログのタイトル。MMddHHmmss 形式で出力する
        /// 例）0415191230
        /// </summary>
        string Title { get; }
        
        /// <summary>
        /// ログ本文
        /// </summary>
        string Contents { get; }
    }
    #endregion
}
