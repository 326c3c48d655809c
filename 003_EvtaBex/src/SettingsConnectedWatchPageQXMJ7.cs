/*
 * Builds the settings page for a connected QXMJ7 watch. It has an application group with one phone
 * finder entry and a watch group with six entries. Each entry pushes its own settings page on the
 * shared Navigation. The watch entries are kept in fields because CreateWatchGroupLayout creates
 * them and ChangeButtonState later enables or disables them from the connection status and the
 * home city's summer time rule. ChangeButtonState reads those fields without null checks, so the
 * watch group layout has to be created before it is called.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System;
using Xamarin.Forms;

namespace EvtaBex
{
    class SettingsConnectedWatchPageQXMJ7 : SettingsConnectedWatchPage
    {
        /// <summary>
        /// Model passed to AdjustHandsetPage.Create so the home position adjustment page is built
        /// for this watch model.
        /// </summary>
        const WatchConstants.WatchModel WATCH_MODEL = WatchConstants.WatchModel.QXMJ7;

        /// <summary>
        /// Entry fields assigned in CreateWatchGroupLayout. ChangeButtonState toggles the first
        /// four, while lineCertificate and lineGuidanceList are never touched there and keep their
        /// state whether or not the watch is connected.
        /// </summary>
        DordarioSettingLineButton lineConnectTime;
        DordarioSettingLineButton lineSynchroTime;
        DordarioSettingLineButton lineAdjustHandset;
        DordarioSettingLineButton lineSummerTime;
        DordarioSettingLineButton lineCertificate;
        DordarioSettingLineButton lineGuidanceList;

        /// <summary>
        /// コンストラクタ
        /// </summary>

        public SettingsConnectedWatchPageQXMJ7(IWatch watch) : base(watch)
        {
            StatusBarBackgroundVisible = true;
        }


        #region CreateLayout
        //アプリ
        protected override StackLayout CreateAPPGroupLayout(IDordarioTheme aTheme, IWatch watch)
        {
            DordarioLabel lblTitleApp = new DordarioLabel
            {
                AutomationId = "ATLabel_Apprication",
                Style = SettingsStyle.SettingGroupTitleStyle(),
                TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Text = AppResources.app
            };

            //スマホ探す
            DordarioSettingLineButton btnPhoneFinder = CreateLineButton(AppResources.phone_finder_settings, "FindMe");
            // Each tap creates a fresh page instance and pushes it, so nothing is carried over
            // between visits to the phone finder settings.
            btnPhoneFinder.Clicked += (s, a) =>
            {
                SettingsPhoneFinderPage phoneFinder = new SettingsPhoneFinderPage();
                Navigation.Push(phoneFinder);
            };

            StackLayout grpApp = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(aTheme),
                Children = {
                    new DordarioSeparator(),
                    btnPhoneFinder,
                    new DordarioSeparator(),
                }
            };

            // Zero spacing keeps the group title directly above its framed group; the watch group
            // is returned in the same arrangement.
            return new StackLayout
            {
                Spacing = 0d,
                Children = { lblTitleApp, grpApp }
            };
        }

        //時計
        protected override StackLayout CreateWatchGroupLayout(IDordarioTheme aTheme, IWatch aWatch)
        {
            DordarioLabel lblTitleWatch = new DordarioLabel
            {
                AutomationId = "ATLabel_Watch",
                Style = SettingsStyle.SettingGroupTitleStyle(),
                TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Text = AppResources.watch
            };

            //接続時刻
            lineConnectTime = CreateLineButton(AppResources.set_the_time_for_connecting, "ConnectTime");
            lineConnectTime.Clicked += (s, a) =>
            {
                SettingsConnectTimePage cTime = new SettingsConnectTimePage();
                Navigation.Push(cTime);
            };

            //時刻同期
            lineSynchroTime = CreateLineButton(AppResources.time_adjustment, "SynchroTime");
            lineSynchroTime.Clicked += (s, a) =>
            {
                SettingsSynchroTimePage sTime = new SettingsSynchroTimePage();
                Navigation.Push(sTime);
            };

            //針位置調整
            lineAdjustHandset = CreateLineButton(AppResources.adjusting_the_home_positions, "AdjustHandset");
            lineAdjustHandset.Clicked += (s, a) =>
            {
                // Unlike the other entries, this page comes from a factory keyed on WATCH_MODEL
                // instead of a plain constructor.
                var page = AdjustHandsetPage.Create(WATCH_MODEL);
                Navigation.Push(page);
            };

            //ホームタイムのサマータイム設定
            lineSummerTime = CreateLineButton(AppResources.summer_time_setting_for_home_time, "SummerTime");
            lineSummerTime.Clicked += (s, a) =>
            {
                SettingsHomeTimePage sTime = new SettingsHomeTimePage();
                // Pushed with a plain background view as the second argument, where most other
                // entries use the single-argument push.
                Navigation.Push(sTime, AppModel.CreatePlainBackgroundView());
            };

            //プロライン認証書
            lineCertificate = CreateLineButton(AppResources.premium_production_line_certificate, "Certificate");
            lineCertificate.Clicked += (s, a) =>
            {
                // Black backdrop handed to Navigation.Push together with the certificate page.
                BoxView bgBlack = new BoxView
                {
                    BackgroundColor = Color.Black
                };
                // The certificate page is sized from the contents area as it is at tap time, so a
                // changed area is picked up on each push, and it is tied to this watch through its
                // Identifier.
                SettingsCertificatePage cert = new SettingsCertificatePage(aWatch.Identifier, Navigation.ContentsArea.Width, Navigation.ContentsArea.Height);
                Navigation.Push(cert, bgBlack);
            };

            //通知履歴
            lineGuidanceList = CreateLineButton(AppResources.past_notification_list, "GuidanceList");
            lineGuidanceList.Clicked += (s, a) =>
            {
                // Receives aWatch as captured when the layout was built, not a watch looked up at
                // tap time.
                SettingsGuidanceListPage guidanceList = new SettingsGuidanceListPage(aWatch);
                Navigation.Push(guidanceList);
            };


            // Plain separators bound the group at top and bottom, and styled line separators sit
            // between the six entries.
            StackLayout grpWatch = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(aTheme),
                Children = {
                    new DordarioSeparator(),
                    lineConnectTime,
                    new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineSynchroTime,
                    new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineAdjustHandset,
                    new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineSummerTime,
                    new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineCertificate,
                    new DordarioSeparator() { Style = SettingsStyle.SettingLineSeparatorStyle() },
                    lineGuidanceList,
                    new DordarioSeparator()
                }
            };

            return new StackLayout
            {
                Spacing = 0d,
                Children = { lblTitleWatch, grpWatch }
            };
        }
        #endregion


        #region Change Btn
        // ボタンの活性・非活性制御
        protected override void ChangeButtonState(bool aConnectionStatus, IWatch aWatch)
        {
            // While disconnected, the four entries that change the watch's settings are disabled,
            // and the certificate and notification history entries stay usable.
            if (!aConnectionStatus)
            {
                lineConnectTime.IsEnabled = false;
                lineSynchroTime.IsEnabled = false;
                lineAdjustHandset.IsEnabled = false;
                lineSummerTime.IsEnabled = false;
            }
            else
            {
                lineConnectTime.IsEnabled = true;
                lineSynchroTime.IsEnabled = true;
                lineAdjustHandset.IsEnabled = true;

                if (aWatch != null)
                {
                    // Only a ConnectingWatch carries the home city whose DST period is checked.
                    // Summer time is disabled when the period type is FixedDst and enabled
                    // otherwise. If aWatch is some other IWatch, lineSummerTime keeps whatever
                    // state it already had.
                    ConnectingWatch connectingWatch = aWatch as ConnectingWatch;
                    if (connectingWatch != null)
                        if (connectingWatch.HTCity.DstPeriod.Type == CityConstants.DstPeriodType.FixedDst)
                            lineSummerTime.IsEnabled = false;
                        else
                            lineSummerTime.IsEnabled = true;
                }
                else
                {
                    // With no watch object there is no home city to check, so the summer time
                    // entry stays off even while connected.
                    lineSummerTime.IsEnabled = false;
                }
            }
        }
        #endregion
    }
}
