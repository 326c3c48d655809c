/*
 * Card item variant with a settable wave bottom margin that defaults to 35.
 */
namespace EvtaBex
{
    public class CardItemQXMJ3 : CardItem
    {
        public double WaveBottomMargin { get; set; } = 35;
    }
}
