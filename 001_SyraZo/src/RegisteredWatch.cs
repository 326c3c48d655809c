/*
 * Base class for a watch stored on the device, whether or not it is connected. Subclasses supply
 * stored settings, histories and raw byte blocks for each type. This class turns those blocks into
 * display rows, parsed analytics data and sensor settings. Delete clears the stored data first,
 * then lets the subclass clean up, then reports through BLEManager that the watch is no longer
 * registered.
 */
using SyraZo.Internal;
using System;
using System.Collections.Generic;
using static SyraZo.WatchConstants;

namespace SyraZo
{
    /// <summary>
    /// 登録済み時計
    /// </summary>
    public abstract class RegisteredWatch : IWatch
    {
        public abstract string Identifier { get; }
        public abstract WatchModel WatchModel { get; }
        public abstract string ModelName { get; }
        public abstract string NickName { get; set; }
        public abstract City HTCity { get; }
        public abstract City WTCity { get; }
        public abstract WT5CityInfo WT5CityInfo { get; }
        public abstract CityTimeInfo HTCityTimeInfo { get; }
        public abstract CityTimeInfo WTCityTimeInfo { get; }
        public abstract int TimeAdjustmentTime { get; }
        public abstract List<ConnectionHistory> ConnectionHistories { get; }
        public abstract uint BatteryLogLatest { get; }
        public abstract uint[] BatteryLogHistories { get; }
        public abstract List<string> TimeAdjustmentHistories { get; }

        internal uint ConnectedOrderInternal => ConnectedOrder;
        public abstract uint ConnectedOrder { get; }

        /// <summary>
        /// 文字変換されていないデータ
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected abstract byte[] GetDisplayBinaryData(DisplayDataType type);

        /// <summary>
        /// Parsed from the stored GoogleAnalytics block on every read; nothing is cached.
        /// </summary>
        public List<IGoogleAnalyticsOneData> GoogleAnalyticsData =>
            Internal.GoogleAnalyticsParser.Parse(GetDisplayBinaryData(DisplayDataType.GoogleAnalytics));

        public List<WatchDisplayData> DisplayDataList
        {
            get
            {
                var list = new List<WatchDisplayData>();
                // Enum.GetValues yields members in value order, so the rows follow the
                // DisplayDataType declaration: AirDataVersionInformation, then ModuleID.
                foreach (DisplayDataType type in Enum.GetValues(typeof(DisplayDataType)))
                {
                    if (type == DisplayDataType.GoogleAnalytics) // Google Analyticsは解析データがあるので除外
                        continue;

                    // A missing block becomes the text "No Data." in place of a hex dump.
                    var binaryValue = GetDisplayBinaryData(type);
                    list.Add(new WatchDisplayData
                    {
                        Title = type.ToDisplayString(),
                        Contents = binaryValue != null ? LibraryUtils.ToHaxString(binaryValue, 8) : "No Data."
                    });
                }
                return list;
            }
        }
        protected abstract void OnDelete();
        public void Delete()
        {
            // Order matters: the stored data goes before the subclass hook, and the event fires
            // last with false, so listeners see the watch already removed.
            SyraZoProperties.DeleteWatchData(Identifier);
            OnDelete();
            BLEManager.Instance.InvokeOnWatchRegisteredUpdatedEvent(Identifier, false);
        }

        /// <summary>
        /// 最後に受信したセンサー設定値
        /// </summary>
        public WatchSettingForSensorData WatchSettingForSensorDataLatest()
        {
            // With no stored bytes, a default-constructed settings object is returned, so the
            // result is never null.
            var value = GetLastestWatchSettingForSensorData();
            WatchSettingForSensorData watchSetting = null;
            if (value != null)
            {
                watchSetting = new WatchSettingForSensorData(value);
            }
            else
            {
                watchSetting = new WatchSettingForSensorData();
            }
            return watchSetting;
        }
        protected abstract byte[] GetLastestWatchSettingForSensorData();
    }
}
