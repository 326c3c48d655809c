/*
 * Exposes the platform's Bluetooth API settings as one shared instance. Each property and
 * ResetSettings forward straight to the IBluetoothApiSettings implementation that Xamarin.Forms
 * DependencyService supplies, so the values live there and not here.
 */
using SyraZo.Native;
using Xamarin.Forms;

namespace SyraZo
{
    public class BluetoothApiSettings
    {
        public static BluetoothApiSettings Instance { get; } = new BluetoothApiSettings();
        private readonly IBluetoothApiSettings mBluetoothApiSettings;

        #region プロパティ
        public int ConnectType 
        {
            get => mBluetoothApiSettings.ConnectType;
            set => mBluetoothApiSettings.ConnectType = value;
        }
        public int ScanType
        {
            get => mBluetoothApiSettings.ScanType;
            set => mBluetoothApiSettings.ScanType = value;
        }

        public bool EnableAutoUpdateConnectType
        {
            get => mBluetoothApiSettings.EnableAutoUpdateConnectType;
            set => mBluetoothApiSettings.EnableAutoUpdateConnectType = value;
        }

        public bool EnableAutoUpdateScanType
        {
            get => mBluetoothApiSettings.EnableAutoUpdateScanType;
            set => mBluetoothApiSettings.EnableAutoUpdateScanType = value;
        }
        #endregion

        private BluetoothApiSettings()
        {
            // Resolved once, when the static Instance is built; if no implementation is
            // registered, Get returns null and every member then throws NullReferenceException.
            mBluetoothApiSettings = DependencyService.Get<IBluetoothApiSettings>();
        }

        public void ResetSettings()
        {
            mBluetoothApiSettings.ResetSettings();
        }
    }
}
