/*
 * A connection-progress page that first slides a logo and a device image together and then plays a
 * completion animation before handing off to the home page. It can also switch into a separate
 * over-the-air data update mode, with a progress bar, a confirmation prompt and a cancel button.
 * Page lifecycle overrides start the connecting animation and abort both named animations. Outside
 * code calls the public handlers as connection and update events arrive. The update handlers share
 * the last cancellable watch identifier and data kind, plus the current mode flag, with the cancel
 * button's click handler.
 */
using System;
using System.Threading.Tasks;
using SyraZo;
using static SyraZo.WatchConstants;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// Abstract base page; Create is the only shown way to get an instance, and it returns the
	/// ConnectingPageQXMJ3 subclass.
	/// </summary>
	abstract internal class ConnectingPage : GarrezoAppPage
	{
		/// <summary>
		/// Animation names passed to Commit so OnDisappearingFinished can stop each running
		/// animation by name with AbortAnimation.
		/// </summary>
		static string ANIMATION_CONNECTING_HANDLE = "ANIMATION_CONNECTING";
		/// <summary>
		/// Total length, in milliseconds, given to the connecting animation's Commit and to each of
		/// its AnimUtils.AddAnimation parts.
		/// </summary>
		const uint ANIM_CONNECTING_MAX_TIME = 60000;

		static string ANIMATION_COMPLETE_HANDLE = "ANIMATION_COMPLETE";
		/// <summary>
		/// Total length, in milliseconds, of the completion animation; its finished callback
		/// navigates away, so this is also how long the completion screen stays up.
		/// </summary>
		const uint ANIM_COMPLETE_MAX_TIME = 2200;

		private AnimWaveView mWaveView;
		private BoxView mBlackView;
		private DordarioImage mImageLogo;
		private DordarioImage mImageDevice;
		private DordarioLabel mLabelConnect;
		private DordarioLabel mLabelComplete;
		private AnimCheckView mAnimCheckView;
		private View mLogo;
        private View mShapeCircle;
        private View mCircle;
        private View mWatchName;
    
        private BoxView mAirDataBackground;
        private AbsoluteLayout mLayoutAirData;
        private View mProgressForeground;
        /// <summary>
        /// Width of the air-data container and of the full progress bar; UpdateProgress scales the
        /// foreground bar against it.
        /// </summary>
        private double WIDTH_PROGRESS = 200;
		private DordarioButton mAirDataCancelButton;

		private DordarioFlipAnimationImage mFlipAnimationImage;

		/// <summary>
		/// The watch identifier and data kind from the last progress event for Map or SonyFirm
		/// data; the cancel button's click handler passes both to CancelAirDataUpdate.
		/// </summary>
		private string mAirDataCancelIdentifier;
		private SyraZo.Native.AirData mAirDataCancel;
		/// <summary>
		/// Which mode ShowAirDataProgress last applied; the cancel button is re-enabled only when
		/// this mode actually changes.
		/// </summary>
		private bool mIsShowAirDataProgress;

		protected override string ScreenNameForAnalytics => string.Empty;

		private readonly int BLUR_CIRCLE = Device.OS == TargetPlatform.Android ? 4 : 24;

		protected ConnectingPage( string watchName )
		{
			ExpandContentToNavigationBar = true;
			Content = InitContent( watchName );
		}

		/// <summary>
		/// The watch model argument is not used; only the name reaches the page, which shows it in
		/// the watch-name label.
		/// </summary>
		public static ConnectingPage Create( WatchModel aWatchModel, String name )
		{
			return new ConnectingPageQXMJ3(name);
		}

		/// <summary>
		/// Builds every view once and returns the root layout. Children listed later in the root
		/// are drawn above earlier ones, so the air-data background, the progress layout and the
		/// cancel button cover the connection visuals when shown.
		/// </summary>
		private AbsoluteLayout InitContent( string watchName )
		{
			double center_width = (double)App.Model.Navigation.ContentsArea.Width / 2;
			double center_height = (double)App.Model.Navigation.ContentsArea.Height / 2;

			IDordarioTheme theme = App.Model.AppTheme();

			mWatchName = new DordarioLabel
			{
				AutomationId = "ATLabel_WatchName",
				Margin = new Thickness( 0, 80, 0, 0 ),
				Text = watchName,
				FontSize = 15,
			};
			// XProportional with x 0.5 centres the label horizontally, while y stays absolute at 0
			// and the 80 top margin pushes it down.
			AbsoluteLayout.SetLayoutFlags( mWatchName, AbsoluteLayoutFlags.XProportional );
			AbsoluteLayout.SetLayoutBounds( mWatchName, new Rectangle( 0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
	
			// The logo and device images start hidden; the first frame of the connecting animation
			// makes them visible after their off-screen offsets are set.
			mImageLogo = new DordarioImage
			{
				Source = "cmn_figure_logo_connect.png",
				IsVisible = false,
			};
			AbsoluteLayout.SetLayoutFlags( mImageLogo, AbsoluteLayoutFlags.PositionProportional );
			AbsoluteLayout.SetLayoutBounds( mImageLogo, new Rectangle( 0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			mImageDevice = new DordarioImage
			{
				Source = "cmn_figure_device_connect.png",
				IsVisible = false,
			};
			AbsoluteLayout.SetLayoutFlags( mImageDevice, AbsoluteLayoutFlags.PositionProportional );
			AbsoluteLayout.SetLayoutBounds( mImageDevice, new Rectangle( 0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			mLabelConnect = new DordarioLabel
			{
				AutomationId = "ATLabel_Connect",
				Margin = new Thickness( 0, 0, 0, 146 ),
				Text = AppResources.conncet,
				TextColor = theme.GetTextColor( AppTheme.COLOR_CELL_TEXT ),
				FontSize = 13,
			};
			AbsoluteLayout.SetLayoutFlags( mLabelConnect, AbsoluteLayoutFlags.PositionProportional );
			AbsoluteLayout.SetLayoutBounds( mLabelConnect, new Rectangle( 0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			mLabelComplete = new DordarioLabel
			{
				AutomationId = "ATLabel_Complete",
				Margin = new Thickness( 0, 0, 0, 146 ),
				TextColor = theme.GetTextColor( AppTheme.COLOR_CELL_TEXT ),
				FontSize = 13,
				IsVisible = false,
			};
			AbsoluteLayout.SetLayoutFlags( mLabelComplete, AbsoluteLayoutFlags.PositionProportional );
			AbsoluteLayout.SetLayoutBounds( mLabelComplete, new Rectangle( 0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			mWaveView = new AnimWaveView()
			{
				Margin = new Thickness( 0, 0, 0, 86 ),
				HeightRequest = 60,
				WidthRequest = App.Model.Navigation.ContentsArea.Width,
			};
			mWaveView.Initialize();

			AbsoluteLayout.SetLayoutFlags( mWaveView, AbsoluteLayoutFlags.PositionProportional );
			AbsoluteLayout.SetLayoutBounds( mWaveView, new Rectangle( 0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			mBlackView = new BoxView
			{
				BackgroundColor = Color.FromRgb( 0, 0, 0 ),
				Opacity = 0.3d,
			};
			AbsoluteLayout.SetLayoutFlags( mBlackView, AbsoluteLayoutFlags.All );
			AbsoluteLayout.SetLayoutBounds( mBlackView, new Rectangle( 0, 0, 1, 1 ) );

			mAnimCheckView = new AnimCheckView
			{
				Margin = new Thickness( 0, 0, 0, 98 ),
				WidthRequest = 42,
				HeightRequest = 30,
			};
			AbsoluteLayout.SetLayoutFlags( mAnimCheckView, AbsoluteLayoutFlags.PositionProportional );
			AbsoluteLayout.SetLayoutBounds( mAnimCheckView, new Rectangle( 0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			// An opaque black backdrop, shown only in air-data mode, that hides the connection
			// views underneath.
			mAirDataBackground= new BoxView
			{
				IsVisible = false,
				BackgroundColor = Color.FromRgb( 0, 0, 0 ),
			};
			AbsoluteLayout.SetLayoutFlags( mAirDataBackground, AbsoluteLayoutFlags.All );
			AbsoluteLayout.SetLayoutBounds( mAirDataBackground, new Rectangle( 0, 0, 1, 1 ) );

            mLayoutAirData = new AbsoluteLayout
            {
                IsVisible = false,
            };
            AbsoluteLayout.SetLayoutFlags( mLayoutAirData, AbsoluteLayoutFlags.PositionProportional );
            // A 200 by 100 container centred on screen; its children use absolute y positions
            // (image at 0, flip animation at 17, label at 63) plus two 4-high bars pinned to the
            // bottom.
            AbsoluteLayout.SetLayoutBounds( mLayoutAirData, new Rectangle( 0.5, 0.5, WIDTH_PROGRESS, 100 ) );

			var updateImage = new DordarioImage
			{
				Source = "cmn_figure_progressbar",
			};
			AbsoluteLayout.SetLayoutFlags( updateImage, AbsoluteLayoutFlags.XProportional );
			AbsoluteLayout.SetLayoutBounds( updateImage, new Rectangle( 0.5, 0, 114, 38 ) );
			mLayoutAirData.Children.Add( updateImage );

			DordarioFlipAnimationImage flipAnimationImage;
			flipAnimationImage = new DordarioFlipAnimationImage();
			flipAnimationImage.AutomationId = "ATImage_AirDataProgress";
			flipAnimationImage.FlipAnimationSource = "cmn_pbar";
			flipAnimationImage.FlipAnimationImageCount = 6;
			flipAnimationImage.FlipAnimationDuration = 1200;
			flipAnimationImage.FlipAnimationRepeatCount = 0;
			flipAnimationImage.HeightRequest = 4;
			flipAnimationImage.WidthRequest = 49;
            mFlipAnimationImage = flipAnimationImage;
            AbsoluteLayout.SetLayoutFlags( mFlipAnimationImage, AbsoluteLayoutFlags.XProportional );
            AbsoluteLayout.SetLayoutBounds( mFlipAnimationImage, new Rectangle( 0.5, 17, mFlipAnimationImage.WidthRequest, mFlipAnimationImage.HeightRequest ) );
            mLayoutAirData.Children.Add( mFlipAnimationImage );

            DordarioLabel updatingLabel = new DordarioLabel
            { AutomationId = "ATLabel_UpdatingAirData", Text = AppResources.data_transfer_in_progress, FontSize = 12, TextColor = Color.White };
			AbsoluteLayout.SetLayoutFlags( updatingLabel, AbsoluteLayoutFlags.XProportional );
			AbsoluteLayout.SetLayoutBounds( updatingLabel, new Rectangle( 0.5, 63, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
			mLayoutAirData.Children.Add( updatingLabel );

			BoxView backProgress = new BoxView() { BackgroundColor = Color.FromRgba( 255, 255, 255, 0.3 ) };
			AbsoluteLayout.SetLayoutFlags( backProgress, AbsoluteLayoutFlags.YProportional );
			AbsoluteLayout.SetLayoutBounds( backProgress, new Rectangle( 0, 1, WIDTH_PROGRESS, 4 ) );
			mLayoutAirData.Children.Add( backProgress );

            // The foreground bar starts at full width on top of the translucent background bar;
            // UpdateProgress shrinks it to the reported fraction.
            mProgressForeground = new BoxView() { BackgroundColor = Color.White };
			AbsoluteLayout.SetLayoutFlags( mProgressForeground, AbsoluteLayoutFlags.YProportional );
			AbsoluteLayout.SetLayoutBounds( mProgressForeground, new Rectangle( 0, 1, WIDTH_PROGRESS, 4 ) );
			mLayoutAirData.Children.Add( mProgressForeground );

            mAirDataCancelButton = new DordarioButton()
            {
                IsVisible = false,
                AutomationId = "ATButton_AirDataCancel",
                Text = AppResources.cancel,
                HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                BackgroundColor = Color.FromRgb(85, 85, 85),
                FontSize = 14,
                Margin = new Thickness(15, 0, 15, 15),
            };

            // Spans the full page width (less the 15 margins), is 50 high and sits at the bottom
            // of the page.
            AbsoluteLayout.SetLayoutFlags(mAirDataCancelButton, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds(mAirDataCancelButton, new Rectangle( 0, 1, 1, 50 ));
            // Disabling the button after the cancel request blocks repeated requests;
            // ShowAirDataProgress enables it again only on the next mode change.
            mAirDataCancelButton.Clicked += (object sender, EventArgs args) =>
            {
                App.Model.CancelAirDataUpdate(mAirDataCancelIdentifier, mAirDataCancel);
                mAirDataCancelButton.IsEnabled = false;
            };

            return new AbsoluteLayout
            {
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_BACKGROUND_OVERLAY),
                Children =
                {
                    mBlackView,
                    mWatchName,
					mImageLogo,
					mImageDevice,
					mLabelConnect,
					mLabelComplete,
					mWaveView,
					mAnimCheckView,
                    mAirDataBackground,
                    mLayoutAirData,
                    mAirDataCancelButton
                }
			};
		}

        /// <summary>
        /// Swaps between the connection view (aShow false, black overlay at 0.3 opacity) and the
        /// air-data view (aShow true, overlay fully opaque). The cancel button is always hidden
        /// here, and the progress handler decides afterwards whether to show it.
        /// </summary>
        private void ShowAirDataProgress(bool aShow)
        {
            mBlackView.Opacity = aShow ? 1 : 0.3;
            mWatchName.IsVisible = !aShow;
			mImageLogo.IsVisible = !aShow;
			mImageDevice.IsVisible = !aShow;
			mLabelConnect.IsVisible = !aShow;
			mLabelComplete.IsVisible = !aShow;
			mWaveView.IsVisible = !aShow;
			mAnimCheckView.IsVisible = !aShow;			
            mAirDataBackground.IsVisible = aShow;
            mLayoutAirData.IsVisible = aShow;
            mFlipAnimationImage.IsVisible = aShow;
            mAirDataCancelButton.IsVisible = false;
            // Re-enabling only on a change keeps a button that was disabled by a cancel click
            // disabled while further progress events arrive in the same mode.
            if (mIsShowAirDataProgress != aShow)
                mAirDataCancelButton.IsEnabled = true;
            mIsShowAirDataProgress = aShow;
        }

        protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();
			SendScreenTracker( ScreenNameResources.sr_connecting );
			// Device.OnPlatform takes iOS, Android, WinPhone and default actions in that order, so
			// only Android gets this status bar colour.
			Device.OnPlatform(null, () =>
			{
				Navigation.StatusBarBackgroundColor = Color.FromHex( "#042646" );
				StatusBarBackgroundVisible = true;
			}, null, null);
		}

		protected override void OnAppearingFinished()
		{
			base.OnAppearingFinished();
			AdobeAnalytics.AdobeMobileAnalytics analytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
			// The field is typed as View, so it is cast back to the label to read the watch name
			// it was built with.
			analytics.ActionStartBLEConnection(((DordarioLabel)mWatchName).Text);
			// Hides the navigation bar content before the connecting animation starts, so nothing
			// can navigate from this page.
			NavigationBar.Content.IsVisible = false;
			StartConnectingAnimation();
			mWaveView.StartAnimation();
		}

		/// <summary>
		/// Stops both named animations so their frame actions do not keep touching this page's
		/// views after it has gone.
		/// </summary>
		protected override void OnDisappearingFinished()
		{
			AbortAnimation( ANIMATION_COMPLETE_HANDLE );
			AbortAnimation( ANIMATION_CONNECTING_HANDLE );
			base.OnDisappearingFinished();
		}

		/// <summary>
		/// A NewConnect connection gets the registration message; every other kind gets the
		/// connection-completed message.
		/// </summary>
		public void ShowConnectedPage( SyraZo.Native.KindOfConnection aKindOfConnection )
		{
			SendScreenTracker( ScreenNameResources.sr_connected );
		    if(aKindOfConnection != SyraZo.Native.KindOfConnection.NewConnect)
		    {
		        mLabelComplete.Text = AppResources.connection_completed;
            }
		    else
		    {
                mLabelComplete.Text = AppResources.registration_was_successful;
            }
			// Runs when the completion animation finishes and ignores both callback arguments, so
			// the home page is requested however the animation ends.
			Action<double, bool> anim_callback = ( v, b ) =>
			{
				App.Model.GoToHomePageAfterConnected( aKindOfConnection, true,  PageFadeOutAnimation );
			};
			// The page's fade steps and the check-mark animation are added to one Animation, so a
			// single Commit runs them on one 2200 ms timeline under one name.
			Animation aniamtion = new Animation();
			StartCompleteAnimation( aniamtion );
			mAnimCheckView.StartAnimation( aniamtion, 100, ANIM_COMPLETE_MAX_TIME );
			aniamtion.Commit( this, ANIMATION_COMPLETE_HANDLE, 20, ANIM_COMPLETE_MAX_TIME, null, anim_callback );
			Device.OnPlatform( null, () =>
			{
				Navigation.StatusBarBackgroundColor = Color.FromHex( "#063564" );
			}, null, null);
		}

	    /// <summary>
	    /// Returns true when the user picks yes. Data kinds not listed in the switch, such as Dst,
	    /// keep the watch-software message set before it.
	    /// </summary>
	    public async Task<Boolean> OnAirDataUpdateAsked( SyraZo.Native.OnAirDataUpdateAskedEventArgs e)
	    {
		    string message = AppResources.confirmation_message_of_the_watch_rom_update;
            switch (e.AirData)
            {
                case SyraZo.Native.AirData.WatchSoft:
                    message = AppResources.confirmation_message_of_the_watch_rom_update;
                    break;

                case SyraZo.Native.AirData.Map:
                    message = AppResources.confirmation_message_of_the_map_update;
                    break;

                case SyraZo.Native.AirData.SonyFirm:
                    message = AppResources.confirmation_message_of_the_sonyfirm_update;
                    break;

                case SyraZo.Native.AirData.DordarioFirm:
                    message = AppResources.confirmation_message_of_the_casiofirm_update;
                    break;
            }

            //安全のため、出す時はダイアログを消しておく
            DismissGlobalAlert();
            return await DisplayAlert(AppResources.do_you_want_to_update, message, AppResources.yes, AppResources.no);
		}
		
		/// <summary>
		/// Low battery and low temperature share one branch. WatchSoft appends one resource string
		/// to the base message, and any other data kind appends a different one. Reasons not listed
		/// keep the base message.
		/// </summary>
		public void OnAirDataCannotUpdated(SyraZo.Native.OnAirDataCannotUpdatedEventArgs e)
        {
            Log.Debug(string.Empty, "ConnectingPage.OnAirDataCannotUpdated| Watch={0}, AirData={1}", e.Watch.ModelName, e.AirData);

            String message = AppResources.cannot_update_the_watch_software;
            switch (e.Reason)
            {
                case SyraZo.Native.AirDataCannotUpdatedReason.Unknown:
                    message = AppResources.cannot_update_the_watch_software;
                    break;
                case SyraZo.Native.AirDataCannotUpdatedReason.LowBattery:
                case SyraZo.Native.AirDataCannotUpdatedReason.LowTemperature:
                    if (e.AirData == SyraZo.Native.AirData.WatchSoft)
                    {
                        message = AppResources.cannot_update_the_watch_software + AppResources.applib_please_connect_the_wtch_in_suitable_temperature_condition;
                    }
                    else
                    {
                        message = AppResources.cannot_update_the_watch_software + AppResources.applib_please_connect_the_wtch_in_suitable_battery_temperature_condition;
                    }
                    break;
            }
            // Returns to the connection view before the alert so the progress overlay is not left
            // behind it.
            ShowAirDataProgress(false);
            DismissGlobalAlert();
            ShowAlert(null, message, AppResources.yes);
            mIsShowAirDataProgress = false;
        }

		/// <summary>
		/// Example: Map data at Progress 50 switches to air-data mode, shows the cancel button
		/// because 50 lies in 1..94, and draws the bar 200 * 0.5 = 100 wide. At Progress 100 the
		/// mode is left as it was and the button hides.
		/// </summary>
		public void OnAirDataWriteProgressUpdated(SyraZo.Native.OnAirDataWriteProgressUpdatedEventArgs e)
        {
            Log.Debug(string.Empty, "AppModel.OnAirDataWriteProgressUpdated| Watch={0}, AirData={1}, Progress={2}", e.Watch.ModelName, e.AirData, e.Progress);

            // Progress of 100 or more does not call ShowAirDataProgress, so the view stays in
            // whatever mode it is already in.
            if (e.Progress < 100) ShowAirDataProgress(true);

            // Only Map and SonyFirm transfers can be cancelled, and only between 1 and 94 percent;
            // for every other data kind the button stays hidden.
            if (e.AirData == SyraZo.Native.AirData.Map || e.AirData == SyraZo.Native.AirData.SonyFirm)
            {
                mAirDataCancelIdentifier = e.Watch.Identifier;
                mAirDataCancel = e.AirData;
                mAirDataCancelButton.IsVisible = e.Progress >= 1 && e.Progress <= 94;
            }
            else mAirDataCancelButton.IsVisible = false;

            UpdateProgress(e.Progress / 100.0);
        }

        /// <summary>
        /// Dst success reports a time-zone update, any other successful kind reports a software
        /// update, and any failure reports the cannot-update message. The view then leaves air-data
        /// mode before the alert.
        /// </summary>
        public async void OnAirDataUpdateCompleted(SyraZo.Native.OnAirDataUpdateCompletedEventArgs e)
        {
            Log.Debug(string.Empty, "AppModel.OnAirDataUpdateCompleted| Watch={0}, AirData={1}", e.Watch.ModelName, e.AirData);

            string message;
            if (e.Success)
            {
                if (e.AirData == SyraZo.Native.AirData.Dst) message = AppResources.the_time_zone_data_was_updated;
                else message = AppResources.the_watch_software_updated;
            }
            else message = AppResources.cannot_update_the_watch_software;
            ShowAirDataProgress(false);
            DismissGlobalAlert();
            ShowAlert(null, message, AppResources.yes);
            mIsShowAirDataProgress = false;
        }

        /// <summary>
        /// Takes a fraction from 0 to 1; for example 0.25 gives a bar 200 * 0.25 = 50 wide,
        /// anchored at the container's bottom left.
        /// </summary>
        private void UpdateProgress(double aProgress)
        {	
			double progress = WIDTH_PROGRESS * aProgress;
			AbsoluteLayout.SetLayoutFlags( mProgressForeground, AbsoluteLayoutFlags.YProportional );
			AbsoluteLayout.SetLayoutBounds( mProgressForeground, new Rectangle( 0, 1, progress, 4 ) );
		}

        /// <summary>
        /// The logo starts shifted right and the device shifted left, each by half the content
        /// width plus half its own width, so each begins just past a screen edge. The transition
        /// action drives v from 1 to 0, bringing both to the centre; the logo then scales from 0.8
        /// to 1.
        /// </summary>
        public void StartConnectingAnimation()
		{
			Animation animation = new Animation();
			mBlackView.Opacity = 0.30;
			double center_x = (double)App.Model.Navigation.ContentsArea.Width / 2;
			double moveLogo = center_x + mImageLogo.Width / 2;
			mImageLogo.Scale = 0.8;
			double moveDevice = center_x + mImageDevice.Width / 2;

            mImageLogo.TranslationX = moveLogo;
			mImageDevice.TranslationX = -moveDevice;
			Action<double> transition_action = ( v ) =>
			{
				mImageLogo.IsVisible = true;
				mImageDevice.IsVisible = true;
				mImageLogo.TranslationX = v * moveLogo;
				mImageDevice.TranslationX = -v * moveDevice;
			};
			// Because the transition starts at v = 1, its first frame matches the offsets set just
			// above, so making the images visible there shows no jump.
			AnimUtils.AddAnimation( animation, transition_action, ANIM_CONNECTING_MAX_TIME, 1000, 1200, 1, 0, Easing.CubicOut );

			Action<double> scale_action = ( v ) =>
			{
				mImageLogo.Scale = v;
			};
			AnimUtils.AddAnimation( animation, scale_action, ANIM_CONNECTING_MAX_TIME, 2500, 700, 0.8, 1, Easing.CubicOut );
			// Commits at 20 ms per frame with no finished callback; the animation only stops at
			// the end of its window or through AbortAnimation on disappearing.
			animation.Commit( this, ANIMATION_CONNECTING_HANDLE, 20, ANIM_CONNECTING_MAX_TIME, null, null );
		}

		/// <summary>
		/// Adds steps to the caller's Animation without committing it. In the first steps the
		/// connect label, wave and black overlay fade out while the connect label moves 20 down;
		/// the black overlay goes from 0.3 to 0. In the later steps the completion label fades in
		/// and slides from 20 above into place.
		/// </summary>
		public void StartCompleteAnimation( Animation aAnimation )
		{
			Action<double> text_opacity_action = ( v ) =>
			{
				mLabelConnect.Opacity = v;
				mWaveView.Opacity = v;
				mBlackView.Opacity = 0.30 * v;
			};
			AnimUtils.AddAnimation( aAnimation, text_opacity_action, ANIM_COMPLETE_MAX_TIME, 0, 400, 1, 0, Easing.Linear );

			Action<double> text1_move_action = ( v ) =>
			{
				mLabelConnect.TranslationY = v;
			};
			AnimUtils.AddAnimation( aAnimation, text1_move_action, ANIM_COMPLETE_MAX_TIME, 0, 400, 0, 20, Easing.CubicOut );

			Action<double> text2_scale_action = ( v ) =>
			{
				mLabelComplete.Opacity = v;
				// The completion label is built hidden, so it is made visible here; its opacity
				// starts at 0, so it does not appear abruptly.
				mLabelComplete.IsVisible = true;
			};
			AnimUtils.AddAnimation( aAnimation, text2_scale_action, ANIM_COMPLETE_MAX_TIME, 800, 400, 0, 1, Easing.Linear );

			Action<double> text2_move_action = ( v ) =>
			{
				mLabelComplete.TranslationY = v;
			};
			AnimUtils.AddAnimation( aAnimation, text2_move_action, ANIM_COMPLETE_MAX_TIME, 800, 400, -20, 0, Easing.CubicOut );
		}

		/// <summary>
		/// Returning true marks the back press as handled, so the hardware back button does not
		/// leave this page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}
	}
}
