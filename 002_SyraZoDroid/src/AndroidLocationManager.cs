/*
 * Implements ILocationManager for shared code as a Xamarin.Forms dependency, backed by the native
 * service held in ServiceWrapper. It answers time-zone and daylight-saving queries for a
 * coordinate. It also reports whether location settings are on and re-raises changes to them.
 * Country codes come either from the service's current judgment or from a coordinate, and a test
 * code stored in preferences overrides both while its flag is set. The constructor also routes the
 * application API's GPS-to-China coordinate conversion requests to this class's event.
 */
using System;
using SyraZo.Native;
using static SyraZo.Native.ILocationManager;
using Com.Dordario.Syrazo.Location;
using Android.Content;
using Android.Util;
using static Com.Dordario.Syrazo.Location.CountryJudgmentServer;
using Com.Dordario.Syrazo.Gts;
using Com.Dordario.Syrazo.Airdata.Dstinfo;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Util;
using System.Threading.Tasks;
using Xamarin.Forms;
using Android.Preferences;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidLocationManager))]
namespace SyraZo.Droid
{
    public class AndroidLocationManager : Java.Lang.Object, ILocationManager,
        LocationSettings.IOnStateChangeListener
    {
        public event EventHandler<LocationManagerStateUpdateEventArgs> OnLocationManagerStateUpdated = (e, a) => { };

        /// <summary>
        /// The default handler is subscribed first, and a multicast delegate returns the last
        /// handler's result. A later subscriber's result therefore replaces default(LatLng), which
        /// is what the conversion yields when there is no subscriber.
        /// </summary>
        public event ConvertGPSLatLngToChinaLatLng OnConvertGPSLatLngToChinaLatLng = (e) => { return default(LatLng); };

        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        public AndroidLocationManager()
        {
            mServiceWrapper.OnLocationSettingsStateChangeEvent +=
                new OnLocationSettingsStateChange(OnSettingsStateChange);

            // Relays each native conversion request through this class's event and passes the
            // result back to the native side.
            SyraZoApplicationApiImpl.Instance.OnConvertGPSLatLngToChinaLatLng += (SyraZo.Native.LatLng latLng) => OnConvertGPSLatLngToChinaLatLng(latLng);
        }

        public TZLibInfo GetTZLibInfo(double latitude, double longitude)
        {
            // The current UTC time is taken once and used both for UTCTime and for the summer-time
            // test, so both describe the same instant.
            Java.Util.Calendar common = TimeCorrectInfo.CommonCalendarUTC;
            long currentTime = common.TimeInMillis;
            DateTime utcDateTime = NativeConverter.GetDateTime(common);

            CityInfo cityInfo = AndroidCityData.CreateCityInfo(mServiceWrapper.Service,
                                                               null, latitude, longitude);
            // When no city matches the coordinate, a default TZLibInfo is returned with no
            // time-zone or DST data.
            if (cityInfo == null)
            {
                return new TZLibInfo();
            }

            DstRules dstRules = Com.Dordario.Syrazo.Application.SyraZo.Instance.AirData.DstInfo.DstRules;
            long[] dstRule = dstRules.GetDstRule(cityInfo, null);
            bool dst = dstRules.IsSummerTime(cityInfo, null, currentTime);
            Log.Debug("SyraZo",
                      "GetTZLibInfo DstRuleId=" + cityInfo.GetDstRule(null) +
                      ", timeZone=" + cityInfo.GetTimeZone(null) +
                      ", dstDiff=" + cityInfo.GetDstDiff(null) +
                      ", DST=" + dst.ToString());
            
            Java.Util.Calendar begin = null;
            Java.Util.Calendar end = null;
            // dstRule holds begin and end as epoch milliseconds. A null rule, or equal bounds such
            // as {0, 0}, leaves Begin and End at DateTime.MinValue.
            if (dstRule != null && dstRule[0] != dstRule[1])
            {
                begin = TimeCorrectInfo.CommonCalendarUTC;
                begin.TimeInMillis = dstRule[0];
                end = TimeCorrectInfo.CommonCalendarUTC;
                end.TimeInMillis = dstRule[1];
            }
            return new TZLibInfo
            {
                TimeZone = cityInfo.GetTimeZone(null),
                DstDiff = cityInfo.GetDstDiff(null),
                Dst = dst,
                DstRule = cityInfo.GetDstRule(null),
                UTCTime = utcDateTime,
                Begin = begin == null ? DateTime.MinValue
                                      : NativeConverter.GetDateTime(begin),
                End = end == null ? DateTime.MinValue
                                  : NativeConverter.GetDateTime(end),
            };
        }

        public LocationManagerState LocationManagerState
        {
            get
            {
                // Read live from the service's location settings on each access.
                return mServiceWrapper.Service.LocationSettings.IsEnabled
                    ? LocationManagerState.Enable
                    : LocationManagerState.Disable;
            }
        }

        public bool IsNeedLocationEnabledForScan
        {
            get
            {
                return SyraZoUtil.IsNeedLocationSettingsForScan;
            }
        }

        /// <summary>
        /// Maps the flag to Enable or Disable and raises OnLocationManagerStateUpdated; the
        /// wrapper's settings-change event calls it, as subscribed in the constructor.
        /// </summary>
        public void OnSettingsStateChange(bool enable)
        {
            LocationManagerStateUpdateEventArgs args = new LocationManagerStateUpdateEventArgs();
            args.LocationManagerState = enable ? LocationManagerState.Enable
                                               : LocationManagerState.Disable;
            OnLocationManagerStateUpdated(this, args);
        }

        public event EventHandler<OnGetCountryCodeCompletedEventArgs> OnGetCountryCodeCompleted = (e, a) => { };

        private void InvokeOnGetCountryCodeCompleted(CountryCode countryCode)
        {
            var args = new OnGetCountryCodeCompletedEventArgs();
            args.CountryCode = countryCode;
            OnGetCountryCodeCompleted(this, args);
        }

        public void GetCountryCodeAsync()
        {
            // run current thread(calling thread).
            InvokeOnGetCountryCodeCompleted(GetCountryCode());
        }

        public void GetCountryCodeAsync(double latitude, double longitude)
        {
            // The lookup runs on a thread-pool thread. The event is then marshalled to the main
            // thread, so handlers run there, not on the caller's thread.
            Task.Run(() =>
            {
                var countryCode = GetCountryCode(latitude, longitude);
                Device.BeginInvokeOnMainThread(() =>
                {
                    InvokeOnGetCountryCodeCompleted(countryCode);
                });
            });
        }
        
        public CountryCode GetCountryCode()
        {
            // The test flag is read from preferences on each call; when it is set, the stored test
            // code is returned and the service is not consulted.
            if (UseTestCountryCode)
            {
                return TestCountryCode;
            }
            else
            {
                CountryType countryType = mServiceWrapper.Service.CountryJudgmentServer.
                    GetCountryType();
                return NativeConverter.GetCountryCode(countryType);
            }
        }

        public CountryCode GetCountryCode(double latitude, double longitude)
        {
            if (UseTestCountryCode)
            {
                return TestCountryCode;
            }
            else
            {
                // Unlike the parameterless overload, this asks CountryJudgmentServer about the
                // given coordinate instead of using the service's current judgment.
                CountryType countryType = CountryJudgmentServer.GetCountryType(
                    mServiceWrapper.Service, latitude, longitude
                );
                return NativeConverter.GetCountryCode(countryType);
            }
        }

        public bool UseTestCountryCode
        {
            get
            {
                // Stored through SyraZoPrefs with the service as context, not in a field of this
                // class.
                return SyraZoPrefs.IsUseTestCountryCode(mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetUseTestCountryCode(mServiceWrapper.Service, value);
            }
        }

        public CountryCode TestCountryCode
        {
            get
            {
                // Converted between the shared CountryCode and the native code on every read and
                // write.
                return NativeConverter.GetCountryCode(SyraZoPrefs.
                    GetTestCountryCode(mServiceWrapper.Service));
            }
            set
            {
                SyraZoPrefs.SetTestCountryCode(mServiceWrapper.Service,
                        NativeConverter.GetNativeCountryCode(value));
            }
        }
    }
}
