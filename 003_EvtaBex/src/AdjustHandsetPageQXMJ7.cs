/*
 * Builds the hand-adjustment screen for the QXMJ7 watch model on top of AdjustHandsetPage. A fixed
 * four-entry hand table is exposed through the HandTupleAt override. MakeDefaultView assembles an
 * AbsoluteLayout around a vertical reference Y. The watch, the guide overlay and the row of touch
 * buttons are placed relative to that Y, while the back/forward strip, the description label and
 * the send button are anchored to the bottom. Several controls start hidden and are kept in fields
 * rather than locals, so other members can reach them and handle their events after the layout is
 * built.
 */
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class AdjustHandsetPageQXMJ7 : AdjustHandsetPage
    {
        /// <summary>
        /// Returns the entry by direct array indexing, so valid indexes are 0 to 3. Any other index
        /// throws IndexOutOfRangeException rather than returning null.
        /// </summary>
        protected override HandTuple HandTupleAt(int aIndex)
        {
            return mHandTable[aIndex];
        }

        /// <summary>
        /// Entries 0 to 2 share one label and one execution watch mode and differ only in HandType.
        /// Entry 3 has its own watch mode and an empty label. The index order here is the order
        /// HandTupleAt exposes.
        /// </summary>
        private readonly HandTuple[] mHandTable = new HandTuple[]
        {
            new HandTuple(Resx.AppResources.hands_1_2_3, HandType.HomeTimeHour12, WatchView.WatchMode.AdjustHand_Execute_Hand1_2_3),
            new HandTuple(Resx.AppResources.hands_1_2_3, HandType.HomeTimeMinute, WatchView.WatchMode.AdjustHand_Execute_Hand1_2_3),
            new HandTuple(Resx.AppResources.hands_1_2_3, HandType.HomeTimeSecond, WatchView.WatchMode.AdjustHand_Execute_Hand1_2_3),
            new HandTuple("",                            HandType.Datewheel, WatchView.WatchMode.AdjustHand_Execute_Hand4),
        };

        public AdjustHandsetPageQXMJ7() : base ()
        {
            // Turns on the status bar background as soon as the page is constructed.
            StatusBarBackgroundVisible = true;
        }

        protected override AbsoluteLayout MakeDefaultView(double aReferenceY)
        {
            // Leaves a 15-unit margin on each side of the content area; both labels below start at
            // x = 15 and use this width.
            double aTextWidth = App.Model.Navigation.ContentsArea.Width - 15 - 15;
            var aTheme = App.Model.AppTheme();

            // 時計
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ7, WatchView.WatchMode.AdjustHand);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            // Subtracting half the body height puts the watch body's vertical center on
            // aReferenceY. The proportional X of .5 centers it horizontally.
            var aWatchMarginTop = aReferenceY - mWatchView.BODY_HEIGHT / 2;
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(.5, aWatchMarginTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            //　時計へ重ねて表示する「図の赤線」画像
            mGuideImage = new DordarioImage()
            {
                WidthRequest = 270,
                HeightRequest = 260,
                Source       = "qx_mj7_zure_line",
            };
            AbsoluteLayout.SetLayoutFlags(mGuideImage, AbsoluteLayoutFlags.XProportional);
            // The overlay is 260 high, so a top of aReferenceY - 130 centers it vertically on the
            // same reference as the watch body.
            var aGuildImageY = aReferenceY - 130;
            AbsoluteLayout.SetLayoutBounds(mGuideImage, new Rectangle(.5, aGuildImageY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // ずれ補正ボタン
            // 上部（単針時は時 => 上部秒へボタン配置。３針以上時は時、分、秒、１位ラウンド）
            var aTouch1Icon = new DordarioImageButton()
            {
                AutomationId = "ATButton_Touch1",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest    = 42,
                HeightRequest   = 42,
                Source          = "cmn_zure_btn1"
            };
            aTouch1Icon.Clicked += Touch1Icon_Clicked;
            var aTouch2Icon = new DordarioImageButton()
            {
                AutomationId = "ATButton_Touch2",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest    = 42,
                HeightRequest   = 42,
                Source          = "cmn_zure_btn2"
                
            };
            aTouch2Icon.Clicked += Touch2Icon_Clicked;
            var aTouch3Icon = new DordarioImageButton()
            {
                AutomationId = "ATButton_Touch3",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest    = 42,
                HeightRequest   = 42,
                Source          = "cmn_zure_btn3"
            };
            aTouch3Icon.Clicked += Touch3Icon_Clicked;
            var aTouch4Icon = new DordarioImageButton()
            {
                AutomationId = "ATButton_Touch4",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest    = 42,
                HeightRequest   = 42,
                Source          = "cmn_zure_btn4"
            };
            aTouch4Icon.Clicked += Touch4Icon_Clicked;
            // Four 42-wide buttons with spacing 34 make a row 4 × 42 + 3 × 34 = 270 wide. That
            // matches the guide overlay's width, so the row and the overlay line up when both are
            // centered.
            mTouchUpper = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing     = 34,
                Children    =
                {
                    aTouch1Icon,
                    aTouch2Icon,
                    aTouch3Icon,
                    aTouch4Icon
                }
            };
            AbsoluteLayout.SetLayoutFlags(mTouchUpper, AbsoluteLayoutFlags.XProportional);
            // The row's top is 128 + 42 above the reference, so its 42-high buttons end exactly
            // 128 above aReferenceY.
            var aTouchButtonsMarginTop = aReferenceY - 128 - 42;
            AbsoluteLayout.SetLayoutBounds(mTouchUpper, new Rectangle(.5, aTouchButtonsMarginTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            // 下部（２位ラウンド高速スクロールボタン
            mTouchLower = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children    =
                {
                }
            };
            AbsoluteLayout.SetLayoutFlags(mTouchLower, AbsoluteLayoutFlags.XProportional);
            // The lower row mirrors the upper one by starting 128 below the reference. It is built
            // with no buttons in it.
            var aTouchButtonsMarginTop2 = aReferenceY + 128;
            AbsoluteLayout.SetLayoutBounds(mTouchLower, new Rectangle(.5, aTouchButtonsMarginTop2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            //「戻す・進む」ボタン画像
            mBackButton = new DordarioImageButton()
            {
                AutomationId       = "ATButton_Back",
                VerticalOptions    = LayoutOptions.Center,
                WidthRequest       = 42,
                HeightRequest      = 42,
                ButtonClickDisablePeriod = 0,    // 押下ボタン連打できるように設定値ゼロを指定
            };
            // Press and release arrive as separate events, Down and Clicked. Both buttons share
            // the same release handler, BackForeButton_Up.
            mBackButton.Down += BackButton_Down;
            mBackButton.Clicked += BackForeButton_Up;
            mForeButton = new DordarioImageButton()
            {
                AutomationId       = "ATButton_Fore",
                VerticalOptions    = LayoutOptions.Center,
                WidthRequest       = 42,
                HeightRequest      = 42,
                ButtonClickDisablePeriod = 0,    // 押下ボタン連打できるように設定値ゼロを指定
            };
            mForeButton.Down += ForeButton_Down;
            mForeButton.Clicked += BackForeButton_Up;

            //「戻す・進む」ボタンレイアウト
            mBackFore = new RelativeLayout()
            {
                IsVisible = false,
            };
            // Sets the horizontal gap between the two buttons: 100 on oblong layouts, 190
            // otherwise.
            var aBackForeHorzSpace = (mOblong) ? 100.0 : 190;
            // The back button's right edge sits gap/2 left of the parent's center, and the forward
            // button's left edge sits gap/2 right of it. For example, with a parent 375 wide and a
            // gap of 190, back is at x = 187.5 - 95 - 42 = 50.5 and forward is at 282.5.
            mBackFore.Children.Add(mBackButton, Constraint.RelativeToParent(parent => parent.Width / 2 - aBackForeHorzSpace / 2 - mBackButton.WidthRequest), Constraint.Constant(0));
            mBackFore.Children.Add(mForeButton, Constraint.RelativeToParent(parent => parent.Width / 2 + aBackForeHorzSpace / 2), Constraint.Constant(0));
            AbsoluteLayout.SetLayoutFlags(mBackFore, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            // The strip height is the sum of fixed vertical pieces: 65 + 86 + 20 + 42 = 213 when
            // oblong, and 65 + 66 + 10 + 42 = 183 otherwise.
            var aBackForeY = (65.0 + (mOblong ? 86 : 66) + (mOblong ? 20 : 10) + 42);
            // With X, Y and width proportional, the strip spans the full width and its bottom
            // touches the layout's bottom. Its buttons sit at Y 0 inside it, so they appear at the
            // top of this bottom-anchored strip.
            AbsoluteLayout.SetLayoutBounds(mBackFore, new Rectangle(.5, 1, 1, aBackForeY));

            // １行案内ラベル
            mMessageLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Message",
                FontSize     = 12,
                LineSpacingExtra = 3,
                TextColor    = aTheme.GetTextColor(DordarioLabel.ThemeKey),
                Text         = Resx.AppResources.tap_the_illustration,
            };
            AbsoluteLayout.SetLayoutFlags(mMessageLabel, AbsoluteLayoutFlags.None);
            // With no flags, x, y and width are all absolute: 15 in from the left, and 45 (oblong)
            // or 25 from the top.
            AbsoluteLayout.SetLayoutBounds(mMessageLabel, new Rectangle(15, mOblong ? 45 : 25, aTextWidth, AbsoluteLayout.AutoSize));

            // ２行案内ラベル
            mDescriptionLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Description",
                FontSize     = 12,
                LineSpacingExtra = 3,
                TextColor    = aTheme.GetTextColor(DordarioLabel.ThemeKey),
                Text         = Resx.AppResources.after_using_the_button,
                IsVisible    = false
            };
            AbsoluteLayout.SetLayoutFlags(mDescriptionLabel, AbsoluteLayoutFlags.YProportional);
            // A proportional Y of 1 anchors the hidden description to the bottom, with a fixed
            // height of 151 or 131. Its x and width stay absolute.
            AbsoluteLayout.SetLayoutBounds(mDescriptionLabel, new Rectangle(15, 1, aTextWidth, mOblong ? 151 : 131));

            // 時計へ送信ボタン
            mSendButton = new DordarioButton()
            {
                AutomationId = "ATButton_Send",
                Style              = SettingsStyle.SettingButtonStyle(),
                Spacing            = 15,
                BackgroundColor    = aTheme.GetBackgroundColor(AppTheme.COLOR_SEND_WATCH),
                FontSize           = 14,
                TextColor          = aTheme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                Source             = aTheme.GetImageString(AppTheme.IMAGE_SEND_WATCH),
                Text               = Resx.AppResources.send_setting_to_watch,
                IsVisible          = false
            };
            mSendButton.Clicked += SendButton_Clicked;
            AbsoluteLayout.SetLayoutFlags(mSendButton, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            // The button spans the full width, is anchored to the bottom and sizes its own height.
            // Like the description label and the back/forward strip, it starts hidden.
            AbsoluteLayout.SetLayoutBounds(mSendButton, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize));

            // Children are added in this order, so later ones draw over earlier ones: the guide
            // image over the watch, and the bottom controls over anything they overlap.
            AbsoluteLayout aResult = new AbsoluteLayout();
            aResult.Children.Add(mWatchView);
            aResult.Children.Add(mGuideImage);
            aResult.Children.Add(mTouchUpper);
            aResult.Children.Add(mTouchLower);
            aResult.Children.Add(mBackFore);
            aResult.Children.Add(mMessageLabel);
            aResult.Children.Add(mDescriptionLabel);
            aResult.Children.Add(mSendButton);

            return aResult;
        }
    }
}
