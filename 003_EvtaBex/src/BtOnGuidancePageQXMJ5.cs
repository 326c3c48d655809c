/*
 * Supplies the QXMJ5 model, analytics screen name, guide title and guide message to the shared
 * Bluetooth-on guidance page, whose constructor receives the show type and watch unchanged.
 */
using SyraZo;
using System;
using EvtaBex;
using EvtaBex.Resx;

namespace EvtaBex
{
    internal sealed class BtOnGuidancePageQXMJ5 : BtOnGuidancePage
    {
        private readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ5;
        protected override string ScreenNameForAnalytics
        {
            get
            {
                // Forms the analytics screen name from the resource prefix plus the model's
                // display name, with every occurrence of the fixed prefix string removed.
                return ScreenNameResources.sr_bton_guide_new_ + WatchUtils.GetModelName(WatchConstants.WatchModel.QXMJ5).Replace("CASIO ", string.Empty);
            }
        }
        protected override WatchConstants.WatchModel WatchModel
        {
            get { return mWatchModel; }
        }

        protected override string GuideTitle { get { return AppResources.hold_35_s; } }
        protected override string GuideMessage { get { return AppResources.hold_down_the_connect_button_and_connect_to_the_watch_c; } }

        public BtOnGuidancePageQXMJ5(ShowType aShowType, IWatch aWatch)
            : base(aShowType, aWatch)
        {
        }
    }
}
