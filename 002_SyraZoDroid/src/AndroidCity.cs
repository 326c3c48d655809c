/*
 * Adapts native city, sound and analytics objects to the shared ICityData, IFindMeManager and
 * IAnalytics interfaces, which the assembly attributes register with the Xamarin.Forms dependency
 * service. AndroidCityData reads city lists from the SyraZo singleton's air data and wraps each
 * CityInfo in a new AndroidCity. Each AndroidCity recomputes its current time and DST period from
 * the corrected clock on every read. AndroidFindMeManager keeps the chosen alert sound and volume
 * in SyraZoPrefs, keeps the music list in the database helper, and holds one
 * PhoneFinderSoundPlayer at a time. AndroidAnalytics forwards each call to the singleton's
 * analytics and Firebase objects.
 */
using SyraZo.Native;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using System;

using System.Collections.Generic;
using System.Linq;

using Com.Dordario.Syrazo.Util;

using Com.Dordario.Syrazo.Airdata.Dstinfo;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Ble.Common;
using Com.Dordario.Syrazo.Gts;
using Com.Dordario.Syrazo.Phonefinder;
using Com.Dordario.Syrazo.Analytics;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidCityData))]
[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidFindMeManager))]
[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidAnalytics))]
namespace SyraZo.Droid
{
    /// <summary>
    /// Every member reads shared state through the ServiceWrapper service or the SyraZo singleton
    /// and returns new AndroidCity wrappers, so changing a returned city's DstSetting does not
    /// change any stored data.
    /// </summary>
    public class AndroidCityData : ICityData
    {
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        private readonly Com.Dordario.Syrazo.Application.SyraZo mSyraZo = Com.Dordario.Syrazo.Application.SyraZo.Instance;

