/*
 * Internal hand-set types: a command record carrying a command id, a motor number and a counter,
 * plus the automatic search modes.
 */
namespace SyraZo.Internal
{
    #region Hand Set
    internal struct HandSetCommand
    {
        public HandSetCommandId CommandId;
        public int MotorNum;
        public uint Counter;
    }

    /// <summary>
    /// Ids 0, 2 and 4 are spaced by two, then 6 to 13 run consecutively; the default 0 is Result.
    /// </summary>
    internal enum HandSetCommandId
    {
        Result = 0,
        SetPosition = 2,
        NormalPosition = 4,
        HandSetIn = 6,
        HandSetOut = 7,
        SendSetPosition = 8,
        SendNormalPosition = 9,
        StartEachAutomaticSearch = 10,
        StartAllAutomaticSearch = 11,
        ResultAutomaticSearchSucceed = 12,
        ResultAutomaticSearchFailed = 13,
    }

    internal enum AutomaticHandSetType
    {
        Unsupport,
        AllAutomatic,
        EachAutomatic,
    }
    #endregion
}
