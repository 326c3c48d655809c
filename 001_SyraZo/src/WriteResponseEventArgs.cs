/*
 * Carries the GATT target and result reported for a write to the watch.
 */
using System;

namespace SyraZo
{
    public class WriteResponseEventArgs : EventArgs
    {
        public WatchConstants.GattTarget Target;
        public WatchConstants.GattResult Result;
    }
}
