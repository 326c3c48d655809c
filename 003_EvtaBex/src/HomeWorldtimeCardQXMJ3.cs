/*
 * Shows two city clocks under an animated watch, with world time in the left half and home time in
 * the right, and lets a connected watch swap the two cities. On each appearance RefreshCityInfo
 * reads the cities from the current watch, or uses fixed fallback cities, and registers both info
 * views with the navigation's clock updater. The transition callbacks fade the info lines, the map
 * background and the watch menu in and out. The swap button starts a 6.5 s animation that ends
 * with the send button on screen; sending writes the swap to the watch behind a loading overlay,
 * and the write response starts the finish animation. Cancel and back run a capture-based
 * cross-fade, and RevertViewsAfterSwapAnimation resets everything at once; the three view lists,
 * the two swap cities and the two animation names are the state these steps share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;

using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// A card item driven by a CardNavigationControlQXMJ3, which supplies the watch view, the clock
	/// updater, the tabs and the owner page that the animations run on.
	/// </summary>
	internal class HomeWorldtimeCardQXMJ3 : CardItemQXMJ3
	{
        /// <summary>
        /// Timing values for the base card's swipe, page show and page hide animations, handed to
        /// it in the constructor.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;
        internal const uint PAGE_SHOW_ANIM_DURATION = 800;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;
        /// <summary>
        /// The swap icon is 25 by 20, and LayoutContents gives it a 44 by 44 area; padding of
        /// (44-25)/2 = 9.5 horizontally and (44-20)/2 = 12 vertically centres the icon in that
        /// area.
        /// </summary>
        public static readonly double SWAP_BUTTON_ICON_WIDTH = 25;
        public static readonly double SWAP_BUTTON_ICON_HEIGHT = 20;
        public static readonly double SWAP_BUTTON_SIZE = 44;

        /// <summary>
        /// The cancel button's text size and height also feed the arithmetic that places it
        /// vertically in LayoutContents.
        /// </summary>
        private static readonly double CANCEL_BUTTON_TEXT_SIZE = 13;
        private static readonly double CANCEL_BUTTON_HEIGHT = 65;

        /// <summary>
        /// Used only to recompute mIsChina each time the card starts appearing.
        /// </summary>
        private readonly LocationManager mLocationManager = LocationManager.Instance;
        /// <summary>
        /// The current watch is asked for on every use instead of being cached, so a watch that
        /// connects or disconnects between calls is seen at once.
        /// </summary>
        private readonly IWatchProvider mWatchProvider;
        /// <summary>
        /// When true, the map background is held at opacity 0 and is left out of the swap fade
        /// lists, so no animation brings it back.
        /// </summary>
        private bool mIsChina;

        // Views
        private HomeWorldtimeCityInfoViewQXMJ3 mWtInfoView;
        private HomeWorldtimeCityInfoViewQXMJ3 mHtInfoView;
        private DordarioImageButton mSwapButton;
        private DordarioButton mSendButton, mCancelButton;
        private DordarioLabel mMessageLabel;
        /// <summary>
        /// A dark layer with alpha 76 out of 255, about 30% black. It is laid out one card height
        /// below the card and is pulled up over the card only in swap mode.
        /// </summary>
        private BoxView mMaskView;
        /// <summary>
        /// Set only while a swap write to the watch is pending. The write response handler or
        /// OnDisappearingStarted hides it and clears it.
        /// </summary>
        private LoadingOverlay mOverlay;
        private DordarioImage mInfoLine, mHorizInfoPoint, mMapBg;
        private BoxView mHorizInfoLine, mVertInfoLine;
        private DordarioButton mWorldtimeButton;
        /// <summary>
        /// Covers the whole card and holds a screen capture during the cancel animation; at other
        /// times it is hidden and has no source.
        /// </summary>
        private Image mCancelView;

        // Variables for city info
        private City mWtCityForSwap, mHtCityForSwap;

        // Variables for swap animation
        private string mSwapAnimName, mSwapFinishAnimName;
        /// <summary>
        /// Views dimmed to 0 when swap mode starts. The finish, cancel and revert paths bring them
        /// back to 1 and then empty the list.
        /// </summary>
        private List<View> mFadedOutViews = new List<View>();
        /// <summary>
        /// The mask, the cancel button and the message label. The list is non-empty only while swap
        /// mode is active, which is what IsInSwapCity tests.
        /// </summary>
        private List<View> mFadedInViews = new List<View>();
        /// <summary>
        /// Views moved during the swap. The cancel path resets their translation, and the watch
        /// view returns to its WatchOffset instead of to zero.
        /// </summary>
        private List<View> mTranslatedViews = new List<View>();

        /// <summary>
        /// The setter casts to the QXMJ3 control, which gives null for any other type, and passes
        /// the result to both info views. This is needed because the views are built in the
        /// constructor before any navigation is set, so they first receive null.
        /// </summary>
        public override CardNavigationControl CardNavigation
        {
            get
            {
                return mCardNavigation;
            }
            set
            {
                mCardNavigation = value as CardNavigationControlQXMJ3;
                mHtInfoView.CardNavigation = mCardNavigation;
                mWtInfoView.CardNavigation = mCardNavigation;
            }
        }
        /// <summary>
        /// Null when there is no provider. Callers tell watch kinds apart with type tests on the
        /// result.
        /// </summary>
        internal SyraZo.IWatch Watch
        {
            get
            {
                if (mWatchProvider != null)
                    return mWatchProvider.GetWatch();
                return null;
            }
        }

        private CardNavigationControlQXMJ3 mCardNavigation;
        /// <summary>
        /// Swap mode is recognised only by the faded-in list holding views.
        /// ExecuteSwapHtWtAnimation fills it, and the finish animation, the cancel reset and
        /// RevertViewsAfterSwapAnimation clear it.
        /// </summary>
        private bool IsInSwapCity
        {
            get
            {
                return mFadedInViews.Count > 0;
            }
        }

        /// <summary>
        /// Sets the base card's title and timings, then builds the views. mCardNavigation is still
        /// null at this point, so the info views get their navigation later through the
        /// CardNavigation setter.
        /// </summary>
        public HomeWorldtimeCardQXMJ3(IWatchProvider watchProvider)
        {
            mWatchProvider = watchProvider;
            TabTitle = AppResources.world_time_big;
            WaveBottomMargin = 0;
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            InitContent();
        }

        /// <summary>
        /// Creates every view and adds it as a card element. Most decorative views are
        /// InputTransparent, so taps on the city area reach the transparent world-time button that
        /// LayoutContents places over the left info view.
        /// </summary>
        private void InitContent()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.InitContent()");
            IDordarioTheme theme = App.Model.AppTheme();

            // The mask does not take input, so it never blocks the cancel button that is shown
            // above it.
            mMaskView = new BoxView
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 76),
                InputTransparent = true
            };
            Elements.Add(new CardItemElement { View = mMaskView});

            mMapBg = new DordarioImage { Source = "cmn_map_bg",
                InputTransparent = true };
            Elements.Add(new CardItemElement { View = mMapBg});

            mWtInfoView = new HomeWorldtimeCityInfoViewQXMJ3(mCardNavigation, false);
            mWtInfoView.InputTransparent = true;
            Elements.Add(new CardItemElement { View = mWtInfoView });

            // A transparent tap target laid over the world-time info view with the same bounds.
            // RefreshCityInfo shows it and makes it take input only for a connected watch.
            mWorldtimeButton = new DordarioButton();
            mWorldtimeButton.AutomationId = "ATImage_Disclosure";
            mWorldtimeButton.BackgroundColor = Color.Transparent;
            mWorldtimeButton.Clicked += MWorldtimeButton_Clicked;
            Elements.Add(new CardItemElement { View = mWorldtimeButton });

            mHtInfoView = new HomeWorldtimeCityInfoViewQXMJ3(mCardNavigation, true);
            mHtInfoView.InputTransparent = true;
            Elements.Add(new CardItemElement { View = mHtInfoView });

            mInfoLine = new DordarioImage { Source = "qx_mj3_infoline", 
                InputTransparent = true };
            Elements.Add(new CardItemElement { View = mInfoLine });
            mHorizInfoLine = new BoxView { BackgroundColor = Color.FromHex("008AD7"), 
                InputTransparent = true };
            Elements.Add(new CardItemElement { View = mHorizInfoLine });
            mHorizInfoPoint = new DordarioImage { Source = "qx_mj3_infoline_side", 
                InputTransparent = true};
            Elements.Add(new CardItemElement { View = mHorizInfoPoint });
            mVertInfoLine = new BoxView { BackgroundColor = Color.FromHex("008AD7"), 
                InputTransparent = true};
            Elements.Add(new CardItemElement { View = mVertInfoLine });

            // Laid out just below the card's bottom edge. The swap animation's last step slides it
            // up into view, and the finish animation slides it back.
            mSendButton = new DordarioButton
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH), 
                Source = "cmn_button_icon_send_watch",
                Text = AppResources.send_setting_to_watch,
            };
            mSendButton.Clicked += MSendButton_Clicked;
            Elements.Add(new CardItemElement { View = mSendButton });

            // Shown only in swap mode. Its fixed height of 65 enters the cancelHeight formula in
            // LayoutContents.
            mCancelButton = new DordarioButton
            {
                AutomationId = "ATButton_Cancel",
                BackgroundColor = Color.Transparent,
                Text = AppResources.cancel,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                FontSize = CANCEL_BUTTON_TEXT_SIZE,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                HeightRequest = CANCEL_BUTTON_HEIGHT,
                Spacing = 0
            };
            mCancelButton.Clicked += MCancelButton_Clicked;
            Elements.Add(new CardItemElement { View = mCancelButton });

            // Guide text for swap mode; it fades in together with the cancel button.
            mMessageLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Guide",
                Text = AppResources.the_main_hands_lower_dial_small_hands_are_switched,
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                InputTransparent = true
            };
            Elements.Add(new CardItemElement { View = mMessageLabel });

            // The Padding centres the 25 by 20 icon inside the 44 by 44 bounds that LayoutContents
            // assigns.
            mSwapButton = new DordarioImageButton
            {
                AutomationId = "ATButton_Swap",
                Source = "cmn_button_exchange_time",
                WidthRequest = SWAP_BUTTON_ICON_WIDTH,
                HeightRequest = SWAP_BUTTON_ICON_HEIGHT,
                Padding = new Thickness((SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_WIDTH) / 2, 
                    (SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_HEIGHT) / 2)
            };
            mSwapButton.Clicked += MSwapButton_Clicked;
            Elements.Add(new CardItemElement { View = mSwapButton });

            // Starts fully transparent and hidden; only the cancel animation gives it an image and
            // makes it visible.
            mCancelView = new Image
            {
                Opacity = 0,
                IsVisible = false
            };
            Elements.Add(new CardItemElement { View = mCancelView });
        }

        /// <summary>
        /// Places every element from the parent size after the base layout. For a 375-wide card,
        /// halfWidth is 187.5, so the world-time view and its button span x 0 to 187.5, the
        /// home-time view spans 187.5 to 375, and both share one row.
        /// </summary>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.LayoutContents({0}, {1})",
                parentWidth, parentHeight);
            base.LayoutContents(parentWidth, parentHeight);

            // The watch is centred horizontally, and its centre sits at 33% of the card height.
            WatchBounds = new Rectangle((parentWidth - CardNavigation.WATCH_WIDTH) / 2.0,
                parentHeight * 0.33f - CardNavigation.WATCH_HEIGHT / 2.0,
                CardNavigation.WATCH_WIDTH, CardNavigation.WATCH_HEIGHT);

            // The info row sits 24 units above the tab strip, measured from the bottom of the
            // card.
            double y = parentHeight - CardNavigationControl.TAB_HEIGHT - 24 - HomeWorldtimeCityInfoViewQXMJ3.HEIGHT;
            double halfWidth = parentWidth / 2f;
            Rectangle bounds = new Rectangle(0, y, halfWidth, HomeWorldtimeCityInfoViewQXMJ3.HEIGHT);

            FindElement(mWtInfoView).Bounds = bounds;
            FindElement(mWorldtimeButton).Bounds = bounds;

            // The swap button is centred both ways within the info row, on the line between the
            // two halves; for width 375 its x is (375-44)/2 = 165.5.
            Rectangle swapButtonBounds = new Rectangle(
                (parentWidth - SWAP_BUTTON_SIZE) / 2, y + (HomeWorldtimeCityInfoViewQXMJ3.HEIGHT - SWAP_BUTTON_SIZE) / 2,
                SWAP_BUTTON_SIZE, SWAP_BUTTON_SIZE);
            FindElement(mSwapButton).Bounds = swapButtonBounds;

            // The same row rectangle is shifted right by half the width to give the home-time
            // view's bounds.
            bounds = bounds.Offset(new Point(halfWidth, 0));
            FindElement(mHtInfoView).Bounds = bounds;
            // Each info view gets its width so it can lay out its own children.
            mHtInfoView.LayoutContents(halfWidth);
            mWtInfoView.LayoutContents(halfWidth);

            // The send button starts at y = parentHeight, so it is off screen until the swap
            // animation translates it up by its own height.
            FindElement(mSendButton).Bounds = new Rectangle(0, parentHeight,
                parentWidth, 65);
            // With height 65 and text size 13 this is 39 - 26 - 13 = 0, so the cancel button's top
            // falls exactly at the status bar height.
            double cancelHeight = 39 - (CANCEL_BUTTON_HEIGHT - CANCEL_BUTTON_TEXT_SIZE) / 2
                        - CANCEL_BUTTON_TEXT_SIZE + DordarioViewConstants.STATUS_BAR_HEIGHT;
            FindElement(mCancelButton).Bounds = new Rectangle(15, cancelHeight,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            // The guide label starts 80 below the status bar, or 50 below it on 4:3 screens.
            double guideHeight = 80 + DordarioViewConstants.STATUS_BAR_HEIGHT;
            if (App.ScreenType == App.AppScreenType.ScreenType4_3)
                guideHeight -= 30;
            FindElement(mMessageLabel).Bounds = new Rectangle(15, guideHeight,
                parentWidth - 30, AbsoluteLayout.AutoSize);
            // The mask is one full card height below the card; ExecuteSwapHtWtAnimation sets
            // TranslationY to -Height to bring it to the top.
            FindElement(mMaskView).Bounds = new Rectangle(0, parentHeight, parentWidth, parentHeight);
            FindElement(mCancelView).Bounds = new Rectangle(0, 0, parentWidth, parentHeight);

            // The 162 by 105 info line image is centred horizontally, with its top 40 below the
            // watch centre.
            Rectangle infoLineBounds = new Rectangle(
                (parentWidth - 162) / 2, WatchBounds.Center.Y + 40, 162, 105);
            FindElement(mInfoLine).Bounds = infoLineBounds;

            Rectangle wtBounds = FindElement(mWtInfoView).Bounds;
            // The small point image sits 48 right of the world-time view's centre and half a unit
            // below that view's top.
            Rectangle horizInfoPointBounds = new Rectangle(
                wtBounds.Center.X + 43 + 5, wtBounds.Y + 0.5, 9, 7);
            FindElement(mHorizInfoPoint).Bounds = horizInfoPointBounds;
            // The horizontal line runs from the point's centre to the card's middle; the extra 0.5
            // lets it meet the 1-wide vertical line, which is centred on parentWidth/2. For width
            // 375 the point's centre x is 146.25, so the line is 188 - 146.25 = 41.75 wide.
            Rectangle horizInfoLineBounds = new Rectangle(
                horizInfoPointBounds.Center.X, horizInfoPointBounds.Center.Y - 0.5, 
                parentWidth / 2 + 0.5 - horizInfoPointBounds.Center.X, 1);
            FindElement(mHorizInfoLine).Bounds = horizInfoLineBounds;
            // The vertical line starts 1 above the info image's bottom so the two overlap, and it
            // reaches down to the bottom of the horizontal line.
            double vertInfoLineTop = infoLineBounds.Bottom - 1;
            Rectangle vertInfoLineBounds = new Rectangle(
                parentWidth / 2 - 0.5, vertInfoLineTop, 1, horizInfoLineBounds.Bottom - vertInfoLineTop);
            FindElement(mVertInfoLine).Bounds = vertInfoLineBounds;

            // The map keeps its 576:342 aspect ratio; for width 375 its height is about 222.7, and
            // its bottom edge sits 20 above the card bottom.
            double imageRatio = 576f / 342f;
            double mapHeight = parentWidth / imageRatio;
            FindElement(mMapBg).Bounds = new Rectangle(0, parentHeight - 20 - mapHeight,
                parentWidth, mapHeight);
        }

        /// <summary>
        /// Resets the swap-mode views and the info lines to transparent and refreshes the cities.
        /// For a page transition, the info lines show only for a connected watch and the map shows
        /// unless mIsChina; in other cases both start hidden.
        /// </summary>
        public override void OnAppearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.OnAppearingStarted({0})", isPageTransition);
            base.OnAppearingStarted(isPageTransition);

			// Decided again on every appearance, because the map and the swap fade lists depend on
			// it.
			mIsChina = mLocationManager.GetCountryCode() == CountryCode.CN ||
			           mLocationManager.GetCountryCode() == CountryCode.CN ;

            // Reads the cities and connection state before the watch menu mode and the opacities
            // are set below.
            RefreshCityInfo();
            
            // A page transition puts the watch view straight into the world time menu mode, with
            // no fade.
            if (isPageTransition)
                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);

            mCancelButton.Opacity = 0;
            mMaskView.Opacity = 0;
            mMessageLabel.Opacity = 0;
            mInfoLine.Opacity = 0;
            mHorizInfoLine.Opacity = 0;
            mHorizInfoPoint.Opacity = 0;
            mVertInfoLine.Opacity = 0;
            if (isPageTransition) {
                bool isConnectingWatch = this.Watch is SyraZo.ConnectingWatch; 
                SetInfoLineVisible(isConnectingWatch);
                mMapBg.Opacity = (mIsChina ? 0 : 1);
            } else {
                SetInfoLineVisible(false);
                mMapBg.Opacity = 0;
            }
       }
        /// <summary>
        /// Hides the swap-mode views once the appearance ends. The swap button stays visible only
        /// while the current watch is a ConnectingWatch.
        /// </summary>
        public override void OnAppearingFinished()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.OnAppearingFinished()");
            base.OnAppearingFinished();
            
            mCancelButton.IsVisible = false;
            mMessageLabel.IsVisible = false;
            mMaskView.IsVisible = false;
			bool isConnectingWatch = this.Watch is SyraZo.ConnectingWatch; 
			mSwapButton.IsVisible = isConnectingWatch;
        }

        /// <summary>
        /// Unsubscribes from write responses and removes any loading overlay, so a response that
        /// arrives after the card starts leaving is not handled here.
        /// </summary>
        public override void OnDisappearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.OnDisappearingStarted()");
            base.OnDisappearingStarted(isPageTransition);

            ConnectingWatch watch = this.Watch as ConnectingWatch;
            if (watch != null)
                watch.OnWriteResponse -= Watch_OnWriteResponse;
            if (mOverlay != null)
            {
                CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                mOverlay = null;
            }
        }
        /// <summary>
        /// If the card leaves while swap mode is active, its views are put back at once.
        /// </summary>
        public override void OnDisappearingFinished()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.OnDisappearingFinished()");
            base.OnDisappearingFinished();
            if (IsInSwapCity)
                RevertViewsAfterSwapAnimation();
        }

        /// <summary>
        /// Back is taken over only when this card is current and in swap mode, where it acts like
        /// the cancel button; otherwise the base card handles it.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            bool handled = false;
            if (CardNavigation.CurrentCard == this && IsInSwapCity)
            {
                MCancelButton_Clicked(null, null);
                handled = true;
            }
            
            if (!handled)
                handled = base.OnBackButtonPressed();
            
            return handled;
        }

        /// <summary>
        /// Registers page animations for the transition. When appearing, the info views use the
        /// range 0 to 0.5, while the info lines, the map and the menu fade use 0.5 to 1. When
        /// disappearing, the lines and the map run from 1 to 0 over the whole range.
        /// </summary>
        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.InitTransitionAnimations({0}, {1})",
                      willAppear, aAnimate);
            base.InitTransitionAnimations(willAppear, aAnimate);

            // The connection state is read fresh for each transition rather than taken from
            // RefreshCityInfo.
            bool isConnected = mWatchProvider.GetWatch() is ConnectingWatch;
            if (willAppear)
            {
                if (isConnected)
                {
                    CardAnimation infoLineAnimation = new CardAnimation(
                        0.5, 1,
                        (o) =>
                        {
                            mInfoLine.Opacity = o;
                            mVertInfoLine.Opacity = o;
                            mHorizInfoLine.Opacity = o;
                            mHorizInfoPoint.Opacity = o;
                        },
                        0, 1);
                    AddPageCardAnimation(infoLineAnimation);
                }
                
                CardAnimation infoAnimation = new CardAnimation(
                    0, 0.5,
                    (o) =>
					{
						// The info views get isConnected so they can adjust their own opacity for
						// it. For an unconnected watch the swap button's opacity is multiplied by
						// 0, so it stays hidden.
						mWtInfoView.SetOpacity(o, isConnected);
                        mHtInfoView.SetOpacity(o, isConnected);
						mSwapButton.Opacity = (isConnected ? 1 : 0) * o;
					},
                    0, 1);
                AddPageCardAnimation(infoAnimation);
                
                CardAnimation mapBgAnimation;
                // With mIsChina no map animation is registered, and the map is pinned to 0 at
                // once.
                if (mIsChina)
                    mMapBg.Opacity = 0;
                else
                {
                    mapBgAnimation = new CardAnimation(
                        0.5, 1,
                        (o) => mMapBg.Opacity = o,
                        0, 1);
                    AddPageCardAnimation(mapBgAnimation);
                }

                // Fades the watch view into the world time menu mode during the second half of the
                // transition.
                CardAnimation menuAnimation = new CardAnimation(
                    0.5, 1,
                    (p) => {
                        CardNavigation.WatchView.FadeCasioMenuMode(
                            WatchView.WatchMode.CasioMenu_WorldTimeTop, p);
                    },
                    0, 1);
                AddPageCardAnimation(menuAnimation);
            }
            else
            {
                // The info lines fade out only when they could have been shown, which is for a
                // connected watch.
                if (isConnected)
                {
                    CardAnimation infoLineAnimation = new CardAnimation(
                        0, 1,
                        (o) =>
                        {
                            mInfoLine.Opacity = o;
                            mVertInfoLine.Opacity = o;
                            mHorizInfoLine.Opacity = o;
                            mHorizInfoPoint.Opacity = o;
                        },
                        1, 0);
                    AddPageCardAnimation(infoLineAnimation);
                }
                
                if (mIsChina)
                    mMapBg.Opacity = 0;
                else
                {
                    CardAnimation mapBgAnimation = new CardAnimation(
                        0, 1,
                        (o) => mMapBg.Opacity = o,
                        1, 0);
                    AddPageCardAnimation(mapBgAnimation);
                }
            }
        }

        /// <summary>
        /// Sets the final values directly, so the card ends in the same state wherever the
        /// transition's progress stopped.
        /// </summary>
        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.OnTransitionAnimationFinished({0})",
                      willAppear);
            base.OnTransitionAnimationFinished(willAppear);

            bool isConnected = mWatchProvider.GetWatch() is ConnectingWatch;
            if (willAppear)
            {
                if (isConnected)
                {
                    mInfoLine.Opacity = 1;
                    mVertInfoLine.Opacity = 1;
                    mHorizInfoLine.Opacity = 1;
                    mHorizInfoPoint.Opacity = 1;
                }
                mMapBg.Opacity = (mIsChina ? 0 : 1);
                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);
            }
            else
            {
                if (isConnected)
                {
                    mInfoLine.Opacity = 0;
                    mVertInfoLine.Opacity = 0;
                    mHorizInfoLine.Opacity = 0;
                    mHorizInfoPoint.Opacity = 0;
                }
                mMapBg.Opacity = 0;
            }
        }

        /// <summary>
        /// Takes the cities from a ConnectingWatch or a RegisteredWatch; any other watch or none
        /// leaves them null, and the fallback cities are used. The clock updater is stopped while
        /// the views are re-registered and is restarted only if it was running before.
        /// </summary>
        private void RefreshCityInfo()
        {
            City htCity = null, wtCity = null;
            bool isConnected = false;
            if (this.Watch != null)
            {
                if (this.Watch is ConnectingWatch)
                {
                    isConnected = true;
                    ConnectingWatch watch = this.Watch as ConnectingWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
                else if (this.Watch is RegisteredWatch)
                {
                    RegisteredWatch watch = this.Watch as RegisteredWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
            }

            // Remember whether the updater was running, so refreshing does not start clocks that
            // were meant to be stopped.
            bool isClockUpdaterRunning = CardNavigation.IsClockUpdaterRunning;
            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);
            // Both cities are needed. If either is missing, both views get the cities with ids 281
            // and 202.
            if (htCity != null && wtCity != null)
            {
                mHtInfoView.SetCity(htCity);
                mWtInfoView.SetCity(wtCity);
                CardNavigation.RegisterClock(mHtInfoView, htCity);
                CardNavigation.RegisterClock(mWtInfoView, wtCity);
            }
            else
            {
                City nagoyaCity = CityData.Instance.GetCity(281);
                City newYorkCity = CityData.Instance.GetCity(202);
                mHtInfoView.SetCity(nagoyaCity);
                mWtInfoView.SetCity(newYorkCity);
                CardNavigation.RegisterClock(mHtInfoView, nagoyaCity);
                CardNavigation.RegisterClock(mWtInfoView, newYorkCity);
            }

            // Only a ConnectingWatch counts as connected. A RegisteredWatch shows its cities but
            // leaves the swap button hidden and the world-time button hidden and not taking input.
            mHtInfoView.SetIsConnected(isConnected);
            mWtInfoView.SetIsConnected(isConnected);
			mSwapButton.Opacity = (isConnected ? 1 : 0);
            mSwapButton.IsVisible = isConnected;
			mWorldtimeButton.IsVisible = isConnected;
            mWorldtimeButton.InputTransparent = !isConnected;

            // The watch view's world-time display follows the world-time city read above.
            WatchView watchView = CardNavigation.WatchView;
            watchView.AdjustWorldCity(wtCity);

            // Restarts the updater only if it was running, which keeps the state RefreshCityInfo
            // found.
            if (isClockUpdaterRunning)
                CardNavigation.StartClockUpdater();
        }

        /// <summary>
        /// Uses the same city lookup as RefreshCityInfo. The tracking call needs both city names,
        /// so it is skipped when either city is missing.
        /// </summary>
        private void MWorldtimeButton_Clicked(object sender, EventArgs e)
        {
            City wtCity = null, htCity = null;
            if (Watch != null)
            {
                if (this.Watch is ConnectingWatch)
                {
                    ConnectingWatch watch = this.Watch as ConnectingWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
                else if (this.Watch is RegisteredWatch)
                {
                    RegisteredWatch watch = this.Watch as RegisteredWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
            }
            AdobeAnalytics.AdobeMobileAnalytics analytics = 
                AdobeAnalytics.AdobeMobileAnalytics.Instance;
            if (htCity != null && wtCity != null)
                analytics.ActionStartWorldTimeSetting(htCity.CityName, wtCity.CityName);
                       
            // Settings open only outside swap mode and with a connected watch. The analytics call
            // above runs first whenever the watch supplies both cities.
            if (IsInSwapCity == false && this.Watch is SyraZo.ConnectingWatch)
                CardNavigation.Owner.Navigation.Push(new WorldtimePage(), 
                                                      AppModel.CreatePlainBackgroundView());
        }

        /// <summary>
        /// An async void event handler. The tracking runs for any watch that supplies both cities,
        /// but only a ConnectingWatch can go further: it gets an alert when the watch does not
        /// allow swapping, or starts the swap animation when not already in swap mode.
        /// </summary>
        private async void MSwapButton_Clicked(object sender, EventArgs e)
        {
            City wtCity = null, htCity = null;
            if (Watch != null)
            {
                if (this.Watch is ConnectingWatch)
                {
                    ConnectingWatch watch = this.Watch as ConnectingWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
                else if (this.Watch is RegisteredWatch)
                {
                    RegisteredWatch watch = this.Watch as RegisteredWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
            }
            AdobeAnalytics.AdobeMobileAnalytics analytics = 
                AdobeAnalytics.AdobeMobileAnalytics.Instance;
            if (htCity != null && wtCity != null)
                analytics.ActionStartWorldTimeSwitching(htCity.CityName, wtCity.CityName);
            ConnectingWatch watch2 = mWatchProvider.GetWatch() as ConnectingWatch;
            if (watch2 != null)
            {
                if (!watch2.EnabledSwapHTWTCity)
                    await CardNavigation.Owner.DisplayAlert("", AppResources.city_swapping_is_not, AppResources.ok);
                else
                {
                    if (!IsInSwapCity)
                        ExecuteSwapHtWtAnimation();
                }
            }
        }

        /// <summary>
        /// Only a ConnectingWatch is written to. The overlay is shown and the response handler is
        /// attached before WriteSwapHTWTCity is called, so the response cannot arrive before
        /// anything is listening.
        /// </summary>
        private void MSendButton_Clicked(object sender, EventArgs e)
        {
            ConnectingWatch watch = this.Watch as ConnectingWatch;
            if (watch != null)
            {
                mOverlay = new LoadingOverlay();
                CardNavigation.Owner.Navigation.ShowOverlay(mOverlay);
                watch.OnWriteResponse += Watch_OnWriteResponse;
                watch.WriteSwapHTWTCity();
                AdobeAnalytics.AdobeMobileAnalytics analytics =
                    AdobeAnalytics.AdobeMobileAnalytics.Instance;
                analytics.ActionStartBLECommunication(Watch.ModelName,
                                                      AdobeAnalytics.ReasonOfConnection.SettingChanged);
            }
        }

        /// <summary>
        /// Handles only responses for the SwapHTWTCity target and detaches itself as soon as one
        /// arrives. The finish animation runs only while the overlay is still present, so a
        /// response after OnDisappearingStarted has removed the overlay starts no animation.
        /// </summary>
        private void Watch_OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            if (e.Target == SyraZo.WatchConstants.GattTarget.SwapHTWTCity)
            {
                ConnectingWatch watch = this.Watch as ConnectingWatch;
                if (watch != null)
                    watch.OnWriteResponse -= Watch_OnWriteResponse;
                
                if (mOverlay != null)
                {
                    // The result is passed to RequestHide, and the finish animation starts in its
                    // completion callback once the overlay has been hidden.
                    bool success = (e.Result == SyraZo.WatchConstants.GattResult.Success);
                    mOverlay.RequestHide(() =>
                    {
                        CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                        mOverlay = null;
                        // A failed write swaps the pair back, so the finish shows the cities
                        // unchanged.
                        if (!success)
                        {
                            City city = mWtCityForSwap;
                            mWtCityForSwap = mHtCityForSwap;
                            mHtCityForSwap = city;
                        }

                        ExecuteSwapHtWtFinishAnimation();
                    }, success);
                }
                
                AdobeAnalytics.AdobeMobileAnalytics analytics =
                    AdobeAnalytics.AdobeMobileAnalytics.Instance;
                if (e.Result == SyraZo.WatchConstants.GattResult.Success)
                {
                    // On success, the tracking data records the home and world cities the watch
                    // reports after the write.
                    System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();
                    if (watch != null)
                    {
                        dic.Add("after_ht_city", watch.HTCity.CityName);
                        dic.Add("after_wt_city", watch.WTCity.CityName);
                    }
                    analytics.ActionSuccessBLECommunication(null);
                    analytics.TrackState(AdobeAnalytics.AdobeTrackState.WorldTimeSwitching, dic);
                }
                else
                    analytics.ActionFailedBLECommunication();
            }
        }

        /// <summary>
        /// Does nothing outside swap mode, so repeated taps or a null sender from
        /// OnBackButtonPressed are harmless.
        /// </summary>
        private void MCancelButton_Clicked(object sender, EventArgs e)
        {
            if (IsInSwapCity)
                ExecuteSwapHtWtCancelAnimation();
        }

        /// <summary>
        /// Gives all four info line parts the same opacity, either 1 or 0.
        /// </summary>
        private void SetInfoLineVisible(bool visible)
        {
            double opacity = (visible ? 1 : 0);
            mInfoLine.Opacity = opacity;
            mHorizInfoLine.Opacity = opacity;
            mHorizInfoPoint.Opacity = opacity;
            mVertInfoLine.Opacity = opacity;
        }

        /// <summary>
        /// Reacts only when the aborted animation is the swap or the finish/cancel animation; those
        /// names are cleared when the animations finish. It puts the views back and passes the
        /// abort on to the environmental background switch.
        /// </summary>
        public override void OnAnimationAborted(string name)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ3.OnAnimationAborted({0})", name);
            base.OnAnimationAborted(name);
            if (name == mSwapAnimName ||
                name == mSwapFinishAnimName)
            {
                RevertViewsAfterSwapAnimation();
                mCardNavigation.OnEnvironmentalBackgroundSwitchAnimationAborted();
            }
        }

        /// <summary>
        /// If another card is current, the views are put back with no animation. Otherwise it runs
        /// a 1200 ms finish: from 0 to 700 ms the send button, the watch and the info views move
        /// back and the chrome and the mask cross-fade, and from 500 to 1200 ms the info lines fade
        /// in. User interaction stays off until the end.
        /// </summary>
        private void ExecuteSwapHtWtFinishAnimation()
        {
            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            CardNavigation.Owner.IsUserInteractionEnable = false;
            WatchView watchView = CardNavigation.WatchView;
            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;
            // Each info view now shows the other city, matching what was written to the watch. A
            // failed write has swapped the pair back, so each view keeps its city.
            mWtInfoView.SetCity(mHtCityForSwap);
            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;
            mHtInfoView.SetCity(mWtCityForSwap);

            // The environmental background switch is added to the same Animation, so it runs on
            // the same 1200 ms timeline.
            Animation animation = new Animation();
            uint animDuration = 1200;
            mCardNavigation.AddEnvironmentalBackgroundSwitchAnimation(
                mCardNavigation.Owner, mWatchProvider, animation, animDuration);
            // On Android the status bar colour follows the environmental background chosen for the
            // current watch.
            if (Device.OS == TargetPlatform.Android)
            {
                string backgroundFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(Watch);
                mCardNavigation.Owner.Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(backgroundFilename);
                mCardNavigation.Owner.StatusBarBackgroundVisible = true;
            }
            // Starts from the send button's current offset, about minus its height after the swap
            // animation, and ends at 0.
            animation.Add(0, 700.0f / animDuration, new Animation(
                (y) => mSendButton.TranslationY = y,
                mSendButton.TranslationY, 0, Easing.CubicOut,
                () => mSendButton.TranslationY = 0));

            // The watch goes back to its resting offset for this card, as computed by WatchOffset.
            Point watchOffset = WatchOffset();
            animation.Add(0, 700.0f / animDuration, new Animation(
                (y) => watchView.TranslationY = y,
                watchView.TranslationY, watchOffset.Y, Easing.CubicOut));

            // The info lines leave the faded-out list so that the shared fade below does not touch
            // them; they get their own later fade from 500 to 1200 ms.
            mFadedOutViews.Remove(mInfoLine);
            mFadedOutViews.Remove(mHorizInfoLine);
            mFadedOutViews.Remove(mHorizInfoPoint);
            mFadedOutViews.Remove(mVertInfoLine);
            // With the default 0 to 1 range, the faded-out views and the navigation bar rise to 1
            // while the faded-in views fall to 0.
            animation.Add(0, 700.0f / animDuration, new Animation((o) =>
            {
                foreach (View view in mFadedOutViews)
                    view.Opacity = o;
                CardNavigation.Owner.NavigationBar.Opacity = o;
                foreach (View view in mFadedInViews)
                    view.Opacity = 1 - o;
            }));
            // Reverses the swap menu mode on the watch, from 1 down to 0.
            animation.Add(0, 700.0f / animDuration, new Animation((o) =>
            {
                CardNavigation.WatchView.FadeCasioMenuMode4SwapCity(o);
            },
                                                                  1, 0));
            // Undoes the 20-unit upward shift of both info views made during the swap.
            animation.Add(0, 700.0f / animDuration, new Animation(
                (y) =>
                {
                    ((View)mWtInfoView).TranslationY = y;
                    ((View)mHtInfoView).TranslationY = y;
                }, 
                ((View)mWtInfoView).TranslationY, 0, Easing.CubicOut));
            animation.Add(500.0f / animDuration, 1200.0f / animDuration, new Animation((o) =>
            {
                mInfoLine.Opacity = o;
                mHorizInfoLine.Opacity = o;
                mHorizInfoPoint.Opacity = o;
                mVertInfoLine.Opacity = o;
            }));
            // On completion the three lists are emptied, which ends swap mode; the clocks are
            // re-registered with the watch's current cities, the swap cities are cleared, and
            // interaction and flicks are enabled again.
            mSwapFinishAnimName = CardNavigation.Owner.StartAnimation(
                animation, animDuration, null, () =>
                {
                    mSwapFinishAnimName = null;
                    mFadedInViews.Clear();
                    mFadedOutViews.Clear();
                    mTranslatedViews.Clear();
                    ConnectingWatch watch = mWatchProvider.GetWatch() as ConnectingWatch;
                    if (watch != null)
                    {
                        CardNavigation.RegisterClock(mHtInfoView, watch.HTCity);
                        CardNavigation.RegisterClock(mWtInfoView, watch.WTCity);
                        CardNavigation.StartClockUpdater();
                    }
                    mHtCityForSwap = null;
                    mWtCityForSwap = null;
                    mMaskView.IsVisible = false;
                    mCancelButton.IsVisible = false;
                    mMessageLabel.IsVisible = false;
                    mMaskView.TranslationY = 0;
                    CardNavigation.Owner.IsUserInteractionEnable = true;
                    CardNavigation.IsFlickEnable = true;
                }, 30);
        }

        /// <summary>
        /// If another card is current, the views are put back with no animation. Otherwise the
        /// screen is captured, the capture is shown on top, the real views are reset beneath it in
        /// the first animation frame, and the capture then fades out while the navigation bar fades
        /// in.
        /// </summary>
        private void ExecuteSwapHtWtCancelAnimation()
        {
            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            CardNavigation.Owner.IsUserInteractionEnable = false;
            // The capture is started on the calling thread. Only the awaiting and the delay run
            // inside Task.Run.
            var captureTask = DependencyService.Get<IDependencyUtils>().CaptureScreen("worldtime_cencel.png", 0.5);
            Task.Run(async () =>
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                string filepath = null;
                // A capture that throws is treated as no file.
                try
                {
                    filepath = await captureTask;
                }
                catch (Exception)
                {
                    filepath = null;
                }
                // The stopwatch covers the capture plus this 100 ms, and that time is taken out of
                // the animation's length below.
                await Task.Delay(100);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // If the capture yields no file, nothing is animated. The views are restored
                    // at once and user interaction is enabled again.
                    if (filepath == null)
                    {
                        RevertViewsAfterSwapAnimation();
                        CardNavigation.Owner.IsUserInteractionEnable = true;
                    }
                    if (filepath != null)
                    {
                        sw.Stop();
                        // The elapsed time is capped at 700, so cancelDuration lies between 1000
                        // and 1700. For 250 ms elapsed it is 1450, and the fade below starts at
                        // 750 and lasts 700. 1000 - delay + 700 always equals cancelDuration, so
                        // the fade ends when the animation ends.
                        uint delay = (uint)Math.Min((long)sw.ElapsedMilliseconds, 700);
                        uint cancelDuration = (uint)(1700 - delay);

                        Animation animation = new Animation();
                        // The capture goes on top at full opacity before anything beneath it
                        // changes, so the sudden reset cannot be seen.
                        mCancelView.Opacity = 1;
                        mCancelView.Source = ImageSource.FromFile(filepath);
                        mCancelView.IsVisible = true;
                        // The first callback runs the reset only once; later callbacks do nothing.
                        bool first = true;
                        AnimUtils.AddAnimation(animation, (v) =>
                        {
                            if (first)
                            {
                                first = false;
                                ConnectingWatch watch = mWatchProvider.GetWatch() as ConnectingWatch;
                                // Without a connecting watch the reset is skipped, and the
                                // captured image still fades out.
                                if (watch == null)
                                    return;
                                foreach (View view in mFadedOutViews)
                                {
                                    if (view != CardNavigation.Owner.NavigationBar) // Do NOT modify NavigationBar here, it'll be handled later in separate Animation.
                                        view.Opacity = 1;
                                }
                                foreach (View view in mFadedInViews)
                                    view.Opacity = 0;
                                WatchView watchView = CardNavigation.WatchView;
                                watchView.FadeCasioMenuMode4SwapCity(0);
                                watchView.AdjustWorldCity(watch.WTCity);
                                foreach (View view in mTranslatedViews)
                                {
                                    // The watch view goes back to its resting offset for this
                                    // card; every other moved view goes back to zero translation.
                                    if (view == watchView)
                                    {
                                        Point watchOffset = WatchOffset();
                                        watchView.TranslationY = watchOffset.Y;
                                    }
                                    else
                                    {
                                        view.TranslationX = 0;
                                        view.TranslationY = 0;
                                    }
                                }
                                mFadedInViews.Clear();
                                mFadedOutViews.Clear();
                                mTranslatedViews.Clear();
                                CardNavigation.RegisterClock(mHtInfoView, watch.HTCity);
                                CardNavigation.RegisterClock(mWtInfoView, watch.WTCity);
                                CardNavigation.StartClockUpdater();
                                mHtCityForSwap = null;
                                mWtCityForSwap = null;
                                mMaskView.IsVisible = false;
                                mCancelButton.IsVisible = false;
                                mMaskView.TranslationY = 0;
                            }
                        }, cancelDuration, 200, 100, 0, 1);
                        // v runs from 1 to 0, so the navigation bar goes from 0 to 1 while the
                        // capture fades from 1 to 0.
                        AnimUtils.AddAnimation(animation, (v) => 
                        {
                            CardNavigation.Owner.NavigationBar.Opacity = 1 - v;
                            mCancelView.Opacity = v;
                        }, cancelDuration, 1000 - delay, 700, 1, 0);
                        // Stored as the finish animation's name, so an abort reaches
                        // OnAnimationAborted and puts the views back.
                        mSwapFinishAnimName = CardNavigation.Owner.StartAnimation(
                            animation, cancelDuration, null, () =>
                            {
                                mCancelView.Source = null;
                                CardNavigation.Owner.IsUserInteractionEnable = true;
                                CardNavigation.IsFlickEnable = true;
                            }, 20);
                    }
                });
            });
        }

        /// <summary>
        /// Starts swap mode with a 6500 ms timeline. From 0 to 3500 the home second hand ticks;
        /// from 200 to 800 the chrome fades out and the mask in; from 500 to 1500 the watch moves
        /// and the menu fades; from 1800 to 2700 the city texts cross; from 3500 to 4500 the hands
        /// turn to the other city; from 4800 to 5400 the watch flashes; from 5800 to 6500 the send
        /// button rises.
        /// </summary>
        private void ExecuteSwapHtWtAnimation()
        {
            // Other card animations and the watch move timer are stopped first, so they cannot
            // move the watch during the swap.
            CardNavigation.AbortCardAnimation();
            CardNavigation.StopWatchMoveAnimationTimer();
            CardNavigation.Owner.IsUserInteractionEnable = false;
            mMaskView.IsVisible = true;
            mCancelButton.IsVisible = true;
            mMessageLabel.IsVisible = true;
            // Brings the mask from below the card up to cover it; its opacity is animated from 0
            // to 1 below.
            mMaskView.TranslationY = -mMaskView.Height;
            // The clocks are detached so the updater does not overwrite the hands and texts the
            // animation drives.
            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);
            
            mFadedOutViews.Clear();
            mFadedOutViews.Add(CardNavigation.Owner.NavigationBar);
            mFadedOutViews.Add(mSwapButton); // For Android
            mFadedOutViews.Add(mWtInfoView.DisclosureIcon);
            mFadedOutViews.Add(mCardNavigation.Border);
            mFadedOutViews.Add(mCardNavigation.BorderMarker);
            mFadedOutViews.AddRange(mCardNavigation.Tabs);
            mFadedOutViews.Add(mInfoLine);
            mFadedOutViews.Add(mHorizInfoLine);
            mFadedOutViews.Add(mHorizInfoPoint);
            mFadedOutViews.Add(mVertInfoLine);
            if (!mIsChina)
                mFadedOutViews.Add(mMapBg);

            mFadedInViews.Clear();
            mFadedInViews.Add(mMaskView);
            mFadedInViews.Add(mCancelButton);
            mFadedInViews.Add(mMessageLabel);

            mTranslatedViews.Clear();
            mTranslatedViews.Add(CardNavigation.WatchView);
            mTranslatedViews.Add(mHtInfoView);
            mTranslatedViews.Add(mHtInfoView.CityNameLabel);
            mTranslatedViews.Add(mHtInfoView.DateView);
            mTranslatedViews.Add(mHtInfoView.ClockView);
            mTranslatedViews.Add(mWtInfoView);
            mTranslatedViews.Add(mWtInfoView.CityNameLabel);
            mTranslatedViews.Add(mWtInfoView.DateView);
            mTranslatedViews.Add(mWtInfoView.ClockView);
            mTranslatedViews.Add(mSendButton);

            uint animDuration = 6500;
            Animation animation = new Animation();

            // Callers reach this only with a ConnectingWatch. The pair taken from Clone is kept as
            // the pre-swap cities, and the hand motion and the finish step work from it.
            ConnectingWatch watch = mWatchProvider.GetWatch() as ConnectingWatch;
            mWtCityForSwap = watch.WTCity.Clone;
            mHtCityForSwap = watch.HTCity.Clone;
            WatchView watchView = CardNavigation.WatchView;
            // The second hand moves only when the watch's second changes, by 6 degrees per second,
            // so it ticks instead of gliding.
            int sec = -1;
            animation.Add(0 / animDuration, 3500.0f / animDuration,
                          new Animation((v) =>
                                        {
                                            int s = watch.HTCityTimeInfo.DateTime.Second;
                                            if (sec != s)
                                            {
                                                sec = s;
                                                watchView.AdjustHand(HandType.HomeTimeSecond, sec * 6);
                                            }
                    
                                        }));
            // Runs from 1 to 0, fading the chrome out while the mask gets 1 - o and fades in.
            animation.Add(200.0f / animDuration, 800.0f / animDuration,
                          new Animation((o) =>
                                        {
                                            CardNavigation.Owner.NavigationBar.Opacity = o;
                                            mSwapButton.Opacity = o;
                                            mWtInfoView.DisclosureIcon.Opacity = o;
                                            mInfoLine.Opacity = o;
                                            mHorizInfoLine.Opacity = o;
                                            mHorizInfoPoint.Opacity = o;
                                            mVertInfoLine.Opacity = o;
                                            if (!mIsChina)
                                                mMapBg.Opacity = o;
                                            mMaskView.Opacity = 1 - o;
                                            mCardNavigation.Border.Opacity = o;
                                            mCardNavigation.BorderMarker.Opacity = o;
                                            foreach (var tab in mCardNavigation.Tabs)
                                                tab.Opacity = o;
                                        }, 1, 0));
            animation.Add(500.0f / animDuration, 1500.0f / animDuration,
                          new Animation((o) =>
                                        {
                                            CardNavigation.WatchView.FadeCasioMenuMode4SwapCity(o);
                                        }, 0, 1));
            Point watchOffset = WatchOffset();
            // The target offset puts the watch centre at 44% of the navigation height, measured
            // against the watch view's Y. The move starts from its resting offset.
            double watchMovedY = CardNavigation.Height * 0.44 - CardNavigation.WATCH_HEIGHT / 2 - watchView.Y;
            animation.Add(500.0f / animDuration, 1500.0f / animDuration,
                          new Animation((y) => watchView.TranslationY = y,
                                        watchOffset.Y, watchMovedY, Easing.CubicOut));
            animation.Add(500.0f / animDuration, 1500.0f / animDuration,
                          new Animation((y) => 
                                        {
                                            ((View)mWtInfoView).TranslationY = y;
                                            ((View)mHtInfoView).TranslationY = y;
                                        }, 
                                        0, -20, Easing.CubicOut));
            animation.Add(500.0f / animDuration, 1500.0f / animDuration,
                          new Animation((o) =>
                                        {
                                            mCancelButton.Opacity = o;
                                            mMessageLabel.Opacity = o;
                                        }, 0, 1));
            // This is the horizontal gap between the two info views, half the width. The left
            // texts move right by it and the right texts move left by it, so the two swap places.
            double titleDistance = ((View)mHtInfoView).X - ((View)mWtInfoView).X;
            animation.Add(1800.0f / animDuration, 2500.0f / animDuration,
                          new Animation((x) =>
					                        {
					                            mWtInfoView.CityNameLabel.TranslationX = x;
					                            mHtInfoView.CityNameLabel.TranslationX = -x;
					                        }, 0, titleDistance, Easing.CubicOut));
            animation.Add(2000.0f / animDuration, 2700.0f / animDuration,
                          new Animation((x) =>
                                        {
                                            mWtInfoView.DateView.TranslationX = x;
                                            mWtInfoView.ClockView.TranslationX = x;
                                            mHtInfoView.DateView.TranslationX = -x;
                                            mHtInfoView.ClockView.TranslationX = -x;
                                        }, 0, titleDistance, Easing.CubicOut));

            DateTime htTime = mHtCityForSwap.CityTimeInfo.DateTime;
            DateTime wtTime = mWtCityForSwap.CityTimeInfo.DateTime;
            // Seconds since midnight, plus 6 each. With home at 10:00:00 (36006) and world at
            // 01:00:00 (3606), htMovingSeconds is 3606 - 36006 + 86400 = 54000 and wtMovingSeconds
            // is 32400; both always move forward.
            int htSeconds = htTime.Hour * 60 * 60 + htTime.Minute * 60 + htTime.Second + 6;
            int wtSeconds = wtTime.Hour * 60 * 60 + wtTime.Minute * 60 + wtTime.Second + 6;
            int htMovingSeconds = wtSeconds - htSeconds;
            if (htMovingSeconds < 0)
                htMovingSeconds += 86400;
            // The second hand's sweep is capped at 180 s, three full turns, plus the leftover
            // seconds so it stops on the right second. For 54000 this is 180 + 0 = 180.
            double htSecondHandMoving = Math.Min(180, htMovingSeconds) + htMovingSeconds % 60;
            int wtMovingSeconds = htSeconds - wtSeconds;
            if (wtMovingSeconds < 0)
                wtMovingSeconds += 86400;

            // world wheel
            double wtDisc1Angle = watchView.GetWorldWheelAngle(mWtCityForSwap);
            // Keeps the world wheel's turn between -180 and 180 so it takes the shorter way. A
            // difference of 340 becomes -20.
            double funcDisc1Angles = watchView.GetWorldWheelAngle(mHtCityForSwap) - wtDisc1Angle;
            if (funcDisc1Angles > 180)
                funcDisc1Angles -= 360;
            else if (funcDisc1Angles < -180)
                funcDisc1Angles += 360;

            // date wheel
            DateTime htDateTime = mHtCityForSwap.CityTimeInfo.DateTime;
            double dateWheelStartAngle = watchView.GetDateWheelAngle(htDateTime.Day);
            DateTime wtDateTime = mWtCityForSwap.CityTimeInfo.DateTime;
            // The date and calendar wheels always turn forward; a negative difference is wrapped
            // into 0 to 360.
            double dateWheelAngles = watchView.GetDateWheelAngle(wtDateTime.Day) - dateWheelStartAngle;
            if (dateWheelAngles < 0.0)
                dateWheelAngles += 360.0;

            // calendar wheel
            double weekStartAngle = watchView.GetCalendarAngle(htDateTime.DayOfWeek);
            double weekAngles = watchView.GetCalendarAngle(wtDateTime.DayOfWeek) - weekStartAngle;
            if (weekAngles < 0.0)
                weekAngles += 360.0;

            animation.Add(3500.0f / animDuration, 4500.0f / animDuration,
                          new Animation((v) =>
                                        {
                                            // t runs from htSeconds to htSeconds +
                                            // htMovingSeconds, which wraps to wtSeconds. At t =
                                            // 36006 the minute hand is 0.1 * 6 = 0.6 degrees and
                                            // the 12-hour hand is about 300.05 degrees.
                                            double t = (htSeconds + htMovingSeconds * v) % 86400;
                                            double angle_s = (htSeconds + htSecondHandMoving * v) % 60 * 6.0;
                                            double angle_m = (t / 60 % 60) * 6.0;
                                            double angle_h = (t / 60 / 60 % 12) * 30.0;
                                            double angle_24h = (t / 60 / 60) * (360.0 / 24.0);
                                            watchView.AdjustHand(HandType.HomeTimeSecond, angle_s);
                                            watchView.AdjustHand(HandType.HomeTimeMinute, angle_m);
                                            watchView.AdjustHand(HandType.HomeTimeHour12, angle_h);
                                            watchView.AdjustHand(HandType.HomeTimeHour24, angle_24h);

                                            // calendar wheel && date wheel
                                            double dateWheelAngle = dateWheelStartAngle + dateWheelAngles * v;
                                            watchView.AdjustHand(HandType.Datewheel, dateWheelAngle);

                                            // worldwheel
                                            double wtDisc1Angle2 = wtDisc1Angle + funcDisc1Angles * v;
                                            watchView.AdjustHand(HandType.FunctionDisc1, wtDisc1Angle2);
                                            double weekAngle = weekStartAngle + weekAngles * v;
                                            watchView.AdjustHand(HandType.Function1, weekAngle);
                                            
                                            // subhand
                                            double t2 = (wtSeconds + wtMovingSeconds * v) % 86400;
                                            double angle_s2 = (t2 / 60 % 60) * 6.0;
                                            double angle_m2 = (t2 / 60 / 60 % 12) * 30.0;
                                            double angle_h2 = (t2 / 60 / 60) * (360.0 / 24.0);
                                    
                                            watchView.AdjustHand(HandType.WorldTimeMinute, angle_s2);
                                            watchView.AdjustHand(HandType.WorldTimeHour12, angle_m2);
                                            watchView.AdjustHand(HandType.WorldTimeHour24, angle_h2);
                                        }, 0, 1, Easing.CubicInOut));
            animation.Add(4800.0f / animDuration, 5400.0f / animDuration,
                          new Animation((t) =>
                                        {
                                            // (1 - cos 2πt) / 2 rises from 0 to a peak of 1 at t =
                                            // 0.5 and falls back to 0. The completion callback
                                            // sets both flashes to 0 whatever the last value was.
                                            double angle = (1 - Math.Cos(2 * Math.PI * t)) / 2;
                                            watchView.FlashHands(angle);
                                            watchView.FlashFace(angle);
                                        }, 0, 1, null, () =>
                                        {
                                            watchView.FlashHands(0);
                                            watchView.FlashFace(0);
                                        }));
            // Moves the send button up by its own height, from below the card into view.
            animation.Add(5800.0f / animDuration, 6500.0f / animDuration,
                          new Animation((y) => mSendButton.TranslationY = y, 
                                        0, -mSendButton.Height, Easing.CubicOut));

            // Interaction comes back at the end, but flicks stay off, so the user remains on this
            // card until they send or cancel.
            mSwapAnimName = CardNavigation.Owner.StartAnimation(
                animation, animDuration, null, () => 
                {
                    CardNavigation.Owner.IsUserInteractionEnable = true;
                    CardNavigation.IsFlickEnable = false;
                }, 30);
        }

        /// <summary>
        /// Puts every view back to the non-swap state at once, with no animation. It is used on an
        /// abort, when the card leaves, when another card is current, and when the capture fails.
        /// Clocks are re-registered only for a watch whose state is Connected.
        /// </summary>
        private void RevertViewsAfterSwapAnimation()
        {
            mSwapFinishAnimName = null;
            mSwapAnimName = null;
            
            WatchView watchView = CardNavigation.WatchView;
            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;
            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;
            mSendButton.TranslationY = 0;
            ((View)mWtInfoView).TranslationY = 0;
            ((View)mHtInfoView).TranslationY = 0;

            // The navigation bar is set to 1 separately, because the list may already be empty
            // when this runs.
            foreach (View view in mFadedOutViews)
                view.Opacity = 1;
            CardNavigation.Owner.NavigationBar.Opacity = 1;
            foreach (View view in mFadedInViews)
                view.Opacity = 0;
            watchView.FadeCasioMenuMode4SwapCity(0);
            watchView.FlashHands(0);
            watchView.FlashFace(0);
            mWtInfoView.Caption.TranslationX = 0;
            Point watchOffset = WatchOffset();
            CardNavigation.WatchView.TranslationY = watchOffset.Y;
            
            mFadedInViews.Clear();
            mFadedOutViews.Clear();
            mTranslatedViews.Clear();

            // Without a connected watch the clocks stay detached, because there are no watch
            // cities to register.
            ConnectingWatch watch = mWatchProvider.GetWatch() as ConnectingWatch;
            if (watch != null && 
                watch.ConnectionState == SyraZo.Native.ConnectionState.Connected)
            {
                CardNavigation.StopClockUpdater();
                CardNavigation.RegisterClock(mHtInfoView, watch.HTCity);
                CardNavigation.RegisterClock(mWtInfoView, watch.WTCity);
                CardNavigation.StartClockUpdater();
            }
            mHtCityForSwap = null;
            mWtCityForSwap = null;
            mMaskView.IsVisible = false;
            mCancelButton.IsVisible = false;
            mMessageLabel.IsVisible = false;
            mMaskView.TranslationY = 0;
            mCancelView.Source = null;
            mCancelView.IsVisible = false;
            CardNavigation.IsFlickEnable = true;
        }

        /// <summary>
        /// Gives this card's watch position relative to the default card's. Its Y is the watch
        /// view's resting TranslationY on this card, and the swap and cancel paths move the watch
        /// back to it.
        /// </summary>
        private Point WatchOffset()
        {
            Rectangle watchBounds = CardNavigation.CardItems[(int)CardNavigation.DefaultCardIndex].WatchBounds;
            Rectangle myWatchBounds = CardNavigation.CardItems[(int)CardNavigation.CardIndex].WatchBounds;
            return new Point(myWatchBounds.X - watchBounds.X, 
                             myWatchBounds.Y - watchBounds.Y);
        }

    }
}
