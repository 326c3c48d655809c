/*
 * Builds the hand-adjustment screen for the QXMJ5 watch model on top of the shared
 * AdjustHandsetPage. A nine-entry table maps each hand index to its instruction text, hand type
 * and watch-view mode, and HandTupleAt supplies these entries to the base class. MakeDefaultView
 * assembles one AbsoluteLayout. The watch illustration, the guide overlay and the nine touch
 * buttons are placed around a single reference Y. The back/forward buttons, the description and
 * the send button are anchored to the bottom. Every control is kept in a field and wired to its
 * handlers, so its later visibility and behaviour are driven through those fields.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class AdjustHandsetPageQXMJ5 : AdjustHandsetPage
    {
        /// <summary>
        /// Returns the table entry directly, so valid indexes are 0 to 8 and any other index throws
        /// IndexOutOfRangeException. Index 0 is hand 1, since the trailing numbers on the rows
        /// count from 2 at index 1.
        /// </summary>
        protected override HandTuple HandTupleAt(int aIndex)
        {
            return mHandTable[aIndex];
        }

        /// <summary>
        /// Rows are in hand order, so reordering them changes which hand an index selects. Several
        /// hands share one instruction string and one mode: hands 2, 3, 4 and 6 all use
        /// hands_2_3_4_6 and AdjustHand_Execute_Hand2_3_4_6. Hands 1 and 5 share their text but use
        /// different modes.
        /// </summary>
        private readonly HandTuple[] mHandTable =
        {
            new HandTuple(AppResources.hands_1_5, HandType.Function1, WatchView.WatchMode.AdjustHand_Execute_Hand1),
            new HandTuple(AppResources.hands_2_3_4_6, HandType.HomeTimeSecond, WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6),   // 2
            new HandTuple(AppResources.hands_2_3_4_6, HandType.HomeTimeHour12, WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6),    // 3
            new HandTuple(AppResources.hands_2_3_4_6, HandType.HomeTimeMinute, WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6),    // 4
            new HandTuple(AppResources.hands_1_5, HandType.Datewheel, WatchView.WatchMode.AdjustHand_Execute_Hand5),              // 5
            new HandTuple(AppResources.hands_2_3_4_6, HandType.HomeTimeHour24, WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6), // 6
            new HandTuple(AppResources.hands_7_8_9, HandType.WorldTimeMinute, WatchView.WatchMode.AdjustHand_Execute_Hand7_8_9),    // 7
            new HandTuple(AppResources.hands_7_8_9, HandType.WorldTimeHour12, WatchView.WatchMode.AdjustHand_Execute_Hand7_8_9),    // 8
            new HandTuple(AppResources.hands_7_8_9, HandType.WorldTimeHour24, WatchView.WatchMode.AdjustHand_Execute_Hand7_8_9),    // 9
        };

        public AdjustHandsetPageQXMJ5()
        {
            StatusBarBackgroundVisible = true;
        }

        protected override AbsoluteLayout MakeDefaultView(double aReferenceY)
        {
            double DEFAULT_WIDTH = App.Model.Navigation.ContentsArea.Width;
            // Leaves a 15-unit margin on each side for the message and description labels, e.g. a
            // 375-wide content area gives 345.
            double viewWidth = DEFAULT_WIDTH - 15 - 15;  // 説明文の幅は横幅ギリギリに

            IDordarioTheme theme = App.Model.AppTheme();

            // Watchビュー
            mWatchView = WatchView.Create(
                WatchConstants.WatchModel.QXMJ5,
                WatchView.WatchMode.AdjustHand);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            // Subtracting half the body height centres the watch body vertically on aReferenceY,
            // and the XProportional flag with X 0.5 centres it horizontally.
            double watchY = aReferenceY - (mWatchView.BODY_HEIGHT / 2);
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, watchY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize)); 


            // Watchビュー上の矢印イメージボタン
            mGuideImage = new DordarioImage() { WidthRequest = 270, HeightRequest = 260, Source = "qx_mj5_zure_line" };
            AbsoluteLayout.SetLayoutFlags(mGuideImage, AbsoluteLayoutFlags.XProportional);
            // This is half of the 260-unit image height, so the guide overlay is centred on the
            // same reference point as the watch body.
            double imageY = aReferenceY - 130;
            AbsoluteLayout.SetLayoutBounds(mGuideImage, new Rectangle(0.5, imageY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Watchビューの上のボタン
            #region Touch1
            DordarioImageButton Touch1Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch1", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn1" };
            // All nine touch buttons are the same 42-unit square and differ only in automation id,
            // image and click handler.
            Touch1Btn.Clicked += Touch1Icon_Clicked;
            #endregion

            #region Touch2
            DordarioImageButton Touch2Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch2", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn2" };
            Touch2Btn.Clicked += Touch2Icon_Clicked;
            #endregion

            #region Touch3
            DordarioImageButton Touch3Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch3", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn3" };
            Touch3Btn.Clicked += Touch3Icon_Clicked;
            #endregion

            #region Touch4
            DordarioImageButton Touch4Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch4", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn4" };
            Touch4Btn.Clicked += Touch4Icon_Clicked;
            #endregion

            #region Touch5
            DordarioImageButton Touch5Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch5", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn5" };
            Touch5Btn.Clicked += Touch5Icon_Clicked;
            #endregion

            mTouchUpper = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 15, Children = { Touch1Btn, Touch2Btn, Touch3Btn, Touch4Btn, Touch5Btn } };
            AbsoluteLayout.SetLayoutFlags(mTouchUpper, AbsoluteLayoutFlags.XProportional);
            // The row's top sits 128 + 42 above the reference, so the bottom of its 42-unit
            // buttons is 128 above it. This mirrors the lower row, which starts 128 below.
            double touchUpperY = aReferenceY - 128 - 42;
            AbsoluteLayout.SetLayoutBounds(mTouchUpper, new Rectangle(0.5, touchUpperY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Watchビューの下のボタン
            #region Touch6
            DordarioImageButton Touch6Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch6", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn6" };
            Touch6Btn.Clicked += Touch6Icon_Clicked;
            #endregion

            #region Touch7
            DordarioImageButton Touch7Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch7", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn7" };
            Touch7Btn.Clicked += Touch7Icon_Clicked;
            #endregion

            #region Touch8
            DordarioImageButton Touch8Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch8", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn8" };
            Touch8Btn.Clicked += Touch8Icon_Clicked;
            #endregion

            #region Touch9
            DordarioImageButton Touch9Btn = new DordarioImageButton()
            { AutomationId = "ATButton_Touch9", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, Source = "cmn_zure_btn9" };
            Touch9Btn.Clicked += Touch9Icon_Clicked;
            #endregion

            mTouchLower = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 34, Children = { Touch6Btn, Touch7Btn, Touch8Btn, Touch9Btn } };
            AbsoluteLayout.SetLayoutFlags(mTouchLower, AbsoluteLayoutFlags.XProportional);
            double touchLowerY = aReferenceY + 128;
            AbsoluteLayout.SetLayoutBounds(mTouchLower, new Rectangle(0.5, touchLowerY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 戻りボタン，進みボタン
            #region Back
            mBackButton = new DordarioImageButton()
            { AutomationId = "ATButton_Back", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, ButtonClickDisablePeriod = 0 };
            // Press and release are handled separately. Down goes to a direction-specific handler,
            // while Clicked on both buttons goes to the shared BackForeButton_Up.
            mBackButton.Down += BackButton_Down;
            mBackButton.Clicked += BackForeButton_Up;
            #endregion

            #region Fore
            mForeButton = new DordarioImageButton()
            { AutomationId = "ATButton_Fore", VerticalOptions = LayoutOptions.Center, WidthRequest = 42, HeightRequest = 42, ButtonClickDisablePeriod = 0 };
            mForeButton.Down += ForeButton_Down;
            mForeButton.Clicked += BackForeButton_Up;
            #endregion

            // Starts hidden, like the description label and the send button, so at first only the
            // watch, guide, touch rows and message are shown.
            mBackFore = new RelativeLayout() { IsVisible = false };
            // hSpacing is the gap between the two buttons. Back's left edge is half the parent
            // width minus half the gap minus the button width, and fore's is half the width plus
            // half the gap. For example, width 375 and gap 190 put back at 50.5 and fore at 282.5.
            double hSpacing = mOblong ? 100 : 190;
            // 左に戻りボタン
            mBackFore.Children.Add(
                mBackButton,
                Constraint.RelativeToParent(parent => ((parent.Width / 2) - (hSpacing / 2) - mBackButton.WidthRequest)),
                Constraint.Constant(0),
                null, null);
            // 右に進みボタン
            mBackFore.Children.Add(
                mForeButton,
                Constraint.RelativeToParent(parent => ((parent.Width / 2) + (hSpacing / 2))),
                Constraint.Constant(0),
                null, null);
            AbsoluteLayout.SetLayoutFlags(mBackFore, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);

            // Height of the bottom band reserved for the back/forward buttons: 65 + 66 + 10 + 42 =
            // 183 normally, or 65 + 86 + 20 + 42 = 213 when mOblong is set.
            double verticalEmptySize = 65 /* ボタンのY位置 */
                + (mOblong ? 86 : 66) /* ボタン高さ */
                + (mOblong ? 20 : 10) /* ボタン下マージン */
                + 42;

            // With Y 1, proportional width 1 and an absolute height, the band is pinned to the
            // bottom edge and spans the whole layout width.
            AbsoluteLayout.SetLayoutBounds(mBackFore, new Rectangle(0.5, 1, 1, verticalEmptySize));

            // メッセージ
            mMessageLabel = new DordarioLabel() { AutomationId = "ATLabel_Message", FontSize = 12, LineSpacingExtra = 3, TextColor = theme.GetTextColor(DordarioLabel.ThemeKey), Text = AppResources.tap_the_illustration };
            AbsoluteLayout.SetLayoutFlags(mMessageLabel, AbsoluteLayoutFlags.None);
            // No proportional flags are set, so X 15, the Y offset and viewWidth are absolute
            // units, and the height follows the text.
            AbsoluteLayout.SetLayoutBounds(mMessageLabel, new Rectangle(15, mOblong ? 45 : 25, viewWidth, AbsoluteLayout.AutoSize));

            // 説明
            mDescriptionLabel = new DordarioLabel() { AutomationId = "ATLabel_Description", FontSize = 12, LineSpacingExtra = 3, TextColor = theme.GetTextColor(DordarioLabel.ThemeKey), Text = AppResources.after_using_the_button, IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(mDescriptionLabel, AbsoluteLayoutFlags.YProportional);
            // A proportional Y of 1 anchors the label to the bottom, with a fixed height of 151 or
            // 131 depending on mOblong.
            AbsoluteLayout.SetLayoutBounds(mDescriptionLabel, new Rectangle(15, 1, viewWidth, mOblong ? 151 : 131));

            // ウォッチに設定を送信する
            mSendButton = new DordarioButton()
            {
                AutomationId = "ATButton_Send",
                Style = SettingsStyle.SettingButtonStyle(),
                Spacing = 15,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Source = theme.GetImageString(AppTheme.IMAGE_SEND_WATCH),
                Text = AppResources.send_setting_to_watch,
                IsVisible = false,
            };
            mSendButton.Clicked += SendButton_Clicked;
            AbsoluteLayout.SetLayoutFlags(mSendButton, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            // Spans the full width and is anchored to the bottom, with its height taken from the
            // button's own size.
            AbsoluteLayout.SetLayoutBounds(mSendButton, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize));

            // Children added later are drawn on top. This order puts the guide image over the
            // watch view and the touch rows over both.
            var ret = new AbsoluteLayout();
            ret.Children.Add(mWatchView);
            ret.Children.Add(mGuideImage);
            ret.Children.Add(mTouchUpper);
            ret.Children.Add(mTouchLower);
            ret.Children.Add(mBackFore);
            ret.Children.Add(mMessageLabel);
            ret.Children.Add(mDescriptionLabel);
            ret.Children.Add(mSendButton);
            return ret;
        }
    }
}
