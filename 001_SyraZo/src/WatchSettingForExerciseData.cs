/*
 * Reads and writes exercise settings in a 9-byte layout. Bit 0 of byte 0 is a step-reminder flag,
 * bytes 1 to 4 hold a goal step count, and bytes 5 to 6 and 7 to 8 hold height and weight. All
 * numbers go through LibraryUtils BCD helpers.
 */
namespace SyraZo
{
    public class WatchSettingForExerciseData : IWatchData
    {
        public WatchConstants.GattTarget Target
        {
            get { return WatchConstants.GattTarget.ExerciseSetting; }
        }

        public byte[] Value
        {
            get { return mValue; }
        }
        private readonly byte[] mValue;

        // Value[0]enableStepReminderビット
        public bool EnableStepReminder
        {
            // Only this flag checks the array length here: an empty array reads as false and
            // ignores writes.
            get { return Value.Length != 0 ? (Value[OptionOffset] & OptionEnableStepReminderBitMask) != 0 : false; }
            set
            {
                if (Value.Length != 0)
                {
                    if (value)
                        Value[OptionOffset] |= OptionEnableStepReminderBitMask;
                    else
                        Value[OptionOffset] = (byte)(Value[OptionOffset] & ~OptionEnableStepReminderBitMask);
                }
            }
        }
        private const int OptionOffset = 0;
        private const byte OptionEnableStepReminderBitMask = 0x01;

        // Value[1]から4：目標歩数
        public uint GoalStep
        {
            // The numeric properties do no length check of their own, so they depend on the array
            // reaching byte 8, as the default constructor's 9-byte array does.
            get { return (uint)LibraryUtils.GetIntFromBCD(mValue, GoalStepOffset, 4, false); }
            set { LibraryUtils.SetBCDFromInt(mValue, GoalStepOffset, 4, (int)value, false); }
        }
        private const int GoalStepOffset = 1;

        // Value[5]から6：身長
        public uint Height
        {
            // Unlike the goal step, height and weight pass true as the last LibraryUtils argument.
            get { return (uint)LibraryUtils.GetIntFromBCD(mValue, HeightOffset, 2, true); }
            set { LibraryUtils.SetBCDFromInt(mValue, HeightOffset, 2, (int)value, true); }
        }
        private const int HeightOffset = 5;

        // Value[7]から8：体重
        public uint Weight
        {
            get { return (uint)LibraryUtils.GetIntFromBCD(mValue, WeightOffset, 2, true); }
            set { LibraryUtils.SetBCDFromInt(mValue, WeightOffset, 2, (int)value, true); }
        }
        private const int WeightOffset = 7;

        public WatchSettingForExerciseData() : this (new byte[9])
        {
        }

        public WatchSettingForExerciseData(byte[] value)
        {
            mValue = value;
        }
    }
}
