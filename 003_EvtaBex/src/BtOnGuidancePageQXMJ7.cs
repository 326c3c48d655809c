/*
 * Supplies the QXMJ7-specific parts of the Bluetooth connection guidance page. The model, the
 * analytics screen name and the guide texts come from overrides. OnAppearingFinished builds the
 * animated guide and its balloon, then starts watch discovery and the related checks. The guide
 * button stops that animation before pushing the time-reception guide page.
 */
using System;

using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal sealed class BtOnGuidancePageQXMJ7 : BtOnGuidancePage
    {
        private const WatchConstants.WatchModel WATCH_MODEL = WatchConstants.WatchModel.QXMJ7;

        protected override string ScreenNameForAnalytics
        {
            get
            {
                // Appends the model name to the screen-name resource. Replace first removes every
                // occurrence of the literal prefix from the name.
                return Resx.ScreenNameResources.sr_bton_guide_new_ + WatchUtils.GetModelName(WATCH_MODEL).Replace("CASIO ", string.Empty);
            }
        }

        protected override WatchConstants.WatchModel WatchModel
        {
            get { return WATCH_MODEL; }
        }

        protected override string GuideTitle
        {
            get { 
                return Resx.AppResources.hold_25_s;
            }
        }

        protected override string GuideMessage
        {
            get { 
                return Resx.AppResources.to_connect_the_watch_press_and_hold_c2;
            }
        }

        public BtOnGuidancePageQXMJ7(ShowType aShowType, IWatch aWatch) : base(aShowType, aWatch)
        {
        }

        protected override void GuideButton_Clicked(object aSender, EventArgs aArg)
        {
            // The animation view exists only after OnAppearingFinished has run. Aborting it and
            // clearing the reference stops it from running on after the next page is pushed.
            if (AnimConnectGuideView != null)
            {
                AnimConnectGuideView.AbortAnimation(null);
                AnimConnectGuideView = null;
            }
            Navigation.Push(new GuideTimeReceptionPageQXMJ7(), AppModel.CreateBackgroundView(true), true,
                new PageTransitionAnimationCreator(SlideUpAnimation));
        }

        // 操作案内
        protected override void OnAppearingFinished()
        {
            // Computes the top that a watch body centered at 44% of the content height would have;
            // the animation and balloon are placed 190 and 310 below it. For example, with a
            // height of 600 and a body height of 300 this gives 264 - 150 = 114, so the animation
            // sits at 304 and the balloon at 424.
            double absoluteAnimeAbsoluteY = App.Model.Navigation.ContentsArea.Height * 0.44 - mWatchView.BODY_HEIGHT / 2;

            //「2.5秒押して」のアニメーション左上に丸×を表示させ消す
            AnimConnectGuideView = new AnimConnectGuideView();
            // Centers the animation horizontally, then shifts it 100 to the right.
            double animeGuideViewX = App.Model.Navigation.ContentsArea.Width / 2 - AnimConnectGuideView.WidthRequest / 2 + 100;
            double animeGuideViewY = absoluteAnimeAbsoluteY + 190;
            AbsoluteLayout.SetLayoutFlags(AnimConnectGuideView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(AnimConnectGuideView, new Rectangle(animeGuideViewX, animeGuideViewY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            RootLayout.Children.Add(AnimConnectGuideView);

            //ubuntuの場合、改行が入るので探索部分のDordarioBalloonViewはレイアウトを変えるtrue false：探索中文言の位置
            var balloonView = new DordarioBalloonView(true)
            {
                AutomationId = "ATBalloonView_Guide",
                Title = GuideTitle,
                Message = GuideMessage,
            };

            bool offset_flag = false;
            // Only these seven languages switch the balloon to the offset layout; every other
            // language keeps the default.
            if (GarrezoAppPage.IsEnglish() || GarrezoAppPage.IsSpain() || GarrezoAppPage.IsFrance() || GarrezoAppPage.IsRussian() || GarrezoAppPage.IsItaliano() || GarrezoAppPage.IsPortuguese() || GarrezoAppPage.IsDeutsch())
            {
                offset_flag = true;
            }
            balloonView.UpdateLayout(offset_flag);

            var balloonViewX = .5;
            var balloonViewY = absoluteAnimeAbsoluteY + 310;
            AbsoluteLayout.SetLayoutFlags(balloonView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(balloonView, new Rectangle(balloonViewX, balloonViewY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            RootLayout.Children.Add(balloonView);

            AnimConnectGuideView.StartAnimation(balloonView, true, 300, 2700);

            mBLEManager.OnBLEManagerStateUpdated += OnBLEManagerStateUpdated;
            mBLEManager.OnWatchDiscovered += OnWatchDiscovered;
            // Reconnecting and scanning are requested only when the page was not shown as a
            // slide-up modal. The two event handlers are subscribed in either case.
            if (ShowType.ModalSlideUp != mShowType)
            {
                mBLEManager.RequestReconnectRegisteredWatchesAndScanWatches();
            }

            App.Model.ShowBluetoothRebootPopupIfNeed();
            ClockUpdater.Start();

            CheckLocationPermission();
        }
    }
}
