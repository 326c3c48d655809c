using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using ImageSource = Xamarin.Forms.ImageSource;

namespace EvtaBex
{
	/// <summary>
	/// Home screen for this watch model: builds the guide, status and world time cards and runs the
	/// connected animation when the page appears after a connection is established.
	/// </summary>
	public class HomePageQXMJ8 : HomePage
	{
		public IWatch Watch { get; private set; } = null;

		HomeWorldtimeCardQXMJ8 mWorldtimeCard;
		HomeStatusCardQXMJ8 mHomeStatusCard;

		BtOnOverlay mBtOnOverlay;
		bool mIsShowBtOffOverlay;
		bool mIsFirstTime = true;

		protected override string ScreenNameForAnalytics => EvtaBex.Resx.ScreenNameResources.sr_renlelor_home;

		protected override string DAOverlayBackgroundImage
		{
			get
			{
				// Assumes CreateNavigationControl below always returns a
				// CardNavigationControlQXMJ8; any other control makes this cast null and the next
				// line throw.
				CardNavigationControlQXMJ8 cardNavigation = CardNavigation as CardNavigationControlQXMJ8;
				return cardNavigation.BgEnvFilename;
			}
		}

		protected override List<CardItem> CreateCardItems()
		{
			List<CardItem> cardItems = new List<CardItem>();

			HomeGuideCardQXMJ8 guideCard = new HomeGuideCardQXMJ8(this, this);
			cardItems.Add(guideCard);

			mHomeStatusCard = new HomeStatusCardQXMJ8(this);
			cardItems.Add(mHomeStatusCard);

			mWorldtimeCard = new HomeWorldtimeCardQXMJ8(this);
			cardItems.Add(mWorldtimeCard);

			// CardNavigation is assigned to the cards only after all three are created, so each
			// card sees the same control instance.
			guideCard.CardNavigation = CardNavigation;
			mHomeStatusCard.CardNavigation = CardNavigation;
			mWorldtimeCard.CardNavigation = CardNavigation;

			return cardItems;
		}

		protected override CardNavigationControl CreateNavigationControl(GarrezoAppPage owner, IWatchProvider watchProvider, string backgroundImage, IList<CardItem> cardItems, uint defaultItemIndex = 0u)
		{
			return new CardNavigationControlQXMJ8(owner, watchProvider, backgroundImage, cardItems, defaultItemIndex);
		}

