namespace SyraZo.Droid
{
    /// <summary>
    /// Holds the fixed tag that shared code uses for the device log.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// A tag for Android logger
        /// </summary>
        public const string TAG = "SyraZo";
    }
}
