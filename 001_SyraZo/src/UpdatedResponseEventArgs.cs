/*
 * Carries the GATT target, the result code and the bytes returned by the watch.
 */
using System;

namespace SyraZo
{
    public class UpdatedResponseEventArgs : EventArgs
    {
        public WatchConstants.GattTarget Target;
        public WatchConstants.GattResult Result;
        public byte[] Value;
    }
}
