/*
 * Holds several records in one byte array; each record begins with an Identifier marker, then five
 * BCD date bytes and seven-byte split entries of cumulative times. The constructor copies the
 * input and, unless it already carries the two-byte Identifier header, widens every six-byte split
 * entry to seven bytes and prepends the header. It then adds whole days to the hours of splits
 * whose time went backwards, so times keep increasing within a record. Records and splits are
 * views holding offsets into the shared Value, and deletions shift the offsets of everything after
 * the removed bytes before cutting them out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyraZo
{
    public class WatchDataForSplitMultiRecord : WatchDataForSplit
    {
        /// <summary>
        /// After normalization: two Identifier bytes, then records of [Identifier, YY, MM, DD, hh,
        /// mm] followed by seven-byte splits [number hundreds, number, hours hundreds, hours,
        /// minutes, seconds, hundredths], all BCD.
        /// </summary>
        public override byte[] Value { get; internal set; }

        /// <summary>
        /// True when the first record has a byte after its date and a BCD month of 1–12 and a day
        /// of 1–31. Month and day sit at offsets 2 and 3 because offset 0 of a record is its
        /// marker. The bound is the array end, not LastIndex.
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
                    int month = LibraryUtils.ToIntFromBCD(data[record.StartIndex + 2]);
                    int day = LibraryUtils.ToIntFromBCD(data[record.StartIndex + 3]);
                    if ((1 <= month && month <= 12 && 1 <= day) && day <= 31)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Cached on first read, which for newly normalized input happens inside UpdateData; each
        /// call returns a new list over the same record objects.
        /// </summary>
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

        internal override bool Updated { get; set; } = false;

        private List<InternalRecord> mRecordList = null;

        public WatchDataForSplitMultiRecord(byte[] value)
        {
            Value = (value != null) ? (byte[])value.Clone() : new byte[0];
            UpdateData();
        }

        private void UpdateData()
        {
            byte[] fixedValue = Value;
            // Fewer than two bytes, or a leading Identifier pair, counts as already normalized and
            // leaves Updated false.
            if (fixedValue.Length < 2 || (fixedValue[0] == InternalRecord.Identifier && fixedValue[1] == InternalRecord.Identifier))
            {
                return;
            }

            // Scans for record markers with room for a full date; a marker whose date bytes
            // contain another marker is logged, and scanning resumes at the next byte.
            for (int i = 0; i < fixedValue.Length; i++)
            {
                if (fixedValue[i] == InternalRecord.Identifier && i + InternalRecord.DateDataLength < fixedValue.Length)
                {
                    if (fixedValue[i + 1] == InternalRecord.Identifier
                     || fixedValue[i + 2] == InternalRecord.Identifier
                     || fixedValue[i + 3] == InternalRecord.Identifier
                     || fixedValue[i + 4] == InternalRecord.Identifier
                     || fixedValue[i + 5] == InternalRecord.Identifier)
                    {
                        Log.Warn(Library.TAG, $"WatchDataForSplitMultiRecord#UpdateData() Invalid data. index:{i}");
                        continue;
                    }

                    // Jumps to the first split entry; the inner loop advances i itself and leaves
                    // it so that the outer i++ lands on the next unread byte.
                    i += InternalRecord.DateDataLength;
                    for (; i + (InternalRecord.InternalSplit.SplitDataLength - 1) <= fixedValue.Length; i += InternalRecord.InternalSplit.SplitDataLength)
                    {
                        // A marker here starts the next record; stepping back one lets the outer
                        // i++ land on it.
                        if (fixedValue[i] == InternalRecord.Identifier)
                        {
                            i--;
                            break;
                        }

                        // A marker inside an entry ends this record's widening, and the outer loop
                        // resumes scanning at the following byte.
                        if (fixedValue[i + 1] == InternalRecord.Identifier
                         || fixedValue[i + 2] == InternalRecord.Identifier
                         || fixedValue[i + 3] == InternalRecord.Identifier
                         || fixedValue[i + 4] == InternalRecord.Identifier
                         || fixedValue[i + 5] == InternalRecord.Identifier)
                        {
                            Log.Warn(Library.TAG, $"WatchDataForSplitMultiRecord#UpdateData() Invalid data. index:{i}");
                            break;
                        }

                        // Inserts a zero after the two split-number bytes as the hours-hundreds
                        // byte, turning [nn, nn, hh, mm, ss, cc] into [nn, nn, 0, hh, mm, ss, cc];
                        // the array grows by one, so the step of 7 reaches the next original
                        // entry.
                        var insertPosition = i + 2;
                        byte[] fixedValue2 = new byte[fixedValue.Length + 1];
                        Array.Copy(fixedValue, 0, fixedValue2, 0, insertPosition);
                        Array.Copy(fixedValue, insertPosition, fixedValue2, insertPosition + 1, fixedValue.Length - insertPosition);
                        fixedValue = fixedValue2;
                    }
                }
            }

            byte[] fixedValue3 = new byte[fixedValue.Length + 2];
            fixedValue3[0] = InternalRecord.Identifier;
            fixedValue3[1] = InternalRecord.Identifier;
            Array.ConstrainedCopy(fixedValue, 0, fixedValue3, 2, fixedValue.Length);
            fixedValue = fixedValue3;

            // Value must be replaced before RecordList is read below, so the cached records index
            // the normalized array.
            Value = fixedValue;

            // Within each record, a split time not greater than the previous one is taken to have
            // wrapped a day, so 24 h is added to it and to every later split, and the total hours
            // are written back. Example: 23:50:00 then 00:10:00 gives 600000 <= 85800000, so it
            // becomes 87000000 and its hours field becomes 24.
            foreach (var internalRecord in RecordList)
            {
                long addTimeInMills = 0;
                long beforeTimeInMills = -1;
                foreach (InternalRecord.InternalSplit split in ((InternalRecord)internalRecord).AllSplitList)
                {
                    var time = split.SplitTimeInMills + addTimeInMills;
                    if (time <= beforeTimeInMills)
                    {
                        time += 24 * 60 * 60 * 1000;
                        addTimeInMills += 24 * 60 * 60 * 1000;
                    }
                    if (addTimeInMills > 0)
                    {
                        split.SetHourValue((int)(time / 1000 / 60 / 60));
                    }

                    beforeTimeInMills = time;
                }
            }

            Updated = true;
        }

        /// <summary>
        /// Each Identifier byte after the header starts a record that ends just before the next
        /// marker (LastIndex is exclusive) or at the array end; bytes before the first marker
        /// belong to no record. Example: markers at 2 and 15 in 27 bytes give [2,15) and [15,27).
        /// </summary>
        private List<InternalRecord> LoadRecordList()
        {
            List<InternalRecord> recordList = new List<InternalRecord>();
            byte[] data = Value;

            int dataLength = data.Length;
            int lastIndex = -1;

            int valueIndex = 2; // Remove header
            while (true)
            {
                if (valueIndex >= dataLength)
                {
                    if (lastIndex >= 0)
                    {
                        recordList.Add(new InternalRecord(this)
                        {
                            StartIndex = lastIndex,
                            LastIndex = valueIndex
                        });
                    }
                    break;
                }

                if (data[valueIndex] == InternalRecord.Identifier)
                {
                    if (lastIndex >= 0)
                    {
                        recordList.Add(new InternalRecord(this)
                        {
                            StartIndex = lastIndex,
                            LastIndex = valueIndex
                        });
                    }
                    lastIndex = valueIndex;
                }

                valueIndex++;
            }

            return recordList;
        }

        /// <summary>
        /// Later records are shifted while this record is still in mRecordList, because
        /// DecrementIndexAfterRecord finds them by their position after it; the removed record and
        /// its splits are then marked with -1, and the bytes are cut last.
        /// </summary>
        private void DeleteRecord(InternalRecord record)
        {
            int recordStart = record.StartIndex;
            int recordLength = record.LastIndex - record.StartIndex;
            DecrementIndexAfterRecord(record, recordLength);

            mRecordList.Remove(record);
            foreach (InternalRecord.InternalSplit split in record.AllSplitList)
            {
                (split as InternalRecord.InternalSplit).StartIndex = -1;
            }
            record.StartIndex = -1;
            record.LastIndex = -1;

            DeletePartValue(recordStart, recordLength);
        }

        /// <summary>
        /// Moves every record after the given one, and their splits, back by count bytes; the given
        /// record and earlier ones are untouched. AllSplitList is read before the record's indices
        /// change, so splits loaded lazily here are built from old offsets and then shifted once
        /// with the rest.
        /// </summary>
        private void DecrementIndexAfterRecord(InternalRecord record, int count)
        {
            bool isRemove = false;
            foreach (InternalRecord internalRecord in mRecordList)
            {
                if (internalRecord == record)
                {
                    isRemove = true;
                    continue;
                }

                if (!isRemove)
                {
                    continue;
                }

                var splitList = internalRecord.AllSplitList;
                internalRecord.StartIndex -= count;
                internalRecord.LastIndex -= count;
                foreach (var internalSplit in splitList)
                {
                    (internalSplit as InternalRecord.InternalSplit).StartIndex -= count;
                }
            }
        }

        /// <summary>
        /// Cuts length bytes at index into a shorter array, or logs and keeps Value if the range
        /// passes the end.
        /// </summary>
        private void DeletePartValue(int index, int length)
        {
            byte[] value = Value;
            if (value.Length < index + length)
            {
                Log.Error(Library.TAG, $"WatchDataForSplitMultiRecord.DeletePartValue Illegal argument. valueLen={value.Length}, index={index}, length={length}");
                return;
            }

            byte[] newValue = new byte[value.Length - length];

            Array.Copy(value, 0, newValue, 0, index);
            Array.Copy(value, index + length, newValue, index, value.Length - (index + length));

            Value = newValue;
        }

        /// <summary>
        /// View of one record: StartIndex is its marker byte and LastIndex its exclusive end; all
        /// reads go through the outer object's current Value.
        /// </summary>
        private class InternalRecord : Record
        {
            internal const byte Identifier = 250;
            internal const int DateDataLength = 6;

            private readonly WatchDataForSplitMultiRecord mOuterClass;

            internal byte[] Value { get => mOuterClass.Value; }

            internal int StartIndex { get; set; }

            internal int LastIndex { get; set; }

            /// <summary>
            /// Decodes year (plus 2000), month, day, hour and minute from the bytes after the
            /// marker; seconds are always 0. Needs a byte after the date within the record and a
            /// valid month and day, else it returns DateTime at zero ticks.
            /// </summary>
            public override DateTime StartDate
            {
                get
                {
                    if (StartIndex + DateDataLength < LastIndex)
                    {
                        byte[] value = mOuterClass.Value;
                        int year = 2000 + LibraryUtils.ToIntFromBCD(value[StartIndex + 1]);
                        int month = LibraryUtils.ToIntFromBCD(value[StartIndex + 2]);
                        int day = LibraryUtils.ToIntFromBCD(value[StartIndex + 3]);
                        int hour = LibraryUtils.ToIntFromBCD(value[StartIndex + 4]);
                        int minute = LibraryUtils.ToIntFromBCD(value[StartIndex + 5]);
                        if ((1 <= month && month <= 12 && 1 <= day) && day <= 31)
                        {
                            return new DateTime(year, month, day, hour, minute, 0);
                        }
                    }

                    return new DateTime(0L);
                }
            }

            /// <summary>
            /// The first entry of each record is withheld, so it serves only as the base that the
            /// second entry's lap is measured from; records with one entry or none expose no
            /// splits.
            /// </summary>
            public override List<Split> SplitList
            {
                get
                {
                    List<Split> allSplitList = AllSplitList;
                    return (allSplitList.Count <= 1) ? new List<Split>() : allSplitList.GetRange(1, mSplitList.Count - 1);
                }
            }

            internal List<Split> AllSplitList
            {
                get
                {
                    if (mSplitList == null)
                        mSplitList = LoadSplitList();

                    return new List<Split>(mSplitList);
                }
            }

            private List<InternalSplit> mSplitList = null;

            internal InternalRecord(WatchDataForSplitMultiRecord outerClass)
            {
                mOuterClass = outerClass;
            }

            /// <summary>
            /// Every whole seven-byte entry up to LastIndex becomes a split, with no check of its
            /// content; a shorter tail is ignored. Each split is linked to the previous one for
            /// LapTimeInMills.
            /// </summary>
            private List<InternalSplit> LoadSplitList()
            {
                List<InternalSplit> splitList = new List<InternalSplit>();
                byte[] value = Value;

                InternalSplit beforeSplit = null;
                for (int i = StartIndex + DateDataLength; i + InternalSplit.SplitDataLength <= LastIndex; i += InternalSplit.SplitDataLength)
                {
                    InternalSplit split = new InternalSplit(this)
                    {
                        StartIndex = i,
                        BeforeSplit = beforeSplit
                    };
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
            /// Later splits in this record move back 7 and are relinked to the previous survivor;
            /// then this record's LastIndex, later records' indices and finally the bytes are
            /// updated. The other splits keep their split times, so the following split's lap grows
            /// by the deleted lap.
            /// </summary>
            private void DeleteSplit(InternalSplit split)
            {
                int splitIndex = split.StartIndex;

                bool isRemove = false;
                InternalSplit beforeSplit = null;

                foreach (InternalSplit internalSplit in new List<InternalSplit>(mSplitList))
                {
                    if (internalSplit == split)
                    {
                        mSplitList.Remove(internalSplit);
                        internalSplit.StartIndex = -1;
                        isRemove = true;
                        continue;
                    }

                    if (isRemove)
                    {
                        internalSplit.StartIndex -= InternalSplit.SplitDataLength;
                        internalSplit.BeforeSplit = beforeSplit;
                    }

                    beforeSplit = internalSplit;
                }

                LastIndex -= InternalSplit.SplitDataLength;
                mOuterClass.DecrementIndexAfterRecord(this, InternalSplit.SplitDataLength);
                mOuterClass.DeletePartValue(splitIndex, InternalSplit.SplitDataLength);
            }

            internal class InternalSplit : Split
            {
                internal const int SplitDataLength = 7;

                private readonly InternalRecord mOuterClass;

                internal byte[] Value { get => mOuterClass.Value; }

                internal int StartIndex { get; set; }

                internal InternalSplit BeforeSplit { get; set; }

                /// <summary>
                /// Only a bounds check; deleted splits (StartIndex -1) fail it.
                /// </summary>
                private bool IsValid
                {
                    get => StartIndex >= 0 && StartIndex + SplitDataLength <= Value.Length;
                }

                /// <summary>
                /// Two BCD bytes read as one number, e.g. 1 and 23 give 123; -1 once invalid.
                /// </summary>
                public override int SplitNum
                {
                    get
                    {
                        if (IsValid)
                        {
                            var value = Value;
                            return LibraryUtils.ToIntFromBCD(value[StartIndex]) * 100
                                 + LibraryUtils.ToIntFromBCD(value[StartIndex + 1]);
                        }
                        return -1;
                    }
                }

                /// <summary>
                /// Cumulative time stored in the entry; the last byte holds hundredths, hence ×10.
                /// Example: 0 h, 5 min, 12 s and 34 give 312340. Returns -1 for an invalid split.
                /// </summary>
                public override long SplitTimeInMills
                {
                    get
                    {
                        if (IsValid)
                        {
                            var value = Value;
                            int hour = LibraryUtils.ToIntFromBCD(value[StartIndex + 2]) * 100
                                 + LibraryUtils.ToIntFromBCD(value[StartIndex + 3]);
                            int minute = LibraryUtils.ToIntFromBCD(value[StartIndex + 4]);
                            int second = LibraryUtils.ToIntFromBCD(value[StartIndex + 5]);
                            int mills = LibraryUtils.ToIntFromBCD(value[StartIndex + 6]) * 10;

                            long time = hour;
                            time = time * 60 + minute;
                            time = time * 60 + second;
                            time = time * 1000 + mills;
                            return time;
                        }
                        return -1L;
                    }
                }

                /// <summary>
                /// Difference from the previous split's time, or its own time for the first entry.
                /// Example: 125000 after 60000 gives 65000.
                /// </summary>
                public override long LapTimeInMills
                {
                    get
                    {
                        var beforeSplit = BeforeSplit;
                        if (beforeSplit == null)
                        {
                            return SplitTimeInMills;
                        }
                        else
                        {
                            return SplitTimeInMills - beforeSplit.SplitTimeInMills;
                        }
                    }
                }

                internal InternalSplit(InternalRecord outerClass)
                {
                    mOuterClass = outerClass;
                }

                /// <summary>
                /// Writes the hours as two BCD bytes, hundreds and the rest, e.g. 24 gives 0 and
                /// 24; minutes and smaller fields are left as they are.
                /// </summary>
                internal void SetHourValue(int hour)
                {
                    Value[StartIndex + 2] = LibraryUtils.ToBCDFromInt(hour / 100);
                    Value[StartIndex + 3] = LibraryUtils.ToBCDFromInt(hour % 100);
                }

                public override void Delete()
                {
                    mOuterClass.DeleteSplit(this);
                }
            }
        }
    }
}
