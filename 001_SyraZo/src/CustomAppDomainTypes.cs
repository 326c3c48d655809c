/*
 * Declares value types and enums for watch settings: customizable function and display slots,
 * stopwatch targets, reminders, timers, alarms, power save, display language and a five-city
 * world-time struct, with ReminderData placed in SyraZo.Native. Most of these enums are
 * byte-based, so every value must fit 0 to 255. Members without an explicit value count up from
 * the one before.
 */
namespace SyraZo
{
    #region Dual Dial World Time
    /// <summary>
    /// Five separate City fields rather than an array, so a slot can't be reached by index.
    /// </summary>
    public struct WT5CityInfo
    {
        public City WTCity1;
        public City WTCity2;
        public City WTCity3;
        public City WTCity4;
        public City WTCity5;
    }
    #endregion

    #region Master Settings

    #region Customized Watch

    /// <summary>
    /// BARO starts at 1 and the rest count up to ALTI = 10; NoSelect is 255, the byte maximum, and
    /// the default 0 matches no member.
    /// </summary>
    public enum CustomizeFunctionMode : byte
    {
        NoSelect = 255,

        BARO = 1,
        TEMP,
        REC,
        SUN,
        STW,
        TMR,
        ALM,
        WT,
        COMP,
        ALTI,
    }

    /// <summary>
    /// Same scheme as CustomizeFunctionMode: WeekAndDate = 1 up to SunrizeAndSunset = 8, NoSelect =
    /// 255, and 0 is unnamed.
    /// </summary>
    public enum CustomizeDisplayMode : byte
    {
        NoSelect = 255,

        WeekAndDate = 1,
        Date,
        BarographAndDate,
        Barograph,
        BTTime,
        WTTime,
        Step,
        SunrizeAndSunset,
    }

    #endregion

    public enum RunningMode
    {
        //通常動作
        Normal,
        //ウォッチ型動作
        VirtualWatchMode,
        //自動テストモード
        AutoTest
    }

    #endregion

    public enum DualTaskMode : byte
    {
        Data,
        GPS,
        BARO,
        SunriseSunset,
        WorldTime
    }

    public enum STWTargetLastTimeSetType : byte
    {
        FastestLap,
        TargetLap,
        LastLap
    }

    /// <summary>
    /// Hours, minutes and seconds are separate uint fields; nothing here bounds minutes or seconds
    /// to 59.
    /// </summary>
    public struct STWTargetTimeInfo
    {
        public uint Hour;
        public uint Minute;
        public uint Second;
    }


    public enum WeekLanguage : byte
    {
        English,
        Spanish,
        French,
        German,
        Italian,
        Russian,
    }

    public enum DateOrder : byte
    {
        YMD,
        YDM,
        MDY,
        DMY
    }

    public enum ReminderSetType : byte
    {
        Day,
        Term,
        Week,
    }

    public enum ReminderRepeatType : byte
    {
        OneTime,
        EveryYear,
        EveryMonth
    }

    public struct ProgramTimerInfo
    {
        public ProgramTimerBeep Beep;
        public uint Minute;
        public uint Second;
    }

    public enum ProgramTimerBeep : byte
    {
        Walkout1,
        Walkout2,
        Rush,
        Rest
    }

    public enum CountDownAlarmSetType : byte
    {
        Daily,
        OneTime,
        Schedule
    }

    public enum DirectStart : byte
    {
        STW,
        TMR
    }

    public enum MainMode : byte
    {
        DualDialWorldTime,
        Chronograph,
    }

    /// <summary>
    /// Off is 2, so a default-initialized field reads OnceAWeek, not Off.
    /// </summary>
    public enum PowerSaveMode : byte
    {
        OnceAWeek,
        EveryDay,
        Off
    }

    public enum LightTimeSetting : byte
    {
        Short,
        Long,
    }
}

namespace SyraZo.Native
{
    /// <summary>
    /// Holds a reminder's name data and its settings data as two separate fields.
    /// </summary>
    public struct ReminderData
    {
        public WatchReminderNameData ReminderNameData;
        public WatchSettingForReminderData SettingForReminderData;

    }
}
