/*
 * Realm-persisted record of per-watch settings keyed by a string Identifier. It holds cached
 * world-time city data, two 64-bit battery notification times, and the flags, judge dates and hand
 * values used by three digital attention algorithms.
 */
using Realms;
using System;

namespace SyraZo.Internal
{
    internal class WatchRealmObject : RealmObject
    {
        [Preserve]
        public string Identifier { get; set; }

        [Preserve]                  //ウォッチ端末から取得した世界時計リストの都市情報
        public string WTCityHistories { get; set; }

        [Preserve]
        public Int64 NotifyTimeBatteryChargeTry { get; set; }

        [Preserve]
        public Int64 NotifyTimeBatteryChargeNow { get; set; }

        [Preserve]
        public bool DigitalAttentionForceUnderBatteryLevel5 { get; set; }
        [Preserve]
        public int DigitalAttentionAlgorithm1Flag { get; set; }
        [Preserve]
        public  Int64 DigitalAttentionAlgorithm1JudgeDate { get; set; }
        [Preserve]
        public int DigitalAttentionAlgorithm2Flag { get; set; }
        [Preserve]
        public Int64 DigitalAttentionAlgorithm2JudgeDate { get; set; }
        /// <summary>
        /// Unlike the judge dates of the first two algorithms, which are Int64, this date is stored
        /// as a 32-bit int.
        /// </summary>
        [Preserve]
        public int DigitalAttentionAlgorithm3Date { get; set; }
        [Preserve]
        public int DigitalAttentionAlgorithm3Hands { get; set; }
    }
}
