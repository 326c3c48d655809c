/*
 * Simulates a connected watch entirely in memory, so the app can run without a BLE device. The
 * constructor fills the home and world cities, per-target byte buffers, and per-unit reminder and
 * countdown-alarm buffers with sample values chosen by watch model. Reads, writes and CCC changes
 * are answered later: RunBLETask waits a fixed delay, then runs the work on the Xamarin.Forms main
 * thread. There the stored bytes are read or replaced, and OnUpdatedResponse, OnWriteResponse or
 * OnWriteCCCResponse fires with GattResultForCallback as its result. A hand-set write can trigger
 * a later notification, and a mode-customize write can switch off the stored alarms.
 */
using System;
using System.Collections.Generic;

using SyraZo.Native;

using Xamarin.Forms;

namespace SyraZo.Internal
{
	/// <summary>
	/// Stands in for ConnectingWatch. Targets it does not simulate throw NotImplementedException at
	/// once on the caller's thread; they never produce an error callback.
	/// </summary>
	internal class VirtualConnectingWatch : ConnectingWatch
	{
		/// <summary>
		/// Milliseconds passed to Task.Delay before ordinary read, write and CCC responses. City
		/// writes wait WriteCityDelay instead. The hand-set follow-up waits HandSetDelay on top of
		/// the write's own delay, so a hand-set result arrives about 3500 ms after the write call.
		/// </summary>
		private const int BLEDelay = 500;
		private const int WriteCityDelay = 2000;
		private const int HandSetDelay = 3000;

		// ここから仮想用データ
		private const uint DefaultWTCity1No = 202;	// TOKYO
		private const uint DefaultWTCity2No = 160;  // PARIS
		private const uint DefaultWTCity3No = 220;  // NEW YORK
		private const uint DefaultWTCity4No = 122;  // BANGKOK
		private const uint DefaultWTCity5No = 281;  // SYDNEY

		/// <summary>
		/// Targets whose notifications are enabled; only HandSetSetting is ever added. Each enable
		/// appends an entry and each disable removes one. So after two enables and one disable, the
		/// target still counts as enabled.
		/// </summary>
		private readonly List<WatchConstants.GattTarget> mEnabledCCCTargetList = new List<WatchConstants.GattTarget>();

		private readonly string mIdentifier;
		private readonly WatchConstants.WatchModel mWatchModel;
		private readonly string mModelName;
		/// <summary>
		/// Home city. WriteSwapHTWTCity swaps it by reference with one of the five world cities,
		/// and WriteHTCityDstSetting changes its DstSetting in place.
		/// </summary>
		private City mHTCity;
		private WT5CityInfo mWT5CityInfo;
		/// <summary>
		/// Raw bytes for each non-unit target. The constructor fixes its set of keys: writes only
		/// replace existing keys, and reads or writes of any other target throw.
		/// </summary>
		private Dictionary<WatchConstants.GattTarget, byte[]> mCharacteristicValue;
		/// <summary>
		/// Per-unit buffers keyed by unit numbers 1 to 5 and filled in the constructor. As with
		/// mCharacteristicValue, writes only replace existing units and never add new ones.
		/// </summary>
		private Dictionary<int, byte[]> mReminderNameValue;
		private Dictionary<int, byte[]> mReminderSettingValue;
		private Dictionary<int, byte[]> mCountDownAlarmNameValue;
		private Dictionary<int, byte[]> mCountDownAlarmSettingValue;

		public override string Identifier => mIdentifier;

		public override WatchConstants.WatchModel WatchModel => mWatchModel;

		public override string ModelName => mModelName;

		public override string NickName { get; set; }

		public override ConnectionState ConnectionState => ConnectionStateImpl;

		/// <summary>
		/// The city getters hand out clones, so callers cannot change the stored cities. The
		/// CityTimeInfo getters below return the stored city's own CityTimeInfo value.
		/// </summary>
		public override City HTCity => mHTCity.Clone;

		public override City WTCity => mWT5CityInfo.WTCity1.Clone;

		public override WT5CityInfo WT5CityInfo
		{
			get
			{
				return new WT5CityInfo
				{
					WTCity1 = mWT5CityInfo.WTCity1.Clone,
					WTCity2 = mWT5CityInfo.WTCity2.Clone,
					WTCity3 = mWT5CityInfo.WTCity3.Clone,
					WTCity4 = mWT5CityInfo.WTCity4.Clone,
					WTCity5 = mWT5CityInfo.WTCity5.Clone
				};
			}
		}

		public override CityTimeInfo HTCityTimeInfo => mHTCity.CityTimeInfo;

