/*
 * Gives shared code a paired watch's daily status history and the per-watch flag for updating it,
 * finding each watch by identifier through ServiceWrapper. Every method does nothing, or returns
 * an empty list or false, unless the watch is found and paired. The history is read from the app
 * database and converted into DigitalAttentionData records.
 */
using System.Collections.Generic;
using Com.Dordario.Syrazo.Analytics;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Gts;
using Com.Dordario.Syrazo.Util;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidDigitalAttention))]
namespace SyraZo.Droid
{
    public class AndroidDigitalAttention : IDigitalAttention
    {
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        /// <summary>
        /// Covers the last 30 dates including today: the UTC calendar is moved back 29 days, so if
        /// today is the 30th the range starts on the 1st.
        /// </summary>
        public List<DigitalAttentionData> GetDigitalAttention30DaysData(string identifier)
        {
            var list = new List<DigitalAttentionData>();
            
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null && watchInfo.IsPaired)
            {
                var now = TimeCorrectInfo.Instance.CurrentTimeMillis();
                var calendar = TimeCorrectInfo.GetCommonCalendarUTC(now);
                var nowDate = WatchInfo.StatusInfo.GetDateFromTime(calendar.TimeInMillis);
                calendar.Add(Java.Util.CalendarField.DayOfMonth, -29);
                var pastDate = WatchInfo.StatusInfo.GetDateFromTime(calendar.TimeInMillis);

                SyraZoDBHelper db = Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper;
                foreach (var status in db.GetWatchStatusList(watchInfo.Device, pastDate, nowDate))
                {
                    var handTypes = new List<HandType>();
                    // AutoHandSetHands is a bit mask: bit 0 is HomeTimeHour12, bit 1
                    // HomeTimeMinute and bit 2 HomeTimeSecond; e.g. 5 (binary 101) gives Hour12
                    // and Second, and higher bits are ignored.
                    if ((status.AutoHandSetHands & (1 << 0)) != 0)
                    {
                        handTypes.Add(HandType.HomeTimeHour12);
                    }
                    if ((status.AutoHandSetHands & (1 << 1)) != 0)
                    {
                        handTypes.Add(HandType.HomeTimeMinute);
                    }
                    if ((status.AutoHandSetHands & (1 << 2)) != 0)
                    {
                        handTypes.Add(HandType.HomeTimeSecond);
                    }
                    
                    list.Add(new DigitalAttentionData
                    {
                        BatteryPeak = status.BatteryPeak,
                        SelfCharge = status.ChargePowerDa,
                        SleepInMinute = status.SleepTime,
                        GpsTimePlaceGetCount = status.GpsTimePlaceGetCount,
                        Date = status.Date,
                        AutoHandSetHands = handTypes
                    });

                    Log.Debug("SyraZo", "Digital attention status:" + status);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns false without loading anything when the watch is unknown or unpaired; otherwise
        /// it returns the loader's own result.
        /// </summary>
        public bool ReplaceTestData(string identifier)
        {
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null && watchInfo.IsPaired)
            {
                return DigitalAttentionTestDataLoader.Load(mServiceWrapper.Service, watchInfo.Device);
            }

            return false;
        }

        public bool IsEnableUpdateData(string identifier)
        {
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null && watchInfo.IsPaired)
            {
                return watchInfo.EnableUpdateDigitalAttentionData;
            }

            return false;
        }

        /// <summary>
        /// The flag is changed on the watch info object and then passed to the service's
        /// SaveWatchInfo; an unknown or unpaired watch is left untouched.
        /// </summary>
        public void SetEnableUpdateData(string identifier, bool enable)
        {
            var watchInfo = mServiceWrapper.GetWatchInfo(identifier);
            if (watchInfo != null && watchInfo.IsPaired)
            {
                watchInfo.EnableUpdateDigitalAttentionData = enable;
                mServiceWrapper.Service.SaveWatchInfo(watchInfo);
            }
        }
    }
}
