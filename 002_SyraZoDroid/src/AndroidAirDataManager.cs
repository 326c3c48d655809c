/*
 * Exposes the native air-data settings, update requests and stored version data to shared code
 * through IAirDataManager, registered as a Xamarin.Forms dependency. Each property reads or writes
 * SyraZoPrefs with the service from ServiceWrapper.Instance as its context, so the wrapper's
 * service must exist before any member is used. StartUpdate converts shared AirData values to
 * native types and starts a forced upload; its listener translates the native result and raises
 * OnDataUpdated. GetVersionInfoList loads the stored version and setting objects for one data kind
 * and flattens them into AirDataVersionInfo records.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Com.Dordario.Syrazo.Airdata;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Gts;
using Com.Dordario.Syrazo.Util;
using SyraZo.Native;
using AirData = SyraZo.Native.AirData;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidAirDataManager))]
namespace SyraZo.Droid
{
    /// <summary>
    /// Adapts the native air-data SDK to the shared IAirDataManager interface. Every setting is
    /// persisted in SyraZoPrefs through the wrapped service, so values survive restarts and are
    /// shared with native code.
    /// </summary>
    public class AndroidAirDataManager : IAirDataManager
    {
        /// <summary>
        /// One stored boolean backs this property: true reads as AWS_S3 and false as Azure, so the
        /// getter has no third state to return.
        /// </summary>
        public AirDataServer AirDataServer
        {
            get
            {
                return SyraZoPrefs.IsUseAirDataAWSServer((Context) mServiceWrapper.Service)
                    ? AirDataServer.AWS_S3
                    : AirDataServer.Azure;
            }
            // Only the two known enum values write the preference; any other value leaves the
            // stored choice unchanged.
            set
            {
                switch (value)
                {
                    case AirDataServer.Azure:
                        SyraZoPrefs.SetUseAirDataAWSServer((Context) mServiceWrapper.Service, false);
                        break;
                    case AirDataServer.AWS_S3:
                        SyraZoPrefs.SetUseAirDataAWSServer((Context) mServiceWrapper.Service, true);
                        break;
                }
            }
        }

        public bool UseTestServer
        {
            get
            {
                return SyraZoPrefs.IsUseAirDataTestServer((Context) mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetUseAirDataTestServer((Context) mServiceWrapper.Service, value);
            }
        }

        public bool EnabledAutoUpdate
        {
            get
            {
                return SyraZoPrefs.IsAirDataAutoDownloadEnabled((Context) mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetAirDataAutoDownloadEnabled((Context) mServiceWrapper.Service, value);
            }
        }

        /// <summary>
        /// Read-only; the stored value is a millisecond time that is turned into a device calendar
        /// and then into a DateTime.
        /// </summary>
        public DateTime NextAutoUpdateTime
        {
            get
            {
                var msec = SyraZoPrefs.GetAirDataServerNextAccessTime((Context) mServiceWrapper.Service);
                var calendar = TimeCorrectInfo.GetDeviceCalendar(msec);
                return NativeConverter.GetDateTime(calendar);
            }
        }

        /// <summary>
        /// The preference holds an int, so in an unchecked context a value above int.MaxValue wraps
        /// when stored, e.g. 3000000000 is stored as -1294967296, and the reverse cast in the
        /// getter wraps it back to 3000000000.
        /// </summary>
        public uint WriteConvoyDataInterval
        {
            get
            {
                return (uint) SyraZoPrefs.GetAirDataWriteConvoyDataInterval((Context) mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetAirDataWriteConvoyDataInterval((Context) mServiceWrapper.Service, (int) value);
            }
        }

        /// <summary>
        /// Starts with an empty delegate so the listener can raise it without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler<AirDataUpdateEventArgs> OnDataUpdated = delegate {};

        /// <summary>
        /// Carries the native upload callback back to this manager; it inherits Java.Lang.Object so
        /// the native side can hold and call it.
        /// </summary>
        private class OnFileUploadedListener : Java.Lang.Object, FileUploader.IOnFileUploadedListener
        {
            private readonly AndroidAirDataManager mAirDataManager;

            public OnFileUploadedListener(AndroidAirDataManager airDataManager)
            {
                mAirDataManager = airDataManager;
            }

            /// <summary>
            /// SuccessUpdate maps to Updated and SuccessNoUpdate to AlreadyUpToDate; every other
            /// native result is reported as Failed.
            /// </summary>
            public void OnFileUploaded(FileUploader.Result result, bool updateDstRule)
            {
                var eventArgs = new AirDataUpdateEventArgs();
                if (result == FileUploader.Result.SuccessUpdate)
                {
                    eventArgs.UpdateResult = UpdateResult.Updated;
                }
                else if (result == FileUploader.Result.SuccessNoUpdate)
                {
                    eventArgs.UpdateResult = UpdateResult.AlreadyUpToDate;
                }
                else
                {
                    eventArgs.UpdateResult = UpdateResult.Failed;
                }

                // Invoking the outer event from here compiles because a nested class sits inside
                // the declaring type and may reach its event field; the manager itself is passed
                // as sender.
                mAirDataManager.OnDataUpdated(mAirDataManager, eventArgs);
            }
        }

        /// <summary>
        /// Shared singleton whose Service is the Android context passed to every preference and
        /// native call in this class.
        /// </summary>
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        /// <summary>
        /// Enum.GetValues enumerates all AirData members, so a call with no arguments requests
        /// every kind.
        /// </summary>
        public void StartUpdate()
        {
            var set = new HashSet<AirData>();
            foreach (AirData airData in Enum.GetValues(typeof(AirData)))
            {
                set.Add(airData);
            }

            StartUpdate(set);
        }

        /// <summary>
        /// Each shared value is converted to its native type, and the HashSet collapses any that
        /// map to the same native type. The outcome comes back through a new
        /// OnFileUploadedListener, which raises OnDataUpdated.
        /// </summary>
        public void StartUpdate(HashSet<AirData> airDatas)
        {
            var set = new HashSet<Com.Dordario.Syrazo.Airdata.AirData.Type>();
            foreach (var airData in airDatas)
            {
                set.Add(NativeConverter.GetNativeAirData(airData));
            }
            FileUploader.UploadForceAsync((Context) mServiceWrapper.Service, set, new OnFileUploadedListener(this));
        }
        
        /// <summary>
        /// Fills a list and an enable map for the requested kind, then converts them in list order
        /// into AirDataVersionInfo records; a kind with no branch here, or one whose versions all
        /// fail to load, yields an empty list.
        /// </summary>
        public List<AirDataVersionInfo> GetVersionInfoList(AirData airData, WatchConstants.WatchModel watchModel)
        {
            var context = mServiceWrapper.Service;
            var device = NativeConverter.GetNativeDeviceType(watchModel);

            var list = new List<IAirDataVersion>();
            var enableMap = new Dictionary<IAirDataVersion, bool>();

            // Dst can yield two entries: the app's current DST version, always marked enabled, and
            // the per-device DST ID version, whose Enable comes from its stored setting.
            if (airData == AirData.Dst)
            {
                var version = Com.Dordario.Syrazo.Application.SyraZo.Instance.AirData.DstInfo.DstVersion;
                if (version != null)
                {
                    list.Add(version);
                    enableMap.Add(version, true);
                }

                var version1 = Com.Dordario.Syrazo.Airdata.Dstinfo.DstIdVersion.Load(context, device);
                if (version1 != null)
                {
                    // The setting load needs the version's IsUsePreset, so it must follow the
                    // version load; a missing setting counts as disabled.
                    var setting = Com.Dordario.Syrazo.Airdata.Dstinfo.DstIdSetting.Load(context, version1.IsUsePreset, device);
                    list.Add(version1);
                    enableMap.Add(version1, setting != null && setting.IsEnable);
                }
            }
            else if (airData == AirData.LeapSecond)
            {
                var leapSecondVersion = Com.Dordario.Syrazo.Airdata.Dstinfo.LeapSecondVersion.Load(mServiceWrapper.Service);
                if (leapSecondVersion != null)
                {
                    list.Add(leapSecondVersion);
                    enableMap.Add(leapSecondVersion, true);
                }
            }
            else if (airData == AirData.WatchSoft)
            {
                // One entry per data-protect version that has watch software; versions that fail
                // to load are skipped and the loop goes on.
                foreach (int dataprotect in AirDataConfig.WatchSoftFiles.WatchSoft.GetHasDataProtectVersions(context, device))
                {
                    var watchsoftVersion = Com.Dordario.Syrazo.Airdata.Watchsoft.WatchSoftVersion.Load(context, device, dataprotect);
                    if (watchsoftVersion != null)
                    {
                        var setting = Com.Dordario.Syrazo.Airdata.Watchsoft.WatchSoftSetting.Load(context, watchsoftVersion.IsUsePreset, device, dataprotect);
                        list.Add(watchsoftVersion);
                        enableMap.Add(watchsoftVersion, setting != null && setting.IsEnable);
                    }
                }
            }
            else if (airData == AirData.Map)
            {
                // Map and the three firmware kinds below share one pattern: load the device's
                // version, then its preset-dependent setting, with a null setting meaning
                // disabled.
                var version = Com.Dordario.Syrazo.Airdata.Gpsmap.MapVersion.Load(context, device);
                if (version != null)
                {
                    var setting = Com.Dordario.Syrazo.Airdata.Gpsmap.MapSetting.Load(context, version.IsUsePreset, device);
                    list.Add(version);
                    enableMap.Add(version, setting != null && setting.IsEnable);
                }
            }
            else if (airData == AirData.SonyFirm)
            {
                var version = Com.Dordario.Syrazo.Airdata.Gpsfirmware.SonyFirmVersion.Load(context, device);
                if (version != null)
                {
                    var setting = Com.Dordario.Syrazo.Airdata.Gpsfirmware.SonyFirmSetting.Load(context, version.IsUsePreset, device);
                    list.Add(version);
                    enableMap.Add(version, setting != null && setting.IsEnable);
                }
            }
            else if (airData == AirData.DordarioFirm)
            {
                var version = Com.Dordario.Syrazo.Airdata.Gpsfirmware.DordarioFirmVersion.Load(context, device);
                if (version != null)
                {
                    var setting = Com.Dordario.Syrazo.Airdata.Gpsfirmware.DordarioFirmSetting.Load(context, version.IsUsePreset, device);
                    list.Add(version);
                    enableMap.Add(version, setting != null && setting.IsEnable);
                }
            }
            else if (airData == AirData.BLEFirm)
            {
                var version = Com.Dordario.Syrazo.Airdata.Blefirmware.BleFirmVersion.Load(context, device);
                if (version != null)
                {
                    var setting = Com.Dordario.Syrazo.Airdata.Blefirmware.BleFirmSetting.Load(context, version.IsUsePreset, device);
                    list.Add(version);
                    enableMap.Add(version, setting != null && setting.IsEnable);
                }
            }

            var result = new List<AirDataVersionInfo>();
            foreach (var version in list)
            {
                if (version != null)
                {
                    // Enable is looked up with the same version object that was added to the list,
                    // so every list entry has a matching key in the map.
                    var info = new AirDataVersionInfo
                    {
                        FileName = version.FileName,
                        VersionName = version.DisplayVersion,
                        Enable = enableMap[version]
                    };
                    
                    result.Add(info);
                }
            }

            return result;
        }

        /// <summary>
        /// Both the data kind and the watch model are converted to native values before the native
        /// delete.
        /// </summary>
        public void DeleteDownloadData(AirData airData, WatchConstants.WatchModel watchModel)
        {
            FileUploader.DeleteDownloadData((Context) mServiceWrapper.Service,
                                            NativeConverter.GetNativeAirData(airData),
                                            NativeConverter.GetNativeDeviceType(watchModel));
        }
    }
}
