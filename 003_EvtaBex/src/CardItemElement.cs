/*
 * Pairs a view with its layout bounds and a behind-watch flag.
 */
using Xamarin.Forms;

namespace EvtaBex
{
    public class CardItemElement
    {
        public bool IsBehindWatch { get; set; }
        public View View { get; set; }
        public Rectangle Bounds { get; set; } = Rectangle.Zero;
    }
}
