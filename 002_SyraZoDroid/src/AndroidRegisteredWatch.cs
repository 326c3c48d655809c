/*
 * Presents one paired Bluetooth watch as a RegisteredWatch, fetching its stored WatchInfo from the
 * service on each access and writing changes back through the same service. The HT and WT cities
 * are read from CityReaderWriter once, cached in fields and handed out as copies. The five WT
 * slots, histories, battery logs and cached GATT values are read again each time. Deleting the
 * watch removes its WatchInfo through the service.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Util;
using SyraZo.Native;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Ble.Client;
using Com.Dordario.Syrazo.Ble.Common;
using System;
using System.Collections.Generic;

namespace SyraZo.Droid
{
    /// <summary>
    /// The device's Bluetooth address is the identifier. All other state lives in the service's
    /// WatchInfo for mDevice.
    /// </summary>
    public class AndroidRegisteredWatch : RegisteredWatch
    {
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        private readonly BluetoothDevice mDevice;

        /// <summary>
        /// Filled on the first HTCity read and never cleared, so this instance does not see later
        /// changes to the stored city.
        /// </summary>
        private AndroidCity mHTCity = null;

        private AndroidCity mWTCity = null;

        /// <summary>
        /// Fetched from the service on every access. Code that modifies it must keep one instance
        /// and save that same instance.
        /// </summary>
        private WatchInfo WatchInfo { get { return mServiceWrapper.Service.GetWatchInfo(mDevice); } }

        public override string Identifier { get { return mDevice.Address; } }

        /// <summary>
        /// Derived from the device name through NativeConverter, so it changes whenever ModelName
        /// does.
        /// </summary>
        public override WatchConstants.WatchModel WatchModel { get { return (NativeConverter.GetWatchModel(ModelName)); } }

        public override string ModelName { get { return WatchInfo.DeviceName; } }

        public override string NickName
        {
            get { return WatchInfo.Name; }
            set
            {
                var watchInfo = WatchInfo;
                watchInfo.Name = value;
                // Saves the instance whose Name was just changed.
                mServiceWrapper.Service.SaveWatchInfo(watchInfo);
            }
        }

        public override City HTCity
        {
            get
            {
                if (mHTCity == null)
                {
                    // With no stored HT city, the app's HT city from DstWatchStateValuesCreator is
                    // used with the default Hide setting. Otherwise the stored DST setting is
                    // converted and kept.
                    var htDstCityInfo = CityReaderWriter.GetHTCity(WatchInfo);
                    if (htDstCityInfo == null)
                    {
                        var cityInfo = DstWatchStateValuesCreator.GetHTCityInfo(mServiceWrapper.Service);
                        mHTCity = new AndroidCity(cityInfo);
                    }
                    else
                    {
                        var dstSetting = NativeConverter.GetDstSetting(htDstCityInfo.GetDSTSetting());
                        mHTCity = new AndroidCity(htDstCityInfo.CityInfo, dstSetting);
                    }
                }
                // A copy is returned, so a caller changing DstSetting does not alter the cached
                // city.
                return new AndroidCity(mHTCity);
            }
        }

        public override City WTCity
        {
            get
            {
                if (mWTCity == null)
                {
                    var wtDstCityInfo = CityReaderWriter.GetWTCity(WatchInfo);
                    if (wtDstCityInfo == null)
                    {
                        // With no stored WT city, the UTC city from air data is used with the
                        // default Hide setting.
                        var cityInfo = Com.Dordario.Syrazo.Application.SyraZo.Instance.AirData.DstInfo.UtcCityInfo;
                        mWTCity = new AndroidCity(cityInfo);
                    }
                    else
                    {
                        var dstSetting = NativeConverter.GetDstSetting(wtDstCityInfo.GetDSTSetting());
                        mWTCity = new AndroidCity(wtDstCityInfo.CityInfo, dstSetting);
                    }
                }
                return new AndroidCity(mWTCity);
            }
        }

        public override WT5CityInfo WT5CityInfo
        {
            get
            {
                // Slots 1 to 5 are read on every access with no caching. A slot with no stored
                // city stays null.
                var wtCity1 = CityReaderWriter.GetWTCity(WatchInfo, 1);
                var wtCity2 = CityReaderWriter.GetWTCity(WatchInfo, 2);
                var wtCity3 = CityReaderWriter.GetWTCity(WatchInfo, 3);
                var wtCity4 = CityReaderWriter.GetWTCity(WatchInfo, 4);
                var wtCity5 = CityReaderWriter.GetWTCity(WatchInfo, 5);

                var wt5CityInfo = new WT5CityInfo
                {
                    WTCity1 = wtCity1 == null ? null : new AndroidCity(wtCity1.CityInfo, NativeConverter.GetDstSetting(wtCity1.GetDSTSetting())),
                    WTCity2 = wtCity2 == null ? null : new AndroidCity(wtCity2.CityInfo, NativeConverter.GetDstSetting(wtCity2.GetDSTSetting())),
                    WTCity3 = wtCity3 == null ? null : new AndroidCity(wtCity3.CityInfo, NativeConverter.GetDstSetting(wtCity3.GetDSTSetting())),
                    WTCity4 = wtCity4 == null ? null : new AndroidCity(wtCity4.CityInfo, NativeConverter.GetDstSetting(wtCity4.GetDSTSetting())),
                    WTCity5 = wtCity5 == null ? null : new AndroidCity(wtCity5.CityInfo, NativeConverter.GetDstSetting(wtCity5.GetDSTSetting()))
                };
                return wt5CityInfo;
            }
        }

        public override CityTimeInfo HTCityTimeInfo
        {
            get
            {
                // Uses the cached city directly when present; otherwise HTCity fills the cache
                // first. In both cases the time is computed now.
                var city = mHTCity == null ? HTCity : mHTCity;
                return city == null ? null : city.CityTimeInfo;
            }
        }

        public override CityTimeInfo WTCityTimeInfo
        {
            get
            {
                var city = mWTCity == null ? WTCity : mWTCity;
                return city == null ? null : city.CityTimeInfo;
            }
        }

        public override int TimeAdjustmentTime
        {
            get { return WatchInfo.AutoConnectTime; }
        }

        public override List<ConnectionHistory> ConnectionHistories
        {
            get
            {
                var list = new List<ConnectionHistory>();
                foreach (var history in WatchInfo.GetConnectionHistory())
                {
                    var item = new ConnectionHistory
                    {
                        DumpLogs = history.ToString()
                    };
                    list.Add(item);
                }
                // Reversed, so the list runs opposite to the order GetConnectionHistory returns.
                list.Reverse();
                return list;
            }
        }

        public override uint BatteryLogLatest
        {
            get { return (uint)WatchInfo.BatteryLogLatest; }
        }

        public override uint[] BatteryLogHistories
        {
            get
            {
                // Each byte widens to one uint between 0 and 255, in the same order.
                var bytes = WatchInfo.GetBatteryLogHistory();
                var len = bytes.Length;
                var uints = new uint[len];
                for (var i = 0; i < len; i++)
                {
                    uints[i] = bytes[i];
                }
                return uints;
            }
        }

        public override List<string> TimeAdjustmentHistories
        {
            get
            {
                var dates = new List<string>();
                foreach (string date in WatchInfo.AutoConnectHistory)
                {
                    dates.Add(date);
                }
                return dates;
            }
        }

        public override uint ConnectedOrder
        {
            get { return (uint)WatchInfo.ConnectedOrder; }
        }

        public AndroidRegisteredWatch(BluetoothDevice device)
        {
            mDevice = device;
        }

        protected override byte[] GetDisplayBinaryData(WatchConstants.DisplayDataType type)
        {
            byte[] result = null;
            // GoogleAnalytics data comes from WatchInfo. The two other handled types are read from
            // the display cache by service and characteristic, and any other type returns null.
            if (type == WatchConstants.DisplayDataType.GoogleAnalytics)
            {
                result = WatchInfo.GetTransGoogleAnalyticsData();
            }
            else
            {
                var displayCache = WatchInfo.RemoteValueCacheForDisplay;
                switch (type)
                {
                    case WatchConstants.DisplayDataType.AirDataVersionInformation:
                        result = displayCache.Get(BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioVersionInformation);
                        break;
                    case WatchConstants.DisplayDataType.ModuleID:
                        result = displayCache.Get(BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioModuleId);
                        break;
                }
            }
            return result;
        }

        protected override void OnDelete()
        {
            // Removes the stored WatchInfo for this device. The cached city fields in this
            // instance are left as they are.
            mServiceWrapper.Service.DeleteWatchInfo(mDevice);
        }

        protected override byte[] GetLastestWatchSettingForSensorData()
        {
            var cache = WatchInfo.RemoteValueCache;
            // Unlike GetDisplayBinaryData, this reads RemoteValueCache rather than the display
            // cache, and logs the value through LibraryUtils.ToHaxString before returning it.
            byte[] result = cache.Get(BleConstants.GattUuid.DordarioWatchFeaturesService, BleConstants.GattUuid.DordarioSettingForSensor);
            Log.Debug("SyraZo", "GetLastestWatchSettingForSensorData() ret=" + LibraryUtils.ToHaxString(result, 0));
            return result;
        }
    }
}
