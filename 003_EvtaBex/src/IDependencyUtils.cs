/*
 * Platform-service contract the shared code calls for text measurement, license and legal text,
 * screen capture, permissions, demo-mode pages and crash reporting.
 */
using System.Threading.Tasks;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    public interface IDependencyUtils
    {
        double GetMeasureText(DordarioLabel aLabel);
        double GetMeasureText(string aText, string aDesignFont, double aFontSize);
        double GetFontMetricsDescent(string aDesignFont, double aFontSize);
        double GetHeight(DordarioLabel aLabel, double aWidth);
        /// <summary>
        /// Unlike GetHeight, aWidth is optional here and defaults to -1 when omitted.
        /// </summary>
        double GetHeight2(DordarioLabel aLabel, double aWidth = -1);
        string GetOSSLicenseSummary();
        int GetOSSLicenseCount();
        /// <summary>
        /// Used together with GetOSSLicenseCount to walk the license entries by index.
        /// </summary>
        string GetOSSLicenseTitle(int index);
        string GetOSSLicenseBody(int index);
        string GetEulaHtml(string cultureName);
        string GetPrivacyNoticeHtml(string cultureName);
        Task<string> CaptureScreen(string filename, double scale);
        /// <summary>
        /// Gives no return value; picked items come back later through aCallback.OnMusicPicked.
        /// </summary>
        void LunchMusicPicker(ICasioMusicPicker aCallback);
        bool IsApplicationInForeground();
        bool IsSetLocationPermission();
        void LaunchApplicationDetailsSettings();
        void RequestAppPermissions();
        bool IsEnableLunchDemoModePage();
        void LunchPermissionPageForDemoMode(System.Action callback);
        void EnableCrashlytics();
        void SendCrashlyticsLogException(System.Exception e);
    }
}
