/*
 * Reads and writes two BLE settings directly in a byte array the caller supplies: byte 13 as a
 * plain number and the top bit of byte 11 as an inverted flag. Each accessor checks the array
 * length first, so a short array reads as 0 or false and writes are ignored.
 */
namespace SyraZo
{
    public class WatchSettingForBLEData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get { return WatchConstants.GattTarget.BLESetting; }
        }

        public byte[] Value
        {
            get { return mValue; }
        }
        private readonly byte[] mValue;

        public uint ConnectingPeriod
        {
            get { return (uint)(13 < Value.Length ? Value[13] : 0); }
            // Only the low 8 bits survive the byte cast, so assigning 300 stores and reads back
            // 44.
            set
            {
                if (13 < Value.Length)
                    Value[13] = (byte)value;
            }
        }
        private const uint ConnectingPeriodOffset = 13;

        public bool EnabledTimeAdjustment
        {
            // The flag is inverted: a clear 0x80 bit means enabled and a set bit means disabled.
            // The setter changes only that bit and leaves the other seven bits of byte 11 as they
            // were.
            get { return 11 < Value.Length && (Value[11] & AutoReconnectEnableBitMask) == 0; }
            set
            {
                if (11 < Value.Length)
                {
                    if (value)
                    {
                        Value[11] = (byte)(Value[11] & ~AutoReconnectEnableBitMask);
                    }
                    else
                    {
                        Value[11] |= AutoReconnectEnableBitMask;
                    }
                }
            }
        }
        private const uint AutoReconnectHourOffset = 11;
        private const byte AutoReconnectEnableBitMask = 0x80;

        public WatchSettingForBLEData(byte[] value)
        {
            mValue = value;
        }
    }
}
