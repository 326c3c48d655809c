/*
 * Shows a status page for one watch, with three tabbed panels for adjustment, charging and
 * self-update stacked in one AbsoluteLayout beneath a tab bar. The constructor records the
 * requested start mode and the watch. OnAppearingStarted builds the tab bar and the panels, all
 * fully transparent. OnAppearingFinished switches to the start mode, which makes the panels opaque
 * and fills the chosen one from StatusData. Tab clicks go through TransitViewMode, which shows one
 * panel, hides the others and sends a screen name. On disappearing, the current mode is saved as
 * the next start mode and the views are torn down, so each appearance rebuilds them.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// Views are rebuilt on every appearance, while the mode and watch fields persist across appear
    /// and disappear cycles.
    /// </summary>
    internal class HomeSatusPageQXMJ3 : GarrezoAppPage
    {
        /// <summary>
        /// Shared status store, queried by mWatchIdentifier for the last adjust and charge dates
        /// and for the self-update list.
        /// </summary>
        private readonly StatusData mModel = StatusData.Instance;

        /// <summary>
        /// Passed unchanged to the three panel constructors.
        /// </summary>
        private readonly bool mOblong;
        private readonly IWatch mWatch;
        /// <summary>
        /// Read once in the constructor from whichever of the two watch types mWatch is, and used
        /// as the key for every StatusData lookup.
        /// </summary>
        private readonly string mWatchIdentifier;

        /// <summary>
        /// Mode to show once the appear animation finishes. It is overwritten with the current mode
        /// when the page starts disappearing, so a return to the page reopens the last tab.
        /// </summary>
        private DisplayMode mInitialMode;
        /// <summary>
        /// Mode now shown. It starts as Initial and is reset to Initial after disappearing, so the
        /// next TransitViewMode is not skipped by its equality check.
        /// </summary>
        private DisplayMode mDisplayMode;

        private HomeStatusTabButtons mTabButtons;
        private HomeStatusAdjustViewQXMJ3 mAdjustLayout;
        private HomeStatusChargeViewQXMJ3 mChargeLayout;
        private HomeStatusUpdateViewQXMJ3 mUpdateLayout;

        /// <summary>
        /// Initial means no panel has been chosen yet; a transition out of it selects the matching
        /// tab and makes the panels opaque.
        /// </summary>
        public enum DisplayMode
        {
            Initial,
            Adjust,
            Charge,
            Update
        }

        /// <summary>
        /// Empty because screen names are sent per tab from TransitViewMode instead.
        /// </summary>
        protected override string ScreenNameForAnalytics => string.Empty;

        public HomeSatusPageQXMJ3(DisplayMode aMode, bool aOblong, IWatch aWatch)
        {
            Title = AppResources.status;
            StatusBarBackgroundVisible = true;

            mInitialMode = aMode;
            mOblong = aOblong;
            mWatch = aWatch;

            // Any watch that is not a ConnectingWatch is cast to RegisteredWatch here.
            if (mWatch is ConnectingWatch)
            {
                mWatchIdentifier = ((ConnectingWatch)mWatch).Identifier;
            }
            else
            {
                mWatchIdentifier = ((RegisteredWatch)mWatch).Identifier;
            }
        }

        /// <summary>
        ///     Called when the AppPage starts "appear" animation.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            Log.Debug("", "HomeSatusPageQXMJ3.OnAppearingStarted()");

            base.OnAppearingStarted();

            Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;

            var aTheme = App.Model.AppTheme();

            // A new tab bar is created on every appearance; its three click events share one
            // handler, and DisposeView detaches them.
            mTabButtons = new HomeStatusTabButtons();
            mTabButtons.AdjustClicked += TabButtons_Clicked;
            mTabButtons.ChargeClicked += TabButtons_Clicked;
            mTabButtons.UpdateClicked += TabButtons_Clicked;
            AbsoluteLayout.SetLayoutFlags(mTabButtons, AbsoluteLayoutFlags.WidthProportional);
            // Full width at the top, with its height sized to its content.
            AbsoluteLayout.SetLayoutBounds(mTabButtons, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

            // The watch's city time goes to the adjust and charge panels; DateTime.Now is used
            // only when the watch is neither type.
            DateTime aAdjustedTime;
            if (mWatch is ConnectingWatch)
            {
                aAdjustedTime = ((ConnectingWatch)mWatch).HTCityTimeInfo.DateTime;
            }
            else if (mWatch is RegisteredWatch)
            {
                aAdjustedTime = ((RegisteredWatch)mWatch).HTCityTimeInfo.DateTime;
            }
            else
            {
                aAdjustedTime = DateTime.Now;
            }

            // Height left for each panel is the contents area minus the status bar, navigation bar
            // and tab bar heights. For example, 700 minus 20, 44 and 48 gives 588.
            var aContentsHeightBase =
                Navigation.ContentsArea.Height -
                DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT -
                mTabButtons.HeightRequest;

            // Panels start at opacity 0, so nothing shows until the first transition out of
            // Initial sets all three to 1.
            mAdjustLayout = new HomeStatusAdjustViewQXMJ3(mOblong, mWatchIdentifier, aAdjustedTime)
            {
                Opacity = 0
            };
            // The animation is reset before TransitViewMode first calls StartAnimation.
            mAdjustLayout.ResetAnimation();
            AbsoluteLayout.SetLayoutFlags(mAdjustLayout, AbsoluteLayoutFlags.WidthProportional);
            // Each panel sits directly under the tab bar at full width with the computed height.
            // All three share the same bounds and only IsVisible tells them apart.
            AbsoluteLayout.SetLayoutBounds(mAdjustLayout,
                new Rectangle(0, mTabButtons.HeightRequest, 1, aContentsHeightBase));

            mChargeLayout = new HomeStatusChargeViewQXMJ3(mOblong, mWatchIdentifier, aAdjustedTime)
            {
                Opacity = 0
            };
            mChargeLayout.ResetAnimation();
            AbsoluteLayout.SetLayoutFlags(mChargeLayout, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mChargeLayout,
                new Rectangle(0, mTabButtons.HeightRequest, 1, aContentsHeightBase));

            // The update panel takes an explicit width and height instead of watch data; its list
            // is filled later from StatusData.
            mUpdateLayout = new HomeStatusUpdateViewQXMJ3(mOblong, Navigation.ContentsArea.Width,
                aContentsHeightBase)
            {
                Opacity = 0
            };
            AbsoluteLayout.SetLayoutFlags(mUpdateLayout, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mUpdateLayout,
                new Rectangle(0, mTabButtons.HeightRequest, 1, aContentsHeightBase));

            // Child order sets stacking, so later children are drawn over earlier ones.
            var aContent = new AbsoluteLayout
            {
                Children =
                {
                    mTabButtons,
                    mAdjustLayout,
                    mChargeLayout,
                    mUpdateLayout
                }
            };
            AbsoluteLayout.SetLayoutFlags(aContent, AbsoluteLayoutFlags.WidthProportional |
                                                    AbsoluteLayoutFlags.HeightProportional);
            // The container fills the whole page in both directions.
            AbsoluteLayout.SetLayoutBounds(aContent, new Rectangle(0, 0, 1, 1));

            Content = aContent;
        }

        /// <summary>
        ///     Called when the AppPage has completed "appear" animation.
        /// </summary>
        protected override void OnAppearingFinished()
        {
            Log.Debug("", "HomeSatusPageQXMJ3.OnAppearingFinished()");

            base.OnAppearingFinished();

            // Panels become visible only here, after the appear animation. If the start mode is
            // Initial, the call returns at once because mDisplayMode is also Initial, and the
            // panels stay transparent.
            TransitViewMode(mInitialMode);
        }

        /// <summary>
        ///     Called when the AppPage starts "disappear" animation.
        /// </summary>
        protected override void OnDisappearingStarted()
        {
            Log.Debug("", "HomeSatusPageQXMJ3.OnDisappearingStarted()");

            // mTabButtons is non-null only between OnAppearingStarted and DisposeView, and is
            // taken here as the sign that the panels exist.
            if (mTabButtons != null)
            {
                mAdjustLayout.IsVisible = false;
                mChargeLayout.IsVisible = false;
            }

            // Saved so that the next OnAppearingFinished restores the tab that was showing.
            mInitialMode = mDisplayMode;

            base.OnDisappearingStarted();
        }

        /// <summary>
        ///     Called when the AppPage has completed "disappear" animation.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            Log.Debug("", "HomeSatusPageQXMJ3.OnDisappearingFinished()");

            // Unhooks the tab events and drops the panel references before the content is cleared.
            DisposeView();

            Content = null;

            mDisplayMode = DisplayMode.Initial;

            base.OnDisappearingFinished();
        }

        private void TabButtons_Clicked(object aSender, EventArgs aArg)
        {
            // KeepConnection is called on every tab click, before any mode change.
            KeepConnection();

            // The mode comes from the tab bar's ActiveButton, not from which event fired, since
            // all three events land here. A value outside the three cases changes nothing.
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

        /// <summary>
        /// A repeat of the current mode does nothing. Otherwise each branch fills its panel from
        /// StatusData, shows only that panel, resets the other animations and sends a screen name.
        /// When coming from Initial, it also selects the matching tab and makes all three panels
        /// opaque.
        /// </summary>
        private void TransitViewMode(DisplayMode aMode)
        {
            if (aMode == mDisplayMode)
            {
                return;
            }

            // The previous mode is kept for the Initial check below, after mDisplayMode is
            // overwritten.
            var aPreviousMode = mDisplayMode;
            mDisplayMode = aMode;

            DateTime aConnectedTime;
            DateTime aRegisteredTime;

            switch (aMode)
            {
                case DisplayMode.Adjust:
                    if (aPreviousMode != DisplayMode.Adjust)
                    {
                        // The stored date is shifted by the city TimeZone value, read as minutes.
                        // DateTime.MinValue means no date is recorded and is passed through
                        // unshifted, which also keeps AddMinutes from going below MinValue on a
                        // negative offset. For example, 01:00 with a value of 540 becomes 10:00.
                        aRegisteredTime = mModel.LastAdjustDate(mWatchIdentifier);
                        if (mWatch is ConnectingWatch)
                        {
                            aConnectedTime = aRegisteredTime == DateTime.MinValue ? aRegisteredTime : aRegisteredTime.AddMinutes(((ConnectingWatch)mWatch).HTCity
                                .CityTimeInfo.TimeZone);
                        }
                        else
                        {
                            aConnectedTime = aRegisteredTime == DateTime.MinValue ? aRegisteredTime : aRegisteredTime.AddMinutes(((RegisteredWatch)mWatch).HTCity
                                .CityTimeInfo.TimeZone);
                        }

                        mAdjustLayout.Update(aConnectedTime);

                        mAdjustLayout.IsVisible = true;
                        mChargeLayout.IsVisible = false;
                        mUpdateLayout.IsVisible = false;

                        // Only the visible panel runs its animation; the charge panel is reset so
                        // it starts fresh when next shown.
                        mAdjustLayout.StartAnimation();
                        mChargeLayout.ResetAnimation();

                        SendScreenTracker(ScreenNameResources.sr_status_self_adjust);
                    }

                    switch (aPreviousMode)
                    {
                        case DisplayMode.Initial:
                            // Sets the tab bar to match a mode that came from the constructor or a
                            // saved mode rather than from a click.
                            mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Adjust;
                            mAdjustLayout.Opacity = 1;
                            mChargeLayout.Opacity = 1;
                            mUpdateLayout.Opacity = 1;
                            break;
                    }

                    break;

                case DisplayMode.Charge:
                    if (aPreviousMode != DisplayMode.Charge)
                    {
                        // Battery level is known only for a connected watch; a registered watch
                        // gets -1 and the meter is hidden.
                        aRegisteredTime = mModel.LastChargeDate(mWatchIdentifier);
                        if (mWatch is ConnectingWatch)
                        {
                            var aConnectedWatch = (ConnectingWatch)mWatch;
                            aConnectedTime =
                                aRegisteredTime == DateTime.MinValue ? aRegisteredTime : aRegisteredTime.AddMinutes(aConnectedWatch.HTCity.CityTimeInfo.TimeZone);

                            mChargeLayout.Update(aConnectedTime,
                                HomeStatusUtils.CreateBatteryLevel(aConnectedWatch.BatteryLevel));
                            mChargeLayout.IsBatteryMeterVisible = true;
                        }
                        else
                        {
                            // ReSharper disable once PossibleNullReferenceException
                            mChargeLayout.IsBatteryMeterVisible = false;

                            var aUnconnectedWatch = (RegisteredWatch)mWatch;
                            aConnectedTime =
                                aRegisteredTime == DateTime.MinValue ? aRegisteredTime : aRegisteredTime.AddMinutes(aUnconnectedWatch.HTCity.CityTimeInfo.TimeZone);

                            // -1 is passed as the battery level while the meter is hidden.
                            mChargeLayout.Update(aConnectedTime, -1);
                        }

                        mAdjustLayout.IsVisible = false;
                        mChargeLayout.IsVisible = true;
                        mUpdateLayout.IsVisible = false;

                        mAdjustLayout.ResetAnimation();
                        mChargeLayout.StartAnimation();

                        SendScreenTracker(ScreenNameResources.sr_status_self_charge);
                    }

                    switch (aPreviousMode)
                    {
                        case DisplayMode.Initial:
                            mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Charge;
                            mAdjustLayout.Opacity = 1;
                            mChargeLayout.Opacity = 1;
                            mUpdateLayout.Opacity = 1;
                            break;
                    }

                    break;

                case DisplayMode.Update:
                    if (aPreviousMode != DisplayMode.Update)
                    {
                        // The update panel shows this watch's self-update status list and starts
                        // no animation; both other panels are reset.
                        var aStatusList = mModel.SelfUpdateStatusList(mWatchIdentifier);
                        mUpdateLayout.Update(aStatusList);

                        mAdjustLayout.IsVisible = false;
                        mChargeLayout.IsVisible = false;
                        mUpdateLayout.IsVisible = true;

                        mAdjustLayout.ResetAnimation();
                        mChargeLayout.ResetAnimation();

                        SendScreenTracker(ScreenNameResources.sr_status_self_update);
                    }

                    switch (aPreviousMode)
                    {
                        case DisplayMode.Initial:
                            mTabButtons.ActiveButton = HomeStatusTabButtons.Active.Update;
                            mAdjustLayout.Opacity = 1;
                            mChargeLayout.Opacity = 1;
                            mUpdateLayout.Opacity = 1;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Unsubscribes before dropping the tab bar so it no longer holds the page's handler, and
        /// resets panel animations before clearing their references. Null fields are skipped.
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
        /// Lists the three tab states in the order Adjust, Charge, Update.
        /// </summary>
        private static readonly HomeStatusTabButtons.Active[] mActives = { HomeStatusTabButtons.Active.Adjust, HomeStatusTabButtons.Active.Charge, HomeStatusTabButtons.Active.Update };
    }
}
