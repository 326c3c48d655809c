/*
 * Builds and animates a full-screen popup telling the user the charge is too low, with a help link
 * and one or two closing buttons. Nothing is built until both ShowEvent and HideEvent hold a
 * handler; Update then stacks a background image, a dimming layer, a 44-unit title bar and a
 * scroll view into one AbsoluteLayout, slides it in and raises the show event. A constructor flag
 * picks a layout with one OK button or one with Next and Close. All exits share tapCount, so only
 * the first starts the slide-out, whose finished callback calls ExecOk or ExecCancel and then
 * raises the hide event.
 */
using System;
using System.Linq;
using EvtaBex.Resx;
using Realms;
using Xamarin.Forms;

using DORDARIO_UI_Kit;
using Xamarin.Forms.Internals;
using SyraZo;

namespace EvtaBex
{
    public class DAChargingOverlay : DordarioPopupBase
    {
        #region [ interface ]
        public interface IDACharging
        {
            void ShowOverlay();
            void HideOverlay();
        }
        #endregion

        #region [ const ]
        /// <summary>
        /// Length in milliseconds of both the show and the hide animation. It is passed both to
        /// each AnimUtils.AddAnimation call and to Animation.Commit.
        /// </summary>
        private const uint ANIM_MAX_TIME = 500;
        #endregion

        #region [ val ]
        /// <summary>
        /// Shared by the close icon, the OK, Next and Close buttons and the hardware back button, so
        /// only the first of them starts the hide animation. It is never reset, so every later tap or
        /// back press on this instance does nothing.
        /// </summary>
        private int tapCount = 0;
        private ScrollView mScrollView = null;
        private AbsoluteLayout mLayout = null;
        private DordarioButton mBtnOK = null;
        private DordarioButton mBtnNext = null;
        private DordarioButton mBtnClose = null;
        /// <summary>
        /// Created by whichever runs first, the BackgroundSource setter or Update, and reused after
        /// that, so a later BackgroundSource only swaps the image source.
        /// </summary>
        private DordarioImage bgImage = null;
        /// <summary>
        /// Thin line at the top of the scroll area. It is shown or hidden from inside the button Y
        /// constraints each time layout runs, depending on whether the buttons fit above the bottom
        /// edge.
        /// </summary>
        private DordarioSeparator mSeparator = null;
        /// <summary>
        /// Both animations commit under this one name on this owner, so committing the hide
        /// animation replaces a show animation that is still running.
        /// </summary>
        private static string ANIMATION_HANDLE = "ANIMATION_DAC";
        /// <summary>
        /// Set from isSupportCenterButton. When true, Update builds the Next/Close layout; when
        /// false, it builds the single OK layout.
        /// </summary>
        private bool mFlag = false;
        /// <summary>
        /// Set from isSupportCenterSolarCell. Read only when Next is tapped, to choose 2 rather
        /// than 1 for mClickedNext.
        /// </summary>
        private bool mFlag2 = false;
        private string mBackgroundSource;
        private int mClickedNext = 0;
        /// <summary>
        /// The help row opens one of these two addresses: the first when
        /// GarrezoAppPage.IsJapanese() is true, the second otherwise.
        /// </summary>
        private readonly string JUDEN_JA_URI = "http://support-ja.example/information.php?cid=002&pid=1296";
        private readonly string JUDEN_EN_URI = "http://support-en.example/download_files/charging_guide.pdf";
        /// <summary>
        /// Title font size. MINIMUM_FONTSIZE is also given to the title and to the Next label.
        /// </summary>
        private readonly int FONTSIZE = 16;
        private readonly int MINIMUM_FONTSIZE = 12;
        #endregion

