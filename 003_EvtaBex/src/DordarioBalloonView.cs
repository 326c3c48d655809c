/*
 * Draws a fixed 260 by 84 speech balloon: a white rounded body, a small arrow image on its top
 * edge near the left or right, a title label on a background image, and a message label below it.
 * Title and Message only pass text through to the two labels. The labels get no position in the
 * constructor, so UpdateLayout must run after the message is set. It shrinks the message font to
 * fit and centers the title and message block in the body below the arrow.
 */
using System.Linq;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class DordarioBalloonView : AbsoluteLayout
    {
        private DordarioLabel mTitle;
        private DordarioLabel mMessage;

        /// <summary>
        /// Evaluates to 6. The same value is the body's top margin, the arrow's height and part of
        /// the vertical offset in UpdateLayout, so all three stay in line.
        /// </summary>
        private const double ARROW_HEIGHT = 24.0/4;

        public DordarioBalloonView( bool aRightTail = false )
        {
            WidthRequest = 260;
            HeightRequest = 84;
            var shape = new DordarioShapeView() {
                CornerRadius = 12 / 3.0f,
                BackgroundColor = Color.White,
                BorderWidth = 0,
                Margin = new Thickness( 0, ARROW_HEIGHT, 0, 0 ),
            };
            AbsoluteLayout.SetLayoutFlags( shape, AbsoluteLayoutFlags.All );
            // Proportional bounds (0, 0, 1, 1) stretch the body over the whole balloon, and its
            // top margin leaves a strip for the arrow.
            AbsoluteLayout.SetLayoutBounds( shape, new Rectangle( 0, 0, 1, 1 ) );
            Children.Add( shape );

            var tail = new DordarioImage()
            {
                Source = (Xamarin.Forms.FileImageSource)(ImageSource)"cmn_arrow_attention",
            };
            double left;
            if ( aRightTail )
            {
                // With a width of 260 this gives 230, so the 10-wide arrow spans 230 to 240 and
                // leaves 20 on the right. The left variant sits at 25.
                left = WidthRequest - 10 - 20;
            }
            else {
                left = 25;
            }
            AbsoluteLayout.SetLayoutFlags( tail, AbsoluteLayoutFlags.None );
            // Flags None make these absolute units: an arrow 10 wide and 6 high pinned to the top
            // edge.
            AbsoluteLayout.SetLayoutBounds( tail, new Rectangle(left, 0, 30 / 3.0, ARROW_HEIGHT ) );
            Children.Add( tail );

            mTitle = new DordarioLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                BackgroundSource = (Xamarin.Forms.FileImageSource)(ImageSource)"cmn_guide_balloon",
                TextColor = Color.White,
                Margin = new Thickness( 15, 0, 15, 0 ),
                Padding = new Thickness( 8, 0, 8, 0 ),
                FontSize = 10,
            };
            // The title and the message have no bounds until UpdateLayout runs.
            Children.Add( mTitle );
            mMessage = new DordarioLabel()
            {
                Margin = new Thickness( 15, 0, 15, 0 ),
                TextColor = Color.FromRgb( 0x33, 0x33, 0x33 ),
                FontSize = 12,
                LineSpacingExtra = 3,
            };
            Children.Add( mMessage );
        }
        public string Title{
            get
            {
                return mTitle.Text;
            }
            set
            {
                mTitle.Text = value;
            }
        }
        public string Message
        {
            get
            {
                return mMessage.Text;
            }
            set
            {
                mMessage.Text = value;
            }
        }

        public void UpdateLayout( bool aLongMessage )
        {
            int max_line_number = 2;
            int max_font_size = 8;

            // Resets to full size first, so each call fits from 12 again and earlier calls do not
            // keep shrinking the text.
            mMessage.FontSize = 12;
            if ( aLongMessage )
            {
                max_line_number = 3;
            }
            // Three lines are allowed for a long message and two otherwise. The 8 is passed
            // through as the helper's limit.
            GarrezoAppPage.FitFontSize( mMessage, WidthRequest, max_line_number, max_font_size, false );

            var title_height = 13;
            var message_height = DependencyService.Get<IDependencyUtils>().GetHeight2( mMessage, WidthRequest );
            // Centers the title, a 10 gap and the message in the space under the arrow. For
            // example, with a measured message height of 30: (84 - 6 - 13 - 30 - 10) / 2 + 6 =
            // 18.5.
            var margin_offset = ( HeightRequest - ARROW_HEIGHT - title_height - message_height - 10 ) / 2 + ARROW_HEIGHT;
            AbsoluteLayout.SetLayoutFlags( mTitle, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutBounds( mTitle, new Rectangle( 0, 0 + margin_offset, 1, title_height ) );
            // Continuing the example, the message starts at 18.5 + 13 + 10 = 41.5, the same 10 gap
            // used in the centering sum.
            var message_y = margin_offset + title_height + 10;
            AbsoluteLayout.SetLayoutFlags( mMessage, AbsoluteLayoutFlags.WidthProportional );
            AbsoluteLayout.SetLayoutBounds( mMessage, new Rectangle( 0, message_y, 1, AbsoluteLayout.AutoSize ) );
        }
    }
}
