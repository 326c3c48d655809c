/*
 * Splits a raw byte block into named, consecutive fields for display, choosing a fixed layout by
 * the block's exact length (28, 102, 171, 241, 242 or 272 bytes) and otherwise cutting it into
 * 8-byte Unknown chunks. Each field object keeps the whole array, its own length and a link to the
 * field created before it. A field's start offset is therefore the sum of all earlier lengths,
 * worked out on demand by walking that chain. The layout methods must add fields in byte order,
 * because each new field is linked to whatever is currently last in the list. Parse returns the
 * fields as a List of IGoogleAnalyticsOneData in that same order.
 */
using System;
using System.Collections.Generic;

namespace SyraZo.Internal
{
    /// <summary>
    /// Google Analyticsのパーサ
    /// </summary>
    internal static class GoogleAnalyticsParser
    {
        /// <summary>
        /// Google Analyticsのデータ種別
        /// </summary>
        private class GoogleAnalyticsOneData : IGoogleAnalyticsOneData
        {
            /// <summary>
            /// タイトル(分類)
            /// </summary>
            public string Title { get; private set; }

            /// <summary>
            /// データ
            /// </summary>
            private readonly byte[] mData;
            /// <summary>
            /// データの長さ
            /// </summary>
            private readonly int mLength;

            /// <summary>
            /// 取得するデータ
            /// </summary>
            public string Contents { get { return LibraryUtils.ToHaxString(GetData(mData, StartIndex, mLength), 8); } }

            /// <summary>
            /// この分類で対象のデータが開始するインデックス
            /// </summary>
            private int StartIndex { get { return (mBeforeData == null) ? 0 : mBeforeData.LastIndex; } }

            /// <summary>
            /// この分類で対象のデータが終了するインデックス
            /// </summary>
            private int LastIndex { get { return StartIndex + mLength; } }

            /// <summary>
            /// Previous field in the chain, or null for the first field; StartIndex follows these
            /// links recursively, so the first field starts at offset 0 and every later field
            /// starts where its predecessor ends. Dropping or reordering a link shifts every field
            /// after it.
            /// </summary>
            private readonly GoogleAnalyticsOneData mBeforeData;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="data">全体のデータ</param>
            /// <param name="title">タイトル(分類)</param>
            /// <param name="length">長さ</param>
            /// <param name="before">この分類までのデータ</param>
            public GoogleAnalyticsOneData(byte[] data, string title, int length, GoogleAnalyticsOneData before = null)
            {
                // Only stores the arguments; nothing is checked here, so a length that runs past
                // the array is noticed only when GetData is reached through Contents.
                Title = title;
                mData = data;
                mLength = length;
                mBeforeData = before;
            }

            /// <summary>
            /// データを抽出
            /// </summary>
            /// <param name="data">全体のデータ</param>
            /// <param name="index">開始位置</param>
            /// <param name="length">長さ</param>
            /// <returns>抽出したデータ</returns>
            private static byte[] GetData(byte[] data, int index, int length)
            {
                // Returns null instead of throwing when the array is missing or the field would
                // end past its last byte; for example index 270 with length 5 on a 272-byte array
                // needs 275 bytes and yields null. A zero length on a non-null array gives an
                // empty array.
                if ((data == null) || (data.Length < (index + length)))
                {
                    return null;
                }

                // Copies the slice into a new array of exactly length bytes, leaving the shared
                // source array untouched.
                var ret = new byte[length];
                Array.Copy(data, index, ret, 0, length);
                return ret;
            }
        }

