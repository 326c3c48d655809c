/*
 * Two singleton facades, one for Android-style location and height options and one for iOS-style
 * options, pass every property read and write straight to a platform implementation. Each resolves
 * that implementation once through DependencyService in its private constructor. Neither class
 * keeps its own copy of any value, so a setting written here is read back from the implementation,
 * and any other holder of that same implementation sees the change. Values pass through without
 * range checks or unit conversion. Every accessor dereferences the resolved field, so if
 * resolution yields null, the first property use throws a NullReferenceException.
 */
using Xamarin.Forms;

namespace SyraZo
{
    /// <summary>
    /// Android-style settings facade; reach it only through Instance, since the constructor is
    /// private.
    /// </summary>
    public class LocationAndHeightSettingsDroid
    {
        /// <summary>
        /// Created once during type initialization, which is also when the DependencyService lookup
        /// runs, so an implementation must be registered before this class is first touched.
        /// </summary>
        public static LocationAndHeightSettingsDroid Instance { get; } = new LocationAndHeightSettingsDroid();

        /// <summary>
        /// Readonly and set only in the constructor, so every property below talks to the same
        /// object for the life of the process.
        /// </summary>
        private readonly Native.ILocationAndHeightSettingsDroid mLocationAndHeightSettingsDroid;
        public long MinimumTime
        {
            get => mLocationAndHeightSettingsDroid.MinimumTime;
            set => mLocationAndHeightSettingsDroid.MinimumTime = value;
        }
        public int MinimumDistance
        {
            get => mLocationAndHeightSettingsDroid.MinimumDistance;
            set => mLocationAndHeightSettingsDroid.MinimumDistance = value;
        }
        /// <summary>
        /// Has no setter, so callers can read Accuracy here but cannot change it through this
        /// facade.
        /// </summary>
        public Native.AccuracyDroid Accuracy => mLocationAndHeightSettingsDroid.Accuracy;
        public bool AltitudeRequired
        {
            get => mLocationAndHeightSettingsDroid.AltitudeRequired;
            set => mLocationAndHeightSettingsDroid.AltitudeRequired = value;
        }
        public bool CostAllowed
        {
            get => mLocationAndHeightSettingsDroid.CostAllowed;
            set => mLocationAndHeightSettingsDroid.CostAllowed = value;
        }
        public Native.HorizontalAccuracyDroid HorizontalAccuracy
        {
            get => mLocationAndHeightSettingsDroid.HorizontalAccuracy;
            set => mLocationAndHeightSettingsDroid.HorizontalAccuracy = value;
        }
        public Native.PowerRequirementDroid PowerRequirement
        {
            get => mLocationAndHeightSettingsDroid.PowerRequirement;
            set => mLocationAndHeightSettingsDroid.PowerRequirement = value;
        }
        public Native.VerticalAccuracyDroid VerticalAccuracy
        {
            get => mLocationAndHeightSettingsDroid.VerticalAccuracy;
            set => mLocationAndHeightSettingsDroid.VerticalAccuracy = value;
        }

        /// <summary>
        /// The filter properties and Timeout are forwarded unchanged; no validation happens here,
        /// and the numbers carry whatever meaning the implementation gives them.
        /// </summary>
        public long TimeFilter
        {
            get => mLocationAndHeightSettingsDroid.TimeFilter;
            set => mLocationAndHeightSettingsDroid.TimeFilter = value;
        }
        public int HorizontalAccuracyFilter
        {
            get => mLocationAndHeightSettingsDroid.HorizontalAccuracyFilter;
            set => mLocationAndHeightSettingsDroid.HorizontalAccuracyFilter = value;
        }
        public int VerticalAccuracyFilter
        {
            get => mLocationAndHeightSettingsDroid.VerticalAccuracyFilter;
            set => mLocationAndHeightSettingsDroid.VerticalAccuracyFilter = value;
        }

