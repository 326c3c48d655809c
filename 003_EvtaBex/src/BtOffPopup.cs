/*
 * Shows a modal card telling the user to turn Bluetooth on, built in code as a full-screen
 * background with a centered RelativeLayout card on top. Nothing is built in the constructor: a
 * caller assigns ShowEvent and HideEvent, and once both events hold handlers, Update builds the
 * view, fades it in and raises OnShowOverlay. The card's content depends on Device.OS. iOS gets a
 * tappable settings button that finishes with ExecOk, while Android gets a text hint showing a
 * settings-to-Bluetooth path and no button. The close button and the hardware back key finish with
 * ExecCancel, and DoCancel, DoOK, SendBackButtonPressed and ExecErased all raise OnHideOverlay.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvtaBex.Resx;

namespace EvtaBex
{
    public class BtOffPopup : DordarioPopupBase
    {
        /// <summary>
        /// Card container built by Update; the fade animations act on it, so Update must have run
        /// before any of the handlers below.
        /// </summary>
        RelativeLayout mPopupLayout;
        /// <summary>
        /// Created only on iOS and stays null elsewhere, which is why its Clicked handler is
        /// attached under the same iOS check.
        /// </summary>
        DordarioImageButton mBtnSettingBluetooth;
        /// <summary>
        /// Created only on Android, where it is placed at the top of the white bottom frame.
        /// </summary>
        DordarioLabel mLblMessage;
        StackLayout mBottomLayout;

        /// <summary>
        /// Empty, so a new instance shows nothing until both overlay events are set and Update
        /// runs.
        /// </summary>
        public BtOffPopup()
        {
        }

        public event EventHandler OnShowOverlay;
        /// <summary>
        /// Write-only: assigning null drops every handler, and any other value is added to the
        /// existing ones. Update runs whenever an assignment leaves both OnShowOverlay and
        /// OnHideOverlay non-null, so setting ShowEvent and then HideEvent builds and shows the
        /// popup on the second assignment.
        /// </summary>
        public EventHandler ShowEvent
        {
            set
            {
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
        /// <summary>
        /// Mirror of ShowEvent for OnHideOverlay; either setter can be the one that triggers
        /// Update.
        /// </summary>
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

        readonly BLEManager mBLEManager = BLEManager.Instance;

        /// <summary>
        /// Builds the background and card, adds both to Children, fades the card in and raises
        /// OnShowOverlay; each call adds a fresh background and card.
        /// </summary>
        void Update()
        {
            // 範囲外タップ受信用の背景レイアウト
            var BackgroundLayout = AppModel.CreateBackgroundView(true);
            Children.Add(BackgroundLayout);
            // Flags All with bounds (0,0,1,1) make the background span the popup's full width and
            // height proportionally.
            AbsoluteLayout.SetLayoutFlags(BackgroundLayout, AbsoluteLayoutFlags.All);    // 絶対位置レイアウトにする
            AbsoluteLayout.SetLayoutBounds(BackgroundLayout, new Rectangle(0, 0, 1, 1));    // 範囲外タップ受信用の背景レイアウト

            var error_box = new DordarioShapeView
            {
                BackgroundColor = Color.FromRgb(237, 237, 237),
                BorderWidth = 0,
                Corner = new bool[] { true, true, false, false },
                CornerRadius = 4,
                Shape = DordarioShapeView.ShapeType.RoundRect
            };

            var lbl_close = new DordarioImageButton
            {
                AutomationId = "ATButton_Close",
                Padding = new Thickness(15, 9, 9, 15),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Source = "cmn_btn_close.png",
            };

            var error_lbl_msg = new DordarioLabel
            {
                AutomationId = "ATLabel_Text2",
                Margin = new Thickness(15, 0, 15, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                LineSpacingExtra = 3,
                TextColor = Color.FromRgb(51, 51, 51),
                Text = AppResources.activate_bluetooth_for_the_device,
            };

            var error_img_bluetooth = new DordarioImage()
            {
                Margin = new Thickness(0, 30, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Source = "cmn_figure_bluetooth.png"
            };

            // White lower frame placed directly under error_box, with Corner flags that are the
            // reverse of error_box's. Its height is 65 on iOS and 90 on Android.
            var mBottomBoxFrame = new DordarioShapeView
            {
                BackgroundColor = Color.FromRgb(255, 255, 255),
                BorderWidth = 0,
                Corner = new bool[] { false, false, true, true },
                CornerRadius = 4,
                Shape = DordarioShapeView.ShapeType.RoundRect
            };

            // If the platform is neither iOS nor Android, neither branch runs,
            // mBtnSettingBluetooth and mLblMessage stay null, and no bottom frame is added later.
            if (Device.OS == TargetPlatform.iOS)
            {
                mBtnSettingBluetooth = new DordarioImageButton()
                {
                    AutomationId = "ATButton_SettingBT",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,

                    Children =
                    {
                        new DordarioLabel
                        {
                            AutomationId = "ATLabel_SettingBT",
                            HeightRequest=65,
                            WidthRequest=250,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text=AppResources.make_bluetooth_settings,
                            TextColor=Color.FromRgb(1, 93, 165),
                            FontSize=14,
                        }
                    },
                };
            }
            else if (Device.OS == TargetPlatform.Android)
            {
                var lbl_msg = new DordarioLabel
                {
                    AutomationId = "ATLabel_Text3",
                    Margin = new Thickness(15, 0, 15, 0),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    LineSpacingExtra = 3,
                    TextColor = Color.FromRgb(51, 51, 51),
                    Text = AppResources.activate_bluetooth_from_the_setting,
                };
                mLblMessage = lbl_msg;

                // Reads left to right as settings label, arrow, Bluetooth icon, Bluetooth label;
                // Spacing is 0, so the gaps come only from each item's left margin.
                mBottomLayout = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0, 0, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                    {
                        new DordarioLabel
                        {
                            AutomationId = "ATLabel_Text4",
                            VerticalTextAlignment = TextAlignment.Center,
                            TextColor = Color.FromRgb(51, 51, 51),
                            FontSize = 12,
                            Text = AppResources.settings,
                        },
                        new DordarioImage()
                        {
                            Margin = new Thickness(10, 0, 0, 0),
                            Source = "cmn_icon_step_arrow.png",
                        },
                        new DordarioImage()
                        {
                            Margin = new Thickness(15, 0, 0, 0),
                            Source = "cmn_icon_bluetooth.png",
                        },
                        new DordarioLabel
                        {
                            AutomationId = "ATLabel_Text5",
                            Margin = new Thickness(10, 0, 0, 0),
                            VerticalTextAlignment = TextAlignment.Center,
                            TextColor = Color.FromRgb(51, 51, 51),
                            FontSize = 12,
                            Text = AppResources.bluetooth,
                        }
                    }
                };
            }

            mPopupLayout = new RelativeLayout();

            var dependency = DependencyService.Get<IDependencyUtils>();
            // The box is 250 wide, so x = parent width / 2 - 125 centers it. Device.OnPlatform
            // takes iOS, Android and WinPhone values, so y is 99 on iOS and 79 on Android. Height
            // is 280.
            mPopupLayout.Children.Add(error_box,
                Constraint.RelativeToParent(p => (p.Width / 2) - 125),
                Constraint.Constant((Device.OnPlatform<int>(20, 0, 0)) + 79),
                Constraint.Constant(250),
                Constraint.Constant(280));

            // Places a 44x44 button 6 below the box top, ending 6 inside its right edge: with the
            // box at X 50, the button X is 50 + 250 - 50 = 250, its right edge is 294, and the box
            // edge is 300.
            mPopupLayout.Children.Add(
                lbl_close,
                Constraint.RelativeToView(error_box, (relativeLayout, view) => view.X + view.Width - 50),
                Constraint.RelativeToView(error_box, (relativeLayout, view) => view.Y + 6),
                Constraint.Constant(44),
                Constraint.Constant(44)
            );

            // The height is obtained once, here, for width 250 and is then passed as a constant,
            // so the label does not resize if its text changes later.
            var msgHeight = dependency.GetHeight2(error_lbl_msg, 250);
            // Same X and width as the box; the top is 1.5 above the close button's bottom, so the
            // message slightly overlaps the button row.
            mPopupLayout.Children.Add(error_lbl_msg,
                Constraint.RelativeToView(error_box, (relativeLayout, view) => view.X),
                Constraint.RelativeToView(lbl_close, (relativeLayout, view) => view.Y + view.Height - 1.5),
                Constraint.RelativeToParent(p => 250),
                Constraint.Constant(msgHeight));

            // No size constraints, so the image keeps its own size; x = label X + 125 - 75, which
            // is box X + 50.
            mPopupLayout.Children.Add(
                error_img_bluetooth,
                Constraint.RelativeToView(error_lbl_msg, (relativeLayout, view) => view.X + (view.Width / 2) - 75),
                Constraint.RelativeToView(error_lbl_msg, (relativeLayout, view) => view.Y + view.Height - 1.5)
            );

            if (Device.OS == TargetPlatform.iOS)
            {
                // Starts exactly at the gray box's bottom edge, so the two boxes form one 345-high
                // card on iOS.
                mPopupLayout.Children.Add(
                    mBottomBoxFrame,
                    Constraint.RelativeToParent(p => (p.Width / 2) - 125),
                    Constraint.RelativeToView(error_box, (relativeLayout, view) => view.Y + view.Height),
                    Constraint.Constant(250),
                    Constraint.Constant(65)
                );

                // Width and height read mBottomBoxFrame's current size instead of the parent, so
                // the button covers the frame exactly.
                mPopupLayout.Children.Add(
                    mBtnSettingBluetooth,
                    Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => view.X),
                    Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => view.Y),
                    Constraint.RelativeToParent(p => mBottomBoxFrame.Width),
                    Constraint.RelativeToParent(p => mBottomBoxFrame.Height)
                );
            }
            else if (Device.OS == TargetPlatform.Android)
            {
                mPopupLayout.Children.Add(
                    mBottomBoxFrame,
                    Constraint.RelativeToParent(p => (p.Width / 2) - 125),
                    Constraint.RelativeToView(error_box, (relativeLayout, view) => view.Y + view.Height),
                    Constraint.Constant(250),
                    Constraint.Constant(90)
                );

                // Measured the same way as error_lbl_msg, at the card width of 250.
                var mLblMessageHeight = dependency.GetHeight2(mLblMessage, 250);

                // Top is frame Y + 15 - 1.5, which is 13.5 below the frame's top edge.
                mPopupLayout.Children.Add(mLblMessage,
                    Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => view.X),
                    Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => view.Y + 15 - 1.5),
                    Constraint.Constant(250),
                    Constraint.Constant(mLblMessageHeight));

                // Top is frame bottom - 35, which is frame Y + 55 for the 90-high Android frame;
                // with no height constraint, the row keeps its natural height.
                mPopupLayout.Children.Add(
                    mBottomLayout,
                    Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => view.X),
                    Constraint.RelativeToView(mBottomBoxFrame, (relativeLayout, view) => view.Y + view.Height - 15 - 20),
                    Constraint.Constant(250)
                );

            }

            // XProportional with X 0.5 centers the auto-sized card horizontally. Y 0 puts it at
            // the top, where error_box's y offset sets the gap.
            AbsoluteLayout.SetLayoutFlags(mPopupLayout, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(mPopupLayout, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Handlers are attached here because the controls are created in this call; the close
            // button always cancels.
            lbl_close.Clicked += DoCancel;
            lbl_close.IsVisible = true;

            if (Device.OS == TargetPlatform.iOS)
            {
                mBtnSettingBluetooth.Clicked += DoOK;
                mBtnSettingBluetooth.IsVisible = true;
            }

            // Added after the background so the card is drawn above it.
            Children.Add(mPopupLayout);
            ShowLayoutAnimation(mPopupLayout);
            // Raised only after the card is in Children and its fade-in has started.
            ExecShowOverlay();
        }

        void DoCancel(object sender, EventArgs e)
        {
            // FadeTo is not awaited, so ExecCancel and ExecHideOverlay run at once while the 100
            // ms fade is still in progress.
            HideLayoutAnimation(mPopupLayout);
            ExecCancel();
            ExecHideOverlay();
        }

        void DoOK(object sender, EventArgs e)
        {
            // Same order as DoCancel but reports success through ExecOk; it is wired only to the
            // iOS settings button.
            HideLayoutAnimation(mPopupLayout);
            ExecOk();
            ExecHideOverlay();
        }

        void ShowLayoutAnimation(View aLayout)
        {
            // aLayout is used only for the null check; the fade targets mPopupLayout, taking
            // opacity to 1 over 100 ms with linear easing.
            if (aLayout != null)
                mPopupLayout.FadeTo(1, 100, Easing.Linear);
        }

        void HideLayoutAnimation(View aLayout)
        {
            // Only fades opacity to 0; the card stays in Children.
            if (aLayout != null)
                mPopupLayout.FadeTo(0, 100, Easing.Linear);
        }

        public override bool SendBackButtonPressed()
        {
            // HW戻るボタン動作をキャンセルとする
            HideLayoutAnimation(mPopupLayout);
            ExecCancel();
            ExecHideOverlay();
            // The navigation stops the back press at the popup, whatever is returned.
            return false;
        }

        /// <summary>
        /// Public so other code can raise it too; does nothing when no handlers are attached, and
        /// passes this popup as the sender.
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
        /// Runs the base erase first, then OnHideOverlay, so the overlay is also hidden when the
        /// popup is erased without a button press.
        /// </summary>
        protected override void ExecErased()
        {
            base.ExecErased();
            ExecHideOverlay();
        }
    }

}
