/*
 * Supplies the detection popup for the QXMJ6 model, giving it a fixed brand logo name and the
 * model's short name from WatchUtils.
 */
using SyraZo;
using static SyraZo.WatchConstants;

namespace EvtaBex {
    sealed class DetectWatchPopupQXMJ6 : DetectWatchPopup {

        readonly WatchModel mWatchModel = WatchModel.QXMJ6;

        protected override string BrandLogName => "cmn_renlelor_title_logo_blue";

        protected override string ModelName => WatchUtils.GetShortModelName(mWatchModel);
    }   // class DetectWatchPopupQXMJ6
}   // namespace EvtaBex
