/*
 * Maps one reminder record onto a caller-supplied array of at least 10 bytes. Byte 0 is the
 * reminder number, and byte 1 packs an on/off bit, a two-bit set type and a two-bit repeat type.
 * Bytes 2 to 4 and 5 to 7 hold start and end dates as two-digit year, month and day, byte 8 holds
 * one bit per weekday, and byte 9 is zeroed on construction. Reads have side effects. The date
 * getters write the current date of CityData's HT city into bytes that do not form a valid date,
 * and the Value getter copies the start date into the end date when the set type is Day. So each
 * read of Value can change the bytes it returns.
 */
using System;

namespace SyraZo
{
    public class WatchSettingForReminderData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get { return WatchConstants.GattTarget.ReminderSetting; }
        }

        public byte[] Value
        {
            get
            {
                // Runs before the array is handed out, so a Day reminder yields matching start and
                // end dates. It may also fill an invalid start date with today's date.
                UpdateStartAndEndDateOnReminderSetType();
                return mValue;
            }
        }

        private readonly byte[] mValue;

        // 時刻以外のアラーム設定に一つでも値が入っていればtrue。
        public bool ValidData
        {
            get
            {
                // Byte 0, the reminder number, is skipped. A record whose other bytes are all zero
                // therefore counts as empty even with a non-zero number, and an empty array is
                // empty too.
                if (0 < mValue.Length)
                {
                    // オフ、設定種類、日付、週設定の値検査
                    for (var i = 1; i < mValue.Length; i++)
                    {
                        if (mValue[i] != 0)
                            return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        // mValue[0]
        public int ReminderNo
        {
            // -1 marks an empty array, a value no stored byte can give.
            get { return mValue.Length == 0 ? -1 : (int)mValue[ReminderNoOffset]; }
            set { if (0 < mValue.Length) mValue[ReminderNoOffset] = (byte)value; }
        }
        private const int ReminderNoOffset = 0;

        // mValue[1]ビット0
        public bool IsReminderOn
        {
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
        public ReminderSetType ReminderSetType
        {
            // With fewer than two bytes the set type reads as Day, which also sends
            // UpdateStartAndEndDateOnReminderSetType into its copy.
            get { return 1 < mValue.Length ? (ReminderSetType)((mValue[ConditionOffset] >> ConditionSetTypeBitShift) & ConditionSetTypeBitMask) : ReminderSetType.Day; }
            set
            {
                if (1 < mValue.Length)
                {
                    // Clears bits 1 and 2 (0x06) and ORs in the shifted type, keeping the on/off
                    // bit and the repeat-type bits.
                    mValue[ConditionOffset] = (byte)(mValue[ConditionOffset] & ~(ConditionSetTypeBitMask << ConditionSetTypeBitShift));
                    mValue[ConditionOffset] |= (byte)((byte)value << ConditionSetTypeBitShift);
                }
            }
        }
        private const int ConditionSetTypeBitShift = 1;
        private const int ConditionSetTypeBitMask = 0x03;

        // mValue[1]ビット3から4
        public ReminderRepeatType ReminderRepeatType
        {
            // Repeat type lives in bits 3 and 4: a stored 0x19 (binary 11001) shifted right by
            // three and masked gives repeat type 3.
            get { return 1 < mValue.Length ? (ReminderRepeatType)((mValue[ConditionOffset] >> ConditionRepeatTypeBitShift) & ConditionRepeatTypeBitMask) : ReminderRepeatType.OneTime; }
            set
            {
                if (1 < mValue.Length)
                {
                    // Clears 0x18 before ORing, so bits 0 to 2 and 5 to 7 keep their values.
                    mValue[ConditionOffset] = (byte)(mValue[ConditionOffset] & ~(ConditionRepeatTypeBitMask << ConditionRepeatTypeBitShift));
                    mValue[ConditionOffset] |= (byte)((byte)value << ConditionRepeatTypeBitShift);
                }
            }
        }
        private const int ConditionRepeatTypeBitShift = 3;
        private const int ConditionRepeatTypeBitMask = 0x03;

        // mValue[2], mValue[3], mValue[4]
        public DateTime StartDate
        {
            get
            {
                if (StartDayOffset < mValue.Length)
                {
                    // Year bytes hold only two digits and are read back as 2000 onward, so a
                    // decoded year of 24 gives 2024.
                    int year = LibraryUtils.ToIntFromBCD(mValue[StartYearOffset]);
                    int month = LibraryUtils.ToIntFromBCD(mValue[StartMonthOffset]);
                    int day = LibraryUtils.ToIntFromBCD(mValue[StartDayOffset]);
                    // Day is checked against the length of that month, so 31 February falls back
                    // to today below.
                    if (1 <= month && month <= 12 && 1 <= day && day <= DateTime.DaysInMonth(2000 + year, month))
                    {
                        return new DateTime(2000 + year, month, day);
                    }
                }

                // Fallback for a short array or an invalid date, such as month 0 in an all-zero
                // record. Today's date from the HT city clock is written back through the setter
                // and returned as is, including any time of day it carries. A valid stored date
                // comes back at midnight.
                var dateOnHt = CityData.Instance.HTCity.CityTimeInfo.DateTime;
                StartDate = dateOnHt;
                return dateOnHt;
            }
            set
            {
                if (StartDayOffset < mValue.Length)
                {
                    // Year % 100 keeps two digits, so 2024 is stored as 24, while 1999 is stored
                    // as 99 and reads back as 2099.
                    mValue[StartYearOffset] = LibraryUtils.ToBCDFromInt(value.Year % 100);
                    mValue[StartMonthOffset] = LibraryUtils.ToBCDFromInt(value.Month);
                    mValue[StartDayOffset] = LibraryUtils.ToBCDFromInt(value.Day);
                }
            }
        }
        private const int StartYearOffset = 2;
        private const int StartMonthOffset = 3;
        private const int StartDayOffset = 4;

        // mValue[5], mValue[6], mValue[7]
        public DateTime EndDate
        {
            get
            {
                if (EndDayOffset < mValue.Length)
                {
                    int year = LibraryUtils.ToIntFromBCD(mValue[EndYearOffset]);
                    int month = LibraryUtils.ToIntFromBCD(mValue[EndMonthOffset]);
                    int day = LibraryUtils.ToIntFromBCD(mValue[EndDayOffset]);
                    if (1 <= month && month <= 12 && 1 <= day && day <= DateTime.DaysInMonth(2000 + year, month))
                    {
                        return new DateTime(2000 + year, month, day);
                    }
                }

                // Uses the same fallback as StartDate: a missing or invalid end date is replaced
                // by today's date from the HT city clock and stored.
                var dateOnHt = CityData.Instance.HTCity.CityTimeInfo.DateTime;
                EndDate = dateOnHt;
                return dateOnHt;
            }
            set
            {
                if (EndDayOffset < mValue.Length)
                {
                    mValue[EndYearOffset] = LibraryUtils.ToBCDFromInt(value.Year % 100);
                    mValue[EndMonthOffset] = LibraryUtils.ToBCDFromInt(value.Month);
                    mValue[EndDayOffset] = LibraryUtils.ToBCDFromInt(value.Day);
                }
            }
        }
        private const int EndYearOffset = 5;
        private const int EndMonthOffset = 6;
        private const int EndDayOffset = 7;

        // mValue[8] ビット0
        public bool IsWeeklySundayOn
        {
            // Byte 8 holds one bit per weekday, Sunday in bit 0 through Saturday in bit 6; no
            // property here uses bit 7. Each accessor needs at least 9 bytes and leaves the other
            // bits alone when writing.
            get { return 8 < mValue.Length ? (mValue[WeeklyOffset] & WeeklySundayOffOnBitMask) != 0 : false; }
            set
            {
                if (8 < mValue.Length)
                {
                    if (value)
                        mValue[WeeklyOffset] |= WeeklySundayOffOnBitMask;
                    else
                        mValue[WeeklyOffset] = (byte)(mValue[WeeklyOffset] & ~WeeklySundayOffOnBitMask);
                }
            }
        }
        private const int WeeklyOffset = 8;
        private const int WeeklySundayOffOnBitMask = 0x01;

        // mValue[8] ビット1
        public bool IsWeeklyMondayOn
        {
            get { return 8 < mValue.Length ? (mValue[WeeklyOffset] & WeeklyMondayOffOnBitMask) != 0 : false; }
            set
            {
                if (8 < mValue.Length)
                {
                    if (value)
                        mValue[WeeklyOffset] |= WeeklyMondayOffOnBitMask;
                    else
                        mValue[WeeklyOffset] = (byte)(mValue[WeeklyOffset] & ~WeeklyMondayOffOnBitMask);
                }
            }
        }
        private const int WeeklyMondayOffOnBitMask = 0x02;

        // mValue[8] ビット2
        public bool IsWeeklyTuesdayOn
        {
            get { return 8 < mValue.Length ? (mValue[WeeklyOffset] & WeeklyTuesdayOffOnBitMask) != 0 : false; }
            set
            {
                if (8 < mValue.Length)
                {
                    if (value)
                        mValue[WeeklyOffset] |= WeeklyTuesdayOffOnBitMask;
                    else
                        mValue[WeeklyOffset] = (byte)(mValue[WeeklyOffset] & ~WeeklyTuesdayOffOnBitMask);
                }
            }
        }
        private const int WeeklyTuesdayOffOnBitMask = 0x04;

        // mValue[8] ビット3
        public bool IsWeeklyWednesdayOn
        {
            get { return 8 < mValue.Length ? (mValue[WeeklyOffset] & WeeklyWednesdayOffOnBitMask) != 0 : false; }
            set
            {
                if (8 < mValue.Length)
                {
                    if (value)
                        mValue[WeeklyOffset] |= WeeklyWednesdayOffOnBitMask;
                    else
                        mValue[WeeklyOffset] = (byte)(mValue[WeeklyOffset] & ~WeeklyWednesdayOffOnBitMask);
                }
            }
        }
        private const int WeeklyWednesdayOffOnBitMask = 0x08;

        // mValue[8] ビット4
        public bool IsWeeklyThursdayOn
        {
            get { return 8 < mValue.Length ? (mValue[WeeklyOffset] & WeeklyThursdayOffOnBitMask) != 0 : false; }
            set
            {
                if (8 < mValue.Length)
                {
                    if (value)
                        mValue[WeeklyOffset] |= WeeklyThursdayOffOnBitMask;
                    else
                        mValue[WeeklyOffset] = (byte)(mValue[WeeklyOffset] & ~WeeklyThursdayOffOnBitMask);
                }
            }
        }
        private const int WeeklyThursdayOffOnBitMask = 0x10;

        // mValue[8] ビット5
        public bool IsWeeklyFridayOn
        {
            get { return 8 < mValue.Length ? (mValue[WeeklyOffset] & WeeklyFridayOffOnBitMask) != 0 : false; }
            set
            {
                if (8 < mValue.Length)
                {
                    if (value)
                        mValue[WeeklyOffset] |= WeeklyFridayOffOnBitMask;
                    else
                        mValue[WeeklyOffset] = (byte)(mValue[WeeklyOffset] & ~WeeklyFridayOffOnBitMask);
                }
            }
        }
        private const int WeeklyFridayOffOnBitMask = 0x20;

        // mValue[8] ビット6
        public bool IsWeeklySaturdayOn
        {
            get { return 8 < mValue.Length ? (mValue[WeeklyOffset] & WeeklySaturdayOffOnBitMask) != 0 : false; }
            set
            {
                if (8 < mValue.Length)
                {
                    if (value)
                        mValue[WeeklyOffset] |= WeeklySaturdayOffOnBitMask;
                    else
                        mValue[WeeklyOffset] = (byte)(mValue[WeeklyOffset] & ~WeeklySaturdayOffOnBitMask);
                }
            }
        }
        private const int WeeklySaturdayOffOnBitMask = 0x40;

        private const int ContinuReminderDataOffset = 9;

        /// <summary>
        /// Byte 9 is always set to 0 in the caller's own array. The array must therefore have at
        /// least 10 bytes or the constructor throws IndexOutOfRangeException, and a null array
        /// throws NullReferenceException.
        /// </summary>
        public WatchSettingForReminderData(byte[] value)
        {
            mValue = value;

            // 予約値セット
            mValue[ContinuReminderDataOffset] = 0;
        }

        /// <summary>
        /// The default 10-byte array is the smallest the constructor accepts. Its all-zero dates
        /// are invalid, so the first date read replaces them with today.
        /// </summary>
        public WatchSettingForReminderData() : this (new byte[10])
        {
        }

        /// <summary>
        /// アラームオプション設定が日選択だったら開始日付と終了日付を同じにする
        /// </summary>
        private void UpdateStartAndEndDateOnReminderSetType()
        {
            // For a Day reminder, reading StartDate may first store today's date when bytes 2 to 4
            // are invalid, and the EndDate setter then overwrites bytes 5 to 7 with it. Other set
            // types leave both dates as stored.
            if (this.ReminderSetType == ReminderSetType.Day)
            {
                EndDate = StartDate;
            }
        }
    }
}
