/*
 * Supplies the QX-MJ6 values that BtOnGuidancePage asks for: the model, the analytics screen name,
 * and the title and message resource strings.
 */
using System;
using SyraZo;
using Resx = EvtaBex.Resx;

namespace EvtaBex
{
    /// <summary>
    /// Bluetooth接続ガイド画面（QX-MJ6）
    /// </summary>
    sealed class BtOnGuidancePageQXMJ6 : BtOnGuidancePage
    {
        // 商品種別
        readonly WatchConstants.WatchModel mWatchModel = WatchConstants.WatchModel.QXMJ6;

        // 画面名（Adobe Analytics報告用）
        protected override string ScreenNameForAnalytics
        {
            get
            {
                // Appends the model name to a resource prefix, after removing a fixed leading
                // brand prefix from the name.
                return Resx.ScreenNameResources.sr_bton_guide_new_ + WatchUtils.GetModelName(mWatchModel).Replace("CASIO ", string.Empty);
            }
        }

        // 商品種別
        protected override WatchConstants.WatchModel WatchModel
        {
            get
            {
                return mWatchModel;
            }
        }

        // ガイドタイトル
        protected override string GuideTitle
        {
            get
            {
                return Resx.AppResources.hold_35_s;
            }
        }

        // ガイドメッセージ
        protected override string GuideMessage
        {
            get
            {
                return Resx.AppResources.hold_down_the_connect_button_and_connect_to_the_watch_c;
            }
        }


        // コンストラクタ
        public BtOnGuidancePageQXMJ6(ShowType aShowType, IWatch aWatch) : base(aShowType, aWatch)
        {
        }
    }
}
