/*
 * Stopwatch and interval display records built from numbered string slots.
 */
namespace SyraZo.Native
{
    /// <summary>
    /// Ten string values plus an Enable flag, kept as fixed fields rather than a collection.
    /// </summary>
    public struct StopWatchData
    {
        public string Item1Val;
        public string Item2Val;
        public string Item3Val;
        public string Item4Val;
        public string Item5Val;
        public string Item6Val;
        public string Item7Val;
        public string Item8Val;
        public string Item9Val;
        public string Item10Val;
        public bool Enable;
    }

    /// <summary>
    /// Item N Id pairs with Item N Val for five items, alongside a SetCount.
    /// </summary>
    public struct IntervalData
    {
        public int SetCount;
        public int Item1Id;
        public int Item2Id;
        public int Item3Id;
        public int Item4Id;
        public int Item5Id;
        public string Item1Val;
        public string Item2Val;
        public string Item3Val;
        public string Item4Val;
        public string Item5Val;
    }
}
