namespace SyraZo.Native
{
    /// <summary>
    /// All fields are free strings, not parsed dates or numbers, because markers such as "no data"
    /// share the same field.
    /// </summary>
    public struct ProductWarrantyInfo
    {
        // 通常対象国: "C/N(MCBJ),EU(BFA)"、保証対象国外: ""
        public string ModelNameGlobal;

        // 通常対象国: "YYYY/M/D"、"no data" 、"no warranty" 、保証対象国外: ""
        public string WarrantyStartDate;

        // 通常対象国の日本製品: "2年間"、通常対象国の日本製品外: "1年間"、"no data" 、"no warranty" 、保証対象国外: ""
        public string WarrantyPeriod;
    }

    /// <summary>
    /// Incomplete = 0 is the default, so an unset status never reads as Success.
    /// </summary>
    public enum PPLSerialStatus
    {
        /// <summary>
        /// Authenticate結果未確定
        /// </summary>
        Incomplete,

        /// <summary>
        /// Authenticate失敗
        /// </summary>
        Failed,

        /// <summary>
        /// Authenticate成功
        /// </summary>
        Success
    }
}
