using System;
using System.Collections.Generic;

namespace SyraZo
{
    /// <summary>
    /// This class is for access to a WatchDataForSplitSingleRecord
    /// transmitted from a watch.
    /// </summary>
    public class WatchDataForSplitSingleRecord : WatchDataForSplit
    {
        /// <summary>
        /// Valid data value.
        /// </summary>
        public override Byte[] Value { get; internal set; }

        /// <summary>
        /// This method returns whether the retention data is valid.
        /// </summary>
        /// <returns>
        /// Whether the retention data is valid.
        /// True if the retention data is valid, false otherwise.
        /// </returns>
        public override bool ValidData
        {
            get
            {
                // RecordList builds a fresh copy on every read, so this local keeps one snapshot
                // for the checks below.
                List<Record> tRecordList = RecordList;
                if (tRecordList.Count == 0)
                {
                    return false;
                }

                // LoadRecordList only creates InternalRecord instances, so this cast holds for any
                // list built here.
                InternalRecord tRecord = (InternalRecord)tRecordList[0];
                Byte[] value = Value;
                // The date block needs the bytes up to StartIndex + 6; checking with "<" also
                // requires at least one byte after it.
                if (tRecord.StartIndex + 6 < value.Length)
                {
                    int tMonth = LibraryUtils.ToIntFromBCD(value[tRecord.StartIndex + 1]);
                    int tDay = LibraryUtils.ToIntFromBCD(value[tRecord.StartIndex + 2]);
                    // Only month and day are checked, so a record with an out-of-range hour or
                    // minute still counts as valid.
                    if (1 <= tMonth && tMonth <= 12 && 1 <= tDay && tDay <= 31)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// This method returns a list of all records.
        /// </summary>
        /// <returns>
        /// A list of all records.
        /// A copy of the internal managed list.
        /// </returns>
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
        /// Whether this object is updated.
        /// </summary>
        internal override bool Updated { get; set; } = false;

        /// <summary>
        /// A list of all records.
        /// </summary>
        private List<InternalRecord> mRecordList = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">
        /// An original Byte array of this data.
        /// </param>
        public WatchDataForSplitSingleRecord(byte[] value)
        {
            // The array is cloned so that later in-place rewrites, such as SetHourValue, never
            // touch the caller's buffer. Null becomes an empty array, and UpdateData then returns
            // early because its length is below 2.
            Value = value == null ? new byte[0] : (byte[])value.Clone();
            UpdateData();
        }

        /// <summary>
        /// This member method updates the data to the format of mobile application.
        /// </summary>
        private void UpdateData()
        {
            byte[] tValue = Value;
            // A buffer that already starts with two 0xFA bytes has already been converted, so it
            // is left as is and Updated stays false. This keeps the conversion from running twice
            // on stored data.
            if (tValue.Length < 2 || (tValue[0] == (byte)0xFA && tValue[1] == (byte)0xFA))
            {
                // Error.
                return;
            }

            // The first 6 bytes are the start date; split data starts at index 6.
            if (6 < tValue.Length)
            {
                // Each received split is one byte shorter than SplitDataLength (6 bytes instead of
                // 7). The loop inserts one zero byte per split, so the step of 7 moves over the
                // grown split plus the start of the next one.
                for (int mCurrentIndex = 6; (mCurrentIndex + InternalRecord.InternalSplit.SplitDataLength - 1) <= tValue.Length;
                    mCurrentIndex += InternalRecord.InternalSplit.SplitDataLength)
                {
                    // This scan for 0xFF only leaves the inner loop. It does not stop the
                    // insertion below, so padding splits are widened too.
                    for (int tIndex = mCurrentIndex;
                        tIndex < (mCurrentIndex + InternalRecord.InternalSplit.SplitDataLength - 1);
                        ++tIndex)
                    {
                        if (tValue[tIndex] == 0xFF)
                        {
                            break;
                        }
                    }

                    // The zero byte goes after the split-number byte and becomes the high hour
                    // byte. For example, the split "01 02 03 04 05 06" becomes "01 00 02 03 04 05
                    // 06".
                    int tInsertIndex = mCurrentIndex + 1;
                    // A new array is allocated for each split, so converting n splits costs about
                    // O(n²) copying.
                    byte[] tNewValue = new byte[tValue.Length + 1];
                    Array.Copy(tValue, 0, tNewValue, 0, tInsertIndex);
                    Array.Copy(tValue, tInsertIndex, tNewValue, tInsertIndex + 1, tValue.Length - tInsertIndex);

                    tValue = tNewValue;
                }
            }

            // Insert 250.
            byte[] tValue_2 = new byte[tValue.Length + 2];
            // The two 250 (0xFA) bytes mark the buffer as converted; the check at the top tests
            // for them. They also move the date to StartIndex 2.
            tValue_2[0] = 250;
            tValue_2[1] = 250;
            // This places the whole received buffer after the two marker bytes, which grows the
            // total length by 2.
            Array.ConstrainedCopy(tValue, 0, tValue_2, 2, tValue.Length);
            tValue = tValue_2;

            // Set Value back.
            Value = tValue;

            // Update the items after the second split.
            foreach (Record tRecord in RecordList)
            {
                // This holds the number of whole days added so far; it grows by one day each time
                // a wrap is found.
                long tOldSplitTimeInMills = 0;
                // This starts at -1 so that a first split of zero does not count as a wrap.
                long tBeforeSplitTimeInMills = -1;
                foreach (Record.Split tSplit in tRecord.SplitList)
                {
                    long tNewSplitTimeInMills = tSplit.SplitTimeInMills + tOldSplitTimeInMills;
                    if (tNewSplitTimeInMills <= tBeforeSplitTimeInMills)
                    {
                        tNewSplitTimeInMills += 24L * 60 * 60 * 1000;
                        tOldSplitTimeInMills += 24L * 60 * 60 * 1000;
                    }
                    // Hours are only rewritten after the first wrap, so splits within one day keep
                    // their bytes unchanged.
                    if (tOldSplitTimeInMills > 0)
                    {
                        // Set hour valuse to convert correct value.
                        ((InternalRecord.InternalSplit)tSplit).SetHourValue((int)(tNewSplitTimeInMills / (60 * 60) / 1000));
                    }
                    tBeforeSplitTimeInMills = tNewSplitTimeInMills;
                }
            }
            // Updated tells GetWatchDataInfo that it should save the rewritten buffer.
            Updated = true;
        }

        /// <summary>
        /// This method loads all records.
        /// </summary>
        /// <returns>
        /// A list of all records.
        /// </returns>
        private List<InternalRecord> LoadRecordList()
        {
            List<InternalRecord> tRecordList = new List<InternalRecord>();
            Byte[] tValue = Value;
            // The buffer holds at most one record, and that record starts after the two marker
            // bytes. A buffer of 2 bytes or fewer gives an empty list, and ValidData is then
            // false.
            if (2 < tValue.Length)
            {
                tRecordList.Add(new InternalRecord(this) { StartIndex = 2 });
            }
            return tRecordList;
        }

        /// <summary>
        /// This method deletes the specified record.
        /// </summary>
        /// <param name="record">
        /// The record to delete.
        /// </param>
        private void DeleteRecord(InternalRecord record)
        {
            Byte[] tOldValue = Value;
            if (!(tOldValue.Length > 2))
            {
                return;
            }

            // This keeps only the two marker bytes, so the buffer still counts as already
            // converted.
            Byte[] tNewValue = new Byte[2];
            Array.Copy(tOldValue, tNewValue, 2);
            Value = tNewValue;

            // Only the list is cleared, so a later RecordList read returns an empty list instead
            // of reloading it.
            mRecordList?.Clear();
        }

        /// <summary>
        /// This method deletes the specified value.
        /// </summary>
        /// <param name="index">
        /// The start index of deleting area.
        /// </param>
        /// <param name="length">
        /// The length of deleting area.
        /// </param>
        private void DeletePartValue(int index, int length)
        {
            Byte[] tOldValue = Value;
            // When the range would run past the end, the request is logged and nothing changes.
            if (tOldValue.Length < index + length)
            {
                Log.Error(Library.TAG, "WatchDataForSplitSingleRecord.DeletePartValue "
                    + "Illegal argument. valueLen=" + tOldValue.Length
                    + ", index=" + index + ", length=" + length);
                return;
            }

            Byte[] tNewValue = new Byte[tOldValue.Length - length];
            Array.Copy(tOldValue, 0, tNewValue, 0, index);
            Array.Copy(tOldValue, index + length, tNewValue, index, tOldValue.Length - (index + length));

            Value = tNewValue;
        }

        // Internal Classes .........................................

        /// <summary>
        /// This class is for access to a record in a WatchDataForSplitSingleRecord.
        /// </summary>
        private class InternalRecord : Record
        {
            /// <summary>
            /// Identifier value of a record.
            /// </summary>
            internal const byte Identifier = 0xFA;

            /// <summary>
            /// The byte length of a date.
            /// </summary>
            internal const int DateDataLength = 6;

            /// <summary>
            /// A reference of a WatchDataForSplitSingleRecord object that contained this object.
            /// </summary>
            private readonly WatchDataForSplitSingleRecord mOuterClass;

            /// <summary>
            /// An original Byte array of stored record data. Not a copy.
            /// </summary>
            internal Byte[] Value
            {
                get
                {
                    return mOuterClass.Value;
                }
            }

            /// <summary>
            /// The start index from an original Byte array of this record.
            /// </summary>
            internal int StartIndex { get; set; }

            /// <summary>
            /// Started date when running split.
            /// </summary>
            public override System.DateTime StartDate
            {
                get
                {
                    Byte[] tValue = mOuterClass.Value;

                    // Reading offsets 0 to 5 needs StartIndex + 5 < Length; the strict check here
                    // also requires at least one split byte to follow.
                    if (StartIndex + DateDataLength < tValue.Length)
                    {
                        // The year is stored as two BCD digits, so it is read as 2000 plus 0 to
                        // 99.
                        int tYear = 2000 + LibraryUtils.ToIntFromBCD(tValue[StartIndex + 0]);
                        int tMonth = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 1]);
                        int tDay = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 2]);
                        int tHour = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 3]);
                        int tMinute = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 4]);
                        int tSecond = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 5]);

                        if (1 <= tMonth && tMonth <= 12 && 1 <= tDay && tDay <= 31)
                        {
                            // An hour, minute or second out of range, or a day that does not exist
                            // in the month (such as 31 in April), makes this constructor throw.
                            return new System.DateTime(tYear, tMonth, tDay, tHour, tMinute, tSecond, 0);
                        }
                    }

                    // A DateTime of ticks 0 stands for "no valid date".
                    return new System.DateTime(0);
                }
            }

            /// <summary>
            /// A list of split data.
            /// </summary>
            public override List<Split> SplitList
            {
                get
                {
                    if (mSplitList == null)
                    {
                        mSplitList = LoadSplitList();
                    }
                    return new List<Split>(mSplitList);
                }
            }

            /// <summary>
            /// A list of split data.
            /// </summary>
            private List<InternalSplit> mSplitList = null;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="outerClass">
            /// A reference of a WatchDataForSplitSingleRecord object that contains this object.
            /// </param>
            internal InternalRecord(WatchDataForSplitSingleRecord outerClass)
            {
                mOuterClass = outerClass;
            }

            /// <summary>
            /// This member method loads all split data.
            /// </summary>
            /// <returns>
            /// A list of split data.
            /// </returns>
            private List<InternalSplit> LoadSplitList()
            {
                List<InternalSplit> tSplitList = new List<InternalSplit>();
                Byte[] tValue = mOuterClass.Value;
                InternalSplit tBeforeSplit = null;
                // Splits are read in 7-byte steps directly after the 6-byte date. Reading stops at
                // the first incomplete split or the first split containing 0xFF.
                for (int tIndex = StartIndex + DateDataLength; (tIndex + InternalSplit.SplitDataLength) <= tValue.Length;
                    tIndex += InternalSplit.SplitDataLength)
                {
                    // BeforeSplit links each split to the one before it so that LapTimeInMills can
                    // subtract.
                    InternalSplit tSplit = new InternalSplit(this) { StartIndex = tIndex, BeforeSplit = tBeforeSplit };
                    if (!tSplit.IsValid)
                    {
                        break;
                    }
                    tSplitList.Add(tSplit);
                    tBeforeSplit = tSplit;
                }
                return tSplitList;
            }

            /// <summary>
            /// This method deletes this object.
            /// </summary>
            public override void Delete()
            {
                mOuterClass.DeleteRecord(this);
            }

            /// <summary>
            /// This method deletes the specified the split data of this record.
            /// </summary>
            /// <param name="split">
            /// The split data of this record to delete.
            /// </param>
            private void DeleteSplit(InternalSplit split)
            {
                // Delete and update the next piece.
                int tDeleteIndex = split.StartIndex;
                bool isAfterSplit = false;
                InternalSplit tBeforeSplit = null;
                // The loop walks over a copy because mSplitList is changed inside it.
                foreach (InternalSplit tSplit in new List<InternalSplit>(mSplitList))
                {
                    if (tSplit == split)
                    {
                        mSplitList.Remove(tSplit);
                        // A StartIndex of -1 makes IsValid false, so any reference to the removed
                        // split that is still held reports -1 times.
                        tSplit.StartIndex = -1;
                        isAfterSplit = true;
                        continue;
                    }
                    if (isAfterSplit)
                    {
                        // Every later split moves 7 bytes to the left to match the bytes removed
                        // below. Its predecessor link skips the deleted split.
                        tSplit.StartIndex -= InternalSplit.SplitDataLength;
                        tSplit.BeforeSplit = tBeforeSplit;
                    }
                    tBeforeSplit = tSplit;
                }
                // The bytes are removed after the offsets are moved, because both steps use the
                // index the split had before deletion.
                mOuterClass.DeletePartValue(tDeleteIndex, InternalSplit.SplitDataLength);
            }

            /// <summary>
            /// This class is for access to one split data in a WatchDataForSplitSingleRecord or a WatchDataForSplitMultiRecord.
            /// </summary>
            internal class InternalSplit : Split
            {
                /// <summary>
                /// The byte length of a single piece of split data.
                /// </summary>
                internal new const int SplitDataLength = 7;

                /// <summary>
                /// Value of data that is not.
                /// </summary>
                internal const byte NoDataValue = 0xff;

                /// <summary>
                /// A reference of a WatchDataForSplitSingleRecord object that contails this object.
                /// </summary>
                private readonly InternalRecord mOuterClass;

                /// <summary>
                /// An original Byte array. Not a copy.
                /// </summary>
                internal Byte[] Value
                {
                    get
                    {
                        return mOuterClass.Value;
                    }
                }

                /// <summary>
                /// The start index from an original Byte array of this split data.
                /// </summary>
                internal int StartIndex { get; set; }

                /// <summary>
                /// A reference of a record before this split.
                /// </summary>
                internal InternalSplit BeforeSplit { get; set; }

                /// <summary>
                /// Whether this split data is valid.
                /// </summary>
                internal bool IsValid
                {
                    get
                    {
                        Byte[] tValue = Value;
                        if (StartIndex < 0 || (StartIndex + SplitDataLength) > tValue.Length)
                        {
                            return false;
                        }
                        for (int tIndex = StartIndex; tIndex < StartIndex + SplitDataLength; ++tIndex)
                        {
                            // A 0xFF anywhere in the 7 bytes marks the slot as empty.
                            if (tValue[tIndex] == NoDataValue)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }

                /// <summary>
                /// This method returns the number associated with this split data.
                /// </summary>
                /// <returns>
                /// The number associated with this data.
                /// </returns>
                public override int SplitNum
                {
                    get
                    {
                        if (!IsValid)
                        {
                            return -1;
                        }

                        Byte[] tValue = Value;
                        return tValue[StartIndex] & 0xFF;
                    }
                }

                /// <summary>
                /// Split time for recording. (Milisecond expression)
                /// </summary>
                public override long SplitTimeInMills
                {
                    get
                    {
                        if (!IsValid)
                        {
                            return -1;
                        }

                        Byte[] tValue = Value;

                        // Each value is restricted in the specified range.
                        int tHour = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 1]) * 100
                            + LibraryUtils.ToIntFromBCD(tValue[StartIndex + 2]);
                        int tMinute = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 3]);
                        int tSecond = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 4]);
                        int tMilliSecond = LibraryUtils.ToIntFromBCD(tValue[StartIndex + 5]) * 100
                            + LibraryUtils.ToIntFromBCD(tValue[StartIndex + 6]);

                        // The total is built as a long. Example: 1 h 2 min 3 s 456 ms gives
                        // ((1*60+2)*60+3)*1000+456 = 3723456.
                        long tTime = tHour;
                        tTime = tTime * 60 + tMinute;
                        tTime = tTime * 60 + tSecond;
                        tTime = tTime * 1000 + tMilliSecond;
                        return tTime;
                    }
                }

                /// <summary>
                /// The lap time between the same data.
                /// </summary>
                public override long LapTimeInMills
                {
                    get
                    {
                        if (BeforeSplit == null)
                        {
                            // This record is first record.
                            return SplitTimeInMills;
                        }

                        // For a split time read as -1 (invalid), the result is not a lap time.
                        return SplitTimeInMills - BeforeSplit.SplitTimeInMills;
                    }
                }

                /// <summary>
                /// Constructor.
                /// </summary>
                /// <param name="outerClass">
                /// A reference of a WatchDataForSplitSingleRecord object that contains this object.
                /// </param>
                internal InternalSplit(InternalRecord outerClass)
                {
                    mOuterClass = outerClass;
                }

                /// <summary>
                /// Set hour value when have past over 24 hours.
                /// </summary>
                /// <param name="hour">The hour value.</param>
                internal void SetHourValue(int hour)
                {
                    // This is the inverse of the two-byte hour read. For example, hour 124 is
                    // written as BCD 01 and then BCD 24.
                    Value[StartIndex + 1] = LibraryUtils.ToBCDFromInt(hour / 100);
                    Value[StartIndex + 2] = LibraryUtils.ToBCDFromInt(hour % 100);
                }

                /// <summary>
                /// This method deletes this object.
                /// </summary>
                public override void Delete()
                {
                    mOuterClass.DeleteSplit(this);
                }
            }
        }

        // ==================================================
        // For build from parameters.
        // ==================================================
        public class Builder
        {
            /// <summary>
            /// Record start date.
            /// </summary>
            private readonly DateTime mStartDate;

            /// <summary>
            /// A list of split times.
            /// </summary>
            private readonly List<long> mSplitTimeList = new List<long>();

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="startDate">
            /// Record start date.
            /// </param>
            public Builder(DateTime startDate)
            {
                mStartDate = startDate;
            }

            /// <summary>
            /// This method adds a split time to this object.
            /// </summary>
            /// <returns>
            /// This object.
            /// </returns>
            /// <param name="splitTime">
            /// Split time
            /// </param>
            public Builder AddSplitTime(long splitTime)
            {
                mSplitTimeList.Add(splitTime);
                return this;
            }

            /// <summary>
            /// This method generates a WatchDataForSplitSingleRecord object from the parameters.
            /// </summary>
            /// <returns>
            /// A WatchDataForSplitSingleRecord object.
            /// </returns>
            public WatchDataForSplitSingleRecord Build()
            {
                // Build writes splits in the received 6-byte form, with no high hour byte and no
                // 0xFA marker. The constructor then converts them the same way it converts
                // received data.
                byte[] tValue = new byte[InternalRecord.DateDataLength + (InternalRecord.InternalSplit.SplitDataLength - 1) * mSplitTimeList.Count];
                tValue[0] = LibraryUtils.ToBCDFromInt(mStartDate.Year % 100);
                tValue[1] = LibraryUtils.ToBCDFromInt(mStartDate.Month);
                tValue[2] = LibraryUtils.ToBCDFromInt(mStartDate.Day);
                tValue[3] = LibraryUtils.ToBCDFromInt(mStartDate.Hour);
                tValue[4] = LibraryUtils.ToBCDFromInt(mStartDate.Minute);
                tValue[5] = LibraryUtils.ToBCDFromInt(mStartDate.Second);
                for (int tIndex = 0; tIndex < mSplitTimeList.Count; ++tIndex)
                {
                    long tSplitTime = mSplitTimeList[tIndex];
                    int tSplitValueOffset = InternalRecord.DateDataLength + tIndex * (InternalRecord.InternalSplit.SplitDataLength - 1);
                    // Split numbers start at 1 and are cast to a byte, so they wrap after 255.
                    tValue[tSplitValueOffset] = (byte)(tIndex + 1);
                    // Hours must stay below 100 to fit one BCD byte. Hours past 24 are written
                    // unchanged here; the day-wrap pass in the constructor only adds days when a
                    // split is not later than the one before it.
                    tValue[tSplitValueOffset + 1] = LibraryUtils.ToBCDFromInt((int)(tSplitTime / (60 * 60) / 1000));
                    tValue[tSplitValueOffset + 2] = LibraryUtils.ToBCDFromInt((int)(tSplitTime / 60 / 1000 % 60));
                    tValue[tSplitValueOffset + 3] = LibraryUtils.ToBCDFromInt((int)(tSplitTime / 1000 % 60));
                    // This byte holds the hundreds of milliseconds (0 to 9), matching the two-byte
                    // millisecond read. Example: 3723456 ms gives 4 and then 56.
                    tValue[tSplitValueOffset + 4] = LibraryUtils.ToBCDFromInt((int)(tSplitTime / 100 % 10));
                    tValue[tSplitValueOffset + 5] = LibraryUtils.ToBCDFromInt((int)(tSplitTime % 100));
                }
                return new WatchDataForSplitSingleRecord(tValue);
            }
        }
    }
}
