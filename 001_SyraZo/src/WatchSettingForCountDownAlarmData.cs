/*
 * Maps one countdown alarm record onto a caller-supplied byte array. Byte 0 is the alarm number,
 * and byte 1 packs an on/off bit, a two-bit set type and a signal bit. Bytes 2 to 5 hold a start
 * date and bytes 6 and 7 a start time, converted through LibraryUtils BCD helpers. A 0xFF in the
 * year, month or day bytes marks that part as repeating, and the date getters then report 0.
 * Clearing a repeat flag refills the field from the current date of CityData's HT city. The
 * StartYear, StartMonth and StartDay setters ignore writes while the marker sits in their first
 * byte, so the repeat flag must be cleared before them.
 */
using System;

namespace SyraZo
{
    public class WatchSettingForCountDownAlarmData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get { return WatchConstants.GattTarget.CountDownAlarmSetting; }
        }

        public byte[] Value
        {
            get { return mValue; }
        }

        private readonly byte[] mValue;

        // mValue[0]
        public int CountDownAlarmNo
        {
            // An empty array reads as -1, a value no stored byte can give, since bytes read as 0
            // to 255.
            get { return mValue.Length == 0 ? -1 : (int)mValue[CountDownAlarmNoOffset]; }
            set { if (0 < mValue.Length) mValue[CountDownAlarmNoOffset] = (byte)value; }
        }
        private const int CountDownAlarmNoOffset = 0;

        // mValue[1]ビット0
        public bool IsCountDownAlarmOn
        {
            // Every accessor on byte 1 needs at least two bytes. With a shorter array they read as
            // false or Daily and ignore writes.
            get { return 1 < mValue.Length ? (mValue[ConditionOffset] & ConditionOffOnBitMask) != 0 : false; }
            set
            {
                if (1 < mValue.Length)
                {
                    if (value)
                        mValue[ConditionOffset] |= ConditionOffOnBitMask;
                    else
                        mValue[ConditionOffset] = (byte)(mValue[ConditionOffset] & ~ConditionOffOnBitMask);
                }
            }
        }
        private const uint ConditionOffset = 1;
        private const int ConditionOffOnBitMask = 0x01;

        // mValue[1]ビット1から2
        public CountDownAlarmSetType CountDownAlarmSetType
        {
            // Shifts byte 1 right by one and keeps two bits, so a stored 0x05 (bits 0 and 2 set)
            // gives set type 2.
            get { return 1 < mValue.Length ? (CountDownAlarmSetType)((mValue[ConditionOffset] >> ConditionSetTypeBitShift) & ConditionSetTypeBitMask) : CountDownAlarmSetType.Daily; }
            set
            {
                if (1 < mValue.Length)
                {
                    // Clears bits 1 and 2 (mask 0x06) before ORing in the shifted value, so the
                    // on/off bit 0 and the signal bit 3 keep their state.
                    mValue[ConditionOffset] = (byte)(mValue[ConditionOffset] & ~(ConditionSetTypeBitMask << ConditionSetTypeBitShift));
                    mValue[ConditionOffset] |= (byte)((byte)value << ConditionSetTypeBitShift);
                }
            }
        }
        private const int ConditionSetTypeBitShift = 1;
        private const int ConditionSetTypeBitMask = 0x03;

        // mValue[1]ビット3
        public bool IsSetSignal
        {
            get { return 1 < mValue.Length ? (mValue[ConditionOffset] & ConditionSetAlarmForSignalBitMask) != 0 : false; }
            set
            {
                if (1 < mValue.Length)
                {
                    if (value)
                        mValue[ConditionOffset] |= ConditionSetAlarmForSignalBitMask;
                    else
                        mValue[ConditionOffset] = (byte)(mValue[ConditionOffset] & ~ConditionSetAlarmForSignalBitMask);
                }
            }
        }
        private const int ConditionSetAlarmForSignalBitMask = 0x08;

        public bool IsRepeatEveryYear
        {
            get
            {
                if (StartYearOffset + 1 < mValue.Length)
                {
                    // Either year byte holding 0xFF counts as yearly repeat. The setter, however,
                    // always writes the marker into both bytes.
                    return (mValue[StartYearOffset] == 0xFF || mValue[StartYearOffset + 1] == 0xFF);
                }
                return false;
            }
            set
            {
                if (StartYearOffset + 1 < mValue.Length)
                {
                    if (value)
                    {
                        mValue[StartYearOffset] = 0xFF;
                        mValue[StartYearOffset + 1] = 0xFF;
                    }
                    else
                    {
                        // Turning repeat off does something only when a marker is present. It
                        // overwrites both year bytes with the current year from the HT city's
                        // clock, so an earlier start year does not come back.
                        if (mValue[StartYearOffset] == 0xFF || mValue[StartYearOffset + 1] == 0xFF)
                        {
                            var curDateTime = CityData.Instance.HTCity.CityTimeInfo.DateTime;
                            LibraryUtils.SetBCDFromInt(mValue, StartYearOffset, 2, curDateTime.Year, false);
                        }
                    }
                }
            }
        }

        public bool IsRepeatEveryMonth
        {
            get
            {
                if (StartMonthOffset < mValue.Length)
                {
                    // Monthly and daily repeat each use a single marker byte, at index 4 and 5.
                    return (mValue[StartMonthOffset] == 0xFF);
                }
                return false;
            }
            set
            {
                if (StartMonthOffset < mValue.Length)
                {
                    if (value)
                    {
                        mValue[StartMonthOffset] = 0xFF;
                    }
                    else
                    {
                        // Replaces the marker with the current month from that clock. If the byte
                        // already holds a month, switching repeat off leaves it alone.
                        if (mValue[StartMonthOffset] == 0xFF)
                        {
                            var curDateTime = CityData.Instance.HTCity.CityTimeInfo.DateTime;
                            mValue[StartMonthOffset] = LibraryUtils.ToBCDFromInt(curDateTime.Month);
                        }
                    }
                }
            }
        }

        public bool IsRepeatEveryDay
        {
            get
            {
                if (StartDayOffset < mValue.Length)
                {
                    return (mValue[StartDayOffset] == 0xFF);
                }
                return false;
            }
            set
            {
                if (StartDayOffset < mValue.Length)
                {
                    if (value)
                    {
                        mValue[StartDayOffset] = 0xFF;
                    }
                    else
                    {
                        if (mValue[StartDayOffset] == 0xFF)
                        {
                            var curDateTime = CityData.Instance.HTCity.CityTimeInfo.DateTime;
                            mValue[StartDayOffset] = LibraryUtils.ToBCDFromInt(curDateTime.Day);
                        }
                    }
                }
            }
        }

        // mValue[2]から3
        public int StartYear
        {
            get
            {
                // Reports 0 both for a short array and while yearly repeat is on, so the value
                // alone cannot tell these cases apart.
                if (((StartYearOffset + 1) < mValue.Length) && !IsRepeatEveryYear)
                {
                    return LibraryUtils.GetIntFromBCD(mValue, StartYearOffset, 2, false);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Writes only when byte 2 is not the 0xFF marker, so a yearly-repeat alarm keeps
                // its marker.
                if ((StartYearOffset + 1) < mValue.Length && (mValue[StartYearOffset] != 0xFF) && !(mValue[StartYearOffset] == 0xFF))
                {
                    LibraryUtils.SetBCDFromInt(mValue, StartYearOffset, 2, value, false);
                }
            }
        }
        private const int StartYearOffset = 2;

        // mValue[4]
        public int StartMonth
        {
            get
            {
                // Returns 0 while the month marker is set. Otherwise the byte is decoded with
                // LibraryUtils.ToIntFromBCD.
                if (StartMonthOffset < mValue.Length && !IsRepeatEveryMonth)
                {
                    return LibraryUtils.ToIntFromBCD(mValue[StartMonthOffset]);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Ignored while monthly repeat is on, so set IsRepeatEveryMonth to false first.
                // That call fills in the current month, and this write then replaces it.
                if (StartMonthOffset < mValue.Length && (mValue[StartMonthOffset] != 0xFF))
                {
                    this.mValue[StartMonthOffset] = LibraryUtils.ToBCDFromInt(value);
                }
            }
        }
        private const int StartMonthOffset = 4;

        // mValue[5]
        public int StartDay
        {
            get
            {
                if (StartDayOffset < mValue.Length && !IsRepeatEveryDay)
                {
                    return LibraryUtils.ToIntFromBCD(mValue[StartDayOffset]);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Follows the same rule as StartMonth, for the daily marker in byte 5: clear
                // IsRepeatEveryDay before writing.
                if (StartDayOffset < mValue.Length && (mValue[StartDayOffset] != 0xFF))
                {
                    this.mValue[StartDayOffset] = LibraryUtils.ToBCDFromInt(value);
                }
            }
        }
        private const int StartDayOffset = 5;

        // mValue[6]
        public int StartHour
        {
            get
            {
                // Hour and minute have no repeat marker; each only needs its byte to exist.
                if (StartHourOffset < mValue.Length)
                {
                    return LibraryUtils.ToIntFromBCD(mValue[StartHourOffset]);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (StartHourOffset < mValue.Length)
                {
                    this.mValue[StartHourOffset] = LibraryUtils.ToBCDFromInt(value);
                }
            }
        }
        private const int StartHourOffset = 6;

        // mValue[7]
        public int StartMinute
        {
            get
            {
                if (StartMinuteOffset < mValue.Length)
                {
                    return LibraryUtils.ToIntFromBCD(mValue[StartMinuteOffset]);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (StartMinuteOffset < mValue.Length)
                {
                    this.mValue[StartMinuteOffset] = LibraryUtils.ToBCDFromInt(value);
                }
            }
        }
        private const int StartMinuteOffset = 7;

        /// <summary>
        /// Keeps the caller's array, so every setter above edits that array directly.
        /// </summary>
        public WatchSettingForCountDownAlarmData(byte[] value)
        {
            mValue = value;
        }
    }
}
