/*
 * Shows a static help page about location service settings: a centered heading, a map icon and a
 * description stacked inside a scroll view. The description text depends on the platform. Content
 * is built when the page starts appearing and set to null when it finishes disappearing.
 */
using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex {
	/// <summary>
	/// アプリの位置情報説明ページクラス
	/// </summary>
	public class HelpLocationInfoPage:GarrezoAppPage {

		/* ============================================
		// 
		//  メンバ変数
		// 
		============================================ */

		// ローカル変数
		private ScrollView	mScrollView;

		/// <summary>
		/// The name reported for analytics uses the same location-service resource key as the
		/// title.
		/// </summary>
		protected override string ScreenNameForAnalytics => ScreenNameResources.about_setting_of_location_service; 

		// ============================================
		//
		//  コンストラクタ
		//
		// ============================================
		public HelpLocationInfoPage() {

		  // 大文字タイトル変換
		  Title = AppResources.about_setting_of_location_service;

		  // StatusBar表示、および背景色
		  StatusBarBackgroundVisible = true;
	    }

		// ============================================
		//
		//  ボタン作成処理
		//
		// ============================================
	    protected override void OnAppearingStarted() {

		  base.OnAppearingStarted();

		  // テーマ取得
		  var theme = App.Model.AppTheme();

		  // The heading repeats the page title. It is centered, with 45 units above and 30 below.
		  var label = new DordarioLabel {
			AutomationId	= "ATLabel_Text1",
			Text		= AppResources.about_setting_of_location_service,
			Style		= SettingsStyle.DescriptionTextStyle(),
			LineSpacingExtra = 3,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin		= new Thickness(15, 45, 15, 30),
		  };

		  AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		  // The icon is fixed at 30 wide by 50 high and centered horizontally.
		  var icon = new DordarioImage {
			HorizontalOptions = LayoutOptions.Center,
			WidthRequest	= 30,
			HeightRequest	= 50,
			Source = "cmn_figure_help_mapicon",
		  };

		  // Android gets the text variant whose key ends in "_a"; every other platform gets the
		  // plain one.
		  var label2 = new DordarioLabel {
			AutomationId	= "ATLabel_Text2",
			Text		= (Device.RuntimePlatform == Device.Android)
					? AppResources.this_app_uses_location_information_a
					: AppResources.this_app_uses_location_information,
			Style		= SettingsStyle.DescriptionTextStyle(),
			LineSpacingExtra = 3,
			Margin		= new Thickness(15, 30, 15, 35),
		  };

		  AbsoluteLayout.SetLayoutFlags(label2, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(label2, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		  // The stack sits inside a ScrollView, so text longer than the screen can be scrolled to
		  // its end.
		  mScrollView = new ScrollView {
			Content = new StackLayout {
			  Spacing	= 0,
			  Children = {
				label,
				icon,
				label2,
			  },
			},
		  };

		  // ページに対してスタックレイアウトを適用する
		  base.Content = mScrollView;
	    }

		// ===================================================
		//
		//  OnDisappearingFinished時に呼ばれるメソッド
		//
		// ===================================================
	    protected override void OnDisappearingFinished() {

		  // Clearing the content drops the scroll view; OnAppearingStarted builds a new one the
		  // next time it runs.
		  base.OnDisappearingFinished();

		  // ページに対して適用されているスタックレイアウトを解除する
		  base.Content = null;
	    }

		// ===================================================
		//
		//  Layoutの完成までの表示待機用処理
		//
		// ===================================================
	    public override bool VerifyLayoutCompletion() {

		  // The layout-ready check is delegated to the base class's stack-layout check.
		  return base.VerifyStackLayoutCompletion();

	    }

	}

}
