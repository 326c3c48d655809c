/*
 * Location manager contract and its value types: an enable state, latitude and longitude pairs,
 * time zone info for a coordinate, and sync and async country code lookups, plus a test override
 * and a hook that converts GPS coordinates to China coordinates.
 */
using System;

namespace SyraZo.Native
{
    public enum LocationManagerState
    {
        Enable,
        Disable
    }

    /// <summary>
    /// Plain double pair with no range check on either field.
    /// </summary>
    public struct LatLng
    {
        public double Latitude;
        public double Longitude;
    }

    /// <summary>
    /// Returns a value, so when several handlers subscribe to an event of this type, invoking it
    /// yields only the last handler's result.
    /// </summary>
    public delegate LatLng ConvertGPSLatLngToChinaLatLng(LatLng gpsLatLng);

    /// <summary>
    /// Holds the same TimeZone, DST diff, rule and flag set as TideData, plus a UTC time and DST
    /// begin and end.
    /// </summary>
    public struct TZLibInfo
    {
        public int TimeZone;
        public int DstDiff;
        public bool Dst;
        public int DstRule;
        public DateTime UTCTime;
        public DateTime Begin;
        public DateTime End;
    }

    #region 国コードマネージャー
    // CountryCode操作（国コード取得）
    public interface ILocationManager
    {
        #region ILocationManager
        event EventHandler<LocationManagerStateUpdateEventArgs> OnLocationManagerStateUpdated;

        LocationManagerState LocationManagerState { get; }

        bool IsNeedLocationEnabledForScan { get; }
        #endregion

        #region 国コード

        TZLibInfo GetTZLibInfo(double latitude, double longitude);

        event EventHandler<OnGetCountryCodeCompletedEventArgs> OnGetCountryCodeCompleted;

        // OnFinished返しで国コード一覧取得
        // 引数はOnGetCountryCodeCompletedにセット
        void GetCountryCodeAsync();

        // OnFinished返しで国コード一覧取得
        // 引数はOnGetCountryCodeCompletedにセット
        void GetCountryCodeAsync(double latitude, double longitude);

        // 現在位置から国コードを返す
        CountryCode GetCountryCode();

        // 指定位置から国コードを返す
        CountryCode GetCountryCode(double latitude, double longitude);

        bool UseTestCountryCode { get; set; }
        CountryCode TestCountryCode { get; set; }

        event ConvertGPSLatLngToChinaLatLng OnConvertGPSLatLngToChinaLatLng;

        #endregion
    }
    #endregion
}
