/*
 * Watch data transmit states, failure reasons and a raw data holder.
 */
namespace SyraZo.Native
{
    #region WatchData

    public enum WatchDataTransmitProgressState
    {
        Transmitting,
        Completed,
        Canceled
    }

    public enum WatchDataCannotTransmitReason
    {
        /// <summary>
        /// Unknown is 0 and the default.
        /// </summary>
        Unknown,
        LowBattery,
        LowTemperature,
        CancelRequest,
        NoTransmittableWatchData,
        IllegalState,
        NoTransmittableLogData,
        NoTransmitterLogData
    }

    public struct WatchDataInfo
    {
        /// <summary>
        /// Null in a default-initialized WatchDataInfo.
        /// </summary>
        public byte[] Value;
    }

    #endregion
}
