/*
 * Builds a debug settings screen for one registered watch. Six switches are bound to boolean
 * properties of a DigitalAttention object created from the watch's Identifier, and a button calls
 * its ReplaceTestData. The constructor only creates that object. OnAppearingStarted builds the
 * whole view tree each time the page appears, seeds every switch from the current property value,
 * and wires each Toggled handler to write the new value back. The mIsLoadingSettings flag, shared
 * by all handlers, blocks those write-backs while LoadSettings changes a switch from code, so
 * LoadSettings must run after the switches exist.
 */
using SyraZo;
using DORDARIO_UI_Kit;

using EvtaBex.Resx;

using Xamarin.Forms;

namespace EvtaBex
{
    public class DordarioMenuDigitalAttentionSettingsPage : GarrezoAppPage
    {
        private RegisteredWatch mRegisteredWatch;
        /// <summary>
        /// Source and target of every switch value. It is created once per page instance, so every
        /// appearance of the page reads and writes the same object.
        /// </summary>
        private DigitalAttention mDigitalAttention;

        /// <summary>
        /// Row captions. Both algorithm sections use the same judge-date caption, so the
        /// AutomationIds, not the text, tell those two rows apart.
        /// </summary>
        private const string TEXT_FORCE_UNDER_BATTERY_LEVEL_5 = "Force under Battery level 5";
        private const string TEXT_ALGORITHM1 = "Algorithm(1)";
        private const string TEXT_FLAG_IS_A1 = "Flag is 'A1'";
        private const string TEXT_JUDGE_DATE_IS_OVER_30_DAYS = "Judge date is Over 30 days";
        private const string TEXT_ALGORITHM2 = "Algorithm(2)";
        private const string TEXT_FLAG_IS_A2 = "Flag is 'A2'";
        private const string TEXT_ENABLE_UPDATE_DATA_ON_CONNECTION = "Enable update data on connection";
        private const string TEXT_REPLACE_TEST_DATA = "REPLACE TEST DATA";

        /// <summary>
        /// Used for both the left and the right side of the button margin, despite the name.
        /// </summary>
        private const double RIGHTMARGIN = 15;
        /// <summary>
        /// True only inside LoadSettings. Every Toggled handler checks it first and returns, so
        /// setting IsToggled from code does not copy the same value back into mDigitalAttention.
        /// </summary>
        private bool mIsLoadingSettings;

        private DordarioSwitch mForceUnderBatteryLevel5Switch;

        private DordarioSwitch mA1FlagIsA1Switch;
        private DordarioSwitch mA1JudgeDateIsOver30DaysSwitch;

        private DordarioSwitch mA2FlagIsA2Switch;
        private DordarioSwitch mA2JudgeDateIsOver30DaysSwitch;

        private DordarioSwitch mEnableUpdateDataOnConnectionSwitch;

        /// <summary>
        /// The watch must not be null, since NickName and Identifier are read at once. No view is
        /// built here; that happens in OnAppearingStarted.
        /// </summary>
        public DordarioMenuDigitalAttentionSettingsPage(RegisteredWatch aRegisteredWatch) : base()
        {
            Title = aRegisteredWatch.NickName;
            mRegisteredWatch = aRegisteredWatch;
            mDigitalAttention = new DigitalAttention(aRegisteredWatch.Identifier);

            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Recreates all controls and replaces Content on every appearance. The switches therefore
        /// always start from the property values current at that moment, not from earlier control
        /// state.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            IDordarioTheme theme = App.Model.AppTheme();

            DordarioLabel label1 = new DordarioLabel { Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_FORCE_UNDER_BATTERY_LEVEL_5 };

            // The initial state comes straight from the property; the handler below then forwards
            // user changes.
            mForceUnderBatteryLevel5Switch = new DordarioSwitch() { VerticalOptions = LayoutOptions.Center, IsToggled = mDigitalAttention.UnderBatteryLevel5Force };
            // All six handlers follow this pattern: ignore the event during LoadSettings,
            // otherwise copy e.Value into the matching DigitalAttention property.
            mForceUnderBatteryLevel5Switch.Toggled += (sender, e) =>
            {
                if (mIsLoadingSettings)
                {
                    return;
                }

                mDigitalAttention.UnderBatteryLevel5Force = e.Value;
            };

            StackLayout group1 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children =
                {
                    label1,//Force under Battery level 5
                    mForceUnderBatteryLevel5Switch,
                }
            };

