/*
 * A single entry point for location-service state, time-zone lookup and country-code queries, able
 * to swap its backing source between the platform implementation and an in-process test double.
 * State and time-zone calls go to whichever source mLocationManager currently points at, and
 * AutoTest_StartAutoTestMode and AutoTest_StopAutoTestMode flip that field. Country-code calls and
 * the test-country settings always go to the platform implementation. Events from both sources are
 * re-raised with this singleton as sender. The platform's request to convert GPS coordinates is
 * answered by subscribers of this class's own conversion event.
 */
using System;
using Xamarin.Forms;

namespace SyraZo
{
    public class LocationManager
    {
        public static LocationManager Instance { get; } = new LocationManager();

        private readonly Native.ILocationManager mNativeLocationManager;
        private readonly LocationManagerForAutoTest mAutoTest_LocationManager;

        /// <summary>
        /// The active source starts as the platform implementation and is reassigned only by the
        /// two AutoTest mode methods; the two readonly fields keep both sources alive.
        /// </summary>
        private Native.ILocationManager mLocationManager;

        public Native.LocationManagerState LocationManagerState => mLocationManager.LocationManagerState;

        public bool IsNeedLocationEnabledForScan => mLocationManager.IsNeedLocationEnabledForScan;

        /// <summary>
        /// Initialized with an empty delegate so Invoke never meets null, even when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler<Native.LocationManagerStateUpdateEventArgs> OnLocationManagerStateUpdated = delegate { };

        /// <summary>
        /// The default handler returns an empty LatLng. Once other handlers are added, invoking the
        /// multicast delegate returns the value of the last handler in the list, so the most recent
        /// subscriber decides the result.
        /// </summary>
        public event Native.ConvertGPSLatLngToChinaLatLng OnConvertGPSLatLngToChinaLatLng = delegate { return new Native.LatLng(); };


        private LocationManager()
        {
            mNativeLocationManager = DependencyService.Get<Native.ILocationManager>();
            mNativeLocationManager.OnLocationManagerStateUpdated += delegate (object sender, Native.LocationManagerStateUpdateEventArgs args)
            {
                // Platform state changes are dropped while the test double is active, so real
                // device events do not disturb a test scenario.
                if(mLocationManager == mNativeLocationManager) OnLocationManagerStateUpdated.Invoke(this, args);
            };

            mAutoTest_LocationManager = new LocationManagerForAutoTest();
            // Test-double events are forwarded without checking the active source, so they reach
            // listeners even when test mode is off.
            mAutoTest_LocationManager.OnLocationManagerStateUpdated += delegate (object sender, Native.LocationManagerStateUpdateEventArgs args) { OnLocationManagerStateUpdated.Invoke(this, args);};

            mNativeLocationManager.OnGetCountryCodeCompleted += delegate (object sender, Native.OnGetCountryCodeCompletedEventArgs args) { OnGetCountryCodeCompleted.Invoke(this, args); };
            // Lets the platform layer ask for the conversion without knowing who subscribes to
            // this class.
            mNativeLocationManager.OnConvertGPSLatLngToChinaLatLng += delegate (Native.LatLng gpsLatLng) { return OnConvertGPSLatLngToChinaLatLng(gpsLatLng); };

            mLocationManager = mNativeLocationManager;
        }

        /// <summary>
        /// In test mode this reaches the test double, which returns an empty TZLibInfo.
        /// </summary>
        public Native.TZLibInfo GetTZLibInfo(double latitude, double longitude)
        {
            return mLocationManager.GetTZLibInfo(latitude, longitude);
        }

        public event EventHandler<Native.OnGetCountryCodeCompletedEventArgs> OnGetCountryCodeCompleted = delegate { };
        /// <summary>
        /// Country-code requests bypass the active-source switch, so even in test mode they use the
        /// platform implementation and its completion event.
        /// </summary>
        public void GetCountryCodeAsync()
        {
            mNativeLocationManager.GetCountryCodeAsync();
        }
        public void GetCountryCodeAsync(double latitude, double longitude)
        {
            mNativeLocationManager.GetCountryCodeAsync(latitude, longitude);
        }

