using Xamarin.Forms;

using DORDARIO_UI_Kit;
using SyraZo;

namespace EvtaBex
{
	/// <summary>
	/// @dd_gs_mj7 Detect Watch 画面 Model固有部
	/// </summary>
	internal sealed class DetectWatchPopupQXMJ7 : DetectWatchPopup
	{
		/// <summary>
		/// Both the short model name and the watch view of the guide page resolve through GSMJ7, so
		/// changing this constant alone splits the popup from the rest of the model.
		/// </summary>
		private const WatchConstants.WatchModel WATCH_MODEL = WatchConstants.WatchModel.QXMJ7;

		/// <summary>
		/// ブランドロゴ画像名
		/// </summary>
		protected override string BrandLogName { get { return "cmn_renlelor_title_logo_blue"; } }

		/// <summary>
		/// ウォッチ型番名
		/// </summary>
		protected override string ModelName { get { return WatchUtils.GetShortModelName(WATCH_MODEL); } }
	}
}
