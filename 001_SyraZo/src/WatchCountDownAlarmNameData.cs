/*
 * Builds the countdown-alarm name payload in its own 19-byte buffer. Byte 0 is the alarm number,
 * and bytes 1 to 18 hold the name as converted by WatchTextConverter.
 */
using System;
using SyraZo.Internal;

using static SyraZo.WatchConstants;

namespace SyraZo
{
    /// <summary>
    /// Send
    /// <br/>カウントダウンアラーム名称設定送信データ
    /// </summary>
    public class WatchCountDownAlarmNameData : IWatchData
    {
        /// <summary>
        /// <table>
        ///   <tr>
        ///     <th>No</th>
        ///     <th>名称</th>
        ///   </tr>
        ///   <tr>
        ///     <td>1</td>
        ///     <td>カウントダウンアラームNo 1バイト</td>
        ///   </tr>
        ///   <tr>
        ///     <td>2</td>
        ///     <td>カウントダウンアラーム名称 18バイト</td>
        ///   </tr>
        /// </table>
        /// </summary>
        private const int
            CountDownAlarmNoOffset = 0,
            CountDownAlarmNameOffset = 1,
            CountDownAlarmNameLength = 18;

        private readonly byte[] mValue;

        /// <summary>
        /// GattTarget
        /// </summary>
        public GattTarget Target => GattTarget.CountDownAlarmName;
        public byte[] Value => mValue;

        /// <summary>
        /// カウントダウンアラーム番号
        /// </summary>
        public int CountDownAlarmNo
        {
            // Reads as 0..255; the setter keeps only the low 8 bits, so 257 stores 1.
            get => mValue[CountDownAlarmNoOffset];
            set => mValue[CountDownAlarmNoOffset] = (byte)value;
        }

        /// <summary>
        /// カウントダウンアラーム名称
        /// </summary>
        public string CountDownAlarmName
        {
            get => WatchTextConverter.GetText(mValue, CountDownAlarmNameOffset);
            set
            {
                // The text is converted for the 18 bytes after the number byte, and at most 18
                // bytes are copied in, so the number byte is never overwritten.
                var valueArray = WatchTextConverter.GetBinary(value, mValue.Length - 1);
                Array.Copy(valueArray, 0, mValue, 1,
                    Math.Min(valueArray.Length, mValue.Length - 1));
            }
        }

        public WatchCountDownAlarmNameData(byte[] value)
        {
            mValue = new byte[CountDownAlarmNameLength + 1];
            // The input is copied, not kept: longer arrays are cut to 19 bytes, and shorter ones
            // leave the remaining bytes zero.
            Array.Copy(value, mValue, Math.Min(value.Length, mValue.Length));
        }
    }
}
