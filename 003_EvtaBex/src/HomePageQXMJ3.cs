/*
 * A home page that builds three cards, guide, status and world time, all sharing the page's card
 * navigation, and plays a connected-watch animation when it appears. OnAppearingStarted uses
 * InnerUpdateView to decide whether to animate and builds mAppearingAnimation, through the status
 * card when that card is current and through PrepareConnectedAnimation otherwise.
 * OnAppearingFinished runs that animation with user input disabled and the clock updater stopped,
 * restoring both in its finished callback. Abort handlers bring the views back to their resting
 * state, and OnDisappearingStarted records whether the Bluetooth-off popup was up so the next
 * appearance can show it again once.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace EvtaBex
{
	public class HomePageQXMJ3 : HomePage
	{
		#region Members

		/// <summary>
		/// Total length in milliseconds; PrepareConnectedAnimation expresses its phases as
		/// fractions of it.
		/// </summary>
		private readonly static uint CONNECTED_ANIM_DURATION =2800u;

		private HomeWorldtimeCardQXMJ3 mWorldtimeCard;
		private HomeStatusCardQXMJ3 mHomeStatusCard;
		private BtOnOverlay mBtOnOverlay;
		private bool mIsShowBtOffOverlay;

		public IWatch Watch { get; private set; }

		/// <summary>
		/// Reset to true on every disappearing and cleared once the Bluetooth popup is shown, so
		/// the popup appears at most once per appearance.
		/// </summary>
		private bool mIsFirstTime = true; /* ãƒšãƒ¼ã‚¸ç§»å‹•ã‚’æŠœã‘ã¦ãã¦ã—ã¾ã„ã€ã€Œæˆ»ã‚‹ã€ã‚’æŽ¨ã—ãŸã¨ãã«ä¸€åº¦ã—ã‹è­¦å‘Šã—ãªã„ç‚ºã®å›žé¿ç­– */

		#endregion
		#region Properties

		protected override string ScreenNameForAnalytics => Resx.ScreenNameResources.sr_renlelor_home;
		/// <summary>
		/// The cast relies on CreateNavigationControl having produced a CardNavigationControlQXMJ3.
		/// </summary>
		protected override string DAOverlayBackgroundImage {
			get {
				var cardNavigation = CardNavigation as CardNavigationControlQXMJ3;
				return cardNavigation.BgEnvFilename;
			}
		}
		#endregion

		public HomePageQXMJ3(IWatch watch, bool isNewWatch)
			 : base(watch, isNewWatch)
		{ }

		/// <summary>
		/// The guide card receives this page as both owner and watch provider; list order fixes
		/// each card's index.
		/// </summary>
		protected override List<CardItem> CreateCardItems()
		{
			var cardItems = new List<CardItem>();

			HomeGuideCardQXMJ3 homeGuideCard = new HomeGuideCardQXMJ3(this, this);
			cardItems.Add(homeGuideCard);
			mHomeStatusCard = new HomeStatusCardQXMJ3(this);
			cardItems.Add(mHomeStatusCard);
			mWorldtimeCard = new HomeWorldtimeCardQXMJ3(this);
			cardItems.Add(mWorldtimeCard);

			homeGuideCard.CardNavigation = CardNavigation;
			mHomeStatusCard.CardNavigation = CardNavigation;
			mWorldtimeCard.CardNavigation = CardNavigation;

			return cardItems;
		}

		protected override CardNavigationControl CreateNavigationControl(GarrezoAppPage owner, IWatchProvider watchProvider, string backgroundImage, IList<CardItem> cardItems, uint defaultItemIndex = 0)
		{
			return new CardNavigationControlQXMJ3(owner, watchProvider, backgroundImage, cardItems, defaultItemIndex);
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();

			// When the page at the top of the navigation stack is a ConnectingPage, the default
			// card is selected without animation.
			if (Navigation.PageAt(Navigation.CountPages - 1) is ConnectingPage)
			{
				CardNavigation.SetCardIndex(DefaultCardIndex, animated: false);
			}
			bool useAnim = InnerUpdateView();
			CardNavigation.OnAppearingStarted();

			if (Device.RuntimePlatform == Device.Android)
			{
				var envFilename =  CardNavigationControl.GetEnvironmentalBackgroundFilename(GetWatch());
				Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(envFilename);
                StatusBarBackgroundVisible = true;
            }
			if (useAnim)
			{
				// Any appearing animation still running is aborted before a new one is built into
				// the shared field.
				if (mAppearingAnimName != null)
				{
					AbortAnimation(mAppearingAnimName);
					mAppearingAnimName = null;
				}
				Navigation.IsUserInteractionEnable = false;
				mAppearingAnimation = new Animation();

				var cardNavigation =  CardNavigation as CardNavigationControlQXMJ3;
				// The status card fills the shared animation itself with the 2800 ms duration;
				// every other card gets the page's own connected animation.
				if (cardNavigation.CurrentCard is HomeStatusCardQXMJ3)
				{
					//ã‚«ãƒ¼ãƒ‰ã®åˆ‡ã‚Šæ›¿ãˆã‚’æ¤œå‡ºã—ã¦ã‚¢ãƒ‹ãƒ¡ãƒ¼ã‚·ãƒ§ãƒ³ã™ã‚‹
					mAppearingAnimDuration = CONNECTED_ANIM_DURATION;
					var status = (HomeStatusCardQXMJ3) cardNavigation.CurrentCard;
					status.PrepareConnectedAnimation(mAppearingAnimation, mAppearingAnimDuration);
				}
				else
				{
					PrepareConnectedAnimation();
				}
			}
			else
			{
				if (CardNavigation.CurrentCard is HomeStatusCardQXMJ3)
				{
					var status = (HomeStatusCardQXMJ3) CardNavigation.CurrentCard;
					status.SaturateCardItemElement(null, 0);
				}
            }

            // Only when a Bluetooth-off popup was up at the last disappearing.
            if (mIsShowBtOffOverlay && mIsFirstTime)
            {
                mIsFirstTime = false;
                App.Model.ShowBluetoothOffPopupIfNeed();
            }

        }

		protected override void OnAppearingFinished()
		{
			base.OnAppearingFinished();
			UpdateNavigationBar();
			CardNavigation.OnAppearingFinished();

			// Non-null only when OnAppearingStarted built an animation and nothing cleared it
			// since.
			if (mAppearingAnimation != null)
			{
				Navigation.IsUserInteractionEnable = false;
				CardNavigation.StopClockUpdater();
				// Before animating, the watch view is re-centred horizontally within the contents
				// area, keeping its Y and size.
				var r = CardNavigation.WatchView.Bounds;

				AbsoluteLayout.SetLayoutBounds(CardNavigation.WatchView,
					 new Rectangle((Navigation.ContentsArea.Width - r.Width) / 2, r.Y, r.Width, r.Height));

				// Runs at rate 30 for the chosen duration; the finished callback clears both
				// animation fields before restarting the battery indicator, the clock and user
				// input.
				mAppearingAnimName = StartAnimation(
						mAppearingAnimation,
						mAppearingAnimDuration,
						finished: () =>
						{
							mAppearingAnimName = null;
							mAppearingAnimation = null;
							StartBatteryIndicatorAnimation();
							CardNavigation.StartClockUpdater();
							Navigation.IsUserInteractionEnable = true;
						}, rate: 30);
			}
			else
			{
				CardNavigation.StartClockUpdater();
				StartBatteryIndicatorAnimation();
				Navigation.IsUserInteractionEnable = true;
			}
		}

		/// <summary>
		/// For a non-status card the views are reset and the clock restarted; for the status card
		/// the card restores itself and input is re-enabled. With no animation built nothing
		/// happens.
		/// </summary>
		protected override void OnAppearingAnimationAborted()
		{
			if (mAppearingAnimation != null && !(CardNavigation.CurrentCard is HomeStatusCardQXMJ3))
			{
				OnConnectedAnimationAborted();
				CardNavigation.StartClockUpdater();
			}
			else if (mAppearingAnimation != null)
			{
				mAppearingAnimation = null;
				mHomeStatusCard.OnAppearingAnimationAborted();
				Navigation.IsUserInteractionEnable = true;
			}
		}

		protected override void OnDisappearingStarted()
		{
            // Clearing mAppearingAnimation here stops a stale animation from starting in
            // OnAppearingFinished.
            mIsShowBtOffOverlay = IsBtOffPopup();
            mIsFirstTime = true;
            mAppearingAnimation = null;
            if (Device.RuntimePlatform == Device.Android)
            {
                Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
            }
			base.OnDisappearingStarted();
		}

		protected override void OnAnimationAborted(string name)
		{
			base.OnAnimationAborted(name);
		}

		/// <summary>
		/// Puts the watch at the current card's WatchBounds with no translation and makes the watch
		/// and every element fully opaque.
		/// </summary>
		private void OnConnectedAnimationAborted()
		{
			if (mAppearingAnimation != null)
			{
				mAppearingAnimation = null;

				var watchView = CardNavigation.WatchView;
				var card = CardNavigation.CardItems[(int) CardNavigation.CardIndex];
				watchView.Opacity = 1;
				AbsoluteLayout.SetLayoutFlags(watchView, AbsoluteLayoutFlags.None);
				AbsoluteLayout.SetLayoutBounds(watchView, card.WatchBounds);
				watchView.TranslationX = 0;
				watchView.TranslationY = 0;
				foreach (var item in card.Elements)
				{
					item.View.Opacity = 1;
				}
				Navigation.IsUserInteractionEnable = true;
			}
		}

		/// <summary>
		/// The watch fades in over 0 to 1600/2800, about 0.57 of the timeline, then it moves and
		/// the elements fade in over 1700/2800 to 2600/2800, about 0.61 to 0.93.
		/// </summary>
		protected override void PrepareConnectedAnimation()
		{
			var watchView = CardNavigation.WatchView;
			watchView.Opacity = 0;
			var card = CardNavigation.CardItems[(int) CardNavigation.CardIndex];
			foreach (var item in card.Elements)
			{
				item.View.Opacity = 0;
			}

			mAppearingAnimDuration = CONNECTED_ANIM_DURATION;
			// 0-1600ms : ã‚¦ã‚ªãƒƒãƒã®ãƒ•ã‚§ãƒ¼ãƒ‰ã‚¤ãƒ³
			mAppearingAnimation.Add(0, 1600f / mAppearingAnimDuration,
				new Animation((o) =>
				{
					watchView.Opacity = o;
				}, 0, 1));

			// 1700-2600ms : ã‚¦ã‚ªãƒƒãƒã®ç§»å‹•
			var isWatchAnimCalculated = false;
			var watchDx = 0d;
			var watchDy = 0d;
			mAppearingAnimation.Add(1700f / mAppearingAnimDuration, 2600f / mAppearingAnimDuration,
				new Animation((p) =>
				{
					if (!isWatchAnimCalculated)
					{
						isWatchAnimCalculated = true;
						watchDx = card.WatchBounds.X- watchView.X;
						watchDy = card.WatchBounds.Y - watchView.Y;
					}
					watchView.TranslationX = watchDx * p;
					watchView.TranslationY = watchDy * p;
				}, 0, 1, Easing.CubicOut, () =>
				{
					AbsoluteLayout.SetLayoutBounds(watchView, card.WatchBounds);
					watchView.TranslationX = 0;
					watchView.TranslationY = 0;
				}));

			// 1700-2600ms : UIãƒ‘ãƒ¼ãƒ„ã®ãƒ•ã‚§ãƒ¼ãƒ‰ã‚¤ãƒ³
			mAppearingAnimation.Add(1700f / mAppearingAnimDuration, 2600f / mAppearingAnimDuration,
				new Animation((y) =>
				{
					foreach (var item in card.Elements)
					{
						var partY = item.Bounds.Y;
						if (y >= partY)
						{
							var p = Math.Min(1, (y - partY) / Navigation.ContentsArea.Height);
							item.View.Opacity = p;
						}
					}
				}, 0, Navigation.ContentsArea.Height * 2)); // ã‚²ã‚¤ãƒ³èª¿æ•´
		}

		/// <summary>
		/// Pushes a new brand selection page with a freshly created background view.
		/// </summary>
		private void ShowBrandSelectPage()
		{
			var page1 = new BrandSelectPage();
			Navigation.Push(page1, AppModel.CreateBackgroundView(true));
		}
	}
}
