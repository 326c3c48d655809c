/*
 * Digital attention, display type and time correction value types.
 */
using System.Collections.Generic;

namespace SyraZo
{
    #region General

    public struct DigitalAttentionData
    {
        public int Date;
        public int BatteryPeak;
        public int SelfCharge;
        public int SleepInMinute;
        public int GpsTimePlaceGetCount;
        /// <summary>
        /// Null in a default-initialized DigitalAttentionData.
        /// </summary>
        public List<HandType> AutoHandSetHands;
    }

    public enum DigitalAttentionDisplayType
    {
        ChargeWarning,
        SupportCenter,
        MagneticField
    }
    #endregion

    #region Time Correction

    public struct HandAngle
    {
        public HandType HandType;
        public double Angle;
    }

    public struct HandSetWriteCounter
    {
        public int MotorNum;
        /// <summary>
        /// This is an int, while HandSetCommand.Counter is a uint, so moving values between them
        /// needs a cast.
        /// </summary>
        public int Counter;
    }
    #endregion
}
