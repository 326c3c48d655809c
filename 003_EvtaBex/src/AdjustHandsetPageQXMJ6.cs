/*
 * Builds the hand-alignment screen for the QX-MJ6 watch. The base AdjustHandsetPage reads hand
 * entries through HandTupleAt and places the view returned by MakeDefaultView. That view stacks a
 * watch image, a guide overlay, nine numbered touch buttons, a back/forward pair, two labels and a
 * send button in one AbsoluteLayout, with most items positioned from aReferenceY. The fields it
 * fills and the handlers it wires are inherited from AdjustHandsetPage. The back/forward pair, the
 * description label and the send button start hidden.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;


namespace EvtaBex
{
    /// <summary>
    /// 針合わせページ実装（QX-MJ6）
    /// </summary>
    internal class AdjustHandsetPageQXMJ6 : AdjustHandsetPage
    {
        // 針列一覧
        private readonly HandTuple[] mHandTable = new HandTuple[]{
            new HandTuple(AppResources.hands_1_5,
                          HandType.Function1,
                          WatchView.WatchMode.AdjustHand_Execute_Hand1),
            new HandTuple(AppResources.hands_2_3_4_6,
                          HandType.HomeTimeSecond,
                          WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6),
            new HandTuple(AppResources.hands_2_3_4_6,
                          HandType.HomeTimeMinute,
                          WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6),
            new HandTuple(AppResources.hands_2_3_4_6,
                          HandType.HomeTimeHour12,
                          WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6),
            new HandTuple(AppResources.hands_1_5,
                          HandType.Datewheel,
                          WatchView.WatchMode.AdjustHand_Execute_Hand5),
            new HandTuple(AppResources.hands_2_3_4_6,
                          HandType.HomeTimeHour24,
                          WatchView.WatchMode.AdjustHand_Execute_Hand2_3_4_6),
            new HandTuple(AppResources.hands_7_8_9,
                          HandType.WorldTimeMinute,
                          WatchView.WatchMode.AdjustHand_Execute_Hand7_8_9),
            new HandTuple(AppResources.hands_7_8_9,
                          HandType.WorldTimeHour12,
                          WatchView.WatchMode.AdjustHand_Execute_Hand7_8_9),
            new HandTuple(AppResources.hands_7_8_9,
                          HandType.WorldTimeHour24,
                          WatchView.WatchMode.AdjustHand_Execute_Hand7_8_9),
        };


        // 針列取得
        protected override HandTuple HandTupleAt(int aIndex)
        {
            // Plain array lookup: valid indexes are 0 to 8, and any other index throws
            // IndexOutOfRangeException. Several entries share one label and watch mode. For
            // example, indexes 1, 2, 3 and 5 (home second, minute, 12-hour and 24-hour) all use
            // hands_2_3_4_6, so the same illustration is shown for different hands.
            return mHandTable[aIndex];
        }


        // コンストラクタ
        public AdjustHandsetPageQXMJ6() : base()
        {
            StatusBarBackgroundVisible = true;
        }


        // デフォルトビュー生成
        protected override AbsoluteLayout MakeDefaultView(double aReferenceY)
        {
            // Leaves a 15-unit margin on each side, matching the labels' X of 15. For example, a
            // 375-wide content area gives a 345-wide label.
            double messageWidth = (App.Model.Navigation.ContentsArea.Width - (15*2));
            // The theme supplies the label text colours and the send button's colours and image.
            IDordarioTheme theme = App.Model.AppTheme();

            // 時計画像を作成
            mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ6, WatchView.WatchMode.AdjustHand);
            AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
            // Only X is proportional, so Y is an absolute top edge. Subtracting half the body
            // height centres the watch vertically on aReferenceY.
            double bodyY = aReferenceY - (mWatchView.BODY_HEIGHT / 2);
            // X of 0.5 with XProportional centres the auto-sized watch horizontally.
            AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, bodyY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 針の位置合わせガイド画像を作成
            mGuideImage = new DordarioImage{
                WidthRequest = 270,
                HeightRequest = 260,
                Source = "qx_mj6_zure_line",
            };
            AbsoluteLayout.SetLayoutFlags(mGuideImage, AbsoluteLayoutFlags.XProportional);
            // The guide image is 260 tall, so subtracting 130 centres it on the same reference
            // point as the watch body.
            double guideY = aReferenceY - 130;
            AbsoluteLayout.SetLayoutBounds(mGuideImage, new Rectangle(0.5, guideY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // タッチ対象ボタンを作成（上部）
            DordarioImageButton touch1Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch1",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn1",
            };
            // Each button's AutomationId, image and handler carry the same number, 1 to 9. The
            // upper row holds buttons 1 to 5.
            touch1Icon.Clicked += Touch1Icon_Clicked;
            DordarioImageButton touch2Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch2",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn2",
            };
            touch2Icon.Clicked += Touch2Icon_Clicked;
            DordarioImageButton touch3Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch3",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn3",
            };
            touch3Icon.Clicked += Touch3Icon_Clicked;
            DordarioImageButton touch4Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch4",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn4",
            };
            touch4Icon.Clicked += Touch4Icon_Clicked;
            DordarioImageButton touch5Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch5",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn5",
            };
            touch5Icon.Clicked += Touch5Icon_Clicked;
            // Five 42-wide buttons with 15 spacing give 5×42 + 4×15 = 270, the same width as the
            // guide image above which the row is centred.
            mTouchUpper = new StackLayout{
                Orientation = StackOrientation.Horizontal,
                Spacing = 15.0,
                Children ={
                    touch1Icon, touch2Icon,
                    touch3Icon, touch4Icon,
                    touch5Icon,
                },
            };
            AbsoluteLayout.SetLayoutFlags(mTouchUpper, AbsoluteLayoutFlags.XProportional);
            // The row is 42 tall, so its bottom edge sits 128 above the reference point.
            double touchUpperY = aReferenceY - 128 - 42;
            AbsoluteLayout.SetLayoutBounds(mTouchUpper, new Rectangle(0.5, touchUpperY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // タッチ対象ボタンを作成（下部）
            DordarioImageButton touch6Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch6",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn6",
            };
            touch6Icon.Clicked += Touch6Icon_Clicked;
            DordarioImageButton touch7Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch7",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn7",
            };
            touch7Icon.Clicked += Touch7Icon_Clicked;
            DordarioImageButton touch8Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch8",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn8",
            };
            touch8Icon.Clicked += Touch8Icon_Clicked;
            DordarioImageButton touch9Icon = new DordarioImageButton{
                AutomationId = "ATButton_Touch9",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42,
                HeightRequest = 42,
                Source = "cmn_zure_btn9",
            };
            touch9Icon.Clicked += Touch9Icon_Clicked;
            // Four 42-wide buttons with 34 spacing give 4×42 + 3×34 = 270, so this row spans the
            // same width as the upper row.
            mTouchLower = new StackLayout{
                Orientation = StackOrientation.Horizontal,
                Spacing = 34.0,
                Children ={
                    touch6Icon, touch7Icon,
                    touch8Icon, touch9Icon,
                },
            };
            AbsoluteLayout.SetLayoutFlags(mTouchLower, AbsoluteLayoutFlags.XProportional);
            // The top edge sits 128 below the reference point, mirroring the upper row's 128 gap
            // above it.
            double touchLowerY = aReferenceY + 128;
            AbsoluteLayout.SetLayoutBounds(mTouchLower, new Rectangle(0.5, touchLowerY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 戻るボタンを作成
            mBackButton = new DordarioImageButton{
                AutomationId = "ATButton_Back",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42, HeightRequest = 42,
                ButtonClickDisablePeriod = 0,
            };
            // Back acts on press through Down. Release arrives through Clicked and goes to a
            // handler shared with the forward button.
            mBackButton.Down += BackButton_Down;
            mBackButton.Clicked += BackForeButton_Up;

            // 進むボタンを作成
            mForeButton = new DordarioImageButton{
                AutomationId = "ATButton_Fore",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 42, HeightRequest = 42,
                ButtonClickDisablePeriod = 0,
            };
            // Forward mirrors back: its own press handler and the same shared release handler.
            mForeButton.Down += ForeButton_Down;
            mForeButton.Clicked += BackForeButton_Up;

            // 戻る進むボタンを作成（横配置）
            mBackFore = new RelativeLayout(){ IsVisible = false };
            // The gap between the two buttons is 100 when mOblong is set and 190 otherwise.
            double hSpacing = mOblong ? 100 : 190;
            mBackFore.Children.Add(mBackButton, xConstraint:Constraint.RelativeToParent(parent =>
            {
                // Puts the back button's right edge hSpacing/2 left of centre. For example, width
                // 375 and gap 190 give 187.5 − 95 − 42 = 50.5.
                return (parent.Width / 2) - (hSpacing / 2) - mBackButton.WidthRequest;
            }), yConstraint:Constraint.Constant(0));
            mBackFore.Children.Add(mForeButton, xConstraint:Constraint.RelativeToParent(parent =>
            {
                // Puts the forward button's left edge hSpacing/2 right of centre. For example,
                // 187.5 + 95 = 282.5 for the same width.
                return (parent.Width / 2) + (hSpacing / 2);
            }), yConstraint:Constraint.Constant(0));
            // Proportional X, width and Y with bounds (0.5, 1, 1, bottom) make a full-width band
            // anchored to the parent's bottom edge. The buttons sit at Y 0, the top of that band.
            AbsoluteLayout.SetLayoutFlags(mBackFore, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            // Band height is 65 + 66 + 10 + 42 = 183 normally, or 65 + 86 + 20 + 42 = 213 when
            // mOblong is set. This sets how far above the bottom the buttons appear.
            double bottom = 65 + 
            (mOblong ? 86 : 66) +
            (mOblong ? 20 : 10) + 42;

            AbsoluteLayout.SetLayoutBounds(mBackFore, new Rectangle(0.5, 1, 1, bottom));

            // メッセージラベルを作成
            mMessageLabel = new DordarioLabel{
                AutomationId = "ATLabel_Message",
                FontSize = 12,
                LineSpacingExtra = 3,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.tap_the_illustration,
            };
            AbsoluteLayout.SetLayoutFlags(mMessageLabel, AbsoluteLayoutFlags.None);
            // The message is positioned absolutely at X 15, with Y 25, or 45 when mOblong is set.
            AbsoluteLayout.SetLayoutBounds(mMessageLabel, new Rectangle(15, mOblong ? 45 : 25, messageWidth, AbsoluteLayout.AutoSize));

            // 説明ラベルを作成
            mDescriptionLabel = new DordarioLabel{
                AutomationId = "ATLabel_Description",
                FontSize = 12,
                LineSpacingExtra = 3,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = AppResources.after_using_the_button,
                IsVisible = false,
            };
            AbsoluteLayout.SetLayoutFlags(mDescriptionLabel, AbsoluteLayoutFlags.YProportional);
            // YProportional with Y 1 anchors the description to the bottom, with a fixed height of
            // 131, or 151 when mOblong is set.
            AbsoluteLayout.SetLayoutBounds(mDescriptionLabel, new Rectangle(15, 1, messageWidth, mOblong ? 151 : 131));

            // 送信ボタンを作成
            mSendButton = new DordarioButton{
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
            // The send button is full width with auto height and bottom-aligned, so it shares the
            // bottom area with the back/forward band and the description.
            AbsoluteLayout.SetLayoutBounds(mSendButton, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize));

            // レイアウトを生成
            AbsoluteLayout mainLayout = new AbsoluteLayout{
                Children ={
                    mWatchView, mGuideImage,
                    mTouchUpper, mTouchLower,
                    mBackFore,
                    mMessageLabel, mDescriptionLabel,
                    mSendButton,
                },
            };
            // Later children are drawn over earlier ones. The guide overlay therefore covers the
            // watch image, and the send button is drawn above everything else.
            return mainLayout;
        }
    }
}
