/*
 * Builds the settings page for a connected QXMJ8 watch. It has an app group with one phone-finder
 * line and a watch group of seven line buttons, and each line pushes its own page onto Navigation
 * when clicked. ChangeButtonState enables or disables those lines from the connection state and
 * the watch's home-city DST period. It reads the fields that CreateWatchGroupLayout assigns, so
 * that layout must be built before the state is changed, or the fields are still null.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;
using EvtaBex.Resx;

namespace EvtaBex
{
	internal class SettingsConnectedWatchPageQXMJ8 : SettingsConnectedWatchPage
	{
		// variables
		DordarioSettingLineButton lineModeSwitching;
		/// <summary>
		/// Line buttons are kept as fields, unlike lineFindMe, so that ChangeButtonState can toggle
		/// them after CreateWatchGroupLayout has created them.
		/// </summary>
		DordarioSettingLineButton lineConnectTime;
		DordarioSettingLineButton lineSynchroTime;
		DordarioSettingLineButton lineAdjustHandset;
		DordarioSettingLineButton lineSummerTime;
		DordarioSettingLineButton lineCertificate;
		DordarioSettingLineButton lineGuidanceList;

		/// <summary>
		/// Passed to AdjustHandsetPage.Create so that the hand-position page is built for this
		/// model.
		/// </summary>
		readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ8;

		// methods
		public SettingsConnectedWatchPageQXMJ8(IWatch watch) : base(watch)
		{
			StatusBarBackgroundVisible = true;
		}

		// アプリ設定用レイアウトを作る
		protected override StackLayout CreateAPPGroupLayout(IDordarioTheme aTheme, IWatch watch)
		{
			DordarioLabel label = new DordarioLabel
			{
				AutomationId = "ATLabel_Apprication",
				Style = SettingsStyle.SettingGroupTitleStyle(),
				TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
				Text = AppResources.app
			};

			// This is the only entry in the app group, and its page is pushed with no background
			// view.
			DordarioSettingLineButton lineFindMe = CreateLineButton(AppResources.phone_finder_settings, "FindMe");
			lineFindMe.Clicked += (s, a) => {
				var next = new SettingsPhoneFinderPage();
				Navigation.Push(next);
			};

			StackLayout groupLayout = new StackLayout
			{
				Style = SettingsStyle.SettingGroupStyle(aTheme),
				Children =
				{
					new DordarioSeparator(),
					lineFindMe,
					new DordarioSeparator()
				}
			};

			StackLayout mainAPPLayout = new StackLayout
			{
				Spacing = 0,
				Children = { label, groupLayout }
			};

			return mainAPPLayout;
		}

		// 時計設定用レイアウトを作る
		protected override StackLayout CreateWatchGroupLayout(IDordarioTheme aTheme, IWatch aWatch)
		{
			DordarioLabel label = new DordarioLabel
			{
				AutomationId = "ATLabel_Watch",
				Style = SettingsStyle.SettingGroupTitleStyle(),
				TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
				Text = AppResources.watch
			};

			lineModeSwitching = CreateLineButton(AppResources.mode_switch, "ModeSwitching");
			lineModeSwitching.Clicked += (s, a) => {
				var next = new GuideSettingModeSwitchingPageQXMJ8();
				Navigation.Push(next);
			};
			lineConnectTime = CreateLineButton(AppResources.set_the_time_for_connecting, "ConnectTime");
			lineConnectTime.Clicked += (s, a) => {
				var next = new SettingsConnectTimePage();
				Navigation.Push(next);
			};
			lineSynchroTime = CreateLineButton(AppResources.time_adjustment, "SynchroTime");
			lineSynchroTime.Clicked += (s, a) => {
				var next = new SettingsSynchroTimePage();
				Navigation.Push(next);
			};
			lineAdjustHandset = CreateLineButton(AppResources.adjusting_the_home_positions, "AdjustHandset");
			lineAdjustHandset.Clicked += (s, a) => {
				// The page comes from a factory keyed by the watch model rather than a
				// constructor, unlike the other entries.
				var next = AdjustHandsetPage.Create(mWatchModel);
				Navigation.Push(next);
			};
			lineSummerTime = CreateLineButton(AppResources.summer_time_setting_for_home_time, "SummerTime");
			lineSummerTime.Clicked += (s, a) => {
				var next = new SettingsHomeTimePage();
				// The home-time page is pushed with a plain background view as the second
				// argument, unlike most entries.
				Navigation.Push(next, AppModel.CreatePlainBackgroundView());
			};
			lineCertificate = CreateLineButton(AppResources.premium_production_line_certificate, "Certificate");
			lineCertificate.Clicked += (s, a) => {
				// The certificate page gets a black background and is sized to the navigation
				// contents area as it is when clicked, not when the layout is built.
				BoxView background = new BoxView
				{
					BackgroundColor = Color.Black
				};
				SettingsCertificatePage next = new SettingsCertificatePage(aWatch.Identifier, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
				Navigation.Push(next, background);
			};
			lineGuidanceList = CreateLineButton(AppResources.past_notification_list, "GuidanceList");
			lineGuidanceList.Clicked += (s, a) => {
				// Uses the aWatch that was passed to CreateWatchGroupLayout, captured by the
				// lambda.
				var next = new SettingsGuidanceListPage(aWatch);
				Navigation.Push(next);
			};

			// The group is framed by default separators at top and bottom, and only the separators
			// between lines use the line-separator style.
			StackLayout groupLayout = new StackLayout
			{
				Style = SettingsStyle.SettingGroupStyle(aTheme),
				Children =
				{
					new DordarioSeparator(),

					lineModeSwitching,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					lineConnectTime,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					lineSynchroTime,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					lineAdjustHandset,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					lineSummerTime,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					lineCertificate,
					new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
					lineGuidanceList,
					new DordarioSeparator()
				}
			};

			StackLayout mainWatchLayout = new StackLayout
			{
				Spacing = 0,
				Children = { label, groupLayout }
			};

			return mainWatchLayout;
		}

		protected override void ChangeButtonState(bool aConnectionStatus, IWatch aWatch)
		{
			// When disconnected, five lines are disabled. lineCertificate and lineGuidanceList are
			// never touched here, so they keep whatever state they had.
			if (!aConnectionStatus)
			{
				lineModeSwitching.IsEnabled = false;
				lineConnectTime.IsEnabled = false;
				lineSynchroTime.IsEnabled = false;
				lineAdjustHandset.IsEnabled = false;
				lineSummerTime.IsEnabled = false;
				return;
			}

			lineModeSwitching.IsEnabled = true;
			lineConnectTime.IsEnabled = true;
			lineSynchroTime.IsEnabled = true;
			lineAdjustHandset.IsEnabled = true;

			// Connected but with no watch object, so summer time stays disabled because no home
			// city can be read.
			if (aWatch == null)
			{
				lineSummerTime.IsEnabled = false;
				return;
			}

			// Summer time is enabled only when the home city's DST period is not FixedDst. A
			// non-null watch that is not a ConnectingWatch leaves lineSummerTime in its previous
			// state.
			if (aWatch is ConnectingWatch realWatch)
			{
				if (realWatch.HTCity.DstPeriod.Type == CityConstants.DstPeriodType.FixedDst)
				{
					lineSummerTime.IsEnabled = false;
				}
				else
				{
					lineSummerTime.IsEnabled = true;
				}
			}
		}
	}
}
