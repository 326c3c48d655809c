/*
 * Builds and drives a status card on the home screen with three button-and-detail groups
 * (adjustment, charge, update) plus an adjustment graph drawn behind the watch image. The display
 * mode is derived from the runtime type of the owner's watch and is refreshed on each appearance
 * and by connection-state events. That mode decides which watch casts are used, whether the
 * battery meter shows, and how strongly views are dimmed through SaturateCardItemElement.
 * OnAppearingStarted fills labels and graph data and then starts animations or redraws the graph
 * frame; OnAppearingFinished completes page-transition work, and OnDisappearingStarted clears the
 * graph. LayoutContents stacks the elements top-down from fixed pixel offsets and measured font
 * metrics, while PrepareConnectedAnimation and the transition overrides fade and move the watch
 * image and card elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using AdobeAnalytics;
using N = EvtaBex.Resx;

namespace EvtaBex
{
    internal class HomeStatusCardQXMJ7 : CardItemQXMJ7
    {
        /// <summary>
        /// These are handed to the base card's duration properties in the constructor, so swiping,
        /// showing and hiding each run at their own length.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;
        internal const uint PAGE_SHOW_ANIM_DURATION = 400;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        /// <summary>
        /// A fixed culture keeps the month abbreviation and time text in the adjustment labels the
        /// same whatever the device locale is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        /// <summary>
        /// The mode is Connected for a ConnectingWatch, Unconnect for a RegisteredWatch and Another
        /// otherwise. The connection handler can also switch between the first two.
        /// </summary>
        private enum DisplayMode
        {
            Connected,
            Unconnect,
            Another
        }

        private readonly BLEManager mBLEManager = BLEManager.Instance;
        private readonly StatusData mModel = StatusData.Instance;

        private readonly HomePageQXMJ7 mOwner;
        private readonly bool mOblong;

        /// <summary>
        /// Volatile, so a write from OnConnectionStateUpdated is not cached away from later reads
        /// on any thread.
        /// </summary>
        private volatile DisplayMode mDisplayMode = DisplayMode.Connected;
        /// <summary>
        /// Accumulates isPageTransition across OnAppearingStarted calls and is reset only in
        /// OnAppearingFinished, so the finishing step knows a transition happened.
        /// </summary>
        private bool mPageTransition = false;
        /// <summary>
        /// Set at construction and on reconnection. OnAppearingStarted consumes it during a page
        /// transition, so graph points, labels and battery level are rebuilt once per such event.
        /// </summary>
        private bool mIsNeedGraphData = false;
        /// <summary>
        /// True when the next appearance should play the graph and battery animations rather than
        /// just redraw the graph frame.
        /// </summary>
        private bool mIsNeedAnimation = false;
        /// <summary>
        /// Limits the analytics state report to the card's first appearance.
        /// </summary>
        private bool mIsFirstTime = true;

        private HomeButtonWithChevron mAdjustButton;
        private DordarioLabel mCorrectionLabel;
        private DordarioLabel mAdjustDateLabel;
        private DordarioLabel mAdjustTimeLabel;
        private DordarioHomeStatusGraphView mAdjustmentGraph;
        private HomeButtonWithChevron mChargeButton;
        private DordarioBatteryMeter mChargedBatteryMeter;
        private HomeButtonWithChevron mUpdateButton;
        private DordarioLabel mUpdateVersionLabel;

        public event BatteryIndicatorView.OnBatteryAnimationHandler OnBatteryAnimation;

        public override CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// Returns null when the owner is null or not a HomePageQXMJ7, because the constructor
        /// stores the owner with an as-cast.
        /// </summary>
        private IWatch Watch
        {
            get { return mOwner?.GetWatch(); }
        }

        /// <summary>
        /// Subscribes to connection updates and to the owner's battery animation, picks the initial
        /// display mode, and builds the views. The two flags are set afterwards so the first
        /// appearance loads graph data and animates.
        /// </summary>
        public HomeStatusCardQXMJ7(HomePage aOwner) : base()
        {
            TabTitle = N.AppResources.status;

            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            mBLEManager.OnConnectionStateUpdated += OnConnectionStateUpdated;

            mOwner = aOwner as HomePageQXMJ7;
            mOwner.OnBatteryAnimation += HomePage_OnBatteryAnimation;
            mOblong = (App.ScreenType == App.AppScreenType.ScreenType16_9);

            if (Watch is ConnectingWatch)
            {
                mDisplayMode = DisplayMode.Connected;
            }
            else if (Watch is RegisteredWatch)
            {
                mDisplayMode = DisplayMode.Unconnect;
            }
            else
            {
                mDisplayMode = DisplayMode.Another;
            }

            InitContent();

            mIsNeedGraphData = true;
            mIsNeedAnimation = true;
        }

        /// <summary>
        /// Removes the handler from the singleton manager. DisposeItem removes it as well, and
        /// removing a handler that is already gone has no effect.
        /// </summary>
        ~HomeStatusCardQXMJ7()
        {
            mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;
        }

        public override void OnAppearingStarted(bool isPageTransition)
        {
            Log.Debug("", "HomeStatusCardQXMJ7.OnAppearingStarted({0})", isPageTransition);

            base.OnAppearingStarted(isPageTransition);

            // Or-ing keeps a true value from an earlier call until OnAppearingFinished resets it.
            mPageTransition |= isPageTransition;

            // Recomputed on every appearance because Watch is fetched from the owner on each
            // access.
            if (Watch is ConnectingWatch)
            {
                mDisplayMode = DisplayMode.Connected;
            }
            else if (Watch is RegisteredWatch)
            {
                mDisplayMode = DisplayMode.Unconnect;
            }
            else
            {
                mDisplayMode = DisplayMode.Another;
            }

            // MinValue means no adjustment is recorded, so the labels keep their single-space text
            // from InitContent.
            DateTime adjustDate = mModel.LastAdjustDate(Watch.Identifier);
            if (adjustDate != DateTime.MinValue)
            {
                if (mDisplayMode == DisplayMode.Connected)
                {
                    City city = ((ConnectingWatch)Watch).HTCity;
                    // TimeZone is applied as a minute offset for the home city. For example, a
                    // stored 03:00 with a TimeZone of 540 becomes 12:00 before formatting.
                    adjustDate = adjustDate.AddMinutes(city.CityTimeInfo.TimeZone);
                    mAdjustDateLabel.Text = adjustDate.ToString(N.AppResources.mmm_dd, (IFormatProvider)CULTUREINFO_US);
                    mAdjustTimeLabel.Text = adjustDate.ToString(N.AppResources.hh_mm, (IFormatProvider)CULTUREINFO_US);
                }
                else if (mDisplayMode == DisplayMode.Unconnect)
                {
                    City city = ((RegisteredWatch)Watch).HTCity;
                    adjustDate = adjustDate.AddMinutes(city.CityTimeInfo.TimeZone);
                    mAdjustDateLabel.Text = adjustDate.ToString(N.AppResources.mmm_dd, (IFormatProvider)CULTUREINFO_US);
                    mAdjustTimeLabel.Text = adjustDate.ToString(N.AppResources.hh_mm, (IFormatProvider)CULTUREINFO_US);
                }
            }

            // On a page transition, the watch image switches to the status-top menu and shows the
            // world-time city. In both watch modes mIsNeedAnimation is cleared, so this call and
            // OnAppearingFinished only redraw the graph frame.
            if (mPageTransition)
            {
                WatchView watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);
                if (mDisplayMode == DisplayMode.Connected)
                {
                    watchView.AdjustWorldCity(((ConnectingWatch)Watch).WTCity);
                    mIsNeedAnimation = false;
                    mAdjustmentGraph.ResetAnimation();
                    mChargedBatteryMeter.ResetAnimation();
                }
                else if (mDisplayMode == DisplayMode.Unconnect)
                {
                    watchView.AdjustWorldCity(((RegisteredWatch)Watch).WTCity);
                    mIsNeedAnimation = false;
                }
            }

            // The battery meter is shown only while connected.
            if (mDisplayMode == DisplayMode.Connected)
            {
                mChargedBatteryMeter.IsVisible = true;
            }
            else
            {
                mChargedBatteryMeter.IsVisible = false;
            }

            // Graph data is rebuilt only during a page transition, and only once per reset of
            // mIsNeedGraphData. The reference date is the home city's current time, or device time
            // in Another mode.
            if (mPageTransition && mIsNeedGraphData)
            {
                mIsNeedGraphData = false;

                DateTime dtHomeTime;
                switch (mDisplayMode)
                {
                    case DisplayMode.Connected:
                        dtHomeTime = ((ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    case DisplayMode.Unconnect:
                        dtHomeTime = ((RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    default:
                        dtHomeTime = DateTime.Now;
                        break;
                }

                // The three helper calls share the watch identifier, graph state and reference
                // date, so the points, vertical labels and total count describe the same period.
                List<double> graphData = new List<double>();
                HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, graphData, DordarioGraphView.GraphState.Status_Adjust, dtHomeTime);
                List<string> verticalPeriodLabelText = new List<string>();
                HomeStatusUtils.CreateVerticalLabelStrings(Watch.Identifier, verticalPeriodLabelText, DordarioGraphView.GraphState.Status_Adjust, dtHomeTime);
                int totalDataCount = HomeStatusUtils.StatusCount(Watch.Identifier, DordarioGraphView.GraphState.Status_Adjust, dtHomeTime);

                mAdjustmentGraph.TotalDataCount = totalDataCount;
                mAdjustmentGraph.GraphData = graphData;
                mAdjustmentGraph.VerticalPeriodLabelText = verticalPeriodLabelText;

                if (mDisplayMode == DisplayMode.Connected)
                {
                    WatchConstants.BatteryLevel level = ((ConnectingWatch)Watch).BatteryLevel;
                    // The battery level is converted to the meter's own scale; the log line
                    // records both values.
                    mChargedBatteryMeter.BatteryLevel = HomeStatusUtils.CreateBatteryLevel4Mini(level);
                    Log.Debug("", "HomeStatusCardQXMJ7.OnAppearingStarted() : Watch.BatteryLevel={0}, CreateBatteryLevel4Mini(level)={1}", level, mChargedBatteryMeter.BatteryLevel);
                }

                // The graph is cleared after its new data is set, before the animation or frame
                // drawing further down.
                mAdjustmentGraph.Clear();
            }

            if (mIsFirstTime)
            {
                // adobe analytics
                AdobeMobileAnalytics adobeAnalytics = AdobeMobileAnalytics.Instance;
                // Stays null unless connected, so other modes report the home state without
                // details.
                Dictionary<string, string> data = null;
                if (mDisplayMode == DisplayMode.Connected)
                {
                    data = new Dictionary<string, string>();

                    List<double> graphData = new List<double>();
                    DateTime dtHomeTime;
                    switch (mDisplayMode)
                    {
                        case DisplayMode.Connected:
                            dtHomeTime = ((ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        case DisplayMode.Unconnect:
                            dtHomeTime = ((RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        default:
                            dtHomeTime = DateTime.Now;
                            break;
                    }
                    HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, graphData, DordarioGraphView.GraphState.Status_Adjust, dtHomeTime);
                    // self_adjust holds the first edge point computed for the same reference date
                    // the graph uses.
                    data.Add("self_adjust", graphData[0].ToString());
                    WatchConstants.BatteryLevel level = ((ConnectingWatch)Watch).BatteryLevel;
                    data.Add("battery_info", HomeStatusUtils.CreateBatteryLevel4Mini(level).ToString());
                    List<SelfUpdateStatus> statusList = mModel.SelfUpdateStatusList(Watch.Identifier);
                    string version = "";
                    // The version stays empty when no update status exists; otherwise entry 0 is
                    // reported.
                    if (statusList.Count > 0)
                    {
                        version = statusList[0].Version;
                    }
                    data.Add("self_update", version);
                }
                adobeAnalytics.TrackState(AdobeTrackState.Home, data);

                mIsFirstTime = false;
            }

            // If the animation is still pending, the graph is cleared and both animations start;
            // otherwise only the graph frame is drawn.
            if (mIsNeedAnimation)
            {
                mIsNeedAnimation = false;
                mAdjustmentGraph.Clear();
                mAdjustmentGraph.StartAnimation();
                mChargedBatteryMeter.StartAnimation();
            }
            else
            {
                mAdjustmentGraph.DrawGraphFrame();
            }
        }

        /// <summary>
        /// Finishes a page-transition appearance: it resets the accumulated flag, shows the update
        /// version and either starts pending animations or redraws the frame. Without a transition,
        /// only the base method runs.
        /// </summary>
        public override void OnAppearingFinished()
        {
            Log.Debug("", "HomeStatusCardQXMJ7.OnAppearingFinished() : mPageTransition={0}, mIsNeedAnimation={1}", mPageTransition, mIsNeedAnimation);

            base.OnAppearingFinished();

            if (mPageTransition)
            {
                mPageTransition = false;

                List<SelfUpdateStatus> statusList = mModel.SelfUpdateStatusList(Watch.Identifier);
                // The label keeps its previous text when the list is empty.
                if (statusList.Count > 0)
                {
                    mUpdateVersionLabel.Text = statusList[0].Version;
                }

                if (mIsNeedAnimation)
                {
                    mIsNeedAnimation = false;
                    mAdjustmentGraph.StartAnimation();
                    mChargedBatteryMeter.StartAnimation();
                }
                else
                {
                    mAdjustmentGraph.DrawGraphFrame();
                }
            }
        }

        /// <summary>
        /// The graph is cleared only for page transitions, and before the base handles the
        /// disappearance.
        /// </summary>
        public override void OnDisappearingStarted(bool isPageTransition)
        {
            Log.Debug("", "HomeStatusCardQXMJ7.OnDisappearingStarted()");

            if (isPageTransition)
            {
                mAdjustmentGraph.Clear();
            }

            base.OnDisappearingStarted(isPageTransition);
        }

        /// <summary>
        /// Detaches every handler this card attached (buttons, owner and connection manager), then
        /// drops the view references before the base disposes. After this runs, lifecycle calls
        /// that touch these views would find null.
        /// </summary>
        protected override void DisposeItem()
        {
            mAdjustButton.Clicked -= AdjustButton_Clicked;
            mAdjustButton = null;
            mCorrectionLabel = null;
            mAdjustDateLabel = null;
            mAdjustTimeLabel = null;
            mAdjustmentGraph = null;
            mChargeButton.Clicked -= ChargeButton_Clicked;
            mChargeButton = null;
            mChargedBatteryMeter = null;
            mUpdateButton.Clicked -= UpdateButton_Clicked;
            mUpdateButton = null;
            mUpdateVersionLabel = null;

            mOwner.OnBatteryAnimation -= HomePage_OnBatteryAnimation;
            mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;

            base.DisposeItem();
        }

        /// <summary>
        /// Creates the views in top-to-bottom order and registers each one as a CardItemElement.
        /// Only the graph is flagged IsBehindWatch, and it is input-transparent so taps pass
        /// through it.
        /// </summary>
        private void InitContent()
        {
            IDordarioTheme theme = App.Model.AppTheme();

            mAdjustButton = new HomeButtonWithChevron(N.AppResources.self_adjust);
            mAdjustButton.AutomationId = "ATButton_Adjust";
            mAdjustButton.Clicked += AdjustButton_Clicked;
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mAdjustButton });

            mCorrectionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustCorrection",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = N.AppResources.latest_correction
            };
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mCorrectionLabel });

            // The date and time labels start with a single space until OnAppearingStarted finds a
            // recorded adjustment.
            mAdjustDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " "
            };
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mAdjustDateLabel });

            mAdjustTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustTime",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " "
            };
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mAdjustTimeLabel });

            // The graph uses named image resources for its frame line, mask and today marker.
            mAdjustmentGraph = new DordarioHomeStatusGraphView
            {
                State = DordarioGraphView.GraphState.Status_Adjust,
                GraphFrame = "cmn_status_graphline",
                GraphMask = "cmn_status_graphmusk",
                GraphTodayPoint = "cmn_graph_point_white",
                InputTransparent = true
            };
            Elements.Add(new CardItemElement { IsBehindWatch = true, View = mAdjustmentGraph });

            mChargeButton = new HomeButtonWithChevron(N.AppResources.self_charge);
            mChargeButton.AutomationId = "ATButton_Charge";
            mChargeButton.Clicked += ChargeButton_Clicked;
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mChargeButton });

            // The meter starts in the Full state; its level is set later from the watch.
            mChargedBatteryMeter = new DordarioBatteryMeter
            {
                AutomationId = "ATLabel_ChargeLevel",
                State = DordarioBatteryMeter.MetterState.Full
            };
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mChargedBatteryMeter });

            mUpdateButton = new HomeButtonWithChevron(N.AppResources.self_update);
            mUpdateButton.AutomationId = "ATButton_Update";
            mUpdateButton.Clicked += UpdateButton_Clicked;
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mUpdateButton });

            mUpdateVersionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_UpdateDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey)
            };
            Elements.Add(new CardItemElement { IsBehindWatch = false, View = mUpdateVersionLabel });
        }

        /// <summary>
        /// Applies isVisible to every element view, with two exceptions: the battery meter is shown
        /// only when connected, and the graph always receives a real change.
        /// </summary>
        public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
            foreach (CardItemElement element in Elements)
            {
                if (element.View != null)
                {
                    View v = element.View;
                    // When hiding, the meter falls through to the last branch and is hidden like
                    // the rest.
                    if (v == mChargedBatteryMeter && isVisible)
                    {
                        v.IsVisible = (mDisplayMode == DisplayMode.Connected);
                    }
                    else if (v == mAdjustmentGraph)
                    {
                        // A bindable property only reacts when its value changes, so setting the
                        // opposite value first makes the graph see a change even if it already
                        // held isVisible.
                        mAdjustmentGraph.IsVisible = !isVisible;
                        mAdjustmentGraph.IsVisible = isVisible;
                    }
                    else
                    {
                        v.IsVisible = isVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Places the watch and then one column of elements at contentsLeft. For each element, y
        /// moves down by its text height minus its descent plus a fixed gap. With a parentWidth of
        /// 375, the column starts at x 242.
        /// </summary>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug("", "HomeStatusCardQXMJ7.LayoutContents({0}, {1})", parentWidth, parentHeight);

            IDependencyUtils dependencyUtils = DependencyService.Get<IDependencyUtils>();

            base.LayoutContents(parentWidth, parentHeight);

            double actualHeight;
            double descent;

            double contentsLeft = parentWidth - 133;

            double width = CardNavigation.WATCH_WIDTH;
            double height = CardNavigation.WATCH_HEIGHT;
            // The watch is centred horizontally on x 35 and vertically at 47% of the height, so
            // any watch wider than 70 extends past the left edge.
            double watchX = 35 - width / 2;
            double watchY = parentHeight * .47 - height / 2;
            WatchBounds = new Rectangle(watchX, watchY, width, height);

            double y = 82;
            // The button's target offsets are subtracted so its text, rather than its frame
            // origin, lines up with the column at y 82.
            FindElement(mAdjustButton).Bounds = new Rectangle(contentsLeft - mAdjustButton.TargetOffsetX, y - mAdjustButton.TargetOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            y += mAdjustButton.TextHeight - mAdjustButton.TextDecent + 17;
            FindElement(mCorrectionLabel).Bounds = new Rectangle(contentsLeft, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // The step adds measured height minus font descent plus a gap. For example, a height
            // of 16, a descent of 4 and a gap of 9 move y down by 21.
            actualHeight = dependencyUtils.GetHeight2(mCorrectionLabel, -1);
            descent = dependencyUtils.GetFontMetricsDescent(mCorrectionLabel.DesignFont, mCorrectionLabel.FontSize);
            y += actualHeight - descent + 9;
            FindElement(mAdjustDateLabel).Bounds = new Rectangle(contentsLeft, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            actualHeight = dependencyUtils.GetHeight2(mAdjustDateLabel, -1);
            descent = dependencyUtils.GetFontMetricsDescent(mAdjustDateLabel.DesignFont, mAdjustDateLabel.FontSize);
            y += actualHeight - descent + 7;
            FindElement(mAdjustTimeLabel).Bounds = new Rectangle(contentsLeft, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // The graph sits 250 from the right edge, which is x 125 for a width of 375. graphY
            // reuses descent, which here still holds the date label's value from the step above.
            // The graph height is fixed at 166.
            double x = parentWidth - 235 - 15;
            double graphY = 82 + mAdjustButton.TextHeight - mAdjustButton.TextDecent + 60 - (27 - descent + 7);
            FindElement(mAdjustmentGraph).Bounds = new Rectangle(x, graphY, AbsoluteLayout.AutoSize, 166);

            actualHeight = dependencyUtils.GetHeight2(mAdjustTimeLabel, -1);
            descent = dependencyUtils.GetFontMetricsDescent(mAdjustTimeLabel.DesignFont, mAdjustTimeLabel.FontSize);
            // Taller 16:9 screens get larger gaps: 176 instead of 150 here, and 40 instead of 20
            // below the meter.
            y += actualHeight - descent + (mOblong ? 176 : 150);
            FindElement(mChargeButton).Bounds = new Rectangle(contentsLeft - mChargeButton.TargetOffsetX, y - mChargeButton.TargetOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            y += mChargeButton.TextHeight - mChargeButton.TextDecent + 17;
            FindElement(mChargedBatteryMeter).Bounds = new Rectangle(contentsLeft, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // The meter's spacing uses its HeightRequest rather than a measured text height.
            y += mChargedBatteryMeter.HeightRequest + (mOblong ? 40 : 20);
            FindElement(mUpdateButton).Bounds = new Rectangle(contentsLeft - mUpdateButton.TargetOffsetX, y - mUpdateButton.TargetOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            y += mUpdateButton.TextHeight - mUpdateButton.TextDecent + 17;
            FindElement(mUpdateVersionLabel).Bounds = new Rectangle(contentsLeft, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
        }

        /// <summary>
        /// Only Disconnected and Connected are handled; any other state leaves the card unchanged.
        /// </summary>
        private void OnConnectionStateUpdated(object sender, ConnectionStateUpdateEventArgs e)
        {
            Log.Debug("", "HomeSatusPageQXMJ7.OnConnectionStateUpdated({0})", e.ConnectionState);

            // Disconnection dims the card at once. The meter is hidden (null-checked because
            // DisposeItem clears it), and SaturateCardItemElement reapplies the dimmed opacities.
            if (e.ConnectionState == ConnectionState.Disconnected)
            {
                mDisplayMode = DisplayMode.Unconnect;

                if (mChargedBatteryMeter != null)
                {
                    mChargedBatteryMeter.IsVisible = false;
                }

                SaturateCardItemElement(null, 0);
            }
            else if (e.ConnectionState == ConnectionState.Connected)
            {
                // Connection only changes state here. The graph and meter refresh on the next
                // page-transition appearance through mIsNeedGraphData.
                mDisplayMode = DisplayMode.Connected;
                mIsNeedGraphData = true;
            }
        }
	
        /// <summary>
        /// The owner's animation value is copied straight into the battery meter's opacity.
        /// </summary>
        private void HomePage_OnBatteryAnimation(double aValue)
        {
            mChargedBatteryMeter.Opacity = aValue;
        }

        /// <summary>
        /// Each of the three buttons pushes the detail page in its own display mode, passing the
        /// screen shape and the current watch.
        /// </summary>
        private void AdjustButton_Clicked(object sender, EventArgs e)
        {
            HomeSatusPageQXMJ7 page = new HomeSatusPageQXMJ7(
                    HomeSatusPageQXMJ7.DisplayMode.Adjust, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        private void ChargeButton_Clicked(object sender, EventArgs e)
        {
            HomeSatusPageQXMJ7 page = new HomeSatusPageQXMJ7(
                    HomeSatusPageQXMJ7.DisplayMode.Charge, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        private void UpdateButton_Clicked(object sender, EventArgs e)
        {
            HomeSatusPageQXMJ7 page = new HomeSatusPageQXMJ7(
                    HomeSatusPageQXMJ7.DisplayMode.Update, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug("", "HomeStatusCardQXMJ7.InitTransitionAnimations({0}, {1})",
                    willAppear, aAnimate);

            base.InitTransitionAnimations(willAppear, aAnimate);

            // The views are captured once, so the fade-out callback dims the same set on every
            // frame.
            View[] views = { mAdjustButton, mCorrectionLabel, mAdjustDateLabel, mAdjustTimeLabel, mAdjustmentGraph, mChargeButton, mChargedBatteryMeter, mUpdateButton, mUpdateVersionLabel };
            if (willAppear)
            {
                WatchView watchView = CardNavigation.WatchView;
                // On appearing, the first animation fades the watch image into the status-top
                // menu. The second calls SaturateCardItemElement with a null element, which sets
                // full or dimmed opacities directly and ignores the animated value.
                CardAnimation anim = new CardAnimation(0, 1, (double v) =>
                {
                    watchView.FadeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop, v);
                });
                AddPageCardAnimation(anim);

                CardAnimation anim2 = new CardAnimation(0, 1, (double o) =>
                {
                    SaturateCardItemElement(null, o);
                });
                AddPageCardAnimation(anim2);
            }
            else
            {
                CardAnimation anim = new CardAnimation(0, 1, (double o) =>
                {
                    foreach (View view in views)
                    {
                        // Math.Min keeps each view at or below its current opacity, so dimmed
                        // views never brighten during fade-out.
                        view.Opacity = Math.Min(o, view.Opacity);
                    }
                }, 1, 0);
                AddPageCardAnimation(anim);
            }
        }

        /// <summary>
        /// After an appearing transition, settles the watch image in the status-top menu, refreshes
        /// the mode and world city, and sets element opacities to their full or dimmed levels. For
        /// any other watch type, the mode keeps its previous value.
        /// </summary>
        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug("", "HomeStatusCardQXMJ7.OnTransitionAnimationFinished({0})", willAppear);

            base.OnTransitionAnimationFinished(willAppear);

            if (willAppear)
            {
                WatchView watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);
                if (Watch is ConnectingWatch)
                {
                    mDisplayMode = DisplayMode.Connected;
                    watchView.AdjustWorldCity(((ConnectingWatch)Watch).WTCity);
                }
                else if (Watch is RegisteredWatch)
                {
                    mDisplayMode = DisplayMode.Unconnect;
                    watchView.AdjustWorldCity(((RegisteredWatch)Watch).WTCity);
                }
                SaturateCardItemElement(null, 1);
            }
        }

        /// <summary>
        /// Adds four child animations whose begin and end points are milliseconds divided by
        /// aDuration. With an aDuration of 3000, the watch fade spans 0 to about 0.53 and the move
        /// spans about 0.57 to 0.87. The watch image and all elements start at zero opacity and
        /// stay there until aAnimation runs.
        /// </summary>
        internal void PrepareConnectedAnimation(Animation aAnimation, double aDuration)
        {
            Log.Debug("", "HomeStatusCardQXMJ7.PrepareConnectedAnimation(aAnimation, {0})", aDuration);

            WatchView watchView = CardNavigation.WatchView;
            watchView.Opacity = 0;

            foreach (CardItemElement e in Elements)
            {
                e.View.Opacity = 0;
            }

            aAnimation.Add(0 / aDuration, 1600 / aDuration, new Animation(
                    (double o) =>
                    {
                        watchView.Opacity = o;
                    }, 0, 1, Easing.Linear, () =>
                    {
                        watchView.Opacity = 1;
                    }
            ));

            // These are captured by the callback, so the offset from the watch's current position
            // to WatchBounds is measured once, on the first frame.
            bool isWatchAnimCalculated = false;
            double watchDx = 0;
            double watchDy = 0;

            aAnimation.Add(1700 / aDuration, 2600 / aDuration, new Animation(
                    (double p) =>
                    {
                        if (!isWatchAnimCalculated)
                        {
                            isWatchAnimCalculated = true;
                            watchDx = WatchBounds.X - watchView.X;
                            watchDy = WatchBounds.Y - watchView.Y;
                        }
                        watchView.TranslationX = watchDx * p;
                        watchView.TranslationY = watchDy * p;
                    }, 0, 1, Easing.CubicInOut, () =>
                    {
                        // On completion, the translation is replaced by real layout bounds, so
                        // later layout starts from WatchBounds with zero translation.
                        AbsoluteLayout.SetLayoutBounds(watchView, WatchBounds);
                        watchView.TranslationX = 0;
                        watchView.TranslationY = 0;
                    }
            ));

            double parentHeight = mOwner.Navigation.ContentsArea.Height;
            // Sweeps y from 0 to twice the content height. Each element whose top is at or above y
            // gets opacity (y - top) / parentHeight, capped by SaturateCardItemElement. With a
            // parentHeight of 600, an element at top 82 reaches 0.5 when y is 382.
            aAnimation.Add(1700 / aDuration, 2600 / aDuration, new Animation(
                    (double y) =>
                    {
                        foreach (CardItemElement e in Elements)
                        {
                            double top = e.Bounds.Y;
                            if (y >= top)
                            {
                                double o = (y - top) / parentHeight;
                                SaturateCardItemElement(e, o);
                            }
                        }
                    }, 0, parentHeight * 2, Easing.Linear, () =>
                    {
                        // Completion sets every element to its full or dimmed level; the 0 is not
                        // used on the null path.
                        SaturateCardItemElement(null, 0);
                    }
            ));

            // The tick does nothing; this animation exists only for its completion callback, which
            // clears the graph and starts the graph and meter animations.
            aAnimation.Add(0 / aDuration, 1500 / aDuration, new Animation(
                    (double t) =>
                    {
                        // Do nothing
                    }, 0, 1, Easing.Linear, () =>
                    {
                        mAdjustmentGraph.Clear();
                        mAdjustmentGraph.StartAnimation();
                        mChargedBatteryMeter.StartAnimation();
                    }
            ));
        }

        /// <summary>
        /// When the connected animation is cut short, snaps the watch image to full opacity and its
        /// final bounds, then runs the same finishing step as a completed appearance.
        /// </summary>
        public void OnAppearingAnimationAborted()
        {
            CardNavigation.WatchView.Opacity = 1;
            AbsoluteLayout.SetLayoutBounds(CardNavigation.WatchView, WatchBounds);
            CardNavigation.UpdateWatchPosition();

            OnTransitionAnimationFinished(true);
        }

        /// <summary>
        /// Base opacity per view: labels and the meter in the views list get 1.0 when connected and
        /// 0.25 otherwise, the graph gets 1.0 or 0.5, and buttons get 1.0. For a single element,
        /// the result is capped by aOpacity, so a disconnected date label at 0.8 gets 0.25. With
        /// null, aOpacity is ignored and every element gets its base level.
        /// </summary>
        internal void SaturateCardItemElement(CardItemElement aElement, double aOpacity)
        {
            View[] views = { mCorrectionLabel, mAdjustDateLabel, mAdjustTimeLabel, mChargedBatteryMeter, mUpdateVersionLabel };
            double dimOpacity = (mDisplayMode == DisplayMode.Connected) ? 1.0 : .25;

            if (aElement != null)
            {
                double o = (Array.IndexOf(views, aElement.View) < 0) ? 1.0 : dimOpacity;
                if (aElement.View == mAdjustmentGraph)
                {
                    o = (mDisplayMode == DisplayMode.Connected) ? 1.0 : .5;
                }
                double opacity = Math.Min(o, aOpacity);
                aElement.View.Opacity = opacity;
            }
            else
            {
                foreach (CardItemElement e in Elements)
                {
                    double o = (Array.IndexOf(views, e.View) < 0) ? 1.0 : dimOpacity;
                    if (e.View == mAdjustmentGraph)
                    {
                        o = (mDisplayMode == DisplayMode.Connected) ? 1.0 : .5;
                    }
                    e.View.Opacity = o;
                }
            }
        }
    }
}
