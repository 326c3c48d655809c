/*
 * Android and iOS location settings contracts with their option enums.
 */
namespace SyraZo.Native
{
    #region Android
    public enum AccuracyDroid
    {
        Fine,
        Coarse
    }

    /// <summary>
    /// HorizontalAccuracyDroid, PowerRequirementDroid and VerticalAccuracyDroid all number
    /// NoRequirement 0, Low 1, Medium 2 and High 3, so a cast between them keeps the member name.
    /// </summary>
    public enum HorizontalAccuracyDroid
    {
        NoRequirement,
        Low,
        Medium,
        High
    }

    public enum PowerRequirementDroid
    {
        NoRequirement,
        Low,
        Medium,
        High
    }

    public enum VerticalAccuracyDroid
    {
        NoRequirement,
        Low,
        Medium,
        High
    }

    public interface ILocationAndHeightSettingsDroid
    {
        long MinimumTime { get; set; }
        int MinimumDistance { get; set; }
        /// <summary>
        /// Accuracy is the only get-only member of this interface; all the others are settable.
        /// </summary>
        AccuracyDroid Accuracy { get; }
        bool AltitudeRequired { get; set; }
        bool CostAllowed { get; set; }
        HorizontalAccuracyDroid HorizontalAccuracy { get; set; }
        PowerRequirementDroid PowerRequirement { get; set; }
        VerticalAccuracyDroid VerticalAccuracy { get; set; }
        /// <summary>
        /// TimeFilter is a long like MinimumTime and Timeout, while the distance and accuracy
        /// filters are ints.
        /// </summary>
        long TimeFilter { get; set; }
        int HorizontalAccuracyFilter { get; set; }
        int VerticalAccuracyFilter { get; set; }
        bool KalmanFilter { get; set; }
        long Timeout { get; set; }
    }
    #endregion

    #region iOS
    public enum ActivityTypeIOS
    {
        Other,
        AutomotiveNavigation,
        Fitness,
        OtherNavigation
    }

    /// <summary>
    /// BestForNavigation is 0 and the default; ThreeKilometers is 5.
    /// </summary>
    public enum DesiredAccuracyIOS
    {
        BestForNavigation,
        Best,
        NearestTenMeters,
        HundredMeters,
        Kilometer,
        ThreeKilometers
    }

    public interface ILocationAndHeightSettingsIOS
    {
        bool AllowBackgroundLocationUpdates { get; set; }
        bool PausesLocationUpdateAutomatically { get; set; }
        ActivityTypeIOS ActivityType { get; set; }
        DesiredAccuracyIOS DesiredAccuracy { get; set; }
        int DistanceFilter { get; set; }
        long TimeStampFilter { get; set; }
        /// <summary>
        /// Horizontal and vertical limits come as separate Min and Max ints; nothing here requires
        /// Min to be at most Max.
        /// </summary>
        int HorizontalMin { get; set; }
        int HorizontalMax { get; set; }
        int VerticalMin { get; set; }
        int VerticalMax { get; set; }
        long Timeout { get; set; }
    }
    #endregion
}
