/*
 * Builds the find-me settings screen from three parts: an explanatory text, a row showing the
 * chosen sound that opens a sound-selection page, and a volume slider bound to FindMeManager.
 * CreateLayout runs once from the constructor and creates the label and slider that Updata later
 * refreshes, so it must run before the page first appears. Each time the page begins to appear,
 * Updata rereads the shared FindMeManager.Instance, which is how a sound picked on the next page
 * shows up on return. Slider moves go straight into FindMeManager.FindMeVolume, with no separate
 * save step on this page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvtaBex.Resx;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
	class SettingsPhoneFinderPage : GarrezoAppPage
	{
		#region UI part

		/// <summary>
		/// Kept as a field so Updata can replace its text with the current sound name after
		/// returning from the selection page.
		/// </summary>
		DordarioLabel soundName;

		FindMeManager mFindMeManager;

		/// <summary>
		/// Kept as a field so Updata can resync it, and its ValueChanged handler is the only place
		/// this page writes the volume.
		/// </summary>
		DordarioSlider mVolumeSlider;

		#endregion

		#region Public delegate functions


		protected override String ScreenNameForAnalytics {
			get { return ScreenNameResources.phone_finder_settings; }
		}

		#endregion
		#region Create instance

		public SettingsPhoneFinderPage ()
		{
			this.Title = AppResources.phone_finder_settings;

			this.StatusBarBackgroundVisible = true;

			CreateLayout ();
		}

		protected override void OnAppearingStarted ()
		{
			base.OnAppearingStarted ();

			// Refreshes on every appearance, not just the first, so values changed while this page
			// was covered are shown.
			Updata ();
		}

		protected override void OnAppearingFinished ()
		{
			base.OnAppearingFinished ();
		}

		protected override void OnDisappearingStarted ()
		{
			base.OnDisappearingStarted ();
		}

		protected override void OnDisappearingFinished ()
		{
			base.OnDisappearingFinished ();
		}

		void CreateLayout ()
		{
			var ui = App.Model.AppTheme ();

			mFindMeManager = FindMeManager.Instance;

			DordarioLabel lableDescription = new DordarioLabel () {
				AutomationId = "ATLabel_Description",
				LineSpacingExtra = 3,
				Style = SettingsStyle.DescriptionTextStyle (),
				Text = AppResources.using_your_watch_you_can_trigger_your,

				Margin = new Thickness (15, 45, 15, 30)
			};
			AbsoluteLayout.SetLayoutFlags (lableDescription, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds (lableDescription, new Rectangle (0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			soundName = new DordarioLabel () {
				AutomationId = "ATLabel_SoundName",
				TextColor = ui.GetTextColor (AppTheme.COLOR_CELL_SUBTEXT),
				Style = SettingsStyle.SettingCellStatusStyle (),
				Ellipsize = DordarioLabel.DordarioLabelTruncate.End,
				MaxLines = 1,
				HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End
			};
			soundName.Text = mFindMeManager.FindMeInfo.Name;

			// The same soundName instance is placed inside the button, so later text changes made
			// through the field show up in the row.
			var selectSoundButton = CreateLineButton (soundName);
			selectSoundButton.Clicked += (s, a) => {
				// Move next page
				SettingsSelectSoundPage nextPage = new SettingsSelectSoundPage ();
				// The pushed page gets no callback, so the new choice reaches this page only
				// through Updata when it reappears.
				Navigation.Push (nextPage);
			};
			
			//Volume Display

			DordarioLabel labelVolume = new DordarioLabel () {
				AutomationId = "ATLabel_GroupVolume",
				Style = SettingsStyle.SettingGroupTitleStyle (),
				TextColor = ui.GetTextColor (AppTheme.COLOR_GROUP_TITLE),
				Text = AppResources.voume
			};

			//Volume Setting

			mVolumeSlider = new DordarioSlider () {
				AutomationId = "ATSlider_Volume",
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 0, 0),
				WidthRequest = App.Model.Navigation.ContentsArea.Width-72,
				Minimum = 0.5,
				Maximum = 1,
				ThumbTintColor = ui.GetBackgroundColor (AppTheme.COLOR_SLIDER_THUMB),
				MinimumTrackTintColor = ui.GetBackgroundColor (AppTheme.COLOR_SLIDER_MIN_TRACK),
				MaximumTrackTintColor = ui.GetBackgroundColor (AppTheme.COLOR_SLIDER_MAX_TRACK),
			};
			// The slider range is 0.5 to 1, so a stored volume outside it is clamped on display.
			// The handler is attached after this assignment, so this first assignment does not
			// write back.
			mVolumeSlider.Value = mFindMeManager.FindMeVolume;
			// Each change, including one caused by Updata assigning a different stored value, is
			// written to the manager at once.
			mVolumeSlider.ValueChanged += (object sender, ValueChangedEventArgs e) => {
				mFindMeManager.FindMeVolume = e.NewValue;
			};

			var stack = new StackLayout {
				Spacing = 5,
				HeightRequest = 45,
				Margin = new Thickness(0, 0, 0, 0),
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = ui.GetBackgroundColor(AppTheme.COLOR_CELL),
				Children = {
					new DordarioImage {
	                    AutomationId = "ATImage_VolumeMin",
	                    VerticalOptions = LayoutOptions.Center,
	                    Margin = new Thickness(15, 0, 0, 0),
						Source = (ImageSource)ui.GetImageString(AppTheme.IMAGE_SOUND_OFF),
					},
					mVolumeSlider,
					new DordarioImage {
	                    AutomationId = "ATImage_VolumeMax",
	                    VerticalOptions = LayoutOptions.Center,
						Margin = new Thickness(0, 0, 15, 0),
						Source = (ImageSource)ui.GetImageString(AppTheme.IMAGE_SOUND_MAX),
                    },
				}
			};

			var layout = new AbsoluteLayout ();

			layout.Children.Add (new StackLayout () {
				WidthRequest = App.Model.Navigation.ContentsArea.Width,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Children =
				{
					lableDescription,
					new DordarioSeparator(),
					selectSoundButton,
					new DordarioSeparator(),
					labelVolume,
					new DordarioSeparator(),
					stack,
					new DordarioSeparator(),	
				}
			});

			Content = layout;
		}
		#endregion

		#region overrides

		/// <summary>
		/// Called from OnAppearingStarted and relies on soundName and mVolumeSlider already
		/// existing from CreateLayout.
		/// </summary>
		void Updata () {
			mFindMeManager = FindMeManager.Instance;

			soundName.Text = mFindMeManager.FindMeInfo.Name;

			// If the stored volume differs from the slider's current value, this raises
			// ValueChanged, which writes the slider's resulting value back to the manager.
			mVolumeSlider.Value = mFindMeManager.FindMeVolume;
		}

		/// <summary>
		/// Lays out a row 45 high using absolute x positions: the title at 15, the status label 30
		/// after the title, and a 15x15 indicator 30 from the right edge. A y of 0.5 with
		/// YProportional centres each child vertically.
		/// </summary>
		public static DordarioSettingLineButton CreateLineButton (DordarioLabel aSoundName) {

			var titleText = new DordarioLabel () {
				AutomationId = "ATLabel_SelectSound",
				Text = AppResources.sound_list,
				Style = SettingsStyle.SettingCellNameStyle ()
			};
			// The measured title width drives the x position and the width of the status label.
			double width = DependencyService.Get<IDependencyUtils> ().GetMeasureText (titleText);
			AbsoluteLayout.SetLayoutFlags (titleText, AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds (titleText, new Rectangle (15, 0.5, width + 5, AbsoluteLayout.AutoSize));

			// Example: a content width of 360 and a title width of 100 give 360 - 180 = 180, so
			// the status label runs from x 145 to 325 and ends before the indicator at x 330.
			double statusWidth = App.Model.Navigation.ContentsArea.Width - (15 + width + 5 + 30 + 15 + 15);

			AbsoluteLayout.SetLayoutFlags (aSoundName, AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds (aSoundName, new Rectangle (15 + width + 30, 0.5, statusWidth, AbsoluteLayout.AutoSize));

			var img = new DordarioImage () {
				Style = SettingsStyle.SettingCellIndicatorStyle (App.Model.AppTheme ())
			};
			AbsoluteLayout.SetLayoutFlags (img, AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds (img, new Rectangle (App.Model.Navigation.ContentsArea.Width - 30, 0.5, 15, 15));

			DordarioSettingLineButton button = new DordarioSettingLineButton () {
				AutomationId = "ATButton_SelectSound",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 45,
			};

			button.Children.Add (titleText);
			button.Children.Add (aSoundName);
			button.Children.Add (img);

			return button;
		}
		#endregion
	}
}