        /// <summary>
        /// Forwarded as a plain flag; this class applies no filtering itself.
        /// </summary>
        public bool KalmanFilter
        {
            get => mLocationAndHeightSettingsDroid.KalmanFilter;
            set => mLocationAndHeightSettingsDroid.KalmanFilter = value;
        }
        public long Timeout
        {
            get => mLocationAndHeightSettingsDroid.Timeout;
            set => mLocationAndHeightSettingsDroid.Timeout = value;
        }
        private LocationAndHeightSettingsDroid() =>
            mLocationAndHeightSettingsDroid = DependencyService.Get<Native.ILocationAndHeightSettingsDroid>();
    }

    /// <summary>
    /// Same pattern as the Android facade: a type-initialized singleton whose properties forward to
    /// a DependencyService-resolved implementation.
    /// </summary>
    public class LocationAndHeightSettingsIOS
    {
        public static LocationAndHeightSettingsIOS Instance { get; } = new LocationAndHeightSettingsIOS();

        private readonly Native.ILocationAndHeightSettingsIOS mLocationAndHeightSettingsIOS;
        public bool AllowBackgroundLocationUpdates
        {
            get => mLocationAndHeightSettingsIOS.AllowBackgroundLocationUpdates;
            set => mLocationAndHeightSettingsIOS.AllowBackgroundLocationUpdates = value;
        }
        public bool PausesLocationUpdateAutomatically
        {
            get => mLocationAndHeightSettingsIOS.PausesLocationUpdateAutomatically;
            set => mLocationAndHeightSettingsIOS.PausesLocationUpdateAutomatically = value;
        }
        public Native.ActivityTypeIOS ActivityType
        {
            get => mLocationAndHeightSettingsIOS.ActivityType;
            set => mLocationAndHeightSettingsIOS.ActivityType = value;
        }
        public Native.DesiredAccuracyIOS DesiredAccuracy
        {
            get => mLocationAndHeightSettingsIOS.DesiredAccuracy;
            set => mLocationAndHeightSettingsIOS.DesiredAccuracy = value;
        }
        public int DistanceFilter
        {
            get => mLocationAndHeightSettingsIOS.DistanceFilter;
            set => mLocationAndHeightSettingsIOS.DistanceFilter = value;
        }
        public long TimeStampFilter
        {
            get => mLocationAndHeightSettingsIOS.TimeStampFilter;
            set => mLocationAndHeightSettingsIOS.TimeStampFilter = value;
        }
        /// <summary>
        /// The min and max values are separate properties with no cross-check here, so a caller can
        /// set a minimum above its maximum and both are passed on unchanged.
        /// </summary>
        public int HorizontalMin
        {
            get => mLocationAndHeightSettingsIOS.HorizontalMin;
            set => mLocationAndHeightSettingsIOS.HorizontalMin = value;
        }
        public int HorizontalMax
        {
            get => mLocationAndHeightSettingsIOS.HorizontalMax;
            set => mLocationAndHeightSettingsIOS.HorizontalMax = value;
        }
        public int VerticalMin
        {
            get => mLocationAndHeightSettingsIOS.VerticalMin;
            set => mLocationAndHeightSettingsIOS.VerticalMin = value;
        }
        public int VerticalMax
        {
            get => mLocationAndHeightSettingsIOS.VerticalMax;
            set => mLocationAndHeightSettingsIOS.VerticalMax = value;
        }
        public long Timeout
        {
            get => mLocationAndHeightSettingsIOS.Timeout;
            set => mLocationAndHeightSettingsIOS.Timeout = value;
        }
        /// <summary>
        /// Resolved once; a missing registration is not detected here and only surfaces when a
        /// property is used.
        /// </summary>
        private LocationAndHeightSettingsIOS() =>
            mLocationAndHeightSettingsIOS = DependencyService.Get<Native.ILocationAndHeightSettingsIOS>();
    }
}
