/*
 * Runs a tabbed card pager: a row of tab labels over a thin border with a sliding marker, a watch
 * view that moves between per-card positions, and a layered background of an environment image,
 * looping wave images and a top overlay. CreateTabs builds one label per card, and
 * InitializeLayout stores the size and lays out the background, tabs, cards and watch.
 * InitCardIndexAnimated registers the swipe animations (waves, marker, tab roll, tab colors) and
 * drives the watch from a 16 ms timer, while SetCardIndexImplNoAnim switches cards through a
 * page-show animation instead. The watch view is always laid out at CardItems[1]'s watch bounds
 * and placed by translation, so the code needs at least two cards. mCardAnimationName links the
 * page animations to OnAnimationAborted, and mWidth/mHeight carry the last layout size into later
 * relayouts.
 */
using System;
using System.Collections.Generic;
using Log = SyraZo.Log;

using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    //--------------------------------------
    // CardNavigationControlQXMJ8
    //--------------------------------------
    public class CardNavigationControlQXMJ8 : CardNavigationControl
    {

        /// <summary>
        /// Text color of the current card's tab; InitializeTabLayout sets it directly and
        /// tabColorAnim fades toward it. UNFOCUS_COLOR is used for every other tab.
        /// </summary>
        public static readonly Color FOCUS_COLOR = Color.FromRgb(0, 139, 216);
        public static readonly Color UNFOCUS_COLOR = Color.White;
        /// <summary>
        /// Padding added on each side of a label's measured text, so tab rects, and with them
        /// FindTab's hit area, are 20 units wider and taller than the text. The marker width gets
        /// the same +20.
        /// </summary>
        private static readonly double TAB_TAP_MARGIN = 10;

        /// <summary>
        /// Horizontal shift applied to all tabs during one swipe: the negative of the distance
        /// between the previous and next tab centers. For example, centers 160 and 250 give -90,
        /// which slides the target tab left into the middle. It is reset to 0 once the roll
        /// finishes.
        /// </summary>
        private double mTabDx;
        /// <summary>
        /// Drives mWatchAnimation every 16 ms; it is replaced on each start and nulled on stop.
        /// </summary>
        private AnimationTimer mAnimationTimer;
        private Spring mSpring;
        /// <summary>
        /// Created by each animated transition and stepped by AnimationTimerEventHandler; it stays
        /// null until the first animated transition.
        /// </summary>
        private CardAnimation mWatchAnimation;
        /// <summary>
        /// Time of day in milliseconds at which the watch animation started; the frame count is
        /// derived from it.
        /// </summary>
        private double mWatchAnimationTime;
        /// <summary>
        /// Number of spring steps already applied since mWatchAnimationTime, so each tick only adds
        /// the steps still owed.
        /// </summary>
        private int mWatchAnimationCount;
        private IWatchProvider mWatchProvider;
        /// <summary>
        /// Size from the most recent InitializeLayout; SetCardIndexImplNoAnim reuses it to
        /// relayout. Both are 0 before the first layout.
        /// </summary>
        private double mWidth;
        private double mHeight;

        /// <summary>
        /// Index-aligned with CardItems: Tabs[i] is the label for CardItems[i].
        /// InitCardIndexAnimated, FindTab and InitializeTabLayout all rely on that.
        /// </summary>
        internal readonly IList<DordarioLabel> Tabs = new List<DordarioLabel>();

        //--------------------------------------
        // Constructor
        //--------------------------------------
        public CardNavigationControlQXMJ8(
            GarrezoAppPage owner,
            IWatchProvider watchProvider,
            String backgroundImage,
            IList<CardItem> cardItems,
            uint defaultItemIndex = 0)
        :
            this(
                owner,
                watchProvider,
                new BackgroundViewQXMJ8(owner),
                cardItems,
                defaultItemIndex)
        {
        }
            
        //--------------------------------------
        // Constructor
        //--------------------------------------
        public CardNavigationControlQXMJ8(
            GarrezoAppPage owner,
            IWatchProvider watchProvider,
            View backgroundView,
            IList<CardItem> cardItems,
            uint defaultItemIndex = 0)
        :
            base(
                owner,
                watchProvider,
                backgroundView,
                cardItems,
                defaultItemIndex)
        {
            // Kept so OnAppearingStarted can reload the environment background for the current
            // watch.
            mWatchProvider = watchProvider;
        }

        //--------------------------------------
        // CreateTabs()
        //--------------------------------------
        protected override void CreateTabs()
        {
            // Full-width bottom line; InitializeTabLayout gives it a height of 0.5 at height -
            // TAB_HEIGHT.
            Border = new BoxView()
            {
                BackgroundColor = Color.FromRgb(0, 138, 215),
                InputTransparent = false
            };
            Children.Add(Border);

            // Marker drawn on the border line. Its visible length comes from LineWidth and it is
            // centered through TranslationX, both in InitializeTabLayout and in the swipe
            // animation.
            BorderMarker = new ClippingLine()
            {
                LineColor = Color.FromRgb(0, 138, 215),
                InputTransparent = false
            };
            Children.Add(BorderMarker);

            // Counter used only to give each tab a distinct AutomationId (ATLabel_Tab0,
            // ATLabel_Tab1, …).
            var idx = 0;
            foreach (var cardItem in CardItems)
            {
                // A null or empty title stops creation with ArgumentException. Labels created for
                // earlier cards remain in Children.
                if(string.IsNullOrEmpty(cardItem.TabTitle))
                {
                    throw new ArgumentException("Tab title must not be empty");
                }

                var tabLabel = new DordarioLabel()
                {
                    AutomationId = $"ATLabel_Tab{idx}",
                    BackgroundColor = Color.Transparent,
                    Text = cardItem.TabTitle,
                    DesignFont = DordarioLabel.ROBOTO_REGULAR
                };
                // Labels are appended in card order, which keeps Tabs index-aligned with
                // CardItems.
                idx++;
                Children.Add(tabLabel);
                Tabs.Add(tabLabel);
            }
        }

        //--------------------------------------
        // InitCardIndexAnimated()
        //--------------------------------------
        protected override void InitCardIndexAnimated(uint aCardIndex, uint aPrevCardIndex, Boolean aNotAnimate)
        {
            base.InitCardIndexAnimated(aCardIndex, aPrevCardIndex, aNotAnimate);

            // Every card is expected to be a CardItemQXMJ8; the as-cast gives null for any other
            // type, and the calls below would then throw.
            var prevCard = CardItems[(int)aPrevCardIndex] as CardItemQXMJ8;
            var nextCard = CardItems[(int)aCardIndex] as CardItemQXMJ8;

            // On an animated change, any running page show/hide animation is aborted first, and
            // the incoming card's elements stay hidden while the swipe runs.
            if (!aNotAnimate)
            {
                AbortCardAnimation();
                nextCard.SetElementVisibilities(false, false);
            }

            // The outgoing card starts disappearing and the clocks are refreshed once. Both cards
            // then get SetElementEnabled(false) for the transition.
            prevCard.OnDisappearingStarted(false);
			Log.Debug("", $"***** prevCard.OnDisappearingStarted(false):{aPrevCardIndex}");
            ClockUpdater.UpdateClocks();
            nextCard.SetElementEnabled(false);
            prevCard.SetElementEnabled(false);


            var prevTabLabel = Tabs[(int)aPrevCardIndex];
            var nextTabLabel = Tabs[(int)aCardIndex];

            var prevTabRect = prevTabLabel.Bounds;
            var nextTabRect = nextTabLabel.Bounds;
            // Example: the previous tab centered at 200 and the next at 110 give mTabDx = 90, so
            // all tabs roll right by 90.
            mTabDx = -(nextTabRect.Center.X - prevTabRect.Center.X);

            // The watch view is always laid out at card 1's bounds, and every translation below is
            // an offset from this rect.
            var watchRect = CardItems[1].WatchBounds;
            AbsoluteLayout.SetLayoutBounds(this.WatchView, watchRect);

            // Full displacement between the two cards' watch positions, which becomes the final
            // target of the spring.
            var watchDx = nextCard.WatchBounds.X - prevCard.WatchBounds.X;
            var watchDy = nextCard.WatchBounds.Y - prevCard.WatchBounds.Y;
            // A fresh spring for each transition, so motion left over from an earlier swipe does
            // not carry into this one.
            mSpring = new Spring(0.06, 0.5, 0, 0);
            // Runs during the first 400/SwipeAnimDuration of the swipe with linear progress p.
            // Each call counts frames at 60 per second since mWatchAnimationTime and applies the
            // steps not yet taken. For example, 50 ms after start the position is 3; with 1 step
            // done, 2 more Move calls run toward (watchDx·p, watchDy·p). A fractional count such
            // as 2.4 runs 3 steps, because the loop tests i < animCount.
            mWatchAnimation = new CardAnimation(0.0, 400 / (double)SwipeAnimDuration, (double p) => 
            {
                DateTime now = DateTime.Now;
                double animPosition = ( (double)now.TimeOfDay.TotalMilliseconds - mWatchAnimationTime) * 60 / 1000;
                double animCount = animPosition - mWatchAnimationCount;
                for (int i = 0; i < animCount; ++i)
                {
                    var moveResult = mSpring.Move(watchDx * p, watchDy * p);
                    // The spring output is relative to the previous card; adding the previous
                    // card's offset from watchRect turns it into a translation from the laid-out
                    // rect.
                    WatchView.TranslationX = moveResult.X + (prevCard.WatchBounds.X - watchRect.X);
                    WatchView.TranslationY = moveResult.Y + (prevCard.WatchBounds.Y - watchRect.Y);
                    ++mWatchAnimationCount;
                }
            } , 0, 1.0, Easing.Linear, () => 
            {
                // Restarts the frame clock and step count, then places the watch on the previous
                // card's spot by moving the spring to (0, 0).
                DateTime now = DateTime.Now;
                mWatchAnimationTime = now.TimeOfDay.TotalMilliseconds;
                mWatchAnimationCount = 1;
                var moveResult = mSpring.Move(0.0, 0.0);
                WatchView.TranslationX = moveResult.X + (prevCard.WatchBounds.X - watchRect.X);
                WatchView.TranslationY = moveResult.Y + (prevCard.WatchBounds.Y - watchRect.Y);
            }, () =>
            {
                // Places the watch on the next card's position by moving the spring to the full
                // displacement.
                var moveResult = mSpring.Move(watchDx, watchDy);
                WatchView.TranslationX = moveResult.X + (prevCard.WatchBounds.X - watchRect.X);
                WatchView.TranslationY = moveResult.Y + (prevCard.WatchBounds.Y - watchRect.Y);
            }, true);

            // The timer feeds TransitionAnimPosition into mWatchAnimation, so the watch follows
            // the swipe position rather than wall time alone.
            StartWatchMoveAnimationTimer();

            var notchBaseHeight = 15 * (Owner.Navigation.ContentsArea.Width / 320);
            var imgAspectRatio = 1.1443661451339722;
            var watchBgHeight = Owner.Navigation.ContentsArea.Height * imgAspectRatio;

            //Watch centerized X 
            var watchCenterX = 0.0;
            if(CardItems.Count > 1)
            {
                watchCenterX = (-((watchBgHeight - Owner.Navigation.ContentsArea.Width) / (CardItems.Count - 1)) * CardIndex);
            }
            else
            {
                watchCenterX = (Owner.Navigation.ContentsArea.Width - watchBgHeight) / 2;
            }

            //CurWatchOffset - TargetWatchPos
            var topWaveTo = -504 * ((double)aCardIndex - (double)aPrevCardIndex);
            var underWaveTo = -693 * ((double)aCardIndex - (double)aPrevCardIndex);

            //***** wave
            var bgView = ((BackgroundViewQXMJ8)BackgroundView).WaveView;
            // The top wave moves from 300/SwipeAnimDuration to the end of the swipe. The under
            // wave and the bottom margin move from the start to 700/SwipeAnimDuration. If
            // SwipeAnimDuration were 700, the top wave would begin at about 0.43 and the other two
            // would end at 1.0.
            var topWaveAnim = bgView.CreateTopWaveMoveAnimation(300 / (float)SwipeAnimDuration, 1.0, topWaveTo);
            AddSwipeCardAnimation(topWaveAnim);
            var underWaveAnim = bgView.CreateUnderWaveMoveAnimation(0, 700 / (float)SwipeAnimDuration, underWaveTo);
            AddSwipeCardAnimation(underWaveAnim);
            // Animates the waves' vertical offset from the current value to the next card's
            // WaveBottomMargin.
            var marginAnim = bgView.CreateBottomMarginTranslateAnimation(0, 700 / (float)SwipeAnimDuration, nextCard.WaveBottomMargin);
            AddSwipeCardAnimation(marginAnim);

            //***** border marker
            var nextBorderMarkerW = nextTabLabel.Width;
            var prevBorderMarkerW = prevTabLabel.Width;
            // Grows or shrinks the marker from the previous tab's width to the next one's while
            // keeping it centered. For example, Width 360 and w 80 give TranslationX 140. The
            // final callback pins it exactly at the next width.
            var borderMarkerAnim = new CardAnimation(0, 400 / (double)SwipeAnimDuration, (double w) =>
            {
                var borderMarker = BorderMarker as ClippingLine;
                borderMarker.TranslationX = (Width - w) / 2;
                borderMarker.LineWidth(w);
            }, prevBorderMarkerW, nextBorderMarkerW, Easing.CubicOut, null, () =>
            {
                var borderMarker = BorderMarker as ClippingLine;
                borderMarker.TranslationX = (Width - nextBorderMarkerW) / 2;
                borderMarker.LineWidth(nextBorderMarkerW);
            });
            AddSwipeCardAnimation(borderMarkerAnim);

            //***** tabs
            foreach (var tabLabel in Tabs)
            {
                tabLabel.TextColor = UNFOCUS_COLOR;
            }

            // Slides every tab together by 0 to mTabDx. At the end, the offset is moved into the
            // layout bounds and TranslationX goes back to 0, so the shift stays in layout and the
            // next swipe starts from zero translation.
            var tabRollAnim = new CardAnimation(0, 400 / (double)SwipeAnimDuration, (double x) =>
            {
                foreach(var tab in Tabs)
                {
                    tab.TranslationX = x;
                }
            }, 0, mTabDx, Easing.CubicOut, null, () =>
            {
                foreach(var tab in Tabs)
                {
                    AbsoluteLayout.SetLayoutBounds(tab, tab.Bounds.Offset(mTabDx, 0));
                    tab.TranslationX = 0;
                }
                mTabDx = 0;
            });
            AddSwipeCardAnimation(tabRollAnim);

            // Xamarin.Forms Color channels are 0 to 1 doubles. color0 runs from focus to unfocus
            // for the old tab, and color1 runs the other way for the new tab. Each channel is
            // scaled by 255 and truncated; for example, at p = 0.5 the green channel of color1 is
            // (139/255 + 1)/2 ≈ 0.773, which gives 197.
            var tabColorAnim = new CardAnimation(0, 400 / (double)SwipeAnimDuration, (double p) =>
            {
                var x1 = FOCUS_COLOR.R + (UNFOCUS_COLOR.R - FOCUS_COLOR.R) * p;
                var x2 = FOCUS_COLOR.G + (UNFOCUS_COLOR.G - FOCUS_COLOR.G) * p;
                var x3 = FOCUS_COLOR.B + (UNFOCUS_COLOR.B - FOCUS_COLOR.B) * p;
                var color0 = Color.FromRgb((int)(x1 * 255), (int)(x2 * 255), (int)(x3 * 255));

                var y1 = UNFOCUS_COLOR.R + (FOCUS_COLOR.R - UNFOCUS_COLOR.R) * p;
                var y2 = UNFOCUS_COLOR.G + (FOCUS_COLOR.G - UNFOCUS_COLOR.G) * p;
                var y3 = UNFOCUS_COLOR.B + (FOCUS_COLOR.B - UNFOCUS_COLOR.B) * p;
                var color1 = Color.FromRgb((int)(y1 * 255), (int)(y2 * 255), (int)(y3 * 255));
                for(int i = 0; i < Tabs.Count; i++)
                {
                    var tab = Tabs[i];
                    // Only the previous tab fades out; the others stay unfocused.
                    tab.TextColor = (i == CardIndex ? color1 : (i == aPrevCardIndex ? color0 : UNFOCUS_COLOR));
                }
                
            }, 0, 1, Easing.Linear);
            AddSwipeCardAnimation(tabColorAnim);


            // The outgoing card's page-hide animation runs on the owner for PageHideAnimDuration.
            // Its completion finishes the old card's lifecycle (transition finished, hidden,
            // disappearing finished) and clears mCardAnimationName.
            if (!aNotAnimate)
            {
                nextCard.SetElementEnabled(false);
                prevCard.SetElementEnabled(false);
                var hideDuration = prevCard.PageHideAnimDuration;
                Animation animHide = new Animation();
                animHide.Add(0.0, 1.0, new Animation((Double p) =>
                {
                    prevCard.AnimatePageCard(p);
                },
                0.0, 1.0, Easing.Linear,
                () =>
                {
                    prevCard.OnTransitionAnimationFinished(false);
                    Log.Debug("", $"***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnTransitionAnimationFinished(false) {aPrevCardIndex}");
                    prevCard.SetElementVisibilities(false, false);
                    prevCard.OnDisappearingFinished();
                    Log.Debug("", $"***** CardNavigationControlQXST8.InitCardIndexAnimated prevCard.OnDisappearingFinished():{aPrevCardIndex}");
                    mCardAnimationName = null;
                }));
                // The returned name lets OnAnimationAborted recognise this animation if it is cut
                // short.
                mCardAnimationName = Owner.StartAnimation(animHide, hideDuration, Easing.Linear, null);


                // Pauses the looping wave while the swipe animations move the waves;
                // StartAnimation restarts it later.
                bgView.StopAnimation();
            }
            else
            {
                // Without animation, the incoming card is shown at once, subject to
                // IsVisibleCardContent.
                nextCard.SetElementVisibilities(IsVisibleCardContent, false);
            }
        }

        //--------------------------------------
        // StartWatchMoveAnimationTimer()
        //--------------------------------------
        public override void StartWatchMoveAnimationTimer()
        {
            // Stops any previous timer first, so only one handler drives mWatchAnimation at a
            // time.
            StopWatchMoveAnimationTimer();
            mAnimationTimer = new AnimationTimer(16);
            mAnimationTimer.Elapsed += AnimationTimerEventHandler;
            mAnimationTimer.Start();
        }

        //--------------------------------------
        // StopWatchMoveAnimationTimer()
        //--------------------------------------
        public override void StopWatchMoveAnimationTimer()
        {
            // Nulling the field makes repeated stops harmless and lets Start create a fresh timer.
            if (mAnimationTimer != null)
            {
                mAnimationTimer.Stop();
                mAnimationTimer = null;
            }
        }

        //--------------------------------------
        // UpdateWatchPosition()
        //--------------------------------------
        public override void UpdateWatchPosition()
        {
            // Card 1's bounds are where the watch view is laid out, not the default card's, so the
            // translation here is measured from that same rect.
            var prevWatchBounds = CardItems[1].WatchBounds;
            var nextWatchBounds = CardItems[(int)CardIndex].WatchBounds;

            // Example: card 1's watch at (40, 100) and the current card's at (10, 120) give a
            // translation of (-30, 20). On card 1 itself the translation is (0, 0).
            WatchView.TranslationX = nextWatchBounds.X - prevWatchBounds.X;
            WatchView.TranslationY = nextWatchBounds.Y - prevWatchBounds.Y;
        }

        //--------------------------------------
        // AnimationTimerEventHandler()
        //--------------------------------------
        public void AnimationTimerEventHandler(object source, EventArgs e)
        {
            // Null until the first animated transition; afterwards each tick advances the watch
            // spring to the current swipe position.
            if (mWatchAnimation != null)
            {
                mWatchAnimation.Animate(TransitionAnimPosition);
            }
        }

        //--------------------------------------
        // OnAnimationAborted()
        //--------------------------------------
        public override void OnAnimationAborted(String name)
        {
            // When the aborted animation is this control's page show/hide, the current card is
            // told its transition finished and the base handler is skipped. Any other name goes to
            // the base class.
            if (name == mCardAnimationName)
            {
                var cardItem = CardItems[(int)CardIndex];
                cardItem.OnTransitionAnimationFinished(true);
                return;
            }
            base.OnAnimationAborted(name);
        }

        //--------------------------------------
        // SetCardIndexImplNoAnim()
        //--------------------------------------
        protected override void SetCardIndexImplNoAnim(uint index, bool force = false)
        {
            // Any running page animation is cancelled first, so its completion cannot run against
            // the new index.
            AbortCardAnimation();
            var clampedIndex = Math.Max(0u, Math.Min(index, (uint)(CardItems.Count - 1)));

            var prevCardIndex = CardIndex;
            CardIndex = index;
            // Three paths. Forced: the lifecycle runs immediately with a full layout (init = true)
            // and no animation. Same index: the current card's show animation is replayed against
            // PrevCardIndex. Different index: the show animation runs against the index captured
            // before CardIndex changed.
            if (force)
            {
                var nextCard = CardItems[(int)CardIndex];
                var prevCard = CardItems[(int)prevCardIndex];
                // The old card is only taken through disappearing when the index actually changed.
                if (CardIndex != prevCardIndex)
                {
                    prevCard.OnDisappearingStarted(false);
                    prevCard.OnDisappearingFinished();
                }
                nextCard.SetElementEnabled(true);
                nextCard.OnAppearingStarted(force);
                Log.Debug("", $"***** nextCard.OnAppearingStarted():{CardIndex}");
                // layout contents with new index
                InitializeLayout(mWidth, mHeight, true);

                nextCard.OnAppearingFinished();

                var bgView = ((BackgroundViewQXMJ8)BackgroundView).WaveView;
                // Restarts the wave loop and starts the clocks only if they are not already
                // running, so there is no second start.
                bgView.StartAnimation();
                
                if(!ClockUpdater.IsRunning)
                {
                    ClockUpdater.UpdateClocks();
                    ClockUpdater.Start();
                }
            }
            else if (CardIndex == prevCardIndex)
            {
                var nextCard = CardItems[(int)CardIndex];
                // The previous card here comes from the PrevCardIndex property, not from the local
                // captured above.
                var prevCard = CardItems[(int)PrevCardIndex];

                nextCard.SetElementEnabled(true);
                nextCard.OnAppearingStarted(force);
                Log.Debug("", $"***** nextCard.OnAppearingStarted():{CardIndex}");

                InitTransitionAnimations(CardIndex, PrevCardIndex, true);

                // initialize with default value - begin animation
                nextCard.AnimatePageCard(0);
                // Only the tabs and the border are laid out for the new index here; the cards are
                // laid out when the show animation completes.
                InitializeTabLayout(mWidth, mHeight, false);
                nextCard.SetElementVisibilities(IsVisibleCardContent, false);
                prevCard.SetElementVisibilities(false, false);
                var pageShowDuration = nextCard.PageShowAnimDuration;

                // Clocks are refreshed before the show animation, so the card appears with current
                // values.
                ClockUpdater.UpdateClocks();
                // Drives the card's page-show over PageShowAnimDuration. Its completion relayouts
                // without init, finishes the appearing lifecycle, clears mCardAnimationName,
                // restarts the waves and starts the clocks if they are stopped.
                var anim = new Animation();
                anim.Add(0, 1, new Animation((Double p) =>
                {
                    nextCard.AnimatePageCard(p);
                },
                0, 1, Easing.Linear,
                () =>
                {
                    // layout contents with new index
                    InitializeLayout(mWidth, mHeight, false);

                    Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):{CardIndex}");
                    nextCard.OnTransitionAnimationFinished(true);
                    Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():{CardIndex}");
                    nextCard.OnAppearingFinished();
                    mCardAnimationName = null;

                    var bgView = ((BackgroundViewQXMJ8)BackgroundView).WaveView;
                    bgView.StartAnimation();

                    if(!ClockUpdater.IsRunning)
                    {
                        ClockUpdater.UpdateClocks();
                        ClockUpdater.Start();
                    }
                }));
                // The stored name lets OnAnimationAborted call OnTransitionAnimationFinished(true)
                // if this show is cut short.
                mCardAnimationName = Owner.StartAnimation(anim, pageShowDuration, Easing.Linear, null);
            }
            else
            {
                // Same sequence as the same-index path, but the card hidden at the start is the
                // one from before CardIndex was reassigned.
                var nextCard = CardItems[(int)CardIndex];
                var prevCard = CardItems[(int)prevCardIndex];

                nextCard.SetElementEnabled(true);
                nextCard.OnAppearingStarted(force);
                Log.Debug("", $"***** nextCard.OnAppearingStarted() :{CardIndex}");

                InitTransitionAnimations(CardIndex, prevCardIndex, true);

                // initialize with default value - begin animation
                nextCard.AnimatePageCard(0);
                InitializeTabLayout(mWidth, mHeight, false);

                nextCard.SetElementVisibilities(IsVisibleCardContent, false);
                prevCard.SetElementVisibilities(false, false);
                var pageShowDuration = nextCard.PageShowAnimDuration;

                ClockUpdater.UpdateClocks();
                var anim = new Animation();
                anim.Add(0, 1, new Animation((Double p) =>
                {
                    nextCard.AnimatePageCard(p);
                },
                0, 1, Easing.Linear,
                () =>
                {
                    // layout contents with new index
                    InitializeLayout(mWidth, mHeight, false);

                    Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnTransitionAnimationFinished(true):{CardIndex}");
                    nextCard.OnTransitionAnimationFinished(true);
                    Log.Debug("", $"***** CardNavigationControlQXST8.SetCardIndexImplNoAnim OnAppearingFinished():{CardIndex}");
                    nextCard.OnAppearingFinished();
                    mCardAnimationName = null;


                    var bgView = ((BackgroundViewQXMJ8)BackgroundView).WaveView;
                    bgView.StartAnimation();

                    if(!ClockUpdater.IsRunning)
                    {
                        ClockUpdater.UpdateClocks();
                        ClockUpdater.Start();
                    }
                }));
                // Stored like the other show animations, so an abort can be matched by name.
                mCardAnimationName = Owner.StartAnimation(anim, pageShowDuration, Easing.Linear, null);
            }
        }

        //--------------------------------------
        // SetElementVisibilities()
        //--------------------------------------
        void SetElementVisibilities(uint aCardIndex)
        {
            // Only the card at aCardIndex is shown, and only while IsVisibleCardContent is true;
            // every other card is hidden.
            for (var i = 0; i < CardItems.Count; i++)
            {
                var cardItem = CardItems[i];
                cardItem.SetElementVisibilities(i == aCardIndex && IsVisibleCardContent, false);
            }
        }

        //--------------------------------------
        // OnAppearingStarted()
        //--------------------------------------
        public override void OnAppearingStarted()
        {
            // After the base call, the environment image is reloaded for the watch the provider
            // currently returns.
            base.OnAppearingStarted();

            var bgView = BackgroundView as BackgroundViewQXMJ8;
            bgView.UpdateEnvironmentalBackground(mWatchProvider);
        }

        //--------------------------------------
        // OnAppearingFinished()
        //--------------------------------------
        public override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            // The wave loop runs only while the page is shown; OnDisappearingStarted stops it.
            var bgView = (BackgroundView as BackgroundViewQXMJ8).WaveView;
            bgView.StartAnimation();
        }

        //--------------------------------------
        // OnDisappearingStarted()
        //--------------------------------------
        public override void OnDisappearingStarted()
        {
            // The waves are stopped before the base handling.
            var bgView = (BackgroundView as BackgroundViewQXMJ8).WaveView;
            bgView.StopAnimation();

            base.OnDisappearingStarted();
        }

        //--------------------------------------
        // FindTab()
        //--------------------------------------
        protected override int FindTab(Point point)
        {
            // Returns the first tab whose rect, including TAB_TAP_MARGIN padding, contains the
            // point, so a lower index wins where rects overlap. Returns -1 when no tab is hit.
            var index = -1;
            for (var i = 0; i < Tabs.Count; i++)
            {
                var tabRect = Tabs[i].Bounds;
                if (tabRect.Contains(point))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        //--------------------------------------
        // ChangeTabOpacity()
        //--------------------------------------
        public override void ChangeTabOpacity(double aOpacity)
        {
            // The current tab takes the given opacity; the others are capped at 0.4. For example,
            // 1.0 gives 1.0 and 0.4, while 0.2 gives 0.2 for every tab.
            for (var i = 0; i < Tabs.Count; i++)
            {
                var tab = Tabs[i];
                if (i == CardIndex)
                {
                    tab.Opacity = aOpacity;
                }
                else
                {
                    tab.Opacity = Math.Min(0.4f, aOpacity);
                }
            }
        }

        //--------------------------------------
        // InitializeLayout()
        //--------------------------------------
        public override void InitializeLayout(double width, double height, bool init)
        {
            // The size is kept for later relayouts. Flicks must cover half the width; for example,
            // 360 gives 180.
            mWidth = width;
            mHeight = height;
            FlickThreshold = (float)(width / 2);

            var bgView = BackgroundView as BackgroundViewQXMJ8;
            Rectangle rect = new Rectangle(0, 0, mWidth, mHeight);
            // The background fills the whole control, and the waves are positioned against the
            // same size.
            AbsoluteLayout.SetLayoutBounds(bgView, rect);
            bgView.LayoutContent(mWidth, mHeight);

            InitializeTabLayout(width, height, init);

            // Only full initialisation lays out every card and resets the watch: the timer stops,
            // the view is placed at card 1's watch bounds, and UpdateWatchPosition translates it
            // to the current card.
            if (init)
            {
                for (var i = 0; i < CardItems.Count; i++)
                {
                    var cardItem = CardItems[i];
                    LayoutContents(cardItem);
                    cardItem.SetElementVisibilities(i == CardIndex && IsVisibleCardContent, false);
                }

                StopWatchMoveAnimationTimer();
                var nextWatchBounds = CardItems[1].WatchBounds;
                AbsoluteLayout.SetLayoutBounds(this.WatchView, nextWatchBounds);
                UpdateWatchPosition();
            }
        }

        //--------------------------------------
        // InitializeTabLayout()
        //--------------------------------------
        void InitializeTabLayout(double width, double height, bool init)
        {
            // Border and marker share the top edge of the tab strip. The border is 0.5 tall; the
            // marker is 5 tall and full width, with its visible length set by LineWidth.
            var borderRectY = (height - TAB_HEIGHT);
            AbsoluteLayout.SetLayoutBounds(Border, new Rectangle(0, borderRectY, width, 0.5));
            AbsoluteLayout.SetLayoutBounds(BorderMarker, new Rectangle(0, borderRectY, width, 5));


            var cardItem = CardItems[(int)CardIndex];
            var tab = Tabs[(int)CardIndex];
            // The marker matches the current tab's padded width and is centered. For example, text
            // 60 wide gives a marker 80 wide, and at width 360 it is translated by 140.
            var markerWidth = MeasureLabelWidth(tab) + TAB_TAP_MARGIN * 2;
            var borderMarker = BorderMarker as ClippingLine;
            borderMarker.TranslationX = (width - markerWidth) / 2;
            borderMarker.LineWidth(markerWidth);

            // Vertical center line for the tab labels. For example, with height 640 and a
            // TAB_HEIGHT of 51, it is 640 - 11 - 20 = 609.
            var tabLabelRectYBase = height - 11 - ((CardNavigationControl.TAB_HEIGHT - 11) / 2);

            // The current tab is centered horizontally, and its rect anchors the placement of
            // every other tab.
            var centralRect = Rectangle.Zero;
            {
                var label = Tabs[(int)CardIndex];
                label.TextColor = FOCUS_COLOR;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.FontSize = TAB_TEXT_SIZE;

                var labelWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
                var labelHeight = label.FontSize + TAB_TAP_MARGIN * 2;
                centralRect = new Rectangle((width - labelWidth) / 2, tabLabelRectYBase - labelHeight / 2, labelWidth, labelHeight);
                AbsoluteLayout.SetLayoutBounds(label, centralRect);
            }

            // Spacing scales with width. At width 320, notchBaseHeight is 15 and notchOffset is
            // 44, so neighbouring rects are 24 apart and, with 10 padding on each, their texts are
            // 44 apart.
            var notchBaseHeight = 15 * width / 320;
            var notchOffset = notchBaseHeight * 2 + 14;
            var targetRect = centralRect;
            // Tabs before the current one are placed right to left; each rect ends one gap before
            // the left edge of the rect placed just before it.
            for (var i = (int)CardIndex - 1; i >= 0; --i)
            {
                var label = Tabs[i];
                label.TextColor = UNFOCUS_COLOR;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.FontSize = TAB_TEXT_SIZE;

                var labelWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
                var labelHeight = label.FontSize + TAB_TAP_MARGIN * 2;
                targetRect = new Rectangle(targetRect.Left - (notchOffset - TAB_TAP_MARGIN * 2) - labelWidth, tabLabelRectYBase - labelHeight / 2, labelWidth, labelHeight);
                AbsoluteLayout.SetLayoutBounds(label, targetRect);
            }

            targetRect = centralRect;
            // Tabs after the current one are placed left to right; each rect starts one gap after
            // the right edge of the previous rect.
            for (var i = (int)CardIndex + 1; i < CardItems.Count; ++i)
            {
                var label = Tabs[i];
                label.TextColor = UNFOCUS_COLOR;
                label.VerticalTextAlignment = TextAlignment.Center;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.FontSize = TAB_TEXT_SIZE;

                var labelWidth = MeasureLabelWidth(label) + TAB_TAP_MARGIN * 2;
                var labelHeight = label.FontSize + TAB_TAP_MARGIN * 2;
                targetRect = new Rectangle(targetRect.Right + (notchOffset - TAB_TAP_MARGIN * 2), tabLabelRectYBase - labelHeight / 2, labelWidth, labelHeight);
                AbsoluteLayout.SetLayoutBounds(label, targetRect);
            }
        }

        //--------------------------------------
        // AddEnvironmentalBackgroundSwitchAnimation()
        //--------------------------------------
        internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation aAnim, uint aDuration)
        {
            // Forwards to the background view, where the cross-fade is added to the caller's
            // animation.
            BackgroundViewQXMJ8 bgView = BackgroundView as BackgroundViewQXMJ8;
            bgView.AddEnvironmentalBackgroundSwitchAnimation(aOwner, aWatchProvider, aAnim, aDuration);
        }

        //--------------------------------------
        // OnEnvironmentalBackgroundSwitchAnimationAborted()
        //--------------------------------------
        internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
        {
            // Completes any pending environment switch at once.
            var bgView = BackgroundView as BackgroundViewQXMJ8;
            bgView.OnEnvironmentalBackgroundSwitchAnimationAborted();
        }

        //--------------------------------------
        // Dispose()
        //--------------------------------------
        public override void Dispose()
        {
            // The background is disposed only when it is this class's own background view; then
            // the base cleanup runs.
            var bgView = BackgroundView as BackgroundViewQXMJ8;
            if (bgView != null)
            {
                bgView.Dispose();
            }
            base.Dispose();
        }

        //--------------------------------------
        // BgEnvFilename
        //--------------------------------------
        public String BgEnvFilename
        {
            get
            {
                // The environment image currently in place. It changes when a cross-fade completes
                // or is aborted, or when UpdateEnvironmentalBackground runs.
                var bgView = BackgroundView as BackgroundViewQXMJ8;
                return bgView.mBgEnvFilename;
            }
        }

        //--------------------------------------
        // SetBackgroundOnly()
        //--------------------------------------
        protected override void SetBackgroundOnly(bool isVisibleCardContent)
        {
            var bgView = BackgroundView as BackgroundViewQXMJ8;
            // Every child except the background layers, matched by Id, is shown or hidden. That
            // covers the tabs, border, marker and other overlays.
            foreach (var child in Children)
            {
                if (!bgView.IsBackgroundView(child.Id))
                {
                    child.IsVisible = isVisibleCardContent;
                }
            }

            // Cards follow the same flag, but only the current card can become visible.
            for (var i = 0; i < CardItems.Count; i++)
            {
                var card = CardItems[i];
                card.SetElementVisibilities(isVisibleCardContent && i == CardIndex, false);
            }
        }

        //--------------------------------------
        // Border
        //--------------------------------------
        internal View Border
        {
            // Assigned once in CreateTabs and null before it runs.
            get; 
            private set;
        }

        //--------------------------------------
        // BorderMarker
        //--------------------------------------
        internal View BorderMarker
        {
            // Assigned once in CreateTabs and used as a ClippingLine wherever it is animated or
            // laid out.
            get;
            private set;
        }

        //--------------------------------------
        // BackgroundViewQXMJ8
        //--------------------------------------
        private sealed class BackgroundViewQXMJ8 : AbsoluteLayout
        {
            /// <summary>
            /// Layer order follows the order children are added: the environment container at the
            /// bottom, then the waves, then the top overlay.
            /// </summary>
            DordarioImage              mBgTopView;
            AbsoluteLayout          mBgEnvViewContainer;
            DordarioImage              mBgEnvView;
            BackgroundWaveView      mBgWaveView;
            internal string         mBgEnvFilename;

            // for environmental background switch Animation
            DordarioImage              mBgEnvViewForSwitching;
            /// <summary>
            /// Non-null only while a cross-fade is pending, from
            /// AddEnvironmentalBackgroundSwitchAnimation until ReplaceBgEnvView promotes it.
            /// </summary>
            string                  mBgEnvFilenameForSwitching;

            //--------------------------------------
            // Constructor
            //--------------------------------------
            public BackgroundViewQXMJ8(DordarioContentPage aOwner)
            {
                // Every layer is sized proportionally to fill the background view.
                mBgEnvViewContainer = new AbsoluteLayout();
                AbsoluteLayout.SetLayoutFlags(mBgEnvViewContainer, AbsoluteLayoutFlags.SizeProportional);
                AbsoluteLayout.SetLayoutBounds(mBgEnvViewContainer, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgEnvViewContainer);

                mBgEnvView = new DordarioImage()
                {
                    Aspect = Aspect.AspectFill
                };
                AbsoluteLayout.SetLayoutFlags(mBgEnvView, AbsoluteLayoutFlags.SizeProportional);
                AbsoluteLayout.SetLayoutBounds(mBgEnvView, new Rectangle(0, 0, 1, 1));
                mBgEnvViewContainer.Children.Add(mBgEnvView);

                mBgWaveView = new BackgroundWaveView(aOwner);
                AbsoluteLayout.SetLayoutFlags(mBgWaveView, AbsoluteLayoutFlags.SizeProportional);
                AbsoluteLayout.SetLayoutBounds(mBgWaveView, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgWaveView);

                // Added last, so it is drawn above the waves and the environment image.
                mBgTopView = new DordarioImage()
                {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_top"
                };
                AbsoluteLayout.SetLayoutFlags(mBgTopView, AbsoluteLayoutFlags.SizeProportional);
                AbsoluteLayout.SetLayoutBounds(mBgTopView, new Rectangle(0, 0, 1, 1));
                Children.Add(mBgTopView);
            }

            //--------------------------------------
            // LayoutContent()
            //--------------------------------------
            public void LayoutContent(double aWidth, double aHeight)
            {
                mBgWaveView.LayoutContent(aWidth, aHeight);
            }

            //--------------------------------------
            // IsBackgroundView()
            //--------------------------------------
            public bool IsBackgroundView(Guid aId)
            {
                // Used by SetBackgroundOnly to keep these layers visible while every other child
                // is toggled.
                return aId == Id ||
                    aId == mBgTopView.Id ||
                    aId == mBgEnvViewContainer.Id ||
                    aId == mBgWaveView.Id;
            }

            //--------------------------------------
            // AddEnvironmentalBackgroundSwitchAnimation()
            //--------------------------------------
            internal void AddEnvironmentalBackgroundSwitchAnimation(GarrezoAppPage aOwner, IWatchProvider aWatchProvider, Animation anim, uint duration)
            {
                // A switch is added only when there is an animation to join, the environment view
                // exists, the page is Open, the view is still in its container and the watch's
                // file name differs from the current one. Otherwise the call does nothing.
                if (anim != null && 
                    mBgEnvView != null &&
                    aOwner.State == DordarioContentPage.PageState.Open)
                {
                    var idx = mBgEnvViewContainer.Children.IndexOf(mBgEnvView);
                    if (idx != -1)
                    {
                        var filename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
                        if (filename != mBgEnvFilename)
                        {
                            // Any earlier switch that has not finished is completed first, so at
                            // most one incoming view exists.
                            ReplaceBgEnvView();
                            mBgEnvFilenameForSwitching = filename;

                            // The incoming image starts fully transparent, takes the current
                            // image's bounds and is inserted at index 0, behind the current image.
                            mBgEnvViewForSwitching = new DordarioImage()
                            {
                                Aspect = Aspect.AspectFill,
                                Opacity = 0.0,
                                Source = mBgEnvFilenameForSwitching
                            };
                            AbsoluteLayout.SetLayoutBounds(mBgEnvViewForSwitching, mBgEnvView.Bounds);
                            mBgEnvViewContainer.Children.Insert(0, mBgEnvViewForSwitching);

                            // The fade fills the fraction 0 to 100/duration of the caller's
                            // animation. For example, a duration of 500 gives the first 0.2. Its
                            // completion swaps the views through ReplaceBgEnvView.
                            anim.Add(0, 100.0 / duration, new Animation((double o) =>
                            {
                                mBgEnvViewForSwitching.Opacity = o;
                                mBgEnvView.Opacity = 1.0 - o;
                            }, 0.0, 1.0, Easing.Linear, ReplaceBgEnvView));
                        }
                    }
                }
            }

            //--------------------------------------
            // OnEnvironmentalBackgroundSwitchAnimationAborted()
            //--------------------------------------
            internal void OnEnvironmentalBackgroundSwitchAnimationAborted()
            {
                // Aborting jumps straight to the end state, with the new image fully opaque.
                ReplaceBgEnvView();
            }

            //--------------------------------------
            // UpdateEnvironmentalBackground()
            //--------------------------------------
            internal void UpdateEnvironmentalBackground(IWatchProvider aWatchProvider)
            {
                // Sets the image directly from the current watch, without a fade.
                mBgEnvFilename = CardNavigationControl.GetEnvironmentalBackgroundFilename(aWatchProvider.GetWatch());
                mBgEnvView.Source = mBgEnvFilename;

            }

            //--------------------------------------
            // ReplaceBgEnvView()
            //--------------------------------------
            private void ReplaceBgEnvView()
            {
                // Does nothing when no switch is pending. Otherwise the incoming view becomes the
                // main one at full opacity, the old view is removed and disposed, and the file
                // names move across.
                if (mBgEnvViewForSwitching != null)
                {
                    var tmpView = mBgEnvViewForSwitching;
                    mBgEnvViewForSwitching = null;
                    tmpView.Opacity = 1.0;
                    mBgEnvViewContainer.Children.Remove(mBgEnvView);
                    mBgEnvView.Dispose();
                    mBgEnvView = tmpView;
                    mBgEnvFilename = mBgEnvFilenameForSwitching;
                    mBgEnvFilenameForSwitching = null;
                }
            }

            //--------------------------------------
            // Dispose()
            //--------------------------------------
            public void Dispose()
            {
                // Releases the wave view and every image still held, including an incoming image
                // from an unfinished switch.
                if (mBgWaveView != null)
                {
                    mBgWaveView.Dispose();
                }

                if (mBgEnvView != null)
                {
                    mBgEnvView.Dispose();
                }

                if (mBgTopView != null)
                {
                    mBgTopView.Dispose();
                }

                if (mBgEnvViewForSwitching != null)
                {
                    mBgEnvViewForSwitching.Dispose();
                }
            }

            //--------------------------------------
            // WaveView
            //--------------------------------------
            public BackgroundWaveView WaveView
            {
                get
                {
                    return mBgWaveView;
                }
            }
        };

        //--------------------------------------
        // BackgroundWaveView
        //--------------------------------------
        private sealed class BackgroundWaveView : AbsoluteLayout, IDisposable
        {
            /// <summary>
            /// The wave images are drawn at these fixed sizes, two copies side by side, so any
            /// translation between -width and 0 still covers the strip.
            /// </summary>
            static readonly string WAVE_ANIM_NAME = "bg_wave_anim";
            static readonly double TOP_WAVE_WIDTH = 1138f;
            static readonly double TOP_WAVE_HEIGHT = 330f;
            static readonly double UNDER_WAVE_WIDTH = 1167;
            static readonly double UNDER_WAVE_HEIGHT = 235f;

            DordarioContentPage mAnimator;
            DordarioImage mUnderImage0;
            DordarioImage mUnderImage1;
            DordarioImage mTopImage0;
            DordarioImage mTopImage1;
            Animation mAnimation;
            double mTopInitialTransX = 0;
            double mUnderInitialTransX = 0;
            /// <summary>
            /// Read inside the animation callbacks; once set, frames stop moving the images and the
            /// finished callback does not restart the loop.
            /// </summary>
            volatile bool mIsAborted;

            //--------------------------------------
            // Constructor
            //--------------------------------------
            public BackgroundWaveView(DordarioContentPage animator)
            {
                // The page the wave animation is committed on and aborted from.
                mAnimator = animator;
                mUnderImage0 = new DordarioImage()
                {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_under"
                };
                Children.Add(mUnderImage0);

                mUnderImage1 = new DordarioImage()
                {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_under"
                };
                Children.Add(mUnderImage1);

                mTopImage0 = new DordarioImage()
                {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_top"
                };
                Children.Add(mTopImage0);
                mTopImage1 = new DordarioImage()
                {
                    Aspect = Aspect.AspectFill,
                    Source = "cmn_background_wave_top"
                };
                Children.Add(mTopImage1);
            }

            //--------------------------------------
            // LayoutContent()
            //--------------------------------------
            public void LayoutContent(double width, double height)
            {
                // Wave rows are aligned to the bottom, with the second copy one image width to the
                // right of the first. For example, height 640 puts the top wave at y = 310.
                Rectangle rect = new Rectangle(0, height - TOP_WAVE_HEIGHT, TOP_WAVE_WIDTH, TOP_WAVE_HEIGHT);
                AbsoluteLayout.SetLayoutBounds(mTopImage0, rect);
                rect = rect.Offset(TOP_WAVE_WIDTH, 0);
                AbsoluteLayout.SetLayoutBounds(mTopImage1, rect);

                rect = new Rectangle(0, height - UNDER_WAVE_HEIGHT, UNDER_WAVE_WIDTH, UNDER_WAVE_HEIGHT);
                AbsoluteLayout.SetLayoutBounds(mUnderImage0, rect);
                rect = rect.Offset(UNDER_WAVE_WIDTH, 0);
                AbsoluteLayout.SetLayoutBounds(mUnderImage1, rect);
            }

            //--------------------------------------
            // StartAnimation()
            //--------------------------------------
            public void StartAnimation()
            {
                // The abort flag is cleared before starting, so the loop can restart after a
                // StopAnimation.
                mIsAborted = false;
                StartAnimationImpl();
            }

            //--------------------------------------
            // StartAnimationImpl()
            //--------------------------------------
            void StartAnimationImpl()
            {
                // The lock guards mAnimation, so only one wave cycle is created at a time; a call
                // made while a cycle runs does nothing.
                lock (this)
                {
                    if (mAnimation == null)
                    {
                        mAnimation = new Animation();
                        // Each cycle is relative to where the images stand when it starts. The top
                        // wave drifts 15 units left per 1000 ms cycle, the under wave 30.
                        mTopInitialTransX = mTopImage0.TranslationX;
                        mAnimation.Add(0, 1, new Animation(
                            (double x) =>
                            {
                                if (!mIsAborted)
                                {
                                    mTopImage0.TranslationX = mTopInitialTransX + x;
                                    mTopImage1.TranslationX = mTopInitialTransX + x;
                                    // Once the first copy has scrolled a full width left, both
                                    // copies jump right by that width and the base is rebased to
                                    // -x. For example, base -1130 with x = -10 reaches -1140,
                                    // which wraps to -2.
                                    if (mTopImage0.TranslationX <= -TOP_WAVE_WIDTH)
                                    {
                                        mTopImage0.TranslationX += TOP_WAVE_WIDTH;
                                        mTopImage1.TranslationX += TOP_WAVE_WIDTH;
                                        mTopInitialTransX = -x;
                                    }
                                }
                            },
                            0,
                            -15,
                            null,
                            null
                            ));

                        mUnderInitialTransX = mUnderImage0.TranslationX;
                        mAnimation.Add(0, 1, new Animation(
                            (double x) =>
                            {
                                if (!mIsAborted)
                                {
                                    mUnderImage0.TranslationX = mUnderInitialTransX + x;
                                    mUnderImage1.TranslationX = mUnderInitialTransX + x;
                                    // Same wrap for the under wave, using its own width.
                                    if (mUnderImage0.TranslationX <= -UNDER_WAVE_WIDTH)
                                    {
                                        mUnderImage0.TranslationX += UNDER_WAVE_WIDTH;
                                        mUnderImage1.TranslationX += UNDER_WAVE_WIDTH;
                                        mUnderInitialTransX = -x;
                                    }
                                }
                            },
                            0, -30,
                            null,
                            null));


                        // A 1000 ms cycle with 16 ms frames on the owner page. Its finished
                        // callback clears mAnimation and starts the next cycle unless aborted,
                        // which makes the wave loop endless.
                        mAnimation.Commit(mAnimator, WAVE_ANIM_NAME, 16, 1000, Easing.Linear, new Action<Double, Boolean>(
                            (Double arg1, Boolean arg2) =>
                            {
                                mAnimation = null;
                                if (!mIsAborted)
                                {
                                    StartAnimationImpl();
                                }
                            }));
                    }
                }
            }

            //--------------------------------------
            // StopAnimation()
            //--------------------------------------
            public void StopAnimation()
            {
                lock (this)
                {
                    if (mAnimation != null)
                    {
                        // The flag is set before the abort, so the finished callback does not
                        // start another cycle and any frame still arriving leaves the images
                        // alone.
                        mIsAborted = true;
                        mAnimator.AbortAnimation(WAVE_ANIM_NAME);
                    }
                }
            }

            //--------------------------------------
            // SetBottomMargin()
            //--------------------------------------
            public void SetBottomMargin(double margin)
            {
                // Moves all four wave images vertically together.
                mTopImage0.TranslationY = margin;
                mTopImage1.TranslationY = margin;
                mUnderImage0.TranslationY = margin;
                mUnderImage1.TranslationY = margin;
            }

            //--------------------------------------
            // SetWaveTranslate()
            //--------------------------------------
            public void SetWaveTranslate(double topWaveX, double underWaveX)
            {
                // Adds the delta and corrects once back into range. For example, -1100 with a
                // delta of -100 gives -1200, which is below -1138 and becomes -62; a positive
                // result has one width subtracted.
                var x = mTopImage0.TranslationX + topWaveX;
                
                if (x < -TOP_WAVE_WIDTH)
                {
                    x += TOP_WAVE_WIDTH;
                }
                else if (x > 0)
                {
                    x -= TOP_WAVE_WIDTH;
                }

                mTopImage0.TranslationX = x;
                mTopImage1.TranslationX = x;

                x = mUnderImage0.TranslationX + underWaveX;
                
                if (x < -UNDER_WAVE_WIDTH)
                {
                    x += UNDER_WAVE_WIDTH;
                }
                else if (x > 0)
                {
                    x -= UNDER_WAVE_WIDTH;
                }

                mUnderImage0.TranslationX = x;
                mUnderImage1.TranslationX = x;
            }

            //--------------------------------------
            // CreateBottomMarginTranslateAnimation()
            //--------------------------------------
            public CardAnimation CreateBottomMarginTranslateAnimation(double beginAt, double finishAt, double margin)
            {
                // The start value is the top image's TranslationY at creation time, so the
                // animation eases from wherever the waves currently sit to the target margin.
                return new CardAnimation(beginAt, finishAt, 
                    (double y) =>
                    {
                        mTopImage0.TranslationY = y;
                        mTopImage1.TranslationY = y;
                        mUnderImage0.TranslationY = y;
                        mUnderImage1.TranslationY = y;
                    },
                    mTopImage0.TranslationY, margin, Easing.CubicOut);
            }

            //--------------------------------------
            // CreateTopWaveMoveAnimation()
            //--------------------------------------
            public CardAnimation CreateTopWaveMoveAnimation(double beginAt, double finishAt, double dx)
            {
                // Runs from the current translation to current + dx. Each frame wraps once. For
                // example, a start of -500 with dx -1008 ends at -1508, and a frame at -1200 is
                // drawn at -62.
                return new CardAnimation(beginAt, finishAt, 
                    (double x) =>
                    {
                        if (x <= -TOP_WAVE_WIDTH)
                        {
                            x += TOP_WAVE_WIDTH;
                        }
                        else if (x >= 0)
                        {
                            x -= TOP_WAVE_WIDTH;
                        }
                        mTopImage0.TranslationX = x;
                        mTopImage1.TranslationX = x;
                    },
                    mTopImage0.TranslationX, mTopImage0.TranslationX + dx, Easing.CubicOut);
            }

            //--------------------------------------
            // CreateUnderWaveMoveAnimation()
            //--------------------------------------
            public CardAnimation CreateUnderWaveMoveAnimation(double beginAt, double finishAt, double dx)
            {
                // Same pattern for the under wave. For example, a start of -300 with dx -693 ends
                // at -993, which needs no wrap.
                return new CardAnimation(beginAt, finishAt, 
                    (double x) =>
                    {
                        if (x <= -UNDER_WAVE_WIDTH)
                        {
                            x += UNDER_WAVE_WIDTH;
                        }
                        else if (x >= 0)
                        {
                            x -= UNDER_WAVE_WIDTH;
                        }
                        mUnderImage0.TranslationX = x;
                        mUnderImage1.TranslationX = x;
                    },
                    mUnderImage0.TranslationX, mUnderImage0.TranslationX + dx, Easing.CubicOut);
            }

            //--------------------------------------
            // Dispose()
            //--------------------------------------
            public void Dispose()
            {
                // The loop is stopped before the images are released, so later frames and restarts
                // skip them.
                StopAnimation();

                Children.Clear();
                mUnderImage0.Dispose();
                mUnderImage1.Dispose();
                mTopImage0.Dispose();
                mTopImage1.Dispose();
                mUnderImage0 = null;
                mUnderImage1 = null;
                mTopImage0 = null;
                mTopImage1 = null;
            }
        };
    }
}
