/*
 * Lists the registered watches as tappable rows, each showing the nickname and an indicator image.
 * Tapping a row pushes a data details page for that watch. As on the battery logs page, rows are
 * rebuilt from BLEManager.Instance.RegisteredWatches in OnAppearingStarted and the content is
 * cleared in OnDisappearingFinished. Each row's click handler captures the watch it was built for,
 * so rows act independently of the field.
 */
using System.Collections.Generic;
using System.Linq;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using static EvtaBex.Resx.AppResources;

namespace EvtaBex
{
    class CasioMenuWatchDataPage : GarrezoAppPage
    {
        /// <summary>
        /// Reassigned on each appearance and used only to build the rows.
        /// </summary>
        private List<RegisteredWatch> mRegisteredWatches;
        public CasioMenuWatchDataPage() : base()
        {
            Title = "Watch Data";
            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            IDordarioTheme theme = App.Model.AppTheme();

            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;

            StackLayout mainStackLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                Children =
                    {
                        new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() }
                    }
            };

            // With watches present, each row brings its own leading separator and one closing
            // separator ends the list. With none, a centred message sits between two separators.
            if (mRegisteredWatches.Count > 0)
            {
                foreach (var registeredWatch in mRegisteredWatches)
                {
                    mainStackLayout.Children.Add(CreateLineLayout(registeredWatch));
                }

                mainStackLayout.Children.Add(new DordarioSeparator());
            }
            else
            {
                mainStackLayout.Children.Add(new DordarioSeparator());

                DordarioLabel noTextLabel = new DordarioLabel
                {
                    BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    HeightRequest = 100,
                    WidthRequest = App.Model.Navigation.ContentsArea.Width,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Text = no_watch_is_currently_registered
                };

                mainStackLayout.Children.Add(noTextLabel);
                mainStackLayout.Children.Add(new DordarioSeparator());
            }

            ScrollView accountSettingScrollView = new ScrollView
            {
                Content = mainStackLayout,
            };

            Content = accountSettingScrollView;
        }

        /// <summary>
        /// Wraps the button in a vertical stack with a separator above, which keeps adjacent rows
        /// visually divided.
        /// </summary>
        public StackLayout CreateLineLayout(RegisteredWatch aRegisteredWatch)
        {
            StackLayout lineLayout;
            {

                lineLayout = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new DordarioSeparator(),
                        CreateLineButton(aRegisteredWatch),
                    }
                };
            }

            return lineLayout;
        }

        public DordarioSettingLineButton CreateLineButton(RegisteredWatch aRegisteredWatch)
        {
            // A horizontal stack places the nickname on the left and the indicator image after it.
            var contentLayout = new StackLayout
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
            // Flags All with bounds (0, 0, 1, 1) make x, y, width and height proportional, so the
            // content fills its parent. This takes effect when the parent arranges children as an
            // AbsoluteLayout.
            AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(contentLayout, new Rectangle(0, 0, 1, 1));

            var lineButton = new DordarioSettingLineButton
            {
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    contentLayout
                }
            };

            // The lambda captures aRegisteredWatch, so each row opens its own watch. A new details
            // page is created on every tap, and because it builds its layout in its constructor,
            // it shows the watch's DisplayDataList as it is at tap time.
            lineButton.Clicked += (s, a) =>
                                  {

                                     var page = new CasioMenuWatchDataDetailsPage(aRegisteredWatch);
                                      Navigation.Push(page);
                                  };

            return lineButton;
        }


        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Drops the view tree while the page is hidden; OnAppearingStarted rebuilds it on
            // return.
            Content = null;
        }

        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
