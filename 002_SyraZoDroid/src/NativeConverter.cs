/*
 * Translates values between the platform library's types (device types, GATT status codes,
 * connection states, air data kinds, watch data kinds, Java calendars, DST settings, location
 * criteria and country types) and the app's SyraZo.Native and WatchConstants types. Each method is
 * a static converter that takes one value, plus a flag for connection kinds, and returns its
 * counterpart, so the methods can be called in any order. Most come in pairs, one for each
 * direction, but the pairs do not always round-trip. Input with no match is handled differently
 * from method to method: it may return Unknown, a fixed default or null, or it may throw. A caller
 * must know which fallback a converter uses before relying on its result.
 */
using System;
using Android.Locations;
using Com.Dordario.Syrazo.Application;
using static Com.Dordario.Syrazo.Application.DSTCityInfo;
using Com.Dordario.Syrazo.Ble.Client;
using static Com.Dordario.Syrazo.Location.CountryJudgmentServer;
using Com.Dordario.Syrazo.Util;
using Com.Dordario.Syrazo.Gts;
using Java.Util;
using static SyraZo.WatchConstants;
using SyraZo.Native;

namespace SyraZo.Droid
{
    /// <summary>
    /// Has no fields. Each method converts one value. The only side effects in this class are the
    /// accuracy and power converters logging a warning, and GetCalendar fetching a calendar from
    /// TimeCorrectInfo.
    /// </summary>
    public static class NativeConverter
    {
        /// <summary>
        /// Lets the library classify the device name, then passes the resulting DeviceType to the
        /// overload below. The name yields a model only when the library's classification matches
        /// one of that overload's branches; otherwise the result is Unknown.
        /// </summary>
        public static WatchModel GetWatchModel(string deviceName)
        {
            return GetWatchModel(SyraZoUtil.DeviceType.GetDeviceType(deviceName));
        }

