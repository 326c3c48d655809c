/*
 * Builds a settings page with one global on/off switch, followed by a tappable row for each
 * registered watch, or a placeholder label when no watch is registered. The view tree is rebuilt
 * every time the page starts appearing. Each rebuild reads the current watch list from
 * BLEManager.Instance and the switch state from AppSettings.Instance. The tree is released again
 * when the page finishes disappearing. Toggling the switch writes straight back to AppSettings,
 * and tapping a watch row pushes a DordarioMenuDigitalAttentionSettingsPage for that watch.
 */
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    public class CasioMenuDigitalAttentionPage : GarrezoAppPage
    {
        /// <summary>
        /// Refreshed at each OnAppearingStarted and read only while the rows are built there.
        /// </summary>
        List<RegisteredWatch> mRegisteredWatches;

        public CasioMenuDigitalAttentionPage() : base()
        {
            Title = AppResources.digital_attention;
            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            StackLayout topStackLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() },
                    new DordarioSeparator(),
                    CreateDigitalAttentionSwitchLine(),
                },
            };

            // Both names refer to the same StackLayout, so the watch rows and separators are
            // appended below the switch line.
            var resultStackLayout = topStackLayout;
           
            // Each watch row brings its own leading separator, so one trailing separator closes
            // the list. For example, two watches give: top box, separator, switch line, separator,
            // row 1, separator, row 2, separator.
            if(mRegisteredWatches.Count > 0)
            {
                foreach (RegisteredWatch aRegisteredWatch in mRegisteredWatches)
                {
                    resultStackLayout.Children.Add(CreateLineLayout(aRegisteredWatch));
                }

                resultStackLayout.Children.Add(new DordarioSeparator());
            }
            else
            {
                // With no watches, separators above and below the placeholder keep the same
                // framing that rows would have.
                resultStackLayout.Children.Add(new DordarioSeparator());

                // The width is taken from the navigation content area at build time, so it follows
                // whatever size that area has when the page appears.
                var noWatchLabel = new DordarioLabel
                {
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    HeightRequest = 100.0f,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12.0f,
                    Text = AppResources.no_watch_is_currently_registered,
                };
                resultStackLayout.Children.Add(noWatchLabel);
                resultStackLayout.Children.Add(new DordarioSeparator());
            }

            //ScrollView
            var contentScrollView = new ScrollView() { Content = resultStackLayout };
            // A fresh content tree is assigned on each appearance, because OnDisappearingFinished
            // sets Content to null.
            Content = contentScrollView;
        }

        StackLayout CreateDigitalAttentionSwitchLine()
        {
            var theme = App.Model.AppTheme();

            // The initial toggle state is read from AppSettings when the line is built. Since the
            // page rebuilds on every appearance, it reflects changes made while the page was
            // hidden.
            var switchLine = new DordarioSwitch()
            {
                AutomationId = "ATSwitch_DigitalAttention",
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 15, 0),
                IsToggled= AppSettings.Instance.DordarioMenuDigitalAttentionEnabled,
                TrackOnColor = theme.GetBackgroundColor(DordarioSwitch.ThemeKeyTrackOnKey),
                TrackOffColor = theme.GetBackgroundColor(DordarioSwitch.ThemeKeyTrackOffKey),

            };

            // Every toggle is persisted immediately through the AppSettings property, with no
            // separate save step.
            switchLine.Toggled += (object sender, ToggledEventArgs e) => 
            {
                AppSettings.Instance.DordarioMenuDigitalAttentionEnabled = e.Value;
            };

            var labelName = new DordarioLabel
            {
                AutomationId = "ATLabel_DigitalAttention",
                Margin = new Thickness(15, 0, 0, 0),
                Style = SettingsStyle.SettingCellNameStyle(),
                Text = "Run Algorithm1 after connected",
            };

            var stackLayout = new StackLayout()
            {
                HeightRequest = 45,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    labelName,
                    switchLine,
                }
            };

            // These attached properties only take effect if the layout is placed inside an
            // AbsoluteLayout, where they stretch it over the whole parent. A StackLayout parent
            // ignores them.
            AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0, 1, 1));

            return stackLayout;
        }

        //line
        public StackLayout CreateLineLayout(RegisteredWatch aRegisteredWatch)
        {
            var resultLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new DordarioSeparator(),
                    CreateLineButton(aRegisteredWatch),
                }
            };
            return resultLayout;
        }

        /// <summary>
        /// The button's content is a horizontal row holding the watch nickname and an indicator
        /// image.
        /// </summary>
        public DordarioSettingLineButton CreateLineButton(RegisteredWatch aRegisteredWatch)
        {
            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel() { Style = SettingsStyle.SettingCellNameStyle(), Text = aRegisteredWatch.NickName },
                    new DordarioImage() { Style = SettingsStyle.SettingCellIndicatorStyle() },
                },
            };
            AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0, 1, 1));

            var lineButton = new DordarioSettingLineButton { Style = SettingsStyle.SettingCellSingleStyle(), Children = { stackLayout } };
            // The handler captures aRegisteredWatch, so each row opens the settings page for its
            // own watch.
            lineButton.Clicked += (sender, e) =>
            {
                var aCasioMenuDigitalAttentionSettingsPage = new DordarioMenuDigitalAttentionSettingsPage(aRegisteredWatch);
                Navigation.Push(aCasioMenuDigitalAttentionSettingsPage);
            };

            return lineButton;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            // Dropping Content releases the views and their event handlers. OnAppearingStarted
            // rebuilds them the next time the page appears.
            Content = null;
        }

        //Verify Layout
        public override bool VerifyLayoutCompletion() => VerifyStackLayoutCompletion();
    }
}
