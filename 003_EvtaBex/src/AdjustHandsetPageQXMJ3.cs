/*
 * Builds the hand-alignment screen for the QXMJ3 watch model and tells the shared page logic which
 * hand each index refers to. The hand table maps an index to a label resource, a hand type and a
 * watch view mode, and the page logic reads it only through HandTupleAt. MakeDefaultView places
 * every control in one AbsoluteLayout around the vertical anchor aReferenceY: the watch picture, a
 * guide overlay, five numbered buttons above and five below, back and fore buttons, two labels and
 * a send button. It stores these controls in fields so that other page code can reach them later.
 * The back/fore strip, the description label and the send button start hidden.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

using EvtaBex.Resx;

using AppResources = EvtaBex.Resx.AppResources;

namespace EvtaBex
{
    /// <summary>
    /// アナログ調整
    /// </summary>
    class AdjustHandsetPageQXMJ3 : AdjustHandsetPage
    {
        //============================================================
        // HandTable
        //============================================================
        private readonly HandTuple[] mHandTable = new HandTuple[] {
                                                                    new HandTuple(AppResources.hands_1_5,HandType.Function1,WatchView.WatchMode.AdjustHand_Execute_Hand1),
                                                                    new HandTuple(AppResources.hands_2_3_4_7,HandType.HomeTimeHour24,WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_7),
                                                                    new HandTuple(AppResources.hands_2_3_4_7,HandType.HomeTimeMinute,WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_7),
                                                                    new HandTuple(AppResources.hands_2_3_4_7,HandType.HomeTimeHour12,WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_7),
                                                                    new HandTuple(AppResources.hands_1_5,HandType.Datewheel,WatchView.WatchMode.AdjustHand_Execute_Hand5),
                                                                    new HandTuple(AppResources.hands_6_8_9,HandType.WorldTimeHour24,WatchView.WatchMode.AdjustHand_Execute_Hand6_8_9),
                                                                    new HandTuple(AppResources.hands_2_3_4_7,HandType.HomeTimeSecond,WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_7),
                                                                    new HandTuple(AppResources.hands_6_8_9,HandType.WorldTimeHour12,WatchView.WatchMode.AdjustHand_Execute_Hand6_8_9),
                                                                    new HandTuple(AppResources.hands_6_8_9,HandType.WorldTimeMinute,WatchView.WatchMode.AdjustHand_Execute_Hand6_8_9),
                                                                    new HandTuple(string.Empty,HandType.FunctionDisc1,WatchView.WatchMode.AdjustHand_Execute_Hand10),
                                                                  };

        //============================================================
        // HandTupleAt
        //============================================================
        protected override HandTuple HandTupleAt(int aIndex)
        {
            // Returns the table entry directly, with no range check, so an index outside 0 to 9
            // throws IndexOutOfRangeException. Table order does not follow hand numbering. Index 1
            // is HomeTimeHour24 and index 6 is HomeTimeSecond, and indexes 1, 2, 3 and 6 share the
            // hands_2_3_4_7 label and mode. Reordering the entries therefore changes which hand
            // every index addresses.
            return mHandTable[aIndex];
        }

        /// <summary>
        /// Only turns on the status bar background; all layout work is done later in
        /// MakeDefaultView.
        /// </summary>
        public AdjustHandsetPageQXMJ3()
        {
            StatusBarBackgroundVisible = true;
        }

        protected override AbsoluteLayout MakeDefaultView(double aReferenceY)
        {
            // Message width is the content area minus a 15-point margin on each side, matching the
            // X offset of 15 given to both labels. For example, a 375-wide area gives 345.
            double lMessageWidth = App.Model.Navigation.ContentsArea.Width - 15 - 15;
            var lTheme = App.Model.AppTheme();

            /// ウォッチビュー作成
            mWatchView = WatchView.Create(SyraZo.WatchConstants.WatchModel.QXMJ3, WatchView.WatchMode.AdjustHand);
            // With XProportional, the X value of 0.5 centres the view horizontally, while Y stays
            // an absolute coordinate.
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            // Puts the top of the watch body half its height above aReferenceY, so the body is
            // centred on the anchor. For example, a BODY_HEIGHT of 300 with an anchor at 400 gives
            // a top of 250.
            double lWatchY = aReferenceY - mWatchView.BODY_HEIGHT/2.0;
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, lWatchY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            /// 図形パネル作成
            mGuideImage = new DordarioImage
            {
                WidthRequest = 270,
                HeightRequest = 260,
                Source = "qx_mj3_zure_line",
            };
            AbsoluteLayout.SetLayoutFlags(mGuideImage, AbsoluteLayoutFlags.XProportional);
            // The image is 260 high and its top sits 130 above the anchor, so it is centred on
            // aReferenceY like the watch body and overlays it.
            double lGuideImageY = aReferenceY - 130;
            AbsoluteLayout.SetLayoutBounds(mGuideImage, new Rectangle(0.5, lGuideImageY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            /// 上から五つのボタン、下から五つのボタン作成
            var lTouch1Icon = new DordarioImageButton
                                                {
                                                    AutomationId = "ATButton_Touch1",
                                                    VerticalOptions = LayoutOptions.Center,
                                                    WidthRequest = 42,
                                                    HeightRequest = 42,
                                                    Source = "cmn_zure_btn1",
                                                };
            // Each numbered button is wired to its own handler (button N to TouchNIcon_Clicked),
            // so moving a button between rows keeps its action.
            lTouch1Icon.Clicked += Touch1Icon_Clicked;
            var lTouch2Icon = new DordarioImageButton
                                                {
                                                    AutomationId = "ATButton_Touch2",
                                                    VerticalOptions = LayoutOptions.Center,
                                                    WidthRequest = 42,
                                                    HeightRequest = 42,
                                                    Source = "cmn_zure_btn2",
                                                };
            lTouch2Icon.Clicked += Touch2Icon_Clicked;
            var lTouch3Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch3",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn3",
            };
            lTouch3Icon.Clicked += Touch3Icon_Clicked;
            var lTouch4Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch4",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn4",
            };
            lTouch4Icon.Clicked += Touch4Icon_Clicked;
            var lTouch5Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch5",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn5",
            };
            lTouch5Icon.Clicked += Touch5Icon_Clicked;
            // Five 42-wide buttons with four 15-wide gaps give a row 270 wide, the same width as
            // the guide image, so the centred rows line up with its edges.
            mTouchUpper = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 15,
                            Children =
                                        {
                                            lTouch1Icon,
                                            lTouch2Icon,
                                            lTouch3Icon,
                                            lTouch4Icon,
                                            lTouch5Icon,
                                        }
                        };
            AbsoluteLayout.SetLayoutFlags(mTouchUpper, AbsoluteLayoutFlags.XProportional);
            // The upper row is 42 high and its top is placed 170 above the anchor, so its bottom
            // edge lands at anchor minus 128. That is just inside the guide image top at anchor
            // minus 130.
            double lTouchUpperY = aReferenceY - 128 - 42;
            AbsoluteLayout.SetLayoutBounds(mTouchUpper, new Rectangle(0.5, lTouchUpperY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            var lTouch6Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch6",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn6",
            };
            lTouch6Icon.Clicked += Touch6Icon_Clicked;
            var lTouch7Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch7",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn7",
            };
            lTouch7Icon.Clicked += Touch7Icon_Clicked;
            var lTouch8Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch8",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn8",
            };
            lTouch8Icon.Clicked += Touch8Icon_Clicked;
            var lTouch9Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch9",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn9",
            };
            lTouch9Icon.Clicked += Touch9Icon_Clicked;
            var lTouch10Icon = new DordarioImageButton
            {
                AutomationId = "ATButton_Touch10",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn10",
            };
            lTouch10Icon.Clicked += Touch10Icon_Clicked;
            mTouchLower = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15,
                Children =
                            {
                                lTouch6Icon,
                                lTouch7Icon,
                                lTouch8Icon,
                                lTouch9Icon,
                                lTouch10Icon,
                            }
            };
            AbsoluteLayout.SetLayoutFlags(mTouchLower, AbsoluteLayoutFlags.XProportional);
            // The lower row mirrors the upper one: its top is 128 below the anchor, just inside
            // the guide image bottom at anchor plus 130.
            double lTouchLowerY = aReferenceY + 128;
            AbsoluteLayout.SetLayoutBounds(mTouchLower, new Rectangle(0.5, lTouchLowerY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            /// back ,fore ボタン
            mBackButton = new DordarioImageButton
            {
                AutomationId = "ATButton_Back",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                ButtonClickDisablePeriod = 0,
            };
            // Pressing down and releasing are handled separately: Down goes to a button-specific
            // handler. Both buttons send their release (Clicked) to the shared BackForeButton_Up,
            // which therefore serves either direction.
            mBackButton.Down += BackButton_Down;
            mBackButton.Clicked += BackForeButton_Up;
            mForeButton = new DordarioImageButton
            {
                AutomationId = "ATButton_Fore",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                ButtonClickDisablePeriod = 0,
            };
            mForeButton.Down += ForeButton_Down;
            mForeButton.Clicked += BackForeButton_Up;

            // The back/fore strip starts hidden and is never shown in this method, so other page
            // code must reveal it.
            mBackFore = new RelativeLayout
            {
                IsVisible = false,
            };
            // Horizontal gap between the back and fore buttons: 100 when mOblong is set, otherwise
            // 190.
            double lSpacingWidth = this.mOblong ? 100.0 : 190.0;
            mBackFore.Children.Add(mBackButton,
                                                xConstraint: Constraint.RelativeToParent((parent) =>
                                                {
                                                    // Places the back button so that its right edge is
                                                    // half the gap left of the parent centre. For
                                                    // example, a parent 375 wide with a gap of 190 gives
                                                    // x = 187.5 - 95 - 42 = 50.5.
                                                    return (parent.Width / 2) - (lSpacingWidth / 2) - this.mBackButton.WidthRequest;
                                                }),
                                                yConstraint: Constraint.Constant(0),
                                                widthConstraint: null,
                                                heightConstraint: null);
            mBackFore.Children.Add(mForeButton,
                                                xConstraint:Constraint.RelativeToParent((parent) =>
                                                {
                                                    // The fore button starts half the gap right of the
                                                    // centre. With the same numbers this is 187.5 + 95 =
                                                    // 282.5, so the two buttons sit symmetrically around
                                                    // the centre.
                                                    return (parent.Width / 2) + (lSpacingWidth / 2);
                                                }),
                                                yConstraint: Constraint.Constant(0),
                                                widthConstraint: null,
                                                heightConstraint: null);
            // Proportional position (0.5, 1.0) with proportional width 1.0 anchors the strip to
            // the bottom edge at full width, while its height stays absolute.
            AbsoluteLayout.SetLayoutFlags(mBackFore, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);
            // Strip height is 65 + 86 + 20 + 42 = 213 when mOblong is set, otherwise 65 + 66 + 10
            // + 42 = 183. Both buttons sit at Y 0, so they occupy the top of this bottom-anchored
            // strip.
            double lBtNextHeight = 65 + (this.mOblong ? 86.0 : 66.0) + (this.mOblong ? 20 : 10) + 42;
            AbsoluteLayout.SetLayoutBounds(mBackFore, new Rectangle(0.5, 1.0, 1.0, lBtNextHeight));


            /// 説明ラベル
            mMessageLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Message",
                FontSize = 12,
                LineSpacingExtra = 3,
                TextColor = lTheme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.tap_the_illustration,
            };
            AbsoluteLayout.SetLayoutFlags(mMessageLabel, AbsoluteLayoutFlags.None);
            // Absolute placement: 15 from the left and 45 (oblong) or 25 from the top, with the
            // width computed above and an automatic height.
            AbsoluteLayout.SetLayoutBounds(mMessageLabel, new Rectangle(15, mOblong ? 45 : 25, lMessageWidth, AbsoluteLayout.AutoSize));

            /// 説明ラベル
            mDescriptionLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Description",
                FontSize = 12,
                LineSpacingExtra = 3,
                TextColor = lTheme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.after_using_the_button,
                IsVisible = false,
            };
            AbsoluteLayout.SetLayoutFlags(mDescriptionLabel, AbsoluteLayoutFlags.YProportional);
            // With YProportional, a Y of 1.0 pins the label to the bottom, using an absolute
            // height of 151 (oblong) or 131. X stays an absolute 15.
            AbsoluteLayout.SetLayoutBounds(mDescriptionLabel, new Rectangle(15, 1.0, lMessageWidth, mOblong ? 151 : 131));

            /// 時計に設定を送信する。ボタン
            mSendButton = new DordarioButton
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                Spacing = 15,
                BackgroundColor = lTheme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14,
                TextColor = lTheme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Source = lTheme.GetImageString(AppTheme.IMAGE_SEND_WATCH),
                Text = AppResources.send_setting_to_watch,
                IsVisible = false,
            };
            // The send action fires through SendButton_Clicked. The button starts hidden, like the
            // description label it shares the bottom area with.
            mSendButton.Clicked += SendButton_Clicked;
            AbsoluteLayout.SetLayoutFlags(mSendButton, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);
            // Pinned to the bottom edge at full width, with an automatic height.
            AbsoluteLayout.SetLayoutBounds(mSendButton, new Rectangle(0, 1.0, 1.0, AbsoluteLayout.AutoSize));

            // Child order sets drawing order: later children draw on top. The guide image
            // therefore overlays the watch view, and the labels and send button draw above
            // everything before them.
            return new AbsoluteLayout
                            {
                                Children =
                                            {
                                                mWatchView,
                                                mGuideImage,
                                                mTouchUpper,
                                                mTouchLower,
                                                mBackFore,
                                                mMessageLabel,
                                                mDescriptionLabel,
                                                mSendButton,
                                            }
                            };
        }

    }
}