		public override CityTimeInfo WTCityTimeInfo => mWT5CityInfo.WTCity1.CityTimeInfo;

		public override WatchConstants.BatteryLevel BatteryLevel => BatteryLevelImpl;

		/// <summary>
		/// Returns a new list on each call, so adding to the result does not change
		/// TimeAdjustmentHistoriesImpl.
		/// </summary>
		public override List<string> TimeAdjustmentHistories => new List<string>(TimeAdjustmentHistoriesImpl);

		// 設定値による返却値
		public WatchConstants.GattResult GattResultForCallback { get; set; } = WatchConstants.GattResult.Success;
		/// <summary>
		/// Settable from outside to change what the overridden read-only properties report. Nothing
		/// in this class changes these values on its own.
		/// </summary>
		internal ConnectionState ConnectionStateImpl { get; set; } = ConnectionState.Connected;
		internal WatchConstants.BatteryLevel BatteryLevelImpl { get; set; } = WatchConstants.BatteryLevel.Level1;
		internal List<string> TimeAdjustmentHistoriesImpl { get; set; } = new List<string>();

		/// <summary>
		/// Each event starts with an empty handler, so raising it needs no null check even when
		/// nothing has subscribed.
		/// </summary>
		public override event EventHandler<UpdatedResponseEventArgs> OnUpdatedResponse = (e, t) => { };

		public override event EventHandler<WriteResponseEventArgs> OnWriteResponse = (e, t) => { };

		public override event EventHandler<WriteResponseEventArgs> OnWriteCCCResponse = (e, t) => { };

		// ここまで仮想用

