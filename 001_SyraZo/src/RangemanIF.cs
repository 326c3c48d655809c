/*
 * Bridges app calls for tide settings, route data and activity logs to the connected watch. Tide
 * data is read or written directly as two GATT characteristics, city name and tide data.
 * mRWCharacteristicFlags holds one bit per characteristic still awaited, and the result is raised
 * once both bits clear. Route and log work goes to WatchDataManager, whose events the constructor
 * rewires into this class's own, turning course-data completions and deletions into route result
 * events. Route payloads are encoded here as a 256-byte header plus a coordinate block padded to
 * whole 256-byte blocks. mConnectingWatch and the flags are shared by the tide read and write
 * paths, and each tide call resets them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SyraZo.Native;


namespace SyraZo
{
    public class RangemanIF
    {
        public static RangemanIF Instance { get; } = new RangemanIF();

        /// <summary>
        /// The header's 31 bytes of fields are followed by 0xFF padding up to this length.
        /// </summary>
        private static readonly System.Int32 COURSE_HEADER_LENGTH = 256;
        /// <summary>
        /// Route coordinates are padded with 0xFF to a multiple of this size; at 16 bytes per
        /// point, 16 points fill one block.
        /// </summary>
        private static readonly System.Int32 COURSE_DATA_BLOCK_LENGTH = 256;
        private static readonly System.Int32 COURSE_NAME_LENGTH = 15;
        private static readonly System.Byte FFByte = 0xFF;
        /// <summary>
        /// Bits of mRWCharacteristicFlags: bit 0 for the city-name characteristic, bit 1 for tide
        /// data. A tide operation sets both (value 3), and each successful response clears its own
        /// bit.
        /// </summary>
        private static readonly System.Int32 RWCityNameFlag = 1 << 0;
        private static readonly System.Int32 RWTideDataFlag = 1 << 1;
        /// <summary>
        /// A fixed culture, so numbers and dates are parsed and formatted with '.' decimals and
        /// Western digits whatever the device culture is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        private ConnectingWatch mConnectingWatch;
        private readonly WatchDataManager mWatchDataManager;
        private readonly BLEManager mBLEManager;
        private readonly LocationManager mLocationManager;

        private int mRWCharacteristicFlags = 0;
        /// <summary>
        /// Cached from the last tide read. SendTideData reuses these objects, so any field it does
        /// not assign keeps the value last read, or a fresh object's default if no read has
        /// succeeded.
        /// </summary>
        private WatchCityNameForHarborData mWatchCityNameData = null;
        private WatchTideData mWatchTideData = null;

        public event EventHandler<OnTideDataUpdateEventArgs> OnTideDataUpdate = delegate { };
        public event EventHandler<OnTideDataResultsEventArgs> OnTideDataResults = delegate { };
        public event EventHandler<OnRouteDataResultsEventArgs> OnRouteDataResults = delegate { };
        public event EventHandler<OnRouteClearResultsEventArgs> OnRouteClearResults = delegate { };
        public event EventHandler<OnRouteCancelResultsEventArgs> OnRouteCancelResults = delegate { };
        public event EventHandler<OnLogHeaderReceivedEventArgs> OnLogHeaderReceived = delegate { };
        public event EventHandler<OnLogAndPointMemoryReceivedEventArgs> OnLogAndPointMemoryReceived = delegate { };
        public event EventHandler<OnWatchDataTransmitAskedEventArgs> OnWatchDataTransmitAsked = delegate { };
        public event EventHandler<OnWatchDataTransmitProgressUpdatedEventArgs> OnWatchDataTransmitProgressUpdated = delegate { };
        public event EventHandler<OnWatchDataTransmitCompletedEventArgs> OnWatchDataTransmitCompleted = delegate { };
        public event EventHandler<OnWatchDataTransmitNoDataEventArgs> OnWatchDataTransmitNoData = delegate { };




        private RangemanIF()
        {
            mWatchDataManager = WatchDataManager.Instance;

            // Each forwarder replaces the sender with this instance, so subscribers see RangemanIF
            // rather than WatchDataManager as the sender.
            mWatchDataManager.OnWatchDataTransmitAsked += (sender, args) => InnerOnWatchDataTransmitAsked(this, args);
            mWatchDataManager.OnWatchDataTransmitCompleted += (sender, args) => InnerOnWatchDataTransmitCompleted(this, args);
            mWatchDataManager.OnWatchDataTransmitProgressUpdated += (sender, args) => InnerOnWatchDataTransmitProgressUpdated(this, args);
            mWatchDataManager.OnWatchDataTransmitNoData += (sender, args) => InnerOnWatchDataTransmitNoData(this, args);
            mWatchDataManager.OnWatchDataDeleteCompleted += (sender, args) => InnerOnWatchDataDeleteCompleted(this, args);
            mWatchDataManager.OnLogHeaderReceived += (sender, args) => InnerOnLogHeaderReceived(this, args);
            mWatchDataManager.OnLogAndPointMemoryReceived += (sender, args) => InnerOnLogAndPointMemoryReceived(this, args);

            mBLEManager = BLEManager.Instance;
            mLocationManager = LocationManager.Instance;
        }

        // WatchDataManagerからイベントを受けてイベントを発生します。
        private void InnerOnWatchDataTransmitAsked(object sender, OnWatchDataTransmitAskedEventArgs args)
        {
            OnWatchDataTransmitAsked(sender, args);
        }

        private void InnerOnWatchDataTransmitCompleted(object sender, OnWatchDataTransmitCompletedEventArgs args)
        {
            switch (args.WatchData)
            {
                // Course data is not forwarded as a general completion; it is reported only
                // through the route events.
                case WatchData.CourseDataAndPOI:
                    // A completion with reason CancelRequest is raised as OnRouteCancelResults,
                    // and any other reason as OnRouteDataResults; both copy Success and Watch.
                    if (args.Reason == WatchDataCannotTransmitReason.CancelRequest)
                    {
                        var tmpRouteCancelArgs = new OnRouteCancelResultsEventArgs();
                        tmpRouteCancelArgs.Results = args.Success;
                        tmpRouteCancelArgs.Watch = args.Watch;
                        OnRouteCancelResults(sender, tmpRouteCancelArgs);
                    }
                    else
                    {
                        var tmpRouteDataArgs = new OnRouteDataResultsEventArgs();
                        tmpRouteDataArgs.Results = args.Success;
                        tmpRouteDataArgs.Watch = args.Watch;
                        OnRouteDataResults(sender, tmpRouteDataArgs);
                    }
                    break;

                default:
                    OnWatchDataTransmitCompleted(sender, args);
                    break;
            }
        }

        private void InnerOnWatchDataTransmitProgressUpdated(object sender, OnWatchDataTransmitProgressUpdatedEventArgs args)
        {
            OnWatchDataTransmitProgressUpdated(sender, args);
        }

        private void InnerOnWatchDataTransmitNoData(object sender, OnWatchDataTransmitNoDataEventArgs args)
        {
            OnWatchDataTransmitNoData(sender, args);
        }

        private void InnerOnWatchDataDeleteCompleted(object sender, OnWatchDataDeleteCompletedEventArgs args)
        {
            // Only course-data deletions are reported; deletion completions for any other kind of
            // watch data raise no event here.
            switch (args.WatchData)
            {
                case WatchData.CourseDataAndPOI:
                    var tmpArgs = new OnRouteClearResultsEventArgs();
                    tmpArgs.Results = args.Success;
                    tmpArgs.Watch = args.Watch;
                    OnRouteClearResults(sender, tmpArgs);
                    break;
            }
        }

        private void InnerOnLogHeaderReceived(object sender, OnLogHeaderReceivedEventArgs args)
        {
            OnLogHeaderReceived(sender, args);
        }

        private void InnerOnLogAndPointMemoryReceived(object sender, OnLogAndPointMemoryReceivedEventArgs args)
        {
            OnLogAndPointMemoryReceived(sender, args);
        }

        /// <summary>
        /// Passes straight through to WatchDataManager, which holds the setting.
        /// </summary>
        public bool EnabledDataTransmitOnConnection
        {
            get => mWatchDataManager.EnabledDataTransmitOnConnection;
            set => mWatchDataManager.EnabledDataTransmitOnConnection = value;
        }

        public void GetTideData()
        {
            // Kept in a field because the response handler and NotifyTideDataUpdate use it later
            // for the identifier and to detach.
            mConnectingWatch = mBLEManager.ConnectingWatch;

            if (mConnectingWatch == null)
            {
                // With no connected watch, the update event fires at once with Results false, a
                // null Watch and an empty TideData.
                NotifyTideDataUpdate(false, null, new TideData());
                return;
            }

            mRWCharacteristicFlags = RWCityNameFlag | RWTideDataFlag;

            // The handler is attached before the two reads are issued back to back, and both are
            // answered through OnUpdateResponse.
            mConnectingWatch.OnUpdatedResponse += OnUpdateResponse;

            mConnectingWatch.ReadCharacteristic(WatchConstants.GattTarget.CityNameForHarbor, -1);
            mConnectingWatch.ReadCharacteristic(WatchConstants.GattTarget.TideData, -1);
        }

        public void SendTideData(TideData tideData)
        {
            mConnectingWatch = mBLEManager.ConnectingWatch;

            if (mConnectingWatch == null)
            {
                NotifyTideDataResults(false, null);
                return;
            }

            // Reuses the objects filled by the last GetTideData and creates them only if none
            // exist yet.
            if (mWatchCityNameData == null)
            {
                mWatchCityNameData = new WatchCityNameForHarborData();
            }
            mWatchCityNameData.CityName = tideData.CityName;

            if (mWatchTideData == null)
            {
                mWatchTideData = new WatchTideData();
            }
            mWatchTideData.TimeZoneOnHarbor = tideData.TimeZone;
            mWatchTideData.DstDiffOnHarbor = tideData.DSTDiff;
            mWatchTideData.DstRuleOnHarbor = tideData.DSTRule;
            mWatchTideData.DstStateOn = tideData.Dst;
            mWatchTideData.LatitudeOnHarbor = tideData.Latitude;
            mWatchTideData.LongitudeOnHarbor = tideData.Longitude;
            mWatchTideData.HourOfHighTideTime = tideData.HighTideHour;
            mWatchTideData.MinuteOfHighTideTime = tideData.HighTideMinute;
            mWatchTideData.HarborListNo = tideData.HarborListNo;
            mWatchTideData.HarborId = tideData.HarborId;
            // 満潮時刻 + タイムゾーン差分
            var tmpDateTimeForCalcTideTime = tideData.HighTideUTCDate.AddMinutes(tideData.TimeZone);
            // DST時間帯なら満潮時刻 + DST差分
            if (tideData.Dst)
            {
                tmpDateTimeForCalcTideTime = tmpDateTimeForCalcTideTime.AddMinutes(tideData.DSTDiff);
            }
            // Example: HighTideUTCDate 03:00 with TimeZone 540 gives 12:00; with Dst true and
            // DSTDiff 60 it becomes 13:00.
            mWatchTideData.DateTimeForCalcTideTime = tmpDateTimeForCalcTideTime;

            mRWCharacteristicFlags = RWCityNameFlag | RWTideDataFlag;

            // Each successful write response clears its flag, and the result event fires once both
            // flags have cleared.
            mConnectingWatch.OnWriteResponse += OnWriteResponse;

            mConnectingWatch.WriteCharacteristic(mWatchCityNameData);
            mConnectingWatch.WriteCharacteristic(mWatchTideData);
        }

        /// <summary>
        /// Returns with no event if no watch is connected. Otherwise the encoded header and data go
        /// to WatchDataManager, whose course-data completion is later raised as OnRouteDataResults.
        /// </summary>
        public void SendRouteData(RouteData data)
        {
            var watch = mBLEManager.ConnectingWatch;

            if (watch == null)
            {
                return;
            }

            var routeHeader = CreateRouteHeader(data);
            var routeData = CreateRouteData(data);

            if (routeHeader != null)
            {
                // BitConverter.ToString renders the bytes as dash-separated hex pairs for the
                // debug log.
                Log.Debug("Rangeman", "Route Header: {0}", BitConverter.ToString(routeHeader));
            }
            if (routeData != null)
            {
                Log.Debug("Rangeman", "Route Data: {0}", BitConverter.ToString(routeData));
            }

            mWatchDataManager.SendRouteData(routeHeader, routeData);
        }

        public void ClearRouteData()
        {
            var watch = mBLEManager.ConnectingWatch;

            if (watch == null)
            {
                return;
            }

            // The result comes back through OnWatchDataDeleteCompleted and is raised as
            // OnRouteClearResults.
            mWatchDataManager.StartDeleteWatchData(watch.Identifier, WatchData.CourseDataAndPOI);
        }

        public void CancelRouteData()
        {
            var watch = mBLEManager.ConnectingWatch;

            if (watch == null)
            {
                return;
            }

            mWatchDataManager.CancelWatchDataTransmit(watch.Identifier, WatchData.CourseDataAndPOI, null);
        }

        public void GetLogGroupHeaderData()
        {
            var watch = mBLEManager.ConnectingWatch;

            if (watch == null)
            {
                return;
            }

            // Nothing is returned; what the watch sends back arrives only through the forwarded
            // WatchDataManager events.
            mWatchDataManager.StartWatchDataTransmit(watch.Identifier, WatchData.LogAndPointMemory, null);
        }

        public void GetLogData(List<DateTime> dateList)
        {
            var watch = mBLEManager.ConnectingWatch;

            if (watch == null)
            {
                return;
            }

            // Same as SelectLogHeaderAndTransmit below, but it targets whichever watch is
            // connected instead of a caller-given identifier.
            mWatchDataManager.SelectLogHeaderAndTransmit(watch.Identifier, dateList);
        }

        /// <summary>
        /// Delegates to LocationManager; nothing is read from the watch.
        /// </summary>
        public TZLibInfo GetTideAppDate(double latitude, double longitude)
        {
            return mLocationManager.GetTZLibInfo(latitude, longitude);
        }

        public Native.ConnectionState GetWatchStatus(string watchIdentifier)
        {
            var watch = mBLEManager.ConnectingWatch;

            if (watch == null || watch.Identifier != watchIdentifier)
            {
                // If a different watch is connected, the requested identifier is reported as
                // Disconnected.
                return Native.ConnectionState.Disconnected;
            }

            return watch.ConnectionState;
        }

        public void GetStartUpData()
        {

        }

        public void SetWatchDataTransmitAskResult(string identifier, WatchData watchData, bool transmit, string group = null)
        {
            mWatchDataManager.SetWatchDataTransmitAskResult(identifier, watchData, transmit, group);
        }

        public void SelectLogHeaderAndTransmit(string identifier, List<DateTime> logHeaderDateList)
        {
            mWatchDataManager.SelectLogHeaderAndTransmit(identifier, logHeaderDateList);
        }

        public void CancelWatchDataTransmit(string identifier, WatchData watchData, string group = null)
        {
            mWatchDataManager.CancelWatchDataTransmit(identifier, watchData, group);
        }

        private void OnUpdateResponse(object sender, UpdatedResponseEventArgs e)
        {
            // Responses for other characteristics are ignored, since they may belong to other
            // operations on the same watch.
            if (e.Target != WatchConstants.GattTarget.CityNameForHarbor &&
                e.Target != WatchConstants.GattTarget.TideData)
            {
                return;
            }

            if (e.Result == WatchConstants.GattResult.Success)
            {
                switch (e.Target)
                {
                    case WatchConstants.GattTarget.CityNameForHarbor:
                        mWatchCityNameData = new WatchCityNameForHarborData(e.Value);
                        mRWCharacteristicFlags &= ~RWCityNameFlag;
                        break;

                    case WatchConstants.GattTarget.TideData:
                        mWatchTideData = new WatchTideData(e.Value);
                        mRWCharacteristicFlags &= ~RWTideDataFlag;
                        break;
                }

                // Both reads succeeded, in either order. For example, the flags start at 3, the
                // city name clears them to 2, tide data clears them to 0, and only then is
                // TideData assembled.
                if (mRWCharacteristicFlags == 0)
                {
                    var tmpTideData = new TideData();

                    tmpTideData.CityName = mWatchCityNameData.CityName;
                    tmpTideData.TimeZone = mWatchTideData.TimeZoneOnHarbor;
                    tmpTideData.DSTDiff = mWatchTideData.DstDiffOnHarbor;
                    tmpTideData.DSTRule = mWatchTideData.DstRuleOnHarbor;
                    tmpTideData.Dst = mWatchTideData.DstStateOn;
                    tmpTideData.Latitude = mWatchTideData.LatitudeOnHarbor;
                    tmpTideData.Longitude = mWatchTideData.LongitudeOnHarbor;
                    tmpTideData.HighTideHour = mWatchTideData.HourOfHighTideTime;
                    tmpTideData.HighTideMinute = mWatchTideData.MinuteOfHighTideTime;
                    tmpTideData.Identifier = mConnectingWatch.Identifier;
                    tmpTideData.HarborListNo = mWatchTideData.HarborListNo;
                    tmpTideData.HarborId = mWatchTideData.HarborId;

                    NotifyTideDataUpdate(true, mConnectingWatch, tmpTideData);
                }
            }
            else
            {
                // Any failed read ends the whole operation at once. NotifyTideDataUpdate detaches
                // the handler, so the other read's response is no longer seen.
                NotifyTideDataUpdate(false, mConnectingWatch, new TideData());
            }
        }

        private void NotifyTideDataUpdate(bool success, IWatch watch, TideData tideData)
        {
            // Detaching here covers success, failure and the no-watch case; removing a handler
            // that is not attached has no effect.
            if (mConnectingWatch != null)
            {
                mConnectingWatch.OnUpdatedResponse -= OnUpdateResponse;
            }

            var tmpArgs = new OnTideDataUpdateEventArgs();
            tmpArgs.Results = success;
            tmpArgs.Watch = watch;
            tmpArgs.TideData = tideData;

            OnTideDataUpdate(this, tmpArgs);
        }

        private void OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            if (e.Target != WatchConstants.GattTarget.CityNameForHarbor &&
                e.Target != WatchConstants.GattTarget.TideData)
            {
                return;
            }

            // A failed write ends the operation at once with Results false, even if the other
            // write succeeds later.
            if (e.Result != WatchConstants.GattResult.Success)
            {
                NotifyTideDataResults(false, mConnectingWatch);
                return;
            }

            switch (e.Target)
            {
                case WatchConstants.GattTarget.CityNameForHarbor:
                    mRWCharacteristicFlags &= ~RWCityNameFlag;
                    break;

                case WatchConstants.GattTarget.TideData:
                    mRWCharacteristicFlags &= ~RWTideDataFlag;
                    break;
            }

            if (mRWCharacteristicFlags == 0)
            {
                mConnectingWatch.OnWriteResponse -= OnWriteResponse;
                NotifyTideDataResults(true, mConnectingWatch);
            }
        }

        private void NotifyTideDataResults(bool success, IWatch watch)
        {
            if (mConnectingWatch != null)
            {
                mConnectingWatch.OnWriteResponse -= OnWriteResponse;
            }

            var tmpArgs = new OnTideDataResultsEventArgs();
            tmpArgs.Results = success;
            tmpArgs.Watch = watch;

            OnTideDataResults(this, tmpArgs);
        }

        /// <summary>
        /// Layout: 1 flag byte (bit 0 start point, bit 1 end point), a 4-byte transit point count,
        /// a 4-byte node count and COURSE_NAME_LENGTH bytes of 0xFF. Then come a 2-byte year and
        /// one byte each for month, day, hour, minute and second in UTC. That makes 31 bytes,
        /// followed by 0xFF up to 256.
        /// </summary>
        private byte[] CreateRouteHeader(RouteData routeData)
        {
            var routeDataBytes = new List<byte>();
            byte[] bytes;

            byte flag = 0x00;
            if (routeData.StartPointFlag != 0)
            {
                flag |= 0x01;
            }
            if (routeData.EndPointFlag != 0)
            {
                flag |= 0x02;
            }
            routeDataBytes.Add(flag);

            // Multi-byte fields take the leading bytes of the BitConverter output, which are the
            // low-order bytes on little-endian platforms.
            bytes = BitConverter.GetBytes(routeData.TransitPointCount);
            AppendBytes(routeDataBytes, bytes, 4);
            bytes = BitConverter.GetBytes(routeData.NodeCount);
            AppendBytes(routeDataBytes, bytes, 4);

            for (var i = 0; i < COURSE_NAME_LENGTH; i++)
            {
                routeDataBytes.Add(FFByte);
            }

            var dateString = DateString(routeData.Date);

            // Example: 2024-03-05 14:07:09 UTC gives "20240305140709". On a little-endian platform
            // the year 2024 is written as E8 07, followed by 03, 05, 0E, 07 and 09.
            var year = dateString.Substring(0, 4);
            bytes = BitConverter.GetBytes(int.Parse(year, CULTUREINFO_US));
            AppendBytes(routeDataBytes, bytes, 2);

            var month = dateString.Substring(4, 2);
            bytes = BitConverter.GetBytes(int.Parse(month, CULTUREINFO_US));
            AppendBytes(routeDataBytes, bytes, 1);

            var day = dateString.Substring(6, 2);
            bytes = BitConverter.GetBytes(int.Parse(day, CULTUREINFO_US));
            AppendBytes(routeDataBytes, bytes, 1);

            var hour = dateString.Substring(8, 2);
            bytes = BitConverter.GetBytes(int.Parse(hour, CULTUREINFO_US));
            AppendBytes(routeDataBytes, bytes, 1);

            var minute = dateString.Substring(10, 2);
            bytes = BitConverter.GetBytes(int.Parse(minute, CULTUREINFO_US));
            AppendBytes(routeDataBytes, bytes, 1);

            var second = dateString.Substring(12, 2);
            bytes = BitConverter.GetBytes(int.Parse(second, CULTUREINFO_US));
            AppendBytes(routeDataBytes, bytes, 1);

            // Padding starts from the current length, so it fills exactly the bytes left up to
            // COURSE_HEADER_LENGTH; with 31 bytes of fields that is 225 bytes.
            for (var i = routeDataBytes.Count; i < COURSE_HEADER_LENGTH; i++)
            {
                routeDataBytes.Add(FFByte);
            }

            return routeDataBytes.ToArray();
        }

        private byte[] CreateRouteData(RouteData routeData)
        {
            var routeDataBytes = new List<byte>();
            byte[] bytes;

            // Each entry is a comma-separated pair of numbers written as two 8-byte doubles, 16
            // bytes per entry. Entries that do not split into exactly two parts are skipped, and a
            // part that is not a number makes double.Parse throw.
            foreach (var courseData in routeData.CourseData)
            {
                var degree = courseData.Split(',');
                if (degree.Length == 2)
                {
                    bytes = BitConverter.GetBytes(double.Parse(degree[0], CULTUREINFO_US));
                    AppendBytes(routeDataBytes, bytes, 8);

                    bytes = BitConverter.GetBytes(double.Parse(degree[1], CULTUREINFO_US));
                    AppendBytes(routeDataBytes, bytes, 8);
                }
            }

            // Pads to the next whole block: 20 entries give 320 bytes, 256 - 64 = 192 bytes of
            // 0xFF are added, and the total is 512. An empty list stays empty because 0 is already
            // a multiple.
            if (routeDataBytes.Count % COURSE_DATA_BLOCK_LENGTH != 0)
            {
                var count = COURSE_DATA_BLOCK_LENGTH - routeDataBytes.Count % COURSE_DATA_BLOCK_LENGTH;
                for (var i = 0; i < count; i++)
                {
                    routeDataBytes.Add(FFByte);
                }
            }

            return routeDataBytes.ToArray();
        }

        /// <summary>
        /// Copies the first length bytes of source. If source is shorter, nothing is added at all,
        /// so that field is dropped and every later field shifts.
        /// </summary>
        private void AppendBytes(List<byte> list, byte[] source, int length)
        {
            if (source.Length < length)
            {
                return;
            }

            for (var i = 0; i < length; i++)
            {
                list.Add(source[i]);
            }
        }

        /// <summary>
        /// 世界標準時刻に変換して日時文字列を取得する
        /// </summary>
        /// <param name="dateTime">日時</param>
        /// <returns>日時文字列</returns>
        public static string DateString(DateTime dateTime)
        {
            // A Local or Unspecified DateTime is converted from local time, and a Utc one is kept
            // as is. The formatted result is 14 digits, which CreateRouteHeader slices at fixed
            // offsets.
            var utcDate = dateTime.ToUniversalTime();
            var dateString = utcDate.ToString("yyyyMMddHHmmss", CULTUREINFO_US);
            return dateString;
        }
    }
}
