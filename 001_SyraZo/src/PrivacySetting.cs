/*
 * Privacy consent flags; a default-initialized value has every flag false.
 */
namespace SyraZo
{
    public struct PrivacySetting
    {
        public bool IsAnswered;

        public bool Mandatory;

        public bool OptionGoogleAnalytics;

        public bool OptionAdobeAnalytics;
    }
}
