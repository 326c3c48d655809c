/*
 * Exposes the Android location request settings to shared code as properties, and the assembly
 * attribute registers the class with the Xamarin.Forms DependencyService. Each property reads or
 * writes one SyraZoPrefs value with the service from ServiceWrapper.Instance as context, so
 * nothing is cached and every access goes to the stored preferences. Enum-typed settings are
 * stored as Android Accuracy or Power integers and are translated to and from the shared enum
 * types through NativeConverter.
 */
using System;
using Android.Locations;
using SyraZo.Native;
using Com.Dordario.Syrazo.Location;
using Com.Dordario.Syrazo.Util;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidLocationAndHeightSettings))]
namespace SyraZo.Droid
{
    public class AndroidLocationAndHeightSettings : Java.Lang.Object, ILocationAndHeightSettingsDroid
    {
        /// <summary>
        /// The service is read on every property access, so it must exist whenever a property is
        /// used.
        /// </summary>
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        #region ILocationAndHeightSettingsDroid

        public long MinimumTime
        {
            get { return SyraZoPrefs.GetLocationAndHeightMinimumTime(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightMinimumTime(mServiceWrapper.Service, value); }
        }
        
        public int MinimumDistance
        {
            get { return SyraZoPrefs.GetLocationAndHeightMinimumDistance(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightMinimumDistance(mServiceWrapper.Service, value); }
        }

        /// <summary>
        /// This property is read-only. It puts the stored horizontal accuracy into an Android
        /// Criteria and reads back the Accuracy that Criteria derives from it, so its value changes
        /// only when HorizontalAccuracy is set.
        /// </summary>
        public AccuracyDroid Accuracy
        {
            get
            {
                var criteria = new Criteria
                {
                    HorizontalAccuracy = (Accuracy)SyraZoPrefs.GetLocationAndHeightHorizontalAccuracy(mServiceWrapper.Service)
                };

                return NativeConverter.GetAccuracy(criteria.Accuracy);
            }
        }

        public bool AltitudeRequired
        {
            get { return SyraZoPrefs.GetLocationAndHeightAltitudeRequired(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightAltitudeRequired(mServiceWrapper.Service, value); }
        }

        public bool CostAllowed
        {
            get { return SyraZoPrefs.GetLocationAndHeightCostAllowed(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetLocationAndHeightCostAllowed(mServiceWrapper.Service, value); }
        }

        /// <summary>
        /// Stored as the integer of the Android Accuracy enum. The getter casts it back before
        /// NativeConverter maps it to the shared enum, so writes and reads go through the same
        /// integer.
        /// </summary>
        public HorizontalAccuracyDroid HorizontalAccuracy
        {
            get
            {
                var data = (Accuracy) SyraZoPrefs.GetLocationAndHeightHorizontalAccuracy(mServiceWrapper.Service);
                return NativeConverter.GetHorizontalAccuracy(data);
            }

            set
            {
                var data = NativeConverter.GetNativeAccuracy(value);
                SyraZoPrefs.SetLocationAndHeightHorizontalAccuracy(mServiceWrapper.Service, (int)data);
            }
        }

        /// <summary>
        /// Uses the same integer round-trip as HorizontalAccuracy, but with the Android Power enum.
        /// </summary>
        public PowerRequirementDroid PowerRequirement
        {
            get
            {
                var data = (Power) SyraZoPrefs.GetLocationAndHeightPowerRequirement(mServiceWrapper.Service);
                return NativeConverter.GetPowerRequirement(data);
            }

            set
            {
                var data = NativeConverter.GetNativePower(value);
                SyraZoPrefs.SetLocationAndHeightPowerRequirement(mServiceWrapper.Service, (int)data);
            }
        }

        /// <summary>
        /// Uses the same Android Accuracy integer encoding as HorizontalAccuracy, but reads and
        /// writes its own vertical preference.
        /// </summary>
        public VerticalAccuracyDroid VerticalAccuracy
        {
            get
            {
                var data =
                    (Accuracy) SyraZoPrefs.GetLocationAndHeightVerticalAccuracy(mServiceWrapper.Service);

                return NativeConverter.GetVerticalAccuracy(data);
            }

            set
            {
                var data = NativeConverter.GetNativeAccuracy(value);
                SyraZoPrefs.SetLocationAndHeightVerticalAccuracy(mServiceWrapper.Service, (int) data);
            }
        }

        /// <summary>
        /// The remaining filter, Kalman and timeout settings are plain pass-throughs, with no
        /// conversion or range checks in this class.
        /// </summary>
        public long TimeFilter
        {
            get
            {
                return SyraZoPrefs.GetLocationAndHeightTimeFilter(mServiceWrapper.Service);
            }

            set
            {
                SyraZoPrefs.SetLocationAndHeightTimeFilter(mServiceWrapper.Service, value);
            }
        }

        public int HorizontalAccuracyFilter
        {
            get
            {
                return SyraZoPrefs.GetLocationAndHeightHorizontalAccuracyFilter(mServiceWrapper.Service);
            }

            set
            {
                SyraZoPrefs.SetLocationAndHeightHorizontalAccuracyFilter(mServiceWrapper.Service, value);
            }
        }

        public int VerticalAccuracyFilter
        {
            get
            {
                return SyraZoPrefs.GetLocationAndHeightVerticalAccuracyFilter(mServiceWrapper.Service);
            }

            set
            {
                SyraZoPrefs.SetLocationAndHeightVerticalAccuracyFilter(mServiceWrapper.Service, value);
            }
        }

        public bool KalmanFilter
        {
            get
            {
                return SyraZoPrefs.GetLocationAndHeightKalmanFilter(mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetLocationAndHeightKalmanFilter(mServiceWrapper.Service, value);
            }
        }

        public long Timeout
        {
            get
            {
                return SyraZoPrefs.GetLocationAndHeightTimeout(mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetLocationAndHeightTimeout(mServiceWrapper.Service, value);
            }
        }

        #endregion
    }
}
