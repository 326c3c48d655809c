/*
 * Shows a settings screen for choosing a sound, with preset sounds as a radio group and user-added
 * music in a list below it. Tapping a preset or a music row makes it the FindMeManager's current
 * FindMeInfo and starts a preview through FindMeManager.Play. Tapping the same entry again stops
 * the preview, and a MusicTimer stops it on its own after 15 seconds. An edit mode, entered with
 * the Edit/Done buttons, dims the presets, blocks selection and shows remove buttons on music
 * rows. The navigation bar's right button opens a native music picker, whose results come back
 * through OnMusicPicked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

using DORDARIO_UI_Kit;
using SyraZo.Native;
using SyraZo;
using EvtaBex.Resx;

namespace EvtaBex
{
	/// <summary>
	/// Implements ICasioMusicPicker so that the picker launched from the navigation bar can hand
	/// its chosen items back to this page.
	/// </summary>
	public class SettingsSelectSoundPage: GarrezoAppPage, ICasioMusicPicker
	{
		DordarioRadioGroupContainer mRadioGroup;
		/// <summary>
		/// Each key is the child position of a preset's radio button inside mRadioGroup.
		/// UpdateSlectedItem and the edit-mode revert use this map to check the radio that matches
		/// the current URL.
		/// </summary>
		Dictionary<string /* URL */, int /* index */> mRadioGroupURLToIndexMap;
		/// <summary>
		/// Reverse of the URL map: turns the radio index from SelectRadioIndex back into the preset
		/// FindMeInfo to play.
		/// </summary>
		Dictionary<int /* index */, FindMeInfo /* info */> mRadioGroupIndexToInfoMap;

		DordarioLabel mGroupNameMusic;

		DordarioLabel mLabelEdit;
		DordarioLabel mLabelDone;
		DordarioCompoundControl mEditButton;
		DordarioCompoundControl mDoneButton;
		DordarioSeparator mSeparator;
		ListView mMusicListView;

		private FindMeManager FindMeManager { get; } = FindMeManager.Instance;

		private bool mEditFlag;

		private bool mPlaying;

		/// <summary>
		/// Index of the radio that was tapped last. Starting at -1 means the first radio tap never
		/// counts as a repeat tap, so it always plays.
		/// </summary>
		private int mSelectedButton = -1;

		/// <summary>
		/// Holds at most one timer at a time. MusicPlay replaces it and MusicStop clears it.
		/// </summary>
		MusicTimer mMusicTimer;

		/// <summary>
		/// Wraps mPlaying. Code here reads and writes either one with the same effect.
		/// </summary>
		bool Playing { get { return mPlaying; } set { mPlaying = value; } }

		protected override string ScreenNameForAnalytics => ScreenNameResources.sound_list;

		public SettingsSelectSoundPage()
		{
			Title = AppResources.sound_list;

			StatusBarBackgroundVisible = true;

			Content = InitLayout();
		}

		private AbsoluteLayout InitLayout()
		{
			var theme = App.Model.AppTheme();

			var soundTitle = new DordarioLabel
			{
				AutomationId = "ATLabel_GroupPreset",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(15, 31, 0, 0),
				FontSize = 11,
				TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
				Text = AppResources.sound,
			};
			AbsoluteLayout.SetLayoutFlags(soundTitle, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
			// The page is built as fixed vertical bands: preset header at 0–50, radio group at
			// 50–185, music header at 185–235, a 0.5 separator at 235 and the list from 235.5.
			AbsoluteLayout.SetLayoutBounds(soundTitle, new Rectangle(0, 0, 1, 50));

			mRadioGroup = CreateRadioGroup();
			AbsoluteLayout.SetLayoutFlags(mRadioGroup, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
			// These flags and bounds replace the ones CreateRadioGroup set, so the group gets a
			// fixed height of 135.
			AbsoluteLayout.SetLayoutBounds(mRadioGroup, new Rectangle(0, 50, 1, 135));

			mGroupNameMusic = new DordarioLabel
			{
				AutomationId = "ATLabel_GroupMusic",
				Margin = new Thickness(15, 31, 0, 0),
				FontSize = 11,
				TextColor = theme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
				Text = AppResources.music,
			};
			AbsoluteLayout.SetLayoutFlags(mGroupNameMusic, AbsoluteLayoutFlags.XProportional);
			// Uses only half the content width so the header does not run under the Edit/Done
			// button on the right.
			AbsoluteLayout.SetLayoutBounds(mGroupNameMusic, new Rectangle(0, 185, App.Model.Navigation.ContentsArea.Width / 2, 50));

			mLabelEdit = new DordarioLabel
			{
				AutomationId = "ATLabel_Edit",
				Margin = new Thickness(0, 31, 0, 0),
				HorizontalTextAlignment = TextAlignment.Center,
				Text = AppResources.edit,
				FontSize = 11,
			};
			AbsoluteLayout.SetLayoutFlags(mLabelEdit, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.SizeProportional);
			// With XProportional and SizeProportional, x 0.5 and size 1×1 make the label fill its
			// button with the text centred.
			AbsoluteLayout.SetLayoutBounds(mLabelEdit, new Rectangle(0.5, 0, 1, 1));

			mEditButton = new DordarioCompoundControl
			{
				AutomationId = "ATButton_Edit",
				BackgroundColor = Color.Transparent,
				ButtonClickDisablePeriod = 10,
				Children =
				{
					mLabelEdit
				}
			};

			// Edit and Done both toggle through ChangeButton. They sit at the same spot, and only
			// one is visible at a time.
			mEditButton.Clicked += (s, e) =>
			{
				ChangeButton();
			};

			var dependencyServiceEdit = DependencyService.Get<IDependencyUtils>();
			var editWidth = dependencyServiceEdit.GetMeasureText(mLabelEdit);
			// The button is sized to the measured text plus 20. Example: content width 375 and
			// text width 30 give x = 375 − 30 − 15 − 10 = 320 and width 50, so it ends at 370.
			AbsoluteLayout.SetLayoutBounds(mEditButton, new Rectangle(App.Model.Navigation.ContentsArea.Width - editWidth - 0.5 * 30 - 10, 185, editWidth + 20, 50));

			mLabelDone = new DordarioLabel
			{
				AutomationId = "ATLabel_Done",
				Margin = new Thickness(0, 31, 0, 0),
				HorizontalTextAlignment = TextAlignment.Center,
				Text = AppResources.done,
				FontSize = 11,
			};
			AbsoluteLayout.SetLayoutFlags(mLabelDone, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.SizeProportional);
			AbsoluteLayout.SetLayoutBounds(mLabelDone, new Rectangle(0.5, 0, 1, 1));

			mDoneButton = new DordarioCompoundControl
			{
				AutomationId = "ATButton_Done",
				BackgroundColor = Color.Transparent,
				ButtonClickDisablePeriod = 10,
				Children =
				{
					mLabelDone
				}
			};

			mDoneButton.Clicked += (s, e) =>
			{
				ChangeButton();
			};

			var dependencyServiceDone = DependencyService.Get<IDependencyUtils>();
			var doneWidth = dependencyServiceDone.GetMeasureText(mLabelDone);
			// Done is measured and placed the same way as Edit, so the two swap in place when one
			// is shown and the other hidden.
			AbsoluteLayout.SetLayoutBounds(mDoneButton, new Rectangle(App.Model.Navigation.ContentsArea.Width - doneWidth - 0.5 * 30 - 10, 185, doneWidth + 20, 50));

			mSeparator = new DordarioSeparator();
			AbsoluteLayout.SetLayoutFlags(mSeparator, AbsoluteLayoutFlags.XProportional);
			AbsoluteLayout.SetLayoutBounds(mSeparator, new Rectangle(0, 235, App.Model.Navigation.ContentsArea.Width, 0.5));

			mMusicListView = new ListView
			{
				SelectedItem = null,
				BackgroundColor = Color.Transparent,
				ItemsSource = CreateMusicList(),
				ItemTemplate = new DataTemplate(() =>
				{
					return new FindMeMusicItemCell(this);
				}),
				SeparatorVisibility = SeparatorVisibility.None,
				RowHeight = 45,
			};
			mMusicListView.ItemTapped += OnMusicListItemTapped;
			AbsoluteLayout.SetLayoutFlags(mMusicListView, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
			// Starts 0.5 below the separator so the two do not overlap.
			AbsoluteLayout.SetLayoutBounds(mMusicListView, new Rectangle(0, 235.5, 1, ListHeight()));

			var layout = new AbsoluteLayout
			{
				Children =
				{
					soundTitle,
					mRadioGroup,
					mGroupNameMusic,
					mEditButton,
					mDoneButton,
					mMusicListView,
					mSeparator
				}
			};
			AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));

			return layout;
		}

		/// <summary>
		/// The list fills the rest of the content area below y 235.5, minus 44.5, minus a further
		/// 20 on iOS. Example: with a content height of 600 this gives 320 on Android and 300 on
		/// iOS.
		/// </summary>
		double ListHeight()
		{
			switch(Device.RuntimePlatform) {

			case Device.Android:
				return App.Model.Navigation.ContentsArea.Height - 235.5 - 44.5;

			case Device.iOS:
				return App.Model.Navigation.ContentsArea.Height - 235.5 - 44.5 - 20;
			}

			return App.Model.Navigation.ContentsArea.Height - 235.5 - 44.5;
		}

		/// <summary>
		/// Builds one radio per preset, with separators between them, and fills both lookup maps.
		/// </summary>
		DordarioRadioGroupContainer CreateRadioGroup()
		{
			var theme = App.Model.AppTheme();

			mRadioGroup = new DordarioRadioGroupContainer
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
				Margin = new Thickness(0, 0, 0, 0),
			};
			AbsoluteLayout.SetLayoutFlags(mRadioGroup, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mRadioGroup, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize));

			mRadioGroup.OnSelected += (s, e) =>
			{
				// In edit mode a tap is undone at once: the radio for the current preset is
				// checked again, or none if the current sound is music.
				if (mEditFlag) {
					if (FindMeManager.FindMeInfo.SoundType == FindMeSoundType.Preset) {
						mRadioGroup.InitRadioButton(mRadioGroupURLToIndexMap[FindMeManager.FindMeInfo.URL]);
					} else {
						mRadioGroup.InitRadioButton(-1);
					}

				} else {
					// Null tells SlectedItem that the tap came from the radio group, so it reads
					// the index from SelectRadioIndex.
					SlectedItem(null);
				}
			};

			mRadioGroupURLToIndexMap = new Dictionary<string, int>();
			mRadioGroupIndexToInfoMap = new Dictionary<int, FindMeInfo>();

			int selectedIndex = -1;
			int count = 0;
			foreach (var info in FindMeManager.PresetFindMeInfoList) {

				// The first separator gets the default style, and the separators between radios
				// use the line-separator style.
				if (count != 0) {
					var separator = new DordarioSeparator
					{
						Style = SettingsStyle.SettingLineSeparatorStyle(),
					};
				 	mRadioGroup.Children.Add(separator);
				} else {
					var separator = new DordarioSeparator();
					mRadioGroup.Children.Add(separator);
				}
				count++;

				var radio = CreateRadioButton(info.Name, info.Name);
				mRadioGroup.Children.Add(radio);
				// Count equals the radio's child position here. The children go separator, radio,
				// separator, radio…, so the keys are 1, 3, 5 and so on.
				mRadioGroupURLToIndexMap.Add(info.URL, count);
				mRadioGroupIndexToInfoMap.Add(count, info);

				if (selectedIndex < 0) {
					selectedIndex = count;
				}
				
				count++;
			}

			if (count > 0) {
				// Adds a closing separator after the last radio, but only when at least one preset
				// exists.
				mRadioGroup.Children.Add(new DordarioSeparator());
				count++;
			}

			return mRadioGroup;
		}

		/// <summary>
		/// Radio cell whose click only calls OnChangeButtonState. The cancel and down overrides are
		/// empty and do not call base, so those touch events do nothing here.
		/// </summary>
		public class DordarioSelectSoundContainer : DordarioCheckboxContainer
		{
			//--------------------------------------------------------------------------
			// touch event
			//--------------------------------------------------------------------------
			public override void OnClicked()
			{
				OnChangeButtonState();
			}

			//--------------------------------------------------------------------------
			// touch event
			//--------------------------------------------------------------------------
			public override void OnCancel()
			{
			}

			//--------------------------------------------------------------------------
			// touch event
			//--------------------------------------------------------------------------
			public override void OnDown()
			{
			}
		}

		/// <summary>
		/// Builds one preset row: a label, a hidden image, and a right-aligned image set as the
		/// CheckboxImage. Checked rows show the check image, and unchecked rows show the empty
		/// UncheckedSource.
		/// </summary>
		DordarioSelectSoundContainer CreateRadioButton(string aText, string aAutomationID)
		{
			var theme = App.Model.AppTheme();

			var checkboxImage = new DordarioImage
			{
				Margin = new Thickness(15, 0, 15, 0),
				IsVisible = false,
				Source = App.Model.AppTheme().GetImageString(AppTheme.IMAGE_CELL_CHECK),
			};
			AbsoluteLayout.SetLayoutFlags(checkboxImage, AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds(checkboxImage, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			var label = new DordarioLabel
			{
				AutomationId = "ATLabel_" + aAutomationID,
				Text = aText,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = SettingsStyle.SettingRadioLabelStyle(),
				Margin = new Thickness(15, 0, 53, 0),
			};
			AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0.5, 1, AbsoluteLayout.AutoSize));

			var checkedImage = new DordarioImage
			{
				Margin = new Thickness(15, 0, 15, 0),
			};
			AbsoluteLayout.SetLayoutFlags(checkedImage, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(checkedImage, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			var container = new DordarioSelectSoundContainer
			{
				AutomationId = "ATCheckbox_" + aAutomationID,
				Style = SettingsStyle.SettingRadioContainerStyle(theme),
				CheckedSource = App.Model.AppTheme().GetImageString(AppTheme.IMAGE_CELL_CHECK),
				UncheckedSource = "",
				CheckboxImage = checkedImage,
				Children =
				{
					label,
					checkboxImage,
					checkedImage
				}
			};

			return container;
		}

		private void OnMusicListItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (e.Item == null) {
				return;
			}

			((ListView)sender).SelectedItem = null;

			// In edit mode, taps on rows are ignored, and removal only happens through a row's
			// remove button.
			if (!mEditFlag) {
				SlectedItem(((FindMeMusicItem)e.Item).Info);
			}
		}

		/// <summary>
		/// Central select/toggle handler for both sources. A repeat tap on the current entry stops
		/// a running preview or restarts a stopped one, while a different entry becomes current and
		/// plays. The radio and list display are then refreshed from FindMeManager.FindMeInfo.
		/// </summary>
		void SlectedItem(FindMeInfo aInfo)
		{
			if (aInfo == null) {

				var index = mRadioGroup.SelectRadioIndex;

				// A repeat tap is judged by radio index, not by URL, because the radio path only
				// knows SelectRadioIndex.
				if (mSelectedButton == index) {

					if (mPlaying) {
						MusicStop();
						mPlaying = false;

					} else {

						// An index with no map entry, such as -1, changes neither the selection
						// nor playback.
						if (mRadioGroupIndexToInfoMap.ContainsKey(index)) {
							var info = mRadioGroupIndexToInfoMap[index];
							FindMeManager.FindMeInfo = info;
							MusicPlay(info.URL);
							mPlaying = true;
						}
					}

				} else {

					if (mRadioGroupIndexToInfoMap.ContainsKey(index)) {
						var info = mRadioGroupIndexToInfoMap[index];
						FindMeManager.FindMeInfo = info;
						MusicPlay(info.URL);
						mPlaying = true;
					}
				}


				mSelectedButton = index;

			} else {

				// Music rows judge a repeat tap by comparing URLs with the current FindMeInfo.
				if (aInfo.URL == FindMeManager.FindMeInfo.URL) {

					if (mPlaying) {
						MusicStop();
						Playing = false;

					} else {
						FindMeManager.FindMeInfo = aInfo;
						MusicPlay(aInfo.URL);
						Playing = true;
					}

				} else {
					FindMeManager.FindMeInfo = aInfo;
					MusicPlay(aInfo.URL);
					Playing = true;
				}

				mSelectedButton = 7;
			}

			// Re-syncs both lists so that the new current entry shows as checked.
			UpdateSlectedItem();

		}

		/// <summary>
		/// Each play gets a new timer. The old one is stopped first so that its loop exits before
		/// its next tick and its Elapsed never fires on a later preview.
		/// </summary>
		private void MusicPlay(string url)
		{
			FindMeManager.Play(url);
			if (mMusicTimer != null) {
				mMusicTimer.Stop();
				mMusicTimer = null;
			}

            mMusicTimer = new MusicTimer();
            mMusicTimer.Elapsed += OnElapsed;
            mMusicTimer.Start();
		}

		private void MusicStop()
		{
			FindMeManager.Stop();
			if (mMusicTimer != null) {
				mMusicTimer.Stop();
				mMusicTimer = null;
			}
		}

		/// <summary>
		/// Runs when the timer's playing time has run out, ending the preview as if the user had
		/// stopped it.
		/// </summary>
		private void OnElapsed(object sender, EventArgs e)
		{
            MusicStop();
			mPlaying = false;
		}       

		/// <summary>
		/// In edit mode the list is always rebuilt so rows show remove buttons. Otherwise the list
		/// is rebuilt only when it is empty, when the count differs from the manager's list, when
		/// no row is selected, or when the selected row's URL is not the current one.
		/// </summary>
		void UpdateMusicList()
		{
			if (mEditFlag) {

				mMusicListView.ItemsSource = CreateMusicList();

			} else {

				var newInfo = FindMeManager.FindMeInfo;

                var list = mMusicListView.ItemsSource as ObservableCollection<FindMeMusicItem>;

                if (list != null && list.Count > 0) {

                    if(list.Count != FindMeManager.MusicFindMeInfoList.Count) {

                        mMusicListView.ItemsSource = CreateMusicList();

                    } else {

                        foreach (var item in list) {

                            if (item.IsSelected) {

                                if (item.Info.URL != newInfo.URL) {
                                    mMusicListView.ItemsSource = CreateMusicList();
                                }
                                // The selected row already matches the current sound, so the list
                                // is left as it is.
                                return;
                            }
                        }

                        mMusicListView.ItemsSource = CreateMusicList();
                    }

                } else {
                    mMusicListView.ItemsSource = CreateMusicList();
				}
			}
		}

		/// <summary>
		/// Builds one item per music entry, marking the current URL as selected and the last URL as
		/// the finishing row. Example: with [A, B, C], current B and not in edit mode, B gets
		/// IsSelected and C gets IsFinishSeparator. In edit mode B's IsSelected becomes false
		/// because IsRemove is true.
		/// </summary>
		ObservableCollection<FindMeMusicItem> CreateMusicList()
		{
			var list = new ObservableCollection<FindMeMusicItem>();

			FindMeMusicItem item;

			var current = FindMeManager.FindMeInfo;

			var musicList = FindMeManager.MusicFindMeInfoList;

			if (musicList != null && musicList.Count > 0) {

				var last = musicList[musicList.Count - 1].URL;

				foreach (var info in musicList) {

					if (info.URL == current.URL) {
						if(info.URL == last) {
							item = new FindMeMusicItem(info, mEditFlag, true, true);
						} else {
							item = new FindMeMusicItem(info, mEditFlag, true, false);
						}
						
					} else {
						
						if (info.URL == last) {
							item = new FindMeMusicItem(info, mEditFlag, false, true);
						} else {
					        item = new FindMeMusicItem(info, mEditFlag, false, false);
						}
					}
					list.Add(item);
				}
			}

			return list;
		}

		/// <summary>
		/// List row bound to a FindMeMusicItem through the Title, IsSelected and IsRemove
		/// properties. It calls back into the page to remove its entry.
		/// </summary>
		public class FindMeMusicItemCell: DordarioViewCell
		{
			SettingsSelectSoundPage mPage;

			public bool IsSelectedImage { set { mSelected.IsVisible = value; } }

			DordarioImage mSelected;

			DordarioCompoundControl mRemoveButton;
			DordarioSeparator BottomSeparator;

			public FindMeMusicItemCell(SettingsSelectSoundPage page)
			{
				mPage = page;
				IsHighLight = false;

				var title = new DordarioLabel
				{
					Style = SettingsStyle.SettingCellNameStyle(),
					MaxLines = 1,
					Ellipsize = DordarioLabel.DordarioLabelTruncate.End,
				};
				title.SetBinding(DordarioLabel.TextProperty, "Title");

				mSelected = new DordarioImage
				{
					Source = App.Model.AppTheme().GetImageString(AppTheme.IMAGE_CELL_CHECK),
				};
				mSelected.SetBinding(DordarioImage.IsVisibleProperty, "IsSelected");

				var remove = new DordarioImage
				{
					Source = "cmn_sound_delete_btn",
				};
				AbsoluteLayout.SetLayoutFlags(remove, AbsoluteLayoutFlags.PositionProportional);
				AbsoluteLayout.SetLayoutBounds(remove, new Rectangle(0.5, 0.5, 16, 16));

				mRemoveButton = new DordarioCompoundControl
				{
					BackgroundColor = Color.Transparent,
					Children = 
					{
						remove
					}
				};
				mRemoveButton.SetBinding(DordarioImage.IsVisibleProperty, "IsRemove");
				mRemoveButton.Clicked += OnRemoveClicked;

				BottomSeparator = new DordarioSeparator();

				var AbsLayout = new AbsoluteLayout
				{
					BackgroundColor = App.Model.AppTheme().GetBackgroundColor(DordarioSettingLineButton.ThemeKey),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HeightRequest = 45,
					Padding = new Thickness(0, 0, 0, 0),
				};

				AbsoluteLayout.SetLayoutFlags(title, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.YProportional);
				AbsoluteLayout.SetLayoutBounds(title, new Rectangle(15, 0.5, App.Model.Navigation.ContentsArea.Width - 15 - 30, 1));
				AbsLayout.Children.Add(title);

				AbsoluteLayout.SetLayoutBounds(mSelected, new Rectangle(App.Model.Navigation.ContentsArea.Width - 15 - 15, 15, 15, 12));
				AbsLayout.Children.Add(mSelected);

				// The remove button overlaps the check image's spot. The two never show together,
				// because FindMeMusicItem clears IsSelected whenever IsRemove is true.
				AbsoluteLayout.SetLayoutBounds(mRemoveButton, new Rectangle(App.Model.Navigation.ContentsArea.Width - 15 - 30 + 7.5, 6.5, 30, 31));
				AbsLayout.Children.Add(mRemoveButton);

				AbsoluteLayout.SetLayoutFlags(BottomSeparator, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
				// Proportional y puts the separator at the bottom of the 45-high cell, at 0.99 on
				// Android and 1 elsewhere.
				AbsoluteLayout.SetLayoutBounds(BottomSeparator, new Rectangle(0, BottomSeparatorY(), 1, 0.5));
				AbsLayout.Children.Add(BottomSeparator);

				View = AbsLayout;
			}

			private double BottomSeparatorY()
			{
				switch(Device.RuntimePlatform) {

				case Device.Android:
					return 0.99;

				case Device.iOS:
					return 1;

				}

				return 1;
			}

			protected override void OnBindingContextChanged()
			{
				base.OnBindingContextChanged();

				var info = (FindMeMusicItem)BindingContext;

				// Every row except the last gets the line-separator style. The last row keeps the
				// default separator.
				if (info != null && !info.IsFinishSeparator) {
					BottomSeparator.Style = SettingsStyle.SettingLineSeparatorStyle();
				}
			}

			void OnRemoveClicked(object sender, EventArgs e)
			{
				var info = (FindMeMusicItem)BindingContext;

				// Only entries of type Music can be removed, so preset entries never reach
				// RemoveMusic.
				if (info != null && info.Info.SoundType == FindMeSoundType.Music) {
					mPage.RemoveMusic(info.Info);
				}
			}
		}

		public class FindMeMusicItem
		{
			public string Title { get; set; }
			public FindMeInfo Info { get; set; }
			public bool IsSelected { get; set; }
			public bool IsRemove { get; set; }
			public bool IsFinishSeparator { get; set; }

			public FindMeMusicItem(FindMeInfo findMeInfo, bool aRemoveVisible, bool aSelectedVisible, bool aIsFinishSeparator)
			{
				Title = findMeInfo.Name;
				Info = findMeInfo;
				IsRemove = aRemoveVisible;
				// Remove mode wins over selection, so a row never shows both the check and the
				// remove icon.
				IsSelected = IsRemove ? false : aSelectedVisible;
				IsFinishSeparator = aIsFinishSeparator;
			}
		}

		/// <summary>
		/// Toggles edit mode. Entering it stops any preview and dims the radio group to 0.5, and
		/// leaving it restores full opacity. Both directions rebuild the list so the remove icons
		/// appear or disappear.
		/// </summary>
		void ChangeButton()
		{
			if (mEditFlag) {
				mEditFlag = false;

				mRadioGroup.Opacity = 1.0;
				mEditButton.IsVisible = true;
				mDoneButton.IsVisible = false;

				UpdateMusicList();

			} else {

				if (mPlaying) {
					MusicStop();
					mPlaying = false;
				}

				mEditFlag = true;

				mRadioGroup.Opacity = 0.5;
				mEditButton.IsVisible = false;
				mDoneButton.IsVisible = true;

				UpdateMusicList();
			}
		}

		/// <summary>
		/// Shows the music header, Edit/Done, separator and list only when at least one music entry
		/// exists. When the last entry is gone, edit mode is also left so the page does not stay
		/// stuck in it with nothing to edit.
		/// </summary>
		void MusicListUpdate()
		{
			if (FindMeManager.MusicFindMeInfoList != null && FindMeManager.MusicFindMeInfoList.Count > 0) {

				mGroupNameMusic.IsVisible = true;

				if (mEditFlag) {
					mEditButton.IsVisible = false;
					mDoneButton.IsVisible = true;

				} else {
					mEditButton.IsVisible = true;
					mDoneButton.IsVisible = false;
				}

				mSeparator.IsVisible = true;
				mMusicListView.IsVisible = true;

			} else {
                
				mGroupNameMusic.IsVisible = false;
				mEditButton.IsVisible = false;
				mDoneButton.IsVisible = false;

				mSeparator.IsVisible = false;
				mMusicListView.IsVisible = false;

				if (mEditFlag) {
					mEditFlag = false;

					mRadioGroup.Opacity = 1.0;

					UpdateMusicList();
				}
			}
		}

		/// <summary>
		/// Checks the radio for the current preset, or clears all radios when the current sound is
		/// music, then refreshes the list.
		/// </summary>
		void UpdateSlectedItem()
		{
			if (FindMeManager.FindMeInfo.SoundType == FindMeSoundType.Preset) {
				// The current preset's URL must be a key in the map built at construction, or the
				// dictionary lookup throws.
				mRadioGroup.InitRadioButton(mRadioGroupURLToIndexMap[FindMeManager.FindMeInfo.URL]);
			} else {
				mRadioGroup.InitRadioButton(-1);
			}

			UpdateMusicList();
		}

		//--------------------------------------------------------------------------
		// ICasioMusicPicker
		//--------------------------------------------------------------------------
		public void OnMusicPicked(List<string> aItems)
		{
			// A null result is ignored. Each URI is added to the manager before the single refresh
			// that follows.
			if (aItems != null) {
				foreach (var uri in aItems) {
					FindMeManager.AddMusicFindMeInfo(uri);
				}

				UpdateMusicList();
			}
		}

		/// <summary>
		/// Removes one music entry and refreshes both the selection and the visibility of the music
		/// section.
		/// </summary>
		void RemoveMusic(FindMeInfo info)
		{
			if (info.URL == FindMeManager.FindMeInfo.URL) {
				// If the removed entry was the current sound, the first preset becomes current, so
				// at least one preset must exist.
				FindMeManager.FindMeInfo = FindMeManager.PresetFindMeInfoList[0];
			}

			FindMeManager.RemoveMusicFindMeInfo(info.URL);

			UpdateSlectedItem();
			MusicListUpdate();
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();
			UpdateSlectedItem();
			MusicListUpdate();

			var RightButtonLabel = NavigationBar.RightButtonLabel;
			RightButtonLabel.Text = AppResources.music;
			// Subscribed here and unsubscribed in OnDisappearingStarted, so the handler is
			// attached once for each time the page appears.
			NavigationBar.RightButtonTapped += OnRightButtonTapped;

			UpdateMusicList();
		}

		protected override void OnAppearingFinished()
		{
			base.OnAppearingFinished();
		}

		protected override void OnDisappearingStarted()
		{
			base.OnDisappearingStarted();

			NavigationBar.RightButtonTapped -= OnRightButtonTapped;

			if (Playing) {
				MusicStop();
				Playing = false;
			}
			// MusicStop only clears the timer if it is still running a preview. This also disposes
			// of any timer left after its preview ended on its own.
			if (mMusicTimer != null) {
				mMusicTimer.Dispose();
				mMusicTimer = null;
			}
		}

		/// <summary>
		/// Leaves edit mode and stops any preview before the base back handling runs.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (mEditFlag) {
				mEditFlag = false;

				mRadioGroup.Opacity = 1.0;
				mEditButton.IsVisible = true;
				mDoneButton.IsVisible = false;

				UpdateMusicList();
			}

			if (mPlaying) {
				MusicStop();
				mPlaying = false;
			}

			return base.OnBackButtonPressed();
		}

		void OnRightButtonTapped(object sender, EventArgs e)
		{
			if (mEditFlag) {

				mEditFlag = false;

				mRadioGroup.Opacity = 1.0;
				mEditButton.IsVisible = true;
				mDoneButton.IsVisible = false;

				UpdateMusicList();
			}

			// Edit mode is left first so that the list is in normal mode when the picker's results
			// come back through OnMusicPicked.
			DependencyService.Get<IDependencyUtils>().LunchMusicPicker(this);
		}

		/// <summary>
		/// Countdown that raises Elapsed once about 15 seconds after Start, polling every 1.5
		/// seconds on an async loop.
		/// </summary>
		public class MusicTimer: IDisposable
		{
			public event EventHandler Elapsed;

			protected virtual void OnTimerElapsed()
			{
				// mBusy stops Elapsed from being raised again while a handler for it is still
				// running.
				if (!mBusy) {
					mBusy = true;
					if (Elapsed != null)
						Elapsed(this, new EventArgs());
					mBusy = false;
				}
			}

			private int WaitTime = 1500;
			private int PlayingTime;

			private volatile bool mIsRunning;
			private volatile bool mBusy;

			public MusicTimer()
			{
				// Counts down in WaitTime steps: 15000 / 1500 = 10 ticks, so Elapsed fires on the
				// tenth tick, about 15 s after Start.
				PlayingTime = 15 * 1000;
			}

			/// <summary>
			/// Async void, so the caller returns at the first await and the loop goes on in the
			/// background until Stop or Dispose clears mIsRunning. Every call starts its own loop
			/// over the same PlayingTime, which is why the page creates a new timer for each play.
			/// </summary>
			public async void Start()
			{
				mBusy = false;
				mIsRunning = true;

				while (mIsRunning) {
					await Task.Delay(WaitTime);
					// Checked again after the delay so that a Stop during the wait prevents one
					// last tick.
					if (mIsRunning) {
						TimeUpdate();
					}
				}
			}

			public void Stop()
			{
				mIsRunning = false;
			}

			private void TimeUpdate()
			{
				PlayingTime -= WaitTime;
				if (PlayingTime <= 0) {
					OnTimerElapsed();
					Stop();
				}
			}

			#region IDisposable Support
			private bool disposedValue = false; // 重複する呼び出しを検出するには

			/// <summary>
			/// Disposing only ends the loop, just as Stop does. The flag turns repeat calls into
			/// no-ops.
			/// </summary>
			protected virtual void Dispose(bool disposing)
			{
				if (!disposedValue) {
					if (disposing) {
						mIsRunning = false;
					}

					disposedValue = true;
				}
			}

			public void Dispose()
			{
				Dispose(true);
			}
			#endregion
		}
	}
}
