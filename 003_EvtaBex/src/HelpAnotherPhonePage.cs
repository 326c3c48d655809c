/*
 * Shows a static help screen: a centered title, a figure, a caution text and a button that opens
 * HelpRepeatingPage, stacked vertically inside a ScrollView with separators around the button. The
 * whole view tree is built in OnAppearingStarted and released in OnDisappearingFinished, so it is
 * recreated each time the page appears rather than once in the constructor.
 */
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    public class HelpAnotherPhonePage : GarrezoAppPage
    {
        ScrollView mScrollView = null;
        protected override string ScreenNameForAnalytics => Resx.ScreenNameResources.if_the_watch_has_been;

        /// <summary>
        /// Only the title and status-bar flag are set here; the content is deferred to
        /// OnAppearingStarted.
        /// </summary>
        public HelpAnotherPhonePage()
        {
            this.Title = Resx.AppResources.if_the_watch_has_been;
            this.StatusBarBackgroundVisible = true;
        }


        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            // マージン幅
            double margin_width = App.Model.Navigation.ContentsArea.Width - 65.0;

            // The theme is read on every appearance, so text colors follow whatever theme is
            // current when the page is shown.
            var app_theme = App.Model.AppTheme();

            // テキスト
            DordarioLabel text_title = new DordarioLabel
            {
                AutomationId = "ATLabel_Text1",
                Text = Resx.AppResources.if_the_watch_has_been,
                TextColor = app_theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 45, 15, 30),
            };
            AbsoluteLayout.SetLayoutFlags(text_title, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(text_title, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 画像
            DordarioImage images = new DordarioImage
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = "cmn_figure_help_smartphone_watch_link",
            };

            // テキスト
            DordarioLabel text_caution_content = new DordarioLabel
            {
                AutomationId = "ATLabel_Text2",
                Text = Resx.AppResources.this_product_can_only_pair,
                TextColor = app_theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3,
                Margin = new Thickness(15, 30, 15, 35),
            };
            AbsoluteLayout.SetLayoutFlags(text_caution_content, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(text_caution_content, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // 履歴を削除する
            DordarioLabel label_repeating = new DordarioLabel
            {
                AutomationId = "ATLabel_Repeating",
                Text = Resx.AppResources.clear_the_pairing_information,
                Style = SettingsStyle.SettingCellNameStyle(),
                LineSpacingExtra = 3,
                Margin = new Thickness(0, 14, 20, 14),
            };
            // Places the label and the indicator image side by side with no gap, forming the
            // button's visible row.
            StackLayout repeating_layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children =
                {
                    label_repeating,
                    new DordarioImage { Style = SettingsStyle.SettingCellIndicatorStyle() }
                }
            };
            AbsoluteLayout.SetLayoutFlags(repeating_layout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(repeating_layout, new Rectangle(0, 0, 1, 1));

            // The style helper receives the label and a width equal to the content-area width
            // minus 65; a 375-wide area gives 310.
            DordarioSettingLineButton button_repeating = new DordarioSettingLineButton
            {
                AutomationId = "ATButton_Repeating",
                Style = SettingsStyle.SettingHelpButton(label_repeating, margin_width),
                Children = { repeating_layout },
            };
            // Each click creates a fresh HelpRepeatingPage and pushes it, so every tap pushes a
            // separate instance.
            button_repeating.Clicked += (s, a) =>
            {
                var next_scr = new HelpRepeatingPage();
                Navigation.Push(next_scr);
            };


            // Children appear top to bottom in this order; with Spacing 0 the vertical gaps come
            // only from each child's margins.
            this.mScrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        text_title,
                        images,
                        text_caution_content,
                        new DordarioSeparator(),
                        button_repeating,
                        new DordarioSeparator(),
                    }
                }
            };

            this.Content = mScrollView;
        }

        /// <summary>
        /// Dropping Content releases the views built on appearance; OnAppearingStarted rebuilds
        /// them the next time the page is shown.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            this.Content = null;
        }

        /// <summary>
        /// Layout completion is judged by the inherited stack-layout check, matching the
        /// StackLayout root built on appearance.
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