		public VirtualConnectingWatch(string identifier, WatchConstants.WatchModel watchModel)
		{
			// Builds all simulated state in one pass. The buffers created here decide, for the
			// life of the object, which targets and units ReadCharacteristic and
			// WriteCharacteristic will accept.
			mIdentifier = identifier;
			mWatchModel = watchModel;
			mModelName = WatchUtils.GetModelName(watchModel);
			NickName = mModelName;
			// The home city comes from the shared CityData singleton. The world cities depend on
			// the model and come from CreateWT5CityInfo.
			CityData cityData = CityData.Instance;
			mHTCity = cityData.HTCity;
			mWT5CityInfo = CreateWT5CityInfo(watchModel);
			mCharacteristicValue = new Dictionary<WatchConstants.GattTarget, byte[]>();
			{
				// Each block encodes a settings object into a zero-filled buffer of the protocol's
				// length. It then stores the resulting Value bytes under that target.
				var setting = new WatchSettingForBLEData(new byte[19]) { ConnectingPeriod = 3, EnabledTimeAdjustment = true };
				mCharacteristicValue.Add(WatchConstants.GattTarget.BLESetting, setting.Value);
			}
			{
				var setting = new WatchSettingForBasicData(new byte[19]) { LightTime = 3000 };
				mCharacteristicValue.Add(WatchConstants.GattTarget.BasicSetting, setting.Value);
			}
			{
				var setting = new WatchSettingForALMData(new byte[20]);
				mCharacteristicValue.Add(WatchConstants.GattTarget.AlarmSetting, setting.Value);
			}
			{
				var setting = new WatchSettingForTMRData(new byte[20]) { Minute = 10 };
				mCharacteristicValue.Add(WatchConstants.GattTarget.TimerSetting, setting.Value);
			}
			mReminderNameValue = new Dictionary<int, byte[]>();
			mReminderSettingValue = new Dictionary<int, byte[]>();
			{
				// Five reminders are seeded with mixed on/off states and with day, term and weekly
				// types, so each reminder layout has an example. Unit 5 starts at the current UTC
				// time.
				int i = 1;
				var reminderName = new WatchReminderNameData
				{ ReminderNo = i, ReminderName = "BIRTHDAY" };
				mReminderNameValue.Add(i, reminderName.Value);
				var reminderSetting = new WatchSettingForReminderData
				{
					ReminderNo = i,
					IsReminderOn = true,
					ReminderSetType = ReminderSetType.Day,
					ReminderRepeatType = ReminderRepeatType.EveryYear,
					StartDate = new DateTime(2000, 2, 14)
				};
				mReminderSettingValue.Add(i, reminderSetting.Value);
			}
			{
				int i = 2;
				var reminderName = new WatchReminderNameData
				{ ReminderNo = i, ReminderName = "REM!!" };
				mReminderNameValue.Add(i, reminderName.Value);
				var reminderSetting = new WatchSettingForReminderData
				{
					ReminderNo = i,
					IsReminderOn = false,
					ReminderSetType = ReminderSetType.Day,
					ReminderRepeatType = ReminderRepeatType.EveryMonth,
					StartDate = new DateTime(2000, 1, 22)
				};
				mReminderSettingValue.Add(i, reminderSetting.Value);
			}
			{
				int i = 3;
				var reminderName = new WatchReminderNameData { ReminderNo = i, ReminderName = "TOKYO 2020" };
				mReminderNameValue.Add(i, reminderName.Value);
				var reminderSetting = new WatchSettingForReminderData
				{
					ReminderNo = i,
					IsReminderOn = true,
					ReminderSetType = ReminderSetType.Term,
					StartDate = new DateTime(2020, 7, 24),
					EndDate = new DateTime(2020, 8, 9)
				};
				mReminderSettingValue.Add(i, reminderSetting.Value);
			}
			{
				int i = 4;
				var reminderName = new WatchReminderNameData { ReminderNo = i, ReminderName = "GYM" };
				mReminderNameValue.Add(i, reminderName.Value);
				var reminderSetting = new WatchSettingForReminderData
				{
					ReminderNo = i,
					IsReminderOn = true,
					ReminderSetType = ReminderSetType.Week,
					IsWeeklyWednesdayOn = true,
					IsWeeklyFridayOn = true
				};
				mReminderSettingValue.Add(i, reminderSetting.Value);
			}
			{
				int i = 5;
				var reminderName = new WatchReminderNameData { ReminderNo = i, ReminderName = "Reminder5" };
				mReminderNameValue.Add(i, reminderName.Value);
				var reminderSetting = new WatchSettingForReminderData
				{
					ReminderNo = i,
					IsReminderOn = false,
					ReminderSetType = ReminderSetType.Day,
					StartDate = LibraryUtils.UTCTime
				};
				mReminderSettingValue.Add(i, reminderSetting.Value);
			}
			mCountDownAlarmNameValue = new Dictionary<int, byte[]>();
			mCountDownAlarmSettingValue = new Dictionary<int, byte[]>();
			// Countdown alarm dates are based on the current time in the home city. nextDay comes
			// from DateTime.AddDays, so month and year roll over correctly. For example, on the
			// last day of a month, units 4 and 5 in the default branch fall on the first of the
			// next month.
			var nowInHTZone = CityData.Instance.HTCity.CityTimeInfo.DateTime;
			var nextDay = nowInHTZone.AddDays(1);
			// EDIFICE models get a fixed schedule whose year and days switch on whether the
			// home-city time is before a fixed cutoff. GST_B200 gets fixed dates. Every other
			// model gets times today and tomorrow.
			if (WatchUtils.GetWatchBrand(watchModel) == WatchConstants.WatchBrand.EDIFICE)
			{
				var isSomeDayAgo = nowInHTZone < new DateTime(2018, 11, 01, 0, 0, 0);
				int i = 1;
				var name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "PRACTICE 1" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				// In each branch, only unit 1 sets IsSetSignal.
				var setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					IsSetSignal = true,
					CountDownAlarmNo = 1,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = isSomeDayAgo ? 2018 : 2019,
					StartMonth = 10,
					StartDay = isSomeDayAgo ? 5 : 11,
					StartHour = 10,
					StartMinute = 30
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 2;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "PRACTICE 2" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = isSomeDayAgo ? 2018 : 2019,
					StartMonth = 10,
					StartDay = isSomeDayAgo ? 5 : 11,
					StartHour = 14,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 3;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "PRACTICE 3" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = isSomeDayAgo ? 2018 : 2019,
					StartMonth = 10,
					StartDay = isSomeDayAgo ? 6 : 12,
					StartHour = 12,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 4;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "QUALIFYING" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = isSomeDayAgo ? 2018 : 2019,
					StartMonth = 10,
					StartDay = isSomeDayAgo ? 6 : 12,
					StartHour = 15,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 5;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "RACE" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = isSomeDayAgo ? 2018 : 2019,
					StartMonth = 10,
					StartDay = isSomeDayAgo ? 7 : 13,
					StartHour = 14,
					StartMinute = 10
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
			}
			else if (watchModel == WatchConstants.WatchModel.GST_B200)
			{
				int i = 1;
				var name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "MEETING A" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				var setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					IsSetSignal = true,
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = 2019,
					StartMonth = 4,
					StartDay = 2,
					StartHour = 9,
					StartMinute = 30
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 2;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "MEETING B" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = 2019,
					StartMonth = 4,
					StartDay = 2,
					StartHour = 14,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 3;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "DINNER" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = 2019,
					StartMonth = 4,
					StartDay = 5,
					StartHour = 19,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 4;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "PARTY" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = 2019,
					StartMonth = 4,
					StartDay = 6,
					StartHour = 18,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 5;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "ANNIVERSARY" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = 2019,
					StartMonth = 4,
					StartDay = 12,
					StartHour = 10,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
			}
			else
			{
				// Unlike the first unit in the other two branches, unit 1 here starts switched
				// off.
				int i = 1;
				var name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "DEPARTURE" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				var setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					IsSetSignal = true,
					CountDownAlarmNo = 1,
					IsCountDownAlarmOn = false,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = nowInHTZone.Year,
					StartMonth = nowInHTZone.Month,
					StartDay = nowInHTZone.Day,
					StartHour = 10,
					StartMinute = 30
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 2;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "DROP" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = nowInHTZone.Year,
					StartMonth = nowInHTZone.Month,
					StartDay = nowInHTZone.Day,
					StartHour = 14,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 3;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "RETURN" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = nowInHTZone.Year,
					StartMonth = nowInHTZone.Month,
					StartDay = nowInHTZone.Day,
					StartHour = 17,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 4;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "PICKUP" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = nextDay.Year,
					StartMonth = nextDay.Month,
					StartDay = nextDay.Day,
					StartHour = 13,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
				i = 5;
				name = new WatchCountDownAlarmNameData(new byte[19])
				{ CountDownAlarmNo = i, CountDownAlarmName = "BASE" };
				mCountDownAlarmNameValue.Add(i, name.Value);
				setting = new WatchSettingForCountDownAlarmData(new byte[10])
				{
					CountDownAlarmNo = i,
					IsCountDownAlarmOn = true,
					CountDownAlarmSetType = CountDownAlarmSetType.Schedule,
					StartYear = nextDay.Year,
					StartMonth = nextDay.Month,
					StartDay = nextDay.Day,
					StartHour = 17,
					StartMinute = 0
				};
				mCountDownAlarmSettingValue.Add(i, setting.Value);
			}
			{
				var setting = new WatchSettingForSTWTargetTimeData(new byte[31])
				{
					EnableTargetTime = true,
					EnableGpsSync = true
				};
				// Only slot 1 of the target-time table is filled; the other slots keep their zero
				// bytes.
				setting.SetSTWTargetTimeInfo(1, new STWTargetTimeInfo { Hour = 1, Minute = 0, Second = 0 });
				mCharacteristicValue.Add(WatchConstants.GattTarget.STWTargetTimeSetting, setting.Value);
			}
			{
				var setting = new WatchSettingForProgramTMRData(new byte[16]) { Repeat = 3 };
				setting.SetProgramTimerInfo(1, new ProgramTimerInfo
				{
					Minute = 1,
					Second = 0,
					Beep = ProgramTimerBeep.Rush
				});
				mCharacteristicValue.Add(WatchConstants.GattTarget.ProgramTMRSetting, setting.Value);
			}
			{
				var setting = new WatchSettingForExerciseData(new byte[9])
				{
					EnableStepReminder = true,
					GoalStep = 10000,
					Height = 170,
					Weight = 65
				};
				mCharacteristicValue.Add(WatchConstants.GattTarget.ExerciseSetting, setting.Value);
			}
			{
				var setting = new WatchCityNameForHarborData { CityName = "SANTA MONICA" };
				mCharacteristicValue.Add(WatchConstants.GattTarget.CityNameForHarbor, setting.Value);
			}
			{
				var setting = new WatchTideData
				{
					LatitudeOnHarbor = 34.007,
					LongitudeOnHarbor = -118.498,
					HarborListNo = 1,
					HarborId = 1,
					HourOfHighTideTime = 1,
					MinuteOfHighTideTime = 2,
					TimeZoneOnHarbor = 540,
					DstDiffOnHarbor = 60,
					DstRuleOnHarbor = 1
				};
				mCharacteristicValue.Add(WatchConstants.GattTarget.TideData, setting.Value);
			}
			{
				var setting = new WatchSettingForSensorData(new byte[5]);
				mCharacteristicValue.Add(WatchConstants.GattTarget.SensorSetting, setting.Value);
			}
			{
				var setting = new WatchSettingForSTWTargetLastTimeData(new byte[9])
				{
					Distance = 5.807,
					TargetTimeInMills = 99700,
					STWTargetLastTimeSetType = STWTargetLastTimeSetType.TargetLap,
					IsEnableBeepForGoal = true
				};
				mCharacteristicValue.Add(WatchConstants.GattTarget.STWTargetLastTimeSetting, setting.Value);
			}
			{
				var setting = new WatchCorrectSensorData(new byte[4]) { IsCorrectAltimeter = true };
			}
			{
				var setting = new WatchSettingForModeCustomizeData(new byte[16]);
				// Function slot i and display slot i both get enum value i + 1 for i from 0 to 7.
				// HasAlmModeInModeCustomizeSettingValue later scans these same eight function
				// slots.
				for (int i = 0; i < 8; i++)
				{
					setting.SetFunctionMode(i, (CustomizeFunctionMode)(i + 1));
				}
				for (int i = 0; i < 8; i++)
				{
					setting.SetDisplayMode(i, (CustomizeDisplayMode)(i + 1));
				}
				mCharacteristicValue.Add(WatchConstants.GattTarget.ModeCustomizeSetting, setting.Value);
			}
			// Once all stored values exist, reports an initial signal level of 0 through the
			// inherited notifier.
			NotifyOnChangedRssiLevel(0);
		}

