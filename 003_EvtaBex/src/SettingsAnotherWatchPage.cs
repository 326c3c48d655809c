/*
* ==============================================================================
*
* Filename: SettingsAnotherWatchPage.cs
*
* Description: Settings Another Watch Page
*
* Version: 1.0
* Created: 2018/5/26
*
* ==============================================================================
*/
using System;

using Xamarin.Forms;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using SyraZo;

namespace EvtaBex
{
    /// <summary>
    /// Settings another watch page(Publish by AT) Version 1.0
    /// </summary>
    public class SettingsAnotherWatchPage : GarrezoAppPage
    {
        // Save whether to disconnect watch for AT operation
        private bool mDisconnectWatch = false;

        // Screen name for analytics
        protected override string ScreenNameForAnalytics { get { return ScreenNameResources.connect_to_a_different_watch; }}

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsAnotherWatchPage()
        {
            // Set title to navigation bar
            this.Title = AppResources.connect_to_a_different_watch;
            // Turns on the base page's status bar background for this page.
            this.StatusBarBackgroundVisible = true;
        }

        /// <summary>
        /// OnAppearingStarted
        /// </summary>
        protected override void OnAppearingStarted()
        { 
            // Do the processing here to display animation smoothly
            base.OnAppearingStarted();

            // Get theme
            IDordarioTheme theme = App.Model.AppTheme();

            // Description text
            DordarioLabel lbDescription = new DordarioLabel
            {
                AutomationId = "ATLabel_Text",
                Text = AppResources.to_connect_to_a_different_watch,
                TextColor = theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
                Style = SettingsStyle.DescriptionTextStyle(),
                LineSpacingExtra = 3.0,
                Margin = new Thickness(15, 35, 15, 30)
            };
            // These attached values give the label proportional position (0, 0) and auto size, and
            // take effect only under an AbsoluteLayout parent.
            AbsoluteLayout.SetLayoutFlags(lbDescription, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(lbDescription, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Disconnect watch image
            var img = new DordarioImage()
            {
                Source = "cmn_figure_disconnect.png",
                HorizontalOptions = LayoutOptions.Center,
            };
            // Proportional x of 0.5 would centre the image under an AbsoluteLayout parent; inside
            // the StackLayout, HorizontalOptions.Center centres it.
            AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0.5d, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // RelativeLayout
            var rl = new RelativeLayout
            {
                Margin = new Thickness(15, 30, 15, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50
            };

            // DordarioShapeView
            DordarioShapeView v = new DordarioShapeView
            {
                BackgroundColor = Color.FromRgb(255, 255, 255),
                BorderWidth = 0,
                CornerRadius = 2,
            };

            // DordarioButton
            DordarioButton button = new DordarioButton
            {
                AutomationId = "ATButton_Disconnect",
                Text = AppResources.disconnect,
                TextColor = theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
                FontSize = 14.0,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Spacing = 0.0
            };

            // Click event for selected
            button.Clicked += async (s, a) =>
            {
                // DisplayAlert has no title and uses the disconnect text as its message; it
                // resolves to true only when the OK button is chosen and to false on cancel.
                bool isChange = await DisplayAlert(null, AppResources.disconnect, AppResources.ok, AppResources.cancel);
                if (isChange == true)
                {
                    // The watch is disconnected before the flag is set, so the flag is only ever
                    // true after a confirmed disconnect.
                    App.Model.DisconnectWatchForAnotherWatch();
                    // From now on OnBackButtonPressed consumes back presses on this page, because
                    // nothing in this class resets the flag.
                    mDisconnectWatch = true;
                }
            };

            // The white shape goes in first so the button drawn after it lies on top; both fill
            // the RelativeLayout, which is 50 high, so the rounded shape acts as the button's
            // background.
            rl.Children.Add(v,
               Constraint.Constant(0), Constraint.Constant(0),
               Constraint.RelativeToParent((p) => { return p.Width; }),
               Constraint.RelativeToParent((p) => { return p.Height; }));
            rl.Children.Add(button,
               Constraint.Constant(0), Constraint.Constant(0),
               Constraint.RelativeToParent((p) => { return p.Width; }),
               Constraint.RelativeToParent((p) => { return p.Height; }));
            // The whole view tree is rebuilt each time the page starts appearing, because
            // OnDisappearingFinished discards it.
            AbsoluteLayout tempABS = new AbsoluteLayout();
            // The StackLayout has zero spacing, so the description, image and button row are
            // separated only by their own margins.
            tempABS.Children.Add(new StackLayout { Spacing = 0, Children = { lbDescription, img, rl } });
            Content = tempABS;
        }

        protected override void OnDisappearingFinished()
        {
            base.OnDisappearingFinished();

            // Dropping the content frees the view tree while the page is hidden;
            // OnAppearingStarted builds a new one on return.
            Content = null;
        }

        public override bool VerifyLayoutCompletion()
        {
            // The layout check is handed to the base helper for stack layouts.
            return VerifyStackLayoutCompletion();
        }

        protected override bool OnBackButtonPressed()
        {
            // The base handler always runs first, and its result is ignored here.
            base.OnBackButtonPressed();

            // If you know that Disconnect operation then skip
            if (mDisconnectWatch == true)
            {
                Log.Debug("", "SettingsAnotherWatchPage.OnBackButtonPressed(skip)");
                // Returning true marks the back press as handled, so no back navigation takes
                // place after a disconnect.
                return true;
            }

            // Returning false leaves back handling to the default behaviour.
            return false;
        }
    }
}
