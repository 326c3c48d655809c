/*
 * Contract for reading and switching the CultureInfo used for localized text.
 */
using System.Globalization;

namespace EvtaBex
{
    public interface ILocalize
    {
        void SetLocale();
        void SetCurrentCultureInfo(string cultureName);
        CultureInfo GetCurrentCultureInfo();
    }
}
