/*
 * Drives the home screen for one watch model. It supplies three cards (guide, status, world time)
 * that all share the page's card navigation control, and it runs the watch view's entrance each
 * time the page appears. OnAppearingStarted uses the result of InnerUpdateView to decide whether
 * to build a fresh appearing Animation. The status card fills that animation itself; for any other
 * card, PrepareConnectedAnimation hides the watch view and card elements and schedules their fade,
 * move and reveal. OnAppearingFinished then runs the animation with user interaction disabled and
 * the clock updater stopped, and restores both, plus the battery indicator animation, when it
 * completes. mAppearingAnimation links these steps: the abort and disappearing paths set it to
 * null so that a stale animation does not start.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvtaBex
{
    public class HomePageQXMJ5 : HomePage
    {
        public IWatch Watch { get; private set; }
        /// <summary>
        /// Set back to true on every disappearance, so the Bluetooth-off popup check in
        /// OnAppearingStarted runs at most once per appearance.
        /// </summary>
        private bool mIsFirstTime = true;

        protected override string ScreenNameForAnalytics { get { return ScreenNameResources.sr_renlelor_home; } }
        protected override string DAOverlayBackgroundImage
        {
            // The cast holds because CreateNavigationControl builds a CardNavigationControlQXMJ5.
            get { return ((CardNavigationControlQXMJ5)CardNavigation).BgEnvFilename; }
        }

        /// <summary>
        /// Total length of the connected animation in milliseconds. PrepareConnectedAnimation
        /// divides each sub-animation's start and end time by it to get the 0 to 1 fractions that
        /// Animation.Add takes.
        /// </summary>
        private static readonly uint CONNECTED_ANIM_DURATION = 2800;

        private HomeWorldtimeCardQXMJ5 mWorldtimeCard;
        /// <summary>
        /// Kept so that the abort path can hand cleanup to the status card when it is the current
        /// card.
        /// </summary>
        private HomeStatusCardQXMJ5 mHomeStatusCard;

        private BtOnOverlay mBtOnOverlay;
        /// <summary>
        /// Captured from IsBtOffPopup when the page starts disappearing, and read on the next
        /// appearance.
        /// </summary>
        private bool mIsShowBtOffOverlay = false;

        public HomePageQXMJ5(IWatch watch, bool isNewWatch)
        : base(watch, isNewWatch)
        { }

        /// <summary>
        /// Builds the list in the order guide, status, world time, then gives every card the same
        /// CardNavigation so all three work through one control.
        /// </summary>
        protected override List<CardItem> CreateCardItems()
        {
            List<CardItem> cardItems = new List<CardItem>();

            HomeGuideCardQXMJ5 guideCard = new HomeGuideCardQXMJ5(this, this);
            cardItems.Add(guideCard);
            mHomeStatusCard = new HomeStatusCardQXMJ5(this);
            cardItems.Add(mHomeStatusCard);
            mWorldtimeCard = new HomeWorldtimeCardQXMJ5(this);
            cardItems.Add(mWorldtimeCard);

            guideCard.CardNavigation = CardNavigation;
            mHomeStatusCard.CardNavigation = CardNavigation;
            mWorldtimeCard.CardNavigation = CardNavigation;

            return cardItems;
        }

        protected override CardNavigationControl CreateNavigationControl(GarrezoAppPage owner, IWatchProvider watchProvider, string backgroundImage, IList<CardItem> cardItems, uint defaultItemIndex = 0)
        {
            return new CardNavigationControlQXMJ5(owner, watchProvider, backgroundImage, cardItems, defaultItemIndex);
        }
        
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // When the last page on the navigation stack is a ConnectingPage, the cards are reset
            // to DefaultCardIndex before the view is updated.
            if (Navigation.PageAt(Navigation.CountPages - 1) is ConnectingPage)
            {
                CardNavigation.SetCardIndex(DefaultCardIndex, false);
            }

            // A true result takes the branch below that builds a new appearing animation. False
            // takes the else branch, which only calls SaturateCardItemElement on the status card.
            bool isPage = InnerUpdateView();

            CardNavigation.OnAppearingStarted();

            if (Device.RuntimePlatform == Device.Android)
            {
                string background = CardNavigationControl.GetEnvironmentalBackgroundFilename(GetWatch());
                Navigation.StatusBarBackgroundColor = CardNavigationControl.GetEnvironmentalBackgroundStatusBarColor(background);
                StatusBarBackgroundVisible = true;
            }

            if (isPage)
            {
                // 前のアニメーションをキャンセルしてからアニメ情報を保存する
                if (mAppearingAnimName != null)
                {
                    // An animation still registered from an earlier appearance is aborted first,
                    // so two appearing animations do not drive the watch view at once.
                    AbortAnimation(mAppearingAnimName);
                    mAppearingAnimName = null;
                }

                // ナビゲーションバーでの操作の禁止
                Navigation.IsUserInteractionEnable = false;

                mAppearingAnimation = new Animation();
                // The status card builds its own connected animation into mAppearingAnimation; any
                // other current card uses this page's PrepareConnectedAnimation. Both use the 2800
                // ms duration.
                CardNavigationControlQXMJ5 ccx = (CardNavigationControlQXMJ5)CardNavigation;
                if (ccx.CurrentCard is HomeStatusCardQXMJ5)
                {
                    mAppearingAnimDuration = CONNECTED_ANIM_DURATION;

                    HomeStatusCardQXMJ5 card = (HomeStatusCardQXMJ5)ccx.CurrentCard;
                    card.PrepareConnectedAnimation(mAppearingAnimation, mAppearingAnimDuration);
                }
                else
                {
                    PrepareConnectedAnimation();
                }
            }
            // ページに戻ってきた? 
            else
            {
                if (CardNavigation.CurrentCard is HomeStatusCardQXMJ5)
                {
                    var homeCard = (HomeStatusCardQXMJ5)CardNavigation.CurrentCard;
                    homeCard.SaturateCardItemElement(null, 0.0);
                }
            }

            // BTオフポップアップ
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

            // アニメーションの開始
            if (mAppearingAnimation != null)
            {
                // ナビゲーションバーでの操作の禁止
                Navigation.IsUserInteractionEnable = false;

                // 取得した時刻表示と未表示時刻表示が交互に動くのを防止する
                CardNavigation.StopClockUpdater();
                // 現在の情報をバックアップしておく
                Rectangle rect = CardNavigation.WatchView.Bounds;
                // Re-centres the watch view horizontally in the contents area while keeping its Y
                // and size; for example, a 200-wide view in a 400-wide area gets X = 100. The move
                // animation later measures its offset from this position.
                AbsoluteLayout.SetLayoutBounds(CardNavigation.WatchView, new Rectangle((Navigation.ContentsArea.Width - rect.Width) / 2, rect.Y, rect.Width, rect.Height));

                // The completion callback clears both animation fields and only then restarts the
                // battery indicator, the clock updater and user interaction. None of them run
                // while the watch view is still moving.
                mAppearingAnimName = StartAnimation(mAppearingAnimation, mAppearingAnimDuration, null, () =>
                {
                    mAppearingAnimName = null;
                    mAppearingAnimation = null;
                    StartBatteryIndicatorAnimation();
                    CardNavigation.StartClockUpdater();
                    // ナビゲーションバーでの操作
                    Navigation.IsUserInteractionEnable = true;
                }, 30);
                // アニメーションを行う場合はここで完了しない
            }
            else
            {
                // No animation was prepared, so the clock, the battery indicator and interaction
                // are restored at once.
                CardNavigation.StartClockUpdater();

                StartBatteryIndicatorAnimation();

                // ナビゲーションバーでの操作
                Navigation.IsUserInteractionEnable = true;
            }
        }

        protected override void OnAppearingAnimationAborted()
        {
            // Acts only while an appearing animation is pending; with none, an abort changes
            // nothing.
            if (mAppearingAnimation != null)
            {
                // For a card other than the status card, OnConnectedAnimationAborted restores the
                // final layout and re-enables interaction. The clock updater that
                // OnAppearingFinished stopped is restarted here.
                if (!(CardNavigation.CurrentCard is HomeStatusCardQXMJ5))
                {
                    OnConnectedAnimationAborted();
                    CardNavigation.StartClockUpdater();
                    return;
                }

                mAppearingAnimation = null;

                // The status card resets its own elements. mHomeStatusCard is the same instance
                // that CreateCardItems added to the list.
                mHomeStatusCard.OnAppearingAnimationAborted();
                // ナビゲーションバーでの操作
                Navigation.IsUserInteractionEnable = true;
            }
        }

        protected override void OnDisappearingStarted()
        {
            // Capturing this value and resetting mIsFirstTime means the next OnAppearingStarted
            // shows the Bluetooth-off popup once if IsBtOffPopup returned true as the page left.
            mIsShowBtOffOverlay = IsBtOffPopup();
            mIsFirstTime = true;

            // Dropping the prepared animation stops OnAppearingFinished and the abort handlers
            // from acting on one built for this visit.
            mAppearingAnimation = null;

            // まだ次のページがAppearingしていない状態でStatusBarColorが
            // なくなるのを防ぐため、ここで色を変えておく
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
        /// Jumps the watch view and the current card's elements straight to the end state of
        /// PrepareConnectedAnimation: fully opaque, placed at card.WatchBounds, with no
        /// translation.
        /// </summary>
        private void OnConnectedAnimationAborted()
        {
            if (mAppearingAnimation != null)
            {
                mAppearingAnimation = null;
                WatchView wv = CardNavigation.WatchView;
                CardItem card = CardNavigation.CardItems[(int)CardNavigation.CardIndex];
                wv.Opacity = 1;
                // Clearing the layout flags makes WatchBounds apply as absolute coordinates.
                AbsoluteLayout.SetLayoutFlags(wv, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(wv, card.WatchBounds);
                wv.TranslationX = 0;
                wv.TranslationY = 0;
                foreach (CardItemElement e in card.Elements)
                {
                    e.View.Opacity = 1;
                }

                // スタートボタンを押せるように戻す
                Navigation.IsUserInteractionEnable = true;
            }
        }

        /// <summary>
        /// Sets the start state, with the watch view and the current card's elements invisible. It
        /// then adds three timed sub-animations to mAppearingAnimation, which the caller must
        /// already have created.
        /// </summary>
        protected override void PrepareConnectedAnimation()
        {
            WatchView wv = CardNavigation.WatchView;
            // 一旦0にしておく
            wv.Opacity = 0;

            CardItem card = CardNavigation.CardItems[(int)CardNavigation.CardIndex];
            foreach (CardItemElement e in card.Elements)
            {
                e.View.Opacity = 0;
            }

            mAppearingAnimDuration = CONNECTED_ANIM_DURATION;

            // 時計を鮮明にさせる(ブラーを外す)
            // start 0 duration 1600
            mAppearingAnimation.Add(0, 1600.0 / mAppearingAnimDuration, new Animation(f =>
            {
                wv.Opacity = f;
            }, 0, 1, null, null));

            // 時計を拡大する
            // start 1700 duration 900
            bool isWatchAnimCalculated = false;
            double watchDx = 0;
            double watchDy = 0;
            // Runs from 1700/2800 to 2600/2800, about 0.61 to 0.93. The offset to card.WatchBounds
            // is measured once, on the first tick, so it uses the watch view's position after
            // OnAppearingFinished re-centred it. The translation then scales with the eased value.
            mAppearingAnimation.Add(1700.0 / mAppearingAnimDuration, 2600.0 / mAppearingAnimDuration, new Animation(f =>
            {
                if (!isWatchAnimCalculated)
                {
                    isWatchAnimCalculated = true;
                    watchDx = card.WatchBounds.X - wv.X;
                    watchDy = card.WatchBounds.Y - wv.Y;
                }
                wv.TranslationX = watchDx * f;
                wv.TranslationY = watchDy * f;
            }, 0, 1, Easing.CubicOut, () =>
            {
                AbsoluteLayout.SetLayoutBounds(wv, card.WatchBounds);
                wv.TranslationX = 0;
                wv.TranslationY = 0;
            }));
            // 本来1700-2801で動いてほしいが、これ以上時間を伸ばすとwvの動きの途中に
            // Clockx.LoadFrameが行われてしまい、くっついている影を無理やり動かして
            // しまい、目に見えてガクンと動いてしまう症状が確認できたので
            // 現状維持する
            // チラツキは絵を差し替えるセンサーの影響で発生するかもしれないが
            // 画像のキャッシュを考慮するには情報が不足しており、Utilsでの判定が難しい


            // TiTaniumの下から現れるアニメ
            mAppearingAnimation.Add(1700.0 / mAppearingAnimDuration, 2600.0 / mAppearingAnimDuration, new Animation(y =>
            {
                // y sweeps linearly from 0 to twice ContentsArea.Height over the same window as
                // the move. Each element starts to appear once y passes its top edge, Bounds.Y.
                foreach (CardItemElement e in card.Elements)
                {
                    double wy = e.Bounds.Y;
                    if (y >= wy)
                    {
                        // Opacity grows by 1 per ContentsArea.Height of travel past the element.
                        // With a height of 600, an element at Y 300 has opacity 0 at y 300, 0.5 at
                        // y 600 and 1 from y 900 on.
                        double opacity = Math.Min(1.0, (y - wy) / Navigation.ContentsArea.Height);
                        e.View.Opacity = opacity;
                    }
                }
            }, 0, Navigation.ContentsArea.Height * 2, Easing.Linear, null));
        }

        private void ShowBrandSelectPage()
        {
            BrandSelectPage page = new BrandSelectPage();
            Navigation.Push(page, AppModel.CreateBackgroundView(true), true, null, null, false);
        }
    }
}
