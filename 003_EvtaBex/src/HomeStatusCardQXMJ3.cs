/*
 * Builds the status card of the home page. It shows the last time adjustment as a date and a time,
 * a weekly adjustment graph, a battery meter and the latest self-update version, and each of its
 * three buttons pushes a detail page. The display mode is set from the watch's runtime type:
 * ConnectingWatch gives Connected, RegisteredWatch gives Unconnect and any other value gives
 * Another. The mode is recomputed on appearance and at the end of a transition, and BLE connection
 * events also change it. The mode decides whether the battery meter is shown and what opacity each
 * element gets. OnAppearingStarted and OnAppearingFinished share the flags mPageTransition,
 * mIsNeedGraphData and mIsNeedAnimation, which decide when graph data is reloaded and whether the
 * graph animates or only draws its frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;
using AdobeAnalytics;

using EvtaBex.Resx;

namespace EvtaBex
{
    /// <summary>
    /// Card item whose nine views are created and added to Elements by InitContent and positioned
    /// by LayoutContents. The constructor casts the owner to HomePageQXMJ3 and subscribes to its
    /// OnBatteryAnimation at once, so it expects an owner of that type.
    /// </summary>
    class HomeStatusCardQXMJ3 : CardItemQXMJ3
    {
        /// <summary>
        /// Swipe, page-show and page-hide durations, assigned to the base card's animation
        /// properties in the constructor.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;
        internal const uint PAGE_SHOW_ANIM_DURATION = 400;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        /// <summary>
        /// Connected when the watch is a ConnectingWatch, Unconnect when it is a RegisteredWatch,
        /// and Another otherwise. Connected is the only mode that shows the battery meter and draws
        /// every element at full opacity.
        /// </summary>
        private enum DisplayMode
        {
            Connected,
            Unconnect,
            Another
        }

        /// <summary>
        /// Fixed US culture so that the date and time labels are formatted the same way whatever
        /// the device locale is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        private readonly HomePageQXMJ3 mOwner;
        private readonly bool mOblong;
        /// <summary>
        /// Also written by OnConnectionStateUpdated. Because the field is volatile, each read sees
        /// the latest write made from another thread.
        /// </summary>
        private volatile DisplayMode mDisplayMode;
        /// <summary>
        /// OnAppearingStarted sets it with |=, and only OnAppearingFinished clears it. A true value
        /// from any start therefore holds until the next finish.
        /// </summary>
        private bool mPageTransition;
        /// <summary>
        /// True after construction and after each Connected event. The first OnAppearingStarted
        /// that has a page transition consumes it, so graph data is rebuilt only once per request.
        /// </summary>
        private bool mIsNeedGraphData;
        /// <summary>
        /// True after construction. It is cleared when a transition to a known watch skips the
        /// animation, and when the animation is started.
        /// </summary>
        private bool mIsNeedAnimation;
        private HomeButtonWithChevron mAdjustButton;                // 手動補正済みボタン
        private DordarioLabel mCorrectionLabel;                        // 手動補正済みラベル
        private DordarioLabel mAdjustDateLabel;                        // 日付
        private DordarioLabel mAdjustTimeLabel;                        // ー時刻
        private DordarioHomeStatusGraphView mAdjustmentGraph;          // グラフ
        private HomeButtonWithChevron mChargeButton;                // 充電残量ボタン
        private DordarioBatteryMeter mChargedBatteryMeter;             // 充電バー
        private HomeButtonWithChevron mUpdateButton;                // アップデートボタン
        private DordarioLabel mUpdateVersionLabel;                     // アップデートバージョンラベル

        public override CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// Resolved from the owner on every access rather than cached. It is null when the owner is
        /// null.
        /// </summary>
        private IWatch Watch => mOwner?.GetWatch();
        private readonly BLEManager mBLEManager = BLEManager.Instance;
        private readonly StatusData mModel = StatusData.Instance;
        /// <summary>
        /// Makes the analytics state in OnAppearingStarted go out only once per card instance.
        /// </summary>
        private bool mIsFirstTime = true;
        /// <summary>
        /// Sets the display mode before InitContent builds the views. The two flags set at the end
        /// make the first appearance load graph data and animate.
        /// </summary>
        public HomeStatusCardQXMJ3(HomePage aOwner)
        {
            TabTitle = AppResources.status;
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // OnConnectionStateUpdatedイベント登録
            mBLEManager.OnConnectionStateUpdated += OnConnectionStateUpdated;

            // The cast result is used on the next line without a null check.
            mOwner = aOwner as HomePageQXMJ3;
            mOwner.OnBatteryAnimation += HomePage_OnBatteryAnimation;

            // True on 16:9 screens. LayoutContents uses it for larger vertical gaps, and it is
            // passed to each detail page.
            mOblong = App.ScreenType == App.AppScreenType.ScreenType16_9;

            // Same type test as in OnAppearingStarted: the runtime type of the watch picks the
            // mode.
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
        /// Finalizer that detaches from the BLEManager singleton. DisposeItem removes the same
        /// handler.
        /// </summary>
        ~HomeStatusCardQXMJ3()
        {
            // OnConnectionStateUpdatedイベント登録解除
            mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;
        }

        /// <summary>
        /// 画面表示開始!
        /// </summary>
        /// <param name="isPageTransition"></param>
        public override void OnAppearingStarted(bool isPageTransition)
        {
            // Calls the base first, then refreshes mode, labels, graph data and analytics, and
            // finally either animates or draws the static graph frame.
            Log.Debug("", "HomeStatusCard.OnAppearingStarted({0})", isPageTransition);
            // 画面アニメーション呼出
            base.OnAppearingStarted(isPageTransition);

            // Combined with OR, so one transition that arrives while mPageTransition is still set
            // keeps it true until OnAppearingFinished.
            mPageTransition |= isPageTransition;

            // The mode is recomputed here because the watch held by the owner may have changed
            // since construction.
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

            // データモデルから最終時刻補正日時を取得し
            // 最終時刻補正日時から 時刻補正ラベルを計算
            // 日時に変換
            // ( 日時 + 時差 (分) )
            var lastAdjust = mModel.LastAdjustDate(Watch.Identifier);
            // DateTime.MinValue means no adjustment was recorded. The labels then keep their
            // previous text, which is the one-space placeholder on first use.
            if (lastAdjust != DateTime.MinValue)
            {
                if (mDisplayMode == DisplayMode.Connected ||
                    mDisplayMode == DisplayMode.Unconnect)
                {
                    // The cast follows the mode that was just derived from the same type test.
                    // Another mode never reaches this line.
                    var city = mDisplayMode == DisplayMode.Connected ? ((ConnectingWatch)Watch).HTCity : ((RegisteredWatch)Watch).HTCity;
                    // TimeZone is an offset in minutes. For example, a last adjustment at 03:00
                    // with a TimeZone of 540 becomes 12:00 before formatting.
                    var adjustDate = lastAdjust.AddMinutes(city.CityTimeInfo.TimeZone);
                    mAdjustDateLabel.Text = adjustDate.ToString(AppResources.mmm_dd, CULTUREINFO_US);
                    mAdjustTimeLabel.Text = adjustDate.ToString(AppResources.hh_mm, CULTUREINFO_US);
                }
            }

            // Only on a page transition is the watch view switched to the status menu mode and
            // given the watch's world city.
            if (mPageTransition)
            {
                var wv = CardNavigation.WatchView;
                wv.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);
                // For Connected and Unconnect watches the entry animation is skipped. Only
                // Connected also resets the graph and meter animations.
                if (mDisplayMode == DisplayMode.Connected)
                {
                    wv.AdjustWorldCity(((ConnectingWatch)Watch).WTCity);
                    mIsNeedAnimation = false;
                    // アニメーションをスキップする時、次回のアニメーションを有効にするため
                    mAdjustmentGraph.ResetAnimation();
                    mChargedBatteryMeter.ResetAnimation();
                }
                else if (mDisplayMode == DisplayMode.Unconnect)
                {
                    wv.AdjustWorldCity(((RegisteredWatch)Watch).WTCity);
                    mIsNeedAnimation = false;
                }
            }

            // The battery meter is shown only in Connected mode. Unconnect and Another hide it.
            if (mDisplayMode == DisplayMode.Connected)
            {
                mChargedBatteryMeter.IsVisible = true;
            }
            else
            {
                mChargedBatteryMeter.IsVisible = false;
            }

            // The flag is cleared before the data is built. Later appearances reuse the loaded
            // graph until a Connected event sets the flag again.
            if (mPageTransition && mIsNeedGraphData)
            {
                mIsNeedGraphData = false;
                DateTime watchTime;
                // The graph ends at the watch's home-city time when a watch is known, and at the
                // device's local time otherwise.
                switch (mDisplayMode)
                {
                    case DisplayMode.Connected:
                        watchTime = ((ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    case DisplayMode.Unconnect:
                        watchTime = ((RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    default:
                        watchTime = DateTime.Now;
                        break;
                }

                // HomeStatusUtils fills this list with the week's graph points for the watch
                // identifier.
                List<double> mGraphData = new List<double>();
                HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, mGraphData,
                                   DordarioGraphView.GraphState.WEEK, watchTime);
                // 時刻補正バーの設定
                List<string> lClabel = new List<string>();
                HomeStatusUtils.CreateVerticalLabelStrings(Watch.Identifier,lClabel,
                                    DordarioGraphView.GraphState.WEEK, watchTime);
                // The total count is set together with the data and the vertical labels, so the
                // graph gets all three before it is cleared.
                int lTotalCount = HomeStatusUtils.StatusCount(Watch.Identifier,DordarioGraphView.GraphState.WEEK, watchTime);

                mAdjustmentGraph.TotalDataCount = lTotalCount;
                mAdjustmentGraph.GraphData = mGraphData;
                mAdjustmentGraph.VerticalPeriodLabelText = lClabel;

                // Battery level is read only from a ConnectingWatch. In other modes the meter is
                // hidden and keeps its old level.
                if (mDisplayMode == DisplayMode.Connected)
                {
                    // 充電インジケーターの設定
                    var bl = ((ConnectingWatch)Watch).BatteryLevel;
                    mChargedBatteryMeter.BatteryLevel = HomeStatusUtils.CreateBatteryLevel4Mini(bl);
                }

                // Clears the drawing after new data is set. StartAnimation or DrawGraphFrame below
                // then repaints it.
                mAdjustmentGraph.Clear();
            }

            // Analytics for the status screen are sent once per card instance, whether or not a
            // page transition occurred.
            if (mIsFirstTime)
            {
                //画面イベントの送付
                var stats = AdobeMobileAnalytics.Instance;
                // ステータス画面用
                Dictionary<string, string> dictionary = null;
                // Only Connected mode builds a dictionary. In other modes TrackState receives
                // null.
                if (mDisplayMode == DisplayMode.Connected)
                {
                    // 画面右　セルフ時刻修正アイテム
                    dictionary = new Dictionary<string, string>();
                    // Builds graph points again instead of reusing those above, because that block
                    // runs only on a page transition that has mIsNeedGraphData set. Inside this
                    // Connected branch the switch always takes its first case.
                    List<double> mGraphData = new List<double>();
                    DateTime watchTime;
                    switch (mDisplayMode)
                    {
                        case DisplayMode.Connected:
                            watchTime = ((ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        case DisplayMode.Unconnect:
                            watchTime = ((RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        default:
                            watchTime = DateTime.Now;
                            break;
                    }
                    HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, mGraphData,
                                       DordarioGraphView.GraphState.WEEK, watchTime);
                    // Sends the first graph value, so it needs CreateGraphEdgePoint to add at
                    // least one entry.
                    dictionary.Add("self_adjust", mGraphData[0].ToString());
                    // 画面右　充電インジケータ
                    var bl = ((ConnectingWatch)Watch).BatteryLevel;
                    dictionary.Add("battery_info", HomeStatusUtils.CreateBatteryLevel4Mini(bl).ToString());
                    // 画面右　セルフアップデートの表示欄
                    // セルフアップデート情報取得
                    List<SelfUpdateStatus> selfUpdate = mModel.SelfUpdateStatusList(Watch.Identifier);
                    // The version is sent as an empty string when the watch has no self-update
                    // entries.
                    string strSelfUpdate = "";
                    if (selfUpdate.Count > 0)
                    {
                        strSelfUpdate = selfUpdate[0].Version;
                    }

                    dictionary.Add("self_update", strSelfUpdate);
                }
                // ステータス画面アクセスの送付
                stats.TrackState(AdobeTrackState.NavigatedStatus, dictionary);

                mIsFirstTime = false;
            }

            // Clears, then starts the graph and meter animations. The flag is cleared first, so
            // only one appearance animates. Otherwise only the static frame is drawn.
            if (mIsNeedAnimation)
            {
                mIsNeedAnimation = false;

                // 画面アニメーションを呼出し
                // For Smooth Animation
                mAdjustmentGraph.Clear();
                mAdjustmentGraph.StartAnimation();
                mChargedBatteryMeter.StartAnimation();
                Log.Debug("", "HomeStatusCard.OnAppearingStarted() : called mAdjustmentGraph.StartAnimation()");
            }
            else
            {
                // This path is taken after a transition to a known watch, which cleared
                // mIsNeedAnimation above.
                mAdjustmentGraph.DrawGraphFrame();
            }
        }

        /// <summary>
        /// Acts only after a flagged page transition. It clears the flag, refreshes the version
        /// label and then animates or draws the graph frame.
        /// </summary>
        public override void OnAppearingFinished()
        {
            Log.Debug("", "HomeStatusCard.OnAppearingFinished() : mPageTransition={0}, mIsNeedAnimation={1}",
                        mPageTransition, mIsNeedAnimation);
            base.OnAppearingFinished();

            if (mPageTransition)
            {
                mPageTransition = false;
                // セルフアップデートの表示欄を更新
                List<SelfUpdateStatus> selfUpdate = mModel.SelfUpdateStatusList(Watch.Identifier);
                if (selfUpdate.Count > 0)
                {
                    // The version label is left unchanged when the list is empty.
                    mUpdateVersionLabel.Text = selfUpdate[0].Version;
                }

                // Same choice as at the end of OnAppearingStarted, based on the shared
                // mIsNeedAnimation flag.
                if (mIsNeedAnimation)
                {
                    mIsNeedAnimation = false;

                    mAdjustmentGraph.StartAnimation();
                    mChargedBatteryMeter.StartAnimation();
                    Log.Debug("", "HomeStatusCard.OnAppearingFinished() : called mAdjustmentGraph.StartAnimation()");
                }
                else
                {
                    mAdjustmentGraph.DrawGraphFrame();
                }
            }
        }

        /// <summary>
        /// On a page transition the graph is cleared before the base class starts the hide
        /// animation.
        /// </summary>
        public override void OnDisappearingStarted(bool isPageTransition)
        {
            Log.Debug("", "HomeStatusCard.OnDisappearingStarted()");
            if (isPageTransition)
            {
                mAdjustmentGraph.Clear();
            }

            // 画面アニメーション呼出
            base.OnDisappearingStarted(isPageTransition);
        }

        /// <summary>
        /// Removes each button's Clicked handler before nulling that button, because doing it in
        /// the reverse order would dereference null. It then detaches from the owner and from
        /// BLEManager and hands off to the base class.
        /// </summary>
        protected override void DisposeItem()
        {
            Log.Debug("", "HomeStatusCard.DisposeItem()");

            // 長押しイベントがsender==nullでも取得できるようなので、ラムダ式でのイベント登録を行わない。
            mAdjustButton.Clicked -= AdjustButton_Clicked;

            mAdjustButton = null;
            mCorrectionLabel = null;
            mAdjustDateLabel = null;
            mAdjustTimeLabel = null;
            mAdjustmentGraph = null;

            // 長押しイベントがsender==nullでも取得できるようなので、ラムダ式でのイベント登録を行わない。
            mChargeButton.Clicked -= ChargeButton_Clicked;

            mChargeButton = null;
            mChargedBatteryMeter = null;

            mUpdateButton.Clicked -= UpdateButton_Clicked;

            mUpdateButton = null;
            mUpdateVersionLabel = null;

            // Detaches from the owner before the base dispose, because HomePage_OnBatteryAnimation
            // uses mChargedBatteryMeter, which is already null at this point.
            mOwner.OnBatteryAnimation -= HomePage_OnBatteryAnimation;

            // OnConnectionStateUpdatedイベント登録解除
            mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;

            base.DisposeItem();
        }

        /// <summary>
        /// コンテンツ初期化
        /// </summary>
        private void InitContent()
        {
            // Creates the views in a fixed order and adds each to Elements. That order is the
            // order in which SetElementVisibilities, SaturateCardItemElement and the scrolling
            // fade visit them.
            Log.Debug("", "HomeStatusCard.InitContent()");

            var theme = App.Model.AppTheme();

            //==================
            //           mAdjustButton
            //==================
            this.mAdjustButton = new HomeButtonWithChevron(AppResources.self_adjust)
            {
                AutomationId = "ATButton_Adjust",
            };

            // A named method is subscribed instead of a lambda, so that DisposeItem can remove it.
            this.mAdjustButton.Clicked += AdjustButton_Clicked;
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustButton,
            });

            //==================
            //          mCorrectionLabel
            //==================
            mCorrectionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustCorrection",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.latest_correction,
            };
            // Every element except the graph is added with IsBehindWatch false.
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mCorrectionLabel,
            });

            //==================
            //          mAdjustDateLabel
            //==================
            mAdjustDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " ",
            };
            // Starts with a one-space placeholder that OnAppearingStarted replaces once an
            // adjustment date exists.
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustDateLabel,
            });

            //==================
            //          mAdjustTimeLabel
            //==================
            mAdjustTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustTime",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " ",
            };
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustTimeLabel,
            });

            //==================
            //          mAdjustmentGraph
            //==================
            mAdjustmentGraph = new DordarioHomeStatusGraphView
            {
                State = DordarioGraphView.GraphState.WEEK,
                GraphFrame = "cmn_status_graphline",
                GraphMask = "cmn_status_graphmusk",
                GraphTodayPoint = "cmn_graph_point_white",
                InputTransparent = true,
            };
            // The graph is the only element placed behind the watch. InputTransparent lets taps
            // pass through it.
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = true,
                View = mAdjustmentGraph,
            });

            //==================
            //          mChargeButton
            //==================
            this.mChargeButton = new HomeButtonWithChevron(AppResources.self_charge)
            {
                AutomationId = "ATButton_Charge",
            };

            this.mChargeButton.Clicked += ChargeButton_Clicked;
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mChargeButton,
            });

            //==================
            //          mChargedBatteryMeter
            //==================
            mChargedBatteryMeter = new DordarioBatteryMeter
            {
                AutomationId = "ATLabel_ChargeLevel",
                State = DordarioBatteryMeter.MetterState.RUN,
            };
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mChargedBatteryMeter,
            });

            //==================
            //          mUpdateButton
            //==================
            this.mUpdateButton = new HomeButtonWithChevron(AppResources.self_update)
            {
                AutomationId = "ATButton_Update",
            };

            this.mUpdateButton.Clicked += UpdateButton_Clicked;
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mUpdateButton,
            });

            //==================
            //           mUpdateVersionLabel
            //==================
            mUpdateVersionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_UpdateDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
            };
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mUpdateVersionLabel,
            });
        }

        /// <summary>
        /// Applies the requested visibility to every element that has a view, with two exceptions:
        /// the battery meter and the graph.
        /// </summary>
        public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
            foreach (var e in Elements)
            {
                if (e.View == null)
                {
                    continue;
                }

                var view = e.View;

                // When the elements are shown, the meter appears only in Connected mode. When they
                // are hidden, it goes to the else branch and is hidden like the rest.
                if (view == mChargedBatteryMeter && isVisible)
                {
                    view.IsVisible = (mDisplayMode == DisplayMode.Connected);
                }
                else if (view == mAdjustmentGraph)
                {
                    // グラフのレイアウト変更（Screen系画面から復帰時）で
                    //「If zero、height or width negative A problem will occur If zero lineTo(m_vertexes[0].x、m_vertexes[0].y);」
                    //というエラーが発生することの対策
                    view.IsVisible = !isVisible;        // 一旦反対の状態にしておいて、
                    // Flipping the value and then setting it back forces a real visibility change
                    // even when the value is already isVisible.
                    view.IsVisible = isVisible;     // レイアウト確定時にこれを呼ぶ
                }
                else
                {
                    view.IsVisible = isVisible;
                }
            }
        }

        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            // Places the watch and stacks the right-hand column downward with a running currentY.
            // Each step adds the previous element's text height, minus its font descent, plus a
            // fixed gap.
            Log.Debug("", "HomeStatusCard.LayoutContents({0}, {1})", parentWidth, parentHeight);

            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();
            base.LayoutContents(parentWidth, parentHeight);

            double elementWidth;
            double fontHeightDescend;

            double marginR = 133;                                               // 右マージン
            // The right column starts 133 to the left of the parent's right edge. For example, a
            // width of 375 gives x = 242.
            var rightW = parentWidth - marginR;                                 // 右の横座標

            double watchW = CardNavigation.WATCH_WIDTH;                         // 時計本体の幅
            double watchH = CardNavigation.WATCH_HEIGHT;                        // 時計本体の高さ
            // Centres the watch horizontally at x = 35 and vertically at 47% of the parent height.
            // A height of 600, for example, gives a centre at y = 282.
            double watchX = 35 - (watchW / 2);                                  // 時計本体の横座標
            double watchY = parentHeight * 0.47 - (watchH / 2);                 // 時計本体の縦座標
            WatchBounds = new Rectangle(watchX, watchY, watchW, watchH);


            // 手動補正済みボタン
            double currentY = 82;
            // Buttons are shifted by their TargetOffset so that their text lines up with the
            // labels at rightW and currentY.
            FindElement(mAdjustButton).Bounds = new Rectangle(
                rightW - mAdjustButton.TargetOffsetX, currentY - mAdjustButton.TargetOffsetY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // 手動補正済みラベル
            currentY = currentY + mAdjustButton.TextHeight - mAdjustButton.TextDecent + 17;
            {
                FindElement(mCorrectionLabel).Bounds = new Rectangle(
                    rightW, currentY,
                    AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
                // elementWidth receives the label's GetHeight2 result and is used as a vertical
                // advance.
                elementWidth = utils.GetHeight2(mCorrectionLabel, -1);
                fontHeightDescend = utils.GetFontMetricsDescent(mCorrectionLabel.DesignFont, mCorrectionLabel.FontSize);
                currentY = currentY + elementWidth - fontHeightDescend + 9;
            }


            // 時刻日付
            {
                FindElement(mAdjustDateLabel).Bounds = new Rectangle(
                    rightW, currentY,
                    AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
                elementWidth = utils.GetHeight2(mAdjustDateLabel, -1);
                fontHeightDescend = utils.GetFontMetricsDescent(mAdjustDateLabel.DesignFont, mAdjustDateLabel.FontSize);
                currentY = currentY + elementWidth - fontHeightDescend + 7;
            }

            // 時刻時間
            {
                FindElement(mAdjustTimeLabel).Bounds = new Rectangle(
                    rightW, currentY,
                    AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

                //+ グラフ
                var leftGraphTotalW = parentWidth - 235 - 15;
                // Derived from the same base of 82 as the adjust button, not from currentY. Here
                // fontHeightDescend still holds the date label's descent, because the time label's
                // metrics are read only after this line.
                var graphTotalY = 82 + mAdjustButton.TextHeight - mAdjustButton.TextDecent + 60 - (27 - fontHeightDescend + 7);
                // Fixed height of 166, left edge at parentWidth minus 250. For example, a width of
                // 375 puts it at x = 125.
                FindElement(mAdjustmentGraph).Bounds = new Rectangle(
                    leftGraphTotalW, graphTotalY,
                    AbsoluteLayout.AutoSize, 166);

                elementWidth = utils.GetHeight2(mAdjustTimeLabel, -1);
                fontHeightDescend = utils.GetFontMetricsDescent(mAdjustTimeLabel.DesignFont, mAdjustTimeLabel.FontSize);
                // Leaves room for the graph before the charge button: a gap of 176 on 16:9 screens
                // and 150 otherwise.
                currentY = currentY + elementWidth - fontHeightDescend + (mOblong ? 176 : 150);
            }

            // 充電残量ボタン
            FindElement(mChargeButton).Bounds = new Rectangle(
                rightW - mChargeButton.TargetOffsetX, currentY - mChargeButton.TargetOffsetY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // 充電バー
            currentY = currentY + mChargeButton.TextHeight - mChargeButton.TextDecent + 17;
            FindElement(mChargedBatteryMeter).Bounds = new Rectangle(
                rightW, currentY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // アップデートボタン
            currentY = currentY + mChargedBatteryMeter.HeightRequest + (mOblong ? 40 : 20);
            FindElement(mUpdateButton).Bounds = new Rectangle(
                rightW - mUpdateButton.TargetOffsetX, currentY - mUpdateButton.TargetOffsetY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // アップデートバージョン（ユーザー）
            currentY = currentY + mUpdateButton.TextHeight - mUpdateButton.TextDecent + 17;
            FindElement(mUpdateVersionLabel).Bounds = new Rectangle(
                rightW, currentY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
        }

        /// <summary>
        /// Changes only the mode and the view state. Any state other than Disconnected or Connected
        /// is ignored.
        /// </summary>
        private void OnConnectionStateUpdated(object sender, SyraZo.Native.ConnectionStateUpdateEventArgs e)
        {
            Log.Debug("", "HomeSatusPageQXMJ3.OnConnectionStateUpdated({0})", e.ConnectionState);
            if (e.ConnectionState == SyraZo.Native.ConnectionState.Disconnected)
            {
                // On disconnect the card dims its texts at once. With a null element,
                // SaturateCardItemElement ignores the opacity argument and applies the per-element
                // caps.
                mDisplayMode = DisplayMode.Unconnect;
                // Guarded because the field is null once DisposeItem has run.
                if (mChargedBatteryMeter != null)
                {
                    mChargedBatteryMeter.IsVisible = false;
                }
                SaturateCardItemElement(null, 0);
            }
            else if (e.ConnectionState == SyraZo.Native.ConnectionState.Connected)
            {
                // Reconnection changes no opacity here. It only marks the graph data for a rebuild
                // on the next appearance with a page transition.
                mDisplayMode = DisplayMode.Connected;
                mIsNeedGraphData = true;
            }
        }


        /// <summary>
        /// バッテリーアニメーションコールバック処理
        /// </summary>
        /// <param name="aValue"></param>
        private void HomePage_OnBatteryAnimation(double aValue)
        {
            // Fades the meter with the value supplied by the owner's battery animation.
            mChargedBatteryMeter.Opacity = aValue;
        }

        /// <summary>
        /// [手動補正済み]ボタンタップ
        /// </summary>
        private void AdjustButton_Clicked(object sender, EventArgs e)
        {
            // Each of the three buttons pushes the same detail page type. Only the DisplayMode
            // argument differs.
            var page = new HomeSatusPageQXMJ3(HomeSatusPageQXMJ3.DisplayMode.Adjust, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        /// <summary>
        /// [充電]ボタンタップ
        /// </summary>
        private void ChargeButton_Clicked(object sender, EventArgs e)
        {
            var page = new HomeSatusPageQXMJ3(HomeSatusPageQXMJ3.DisplayMode.Charge, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }


        /// <summary>
        /// [アップデート]ボタンタップ
        /// </summary>
        private void UpdateButton_Clicked(object sender, EventArgs e)
        {
            var page = new HomeSatusPageQXMJ3(HomeSatusPageQXMJ3.DisplayMode.Update, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        #region アニメーション

        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            // On appearance it adds a fade of the watch menu and a saturation pass. On
            // disappearance it adds a fade-out of the card's own views.
            Log.Debug("", "HomeStatusCard.InitTransitionAnimations({0}, {1})", willAppear, aAnimate);
            base.InitTransitionAnimations(willAppear, aAnimate);

            var elements = new View[] {
                mAdjustButton,
                mCorrectionLabel,
                mAdjustDateLabel,
                mAdjustTimeLabel,
                mAdjustmentGraph,
                mChargeButton,
                mChargedBatteryMeter,
                mUpdateButton,
                mUpdateVersionLabel,
            };

            if (willAppear)
            {
                var watchView = CardNavigation.WatchView;
                var aLeft = new CardAnimation(
                    0, 1, (v) => watchView.FadeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop, v));
                AddPageCardAnimation(aLeft);

                // Because the element is null, v is ignored, and every frame reapplies the
                // mode-based opacity caps.
                var aRight = new CardAnimation(0, 1, (v) => { SaturateCardItemElement(null, v); });
                AddPageCardAnimation(aRight);
            }
            else
            {
                var aLeft = new CardAnimation(0, 1, (v) =>
                {
                    foreach (var e in elements)
                    {
                        // The opacity can only fall here, never rise. A text dimmed to 0.25, for
                        // example, keeps 0.25 until v drops below that value.
                        e.Opacity = Math.Min(v, e.Opacity);
                    }
                }, 1, 0);
                AddPageCardAnimation(aLeft);
            }
        }

        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            // When the card has appeared, it sets the status menu mode, the world city and the
            // final opacities.
            Log.Debug("", "HomeStatusCard.OnTransitionAnimationFinished({0})", willAppear);
            base.OnTransitionAnimationFinished(willAppear);

            if (willAppear)
            {
                var wv = CardNavigation.WatchView;
                wv.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);

                // カードアニメーション完了時にワールドタイムを設定
                if (Watch is ConnectingWatch)
                {
                    mDisplayMode = DisplayMode.Connected;
                    wv.AdjustWorldCity(((ConnectingWatch)Watch).WTCity);
                }
                else if (Watch is RegisteredWatch)
                {
                    mDisplayMode = DisplayMode.Unconnect;
                    wv.AdjustWorldCity(((RegisteredWatch)Watch).WTCity);
                }
                SaturateCardItemElement(null, 1);
            }
        }

        internal void PrepareConnectedAnimation(Animation aAnimation, double aDuration)
        {
            // Builds a timeline whose fractions come from times divided by aDuration. With
            // aDuration 3000, for example, the watch fades over 0–0.53 and moves over 0.57–0.87.
            // Every view starts hidden.
            Log.Debug("", "HomeStatusCard.PrepareConnectedAnimation(aAnimation, {0})", aDuration);
            var watchView = CardNavigation.WatchView;
            watchView.Opacity = 0;
            foreach (var e in Elements)
            {
                e.View.Opacity = 0;
            }

            aAnimation.Add(0 / aDuration, 1600 / aDuration, new Animation(
                (o) => watchView.Opacity = o, 0, 1, Easing.Linear,
                () => watchView.Opacity = 1));
            // The offset is measured on the first tick rather than in advance, so it uses the
            // watch's position at the moment the move starts.
            bool isWatchAnimCalculated = false;
            double watchDx = 0;
            double watchDy = 0;
            aAnimation.Add(1700 / aDuration, 2600 / aDuration, new Animation(
                (p) =>
                {
                    if (!isWatchAnimCalculated)
                    {
                        isWatchAnimCalculated = true;
                        watchDx = WatchBounds.X - watchView.X;
                        watchDy = WatchBounds.Y - watchView.Y;
                    }

                    watchView.TranslationX = watchDx * p;
                    watchView.TranslationY = watchDy * p;
                }, 0, 1, Easing.CubicInOut,
                () =>
                {
                    // At the end, the final position becomes real layout bounds and the
                    // translation is cleared, so the watch no longer depends on the transform.
                    AbsoluteLayout.SetLayoutBounds(watchView, WatchBounds);
                    watchView.TranslationX = 0;
                    watchView.TranslationY = 0;
                }));

            // The sweep value runs from 0 to twice the contents height. Each element fades in with
            // (y − its top) / maxY once y passes its top.
            var maxY = mOwner.Navigation.ContentsArea.Height;
            // For scrolling canvas
            aAnimation.Add(1700 / aDuration, 2600 / aDuration, new Animation(
                (y) =>
                {
                    foreach (var e in Elements)
                    {
                        var ey = e.Bounds.Y;
                        if (y >= ey)
                        {
                            // For example, with maxY 600 and an element top at 100, a y of 400
                            // gives opacity 0.5, capped by SaturateCardItemElement.
                            var o = (y - ey) / maxY;
                            // fade in elements
                            SaturateCardItemElement(e, o);
                        }
                    }
                }, 0, maxY * 2, Easing.Linear, () =>
                {
                    // At the end the null element makes every view settle at its cap, whatever the
                    // sweep reached.
                    SaturateCardItemElement(null, 0);
                }));
            // For smooth animation
            aAnimation.Add(0 / aDuration, 1500 / aDuration, new Animation(
                (t) => { }, 0, 1, Easing.Linear, () =>
                {
                    mAdjustmentGraph.Clear();
                    mAdjustmentGraph.StartAnimation();
                    mChargedBatteryMeter.StartAnimation();
                }));
        }

        public void OnAppearingAnimationAborted()
        {
            // Puts the watch where the completed animation would have left it, then runs the same
            // finishing steps as a normal appearance.
            var wv = CardNavigation.WatchView;
            wv.Opacity = 1;
            AbsoluteLayout.SetLayoutBounds(wv, WatchBounds);
            CardNavigation.UpdateWatchPosition();
            OnTransitionAnimationFinished(true);
        }

        /// <summary>
        /// Sets element opacity under a cap. Buttons are capped at 1. Texts and the meter are
        /// capped at 1 when Connected and at 0.25 otherwise. The graph is capped at 1 when
        /// Connected and at 0.5 otherwise.
        /// </summary>
        internal void SaturateCardItemElement(CardItemElement aElement, double aOpacity)
        {
            var alwaysVisibleTexts = new View[] {
                mCorrectionLabel,
                mAdjustDateLabel,
                mAdjustTimeLabel,
                mChargedBatteryMeter,
                mUpdateVersionLabel,
            };
            var normalOpacity = mDisplayMode == DisplayMode.Connected ? 1 : 0.25;
            if (aElement != null)
            {
                // Any view not in alwaysVisibleTexts, meaning the three buttons and the graph,
                // starts with a cap of 1.
                var elementOpacity = Array.IndexOf(alwaysVisibleTexts, aElement.View) < 0 ? 1 : normalOpacity;
                if (aElement.View == mAdjustmentGraph)
                {
                    elementOpacity = mDisplayMode == DisplayMode.Connected ? 1 : 0.5;
                }
                // With a single element the smaller of its cap and aOpacity wins. For example, a
                // text in Unconnect mode with aOpacity 0.6 gets 0.25.
                var targetOpacity = Math.Min(elementOpacity, aOpacity);
                aElement.View.Opacity = targetOpacity;
            }
            else
            {
                // With no element, every view is set straight to its cap and aOpacity is not used.
                foreach (var e in Elements)
                {
                    var elementOpacity = Array.IndexOf(alwaysVisibleTexts, e.View) < 0 ? 1 : normalOpacity;
                    if (e.View == mAdjustmentGraph)
                    {
                        elementOpacity = mDisplayMode == DisplayMode.Connected ? 1 : 0.5;
                    }
                    e.View.Opacity = elementOpacity;
                }
            }
        }
        #endregion
    }
}
