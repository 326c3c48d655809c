/*
 * Drives the guide card on the home screen. It shows the watch's nickname and a button that opens
 * the guide pages. While the card is visible, it also lays an animated connect hint and a balloon
 * over the owner page's content. ShowBalloon creates that pair and DisposeBalloon removes it, and
 * IsBalloonAnimating only tests whether the pair exists. Appearing and transition callbacks set
 * the watch view mode and world city from whether the watch is connecting, and fade the name and
 * button in. Hiding, disappearing and disposal all remove the balloon pair.
 */
using System;
using AdobeAnalytics;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	class HomeGuideCardQXMJ8 : CardItemQXMJ8
	{
		static readonly Color WATCH_NAME_TEXT_COLOR = Color.White;
		static readonly double WATCH_NAME_TEXT_SIZE = 14f;

		readonly GarrezoAppPage Owner;
		readonly IWatchProvider mWatchProvider;
		DordarioLabel mWatchNameLabel;
		HomeGuideUsageButton mShowGuideButton;
		AnimConnectGuideView mAnimConnectGuideView;
		/// <summary>
		/// Unlike the card elements, this view and mAnimConnectGuideView are added straight into
		/// CardNavigation.Owner.Content.
		/// </summary>
		DordarioBalloonView mBalloonView;

		internal const uint SWIPE_ANIM_DURATION = 600u;
		internal const uint PAGE_SHOW_ANIM_DURATION = 400u;
		internal const uint PAGE_HIDE_ANIM_DURATION = 300u;

		public override CardNavigationControl CardNavigation { get; set; }

		/// <summary>
		/// True whenever the animation view exists, whether or not it is still animating.
		/// </summary>
		bool IsBalloonAnimating
		{
			get { return mAnimConnectGuideView != null; }
		}

		SyraZo.IWatch Watch
		{
			// Null when there is no provider or the provider returns no watch.
			get { return mWatchProvider?.GetWatch(); }
		}

		/// <summary>
		/// Only a ConnectingWatch selects the post-connect mode; any other watch, or null, selects
		/// pre-connect.
		/// </summary>
		WatchView.WatchMode CurrentWatchMode
		{
			get
			{
				if( Watch is SyraZo.ConnectingWatch ) {
					return WatchView.WatchMode.CasioMenu_GuideTop_Postconnect;
				} else {
					return WatchView.WatchMode.CasioMenu_GuideTop_Preconnect;
				}
			}
		}

		public HomeGuideCardQXMJ8( GarrezoAppPage owner, IWatchProvider watchProvider )
		{
			Owner = owner;
			mWatchProvider = watchProvider;

			TabTitle = AppResources.guide_a;

			SwipeAnimDuration = SWIPE_ANIM_DURATION;
			PageShowAnimDuration = PAGE_SHOW_ANIM_DURATION;
			PageHideAnimDuration = PAGE_HIDE_ANIM_DURATION;

			// Nickname label
			mWatchNameLabel = new DordarioLabel {
				AutomationId = "ATLabel_Nickname",
				Text = "",
				TextColor = WATCH_NAME_TEXT_COLOR,
				FontSize = WATCH_NAME_TEXT_SIZE,
				HorizontalTextAlignment = TextAlignment.Center,
			};
			Elements.Add( new CardItemElement() { View = mWatchNameLabel } );

			// ShowGuideButton
			mShowGuideButton = new HomeGuideUsageButton( AppResources.view_guide ) {
				AutomationId = "ATButton_Guide"
			};
			mShowGuideButton.Clicked += MShowGuideButton_Clicked;
			Elements.Add( new CardItemElement() { View = mShowGuideButton } );
		}

		/// <summary>
		/// During a page transition, the watch mode and city are applied at once and the balloon is
		/// shown. Otherwise the balloon is removed and the name and button are set to opacity 0, so
		/// the fade in InitTransitionAnimations brings them back.
		/// </summary>
		public override void OnAppearingStarted( bool isPageTransition = false )
		{
			base.OnAppearingStarted( isPageTransition );

			if( isPageTransition ) {
				var watchView = CardNavigation.WatchView;
				watchView.ChangeCasioMenuMode( CurrentWatchMode );

				if( Watch is SyraZo.ConnectingWatch ) {
					watchView.AdjustWorldCity( ( ( SyraZo.ConnectingWatch )Watch ).WTCity );
				} else if( Watch is SyraZo.RegisteredWatch ) {
					watchView.AdjustWorldCity( ( ( SyraZo.RegisteredWatch )Watch ).WTCity );
				}

				ShowBalloon();
			} else {
				DisposeBalloon();

				mWatchNameLabel.Opacity = 0;
				mShowGuideButton.Opacity = 0;
			}

			// A registered or connecting watch shows its nickname, another watch shows its
			// converted model name, and no watch leaves the text empty.
			string nickName = "";
			if( Watch != null ) {
				if( Watch is SyraZo.RegisteredWatch ) {
					nickName = ( ( SyraZo.RegisteredWatch )Watch ).NickName;
				} else if( Watch is SyraZo.ConnectingWatch ) {
					nickName = ( ( SyraZo.ConnectingWatch )Watch ).NickName;
				} else {
					nickName = GarrezoAppPage.ConvertModelName( Watch.ModelName );
				}
			}
			mWatchNameLabel.Text = nickName;

			AdobeMobileAnalytics analytics = AdobeMobileAnalytics.Instance;
			// The model is sent as an empty string when there is no watch.
			analytics.TrackState( AdobeAnalytics.AdobeTrackState.Function_guide, new System.Collections.Generic.Dictionary<string,string>(){
				{ "app_watch_model", Watch?.ModelName ?? "" }
			} );
		}

		public override void OnDisappearingFinished()
		{
			base.OnDisappearingFinished();

			DisposeBalloon();
		}

		/// <summary>
		/// The watch is centred horizontally, with its vertical centre at 42% of the content height
		/// below the status bar. With width 375 and a 270-wide watch, x = 52.5.
		/// </summary>
		public override void LayoutContents( double parentWidth, double parentHeight )
		{
			base.LayoutContents( parentWidth, parentHeight );

			double contentAreaHeight = parentHeight - DordarioViewConstants.STATUS_BAR_HEIGHT;
			WatchBounds = new Rectangle(
				( parentWidth - CardNavigation.WATCH_WIDTH ) / 2,
				DordarioViewConstants.STATUS_BAR_HEIGHT + contentAreaHeight * 0.42 - CardNavigation.WATCH_HEIGHT / 2,
				CardNavigation.WATCH_WIDTH,
				CardNavigation.WATCH_HEIGHT );

			// Nickname label
			FindElement( mWatchNameLabel ).Bounds = new Rectangle(
				0,
				72 + DordarioViewConstants.STATUS_BAR_HEIGHT,
				parentWidth,
				mWatchNameLabel.FontSize + 10
			);

			// Button
			bool isPhone = App.ScreenType == App.AppScreenType.ScreenType16_9;

			double buttonWidth = mShowGuideButton.WidthRequest;
			double buttonHeight = mShowGuideButton.HeightRequest;
			double buttonX = ( parentWidth - buttonWidth ) / 2;
			// The button sits above the tab bar: 40 points higher on 16:9 screens and 10
			// elsewhere, less the button's own bottom offset.
			double buttonY = parentHeight - CardNavigationControl.TAB_HEIGHT - ( isPhone ? 40 : 10 ) - mShowGuideButton.OffsetBottom;
			FindElement( mShowGuideButton ).Bounds = new Rectangle( buttonX, buttonY, buttonWidth, buttonHeight );
		}

		/// <summary>
		/// The Clicked handler is detached before the button reference is dropped, so the button
		/// does not keep calling into this card.
		/// </summary>
		protected override void DisposeItem()
		{
			mWatchNameLabel = null;

			mShowGuideButton.Clicked -= MShowGuideButton_Clicked;
			mShowGuideButton = null;

			DisposeBalloon();

			base.DisposeItem();
		}

		void DisposeBalloon()
		{
			// If the animation is still running, the views are removed in AbortAnimation's
			// callback; otherwise they are removed at once. In both cases, nulling the fields
			// makes IsBalloonAnimating false.
			if( mAnimConnectGuideView != null ) {

				if( mAnimConnectGuideView.IsAnimating ) {
					mAnimConnectGuideView.AbortAnimation( () => {

						var layout = CardNavigation.Owner.Content as Layout<View>;
						layout.Children.Remove( mAnimConnectGuideView );
						layout.Children.Remove( mBalloonView );
						mAnimConnectGuideView = null;
						mBalloonView = null;
					} );
				} else {

					var layout = CardNavigation.Owner.Content as Layout<View>;
					layout.Children.Remove( mAnimConnectGuideView );
					layout.Children.Remove( mBalloonView );
					mAnimConnectGuideView = null;
					mBalloonView = null;
				}
			}
		}

		/// <summary>
		/// On appear, the name and button fade from 0 to 1 and the watch fades into the mode
		/// captured in watchMode. On disappear, every view only dims toward the animation value.
		/// </summary>
		public override void InitTransitionAnimations( bool willAppear, bool aAnimate )
		{
			base.InitTransitionAnimations( willAppear, aAnimate );

			if( willAppear ) {

				if( IsBalloonAnimating ) {
					mAnimConnectGuideView.Opacity = 1;
					mBalloonView.Opacity = 1;
				}

				WatchView.WatchMode watchMode = CurrentWatchMode;
				CardAnimation alAnim = new CardAnimation(
					0,
					1,
					( o ) => {
						mWatchNameLabel.Opacity = o;
						mShowGuideButton.Opacity = o;
					},
					0,
					1,
					Easing.Linear
				);
				AddPageCardAnimation( alAnim );

				CardAnimation watchAnim = new CardAnimation(
					0,
					1,
					( p ) => {
						CardNavigation.WatchView.FadeCasioMenuMode( watchMode, p );
					},
					0,
					1
				);
				AddPageCardAnimation( watchAnim );

			} else {
				var watchAnimatedView = new View[] { mAnimConnectGuideView, mBalloonView };
				var views = new View[] { mWatchNameLabel, mShowGuideButton };
				var picAnimation = new CardAnimation(
					0,
					1,
					( o ) => {
						
						foreach( var v in views ) {
							// Math.Min stops any opacity from rising, so views that are already
							// dimmer stay as they are.
							v.Opacity = Math.Min( o, v.Opacity );
						}
						// Re-checked at every step, because the balloon pair can be removed while
						// the fade runs.
						if( IsBalloonAnimating ) {
							foreach( var v in watchAnimatedView ) {
								v.Opacity = Math.Min( o, v.Opacity );
							}
						}
					},
					1,
					0
				);
				AddPageCardAnimation( picAnimation );
			}

		}

		public override void SetElementVisibilities( bool isVisible, bool isPageTransition = false )
		{
			base.SetElementVisibilities( isVisible, isPageTransition );

			// Hiding the card removes the balloon pair, so a later ShowBalloon builds a fresh one.
			if( !isVisible ) {
				DisposeBalloon();
			}
		}

		public override void OnTransitionAnimationFinished( bool willAppear )
		{
			base.OnTransitionAnimationFinished( willAppear );

			// Repeats the page-transition branch of OnAppearingStarted once the fade ends: balloon
			// shown, full opacity, watch mode and world city reapplied.
			if( willAppear ) {
				ShowBalloon();

				mWatchNameLabel.Opacity = 1;
				mShowGuideButton.Opacity = 1;

				var watchView = CardNavigation.WatchView;
				watchView.ChangeCasioMenuMode( CurrentWatchMode );

				if( Watch is SyraZo.ConnectingWatch ) {
					watchView.AdjustWorldCity( ( ( SyraZo.ConnectingWatch )Watch ).WTCity );
				} else if( Watch is SyraZo.RegisteredWatch ) {
					watchView.AdjustWorldCity( ( ( SyraZo.RegisteredWatch )Watch ).WTCity );
				}
			}
		}

		void MShowGuideButton_Clicked( object sender, EventArgs e )
		{
			var analytics = AdobeMobileAnalytics.Instance;
			analytics.ActionShowGuide();

			// The pushed guide page is built for the watch current at click time, which may be
			// null.
			Owner.Navigation.Push( GuideCategoryPage.Create( Watch ), AppModel.CreateBackgroundView( true ), true );
		}

		/// <summary>
		/// Builds the pair only when none exists; otherwise it just restores the animation view's
		/// opacity. The hint is placed 95 right of centre and 190 below the watch top. The balloon
		/// is centred using proportional X and placed at watch top + 310; despite its name,
		/// wBalloonX holds that Y.
		/// </summary>
		void ShowBalloon()
		{
			if( !IsBalloonAnimating ) {
				bool connect = mWatchProvider.GetWatch() is SyraZo.ConnectingWatch;

				var views = CardNavigation.Owner.Content as Layout<View>;

				// Animation window
				double cardWidth = CardNavigation.Width;
				mAnimConnectGuideView = new AnimConnectGuideView();
				double wAnimConnX = cardWidth / 2 - mAnimConnectGuideView.WidthRequest / 2 + 95;
				double wAnimConnY = WatchBounds.Top + 190;
				AbsoluteLayout.SetLayoutBounds( mAnimConnectGuideView, new Rectangle( wAnimConnX, wAnimConnY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
				views.Children.Add( mAnimConnectGuideView );

				// Balloon window
				bool titleLineBreak = false;
				string ballonTitle;
				string ballonDetail;
				if( connect ) {
					ballonTitle = AppResources.shortpress;
					ballonDetail = AppResources.to_cancel_the_connection_please_press_connect_button;
				} else {
					ballonTitle = AppResources.hold_25_s;
					ballonDetail = AppResources.to_connect_the_watch_press_and_hold_c2;
					// Only in the not-connected case, and only for the listed languages, the
					// balloon title gets a line break.
					if( GarrezoAppPage.IsEnglish() 
						|| GarrezoAppPage.IsSpain()
						|| GarrezoAppPage.IsFrance()
						|| GarrezoAppPage.IsRussian()
					    || GarrezoAppPage.IsItaliano()
					    || GarrezoAppPage.IsPortuguese()
					    || GarrezoAppPage.IsDeutsch()
					  )
						titleLineBreak = true;
				}

				mBalloonView = new DordarioBalloonView( true ) {
					Title = ballonTitle,
					Message = ballonDetail
				};
				double wBalloonX = WatchBounds.Top + 310;
				AbsoluteLayout.SetLayoutFlags( mBalloonView, AbsoluteLayoutFlags.XProportional );
				AbsoluteLayout.SetLayoutBounds( mBalloonView, new Rectangle( 0.5, wBalloonX, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
				mBalloonView.UpdateLayout( titleLineBreak );
				views.Children.Add( mBalloonView );

				// The balloon is passed to the animation, together with whether the watch is not
				// yet connecting.
				mAnimConnectGuideView.StartAnimation( mBalloonView, !connect, 0, 100 );
			} else {
				if( mAnimConnectGuideView != null ) {
					mAnimConnectGuideView.Opacity = 1;
				}
			}
		}
	}
}
