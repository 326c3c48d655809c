/*
 * Shows a modal, dimmed overlay where the user picks one of two clock-hand positions, each shown
 * as an image row, and reports the choice through OnFinished as a FinishCode. Show attaches the
 * overlay to a parent layout, clears the radio selection and disables the OK button. Picking a row
 * re-enables OK through RadioGroup_OnSelected, and OK maps the selected index to AM or PM through
 * mFinishCodes. A cancel raises OnFinished with Cancel, or hides the overlay directly when no
 * handler is attached or one is already running. Hide unhooks the events and releases the child
 * controls, so Show cannot run on the same instance afterward.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class SelectMeridiemOverlay : AbsoluteLayout, IDordarioOverlay
    {
        #region コンストラクタ

        public SelectMeridiemOverlay()
        {

            // Enabled colors come from the app theme's send-to-watch entries, while disabled
            // colors are fixed, so OK looks inactive until a row is picked.
            IDordarioTheme theme = App.Model.AppTheme();

            // OKボタンのスタイルを定義する
            TEXT_DISABLED = Color.FromHex("#96A1B3");
            TEXT_ENABLED = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH);
            BACK_DISABLED = Color.FromHex("#576C8B");
            BACK_ENABLED = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH);

            // A 70% black backdrop covers the whole parent through a proportional 1 × 1 size, and
            // it stays hidden until Show.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.7);
            IsVisible = false;


            SetLayoutFlags(this, AbsoluteLayoutFlags.SizeProportional);
            SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));

            mDescription = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                HeightRequest = 49.5,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(15, 0),
                FontSize = 12,
                MinimumFontSize = 10,
                MaxLines = 3,
                LineSpacingExtra = 3,
                Text = Resx.AppResources.select_which_position_the_24_hour
            };
            SetLayoutFlags(mDescription, AbsoluteLayoutFlags.WidthProportional);
            // The description spans the popup width at a fixed height of 49.5 with bottom-aligned
            // text, so up to three lines sit just above the radio rows.
            SetLayoutBounds(mDescription, new Rectangle(0, 0, 1, 49.5));

            mRadioGroup = new DordarioRadioGroupContainer
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            mRadioGroup.OnSelected += RadioGroup_OnSelected;
            SetLayoutFlags(mRadioGroup, AbsoluteLayoutFlags.WidthProportional);
            // The radio group starts at y 72.5 and sizes itself: three 1-high separators plus two
            // 100-high rows make 203, ending at 275.5, above the 65-high OK button pinned to the
            // bottom.
            SetLayoutBounds(mRadioGroup, new Rectangle(0, 72.5, 1, AutoSize));

            DordarioSeparator separator1 = new DordarioSeparator { HeightRequest = 1 };
            SwitchingButton nowButton = new SwitchingButton
            {
                AutomationId = "ATRadio_AM",
                TextAutomationId = "ATLabel_AM",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RadioGroup = mRadioGroup,
                Source = "qx_mj8_zure_am",
                Text = Resx.AppResources.handset_2_oclock_position
            };
            DordarioSeparator separator2 = new DordarioSeparator { HeightRequest = 1 };
            SwitchingButton specifyButton = new SwitchingButton
            {
                AutomationId = "ATRadio_PM",
                TextAutomationId = "ATLabel_PM",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RadioGroup = mRadioGroup,
                Source = "qx_mj8_zure_pm",
                Text = Resx.AppResources.handset_14_oclock_position
            };
            DordarioSeparator separator3 = new DordarioSeparator { HeightRequest = 1 };
            // Each child added here gets the finish code at the same position in mFinishCodes, so
            // slot 1 holds AM, slot 3 holds PM and the separator slots hold Cancel; changing the
            // child order means changing the array in step.
            mRadioGroup.Children.Add(separator1);
            mFinishCodes[0] = MeridiemFinishEventArg.FinishCode.Cancel;
            mRadioGroup.Children.Add(nowButton);
            mFinishCodes[1] = MeridiemFinishEventArg.FinishCode.AM;
            mRadioGroup.Children.Add(separator2);
            mFinishCodes[2] = MeridiemFinishEventArg.FinishCode.Cancel;
            mRadioGroup.Children.Add(specifyButton);
            mFinishCodes[3] = MeridiemFinishEventArg.FinishCode.PM;
            mRadioGroup.Children.Add(separator3);
            mFinishCodes[4] = MeridiemFinishEventArg.FinishCode.Cancel;

            mOkButton = new SimpleButton4Overlay
            {
                AutomationId = "ATButton_OK",
                TextAutomationId = "ATLabel_OK",
                HeightRequest = 65,
                FontSize = 14,
                Text = Resx.AppResources.handset_set,
                TextColor = TEXT_DISABLED,
                BackgroundColor = BACK_DISABLED
            };
            mOkButton.Clicked += OkButton_Clicked;
            // A proportional Y of 1 pins the button to the popup's bottom edge at full width.
            SetLayoutFlags(mOkButton, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            SetLayoutBounds(mOkButton, new Rectangle(0, 1, 1, 65));

            // Added last among the popup children, this 1-wide box is drawn over the others and
            // frames the whole popup.
            mBorderLine = new DordarioShapeView
            {
                Shape = DordarioShapeView.ShapeType.BOX,
                BorderWidth = 1,
                Color = theme.GetBackgroundColor(DordarioSeparator.ThemeKey)
            };
            SetLayoutFlags(mBorderLine, AbsoluteLayoutFlags.SizeProportional);
            SetLayoutBounds(mBorderLine, new Rectangle(0, 0, 1, 1));


            // The popup has a fixed 270 × 363.5 size and 1 of padding, and a proportional position
            // of 0.5, 0.5 centers it in the backdrop.
            mPopupLayout = new AbsoluteLayout
            {
                WidthRequest = 270,
                HeightRequest = 363.5,
                BackgroundColor = Color.FromHex("#17437E"),
                Padding = new Thickness(1)
            };
            mPopupLayout.Children.Add(mDescription);
            mPopupLayout.Children.Add(mRadioGroup);
            mPopupLayout.Children.Add(mOkButton);
            mPopupLayout.Children.Add(mBorderLine);

            SetLayoutFlags(mPopupLayout, AbsoluteLayoutFlags.PositionProportional);
            SetLayoutBounds(mPopupLayout, new Rectangle(0.5, 0.5, AutoSize, AutoSize));

            Children.Add(mPopupLayout);
        }

        #endregion

        #region 内部クラス

        /// <summary>
        /// One selectable row: a 122 × 100 image on the left, a label 92 wide at full row height
        /// starting 12 to the image's right, and a check image centered at the right edge that uses
        /// cmn_cell_check as its checked source.
        /// </summary>
        private class SwitchingButton : DordarioCheckboxContainer
        {
            internal string Source
            {
                set
                {
                    mImage.Source = value;
                }
            }

            internal string Text
            {
                get
                {
                    return mLabel.Text;
                }
                set
                {
                    mLabel.Text = value;
                }
            }

            internal string TextAutomationId
			{
				get
				{
                    return mLabel.AutomationId;
				}
                set
                {
                    mLabel.AutomationId = value;
                }
			}

            private const double IMAGE_WIDTH = 122;
            private const double IMAGE_HEIGHT = 100;

            private DordarioImage mImage;
            private DordarioLabel mLabel;
            private DordarioImage mCheck;

            public SwitchingButton()
            {
                mImage = new DordarioImage();
                SetLayoutFlags(mImage, AbsoluteLayoutFlags.None);
                SetLayoutBounds(mImage, new Rectangle(0, 0, IMAGE_WIDTH, IMAGE_HEIGHT));

                mLabel = new DordarioLabel
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 14,
                    MinimumFontSize = 10,
                    MaxLines = 3,
                    LineSpacingExtra = 4
                };
                SetLayoutFlags(mLabel, AbsoluteLayoutFlags.HeightProportional);
                SetLayoutBounds(mLabel, new Rectangle(IMAGE_WIDTH + 12, 0, 92, 1));

                mCheck = new DordarioImage
                {
                    WidthRequest = 15,
                    HeightRequest = 12,
                    Margin = new Thickness(15)
                };
                SetLayoutFlags(mCheck, AbsoluteLayoutFlags.PositionProportional);
                SetLayoutBounds(mCheck, new Rectangle(1, 0.5, AutoSize, AutoSize));

                HeightRequest = IMAGE_HEIGHT;
                StateMode = CheckBoxMode.DUAL_STATE_MODE;
                CheckboxImage = mCheck;
                CheckedSource = "cmn_cell_check";

                Children.Add(mImage);
                Children.Add(mLabel);
                Children.Add(mCheck);
            }
        }

        #endregion

        #region 開始/終了/例外

        void IDordarioOverlay.Show(DordarioNavigationPage aNavigation, AbsoluteLayout aParent)
        {
            // Resetting the flag lets OnCancel start from a known state on each showing; the
            // parent is kept so Hide can detach from it.
            mInvokingHandler = false;
            mNavigation = aNavigation;
            mParent = aParent;

            mParent?.Children.Add(this);

            // 初期値を設定
            mRadioGroup.InitRadioButton(-1);
            mOkButton.IsEnabled = false;
            IsVisible = true;
        }

        /// <summary>
        /// After this runs, mRadioGroup and mOkButton are null, so Show and the event handlers must
        /// not run again on this instance.
        /// </summary>
        private void Hide()
        {
            Log.Debug("", "SelectMeridiemOverlay.Hide()");
            IsVisible = false;
            mParent?.Children.Remove(this);
            if (mRadioGroup != null)
            {
                mRadioGroup.OnSelected -= RadioGroup_OnSelected;
                mRadioGroup = null;
            }
            if (mOkButton != null)
            {
                mOkButton.Clicked -= OkButton_Clicked;
                mOkButton = null;
            }
            mDescription = null;
            mBorderLine = null;
            mPopupLayout = null;
            mParent = null;
            mNavigation = null;
        }

        void IDordarioOverlay.OnCancel()
        {
            Log.Debug("", "SelectMeridiemOverlay.OnCancel()");

            // With a handler attached, the handler decides what happens next; mInvokingHandler
            // makes a cancel that arrives while that handler is still running fall through to Hide
            // instead of raising OnFinished again.
            if (OnFinished != null && !mInvokingHandler)
            {
                mInvokingHandler = true;
                OnFinished(this, new MeridiemFinishEventArg(MeridiemFinishEventArg.FinishCode.Cancel));
                mInvokingHandler = false;
            }
            else
            {
                Hide();
            }
        }

        bool IDordarioOverlay.SendBackButtonPressed()
        {
            Log.Debug("", "SelectMeridiemOverlay.SendBackButtonPressed()");
            // Always false; the overlay does no back-button handling of its own.
            return false;
        }

        bool IDordarioOverlay.IsCancelAtPop()
        {
            Log.Debug("", "SelectMeridiemOverlay.IsCancelAtPop()");
            // Always true, whatever the current selection is.
            return true;
        }
        #endregion

        #region イベント

        private void RadioGroup_OnSelected(Object aSource, EventArgs aArg)
        {
            // An index below 0 means nothing is selected, which puts OK back into its disabled
            // colors.
            var index = mRadioGroup.SelectRadioIndex;
            if (index < 0)
            {
                mOkButton.TextColor = TEXT_DISABLED;
                mOkButton.BackgroundColor = BACK_DISABLED;
                mOkButton.IsEnabled = false;
            }
            else
            {
                mOkButton.TextColor = TEXT_ENABLED;
                mOkButton.BackgroundColor = BACK_ENABLED;
                mOkButton.IsEnabled = true;
            }
        }

        private void OkButton_Clicked(Object sender, EventArgs e)
        {
            // OK disables itself before raising the event, so further taps are ignored until a new
            // selection enables it again.
            mOkButton.TextColor = TEXT_DISABLED;
            mOkButton.BackgroundColor = BACK_DISABLED;
            mOkButton.IsEnabled = false;

            if (OnFinished != null)
            {
                MeridiemFinishEventArg arg;
                var index = mRadioGroup.SelectRadioIndex;
                // With no selection the result is Cancel; otherwise the index picks the code, so 3
                // gives PM. Nothing here hides the overlay.
                if (index < 0)
                {
                    arg = new MeridiemFinishEventArg(MeridiemFinishEventArg.FinishCode.Cancel);
                }
                else
                {
                    arg = new MeridiemFinishEventArg(mFinishCodes[index]);
                }
                OnFinished(this, arg);
            }
        }

        #endregion

        #region プロパティ

        internal event EventHandler<MeridiemFinishEventArg> OnFinished;

        #endregion

        #region 変数
        private readonly Color TEXT_DISABLED;
        private readonly Color TEXT_ENABLED;
        private readonly Color BACK_DISABLED;
        private readonly Color BACK_ENABLED;

        private DordarioNavigationPage mNavigation;
        private AbsoluteLayout mParent;

        private Layout<View> mPopupLayout;
        private DordarioShapeView mBorderLine;
        private DordarioLabel mDescription;
        private DordarioRadioGroupContainer mRadioGroup;
        private SimpleButton4Overlay mOkButton;

        /// <summary>
        /// Holds one finish code for each of the five radio group children, filled in the
        /// constructor.
        /// </summary>
        private readonly MeridiemFinishEventArg.FinishCode[] mFinishCodes = new MeridiemFinishEventArg.FinishCode[5];

        /// <summary>
        /// True only while OnCancel is inside its OnFinished call.
        /// </summary>
        private Boolean mInvokingHandler;

        #endregion
    }

    internal class MeridiemFinishEventArg : EventArgs
    {
        internal enum FinishCode
        {
            Cancel,
            AM,
            PM
        }

        /// <summary>
        /// Read by OnFinished handlers: AM or PM comes from OK, and Cancel comes from OK without a
        /// selection or from OnCancel.
        /// </summary>
        internal FinishCode Result;

        public MeridiemFinishEventArg(FinishCode aResult)
        {
            Result = aResult;
        }
    }
}
