/*
 * Wraps a byte array that holds an option byte at index 0, followed by target-time entries of
 * three BCD bytes each, and reads or writes them in place. Entries are numbered from 1:
 * GetValueOffset maps entry n to byte 1 + (n - 1) * 3. Both accessors skip any entry whose three
 * bytes would run past the array. The parameterless constructor allocates 31 zeroed bytes, room
 * for the option byte and ten entries.
 */
namespace SyraZo
{
    public class WatchSettingForSTWTargetTimeData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.STWTargetTimeSetting;
            }
        }

        public byte[] Value
        {
            get
            {
                return mValue;
            }
        }

        public bool EnableTargetTime
        {
            get
            {
                // Bit 0 of the option byte; an empty array reads as false and the setter ignores
                // writes.
                return Value.Length != 0 ? (Value[OptionOffset] & OptionEnableTargetTimeBitMask) != 0 : false;
            }
            set
            {
                if (Value.Length == 0) return;
                if (value)
                {
                    Value[OptionOffset] |= OptionEnableTargetTimeBitMask;
                }
                else
                {
                    Value[OptionOffset] = (byte) (Value[OptionOffset] & ~OptionEnableTargetTimeBitMask);
                }
            }
        }

        public bool EnableGpsSync
        {
            get
            {
                // Bit 1 of the same option byte, so setting it leaves the target-time bit
                // untouched.
                return Value.Length != 0 ? (Value[OptionOffset] & OptionEnableGpsSyncBitMask) != 0 : false;
            }
            set
            {
                if (Value.Length == 0) return;
                if (value)
                {
                    Value[OptionOffset] |= OptionEnableGpsSyncBitMask;
                }
                else
                {
                    Value[OptionOffset] = (byte) (Value[OptionOffset] & ~OptionEnableGpsSyncBitMask);
                }
            }
        }

        public WatchSettingForSTWTargetTimeData() : this(new byte[31])
        {
        }

        public WatchSettingForSTWTargetTimeData(byte[] value)
        {
            mValue = value;
        }

        public STWTargetTimeInfo GetSTWTargetTimeInfo(uint targetTimeNum)
        {
            var tmpValue = mValue;
            var tmpValueOffset = GetValueOffset(targetTimeNum);
            var tmpInfo = new STWTargetTimeInfo();
            // Entry 10 starts at byte 28 and ends at 30, which fits in 31 bytes; entry 11 starts
            // at 31 and fails this test, so the info is returned as constructed.
            if (tmpValueOffset + OneTargetTimeByteSize <= tmpValue.Length)
            {
                // Within an entry, seconds sit at byte 0, minutes at 1 and hours at 2, each a
                // single BCD byte.
                tmpInfo.Hour = (uint) LibraryUtils.ToIntFromBCD(tmpValue[tmpValueOffset + TargetTimeMinuteOffset + 1]);
                tmpInfo.Minute = (uint) LibraryUtils.ToIntFromBCD(tmpValue[tmpValueOffset + TargetTimeFirstOffset]);
                tmpInfo.Second = (uint) LibraryUtils.ToIntFromBCD(tmpValue[tmpValueOffset + TargetTimeSecondOffset]);
            }
            return tmpInfo;
        }

        public void SetSTWTargetTimeInfo(uint targetTimeNum, STWTargetTimeInfo targetTimeInfo)
        {
            var tmpValue = mValue;
            var tmpValueOffset = GetValueOffset(targetTimeNum);
            // An entry number out of range is ignored with no error, matching the getter's bounds
            // test.
            if (tmpValueOffset + OneTargetTimeByteSize <= tmpValue.Length)
            {
                tmpValue[tmpValueOffset + TargetTimeMinuteOffset + 1] = LibraryUtils.ToBCDFromInt((int) targetTimeInfo.Hour);
                tmpValue[tmpValueOffset + TargetTimeFirstOffset] = LibraryUtils.ToBCDFromInt((int) targetTimeInfo.Minute);
                tmpValue[tmpValueOffset + TargetTimeSecondOffset] = LibraryUtils.ToBCDFromInt((int) targetTimeInfo.Second);
            }
        }

        private int GetValueOffset(uint targetTimeNum)
        {
            // Entry 1 yields 1 + 0 * 3 = 1, and entry 2 yields 4.
            return TargetTimeFirstOffset + ((int) targetTimeNum - 1)*OneTargetTimeByteSize;
        }

        private const int OneTargetTimeByteSize = 0x03;

        private const int OptionOffset = 0x00;
        private const byte OptionEnableTargetTimeBitMask = 1 << 0;
        private const byte OptionEnableGpsSyncBitMask = 1 << 1;

        private const int TargetTimeFirstOffset = 0x01;
        private const int TargetTimeHourOffset = 0x02;
        private const int TargetTimeMinuteOffset = 0x01;
        private const int TargetTimeSecondOffset = 0x00;

        private readonly byte[] mValue;
    }
}
