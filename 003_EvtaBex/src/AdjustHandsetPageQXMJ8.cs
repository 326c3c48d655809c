/*
 * Builds the hand-adjustment screen for the QXMJ8 model on top of AdjustHandsetPage. A fixed table
 * maps each hand index to a label, a hand type and a watch view mode, and the base class reads
 * that table through HandTupleAt. MakeDefaultView creates every control and places it in one
 * AbsoluteLayout around a vertical reference point from the caller. It keeps each control in an
 * inherited field, so other members can reach them. The watch view, guide image and two touch-icon
 * rows are placed relative to aReferenceY. The back/fore buttons, description and send button
 * start hidden.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;

namespace EvtaBex
{
	internal class AdjustHandsetPageQXMJ8 : AdjustHandsetPage
	{
		/// <summary>
		/// Nine entries, indexed 0–8; HandTupleAt resolves by position, so reordering changes which
		/// hand an index selects. Labels and modes are shared by group: world-time hands use
		/// hands_1_2_6, home-time hands use hands_3_4_5_7, and Function1 and Datewheel share
		/// hands_8_9 but get distinct modes Hand8 and Hand9.
		/// </summary>
		readonly HandTuple[] mHandTable =
		{
			new HandTuple(AppResources.hands_1_2_6, HandType.WorldTimeMinute, WatchView.WatchMode.AdjustHand_Execute_Hand1_2_6),
			new HandTuple(AppResources.hands_1_2_6, HandType.WorldTimeHour12, WatchView.WatchMode.AdjustHand_Execute_Hand1_2_6),
			new HandTuple(AppResources.hands_3_4_5_7, HandType.HomeTimeHour12, WatchView.WatchMode.AdjustHand_Execute_Hand3_4_5_7),
			new HandTuple(AppResources.hands_3_4_5_7, HandType.HomeTimeMinute, WatchView.WatchMode.AdjustHand_Execute_Hand3_4_5_7),
			new HandTuple(AppResources.hands_3_4_5_7, HandType.HomeTimeSecond, WatchView.WatchMode.AdjustHand_Execute_Hand3_4_5_7),
			new HandTuple(AppResources.hands_1_2_6, HandType.WorldTimeHour24, WatchView.WatchMode.AdjustHand_Execute_Hand1_2_6),
			new HandTuple(AppResources.hands_3_4_5_7, HandType.HomeTimeHour24, WatchView.WatchMode.AdjustHand_Execute_Hand3_4_5_7),
			new HandTuple(AppResources.hands_8_9, HandType.Function1, WatchView.WatchMode.AdjustHand_Execute_Hand8),
			new HandTuple(AppResources.hands_8_9, HandType.Datewheel, WatchView.WatchMode.AdjustHand_Execute_Hand9)
		};

		/// <summary>
		/// Plain array lookup with no range check; an index outside 0–8 throws
		/// IndexOutOfRangeException, so callers must stay within the table.
		/// </summary>
		protected override HandTuple HandTupleAt(int aIndex)
		{
			return mHandTable[aIndex];
		}

		public AdjustHandsetPageQXMJ8()
		{
			StatusBarBackgroundVisible = true;
		}

		protected override AbsoluteLayout MakeDefaultView(double aReferenceY)
		{
			// Leaves a 15-unit margin on each side, matching the x of 15 used for both labels;
			// e.g. a content width of 375 gives 345.
			double lTextWidth = App.Model.Navigation.ContentsArea.Width - 15 - 15;
			IDordarioTheme lTheme = App.Model.AppTheme();

			// Created in the AdjustHand mode; the table's AdjustHand_Execute_* values belong to
			// the same WatchMode enum.
			mWatchView = WatchView.Create(WatchConstants.WatchModel.QXMJ8, WatchView.WatchMode.AdjustHand);
			AbsoluteLayout.SetLayoutFlags(mWatchView, AbsoluteLayoutFlags.XProportional);
			// Puts the watch body's top edge half its height above aReferenceY, so the body is
			// centered vertically on that point; XProportional with x = 0.5 centers it
			// horizontally while y stays absolute.
			double wPositionY = aReferenceY - mWatchView.BODY_HEIGHT / 2;
			AbsoluteLayout.SetLayoutBounds(mWatchView, new Rectangle(0.5, wPositionY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			mGuideImage = new DordarioImage()
			{
				WidthRequest = 270,
				HeightRequest = 260,
				Source = "qx_mj8_zure_line"
			};
			AbsoluteLayout.SetLayoutFlags(mGuideImage, AbsoluteLayoutFlags.XProportional);
			// The guide image is 260 high, so subtracting 130 centers it on aReferenceY, like the
			// watch body.
			double guideImagePositionY = aReferenceY - 130;
			AbsoluteLayout.SetLayoutBounds(mGuideImage, new Rectangle(0.5, guideImagePositionY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			var iconWidth = 42;
			var iconHeight = 42;
			var iconSpacing = 15;
			// Every icon is 42×42 and has its own Touch handler, numbered to match its
			// AutomationId and image source.
			var icon1 = new DordarioImageButton() { AutomationId = "ATButton_Touch1", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn1" };
			icon1.Clicked += Touch1Icon_Clicked;
			var icon2 = new DordarioImageButton() { AutomationId = "ATButton_Touch2", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn2" };
			icon2.Clicked += Touch2Icon_Clicked;
			var icon3 = new DordarioImageButton() { AutomationId = "ATButton_Touch3", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn3" };
			icon3.Clicked += Touch3Icon_Clicked;
			var icon4 = new DordarioImageButton() { AutomationId = "ATButton_Touch4", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn4" };
			icon4.Clicked += Touch4Icon_Clicked;
			var icon5 = new DordarioImageButton() { AutomationId = "ATButton_Touch5", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn5" };
			icon5.Clicked += Touch5Icon_Clicked;
			mTouchUpper = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = iconSpacing,
				Children =
				{
					icon1,
					icon2,
					icon3,
					icon4,
					icon5
				}
			};
			AbsoluteLayout.SetLayoutFlags(mTouchUpper, AbsoluteLayoutFlags.XProportional);
			// Puts the row's top 128 + 42 (icon height) above aReferenceY, so its bottom edge
			// lands 128 above; e.g. with aReferenceY = 300 the row spans y 130–172.
			double touchUpperPositionY = aReferenceY - 128 - 42;
			AbsoluteLayout.SetLayoutBounds(mTouchUpper, new Rectangle(0.5, touchUpperPositionY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			var icon6 = new DordarioImageButton() { AutomationId = "ATButton_Touch6", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn6" };
			icon6.Clicked += Touch6Icon_Clicked;
			var icon7 = new DordarioImageButton() { AutomationId = "ATButton_Touch7", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn7" };
			icon7.Clicked += Touch7Icon_Clicked;
			var icon8 = new DordarioImageButton() { AutomationId = "ATButton_Touch8", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn8" };
			icon8.Clicked += Touch8Icon_Clicked;
			var icon9 = new DordarioImageButton() { AutomationId = "ATButton_Touch9", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, Source = "cmn_zure_btn9" };
			icon9.Clicked += Touch9Icon_Clicked;
			// Wider spacing than the upper row (34 against 15) for the four lower icons.
			var iconSpacing2 = 34;
			mTouchLower = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = iconSpacing2,
				Children =
				{
					icon6,
					icon7,
					icon8,
					icon9
				}
			};
			AbsoluteLayout.SetLayoutFlags(mTouchLower, AbsoluteLayoutFlags.XProportional);
			// The lower row's top sits 128 below the reference point, mirroring the upper row's
			// bottom edge at 128 above.
			double touchLowerPositionY = aReferenceY + 128;
			AbsoluteLayout.SetLayoutBounds(mTouchLower, new Rectangle(0.5, touchLowerPositionY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// Each of the two buttons handles press (Down) and release (Clicked) separately, and
			// both share one release handler; their click-disable period is set to 0.
			mBackButton = new DordarioImageButton() { AutomationId = "ATButton_Back", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, ButtonClickDisablePeriod = 0 };
			mBackButton.Down += BackButton_Down;
			mBackButton.Clicked += BackForeButton_Up;
			mForeButton = new DordarioImageButton() { AutomationId = "ATButton_Fore", VerticalOptions = LayoutOptions.Center, WidthRequest = iconWidth, HeightRequest = iconHeight, ButtonClickDisablePeriod = 0 };
			mForeButton.Down += ForeButton_Down;
			mForeButton.Clicked += BackForeButton_Up;
			mBackFore = new RelativeLayout() { IsVisible = false };
			// The horizontal gap between the back and fore buttons is 100 on oblong screens and
			// 190 otherwise.
			double hSpacing = mOblong ? 100 : 190;
			// The constraints are lambdas, so they are evaluated at layout time against the
			// current parent width. The back button's right edge sits hSpacing/2 left of center,
			// and the fore button's left edge sits hSpacing/2 right of it. For example, with a
			// parent width of 375 and a non-oblong screen, back is at 187.5 − 95 − 42 = 50.5 and
			// fore at 282.5.
			mBackFore.Children.Add(mBackButton, Constraint.RelativeToParent((parent) => { return parent.Width / 2 - hSpacing / 2 - mBackButton.WidthRequest; }), Constraint.Constant(0));
			mBackFore.Children.Add(mForeButton, Constraint.RelativeToParent((parent) => { return parent.Width / 2 + hSpacing / 2; }), Constraint.Constant(0));
			AbsoluteLayout.SetLayoutFlags(mBackFore, AbsoluteLayoutFlags.XProportional|AbsoluteLayoutFlags.YProportional|AbsoluteLayoutFlags.WidthProportional);
			// Sums fixed parts that vary with screen shape: 65 + 66 + 10 + 42 = 183 normally, and
			// 65 + 86 + 20 + 42 = 213 when oblong.
			double backForeLayoutHeight = 65 + (mOblong ? 86 : 66) + (mOblong ? 20 : 10) + 42;
			// Proportional x, y and width with y = 1 anchor this layout full-width at the bottom
			// of the container, with an absolute height.
			AbsoluteLayout.SetLayoutBounds(mBackFore, new Rectangle(0.5, 1, 1, backForeLayoutHeight));

			mMessageLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_Message",
				FontSize = 12,
				LineSpacingExtra = 3,
				Text = AppResources.tap_the_illustration
			};
			AbsoluteLayout.SetLayoutFlags(mMessageLabel, AbsoluteLayoutFlags.None);
			// Absolute placement: 15 from the left, and 45 from the top on oblong screens or 25
			// otherwise.
			AbsoluteLayout.SetLayoutBounds(mMessageLabel, new Rectangle(15, mOblong ? 45 : 25, lTextWidth, AbsoluteLayout.AutoSize));

			mDescriptionLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_Description",
				FontSize = 12,
				LineSpacingExtra = 3,
				TextColor = lTheme.GetTextColor(DordarioLabel.ThemeKey),
				Text = AppResources.after_using_the_button,
				IsVisible = false
			};
			AbsoluteLayout.SetLayoutFlags(mDescriptionLabel, AbsoluteLayoutFlags.YProportional);
			// YProportional with y = 1 pins the description to the bottom edge, with a fixed
			// height of 151 on oblong screens and 131 otherwise.
			AbsoluteLayout.SetLayoutBounds(mDescriptionLabel, new Rectangle(15, 1, lTextWidth, mOblong ? 151 : 131));

			mSendButton = new DordarioButton()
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
			AbsoluteLayout.SetLayoutFlags(mSendButton, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
			// Proportional width 1 and y = 1 stretch the send button across the bottom, the same
			// area used by the description and back/fore layout, which also start hidden.
			AbsoluteLayout.SetLayoutBounds(mSendButton, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize));
			mSendButton.Clicked += SendButton_Clicked;

			// Child order sets the drawing order: later children render above earlier ones, so the
			// icon rows and labels lie over the watch view and guide image.
			var content = new AbsoluteLayout()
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

			return content;
		}
	}
}