		/// <summary>
		/// Builds the five world cities for a model. GMW_B5000 gets a mix of cities created from
		/// names and coordinates plus catalog cities; every other model gets the five default
		/// catalog numbers. It is static, so it needs no instance.
		/// </summary>
		internal static WT5CityInfo CreateWT5CityInfo(WatchConstants.WatchModel watchModel)
		{
			var cityData = CityData.Instance;

			if (watchModel == WatchConstants.WatchModel.GMW_B5000)
			{
				return new WT5CityInfo
				{
					WTCity1 = cityData.CreateCity("Pyeongchang", 37.66798, 128.706064), 
					WTCity2 = cityData.CreateCity("Christchurch", -43.532, 172.6362),
					WTCity3 = cityData.GetCity(241), 
					WTCity4 = cityData.CreateCity(
						"Sample Office", 40.9010297, -74.559693), WTCity5 = cityData.GetCity(271)
				};
			}
			else
			{
				return new WT5CityInfo
				{
					WTCity1 = cityData.GetCity(DefaultWTCity1No),
					WTCity2 = cityData.GetCity(DefaultWTCity2No),
					WTCity3 = cityData.GetCity(DefaultWTCity3No),
					WTCity4 = cityData.GetCity(DefaultWTCity4No),
					WTCity5 = cityData.GetCity(DefaultWTCity5No)
				};
			}
		}