        public CountryCode GetCountryCode()
        {
            return mNativeLocationManager.GetCountryCode();
        }
        public CountryCode GetCountryCode(double latitude, double longitude)
        {
            return mNativeLocationManager.GetCountryCode(latitude, longitude);
        }
        public bool UseTestCountryCode
        {
            get => mNativeLocationManager.UseTestCountryCode;
            set => mNativeLocationManager.UseTestCountryCode = value;
        }
        public CountryCode TestCountryCode
        {
            get => mNativeLocationManager.TestCountryCode;
            set => mNativeLocationManager.TestCountryCode = value;
        }

        /// <summary>
        /// Switching raises no state event; listeners learn the test double's state only by reading
        /// LocationManagerState or on its next event.
        /// </summary>
        internal void AutoTest_StartAutoTestMode()
        {
            mLocationManager = mAutoTest_LocationManager; 
        }
        internal void AutoTest_StopAutoTestMode()
        {
            mLocationManager = mNativeLocationManager; 
        }

        public LocationManagerForAutoTest AutoTest_GetLocationManagerForAutoTest()
        {
            return mAutoTest_LocationManager;
        }
    }

    /// <summary>
    /// Test double with fixed answers: location enabled, no location needed for scanning, and an
    /// unknown country code. Its state and scan flag can be changed through its AutoTest methods.
    /// </summary>
    public class LocationManagerForAutoTest : Native.ILocationManager
    {
        private Native.LocationManagerState mLocationManagerState = Native.LocationManagerState.Enable;
        private bool mIsNeedLocationEnabledForScan = false;

        public Native.LocationManagerState LocationManagerState => mLocationManagerState;
        
        public bool IsNeedLocationEnabledForScan => mIsNeedLocationEnabledForScan;

        public event EventHandler<Native.LocationManagerStateUpdateEventArgs> OnLocationManagerStateUpdated = delegate { };

        public event Native.ConvertGPSLatLngToChinaLatLng OnConvertGPSLatLngToChinaLatLng = delegate { return new Native.LatLng(); };

        public Native.TZLibInfo GetTZLibInfo(double latitude, double longitude)
        {
            return new Native.TZLibInfo();
        }

        public event EventHandler<Native.OnGetCountryCodeCompletedEventArgs> OnGetCountryCodeCompleted = delegate { };
        public void GetCountryCodeAsync()
        {
            // Raised synchronously on the caller's thread, before this method returns.
            OnGetCountryCodeCompleted.Invoke(this, new Native.OnGetCountryCodeCompletedEventArgs() { CountryCode = CountryCode.Unknown });
        }
        public void GetCountryCodeAsync(double latitude, double longitude)
        {
            OnGetCountryCodeCompleted.Invoke(this, new Native.OnGetCountryCodeCompletedEventArgs() { CountryCode = CountryCode.Unknown });
        }

        public CountryCode GetCountryCode()
        {
            return CountryCode.Unknown;
        }
        public CountryCode GetCountryCode(double latitude, double longitude)
        {
            return CountryCode.Unknown;
        }
        /// <summary>
        /// The setter discards the value, so reading it back always gives false.
        /// </summary>
        public bool UseTestCountryCode
        {
            get => false;
            set { }
        }
        public CountryCode TestCountryCode
        {
            get => CountryCode.Unknown;
            set { }
        }


        // 開発用
        public void AutoTest_SetIsNeedLocationEnabledForScan(bool need)
        {
            mIsNeedLocationEnabledForScan = need;
        }
        public void AutoTest_Invoke_OnLocationManagerStateUpdated(Native.LocationManagerStateUpdateEventArgs args)
        {
            // State is stored before the event fires, so handlers that read LocationManagerState
            // inside the callback already see the new value.
            mLocationManagerState = args.LocationManagerState;
            OnLocationManagerStateUpdated.Invoke(this, args);
        }
    }
}
