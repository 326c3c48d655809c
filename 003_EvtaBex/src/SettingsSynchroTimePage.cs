/*
 * Reads the watch's BLE setting over Bluetooth when the page opens, lets the user switch automatic
 * time adjustment on or off, and writes the new value back to the watch. OnAppearingStarted builds
 * the layout and captures the connected watch. OnAppearingFinished shows a loading overlay and
 * starts the read. Watch_OnUpdatedResponse fills in the setting data, the switch and up to four
 * history rows. The send button's click handler writes the data, and Watch_OnWriteResponse handles
 * the result. The read and write handlers share mBLEData and the switch state fields, and both
 * handlers are unsubscribed when the page starts disappearing.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class SettingsSynchroTimePage : GarrezoAppPage
    {
        /// <summary>
        /// Used for the read request; both response handlers ignore events whose Target is any
        /// other characteristic.
        /// </summary>
        private const WatchConstants.GattTarget SETTING_TYPE = WatchConstants.GattTarget.BLESetting;
        /// <summary>
        /// Switch value last confirmed by the watch, set by a successful read or write; the send
        /// button is shown only while the user's choice differs from it.
        /// </summary>
        private bool mSelectSwStatus = false;
        /// <summary>
        /// Switch value last chosen by the user; the send click copies it into mBLEData before
        /// writing.
        /// </summary>
        private bool mChangeSwStatus = false;

        /// <summary>
        /// Assigned only when connected in OnAppearingStarted; OnAppearingFinished sends the user
        /// home if it is still null while disconnected.
        /// </summary>
        private ConnectingWatch mWatch = null;
        /// <summary>
        /// Null until a successful read; the send click writes into it, so sending depends on that
        /// read having succeeded.
        /// </summary>
        private WatchSettingForBLEData mBLEData = null;

        private DordarioSwitch mAdjustTimeSwitch = null;
        private DordarioButton mSendWatchButton = null;
        private LoadingOverlay mLoadingOverlay = null;
        /// <summary>
        /// Kept false while the switch is set from the read value, so that programmatic toggle does
        /// not show the send button; reset in OnDisappearingFinished.
        /// </summary>
        private bool mAnimFlag = false;

        private DordarioLabel mLabelHistoryHeader = null;
        private DordarioSeparator mSeparatorTop = null;
        private StackLayout mListLayout = null;
        private StackLayout mStackLayout = null;

        protected override string ScreenNameForAnalytics
        {
            get { return Resx.ScreenNameResources.time_adjustment; }
        }

        public SettingsSynchroTimePage () : base()
        {
            Title = Resx.AppResources.time_adjustment;
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Rebuilds the whole content tree each time the page appears, so the history list starts
        /// empty before every read. When disconnected it returns before building anything.
        /// </summary>
        protected override void OnAppearingStarted ()
        {
            base.OnAppearingStarted ();
            var theme = App.Model.AppTheme ();

            if (App.Model.IsConnected) {
                mWatch = BLEManager.Instance.ConnectingWatch;
            } else {
                return;
            }

            var labelDescription1 = new DordarioLabel {
                AutomationId = "ATLabel_Description1",
                LineSpacingExtra = 3,
                Style = SettingsStyle.DescriptionTextStyle(), 
                Text = Resx.AppResources.automatically_adjusts_your_watch,
                Margin = new Thickness(15, 45, 15, 30),
                TextColor = theme.GetTextColor (AppTheme.COLOR_DESCRIPTION_TEXT)
            };

            mAdjustTimeSwitch = new DordarioSwitch
            {
                AutomationId = "ATSwitch_AdjustTime",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 15, 0),
                TrackOnColor = theme.GetBackgroundColor (DordarioSwitch.ThemeKeyTrackOnKey),
                TrackOffColor = theme.GetBackgroundColor (DordarioSwitch.ThemeKeyTrackOffKey)
            };
            // Ignored until mAnimFlag is set. For example, if the read gives false and the user
            // turns the switch on, the values differ and the button appears; turning it back off
            // matches again and hides it.
            mAdjustTimeSwitch.Toggled += (object s, ToggledEventArgs e) => { 
                if (!mAnimFlag) {
                    return;
                }
                mChangeSwStatus = e.Value;
                if (mSelectSwStatus != mChangeSwStatus) {
                    ShowSettingButtonAnimation (mSendWatchButton);
                } else {
                    HideSettingButtonAnimation (mSendWatchButton);
                }
            };

            var StackLayout1 = new StackLayout
            {
                HeightRequest = 45,
                Margin = new Thickness(0, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children =
                {
                    new DordarioLabel {
                        AutomationId = "ATLabel_Switch",
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(15, 0, 5, 0),
                        Text = Resx.AppResources.time_adjustment,
                        FontSize = 13
                    },
                    mAdjustTimeSwitch
                }
            };

            // Joins the first two texts directly; the CR LF pair leaves a blank line before the
            // third.
            var labelDescription2 = new DordarioLabel
            {
                AutomationId = "ATLabel_Description2",
                LineSpacingExtra = 3,
                Style = SettingsStyle.DescriptionTextStyle(),
                Text = Resx.AppResources.this_obtains_the_time_accurately + Resx.AppResources.deactivate_the_bluetooth_connection + "\r\n\r\n" + Resx.AppResources.for_clocks_that_have_a_time_adjustment,
                Margin = new Thickness(15, 10, 15, 30),
                TextColor = theme.GetTextColor (AppTheme.COLOR_CELL_SUBTEXT)
            };

            // The header, its separator and the list container stay hidden unless a read returns
            // at least one history entry.
            mLabelHistoryHeader = new DordarioLabel {
                AutomationId = "ATLabel_HistoryHead",
                Style = SettingsStyle.SettingGroupTitleStyle(), 
                Text = Resx.AppResources.time_adjustment_history,
                TextColor = theme.GetTextColor (AppTheme.COLOR_GROUP_TITLE),
                IsVisible = false
            };
            mSeparatorTop = new DordarioSeparator(){ IsVisible = false };

            mListLayout = new StackLayout
            {
                BackgroundColor = theme.GetBackgroundColor(DordarioSettingLineButton.ThemeKey),
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0
            };

            var stack8 = new BoxView { HeightRequest = 30 };

            mStackLayout = new StackLayout
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Children =
                {
                    mListLayout,
                    stack8
                }
            };

            var stackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Children =
                {
                    labelDescription1,
                    new DordarioSeparator (),
                    StackLayout1,
                    new DordarioSeparator (),
                    labelDescription2,
                    new DordarioSeparator(),
                    mLabelHistoryHeader,
                    mSeparatorTop,
                    mStackLayout
                }
            };

            var scrollView = new ScrollView
            {
                Content = stackLayout
            };
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            // Subtracts a fixed 44 and, from Device.OnPlatform, 20 more on iOS and 0 on the other
            // platforms; for a 600-high content area on iOS the scroll view gets 536.
            var frameHeight = App.Model.Navigation.ContentsArea.Height - 44 - Device.OnPlatform<int>(20, 0, 0);
            // Full proportional width at the top-left, with an absolute height.
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, frameHeight));

            mSendWatchButton = new DordarioButton
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(), 
                Text = Resx.AppResources.send_setting_to_watch,
                FontSize = 14,
                Source = theme.GetImageString (AppTheme.IMAGE_SEND_WATCH),
                TextColor = theme.GetTextColor (AppTheme.COLOR_SEND_WATCH),
                BackgroundColor = theme.GetBackgroundColor (AppTheme.COLOR_SEND_WATCH)
            };
            AbsoluteLayout.SetLayoutFlags(mSendWatchButton, AbsoluteLayoutFlags.All);
            // Proportional y of 1 pins the button to the bottom edge at full width, with its
            // height taken from its content.
            AbsoluteLayout.SetLayoutBounds(mSendWatchButton, new Rectangle(0f, 1f, 1, AbsoluteLayout.AutoSize)); 

            // Shows an overlay, copies the user's switch choice into the read data, and subscribes
            // the write handler before the write is issued. The overlay is removed later in
            // Watch_OnWriteResponse.
            mSendWatchButton.Clicked += (s, e) => {
                // Apply Loading Overlay
                mLoadingOverlay = new LoadingOverlay();
                Navigation.ShowOverlay (mLoadingOverlay);

                mBLEData.EnabledTimeAdjustment = mChangeSwStatus;
                // Subscribed on every click; Watch_OnWriteResponse removes it in the overlay's
                // hide callback and OnDisappearingStarted removes it as well.
                mWatch.OnWriteResponse += Watch_OnWriteResponse;
                mWatch.WriteCharacteristic (mBLEData);

                AdobeAnalytics.AdobeMobileAnalytics test = AdobeAnalytics.AdobeMobileAnalytics.Instance;
                test.ActionStartBLECommunication (mWatch.ModelName, AdobeAnalytics.ReasonOfConnection.SETTING_ADJUST);
            };

            var absolute = new AbsoluteLayout()
            {
                WidthRequest = App.Model.Navigation.ContentsArea.Width,
                Children = {
                    scrollView,
                    mSendWatchButton
                }
            };

            Content = absolute;
        }

        /// <summary>
        /// A disconnected page returns home only when no watch was captured; otherwise it starts
        /// the read, and the result arrives in Watch_OnUpdatedResponse.
        /// </summary>
        protected override void OnAppearingFinished ()
        {
            base.OnAppearingFinished ();

            if (!App.Model.IsConnected) {
                if (mWatch == null) {
                    App.Model.BackToHomePage();
                }
                return;
            }

            // Apply Loading Overlay
            mLoadingOverlay = new LoadingOverlay();
            Navigation.ShowOverlay (mLoadingOverlay);
            // Added on each appearance and removed in OnDisappearingStarted, so handlers do not
            // stack up across visits.
            mWatch.OnUpdatedResponse += Watch_OnUpdatedResponse;
            mWatch.ReadCharacteristic (SETTING_TYPE);
        }

        /// <summary>
        /// Async void because it awaits the alert inside an event callback. A failed read leaves
        /// the switch untouched and mAnimFlag false, but it still removes the overlay and shows the
        /// alert.
        /// </summary>
        private async void Watch_OnUpdatedResponse(object sender, UpdatedResponseEventArgs e)
        {
            if (e.Target != SETTING_TYPE) {
                return;
            }

            if (e.Result == WatchConstants.GattResult.Success) {
                mBLEData = new WatchSettingForBLEData (e.Value);
                mSelectSwStatus = mBLEData.EnabledTimeAdjustment;

                var historyList = mWatch.TimeAdjustmentHistories;
                // Adds no rows for a count of 0, one row per entry for 1 to 3, and only the first
                // four for 4 or more. Thin line separators go between rows and a plain separator
                // goes after the last; for example, 6 entries give rows 0 to 3, three line
                // separators and one closing separator.
                switch (historyList.Count) {
                case 1:
                    mListLayout.Children.Add(CreateListItem(historyList[0]));
                    mListLayout.Children.Add(new DordarioSeparator());                     
                    break;
                case 2:
                    mListLayout.Children.Add(CreateListItem(historyList[0]));
                    mListLayout.Children.Add(new DordarioSeparator (){ Style = SettingsStyle.SettingLineSeparatorStyle() }); 
                    mListLayout.Children.Add(CreateListItem(historyList[1]));
                    mListLayout.Children.Add(new DordarioSeparator());                     
                    break;
                case 3:
                    mListLayout.Children.Add(CreateListItem(historyList[0]));
                    mListLayout.Children.Add(new DordarioSeparator (){ Style = SettingsStyle.SettingLineSeparatorStyle() }); 
                    mListLayout.Children.Add(CreateListItem(historyList[1]));
                    mListLayout.Children.Add(new DordarioSeparator (){ Style = SettingsStyle.SettingLineSeparatorStyle() }); 
                    mListLayout.Children.Add(CreateListItem(historyList[2]));                    
                    mListLayout.Children.Add(new DordarioSeparator());                     
                    break;
                case 0:
                    break;
                default:
                    mListLayout.Children.Add(CreateListItem(historyList[0]));
                    mListLayout.Children.Add(new DordarioSeparator (){ Style = SettingsStyle.SettingLineSeparatorStyle() }); 
                    mListLayout.Children.Add(CreateListItem(historyList[1]));
                    mListLayout.Children.Add(new DordarioSeparator (){ Style = SettingsStyle.SettingLineSeparatorStyle() }); 
                    mListLayout.Children.Add(CreateListItem(historyList[2]));                    
                    mListLayout.Children.Add(new DordarioSeparator (){ Style = SettingsStyle.SettingLineSeparatorStyle() }); 
                    mListLayout.Children.Add(CreateListItem(historyList[3]));
                    mListLayout.Children.Add(new DordarioSeparator());                     
                    break;
                }

                if (historyList.Count > 0) {
                    mLabelHistoryHeader.IsVisible = true;
                    mSeparatorTop.IsVisible = true;
                    mStackLayout.IsVisible = true;
                }

                // Set while mAnimFlag is still false, so the Toggled event this may raise is
                // ignored and the send button is not shown.
                mAdjustTimeSwitch.IsToggled = mSelectSwStatus;
                mAnimFlag = true;
            }

            // Remove Loading Overlay
            if (mLoadingOverlay != null) {
                Navigation.HideOverlay (mLoadingOverlay);
                mLoadingOverlay = null;
            }
            var res = await DisplayReadResponseAlert(e.Result);
            // If the alert yields false, the page leaves for the home page.
            if (!res) {
                App.Model.BackToHomePage();
            }
        }

        /// <summary>
        /// Hides the send button whatever the result. Only a successful write moves the confirmed
        /// value and records success in analytics.
        /// </summary>
        private void Watch_OnWriteResponse (object sender, WriteResponseEventArgs e)
        {
            if (e.Target != SETTING_TYPE) {
                return;
            }

            HideSettingButtonAnimation (mSendWatchButton);

            var success = false;
            if (e.Result == WatchConstants.GattResult.Success) {
                // The written value becomes the new baseline, so later toggles are compared
                // against what the watch now holds.
                mSelectSwStatus = mBLEData.EnabledTimeAdjustment;
                success = true;
            }

            AdobeAnalytics.AdobeMobileAnalytics analytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
            if (e.Result == WatchConstants.GattResult.Success) {
                analytics.ActionSuccessBLECommunication (null);
                analytics.TrackState (AdobeAnalytics.AdobeTrackState.FINISHED_SETTING_WATCH, null);
            } else {
                analytics.ActionFailedBLECommunication ();
            }

            // Remove Loading Overlay
            if (mLoadingOverlay != null) {
                // The success flag goes to the overlay, and the handler is unsubscribed, the
                // overlay removed and the alert shown only inside the hide callback.
                mLoadingOverlay.RequestHide(async () => {
                    mWatch.OnWriteResponse -= Watch_OnWriteResponse;

                    Navigation.HideOverlay (mLoadingOverlay);
                    mLoadingOverlay = null;
                    await DisplayWriteResponseAlert (e.Result); 
                }, success);
            }
        }

        /// <summary>
        /// Detaches both handlers before the base call so responses arriving after the page leaves
        /// are not handled, and drops any overlay still showing.
        /// </summary>
        protected override void OnDisappearingStarted ()
        {
            if (mWatch != null) {
                mWatch.OnUpdatedResponse -= Watch_OnUpdatedResponse;
                mWatch.OnWriteResponse -= Watch_OnWriteResponse;
            }

            if (mLoadingOverlay != null) {
                Navigation.HideOverlay (mLoadingOverlay);
                mLoadingOverlay = null;
            }

            base.OnDisappearingStarted ();
        }

        protected override void OnDisappearingFinished ()
        {
            base.OnDisappearingFinished ();
            // Clearing Content and the flag means the next appearance rebuilds the page and has to
            // wait for a fresh read before toggles show the button.
            mAnimFlag = false;
            Content = null;
        }

        /// <summary>
        /// Builds one 45-high history row, indented 15, for a single entry's text.
        /// </summary>
        private DordarioLabel CreateListItem(string aText) {
            var theme = App.Model.AppTheme();
            var listItem = new DordarioLabel {
                Text = aText,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(15, 0, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = theme.GetTextColor (AppTheme.COLOR_CELL_TEXT)
            };
            return listItem;
        }
    }
}
