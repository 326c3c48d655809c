/*
 * Gives the Bluetooth-on guidance page the QXMJ8 model and its guide texts. The analytics screen
 * name joins a resource prefix with the model name, minus one fixed brand prefix. After the page
 * appears, it adds an animated connect guide and a speech balloon, both placed relative to the
 * watch body. It then subscribes to BLE events, may request reconnect and scan, and starts the
 * clock updater and permission check.
 */
using System;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	internal sealed class BtOnGuidancePageQXMJ8 : BtOnGuidancePage
	{
		readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ8;

        protected override string ScreenNameForAnalytics {
			get { return ScreenNameResources.sr_bton_guide_new_ + WatchUtils.GetModelName(mWatchModel).Replace("CASIO ", string.Empty); }
		}

		protected override WatchConstants.WatchModel WatchModel
		{
			get { return mWatchModel; }
		}

		protected override string GuideTitle
		{
			get
			{
				return AppResources.hold_25_s;
			}
		}

		protected override string GuideMessage
		{
			get
			{
				return AppResources.to_connect_the_watch_press_and_hold_c2;
			}
		}

		public BtOnGuidancePageQXMJ8(ShowType aShowType, IWatch aWatch) : base(aShowType, aWatch)
		{
		}

		protected override void OnAppearingFinished()
		{
			// Centers the watch body at 44% of the content height, with wPositionY as its top
			// edge; e.g. height 600 and body 200 give 264 − 100 = 164.
			double wPositionY = App.Model.Navigation.ContentsArea.Height * 0.44 - mWatchView.BODY_HEIGHT / 2;

			AnimConnectGuideView = new AnimConnectGuideView();
			// Centers the guide view horizontally, then shifts it 95 to the right; its top is 155
			// + 35 = 190 below the watch top.
			double animConnectGuideViewPositionX = App.Model.Navigation.ContentsArea.Width / 2 - AnimConnectGuideView.WidthRequest / 2 + 95;
			double animConnectGuideViewPositionY = wPositionY + 155 + 35;
			AbsoluteLayout.SetLayoutFlags(AnimConnectGuideView, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(AnimConnectGuideView, new Rectangle(animConnectGuideViewPositionX, animConnectGuideViewPositionY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			RootLayout.Children.Add(AnimConnectGuideView);

			var balloonView = new DordarioBalloonView(aRightTail: true)
			{
				AutomationId = "ATBalloonView_Guide",
				Title = GuideTitle,
				Message = GuideMessage
			};

			// isSP is true for the seven listed languages and false for any other, and
			// UpdateLayout receives it to choose the balloon's layout.
			bool isSP = false;
			if (GarrezoAppPage.IsEnglish() || GarrezoAppPage.IsSpain() || GarrezoAppPage.IsFrance() || GarrezoAppPage.IsRussian() || GarrezoAppPage.IsItaliano() || GarrezoAppPage.IsPortuguese() || GarrezoAppPage.IsDeutsch())
			{
				isSP = true;
			}
			balloonView.UpdateLayout(isSP);

			// Places the balloon 310 below the watch top, which is 120 below the guide animation's
			// top.
			double balloonViewPositionY = wPositionY + 155 + 155;
			AbsoluteLayout.SetLayoutFlags(balloonView, AbsoluteLayoutFlags.XProportional);
			AbsoluteLayout.SetLayoutBounds(balloonView, new Rectangle(0.5, balloonViewPositionY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			RootLayout.Children.Add(balloonView);

            // Runs after the balloon is added to RootLayout, because the balloon is passed into
            // the animation.
            AnimConnectGuideView.StartAnimation(balloonView, true, 300, 2700);

            mBLEManager.OnBLEManagerStateUpdated += OnBLEManagerStateUpdated;
            mBLEManager.OnWatchDiscovered += OnWatchDiscovered;

            // A modal show does not request reconnect and scan here; its presenter controls scanning.
            if (mShowType != ShowType.ModalSlideUp)
            {
                mBLEManager.RequestReconnectRegisteredWatchesAndScanWatches();
            }

            App.Model.ShowBluetoothRebootPopupIfNeed();

            ClockUpdater.Start();

            CheckLocationPermission();
        }
    }
}