        /// <summary>
        /// パースする
        /// </summary>
        /// <param name="data">取得したデータ</param>
        /// <returns>パースしたデータ</returns>
        public static List<IGoogleAnalyticsOneData> Parse(byte[] data)
        {
            // A LinkedList is built first so the layout methods can reach the previous field
            // through dst.Last.Value while appending; it is copied into a List at the end.
            var list = new LinkedList<GoogleAnalyticsOneData>();
            // A null array is treated the same as an empty one.
            var length = (data == null) ? 0 : data.Length;
            if (length == 0)
            {
                // Empty or null input still produces one entry, a zero-length field; when data is
                // null its Contents gets null from GetData, which rejects a null array.
                list.AddLast(new GoogleAnalyticsOneData(data, "No Data.", 0));
            }
            else if (length == 28)
            {
                // Each known length maps to one fixed layout whose field lengths add up to exactly
                // that length, e.g. 5+2+2+2+2+1+12+1+1 = 28, so the last field ends on the final
                // byte.
                ParseOn28byte(data, list);
            }
            else if (length == 102)
            {
                ParseOn102byte(data, list);
            }
            else if (length == 171)
            {
                ParseOn171byte(data, list);
            }
            else if (length == 241)
            {
                ParseOn241byte(data, list);
            }
            else if (length == 242)
            {
                ParseOn242byte(data, list);
            }
            else if (length == 272)
            {
                ParseOn272byte(data, list);
            }
            else
            {
                // Any other length is cut into 8-byte pieces titled by their inclusive byte range;
                // for 20 bytes this gives [0-7], [8-15] and [16-19], the last one shortened to 4
                // by Math.Min.
                GoogleAnalyticsOneData now = null;
                for (var index = 0; index < length; index += 8)
                {
                    var len = Math.Min(length - index, 8);
                    // Linking each chunk to the previous one makes its StartIndex equal index,
                    // since every earlier chunk is 8 bytes long.
                    var bef = new GoogleAnalyticsOneData(data, "Unknown [" + index + "-" + (index + len - 1) + "]", len, now);
                    list.AddLast(bef);
                    now = bef;
                }
            }

            // Copies in list order, which is the byte order in which the fields were created.
            return new List<IGoogleAnalyticsOneData>(list);
        }

        /// <summary>
        /// 共通解析
        /// 表示順で読み込み順は別管理
        /// </summary>
        private static void ParseOn28byte(byte[] data, LinkedList<GoogleAnalyticsOneData> dst)
        {
            // The first field has no predecessor and starts at 0; each following AddLast reads
            // dst.Last.Value before appending, so each field begins where the one added just
            // before it ends, e.g. auto_reception_count covers bytes 5-6.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[1-1] last_connection_date", 5));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-1] auto_reception_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-2] key_time_adjust_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-3] key_connection_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-4] find_me_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-1] swap_city_count", 1, dst.Last.Value));
            // This 12-byte log occupies bytes 14-25, leaving bytes 26 and 27 for the last two
            // one-byte fields.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1] every_eight_hours_battery_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-2] latest_battery_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3] heavy_load_monitoring_detection_count", 1, dst.Last.Value));
        }

        /// <summary>
        /// 共通解析
        /// 表示順で読み込み順は別管理
        /// </summary>
        private static void ParseOn102byte(byte[] data, LinkedList<GoogleAnalyticsOneData> dst)
        {
            // Same chaining as the 28-byte layout, with sleep_count and the adjust, pulse
            // controller, crown and hand recovery fields added; the lengths sum to 102.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[1-1] last_connection_date", 5));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-1] auto_reception_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-2] key_time_adjust_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-3] key_connection_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-4] find_me_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-1] sleep_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-2] swap_city_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1] adjust_plus_output_count", 4, dst.Last.Value));
            // The 64-byte history occupies bytes 20-83, the largest field in this layout.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-2] pulse_controller_level_history", 64, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3] adjust_mode_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-4] crown_rotation_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-1] every_eight_hours_battery_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-2] latest_battery_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-3] heavy_load_monitoring_detection_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-4] hand_recovery_count", 1, dst.Last.Value));
        }

        /// <summary>
        /// 共通解析
        /// 表示順で読み込み順は別管理
        /// </summary>
        private static void ParseOn171byte(byte[] data, LinkedList<GoogleAnalyticsOneData> dst)
        {
            // key_connection_count directly follows the date here, and battery, temperature and
            // power generation logs follow in groups; the lengths sum to 171.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[1-1] last_connection_date", 5));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-1] key_connection_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1] latest_battery_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1-1] latest_temperature_log", 1, dst.Last.Value));
            // Reserved bytes are kept as their own fields so the fields after them keep their
            // offsets; removing one would shift everything after it by a byte.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[-] reserved", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-2] latest_power_generation_log", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3] every_two_hours_battery_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3-1] every_two_hours_temperature_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-4] every_two_hours_power_generation_log", 24, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-5] every_eight_hours_battery_log", 18, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-5-1] every_eight_hours_temperature_log", 18, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-6] every_eight_hours_power_generation_log", 36, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-7] heavy_load_monitoring_detection_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[-] reserved", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-9] sleep_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-1] auto_time_adjustment_log", 4, dst.Last.Value));
            // manual_time_adjustment_log spans bytes 140-169, so time_adjustment_result_log is the
            // final byte, 170.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-2] manual_time_adjustment_log", 30, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-3] time_adjustment_result_log", 1, dst.Last.Value));
        }

