/*
 * Decodes this model's step and exercise block from a private copy of the bytes. The block holds
 * 24 hourly 2-byte step values (bytes 0-47), then 24 hourly 2-byte exercise values (48-95), and
 * eight 8-byte daily entries from byte 96. Values are little-endian. The no-data pattern, 0xFE
 * followed by 0xFF bytes, or data past the end reads as -1.
 */
using System.Collections.Generic;

namespace SyraZo
{
    public class WatchDataForExerciseQW5594
    {
        // 歩数・運動レベルデータのフォーマット定義
        private const int
            StepFirstIndex = 0,
            ExerciseFirstIndex = StepFirstIndex + 1 * 2 * 24,
            DailyLogFirstIndex = ExerciseFirstIndex + 2 * 24;

        /// <summary>
        /// 歩数・運動レベルデータ
        /// </summary>
        public byte[] Value { get; private set; }

        /// <summary>
        /// 時刻別ログ
        /// </summary>
        public List<HourLog> HourLogList
        {
            get
            {
                var list = new List<HourLog>();
                var value = Value;

                // 1時間単位のデータ
                // 0時00-59分 〜 23時00-59分
                for (var i = 0; i < 24; i++)
                {
                    // 1分単位のログ
                    // 歩数、運動レベル

                    var stepIndex = StepFirstIndex + (i * 2);
                    // Hour i reads its step at 2i and its exercise at 48 + 2i; for example, hour
                    // 10 uses bytes 20 and 68.
                    var exerciseIndex = ExerciseFirstIndex + (i * 2);

                    // Exercise is a long but is filled by the 16-bit reader, so it stays within
                    // -1..65535.
                    list.Add(new HourLog
                    {
                        Step = GetInt(value, stepIndex),
                        Exercise = GetInt(value, exerciseIndex)
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// 日別ログ
        /// </summary>
        public List<DailyLog> DailyLogList
        {
            get
            {
                var list = new List<DailyLog>();
                var value = Value;

                // 8日分のデータ
                for (var i = 0; i < 8; i++)
                {
                    // 1日単位のログ
                    // 歩数、運動レベル

                    var index = DailyLogFirstIndex + (i * 8);
                    // Day i starts at 96 + 8i; for example, day 7 starts at 152, so a full block
                    // is 160 bytes.
                    list.Add(new DailyLog
                    {
                        Step = GetLong(value, index),
                        Exercise = GetLong(value, index + 4)
                    });
                }
                return list;
            }
        }

        public WatchDataForExerciseQW5594(byte[] value)
        {
            // Null becomes an empty array, which makes every value -1.
            Value = (value == null ? new byte[0] : (byte[])value.Clone());
        }

        /// <summary>
        /// データが存在するかを判定して数値(16bit)で取得する
        /// </summary>
        /// <param name="value">歩数・運動レベルデータ</param>
        /// <param name="index">インデックス</param>
        /// <returns>値(取得できなかったら-1)</returns>
        private static int GetInt(byte[] value, int index)
        {
            if (HasData(value, index, 2))
            {
                // Example: 0xE8, 0x03 gives 1000, while 0xFE, 0xFF gives -1.
                return ((value[index + 1] & 0xff) << 8 | (value[index + 0] & 0xff));
            }
            return -1;
        }

        /// <summary>
        /// データが存在するかを判定して長整数(32bit)で値を取得する
        /// </summary>
        /// <param name="value">歩数・運動レベルデータ</param>
        /// <param name="index">インデックス</param>
        /// <returns>値(取得できなかったら-1)</returns>
        private static long GetLong(byte[] value, int index)
        {
            if (HasData(value, index, 4))
            {
                // An unsigned 32-bit little-endian value widened to long, so the result is never
                // negative except for the -1 marker.
                return ((value[index + 3] & 0xffL) << 24 | (value[index + 2] & 0xffL) << 16 | (value[index + 1] & 0xffL) << 8 | (value[index + 0] & 0xffL));
            }
            return -1L;
        }

        /// <summary>
        /// データが存在するかを判定する
        /// </summary>
        /// <param name="value">歩数・運動レベルデータ</param>
        /// <param name="index">指定のindex</param>
        /// <param name="length">バイト長</param>
        /// <returns>true:有 false:無</returns>
        private static bool HasData(byte[] value, int index, int length)
        {
            // 領域外チェック
            if (value.Length < (index + length))
                return false;

            for (int i = index; i < index + length; ++i)
            {
                var b = value[i];
                // True at the first byte that departs from the 0xFE, 0xFF marker, so 0xFF, 0xFF
                // counts as data and reads as 65535.
                if ((i == index && b != 0xfe) || (i != index && b != 0xff))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 時刻別ログ
        /// </summary>
        public struct HourLog
        {
            /// <summary>
            /// 歩数
            /// </summary>
            public int Step;

            /// <summary>
            /// 運動レベル合計
            /// </summary>
            public long Exercise;
        }

        /// <summary>
        /// 日別ログ
        /// </summary>
        public struct DailyLog
        {
            /// <summary>
            /// 歩数
            /// </summary>
            public long Step;

            /// <summary>
            /// 運動レベル合計
            /// </summary>
            public long Exercise;
        }
    }
}
