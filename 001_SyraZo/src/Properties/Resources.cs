/*
 * Looks up two city-name strings by key in the embedded SyraZo.Properties.Resources table for the
 * current UI culture. A missing key yields null.
 */
using System.Resources;

namespace SyraZo.Properties
{
    internal static class Resources
    {
        internal static readonly ResourceManager ResourceManager = new ResourceManager("SyraZo.Properties.Resources", typeof(Resources).Assembly);

        internal static string CityNameUnknown => ResourceManager.GetString("CityNameUnknown");
        internal static string CityNameHyphen => ResourceManager.GetString("CityNameHyphen");
    }
}
