/*
 * Builds a settings screen that shows the country code reported by LocationManager.Instance and
 * lets a test country code be switched on and chosen. OnAppearingStarted rebuilds the whole view
 * tree on each appearance and stores the status label and the picker in fields so the two handlers
 * can reach them. Toggling the switch writes UseTestCountryCode and picking a row writes
 * TestCountryCode on the shared LocationManager singleton. Both paths then call UpdateLabels,
 * which reads GetCountryCode back and shows it. Picker rows and CountryCode values are matched by
 * position, so the list and both switch statements must keep the same order.
 */
using System;
using System.Collections.Generic;
using DORDARIO_UI_Kit;
using SyraZo;

using Xamarin.Forms;


namespace EvtaBex
{
    public class DordarioMenuChinaSupportPage : GarrezoAppPage
    {
        const string TEXT_CURRENT_COUNTRY = "Current Country Code";
        const string TEXT_USE_TEST_COUNTRY_CODE = "Use Test Country Code";
        const string TEXT_SELECTED_COUNTRY = "Test Country Code";

        /// <summary>
        /// Shows the code returned by GetCountryCode; it is replaced by a new label each time the
        /// page appears and is written only by UpdateLabels.
        /// </summary>
        Label mCurrentCountry;
        /// <summary>
        /// Holds the test code choice; its SelectedIndex is the position in the CN, KR, TW, OTH,
        /// Unknown list built in OnAppearingStarted.
        /// </summary>
        Picker mSelectedCountry;

        public DordarioMenuChinaSupportPage()
        {
            Title = "China Support";
        }

        /// <summary>
        /// Runs on every appearance and replaces Content, so controls from an earlier appearance
        /// are dropped and both fields point at the new ones.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            // Outer column with no spacing: an untitled group spacer and a separator, then the
            // group holding the three rows.
            var settingsSection = new StackLayout() { Spacing = 0 };
            settingsSection.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
            settingsSection.Children.Add(new DordarioSeparator());

            var currentCountrySection = new StackLayout { Style = SettingsStyle.SettingGroupStyle(theme) };

            var caption1 = new DordarioLabel { Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_CURRENT_COUNTRY };
            mCurrentCountry = new DordarioLabel
            {
                Style = SettingsStyle.SettingCellStatusStyle(),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT)
            };
            var connectionTypeSettingsStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children = {
                    caption1,
                    mCurrentCountry,
                }
            };
            currentCountrySection.Children.Add(connectionTypeSettingsStack);
            currentCountrySection.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });

            var caption2 = new DordarioLabel { Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_USE_TEST_COUNTRY_CODE };
            // Starts in the state stored on LocationManager, so reopening the page shows the last
            // choice.
            DordarioSwitch useTestCountryCode = new DordarioSwitch
            {
                VerticalOptions = LayoutOptions.Center,
                IsToggled = LocationManager.Instance.UseTestCountryCode
            };
            if (LocationManager.Instance.UseTestCountryCode)
            {
                useTestCountryCode.IsToggled = true;
            }
            // Stores the new state before refreshing, so UpdateLabels reads the switched value
            // through GetCountryCode.
            useTestCountryCode.Toggled +=
                    (sender, e) =>
                    {
                        LocationManager.Instance.UseTestCountryCode = e.Value;
                        UpdateLabels();
                    };
            var testCountryCodeStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children = {
                    caption2,
                    useTestCountryCode,
                }
            };
            currentCountrySection.Children.Add(testCountryCodeStack);
            currentCountrySection.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });

            var caption3 = new DordarioLabel { Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_SELECTED_COUNTRY };
            // The order here fixes the index mapping used below and in SelectedIndexChanged: CN is
            // 0, KR 1, TW 2, OTH 3 and Unknown 4.
            var pickerNames = new List<string>
            {
                "CN",
                "KR",
                "TW",
                "OTH",
                "Unknown"
            };
            mSelectedCountry = new Picker
                               {

                                    TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                                    ItemsSource = pickerNames,
                                    WidthRequest = 150
                               };
            var selectedCountryCode = LocationManager.Instance.TestCountryCode;
            // Index 4 (Unknown) is the default, so a stored code that matches none of the cases
            // still selects a valid row.
            int selectedIndex = 4;
            switch (selectedCountryCode)
            {
                case CountryCode.CN:
                {
                    selectedIndex = 0;
                    break;
                }
                case CountryCode.KR:
                {
                    selectedIndex = 1;
                    break;
                }
                case CountryCode.TW:
                {
                    selectedIndex = 2;
                    break;
                }
                case CountryCode.OTH:
                {
                    selectedIndex = 3;
                    break;
                }
                case CountryCode.Unknown:
                {
                    selectedIndex = 4;
                    break;
                }
            }
            // The index is set before the handler is attached, so this initial selection does not
            // fire SelectedIndexChanged and write the code back to LocationManager.
            mSelectedCountry.SelectedIndex = selectedIndex;
            mSelectedCountry.SelectedIndexChanged += SelectedIndexChanged;
            var selectedCountryStack = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children = {
                    caption3,
                    mSelectedCountry,
                }
            };

            currentCountrySection.Children.Add(selectedCountryStack);
            currentCountrySection.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });

            settingsSection.Children.Add(currentCountrySection);

            Content = new ScrollView()
            {
                Content = settingsSection
            };

            // Fills the status label once the label exists; later refreshes come from the switch
            // and picker handlers.
            UpdateLabels();
        }

        /// <summary>
        /// Maps the picked row back to a CountryCode and stores it; for example, choosing row 2
        /// stores CountryCode.TW. An index outside 0 to 4, such as -1 for no selection, matches no
        /// case and leaves the stored code unchanged.
        /// </summary>
        void SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (mSelectedCountry.SelectedIndex)
            {
                case 0:
                {
                    LocationManager.Instance.TestCountryCode = CountryCode.CN;
                    break;
                }
                case 1:
                {
                    LocationManager.Instance.TestCountryCode = CountryCode.KR;
                    break;
                }
                case 2:
                {
                    LocationManager.Instance.TestCountryCode = CountryCode.TW;
                    break;
                }
                case 3:
                {
                    LocationManager.Instance.TestCountryCode = CountryCode.OTH;
                    break;
                }
                case 4:
                {
                    LocationManager.Instance.TestCountryCode = CountryCode.Unknown;
                    break;
                }
            }
            // The label is refreshed only while the switch is on; with it off, the new test code
            // is stored but the shown code is not read again.
            if (LocationManager.Instance.UseTestCountryCode)
            {
                UpdateLabels();
            }
        }

        /// <summary>
        /// Reads the code the location manager currently reports and shows its short name; a value
        /// not covered by the cases leaves the text null, which empties the label.
        /// </summary>
        void UpdateLabels()
        {
            CountryCode countryCode = LocationManager.Instance.GetCountryCode();
            string countryDescription = null;

            switch (countryCode)
            {
                case CountryCode.CN:
                {
                    countryDescription = "CN";
                    break;
                }
                case CountryCode.KR:
                {
                    countryDescription = "KR";
                    break;
                }
                case CountryCode.TW:
                {
                    countryDescription = "TW";
                    break;
                }
                case CountryCode.OTH:
                {
                    countryDescription = "OTH";
                    break;
                }
                case CountryCode.Unknown:
                {
                    countryDescription = "Unknown";
                    break;
                }
            }
            mCurrentCountry.Text = countryDescription;
        }

        protected override void OnDisappearingStarted()
        {
            base.OnDisappearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
        }

        /// <summary>
        /// Completion is judged by the base page's stack layout check.
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }
    }
}
