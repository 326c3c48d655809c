/*
 * Supplies a theme as fixed lookup tables of colors, fonts, image names and texts that controls
 * and pages fetch by string key. The constructor fills six private dictionaries once, and nothing
 * here changes them afterwards. Each getter is a plain indexer lookup into one table, so the same
 * key can give different values depending on the getter: COLOR_SEND_BUTTON yields a blue text
 * color but a white background. Keys are either the constants declared here or theme keys exposed
 * by the control classes.
 */
using System.Collections.Generic;

using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
	/// <summary>
	/// Theme passed to the Dordario controls through IDordarioTheme; every value comes from one of
	/// the tables built in the constructor.
	/// </summary>
	public class AppTheme : IDordarioTheme
	{
		/// <summary>
		/// Each constant's value equals its own name, and that string is what the getters match.
		/// One constant may be a key in both the text and background tables with unrelated values.
		/// </summary>
		public static readonly string COLOR_SEND_BUTTON = "COLOR_SEND_BUTTON";
		public static readonly string COLOR_SEND_DISABLED = "COLOR_SEND_DISABLED";
		public static readonly string COLOR_BACKGROUND = "COLOR_BACKGROUND";
		public static readonly string COLOR_SEND_WATCH = "COLOR_SEND_WATCH";
		public static readonly string COLOR_GROUP_TITLE = "COLOR_GROUP_TITLE";
		public static readonly string COLOR_CELL = "COLOR_CELL";
		public static readonly string COLOR_CELL_TEXT = "COLOR_CELL_TEXT";
		public static readonly string COLOR_CELL_SUBTEXT = "COLOR_CELL_SUBTEXT";
		public static readonly string COLOR_CELL_BLUETEXT = "COLOR_CELL_BLUETEXT";
		public static readonly string COLOR_CELL_FATALTEXT = "COLOR_CELL_FATALTEXT";
		public static readonly string COLOR_DESCRIPTION_TEXT = "COLOR_DESCRIPTION_TEXT";
        public static readonly string COLOR_BACKGROUND_OVERLAY = "COLOR_BACKGROUND_OVERLAY";
		public static readonly string COLOR_GUIDE_CATE_ON = "COLOR_GUIDE_CATE_ON";
        public static readonly string COLOR_GUIDE_CATE_OFF = "COLOR_GUIDE_CATE_OFF";
        public static readonly string COLOR_GUIDE_BALLOON_TITLE = "COLOR_GUIDE_BALLOON_TITLE";
        public static readonly string COLOR_GUIDE_BALLOON_DETAIL = "COLOR_GUIDE_BALLOON_DETAIL";
        public static readonly string COLOR_POPUP = "COLOR_POPUP";
        public static readonly string COLOR_BACKGROUND_ENTRY = "COLOR_BACKGROUND_ENTRY";
        public static readonly string COLOR_WORLD_GROUP_TITLE = "COLOR_WORLD_GROUP_TITLE";
        public static readonly string COLOR_WORLD_CELL_TEXT = "COLOR_WORLD_CELL_TEXT";
        public static readonly string COLOR_WORLD_CELL_SUBTEXT = "COLOR_WORLD_CELL_SUBTEXT";
        public static readonly string COLOR_WORLD_LIST_INDEX = "COLOR_WORLD_LIST_INDEX";
		public static readonly string COLOR_WORLD_AREA_TEXT = "COLOR_WORLD_AREA_TEXT";
		public static readonly string COLOR_WORLD_AREA_SUBTEXT = "COLOR_WORLD_AREA_SUBTEXT";
		public static readonly string COLOR_WORLD_AREA_BACKGROUND = "COLOR_WORLD_AREA_BACKGROUND";
		public static readonly string COLOR_WORLD_AREA_BORDER = "COLOR_WORLD_AREA_BORDER";
		public static readonly string COLOR_WORLD_HOME_UNSELECT = "COLOR_WORLD_HOME_UNSELECT";
		public static readonly string COLOR_WORLD_HOME_SELECTED = "COLOR_WORLD_HOME_SELECTED";
		public static readonly string COLOR_WORLD_HOME_TIMEZONE = "COLOR_WORLD_HOME_TIMEZONE";
		public static readonly string COLOR_WORLD_HOME_DST = "COLOR_WORLD_HOME_DST";
		public static readonly string COLOR_WORLD_HOME_SUMMERTIME = "COLOR_WORLD_HOME_SUMMERTIME";
		public static readonly string COLOR_WORLD_ALTER_TEXT = "COLOR_WORLD_ALTER_TEXT";
		public static readonly string COLOR_SLIDER_THUMB = "COLOR_SLIDER_THUMB";
		public static readonly string COLOR_SLIDER_MIN_TRACK = "COLOR_SLIDER_MIN_TRACK";
        public static readonly string COLOR_SLIDER_MAX_TRACK = "COLOR_SLIDER_MAX_TRACK";
        public static readonly string COLOR_UNSET_BUTTON = "COLOR_UNSET_BUTTON";
        public static readonly string COLOR_STATUS_CHEVRON_BUTTON = "COLOR_STATUS_CHEVRON_BUTTON";
        public static readonly string COLOR_STATUS_PAGE_TAB_ACTIVE = "COLOR_STATUS_PAGE_TAB_ACTIVE";
        public static readonly string COLOR_STATUS_PAGE_TAB_INACTIVE = "COLOR_STATUS_PAGE_TAB_INACTIVE";
        public static readonly string COLOR_STATUS_ADJUST_TEXT = "COLOR_STATUS_ADJUST_TEXT";
        public static readonly string COLOR_STATUS_ADJUST_SEPARATOR = "COLOR_STATUS_ADJUST_SEPARATOR";
        public static readonly string COLOR_STATUS_UPDATE_SEPARATOR = "COLOR_STATUS_UPDATE_SEPARATOR";
        public static readonly string COLOR_STATUS_UPDATE_LIST_HEADER = "COLOR_STATUS_UPDATE_LIST_HEADER";
        public static readonly string COLOR_PRIVACY_NOTICE_BASE_BORDER = "COLOR_PRIVACY_NOTICE_BASE_BORDER";

		/// <summary>
		/// Font keys; GetDesignFont maps each to a font name constant held on DordarioLabel.
		/// </summary>
		public static readonly string FONT_HIRA_W6 = "FONT_HIRA_W6";
		public static readonly string FONT_CO2_REGULAR = "FONT_CO2_REGULAR";
		public static readonly string FONT_ALPHA_REGULAR = "FONT_ALPHA_REGULAR";
		public static readonly string FONT_ALPHA_MEDIUM = "FONT_ALPHA_MEDIUM";
		public static readonly string FONT_ALPHA_LIGHT = "FONT_ALPHA_LIGHT";

		/// <summary>
		/// Image keys; GetImageString maps each to an image resource name.
		/// </summary>
		public static readonly string IMAGE_SEND_WATCH = "IMAGE_SEND_WATCH";
		public static readonly string IMAGE_WORLD_HOME_DST = "IMAGE_WORLD_HOME_DST";
        public static readonly string IMAGE_SETTING_INDICATOR = "IMAGE_SETTING_INDICATOR";
        public static readonly string IMAGE_CELL_CHECK = "IMAGE_CELL_CHECK";
        public static readonly string IMAGE_SOUND_OFF = "IMAGE_SOUND_OFF";
        public static readonly string IMAGE_SOUND_MAX = "IMAGE_SOUND_MAX";
		public static readonly string IMAGE_BARBUTTON_EXCHANGE = "IMAGE_BARBUTTON_EXCHANGE";
		public static readonly string IMAGE_WORLD_ALTER_BACKGROUND = "IMAGE_WORLD_ALTER_BACKGROUND";
        public static readonly string IMAGE_STATUS_GRAPH_POINT = "IMAGE_STATUS_GRAPH_POINT";


		/// <summary>
		/// Foreground colors, read only by GetTextColor.
		/// </summary>
		private Dictionary<string, Xamarin.Forms.Color> mTextColor;
		/// <summary>
		/// Fill colors, read only by GetBackgroundColor.
		/// </summary>
		private Dictionary<string, Xamarin.Forms.Color> mBackgroundColor;
		/// <summary>
		/// Theme font key to DordarioLabel font name.
		/// </summary>
		private Dictionary<string, string> mDesignFont;
		/// <summary>
		/// Key to image resource name; a value may be null.
		/// </summary>
		private Dictionary<string, string> mImageString;
        /// <summary>
        /// Key to display text.
        /// </summary>
        private Dictionary<string, string> mText;
        /// <summary>
        /// Key to BaseThemeColor, read by GetBaseThemeColor.
        /// </summary>
        private Dictionary<string, BaseThemeColor> mBaseThemeColor;


		public AppTheme()
		{
			// Several entries repeat one color in different forms: FromRgb(1,93,165) and
			// FromHex("#015DA5") are the same, since 0x01=1, 0x5D=93 and 0xA5=165. FromRgba with
			// four int arguments takes alpha on a 0–255 scale, so 128 gives about 50% opacity. A
			// key listed twice in one initializer makes construction throw an ArgumentException.
			mTextColor = new Dictionary<string, Xamarin.Forms.Color>
			{
				{ DordarioLabel.ThemeKey, Color.White },
				{ DordarioButton.ThemeKey, Color.FromRgb(1,93,165) },
				{ DordarioDateView.ThemeKey, Color.White },
				{ DordarioDigitalClockView.ThemeKey, Color.White },
				{ DordarioEntry.ThemeKey, Color.White },
				{ COLOR_SEND_BUTTON, Color.FromHex("#015DA5") },
				{ COLOR_SEND_DISABLED, Color.White },
				{ COLOR_SEND_WATCH, Color.FromRgb(1,93,165) },
				{ COLOR_GROUP_TITLE, Color.FromRgb(204, 204, 204) },
				{ COLOR_CELL_TEXT, Color.White },
                { COLOR_CELL_SUBTEXT, Color.FromRgb(204, 204, 204) },
				{ COLOR_CELL_BLUETEXT, Color.FromRgb(0, 168, 255) },
				{ COLOR_CELL_FATALTEXT, Color.FromRgb(0, 168, 255) },
                { COLOR_DESCRIPTION_TEXT, Color.FromRgb(255, 255, 255) },
				{ DordarioDemoEscapeButton.ThemeKey, Color.White },
                { DordarioNavigationBar.ThemeKey, Color.FromRgb(255, 255, 255) },
				{ COLOR_POPUP, Color.FromRgb(51, 51, 51) },
                { COLOR_WORLD_GROUP_TITLE, Color.FromRgb(51, 51, 51) },
                { COLOR_WORLD_CELL_TEXT, Color.White },
                { COLOR_WORLD_CELL_SUBTEXT, Color.FromRgb(119, 119, 119) },
                { COLOR_WORLD_LIST_INDEX, Color.White },
                { COLOR_WORLD_AREA_TEXT, Color.FromRgb(51, 51, 51)},
                { COLOR_WORLD_AREA_SUBTEXT, Color.FromRgb(153, 153, 153) },
                { COLOR_WORLD_HOME_UNSELECT, Color.FromRgb(87, 100, 118) },
                { COLOR_WORLD_HOME_SELECTED, Color.FromRgb(0, 140, 212) },
                { COLOR_WORLD_HOME_TIMEZONE, Color.White },
                { COLOR_WORLD_HOME_DST, Color.FromRgb(1,93,165) },
                { COLOR_WORLD_HOME_SUMMERTIME, Color.White },
                { COLOR_WORLD_ALTER_TEXT, Color.FromRgba(204, 204, 204, 128) },
				{ COLOR_GUIDE_BALLOON_TITLE, Color.White },
				{ COLOR_GUIDE_BALLOON_DETAIL, Color.FromRgb(1,93,165) },
				{ COLOR_UNSET_BUTTON, Color.White },
                { COLOR_STATUS_CHEVRON_BUTTON, Color.FromRgb(0, 140, 213) },
                { COLOR_STATUS_ADJUST_TEXT, Color.FromRgb(0, 140, 213) },
                { COLOR_STATUS_UPDATE_LIST_HEADER, Color.FromRgb(0, 140, 213) },
                {DordarioHomeStatusGraphView.ThemeKey_Label, Color.White},
			};
            // FromRgba(53,100,169,80) uses the int overload, so alpha 80 is about 31% opacity.
            // FromRgba(0,0,0,0.3f) resolves to the double overload because of the float, giving
            // alpha 0.3 with channels on a 0–1 scale. Keys such as COLOR_CELL exist only here, so
            // asking GetTextColor for them throws.
            mBackgroundColor = new Dictionary<string, Xamarin.Forms.Color>
			{
				{ DordarioLabel.ThemeKey, Color.Transparent },
				{ DordarioButton.ThemeKey, Color.White },
				{ DordarioDateView.ThemeKey, Color.Transparent },
				{ DordarioDigitalClockView.ThemeKey, Color.Transparent },
				{ DordarioEntry.ThemeKey, Color.Transparent },
				{ DordarioImageButton.ThemeKey, Color.Transparent },
				{ DordarioSeparator.ThemeKey, Color.FromRgb(1, 93, 165) },
                { DordarioSettingLineButton.ThemeKey, Color.FromRgb(19, 64, 126) },
				{ DordarioNavigationBarButton.ThemeKey, Color.Transparent },
                { DordarioDemoEscapeButton.ThemeKey, Color.FromRgba(0, 0, 0, 0.3f) },
                {DordarioSwitch.ThemeKeyTrackOnKey, Color.FromRgb(0, 168, 255) },
                {DordarioSwitch.ThemeKeyTrackOffKey, Color.Black },
                {DordarioNavigationBar.ThemeSearchBackgroundColor, Color.FromRgb(6, 30, 61) },
                {DordarioGraphImage.ThemeKey, Color.FromRgba(53, 100, 169, 80) },
                {DordarioGraphImage.ThemeKeyOffset, Color.FromRgb(17, 45, 87) },
                {DordarioGraphView.ThemeKeyLine, Color.FromRgb(0, 140, 212) },
                {DordarioGraphView.ThemeKeyCurrent, Color.FromRgb(240, 156, 11) },
                {DordarioHomeStatusGraphView.ThemeKey_CurrentLine, Color.White },
				{ COLOR_SEND_BUTTON, Color.White },
				{ COLOR_SEND_DISABLED, Color.FromHex("#576C8B") },
				{ COLOR_SEND_WATCH, Color.White },
				{ COLOR_CELL, Color.FromRgb(19, 64, 126) },
                { COLOR_BACKGROUND_OVERLAY, Color.FromRgba(0, 0, 0, 0.3) },
                { DordarioNavigationBar.ThemeKey, Color.FromRgb(13, 45, 91) },
                { COLOR_GUIDE_CATE_ON, Color.FromRgb(1, 93, 165) },
                { COLOR_GUIDE_CATE_OFF, Color.FromRgb(19, 64, 126) },
                { COLOR_POPUP, Color.FromRgb(51, 51, 51) },
                { COLOR_BACKGROUND_ENTRY, Color.FromRgb(6, 30, 61) },
                { COLOR_WORLD_GROUP_TITLE, Color.White },
                { COLOR_WORLD_AREA_BACKGROUND, Color.White },
                { COLOR_WORLD_AREA_BORDER, Color.Transparent},
                { COLOR_WORLD_HOME_DST, Color.White},
                { COLOR_UNSET_BUTTON, Color.FromRgba(0, 0, 0, 0.3f) },
                { COLOR_SLIDER_THUMB, Color.White },
                { COLOR_SLIDER_MIN_TRACK, Color.FromRgb(0, 168, 255)},
                { COLOR_SLIDER_MAX_TRACK, Color.FromRgb(204, 204, 204)},
                { COLOR_STATUS_PAGE_TAB_ACTIVE, Color.FromRgb(1, 93, 165) },
                { COLOR_STATUS_PAGE_TAB_INACTIVE, Color.FromRgb(19, 64, 126) },
                { COLOR_STATUS_ADJUST_SEPARATOR, Color.FromRgb(0, 140, 213) },
                { COLOR_STATUS_UPDATE_SEPARATOR, Color.FromRgb(13, 95, 163) },
                { COLOR_STATUS_UPDATE_LIST_HEADER, Color.FromRgb(15, 46, 90) },
                { COLOR_PRIVACY_NOTICE_BASE_BORDER, Color.FromHex("0d5fa3") },
			};
			// Only these five keys resolve; every value is a font name constant from
			// DordarioLabel.
			mDesignFont = new Dictionary<string, string>
			{
				{ FONT_HIRA_W6, DordarioLabel.HIRA_KAKU_PRO_N_W6 },
				{ FONT_CO2_REGULAR, DordarioLabel.CO2_REGULAR },
				{ FONT_ALPHA_REGULAR, DordarioLabel.ROBOTO_REGULAR },
				{ FONT_ALPHA_MEDIUM, DordarioLabel.ROBOTO_MEDIUM },
				{ FONT_ALPHA_LIGHT, DordarioLabel.ROBOTO_LIGHT },
            };

            // ThemeRightImageKey maps to null, so GetImageString returns null for it instead of
            // throwing, and callers must handle a missing right-hand image.
            mImageString = new Dictionary<string, string>
			{
				{ DordarioNavigationBar.ThemeLeftImageKey, "cmn_barbutton_back" },
				{ DordarioNavigationBar.ThemeRightImageKey, null},
				{ DordarioDemoEscapeButton.ThemeKey, "cmn_icon_close_demo" },
				{ IMAGE_SEND_WATCH, "cmn_button_icon_send_watch" },
				{ IMAGE_WORLD_HOME_DST, "cmn_selectbox_icon" },
				{ IMAGE_SETTING_INDICATOR, "cmn_cell_disclosure_indicator" },
				{ IMAGE_CELL_CHECK, "cmn_cell_check" },
				{ IMAGE_BARBUTTON_EXCHANGE, "cmn_barbutton_exchange" },
				{ IMAGE_SOUND_OFF, "cmn_cell_icon_sound_off" },
				{ IMAGE_SOUND_MAX, "cmn_cell_icon_sound" },
                { IMAGE_WORLD_ALTER_BACKGROUND, "cmn_renlelor_nomap_bg" },
                { IMAGE_STATUS_GRAPH_POINT, "cmn_graph_point_orange" },
            };

            // The escape-button text is a fixed literal, while the cancel text is read from the
            // resource class, so only the cancel text can vary with the resource culture.
            mText = new Dictionary<string, string>
           {
                { DordarioDemoEscapeButton.ThemeKey, "解除" },
                { DordarioNavigationBar.ThemeCancelTextKey, Resx.AppResources.cancel },
            };
            // Only the list view key resolves; any other key passed to GetBaseThemeColor throws.
            mBaseThemeColor = new Dictionary<string, BaseThemeColor>
            {
                { DordarioListView.ThemeKey, BaseThemeColor.White },
            };
        }

		/// <summary>
		/// An unknown key throws KeyNotFoundException and a null key throws ArgumentNullException;
		/// the background table is never consulted as a fallback.
		/// </summary>
		public Xamarin.Forms.Color GetTextColor(string aControlName)
		{
			return mTextColor[aControlName];
		}

		/// <summary>
		/// Same lookup rules as GetTextColor; COLOR_CELL_TEXT, for example, exists only in the text
		/// table and throws here.
		/// </summary>
		public Xamarin.Forms.Color GetBackgroundColor(string aControlName)
		{
			return mBackgroundColor[aControlName];
		}

		/// <summary>
		/// Returns a DordarioLabel font name for one of the FONT_ keys; any other key throws.
		/// </summary>
		public string GetDesignFont(string aControlName)
		{
			return mDesignFont[aControlName];
		}

		/// <summary>
		/// Returns null for keys mapped to null and throws for keys not in the table.
		/// </summary>
		public string GetImageString(string aControlName)
		{
			return mImageString[aControlName];
		}

		/// <summary>
		/// Only the two keys in mText resolve.
		/// </summary>
		public string GetText(string aControlName)
		{
			return mText[aControlName];
		}

        /// <summary>
        /// Throws for any key other than the list view key.
        /// </summary>
        public BaseThemeColor GetBaseThemeColor(string aControlName)
        {
            return mBaseThemeColor[aControlName];
        }
	}
}
