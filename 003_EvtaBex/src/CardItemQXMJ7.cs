/*
 * Card item variant that adds a settable wave bottom margin, 35 by default.
 */
using Xamarin.Forms;

namespace EvtaBex
{
    public class CardItemQXMJ7 : CardItem
    {
        public double WaveBottomMargin { get; set; } = 35;
    }
}
