/*
 * Country enums; HK comes last, so HK is 5 and Unknown is 4, and any insertion shifts them.
 */
namespace SyraZo
{
    #region Time Zone
    public enum CountryCode
    {
        CN,
        TW,
        KR,
        OTH,
        Unknown,
        HK
    }
    #endregion

    public enum CountryOfSpec
    {
        Unknown,
        Japan,
        Other
    }
}
