/*
 * Decodes a received step and exercise block from a private copy of the bytes. The block holds 48
 * half-hour slots of five 2-byte step values (bytes 0-479), then 48 2-byte exercise values
 * (480-575), 48 option bytes (576-623), and seven 8-byte daily entries from byte 624. Multi-byte
 * values are little-endian. The pattern 0xFE followed by 0xFF bytes, or a value running past the
 * end, reads as -1.
 */
using System.Collections.Generic;

namespace SyraZo
{
    public class WatchDataForExercise
    {
        // 歩数・運動レベルデータのフォーマット定義
        private const int
            StepFirstIndex = 0,
            ExerciseFirstIndex = StepFirstIndex + 5 * 2 * 48,
            OptionFirstIndex = ExerciseFirstIndex + 2 * 48,
            DailyLogFirstIndex = OptionFirstIndex + 1 * 48;

        /// <summary>
        /// 歩数・運動レベルデータ
        /// </summary>
        public byte[] Value { get; private set; }

        /// <summary>
        /// 30分ログ
        /// </summary>
        public List<HalfAnHourLog> HalfAnHourLogList
        {
            get
            {
                var list = new List<HalfAnHourLog>();
                var value = Value;

                // 30分単位のデータ(0:00-29'59, 0:30-59'59, ...)
                for (var i = 0; i < 48; i++)
                {
                    // 1分単位のログ
                    // 歩数0、歩数1、歩数2、歩数3、歩数4
                    // 運動レベル
                    // オプション
                    var stepIndex = StepFirstIndex + (i * 2 * 5);
                    // Example for slot 3: steps are at bytes 30-39, exercise at 486 and the option
                    // at 579.
                    var exerciseIndex = ExerciseFirstIndex + (i * 2);
                    // Unlike the other fields, a missing option byte reads as 0, not -1.
                    var optionIndex = OptionFirstIndex + i;

                    list.Add(new HalfAnHourLog
                    {
                        Step0 = GetInt(value, stepIndex),
                        Step1 = GetInt(value, stepIndex + (2 * 1)),
                        Step2 = GetInt(value, stepIndex + (2 * 2)),
                        Step3 = GetInt(value, stepIndex + (2 * 3)),
                        Step4 = GetInt(value, stepIndex + (2 * 4)),
                        Exercise = GetInt(value, exerciseIndex),
                        Option = optionIndex < value.Length ? value[optionIndex] & 0xFF : 0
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

                // 7日分のデータ
                for (var i = 0; i < 7; i++)
                {
                    // 1日単位のログ
                    // 歩数、運動レベル
                    var index = DailyLogFirstIndex + (i * 8);
                    // Day i starts at 624 + 8i, with the step total in the first four bytes and
                    // the exercise total in the next four.
                    list.Add(new DailyLog
                    {
                        Step = GetLong(value, index),
                        Exercise = GetLong(value, index + 4)
                    });
                }
                return list;
            }
        }

        public WatchDataForExercise(byte[] value)
        {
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
            // Example: 0x34, 0x12 gives 0x1234 (4660), while 0xFE, 0xFF gives -1.
            if (HasData(value, index, 2))
            {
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
                // Assembled as an unsigned 32-bit value inside a long; for example, 0x10, 0x27,
                // 0x00, 0x00 gives 10000.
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

            // Returns true at the first byte that breaks the no-data marker, so 0xFE, 0x00 counts
            // as data and reads as 254.
            for (int i = index; i < index + length; ++i)
            {
                var b = value[i];
                if ((i == index && b != 0xfe) || (i != index && b != 0xff))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 30分ログ
        /// </summary>
        public struct HalfAnHourLog
        {
            /// <summary>
            /// The five step values of the slot, in byte order; each is -1 when missing.
            /// </summary>
            public int Step0;
            public int Step1;
            public int Step2;
            public int Step3;
            public int Step4;
            public long Exercise;
            public int Option;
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