		/// <summary>
		/// Removes the saved data for this watch's identifier and turns off EnableSaveData. Tasks
		/// already queued by RunBLETask are not cancelled and will still raise events.
		/// </summary>
		public void Close()
		{
			SyraZoProperties.DeleteWatchData(Identifier);
			EnableSaveData = false;
		}

		/// <summary>
		/// Raises OnUpdatedResponse with a copy of the stored bytes, so a subscriber that modifies
		/// Value cannot change the simulated state. Result is GattResultForCallback, and the value
		/// is sent whatever that result is.
		/// </summary>
		private void NotifyOnUpdatedResponse(WatchConstants.GattTarget target, byte[] value)
		{
			Log.Debug(Library.TAG, $"VirtualConnectingWatch update characteristic. target={target}, value={LibraryUtils.ToHaxString(value, 0)}");
			var eventArgs = new UpdatedResponseEventArgs
			{
				Result = GattResultForCallback,
				Target = target,
				Value = (byte[])value.Clone()
			};
			OnUpdatedResponse(this, eventArgs);
		}
		/// <summary>
		/// Write and CCC responses carry only the target and GattResultForCallback. The calling
		/// task has already stored any new value, whatever result is reported.
		/// </summary>
		private void NotifyOnWriteResponse(WatchConstants.GattTarget target)
		{
			var eventArgs = new WriteResponseEventArgs
			{
				Result = GattResultForCallback,
				Target = target
			};
			OnWriteResponse(this, eventArgs);
		}
		private void NotifyOnWriteCCCResponse(WatchConstants.GattTarget target)
		{
			var eventArgs = new WriteResponseEventArgs
			{
				Result = GattResultForCallback,
				Target = target
			};
			OnWriteCCCResponse(this, eventArgs);
		}

