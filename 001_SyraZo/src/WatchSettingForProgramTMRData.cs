/*
 * Lays out a program timer as a repeat byte at index 0 followed by one 3-byte record per timer,
 * holding second, minute and beep code in that order. Timers are numbered from 1. GetValueOffset
 * turns a number into its record start, and the get and set methods act only when the whole record
 * lies inside the array. The default 16-byte array fits 1 + 5 * 3 bytes, which gives timers 1 to
 * 5.
 */
namespace SyraZo
{
    public class WatchSettingForProgramTMRData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get { return WatchConstants.GattTarget.ProgramTMRSetting; }
        }

        public byte[] Value
        {
            get { return mValue; }
        }

        private readonly byte[] mValue;

        private const int OneTimerByteSize = 3;

        // Value[0]
        public int Repeat
        {
            // An empty array reads as 0 and ignores writes. The setter keeps only the low 8 bits
            // of the value.
            get { return Value.Length == 0 ? 0 : Value[RepeatOffset] & 255; }
            set { if (0 < Value.Length) Value[RepeatOffset] = (byte)value; }
        }
        private const int RepeatOffset = 0;

        public WatchSettingForProgramTMRData() : this (new byte[16])
        {
        }

        public WatchSettingForProgramTMRData(byte[] value)
        {
            mValue = value;
        }

        public ProgramTimerInfo GetProgramTimerInfo(uint timerNum)
        {
            var bytes = mValue;
            var valueOffset = GetValueOffset(timerNum);
            var timerInfo = new ProgramTimerInfo();

            // With the default 16 bytes, timer 5 runs from 13 to 16 and passes, while timer 6
            // starts at 16 and fails. A rejected timer returns a newly constructed
            // ProgramTimerInfo.
            if (TimerFirstOffset <= valueOffset && valueOffset + OneTimerByteSize <= bytes.Length)
            {
                timerInfo.Beep = (ProgramTimerBeep)bytes[valueOffset + TimerBeepOffset];
                timerInfo.Minute = (uint)LibraryUtils.ToIntFromBCD(bytes[valueOffset + TimerMinuteOffset]);
                timerInfo.Second = (uint)LibraryUtils.ToIntFromBCD(bytes[valueOffset + TimerSecondOffset]);
            }

            return timerInfo;
        }

        public void SetProgramTimerInfo(uint timerNum, ProgramTimerInfo timerInfo)
        {
            var bytes = mValue;
            var valueOffset = GetValueOffset(timerNum);

            // Out-of-range timer numbers are ignored without error, as in the getter.
            if (TimerFirstOffset <= valueOffset && valueOffset + OneTimerByteSize <= bytes.Length)
            {
                bytes[valueOffset + TimerBeepOffset] = (byte)timerInfo.Beep;
                bytes[valueOffset + TimerMinuteOffset] = LibraryUtils.ToBCDFromInt((int)timerInfo.Minute);
                bytes[valueOffset + TimerSecondOffset] = LibraryUtils.ToBCDFromInt((int)timerInfo.Second);
            }
        }

        // Value[n]Value[n+1]Value[n+2]
        // n=1+(timerNum-1)*3
        private int GetValueOffset(uint timerNum)
        {
            // For example, timer 2 starts at 1 + 1*3 = 4. Timer 0 gives -2, which the callers'
            // check rejects because they test the start as well as the end.
            return TimerFirstOffset + ((int)timerNum - 1) * OneTimerByteSize;
        }
        private const int TimerFirstOffset = 1;

        // n+2
        private const int TimerBeepOffset = 2;

        // n+1
        private const int TimerMinuteOffset = 1;
        // n
        private const int TimerSecondOffset = 0;
    }
}
