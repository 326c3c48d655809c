/*
 * Shows one watch's display data as a scrollable column of two-line labels, with the title line
 * above the contents. The layout is built once in the constructor from the watch passed in. If
 * DisplayDataList is null, a fixed "no data." row between spacers is shown instead. A non-null but
 * empty list still goes through CreateList and yields only the spacers and one separator. The
 * appearance overrides only call their base, so the content is neither rebuilt nor cleared when
 * the page reappears.
 */
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using static EvtaBex.Resx.AppResources;

namespace EvtaBex
{
    class CasioMenuWatchDataDetailsPage : GarrezoAppPage
    {
        /// <summary>
        /// Kept alongside the title, but InitLayout works from the constructor argument rather than
        /// this field.
        /// </summary>
        private RegisteredWatch mRegisteredWatch;

        public CasioMenuWatchDataDetailsPage(RegisteredWatch aRegisteredWatch) : base()
        {
            Title = aRegisteredWatch.NickName;
            mRegisteredWatch = aRegisteredWatch;
            StatusBarBackgroundVisible = true;

            InitLayout(aRegisteredWatch);
        }

        private void InitLayout(RegisteredWatch aWatch)
        {


            // Only null selects the no-data view; an empty list still takes the CreateList path.
            if (aWatch.DisplayDataList != null)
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

        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }

        private ScrollView CreateList(RegisteredWatch aWatch)
        {
            IDordarioTheme theme = App.Model.AppTheme();

            List<WatchDisplayData> dList = aWatch.DisplayDataList;

            // Spacing is left at its default here, unlike the outer layout, which sets it to 0.
            StackLayout middleList = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };


            // A separator follows each entry. Together with the separator placed before
            // middleList, this leaves every row framed above and below.
            foreach (var displayData in dList)
            {
                middleList.Children.Add(CreateData(displayData));
                middleList.Children.Add(new DordarioSeparator());
            }

            // The 35 and 30 spacer heights match CreateNoList, so both states share the same top
            // and bottom padding.
            StackLayout c = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
                    new BoxView(){ HeightRequest = 35},
                    new DordarioSeparator(),
                    middleList,
                    new BoxView(){ HeightRequest = 30},
                }
            };

            var scroll = new ScrollView()
            {
                Content = c
            };

            return scroll;
        }

        private DordarioLabel CreateData(WatchDisplayData aData)
        {
            DordarioLabel nf = new DordarioLabel
            {
                FontSize = 11,
                VerticalTextAlignment = TextAlignment.Center,
                Text = aData.Title + "\r\n" + aData.Contents,
                Margin = new Thickness(15, 5, 15, 5)
            };

            return nf;
        }

        private StackLayout CreateNoList()
        {
            StackLayout noListData = new StackLayout
            {
                Spacing = 0,
                Children = {
                        new BoxView(){ HeightRequest = 35},
                        new DordarioSeparator(),
                        new DordarioLabel
                        {
                            HeightRequest = 45,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = "no data.",
                        },
                        new DordarioSeparator(),
                        new BoxView(){ HeightRequest = 30},
                },
            };

            return noListData;
        }
    }
}
