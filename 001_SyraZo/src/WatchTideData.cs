/*
 * Reads and writes tide data for a selected harbor in place within a caller's byte array. Two
 * big-endian doubles fill bytes 0-15, followed by single-byte and little-endian two-byte fields up
 * to a calculation date at bytes 0x19-0x1C. Most accessors skip their byte when the array is too
 * short, but the coordinate properties copy eight bytes with no length test. The constructor turns
 * on the automatic DST bit. Reading the calculation date can write a fallback date from CityData
 * back into the array, so reads can change Value.
 */
using System;

namespace SyraZo
{
    public class WatchTideData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get
            {
                return WatchConstants.GattTarget.TideData;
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
        /// 選択中の地点の緯度
        /// </summary>
        public double LatitudeOnHarbor
        {
            get
            {
                var tmpArray = new byte[8];
                // Bytes are stored most significant first; on a little-endian host they are
                // reversed before BitConverter decodes them, so the stored layout does not depend
                // on the host.
                Array.Copy(mValue, LatitudeOffset, tmpArray, 0, 8);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(tmpArray);
                }
                return BitConverter.ToDouble(tmpArray, 0);
            }
            set
            {
                // Mirror of the getter: encode, reverse to big-endian if needed, then copy over
                // bytes 0-7.
                var tmpArray = BitConverter.GetBytes(value);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(tmpArray);
                }
                Array.Copy(tmpArray, 0, mValue, LatitudeOffset, 8);
            }
        }

        /// <summary>
        /// 選択中の地点の経度
        /// </summary>
        public double LongitudeOnHarbor
        {
            get
            {
                var tmpArray = new byte[8];
                // Same big-endian scheme as the latitude, over bytes 8-15.
                Array.Copy(mValue, LongitudeOffset, tmpArray, 0, 8);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(tmpArray);
                }
                return BitConverter.ToDouble(tmpArray, 0);
            }
            set
            {
                var tmpArray = BitConverter.GetBytes(value);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(tmpArray);
                }
                Array.Copy(tmpArray, 0, mValue, LongitudeOffset, 8);
            }
        }

        /// <summary>
        /// 現在選択中のHarborsListのNo.
        /// </summary>
        public int HarborListNo
        {
            get
            {
                // The & 0xFF changes nothing for a byte; the result is an int from 0 to 255.
                return HarborsListNoOffset < Value.Length ? Value[HarborsListNoOffset] & 0xFF : 0;
            }
            set
            {
                if (HarborsListNoOffset < Value.Length)
                {
                    Value[HarborsListNoOffset] = (byte)value;
                }
            }
        }

        /// <summary>
        /// 現在選択中の地点のID
        /// </summary>
        public int HarborId
        {
            get
            {
                if (HarborsIdOffset + 1 < Value.Length)
                {
                    // Low byte first: bytes 0x34 then 0x12 give 0x1234, which is 4660.
                    return ((Value[HarborsIdOffset + 1] & 0xFF) << 8) | (Value[HarborsIdOffset] & 0xFF);
                }
                else return 0;
            }
            set
            {
                // Needs both bytes 0x11 and 0x12, so an array of exactly 0x12 bytes reads 0 and
                // ignores writes.
                if (HarborsIdOffset + 1 < Value.Length)
                {
                    // Values above 0xFFFF lose their upper bits.
                    Value[HarborsIdOffset] = (byte)(value & 0xFF);
                    Value[HarborsIdOffset + 1] = (byte)((value >> 8) & 0xFF);
                }
            }
        }

        /// <summary>
        /// 選択中の地点において、直近の満潮時刻の時
        /// </summary>
        public uint HourOfHighTideTime 
        {
            get
            {
                // A raw byte with no BCD decoding, unlike the STW settings.
                return (uint)(TideTimeHourOffset < Value.Length ? Value[TideTimeHourOffset] : (byte)(0));
            }
            set
            {
                if (TideTimeHourOffset < Value.Length)
                {
                    Value[TideTimeHourOffset] = (byte)value;
                }
            }
        }

        /// <summary>
        /// 選択中の地点において、直近の満潮時刻の分
        /// </summary>
        public uint MinuteOfHighTideTime
        {
            get
            {
                return (uint)(TideTimeMinuteOffset < Value.Length ? Value[TideTimeMinuteOffset] : (byte)(0));
            }
            set
            {
                if (TideTimeMinuteOffset < Value.Length)
                {
                    Value[TideTimeMinuteOffset] = (byte)value;
                }
            }
        }

        /// <summary>
        /// 地点の既定のタイムゾーン
        /// </summary>
        public int TimeZoneOnHarbor
        {
            get
            {
                if (TimeZoneOffset < Value.Length)
                {
                    // The sbyte cast makes the byte signed before scaling by 15, so a stored 0xDC
                    // (-36) yields -540 and 36 yields 540.
                    return (sbyte)Value[TimeZoneOffset] * 15;
                }
                else return 0;
            }
            set
            {
                if (TimeZoneOffset < Value.Length)
                {
                    // Dividing truncates to a whole 15-minute step; negative offsets are cast to
                    // byte with their two's-complement bits, and the getter reads them back as
                    // signed values.
                    Value[TimeZoneOffset] = (byte)(value / 15);
                }
            }
        }

        /// <summary>
        /// 地点の夏時間の設定
        /// </summary>
        public int DstDiffOnHarbor
        {
            get
            {
                if (DstDiffOffset < Value.Length)
                {
                    // Read without a sign cast, so the result ranges from 0 to 255 * 15 = 3825.
                    return Value[DstDiffOffset] * 15;
                }
                else return 0;
            }
            set
            {
                if (DstDiffOffset < Value.Length)
                {
                    // The division truncates, so 50 stores 3 and reads back as 45.
                    Value[DstDiffOffset] = (byte)(value / 15);
                }
            }
        }

        /// <summary>
        /// 地点の夏時間の設定がONならtrue
        /// </summary>
        public bool DstStateOn
        {
            get
            {
                // Bit 0 of byte 0x17; the automatic flag shares this byte at bit 1.
                return DstStateOffset < Value.Length ? (Value[DstStateOffset] & DstStateOffOnBitMask) != 0 : false;
            }
            set
            {
                if (DstStateOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[DstStateOffset] |= DstStateOffOnBitMask;
                    }
                    else
                    {
                        // ~1 & 0xFF is the constant 0xFE, which fits in a byte and combines with
                        // it directly, clearing only bit 0.
                        Value[DstStateOffset] &= ~DstStateOffOnBitMask & 0xFF;
                    }
                }
            }
        }

        internal bool DstStateAuto
        {
            get
            {
                // Internal, so only this assembly can change the automatic bit; it is cleared the
                // same way as the on bit.
                return DstStateOffset < Value.Length ? (Value[DstStateOffset] & DstStateAutoBitMask) != 0 : false;
            }
            set
            {
                if (DstStateOffset < Value.Length)
                {
                    if (value)
                    {
                        Value[DstStateOffset] |= DstStateAutoBitMask;
                    }
                    else
                    {
                        Value[DstStateOffset] &= ~DstStateAutoBitMask & 0xFF;
                    }
                }
            }
        }

        /// <summary>
        /// 地点のサマータイム実施地域のルール
        /// </summary>
        public int DstRuleOnHarbor
        {
            get
            {
                // Raw byte at 0x18, returned as 0-255.
                return DstRuleOffset < Value.Length ? Value[DstRuleOffset] : (byte)(0);
            }
            set
            {
                if (DstRuleOffset < Value.Length)
                {
                    // Values above 255 keep only their low byte.
                    Value[DstRuleOffset] = (byte)value;
                }
            }
        }

        /// <summary>
        /// 計算に使用する日時
        /// </summary>
        public DateTime DateTimeForCalcTideTime
        {
            get
            {
                if (DayOnCalcTideTimeOffset < mValue.Length)
                {
                    // The year is little-endian and stored in full, so 2024 is 0xE8 0x07.
                    var tmpYear = ((mValue[YearOnCalcTideTimeOffset + 1] & 0xFF) << 8) | (mValue[YearOnCalcTideTimeOffset] & 0xFF);
                    // A month of 0 or 13 fails the check below and also sends the read to the
                    // fallback.
                    var tmpMonth = mValue[MonthOnCalcTideTimeOffset] & 0xFF;
                    var tmpDay = mValue[DayOnCalcTideTimeOffset] & 0xFF;
                    // A zeroed buffer has year 0 and fails this test, so a fresh instance takes
                    // the fallback below.
                    if (1 <= tmpYear && 1 <= tmpMonth && tmpMonth <= 12 && 1 <= tmpDay && tmpDay <= 31)
                    {
                        return new DateTime(tmpYear, tmpMonth, tmpDay);
                    }
                }

                // The fallback date is written back through the setter, so later reads find it in
                // the array. When the array is too short the write is skipped, and every read
                // comes here again.
                var tmp = CityData.Instance.HTCity.CityTimeInfo.DateTime;
                DateTimeForCalcTideTime = tmp;
                return tmp;
            }
            set
            {
                // Only the date part is kept; the time of day in value is dropped.
                if (DayOnCalcTideTimeOffset < mValue.Length)
                {
                    // The full year is written, matching what the getter reads.
                    mValue[YearOnCalcTideTimeOffset] = (byte) (value.Year & 0xFF);
                    mValue[YearOnCalcTideTimeOffset + 1] = (byte) ((value.Year >> 8) & 0xFF);
                    mValue[MonthOnCalcTideTimeOffset] = (byte) value.Month;
                    mValue[DayOnCalcTideTimeOffset] = (byte) value.Day;
                }
            }
        }

        /// <summary>
        /// 0x1C + 1 = 29 bytes, exactly enough for every field through the day byte.
        /// </summary>
        public WatchTideData() : this(new byte[DayOnCalcTideTimeOffset + 1])
        {
        }

        public WatchTideData(byte[] value)
        {
            mValue = value;
            // Sets bit 1 of byte 0x17, which changes the caller's array when it is long enough; on
            // a new 29-byte buffer that byte becomes 0x02.
            DstStateAuto = true;
        }

        private const int LatitudeOffset = 0x00;
        private const int LongitudeOffset = 0x08;
        private const int HarborsListNoOffset = 0x10;
        private const int HarborsIdOffset = 0x11;
        private const int TideTimeHourOffset = 0x13;
        private const int TideTimeMinuteOffset = 0x14;
        private const int TimeZoneOffset = 0x15;
        private const int DstDiffOffset = 0x16;
        private const int DstStateOffset = 0x17;
        private const int DstStateOffOnBitMask = 1 << 0;
        private const int DstStateAutoBitMask = 1 << 1;
        private const int DstRuleOffset = 0x18;
        private const int YearOnCalcTideTimeOffset = 0x19;
        private const int MonthOnCalcTideTimeOffset = 0x1B;
        private const int DayOnCalcTideTimeOffset = 0x1C;

        private readonly byte[] mValue;
    }
}
