/*
 * A fixed 75 by 28 world-time button with three children: a borderless rounded box filling the
 * control, a text label inset 10 units from the left, and an icon pinned to the right edge. When
 * the running application supplies a theme, the box colour, label font and colour, and icon come
 * from it. The press callbacks dim the control and its children to 0.7 while held and restore full
 * opacity on click or cancel, and disabling dims them to 0.3. The label's vertical offset comes
 * from the font descent and is applied again whenever the label text changes.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
	class WorldTimeDSTButton : DordarioCompoundControl
	{
		static readonly string FONT_DESIGN = DordarioLabel.ROBOTO_REGULAR;
		const double FONT_SIZE = 11;
		const double MY_WIDTH = 75;
		const double MY_HEIGHT = 28;
		/// <summary>
		/// Descent of the default label font, measured once per instance through the platform
		/// dependency service; it sets the label's vertical offset.
		/// </summary>
		readonly double mDecent = DependencyService.Get<IDependencyUtils>().GetFontMetricsDescent(FONT_DESIGN, FONT_SIZE);

		DordarioShapeView mBoxFrame;
		DordarioLabel mLabel;
		DordarioImage mImage;

		public Color TextColor
		{
			get { return mLabel.TextColor; }
			set { mLabel.TextColor = value; }
		}

		public string Text
		{
			get { return mLabel.Text; }
			set { mLabel.Text = value; }
		}

		public ImageSource Source
		{
			get { return mImage.Source; }
			set { mImage.Source = value; }
		}

		/// <summary>
		/// Declared with new, so the opacity change runs only when IsEnabled is set through this
		/// type; a base-typed reference sets the flag without it.
		/// </summary>
		public new bool IsEnabled
		{
			get { return base.IsEnabled; }
			set
			{
				base.IsEnabled = value;
				DordarioCompoundControl.SetOpacityChildren(this, (value ? 1f : 0.3f));
			}
		}

		public WorldTimeDSTButton()
		{
			mBoxFrame = new DordarioShapeView
			{
				BorderWidth = 0,
				CornerRadius = 2f
			};
			AbsoluteLayout.SetLayoutFlags(mBoxFrame, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(mBoxFrame, new Rectangle(0, 0, 1, 1));

			// ラベル
			mLabel = new DordarioLabel
			{
				FontSize = FONT_SIZE,
				Text = " "
			};
			mLabel.PropertyChanged += MLabel_PropertyChanged;
			AbsoluteLayout.SetLayoutFlags(mLabel, AbsoluteLayoutFlags.None);
			// Centres the text in a 17-unit band less the descent: with a descent of 3 the label
			// top sits at (17 - 3) / 2 = 7.
			double baseSpaceLabel = (17 - mDecent) / 2;
			AbsoluteLayout.SetLayoutBounds(mLabel, new Rectangle(10, baseSpaceLabel, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// ボタン画像
			mImage = new DordarioImage
			{
				WidthRequest = 10,
				HeightRequest = 13,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 10, 0),
			};
			AbsoluteLayout.SetLayoutFlags(mImage, AbsoluteLayoutFlags.PositionProportional);
			// Proportional position (1, 0.5) puts the image at the right edge and centres it
			// vertically; its right margin keeps it 10 units inside that edge.
			AbsoluteLayout.SetLayoutBounds(mImage, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// レイアウトサイズ
			WidthRequest = MY_WIDTH;
			HeightRequest = MY_HEIGHT;
			Children.Add(mBoxFrame);
			Children.Add(mLabel);
			Children.Add(mImage);
			// Theme colours, font and icon are applied only when the running application
			// implements IDordarioUIKit; otherwise the defaults above remain.
			IDordarioUIKit casioApp = Application.Current as IDordarioUIKit;
			if (casioApp != null)
			{
				IDordarioTheme casioTheme = casioApp.GetTheme();
				// BG
				mBoxFrame.BackgroundColor = casioTheme.GetBackgroundColor(AppTheme.COLOR_WORLD_HOME_DST);
				// ラベル
				mLabel.DesignFont = casioTheme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR);
				mLabel.TextColor = casioTheme.GetTextColor(AppTheme.COLOR_WORLD_HOME_DST);
				// 画像
				mImage.Source = casioTheme.GetImageString(AppTheme.IMAGE_WORLD_HOME_DST);
			}
		}

		public override void OnClicked()
		{
			base.OnClicked();
			Opacity = 1f;
			SetOpacityChildren(this, 1f);
		}

		public override void OnCancel()
		{
			base.OnCancel();
			Opacity = 1f;
			SetOpacityChildren(this, 1f);
		}

		/// <summary>
		/// Dimming runs before the base handler, whereas OnClicked and OnCancel restore opacity
		/// after theirs.
		/// </summary>
		public override void OnDown()
		{
			Opacity = 0.7f;
			SetOpacityChildren(this, .7f);
			base.OnDown();
		}

		void MLabel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (!e.PropertyName.Equals("Text")) { return; }

			// Sets the same bounds again on the main thread after each Text change, so the label
			// is laid out again with an auto size that fits the new text.
			Device.BeginInvokeOnMainThread(() =>
			{
				double baseSpaceLabel = (17 - mDecent) / 2;
				AbsoluteLayout.SetLayoutBounds(mLabel, new Rectangle(10, baseSpaceLabel, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			});
		}
	}
}
