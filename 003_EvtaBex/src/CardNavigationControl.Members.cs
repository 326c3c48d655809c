/*
 * Adds empty virtual layout and animation hooks that each derived navigation control may override,
 * together with SetCardIndex, which moves to a card either by animation or directly.
 */
namespace EvtaBex
{
    // The hooks each CardNavigationControlQXMJn overrides, and SetCardIndex for HomePage.
    public partial class CardNavigationControl
    {
        protected virtual void CreateTabs() { }

        protected virtual void SetCardIndexImplNoAnim(uint index, bool force = false) { }

        public virtual void ChangeTabOpacity(double aOpacity) { }

        public virtual void InitializeLayout(double width, double height, bool init) { }

        public virtual void StartWatchMoveAnimationTimer() { }

        public virtual void StopWatchMoveAnimationTimer() { }

        public virtual void UpdateWatchPosition() { }

        public void SetCardIndex(uint index, bool animated)
        {
            // Animation runs only when it is requested and the index actually changes. A higher
            // index flicks Left and a lower one flicks Right; going from card 2 to card 4 records
            // 2 as PrevCardIndex and flicks Left.
            if (animated && index != CardIndex)
            {
                PrevCardIndex = CardIndex;
                CardIndex = index;
                InitCardIndexAnimated(CardIndex, PrevCardIndex, false);
                mFlickDirection = index > PrevCardIndex ? FlickDirection.Left : FlickDirection.Right;
                StartAnimation(mFlickDirection, SwipeAnimDuration);
                return;
            }
            // The direct path sets PrevCardIndex equal to the new index and forces the hook, so a
            // later animation does not start from a stale previous card.
            CardIndex = index;
            PrevCardIndex = index;
            SetCardIndexImplNoAnim(index, true);
        }
    }
}
