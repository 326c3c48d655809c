/*
 * Builds the world-time card: two city info views side by side under the watch, connector lines, a
 * map background, and a city-swap flow with a mask, a guide label, and cancel and send buttons.
 * The lifecycle overrides read the current watch to fill in the cities and register their live
 * clocks with the card navigation. They also fade decorations in or out around transitions.
 * Tapping swap plays a long watch-hand animation and leaves the card in swap mode. Send writes the
 * swap to a connected watch, and its write response drives the finish animation; cancel or back
 * plays a screenshot cross-fade instead. Three view lists and two swap city fields hold the state
 * that the finish, cancel and revert paths restore.
 */
using AdobeAnalytics;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// HomeWorldtimeCardQXMJ5
    /// </summary>
    internal class HomeWorldtimeCardQXMJ5 : CardItemQXMJ5
    {
        #region Constant
        /// <summary>
        /// The swap button's hit area is SWAP_BUTTON_SIZE square while its icon is 25×20. The
        /// padding set in InitContent makes up the difference, and LayoutContents uses the size to
        /// centre the button on the info row.
        /// </summary>
        public static readonly double SWAP_BUTTON_ICON_WIDTH = 25d;
        public static readonly double SWAP_BUTTON_ICON_HEIGHT = 20d;
        public static readonly double SWAP_BUTTON_SIZE = 44d;

        /// <summary>
        /// The cancel button's text size and height also feed the vertical position that
        /// LayoutContents computes for it, so changing either moves the button.
        /// </summary>
        private static readonly double CANCEL_BUTTON_TEXT_SIZE = 13d;
        private static readonly double CANCEL_BUTTON_HEIGHT = 65d;

        /// <summary>
        /// These durations are handed to the base card in the constructor for the swipe, page show
        /// and page hide animations.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;
        internal const uint PAGE_SHOW_ANIM_DURATION = 800;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;
        #endregion

        #region Field
        /// <summary>
        /// This supplies the current watch on every read. The type of the returned watch
        /// (connecting, registered or neither) decides which controls the card offers and which
        /// cities it shows.
        /// </summary>
        private readonly IWatchProvider mWatchProvider;
        private readonly LocationManager mLocationManager = LocationManager.Instance;

        /// <summary>
        /// Recomputed on each appearance from the location country code. When it is true, the map
        /// background stays at opacity 0 and is left out of the swap fades.
        /// </summary>
        private bool mIsChina;

        /// <summary>
        /// The Wt view sits on the left half and the Ht view on the right half (see
        /// LayoutContents). The two are built alike apart from the flag passed to their
        /// constructor.
        /// </summary>
        private HomeWorldtimeCityInfoViewQXMJ5 mWtInfoView;
        private HomeWorldtimeCityInfoViewQXMJ5 mHtInfoView;
        private DordarioImageButton mSwapButton;
        private DordarioButton mSendButton;

        private DordarioButton mCancelButton;
        private DordarioLabel mMessageLabel;
        /// <summary>
        /// A dark translucent cover for swap mode. It is laid out one full height below the card
        /// and is pulled up by its own height when a swap starts.
        /// </summary>
        private BoxView mMaskView;
        /// <summary>
        /// Non-null only while a send is waiting for the watch's write response. Both the response
        /// handler and OnDisappearingStarted hide it and set it back to null.
        /// </summary>
        private LoadingOverlay mOverlay;

        /// <summary>
        /// The connector graphic: an image under the watch, plus a horizontal line, a vertical line
        /// and an end point that lead to the left info view. It is shown only for a connecting
        /// watch.
        /// </summary>
        private DordarioImage mInfoLine;
        private BoxView mHorizInfoLine;
        private DordarioImage mHorizInfoPoint;
        private BoxView mVertInfoLine;
        private DordarioImage mMapBg;
        private DordarioButton mWorldtimeButton;

        /// <summary>
        /// Holds a screen capture during the cancel cross-fade, so the real views can be reset
        /// beneath it without visible jumps.
        /// </summary>
        private Image mCancelView;

        /// <summary>
        /// The city pair read from the watch when a swap starts. The finish animation shows it
        /// crossed over, and a failed write swaps the two fields back first.
        /// </summary>
        private City mWtCityForSwap;
        private City mHtCityForSwap;
        /// <summary>
        /// These hold the names returned by StartAnimation. OnAnimationAborted compares against
        /// them to decide whether an abort needs a revert. The cancel cross-fade also stores its
        /// name in the finish field.
        /// </summary>
        private string mSwapAnimName;
        private string mSwapFinishAnimName;

        private CardNavigationControlQXMJ5 mCardNavigation;

        /// <summary>
        /// True from the start of the swap animation until the finish, cancel or revert path clears
        /// the faded-in list. The back button, cancel, world-time button and swap button handlers
        /// all check it.
        /// </summary>
        private bool IsInSwapCity
        {
            get
            {
                return mFadedInViews.Count > 0;
            }
        }
        #endregion

        #region Property
        public override CardNavigationControl CardNavigation
        {
            get
            {
                return mCardNavigation;
            }

            set
            {
                // The cast yields null for any other navigation type. The info views receive the
                // same reference so their own navigation calls reach it.
                mCardNavigation = value as CardNavigationControlQXMJ5;
                mHtInfoView.CardNavigation = mCardNavigation;
                mWtInfoView.CardNavigation = mCardNavigation;
            }
        }

        internal IWatch Watch
        {
            get
            {
                // Null when no provider was given. Otherwise it returns whatever the provider has
                // right now, so two reads in one method can return different watches.
                if (mWatchProvider != null)
                {
                    return mWatchProvider.GetWatch();
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Views the swap animation fades out. Restoring sets each of them back to opacity 1.
        /// </summary>
        private List<View> mFadedOutViews = new List<View>();
        /// <summary>
        /// Views the swap animation fades in (the mask, the cancel button and the guide label).
        /// Restoring sets each to 0, and a non-empty list is what marks swap mode.
        /// </summary>
        private List<View> mFadedInViews = new List<View>();

        /// <summary>
        /// Views the swap moves. Cancel resets their translation to zero, except the watch view,
        /// which goes back to WatchOffset.
        /// </summary>
        private List<View> mTranslatedViews = new List<View>();


        #region Constructor
        public HomeWorldtimeCardQXMJ5(IWatchProvider watchProvider) : base()
        {
            mWatchProvider = watchProvider;

            TabTitle = AppResources.world_time_big;
            WaveBottomMargin = 0;
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // The info views are created here while mCardNavigation is still null. The
            // CardNavigation setter passes them the real navigation later.
            InitContent();
        }
        #endregion

        #region Method
        /// <summary>
        /// content initialization
        /// </summary>
        private void InitContent()
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(InitContent)}()");
            IDordarioTheme theme = App.Model.AppTheme();

            // Black with alpha 76 of 255, about 30 percent. Like most decorations here, it lets
            // touches pass through.
            Elements.Add(new CardItemElement { View = mMaskView = new BoxView { BackgroundColor = Color.FromRgba(0, 0, 0, 76), InputTransparent = true } });

            Elements.Add(new CardItemElement { View = mMapBg = new DordarioImage { Source = "cmn_map_bg", InputTransparent = true } });

            // The info views ignore input. Taps on the left half land on the transparent
            // world-time button, which LayoutContents gives the same bounds.
            mWtInfoView = new HomeWorldtimeCityInfoViewQXMJ5(mCardNavigation, false);
            mWtInfoView.InputTransparent = true;
            Elements.Add(new CardItemElement { View = mWtInfoView });

            Elements.Add(new CardItemElement { View = mWorldtimeButton = new DordarioButton() { AutomationId = "ATImage_Disclosure", BackgroundColor = Color.Transparent } });
            mWorldtimeButton.Clicked += MWorldtimeButton_Clicked;

            mHtInfoView = new HomeWorldtimeCityInfoViewQXMJ5(mCardNavigation, true);
            mHtInfoView.InputTransparent = true;
            Elements.Add(new CardItemElement { View = mHtInfoView });

            Elements.Add(new CardItemElement { View = mInfoLine = new DordarioImage { Source = "qx_mj5_infoline", InputTransparent = true } });
            Elements.Add(new CardItemElement { View = mHorizInfoLine = new BoxView { BackgroundColor = Color.FromHex("008AD7"), InputTransparent = true } });
            Elements.Add(new CardItemElement { View = mHorizInfoPoint = new DordarioImage { Source = "qx_mj5_infoline_side", InputTransparent = true } });
            Elements.Add(new CardItemElement { View = mVertInfoLine = new BoxView { BackgroundColor = Color.FromHex("008AD7"), InputTransparent = true } });

            // The send button starts below the visible area, because LayoutContents places it at
            // parentHeight. It only slides into view at the end of the swap animation.
            Elements.Add(new CardItemElement { View = mSendButton = new DordarioButton
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14d,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Source = "cmn_button_icon_send_watch",
                Text = AppResources.send_setting_to_watch
            } });
            mSendButton.Clicked += MSendButton_Clicked;
            Elements.Add(new CardItemElement { View = mCancelButton = new DordarioButton()
            {
                AutomationId = "ATButton_Cancel",
                BackgroundColor = Color.Transparent,
                Text = AppResources.cancel,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                FontSize = CANCEL_BUTTON_TEXT_SIZE,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                HeightRequest = CANCEL_BUTTON_HEIGHT,
                Spacing = 0d,
            } });
            mCancelButton.Clicked += MCancelButton_Clicked;
            Elements.Add(new CardItemElement { View = mMessageLabel = new DordarioLabel() {
                AutomationId = "ATLabel_Guide",
                Text = AppResources.the_main_hands_lower_dial_small_hands_are_switched,
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                FontSize = 12d,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                InputTransparent = true
            } });

            // The padding centres the 25×20 icon in a 44 square: (44−25)/2 = 9.5 on the left and
            // right, and (44−20)/2 = 12 on the top and bottom.
            Elements.Add(new CardItemElement { View = mSwapButton = new DordarioImageButton
            {
                AutomationId = "ATButton_Swap",
                Source = "cmn_button_exchange_time",
                WidthRequest = SWAP_BUTTON_ICON_WIDTH,
                HeightRequest = SWAP_BUTTON_ICON_HEIGHT,
                Padding = new Thickness((SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_WIDTH) / 2, (SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_HEIGHT) / 2)
            } });
            mSwapButton.Clicked += MSwapButton_Clicked;

            // Stays hidden and transparent until the cancel path loads a screenshot into it.
            Elements.Add(new CardItemElement { View = mCancelView = new Image() { Opacity = 0, IsVisible = false } });
        }

        /// <summary>
        /// Calculate the layout of contents
        /// </summary>
        /// <param name="parentWidth">Width of parental element</param>
        /// <param name="parentHeight">height of parental element</param>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(LayoutContents)}({parentWidth}, {parentHeight})");
            base.LayoutContents(parentWidth, parentHeight);

            // The watch is centred horizontally, with its centre at one third of the parent
            // height. WatchOffset compares these bounds across cards to know where the watch
            // should sit.
            WatchBounds = new Rectangle(
                (parentWidth - CardNavigation.WATCH_WIDTH) / 2,
                parentHeight * 0.33f - (CardNavigation.WATCH_HEIGHT / 2),
                CardNavigation.WATCH_WIDTH,
                CardNavigation.WATCH_HEIGHT);

            // The info row sits 24 above the tab bar at the bottom, and each info view takes half
            // the width.
            double infoViewY = parentHeight - CardNavigationControl.TAB_HEIGHT - 24 - HomeWorldtimeCityInfoViewQXMJ5.HEIGHT;
            double viewWidth = parentWidth / 2;
            Rectangle r = new Rectangle(0, infoViewY, viewWidth, HomeWorldtimeCityInfoViewQXMJ5.HEIGHT);
            FindElement(mWtInfoView).Bounds = r;
            // The world-time button shares the left info view's bounds, which makes the whole left
            // half tappable.
            FindElement(mWorldtimeButton).Bounds = r;

            // The swap button is centred in both axes on the info row, between the two halves.
            Rectangle buttonRect = new Rectangle((parentWidth - SWAP_BUTTON_SIZE) / 2, infoViewY + (HomeWorldtimeCityInfoViewQXMJ5.HEIGHT - SWAP_BUTTON_SIZE) / 2, SWAP_BUTTON_SIZE, SWAP_BUTTON_SIZE);
            FindElement(mSwapButton).Bounds = buttonRect;

            // Shifting the same rectangle right by half the width gives the right-hand view. The
            // two views are therefore exactly viewWidth apart, and the swap animation slides
            // labels by that gap.
            r = r.Offset(new Point(viewWidth, 0));
            FindElement(mHtInfoView).Bounds = r;

            mHtInfoView.LayoutContents(viewWidth);
            mWtInfoView.LayoutContents(viewWidth);

            // The send button is placed starting at parentHeight, fully below the visible area.
            // The swap animation lifts it by its own height.
            FindElement(mSendButton).Bounds = new Rectangle(0, parentHeight, parentWidth, 65);
            // This works out to 39 − (65 − 13)/2 − 13 = 39 − 26 − 13 = 0. The cancel button's top
            // is therefore just the status bar height.
            double buttonY = 39 - (CANCEL_BUTTON_HEIGHT - CANCEL_BUTTON_TEXT_SIZE) / 2 - CANCEL_BUTTON_TEXT_SIZE + DordarioViewConstants.STATUS_BAR_HEIGHT;
            FindElement(mCancelButton).Bounds = new Rectangle(15, buttonY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // The guide label sits 80 below the status bar, raised by 30 on 4:3 screens. It keeps
            // a 15 margin on each side.
            double labelY = 80 + DordarioViewConstants.STATUS_BAR_HEIGHT;
            if (App.ScreenType == App.AppScreenType.ScreenType4_3)
            {
                labelY -= 30;
            }
            FindElement(mMessageLabel).Bounds = new Rectangle(15, labelY, parentWidth - 30, AbsoluteLayout.AutoSize);
            // The mask covers a full parent height but starts just below the card. Swap start
            // translates it up by its own height to cover the card.
            FindElement(mMaskView).Bounds = new Rectangle(0, parentHeight, parentWidth, parentHeight);

            FindElement(mCancelView).Bounds = new Rectangle(0, 0, parentWidth, parentHeight);

            // The connector image is 162×105, centred horizontally, with its top 40 below the
            // watch centre.
            Rectangle infoLineRect = new Rectangle((parentWidth - 162) / 2,
                WatchBounds.Center.Y + 40,
                162,
                105);
            FindElement(mInfoLine).Bounds = infoLineRect;

            r = FindElement(mWtInfoView).Bounds;
            // The 9×7 end point sits 48 right of the left view's centre, near that view's top
            // edge.
            Rectangle horizPoint = new Rectangle(r.Center.X + 43 + 5, r.Y + 2.5 - 2, 9, 7);
            FindElement(mHorizInfoPoint).Bounds = horizPoint;
            // The horizontal line runs from the point's centre to the middle of the card, plus
            // half a unit so it meets the 1-wide vertical line.
            Rectangle horizLine = new Rectangle(horizPoint.Center.X, horizPoint.Center.Y - 0.5, parentWidth / 2 + 0.5 - horizPoint.Center.X, 1);
            FindElement(mHorizInfoLine).Bounds = horizLine;
            // The vertical line runs down the middle, from one unit above the connector image's
            // bottom to the bottom of the horizontal line, joining the two pieces.
            double top = infoLineRect.Bottom - 1;
            Rectangle vertLine = new Rectangle(parentWidth / 2 - 0.5, top, 1, horizLine.Bottom - top);
            FindElement(mVertInfoLine).Bounds = vertLine;

            // Map height follows width by this ratio: a 320-wide parent gives about 190 high. The
            // map's bottom sits 20 above the card's bottom.
            double aspectRatio = 1.6842105f;
            double mapHeight = parentWidth / aspectRatio;
            double mapViewY = parentHeight - 20 - mapHeight;
            FindElement(mMapBg).Bounds = new Rectangle(0, mapViewY, parentWidth, mapHeight);
        }

        public override void OnAppearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(OnAppearingStarted)}({isPageTransition})");

            base.OnAppearingStarted(isPageTransition);

            // Either code sets the flag, which hides the map for this appearance and keeps it out
            // of the swap fades.
            mIsChina = ((mLocationManager.GetCountryCode() == CountryCode.CN) || (mLocationManager.GetCountryCode() == CountryCode.TW));

            // RefreshCityInfo sets the cities, the clocks, and the swap and world-time button
            // states from the watch type each time the card appears.
            RefreshCityInfo();

            if (isPageTransition)
            {
                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);
            }

            // The swap-mode views and connector lines start at opacity 0 on every appearance.
            mCancelButton.Opacity = 0;
            mMaskView.Opacity = 0;
            mMessageLabel.Opacity = 0;

            mInfoLine.Opacity = 0;
            mHorizInfoLine.Opacity = 0;
            mHorizInfoPoint.Opacity = 0;
            mVertInfoLine.Opacity = 0;
            // On a page transition, the connector lines show at once for a connecting watch, and
            // the map shows unless the country flag hides it. Otherwise both start at 0.
            if (isPageTransition)
            {
                bool isConnected = Watch is ConnectingWatch;
                SetInfoLineVisible(isConnected);
                mMapBg.Opacity = mIsChina ? 0 : 1;
            }
            else
            {
                SetInfoLineVisible(false);
                mMapBg.Opacity = 0;
            }
        }

        public override void OnAppearingFinished()
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(OnAppearingFinished)}()");
            base.OnAppearingFinished();
            // Appearance always ends with the swap-mode views hidden. The swap button is shown
            // only for a connecting watch.
            mCancelButton.IsVisible = false;
            mMessageLabel.IsVisible = false;
            mMaskView.IsVisible = false;
            bool isConnected = Watch is ConnectingWatch;
            mSwapButton.IsVisible = isConnected;
        }

        public override void OnDisappearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(OnDisappearingStarted)}()");

            base.OnDisappearingStarted(isPageTransition);

            // Unsubscribing and dropping the overlay keep a pending write response from driving
            // the finish animation after the card leaves.
            ConnectingWatch watch = Watch as ConnectingWatch;
            if (watch != null)
            {
                watch.OnWriteResponse -= Watch_OnWriteResponse;
            }
            if (mOverlay != null)
            {
                CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                mOverlay = null;
            }
        }

        public override void OnDisappearingFinished()
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(OnDisappearingFinished)}()");

            base.OnDisappearingFinished();
            // A card left in swap mode is reset, so it reappears in its normal state.
            if (IsInSwapCity)
            {
                RevertViewsAfterSwapAnimation();
            }
        }

        public override bool OnBackButtonPressed()
        {
            bool handled = false;
            // In swap mode on the current card, back behaves like the cancel button and is
            // reported as handled. Otherwise the base card decides.
            if (CardNavigation.CurrentCard == this && IsInSwapCity)
            {
                MCancelButton_Clicked(null, null);
                handled = true;
            }
            if (!handled)
            {
                handled = base.OnBackButtonPressed();
            }
            return handled;
        }

        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(InitTransitionAnimations)}({willAppear}, {aAnimate})");

            base.InitTransitionAnimations(willAppear, aAnimate);
            // The connection state decides whether the connector lines animate at all and whether
            // the swap button can become visible.
            bool isConnected = (mWatchProvider.GetWatch() is ConnectingWatch);

            if (willAppear)
            {
                if (isConnected)
                {
                    // When appearing, the last two arguments run each fade from 0 to 1. The
                    // connector lines use the 0.5–1 pair here, against 0–0.5 for the info views.
                    CardAnimation infoLineAnim = new CardAnimation(0.5, 1, (o) =>
                    {
                        mInfoLine.Opacity = o;
                        mVertInfoLine.Opacity = o;
                        mHorizInfoLine.Opacity = o;
                        mHorizInfoPoint.Opacity = o;

                    }, 0, 1);
                    AddPageCardAnimation(infoLineAnim);
                }

                CardAnimation infoViewAnim = new CardAnimation(0, 0.5, (o) =>
                {
                    mWtInfoView.SetOpacity(o, isConnected);
                    mHtInfoView.SetOpacity(o, isConnected);
                    // Multiplying by 0 keeps the swap button invisible for a watch that is not
                    // connecting, whatever the progress value.
                    mSwapButton.Opacity = (isConnected ? 1 : 0) * o;

                }, 0, 1);
                AddPageCardAnimation(infoViewAnim);

                // When the country flag is set, the map is hidden outright instead of animated,
                // both when appearing and when disappearing.
                if (mIsChina)
                {
                    mMapBg.Opacity = 0;
                }
                else
                {
                    CardAnimation mapAnim = new CardAnimation(0.5, 1, (o) =>
                    {
                        mMapBg.Opacity = o;

                    }, 0, 1);
                    AddPageCardAnimation(mapAnim);
                }

                CardAnimation tabAnim = new CardAnimation(0.5, 1, (o) =>
                {
                    CardNavigation.WatchView.FadeCasioMenuMode((WatchView.WatchMode.CasioMenu_WorldTimeTop), o);

                }, 0, 1);
                AddPageCardAnimation(tabAnim);
            }
            else
            {
                if (isConnected)
                {
                    // When disappearing, the last two arguments reverse the fade, from 1 to 0.
                    CardAnimation infoLineAnim = new CardAnimation(0, 1, (o) =>
                    {
                        mInfoLine.Opacity = o;
                        mVertInfoLine.Opacity = o;
                        mHorizInfoLine.Opacity = o;
                        mHorizInfoPoint.Opacity = o;

                    }, 1, 0);
                    AddPageCardAnimation(infoLineAnim);
                }

                if (mIsChina)
                {
                    mMapBg.Opacity = 0;
                }
                else
                {
                    CardAnimation mapAnim = new CardAnimation(0, 1, (o) =>
                    {
                        mMapBg.Opacity = o;

                    }, 1, 0);
                    AddPageCardAnimation(mapAnim);
                }
            }
        }

        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(OnTransitionAnimationFinished)}({willAppear})");

            base.OnTransitionAnimationFinished(willAppear);
            bool isConnected = (mWatchProvider.GetWatch() is ConnectingWatch);

            // The end values are set directly, matching the last frame each fade would reach, and
            // the watch menu mode is switched for an appearing card.
            if (willAppear)
            {
                if (isConnected)
                {
                    mInfoLine.Opacity = 1;
                    mVertInfoLine.Opacity = 1;
                    mHorizInfoLine.Opacity = 1;
                    mHorizInfoPoint.Opacity = 1;
                }
                mMapBg.Opacity = mIsChina ? 0 : 1;

                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);
            }
            else {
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
        /// Refresh city information
        /// </summary>
        private void RefreshCityInfo()
        {
            // The cities come from either watch type. A null watch, another watch type, or a
            // missing city leaves at least one of them null, which selects the fallback pair
            // below.
            City htCity = null, wtCity = null;
            bool isConnected = false;
            if (Watch != null)
            {
                if (Watch is ConnectingWatch)
                {
                    isConnected = true;
                    ConnectingWatch watch = Watch as ConnectingWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
                else if (Watch is RegisteredWatch)
                {
                    RegisteredWatch watch = Watch as RegisteredWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
            }

            // The clock updater is stopped while the clock registrations are replaced, and it is
            // restarted only if it was running before.
            bool prevClockUpdaterRunning = CardNavigation.IsClockUpdaterRunning;
            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);

            if ((htCity != null) && (wtCity != null))
            {
                mHtInfoView.SetCity(htCity);
                mWtInfoView.SetCity(wtCity);

                CardNavigation.RegisterClock(mHtInfoView, htCity);
                CardNavigation.RegisterClock(mWtInfoView, wtCity);
            }
            else
            {
                // The fallback pair is looked up by fixed city IDs and registered just like real
                // cities.
                City baseCity = CityData.Instance.GetCity(281u);
                City wtCiry = CityData.Instance.GetCity(202u);

                mHtInfoView.SetCity(baseCity);
                mWtInfoView.SetCity(wtCiry);

                CardNavigation.RegisterClock(mHtInfoView, baseCity);
                CardNavigation.RegisterClock(mWtInfoView, wtCiry);
            }

            // Only a connecting watch enables swapping and world-time navigation. For a registered
            // watch the cities show, but both buttons are hidden and the world-time button passes
            // touches through.
            mHtInfoView.SetIsConnected(isConnected);
            mWtInfoView.SetIsConnected(isConnected);

            mSwapButton.Opacity = isConnected ? 1 : 0;
            mSwapButton.IsVisible = isConnected;
            mWorldtimeButton.IsVisible = isConnected;
            mWorldtimeButton.InputTransparent = !isConnected;

            WatchView watchView = CardNavigation.WatchView;
            // The watch view is given the world city read from the watch, which is null when the
            // fallback pair is used.
            watchView.AdjustWorldCity(wtCity);

            if (prevClockUpdaterRunning)
            {
                CardNavigation.StartClockUpdater();
            }
        }

        private void MWorldtimeButton_Clicked(object sender, EventArgs e)
        {
            City htCity = null, wtCity = null;
            if (Watch != null)
            {
                if (Watch is ConnectingWatch)
                {
                    ConnectingWatch watch = Watch as ConnectingWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
                else if (Watch is RegisteredWatch)
                {
                    RegisteredWatch watch = Watch as RegisteredWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
            }
            AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
            // The action is recorded only when the watch supplies both cities.
            if ((htCity != null) && (wtCity != null))
            {
                analytics.ActionStartWorldTimeSetting(htCity.CityName, wtCity.CityName);
            }

            // The world-time page opens only for a connecting watch and never while the card is in
            // swap mode.
            if ((!IsInSwapCity) && (Watch is ConnectingWatch))
            {
                WorldtimePage page = new WorldtimePage();
                CardNavigation.Owner.Navigation.Push(page, AppModel.CreatePlainBackgroundView());
            }
        }

        /// <summary>
        /// The handler is async void so the alert can be awaited. The swap runs only for a
        /// connecting watch that allows swapping, and only when not already in swap mode.
        /// </summary>
        private async void MSwapButton_Clicked(object sender, EventArgs e)
        {
            City htCity = null, wtCity = null;
            if (Watch != null)
            {
                if (Watch is ConnectingWatch)
                {
                    ConnectingWatch watch = Watch as ConnectingWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
                else if (Watch is RegisteredWatch)
                {
                    RegisteredWatch watch = Watch as RegisteredWatch;
                    htCity = watch.HTCity;
                    wtCity = watch.WTCity;
                }
            }
            AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
            if ((htCity != null) && (wtCity != null))
            {
                analytics.ActionStartWorldTimeSwitching(htCity.CityName, wtCity.CityName);
            }

            ConnectingWatch connectingWatch = mWatchProvider.GetWatch() as ConnectingWatch;
            if (connectingWatch != null)
            {
                if (!connectingWatch.EnabledSwapHTWTCity)
                {
                    await CardNavigation.Owner.DisplayAlert("", AppResources.city_swapping_is_not, AppResources.ok);
                }
                else if (!IsInSwapCity)
                {
                    ExecuteSwapHtWtAnimation();
                }
            }
        }

        private void MSendButton_Clicked(object sender, EventArgs e)
        {
            // The write goes out only with a connecting watch. The loading overlay stays up until
            // the response handler hides it.
            ConnectingWatch connectingWatch = Watch as ConnectingWatch;
            if (connectingWatch != null)
            {
                mOverlay = new LoadingOverlay();
                CardNavigation.Owner.Navigation.ShowOverlay(mOverlay);
                // The handler is attached before the write, so a response raised during the call
                // is still caught.
                connectingWatch.OnWriteResponse += Watch_OnWriteResponse;
                connectingWatch.WriteSwapHTWTCity();
                AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
                analytics.ActionStartBLECommunication(Watch.ModelName, ReasonOfConnection.SettingSwitchHtWtCity);
            }
        }

        private void Watch_OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            // Responses for other targets are ignored and leave the handler attached.
            if (e.Target == WatchConstants.GattTarget.SwapHTWTCity)
            {
                ConnectingWatch connectingWatch = Watch as ConnectingWatch;
                if (connectingWatch != null)
                {
                    // The handler is detached on the first matching response, so each send handles
                    // one reply.
                    connectingWatch.OnWriteResponse -= Watch_OnWriteResponse;
                }
                // A null overlay means OnDisappearingStarted has already run, so no finish
                // animation is started for a card that left.
                if (mOverlay != null)
                {
                    bool result = (e.Result == WatchConstants.GattResult.Success);
                    // The finish animation runs after the overlay has hidden, whether the write
                    // succeeded or failed; a failed write swaps the pair back first, so the finish
                    // shows the cities unchanged.
                    mOverlay.RequestHide(() => {
                        CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                        mOverlay = null;
                        if (!result)
                        {
                            City city = mWtCityForSwap;
                            mWtCityForSwap = mHtCityForSwap;
                            mHtCityForSwap = city;
                        }

                        ExecuteSwapHtWtFinishAnimation();

                    }, result);
                }

                // The success or failure analytics are sent whether or not the overlay still
                // existed.
                AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
                if (e.Result == WatchConstants.GattResult.Success)
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    if (connectingWatch != null)
                    {
                        parameters.Add("after_ht_city", connectingWatch.HTCity.CityName);
                        parameters.Add("after_wt_city", connectingWatch.WTCity.CityName);
                    }
                    analytics.ActionSuccessBLECommunication();
                    analytics.TrackState(AdobeTrackState.SwitchHtWtCity, parameters);
                }
                else
                {
                    analytics.ActionFailedBLECommunication();
                }
            }
        }

        private void MCancelButton_Clicked(object sender, EventArgs e)
        {
            // Outside swap mode, cancel does nothing.
            if (IsInSwapCity)
            {
                ExecuteSwapHtWtCancelAnimation();
            }
        }

        private void SetInfoLineVisible(bool visible)
        {
            // All four connector pieces are shown or hidden together.
            double opacity = visible ? 1 : 0;
            mInfoLine.Opacity = opacity;
            mHorizInfoLine.Opacity = opacity;
            mHorizInfoPoint.Opacity = opacity;
            mVertInfoLine.Opacity = opacity;
        }

        public override void OnAnimationAborted(string name)
        {
            Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(OnAnimationAborted)}({name})");

            base.OnAnimationAborted(name);
            // Only the swap animation and the finish or cancel animations trigger a revert. Other
            // aborted animations are left to the base card.
            if (name == mSwapAnimName || name == mSwapFinishAnimName)
            {
                RevertViewsAfterSwapAnimation();
                mCardNavigation.OnEnvironmentalBackgroundSwitchAnimationAborted();
            }
        }

        /// <summary>
        /// Plays after the watch answers the write: the info views show the swapped cities (the
        /// same ones after a failed write), the hidden views come back, the watch returns to its
        /// card position and the live clocks restart.
        /// </summary>
        private void ExecuteSwapHtWtFinishAnimation()
        {
            // When another card is current, the views are reset at once without animating.
            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            // Input stays off for the whole finish animation and comes back in the completion
            // handler.
            CardNavigation.Owner.IsUserInteractionEnable = false;
            WatchView watch = CardNavigation.WatchView;
            // The slide offsets are cleared and the crossed-over cities are set directly. The left
            // view now shows the former home city and the right view the former world city, with
            // no slide.
            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;
            mWtInfoView.SetCity(mHtCityForSwap);
            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;
            mHtInfoView.SetCity(mWtCityForSwap);
            Animation animation = new Animation();
            uint duration = 1200;

            // The background switch is added to the same animation object and shares its 1200
            // duration.
            mCardNavigation.AddEnvironmentalBackgroundSwitchAnimation(mCardNavigation.Owner, mWatchProvider, animation, duration);

            if (Device.OS == TargetPlatform.Android)
            {
                // Reflect environmental background animation result to status bar background
                string newFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(Watch);
                mCardNavigation.Owner.Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(newFilename);
                mCardNavigation.Owner.StatusBarBackgroundVisible = true;
            }

            // 700/1200 ≈ 0.58, so most steps use the first 700 of the 1200. The connector lines
            // fade back in separately, from 500 to 1200.
            animation.Add(0, 700f / duration, new Animation(
                (y) => mSendButton.TranslationY = y,
                mSendButton.TranslationY, 0, Easing.CubicOut, () => mSendButton.TranslationY = 0));

            // The watch returns from its swap position to this card's usual offset.
            Point watchOffset = WatchOffset();
            animation.Add(0, 700f / duration, new Animation(
                (y) => watch.TranslationY = y,
                watch.TranslationY, watchOffset.Y, Easing.CubicOut, null));

            // The connector lines are taken out of the shared fade, so only their later, separate
            // fade brings them back.
            mFadedOutViews.Remove(mInfoLine);
            mFadedOutViews.Remove(mHorizInfoLine);
            mFadedOutViews.Remove(mHorizInfoPoint);
            mFadedOutViews.Remove(mVertInfoLine);

            // One setter fades the faded-out views and the navigation bar up while fading the
            // faded-in views down.
            animation.Add(0, 700f / duration, new Animation((o) =>
            {
                foreach (View view in mFadedOutViews)
                {
                    view.Opacity = o;
                }
                CardNavigation.Owner.NavigationBar.Opacity = o;
                foreach (View view in mFadedInViews)
                {
                    view.Opacity = 1 - o;
                }
            }, 0, 1, null, null));

            animation.Add(0, 700f / duration, new Animation((o) =>
            {
                CardNavigation.WatchView.FadeCasioMenuMode4SwapCity(o);
            }, 1, 0, null, null));

            // The info views move from their swap offset of −20 back to 0.
            animation.Add(0, 700f / duration, new Animation((y) =>
            {
                mWtInfoView.TranslationY = y;
                mHtInfoView.TranslationY = y;
            }, mWtInfoView.TranslationY, 0, Easing.CubicOut, null));

            animation.Add(500f / duration, 1200f / duration, new Animation((o) =>
            {
                mInfoLine.Opacity = o;
                mHorizInfoLine.Opacity = o;
                mHorizInfoPoint.Opacity = o;
                mVertInfoLine.Opacity = o;
            },
            0, 1, null, null));

            // The completion handler clears the lists, ending swap mode. It then re-registers the
            // clocks with the watch's current cities and restarts the updater if a connecting
            // watch is still present.
            mSwapFinishAnimName = CardNavigation.Owner.StartAnimation(animation, duration, null, () =>
            {
                mSwapFinishAnimName = null;

                mFadedInViews.Clear();
                mFadedOutViews.Clear();
                mTranslatedViews.Clear();

                ConnectingWatch connectingWatch = mWatchProvider.GetWatch() as ConnectingWatch;
                if (connectingWatch != null)
                {
                    CardNavigation.RegisterClock(mHtInfoView, connectingWatch.HTCity);
                    CardNavigation.RegisterClock(mWtInfoView, connectingWatch.WTCity);
                    CardNavigation.StartClockUpdater();
                }

                mHtCityForSwap = null;
                mWtCityForSwap = null;

                mMaskView.IsVisible = false;
                mCancelButton.IsVisible = false;
                mMessageLabel.IsVisible = false;
                mMaskView.TranslationY = 0;

                // Input and card flicking come back only after the finish has played.
                CardNavigation.Owner.IsUserInteractionEnable = true;
                CardNavigation.IsFlickEnable = true;

            }, via: 30);
        }

        private void ExecuteSwapHtWtCancelAnimation()
        {
            // When another card is current, the views are reset at once without the cross-fade.
            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            // Input stays off until the cross-fade's completion handler, or the immediate reset,
            // turns it back on.
            CardNavigation.Owner.IsUserInteractionEnable = false;

            // The capture is awaited off the UI thread; the animation only starts when a file path
            // comes back, otherwise the views are reset at once and input is enabled again.
            Task<string> captureScreenTask = DependencyService.Get<IDependencyUtils>().CaptureScreen("worldtime_cencel.png", 0.5);
            Task.Run(async () =>
            {
                // Stopwatch for measuring elapsed time.
                Stopwatch sw = new Stopwatch();
                sw.Start();

                string filepath = null;
                try
                {
                    filepath = await captureScreenTask;
                }
                catch (Exception ex)
                {
                    Log.Debug("", $"{nameof(HomeWorldtimeCardQXMJ5)}.{nameof(ExecuteSwapHtWtCancelAnimation)}() {ex}");
                }
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (filepath != null)
                    {
                        sw.Stop();
                        uint elapsedTime = (uint)sw.ElapsedMilliseconds;

                        // Until the card that sent the command hides by the page transition animation,
                        // carry out it's own animation after rewriting the card appearance to state during the animation beginning.
                        // However, it also takes into consideration the time measured that capturing the screen continued after the animation beginning.
                        // Adjust the animation time, not to exceed the longest page transition animation duration.
                        uint capturingTime = Math.Min(elapsedTime, 700u);
                        // Example: a capture that took 250 gives capturingTime 250 and remainTime
                        // 1450. A capture that took 900 is capped at 700, giving 1000.
                        uint remainTime = 1700u - capturingTime;

                        Animation animation = new Animation();
                        // The screenshot is shown fully opaque first, hiding the resets that
                        // happen beneath it.
                        mCancelView.Opacity = 1;
                        mCancelView.Source = filepath;
                        mCancelView.IsVisible = true;

                        // f1 acts only on its first call, resetting all swap state beneath the
                        // screenshot in one step. Later calls do nothing.
                        bool first = true;
                        Action<double> f1 = (v) => {
                            if (first)
                            {
                                first = false;

                                ConnectingWatch watch = mWatchProvider.GetWatch() as ConnectingWatch;
                                if(watch == null)
                                {
                                    return;
                                }

                                // The navigation bar is skipped here because the cross-fade below
                                // raises it.
                                foreach (View view in mFadedOutViews)
                                {
                                    if (view != CardNavigation.Owner.NavigationBar)
                                    {
                                        view.Opacity = 1;
                                    }
                                }

                                foreach (View view in mFadedInViews)
                                {
                                    view.Opacity = 0;
                                }

                                WatchView watchView = CardNavigation.WatchView;
                                watchView.FadeCasioMenuMode4SwapCity(0);
                                // The watch view's world city goes back to the one the watch
                                // reports, undoing the swap preview.
                                watchView.AdjustWorldCity(watch.WTCity);

                                // The watch view returns to WatchOffset, and every other moved
                                // view goes back to zero translation.
                                foreach (View view in mTranslatedViews)
                                {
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
                                mMessageLabel.IsVisible = false;
                                mMaskView.TranslationY = 0;
                            }

                        };
                        AnimUtils.AddAnimation(animation, f1, remainTime, 200, 100, 0, 1, Easing.Linear);

                        // v runs from 1 to 0, so the screenshot fades out while the navigation bar
                        // fades in over the restored views.
                        AnimUtils.AddAnimation(animation, (v) => {
                            CardNavigation.Owner.NavigationBar.Opacity = 1 - v;
                            mCancelView.Opacity = v;
                        }, remainTime, 1000 - capturingTime, 700, 1, 0, Easing.Linear);

                        // The name is stored in the finish field, so an abort of this cross-fade
                        // also leads to a revert.
                        mSwapFinishAnimName = CardNavigation.Owner.StartAnimation(animation, remainTime, null, () => {

                            mCancelView.Source = null;
                            CardNavigation.Owner.IsUserInteractionEnable = true;
                            CardNavigation.IsFlickEnable = true;

                        }, via: 20);
                    }
                    else
                    {
                        // Without a screenshot, the views are reset at once and input returns.
                        RevertViewsAfterSwapAnimation();
                        CardNavigation.Owner.IsUserInteractionEnable = true;
                    }
                });
            });
        }

        private void ExecuteSwapHtWtAnimation()
        {
            // Other card animations and the watch move timer are stopped, so nothing else drives
            // the watch during the swap.
            CardNavigation.AbortCardAnimation();
            CardNavigation.StopWatchMoveAnimationTimer();
            CardNavigation.Owner.IsUserInteractionEnable = false;

            mMaskView.IsVisible = true;
            mCancelButton.IsVisible = true;
            mMessageLabel.IsVisible = true;
            // The mask was laid out one height below the card; this translation moves it up to
            // cover the card.
            mMaskView.TranslationY = -mMaskView.Height;

            // The live clocks stop so the updater does not overwrite the hands this animation
            // sets.
            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);

            // The lists are rebuilt from scratch, and once the faded-in list is filled the card is
            // in swap mode.
            mFadedOutViews.Clear();
            mFadedOutViews.Add(CardNavigation.Owner.NavigationBar);
            mFadedOutViews.Add(mSwapButton);
            mFadedOutViews.Add(mWtInfoView.DisclosureIcon);
            mFadedOutViews.Add(mCardNavigation.Border);
            mFadedOutViews.Add(mCardNavigation.BorderMarker);
            mFadedOutViews.AddRange(mCardNavigation.Tabs);
            mFadedOutViews.Add(mInfoLine);
            mFadedOutViews.Add(mHorizInfoLine);
            mFadedOutViews.Add(mHorizInfoPoint);
            mFadedOutViews.Add(mVertInfoLine);
            // The map only joins the fade list when it is shown.
            if (!mIsChina) mFadedOutViews.Add(mMapBg);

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

            // Timeline over 6500: live second hand 0–3500, fades 200–800, watch move and guide
            // 500–1500, label and clock slides 1800–2700, hand sweep 3500–4500, flash 4800–5400,
            // send button 5800–6500.
            uint duration = 6500;
            Animation animation = new Animation();
            ConnectingWatch watch = mWatchProvider.GetWatch() as ConnectingWatch;
            // The swap fields hold the pair read now, and all angle and time calculations below
            // start from them.
            mWtCityForSwap = (watch.WTCity as City).Clone;
            mHtCityForSwap = (watch.HTCity as City).Clone;
            WatchView watchView = CardNavigation.WatchView;

            // The second hand follows the watch's live home-time second, updating only when the
            // second changes. For example, 15 s gives 15 × 6 = 90 degrees.
            int sec = -1;
            animation.Add(0f / duration, 3500f / duration, new Animation((v) => {
                int newSec = watch.HTCityTimeInfo.DateTime.Second;
                if (sec != newSec)
                {
                    sec = newSec;
                    watchView.AdjustHand(HandType.HomeTimeSecond, sec * 6);
                }
            }, 0, 1, null, null));

            // o runs from 1 to 0: the navigation bar, tabs, border, connector and map fade out
            // while the mask fades in.
            animation.Add(200f / duration, 800f / duration, new Animation((o) =>
            {
                CardNavigation.Owner.NavigationBar.Opacity = o;
                mSwapButton.Opacity = o;

                mWtInfoView.DisclosureIcon.Opacity = o;
                mInfoLine.Opacity = o;
                mHorizInfoLine.Opacity = o;
                mHorizInfoPoint.Opacity = o;
                mVertInfoLine.Opacity = o;
                if(!mIsChina)
                {
                    mMapBg.Opacity = o;
                }

                mMaskView.Opacity = 1 - o;

                mCardNavigation.Border.Opacity = o;                
                mCardNavigation.BorderMarker.Opacity = o;
                foreach (DordarioLabel tab in mCardNavigation.Tabs)
                {
                    tab.Opacity = o;
                }
            }, 1, 0, null, null));

            animation.Add(500f / duration, 1500f / duration, new Animation((o) =>
            {
                CardNavigation.WatchView.FadeCasioMenuMode4SwapCity(o);
            }, 0, 1, null, null));

            // Example: a CardNavigation height of 600 puts the watch centre at 264. The final
            // offset is that centre minus half the watch height minus the view's Y, starting from
            // the card's usual offset.
            Point offset = WatchOffset();
            double watchViewFinalCenterY = (CardNavigation.Height * 0.44);
            double watchViewFinalOffsetY = watchViewFinalCenterY - (CardNavigation.WATCH_HEIGHT / 2) - watchView.Y;

            animation.Add(500f / duration, 1500f / duration, new Animation((y) => 
                watchView.TranslationY = y,
                offset.Y, watchViewFinalOffsetY, Easing.CubicOut));

            animation.Add(500f / duration, 1500f / duration, new Animation((y) =>
            {
                mWtInfoView.TranslationY = y;
                mHtInfoView.TranslationY = y;
            }, 0, -20, Easing.CubicOut, null));

            animation.Add(500f / duration, 1500f / duration, new Animation((o) => {
                mCancelButton.Opacity = o;
                mMessageLabel.Opacity = o;
            }, 0, 1, null));

            // This is the x gap between the two info views, which LayoutContents makes half the
            // width. Names, dates and clocks cross over by that amount in opposite directions.
            double translateX = mHtInfoView.X - mWtInfoView.X;
            animation.Add(1800f / duration, 2500f / duration, new Animation((x) => {
                mWtInfoView.CityNameLabel.TranslationX = x;
                mHtInfoView.CityNameLabel.TranslationX = -x;
            }, 0, translateX, Easing.CubicOut));
            // The dates and clocks start their slide 200 after the city names, using the same
            // distance.
            animation.Add(2000f / duration, 2700f / duration, new Animation((x) => {
                mWtInfoView.DateView.TranslationX = x;
                mWtInfoView.ClockView.TranslationX = x;
                mHtInfoView.DateView.TranslationX = -x;
                mHtInfoView.ClockView.TranslationX = -x;
            }, 0, translateX, Easing.CubicOut));

            DateTime htDateTime = mHtCityForSwap.CityTimeInfo.DateTime;
            DateTime wtDateTime = mWtCityForSwap.CityTimeInfo.DateTime;

            // Add six seconds for pausing time by GATT writing command.
            int htSeconds = htDateTime.Hour * 3600 + htDateTime.Minute * 60 + htDateTime.Second + 6;
            int wtSeconds = wtDateTime.Hour * 3600 + wtDateTime.Minute * 60 + wtDateTime.Second + 6;


            // Both moves run forward through midnight. For example, home 23:00 and world 01:00
            // (each +6 s) give −79200 for home, which becomes 7200 after adding 86400, and 79200
            // for world.
            int htMovingSeconds = wtSeconds - htSeconds;
            if (htMovingSeconds < 0)
            {
                htMovingSeconds += 60 * 60 * 24;
            }
            // Example: for 3700 the second hand turns 180 + 40 = 220 seconds. Since 180 is whole
            // minutes, it ends on the same second position that 3700 would reach.
            double htSecondHandMoving = Math.Min(180, htMovingSeconds) + (htMovingSeconds % 60);

            int wtMovingSeconds = htSeconds - wtSeconds;
            if (wtMovingSeconds < 0)
            {
                wtMovingSeconds += 60 * 60 * 24;
            }


            // The disc move is folded into −180..180 so it takes the shorter way: 350 becomes −10,
            // and −200 becomes 160.
            double wtDisc1Angle = watchView.GetWorldWheelAngle(mWtCityForSwap);
            double funcDisc1Angles = watchView.GetWorldWheelAngle(mHtCityForSwap) - wtDisc1Angle;
            if (funcDisc1Angles > 180)
            {
                funcDisc1Angles -= 360;
            }
            else if (funcDisc1Angles < -180)
            {
                funcDisc1Angles += 360;
            }

            // The date wheel and weekday rotations are folded into 0..360, so they always turn
            // forward.
            DateTime htDateTime2 = mHtCityForSwap.CityTimeInfo.DateTime;
            double dateWheelStartAngle = watchView.GetDateWheelAngle(htDateTime2.Day);
            DateTime wtDateTime2 = mWtCityForSwap.CityTimeInfo.DateTime;
            double dateWheelAngles = watchView.GetDateWheelAngle(wtDateTime2.Day) - dateWheelStartAngle;
            if (dateWheelAngles < 0)
            {
                dateWheelAngles += 360;
            }

            double weekStartAngle = watchView.GetCalendarAngle(htDateTime2.DayOfWeek);
            double weekAngles = watchView.GetCalendarAngle(wtDateTime2.DayOfWeek) - weekStartAngle;
            if (weekAngles < 0)
            {
                weekAngles += 360;
            }

            // Each frame derives every hand from elapsed seconds: the minute hand at 6 degrees per
            // minute, 12-hour at 30 per hour, 24-hour at 15 per hour. For example, 3:30 gives 180,
            // 105 and 52.5.
            animation.Add(3500f / duration, 4500f / duration, new Animation((v) =>
            {
                double htTime = (htSeconds + htMovingSeconds * v) % (60 * 60 * 24);
                double htSecAngle = (htSeconds + htSecondHandMoving * v) % 60 * 6;
                double htMinAngle = (htTime / 60 % 60) * 6;
                double htHourAngle = (htTime / 60 / 60 % 12) * 30;
                double htHourHandAngle = htTime / 60 / 60 * 15;
                watchView.AdjustHand(HandType.HomeTimeSecond, htSecAngle);
                watchView.AdjustHand(HandType.HomeTimeMinute, htMinAngle);
                watchView.AdjustHand(HandType.HomeTimeHour12, htHourAngle);
                watchView.AdjustHand(HandType.HomeTimeHour24, htHourHandAngle);

                double dateWheelAngle = dateWheelStartAngle + dateWheelAngles * v;
                watchView.AdjustHand(HandType.Datewheel, dateWheelAngle);

                double wtDisc1Angle2 = wtDisc1Angle + funcDisc1Angles * v;
                watchView.AdjustHand(HandType.FunctionDisc1, wtDisc1Angle2);

                double weekAngle = weekStartAngle + weekAngles * v;
                watchView.AdjustHand(HandType.Function1, weekAngle);

                double wtTime = (wtSeconds + wtMovingSeconds * v) % (60 * 60 * 24);
                double wtMinAngle = (wtTime / 60 % 60) * 6;
                double wtHourAngle = (wtTime / 60 / 60 % 12) * 30;
                double wtHourHandAngle = wtTime / 60 / 60 * 15;
                watchView.AdjustHand(HandType.WorldTimeMinute, wtMinAngle);
                watchView.AdjustHand(HandType.WorldTimeHour12, wtHourAngle);
                watchView.AdjustHand(HandType.WorldTimeHour24, wtHourHandAngle);

            }, 0, 1, Easing.CubicInOut, null));

            // swing = (1 − cos 2πt)/2 rises from 0 to 1 at t = 0.5 and falls back to 0. The finish
            // callback forces 0 in any case.
            animation.Add(4800f / duration, 5400f / duration, new Animation((t) =>
            {
                double swing = (1 - Math.Cos(2 * Math.PI * t)) / 2;
                watchView.FlashHands(swing);
                watchView.FlashFace(swing);

            }, 0, 1, null, () => {
                watchView.FlashHands(0);
                watchView.FlashFace(0);
            }));

            // The send button rises by its own height from below the card into view.
            animation.Add(5800f / duration, 6500f / duration, new Animation((y) =>
                mSendButton.TranslationY = y,
                0, -mSendButton.Height, Easing.CubicOut));

            // Input comes back but flicking stays off, so the card stays in swap mode until send,
            // cancel or back.
            mSwapAnimName = CardNavigation.Owner.StartAnimation(animation, duration, null, () => {

                CardNavigation.Owner.IsUserInteractionEnable = true;
                CardNavigation.IsFlickEnable = false;

            }, via: 30);
        }

        private void RevertViewsAfterSwapAnimation()
        {
            // The names are cleared so a later abort does not revert a second time.
            mSwapFinishAnimName = null;
            mSwapAnimName = null;

            WatchView watch = CardNavigation.WatchView;
            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;
            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;
            mSendButton.TranslationY = 0;
            mWtInfoView.TranslationY = 0;
            mHtInfoView.TranslationY = 0;

            foreach (View view in mFadedOutViews)
            {
                view.Opacity = 1;
            }
            // The navigation bar is set separately, since it may already have left the list during
            // a cancel.
            CardNavigation.Owner.NavigationBar.Opacity = 1;
            foreach (View view in mFadedInViews)
            {
                view.Opacity = 0;
            }
            watch.FadeCasioMenuMode4SwapCity(0);
            watch.FlashHands(0);
            watch.FlashFace(0);

            mWtInfoView.Caption.TranslationX = 0;

            Point watchOffset = WatchOffset();
            CardNavigation.WatchView.TranslationY = watchOffset.Y;

            mFadedInViews.Clear();
            mFadedOutViews.Clear();
            mTranslatedViews.Clear();

            // The clocks restart only for a connecting watch whose state is connected.
            ConnectingWatch watch2 = mWatchProvider.GetWatch() as ConnectingWatch;
            if (watch2 != null && watch2.ConnectionState == SyraZo.Native.ConnectionState.Connected)
            {
                CardNavigation.StopClockUpdater();
                CardNavigation.RegisterClock(mHtInfoView, watch2.HTCity);
                CardNavigation.RegisterClock(mWtInfoView, watch2.WTCity);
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

            // Flicking comes back here, ending the lock the swap animation set.
            CardNavigation.IsFlickEnable = true;
        }

        /// <summary>
        /// Calculate offset of watch position
        /// </summary>
        /// <returns>Offset of moving the watch</returns>
        private Point WatchOffset()
        {
            // Returns the difference between the watch bounds of the card at CardIndex and those
            // of the default card. For example, default Y 100 and current Y 150 give (0, 50).
            Rectangle homeWatchBounds = CardNavigation.CardItems[(int)CardNavigation.DefaultCardIndex].WatchBounds;
            Rectangle currentWatchBounds = CardNavigation.CardItems[(int)CardNavigation.CardIndex].WatchBounds;
            double moveWatchX = currentWatchBounds.X - homeWatchBounds.X;
            double moveWatchY = currentWatchBounds.Y - homeWatchBounds.Y;
            return new Point(moveWatchX, moveWatchY);
        }
        #endregion
    }
}