		public HomePageQXMJ8(SyraZo.IWatch watch, bool isNewWatch) : base(watch, isNewWatch)
		{
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();

			// Coming back from the connecting page always resets to the default card, so the
			// connected animation plays from a known card.
			if (Navigation.PageAt(Navigation.CountPages - 1) is ConnectingPage)
			{
				CardNavigation.SetCardIndex(DefaultCardIndex, false);
			}
			bool isUpdated = InnerUpdateView();
			CardNavigation.OnAppearingStarted();

			if (Device.RuntimePlatform == Device.Android)
			{
				string filename = CardNavigationControl.GetEnvironmentalBackgroundFilename(GetWatch());
				Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(filename);
				StatusBarBackgroundVisible = true;
			}

			// InnerUpdateView returning true is treated as a fresh connection; only then is a
			// connected animation built, and it is played later in OnAppearingFinished.
			if (isUpdated)	// This condition means connection establishment
			{
				// A previous appearing animation still running is stopped first, so two animations
				// never drive the watch view at once.
				if (mAppearingAnimName != null)
				{
					AbortAnimation(mAppearingAnimName);
					mAppearingAnimName = null;
				}

				// Input stays blocked from here until the animation's finish callback or an abort
				// turns it back on.
				Navigation.IsUserInteractionEnable = false;
				mAppearingAnimation = new Animation();

				CardNavigationControlQXMJ8 cardNavigation = CardNavigation as CardNavigationControlQXMJ8;
				if (cardNavigation.CurrentCard is HomeStatusCardQXMJ8)
				{
					// This is the HomeCard operation,
					// it is the operation when returning from other card and card update at mQX-M61x.
					mAppearingAnimDuration = CONNECTED_ANIM_DURATION;

					// Running in the parent class won't work,
					// so run once each card,
					// here HomeStatusCardQXMJ8.PrepareConnectedAnimation is mentioned.
					// mAppearingAnimation is also build,
					// but it is not used in that class.
					HomeStatusCardQXMJ8 statusCard = (HomeStatusCardQXMJ8)cardNavigation.CurrentCard;
					statusCard.PrepareConnectedAnimation(mAppearingAnimation, mAppearingAnimDuration);
				}
				else
				{
					PrepareConnectedAnimation();
				}
			}
			else if (CardNavigation.CurrentCard is HomeStatusCardQXMJ8)
			{
				// When bluetooth is off, this situation is the countermeasure which goes forward about the element of Home Status card, it is "Rechargable" and "Connected".
				HomeStatusCardQXMJ8 statusCard = (HomeStatusCardQXMJ8)CardNavigation.CurrentCard;
				statusCard.SaturateCardItemElement(null, 0);
			}

			// Pop up if bluetooth is off.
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

			if (mAppearingAnimation != null)
			{
				// StopClockUpdater runs before the watch is moved, and the finish callback
				// restarts it, so ticks don't redraw the card mid-animation.
				Navigation.IsUserInteractionEnable = false;

				// Since the card updating timer is not stopped for a while of the appearing animation, will stop it.
				CardNavigation.StopClockUpdater();

				// After set animation starting position, since the original watch position can be recognized,
				// setting it.
				Rectangle origWatchBounds = CardNavigation.WatchView.Bounds;
				// The watch starts horizontally centred in the content area; the watch animation
				// then translates it to the card's WatchBounds.
				AbsoluteLayout.SetLayoutBounds(CardNavigation.WatchView, new Rectangle((Navigation.ContentsArea.Width - origWatchBounds.Width)/2, origWatchBounds.Y, origWatchBounds.Width, origWatchBounds.Height));

				// Since an animation is completed in a constant time,
				// even if the animation is interrupted midway,
				// the completed processing is imposed with the timer and displays the proper one immediately..
				mAppearingAnimName = StartAnimation(mAppearingAnimation, mAppearingAnimDuration, null, () => {
					// The finish callback clears both fields so a later
					// OnAppearingAnimationAborted or OnAppearingFinished sees no animation in
					// progress.
					mAppearingAnimName = null;
					mAppearingAnimation = null;

					StartBatteryIndicatorAnimation();

					// Start the timer to update the card.
					CardNavigation.StartClockUpdater();

					Navigation.IsUserInteractionEnable = true;
				});
			}
			else
			{
				// Start the timer to update the card.
				CardNavigation.StartClockUpdater();

				StartBatteryIndicatorAnimation();

				Navigation.IsUserInteractionEnable = true;
			}
		}