        #region [ public event ]
        /// <summary>
        /// Update subscribes BackButtonPressed to this event, and BackButtonPressed removes itself
        /// from it again the first time it runs.
        /// </summary>
        public event EventHandler OnBackButtonPressed;
        #endregion
        /// <summary>
        /// Write-only. The value is also kept in mBackgroundSource, so Update picks it up even if
        /// bgImage is created there instead of here.
        /// </summary>
        public string BackgroundSource
        {
            set
            {
                mBackgroundSource = value;
                if (bgImage == null)
                {
                   bgImage = new DordarioImage
                    {
                        Aspect = Aspect.Fill,
                        Source = mBackgroundSource,
                    };

                }
                else
                {
                    bgImage.Source = mBackgroundSource;
                }
            }
        }
        public event EventHandler OnShowOverlay;
        /// <summary>
        /// A null value clears every show handler; any other value is added to the existing ones.
        /// Each assignment made while both show and hide handlers exist calls Update again, which
        /// builds and adds another layout.
        /// </summary>
        public EventHandler ShowEvent
        {
            set
            {
                if (value == null)
                {
                    OnShowOverlay = null;
                }
                else
                {
                    OnShowOverlay += value;
                }
                if (OnShowOverlay != null && OnHideOverlay != null)
                {
                    Update();
                }
            }
        }
        public event EventHandler OnHideOverlay;
        /// <summary>
        /// Mirrors ShowEvent: null clears the hide handlers, anything else is added, and Update
        /// runs once both events have a handler.
        /// </summary>
        public EventHandler HideEvent
        {
            set
            {
                if (value == null)
                {
                    OnHideOverlay = null;
                }
                else
                {
                    OnHideOverlay += value;
                }
                if (OnShowOverlay != null && OnHideOverlay != null)
                {
                    Update();
                }
            }
        }
        /// <summary>
        /// 0 until Next is tapped; after that 2 if the constructor's solar-cell flag was true,
        /// otherwise 1. On the OK/Close paths it stays 0.
        /// </summary>
        public int ClickedNext
        {
            get
            {
                return mClickedNext;
            }
        }

      
    #region [ constructor ]

        public DAChargingOverlay()
        {
        }
    /// <summary>
    /// Only stores the two flags and makes the page background transparent. The interface argument
    /// is not read here, and no view is built until both events have handlers. WidthRequest and
    /// HeightRequest must be set before then, because Update and the scroll layouts copy them into
    /// fixed bounds.
    /// </summary>
    public DAChargingOverlay(IDACharging aDAChargingInterface = null,bool isSupportCenterButton = true,bool isSupportCenterSolarCell = true)
        {
            mFlag = isSupportCenterButton;
            mFlag2 = isSupportCenterSolarCell;
            BackgroundColor = Color.Transparent;
        }
        #endregion

        #region [ private method ]
        /// <summary>
        /// Assembles the popup from back to front: background, dimming layer, title bar, scroll
        /// view, and the separator on top, then animates it in and raises the show event. Example
        /// with WidthRequest 360 and HeightRequest 600: the background and dimming layer cover
        /// 360x600, the bar takes y 0 to 44, and the scroll view takes y 44 with height 556.
        /// </summary>
        private void Update()
        {
            
            if (bgImage == null)
            {
                bgImage = new DordarioImage
                {
                    Aspect = Aspect.Fill,
                    Source = mBackgroundSource,
                };
            }
            else
            {
                bgImage.Source = mBackgroundSource;
            }
            // Black at 30% alpha over the background image, so the white text and icons stay
            // readable.
            var upperSecoundLayer = new BoxView
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.3),
            };
            RelativeLayout navigationBar = CreateNavigationBar();
            
            mSeparator = new DordarioSeparator
            {
                IsVisible = false
            };
            // A true mFlag picks the layout with Next and Close; false picks the one with a single
            // OK button.
            RelativeLayout scrollLayout;
            if (mFlag)
            {
                scrollLayout = CreateScrollLayoutForSorlar();
            }
            else
            {
                scrollLayout = CreateScrollLayoutForBattery();
            }
            mScrollView = new ScrollView();
            mScrollView.Content = scrollLayout;

