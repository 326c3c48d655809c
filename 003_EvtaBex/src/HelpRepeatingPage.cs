/*
 * Builds a help page that lists paired watches so the user can pick one whose pairing information
 * should be cleared. Each time the page appears, OnAppearingStarted reads the registered watches
 * and the connecting watch from BLEManager. It drops the connecting watch from the list by
 * nickname. It then fills two stack layouts with rows made by the Create helpers. Each remaining
 * watch becomes a tappable row that pushes HelpClearPairingInfoPage. The connecting watch, or a
 * "no pairing information" notice, is shown as a dimmed row. The whole view tree is dropped on
 * disappearing and rebuilt on the next appearance.
 */
using System;
using Xamarin.Forms;
using EvtaBex.Resx;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    public class HelpRepeatingPage : GarrezoAppPage
    {
        /// <summary>
        /// Holds the list from BLEManager at build time; the entry matching the connecting watch is
        /// removed from it before rows are built.
        /// </summary>
        List<RegisteredWatch> mRegisteredWatches;
        /// <summary>
        /// May be null when no watch is connecting; the null checks below depend on that.
        /// </summary>
        ConnectingWatch mConnectingWatch;

        ScrollView mScrollView;
        /// <summary>
        /// Holds the tappable rows for registered watches; it is hidden when it ends up with no
        /// children.
        /// </summary>
        StackLayout mSelectWatchLayout;
        /// <summary>
        /// Holds the non-tappable connecting-watch row, or the "no pairing information" row.
        /// </summary>
        StackLayout mNonSelectWatchLayout;

        /// <summary>
        /// Suffix for automation IDs of registered-watch rows. OnAppearingStarted advances it after
        /// each row, and CreateRegisteredWatchLineButton reads it, so the first row built gets
        /// "ATButton_Watch1" and the second gets "ATButton_Watch2".
        /// </summary>
        int TestWatchNum = 1;

        public HelpRepeatingPage() : base()
        {
            Title = AppResources.clear_the_pairing_information;
            StatusBarBackgroundVisible = true;
        }

        protected override string ScreenNameForAnalytics => ScreenNameResources.clear_the_pairing_information;

        /// <summary>
        /// Runs on each appearance and replaces Content with a freshly built scroll view, because
        /// OnDisappearingFinished sets Content to null.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var tCasioTheme = App.Model.AppTheme();

            var tTitleLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Text1",
                Text = AppResources.clear_the_pairing_information,
                TextColor = tCasioTheme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3.0,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 45, 15, 30),
            };
            AbsoluteLayout.SetLayoutFlags(tTitleLabel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(tTitleLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var tImageImage = new DordarioImage { HorizontalOptions = LayoutOptions.Center, Source = ImageSource.FromFile(@"cmn_figure_help_appicon_watch") };

            var tDescriptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Text2",
                Text = AppResources.while_the_watch_and_phone,
                TextColor = tCasioTheme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3.0,
                Margin = new Thickness(15, 30, 15, 35),
            };
            AbsoluteLayout.SetLayoutFlags(tDescriptionLabel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(tDescriptionLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            mSelectWatchLayout = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(tCasioTheme),
            };

            mNonSelectWatchLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
            };

            // Three cases follow. With no registered watches, only the notice row is shown. If the
            // connecting watch was the only registered one, only its dimmed row is shown.
            // Otherwise the other watches are listed, and the connecting watch row is added below
            // them when one exists.
            mRegisteredWatches = BLEManager.Instance.RegisteredWatches;
            mConnectingWatch = BLEManager.Instance.ConnectingWatch;
            if (mRegisteredWatches.Count > 0)
            {
                if (mConnectingWatch != null)
                {
                    // Finds the connecting watch by nickname. Because the loop keeps overwriting
                    // tRemoveNum, the last matching index wins when nicknames repeat, and only
                    // that one entry is removed.
                    var tRemoveNum = -1;
                    var tNum = 0;
                    foreach (var aRegisteredWatch in mRegisteredWatches)
                    {
                        if (aRegisteredWatch.NickName == mConnectingWatch.NickName)
                        {
                            tRemoveNum = tNum;
                        }
                        tNum++;
                    }

                    if (tRemoveNum >= 0)
                    {
                        mRegisteredWatches.RemoveAt(tRemoveNum);
                    }
                }

                // Reaching the else branch means the count dropped from above zero to zero. That
                // can only happen through the removal above, so mConnectingWatch is non-null
                // there.
                if (mRegisteredWatches.Count > 0)
                {
                    // Used to skip the indented separator before the first row. For three watches
                    // the order is: full separator, watch 1, indented separator, watch 2, indented
                    // separator, watch 3, full separator.
                    var tFrag = false;
                    mSelectWatchLayout.Children.Add(new DordarioSeparator());
                    foreach (var aRegisteredWatch in mRegisteredWatches)
                    {
                        if (tFrag)
                        {
                            mSelectWatchLayout.Children.Add(new DordarioSeparator
                            {
                                Margin = new Thickness(15, 0, 0, 0),
                            });
                        }
                        else
                        {
                            tFrag = true;
                        }
                        mSelectWatchLayout.Children.Add(CreateRegisteredWatchLineButton(aRegisteredWatch));

                        // Must advance after the row is created, so that each row's automation IDs
                        // use the number current at its creation.
                        TestWatchNum++;
                    }
                    mSelectWatchLayout.Children.Add(new DordarioSeparator());

                    if (mConnectingWatch != null)
                    {
                        // Spacer that separates the connecting-watch group from the selectable
                        // group above it.
                        mNonSelectWatchLayout.Children.Add(new BoxView { HeightRequest = 35 });
                        mNonSelectWatchLayout.Children.Add(new DordarioSeparator());
                        mNonSelectWatchLayout.Children.Add(CreateConnectingWatchLineLayout(mConnectingWatch));
                        mNonSelectWatchLayout.Children.Add(new DordarioSeparator());
                        mNonSelectWatchLayout.Children.Add(CreateSubTextLine());
                    }

                }
                else
                {
                    mNonSelectWatchLayout.Children.Add(new DordarioSeparator());
                    mNonSelectWatchLayout.Children.Add(CreateConnectingWatchLineLayout(mConnectingWatch));
                    mNonSelectWatchLayout.Children.Add(new DordarioSeparator());
                    mNonSelectWatchLayout.Children.Add(CreateSubTextLine());
                }
            }
            else
            {
                mNonSelectWatchLayout.Children.Add(new DordarioSeparator());
                mNonSelectWatchLayout.Children.Add(CreateNoRegisteredWatchLayout());
                mNonSelectWatchLayout.Children.Add(new DordarioSeparator());
            }

            // Children are stacked in this order: title, image, description, selectable watches,
            // and the non-selectable section.
            mScrollView = new ScrollView()
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        tTitleLabel,
                        tImageImage,
                        tDescriptionLabel,
                        mSelectWatchLayout,
                        mNonSelectWatchLayout,
                    }
                }
            };
            // Hides a group that received no rows, so its group style does not show up as an empty
            // block.
            if (mSelectWatchLayout.Children.Count < 1)
            {
                mSelectWatchLayout.IsVisible = false;
            }

            if (mNonSelectWatchLayout.Children.Count < 1)
            {
                mNonSelectWatchLayout.IsVisible = false;
            }

            Content = mScrollView;
        }

        /// <summary>
        /// Builds the half-transparent cell shown when BLEManager reports no registered watches. It
        /// has no click handler, so nothing can be selected from it.
        /// </summary>
        public StackLayout CreateNoRegisteredWatchLayout()
        {
            var tCasioTheme = App.Model.AppTheme();

            var tStackLayout = new StackLayout
            {
                BackgroundColor = tCasioTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Opacity = 0.5,
                Spacing = 0,
                Children =
                {
                    new DordarioLabel
                    {
                        // The label has its own 0.5 opacity on top of the parent's 0.5, which dims
                        // it further.
                        AutomationId = "ATLabel_NoWatch",
                        Opacity = 0.5,
                        Margin = new Thickness(15, 0, 15, 0),
                        HeightRequest = 45,
                        Text = AppResources.there_is_no_pairing_information,
                        VerticalTextAlignment = TextAlignment.Center,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        BackgroundColor = tCasioTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
                    },
                },
            };
            AbsoluteLayout.SetLayoutFlags(tStackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(tStackLayout, new Rectangle(0, 0, 1, 1));

            return tStackLayout;
        }

        /// <summary>
        /// Builds one tappable row showing the watch nickname and an indicator image. The
        /// automation IDs use the current TestWatchNum, so the caller must advance that field
        /// between calls to keep the IDs distinct.
        /// </summary>
        public DordarioSettingLineButton CreateRegisteredWatchLineButton(RegisteredWatch aRegisteredWatch)
        {
            var tStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_Watch" + TestWatchNum.ToString(),
                        Text = aRegisteredWatch.NickName,
                        Style = SettingsStyle.SettingCellNameStyle(),
                        HeightRequest = 15,
                    },
                    new DordarioImage { Style = SettingsStyle.SettingCellIndicatorStyle() },
                },
            };
            AbsoluteLayout.SetLayoutFlags(tStackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(tStackLayout, new Rectangle(0, 0, 1, 1));

            var tCasioSettingLineButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Watch" + TestWatchNum.ToString(),
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children = { tStackLayout },
            };
            // The lambda captures this row's aRegisteredWatch, so each button opens the
            // clear-pairing page for its own watch.
            tCasioSettingLineButton.Clicked += (object s, EventArgs a) =>
            {
                var tClearMemoryRetryPage = new HelpClearPairingInfoPage(aRegisteredWatch);
                Navigation.Push(tClearMemoryRetryPage);
            };

            return tCasioSettingLineButton;
        }


        /// <summary>
        /// Builds a dimmed, non-clickable cell with the connecting watch nickname. It dereferences
        /// aConnectingWatch, so it must only be called with a non-null watch.
        /// </summary>
        public StackLayout CreateConnectingWatchLineLayout(ConnectingWatch aConnectingWatch)
        {
            var tCasioTheme = App.Model.AppTheme();

            var tStackLayout = new StackLayout
            {
                BackgroundColor = tCasioTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
                Opacity = 0.5,
                Spacing = 0,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_ConnectingWatch",
                        Margin = new Thickness(15, 0, 15, 0),
                        HeightRequest = 45,
                        Text = aConnectingWatch.NickName,
                        VerticalTextAlignment = TextAlignment.Center,
                        Style = SettingsStyle.SettingCellNameStyle(),
                    },
                },
            };
            AbsoluteLayout.SetLayoutFlags(tStackLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(tStackLayout, new Rectangle(0, 0, 1, 1));

            return tStackLayout;
        }


        /// <summary>
        /// Builds the explanatory label that is placed under the connecting-watch row in both paths
        /// that show that row.
        /// </summary>
        public DordarioLabel CreateSubTextLine()
        {
            var tCasioTheme = App.Model.AppTheme();

            var tCasioLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_SubText",
                LineSpacingExtra = 3,
                Margin = new Thickness(15, 10, 15, 38),
                Text = AppResources.pairing_information_cannot_be_cleared,
                TextColor = tCasioTheme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
                VerticalTextAlignment = TextAlignment.Center,
                Style = SettingsStyle.DescriptionTextStyle(),
            };

            AbsoluteLayout.SetLayoutFlags(tCasioLabel, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(tCasioLabel, new Rectangle(0, 0, 1, 1));

            return tCasioLabel;
        }

        /// <summary>
        /// Releasing Content drops the view tree built on appearance; OnAppearingStarted rebuilds
        /// it, so data changed elsewhere shows up when the page is shown again.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            Content = null;
        }

        /// <summary>
        /// Delegates to the base stack-layout check, since this page's content is a scroll view
        /// over a vertical StackLayout.
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }
    }
}