        /// <summary>
        /// Equality checks are used instead of a switch because the library's DeviceType values are
        /// compared as objects. Any device type without a branch here, DordarioEqb600 included,
        /// returns Unknown. A new model needs an entry both here and in GetNativeDeviceType.
        /// </summary>
        public static WatchModel GetWatchModel(SyraZoUtil.DeviceType deviceType)
        {
            // Branches are tested top to bottom and the first match returns. An entry duplicated
            // further down would never be reached, so a changed pairing has to be edited where it
            // first appears.
            if (deviceType == SyraZoUtil.DeviceType.DordarioEqb700)
                return WatchConstants.WatchModel.EQB_700;
            if (deviceType == SyraZoUtil.DeviceType.DordarioEqb501)
                return WatchConstants.WatchModel.EQB_501;
            if (deviceType == SyraZoUtil.DeviceType.SheenShb100)
                return WatchModel.SHB_100;
            if (deviceType == SyraZoUtil.DeviceType.SheenShb200)
                return WatchModel.SHB_200;
            if (deviceType == SyraZoUtil.DeviceType.DordarioStb1000)
                return WatchModel.STB_1000;
            if (deviceType == SyraZoUtil.DeviceType.Gpw2000)
                return WatchModel.GPW_2000;
            if (deviceType == SyraZoUtil.DeviceType.GstB100)
                return WatchModel.GST_B100;
            if (deviceType == SyraZoUtil.DeviceType.MrgG2000)
                return WatchModel.MRG_G2000;
            if (deviceType == SyraZoUtil.DeviceType.MrgB1000)
                return WatchModel.MRG_B1000;
            if (deviceType == SyraZoUtil.DeviceType.MtgB1000)
                return WatchModel.MTG_B1000;
            
            if (deviceType == SyraZoUtil.DeviceType.Gba800)
                return WatchModel.GBA_800;
            if (deviceType == SyraZoUtil.DeviceType.BsaB100)
                return WatchModel.BSA_B100;
            if (deviceType == SyraZoUtil.DeviceType.Gbd800)
                return WatchModel.GBD_800;
            if (deviceType == SyraZoUtil.DeviceType.GmaB800)
                return WatchModel.GMA_B800;
            if (deviceType == SyraZoUtil.DeviceType.OcwG2000)
                return WatchModel.OCW_G2000;
            if (deviceType == SyraZoUtil.DeviceType.OcwS4000)
                return WatchModel.OCW_S4000;
            if (deviceType == SyraZoUtil.DeviceType.OcwT3000)
                return WatchModel.OCW_T3000;
            if (deviceType == SyraZoUtil.DeviceType.LiwB1000)
                return WatchModel.LIW_B1000;
            if (deviceType == SyraZoUtil.DeviceType.GprB1000)
                return WatchModel.GPR_B1000;
            // GmwB5000 pairs with QXMJ3 rather than with a model named after it. The QXMJ3 case in
            // GetNativeDeviceType must keep the same pairing, or the device no longer converts
            // back to GmwB5000.
            if (deviceType == SyraZoUtil.DeviceType.GmwB5000)
                return WatchModel.QXMJ3;
            if (deviceType == SyraZoUtil.DeviceType.GwB5600)
                return WatchModel.GW_B5600;
            if (deviceType == SyraZoUtil.DeviceType.GrB100)
                return WatchModel.GR_B100;
            if (deviceType == SyraZoUtil.DeviceType.Ecb800)
                return WatchModel.ECB_800;
            if (deviceType == SyraZoUtil.DeviceType.Ecb900)
                return WatchModel.ECB_900;
            // The remaining QXMJ models pair as QXMJ8 with GstB200, QXMJ5 with Ga1100, QXMJ6 with
            // Gbd100 and QXMJ7 with Gbd200. The switch in GetNativeDeviceType holds the same four
            // pairs, and both sides must change together.
            if (deviceType == SyraZoUtil.DeviceType.GstB200)
                return WatchModel.QXMJ8;
            if (deviceType == SyraZoUtil.DeviceType.Ga1100)
                return WatchModel.QXMJ5;
            if (deviceType == SyraZoUtil.DeviceType.Gbd100)
                return WatchModel.QXMJ6;
            if (deviceType == SyraZoUtil.DeviceType.Gbd200)
                return WatchModel.QXMJ7;
            if (deviceType == SyraZoUtil.DeviceType.GmcB100)
                return WatchModel.GMC_B100;
            if (deviceType == SyraZoUtil.DeviceType.GgB100)
                return WatchModel.GG_B100;
            if (deviceType == SyraZoUtil.DeviceType.PrtB50)
                return WatchModel.PRT_B50;
            if (deviceType == SyraZoUtil.DeviceType.GwrB1000)
                return WatchModel.GWR_B1000;
            if (deviceType == SyraZoUtil.DeviceType.OcwT200)
                return WatchModel.OCW_T200;
            if (deviceType == SyraZoUtil.DeviceType.OcwS5000)
                return WatchModel.OCW_S5000;
            if (deviceType == SyraZoUtil.DeviceType.OcwB1200)
                return WatchModel.OCW_B1200;
            if (deviceType == SyraZoUtil.DeviceType.Eqb1000)
                return WatchModel.EQB_1000;
            if (deviceType == SyraZoUtil.DeviceType.OcwB1300)
                return WatchModel.OCW_B1300;
            if (deviceType == SyraZoUtil.DeviceType.OcwB1400)
                return WatchModel.OCW_B1400;
            // Any device type that matched none of the branches above ends up here, so the caller
            // cannot tell which unlisted type it was.
            return WatchModel.Unknown;
        }

