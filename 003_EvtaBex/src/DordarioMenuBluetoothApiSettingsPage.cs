/*
 * Settings page that shows and edits the Bluetooth connect type, the scan type and the two
 * auto-update flags held by the BluetoothApiSettings singleton. OnAppearingStarted builds the page
 * content, wires each control to write straight into the singleton, then calls LoadSettings to
 * fill the controls. LoadSettings reads the singleton back into the labels and switches. While it
 * runs, mIsLoadingSettings is set so that the handlers return instead of writing those values
 * back. Enum values and their display strings live in parallel lists and are matched by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;
using SyraZo.Native;

namespace EvtaBex
{
    public class DordarioMenuBluetoothApiSettingsPage : GarrezoAppPage
    {
        private const string TEXT_CONNECT_API = "Connect API";
        private const string TEXT_SCAN_API = "Scan API";

        private const string TEXT_ENABLE_AUTO_UPDATE_CONNECT_API = "Enable auto update Connect API";
        private const string TEXT_ENABLE_AUTO_UPDATE_SCAN_API = "Enable auto update Scan API";

        private const string TEXT_RESET_SETTINGS = "Restore default settings";

        private const double RIGHTMARGIN = 15;


        private BluetoothApiSettings BluetoothApiSettings { get; } = BluetoothApiSettings.Instance;

        /// <summary>
        /// Parallel to ConnectTypeStringList: entry i here is shown as entry i there, so both lists
        /// must keep the same length and order.
        /// </summary>
        private readonly List<ConnectTypeDroid> ConnectTypeDroidList = new List<ConnectTypeDroid>(){
            ConnectTypeDroid.Auto,
            ConnectTypeDroid.FromScan,
        };

        private readonly List<string> ConnectTypeStringList = new List<string>(){
            "Connect (Auto)",
            "Connect (from Scan)"
        };

        /// <summary>
        /// Parallel to ScanTypeStringList by index. For example, LowPower at index 1 displays as
        /// "startScan (Low power)".
        /// </summary>
        private readonly List<ScanTypeDroid> ScanTypeDroidList = new List<ScanTypeDroid>(){
            ScanTypeDroid.Legacy,
            ScanTypeDroid.LowPower,
            ScanTypeDroid.Balanced,
            ScanTypeDroid.LowLatency,
        };

        private readonly List<string> ScanTypeStringList = new List<string>(){
            "startLeScan (Legacy)",
            "startScan (Low power)",
            "startScan (Balanced)",
            "startScan (Low latency)",
        };

        /// <summary>
        /// True only while LoadSettings runs. The handlers check it so that values set in code are
        /// not treated as user edits.
        /// </summary>
        private bool mIsLoadingSettings;

        private DordarioLabel mConnectAPIData;
        private DordarioLabel mScanAPIData;

        private DordarioSwitch mEnableAutoUpdateConnectTypeSwitch;
        private DordarioSwitch mEnableAutoUpdateScanTypeSwitch;

        public DordarioMenuBluetoothApiSettingsPage()
        {
            Title = "Bluetooth API Settings";
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Each call builds a fresh control tree, replaces Content with it, and then fills it from
        /// the stored settings.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            var connect_api = new DordarioLabel
            {
                AutomationId = "ATLabel_ConnectAPIParam",
                Style = SettingsStyle.SettingCellStatusStyle(),
                TextColor = theme.GetTextColor( AppTheme.COLOR_CELL_SUBTEXT ),
            };
            mConnectAPIData = connect_api;

            var stackConnectAPI = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioLabel{ 
                        AutomationId = "ATLabel_ConnectAPIName",
                        Text = TEXT_CONNECT_API,
                        Style = SettingsStyle.SettingCellNameStyle() },
                    mConnectAPIData,
                    new DordarioImage{ Style = SettingsStyle.SettingCellIndicatorStyle() },
                },
            };

            // Flags All with bounds (0, 0, 1, 1) size the row to fill its parent cell.
            AbsoluteLayout.SetLayoutFlags( stackConnectAPI, AbsoluteLayoutFlags.All );
            AbsoluteLayout.SetLayoutBounds( stackConnectAPI, new Rectangle( 0, 0, 1, 1 ) );

            var cellConnectAPI = new DordarioSettingLineButton()
            {
                AutomationId = "ATButton_ConnectAPI",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = { stackConnectAPI },
            };
            cellConnectAPI.Clicked += async ( s, a ) =>
            {

                // Taps are ignored while LoadSettings runs.
                if ( mIsLoadingSettings )
                {
                    return;
                }

                // The sheet options are built from the enum list through ToItemString, so they are
                // exactly the strings in ConnectTypeStringList.
                var actionButtonList = new string[this.ConnectTypeDroidList.Count];
                var index = 0;
                foreach ( var val in this.ConnectTypeDroidList )
                {
                    actionButtonList[index++] = ToItemString( val );
                }

                string action = await this.DisplayActionSheet( null, "Cancel", null, actionButtonList );
                var selectedItem = action;
                // Cancel or a dismissed sheet returns text that is not in the list, so IndexOf
                // gives -1 and nothing changes.
                var selectedIndex = this.ConnectTypeStringList.IndexOf( selectedItem );
                if ( selectedIndex >= 0 )
                {
                    ConnectTypeDroid value = ConnectTypeDroidList[selectedIndex];
                    // Stored as an int. LoadSettings casts it back to the enum, and the label is
                    // refreshed from the stored value, not from the tapped text.
                    BluetoothApiSettings.ConnectType = (int)value;
                    this.LoadSettings();
                }
            };

            var scan_api = new DordarioLabel
            {
                AutomationId = "ATLabel_ScanAPIData",
                Style = SettingsStyle.SettingCellStatusStyle(),
                TextColor = theme.GetTextColor( AppTheme.COLOR_CELL_SUBTEXT ),
            };
            mScanAPIData = scan_api;

            var stackScanAPI = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioLabel{ 
                        AutomationId = "ATLabel_ScanAPIName",
                        Text = TEXT_SCAN_API,
                        Style = SettingsStyle.SettingCellNameStyle() },
                    mScanAPIData,
                    new DordarioImage{ Style = SettingsStyle.SettingCellIndicatorStyle() },
                },
            };

            AbsoluteLayout.SetLayoutFlags( stackScanAPI, AbsoluteLayoutFlags.All );
            AbsoluteLayout.SetLayoutBounds( stackScanAPI, new Rectangle( 0, 0, 1, 1 ) );

            var cellScanAPI = new DordarioSettingLineButton()
            {
                AutomationId = "ATButton_ScanAPI",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = { stackScanAPI },
            };
            cellScanAPI.Clicked += async ( s, a ) =>
            {

                if ( mIsLoadingSettings )
                {
                    return;
                }

                // Same flow as the connect cell, using the scan lists.
                var actionButtonList = new string[this.ScanTypeDroidList.Count];
                var index = 0;
                foreach ( var val in this.ScanTypeDroidList )
                {
                    actionButtonList[index++] = ToItemString( val );
                }

                string action = await this.DisplayActionSheet( null, "Cancel", null, actionButtonList );
                var selectedItem = action;
                // Only a string from ScanTypeStringList gives an index of 0 or more. Anything else
                // leaves the setting unchanged.
                var selectedIndex = this.ScanTypeStringList.IndexOf( selectedItem );
                if ( selectedIndex >= 0 )
                {
                    ScanTypeDroid value = ScanTypeDroidList[selectedIndex];
                    BluetoothApiSettings.ScanType = (int)value;
                    this.LoadSettings();
                }
            };


            var labelEnableAutoUpdateConnectType = new DordarioLabel()
            {
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = TEXT_ENABLE_AUTO_UPDATE_CONNECT_API,
            };

            // The initial state is set before the Toggled handler is attached, so this first
            // assignment writes nothing back.
            mEnableAutoUpdateConnectTypeSwitch = new DordarioSwitch()
            {
                IsToggled = BluetoothApiSettings.EnableAutoUpdateConnectType,
                VerticalOptions = LayoutOptions.Center,
            };
            mEnableAutoUpdateConnectTypeSwitch.Toggled += ( sender, e ) =>
            {

                if ( mIsLoadingSettings )
                {
                    return;
                }

                var value = e.Value;
                // Written immediately on each user toggle. There is no save step.
                BluetoothApiSettings.EnableAutoUpdateConnectType = value;
            };

            var EnableAutoUpdateConnectTypeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_CELL ),
                Children = {
                            labelEnableAutoUpdateConnectType,
                            mEnableAutoUpdateConnectTypeSwitch,
                        },
            };

            var labelEnableAutoUpdateScanType = new DordarioLabel()
            {
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = TEXT_ENABLE_AUTO_UPDATE_SCAN_API,
            };

            // Initialized from the stored flag before the handler is attached, like the
            // connect-type switch.
            mEnableAutoUpdateScanTypeSwitch = new DordarioSwitch()
            {
                IsToggled = BluetoothApiSettings.EnableAutoUpdateScanType,
                VerticalOptions = LayoutOptions.Center,
            };
            mEnableAutoUpdateScanTypeSwitch.Toggled += ( sender, e ) =>
            {

                if ( mIsLoadingSettings )
                {
                    return;
                }

                var value = e.Value;
                BluetoothApiSettings.EnableAutoUpdateScanType = value;
            };

            var EnableAutoUpdateScanTypeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_CELL ),
                Children = {
                            labelEnableAutoUpdateScanType,
                            mEnableAutoUpdateScanTypeSwitch,
                        },
            };


            var resetSettingsButton = new DordarioButton
            {
                Text = TEXT_RESET_SETTINGS,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = theme.GetTextColor( AppTheme.COLOR_SEND_WATCH ),
                FontSize = 14,
                HeightRequest = 50,
                Margin = new Thickness( RIGHTMARGIN, 0, RIGHTMARGIN, 0 ),
            };
            // This handler has no loading guard. ResetSettings changes the singleton, and
            // LoadSettings then refreshes every control, with its flag keeping the switch handlers
            // from writing the values back.
            resetSettingsButton.Clicked += ( object sender, EventArgs args ) =>
            {
                BluetoothApiSettings.ResetSettings();
                LoadSettings();
            };

            var settingsButtonStack = new StackLayout()
            {
                Style = SettingsStyle.SettingGroupStyle( theme ),
                Children = {
                    cellConnectAPI,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    cellScanAPI,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    EnableAutoUpdateConnectTypeStack,
                    new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    EnableAutoUpdateScanTypeStack,
                },
            };

            var mainStackLayout = new StackLayout()
            {
                Spacing = 0,
                Children = {
                    new BoxView{ Style = SettingsStyle.SettingGroupNoTitleStyle() },
                    new DordarioSeparator { },
                    settingsButtonStack,

                    new DordarioSeparator { },
                    new BoxView{ HeightRequest = 35 },
                    resetSettingsButton
                }
            };

            // The ScrollView lets the content scroll when it is taller than the page.
            Content = new ScrollView()
            {
                Content = mainStackLayout
            };

            // Must run after every label and switch above exists, because LoadSettings writes to
            // all four controls.
            LoadSettings();
        }

        /// <summary>
        /// The stored ConnectType and ScanType must each match an entry in its enum list. Otherwise
        /// IndexOf returns -1 and indexing the string list throws ArgumentOutOfRangeException.
        /// </summary>
        private void LoadSettings()
        {
            mIsLoadingSettings = true;

            var selectedIndex = 0;

            // Example: a stored value equal to (int)ConnectTypeDroid.FromScan gives index 1, so
            // the label shows "Connect (from Scan)".
            selectedIndex = this.ConnectTypeDroidList.IndexOf((ConnectTypeDroid)BluetoothApiSettings.ConnectType);
            mConnectAPIData.Text = this.ConnectTypeStringList[selectedIndex];

            selectedIndex = this.ScanTypeDroidList.IndexOf((ScanTypeDroid)BluetoothApiSettings.ScanType);
            mScanAPIData.Text = this.ScanTypeStringList[selectedIndex];

            // Setting IsToggled here raises Toggled when the value changes, and the flag above
            // makes those handlers return at once.
            mEnableAutoUpdateConnectTypeSwitch.IsToggled = BluetoothApiSettings.EnableAutoUpdateConnectType;
            mEnableAutoUpdateScanTypeSwitch.IsToggled = BluetoothApiSettings.EnableAutoUpdateScanType;

            // Cleared only at the end, so an exception part-way through would leave the handlers
            // disabled until a later LoadSettings completes.
            mIsLoadingSettings = false;
        }

        public override bool VerifyLayoutCompletion()
        {
            // Passes the check straight to the base stack-layout check. This page adds no extra
            // condition.
            bool Valid = base.VerifyStackLayoutCompletion();
            return Valid;
        }

        /// <summary>
        /// Maps an enum to its display text through the shared index. It is only called with
        /// members taken from ConnectTypeDroidList, so the index is never -1 here.
        /// </summary>
        private string ToItemString( ConnectTypeDroid type )
        {
            var index = this.ConnectTypeDroidList.IndexOf( type );
            return this.ConnectTypeStringList[index];
        }

        /// <summary>
        /// Scan-type counterpart of the overload above. It relies on the same index pairing between
        /// ScanTypeDroidList and ScanTypeStringList.
        /// </summary>
        private string ToItemString( ScanTypeDroid type )
        {
            var index = this.ScanTypeDroidList.IndexOf( type );
            return this.ScanTypeStringList[index];
        }
    }
}