        /// <summary>
        /// The three test-location properties read and write preferences directly on each access,
        /// and nothing is cached in this class.
        /// </summary>
        public bool UseTestLocationForHTCity
        {
            get { return SyraZoPrefs.IsUseTestLocationForHTCity(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetUseTestLocationForHTCity(mServiceWrapper.Service, value); }
        }

        public double TestLatitudeForHTCity
        {
            get { return SyraZoPrefs.GetTestLatitudeForHTCity(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetTestLatitudeForHTCity(mServiceWrapper.Service, value); }
        }

        public double TestLongitudeForHTCity
        {
            get { return SyraZoPrefs.GetTestLongitudeForHTCity(mServiceWrapper.Service); }
            set { SyraZoPrefs.SetTestLongitudeForHTCity(mServiceWrapper.Service, value); }
        }

        public City HTCity
        {
            get
            {
                // The wrapper gets the default Hide DST setting from the one-argument constructor.
                var cityInfo = DstWatchStateValuesCreator.GetHTCityInfo(mServiceWrapper.Service);
                var city = new AndroidCity(cityInfo);
                return city;
            }
        }

        public List<City> WTAppCityList
        {
            get
            {
                var list = new List<City>();
                foreach (var cityInfo in mSyraZo.AirData.DstInfo.CityInfoList)
                {
                    // Only WtApp cities are kept, in CityInfoList order. If none match, the list
                    // is empty.
                    if (cityInfo.GetCityType() == CityInfo.CityType.WtApp)
                    {
                        list.Add(new AndroidCity(cityInfo));
                    }
                }
                return list;
            }
        }

        public List<City> AllCityList
        {
            get
            {
                var list = new List<City>();
                foreach (var cityInfo in mSyraZo.AirData.DstInfo.CityInfoList)
                {
                    // Unlike WTAppCityList there is no filter here: every entry is wrapped, and
                    // each call builds new wrappers.
                    list.Add(new AndroidCity(cityInfo));
                }
                return list;
            }
        }

        public City GetCity(uint cityNo)
        {
            // Scans the list in order and returns a wrapper for the first entry whose CityNo
            // matches. It returns null when none matches, so callers must check.
            var cityInfoList = mSyraZo.AirData.DstInfo.CityInfoList;
            foreach (var cityInfo in cityInfoList)
            {
                if (cityInfo.CityNo == cityNo)
                {
                    return new AndroidCity(cityInfo);
                }
            }
            return null;
        }

        public City CreateCity(byte[] watchCityNameBinary, double latitude, double longitude)
        {
            // A null from CreateCityInfo passes straight through as a null City.
            var cityInfo = CreateCityInfo(mServiceWrapper.Service, watchCityNameBinary, latitude, longitude);
            if (cityInfo == null) { return null; }
            return new AndroidCity(cityInfo);
        }

        internal static CityInfo CreateCityInfo(Context context, byte[] watchCityNameBinary, double latitude, double longitude)
        {
            // The time-zone data is loaded for DeviceType.Gpw2000 on each call. If it can't be
            // loaded, the method returns null instead of building a CityInfo.
            var dstIdData = DstIdData.Load(context, SyraZoUtil.DeviceType.Gpw2000);
            if (dstIdData == null) { return null; }

            return CityInfo.CreateCityInfoFromTzLib(watchCityNameBinary, latitude, longitude, dstIdData);
        }
    }

    /// <summary>
    /// Reads every city attribute from the wrapped CityInfo on each access. DstSetting is the only
    /// state stored in the wrapper itself.
    /// </summary>
    public class AndroidCity : City
    {
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;
        public CityInfo CityInfo { get; private set; }

        public override uint CityNo { get { return (uint)CityInfo.CityNo; } }

        protected override string CityNameInternal { get { return CityInfo.City; } }

        protected override string CountryNameInternal { get { return CityInfo.Country; } }

        protected override string WatchCityNameInternal { get { return CityInfo.DisplayCity; } }

        public override byte[] WatchCityNameBinary { get { return CityInfo.GetCityNameBinary(); } }

        public override double Longitude { get { return CityInfo.Longitude; } }

        public override double Latitude { get { return CityInfo.Latitude; } }

        public override uint WTGroupNo { get { return (uint)CityInfo.Group; } }

        public override string FlagImageFileName { get { return CityInfo.IconFileName; } }

        /// <summary>
        /// This is false for city number 0xfffc and for any city whose DST difference is zero, so
        /// such cities offer no DST choice.
        /// </summary>
        public override bool EnabledDstSetting { get { return CityNo != 0xfffc && CityInfo.GetDstDiff(null) != 0; } }

        public override CityConstants.DstSetting DstSetting { get; set; }

        /// <summary>
        /// Recomputed from the current corrected time on every read, so two reads can return
        /// different values.
        /// </summary>
        public override CityTimeInfo CityTimeInfo { get { return GetCityTimeInfo(CityInfo, DstSetting); } }

        public override DstPeriod DstPeriod { get { return GetDstPeriod(CityInfo); } }

        /// <summary>
        /// The clone copies DstSetting but shares the same CityInfo instance.
        /// </summary>
        public override City Clone { get { return new AndroidCity(CityInfo, DstSetting); } }

        public AndroidCity(CityInfo cityInfo) : this(cityInfo, CityConstants.DstSetting.Hide) { }
        /// <summary>
        /// Copy constructor: CityInfo is shared and DstSetting is copied, so the copy's DstSetting
        /// can change without affecting the source.
        /// </summary>
        public AndroidCity(AndroidCity city) : this(city.CityInfo, city.DstSetting) { }

        public AndroidCity(CityInfo cityInfo, CityConstants.DstSetting dstSetting)
        {
            CityInfo = cityInfo;
            DstSetting = dstSetting;
        }

        private static CityTimeInfo GetCityTimeInfo(CityInfo cityInfo, CityConstants.DstSetting dstSetting)
        {
            // One timestamp feeds both the DST decision and the calendar below.
            var commonTimeMillis = TimeCorrectInfo.Instance.CurrentTimeMillis();

            bool dst = false;
            // With Hide or Auto, DST comes from the library rule when one exists; otherwise it falls
            // back to the Android time-zone database; with neither, DST is off.
            if (dstSetting == CityConstants.DstSetting.Hide || dstSetting == CityConstants.DstSetting.Auto)
            {
                if (DstWatchStateValuesCreator.IsEnableDstRule(cityInfo.CityNo))
                {
                    dst = cityInfo.IsSummerTime(commonTimeMillis, null);
                }
                else
                {
                    if (cityInfo.GetDstRule(null) != 0)
                    {
                        dst = cityInfo.IsSummerTime(commonTimeMillis, null);
                    }
                    else if (!TextUtils.IsEmpty(cityInfo.TimeZoneId))
                    {
                        dst = cityInfo.InvokeIsSummerTimeOnAndroidTimeZone(commonTimeMillis);
                    }
                    else
                    {
                        dst = false;
                    }
                }
            }
            else
            {
                // On forces DST on; Off forces it off.
                dst = dstSetting == CityConstants.DstSetting.On;
            }

            // timeZone ends up as the zone in effect now, while TimeZoneDSTOff and TimeZoneDSTOn
            // are reported whatever dst is. Example with GetTimeZone 36 and GetDstDiff 4: if dst
            // is true, TimeZone is 40, DSTOff 36 and DSTOn 40. If dst is false, TimeZone is 36 and
            // DSTOff and DSTOn stay the same.
            var timeZone = cityInfo.GetTimeZone(null);
            var timeZoneDSTOff = timeZone;
            var timeZoneDSTDiff = cityInfo.GetDstDiff(null);
            if (dst)
            {
                timeZone += timeZoneDSTDiff;
            }

            // The effective zone goes through SyraZoUtil.GetTimeZone to a GMT zone, and the
            // calendar built from it at the shared timestamp gives the city's local date and time.
            var timeZone2 = TimeCorrectInfo.GetCommonTimeZoneGMT(SyraZoUtil.GetTimeZone(timeZone));
            var calendar = TimeCorrectInfo.GetCommonCalendar(timeZone2, commonTimeMillis);

            return new CityTimeInfo
            {
                DateTime = NativeConverter.GetDateTime(calendar),
                Dst = dst,
                TimeZone = timeZone,
                TimeZoneDSTOff = timeZoneDSTOff,
                TimeZoneDSTOn = timeZoneDSTOff + timeZoneDSTDiff
            };
        }

        private static DstPeriod GetDstPeriod(CityInfo cityInfo)
        {
            // City number 0xfffc is reported as Unknown before any rule lookup.
            if (cityInfo.CityNo == 0xfffc)
            {
                return new DstPeriod { Type = CityConstants.DstPeriodType.Unknown };
            }

            var dstRules = Com.Dordario.Syrazo.Application.SyraZo.Instance.AirData.DstInfo.DstRules;
            // The rule is a two-element array: dst[0] becomes Begin and dst[1] becomes End. A null
            // rule means the city has no DST.
            var dst = dstRules.GetDstRule(cityInfo, null);
            if (dst == null)
            {
                return new DstPeriod { Type = CityConstants.DstPeriodType.NoDst };
            }
            else if (dst[0] == dst[1])
            {
                return new DstPeriod { Type = CityConstants.DstPeriodType.FixedDst };
            }

            // Begin is rendered in the city's standard zone, and End in the standard zone plus the
            // DST difference.
            var timeZone = cityInfo.GetTimeZone(null);
            var timeZoneBegin = TimeCorrectInfo.GetCommonTimeZoneGMT(SyraZoUtil.GetTimeZone(timeZone));
            var calendar1 = TimeCorrectInfo.GetCommonCalendar(timeZoneBegin, dst[0]);

            var timeZoneEnd = TimeCorrectInfo.GetCommonTimeZoneGMT(SyraZoUtil.GetTimeZone(timeZone + cityInfo.GetDstDiff(null)));
            var calendar2 = TimeCorrectInfo.GetCommonCalendar(timeZoneEnd, dst[1]);

            return new DstPeriod
            {
                Type = CityConstants.DstPeriodType.Normal,
                Begin = NativeConverter.GetDateTime(calendar1),
                End = NativeConverter.GetDateTime(calendar2)
            };
        }
    }

    /// <summary>
    /// Playback state lives only in mPlayingPlayer. The other members read and write preferences,
    /// the database helper and PhoneFinderSoundPlayer directly.
    /// </summary>
    public class AndroidFindMeManager : IFindMeManager
    {
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        /// <summary>
        /// Non-null only between Play and the next Stop.
        /// </summary>
        private PhoneFinderSoundPlayer mPlayingPlayer = null;

        private string DefaultSoundUrl { get { return Com.Dordario.Syrazo.Application.SyraZo.Instance.FindMeHandler.DefaultSoundFileName; } }

        public FindMeInfo FindMeInfo
        {
            get
            {
                var context = mServiceWrapper.Service;
                string uri = SyraZoPrefs.GetPhoneFinderSoundName(mServiceWrapper.Service);
                // An invalid stored URI is dropped. If it is dropped or yields no name, the getter
                // falls back to the default sound file name and its name.
                if (!PhoneFinderSoundPlayer.IsValidMusicUri(context, uri))
                {
                    uri = null;
                }
                string name = (uri == null) ? null : PhoneFinderSoundPlayer.GetSoundName(context, uri, true);

                if (name == null)
                {
                    uri = DefaultSoundUrl;
                    name = PhoneFinderSoundPlayer.GetSoundName(context, uri, true);
                }

                var findMeInfo = new FindMeInfo
                {
                    SoundType = SyraZoUtil.IsUri(uri) ? FindMeSoundType.Music : FindMeSoundType.Preset,
                    Name = name,
                    URL = uri
                };
                return findMeInfo;
            }
            // Only the URL is stored; Name and SoundType are worked out again on the next read.
            // value must not be null.
            set { SyraZoPrefs.SetPhoneFinderSoundName(mServiceWrapper.Service, value.URL); }
        }

        public List<FindMeInfo> PresetFindMeInfoList
        {
            get
            {
                var context = mServiceWrapper.Service;
                var list = new List<FindMeInfo>();
                // Preset names come from GetSoundName with false as the third argument, while the
                // music list and the current sound pass true.
                foreach (var url in PhoneFinderSoundPlayer.GetSoundList())
                {
                    var findMeInfo = new FindMeInfo
                    {
                        SoundType = FindMeSoundType.Preset,
                        Name = PhoneFinderSoundPlayer.GetSoundName(context, url, false),
                        URL = url
                    };
                    list.Add(findMeInfo);
                }
                return list;
            }
        }

        public List<FindMeInfo> MusicFindMeInfoList
        {
            get
            {
                var context = mServiceWrapper.Service;
                var list = new List<FindMeInfo>();
                bool existsInvalid = false;
                foreach (SoundListInfo soundListInfo in Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.GetMusicList())
                {
                    // Entries whose URI fails IsValidMusicUri are logged and skipped, so the
                    // returned list holds only valid entries, in database order.
                    if (!PhoneFinderSoundPlayer.IsValidMusicUri(context, soundListInfo.FileName))
                    {
                        existsInvalid = true;
                        Log.Debug("SyraZo", "Invalid data uri=" + soundListInfo.FileName);

                        continue;
                    }

                    string name = PhoneFinderSoundPlayer.GetSoundName(context, soundListInfo.FileName, true);

                    var findMeInfo = new FindMeInfo
                    {
                        SoundType = FindMeSoundType.Music,
                        Name = name,
                        URL = soundListInfo.FileName
                    };
                    list.Add(findMeInfo);
                }

                // 不正データを含んでいれば上書きしておく
                if (existsInvalid)
                {
                    // Writing through the setter saves the filtered list and applies the setter's
                    // reset rule to the currently selected sound.
                    MusicFindMeInfoList = list;
                }

                return list;
            }
            set
            {
                // The current selection is read before the list is saved. If it is Music and its
                // URL matches no entry in the new list, the preference falls back to the default.
                // Example: the current Music URL is u and the new list lacks u, so the preference
                // becomes DefaultSoundUrl.
                var currentFindMeInfo = FindMeInfo;
                bool duplicate = false;
                var list = new List<SoundListInfo>();
                foreach (FindMeInfo findMeInfo in value)
                {
                    var soundListInfo = new SoundListInfo(findMeInfo.Name, findMeInfo.URL);
                    list.Add(soundListInfo);
                    // The check runs for every entry, so a matching URL anywhere in the list keeps
                    // the current selection.
                    duplicate |= currentFindMeInfo.URL.Equals(findMeInfo.URL);
                }
                Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.SaveMusicList(list);
                if ((currentFindMeInfo.SoundType == FindMeSoundType.Music) && !duplicate)
                {
                    SyraZoPrefs.SetPhoneFinderSoundName(mServiceWrapper.Service, DefaultSoundUrl);
                }
            }
        }

        public double FindMeVolume
        {
            get
            {
                double vol = SyraZoPrefs.GetPhoneFinderVolume(mServiceWrapper.Service);
                // Maps the stored -1000..1000 integer back to 0..1. Example: stored 500 gives
                // 500/1000/2+0.5 = 0.75, and stored -1000 gives 0.
                double val = vol / 1000d / 2 + 0.5;
                return val;
            }
            set
            {
                // val: 0 - 1.0 => vol: -1000 - 1000
                double vol = (value - 0.5) * 2 * 1000;
                // The int cast drops the fraction. Example: 0.75049 gives 500.98, which is stored
                // as 500.
                SyraZoPrefs.SetPhoneFinderVolume(mServiceWrapper.Service, (int)vol);
            }
        }

        public FindMeInfo GetFindMeInfo(string url)
        {
            var context = mServiceWrapper.Service;
            // Returns null for a null URL or one GetSoundName cannot name. Unlike the FindMeInfo
            // getter, it has no fallback to the default sound.
            string name = (url == null) ? null : PhoneFinderSoundPlayer.GetSoundName(context, url, true);

            FindMeInfo findMeInfo = null;
            if (name != null)
            {
                findMeInfo = new FindMeInfo
                {
                    SoundType = SyraZoUtil.IsUri(url) ? FindMeSoundType.Music : FindMeSoundType.Preset,
                    Name = name,
                    URL = url
                };
            }
            return findMeInfo;
        }

        public void Play(string url)
        {
            // Stopping first resets and releases any previous player before its reference is
            // replaced.
            Stop();

            var context = mServiceWrapper.Service;
            mPlayingPlayer = new PhoneFinderSoundPlayer(context, context.Assets);
            mPlayingPlayer.PlaySound(context, url, -1L);
        }

        public void Stop()
        {
            if (mPlayingPlayer != null)
            {
                // Reset runs before Release, and clearing the field makes a second Stop do
                // nothing.
                mPlayingPlayer.Reset(mServiceWrapper.Service);
                mPlayingPlayer.Release();
                mPlayingPlayer = null;
            }
        }
    }

    /// <summary>
    /// Each method forwards to objects on the SyraZo singleton. The Firebase methods do nothing
    /// when that object is null.
    /// </summary>
    public class AndroidAnalytics : IAnalytics
    {
        public AndroidAnalytics() { }

        public void SendScreenTracker(string screenName)
        {
            var analytics = Com.Dordario.Syrazo.Application.SyraZo.Instance.Analytics;
            analytics.SendScreenTracker(screenName);
        }

        public void SendEventTracker(string category, string action, string label, long value)
        {
            var analytics = Com.Dordario.Syrazo.Application.SyraZo.Instance.Analytics;
            analytics.SendEventTracker(category, action, label, value);
        }

        public void SendScreenTrackerToFirebase(string screenName, string screenClassOverride)
        {
            var firebase = Com.Dordario.Syrazo.Application.SyraZo.Instance.Firebase;
            if (firebase != null)
            {
                // Xamarin.Forms.Forms.Context must be an Activity here, or the cast throws
                // InvalidCastException.
                firebase.SetCurrentScreen((Android.App.Activity)Xamarin.Forms.Forms.Context, screenName, screenClassOverride);
            }
        }

        public void SendLogEventToFirebase(string name)
        {
            var firebase = Com.Dordario.Syrazo.Application.SyraZo.Instance.Firebase;
            if (firebase != null)
            {
                // The event is sent with a null parameter argument.
                firebase.SendLogEvent(name, null);
            }
        }

        public List<Dictionary<string, string>> FirebaseWatchConnectionLogs
        {
            get
            {
                var result = new List<Dictionary<string, string>>();
                // Each log becomes one map with the same 23 fixed keys, one per log field.
                foreach (var log in Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper.WatchConnectionCollectLogList)
                {
                    var map = new Dictionary<string, string>();
                    map.Add("v01", log.MWatchId);
                    map.Add("v02", log.MCollectTime);
                    map.Add("v16", log.MLogType);
                    map.Add("v17", log.MBatteryLevel);
                    map.Add("v18", log.MIsBatteryCharging);
                    map.Add("v19", log.MClearOSPairingFlag);
                    map.Add("v20", log.MAppState);
                    map.Add("v21", log.MClearAppPairingFlag);
                    map.Add("v22", log.MBLEWatchModel);
                    map.Add("v23", log.MBLEConnectType);
                    map.Add("v24", log.MBLEDisconnectedState);
                    map.Add("v25", log.MBLEConnectionTime);
                    map.Add("v26", log.MBLEDisconnectedReason);
                    map.Add("v31", log.MAirDataResult);
                    map.Add("v32", log.MAirDataWatchVersion);
                    map.Add("v33", log.MAirDataAppVersion);
                    map.Add("v34", log.MAirDataCategories);
                    map.Add("v35", log.MAirDataBatteryLevel);
                    map.Add("v36", log.MAirDataTemperature);
                    map.Add("v37", log.MAirDataFlashStatus);
                    map.Add("v38", log.MAirDataStartStateReason);
                    map.Add("v39", log.MAirDataMtuSize);
                    map.Add("v40", log.MAirDataRestartSectorCount);

                    result.Add(map);
                }
                // The result runs in the reverse of the order the database helper yields.
                result.Reverse();
                return result;
            }
        }
    }
}
