/*
 * Builds the settings screen from scratch each time the page appears and lets the user move from
 * it to other pages. The top group depends on the watch state held by `BLEManager`. If a watch is
 * connecting, it shows that watch plus a row to connect a different one. Otherwise it lists every
 * registered watch, or a dimmed placeholder when there are none. Below that come a demo-mode row,
 * which is disabled while the model reports a connection, and help, web and about rows. Content is
 * dropped when the page disappears. Pressing back first brings the navigation stack in line with
 * the registered-watch list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Xamarin.Forms;
using Realms;

using SyraZo;
using DORDARIO_UI_Kit;

using EvtaBex.Resx;

namespace EvtaBex
{
	/// <summary>
	/// Settings screen whose whole view tree is created in `OnAppearingStarted` and released in
	/// `OnDisappearingFinished`, so no control survives from one visit to the next.
	/// </summary>
	public class SettingsPage : GarrezoAppPage
	{
	    /// <summary>
	    /// Opened only after the user accepts the confirmation dialog raised by the web row.
	    /// </summary>
	    private readonly string SITE_URL = "http://www.watch-brand.example/";
		/// <summary>
		/// Singleton captured once per page instance; the connecting watch and the registered list
		/// are read from it again on every appearance, and the back handler reads the list again
		/// too.
		/// </summary>
		readonly BLEManager mBLEManager = BLEManager.Instance;
        /// <summary>
        /// Snapshot of the registered watches, taken only on appearances where no watch is
        /// connecting; otherwise it keeps whatever an earlier appearance stored.
        /// </summary>
        private List<RegisteredWatch> mRegisteredWatches;
		/// <summary>
		/// Connecting watch seen at the last appearance; a null value selects the
		/// registered-watches layout for the top group.
		/// </summary>
		private ConnectingWatch mConnectingWatch;

		/// <summary>
		/// Held so the built tree can be assigned to `Content`; it becomes unreachable from
		/// `Content` after the page disappears.
		/// </summary>
		private ScrollView mScrollView;
		/// <summary>
		/// Kept as a field so `UpdateConnectedState` can switch the demo-mode row on or off after
		/// the tree is built.
		/// </summary>
		private DordarioSettingLineButton mDemoMode;
        /// <summary>
        /// Top group container, filled with either the connecting-watch rows or the
        /// registered-watch rows.
        /// </summary>
        private StackLayout mSelectWatchLayout;
        /// <summary>
        /// Suffix for the automation ids of registered-watch rows; it starts at 1, grows by one per
        /// registered row built, and is not reset between appearances.
        /// </summary>
        private int TestWatchNum = 1;

		/// <summary>
		/// Name reported for this screen to analytics, taken from the screen-name resources.
		/// </summary>
		override protected String ScreenNameForAnalytics
		{
			get { return ScreenNameResources.settings; }
		}

		public SettingsPage() : base()
		{
			Title = AppResources.settings;
			StatusBarBackgroundVisible = true;
		}

		/// <summary>
		/// Rebuilds the entire content: chooses the title and rows of the top group, creates the
		/// demo, help, web and about rows with their navigation handlers, stacks everything in a
		/// scroll view, then applies the connection state to the demo row.
		/// </summary>
		override protected void OnAppearingStarted()
		{
			base.OnAppearingStarted();
			Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;

			IDordarioTheme appTheme = App.Model.AppTheme();

			// Read first because its null-ness decides every row of the top group.
			mConnectingWatch = mBLEManager.ConnectingWatch;
            DordarioLabel labelGroupTitle = new DordarioLabel
            {
        		AutomationId = "ATLabel_Group",
                TextColor = appTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Style = SettingsStyle.SettingGroupTitleStyle()
            };
            mSelectWatchLayout = new StackLayout
            {                           
                Style = SettingsStyle.SettingGroupStyle(appTheme)
            };

            // A null connecting watch means the group lists registered watches under a "previously
            // registered" title; otherwise it shows the connected watch.
            if (mConnectingWatch == null) { 
                mRegisteredWatches = mBLEManager.RegisteredWatches;

                //登録済み（未接続）
                labelGroupTitle.Text = AppResources.previously_registered_watch;
                // With two watches the children become: full separator, watch 1, separator
                // indented 55, watch 2, full separator.
                if (mRegisteredWatches.Count > 0) {
                    mSelectWatchLayout.Children.Add(new DordarioSeparator());

                    // Despite its name, this flag is false only for the first watch, so the
                    // indented separator is added only between rows, never above the first.
                    bool isFirst = false;
                    foreach (RegisteredWatch watch in mRegisteredWatches) {
                        if (isFirst) {
                            mSelectWatchLayout.Children.Add(
		                        new DordarioSeparator(){
		                            Margin = new Thickness(55, 0, 0, 0)
		                        }
		                    );
                        } else {
                            isFirst = true;
                        }

                        mSelectWatchLayout.Children.Add(CreateRegisteredWatchLineButton(watch));
                        // Incremented after the row is built, so each row's ids use the value
                        // current at creation time.
                        TestWatchNum += 1;
                    }

                    mSelectWatchLayout.Children.Add(new DordarioSeparator());

                } else {
                    // An empty list still gets full separators above and below the placeholder,
                    // keeping the group frame the same as in the populated case.
                    mSelectWatchLayout.Children.Add(new DordarioSeparator());
                    mSelectWatchLayout.Children.Add(CreateNoRegisteredWatchLayout());
                    mSelectWatchLayout.Children.Add(new DordarioSeparator());
                }
            } else {
                // The connected case always shows exactly two rows: the watch and the "connect a
                // different watch" row.
                labelGroupTitle.Text = AppResources.connected_watch;                
                mSelectWatchLayout.Children.Add(new DordarioSeparator());
                mSelectWatchLayout.Children.Add(CreateConnectingWatchLineButton(mConnectingWatch));
                // The 55-unit left margin lets the inner separator start past the row icon, unlike
                // the full-width separators at the group edges.
                mSelectWatchLayout.Children.Add(
                    new DordarioSeparator(){
                        Margin = new Thickness(55, 0, 0, 0)
                    }
                );
                mSelectWatchLayout.Children.Add(CreateAnotherLineButton());
                mSelectWatchLayout.Children.Add(new DordarioSeparator());
            }

            // Label plus trailing indicator image laid out horizontally with no spacing, forming
            // the inside of the demo-mode row.
            var demoModeLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_DemoMode",
                        Text = AppResources.demo_mode,
                        Style = SettingsStyle.SettingCellNameStyle()
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            // These attached values matter only if the row lays its children out as an
            // `AbsoluteLayout`; with all flags proportional, bounds (0, 0, 1, 1) make the child
            // fill the row completely.
            AbsoluteLayout.SetLayoutFlags(demoModeLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(demoModeLayout, new Rectangle(0, 0, 1, 1));

            mDemoMode = new DordarioSettingLineButton()
            {
            	AutomationId = "ATButton_DemoMode",
		        Style = SettingsStyle.SettingCellSingleStyle(),
		        Children =
		        {
		            demoModeLayout
		        }
		    };
            // Each tap creates a new demo-mode page and pushes it.
            mDemoMode.Clicked += (s, a) => {
            	var p = new SettingsDemoModePage();
                Navigation.Push(p);
            };

            var helpLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_Help",
                        Text = AppResources.help,
                        Style = SettingsStyle.SettingCellNameStyle()
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(helpLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(helpLayout, new Rectangle(0, 0, 1, 1));

            var helpButton = new DordarioSettingLineButton()
            {
            	AutomationId = "ATButton_Help",
		        Style = SettingsStyle.SettingCellSingleStyle(),
		        Children =
		        {
		            helpLayout
		        }
		    };
            helpButton.Clicked += (s, a) => {
                HelpTopPage p = new HelpTopPage();
                Navigation.Push(p);
            };

            var webLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_Web",
                        Text = AppResources.go_to_dordario_watch,
                        Style = SettingsStyle.SettingCellNameStyle()
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(webLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(webLayout, new Rectangle(0, 0, 1, 1));

            var webButton = new DordarioSettingLineButton()
            {
            	AutomationId = "ATButton_Web",
		        Style = SettingsStyle.SettingCellSingleStyle(),
		        Children =
		        {
		            webLayout
		        }
		    };
            // Async because it waits for the user's answer before deciding whether to leave the
            // app.
            webButton.Clicked += async (s, a) => {
            	var confirmToSite = AppResources.display_casiowatch_site;
                // `DisplayAlert` with accept and cancel texts resolves to true only when the
                // accept (OK) button is chosen.
                var result = await DisplayAlert(null , confirmToSite, AppResources.ok, AppResources.cancel);

                if (result) {
                    // Hands the address to the platform, which opens it outside this page.
                    Device.OpenUri(new Uri(SITE_URL));
                } 
            };

            var aboutLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_About",
                        Text = AppResources.about_renlelor,
                        Style = SettingsStyle.SettingCellNameStyle()
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(aboutLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(aboutLayout, new Rectangle(0, 0, 1, 1));

            var aboutButton = new DordarioSettingLineButton()
            {
            	AutomationId = "ATButton_About",
		        Style = SettingsStyle.SettingCellSingleStyle(),
		        Children =
		        {
		            aboutLayout
		        }
		    };
            aboutButton.Clicked += (s, a) => {
                var p = new SettingsAboutPage();
                Navigation.Push(p);
            };

            // Help, web and about rows share one group, with full separators at its edges and
            // styled line separators between rows.
            var demoLayout = new StackLayout() {
                Style = SettingsStyle.SettingGroupStyle(appTheme),
                Children =
                {
                    new DordarioSeparator(),
                    
                    helpButton,

                    new DordarioSeparator()
	                {
		                Style = SettingsStyle.SettingLineSeparatorStyle()
		            },

		    		webButton,
                    
                    new DordarioSeparator()
	                {
		                Style = SettingsStyle.SettingLineSeparatorStyle()
		            },

                    aboutButton,
                    new DordarioSeparator()
                }
            };

            var scrollView = new ScrollView();
			// Order of the page from top to bottom: group title, watch group, spacer, demo-mode
			// row between separators, spacer, help/web/about group.
			scrollView.Content = new StackLayout()
            {
                Spacing = 0,
                Children = {
                    labelGroupTitle,
                    mSelectWatchLayout,
                    new BoxView()
                    {
                        Style = SettingsStyle.SettingGroupNoTitleStyle()
                    },
                    new DordarioSeparator(),
                    mDemoMode,
                    new DordarioSeparator(),
                    new BoxView()
                    {
                        Style = SettingsStyle.SettingGroupNoTitleStyle()
                    },
                    demoLayout,
                }
            };
            mScrollView = scrollView;

            // Setting `Content` here replaces any earlier tree; together with clearing it on
            // disappear, this gives a fresh build on every appearance.
            Content = mScrollView;

            // Must run after `mDemoMode` is assigned above, since it dereferences that field.
            UpdateConnectedState();
		}

    	/// <summary>
    	/// The page root is a scroll view holding a `StackLayout`, so completion is checked with
    	/// the stack-layout variant.
    	/// </summary>
    	public override bool VerifyLayoutCompletion() {
	        return base.VerifyStackLayoutCompletion();
	    }

		private void UpdateConnectedState()
		{
			// Demo mode can be entered only while no watch connection is reported by the model.
			bool enabled = !App.Model.IsConnected;

			mDemoMode.IsEnabled = enabled;
		}

		override protected void OnDisappearingFinished()
		{
			base.OnDisappearingFinished();
			// Releases the view tree; the next appearance builds it again from current state.
			Content = null;
		}

		/// <summary>
		/// Before leaving, makes sure the page the user returns to still matches the registered
		/// watches. It returns true when the handler itself changed the root and popped, otherwise
		/// it returns the base handler's result.
		/// </summary>
		override protected bool OnBackButtonPressed()
		{
			Boolean isRootPageChanged = false;

			// Read fresh from the manager rather than from `mRegisteredWatches`, which may be
			// stale or unset on this appearance.
			List<RegisteredWatch> watches = mBLEManager.RegisteredWatches;
            if (watches.Count > 0) {
                // The page just under this one, i.e. the page that back would reveal when this
                // page is on top.
                DordarioContentPage prePage = Navigation.PageAt(Navigation.CountPages - 2);
                if (prePage is HomePage) {
                    HomePage homePage = prePage as HomePage;
                    string watchId = homePage.Watch.Identifier;
                    IEnumerable<RegisteredWatch> queryForSelectedWatchModel = 
                        from w in watches
                        where w.Identifier == watchId
                        select w;
                    // The home page below shows a watch whose identifier is no longer in the
                    // registered list, so it is replaced in place at the same index with a home
                    // page for the last connected watch.
                    if (queryForSelectedWatchModel.Count() <= 0) {
                        // Index is taken before removal so the new page is inserted exactly where
                        // the old one was.
                        uint homePageIndex = (uint)Navigation.PageIndex(homePage);
                        Navigation.RemovePage(homePageIndex);
                        Navigation.InsertPage(HomePage.Create(BLEManager.Instance.LastConnectedWatch, false), homePageIndex, AppModel.CreateHomeBackgroundView(BLEManager.Instance.LastConnectedWatch));
                    }
                }
            } else {
                // With no registered watches, the root must be the model-selection page. One is
                // inserted at index 0 if the root is something else, then everything above it is
                // popped.
                DordarioContentPage page = Navigation.PageAt(0);
                if (!(page is ModelSelectPage)) {
                    page = (DordarioContentPage)new ModelSelectPage();
                    Navigation.InsertPage(page, 0, AppModel.CreateBackgroundView(true));
                }
                Navigation.PopTo(page);
                // Marks the back press as handled so the base handler does not pop a second time.
                isRootPageChanged = true;
            }

			if (!isRootPageChanged)
			{
				isRootPageChanged = base.OnBackButtonPressed();
			}

			return isRootPageChanged;
		}

		/// <summary>
		/// Placeholder row shown when no watch is registered; it has no click handler, and half
		/// opacity makes it look inactive.
		/// </summary>
		public StackLayout CreateNoRegisteredWatchLayout()
        {
            var layout = new StackLayout()
            {
                Opacity = 0.500,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                Padding = new Thickness(15.0, 0, 15.0, 0.0),
                Style = SettingsStyle.SettingCellSingleStyle(),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioImage()
                    {
                        Source = "cmn_cell_icon_watch",
                        Style = SettingsStyle.SettingCellImageStyle()
                    },
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_NoWatch",
                        Text = AppResources.no_watch_is_currently_registered,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        HeightRequest = 45,
                        VerticalTextAlignment = TextAlignment.Center,
                    }
                }
            };

            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

            return layout;
        }

        /// <summary>
        /// Row for one registered watch showing its model image and nickname. Tapping it opens the
        /// connected-watch settings page for that watch.
        /// </summary>
        public DordarioSettingLineButton CreateRegisteredWatchLineButton(RegisteredWatch aRegisteredWatch)
        {
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioImage(){
                        // Image chosen from the watch model through the shared helper on
                        // `GarrezoAppPage`.
                        Source = GarrezoAppPage.ImageOfWatchModel(aRegisteredWatch.WatchModel),
                        Style = SettingsStyle.SettingCellImageStyle()
                    },
                    new DordarioLabel(){
                        AutomationId = "ATLabel_Watch"+TestWatchNum.ToString(),
                        Text = aRegisteredWatch.NickName,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        HeightRequest = 15
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };

            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

            var line = new DordarioSettingLineButton()
            {
            	AutomationId = "ATButton_Watch"+TestWatchNum.ToString(),
		        Style = SettingsStyle.SettingCellSingleStyle(),
		        Children = {
		            layout
		        }
		    };
            // The handler captures `aRegisteredWatch`, so each row opens the page for its own
            // watch even after the loop has moved on.
            line.Clicked += (s, a) => {
                IWatch watch = aRegisteredWatch;
                SettingsConnectedWatchPage p = SettingsConnectedWatchPage.Create(watch);
                Navigation.Push(p);
            };
            return line;
        }

        /// <summary>
        /// Row for the watch currently connecting; same layout as a registered row but with fixed
        /// automation ids and a 5-unit label margin.
        /// </summary>
        public DordarioSettingLineButton CreateConnectingWatchLineButton(ConnectingWatch aConnectingWatch)
        {
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioImage()
                    {
                        Source = GarrezoAppPage.ImageOfWatchModel(aConnectingWatch.WatchModel),
                        Style = SettingsStyle.SettingCellImageStyle()
                    },
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_ConnectingWatch",
                        Text = aConnectingWatch.NickName,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Margin = new Thickness(5, 0, 0, 0),
                        HeightRequest = 15
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };

            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

            var line = new DordarioSettingLineButton()
            {
            	AutomationId = "ATButton_ConnectingWatch",
		        Style = SettingsStyle.SettingCellSingleStyle(),
		        Children = {
		            layout
		        }
		    };
            line.Clicked += (s, a) => {
                // Passed as `IWatch`, so the same settings page factory serves both connecting and
                // registered watches.
                IWatch watch = aConnectingWatch;
                SettingsConnectedWatchPage p = SettingsConnectedWatchPage.Create(watch);
                Navigation.Push(p);
            };
            return line;
        }

        /// <summary>
        /// Row that opens the page for connecting a different watch; only added when a watch is
        /// connecting.
        /// </summary>
        public DordarioSettingLineButton CreateAnotherLineButton() {
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, 
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new DordarioImage()
                    {
                        // Fixed icon name rather than a model-based image, since this row
                        // represents no particular watch.
                        Source = "cmn_barbutton_exchange",
                        Style = SettingsStyle.SettingCellImageStyle()
                    },
                    new DordarioLabel()
                    {
                        AutomationId = "ATLabel_ConnectAnotherWatch",
                        Text = AppResources.connect_to_a_different_watch,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Margin = new Thickness(5, 0, 0, 0),
                        HeightRequest = 15
                    },
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };

            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

            var line = new DordarioSettingLineButton()
            {
            	AutomationId = "ATButton_ConnectAnotherWatch",
		        Style = SettingsStyle.SettingCellSingleStyle(),
		        Children = {
		            layout
		        }
		    };
            line.Clicked += (s, a) => {
                SettingsAnotherWatchPage p = new SettingsAnotherWatchPage();
                Navigation.Push(p);
            };
            return line;
        }

		/// <summary>
		/// Calls to this method are removed by the compiler unless `DEBUG` is defined.
		/// </summary>
		[Conditional("DEBUG")]
		void SetRightNavigationBarForDebug()
		{
			// Enables the settings navigation button and gives its right-hand image the list icon.
			SettingsNavigationEnabled = true;
			NavigationBar.RightButtonImage.Source = ImageSource.FromFile("cmn_barbutton_list");
		}
		/// <summary>
		/// Empty override; the base implementation does not run, so tapping that button on this
		/// page does nothing.
		/// </summary>
		protected override void OnSettingsNavigationClicked()
		{
		}

		/// <summary>
		/// Like the method above, its calls exist only in `DEBUG` builds. It advances the test
		/// culture and shows the new UI culture name in the navigation bar.
		/// </summary>
		[Conditional ("DEBUG")]
		void SetNextCultureInfo()
		{
			AutoTestUtils.AutoTest_SetNextCultureInfo();
			NavigationBar.LabelText = System.Globalization.CultureInfo.CurrentUICulture.Name;
		}
	}
}
