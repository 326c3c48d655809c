/*
 * Shows the notifications recorded for one watch over the past month, each as a tappable row that
 * opens a detail page for its kind. Each time the page starts appearing, InitLayout deletes
 * entries older than one month before the watch's city time, reads the remaining history from
 * AppSettings, and builds either the list layout or an empty-state layout. Content is dropped when
 * the page finishes disappearing, so the list is rebuilt on every return, including after coming
 * back from a detail page. A row's tap handler hides the navigation bar before pushing a detail
 * page, and OnAppearingStarted shows it again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    public class SettingsGuidanceListPage : GarrezoAppPage
    {
        /// <summary>
        /// The watch whose history is shown; set once in the constructor and read by InitLayout,
        /// CreateThreshold and the magnetic-influence click handler.
        /// </summary>
        IWatch mWatch;
        protected override string ScreenNameForAnalytics => ScreenNameResources.past_notification_list;

        /// <summary>
        /// Only stores the watch and sets the title; no layout is built here, because InitLayout
        /// runs from OnAppearingStarted.
        /// </summary>
        public SettingsGuidanceListPage(IWatch aWatch)
        {
            StatusBarBackgroundVisible = true;
            Title = AppResources.past_notification_list;
            mWatch = aWatch;
        }

        void InitLayout()
        {
            // Pruning happens before reading, so entries older than the threshold never reach the
            // list.
            var threshold = CreateThreshold(mWatch);
            AppSettings.Instance.RemoveOldDAHistory(mWatch.Identifier, threshold);
            var list = AppSettings.Instance.GetDAHistoryList(mWatch.Identifier);

            // With zero entries the page shows the notice plus a centered message instead of rows.
            if (list.Count > 0)
            {
                Content = CreateLayout(list);
            }
            else
            {
                Content = CreateNoListLayout();
            }
        }

        ScrollView CreateLayout(List<AppSettings.DAHistoryInfo> list)
        {
            var theme = App.Model.AppTheme();

            var noticeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                Style = SettingsStyle.DescriptionTextStyle(),
                Margin = new Thickness(15, 45, 15, 20),
                Text = AppResources.notice_within_the_past_month,
                LineSpacingExtra = 3,
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
            };

            var listStack = CreateListItem(list);

            // An empty 30-unit-high box that leaves space below the last row when the list is
            // scrolled to the end.
            var footerStack = new BoxView
            {
                HeightRequest = 30,
            };

            var stack = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    noticeLabel,
                    listStack,
                    footerStack,
                }
            };

            return new ScrollView
            {
                Content = stack,
            };
        }

        /// <summary>
        /// Uses the same description label as CreateLayout, followed by a centered message in place
        /// of the rows.
        /// </summary>
        ScrollView CreateNoListLayout()
        {
            var theme = App.Model.AppTheme();

            var noticeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                Style = SettingsStyle.DescriptionTextStyle(),
                Margin = new Thickness(15, 45, 15, 20),
                Text = AppResources.notice_within_the_past_month,
                LineSpacingExtra = 3,
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
            };

            var warningLabel = new DordarioLabel
            {
                Margin = new Thickness(15, 30, 15, 30),
                Text = AppResources.there_is_no_notice,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };

            var stack = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    noticeLabel,
                    warningLabel,
                }
            };

            return new ScrollView
            {
                Content = stack,
            };
        }

        /// <summary>
        /// The threshold is one month before the current time of the watch's city, not the phone's
        /// clock. App.Model.IsConnected decides which concrete watch type is read: ConnectingWatch
        /// when connected, RegisteredWatch otherwise. AddMonths clamps to the last valid day, so
        /// the 31st goes back to the 30th when the prior month has 30 days.
        /// </summary>
        DateTime CreateThreshold(IWatch aWatch)
        {
            if (App.Model.IsConnected)
            {
                var connectingWatch = aWatch as ConnectingWatch;
                return connectingWatch.HTCity.CityTimeInfo.DateTime.AddMonths(-1);
            }
            else
            {
                var registeredWatch = aWatch as RegisteredWatch;
                return registeredWatch.HTCity.CityTimeInfo.DateTime.AddMonths(-1);
            }
        }

        /// <summary>
        /// Interleaves rows with separators: plain separators at the very top and bottom, styled
        /// line separators between rows. With three items the children are plain, button 1, styled,
        /// button 2, styled, button 3, plain, and the automation ids run 1, 2, 3.
        /// </summary>
        StackLayout CreateListItem(List<AppSettings.DAHistoryInfo> sourceItems)
        {
            var listStack = new StackLayout
            {
                Spacing = 0
            };

            if (sourceItems != null && sourceItems.Count > 0)
            {
                // A single item is both first and last, so it is handled separately to get plain
                // separators on both sides.
                if (sourceItems.Count == 1)
                {
                    listStack.Children.Add(new DordarioSeparator());
                    listStack.Children.Add(CreateButton(sourceItems[0], 1));
                    listStack.Children.Add(new DordarioSeparator());
                }
                else
                {
                    int autoMationId = 1;
                    var beforeSourceListItem = sourceItems[0];
                    var endSourceListItem = sourceItems[sourceItems.Count - 1];

                    foreach (var sourceListItem in sourceItems)
                    {
                        // First and last are recognised by comparing each element with the stored
                        // first and last entries, and the first-item check is made before the
                        // last-item check.
                        if (sourceListItem == beforeSourceListItem)
                        {
                            listStack.Children.Add(new DordarioSeparator());
                            listStack.Children.Add(CreateButton(sourceListItem, autoMationId));
                            listStack.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });
                            autoMationId++;
                        }
                        else if (sourceListItem == endSourceListItem)
                        {
                            // The id counter is not advanced after the last row because no row
                            // follows it.
                            listStack.Children.Add(CreateButton(sourceListItem, autoMationId));
                            listStack.Children.Add(new DordarioSeparator());
                        }
                        else
                        {
                            listStack.Children.Add(CreateButton(sourceListItem, autoMationId));
                            listStack.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });
                            autoMationId++;
                        }
                    }
                }
            }

            return listStack;
        }

        /// <summary>
        /// Builds one row: a date/time line above a title, a disclosure arrow at the right, and a
        /// tap handler that opens the detail page for the entry's type.
        /// </summary>
        DordarioSettingLineButton CreateButton(AppSettings.DAHistoryInfo info, int aAutoMationID)
        {
            var theme = App.Model.AppTheme();
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();

            var dateTimeLabel = new DordarioLabel
            {
                FontSize = 10,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                Text = CreateDataTime(info.DateTime),
            };

            var titleLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_" + aAutoMationID,
                FontSize = 13,
                Text = CreateTitle(info.Type),
                LineSpacingExtra = 3,
            };

            var arrowImage = new DordarioImage
            {
                Source = "cmn_cell_disclosure_indicator",
            };

            var labelLayout = new AbsoluteLayout();
            // The label width is the content area width minus 50; with a width of 375 the labels
            // get 325.
            var flenth = App.Model.Navigation.ContentsArea.Width - 15 - 5 - 15 - 15;
            // GetHeight2 measures each label at that width, so the title can start 7 units below
            // the measured date line.
            var labelLayoutFlenthDt = utils.GetHeight2(dateTimeLabel, flenth);
            AbsoluteLayout.SetLayoutBounds(dateTimeLabel, new Rectangle(15, 10.5, flenth, labelLayoutFlenthDt));
            labelLayout.Children.Add(dateTimeLabel);
            var yp = 10.5 + labelLayoutFlenthDt + 7;
            var labelLayoutFlenthTl = utils.GetHeight2(titleLabel, flenth);
            AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(15, yp, flenth, labelLayoutFlenthTl));
            labelLayout.Children.Add(titleLabel);
            AbsoluteLayout.SetLayoutFlags(arrowImage, AbsoluteLayoutFlags.YProportional);
            // With YProportional, a y of 0.5 centres the arrow vertically, while x stays absolute
            // at 30 in from the right edge with a 15 by 12 size.
            AbsoluteLayout.SetLayoutBounds(arrowImage, new Rectangle(App.Model.Navigation.ContentsArea.Width - 15 - 15, 0.5, 15, 12));
            labelLayout.Children.Add(arrowImage);

            // The total height is 28 plus both measured label heights, so heights of 12 and 16
            // give 56; a proportional width of 1 makes the layout span the full row.
            var layoutHeigth = 10.5 + labelLayoutFlenthDt + 7 + labelLayoutFlenthTl + 10.5;
            AbsoluteLayout.SetLayoutFlags(labelLayout, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(labelLayout, new Rectangle(0, 0, 1, layoutHeigth));

            var button = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_" + aAutoMationID.ToString(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    labelLayout
                },
            };

            // Types without a case get no click handler, so their rows do nothing when tapped.
            switch (info.Type)
            {
                case AppSettings.DAHistory.DisplayType.LackOfCharge:
                    button.Clicked += (sender, e) =>
                    {
                        // The bar is hidden before the push; OnAppearingStarted sets its opacity
                        // back to 1 when this page returns.
                        NavigationBar.Opacity = 0;
                        var page = new DAChargingPage(Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
                        Navigation.Push(page);
                    };
                    break;
                case AppSettings.DAHistory.DisplayType.PossibilityOfBatteryDeterioration:
                    button.Clicked += (sender, e) =>
                    {
                        NavigationBar.Opacity = 0;
                        // The support page receives true for battery deterioration here and false
                        // for solar cell deterioration below.
                        var page = new DAContactSupportPage(true, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
                        Navigation.Push(page);
                    };
                    break;
                case AppSettings.DAHistory.DisplayType.PossibilityOfSolarCellDeterioration:
                    button.Clicked += (sender, e) =>
                    {
                        NavigationBar.Opacity = 0;
                        var page = new DAContactSupportPage(false, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
                        Navigation.Push(page);
                    };
                    break;
                case AppSettings.DAHistory.DisplayType.PossibilityOfMagneticInfluence:
                    button.Clicked += (sender, e) =>
                    {
                        NavigationBar.Opacity = 0;
                        var page = new DAMagneticEnvironmentPage(mWatch, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
                        Navigation.Push(page);
                    };
                    break;
            }

            return button;
        }

        /// <summary>
        /// Maps the type to its localised title; any value without a case yields an empty string.
        /// </summary>
        string CreateTitle(AppSettings.DAHistory.DisplayType type)
        {
            switch (type)
            {
                case AppSettings.DAHistory.DisplayType.LackOfCharge:
                    return AppResources.lack_of_charge;
                case AppSettings.DAHistory.DisplayType.PossibilityOfBatteryDeterioration:
                    return AppResources.possibility_of_battery_deterioration;
                case AppSettings.DAHistory.DisplayType.PossibilityOfSolarCellDeterioration:
                    return AppResources.possibility_of_solar_cell_deterioration;
                case AppSettings.DAHistory.DisplayType.PossibilityOfMagneticInfluence:
                    return AppResources.possibility_of_magnetic_influence;
            }

            return "";
        }

        /// <summary>
        /// Formats as four-digit year, month and day separated by slashes, then 24-hour hours and
        /// minutes; the invariant culture keeps the slash and colon fixed whatever the device
        /// locale.
        /// </summary>
        string CreateDataTime(DateTime dateTime)
        {
            var culture = CultureInfo.InvariantCulture;
            var text = dateTime.ToString("yyyy/MM/dd HH:mm", culture);
            return text;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            NavigationBar.Opacity = 1;
            Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
            // Because Content was cleared on disappearing, rebuilding here prunes and rereads the
            // history each time the page is shown.
            InitLayout();
        }

        protected override void OnDisappearingFinished()
        {
            // Releases the built view tree; InitLayout recreates it on the next appearance.
            Content = null;

            base.OnDisappearingFinished();
        }
    }
}
