/*
 * A full-screen dark overlay that slides up a list of registered watches plus a row for connecting
 * a new watch. The list is rebuilt by Update once both the behind-watch identifier and the watch
 * list have been set. The behind watch's row shows a check mark and closes the overlay when
 * tapped; other rows record their watch in SelectWatch and raise ItemSelected. The close area,
 * title, back button and every row share one tapCount, so only the first of these taps acts and
 * all later ones are ignored. Closing plays the hide animation, waits for it to finish, then calls
 * ExecCancel.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using DORDARIO_UI_Kit;
using SyraZo;
using System.Linq;
using System.Threading.Tasks;


namespace EvtaBex
{
    public class BtOnOverlay : DordarioPopupBase
    {
        /// <summary>
        /// This is also the base of the title row height, FONTSIZE + 15 = 31.
        /// </summary>
        readonly int FONTSIZE = 16;
        private const uint ANIM_MAX_TIME = 500;
        /// <summary>
        /// Show and hide both commit their animations under this one name on this overlay.
        /// </summary>
        static string ANIMATION_HANDLE = "ANIMATION_VIEW";

        public event EventHandler ItemSelected;
        public event EventHandler OnBackButtonPressed;
        double animItemHeight;

        /// <summary>
        /// This counter is shared by every tappable element and the back button; an action runs
        /// only when the counter reaches exactly 1.
        /// </summary>
        int tapCount = 0;
        StackLayout mConnectWatchList;
        ScrollView mScrollView;
        int TestWatchNum = 1;
        RelativeLayout mLayout;
        double radioGroupHeight;

        AbsoluteLayout animItemLayout;

        string mBehindWatchIdentifier;
        /// <summary>
        /// Update runs only once both this value and the watch list are non-null, so the two can be
        /// set in either order.
        /// </summary>
        public string BehindWatch
        {
            set
            {
                mBehindWatchIdentifier = value;
                if (mBehindWatchIdentifier != null && mRegisteredWatches != null)
                {
                    Update(); 
                }
            }
        }
        List<RegisteredWatch> mRegisteredWatches;
        public List<RegisteredWatch> ListRegisteredWatch
        {
            set
            {
                mRegisteredWatches = value;
                if (mBehindWatchIdentifier != null && mRegisteredWatches != null)
                {
                    Update(); 
                }
            }
        }

        IWatch mSelectWatch;
        public IWatch SelectWatch
        {
            get
            {
                return mSelectWatch;
            }
        }

        TapGestureRecognizer mTapRecognizer;

        public BtOnOverlay()
        {
            var dordarioTheme = App.Model.AppTheme();

            // Black at 90 % opacity dims the page behind.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.9);

            BoxView closeView = new BoxView() { AutomationId = "ATView_Close" };

            DordarioImage closeImage = new DordarioImage();
            closeImage.Source = "cmn_btn_close_wh";

            mConnectWatchList = new StackLayout()
            {
                BackgroundColor = dordarioTheme.GetBackgroundColor(DordarioSettingLineButton.ThemeKey),
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
            };

            // The list takes the full width and its natural height, so the ScrollView scrolls once
            // the rows exceed the height it is given.
            AbsoluteLayout.SetLayoutFlags(mConnectWatchList, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mConnectWatchList, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

            mLayout = new RelativeLayout();
            mLayout.Children.Add(closeImage, Constraint.Constant(15), Constraint.Constant(TopMargin() + 15), Constraint.Constant(20), Constraint.Constant(20));
            // This invisible box covers everything below the top margin and catches taps outside
            // the list. The list layout added later by Update comes after it in Children, so it
            // sits above the box and receives its own taps.
            mLayout.Children.Add(closeView, Constraint.Constant(0), Constraint.Constant(TopMargin()), Constraint.RelativeToParent((p) => p.Width), Constraint.RelativeToParent((p) => p.Height - TopMargin()));
            AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            mTapRecognizer = new TapGestureRecognizer() { AutomationId = "ATRecognizer_Close" };
            mTapRecognizer.Tapped += async (sender, e) =>
            {
                // ダブルタップ判定
                tapCount++;
                if (tapCount == 1)
                {
                    await HideLayoutAnimation(animItemLayout);
                    // HideLayoutAnimation only waits until the animation is scheduled, not until
                    // it ends, so this 500 ms pause lets the slide finish before ExecCancel.
                    await Task.Delay(500);

                    // 戻るキー
                    OnBackButtonPressed -= BackButtonPressed;

                    ExecCancel();
                }
            };
            closeView.GestureRecognizers.Add(mTapRecognizer);

            Children.Add(mLayout);
        }

        private async void Update()
        {
            // The available height is the overlay height minus the status bar, navigation bar, top
            // margin and the 38-unit bottom gap that the show animation leaves.
            double maxHeight = HeightRequest - (TopMargin() + DordarioViewConstants.NAVIGATION_BAR_HEIGHT) - 38;

            // The rows are built on the main thread, while the sizing and animation below
            // continue after the await.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                mConnectWatchList.Children.Clear();
                mConnectWatchList.Children.Add(new DordarioSeparator());
                foreach (var registeredWatch in mRegisteredWatches)
                {
                    mConnectWatchList.Children.Add(CreateLineButton(registeredWatch));
                    mConnectWatchList.Children.Add(new DordarioSeparator()
                    {
                        Margin = new Thickness(55, 0, 0, 0),
                    });
                }
                mConnectWatchList.Children.Add(CreateAnotherLineButton());
                mConnectWatchList.Children.Add(new DordarioSeparator());
            });

            // Each row is 45.5 high including its separator, plus 0.5 for the final separator. The
            // rows are the watches plus the new-watch row, so 3 watches give 4 × 45.5 + 0.5 =
            // 182.5.
            radioGroupHeight = (mRegisteredWatches.Count + 1) * 45.5 + 0.5;

            int title_height = FONTSIZE + 15;
            double height = Math.Min(maxHeight, radioGroupHeight);
            // When the list fits, it starts at 31 with the title at 0 and the close row at 16.
            // When it does not fit, the list starts below the status and navigation bars and the
            // title sits directly above it.
            double listViewTopY = maxHeight < radioGroupHeight ? TopMargin() + DordarioViewConstants.NAVIGATION_BAR_HEIGHT : title_height;
            double topY = listViewTopY - title_height;
            double closeTopY = maxHeight < radioGroupHeight ? TopMargin() : title_height - 15;

            DordarioLabel titleLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Text",
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                DesignFont = DordarioLabel.TITLE,
                FontSize = FONTSIZE,
                Text = EvtaBex.Resx.AppResources.previously_registered_watch,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.TailTruncate,
            };

            // The title is inset 40 on each side and centred.
            double labelWidth = WidthRequest - 80;
            AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle((WidthRequest - labelWidth) / 2, topY, labelWidth, title_height));
            titleLabel.GestureRecognizers.Add(mTapRecognizer);

            DordarioLabel closeLabel = new DordarioLabel();
            // This empty label spans the full width over the title area and shares the close
            // recognizer, so taps around the title also close the overlay.
            AbsoluteLayout.SetLayoutBounds(closeLabel, new Rectangle(0, closeTopY, WidthRequest, title_height + 15));
            closeLabel.GestureRecognizers.Add(mTapRecognizer);

            mScrollView = new ScrollView
            {
                Content = mConnectWatchList,
            };
            AbsoluteLayout.SetLayoutBounds(mScrollView, new Rectangle(0, listViewTopY, WidthRequest, height));

            // This is the content height from the layout's top to the bottom of the list, which
            // the animations use to place the layout's resting position.
            animItemHeight = listViewTopY + height;

            // The layout starts transparent so it does not flash before the show animation runs.
            animItemLayout = new AbsoluteLayout()
            {
                Opacity = 0,
                HeightRequest = animItemHeight,
                WidthRequest = WidthRequest
            };
            animItemLayout.Children.Add(closeLabel);
            animItemLayout.Children.Add(titleLabel);
            animItemLayout.Children.Add(mScrollView);
            Children.Add(animItemLayout);

            await ShowLayoutAnimation(animItemLayout);

            // 戻るキー
            OnBackButtonPressed -= BackButtonPressed;
        }

        /// <summary>
        /// Returning true always claims the back press, so only this overlay's own closing path
        /// runs, and only on the first tap or press.
        /// </summary>
        public override bool SendBackButtonPressed()
        {
            // ダブルタップ判定
            tapCount++;
            if (tapCount == 1)
            {
                BackButtonPressed(this, new EventArgs());
            }

            return true;
        }

        private async void BackButtonPressed(object sender, EventArgs e)
        {
            await HideLayoutAnimation(animItemLayout);
            await Task.Delay(500);

            // 戻るキー
            OnBackButtonPressed -= BackButtonPressed;

            ExecCancel();
        }

        /// <summary>
        /// Only the close image and the tap-catching area fade here; the list has its own slide
        /// animations.
        /// </summary>
        protected override void ShowAnimation()
        {
            mLayout.FadeTo(1, 100, Easing.Linear);
        }

        private async Task ShowLayoutAnimation(AbsoluteLayout aLayout)
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                if (aLayout != null)
                {
                    var animSet = new Animation();

                    aLayout.Opacity = 0;
                    Action<double> updateA = v => aLayout.Opacity = v;
                    animSet.AddAnimation(updateA, 500, 50, 200, 0, 1, Easing.Linear);
                    Action<double> updateCenterY = v => aLayout.TranslationY = v;
                    // The vertical offset moves up from the overlay's full height to leave 38
                    // below the content. For example, with a height of 700 and animItemHeight of
                    // 300, it goes from 700 to 362.
                    animSet.AddAnimation(updateCenterY, 500, 50, 200, HeightRequest, HeightRequest - (animItemHeight + 38), Easing.Linear);

                    // The animation runs at 20 ms ticks for ANIM_MAX_TIME, 500 ms in total.
                    animSet.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME);
                }
            });
        }

        protected override void HideAnimation()
        {
            mLayout.FadeTo(0, 100, Easing.Linear);
        }

        private async Task HideLayoutAnimation(AbsoluteLayout aLayout)
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                if (aLayout != null)
                {
                    var animSet = new Animation();

                    aLayout.Opacity = 1;
                    Action<double> updateA = v => aLayout.Opacity = v;
                    animSet.AddAnimation(updateA, 500, 50, 200, 1, 0, Easing.Linear);
                    Action<double> updateCenterY = v => aLayout.TranslationY = v;
                    // This reverses the show movement, going from the resting offset back down to
                    // the overlay's full height.
                    animSet.AddAnimation(updateCenterY, 500, 50, 200, HeightRequest - (animItemHeight + 38), HeightRequest, Easing.Linear);

                    animSet.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME);
                }
            });
        }

        DordarioSettingLineButton CreateLineButton(RegisteredWatch aRegisteredWatch)
        {
            StackLayout content = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                        {
                            new DordarioImage
                            {
                                Source = GarrezoAppPage.ImageOfWatchModel(aRegisteredWatch.WatchModel),
                                Style = SettingsStyle.SettingCellImageStyle(),
                            },
                            new DordarioLabel
                            {
                                AutomationId = "ATLabel_Watch" + TestWatchNum.ToString(),
                                Text = aRegisteredWatch.NickName,
                                Style = SettingsStyle.SettingCellNameStyle(),
                                Margin = new Thickness(5, 0, 0, 0),
                                HeightRequest = 15
                            },
                            new DordarioImage
                            {
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(5, 0, 0, 0),
                                Source = "cmn_cell_check",
                                IsVisible = CheckIsVisible(aRegisteredWatch.Identifier),
                            }
                        }
            };

            // The row content fills the whole button.
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, 1, 1));

            DordarioSettingLineButton button = new DordarioSettingLineButton()
            {
                AutomationId = "ATButton_Watch" + TestWatchNum.ToString(),
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    content
                }
            };

            // The branch is chosen once, at build time, by the same test that shows the check
            // mark. The behind watch's row closes like the close area; every other row selects its
            // watch.
            if (!CheckIsVisible(aRegisteredWatch.Identifier))
            {
                button.Clicked += (sender, e) =>
                {
                    // ダブルタップ判定
                    tapCount++;
                    if (tapCount == 1)
                    {
                        // SelectWatch is set before the event is raised, so ItemSelected handlers
                        // can read it.
                        mSelectWatch = aRegisteredWatch;

                        // 戻るキー
                        OnBackButtonPressed -= BackButtonPressed;

                        ItemSelected?.Invoke(this, new EventArgs());
                    }
                };
            }
            else
            {
                button.Clicked += async (sender, e) =>
                {
                    // ダブルタップ判定
                    tapCount++;
                    if (tapCount == 1)
                    {
                        await HideLayoutAnimation(animItemLayout);
                        await Task.Delay(500);

                        // 戻るキー
                        OnBackButtonPressed -= BackButtonPressed;

                        ExecCancel();
                    }
                };
            }


            return button;
        }

        /// <summary>
        /// The identifiers are compared as strings, and only the behind watch's own identifier
        /// matches.
        /// </summary>
        bool CheckIsVisible(string aRegisteredWatchIdentifier)
        {
            if (aRegisteredWatchIdentifier != mBehindWatchIdentifier)
            {
                return false;
            }

            return true;
        }

        DordarioSettingLineButton CreateAnotherLineButton()
        {
            StackLayout content = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                        {
                            new DordarioImage
                            {
                                Source = "cmn_cell_icon_add_watch",
                                Style = SettingsStyle.SettingCellImageStyle(),
                            },
                            new DordarioLabel
                            {
                                AutomationId = "ATLabel_NewWatch",
                                Text = EvtaBex.Resx.AppResources.connect_to_new_watch,
                                Style = SettingsStyle.SettingCellNameStyle(),
                                Margin = new Thickness(5, 0, 0, 0),
                                HeightRequest = 15
                            }
                        }
            };

            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, 1, 1));

            DordarioSettingLineButton Button = new DordarioSettingLineButton()
            {
                AutomationId = "ATButton_NewWatch",
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    content
                }
            };

            // Because only the first tap acts, SelectWatch is still null when this row raises
            // ItemSelected, which tells it apart from a watch row.
            Button.Clicked += (sender, e) =>
            {
                // ダブルタップ判定
                tapCount++;
                if (tapCount == 1)
                {
                    // 戻るキー
                    OnBackButtonPressed -= BackButtonPressed;

                    ItemSelected?.Invoke(this, new EventArgs());
                }
            };

            return Button;
        }

        /// <summary>
        /// Content begins below the page's top contents margin plus the status bar height.
        /// </summary>
        double TopMargin()
        {
            return DordarioNavigationPage.ContentsAreaMargin.Top + DordarioViewConstants.STATUS_BAR_HEIGHT;
        }
    }
}
