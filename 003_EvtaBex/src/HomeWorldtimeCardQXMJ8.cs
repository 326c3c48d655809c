/*
 * Shows a home-time and a world-time city pair under the card navigation's watch view and, for a
 * connected watch, runs an animated swap of the two that can then be sent to the watch or
 * cancelled. The constructor builds every view once as a card element, LayoutContents places them,
 * and the appearing, disappearing and transition overrides fade the connector lines and map. A
 * swap starts in MSwapButton_Clicked and plays ExecuteSwapHtWtAnimation. Sending goes through
 * MSendButton_Clicked and Watch_OnWriteResponse into ExecuteSwapHtWtFinishAnimation, and
 * cancelling goes into ExecuteSwapHtWtCancelAnimation. Swap state lives in three view lists and
 * two city fields, which RevertViewsAfterSwapAnimation resets at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AdobeAnalytics;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;
using static DORDARIO_UI_Kit.DordarioViewConstants;
using static EvtaBex.AnimUtils;
using static EvtaBex.CardNavigationControl;

namespace EvtaBex
{
    /// <summary>
    /// A card of the card navigation. The base class holds the Elements list, WatchBounds and the
    /// lifecycle and transition hooks that this type overrides. Whether a swap is on screen is
    /// tracked only by mFadedInViews being non-empty.
    /// </summary>
    class HomeWorldtimeCardQXMJ8 : CardItemQXMJ8
    {
        /// <summary>
        /// Lengths handed to the base card in the constructor for its swipe, page-show and
        /// page-hide animations. The swap timelines below use their own local lengths: 6500, 1200,
        /// and at most 1700 for the cancel.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;
        internal const uint PAGE_SHOW_ANIM_DURATION = 800;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        public static readonly double SWAP_BUTTON_ICON_WIDTH = 25;
        public static readonly double SWAP_BUTTON_ICON_HEIGHT = 20;
        /// <summary>
        /// The swap button is a 44 by 44 square whose 25 by 20 icon is centred by padding: (44 -
        /// 25) * 0.5 = 9.5 on the left and right, and (44 - 20) * 0.5 = 12 on the top and bottom.
        /// </summary>
        public static readonly double SWAP_BUTTON_SIZE = 44;

        private static readonly double CANCEL_BUTTON_TEXT_SIZE = 13;
        /// <summary>
        /// Both values also feed cancelY in LayoutContents: 39 - (65 - 13) * 0.5 - 13 = 0, so the
        /// cancel button's top lands exactly on STATUS_BAR_HEIGHT.
        /// </summary>
        private static readonly double CANCEL_BUTTON_HEIGHT = 65;

        private readonly IWatchProvider mWatchProvider;
        /// <summary>
        /// Read only in OnAppearingStarted, to fetch the country code that sets mIsChina.
        /// </summary>
        private readonly LocationManager mLocationManager = LocationManager.Instance;

        // For HT/WT swap
        private bool mIsChina;
        /// <summary>
        /// The world-time view is built with false and takes the left half, and the home-time view
        /// is built with true and takes the right half. Both are InputTransparent, so taps reach
        /// the buttons laid over them.
        /// </summary>
        private HomeWorldtimeCityInfoViewQXMJ8 mWtInfoView;
        private HomeWorldtimeCityInfoViewQXMJ8 mHtInfoView;
        private DordarioImageButton mSwapButton;
        private DordarioButton mSendButton;
        private DordarioButton mCancelButton;
        private DordarioLabel mMessageLabel;
        /// <summary>
        /// Laid out one card height below the bottom edge and lifted into place by TranslationY =
        /// -Height when a swap starts. It fades in during the IN_BEGIN step, while the cancel
        /// button and guide label fade in during the later WT_DISC1 step.
        /// </summary>
        private BoxView mMaskView;
        /// <summary>
        /// Set between a send tap and the matching write response, or until the card starts
        /// disappearing. Watch_OnWriteResponse skips the overlay hide and the finish animation when
        /// this is already null.
        /// </summary>
        private LoadingOverlay mOverlay;
        private DordarioImage mInfoLine;
        private BoxView mHorizInfoLine;
        private BoxView mHorizInfoLine2;
        private DordarioImage mHorizInfoPoint;
        private BoxView mVertInfoLine;
        private DordarioImage mMapBg;
        private DordarioButton mWorldtimeButton;
        /// <summary>
        /// Holds the screenshot taken when a swap is cancelled. It covers the whole card, so the
        /// views beneath can be reset in one step while the picture fades.
        /// </summary>
        private Image mCancelView;

        /// <summary>
        /// Taken through Clone from the watch's WT and HT cities when the swap animation starts.
        /// They give the start and end times and wheel angles of the hand animation and decide
        /// which city each info view shows at the finish. They are swapped with each other after a
        /// failed write and nulled by the finish, cancel and revert paths.
        /// </summary>
        private City mWtCityForSwap;
        private City mHtCityForSwap;
        /// <summary>
        /// Names returned by Owner.StartAnimation for the swap and finish timelines, compared in
        /// OnAnimationAborted. The cancel timeline also stores its name in mSwapFinishAnimName, so
        /// an abort of it takes the same branch.
        /// </summary>
        private string mSwapAnimName;
        private string mSwapFinishAnimName;

        private CardNavigationControlQXMJ8 mCardNavigation;

        /// <summary>
        /// Filled by ExecuteSwapHtWtAnimation. The faded-out views are hidden while the swap panel
        /// shows, the faded-in views form the panel itself, and the translated views are the ones
        /// the cancel reset moves back. The finish, cancel and revert paths restore opacities from
        /// these lists and then clear all three.
        /// </summary>
        private List<View> mFadedOutViews = new List<View>();
        private List<View> mFadedInViews = new List<View>();
        private List<View> mTranslatedViews = new List<View>();

        /// <summary>
        /// True from the moment ExecuteSwapHtWtAnimation fills mFadedInViews until a finish, cancel
        /// or revert clears it. Used to block a second swap, redirect the back button and suppress
        /// navigation to the world-time page.
        /// </summary>
        private bool IsInSwapCity
        {
            get { return mFadedInViews.Count > 0; }
        }

        /// <summary>
        /// Asks the provider on every read, so two reads in a row can return different watch
        /// objects. Returns null when there is no provider.
        /// </summary>
        internal IWatch Watch
        {
            get
            {
                if (mWatchProvider != null)
                    return mWatchProvider.GetWatch();
                return null;
            }
        }

        /// <summary>
        /// Sets the tab title and base animation timings, then builds the views. CardNavigation is
        /// not assigned yet, so the info views receive their navigation later through the
        /// CardNavigation setter.
        /// </summary>
        public HomeWorldtimeCardQXMJ8(IWatchProvider watchProvider)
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
        /// Creates each view once and appends it to Elements. Bounds are set later in
        /// LayoutContents, and visibility and opacity are set in the lifecycle overrides. Most
        /// views are InputTransparent, so taps pass through to the buttons.
        /// </summary>
        private void InitContent()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.InitContent()");

            var theme = App.Model.AppTheme();

            // Add mask view
            mMaskView = new BoxView()
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 76),
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mMaskView });

            // Add map background view
            mMapBg = new DordarioImage()
            {
                Source = "cmn_map_bg",
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mMapBg });

            // Add worldtime info view
            mWtInfoView = new HomeWorldtimeCityInfoViewQXMJ8(mCardNavigation, false)
            {
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mWtInfoView });

            // A transparent button given the same bounds as the world-time view, so a tap on the
            // left info area opens the world-time page. RefreshCityInfo shows it and makes it
            // tappable only for a ConnectingWatch.
            mWorldtimeButton = new DordarioButton()
            {
                AutomationId = "ATImage_Disclosure",
                BackgroundColor = Color.Transparent,
            };
            mWorldtimeButton.Clicked += MWorldtimeButton_Clicked;
            Elements.Add(new CardItemElement() { View = mWorldtimeButton });

            // Add homeworldworldtime info view
            mHtInfoView = new HomeWorldtimeCityInfoViewQXMJ8(mCardNavigation, true)
            {
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mHtInfoView });

            // Add vertical infoline
            mInfoLine = new DordarioImage()
            {
                Source = "qx_mj8_infoline",
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mInfoLine });

            // Add horizontal infoline
            mHorizInfoLine = new BoxView()
            {
                BackgroundColor = Color.FromHex("008AD7"),
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mHorizInfoLine });

            // Add horizontal 2nd infoline
            mHorizInfoLine2 = new BoxView()
            {
                BackgroundColor = Color.FromHex("008AD7"),
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mHorizInfoLine2 });

            // Add horizontal infoline point
            mHorizInfoPoint = new DordarioImage()
            {
                Source = "qx_mj8_infoline_side",
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mHorizInfoPoint });

            // Add vertical infoline
            mVertInfoLine = new BoxView()
            {
                BackgroundColor = Color.FromHex("008AD7"),
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mVertInfoLine });

            // Add send button
            mSendButton = new DordarioButton()
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14.0,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Source = "cmn_button_icon_send_watch",
                Text = AppResources.send_setting_to_watch
            };
            // Its bounds start just below the card (y = parentHeight). The swap animation slides
            // it up by its own height into view at the end, and the finish animation slides it
            // back to 0.
            mSendButton.Clicked += MSendButton_Clicked;
            Elements.Add(new CardItemElement() { View = mSendButton });

            // Add cancel button of worldtime panel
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
            // Also invoked directly with null arguments by OnBackButtonPressed while a swap is
            // shown.
            mCancelButton.Clicked += MCancelButton_Clicked;
            Elements.Add(new CardItemElement() { View = mCancelButton });

            // Add message label
            mMessageLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Guide",
                Text = AppResources.the_main_hands_left_dial_small_hands_are_switched,
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                InputTransparent = true
            };
            Elements.Add(new CardItemElement() { View = mMessageLabel });

            // Add swap button
            mSwapButton = new DordarioImageButton()
            {
                AutomationId = "ATButton_Swap",
                Source = "cmn_button_exchange_time",
                WidthRequest = SWAP_BUTTON_ICON_WIDTH,
                HeightRequest = SWAP_BUTTON_ICON_HEIGHT,
                Padding = new Thickness(
                    (SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_WIDTH) * 0.5,
                    (SWAP_BUTTON_SIZE - SWAP_BUTTON_ICON_HEIGHT) * 0.5)
            };
            // Shown only for a ConnectingWatch; RefreshCityInfo and OnAppearingFinished set its
            // visibility.
            mSwapButton.Clicked += MSwapButton_Clicked;
            Elements.Add(new CardItemElement() { View = mSwapButton });

            // Add image view on bottom onto which hands and dials are drawn while swapping HT & WT
            mCancelView = new Image()
            {
                Opacity = 0,
                IsVisible = false
            };
            // Starts hidden and fully transparent. Only the cancel path fills and shows it, and
            // RevertViewsAfterSwapAnimation empties and hides it again.
            Elements.Add(new CardItemElement() { View = mCancelView });
        }

        public override CardNavigationControl CardNavigation
        {
            get { return mCardNavigation; }
            // A control of any other type becomes null through the as-cast. Both info views
            // receive the same control here, because InitContent created them before a control was
            // available.
            set
            {
                mCardNavigation = value as CardNavigationControlQXMJ8;

                mHtInfoView.CardNavigation = mCardNavigation;
                mWtInfoView.CardNavigation = mCardNavigation;
            }
        }

        /// <summary>
        /// Places every element for the given card size. The watch is centred horizontally with its
        /// centre at 30% of the body height below the status bar; for a 600-high body that is 180
        /// below it. The two info views split the width in half just above the tab bar, and the
        /// connector pieces are derived from the watch and world-time rectangles.
        /// </summary>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.LayoutContents({0}, {1})", parentWidth, parentHeight);

            base.LayoutContents(parentWidth, parentHeight);

            var bodyHeight = parentHeight - STATUS_BAR_HEIGHT;

            WatchBounds = new Rectangle(
                (parentWidth - CardNavigation.WATCH_WIDTH) * 0.5,
                STATUS_BAR_HEIGHT + bodyHeight * 0.3 - CardNavigation.WATCH_HEIGHT * 0.5,
                CardNavigation.WATCH_WIDTH,
                CardNavigation.WATCH_HEIGHT);

            // The info row ends 24 above the tab bar: its top is parentHeight minus the tab
            // height, the 24 gap and the info view's own height.
            var infoY = parentHeight - CardNavigationControl.TAB_HEIGHT - 24 - HomeWorldtimeCityInfoViewQXMJ8.HEIGHT;
            var infoW = parentWidth / 2.0;
            var rectInfo = new Rectangle(0, infoY, infoW, HomeWorldtimeCityInfoViewQXMJ8.HEIGHT);

            // Set bounds of worldtime info view
            FindElement(mWtInfoView).Bounds = rectInfo;
            FindElement(mWorldtimeButton).Bounds = rectInfo;

            // Set bounds of swap button
            var rect = new Rectangle(
                (parentWidth - SWAP_BUTTON_SIZE) * 0.5,
                infoY + (HomeWorldtimeCityInfoViewQXMJ8.HEIGHT - SWAP_BUTTON_SIZE) * 0.5,
                SWAP_BUTTON_SIZE, SWAP_BUTTON_SIZE);
            // Centred horizontally and vertically on the info row, so the button sits on the
            // boundary between the two halves.
            FindElement(mSwapButton).Bounds = rect;

            // Set bounds of homeworld worldtime info view
            rectInfo = rectInfo.Offset(new Point(infoW, 0));
            // The home-time view takes the right half by shifting the left rectangle by infoW, for
            // example 187.5 for a 375-wide card.
            FindElement(mHtInfoView).Bounds = rectInfo;
            // Each info view lays out its own children for the half width it is given.
            mHtInfoView.LayoutContents(infoW);
            mWtInfoView.LayoutContents(infoW);

            // Set the frame of the send guidance
            FindElement(mSendButton).Bounds = new Rectangle(0, parentHeight, parentWidth, 65);

            // Set the frame of the cancel button
            var cancelY = 39 - (CANCEL_BUTTON_HEIGHT - CANCEL_BUTTON_TEXT_SIZE) * 0.5 - CANCEL_BUTTON_TEXT_SIZE + STATUS_BAR_HEIGHT;
            // Placed 15 from the left with automatic size. With the current constants, cancelY
            // reduces to STATUS_BAR_HEIGHT.
            FindElement(mCancelButton).Bounds = new Rectangle(15, cancelY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // On 4:3 screens the guide label moves 30 up, from 80 to 50 below the status bar.
            var labelY = 80 + STATUS_BAR_HEIGHT;
            if (App.ScreenType == App.AppScreenType.ScreenType4_3)
                labelY -= 30;

            // Set the bounds of the message label
            FindElement(mMessageLabel).Bounds = new Rectangle(15, labelY, parentWidth - 30, AbsoluteLayout.AutoSize);

            // Set the bounds of the highlight panel
            FindElement(mMaskView).Bounds = new Rectangle(0, parentHeight, parentWidth, parentHeight);

            // Set bounds of image view on which hands and dials are drawn while swapping
            FindElement(mCancelView).Bounds = new Rectangle(0, 0, parentWidth, parentHeight);

            // Set frame of infoline, swaplabel, cancelview
            var rectInfoLine = new Rectangle(parentWidth / 2 - 40.5 - 41.5 - 31.5 + 10, WatchBounds.Center.Y - 5, 63, 10);
            // The connector starts at a 63 by 10 image centred vertically on the watch. Its x is
            // parentWidth / 2 - 103.5, for example 84 for a 375-wide card. The remaining pieces
            // are derived from this rectangle and the world-time view's top edge.
            FindElement(mInfoLine).Bounds = rectInfoLine;
            rectInfo = FindElement(mWtInfoView).Bounds;
            // A 9 by 7 end point just inside the world-time view's top edge, at x = parentWidth /
            // 4 - 57 (36.75 for a 375-wide card).
            var rectHData = new Rectangle(parentWidth / 2 / 2 - 43 - 9 - 5, rectInfo.Y + 0.5, 9, 7);
            FindElement(mHorizInfoPoint).Bounds = rectHData;
            // A stub 10 long and 1 thick that ends at the end point's centre.
            var rectHDataLine = new Rectangle(rectHData.Center.X - 10, rectHData.Center.Y - 0.5, 10, 1);
            FindElement(mHorizInfoLine).Bounds = rectHDataLine;

            // The second horizontal stroke lies at the connector image's centre height. It starts
            // 10 left of the end point's centre and ends 20 short of the connector image's centre.
            var staticLine2 = new Rectangle(rectHData.Center.X - 10, rectInfoLine.Center.Y - 0.5, rectInfoLine.Center.X - rectHData.Center.X - 10, 1);
            FindElement(mHorizInfoLine2).Bounds = staticLine2;

            var staticLine2Y = rectInfoLine.Center.Y - 0.5;
            // The vertical stroke sits at rectHDataLine.Right - 10, the same x where both
            // horizontal strokes start. It spans from the upper stroke's y to the stub's centre,
            // which closes the bracket linking the watch to the world-time view.
            var rectVData = new Rectangle(rectHDataLine.Right - 10, staticLine2Y, 1, rectHDataLine.Center.Y - staticLine2Y);
            FindElement(mVertInfoLine).Bounds = rectVData;

            // Set bounds of map background
            var bgAspectRatio = 32f / 19f;
            // The map keeps a 32:19 ratio across the full width, so 320 wide gives 190 high. Its
            // bottom edge sits 20 above the card's bottom.
            var bgHeight = parentWidth / bgAspectRatio;
            FindElement(mMapBg).Bounds = new Rectangle(0, parentHeight - 20 - bgHeight, parentWidth, bgHeight);
        }

        /// <summary>
        /// Runs before the card becomes visible. It recomputes mIsChina, rebinds the city views and
        /// clocks, and zeroes the opacities of the swap panel and connector pieces. The connector
        /// lines and map are set visible here only on a page transition; otherwise they stay at 0.
        /// </summary>
        public override void OnAppearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.OnAppearingStarted({0})", isPageTransition);

            base.OnAppearingStarted(isPageTransition);

            // The map background is kept at 0 whenever the country code is TW or CN. The
            // transition and swap animations read the same flag.
            mIsChina = mLocationManager.GetCountryCode() == CountryCode.TW
                || mLocationManager.GetCountryCode() == CountryCode.CN;

            RefreshCityInfo();

            if (isPageTransition)
                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);

            mCancelButton.Opacity = 0;
            mMaskView.Opacity = 0;
            mMessageLabel.Opacity = 0;
            mInfoLine.Opacity = 0;
            mHorizInfoLine.Opacity = 0;
            mHorizInfoLine2.Opacity = 0;
            mHorizInfoPoint.Opacity = 0;
            mVertInfoLine.Opacity = 0;

            if (isPageTransition)
            {
                // On a page transition the connector pieces appear only for a ConnectingWatch, and
                // the map appears only when mIsChina is false.
                bool isConnected = Watch is ConnectingWatch;

                SetInfoLineVisible(isConnected);
                mMapBg.Opacity = mIsChina ? 0f : 1f;
            }
            else
            {
                SetInfoLineVisible(false);
                mMapBg.Opacity = 0f;
            }
        }

        /// <summary>
        /// Hides the swap panel views once appearing is done; OnAppearingStarted had already zeroed
        /// their opacity.
        /// </summary>
        public override void OnAppearingFinished()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.OnAppearingFinished()");

            base.OnAppearingFinished();

            mCancelButton.IsVisible = false;
            mMessageLabel.IsVisible = false;
            mMaskView.IsVisible = false;
            var isConnectingWatch = Watch is ConnectingWatch;
            mSwapButton.IsVisible = isConnectingWatch;
        }

        /// <summary>
        /// Unsubscribes the write handler, so a response arriving after the card leaves does not
        /// run the finish animation, and removes any pending overlay. Removing a handler that was
        /// never added has no effect, and the overlay step is skipped when none is pending.
        /// </summary>
        public override void OnDisappearingStarted(bool isPageTransition = false)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.OnDisappearingStarted()");

            base.OnDisappearingStarted(isPageTransition);

            // Disposing of the delegate of Watch.
            var cw = Watch as ConnectingWatch;
            if (cw != null)
                cw.OnWriteResponse -= Watch_OnWriteResponse;

            // Remove a loading overlay
            if (mOverlay != null)
            {
                CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                mOverlay = null;
            }
        }

        /// <summary>
        /// A swap still shown when the card finishes disappearing is reset without animation.
        /// </summary>
        public override void OnDisappearingFinished()
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.OnDisappearingFinished()");

            base.OnDisappearingFinished();

            if (IsInSwapCity)
                RevertViewsAfterSwapAnimation();
        }

        /// <summary>
        /// While a swap is shown on the current card, back cancels the swap and reports the press
        /// as handled; otherwise the base class decides.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            var ret = false;

            if (CardNavigation.CurrentCard == this && IsInSwapCity)
            {
                MCancelButton_Clicked(null, null);
                ret = true;
            }

            if (!ret)
                ret = base.OnBackButtonPressed();

            return ret;
        }

        /// <summary>
        /// Registers the page animations for the card coming in or going out. On appear, ani1 gets
        /// the span 0.0 to 0.5 and ani4, ani5 and ani3 get 0.5 to 1, each driving 0 to 1. On
        /// disappear, ani6 and the map animation span 0.0 to 1 and drive 1 to 0. Connector
        /// animations are added only for a ConnectingWatch, and map animations only when mIsChina
        /// is false; otherwise the map is simply set to 0.
        /// </summary>
        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.InitTransitionAnimations({0}, {1})", willAppear, aAnimate);

            base.InitTransitionAnimations(willAppear, aAnimate);

            var isConnected = mWatchProvider.GetWatch() is ConnectingWatch;

            if (willAppear)
            {
                // Set the transition animation of infoline view
                if (isConnected)
                {
                    var ani4 = new CardAnimation(0.5, 1, temp => {
                        mInfoLine.Opacity = temp;
                        mVertInfoLine.Opacity = temp;
                        mHorizInfoLine.Opacity = temp;
                        mHorizInfoLine2.Opacity = temp;
                        mHorizInfoPoint.Opacity = temp;
                    }, 0, 1.0);
                    AddPageCardAnimation(ani4);
                }

                // Set the transition animation of infoline view
                var ani1 = new CardAnimation(0.0, 0.5, temp => {
                    mWtInfoView.SetOpacity(temp, isConnected);
                    mHtInfoView.SetOpacity(temp, isConnected);
                    // Multiplying by 0 keeps the swap button invisible through the whole fade when
                    // no watch is connected, while the info views still fade.
                    mSwapButton.Opacity = (isConnected ? 1 : 0) * temp;
                }, 0, 1.0);
                AddPageCardAnimation(ani1);

                // Set the transition animation of map background view
                if (mIsChina)
                    mMapBg.Opacity = 0f;
                else
                {
                    var ani5 = new CardAnimation(0.5, 1, temp => {
                        mMapBg.Opacity = temp;
                    }, 0, 1.0);
                    AddPageCardAnimation(ani5);   
                }

                // Set the transition animation of the watch view
                var ani3 = new CardAnimation(0.5, 1, temp2 =>{
                    CardNavigation.WatchView.FadeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop, temp2);
                }, 0, 1.0);
                AddPageCardAnimation(ani3);
            }
            else
            {
                // Set the transition animation of infoline view
                if (isConnected)
                {
                    var ani6 = new CardAnimation(0.0, 1, temp => {
                        mInfoLine.Opacity = temp;
                        mVertInfoLine.Opacity = temp;
                        mHorizInfoLine.Opacity = temp;
                        mHorizInfoLine2.Opacity = temp;
                        mHorizInfoPoint.Opacity = temp;
                    }, 1, 0);
                    AddPageCardAnimation(ani6);   
                }

                if (mIsChina)
                    mMapBg.Opacity = 0f;
                else
                {
                    // Set the transition animation of map background view
                    var ani4 = new CardAnimation(0.0, 1, temp => {
                        mMapBg.Opacity = temp;
                    }, 1, 0);
                    AddPageCardAnimation(ani4);   
                }
            }
        }

        /// <summary>
        /// Pins the end values once the transition finishes, so the lines, map and watch mode do
        /// not stay at whatever the last animation step left.
        /// </summary>
        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.OnTransitionAnimationFinished({0})", willAppear);

            base.OnTransitionAnimationFinished(willAppear);

            var isConnected = mWatchProvider.GetWatch() is ConnectingWatch;

            if (willAppear)
            {
                if (isConnected)
                {
                    mInfoLine.Opacity = 1;
                    mVertInfoLine.Opacity = 1;
                    mHorizInfoLine.Opacity = 1;
                    mHorizInfoLine2.Opacity = 1;
                    mHorizInfoPoint.Opacity = 1;
                }
                mMapBg.Opacity = mIsChina ? 0f : 1f;

                CardNavigation.WatchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_WorldTimeTop);
            }
            else
            {
                if (isConnected)
                {
                    mInfoLine.Opacity = 0;
                    mVertInfoLine.Opacity = 0;
                    mHorizInfoLine.Opacity = 0;
                    mHorizInfoLine2.Opacity = 0;
                    mHorizInfoPoint.Opacity = 0;
                }
                mMapBg.Opacity = 0;
            }
        }

        /// <summary>
        /// Reads the HT and WT cities from a ConnectingWatch or a RegisteredWatch; only the first
        /// counts as connected. Clocks are stopped and unregistered before the new ones are
        /// registered, and the updater is restarted only if it was running on entry. If either city
        /// is missing, both views fall back to the cities CityData returns for ids 281 and 202.
        /// </summary>
        private void RefreshCityInfo()
        {
            City ht = null, wt = null;
            bool connected = false;
            if (Watch != null)
            {
                if (Watch is ConnectingWatch)
                {
                    connected = true;
                    var w = Watch as ConnectingWatch;
                    ht = w.HTCity;
                    wt = w.WTCity;
                }
                else if (Watch is RegisteredWatch)
                {
                    var w = Watch as RegisteredWatch;
                    ht = w.HTCity;
                    wt = w.WTCity;
                }
            }

            // Captured before StopClockUpdater, so the last step can tell whether to start the
            // updater again.
            var isRunning = CardNavigation.IsClockUpdaterRunning;
            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);

            if (ht != null && wt != null)
            {
                mHtInfoView.SetCity(ht);
                mWtInfoView.SetCity(wt);

                CardNavigation.RegisterClock(mHtInfoView, ht);
                CardNavigation.RegisterClock(mWtInfoView, wt);
            }
            else
            {
                var defaultHt = CityData.Instance.GetCity(281u);
                var defaultWt = CityData.Instance.GetCity(202u);

                mHtInfoView.SetCity(defaultHt);
                mWtInfoView.SetCity(defaultWt);

                CardNavigation.RegisterClock(mHtInfoView, defaultHt);
                CardNavigation.RegisterClock(mWtInfoView, defaultWt);
            }

            mHtInfoView.SetIsConnected(connected);
            mWtInfoView.SetIsConnected(connected);

            // The swap and world-time buttons follow the connection. With a RegisteredWatch or no
            // watch, both are hidden and the world-time button lets taps through.
            mSwapButton.Opacity = connected ? 1 : 0;
            mSwapButton.IsVisible = connected;
            mWorldtimeButton.IsVisible = connected;
            mWorldtimeButton.InputTransparent = !connected;

            var watchView = CardNavigation.WatchView;

            // The watch view's world wheel is set from wt, which is the watch's own world city.
            watchView.AdjustWorldCity(wt);

            if (isRunning)
                CardNavigation.StartClockUpdater();
        }

        /// <summary>
        /// Logs analytics only when both cities are known. It then opens the world-time page for a
        /// ConnectingWatch, unless a swap is on screen.
        /// </summary>
        private void MWorldtimeButton_Clicked(object sender, EventArgs e)
        {
            City ht = null;
            City wt = null;
            if (Watch != null)
            {
                if (Watch is ConnectingWatch)
                {
                    var w = Watch as ConnectingWatch;
                    ht = w.HTCity;
                    wt = w.WTCity;
                }
                else if (Watch is RegisteredWatch)
                {
                    var w = Watch as RegisteredWatch;
                    ht = w.HTCity;
                    wt = w.WTCity;
                }
            }

            // Recording core data
            var aaManager = AdobeMobileAnalytics.Instance;
            // The action is recorded only when the watch has both cities set.
            if (ht != null && wt != null)
                aaManager.ActionStartWorldTimeSetting(ht.CityName, wt.CityName);

            // If this page doesn`t transition for the card action of the function pole, and because it is`/worldtime button/` of the connection:
            if (!IsInSwapCity && Watch is ConnectingWatch)
            {
                // It moves to the page of the worldtime.
                var nextPage = new WorldtimePage();
                CardNavigation.Owner.Navigation.Push(nextPage, AppModel.CreatePlainBackgroundView());
            }
        }

        /// <summary>
        /// Awaits the alert inside the handler. The swap runs only for a ConnectingWatch that
        /// allows it, and only when no swap is already shown. A watch that disallows it gets the
        /// alert instead.
        /// </summary>
        private async void MSwapButton_Clicked(object sender, EventArgs e)
        {
            City ht = null;
            City wt = null;
            if (Watch != null)
            {
                if (Watch is ConnectingWatch)
                {
                    var w = Watch as ConnectingWatch;
                    ht = w.HTCity;
                    wt = w.WTCity;
                }
                else if (Watch is RegisteredWatch)
                {
                    var w = Watch as RegisteredWatch;
                    ht = w.HTCity;
                    wt = w.WTCity;
                }
            }

            // Recording core data
            var aaManager = AdobeMobileAnalytics.Instance;
            if (ht != null && wt != null)
                aaManager.ActionStartWorldTimeSwitching(ht.CityName, wt.CityName);

            // The provider is asked again here. This ConnectingWatch check is the precondition
            // that ExecuteSwapHtWtAnimation relies on when it reads the watch's cities.
            var watch = mWatchProvider.GetWatch() as ConnectingWatch;
            if (watch != null)
            {
                if (!watch.EnabledSwapHTWTCity)
                {
                    // ** If the city of GMT±0:00 is selected for home city or world city, HT/WT switching function execution of the watch itself is restricted.
                    await CardNavigation.Owner.DisplayAlert("", AppResources.city_swapping_is_not, AppResources.ok);
                }
                else if (!IsInSwapCity)
                {
                    // ** Execute the HT/WT switching function of the watch and swaps the display of the current and home city.
                    ExecuteSwapHtWtAnimation();
                }
            }
        }

        /// <summary>
        /// Shows and stores the overlay before subscribing and writing, so the response handler
        /// finds mOverlay set. Subscribing before WriteSwapHTWTCity means a response raised during
        /// the write is still handled.
        /// </summary>
        private void MSendButton_Clicked(object sender, EventArgs e)
        {
            var cw = Watch as ConnectingWatch;
            if (cw != null)
            {
                mOverlay = new LoadingOverlay();
                CardNavigation.Owner.Navigation.ShowOverlay(mOverlay);
                cw.OnWriteResponse += Watch_OnWriteResponse;
                cw.WriteSwapHTWTCity();

                // Recording core data
                var aaManager = AdobeMobileAnalytics.Instance;
                aaManager.ActionStartBLECommunication(Watch.ModelName, ReasonOfConnection.SwapCity);
            }
        }

        /// <summary>
        /// Ignores responses for other targets, so the handler stays subscribed until the swap
        /// target answers. It then unsubscribes, passes the success flag to the overlay's
        /// RequestHide, and runs the finish in the hide callback. Analytics records a success with
        /// the watch's cities after the write, or records a failure.
        /// </summary>
        private void Watch_OnWriteResponse(object sender, WriteResponseEventArgs e)
        {
            if (e.Target == WatchConstants.GattTarget.SwapHTWTCity)
            {
                var cw = Watch as ConnectingWatch;
                if (cw != null)
                    cw.OnWriteResponse -= Watch_OnWriteResponse;

                if (mOverlay != null)
                {
                    var succeeded = e.Result == WatchConstants.GattResult.Success;
                    // The overlay is hidden and then the finish animation runs whether the write
                    // succeeded or failed. A failed write swaps the pair back first, so the finish
                    // shows the cities unchanged.
                    mOverlay.RequestHide(() => 
                        {
                            CardNavigation.Owner.Navigation.HideOverlay(mOverlay);
                            mOverlay = null;
                            if (!succeeded)
                            {
                                // Worked case: before the swap WT = A and HT = B, so
                                // mWtCityForSwap = A and mHtCityForSwap = B. On failure these
                                // become B and A. The finish then gives the world view
                                // mHtCityForSwap = A and the home view mWtCityForSwap = B, which
                                // is the original layout.
                                var city = mWtCityForSwap;
                                mWtCityForSwap = mHtCityForSwap;
                                mHtCityForSwap = city;
                            }
                            ExecuteSwapHtWtFinishAnimation();
                        }, 
                        succeeded);
                }

                // Recording core data
                var aaManager = AdobeMobileAnalytics.Instance;
                if (e.Result == WatchConstants.GattResult.Success)
                {
                    var dict = new System.Collections.Generic.Dictionary<string, string>();
                    // The cities are added only while cw is still a ConnectingWatch.
                    if (cw != null)
                    {
                        dict.Add("after_ht_city", cw.HTCity.CityName);
                        dict.Add("after_wt_city", cw.WTCity.CityName);
                    }
                    aaManager.ActionSuccessBLECommunication();
                    aaManager.TrackState(AdobeTrackState.SetCityComplete, dict);
                }
                else
                {
                    aaManager.ActionFailedBLECommunication();
                }
            }
        }

        /// <summary>
        /// Has no effect outside swap mode, so a tap or back press after a finish does nothing.
        /// </summary>
        private void MCancelButton_Clicked(object sender, EventArgs e)
        {
            if (IsInSwapCity)
                ExecuteSwapHtWtCancelAnimation();
        }

        /// <summary>
        /// Sets all five connector pieces to fully shown or fully hidden together.
        /// </summary>
        private void SetInfoLineVisible(bool visible)
        {
            var op = visible ? 1 : 0;
            mInfoLine.Opacity = op;
            mHorizInfoLine.Opacity = op;
            mHorizInfoLine2.Opacity = op;
            mHorizInfoPoint.Opacity = op;
            mVertInfoLine.Opacity = op;
        }

        /// <summary>
        /// The card navigation is told the background switch was cut short, after the views are
        /// reset directly.
        /// </summary>
        public override void OnAnimationAborted(string name)
        {
            Log.Debug("", "HomeWorldtimeCardQXMJ8.OnAnimationAborted({0})", name);

            base.OnAnimationAborted(name);

            if (name == mSwapAnimName || name == mSwapFinishAnimName)
            {
                RevertViewsAfterSwapAnimation();

                mCardNavigation.OnEnvironmentalBackgroundSwitchAnimationAborted();
            }
        }

        /// <summary>
        /// Plays the 1200-long return from swap mode after a write response. If the card is no
        /// longer current, it resets instantly instead. Most steps run over the first 700 (0 to
        /// about 0.583 of the timeline), and the connector lines fade in from 500 to 1200. The
        /// completion clears the lists, registers the clocks with the watch's cities, and
        /// re-enables input and flicking.
        /// </summary>
        private void ExecuteSwapHtWtFinishAnimation()
        {
            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            // Input stays off until the completion callback; the early return above never disabled
            // it.
            CardNavigation.Owner.IsUserInteractionEnable = false;

            var watchView = CardNavigation.WatchView;

            // Initialize the transition of the worldtime info view
            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;
            // The two info views are given the swapped cities, because the write has now been sent
            // to the watch. The horizontal slide offsets are cleared at the same moment, so the
            // labels appear to stay where they slid to. After a failed write the pair was swapped
            // back, so each view keeps its city.
            mWtInfoView.SetCity(mHtCityForSwap);

            // Initialize the transition of the home worldtime info view
            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;
            mHtInfoView.SetCity(mWtCityForSwap);

            // Set the animation of the transition of the whole panel
            const uint DURATION = 1200;

            // Parent timeline: each child is added with its start and end as fractions of
            // DURATION, for example 700f / 1200 ≈ 0.583.
            var ani = new Animation(); // Empty animation to track timing

            // The background (motion center) flash switching
            mCardNavigation.AddEnvironmentalBackgroundSwitchAnimation(mCardNavigation.Owner, mWatchProvider, ani, DURATION);

            // Set the bg color of the status bar under the background switch
            if (Device.OS == TargetPlatform.Android)
            {
                // On Android the status bar colour is taken from the background file chosen for
                // the current watch, and the status bar background is made visible.
                var newFilename = GetEnvironmentalBackgroundFilename(Watch);
                mCardNavigation.Owner.Navigation.StatusBarBackgroundColor = GetEnvironmentalBackgroundStatusBarColor(newFilename);
                mCardNavigation.Owner.StatusBarBackgroundVisible = true;
            }

            // Slide the send button back into place.
            ani.Add(0f / DURATION, 700f / DURATION, new Animation((y) =>
                {
                    mSendButton.TranslationY = y;
                },
                mSendButton.TranslationY, 0,
                Easing.CubicOut,
                () =>
                {
                    mSendButton.TranslationY = 0;
                }));

            // It moves the watch view to being the origin position from the degree of the present.
            var offset = WatchOffset();
            ani.Add(0f / DURATION, 700f / DURATION, new Animation((y) =>
                {
                    watchView.TranslationY = y;
                },
                watchView.TranslationY, offset.Y,
                Easing.CubicOut));


            // The shading panel fades slowing in all views except highlight bg.
            const double STARTAT = 500 / 1200.0;
            const double ENDAT = 1200 / 1200.0;
            // The connector pieces leave the list so the 0 to 0.583 fade does not touch them. They
            // get their own fade from 500 to 1200, which is 0.417 to 1.
            mFadedOutViews.Remove(mInfoLine);
            mFadedOutViews.Remove(mHorizInfoLine);
            mFadedOutViews.Remove(mHorizInfoLine2);
            mFadedOutViews.Remove(mHorizInfoPoint);
            mFadedOutViews.Remove(mVertInfoLine);

            // The shading panel fades slowing in all views except highlight bg.
            ani.Add(0f / DURATION, 700f / DURATION, new Animation((o) =>
                {
                    // Fade in the overlayed views first
                    foreach (var view in mFadedOutViews)
                    {
                        // o runs from 0 to 1: hidden views come back while the panel views in
                        // mFadedInViews fade out as 1 - o.
                        view.Opacity = o;
                    }

                    // Fade in other views
                    CardNavigation.Owner.NavigationBar.Opacity = o;

                    // Fade out  the current card
                    foreach (var view in mFadedInViews)
                    {
                        view.Opacity = 1 - o;
                    }
                }, 0, 1));

            // World time wheel fades slowly out of the watch view.
            ani.Add(0f / DURATION, 700f / DURATION, new Animation((o) =>
                {
                    // Drives the watch view's swap wheel fade from 1 back to 0.
                    watchView.FadeCasioMenuMode4SwapCity(o);
                }, 1, 0));

            // World time and home world time get down fairly slowly.
            // (Exposing hidden part of world time/home world time region)
            ani.Add(0f / DURATION, 700f / DURATION, new Animation((y) =>
                {
                    // Both views start from the world view's current shift, which is -20 after a
                    // full swap animation, and return to 0.
                    mWtInfoView.TranslationY = y;
                    mHtInfoView.TranslationY = y;
                },
                mWtInfoView.TranslationY, 0,
                Easing.CubicOut));

            // A horizontal and vertical thin line is speedily displayed.
            ani.Add(STARTAT, ENDAT, new Animation((o) =>
                {
                    mInfoLine.Opacity = o;
                    mHorizInfoLine.Opacity = o;
                    mHorizInfoLine2.Opacity = o;
                    mHorizInfoPoint.Opacity = o;
                    mVertInfoLine.Opacity = o;
                }, 0, 1));

            // Animation completion processing
            mSwapFinishAnimName = CardNavigation.Owner.StartAnimation(ani, DURATION, null,
                () =>
                {
                    // Clearing mFadedInViews ends swap mode. Clocks are registered with the cities
                    // the watch now reports, and the updater is restarted, only for a
                    // ConnectingWatch. The swap cities and panel views are reset in either case.
                    mSwapFinishAnimName = null;
                    mFadedInViews.Clear();
                    mFadedOutViews.Clear();
                    mTranslatedViews.Clear();

                    var cw = mWatchProvider.GetWatch() as ConnectingWatch;
                    if (cw != null)
                    {
                        CardNavigation.RegisterClock(mHtInfoView, cw.HTCity);
                        CardNavigation.RegisterClock(mWtInfoView, cw.WTCity);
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
        /// Leaves swap mode by capturing the screen, showing the picture over the card, resetting
        /// the views underneath in one step, and fading the picture away. If the card is no longer
        /// current, it resets instantly instead. When no capture path comes back, the reset happens
        /// without animation.
        /// </summary>
        private void ExecuteSwapHtWtCancelAnimation()
        {
            if (CardNavigation.CurrentCard != this)
            {
                RevertViewsAfterSwapAnimation();
                return;
            }

            CardNavigation.Owner.IsUserInteractionEnable = false;

            // Get a capture image from the node based on the stop time of the watch animation.
            var task = DependencyService.Get<IDependencyUtils>().CaptureScreen("worldtime_cencel.png", 0.5);
            // The screen capture is awaited off the UI thread, and then the fade-out is built back
            // on the main thread. If there is no file path, the views are reset without animation
            // and user interaction is enabled again.
            Task.Run(async () =>
                {
                    // The stopwatch covers the capture await, the 100 delay and the hop to the
                    // main thread, because it is stopped only inside the main-thread callback.
                    var sw = new System.Diagnostics.Stopwatch();
                    sw.Start();

                    string filepath = null;
                    try
                    {
                        // A failed capture is logged and leaves filepath null, which takes the
                        // branch without animation.
                        filepath = await task;
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("", "HomeWorldtimeCardQXMJ8.CaptureScreen failed: {0}", ex.Message);
                    }
                    await Task.Delay(100);

                    Device.BeginInvokeOnMainThread(() =>
                        {
                            if (filepath != null)
                            {
                                // Shorten the animation by the time spent capturing.
                                sw.Stop();
                                // Capture time shortens the timeline but is capped at 700. A 360
                                // wait gives remaining = 1340 and a fade length of 1000 - 360 =
                                // 640; a 2000 wait gives 1000 and 300. The cap keeps both unsigned
                                // subtractions above zero.
                                var delay = Math.Min((uint)sw.ElapsedMilliseconds, 700u);
                                var remaining = 1700 - delay;

                                var ani = new Animation();

                                // Set the image view with the image of the quitting animation.
                                mCancelView.Opacity = 1.0;
                                mCancelView.Source = filepath;
                                mCancelView.IsVisible = true;

                                // Set the animation from the end position of the animation.
                                bool first = true;
                                AnimUtils.AddAnimation(ani, temp =>
                                    {
                                        if (first)
                                        {
                                            first = false;

                                            // Set viewable state
                                            var cw = mWatchProvider.GetWatch() as ConnectingWatch;
                                            if (cw == null)
                                                return;

                                            // Set end position of hands for visibility
                                            foreach (var view in mFadedOutViews)
                                            {
                                                // The navigation bar is left out here; the second
                                                // animation brings it back together with the picture
                                                // fade.
                                                if (view != CardNavigation.Owner.NavigationBar)
                                                    view.Opacity = 1;
                                            }
                                            foreach (var view in mFadedInViews)
                                            {
                                                view.Opacity = 0;
                                            }

                                            // Set the end position of the transition
                                            var watchView = CardNavigation.WatchView;
                                            watchView.FadeCasioMenuMode4SwapCity(0f);
                                            watchView.AdjustWorldCity(cw.WTCity);
                                            foreach (var view in mTranslatedViews)
                                            {
                                                // The watch view goes back to this card's resting
                                                // offset rather than 0. Every other translated view
                                                // is zeroed on both axes.
                                                if (view == watchView)
                                                {
                                                    var offset = WatchOffset();
                                                    watchView.TranslationY = offset.Y;
                                                }
                                                else
                                                {
                                                    view.TranslationX = 0;
                                                    view.TranslationY = 0;
                                                }
                                            }

                                            // Clear for completing the animation
                                            mFadedInViews.Clear();
                                            mFadedOutViews.Clear();
                                            mTranslatedViews.Clear();

                                            CardNavigation.RegisterClock(mHtInfoView, cw.HTCity);
                                            CardNavigation.RegisterClock(mWtInfoView, cw.WTCity);
                                            CardNavigation.StartClockUpdater();

                                            mHtCityForSwap = null;
                                            mWtCityForSwap = null;
                                            mMaskView.IsVisible = false;
                                            mCancelButton.IsVisible = false;
                                            mMessageLabel.IsVisible = false;
                                            mMaskView.TranslationY = 0;
                                        }
                                    }, remaining, 200, 100, 0, 1, Easing.Linear);

                                // Fade out the captured image and bring back the navigation bar.
                                AnimUtils.AddAnimation(ani, v =>
                                    {
                                        // v runs from 1 to 0, so the picture fades out while the
                                        // navigation bar fades in as 1 - v.
                                        CardNavigation.Owner.NavigationBar.Opacity = 1 - v;
                                        mCancelView.Opacity = v;
                                    }, remaining, 1000 - delay, 700, 1, 0, Easing.Linear);

                                // Combine with the animation from the captured image and swap finish unique to HomeWorldtimeCardView.
                                mSwapFinishAnimName = CardNavigation.Owner.StartAnimation(ani, remaining, null,
                                    () =>
                                    {
                                        // The completion releases the picture and re-enables input
                                        // and flicking; the panel state was already reset on the
                                        // first callback.
                                        mCancelView.Source = null;
                                        CardNavigation.Owner.IsUserInteractionEnable = true;
                                        CardNavigation.IsFlickEnable = true;
                                    }, 20);
                            }
                            else
                            {
                                // Without a capture, the views are reset at once and input is
                                // restored here, because RevertViewsAfterSwapAnimation re-enables
                                // only flicking.
                                RevertViewsAfterSwapAnimation();
                                CardNavigation.Owner.IsUserInteractionEnable = true;
                            }
                        });
                });
        }

        /// <summary>
        /// Plays the 6500-long swap preview. It fades out navigation and connector pieces, lowers
        /// the watch, and slides the two info views' contents past each other. It then turns the
        /// hands and wheels from each city's time to the other's, flashes the watch, and slides up
        /// the send button. The watch itself is written only when send is tapped.
        /// </summary>
        private void ExecuteSwapHtWtAnimation()
        {
            // Abort animation
            CardNavigation.AbortCardAnimation();

            // Stop du-du-du...
            CardNavigation.StopWatchMoveAnimationTimer();

            // (****It prevents a TAP of other CardItem)
            CardNavigation.Owner.IsUserInteractionEnable = false;

            // Local Function Restricted without Update HOMEWORLDTIME Operation
            mMaskView.IsVisible = true;
            mCancelButton.IsVisible = true;
            mMessageLabel.IsVisible = true;
            mMaskView.TranslationY = -mMaskView.Height;
            // Both info views are detached from the clock updater for the whole swap; the finish,
            // cancel and revert paths are the ones that register them again.
            CardNavigation.StopClockUpdater();
            CardNavigation.UnregisterClock(mHtInfoView);
            CardNavigation.UnregisterClock(mWtInfoView);

            // Configure of animation
            // * It moves a world time and home-world-time back into an original position first of all.
            // (It exposes the hidden part of world time/home-world-time `area in the advance.)

            // * All of global navigation, footer switching button and cards other than time information out of the screen
            //  Fade out having. ** ***
            mFadedOutViews.Clear();
            // Everything hidden during the swap. The map is added only when it can be shown at
            // all, that is when mIsChina is false.
            mFadedOutViews.Add(CardNavigation.Owner.NavigationBar);
            mFadedOutViews.Add(mSwapButton);
            mFadedOutViews.Add(mWtInfoView.DisclosureIcon as View);
            mFadedOutViews.Add(mCardNavigation.Border);
            mFadedOutViews.Add(mCardNavigation.BorderMarker);
            mFadedOutViews.AddRange(mCardNavigation.Tabs);
            mFadedOutViews.Add(mInfoLine);
            mFadedOutViews.Add(mHorizInfoLine);
            mFadedOutViews.Add(mHorizInfoLine2);
            mFadedOutViews.Add(mHorizInfoPoint);
            mFadedOutViews.Add(mVertInfoLine);
            if (!mIsChina)
                mFadedOutViews.Add(mMapBg);

            // * World time and home worldtime region fade in and fully display the switch panel.
            mFadedInViews.Clear();
            // The panel views; IsInSwapCity tests whether this list has any entries.
            mFadedInViews.Add(mMaskView);
            mFadedInViews.Add(mCancelButton);
            mFadedInViews.Add(mMessageLabel);

            mTranslatedViews.Clear();
            // Views moved during the swap. Only the cancel reset walks this list.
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

            // Basic duration
            const uint LENGTH = 6500;

            var ani = new Animation();

            // Set a shift of a hand and a dial plate to Union statement city information.
            var watch = mWatchProvider.GetWatch() as ConnectingWatch;
            // The cities are taken once here, and the hand animation and the finish both use these
            // values rather than reading the watch again.
            mWtCityForSwap = watch.WTCity.Clone;
            mHtCityForSwap = watch.HTCity.Clone;
            var watchView = CardNavigation.WatchView;

            // During the first 3500, the home second hand follows the watch's live HT second and
            // is updated only when that second changes: 15 s gives 15 * 6 = 90 degrees.
            int secondCount = -1;
            ani.Add(0f / LENGTH, 3500f / LENGTH, new Animation(v => {
                var sec = watch.HTCityTimeInfo.DateTime.Second;
                if (secondCount != sec)
                {
                    secondCount = sec;
                    watchView.AdjustHand(HandType.HomeTimeSecond, secondCount * 6);
                }
            }, 0, 1));

            // The main dial and a large branch that is stayed only in DORDARIO main plate disappear with panel`s appearance.
            const double IN_BEGIN = 200 / 6500.0;
            const double IN_END = 800 / 6500.0;

            // From 200 to 800 (about 0.031 to 0.123), o goes from 1 to 0. Navigation, swap button,
            // disclosure icon, connector pieces, border, tabs and map fade out, while the mask
            // fades in as 1 - o.
            ani.Add(IN_BEGIN, IN_END, new Animation((o) =>
                {
                    CardNavigation.Owner.NavigationBar.Opacity = o;
                    mSwapButton.Opacity = o;
                    mWtInfoView.DisclosureIcon.Opacity = o;
                    mInfoLine.Opacity = o;
                    mHorizInfoLine.Opacity = o;
                    mHorizInfoLine2.Opacity = o;
                    mHorizInfoPoint.Opacity = o;
                    mVertInfoLine.Opacity = o;
                    if (!mIsChina)
                        mMapBg.Opacity = o;
                    mMaskView.Opacity = 1 - o;
                    mCardNavigation.Border.Opacity = o;
                    mCardNavigation.BorderMarker.Opacity = o;
                    foreach (var label in mCardNavigation.Tabs)
                        label.Opacity = o;
                }, 1, 0));

            // World time region becomes small slowly, and a world time wheel becomes a display slowly on the watch surface.
            const double WT_DISC1_BEGIN = 500 / 6500.0;
            const double WT_DISC1_END = 1500 / 6500.0;

            // From 500 to 1500, the watch view's swap wheel fades in.
            ani.Add(WT_DISC1_BEGIN, WT_DISC1_END, new Animation((o) =>
                {
                    // (View has been invisible from the beginning with the translucent degree of 0)
                    CardNavigation.WatchView.FadeCasioMenuMode4SwapCity(o);
                }, 0, 1));

            // The watch is moved below panel display.
            var offset = WatchOffset();
            var dh = CardNavigation.Height - STATUS_BAR_HEIGHT;
            var yBelowMask = STATUS_BAR_HEIGHT + dh * 0.45 - CardNavigation.WATCH_HEIGHT * 0.5;

            ani.Add(WT_DISC1_BEGIN, WT_DISC1_END, new Animation((y) =>
                {
                    watchView.TranslationY = y;
                },
                offset.Y, yBelowMask - watchView.Y,
                Easing.CubicOut));

            // World time and the home world time are lowered suddenly. (The hidden part of world time/home world time region is exposed)
            ani.Add(WT_DISC1_BEGIN, WT_DISC1_END, new Animation((y) =>
                {
                    // TranslationY runs from 0 to -20, so both info views move 20 up over the same
                    // span.
                    mWtInfoView.TranslationY = y;
                    mHtInfoView.TranslationY = y;
                },
                0, -20,
                Easing.CubicOut));

            // From the highlight panel, a cancel button and the message label fade in slowly and are fully displayed.
            ani.Add(WT_DISC1_BEGIN, WT_DISC1_END, new Animation((o) =>
                {
                    // The cancel button and guide label fade in over the same 500 to 1500 span.
                    mCancelButton.Opacity = o;
                    mMessageLabel.Opacity = o;
                }, 0, 1));

            // Animation that translates the city name, date and clock of each card during second disc rotation(from here)
            const double X_MOVE_BEGIN = 1800 / 6500.0;
            const double X_MOVE_END = 2500 / 6500.0;
            const double XDATE_MOVE_BEGIN = 2000 / 6500.0;
            const double XDATE_MOVE_END = 2700 / 6500.0;

            // * World time is translated to the right (out of the screen) slowly.
            var wtInfoViewX = mHtInfoView.X - mWtInfoView.X;
            // wtInfoViewX is the gap between the two views, which is half the card width after
            // LayoutContents (187.5 for a 375-wide card). The WT city name slides right by that
            // amount from 1800 to 2500, and its date and clock follow from 2000 to 2700. The HT
            // parts slide left by the same amounts, so the two contents trade places.
            ani.Add(X_MOVE_BEGIN, X_MOVE_END, new Animation((x) =>
                {
                    mWtInfoView.CityNameLabel.TranslationX = x;
                }, 0, wtInfoViewX, Easing.CubicOut));

            ani.Add(XDATE_MOVE_BEGIN, XDATE_MOVE_END, new Animation((x) =>
                {
                    mWtInfoView.DateView.TranslationX = x;
                    mWtInfoView.ClockView.TranslationX = x;
                }, 0, wtInfoViewX, Easing.CubicOut));

            // * Home world time confronts the right of the panel slowly and translate (introduce) to the world time
            ani.Add(X_MOVE_BEGIN, X_MOVE_END, new Animation((x) =>
                {
                    mHtInfoView.CityNameLabel.TranslationX = -x;
                }, 0, wtInfoViewX, Easing.CubicOut));

            ani.Add(XDATE_MOVE_BEGIN, XDATE_MOVE_END, new Animation((x) =>
                {
                    mHtInfoView.DateView.TranslationX = -x;
                    mHtInfoView.ClockView.TranslationX = -x;
                }, 0, wtInfoViewX, Easing.CubicOut));

            // Configuration of second disc rotation animation
            var htDateTime = mHtCityForSwap.CityTimeInfo.DateTime;
            var wtDateTime = mWtCityForSwap.CityTimeInfo.DateTime;

            // City time information of HT city
            var htSeconds = htDateTime.Hour * 3600 + htDateTime.Minute * 60 + htDateTime.Second;
            var wtSeconds = wtDateTime.Hour * 3600 + wtDateTime.Minute * 60 + wtDateTime.Second;

            // Both times are pushed 6 s ahead. The difference between them is unchanged; only the
            // start and end positions move.
            htSeconds += 6;
            wtSeconds += 6;
            // Gap between HT city and WT functional city(time difference)
            var htMovingSeconds = wtSeconds - htSeconds;
            // How far forward the home hands travel to reach the world time, wrapped into one day.
            // With HT 32406 and WT 63006 this is 30600. wtMovingSeconds below is then 86400 -
            // 30600 = 55800, which takes the world hands forward to the home time.
            if (htMovingSeconds < 0)
                htMovingSeconds += 24 * 3600;

            // Whether the minute disc becomes update because of second disc rotation
            var htSecondHandMoving = Math.Min(180, htMovingSeconds) + htMovingSeconds % 60;

            // Home city gap of WT sends second hand amount
            var wtMovingSeconds = htSeconds - wtSeconds;
            if (wtMovingSeconds < 0)
                wtMovingSeconds += 24 * 3600;

            var wtDisc1Angle = watchView.GetWorldWheelAngle(mWtCityForSwap);
            var wtDisc1Angles = watchView.GetWorldWheelAngle(mHtCityForSwap) - wtDisc1Angle;
            // The disc turns the short way: a difference of 340 becomes -20 and -300 becomes 60,
            // which keeps the value within -180 to 180.
            if (wtDisc1Angles > 180)
                wtDisc1Angles -= 360;
            else if (wtDisc1Angles < -180)
                wtDisc1Angles += 360;

            var htDate = mHtCityForSwap.CityTimeInfo.DateTime;
            var dateWheelStartAngle = watchView.GetDateWheelAngle(htDate.Day);
            var wtDate = mWtCityForSwap.CityTimeInfo.DateTime;
            var dateWheelAngles = watchView.GetDateWheelAngle(wtDate.Day) - dateWheelStartAngle;
            // The date and weekday wheels only turn forward, so a negative difference wraps: -30
            // becomes 330.
            if (dateWheelAngles < 0)
                dateWheelAngles += 360;

            var weekStartAngle = watchView.GetCalendarAngle(htDate.DayOfWeek);
            var weekAngles = watchView.GetCalendarAngle(wtDate.DayOfWeek) - weekStartAngle;
            if (weekAngles < 0)
                weekAngles += 360;

            // Minute hand and hour hand exceed the city`s difference, and it is a little and return, and are stopped.
            ani.Add(3500f / LENGTH, 4500f / LENGTH, new Animation(v =>
                {
                    // v runs from 0 to 1 under CubicInOut. The home hands go from htSeconds to
                    // htSeconds + htMovingSeconds, which ends on the world time. At v = 1 with the
                    // example above, 63006 gives a minute angle of (1050.1 % 60) * 6 ≈ 180.6,
                    // hour12 of (17.5 % 12) * 30 ≈ 165 and hour24 ≈ 262.5 degrees.
                    var htSeconds2 = (htSeconds + htMovingSeconds * v) % 86400;
                    // The second hand sweeps htSecondHandMoving seconds, which is min(180, diff) +
                    // diff % 60. A 30600 difference gives 180, or three turns, and a 45 difference
                    // gives 90.
                    var htSeconds3 = (htSeconds + htSecondHandMoving * v) % 60 * 6;
                    var htMins4 = (htSeconds2 / 60 % 60) * 6;
                    var htHours5 = htSeconds2 / 3600 % 12 * 30;
                    var htHours6 = htSeconds2 / 3600 * 15;
                    watchView.AdjustHand(HandType.HomeTimeSecond, htSeconds3);
                    watchView.AdjustHand(HandType.HomeTimeMinute, htMins4);
                    watchView.AdjustHand(HandType.HomeTimeHour12, htHours5 );
                    watchView.AdjustHand(HandType.HomeTimeHour24, htHours6);

                    // Adjust day / week wheel
                    var dateWheelAngle = dateWheelStartAngle + dateWheelAngles * v;
                    watchView.AdjustHand(HandType.Datewheel, dateWheelAngle);

                    var wtDisc1Angle2 = wtDisc1Angle + wtDisc1Angles * v;
                    watchView.AdjustHand(HandType.FunctionDisc1, wtDisc1Angle2);

                    var weekAngle = weekStartAngle + weekAngles * v;
                    watchView.AdjustHand(HandType.Function1, weekAngle);

                    // The world hands run forward from wtSeconds by wtMovingSeconds: 63006 + 55800
                    // = 118806, which wraps to 32406, the home time. At v = 1 the two sets of
                    // hands have traded times.
                    var wtSeconds2 = (wtSeconds + wtMovingSeconds * v) % 86400;
                    var wtMins4 = (wtSeconds2 / 60 % 60) * 6;
                    var htHours5b = wtSeconds2 / 3600 % 12 * 30;
                    var htHours6b = wtSeconds2 / 3600 * 15;
                    watchView.AdjustHand(HandType.WorldTimeMinute, wtMins4);
                    watchView.AdjustHand(HandType.WorldTimeHour12, htHours5b);
                    watchView.AdjustHand(HandType.WorldTimeHour24, htHours6b);
                },
                0, 1, Easing.CubicInOut));

            // The hand and the dial flash light for a moment.
            ani.Add(4800f / LENGTH, 5400f / LENGTH, new Animation(t =>
                {
                    var t2 = (1 - Math.Cos(2 * Math.PI * t)) * 0.5;  // 0～1と0に戻る
                    watchView.FlashHands(t2);
                    watchView.FlashFace(t2);
                }, 0, 1, null, () =>
                {
                    watchView.FlashHands(0);
                    watchView.FlashFace(0);
                }));

            // The send guidance is switched to go outside of the screen.
            ani.Add(5800f / LENGTH, 6500f / LENGTH, new Animation((y) =>
                {
                    // From 5800 to 6500, the send button, laid out just below the card, rises by
                    // its own height into view.
                    mSendButton.TranslationY = y;
                },
                0, -mSendButton.Height,
                Easing.CubicOut));

            // Animation completion processing
            mSwapAnimName = CardNavigation.Owner.StartAnimation(ani, LENGTH, null,
                () =>
                {
                    // At the end, input returns but card flicking stays off, so the card stays in
                    // place while the panel waits for send or cancel. The finish, cancel and
                    // revert paths turn flicking back on.
                    CardNavigation.Owner.IsUserInteractionEnable = true;
                    CardNavigation.IsFlickEnable = false;
                }, 30);
        }

        /// <summary>
        /// Puts every view back to its resting state at once, with no animation. It is used on
        /// abort, when a finish or cancel is requested while another card is current, when the card
        /// disappears in swap mode, and when a cancel has no capture. Flicking is re-enabled here,
        /// but user interaction is left to the caller.
        /// </summary>
        private void RevertViewsAfterSwapAnimation()
        {
            // Clearing both names means an abort reported later for the old timelines no longer
            // matches them.
            string SWAP_ANIM_NAME = null;
            mSwapFinishAnimName = SWAP_ANIM_NAME;
            mSwapAnimName = SWAP_ANIM_NAME;

            var watchView = CardNavigation.WatchView;

            mWtInfoView.CityNameLabel.TranslationX = 0;
            mWtInfoView.DateView.TranslationX = 0;
            mWtInfoView.ClockView.TranslationX = 0;

            mHtInfoView.CityNameLabel.TranslationX = 0;
            mHtInfoView.DateView.TranslationX = 0;
            mHtInfoView.ClockView.TranslationX = 0;

            mSendButton.TranslationY = 0;

            mWtInfoView.TranslationY = 0;
            mHtInfoView.TranslationY = 0;

            foreach (var view in mFadedOutViews)
            {
                view.Opacity = 1;
            }
            // Set here as well, so the bar is shown even when the lists are already empty.
            CardNavigation.Owner.NavigationBar.Opacity = 1;
            foreach (var view in mFadedInViews)
            {
                view.Opacity = 0;
            }
            watchView.FadeCasioMenuMode4SwapCity(0);

            watchView.FlashHands(0);
            watchView.FlashFace(0);

            // Set bounds of WT title
            var labelWt = mWtInfoView.Caption as View;
            labelWt.TranslationX = 0;

            // Change bounds of watchview because of being not animated if `OnDisappearingstarted` is skipped
            var offset = WatchOffset();
            watchView.TranslationY = offset.Y;

            mFadedInViews.Clear();
            mFadedOutViews.Clear();
            mTranslatedViews.Clear();
            var cw = mWatchProvider.GetWatch() as ConnectingWatch;
            // Only a watch in the Connected state gets its cities re-registered and the updater
            // restarted; otherwise the clocks stay as they are.
            if (cw != null && cw.ConnectionState == ConnectionState.Connected)
            {
                CardNavigation.StopClockUpdater();
                CardNavigation.RegisterClock(mHtInfoView, cw.HTCity);
                CardNavigation.RegisterClock(mWtInfoView, cw.WTCity);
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
        /// Returns the difference between the watch bounds of the card at CardIndex and those of
        /// the default card. For example, a default at y = 100 and a current card at y = 140 give
        /// (0, 40). The swap code uses its Y as the watch view's resting TranslationY on this card.
        /// </summary>
        private Point WatchOffset()
        {
            var w1 = CardNavigation.CardItems[(int)CardNavigation.DefaultCardIndex].WatchBounds;
            var w2 = CardNavigation.CardItems[(int)CardNavigation.CardIndex].WatchBounds;

            return new Point(w2.X - w1.X, w2.Y - w1.Y);
        }
    }
}