		/// <summary>
		/// The four per-unit targets use unit to pick a buffer. If that unit is not stored, for
		/// example the default -1, the check falls through to mCharacteristicValue, which has no
		/// such key, so the call throws. A valid read such as (ReminderName, 3) fires
		/// OnUpdatedResponse after 500 ms. The bytes are looked up when the task runs, not when the
		/// read is queued.
		/// </summary>
		public override void ReadCharacteristic(WatchConstants.GattTarget target, int unit = -1)              // unit はユニット番号を指定
		{
			if (target == WatchConstants.GattTarget.ReminderName && mReminderNameValue.ContainsKey(unit))
			{
				RunBLETask(() =>
				{
					NotifyOnUpdatedResponse(target, mReminderNameValue[unit]);
				});
			}
			else if (target == WatchConstants.GattTarget.ReminderSetting && mReminderSettingValue.ContainsKey(unit))
			{
				RunBLETask(() =>
				{
					NotifyOnUpdatedResponse(target, mReminderSettingValue[unit]);
				});
			}
			else if (target == WatchConstants.GattTarget.CountDownAlarmName && mCountDownAlarmNameValue.ContainsKey(unit))
			{
				RunBLETask(() =>
				{
					NotifyOnUpdatedResponse(target, mCountDownAlarmNameValue[unit]);
				});
			}
			else if (target == WatchConstants.GattTarget.CountDownAlarmSetting && mCountDownAlarmSettingValue.ContainsKey(unit))
			{
				RunBLETask(() =>
				{
					NotifyOnUpdatedResponse(target, mCountDownAlarmSettingValue[unit]);
				});
			}
			else if (mCharacteristicValue.ContainsKey(target))
			{
				RunBLETask(() =>
				{
					NotifyOnUpdatedResponse(target, mCharacteristicValue[target]);
				});
			}
			else
            {
				throw new NotImplementedException($"ReadCharacteristic target={target}, unit={unit}");
            }
		}

		/// <summary>
		/// Writes are checked now but applied later. The buffer is cloned first, so the caller may
		/// reuse its array; then the delayed task stores the clone and responds. For per-unit
		/// targets the unit number is decoded from the value itself. A value whose unit is not
		/// stored throws, as does any target missing from mCharacteristicValue.
		/// </summary>
		public override void WriteCharacteristic(WatchConstants.GattTarget target, byte[] value)
		{
			Log.Debug(Library.TAG, $"VirtualConnectingWatch write characteristic. target={target}, value={LibraryUtils.ToHaxString(value, 0)}");
			// LinkCheck is answered at once on the caller's thread, with no delay.
			if (target == WatchConstants.GattTarget.LinkCheck)
			{
				WriteLinkCheck();
			}
			else if (target == WatchConstants.GattTarget.HandSetSetting)
			{
				// Hand-set commands are not stored. If notifications are enabled, a result
				// notification may follow the write response.
				RunBLETask(() =>
				{
					NotifyOnWriteResponse(target);
					NotifyUpdatedHandSetIfNeeded(value);
				});
			}
			else if (target == WatchConstants.GattTarget.ReminderName && mReminderNameValue.ContainsKey(new WatchReminderNameData(value).ReminderNo))
			{
				value = (byte[])value.Clone();
				RunBLETask(() =>
				{
					mReminderNameValue[new WatchReminderNameData(value).ReminderNo] = value;
					NotifyOnWriteResponse(target);
				});
			}
			else if (target == WatchConstants.GattTarget.ReminderSetting && mReminderSettingValue.ContainsKey(new WatchSettingForReminderData(value).ReminderNo))
			{
				value = (byte[])value.Clone();
				RunBLETask(() =>
				{
					mReminderSettingValue[new WatchSettingForReminderData(value).ReminderNo] = value;
					NotifyOnWriteResponse(target);
				});
			}
			else if (target == WatchConstants.GattTarget.CountDownAlarmName && mCountDownAlarmNameValue.ContainsKey(new WatchCountDownAlarmNameData(value).CountDownAlarmNo))
			{
				value = (byte[])value.Clone();
				RunBLETask(() =>
				{
					mCountDownAlarmNameValue[new WatchCountDownAlarmNameData(value).CountDownAlarmNo] = value;
					NotifyOnWriteResponse(target);
				});
			}
			else if (target == WatchConstants.GattTarget.CountDownAlarmSetting && mCountDownAlarmSettingValue.ContainsKey(new WatchSettingForCountDownAlarmData(value).CountDownAlarmNo))
			{
				value = (byte[])value.Clone();
				RunBLETask(() =>
				{
					mCountDownAlarmSettingValue[new WatchSettingForCountDownAlarmData(value).CountDownAlarmNo] = value;
					NotifyOnWriteResponse(target);
				});
			}
			else if (mCharacteristicValue.ContainsKey(target))
			{
				value = (byte[])value.Clone();
				RunBLETask(() =>
				{
					// A successful mode-customize write that has no ALM slot switches all stored
					// alarms off before the new value is stored. With a failure result the alarms
					// are kept, but the new value is still stored.
					if (target == WatchConstants.GattTarget.ModeCustomizeSetting && GattResultForCallback == WatchConstants.GattResult.Success)
                    {
						UpdateAlmSettingValueOnUpdateModeCustomizeSetting(value);
					}
					mCharacteristicValue[target] = value;
					NotifyOnWriteResponse(target);
				});
			}
			else
			{
				throw new NotImplementedException($"WriteCharacteristic target={target}");
			}
		}

