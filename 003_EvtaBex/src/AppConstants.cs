/*
 * Holds the status bar background colour and the image name of the settings bar button.
 */
using Xamarin.Forms;

namespace EvtaBex
{
	public sealed class AppConstants
	{
		public AppConstants()
		{
		}

		public static readonly Color STATUS_BAR_BACKGROUND_COLOR = Color.FromHex("0D2D5B");

		public static string BARBUTTON_SETTINGS = "cmn_barbutton_setting.png";

	}
}
