/*
 * Gives the app one shared entry point to city data. Lists, lookup by number, the HT city and the
 * test-location settings all forward to the ICityData implementation that Xamarin.Forms
 * DependencyService supplies. The only work done here is in CreateCity(string, ...), which turns a
 * display name into the watch's binary city-name form before handing it to the binary overload.
 */
using System.Collections.Generic;
using SyraZo.Internal;
using SyraZo.Native;
using Xamarin.Forms;

namespace SyraZo
{
    public class CityData
    {
        /// <summary>
        /// Length passed to WatchTextConverter.GetBinary whenever the string overload of CreateCity
        /// converts a name.
        /// </summary>
        private const int CityNameDataLength = 18;
        public static CityData Instance { get; } = new CityData();

        private readonly ICityData mCityData;

        #region プロパティ
        /// <summary>
        /// 代替ワールドタイムのテスト用特別処理を使用するか  // *** 本来はこのIF に存在すべきではないが利便上存在させている ************
        /// </summary>
        public bool UseTestLocationForHTCity
        {
            get => mCityData.UseTestLocationForHTCity;
            set => mCityData.UseTestLocationForHTCity = value;
        }

        /// <summary>
        /// 代替ワールドタイムのテスト用緯度  // *** 本来はこのIF に存在すべきではないが利便上存在させている ************
        /// </summary>
        public double TestLatitudeForHTCity
        {
            get => mCityData.TestLatitudeForHTCity;
            set => mCityData.TestLatitudeForHTCity = value;
        }

        /// <summary>
        /// 代替ワールドタイムのテスト用経度  // *** 本来はこのIF に存在すべきではないが利便上存在させている ************
        /// </summary>
        public double TestLongitudeForHTCity
        {
            get => mCityData.TestLongitudeForHTCity;
            set => mCityData.TestLongitudeForHTCity = value;
        }

        /// <summary>
        /// 代替ワールドタイムの都市情報 
        /// // *** 本来はこのIF に存在すべきではないが利便上存在させている ************
        /// </summary>
        /// <returns></returns>
        public City HTCity => mCityData.HTCity;



        /// <summary>WTアプリ時計の都市情報のリストを返却する。</summary>
        public List<City> WTAppCityList => mCityData.WTAppCityList;


        public List<City> AllCityList => mCityData.AllCityList;
        #endregion



        private CityData()
        {
            // Resolved once, when the static Instance is built; with no registered implementation,
            // every member throws NullReferenceException.
            mCityData = DependencyService.Get<ICityData>();
        }

        /// <summary>
        /// 都市情報を検索する
        /// </summary>
        /// <param name="cityNo"></param>
        /// <returns></returns>
        public City GetCity(uint cityNo)
        {
            // Returns whatever the implementation gives; CityUtils.GetWTAppCityOnSameCity treats a
            // null result as no such city.
            return mCityData.GetCity(cityNo);
        }

        /// <summary>
        /// 独自の都市を作成する。
        /// </summary>
        /// <param name="cityName"></param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <returns></returns>
        public City CreateCity(string cityName, double latitude, double longitude)
        {
            // Both overloads end in mCityData.CreateCity, so a text name differs from a binary one
            // only by this conversion.
            byte[] cityNameBinary = WatchTextConverter.GetBinary(cityName, CityNameDataLength);
            return CreateCity(cityNameBinary, latitude, longitude);
        }

        /// <summary>
        /// 独自の都市を作成する。
        /// </summary>
        /// <param name="cityNameBinary">ウォッチの都市データと同様の、通常の都市名、もしくは任意都市名</param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <returns></returns>
        public City CreateCity(byte[] cityNameBinary, double latitude, double longitude)
        {
            return mCityData.CreateCity(cityNameBinary, latitude, longitude);
        }
    }

}