		/// <summary>
		/// Only HandSetSetting notifications can be toggled. The list changes only when the delayed
		/// task runs, not when this method returns.
		/// </summary>
		public override void WriteEnabledCCCDescriptor(WatchConstants.GattTarget target, bool enabled)
		{
			if (target == WatchConstants.GattTarget.HandSetSetting)
			{
				RunBLETask(() =>
				{
					if (enabled)
					{
						mEnabledCCCTargetList.Add(target);
					}
					else
					{
						mEnabledCCCTargetList.Remove(target);
					}
					NotifyOnWriteCCCResponse(target);
				});
			}
			else
			{
				throw new NotImplementedException($"WriteEnabledCCCDescriptor target={target}");
			}
		}

		public override void WriteLinkCheck()
		{
			NotifyOnWriteResponse(WatchConstants.GattTarget.LinkCheck);
		}

		/// <summary>
		/// City writes wait WriteCityDelay instead of BLEDelay. The DST setting is changed on the
		/// stored home city object in place.
		/// </summary>
		public override void WriteHTCityDstSetting(CityConstants.DstSetting dstSetting)
		{
			RunBLETask(() =>
			{
				mHTCity.DstSetting = dstSetting;
				NotifyOnWriteResponse(WatchConstants.GattTarget.HTCityDstSetting);
			}, WriteCityDelay);
		}

		public override void WriteWTCity(uint cityNo, CityConstants.DstSetting dstSetting)
		{
			RunBLETask(() =>
			{
				// WTCity1 is replaced by a fresh catalog lookup before its DstSetting is set; the
				// other four world cities stay as they are.
				mWT5CityInfo.WTCity1 = CityData.Instance.GetCity(cityNo);
				mWT5CityInfo.WTCity1.DstSetting = dstSetting;
				NotifyOnWriteResponse(WatchConstants.GattTarget.WTCity);
			}, WriteCityDelay);
		}

		public override void WriteWT5City(WT5CityInfo wt5CityInfo)
		{
			// Stores clones, so later changes to the caller's WT5CityInfo do not reach the
			// simulated watch.
			RunBLETask(() =>
			{
				mWT5CityInfo.WTCity1 = wt5CityInfo.WTCity1.Clone;
				mWT5CityInfo.WTCity2 = wt5CityInfo.WTCity2.Clone;
				mWT5CityInfo.WTCity3 = wt5CityInfo.WTCity3.Clone;
				mWT5CityInfo.WTCity4 = wt5CityInfo.WTCity4.Clone;
				mWT5CityInfo.WTCity5 = wt5CityInfo.WTCity5.Clone;
				NotifyOnWriteResponse(WatchConstants.GattTarget.WTCity);
			}, WriteCityDelay);
		}

		public override void WriteSwapHTWTCity()
		{
			// Without an index, the swap uses world city 1.
			WriteSwapHTWTCity(1);
		}

		public override void WriteSwapHTWTCity(int wtCityNo)
		{
			// Exchanges references between the home city and the chosen world city. A number
			// outside 1 to 5 swaps nothing but still sends the SwapHTWTCity write response.
			RunBLETask(() =>
			{
				var tmp = mHTCity;
				if (wtCityNo == 1)
				{
					mHTCity = mWT5CityInfo.WTCity1;
					mWT5CityInfo.WTCity1 = tmp;
				}
				else if (wtCityNo == 2)
				{
					mHTCity = mWT5CityInfo.WTCity2;
					mWT5CityInfo.WTCity2 = tmp;
				}
				else if (wtCityNo == 3)
				{
					mHTCity = mWT5CityInfo.WTCity3;
					mWT5CityInfo.WTCity3 = tmp;
				}
				else if (wtCityNo == 4)
				{
					mHTCity = mWT5CityInfo.WTCity4;
					mWT5CityInfo.WTCity4 = tmp;
				}
				else if (wtCityNo == 5)
				{
					mHTCity = mWT5CityInfo.WTCity5;
					mWT5CityInfo.WTCity5 = tmp;
				}
				NotifyOnWriteResponse(WatchConstants.GattTarget.SwapHTWTCity);
			}, WriteCityDelay);
		}

