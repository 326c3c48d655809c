/*
 * Builds the home screen's status card: a self-adjust section with its last correction time and a
 * history graph, a charge section with a battery meter, and an update section with the newest
 * version. Every section follows a display mode derived from the owner page's watch type, and the
 * mode is updated again on each appearance, on each connection-state event and at the end of each
 * transition. The owner page calls the appearing, disappearing, layout and transition overrides.
 * Within them, flag fields decide when graph data is reloaded, when the graph and meter animate
 * and when the analytics state is sent. SaturateCardItemElement caps each element's opacity by
 * mode, so sections without live data stay dimmed while unconnected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using AdobeAnalytics;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using XFAbsoluteLayout = Xamarin.Forms.AbsoluteLayout;
using XFRectangle = Xamarin.Forms.Rectangle;

namespace EvtaBex
{
    /// <summary>
    /// ホーム画面のステータスビューのクラスです。
    /// </summary>
    class HomeStatusCardQXMJ5 : CardItemQXMJ5
    {

        #region 定数

        /// <summary>
        /// Animation lengths handed to the base card's SwipeAnimDuration, PageShowAnimDuration and
        /// PageHideAnimDuration properties in the constructor.
        /// </summary>
        internal const uint SWIPE_ANIM_DURATION = 600;
        internal const uint PAGE_SHOW_ANIM_DURATION = 400;
        internal const uint PAGE_HIDE_ANIM_DURATION = 300;
        /// <summary>
        /// The correction date and time are formatted with this fixed culture, so month names come
        /// out in English whatever the device locale is.
        /// </summary>
        private static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        #endregion

        #region プライベート列挙型

        /// <summary>
        /// 表示モードを表す列挙型
        /// </summary>
        private enum DisplayMode
        {
            /// <summary>
            /// ブルートゥース接続済
            /// </summary>
            Connected = 0,

            /// <summary>
            /// ブルートゥース未接続
            /// </summary>
            Unconnect = 1,

            /// <summary>
            /// それ以外（BT未登録）
            /// </summary>
            Another = 2,
        }

        #endregion

        #region フィールド

        /// <summary>
        /// Both are process-wide singletons: the manager raises connection events, and the model
        /// supplies the last adjust date and the update list per watch identifier.
        /// </summary>
        private readonly BLEManager mBLEManager = BLEManager.Instance;
        private readonly StatusData mModel = StatusData.Instance;
        /// <summary>
        /// The owner page supplies the watch, the navigation used by the three buttons and the
        /// battery-opacity event; it is obtained by casting the constructor argument.
        /// </summary>
        private readonly HomePageQXMJ5 mOwner;
        /// <summary>
        /// True on 16:9 screens; the layout adds extra vertical gaps for this case, and it is
        /// passed on to the detail pages.
        /// </summary>
        private readonly bool mOblong;

        /// <summary>
        /// Connected, Unconnect or Another, recomputed from the watch's runtime type; volatile
        /// because the connection-state handler writes it outside the appearing callbacks.
        /// </summary>
        private volatile DisplayMode mDisplayMode;
        /// <summary>
        /// Set with OR on each appearance, so a page transition seen by OnAppearingStarted stays
        /// recorded until OnAppearingFinished handles it and clears it.
        /// </summary>
        private bool mPageTransition;
        /// <summary>
        /// True after construction and after each reconnect; it is cleared once graph data has been
        /// loaded during a page transition, so the history is not rebuilt on every appearance.
        /// </summary>
        private bool mIsNeedGraphData;
        /// <summary>
        /// Tells the appearing callbacks to run the graph and meter animations; otherwise only the
        /// static graph frame is drawn.
        /// </summary>
        private bool mIsNeedAnimation;
        /// <summary>
        /// Makes the analytics state go out only on the first appearance of this card instance.
        /// </summary>
        private bool mIsFirstTime = true;

        /// <summary>
        /// 時刻補正ボタン
        /// </summary>
        private HomeButtonWithChevron mAdjustButton;

        /// <summary>
        /// 時刻補正ラベル
        /// </summary>
        private DordarioLabel mCorrectionLabel;

        /// <summary>
        /// 時刻補正日付ラベル
        /// </summary>
        private DordarioLabel mAdjustDateLabel;

        /// <summary>
        /// 時刻補正時刻ラベル
        /// </summary>
        private DordarioLabel mAdjustTimeLabel;

        /// <summary>
        /// 時刻補正グラフ
        /// </summary>
        private DordarioHomeStatusGraphView mAdjustmentGraph;

        /// <summary>
        /// 充電確認ボタン
        /// </summary>
        private HomeButtonWithChevron mChargeButton;

        /// <summary>
        /// 充電残量メーター
        /// </summary>
        private DordarioBatteryMeter mChargedBatteryMeter;

        /// <summary>
        /// アップデート確認ボタン
        /// </summary>
        private HomeButtonWithChevron mUpdateButton;

        /// <summary>
        /// アップデート確認ラベル
        /// </summary>
        private DordarioLabel mUpdateVersionLabel;

        #endregion

        #region イベント・プロパティ

        /// <summary>
        /// バッテリーアニメーションのイベント
        /// </summary>
        public event BatteryIndicatorView.OnBatteryAnimationHandler OnBatteryAnimation;

        /// <summary>
        /// カード ナビゲーション
        /// </summary>
        public override CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// オーナー画面の時計
        /// </summary>
        private IWatch Watch
        {
            get
            {
                // The owner is null when the constructor argument isn't a HomePageQXMJ5; in that
                // case there is no watch.
                if (mOwner != null)
                {
                    return mOwner.GetWatch();
                }
                return null;
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 指定されたカード ナビゲーションを使用して、HomeStatusCardクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="aOwner">オーナー画面</param>
        public HomeStatusCardQXMJ5(HomePage aOwner)
        {
            // The base card's tab title and timings are set before any content exists.
            TabTitle = AppResources.status;
            SwipeAnimDuration = SWIPE_ANIM_DURATION;
            PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
            PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

            // Subscribed here and removed in DisposeItem and in the finalizer; both removals build
            // an equal delegate, so they match this subscription.
            mBLEManager.OnConnectionStateUpdated += new EventHandler<SyraZo.Native.ConnectionStateUpdateEventArgs>(OnConnectionStateUpdated);

            // The cast result is used right away to subscribe to the owner's battery-opacity
            // event, which DisposeItem removes again.
            mOwner = aOwner as HomePageQXMJ5;
            mOwner.OnBatteryAnimation += HomePage_OnBatteryAnimation;

            mOblong = (App.ScreenType == App.AppScreenType.ScreenType16_9);

            // The order of the type tests decides the mode: a ConnectingWatch maps to Connected, a
            // RegisteredWatch to Unconnect, and anything else, including no watch, to Another.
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
            // The controls must exist before the flags below matter, because every later callback
            // works on the fields that InitContent fills.
            InitContent();

            // Both flags start true, so the first appearance with a page transition loads graph
            // data, and the first appearance without one animates.
            mIsNeedGraphData = true;
            mIsNeedAnimation = true;
        }

        #endregion

        #region デストラクタ

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~HomeStatusCardQXMJ5()
        {
            // Removes the same handler as DisposeItem; removing a handler that is not subscribed
            // has no effect.
            mBLEManager.OnConnectionStateUpdated -= new EventHandler<SyraZo.Native.ConnectionStateUpdateEventArgs>(OnConnectionStateUpdated);
        }

        #endregion

        #region Override関数

        /// <summary>
        /// 画面表示処理が開始される前に呼ばれます。[Override]
        /// <param name="isPageTransition">画面遷移時であればTrue</param>
        /// </summary>
        public override void OnAppearingStarted(bool isPageTransition)
        {
            Log.Debug(string.Empty, "HomeStatusCard.OnAppearingStarted({0})", isPageTransition);
            base.OnAppearingStarted(isPageTransition);

            // OR keeps a true value from an earlier call that OnAppearingFinished has not yet
            // consumed.
            mPageTransition |= isPageTransition;

            // Recomputed on each appearance, because the watch may have connected or been
            // registered since the card was built.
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

            // DateTime.MinValue means no correction is recorded; the labels then keep their
            // previous text (a single space at first).
            DateTime adjustDateTime = mModel.LastAdjustDate(Watch.Identifier);
            if (adjustDateTime != DateTime.MinValue)
            {
                if ((mDisplayMode == DisplayMode.Connected) ||
                    (mDisplayMode == DisplayMode.Unconnect))
                {
                    var lCity = (mDisplayMode == DisplayMode.Connected) ? (Watch as ConnectingWatch).HTCity : (Watch as RegisteredWatch).HTCity;
                    // The stored time is shifted by the home city's TimeZone value taken as
                    // minutes; for example, 03:00 with a value of 540 becomes 12:00.
                    adjustDateTime = adjustDateTime.AddMinutes(lCity.CityTimeInfo.TimeZone);

                    // Both format strings come from resources; the fixed en-US culture keeps month
                    // names constant across locales.
                    mAdjustDateLabel.Text = adjustDateTime.ToString(AppResources.mmm_dd, CULTUREINFO_US);
                    mAdjustTimeLabel.Text = adjustDateTime.ToString(AppResources.hh_mm, CULTUREINFO_US);
                }
            }

            // On a page transition the watch view is put into the status menu mode and aimed at
            // the world city. Animation is turned off for both watch modes, so the graph frame is
            // drawn instead.
            if (mPageTransition)
            {
                WatchView watchView = CardNavigation.WatchView;
                watchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);

                if (mDisplayMode == DisplayMode.Connected)
                {
                    watchView.AdjustWorldCity((Watch as ConnectingWatch).WTCity);
                    mIsNeedAnimation = false;
                    // For a connected watch the graph and meter animations are also reset, so a
                    // later StartAnimation begins from the start.
                    mAdjustmentGraph.ResetAnimation();
                    mChargedBatteryMeter.ResetAnimation();
                }
                else if (mDisplayMode == DisplayMode.Unconnect)
                {
                    watchView.AdjustWorldCity((Watch as RegisteredWatch).WTCity);
                    mIsNeedAnimation = false;
                }
            }
            // The battery level is only meaningful for a live connection, so the meter is hidden
            // in every other mode.
            if (mDisplayMode == DisplayMode.Connected)
            {
                mChargedBatteryMeter.IsVisible = true;
            }
            else
            {
                mChargedBatteryMeter.IsVisible = false;
            }

            #region 時刻補正グラフの取得
            // Graph data is rebuilt only when a page transition happens while mIsNeedGraphData is
            // set; reconnecting sets the flag again.
            if (mPageTransition && mIsNeedGraphData)
            {
                mIsNeedGraphData = false;

                DateTime dt;
                var mode = mDisplayMode;
                // Each mode provides its reference time: the home city's time for either kind of
                // registered watch, or the device clock when there is none.
                switch (mode)
                {
                    case DisplayMode.Connected:
                        dt = (Watch as ConnectingWatch).HTCityTimeInfo.DateTime;
                        break;
                    case DisplayMode.Unconnect:
                        dt = (Watch as RegisteredWatch).HTCityTimeInfo.DateTime;
                        break;
                    default:
                        dt = DateTime.Now;
                        break;
                }

                List<double> value = new List<double>();
                // The same watch identifier, graph state and reference time feed all three helper
                // calls, so the points, the period labels and the total count describe one time
                // window.
                HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, value, DordarioGraphView.GraphState.State4, dt);

                List<string> screenlabel = new List<string>();
                HomeStatusUtils.CreateVerticalLabelStrings(Watch.Identifier, screenlabel, DordarioGraphView.GraphState.State4, dt);

                // The returned count becomes the graph's TotalDataCount.
                int guaranty = HomeStatusUtils.StatusCount(Watch.Identifier, DordarioGraphView.GraphState.State4, dt);

                mAdjustmentGraph.TotalDataCount = guaranty;
                mAdjustmentGraph.GraphData = value;
                mAdjustmentGraph.VerticalPeriodLabelText = screenlabel;

                if (mDisplayMode == DisplayMode.Connected)
                {
                    WatchConstants.BatteryLevel batteryLevel = (Watch as ConnectingWatch).BatteryLevel;
                    // The watch's battery level is turned into the value used by the meter and by
                    // the analytics data.
                    mChargedBatteryMeter.BatteryLevel = HomeStatusUtils.CreateBatteryLevel4Mini(batteryLevel);
                }
                // The graph is cleared after the new data is set, so the frame or animation drawn
                // below starts from an empty canvas.
                mAdjustmentGraph.Clear();
            }
            #endregion

            // Runs once per card instance. When not connected the state is tracked with a null
            // data dictionary.
            if (mIsFirstTime)
            {
                AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
                Dictionary<string, string> datas = null;

                // For a connected watch the data holds the first graph point, the meter battery
                // value and the newest update version, or an empty string when the list is empty.
                if (mDisplayMode == DisplayMode.Connected)
                {
                    datas = new Dictionary<string, string>();

                    List<double> value = new List<double>();
                    DateTime dt;
                    switch (mDisplayMode)
                    {
                        case DisplayMode.Connected:
                            dt = (Watch as ConnectingWatch).HTCityTimeInfo.DateTime;
                            break;
                        case DisplayMode.Unconnect:
                            dt = (Watch as RegisteredWatch).HTCityTimeInfo.DateTime;
                            break;
                        default:
                            dt = DateTime.Now;
                            break;
                    }
                    HomeStatusUtils.CreateGraphEdgePoint(Watch.Identifier, value, DordarioGraphView.GraphState.State4, dt);
                    // Depends on CreateGraphEdgePoint having added at least one value.
                    datas.Add("self_adjust", value[0].ToString());

                    WatchConstants.BatteryLevel batteryLevel = (Watch as ConnectingWatch).BatteryLevel;
                    datas.Add("battery_info", HomeStatusUtils.CreateBatteryLevel4Mini(batteryLevel).ToString());

                    List<SelfUpdateStatus> updateList = mModel.SelfUpdateStatusList(Watch.Identifier);
                    string version = "";
                    // The first list entry is taken as the newest update, just as
                    // OnAppearingFinished does for the version label.
                    if (updateList.Count > 0)
                    {
                        version = updateList[0].Version;
                    }
                    datas.Add("self_update", version);
                }
                // The same state key is sent with or without data.
                analytics.TrackState(AdobeTrackState.STATUS_PAGE_MAIN, datas);

                mIsFirstTime = false;
            }

            // Animates when no page transition has turned animation off, for example on the first
            // appearance without a transition. Otherwise only the graph frame is drawn.
            if (mIsNeedAnimation)
            {
                mIsNeedAnimation = false;
                mAdjustmentGraph.Clear();
                mAdjustmentGraph.StartAnimation();
                mChargedBatteryMeter.StartAnimation();
                Log.Debug(string.Empty, "HomeStatusCard.OnAppearingStarted() : called mAdjustmentGraph.StartAnimation()");
            }
            else
            {
                // Drawing the static frame keeps the graph visible when no animation runs.
                mAdjustmentGraph.DrawGraphFrame();
            }
        }

        /// <summary>
        /// 画面表示処理が完了したときに呼ばれます。[Override]
        /// </summary>
        public override void OnAppearingFinished()
        {
            Log.Debug(string.Empty, "HomeStatusCard.OnAppearingFinished() : mPageTransition={0}, mIsNeedAnimation={1}", mPageTransition, mIsNeedAnimation);
            base.OnAppearingFinished();

            // Work left after a page transition: the flag is cleared so the next non-transition
            // appearance skips this block.
            if (mPageTransition)
            {
                mPageTransition = false;

                // When the list is empty the label keeps its previous text.
                List<SelfUpdateStatus> updateList = mModel.SelfUpdateStatusList(Watch.Identifier);
                if (updateList.Count > 0)
                {
                    mUpdateVersionLabel.Text = updateList[0].Version;
                }

                // Reached with the flag still set when OnAppearingStarted left it true, for
                // example for a watch in the Another mode, which has no branch that clears it.
                if (mIsNeedAnimation)
                {
                    mIsNeedAnimation = false;
                    mAdjustmentGraph.StartAnimation();
                    mChargedBatteryMeter.StartAnimation();
                    Log.Debug(string.Empty, "HomeStatusCard.OnAppearingFinished() : called mAdjustmentGraph.StartAnimation()");
                }
                else
                {
                    mAdjustmentGraph.DrawGraphFrame();
                }
            }
        }

        /// <summary>
        /// 画面非表示処理が開始される前に呼ばれます。[Override]
        /// </summary>
        /// <param name="isPageTransition">画面遷移時であればTrue</param>
        public override void OnDisappearingStarted(bool isPageTransition)
        {
            Log.Debug(string.Empty, "HomeStatusCard.OnDisappearingStarted()");
            // Only a page transition clears the graph, so the next appearance redraws it from an
            // empty canvas.
            if (isPageTransition)
            {
                mAdjustmentGraph.Clear();
            }

            base.OnDisappearingStarted(isPageTransition);
        }

        #endregion

        #region プロテクティッド関数[Override]

        /// <summary>
        /// アイテムを破棄するときに呼ばれます。[Override]
        /// </summary>
        protected override void DisposeItem()
        {
            Log.Debug(string.Empty, "HomeStatusCard.DisposeItem()");

            // Handlers are removed before the fields are nulled. An equal new delegate matches the
            // one added in InitContent because delegates compare by target and method.
            mAdjustButton.Clicked -= new EventHandler(AdjustButton_Clicked);
            mAdjustButton = null;
            mCorrectionLabel = null;
            mAdjustDateLabel = null;
            mAdjustTimeLabel = null;
            mAdjustmentGraph = null;

            mChargeButton.Clicked -= new EventHandler(ChargeButton_Clicked);
            mChargeButton = null;
            mChargedBatteryMeter = null;

            mUpdateButton.Clicked -= new EventHandler(UpdateButton_Clicked);
            mUpdateButton = null;
            mUpdateVersionLabel = null;

            // The owner event and the connection event are dropped last, so neither can reach the
            // nulled fields after disposal.
            mOwner.OnBatteryAnimation -= HomePage_OnBatteryAnimation;
            mBLEManager.OnConnectionStateUpdated -= new EventHandler<SyraZo.Native.ConnectionStateUpdateEventArgs>(OnConnectionStateUpdated);

            base.DisposeItem();
        }

        #endregion

        #region プライベート関数

        /// <summary>
        /// クリックイベントを処理します。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void AdjustButton_Clicked(object sender, EventArgs e)
        {
            // Each button opens the same detail page type in a different display mode, passing the
            // screen shape and the current watch, and pushes it onto the owner's navigation with a
            // background view.
            HomeSatusPageQXMJ5 page = new HomeSatusPageQXMJ5(HomeSatusPageQXMJ5.DisplayMode.Adjust, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        /// <summary>
        /// クリックイベントを処理します。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void ChargeButton_Clicked(object sender, EventArgs e)
        {
            HomeSatusPageQXMJ5 page = new HomeSatusPageQXMJ5(HomeSatusPageQXMJ5.DisplayMode.Charge, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }

        /// <summary>
        /// クリックイベントを処理します。
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void UpdateButton_Clicked(object sender, EventArgs e)
        {
            HomeSatusPageQXMJ5 page = new HomeSatusPageQXMJ5(HomeSatusPageQXMJ5.DisplayMode.Update, mOblong, Watch);
            mOwner.Navigation.Push(page, AppModel.CreateBackgroundView(true));
        }
        #endregion

        #region プライベート関数
        /// <summary>
        /// ビューに表示する各コントロールを初期化する
        /// </summary>
        private void InitContent()
        {
            Log.Debug(string.Empty, "HomeStatusCard.InitContent()");

            IDordarioTheme theme = App.Model.AppTheme();
            // Controls are added to Elements in display order. LayoutContents finds each one with
            // FindElement and positions it, and SaturateCardItemElement goes through the same
            // list.
            mAdjustButton = new HomeButtonWithChevron(AppResources.self_adjust)
            {
                AutomationId = "ATButton_Adjust"
            };
            mAdjustButton.Clicked += AdjustButton_Clicked;
            
            // IsBehindWatch is false for every control except the graph, which is the only element
            // added with IsBehindWatch true.
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mAdjustButton });

            mCorrectionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustCorrection",DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.latest_correction
            };
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mCorrectionLabel });

            mAdjustDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 18,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " "
            };
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mAdjustDateLabel });

            mAdjustTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_AdjustTime",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = " "
            };
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mAdjustTimeLabel });

            // The graph gets frame, mask and today-point images and passes touches through, so it
            // never blocks the controls around it.
            mAdjustmentGraph = new DordarioHomeStatusGraphView
            {
                State = DordarioGraphView.GraphState.State4,
                GraphFrame = ImageSource.FromFile("cmn_status_graphline"),
                GraphMask = ImageSource.FromFile("cmn_status_graphmusk"),
                GraphTodayPoint = ImageSource.FromFile("cmn_graph_point_white"),
                InputTransparent = true
            };
            // This is the only element with IsBehindWatch set to true.
            Elements.Add(new CardItemElement() { IsBehindWatch = true, View = mAdjustmentGraph });

            mChargeButton = new HomeButtonWithChevron(AppResources.self_charge)
            {
                AutomationId = "ATButton_Charge"
            };
            mChargeButton.Clicked += ChargeButton_Clicked;
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mChargeButton });

            // The meter's visibility is changed later by mode in OnAppearingStarted,
            // SetElementVisibilities and the disconnect handler.
            mChargedBatteryMeter = new DordarioBatteryMeter
            {
                AutomationId = "ATLabel_ChargeLevel",
                State = DordarioBatteryMeter.MetterState.State1
            };
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mChargedBatteryMeter });
            
            mUpdateButton = new HomeButtonWithChevron(AppResources.self_update)
            {
                AutomationId = "ATButton_Update"
            };
            mUpdateButton.Clicked += UpdateButton_Clicked;
            
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mUpdateButton });

            mUpdateVersionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_UpdateDate",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = 12,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey)
            };
            Elements.Add(new CardItemElement() { IsBehindWatch = false, View = mUpdateVersionLabel });
        }

        /// <summary>
        /// ビューの各要素を表示・非表示を設定します。
        /// </summary>
        /// <param name="isVisible">true で表示</param>
        /// <param name="isPageTransition">true で画面遷移時</param>
        public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
        {
            // Elements without a view are skipped, so only real controls are changed.
            foreach (CardItemElement element in Elements)
            {
                if (element.View != null)
                {
                    var view = element.View;
                    // 常時ビジブルなので
                    if ((view == mChargedBatteryMeter) && isVisible)
                    {
                        view.IsVisible = mDisplayMode == DisplayMode.Connected;
                    }
                    // アニメーションフィードバックの問題で
                    else if (view == mAdjustmentGraph)
                    {
                        // Setting the opposite value first makes IsVisible always change, so the
                        // graph gets a visibility change even when the final value equals the old
                        // one.
                        view.IsVisible = !(isVisible);
                        view.IsVisible = isVisible;
                    }
                    else
                    {
                        view.IsVisible = isVisible;
                    }
                }
            }
        }

        /// <summary>
        /// ビューの各コントロールのレイアウトを行います。
        /// </summary>
        /// <param name="parentWidth">親の横幅</param>
        /// <param name="parentHeight">親の縦幅</param>
        public override void LayoutContents(double parentWidth, double parentHeight)
        {
            Log.Debug(string.Empty, "HomeStatusCard.LayoutContents({0}, {1})", parentWidth, parentHeight);
            IDependencyUtils du = DependencyService.Get<IDependencyUtils>();

            // The base layout runs first; the code below then places the watch and each element by
            // absolute bounds.
            base.LayoutContents(parentWidth, parentHeight);

            double vertOffset;
            double vertDecentRatio;

            double adjustButtonRightSideMargin = 133;

            double watchPlateWidth = CardNavigation.WATCH_WIDTH;
            double watchPlateHeight = CardNavigation.WATCH_HEIGHT;
            // The watch plate is centred at x = 35 and at 47% of the parent height; for example, a
            // 300-wide plate in a 600-high parent gives X = 35 - 150 = -115 and Y = 282 minus half
            // the plate height.
            double watchBoundX = 35.0f - (watchPlateWidth / 2.0f);
            double watchBoundY = (parentHeight * 47.0f / 100.0f) - (watchPlateHeight / 2.0f);
            WatchBounds = new XFRectangle(watchBoundX, watchBoundY, watchPlateWidth, watchPlateHeight);

            // The first row starts 82 units from the top.
            double topMargin = 200 - 118;

            // Text columns start 133 from the right edge; for example, a width of 375 gives X =
            // 242. Buttons are moved back by their target offsets so their text lines up with the
            // labels.
            double controlOffsetX = parentWidth - adjustButtonRightSideMargin;
            double controlOffsetY = topMargin;
            FindElement(mAdjustButton).Bounds = new XFRectangle(controlOffsetX - mAdjustButton.TargetOffsetX, controlOffsetY - mAdjustButton.TargetOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            // Each row moves down by the line height minus the font descent plus a fixed gap, so
            // gaps are measured from baselines and not from boxes.
            controlOffsetY += mAdjustButton.TextHeight - mAdjustButton.TextDecent + 17;

            FindElement(mCorrectionLabel).Bounds = new XFRectangle(controlOffsetX, controlOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            vertOffset = du.GetHeight2(mCorrectionLabel);
            vertDecentRatio = du.GetFontMetricsDescent(mCorrectionLabel.DesignFont, mCorrectionLabel.FontSize);
            // The label's measured height and font descent decide the step to the next row; the
            // gap here is 9.
            controlOffsetY += vertOffset - vertDecentRatio + 9;

            FindElement(mAdjustDateLabel).Bounds = new XFRectangle(controlOffsetX, controlOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            vertOffset = du.GetHeight2(mAdjustDateLabel);
            vertDecentRatio = du.GetFontMetricsDescent(mAdjustDateLabel.DesignFont, mAdjustDateLabel.FontSize);
            controlOffsetY += vertOffset - vertDecentRatio + 7;

            FindElement(mAdjustTimeLabel).Bounds = new XFRectangle(controlOffsetX, controlOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);

            // The graph sits 250 in from the right edge, for example at X = 125 for a width of
            // 375, and is 166 high.
            controlOffsetX = parentWidth - (135 + 100) - 15;
            // The graph's Y uses vertDecentRatio, which at this point still holds the date label's
            // descent set a few lines above; changing the order of those measurements moves the
            // graph.
            double graphOffsetY = topMargin + mAdjustButton.TextHeight - mAdjustButton.TextDecent + 60 - (27 - vertDecentRatio + 7);
            FindElement(mAdjustmentGraph).Bounds = new XFRectangle(controlOffsetX, graphOffsetY, AbsoluteLayout.AutoSize, 166);
            
            vertOffset = du.GetHeight2(mAdjustTimeLabel);
            vertDecentRatio = du.GetFontMetricsDescent(mAdjustTimeLabel.DesignFont, mAdjustTimeLabel.FontSize);
            // 16:9 screens leave 176 instead of 150 between the correction time and the charge
            // button.
            double offsetForBaseColor = mOblong ? 150 + 26 : 150;
            controlOffsetX = parentWidth - adjustButtonRightSideMargin;
            controlOffsetY += vertOffset - vertDecentRatio + offsetForBaseColor;
            FindElement(mChargeButton).Bounds = new XFRectangle(controlOffsetX - mChargeButton.TargetOffsetX, controlOffsetY - mChargeButton.TargetOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            controlOffsetY += mChargeButton.TextHeight - mChargeButton.TextDecent + 17;

            FindElement(mChargedBatteryMeter).Bounds = new XFRectangle(controlOffsetX, controlOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            // The meter's HeightRequest plus a gap of 40 on 16:9 screens, or 20 otherwise, comes
            // before the update button.
            controlOffsetY += mChargedBatteryMeter.HeightRequest + (mOblong ? 40 : 20);

            FindElement(mUpdateButton).Bounds = new XFRectangle(controlOffsetX - mUpdateButton.TargetOffsetX, controlOffsetY - mUpdateButton.TargetOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            controlOffsetY += mUpdateButton.TextHeight - mUpdateButton.TextDecent + 17;

            FindElement(mUpdateVersionLabel).Bounds = new XFRectangle(controlOffsetX, controlOffsetY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
        }
        #endregion

        #region イベント処理

        /// <summary>
        /// 接続状態変更時
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void OnConnectionStateUpdated(object sender, SyraZo.Native.ConnectionStateUpdateEventArgs e)
        {
            // Only Disconnected and Connected change anything; other states are ignored.
            Log.Debug(string.Empty, "HomeSatusPageQXMJ5.OnConnectionStateUpdated({0})", e.ConnectionState);
            if (e.ConnectionState == SyraZo.Native.ConnectionState.Disconnected)
            {
                mDisplayMode = DisplayMode.Unconnect;
                if (mChargedBatteryMeter != null)
                {
                    mChargedBatteryMeter.IsVisible = false;
                }
                // A null element sets every element to its mode ceiling, so with the mode now
                // Unconnect the labels and meter drop to 0.25 and the graph to 0.5.
                SaturateCardItemElement(null, 0.0);
            }
            else if (e.ConnectionState == SyraZo.Native.ConnectionState.Connected)
            {
                mDisplayMode = DisplayMode.Connected;
                // A reconnect marks the graph data as stale, so the next appearance during a page
                // transition reloads it.
                mIsNeedGraphData = true;
            }
        }

        private void HomePage_OnBatteryAnimation(double aValue)
        {
            // The owner page drives the meter's opacity directly with the value from its battery
            // animation event.
            mChargedBatteryMeter.Opacity = aValue;
        }

        #endregion

        #region INavigationRootPageImple Members
        /// <summary>
        /// trueのとき画面遷移アニメーションする
        /// </summary>
        /// <param name="willAppear">Appearの場合true、Disappearの場合false</param>
        /// <param name="aAnimate">画面遷移アニメーションの場合はtrue</param>
        public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
        {
            Log.Debug(string.Empty, "HomeStatusCard.InitTransitionAnimations({0}, {1})", willAppear, aAnimate);

            base.InitTransitionAnimations(willAppear, aAnimate);

            // These views fade out together when the card disappears.
            View[] viewsToAlpha = new View[]
            {
                mAdjustButton, mCorrectionLabel, mAdjustDateLabel, mAdjustTimeLabel, mAdjustmentGraph,
                mChargeButton, mChargedBatteryMeter, mUpdateButton, mUpdateVersionLabel
            };

            if (willAppear)
            {
                WatchView watchView = CardNavigation.WatchView;
                CardAnimation watchAlphaAnim;
                    // On appear the watch view fades into the status menu mode from 0 to 1 over
                    // the page animation.
                    watchAlphaAnim = new CardAnimation(0.0f, 1.0f,
                        v =>
                        {
                            watchView.FadeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop, v);
                        }, 0.0f, 1.0f);
                AddPageCardAnimation(watchAlphaAnim);
                
                CardAnimation animAlpha = new CardAnimation(0.0f, 1.0f,
                    o =>
                    {
                        SaturateCardItemElement(null, o);
                    }, 0.0f, 1.0f);
                // Elements are brought to their opacity ceilings through SaturateCardItemElement
                // for each animation value.
                AddPageCardAnimation(animAlpha);
            }
            else
            {
                CardAnimation animAlpha = new CardAnimation(0.0f, 1.0f,
                    o =>
                    {
                        foreach (View view in viewsToAlpha)
                        {
                            // Min only ever lowers opacity while the value runs from 1 to 0, so
                            // views already dimmer than the current value stay as they are.
                            view.Opacity = Math.Min(o, view.Opacity);
                        }
                    }, 1.0f, 0.0f);
                AddPageCardAnimation(animAlpha);
            }
        }

        /// <summary>
        /// トランジションアニメーションが終わったときの処理
        /// </summary>
        /// <param name="willAppear">Appearの場合true、Disappearの場合false</param>
        public override void OnTransitionAnimationFinished(bool willAppear)
        {
            Log.Debug(string.Empty, "HomeStatusCard.OnTransitionAnimationFinished({0})", willAppear);

            base.OnTransitionAnimationFinished(willAppear);

            if (willAppear)
            {
                WatchView watchView = CardNavigation.WatchView;
                // After the transition the watch view settles in the status menu mode and on the
                // world city of the current watch.
                watchView.ChangeCasioMenuMode(WatchView.WatchMode.CasioMenu_StatusTop);

                // The mode is updated only for the two registered watch types; for any other watch
                // the previous mode is kept.
                if (Watch is ConnectingWatch)
                {
                    mDisplayMode = DisplayMode.Connected;
                    watchView.AdjustWorldCity((Watch as ConnectingWatch).WTCity);
                }
                else if (Watch is RegisteredWatch)
                {
                    mDisplayMode = DisplayMode.Unconnect;
                    watchView.AdjustWorldCity((Watch as RegisteredWatch).WTCity);
                }

                // Every element is set to its ceiling for the final mode.
                SaturateCardItemElement(null, 1.0);
            }
        }
        #endregion

        #region ConnectedToAccessory連携時アニメーション制御

        /// <summary>
        /// BT連携直後のアニメーションを構築する
        /// </summary>
        /// <param name="aAnimation">画面全体のアニメーション</param>
        /// <param name="aDuration">画面遷移の速さ( mili sec).</param>
        internal void PrepareConnectedAnimation(Animation aAnimation, double aDuration)
        {
            Log.Debug(string.Empty, "HomeStatusCard.PrepareConnectedAnimation(aAnimation, {0})", aDuration);
            WatchView watchView = CardNavigation.WatchView;
            // The watch view and every element start fully transparent; the sub-animations below
            // bring them back.
            watchView.Opacity = 0;

            foreach (CardItemElement element in Elements)
            {
                element.View.Opacity = 0;
            }

            // Begin and end are fractions of the parent animation. With aDuration 3000 the watch
            // fades in over 0 to 1600/3000, about 0.53 of the run.
            aAnimation.Add(0.0, (200.0 + 1400.0) / aDuration, new Animation(
                o =>
                {
                    watchView.Opacity = o;
                },
                0.0f, 1.0f, Easing.Linear,
                () =>
                {
                    watchView.Opacity = 1;
                }
            ));

            bool isWatchAnimCalculated = false;
            double watchDx = 0.0;
            double watchDy = 0.0;
            // The watch moves from about 0.57 to 0.87 of a 3000 run. The offset to WatchBounds is
            // measured on the first frame, when the watch's real position is known, and then
            // scaled by progress.
            aAnimation.Add((200.0 + 1500.0) / aDuration, (200.0 + 1400.0 + 1000.0) / aDuration, new Animation(
                p =>
                {
                    // The offsets are captured once, so later frames scale a fixed distance rather
                    // than one that shrinks with each translation.
                    if (!isWatchAnimCalculated)
                    {
                        isWatchAnimCalculated = true;
                        watchDx = WatchBounds.X - watchView.X;
                        watchDy = WatchBounds.Y - watchView.Y;
                    }
                    watchView.TranslationX = (watchDx * p);
                    watchView.TranslationY = (watchDy * p);
                },
                0.0f, 1.0f, Easing.CubicInOut,
                () =>
                {
                    // At the end the translation becomes real layout bounds and is reset to zero,
                    // so the watch doesn't end up offset twice.
                    AbsoluteLayout.SetLayoutBounds(watchView, WatchBounds);
                    watchView.TranslationX = 0.0;
                    watchView.TranslationY = 0.0;
                }
            ));

            View[] viewsViewToSaturate = new View[]
            {
                mCorrectionLabel, mAdjustDateLabel, mAdjustTimeLabel,
                mAdjustmentGraph, mUpdateVersionLabel
            };

            // The value is computed but not used below.
            double secondaryViewsGetUntouchDy = (mDisplayMode == DisplayMode.Connected) ? 1.0 : 0.5;
            double totalPlateHeight = mOwner.Navigation.ContentsArea.Height;
            // A sweep value runs from 0 to twice the content height; each element whose top lies
            // above it gets (y - top) / height as its opacity. For example, with height 600, top
            // 300 and y 450 the opacity is 0.25, still capped by the element's ceiling.
            aAnimation.Add((200.0 + 1500.0) / aDuration, (200.0 + 1400.0 + 1000.0) / aDuration, new Animation(
                y =>
                {
                    foreach (CardItemElement element in Elements)
                    {
                        double elementY = element.Bounds.Y;
                        // Elements below the current sweep value are left untouched, so they
                        // appear one after another from top to bottom.
                        if (y >= elementY)
                        {
                            //右端から左端までの距離を左上を基点とした移動に置き換えているので、倍数が入っていない
                            double SatC = (y - elementY) / totalPlateHeight;
                            SaturateCardItemElement(element, SatC);
                        }
                    }
                },
                0.0, 1.0f * totalPlateHeight * 2.0f, Easing.Linear,
                () =>
                {
                    SaturateCardItemElement(null, 0.0);
                }
            ));

            // This animation changes nothing per frame; it is a timer whose finish callback starts
            // the graph and meter animations at 1500 of aDuration.
            aAnimation.Add(0.0 / aDuration, 1500.0 / aDuration, new Animation(
                t =>
                {
                    return;
                },
                0.0f, 1.0f, Easing.Linear,
                () =>
                {
                    // Clearing first makes the graph animation draw from an empty canvas.
                    mAdjustmentGraph.Clear();
                    mAdjustmentGraph.StartAnimation();
                    mChargedBatteryMeter.StartAnimation();
                }
            ));
        }

        /// <summary>
        /// BT連携直後のアニメーションが中断されたときの処置
        /// </summary>
        public void OnAppearingAnimationAborted()
        {
            WatchView watchView = CardNavigation.WatchView;
            // When the connected animation is cut short, the watch is set to full opacity and its
            // final bounds, its position is updated, and the normal end-of-transition handling
            // runs.
            watchView.Opacity = 1.0;
            AbsoluteLayout.SetLayoutBounds(watchView, WatchBounds);
            CardNavigation.UpdateWatchPosition();
            OnTransitionAnimationFinished(true);
        }

        /// <summary>
        /// カードアイテムのエレメントの彩度を設定する
        /// </summary>
        /// <param name="aElement">カードアイテムのエレメント</param>
        /// <param name="aOpacity">不透明度</param>
        internal void SaturateCardItemElement(CardItemElement aElement, double aOpacity)
        {
            View[] viewsViewToSaturate = new View[]
            {
                mCorrectionLabel, mAdjustDateLabel, mAdjustTimeLabel,
                mChargedBatteryMeter, mUpdateVersionLabel
            };
            // Ceilings by mode: views in the list get 1.0 when connected and 0.25 otherwise; the
            // graph gets 1.0 or 0.5; every other element always gets 1.0.
            double SatAlife = (mDisplayMode == DisplayMode.Connected) ? 1.0 : 0.25;

            if (aElement != null)
            {
                // A view not found in the list, such as the three buttons, keeps a ceiling of 1.0.
                double SatC = (System.Array.IndexOf(viewsViewToSaturate, aElement.View) < 0) ? 1.0 : SatAlife;
                if (aElement.View == mAdjustmentGraph)
                {
                    // The graph has its own ceiling, which overrides the list test.
                    SatC = (mDisplayMode == DisplayMode.Connected) ? 1.0 : 0.5;
                }
                // For a single element the requested opacity is capped by the ceiling; for
                // example, 0.8 in Unconnect mode gives 0.25 for a label.
                double SatN = Math.Min(SatC, aOpacity);

                aElement.View.Opacity = SatN;
            }
            else
            {
                // With a null element the opacity argument is not used and every element is set
                // straight to its ceiling.
                foreach (CardItemElement element in Elements)
                {
                    double SatC = (System.Array.IndexOf(viewsViewToSaturate, element.View) < 0) ? 1.0 : SatAlife;
                    if (element.View == mAdjustmentGraph)
                    {
                        SatC = (mDisplayMode == DisplayMode.Connected) ? 1.0 : 0.5;
                    }

                    element.View.Opacity = SatC;
                }
            }
        }
        #endregion
    }
}
