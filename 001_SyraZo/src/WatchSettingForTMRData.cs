/*
 * Reads and writes a timer setting stored as plain bytes in a caller's array. Hour, minute and
 * second sit at bytes 0-2, a state byte at 6, the previous-notice hour, minute and second at 7-9,
 * and an enable flag at bit 0 of byte 13. Values are stored raw, with no BCD conversion, through
 * GetValue and SetValue, and both skip offsets past the array. The constructor clears the two low
 * bits of byte 6 in the caller's array as soon as it wraps it.
 */
namespace SyraZo
{
    public class WatchSettingForTMRData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.TimerSetting;
            }
        }

        public byte[] Value
        {
            get
            {
                return mValue;
            }
        }
        
        /// <summary>
        /// 時
        /// </summary>
        public uint Hour
        {
            // Returns 0 when the array is empty.
            get
            {
                return GetValue(HourOffset);
            }
            set
            {
                // Only the low byte is kept, so setting 300 stores 44 (300 - 256).
                SetValue(HourOffset, value);
            }
        }

        /// <summary>
        /// 分
        /// </summary>
        public uint Minute
        {
            get
            {
                return GetValue(MinuteOffset);
            }
            set
            {
                SetValue(MinuteOffset, value);
            }
        }

        /// <summary>
        /// 秒
        /// </summary>
        public uint Second
        {
            get
            {
                return GetValue(SecondOffset);
            }
            set
            {
                SetValue(SecondOffset, value);
            }
        }

        /// <summary>
        /// 事前通知時
        /// </summary>
        public uint PreviousNoticeHour
        {
            get
            {
                // Byte 7; bytes 3 to 5 lie between the timer fields and this group, and nothing in
                // this class touches them.
                return GetValue(PreviousNoticeHourOffset);
            }
            set
            {
                SetValue(PreviousNoticeHourOffset, value);
            }
        }

        /// <summary>
        /// 事前通知分
        /// </summary>
        public uint PreviousNoticeMinute
        {
            get
            {
                return GetValue(PreviousNoticeMinuteOffset);
            }
            set
            {
                SetValue(PreviousNoticeMinuteOffset, value);
            }
        }

        /// <summary>
        /// 事前通知秒
        /// </summary>
        public uint PreviousNoticeSecond
        {
            get
            {
                return GetValue(PreviousNoticeSecondOffset);
            }
            set
            {
                SetValue(PreviousNoticeSecondOffset, value);
            }
        }

        /// <summary>
        /// 事前通知が有効ならtrue、それ以外はfalse
        /// </summary>
        public bool EnabledPreviousNotice
        {
            get
            {
                // Bit 0 of byte 13; an array of 13 bytes or fewer reads false and ignores writes.
                return PreviousNoticeStateOffset < Value.Length ? (Value[PreviousNoticeStateOffset] & PreviousNoticeStateOnBitMask) != 0 : false;
            }
            set
            {
                if (PreviousNoticeStateOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[PreviousNoticeStateOffset] |= PreviousNoticeStateOnBitMask;
                    }
                    else
                    {
                        Value[PreviousNoticeStateOffset] = (byte) (Value[PreviousNoticeStateOffset] & ~PreviousNoticeStateOnBitMask);
                    }
                }
            }
        }

        public WatchSettingForTMRData(byte[] value)
        {
            mValue = value;
            if (StateOffset < mValue.Length)
            {
                // 0b1111_1100 keeps bits 2-7 and zeroes bits 0 and 1, so a state byte of 0x07
                // becomes 0x04.
                mValue[StateOffset] &= ClearStateBitMask;
            }
        }

        private uint GetValue(uint offset)
        {
            // The byte is widened to uint; the cast on the fallback makes both branches byte.
            return offset < Value.Length ? Value[(int)offset] : (byte)(0);
        }

        private void SetValue(uint offset, uint value)
        {
            if (offset < Value.Length)
            {
                // Truncates to a byte rather than rejecting large values.
                Value[(int)offset] = (byte)value;
            }
        }
        
        
        private const uint HourOffset = 0;
        private const uint MinuteOffset = 1;
        private const uint SecondOffset = 2;
        private const uint StateOffset = 6;
        private const byte ClearStateBitMask = 0b1111_1100;
        private const uint PreviousNoticeHourOffset = 7;
        private const uint PreviousNoticeMinuteOffset = 8;
        private const uint PreviousNoticeSecondOffset = 9;
        private const uint PreviousNoticeStateOffset = 13;
        private const int PreviousNoticeStateOnBitMask = 1 << 0;

        private readonly byte[] mValue;
    }
}
