/*
 * Detail page for one registered watch, titled with its nickname. It offers a single button that
 * asks StatusData to replace test data for that watch's identifier. The button and layout are
 * rebuilt on every appearance from the watch stored by the constructor.
 */
using System;

using SyraZo;
using EvtaBex.Resx;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class DordarioMenuStatusDetailsPage : GarrezoAppPage
    {
        private RegisteredWatch mRegisteredWatch;
        private const string TEXT_REPLACE_TEST_DATA = "REPLACE TEST DATA";

        public DordarioMenuStatusDetailsPage(RegisteredWatch aRegisteredWatch) : base()
        {
            Title = aRegisteredWatch.NickName;
            mRegisteredWatch = aRegisteredWatch;

            StatusBarBackgroundVisible = true;
        }

        protected override void OnAppearingStarted()
        {
            base.OnAppearingStarted();
            var theme = App.Model.AppTheme();
            
            // The button's look matches the delete button on the data setting page: centred
            // 14-point text, 50 high, 15-unit side margins.
            var replaceButton = new DordarioButton
            {
                AutomationId = "ATButton_ReplaceTestData",
                Text = TEXT_REPLACE_TEST_DATA,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14,
                HeightRequest = 50,
                Margin = new Thickness(15, 0, 15, 0),
            };
            // ReplaceTestData returns a bool. True shows the "done" text, false shows "retry". The
            // handler is async only so it can await the alert.
            replaceButton.Clicked += async (sender, args) =>
            {
                var ret = StatusData.Instance.ReplaceTestData(mRegisteredWatch.Identifier);
                await DisplayAlert("ReplaceTestData", ret ? AppResources.done : AppResources.retry, AppResources.ok);
            };

            // A blank spacer box sits above the button in place of a group title.
            var layout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new BoxView { Style = SettingsStyle.SettingGroupNoTitleStyle() },
                    replaceButton,
                }
            };

            var scrollView = new ScrollView { Content = layout };

            Content = scrollView;
        }

        [Obsolete]
        public override bool VerifyLayoutCompletion()
        {
            return VerifyStackLayoutCompletion();
        }
    }
}
