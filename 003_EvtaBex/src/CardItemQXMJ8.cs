/*
 * Card item variant with a settable wave bottom margin, defaulting to 35.
 */
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    public class CardItemQXMJ8 : CardItem
    {
        public double WaveBottomMargin { get; set; } = 35.0;

        public CardItemQXMJ8() : base() {}
    }
}
