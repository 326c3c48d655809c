/*
 * Typed DST period range; default Begin and End are DateTime.MinValue.
 */
using System;

namespace SyraZo
{

    #region Dst Period
    public struct DstPeriod
    {
        public CityConstants.DstPeriodType Type;
        public DateTime Begin;
        public DateTime End;
    }
    #endregion
}