            mLayout = new AbsoluteLayout();
            // The bounds are fixed rectangles built from the current WidthRequest and
            // HeightRequest. If the request size changes afterwards, these children keep their old
            // bounds.
            AbsoluteLayout.SetLayoutBounds(bgImage, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, HeightRequest));
            mLayout.Children.Add(bgImage);

            AbsoluteLayout.SetLayoutBounds(upperSecoundLayer, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, HeightRequest));
            mLayout.Children.Add(upperSecoundLayer);

            AbsoluteLayout.SetLayoutBounds(navigationBar, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, 44));
            mLayout.Children.Add(navigationBar);
            // Starts just under the 44-unit title bar and fills the rest of the height, so only
            // the body scrolls while the bar stays in place.
            AbsoluteLayout.SetLayoutBounds(mScrollView, new Rectangle(0, TopMarginForPlatform2() + 44, WidthRequest, HeightRequest - TopMarginForPlatform2() - 44));
            mLayout.Children.Add(mScrollView);

            // Placed on the top edge of the scroll view, 0.5 high. It is added last so it draws
            // above the scrolling content.
            AbsoluteLayout.SetLayoutBounds(mSeparator, new Rectangle(0, TopMarginForPlatform2() + 44, WidthRequest, 0.5));
            mLayout.Children.Add(mSeparator);

            AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            Children.Add(mLayout);

            // Runs before the show event, so the show handlers are called while the slide-in is
            // still in progress.
            ShowLayoutAnimation(mLayout);

            // Subscribes the close handler. BackButtonPressed removes it again when it runs.
            OnBackButtonPressed += BackButtonPressed;

            ExecShowOverlay();
        }

        /// <summary>
        /// Builds the 44-high bar: a centred title spanning the full width with 42 units of margin
        /// on each side, a 20x20 close icon at (15,12), and a 40x40 tap area at (0,2) over that
        /// icon. The tap area is added after the icon, so it sits on top and receives the taps.
        /// </summary>
        private RelativeLayout CreateNavigationBar()
        {
            var grayView = new BoxView
            {
                AutomationId = "ATView_Close"
            };
            var icClose = new DordarioImage
            {
                Source = "cmn_btn_close_wh"
            };
            var title = new DordarioLabel
            {
                AutomationId = "ATLabel_Title",
                Text = AppResources.lack_of_charge,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                DesignFont = DordarioLabel.HIRA_KAKU_PRO_N_W6,
                FontSize = FONTSIZE,
                Margin = new Thickness(42.0, 0.0, 42.0, 0.0),
                MinimumFontSize = MINIMUM_FONTSIZE
            };
            var naviLayout = new RelativeLayout();
            naviLayout.Children.Add(title,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.Constant(44)
            );
            naviLayout.Children.Add(icClose,
                Constraint.Constant(15),
                Constraint.Constant(12),
                Constraint.Constant(20),
                Constraint.Constant(20)
            );
            naviLayout.Children.Add(grayView,
                Constraint.Constant(0),
                Constraint.Constant(2),
                Constraint.Constant(40),
                Constraint.Constant(40)
            );
            TapGestureRecognizer close = new TapGestureRecognizer();
            close.AutomationId = "ATRecognizer_Close";
            // The close tap ends in BackButtonPressed, so closing from the bar takes the cancel
            // path (state 1).
            close.Tapped += (sender, e) =>
            {
                tapCount++;
                if (tapCount == 1) {
                    BackButtonPressed(this, new EventArgs());
                }
            };
            grayView.GestureRecognizers.Add(close);
            return naviLayout;
        }

        /// <summary>
        /// Builds the scroll content for the single-button case: the description text from y 45,
        /// the guide image, a help row between two separators, then the OK button and a 15-high
        /// spacer under it.
        /// </summary>
        private RelativeLayout CreateScrollLayoutForBattery()
        {
            IDordarioTheme theme = App.Model.AppTheme();
            // Row width passed to SettingHelpButton: the request width minus 65 (15 + 35 + 15).
            // For example, 360 gives 295.
            var width = WidthRequest - (15 + 35 + 15);
            var label = new DordarioLabel
            {
                AutomationId = "ATView_Description",
                Text = AppResources.the_amount_of_charge_is_insufficient_ + "\r\n" + AppResources.please_use_the_watch_in_conditions +
                "\r\n" + AppResources.also_when_you_remove_the_watch + "\r\n\r\n" + AppResources.the_guideline_for_the_amount,
                Style = SettingsStyle.DescriptionTextStyle(),
                Margin = new Thickness(15, 0, 15, 0),
                LineSpacingExtra = 3
            };
            var icon = new DordarioImage
            {
                Source = "cmn_figure_guide01"
            };
            DordarioSeparator sp1 = new DordarioSeparator();
            var helpLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Recommended",
                Text = AppResources.daily_charging_recommended,
                Style = SettingsStyle.SettingCellNameStyle()
            };
            var item = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    helpLabel,
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(item, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(item, new Rectangle(0.0, 0.0, 1.0, 1.0));
            var button = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Recommended",
                Style = SettingsStyle.SettingHelpButton(helpLabel, width),
                Children = {
                    item
                }
            };
            // The help row only opens a web page. It does not touch tapCount, so the popup stays
            // open and can still be closed afterwards.
            button.Clicked += (s, a) =>
            {
                string uri = GarrezoAppPage.IsJapanese() ? JUDEN_JA_URI : JUDEN_EN_URI;
                Xamarin.Forms.Device.OpenUri(new Uri(uri));
            };

            DordarioSeparator sp2 = new DordarioSeparator();
            mBtnOK = new DordarioButton
            {
                AutomationId = "ATButton_OK",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Text = AppResources.ok,
                FontSize = 14,
                Spacing = 0
            };
            // OK goes through BackButtonPressed, so it takes the same cancel path (state 1) as the
            // close icon and leaves ClickedNext at 0.
            mBtnOK.Clicked += (sender, e) => { if (++tapCount == 1) BackButtonPressed(this, new EventArgs()); };
            var mBtnOK_baseLine = new BoxView();
            var scrollLayout = new RelativeLayout();
            scrollLayout.Children.Add(label,
                Constraint.Constant(0),
                Constraint.Constant(45),
                Constraint.RelativeToParent((parent) => { return parent.Width; })
            );
            // Centres the 240-wide image: parent.Width / 2 minus 120. Its top is 28.5 below the
            // bottom of the text.
            scrollLayout.Children.Add(icon,
                Constraint.RelativeToParent((parent) => { return ((parent.Width / 2) - (240 / 2)); }),
                Constraint.RelativeToView(label, (parent, view) =>
                {
                    return view.Y + view.Height + 30 - 1.5;
                }),
                Constraint.Constant(240),
                Constraint.Constant(60)
            );
            scrollLayout.Children.Add(sp1,
               Constraint.Constant(0),
               Constraint.RelativeToView(icon, (parent, view) =>
               {
                   return view.Y + view.Height + 30;
               }),
               Constraint.Constant(WidthRequest)
            );
            scrollLayout.Children.Add(button,
                Constraint.Constant(0),
                Constraint.RelativeToView(sp1, (parent, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent((parent) => { return parent.Width; })
            );
            scrollLayout.Children.Add(sp2,
                Constraint.Constant(0),
                Constraint.RelativeToView(button, (parent, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.Constant(WidthRequest)
            );
            // Pins OK near the bottom of the visible area when there is room, and otherwise places
            // it in the flow and shows the separator. Example on iOS with HeightRequest 600: the
            // visible height is 556. If sp2 ends at 400, the needed height is 495, which fits, so
            // OK sits at y 491 and the spacer ends at 556. If sp2 ends at 480, the needed height
            // is 575, so OK goes to y 510.
            scrollLayout.Children.Add(mBtnOK,
                Constraint.Constant(15),
                Constraint.RelativeToView(sp2, (parent, view) =>
                {
                    // Bottom the content would need if OK followed sp2: a 30 gap, the 50-high
                    // button and the 15 spacer.
                    var mPFY = view.Y + view.Height + 30 + 50 + 15;
                    var mHeight = HeightRequest - TopMarginForPlatform1() - 44;
                    if (mPFY > mHeight) {
                        mSeparator.IsVisible = true;
                        return (view.Y + view.Height + 30);
                    } else {
                        mSeparator.IsVisible = false;
                        return (HeightRequest - TopMarginForPlatform1() - 44 - 50 - 15);
                    }
                }),
                Constraint.RelativeToParent((parent) => { return parent.Width-30; }),
                Constraint.Constant(50)
            );
            // A 15-high empty BoxView below the button. It gives the relative layout 15 of bottom
            // padding when the content scrolls.
            scrollLayout.Children.Add(mBtnOK_baseLine,
                Constraint.Constant(0),
                Constraint.RelativeToView(mBtnOK, (parent, view) =>
                {
                    return view.Y + view.Height;
                }),
               Constraint.RelativeToParent((parent) => { return parent.Width-30; }),
               Constraint.Constant(15)
            );
            return scrollLayout;
        }

        /// <summary>
        /// Same as the battery layout down to sp2. It then places a Next button showing a centred
        /// label, and a Close button 10 below it, each 50 high, followed by a 15-high spacer.
        /// </summary>
        private RelativeLayout CreateScrollLayoutForSorlar()
        {
            IDordarioTheme theme = App.Model.AppTheme();
            var width = WidthRequest - (15 + 35 + 15);
            var label = new DordarioLabel
            {
                AutomationId = "ATView_Description",
                Text = AppResources.the_amount_of_charge_is_insufficient_ + "\r\n" + AppResources.please_use_the_watch_in_conditions +
                "\r\n" + AppResources.also_when_you_remove_the_watch + "\r\n\r\n" + AppResources.the_guideline_for_the_amount,
                Style = SettingsStyle.DescriptionTextStyle(),
                Margin = new Thickness(15, 0, 15, 0),
                LineSpacingExtra = 3
            };
            var icon = new DordarioImage
            {
                Source = "cmn_figure_guide01"
            };
            DordarioSeparator sp1 = new DordarioSeparator();
            var helpLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Recommended",
                Text = AppResources.daily_charging_recommended,
                Style = SettingsStyle.SettingCellNameStyle()
            };
            var item = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    helpLabel,
                    new DordarioImage()
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };
            AbsoluteLayout.SetLayoutFlags(item, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(item, new Rectangle(0.0, 0.0, 1.0, 1.0));
            var button = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Recommended",
                Style = SettingsStyle.SettingHelpButton(helpLabel, width),
                Children = {
                    item
                }
            };
            button.Clicked += (s, a) =>
            {
                string uri = GarrezoAppPage.IsJapanese() ? JUDEN_JA_URI : JUDEN_EN_URI;
                Xamarin.Forms.Device.OpenUri(new Uri(uri));
            };

            DordarioSeparator sp2 = new DordarioSeparator();
            mBtnNext = new DordarioButton
            {
                AutomationId = "ATButton_Next",
                Spacing = 0
            };
            var nextLabel = new DordarioLabel {
                AutomationId = "ATText_Next",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Text = AppResources.tap_here_if_your_watch_does_not,
                FontSize = 14,
                MinimumFontSize = MINIMUM_FONTSIZE
            };
            AbsoluteLayout.SetLayoutFlags(nextLabel, AbsoluteLayoutFlags.PositionProportional);
            // The label is centred in the button and is 60 narrower than the request width. With a
            // parent width close to WidthRequest, the button itself is only 30 narrower.
            AbsoluteLayout.SetLayoutBounds(nextLabel, new Rectangle(0.5, 0.5, WidthRequest - 60, AbsoluteLayout.AutoSize));
            mBtnNext.Children.Add(nextLabel);
            // Next is the only exit that uses state 0. It records ClickedNext before the slide-out
            // starts, so the value is set by the time the hide handlers run.
            mBtnNext.Clicked += (sender, e) =>
            {
                if (++tapCount != 1) {
                    return;
                }
                mClickedNext = mFlag2 ? 2 : 1;
                // State 0 runs ExecOk before the hide event. It shares tapCount with the close
                // paths, so only the first of them closes the popup.
                HideLayoutAnimation(mLayout, 0);
            };

            mBtnClose = new DordarioButton
            {
                AutomationId = "ATButton_Close",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                Text = AppResources.close,
                FontSize = 14,
                Spacing = 0
            };
            // Close on this layout behaves like OK on the other: it goes through BackButtonPressed
            // and takes the cancel path.
            mBtnClose.Clicked += (sender, e) => { if (++tapCount == 1) BackButtonPressed(this, new EventArgs()); };
            var mBtnClose_baseLine = new BoxView();

            var scrollLayout = new RelativeLayout();
            scrollLayout.Children.Add(label,
                Constraint.Constant(0),
                Constraint.Constant(45),
                Constraint.RelativeToParent((parent) => { return parent.Width; })
            );
            scrollLayout.Children.Add(icon,
                Constraint.RelativeToParent((parent) => { return ((parent.Width / 2) - (240 / 2)); }),
                Constraint.RelativeToView(label, (parent, view) =>
                {
                    return view.Y + view.Height + 30 - 1.5;
                }),
                Constraint.Constant(240),
                Constraint.Constant(60)
            );
            scrollLayout.Children.Add(sp1,
               Constraint.Constant(0),
               Constraint.RelativeToView(icon, (parent, view) =>
               {
                   return view.Y + view.Height + 30;
               }),
               Constraint.Constant(WidthRequest)
            );
            scrollLayout.Children.Add(button,
                Constraint.Constant(0),
                Constraint.RelativeToView(sp1, (parent, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent((parent) => { return parent.Width; })
            );
            scrollLayout.Children.Add(sp2,
                Constraint.Constant(0),
                Constraint.RelativeToView(button, (parent, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.Constant(WidthRequest)
            );
            // Same rule as the OK button, but reserving 155 for Next, the 10 gap, Close and the
            // spacer. Example on Android with HeightRequest 600: the visible height is 553. If sp2
            // ends at 350, the total is 505, which fits, so Next sits at y 428, Close at 488, and
            // the spacer ends exactly at 553.
            scrollLayout.Children.Add(mBtnNext,
                Constraint.Constant(15),
                Constraint.RelativeToView(sp2, (parent, view) =>
                {
                    var mPFY = view.Y + view.Height
                        + 30
                        + 50
                        + 10
                        + 50
                        + 15;
                    var mHeight = HeightRequest - TopMarginForPlatform1() - 44;
                    if (mPFY > mHeight) {
                        mSeparator.IsVisible = true;
                        return (view.Y + view.Height + 30);
                    } else {
                        mSeparator.IsVisible = false;
                        return (HeightRequest - TopMarginForPlatform1() - 44 - 50 - 10 - 50 - 15);
                    }
                }),
                Constraint.RelativeToParent((parent) => { return parent.Width-30; }),
                Constraint.Constant(50)
            );
            // Close follows Next with a 10 gap, so it moves with whichever position the Next
            // constraint picked.
            scrollLayout.Children.Add(mBtnClose,
                Constraint.Constant(15),
                Constraint.RelativeToView(mBtnNext, (parent, view) =>
                {
                    return view.Y + view.Height + 10;
                }),
               Constraint.RelativeToParent((parent) => { return parent.Width-30; }),
               Constraint.Constant(50)
            );
            scrollLayout.Children.Add(mBtnClose_baseLine,
                Constraint.Constant(0),
                Constraint.RelativeToView(mBtnClose, (parent, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.Constant(15)
            );
            return scrollLayout;
        }

        /// <summary>
        /// Counts toward the shared tapCount like the buttons do. It returns true even when the
        /// press is ignored, which reports the back press as handled.
        /// </summary>
        public override bool SendBackButtonPressed()
        {
            tapCount++;
            if (tapCount == 1)
            {
                BackButtonPressed(this, new EventArgs());
            }
            return true;
        }

        /// <summary>
        /// The common cancel route. It drops its own OnBackButtonPressed subscription and starts
        /// the slide-out with state 1, so ExecCancel and then the hide event run when the animation
        /// finishes.
        /// </summary>
        private void BackButtonPressed(object sender, EventArgs e)
        {
            OnBackButtonPressed -= BackButtonPressed;
            HideLayoutAnimation(mLayout, 1);
        }

        /// <summary>
        /// Fades the layout from opacity 0 to 1 while moving it up from HeightRequest below its
        /// place to 0. A null layout is skipped.
        /// </summary>
        private void ShowLayoutAnimation(View aLayout)
        {
            if (aLayout != null)
            {
                var animation = new Animation();
                // Set before the commit, so the layout does not show at full opacity before the
                // first frame.
                aLayout.Opacity = 0;
                Action<double> action1 = v => { aLayout.Opacity = v; };
                AnimUtils.AddAnimation(animation, action1, ANIM_MAX_TIME, 50, 200, 0, 1, Easing.Linear);

                Action<double> action2 = v => { aLayout.TranslationY = v; };
                AnimUtils.AddAnimation(animation, action2, ANIM_MAX_TIME, 50, 200, HeightRequest, 0, Easing.Linear);

                // Commit with a 20 ms frame rate over ANIM_MAX_TIME. No easing is given here, and
                // no finished or repeat callback.
                animation.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME, null, null, null);
            }
        }

        /// <summary>
        /// Reverse of the show animation: fades out and slides down by HeightRequest. The state
        /// argument picks the callback: 0 means ExecOk then hide, 1 means ExecCancel then hide. The
        /// default of 9 runs neither.
        /// </summary>
        private void HideLayoutAnimation(View aLayout, int aStateParCtAndBtn = 9)
        {
            if (aLayout != null)
            {
                var animation = new Animation();
                Action<double> action1 = v => { aLayout.Opacity = v; };
                AnimUtils.AddAnimation(animation, action1, ANIM_MAX_TIME, 50, 200, 1, 0, Easing.Linear);

                Action<double> action2 = v => { aLayout.TranslationY = v; };
                AnimUtils.AddAnimation(animation, action2, ANIM_MAX_TIME, 50, 200, 0, HeightRequest, Easing.Linear);

                // Only this finished callback raises the hide event after a tap or a back press,
                // so hide handlers run after the slide-out ends, not when the button is tapped.
                animation.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME, null, (p1, p2) => {
                    if (aStateParCtAndBtn == 0) {
                        ExecOk();
                        ExecHideOverlay();
                    } else if (aStateParCtAndBtn == 1) {
                        ExecCancel();
                        ExecHideOverlay();
                    }
                }, null);
            }
        }

        /// <summary>
        /// Invokes the handlers added through ShowEvent, if any. With none, nothing happens.
        /// </summary>
        public void ExecShowOverlay()
        {
            if (OnShowOverlay != null)
            {
                OnShowOverlay(this, new EventArgs());
            }
        }
        /// <summary>
        /// Raised at the end of the slide-out, and again from ExecErased.
        /// </summary>
        public void ExecHideOverlay()
        {
            if (OnHideOverlay != null)
            {
                OnHideOverlay(this, new EventArgs());
            }
        }
        /// <summary>
        /// Keeps the base erase behaviour, then raises the hide event, so hide handlers also hear
        /// about removals that skip the slide-out.
        /// </summary>
        protected override void ExecErased()
        {
            base.ExecErased();
            ExecHideOverlay();

        }

        /// <summary>
        /// Top offset used only in the button position maths: 0 on iOS and 3 on any other platform.
        /// On Android it lowers the usable height by 3, for example from 556 to 553.
        /// </summary>
        private double TopMarginForPlatform1()
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                return 0;
            }
            return 3;
        }

        /// <summary>
        /// Top offset for the background, dimming layer, title bar, scroll view and separator. It
        /// returns 0 on every platform.
        /// </summary>
        private double TopMarginForPlatform2()
        {
            return 0;
        }
        #endregion
    }
}
