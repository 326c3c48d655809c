using SyraZo;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// Popup shown when the watch is detected.
    /// </summary>
    internal sealed class DetectWatchPopupQXMJ8 : DetectWatchPopup
    {
        /// <summary>
        /// The model is fixed here, so the short name in the popup always comes from QXMJ8.
        /// </summary>
        private readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ8;
        protected override string BrandLogName => "cmn_renlelor_title_logo_blue";
        protected override string ModelName => WatchUtils.GetShortModelName(mWatchModel);
    }
}
