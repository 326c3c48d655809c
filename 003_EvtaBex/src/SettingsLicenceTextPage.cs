/*
 * Shows the full text of one open-source licence, chosen by LicenseIndex, as a single scrollable
 * label. The caller sets Title and LicenseIndex before pushing the page, and OnAppearingStarted
 * reads the index to fetch the body from the IDependencyUtils service. A page pushed without
 * setting the index shows entry 0. Content is dropped in OnDisappearingFinished and rebuilt, with
 * a fresh body fetch, on the next appearing.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class SettingsLicenceTextPage : GarrezoAppPage
    {
        /// <summary>
        /// Zero-based position in the same list that supplies the titles on the licence list page;
        /// it is read only in OnAppearingStarted, so a change after the page appears takes effect
        /// on the next appearing.
        /// </summary>
        public int LicenseIndex { set; get; }

        public SettingsLicenceTextPage()
            : base()
        {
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

            var body = DependencyService.Get<IDependencyUtils>().GetOSSLicenseBody(LicenseIndex);

            // Androidではラベルが適切に改行されないため、異なる設定のラベルを作る。
            var bodyLabel = Device.OnPlatform(CreateContentLabel(body), CreateContentLabelForDroid(body), CreateContentLabel(body));

            mScrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        bodyLabel
                    }
                }
            };

            this.Content = mScrollView;
        }

        /**
         * @func    CreateContentLabel
         * @brief	表示テキストラベルを作成します。
         * @note	iOS UWP向けサブルーチン
         */
        private Label CreateContentLabel(string text)
        {
            // Thickness here is left 15, top 30, right 15, bottom 38, the same 38-unit bottom gap
            // the licence list page leaves below its group.
            return new Label
            {
                AutomationId = "ATLabel_Content",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 30, 15, 38),
                Text = text,
                FontSize = 9,
                TextColor = Color.White
            };
        }

        /**
         * @func    CreateContentLabelForDroid
         * @brief	表示テキストラベルを作成します。
         * @note	Android向けサブルーチン
         */
        private Label CreateContentLabelForDroid(string text)
        {
            // MaxLines sets the number of lines the label renders to 1000; the other settings
            // match CreateContentLabel.
            return new DordarioLabel
            {
                AutomationId = "ATLabel_Content",
                MaxLines = 1000,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 30, 15, 38),
                Text = text,
                FontSize = 9,
                TextColor = Color.White
            };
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

        /// <summary>
        /// Assigned on each appearing; OnDisappearingFinished clears Content but not this field, so
        /// it keeps the last scroll view until the next appearing replaces it.
        /// </summary>
        private ScrollView mScrollView;
    }
}
