/*
 * A card item that adds a wave bottom margin, defaulting to 35.
 */
using Xamarin.Forms;

namespace EvtaBex
{
    public class CardItemQXMJ5 : CardItem
    {
        public double WaveBottomMargin { get; set; } = 35;
    }
}
