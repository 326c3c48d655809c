using System;
using System.Collections.Generic;
using AdobeAnalytics;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// The world-time page. It shows the map, six history buttons and the city info, and it sends
	/// the selected city to the watch.
	/// </summary>
	internal class WorldtimePage : GarrezoAppPage, IWatchProvider
	{
		#region Constants

		internal const double MAP_DEFAULT_LATITUDE  = 50;
		internal const double MAP_DEFAULT_LONGITUDE = -11;
		internal const float  MAP_DEFAULT_VOFFSET   =   0;
		internal const float  MAP_DEFAULT_SCALE     =   2;
		internal const float  MAP_VIRTUAL_CITY_SCALE = 1;
		internal const float  MAP_INITIAL_SCALE     =   5;

		private const double SEND_BUTTON_HEIGHT = 65;
		private const double HISTORY_SEPARATOR_THICKNESS = 1;

		#endregion

		#region Private members

		private readonly WorldtimePageModel mModel
			= new WorldtimePageModel();

		private WorldtimePage.WorldtimePageState mPageState = WorldtimePageState.None;
		private readonly DordarioViewAnimator mAnimator;

		private AbsoluteLayout mRootLayout = null;
		private readonly LocationManager mLocationManager = LocationManager.Instance;

		private DordarioClockUpdater mClockTick = null;
		private List<HistoryPanel> mHistoryPanelList = null;

		private Layout<View> mDefaultLayout = null;
		private IWorldtimeMapView mMapView = null;
		private RelativeLayout mHistoryPanel = null;
		private DordarioButton mDstSettingDelegationButton = null;
		private WorldtimeCityInfoView mCityInfoView = null;
		private DordarioButton mSendButton = null;

		private WorldtimeSendingView mSendingView = null;
		private Image mMapCoverView = null;

		private BoxView mStatusBarCover = null;

		private double HistoryButtonHeight
		{
			get
			{
				// This is one history row height. Three rows plus two 1-unit separators give the
				// panel heights used below: 182, or 152 on 4:3 screens.
				return App.ScreenType != App.AppScreenType.ScreenType4_3 ? 60 : 50;
			}
		}

		protected override string ScreenNameForAnalytics
		{
			get
			{
				return ScreenNameResources.sr_worldtime_current_city;
			}
		}

		private bool IsChina
		{
			get
			{
				return mLocationManager.GetCountryCode() == CountryCode.CN ||
				       mLocationManager.GetCountryCode() == CountryCode.HK;
			}
		}

		public City SelectedCity { private get; set; }

		#endregion

		#region Constructor, Destructor & Initialize
		public WorldtimePage() : base()
		{
			this.ExpandContentToNavigationBar = true;
			mAnimator = new DordarioViewAnimator(this);
			mModel.WorldtimeCitySent += MModel_WorldtimeCitySent;

			this.StatusBarBackgroundVisible = true;
		}
		public override void Dispose()
		{
			mModel.WorldtimeCitySent -= MModel_WorldtimeCitySent;
			mModel.Dispose();
			mClockTick?.Dispose();
			DisposeMapView();

			base.Dispose();
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();

			this.StatusBarBackgroundVisible = true;

			if (mRootLayout == null)
			{
				Rectangle contentsArea = Navigation.ContentsArea;
				double contentsWidth = contentsArea.Width;
				double contentsHeight = contentsArea.Height;
				double statusbarHeight = DordarioViewConstants.STATUS_BAR_HEIGHT;
				double navibarHeight = DordarioViewConstants.NAVIGATION_BAR_HEIGHT;

				var hometimeProvider = new HometimeProvider(this);
				var worldtimeProvider = new WorldtimeProvider(this);
				mClockTick = new DordarioClockUpdater(hometimeProvider, worldtimeProvider);

				mStatusBarCover = new BoxView
				{
					BackgroundColor = NavigationBar.BackgroundColor
				};
				AbsoluteLayout.SetLayoutBounds(mStatusBarCover, new Rectangle(0, 0, Navigation.ContentsArea.Width, statusbarHeight));

				// NavigationBar
				this.NavigationBar.IsVisibleSearchBar = true;
				this.NavigationBar.EditableSearchBar = false;
				this.NavigationBar.Placeholder = AppResources.search_city;
				this.NavigationBar.RightImage = "cmn_barbutton_list";
				this.NavigationBar.RightButtonTapped += NavigationBar_RightButtonTapped;
				this.NavigationBar.SearchBarTouched += NavigationBar_SearchBarTouched;

				// mMapView
				var viewRects = new Rectangle { Width = contentsWidth, Height = contentsHeight };
				// For China and Hong Kong, the AMap view is used with its logo placed below the
				// navigation bar.
				if (this.IsChina)
				{
					var top = DordarioViewConstants.NAVIGATION_BAR_HEIGHT + 30;
					mMapView = new AlbWorldtimeMapView(viewRects, App.Model.AMapApiKey) { LogoPosition = new Point(0, top) };
				}
				else
				{
					mMapView = new DordarioWorldtimeMapView(viewRects);
				}
				// Both map implementations must also be Views, because the map is laid out, faded
				// and enabled as a View.
				View mapView = mMapView as View;
				// The map stays disabled until MapStarted fires. The input handlers below also
				// ignore taps until IsMapStarted is set.
				mapView.IsEnabled = false;

				var mapViewParams = mMapView.MapViewParams;
				this.InitMapViewParams(mapViewParams);
				mapView.BackgroundColor = mapViewParams.BackgroundColor;
				mMapView.MapViewParams = mapViewParams;

				mMapView.CityClicked += MMapView_CityClicked;
				mMapView.MapDragged += MMapView_MapDragged;
				mMapView.MapScaled += MMapView_MapScaled;
				mMapView.CityFocusLost += MMapView_CityFocusLost;

				AbsoluteLayout.SetLayoutFlags(mapView, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
				AbsoluteLayout.SetLayoutBounds(mapView, new Rectangle(0, 0, 1, 1));

				// #1: Create Controls.
				mDefaultLayout = MakeDefaultView();
				if (App.ScreenType != App.AppScreenType.ScreenType4_3)
				{
					// 3 × 60 + 2 × 1 = 182.
					mDefaultLayout.HeightRequest = 182;
				}
				else
				{
					// 3 × 50 + 2 × 1 = 152.
					mDefaultLayout.HeightRequest = 152;
				}
				mDefaultLayout.IsVisible = true;

				// The history panel is anchored to the bottom of the content area.
				AbsoluteLayout.SetLayoutBounds(mDefaultLayout, new Rectangle(0, contentsHeight - mDefaultLayout.HeightRequest, contentsWidth, mDefaultLayout.HeightRequest));

				mCityInfoView = new WorldtimeCityInfoView(contentsWidth, this.IsChina);
				mCityInfoView.ViewType = WorldtimeCityInfoView.InfoViewType.Default;
				mCityInfoView.City = mModel.WTCity;
				mCityInfoView.DstInfoView.DSTButtonClicked += DstInfoView_DSTButtonClicked;

				// The city info view sits directly above the history panel.
				double cityInfoY = contentsHeight - mDefaultLayout.HeightRequest - mCityInfoView.HeightRequest;
				AbsoluteLayout.SetLayoutBounds(mCityInfoView, new Rectangle(0, cityInfoY, contentsWidth, mCityInfoView.HeightRequest));

				mClockTick.RegisterClock(mCityInfoView, new TimeProvoder(mModel.WTCity));

				mDstSettingDelegationButton = new DordarioButton() { BackgroundColor = Color.Transparent };

				mDstSettingDelegationButton.Clicked += MDstSettingDelegationButton_Clicked;

				var theme = App.Model.AppTheme();
				mSendButton = new DordarioButton
				{
					AutomationId = "ATButton_Send",
					Style = SettingsStyle.SettingButtonStyle(),
					FontSize = 14,
					BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
					TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
					Source = theme.GetImageString(AppTheme.IMAGE_SEND_WATCH),
					Text = AppResources.set_this_city_to_the_watch
				};
				mSendButton.Clicked += MSendButton_Clicked;

				AbsoluteLayout.SetLayoutBounds(mSendButton, new Rectangle(0, contentsHeight - SEND_BUTTON_HEIGHT, contentsWidth, SEND_BUTTON_HEIGHT));
				mSendButton.IsVisible = false;

				// #2: Put Controls to current view.
				var rootLayout = new AbsoluteLayout();
				rootLayout.Children.Add(mapView);
				rootLayout.Children.Add(mStatusBarCover);
				rootLayout.Children.Add(mCityInfoView);
				rootLayout.Children.Add(mDstSettingDelegationButton);
				rootLayout.Children.Add(mSendButton);
				rootLayout.Children.Add(mDefaultLayout);

				mRootLayout = rootLayout;
				AbsoluteLayout.SetLayoutFlags(mRootLayout, AbsoluteLayoutFlags.All);
				AbsoluteLayout.SetLayoutBounds(mRootLayout, new Rectangle(0, 0, 1, 1));

				this.Content = mRootLayout;

				mCityInfoView.LayoutViews(true);
			}

			var pageState = CurrentPageState;
			// A started map means the page is reappearing, for example after the list or search
			// page was popped or after returning from the background.
			if (mMapView.IsMapStarted)
			{
				if (SelectedCity != null)
				{
					mModel.SetWTCityNo((int)SelectedCity.CityNo);
					// The selection is cleared so that it is applied only once and not again on
					// the next appearance.
					SelectedCity = null;

					mCityInfoView.City = mModel.WTCity;

					this.UpdateDstSettingDelegationButtonVisibility();

					if (mModel.WTCity.Equals(mModel.OriginalWTCity))
					{
						pageState = WorldtimePageState.OriginalCitySelected;
					}
					else
					{
						pageState = WorldtimePageState.Changed;
					}
				}
				else if (pageState == WorldtimePageState.Sent || pageState == WorldtimePageState.Sending)
				{
					mModel.SetWTCityNo((int)mModel.OriginalWTCity.CityNo);
					mCityInfoView.City = mModel.WTCity;

					this.UpdateDstSettingDelegationButtonVisibility();

					var mapView = mMapView as View;
					mapView.Opacity = 1;

					// The write is still in flight. The loading overlay is shown again and the
					// state is left unchanged, so WorldtimeCitySent can close the page.
					if (mModel.IsSending == true)
					{
						// Returned from foreground
						this.ShowLoadingForSendingInDefaultState();
						return;
					}
					else
					{
						// The overlay exists but the write has finished. The delayed handler in
						// WorldtimeCitySent will pop the page, so input stays blocked until then.
						if (mLoadingForSendingInDefaultState != null)
						{
							// Error from write-response
							Navigation.IsUserInteractionEnable = false;
							return;
						}
						else
						{
							pageState = WorldtimePageState.Default;
						}
					}
				}
			}
			else
			{
				pageState = WorldtimePageState.Default;
			}

			this.CurrentPageState = pageState;
		}

		private LoadingOverlay mLoadingForSendingInDefaultState = null;

		private void ShowLoadingForSendingInDefaultState()
		{
			if (mLoadingForSendingInDefaultState == null)
			{
				mLoadingForSendingInDefaultState = new LoadingOverlay
				{
					BackgroundColor = Color.Black
				};

				((IDordarioOverlay)mLoadingForSendingInDefaultState).Show(Navigation, mRootLayout);
			}
		}

		private void HideLoadingForSendingInDefaultState()
		{
			if (mLoadingForSendingInDefaultState != null)
			{
				((IDordarioOverlay)mLoadingForSendingInDefaultState).OnCancel();

				mRootLayout.Children.Remove(mLoadingForSendingInDefaultState);
				mLoadingForSendingInDefaultState = null;
			}
		}

		private void InitMapViewParams(DordarioWorldtimeMapView.ViewParams viewParams)
		{
			viewParams.BackgroundColor = Color.FromHex("082345");

			var ch = Navigation.ContentsArea.Height;
			var viewH = ch - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
			// The visible block is three rows of history buttons, two separators between them, and
			// the default city info view.
			var viewpartH = this.HistoryButtonHeight * 3 + HISTORY_SEPARATOR_THICKNESS * 2  + WorldtimeCityInfoView.GetViewHeight(WorldtimeCityInfoView.InfoViewType.Default);
			var bottom = viewH - viewpartH;

			// The map centre is shifted so the city sits midway in the map area that the lower
			// panels leave visible. For example, with ch 700, bars 20 + 44, viewpartH 300: viewH
			// is 636, bottom is 336, and the offset is -(300 - 350 + 168) = -118.
			var offset = -(viewpartH - ch / 2 + bottom / 2);
			viewParams.VerticalCenterOffset = (float)offset;

			if (this.IsChina == true)
			{
				// Amap
				viewParams.CityNameColor = Color.Black;
				viewParams.UnfocusedMarkerColor = Color.Black;
				viewParams.UnfocusedCityNameColor = Color.Black;

				viewParams.SelectedMarkerImage = null;
				viewParams.MarkerImage = null;
			}
		}

		protected override void OnAppearingFinished()
		{
			base.OnAppearingFinished();

			mClockTick.Start();

			if (mMapView.IsMapStarted == false)
			{
				mMapView.MapScale = MAP_INITIAL_SCALE;
				this.ShowSelectedCityOnMap(true);
				mMapView.OtherCitiesVisible = false;

				mMapView.StartMapView(mModel.CreateCitiesForMapView());
			}
		}

		protected override void OnDisappearingStarted()
		{
			base.OnDisappearingStarted();

			mClockTick.Stop();

			if (this.CurrentPageState == WorldtimePageState.Sending ||
				this.CurrentPageState == WorldtimePageState.Sent)
			{
				Navigation.IsUserInteractionEnable = true;
			}
		}

		protected override void OnDisappearingFinished()
		{
			// Dispose completely on close this page or this page declared to disappear by Pop operation. (Same as background behaviour)
			int pageState = Navigation.PageIndex(this);
			// An index of -1 means the page is no longer on the navigation stack. Only then are
			// the model, views and clock torn down.
			if (pageState == -1)
			{
				this.HideLoadingForSendingInDefaultState();

				// Reflects the current values in UserSettings.
				mModel.RefreshHistory();

				// Dispose
				mModel.WorldtimeCitySent -= this.MModel_WorldtimeCitySent;
				mModel.Dispose();
				this.DisposeView();
				this.DisposeMapView();

				mDefaultLayout = null;

				this.Content = null;

				NavigationBar.RightButtonTapped -= NavigationBar_RightButtonTapped;
				NavigationBar.SearchBarTouched -= NavigationBar_SearchBarTouched;

				mClockTick.Dispose();
				mClockTick = null;
			}

			// The sending view is dropped on every disappearance, including moves to the
			// background.
			this.DisposeSendingView();

			base.OnDisappearingFinished();
		}

		protected override bool OnBackButtonPressed()
		{
			bool handled = false;

			// Outside Default, the back button first restores the original city and returns to
			// Default instead of leaving the page.
			if (this.CurrentPageState != WorldtimePageState.Default)
			{
				mModel.SetWTCityNo((int)mModel.OriginalWTCity.CityNo);
				this.CurrentPageState = WorldtimePageState.Default;
				handled = true;
			}

			if (handled == false)
			{
				handled = base.OnBackButtonPressed();
			}

			return handled;
		}

		protected override void OnAnimationAborted(string name)
		{
			base.OnAnimationAborted(name);

			this.DisposeSendingView();
		}

		#endregion

		#region Class properties

		private WorldtimePage.WorldtimePageState CurrentPageState
		{
			get
			{
				return this.mPageState;
			}
			set
			{
				// BindView2Model runs on every assignment, even when the value is unchanged. It
				// handles that case separately.
				WorldtimePageState oldState = mPageState;
				mPageState = value;
				this.BindView2Model(oldState, mPageState);
			}
		}

		#endregion

		#region Operations

		private void ShowSelectedCityOnMap(bool adjustOffset)
		{
			this.ShowCityOnMap(mModel.WTCity, adjustOffset, mMapView.VerticalCenterOffset);
		}
		private void ShowCityOnMap(City city, bool adjustOffset, double offset)
		{
			var pageoffset = DordarioViewConstants.STATUS_BAR_HEIGHT + DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
			double bottom = 0.0;
			double viewpartH = 0.0;
			if (adjustOffset == true)
			{
				var ch = Navigation.ContentsArea.Height;
				var viewH = Navigation.ContentsArea.Height - pageoffset;

				switch (this.CurrentPageState)
				{
				case WorldtimePageState.Default:
				case WorldtimePageState.OriginalCitySelected:
					viewpartH = this.HistoryButtonHeight * 3 + HISTORY_SEPARATOR_THICKNESS * 2  + WorldtimeCityInfoView.GetViewHeight(WorldtimeCityInfoView.InfoViewType.Default);
					bottom = viewH - viewpartH;
					offset = -(viewpartH - ch / 2 + bottom / 2);
					break;

				case WorldtimePageState.Changed:
					viewpartH = WorldtimeCityInfoView.GetViewHeight(WorldtimeCityInfoView.InfoViewType.WTCitySelected) + mSendButton.Height;
					bottom = viewH - viewpartH;
					offset = -(viewpartH - ch / 2 + bottom / 2);
					break;

				case WorldtimePageState.OperatingMap:
				case WorldtimePageState.Sending:
					offset = mMapView.VerticalCenterOffset;
					break;

				case WorldtimePageState.Sent: // Don't need to move, because will pop this page after animation finished.
					return;

				default:
					bottom = viewH - viewpartH;
					offset = -(viewpartH - ch / 2 + bottom / 2);
					break;
				}
			}

			OnMapStartedHandler onMapStartedHandler = null;

			// City 0 has no map position. The default region is shown at the default scale.
			if (city.CityNo == 0)
			{
				mMapView.CancelSelection();
				mMapView.OtherCitiesVisible = false;
				mMapView.MapScale = MAP_DEFAULT_SCALE;
				mMapView.IsTimezoneHighlight = true;
				mMapView.SetTimezoneHighlight(true);
				mMapView.MoveTo(MAP_DEFAULT_LATITUDE, MAP_DEFAULT_LONGITUDE, 0, true, 0, 0);
			}
			else
			{
				// A regular city is selected directly. A T_Point city is shown through its virtual
				// city if it has one. Other cities are shown through their same-city entry, or
				// failing that through a virtual city.
				var cityType = CityUtils.GetCityType(city.CityNo);

				if (cityType == CityConstants.CityType.WTApp)
				{
					mMapView.SetVerticalCenterOffset((float)offset, false);
					mMapView.IsTimezoneHighlight = true;
					mMapView.SetTimezoneHighlight(true);

					// The scale is reset only from Default. In other states the user's zoom is
					// kept.
					if(this.CurrentPageState == WorldtimePageState.Default)
					{
						mMapView.MapScale = MAP_INITIAL_SCALE;
					}
					mMapView.SelectedCityNo = (int)city.CityNo;
				}
				else if (cityType == CityConstants.CityType.Unknown)
				{
					mMapView.CancelSelection();
					mMapView.OtherCitiesVisible = false;

					var virtualCity = mModel.GetVirtualCity(city, false);
					if (virtualCity != null)
					{
						mMapView.MapScale = MAP_VIRTUAL_CITY_SCALE;
						mMapView.IsTimezoneHighlight = true;
						mMapView.SetTimezoneHighlight(true);
						mMapView.SelectedCityNo = (int)virtualCity.CityNo;
					}
					else
					{
						mMapView.MapScale = MAP_DEFAULT_SCALE;
						mMapView.IsTimezoneHighlight = false;
						mMapView.SetTimezoneHighlight(false);
						// int.MinValue is passed as the last argument as it stands.
						mMapView.MoveTo(MAP_DEFAULT_LATITUDE, MAP_DEFAULT_LONGITUDE, MAP_DEFAULT_VOFFSET, false, 0, int.MinValue);
					}
				}
				else
				{
					var 都市が所属するごｔｈ都市 = CityUtils.GetWTAppCityOnSameCity(city.CityNo);

					if (都市が所属するごｔｈ都市 != null) // e.g. New York ← 
					{
						if(this.CurrentPageState == WorldtimePageState.Default) {
							mMapView.MapScale = MAP_INITIAL_SCALE;
						}
						mMapView.IsTimezoneHighlight = true;
						mMapView.SetTimezoneHighlight(true);
						mMapView.SetVerticalCenterOffset((float)offset, false);
						mMapView.SelectedCityNo = (int)都市が所属するごｔｈ都市.CityNo;
					}
					else // e.g. Juneau ← Anchorage
					{
						var virtualCity = mModel.GetVirtualCity(city, true);
						mMapView.IsTimezoneHighlight = true;
						mMapView.SetTimezoneHighlight(true);
						mMapView.SetVerticalCenterOffset((float)offset, false);
						mMapView.MapScale = MAP_VIRTUAL_CITY_SCALE;
						mMapView.SelectedCityNo = (int)virtualCity.CityNo;
					}
				}
			}


			// Before the map starts, a handler is attached that enables the map once it starts.
			// The handler detaches itself.
			if (mMapView.IsMapStarted == false)
			{
				if (onMapStartedHandler == null)
				{
					onMapStartedHandler = new OnMapStartedHandler(this.MMapView_MapStarted);
				}

				mMapView.MapStarted += onMapStartedHandler;
			}
		}

		private void MMapView_MapStarted()
		{
			mMapView.MapStarted -= this.MMapView_MapStarted;

			var mv = mMapView as View;
			mv.IsEnabled = true;
		}

		#endregion

		#region Windows & Views

		private Layout<View> MakeDefaultView()
		{
			// #Create History buttons.
			var areaButton1 = new WorldTimeAreaButton { IndexForAutomationId = 0 };
			areaButton1.Clicked += AreaButton_Clicked;
			areaButton1.Checked += FavoriteCheck_Clicked;

			var areaButton2 = new WorldTimeAreaButton { IndexForAutomationId = 1 };
			areaButton2.Clicked += AreaButton_Clicked;
			areaButton2.Checked += FavoriteCheck_Clicked;

			var areaButton3 = new WorldTimeAreaButton { IndexForAutomationId = 2 };
			areaButton3.Clicked += AreaButton_Clicked;
			areaButton3.Checked += FavoriteCheck_Clicked;

			var areaButton4 = new WorldTimeAreaButton { IndexForAutomationId = 3 };
			areaButton4.Clicked += AreaButton_Clicked;
			areaButton4.Checked += FavoriteCheck_Clicked;

			var areaButton5 = new WorldTimeAreaButton { IndexForAutomationId = 4 };
			areaButton5.Clicked += AreaButton_Clicked;
			areaButton5.Checked += FavoriteCheck_Clicked;

			var areaButton6 = new WorldTimeAreaButton { IndexForAutomationId = 5 };
			areaButton6.Clicked += AreaButton_Clicked;
			areaButton6.Checked += FavoriteCheck_Clicked;

			// #Create RelativeLayout 
			var theme = App.Model.AppTheme();
			mHistoryPanel = new RelativeLayout
			{
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_WORLD_AREA_BORDER)
			};

			// The history panel has two columns, each half the width minus half a separator. The
			// right column begins half a separator past the middle.
			mHistoryPanel.Children.Add(
				areaButton1,
				null,
				null,
				Constraint.RelativeToParent(parent => parent.Width * 0.5 - HISTORY_SEPARATOR_THICKNESS * 0.5),
				null);

			mHistoryPanel.Children.Add(
				areaButton2,
				Constraint.RelativeToParent(parent => parent.Width * 0.5 + HISTORY_SEPARATOR_THICKNESS * 0.5),
				null,
				Constraint.RelativeToParent(parent => parent.Width * 0.5 - HISTORY_SEPARATOR_THICKNESS * 0.5),
				null);

			// Each row is placed one separator below the button above it in the same column.
			mHistoryPanel.Children.Add(
				areaButton3,
				null,
				Constraint.RelativeToView(areaButton1, (parent, sibling) => sibling.Y + sibling.Height + HISTORY_SEPARATOR_THICKNESS),
				Constraint.RelativeToParent(parent => parent.Width * 0.5 - HISTORY_SEPARATOR_THICKNESS * 0.5),
				null);

			mHistoryPanel.Children.Add(
				areaButton4,
				Constraint.RelativeToParent(parent => parent.Width * 0.5 + HISTORY_SEPARATOR_THICKNESS * 0.5),
				Constraint.RelativeToView(areaButton2, (parent, sibling) => sibling.Y + sibling.Height + HISTORY_SEPARATOR_THICKNESS),
				Constraint.RelativeToParent(parent => parent.Width * 0.5 - HISTORY_SEPARATOR_THICKNESS * 0.5),
				null);

			mHistoryPanel.Children.Add(
				areaButton5,
				null,
				Constraint.RelativeToView(areaButton3, (parent, sibling) => sibling.Y + sibling.Height + HISTORY_SEPARATOR_THICKNESS),
				Constraint.RelativeToParent(parent => parent.Width * 0.5 - HISTORY_SEPARATOR_THICKNESS * 0.5),
				null);

			mHistoryPanel.Children.Add(
				areaButton6,
				Constraint.RelativeToParent(parent => parent.Width * 0.5 + HISTORY_SEPARATOR_THICKNESS * 0.5),
				Constraint.RelativeToView(areaButton4, (parent, sibling) => sibling.Y + sibling.Height + HISTORY_SEPARATOR_THICKNESS),
				Constraint.RelativeToParent(parent => parent.Width * 0.5 - HISTORY_SEPARATOR_THICKNESS * 0.5),
				null);

			// The panels are kept in button order, so index n matches history entry n.
			mHistoryPanelList = new List<HistoryPanel>(capacity: 6);
			// Setup a history panel for new button
			var panel = new HistoryPanel { AreaButton = areaButton1 };
			mHistoryPanelList.Add(panel);

			panel = new HistoryPanel() { AreaButton = areaButton2 };
			mHistoryPanelList.Add(panel);

			panel = new HistoryPanel { AreaButton = areaButton3 };
			mHistoryPanelList.Add(panel);

			panel = new HistoryPanel { AreaButton = areaButton4 };
			mHistoryPanelList.Add(panel);

			panel = new HistoryPanel { AreaButton = areaButton5 };
			mHistoryPanelList.Add(panel);

			panel = new HistoryPanel { AreaButton = areaButton6 };
			mHistoryPanelList.Add(panel);

			return mHistoryPanel;
		}

		private void AreaButton_Clicked(object aSender, EventArgs aArg)
		{
			if (mMapView.IsMapStarted == false)
			{
				return;
			}

			this.KeepConnection();

			HistoryPanel target = mHistoryPanelList.Find(item => item.AreaButton == aSender);

			if (target != null)
			{
				var city = target.HistoryEntry.City;
				mModel.SetWTCityNo((int)city.CityNo);

				if (mModel.WTCity.Equals(mModel.OriginalWTCity))
				{
					this.CurrentPageState = WorldtimePageState.OriginalCitySelected;
				}
				else
				{
					this.CurrentPageState = WorldtimePageState.Changed;
				}
			}
		}

		private void FavoriteCheck_Clicked(object aSender, EventArgs aArg)
		{
			if (mMapView.IsMapStarted == false)
			{
				return;
			}

			HistoryPanel target = mHistoryPanelList.Find(item => item.AreaButton == aSender);

			if (target != null)
			{
				// The favourite flag is written straight onto the history entry shown by this
				// button.
				target.HistoryEntry.IsFavorite = target.AreaButton.IsChecked;
			}
		}

		private void NavigationBar_RightButtonTapped(object aSender, EventArgs aArg)
		{
			if (mMapView.IsMapStarted == false)
			{
				return;
			}

			var listPage = new WorldTimeCityListPage(this);

			Navigation.Push(listPage, true, null, null, false);
		}

		private void NavigationBar_SearchBarTouched(object aSender, EventArgs aArg)
		{
			if (mMapView.IsMapStarted == false)
			{
				return;
			}

			var FreeWordPage = new WorldTimeFreeWordPage(this);

			Navigation.Push(FreeWordPage, true, FadeInAnimation, null, false);
		}

		private Animation FadeInAnimation(DordarioContentPage aPageFrom, DordarioContentPage aPageTo, View aBGFrom, View aBGTo, DordarioNavigationPage aNavigation, bool aImmediate)
		{
			var anim = new Animation();

			// The page backgrounds cross-fade only when the app category changes. The page content
			// and bars always fade.
			bool isCategoryChanged = aPageFrom.AppCategory != aPageTo.AppCategory;

			if (isCategoryChanged)
			{
				anim.Add(0, 1, new Animation((double v) => { aBGFrom.Opacity = v; }, 1, 0, Easing.Linear));
				anim.Add(0, 1, new Animation((double v) => { aBGTo.Opacity = v; }, 0, 1, Easing.Linear));
				aBGTo.Opacity = 0;
				aBGTo.IsVisible = true;
			}
			anim.Add(0, 1, new Animation((double v) => { aPageFrom.PageContent.Opacity = v; }, 1, 0, Easing.Linear));
			anim.Add(0, 1, new Animation((double v) => { aPageFrom.NavigationBar.Content.Opacity = v; }, 1, 0, Easing.Linear));
			anim.Add(0, 1, new Animation((double v) => { aPageTo.PageContent.Opacity = v; }, 0, 1, Easing.Linear));
			anim.Add(0, 1, new Animation((double v) => { aPageTo.NavigationBar.Content.Opacity = v; }, 0, 1, Easing.Linear));

			// The incoming page is set to invisible before the animation starts, so it does not
			// flash at full opacity.
			aPageTo.PageContent.Opacity = 0;
			aPageTo.PageContent.IsVisible = true;
			aPageTo.NavigationBar.Content.Opacity = 0;
			aPageTo.NavigationBar.Content.IsVisible = true;

			return anim;
		}

		#endregion

		#region Controlling UI, Animation

		private void BindView2Model(WorldtimePageState oldState, WorldtimePageState newState)
		{
			// History is refreshed on every state assignment, before any view is updated.
			mModel.RefreshHistory();

			if (mMapView.IsMapStarted == true)
			{
				// Skip
				// - Moving around on map.
				// - After showing error (Returning from OperatingMap)
				if (oldState != WorldtimePageState.OperatingMap || newState != WorldtimePageState.OperatingMap)
				{
					// In the Sent state the page pops after the animation, so the map is not
					// moved.
					if (newState != WorldtimePageState.Sent)
					{
						bool adjustOffset = true;

						// In these transitions the panel layout keeps the same height, so the
						// current map offset is kept.
						if (oldState == WorldtimePageState.OriginalCitySelected && newState == WorldtimePageState.Changed)
						{
							adjustOffset = false;
						}

						if (oldState == WorldtimePageState.Default && newState == WorldtimePageState.OriginalCitySelected)
						{
							adjustOffset = false;
						}

						if (oldState == WorldtimePageState.Changed)
						{
							if (newState == WorldtimePageState.OriginalCitySelected || newState == WorldtimePageState.Changed)
							{
								adjustOffset = false;
							}
						}

						this.ShowSelectedCityOnMap(adjustOffset);
					}
				}
			}

			// Re-entering the same state only refreshes data: the clock for Changed, the history
			// buttons for Default.
			if (oldState == newState)
			{
				if (newState == WorldtimePageState.Changed)
				{
					this.ReRegisterCityInfoToUpdator(mModel.WTCity, startUpdater: true);
				}
				else if (newState == WorldtimePageState.Default)
				{
					this.RefreshHistoryButtons();
				}
				return;
			}

			switch (newState)
			{
			case WorldtimePageState.None:
				this.VerifyOldState(oldState, null);
				break;

			case WorldtimePageState.Default:
				this.VerifyOldState(oldState, new List<WorldtimePageState> { WorldtimePageState.None, WorldtimePageState.OperatingMap, WorldtimePageState.Changed, WorldtimePageState.Sending, WorldtimePageState.Sent, WorldtimePageState.OriginalCitySelected });
				// When leaving Sending, the buttons show the history as it stands after the write.
				this.RefreshHistoryButtons(); // From Sending

				if (oldState == WorldtimePageState.Sending ||
					oldState == WorldtimePageState.Sent)
				{
					// This undoes the slide-up applied to the navigation bar and status bar cover
					// during the send animation.
					NavigationBar.Content.TranslationY = 0;
					mStatusBarCover.TranslationY = 0;
					// A duration of 1 makes the hide and show effectively immediate.
					this.HideCityInfo(
						false,
						duration:1,
						finished:() =>
					{
						ReRegisterCityInfoToUpdator(mModel.OriginalWTCity);
						this.ShowHistoryButtons(duration:1);
					});
				}
				else if (oldState != WorldtimePageState.None)
				{
					var duration = (int)DordarioViewAnimator.DEFAULT_DURATION / 2;
					this.HideCityInfo(false, duration, finished:() =>
					{
						ReRegisterCityInfoToUpdator(mModel.OriginalWTCity);
						this.ShowHistoryButtons(duration);
					});
				}
				break;

			case WorldtimePageState.OperatingMap:
				this.VerifyOldState(oldState, new List<WorldtimePageState> { WorldtimePageState.Default, WorldtimePageState.Changed, WorldtimePageState.OriginalCitySelected });
				this.HideCityInfo(otherCitiesVisible: true);
				break;

			case WorldtimePageState.OriginalCitySelected:
				{
					this.VerifyOldState(oldState, new List<WorldtimePageState> { WorldtimePageState.OperatingMap, WorldtimePageState.Default, WorldtimePageState.Changed });
					if (oldState == WorldtimePageState.Changed)
					{
						// The change is animated only while the page is in the foreground.
						var animate = this.IsForegroundPage;

						ReRegisterCityInfoToUpdator(mModel.WTCity);

						this.SetSendButtonVisibility(false, animate);
					}
					else if (oldState == WorldtimePageState.Default)
					{
						// Off screen, a 1 ms duration is used so the layout still ends up in the
						// right place.
						var durataion = this.IsForegroundPage ? (int)DordarioViewAnimator.DEFAULT_DURATION / 2 : 1;
						HideCityInfo(false, duration: durataion, finished:() =>
						{
							ReRegisterCityInfoToUpdator(mModel.WTCity);

							this.ShowCityInfo(false, duration: durataion);
						});
					}
					else
					{
						var animate = this.IsForegroundPage ? (int)DordarioViewAnimator.DEFAULT_DURATION : 1;

						ReRegisterCityInfoToUpdator(mModel.WTCity);
						this.ShowCityInfo(false, duration: animate);
					}
				}
				break;

			case WorldtimePageState.Changed:
				{
					this.VerifyOldState(oldState, new List<WorldtimePageState> { WorldtimePageState.Default, WorldtimePageState.OperatingMap, WorldtimePageState.OriginalCitySelected });

					if (oldState == WorldtimePageState.OriginalCitySelected)
					{
						var animate = this.IsForegroundPage;
						this.ReRegisterCityInfoToUpdator(mModel.WTCity);
						this.SetSendButtonVisibility(true, animate);
					}
					else if (oldState == WorldtimePageState.Default)
					{
						var animate = this.IsForegroundPage ? (int)DordarioViewAnimator.DEFAULT_DURATION / 2 : 1;
						this.HideCityInfo(false, duration: animate, finished:() =>
						{
							this.ReRegisterCityInfoToUpdator(mModel.WTCity);
							this.ShowCityInfo(true, duration: animate);
						});
					}
					else if (oldState == WorldtimePageState.OperatingMap)
					{
						var animate = this.IsForegroundPage ? (int)DordarioViewAnimator.DEFAULT_DURATION : 1;
						this.ReRegisterCityInfoToUpdator(mModel.WTCity);
						this.ShowCityInfo(true, duration: animate);
					}
				}
				break;

			case WorldtimePageState.Sending:
				this.VerifyOldState(oldState, new List<WorldtimePageState> { WorldtimePageState.Changed });
				this.ShowSendingView();
				break;

			case WorldtimePageState.Sent:
				this.VerifyOldState(oldState, new List<WorldtimePageState> { WorldtimePageState.Sending });

				// Waiting Animation finished and Worldtime write finished
				mSendingView.FinishView(finish:() =>
				{
					if (this.State == PageState.Foreground)
					{
						IsUserInteractionEnable = true;
						Navigation.Pop(true, animFinishedChild: PageFadeOutAnimation);
					}
				});
				break;
			}
		}

		private void VerifyOldState(WorldtimePageState oldState, IList<WorldtimePageState> expected)
		{
		}

		private void RefreshHistoryButtons()
		{
			if (mHistoryPanelList == null) {
				return;
			}

			List<WorldtimePageModel.HistoryEntry> local_history = mModel.History;

			// The history must not hold more entries than the six panels built in MakeDefaultView.
			// The entry at index n fills panel n.
			for (int idx = 0; idx < local_history.Count; ++idx)
			{
				var panel = mHistoryPanelList[idx];
				var history = local_history[idx];
				panel.AreaButton.CityCaption.Text = history.City.CityName;
				panel.AreaButton.CountryCaption.Text = history.City.CountryName;
				panel.AreaButton.IsChecked = history.IsFavorite;
				panel.HistoryEntry = history;
			}
		}

		private void ShowHistoryButtons(int duration = -1)
		{
			this.IsUserInteractionEnable = false;

			mCityInfoView.ViewType = WorldtimeCityInfoView.InfoViewType.Default;

			// Both views start just below the page and slide up by their combined height.
			this.SetViewPosition(mCityInfoView, new Point(0, this.PageContent.Height));
			this.SetViewPosition(mDefaultLayout, new Point(0, this.PageContent.Height + mCityInfoView.HeightRequest));

			mCityInfoView.IsVisible = true;
			mDefaultLayout.IsVisible = true;

			var fixValue = mCityInfoView.HeightRequest + mDefaultLayout.Height;

			mAnimator.Reset();
			mAnimator.Duration = (uint)(duration > 0 ? duration : (int)DordarioViewAnimator.DEFAULT_DURATION);
			mAnimator.AddTranslateAnimation(mCityInfoView, new Point(0, mCityInfoView.Y - fixValue), true);
			mAnimator.AddTranslateAnimation(mDefaultLayout, new Point(0, mDefaultLayout.Y - fixValue), true);
			mAnimator.RunAnimation(() =>
			{
				mClockTick.Start();
				this.UpdateDstSettingDelegationButtonVisibility();

				this.IsUserInteractionEnable = true;
			});
		}

		private void HideCityInfo(bool otherCitiesVisible = true, int duration = -1, Action finished = null)
		{
			this.IsUserInteractionEnable = false;
			// The overlay button is hidden while the panels move. It is repositioned once they
			// stop.
			mDstSettingDelegationButton.IsVisible = false;
			mMapView.OtherCitiesVisible = otherCitiesVisible;
			mClockTick.Stop();

			// The distance moved is the total height of everything currently visible, so all of it
			// leaves the screen.
			var fixValue = mCityInfoView.Height;

			if (mDefaultLayout.IsVisible == true)
			{
				fixValue += mDefaultLayout.Height;
			}

			if (mSendButton.IsVisible == true)
			{
				fixValue += mSendButton.Height;
			}

			// A negative duration means the default duration. Zero skips the animation and places
			// the views directly.
			duration = (int)(duration >= 0 ? duration : (int)DordarioViewAnimator.DEFAULT_DURATION);

			if (duration > 0)
			{
				mAnimator.Reset();
				mAnimator.Duration = (uint)duration;
				mAnimator.AddTranslateAnimation(mDefaultLayout, new Point(mDefaultLayout.X, mDefaultLayout.Y + fixValue), true);
				mAnimator.AddTranslateAnimation(mCityInfoView, new Point(mCityInfoView.X, mCityInfoView.Y + fixValue), true);
				mAnimator.AddTranslateAnimation(mSendButton, new Point(mSendButton.X, mSendButton.Y + fixValue), true);
				mAnimator.RunAnimation(() =>
				{
					mDefaultLayout.IsVisible = false;
					mCityInfoView.IsVisible = false;
					this.IsUserInteractionEnable = true;
					this.UpdateDstSettingDelegationButtonVisibility();
					finished?.Invoke();
				});
			}
			else
			{
				SetViewPosition(mDefaultLayout, new Point(mDefaultLayout.X, mDefaultLayout.Y + fixValue));
				SetViewPosition(mCityInfoView, new Point(mCityInfoView.X, mCityInfoView.Y + fixValue));
				SetViewPosition(mSendButton, new Point(mSendButton.X, mSendButton.Y + fixValue));

				mDefaultLayout.IsVisible = false;
				mCityInfoView.IsVisible = false;
				this.IsUserInteractionEnable = true;
				this.UpdateDstSettingDelegationButtonVisibility();
				finished?.Invoke();
			}
		}

		private void ShowCityInfo(bool showSendButton, int duration = -1)
		{
			this.IsUserInteractionEnable = false;

			mCityInfoView.ViewType = WorldtimeCityInfoView.InfoViewType.WTCitySelected;

			// The info view starts just below the page, then slides into place.
			SetViewRect(mCityInfoView, new Rectangle(0, this.PageContent.Height, this.PageContent.Width, mCityInfoView.HeightRequest));
			mCityInfoView.IsVisible = true;
			mSendButton.IsVisible = true;

			duration = (int)(duration >= 0 ? duration : (int)DordarioViewAnimator.DEFAULT_DURATION);

			if (showSendButton)
			{
				SetViewPosition(mSendButton, new Point(0, this.PageContent.Height + mCityInfoView.HeightRequest));

				// When shown, the send button is stacked directly under the info view at the
				// bottom of the page.
				var cityInfoDestination = new Point(0, this.PageContent.Height - mCityInfoView.HeightRequest - mSendButton.Height);

				if (duration > 0)
				{
					mAnimator.Reset();
					mAnimator.Duration = (uint)duration;
					mAnimator.AddTranslateAnimation(mCityInfoView, cityInfoDestination, true);
					mAnimator.AddTranslateAnimation(mSendButton, cityInfoDestination.Offset(0, mCityInfoView.HeightRequest), true);
					mAnimator.RunAnimation(() =>
					{
						mDefaultLayout.IsVisible = false;
						this.UpdateDstSettingDelegationButtonVisibility();
						mClockTick.Start();
						this.IsUserInteractionEnable = true;
					});
				}
				else
				{
					SetViewPosition(mCityInfoView, cityInfoDestination);
					SetViewPosition(mSendButton, new Point(0, this.PageContent.Height - mSendButton.Height));
					mDefaultLayout.IsVisible = false;
					this.UpdateDstSettingDelegationButtonVisibility();
					mClockTick.Start();
					this.IsUserInteractionEnable = true;
				}
			}
			else
			{
				var cityInfoDestination = new Point(0, this.PageContent.Height - mCityInfoView.HeightRequest);

				if (duration > 0)
				{
					mAnimator.Reset();
					mAnimator.Duration = (uint)duration;
					mAnimator.AddTranslateAnimation(mCityInfoView, cityInfoDestination, true);
					mAnimator.RunAnimation(() =>
					{
						mDefaultLayout.IsVisible = false;
						this.UpdateDstSettingDelegationButtonVisibility();
						mClockTick.Start();
						this.IsUserInteractionEnable = true;
					});
				}
				else
				{
					SetViewPosition(mCityInfoView, cityInfoDestination);
					mDefaultLayout.IsVisible = false;
					this.UpdateDstSettingDelegationButtonVisibility();
					mClockTick.Start();
					this.IsUserInteractionEnable = true;
				}
			}
		}

		private void SetSendButtonVisibility(bool visible, bool animate = true)
		{
			this.IsUserInteractionEnable = false;

			// The send button's height is the distance to move. It is made negative so the views
			// rise when the button appears.
			var cityinfoOffset = mSendButton.Height;

			if (visible == true)
			{
				SetViewPosition(mSendButton, new Point(0, this.PageContent.Height));
				mSendButton.IsVisible = true;
				cityinfoOffset *= -1;
			}

			if (animate == true)
			{
				mAnimator.Reset();
				mAnimator.AddTranslateAnimation(mCityInfoView, new Point(0, mCityInfoView.Y + cityinfoOffset), true);
				mAnimator.AddTranslateAnimation(mSendButton, new Point(0, mSendButton.Y + cityinfoOffset), true);

				mAnimator.RunAnimation(() =>
				{
					mClockTick.Start();

					mSendButton.IsVisible = visible;

					var cityInfoHeight = this.PageContent.Height - mCityInfoView.DstInfoView.Height;
					if (visible == true)
					{
						cityInfoHeight -= mSendButton.Height;
					}

					this.UpdateDstSettingDelegationButtonVisibility();
					this.IsUserInteractionEnable = true;
				});
			}
			else
			{
				this.SetViewPosition(mCityInfoView, new Point(0, mCityInfoView.Y + cityinfoOffset));
				this.SetViewPosition(mSendButton, new Point(0, mSendButton.Y + cityinfoOffset));

				mClockTick.Start();

				mSendButton.IsVisible = visible;

				var cityInfoHeight = this.PageContent.Height - mCityInfoView.DstInfoView.Height;
				if (visible == true)
				{
					cityInfoHeight -= mSendButton.Height;
				}

				this.UpdateDstSettingDelegationButtonVisibility();
				this.IsUserInteractionEnable = true;
			}
		}

		/// <summary>
		/// A transparent button in the root layout is placed over the summertime button. Its bounds
		/// are shifted by both parents' positions into root coordinates, so it tracks the
		/// summertime button after every move.
		/// </summary>
		private void UpdateDstSettingDelegationButtonVisibility()
		{
			bool enabled = mCityInfoView.DstInfoView.SummertimeButton.IsEnabled;
			if (enabled == true)
			{
				var bounds = mCityInfoView.DstInfoView.SummertimeButton.Bounds;
				bounds = bounds.Offset(
					mCityInfoView.X + mCityInfoView.DstInfoView.X,
					mCityInfoView.Y + mCityInfoView.DstInfoView.Y);

				AbsoluteLayout.SetLayoutBounds(mDstSettingDelegationButton, bounds);

				mDstSettingDelegationButton.IsVisible = true;
				mDstSettingDelegationButton.IsEnabled = true;
			}
			else
			{
				mDstSettingDelegationButton.IsVisible = false;
				mDstSettingDelegationButton.IsEnabled = false;
			}
		}

		private void ShowSendingView()
		{
			IsUserInteractionEnable = false;

			// Prepare
			DisposeSendingView();

			// Starts at the maximum so the elapsed time computed below stays negative until the
			// map-preparation step stamps the real time. The send animation therefore cannot begin
			// before the map has been hidden and moved to the original city.
			long sendingViewPrepared = long.MaxValue;
			var mapView = mMapView as View;
			// This is the vertical offset used to render the original city as the start position
			// of the animation. For example, a map height of 800 gives 120 - 400 = -280.
			var topOffset = 120 - (float)mapView.Height / 2;
			// This runs only after the sending view has been added (see the Task.Run near the end
			// of the main-thread block). After 500 ms it hides the live map behind the snapshot
			// cover and re-centres it on the original city.
			var prepareAnimTask = new Action(async () =>
			{
				await System.Threading.Tasks.Task.Delay(500);

				if (this.State == PageState.Foreground)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						// Hide Map
						mapView.Opacity = 0;

						// Render Map with city for Start-position
						ShowCityOnMap(mModel.OriginalWTCity, false, topOffset);
						sendingViewPrepared = DateTime.Now.Ticks;
					});
				}
			});
			System.Threading.Tasks.Task.Run(async () =>
			{
				if (this.State == PageState.Foreground)
				{
					// The snapshot of the current map is shown as a static cover while the live
					// map is hidden and moved behind it.
					var filepath = await (mMapView as IDordarioShadowableView).CreateShadowImageAsync("worldtime_sending.png");
					await System.Threading.Tasks.Task.Delay(100);

					if (this.State == PageState.Foreground)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							if (this.State == PageState.Foreground)
							{
								mMapCoverView = new Image()
								{
									AutomationId = "AT_Image_MapCover",
									Source = filepath,
									IsVisible = true
								};
								AbsoluteLayout.SetLayoutBounds(mMapCoverView, mapView.Bounds);

								// The cover is inserted directly above the map, so it stays under
								// the status bar cover, the city info view, the buttons and the
								// sending view.
								var index = mRootLayout.Children.IndexOf(mapView) + 1;

								mRootLayout.Children.Insert(index, mMapCoverView);

								// Hide city info if not visibled before changing.
								bool isOriginalWTCityMappable = true;

								// This mirrors the branches in ShowCityOnMap. Cities numbered 0,
								// T_Point cities, and non-regular cities without a same-city entry
								// have no marker of their own to start the animation from.
								if (mModel.OriginalWTCity.CityNo == 0)
								{
									isOriginalWTCityMappable = false;
								}
								else
								{
									var cityType = CityUtils.GetCityType(mModel.OriginalWTCity.CityNo);

									if (cityType == CityConstants.CityType.Unknown)
									{
										isOriginalWTCityMappable = false;
									}
									else if (cityType != CityConstants.CityType.WTApp &&
											 CityUtils.GetWTAppCityOnSameCity(mModel.OriginalWTCity.CityNo) == null)
									{
										isOriginalWTCityMappable = false;
									}
								}


								// WorldtimeSendingView.ctor() could take long time into calling LayoutTo method
								mSendingView = new WorldtimeSendingView(this,
																		mMapCoverView,
																		mModel.OriginalWTCity,
																		isOriginalWTCityMappable,
																		mModel.WTCity,
																		this.IsChina);
								AbsoluteLayout.SetLayoutFlags(mSendingView, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
								AbsoluteLayout.SetLayoutBounds(mSendingView, new Rectangle(0, 0, 1, 1));
								mRootLayout.Children.Add(mSendingView);

								System.Threading.Tasks.Task.Run(prepareAnimTask);
							}
						});
					}
				}
			});

			// The target coordinate and offset are captured now, before the preparation step moves
			// the map to the original city.
			var toCityCoord = mMapView.LastMovedCoord;
			var verticalOffset = mMapView.VerticalCenterOffset;
			System.Threading.Tasks.Task.Run(async () =>
			{
				await System.Threading.Tasks.Task.Delay(1000);

				if (this.State == PageState.Foreground)
				{
					// Ticks are converted to milliseconds at 10,000 ticks per millisecond. The
					// animation waits until at least 200 ms have passed since the map was
					// prepared, and it gives up if the page leaves the foreground.
					var timeFromShowSendingView = (DateTime.Now.Ticks - sendingViewPrepared) / TimeSpan.TicksPerMillisecond;

					while (timeFromShowSendingView < 200)
					{
						await System.Threading.Tasks.Task.Delay(100);

						timeFromShowSendingView = (DateTime.Now.Ticks - sendingViewPrepared) / TimeSpan.TicksPerMillisecond;

						if (this.State != PageState.Foreground)
						{
							return;
						}
					}

					Device.BeginInvokeOnMainThread(() =>
					{
						mMapView.CancelSelection();

						var animation = new Animation();

						var cnb = NavigationBar.Content.Bounds.Bottom;
						AnimUtils.AddAnimation(animation, (double v) => {
							NavigationBar.Content.TranslationY = -v;
							mStatusBarCover.TranslationY = -v;
							// The status bar background is switched off once, after the bar has
							// slid more than 20 units up.
							if(StatusBarBackgroundVisible && v > 20) {
								StatusBarBackgroundVisible = false;
							}
						},       5600, 0, 600, 0, cnb, Easing.CubicOut);
						// The city info view and the send button slide down together by their
						// combined height.
						var b = mCityInfoView.Height;
						b += mSendButton.Height;
						AnimUtils.AddAnimation(animation, (double v) => {
							mCityInfoView.TranslationY = v;
							mSendButton.TranslationY = v;
						},       5600, 0, 600, 0, b, Easing.CubicOut);

						bool sendingViewStarted = false;
						// This callback fires on every animation frame, so the flag makes sure
						// StartView is called only once.
						animation.Add(0, 1, new Animation((double v) =>
						{
							if (this.State == PageState.Foreground && !sendingViewStarted)
							{
								sendingViewStarted = true;
								mSendingView.StartView(1000, mMapView, toCityCoord, verticalOffset);
							}
						}));

						// The watch write begins only after the whole 5600 ms animation has
						// finished. Its result comes back through WorldtimeCitySent.
						this.StartAnimation(animation, 5600,
							animFinished:() =>
							{
								if (this.State == PageState.Foreground)
								{
									mModel.SendWorldtimeCity();

									var adobeAnalytics = AdobeMobileAnalytics.Instance;
									adobeAnalytics.ActionStartBLECommunication(this.GetWatch().ModelName, ReasonOfConnection.CONNECTION_REASON_WORLDTIME_SET_RESPONSE);
								}
							}, delayStep:30);
					});
				}
			});
		}

		private void DisposeSendingView()
		{
			if (mSendingView != null)
			{
				mSendingView.Dispose();

				if (mRootLayout.Children.Contains(mMapCoverView))
				{
					mRootLayout.Children.Remove(mMapCoverView);
					mMapCoverView.Source = null;
				}

				if (mRootLayout.Children.Contains(mSendingView))
				{
					mRootLayout.Children.Remove(mSendingView);
				}

				mMapCoverView = null;
				mSendingView = null;
			}
		}

		#endregion

		#region Class methods

		/// <summary>
		/// The clock is stopped and the view is re-registered with a provider for the new city. The
		/// view is then either restarted or refreshed once.
		/// </summary>
		private void ReRegisterCityInfoToUpdator(City newCity, bool startUpdater=false)
		{
			mClockTick.Stop();
			mClockTick.UnregisterClock(mCityInfoView);

			mCityInfoView.City = newCity;
			mClockTick.RegisterClock(mCityInfoView, new TimeProvoder(newCity));

			if (startUpdater == true)
			{
				mClockTick.Start();
			}
			else
			{
				mClockTick.UpdateClocks();
			}
		}

		/// <summary>
		/// Handlers are detached before the references are cleared, so the buttons no longer call
		/// back into the page.
		/// </summary>
		private void DisposeView()
		{
			mClockTick.Stop();
			mClockTick.UnregisterAllClocks();

			if (mHistoryPanelList != null)
			{
				foreach (var panel in mHistoryPanelList)
				{
					panel.AreaButton.Clicked -= AreaButton_Clicked;
					panel.AreaButton.Checked -= FavoriteCheck_Clicked;
				}
			}

			mDstSettingDelegationButton.Clicked -= MDstSettingDelegationButton_Clicked;
			mDstSettingDelegationButton = null;

			mSendButton.Clicked -= MSendButton_Clicked;
			mSendButton = null;

			mCityInfoView = null;

			mHistoryPanel = null;
		}

		/// <summary>
		/// Every map handler, including MapStarted, is detached before the map is disposed.
		/// </summary>
		private void DisposeMapView()
		{
			if (mMapView != null)
			{
				mMapView.CityClicked -= MMapView_CityClicked;
				mMapView.MapDragged -= MMapView_MapDragged;
				mMapView.MapScaled -= MMapView_MapScaled;
				mMapView.CityFocusLost -= MMapView_CityFocusLost;
				mMapView.MapStarted -= this.MMapView_MapStarted;
				mMapView.Dispose();
				mMapView = null;
			}
		}

		private void SetViewPosition(View view, Point point)
		{
			AbsoluteLayout.SetLayoutBounds(view, new Rectangle(point, new Size(view.Width, view.Height)));
		}

		private void SetViewRect(View view, Rectangle rect)
		{
			AbsoluteLayout.SetLayoutBounds(view, rect);
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// A tap is forwarded only while the city info is visible.
		/// </summary>
		private void MDstSettingDelegationButton_Clicked(object sender, EventArgs e)
		{
			if (mCityInfoView.IsVisible == true)
			{
				mCityInfoView.DstInfoView.SummertimeButton.OnClicked();
			}
		}

		private void MMapView_CityClicked(int cityNo)
		{
			this.KeepConnection();

			// -1 means no city was hit.
			if (cityNo != -1)
			{
				mModel.SetWTCityNo(cityNo);
				mMapView.OtherCitiesVisible = false;

				if (mModel.WTCity.Equals(mModel.OriginalWTCity))
				{
					this.CurrentPageState = WorldtimePageState.OriginalCitySelected;
				}
				else
				{
					this.CurrentPageState = WorldtimePageState.Changed;
				}
			}
		}

		private void MMapView_CityFocusLost()
		{
			this.KeepConnection();

			if (mMapView.IsMapStarted == true)
			{
				this.CurrentPageState = WorldtimePageState.OperatingMap;
			}
		}

		private void MMapView_MapDragged(GestureStatus status)
		{
			// Starting a drag switches to OperatingMap. Running updates are ignored, and any other
			// status keeps the watch connection alive.
			if (status == GestureStatus.Started)
			{
				if (mMapView.IsMapStarted == true)
				{
					this.CurrentPageState = WorldtimePageState.OperatingMap;
				}
			}
			else if (status != GestureStatus.Running)
			{
				this.KeepConnection();
			}
		}

		private void MMapView_MapScaled(GestureStatus status, float scale)
		{
			if (status == GestureStatus.Started)
			{
				if (mMapView.IsMapStarted == true)
				{
					this.CurrentPageState = WorldtimePageState.OperatingMap;
				}
			}
			else if (status != GestureStatus.Running)
			{
				this.KeepConnection();
			}
		}

		private void MSendButton_Clicked(object sender, EventArgs e)
		{
			this.CurrentPageState = WorldtimePageState.Sending;
		}

		private void MModel_WorldtimeCitySent(WatchConstants.GattResult result)
		{
			// Results that arrive while the page is in the background are dropped.
			// OnAppearingStarted handles the resume case by looking at IsSending and the loading
			// overlay.
			if (State != PageState.Foreground)
			{
				// NOP
				// On background, ignore a consequence of communication.
			}
			else
			{
				// On foreground.

				if (mLoadingForSendingInDefaultState != null)
				{
					// The loading overlay is kept for one more second before it is dismissed. The
					// overlay reference is checked again on the main thread, because
					// OnDisappearingFinished may already have removed it.
					System.Threading.Tasks.Task.Run(async () =>
					{
						await System.Threading.Tasks.Task.Delay(1000);

						Device.BeginInvokeOnMainThread(async () =>
						{
							if (mLoadingForSendingInDefaultState != null)
							{
								((IDordarioOverlay)mLoadingForSendingInDefaultState).OnCancel();

								this.AbortAllAnimations();

								if (mModel.LastResult != WatchConstants.GattResult.Success)
								{
									await DisplayWriteResponseAlert(mModel.LastResult);
								}

								this.DisposeSendingView();

								this.IsUserInteractionEnable = true;

								Navigation.Pop(true, animFinishedChild: PageFadeOutAnimation);
							}
						});
					});
				}
				else if (this.CurrentPageState == WorldtimePageState.Sending)
				{
					// If the waiting animation finished.
					this.ExecuteSentIfReady();
				}
			}
		}

		private async void ExecuteSentIfReady()
		{
			bool isFinishedSendAnimation = mSendingView != null && mSendingView.IsSendingAnimationFinished;
			// Both the sending animation and the watch write must have finished. Whichever
			// finishes second triggers the transition, through this method.
			bool isFinishedWTCityWrite = this.CurrentPageState == WorldtimePageState.Sending && mModel.IsSending == false;

			// The Sent state is entered only on success. On failure, an alert is shown and the
			// page pops without ever reaching Sent.
			if (State == PageState.Foreground && isFinishedSendAnimation && isFinishedWTCityWrite)
			{
				if (mModel.LastResult == WatchConstants.GattResult.Success)
				{
					this.CurrentPageState = WorldtimePageState.Sent;

					AdobeMobileAnalytics adobeAnalytics = AdobeMobileAnalytics.Instance;
					var watch = this.GetWatch() as ConnectingWatch;
					// These values are read from the connected watch after the write, so they
					// reflect the state the watch reports.
					var afterStatus = new Dictionary<string, string>
					{
						{ "after_ht_city", watch.HTCity.CityName },
						{ "after_wt_city", watch.WTCity.CityName }
					};
					adobeAnalytics.ActionSuccessBLECommunication(null);
					adobeAnalytics.TrackState(AdobeTrackState.STATE_WORLDTIME_COMPLETE, afterStatus);
				}
				else
				{
					AdobeMobileAnalytics adobeAnalytics = AdobeMobileAnalytics.Instance;
					adobeAnalytics.ActionFailedBLECommunication();

					this.AbortAllAnimations();

					await DisplayWriteResponseAlert(mModel.LastResult);

					this.DisposeSendingView();

					this.IsUserInteractionEnable = true;

					Navigation.Pop(true, animFinishedChild: PageFadeOutAnimation);
				}
			}
		}

		private async void DstInfoView_DSTButtonClicked(object sender, EventArgs e)
		{
			if (mMapView.IsMapStarted == false)
			{
				return;
			}

			var actions = new string[]
			{
				AppResources.auto,
				AppResources.on_a,
				AppResources.off_a
			};

			var action = await DisplayActionSheet(null, AppResources.cancel, null, actions);

			// Cancel leaves the setting unchanged, but the state is still re-evaluated below.
			if (action == actions[0])
			{
				mModel.WTCity.DstSetting = CityConstants.DstSetting.Auto;
			}
			else if (action == actions[1])
			{
				mModel.WTCity.DstSetting = CityConstants.DstSetting.On;
			}
			else if (action == actions[2])
			{
				mModel.WTCity.DstSetting = CityConstants.DstSetting.Off;
			}

			// A different DST setting alone makes the city differ from the original, which shows
			// the send button.
			if (mModel.WTCity.Equals(mModel.OriginalWTCity))
			{
				this.CurrentPageState = WorldtimePageState.OriginalCitySelected;
			}
			else
			{
				this.CurrentPageState = WorldtimePageState.Changed;
			}
		}

		#endregion

		#region Classes for private

		private class HistoryPanel
		{
			public WorldTimeAreaButton AreaButton { get; set; }
			public WorldtimePageModel.HistoryEntry HistoryEntry { get; set; }
		}

		/// <summary>
		/// Transitions: None to Default; Default, OriginalCitySelected, Changed and OperatingMap
		/// move among one another; Changed to Sending; Sending to Sent; and most states back to
		/// Default.
		/// </summary>
		private enum WorldtimePageState
		{
			None = 0,
			/// <summary>
			/// CityInfo and Send button are hide.
			/// Grouptile is show.
			/// </summary>
			Default,
			/// <summary>
			/// CityInfo, AD, DST is show.
			/// </summary>
			OriginalCitySelected,
			/// <summary>
			/// CityInfo AD, DST and SendButton are hide. Grouptile is show.
			/// </summary>
			OperatingMap,
			/// <summary>
			/// CityInfo AD, DST and SendButton are show.
			/// AD and DST are changed.
			/// </summary>
			Changed,
			Sending,
			Sent
		}

		public IWatch GetWatch()
		{
			return BLEManager.Instance.ConnectingWatch;
		}
		#endregion
	}
}
