/*
 * Shows a static help screen of three text blocks, a centered title and two caution paragraphs,
 * stacked in a ScrollView. Views are built on each appearance in OnAppearingStarted and discarded
 * in OnDisappearingFinished. Unlike the sibling help pages, these labels set no TextColor and
 * leave their color to the description style.
 */
using System;
using Xamarin.Forms;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    public class HelpCannotConnectPage : GarrezoAppPage
    {
        ScrollView mScrollView = null;
        protected override string ScreenNameForAnalytics => Resx.ScreenNameResources.you_cannot_connect_when_the_app;


        /// <summary>
        /// Only the title and status-bar flag are set here; content is built when the page appears.
        /// </summary>
        public HelpCannotConnectPage()
        {
            this.Title = Resx.AppResources.you_cannot_connect_when_the_app;
            this.StatusBarBackgroundVisible = true;
        }


        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();

            var app_theme = App.Model.AppTheme();

            // テキスト
            DordarioLabel text_title = new DordarioLabel
            {
                AutomationId = "ATLabel_Text1",
                Text = Resx.AppResources.you_cannot_connect_when_the_app,
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 45, 15, 30),
            };
            AbsoluteLayout.SetLayoutFlags(text_title, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(text_title, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // テキスト
            DordarioLabel text_caution_content_first = new DordarioLabel
            {
                AutomationId = "ATLabel_Text2",
                Text = Resx.AppResources.on_android_8_there_is_a_function + System.Environment.NewLine + Resx.AppResources.switch_off_all,
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3,
                Margin = new Thickness(15, 0, 15, 30),
            };
            // The label above joins two resource strings with Environment.NewLine, so they show as
            // two lines in one label sharing a single 30-unit bottom margin.
            AbsoluteLayout.SetLayoutFlags(text_caution_content_first, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(text_caution_content_first, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // テキスト
            DordarioLabel text_caution_content_second = new DordarioLabel
            {
                AutomationId = "ATLabel_Text3",
                Text = Resx.AppResources.with_android_9_the_app_may_not_connect,
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3,
                Margin = new Thickness(15, 0, 15, 35),
            };
            AbsoluteLayout.SetLayoutFlags(text_caution_content_second, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(text_caution_content_second, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // The caution labels have a top margin of 0, so the space before each comes from the
            // previous label's bottom margin (30 after the title, 30 after the first caution).
            this.mScrollView = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        text_title,
                        text_caution_content_first,
                        text_caution_content_second,
                    }
                }
            };
            this.Content = mScrollView;
        }

        /// <summary>
        /// Clearing Content frees the views; OnAppearingStarted rebuilds them on the next
        /// appearance.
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
