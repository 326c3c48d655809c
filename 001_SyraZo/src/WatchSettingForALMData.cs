using System;

namespace SyraZo
{
    /// <summary>
    /// This class is for generating the setting data which transmits
    /// to a watch to use work-time-table or alarm-time-table.
    /// The type of setting data in this class is ALM.
    /// </summary>
    public class WatchSettingForALMData : IWatchData
    {
        /// <summary>
        /// Offset of alarm condition.
        /// </summary>
        private const uint ConditionOffset = 0x00;

        /// <summary>
        /// Offset of alarm option.
        /// </summary>
        private const uint OptionOffset = 0x01;

        /// <summary>
        /// Offset of alarm time hour.
        /// </summary>
        private const uint HourOffset = 0x02;

        /// <summary>
        /// Offset of alarm time minute.
        /// </summary>
        private const uint MinuteOffset = 0x03;

        /// <summary>
        /// Bit mask to set alarm condition.
        /// </summary>
        private const byte SetAlarmConditionBitMask = 0x40;

        /// <summary>
        /// Bit mask to set on-time alarm condition.
        /// </summary>
        private const byte SetOnetimeConditionBitMask = 0x20;

        /// <summary>
        /// Bit mask to set snooze alarm condition.
        /// </summary>
        private const byte SetSnoozeConditionBitMask = 0x10;

        /// <summary>
        /// Bit mask to clear alarm condition.
        /// </summary>
        private const byte ClearConditionBitMask = 0x8f;

        /// <summary>
        /// Bit mask to set alarm-signal.
        /// </summary>
        private const byte SetAlarmForSignalBitMask = 0x80;

        /// <summary>
        /// Bit mask to change alarm option.
        /// </summary>
        private const byte IsChangeOptionBitMask = 0x40;

        /// <summary>
        /// The data of a ALM.
        /// </summary>
        private readonly byte[] mValue;

        /// <summary>
        /// Get the target of transmitting.
        /// The type of transmitting data in this class is AlarmSetting.
        /// </summary>
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.AlarmSetting;
            }
        }

        /// <summary>
        /// Get the data of alarm setting. Transmit this data to watch, if you access data of watch.
        /// </summary>
        public byte[] Value
        {
            get
            {
                return mValue;
            }
        }

        /// <summary>
        /// Create a WatchSettingForALMData object from a byte array.
        /// </summary>
        /// <param name="value">
        /// A byte array
        /// </param>
        public WatchSettingForALMData(byte[] value)
        {
            // The array is kept by reference, so the changes below and from SetAlarmInfo also
            // change the caller's array.
            mValue = value;

            // Set alarming signal off.
            for (uint tAlarmNum = 1; (tAlarmNum * OneAlarmByteSize) <= mValue.Length; ++tAlarmNum)
            {
                int tOffset = (int)(GetValueOffset(tAlarmNum) + OptionOffset);
                mValue[tOffset] = (byte)(mValue[tOffset] & ~IsChangeOptionBitMask);
            }
        }

        /// <summary>
        /// Get information of alarm. Please call this method if you update a watch.
        /// The range of alarm number is 1-5.
        /// </summary>
        /// <param name="alarmNum">
        /// Number of alarm
        /// </param>
        /// <returns>Set time and status about alarm.</returns>
        public AlarmInfo GetAlarmInfo(uint alarmNum)
        {
            byte[] tValue = mValue;
            int tOffset = GetValueOffset(alarmNum);
            var ret = new AlarmInfo();

            // Check alarm status.
            if ((tValue[tOffset] & SetAlarmConditionBitMask) != 0)
            {
                if ((tValue[tOffset] & SetOnetimeConditionBitMask) != 0)
                {
                    ret.AlarmCondition = AlarmCondition.Onetime;
                }
                else if ((tValue[tOffset] & SetSnoozeConditionBitMask) != 0)
                {
                    ret.AlarmCondition = AlarmCondition.Snooze;
                }
                else
                {
                    ret.AlarmCondition = AlarmCondition.Daily;
                }
            }
            else
            {
                ret.AlarmCondition = AlarmCondition.Off;
            }

            // Check alarming signal.
            if (alarmNum == 1)
            {
                ret.Signal = ((tValue[tOffset] & SetAlarmForSignalBitMask) != 0);
            }

            // Check alarm time.
            ret.Hour = tValue[tOffset + HourOffset];
            ret.Minute = tValue[tOffset + MinuteOffset];

            return ret;
        }

        /// <summary>
        /// Set on/off alarm, and set time alarm. Please call this method if you update a watch.
        /// The range of alarm number is 1-5.
        /// </summary>
        /// <param name="alarmNum">
        /// Number of alarm
        /// </param>
        /// <param name="alarmInfo">
        /// Alarm status and time.
        /// </param>
        public void SetAlarmInfo(uint alarmNum, AlarmInfo alarmInfo)
        {
            byte[] tValue = mValue;
            int tOffset = GetValueOffset(alarmNum);

            // Initialize alarm status.
            tValue[tOffset] &= ClearConditionBitMask;

            // Set alarm status.
            switch (alarmInfo.AlarmCondition)
            {
                case AlarmCondition.Onetime:
                    tValue[tOffset] |= (SetOnetimeConditionBitMask | SetAlarmConditionBitMask);
                    break;
                case AlarmCondition.Daily:
                    tValue[tOffset] |= SetAlarmConditionBitMask;
                    break;
                case AlarmCondition.Snooze:
                    tValue[tOffset] |= (SetSnoozeConditionBitMask | SetAlarmConditionBitMask);
                    break;
                case AlarmCondition.Off:
                    break;
            }

            // Set alarming signal.
            if (alarmNum == 1)
            {
                if (alarmInfo.Signal)
                {
                    tValue[tOffset] |= SetAlarmForSignalBitMask;
                }
                else
                {
                    tValue[tOffset] = (byte)(tValue[tOffset] & ~SetAlarmForSignalBitMask);
                }
            }

            // Set changed flag.
            tValue[tOffset + OptionOffset] |= IsChangeOptionBitMask;

            // Set alarm time.
            tValue[tOffset + HourOffset] = (byte)alarmInfo.Hour;
            tValue[tOffset + MinuteOffset] = (byte)alarmInfo.Minute;

        }

        /// <summary>
        /// Get the index of setting data of the specified alarm number.
        /// </summary>
        /// <param name="alarmNum">
        /// Number of alarm
        /// </param>
        /// <returns>
        /// Index of setting data.
        /// </returns>
        private int GetValueOffset(uint alarmNum)
        {
            // A number out of range is logged and falls back to alarm 1, so that alarm's slot is
            // read or overwritten instead. A buffer shorter than 4 bytes still fails on access.
            if (alarmNum < 1 || Value.Length < (alarmNum * OneAlarmByteSize))
            {
                Log.Warn(Library.TAG, "WatchSettingForALMData Invalid alarm number. num=" + alarmNum);
                alarmNum = 1;
            }

            return (int)(alarmNum - 1) * OneAlarmByteSize;
        }

        /// <summary>
        /// Size of the specified alarm number.
        /// </summary>
        internal const int OneAlarmByteSize = 4;

    }
}