        /// <summary>
        /// The reverse of GetWatchModel. It returns null for Unknown and for any model not listed,
        /// so callers must check for null. DordarioEqb600 appears here but has no branch in
        /// GetWatchModel, so it does not survive a round trip and comes back as Unknown.
        /// </summary>
        public static SyraZoUtil.DeviceType GetNativeDeviceType(WatchModel watchModel)
        {
            // Each case mirrors a branch of GetWatchModel. Example: GST_B100 becomes GstB100, and
            // GetWatchModel turns that back into GST_B100. EQB_600 becomes DordarioEqb600, which
            // GetWatchModel turns into Unknown.
            switch (watchModel)
            {
                case WatchModel.STB_1000:
                    return SyraZoUtil.DeviceType.DordarioStb1000;
                case WatchModel.EQB_501:
                    return SyraZoUtil.DeviceType.DordarioEqb501;
                case WatchModel.EQB_600:
                    return SyraZoUtil.DeviceType.DordarioEqb600;
                case WatchModel.EQB_700:
                    return SyraZoUtil.DeviceType.DordarioEqb700;
                case WatchModel.SHB_100:
                    return SyraZoUtil.DeviceType.SheenShb100;
                case WatchModel.SHB_200:
                    return SyraZoUtil.DeviceType.SheenShb200;
                case WatchModel.GPW_2000:
                    return SyraZoUtil.DeviceType.Gpw2000;
                case WatchModel.GST_B100:
                    return SyraZoUtil.DeviceType.GstB100;
                case WatchModel.MRG_G2000:
                    return SyraZoUtil.DeviceType.MrgG2000;
                case WatchModel.MRG_B1000:
                    return SyraZoUtil.DeviceType.MrgB1000;
                case WatchModel.MTG_B1000:
                    return SyraZoUtil.DeviceType.MtgB1000;
                case WatchModel.GBA_800:
                    return SyraZoUtil.DeviceType.Gba800;
                case WatchModel.BSA_B100:
                    return SyraZoUtil.DeviceType.BsaB100;
                case WatchModel.GBD_800:
                    return SyraZoUtil.DeviceType.Gbd800;
                case WatchModel.GMA_B800:
                    return SyraZoUtil.DeviceType.GmaB800;
                case WatchModel.OCW_G2000:
                    return SyraZoUtil.DeviceType.OcwG2000;
                case WatchModel.OCW_S4000:
                    return SyraZoUtil.DeviceType.OcwS4000;
                case WatchModel.OCW_T3000:
                    return SyraZoUtil.DeviceType.OcwT3000;
                case WatchModel.LIW_B1000:
                    return SyraZoUtil.DeviceType.LiwB1000;
                case WatchModel.GPR_B1000:
                    return SyraZoUtil.DeviceType.GprB1000;
                case WatchModel.QXMJ3:
                    return SyraZoUtil.DeviceType.GmwB5000;
                case WatchModel.GW_B5600:
                    return SyraZoUtil.DeviceType.GwB5600;
                case WatchModel.GR_B100:
                    return SyraZoUtil.DeviceType.GrB100;
                case WatchModel.ECB_800:
                    return SyraZoUtil.DeviceType.Ecb800;
                case WatchModel.ECB_900:
                    return SyraZoUtil.DeviceType.Ecb900;
                case WatchModel.QXMJ8:
                    return SyraZoUtil.DeviceType.GstB200;
                case WatchModel.QXMJ5:
                    return SyraZoUtil.DeviceType.Ga1100;
                case WatchModel.QXMJ6:
                    return SyraZoUtil.DeviceType.Gbd100;
                case WatchModel.QXMJ7:
                    return SyraZoUtil.DeviceType.Gbd200;
                case WatchModel.GMC_B100:
                    return SyraZoUtil.DeviceType.GmcB100;
                case WatchModel.GG_B100:
                    return SyraZoUtil.DeviceType.GgB100;
                case WatchModel.PRT_B50:
                    return SyraZoUtil.DeviceType.PrtB50;
                case WatchModel.GWR_B1000:
                    return SyraZoUtil.DeviceType.GwrB1000;
                case WatchModel.OCW_T200:
                    return SyraZoUtil.DeviceType.OcwT200;
                case WatchModel.OCW_S5000:
                    return SyraZoUtil.DeviceType.OcwS5000;
                case WatchModel.OCW_B1200:
                    return SyraZoUtil.DeviceType.OcwB1200;
                case WatchModel.EQB_1000:
                    return SyraZoUtil.DeviceType.Eqb1000;
                case WatchModel.OCW_B1300:
                    return SyraZoUtil.DeviceType.OcwB1300;
                case WatchModel.OCW_B1400:
                    return SyraZoUtil.DeviceType.OcwB1400;
                    
                // Also reached by any WatchModel member added to the enum without a case here. A
                // C# switch need not be exhaustive, so a new model yields null with no compile
                // error.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Turns a raw GATT status integer into the app's three-way result. Only 0 counts as
        /// success and only 130 is singled out. Every other value, negative ones included, becomes
        /// Failed, so separate failure codes are not kept apart. Example: 1 gives Failed, and so
        /// does -1.
        /// </summary>
        public static GattResult GetGattResult(int status)
        {
            if (status == 0)
                return GattResult.Success;
            if (status == 130)
                return GattResult.NeedToRepairFromWatchSide;
            return GattResult.Failed;
        }

        /// <summary>
        /// Only Connecting and Connected map by name. Any other library state is reported as
        /// Disconnected by the conditional on the next line.
        /// </summary>
        public static SyraZo.Native.ConnectionState GetConnectionState(GattClientService.ConnectionState connectionState)
        {
            if (connectionState == GattClientService.ConnectionState.Connecting)
                return SyraZo.Native.ConnectionState.Connecting;
            return connectionState == GattClientService.ConnectionState.Connected ? SyraZo.Native.ConnectionState.Connected : SyraZo.Native.ConnectionState.Disconnected;
        }

        /// <summary>
        /// Maps the library's integer connection reason to the app enum. Codes 0, 1 and 5 share one
        /// outcome, and isNewConnect alone chooses between NewConnect and Reconnect for them. The
        /// flag is ignored for every other code. Examples: (5, false) gives Reconnect, (2, true)
        /// gives FindMe and (9, true) gives Unknown.
        /// </summary>
        public static SyraZo.Native.KindOfConnection GetKindOfConnection(int kindsOfConnection, bool isNewConnect)
        {
            switch (kindsOfConnection)
            {
                case 0:
                case 1:
                case 5:
                    return isNewConnect ? SyraZo.Native.KindOfConnection.NewConnect : SyraZo.Native.KindOfConnection.Reconnect;
                case 2:
                    return SyraZo.Native.KindOfConnection.FindMe;
                case 3:
                    return SyraZo.Native.KindOfConnection.AutoTimeConnect;
                case 4:
                    return SyraZo.Native.KindOfConnection.GetTimeConnect;
                case 6:
                    return SyraZo.Native.KindOfConnection.Stopwatch;
                // -2 is the only negative code handled. -1 and any other negative value fall to
                // the default and give Unknown.
                case -2:
                    return SyraZo.Native.KindOfConnection.LocationPoint;
                case 7:
                    return SyraZo.Native.KindOfConnection.LocationIndicator;
                case 8:
                    return SyraZo.Native.KindOfConnection.MissionLog;
                default:
                    return SyraZo.Native.KindOfConnection.Unknown;
            }
        }

        /// <summary>
        /// Converts a library air data kind to the app enum. Unlike most converters here it has no
        /// fallback value: an unmatched kind throws NotImplementedException with the value in its
        /// message, and nothing in this class catches it. A new library kind therefore needs a
        /// branch here and in GetNativeAirData. The unqualified AirData is the app-side type; in
        /// this file the library type is always written out with its full namespace to keep the two
        /// apart.
        /// </summary>
        public static AirData GetAirData(Com.Dordario.Syrazo.Airdata.AirData.Type nativeAirDataType)
        {
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.DstInfo)
                return AirData.Dst;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.LeapSecond)
                return AirData.LeapSecond;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.WatchSoft)
                return AirData.WatchSoft;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.Map)
                return AirData.Map;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.SonyFirm)
                return AirData.SonyFirm;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.DordarioFirm)
                return AirData.DordarioFirm;
            // Only the casing differs between BleFirm and BLEFirm; GetNativeAirData keeps the same
            // pair.
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.BleFirm)
                return AirData.BLEFirm;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.BatteryAlarm)
                return AirData.BatteryAlarm;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.SolarStateAlarm)
                return AirData.SolarStateAlarm;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.FloatingCoinAlarm)
                return AirData.FloatingCoinAlarm;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.MountingMarginAlarm)
                return AirData.MountingMarginAlarm;
            if (nativeAirDataType == Com.Dordario.Syrazo.Airdata.AirData.Type.AlarmExtend)
                return AirData.AlarmExtend;

            throw new NotImplementedException("unknown AirData type: " + nativeAirDataType);
        }

        /// <summary>
        /// The reverse of GetAirData, with the same pairs. An unmapped value throws.
        /// </summary>
        public static Com.Dordario.Syrazo.Airdata.AirData.Type GetNativeAirData(AirData airData)
        {
            if (airData == AirData.Dst)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.DstInfo;
            if (airData == AirData.LeapSecond)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.LeapSecond;
            if (airData == AirData.WatchSoft)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.WatchSoft;
            if (airData == AirData.Map)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.Map;
            if (airData == AirData.SonyFirm)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.SonyFirm;
            if (airData == AirData.DordarioFirm)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.DordarioFirm;
            if (airData == AirData.BLEFirm)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.BleFirm;
            if (airData == AirData.BatteryAlarm)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.BatteryAlarm;
            if (airData == AirData.SolarStateAlarm)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.SolarStateAlarm;
            if (airData == AirData.FloatingCoinAlarm)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.FloatingCoinAlarm;
            if (airData == AirData.MountingMarginAlarm)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.MountingMarginAlarm;
            if (airData == AirData.AlarmExtend)
                return Com.Dordario.Syrazo.Airdata.AirData.Type.AlarmExtend;

            // Both directions throw on the same unmapped values, so such a value fails at
            // whichever conversion sees it first rather than being passed on.
            throw new NotImplementedException("unknown AirData type: " + airData);
        }

        /// <summary>
        /// Translates the library's signed reason code. Only -1, -2, 1 and 2 are recognised; 0 and
        /// every other value give Unknown. Examples: 2 gives AirDataLargerThanWatchCanReceive and 3
        /// gives Unknown.
        /// </summary>
        public static AirDataCannotUpdatedReason GetAirDataCannotUpdatedReason(int reasonOnConvoy)
        {
            if (reasonOnConvoy == -1) return Native.AirDataCannotUpdatedReason.AirDataInvalid;
            if (reasonOnConvoy == -2) return Native.AirDataCannotUpdatedReason.IllegalState;
            if (reasonOnConvoy == 1) return Native.AirDataCannotUpdatedReason.AirDataAlreadyLatest;
            if (reasonOnConvoy == 2) return Native.AirDataCannotUpdatedReason.AirDataLargerThanWatchCanReceive;

            return Native.AirDataCannotUpdatedReason.Unknown;
        }

        /// <summary>
        /// Has the same layout as GetAirDataCannotUpdatedReason, but unrecognised codes fall back
        /// to NoTransmittableWatchData instead of an Unknown value. That is also the result for -1,
        /// so a caller cannot tell -1 apart from 0 or 7.
        /// </summary>
        public static WatchDataCannotTransmitReason GetWatchDataCannotTransmitReason(int reasonOnConvoy)
        {
            if (reasonOnConvoy == -1) return WatchDataCannotTransmitReason.NoTransmittableWatchData;
            if (reasonOnConvoy == -2) return WatchDataCannotTransmitReason.IllegalState;
            if (reasonOnConvoy == 1) return WatchDataCannotTransmitReason.NoTransmittableLogData;
            if (reasonOnConvoy == 2) return WatchDataCannotTransmitReason.NoTransmitterLogData;

            return WatchDataCannotTransmitReason.NoTransmittableWatchData;
        }

        /// <summary>
        /// Copies the calendar's field values one by one into a DateTime. Java calendar months are
        /// zero-based, hence the +1: a calendar set to March reports 2, which becomes month 3.
        /// Fields are read in the calendar's own time zone. The seven-integer DateTime constructor
        /// gives a Kind of Unspecified, so the zone or offset is not carried over.
        /// </summary>
        public static DateTime GetDateTime(Calendar calendar)
        {
            return new DateTime(
                calendar.Get(CalendarField.Year),
                calendar.Get(CalendarField.Month) + 1,
                calendar.Get(CalendarField.DayOfMonth),
                calendar.Get(CalendarField.HourOfDay),
                calendar.Get(CalendarField.Minute),
                calendar.Get(CalendarField.Second),
                calendar.Get(CalendarField.Millisecond));
        }

        /// <summary>
        /// The inverse of GetDateTime. The DateTime's wall-clock fields are written as they stand,
        /// and its Kind is ignored, into the calendar that TimeCorrectInfo.GetCommonCalendarUTC
        /// returns for 0L. Months are shifted down by one, so December (12) is stored as 11.
        /// </summary>
        public static Calendar GetCalendar(DateTime dateTime)
        {
            Calendar calendar = TimeCorrectInfo.GetCommonCalendarUTC(0L);
            calendar.Set(
                dateTime.Year,
                dateTime.Month - 1,
                dateTime.Day,
                dateTime.Hour,
                dateTime.Minute,
                dateTime.Second
                );
            // The six-argument Set leaves the millisecond field untouched, so it is set
            // separately. Without this line the fetched calendar's existing millisecond value
            // would remain. Ticks finer than a millisecond are dropped, because
            // DateTime.Millisecond holds only whole milliseconds.
            calendar.Set(CalendarField.Millisecond, dateTime.Millisecond);
            return calendar;
        }

        /// <summary>
        /// Only explicit On and Off map by name. Every other library setting falls through to Auto.
        /// </summary>
        public static CityConstants.DstSetting GetDstSetting(DSTSetting nativeDstSetting)
        {
            if (nativeDstSetting == DSTSetting.DstOn)
                return CityConstants.DstSetting.On;
            if (nativeDstSetting == DSTSetting.DstOff)
                return CityConstants.DstSetting.Off;

            return CityConstants.DstSetting.Auto;
        }

        /// <summary>
        /// Mirrors GetDstSetting: values other than On and Off, Auto included, give
        /// DSTSetting.Auto. The pair therefore round-trips for the three named settings; for
        /// example, native Auto becomes Auto and then native Auto again.
        /// </summary>
        public static DSTSetting GetNativeDstSetting(CityConstants.DstSetting dstSetting)
        {
            if (dstSetting == CityConstants.DstSetting.On)
                return DSTSetting.DstOn;
            if (dstSetting == CityConstants.DstSetting.Off)
                return DSTSetting.DstOff;

            return DSTSetting.Auto;
        }

        /// <summary>
        /// Nine library kinds map by name, some with different spellings: Cep to CEP, Course to
        /// CourseDataAndPOI, ExerciseQw5594 to ExerciseQW5594. An unmatched kind becomes
        /// LogAndPointMemory instead of failing, so it cannot be told apart from a real
        /// LogAndPointMemory kind.
        /// </summary>
        public static SyraZo.Native.WatchData GetWatchData(Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType nativeWatchData)
        {
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Split)
                return SyraZo.Native.WatchData.Split;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.SplitSingle)
                return SyraZo.Native.WatchData.SplitSingle;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.LapSingle)
                return SyraZo.Native.WatchData.LapSingle;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Exercise)
                return SyraZo.Native.WatchData.Exercise;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.LogAndPointMemory)
                return SyraZo.Native.WatchData.LogAndPointMemory;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Cep)
                return SyraZo.Native.WatchData.CEP;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Course)
                return SyraZo.Native.WatchData.CourseDataAndPOI;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.ExerciseQw5594)
                return SyraZo.Native.WatchData.ExerciseQW5594;
            if (nativeWatchData == Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Altitude)
                return SyraZo.Native.WatchData.Altitude;

            return SyraZo.Native.WatchData.LogAndPointMemory;
        }

        /// <summary>
        /// The reverse mapping, with a different fallback: an unlisted app value returns null, not
        /// LogAndPointMemory. A caller that passes the result on unchecked would hand the library a
        /// null.
        /// </summary>
        public static Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType GetNativeWatchData(SyraZo.Native.WatchData watchData)
        {
            if (watchData == SyraZo.Native.WatchData.Split)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Split;
            if (watchData == SyraZo.Native.WatchData.SplitSingle)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.SplitSingle;
            if (watchData == SyraZo.Native.WatchData.LapSingle)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.LapSingle;
            if (watchData == SyraZo.Native.WatchData.Exercise)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Exercise;
            if (watchData == SyraZo.Native.WatchData.LogAndPointMemory)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.LogAndPointMemory;
            if (watchData == SyraZo.Native.WatchData.CEP)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Cep;
            if (watchData == SyraZo.Native.WatchData.CourseDataAndPOI)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Course;
            if (watchData == SyraZo.Native.WatchData.ExerciseQW5594)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.ExerciseQw5594;
            if (watchData == SyraZo.Native.WatchData.Altitude)
                return Com.Dordario.Syrazo.Application.WatchDataManager.WatchDataType.Altitude;
            
            return null;
        }

        /// <summary>
        /// Reduces an Android location accuracy to the two-level app type. Only Coarse and Fine
        /// have cases. Any other value logs a warning under the tag SyraZo and is treated as Fine.
        /// </summary>
        public static AccuracyDroid GetAccuracy(Android.Locations.Accuracy nativeAccuracy)
        {
            switch (nativeAccuracy)
            {
                case Android.Locations.Accuracy.Coarse:
                    return AccuracyDroid.Coarse;
                case Android.Locations.Accuracy.Fine:
                    return AccuracyDroid.Fine;
                default:
                    // The warning records the unexpected value, but the caller still receives Fine
                    // and gets no other sign that nothing matched.
                    Log.Warn("SyraZo", "GetAccuracy no mapped. nativeAccuracy=" + nativeAccuracy);
                    return AccuracyDroid.Fine;
            }
        }

        /// <summary>
        /// The horizontal and vertical converters use the four Android.Locations.Accuracy levels
        /// High, Medium, Low and NoRequirement. Anything else logs a warning and defaults to High.
        /// </summary>
        public static HorizontalAccuracyDroid GetHorizontalAccuracy(Android.Locations.Accuracy nativeAccuracy)
        {
            switch (nativeAccuracy)
            {
                case Android.Locations.Accuracy.High:
                    return HorizontalAccuracyDroid.High;
                case Android.Locations.Accuracy.Medium:
                    return HorizontalAccuracyDroid.Medium;
                case Android.Locations.Accuracy.Low:
                    return HorizontalAccuracyDroid.Low;
                case Android.Locations.Accuracy.NoRequirement:
                    return HorizontalAccuracyDroid.NoRequirement;
                default:
                    Log.Warn("SyraZo", "GetHorizontalAccuracy no mapped. nativeAccuracy=" + nativeAccuracy);
                    return HorizontalAccuracyDroid.High;
            }
        }

        /// <summary>
        /// GetNativeAccuracy is overloaded on the parameter type, so the horizontal or vertical
        /// variant is chosen at compile time from the argument's type. Unlisted values log a
        /// warning and fall back to High, the same fallback as GetHorizontalAccuracy, so both
        /// directions agree.
        /// </summary>
        public static Android.Locations.Accuracy GetNativeAccuracy(HorizontalAccuracyDroid accuracy)
        {
            switch (accuracy)
            {
                case HorizontalAccuracyDroid.High:
                    return Android.Locations.Accuracy.High;
                case HorizontalAccuracyDroid.Medium:
                    return Android.Locations.Accuracy.Medium;
                case HorizontalAccuracyDroid.Low:
                    return Android.Locations.Accuracy.Low;
                case HorizontalAccuracyDroid.NoRequirement:
                    return Android.Locations.Accuracy.NoRequirement;
                default:
                    Log.Warn("SyraZo", "GetNativeAccuracy (Horizontal) no mapped. accuracy=" + accuracy);
                    return Android.Locations.Accuracy.High;
            }
        }

        /// <summary>
        /// Has the same shape as GetHorizontalAccuracy but returns the vertical enum. A level added
        /// to one of them needs the same change in the other and in both GetNativeAccuracy
        /// overloads.
        /// </summary>
        public static VerticalAccuracyDroid GetVerticalAccuracy(Android.Locations.Accuracy nativeAccuracy)
        {
            switch (nativeAccuracy)
            {
                case Android.Locations.Accuracy.High:
                    return VerticalAccuracyDroid.High;
                case Android.Locations.Accuracy.Medium:
                    return VerticalAccuracyDroid.Medium;
                case Android.Locations.Accuracy.Low:
                    return VerticalAccuracyDroid.Low;
                case Android.Locations.Accuracy.NoRequirement:
                    return VerticalAccuracyDroid.NoRequirement;
                default:
                    Log.Warn("SyraZo", "GetVerticalAccuracy no mapped. nativeAccuracy=" + nativeAccuracy);
                    return VerticalAccuracyDroid.High;
            }
        }

        /// <summary>
        /// The vertical overload. Each of the four listed levels round-trips with
        /// GetVerticalAccuracy; for example, NoRequirement becomes NoRequirement and then
        /// NoRequirement again.
        /// </summary>
        public static Android.Locations.Accuracy GetNativeAccuracy(VerticalAccuracyDroid accuracy)
        {
            switch (accuracy)
            {
                case VerticalAccuracyDroid.High:
                    return Android.Locations.Accuracy.High;
                case VerticalAccuracyDroid.Medium:
                    return Android.Locations.Accuracy.Medium;
                case VerticalAccuracyDroid.Low:
                    return Android.Locations.Accuracy.Low;
                case VerticalAccuracyDroid.NoRequirement:
                    return Android.Locations.Accuracy.NoRequirement;
                default:
                    Log.Warn("SyraZo", "GetNativeAccuracy (Vertical) no mapped. accuracy=" + accuracy);
                    return Android.Locations.Accuracy.High;
            }
        }

        /// <summary>
        /// Maps Android power requirement levels case by case; the order High, Low, Medium has no
        /// effect on the result. Any other value logs a warning and is treated as High.
        /// </summary>
        public static PowerRequirementDroid GetPowerRequirement(Android.Locations.Power nativePower)
        {
            switch (nativePower)
            {
                case Android.Locations.Power.High:
                    return PowerRequirementDroid.High;
                case Android.Locations.Power.Low:
                    return PowerRequirementDroid.Low;
                case Android.Locations.Power.Medium:
                    return PowerRequirementDroid.Medium;
                case Android.Locations.Power.NoRequirement:
                    return PowerRequirementDroid.NoRequirement;
                default:
                    Log.Warn("SyraZo", "GetPowerRequirement no mapped. nativePower=" + nativePower);
                    return PowerRequirementDroid.High;
            }
        }

        /// <summary>
        /// Also defaults to High with a warning. In either direction, a power level with no case
        /// becomes the highest level rather than causing an error.
        /// </summary>
        public static Android.Locations.Power GetNativePower(PowerRequirementDroid powerRequirement)
        {
            switch (powerRequirement)
            {
                case PowerRequirementDroid.High:
                    return Android.Locations.Power.High;
                case PowerRequirementDroid.Low:
                    return Android.Locations.Power.Low;
                case PowerRequirementDroid.Medium:
                    return Android.Locations.Power.Medium;
                case PowerRequirementDroid.NoRequirement:
                    return Android.Locations.Power.NoRequirement;
                default:
                    Log.Warn("SyraZo", "GetNativePower no mapped. powerRequirement=" + powerRequirement);
                    return Android.Locations.Power.High;
            }
        }

        /// <summary>
        /// Four library country types map by name. Anything else, CountryType.Unknown included,
        /// returns CountryCode.Unknown.
        /// </summary>
        public static CountryCode GetCountryCode(CountryType nativeCountryCode)
        {
            if (nativeCountryCode == CountryType.Cn)
                return CountryCode.CN;
            if (nativeCountryCode == CountryType.Tw)
                return CountryCode.TW;
            if (nativeCountryCode == CountryType.Kr)
                return CountryCode.KR;
            if (nativeCountryCode == CountryType.Oth)
                return CountryCode.OTH;
            return CountryCode.Unknown;
        }

        /// <summary>
        /// The switch has no default, so an unmatched code leaves it and reaches the final return.
        /// Examples: KR becomes Kr, which GetCountryCode turns back into KR. CountryCode.Unknown
        /// becomes CountryType.Unknown, which also comes back as CountryCode.Unknown.
        /// </summary>
        public static CountryType GetNativeCountryCode(CountryCode countryCode)
        {
            switch (countryCode)
            {
                case CountryCode.CN:
                    return CountryType.Cn;
                case CountryCode.TW:
                    return CountryType.Tw;
                case CountryCode.KR:
                    return CountryType.Kr;
                case CountryCode.OTH:
                    return CountryType.Oth;
            }

            return CountryType.Unknown;
        }
    }
}
