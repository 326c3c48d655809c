/*
 * Holds the world-time city list for the picker and answers search queries against it. The
 * constructor keeps only cities whose type is WTApp and sorts them by name. SearchCities filters
 * that list with a case-insensitive substring match on city or country name.
 */
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo;

namespace EvtaBex
{
    class WorldTimeCityListPageModel
    {
        readonly List<City> mCities;
        public System.Collections.Generic.List<City> Cities { get { return mCities; } }

        //コンストラクタ
        public WorldTimeCityListPageModel()
        {
            mCities = SyraZo.CityData.Instance.WTAppCityList
                .Where(city => (CityUtils.GetCityType(city.CityNo) == CityConstants.CityType.WTApp))
                .OrderBy(city => city.CityName)
                .ToList()
                ;
        }
        /*
         関数定義
         */
        public List<City> SearchCities(string filter)
        {
            // A null or empty filter returns a new copy of the full list, so callers can change
            // the result without changing mCities.
            if (!string.IsNullOrEmpty(filter))
            {
                var result = mCities
                    .Where(city => IsTargetCity(city, filter))
                    .OrderBy(city => city.CityName)
                    .ToList()
                    ;
                return result;
            }
            else
            {
                return new List<City>(mCities);
            }
        }
        static bool IsTargetCity(City city, string filter)
        {
            // Ordinal, case-insensitive matching: the filter "par" matches a city named Paris as
            // well as any country name that contains "par".
            return
                    (city.CityName.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (city.CountryName.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0)
                ;
        }
    }
}
