/*
 * Shows a static help page about a phone set to power saving: a centered heading, an icon and a
 * description stacked in a scroll view. Unlike the other help pages here, the class has no access
 * modifier, so it is internal. Content is built when the page starts appearing and set to null
 * when it finishes disappearing.
 */
using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex {
	/// <summary>
	/// 電源をオフにした時の説明ページクラス
	/// </summary>
	class HelpPowerSavePage:GarrezoAppPage {

		/* ============================================
		// 
		//  メンバ変数
		// 
		============================================ */

		// ローカル変数
		private ScrollView	mScrollView;

		/// <summary>
		/// The name reported for analytics uses the same resource key as the title.
		/// </summary>
		protected override string ScreenNameForAnalytics => ScreenNameResources.when_the_smartphone_is_set_to_the_power; 

		// ============================================
		//
		//  コンストラクタ
		//
		// ============================================
		public HelpPowerSavePage() {

		  // 大文字タイトル変換
		  Title = AppResources.when_the_smartphone_is_set_to_the_power;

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

		  // The heading repeats the page title, centered, with 45 units above and 30 below.
		  var label = new DordarioLabel {
			AutomationId	= "ATLabel_Text1",
			Text		= AppResources.when_the_smartphone_is_set_to_the_power,
			Style		= SettingsStyle.DescriptionTextStyle(),
			LineSpacingExtra = 3,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin		= new Thickness(15, 45, 15, 30),
		  };

		  AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		  // The icon is centered horizontally at its natural size.
		  var icon = new DordarioImage {
			HorizontalOptions = LayoutOptions.Center,
			Source = "cmn_figure_help_bat",
		  };

		  // The description below the icon keeps the default left alignment.
		  var label2 = new DordarioLabel {
			AutomationId	= "ATLabel_Text2",
			Text		= AppResources.if_the_smartphone_is_set_to_power_saving,
			Style		= SettingsStyle.DescriptionTextStyle(),
			LineSpacingExtra = 3,
			Margin		= new Thickness(15, 30, 15, 35),
		  };

		  AbsoluteLayout.SetLayoutFlags(label2, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(label2, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		  // The ScrollView lets a long description be scrolled to its end.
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

		  // Clearing the content releases the widget tree; OnAppearingStarted builds it again.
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
