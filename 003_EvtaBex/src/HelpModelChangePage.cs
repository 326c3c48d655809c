/*
 * Shows help for changing phone models: a heading, an illustration, instruction text, and below
 * them a tappable row that opens HelpRepeatingPage. The row is a DordarioSettingLineButton that
 * holds a horizontal stack with a label and an indicator image. Its style is computed from that
 * label and from the available width. Content is built when the page starts appearing and set to
 * null when it finishes disappearing.
 */
using Xamarin.Forms;

using SyraZo;

using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex {
	/// <summary>
	/// 機種変更を行った時の説明ページクラス
	/// </summary>
	public class HelpModelChangePage:GarrezoAppPage {

		/* ============================================
		// 
		//  メンバ変数
		// 
		============================================ */

		// ローカル変数
		private ScrollView	mScrollView;
		private bool		mIsAnimation;

		/// <summary>
		/// The name reported for analytics uses the same resource key as the title.
		/// </summary>
		protected override string ScreenNameForAnalytics => ScreenNameResources.if_you_change_the_model; 

		// ============================================
		//
		//  コンストラクタ
		//
		// ============================================
		public HelpModelChangePage() {

		  // 大文字タイトル変換
		  Title = AppResources.if_you_change_the_model;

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

		  // The width of the navigation contents area minus 65; for example, 375 gives 310. It is
		  // passed, together with label3, to the row button's style.
		  double space = ( App.Model.Navigation.ContentsArea.Width - 65 );

		  // テーマ取得
		  var theme = App.Model.AppTheme();

		  // The heading repeats the page title and is drawn in the theme's description text color.
		  var label = new DordarioLabel {
			AutomationId	= "ATLabel_Text1",
			Text		= AppResources.if_you_change_the_model,
			TextColor	= theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
			Style		= SettingsStyle.DescriptionTextStyle(),
			LineSpacingExtra = 3,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin		= new Thickness(15, 45, 15, 30),
		  };

		  AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		  var icon = new DordarioImage {
			HorizontalOptions = LayoutOptions.Center,
			Source = "cmn_figure_help_smartphone_watch_link",
		  };

		  // The instruction text sits between the illustration and the tappable row.
		  var label2 = new DordarioLabel {
			AutomationId	= "ATLabel_Text2",
			Text		= AppResources.please_clear_the_pairing_information,
			TextColor	= theme.GetTextColor(AppTheme.COLOR_DESCRIPTION_TEXT),
			Style		= SettingsStyle.DescriptionTextStyle(),
			LineSpacingExtra = 3,
			Margin		= new Thickness(15, 30, 15, 35),
		  };

		  AbsoluteLayout.SetLayoutFlags(label2, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(label2, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		  // The row's caption; the right margin of 20 separates it from the indicator image that
		  // follows.
		  var label3 = new DordarioLabel() {
			AutomationId	= "ATLabel_Repeating",
			Text		= AppResources.clear_the_pairing_information,
			Style		= SettingsStyle.SettingCellNameStyle(),
			LineSpacingExtra = 3,
			Margin		= new Thickness(0, 14, 20, 14),
		  };

		  // A horizontal row made of the caption and then the indicator image, with no spacing
		  // between them, centered vertically.
		  var stack = new StackLayout {
			Orientation	= StackOrientation.Horizontal,
			Children = {
			  label3,
			  new DordarioImage {
				Style = SettingsStyle.SettingCellIndicatorStyle(),
			  },
			},
			VerticalOptions = LayoutOptions.Center,
			Spacing = 0,
	      };

		  // With every bound proportional, the rectangle (0, 0, 1, 1) asks for the stack to cover
		  // the whole button from its top-left corner.
		  AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.All);
		  AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0, 0, 1, 1));

		  var button = new DordarioSettingLineButton{
			AutomationId	= "ATButton_Repeating",
			Style		= SettingsStyle.SettingHelpButton(label3, space),
		  };

		  // Because the stack sits inside the button, the caption and the indicator are part of
		  // the tap target.
		  button.Children.Add(stack);

		  // Each tap creates a new HelpRepeatingPage and pushes it.
		  button.Clicked += (s, a) => {
			var nextpage = new HelpRepeatingPage();
			Navigation.Push(nextpage);
	      };

		  // Separators above and below the button set the row apart from the text.
		  mScrollView = new ScrollView {
			Content = new StackLayout {
			  Spacing = 0,
			  Children = {
				label,
				icon,
				label2,
				new DordarioSeparator(),
				button,
				new DordarioSeparator(),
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

		  // Clearing the content releases the page's widgets until the next build.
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
