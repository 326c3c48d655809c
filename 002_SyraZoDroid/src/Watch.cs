/*
 * Holds a fixed snapshot of a watch taken from a WatchInfo: the Bluetooth address as identifier,
 * the device name as model name, and the model derived from that name by NativeConverter.
 */
using Android.Bluetooth;
using Com.Dordario.Syrazo.Application;

namespace SyraZo.Droid
{
    public class Watch : IWatch
    {
        public string Identifier
        {
            get
            {
                return mIdentifier;
            }
        }
        public WatchConstants.WatchModel WatchModel
        {
            get
            {
                return mWatchModel;
            }
        }
        public string ModelName
        {
            get
            {
                return mModelName;
            }
        }

        private readonly string mIdentifier;
        private readonly WatchConstants.WatchModel mWatchModel;
        private readonly string mModelName;

        public Watch(BluetoothDevice device)
        {
            // Looks the device up in the service's watch list first; all values are captured once,
            // so a later name change is not reflected.
            WatchInfo watchInfo = ServiceWrapper.Instance.Service.GetWatchInfo(device);
            mIdentifier = watchInfo.Device.Address;
            mModelName = watchInfo.DeviceName;
            mWatchModel = NativeConverter.GetWatchModel(mModelName);
        }

        public Watch(WatchInfo watchInfo)
        {
            mIdentifier = watchInfo.Device.Address;
            mModelName = watchInfo.DeviceName;
            mWatchModel = NativeConverter.GetWatchModel(mModelName);
        }
    }
}
