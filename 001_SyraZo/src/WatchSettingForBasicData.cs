/*
 * Exposes the watch's basic settings as typed properties that read and change a caller-supplied
 * byte array in place. The constructor keeps the array reference, not a copy. Byte 0 holds four
 * on/off flags, byte 1 the light duration, bytes 3 to 6 enumerated choices, and byte 7 four more
 * bit fields. Each accessor first checks that its byte exists. When the array is too short it
 * returns a fixed default and ignores writes.
 */
namespace SyraZo
{
    public class WatchSettingForBasicData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get { return WatchConstants.GattTarget.BasicSetting; }
        }

        public byte[] Value
        {
            get { return mValue; }
        }
        private readonly byte[] mValue;

        // Value[0]ビット0
        public bool IsSet24H
        {
            // Unlike the three flags below, this bit is direct: a set bit means 24-hour display.
            get { return 0 < Value.Length ? (Value[0] & SetTo24HBitMask) != 0 : false; }
            set
            {
                if (0 < Value.Length)
                {
                    if (value)
                        Value[0] |= SetTo24HBitMask;
                    else
                        Value[0] = (byte)(Value[0] & ~SetTo24HBitMask);
                }
            }
        }
        private const uint AvailabilityOffset = 0;
        private const int SetTo24HBitMask = 1;

        // Value[0]ビット1
        public bool EnabledKeySound
        {
            // This flag is inverted: a clear 0x02 bit reads as enabled, and enabling it clears the
            // bit. Auto light (0x04) and power saving (0x10) follow the same inverted rule.
            get { return 0 < Value.Length ? (Value[0] & KeySoundBitMask) == 0 : false; }
            set
            {
                if (0 < Value.Length)
                {
                    if (value)
                        Value[0] = (byte)(Value[0] & ~KeySoundBitMask);
                    else
                        Value[0] |= KeySoundBitMask;
                }
            }
        }
        private const int KeySoundBitMask = 2;

        // Value[0]ビット2
        public bool EnabledAutoLight
        {
            get { return 0 < Value.Length ? (Value[0] & AutoLightBitMask) == 0 : false; }
            set
            {
                if (0 < Value.Length)
                {
                    if (value)
                        Value[0] = (byte)(Value[0] & ~AutoLightBitMask);
                    else
                        Value[0] |= AutoLightBitMask;
                }
            }
        }
        private const int AutoLightBitMask = 4;

        // Value[0]ビット4
        public bool EnabledPowerSaving
        {
            // No property in this class reads or writes bit 3 (0x08) of byte 0.
            get { return 0 < Value.Length ? (Value[0] & PowerSavingBitMask) == 0 : false; }
            set
            {
                if (0 < Value.Length)
                {
                    if (value)
                        Value[0] = (byte)(Value[0] & ~PowerSavingBitMask);
                    else
                        Value[0] |= PowerSavingBitMask;
                }
            }
        }
        private const int PowerSavingBitMask = 0x10;

        // Value[1]
        public uint LightTime
        {
            // Byte 1 counts in steps of 500, so a stored 6 reads as 3000. The setter divides with
            // truncation, so writing 1200 stores 2, which reads back as 1000.
            get { return (uint)(1 < Value.Length ? Value[1] * 500 : 0); }
            set
            {
                if (1 < Value.Length)
                    Value[1] = (byte)(value / 500);
            }
        }
        private const uint LightTimeOffset = 1;

        // Value[1]
        public LightTimeSetting LightTimeSetting
        {
            get
            {
                // This reads the same byte 1 as LightTime, but as a raw enum code. A byte that
                // matches no LightTimeSetting member, or a missing byte, gives Short.
                if (1 < Value.Length)
                {
                    foreach (LightTimeSetting val in System.Enum.GetValues(typeof(LightTimeSetting)))
                    {
                        if ((byte)val == Value[1])
                            return val;
                    }
                }
                return LightTimeSetting.Short;
            }
            set
            {
                if (1 < Value.Length)
                    Value[1] = (byte)value;
            }
        }

        // Value[3]
        public DateOrder DateOrder
        {
            get
            {
                // Bytes 3 to 6 use the same pattern. The getter searches the enum's defined values
                // for one whose byte equals the stored byte. If none matches or the byte is
                // missing, it falls back to a fixed default (YMD here), so an unknown code never
                // comes out as an undefined enum value.
                if (3 < Value.Length)
                {
                    foreach (DateOrder val in System.Enum.GetValues(typeof(DateOrder)))
                    {
                        if ((byte)val == Value[3])
                            return val;
                    }
                }
                return DateOrder.YMD;
            }
            set
            {
                // The setter writes the enum's numeric value truncated to a byte and does not
                // check that it is a defined member.
                if (3 < Value.Length)
                    Value[3] = (byte)value;
            }
        }
        private const uint DateOrderOffset = 3;

        // Value[4]
        public WeekLanguage WeekLanguage
        {
            get
            {
                if (4 < Value.Length)
                {
                    foreach (WeekLanguage val in System.Enum.GetValues(typeof(WeekLanguage)))
                    {
                        if ((byte)val == Value[4])
                            return val;
                    }
                }
                return WeekLanguage.English;
            }
            set
            {
                if (4 < Value.Length)
                    Value[4] = (byte)value;
            }
        }
        private const uint WeekLanguageOffset = 4;

        // Value[5]
        public DualTaskMode DualTaskMode
        {
            get
            {
                if (5 < Value.Length)
                {
                    foreach (DualTaskMode val in System.Enum.GetValues(typeof(DualTaskMode)))
                    {
                        if ((byte)val == Value[5])
                            return val;
                    }
                }
                return DualTaskMode.Data;
            }
            set
            {
                if (5 < Value.Length)
                    Value[5] = (byte)value;
            }
        }
        private const uint DualTaskModeOffset = 5;

        // Value[6]
        public PowerSaveMode PowerSaveMode
        {
            get
            {
                if (6 < Value.Length)
                {
                    foreach (PowerSaveMode val in System.Enum.GetValues(typeof(PowerSaveMode)))
                    {
                        if ((byte)val == Value[6])
                            return val;
                    }
                }
                return PowerSaveMode.OnceAWeek;
            }
            set
            {
                if (6 < Value.Length)
                    Value[6] = (byte)value;
            }
        }
        private const uint PowerSaveModeOffset = 6;

        // Value[7]ビット0
        public DirectStart DirectStart
        {
            // Bit 0 of byte 7 is cast straight to DirectStart, so enum values 0 and 1 match a
            // clear and a set bit. Unlike the byte-wide enums above, this getter does no
            // membership check.
            get { return (DirectStart)(7 < Value.Length ? (Value[7] & DirectStartBitMask) : 0); }
            set
            {
                // Clears bit 0, then ORs in the enum value. Bits 1 to 7 stay as they were when the
                // value is 0 or 1.
                if (7 < Value.Length)
                    Value[7] = (byte)((Value[7] & ~DirectStartBitMask) | (byte)value);
            }
        }
        private const uint DirectStartAndOtherOptionOffset = 7;
        private const int DirectStartBitMask = 0x01;

        // Value[7]ビット1
        public MainMode MainMode
        {
            // Bit 1 is masked and shifted down, so MainMode reads as 0 or 1. The setter shifts the
            // value back up by one before ORing it into byte 7.
            get { return (MainMode)(7 < Value.Length ? ((Value[7] & MainModeBitMask) >> MainModeBitShift) : 0); }
            set
            {
                if (7 < Value.Length)
                    Value[7] = (byte)((Value[7] & ~MainModeBitMask) | (byte)value << MainModeBitShift);
            }
        }
        private const int MainModeBitShift = 1;
        private const int MainModeBitMask = 0x02;

        // Value[7]ビット2
        public bool UseSlopeSet
        {
            // This and UseAutoCalib are direct flags: a set 0x04 (slope set) or 0x08 (auto
            // calibration) bit reads as true.
            get { return 7 < Value.Length ? (Value[7] & SlopeSetBitMask) != 0 : false; }
            set
            {
                if (7 < Value.Length)
                {
                    if (value)
                        Value[7] |= SlopeSetBitMask;
                    else
                        Value[7] = (byte)(Value[7] & ~SlopeSetBitMask);
                }
            }
        }
        private const int SlopeSetBitMask = 0x04;

        // Value[7]ビット3
        public bool UseAutoCalib
        {
            get { return 7 < Value.Length ? (Value[7] & AutoCalibBitMask) != 0 : false; }
            set
            {
                if (7 < Value.Length)
                {
                    if (value)
                        Value[7] |= AutoCalibBitMask;
                    else
                        Value[7] = (byte)(Value[7] & ~AutoCalibBitMask);
                }
            }
        }
        private const int AutoCalibBitMask = 0x08;

        /// <summary>
        /// Keeps the caller's array itself, so later property writes are seen by anyone else
        /// holding that array. Its length decides which properties actually read and write.
        /// </summary>
        public WatchSettingForBasicData(byte[] value)
        {
            mValue = value;
        }
    }
}
