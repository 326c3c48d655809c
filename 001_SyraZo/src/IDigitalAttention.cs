/*
 * Digital attention contract in which every member takes a string identifier, with 30-day data
 * returned as a list.
 */
using System.Collections.Generic;

namespace SyraZo
{
    #region Digital Attention
    public interface IDigitalAttention
    {
        List<DigitalAttentionData> GetDigitalAttention30DaysData(string identifier);
        bool ReplaceTestData(string identifier);
        bool IsEnableUpdateData(string identifier);
        void SetEnableUpdateData(string identifier, bool enable);
    }


    #endregion
}