            // Section headers are not placed inside a group here. They go directly into the page
            // stack further down, between the groups they title.
            DordarioLabel label2 = new DordarioLabel { AutomationId = "ATLabel_Algorithm1", Text = TEXT_ALGORITHM1, TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE), Style = SettingsStyle.SettingGroupTitleStyle() };
            DordarioLabel label3 = new DordarioLabel { AutomationId = "ATLabel_A1FlagIsA1", Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_FLAG_IS_A1 };

            mA1FlagIsA1Switch = new DordarioSwitch() { AutomationId = "ATSwitch_A1FlagIsA1", VerticalOptions = LayoutOptions.Center, IsToggled = mDigitalAttention.Algorithm1FlagIsA };
            mA1FlagIsA1Switch.Toggled += (sender, e) =>
            {
                if (mIsLoadingSettings)
                {
                    return;
                }

                mDigitalAttention.Algorithm1FlagIsA = e.Value;
            };

            StackLayout group2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children =
                {
                    label3,//Flag is 'A1'
                    mA1FlagIsA1Switch,
                }
            };

            DordarioLabel label4 = new DordarioLabel { AutomationId = "ATLabel_A1JudgeDateIsOver30Days", Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_JUDGE_DATE_IS_OVER_30_DAYS };

            mA1JudgeDateIsOver30DaysSwitch = new DordarioSwitch() { AutomationId = "ATSwitch_A1JudgeDateIsOver30Days", VerticalOptions = LayoutOptions.Center, IsToggled = mDigitalAttention.Algorithm1JudgeDateIsOver30Days };
            mA1JudgeDateIsOver30DaysSwitch.Toggled += (sender, e) =>
            {
                if (mIsLoadingSettings)
                {
                    return;
                }

                mDigitalAttention.Algorithm1JudgeDateIsOver30Days = e.Value;
            };

            StackLayout group3 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children =
                {
                    label4,//Judge date is Over 30 days
                    mA1JudgeDateIsOver30DaysSwitch,
                }
            };

            DordarioLabel label5 = new DordarioLabel { AutomationId = "ATLabel_Algorithm2", Text = TEXT_ALGORITHM2, TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE), Style = SettingsStyle.SettingGroupTitleStyle() };
            DordarioLabel label6 = new DordarioLabel { AutomationId = "ATLabel_A2FlagIsA2", Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_FLAG_IS_A2 };

            mA2FlagIsA2Switch = new DordarioSwitch() { AutomationId = "ATSwitch_A2FlagIsA2", VerticalOptions = LayoutOptions.Center, IsToggled = mDigitalAttention.Algorithm2FlagIsA };
            mA2FlagIsA2Switch.Toggled += (sender, e) =>
            {
                if (mIsLoadingSettings)
                {
                    return;
                }

                mDigitalAttention.Algorithm2FlagIsA = e.Value;
            };

            StackLayout group4 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children =
                {
                    label6,//Flag is 'A2'
                    mA2FlagIsA2Switch,
                }
            };

            // Reuses the Algorithm(1) caption constant; only the AutomationId and the bound
            // property differ from the judge-date row above.
            DordarioLabel label7 = new DordarioLabel { AutomationId = "ATLabel_A2JudgeDateIsOver30Days", Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_JUDGE_DATE_IS_OVER_30_DAYS };

            mA2JudgeDateIsOver30DaysSwitch = new DordarioSwitch() { AutomationId = "ATSwitch_A2JudgeDateIsOver30Days", VerticalOptions = LayoutOptions.Center, IsToggled = mDigitalAttention.Algorithm2JudgeDateIsOver30Days };
            mA2JudgeDateIsOver30DaysSwitch.Toggled += (sender, e) =>
            {
                if (mIsLoadingSettings)
                {
                    return;
                }

                mDigitalAttention.Algorithm2JudgeDateIsOver30Days = e.Value;
            };

            StackLayout group5 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children =
                {
                    label7,//Judge date is Over 30 days
                    mA2JudgeDateIsOver30DaysSwitch,
                }
            };

            DordarioLabel label8 = new DordarioLabel { AutomationId = "ATLabel_EnableUpdateDataOnConnection", Style = SettingsStyle.SettingCellNameStyle(), Text = TEXT_ENABLE_UPDATE_DATA_ON_CONNECTION };

            mEnableUpdateDataOnConnectionSwitch = new DordarioSwitch() { AutomationId = "ATSwitch_EnableUpdateDataOnConnection", VerticalOptions = LayoutOptions.Center, IsToggled = mDigitalAttention.EnableUpdateData };
            mEnableUpdateDataOnConnectionSwitch.Toggled += (sender, e) =>
            {
                if (mIsLoadingSettings)
                {
                    return;
                }

                mDigitalAttention.EnableUpdateData = e.Value;
            };

            StackLayout group6 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Style = SettingsStyle.SettingCellSingleStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Children =
                {
                    label8,//Enable update data on connection
                    mEnableUpdateDataOnConnectionSwitch,
                }
            };

            // Fixed 50-unit height and 14-point text. The text colour comes from the send-watch
            // theme entry rather than the cell colours used for the rows.
            DordarioButton button = new DordarioButton
            {
                AutomationId = "ATButton_ReplaceTestData",
                Text = TEXT_REPLACE_TEST_DATA,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14,
                HeightRequest = 50,
                Margin = new Thickness(RIGHTMARGIN, 0, RIGHTMARGIN, 0), //Default は位置合わせのため
            };
            // ReplaceTestData is called without await and returns a bool. True shows the done text
            // and false shows the retry text, both under the title ReplaceTestData.
            button.Clicked += async (sender, args) =>
            {
                bool aDisplayWord = mDigitalAttention.ReplaceTestData();
                await DisplayAlert("ReplaceTestData", aDisplayWord ? AppResources.done : AppResources.retry, AppResources.ok);
            };

            // Each section wraps its rows in plain separators at top and bottom. The two-row
            // sections put a line-style separator between their rows.
            StackLayout layoutIndex1 = new StackLayout()
            {
                Style = SettingsStyle.SettingGroupStyle(theme),

                Children =
                {
                    new DordarioSeparator(),
                    group1,
                    new DordarioSeparator(),
                }
            };

            StackLayout layoutTest1 = new StackLayout()
            {
                Style = SettingsStyle.SettingGroupStyle(theme),

                Children =
                {
                    new DordarioSeparator(),
                    group2,
                    new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle () },
                    group3,
                    new DordarioSeparator(),
                }
            };

            StackLayout layoutTest2 = new StackLayout()
            {
                Style = SettingsStyle.SettingGroupStyle(theme),

                Children =
                {
                    new DordarioSeparator(),
                    group4,
                    new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle () },
                    group5,
                    new DordarioSeparator(),
                }
            };

            StackLayout layoutTest3 = new StackLayout()
            {
                Style = SettingsStyle.SettingGroupStyle(theme),

                Children =
                {
                    new DordarioSeparator(),
                    group6,
                    new DordarioSeparator(),
                }
            };

            // Final page order: spacer, battery row, Algorithm(1) header and rows, Algorithm(2)
            // header and rows, spacer, update-on-connection row, 35-unit gap, button. Spacing 0
            // leaves all gaps to the BoxViews and the group styles.
            StackLayout child = new StackLayout { Spacing = 0 };
            child.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
            child.Children.Add(layoutIndex1);
            child.Children.Add(label2);//Algorithm(1)
            child.Children.Add(layoutTest1);
            child.Children.Add(label5);//Algorithm(2)
            child.Children.Add(layoutTest2);
            child.Children.Add(new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() });
            child.Children.Add(layoutTest3);
            child.Children.Add(new BoxView { HeightRequest = 35 });
            child.Children.Add(button);
            // The ScrollView lets the page scroll when the stacked sections are taller than the
            // screen.
            ScrollView container = new ScrollView() { Content = child };
            Content = container;
            // Must stay after the switch is created. LoadSettings dereferences
            // mForceUnderBatteryLevel5Switch and would throw on a null field if called earlier.
            LoadSettings();
        }

        /// <summary>
        /// Re-reads only the battery-level switch from mDigitalAttention. It raises the loading
        /// flag around the assignment so that switch's Toggled handler returns early instead of
        /// writing back.
        /// </summary>
        private void LoadSettings()
        {
            mIsLoadingSettings = true;
            mForceUnderBatteryLevel5Switch.IsToggled = mDigitalAttention.UnderBatteryLevel5Force;
            mIsLoadingSettings = false;
        }

        /// <summary>
        /// Delegates entirely to the base class stack-layout check.
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
