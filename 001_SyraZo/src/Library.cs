/*
 * Exposes the library singleton to the app. It wraps the platform ILibrary obtained through
 * Xamarin.Forms DependencyService and re-raises that object's events with itself as the sender. It
 * also switches the running mode between normal, virtual-watch and automated-test operation, and
 * records LibraryUtils.UTCTime when either non-normal mode is entered.
 */
using System;
using Xamarin.Forms;

namespace SyraZo {
	public class Library {
		internal static readonly string TAG = "SyraZo";
		public static Library Instance { get; } = new Library();

		private readonly Native.ILibrary mLibrary;

		public const int RealmSchemaVersion = 14;

		public string AppVersionName => mLibrary.AppVersionName;

		/// <summary>
		/// 比較のため時刻を集約するため、世界時計CTM0の時刻を使用して比較を行う。
		/// VirtualWatchMode開始時のUTCTimeを保持します。
		/// </summary>
		internal DateTime UTCTimeOnEnterVirtualWatchMode { get; private set; }

		/** 初期化完了イベント */
		public event EventHandler OnInitCompleted = delegate { };

		/** サービス終了通知 */
		public event EventHandler OnServiceDestroyed = delegate { };

		/** 動作モード */
		public RunningMode RunningMode { get; private set; } = RunningMode.Normal;

		/** プライバシー設定の応答イベント */
		public event EventHandler<Native.OnPrivacySettingCompletedEventArgs> OnPrivacySettingCompleted = delegate { };

		private Library() {
			mLibrary = DependencyService.Get<Native.ILibrary>();
			// These handlers are attached once, in the singleton's constructor, so platform events
			// reach subscribers for the singleton's whole lifetime.
			mLibrary.OnInitCompleted += (sender, args) => OnInitCompleted(this, args);
			mLibrary.OnServiceDestroyed += (sender, args) => OnServiceDestroyed(this, args);
			mLibrary.OnPrivacySettingCompleted += (sender, args) => {
				// A successful privacy answer whose setting is not Mandatory deletes all stored
				// data before subscribers are told.
				if (args.Success && !args.PrivacySetting.Mandatory) {
					Internal.SyraZoProperties.DeleteAllData();
				}
				OnPrivacySettingCompleted(this, args);
			};
		}

		/**
		 SyraZo の初期化
		 初期化完了すると、OnInitCompletedイベントが発行される
		 */
		public void Init() {
			mLibrary.Init();
		}

		/** 動作モードの切り替え */
		public void SetRunningMode(RunningMode runningMode, WatchConstants.WatchModel watchModel) {
			// The mode is stored before the managers switch. Only the Normal case stops the
			// virtual-watch and auto-test modes, so moving straight between the other two modes
			// stops neither.
			RunningMode = runningMode;

			var bleManager = BLEManager.Instance;
			switch (runningMode) {
				case RunningMode.Normal:
					bleManager.StopVirtualWatchMode();
					bleManager.AutoTest_StopAutoTestMode();
					LocationManager.Instance.AutoTest_StopAutoTestMode();
					break;
				case RunningMode.VirtualWatchMode:
					UTCTimeOnEnterVirtualWatchMode = LibraryUtils.UTCTime;
					bleManager.StartVirtualWatchMode(watchModel);
					break;
				case RunningMode.AutoTest:
					UTCTimeOnEnterVirtualWatchMode = LibraryUtils.UTCTime;
					bleManager.AutoTest_StartAutoTestMode(watchModel);
					LocationManager.Instance.AutoTest_StartAutoTestMode();
					break;
			}
		}

		/** 動作モードの初期値に戻す */
		public void ResetRunningMode() {
			// The Normal case does not read the model, so passing Unknown changes nothing there.
			SetRunningMode(RunningMode.Normal, WatchConstants.WatchModel.Unknown);
		}

		/** プライバシー設定の保存（内容に問わず、プライバシー設定はAPIをつかう側で望む内容を保存して良い） */
		public void SetPrivacySetting(PrivacySetting privacySetting) {
			mLibrary.SetPrivacySetting(privacySetting);
		}

		/** プライバシー設定の取得 */
		public PrivacySetting PrivacySetting => mLibrary.PrivacySetting;
	}
}
