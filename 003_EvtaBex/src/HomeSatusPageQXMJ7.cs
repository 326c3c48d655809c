/*
 * Shows one watch's status on three tabs: last time adjustment, last charge with an optional
 * battery meter, and a list of self-update statuses. OnAppearingStarted builds the tab buttons and
 * the three views at zero opacity on every appearance. OnAppearingFinished then calls
 * TransitViewMode with the saved mode, which fills the chosen view from the shared StatusData
 * model, shows it and fades all of them in the first time. Tab clicks feed TransitViewMode.
 * Disappearing saves the current mode, then drops the views and resets mDisplayMode to Initial so
 * the next appearance goes through the first-show path again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;

using EvtaBex.Resx;

namespace EvtaBex
{
	/// <summary>
	/// Status detail page for a single watch. It expects a ConnectingWatch or a RegisteredWatch.
	/// </summary>
	internal class HomeSatusPageQXMJ7 : GarrezoAppPage
	{
		/// <summary>
		/// Initial means no tab has been shown yet. The other three values match the tab buttons.
		/// </summary>
		public enum DisplayMode
		{
            Initial,
            Adjust,
            Charge,
            Update,
        }

        private readonly bool mOblong;
		private readonly IWatch mWatch;
		private readonly String mWatchIdentifier;
		/// <summary>
		/// Source of the last adjust and charge dates and the update statuses, looked up by
		/// mWatchIdentifier.
		/// </summary>
		private readonly StatusData mModel = StatusData.Instance;
		/// <summary>
		/// The mode to open with. It is overwritten with the last shown mode on each disappearance.
		/// </summary>
		private DisplayMode mInitialMode;
		private DisplayMode mDisplayMode;
		private HomeStatusTabButtons mTabButtons;
		private HomeStatusAdjustViewQXMJ7 mAdjustLayout;
		private HomeStatusChargeViewQXMJ7 mChargeLayout;
		private HomeStatusUpdateViewQXMJ7 mUpdateLayout;


        protected override string ScreenNameForAnalytics
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Any watch that is not a ConnectingWatch is cast to RegisteredWatch, so other types throw
		/// InvalidCastException here.
		/// </summary>
		public HomeSatusPageQXMJ7(DisplayMode aMode, bool aOblong, IWatch aWatch)
		{
            Title = AppResources.status;
			StatusBarBackgroundVisible = true;

			mInitialMode = aMode;
			mOblong = aOblong;
			mWatch = aWatch;

			if (mWatch is ConnectingWatch)
			{
				mWatchIdentifier = ((ConnectingWatch)mWatch).Identifier;
			}
			else
			{
				mWatchIdentifier = ((RegisteredWatch)mWatch).Identifier;
			}
		}

		protected override void OnAppearingStarted()
		{
			Log.Debug("", "HomeSatusPageQXMJ7.OnAppearingStarted()");

			base.OnAppearingStarted();

			Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;

			IDordarioTheme lTheme = App.Model.AppTheme();

			// 機能切替ボタン群.
			mTabButtons = new HomeStatusTabButtons();
			// One handler serves all three buttons and reads ActiveButton to find which tab was
			// chosen.
			mTabButtons.AdjustClicked += TabButtons_Clicked;
			mTabButtons.ChargeClicked += TabButtons_Clicked;
			mTabButtons.UpdateClicked += TabButtons_Clicked;
            AbsoluteLayout.SetLayoutFlags(mTabButtons, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mTabButtons, new Rectangle(0.0, 0.0, 1.0, AbsoluteLayout.AutoSize));

			// 最終更新日時生成
			DateTime lTime;

			// The city time of the watch is passed to the adjust and charge views. It falls back
			// to DateTime.Now for other watch types.
			if (mWatch is ConnectingWatch)
			{
				lTime = ((ConnectingWatch)mWatch).HTCityTimeInfo.DateTime;
			}
			else if (mWatch is RegisteredWatch)
			{
				lTime = ((RegisteredWatch)mWatch).HTCityTimeInfo.DateTime;
			}
			else
			{
				lTime = DateTime.Now;
			}

			// コンテンツ領域計算
			double lContentHeight = Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT - mTabButtons.HeightRequest;

            // 時刻アジャストビュー
            mAdjustLayout = new HomeStatusAdjustViewQXMJ7(mOblong, mWatchIdentifier, lTime);
            // The views start invisible. TransitViewMode sets opacity to 1 on the first
            // transition.
            mAdjustLayout.Opacity = 0.0;
			mAdjustLayout.ResetAnimation();
            AbsoluteLayout.SetLayoutFlags(mAdjustLayout, AbsoluteLayoutFlags.WidthProportional);
            // Each content view sits directly under the tab strip and fills the height left over
            // from contentsArea. That is the height minus the status bar, navigation bar and tab
            // button heights.
            AbsoluteLayout.SetLayoutBounds(mAdjustLayout, new Rectangle(0.0, mTabButtons.HeightRequest, 1.0, lContentHeight));

			// 充電ビュー
			mChargeLayout = new HomeStatusChargeViewQXMJ7(mOblong, mWatchIdentifier, lTime);
			mChargeLayout.Opacity = 0.0;
			mChargeLayout.ResetAnimation();
			AbsoluteLayout.SetLayoutFlags(mChargeLayout, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mChargeLayout, new Rectangle(0.0, mTabButtons.HeightRequest, 1.0, lContentHeight));

            // 更新ビュー
            mUpdateLayout = new HomeStatusUpdateViewQXMJ7(mOblong, Navigation.ContentsArea.Width, lContentHeight);
            mUpdateLayout.Opacity = 0.0;
            AbsoluteLayout.SetLayoutFlags(mUpdateLayout, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mUpdateLayout, new Rectangle(0.0, mTabButtons.HeightRequest, 1.0, lContentHeight));


            // コンテンツ生成
            AbsoluteLayout lLayout = new AbsoluteLayout()
            {
				Children =
				{
					mTabButtons,
					mAdjustLayout,
					mChargeLayout,
					mUpdateLayout
				}
            };

			// The root layout fills the whole page proportionally, and the children are laid out
			// inside it.
			AbsoluteLayout.SetLayoutFlags(lLayout, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutBounds(lLayout, new Rectangle(0.0, 0.0, 1.0, 1.0));
            Content = lLayout;
		}

		/// <summary>
		/// The views are built in OnAppearingStarted, so the first transition runs only once they
		/// exist.
		/// </summary>
		protected override void OnAppearingFinished() 
		{
			Log.Debug("", "HomeSatusPageQXMJ7.OnAppearingFinished()");

			base.OnAppearingFinished();
			TransitViewMode(mInitialMode);
		}

		protected override void OnDisappearingStarted()
		{
			Log.Debug("", "HomeSatusPageQXMJ7.OnDisappearingStarted()");

			// The tab buttons are used as the marker that the views were built.
			if (mTabButtons != null)
			{
				mAdjustLayout.IsVisible = false;
				mChargeLayout.IsVisible = false;
			}

			// Saving the current mode makes a later reappearance open on the same tab.
			mInitialMode = mDisplayMode;

			base.OnDisappearingStarted();
		}

		protected override void OnDisappearingFinished()
		{
			Log.Debug("", "HomeSatusPageQXMJ7.OnDisappearingFinished()");

			DisposeView();

            Content = null;

			// Resetting to Initial stops TransitViewMode from returning early on the next
			// appearance and lets it run the first-show branch that restores opacity and the
			// active tab.
			mDisplayMode = DisplayMode.Initial;

			base.OnDisappearingFinished();
		}

		private void TabButtons_Clicked(object aSender, EventArgs aArg)
		{
			// Keeps the watch connection alive before the tab content changes.
			KeepConnection();

            switch (mTabButtons.ActiveButton)
			{
                case HomeStatusTabButtons.Active.Adjust: TransitViewMode(DisplayMode.Adjust); break;
				case HomeStatusTabButtons.Active.Charge: TransitViewMode(DisplayMode.Charge); break;
                case HomeStatusTabButtons.Active.Update: TransitViewMode(DisplayMode.Update); break;
            }
		}

		private void TransitViewMode(DisplayMode aMode)
		{
            if (aMode == mDisplayMode) { return; } // 遷移先と同じなら何もしない。

            // 表示切り替え前にモードを退避。
            DisplayMode lPreMode = mDisplayMode;

            // 現在のモードを遷移先に置き換え。
            mDisplayMode = aMode;
			
			// Every branch shows only its own view, starts or resets the animations of the adjust
			// and charge views, and sends a screen-tracking event.
			switch (aMode)
			{
                case DisplayMode.Adjust:
                    if (lPreMode != DisplayMode.Adjust)
                    {
                        DateTime lLocalTime = mModel.LastAdjustDate(mWatchIdentifier);

                        if (mWatch is ConnectingWatch)
                        {
                            // Stored dates are shifted by the city time zone offset in minutes.
                            // DateTime.MinValue is left as is, so a missing date is not shifted,
                            // and a negative offset on it would fall outside the DateTime range.
                            if (lLocalTime != DateTime.MinValue) lLocalTime = lLocalTime.AddMinutes(((ConnectingWatch)mWatch).HTCity.CityTimeInfo.TimeZone);
                        }
                        else
                        {
                            if (lLocalTime != DateTime.MinValue) lLocalTime = lLocalTime.AddMinutes(((RegisteredWatch)mWatch).HTCity.CityTimeInfo.TimeZone);
                        }

                        mAdjustLayout.Update(lLocalTime);

                        // 各Viewの表示設定
                        mAdjustLayout.IsVisible = true;
                        mChargeLayout.IsVisible = false;
                        mUpdateLayout.IsVisible = false;

                        // 各Viewのアニメーション設定
                        mAdjustLayout.StartAnimation();
                        mChargeLayout.ResetAnimation();

                        SendScreenTracker(ScreenNameResources.sr_status_self_adjust);
                    }

                    // On the first transition after the views are built, the matching tab is
                    // highlighted and all three views are faded in. Only the IsVisible one
                    // appears.
                    if (lPreMode == DisplayMode.Initial)
                    {
                        // 形状アイコン表示設定.
                        mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Adjust;

                        mAdjustLayout.Opacity = 1.0;
                        mChargeLayout.Opacity = 1.0;
                        mUpdateLayout.Opacity = 1.0;
					}
					break;
				case DisplayMode.Charge:
					if (lPreMode != DisplayMode.Charge)
					{
						DateTime lLocalTime = mModel.LastChargeDate(mWatchIdentifier);

                        if (mWatch is ConnectingWatch)
                        {
                            ConnectingWatch lWatch = (ConnectingWatch)mWatch;
                            if (lLocalTime != DateTime.MinValue) lLocalTime = lLocalTime.AddMinutes(lWatch.HTCity.CityTimeInfo.TimeZone);
							// A connected watch has a live battery level, so the meter is shown
							// with a level made by HomeStatusUtils.
							mChargeLayout.Update(lLocalTime, HomeStatusUtils.CreateBatteryLevel(lWatch.BatteryLevel));
							mChargeLayout.IsBatteryMeterVisible = true;
                        }
                        else
                        {
							mChargeLayout.IsBatteryMeterVisible = false;

							RegisteredWatch lWatch = (RegisteredWatch)mWatch;
							if (lLocalTime != DateTime.MinValue) lLocalTime = lLocalTime.AddMinutes(lWatch.HTCity.CityTimeInfo.TimeZone);
							// A registered watch has no live level here: the meter is hidden and
							// -1 is passed.
							mChargeLayout.Update(lLocalTime, -1);
                        }

						// 各Viewの表示設定
						mAdjustLayout.IsVisible = false;
						mChargeLayout.IsVisible = true;
						mUpdateLayout.IsVisible = false;

						// 各Viewのアニメーション設定
						mAdjustLayout.ResetAnimation();
						mChargeLayout.StartAnimation();

						SendScreenTracker(ScreenNameResources.sr_status_self_charge);
					}

					if (lPreMode == DisplayMode.Initial)
					{
						// 形状アイコン表示設定.
						mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Charge;

						mAdjustLayout.Opacity = 1.0;
						mChargeLayout.Opacity = 1.0;
                        mUpdateLayout.Opacity = 1.0;
                    }
					break;
                case DisplayMode.Update:
                    if (lPreMode != DisplayMode.Update)
                    {
                        // The update view gets the whole status list for this watch and builds its
                        // own content from it.
                        List<SelfUpdateStatus> lStatuses = mModel.SelfUpdateStatusList(mWatchIdentifier);

                        mUpdateLayout.Update(lStatuses);

                        // 各Viewの表示設定
                        mAdjustLayout.IsVisible = false;
                        mChargeLayout.IsVisible = false;
                        mUpdateLayout.IsVisible = true;

                        // 各Viewのアニメーション設定
                        mAdjustLayout.ResetAnimation();
                        mChargeLayout.ResetAnimation();

                        SendScreenTracker(ScreenNameResources.sr_status_self_update);
                    }

                    if (lPreMode == DisplayMode.Initial)
                    {
                        // 形状アイコン表示設定.
                        mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Update;

                        mAdjustLayout.Opacity = 1.0;
                        mChargeLayout.Opacity = 1.0;
                        mUpdateLayout.Opacity = 1.0;
                    }
					break;
			}
        }

        /// <summary>
        /// Unhooks the click handlers so the tab buttons keep no reference to the page. It also
        /// stops the adjust and charge animations before the views are released.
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

            if (mChargeLayout != null)
            {
                mChargeLayout.ResetAnimation();
                mChargeLayout = null;
            }

            mUpdateLayout = null;
        }

		/// <summary>
		/// Fixed list of the three tab states, in Adjust, Charge, Update order.
		/// </summary>
		private static readonly HomeStatusTabButtons.Active[] mActives = new HomeStatusTabButtons.Active[]
		{
			HomeStatusTabButtons.Active.Adjust,
			HomeStatusTabButtons.Active.Charge,
			HomeStatusTabButtons.Active.Update,
		};
	}
}
