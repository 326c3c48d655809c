/*
 * A themed placeholder shown where no map is available: a tiled background fills the control, and
 * a "no map" message is centred horizontally across aWidth and vertically within the map band that
 * starts at aTopOffset and is aHeightMap high.
 */
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
	class WorldTimeNoMapButton : DordarioCompoundControl
	{
		DordarioImage mBackGround;
		DordarioLabel mMessage;

		internal string AutomationId4Label
		{
			get { return mMessage.AutomationId; }
			set { mMessage.AutomationId = value; }
		}

		public WorldTimeNoMapButton(double aWidth, double aTopOffset, double aHeightMap)
		{
			IDependencyUtils dependency = DependencyService.Get<IDependencyUtils>();
			IDordarioTheme casioTheme = App.Model.AppTheme();
			// バックグランド
			mBackGround = new DordarioImage
			{
				Source = casioTheme.GetImageString(AppTheme.IMAGE_WORLD_ALTER_BACKGROUND),
				TileImage = true
			};
			AbsoluteLayout.SetLayoutFlags(mBackGround, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(mBackGround, new Rectangle(0, 0, 1, 1));
			Children.Add(mBackGround);
			// メッセージ
			mMessage = new DordarioLabel()
			{
				DesignFont = casioTheme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
				FontSize = 22,
				TextColor = casioTheme.GetTextColor(AppTheme.COLOR_WORLD_ALTER_TEXT),
				Text = Resx.AppResources.no_map
			};
			double textWidth = dependency.GetMeasureText(mMessage);
			double textHeight = dependency.GetHeight2(mMessage, -1);
			double diff = dependency.GetFontMetricsDescent(mMessage.DesignFont, mMessage.FontSize);

			AbsoluteLayout.SetLayoutFlags(mMessage, AbsoluteLayoutFlags.None);
			// The descent is subtracted from the measured height before centring. With offset 20,
			// map height 200, text height 30 and descent 6, baseY = 20 + (200 - 24) / 2 = 108.
			double baseY = aTopOffset + (aHeightMap - (textHeight - diff)) / 2;
			AbsoluteLayout.SetLayoutBounds(mMessage, new Rectangle((aWidth - textWidth) / 2, baseY, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			Children.Add(mMessage);
		}
	}
}
