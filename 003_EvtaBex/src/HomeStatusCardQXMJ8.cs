/*
 * Drives a home-screen status card with three sections: the last time adjustment (date, time and
 * an adjustment graph), the watch's charge level, and the newest software version, plus a button
 * for each section that opens HomeSatusPageQXMJ8 in the matching mode. A display mode is worked
 * out from the runtime type of the owner's watch and from BLE connection events, and it decides
 * which views show and how dimmed they are. OnAppearingStarted and OnAppearingFinished share the
 * flags mPageTransition, mIsNeedGraphData and mIsNeedAnimation, so graph data is rebuilt only when
 * needed and the graph and meter animations start once. LayoutContents stacks the views in a
 * right-hand column, using measured text heights.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    /// <summary>
    /// ホーム・ステータスカード.
    /// </summary>
    internal class HomeStatusCardQXMJ8 : CardItemQXMJ8
    {
        /// <summary>
        /// スワイプアニメーションの継続時間.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;

        /// <summary>
        /// このページが表示される際のアニメーションの継続時間.
        /// </summary>
        internal const uint PAGE_SHOW_ANIM_DURATION = 400;

        /// <summary>
        /// このページが非表示になる際のアニメーションの継続時間.
        /// </summary>
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;

        // ------------------------------------------------------------------------
        #region フィールド

        /// <summary> 地域の日時を取得するときのCulture </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        /// <summary>このページを持っているページ</summary>
        private readonly HomePageQXMJ8 mOwner;

        /// <summary>横長ならtrue</summary>
        private readonly bool mOblong;

        /// <summary>BLE接続やアプリのモデル管理。</summary>
        private readonly BLEManager mBLEManager = BLEManager.Instance;

        /// <summary>時刻補正・充電・ソフト更新・のモデル</summary>
        private readonly StatusData mModel = StatusData.Instance;

        /// <summary>現在の表示モード。</summary>
        private volatile DisplayMode mDisplayMode;

        /// <summary>
        /// Set by OR-ing each isPageTransition in OnAppearingStarted and cleared only in
        /// OnAppearingFinished, so a transition seen at any start stays recorded until the matching
        /// finish consumes it.
        /// </summary>
        private bool mPageTransition;

        /// <summary>trueならページ表示アニメーション開始前にグラフデータを入れ直す。</summary>
        private bool mIsNeedGraphData;

        /// <summary>ページ表示時にグラフ・充電量のアニメーションを開始するならtrue。</summary>
        private bool mIsNeedAnimation;

        /// <summary>時刻補正ボタン</summary>
        private HomeButtonWithChevron mAdjustButton;

        /// <summary>直近の時刻補正ラベル</summary>
        private DordarioLabel mCorrectionLabel;

        /// <summary>時刻補正の日付のラベル</summary>
        private DordarioLabel mAdjustDateLabel;

        /// <summary>時刻補正の時刻のラベル</summary>
        private DordarioLabel mAdjustTimeLabel;

        /// <summary>時刻補正グラフ</summary>
        private DordarioHomeStatusGraphView mAdjustmentGraph;

        /// <summary>充電ボタン</summary>
        private HomeButtonWithChevron mChargeButton;

        /// <summary>充電量・充電残量 表示ビュー</summary>
        private DordarioBatteryMeter mChargedBatteryMeter;

        /// <summary>ソフトウェア更新・充電ボタン</summary>
        private HomeButtonWithChevron mUpdateButton;

        /// <summary>新バージョンラベル</summary>
        private DordarioLabel mUpdateVersionLabel;

        // 一度表示されたかを記録しておく。　初回のみAdobeAnalyticsへstatusを送信する処理のためここで記録しておく。
        private bool mIsFirstTime = true;

        #endregion

        // ------------------------------------------------------------------------
        #region プロパティ

        /// <inheritdoc/>
        public override CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// 時計に関する情報
        /// </summary>
        private IWatch Watch
        {
            // Fetched from the owner on every access rather than cached, so each runtime-type test
            // below sees the watch the owner holds at that moment.
            get { return mOwner?.GetWatch(); }
        }

        #endregion

        // ------------------------------------------------------------------------
        #region イベント

        /// <summary>バッテリーアニメーション実行イベント</summary>
        public event BatteryIndicatorView.OnBatteryAnimationHandler OnBatteryAnimation;

        #endregion

        // ========================================================================
        #region コンストラクタ・デストラクタ

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="aOwner">親のBaseContentPage。</param>
        public HomeStatusCardQXMJ8(HomePage aOwner)
        {
            TabTitle = Resx.AppResources.status;

            // Copies the card's timing constants into the base card's duration properties; nothing
            // else in this class reads them.
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // This subscription to the singleton is removed in DisposeItem, and again in the
            // finalizer.
            mBLEManager.OnConnectionStateUpdated += OnConnectionStateUpdated;

            // aOwner must be a HomePageQXMJ8: otherwise the `as` cast gives null and the
            // subscription on the next line throws NullReferenceException.
            mOwner = aOwner as HomePageQXMJ8;
            // Lets the owner drive the battery meter's opacity; DisposeItem removes this
            // subscription.
            mOwner.OnBatteryAnimation += HomePage_OnBatteryAnimation;

            // 横幅の小さい端末で使われる。
            mOblong = (App.ScreenType == App.AppScreenType.ScreenType16_9);

            // ConnectingWatch is tested first, so a watch passing both type tests counts as
            // Connected; anything else, including a null watch, falls to Another.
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

            // Runs after the mode is set and before the two flags below, so every view field
            // exists before any lifecycle callback can touch it.
            InitContent();

            // Both flags start true, so the first appearance through a page transition loads graph
            // data; mIsNeedAnimation is cleared again there when the mode is Connected or
            // Unconnect.
            mIsNeedGraphData = true;
            mIsNeedAnimation = true;
        }

        /// <summary>
        /// デストラクタ。
        /// </summary>
        ~HomeStatusCardQXMJ8()
        {
            // Removes the same BLE subscription that DisposeItem removes, in case the card is
            // collected without being disposed.
            mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;
        }

        #endregion

        // ========================================================================
        // ページ遷移や表示状態
        // ========================================================================
        #region super クラスのオーバーライド

        /// <inheritdoc/>
        public override void OnAppearingStarted(bool isPageTransition)
        {
            Log.Debug("", "HomeStatusCard.OnAppearingStarted({0})", isPageTransition);
            base.OnAppearingStarted(isPageTransition);

            // OR-ing keeps a transition recorded if a later start arrives with false before
            // OnAppearingFinished clears the flag.
            mPageTransition |= isPageTransition;

            // The mode is recomputed because the owner's watch may have changed type since
            // construction, for example after connecting.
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

            // DateTime.MinValue means no adjustment is recorded; in that case the date and time
            // labels keep their previous text, initially a single space.
            var lastAdjustDate = mModel.LastAdjustDate(Watch.Identifier);
            if (lastAdjustDate != DateTime.MinValue)
            {
                if (mDisplayMode == DisplayMode.Connected || mDisplayMode == DisplayMode.Unconnect)
                {
                    var city = mDisplayMode == DisplayMode.Connected ?
                        ((ConnectingWatch)Watch).HTCity : ((RegisteredWatch)Watch).HTCity;
                    // TimeZone is added as minutes to shift the stored time into the home city's
                    // time; for example, a stored 10:00 with a TimeZone of 540 is shown as 19:00.
                    lastAdjustDate = lastAdjustDate.AddMinutes(city.CityTimeInfo.TimeZone);
                    // The fixed en-US culture keeps month names in English whatever the device
                    // culture, using the format strings from the resources.
                    mAdjustDateLabel.Text = lastAdjustDate.ToString(Resx.AppResources.mmm_dd, CULTUREINFO_US);
                    mAdjustTimeLabel.Text = lastAdjustDate.ToString(Resx.AppResources.hh_mm, CULTUREINFO_US);
                }
            }

            // Only a page transition resets the watch view's menu mode and world city. A plain
            // re-appearance within the same page leaves them untouched.
            if (mPageTransition)
            {
                var watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);

                if (mDisplayMode == DisplayMode.Connected)
                {
                    var ct = (ConnectingWatch)Watch;
                    watchView.AdjustWorldCity(ct.WTCity);

                    // On this path the graph and meter are reset instead of being animated from
                    // this method.
                    mIsNeedAnimation = false;
                    mAdjustmentGraph.ResetAnimation();
                    mChargedBatteryMeter.ResetAnimation();
                }
                else if (mDisplayMode == DisplayMode.Unconnect)
                {
                    var item = (RegisteredWatch)Watch;
                    watchView.AdjustWorldCity(item.WTCity);
                    // 最終接続日時、時刻補正グラフは前画面から受け取ったものを使う。
                    mIsNeedAnimation = false;
                }
            }

            // 接続が切れたときは、充電量・充電残量を消しておく。
            mChargedBatteryMeter.IsVisible = (mDisplayMode == DisplayMode.Connected);

            // 時刻補正グラフのデータを更新する
            if (mPageTransition && mIsNeedGraphData)
            {
                // Cleared at once, so the data is rebuilt a single time until a reconnect in
                // OnConnectionStateUpdated sets the flag again.
                mIsNeedGraphData = false;

                DateTime to;
                // The graph window ends at the home-city time reported by the watch object; when
                // there is no such watch, the device's local time is used instead.
                switch (mDisplayMode)
                {
                    case DisplayMode.Connected:
                        to = ((ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    case DisplayMode.Unconnect:
                        to = ((RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                        break;
                    default:
                        to = DateTime.Now;
                        break;
                }

                // All three queries use the same identifier, graph state and end time, so the
                // points, vertical labels and total count describe one window.
                var points = new List<double>();
                HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, points, DordarioGraphView.GraphState.Adjustment, to);
                List<string> vertLabels = new List<string>();
                HomeStatusUtils.CreateVerticalLabelStrings(Watch.Identifier, vertLabels, DordarioGraphView.GraphState.Adjustment, to);
                var totalCount = HomeStatusUtils.StatusCount(Watch.Identifier, DordarioGraphView.GraphState.Adjustment, to);

                mAdjustmentGraph.TotalDataCount = totalCount;
                mAdjustmentGraph.GraphData = points;
                mAdjustmentGraph.VerticalPeriodLabelText = vertLabels;

                if (mDisplayMode == DisplayMode.Connected)
                {
                    WatchConstants.BatteryLevel bat = ((ConnectingWatch)Watch).BatteryLevel;
                    // The watch's battery level is converted for the mini meter. This only happens
                    // when connected, because only ConnectingWatch exposes a battery level here.
                    mChargedBatteryMeter.BatteryLevel = HomeStatusUtils.CreateBatteryLevel4Mini(bat);
                }

                // グラフを、バルスで塗り直す
                mAdjustmentGraph.Clear();
            }

            // AdobeAnalytics
            if (mIsFirstTime)
            {
                // Sent once per card instance, because mIsFirstTime is cleared after the first
                // call.
                var adobe = AdobeAnalytics.AdobeMobileAnalytics.Instance;

                // Remains null unless connected, so in the other modes the status state is tracked
                // without context data.
                Dictionary<string, string> contextData = null;
                if (mDisplayMode == DisplayMode.Connected)
                {
                    contextData = new Dictionary<string, string>();
                    var graph = new List<double>();
                    DateTime to;
                    // Inside this branch the mode is Connected, so the end time always comes from
                    // the connected watch's home-city time.
                    switch (mDisplayMode)
                    {
                        case DisplayMode.Connected:
                            to = ((ConnectingWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        case DisplayMode.Unconnect:
                            to = ((RegisteredWatch)Watch).HTCityTimeInfo.DateTime;
                            break;
                        default:
                            to = DateTime.Now;
                            break;
                    }
                    HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, graph, DordarioGraphView.GraphState.Adjustment, to);
                    // Sends the first graph point as the adjustment value; CreateGraphEdgePoint
                    // must add at least one point, or indexing graph[0] throws.
                    contextData.Add("self_adjust", graph[0].ToString());

                    WatchConstants.BatteryLevel bat = ((ConnectingWatch)Watch).BatteryLevel;
                    contextData.Add("battery_info", HomeStatusUtils.CreateBatteryLevel4Mini(bat).ToString());

                    // Sends the version of the first update entry, or an empty value when the list
                    // has no entries.
                    var list = mModel.SelfUpdateStatusList(Watch.Identifier);
                    string version = "";
                    if (list.Count > 0)
                    {
                        version = list[0].Version;
                    }
                    contextData.Add("self_update", version);
                }

                adobe.TrackState(AdobeAnalytics.AdobeTrackState.status, contextData);

                mIsFirstTime = false; // 最初の一度きり
            }

            // A pending animation is cleared before it starts, so OnAppearingFinished does not
            // start it again. Clear runs first so the graph animates from empty; otherwise only
            // the graph frame is drawn.
            if (mIsNeedAnimation)
            {
                // 準備してからスタートさせる
                mIsNeedAnimation = false;

                mAdjustmentGraph.Clear();
                mAdjustmentGraph.StartAnimation();
                mChargedBatteryMeter.StartAnimation();
                Log.Debug("", "HomeStatusCard.OnAppearingStarted() : called mAdjustmentGraph.StartAnimation()");
            }
            else
            {
                mAdjustmentGraph.DrawGraphFrame();
            }
        }

        /// <inheritdoc/>
        public override void OnAppearingFinished()
        {
            Log.Debug("", "HomeStatusCard.OnAppearingFinished() : mPageTransition={0}, mIsNeedAnimation={1}",
                mPageTransition, mIsNeedAnimation);
            base.OnAppearingFinished();

            // Acts only when a transition was recorded at the start, and consumes that record.
            if (mPageTransition)
            {
                mPageTransition = false;

                // アプリ起動時にソフトウェア更新ボタンへバージョン情報更新をするとソフトウェア更新ページへ遷移できないので、その回避。
                var list = mModel.SelfUpdateStatusList(Watch.Identifier);
                // Replaces the label text only when an update entry exists; otherwise the previous
                // text stays.
                if (list.Count > 0)
                {
                    mUpdateVersionLabel.Text = list[0].Version; // （ｘ）バージョン情報
                }

                // Unlike the path in OnAppearingStarted, Clear is not called here, so the graph
                // animates with the data it already holds.
                if (mIsNeedAnimation)
                {
                    mIsNeedAnimation = false;

                    // グラフを更新しない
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

        /// <inheritdoc/>
        public override void OnDisappearingStarted(bool isPageTransition)
        {
            Log.Debug("", "HomeStatusCard.OnDisappearingStarted()");

            // Clearing the graph only on a transition away means it is repainted from empty when
            // the card next appears.
            if (isPageTransition)
            {
                mAdjustmentGraph.Clear();
            }
            base.OnDisappearingStarted(isPageTransition);
        }

        /// <summary>
        /// アイテムを解放する。
        /// </summary>
        protected override void DisposeItem()
        {
            Log.Debug("", "HomeStatusCard.DisposeItem()");

            // Each button's Clicked handler is detached before its field is nulled. After this
            // point, any method that dereferences these fields throws a NullReferenceException.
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

            // Detaches from the owner and the shared BLE manager, so neither event calls back into
            // the disposed card.
            mOwner.OnBatteryAnimation -= HomePage_OnBatteryAnimation;
            mBLEManager.OnConnectionStateUpdated -= OnConnectionStateUpdated;

            base.DisposeItem();
        }

        #endregion

        // ------------------------------------------------------------------------
        #region 内部メソッド

        /// <summary>
        /// 装飾を初期化する。
        /// </summary>
        private void InitContent()
        {
            Log.Debug("", "HomeStatusCard.InitContent()");
            // The theme is read once and supplies the font and color for every label built below.
            IDordarioTheme theme = App.Model.AppTheme();
            // 時刻補正ボタン
            mAdjustButton = new HomeButtonWithChevron(Resx.AppResources.self_adjust)
            { AutomationId = "ATButton_Adjust" };
            mAdjustButton.Clicked += AdjustButton_Clicked;
            // Each view is wrapped in a CardItemElement and added to Elements. Every view except
            // the graph has IsBehindWatch false.
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustButton
            });

            // 直近の時刻補正ラベル
            mCorrectionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustCorrection",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = Resx.AppResources.latest_correction,
            };
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mCorrectionLabel
            });

            // 時刻補正の日付のラベル
            mAdjustDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " ",
            };
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mAdjustDateLabel
            });

            // 時刻補正の時刻のラベル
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
                View = mAdjustTimeLabel
            });

            // 時刻補正グラフ
            mAdjustmentGraph = new DordarioHomeStatusGraphView
            {
                State = DordarioGraphView.GraphState.Adjustment,
                GraphFrame = "cmn_status_graphline",
                GraphMask = "cmn_status_graphmusk",
                GraphTodayPoint = "cmn_graph_point_white",
                InputTransparent = true,
            };
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = true,
                View = mAdjustmentGraph
            });

            // 充電ボタン
            mChargeButton = new HomeButtonWithChevron(Resx.AppResources.self_charge)
            { AutomationId = "ATButton_Charge" };
            mChargeButton.Clicked += ChargeButton_Clicked;
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mChargeButton
            });

            // 充電量・充電残量 表示ビュー
            mChargedBatteryMeter = new DordarioBatteryMeter
            {
                AutomationId = "ATLabel_ChargeLevel",
                State = DordarioBatteryMeter.MetterState.Level1,
            };
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mChargedBatteryMeter
            });

            // ソフトウェア更新・充電ボタン
            mUpdateButton = new HomeButtonWithChevron(Resx.AppResources.self_update)
            { AutomationId = "ATButton_Update" };
            mUpdateButton.Clicked += UpdateButton_Clicked;
            Elements.Add(new CardItemElement
            {
                IsBehindWatch = false,
                View = mUpdateButton
            });

            // 新バージョンラベル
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
                View = mUpdateVersionLabel
            });
        }

        /// <inheritdoc />
        public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
            // 充電量だけ状態により見えない
            foreach (CardItemElement elem in Elements)
            {
                // Elements with no view are skipped.
                if (elem.View != null)
                {
                    View aView = elem.View;

                    // When showing, the meter appears only if connected. When hiding, it falls
                    // through to the last branch and is hidden like any other view.
                    if (aView == mChargedBatteryMeter && isVisible)
                    {
                        mChargedBatteryMeter.IsVisible = (mDisplayMode == DisplayMode.Connected);
                    }
                    else if (aView == mAdjustmentGraph)
                    {
                        // グラフを、正しい表示内容で再描画する
                        mAdjustmentGraph.IsVisible = !isVisible;
                        // Flipping IsVisible to the opposite value first guarantees a real
                        // property change, so the graph redraws even when the visibility was
                        // already the requested value.
                        mAdjustmentGraph.IsVisible = isVisible;
                    }
                    else
                    {
                        aView.IsVisible = isVisible;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug("", "HomeStatusCard.LayoutContents({0}, {1})", parentWidth, parentHeight);
            // Supplies the text-height and font-descent measurements that the vertical stacking
            // below depends on.
            IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();
            base.LayoutContents(parentWidth, parentHeight);

            double width, textDecentValue;

            // Left edge of the text column; for example, with a parentWidth of 375, areaW is 242.
            double areaW = parentWidth - 133;
            double w = CardNavigation.WATCH_WIDTH;
            double h = CardNavigation.WATCH_HEIGHT;
            // Centres the watch at x = 35 and at 45% of the height below the status bar. For
            // example, with a parentHeight of 667 and a status bar of 20, its centre y is 20 + 647
            // × 0.45 ≈ 311.
            double x = 35 - w / 2;
            double actualH = parentHeight - DordarioViewConstants.STATUS_BAR_HEIGHT;
            double y = DordarioViewConstants.STATUS_BAR_HEIGHT + actualH * 0.45 - h / 2;
            WatchBounds = new Rectangle(x, y, w, h);

            // 時刻補正ボタン
            double energyY = 82;
            // Subtracting the button's target offsets places its text, rather than its frame, at
            // (areaW, energyY).
            FindElement(mAdjustButton).Bounds = new Rectangle(
                areaW - mAdjustButton.TargetOffsetX,
                energyY - mAdjustButton.TargetOffsetY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // 直近の時刻補正ラベル位置
            double v1Y = energyY + mAdjustButton.TextHeight - mAdjustButton.TextDecent + 17;
            FindElement(mCorrectionLabel).Bounds = new Rectangle(
                areaW, v1Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // 時刻補正の日付のラベル位置計算
            width = utils.GetHeight2(mCorrectionLabel, -1);
            textDecentValue = utils.GetFontMetricsDescent
                (mCorrectionLabel.DesignFont, mCorrectionLabel.FontSize);
            double v2Y = v1Y + width - textDecentValue + 9;
            FindElement(mAdjustDateLabel).Bounds = new Rectangle(
                areaW, v2Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // 時刻補正の時刻のラベル位置計算
            width = utils.GetHeight2(mAdjustDateLabel, -1);
            textDecentValue = utils.GetFontMetricsDescent(mAdjustDateLabel.DesignFont, mAdjustDateLabel.FontSize);
            double v3Y = v2Y + width - textDecentValue + 7;
            FindElement(mAdjustTimeLabel).Bounds = new Rectangle(
                areaW, v3Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // The graph's left edge sits 250 in from the right; with a parentWidth of 375, that
            // gives 125.
            double areaW2 = parentWidth - 235 - 15;
            // The graph's y uses the same base as v1Y plus 60, then subtracts 34 minus the date
            // label's descent. For example, with a base of 98 and a descent of 4, the result is
            // 158 − 30 = 128.
            double adjustGraphY = energyY + mAdjustButton.TextHeight - mAdjustButton.TextDecent + 60 - (27 - textDecentValue + 7);
            FindElement(mAdjustmentGraph).Bounds = new Rectangle(
                areaW2, adjustGraphY, AbsoluteLayout.AutoSize, 166);

            // 充電ボタン、充電量レベルメーター位置計算
            width = utils.GetHeight2(mAdjustTimeLabel, -1);
            textDecentValue = utils.GetFontMetricsDescent(mAdjustTimeLabel.DesignFont, mAdjustTimeLabel.FontSize);
            // The gap above the charge section is 176 on 16:9 screens and 150 otherwise, leaving
            // room for the graph above it.
            double v4Y = v3Y + width - textDecentValue + (mOblong ? 176 : 150);
            FindElement(mChargeButton).Bounds = new Rectangle(
                areaW - mChargeButton.TargetOffsetX,
                v4Y - mChargeButton.TargetOffsetY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // 充電量・充電量数値位置計算
            double v5Y = v4Y + mChargeButton.TextHeight - mChargeButton.TextDecent + 17;
            // The meter starts 17 below the charge button's text baseline, the same gap used under
            // the other buttons.
            FindElement(mChargedBatteryMeter).Bounds =
                new Rectangle(areaW, v5Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // ソフトウェア更新ボタン、ソフトウェア更新日付位置計算
            double v6Y = v5Y + mChargedBatteryMeter.HeightRequest + (mOblong ? 40 : 20);
            FindElement(mUpdateButton).Bounds = new Rectangle(
                areaW - mUpdateButton.TargetOffsetX, v6Y - mUpdateButton.TargetOffsetY,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // ソフトウェア更新日付計算
            double v7Y = v6Y + mUpdateButton.TextHeight - mUpdateButton.TextDecent + 17;
            FindElement(mUpdateVersionLabel).Bounds = new Rectangle(
                areaW, v7Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
        }

        /// <summary>
        /// 接続の状態 (切断、探索中、接続中) が更新された時の処理。
        /// </summary>
        /// <param name="sender">イベントの発行元。</param>
        /// <param name="e">イベントのパラメータ。</param>
        private void OnConnectionStateUpdated(object sender, ConnectionStateUpdateEventArgs e)
        {
            Log.Debug("", "HomeSatusPageQXMJ8.OnConnectionStateUpdated({0})", e.ConnectionState);

            // Only Disconnected and Connected are handled; every other connection state leaves the
            // card unchanged.
            if (e.ConnectionState == ConnectionState.Disconnected)
            {
                mDisplayMode = DisplayMode.Unconnect;
                // Null-checked because the event may still arrive after DisposeItem has nulled the
                // view fields.
                if (mChargedBatteryMeter != null)
                {
                    mChargedBatteryMeter.IsVisible = false;
                }
                // With no single element, every element is reset to its dimmed alpha for the new
                // Unconnect mode.
                SaturateCardItemElement(null, 0);
            }
            else if (e.ConnectionState == ConnectionState.Connected)
            {
                // Reconnecting does not restore opacity or visibility here. It marks the graph
                // data for a rebuild on the next appearance through a transition.
                mDisplayMode = DisplayMode.Connected;
                mIsNeedGraphData = true;
            }
        }

        /// <summary>
        /// バッテリーアニメーションの処理
        /// </summary>
        /// <param name="aValue">Opacity値</param>
        private void HomePage_OnBatteryAnimation(double aValue)
        {
            // The owner supplies the meter's opacity directly on each tick of its battery
            // animation.
            mChargedBatteryMeter.Opacity = aValue;
        }

        #endregion

        #region  ボタンイベント

        /// <summary>
        /// 時刻補正ボタンをタップした時の処理。
        /// </summary>
        /// <param name="sender">イベントの発行元。</param>
        /// <param name="e">イベントのパラメータ。</param>
        private void AdjustButton_Clicked(object sender, EventArgs e)
        {
            // Each button pushes a new detail page for the same watch, passing the mode for its
            // section and the 16:9 flag.
            var page = new HomeSatusPageQXMJ8(
                HomeSatusPageQXMJ8.DisplayMode.Adjust, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true), true, null);
        }

        /// <summary>充電ボタンをタップした時の処理。</summary>
        private void ChargeButton_Clicked(object sender, EventArgs e)
        {
            var page = new HomeSatusPageQXMJ8(HomeSatusPageQXMJ8.DisplayMode.Charge, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true), true, null);
        }

        /// <summary>
        /// ソフトウェア更新ボタンをタップした時の処理。
        /// </summary>
        /// <param name="sender">イベントの発行元。</param>
        /// <param name="e">イベントのパラメータ。</param>
        private void UpdateButton_Clicked(object sender, EventArgs e)
        {
            var page = new HomeSatusPageQXMJ8(HomeSatusPageQXMJ8.DisplayMode.Update, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true), true, null);
        }

        #endregion

        // ========================================================================
        #region ページ遷移アニメーション

        /// <inheritdoc/>
        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug("", "HomeStatusCard.InitTransitionAnimations({0}, {1})", willAppear, aAnimate);
            base.InitTransitionAnimations(willAppear, aAnimate);

            // FindElement() を使うと矩形が移動した時に困るので、参照を集めて配列にしておく。
            var views = new View[] {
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
                // When appearing, the menu mode fades in; the null-element path of
                // SaturateCardItemElement ignores v and sets each element's final alpha on every
                // tick.
                var watchView = CardNavigation.WatchView;

                var watchAnim = new CardAnimation(0, 1.0,
                        (double v) => {
                            watchView.FadeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop, v);
                        });
                AddPageCardAnimation(watchAnim);

                var itemAnim = new CardAnimation(0, 1.0, (double v) => {
                    SaturateCardItemElement(null, v);
                });
                AddPageCardAnimation(itemAnim);
            }
            else
            {
                // When disappearing, Math.Min means an opacity can only fall: a label dimmed to
                // 0.25 stays at 0.25 until v drops below that.
                var anim = new CardAnimation(0, 1.0, (double v) => {
                    foreach (var view in views)
                    {
                        view.Opacity = Math.Min(v, view.Opacity);
                    }
                }, 1.0, 0);
                AddPageCardAnimation(anim);
            }
        }

        /// <summary>
        /// ページ表示/非表示アニメーションが完了した時に呼び出されます。
        /// </summary>
        /// <param name="willAppear">ページ表示アニメーション完了ならtrue、非表示アニメーション完了ならfalse。</param>
        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug("", "HomeStatusCard.OnTransitionAnimationFinished({0})", willAppear);
            base.OnTransitionAnimationFinished(willAppear);
            if (willAppear)
            {
                var watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);

                // There is no fallback branch, so a watch of neither type keeps the previous mode
                // and world city.
                if (Watch is ConnectingWatch)
                {
                    mDisplayMode = DisplayMode.Connected;
                    var ct = (ConnectingWatch)Watch;
                    watchView.AdjustWorldCity(ct.WTCity);
                }
                else if (Watch is RegisteredWatch)
                {
                    mDisplayMode = DisplayMode.Unconnect;
                    var item = (RegisteredWatch)Watch;
                    watchView.AdjustWorldCity(item.WTCity);
                }
                // Settles every element at its final alpha for the mode now in force.
                SaturateCardItemElement(null, 1);
            }
        }

        #endregion

        #region ページアニメーション

        /// <summary>
        /// Connected状態に遷移した時の演出をすべて Xamarin.Forms.Animation へ追加する。
        /// </summary>
        /// <param name="aAnimation">この animation へ add する。</param>
        /// <param name="aDuration">animation と Animate() の継続時間 duration に等しい値。</param>
        internal void PrepareConnectedAnimation(Animation aAnimation, double aDuration)
        {
            Log.Debug("", "HomeStatusCard.PrepareConnectedAnimation(aAnimation, {0})", aDuration);

            // Sub-animations are placed by dividing millisecond offsets by aDuration, because
            // Animation.Add takes fractions of the parent's run. For example, with an aDuration of
            // 2600, the fade covers 0 to about 0.62 and the move covers about 0.65 to 1.
            var watchView = CardNavigation.WatchView;

            // 最初に透明にしておく。
            watchView.Opacity = 0;
            // Every element is made fully transparent first, so each one fades in only through the
            // item animation below.
            foreach (var ce in Elements)
            {
                ce.View.Opacity = 0;
            }

            // 時計をフェードインする。
            var alphaAnim = new Animation((double t) =>
            {
                watchView.Opacity = t;
            }, 0, 1, Easing.Linear, () =>
            {
                watchView.Opacity = 1;
            });
            aAnimation.Add(0, 1600.0 / aDuration, alphaAnim);

            // 左上の位置に戻す。
            bool isWatchAnimCalculated = false;
            double watchDx = 0, watchDy = 0;
            var watchAnim = new Animation((double t) =>
            {
                if (!isWatchAnimCalculated)
                {
                    isWatchAnimCalculated = true;
                    watchDx = WatchBounds.X - watchView.X;
                    watchDy = WatchBounds.Y - watchView.Y;
                }
                watchView.TranslationX = watchDx * t;
                watchView.TranslationY = watchDy * t;
            }, 0, 1, Easing.CubicInOut, () =>
            {
                // 時計の tween 完了時処理。 Layout()ではなくこちらに書くこと。
                AbsoluteLayout.SetLayoutBounds(watchView, WatchBounds);
                watchView.TranslationX = 0;
                watchView.TranslationY = 0;
            });
            aAnimation.Add(1700.0 / aDuration, 2600.0 / aDuration, watchAnim);

            // v runs from 0 to twice the content height. An element fades in once v passes its top
            // y, so higher elements appear first. For example, with a height of 600 and an element
            // at y 100, v = 250 gives opacity 0.25, which is capped at the element's alpha.
            var actualH = mOwner.Navigation.ContentsArea.Height;
            var itemAnim = new Animation((double v) =>
            {
                foreach (var ce in Elements)
                {
                    double value = ce.Bounds.Y;
                    if (v >= value)
                    {
                        double opacity = (v - value) / actualH;
                        SaturateCardItemElement(ce, opacity);
                    }
                }
            }, 0, actualH * 2, Easing.Linear, () =>
            {
                // CardItemElement の tween 完了時処理。
                SaturateCardItemElement(null, 0);
            });

            // The element fade shares the watch movement's time slot, so items appear while the
            // watch moves to its corner.
            aAnimation.Add(1700.0 / aDuration, 2600.0 / aDuration, itemAnim);

            // 完了時にグラフと充電量のアニメーションを開始する
            var pursueAnim = new Animation((double v) =>
            {
            }, 0, 1, Easing.Linear, () =>
            {
                mAdjustmentGraph.Clear();
                mAdjustmentGraph.StartAnimation();
                mChargedBatteryMeter.StartAnimation();
            });
            aAnimation.Add(0 / aDuration, 1500.0 / aDuration, pursueAnim);
        }

        /// <summary>
        /// アニメーションを強制的に巻き戻して初期状態にする。
        /// </summary> 
        public void OnAppearingAnimationAborted()
        {
            // Jumps straight to the end state: full watch opacity, final bounds and position, then
            // the same settling as a finished appearance.
            CardNavigation.WatchView.Opacity = 1;
            AbsoluteLayout.SetLayoutBounds(CardNavigation.WatchView, WatchBounds);
            CardNavigation.UpdateWatchPosition();

            OnTransitionAnimationFinished(true);
        }

        /// <summary>
        /// カードアイテムの表示設定に virtual desaturate の設定を加える。
        /// </summary>
        /// <param name="aElement">対象のカードアイテム。nullの場合は全体。</param>
        /// <param name="aOpacity">対象の不透明度。</param>
        internal void SaturateCardItemElement(CardItemElement aElement, double aOpacity)
        {
            // 時刻補正の各ラベル、充電量・充電残量、新バージョンラベルを未接続時に半透明にする。
            var views = new View[] {
                mCorrectionLabel,
                mAdjustDateLabel,
                mAdjustTimeLabel,
                mChargedBatteryMeter,
                mUpdateVersionLabel
            };

            var dimmedAlpha = (mDisplayMode == DisplayMode.Connected) ? 1 : 0.25;

            if (aElement != null)
            {
                // 単独の CardItemElement
                double alpha = (Array.IndexOf(views, aElement.View) < 0) ? 1 : dimmedAlpha;
                if (aElement.View == mAdjustmentGraph)
                {
                    alpha = (mDisplayMode == DisplayMode.Connected) ? 1 : 0.50;
                }
                var final = Math.Min(alpha, aOpacity);

                aElement.View.Opacity = final;
            }
            else
            {
                // 全体から filter で選択
                foreach (var ce in Elements)
                {
                    double alpha = (Array.IndexOf(views, ce.View) < 0) ? 1 : dimmedAlpha;
                    if (ce.View == mAdjustmentGraph)
                    {
                        alpha = (mDisplayMode == DisplayMode.Connected) ? 1 : 0.50;
                    }
                    ce.View.Opacity = alpha;
                }
            }
        }

        #endregion

        // ========================================================================

        /// <summary>
        /// 表示モード。
        /// </summary>
        private enum DisplayMode
        {
            /// <summary>
            /// Connected matches a ConnectingWatch and Unconnect a RegisteredWatch or a BLE
            /// disconnect; Another covers every other case.
            /// </summary>
            Connected,
            Unconnect,
            Another,
        }
    }
}
