/*
 * Builds a settings screen that lists open-source licences. On each appearing it asks the platform
 * service registered for IDependencyUtils for the licence count and titles, and stacks one
 * tappable row per licence inside a group framed by separators. Tapping a row pushes a
 * SettingsLicenceTextPage that carries the row's title and index; that page later uses the index
 * to fetch the licence body. The view tree exists only between OnAppearingStarted and
 * OnDisappearingFinished, which clears Content, so each appearance rebuilds the list from freshly
 * fetched counts and titles.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;



namespace EvtaBex
{
    public class SettingsLicencePage : GarrezoAppPage
    {
        public SettingsLicencePage()
            : base()
        {
            this.Title = Resx.AppResources.licenses;
            this.StatusBarBackgroundVisible = true;
        }

        /**
         * @func    OnAppearingStarted
         * @brief	画面描画前の初期化を行います。
         * @note	子Viewを直接追加するタイプのUIの場合は、OnAppearingStartedでAddChildProc、OnDisappearingFinishedでRemoveChildProc、
         * 			VerifyLayoutCompletionにBase.VerifyStackLayoutCompletionを指定して動作保証を実施して下さい。
         * 			ScrollViewなどの子Viewを自動追加するものは、OnAppearingStartedで直接追加、OnDisappearingFinishedでNull設定にして下さい。
         */
        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // The theme is read once per appearing and used only for the group style, so a theme
            // change shows up the next time the page appears.
            var theme = App.Model.AppTheme();

            // The group opens with a plain separator, so even an empty licence list draws a top
            // edge.
            var group = new StackLayout
            {
                Style = SettingsStyle.SettingGroupStyle(theme),
                Children =
                {
                    new DordarioSeparator(),
                }
            };

            // A count of zero or less skips the loop, and the group then holds only its opening
            // separator.
            var count = DependencyService.Get<IDependencyUtils>().GetOSSLicenseCount();
            for (int i = 0; i < count; i++)
            {
                group.Children.Add(MakeLicenseTextButton(i, DependencyService.Get<IDependencyUtils>().GetOSSLicenseTitle(i)));
                // Rows get the thin line separator between them and a plain separator after the
                // last row; for a count of 3 the group is separator, row0, line, row1, line, row2,
                // separator.
                if (i < count - 1)
                {
                    group.Children.Add(new DordarioSeparator { Style = SettingsStyle.SettingLineSeparatorStyle() });
                }
                else
                {
                    group.Children.Add(new DordarioSeparator());
                }
            }

            // Spacing 0 makes the top spacer, the group and the 38-unit bottom spacer touch with
            // no gaps.
            var scrollView = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new BoxView{ Style = SettingsStyle.SettingGroupNoTitleStyle() },
                    group,
                    new BoxView{ HeightRequest = 38 },
                }
            };
            this.Content = new ScrollView { Content = scrollView };
        }

        /**
         * @func    OnDisappearingFinished
         * @brief	画面破棄後の解放処理を行います。
         * @note	子Viewを直接追加するタイプのUIの場合は、OnAppearingStartedでAddChildProc、OnDisappearingFinishedでRemoveChildProc、
         * 			VerifyLayoutCompletionにBase.VerifyStackLayoutCompletionを指定して動作保証を実施して下さい。
         * 			ScrollViewなどの子Viewを自動追加するものは、OnAppearingStartedで直接追加、OnDisappearingFinishedでNull設定にして下さい。
         */
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            this.Content = null;
        }

        /**
         * @func    VerifyLayoutCompletion
         * @brief	Page表示後の動作保証を行います。
         * @note	子Viewを直接追加するタイプのUIの場合は、OnAppearingStartedでAddChildProc、OnDisappearingFinishedでRemoveChildProc、
         * 			VerifyLayoutCompletionにBase.VerifyStackLayoutCompletionを指定して動作保証を実施して下さい。
         * 			ScrollViewなどの子Viewを自動追加するものは、OnAppearingStartedで直接追加、OnDisappearingFinishedでNull設定にして下さい。
         */
        public override bool VerifyLayoutCompletion()
        {
            return base.VerifyStackLayoutCompletion();
        }

        /**
         * @func    MakeLicenseTextButton
         * @brief	OSSライセンステキストボタンを作成します。
         */
        private DordarioSettingLineButton MakeLicenseTextButton(int index, string title)
        {
            // Create
            var nameLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,

                Children =
                {
                    new DordarioLabel
                    {
                        // The D2 format pads the index to two digits, so index 3 gives
                        // ATLabel_License03, while index 120 gives ATLabel_License120 with no
                        // truncation.
                        AutomationId = string.Format("ATLabel_License{0:D2}", index),
                        Style = SettingsStyle.SettingCellNameStyle(),
                        Text = title

                    },
                    new DordarioImage{ Style = SettingsStyle.SettingCellIndicatorStyle() }
                }
            };
            // These attached properties apply only when the parent lays its children out as an
            // AbsoluteLayout; with every flag proportional, bounds (0, 0, 1, 1) fill the parent's
            // full width and height.
            AbsoluteLayout.SetLayoutFlags(nameLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(nameLayout, new Rectangle(0, 0, 1, 1));

            var button = new DordarioSettingLineButton
            {
                AutomationId = string.Format("ATButton_License{0:D2}", index),
                Style = SettingsStyle.SettingCellSingleStyle(),
                Children =
                {
                    nameLayout
                }
            };
            // The handler captures this call's index and title parameters, so each button opens
            // its own licence rather than the last one the loop reached.
            button.Clicked += (s, a) =>
            {
                var textPage = new SettingsLicenceTextPage { Title = title, LicenseIndex = index };
                this.Navigation.Push(textPage);
            };

            return button;
        }
    }
}
