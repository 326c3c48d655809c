/*
 * Builds the home screen as a card navigation control holding three cards in order (guide, status,
 * world time), and on each appearance refreshes the view and may run a 2.8 s "connected"
 * animation. OnAppearingStarted builds mAppearingAnimation, either through the status card or
 * through PrepareConnectedAnimation for the other cards, and OnAppearingFinished plays it with
 * user input and the clock updater held off until it completes. The abort handlers put the watch
 * view and card elements straight into their final state and re-enable input.
 * OnDisappearingStarted records the Bluetooth-off popup state so the next appearance can call the
 * popup check once.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex {
	/// <summary>
	/// 「ホーム」画面。
	/// </summary>
	public class HomePageQXMJ6 : HomePage {
		/// <summary>
		/// Total connected-animation length in milliseconds; the phases in
		/// PrepareConnectedAnimation are fractions of it, e.g. 1600 / 2800 ≈ 0.571.
		/// </summary>
		private static readonly uint CONNECTED_ANIM_DURATION = 2800;

		private bool mIsFirstTime = true;

		private HomeWorldtimeCardQXMJ6 mWorldtimeCard;
		private HomeStatusCardQXMJ6 mHomeStatusCard;
		private BtOnOverlay mBtOnOverlay;
		private bool mIsShowBtOffOverlay;

		public IWatch Watch { get; private set; }
		/// <summary>エアナビ用画面名称の取得</summary>
		/// <value>継承後の画面名称</value>
		protected override String ScreenNameForAnalytics { get { return ScreenNameResources.sr_renlelor_home;} }
		/// <summary>
		/// The cast relies on CardNavigation being the CardNavigationControlQXMJ6 built by
		/// CreateNavigationControl; any other control type makes it throw InvalidCastException.
		/// </summary>
		protected override String DAOverlayBackgroundImage {
			get {
				CardNavigationControlQXMJ6 cardNav = (CardNavigationControlQXMJ6)CardNavigation;
				return cardNav.BgEnvFilename;
			}
		}

		/// <summary>
		/// Creates the card items.
		/// </summary>
		protected override List<CardItem> CreateCardItems() {
			// List order fixes the card indices: guide 0, status 1, world time 2.
			List<CardItem> cardItems = new List<CardItem>();

			// "GUIDE screen"
			var homeGuideCardQXMJ6Item = new HomeGuideCardQXMJ6(this, this);
			cardItems.Add(homeGuideCardQXMJ6Item);

			// "Home".
			mHomeStatusCard = new HomeStatusCardQXMJ6(this);
			cardItems.Add(mHomeStatusCard);

			// "World timer".
			mWorldtimeCard = new HomeWorldtimeCardQXMJ6(this);
			cardItems.Add(mWorldtimeCard);

			// Each card gets the page's navigation control only after all cards exist, so all
			// three share one reference.
			homeGuideCardQXMJ6Item.CardNavigation = CardNavigation;
			mHomeStatusCard.CardNavigation = CardNavigation;
			mWorldtimeCard.CardNavigation = CardNavigation;
			return cardItems;
		}

		/// <summary>
		/// Creates the navigation control.
		/// </summary>
		/// <returns>The navigation control.</returns>
		/// <param name="owner">Owner.</param>
		/// <param name="backgroundImage">Background image.</param>
		/// <param name="cardItems">Card items.</param>
		/// <param name="defaultItemIndex">Default item index.</param>
		protected override CardNavigationControl CreateNavigationControl(GarrezoAppPage owner, IWatchProvider watchProvider, String backgroundImage, IList<CardItem> cardItems, uint defaultItemIndex = 0)
		{
			return new CardNavigationControlQXMJ6(owner, watchProvider, backgroundImage, cardItems, defaultItemIndex);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HomePageQXMJ6"/> class.
		/// </summary>
		/// <param name="watch">Watch.</param>
		/// <param name="isNewWatch">If set to <c>true</c> is new watch.</param>
		public HomePageQXMJ6(IWatch watch, bool isNewWatch)
			: base(watch, isNewWatch) {
		}

		protected override void OnAppearingStarted() {
			base.OnAppearingStarted();

			if (Navigation.PageAt(Navigation.CountPages - 1) is ConnectingPage) {
								// VS画像を接続ボタン押下画像に切り替えるために、接続画面の直前に
							// VSのキャッシュを破棄しています。なのでここでキャッシュを再生
							// （リソースファイルからの再読み込みを含む）しなくてはいけません。
							CardNavigation.SetCardIndex(DefaultCardIndex, false);
			}

			// A true result selects the connected-animation path below; false only refreshes the
			// status card if it is showing.
			var iWasConnected = InnerUpdateView();

			// Cause redrawing of each card. (solve [#226384])
			CardNavigation.OnAppearingStarted();

		// 環境背景に応じたステータスバー色に設定する
			if (Device.RuntimePlatform == Device.Android)
			{
				// On Android the status bar colour follows the watch's environmental background;
				// OnDisappearingStarted restores the app default.
				var envBgFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(GetWatch());
				this.Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(envBgFilename);
				this.StatusBarBackgroundVisible = true;
			}

			if (iWasConnected) {
				// A still-running appearing animation is aborted before a new one is built so two
				// never drive the same views; input stays disabled until the completion callback
				// in OnAppearingFinished.
				if (mAppearingAnimName != null) {
					AbortAnimation(mAppearingAnimName);
					mAppearingAnimName = null;
				}
				Navigation.IsUserInteractionEnable = false;
				mAppearingAnimation = new Animation();

				CardNavigationControlQXMJ6 navControl = (CardNavigationControlQXMJ6)CardNavigation;
				// The status card fills mAppearingAnimation itself, and the other cards use
				// PrepareConnectedAnimation; both paths set the duration to 2800 ms.
				if (navControl.CurrentCard is HomeStatusCardQXMJ6) {
					mAppearingAnimDuration = CONNECTED_ANIM_DURATION;
					var cardItem = (HomeStatusCardQXMJ6)navControl.CurrentCard;
					cardItem.PrepareConnectedAnimation(mAppearingAnimation, mAppearingAnimDuration);
				} else {	// 'world timer' or 'guide' page.
					PrepareConnectedAnimation();
				}
			} else {
				if (CardNavigation.CurrentCard is HomeStatusCardQXMJ6) {
					// ＜対応不具合賞NO.437＞以下で表示するよう変更（なぜか、遷移後は表示されなかったもよう）
					HomeStatusCardQXMJ6 card = (HomeStatusCardQXMJ6)CardNavigation.CurrentCard;
					card.SaturateCardItemElement(null, 0);
				}
			}

			// mIsFirstTime is reset on each disappearance, so the popup check runs at most once
			// per appearance and only if a Bluetooth-off popup was showing when the page was left.
			if (mIsShowBtOffOverlay && mIsFirstTime) {
				mIsFirstTime = false;
				App.Model.ShowBluetoothOffPopupIfNeed();
			}
		}
		

		protected override void OnAppearingFinished() {
			base.OnAppearingFinished();
			UpdateNavigationBar();
			CardNavigation.OnAppearingFinished();
			// The watch view is centred horizontally before playing: x = (contents width − watch
			// width) / 2, e.g. (360 − 200) / 2 = 80, which is also the start point the slide phase
			// measures its offset from.
			if (mAppearingAnimation != null) {
				Navigation.IsUserInteractionEnable = false;
				CardNavigation.StopClockUpdater();
				var watchBounds = CardNavigation.WatchView.Bounds;
				AbsoluteLayout.SetLayoutBounds(CardNavigation.WatchView, new Rectangle((Navigation.ContentsArea.Width - watchBounds.Width) / 2, watchBounds.Y, watchBounds.Width, watchBounds.Height));
				// The completion callback clears both animation fields so later abort handlers see
				// nothing pending, then restarts the battery indicator, the clock and input.
				mAppearingAnimName = StartAnimation(mAppearingAnimation, mAppearingAnimDuration, null, () => {
					mAppearingAnimName = null;
					mAppearingAnimation = null;
					//＜対応不具合賞NO.437＞以下で表示するよう変更（なぜか、遷移後は表示されなかったもよう）
					StartBatteryIndicatorAnimation();

					CardNavigation.StartClockUpdater();
					Navigation.IsUserInteractionEnable = true;
				},
				30);
			} else {
				CardNavigation.StartClockUpdater();
				//＜対応不具合賞NO.437＞以下で表示するよう変更（なぜか、遷移後は表示されなかったもよう）
				StartBatteryIndicatorAnimation();
				Navigation.IsUserInteractionEnable = true;
			}
		}

		/// <summary>
		/// Raises the animation aborted event.
		/// </summary>
		protected override void OnAppearingAnimationAborted() {
			// For guide and world-time cards, OnConnectedAnimationAborted snaps views to their end
			// state and re-enables input, and the clock updater is restarted. The status card
			// resets itself instead.
			if (mAppearingAnimation != null) {
				if (!(CardNavigation.CurrentCard is HomeStatusCardQXMJ6)) {
					OnConnectedAnimationAborted();
					CardNavigation.StartClockUpdater();
					return;
				}
				mAppearingAnimation = null;
				mHomeStatusCard.OnAppearingAnimationAborted();
				Navigation.IsUserInteractionEnable = true;
			}
		}

		protected override void OnDisappearingStarted() {

			// Captured before leaving so the next OnAppearingStarted knows whether to repeat the
			// Bluetooth-off popup check.
			mIsShowBtOffOverlay = IsBtOffPopup();
			mIsFirstTime = true;

			//＜対応不具合賞NO.440＞Blockbox View非接続時の後始末を追加(ホームのアニメーションが画面遷移と関連しているせい？)
			mAppearingAnimation = null;

			// 色を元に戻す
			if (Device.RuntimePlatform == Device.Android)
			{
				this.Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
			}

			base.OnDisappearingStarted();
		}

		/// <summary>
		/// Raises the animation aborted event.
		/// </summary>
		/// <param name="name">Name.</param>
		protected override void OnAnimationAborted(String name) {
			base.OnAnimationAborted(name);
		}

		/// <summary>
		/// Snaps the current card to its end state: the watch is opaque at card.WatchBounds with no
		/// translation, and every element is fully opaque. It does nothing when no animation is
		/// pending.
		/// </summary>
		private void OnConnectedAnimationAborted() {
			if (mAppearingAnimation != null) {
				mAppearingAnimation = null;
				var watchView = CardNavigation.WatchView;
				var card = CardNavigation.CardItems[(int)CardNavigation.CardIndex];
				//`17.03.01 SD`用固有 ↓
				watchView.Opacity = 1;
				AbsoluteLayout.SetLayoutFlags(watchView, AbsoluteLayoutFlags.None);
				AbsoluteLayout.SetLayoutBounds(watchView, card.WatchBounds);
				watchView.TranslationX = 0;			// ＜対応不具合賞NO.429＞避けのために修正
				watchView.TranslationY = 0;			// ＜対応不具合賞NO.429＞避けのために修正
				foreach(var elem in card.Elements) {
					elem.View.Opacity = 1;
				}
				Navigation.IsUserInteractionEnable = true;
			}
		}

		/// <summary>
		/// Prepares the connected animation.
		/// </summary>
		/// <remarks>一部ジェネリック箇所を新機種用に変更しています</remarks>
		protected override void PrepareConnectedAnimation() {
			// Hides the watch and all elements, then adds three phases: 0–1600 ms (0–0.571) fades
			// the watch in, and 1700–2600 ms (0.607–0.929) slides the watch into its card position
			// while elements fade in from top to bottom.
			var watchView = CardNavigation.WatchView;
			//`17.03.01 SD`用固有 ↓
			watchView.Opacity = 0;
			var card = CardNavigation.CardItems[(int)CardNavigation.CardIndex];
			foreach (var elem in card.Elements) {
				//`17.03.01 SD`用固有 ↓	 要素は非表示（フェードイン表)
				elem.View.Opacity = 0;
			}

			//`17.03.01 SD`用固有 ↓		2.8sで行う
			mAppearingAnimDuration = CONNECTED_ANIM_DURATION;

			// 1.6s####
			mAppearingAnimation.Add(0.0d, 1600f / mAppearingAnimDuration,
									new Animation((double o) => {
				//`17.03.01 SD`用固有 ↓
// Control WatchView's fade-in.
								watchView.Opacity = o;
																}, 0.0d, 1.0d));
			// 0.9s####
			bool isWatchAnimCalculated = false;
			// The offsets are computed on the first tick, not here, because the watch only gets
			// its centred position in OnAppearingFinished. Example: target X 20, centred X 80
			// gives dx = −60, so at p = 0.5 TranslationX is −30.
			double watchDx = 0.0d;
			double watchDy = 0.0d;
			mAppearingAnimation.Add(1700f / mAppearingAnimDuration, 2600f / mAppearingAnimDuration,
									new Animation((double p) => {
				if (!isWatchAnimCalculated) {
					isWatchAnimCalculated = true;
																//`17.03.01 SD`用固有 ↓
					watchDx = card.WatchBounds.X - watchView.X;
					watchDy = card.WatchBounds.Y - watchView.Y;
				}
																//`17.03.01 SD`用固有 ↓
				watchView.TranslationX = watchDx * p;
				watchView.TranslationY = watchDy * p;
			}, 0.0d, 1.0d, Easing.CubicOut, () => {
																// Animation Finished.
																//`17.03.01 SD`用固有 ↓
				AbsoluteLayout.SetLayoutBounds(watchView, card.WatchBounds);
				// When the slide ends, the target is moved into the layout bounds and the
				// translation is cleared, so the final position holds without a transform.
				watchView.TranslationX = 0;
				watchView.TranslationY = 0;
			}));
			// 画面高分のコンテンツ表示アニメーション
			mAppearingAnimation.Add(1700f / mAppearingAnimDuration, 2600f / mAppearingAnimDuration,
									new Animation((double y) => {
				// The sweep value y runs from 0 to twice the contents height H. An element at Y
				// starts fading in once y passes Y and is opaque at Y + H; with H = 600 and Y =
				// 300, y = 600 gives opacity 0.5. Any element with Y ≤ H reaches full opacity.
				foreach (var elem in card.Elements) {
					var elemY = elem.Bounds.Y;
					if (y >= elemY) {
						double p = Math.Min(1.0d, (y - elemY) / Navigation.ContentsArea.Height);
						elem.View.Opacity = p;
					}
				}
			}, 0.0d, Navigation.ContentsArea.Height * 2.0d, Easing.Linear, null));
		}

		private void ShowBrandSelectPage() {
            var page = new BrandSelectPage();
            // Pushes the brand selection page over a background view made by
            // AppModel.CreateBackgroundView(true).
            Navigation.Push(page, AppModel.CreateBackgroundView (true));
		}

	}
}
