/*
 * Shows a pushed status page with a tab bar and three stacked views (adjust, charge, update) for
 * one watch. The views are rebuilt on every appearance at opacity 0, and TransitViewMode picks the
 * visible one by IsVisible, starting or resetting animations and sending a screen tracker name.
 * OnAppearingFinished enters mInitialMode, and tab clicks go through the same method. Leaving the
 * page saves the current mode into mInitialMode, discards the views and resets mDisplayMode to
 * Initial, so returning restores the last tab as a first entry.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex {
	/// <summary>
	/// StatusView Page.
	/// ＜機能概要＞
	/// ページ表示時に現在の表示状態を更新する。
	/// 画面遷移（push）用。
	/// </summary>
	class HomeSatusPageQXMJ6 : GarrezoAppPage {

		private static readonly HomeStatusTabButtons.Active[] mActives = { HomeStatusTabButtons.Active.Adjust, HomeStatusTabButtons.Active.Charge, HomeStatusTabButtons.Active.Update };

		/// <summary>
		/// Initial means no view has been chosen yet; mDisplayMode holds it only before the first
		/// transition and after OnDisappearingFinished.
		/// </summary>
		public enum DisplayMode {
			Initial,
			Adjust,
			Charge,
			Update
		}

		private readonly StatusData mModel = StatusData.Instance;
		private readonly bool mOblong;
        private readonly IWatch mWatch;
		/// <summary>
		/// The key used for every StatusData lookup and passed to the adjust and charge views.
		/// </summary>
		private readonly String mWatchIdentifier;

		private DisplayMode mInitialMode;
		private DisplayMode mDisplayMode;
		private HomeStatusTabButtons mTabButtons;
		private HomeStatusAdjustViewQXMJ6 mAdjustLayout;
		private HomeStatusChargeViewQXMJ6 mChargeLayout;
		private HomeStatusUpdateViewQXMJ6 mUpdateLayout;

		/// <summary>エアナビ用画面名称の取得</summary>
		/// <value>継承後の画面名称</value>
		protected override String ScreenNameForAnalytics { get { return String.Empty; } }

		/// <summary>
		/// A watch that is not a ConnectingWatch is cast to RegisteredWatch, so any other watch
		/// type throws InvalidCastException here.
		/// </summary>
		public HomeSatusPageQXMJ6(DisplayMode aMode, bool aOblong, IWatch aWatch) {
			Title = Resx.AppResources.status;
			StatusBarBackgroundVisible = true;

			mInitialMode = aMode;

			mOblong = aOblong;
            mWatch = aWatch;
            if (mWatch is ConnectingWatch) {
                mWatchIdentifier = ((ConnectingWatch) mWatch).Identifier;
            } else {
                mWatchIdentifier = ((RegisteredWatch) mWatch).Identifier;
            }
		}

		protected override void OnAppearingStarted() {
			Log.Debug("", "HomeSatusPageQXMJ6.OnAppearingStarted()");
			base.OnAppearingStarted();
			// VCカード横画面からの遷移対応
			Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;

			var theme = App.Model.AppTheme();

			// create tabs
			mTabButtons = new HomeStatusTabButtons();
			mTabButtons.AdjustClicked += TabButtons_Clicked;
			mTabButtons.ChargeClicked += TabButtons_Clicked;
			mTabButtons.UpdateClicked += TabButtons_Clicked;
			AbsoluteLayout.SetLayoutFlags(mTabButtons, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mTabButtons, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

			// The views use the watch's home-city time, with the device clock as a fallback.
			DateTime now;
            if (mWatch is ConnectingWatch) {
                now = ((ConnectingWatch) mWatch).HTCityTimeInfo.DateTime;
            } else if (mWatch is RegisteredWatch) {
                now = ((RegisteredWatch) mWatch).HTCityTimeInfo.DateTime;
			} else {
				now = DateTime.Now;
			}

			// Height left for each view under the fixed bars and tabs, e.g. 640 − 20 − 44 − 50 =
			// 526 if those were the sizes.
			var viewHeight = Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT - mTabButtons.HeightRequest;

			// Adjust, Charge, UpdateのViewは最初から表示して置き、クロスフェードのアニメーションだけで遷移する。
			// isVisibleで制御もできるけれど。
			mAdjustLayout = new HomeStatusAdjustViewQXMJ6(mOblong, mWatchIdentifier, now) {
				Opacity = 0
			};
			mAdjustLayout.ResetAnimation();
			AbsoluteLayout.SetLayoutFlags(mAdjustLayout, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mAdjustLayout, new Rectangle(0, mTabButtons.HeightRequest, 1, viewHeight));
			mChargeLayout = new HomeStatusChargeViewQXMJ6(mOblong, mWatchIdentifier, now) {
				Opacity = 0
			};
			mChargeLayout.ResetAnimation();
			AbsoluteLayout.SetLayoutFlags(mChargeLayout, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mChargeLayout, new Rectangle(0, mTabButtons.HeightRequest, 1, viewHeight));
			mUpdateLayout = new HomeStatusUpdateViewQXMJ6(mOblong, Navigation.ContentsArea.Width, viewHeight) {
				Opacity = 0
			};
			AbsoluteLayout.SetLayoutFlags(mUpdateLayout, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mUpdateLayout, new Rectangle(0, mTabButtons.HeightRequest, 1, viewHeight));

			// Tab buttons go first so the three views, placed below them at y = tab height, stack
			// on top of each other.
			AbsoluteLayout layout = new AbsoluteLayout() {
				Children = { mTabButtons,
					mAdjustLayout,
					mChargeLayout,
					mUpdateLayout
				}
			};
			AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.SizeProportional);
			AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

			Content = layout;
		}

		protected override void OnAppearingFinished() {
			Log.Debug("", "HomeSatusPageQXMJ6.OnAppearingFinished()");
			base.OnAppearingFinished();
			// If mInitialMode is Initial, this equals mDisplayMode and returns at once, leaving
			// every view at opacity 0.
			TransitViewMode(mInitialMode);
		}

		protected override void OnDisappearingStarted() {
			Log.Debug("", "HomeSatusPageQXMJ6.OnDisappearingStarted()");

			// A non-null mTabButtons means the views were built in OnAppearingStarted.
			if (mTabButtons != null) {
				mAdjustLayout.IsVisible = false;
				mChargeLayout.IsVisible = false;
			}

			// Saved so the next appearance reopens the same tab.
			mInitialMode = mDisplayMode;

			base.OnDisappearingStarted();
		}

		protected override void OnDisappearingFinished() {
			Log.Debug("", "HomeSatusPageQXMJ6.OnDisappearingFinished()");
			// Resetting mDisplayMode after discarding the views makes the next TransitViewMode
			// treat its mode as a first entry, restoring opacity and the tab highlight.
			DisposeView();
			Content = null;
			mDisplayMode = DisplayMode.Initial;
			base.OnDisappearingFinished();
		}

		private void TabButtons_Clicked(object aSender, EventArgs aArg) {
			KeepConnection();
			// Maps the tab bar's active button to a mode; clicking the tab already shown is a
			// no-op in TransitViewMode.
			switch (mTabButtons.ActiveButton) {
			case HomeStatusTabButtons.Active.Adjust:
				TransitViewMode(DisplayMode.Adjust);
				break;
			case HomeStatusTabButtons.Active.Charge:
				TransitViewMode(DisplayMode.Charge);
				break;
			case HomeStatusTabButtons.Active.Update:
				TransitViewMode(DisplayMode.Update);
				break;
			}
		}

		private void TransitViewMode(DisplayMode aMode) {
			// Repeating the current mode does nothing, including Initial → Initial.
			if (aMode == mDisplayMode) {
				return;
			}

			var tOldMode = mDisplayMode;
			mDisplayMode = aMode;

			switch (aMode) {
			case DisplayMode.Adjust:
				if (tOldMode != DisplayMode.Adjust) {
					// A stored date is shifted by the home city's time-zone offset in minutes,
					// e.g. 00:00 with 540 becomes 09:00. DateTime.MinValue marks "no record" and
					// is left unshifted, since subtracting minutes from it would throw
					// ArgumentOutOfRangeException.
					var lastAdjustDate = mModel.LastAdjustDate(mWatchIdentifier);
					if (mWatch is ConnectingWatch) {
						if (lastAdjustDate != DateTime.MinValue) lastAdjustDate = lastAdjustDate.AddMinutes(((ConnectingWatch) mWatch).HTCity.CityTimeInfo.TimeZone);
					} else {
                        if (lastAdjustDate != DateTime.MinValue) lastAdjustDate = lastAdjustDate.AddMinutes(((RegisteredWatch)mWatch).HTCity.CityTimeInfo.TimeZone);
                    }
					mAdjustLayout.Update(lastAdjustDate);
					mAdjustLayout.IsVisible = true;
					mChargeLayout.IsVisible = false;
					mUpdateLayout.IsVisible = false;
					mAdjustLayout.StartAnimation();
					mChargeLayout.ResetAnimation();
					SendScreenTracker(Resx.ScreenNameResources.sr_status_self_adjust);
				}
				// On first entry the matching tab is highlighted and all three views become
				// opaque.
				if (tOldMode == DisplayMode.Initial) {
					mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Adjust;
					mAdjustLayout.Opacity = 1;
					mChargeLayout.Opacity = 1;
					mUpdateLayout.Opacity = 1;
				}
				break;
			case DisplayMode.Charge:
				if (tOldMode != DisplayMode.Charge) {
					var lastChargedDate = mModel.LastChargeDate(mWatchIdentifier);
					if (mWatch is ConnectingWatch) {
                        var connectingWatch = (ConnectingWatch)mWatch;
						if (lastChargedDate != DateTime.MinValue) lastChargedDate = lastChargedDate.AddMinutes(connectingWatch.HTCity.CityTimeInfo.TimeZone);
                        // Only a connecting watch has a live battery level, so the meter is shown
                        // only then. A registered watch gets −1 with the meter hidden.
                        mChargeLayout.Update(lastChargedDate, HomeStatusUtils.CreateBatteryLevel(connectingWatch.BatteryLevel));
						mChargeLayout.IsBatteryMeterVisible = true;
					} else {
						mChargeLayout.IsBatteryMeterVisible = false;
                        var registeredWatch = (RegisteredWatch)mWatch;
                        if (lastChargedDate != DateTime.MinValue) lastChargedDate = lastChargedDate.AddMinutes(registeredWatch.HTCity.CityTimeInfo.TimeZone);
                        mChargeLayout.Update(lastChargedDate, -1);
                    }
					mAdjustLayout.IsVisible = false;
					mChargeLayout.IsVisible = true;
					mUpdateLayout.IsVisible = false;
					mAdjustLayout.ResetAnimation();
					mChargeLayout.StartAnimation();
					SendScreenTracker(Resx.ScreenNameResources.sr_status_self_charge);
				}
				if (tOldMode == DisplayMode.Initial) {
					mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Charge;
					mAdjustLayout.Opacity = 1;
					mChargeLayout.Opacity = 1;
					mUpdateLayout.Opacity = 1;
				}
				break;
			case DisplayMode.Update:
				if (tOldMode != DisplayMode.Update) {
					// Unlike the other views, the update view has no animation to start; both
					// other views are reset.
					var updateStatusList = mModel.SelfUpdateStatusList(mWatchIdentifier);
					mUpdateLayout.Update(updateStatusList);
					mAdjustLayout.IsVisible = false;
					mChargeLayout.IsVisible = false;
					mUpdateLayout.IsVisible = true;
					mAdjustLayout.ResetAnimation();
					mChargeLayout.ResetAnimation();
					SendScreenTracker(Resx.ScreenNameResources.sr_status_self_update);
				}
				if (tOldMode == DisplayMode.Initial) {
					mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Update;
					mAdjustLayout.Opacity = 1;
					mChargeLayout.Opacity = 1;
					mUpdateLayout.Opacity = 1;
				}
				break;
			}
		}

		/// <summary>
		/// Unsubscribes the click handlers and resets the adjust and charge animations before
		/// dropping all view references. The null checks let it run even if the views were never
		/// built.
		/// </summary>
		private void DisposeView() {
            if (mTabButtons != null) {
                mTabButtons.AdjustClicked -= TabButtons_Clicked;
                mTabButtons.ChargeClicked -= TabButtons_Clicked;
                mTabButtons.UpdateClicked -= TabButtons_Clicked;
            }
			mTabButtons = null;
            if (mAdjustLayout != null) {
                mAdjustLayout.ResetAnimation();
                mAdjustLayout = null;
            }
		    if (mChargeLayout != null) {
		        mChargeLayout.ResetAnimation();
		        mChargeLayout = null;
		    }
		    mUpdateLayout = null;
		}
	}
}
