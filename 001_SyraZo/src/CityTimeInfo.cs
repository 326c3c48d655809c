/*
 * Plain public-field holder for a city's date, DST flag and time-zone values.
 */
using System;

namespace SyraZo
{
    public class CityTimeInfo
    {
        public DateTime DateTime;
        public bool Dst;
        public int TimeZone;
        public int TimeZoneDSTOff;
        public int TimeZoneDSTOn;
    }
}
