/*
 * Coordinates the app's page stack with the watch's Bluetooth connection. It builds the root
 * navigation page, subscribes to events from the Bluetooth, location and library singletons, and
 * turns connection changes into page pushes, pops, popups and overlays. OnConnectionStateUpdated
 * sends each change to OnConnectingToWatch, OnConnectedToWatch, OnFailedToConnectWatch or
 * OnDisconnectedWatch. These share mConnectionState, mKindOfConnection and the software-update
 * wait fields, so the order in which they are read and overwritten matters. After a connection, a
 * chain of checks runs one step at a time: battery, then solar cell, then magnetic field.
 * Callbacks from the overlays move the chain on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;

using Xamarin.Forms;

namespace EvtaBex
{
	public sealed class AppModel: IDisposable
	{
		/// <summary>
		/// Restored page-stack data passed to the constructor; null means a fresh start whose root
		/// page is a SplashPage.
		/// </summary>
		List<DordarioContentPageSaveData> mSaveData;
		readonly AirDataManager mAirDataManager = AirDataManager.Instance;
		readonly Library mLibrary = Library.Instance;
		readonly BLEManager mBLEManager = BLEManager.Instance;
		readonly LocationManager mLocationManager = LocationManager.Instance;
		DordarioNavigationPage mNavigation;
		IDordarioTheme mAppTheme = new AppTheme();
		INativeAppInterface mNativeAppInterface;

		/// <summary>
		/// Holds exactly one model.
		/// </summary>
		public static readonly WatchConstants.WatchModel[] TARGET_WATCH_MODELS = new WatchConstants.WatchModel[]
		{
			WatchConstants.WatchModel.QXMJ3,
		};
		public static readonly WatchConstants.WatchModel[] ENABLE_AIRDATA_MODELS = new WatchConstants.WatchModel[]
		{
			WatchConstants.WatchModel.QXMJ3,
			WatchConstants.WatchModel.QXMJ6,
			WatchConstants.WatchModel.QXMJ7,
			WatchConstants.WatchModel.QXMJ8,
			WatchConstants.WatchModel.QXMJ5,
		};

		/// <summary>
		/// True for QXMJ3 and false for every other model.
		/// </summary>
		public static bool HasFeaturesGPS(WatchConstants.WatchModel watchModel)
		{
			return watchModel == WatchConstants.WatchModel.QXMJ3;
		}

		public static bool EnableAirDataModel(WatchConstants.WatchModel watchModel)
		{
			return true;
		}

		/// <summary>
		/// Set by DisconnectWatch just before it asks the manager to disconnect, and cleared by
		/// OnDisconnectedWatch once it has handled that disconnect.
		/// </summary>
		private bool mIsDisconnectedForAnotherWatch;
		/// <summary>
		/// Previous connection state. OnConnectionStateUpdated reads it before overwriting it, so a
		/// Disconnected that follows Connecting is treated as a failed connect rather than a normal
		/// disconnect.
		/// </summary>
		private ConnectionState mConnectionState;
		/// <summary>
		/// Unknown while connecting, set when Connected arrives, and reset to Unknown at the end of
		/// OnDisconnectedWatch. OnDisconnectedWatch and GoToFirstPage branch on it.
		/// </summary>
		private KindOfConnection mKindOfConnection;
		private bool mIsConnectingWatchRegistered;
		/// <summary>
		/// True while waiting up to 60 seconds for a watch that dropped the link for a software
		/// update to come back. While it is set, a Connecting event for that same watch does not
		/// push a new ConnectingPage.
		/// </summary>
		private bool mIsDisconnectedForUpdateWatchSoft;
		private string mUpdateWatchIdentifier = string.Empty;
		private StoppableTimer mUpdateWatchTimer;
		/// <summary>
		/// The Disconnected event that started the update wait, kept so the timeout handler can
		/// report the failure against that watch.
		/// </summary>
		private ConnectionStateUpdateEventArgs mAirDataConnection;
		private DigitalAttention mDigitalAttention;
		private DigitalAttentionResult mDigitalAttentionResult;
		/// <summary>
		/// Next step of the check chain. ProcessNextAlgorithm invokes it, and each step assigns its
		/// successor before it shows any overlay.
		/// </summary>
		private Action mNextDigitalAttentionAlgorithm;

		public AppModel(List<DordarioContentPageSaveData> saveData)
		{
			Log.Debug(string.Empty, "AppModel.AppModel| saveData is {0}null", saveData == null ? "" : "not ");

			mSaveData = saveData;

			// Copies the manager's current state so that the first event compares against the real
			// previous state instead of a default value.
			mConnectionState = mBLEManager.ConnectionState;
			mKindOfConnection = mBLEManager.KindOfConnection;

			// The background image is visible only when running on iOS, because the platform test
			// is passed as aShow.
			View backgroundView = CreateBackgroundView(Device.OS == TargetPlatform.iOS);
			if(mSaveData == null)
			{
				mNavigation = new DordarioNavigationPage(
					new SplashPage(), backgroundView, true);
			}
			else
			{
				mNavigation = new DordarioNavigationPage(mSaveData, backgroundView);
			}
			mNavigation.PopDelay = 100;
			mNavigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;

			// Every handler attached to the Bluetooth and location managers here is detached again
			// in Dispose.
			mBLEManager.OnBLEManagerStateUpdated += OnBLEManagerStateUpdated;
			mBLEManager.OnConnectionStateUpdated += OnConnectionStateUpdated;
			mBLEManager.OnAirDataUpdateAsked += OnAirDataUpdateAsked;
			mBLEManager.OnAirDataCannotUpdated += OnAirDataCannotUpdated;
			mBLEManager.OnAirDataWriteProgressUpdated += OnAirDataWriteProgressUpdated;
			mBLEManager.OnAirDataUpdateCompleted += OnAirDataUpdateCompleted;
			mIsDisconnectedForUpdateWatchSoft = false;

			mLocationManager.OnLocationManagerStateUpdated += OnLocationManagerStateUpdated;

			mLibrary.OnPrivacySettingCompleted += MLibrary_OnPrivacySettingCompleted;
		}

		/// <summary>
		/// Covers the case where Dispose was never called; mIsDisposed makes a second call do
		/// nothing.
		/// </summary>
		~AppModel()
		{
			Dispose();
		}

		private bool mIsDisposed;
		/// <summary>
		/// Runs once only, guarded by mIsDisposed. After it runs, Navigation and CurrentPage return
		/// null.
		/// </summary>
		public void Dispose()
		{
			if(!mIsDisposed)
			{
				mIsDisposed = true;

				mBLEManager.OnBLEManagerStateUpdated -= OnBLEManagerStateUpdated;
				mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;
				mBLEManager.OnAirDataUpdateAsked -= OnAirDataUpdateAsked;
				mBLEManager.OnAirDataCannotUpdated -= OnAirDataCannotUpdated;
				mBLEManager.OnAirDataWriteProgressUpdated -= OnAirDataWriteProgressUpdated;
				mBLEManager.OnAirDataUpdateCompleted -= OnAirDataUpdateCompleted;

				mLocationManager.OnLocationManagerStateUpdated -= OnLocationManagerStateUpdated;

				if(mNativeAppInterface != null)
				{
					mNativeAppInterface.AppEventHandler -= MNativeAppInterface_AppEventHandler;
				}

				mAppTheme = null;
				mNativeAppInterface = null;
				mNavigation = null;
			}
		}

		public DordarioNavigationPage Navigation
		{
			get
			{
				return mNavigation;
			}
		}

		/// <summary>
		/// The top page of the stack. It is null once Dispose has cleared the navigation, or when
		/// the top page is not a GarrezoAppPage.
		/// </summary>
		private GarrezoAppPage CurrentPage
		{
			get
			{
				if(Navigation == null)
				{
					return null;
				}

				return Navigation.PageAt(Navigation.CountPages - 1) as GarrezoAppPage;
			}
		}

		/// <summary>
		/// The page one below the top of the stack.
		/// </summary>
		private GarrezoAppPage PastPage
		{
			get
			{
				return Navigation.PageAt(Navigation.CountPages - 2) as GarrezoAppPage;
			}
		}

		public bool IsConnected
		{
			get
			{
				return (mBLEManager.ConnectingWatch != null);
			}
		}

		public IWatch ConnectingWatch
		{
			get
			{
				return mBLEManager.ConnectingWatch;
			}
		}

		/// <summary>
		/// Read and then cleared by OnConnectingToWatch, where it decides whether the
		/// ConnectingPage title is the short model name or the nickname.
		/// </summary>
		public IWatch DetectWatch
		{
			get; set;
		}

		public IDordarioTheme AppTheme()
		{
			return mAppTheme;
		}

		public string AMapApiKey
		{
			get
			{
				if(Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
				{
					return "YOUR_AMAP_IOS_API_KEY";
				}
				else
				{
					return "YOUR_AMAP_ANDROID_API_KEY";
				}
			}
		}

		private void OnBLEManagerStateUpdated(object sender, BLEManagerStateUpdateEventArgs e)
		{
			Log.Debug(string.Empty, "AppModel.OnBLEManagerStateUpdated() BLEManagerState={0}, LocationManagerState={1}",
					  e.BLEManagerState.ToString(), mLocationManager.LocationManagerState.ToString());

			// While a ConnectingPage is on top, the connection flow manages its own popups, so
			// Bluetooth state changes are ignored.
			GarrezoAppPage currentPage = this.CurrentPage;
			if((currentPage is ConnectingPage))
			{
				return;
			}

			if(!AppSettings.Instance.IsEulaAgreed || !mLibrary.PrivacySetting.IsAnswered)
			{
				//何もしない
				return;
			}

			// Goes back to the first page and shows a popup when Bluetooth is disabled. It does
			// the same when Bluetooth is enabled but location is off and scanning needs location,
			// for example Enable, Disable and true. In every other case both popups are hidden.
			if(e.BLEManagerState == BLEManagerState.Disable ||
				(
					e.BLEManagerState == BLEManagerState.Enable &&
					mLocationManager.LocationManagerState == LocationManagerState.Disable &&
					mLocationManager.IsNeedLocationEnabledForScan
				)
			 )
			{
				BackToFirstPageForBtOffPopup();
			}
			else
			{
				HideBtOffPopup();
				HideLocationOffPopup();
			}
		}

		private void OnLocationManagerStateUpdated(object sender, LocationManagerStateUpdateEventArgs e)
		{
			Log.Debug(string.Empty, "AppModel.OnLocationManagerStateUpdated() BLEManagerState={0}, LocationManagerState={1}",
					  mBLEManager.BLEManagerState.ToString(), e.LocationManagerState.ToString());

			if(!AppSettings.Instance.IsEulaAgreed || !mLibrary.PrivacySetting.IsAnswered)
			{
				//何もしない
				return;
			}

			// Only the location-off combination leads to the first page. Every other combination,
			// including Bluetooth being disabled, takes the else branch and hides both popups.
			if(mBLEManager.BLEManagerState == BLEManagerState.Enable &&
			   e.LocationManagerState == LocationManagerState.Disable &&
			   mLocationManager.IsNeedLocationEnabledForScan
			 )
			{
				BackToFirstPageForBtOffPopup();
			}
			else
			{
				HideBtOffPopup();
				HideLocationOffPopup();
			}
		}

		private void OnConnectionStateUpdated(object sender, ConnectionStateUpdateEventArgs e)
		{
			Log.Debug(string.Empty, "AppModel.OnConnectionStateUpdated| " +
					  "Watch={0}, Kind={1}, State={2}, IsDisconnectedForUpdateWatchSoft={3}",
					  e.Watch.ModelName, e.KindOfConnection, e.ConnectionState, e.IsDisconnectedForUpdateWatchSoft);

			// Before consent the state is still recorded, so that later transitions are judged
			// against the true previous state.
			if(!AppSettings.Instance.IsEulaAgreed || !mLibrary.PrivacySetting.IsAnswered)
			{
				mConnectionState = e.ConnectionState;
				mKindOfConnection = e.KindOfConnection;

				//何もしない
				return;
			}

			switch(e.ConnectionState)
			{
			case ConnectionState.Connecting:
				// Remembers whether the watch was already registered when connecting began.
				// OnFailedToConnectWatch compares this with the registry at failure time to spot a
				// watch that was deleted during the attempt.
				mIsConnectingWatchRegistered = (mBLEManager.RegisteredWatches.Find(delegate(RegisteredWatch w) {
					return (w.Identifier == e.Watch.Identifier);
				}) != null);

				EscapeDemoMode(false);

				// A different watch connecting ends the software-update wait for the earlier
				// watch.
				if(mIsDisconnectedForUpdateWatchSoft && e.Watch.Identifier != mUpdateWatchIdentifier)
				{
					mIsDisconnectedForUpdateWatchSoft = false;
				}

				// Stop only clears a running flag. The pending delay still finishes, but its
				// handler is no longer raised.
				if(mUpdateWatchTimer != null)
				{
					mUpdateWatchTimer.Stop();
					mUpdateWatchTimer = null;
				}

				// When the same watch reconnects after its update, the existing screen stays and
				// no ConnectingPage is pushed.
				if(!mIsDisconnectedForUpdateWatchSoft)
				{
					OnConnectingToWatch(e.Watch);
				}
				break;
			case ConnectionState.Connected:
				mIsDisconnectedForUpdateWatchSoft = false;
				OnConnectedToWatch(e.Watch, e.KindOfConnection);
				break;
			case ConnectionState.Disconnected:
				App.ProcessDigitalAttentionNextConnected = true;
				mIsDisconnectedForUpdateWatchSoft = false;
				App.ProcessDigitalAttentionNextConnected = true;

				if(mUpdateWatchTimer != null)
				{
					mUpdateWatchTimer.Stop();
					mUpdateWatchTimer = null;
				}

				// For a software-update disconnect, a 60000 ms timer starts. If no Connecting or
				// Disconnected event stops it first, AirDataTimerEventHandler reports the attempt
				// as failed.
				if(e.IsDisconnectedForUpdateWatchSoft)
				{
					mIsDisconnectedForUpdateWatchSoft = true;
					mUpdateWatchIdentifier = e.Watch.Identifier;
					mUpdateWatchTimer = new StoppableTimer(60000);
					mUpdateWatchTimer.Handler += AirDataTimerEventHandler;
					mUpdateWatchTimer.Start();
					mAirDataConnection = e;
				}
				else if(mConnectionState == ConnectionState.Connecting)
				{
					OnFailedToConnectWatch(e.Watch);
				}
				else
				{
					OnDisconnectedWatch(e.Watch);
				}
				break;
			}
			// Assigned only after the switch, so the branches above still see the previous state.
			mConnectionState = e.ConnectionState;
		}

		/// <summary>
		/// Runs when the update wait times out. It ends the wait, reports a failed connect for the
		/// saved watch, and records the state as Disconnected.
		/// </summary>
		private void AirDataTimerEventHandler(StoppableTimer sender)
		{
			mUpdateWatchTimer = null;
			mIsDisconnectedForUpdateWatchSoft = false;
			OnFailedToConnectWatch(mAirDataConnection.Watch);
			mConnectionState = ConnectionState.Disconnected;
		}

		private async void OnAirDataUpdateAsked(object sender, OnAirDataUpdateAskedEventArgs e)
		{
			Log.Debug(string.Empty, "AppModel.OnAirDataUpdateAsked| Watch={0}, AirData={1}",
					  e.Watch.ModelName, e.AirData.ToString());

			if(!AppSettings.Instance.IsEulaAgreed || !mLibrary.PrivacySetting.IsAnswered)
			{
				//何もしない
				return;
			}

			// The work is queued onto the main thread, so the await finishes once the queueing is
			// done, not when the user answers.
			await Task.Run(() =>
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					bool isConfirmed = false;
					// If no ConnectingPage is on top, the answer stays false and the update is
					// declined.
					ConnectingPage connectingPage = this.CurrentPage as ConnectingPage;

					if(connectingPage != null)
					{
						bool result = await connectingPage.OnAirDataUpdateAsked(e);
						isConfirmed = result;
					}

					// The answer is sent for the manager's current connecting watch, not for
					// e.Watch, and it is skipped when no watch is connecting.
					if(mBLEManager.ConnectingWatch != null)
					{
						mBLEManager.SetAirDataUpdateAskResult(mBLEManager.ConnectingWatch.Identifier, e.AirData, isConfirmed);
					}
				});
			});
		}

		private void OnAirDataCannotUpdated(object sender, OnAirDataCannotUpdatedEventArgs e)
		{
			Log.Debug(string.Empty, "AppModel.OnAirDataCannotUpdated| Watch={0}, AirData={1}",
					  e.Watch.ModelName, e.AirData.ToString());

			if(!AppSettings.Instance.IsEulaAgreed || !mLibrary.PrivacySetting.IsAnswered)
			{
				//何もしない
				return;
			}

			// This ends any software-update wait. CurrentPage must not be null here, because it is
			// dereferenced without a check.
			mIsDisconnectedForUpdateWatchSoft = false;
			CurrentPage.DismissAlert();
			CurrentPage.DismissGlobalAlert();

			ConnectingPage connectingPage = this.CurrentPage as ConnectingPage;
			if(connectingPage != null)
			{
				connectingPage.OnAirDataCannotUpdated(e);
			}
		}

		private void OnAirDataWriteProgressUpdated(object sender, OnAirDataWriteProgressUpdatedEventArgs e)
		{
			Log.Debug(string.Empty, "AppModel.OnAirDataWriteProgressUpdated| Watch={0}, AirData={1}",
					  e.Watch.ModelName, e.AirData.ToString());

			if(!AppSettings.Instance.IsEulaAgreed || !mLibrary.PrivacySetting.IsAnswered)
			{
				//何もしない
				return;
			}

			// Progress goes only to a ConnectingPage on top and is dropped otherwise.
			ConnectingPage connectingPage = this.CurrentPage as ConnectingPage;
			if(connectingPage != null)
			{
				connectingPage.OnAirDataWriteProgressUpdated(e);
			}
		}

		private void OnAirDataUpdateCompleted(object sender, OnAirDataUpdateCompletedEventArgs e)
		{
			Log.Debug(string.Empty, "AppModel.OnAirDataUpdateCompleted| Watch={0}, AirData={1}",
					  e.Watch.ModelName, e.AirData.ToString());

			if(!AppSettings.Instance.IsEulaAgreed || !mLibrary.PrivacySetting.IsAnswered)
			{
				//何もしない
				return;
			}

			// Same handling as OnAirDataCannotUpdated: it clears the wait flag, dismisses alerts
			// on the top page, and then forwards to a ConnectingPage.
			mIsDisconnectedForUpdateWatchSoft = false;
			CurrentPage.DismissAlert();
			CurrentPage.DismissGlobalAlert();

			ConnectingPage connectingPage = this.CurrentPage as ConnectingPage;
			if(connectingPage != null)
			{
				connectingPage.OnAirDataUpdateCompleted(e);
			}
		}

		private void OnConnectingToWatch(IWatch watch)
		{
			Log.Debug(string.Empty, "AppModel.OnConnectingToWatch| Watch={0}", watch.ModelName);

			// Kind stays Unknown until Connected arrives. Every alert, sheet and overlay on the
			// top page is cleared before the ConnectingPage is pushed.
			mKindOfConnection = KindOfConnection.Unknown;
			CurrentPage.DismissAlert();
			CurrentPage.DismissActionSheet();
			CurrentPage.HideOverlay();
			CurrentPage.HideDAChargingOverlay();
			CurrentPage.HideDAContactSupportOverlay();
			CurrentPage.HideDAMagneticEnvironmentOverlay();
			CurrentPage.HideNetworkErrorOverlay();

			EscapeDemoMode(false);

			// The short model name is kept only when DetectWatch is the watch being connected.
			// When DetectWatch is null or has another identifier, the connecting watch's nickname
			// is used.
			var name = WatchUtils.GetShortModelName(watch.WatchModel);
			if(DetectWatch != null)
			{
				if(DetectWatch.Identifier != mBLEManager.ConnectingWatch.Identifier)
				{
					name = mBLEManager.ConnectingWatch.NickName;
				}
			}
			else
			{
				name = mBLEManager.ConnectingWatch.NickName;
			}

			// Cleared so that a detected watch affects only one connection attempt.
			DetectWatch = null;

			Navigation.Push(ConnectingPage.Create(watch.WatchModel, name), false, null, null, true);
		}

		private async void OnConnectedToWatch(IWatch watch, KindOfConnection kindOfConnection)
		{
			Log.Debug(string.Empty, "AppModel.OnConnectedToWatch| Watch={0}, Kind={1}", watch.ModelName, kindOfConnection);

			// Stored before the switch because OnDisconnectedWatch later branches on this value.
			mKindOfConnection = kindOfConnection;

			AdobeAnalytics.AdobeMobileAnalytics analytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
			// Whether analytics data is sent follows the user's privacy-setting option.
			var sendAnalyticsData = mLibrary.PrivacySetting.OptionAdobeAnalytics;

			switch(kindOfConnection)
			{
			case KindOfConnection.Reconnect:
			case KindOfConnection.NewConnect:
				
				// Reconnect is logged as Normal and NewConnect as Diagnostic.
				analytics.ActionFinishBLEConnection(mKindOfConnection == KindOfConnection.Reconnect ?
													AdobeAnalytics.KindOfConnection.Normal : AdobeAnalytics.KindOfConnection.Diagnostic,
													sendAnalyticsData);

				ConnectingPage connectingPage = this.CurrentPage as ConnectingPage;
				if(connectingPage != null)
				{
					connectingPage.ShowConnectedPage(mKindOfConnection);
				}
				break;
			case KindOfConnection.FirmwareUpdate:
				analytics.ActionFinishBLEConnection(AdobeAnalytics.KindOfConnection.FirmwareUpdate, sendAnalyticsData);

				BackToHomePage(mBLEManager.LastConnectedWatch);
				break;
			case KindOfConnection.AutoTimeConnect:
				analytics.ActionFinishBLEConnection(AdobeAnalytics.KindOfConnection.AirDataUpdate, sendAnalyticsData);
				BackToHomePage(watch, ShowGetTimeConnectPopup);
				break;
			case KindOfConnection.FindMe:
				analytics.ActionFinishBLEConnection(AdobeAnalytics.KindOfConnection.FindMyWatch, sendAnalyticsData);
				await ShowFindMePopup();
				break;
			}
		}

		public void CancelAirDataUpdate(string identifier, AirData airData)
		{
			mBLEManager.CancelAirDataUpdate(identifier, airData);
		}

		private async void OnFailedToConnectWatch(IWatch watch)
		{
			// Looks up the watch in the registry as it is now. Together with
			// mIsConnectingWatchRegistered this gives four outcomes: deleted during the attempt,
			// still registered, never registered, or newly registered.
			RegisteredWatch rw = mBLEManager.RegisteredWatches.Find(delegate(RegisteredWatch w) {
				return (w.Identifier == watch.Identifier);
			});

			Log.Debug(string.Empty, "AppModel.OnFailedToConnectWatch| Watch={0}, Registerd={1}, mIsConnectingWatchRegistered={2}",
					  watch.ModelName, rw != null, mIsConnectingWatchRegistered);

			AdobeAnalytics.AdobeMobileAnalytics analytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
			analytics.ActionFailedBLEConnection();

			if(mIsConnectingWatchRegistered)
			{
				if(rw == null)
				{
					//接続しようとした時計を削除

					//この端末で一度も接続したことがない時計を削除した場合、ModelSelectPageからSplasPageに戻りたいが
					//ModelSelectPageとSplashPage直後のHomePageは区別できないので、
					//次の手順を踏むことで、Removeで消したページの代わりにModelSelectPageを挿入してからPopすることで実質SplashPageに戻る
					//背景や機種選択後のタイトル背景の敵別を防ぐ。

					AppSettings.Instance.DeleteWatchInfo(watch.Identifier);

					// If no watch has ever connected, the stack is rebuilt down to a
					// ModelSelectPage. Otherwise the app returns to the last connected watch's
					// home page.
					RegisteredWatch lastConnectedWatch = mBLEManager.LastConnectedWatch;
					if(lastConnectedWatch == null)
					{
						Navigation.RemoveAllBackgroundPages();

						Navigation.InsertPage(new ModelSelectPage(), 0, CreateBackgroundView(true));
						Navigation.Pop(true, null, null);
					}
					else
					{
						BackToHomePage(lastConnectedWatch);
					}
				}
				else
				{
					//HomePageに戻る
					BackToHomePage(rw, RemovePrevisousPageAndShowBtOFFPopupIfNeed, false);
				}
			}
			else
			{
				if(rw == null)
				{
					//接続できなかった機種選択中の時計がペアリング保存から削除されている

					//「接続できませんでした」を表示して機種選択に戻る
					await CurrentPage.DisplayAlert(Resx.AppResources.failed_to_connect, Resx.AppResources.please_try_again, Resx.AppResources.ok);
					// Enable and Reboot both pop the page. Any other Bluetooth state returns to
					// the first page and shows the Bluetooth-off popup instead.
					if(mBLEManager.BLEManagerState == BLEManagerState.Enable)
					{
						//本来は不要であるが、paircore連携で間に希に下記のタイミングになることがある
						Navigation.Pop(true, null, null);
					}
					else if(mBLEManager.BLEManagerState == BLEManagerState.Reboot)
					{
						//本来は不要であるが、paircore連携で間に希に下記のタイミングになることがある
						Navigation.Pop(true, null, null);
					}
					else
					{
						BackToFirstPageForBtOffPopup();
					}
				}
				else
				{
					//チュートリアルを表示してリトライ
					ConnectingPage connectingPage = this.CurrentPage as ConnectingPage;
					if(connectingPage != null)
					{
						connectingPage.ShowConnectedPage(KindOfConnection.Reconnect);
					}
				}
			}
		}

		private void OnDisconnectedWatch(IWatch watch)
		{
			// Interaction is turned back on first, because a disconnect can happen in the middle
			// of a transition that had disabled it.
			Navigation.IsUserInteractionEnable = true;

			switch(mKindOfConnection)
			{
			case KindOfConnection.Reconnect:
			case KindOfConnection.NewConnect:
				// Set only by DisconnectWatch, so the user chose to switch watches. Pops to the
				// last ModelSelectPage in the stack. If there is none, a ModelSelectPage and then
				// a HomePage are both inserted at index 0, which leaves the HomePage underneath.
				if(mIsDisconnectedForAnotherWatch)
				{
					mIsDisconnectedForAnotherWatch = false;

					DordarioContentPage modelSelectPage = null;
					for(int i = 0; i < Navigation.CountPages; i++)
					{
						DordarioContentPage page = Navigation.PageAt(i);
						if(page.GetType().Equals(typeof(ModelSelectPage)))
						{
							modelSelectPage = page;
						}
					}
					if(modelSelectPage == null)
					{
						modelSelectPage = new ModelSelectPage();
						Navigation.InsertPage(modelSelectPage, 0, CreateBackgroundView(true));

						HomePage homePage = NewHomePage(false);
						Navigation.InsertPage(homePage, 0, CreateHomeBackgroundView(homePage.Watch));
					}

					Navigation.PopTo(modelSelectPage, false, null, () => ShowBtDisconnectOverlayIfNeed(), true);
				}
				else
				{
					// Goes home with the disconnect overlay unless a PPLCertificatePage is
					// somewhere in the stack or Bluetooth is not enabled. The magnetic-environment
					// overlay on the top page is disconnected in every case.
					GarrezoAppPage ppCertifacatePage = FindPage(typeof(PPLCertificatePage));
					if(ppCertifacatePage == null && mBLEManager.BLEManagerState == BLEManagerState.Enable)
					{
						BackToHomePage(null, () => ShowBtDisconnectOverlayIfNeed(), true);
					}

					CurrentPage?.DisconnectDAMagneticEnvironmentOverlay();
				}
				break;
			case KindOfConnection.FirmwareUpdate:
				BackToHomePage(mBLEManager.LastConnectedWatch);
				break;
			case KindOfConnection.AutoTimeConnect:
				// For AutoTimeConnect the page stack is left as it is, and only an existing
				// HomePage is refreshed.
				HomePage hp = FindHomePage();
				hp?.UpdateView();
				break;
			case KindOfConnection.FindMe:
				HideFindMePopup();
				BackToHomePage(watch);
				break;
			}

			// Reset after every branch, so the next disconnect is not mistaken for one of this
			// connection's kind.
			mKindOfConnection = KindOfConnection.Unknown;
		}

		private bool IsBtOffPopup()
		{
			// False when there is no current page.
			var result = CurrentPage?.IsBtOffPopup() == true;
			return result;
		}

		private void ShowBtOffPopup()
		{
			// If a HomePage is on top, it switches to its default card before the popup appears.
			ShowDefaultCard();
			CurrentPage?.ShowBtOffPopup();
		}

		private void HideBtOffPopup()
		{
			CurrentPage?.HideBtOffPopup();
		}

		private void ShowBtRebootOverlay()
		{
			CurrentPage?.ShowBtRebootOverlay();
		}

		private void HideBtRebootOverlay()
		{
			CurrentPage?.HideBtRebootOverlay();
		}

		private void ShowLocationOffPopup()
		{
			CurrentPage?.ShowLocationOffPopup();
		}

		private void HideLocationOffPopup()
		{
			// Dismisses whatever alert is on the top page, not only the location alert.
			CurrentPage?.DismissAlert();
		}

		private void ShowBtDisconnectOverlay()
		{
			CurrentPage?.ShowBtDisconnectOverlay();
		}

		private void HideBtDisconnectOverlay()
		{
			CurrentPage?.HideBtDisconnectOverlay();
		}

		private void ShowGetTimeConnectPopup()
		{
			CurrentPage?.ShowGetTimeConnectPopup();
		}

		private Task ShowFindMePopup()
		{
			// Returns null when there is no current page.
			return CurrentPage?.ShowFindMePopup();
		}

		private void HideFindMePopup()
		{
			CurrentPage?.DismissAlert();
		}

		/// <summary>
		/// プライバシー設定が終わった直後に、ここだけコールすること。
		/// </summary>
		public void ShowBluetoothOffPopupIfNeedFromPP()
		{
			ShowBluetoothOffPopupIfNeed();
		}

		public void ShowBluetoothOffPopupIfNeed()
		{
			// The four ShowXxxIfNeed methods each hide the other three indicators before showing
			// their own, so at most one is visible. Bluetooth-off is checked first, and
			// location-off only when Bluetooth is not disabled.
			bool showBtOffPopup = (mBLEManager.BLEManagerState == BLEManagerState.Disable);
			if(showBtOffPopup)
			{
				HideLocationOffPopup();
				HideBtRebootOverlay();
				HideBtDisconnectOverlay();

				ShowBtOffPopup();
			}
			else
			{
				HideBtOffPopup();

				ShowLocationOffPopupIfNeed();
			}
		}

		public bool ShowBluetoothRebootPopupIfNeed()
		{
			bool showBtRebootPopup = (mBLEManager.BLEManagerState == BLEManagerState.Reboot);
			if(showBtRebootPopup)
			{
				HideLocationOffPopup();
				HideBtOffPopup();
				HideBtDisconnectOverlay();

				ShowBtRebootOverlay();
			}
			else
			{
				HideBtRebootOverlay();
			}

			return showBtRebootPopup;
		}

		private bool ShowLocationOffPopupIfNeed()
		{
			bool showLocationOffPopup = (mBLEManager.BLEManagerState == BLEManagerState.Enable &&
										 mLocationManager.LocationManagerState == LocationManagerState.Disable &&
										 mLocationManager.IsNeedLocationEnabledForScan);
			if(showLocationOffPopup)
			{
				HideBtRebootOverlay();
				HideBtOffPopup();
				HideBtDisconnectOverlay();

				ShowLocationOffPopup();
			}
			else
			{
				HideLocationOffPopup();
			}

			return showLocationOffPopup;
		}

		private bool ShowBtDisconnectOverlayIfNeed()
		{
			// Shown only when Bluetooth is enabled. In any other state the overlay is hidden
			// instead.
			bool showBtOverlay = (mBLEManager.BLEManagerState == BLEManagerState.Enable);
			if(showBtOverlay)
			{
				HideLocationOffPopup();
				HideBtOffPopup();
				HideBtRebootOverlay();

				ShowBtDisconnectOverlay();
			}
			else
			{
				HideBtDisconnectOverlay();
			}

			return showBtOverlay;
		}

		public void SetReconnectionEnabled(bool enable)
		{
			if(enable)
			{
				BLEManager.Instance.RequestReconnectRegisteredWatches();
			}
			else
			{
				BLEManager.Instance.RequestCancelReconnectRegisteredWatches();
			}
		}

		public static PrivacySetting PrivacySetting
		{
			get
			{
				return Library.Instance.PrivacySetting;
			}
		}

		/// <summary>
		/// Holds a single pending callback. Calling WritePrivacySetting again before completion
		/// replaces the earlier callback, which is then never called.
		/// </summary>
		private Action<bool> mPrivacySettingFinished = null;

		public void WritePrivacySetting(PrivacySetting setting, Action<bool> finished = null)
		{
			mPrivacySettingFinished = finished;
			mLibrary.SetPrivacySetting(setting);
		}

		private void MLibrary_OnPrivacySettingCompleted(object sender, OnPrivacySettingCompletedEventArgs e)
		{
			if(mPrivacySettingFinished != null)
			{
				// Copied and cleared before it is invoked, so the callback can start another write
				// without its own new callback being wiped.
				Action<bool> temp = mPrivacySettingFinished;

				mPrivacySettingFinished = null;

				temp(e.Success);
			}
		}

		public void DisconnectWatchForAnotherWatch()
		{
			DisconnectWatch();
		}

		private void DisconnectWatch()
		{
			// Must be set before the disconnect request so that OnDisconnectedWatch sees it when
			// the Disconnected event arrives.
			mIsDisconnectedForAnotherWatch = true;
			mBLEManager.DisconnectWatch();
		}

		public void DeleteWatch(RegisteredWatch registeredWatch)
		{
			string identifier = registeredWatch.Identifier;

			// App-side info for the identifier is deleted first, then the registration itself.
			AppSettings.Instance.DeleteWatchInfo(identifier);
			registeredWatch.Delete();
		}

		public void GoToHomePageAfterConnected(KindOfConnection aKindOfConnection, bool animated, PageTransitionAnimationCreator animCreator = null)
		{
			GarrezoAppPage currentPage = CurrentPage;
			// Cleared on every call. A new instance is made here only when a HomePage is already
			// on top and a watch is connecting.
			mDigitalAttention = null;

			// When a HomePage is already on top, it is refreshed in place and nothing is pushed.
			if(currentPage is HomePage)
			{
				//履歴情報でIndexから探し出すのではなく、現在のページがHomePageの場合は現在のページに戻る
				IWatch connectedWatch;
				if(mBLEManager.ConnectingWatch != null)
				{
					connectedWatch = mBLEManager.ConnectingWatch;
					mDigitalAttention = new DigitalAttention(connectedWatch.Identifier);
				}
				else
				{
					connectedWatch = mBLEManager.LastConnectedWatch;
				}

				HomePage homePage = currentPage as HomePage;
				homePage.UpdateView();

				return;
			}

			// Does nothing in demo mode, which leaves the lower pages in the stack.
			RemovePreviousPages();

			// With no connecting watch, the last connected watch's home is pushed, and the
			// Bluetooth-off popup is checked once the push completes.
			if(mBLEManager.ConnectingWatch == null)
			{
				Navigation.Push(HomePage.Create(mBLEManager.LastConnectedWatch, false), CreateHomeBackgroundView(mBLEManager.ConnectingWatch), animated, animCreator, RemovePrevisousPageAndShowBtOFFPopupIfNeed, false);
				return;
			}

			if((aKindOfConnection == KindOfConnection.Reconnect) || (aKindOfConnection == KindOfConnection.NewConnect))
			{
				string identifier = mBLEManager.ConnectingWatch.Identifier;
				AppSettings appSettings = AppSettings.Instance;
				PPLAuthenticate pplAuthentication = PPLAuthenticate.Instance;

				// The certificate page is shown when the serial status is Incomplete or when the
				// serial held by PPLAuthenticate differs from the one stored in the app settings.
				bool isDisplayPPLCertifacatePage =
					((pplAuthentication.GetSerialStatus(identifier) == PPLSerialStatus.Incomplete) ||
					 (pplAuthentication.GetSerial(identifier) != appSettings.GetWatchSerialNo(identifier)));
				if(isDisplayPPLCertifacatePage)
				{
					Navigation.Push(
						new PPLCertificatePage(mBLEManager.ConnectingWatch,
											   pplAuthentication.GetSerial(identifier), pplAuthentication.GetSerialStatus(identifier),
											   Navigation.ContentsArea.Width, Navigation.ContentsArea.Height),
						new BoxView() { BackgroundColor = Color.Black },
						false,
						null,
						Navigation.RemoveAllBackgroundPages);
				}
				else
				{
					// Only a Reconnect passes true as HomePage.Create's second argument.
					bool isSendGetDailyResultFirst = (aKindOfConnection == KindOfConnection.Reconnect);

					// When the menu option is enabled, the push's completion action also starts
					// the check chain.
					if(AppSettings.Instance.DordarioMenuDigitalAttentionEnabled)
					{
						Navigation.Push(HomePage.Create(mBLEManager.ConnectingWatch, isSendGetDailyResultFirst),
										CreateHomeBackgroundView(mBLEManager.ConnectingWatch),
										animated,
										animCreator,
										RemovePrevisousPageAndShowDigitalAttentionIfNeed,
										false);
					}
					else
					{
						Navigation.Push(HomePage.Create(mBLEManager.ConnectingWatch, isSendGetDailyResultFirst),
										CreateHomeBackgroundView(mBLEManager.ConnectingWatch),
										animated,
										animCreator,
										Navigation.RemoveAllBackgroundPages,
										false);
					}
				}
			}
			else
			{
				//case FirmwareUpdate, FindMyWatch, AirDataUpdate:
				Navigation.Push(HomePage.Create(mBLEManager.ConnectingWatch, false), CreateHomeBackgroundView(mBLEManager.ConnectingWatch), animated, animCreator, Navigation.RemoveAllBackgroundPages);
			}
		}

		private void RemovePrevisousPageAndShowBtOFFPopupIfNeed()
		{
			Navigation.RemoveAllBackgroundPages();
			ShowBluetoothOffPopupIfNeed();
		}

		public void IsShowDigitalAttention()
		{
			if(AppSettings.Instance.DordarioMenuDigitalAttentionEnabled)
			{
				RemovePrevisousPageAndShowDigitalAttentionIfNeed();
			}
			else
			{
				Navigation.RemoveAllBackgroundPages();
			}
		}

		private void RemovePrevisousPageAndShowDigitalAttentionIfNeed()
		{
			Navigation.RemoveAllBackgroundPages();

			// The chain runs only while connected and while the app-wide flag is set. The flag is
			// cleared here and set again on every Disconnected, so the chain runs once per
			// connection.
			if(mBLEManager.ConnectionState == ConnectionState.Connected &&
				App.ProcessDigitalAttentionNextConnected)
			{
				App.ProcessDigitalAttentionNextConnected = false;
				mDigitalAttention = new DigitalAttention(mBLEManager.ConnectingWatch.Identifier);
				ProcessAlgorithm1();
			}
		}

		private void ProcessAlgorithm1()
		{
			// The next step is set before any overlay is shown, so closing the overlay
			// (SetToCloseChargeWarning or NotifyDAContactSupportOverlayClose) resumes with the
			// solar-cell check. SupportCenter takes priority over ChargeWarning, and if neither
			// applies the chain goes on at once.
			mDigitalAttentionResult = mDigitalAttention.CheckBattery();
			mNextDigitalAttentionAlgorithm = ProcessAlgorithm2;

			if(mDigitalAttentionResult.DisplayTypeSet.Contains(DigitalAttentionDisplayType.SupportCenter))
			{
				ShowDAChargingOverlay(isSupportCenterButton: true, isSupportCenterSolarCell: false);
			}
			else if(mDigitalAttentionResult.DisplayTypeSet.Contains(DigitalAttentionDisplayType.ChargeWarning))
			{
				ShowDAChargingOverlay(isSupportCenterButton: false, isSupportCenterSolarCell: false);
			}
			else
			{
				ProcessNextAlgorithm();
			}
		}

		private void ProcessNextAlgorithm()
		{
			// Does nothing when no step has been set.
			mNextDigitalAttentionAlgorithm?.Invoke();
		}

		public void SetToCloseChargeWarning()
		{
			mDigitalAttentionResult?.SetToCloseChargeWarning();

			ProcessNextAlgorithm();
		}

		public void SetToShowSupportCenter()
		{
			// Records the choice and drops the result without moving the chain on.
			mDigitalAttentionResult?.SetToShowSupportCenter();
			mDigitalAttentionResult = null;
		}

		public void SetToCloseMagneticField()
		{
			mDigitalAttentionResult?.SetToCloseMagneticField();
			mDigitalAttentionResult = null;
		}

		public void NotifyDAContactSupportOverlayClose()
		{
			ProcessNextAlgorithm();
		}

		private void ProcessAlgorithm2()
		{
			// Same pattern as the battery step, except that a SupportCenter result here passes
			// isSupportCenterSolarCell as true. The next step is the magnetic-field check.
			mDigitalAttentionResult = mDigitalAttention.CheckSolarCell();
			mNextDigitalAttentionAlgorithm = ProcessAlgorithm3;

			if(mDigitalAttentionResult.DisplayTypeSet.Contains(DigitalAttentionDisplayType.SupportCenter))
			{
				ShowDAChargingOverlay(isSupportCenterButton: true, isSupportCenterSolarCell: true);
			}
			else if(mDigitalAttentionResult.DisplayTypeSet.Contains(DigitalAttentionDisplayType.ChargeWarning))
			{
				ShowDAChargingOverlay(isSupportCenterButton: false, isSupportCenterSolarCell: false);
			}
			else
			{
				ProcessNextAlgorithm();
			}
		}

		private void ProcessAlgorithm3()
		{
			// The last step. It does not reassign mNextDigitalAttentionAlgorithm, so a later
			// ProcessNextAlgorithm call runs the magnetic check again.
			mDigitalAttentionResult = mDigitalAttention.CheckMagneticField();

			if(mDigitalAttentionResult.DisplayTypeSet.Contains(DigitalAttentionDisplayType.MagneticField))
			{
				ShowDAMagneticEnvironmentOverlay();
			}
		}

		private void ShowDAChargingOverlay(bool isSupportCenterButton, bool isSupportCenterSolarCell)
		{
			CurrentPage?.ShowDAChargingOverlay(isSupportCenterButton, isSupportCenterSolarCell);
		}

		private void HideDAChargingOverlay()
		{
			CurrentPage?.HideDAChargingOverlay();
		}

		private void ShowDAMagneticEnvironmentOverlay()
		{
			CurrentPage?.ShowDAMagneticEnvironmentOverlay();
		}

		private void HideDAMagneticEnvironmentOverlay()
		{
			CurrentPage?.HideDAMagneticEnvironmentOverlay();
		}

		public void BackToHomePage(IWatch watch = null, Action homeAppearedTask = null, bool forcePop = false)
		{
			// With a HomePage already on top, that page is refreshed and watch is ignored.
			// Otherwise the first HomePage from the bottom of the stack is the target.
			HomePage homePage = CurrentPage as HomePage;
			if(homePage == null)
			{
				homePage = FindHomePage();
				if(homePage == null)
				{
					//履歴情報に見つからなかったので、新たに履歴情報最終ページとしてHomePageを挿入
					if(watch == null)
					{
						// If neither watch nor the last connected watch is available, nothing is
						// inserted and the stack does not change.
						watch = mBLEManager.LastConnectedWatch;
					}
					if(watch != null)
					{
						HomePage homeGarrezoPage = HomePage.Create(watch, false);
						Navigation.InsertPage(homeGarrezoPage, 0, CreateHomeBackgroundView(watch));
						Navigation.PopTo(homeGarrezoPage, false, null, homeAppearedTask, forcePop);
					}
				}
				else
				{
					//履歴情報で見つかったので、そのページに戻る
					if(watch == null)
					{
						Navigation.PopTo(homePage, false, null, () =>
						{
							homePage.UpdateView();
							homeAppearedTask?.Invoke();
						}, forcePop);
					}
					else
					{
						if(homePage.Watch.Identifier == watch.Identifier)
						{
							Navigation.PopTo(homePage, false, null, () =>
							{
								homePage.UpdateView();
								homeAppearedTask?.Invoke();
							}, forcePop);
						}
						else
						{
							//別の時計のHomePageが見つかったので、watchのHomePageを挿入
							uint pageIndex = (uint)Navigation.PageIndex(homePage);

							var newHomePage = HomePage.Create(watch, false);
							Navigation.InsertPage(newHomePage, pageIndex, CreateHomeBackgroundView(watch));
							Navigation.PopTo(newHomePage, false, null, homeAppearedTask, forcePop);
						}
					}
				}
			}
			else
			{
				homePage.UpdateView();
				homeAppearedTask?.Invoke();
			}
		}

		public void GoToFirstPage()
		{
			IDependencyUtils dependUtils = DependencyService.Get<IDependencyUtils>();
			// App permissions are requested before every navigation this method makes.
			dependUtils.RequestAppPermissions();

			switch(mBLEManager.ConnectionState)
			{
			case ConnectionState.Disconnected:
				{
					DordarioContentPage gotoPage = null;
					// Inserts the page at the bottom and pops to it, which removes everything
					// above. The Bluetooth popup check runs after the pop.
					if(mBLEManager.LastConnectedWatch != null)
					{
						gotoPage = HomePage.Create(mBLEManager.LastConnectedWatch, false);
						Navigation.InsertPage(gotoPage, 0, CreateHomeBackgroundView(mBLEManager.LastConnectedWatch));
					}
					else
					{
						gotoPage = new ModelSelectPage();
						Navigation.InsertPage(gotoPage, 0, CreateBackgroundView(true));
					}
					Navigation.PopTo(gotoPage, false, null, ShowBluetoothOffPopupIfNeed);
				}
				break;

			case ConnectionState.Connecting:
				mKindOfConnection = KindOfConnection.Unknown;

				if(mBLEManager.ConnectingWatch != null)
				{
					Navigation.Push(
						ConnectingPage.Create(mBLEManager.ConnectingWatch.WatchModel, mBLEManager.ConnectingWatch.NickName), false
					);
				}
				break;
			case ConnectionState.Connected:
				{
					string identifier = mBLEManager.ConnectingWatch.Identifier;
					AppSettings appSettings = AppSettings.Instance;
					PPLAuthenticate pplAuthentication = PPLAuthenticate.Instance;

					bool isDisplayPPLCertifacatePage =
						((pplAuthentication.GetSerialStatus(identifier) == PPLSerialStatus.Incomplete) ||
						 (pplAuthentication.GetSerial(identifier) != appSettings.GetWatchSerialNo(identifier)));

					GarrezoAppPage toPage;
					View backgroundView = null;
					// Starts as an empty delegate, so the += additions below build one multicast
					// action.
					Action postAction = () => { };

					switch(mKindOfConnection)
					{
					case KindOfConnection.Reconnect:
					case KindOfConnection.NewConnect:
						if(isDisplayPPLCertifacatePage)
						{
							backgroundView = new BoxView() { BackgroundColor = Color.Black };
							toPage = new PPLCertificatePage(mBLEManager.ConnectingWatch,
															pplAuthentication.GetSerial(identifier), pplAuthentication.GetSerialStatus(identifier),
															Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
							postAction += Navigation.RemoveAllBackgroundPages;
						}
						else
						{
							toPage = HomePage.Create(mBLEManager.ConnectingWatch, false);
							backgroundView = CreateHomeBackgroundView(mBLEManager.ConnectingWatch);
							postAction += RemovePrevisousPageAndShowDigitalAttentionIfNeed;
						}
						break;
					case KindOfConnection.FirmwareUpdate:
						toPage = HomePage.Create(mBLEManager.ConnectingWatch, false);
						backgroundView = CreateHomeBackgroundView(mBLEManager.ConnectingWatch);
						postAction += Navigation.RemoveAllBackgroundPages;
						break;
					case KindOfConnection.AutoTimeConnect:
						toPage = HomePage.Create(mBLEManager.ConnectingWatch, false);
						backgroundView = CreateHomeBackgroundView(mBLEManager.ConnectingWatch);
						postAction += Navigation.RemoveAllBackgroundPages;
						postAction += ShowGetTimeConnectPopup;
						break;
					case KindOfConnection.FindMe:
						// FindMe leaves backgroundView null, so the push below uses the overload
						// that takes no background.
						toPage = ConnectingPage.Create(mBLEManager.ConnectingWatch.WatchModel, mBLEManager.ConnectingWatch.NickName);
						postAction += () => ShowFindMePopup();
						break;
					case KindOfConnection.Unknown:
					default:
						// Connected with an Unknown kind is not a valid state here and throws
						// InvalidOperationException.
						throw new InvalidOperationException();
					}

					if(backgroundView != null)
					{
						Navigation.Push(toPage, backgroundView, false, null, postAction, false);
					}
					else
					{
						Navigation.Push(toPage, false, null, postAction, false);
					}
				}
				break;
			}
		}

		public GarrezoAppPage ToFirstPageFromPP()
		{
			// Only chooses the page and does no navigation, leaving the caller to push it. States
			// not listed return null.
			IDependencyUtils dependUtils = DependencyService.Get<IDependencyUtils>();
			dependUtils.RequestAppPermissions();

			GarrezoAppPage toPage;

			switch(mBLEManager.ConnectionState)
			{
			case ConnectionState.Disconnected:
				if(mBLEManager.LastConnectedWatch == null)
				{
					toPage = new ModelSelectPage();
				}
				else
				{
					toPage = HomePage.Create(mBLEManager.LastConnectedWatch, false);
				}
				break;

			case ConnectionState.Connecting:
				mKindOfConnection = KindOfConnection.Unknown;

				if(mBLEManager.LastConnectedWatch == null)
				{
					toPage = new ModelSelectPage();
				}
				else
				{
					toPage = ConnectingPage.Create(mBLEManager.ConnectingWatch.WatchModel, mBLEManager.ConnectingWatch.NickName);
				}
				break;
			case ConnectionState.Connected:
				toPage = HomePage.Create(mBLEManager.ConnectingWatch, false);
				break;
			default:
				toPage = null;
				break;
			}
			return toPage;
		}

		public void RemovePreviousPages()
		{
			if(mLibrary.RunningMode == RunningMode.VirtualWatchMode)
			{
				//デモモードの場合はModelSelectPageは抜いちゃいけない
				return;
			}
				
			Navigation.RemoveAllBackgroundPages();
		}

		private void BackToFirstPageForBtOffPopup()
		{
			EscapeDemoMode(false);

			// The target is a HomePage when any watch is registered and a ModelSelectPage
			// otherwise, searched from the bottom of the stack.
			Type typeOfHistoryPage = (mBLEManager.RegisteredWatches.Count > 0) ? typeof(HomePage) : typeof(ModelSelectPage);
			GarrezoAppPage firstPage = FindPageRev(typeOfHistoryPage);

			if(firstPage == null)
			{
				GoToFirstPage();
			}
			else
			{
				// With a single page there is nothing to pop, so that page is refreshed in place
				// before the popup check.
				if(Navigation.CountPages == 1)
				{
					if(firstPage is HomePage)
					{
						HomePage homePage = firstPage as HomePage;
						homePage.UpdateView();
					}
					ShowBluetoothOffPopupIfNeed();
				}
				else
				{
					Navigation.PopTo(firstPage, false, null, ShowBluetoothOffPopupIfNeed);
				}
			}
		}

		private HomePage NewHomePage(bool isNewWatch)
		{
			// LastConnectedWatch must be non-null when not connected, because its identifier is
			// read. If that watch is no longer registered, RegisteredWatches needs at least one
			// entry, because index 0 is used.
			if(mBLEManager.ConnectionState == ConnectionState.Connected)
			{
				return HomePage.Create(mBLEManager.ConnectingWatch, isNewWatch);
			}
			else
			{
				string lastConnectedWatchIdentifier = mBLEManager.LastConnectedWatch.Identifier;
				RegisteredWatch homeWatch = mBLEManager.RegisteredWatches.Find(delegate(RegisteredWatch w) { return w.Identifier == lastConnectedWatchIdentifier; });
				if(homeWatch == null)
				{
					homeWatch = mBLEManager.RegisteredWatches[0];
				}
				return HomePage.Create(homeWatch, false);
			}
		}

		private HomePage FindHomePage()
		{
			// Searches from the bottom, index 0, upward and returns the first HomePage found.
			for(int i = 0; i < Navigation.CountPages; i++)
			{
				DordarioContentPage page = Navigation.PageAt(i);
				if(page is HomePage)
				{
					return page as HomePage;
				}
			}

			return null;
		}

		/// <summary>
		/// Searches from the top and matches typeOfPage or a subclass of it. FindPageRev searches
		/// from the bottom.
		/// </summary>
		public GarrezoAppPage FindPage(Type typeOfPage)
		{
			for(int i = Navigation.CountPages - 1; i >= 0; i--)
			{
				DordarioContentPage page = Navigation.PageAt(i);

				if(page.GetType().Equals(typeOfPage) || page.GetType().GetTypeInfo().IsSubclassOf(typeOfPage))
				{
					return page as GarrezoAppPage;
				}
			}

			return null;
		}

		public GarrezoAppPage FindPageRev(Type typeOfPage)
		{
			for(int i = 0; i < Navigation.CountPages; i++)
			{
				DordarioContentPage page = Navigation.PageAt(i);
				// IsSubclassOf is false for the type itself, so the exact-type check is needed as
				// well.
				bool isSame = page.GetType().Equals(typeOfPage);
				bool isParent = page.GetType().GetTypeInfo().IsSubclassOf(typeOfPage);
				if(isSame || isParent)
				{
					return page as GarrezoAppPage;
				}
			}

			return null;
		}

		public static View CreateBackgroundView(bool aShow)
		{
			// When aShow is false the image has an empty source and opacity 0, giving an invisible
			// placeholder background.
			return new DordarioImage { Source = aShow ? "cmn_background" : string.Empty, Aspect = Aspect.Fill, Opacity = aShow ? 1 : 0 };
		}

		public static DordarioImage CreatePlainBackgroundView()
		{
			return new DordarioImage { Source = "cmn_background_map", Aspect = Aspect.Fill};
		}

		public static View CreateHomeBackgroundView(IWatch watch)
		{
			// The home background is a plain colour box, using the status-bar colour derived from
			// the watch's environmental background filename.
			string backgroundFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(watch);
			Color backgroundStatusBarColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(backgroundFilename);
			return new BoxView { BackgroundColor = backgroundStatusBarColor };
		}

		private void ShowDefaultCard()
		{
			HomePage homePage = this.CurrentPage as HomePage;
			if(homePage != null)
			{
				homePage.ShowDefaultCard();
			}
		}

		public INativeAppInterface NativeAppInterface
		{
			get
			{
				return mNativeAppInterface;
			}
			set
			{
				// Dispose removes the handler attached here if an interface is still set.
				mNativeAppInterface = value;

				if(mNativeAppInterface != null)
				{
					mNativeAppInterface.AppEventHandler += MNativeAppInterface_AppEventHandler;
				}
			}
		}

		private void MNativeAppInterface_AppEventHandler(NativeAppEvent eventId, EventArgs eventArgs)
		{
			// The escape button is ignored while navigation has user interaction disabled.
			if(eventId == NativeAppEvent.DemoEscapeButtonClick && mNavigation.IsUserInteractionEnable)
			{
				EscapeDemoMode(popPage: true);
			}
		}

		public bool RequestDemoMode(WatchConstants.WatchModel model)
		{
			bool result = false;

			// The mode is switched only from Normal. Other non-virtual modes keep their mode but
			// still push a demo HomePage and show the escape button.
			if(mLibrary.RunningMode != RunningMode.VirtualWatchMode)
			{
				if(mLibrary.RunningMode == RunningMode.Normal)
				{
					mLibrary.SetRunningMode(RunningMode.VirtualWatchMode, model);
				}

				GTSManager.Instance.StartUpdate();

				HomePage homePage = NewHomePage(false);

				Navigation.Push(homePage, CreateHomeBackgroundView(homePage.Watch), true);

				NativeAppInterface?.HandleCommand(NativeAppCommand.StartDemoEscapeButton, null);
			}
			result = true;

			return result;
		}

		public void EscapeDemoMode(bool popPage = true)
		{
			// Runs for every mode except Normal, but the running mode is reset only when it is
			// VirtualWatchMode.
			if(mLibrary.RunningMode != RunningMode.Normal)
			{
				if(mLibrary.RunningMode == RunningMode.VirtualWatchMode)
				{
					mLibrary.ResetRunningMode();
				}

				// デモモードから戻るとき：
				// 最初に/次に見つかるHomeの一つ前のページ（ModelSelectPageのはず）にポップする。
				// ただしホームページが1つ以下、あるいは無い時は何もしない
				// 何もしないことで直前までのハードボタン押下状態を継続する
				if(popPage)
				{
					// Walks down from the top to the nearest HomePage and targets the page below
					// it. For a stack of Home(0), ModelSelect(1), Home(2), the HomePage at 2 gives
					// target 1 and the stack pops to ModelSelect. For ModelSelect(0), Home(1), the
					// target is 0, which fails the check below, so nothing is popped.
					int backTargetPageIndex = -1;
					for(int i = Navigation.CountPages - 1; i >= 0; --i)
					{
						var page = Navigation.PageAt(i);
						if(page is HomePage)
						{
							backTargetPageIndex = i - 1;
							break;
						}
					}
					if(backTargetPageIndex > 0) // index >= 1 にしておくことで、必ずModelSelect(あるいは多ウォッチケースはHome)から戻る
					{
						Navigation.PopTo(Navigation.PageAt(backTargetPageIndex), animated: true, forcePop: true);
					}
				}

				NativeAppInterface?.HandleCommand(NativeAppCommand.StopDemoEscapeButton, null);
			}
		}

		public bool IsDemoMode
		{
			get
			{
				return mLibrary.RunningMode == RunningMode.VirtualWatchMode;
			}
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method, including the evaluation of
		/// their arguments, are removed from non-DEBUG builds. On failure, the page stack and
		/// history dumps travel as the inner exception.
		/// </summary>
		[Conditional("DEBUG")]
		internal void AssertDebug(bool cond, string message = null, Exception innerException = null)
		{
			if(!cond)
			{
				var nav = "";
				if(Navigation != null)
				{
					nav = "PageStack: " + Navigation.DumpPageStack()
						+ " * History: " + Navigation.DumpPageStackHistory();
				}
				var navEx = new Exception(nav, innerException);
				throw new Exception(message, navEx);
			}
		}

		/// <summary>
		/// A one-shot delay. Start waits WaitTime milliseconds and raises Handler unless Stop was
		/// called meanwhile. Stop does not cut the delay short.
		/// </summary>
		public class StoppableTimer
		{
			public int WaitTime { get; set; }

			public delegate void OnMesureTextHandler(StoppableTimer sender);

			public event OnMesureTextHandler Handler;

			private volatile bool mIsRunning;
			private volatile bool mBusy;

			protected virtual void OnTimerElapsed()
			{
				// mBusy prevents the handler from being raised again while it is still running.
				if(!mBusy)
				{
					mBusy = true;
					if(Handler != null)
					{
						Handler(this);
					}
					mBusy = false;
				}
			}

			public StoppableTimer(int aWaitTime)
			{
				WaitTime = aWaitTime;
			}

			public async void Start()
			{
				mBusy = false;
				mIsRunning = true;
				// Execution resumes here after the delay, and the running flag is checked only at
				// this point.
				await Task.Delay(WaitTime);
				if(mIsRunning)
				{
					OnTimerElapsed();
				}
			}

			public void Stop()
			{
				mIsRunning = false;
			}
			private bool disposedValue = false;
			/// <summary>
			/// Disposing only clears the running flag, which has the same effect as Stop.
			/// </summary>
			protected virtual void Dispose(bool disposing)
			{
				if(!disposedValue)
				{
					if(disposing)
					{
						mIsRunning = false;
					}
					disposedValue = true;
				}
			}
			public void Dispose()
			{
				Dispose(true);
			}
		}
	}
}
