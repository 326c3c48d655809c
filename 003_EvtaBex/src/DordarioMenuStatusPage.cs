/*
 * Lists the watches registered with BLEManager, one tappable row each, or a notice when none are
 * registered. OnAppearingStarted reads the current list and builds the content. CreateLineLayout
 * and CreateLineButton make each row, and tapping a row pushes DordarioMenuStatusDetailsPage for
 * that watch. OnDisappearingFinished drops the content, so the list is read again on the next
 * appearance.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;
using System.Linq;

namespace EvtaBex
{
    public class DordarioMenuStatusPage : GarrezoAppPage
    {
        private List<RegisteredWatch> mRegisteredWatches;

        public DordarioMenuStatusPage() : base()
        {
            Title = AppResources.status;
            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            var theme = App.Model.AppTheme();
            // Reread on every appearance, so watches registered or removed elsewhere show up when
            // the page is revisited.
            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            var layout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children = {
                    new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() }
                }
            };

            // Each row brings its own leading separator through CreateLineLayout, so only one
            // closing separator is added after the loop. With three watches the group is
            // separator/row three times, then one final separator.
            if (mRegisteredWatches.Count > 0)
            {
                foreach (var watch in mRegisteredWatches)
                {
                    layout.Children.Add(CreateLineLayout(watch));
                }
                layout.Children.Add(new DordarioSeparator());
            }
            else
            {
                layout.Children.Add(new DordarioSeparator());

                // The empty-state notice is a 100-unit-high cell sized to the navigation content
                // width and framed by separators above and below, like a one-row group.
                var noWatchLabel = new DordarioLabel
                {
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    HeightRequest = 100,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,

                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Text = AppResources.no_watch_is_currently_registered
                };
                layout.Children.Add(noWatchLabel);
                layout.Children.Add(new DordarioSeparator());
            }

            var scrollView = new ScrollView { Content = layout };

            Content = scrollView;

        }

        /// <summary>
        /// Pairs a plain separator with the row button. Stacking these with a single closing
        /// separator gives the grouped-list look.
        /// </summary>
        public StackLayout CreateLineLayout(RegisteredWatch aRegisteredWatch)
        {
            var layout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new DordarioSeparator(),
                    CreateLineButton(aRegisteredWatch),
                }
            };
            return layout;
        }

        /// <summary>
        /// The row holds the watch nickname and an indicator image. Its all-proportional (0,0,1,1)
        /// bounds make it fill the whole button.
        /// </summary>
        public DordarioSettingLineButton CreateLineButton(RegisteredWatch aRegisteredWatch)
        {
            var settingButton = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            new DordarioLabel
                            {
                                Style = SettingsStyle.SettingCellNameStyle(),
                                Text = aRegisteredWatch.NickName
                            },
                            new DordarioImage()
                            {
                                Style = SettingsStyle.SettingCellIndicatorStyle()
                            },
                        }
                    }.Apply(sl =>
                    {
                        AbsoluteLayout.SetLayoutFlags(sl, AbsoluteLayoutFlags.All);
                        AbsoluteLayout.SetLayoutBounds(sl, new Rectangle(0, 0, 1, 1));
                    })
                }
            };

            // Each button captures its own watch, so tapping opens the detail page for that watch.
            settingButton.Clicked += (s, a) =>
            {
                var page = new DordarioMenuStatusDetailsPage(aRegisteredWatch);
                Navigation.Push(page);
            };
            return settingButton;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            // Clearing the content here is what makes the next OnAppearingStarted rebuild the list
            // from BLEManager's current watches.
            Content = null;
        }

        [Obsolete]
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
