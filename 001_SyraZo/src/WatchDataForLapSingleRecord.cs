/*
 * Holds one lap record as a byte array and exposes it as a record with lap splits. The constructor
 * copies the input and, unless it already starts with two Identifier bytes, widens each six-byte
 * lap entry to seven bytes and prepends that two-byte header, the layout all readers here assume.
 * Records and splits are lazily cached views that keep only offsets into the shared Value.
 * Deleting a split folds its lap time into the next split, shifts later offsets and then cuts the
 * bytes out. Builder creates the six-byte input form from cumulative split times.
 */
using System;
using System.Collections.Generic;

namespace SyraZo
{
    public class WatchDataForLapSingleRecord: WatchDataForSplit
    {
        /// <summary>
        /// After normalization: two Identifier bytes, six BCD date bytes (YY MM DD hh mm ss), then
        /// seven-byte lap entries. The getter hands out the live array, which AddLapTime edits in
        /// place.
        /// </summary>
        public override byte[] Value { get; internal set; }

        /// <summary>
        /// True only if the record has at least one byte after its date, a BCD month of 1–12 and a
        /// day of 1–31; a header plus a bare date (8 bytes) is invalid.
        /// </summary>
        public override bool ValidData
        {
            get
            {
                List<Record> recordList = RecordList;
                if (recordList.Count == 0)
                {
                    return false;
                }

                var record = recordList[0] as InternalRecord;
                byte[] data = Value;
                if (record.StartIndex + InternalRecord.DateDataLength < data.Length)
                {
                    int month = LibraryUtils.ToIntFromBCD(data[record.StartIndex + 1]);
                    int day = LibraryUtils.ToIntFromBCD(data[record.StartIndex + 2]);
                    if ((1 <= month && month <= 12 && 1 <= day) && day <= 31)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public override List<Record> RecordList
        {
            get
            {
                if (mRecordList == null)
                {
                    mRecordList = LoadRecordList();
                }
                return new List<Record>(mRecordList);
            }
        }

        /// <summary>
        /// Set only when the constructor rewrote the input; stays false for input shorter than two
        /// bytes or already carrying the header.
        /// </summary>
        internal override bool Updated { get; set; } = false;

        /// <summary>
        /// Null until first read; DeleteRecord empties it rather than nulling it, so RecordList
        /// stays empty afterwards.
        /// </summary>
        private List<InternalRecord> mRecordList = null;

        public WatchDataForLapSingleRecord(byte[] value)
        {
            // The clone keeps normalization and later in-place edits off the caller's array; null
            // becomes an empty array, which UpdateData leaves as is.
            Value = (value != null) ? (byte[])value.Clone() : new byte[0];
            UpdateData();
        }

        private void UpdateData()
        {
            byte[] fixedValue = Value;
            // Fewer than two bytes, or a leading pair of Identifier bytes, counts as already
            // normalized.
            if (fixedValue.Length < 2 || (fixedValue[0] == InternalRecord.Identifier && fixedValue[1] == InternalRecord.Identifier))
            {
                return;
            }

            if (InternalRecord.DateDataLength < fixedValue.Length)
            {
                // Each pass inserts one byte, so the array grows by one and the step of 7 lands on
                // the next original six-byte entry. Example: 18 bytes; i = 6 inserts at 7 (19
                // bytes), i = 13 passes 13 + 6 <= 19 and inserts at 14 (20 bytes), i = 20 stops.
                for (int i = InternalRecord.DateDataLength; i + InternalRecord.InternalSplit.SplitDataLength - 1 <= fixedValue.Length; i+= InternalRecord.InternalSplit.SplitDataLength)
                {
                    for (int j = i; j < i + InternalRecord.InternalSplit.SplitDataLength - 1; j++)
                    {
                        if (fixedValue[j] == InternalRecord.InternalSplit.NoDataValue)
                        {
                            break;
                        }
                    }

                    // The zero goes right after the lap number and becomes the hours-hundreds byte
                    // that LapTimeInMills reads: [num, hh, mm, ss, tenths, ms] turns into [num, 0,
                    // hh, mm, ss, tenths, ms].
                    int insertPosition = i + 1;
                    byte[] fixedValue2 = new byte[fixedValue.Length + 1];
                    Array.Copy(fixedValue, 0, fixedValue2, 0, insertPosition);
                    Array.Copy(fixedValue, insertPosition, fixedValue2, insertPosition + 1, fixedValue.Length - insertPosition);
                    fixedValue = fixedValue2;
                }
            }

            // The header marks the data as normalized and is skipped by LoadRecordList, so the
            // record starts at offset 2.
            byte[] fixedValue3 = new byte[fixedValue.Length + 2];
            fixedValue3[0] = InternalRecord.Identifier;
            fixedValue3[1] = InternalRecord.Identifier;
            Array.ConstrainedCopy(fixedValue, 0, fixedValue3, 2, fixedValue.Length);
            fixedValue = fixedValue3;

            Value = fixedValue;
            Updated = true;
        }

        /// <summary>
        /// At most one record, at offset 2; two bytes or fewer give an empty list.
        /// </summary>
        private List<InternalRecord> LoadRecordList()
        {
            List<InternalRecord> recordList = new List<InternalRecord>();
            byte[] data = Value;

            int valueIndex = 2; // Remove header
            if (valueIndex < data.Length)
            {
                recordList.Add(new InternalRecord(this)
                {
                    StartIndex = valueIndex
                });
            }

            return recordList;
        }

        /// <summary>
        /// Keeps only the two header bytes, dropping the date and all laps, and empties the cached
        /// record list; a Value of two bytes or fewer is left unchanged.
        /// </summary>
        private void DeleteRecord(InternalRecord record)
        {
            byte[] data = Value;
            if (data.Length <= 2)
            {
                return;
            }

            byte[] newValue = new byte[2];
            Array.Copy(data, newValue, 2);

            Value = newValue;
            mRecordList?.Clear();
        }

        /// <summary>
        /// Copies everything except length bytes at index into a shorter array. Example: 22 bytes,
        /// index 8, length 7 give 15 bytes, with old bytes 15–21 now at 8–14. A range past the end
        /// is logged and nothing changes.
        /// </summary>
        private void DeletePartValue(int index, int length)
        {
            byte[] value = Value;
            if (value.Length < index + length)
            {
                Log.Error(Library.TAG, $"WatchDataForLapSingleRecord.DeletePartValue Illegal argument. valueLen={value.Length}, index={index}, length={length}");
                return;
            }

            byte[] newValue = new byte[value.Length - length];

            Array.Copy(value, 0, newValue, 0, index);
            Array.Copy(value, index + length, newValue, index, value.Length - (index + length));

            Value = newValue;
        }

        private class InternalRecord : Record
        {
            internal const byte Identifier = 250;
            /// <summary>
            /// Date fields in BCD: two-digit year, month, day, hour, minute, second.
            /// </summary>
            internal const int DateDataLength = 6;

            private readonly WatchDataForLapSingleRecord mOuterClass;

            internal byte[] Value { get => mOuterClass.Value; }

            internal int StartIndex { get; set; }

            /// <summary>
            /// Adds 2000 to the two-digit year, so only years 2000–2099 survive a Builder round
            /// trip. Needs a byte after the date plus a month of 1–12 and a day of 1–31, else it
            /// returns DateTime at zero ticks. Hour, minute and second go to the DateTime
            /// constructor unchecked, which throws ArgumentOutOfRangeException on values it cannot
            /// represent.
            /// </summary>
            public override DateTime StartDate
            {
                get
                {
                    byte[] value = mOuterClass.Value;
                    if (StartIndex + DateDataLength < value.Length)
                    {
                        int year = 2000 + LibraryUtils.ToIntFromBCD(value[StartIndex]);
                        int month = LibraryUtils.ToIntFromBCD(value[StartIndex + 1]);
                        int day = LibraryUtils.ToIntFromBCD(value[StartIndex + 2]);
                        int hour = LibraryUtils.ToIntFromBCD(value[StartIndex + 3]);
                        int minute = LibraryUtils.ToIntFromBCD(value[StartIndex + 4]);
                        int second = LibraryUtils.ToIntFromBCD(value[StartIndex + 5]);
                        if ((1 <= month && month <= 12 && 1 <= day) && day <= 31)
                        {
                            return new DateTime(year, month, day, hour, minute, second);
                        }
                    }
                    return new DateTime(0L);
                }
            }

            public override List<Split> SplitList
            {
                get
                {
                    if (mSplitList == null)
                        mSplitList = LoadSplitList();

                    return new List<Split>(mSplitList);
                }
            }

            private List<InternalSplit> mSplitList = null;

            internal InternalRecord(WatchDataForLapSingleRecord outerClass)
            {
                mOuterClass = outerClass;
            }

            /// <summary>
            /// Reads seven-byte entries after the date and stops at the first invalid one, so
            /// entries after a NoDataValue gap are not exposed. Each split links to the previous
            /// one for SplitTimeInMills.
            /// </summary>
            private List<InternalSplit> LoadSplitList()
            {
                List<InternalSplit> splitList = new List<InternalSplit>();
                byte[] value = Value;

                InternalSplit beforeSplit = null;
                for (int i = StartIndex + DateDataLength; i + InternalSplit.SplitDataLength <= value.Length; i += InternalSplit.SplitDataLength)
                {
                    InternalSplit split = new InternalSplit(this)
                    {
                        StartIndex = i,
                        BeforeSplit = beforeSplit,
                    };
                    if (!split.IsValid)
                    {
                        break;
                    }

                    splitList.Add(split);
                    beforeSplit = split;
                }

                return splitList;
            }

            public override void Delete()
            {
                mOuterClass.DeleteRecord(this);
            }

            /// <summary>
            /// Keeps later split times unchanged. Example: with laps 60000, 65000 and 70000,
            /// deleting the second makes the third lap 135000, so its split time stays 195000.
            /// </summary>
            private void DeleteSplit(InternalSplit split)
            {
                int splitIndex = split.StartIndex;
                // Read before StartIndex becomes -1 below, which would make this -1.
                long lapTime = split.LapTimeInMills;

                bool isFind = false;
                bool isAdd = false;
                InternalSplit backSplit = null;
                // Loops over a copy because the cached list is changed inside the loop.
                foreach (var internalSplit in new List<InternalSplit>(mSplitList))
                {
                    if (internalSplit == split)
                    {
                        mSplitList.Remove(internalSplit);
                        internalSplit.StartIndex = -1;
                        isFind = true;
                        continue;
                    }

                    if (isFind)
                    {
                        if (!isAdd)
                        {
                            // Written at the old offset, which is still correct because the bytes
                            // are cut only at the end.
                            internalSplit.AddLapTime(lapTime);
                            isAdd = true;
                        }
                        internalSplit.StartIndex -= InternalSplit.SplitDataLength;
                        internalSplit.BeforeSplit = backSplit;
                    }

                    // Skipped for the removed split, so the next split is relinked to the one
                    // before it.
                    backSplit = internalSplit;
                }
                mOuterClass.DeletePartValue(splitIndex, InternalSplit.SplitDataLength);
            }

            /// <summary>
            /// Entry layout: [number, hours hundreds, hours, minutes, seconds, tenths, last two ms
            /// digits], all BCD except the number.
            /// </summary>
            internal class InternalSplit : Split
            {
                internal const int SplitDataLength = 7;
                internal const byte NoDataValue = 255;

                private readonly InternalRecord mOuterClass;

                internal byte[] Value { get => mOuterClass.Value; }

                internal int StartIndex { get; set; }

                internal InternalSplit BeforeSplit { get; set; }

                /// <summary>
                /// False once deleted (StartIndex -1), when the entry runs past the end, or when
                /// any of its seven bytes is NoDataValue.
                /// </summary>
                internal bool IsValid
                {
                    get
                    {
                        var value = Value;
                        if (StartIndex < 0 || StartIndex + SplitDataLength > value.Length)
                        {
                            return false;
                        }

                        for (int i = StartIndex; i < StartIndex + SplitDataLength; i++)
                        {
                            if (value[i] == NoDataValue)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }

                public override int SplitNum
                {
                    get
                    {
                        if (IsValid)
                        {
                            var value = Value;
                            // The number byte is returned raw, not BCD-decoded.
                            return value[StartIndex] & 0xFF;
                        }

                        return -1;
                    }
                }

                /// <summary>
                /// Cumulative: this lap plus the previous split's split time, recursing down the
                /// BeforeSplit chain. Example: laps 60000 and 65000 give 60000 and 125000.
                /// </summary>
                public override long SplitTimeInMills
                {
                    get
                    {
                        var beforeSplit = BeforeSplit;
                        if (beforeSplit == null)
                        {
                            return LapTimeInMills;
                        }
                        else
                        {
                            return LapTimeInMills + beforeSplit.SplitTimeInMills;
                        }
                    }
                }

                /// <summary>
                /// Returns -1 for an invalid split. Example: fields 0,1,2,3,4,56 give 1 h, 2 min, 3
                /// s and 4×100+56 = 456 ms, so ((1×60+2)×60+3)×1000+456 = 3723456.
                /// </summary>
                public override long LapTimeInMills
                {
                    get
                    {
                        if (IsValid)
                        {
                            var value = Value;
                            int hour = LibraryUtils.ToIntFromBCD(value[StartIndex + 1]) * 100
                                    + LibraryUtils.ToIntFromBCD(value[StartIndex + 2]);
                            int minute = LibraryUtils.ToIntFromBCD(value[StartIndex + 3]);
                            int second = LibraryUtils.ToIntFromBCD(value[StartIndex + 4]);
                            int mills = LibraryUtils.ToIntFromBCD(value[StartIndex + 5]) * 100
                                    + LibraryUtils.ToIntFromBCD(value[StartIndex + 6]);
                            long time = hour;

                            time = time * 60 + minute;
                            time = time * 60 + second;
                            time = time * 1000 + mills;
                            return time;
                        }

                        return -1;
                    }
                }

                internal InternalSplit(InternalRecord outerClass)
                {
                    mOuterClass = outerClass;
                }

                public override void Delete()
                {
                    mOuterClass.DeleteSplit(this);
                }

                /// <summary>
                /// Rewrites the BCD fields in place in the shared Value; an invalid split is left
                /// alone. Example: 5250 + 60500 = 65750 writes 0, 0, 1, 5, 7, 50, which reads back
                /// as 65750.
                /// </summary>
                internal void AddLapTime(long addTimeInMillis)
                {
                    long time = LapTimeInMills;
                    if (time == -1)
                    {
                        return;
                    }

                    long newTime = time + addTimeInMillis;
                    byte[] value = Value;

                    value[StartIndex + 1] = LibraryUtils.ToBCDFromInt((int)(newTime / 1000 / 60 / 60 / 100));
                    value[StartIndex + 2] = LibraryUtils.ToBCDFromInt((int)(newTime / 1000 / 60 / 60 % 100));
                    value[StartIndex + 3] = LibraryUtils.ToBCDFromInt((int)(newTime / 1000 / 60 % 60));
                    value[StartIndex + 4] = LibraryUtils.ToBCDFromInt((int)(newTime / 1000 % 60));
                    value[StartIndex + 5] = LibraryUtils.ToBCDFromInt((int)(newTime / 100 % 10));
                    value[StartIndex + 6] = LibraryUtils.ToBCDFromInt((int)(newTime % 100));
                }
            }
        }

        public class Builder
        {
            private readonly DateTime mStartDate;
            private readonly List<long> mSplitTimeList = new List<long>();

            public Builder(DateTime startDate)
            {
                mStartDate = startDate;
            }

            /// <summary>
            /// Build takes each lap as the difference from the previously added time, so times are
            /// cumulative milliseconds in order of addition.
            /// </summary>
            public Builder AddSplitTime(long splitTime)
            {
                mSplitTimeList.Add(splitTime);
                return this;
            }

            public WatchDataForLapSingleRecord Build()
            {
                // Six bytes per lap, one fewer than stored, because the constructor inserts the
                // hours-hundreds byte. Example: two times give 18 bytes, stored as 22.
                int valueLength = InternalRecord.DateDataLength + 6 * mSplitTimeList.Count;
                byte[] value = new byte[valueLength];

                value[0] = LibraryUtils.ToBCDFromInt(mStartDate.Year % 100);
                value[1] = LibraryUtils.ToBCDFromInt(mStartDate.Month);
                value[2] = LibraryUtils.ToBCDFromInt(mStartDate.Day);
                value[3] = LibraryUtils.ToBCDFromInt(mStartDate.Hour);
                value[4] = LibraryUtils.ToBCDFromInt(mStartDate.Minute);
                value[5] = LibraryUtils.ToBCDFromInt(mStartDate.Second);

                for (int i = 0; i < mSplitTimeList.Count; i++)
                {
                    long lapTime;
                    // Example: split times 60000 and 125000 give laps 60000 and 65000.
                    if (i == 0)
                    {
                        lapTime = mSplitTimeList[i];
                    }
                    else
                    {
                        lapTime = mSplitTimeList[i] - mSplitTimeList[i - 1];
                    }

                    int valuesIndex = InternalRecord.DateDataLength + (i * 6);
                    // Lap numbers start at 1 and are stored as a plain byte.
                    value[valuesIndex] = (byte)(i + 1);
                    // Hours, minutes, seconds, the tenths digit and the last two ms digits; 65000
                    // gives 0, 1, 5, 0, 0.
                    value[valuesIndex + 1] = LibraryUtils.ToBCDFromInt((int)(lapTime / 60 / 60 / 1000));
                    value[valuesIndex + 2] = LibraryUtils.ToBCDFromInt((int)(lapTime / 60 / 1000 % 60));
                    value[valuesIndex + 3] = LibraryUtils.ToBCDFromInt((int)(lapTime / 1000 % 60));
                    value[valuesIndex + 4] = LibraryUtils.ToBCDFromInt((int)(lapTime / 100 % 10));
                    value[valuesIndex + 5] = LibraryUtils.ToBCDFromInt((int)(lapTime % 100));
                }
                return new WatchDataForLapSingleRecord(value);
            }
        }
    }
}
