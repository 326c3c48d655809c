/*
 * A pressable overlay control that shows one label centred inside it, and its text properties pass
 * straight through to that label. Pressing down dims the control and its children to 0.7 opacity,
 * and a click or a cancel restores them to 1.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	internal class SimpleButton4Overlay : DordarioCompoundControl
	{
		// variables
		DordarioLabel mLabel;

		// properties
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

		internal double FontSize
		{
			get
			{
				return mLabel.FontSize;
			}
			set
			{
				mLabel.FontSize = value;
			}
		}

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

		internal double TextOpacity
		{
			get
			{
				return mLabel.Opacity;
			}
			set
			{
				mLabel.Opacity = value;
			}
		}

		// methods
		public SimpleButton4Overlay()
		{
			// The label ignores input so that touches reach the control itself, and it starts with
			// a single space as text at font size 14.
			mLabel = new DordarioLabel
			{
				InputTransparent = true,
				BackgroundColor = Color.Transparent,
				FontSize = 14,
				Text = " "
			};

			// Proportional position 0.5,0.5 with auto size centres the label, though
			// LayoutChildren lays it out again by hand.
			AbsoluteLayout.SetLayoutFlags(mLabel, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(mLabel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			Children.Add(mLabel);
		}

		protected override void LayoutChildren(double aX, double aY, double aWidth, double aHeight)
		{
			base.LayoutChildren(aX, aY, aWidth, aHeight);

			var util = DependencyService.Get<IDependencyUtils>();

			// Text width is measured and then clamped to the available width, and the height is
			// measured for that width and clamped too. For example, text 120 wide in a 100x40 area
			// gets width 100 and is placed at x 0, y (40-h)/2.
			var mTextWidth = util.GetMeasureText(mLabel);
			mTextWidth = System.Math.Min(mTextWidth, aWidth);

			var mTextHeight = util.GetHeight2(mLabel, mTextWidth);
			mTextHeight = System.Math.Min(mTextHeight, aHeight);

			mLabel.Layout(new Rectangle(
							(aWidth - mTextWidth) / 2,
							(aHeight - mTextHeight) / 2,
							mTextWidth,
							mTextHeight
			));
		}

		public override void OnClicked()
		{
			base.OnClicked();

			Opacity = 1;
			SetOpacityChildren(this, 1);
		}

		public override void OnCancel()
		{
			base.OnCancel();

			Opacity = 1;
			SetOpacityChildren(this, 1);
		}

		public override void OnDown()
		{
			// Dimming happens before base.OnDown, whereas click and cancel restore opacity after
			// their base calls.
			Opacity = 0.7;
			SetOpacityChildren(this, 0.7f);
			base.OnDown();
		}
	}
}
