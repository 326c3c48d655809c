/*
 * Exposes two library message strings, each looked up by its key in the embedded SyraZo.Resx table
 * for the current UI culture. A missing key yields null.
 */
using System.Resources;

namespace SyraZo.Resx
{
    public static class SyraZoResources
    {
        public static readonly ResourceManager ResourceManager = new ResourceManager("SyraZo.Resx.SyraZoResources", typeof(SyraZoResources).Assembly);

        public static string lib_the_battery_level_in => ResourceManager.GetString("lib_the_battery_level_in");
        public static string lib_the_watch_has_only_a_slight => ResourceManager.GetString("lib_the_watch_has_only_a_slight");
    }
}
