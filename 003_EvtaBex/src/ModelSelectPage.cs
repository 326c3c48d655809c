/*
 * Shows a scrollable list of watch models, and tapping one pushes the Bluetooth guidance page for
 * that model. Each constructor builds the whole layout once through InitContent and
 * CreateModelLineButton. The appearance hooks work in pairs: OnAppearingFinished subscribes to
 * BLEManager state updates and OnDisappearingStarted removes the handler, so reboot popups are
 * only raised while the page is shown. OnDisappearingStarted also records whether a Bluetooth-off
 * popup is up and re-arms mIsFirstTime, and OnAppearingStarted reads both on the next appearance.
 * OnBackButtonPressed reshapes the navigation stack when the page below is a HomePage.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using EvtaBex.Resx;
using DORDARIO_UI_Kit;
using SyraZo;
using AdobeAnalytics;

namespace EvtaBex
{
    public class ModelSelectPage : GarrezoAppPage
    {
        /// <summary>
        /// Stays false when the parameterless constructor is used, and then OnAppearingStarted
        /// clears the navigation bar's left image.
        /// </summary>
        private readonly bool mBackButtonVisible;
        /// <summary>
        /// Set only in OnDisappearingStarted, so it is false on the first appearance and the
        /// Bluetooth-off popup check cannot run then.
        /// </summary>
        private bool mIsShowBtOffOverlay;
        protected override string ScreenNameForAnalytics => ScreenNameResources.sr_brand_model_select;
        private readonly BLEManager mBLEManager = BLEManager.Instance;
        /// <summary>
        /// Limits the Bluetooth-off popup check to one run per appearance. OnAppearingStarted
        /// clears it and OnDisappearingStarted sets it back to true.
        /// </summary>
        private bool mIsFirstTime = true;

        public ModelSelectPage()
        {
            SettingsNavigationEnabled = true;
            ExpandContentToNavigationBar = true;
            Content = InitContent();
        }

        public ModelSelectPage(bool aBackButtonVisible) {
            SettingsNavigationEnabled = true;
            ExpandContentToNavigationBar = true;
            mBackButtonVisible = aBackButtonVisible;
            Content = InitContent();
        }

        // ページのアニメーション開始通知
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            if (!mBackButtonVisible) {
                NavigationBar.LeftImage = null;
            }
            if (mIsShowBtOffOverlay && mIsFirstTime) {
                mIsFirstTime = false;
                App.Model.ShowBluetoothOffPopupIfNeed();
            }
        }

        // ページのアニメーション終了通知
        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();
            // Track Name
            var mAdobeAnalytics = AdobeMobileAnalytics.Instance;
            mAdobeAnalytics.TrackState(AdobeTrackState.ModelSelect, null);
            // User interaction on the navigation is enabled here, after the appearance animation
            // has finished.
            Navigation.IsUserInteractionEnable = true;

            // Added here and removed in OnDisappearingStarted, so each visit adds the handler once
            // and takes it off again, and handlers do not pile up across visits.
            mBLEManager.OnBLEManagerStateUpdated += OnBLEManagerStateUpdated;
            App.Model.ShowBluetoothRebootPopupIfNeed();
        }

        // ページのディスアピア開始通知
        protected override void OnDisappearingStarted()
        {
            // Recorded before the base call, and read by OnAppearingStarted when the page shows
            // again.
            mIsShowBtOffOverlay = IsBtOffPopup();
            mIsFirstTime = true;

            mBLEManager.OnBLEManagerStateUpdated -= OnBLEManagerStateUpdated;

            base.OnDisappearingStarted();
            var mAdobeAnalytics = AdobeMobileAnalytics.Instance;
            mAdobeAnalytics.ActionApplicationAuthority(new ApplicationAuthority());
        }

        private void OnBLEManagerStateUpdated(object sender, SyraZo.Native.BLEManagerStateUpdateEventArgs e)
        {
            App.Model.ShowBluetoothRebootPopupIfNeed();
        }

        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }

        protected override bool OnBackButtonPressed()
        {
            var result = false;
            // Handled here only when there is a page below this one. Otherwise result stays false
            // and the base handler decides.
            if (Navigation.CountPages > 1) {
                DordarioContentPage prevPage = Navigation.PageAt(Navigation.CountPages - 2);
                if (prevPage is HomePage) {
                    var registedList = BLEManager.Instance.RegisteredWatches;
                    if (registedList.Count > 0) {
                        var homePage = prevPage as HomePage;
                        string watchId = homePage.Watch.Identifier;
                        // Example: the HomePage shows watch A but only watch B is registered. The
                        // filter is then empty, so the HomePage is swapped, at the same index, for
                        // one built from LastConnectedWatch. Result stays false, so the base back
                        // handling still runs afterwards.
                        var idList = registedList.Where(w => w.Identifier == watchId);
                        if (idList.Count() <= 0) {
                            var index = (uint)Navigation.PageIndex(homePage);
                            Navigation.RemovePage(index);
                            Navigation.InsertPage(HomePage.Create(mBLEManager.LastConnectedWatch, false), index, AppModel.CreateHomeBackgroundView(mBLEManager.LastConnectedWatch));
                        }
                    } else {
                        // With no registered watches at all, a ModelSelectPage at the root is
                        // reused, or a new one is inserted at index 0. The stack is then popped
                        // back to it and the back press is reported as handled.
                        DordarioContentPage currentPage;
                        if (Navigation.PageAt(0) is ModelSelectPage) {
                            currentPage = Navigation.PageAt(0);
                        } else {
                            currentPage = new ModelSelectPage();
                            Navigation.InsertPage(currentPage, 0, AppModel.CreateBackgroundView(true));
                        }
                        // ModelSelectPageへ戻る
                        Navigation.PopTo(currentPage);
                        result = true;
                    }
                } else {
                    Exception exception = new Exception("origin: " + prevPage.GetType().Name);
                }

            }
            if (!result) {
                result = base.OnBackButtonPressed();
            }
            return result;
        }

        /// <summary>
        /// Top margin of the logo is the status bar height plus 19, for example 20 + 19 = 39.
        /// </summary>
        double MarginForPlatform() {
            return DordarioViewConstants.STATUS_BAR_HEIGHT + 19f;
        }

        ScrollView InitContent()
        {
            IDordarioTheme theme = App.Model.AppTheme();

            NavigationBar.BackgroundColor = Color.Transparent;
            var logoImage = new DordarioImage
            {
                Margin = new Thickness(0, MarginForPlatform(), 0f, 0f),
                HorizontalOptions = LayoutOptions.Center,
                Source = "cmn_figure_selectwatch"
            };
            var caption = new DordarioLabel
            {
                AutomationId = "ATLabel_SubText",
                Text = AppResources.please_select_the_model,
                Style = SettingsStyle.DescriptionTextStyle(),
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                Margin = new Thickness(15f, 0f, 0f, 8),
            };

            // Buttons are created in one order but placed in another in the layout below, so the
            // list reads QXMJ5, QXMJ6, QXMJ8, QXMJ3, QXMJ7 from top to bottom.
            DordarioSettingLineButton lineButton1 = CreateModelLineButton(WatchConstants.WatchModel.QXMJ5);
            DordarioSettingLineButton lineButton2 = CreateModelLineButton(WatchConstants.WatchModel.QXMJ6);
            DordarioSettingLineButton lineButton3 = CreateModelLineButton(WatchConstants.WatchModel.QXMJ7);
            DordarioSettingLineButton lineButton4 = CreateModelLineButton(WatchConstants.WatchModel.QXMJ3);
            DordarioSettingLineButton lineButton5 = CreateModelLineButton(WatchConstants.WatchModel.QXMJ8);

            var stackLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    logoImage,
                    new BoxView { HeightRequest = 25 },
                    caption,
                    new DordarioSeparator(),
                    new StackLayout {
                        Style = SettingsStyle.SettingGroupStyle(theme),
                        Children = {
                            lineButton1,
                            new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                            lineButton2,
                            new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                            lineButton5,
                            new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                            lineButton4,
                            new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                            lineButton3
                        }
                    },
                    new DordarioSeparator(),
                }
            };
            var scrollView = new ScrollView
            {
                Content = stackLayout
            };
            return scrollView;
        }

        DordarioSettingLineButton CreateModelLineButton(WatchConstants.WatchModel aWatchModel)
        {
            // The short model name feeds both the label text and the automation ids, which are
            // ATLabel_ and ATButton_ followed by that name.
            string modelName = WatchUtils.GetShortModelName(aWatchModel);

            var content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioImage
                    {
                        Source = GarrezoAppPage.ImageOfWatchModel(aWatchModel),
                        Style = SettingsStyle.SettingCellImageStyle(),
                    },
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_" + modelName,
                        Text = modelName,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Margin = new Thickness(5f, 0f, 0f, 0f),
                        HeightRequest = 15f
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            // Flags All with bounds (0, 0, 1, 1) make the row content fill the whole button
            // proportionally.
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0f, 0f, 1f, 1f));

            var button = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_" + modelName,
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = {
                    content
                }
            };

            // The handler captures aWatchModel, so each button opens the guidance page for its own
            // model.
            button.Clicked += (s, a) =>
            {
                // BtOnGuidance
                var page = BtOnGuidancePage.Create(aWatchModel, BtOnGuidancePage.ShowType.Push, null);
                Navigation.Push(page);
            };

            return button;
        }
    }
}
