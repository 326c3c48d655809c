/*
 * Shows a two-button confirmation popup over a background view, with a close control in the
 * top-left corner. Callers set Description, LeftButtonMessage and RightButtonMessage, then call
 * LayoutContent with the available size. LayoutContent builds the frame and calls the overridable
 * PopupLayout to fill a white panel. PopupLayout also recomputes PopupHeight from the measured
 * description so the panel can be centred afterwards. The left button reports through ExecOk, the
 * right button and the back button through ExecCancel, and the close area through ExecErased, all
 * on the base class.
 */
using System.Linq;
using Xamarin.Forms;

using DORDARIO_UI_Kit;

namespace EvtaBex
{
	/// <summary>
	/// ポップアップ枠
	/// </summary>
	public class AlertOverlay : DordarioPopupBase
	{
		#region UI構成部品
		/// <summary>
		/// ポップアップの幅
		/// </summary>
		public virtual double PopupWidth { get; set; } = 270f;

		/// <summary>
		/// ポップアップの高さ
		/// </summary>
		public virtual double PopupHeight { get; set; } = 440;

		// ----------------------------------------------------

		/// <summary>
		/// ポップアップの内容
		/// </summary>
		public DordarioLabel LabelDescription { get; set; }

		/// <summary>
		/// ポップアップの説明文
		/// </summary>
		public string Description
		{
			set 
			{
				// The text is always stored for PopupLayout to read. The live label is only
				// updated once PopupLayout has created it, so setting this before or after
				// LayoutContent both work.
				mDescriptionText = value;
				if (LabelDescription != null)
				{
					LabelDescription.Text = value;
				}
			}
		}

		/// <summary>
		/// ポップアップ左側ボタンのメッセージ
		/// </summary>
		public string LeftButtonMessage
		{
			// Button texts are only read when PopupLayout builds the buttons, so they must be set
			// before LayoutContent; later changes do not reach the shown buttons.
			set { mLeftButtonMessage = value; }
		}

		/// <summary>
		/// ポップアップ右側ボタンのメッセージ
		/// </summary>
		public string RightButtonMessage
		{
			set { mRightButtonMessage = value; }
		}
		#endregion

		#region 内部変数
		/// <summary>
		/// 説明文
		/// </summary>
		protected string mDescriptionText;

		/// <summary>
		/// 左側ボタン枠の表示の文字列
		/// </summary>
		protected string mLeftButtonMessage;

		/// <summary>
		/// 右側ボタン枠の表示の文字列
		/// </summary>
		protected string mRightButtonMessage;

		private double mWidth;
		private double mHeight;
		private AbsoluteLayout mLayout;
		private TapGestureRecognizer mTapRecognizer;
		/// <summary>
		/// Set on the first tap of the close area and not cleared in this class, so ExecErased runs
		/// at most once per instance even on repeated taps.
		/// </summary>
		private bool mTapped;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public AlertOverlay() : base() 
		{

		}

		/// <summary>
		/// レイアウトの構築
		/// </summary>
		/// <param name="aWidth"></param>
		/// <param name="aHeight"></param>
		public void LayoutContent(double aWidth, double aHeight)
		{
			IDordarioTheme lCasioTheme = App.Model.AppTheme();
			IDependencyUtils lDependencyUtil = DependencyService.Get<IDependencyUtils>();

			// レイアウト準備
			mWidth = aWidth;
			mHeight = aHeight;

			mLayout = new AbsoluteLayout();
			// The whole popup sits in one absolutely positioned child of the base, moved down by
			// TopMargin so it starts below the content margin and status bar.
			base.Children.Add(mLayout);

			AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, TopMargin(), mWidth, mHeight));

			// Background
			var lLayoutBackground = AppModel.CreateBackgroundView(true);
			AbsoluteLayout.SetLayoutFlags(lLayoutBackground, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(lLayoutBackground, new Rectangle(0, 0, 1, 1));
			mLayout.Children.Add(lLayoutBackground);
			
			// 閉じるボタン
			DordarioImage lCloseImage = new DordarioImage()
			{
				Source = "cmn_btn_close_wh",
			};
			AbsoluteLayout.SetLayoutFlags(lCloseImage, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lCloseImage, new Rectangle(15, 15, 16, 16));
			mLayout.Children.Add(lCloseImage);

			// 閉じるボタン(タップ用)
			var lTapView = new BoxView() { AutomationId = "ATView_Close" };
			AbsoluteLayout.SetLayoutFlags(lTapView, AbsoluteLayoutFlags.None);
			// The transparent BoxView, 26x46 from x=10, is larger than the 16x16 icon at (15,15),
			// giving the icon a bigger touch target.
			AbsoluteLayout.SetLayoutBounds(lTapView, new Rectangle(10, 0, 26, 46));
			mLayout.Children.Add(lTapView);

			mTapRecognizer = new TapGestureRecognizer()
			{
				AutomationId = "ATRecognizer_Close",
			};
			mTapRecognizer.Tapped += (sender, e) => 
			{
				if (!mTapped)
				{
					mTapped = true;
					ExecErased();
				}
			};
			lTapView.GestureRecognizers.Add(mTapRecognizer);

			// 各ポップアップの内容
			AbsoluteLayout lPanel = new AbsoluteLayout();
			lPanel.BackgroundColor = Color.White;
			mLayout.Children.Add(lPanel);
			// PopupLayout runs before the centring below because it overwrites PopupHeight with
			// the content-based height. Reversing the order would centre on the previous value,
			// 440 by default.
			PopupLayout(lPanel);

			// Example: aWidth 375 with the default PopupWidth 270 gives lLeft 52.5; aHeight 600
			// with a computed PopupHeight of 150 gives lTop 225.
			double lLeft = (aWidth - PopupWidth) / 2.0;
			double lTop = (aHeight - PopupHeight) / 2.0;

			AbsoluteLayout.SetLayoutFlags(lPanel, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lPanel, new Rectangle(lLeft, lTop, PopupWidth, PopupHeight));
		}


