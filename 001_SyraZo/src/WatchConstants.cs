/*
 * Shared enums for talking to the watch: GATT targets and result codes, brands, models, battery
 * and signal levels, and the kinds of raw display data, plus a display-name mapping for the last
 * of these.
 */
using SyraZo.Resx;
using System;
using static SyraZo.WatchConstants;

namespace SyraZo
{
    public static class WatchConstants
    {
        /// <summary>
        /// Result of a GATT read or write, carried by both response event argument types.
        /// </summary>
        public enum GattResult
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success,

            /// <summary>
            /// 失敗
            /// </summary>
            Failed,

            /// <summary>
            /// 針動作中
            /// </summary>
            MovingHand,
            NeedToRepairFromWatchSide,
        }
        public enum WatchBrand
        {
            Unknown,
            PHYS,
            EDIFICE,
            SHEEN,
            G_SHOCK,
            GRAVITYMASTER,
            G_STEEL,
            MR_G,
            BABY_G,
            RENLELOR,
            LINEAGE,
            RANGEMAN,
            MT_G,
        }
        /// <summary>
        /// The numbers are explicit, so adding or moving a member does not shift existing values;
        /// keep each number unchanged when adding models.
        /// </summary>
        public enum WatchModel
        {
            Unknown = 0,
            STB_1000 = 1,
            EQB_501 = 2,
            EQB_600 = 3,
            EQB_700 = 4,
            SHB_100 = 5,
            SHB_200 = 6,
            GPW_2000 = 7,
            MRG_G2000 = 8,
            MRG_B1000 = 9,
            GST_B100 = 10,
            GBA_800 = 11,
            BSA_B100 = 12,
            GBD_800 = 13,
            GMA_B800 = 14,
            OCW_G2000 = 15,
            LIW_B1000 = 16,
            GPR_B1000 = 17,
            GMW_B5000 = 18,
            GW_B5600 = 19,
            OCW_S4000 = 20,
            MTG_B1000 = 21,
            OCW_T3000 = 22,
            GR_B100 = 23,
            ECB_800 = 24,
            ECB_900 = 25,
            GST_B200 = 26,
            GWR_B1000 = 27,
            OCW_T200 = 28,
            GMC_B100 = 29,
            LIW_B1100 = 30,
            OCW_S5000 = 31,
            OCW_B1200 = 32,
            GG_B100 = 33,
            PRT_B50 = 34,
            OCW_B1300 = 35,
            OCW_B1400 = 36,
            EQB_1000 = 37,
            ECB_10 = 38,
            GMD_B800 = 39,
            GWF_A1000 = 40,
            QXMJ3 = 41,
            QXMJ5 = 42,
            QXMJ6 = 43,
            QXMJ7 = 44,
            QXMJ8 = 45,
            GrawaterVorg = 46,
            GrawaterTarg = 47,
            Gbdh1000 = 48,
            GwB5000 = 49,
            PremiumMsgMudmaster = 50,
        }
        /// <summary>
        /// Level5ChargeTry and Level5ChargeNow are the only levels that
        /// ConnectingWatch.NotifyBatteryChargeIfNeeded turns into a low-battery message.
        /// </summary>
        public enum BatteryLevel
        {
            Unknown,
            Level1,
            Level2,
            Level3,
            Level4,
            Level5,
            Level5ChargeTry,
            Level5ChargeNow
        }
        /// <summary>
        /// Level0 is the value ConnectingWatch.RssiLevel holds before any signal report.
        /// </summary>
        public enum RssiLevel
        {
            Level0,
            Level1,
            Level2,
            Level3,
            Level4,
            Level5
        }
        /// <summary>
        /// Each IWatchData payload names one of these as its destination, for example
        /// CityNameForHarbor or CountDownAlarmName; the values are explicit, so reordering members
        /// does not change them.
        /// </summary>
        public enum GattTarget
        {
            LinkCheck = 0,
            HTCityDstSetting = 1,
            WTCity = 2,
            SwapHTWTCity = 3,
            BLESetting = 4,
            BasicSetting = 5,
            AlarmSetting = 6,
            TimerSetting = 7,
            HandSetSetting = 8,
            CityNameForHarbor = 9,
            STWTargetTimeSetting = 10,
            ProgramTMRSetting = 11,
            STWControl = 12,
            ExerciseSetting = 13,
            TideData = 14,
            SensorSetting = 15,
            ReminderName = 16,
            ReminderSetting = 17,
            CountDownAlarmName = 18,
            CountDownAlarmSetting = 19,
            STWTargetLastTimeSetting = 20,
            CorrectSensor = 21,
            ModeCustomizeSetting = 22,
        }
        /// <summary>
        /// RegisteredWatch.DisplayDataList walks these in value order and skips GoogleAnalytics,
        /// which is parsed separately.
        /// </summary>
        public enum DisplayDataType
        {
            GoogleAnalytics,
            AirDataVersionInformation,
            ModuleID
        }

        /// <summary>
        /// Maps a member to its row title; any other value, such as an integer cast to the enum,
        /// returns null.
        /// </summary>
        internal static string ToDisplayString(this DisplayDataType type)
        {
            switch (type)
            {
                case DisplayDataType.GoogleAnalytics: return "Google Analytics";
                case DisplayDataType.AirDataVersionInformation: return "Air Data Version Information";
                case DisplayDataType.ModuleID: return "Module ID";
            }
            return null;
        }
    }
}