		/// <summary>
		/// Nothing here keeps a link alive, so this does nothing.
		/// </summary>
		public override void KeepConnection() { }

		private void RunBLETask(Action action)
		{
			RunBLETask(action, BLEDelay);
		}

		/// <summary>
		/// After the delay, the continuation posts action to the Xamarin.Forms main thread, so
		/// state changes and events run on that thread. Nothing cancels the delay, and the caller
		/// returns before action runs.
		/// </summary>
		private void RunBLETask(Action action, int delay)
		{
			System.Threading.Tasks.Task.Delay(delay).ContinueWith(t =>
			Device.BeginInvokeOnMainThread(action)
			);
		}
		/// <summary>
		/// Does nothing unless HandSetSetting notifications are enabled. Only the first command is
		/// examined: a set-position command is answered with Result, and either automatic-search
		/// start with ResultAutomaticSearchSucceed. Any other command gets no notification. The
		/// reply holds one command with motor 0 and counter 0, and it goes out HandSetDelay ms
		/// later on the main thread.
		/// </summary>
		private void NotifyUpdatedHandSetIfNeeded(byte[] value)
		{
			if (!mEnabledCCCTargetList.Contains(WatchConstants.GattTarget.HandSetSetting)) { return; }
			var setting = new WatchSettingForHandSetData(value);
			HandSetCommandId currentCommandId = setting.Commands[0].CommandId;
			HandSetCommandId callbackCommandId;
			switch (setting.Commands[0].CommandId)
			{
				case HandSetCommandId.SendSetPosition:
					callbackCommandId = HandSetCommandId.Result;
					break;
				case HandSetCommandId.StartEachAutomaticSearch:
				case HandSetCommandId.StartAllAutomaticSearch:
					callbackCommandId = HandSetCommandId.ResultAutomaticSearchSucceed;
					break;
				default:
					return;
			}
			System.Threading.Tasks.Task.Delay(HandSetDelay).ContinueWith(t =>
			Device.BeginInvokeOnMainThread(() =>
			{
				var data = new WatchSettingForHandSetData();
				data.Commands.Add(new HandSetCommand
				{
					CommandId = callbackCommandId,
					MotorNum = 0,
					Counter = 0
				});
				NotifyOnUpdatedResponse(WatchConstants.GattTarget.HandSetSetting, data.Value);
			})
			);
		}
		
		/// <summary>
		/// When the new mode-customize value has no ALM function slot, every alarm entry in a copy
		/// of the stored alarm setting is set to Off with its signal cleared. The copy then
		/// replaces the stored value. The loop bound assumes four bytes per entry, so for the
		/// 20-byte buffer seeded in the constructor, m runs from 1 to 5.
		/// </summary>
		private void UpdateAlmSettingValueOnUpdateModeCustomizeSetting(byte[] newModeCustomizeSettingValue)
        {
			if (!HasAlmModeInModeCustomizeSettingValue(newModeCustomizeSettingValue))
            {
				var oldAlmSettingValue = mCharacteristicValue[WatchConstants.GattTarget.AlarmSetting];
				// Editing a clone keeps the old bytes intact for the before/after debug log.
				var almSetting = new WatchSettingForALMData((byte[])oldAlmSettingValue.Clone());
				for (uint m = 1; (ulong)(m * 4) <= (ulong)oldAlmSettingValue.Length; m++)
				{
					var alarmInfo = almSetting.GetAlarmInfo(m);
					alarmInfo.AlarmCondition = AlarmCondition.Off;
					alarmInfo.Signal = false;
					almSetting.SetAlarmInfo(m, alarmInfo);
				}
				Log.Debug(Library.TAG, $"VirtualConnectingWatch.UpdateAlmSettingValueOnUpdateModeCustomizeSetting() before={LibraryUtils.ToHaxString(oldAlmSettingValue, 0)}, after={LibraryUtils.ToHaxString(almSetting.Value, 0)}");
				mCharacteristicValue[WatchConstants.GattTarget.AlarmSetting] = almSetting.Value;
			}
        }

		/// <summary>
		/// Returns true if any of the eight function slots, index 0 to 7, holds ALM. The display
		/// slots are not checked.
		/// </summary>
		private static bool HasAlmModeInModeCustomizeSettingValue(byte[] value)
        {
			var modeCustomizeSetting = new WatchSettingForModeCustomizeData(value);
			for (int i = 0; i < 8; i++)
            {
				if (modeCustomizeSetting.GetFunctionMode(i) == CustomizeFunctionMode.ALM)
                {
					return true;
                }
            }
			return false;
		}
	}
}
