/*
 * Persists app-wide settings in a local Realm database: boolean flags keyed by string, a serial
 * number per watch identifier, and a list of history records per identifier. A lazily created
 * singleton holds one RealmConfiguration, and each accessor opens a Realm instance from it and
 * disposes that instance before returning. SetOnce runs first-launch initializers through RunOnce,
 * which guards each one with a run-once flag record. Deleting a watch removes both its serial
 * record and its history entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Realms;
using SyraZo;
using SyraZo.Native;

namespace EvtaBex
{
	public class AppSettings
	{
		/// <summary>
		/// Value that GetWatchSerialNo returns when no record exists, and the starting SerialNo of
		/// every new WatchInfo.
		/// </summary>
		public static string WATCH_SERIAL_NO_NONE = "NONE"; // シリアルNo.変換失敗時の表示

		private RealmConfiguration mRealmConfig;
		private static AppSettings mInstance;
		/// <summary>
		/// Creates the instance on first access; every later access returns that same object and
		/// its single configuration.
		/// </summary>
		public static AppSettings Instance {
			get {
				if (mInstance == null) {
					mInstance = new AppSettings();	
				}
				return mInstance;
			}
		}

		private const string SETTING_DB_NAME = "renlelor.db";

		private const string RUN_ONCE_KEY_AIR_DATA_DEFAULT_SET = "AIR_DATA_DEFAULT_SET";
		private const string RUN_ONCE_KEY_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED = "RUN_ONCE_KEY_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED";
		private const string FLAG_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED = "FLAG_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED";
		private const string RUN_ONCE_KEY_PRIVACY_POLICY_ACCEPTED = "RUN_ONCE_KEY_PRIVACY_POLICY_ACCEPTED";
		private const string FLAG_PRIVACY_POLICY_ACCEPTED = "FLAG_PRIVACY_POLICY_ACCEPTED";
		private const string RUN_ONCE_KEY_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED2 = "RUN_ONCE_KEY_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED2";

		private const string FLAG_SHOW_ACCESS_FINE_LOCATION_PERMISSION_ENABLED = "FLAG_SHOW_ACCESS_FINE_LOCATION_PERMISSION_ENABLED";

		/// <summary>
		/// Realm compares this with the version stored in the file and calls DoMigration when
		/// opening a file that has an older version.
		/// </summary>
		private const ulong SCHEMA_VERSION = 14;

		private AppSettings()
		{
			RealmConfiguration realm = new RealmConfiguration(SETTING_DB_NAME);
			realm.SchemaVersion = AppSettings.SCHEMA_VERSION;
			realm.MigrationCallback = DoMigration;
			this.mRealmConfig = realm;
		}

		/// <summary>
		/// Builds a fresh configuration for the same file name and deletes the file, which drops
		/// all flags, serial numbers and history at once.
		/// </summary>
		public void DeleteSettings()
		{
			RealmConfiguration realm = new RealmConfiguration(SETTING_DB_NAME);
			Realm.DeleteRealm(realm);
		}


		#region Migration
		/// <summary>
		/// The Conditional attribute removes calls to this method from non-DEBUG builds; it applies
		/// the air-data defaults and writes their run-once record as already done. It opens the
		/// database by file name rather than through mRealmConfig.
		/// </summary>
		[Conditional("DEBUG")]
		private void MakeSchemaVersion0Db()
		{
			Log.Debug(string.Empty, "AppSettings.MakeSchemaVersion0Db()");
			this.SetAirDataDefault(); // SCHEMA_VERSION=0した時点でランワンス済み。
			using (Realm realm = Realm.GetInstance(SETTING_DB_NAME)) {
				realm.Write(() =>  {
					realm.Add<RealmFlag>(new RealmFlag{ Id = RUN_ONCE_KEY_AIR_DATA_DEFAULT_SET, Value = true });
				});
			}
		}

		/// <summary>
		/// Only logs the old version; no records are transformed here.
		/// </summary>
		private void DoMigration(Migration migration, ulong oldSchemaVersion)
		{
			Log.Debug(string.Empty, "AppSettings.DoMigration(oldSchemaVersion={0})", oldSchemaVersion);
		}
		#endregion

		#region RealmObject
		/// <summary>
		/// Returns false and logs a warning when no record has the key; when several records share
		/// a key, the first one decides.
		/// </summary>
		private bool IsFlagValue(string key)
		{
			bool isFlagValue = false;
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var subscriptions = realm.All<RealmFlag>().Where(s => s.Id == key);
				int count = subscriptions.Count();
				if (count > 0) {
					RealmFlag flag = subscriptions.First();
					isFlagValue = flag.Value;
				} else {
					Log.Warn(string.Empty, "AppSettings.IsFlagValue(key={0}) not found.", key);
				}
			}
			return isFlagValue;
		}

		/// <summary>
		/// Counts matching records before opening the write transaction to choose between insert
		/// and update. For example, the first call with a new key and true adds a record, and a
		/// later call with false changes that same record in place.
		/// </summary>
		private void SetFlagValue(string key, bool value)
		{
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var subscriptions = realm.All<RealmFlag>().Where(s => s.Id == key);
				bool isUpdate = (subscriptions.Count() > 0);
				realm.Write(() => {
					RealmFlag flag;
					if (isUpdate == false) {
						flag = new RealmFlag();
						flag.Id = key;
					} else {
						flag = subscriptions.First();
					}
					flag.Value = value;
					RealmFlag newFlag = realm.Add(flag, isUpdate);
					Log.Debug(string.Empty, "AppSettings.SetFlagValue(key={0}, value={1}) succeed.", newFlag.Id, newFlag.Value);
				});
			}
		}

		/// <summary>
		/// Runs the action when the key has no record, or when its record holds false, and then
		/// stores true. Because the action runs before the flag is written, an action that throws
		/// leaves the flag unset, so it runs again on the next call. Example: on a fresh database
		/// the action runs and a true record is added, and the next call only logs that it was
		/// ignored.
		/// </summary>
		private void RunOnce(string key, Action action)
		{
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var subscriptions = realm.All<RealmFlag>().Where(s => s.Id == key);
				int count = subscriptions.Count();
				if (count <= 0) {
					action();
					realm.Write(() => {
						realm.Add<RealmFlag>(new RealmFlag{ Id = key, Value = true });
					});
					Log.Debug(string.Empty, "AppSettings.RunOnce({0}) executed.", key);
				} else {
					var info = subscriptions.First();
					if (info.Value == false) {
						action();
						info.Value = true;
						realm.Write(() => {
							realm.Add<RealmFlag>(info, update : true);
						});
						Log.Debug(string.Empty, "AppSettings.RunOnce({0}) executed.", key);
					} else {
						Log.Debug(string.Empty, "AppSettings.RunOnce({0}) ignored (already executed).", key);
					}
				}
			}
		}

		/// <summary>Setters once.</summary>
		public void SetOnce()
		{
			// Order matters: the EULA flag is reset to false and the digital-attention flag is set
			// to true. Because the second digital-attention key is separate, an install that
			// already used the first key still sets the flag to true once more when this key has
			// no true record.
			this.SetOnceAirDataDefault();
			this.SetOnceDordarioMenuDigitalAttentionEnabled();
			this.SetOnceEulaAgreed();

			this.SetOnceDordarioMenuDigitalAttentionEnabled2();
		}

		/// <summary>フラグ</summary>
		private class RealmFlag : RealmObject
		{
			/// <summary>
			/// Lookup key, matched by exact string equality in every query of this class.
			/// </summary>
			public string Id { get; set; }
			public bool Value { get; set; }
		}

		#endregion

		private void SetOnceAirDataDefault()
		{
			this.RunOnce(RUN_ONCE_KEY_AIR_DATA_DEFAULT_SET, this.SetAirDataDefault);
		}

		/// <summary>
		/// Turns off five alarm items for each model in AppModel.TARGET_WATCH_MODELS through
		/// AirDataManager, which writes each change.
		/// </summary>
		private void SetAirDataDefault()
		{
			AirDataManager airDataManager = AirDataManager.Instance;
			foreach (var watchModel in AppModel.TARGET_WATCH_MODELS) {
				airDataManager.SetEnabledUpdateAndWrite(AirData.BatteryAlarm, watchModel, false);
				airDataManager.SetEnabledUpdateAndWrite(AirData.SolarStateAlarm, watchModel, false);
				airDataManager.SetEnabledUpdateAndWrite(AirData.FloatingCoinAlarm, watchModel, false);
				airDataManager.SetEnabledUpdateAndWrite(AirData.MountingMarginAlarm, watchModel, false);
				airDataManager.SetEnabledUpdateAndWrite(AirData.AlarmExtend, watchModel, false);
			}
		}

		/// <summary>
		/// Each read and each write goes straight to the database; a key that was never written
		/// reads as false.
		/// </summary>
		public bool DordarioMenuDigitalAttentionEnabled
		{
			get {
				return this.IsFlagValue(FLAG_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED);
			}
			set {
				this.SetFlagValue(FLAG_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED, value);
			}
		}

		private void SetOnceDordarioMenuDigitalAttentionEnabled()
		{
			this.RunOnce(RUN_ONCE_KEY_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED, () => {
				this.DordarioMenuDigitalAttentionEnabled = true;
			});
		}
		private void SetOnceDordarioMenuDigitalAttentionEnabled2()
		{
			this.RunOnce(RUN_ONCE_KEY_DORDARIO_MENU_DIGITAL_ATTENTION_ENABLED2, () => {
				this.DordarioMenuDigitalAttentionEnabled = true;
			});
		}

		// 時計に設定されたシリアル番号を記憶
		#region WatchInfo

		/// <summary>時計情報</summary>
		private class WatchInfo : RealmObject
		{
			public string Identifier { get; set; }
			public string SerialNo { get; set; } = AppSettings.WATCH_SERIAL_NO_NONE;
		}

		/// <summary>
		/// Removes the first matching watch record, then removes the identifier's history even when
		/// no watch record was found.
		/// </summary>
		public void DeleteWatchInfo(string identifier)
		{
			// Watch
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var subscriptions = realm.All<WatchInfo>().Where(s => s.Identifier == identifier);
				int count = subscriptions.Count();
				if (count > 0) {
					realm.Write(() => {
						var target = subscriptions.First();
						realm.Remove(target);
						Log.Debug(string.Empty, "AppSettings.DeleteWatchInfo({0})", identifier);
					});
				} else {
					Log.Warn(string.Empty, "AppSettings.DeleteWatchInfo({0}) not found", identifier);
				}
			}

			// DAHistory
			this.RemoveDAHistory(identifier);
		}

		/// <summary>
		/// Yields WATCH_SERIAL_NO_NONE when the identifier has no record.
		/// </summary>
		public string GetWatchSerialNo(string identifier)
		{
			// Watch
			string serialNo = AppSettings.WATCH_SERIAL_NO_NONE;
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var subscriptions = realm.All<WatchInfo>().Where(s => s.Identifier == identifier);
				int count = subscriptions.Count();
				if (count > 0) {
					WatchInfo node = subscriptions.First();
					serialNo = node.SerialNo;
				}
			}
			Log.Debug(string.Empty, "AppSettings.GetWatchSerialNo({0}) return {1}", identifier, serialNo);
			return serialNo;
		}

		/// <summary>
		/// Upsert in the same way as SetFlagValue: a new WatchInfo when the identifier is unknown,
		/// otherwise the existing record's SerialNo is replaced.
		/// </summary>
		public void SetWatchSerialNo(string identifier, string serialNo)
		{
			// Watch
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var subscriptions = realm.All<WatchInfo>().Where(s => s.Identifier == identifier);
				bool isUpdate = (subscriptions.Count() > 0);
				realm.Write(() => {
					WatchInfo info;
					if (isUpdate == false) {
						info = new WatchInfo();
						info.Identifier = identifier;
					} else {
						info = subscriptions.First();
					}
					info.SerialNo = serialNo;
					WatchInfo realmInfo = realm.Add(info, isUpdate);
					Log.Debug(string.Empty, "AppSettings.SetWatchSerialNo({0}, {1})", realmInfo.Identifier, realmInfo.SerialNo);
				});
			}
		}
		#endregion

		#region ⑨EULA
		public bool IsEulaAgreed
		{
			get {
				return this.IsFlagValue(FLAG_PRIVACY_POLICY_ACCEPTED);
			}
			set {
				this.SetFlagValue(FLAG_PRIVACY_POLICY_ACCEPTED, value);
			}
		}

		/// <summary>
		/// Forces the EULA flag to false only on the first run, so an acceptance stored later is
		/// not overwritten by SetOnce.
		/// </summary>
		private void SetOnceEulaAgreed()
		{
			this.RunOnce(RUN_ONCE_KEY_PRIVACY_POLICY_ACCEPTED, () =>  {
				this.IsEulaAgreed = false;
			});
		}
		#endregion

		#region DA履歴

		/// <summary>
		/// Sorts newest first by stored ticks and copies each record into a plain DAHistoryInfo, so
		/// the returned list stays usable after the Realm instance is disposed.
		/// </summary>
		public List<DAHistoryInfo> GetDAHistoryList(string identifier)
		{
			List<DAHistoryInfo> list = new List<DAHistoryInfo>();
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var historys = realm.All<DAHistory>().Where(s => s.Identifier == identifier).OrderByDescending(h => h.DateTimeAsLong);
				Log.Debug("AppSettings", "AppSettings.GetDAHistoryList({0}) return {1} history.", identifier, historys.Count());
				foreach (DAHistory history in historys) {
					Log.Debug("AppSettings", "AppSettings.GetDAHistoryList() {0}", history.ToString());
					DAHistoryInfo info = new DAHistoryInfo
					{
						Type = history.Type,
						DateTime = history.DateTime,
					};
					list.Add(info);
				}
			}
			return list;
		}

		/// <summary>
		/// Plain copy of a history record that keeps no link to the database.
		/// </summary>
		public class DAHistoryInfo
		{
			public DAHistory.DisplayType Type { get; set; }
			public System.DateTime DateTime { get; set; }
		}

		public class DAHistory : RealmObject
		{
	        /// <summary>
	        /// This is the type type of DAHistory
	        /// </summary>
	        public enum DisplayType
	        {
	            /// <summary>電池充電残量不足の可能性</summary>
	            LackOfCharge,
	            /// <summary>電池交換の可能性</summary>
	            PossibilityOfBatteryDeterioration,
	            /// <summary>ソーラーセル交換の可能性</summary>
	            PossibilityOfSolarCellDeterioration,
	            /// <summary>磁場の影響受けの可能性</summary>
	            PossibilityOfMagneticInfluence,
	        }
	        public string Identifier { get; set; }
	        /// <summary>
	        /// Holds DateTime.Ticks; the DateTime property below is Ignored, so Realm stores only
	        /// this long.
	        /// </summary>
	        public long DateTimeAsLong { get; set; } // Realmではint, float, double, string, bool, and data 両方とでサポートされていないため代替

			/// <summary> 日時 </summary>
	        [Ignored]
	        public System.DateTime DateTime {
				get {
					// Rebuilds the value from ticks alone, so the Kind always reads back as
					// Unspecified: a value saved with Kind Utc returns with the same ticks but
					// without the Utc mark.
					return new System.DateTime(this.DateTimeAsLong);
				}
				set {
					this.DateTimeAsLong = value.Ticks;
				}
			}
	        /// <summary>
	        /// Holds the enum's integer value; the Type property below converts to and from it.
	        /// </summary>
	        public int TypeAsInt { get; set; } // Realmではint, float, double, string, bool, and data 両方とでサポートされていないため代替

			/// <summary> 種別 </summary>
	        [Ignored]
	        public DAHistory.DisplayType Type {
				get {
					// Enum.ToObject does not check the range: 2 becomes
					// PossibilityOfSolarCellDeterioration, while an integer such as 9 gives an
					// enum value with no name.
					return (DAHistory.DisplayType)Enum.ToObject(typeof(DAHistory.DisplayType), TypeAsInt);
				}
				set {
					this.TypeAsInt = (int)value;
				}
			}

			public override string ToString()
			{
				var ci = System.Globalization.CultureInfo.InvariantCulture; // Watch Time はInvariantCulture使用
				// Formats with the invariant culture, so the logged text does not vary with the
				// device locale.
				string datetime = this.DateTime.ToString("yyyy/MM/dd HH:mm", ci);
				return string.Format("ID={0}, DateTime={1}, Type={2}", this.Identifier, datetime, this.Type.ToString());
			}
		}

		/// <summary>
		/// Always inserts a new record; calling twice with the same identifier, time and type
		/// stores two entries.
		/// </summary>
		public void AddDAHistory(string identifier, System.DateTime datetime, DAHistory.DisplayType type)
		{
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				realm.Write(() => {
					// 書込み
					DAHistory history = new DAHistory
					{
						Identifier = identifier, 
						DateTime = datetime, 
						Type = type
					};
					DAHistory realmHistory = realm.Add(history);
					Log.Debug("AppSettings", "AppSettings.AddDAHistory() => {0}", realmHistory.ToString());
				});
			}
		}

		public void RemoveDAHistory(string identifier)
		{
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var historys = realm.All<DAHistory>().Where(s => s.Identifier == identifier);
				if (historys.Count() > 0) {
					realm.Write(() => {
						realm.RemoveRange(historys);
						Log.Debug("AppSettings", "AppSettings.RemoveDAHistory({0})", identifier);
					});
				} else {
					Log.Warn("AppSettings", "AppSettings.RemoveDAHistory({0}) not found", identifier);
				}
			}
		}

		/// <summary>
		/// Removes only records strictly older than the threshold, comparing raw ticks without
		/// regard to Kind, so a record whose ticks equal threshold.Ticks is kept.
		/// </summary>
		public void RemoveOldDAHistory(string identifier, System.DateTime threshold)
		{
			using (var realm = Realm.GetInstance(mRealmConfig)) {
				var historys = realm.All<DAHistory>().Where(s => s.Identifier == identifier && s.DateTimeAsLong < threshold.Ticks);
				if (historys.Count() > 0) {
					realm.Write(() => {
						realm.RemoveRange(historys);
						Log.Debug("AppSettings", "AppSettings.RemoveOldDAHistory({0})", identifier);
					});
				} else {
					Log.Warn("AppSettings", "AppSettings.RemoveOldDAHistory({0}) not found", identifier);
				}
			}
		}
		#endregion

		/// <summary>
		/// ACCESS_FINE_LOCATION関連
		/// </summary>
		public bool IsShowAccessFineLocationPermission
		{
			// Reads false until a value has been stored, because no run-once initializer sets this
			// flag.
			get {
				return this.IsFlagValue(FLAG_SHOW_ACCESS_FINE_LOCATION_PERMISSION_ENABLED);
			}
			set {
				this.SetFlagValue(FLAG_SHOW_ACCESS_FINE_LOCATION_PERMISSION_ENABLED, value);
			}
		}
	}
}
