/*
 * Lists the Google Analytics records stored on one RegisteredWatch. The constructor builds the
 * content once. When the watch's GoogleAnalyticsData is non-null, CreateList turns each record
 * into a two-line label followed by a separator inside a scroll view. Otherwise CreateNoList shows
 * a single "no data." row between separators. The appearing and disappearing overrides only call
 * the base, so this content stays for the page's whole lifetime.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Realms;
using Xamarin.Forms;

using EvtaBex.Resx;
using AdobeAnalytics;

namespace EvtaBex
{
    // Google Analytics画面
    internal class DordarioMenuGoogleAnalyticsLogsDetailsPage : GarrezoAppPage
    {
        private RegisteredWatch mRegisteredWatch;

        public DordarioMenuGoogleAnalyticsLogsDetailsPage (RegisteredWatch aRegisteredWatch)
        {
            // Page Title
            Title = aRegisteredWatch.NickName;
            mRegisteredWatch = aRegisteredWatch;

            StatusBarBackgroundVisible = true;

            // The layout is built in the constructor rather than on appearing, so it reflects the
            // watch's data at the moment the page is created.
            InitLayout(aRegisteredWatch);
        }

        private void InitLayout(RegisteredWatch aWatch)
        {
            // Only null selects the empty view. A non-null but empty collection goes to CreateList
            // and yields just the two spacer boxes and the top separator.
            if (aWatch.GoogleAnalyticsData != null)
            {
                Content = CreateList(aWatch);
            }
            else
            {
                Content = CreateNoList();
            }
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
        }

        //==============================
        // Layout Verification
        //==============================
        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }



        ScrollView CreateList(RegisteredWatch aWatch)
        {
            var theme = App.Model.AppTheme();

            var googleAnalyticsDataList = aWatch.GoogleAnalyticsData;

            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Each record adds two children, a label and then a separator. For example, three
            // records give six rows, and the last separator closes the list.
            foreach (var googleAnalytics in googleAnalyticsDataList)
            {
                stack.Children.Add(CreateData(googleAnalytics));
                stack.Children.Add(new DordarioSeparator());
            }


            return new ScrollView
            {
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Children =
                    {
                        new BoxView{ HeightRequest = 35,},

                        new DordarioSeparator(),
                        stack,

                        new BoxView{ HeightRequest = 30,},
                    }
                }
            };
        }

        DordarioLabel CreateData (IGoogleAnalyticsOneData aData)
        {
            // Title and Contents are joined with CRLF so the label shows them on two lines. A null
            // part is interpolated as empty text.
            var label = new DordarioLabel{
                Margin = new Thickness(15, 5, 15, 5),
                Text = $"{aData.Title}\r\n{aData.Contents}",
                FontSize = 11,
                LineSpacingExtra = 3
            };

            return label;
        }

        /// <summary>
        /// Fallback used only when GoogleAnalyticsData is null: a 30-unit spacer, then a 45-unit
        /// centred text row framed by separators.
        /// </summary>
        StackLayout CreateNoList()
        {
            var stack = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new BoxView
                    {
                        HeightRequest = 30,
                    },
                    new DordarioSeparator(),
                    new DordarioLabel
                    {
                        HeightRequest = 45,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = $"no data.",
                    },
                    new DordarioSeparator(),
                }
            };

            return stack;
        }
    }
}
