/*
 * Pairs a GATT target with the raw bytes for it.
 */
using System;

namespace SyraZo
{
    #region Watch Data
    public interface IWatchData
    {
        WatchConstants.GattTarget Target { get; }
        Byte[] Value { get; }
    }
    #endregion
}
