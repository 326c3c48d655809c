/*
 * Lists five watch models for demo mode; tapping one calls App.Model.RequestDemoMode with that
 * model. When the page finishes appearing, CheckLunchPermission asks the platform helper whether
 * IsEnableLunchDemoModePage holds. If it does not, the user must confirm, after which either
 * LunchPermissionPageForDemoMode is called or the page is popped. User interaction is disabled
 * from the start of appearing until it finishes.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using static SyraZo.WatchConstants;
using EvtaBex.Resx;

namespace EvtaBex
{
    /// <summary>
    /// デモモード設定
    /// </summary>
    public class SettingsDemoModePage : GarrezoAppPage
    {
        /// <summary>
        /// Set by CheckLunchPermission so later appearances skip the check; cleared by a model tap.
        /// </summary>
        private bool mCheckedLunchPermission;

        /// <summary>
        /// 画面名称(アクセス解析用)
        /// </summary>
        protected override string ScreenNameForAnalytics => ScreenNameResources.demo_mode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingsDemoModePage()
        {
            Title = AppResources.demo_mode;
            StatusBarBackgroundVisible = true;
            Content = InitLayout();
        }

        /// <summary>
        /// 画面構成を初期化
        /// </summary>
        /// <returns>画面</returns>
        private Xamarin.Forms.ScrollView InitLayout()
        {
            var theme = App.Model.AppTheme();

            // Buttons are created in one order but stacked in another, top to bottom QXMJ3, QXMJ5,
            // QXMJ8, QXMJ7, QXMJ6.
            var renlelor5600 = CreateModelLineButton(WatchModel.QXMJ3);
            var renlelor5500 = CreateModelLineButton(WatchModel.QXMJ5);
            var renlelor5500_00 = CreateModelLineButton(WatchModel.QXMJ6);
            var renlelorBtDemo = CreateModelLineButton(WatchModel.QXMJ7);
            var renlelorS1000 = CreateModelLineButton(WatchModel.QXMJ8);

            return new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        new BoxView
                        {
                            Style = SettingsStyle.SettingGroupNoTitleStyle()
                        },
                        new DordarioSeparator(),
                        new StackLayout
                        {
                            Style = SettingsStyle.SettingGroupStyle(theme),
                            Children =
                            {
                                renlelor5600, new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                                renlelor5500, new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                                renlelorS1000, new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                                renlelorBtDemo, new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() },
                                renlelor5500_00
                            }
                        },

                        new DordarioSeparator()
                    }
                }
            };
        }

        /// <summary>
        /// Declared async void and not awaited by OnAppearingFinished, which has already re-enabled
        /// interaction, so the page accepts input while the confirm alert is open.
        /// </summary>
        private async void CheckLunchPermission()
        {
            if (mCheckedLunchPermission)
            {
                return;
            }
            mCheckedLunchPermission = true;

            var utils = DependencyService.Get<IDependencyUtils>();
            // When this already returns true, no alert is shown and the page stays.
            var isDemoModePage = utils.IsEnableLunchDemoModePage();
            if (!isDemoModePage)
            {
                var confirm = AppResources.to_show_the_demo_mode;
                var result = await DisplayAlert(null, confirm, AppResources.ok, AppResources.cancel);
                if (result)
                {
                    // The callback queries IsEnableLunchDemoModePage again and pops only if it
                    // still returns false; cancelling the alert pops at once.
                    utils.LunchPermissionPageForDemoMode(() =>
                    {
                        var enable = utils.IsEnableLunchDemoModePage();
                        if (!enable)
                        {
                            Navigation.Pop();
                        }
                    });
                }
                else
                {
                    Navigation.Pop();
                }
            }
        }

        /// <summary>
        /// レイアウト完了確認
        /// </summary>
        /// <returns>判定</returns>
        public override bool VerifyLayoutCompletion()
        {
            // Delegates the layout-completion check to the base stack-layout check.
            return VerifyStackLayoutCompletion();
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // Xamarin.FormsのPushが不完全な状態で他の操作を受け付けないように設定
            IsUserInteractionEnable = false;
        }

        protected override void OnAppearingFinished()
        {
            base.OnAppearingFinished();

            IsUserInteractionEnable = true;

            // OSによってはDependencyServiceから別Pageへのナビゲーションを行うと、
            // platformがDependencyServiceの初期化が完了していないので
            // 初期化タイミングをこっちに合わせる
            CheckLunchPermission();
        }

        /// <summary>
        /// OnDisappearingFinishedが完了
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
        }

        /// <summary>
        /// 機種選択ボタンを作成
        /// </summary>
        /// <param name="aWatchModel">機種</param>
        /// <returns>ボタン</returns>
        private DordarioSettingLineButton CreateModelLineButton(WatchModel aWatchModel)
        {
            // The short model name supplies both the label text and the automation ids, e.g.
            // "ATLabel_" followed by that name.
            var modelName = WatchUtils.GetShortModelName(aWatchModel);
            var modelLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new DordarioLabel
                    {
                        AutomationId = "ATLabel_"+modelName,
                        Text = modelName,
                        Style = SettingsStyle.SettingCellNameStyle()
                    },
                    new DordarioImage
                    {
                        Style = SettingsStyle.SettingCellIndicatorStyle()
                    }
                }
            };

            // Flags All with bounds (0, 0, 1, 1) make the row fill the whole button.
            AbsoluteLayout.SetLayoutFlags(modelLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(modelLayout, new Rectangle(0, 0, 1, 1));
            var modelButton = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_"+modelName,
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    modelLayout
                }
            };
            modelButton.Clicked += (s, a) =>
            {
                // Clearing the flag lets CheckLunchPermission run again the next time
                // OnAppearingFinished fires.
                mCheckedLunchPermission = false;
                App.Model.RequestDemoMode(aWatchModel);
            };
            return modelButton;
        }
    }
}
