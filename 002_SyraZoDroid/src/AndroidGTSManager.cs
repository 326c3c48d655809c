/*
 * Bridges the native time-sync service to shared code: it toggles global time sync and its test
 * mode, builds a diagnostic text dump, and relays native time and time-zone notifications as
 * shared events. The constructor subscribes to ServiceWrapper's GTS-updated and time-zone-changed
 * events, and the handlers re-raise them as OnTimeUpdated and OnTimeZoneChanged with converted
 * arguments. Both events start with empty delegates, so raising them needs no null check.
 */
using System;
using System.Text;
using Com.Dordario.Syrazo.Ble.Common;
using Com.Dordario.Syrazo.Util;
using Com.Dordario.Syrazo.Airdata.Dstinfo;
using Com.Dordario.Syrazo.Application;
using Com.Dordario.Syrazo.Firebase;
using Com.Dordario.Syrazo.Gts;
using SyraZo.Native;

[assembly: Xamarin.Forms.Dependency(typeof(SyraZo.Droid.AndroidGTSManager))]
namespace SyraZo.Droid
{
    public class AndroidGTSManager : IGTSManager
    {
        public bool Enabled
        {
            get
            {
                return SyraZoPrefs.IsGlobalTimeSyncEnabled(mServiceWrapper.Service);
            }
            // Writes the preference and then passes the same value to the running service, so the
            // stored setting and the service state are changed together.
            set
            {
                SyraZoPrefs.SetGlobalTimeSyncEnabled(mServiceWrapper.Service, value);
                mServiceWrapper.Service.SetGlobalTimeSyncEnabled(value);
            }
        }

        public bool EnabledTestMode
        {
            get
            {
                return SyraZoPrefs.IsGlobalTimeSyncTestEnabled(mServiceWrapper.Service);
            }
            set
            {
                SyraZoPrefs.SetGlobalTimeSyncTestEnabled(mServiceWrapper.Service, value);
                mServiceWrapper.Service.SetGlobalTimeSyncTestEnabled(value);
            }
        }

        public bool EnabledLocationNotification
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Each read queries the database and the Firebase values again and rebuilds the text: the
        /// time-correction dump, five accurate-time collection settings, a count, then one line per
        /// log giving its id, its current time and that time's milliseconds in parentheses.
        /// </summary>
        public string DumpLogs
        {
            get
            {
                SyraZoDBHelper db = Com.Dordario.Syrazo.Application.SyraZo.Instance.DBHelper;
                Firebase firebase = Com.Dordario.Syrazo.Application.SyraZo.Instance.Firebase;
                
                var logInfoList = db.AccurateTimeCollectLogList;
                var enabled = firebase.GetBoolean("accurate_time_collect_enabled");
                var delay = firebase.GetLong("accurate_time_collect_delay");
                var holdTime = firebase.GetLong("accurate_time_collect_hold");
                var period = firebase.GetLong("accurate_time_collect_period");
                var sendTime = firebase.GetLong("accurate_time_collect_send");

                var builder = new StringBuilder();
                builder.Append(TimeCorrectInfo.Instance.DumpText).Append(Environment.NewLine);
                builder.Append("--- Accurate Time Logs ---").Append(Environment.NewLine);
                builder.Append("Enabled=").Append(enabled).Append(Environment.NewLine);
                builder.Append("Delay=").Append(delay).Append(Environment.NewLine);
                builder.Append("Hold=").Append(holdTime).Append(Environment.NewLine);
                builder.Append("Period=").Append(period).Append(Environment.NewLine);
                builder.Append("Send=").Append(sendTime).Append(Environment.NewLine);
                // The leading \n after the previous line's NewLine leaves a blank line before the
                // count.
                builder.Append("\nCount=").Append(logInfoList.Count).Append(Environment.NewLine);
                foreach (var log in logInfoList)
                {
                    builder.Append(log.MId);
                    builder.Append("> ");
                    builder.Append(log.MGtsCurrentTime);
                    builder.Append("(");
                    builder.Append(log.MGtsCurrentTimeMillis);
                    builder.Append(")");
                    builder.Append(Environment.NewLine);
                }

                return builder.ToString();
            }
        }

        public event EventHandler OnTimeUpdated = delegate {};
        public event EventHandler<OnTimeZoneChangedEventArgs> OnTimeZoneChanged = delegate {};
        
        private readonly ServiceWrapper mServiceWrapper = ServiceWrapper.Instance;

        /// <summary>
        /// Subscribing here means the wrapper holds a reference to this instance through these
        /// handlers for as long as they stay attached.
        /// </summary>
        public AndroidGTSManager()
        {
            mServiceWrapper.OnGtsUpdatedEvent += OnGtsUpdated;
            mServiceWrapper.OnAppTimeZoneChangedEvent += OnAppTimeZoneChanged;
        }
        
        public void StartUpdate()
        {
            mServiceWrapper.Service.RequestUpdateTimeCorrectInfoForDemoMode();
        }

        /// <summary>
        /// The isUpdated flag is only logged; OnTimeUpdated fires with null arguments whether or
        /// not anything changed.
        /// </summary>
        public void OnGtsUpdated(bool isUpdated)
        {
            Log.Debug("SyraZo", "OnGtsUpdated() updated=" + isUpdated);
            OnTimeUpdated(this, null);
        }

        /// <summary>
        /// Converts the native change type and casts the city number to uint for the shared event
        /// arguments.
        /// </summary>
        public void OnAppTimeZoneChanged(OnExtraBleEventListenerChangeTimeZoneType type, CityInfo cityInfo)
        {
            var cityNo = (uint) cityInfo.CityNo;
            Log.Debug("SyraZo", "OnAppTimeZoneChanged() type=" + type + ", cityNo=" + cityNo);
            OnTimeZoneChanged(this, new OnTimeZoneChangedEventArgs
            {
                Type = GetChangeType(type),
                CityNo = cityNo
            });
        }

        /// <summary>
        /// ChangeCity and ChangeUnknown map by name; any other native value becomes Change.
        /// </summary>
        private static ChangeTimeZoneType GetChangeType(OnExtraBleEventListenerChangeTimeZoneType nativeType)
        {
            if (nativeType == OnExtraBleEventListenerChangeTimeZoneType.ChangeCity)
            {
                return ChangeTimeZoneType.ChangeCity;
            }
            if (nativeType == OnExtraBleEventListenerChangeTimeZoneType.ChangeUnknown)
            {
                return ChangeTimeZoneType.ChangeUnknown;
            }
            return ChangeTimeZoneType.Change;
        }
    }
}
