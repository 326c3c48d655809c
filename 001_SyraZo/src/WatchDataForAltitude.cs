/*
 * Decodes a received altitude log from a private copy of the bytes. AltitudeLog reads a start time
 * from bytes 0-4, a count at byte 5, and signed 16-bit hourly readings from byte 6 on.
 * AltitudeMemoryLog reads fixed 12-byte records starting at byte 126. Both are rebuilt on every
 * read, and fields that fail the range checks yield null or a skipped record.
 */
using System;
using System.Collections.Generic;

namespace SyraZo
{
    public class WatchDataForAltitude
    {
        // 高度ログデータのフォーマット定義
        private const int
            AltitudeStartDateIndex = 0,
            AltitudeMemoryDataFirstIndex = 126;

        /// <summary>
        /// 高度ログデータ
        /// </summary>
        public byte[] Value { get; private set; }

        /// <summary>
        /// 高度ログ(直近24時間分)
        /// </summary>
        public AltitudeLogData AltitudeLog
        {
            get
            {
                var value = Value;
                // Fewer than five bytes cannot hold the start time, so there is no log.
                if (value.Length < 5)
                    // 無効なデータ
                    return null;

                // The year byte is decoded and added to 2000.
                var year = 2000 + LibraryUtils.ToIntFromBCD(value[0]);
                var month = LibraryUtils.ToIntFromBCD(value[1]);
                var day = LibraryUtils.ToIntFromBCD(value[2]);
                var hour = LibraryUtils.ToIntFromBCD(value[3]);
                var minute = LibraryUtils.ToIntFromBCD(value[4]);
                // Only range checks are made; any out-of-range field makes the whole log null.
                if (month < 1 || 12 < month ||
                    day < 1 || 31 < day ||
                    hour < 0 || 23 < hour ||
                    minute < 0 || 59 < minute)
                    // 無効なデータ
                    return null;

                var startDateTime = new DateTime(year, month, day, hour, minute, 0);
                var altitudeList = new List<int>();

                // With exactly five bytes, the log has a start time and an empty list.
                if (5 < value.Length)
                {
                    // 1:00単位のデータ数
                    var count = value[5] & 0xFF;
                    // count can promise more readings than the bytes hold; the loop stops at the
                    // first incomplete pair.
                    for (int i = 0; i < count; i++)
                    {
                        // Reading i sits at 6 + 2i, low byte first. The high byte is cast to
                        // sbyte, so the value is signed; for example, 0x9C, 0xFF gives -100.
                        var index = 6 + i * 2;
                        if (value.Length < index + 2)
                            // データ欠落
                            break;

                        // 高度
                        var altitude = (value[index] & 0xFF) | (sbyte)value[index + 1] << 8;
                        altitudeList.Add(altitude);
                    }
                }

                return new AltitudeLogData
                {
                    StartDateTime = startDateTime,
                    AltitudeList = altitudeList,
                };
            }
        }

        /// <summary>
        /// 高度メモリデータログ(直近2048件まで保存)
        /// </summary>
        public List<AltitudeMemoryData> AltitudeMemoryLog
        {
            get
            {
                var value = Value;

                var list = new List<AltitudeMemoryData>();

                // Each record takes 12 bytes starting at 126, and a trailing partial record is
                // skipped. Example: 150 bytes give records at 126 and 138.
                for (var index = AltitudeMemoryDataFirstIndex; index + 12 <= value.Length; index += 12)
                {
                    // Record layout: bytes 0-1 hold the signed altitude, 2-7 the date and time, 8
                    // the DST flag, 9 the DST difference and 10 the time zone; byte 11 is not
                    // read.
                    var altitude = (value[index] & 0xFF) | (sbyte)value[index + 1] << 8;  // 高度値
                    var year = 2000 + LibraryUtils.ToIntFromBCD(value[index + 2]);  // 年
                    var month = LibraryUtils.ToIntFromBCD(value[index + 3]);  // 月
                    var day = LibraryUtils.ToIntFromBCD(value[index + 4]);  // 日
                    var hour = LibraryUtils.ToIntFromBCD(value[index + 5]);  // 時
                    var minute = LibraryUtils.ToIntFromBCD(value[index + 6]);  // 分
                    var second = LibraryUtils.ToIntFromBCD(value[index + 7]);  // 秒

                    // A record with any out-of-range field is skipped, and the remaining records
                    // are still kept.
                    if (month < 1 || 12 < month ||
                        day < 1 || 31 < day ||
                        hour < 0 || 23 < hour ||
                        minute < 0 || 59 < minute ||
                        second < 0 || 59 < second)
                        // 無効なデータ
                        continue;

                    var dst = (value[index + 8] != 0);  // dst設定
                    // The raw signed byte is multiplied by 15, so raw 4 gives 60 and 0xF8 gives
                    // -120.
                    var dstDiff = ((sbyte)value[index + 9] * 15);  // DST時刻差
                    var timeZone = ((sbyte)value[index + 10] * 15);  // タイムゾーン

                    list.Add(new AltitudeMemoryData
                    {
                        MemoryDateTime = new DateTime(year, month, day, hour, minute, second),
                        Altitude = altitude,
                        Dst = dst,
                        DstDiff = dstDiff,
                        TimeZone = timeZone
                    });
                }
                return list;
            }
        }

        public WatchDataForAltitude(byte[] value)
        {
            // Null becomes an empty array, and any other input is cloned, so later changes to the
            // caller's array do not affect decoding.
            Value = value == null ? new byte[0] : (byte[])value.Clone();
        }

        /// <summary>
        /// 高度ログ(直近24時間分)
        /// </summary>
        public class AltitudeLogData
        {
            /// <summary>
            /// 計測開始時刻
            /// </summary>
            public DateTime StartDateTime;

            /// <summary>
            /// 高度ログ
            /// <br/>単位(m)
            /// </summary>
            /// <remarks>
            /// 1:00毎のログ
            /// </remarks>
            public List<int> AltitudeList;
        }

        /// <summary>
        /// 高度メモリデータログ(直近2048件まで保存)
        /// </summary>
        public struct AltitudeMemoryData
        {
            /// <summary>
            /// 計測日時
            /// </summary>
            public DateTime MemoryDateTime;

            /// <summary>
            /// 高度
            /// <br/>単位(m)
            /// </summary>
            public int Altitude;

            /// <summary>
            /// 現地時刻のDST設定
            /// <br/>true:DST
            /// </summary>
            public bool Dst;

            /// <summary>
            /// DST設定のときのDST時刻差
            /// <br/>単位(15分)
            /// </summary>
            public int DstDiff;

            /// <summary>
            /// タイムゾーン
            /// <br/>単位(15分)
            /// </summary>
            public int TimeZone;
        }
    }
}
