using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// 説明用 セルアイテム
    /// </summary>
    public class CardItemQXMJ6 : CardItem
    {
        /// <summary>
        /// 波表示余白
        /// </summary>
        public double WaveBottomMargin { get; set; } = 35.0;
    }
}
