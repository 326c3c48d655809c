/*
 * Builds a settings-style menu page. Its rows either flip two flags on the shared GTSManager
 * singleton or open one of six sub-pages. Each time the page starts appearing, it logs an
 * analytics event, reads the current theme and manager flags, and builds the whole view tree from
 * scratch. When it finishes disappearing, it drops that tree. Rows are grouped as spacer,
 * separator, row, separator inside one vertical StackLayout wrapped in a ScrollView. The location
 * notification row is added only when the runtime platform is not Android; otherwise the row order
 * is the same on every platform.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// Relies on the GarrezoAppPage hooks OnAppearingStarted, OnDisappearingFinished and
    /// VerifyLayoutCompletion. The constructor sets only the title and status bar, and all content
    /// is built in the appearing hook.
    /// </summary>
    public class DordarioMenuTopPage : GarrezoAppPage
    {
        //MT4.0以降用
        private GTSManager mGTSManager;
        /// <summary>
        /// Keeps construction light, because the content is rebuilt in OnAppearingStarted each time
        /// the page is shown rather than once here.
        /// </summary>
        public DordarioMenuTopPage()
        {
            // The title comes from the localized resources, so it follows the app language in
            // force when the page is constructed.
            Title = Resx.AppResources.dordario;
            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            // The base hook runs first, before the analytics call and the view building below. The
            // analytics event is sent on every call of this hook, not only the first.
            base.OnAppearingStarted();

            // Google Analytics 対応
            //
            SyraZo.Analytics.Instance.SendLogEventToFirebase("dordario_menu_open");

            // テーマ取得
            var appTheme = App.Model.AppTheme();

            //MT4.0以降用
            mGTSManager = GTSManager.Instance;

            // ATS自動アップロード
            var gtsUploadButton = new DordarioSwitch()
            {
                VerticalOptions = LayoutOptions.Center,
                IsToggled = mGTSManager.Enabled,
                Margin = new Thickness(0, 0, 15, 0)
            };

            // Track colours come from the same theme object as the row backgrounds, looked up with
            // keys defined on DordarioSwitch. Both therefore follow the theme read when the page
            // appeared, and nothing here refreshes them later.
            gtsUploadButton.TrackOnColor = appTheme.GetBackgroundColor(DordarioSwitch.ThemeKeyTrackOnKey);
            gtsUploadButton.TrackOffColor = appTheme.GetBackgroundColor(DordarioSwitch.ThemeKeyTrackOffKey);
            // The switch starts from mGTSManager.Enabled, and this handler writes each change
            // straight back. The link is one-way: if Enabled changes elsewhere while the page is
            // open, nothing here updates the switch until the page is rebuilt on its next
            // appearance.
            gtsUploadButton.Toggled += (s, a) =>
            {
                mGTSManager.Enabled = a.Value;
            };
            // The upload row is a 45-unit-high horizontal cell in the theme's cell colour. It
            // holds a localized label with a 15-unit left margin, then the switch with a 15-unit
            // right margin.
            var gtsUpload = new StackLayout()
            {
                // MT4.0以降用
                HeightRequest = 45,
                BackgroundColor = appTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        // MT4.0以降用
                        AutomationId = "ATLabel_AccurateTimeSystem",
                        Margin = new Thickness(15, 0, 0, 0),
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = Resx.AppResources.accurate_time_system

                    },
                    gtsUploadButton
                }
            };
            // ATS位置情報通知
            AbsoluteLayout.SetLayoutFlags(gtsUpload, AbsoluteLayoutFlags.All);
            // With AbsoluteLayoutFlags.All every value of the rectangle is proportional. So (0, 0,
            // 1, 1) means origin at the parent's top left, with width and height equal to the
            // parent's. Only an AbsoluteLayout parent reads these attached values.
            AbsoluteLayout.SetLayoutBounds(gtsUpload, new Rectangle(0, 0, 1, 1));

            // Same pattern as the upload switch, but initialised from EnabledLocationNotification
            // instead of Enabled.
            var gtsNofLocationUploadButton = new DordarioSwitch
            {
                VerticalOptions = LayoutOptions.Center,
                IsToggled = mGTSManager.EnabledLocationNotification,
                Margin = new Thickness(0, 0, 15, 0)
            };

            gtsNofLocationUploadButton.TrackOnColor = appTheme.GetBackgroundColor(DordarioSwitch.ThemeKeyTrackOnKey);
            gtsNofLocationUploadButton.TrackOffColor = appTheme.GetBackgroundColor(DordarioSwitch.ThemeKeyTrackOffKey);
            gtsNofLocationUploadButton.Toggled += (s, a) =>
            {
                // Write-back only, with the same one-way behaviour as the upload switch.
                mGTSManager.EnabledLocationNotification = a.Value;
            };

            // The location notification row is built on every platform but placed in the layout
            // only in the non-Android branch below. Its label text is a literal, not a resource
            // string, so it reads the same in every language.
            var locationNof = new StackLayout()
            {
                // MT4.0以降用
                HeightRequest = 45,
                BackgroundColor = appTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        // MT4.0以降用
                        AutomationId = "ATLabel_ATSLN",
                        Margin = new Thickness(15, 0, 0, 0),
                        Style = SettingsStyle.SettingCellNameStyle(),
                        // MT4.0以降用
                        Text = "ATS Location Notification"
                    },
                    gtsNofLocationUploadButton
                }
            };
            // Same fill-parent values as the upload row.
            AbsoluteLayout.SetLayoutFlags(locationNof, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(locationNof, new Rectangle(0, 0, 1, 1));

            // Every navigation row has the same shape: a horizontal StackLayout with a name label
            // and an indicator image, wrapped in a DordarioSettingLineButton whose Clicked handler
            // pushes a new sub-page.
            var logsCell = new StackLayout
            {
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        // AutomationId values give UI tests a stable handle. Each label uses the
                        // ATLabel_ prefix and its button uses ATButton_ with the same suffix, so
                        // keep both in step when renaming.
                        AutomationId = "ATLabel_Logs",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = Resx.AppResources.logs
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            // Fill-parent bounds for the cell. Here the parent is the DordarioSettingLineButton, so
            // this applies only if that button lays out its children as an AbsoluteLayout.
            AbsoluteLayout.SetLayoutFlags(logsCell, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(logsCell, new Rectangle(0, 0, 1, 1));

            // SettingCellSingleStyle gives the button its cell look, and the styled cell is its
            // only child.
            var logsButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Logs",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    logsCell
                }
            };
            // Each click constructs a fresh logs page and pushes it, so no page state carries over
            // from an earlier visit made through this menu.
            logsButton.Clicked += (s, a) =>
            {
                var page = new DordarioMenuLogsTopPage();
                Navigation.Push(page);
            };
            //==============================
            var airDataCell = new StackLayout
            {
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        // MT4.0以降用
                        AutomationId = "ATLabel_AirData",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "Air Data"
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(airDataCell, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(airDataCell, new Rectangle(0, 0, 1, 1));

            // The row labelled "Air Data" is wired to DordarioMenuSoftwareDataPage in its handler
            // below.
            var airDataButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_AirData",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    airDataCell
                }
            };
            // A new instance is created per click, like the other handlers.
            airDataButton.Clicked += (s, a) =>
            {
                var page = new DordarioMenuSoftwareDataPage();
                Navigation.Push(page);
            };
            //==============================

            var bluetoothApiSetShortcutCell = new StackLayout
            {
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_BluetoothAPISettings",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "Bluetooth API Settings"
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(bluetoothApiSetShortcutCell, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(bluetoothApiSetShortcutCell, new Rectangle(0, 0, 1, 1));

            // Opens the Bluetooth API settings page, following the same cell-and-button pattern as
            // the rows above.
            var bluetoothApiSetShortcutButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_BluetoothAPISettings",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    bluetoothApiSetShortcutCell
                }
            };
            bluetoothApiSetShortcutButton.Clicked += (s, a) =>
            {
                var page = new DordarioMenuBluetoothApiSettingsPage();
                Navigation.Push(page);
            };

            //==============================

            var digitalAttentionCell = new StackLayout
            {
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_DigitalAttention",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "Digital Attention"
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(digitalAttentionCell, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(digitalAttentionCell, new Rectangle(0, 0, 1, 1));

            var digitalAttentionButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_DigitalAttention",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    digitalAttentionCell
                }
            };
            // Opens the digital attention page with a fresh instance on every click.
            digitalAttentionButton.Clicked += (s, a) =>
            {
                var page = new CasioMenuDigitalAttentionPage();
                Navigation.Push(page);
            };
            //==============================

            var statusCell = new StackLayout
            {
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_Status",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "Status"
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(statusCell, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(statusCell, new Rectangle(0, 0, 1, 1));

            var statusButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Status",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    statusCell
                }
            };
            // Opens the status page; each tap builds it anew.
            statusButton.Clicked += (s, a) =>
            {
                var page = new DordarioMenuStatusPage();
                Navigation.Push(page);
            };
            //==============================

            var watchDataCell = new StackLayout
            {
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_WatchData",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "Watch Data"
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(watchDataCell, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(watchDataCell, new Rectangle(0, 0, 1, 1));

            var watchDataButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_WatchData",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    watchDataCell
                }
            };
            // Opens the watch data page, again with a new instance per click.
            watchDataButton.Clicked += (s, a) =>
            {
                var page = new CasioMenuWatchDataPage();
                Navigation.Push(page);
            };
            //==============================

            var chinaSupportCell = new StackLayout
            {
                // MT4.0以降用
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_ChinaSupport",
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = "China Support"
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(chinaSupportCell, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(chinaSupportCell, new Rectangle(0, 0, 1, 1));

            var chinaSupportButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_ChinaSupport",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    chinaSupportCell
                }
            };
            // The last navigation row, which opens the China support page.
            chinaSupportButton.Clicked += (s, a) =>
            {
                var page = new DordarioMenuChinaSupportPage();
                Navigation.Push(page);
            };
            //==============================

            //--------------------
            var contentMainLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };

            // Device.RuntimePlatform is compared with the literal "Android", so every other
            // platform takes the else branch. Worked count: Android adds eight groups of spacer,
            // separator, row, separator (32 children) plus a trailing spacer, 33 in all. The else
            // branch also adds the location row and one more separator, 35 in all.
            if (Device.RuntimePlatform == "Android")
            {
                // The group spacer comes from SettingGroupNoTitleStyle. Each row is framed by a
                // separator above and below, and consecutive groups are parted by this spacer.
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(gtsUpload);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(logsButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(airDataButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(bluetoothApiSetShortcutButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(digitalAttentionButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(statusButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(watchDataButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(chinaSupportButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                // A fixed 38-unit blank box after the last separator ends the list with empty
                // space below the final row.
                contentMainLayout.Children.Add(new BoxView { HeightRequest = 38 });
            }
            else
            {
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(gtsUpload);
                contentMainLayout.Children.Add(new DordarioSeparator());
                // This is the only difference from the Android branch: the location row follows
                // the upload row in the first group, with one separator between them. Keep both
                // branches in step when adding or reordering rows.
                contentMainLayout.Children.Add(locationNof);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(logsButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(airDataButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(bluetoothApiSetShortcutButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(digitalAttentionButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(statusButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(watchDataButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
                contentMainLayout.Children.Add(new DordarioSeparator());
                contentMainLayout.Children.Add(chinaSupportButton);
                contentMainLayout.Children.Add(new DordarioSeparator());
                // Closing spacer, as on Android. The finished stack then becomes the page content
                // inside a ScrollView, so the list scrolls when it is taller than the screen.
                contentMainLayout.Children.Add(new BoxView { HeightRequest = 38 });
            }
            //--------------------

            Content = new ScrollView
            {
                Content = contentMainLayout
            };
        }

        /// <summary>
        /// Pairs with OnAppearingStarted. Clearing Content drops the whole view tree, including the
        /// switch and button handlers. Only OnAppearingStarted rebuilds that tree, so moving
        /// construction elsewhere without changing this line would leave the page blank when it
        /// reappears.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            Content = null;
        }

        #region Measure Cycle Callback
        /// <summary>
        /// Part of the measure-cycle callbacks. This page answers with the inherited
        /// VerifyStackLayoutCompletion, because its content is a StackLayout inside a ScrollView,
        /// and adds no checks of its own.
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
        #endregion
    }
}
