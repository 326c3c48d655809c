/*
 * Maps the shared Bluetooth connect and scan settings to native preference values and back,
 * writing them through SyraZoPrefs with the wrapped service as context. Setters that change how
 * watches are found or connected reload the service's scan connector after writing, while the two
 * auto-update flags only write the preference.
 */
using Android.Content;
using Com.Dordario.Syrazo.Util;
using SyraZo.Native;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidBluetoothApiSettings))]
namespace SyraZo.Droid
{
    public class AndroidBluetoothApiSettings : IBluetoothApiSettings
    {
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        /// <summary>
        /// Stored as a boolean: auto-connect reads as 0 and its absence as 1.
        /// </summary>
        public int ConnectType
        {
            get
            {
                return SyraZoPrefs.IsUseAutoConnect((Context) mServiceWrapper.Service)
                    ? 0
                    : 1;
            }
            // Only 0 and 1 change the preference; any other value leaves it as it is, though the
            // scan connector is still reloaded.
            set
            {
                if (value == 0)
                {
                    SyraZoPrefs.SetUseAutoConnect((Context) mServiceWrapper.Service, true);
                }
                else if (value == 1)
                {
                    SyraZoPrefs.SetUseAutoConnect((Context) mServiceWrapper.Service, false);
                }
                mServiceWrapper.Service.ReloadScanConnector();
            }
        }
        
        /// <summary>
        /// Shared and native numbering differ: native -2 maps to 0, 0 to 3, 1 to 2 and 2 to 1; any
        /// other native value reads as 0, the same as -2.
        /// </summary>
        public int ScanType
        {
            get
            {
                var nativeScanMode = SyraZoPrefs.GetScanMode((Context) mServiceWrapper.Service);
                if (nativeScanMode == -2)
                {
                    return 0;
                }
                if (nativeScanMode == 0)
                {
                    return 3;
                }
                if (nativeScanMode == 1)
                {
                    return 2;
                }
                if (nativeScanMode == 2)
                {
                    return 1;
                }
                return 0;
            }
            // Inverse of the getter's mapping, so a value from 0 to 3 reads back unchanged; a
            // value outside that range writes nothing but still reloads.
            set
            {
                if (value == 0)
                {
                    SyraZoPrefs.SetScanMode((Context) mServiceWrapper.Service, -2);
                }
                else if (value == 3)
                {
                    SyraZoPrefs.SetScanMode((Context) mServiceWrapper.Service, 0);
                }
                else if (value == 2)
                {
                    SyraZoPrefs.SetScanMode((Context) mServiceWrapper.Service, 1);
                }
                else if (value == 1)
                {
                    SyraZoPrefs.SetScanMode((Context) mServiceWrapper.Service, 2);
                }
                mServiceWrapper.Service.ReloadScanConnector();
            }
        }
        
        public bool EnableAutoUpdateConnectType
        {
            get
            {
                return SyraZoPrefs.IsEnableAutoUpdateConnectMode((Context) mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetEnableAutoUpdateConnectMode((Context) mServiceWrapper.Service, value);
            }
        }
        
        public bool EnableAutoUpdateScanType
        {
            get
            {
                return SyraZoPrefs.IsEnableAutoUpdateScanMode((Context) mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetEnableAutoUpdateScanMode((Context) mServiceWrapper.Service, value);
            }
        }

        /// <summary>
        /// The stored settings are reset before the reload, in the same write-then-reload order the
        /// setters use.
        /// </summary>
        public void ResetSettings()
        {
            SyraZoPrefs.ResetBluetoothApiSettings((Context) mServiceWrapper.Service);
            mServiceWrapper.Service.ReloadScanConnector();
        }
    }
}
