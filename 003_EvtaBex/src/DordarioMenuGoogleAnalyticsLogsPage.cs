/*
 * Lists every watch currently registered with BLEManager as a tappable row. Tapping a row opens
 * DordarioMenuGoogleAnalyticsLogsDetailsPage for that watch. OnAppearingStarted reads the watch
 * list and rebuilds the whole scrolling content on each appearance, and OnDisappearingFinished
 * clears it. Each row comes from CreateLineLayout, which places a separator above the button made
 * by CreateLineButton, and one closing separator follows the loop. With no watches, a centred
 * message between two separators is shown instead.
 */
using SyraZo;
using System;
using System.Linq;
using System.Collections.Generic;
using DORDARIO_UI_Kit;
using Realms;
using Xamarin.Forms;

using EvtaBex.Resx;
using AdobeAnalytics;

namespace EvtaBex
{
    // Google Analytics一覧画面
    internal class DordarioMenuGoogleAnalyticsLogsPage : GarrezoAppPage
    {
        private List<RegisteredWatch> mRegisteredWatches;

        public DordarioMenuGoogleAnalyticsLogsPage()
        {
            // Page Title
            Title = "Google Analytics Logs";

            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var theme = App.Model.AppTheme();

            // The list is read again on every appearance, so watches added or removed while the
            // page was hidden show up next time.
            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            var stack = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new BoxView{Style = SettingsStyle.SettingGroupNoTitleStyle(),},
                }
            };

            ScrollView scrollView;

            // RegisteredWatches must be non-null here, because Count is read directly.
            if (mRegisteredWatches.Count > 0)
            {
                foreach (var watch in mRegisteredWatches) {
                    stack.Children.Add(CreateLineLayout(watch));
                }
                // Rows carry a separator only above themselves, so this one closes the last row.
                stack.Children.Add(new DordarioSeparator());
            }
            else
            {
                // The empty case mirrors the list framing: separator, a 100-unit cell-coloured
                // message, separator.
                stack.Children.Add(new DordarioSeparator());
                stack.Children.Add(new DordarioLabel {
                    BackgroundColor = theme.GetBackgroundColor (AppTheme.COLOR_CELL),
                    HeightRequest = 100,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Text = AppResources.no_watch_is_currently_registered //no data
                });
                stack.Children.Add(new DordarioSeparator());
            }

            scrollView = new ScrollView
            {
                Content = stack,
            };

            Content = scrollView;
        }

        /// <summary>
        /// Wraps one row with a leading separator. Stacking these gives one separator between
        /// neighbouring rows.
        /// </summary>
        public StackLayout CreateLineLayout (RegisteredWatch aRegisteredWatch)
        {
            var stack = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new DordarioSeparator(),
                    CreateLineButton(aRegisteredWatch),
                }
            };

            return stack;
        }

        public DordarioSettingLineButton CreateLineButton (RegisteredWatch aRegisteredWatch)
        {

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel {
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = aRegisteredWatch.NickName
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle(),
                    },
                }
            };

            // These attached properties take effect only if the button lays out its children as an
            // AbsoluteLayout. With flags All, the bounds (0,0,1,1) mean full width and full
            // height.
            AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0, 1, 1));

            var settingLineButton = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    stackLayout,
                }
            };

            // The lambda captures aRegisteredWatch, so each row opens the details page for its own
            // watch. A new details page is created on every tap.
            settingLineButton.Clicked += (object s, EventArgs a) =>
            {
                var page = new DordarioMenuGoogleAnalyticsLogsDetailsPage(aRegisteredWatch);
                Navigation.Push(page);
            };

            return settingLineButton;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Drops the built views. OnAppearingStarted rebuilds them from the current watch list.
            Content = null;
        }

        //==============================
        // Layout Verification
        //==============================
        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }
    }
}
