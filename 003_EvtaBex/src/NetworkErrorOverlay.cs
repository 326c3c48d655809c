/*
 * Builds a modal popup with a 30% black backdrop and a white rounded card that holds a network
 * error message and an OK button. OK runs ExecOk, while the back button runs ExecCancel on its
 * first press only. The card is centered in the parent with a fixed width of 290 and an automatic
 * height.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using System;
using EvtaBex.Resx;
namespace EvtaBex
{
    class NetworkErrorOverlay : DordarioPopupBase
    {
        /// <summary>
        /// Counts back presses so that only the first one cancels the popup.
        /// </summary>
        int tapCount = 0;
        public event EventHandler OnBackButtonPressed;

        public NetworkErrorOverlay()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);

            IDordarioTheme theme = App.Model.AppTheme();
            IDependencyUtils dependencyUtils = DependencyService.Get<IDependencyUtils>();

            var nestedLayout = new RelativeLayout();

            var dordarioShapeView = new DordarioShapeView
            {
                BackgroundColor = Color.White,
                BorderWidth = 1,
                CornerRadius = 4
            };


            DordarioLabel dordarioLabel = new DordarioLabel
            {
                Margin = new Thickness(20, 20, 20, 20),
                Text = AppResources.unable_to_connect_to_network,

                FontSize = 14,
                TextColor = Color.Black
            };

            var okButton = new DordarioButton
            {
                HeightRequest = 50,
                Margin = new Thickness(20, 20, 20, 20),
                Text = AppResources.ok,
                Spacing = 0,
                FontSize = 14,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("333333"),
            };
            okButton.Clicked += (s, e) =>
            {
                ExecOk();
            };

            // The card's height follows the button: the button's bottom plus 20. Example: if the
            // label ends at 60 and the button is 90 tall, the button ends at 150 and the card is
            // 170 tall.
            nestedLayout.Children.Add(dordarioShapeView,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((p) => { return p.Width; }),
                Constraint.RelativeToView(okButton, (relativeLayout, view) =>
                {
                    return view.Y + view.Height + 20;
                })
            );
            nestedLayout.Children.Add(dordarioLabel,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((p) => { return p.Width; }));
            // Placed directly under the label at full width, with a fixed height of 90 inside the
            // relative layout.
            nestedLayout.Children.Add(okButton,
                Constraint.Constant(0),
                Constraint.RelativeToView(dordarioLabel, (relativeLayout, view) =>
                {
                    return view.Y + view.Height;
                }),
                Constraint.RelativeToParent((p) => { return p.Width; }),
                Constraint.Constant(90)
            );
            AbsoluteLayout.SetLayoutFlags(nestedLayout, AbsoluteLayoutFlags.PositionProportional);
            // PositionProportional makes (0.5, 0.5) center the layout, while 290 stays an absolute
            // width.
            AbsoluteLayout.SetLayoutBounds(nestedLayout, new Rectangle(0.5, 0.5, 290, AbsoluteLayout.AutoSize));

            Children.Add(nestedLayout);
        }

        /// <summary>
        /// Always returns true, so every back press is consumed here. Presses after the first only
        /// increment tapCount.
        /// </summary>
        public override bool SendBackButtonPressed()
        {
            tapCount++;
            if (tapCount == 1)
            {
                BackButtonPressed(this, new EventArgs());
            }

            return true;
        }

        void BackButtonPressed(object sender, EventArgs e)
        {
            OnBackButtonPressed -= BackButtonPressed;

            ExecCancel();
        }
    }
}
