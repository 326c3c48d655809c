/*
 * Supplies QXMJ3-specific values to the shared connection guidance page: the analytics screen
 * name, the fixed watch model and the title and message resources. The constructor passes the show
 * type and watch unchanged to the base page.
 */
using Xamarin.Forms;

using SyraZo;

namespace EvtaBex
{
    sealed class BtOnGuidancePageQXMJ3 : BtOnGuidancePage
    {
        //===================
        // ScreenNameForAnalytics
        //===================
        protected override string ScreenNameForAnalytics
        {
            // Builds the analytics screen name from the resource prefix plus the model's display
            // name with its leading brand prefix removed, and rebuilds it on every read.
            get { return EvtaBex.Resx.ScreenNameResources.sr_bton_guide_new_ + WatchUtils.GetModelName(WatchConstants.WatchModel.QXMJ3).Replace("CASIO ", string.Empty); }
        }

        //============================================================
        // WatchModel
        //============================================================
        readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ3;
        protected override WatchConstants.WatchModel WatchModel
        {
            get
            {
                return mWatchModel;
            }
        }

        //============================================================
        // GuideTitle
        //============================================================
        protected override string GuideTitle
        {
            get
            {
                return EvtaBex.Resx.AppResources.hold_25_s;
            }
        }

        //============================================================
        // GuideMessage
        //============================================================
        protected override string GuideMessage
        {
            get
            {
                return EvtaBex.Resx.AppResources.hold_down_the_connect_button_and_connect_to_the_watch_c;
            }
        }

        public BtOnGuidancePageQXMJ3(ShowType aShowType, IWatch aWatch) : base(aShowType, aWatch)
        {
        }
    }
}
