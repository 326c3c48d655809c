/*
 * Reads and writes fields in place inside a caller's byte array, at fixed offsets: a distance at
 * bytes 0-2, a target time at bytes 3-7 and a flag byte at 8. The numeric fields go through the
 * LibraryUtils BCD helpers. Byte 8 packs a two-bit set type and a beep flag. The array is held by
 * reference, so every setter changes the buffer that Value returns.
 */
namespace SyraZo
{
    public class WatchSettingForSTWTargetLastTimeData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.STWTargetLastTimeSetting;
            }
        }

        public byte[] Value
        {
            get
            {
                return mValue;
            }
        }

        public double Distance
        {
            get
            {
                // The three bytes hold thousandths, so a stored 1500 reads back as 1.5. This field
                // and the time field have no length test, so the array must reach at least byte 7.
                return LibraryUtils.GetIntFromBCD(mValue, DistanceOffset, 3, false) / 1000.0;
            }
            set
            {
                // Math.Round uses banker's rounding by default, so 1.2345 gives 1234.5 and then
                // 1234, the even neighbour.
                var tmp1 = (int) System.Math.Round((value * 1000.0));
                LibraryUtils.SetBCDFromInt(mValue, DistanceOffset, 3, tmp1, false);
            }
        }

        public long TargetTimeInMills
        {
            get
            {
                // The two low bytes form the sub-second count; bytes 5, 6 and 7 then hold seconds,
                // minutes and hours as single BCD bytes.
                var tmpCs = LibraryUtils.GetIntFromBCD(mValue, TargetTimeOffset, 2, false);
                var tmpS = LibraryUtils.ToIntFromBCD(mValue[TargetTimeOffset + 2]);
                var tmpM = LibraryUtils.ToIntFromBCD(mValue[TargetTimeOffset + 3]);
                var tmpH = LibraryUtils.ToIntFromBCD(mValue[TargetTimeOffset + 4]);
                return (((tmpH * LibraryUtils.MinutesPerHour + tmpM) * LibraryUtils.SecondsPerMinute + tmpS) * LibraryUtils.MillsPerSecond + tmpCs);
            }
            set
            {
                var tmpCs = (int) (value%LibraryUtils.MillsPerSecond);
                var tmpS = (int) (value/LibraryUtils.MillsPerSecond%LibraryUtils.SecondsPerMinute);
                var tmpM = (int) (value/LibraryUtils.MillsPerSecond/LibraryUtils.SecondsPerMinute%LibraryUtils.MinutesPerHour);
                // Hours get no modulus, so everything above the minute field goes into the single
                // hour byte.
                var tmpH = (int) (value/LibraryUtils.MillsPerSecond/LibraryUtils.SecondsPerMinute/LibraryUtils.MinutesPerHour);

                LibraryUtils.SetBCDFromInt(mValue, TargetTimeOffset, 2, tmpCs, false);
                mValue[TargetTimeOffset + 2] = LibraryUtils.ToBCDFromInt(tmpS);
                mValue[TargetTimeOffset + 3] = LibraryUtils.ToBCDFromInt(tmpM);
                mValue[TargetTimeOffset + 4] = LibraryUtils.ToBCDFromInt(tmpH);
            }
        }

        public STWTargetLastTimeSetType STWTargetLastTimeSetType
        {
            get
            {
                // Falls back to FastestLap when the array ends before byte 8, and only the low two
                // bits (mask 0x03) are cast to the enum.
                return CommonOffset < mValue.Length ? (STWTargetLastTimeSetType) ((byte) (mValue[CommonOffset] & CommonSetTypeBitMask)) : STWTargetLastTimeSetType.FastestLap;
            }
            set
            {
                if (CommonOffset >= mValue.Length) return;
                // Clears the two set-type bits first so the OR below cannot merge with the old
                // type; the beep bit 0x04 is kept. The value is not masked, so it must fit in two
                // bits.
                mValue[CommonOffset] = (byte) (mValue[CommonOffset] & ~CommonSetTypeBitMask);
                mValue[CommonOffset] |= (byte) value;
            }
        }

        public bool IsEnableBeepForGoal
        {
            get
            {
                return CommonOffset < mValue.Length ? (mValue[CommonOffset] & CommonEnableBeepForGoalBitMask) != 0 : false;
            }
            set
            {
                if (CommonOffset >= mValue.Length) return;
                if (value)
                {
                    mValue[CommonOffset] |= CommonEnableBeepForGoalBitMask;
                }
                else
                {
                    mValue[CommonOffset] = (byte) (mValue[CommonOffset] & ~CommonEnableBeepForGoalBitMask);
                }
            }
        }

        public WatchSettingForSTWTargetLastTimeData(byte[] value)
        {
            // Stores the reference without copying, so later setters write into the caller's
            // array.
            mValue = value;
        }


        private const int DistanceOffset = 0x00;
        private const int TargetTimeOffset = 0x03;
        private const int CommonOffset = 0x08;

        private const int CommonSetTypeBitShift = 0x00;
        private const byte CommonSetTypeBitMask = 0x03;
        private const byte CommonEnableBeepForGoalBitMask = 0x04;

        private readonly byte[] mValue;
    }
}
