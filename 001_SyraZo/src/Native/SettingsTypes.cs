/*
 * Profile and unit settings; GoalStep is a long, while height, weight and units are ints.
 */
namespace SyraZo.Native
{
    public struct ProfileSetting
    {
        public long GoalStep;
        public int Height;
        public int Weight;
    }

    public struct UnitSetting
    {
        public int Distance;
        public int Barometer;
        public int Temperature;
    }
}
