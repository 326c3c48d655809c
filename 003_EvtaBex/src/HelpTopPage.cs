/*
 * Builds a help menu screen as a scrolling column: an explanatory label, an illustration, a second
 * label, then a list of tappable rows. Each topic row pushes its own help page, and a final row
 * asks for confirmation before opening the help website. The constructor sets the title and status
 * bar flag and then builds everything once through InitLayout. InitLayout picks the Android or iOS
 * row builder from Device.RuntimePlatform, and both builders create their topic rows through
 * CreateLineButton. The Android list has eight topic rows, while the iOS list has six because it
 * leaves out the power-save and cannot-connect rows.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using Realms;
using EvtaBex.Resx;

namespace EvtaBex
{
	/// <summary>
	/// Help top page.
	/// </summary>
	class HelpTopPage : GarrezoAppPage
	{
		/// <summary>
		/// The m scroll view.
		/// </summary>
		ScrollView mScrollView;

		/// <summary>
		/// Gets the name of the screen name for analytics.
		/// </summary>
		/// <value>The name of the screen name for analytics.</value>
		protected override string ScreenNameForAnalytics {
			get {
				// Resource string that names this screen for analytics, used by the base page
				// class.
				return ScreenNameResources.help;
			}
		}

		public HelpTopPage()
		{
			// Title and status bar flag are set before InitLayout builds the content.
			Title = AppResources.help;
			StatusBarBackgroundVisible = true;

			InitLayout();
		}

		protected override void OnAppearingStarted()
		{
			// Base handling runs first, and then the status bar color is applied each time the
			// page starts appearing rather than once in the constructor.
			base.OnAppearingStarted();

			Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
		}

		void InitLayout()
		{
			var width = App.Model.Navigation.ContentsArea.Width - 65;

			var theme = App.Model.AppTheme();

			// Margin is 15 on the left and right, 45 above and 30 below, so the text sits well
			// below the navigation bar and apart from the image under it.
			var alertLabel = new DordarioLabel() { AutomationId = "ATLabel_Text1", Style = SettingsStyle.DescriptionTextStyle(), Margin = new Thickness(15, 45, 15, 30), Text = AppResources.if_the_devices_continue_to_be, TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT), LineSpacingExtra = 3d };
			AbsoluteLayout.SetLayoutFlags(alertLabel, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(alertLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// Centered horizontally. The source is an image resource name that the platform
			// resolves.
			var image = new DordarioImage{ HorizontalOptions = LayoutOptions.Center, Source = "cmn_figure_help_smartphone" };

			// Second description shown under the image, with 30 above and 35 below before the row
			// list begins.
			var screenOffLabel = new DordarioLabel() { AutomationId = "ATLabel_Text2", Text = AppResources.turn_the_phone_s_power_off, TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT), Style = SettingsStyle.DescriptionTextStyle(), LineSpacingExtra = 3d, Margin = new Thickness(15, 30, 15, 35) };
			AbsoluteLayout.SetLayoutFlags(screenOffLabel, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(screenOffLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			StackLayout lineStackLayout;

			// Only Android gets the longer list. Every other platform, not just iOS, falls through
			// to the iOS builder.
			if(Device.RuntimePlatform == Device.Android){
				lineStackLayout = CreateAndroidLineStackLayout();
			}else
			{
				lineStackLayout = CreateiOSLineStackLayout();
			}

			// The child order sets the top-to-bottom order on screen. Spacing 0 means all gaps
			// come from the children's margins. The trailing 38-unit BoxView leaves empty space
			// under the last row when scrolled to the end.
			mScrollView = new ScrollView
			{ 
				Content = new StackLayout
				{ 
					Spacing = 0, 
					Children = { 
						alertLabel, 
						image, 
						screenOffLabel, 
						lineStackLayout, 
						new BoxView { HeightRequest = 38 }
					} 
				} 
			};

			// The scroll view is kept in mScrollView and becomes the whole page content.
			Content = mScrollView;
		}

		StackLayout CreateAndroidLineStackLayout()
		{

			var theme = App.Model.AppTheme();

			// The second argument becomes the automation ID suffix. For example, "ModelChange"
			// yields "ATLabel_ModelChange" and "ATButton_ModelChange".
			DordarioSettingLineButton modelChangeButton = CreateLineButton(AppResources.if_you_change_the_model, "ModelChange");
			// Each tap builds a new help page instance and pushes it, so the same topic tapped
			// twice gives two separate pages.
			modelChangeButton.Clicked += (s, a) => {
				var older = new HelpModelChangePage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton locationInfoButton = CreateLineButton(AppResources.about_setting_of_location_service, "LocationInfo");
			locationInfoButton.Clicked += (s, a) => {
				var older = new HelpLocationInfoPage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton powerSaveButton = CreateLineButton(AppResources.when_the_smartphone_is_set_to_the_power, "PowerSave");
			powerSaveButton.Clicked += (s, a) => {
				var older = new HelpPowerSavePage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton cannotConectButton = CreateLineButton(AppResources.you_cannot_connect_when_the_app, "CannotConect");
			cannotConectButton.Clicked += (s, a) => {
				var older = new HelpCannotConnectPage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton anotherPhoneButton = CreateLineButton(AppResources.if_the_watch_has_been, "AnotherPhone");

			anotherPhoneButton.Clicked += (s, a) => {
				var older = new HelpAnotherPhonePage();
				Navigation.Push(older);
			};


			DordarioSettingLineButton anotherWatchButton = CreateLineButton(AppResources.if_this_app_has_been, "AnotherWatch");

			anotherWatchButton.Clicked += (s, a) => {
				var older = new HelpAnotherWatchPage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton repeatingButton = CreateLineButton(AppResources.clear_the_pairing_information, "Repeating");

			repeatingButton.Clicked += (s, a) => {
				var older = new HelpRepeatingPage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton reInstallButton = CreateLineButton(AppResources.delete_and_reinstall_this_application, "ReInstall");

			reInstallButton.Clicked += (s, a) => {
				var older = new HelpReInstallPage();
				Navigation.Push(older);
			};


			// The help-site row is built by hand instead of through CreateLineButton. It has no
			// indicator image, uses the single-cell style and colors its label with the theme's
			// blue cell text color.
			StackLayout contents = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 0,
				Children= 
				{
					new DordarioLabel() {AutomationId = "ATLabel_HelpSite", Style = SettingsStyle.SettingCellNameStyle(), TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_BLUETEXT), Text = AppResources.go_to_help_site},
				},
			};

			// Flags All with bounds (0, 0, 1, 1) make the content fill the button's full width and
			// height.
			AbsoluteLayout.SetLayoutFlags(contents, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(contents, new Rectangle(0, 0, 1, 1));

			DordarioSettingLineButton helpSiteButton = new DordarioSettingLineButton
			{
				AutomationId = "ATButton_HelpSite",
				Style = SettingsStyle.SettingCellSingleStyle(),
				Children =
				{ 
					contents,
				}
			};

			// The handler is async because it awaits the confirmation dialog. DisplayAlert returns
			// true only for the OK button. A null title shows just the message.
			helpSiteButton.Clicked += async (s, a) => {
				var message = AppResources.display_help_site;
				var result = await DisplayAlert(null, message, AppResources.ok, AppResources.cancel);
				if (result) {
					// Reached only after the user confirms. The URI comes from a localized
					// resource string, so each language can point to its own site.
					Device.OpenUri(new Uri(AppResources.uri_help_site));
				}
			};

			// Plain separators sit at the top and bottom of the group, and line-style separators
			// sit between rows. Adding a row means adding a line separator next to it to keep this
			// pattern.
			StackLayout androidSettingsLayout = new StackLayout
			{
				Style = SettingsStyle.SettingGroupStyle(theme),
				Children = 
				{
					new DordarioSeparator(),
					modelChangeButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					locationInfoButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					powerSaveButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					cannotConectButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					anotherPhoneButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					anotherWatchButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					repeatingButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					reInstallButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					helpSiteButton,
					new DordarioSeparator()
				}
			};

			return androidSettingsLayout;

		}

		/// <summary>
		/// Same structure and handlers as the Android builder, but without the power-save and
		/// cannot-connect rows. The order of the remaining rows is unchanged.
		/// </summary>
		StackLayout CreateiOSLineStackLayout()
		{
			var theme = App.Model.AppTheme();
			DordarioSettingLineButton modelChangeButton = CreateLineButton(AppResources.if_you_change_the_model, "ModelChange");
			modelChangeButton.Clicked += (s, a) => {
				var older = new HelpModelChangePage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton locationInfoButton = CreateLineButton(AppResources.about_setting_of_location_service, "LocationInfo");
			locationInfoButton.Clicked += (s, a) => {
				var older = new HelpLocationInfoPage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton anotherPhoneButton = CreateLineButton(AppResources.if_the_watch_has_been, "AnotherPhone");

			anotherPhoneButton.Clicked += (s, a) => {
				var older = new HelpAnotherPhonePage();
				Navigation.Push(older);
			};


			DordarioSettingLineButton anotherWatchButton = CreateLineButton(AppResources.if_this_app_has_been, "AnotherWatch");

			anotherWatchButton.Clicked += (s, a) => {
				var older = new HelpAnotherWatchPage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton repeatingButton = CreateLineButton(AppResources.clear_the_pairing_information, "Repeating");

			repeatingButton.Clicked += (s, a) => {
				var older = new HelpRepeatingPage();
				Navigation.Push(older);
			};

			DordarioSettingLineButton reInstallButton = CreateLineButton(AppResources.delete_and_reinstall_this_application, "ReInstall");

			reInstallButton.Clicked += (s, a) => {
				var older = new HelpReInstallPage();
				Navigation.Push(older);
			};



			StackLayout contents = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 0,
				Children= 
				{
					new DordarioLabel() {AutomationId = "ATLabel_HelpSite", Text = AppResources.go_to_help_site , Style = SettingsStyle.SettingCellNameStyle(), TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_BLUETEXT)},
				},
			};

			AbsoluteLayout.SetLayoutFlags(contents, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(contents, new Rectangle(0, 0, 1, 1));

			DordarioSettingLineButton helpSiteButton = new DordarioSettingLineButton
			{
				AutomationId = "ATButton_HelpSite",
				Style = SettingsStyle.SettingCellSingleStyle(),
				Children =
				{ 
					contents,
				}
			};

			// Same confirm-then-open flow as on Android: nothing happens when the user cancels.
			helpSiteButton.Clicked += async (s, a) => {
				var message = AppResources.display_help_site;
				var result = await DisplayAlert(null, message, AppResources.ok, AppResources.cancel);
				if (result) {
					Device.OpenUri(new Uri(AppResources.uri_help_site));
				}
			};

			// Six topic rows plus the help-site row, framed by separators as in the Android list.
			StackLayout androidSettingsLayout = new StackLayout
			{
				Style = SettingsStyle.SettingGroupStyle(theme),
				Children = 
				{
					new DordarioSeparator(),
					modelChangeButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					locationInfoButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					anotherPhoneButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					anotherWatchButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					repeatingButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					reInstallButton,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					helpSiteButton,
					new DordarioSeparator()
				}
			};

			return androidSettingsLayout;

		}

		/// <summary>
		/// Builds one help-topic row: a label followed by an indicator image in a horizontal stack,
		/// wrapped in a button. The caller attaches the Clicked handler. Both builders call this
		/// once per topic.
		/// </summary>
		DordarioSettingLineButton CreateLineButton(string aText, string aAutoMationID)
		{

			// The available width is the navigation content area minus 65. For example, a width of
			// 375 gives 310, which is passed with the label to the button style.
			var width = App.Model.Navigation.ContentsArea.Width - 65;


			var label = new DordarioLabel()
			{
				AutomationId = "ATLabel_" + aAutoMationID,
				Style = SettingsStyle.SettingCellNameStyle(),
				Margin = new Thickness(0, 15, 20, 15),
				LineSpacingExtra = 3,
				Text = aText,
			};

			StackLayout contents = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 0,
				Children = 
				{
					label,
					new DordarioImage { Style = SettingsStyle.SettingCellIndicatorStyle() },
				},
			};

			// The contents stretch over the entire button so that any point of the row responds to
			// a tap.
			AbsoluteLayout.SetLayoutFlags(contents, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(contents, new Rectangle(0, 0, 1, 1));

			DordarioSettingLineButton button = new DordarioSettingLineButton()
			{
				AutomationId = "ATButton_" + aAutoMationID,
				Style = SettingsStyle.SettingHelpButton(label, width),
				Children =
				{ 
					contents,
				}
			};

			return button;
		}

		protected override void OnDisappearingFinished()
		{
			// Only defers to the base behavior. No extra cleanup is done when the page disappears.
			base.OnDisappearingFinished();
		}

		/// <summary>
		/// 画面遷移完了 画面描画完了を確認する
		/// </summary>
		/// <returns>true:完了</returns>
		public override bool VerifyLayoutCompletion()
		{
			// Delegates to the base class's stack-layout completion check.
			return base.VerifyStackLayoutCompletion();
		}
	}
}