        /// <summary>
        /// 共通解析
        /// 表示順で読み込み順は別管理
        /// </summary>
        private static void ParseOn241byte(byte[] data, LinkedList<GoogleAnalyticsOneData> dst)
        {
            // Like the 171-byte layout, but with crown rotation and the adjust and pulse
            // controller fields after key_connection_count, no reserved byte after
            // latest_temperature_log, and hand_recovery_count in place of the reserved byte after
            // heavy_load_monitoring_detection_count; the sum is 241.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[1-1] last_connection_date", 5));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-1] key_connection_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-2] crown_rotation_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-1] adjust_plus_output_count", 4, dst.Last.Value));
            // In this layout the history covers bytes 12-75.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-2] pulse_controller_level_history", 64, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-3] adjust_mode_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1] latest_battery_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1-1] latest_temperature_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-2] latest_power_generation_log", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3] every_two_hours_battery_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3-1] every_two_hours_temperature_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-4] every_two_hours_power_generation_log", 24, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-5] every_eight_hours_battery_log", 18, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-5-1] every_eight_hours_temperature_log", 18, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-6] every_eight_hours_power_generation_log", 36, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-7] heavy_load_monitoring_detection_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-8] hand_recovery_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-9] sleep_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-1] auto_time_adjustment_log", 4, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-2] manual_time_adjustment_log", 30, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-3] time_adjustment_result_log", 1, dst.Last.Value));
        }

        /// <summary>
        /// 共通解析
        /// 表示順で読み込み順は別管理
        /// </summary>
        private static void ParseOn242byte(byte[] data, LinkedList<GoogleAnalyticsOneData> dst)
        {
            // Differs from the 241-byte layout: a reserved byte takes the place of
            // latest_temperature_log, the two periodic temperature logs are absent, and a reserved
            // byte plus a 30-byte hand_position_detection_log are appended, giving 241 - 1 - 12 -
            // 18 + 1 + 1 + 30 = 242.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[1-1] last_connection_date", 5));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-1] key_connection_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-2] crown_rotation_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-1] adjust_plus_output_count", 4, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-2] pulse_controller_level_history", 64, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-3] adjust_mode_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1] latest_battery_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[-] reserved", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-2] latest_power_generation_log", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3] every_two_hours_battery_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-4] every_two_hours_power_generation_log", 24, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-5] every_eight_hours_battery_log", 18, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-6] every_eight_hours_power_generation_log", 36, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-7] heavy_load_monitoring_detection_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-8] hand_recovery_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-9] sleep_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-1] auto_time_adjustment_log", 4, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-2] manual_time_adjustment_log", 30, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-3] time_adjustment_result_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[-] reserved", 1, dst.Last.Value));
            // Occupies the last 30 bytes, 212-241.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[6-1] hand_position_detection_log", 30, dst.Last.Value));
        }

        /// <summary>
        /// 共通解析
        /// 表示順で読み込み順は別管理
        /// </summary>
        private static void ParseOn272byte(byte[] data, LinkedList<GoogleAnalyticsOneData> dst)
        {
            // Same fields in the same order as the 241-byte layout, followed by a reserved byte at
            // 241 and the 30-byte hand_position_detection_log at 242-271, giving 241 + 1 + 30 =
            // 272.
            dst.AddLast(new GoogleAnalyticsOneData(data, "[1-1] last_connection_date", 5));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-1] key_connection_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[2-2] crown_rotation_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-1] adjust_plus_output_count", 4, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-2] pulse_controller_level_history", 64, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[3-3] adjust_mode_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1] latest_battery_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-1-1] latest_temperature_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-2] latest_power_generation_log", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3] every_two_hours_battery_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-3-1] every_two_hours_temperature_log", 12, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-4] every_two_hours_power_generation_log", 24, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-5] every_eight_hours_battery_log", 18, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-5-1] every_eight_hours_temperature_log", 18, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-6] every_eight_hours_power_generation_log", 36, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-7] heavy_load_monitoring_detection_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-8] hand_recovery_count", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[4-9] sleep_count", 2, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-1] auto_time_adjustment_log", 4, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-2] manual_time_adjustment_log", 30, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[5-3] time_adjustment_result_log", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[-] reserved", 1, dst.Last.Value));
            dst.AddLast(new GoogleAnalyticsOneData(data, "[6-1] hand_position_detection_log", 30, dst.Last.Value));
        }
    }
}
