/*
 * Holds a harbor city name as a fixed 18-byte UTF-8 field, zero-padded, that is sent as the
 * CityNameForHarbor payload.
 */
using System;
using System.Text;

using static SyraZo.WatchConstants;

namespace SyraZo
{
    /// <summary>
    /// Send
    /// <br/>都市名設定送信データ
    /// </summary>
    public class WatchCityNameForHarborData : IWatchData
    {
        /// <summary>
        /// 都市名 18[byte]
        /// </summary>
        private const int ValueLength = 18;

        private readonly byte[] mValue;

        /// <summary>
        /// GattTarget
        /// </summary>
        public GattTarget Target => GattTarget.CityNameForHarbor;
        public byte[] Value => mValue;

        /// <summary>
        /// 都市名
        /// </summary>
        public string CityName
        {
            get
            {
                var index = 0;
                // Stops at the first zero byte, or after all 18 bytes when none is zero.
                for (; index < mValue.Length; ++index)
                {
                    if (mValue[index] == 0)
                        break;
                }
                return Encoding.UTF8.GetString(mValue, 0, index);
            }
            set
            {
                if(value != null)
                {
                    // Clearing first keeps bytes left from a longer earlier name out of the
                    // result; a null value leaves the field unchanged.
                    Array.Clear(mValue, 0, mValue.Length);
                    var binary = Encoding.UTF8.GetBytes(value);
                    // Longer text is cut at 18 bytes; "Tokyo" fills 5 bytes and leaves 13 zeros.
                    Array.Copy(binary, mValue, Math.Min(binary.Length, mValue.Length));
                }
            }
        }

        public WatchCityNameForHarborData()
        {
            mValue = new byte[ValueLength];
        }

        public WatchCityNameForHarborData(byte[] value)
        {
            mValue = new byte[ValueLength];
            // Copies at most 18 bytes into its own buffer, so the caller's array is not shared.
            Array.Copy(value, mValue, Math.Min(value.Length, mValue.Length));
        }
    }
}
