/*
 * Tide record for a harbor: location, time zone and DST fields, and a high tide time given as uint
 * hour and minute plus a UTC date.
 */
using System;

namespace SyraZo.Native
{
    #region Tide
    public struct TideData
    {
        public string CityName;
        public int HarborListNo;
        public int HarborId;
        public int TimeZone;
        public int DSTDiff;
        public int DSTRule;
        public bool Dst;
        public double Latitude;
        public double Longitude;
        public uint HighTideHour;
        public uint HighTideMinute;
        public DateTime HighTideUTCDate;
        public string Identifier;
    }
    #endregion
}
