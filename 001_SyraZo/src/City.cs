/*
 * Defines the abstract city record that concrete city sources fill in, and turns their raw
 * internal names into display strings through CityUtils. Equality is by CityNo and DstSetting,
 * plus the current time zone for city numbers whose type is Unknown. The hash uses only the first
 * two, and stays consistent because the extra time-zone check can only make fewer objects equal.
 */
using System;
using SyraZo.Internal;

// ライブラリ設計書 5.2.2 都市情報
namespace SyraZo
{
    public abstract class City
    {
        // 代替ワールドタイム都市のCityNoは65534
        // *** 本来はこのIF に存在すべきではないが利便上存在させている ************
        public abstract uint CityNo { get; }
        // *********************************************************************

        /// <summary>
        /// 都市名を返却する。
        /// </summary>
        public string CityName => CityUtils.GetDisplayCityNameForApp(CityNo, CityNameInternal, WatchCityNameBinary);
        protected abstract string CityNameInternal { get; }

        /// <summary>
        /// 国・地域の英字名を返却する。
        /// </summary>
        public string CountryName => CityUtils.GetDisplayCountryNameForApp(CountryNameInternal);
        protected abstract string CountryNameInternal { get; }

        /// <summary>
        /// ウォッチの都市データの都市名称を文字列で取得する。
        /// </summary>
        public string WatchCityName {
            // A non-null binary name takes precedence and is decoded from offset 0; the internal
            // string is used only when there is no binary.
            get {
                byte[] binary = WatchCityNameBinary;
                return (binary == null) ? WatchCityNameInternal : WatchTextConverter.GetText(binary, 0);
            }
        }
        protected abstract string WatchCityNameInternal { get; }

        /// <summary>
        /// ウォッチの都市データの都市名称をバイナリで取得する。
        /// </summary>
        public abstract byte[] WatchCityNameBinary { get; }

        ///<summary>
        /// 経度を時:分:秒*70000.0 ((東経+、西経-))で返却する。
        ///</summary>
        public abstract double Longitude { get; }

        ///<summary>
        /// 緯度を度*70000.0((北緯+、南緯-））で返却する。
        ///</summary>
        public abstract double Latitude { get; }

       /// <summary>
        /// 自動設定対象とする時差であるかを返却する。
        /// </summary>
        public abstract uint WTGroupNo { get; }

        /// <summary>
        /// False only for CityNo 0xFFFE; every other number gives true.
        /// </summary>
        public bool IsVisibleDate => CityNo != 0xFFFE;

        /// <summary>
        /// 国旗画像ファイルの名称を返却する。
        /// </summary>
        public abstract string FlagImageFileName { get;  }

        /// <summary>
        /// 夏時間対応の指定が可能かを確認する。
        /// </summary>
        public abstract bool EnabledDstSetting { get; }

        /// <summary>
        /// 夏時間の対応状況を指定する
        /// </summary>
        public abstract CityConstants.DstSetting DstSetting { get; set; }

        /// <summary>
        /// 都市情報の時刻情報を返却する
        /// </summary>
        public abstract CityTimeInfo CityTimeInfo { get; }

        /// <summary>
        /// 夏時間適用期間を返却する
        /// </summary>
        public abstract DstPeriod DstPeriod { get; }

        public abstract City Clone { get; }

        public override bool Equals(object obj)
        {
            // Because GetType is compared, two different City subclasses are never equal, even
            // with the same CityNo.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            //このクラスのEqualsメソッドは、都市情報のクラスのオブジェクトとくらべていい
            City comp = obj as City;

            if (CityNo != comp.CityNo)
            {
                return false;
            }

            if (DstSetting != comp.DstSetting)
            {
                return false;
            }

            // Only Unknown-type numbers also compare time zones. Example: CityNo 40000 gives 40000
            // / 10000 = 4, which is Unknown, so two such cities with different
            // CityTimeInfo.TimeZone are unequal. CityTimeInfo must be non-null on both objects for
            // this to be read.
            if (CityUtils.GetCityType(CityNo) == CityConstants.CityType.Unknown
                && CityTimeInfo.TimeZone != comp.CityTimeInfo.TimeZone)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // All fields are integer.
            int result = 17;
            // Example: CityNo 5 gives 31 * 17 + 5 = 532, then 31 * 532 = 16492 plus the DstSetting
            // hash.
            result = 31 * result + ((int)CityNo);
            result = 31 * result + DstSetting.GetHashCode();
            return result;
        }
    }
}
