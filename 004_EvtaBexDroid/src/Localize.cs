/*
 * Sets and reports the app's .NET culture from the Android default locale. Java locale strings
 * such as "en_US" are turned into .NET names like "en-US", and any Portuguese locale is forced to
 * pt-BR. SetLocale falls back to GetCurrentCultureInfo when the name is not a valid culture, while
 * SetCurrentCultureInfo applies a given name directly.
 */
using System.Globalization;
using EvtaBex.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(Localize))]
namespace EvtaBex.Droid
{
    using System.Threading;

    public class Localize : ILocalize
    {
        /// <summary>
        /// ローカライズの準備 (Android端末から言語を取得して次元キャッシュへ積む)
        /// </summary>
        public void SetLocale()
        {
            // Android言語設定の取得 (デフォルトロケール)
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-");

            // Takes the first two characters as the language code, so the locale string must be at
            // least two characters long.
            var tmp = netLanguage.Substring(0, 2);
            if (tmp == "pt")
            {
                netLanguage = "pt-BR";
            }

            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch
            {
                ci = GetCurrentCultureInfo();
            }

            // Sets both the formatting culture and the resource-lookup culture on the calling
            // thread.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            System.Console.WriteLine("SetLocale: " + ci.Name);
        }

        public void SetCurrentCultureInfo(string cultureName)
        {
            // An unknown name throws here; this method has no fallback.
            var currentCulture = new CultureInfo(cultureName);
            CultureInfo.CurrentCulture = currentCulture;
            CultureInfo.CurrentUICulture = currentCulture;
            System.Console.WriteLine("SetLocale: " + cultureName);
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Java.Util.Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-");
            

            var tmp = netLanguage.Substring(0, 2);
            if (tmp == "pt")
            {
                netLanguage = "pt-BR";
            }
            else if (tmp == "zh")
            {
                var str = netLanguage.ToString();
                // Java appends a script as "#Script", so zh_CN_#Hans becomes "zh-CN-#Hans", which
                // is rebuilt as "zh-Hans". This keeps simplified and traditional Chinese apart.
                if (str.IndexOf('#') >= 0)
                {
                    netLanguage = $"{androidLocale.Language}-{androidLocale.Script}";
                }
            }


            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch
            {
                // Falls back to the bare language code and then to English, so this method always
                // returns a culture.
                try
                {
                    ci = new CultureInfo(androidLocale.Language);
                }
                catch
                {
                    ci = new CultureInfo("en");
                }
            }
            return ci;
        }
    }
}
