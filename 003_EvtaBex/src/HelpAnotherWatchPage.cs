/*
 * Shows a static help screen made of a centered title, a figure and a caution text, stacked in a
 * ScrollView. The views are created in OnAppearingStarted and dropped in OnDisappearingFinished,
 * so each appearance builds a new tree.
 */
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    public class HelpAnotherWatchPage : GarrezoAppPage
    {
        ScrollView mScrollView = null;
        protected override string ScreenNameForAnalytics => Resx.ScreenNameResources.if_this_app_has_been;


        /// <summary>
        /// The same resource string serves both as the page title and as the heading label in the
        /// body.
        /// </summary>
        public HelpAnotherWatchPage()
        {
            this.Title = Resx.AppResources.if_this_app_has_been;
            this.StatusBarBackgroundVisible = true;
        }


        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            // Read on each appearance so both labels take their color from the current theme.
            var app_theme = App.Model.AppTheme();

            // テキスト
            DordarioLabel text_title = new DordarioLabel
            {
                AutomationId = "ATLabel_Text1",
                Text = Resx.AppResources.if_this_app_has_been,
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
                Source = "cmn_figure_help_appicon_watch_link",
            };
            
            // テキスト
            DordarioLabel text_caution_content = new DordarioLabel
            {
                AutomationId = "ATLabel_Text2",
                Text = Resx.AppResources.a_phone_can_be_paired_with_multiple_watches,
                TextColor = app_theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3,
                Margin = new Thickness(15, 30, 15, 35),
            };
            AbsoluteLayout.SetLayoutFlags(text_caution_content, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(text_caution_content, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // With Spacing 0, gaps come from label margins only: 45 above and 30 below the title,
            // 30 above and 35 below the caution text.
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
                    }
                }
            };

            this.Content = mScrollView;
        }

        /// <summary>
        /// Releases the views built on appearance; they are recreated when the page next appears.
        /// </summary>
        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();
            this.Content = null;
        }

        /// <summary>
        /// Uses the inherited stack-layout check, matching the StackLayout root built on
        /// appearance.
        /// </summary>
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
