/*
 * Android Bluetooth connect and scan settings; the properties are ints, while ConnectTypeDroid and
 * ScanTypeDroid number their members from 0.
 */
namespace SyraZo.Native
{
    public enum ConnectTypeDroid
    {
        Auto,
        FromScan
    }

    public enum ScanTypeDroid
    {
        Legacy,
        LowLatency,
        Balanced,
        LowPower
    }

    public interface IBluetoothApiSettings
    {
        int ConnectType { get; set; }
        int ScanType { get; set; }
        bool EnableAutoUpdateConnectType { get; set; }
        bool EnableAutoUpdateScanType { get; set; }
        void ResetSettings();
    }
}
