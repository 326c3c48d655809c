/*
 * An abstract home page for one watch, whose concrete subclass is chosen by watch model in Create.
 * The constructor layers a full-size card navigation control, the card elements and a title logo
 * in one absolute layout, calling virtual members that subclasses override. UpdateView re-resolves
 * the current watch from BLEManager, detects connect/disconnect transitions by comparing against
 * IsConnectedLast, calls a subclass hook, and rebuilds the navigation bar's left slot. That slot
 * holds either a battery indicator while connected or an exchange button while disconnected, never
 * both. The exchange button opens an overlay of registered watches, and picking one pushes a new
 * home page or a model selection page. The lifecycle overrides start and stop the card navigation
 * timers, the battery animation and any overlays or popups.
 */
using System;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public abstract partial class HomePage : GarrezoAppPage, IWatchProvider
    {
        /// <summary>
        /// Animation name aborted when the page starts disappearing.
        /// </summary>
        private static readonly string CONNECTED_ANIM_NAME = "home_connected_animation";

        /// <summary>現在表示中の時計情報</summary>
        public SyraZo.IWatch Watch { get; protected set; }

        /// <summary>
        /// Becomes the page Content. Children are added in this order: card navigation, then
        /// foreground card elements, then the title image, so later ones are drawn on top.
        /// </summary>
        protected AbsoluteLayout mLayout;
        private CardNavigationControl mCardNavigation;
        protected BatteryIndicatorView mBatteryIndicator;
        /// <summary>
        /// Only non-null while the app model reports no connection; UpdateNavigationBar swaps it
        /// with mBatteryIndicator.
        /// </summary>
        protected DordarioImageButton mExchangeButton;
        /// <summary>
        /// Created anew on each exchange button click and left referenced afterwards, so
        /// OnDisappearingStarted can hide it.
        /// </summary>
        private BtOnOverlay mBtOnOverlay;

        private DordarioImage mTitleImage;
        protected CardNavigationControl CardNavigation => this.mCardNavigation;
        internal View TitleImage => this.mTitleImage;

        protected bool IsNewWatch { get; set; }
        /// <summary>
        /// Starts false, so the first update that finds a ConnectingWatch counts as a
        /// connection-state change.
        /// </summary>
        protected bool IsConnectedLast { get; set; }

        protected Animation mAppearingAnimation;
        /// <summary>
        /// Compared in OnAnimationAborted to tell this page's appearing animation apart from card
        /// navigation animations.
        /// </summary>
        protected string mAppearingAnimName;
        protected uint mAppearingAnimDuration;

        private IDordarioTheme mHomePageTheme;

        public event BatteryIndicatorView.OnBatteryAnimationHandler OnBatteryAnimation;
        public delegate void OnConnectionStateChangedHandler(bool isConnected);
        /// <summary>
        /// Initialized with an empty handler, so InnerUpdateView can raise it without a null check
        /// when nobody has subscribed.
        /// </summary>
        public event OnConnectionStateChangedHandler OnConnectionStateChanged = (bool a) => { };

        public override bool IsVisiblePageContent
        {
            // The getter reflects only the card content; the setter also toggles the right nav
            // button and whichever left-slot view currently exists.
            get => this.mCardNavigation.IsVisibleCardContent;
            set
            {
                this.mCardNavigation.IsVisibleCardContent = value;
                this.NavigationBar.RightButton.IsVisible = value;
                if (mBatteryIndicator != null) { mBatteryIndicator.IsVisible = value; }
                if (mExchangeButton != null) { mExchangeButton.IsVisible = value; }
            }
        }

        /// <summary>
        /// When false, the battery indicator is never created, started or stopped, and the left
        /// slot only ever gets the exchange button.
        /// </summary>
        protected bool EnableBatteryIndicator { get; set; } = true;

        public static HomePage Create(SyraZo.IWatch watch, bool isNewWatch)
        {
            switch (watch.WatchModel)
            {
                case SyraZo.WatchConstants.WatchModel.QXMJ3:
                    return new HomePageQXMJ3(watch, isNewWatch);
                case SyraZo.WatchConstants.WatchModel.QXMJ5:
                    return new HomePageQXMJ5(watch, isNewWatch);
                case SyraZo.WatchConstants.WatchModel.QXMJ6:
                    return new HomePageQXMJ6(watch, isNewWatch);
                case SyraZo.WatchConstants.WatchModel.QXMJ7:
                    return new HomePageQXMJ7(watch, isNewWatch);
                case SyraZo.WatchConstants.WatchModel.QXMJ8:
                    return new HomePageQXMJ8(watch, isNewWatch);
                // Models without a dedicated page fall back to the QXMJ3 page.
                default:
                    return new HomePageQXMJ3(watch, isNewWatch);
            }
        }

        /// <summary>
        /// Read from the base constructor, so an override runs before the subclass constructor body
        /// and must not depend on fields that body sets.
        /// </summary>
        protected virtual string BackgroundSourceName => "";
        protected virtual string TitleLogoSourceName => "";

        /// <summary>
        /// Being private, it forces subclasses through the constructor that takes a watch.
        /// </summary>
        private HomePage()
        {
        }

        protected virtual uint DefaultCardIndex
        {
            // Card index shown at construction, on ShowDefaultCard, and whenever the connection
            // state changes.
            get { return 1u; }
        }

        protected HomePage(SyraZo.IWatch watch, bool isNewWatch)
        {
            this.Watch = watch;
            this.IsNewWatch = isNewWatch;
            // Cached for UpdateNavigationBar, which builds the exchange button image from it.
            this.mHomePageTheme = App.Model.AppTheme();

            // ホームページ独自の処理
            NavigationBar.BackgroundColor = Color.Transparent;
            // The left slot is then filled later by UpdateNavigationBar.
            NavigationBar.PopLeftView();
            ExpandContentToNavigationBar = true;

            mLayout = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.SizeProportional);
            // The flags together with the bounds (0, 0, 1, 1) make the layout fill its parent;
            // card navigation uses the same pattern.
            AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, 1, 1));

            // A virtual call from the constructor, so like the other overrides it runs before
            // subclass fields are initialized by the subclass constructor.
            var cardItems = CreateCardItems();

            mCardNavigation = CreateNavigationControl(this, this, BackgroundSourceName, cardItems, DefaultCardIndex);
            AbsoluteLayout.SetLayoutFlags(mCardNavigation, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutBounds(mCardNavigation, new Rectangle(0, 0, 1, 1));
            mLayout.Children.Add(mCardNavigation);

            // Each card gets its navigation reference only after the control exists. Views marked
            // behind-watch go into the card navigation, others go on mLayout above it, and null
            // views are skipped.
            foreach (CardItem item in cardItems)
            {
                item.CardNavigation = mCardNavigation;
                foreach (CardItemElement elem in item.Elements)
                {
                    if (elem.View != null)
                    {
                        if (elem.IsBehindWatch)
                        {
                            mCardNavigation.AddViewBehindWatch(elem.View);
                        }
                        else
                        {
                            mLayout.Children.Add(elem.View);
                        }
                    }
                }
            }

            // Its bounds are set only in OnSizeChanged, once navigation bar metrics are known.
            mTitleImage = new DordarioImage() { Source = TitleLogoSourceName, };
            mLayout.Children.Add(mTitleImage);

            Content = mLayout;
        }

        public void UpdateView()
        {
            // Animations are aborted even when the page is terminating; the early return below
            // only skips the rest of the refresh.
            AbortAllAnimations();

            if (this.State == PageState.Terminate) { return; }

            // The battery animation is stopped before the refresh and started after it, so it
            // restarts against the updated indicator state.
            StopBatteryIndicatorAnimation();
            InnerUpdateView();
            StartBatteryIndicatorAnimation();
            mCardNavigation.StartClockUpdater();

            Navigation.IsUserInteractionEnable = true;
        }

        protected void StartBatteryIndicatorAnimation()
        {
            if (EnableBatteryIndicator) { mBatteryIndicator?.StartAnimationIfNecessary(OnBatteryAnimation); }
        }

        protected void StopBatteryIndicatorAnimation()
        {
            if (EnableBatteryIndicator) { mBatteryIndicator?.StopAnimation(); }
        }

        /// <returns>接続状態が変化したらtrue</returns>
        protected bool InnerUpdateView()
        {
            // The watch is resolved in this order: a connecting watch with the same identifier,
            // then the registered watch with that identifier, then the last connected watch. A
            // connecting watch with a different identifier leaves Watch unchanged.
            SyraZo.IWatch newWatch = SyraZo.BLEManager.Instance.ConnectingWatch;
            if (newWatch != null)
            {
                if (newWatch.Identifier == this.Watch.Identifier)
                {
                    this.Watch = newWatch;
                }
                else
                {
                    SyraZo.Log.Warn("", "unexpected watch (if AutoTimeConnect, no problem.)");
                }
            }
            else
            {
                newWatch = SyraZo.BLEManager.Instance.RegisteredWatches.Find(obj => obj.Identifier == this.Watch.Identifier);
                if (newWatch == null)
                {
                    // リストから削除されていたらホーム画面では最後に接続した時計に設定する処理が必要
                    newWatch = SyraZo.BLEManager.Instance.LastConnectedWatch;
                }
                this.Watch = newWatch;
            }

            // Example: with IsConnectedLast false and Watch now a ConnectingWatch, result is true
            // and IsConnectedLast becomes true. The next call with the same watch yields false.
            var b = this.GetWatch() is SyraZo.ConnectingWatch;
            var result = !(b == IsConnectedLast);
            this.IsConnectedLast = b;

            // Subclasses refresh their views before the default card is reselected and before the
            // event is raised.
            this.InnerUpdateViewImpl(result);

            if (result)
            {
                // 接続状態が変化したときはデフォルトカードを開く。
                this.CardNavigation.SetCardIndex(this.DefaultCardIndex, false);
                this.OnConnectionStateChanged(b);
            }

            // Runs on every update, not only on changes, so the battery level shown in the nav bar
            // stays current.
            this.UpdateNavigationBar();
            return result;
        }

        protected virtual void InnerUpdateViewImpl(bool isConnectionStateChanged)
        {
        }

        // ーーー ユーザー操作、システムイベント ーーー
        public void ShowDefaultCard()
        {
            mCardNavigation.SetCardIndex(DefaultCardIndex, false);
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            // The separator is cleared on each appearance, along with the card navigation's
            // animation state and watch position.
            NavigationBar.SeparatorColor = Color.Transparent;

            mCardNavigation.ResetAnimation();
            mCardNavigation.UpdateWatchPosition();
        }

        public override void OnSizeChanged()
        {
            base.OnSizeChanged();

            var cy = this.NavigationBar.Content.Bounds.Center.Y - 5;
            // Centers a 210×10 logo horizontally, and vertically on the nav bar content's center
            // line. Example: a width of 375 gives x = (375 - 210) / 2 = 82.5, and y is the center
            // minus 5.
            AbsoluteLayout.SetLayoutBounds(this.mTitleImage, new Rectangle((Navigation.ContentsArea.Width - 210) / 2, cy, 210, 10));

            if (mCardNavigation != null)
            {
                // Card navigation is laid out to the full contents area, matching the content's
                // extension under the navigation bar.
                mCardNavigation.InitializeLayout(Navigation.ContentsArea.Width, Navigation.ContentsArea.Height, true);
            }
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            // The location permission check is skipped in demo mode.
            if (!App.Model.IsDemoMode)
            {
                // ロケーション許諾確認
                CheckLocationPermission();
            }
        }

        protected override void OnDisappearingStarted()
        {
            base.OnDisappearingStarted();

            // Timers, the exchange overlay, the battery animation, the connected animation and the
            // location popup are all stopped or closed here, so nothing keeps running behind a
            // covering page.
            mCardNavigation.StopWatchMoveAnimationTimer();
            mCardNavigation.StopClockUpdater();
            mCardNavigation.OnDisappearingStarted();

            if (mBtOnOverlay != null)
            {
                Navigation.HideOverlay(mBtOnOverlay);
            }

            if (EnableBatteryIndicator) { mBatteryIndicator?.StopAnimation(); }

            this.AbortAnimation(CONNECTED_ANIM_NAME);

            // ロケーションポップアップは即閉じ
            HideLocationPermission();

        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            mCardNavigation.OnDisappearingFinished();
            // The card navigation is disposed only when Navigation reports a negative index for
            // this page; while the page is still in the stack, it is kept for reuse.
            if (this.Navigation.PageIndex(this) < 0)
            {
                mCardNavigation.Dispose();
            }

            // An appearing animation still set when disappearing finishes is treated as aborted,
            // so subclasses can clean it up.
            if (mAppearingAnimation != null)
            {
                OnAppearingAnimationAborted();
            }
        }

        protected override void OnAnimationAborted(string name)
        {
            base.OnAnimationAborted(name);

            // The name is cleared before the hook runs. Other names are passed on to the card
            // navigation.
            if (name == mAppearingAnimName)
            {
                mAppearingAnimName = null;
                if (mAppearingAnimation != null)
                {
                    OnAppearingAnimationAborted();
                }
            }
            else
            {
                mCardNavigation.OnAnimationAborted(name);
            }
        }

        protected virtual void OnAppearingAnimationAborted()
        {
        }

        internal bool IsAppearingAnimationFinished
        {
            get
            {
                // False before appearing, true once appearing has passed. While appearing, it
                // becomes true only after a subclass sets mAppearingAnimation back to null.
                switch (this.State)
                {
                    case PageState.Created:
                    case PageState.Initializing:
                    case PageState.Initialized:
                        return false;
                    case PageState.Appearing:
                        return mAppearingAnimation == null;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// 設定ボタンが押された時
        /// </summary>
        protected override void OnSettingsNavigationClicked()
        {
            var model = new SettingsPage();
            Navigation.Push(model, AppModel.CreateBackgroundView(true), true, null, null, false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Back is offered to the card navigation first, then used to leave demo mode, and only
            // otherwise passed to the base page.
            bool result = mCardNavigation.OnBackButtonPressed();

            if (!result)
            {
                if (App.Model.IsDemoMode)
                {
                    App.Model.EscapeDemoMode(true);
                    result = true;
                }
            }

            if (!result)
            {
                result = base.OnBackButtonPressed();
            }

            return result;
        }

        protected virtual void PrepareConnectedAnimation()
        {
        }

        protected void MExchangeButton_Clicked(object sender, EventArgs e)
        {

            // The overlay is sized to the contents area, listed with the registered watches and
            // told the current watch's identifier. ItemSelected is attached after it is shown.
            mBtOnOverlay = new BtOnOverlay();
            mBtOnOverlay.WidthRequest = Navigation.ContentsArea.Width;
            mBtOnOverlay.HeightRequest = Navigation.ContentsArea.Height;
            AbsoluteLayout.SetLayoutBounds(mBtOnOverlay, new Rectangle(0, 0, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height));
            mBtOnOverlay.ListRegisteredWatch = SyraZo.BLEManager.Instance.RegisteredWatches;
            mBtOnOverlay.BehindWatch = Watch.Identifier;
            Navigation.ShowOverlay(mBtOnOverlay);
            mBtOnOverlay.ItemSelected += SelectItem;
            SendScreenTracker(Resx.ScreenNameResources.sr_bton_guide);
        }

        private void SelectItem(object sender, EventArgs e)
        {
            // A selected watch opens a fresh home page for it with isNewWatch false. With no
            // selection, the model selection page opens instead; the overlay is hidden in both
            // cases.
            if (mBtOnOverlay.SelectWatch != null)
            {
                var watch = mBtOnOverlay.SelectWatch;
                var homepage = HomePage.Create(watch, false);
                // The third argument is true only on iOS, where the other pushes on this page pass
                // true. The callback removes all background pages.
                Navigation.Push(homepage, AppModel.CreateHomeBackgroundView(homepage.Watch), Device.RuntimePlatform == Device.iOS, null, () => Navigation.RemoveAllBackgroundPages(), false);
            }
            else
            {
                // ペアリングリストにない場合は 機種選択画面に遷移
                var modelSelect = new ModelSelectPage(true);
                Navigation.Push(modelSelect, AppModel.CreateBackgroundView(true), true, null, null, false);
            }
            Navigation.HideOverlay(mBtOnOverlay);
        }

        public override void ShowBtOffPopup()
        {
            // The navigation bar is brought in line with the connection state before the base
            // class shows the popup.
            UpdateNavigationBar();
            base.ShowBtOffPopup();
        }

        protected void UpdateNavigationBar()
        {
            var theme = mHomePageTheme;
            // The left slot follows App.Model.IsConnected rather than this page's Watch.
            if (App.Model != null && App.Model.IsConnected)
            {
                if (mExchangeButton != null)
                {
                    // The exchange button is unsubscribed and dropped so that a later disconnect
                    // creates a new one.
                    this.NavigationBar.PopLeftView();
                    mExchangeButton.Clicked -= MExchangeButton_Clicked;
                    mExchangeButton = null;
                }

                if (EnableBatteryIndicator)
                {
                    // The battery indicator is created once per connected period; later calls only
                    // refresh its level.
                    if (mBatteryIndicator == null)
                    {
                        mBatteryIndicator = new BatteryIndicatorView(this);
                        this.NavigationBar.PushLeftView(mBatteryIndicator);

                    }
                    var connectedWatch = App.Model.ConnectingWatch as SyraZo.ConnectingWatch;
                    mBatteryIndicator.BatteryLevel = connectedWatch.BatteryLevel;
                }
            }
            else
            {
                // The indicator's animation is stopped and the reference cleared, so reconnecting
                // builds a new indicator.
                if (EnableBatteryIndicator && mBatteryIndicator != null)
                {
                    this.NavigationBar.PopLeftView();
                    mBatteryIndicator.StopAnimation();
                    mBatteryIndicator = null;
                }

                if (mExchangeButton == null)
                {
                    mExchangeButton = new DordarioImageButton()
                    {
                        AutomationId = "ATButton_Exchange",
                        Margin = new Thickness(9, 0, 0, 0),
                        Source = theme.GetImageString(AppTheme.IMAGE_BARBUTTON_EXCHANGE),
                    };
                    mExchangeButton.Clicked += MExchangeButton_Clicked;
                    this.NavigationBar.PushLeftView(mExchangeButton);
                }
            }

            this.SettingsNavigationEnabled = true;
            var right = NavigationBar.RightButton;
            // The right button stays disabled in VirtualWatchMode.
            right.IsEnabled = SyraZo.Library.Instance.RunningMode != SyraZo.RunningMode.VirtualWatchMode;
        }

        public SyraZo.IWatch GetWatch()
        {
            return this.Watch;
        }

        public SyraZo.CityTimeInfo HTCityTimeInfo()
        {
            var watch = GetWatch();
            // Both watch types expose HTCityTimeInfo. Any other type, including a null Watch,
            // yields null.
            if (watch is SyraZo.ConnectingWatch)
            {
                return ((SyraZo.ConnectingWatch)watch).HTCityTimeInfo;
            }
            else if (watch is SyraZo.RegisteredWatch)
            {
                return ((SyraZo.RegisteredWatch)watch).HTCityTimeInfo;
            }
            return null;
        }
    }
}
