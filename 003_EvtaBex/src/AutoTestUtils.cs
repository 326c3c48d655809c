/*
 * Drives automated tests by putting the SyraZo library into AutoTest running mode and injecting
 * simulated events through the BLE manager's auto-test interface: watch discovery, connection
 * state changes, BLE on/off, GATT results, battery level and time adjustment histories. Serial
 * authentication and digital attention results are set the same way on PPLAuthenticate and
 * DigitalAttention. A few query helpers report BLE state, culture and running mode, and another
 * cycles the UI culture. Every model string passes through GetWatchModel, and unknown names fall
 * back to OCW_G2000. Some methods set the running mode themselves and others leave the current
 * mode as it is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SyraZo;
using SyraZo.Native;
using Xamarin.Forms;

namespace EvtaBex
{
    public class AutoTestUtils
    {
        /// <summary>
        /// Fixed en-US culture, so the generated history strings use English month abbreviations
        /// whatever the device culture is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");
        /// <summary>
        /// Shared watch id used instead of the caller's watchId when unregister is true, so the
        /// reported virtual watch differs from the one registered under watchId.
        /// </summary>
        private static string Identifier = "AutoTestDefaultWatch";

        /// <summary>
        /// Like every setter here, this returns an empty string; only AutoTest_BleStatus,
        /// AutoTest_CultureInfo and AutoTest_RunningMode return data.
        /// </summary>
        public static string AutoTest_SetRunningMode(string watchModel)
        {
            Library.Instance.SetRunningMode(RunningMode.AutoTest, GetWatchModel(watchModel));
            return string.Empty;
        }

        public static string AutoTest_ResetRunningMode()
        {
            Library.Instance.ResetRunningMode();
            return string.Empty;
        }

        public static string AutoTest_RegisteredWatch(string watchModel, string watchId)
        {
            // Only adds the watch to the registered list; no event is raised.
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            bleManager.AutoTest_AddRegisteredWatch(watchId, GetWatchModel(watchModel));

            return string.Empty;
        }

        public static string AutoTest_OnNewWatchFound(string watchModel, string watchId)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            // The discovery event carries a list holding exactly this one virtual watch.
            IWatch watch = bleManager.AutoTest_GetVirtualWatch(watchId, GetWatchModel(watchModel));
            WatchDiscoveredEventArgs watchDisvoeredEventArgs = new WatchDiscoveredEventArgs();
            watchDisvoeredEventArgs.Watches = new List<IWatch>();
            watchDisvoeredEventArgs.Watches.Add(watch);
            bleManager.AutoTest_Invoke_OnWatchDiscovered(watchDisvoeredEventArgs);

            return string.Empty;
        }

        /**
	 * Sets the running mode to auto test and reports a new watch connection.
	 *
	 * @param registered will be valid only when succeed = false.
	 */

        public static string AutoTest_ConnectNewWatch(string watchModel, string watchId, bool succeed = true, bool registered = true)
        {
            // The running mode is switched to AutoTest with this model before the connection event
            // is raised.
            SyraZo.WatchConstants.WatchModel wm = GetWatchModel(watchModel);
            Library.Instance.SetRunningMode(RunningMode.AutoTest, wm);

            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            IWatch watch = bleManager.AutoTest_GetVirtualWatch(watchId, wm);
            ConnectionStateUpdateEventArgs csuea = new ConnectionStateUpdateEventArgs();
            // Success reports Connected/NewConnect and registers nothing; failure reports
            // Disconnected/Unknown, with the optional registration done first.
            if (succeed)
            {
                csuea.ConnectionState = ConnectionState.Connected;
                csuea.KindOfConnection = KindOfConnection.NewConnect;
            }
            else
            {
                // Registering before the event means the watch is already in the registered list
                // when the Disconnected event is raised.
                if (registered)
                {
                    // registered
                    bleManager.AutoTest_AddRegisteredWatch(watch.Identifier, watch.WatchModel);
                }
                csuea.ConnectionState = ConnectionState.Disconnected;
                csuea.KindOfConnection = KindOfConnection.Unknown;
            }
            csuea.Watch = watch;
            bleManager.AutoTest_Invoke_OnConnectionStateUpdated(csuea);

            return string.Empty;
        }

        /**
	 * @param unregister Whether the watch should be a unregistered watch.
	 */

        public static string AutoTest_ConnectingWatch(string watchModel, string watchId, bool unregister = false)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            SyraZo.WatchConstants.WatchModel wm = GetWatchModel(watchModel);
            // With unregister true, the Connecting event carries the virtual watch for the shared
            // Identifier, yet the registration that follows still uses watchId.
            IWatch watch = unregister ? bleManager.AutoTest_GetVirtualWatch(Identifier, wm) : bleManager.AutoTest_GetVirtualWatch(watchId, wm);

            bleManager.AutoTest_AddRegisteredWatch(watchId, wm);

            ConnectionStateUpdateEventArgs csuea = new ConnectionStateUpdateEventArgs();
            csuea.ConnectionState = ConnectionState.Connecting;
            csuea.KindOfConnection = KindOfConnection.Unknown;
            csuea.Watch = watch;
            bleManager.AutoTest_Invoke_OnConnectionStateUpdated(csuea);

            // Unlike AutoTest_ConnectNewWatch, the mode is set after the Connecting event is
            // raised, and it takes the model from the virtual watch.
            Library.Instance.SetRunningMode(RunningMode.AutoTest, watch.WatchModel);

            return string.Empty;
        }

        /**
	 * @param unregister Whether the watch should be a unregistered watch.
	 * @param waiting Seconds to wait before the connection state is reported.
	 */

        public static string AutoTest_ConnectedWatch(string watchModel, string watchId, bool succeed = true, bool unregister = false, int waiting = 3)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            SyraZo.WatchConstants.WatchModel wm = GetWatchModel(watchModel);
            IWatch watch = unregister ? bleManager.AutoTest_GetVirtualWatch(Identifier, wm) : bleManager.AutoTest_GetVirtualWatch(watchId, wm);

            // The mode changes at once, while the connection event follows only after the delay.
            Library.Instance.SetRunningMode(RunningMode.AutoTest, watch.WatchModel);

            // The callback returns false, so it fires once after waiting seconds (3 by default).
            // The method itself returns before the event is raised.
            Device.StartTimer(TimeSpan.FromSeconds(waiting), () =>
            {
                ConnectionStateUpdateEventArgs csuea = new ConnectionStateUpdateEventArgs();
                if (succeed)
                {
                    /* Already connect watch */
                    csuea.ConnectionState = ConnectionState.Connected;
                    // Success is reported as a Reconnect rather than a NewConnect.
                    csuea.KindOfConnection = KindOfConnection.Reconnect;
                }
                else
                {
                    /* Connect fail */
                    csuea.ConnectionState = ConnectionState.Disconnected;
                    csuea.KindOfConnection = KindOfConnection.Unknown;
                }
                csuea.Watch = watch;
                bleManager.AutoTest_Invoke_OnConnectionStateUpdated(csuea);

                return false;
            });

            return string.Empty;
        }

        public static string AutoTest_OnNewWatchNotFound()
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            // An empty watch list in the discovery event is how "no watch found" is simulated.
            WatchDiscoveredEventArgs watchDisvoeredEventArgs = new WatchDiscoveredEventArgs();
            watchDisvoeredEventArgs.Watches = new List<IWatch>();
            bleManager.AutoTest_Invoke_OnWatchDiscovered(watchDisvoeredEventArgs);

            return string.Empty;
        }

        public static string AutoTest_DisconnectWatch(string watchModel, string watchId)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            ConnectionStateUpdateEventArgs csuea = new ConnectionStateUpdateEventArgs();
            csuea.ConnectionState = ConnectionState.Disconnected;
            csuea.KindOfConnection = KindOfConnection.Unknown;
            // A virtual watch is looked up by id and model for the Disconnected event; no running
            // mode is set here.
            csuea.Watch = bleManager.AutoTest_GetVirtualWatch(watchId, GetWatchModel(watchModel));
            bleManager.AutoTest_Invoke_OnConnectionStateUpdated(csuea);

            return string.Empty;
        }

        public static string AutoTest_ManualSynchroTime(string watchModel, string watchId)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            IWatch watch = bleManager.AutoTest_GetVirtualWatch(watchId, GetWatchModel(watchModel));
            ConnectionStateUpdateEventArgs csuea = new ConnectionStateUpdateEventArgs();
            csuea.ConnectionState = ConnectionState.Connected;
            // Connected with AutoTimeConnect, where AutoTest_AutoSynchroTime uses GetTimeConnect
            // with otherwise the same steps.
            csuea.KindOfConnection = KindOfConnection.AutoTimeConnect;
            csuea.Watch = watch;
            bleManager.AutoTest_Invoke_OnConnectionStateUpdated(csuea);

            return string.Empty;
        }

        public static string AutoTest_AutoSynchroTime(string watchModel, string watchId)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            IWatch watch = bleManager.AutoTest_GetVirtualWatch(watchId, GetWatchModel(watchModel));
            ConnectionStateUpdateEventArgs csuea = new ConnectionStateUpdateEventArgs();
            csuea.ConnectionState = ConnectionState.Connected;
            csuea.KindOfConnection = KindOfConnection.GetTimeConnect;
            csuea.Watch = watch;
            bleManager.AutoTest_Invoke_OnConnectionStateUpdated(csuea);

            return string.Empty;
        }

        public static string AutoTest_WriteSettingsFailed()
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            SyraZo.WatchConstants.GattResult result = SyraZo.WatchConstants.GattResult.Failed;

            // Applies the same GATT result, Failed here, to all results on the watch currently
            // connecting.
            bleManager.AutoTest_SetAllGattResultOnCurrentConnectingWatch(result);

            return string.Empty;
        }

        public static string AutoTest_WriteSettingsMovingHand()
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            SyraZo.WatchConstants.GattResult result = SyraZo.WatchConstants.GattResult.MovingHand;

            // Same as AutoTest_WriteSettingsFailed but with the MovingHand result.
            bleManager.AutoTest_SetAllGattResultOnCurrentConnectingWatch(result);

            return string.Empty;
        }

        /**
	 * @param count Number of history entries, 3 when less than 1.
	 */

        public static string AutoTest_SetTimeAdjustmentHistoriesOnCurrentConnectingWatch(int count = 3)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            var timeAdjustmentHistories = new List<string>();
            // Zero or negative counts become 3, so 0 and -5 both give three entries.
            if (count < 1)
            {
                count = 3;
            }
            DateTime dt = new DateTime(DateTime.Now.Ticks);
            // Each step goes back a further day and 7 minutes, so the list runs newest first. For
            // count 3 the entries are now minus 1 d 7 min, minus 2 d 14 min and minus 3 d 21 min.
            for (int i = 0; i < count; i++)
            {
                dt = dt.AddDays(-1);
                dt = dt.AddMinutes(-7);
                timeAdjustmentHistories.Add(dt.ToString("MMM. dd, yyyy H:mm ss", CULTUREINFO_US));
            }

            bleManager.AutoTest_SetTimeAdjustmentHistoriesOnCurrentConnectingWatch(timeAdjustmentHistories);

            return string.Empty;
        }

        /**
	 * @param watchModel Watch model, default OCW_G2000.
	 */

        public static string AutoTest_SetSerialInfo(string watchModel, string watchId, string serialNo, bool succeed = true, bool networkErr = false)
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            PPLSerialStatus status = PPLSerialStatus.Success;
            // On failure the serial is blanked and networkErr picks Incomplete over Failed. On
            // success networkErr has no effect and the status stays Success.
            if (!succeed)
            {
                serialNo = "";
                if (networkErr)
                {
                    status = PPLSerialStatus.Incomplete;
                }
                else
                {
                    status = PPLSerialStatus.Failed;
                }
            }

            PPLAuthenticate pplAuthenticate = PPLAuthenticate.Instance;
            // The serial and status are stored on PPLAuthenticate keyed by watchId, not on the BLE
            // manager.
            pplAuthenticate.AutoTest_SetSerialAndStatus(watchId, serialNo, status);

            return string.Empty;
        }

        public static string AutoTest_SetCheckBatteryResult(bool showSupportCenter = true)
        {
            DigitalAttentionResult result = new DigitalAttentionResult();
            // ChargeWarning is always included, and SupportCenter only when showSupportCenter is
            // true. AutoTest_SetCheckSolarCellResult builds the same set.
            result.DisplayTypeSet.Add(DigitalAttentionDisplayType.ChargeWarning);
            if (showSupportCenter)
            {
                result.DisplayTypeSet.Add(DigitalAttentionDisplayType.SupportCenter);
            }

            DigitalAttention.AutoTest_SetCheckBatteryResult(result);

            return string.Empty;
        }

        public static string AutoTest_SetCheckSolarCellResult(bool showSupportCenter = true)
        {
            DigitalAttentionResult result = new DigitalAttentionResult();
            result.DisplayTypeSet.Add(DigitalAttentionDisplayType.ChargeWarning);
            if (showSupportCenter)
            {
                result.DisplayTypeSet.Add(DigitalAttentionDisplayType.SupportCenter);
            }

            DigitalAttention.AutoTest_SetCheckSolarCellResult(result);

            return string.Empty;
        }

        public static string AutoTest_SetCheckMagneticFieldResult()
        {
            DigitalAttentionResult result = new DigitalAttentionResult();
            // The magnetic field result holds only MagneticField, with no SupportCenter option.
            result.DisplayTypeSet.Add(DigitalAttentionDisplayType.MagneticField);

            DigitalAttention.AutoTest_SetCheckMagneticFieldResult(result);

            return string.Empty;
        }

        /**
	 * @param batteryLevelValue Battery level.
	 */

        public static string AutoTest_SetBatteryLevelOnCurrentConnectingWatch(int batteryLevelValue)
        {
            SyraZo.WatchConstants.BatteryLevel batteryLevel = SyraZo.WatchConstants.BatteryLevel.Unknown;
            // Integers that match none of the listed levels leave batteryLevel at Unknown, so an
            // out-of-range value reports Unknown.
            switch (batteryLevelValue)
            {
                case (int)SyraZo.WatchConstants.BatteryLevel.Level1:
                    batteryLevel = SyraZo.WatchConstants.BatteryLevel.Level1;
                    break;
                case (int)SyraZo.WatchConstants.BatteryLevel.Level2:
                    batteryLevel = SyraZo.WatchConstants.BatteryLevel.Level2;
                    break;
                case (int)SyraZo.WatchConstants.BatteryLevel.Level3:
                    batteryLevel = SyraZo.WatchConstants.BatteryLevel.Level3;
                    break;
                case (int)SyraZo.WatchConstants.BatteryLevel.Level4:
                    batteryLevel = SyraZo.WatchConstants.BatteryLevel.Level4;
                    break;
                case (int)SyraZo.WatchConstants.BatteryLevel.Level5:
                    batteryLevel = SyraZo.WatchConstants.BatteryLevel.Level5;
                    break;
                case (int)SyraZo.WatchConstants.BatteryLevel.Level5ChargeTry:
                    batteryLevel = SyraZo.WatchConstants.BatteryLevel.Level5ChargeTry;
                    break;
                case (int)SyraZo.WatchConstants.BatteryLevel.Level5ChargeNow:
                    batteryLevel = SyraZo.WatchConstants.BatteryLevel.Level5ChargeNow;
                    break;
            }

            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();
            bleManager.AutoTest_SetBatteryLevelOnCurrentConnectingWatch(batteryLevel);

            return string.Empty;
        }

        /**
	 * Check whether the BLE is on.
	 */

        public static string AutoTest_BleStatus()
        {
            // Gives "True" or "False" from bool.ToString, and "True" only when the state is
            // Enable.
            return (BLEManager.Instance.BLEManagerState == BLEManagerState.Enable).ToString();
        }

        /**
	 * Set the BLE off.
	 */

        public static string AutoTest_BleOff()
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            BLEManagerStateUpdateEventArgs su = new BLEManagerStateUpdateEventArgs();
            su.BLEManagerState = BLEManagerState.Disable;
            // Simulates the BLE adapter being turned off by raising a state update with Disable.
            bleManager.AutoTest_Invoke_OnBLEManagerStateUpdated(su);

            return string.Empty;
        }

        /**
	  * Set the BLE on.
	  */

        public static string AutoTest_BleOn()
        {
            BLEManagerForAutoTest bleManager = BLEManager.Instance.AutoTest_GetBLEManagerForAutoTest();

            BLEManagerStateUpdateEventArgs su = new BLEManagerStateUpdateEventArgs();
            su.BLEManagerState = BLEManagerState.Enable;
            bleManager.AutoTest_Invoke_OnBLEManagerStateUpdated(su);

            return string.Empty;
        }

        public static string AutoTest_CultureInfo()
        {
            // Returns the culture name from the ILocalize dependency service, not from
            // CultureInfo.CurrentUICulture.
            return DependencyService.Get<ILocalize>().GetCurrentCultureInfo().Name;
        }

        public static string AutoTest_SetCultureInfo(string cultureName)
        {
            // The name is passed through unchanged to ILocalize.
            DependencyService.Get<ILocalize>().SetCurrentCultureInfo(cultureName);

            return string.Empty;
        }

        public static string AutoTest_SetNextCultureInfo()
        {
            // Reads CurrentUICulture and moves one step along the cycle ar → de → es → fr → it →
            // ja → ko → pt-BR → en → ru → zh-Hans → zh-Hant → ar. Matching is by prefix, so
            // "en-US" moves to "ru" and any "pt" culture moves to "en". A culture matching no
            // prefix is left unchanged.
            string lang = System.Globalization.CultureInfo.CurrentUICulture.Name;
            if (lang.StartsWith("ar"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("de");
            }
            else if (lang.StartsWith("de"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("es");
            }
            else if (lang.StartsWith("es"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("fr");
            }
            else if (lang.StartsWith("fr"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("it");
            }
            else if (lang.StartsWith("it"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("ja");
            }
            else if (lang.StartsWith("ja"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("ko");
            }
            else if (lang.StartsWith("ko"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("pt-BR");
            }
            else if (lang.StartsWith("pt"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("en");
            }
            else if (lang.StartsWith("en"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("ru");
            }
            else if (lang.StartsWith("ru"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("zh-Hans");
            }
            else if (lang.StartsWith("zh-Hans"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("zh-Hant");
            }
            else if (lang.StartsWith("zh-Hant"))
            {
                DependencyService.Get<ILocalize>().SetCurrentCultureInfo("ar");
            }
            return String.Empty;
        }

        public static string AutoTest_RunningMode()
        {
            // Gives the enum member name of the current running mode.
            return Library.Instance.RunningMode.ToString();
        }

        private static SyraZo.WatchConstants.WatchModel GetWatchModel(string aWatchModel)
        {
            // Matching is exact and case-sensitive. Any other string, null included, goes to the
            // default OCW_G2000.
            switch (aWatchModel)
            {
                case "OCW_G2000":
                    return SyraZo.WatchConstants.WatchModel.OCW_G2000;
                case "OCW_S4000":
                    return SyraZo.WatchConstants.WatchModel.OCW_S4000;
                case "OCW_T3000":
                    return SyraZo.WatchConstants.WatchModel.OCW_T3000;
                case "OCW_T200":
                    return SyraZo.WatchConstants.WatchModel.OCW_T200;
                case "OCW_S5000":
                    return SyraZo.WatchConstants.WatchModel.OCW_S5000;
                default:
                    return SyraZo.WatchConstants.WatchModel.OCW_G2000;
            }
        }
    }
}
