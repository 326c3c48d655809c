/*
 * Enums for air data kinds, the reasons an update cannot be applied, and write progress states.
 */
namespace SyraZo.Native
{
    #region AirData

    /// <summary>
    /// None is the last member (12), so default(AirData) is Dst, not None.
    /// </summary>
    public enum AirData
    {
        Dst,
        LeapSecond,
        WatchSoft,
        Map,
        SonyFirm,
        DordarioFirm,
        BLEFirm,
        BatteryAlarm,
        SolarStateAlarm,
        FloatingCoinAlarm,
        MountingMarginAlarm,
        AlarmExtend,
        None
    }

    /// <summary>
    /// Unknown is 0, so an unset reason reads as Unknown.
    /// </summary>
    public enum AirDataCannotUpdatedReason
    {
        Unknown,
        UpdateAskTimeout,
        LowBattery,
        LowTemperature,
        CancelRequest,
        AirDataInvalid,
        IllegalState,
        AirDataAlreadyLatest,
        AirDataLargerThanWatchCanReceive
    }


    public enum AirDataWriteProgressState
    {
        Writing,
        Completed,
        Canceled
    }
    #endregion
}
