/*
 * Supplies the QXMJ5 watch's brand logo resource name and short model name, the latter taken from
 * WatchUtils.GetShortModelName, to the DetectWatchPopup base.
 */
using SyraZo;

namespace EvtaBex
{
    sealed class DetectWatchPopupQXMJ5 : DetectWatchPopup
    {
        private readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ5;

        public DetectWatchPopupQXMJ5()
        {
        }

        protected override string BrandLogName
        {
            get { return "cmn_renlelor_title_logo_blue"; }
        }

        protected override string ModelName
        {
            get { return WatchUtils.GetShortModelName(mWatchModel); }
        }
    }
}
