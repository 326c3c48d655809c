/*
 * Lets the user pick a city from a list grouped by first letter or from a flat list filtered by
 * search, and passes the choice back to the page that opened it. The model supplies the sorted
 * cities, and MakeListData groups them into sections for the main list. Typing in the navigation
 * bar's search box swaps in a second list that is filled from the model's SearchCities. Both lists
 * share one position below a fixed header 44 high, and only one of them is visible at a time. A
 * tap stores the city in the caller's SelectedCity and pops the page, while the back button stores
 * null instead.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyraZo;
using DORDARIO_UI_Kit;
using System;
using Xamarin.Forms;

namespace EvtaBex
{
    class WorldTimeCityListPage : GarrezoAppPage
    {
        /// <summary>
        /// A list group: the collection holds the section's cities, and Title is the heading that
        /// the section-cell template binds to.
        /// </summary>
        class CitySection : ObservableCollection<City>, IDordarioListViewSection
        {
            public string Title { get; private set;}

            public CitySection(string aTitle)
            {
                Title = aTitle;
            }
        }

        /*
         フィールド定義
         */

        readonly WorldTimeCityListPageModel mModel = new WorldTimeCityListPageModel();

        /// <summary>
        /// Used only when it is a WorldtimePage; callers of any other type receive no selection.
        /// </summary>
        GarrezoAppPage mCallerPage = null;

        /// <summary>
        /// Guards the one-time search bar setup so that it is not repeated each time the page
        /// appears again.
        /// </summary>
        bool mInitSearchbar = false;

        /// <summary>
        /// The grouped full list and the flat list of search results; both are set in
        /// MakeDefaultView and cleared in DisposeView.
        /// </summary>
        DordarioListView mListView;
        DordarioListView mSearchView;

        protected override string ScreenNameForAnalytics 
        { 
            get { return EvtaBex.Resx.ScreenNameResources.sr_worldtime_city_search; } 
        }

        /*
         コンストラクタ
         */
        public WorldTimeCityListPage( GarrezoAppPage aCaller)
        {
            //ナビゲーションバーを設定する
            StatusBarBackgroundVisible = true;
            mCallerPage = aCaller;
            //View生成
            Content = MakeDefaultView();
        }
        /// <summary>
        /// Content is detached first, then the list handlers are removed and the references
        /// cleared, and the base class finishes disposal.
        /// </summary>
        public override void Dispose()
        {
            Content = null;
            DisposeView();
            base.Dispose();
        }

        /*
         イベント
         */
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            if (!mInitSearchbar)
            {
                //メニューバー(検索ボックス)を設定する
                NavigationBar.IsVisibleSearchBar = true;
                NavigationBar.EditableSearchBar = true;
                NavigationBar.Placeholder = Resx.AppResources.search_city;
                NavigationBar.IsVisibleSearchBarCancel = false;

                mInitSearchbar = true;
            }


            // The text handler is attached on every appearance, outside the one-time block, and
            // removed in OnDisappearingFinished, so each appear/disappear pair leaves one
            // subscription.
            NavigationBar.SearchBarTextChanged += SearchBox_TextChanged;
        }
        protected override void OnDisappearingFinished()
        {
            NavigationBar.SearchBarTextChanged -= SearchBox_TextChanged;
            base.OnDisappearingFinished();
        }
        /// <summary>
        /// Sets the caller's SelectedCity to null before the base back handling runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var neighbour = mCallerPage as WorldtimePage;
            if (null!=neighbour)
            {
                neighbour.SelectedCity = null;
            }

            return base.OnBackButtonPressed();
        }
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }

        //検索ボックス文字列入力完了
        private void SearchBox_TextChanged(object aSender, TextChangedEventArgs aArg)
        {
            var searchQuery = aArg.NewTextValue;

            // An empty query rebuilds the grouped list from the full city list and shows it; any
            // other text fills the search list from SearchCities and hides the grouped list.
            if (searchQuery.Length <= 0)
            {
                // A new grouped collection is built on each clear instead of reusing the previous
                // one.
                mListView.ItemsSource = MakeListData(mModel.Cities);
                mSearchView.IsVisible = false;
                mListView.IsVisible = true;
            }
            else
            {
                var searchDatas = mModel.SearchCities(searchQuery);

                mSearchView.ItemsSource = searchDatas;
                mListView.IsVisible = false;
                mSearchView.IsVisible = true;
            }
        }


        AbsoluteLayout MakeDefaultView()
        {
            var texCel = new DordarioTextCell();
            var sectionCell = new DordarioSectionCell();
            var theme = App.Model.AppTheme();
            // The lists fill the content area below the header, which is 44 high, so their height
            // is the area height minus 44.
            var listViewHeight = App.Model.Navigation.ContentsArea.Height - 44;

            var labelCityAtHeader = new DordarioLabel() {
                AutomationId = "ATLable_LegendCity",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 0, 0, 0),
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 13,
                TextColor = theme.GetTextColor(AppTheme.COLOR_WORLD_CELL_TEXT),
                Text = Resx.AppResources.city_en,
            };
            var labelCountryAtHeader = new DordarioLabel() {
                AutomationId = "ATLable_LegendCountry",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 0, 0, 0),
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(AppTheme.COLOR_WORLD_CELL_SUBTEXT),
                Text = Resx.AppResources.country_region_en,
            };
            var headerSeparator = new DordarioSeparator() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
            };

            // The header stacks the city and country legends over a separator at a fixed height of
            // 44, which matches the lists' top offset.
            var rowHeader = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HeightRequest = 44,
                Spacing = 0,
                Children = {
                  labelCityAtHeader,
                  labelCountryAtHeader,
                  headerSeparator
                }
            };
            AbsoluteLayout.SetLayoutFlags(rowHeader, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(rowHeader, new Rectangle(0, 0, 1, 44));
            
            // Rows of the full list bind title and detail to each City's CityName and CountryName,
            // with a fixed cell height of 44.
            var cellTemplate = new DataTemplate(typeof(DordarioTextCell));
            cellTemplate.SetBinding(DordarioCell.TitleProperty, "CityName");
            cellTemplate.SetBinding(DordarioCell.DetailProperty, "CountryName");
            cellTemplate.SetValue(DordarioCell.CellHeightProperty, 44);
            cellTemplate.SetValue(DordarioCell.TitleFontSizeProperty, (int)13);
            cellTemplate.SetValue(DordarioCell.TitleColorProperty, theme.GetTextColor(AppTheme.COLOR_WORLD_CELL_TEXT));
            cellTemplate.SetValue(DordarioCell.DetailFontSizeProperty, (int)12);
            cellTemplate.SetValue(DordarioCell.DetailColorProperty, theme.GetTextColor(AppTheme.COLOR_WORLD_CELL_SUBTEXT));
            cellTemplate.SetValue(DordarioCell.SeparatorColorProperty, theme.GetBackgroundColor(DordarioSeparator.ThemeKey));

            // Section headers bind to CitySection.Title and are 25 high.
            var sectionCellTemplate = new DataTemplate(typeof(DordarioSectionCell));
            sectionCellTemplate.SetBinding(DordarioCell.TitleProperty, "Title");
            sectionCellTemplate.SetValue(DordarioCell.CellHeightProperty, 25);
            sectionCellTemplate.SetValue(DordarioCell.TitleFontSizeProperty, (int)14);
            sectionCellTemplate.SetValue(DordarioCell.TitleColorProperty, theme.GetTextColor(AppTheme.COLOR_WORLD_GROUP_TITLE));
            sectionCellTemplate.SetValue(DordarioCell.CellBackgroundColorProperty, theme.GetBackgroundColor(AppTheme.COLOR_WORLD_GROUP_TITLE));
            
            //デフォルトリスト生成
            mListView = new DordarioListView
            {
                AutomationId = "ATList_Grouped",
                HasUnevenRows = true,
                IndexColor = theme.GetTextColor(AppTheme.COLOR_WORLD_LIST_INDEX),
                IsGroupingEnabled = true,
                GroupHeaderTemplate = sectionCellTemplate,
                ItemTemplate = cellTemplate,
                ItemsSource = MakeListData( mModel.Cities ),
            };
            // The width follows the parent, while y and height are absolute: the top is at 44 and
            // the height comes from listViewHeight.
            AbsoluteLayout.SetLayoutFlags(mListView, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mListView, new Rectangle(0, 44, 1, listViewHeight));

            mListView.ItemTapped += ListView_ItemTapped;
            mListView.Scrolling += ListView_Scrolling;

            // The search template sets no cell height; the search list's RowHeight of 44 gives its
            // rows the same height instead.
            var searchTemplate = new DataTemplate(typeof(DordarioTextCell));
            searchTemplate.SetBinding(DordarioCell.TitleProperty, "CityName");
            searchTemplate.SetBinding(DordarioCell.DetailProperty, "CountryName");
            searchTemplate.SetValue(DordarioCell.TitleFontSizeProperty, (int)13);
            searchTemplate.SetValue(DordarioCell.TitleColorProperty, theme.GetTextColor(AppTheme.COLOR_WORLD_CELL_TEXT));
            searchTemplate.SetValue(DordarioCell.DetailFontSizeProperty, (int)12);
            searchTemplate.SetValue(DordarioCell.DetailColorProperty, theme.GetTextColor(AppTheme.COLOR_WORLD_CELL_SUBTEXT));
            searchTemplate.SetValue(DordarioCell.SeparatorColorProperty, theme.GetBackgroundColor(DordarioSeparator.ThemeKey));

            // Starts hidden; SearchBox_TextChanged switches visibility between the two lists.
            mSearchView = new DordarioListView
            {
                AutomationId = "ATList_Filtered",
                RowHeight = 44,
                ItemTemplate = searchTemplate,
                IsVisible = false,
            };
            AbsoluteLayout.SetLayoutFlags(mSearchView, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mSearchView, new Rectangle(0, 44, 1, listViewHeight));

            // Both lists share the same tap and scroll handlers, so selection and keyboard
            // dismissal work the same way in either list.
            mSearchView.ItemTapped += ListView_ItemTapped;
            mSearchView.Scrolling += ListView_Scrolling;

            //ページコンテンツ
            var contentPageview = new AbsoluteLayout
            {
                Children = {
                    rowHeader,
                    mListView,
                    mSearchView,
                }
            };
            AbsoluteLayout.SetLayoutFlags(contentPageview, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(contentPageview, new Rectangle(0, 0, 1, 1));

            return contentPageview;
        }
        //リスト用リストデータ取得
        ObservableCollection<CitySection> MakeListData(List<City> aCities)
        {
            // Groups cities into sections by the first character of CityName and relies on the
            // input already being sorted, so that equal initials are adjacent. A section is closed
            // and a new one started whenever a city's initial differs from the current Title, and
            // the empty-titled starting section is dropped because it holds no cities. For Berlin,
            // Boston, Cairo this gives B with two cities and C with one; an empty list gives an
            // empty collection.
            var result = new ObservableCollection<CitySection>();
            var section = new CitySection("");

            foreach (var city in aCities)
            {
                if (section.Title != city.CityName.Substring(0, 1))
                {
                    if (section.Count > 0)
                    {
                        result.Add(section);
                    }
                    //固有の City ID を持つ場合、頭文字を # とする
                    var label = city.CityName.Substring(0, 1);
                    // When the heading becomes #, the section's Title is #, so the next city's
                    // initial is compared against # and not against its letter.
                    if (city.CityNo == 0)
                    {
                        label = "#";
                    }
                    section = new CitySection(label);
                }
                section.Add(city);
            }
            // Adds the last open section, which the loop never closes.
            if (section.Count > 0)
            {
                result.Add(section);
            }
            return result;
        }
        /// <summary>
        /// The tapped item is cast to City, and a caller that is not a WorldtimePage gets nothing.
        /// The page is popped in every case.
        /// </summary>
        void ListView_ItemTapped(object aSender, ItemTappedEventArgs aArg)
        {
            var neighbour = mCallerPage as WorldtimePage;
            if( null!= neighbour )
            {
                neighbour.SelectedCity = aArg.Item as City;
            }
            Navigation.Pop();
        }
        void ListView_Scrolling(object aSender, EventArgs aArg)
        {
            //入力中の検索窓のキーボードを閉じる
            UnfocusControl(NavigationBar);
        }

        /// <summary>
        /// Unsubscribes both lists and clears the fields; a second call finds them null and does
        /// nothing.
        /// </summary>
        void DisposeView()
        {
            if (null != mListView)
            {
                mListView.ItemTapped -= ListView_ItemTapped;
                mListView.Scrolling -= ListView_Scrolling;
                mListView = null;
            }

            if (null != mSearchView)
            {
                mSearchView.ItemTapped -= ListView_ItemTapped;
                mSearchView.Scrolling -= ListView_Scrolling;
                mSearchView = null;
            }
        }

    }//class
}//namespace
