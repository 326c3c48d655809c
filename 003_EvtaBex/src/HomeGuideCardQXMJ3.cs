/*
 * A home-screen card that shows the current watch's name and a button that opens the guide pages,
 * and overlays an animated connect guide with a speech balloon on the owner page's root layout.
 * The card navigation calls its appearing, layout, transition and visibility overrides, which
 * switch the shared watch view to a pre-connect or post-connect menu mode depending on whether the
 * watch is a ConnectingWatch, set its world city and fade the label and button. ShowBalloon adds
 * the guide view and balloon to the page content, and DisposeBalloon removes them on disappearing,
 * hiding or disposal. CardNavigation must be assigned before any of these calls, since almost all
 * of them dereference it.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// The label and button are kept as fields so LayoutContents can find their card elements and
	/// the transition animations can drive their opacity.
	/// </summary>
	public class HomeGuideCardQXMJ3 : CardItemQXMJ3
	{
		private readonly GarrezoAppPage Owner;
		private readonly IWatchProvider mWatchProvider;
		private readonly static Color WATCH_NAME_TEXT_COLOR = Color.White;
		private readonly static double WATCH_NAME_TEXT_SIZE = 14;
		private DordarioLabel mWatchNameLabel;
		private HomeGuideUsageButton mShowGuideButton;
		private AnimConnectGuideView mAnimConnectGuideView;
		private DordarioBalloonView mBalloonView;
		public override CardNavigationControl CardNavigation
		{ get; set; }
		internal const uint SWIPE_ANIM_DURATION = 600u;
		/// <summary>
		/// True whenever the guide view exists, even after its animation has ended, so ShowBalloon
		/// never adds a second guide and balloon pair.
		/// </summary>
		private bool IsBalloonAnimating => mAnimConnectGuideView != null;
		internal const uint PAGE_SHOW_ANIM_DURATION = 400u;
		internal const uint PAGE_HIDE_ANIM_DURATION = 300u;
		/// <summary>
		/// Fetched from the provider on each access, so every check below sees the provider's
		/// current watch; it is null when the provider is null.
		/// </summary>
		private IWatch Watch => mWatchProvider?.GetWatch();
		/// <summary>
		/// Only a ConnectingWatch selects the post-connect mode; registered watches, other watch
		/// types and null all fall to pre-connect.
		/// </summary>
		private WatchView.WatchMode CurrentWatchMode
		{
			get
			{
				if (Watch is ConnectingWatch)
				{
					return WatchView.WatchMode.CasioMenu_GuideTop_Postconnect;
				}
				else
				{
					return WatchView.WatchMode.CasioMenu_GuideTop_Preconnect;
				}
			}
		}

		/// <summary>
		/// Elements are added label first, then button; LayoutContents later locates each one by
		/// its view through FindElement.
		/// </summary>
		public HomeGuideCardQXMJ3(GarrezoAppPage owner, IWatchProvider watchProvider)
		{
			Owner = owner;
			mWatchProvider = watchProvider;
			TabTitle = Resx.AppResources.guide_a;
			SwipeAnimDuration = SWIPE_ANIM_DURATION;
			PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
			PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;
			mWatchNameLabel = new DordarioLabel
			{
				AutomationId = "ATLabel_Nickname",
				Text = "",
				TextColor = WATCH_NAME_TEXT_COLOR,
				FontSize = WATCH_NAME_TEXT_SIZE,
				HorizontalTextAlignment = TextAlignment.Center,
			};
			Elements.Add(new CardItemElement
			{
				View = mWatchNameLabel,
			});

			mShowGuideButton = new HomeGuideUsageButton(Resx.AppResources.view_guide)
			{
				AutomationId = "ATButton_Guide",
			};
			mShowGuideButton.Clicked += MShowGuideButton_Clicked;

			Elements.Add(new CardItemElement
			{
				View = mShowGuideButton,
			});
		}

		/// <summary>
		/// On a page transition the watch view is set up at once and the balloon shown; on a card
		/// swipe the balloon is removed and the label and button hidden, so the swipe's transition
		/// animation can fade them back in.
		/// </summary>
		public override void OnAppearingStarted(bool isPageTransition = false)
		{
			base.OnAppearingStarted(isPageTransition);
			if (isPageTransition)
			{
				var watchView = CardNavigation.WatchView;
				watchView.ChangeCasioMenuMode(CurrentWatchMode);
				if (Watch is ConnectingWatch connectingWatch)
				{
					watchView.AdjustWorldCity(connectingWatch.WTCity);
				}
				else if (Watch is RegisteredWatch regWatch)
				{
					watchView.AdjustWorldCity(regWatch.WTCity);
				}
				ShowBalloon();
			}
			else
			{
				DisposeBalloon();
				mWatchNameLabel.Opacity = 0;
				mShowGuideButton.Opacity = 0;
			}

			// Registered and connecting watches show their nickname, any other watch shows its
			// converted model name, and a null watch leaves the label empty.
			string name = "";
			if (Watch != null)
			{
				if (Watch is RegisteredWatch regWatch)
				{
					name = regWatch.NickName;
				}
				else if (Watch is ConnectingWatch connWatch)
				{
					name = connWatch.NickName;
				}
				else
				{
					//â€»ãƒšã‚¢ãƒªãƒ³ã‚°ãŒãªã„ã®ã§ã“ã“ã«ã¯éƒ½åº¦ãã‚‹
					name = GarrezoAppPage.ConvertModelName(Watch.ModelName);
				}
			}
			mWatchNameLabel.Text = name;

			// The analytics state is sent on every appearing, swipe or page transition, with an
			// empty model when no watch is present.
			var analytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
			var contextData = new Dictionary<string, string>();
			// Watch is read here with a null check as above, so a null watch reports an empty
			// model.
			contextData.Add("app_watch_model", Watch?.ModelName ?? "");
			analytics.TrackState(AdobeAnalytics.AdobeTrackState.HomeGuide, contextData);
		}

		public override void OnDisappearingFinished()
		{
			base.OnDisappearingFinished();
			DisposeBalloon();
		}

		public override void LayoutContents(double parentWidth, double parentHeight)
		{
			base.LayoutContents(parentWidth, parentHeight);
			// The watch is centred horizontally and its vertical centre sits at 44% of the parent
			// height; for a height of 800 and a watch height of 200 its top is 352 - 100 = 252.
			WatchBounds = new Rectangle((parentWidth - CardNavigation.WATCH_WIDTH) / 2,
			                            parentHeight * 0.44f - CardNavigation.WATCH_HEIGHT / 2,
			                            CardNavigation.WATCH_WIDTH, CardNavigation.WATCH_HEIGHT);
			// The name label spans the full width 72 units below the status bar, one line tall
			// plus 10, so 24 for the 14-point font.
			double searchPosY = 72 + DordarioViewConstants.STATUS_BAR_HEIGHT;
			FindElement(mWatchNameLabel).Bounds = new Rectangle(0, searchPosY, parentWidth, mWatchNameLabel.FontSize + 10);
			const double ACTIONS_MARGIN = 10;
			var screenType = App.ScreenType;
			double buttonWidth = mShowGuideButton.WidthRequest;
			double buttonHeight = mShowGuideButton.HeightRequest;
			double buttonX = (parentWidth - buttonWidth) / 2;
			// The button's Y is taken up from the bottom by the tab height, a margin of 40 on 16:9
			// screens or 10 on others, and the button's own OffsetBottom.
			double buttonY = (parentHeight - CardNavigationControl.TAB_HEIGHT
                          - ((screenType == App.AppScreenType.ScreenType16_9) ? 40 : ACTIONS_MARGIN)
			              - mShowGuideButton.OffsetBottom);
			FindElement(mShowGuideButton).Bounds = new Rectangle(buttonX, buttonY, buttonWidth, buttonHeight);
		}

		/// <summary>
		/// The click handler is detached before the button reference is dropped, and the balloon is
		/// removed before the base class disposes the card.
		/// </summary>
		protected override void DisposeItem()
		{
			mWatchNameLabel = null;
			mShowGuideButton.Clicked -= MShowGuideButton_Clicked;
			mShowGuideButton = null;

			DisposeBalloon();

			base.DisposeItem();
		}

		/// <summary>
		/// While the guide is animating, removal is deferred to the abort callback and the method
		/// returns at once, so both fields stay set until that callback runs; otherwise both views
		/// leave the owner page's content layout at once.
		/// </summary>
		private void DisposeBalloon()
		{
			if (mAnimConnectGuideView != null)
			{
				if (mAnimConnectGuideView.IsAnimating)
				{
					mAnimConnectGuideView.AbortAnimation(() =>
					{
						// ãƒã‚¹ãƒˆãƒ‘ãƒ¼ãƒ„ã®è¿½åŠ ï¼ˆå‰Šé™¤ï¼‰
						var rootContentLayout = CardNavigation.Owner.Content as Layout<View>;
						rootContentLayout.Children.Remove(mAnimConnectGuideView);
						rootContentLayout.Children.Remove(mBalloonView);

						// ä¸è¦ã«ãªã£ãŸãƒªã‚½ãƒ¼ã‚¹ã‚’ç ´æ£„
						mAnimConnectGuideView = null;
						mBalloonView = null;
					});
					return;
				}

				// ãƒã‚¹ãƒˆãƒ‘ãƒ¼ãƒ„ã®è¿½åŠ ï¼ˆå‰Šé™¤ï¼‰
				var contentLayout = CardNavigation.Owner.Content as Layout<View>;
				contentLayout.Children.Remove(mAnimConnectGuideView);
				contentLayout.Children.Remove(mBalloonView);

				// ä¸è¦ã«ãªã£ãŸãƒªã‚½ãƒ¼ã‚¹ã‚’ç ´æ£„
				mAnimConnectGuideView = null;
				mBalloonView = null;
			}
		}

		public override void InitTransitionAnimations(bool willAppear, bool aAnimate)
		{
			base.InitTransitionAnimations(willAppear, aAnimate);

			if (willAppear)
			{
				// Restores the balloon views, which a previous disappear animation may have faded
				// down.
				if (IsBalloonAnimating)
				{
					mAnimConnectGuideView.Opacity = 1;
					mBalloonView.Opacity = 1;
				}

				// Captured once so both animation callbacks below apply the same mode even if the
				// watch changes while they run.
				var watchMode = CurrentWatchMode;

				CardAnimation cardAnimWatchMask = new CardAnimation(0, 1, (o) =>
				{
					mWatchNameLabel.Opacity = o;
					mShowGuideButton.Opacity = o;
				}, 0, 1, Easing.Linear);
				AddPageCardAnimation(cardAnimWatchMask);

				// Feeds progress 0 to 1 into FadeCasioMenuMode, and the extra callback switches
				// the watch view to the captured mode outright.
				CardAnimation cardAnimDordarioMenu = new CardAnimation(0, 1, (p) =>
				{
					CardNavigation.WatchView.FadeCasioMenuMode(watchMode, p);
				}, 0, 1, null, null, () =>
				{
					// é–‹å§‹åœ°ç‚¹ã§mode切り替え
					CardNavigation.WatchView.ChangeCasioMenuMode(watchMode);
				});
				AddPageCardAnimation(cardAnimDordarioMenu);

			}
			else // disappear
			{
				// Both arrays hold the references present when the animation is built.
				View[] viewBalloon = { mAnimConnectGuideView, mBalloonView };
				View[] views = { mWatchNameLabel, mShowGuideButton };
				// Runs from 1 to 0, and Math.Min means opacity only ever falls: at o = 0.5 a view
				// already at 0.3 stays at 0.3.
				CardAnimation cardAnimWatchMask = new CardAnimation(0, 1, (o) =>
				{
					foreach (View v in views)
					{
						v.Opacity = Math.Min(o, v.Opacity);
					}
					// Balloon views are only touched while the guide exists, so nothing is faded
					// once DisposeBalloon has cleared them mid-animation.
					if (IsBalloonAnimating)
					{
						foreach (View v in viewBalloon)
						{
							v.Opacity = Math.Min(o, v.Opacity);
						}
					}
				}, 1, 0);
				AddPageCardAnimation(cardAnimWatchMask);
			}
		}

		/// <summary>
		/// Hiding the card's elements also removes the balloon overlay from the page.
		/// </summary>
		public override void SetElementVisibilities(bool isVisible, bool isPageTransition = false)
		{
			base.SetElementVisibilities(isVisible, isPageTransition);
			if(!isVisible)
				DisposeBalloon();
		}

		/// <summary>
		/// After an appearing transition the label and button are forced fully opaque, and the menu
		/// mode and world city are set again in case the watch changed during the animation.
		/// </summary>
		public override void OnTransitionAnimationFinished(bool willAppear)
		{
			base.OnTransitionAnimationFinished(willAppear);
			if (willAppear)
			{
				ShowBalloon();

				mWatchNameLabel.Opacity = 1;
				mShowGuideButton.Opacity = 1;

				var watchView = CardNavigation.WatchView;
				watchView.ChangeCasioMenuMode(CurrentWatchMode);
				if (Watch is ConnectingWatch connectingWatch)
				{
					CardNavigation.WatchView.AdjustWorldCity(connectingWatch.WTCity);
				}
				else if (Watch is RegisteredWatch regWatch)
				{
					CardNavigation.WatchView.AdjustWorldCity(regWatch.WTCity);
				}
			}
		}

		/// <summary>
		/// Records the guide action, then pushes the guide category page built for the current
		/// watch.
		/// </summary>
		private void MShowGuideButton_Clicked(object sender, EventArgs e)
		{
			var analytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
			analytics.ActionShowGuide();

			Owner.Navigation.Push(GuideCategoryPage.Create(Watch),
								  AppModel.CreateBackgroundView(true));
		}
        private void ShowBalloon()
        {
	        // Reads the provider directly, so a null provider here throws rather than yielding a
	        // null watch.
	        bool postConnect = mWatchProvider.GetWatch ()  is ConnectingWatch ;

            // With a guide already present only its opacity is restored; nothing new is added.
            if (! IsBalloonAnimating)
            {
	            Layout<View> abLayout = CardNavigation.Owner.Content as Layout<View>;
                double cardNavigationWidth = ((VisualElement)CardNavigation).Width;
				mAnimConnectGuideView = new AnimConnectGuideView();
                // The guide sits 175 left of the card navigation's centre and 195 below the
                // watch's top; with a width of 400 its left edge is 25.
                double connectionPosLeft = (cardNavigationWidth / 2) - 175;
                double connectionPosTop = WatchBounds.Top + 195;
				AbsoluteLayout.SetLayoutBounds(mAnimConnectGuideView, new Rectangle(connectionPosLeft, connectionPosTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				abLayout.Children.Add(mAnimConnectGuideView);
				// å¹ãå‡ºã—
				bool isEnglish = false;
                string balloonTitle, balloonMessage;
                if (postConnect)
				{
                    balloonTitle = Resx.AppResources.shortpress ;
                    balloonMessage = Resx.AppResources.to_cancel_the_connection_please_press_connect_button;
                }
                else
                {
                    balloonTitle = Resx.AppResources.hold_25_s;
                    balloonMessage = Resx.AppResources.hold_down_the_connect_button_and_connect_to_the_watch_c;
				    
					// The flag is raised only for the pre-connect text and the listed languages,
					// and is passed to the balloon's UpdateLayout; post-connect text always keeps
					// it false.
					if(GarrezoAppPage.IsEnglish()
					|| GarrezoAppPage.IsSpain()
					|| GarrezoAppPage.IsFrance()
					|| GarrezoAppPage.IsRussian()
					|| GarrezoAppPage.IsItaliano()
					|| GarrezoAppPage.IsPortuguese()
					|| GarrezoAppPage.IsDeutsch() )
				    {
					    isEnglish = true;
				    }
				}
				mBalloonView = new DordarioBalloonView(false)
				{
					Title = balloonTitle,
					Message = balloonMessage,
				};
				// X is proportional, so 0.5 centres the balloon horizontally, while Y stays
				// absolute at 310 below the watch's top.
				double balloonPosTop = WatchBounds.Top + 310;

				AbsoluteLayout.SetLayoutFlags(mBalloonView, AbsoluteLayoutFlags.XProportional);
				AbsoluteLayout.SetLayoutBounds(mBalloonView, new Rectangle(0.5, balloonPosTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				mBalloonView.UpdateLayout(isEnglish);
				abLayout.Children.Add(mBalloonView);

				// Started only after both views are in the layout, with the balloon handed to the
				// guide animation.
				mAnimConnectGuideView.StartAnimation(mBalloonView, !postConnect, 0, 100);
            }
            else
            {
                if (mAnimConnectGuideView != null)
                {
	                mAnimConnectGuideView.Opacity = 1;
                }
            }
        }
    }

}
