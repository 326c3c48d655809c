/*
 * Runs the watch hand home-position adjustment screen as an abstract page whose concrete subclass
 * is picked by watch model in Create; subclasses build the layout in MakeDefaultView and describe
 * each selectable hand through HandTupleAt. On first appearance the page creates a
 * HandSetController, subscribes to its ten events and calls Init. After that, the controller's
 * completion events and the user's taps drive TransitViewMode through the DisplayMode states. The
 * mPendingAPI flag is set when a request is issued and cleared by its completion event, and while
 * it is set the hand icons and back button are ignored. Error is terminal: once mDisplayMode is
 * Error, TransitViewMode ignores every further transition. OnHandSetClosed unsubscribes from the
 * controller and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using static SyraZo.WatchConstants;
using static DORDARIO_UI_Kit.DordarioViewConstants;


namespace EvtaBex
{
    abstract internal class AdjustHandsetPage : GarrezoAppPage
    {
        /// <summary>
        /// Button images for each hand move level. Level1 is the resting image, restored when a
        /// move button is released and when Adjusting is entered. Indexing needs the level to be
        /// one of the three keys; any other value makes the Dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<HandMoveLevel, ImageSource> mBackImages = new Dictionary<HandMoveLevel, ImageSource>
        {
            { HandMoveLevel.Level1, ImageSource.FromFile( "cmn_button_backward_1" ) },
            { HandMoveLevel.Level2,     ImageSource.FromFile( "cmn_button_backward_2" ) },
            { HandMoveLevel.Level3,     ImageSource.FromFile( "cmn_button_backward_3" ) },
        };

        /// <summary>
        /// Forward counterpart of mBackImages, indexed the same way and reset to Level1 at the same
        /// points.
        /// </summary>
        private static readonly Dictionary<HandMoveLevel, ImageSource> mForeImages = new Dictionary<HandMoveLevel, ImageSource>
        {
            { HandMoveLevel.Level1, ImageSource.FromFile( "cmn_button_forward_1" ) },
            { HandMoveLevel.Level2,     ImageSource.FromFile( "cmn_button_forward_2" ) },
            { HandMoveLevel.Level3,     ImageSource.FromFile( "cmn_button_forward_3" ) },
        };

        /// <summary>
        /// Maps a watch model to its page subclass. Any model not listed falls through to the QXMJ3
        /// page, so the result is never null.
        /// </summary>
        public static AdjustHandsetPage Create( WatchConstants.WatchModel aWatchModel )
        {
            switch( aWatchModel )
            {
                case WatchModel.QXMJ3:
                {
                    return new AdjustHandsetPageQXMJ3();
                }
                case WatchModel.QXMJ5:
                {
                    return new AdjustHandsetPageQXMJ5();
                }
                case WatchModel.QXMJ6:
                {
                    return new AdjustHandsetPageQXMJ6();
                }
                case WatchModel.QXMJ7:
                {
                    return new AdjustHandsetPageQXMJ7();
                }
                case WatchModel.QXMJ8:
                {
                    return new AdjustHandsetPageQXMJ8();
                }
                default:
                {
                    return new AdjustHandsetPageQXMJ3();
                }
            }
        }

        /// <summary>
        /// Per-hand data returned by a subclass's HandTupleAt: the message text, the hand type sent
        /// to the controller and the watch view mode used while that hand is being moved.
        /// </summary>
        protected struct HandTuple
        {
            /// <summary>
            /// Appended to AppResources.moving_watch_hand to form the message label text in the
            /// Conjuncting, PrepareAutomatic, Automatic and SetAmPm states.
            /// </summary>
            internal readonly string          mMessage;
            /// <summary>
            /// Passed to IsEnableAutomaticHandSet and then to WritePrepareAutomaticHandSet or
            /// WriteEnterHandSetMode when the hand is tapped.
            /// </summary>
            internal readonly HandType        mHandType;
            /// <summary>
            /// Applied with WatchView.ChangeAdjustHandMode so the drawing highlights the selected
            /// hand.
            /// </summary>
            internal readonly WatchView.WatchMode mWatchMode;

            internal HandTuple( string aMessage, HandType aType, WatchView.WatchMode aMode )
            {
                this.mMessage  = aMessage;
                this.mHandType = aType;
                this.mWatchMode = aMode;
            }
        }

        /// <summary>
        /// States of the adjustment flow. The numeric values are not used for ordering anywhere;
        /// the code only compares them for equality.
        /// </summary>
        private enum DisplayMode
        {
            /// <summary>
            /// Zero, so a new page's mDisplayMode starts here before any transition has run.
            /// </summary>
            Initial           = 0,
            Default           = 1,
            Conjuncting       = 2,
            PrepareAutomatic  = 3,
            Automatic         = 4,
            SetAmPm           = 5,
            Adjusting         = 6,
            Sending           = 7,
            Closing           = 8,
            Closed            = 9,
            /// <summary>
            /// Terminal state. TransitViewMode refuses to leave it, the back button returns false,
            /// and OnDisappearingFinished closes the controller only when the page is in this
            /// state.
            /// </summary>
            Error             = 10,
        }

        /// <summary>
        /// True on 16:9 screens. It selects the reference Y values and is protected so that
        /// subclass layouts can also branch on it.
        /// </summary>
        protected readonly bool mOblong;

        /// <summary>
        /// Vertical reference positions of the watch view. Only their difference is used, as the
        /// TranslationY of the zoomed watch. On 16:9 it is (220 - S - N) - (316 - S - N) = -96,
        /// where S and N are the status and navigation bar heights, which cancel. On other screens
        /// it is -100.
        /// </summary>
        private readonly double mReferenceYNormal;
        private readonly double mReferenceYZoomed;
        /// <summary>
        /// Captured once at construction. OnAppearingStarted needs it to be non-null and not
        /// Disconnected before it creates a controller.
        /// </summary>
        private readonly ConnectingWatch mWatch;

        /// <summary>
        /// Created on the first appearance with a live connection and set back to null in
        /// OnHandSetClosed, so a later appearance would build a fresh controller.
        /// </summary>
        private HandSetController  mModel;
        private DisplayMode mDisplayMode;
        /// <summary>
        /// Zero-based index of the tapped hand. TransitViewMode reads it through HandTupleAt long
        /// after the tap.
        /// </summary>
        private int mSelectedHand;
        /// <summary>
        /// True while a controller request is waiting for its completion event. TouchIconCommon and
        /// the back button do nothing while it is set.
        /// </summary>
        private bool mPendingAPI;

        /// <summary>
        /// Set in the constructor and cleared in Dispose. The final visibility resets in
        /// TransitViewMode run only while it is non-null.
        /// </summary>
        private Layout mDefaultLayout;

        /// <summary>
        /// Controls that the subclass assigns, mostly inside MakeDefaultView. TransitViewMode and
        /// the event handlers dereference them directly, and DisposeView nulls them.
        /// </summary>
        protected WatchView                mWatchView;
        protected DordarioLabel               mMessageLabel;
        protected DordarioImage               mGuideImage;
        protected StackLayout              mTouchUpper;
        protected StackLayout              mTouchLower;
        protected DordarioImageButton         mBackButton;
        protected DordarioImageButton         mForeButton;
        protected RelativeLayout           mBackFore;
        protected DordarioLabel               mDescriptionLabel;
        protected DordarioButton              mSendButton;
        /// <summary>
        /// Created afresh for each AM/PM question and set back to null once the user answers.
        /// </summary>
        protected SelectMeridiemOverlay    mSelectionPopup;

        /// <summary>
        /// OnConnectionStateUpdated is subscribed in the constructor and unsubscribed in Dispose.
        /// </summary>
        private readonly BLEManager mBLEManager = BLEManager.Instance;

        /// <summary>
        /// MakeDefaultView is called from this base constructor, before any derived constructor
        /// body runs. Overrides can therefore rely only on what is already set here: mOblong, the
        /// reference Y values and mWatch.
        /// </summary>
        protected AdjustHandsetPage() : base()
        {
            this.Title               = AppResources.adjusting_the_home_positions;
            this.mBLEManager.OnConnectionStateUpdated += this.OnConnectionStateUpdated;
            // Must be set before the reference Y values below and before MakeDefaultView, which
            // both depend on it.
            this.mOblong             = App.ScreenType == App.AppScreenType.ScreenType16_9;

            if( this.mOblong )
            {
                this.mReferenceYNormal = 316 - STATUS_BAR_HEIGHT - NAVIGATION_BAR_HEIGHT;
                this.mReferenceYZoomed = 220 - STATUS_BAR_HEIGHT - NAVIGATION_BAR_HEIGHT;
            }
            else
            {
                this.mReferenceYNormal = 300 - STATUS_BAR_HEIGHT - NAVIGATION_BAR_HEIGHT;
                this.mReferenceYZoomed = 200 - STATUS_BAR_HEIGHT - NAVIGATION_BAR_HEIGHT;
            }

            this.mWatch              = BLEManager.Instance.ConnectingWatch;

            // The layout built for the normal watch position is made to fill the whole page, using
            // proportional bounds of 0, 0, 1, 1.
            this.mDefaultLayout = this.MakeDefaultView( this.mReferenceYNormal );
            AbsoluteLayout.SetLayoutFlags( this.mDefaultLayout, AbsoluteLayoutFlags.All );
            AbsoluteLayout.SetLayoutBounds( this.mDefaultLayout, new Rectangle( 0, 0, 1, 1 ) );
            this.Content = this.mDefaultLayout;
        }

        /// <summary>
        /// Called with the indices 0 to 9 supplied by the TouchNIcon handlers, and later with
        /// mSelectedHand.
        /// </summary>
        protected abstract HandTuple HandTupleAt( int aIndex );
        /// <summary>
        /// Receives mReferenceYNormal. The zoomed position is reached later through the watch
        /// view's TranslationY, not by rebuilding the layout.
        /// </summary>
        protected abstract AbsoluteLayout MakeDefaultView( double aReferenceY );
        protected override string ScreenNameForAnalytics => ScreenNameResources.adjusting_the_home_positions;

        /// <summary>
        /// Detaches the button handlers, drops the control references and stops listening to the
        /// BLE manager. After this, OnHandAngleUpdated finds mWatchView null and only logs.
        /// </summary>
        public override void Dispose()
        {
            this.DisposeView();

            this.mDefaultLayout = null;

            this.mBLEManager.OnConnectionStateUpdated -= this.OnConnectionStateUpdated;

        }

        /// <summary>
        /// Builds the controller only once: later appearances find mModel already set and keep the
        /// running session. Init is issued with mPendingAPI set, so taps and the back button are
        /// ignored until OnHandSetInitialized clears the flag.
        /// </summary>
        protected override void OnAppearingStarted()
        {
            Log.Debug( "", "AdjustHandsetPage.OnAppearingStarted()" );
            Log.Debug( "", "AdjustHandsetPage.OnAppearingStarted() : memory = {0}", GC.GetTotalMemory( false ) );

            base.OnAppearingStarted();

            if( this.mWatch != null && this.mWatch.ConnectionState != ConnectionState.Disconnected && this.mModel == null )
            {

                this.mModel = HandSetController.CreateHandSetController( this.mWatch );

                // These ten subscriptions are mirrored one for one by the unsubscriptions in
                // OnHandSetClosed, so any handler added here must also be removed there.
                this.mModel.OnHandSetInitialized              += this.OnHandSetInitialized;
                this.mModel.OnHandAngleUpdated                += this.OnHandAngleUpdated;
                this.mModel.OnHandMoveLevelUpdated            += this.OnHandMoveLevelUpdated;
                this.mModel.OnWatchPrepareAutomaticHandSetCompleted += this.OnWatchPrepareAutomaticHandSetCompleted;
                this.mModel.OnWatchEnterHandSetModeCompleted  += this.OnWatchEnterHandSetModeCompleted;
                this.mModel.OnHandStandardPositionUpdated     += this.OnHandStandardPositionUpdated;
                this.mModel.OnWatchLeaveHandSetModeCompleted  += this.OnWatchLeaveHandSetModeCompleted;
                this.mModel.OnWatchHomeTimeHour24HandAmPmAsked += this.OnWatchHomeTimeHour24HandAmPmAsked;
                this.mModel.OnWatchHandSetCompleted           += this.OnWatchHandSetCompleted;
                this.mModel.OnHandSetClosed                   += this.OnHandSetClosed;

                this.mModel.Init();
                this.mPendingAPI = true;
                Log.Debug( "", "AdjustHandsetPage.OnAppearingStarted() : call to mModel.Init() : mPendingAPI = true" );
                // Puts the drawing into hand-selection mode while the controller initializes.
                this.mWatchView.ChangeAdjustHandMode( WatchView.WatchMode.AdjustHand_Select );
            }
        }
        /// <summary>
        /// Returns to the home page if the connection is gone. Otherwise it re-applies the current
        /// mode. When lLastMode equals aMode, several cases in TransitViewMode rebuild their final
        /// layout without animating, which restores the screen after another page was on top.
        /// </summary>
        protected override void OnAppearingFinished()
        {
            Log.Debug( "", "AdjustHandsetPage.OnAppearingFinished()" );

            base.OnAppearingFinished();

            if( !App.Model.IsConnected )
            {
                App.Model.BackToHomePage( null, null );
            }
            else
            {
                Log.Debug( "", "AdjustHandsetPage.OnAppearingFinished() : call to TransitViewMode({0})", this.mDisplayMode );
                this.TransitViewMode( this.mDisplayMode );
                // These are the modes in which the watch view shows live hands. The controller is
                // asked to raise its hand angle event again, so OnHandAngleUpdated redraws them.
                if( this.mDisplayMode == DisplayMode.Conjuncting
                    || this.mDisplayMode == DisplayMode.Automatic
                    || this.mDisplayMode == DisplayMode.SetAmPm
                    || this.mDisplayMode == DisplayMode.Adjusting
                    || this.mDisplayMode == DisplayMode.Sending )
                {
                    this.mModel.InvokeOnHandAngleUpdated();
                    Log.Debug( "", "AdjustHandsetPage.OnAppearingFinished() : call to mModel.InvokeOnHandAngleUpdated()" );
                }
            }
        }

        /// <summary>
        /// Clears the waiting spinner so it does not stay on while the page is leaving.
        /// </summary>
        protected override void OnDisappearingStarted()
        {
            Log.Debug( "", "AdjustHandsetPage.OnDisappearingStarted()" );
            this.NavigationBar.IsWaiting = false;
            base.OnDisappearingStarted();
        }


        /// <summary>
        /// Only the Error state closes the controller here. The normal close runs from the back
        /// button in Initial or Default mode, before the page leaves.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            Log.Debug( "", "AdjustHandsetPage.OnDisappearingFinished()" );

            if( this.mModel != null && this.mDisplayMode == DisplayMode.Error )
            {
                Log.Debug( "", "AdjustHandsetPage.OnDisappearingFinished() : call to mModel.Close(), mPendingAPI = true" );
                this.mModel.Close();
                this.mPendingAPI = true;
            }

            base.OnDisappearingFinished();

            Log.Debug( "", "AdjustHandsetPage.OnDisappearingFinished() : memory = {0}", GC.GetTotalMemory( false ) );
        }

        /// <summary>
        /// Returns false only in Error. Every other mode returns true and handles the press itself:
        /// Initial and Default close the session, Adjusting leaves hand-set mode, and the remaining
        /// modes ignore the press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            bool lResult = true;

            base.OnBackButtonPressed();

            Log.Debug( "", "AdjustHandsetPage.OnBackButtonPressed() : mDisplayMode={0}", this.mDisplayMode );
            switch( this.mDisplayMode )
            {
                case DisplayMode.Initial:
                case DisplayMode.Default:
                {
                    // In Initial, mPendingAPI is still true from Init, so a back press during
                    // initialization does nothing until OnHandSetInitialized arrives.
                    if( !this.mPendingAPI && this.mModel != null )
                    {
                        this.mModel.Close();
                        this.mPendingAPI = true;
                        Log.Debug( "", "AdjustHandsetPage.OnBackButtonPressed() : call to mModel.Close(), mPendingAPI = true" );
                        Log.Debug( "", "AdjustHandsetPage.OnBackButtonPressed() : call to TransitViewMode(DisplayMode.Closing)" );
                        // Closing shows the spinner and locks interaction. OnHandSetClosed then
                        // moves to Closed and pops the page.
                        this.TransitViewMode( DisplayMode.Closing );
                    }
                    break;
                }
                case DisplayMode.Adjusting:
                {
                    // Leaving hand-set mode is answered by OnWatchLeaveHandSetModeCompleted, which
                    // returns the page to Default.
                    if( !this.mPendingAPI )
                    {
                        this.mModel.WriteLeaveHandSetMode();
                        this.mPendingAPI = true;
                        Log.Debug( "", "AdjustHandsetPage.OnBackButtonPressed() : call to mModel.WriteLeaveHandSetMode(), mPendingAPI = true" );
                    }
                    break;
                }
                case DisplayMode.Error:
                {
                    lResult = false;
                    break;
                }
                default:
                {
                    break;
                }
            }

            return lResult;
        }

        /// <summary>
        /// Ten tap handlers forward fixed zero-based indices 0 to 9. A subclass wires only as many
        /// as its layout has hands, and each index must be valid for its HandTupleAt.
        /// </summary>
        protected void Touch1Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 0 ); }
        protected void Touch2Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 1 ); }
        protected void Touch3Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 2 ); }
        protected void Touch4Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 3 ); }
        protected void Touch5Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 4 ); }
        protected void Touch6Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 5 ); }
        protected void Touch7Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 6 ); }
        protected void Touch8Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 7 ); }
        protected void Touch9Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 8 ); }
        protected void Touch10Icon_Clicked( object aSender, EventArgs aArg ) { this.TouchIconCommon( 9 ); }

        /// <summary>
        /// Acts only in Default with no request outstanding. Hand types that support automatic
        /// detection go through PrepareAutomatic; all others enter manual hand-set mode through
        /// Conjuncting. In both cases the view transition is started before the write.
        /// </summary>
        private void TouchIconCommon( int aHand )
        {
            Log.Debug( "", "AdjustHandsetPage.TouchIconCommon({0}) : mPendingAPI = {1}, IsUserInteractionEnable = {2}",
                        aHand, this.mPendingAPI, this.Navigation.IsUserInteractionEnable );
            if( this.mPendingAPI || this.mDisplayMode != DisplayMode.Default ) return;

            // Must be stored before TransitViewMode, because the Conjuncting and PrepareAutomatic
            // case reads HandTupleAt(mSelectedHand) to set the message and watch mode.
            this.mSelectedHand = aHand;
            var lType = this.HandTupleAt(aHand).mHandType;
            if( this.mModel.IsEnableAutomaticHandSet( lType ) )
            {
                Log.Debug( "", "AdjustHandsetPage.TouchIconCommon() : call to TransitViewMode(DisplayMode.PrepareAutomatic)" );
                this.TransitViewMode( DisplayMode.PrepareAutomatic );
                this.mModel.WritePrepareAutomaticHandSet( lType );
                this.mPendingAPI = true;
                Log.Debug( "", "AdjustHandsetPage.TouchIconCommon() : call to mModel.WritePrepareAutomaticHandSet({0}), mPendingAPI = true", lType );
            }
            else
            {
                Log.Debug( "", "AdjustHandsetPage.TouchIconCommon() : call to TransitViewMode(DisplayMode.Conjuncting)" );
                this.TransitViewMode( DisplayMode.Conjuncting );
                this.mModel.WriteEnterHandSetMode( lType );
                this.mPendingAPI = true;
                Log.Debug( "", "AdjustHandsetPage.TouchIconCommon() : call to mModel.WriteEnterHandSetMode({0}), mPendingAPI = true", lType );
            }
        }

        /// <summary>
        /// Unsubscribes, hides the overlay and forgets it before reporting, so each overlay answers
        /// once. Any finish code other than PM is reported as AM.
        /// </summary>
        protected void SelectionPopup_Finished( object aSender, MeridiemFinishEventArg aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.SelectionPopup_Finished({0})", aArg.Result );
            this.mSelectionPopup.OnFinished -= this.SelectionPopup_Finished;
            this.Navigation.HideOverlay( this.mSelectionPopup );
            this.mSelectionPopup = null;
            bool lIsAM = aArg.Result != MeridiemFinishEventArg.FinishCode.PM;
		    this.mModel.SetWatchHomeTimeHour24HandAmPmResult( lIsAM );
            Log.Debug( "", "AdjustHandsetPage.SelectionPopup_Finished() : call to mModel.SetWatchHomeTimeHour24HandAmPmResult({0})", lIsAM );
        }

        /// <summary>
        /// Keeps the BLE link alive and starts continuous motion. The motion stops only when the
        /// button's Clicked event reaches BackForeButton_Up.
        /// </summary>
        protected void BackButton_Down( object aSender, EventArgs aArg )
        {
            this.mWatch.KeepConnection();
            this.mModel.StartMoveHandLeft();
        }

        protected void ForeButton_Down( object aSender, EventArgs aArg )
        {
            this.mWatch.KeepConnection();
            this.mModel.StartMoveHandRight();
        }

        /// <summary>
        /// Stops the motion and restores the Level1 images, because OnHandMoveLevelUpdated may have
        /// switched them to a higher level while the button was held.
        /// </summary>
        protected void BackForeButton_Up( object aSender, EventArgs aArg )
        {
            this.mModel.StopMoveHand();
            this.mBackButton.Source = mBackImages[HandMoveLevel.Level1];
            this.mForeButton.Source = mForeImages[HandMoveLevel.Level1];
        }

        /// <summary>
        /// The transition to Sending runs before the write. The result arrives in
        /// OnWatchHandSetCompleted, which sees a mode other than Automatic or SetAmPm and so takes
        /// the manual branches.
        /// </summary>
        protected void SendButton_Clicked( object aSender, EventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.SendButton_Clicked() : call to TransitViewMode(DisplayMode.Sending)" );
            this.TransitViewMode( DisplayMode.Sending );
            this.mModel.WriteHandSet();
            Log.Debug( "", "AdjustHandsetPage.SendButton_Clicked() : call to mModel.WriteHandSet()" );
        }

        /// <summary>
        /// On disconnect, Error is stored directly instead of through TransitViewMode, so nothing
        /// on screen changes now. Every later transition becomes a no-op, and
        /// OnDisappearingFinished will close the controller.
        /// </summary>
        private void OnConnectionStateUpdated( object sender, ConnectionStateUpdateEventArgs e )
        {
            Log.Debug( "", "AdjustHandsetPage.OnConnectionStateUpdated({0})", e.ConnectionState );
            if( e.ConnectionState == ConnectionState.Disconnected )
            {
                this.mDisplayMode = DisplayMode.Error;
                Log.Debug( "", "AdjustHandsetPage.OnConnectionStateUpdated() : mDisplayMode = DisplayMode.Error" );
            }
        }

        /// <summary>
        /// Answers Init. On success the page moves from Initial to Default, which skips the fade
        /// animations and applies only the final resets. On failure it enters Error, shows the
        /// alert and pops the page.
        /// </summary>
        private async void OnHandSetInitialized( object aSender, WriteHandSetResponseEventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.OnHandSetInitialized() : aArg.Result = {0}, mPendingAPI = false", aArg.Result );
            this.mPendingAPI = false;

            switch( aArg.Result )
            {
                case GattResult.Success:
                {
                    Log.Debug( "", "AdjustHandsetPage.OnHandSetInitialized() : call to TransitViewMode(DisplayMode.Default)" );
                    this.TransitViewMode( DisplayMode.Default );

                    if( !this.mPendingAPI )
                    {
                        this.mModel.SetSelectHandAngle();
                        Log.Debug( "", "AdjustHandsetPage.OnHandSetInitialized() : called to mModel.SetSelectHandAngle()" );
                    }
                    break;
                }
                default:
                {
                    Log.Debug( "", "AdjustHandsetPage.OnHandSetInitialized() : call to TransitViewMode(DisplayMode.Error)" );
                    // Error is entered before the alert, so later transitions are ignored. The pop
                    // then reaches OnDisappearingFinished, which closes the controller because the
                    // mode is Error.
                    this.TransitViewMode( DisplayMode.Error );
                    await this.DisplayWriteResponseAlert( aArg.Result );
                    this.Navigation.Pop( true );
                    break;
                }
            }
        }

        /// <summary>
        /// Applies each reported angle to its hand in the drawing. The check covers events that
        /// arrive after DisposeView has cleared the view.
        /// </summary>
        private void OnHandAngleUpdated( object aSender, HandAngleUpdateEventArgs aArg )
        {
            if( this.mWatchView != null )
            {
                foreach( HandAngle lHandAngle in aArg.HandAngleList )
                {
                    this.mWatchView.AdjustHand( lHandAngle.HandType, lHandAngle.Angle );
                }
            }
            else
            {
                Log.Debug( "", "AdjustHandsetPage.OnHandAngleUpdated() : mWatchView = null" );
            }
        }

        /// <summary>
        /// Shows the current speed level on both move buttons while they are held.
        /// </summary>
        private void OnHandMoveLevelUpdated( object aSender, HandMoveLevelUpdateEventArgs aArg )
        {
            this.mBackButton.Source = mBackImages[aArg.HandMoveLevel];
            this.mForeButton.Source = mForeImages[aArg.HandMoveLevel];
        }

        /// <summary>
        /// Clears the pending flag and the spinner first, because both outcomes below go back to
        /// user interaction. A failure alerts and returns to Default. From PrepareAutomatic,
        /// Default fades the guide image and touch areas back in but does not un-zoom the watch,
        /// since it was never zoomed.
        /// </summary>
        private async void OnWatchPrepareAutomaticHandSetCompleted( object aSender, WriteHandSetResponseEventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.OnWatchPrepareAutomaticHandSetCompleted() : aArg.Result = {0}, mPendingAPI = false", aArg.Result );
            this.mPendingAPI = false;
            this.NavigationBar.IsWaiting = false;

            if( aArg.Result != GattResult.Success )
            {
                await this.DisplayWriteResponseAlert( aArg.Result );
                Log.Debug( "", "AdjustHandsetPage.OnWatchPrepareAutomaticHandSetCompleted() : call to TransitViewMode(DisplayMode.Default)" );
                this.TransitViewMode( DisplayMode.Default );
            }
            else
            {
                var lMessage = AppResources.do_you_start_the_hand_postion_detection;
                // The user's answer chooses between starting automatic detection and dropping back
                // to hand selection.
                bool lIsStart = await this.DisplayAlert( this.Title, lMessage, AppResources.yes, AppResources.no );
                if( !lIsStart )
                {
                    Log.Debug( "", "AdjustHandsetPage.OnWatchPrepareAutomaticHandSetCompleted() : call to TransitViewMode(DisplayMode.Default)" );
                    this.TransitViewMode( DisplayMode.Default );
                }
                else
                {
                    Log.Debug( "", "AdjustHandsetPage.OnWatchPrepareAutomaticHandSetCompleted() : call to TransitViewMode(DisplayMode.Automatic)" );
                    this.TransitViewMode( DisplayMode.Automatic );
                    // OnWatchHandSetCompleted treats completions that arrive in Automatic or
                    // SetAmPm mode as the detection result.
                    this.mModel.WriteStartAutomaticHandSet();
                    Log.Debug( "", "AdjustHandsetPage.OnWatchPrepareAutomaticHandSetCompleted() : call to mModel.WriteStartAutomaticHandSet()" );
                }
            }
        }

        /// <summary>
        /// The controller needs the user to choose AM or PM. SetAmPm re-enables interaction so the
        /// overlay can be tapped, and SelectionPopup_Finished sends the answer back.
        /// </summary>
        private void OnWatchHomeTimeHour24HandAmPmAsked( object aSender, EventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.OnWatchHomeTimeHour24HandAmPmAsked() : mPendingAPI = false" );
            this.mPendingAPI = false;

            Log.Debug( "", "AdjustHandsetPage.OnWatchHomeTimeHour24HandAmPmAsked() : call to TransitViewMode(DisplayMode.SetAmPm)" );
            this.TransitViewMode( DisplayMode.SetAmPm );
            this.mSelectionPopup = new SelectMeridiemOverlay();
            this.Navigation.ShowOverlay(this.mSelectionPopup);
            this.mSelectionPopup.OnFinished += this.SelectionPopup_Finished;
        }

        /// <summary>
        /// Returns without any transition when NavigationBar is null, because every path below sets
        /// its properties. On success, Conjuncting becomes Adjusting with the zoom animation. On
        /// failure the page alerts and goes back to selection.
        /// </summary>
        private async void OnWatchEnterHandSetModeCompleted( object aSender, WriteHandSetResponseEventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.OnWatchEnterHandSetModeCompleted() : aArg.Result = {0}, mPendingAPI = false", aArg.Result );
            this.mPendingAPI = false;

            if (this.NavigationBar == null)
            {
                Log.Debug("", "AdjustHandsetPage.OnWatchEnterHandSetModeCompleted() : NavigationBar = null");
                return;
            }

            if( aArg.Result == GattResult.Success )
            {
                Log.Debug( "", "AdjustHandsetPage.OnWatchEnterHandSetModeCompleted() : call to TransitViewMode(DisplayMode.Adjusting)" );
                this.TransitViewMode( DisplayMode.Adjusting );
            }
            else
            {
                this.NavigationBar.IsWaiting = false;

                await this.DisplayWriteResponseAlert( aArg.Result );
                Log.Debug( "", "AdjustHandsetPage.OnWatchEnterHandSetModeCompleted() : call to TransitViewMode(DisplayMode.Default)" );
                this.TransitViewMode( DisplayMode.Default );
                this.mModel.SetSelectHandAngle();
            }
        }

        /// <summary>
        /// Acts only in Adjusting. Hands resting on the standard position slide the send button
        /// down out of view; hands moved away slide it back up.
        /// </summary>
        private async void OnHandStandardPositionUpdated( object aSender, HandStandardPositionUpdateEventArgs aArg )
        {
            if( this.mDisplayMode == DisplayMode.Adjusting && this.mSendButton != null )
            {
                if( aArg.IsHandOnStandardPosition )
                {
                    // TranslationY of 0 or less means the button is shown and a positive value
                    // means it is parked below. These checks stop the slide from being restarted
                    // when the button is already in the target place.
                    if( this.mSendButton.TranslationY <= 0.0 )
                    {
                        await this.mSendButton.TranslateTo( 0, this.mSendButton.Height, 200, Easing.CubicIn );
                        this.mSendButton.IsVisible = false;
                    }
                }
                else
                {
                    if( this.mSendButton.TranslationY > 0.0 )
                    {
                        this.mSendButton.IsVisible = true;
                       await this.mSendButton.TranslateTo( 0, 0, 200, Easing.CubicOut );
                    }
                }
            }
        }

        /// <summary>
        /// Whatever the result, the page returns to Default. From Adjusting this un-zooms the watch
        /// and hides the move controls.
        /// </summary>
        private void OnWatchLeaveHandSetModeCompleted( object aSender, WriteHandSetResponseEventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.OnWatchLeaveHandSetModeCompleted() : aArg.Result = {0}, mPendingAPI = false", aArg.Result );
            this.mPendingAPI = false;

            Log.Debug( "", "AdjustHandsetPage.OnWatchLeaveHandSetModeCompleted() : call to TransitViewMode(DisplayMode.Default)" );
            this.TransitViewMode( DisplayMode.Default );
            this.mModel.SetSelectHandAngle();
        }

        /// <summary>
        /// There are four outcomes. Automatic or SetAmPm failures show a detection error (for
        /// GattResult.Failed) or a retry message, then return to Default. A manual failure alerts
        /// and leaves hand-set mode. An automatic success alerts and returns to Default. A manual
        /// success goes back to Adjusting.
        /// </summary>
        private async void OnWatchHandSetCompleted( object aSender, WriteHandSetResponseEventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.OnWatchHandSetCompleted() : aArg.Result = {0}", aArg.Result );

            if (this.NavigationBar == null)
            {
                Log.Debug("", "AdjustHandsetPage.OnWatchHandSetCompleted() : NavigationBar = null");
                return;
            }

            if( aArg.Result != GattResult.Success )
            {
                this.NavigationBar.IsWaiting = false;

                if( this.mDisplayMode == DisplayMode.Automatic || this.mDisplayMode == DisplayMode.SetAmPm )
                {
                    if( aArg.Result == GattResult.Failed )
                    {
                        await this.DisplayAlert( this.Title, AppResources.the_hand_postion_detection_error, AppResources.ok );
                    }
                    else
                    {
                        await this.DisplayAlert( this.Title, AppResources.please_try_again, AppResources.ok );
                    }
                    Log.Debug( "", "AdjustHandsetPage.OnWatchHandSetCompleted() : call to TransitViewMode(DisplayMode.Default)" );
                    this.TransitViewMode( DisplayMode.Default );
                }
                else
                {
                    await this.DisplayWriteResponseAlert( aArg.Result );
                    // The reply comes through OnWatchLeaveHandSetModeCompleted, which returns the
                    // page to Default.
                    this.mModel.WriteLeaveHandSetMode();
                    Log.Debug( "", "AdjustHandsetPage.OnWatchHandSetCompleted() : call to mModel.WriteLeaveHandSetMode()" );
                }
            }
            else
            {
                if( this.mDisplayMode == DisplayMode.Automatic || this.mDisplayMode == DisplayMode.SetAmPm )
                {
                    this.NavigationBar.IsWaiting = false;

                    await this.DisplayAlert( this.Title, AppResources.the_hand_postion_detection_success, AppResources.ok );
                    Log.Debug( "", "AdjustHandsetPage.OnWatchHandSetCompleted() : call to TransitViewMode(DisplayMode.Default)" );
                    this.TransitViewMode( DisplayMode.Default );
                }
                else
                {
                    Log.Debug( "", "AdjustHandsetPage.OnWatchHandSetCompleted() : call to TransitViewMode(DisplayMode.Adjusting)" );
                    // Coming from Sending, neither branch of the Adjusting case runs. The zoomed
                    // layout stays as it is; only the button images and the navigation bar are
                    // reset.
                    this.TransitViewMode( DisplayMode.Adjusting );
                }
            }
        }

        /// <summary>
        /// Ends the controller session. All ten handlers are detached and mModel is set to null.
        /// Outside Error the page moves to Closed and pops. In Error it does not pop here, because
        /// that close was started by OnDisappearingFinished while the page was already leaving.
        /// </summary>
        private void OnHandSetClosed( object aSender, WriteHandSetResponseEventArgs aArg )
        {
            Log.Debug( "", "AdjustHandsetPage.OnHandSetClosed() : aArg.Result = {0}, mPendingAPI = false", aArg.Result );
            this.mPendingAPI = false;

            this.mModel.OnHandSetInitialized              -= this.OnHandSetInitialized;
            this.mModel.OnHandAngleUpdated                -= this.OnHandAngleUpdated;
            this.mModel.OnHandMoveLevelUpdated            -= this.OnHandMoveLevelUpdated;
            this.mModel.OnWatchPrepareAutomaticHandSetCompleted            -= this.OnWatchPrepareAutomaticHandSetCompleted;
            this.mModel.OnWatchEnterHandSetModeCompleted  -= this.OnWatchEnterHandSetModeCompleted;
            this.mModel.OnHandStandardPositionUpdated     -= this.OnHandStandardPositionUpdated;
            this.mModel.OnWatchLeaveHandSetModeCompleted  -= this.OnWatchLeaveHandSetModeCompleted;
            this.mModel.OnWatchHomeTimeHour24HandAmPmAsked -= this.OnWatchHomeTimeHour24HandAmPmAsked;
            this.mModel.OnWatchHandSetCompleted           -= this.OnWatchHandSetCompleted;
            this.mModel.OnHandSetClosed                   -= this.OnHandSetClosed;
            this.mModel = null;

            if( this.mDisplayMode != DisplayMode.Error )
            {
                Log.Debug( "", "AdjustHandsetPage.OnHandSetClosed() : call to TransitViewMode(DisplayMode.Closed) : mDisplayMode = {0}", this.mDisplayMode );
                this.TransitViewMode( DisplayMode.Closed );
                this.Navigation.Pop( true );
            }
        }

        /// <summary>
        /// Stores the new mode before the first await, so callers and other handlers see the new
        /// state at once while the animations run. Each case sets the navigation bar's left image,
        /// text and spinner and the interaction lock. Cases where lLastMode equals aMode rebuild
        /// the final layout without animating.
        /// </summary>
        private async void TransitViewMode( DisplayMode aMode )
        {
            if( this.mDisplayMode == DisplayMode.Error )
            {
                Log.Debug( "", "AdjustHandsetPage.TransitViewMode() : old mDisplayMode = DisplayMode.Error" );
            }
            else
            {
                DisplayMode lLastMode = this.mDisplayMode;
                this.mDisplayMode = aMode;
                // Used only by the Default case, to look up the back-arrow image of the current
                // theme.
                var lTheme = App.Model.AppTheme();

                switch( aMode )
                {
                    // Init
                    case DisplayMode.Initial:
                    {
                        // Only turns the spinner on; the layout from MakeDefaultView is already in
                        // its selection state.
                        this.NavigationBar.IsWaiting = true;
                        break;
                    }
                    // Default
                    case DisplayMode.Default:
                    {
                        this.NavigationBar.LeftImage  = (string)lTheme.GetImageString( DordarioNavigationBar.ThemeLeftImageKey );
                        this.NavigationBar.LeftText   = null;
                        this.NavigationBar.IsWaiting  = false;
                        this.Navigation.IsUserInteractionEnable = true;

                        // Animates only when coming from a working state; coming from Initial, or
                        // re-applying Default, goes straight to the resets below. For example,
                        // Conjuncting to Default fades the guide image and touch areas in over 100
                        // ms, while Adjusting to Default also un-zooms the watch over 400 ms and
                        // slides the send button away.
                        if( lLastMode != DisplayMode.Initial && lLastMode != DisplayMode.Default )
                        {
                            this.mMessageLabel.Text      = AppResources.tap_the_illustration;
                            this.mWatchView.ChangeAdjustHandMode( WatchView.WatchMode.AdjustHand_Select );
                            this.mGuideImage.Opacity     = 0.0;
                            this.mGuideImage.IsVisible   = true;
                            this.mTouchUpper.Opacity     = 0.0;
                            this.mTouchUpper.IsVisible   = true;
                            this.mTouchLower.Opacity     = 0.0;
                            this.mTouchLower.IsVisible   = true;
                            var lCommonAnimations = new List<Task<bool>> {
                                this.mGuideImage.FadeTo( 1, 100, Easing.Linear ),
                                this.mTouchUpper.FadeTo( 1, 100, Easing.Linear ),
                                this.mTouchLower.FadeTo( 1, 100, Easing.Linear ) };

                            if( lLastMode == DisplayMode.Adjusting || lLastMode == DisplayMode.Sending )
                            {
                                this.mMessageLabel.Opacity   = 0.0;
                                this.mMessageLabel.IsVisible = true;
                                lCommonAnimations.Add( this.mMessageLabel.FadeTo( 1, 100, Easing.Linear ) );
                                lCommonAnimations.Add( this.mWatchView.TranslateTo( 0, 0, 400, Easing.CubicInOut ) );
                                lCommonAnimations.Add( this.mWatchView.ScaleTo( 1, 400, Easing.CubicInOut ) );
                                lCommonAnimations.Add( this.mBackFore.FadeTo( 0, 100, Easing.Linear ) );
                                lCommonAnimations.Add( this.mDescriptionLabel.FadeTo( 0, 100, Easing.Linear ) );
                                lCommonAnimations.Add( this.mSendButton.TranslateTo( 0, this.mSendButton.HeightRequest, 200, Easing.CubicIn ) );
                            }
                            // Waits for every fade, slide and scale, so the final resets below are
                            // not overridden by animations still running.
                            await Task.WhenAll( lCommonAnimations );
                        }

                        // Parks the send button at +HeightRequest. This positive TranslationY is
                        // what OnHandStandardPositionUpdated checks before sliding the button in.
                        if( this.mDefaultLayout != null )
                        {
                            this.mWatchView.TranslationY      = 0;
                            this.mBackFore.IsVisible        = false;
                            this.mDescriptionLabel.IsVisible = false;
                            this.mSendButton.IsVisible       = false;
                            this.mSendButton.TranslationY    = this.mSendButton.HeightRequest;
                        }
                        break;
                    }
                    // Default -> Conjuncting or PrepareAutomatic
                    case DisplayMode.Conjuncting:
                    case DisplayMode.PrepareAutomatic:
                    {
                        // Clears the back image, so the bar offers no back target while the watch
                        // is preparing.
                        this.NavigationBar.LeftImage  = null;
                        this.NavigationBar.LeftText   = null;

                        var lTuple = this.HandTupleAt( this.mSelectedHand );
                        this.mMessageLabel.Text = AppResources.moving_watch_hand + lTuple.mMessage;
                        this.mWatchView.ChangeAdjustHandMode( lTuple.mWatchMode );

                        // The fade-out and interaction lock apply only when arriving from Default.
                        // Re-applying the mode just sets the final visibility.
                        if( lLastMode == DisplayMode.Default )
                        {
                            this.NavigationBar.IsWaiting                  = true;
                            this.Navigation.IsUserInteractionEnable = false;

                            var lCommonAnimation01 = this.mGuideImage.FadeTo( 0, 100, Easing.Linear );
                            var lCommonAnimation02 = this.mTouchUpper.FadeTo( 0, 100, Easing.Linear );
                            var lCommonAnimation03 = this.mTouchLower.FadeTo( 0, 100, Easing.Linear );
                            await Task.WhenAll( new[] { lCommonAnimation01, lCommonAnimation02, lCommonAnimation03 } );
                        }
                        if( this.mDefaultLayout != null )
                        {
                            this.mGuideImage.IsVisible       = false;
                            this.mTouchUpper.IsVisible       = false;
                            this.mTouchLower.IsVisible       = false;
                            this.mBackFore.IsVisible        = false;
                            this.mDescriptionLabel.IsVisible = false;
                            this.mSendButton.IsVisible       = false;
                        }
                        break;
                    }
                    // PrepareAutomatic -> Automatic
                    case DisplayMode.Automatic:
                    {
                        // Automatic keeps the spinner on and interaction locked until
                        // OnWatchHandSetCompleted reports the detection result.
                        this.NavigationBar.LeftImage                  = null;
                        this.NavigationBar.LeftText                   = null;
                        this.NavigationBar.IsWaiting                  = true;
                        this.Navigation.IsUserInteractionEnable = false;

                        // When arriving from PrepareAutomatic, the message and watch mode are
                        // already set. They are reapplied only when the page reappears in this
                        // mode.
                        if( lLastMode == DisplayMode.Automatic )
                        {
                            var lTuple = this.HandTupleAt(this.mSelectedHand);
                            this.mMessageLabel.Text = AppResources.moving_watch_hand + lTuple.mMessage;
                            this.mWatchView.ChangeAdjustHandMode( lTuple.mWatchMode );
                        }
                        this.mGuideImage.IsVisible       = false;
                        this.mTouchUpper.IsVisible       = false;
                        this.mTouchLower.IsVisible       = false;
                        this.mBackFore.IsVisible        = false;
                        this.mDescriptionLabel.IsVisible = false;
                        this.mSendButton.IsVisible       = false;
                        break;
                    }
                    // Automatic -> SetAmPm
                    case DisplayMode.SetAmPm:
                    {
                        // Interaction stays enabled in this mode so the AM/PM overlay can be used.
                        // The spinner is turned back on only when the mode is re-applied.
                        this.NavigationBar.LeftImage     = null;
                        this.NavigationBar.LeftText      = null;
                        this.Navigation.IsUserInteractionEnable = true;

                        if( lLastMode == DisplayMode.SetAmPm )
                        {
                            this.NavigationBar.IsWaiting  = true;
                            var lTuple = this.HandTupleAt(this.mSelectedHand);
                            this.mMessageLabel.Text = AppResources.moving_watch_hand + lTuple.mMessage;
                            this.mWatchView.ChangeAdjustHandMode( lTuple.mWatchMode );
                        }
                        this.mGuideImage.IsVisible       = false;
                        this.mTouchUpper.IsVisible       = false;
                        this.mTouchLower.IsVisible       = false;
                        this.mBackFore.IsVisible        = false;
                        this.mDescriptionLabel.IsVisible = false;
                        this.mSendButton.IsVisible       = false;
                        break;
                    }
                    // Conjuncting -> Adjusting
                    case DisplayMode.Adjusting:
                    {
                        // Left text becomes Done, and both move buttons start from the Level1
                        // image.
                        this.NavigationBar.LeftImage                  = null;
                        this.NavigationBar.LeftText                   = AppResources.done;
                        this.NavigationBar.IsWaiting                  = false;
                        this.Navigation.IsUserInteractionEnable = true;
                        this.mBackButton.Source                = mBackImages[HandMoveLevel.Level1];
                        this.mForeButton.Source                = mForeImages[HandMoveLevel.Level1];

                        // Re-applying the mode sets the zoomed end state directly: scale 1.3, with
                        // TranslationY equal to the reference difference (-96 on 16:9 screens,
                        // -100 otherwise).
                        if( lLastMode == DisplayMode.Adjusting )
                        {
                            var lTuple = this.HandTupleAt(this.mSelectedHand);
                            this.mWatchView.ChangeAdjustHandMode( lTuple.mWatchMode );
                           this.mWatchView.TranslationY = this.mReferenceYZoomed - this.mReferenceYNormal;
                            this.mWatchView.Scale        = 1.3;
                            this.mMessageLabel.IsVisible = false;
                            this.mBackFore.IsVisible   = true;
                            this.mDescriptionLabel.IsVisible = true;
                        }
                        else if( lLastMode == DisplayMode.Conjuncting )
                        {
                            // The move controls and description start transparent and fade in
                            // while the watch moves up and scales to 1.3 over 400 ms.
                            this.mBackFore.Opacity                   = 0.0;
                            this.mBackFore.IsVisible                = true;
                            this.mDescriptionLabel.Opacity           = 0.0;
                            this.mDescriptionLabel.IsVisible         = true;
                            double lTY                      = this.mReferenceYZoomed - this.mReferenceYNormal;
                            var lCommonAnimation01 = this.mWatchView.TranslateTo( 0, lTY, 400, Easing.CubicInOut );
                            var lCommonAnimation02 = this.mWatchView.ScaleTo( 1.3, 400, Easing.CubicInOut );
                            var lCommonAnimation03 = this.mMessageLabel.FadeTo( 0, 100, Easing.Linear );
                            var lCommonAnimation04 = this.mBackFore.FadeTo( 1, 100, Easing.Linear );
                            var lCommonAnimation05 = this.mDescriptionLabel.FadeTo( 1, 100, Easing.Linear );
                            await Task.WhenAll(new[] { lCommonAnimation01, 
                                                       lCommonAnimation02, 
                                                       lCommonAnimation03, 
                                                       lCommonAnimation04, 
                                                       lCommonAnimation05 });
                            // The send button starts hidden. OnHandStandardPositionUpdated shows
                            // it once the hands are off the standard position.
                            this.mSendButton.IsVisible               = false;
                        }
                        if( this.mDefaultLayout != null )
                        {
                            this.mMessageLabel.IsVisible     = false;
                            this.mGuideImage.IsVisible       = false;
                            this.mTouchUpper.IsVisible       = false;
                            this.mTouchLower.IsVisible       = false;
                        }
                        break;
                    }
                    // Adjusting -> Sending
                    case DisplayMode.Sending:
                    {
                        // The spinner and interaction lock stay on until OnWatchHandSetCompleted
                        // decides the next state.
                        this.NavigationBar.LeftImage                  = null;
                        this.NavigationBar.LeftText                   = null;
                        this.NavigationBar.IsWaiting                  = true;
                        this.Navigation.IsUserInteractionEnable = false;
                        // Re-applying the mode rebuilds the zoomed adjusting layout with the send
                        // button parked below.
                        if( lLastMode == DisplayMode.Sending )
                        {
                            var lDisplayModeTuple = this.HandTupleAt(this.mSelectedHand);
                            this.mWatchView.ChangeAdjustHandMode( lDisplayModeTuple.mWatchMode );
                            this.mWatchView.TranslationY = this.mReferenceYZoomed - this.mReferenceYNormal;
                            this.mWatchView.Scale        = 1.3;
                            this.mBackButton.Source      = mBackImages[HandMoveLevel.Level1];
                            this.mForeButton.Source      = mForeImages[HandMoveLevel.Level1];
                            this.mBackFore.IsVisible   = true;
                            this.mDescriptionLabel.IsVisible = true;
                            this.mSendButton.TranslationY    = this.mSendButton.HeightRequest;
                        }
                        else if( lLastMode == DisplayMode.Adjusting )
                        {
                            // Slides the send button down by its rendered Height before it is
                            // hidden below.
                            await this.mSendButton.TranslateTo( 0, this.mSendButton.Height, 200, Easing.CubicIn );
                        }
                        this.mMessageLabel.IsVisible     = false;
                        this.mGuideImage.IsVisible       = false;
                        this.mTouchUpper.IsVisible       = false;
                        this.mTouchLower.IsVisible       = false;
                        this.mSendButton.IsVisible       = false;
                        break;
                    }
                    // Entered after Close is issued from the back button. It stays until
                    // OnHandSetClosed moves the page to Closed.
                    case DisplayMode.Closing:
                    {
                        this.NavigationBar.IsWaiting                  = true;
                        this.Navigation.IsUserInteractionEnable = false;
                        break;
                    }
                    // Releases the spinner and lock just before OnHandSetClosed pops the page.
                    case DisplayMode.Closed:
                    {
                        this.NavigationBar.IsWaiting                  = false;
                        this.Navigation.IsUserInteractionEnable = true;
                        break;
                    }
                    // Clears the spinner and unlocks the page. Because mDisplayMode is now Error,
                    // every later call to this method takes the first branch and changes nothing.
                    case DisplayMode.Error:
                    {
                        this.NavigationBar.IsWaiting                  = false;
                        this.Navigation.IsUserInteractionEnable = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes the page's handlers from the move and send buttons and drops the control
        /// references.
        /// </summary>
        private void DisposeView()
        {
            this.mWatchView = null;
            this.mMessageLabel = null;
            this.mGuideImage = null;
            this.mTouchUpper = null;
            this.mTouchLower = null;

            if( this.mBackButton != null )
            {
                this.mBackButton.Down    -= this.BackButton_Down;
                // Each move button's Clicked event was used as the release signal, so it is
                // detached together with Down.
                this.mBackButton.Clicked -= this.BackForeButton_Up;
                this.mBackButton         = null;
            }

            if( this.mForeButton != null )
            {
                this.mForeButton.Down    -= this.ForeButton_Down;
                this.mForeButton.Clicked -= this.BackForeButton_Up;
                this.mForeButton         = null;
            }

            this.mBackFore = null;
            this.mDescriptionLabel = null;

            if( this.mSendButton != null )
            {
                this.mSendButton.Clicked -= this.SendButton_Clicked;
                this.mSendButton         = null;
            }
        }
    }
}
