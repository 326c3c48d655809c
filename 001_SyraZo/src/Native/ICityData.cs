/*
 * City lookup contract: a home city and city lists, lookup by uint number, creation from watch
 * name bytes plus coordinates, and a test location.
 */
using System.Collections.Generic;

namespace SyraZo.Native
{
    public interface ICityData
    {
        bool UseTestLocationForHTCity { get; set; }
        double TestLatitudeForHTCity { get; set; }
        double TestLongitudeForHTCity { get; set; }

        City HTCity { get; }
        List<City> WTAppCityList { get; }
        List<City> AllCityList { get; }

        City GetCity(uint cityNo);
        City CreateCity(byte[] watchCityNameBinary, double latitude, double longitude);
    }
}
