/*
 * Shows a three-tab status screen (time adjust, charge, firmware update) for one watch, using
 * per-watch records from StatusData. Each time the page appears, OnAppearingStarted builds the tab
 * bar and the three layouts from scratch. OnAppearingFinished then selects a tab through
 * TransitViewMode, and OnDisappearingFinished throws the views away again. mInitialMode carries
 * the last shown tab across a disappear/appear cycle. Tab clicks first call KeepConnection and
 * then switch the mode.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Realms;
using Xamarin.Forms;
using static EvtaBex.Resx.ScreenNameResources;

namespace EvtaBex
{
	/// <summary>
	/// Status画面
	/// </summary>
	class HomeSatusPageQXMJ8 : GarrezoAppPage
	{
		/// <summary>
		/// Shared store read per watch identifier for the last adjust date, the last charge date
		/// and the self-update history.
		/// </summary>
		private readonly StatusData mModel = StatusData.Instance;
		private readonly bool mOblong;
		private readonly IWatch mWatch;
		private readonly string mWatchIdentifier;

		// Static
		private static readonly HomeStatusTabButtons.Active[] mActives =
			{
				HomeStatusTabButtons.Active.Adjust,
				HomeStatusTabButtons.Active.Charge,
				HomeStatusTabButtons.Active.Update,
			};
		
		// Member
		private DisplayMode mInitialMode;
		/// <summary>
		/// Starts as Initial, the enum default. It is reset to Initial in OnDisappearingFinished,
		/// so the equality check in TransitViewMode never skips the first transition after the page
		/// appears again.
		/// </summary>
		private DisplayMode mDisplayMode;

		// View
		private HomeStatusTabButtons	mTabButtons;				// タブ
		private HomeStatusAdjustViewQXMJ8	mAdjustLayout;				// 時刻合わせ
		private HomeStatusChargeView	mChargeLayout;				// 充電
		private HomeStatusUpdateView	mUpdateLayout;				// ファーム書き換え

		// MARK: -

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="aMode">表示モード</param>
		/// <param name="aOblong">時刻長方形かどうか</param>
		/// <param name="aWatch">時計情報</param>
		public HomeSatusPageQXMJ8(DisplayMode aMode, Boolean aOblong, SyraZo.IWatch aWatch)
		{
			Title = EvtaBex.Resx.AppResources.status;
			StatusBarBackgroundVisible = true;
			mInitialMode = aMode;
			mOblong = aOblong;
			mWatch = aWatch;
			// Only ConnectingWatch and RegisteredWatch are handled: any other IWatch falls into
			// the RegisteredWatch cast and throws InvalidCastException here.
			mWatchIdentifier = (aWatch is ConnectingWatch) ? ((ConnectingWatch)aWatch).Identifier : ((RegisteredWatch)aWatch).Identifier;
		}


		/// <summary>
		/// Views are rebuilt on every appearance because OnDisappearingFinished nulls them and
		/// clears Content.
		/// </summary>
		protected override void OnAppearingStarted()
		{
			Log.Debug("", "HomeSatusPageQXMJ8.OnAppearingStarted()");

			base.OnAppearingStarted();

			// ステータスバーの背景色を普通に戻しておく
			Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;

			var theme = App.Model.AppTheme();

			// タブボタンの作成
			mTabButtons = new HomeStatusTabButtons();
			mTabButtons.AdjustClicked += TabButtons_Clicked;
			mTabButtons.ChargeClicked += TabButtons_Clicked;
			mTabButtons.UpdateClicked += TabButtons_Clicked;

            AbsoluteLayout.SetLayoutFlags(mTabButtons, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mTabButtons, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

			// Time shown by the adjust and charge layouts: the watch's home-city time for either
			// watch kind, otherwise the device's local time.
			DateTime lCityTime;
			if (mWatch as ConnectingWatch != null)
			{
				lCityTime = ((ConnectingWatch)mWatch).HTCityTimeInfo.DateTime;
			}
			else if (mWatch as RegisteredWatch != null)
			{
				lCityTime = ((RegisteredWatch)mWatch).HTCityTimeInfo.DateTime;
			}
			else
			{
				lCityTime = DateTime.Now;
			}

			// 各レイアウト
			double lMinusHeight = Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT - mTabButtons.HeightRequest;

			///HomeStatusAdjustViewQXMJ8
			mAdjustLayout = new HomeStatusAdjustViewQXMJ8(mOblong, mWatchIdentifier, lCityTime);
			// Stays transparent until the first TransitViewMode out of Initial sets all three
			// layouts to opacity 1.
			mAdjustLayout.Opacity = 0;
			mAdjustLayout.ResetAnimation();
            AbsoluteLayout.SetLayoutFlags(mAdjustLayout, AbsoluteLayoutFlags.WidthProportional);
            // Each layout sits directly under the tabs, full width, with height = contents height
            // minus status bar, navigation bar and tab height. For example, 800 − 20 − 44 − 60 =
            // 676.
            AbsoluteLayout.SetLayoutBounds(mAdjustLayout, new Rectangle(0, mTabButtons.HeightRequest, 1, lMinusHeight));

            ///HomeStatusChargeViewQXMJ8
            mChargeLayout = new HomeStatusChargeView(mOblong, mWatchIdentifier, lCityTime);
			mChargeLayout.Opacity = 0;
			mChargeLayout.ResetAnimation();
			AbsoluteLayout.SetLayoutFlags(mChargeLayout, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mChargeLayout, new Rectangle(0, mTabButtons.HeightRequest, 1, lMinusHeight));

			///HomeStatusUpdateViewQXMJ8
			mUpdateLayout = new HomeStatusUpdateView(mOblong, Navigation.ContentsArea.Width, lMinusHeight);
			mUpdateLayout.Opacity = 0;
			AbsoluteLayout.SetLayoutFlags(mUpdateLayout, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mUpdateLayout, new Rectangle(0, mTabButtons.HeightRequest, 1, lMinusHeight));

            // タブボタンとレイアウトをQXM-8用のホームに追加
            var lContentLayout = new AbsoluteLayout()
            {
                Children =
                    {
                        mTabButtons,
                        mAdjustLayout,
                        mChargeLayout,
                        mUpdateLayout,
                    },
            };
            // The root layout fills the whole page proportionally; the tabs and the three layouts
            // are stacked inside it and switched by IsVisible.
            AbsoluteLayout.SetLayoutFlags(lContentLayout, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(lContentLayout, new Rectangle(0, 0, 1, 1));
            Content = lContentLayout;
        }

        public enum DisplayMode
		{
			Initial,			// 初期状態
			Adjust,				// 時刻合わせ
			Charge,				// 充電
			Update,				// ファーム書き換え
		}

		/// <summary>
		/// No page-level screen name is sent; each tab reports its own screen in TransitViewMode.
		/// </summary>
		protected override string ScreenNameForAnalytics => string.Empty;

		protected override void OnAppearingFinished()
		{
			Log.Debug("", "HomeSatusPageQXMJ8.OnAppearingFinished()");

			base.OnAppearingFinished();

			// Uses the constructor's mode on first appearance, then whatever OnDisappearingStarted
			// saved. If that is Initial, TransitViewMode returns at once, so the layouts stay
			// transparent and no tab is highlighted.
			TransitViewMode(mInitialMode);
		}

		protected override void OnDisappearingStarted()
		{
			Log.Debug("", "HomeSatusPageQXMJ8.OnDisappearingStarted()");

			// Fix "Status の文字盤が一瞬見切れる※時刻合わせ時"
			if (mTabButtons != null)
			{
				// Adjust and charge layouts are hidden before leaving. The check on mTabButtons
				// stands in for "views were built", since all of them are created together in
				// OnAppearingStarted.
				mAdjustLayout.IsVisible = false;
				mChargeLayout.IsVisible = false;
			}

			// Remembers the current tab so the next OnAppearingFinished reopens it.
			mInitialMode = mDisplayMode;

			base.OnDisappearingStarted();
		}

		protected override void OnDisappearingFinished()
		{
			Log.Debug("", "HomeSatusPageQXMJ8.OnDisappearingFinished()");

			// Order matters: handlers are detached and references dropped first, then Content is
			// cleared and the mode reset for the next appearance.
			DisposeView();

			Content = null;

			mDisplayMode = DisplayMode.Initial;

			base.OnDisappearingFinished();
		}
		
		private void TabButtons_Clicked(object aSender, EventArgs aArg)
		{
            //QXM-8は表示されている端末で通知が鳴った時、表示画面がステータス画面に戻る
            //そのためユーザがタブを切り替えた時もバックグラウンドでnotifyが来た際にステータス画面へ戻ってしまう。
            // その対策として、ユーザがタブを切り替えた時にも端末に接続を試みる。
            KeepConnection();

			// ActiveButton already holds the tapped tab when the event fires; any other value is
			// ignored.
			switch (mTabButtons.ActiveButton)
			{
				case HomeStatusTabButtons.Active.Adjust:
					TransitViewMode(DisplayMode.Adjust);
					break;
				case HomeStatusTabButtons.Active.Charge:
					TransitViewMode(DisplayMode.Charge);
					break;
				case HomeStatusTabButtons.Active.Update:
					TransitViewMode(DisplayMode.Update);
					break;
				default:
					break;
			}
		}

		private void TransitViewMode(DisplayMode aMode)
		{
			// Re-selecting the current tab does nothing. Past this check, the inner lPrevMode !=
			// aMode tests are always true.
			if (aMode == mDisplayMode)
			{
				return;
			}

			DisplayMode lPrevMode = mDisplayMode;
			mDisplayMode = aMode;

			switch (aMode)
			{
				case DisplayMode.Adjust:
					if (lPrevMode != aMode)
					{
						// DateTime.MinValue means no record and is left unchanged. Other dates are
						// shifted by the city's TimeZone in minutes, e.g. 540 moves 00:00 to
						// 09:00.
						DateTime lLastAdjust = mModel.LastAdjustDate(mWatchIdentifier);

						if (mWatch as ConnectingWatch != null)
						{
							if (lLastAdjust != DateTime.MinValue) lLastAdjust = lLastAdjust.AddMinutes(((ConnectingWatch)mWatch).HTCity.CityTimeInfo.TimeZone);
						}
						else
						{
							if (lLastAdjust != DateTime.MinValue) lLastAdjust = lLastAdjust.AddMinutes(((RegisteredWatch)mWatch).HTCity.CityTimeInfo.TimeZone);
						}

						mAdjustLayout.Update(lLastAdjust);
						mAdjustLayout.IsVisible = true;
						mChargeLayout.IsVisible = false;
						mUpdateLayout.IsVisible = false;

						mAdjustLayout.StartAnimation();
						mChargeLayout.ResetAnimation();

						// アナリティクスの送信
						SendScreenTracker(sr_status_self_adjust);
					}

					// Only the first transition from Initial also highlights the matching tab and
					// reveals all three layouts. Later transitions rely on IsVisible alone.
					if (lPrevMode == DisplayMode.Initial)
					{
						mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Adjust;

						mAdjustLayout.Opacity = 1;
						mChargeLayout.Opacity = 1;
						mUpdateLayout.Opacity = 1;
					}
					break;
				case DisplayMode.Charge:
					if (lPrevMode != aMode)
					{
						DateTime lLastCharge = mModel.LastChargeDate(mWatchIdentifier);
						
						// [v1.5.3 Issues-1618対応]↓
						if (mWatch as ConnectingWatch != null)
						{
							var watch = (ConnectingWatch)mWatch;
							if (lLastCharge != DateTime.MinValue) lLastCharge = lLastCharge.AddMinutes(watch.HTCity.CityTimeInfo.TimeZone);
							// Only a connecting watch has a live BatteryLevel, so the meter is
							// shown with it. The registered branch passes -1 and hides the meter.
							mChargeLayout.Update(lLastCharge, HomeStatusUtils.CreateBatteryLevel(watch.BatteryLevel));
							mChargeLayout.IsBatteryMeterVisible = true;
						}
						else
						{
							mChargeLayout.IsBatteryMeterVisible = false;
							var watch = (RegisteredWatch)mWatch;
							if (lLastCharge != DateTime.MinValue) lLastCharge = lLastCharge.AddMinutes(watch.HTCity.CityTimeInfo.TimeZone);
							mChargeLayout.Update(lLastCharge, -1);
						}
						// [v1.5.3 Issues-1618対応]↑
						
						mAdjustLayout.IsVisible = false;
						mChargeLayout.IsVisible = true;
						mUpdateLayout.IsVisible = false;

						mAdjustLayout.ResetAnimation();
						mChargeLayout.StartAnimation();

						// アナリティクスの送信
						SendScreenTracker(sr_status_self_charge);
					}

					if (lPrevMode == DisplayMode.Initial)
					{
						mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Charge;

						mAdjustLayout.Opacity = 1;
						mChargeLayout.Opacity = 1;
						mUpdateLayout.Opacity = 1;
					}
					break;
				case DisplayMode.Update:
					if (lPrevMode != aMode)
					{
						// Self-update history for this watch, handed unchanged to the update
						// layout.
						List<SelfUpdateStatus> lSelfUpdateStatuses = mModel.SelfUpdateStatusList(mWatchIdentifier);
						mUpdateLayout.Update(lSelfUpdateStatuses);

						mAdjustLayout.IsVisible = false;
						mChargeLayout.IsVisible = false;
						mUpdateLayout.IsVisible = true;

						mAdjustLayout.ResetAnimation();
						mChargeLayout.ResetAnimation();

						// アナリティクスの送信
						SendScreenTracker(sr_status_self_update);
					}

					if (lPrevMode == DisplayMode.Initial)
					{
						mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Update;

						mAdjustLayout.Opacity = 1;
						mChargeLayout.Opacity = 1;
						mUpdateLayout.Opacity = 1;
					}
					break;
			}
		}

		/// <summary>
		/// Detaching the three handlers stops the tab control from calling back into this page. The
		/// adjust and charge layouts get their animations reset before their references are
		/// dropped; the update layout is only dropped.
		/// </summary>
		private void DisposeView()
		{
			if (mTabButtons != null)
			{
				mTabButtons.AdjustClicked -= TabButtons_Clicked;
				mTabButtons.ChargeClicked -= TabButtons_Clicked;
				mTabButtons.UpdateClicked -= TabButtons_Clicked;
			}
			mTabButtons = null;

			if (mAdjustLayout != null)
			{
				mAdjustLayout.ResetAnimation();
				mAdjustLayout = null;
			}

            if(mChargeLayout != null)
            {
                mChargeLayout.ResetAnimation();
                mChargeLayout = null;
            }

            mUpdateLayout = null;
        }
    }
}
