/*
 * Builds and drives a home-screen status card that shows the watch's last time correction, a
 * 30-period adjustment graph, a battery meter that is made visible only while connected, and the
 * latest update version, each under a button that pushes a detail page. A display mode is derived
 * from the type of watch the owner page currently returns, refreshed on appearing and after
 * transitions, and switched by BLE connection events. That mode caps each element's opacity
 * through SaturateCardItemElement and decides whether the battery meter is shown. The flags
 * mPageTransition, mIsNeedGraphData and mIsNeedAnimation carry state from the constructor and
 * connection events into OnAppearingStarted and OnAppearingFinished, which load graph data and
 * start or skip the graph and meter animations. LayoutContents positions the elements by stacking
 * them down from a fixed top offset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using Xamarin.Forms;

using AdobeAnalytics;
using SyraZo;
using DORDARIO_UI_Kit;
using static SyraZo.Native.ConnectionState;
using static SyraZo.Native.ConnectionStateUpdateEventArgs;
using static SyraZo.WatchConstants;
using static DORDARIO_UI_Kit.DordarioGraphView;
using static EvtaBex.HomeSatusPageQXMJ6;
using static EvtaBex.Resx.AppResources;
using static EvtaBex.WatchView;

namespace EvtaBex
{
    /// <summary>
    /// RENLELOR+ ホーム画面－ステータスカード
    /// </summary>
    internal class HomeStatusCardQXMJ6 : CardItemQXMJ6
    {
        /// <summary>
        /// Subscribers get the battery animation handler type; the card's own meter fade is driven
        /// instead by the owner page's event of the same name, through HomePage_OnBatteryAnimation.
        /// </summary>
        public event BatteryIndicatorView.OnBatteryAnimationHandler OnBatteryAnimation;

        /// <summary>
        /// カード・スワイプアニメーションの時間
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;

        /// <summary>
        /// 画面切換＆表示アニメーションの時間
        /// </summary>
        internal const uint PAGE_SHOW_ANIM_DURATION = 400;

        /// <summary>
        /// 画面切換＆非表示アニメーションの時間
        /// </summary>
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        /// <summary>
        /// 親画面
        /// </summary>
        private readonly HomePageQXMJ6 mOwner;

        /// <summary>
        /// 縦長画面（16:9）かどうか
        /// </summary>
        private readonly bool mOblong;

        /// <summary>
        /// 端末画面.
        /// </summary>
        public override CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// 親画面から時計を取得
        /// 時計自身は親画面の時計を変わる可能がありますので、保存しません。
        /// </summary>
        private SyraZo.IWatch Watch
        {
            // The watch is fetched from the owner on every access rather than cached, so a watch
            // swapped on the owner page is picked up by the next call.
            get
            {
                // Without an owner the property yields null, and the mode checks below then fall
                // through to DisplayMode.Another.
                if(mOwner != null)
                {
                    return mOwner.GetWatch();
                }
                return null;
            }
        }

        /// <summary>
        /// 日時表示用の書式
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        /// <summary>
        /// ホーム画面の実装条件
        /// </summary>
        private enum DisplayMode
        {
            /// <summary> 接続状態</summary>
            Connected,
            /// <summary> 未接続状態（ペアリング済み＆RENLELOR＋）</summary>
            Unconnect,
            /// <summary> 複数RENLELOR＋時</summary>
            Another,
        }
        /// <summary> 表示状態 </summary>
        private volatile DisplayMode mDisplayMode;

        /// <summary> BLEManager </summary>
        private readonly SyraZo.BLEManager mBLEManager = SyraZo.BLEManager.Instance;

        /// <summary> 表示用data </summary>
        private readonly SyraZo.StatusData mModel = SyraZo.StatusData.Instance;

        /// <summary> ページ遷移直後のアニメーション制御. </summary>
        private bool mPageTransition;
        /// <summary> グラフ更新が必要であるどうかのフラグ. </summary>
        private bool mIsNeedGraphData;
        /// <summary> アニメーションの初期化必要性. </summary>
        private bool mIsNeedAnimation;

        // ラベル
        /// <summary> 内蔵時計の調整次ボタン. </summary>
        private HomeButtonWithChevron mAdjustButton;
        /// <summary> 「修正時刻」キャプチャ. </summary>
        private DordarioLabel mCorrectionLabel;
        /// <summary> 内蔵時計の調整日表示. </summary>
        private DordarioLabel mAdjustDateLabel;
        /// <summary> 内蔵時計の調整時刻表示. </summary>
        private DordarioLabel mAdjustTimeLabel;
        /// <summary> 内蔵時計の進み遅れデータを表示するグラフ. </summary>
        private DordarioHomeStatusGraphView mAdjustmentGraph;

        /// <summary> 充電状態ボタン. </summary>
        private HomeButtonWithChevron mChargeButton;
        /// <summary> 全充電状態を表示するバッテリー. </summary>
        private DordarioBatteryMeter mChargedBatteryMeter;

        /// <summary> アップデート実施ボタン. </summary>
        private HomeButtonWithChevron mUpdateButton;
        /// <summary> 実施時Ver.表示. </summary>
        private DordarioLabel mUpdateVersionLabel;

        /// <summary> 初回起動時のフラグ. </summary>
        bool mIsFirstTime = true;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public HomeStatusCardQXMJ6(HomePage aOwner)
        {
            // The title comes from the statically imported resource string, and the three
            // durations (600, 400 and 300 ms) are handed to the base card for its swipe, show and
            // hide animations.
            TabTitle = status;
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // Connection updates switch mDisplayMode and the graph reload flag; the handler is
            // removed again in DisposeItem and, as a fallback, in the finalizer.
            mBLEManager.OnConnectionStateUpdated += OnConnectionStateUpdated;

            // The cast uses "as", but the next line dereferences mOwner, so the page passed in
            // must actually be a HomePageQXMJ6.
            mOwner = aOwner as HomePageQXMJ6;
            // The owner's battery animation event sets the meter's opacity directly.
            mOwner.OnBatteryAnimation += HomePage_OnBatteryAnimation;
            // The 16:9 flag adds extra vertical spacing in LayoutContents (176 instead of 150, 40
            // instead of 20) and is passed on to the detail pages.
            mOblong = (App.ScreenType == App.AppScreenType.ScreenType16_9);

            // Mode is chosen by the watch's runtime type: a ConnectingWatch is tested first and
            // gives Connected, a RegisteredWatch gives Unconnect, and anything else, null
            // included, gives Another.
            if(Watch is SyraZo.ConnectingWatch)
            {
                // 接続状態
                mDisplayMode = DisplayMode.Connected;
            }
            else if(Watch is SyraZo.RegisteredWatch)
            {
                // ペアリングの表示（ペアリング済み＆RENLELOR＋）
                mDisplayMode = DisplayMode.Unconnect;
            }
            else
            {
                // 複数RENLELOR＋
                mDisplayMode = DisplayMode.Another;
            }

            // コンテンツを追加する
            InitContent();

            // Both flags are raised after the views exist, so the first OnAppearingStarted with a
            // page transition loads graph data and the first appearance starts the graph and meter
            // animations.
            mIsNeedGraphData = true;
            mIsNeedAnimation = true;
        }
        /// <summary>
        /// Removing a handler that is not attached is a no-op for a standard event, so this is
        /// harmless after DisposeItem has already unsubscribed.
        /// </summary>
        ~HomeStatusCardQXMJ6()
        {
            mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;
        }

        /// <summary>
        /// カードの表示開始処理
        /// </summary>
        /// <remarks>BaseStyle=AnimAndListener、ニードルは時計の通りで動く</remarks>
        /// <param name="isPageTransition">IsPageTransition.</param>
        public override void OnAppearingStarted(bool isPageTransition)
        {
            // The mode is recomputed here as well as in the constructor, because the owner's watch
            // can change between appearances.
            Log.Debug("", "HomeStatusCard.OnAppearingStarted({0})", isPageTransition);
            base.OnAppearingStarted(isPageTransition);

            // The flag is OR-ed rather than assigned, so a page transition seen by an earlier call
            // stays pending until OnAppearingFinished consumes it.
            mPageTransition |= isPageTransition;
            if (Watch is SyraZo.ConnectingWatch)
            {
                // 接続状態
                mDisplayMode = DisplayMode.Connected;
            }
            else if (Watch is SyraZo.RegisteredWatch)
            {
                // ペアリングの表示（ペアリング済み＆RENLELOR＋）
                mDisplayMode = DisplayMode.Unconnect;
            }
            else
            {
                // 複数RENLELOR＋
                mDisplayMode = DisplayMode.Another;
            }

            // データ取得
            DateTime adjDt = mModel.LastAdjustDate(Watch.Identifier);
            // DateTime.MinValue is treated as "no correction recorded"; the date and time labels
            // then keep their previous text, which is a single space when the card has just been
            // built.
            if (adjDt != DateTime.MinValue)
            {
                // In Another mode there is no city to convert with, so the labels are left
                // unchanged.
                if (mDisplayMode == DisplayMode.Connected ||
                    mDisplayMode == DisplayMode.Unconnect)
                {
                    // 接続と未接続状態なら
                    City city = (mDisplayMode == DisplayMode.Connected) ?
                            ((SyraZo.ConnectingWatch)Watch).HTCity : ((SyraZo.RegisteredWatch)Watch).HTCity;
                    // The city's TimeZone value is added as minutes; for example a stored 02:00
                    // with a TimeZone of 540 is displayed as 11:00.
                    adjDt = adjDt.AddMinutes(city.CityTimeInfo.TimeZone);

                    // The en-US culture is passed so that month names and other culture-dependent
                    // parts of the imported mmm_dd and hh_mm formats do not follow the device's
                    // culture.
                    mAdjustDateLabel.Text = adjDt.ToString(mmm_dd, CULTUREINFO_US);
                    mAdjustTimeLabel.Text = adjDt.ToString(hh_mm, CULTUREINFO_US);
                }
            }

            // On a page transition the watch view is switched to the status menu mode and moved to
            // the watch's default city; clearing mIsNeedAnimation here makes the animation block
            // at the end of this method draw only the graph frame.
            if (mPageTransition)
            {
                WatchView watchView = CardNavigation.WatchView;
                // Another mode keeps the menu mode change but gets no city adjustment, and its
                // mIsNeedAnimation flag is left as it was.
                watchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);
                if (mDisplayMode == DisplayMode.Connected)
                {
                    // 接続状態に時計はディフォルトの位置（都市２）

                    watchView.AdjustWorldCity(((SyraZo.ConnectingWatch)Watch).WTCity);
                    // In Connected mode the graph and battery meter animations are reset as well,
                    // which the Unconnect branch does not do.
                    mIsNeedAnimation = false;
                    // ステータス画面が動かない不具合を対応
                    // グラフ
                    mAdjustmentGraph.ResetAnimation();

                    // 充電アニメーション
                    mChargedBatteryMeter.ResetAnimation();
                }
                else if (mDisplayMode == DisplayMode.Unconnect)
                {
                    // 未接続状態に時計はディフォルトの位置（都市１）
                    watchView.AdjustWorldCity(((SyraZo.RegisteredWatch)Watch).WTCity);
                    mIsNeedAnimation = false;
                }
            }

            // 充電状態
            if (mDisplayMode == DisplayMode.Connected)
            {
                // The meter is shown only in Connected mode; in Unconnect and Another modes it is
                // hidden.
                mChargedBatteryMeter.IsVisible = true;
            }
            else
            {
                mChargedBatteryMeter.IsVisible = false;
            }

            // Graph data is rebuilt only when a page transition coincides with a pending reload
            // request, set by the constructor or by a Connected event; the flag is cleared first
            // so later appearances reuse the loaded data.
            if (mPageTransition && mIsNeedGraphData)
            {
                mIsNeedGraphData = false;

                // グラフの更新
                DateTime currentDateTime;
                // The graph is anchored to the watch's own city time when a watch of a known type
                // exists, and to the device's local time in Another mode.
                switch (mDisplayMode)
                {
                    case DisplayMode.Connected:
                        currentDateTime = ((SyraZo.ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    case DisplayMode.Unconnect:
                        currentDateTime = ((SyraZo.RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    default:
                        currentDateTime = DateTime.Now;
                        break;
                }

                // The edge points, the vertical labels and the total count are all computed for
                // the same Period30 window and the same end time, so the three values handed to
                // the graph stay consistent with one another.
                List<double> lineData = new List<double>();
                HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, lineData, GraphState.Period30, currentDateTime);

                List<string> vLabel = new List<string>();
                HomeStatusUtils.CreateVerticalLabelStrings(Watch.Identifier, vLabel, GraphState.Period30, currentDateTime);

                int totalCount = HomeStatusUtils.StatusCount(Watch.Identifier, GraphState.Period30, currentDateTime);
                mAdjustmentGraph.TotalDataCount = totalCount;
                mAdjustmentGraph.GraphData = lineData;
                mAdjustmentGraph.VerticalPeriodLabelText = vLabel;

                // バッテリーの更新
                if (mDisplayMode == DisplayMode.Connected)
                {
                    // In Connected mode the meter level is refreshed together with the graph,
                    // mapped through CreateBatteryLevel4Mini.
                    BatteryLevel battery = ((SyraZo.ConnectingWatch)Watch).BatteryLevel;
                    mChargedBatteryMeter.BatteryLevel = HomeStatusUtils.CreateBatteryLevel4Mini(battery);
                }

                // The graph is cleared after its new data has been assigned, before the animation
                // block below either starts it or draws its frame.
                mAdjustmentGraph.Clear();
            }

            // Analytics state is tracked once per card instance, on its first appearance; outside
            // Connected mode the dictionary stays null, so the state is sent without context data.
            if (mIsFirstTime)
            {
                AdobeMobileAnalytics drv = AdobeMobileAnalytics.Instance;
                Dictionary<string, string> dic = null;
                if(mDisplayMode == DisplayMode.Connected)
                {
                    // Context data is collected only when connected, because the battery level and
                    // the watch's city time are read from the ConnectingWatch.
                    dic = new Dictionary<string, string>();

                    List<double> lineData = new List<double>();
                    DateTime currentDateTime;
                    switch (mDisplayMode)
                    {
                        case DisplayMode.Connected:
                            currentDateTime = ((SyraZo.ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        case DisplayMode.Unconnect:
                            currentDateTime = ((SyraZo.RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        default:
                            currentDateTime = DateTime.Now;
                            break;
                    }

                    HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, lineData, GraphState.Period30, currentDateTime);
                    // The first graph point is reported, so CreateGraphEdgePoint must have added
                    // at least one value to lineData.
                    dic.Add("self_adjust", lineData[0].ToString());

                    BatteryLevel battery = ((SyraZo.ConnectingWatch)Watch).BatteryLevel;
                    dic.Add("battery_info", HomeStatusUtils.CreateBatteryLevel4Mini(battery).ToString());

                    List<SyraZo.SelfUpdateStatus> list = mModel.SelfUpdateStatusList(Watch.Identifier);
                    // When no self-update record exists, an empty version string is reported.
                    string version = "";
                    if (list.Count > 0)
                    {
                        version = list[0].Version;
                    }

                    dic.Add("self_update", version);
                }
                drv.TrackState(AdobeTrackState.HomeStatus, dic);
                // Setting the flag to false after tracking means that later appearances skip
                // analytics even if the display mode changes.
                mIsFirstTime = false;
            }

            // ポインタ・アニメーションの準備
            if (mIsNeedAnimation)
            {
                // The flag is cleared before the animations start so they run only once per
                // request; it remains set only when no page transition in Connected or Unconnect
                // mode consumed it above, such as on the first appearance reached by swiping.
                mIsNeedAnimation = false;
                mAdjustmentGraph.Clear();
                mAdjustmentGraph.StartAnimation();
                // ステータス画面が動かない不具合を対応
                mChargedBatteryMeter.StartAnimation();
                Log.Debug("", "HomeStatusCard.OnAppearingStarted() : called mAdjustmentGraph.StartAnimation()");
            }
            else
            {
                // ページ下部の特殊アニメーション、もしくはスクロールイン中
                mAdjustmentGraph.DrawGraphFrame();
            }
        }

        /// <summary>
        /// カードの表示終了処理
        /// </summary>
        /// <remarks>BaseStyle=AnimAndListener、ニードルは時計の通りで動く</remarks>
        public override void OnAppearingFinished()
        {
            // Pending page-transition work is finished here, at the end of the appearing
            // animation.
            Log.Debug("", "HomeStatusCard.OnAppearingFinished() : mPageTransition={0}, mIsNeedAnimation={1}", mPageTransition, mIsNeedAnimation);
            base.OnAppearingFinished();

            if (mPageTransition)
            {
                // Clearing the flag ends the current transition, so the next OnAppearingStarted
                // needs its own transition before graph data is reloaded.
                mPageTransition = false;

                // 今、データが変わる可能がありますので、アニメーション終わる時に、再更新
                List<SyraZo.SelfUpdateStatus> list = mModel.SelfUpdateStatusList(Watch.Identifier);
                // If the list is empty the version label keeps its previous text; it has none
                // right after InitContent.
                if (list.Count > 0)
                {
                    mUpdateVersionLabel.Text = list[0].Version;
                }

                // Anything that still sets mIsNeedAnimation at this point gets both animations
                // started now; otherwise only the static graph frame is redrawn.
                if (mIsNeedAnimation)
                {
                    mIsNeedAnimation = false;
                    // クラシック・カードのグラフアニメーション
                    mAdjustmentGraph.StartAnimation();

                    // ステータス画面が動かない不具合を対応
                    mChargedBatteryMeter.StartAnimation();
                    Log.Debug("", "HomeStatusCard.OnAppearingFinished() : called mAdjustmentGraph.StartAnimation()");
                }
                else
                {
                    // ページ下部の特殊アニメーション、もしくはスクロールイン中
                    mAdjustmentGraph.DrawGraphFrame();
                }
            }
        }

        /// <summary>
        /// カードの非表示開始処理
        /// </summary>
        /// <param name="isPageTransition">IsPageTransition.</param>
        public override void OnDisappearingStarted(bool isPageTransition)
        {
            Log.Debug("", "HomeStatusCard.OnDisappearingStarted()");
            // The graph is cleared only when the card leaves through a page transition, and this
            // happens before the base class runs its own handling.
            if (isPageTransition)
            {
                mAdjustmentGraph.Clear();
            }
            base.OnDisappearingStarted(isPageTransition);
        }

        /// <summary>
        /// カードの廃棄
        /// </summary>
        protected override void DisposeItem()
        {
            Log.Debug("", "HomeStatusCard.DisposeItem()");
            // Each button's click handler is detached before the reference is dropped, and the
            // owner and BLE subscriptions are removed below, so a disposed card stops receiving
            // events whose handlers would reach the nulled views.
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

        // コンテンツ
        private void InitContent()
        {
            Log.Debug("", "HomeStatusCard.InitContent()");
            // Each view is wrapped in a CardItemElement and added to Elements in a fixed order
            // that SetElementVisibilities, PrepareConnectedAnimation and the null branch of
            // SaturateCardItemElement all iterate over; only the graph is marked IsBehindWatch.
            IDordarioTheme theme = App.Model.AppTheme();

            // 内蔵時計の調整次ボタン

            mAdjustButton = new HomeButtonWithChevron(self_adjust)
            {
                AutomationId = "ATButton_Adjust"
            };
            // The three buttons share one pattern: the text resource is passed in, and a click
            // handler pushes a detail page in the matching mode.
            mAdjustButton.Clicked += AdjustButton_Clicked;
            var item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustButton,
            };
            Elements.Add(item);

            // 「修正時刻」キャプチャ
            mCorrectionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustCorrection",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12.0,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = latest_correction,
            };
            // Variable item is reused for every element, and each new CardItemElement is added
            // before the variable is reassigned.
            item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mCorrectionLabel,
            };
            Elements.Add(item);

            // 内蔵時計の調整日表示
            mAdjustDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18.0,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " ",
            };
            // The date and time labels start with a single space as text until OnAppearingStarted
            // fills them from the last correction.
            item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustDateLabel,
            };
            Elements.Add(item);

            // 内蔵時計の調整時刻表示
            mAdjustTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustTime",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12.0,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " ",
            };
            item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustTimeLabel,
            };
            Elements.Add(item);


            // 内蔵時計の進み遅れデータを表示するグラフ
            mAdjustmentGraph = new DordarioHomeStatusGraphView
            {
                State = GraphState.Period30,
                GraphFrame = "cmn_status_graphline",
                GraphMask = "cmn_status_graphmusk",
                GraphTodayPoint = "cmn_graph_point_white",
                InputTransparent = true
            };
            // The graph is built for the same Period30 state that OnAppearingStarted uses for its
            // data, draws with the named frame, mask and point images, and is input-transparent so
            // touches reach whatever lies beneath it.
            item = new CardItemElement
            {
                IsBehindWatch = true,
                View = mAdjustmentGraph,
            };
            Elements.Add(item);

            // 充電状態ボタン
            mChargeButton = new HomeButtonWithChevron(self_charge)
            {
                AutomationId = "ATButton_Charge",
            };
            mChargeButton.Clicked += ChargeButton_Clicked;
            item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mChargeButton,
            };
            Elements.Add(item);

            // バッテリー状態
            mChargedBatteryMeter = new DordarioBatteryMeter()
            {
                AutomationId = "ATLabel_ChargeLevel",
                State = DordarioBatteryMeter.MetterState.Full
            };
            // The meter starts in the Full state; its level is set in OnAppearingStarted only
            // while connected.
            item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mChargedBatteryMeter,
            };
            Elements.Add(item);

            // アップデート実施ボタン
            mUpdateButton = new HomeButtonWithChevron(self_update)
            {
                AutomationId = "ATButton_Update"
            };
            mUpdateButton.Clicked += UpdateButton_Clicked;
            item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mUpdateButton,
            };
            Elements.Add(item);

            // 実施時Ver.表示
            mUpdateVersionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_UpdateDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12.0,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
            };
            // The version label gets no initial text; OnAppearingFinished fills it from the first
            // self-update record.
            item = new CardItemElement
            {
                IsBehindWatch = false,
                View = mUpdateVersionLabel,
            };
            Elements.Add(item);
        }

        /// <summary>
        /// カードをリセットして必要最低限のビューを表示
        /// </summary>
        /// <param name="isVisible">「true」なら表示、「false」なら非表示.</param>
        /// <param name="isPageTransition">Is page transition.</param>
        public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
            // Elements without a view are skipped, and the rest are shown or hidden together apart
            // from the two special cases below.
            foreach (var item in Elements)
            {
                if (item.View != null)
                {
                    View childView = item.View;
                    // When the card is being shown the meter follows the display mode rather than
                    // isVisible; when it is being hidden it falls through to the plain branch and
                    // is hidden.
                    if (childView == mChargedBatteryMeter && isVisible)
                    {
                        // 未接続状態で、「Visible=True」にしない
                        childView.IsVisible = (mDisplayMode == DisplayMode.Connected);
                    }
                    else if (childView == mAdjustmentGraph)
                    {
                        // アニメーションのため、２回呼び出す
                        childView.IsVisible = !isVisible;
                        // A bindable property raises change notification only when its value
                        // actually changes, so setting the opposite value first makes sure the
                        // graph sees a change even when it already had the target visibility.
                        childView.IsVisible = isVisible;
                    }
                    else
                    {
                        childView.IsVisible = isVisible;
                    }
                }
            }
        }

        /// <summary>
        /// ビューの配置
        /// </summary>
        /// <param name="parentWidth">Parent width.</param>
        /// <param name="parentHeight">Parent height.</param>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug("", "HomeStatusCard.LayoutContents({0}, {1})", parentWidth, parentHeight);

            // The dependency service supplies per-platform label heights and font descents, which
            // drive the vertical stacking below.
            IDependencyUtils dependencyUtils = DependencyService.Get<IDependencyUtils>();
            // 事前計算
            base.LayoutContents(parentWidth, parentHeight);

            // world l2のx
            double leftX = parentWidth - 133.0;

            // PCカードの外で、都市２の位置
            double watchW = CardNavigation.WATCH_WIDTH;
            double watchH = CardNavigation.WATCH_HEIGHT;
            // The watch is centred on x = 35 and at 47% of the parent height; with a watch width
            // of 200 its left edge is at -65, so part of it sits beyond the card's left side.
            double watchX = 35.0 - watchW / 2;
            double watchY = parentHeight * 0.47 - watchH / 2;
            // WatchBounds is the target that PrepareConnectedAnimation moves the watch to and that
            // OnAppearingAnimationAborted snaps it to.
            WatchBounds = new Rectangle(watchX, watchY, watchW, watchH);

            double topY = 82.0;

            // Each button is shifted by its TargetOffset so that its text, not its hit area, lines
            // up with leftX and topY.
            FindElement(mAdjustButton).Bounds = new Rectangle(leftX - mAdjustButton.TargetOffsetX,
                                                              topY - mAdjustButton.TargetOffsetY,
                                                              AbsoluteLayout.AutoSize,
                                                              AbsoluteLayout.AutoSize);

            // Each step moves down by the previous item's text height minus its descent plus a
            // gap; for example TextHeight 20 and TextDecent 4 give 82 + 20 - 4 + 17 = 115.
            topY += mAdjustButton.TextHeight - mAdjustButton.TextDecent + 17.0;
            FindElement(mCorrectionLabel).Bounds = new Rectangle(leftX,
                                                                 topY,
                                                                 AbsoluteLayout.AutoSize,
                                                                 AbsoluteLayout.AutoSize);

            double labelH = dependencyUtils.GetHeight2(mCorrectionLabel);
            double descent = dependencyUtils.GetFontMetricsDescent(mCorrectionLabel.DesignFont, mCorrectionLabel.FontSize);

            // The gaps below the caption and below the date label are 9 and 7 units.
            topY += labelH - descent + 9.0;
            FindElement(mAdjustDateLabel).Bounds = new Rectangle(leftX,
                                                                 topY,
                                                                 AbsoluteLayout.AutoSize,
                                                                 AbsoluteLayout.AutoSize);
            labelH = dependencyUtils.GetHeight2(mAdjustDateLabel);
            descent = dependencyUtils.GetFontMetricsDescent(mAdjustDateLabel.DesignFont, mAdjustDateLabel.FontSize);

            topY += labelH - descent + 7.0;
            FindElement(mAdjustTimeLabel).Bounds = new Rectangle(leftX,
                                                                 topY,
                                                                 AbsoluteLayout.AutoSize,
                                                                 AbsoluteLayout.AutoSize);

            double x2 = parentWidth - 235.0 - 15.0;
            // Here descent still holds the date label's value from the earlier measurement,
            // because the time label is measured only afterwards; the graph's height is fixed at
            // 166 and its width is automatic.
            double y2 = 82.0 + mAdjustButton.TextHeight - mAdjustButton.TextDecent + 60.0 - (27.0 - descent + 7.0);
            FindElement(mAdjustmentGraph).Bounds = new Rectangle(x2,
                                                                 y2,
                                                                 AbsoluteLayout.AutoSize,
                                                                 166.0);

            labelH = dependencyUtils.GetHeight2(mAdjustTimeLabel);
            descent = dependencyUtils.GetFontMetricsDescent(mAdjustTimeLabel.DesignFont, mAdjustTimeLabel.FontSize);

            // The 16:9 layout leaves 176 units of space under the time label instead of 150, which
            // moves the whole charge section further down.
            topY += labelH - descent + (mOblong ? 176.0 : 150.0);
            // second item
            FindElement(mChargeButton).Bounds = new Rectangle(leftX - mChargeButton.TargetOffsetX,
                                                                            topY - mChargeButton.TargetOffsetY,
                                                                            AbsoluteLayout.AutoSize,
                                                                            AbsoluteLayout.AutoSize);
            topY += mChargeButton.TextHeight - mChargeButton.TextDecent + 17.0;
            FindElement(mChargedBatteryMeter).Bounds = new Rectangle(leftX,
                                                                   topY,
                                                                   AbsoluteLayout.AutoSize,
                                                                   AbsoluteLayout.AutoSize);
            // third item
            topY += mChargedBatteryMeter.HeightRequest + (mOblong ? 40.0 : 20.0);

            // Before this, topY was advanced past the meter by its HeightRequest plus 40 units on
            // 16:9 screens or 20 otherwise.
            FindElement(mUpdateButton).Bounds = new Rectangle(leftX - mUpdateButton.TargetOffsetX,
                                                              topY - mUpdateButton.TargetOffsetY,
                                                              AbsoluteLayout.AutoSize,
                                                              AbsoluteLayout.AutoSize);

            topY += mUpdateButton.TextHeight - mUpdateButton.TextDecent + 17.0;
            // The version label closes the stack, placed 17 units below the update button's text.
            FindElement(mUpdateVersionLabel).Bounds = new Rectangle(leftX,
                                                                 topY,
                                                                 AbsoluteLayout.AutoSize,
                                                                 AbsoluteLayout.AutoSize);
        }

        /// <summary>
        /// Only Disconnected and Connected are handled; any other state leaves the mode and flags
        /// untouched.
        /// </summary>
        private void OnConnectionStateUpdated(object sender, SyraZo.Native.ConnectionStateUpdateEventArgs e)
        {
            Log.Debug("", "HomeSatusPageQXMJ6.OnConnectionStateUpdated({0})", e.ConnectionState);

            if (e.ConnectionState == Disconnected)
            {
                // 未接続状態
                mDisplayMode = DisplayMode.Unconnect;
                // The null check covers events that arrive after DisposeItem has released the
                // meter.
                if (mChargedBatteryMeter != null)
                {
                    // Miniマルの追加ビュー
                    mChargedBatteryMeter.IsVisible = false;
                }
                // ビューを動かすと、未接状態が見られなくなるため、色はセットのみ
                SaturateCardItemElement(null, 0.0);
            }
            else if (e.ConnectionState == Connected)
            {
                // On reconnect only the mode and the graph reload flag change; meter visibility
                // and opacity are restored on the next OnAppearingStarted or transition finish,
                // and the data is reloaded only when the next appearance comes with a page
                // transition.
                mDisplayMode = DisplayMode.Connected;

                mIsNeedGraphData = true;
            }
        }

        /// <summary>
        /// イベントハンドラ。
        /// </summary>
        /// <param name="aValue">opacity。1.0f or 0.0f。</param>
        private void HomePage_OnBatteryAnimation(double aValue)
        {
            // The value is written straight to the meter, bypassing the mode cap that
            // SaturateCardItemElement applies.
            mChargedBatteryMeter.Opacity = aValue;
        }

        /// <summary>
        /// 進み遅れ項目ボタン押下（実施い遷移）
        /// </summary>
        void AdjustButton_Clicked(object sender, EventArgs e)
        {
            // The detail page receives the mode for this button, the 16:9 flag and the watch as
            // read at click time, and it is pushed onto the owner's navigation with a background
            // view.
            HomeSatusPageQXMJ6 page = new HomeSatusPageQXMJ6(HomeSatusPageQXMJ6.DisplayMode.Adjust, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        /// <summary>
        /// 充電状態ボタン押下（実施い遷移）
        /// </summary>
        void ChargeButton_Clicked(object sender, EventArgs e)
        {
            // Same flow as the adjust button, in Charge mode.
            HomeSatusPageQXMJ6 page = new HomeSatusPageQXMJ6(HomeSatusPageQXMJ6.DisplayMode.Charge, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        /// <summary>
        /// アップデート実施ボタン押下（実施い遷移）
        /// </summary>
        void UpdateButton_Clicked(object sender, EventArgs e)
        {
            // Same flow as the adjust button, in Update mode.
            HomeSatusPageQXMJ6 page = new HomeSatusPageQXMJ6(HomeSatusPageQXMJ6.DisplayMode.Update, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        // 画面遷移アニメーション
        // トランジション、状態別処理
        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug("", "HomeStatusCard.InitTransitionAnimations({0}, {1})", willAppear, aAnimate);

            // The base class prepares its transition state first; the animations added here are
            // registered with the page through AddPageCardAnimation.
            base.InitTransitionAnimations(willAppear, aAnimate);
            // The view array is captured by the disappearing lambda when this method runs, so
            // later nulling of the fields does not change which views it fades.
            View[] views = new View[]
            {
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
                // ステータス画面が動かない不具合を対応
                WatchView watchView = CardNavigation.WatchView;
                // While appearing, one animation fades the watch view into the status menu mode as
                // v goes from 0 to 1.
                CardAnimation anim1 = new CardAnimation(0.0, 1.0,
                                       (v) => {
                                           watchView.FadeCasioMenuMode(WatchMode.CasioMenu_StatusTop, v);
                                       });
                AddPageCardAnimation(anim1);
                CardAnimation anim2 = new CardAnimation(0.0, 1.0,
                                       (v) => {
                                           // With a null element each tick applies the per-element
                                           // mode caps, and the progress value v is not used.
                                           SaturateCardItemElement(null, v);
                                       });
                AddPageCardAnimation(anim2);
            }
            else
            {
                CardAnimation anim = new CardAnimation(0.0, 1.0,
                                       (v) => {
                                           foreach (var childView in views)
                                           {
                                               // Taking the minimum means a view can only get
                                               // dimmer during the fade-out; a view already below
                                               // v, for example a capped 0.25 label when v is 0.6,
                                               // stays at 0.25.
                                               childView.Opacity = Math.Min(v, childView.Opacity);
                                           }
                                       },
                                       1.0, 0.0);
                AddPageCardAnimation(anim);
            }
        }

        /// <summary>
        /// 画面遷移アニメーション終了時に、出現／消失のアニメーションを仕込む
        /// </summary>
        /// <param name="willAppear">表示アニメーションの場合は「true」、非表示アニメーションの場合は「false」.</param>
        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug("", "HomeStatusCard.OnTransitionAnimationFinished({0})", willAppear);

            base.OnTransitionAnimationFinished(willAppear);
            // Once the appear transition ends, the menu mode, the display mode and the watch city
            // are set again from the current watch, and the opacity caps are reapplied.
            if (willAppear)
            {
                WatchView watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(WatchMode.CasioMenu_StatusTop);
                // There is no else branch, so in Another mode the previous display mode and watch
                // position are kept.
                if (Watch is SyraZo.ConnectingWatch)
                {
                    // 接続状態
                    mDisplayMode = DisplayMode.Connected;
                    // 接続状態に時計はディフォルトの位置
                    watchView.AdjustWorldCity(((SyraZo.ConnectingWatch)Watch).WTCity);
                }
                else if (Watch is SyraZo.RegisteredWatch)
                {
                    // ペアリングの表示（ペアリング済み＆RENLELOR＋）
                    mDisplayMode = DisplayMode.Unconnect;
                    // 未接続状態に時計はディフォルトの位置
                    watchView.AdjustWorldCity(((SyraZo.RegisteredWatch)Watch).WTCity);
                }
                // ステータス画面が動かない不具合を対応
                SaturateCardItemElement(null, 1.0);
            }
        }

        ///<summary>
        /// 「セットアップ」直後のアニメーション
        ///</summary>
        internal void PrepareConnectedAnimation(Animation aAnimation, double aDuration)
        {
            // Every timing below is a millisecond mark divided by aDuration; aDuration must
            // therefore be at least 2600 for the fractions to stay within the 0–1 range that
            // Animation.Add accepts, and with 3000 the watch fades over 0–0.533 and moves over
            // 0.567–0.867.
            Log.Debug("", "HomeStatusCard.PrepareConnectedAnimation(aAnimation, {0})", aDuration);

            // 0～1600ms 時計がフェードイン
            WatchView watchView = CardNavigation.WatchView;
            // The watch and every element start fully transparent, and the animations below bring
            // them back; item.View is dereferenced directly, as InitContent gives each element a
            // view.
            watchView.Opacity = 0.0;

            foreach (var item in Elements)
            {
                item.View.Opacity = 0.0;
            }
            aAnimation.Add(0.0, 1600.0 / aDuration,
                           new Animation((o) =>
                                         {
                                             watchView.Opacity = o;
                                         },
                                         0.0, 1.0, Easing.Linear, () =>
                                         {
                                             // The completion callback sets the final opacity
                                             // exactly, in case the last tick stops short of 1.0.
                                             watchView.Opacity = 1.0;
                                         }));

            // 1700～2600ms 時計を移動
            bool isWatchAnimCalculated = false;
            double watchDx = 0.0;
            double watchDy = 0.0;
            aAnimation.Add(1700.0 / aDuration, 2600.0 / aDuration,
                           new Animation((p) =>
                                         {
                                             if (!isWatchAnimCalculated)
                                             {
                                                 isWatchAnimCalculated = true;
                                                 watchDx = WatchBounds.X - watchView.X;
                                                 watchDy = WatchBounds.Y - watchView.Y;
                                             }
                                             // The eased progress scales the full offset; for
                                             // example a WatchBounds.X of -65 with the watch at x
                                             // = 87 gives watchDx = -152, and p = 0.5 gives a
                                             // translation of -76.
                                             watchView.TranslationX = watchDx * p;
                                             watchView.TranslationY = watchDy * p;
                                         },
                                         0.0, 1.0, Easing.CubicInOut, () =>
                                         {
                                             // At the end the layout bounds take over from the
                                             // translation, which is reset to zero so the watch
                                             // does not move twice.
                                             AbsoluteLayout.SetLayoutBounds(watchView, WatchBounds);
                                             watchView.TranslationX = 0.0;
                                             watchView.TranslationY = 0.0;
                                         }));

            // 1700～2600ms ステータスカードに「朝日」を表示
            {
                // The sweep value y runs from 0 to twice the content height, so every element,
                // whatever its top Y, reaches full progress before the segment ends.
                double height = mOwner.Navigation.ContentsArea.Height;
                aAnimation.Add(1700.0 / aDuration, 2600.0 / aDuration,
                               new Animation((y) =>
                                             {
                                                 // 複製される前の要素を操作
                                                 foreach (var item in Elements)
                                                 {
                                                     double elementY = item.Bounds.Y;
                                                     if (y >= elementY)
                                                     {
                                                         // An element brightens as the sweep passes its top
                                                         // edge; with a height of 600, an element at Y = 200
                                                         // and y = 500, it gets 0.5, which
                                                         // SaturateCardItemElement then limits to the
                                                         // element's mode cap.
                                                         double o = (y - elementY) / height;

                                                         SaturateCardItemElement(item, o);
                                                     }
                                                 }
                                             },
                                             0.0, height * 2.0, Easing.Linear, () =>
                                             {
                                                 // The finish settles every element at its mode cap,
                                                 // because the opacity argument is not used when the
                                                 // element is null.
                                                 SaturateCardItemElement(null, 0.0);
                                             }));
            }

            // 0～1500ms 経過後、グラフとバッテリーのアニメーションを開始
            {
                // This segment does nothing per tick and serves only as a 1500 ms timer whose
                // completion starts the graph and battery animations.
                aAnimation.Add(0.0 / aDuration, 1500.0 / aDuration,
                               new Animation((t) =>
                                             {
                                                 // 何もせず
                                             },
                                             0.0, 1.0, Easing.Linear, () =>
                                             {
                                                 // ポインタの表示
                                                 mAdjustmentGraph.Clear();
                                                 mAdjustmentGraph.StartAnimation();
                                                 mChargedBatteryMeter.StartAnimation();
                                             })
                              );
            }
        }

        /// <summary>
        /// 表示開始アニメーションの中断
        /// </summary>
        public void OnAppearingAnimationAborted()
        {
            // An interrupted appearing animation is brought to its end state: the watch is made
            // opaque and placed at WatchBounds, the navigation updates its watch position, and the
            // normal appear-finished handling runs.
            WatchView watchView = CardNavigation.WatchView;
            watchView.Opacity = 1.0;
            AbsoluteLayout.SetLayoutBounds(watchView, WatchBounds);
            CardNavigation.UpdateWatchPosition();
            OnTransitionAnimationFinished(true);
        }

        /// <summary>
        /// 指定された要素、全部または個別に、不透明度を設定する
        /// </summary>
        /// <param name="aElement">要素はnullの場合、カードのすべての要素に適用（graph含む）、</param>
        /// <param name="aOpacity">不透明度.</param>
        internal void SaturateCardItemElement(CardItemElement aElement, double aOpacity)
        {
            // 接続状態では1.0、未接続状態では0.25を上限とする要素
            View[] views = new View[]
            {
                mCorrectionLabel,
                mAdjustDateLabel,
                mAdjustTimeLabel,
                mChargedBatteryMeter,
                mUpdateVersionLabel
            };

            // Any mode other than Connected, Unconnect included, lowers the cap for the listed
            // views to 0.25.
            double cardAnimScale = (mDisplayMode == DisplayMode.Connected) ? 1.00 : 0.25;
            if (aElement != null)
            {
                // Views outside the list, which means the three buttons, keep a cap of 1.0; the
                // graph gets its own cap of 1.0 when connected and 0.5 otherwise.
                double elementUpperScale = (Array.IndexOf(views, aElement.View) < 0) ? 1.00 : cardAnimScale;

                if (aElement.View == mAdjustmentGraph)
                {
                    elementUpperScale = (mDisplayMode == DisplayMode.Connected) ? 1.00 : 0.50;
                }
                // For a single element the requested opacity is limited by its cap; for example
                // 0.8 for the date label while unconnected becomes 0.25.
                double alpha = Math.Min(elementUpperScale, aOpacity);
                aElement.View.Opacity = alpha;
            }
            else
            {
                // For all elements, each view is set directly to its cap and the requested opacity
                // is not used, which is why callers pass 0.0 or 1.0 for the same result.
                foreach (var item in Elements)
                {
                    double elementUpperScale = (Array.IndexOf(views, item.View) < 0) ? 1.00 : cardAnimScale;

                    if (item.View == mAdjustmentGraph)
                    {
                        elementUpperScale = (mDisplayMode == DisplayMode.Connected) ? 1.00 : 0.50;
                    }
                    item.View.Opacity = elementUpperScale;
                }
            }
        }
    }
}
