/*
 * Classifies city numbers by range and derives the display strings that City shows.
 * GetWTAppCityOnSameCity uses that classification and CityData to map any known city onto the WT
 * app city with the same watch city name.
 */
using System;
using SyraZo.Internal;
using SyraZo.Properties;

namespace SyraZo
{
    public static class CityUtils
    {
        public static CityConstants.CityType GetCityType(uint cityNo)
        {
            // Integer division picks a band of 10000: 0–8999 is WTApp, 9000–9999 WTAppVirtual,
            // 10000–19999 Preset, 20000–39999 HT, and 40000 upward Unknown. Example: 25123 / 10000
            // = 2, which gives HT.
            uint type = cityNo / 10000;
            if (type == 0)
            {
                return cityNo < 9000 ? CityConstants.CityType.WTApp : CityConstants.CityType.WTAppVirtual;
            }
            else if (type == 1)
            {
                return CityConstants.CityType.Preset;
            }
            else if (type == 2)
            {
                return CityConstants.CityType.HT;
            }
            else if (type == 3)
            {
                return CityConstants.CityType.HT;
            }
            else
            {
                return CityConstants.CityType.Unknown;
            }
        }

        public static City GetWTAppCityOnSameCity(uint cityNo)
        {
            CityData data = CityData.Instance;
            City city = data.GetCity(cityNo);
            if (city == null)
            {
                return null;
            }
            // Unknown numbers return null even when the lookup found a city; WTAppVirtual, Preset
            // and HT cities go on to the name search below.
            CityConstants.CityType type = GetCityType(cityNo);
            if (type == CityConstants.CityType.WTApp)
            {
                return city;
            }
            else if (type == CityConstants.CityType.Unknown)
            {
                return null;
            }

            string sourceWatchCityName = city.WatchCityName;
            // The first non-virtual WT app city whose watch city name matches exactly wins; if
            // none matches, the result is null.
            foreach (City wtAppCity in data.WTAppCityList)
            {
                if (GetCityType(wtAppCity.CityNo) == CityConstants.CityType.WTAppVirtual)
                {
                    continue;
                }
                string destWacthCityName = wtAppCity.WatchCityName;
                if (destWacthCityName != null && destWacthCityName.Equals(sourceWatchCityName))
                {
                    return wtAppCity;
                }
            }

            return null;
        }

        internal static string GetDisplayCityNameForApp(uint cityNo, string name, byte[] watchCityNameBinary)
        {
            // For the not-set number the internal name is ignored, and the watch binary is decoded
            // instead, falling back to the unknown-name resource.
            if (cityNo == 0xFFFD) // 都市のnot set
            {
                return watchCityNameBinary == null ? Resources.CityNameUnknown : WatchTextConverter.GetText(watchCityNameBinary, 0);
            }
            else if (name == null || name.Length == 0)
            {
                // A null or empty name shows as the hyphen resource instead of an empty string.
                return Resources.CityNameHyphen;
            }
            return CityUtils.GetDisplayNameForApp(name);
        }

        internal static string GetDisplayCountryNameForApp(string name)
        {
            if ("Hong Kong" == name)
            {
                // These two names are replaced whole and skip the underscore replacement.
                return "Hong Kong SAR";
            }
            else if ("Taiwan" == name)
            {
                return "Taiwan Region";
            }
            return CityUtils.GetDisplayNameForApp(name);
        }

        private static string GetDisplayNameForApp(string name)
        {
            // Turns underscores into spaces, so "New_York" becomes "New York"; a null name stays
            // null.
            return name?.Replace('_', ' ');
        }
    }
}
