// Stand-in for the analytics wrapper (AdobeAnalytics): keeps what the app tracks in Tracked, sends nothing.
// Nothing is kept unless the app has set PrivacyStatus.OPTED_IN.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AdobeAnalytics
{
    public enum PrivacyStatus { OPTED_OUT, OPTED_IN }

    public enum KindOfConnection { Normal, Diagnostic, AirDataUpdate, FindMyWatch, FirmwareUpdate }

    public enum ReasonOfConnection
    {
        SettingChanged, SendWorldtimeSwap, SETTING_ADJUST, SettingSwitchHtWtCity, SwapCity, RequestSomething,
        ModeSwitch_SettingButtonClicked, CONNECTION_REASON_WORLDTIME_SET_RESPONSE
    }

    public enum AdobeTrackState
    {
        ACTIVATE, Configuration, FINISHED_SETTING_WATCH, Function_guide, GlobalIntro, GuideTop, Home, HomeGuide,
        HomeStatus, ModelSelect, NavigatedStatus, STATE_WORLDTIME_COMPLETE, STATUS_PAGE_MAIN, SetCityComplete,
        SettingSussess, SwitchHtWtCity, TermsOfUseAcceptance, TimeAdjustmentGuideHome, WorldTimeSwapCitySuccess,
        WorldTimeSwitching, status
    }

    public class ApplicationAuthority { }

    public class PrivactNotice
    {
        public bool Analytics { get; set; }
        public bool Marketing { get; set; }
        public bool LocationInfo { get; set; }
    }

    public class AdobeMobileAnalytics
    {
        public static AdobeMobileAnalytics Instance { get; } = new AdobeMobileAnalytics();

        public PrivacyStatus PrivacyStatus { get; private set; }
        public List<string> Tracked { get; } = new List<string>();

        void Add(string text = null, IDictionary<string, string> data = null, [CallerMemberName] string name = null)
        {
            if (PrivacyStatus != PrivacyStatus.OPTED_IN) return;
            if (text != null) name += " " + text;
            if (data != null) name += " " + string.Join(", ", data.Select(d => d.Key + "=" + d.Value));
            lock (Tracked) Tracked.Add(name);
        }

        public void SetPrivacyState(PrivacyStatus status) => PrivacyStatus = status;
        public void CollectLifecycleData() => Add();
        public void TrackState(AdobeTrackState state, Dictionary<string, string> data = null) => Add(state.ToString(), data);
        public void ActionStartBLEConnection(string watchName) => Add(watchName);
        public void ActionFinishBLEConnection(KindOfConnection kind, bool send) { if (send) Add(kind.ToString()); }
        public void ActionFailedBLEConnection() => Add();
        public void ActionFirstClockConnection(string modelName) => Add(modelName);
        public void ActionStartBLECommunication(string modelName, ReasonOfConnection reason) => Add(modelName + " " + reason);
        public void ActionSuccessBLECommunication(Dictionary<string, string> data = null) => Add(null, data);
        public void ActionFailedBLECommunication() => Add();
        public void ActionStartWorldTimeSetting(string htCity, string wtCity) => Add(htCity + " / " + wtCity);
        public void ActionStartWorldTimeSwitching(string htCity, string wtCity) => Add(htCity + " / " + wtCity);
        public void ActionShowGuide() => Add();
        public void ActionApplicationAuthority(ApplicationAuthority authority) => Add();
        public void ActionConfirmPrivacyNotice(PrivactNotice notice) =>
            Add("Analytics=" + notice.Analytics + ", Marketing=" + notice.Marketing + ", LocationInfo=" + notice.LocationInfo);
        public void ActionTermsOfServiceAgreement() => Add();
    }
}
