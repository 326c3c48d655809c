/*
 * Builds a page that shows a single watch name, passed in at construction, above a button. The
 * content is assembled once in the constructor, and the title and name stay fixed after that.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    class RegisteredWatchPage : GarrezoAppPage
    {
        public readonly string WatchName;

        public RegisteredWatchPage(string watchName)
        {
            this.WatchName = watchName;
            this.Title = "(35)登録済みの時計";
            // InitContent reads WatchName for its label, so it has to run after the field is
            // assigned above.
            this.Content = InitContent();
        }

        private Layout InitContent()
        {
            // CenterAndExpand centres the label and button vertically within the page's available
            // height.
            var layout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

            layout.Children.Add(new DordarioLabel { Text = WatchName });

            var registerButton = new DordarioButton { Text = "登録を解除する" };
            registerButton.Clicked += (sender, e) => {
            };
            layout.Children.Add(registerButton);

            return layout;
        }
    }
}
