/*
 * Builds a page for one registered watch, with a row showing its nickname, a delete button and a
 * note below it. The watch passed to the constructor supplies the title and the nickname, and it
 * is the object the button deletes. OnAppearingStarted creates new widgets from the current theme
 * on each call, and OnDisappearingFinished sets the page content to null again. Tapping the button
 * opens a confirmation alert. Only when the user picks OK does it disable the button, delete the
 * watch through App.Model and pop back to the previous page.
 */
using System;

using Xamarin.Forms;

using SyraZo;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;

namespace EvtaBex {
	/// <summary>
	/// 改機種の時のアプリペアリング情報削除ページクラス
	/// </summary>
	public class HelpClearPairingInfoPage:GarrezoAppPage {

		/* ============================================
		// 
		//  メンバ変数
		// 
		============================================ */

		// ローカル変数
		// 登録ウォッチ情報
		private RegisteredWatch	mRegisteredWatch;

		// ウィジェット
		private AbsoluteLayout	line1;
		/// <summary>
		/// The vertical column that becomes the page content; it holds a spacer, separators, line1,
		/// line2 and line3 in that order.
		/// </summary>
		private StackLayout		mStackLayout;
		private RelativeLayout	buttonLayout;
		private StackLayout		line2;
		private DordarioLabel		line3;
		private DordarioButton		button;

		// ============================================
		//
		//  コンストラクタ
		//   aRegisteredWatch : 登録ウォッチ情報
		//
		// ============================================
		public HelpClearPairingInfoPage(RegisteredWatch aRegisteredWatch) {

		  // 登録ウォッチ情報
		  mRegisteredWatch = aRegisteredWatch;

		  // タイトル指定
		  Title = aRegisteredWatch.NickName;

		  // StatusBar表示、および背景色
		  StatusBarBackgroundVisible = true;

	    }

		// ============================================
		//
		//  ボタン作成処理
		//
		// ============================================
	    protected override void OnAppearingStarted() {

		  // The base hook runs first, and only then is the new widget tree built.
		  base.OnAppearingStarted();

		  // テーマ取得
		  var theme = App.Model.AppTheme();

		  // line1
		  var icon = new DordarioImage {
			Source = "cmn_cell_icon_watch",
	      };

		  // The left margin of 55 keeps the nickname text clear of the icon, which is placed at x
		  // 15 in the same row.
		  var label = new DordarioLabel {
			AutomationId	= "ATLabel_NickName",
			Margin		= new Thickness(55, 0, 25, 0),
			Text		= mRegisteredWatch.NickName,
			VerticalTextAlignment	= TextAlignment.Center,
			FontSize		= 13,
		  };

		  // A fixed 45-unit-high row in the theme's cell color that overlays the icon and the
		  // nickname label.
		  line1 = new AbsoluteLayout {
			BackgroundColor	= theme.GetBackgroundColor(AppTheme.COLOR_CELL),
			HeightRequest	= 45,
		  };

		  line1.Children.Add(icon);
		  // Only Y is proportional, so the 0.5 below centers the icon vertically while its x of 15
		  // stays absolute; its size is its natural size.
		  AbsoluteLayout.SetLayoutFlags(icon, AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(icon, new Rectangle(15, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

		  line1.Children.Add(label);
		  // A proportional width of 1 stretches the label across the whole row, and the margins
		  // set above then inset the text.
		  AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
		  AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0, 0.5, 1, AbsoluteLayout.AutoSize));

		  // line2
		  buttonLayout = new RelativeLayout {
			VerticalOptions	= LayoutOptions.FillAndExpand,
		  };

		  // A white backing with corner radius 2, stretched below to the full size of buttonLayout
		  // so it sits behind the button.
		  var shadow = new DordarioShapeView {
			BackgroundColor	= Color.FromRgb(255, 255, 255),
			BorderWidth	= 0,
			CornerRadius	= 2,
		  };

		  button = new DordarioButton {
			AutomationId		= "ATButton_Cancel",
			Text			= AppResources.delete_pairing_registration,
			TextColor		= theme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
			FontSize		= 14,
			HorizontalTextAlignment	= TextAlignment.Center,
			VerticalTextAlignment	= TextAlignment.Center,
			Spacing			= 0,
			ButtonClickDisablePeriod = 0,
		  };

		  // The handler awaits the alert; DisplayAlert returns true for the accept button (OK) and
		  // false for cancel, and null means the alert has no title.
		  button.Clicked += async (s, a) => {
			var isDelOK = await DisplayAlert(null, AppResources.delete_pairing_registration_ask, AppResources.ok, AppResources.cancel);
			// The button is disabled before the delete and the pop, so it can't be tapped again
			// while the page is closing.
			if (isDelOK) {
			  // ボタン使用不可にする
			  button.IsEnabled = false;
			  // ペアリング情報削除
			  App.Model.DeleteWatch(mRegisteredWatch);
			  // １つ前の画面に戻る
			  Navigation.Pop();
			}
	      };

		  // Both children are pinned at (0, 0) and sized to the parent's width and height; adding
		  // the shadow first puts the button on top of it.
		  buttonLayout.Children.Add(shadow, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(p => p.Width), Constraint.RelativeToParent(p => p.Height));
		  buttonLayout.Children.Add(button, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(p => p.Width), Constraint.RelativeToParent(p => p.Height));

		  // A 50-unit-high container with 15-unit side margins; buttonLayout fills it vertically.
		  line2 = new StackLayout {
			Margin	= new Thickness(15, 15, 15, 10),
			Spacing	= 0,
			HeightRequest = 50,
		  };

		  line2.Children.Add(buttonLayout);

		  // line3
		  line3 = new DordarioLabel {
			AutomationId	= "ATLabel_Text",
			Text		= AppResources.delete_the_pairing_registration_if_a_problem,
			TextColor	= theme.GetTextColor(AppTheme.COLOR_CELL_SUBTEXT),
			Margin		= new Thickness(15, 0, 15, 0),
			LineSpacingExtra = 3,
			FontSize	= 12,
		  };

		  // 要素を縦一列に並べる
		  mStackLayout = new StackLayout {
			Orientation	= StackOrientation.Vertical,
			Spacing		= 0,
			Children = {
			  new BoxView {Style = SettingsStyle.SettingGroupNoTitleStyle()},
			  new DordarioSeparator(),
			  line1,
			  new DordarioSeparator(),
			  line2,
			  line3,
			},
		  };
		  // 最後まで表示できる様にスクロールビュー中に入れる
		  var scrollView = new ScrollView {
			Content = mStackLayout,
		  };

		  // ページに対してスタックレイアウトを適用する
		  base.Content = mStackLayout;
	    }

		// ===================================================
		//
		//  OnDisappearingFinished時に呼ばれるメソッド
		//
		// ===================================================
	    protected override void OnDisappearingFinished() {

		  // Clearing the content releases the widget tree; the next OnAppearingStarted builds it
		  // again.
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
