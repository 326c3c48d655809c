using System.Collections.Generic;

namespace EvtaBex
{
    // The card hooks each HomePageQXMJn implements (called from HomePage).
    public abstract partial class HomePage
    {
        protected abstract List<CardItem> CreateCardItems();

        protected abstract CardNavigationControl CreateNavigationControl(GarrezoAppPage owner, IWatchProvider watchProvider, string backgroundImage, IList<CardItem> cardItems, uint defaultItemIndex = 0);
    }
}
