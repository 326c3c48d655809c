/*
 * Shows a popup announcing that a watch was detected, offering to register it or close it, and
 * reports both its appearance and its dismissal through two overlay events. Create picks a
 * model-specific subclass, and the caller then assigns ShowEvent and HideEvent. Once both handlers
 * are present, Update builds the card layout, fades it in and raises OnShowOverlay. Closing,
 * registering or erasing the popup raises OnHideOverlay. Registering also records the model name
 * with the analytics singleton.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;

namespace EvtaBex
{
    abstract class DetectWatchPopup : DordarioPopupBase
    {
        /// <summary>
        /// Image source for the logo shown under the message; subclasses can override it to show a
        /// different logo.
        /// </summary>
        protected virtual string BrandLogName {
            get { return "cmn_renlelor_title_logo_blue"; }
        }
        /// <summary>
        /// Text of the model-name label and the value sent to analytics on registration; the
        /// default is the short name of QXMJ3.
        /// </summary>
        protected virtual string ModelName
        {
            get
            {
                return WatchUtils.GetShortModelName(WatchConstants.WatchModel.QXMJ3);
            }
        }

        /// <summary>
        /// The popup layout built by Update, which the show and hide animations fade in and out.
        /// </summary>
        private RelativeLayout mPopupLayout;

        public event EventHandler OnShowOverlay;
        /// <summary>
        /// Assigning null clears every handler; any other value is added to the existing ones.
        /// Whichever setter completes the pair triggers Update, and Update runs again on any later
        /// assignment that leaves both events set.
        /// </summary>
        public EventHandler ShowEvent {
            set {
                if (value == null)
                {
                    OnShowOverlay = null;
                }
                else
                {
                    OnShowOverlay += value;
                }

                if (OnShowOverlay != null && OnHideOverlay != null)
                {
                    Update();
                }
            }
        }
        public event EventHandler OnHideOverlay;
        public EventHandler HideEvent
        {
            set
            {
                if (value == null)
                {
                    OnHideOverlay = null;
                }
                else
                {
                    OnHideOverlay += value;
                }
                if (OnShowOverlay != null && OnHideOverlay != null)
                {
                    Update();
                }
            }
        }


        public DetectWatchPopup()
        {
        }
        /// <summary>
        /// Any model without its own case, including unlisted enum values, falls back to the QXMJ3
        /// popup.
        /// </summary>
        public static DetectWatchPopup Create(WatchConstants.WatchModel aWatchModel)
        {
            switch (aWatchModel)
            {
                case WatchConstants.WatchModel.QXMJ3:
                    return new DetectWatchPopupQXMJ3();
                case WatchConstants.WatchModel.QXMJ5:
                    return new DetectWatchPopupQXMJ5();
                case WatchConstants.WatchModel.QXMJ6:
                    return new DetectWatchPopupQXMJ6();
                case WatchConstants.WatchModel.QXMJ7:
                    return new DetectWatchPopupQXMJ7();
                case WatchConstants.WatchModel.QXMJ8:
                    return new DetectWatchPopupQXMJ8();
                default:
                    return new DetectWatchPopupQXMJ3();
            }
        }

        /// <summary>
        /// Builds the card from two stacked boxes: a grey top box with rounded top corners holding
        /// the close button, message, logo and model name, and a white bottom box with rounded
        /// bottom corners holding the register button. All positions chain off the top box, so
        /// moving it moves the whole card.
        /// </summary>
        private void Update()
        {
            var mTopBoxFrame = new DordarioShapeView
            {
                BackgroundColor = Color.FromRgb(237, 237, 237),
                BorderWidth = 0,
                Corner = new[] { true, true, false, false },
                CornerRadius = 4,
                Shape = DordarioShapeView.ShapeType.ROUND,
            };

            var mCloseButton = new DordarioImageButton
            {
                AutomationId = "ATButton_Close",
                Padding = new Thickness(15, 15, 15, 15),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Source = "cmn_btn_close.png",
            };
            var mMessage = new DordarioLabel
            {
                AutomationId = "ATLabel_Text",
                Margin = new Thickness(15, 0, 15, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                LineSpacingExtra = 3,
                TextColor = Color.FromRgb(51, 51, 51),
                Text = AppResources.a_new_watch_was_found,
            };
            var mBrandLog = new DordarioImage
            {
                Source = BrandLogName,
                Margin = new Thickness(0, 30, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            var mModelName = new DordarioLabel
            {
                AutomationId = "ATLabel_ModelName",
                Text = ModelName,
                Margin = new Thickness(15, 20, 15, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 15,
                TextColor = Color.FromRgb(51, 51, 51),
            };

            var mBottomBoxFrame = new DordarioShapeView
            {
                BackgroundColor = Color.FromRgb(255, 255, 255),
                BorderWidth = 0,
                Corner = new[] { false, false, true, true },
                CornerRadius = 4,
                Shape = DordarioShapeView.ShapeType.ROUND,
            };

            var mRegistButton = new DordarioImageButton
            {
                AutomationId = "ATButton_RegistWatch",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_RegistWatch",
                        HeightRequest = 65,
                        WidthRequest = 250,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = AppResources.register_the_watch_to_the_app,
                        TextColor = Color.FromRgb(1, 93, 165),
                        FontSize = 14,
                    }
                },
            };

            mPopupLayout = new RelativeLayout();
            // The top box is 250 wide, so X = width/2 - 125 centres it horizontally. The two boxes
            // together are 200 + 65 = 265 high, and 265/2 = 132.5, so the card is centred
            // vertically. The platform term adds 20 on iOS only, moving the card down by 10. For
            // example, with a parent height of 600 on Android, Y = 300 - 132.5 = 167.5, and the
            // card spans 167.5 to 432.5, centred on 300.
            mPopupLayout.Children.Add(
                mTopBoxFrame,
                Constraint.RelativeToParent((p) => { return p.Width / 2 - 125; }),
                Constraint.RelativeToParent((p) => {
                    return (p.Height + Device.OnPlatform<int>(20, 0, 0))/ 2 - 132.5;
                }),
                Constraint.Constant(250),
                Constraint.Constant(200)
            );

            // A 44-wide button placed at the right edge minus 50 leaves a 6-point gap on the
            // right, matching the 6-point gap from the top.
            mPopupLayout.Children.Add(
                mCloseButton,
                Constraint.RelativeToView(mTopBoxFrame, (relativeLayout, view) => { return view.X + view.Width - 50; }),
                Constraint.RelativeToView(mTopBoxFrame, (relativeLayout, view) => { return view.Y + 6; }),
                Constraint.Constant(44),
                Constraint.Constant(44)
            );
            // The message starts 1.5 above the bottom of the close button, so the two overlap
            // slightly. Its width follows the top box's width, not the parent's.
            mPopupLayout.Children.Add(
                mMessage,
                Constraint.RelativeToView(mTopBoxFrame, (relativeLayout, view) => { return view.X; }),
                Constraint.RelativeToView(mCloseButton, (relativeLayout, view) => { return view.Y + view.Height - 1.5; }),
                Constraint.RelativeToParent((p) => { return mTopBoxFrame.Width; })
            );
            mPopupLayout.Children.Add(
                mBrandLog,
                Constraint.RelativeToView(mTopBoxFrame, (relativeLayout, view) => { return view.X; }),
                Constraint.RelativeToView(mMessage, (relativeLayout, view) => { return view.Y + view.Height - 1.5; }),
                Constraint.RelativeToParent((p) => { return mTopBoxFrame.Width; })
            );
            mPopupLayout.Children.Add(
                mModelName,
                Constraint.RelativeToView(mTopBoxFrame, (relativeLayout, view) => { return view.X; }),
                Constraint.RelativeToView(mBrandLog, (relativeLayout, view) => { return view.Y + view.Height; }),
                Constraint.RelativeToParent((p) => { return mTopBoxFrame.Width; })
            );
            // Placed directly under the top box with a fixed height of 65, so the card's total
            // height equals the 265 used in the centring above.
            mPopupLayout.Children.Add(
                mBottomBoxFrame,
                Constraint.RelativeToView(mTopBoxFrame, (relativeLayout, view) => { return view.X; }),
                Constraint.RelativeToView(mTopBoxFrame, (relativeLayout, view) => { return view.Y + view.Height; }),
                Constraint.RelativeToParent((p) => { return mTopBoxFrame.Width; }),
                Constraint.Constant(65)
            );
            mPopupLayout.Children.Add(
                mRegistButton,
                Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => { return view.X; }),
                Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => { return view.Y; }),
                Constraint.RelativeToParent((p) => { return mBottomBoxFrame.Width; }),
                Constraint.RelativeToParent((p) => { return mBottomBoxFrame.Height; })
            );

            // Proportional X and Y of 0.5 with automatic size centre the layout when its container
            // is an AbsoluteLayout.
            AbsoluteLayout.SetLayoutFlags(mPopupLayout, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(mPopupLayout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            mCloseButton.Clicked += DoCancel;
            mRegistButton.Clicked += DoOK;

            mRegistButton.IsVisible = true;
            mCloseButton.IsVisible = true;

            // The layout is added before the fade-in and the show event, so it is in the visual
            // tree when both run.
            Children.Add(mPopupLayout);
            ShowLayoutAnimation(mPopupLayout);
            ExecShowOverlay();
        }

        /// <summary>
        /// Fades the layout out, runs the base cancel handling, and then raises the hide event.
        /// </summary>
        private void DoCancel(object sender, EventArgs e)
        {
            HideLayoutAnimation(mPopupLayout);
            ExecCancel();
            ExecHideOverlay();
        }
        /// <summary>
        /// Records the connection with the model name before fading out, so the analytics call
        /// happens even though the popup then closes through ExecOk.
        /// </summary>
        private void DoOK(object sender, EventArgs e)
        {
            AdobeAnalytics.AdobeMobileAnalytics analytics = AdobeAnalytics.AdobeMobileAnalytics.Instance;
            analytics.ActionFirstClockConnection(ModelName);
            HideLayoutAnimation(mPopupLayout);
            ExecOk();
            ExecHideOverlay();
        }
        /// <summary>
        /// Fades to full opacity over 100 ms. The target of the fade is the mPopupLayout field; the
        /// argument is only checked for null.
        /// </summary>
        void ShowLayoutAnimation(View aLayout)
        {
            if (null != aLayout)
            {
                mPopupLayout.FadeTo(1, 100, Easing.Linear);
            }
        }

        void HideLayoutAnimation(View aLayout)
        {
            if (null != aLayout)
            {
                mPopupLayout.FadeTo(0, 100, Easing.Linear);
            }
        }
        public override bool SendBackButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// Raises OnShowOverlay with empty arguments; does nothing if no handler is attached.
        /// </summary>
        public void ExecShowOverlay()
        {
            if (OnShowOverlay != null)
            {
                OnShowOverlay(this, new EventArgs());
            }
        }
        public void ExecHideOverlay()
        {
            if (OnHideOverlay != null)
            {
                OnHideOverlay(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises the hide event after the base erase, so listeners are told the overlay is gone
        /// even when the popup is removed without a button press.
        /// </summary>
        protected override void ExecErased()
        {
            base.ExecErased();
            ExecHideOverlay();
        }
    }
}
