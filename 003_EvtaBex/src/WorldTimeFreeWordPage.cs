/*
 * A city-picker page that opens with every city in a grouped list, with one section per leading
 * character, under a fixed 44-unit legend row. Text typed into the navigation bar's search field
 * switches to a second, flat list filled by the model's search. Clearing the field switches back
 * to the grouped list. Tapping a city in either list stores it as the calling WorldtimePage's
 * SelectedCity and pops the page. Back or cancel clears that value and pops the page. Search bar
 * handlers are attached when the page starts appearing and detached when it finishes disappearing.
 */
using SyraZo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	class WorldTimeFreeWordPage : GarrezoAppPage
	{
		protected override string ScreenNameForAnalytics
		{
			get { return Resx.ScreenNameResources.sr_worldtime_city_search; }
		}

		readonly WorldTimeCityListPageModel mModel = new WorldTimeCityListPageModel();

		GarrezoAppPage mCallerPage;
		/// <summary>
		/// Becomes true after the first appearance, so the search bar is configured only once even
		/// when the page appears again.
		/// </summary>
		bool mInitSearchbar;

		DordarioListView mListView;
		DordarioListView mSearchView;

		public WorldTimeFreeWordPage(GarrezoAppPage aCaller)
		{
			// ステータスバー背景を常に表示する
			StatusBarBackgroundVisible = true;
			// コールページ
			mCallerPage = aCaller;
			// レイアウト作成
			Content = MakeDefaultView();
		}

		public override void Dispose()
		{
			// The content is detached before the list handlers are removed and the list references
			// are dropped.
			Content = null;
			DisposeView();
			base.Dispose();
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();
			if (!mInitSearchbar)
			{
				// 検索バーが入ったNavigationBarにする
				NavigationBar.IsVisibleSearchBar = true;
				NavigationBar.EditableSearchBar = true;
				NavigationBar.Placeholder = Resx.AppResources.search_city;
				// 初期化済みにする
				mInitSearchbar = true;
			}
			// Paired with the removals in OnDisappearingFinished, so one appear/disappear cycle
			// adds each handler once and then removes it.
			NavigationBar.SearchBarTextChanged += SearchBox_TextChanged;
			NavigationBar.RightButtonTapped += CancelButton_ButtonTapped;
		}

		protected override void OnAppearingFinished()
		{
			base.OnAppearingFinished();
			// Focus is given to the search field only after the appearing transition has finished.
			NavigationBar.SearchBarFocus();
		}


		protected override void OnDisappearingFinished()
		{
			NavigationBar.SearchBarTextChanged -= SearchBox_TextChanged;
			NavigationBar.RightButtonTapped -= CancelButton_ButtonTapped;
			base.OnDisappearingFinished();
		}

		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed();
			// Setting SelectedCity to null tells a WorldtimePage caller that no city was picked;
			// any other caller is just popped.
			WorldtimePage wtPage = mCallerPage as WorldtimePage;
			if (wtPage != null)
			{
				wtPage.SelectedCity = null;
			}
			Navigation.Pop(true, PageFadeOutAnimation);
			// Returning true marks the back press as handled here.
			return true;
		}

		public override bool VerifyLayoutCompletion()
		{
			return VerifyStackLayoutCompletion();
		}

		void CancelButton_ButtonTapped(object aSender, EventArgs aArg)
		{
			// The cancel button takes the same path as the back button, including clearing the
			// caller's selection.
			OnBackButtonPressed();
		}

		void SearchBox_TextChanged(object aSender, TextChangedEventArgs aArg)
		{
			string text = aArg.NewTextValue;
			// Empty text rebuilds the grouped sections from the model's full list each time and
			// shows that list instead of the search list.
			if (text.Length <= 0)
			{
				// 文字列が無かったら、全件リストを表示する
				mListView.ItemsSource = MakeListData(mModel.Cities);
				mSearchView.IsVisible = false;
				mListView.IsVisible = true;
			}
			else
			{
				// 文字列が入ったら検索
				List<City> cities = mModel.SearchCities(text);
				// The search list shows an ungrouped result. The grouped list is hidden but keeps
				// its last data.
				mSearchView.ItemsSource = cities;
				mListView.IsVisible = false;
				mSearchView.IsVisible = true;
			}
		}

		AbsoluteLayout MakeDefaultView()
		{
			DordarioTextCell cityCell = new DordarioTextCell();
			DordarioSectionCell casioSectionCell = new DordarioSectionCell();

			// テーマ
			IDordarioTheme casioTheme = App.Model.AppTheme();

			// サーチバー以降の高さ
			double listHeight = App.Model.Navigation.ContentsArea.Height - 44;

			// 説明文
			DordarioLabel labelCity = new DordarioLabel
            {
                AutomationId = "ATLable_LegendCity",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(15, 0, 0, 0),
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				DesignFont = casioTheme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
				FontSize = 13,
				TextColor = casioTheme.GetTextColor(AppTheme.COLOR_WORLD_CELL_TEXT),
				Text = Resx.AppResources.city_en
			};
			DordarioLabel labelCountry = new DordarioLabel
            {
                AutomationId = "ATLable_LegendCountry",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(15, 0, 0, 0),
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				DesignFont = casioTheme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
				FontSize = 12,
				TextColor = casioTheme.GetTextColor(AppTheme.COLOR_WORLD_CELL_SUBTEXT),
				Text = Resx.AppResources.country_region_en
			};
			// 区切り線
			DordarioSeparator sep = new DordarioSeparator
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};
			StackLayout labelStackLayout = new StackLayout
			{
				HeightRequest = 44,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Children =
				{
					labelCity,
					labelCountry,
					sep
				}
			};
			AbsoluteLayout.SetLayoutFlags(labelStackLayout, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(labelStackLayout, new Rectangle(0, 0, 1, 44));

			// Cell 
			DataTemplate cityItemTemplate = new DataTemplate(typeof(DordarioTextCell));
			cityItemTemplate.SetBinding(DordarioTextCell.TitleProperty, "CityName");
			cityItemTemplate.SetBinding(DordarioTextCell.DetailProperty, "CountryName");
			// Rows in the grouped list get their 44-unit height from this template, whereas the
			// search list sets RowHeight 44 on the view.
			cityItemTemplate.SetValue(DordarioTextCell.CellHeightProperty, 44);
			cityItemTemplate.SetValue(DordarioTextCell.TitleFontSizeProperty, 13);
			cityItemTemplate.SetValue(DordarioTextCell.TitleColorProperty, casioTheme.GetTextColor(AppTheme.COLOR_WORLD_CELL_TEXT));
			cityItemTemplate.SetValue(DordarioTextCell.DetailFontSizeProperty, 12);
			cityItemTemplate.SetValue(DordarioTextCell.DetailColorProperty, casioTheme.GetTextColor(AppTheme.COLOR_WORLD_CELL_SUBTEXT));
			cityItemTemplate.SetValue(DordarioTextCell.SeparatorColorProperty, casioTheme.GetBackgroundColor(DordarioSeparator.ThemeKey));

			DataTemplate groupHeaderTemplate = new DataTemplate(typeof(DordarioSectionCell));
			// Section headers bind to Title, which each CitySection built by MakeListData
			// supplies.
			groupHeaderTemplate.SetBinding(DordarioTextCell.TitleProperty, "Title");
			groupHeaderTemplate.SetValue(DordarioTextCell.CellHeightProperty, 25);
			groupHeaderTemplate.SetValue(DordarioTextCell.TitleFontSizeProperty, 14);
			groupHeaderTemplate.SetValue(DordarioTextCell.TitleColorProperty, casioTheme.GetTextColor(AppTheme.COLOR_WORLD_GROUP_TITLE));
			groupHeaderTemplate.SetValue(DordarioTextCell.CellBackgroundColorProperty, casioTheme.GetBackgroundColor(AppTheme.COLOR_WORLD_GROUP_TITLE));

			// 都市探しリスト
			mListView = new DordarioListView
			{
                AutomationId = "ATList_Grouped",
				HasUnevenRows = true,
				IndexColor = casioTheme.GetTextColor(AppTheme.COLOR_WORLD_LIST_INDEX),
				IsGroupingEnabled = true,
				GroupHeaderTemplate = groupHeaderTemplate,
				ItemTemplate = cityItemTemplate,
				ItemsSource = MakeListData(mModel.Cities)
			};
			AbsoluteLayout.SetLayoutFlags(mListView, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mListView, new Rectangle(0, 44, 1, listHeight));
			mListView.ItemTapped += ListView_ItemTapped;
			mListView.Scrolling += ListView_Scrolling;

			// 都市名リスト（キーワード検索）
			DataTemplate cityItemTemplateForSeach = new DataTemplate(typeof(DordarioTextCell));
			cityItemTemplateForSeach.SetBinding(DordarioTextCell.TitleProperty, "CityName");
			cityItemTemplateForSeach.SetBinding(DordarioTextCell.DetailProperty, "CountryName");
			cityItemTemplateForSeach.SetValue(DordarioTextCell.TitleFontSizeProperty, 13);
			cityItemTemplateForSeach.SetValue(DordarioTextCell.TitleColorProperty, casioTheme.GetTextColor(AppTheme.COLOR_WORLD_CELL_TEXT));
			cityItemTemplateForSeach.SetValue(DordarioTextCell.DetailFontSizeProperty, 12);
			cityItemTemplateForSeach.SetValue(DordarioTextCell.DetailColorProperty, casioTheme.GetTextColor(AppTheme.COLOR_WORLD_CELL_SUBTEXT));
			cityItemTemplateForSeach.SetValue(DordarioTextCell.SeparatorColorProperty, casioTheme.GetBackgroundColor(DordarioSeparator.ThemeKey));

			mSearchView = new DordarioListView
			{
                AutomationId = "ATList_Filtered",
				RowHeight = 44,
				ItemTemplate = cityItemTemplateForSeach,
				IsVisible = false
			};

			AbsoluteLayout.SetLayoutFlags(mSearchView, AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mSearchView, new Rectangle(0, 44, 1, listHeight));
			mSearchView.ItemTapped += ListView_ItemTapped;
			mSearchView.Scrolling += ListView_Scrolling;
			// Both lists share one rectangle below the legend; only the IsVisible flags set in
			// SearchBox_TextChanged decide which shows.
			AbsoluteLayout content = new AbsoluteLayout
			{
				Children =
				{
					labelStackLayout,
					mListView,
					mSearchView
				}
			};
			AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, 1, 1));
			return content;
		}

		/// <summary>
		/// Groups the cities into sections by the first character of CityName. For example, Abu
		/// Dhabi, Amsterdam, Berlin gives sections "A" (2 cities) and "B" (1 city). Only
		/// neighbouring cities can share a section, so the sections follow the order of aCities.
		/// </summary>
		ObservableCollection<CitySection> MakeListData(List<City> aCities)
		{
			ObservableCollection<CitySection> citiesWithIndex = new ObservableCollection<CitySection>();
			// The empty title means the first city always opens a new section; this placeholder is
			// never added because its count stays 0.
			CitySection section = new CitySection("");
			foreach(City city in aCities)
			{
				// Each CityName needs at least one character for this Substring call.
				String indexName = city.CityName.Substring(0, 1);
				if (indexName != section.Title)
				{
					if (section.Count > 0)
					{
						citiesWithIndex.Add(section);
					}
					// 都市番号が0なら、そのセクションのタイトルを#としてセットする
					if (city.CityNo == 0)
					{
						// A section opened by a city whose CityNo is 0 is titled "#" instead of
						// its first character.
						indexName = "#";
					}
					section = new CitySection(indexName);
				}
				section.Add(city);
			}

			// The last open section is added here, since no later city closes it in the loop.
			if (section.Count > 0)
			{
				citiesWithIndex.Add(section);
			}
			return citiesWithIndex;
		}

		/// <summary>
		/// One group in the grouped list: the cities that share a leading character, with the
		/// header text in Title.
		/// </summary>
		class CitySection : ObservableCollection<City>, IDordarioListViewSection
		{
			public string Title { get; private set; }
			public CitySection(string aTitle)
			{
				Title = aTitle;
			}
		}

		/// <summary>
		/// Shared by both lists; the tapped item is passed to the caller as a City, then the page
		/// pops.
		/// </summary>
		void ListView_ItemTapped(object aSender, ItemTappedEventArgs aArg)
		{
			City city = aArg.Item as City;
			WorldtimePage wtPage = mCallerPage as WorldtimePage;
			if (wtPage != null)
			{
				wtPage.SelectedCity = city;
			}
			Navigation.Pop(true, PageFadeOutAnimation);
		}

		void ListView_Scrolling(object aSender, EventArgs aArg)
		{
			// Either list scrolling takes focus off the navigation bar and its search field.
			UnfocusControl(NavigationBar);
		}

		/// <summary>
		/// Detaches the tap handlers from both lists and drops the references.
		/// </summary>
		void DisposeView()
		{
			if(mListView != null)
			{
				mListView.ItemTapped -= ListView_ItemTapped;
				mListView.Focused -= ListView_Scrolling;
				mListView = null;
			}
			if(mSearchView != null)
			{
				mSearchView.ItemTapped -= ListView_ItemTapped;
				mSearchView.Focused -= ListView_Scrolling;
				mSearchView = null;
			}
		}
	}
}
