/*
 * Groups three enums for city handling: the kind of city a city number stands for, the summer-time
 * setting that goes with a city, and the kind of summer-time period.
 */
namespace SyraZo
{
    public static class CityConstants
    {
        /// <summary>
        /// City kinds by city number (see CityUtils.GetCityType).
        /// </summary>
        public enum CityType
        {
            Unknown,
            WTApp,
            WTAppVirtual,
            Preset,
            HT,
        }

        public enum DstSetting
        {
            Hide,
            On,
            Off,
            Auto,
        }

        public enum DstPeriodType
        {
            Unknown,
            NoDst,
            FixedDst,
            Normal,
        }
    }
}
