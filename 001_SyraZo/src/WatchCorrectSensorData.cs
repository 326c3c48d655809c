/*
 * Wraps a caller-supplied byte array as the sensor-correction payload. Byte 0 is the result code,
 * bit 0 of byte 1 marks altimeter correction, and bytes 2 and 3 hold the altitude, low byte first.
 * Each accessor checks the array length first, so a short array reads as defaults and ignores
 * writes.
 */
namespace SyraZo
{
    /// <summary>
    /// <br/>Send
    /// <br/>センサー補正結果送信データ
    /// </summary>
    public class WatchCorrectSensorData : IWatchData
    {
        // センサー補正結果送信データのフォーマット定義
        private const int
            ResultOffset = 0,
            WhichSensorOffset = 1,
            AltitudeValueOffset = 2;

        private const byte
            WhichSensorCorrectAltimeterBitMask = 0x01,
            DefaultResultValue = 0x01;

        private readonly byte[] mValue;

        public WatchConstants.GattTarget Target => WatchConstants.GattTarget.CorrectSensor;
        public byte[] Value => mValue;

        /// <summary>
        /// 補正処理のステータス
        /// </summary>
        public CorrectSensorResult Result
        {
            // An empty array reads as the default result byte 0x01.
            get => Value.Length == 0
                ? (CorrectSensorResult)DefaultResultValue
                : (CorrectSensorResult)Value[ResultOffset];
            set
            {
                if (Value.Length != 0)
                    Value[ResultOffset] = (byte)value;
            }
        }

        /// <summary>
        /// 高度計の補正を実施
        /// </summary>
        public bool IsCorrectAltimeter
        {
            // Example: byte 1 = 0x03 reads true; clearing the flag sets it to 0x02 and keeps the
            // other bits.
            get => WhichSensorOffset < Value.Length && (Value[WhichSensorOffset] & WhichSensorCorrectAltimeterBitMask) != 0;
            set
            {
                if (WhichSensorOffset < Value.Length)
                {
                    if (value)
                        Value[WhichSensorOffset] |= WhichSensorCorrectAltimeterBitMask;
                    else
                        Value[WhichSensorOffset] = (byte)(Value[WhichSensorOffset] & ~WhichSensorCorrectAltimeterBitMask);
                }
            }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public int Altitude
        {
            get
            {
                // Read unsigned, which gives 0..65535, and needs at least four bytes. Example:
                // 0xD2, 0x04 gives 1234.
                if (AltitudeValueOffset + 1 < Value.Length)
                    return (Value[AltitudeValueOffset] & 0xFF) | (Value[AltitudeValueOffset + 1] << 8);
                return 0;
            }
            set
            {
                if (AltitudeValueOffset + 1 < Value.Length)
                {
                    // Only the low 16 bits are kept, so 1234 writes 0xD2 then 0x04.
                    Value[AltitudeValueOffset] = (byte)(value & 0xFF);
                    Value[AltitudeValueOffset + 1] = (byte)((value >> 8) & 0xFF);
                }
            }
        }

        public WatchCorrectSensorData(byte[] value)
        {
            // The array is kept, not copied, so property writes change the caller's array, and the
            // caller's edits show up here.
            mValue = value;
        }
    }
}
