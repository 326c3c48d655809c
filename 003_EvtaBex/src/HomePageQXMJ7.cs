/*
 * Runs the home screen's card carousel and, when the view reports an update, a connected-watch
 * intro animation. CreateCardItems and CreateNavigationControl supply the guide card, the status
 * card and the navigation control. OnAppearingStarted builds the animation into the inherited
 * mAppearingAnimation, either on the status card or through PrepareConnectedAnimation.
 * OnAppearingFinished centres the watch view and plays that animation. The abort and disappearing
 * handlers clear the animation state, snap views to their final layout and turn user input back
 * on.
 */
using System.Linq;
using Xamarin.Forms;
using SyraZo;
using System.Collections.Generic;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex
{
	public class HomePageQXMJ7 : HomePage
	{
		/// <summary>
		/// Total connected animation length in milliseconds. PrepareConnectedAnimation turns its
		/// millisecond marks into fractions of this value, for example 1600 / 2800 ≈ 0.571.
		/// </summary>
		private static readonly uint CONNECTED_ANIM_DURATION = 2800u;

		private HomeStatusCardQXMJ7 mHomeStatusCard;
		private BtOnOverlay mBtOnOverlay;

		private bool mIsFirstTime = true;
		private bool mIsShowBtOffOverlay;

		public IWatch Watch
		{
			get;
			private set;
		}

		protected override string ScreenNameForAnalytics
		{
			get
			{
				return ScreenNameResources.sr_renlelor_home;
			}
		}
		protected override string DAOverlayBackgroundImage
		{
			get
			{
				// The `as` cast relies on CardNavigation being the CardNavigationControlQXMJ7
				// built by CreateNavigationControl below. With any other type it yields null and
				// the property read throws.
				CardNavigationControlQXMJ7 lNavigation = CardNavigation as CardNavigationControlQXMJ7;
				return lNavigation.BgEnvFilename;
			}
		}

		/// <summary>
		/// Card order sets the index: the guide card comes first and the status card second.
		/// mHomeStatusCard is kept so OnAppearingAnimationAborted can reach it.
		/// </summary>
		protected override List<CardItem> CreateCardItems()
        {
			List<CardItem> lResult = new List<CardItem>();

            HomeGuideCardQXMJ7 lGuideCard = new HomeGuideCardQXMJ7(this, this);
			lResult.Add(lGuideCard);

			mHomeStatusCard = new HomeStatusCardQXMJ7(this);
			lResult.Add(mHomeStatusCard);

			lGuideCard.CardNavigation = CardNavigation;
			mHomeStatusCard.CardNavigation = CardNavigation;
			return lResult;
		}

		protected override CardNavigationControl CreateNavigationControl
			(GarrezoAppPage owner, IWatchProvider watchProvider, string backgroundImage, IList<CardItem> cardItems, uint defaultItemIndex = 0)
		{
			return new CardNavigationControlQXMJ7(owner, watchProvider, backgroundImage, cardItems, defaultItemIndex);
		}

		public HomePageQXMJ7(IWatch watch, bool isNewWatch) : base(watch, isNewWatch)
		{
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();

			// When the last page on the navigation stack is a ConnectingPage, the carousel is
			// reset to DefaultCardIndex before the view is refreshed.
			if (Navigation.PageAt(Navigation.CountPages - 1) is ConnectingPage)
			{
				CardNavigation.SetCardIndex(DefaultCardIndex, false);
			}

			// The result decides whether a connected animation is built for this appearance.
			var lIsUpdated = InnerUpdateView();

			CardNavigation.OnAppearingStarted();

			if (Device.RuntimePlatform == Device.Android)
			{
				string bgFileName = CardNavigationControl.GetEnvironmentalBackgroundFilename( GetWatch() );
				Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor( bgFileName );
				StatusBarBackgroundVisible = true;
			}

			if (lIsUpdated == true)
			{
				// A leftover animation from an earlier appearance is aborted so two runs never
				// drive the same views.
				if (mAppearingAnimName != null)
				{
					AbortAnimation(mAppearingAnimName);
					mAppearingAnimName = null;
				}

				// Input stays blocked until the completion callback started in
				// OnAppearingFinished, or an abort handler, turns it back on.
				Navigation.IsUserInteractionEnable = false;

				mAppearingAnimation = new Animation();

				CardNavigationControlQXMJ7 lNavigationControl = CardNavigation as CardNavigationControlQXMJ7;
				// The status card builds its own timeline. Any other current card gets the
				// page-level fade, move and reveal from PrepareConnectedAnimation.
				if (lNavigationControl.CurrentCard is HomeStatusCardQXMJ7)
				{
					mAppearingAnimDuration = CONNECTED_ANIM_DURATION;

					HomeStatusCardQXMJ7 lStatusCard = lNavigationControl.CurrentCard as HomeStatusCardQXMJ7;
					lStatusCard.PrepareConnectedAnimation(mAppearingAnimation, mAppearingAnimDuration);
				}
				else
				{
					PrepareConnectedAnimation();
				}
			}

			else if (CardNavigation.CurrentCard is HomeStatusCardQXMJ7)
			{
				HomeStatusCardQXMJ7 lStatusCard = CardNavigation.CurrentCard as HomeStatusCardQXMJ7;
				lStatusCard.SaturateCardItemElement(null, 0.0);
			}

			// The Bluetooth-off popup is shown at most once per appearance. mIsFirstTime is set
			// back to true in OnDisappearingStarted.
			if (mIsShowBtOffOverlay && mIsFirstTime == true)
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

			// Non-null only when OnAppearingStarted prepared an animation and nothing cleared it
			// since.
			if (mAppearingAnimation != null)
			{
				Navigation.IsUserInteractionEnable = false;

				// The clock updater is paused while the watch view is animated and restarted in
				// the completion callback.
				CardNavigation.StopClockUpdater();

				Rectangle lBounds = CardNavigation.WatchView.Bounds;
				// Centres the watch horizontally and keeps its Y and size. Example: a content
				// width of 375 and a watch width of 200 give X = 87.5.
				AbsoluteLayout.SetLayoutBounds
				(
					CardNavigation.WatchView,
					new Rectangle
					(
						(Navigation.ContentsArea.Width - lBounds.Width) / 2,
						lBounds.Y,
						lBounds.Width,
						lBounds.Height
					)
				);

				mAppearingAnimName = StartAnimation(mAppearingAnimation, (double)mAppearingAnimDuration, null, () =>
				{
					mAppearingAnimName = null;
					mAppearingAnimation = null;

					StartBatteryIndicatorAnimation();

					CardNavigation.StartClockUpdater();

					Navigation.IsUserInteractionEnable = true;
				}, 30u);
			}
			else
			{
				CardNavigation.StartClockUpdater();
				StartBatteryIndicatorAnimation();
				Navigation.IsUserInteractionEnable = true;
			}
		}

		/// <summary>
		/// For cards other than the status card, the views jump to their end state and the clock
		/// restarts. The status card handles its own abort.
		/// </summary>
		protected override void OnAppearingAnimationAborted()
		{
			if (mAppearingAnimation != null)
			{
				if (!(CardNavigation.CurrentCard is HomeStatusCardQXMJ7))
				{
					OnConnectedAnimationAborted();
					CardNavigation.StartClockUpdater();
					return;
				}
				mAppearingAnimation = null;
				mHomeStatusCard.OnAppearingAnimationAborted();
				Navigation.IsUserInteractionEnable = true;
			}
		}

		protected override void OnDisappearingStarted()
		{
			// Records whether the Bluetooth-off popup is up when the page leaves, so the next
			// appearance can show it again once.
			mIsShowBtOffOverlay = IsBtOffPopup();
			mIsFirstTime = true;

			// Dropping the prepared animation stops OnAppearingFinished from running a stale one.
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
		/// Puts the watch and card elements in the state PrepareConnectedAnimation's timeline would
		/// have reached. It does nothing if no animation is pending.
		/// </summary>
		private void OnConnectedAnimationAborted()
		{
			if (mAppearingAnimation != null)
			{
				mAppearingAnimation = null;

				WatchView lWatchView = CardNavigation.WatchView;
				CardItem lCard = CardNavigation.CardItems[(int)CardNavigation.CardIndex];

				lWatchView.Opacity = 1.0;
				AbsoluteLayout.SetLayoutFlags(lWatchView, AbsoluteLayoutFlags.None);
				AbsoluteLayout.SetLayoutBounds(lWatchView, lCard.WatchBounds);
				lWatchView.TranslationX = 0.0;
				lWatchView.TranslationY = 0.0;

				foreach (CardItemElement lElement in lCard.Elements)
				{
					lElement.View.Opacity = 1.0;
				}

				Navigation.IsUserInteractionEnable = true;
			}
		}

		/// <summary>
		/// Hides the watch and current card elements, then adds three phases to
		/// mAppearingAnimation. The watch fades in over 0–1600 ms (0–0.571). From 1700–2600 ms
		/// (0.607–0.929) the watch moves to the card's WatchBounds while the elements are revealed.
		/// </summary>
		protected override void PrepareConnectedAnimation()
		{
			WatchView lWatchView = CardNavigation.WatchView;
			lWatchView.Opacity = 0.0;

			CardItem lCard = CardNavigation.CardItems[(int)CardNavigation.CardIndex];

			foreach (CardItemElement lElement in lCard.Elements)
			{
				lElement.View.Opacity = 0.0;
			}
			mAppearingAnimDuration = CONNECTED_ANIM_DURATION;

			mAppearingAnimation.Add(0.0, (double)(1600.0f / (float)mAppearingAnimDuration),
				new Animation( (o) => lWatchView.Opacity = o, 0.0, 1.0 ));

			// The offsets are computed on the first tick and not here. That way they use the watch
			// position after OnAppearingFinished has centred it.
			bool lIsWatchAnimCalculated = false;
			double lWatchDx = 0.0;
			double lWatchDy = 0.0;

			mAppearingAnimation.Add( (double)(1700.0f / (float)mAppearingAnimDuration), (double)(2600.0f / (float)mAppearingAnimDuration),
				new Animation( (p) =>
			{
				if (lIsWatchAnimCalculated == false)
				{
					lIsWatchAnimCalculated = true;
					lWatchDx = lCard.WatchBounds.X - lWatchView.X;
					lWatchDy = lCard.WatchBounds.Y - lWatchView.Y;
				}

				lWatchView.TranslationX = lWatchDx * p;
				lWatchView.TranslationY = lWatchDy * p;
			}, 0.0, 1.0, Easing.CubicOut, () =>
			{
				// On completion the translation is folded into real layout bounds, so later layout
				// passes keep the watch in place.
				AbsoluteLayout.SetLayoutBounds(lWatchView, lCard.WatchBounds);
				lWatchView.TranslationX = 0.0;
				lWatchView.TranslationY = 0.0;
			}));
			
			// A sweep value y runs from 0 to twice the content height. Each element fades in as y
			// passes its top. Example: with a height of 600 and an element top of 200, opacity is
			// 0.5 at y = 800 and 1 from y = 800 + 600 = 800 on... more exactly, opacity is 0.5 at
			// y = 500 and reaches 1 at y = 800.
			mAppearingAnimation.Add((1700.0f / (float)mAppearingAnimDuration), (2600.0f / (float)mAppearingAnimDuration),
				new Animation( (y) =>
			{
				foreach (CardItemElement lElement in lCard.Elements)
				{
					double lElementTop = lElement.Bounds.Y;
					if (y >= lElementTop)
					{
						double lOpacity = System.Math.Min(1.0, (y - lElementTop) / Navigation.ContentsArea.Height);
						lElement.View.Opacity = lOpacity;
					}
				}
			}, 0.0, Navigation.ContentsArea.Height * 2, Easing.Linear));
		}

		/// <summary>
		/// Pushes a new BrandSelectPage over a background view created by AppModel.
		/// </summary>
		private void ShowBrandSelectPage()
		{
			var lPage = new BrandSelectPage();
			this.Navigation.Push(lPage, AppModel.CreateBackgroundView(true));
		}
	}
}
