/*
 * Builds the settings page for one watch, which is either a watch being connected or a previously
 * registered one. The constructor stores the watch in the matching field, sets the title and
 * builds the content. Create picks a model-specific subclass, and the subclasses supply the name
 * group layouts and the button-state logic. InitLayout lays out the nickname entry, those groups,
 * an action button and a note, then ChangeView fills in text from whichever watch field is set.
 * The button asks for confirmation and then either deletes the registration or disconnects, while
 * nickname edits are checked on each keystroke and saved when focus leaves.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;
using AdobeAnalytics;
using Realms;
using EvtaBex.Resx;

namespace EvtaBex
{
	abstract class SettingsConnectedWatchPage : GarrezoAppPage
	{
		/// <summary>
		/// Confirmation text that the action button shows in its alert; ChangeView sets it, and it
		/// stays empty until then.
		/// </summary>
		string message = "";

		DordarioEntry mWatchName;
		RelativeLayout buttonLayout; 
		StackLayout lineButtonLayout;
		DordarioLabel subTextLabel;
		DordarioButton button;
		/// <summary>
		/// When content has been built, exactly one of these two is non-null, and later code reads
		/// mConnectingWatch != null as "this page shows a connecting watch".
		/// </summary>
		RegisteredWatch mRegisteredWatch;
		ConnectingWatch mConnectingWatch;
		WatchConstants.WatchModel mWatchModel;

		protected SettingsConnectedWatchPage(IWatch watch)
		{
			StatusBarBackgroundVisible = true;

			// Any watch that is not a ConnectingWatch is cast to RegisteredWatch; if that cast
			// also fails, neither field is set and the page gets no title or content.
			if (watch is ConnectingWatch)
			{
				mConnectingWatch = watch as ConnectingWatch;

				if (mConnectingWatch != null)
				{
					Title = AppResources.connected_watch;
					// InitLayout calls virtual methods here, before a subclass constructor body
					// has run, so overrides must not rely on fields set there.
					Content = InitLayout(watch);
				}
			}
			else
			{
				mRegisteredWatch = watch as RegisteredWatch;

				if (mRegisteredWatch != null)
				{
					Title = AppResources.previously_registered_watch;
					Content = InitLayout(watch);
				}
			}
		}

		static public SettingsConnectedWatchPage Create(IWatch watch)
		{
			// Models not listed here fall back to the QXMJ3 page.
			switch(watch.WatchModel)
			{
				case WatchConstants.WatchModel.QXMJ3:
					return new SettingsConnectedWatchPageQXMJ3(watch);
				case WatchConstants.WatchModel.QXMJ5:
					return new SettingsConnectedWatchPageQXMJ5(watch);
				case WatchConstants.WatchModel.QXMJ6:
					return new SettingsConnectedWatchPageQXMJ6(watch);
				case WatchConstants.WatchModel.QXMJ7:
					return new SettingsConnectedWatchPageQXMJ7(watch);
				case WatchConstants.WatchModel.QXMJ8:
					return new SettingsConnectedWatchPageQXMJ8(watch);
				default:
					return new SettingsConnectedWatchPageQXMJ3(watch);
			}
		}

		private ScrollView InitLayout(IWatch watch)
		{
			var theme = App.Model.AppTheme();

			mWatchModel = watch.WatchModel;
			var image = new DordarioImage
			{
				Source = ImageOfWatchModel(mWatchModel),
			};

			var nameBox = new DordarioShapeView
			{
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_BACKGROUND_ENTRY),
				BorderWidth = 0,
				CornerRadius = 2,
				Margin = new Thickness(55, 0, 15, 0),
			};

			mWatchName = CreateEntry(theme);

			var nameEntryLayout = new AbsoluteLayout
			{
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL),
				HeightRequest = 45,
			};
			nameEntryLayout.Children.Add(image);
			AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.YProportional);
			// X is a fixed 15 and only Y is proportional, so 0.5 centres the image vertically in
			// the 45-high row.
			AbsoluteLayout.SetLayoutBounds(image, new Rectangle(
				15,
				0.5,
				AbsoluteLayout.AutoSize,
				AbsoluteLayout.AutoSize));

			nameEntryLayout.Children.Add(nameBox);
			AbsoluteLayout.SetLayoutFlags(nameBox, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
			// Full proportional width with a fixed height of 31; the 55 left margin leaves room
			// for the image, and the entry's 65 left margin places its text inside this box.
			AbsoluteLayout.SetLayoutBounds(nameBox, new Xamarin.Forms.Rectangle(0,
				0.5,
				1,
				31));

			nameEntryLayout.Children.Add(mWatchName);
			AbsoluteLayout.SetLayoutFlags(mWatchName, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
			AbsoluteLayout.SetLayoutBounds(mWatchName, new Rectangle(
				0,
				0.5,
				1,
				AbsoluteLayout.AutoSize));

			// The base versions of both group builders return null, so each subclass provides
			// these rows.
			var APPLayout = CreateAPPGroupLayout(theme, watch);

			var watchLayout = CreateWatchGroupLayout(theme, watch);

			buttonLayout = new RelativeLayout { VerticalOptions = LayoutOptions.FillAndExpand };

			button = new DordarioButton
			{
				AutomationId = "ATButton_Cancel",
				Text = AppResources.delete_pairing_registration,
				TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
				FontSize = 14f,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Spacing = 0,
				ButtonClickDisablePeriod = 0,
			};

			// Only a confirmed alert acts, and the button is disabled first so that a second tap
			// cannot start the action again. The flag passed on comes from the watch this page
			// holds, not from the app's connection state.
			button.Clicked += async (s, a) => {

				var result = await DisplayAlert(null, message, AppResources.ok, AppResources.cancel);

				if (result)
				{
					button.IsEnabled = false;

					OnClickedButton(mConnectingWatch != null);
				}
			};

			buttonLayout.Children.Add(button,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent(p => p.Width),
				Constraint.RelativeToParent(p => p.Height));

			lineButtonLayout = new StackLayout
			{
				Margin = new Thickness(15, 15, 15, 10),
				HeightRequest = 50,
				Spacing = 0,
			};
			lineButtonLayout.Children.Add(buttonLayout);

			subTextLabel = new DordarioLabel
			{
				AutomationId = "ATLabel_Text",
				Text = AppResources.delete_the_pairing_registration_if_a_problem,
				TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
				Margin = new Thickness(15, 0, 15, 0),
				LineSpacingExtra = 3,
				FontSize = 12f,
			};

			AbsoluteLayout.SetLayoutFlags(subTextLabel, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(subTextLabel, new Rectangle(0, 0, 1, 1));

			// ChangeView follows the watch this page holds, not the app's connection, so a
			// registered watch opened while a watch is connected keeps its own view.
			ChangeView(mConnectingWatch != null);
			// Unlike ChangeView, this passes the app-wide connection state, and the base
			// implementation does nothing.
			ChangeButtonState(App.Model.IsConnected, watch);

			var model = new StackLayout
			{
				Spacing = 0,
				Children =
				{
					new BoxView{ Style = SettingsStyle.SettingGroupNoTitleStyle() },
					new DordarioSeparator(),
					nameEntryLayout,
					new DordarioSeparator(),
					APPLayout,
					watchLayout,
					lineButtonLayout,
					subTextLabel,
					new BoxView{ HeightRequest = 38 },
				},
			};

			return new ScrollView { Content = model };
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();

			Navigation.StatusBarBackgroundColor = AppConstants.STATUS_BAR_BACKGROUND_COLOR;
		}

		protected override void OnDisappearingStarted()
		{
			base.OnDisappearingStarted();

			// Dropping focus raises the entry's Unfocused handler, so a pending nickname edit is
			// saved before the page goes away.
			mWatchName.Unfocus();
		}

		public override bool VerifyLayoutCompletion()
		{
			return VerifyStackLayoutCompletion();
		}

		/// <summary>
		/// The nickname is copied into both Text and Placeholder, which makes the placeholder the
		/// value restored when the user clears the field.
		/// </summary>
		private void ChangeView(bool aConnectionStatus)
		{
			if (!aConnectionStatus)
			{
				subTextLabel.IsVisible = true;
				button.Text = AppResources.delete_pairing_registration;
				message = AppResources.delete_pairing_registration_ask;
				mWatchName.Text = mRegisteredWatch.NickName;
				mWatchName.Placeholder = mRegisteredWatch.NickName;
			}
			else
			{
				subTextLabel.IsVisible = false;
				button.Text = AppResources.disconnect;
				message = AppResources.disconnect;
				mWatchName.Text = mConnectingWatch.NickName;
				mWatchName.Placeholder = mConnectingWatch.NickName;
			}
		}

		/// <summary>
		/// ボタンの状態を変更.
		/// </summary>
		/// <param name="aConnectionStatus">接続状態</param>
		/// <param name="watch">対象の時計オブジェクト</param>
		protected virtual void ChangeButtonState(bool aConnectionStatus, IWatch watch)
		{

		}

		/// <summary>
		/// false deletes the registered watch and closes the page, and does nothing if no
		/// registered watch is held. true disconnects over BLE.
		/// </summary>
		public void OnClickedButton(bool aConnectionStatus)
		{
			if (!aConnectionStatus)
			{
				if (mRegisteredWatch != null)
				{
					App.Model.DeleteWatch(mRegisteredWatch);
					Navigation.Pop(true);
				}
			}
			else
			{
				// Overrides of ChangeButtonState must accept a null watch, because this call
				// passes one.
				ChangeButtonState(false, null);
				BLEManager.Instance.DisconnectWatch();
			}
		}

		private DordarioEntry CreateEntry(IDordarioTheme aTheme)
		{
			var entry = new DordarioEntry
			{
				AutomationId = "ATEntry_NickName",
				FontSize = 13f,
				TextColor = aTheme.GetTextColor(DordarioEntry.ThemeKey),
				Margin = new Thickness(65, 0, 25, 0),
				PlaceholderColor = Xamarin.Forms.Color.FromRgba(255, 255, 255, 0.3),
			};

			// Each edit is validated against the watch's model. A valid non-empty value is stored
			// at once, while an empty one stores the placeholder, which holds the original
			// nickname. An invalid value shows an alert without awaiting it and puts the old text
			// back. Setting entry.Text raises TextChanged again with that old value.
			entry.TextChanged += (sender, e) =>
			{
				if (mRegisteredWatch != null)
				{
					if (WatchUtils.IsValidNickName(e.NewTextValue, mRegisteredWatch.WatchModel))
					{
						if (e.NewTextValue != "")
						{
							mRegisteredWatch.NickName = e.NewTextValue;
						}
						else
						{
							// Example: clearing "Run" leaves the entry empty but the stored
							// nickname stays "Run"; the Unfocused handler then writes "Run" back
							// into the entry.
							mRegisteredWatch.NickName = entry.Placeholder;
						}
					}
					else
					{
						DisplayAlert(string.Empty, AppResources.enter_using_19_or_less, AppResources.ok);

						entry.Text = e.OldTextValue;

						mRegisteredWatch.NickName = e.OldTextValue;
					}
				}
				else if (mConnectingWatch != null)
				{
					if (WatchUtils.IsValidNickName(e.NewTextValue, mConnectingWatch.WatchModel))
					{
						if (e.NewTextValue != "")
						{
							mConnectingWatch.NickName = e.NewTextValue;
						}
						else
						{
							mConnectingWatch.NickName = entry.Placeholder;
						}
					}
					else
					{
						DisplayAlert(string.Empty, AppResources.enter_using_19_or_less, AppResources.ok);

						entry.Text = e.OldTextValue;

						mConnectingWatch.NickName = e.OldTextValue;
					}
				}
			};

			// Commits the final text when focus leaves, and an empty entry is refilled from the
			// placeholder so that a watch never keeps a blank nickname.
			entry.Unfocused += (sender, e) =>
			{
				if (mRegisteredWatch != null)
				{
					if (entry.Text != "")
					{
						mRegisteredWatch.NickName = entry.Text;

					}
					else
					{
						mRegisteredWatch.NickName = entry.Placeholder;

						entry.Text = entry.Placeholder;
					}
				}
				else if (mConnectingWatch != null)
				{
					if (entry.Text != "")
					{
						mConnectingWatch.NickName = entry.Text;

					}
					else
					{
						mConnectingWatch.NickName = entry.Placeholder;

						entry.Text = entry.Placeholder;
					}
				}
			};

			return entry;

		}

		/// <summary>
		/// APP内での名前の変更のレイアウトを作成.
		/// </summary>
		/// <param name="aTheme">テーマ</param>
		/// <param name="aWatch">時計クラス</param>
		/// <returns>レイアウト</returns>
		protected virtual StackLayout CreateAPPGroupLayout(IDordarioTheme aTheme, IWatch aWatch) { return null; }

		/// <summary>
		/// 時計内での名前の変更のレイアウトを作成.
		/// </summary>
		/// <param name="aTheme">テーマ</param>
		/// <param name="watch">時計クラス</param>
		/// <returns>レイアウト</returns>
		protected virtual StackLayout CreateWatchGroupLayout(IDordarioTheme aTheme, IWatch watch) { return null; }

		/// <summary>
		/// ライン状態のボタンを作る.
		/// </summary>
		/// <param name="aText">ライン状態のボタンのテキスト</param>
		/// <param name="aAutoMationID">AutoMationID</param>
		/// <returns>ライン状態のボタン</returns>
		static public DordarioSettingLineButton CreateLineButton(string aText, string aAutoMationID)
		{
			var theme = App.Model.AppTheme();

			var lineButtonWidth = App.Model.Navigation.ContentsArea.Width - 45;

			var text = new DordarioLabel
			{
				AutomationId = "ATLabel_" + aAutoMationID,
				Text = aText,
				Style = SettingsStyle.SettingCellNameStyle(),
			};

			var leftItem = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,

				Children =
				{
					text,
					new DordarioImage{ Style = SettingsStyle.SettingCellIndicatorStyle() },
				}
			};

			AbsoluteLayout.SetLayoutFlags(leftItem, AbsoluteLayoutFlags.All);
			// All proportional flags with bounds (0, 0, 1, 1) stretch the row content over the
			// whole line button.
			AbsoluteLayout.SetLayoutBounds(leftItem, new Rectangle(0, 0, 1, 1));

			var lineButton = new DordarioSettingLineButton()
			{
				AutomationId = "ATButton_" + aAutoMationID,
				Style = SettingsStyle.SettingCellSingleStyle()
			};
			lineButton.Children.Add(leftItem);

			return lineButton;
		}
	}
}
