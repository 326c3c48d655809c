/*
 * Shows a full-screen completion page after a watch connects. A flag chooses between the
 * new-registration title and message and the reconnection title and message. The page shows the
 * connecting watch's model name at the top, a device image in the centre, and a message, a check
 * image and a button stacked near the bottom. The button sends the app back to the home page. All
 * five views sit in one AbsoluteLayout and are placed by proportional anchors plus margins.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class ConnectedPage : GarrezoAppPage
    {
        /// <summary>
        /// The flag selects both the title here and the message text in InitContent. The navigation
        /// bar is hidden, so the page offers only the button to move on.
        /// </summary>
        private ConnectedPage(bool connectedToNewWatch) : base()
        {
            if (connectedToNewWatch)
            {
                Title = "(23)登録完了";
            }
            else
            {
                Title = "(24)接続完了";
            }
            NavigationBar.IsVisible = false;
            Content = InitContent(connectedToNewWatch);
        }


        private Layout InitContent(bool aConnectedToNewWatch)
        {
            IDordarioTheme theme = App.Model.AppTheme();

            DordarioLabel modelName = new DordarioLabel
            {
                AutomationId = "ATButton_ModelName",
                Margin = new Thickness(0, 80, 0, 0),
                Text = App.Model.ConnectingWatch.ModelName,
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                FontSize = 15
            };

            // PositionProportional with x 0.5 and y 0 centres the label horizontally at the top
            // edge. The 80-unit top margin then pushes it down.
            AbsoluteLayout.SetLayoutFlags(modelName, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(modelName, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


            var ig = new DordarioImage
            {
                Source = "cmn_figure_device_connect.png",
            };
            // (0.5, 0.5) centres the image both horizontally and vertically in the layout.
            AbsoluteLayout.SetLayoutFlags(ig, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(ig, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            DordarioLabel connect = new DordarioLabel
            {
                AutomationId = "ATButton_Connected",
                Margin = new Thickness(0, 0, 0, 146),
                Text = (aConnectedToNewWatch) ? "登録が完了しました！" : "接続が完了しました！",
                TextColor = theme.GetTextColor(AppTheme.COLOR_CELL_TEXT),
                FontSize = 13
            };
            // A proportional y of 1 pins the view's bottom edge to the layout's bottom. The bottom
            // margins of 146 for this label, 98 for the check image and 45 for the button stack
            // them upward in that order.
            AbsoluteLayout.SetLayoutFlags(connect, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            AbsoluteLayout.SetLayoutBounds(connect, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));



            var segmentImage = new DordarioImage
            {
                Margin = new Thickness(0, 0, 0, 98),
                Source = "cmn_figure_check.png"
            };
            AbsoluteLayout.SetLayoutFlags(segmentImage, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(segmentImage, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // The width is requested explicitly because the layout bounds use AutoSize, so the
            // button is sized by this request rather than stretched by the layout.
            var button = new DordarioButton
            {
                Margin = new Thickness(0, 0, 0, 45),
                WidthRequest = App.Model.Navigation.ContentsArea.Width,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "次の画面に進む",
                HorizontalTextAlignment = TextAlignment.Center,
            };

            button.Clicked += (sender, e) =>
            {
                // This is the page's only exit shown here.
                App.Model.BackToHomePage();
            };

            AbsoluteLayout.SetLayoutFlags(button, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(button, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout mainLayout = new AbsoluteLayout();

            // Children are added in drawing order, so later views render above earlier ones where
            // they overlap.
            mainLayout.Children.Add(modelName);
            mainLayout.Children.Add(ig);
            mainLayout.Children.Add(connect);
            mainLayout.Children.Add(segmentImage);
            mainLayout.Children.Add(button);

            return mainLayout;
        }

    }
}
