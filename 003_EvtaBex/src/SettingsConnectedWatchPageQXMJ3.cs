using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;
using EvtaBex.Resx;

namespace EvtaBex
{
    internal class SettingsConnectedWatchPageQXMJ3 : SettingsConnectedWatchPage
    {

        // line
        private DordarioSettingLineButton lineConnectTime;       // 時刻合せ設定
        private DordarioSettingLineButton lineSynchroTime;       // 他都市時刻同期設定
        private DordarioSettingLineButton lineAdjustHandset;     // 針位置調整


        private DordarioSettingLineButton lineSummerTime;        // ホームタイム夏時間設定
        private DordarioSettingLineButton lineCertificate;       // 生産証明書の表示
        private DordarioSettingLineButton lineGuidanceList;      // 過去の通知リスト


        /// <summary>
        /// Passed to AdjustHandsetPage.Create so that hand adjustment is built for this model.
        /// </summary>
        WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ3;

        public SettingsConnectedWatchPageQXMJ3(IWatch watch)
            : base(watch)
        {
            StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// Returns a zero-spacing stack with no children, so this page shows no items in its app
        /// group.
        /// </summary>
        protected override StackLayout CreateAPPGroupLayout(IDordarioTheme aTheme, IWatch watch)
        {
            // ONEPIECE仕様
            return new StackLayout
            {
                Spacing /*vertical spacing*/ = 0.0,

            };
        }


        /// <summary>
        /// WATCHグループレイアウトの生成
        /// </summary>
        protected override StackLayout CreateWatchGroupLayout(IDordarioTheme aTheme, IWatch aWatch)
        {
            // サブタイトルラベル
            var titleLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Watch",
                Style = SettingsStyle.SettingGroupTitleStyle(),
                TextColor = aTheme.GetTextColor(AppTheme.COLOR_GROUP_TITLE),
                Text = AppResources.watch
            };

            // 時刻合せ設定
            lineConnectTime = CreateLineButton(AppResources.set_the_time_for_connecting, "ConnectTime");
            // Each handler creates a new page on every click rather than reusing one.
            lineConnectTime.Clicked += (s, a) =>
            {
                SettingsConnectTimePage page = new SettingsConnectTimePage();
                Navigation.Push(page);
            };

            // 他都市時刻同期設定
            lineSynchroTime = CreateLineButton(AppResources.time_adjustment, "SynchroTime");
            lineSynchroTime.Clicked += (s, a) =>
            {
                SettingsSynchroTimePage page = new SettingsSynchroTimePage();
                Navigation.Push(page);
            };

            // 針位置調整
            lineAdjustHandset = CreateLineButton(AppResources.adjusting_the_home_positions, "AdjustHandset");
            lineAdjustHandset.Clicked += (s, a) =>
            {
                // The page comes from a factory keyed by the watch model instead of a constructor.
                AdjustHandsetPage page = AdjustHandsetPage.Create(mWatchModel);
                Navigation.Push(page);
            };

            // ホームタイム夏時間設定
            lineSummerTime = CreateLineButton(AppResources.summer_time_setting_for_home_time, "SummerTime");
            lineSummerTime.Clicked += (s, a) =>
            {
                SettingsHomeTimePage page = new SettingsHomeTimePage();
                // Unlike the other pushes, this one supplies a plain background view made by
                // AppModel.
                Navigation.Push(page, AppModel.CreatePlainBackgroundView());
            };

            // 生産証明書の表示
            lineCertificate = CreateLineButton(AppResources.premium_production_line_certificate, "Certificate");
            lineCertificate.Clicked += (s, a) =>
            {
                var background = new BoxView { BackgroundColor = Color.Black };
                // The certificate page is sized from the navigation's current content area and
                // shown over a black background.
                var page = new SettingsCertificatePage(aWatch.Identifier, base.Navigation.ContentsArea.Width, base.Navigation.ContentsArea.Height);
                Navigation.Push(page, background);
            };
            // 過去の通知リスト
            lineGuidanceList = CreateLineButton(AppResources.past_notification_list, "GuidanceList");
            lineGuidanceList.Clicked += (s, a) =>
            {
                // Receives the watch object itself, not only its identifier.
                var page = new SettingsGuidanceListPage(aWatch);
                Navigation.Push(page);
            };

            // The child order sets the on-screen order, with plain separators at the top and
            // bottom and styled line separators between the buttons.
            var page_order_layout = new StackLayout
            {
                //ONEPIECE仕様
                Style = SettingsStyle.SettingGroupStyle(aTheme),
                Children = { new DordarioSeparator() ,
                    //新仕様OMDSP-1146 メニューの追加,表示の変更
                    lineConnectTime,
                    new DordarioSeparator()
                    {
                        Style =SettingsStyle.SettingLineSeparatorStyle()
                    },
                    lineSynchroTime,
                     new DordarioSeparator()
                    {
                        Style =SettingsStyle.SettingLineSeparatorStyle()
                    },
                    lineAdjustHandset,

                    new DordarioSeparator()
                    {
                        Style =SettingsStyle.SettingLineSeparatorStyle()
                    },
                    lineSummerTime,
                     new DordarioSeparator()
                    {
                        Style =SettingsStyle.SettingLineSeparatorStyle()
                    },
                    lineCertificate,
                     new DordarioSeparator()
                    {
                        Style =SettingsStyle.SettingLineSeparatorStyle()
                    },
                    lineGuidanceList,

                    new DordarioSeparator() }
            };

            var groupLayout = new StackLayout
            {
                Spacing /*vertical spacing*/ = 0.0,
                Children = { titleLabel, page_order_layout }
            };

            return groupLayout;
        }


        /// <summary>
		/// ラインボタンの状態を変更する．
		/// </summary>
		protected override void ChangeButtonState(bool aConnectionStatus, IWatch aWatch)
        {
            // Reads the button fields, which stay null unless CreateWatchGroupLayout has already
            // run.
            if (aConnectionStatus == false)
            {
                // 非接続の場合は無効にする
                lineConnectTime.IsEnabled = false;
                lineSynchroTime.IsEnabled = false;
                lineAdjustHandset.IsEnabled = false;
                // The certificate and past-notification buttons are not changed here, so they stay
                // usable while disconnected.
                lineSummerTime.IsEnabled = false;
            }
            else
            {
                lineConnectTime.IsEnabled = true;
                lineSynchroTime.IsEnabled = true;
                lineAdjustHandset.IsEnabled = true;

                // Summer-time cases: a null watch disables it; a ConnectingWatch enables it unless
                // its home-time city has a fixed DST period; any other watch type leaves the
                // button in its previous state.
                if (aWatch != null)
                {
                    // 時刻情報が設定されている場合
                    var connectingWatch = aWatch as ConnectingWatch;
                    if (connectingWatch != null)
                    {
                        // ホームタイムが夏時間中の場合は選択不可
                        if (connectingWatch.HTCity.DstPeriod.Type == CityConstants.DstPeriodType.FixedDst)
                        {
                            // A FixedDst home-time city can't have summer time switched, so the
                            // button is disabled.
                            lineSummerTime.IsEnabled = false;
                        }
                        else
                        {
                            lineSummerTime.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    // 時刻未設定の場合は夏時間ボタンを無効
                    lineSummerTime.IsEnabled = false;
                }
            }

            return;
        }

    }
}
