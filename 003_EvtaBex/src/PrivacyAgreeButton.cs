using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// プライバシー通知同意ボタン
	/// </summary>
	internal class PrivacyAgreeButton : DordarioCompoundControl
	{
		/// <summary>
		/// ボタンの状態。
		/// </summary>
		internal enum State
		{
			/// <summary>
			/// 無効。
			/// </summary>
			Disabled,

			/// <summary>
			/// 無効色のまま、ラベルを半透明で表示。
			/// </summary>
			Ready,

			/// <summary>
			/// 有効。
			/// </summary>
			Enabled,
		}

		/// <summary>
		/// ラベル。
		/// </summary>
		DordarioLabel mLabel;

		/// <summary>
		/// 有効なボタンの色。
		/// </summary>
		readonly Color mEnabledBackground;

		/// <summary>
		/// 無効なボタンの色。
		/// </summary>
		readonly Color mDisabledBackground;

		/// <summary>
		/// 有効なテキストの色。
		/// </summary>
		readonly Color mEnabledText;

		/// <summary>
		/// 無効なテキストの色。
		/// </summary>
		readonly Color mDisabledText;

		/// <summary>
		/// ボタンの状態。
		/// </summary>
		State mState;

		/// <summary>
		/// テキスト。
		/// </summary>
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

		/// <summary>
		/// テキストの色。
		/// </summary>
		internal Color TextColor
		{
			get
			{
				return mLabel.TextColor;
			}

			set
			{
				mLabel.TextColor = value;
			}
		}

		/// <summary>
		/// ボタンの状態。
		/// </summary>
		internal State CurrentState
		{
			get
			{
				return mState;
			}

			set
			{
				// The field is assigned before the visuals, so the getter reports the new state
				// even if the value matches no case below.
				mState = value;
				switch (value)
				{
					case State.Disabled:
						this.BackgroundColor = mDisabledBackground;
						mLabel.TextColor = mDisabledText;
						mLabel.Opacity = 1.0;
						break;

					// Ready keeps the disabled colours and dims only the label to 0.3. This
					// signals that the button can be reached once consent is given, although it is
					// not yet enabled.
					case State.Ready:
						this.BackgroundColor = mDisabledBackground;    // 無効ボタンと同じにする
						mLabel.TextColor = mDisabledText;
						mLabel.Opacity = 0.3;
						break;

					case State.Enabled:
						this.BackgroundColor = mEnabledBackground;
						mLabel.TextColor = mEnabledText;
						mLabel.Opacity = 1.0;
						break;
				}
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public PrivacyAgreeButton()
			: base()
		{
			mLabel = new DordarioLabel
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = 14,
				MinimumFontSize = 8,
				MaxLines = 2,
				LineSpacingExtra = 3,
				InputTransparent = true
			};
			Children.Add(mLabel);

			// If the application does not implement IDordarioUIKit, no theme colours or font are
			// applied and the state setter is never called. mState then stays at its default,
			// Disabled, with the label showing default visuals.
			var app = Application.Current as IDordarioUIKit;
			if (app != null)
			{
				var theme = app.GetTheme();
				mEnabledBackground = theme.GetBackgroundColor(AppTheme.COLOR_SEND_BUTTON);
				mDisabledBackground = theme.GetBackgroundColor(AppTheme.COLOR_SEND_DISABLED);
				mEnabledText = theme.GetTextColor(AppTheme.COLOR_SEND_BUTTON);
				mDisabledText = theme.GetTextColor(AppTheme.COLOR_SEND_DISABLED);
				mLabel.DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR);
				CurrentState = PrivacyAgreeButton.State.Disabled;
			}
		}

		/// <summary>
		/// 押された時
		/// </summary>
		public override void OnDown()
		{
			// 子供インスタンスの不透明度を変更
			Opacity = 0.7f;
			// Pressing dims the control and its children to 0.7. Either OnCancel or OnClicked must
			// follow to restore 1.0, or the button stays dimmed.
			SetOpacityChildren(this, 0.7f);

			base.OnDown();
		}

		/// <summary>
		/// キャンセルされた時
		/// </summary>
		public override void OnCancel()
		{
			base.OnCancel();

			// 子供インスタンスの不透明度を変更
			Opacity = 1.0f;
			SetOpacityChildren(this, 1.0f);
		}

		/// <summary>
		/// タップされた時
		/// </summary>
		public override void OnClicked()
		{
			base.OnClicked();

			// 子供インスタンスの不透明度を変更
			Opacity = 1.0f;
			SetOpacityChildren(this, 1.0f);
		}

		/// <summary>
		/// 子インスタンスのレイアウトを行う
		/// </summary>
		/// <param name="x">X 座標.</param>
		/// <param name="y">Y 座標.</param>
		/// <param name="width">幅.</param>
		/// <param name="height">高さ.</param>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			base.LayoutChildren(x, y, width, height);

			// The label always fills the whole button so its text stays centred. Because the label
			// is InputTransparent, touches on it reach the button itself.
			AbsoluteLayout.SetLayoutBounds(mLabel, new Rectangle(0, 0, width, height));
		}
	}
}
