/*
 * Shows a watch's status in three tabbed panels (time adjustment, charging, automatic update); the
 * views are rebuilt on every appearance and discarded once the page has disappeared.
 * OnAppearingStarted creates the tab buttons and stacks the three panels at the same bounds below
 * them, all transparent. OnAppearingFinished then calls TransitViewMode with the remembered mode.
 * TransitViewMode fills the chosen panel from the shared StatusData using this watch's identifier
 * and makes only that panel visible. On the first transition after Initial, it also selects the
 * matching tab and reveals the panels. The current mode is saved on disappearing and mDisplayMode
 * is reset to Initial, so the next appearance reopens the same tab.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class HomeSatusPageQXMJ5 : GarrezoAppPage
    {
        /// <summary>
        /// Initial also serves as the state where nothing is shown yet; TransitViewMode treats a
        /// move out of it as the page's first display.
        /// </summary>
        public enum DisplayMode
        {
            /// <summary>何れでもありません。</summary>
            Initial = 0,
            /// <summary>時刻修正状態 を表示します。</summary>
            Adjust = 1,
            /// <summary>充電状態 を表示します。</summary>
            Charge = 2,
            /// <summary>自動更新状態 を表示します。</summary>
            Update = 3
        }

        /// <summary>
        /// Shared StatusData instance that supplies the last adjust and charge dates and the update
        /// history, looked up by watch identifier.
        /// </summary>
        private readonly StatusData mModel = StatusData.Instance;
        private static readonly HomeStatusTabButtons.Active[] mActives = new HomeStatusTabButtons.Active[]
        {
            HomeStatusTabButtons.Active.Adjust,
            HomeStatusTabButtons.Active.Charge,
            HomeStatusTabButtons.Active.Update
        };

        private readonly bool mOblong;
        private readonly IWatch mWatch;
        private readonly string mWatchIdentifier;
        /// <summary>
        /// The mode to open with. The constructor sets it, and it is overwritten with the current
        /// mode each time the page starts disappearing.
        /// </summary>
        private DisplayMode mInitialMode;
        private DisplayMode mDisplayMode;
        private HomeStatusTabButtons mTabButtons;
        private HomeStatusAdjustViewQXMJ5 mAdjustLayout;
        private HomeStatusChargeViewQXMJ5 mChargeLayout;
        private HomeStatusUpdateViewQXMJ5 mUpdateLayout;

        protected override string ScreenNameForAnalytics { get { return string.Empty; } }

        /// <summary>
        /// aWatch must be a ConnectingWatch or a RegisteredWatch; any other non-null IWatch fails
        /// the RegisteredWatch cast with an InvalidCastException.
        /// </summary>
        public HomeSatusPageQXMJ5(DisplayMode aMode, bool aOblong, IWatch aWatch)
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
            Log.Debug(string.Empty, "HomeSatusPageQXMJ5.OnAppearingStarted()");
            base.OnAppearingStarted();
            Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
            var theme = App.Model.AppTheme();

            // create control
            mTabButtons = new HomeStatusTabButtons();
            mTabButtons.AdjustClicked += TabButtons_Clicked;
            mTabButtons.ChargeClicked += TabButtons_Clicked;
            mTabButtons.UpdateClicked += TabButtons_Clicked;
            AbsoluteLayout.SetLayoutFlags(mTabButtons,
                AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mTabButtons,
                new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

            DateTime now;
            // The panels' reference time is the watch's city time where one is available; other
            // watch types fall back to the device clock.
            if (mWatch is ConnectingWatch)
            {
                now = ((ConnectingWatch)mWatch).HTCityTimeInfo.DateTime;
            }
            else if (mWatch is RegisteredWatch)
            {
                now = ((RegisteredWatch)mWatch).HTCityTimeInfo.DateTime;
            }
            else
            {
                now = DateTime.Now;
            }

            // content height
            double contentHeight = Navigation.ContentsArea.Height
                - DordarioViewConstants.STATUS_BAR_HEIGHT
                - DordarioViewConstants.NAVIGATION_BAR_HEIGHT
                - mTabButtons.HeightRequest;

            // adjust
            mAdjustLayout = new HomeStatusAdjustViewQXMJ5(mOblong, mWatchIdentifier, now);
            // Each panel starts transparent and does not show until TransitViewMode's first
            // transition sets its opacity to 1.
            mAdjustLayout.Opacity = 0;
            mAdjustLayout.ResetAnimation();
            AbsoluteLayout.SetLayoutFlags(mAdjustLayout,
                AbsoluteLayoutFlags.WidthProportional);
            // Full width through the proportional flag, contentHeight tall (contents area minus
            // status bar, navigation bar and tab row), and starting right under the tab row. The
            // charge and update panels use the same rectangle, so they overlap and IsVisible picks
            // which one shows.
            AbsoluteLayout.SetLayoutBounds(mAdjustLayout,
                new Rectangle(0, mTabButtons.HeightRequest, 1, contentHeight));

            // charge
            mChargeLayout = new HomeStatusChargeViewQXMJ5(mOblong, mWatchIdentifier, now);
            mChargeLayout.Opacity = 0;
            mChargeLayout.ResetAnimation();
            AbsoluteLayout.SetLayoutFlags(mChargeLayout,
                AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mChargeLayout,
                new Rectangle(0, mTabButtons.HeightRequest, 1, contentHeight));

            // update
            mUpdateLayout = new HomeStatusUpdateViewQXMJ5(mOblong, Navigation.ContentsArea.Width, contentHeight);
            // Unlike the other two panels, the update view is sized from an explicit width and
            // height and has no animation to reset.
            mUpdateLayout.Opacity = 0;
            AbsoluteLayout.SetLayoutFlags(mUpdateLayout,
                AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mUpdateLayout,
                new Rectangle(0, mTabButtons.HeightRequest, 1, contentHeight));

            var layout = new AbsoluteLayout
            {
                Children =
                {
                    mTabButtons,
                    mAdjustLayout,
                    mChargeLayout,
                    mUpdateLayout,
                }
            };
            AbsoluteLayout.SetLayoutFlags(layout,
                AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
            AbsoluteLayout.SetLayoutBounds(layout,
                new Rectangle(0, 0, 1, 1));

            Content = layout;
        }

        protected override void OnAppearingFinished()
        {
            Log.Debug(string.Empty, "HomeSatusPageQXMJ5.OnAppearingFinished()");
            base.OnAppearingFinished();
            // OnDisappearingFinished resets mDisplayMode to Initial, which is also its default, so
            // this call normally takes the first-transition path. If mInitialMode is itself
            // Initial, it returns early and the panels stay transparent.
            TransitViewMode(mInitialMode);
        }

        protected override void OnDisappearingStarted()
        {
            Log.Debug(string.Empty, "HomeSatusPageQXMJ5.OnDisappearingStarted()");
            // Guards against a disappearance before OnAppearingStarted has built the views. Only
            // the adjust and charge panels are hidden here.
            if (mTabButtons != null)
            {
                mAdjustLayout.IsVisible = false;
                mChargeLayout.IsVisible = false;
            }

            // Remembering the current tab lets the next appearance reopen it.
            mInitialMode = mDisplayMode;
            base.OnDisappearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            Log.Debug(string.Empty, "HomeSatusPageQXMJ5.OnDisappearingFinished()");
            // Drops the views and event subscriptions. Resetting mDisplayMode afterwards lets the
            // next TransitViewMode call get past its same-mode check.
            DisposeView();
            Content = null;
            mDisplayMode = DisplayMode.Initial;
            base.OnDisappearingFinished();
        }

        #region Evnet Handle

        private void TabButtons_Clicked(object aSender, EventArgs aArg)
        {
            // KeepConnection runs on every tab press, even on the tab that is already active,
            // because it comes before TransitViewMode's same-mode check.
            KeepConnection();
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
            }
        }

        #endregion

        #region Action

        private void TransitViewMode(DisplayMode aMode)
        {
            // A repeated request for the current mode does nothing, so pressing the same tab again
            // does not reload data or restart animations.
            if (aMode == mDisplayMode)
            {
                return;
            }

            var old = mDisplayMode;
            mDisplayMode = aMode;

            switch (aMode)
            {
                case DisplayMode.Adjust:
                    if (old != DisplayMode.Adjust)
                    {
                        // A DateTime.MinValue date is passed on unchanged. Any other stored date
                        // is shifted by the city's TimeZone in minutes; for example, 540 adds nine
                        // hours.
                        DateTime Date = mModel.LastAdjustDate(mWatchIdentifier);
                        if (mWatch is ConnectingWatch)
                        {
                            if (Date != DateTime.MinValue) Date = Date.AddMinutes(((ConnectingWatch)mWatch).HTCity.CityTimeInfo.TimeZone);
                        }
                        else
                        {
                            if (Date != DateTime.MinValue) Date = Date.AddMinutes(((RegisteredWatch)mWatch).HTCity.CityTimeInfo.TimeZone);
                        }

                        // Only the adjust panel becomes visible. Its animation starts and the
                        // charge panel's animation is reset; the update panel has none.
                        mAdjustLayout.Update(Date);
                        mAdjustLayout.IsVisible = true;
                        mChargeLayout.IsVisible = false;
                        mUpdateLayout.IsVisible = false;
                        mAdjustLayout.StartAnimation();
                        mChargeLayout.ResetAnimation();

                        SendScreenTracker(ScreenNameResources.sr_status_self_adjust);
                    }
                    // Runs only on the first transition after Initial. It selects the matching
                    // tab, since the mode may come from the constructor rather than a click, and
                    // sets all three panels to opacity 1. From then on IsVisible alone decides
                    // which panel shows.
                    if (old == DisplayMode.Initial)
                    {
                        mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Adjust;
                        mAdjustLayout.Opacity = 1;
                        mChargeLayout.Opacity = 1;
                        mUpdateLayout.Opacity = 1;
                    }
                    break;
                case DisplayMode.Charge:
                    if (old != DisplayMode.Charge)
                    {
                        DateTime Date = mModel.LastChargeDate(mWatchIdentifier);
                        if (mWatch is ConnectingWatch)
                        {
                            var watch = (ConnectingWatch)mWatch;
                            if (Date != DateTime.MinValue) Date = Date.AddMinutes(watch.HTCity.CityTimeInfo.TimeZone);
                            // A connected watch supplies a live battery level, converted by
                            // HomeStatusUtils.CreateBatteryLevel, and the meter is shown. A
                            // registered watch gets -1 and the meter is hidden.
                            mChargeLayout.Update(Date, HomeStatusUtils.CreateBatteryLevel(watch.BatteryLevel));
                            mChargeLayout.IsBatteryMeterVisible = true;
                        }
                        else
                        {
                            mChargeLayout.IsBatteryMeterVisible = false;
                            var watch = (RegisteredWatch)mWatch;
                            if (Date != DateTime.MinValue) Date = Date.AddMinutes(watch.HTCity.CityTimeInfo.TimeZone);
                            mChargeLayout.Update(Date, -1);
                        }

                        mAdjustLayout.IsVisible = false;
                        mChargeLayout.IsVisible = true;
                        mUpdateLayout.IsVisible = false;
                        mAdjustLayout.ResetAnimation();
                        mChargeLayout.StartAnimation();
                        SendScreenTracker(ScreenNameResources.sr_status_self_charge);
                    }
                    if (old == DisplayMode.Initial)
                    {
                        mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Charge;
                        mAdjustLayout.Opacity = 1;
                        mChargeLayout.Opacity = 1;
                        mUpdateLayout.Opacity = 1;
                    }
                    break;
                case DisplayMode.Update:
                    if (old != DisplayMode.Update)
                    {
                        // The update panel gets this watch's self-update list from StatusData, and
                        // the other two panels have their animations reset.
                        var list = mModel.SelfUpdateStatusList(mWatchIdentifier);
                        mUpdateLayout.Update(list);
                        mAdjustLayout.IsVisible = false;
                        mChargeLayout.IsVisible = false;
                        mUpdateLayout.IsVisible = true;
                        mAdjustLayout.ResetAnimation();
                        mChargeLayout.ResetAnimation();
                        SendScreenTracker(ScreenNameResources.sr_status_self_update);
                    }
                    if (old == DisplayMode.Initial)
                    {
                        mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Update;
                        mAdjustLayout.Opacity = 1;
                        mChargeLayout.Opacity = 1;
                        mUpdateLayout.Opacity = 1;
                    }
                    break;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Unsubscribes the shared handler from all three tab events and resets the two panels'
        /// animations before dropping every view reference. Afterwards mTabButtons is null, which
        /// OnDisappearingStarted checks for.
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

        #endregion
    }
}