		/// <summary>
		/// 各ポップアップの内容を作成
		/// </summary>
		/// <param name="aPanel">内容を乗せるパネル</param>
		public virtual void PopupLayout(AbsoluteLayout aPanel)
		{
			IDordarioTheme lCasioTheme = App.Model.AppTheme();
			IDependencyUtils lDependencyUtil = DependencyService.Get<IDependencyUtils>();

			// 25 units of padding on each side: with the default width 270 the description label
			// is 220 wide.
			double lLabelWidth = PopupWidth - 25 - 25;

			// 説明文
			LabelDescription = new DordarioLabel()
			{
				AutomationId = "ATLabel_Description",
				Text = mDescriptionText,
				FontSize = 12.0f,
				TextColor = Color.FromRgb(26, 26, 26),
				LineSpacingExtra = 3,
			};
			aPanel.Children.Add(LabelDescription);
			// The label is added to the panel before its height is measured for the fixed width,
			// and that measured height drives the popup height below.
			double lLabelHeight = lDependencyUtil.GetHeight2(LabelDescription, lLabelWidth);

			AbsoluteLayout.SetLayoutFlags(LabelDescription, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(LabelDescription, new Rectangle(25, 25, lLabelWidth, AbsoluteLayout.AutoSize));

			// Top padding 25, then the label, a 15 gap and the 50-high button row; e.g. a 60-high
			// label gives 150. Both buttons are placed from this value, so it must be set before
			// them.
			PopupHeight = 25 + lLabelHeight + 15 + 50;

			// ･･････････････････････････････････････････････････････････････

			// ボタン
			double lButtonWidth = PopupWidth / 2.0;
			double lButtonHeight = 50;

			// 左側ボタン
			var lBtnLeft = new SimpleButton(mLeftButtonMessage, Color.FromRgb(26, 26, 26), "Left")
			{
				AutomationId = "ATButton_Left",
				BackgroundColor = Color.FromRgb(204, 204, 204), // グレー
			};
			// The grey left button reports OK through the base class, while the red right button
			// reports cancel.
			lBtnLeft.Clicked += (sender, e) => { base.ExecOk(); };
			aPanel.Children.Add(lBtnLeft);
			AbsoluteLayout.SetLayoutFlags(lBtnLeft, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(lBtnLeft, new Rectangle(0, PopupHeight - lButtonHeight, lButtonWidth, lButtonHeight));
			lBtnLeft.LayoutContent(lButtonWidth, lButtonHeight);

			// 右側ボタン
			var lBtnRight = new SimpleButton(mRightButtonMessage, Color.White, "Right")
			{
				AutomationId = "ATButton_Right",
				BackgroundColor = Color.FromRgb(237, 42, 29), // 赤
			};
			lBtnRight.Clicked += (sender, e) => { base.ExecCancel(); };
			aPanel.Children.Add(lBtnRight);
			AbsoluteLayout.SetLayoutFlags(lBtnRight, AbsoluteLayoutFlags.None);
			// The right button starts 0.5 past the midpoint and is 0.5 narrower, leaving a thin
			// gap between the buttons while still ending at PopupWidth.
			AbsoluteLayout.SetLayoutBounds(lBtnRight, new Rectangle(lButtonWidth + 0.5, PopupHeight - lButtonHeight, lButtonWidth - 0.5, lButtonHeight));
			lBtnRight.LayoutContent(lButtonWidth - 0.5, lButtonHeight);
		}

		/// <summary>
		/// 戻るボタン押下時の処理
		/// </summary>
		public override bool SendBackButtonPressed()
		{
			// The hardware back button is handled like the right button.
			base.ExecCancel();
			return false;  // Do not actually go back
		}

		/// <summary>
		/// 上のマージン
		/// </summary>
		/// <returns></returns>
		private double TopMargin()
		{
			return DordarioNavigationPage.ContentsAreaMargin.Top + DordarioViewConstants.STATUS_BAR_HEIGHT;
		}


		#region ボタンの管理
		/// <summary>
		/// Label-only button: after construction, LayoutContent must be called with the final size
		/// to centre the label and fit its font to the width.
		/// </summary>
		private class SimpleButton : DordarioCompoundControl
		{
			private DordarioLabel ButtonLabel;
			
			public SimpleButton(string aText, Color aTextColor, string aAutoID)
			{
				IDordarioTheme lCasioTheme = App.Model.AppTheme();

				ButtonLabel = new DordarioLabel()
				{
					AutomationId = "ATLabel_" + aAutoID,
					FontSize = 12.0f,
					TextColor = aTextColor,
					Text = aText,
					// 左右余白
					Margin = new Thickness(10, 0),
				};

				Children.Add(ButtonLabel);
			}

			public void LayoutContent(double aWidth, double aHeight)
			{
				AbsoluteLayout.SetLayoutFlags(ButtonLabel, AbsoluteLayoutFlags.PositionProportional);
				AbsoluteLayout.SetLayoutBounds(ButtonLabel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				GarrezoAppPage.FitFontSize(ButtonLabel, aWidth, 2, 8, false);
			}
		}
		#endregion
	}
}
