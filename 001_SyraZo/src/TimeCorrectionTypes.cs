/*
 * Hand kinds run from HomeTimeSecond 0 to FunctionDisc1 9; HandMoveLevel is a long enum.
 */
namespace SyraZo
{
    #region Time Correction
    public enum HandType
    {
        HomeTimeSecond,
        HomeTimeMinute,
        HomeTimeHour12,
        HomeTimeHour24,
        WorldTimeMinute,
        WorldTimeHour12,
        WorldTimeHour24,
        Datewheel,
        Function1,
        FunctionDisc1
    }

    /// <summary>
    /// Casting 250 gives Level2; other long values also convert but match no member.
    /// </summary>
    public enum HandMoveLevel : long
    {
        Level1 = 0,
        Level2 = 250,
        Level3 = 5000,
    }
    #endregion

}
