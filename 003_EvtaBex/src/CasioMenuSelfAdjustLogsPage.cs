/*
 * Shows a scrolling list of the registered watches, one tappable row per watch showing its
 * nickname, and opens a self-adjust log detail page for the tapped watch. Each appearance rebuilds
 * the list from the BLE manager's registered watches through CreateLineLayout and
 * CreateLineButton. Disappearing drops the content again, so the view tree exists only while the
 * page is shown. When no watch is registered, a themed message row takes the place of the list.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

using Xamarin.Forms;

namespace EvtaBex
{
    public class CasioMenuSelfAdjustLogsPage : GarrezoAppPage
    {
        // ==========================================
        #region Constructors

        public CasioMenuSelfAdjustLogsPage()
        {
            Title = "Self Adjust Logs";
            StatusBarBackgroundVisible = true;
        }

        #endregion
        // ==========================================

        // ==========================================
        #region Event Handlers

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            IDordarioTheme lTheme = App.Model.AppTheme();
            // The list is read again on every appearance, so watches registered or removed while
            // the page was hidden are shown. The field keeps that list for the page.
            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            // The leading box is the group spacer above the first row. Every row then brings its
            // own top separator, so two watches give: box, row, row, closing separator.
            StackLayout lLayout = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() }
                }
            };

            if (mRegisteredWatches.Count > 0)
            {
                foreach (RegisteredWatch lWatch in mRegisteredWatches)
                {
                    lLayout.Children.Add(CreateLineLayout(lWatch));
                }

                lLayout.Children.Add(new DordarioSeparator());
            }
            else
            {
                // In the empty case the children are separator, message label, separator, so the
                // message sits framed like a single row.
                lLayout.Children.Add(new DordarioSeparator());

                // The label is sized to the navigation content width as it is when the page
                // appears. It takes the cell background so it reads as a row.
                DordarioLabel noWatchLabel = new DordarioLabel()
                {
                    BackgroundColor = lTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    HeightRequest = 100,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Text = AppResources.no_watch_is_currently_registered
                };

                lLayout.Children.Add(noWatchLabel);
                lLayout.Children.Add(new DordarioSeparator());
            }

            ScrollView lScroll = new ScrollView()
            {
                Content = lLayout
            };

            Content = lScroll;
        }

        /// <summary>
        /// Wraps one watch's button with a separator above it. The separator that closes the list
        /// is added by the caller after the last row.
        /// </summary>
        public StackLayout CreateLineLayout(RegisteredWatch aRegisteredWatch)
        {
            StackLayout lLayout = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new DordarioSeparator(),
                    CreateLineButton(aRegisteredWatch)
                }
            };

            return lLayout;
        }

        public DordarioSettingLineButton CreateLineButton(RegisteredWatch aRegisteredWatch)
        {
            StackLayout lLabelLayout = new StackLayout()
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
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };

            // The All flag with bounds (0,0,1,1) makes the bounds proportional, so the name and
            // indicator row is asked to fill the whole button.
            AbsoluteLayout.SetLayoutFlags(lLabelLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(lLabelLayout, new Rectangle(0, 0, 1, 1));

            DordarioSettingLineButton lSettingLineButton = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = { lLabelLayout }
            };

            // The lambda captures this watch, so each row opens the detail page for its own watch.
            // A new page is built on every tap.
            lSettingLineButton.Clicked += (object s, EventArgs a) =>
            {
                DordarioMenuSelfAdjustLogsDetailsPage lPage = new DordarioMenuSelfAdjustLogsDetailsPage(aRegisteredWatch);
                Navigation.Push(lPage);
            };

            return lSettingLineButton;
        }
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            // Releases the view tree. OnAppearingStarted builds it again, so the two must stay
            // paired.
            Content = null;
        }

        #endregion
        // ==========================================

        # region ILayout implementation

        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }

        #endregion ILayout implementation

        // ==========================================
        #region Fields

        private List<RegisteredWatch> mRegisteredWatches;

        #endregion
        // ==========================================
    }

}