		protected override void OnAppearingAnimationAborted()
		{
			// Does nothing when no appearing animation exists, so a late abort never re-enables
			// input twice or touches the status card.
			if (mAppearingAnimation != null)
			{
				if (!(CardNavigation.CurrentCard is HomeStatusCardQXMJ8))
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
			// The Bluetooth-off state is sampled while leaving so the popup can be shown once on
			// the next appearance.
			mIsShowBtOffOverlay = IsBtOffPopup();
			mIsFirstTime = true;
			mAppearingAnimation = null;

			if (Device.RuntimePlatform == Device.Android)
			{
				Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
			}

			base.OnDisappearingStarted();
		}

		/// <summary>
		/// Total connected animation length in milliseconds; the segment bounds in
		/// PrepareConnectedAnimation are fractions of it, e.g. 1600 / 2800 ≈ 0.571.
		/// </summary>
		const uint CONNECTED_ANIM_DURATION = 2800u;

		protected override void OnAnimationAborted(string name)
		{
			base.OnAnimationAborted(name);
		}

		void OnConnectedAnimationAborted()
		{
			if (mAppearingAnimation != null)
			{
				mAppearingAnimation = null;

				WatchView watchView = CardNavigation.WatchView;
				CardItem card = CardNavigation.CardItems[(int)CardNavigation.CardIndex];

				// Puts the watch and every element in their end state, so an interrupted animation
				// leaves no hidden or shifted view.
				watchView.Opacity = 1.0f;
				AbsoluteLayout.SetLayoutFlags(watchView, AbsoluteLayoutFlags.None);
				AbsoluteLayout.SetLayoutBounds(watchView, card.WatchBounds);
				watchView.TranslationX = 0.0;
				watchView.TranslationY = 0.0;

				foreach (CardItemElement element in card.Elements)
				{
					element.View.Opacity = 1.0;
				}

				Navigation.IsUserInteractionEnable = true;
			}
		}

		protected override void PrepareConnectedAnimation()
		{
			// Event scheduled in Animation:
			// 0 ~ 1600: Wrist-in animation
			// 1700 ~ 2600: Animations to move watch into position and show card's first element
			// 1700 ~ 2600: Move remaining elements up/into-position

			WatchView watchView = CardNavigation.WatchView;
			// The watch and card elements start invisible and are faded in by the segments added
			// below.
			watchView.Opacity = 0.0f;

			CardItem card = CardNavigation.CardItems[(int)CardNavigation.CardIndex];
			foreach (CardItemElement element in card.Elements)
			{
				element.View.Opacity = 0.0f;
			}

			mAppearingAnimDuration = CONNECTED_ANIM_DURATION;

			// Wrist animation
			mAppearingAnimation.Add(0.0, 1600F / mAppearingAnimDuration,
									new Animation((double o) =>
									{
										watchView.Opacity = o;
									}, 0.0, 1.0));

			// Watch animation
			bool isWatchAnimCalculated = false;
			double watchDx = 0.0;
			double watchDy = 0.0;
			// The offset is measured on the first frame, after the centred start bounds from
			// OnAppearingFinished are applied, not when the animation is built.
			mAppearingAnimation.Add(1700F / mAppearingAnimDuration, 2600F / mAppearingAnimDuration,
									new Animation((double p) =>
									{
										if (!isWatchAnimCalculated)
										{
											isWatchAnimCalculated = true;

											watchDx = card.WatchBounds.X - watchView.X;
											watchDy = card.WatchBounds.Y - watchView.Y;
										}

										watchView.TranslationX = watchDx * p;
										watchView.TranslationY = watchDy * p;
									}, 0.0, 1.0, Easing.CubicOut, () =>
									{
										// On completion the translation becomes real layout bounds
										// and is reset to zero, so later layout passes don't move
										// the watch twice.
										AbsoluteLayout.SetLayoutBounds(watchView, card.WatchBounds);
										watchView.TranslationX = 0.0;
										watchView.TranslationY = 0.0;
									}));

			// Element animation
			mAppearingAnimation.Add(1700F / mAppearingAnimDuration, 2600F / mAppearingAnimDuration,
									new Animation((double y) =>
									{
										foreach (CardItemElement element in card.Elements)
										{
											double elementPosition = element.Bounds.Y;

											// y sweeps from 0 to twice the content height; an
											// element appears once y passes its top and is fully
											// opaque one content height later. For a 600-high
											// area, an element at Y = 150 starts at y = 150 and is
											// fully opaque at y = 750.
											if (y >= elementPosition)
											{
												double opacity = Math.Min(1.0, (y - elementPosition) / Navigation.ContentsArea.Height);
												element.View.Opacity = opacity;
											}
										}
									}, 0.0, Navigation.ContentsArea.Height * 2, Easing.Linear));
		}

		private void ShowBrandSelectPage()
		{
			var page = new BrandSelectPage();
			Navigation.Push(page, AppModel.CreateBackgroundView(true));
		}
	}
}
