/*
 * Abstract shape of watch split data: a raw byte Value, validity and Updated flags, and records
 * that report a start date and deletable splits with a number, cumulative split time and lap time
 * in milliseconds.
 */
using System;
using System.Collections.Generic;

namespace SyraZo
{
    public abstract class WatchDataForSplit
    {
        public abstract byte[] Value { get; internal set; }

        public abstract bool ValidData { get; }

        internal abstract bool Updated { get; set; }

        public abstract List<Record> RecordList { get; }

        /// <summary>
        /// The internal constructor keeps subclasses inside this assembly.
        /// </summary>
        internal WatchDataForSplit()
        {
        }

        public abstract class Record
        {
            public abstract DateTime StartDate { get; }

            public abstract List<Split> SplitList { get; }

            public abstract void Delete();

            public abstract class Split
            {
                public abstract int SplitNum { get; }
                public abstract long SplitTimeInMills { get; }
                public abstract long LapTimeInMills { get; }

                public abstract void Delete();
            }
        }
    }
}
