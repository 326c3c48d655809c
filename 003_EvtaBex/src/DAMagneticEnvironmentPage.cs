/*
 * Builds a fixed-size page of resource texts about magnetic influence on the watch, with a cell
 * that opens the hand-adjustment page and a button that opens a support page in the browser. The
 * constructor stores the watch and the requested size, then InitLayout assembles the whole view
 * once. A 44-unit title row stays fixed on top, and a scroll view below holds the description, the
 * example panel from CreateExampleLayout, the remarks and the adjustment cell. Each of these is
 * placed under the previous one through RelativeToView constraints. The example panel's height is
 * computed up front from measured label heights, because its background shape gets a constant
 * height.
 */
using System;

using Xamarin.Forms;

using DORDARIO_UI_Kit;
using SyraZo;

namespace EvtaBex
{
	/// <summary>
	/// 磁気環境に対する注意 表示画面
	/// </summary>
	class DAMagneticEnvironmentPage : GarrezoAppPage
	{
		/// <summary>
		/// アニメーション
		/// </summary>
		const uint ANIM_MAX_TIME = 500;

		/// <summary>
		/// コンテンツ全体のスクロールビュー
		/// </summary>
		ScrollView mScrollView;

		/// <summary>
		/// レイアウト画面
		/// </summary>
		RelativeLayout mLayout;

		/// <summary>
		/// 区切り線
		/// </summary>
		DordarioSeparator mSeparator;

		/// <summary>
		/// ラベルの最大高さ
		/// </summary>
		double mELabelHeight;

		/// <summary>
		/// 磁界を表すレイアウトの高さ
		/// </summary>
		double mExampleHeight;

		/// <summary>
		/// ハンドセットの位置合わせ画面へ飛ばすセル
		/// </summary>
		DordarioSettingLineButton mLine;

		/// <summary>
		/// 時計
		/// </summary>
		IWatch mWatch;

		/// <summary>
		/// HTMLファイル URL
		/// </summary>
		readonly string SYOSAI_JA_URI = "http://support-ja.example/information.php?cid=002&pid=1295";
		/// <summary>
		/// English target of the detail button, chosen whenever IsJapanese() returns false at click
		/// time.
		/// </summary>
		readonly string SYOSAI_EN_URI = "http://support-en.example/en/support/answer.php?cid=009001014002&qid=51557&num=4";

		/// <summary>
		/// フォントサイズ
		/// </summary>
		readonly int FONTSIZE = 16;

		/// <summary>
		/// 最小フォントサイズ
		/// </summary>
		readonly int MINIMUM_FONTSIZE = 12;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="aWatch">時計</param>
		/// <param name="aWidth">幅</param>
		/// <param name="aHeight">高さ</param>
		public DAMagneticEnvironmentPage(IWatch aWatch, double aWidth, double aHeight)
		{
			// Content may extend under the now transparent navigation bar, so mLayout itself
			// pushes the title down by PlatformMargin().
			ExpandContentToNavigationBar = true;
			NavigationBar.BackgroundColor = Color.Transparent;

			mWatch = aWatch;
			// Both requests must be set before InitLayout, which reads WidthRequest and
			// HeightRequest as fixed numbers for widths, centering and the separator test.
			WidthRequest = aWidth;
			HeightRequest = aHeight;
			InitLayout();
		}

		/// <summary>
		/// レイアウト表示
		/// </summary>
		void InitLayout()
		{
			IDordarioTheme theme = App.Model.AppTheme();

			//ハンドセット位置調整
			//位置調整ボタンの最大横幅
			double mCellMaxWidth = WidthRequest - 65;

			IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();

			// The title lives in its own 44-unit row outside the scroll view, so it stays in place
			// while the content scrolls.
			DordarioLabel title = new DordarioLabel
			{
				AutomationId = "ATLabel_Title",
				Text = Resx.AppResources.possibility_of_magnetic_influence,
				DesignFont = DordarioLabel.HIRA_KAKU_PRO_N_W6,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = FONTSIZE,
				Margin = new Thickness(42, 0, 42, 0),
				MinimumFontSize = MINIMUM_FONTSIZE
			};

			// Starts hidden; the Y constraint of bv further down switches it on or off each time
			// contentLayout is laid out.
			mSeparator = new DordarioSeparator
			{
				IsVisible = false
			};

			RelativeLayout titleLayout = new RelativeLayout();
			titleLayout.Children.Add(title,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((p) => {
					return p.Width;
				}), Constraint.Constant(44));


			// The two resource strings are joined with CRLF so they show as separate lines in one
			// label.
			DordarioLabel content = new DordarioLabel
			{
				AutomationId = "ATLabel_Description",
				Text = Resx.AppResources.hand_slippage_is_occurring + "\r\n" + Resx.AppResources.if_the_watch_receives_strong_magnetism,
				Style = SettingsStyle.DescriptionTextStyle(),
				Margin = new Thickness(15, 0, 15, 0),
				LineSpacingExtra = 3
			};

			// Building the panel here also sets mELabelHeight and mExampleHeight, which its own
			// constraints use.
			RelativeLayout exampleLayout = CreateExampleLayout();

			DordarioLabel remarks = new DordarioLabel
			{
				AutomationId = "ATView_LinkDescription",
				Text = Resx. AppResources.if_the_time_is_still_misaligned,
				Style = SettingsStyle.DescriptionTextStyle(),
				Margin = new Thickness(15, 0, 15, 0),
				LineSpacingExtra = 3
			};

			DordarioSeparator topSeparator = new DordarioSeparator();

			DordarioLabel labelHow = new DordarioLabel
			{
				AutomationId = "ATLabel_Adjust",
				Text = Resx.AppResources.adjusting_the_home_positions,
				Style = SettingsStyle.SettingCellNameStyle()
			};

			StackLayout labelBox = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				Children = { labelHow, new DordarioImage{Style = SettingsStyle.SettingCellIndicatorStyle() } }
			};

			// Flags All with bounds (0, 0, 1, 1) make labelBox fill the whole cell, so the
			// indicator image follows the label text.
			AbsoluteLayout.SetLayoutFlags(labelBox, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(labelBox, new Rectangle(0, 0, 1, 1));

			mLine = new DordarioSettingLineButton
			{
				AutomationId = "ATButton_Adjust",
				Style = SettingsStyle.SettingHelpButton(labelHow, mCellMaxWidth),
				Children = { labelBox }
			};

			mLine.Clicked += delegate (object s, EventArgs a)
			{
				// The page is created for the model of the watch given to the constructor and
				// pushed on each click.
				AdjustHandsetPage page = AdjustHandsetPage.Create(mWatch.WatchModel);
				base.Navigation.Push(page);
			};

			// Read once at construction; nothing in this class updates the enabled state if the
			// connection changes later.
			mLine.IsEnabled = App.Model.IsConnected;

			DordarioSeparator lastSeparator = new DordarioSeparator();

			BoxView bv = new BoxView();

			RelativeLayout contentLayout = new RelativeLayout();
			contentLayout.Children.Add(content,
				Constraint.Constant(0),
				Constraint.Constant(45),
				Constraint.RelativeToParent((p) => {
					return p.Width;
				}));
			// Centers the 290-wide panel on the page width, e.g. (375 - 290) / 2 = 42.5, and
			// starts it 28.5 below the bottom of content.
			contentLayout.Children.Add(exampleLayout,
				Constraint.Constant((WidthRequest - 290) / 2),
				Constraint.RelativeToView(content, (relativeLayout, view) => {
					return view.Y + view.Height + 30 - 1.5;
				}), Constraint.Constant(290));
			contentLayout.Children.Add(remarks,
				Constraint.Constant(0),
				Constraint.RelativeToView(exampleLayout, (relativeLayout, view) => {
					return view.Y + view.Height + 30 - 1.5;
				}),
				Constraint.RelativeToParent((p) => { return p.Width; }));
			// The separator sits 20 below the remarks and spans the full requested width; mLine
			// and lastSeparator then stack directly under it with no gap.
			contentLayout.Children.Add(topSeparator,
				Constraint.Constant(0),
				Constraint.RelativeToView(remarks, (relativeLayout, view) => {
					return view.Y + view.Height + 20;
			}), Constraint.Constant(WidthRequest));
			contentLayout.Children.Add(mLine,
				Constraint.Constant(0),
				Constraint.RelativeToView(topSeparator, (relativeLayout, view) => {
					return view.Y + view.Height;
			}), Constraint.RelativeToParent((p) => { return p.Width; }));
			contentLayout.Children.Add(lastSeparator,
				Constraint.Constant(0),
				Constraint.RelativeToView(mLine, (relativeLayout, view) => {
					return view.Y + view.Height;
			}), Constraint.Constant(WidthRequest));
			// bv is a 30-high spacer under lastSeparator that extends the scrollable height and
			// ends 30 short of the right edge.
			contentLayout.Children.Add(bv,
				Constraint.Constant(0),
				Constraint.RelativeToView(lastSeparator, (relativeLayout, view) => {
					// a is where the content ends, b is the visible height test, e.g. iOS with
					// HeightRequest 667 gives b = 603, so content ending at 590 gives a = 620 >
					// 603 and shows the title separator. This side effect runs every time the
					// constraint is evaluated.
					double a = view.Y + view.Height + 30;
					double b = HeightRequest - PlatformMargin2() - 44;
					if (a > b)
					{
						mSeparator.IsVisible = true;
					}
					else
					{
						mSeparator.IsVisible = false;
					}

					return view.Y + view.Height;
				}), Constraint.RelativeToParent((p) => { return p.Width - 30; }), Constraint.Constant(30));

			mScrollView = new ScrollView();
			mScrollView.Content = contentLayout;

			mLayout = new RelativeLayout();
			// The title row starts PlatformMargin() from the top and is 44 high.
			mLayout.Children.Add(titleLayout,
				Constraint.Constant(0),
				Constraint.Constant(PlatformMargin()),
				Constraint.RelativeToParent((p) =>
				{
					return p.Width;
				}),
				Constraint.Constant(44));
			// The scroll view fills the rest below the title, e.g. parent height 667 on iOS gives
			// 667 - 20 - 44 = 603.
			mLayout.Children.Add(mScrollView,
				Constraint.Constant(0),
				Constraint.RelativeToView(titleLayout, (relativeLayout, view) =>
				{
					return view.Y + view.Height;
				}),
				Constraint.RelativeToParent((p) =>
				{
					return p.Width;
				}),
				Constraint.RelativeToParent((p) =>
				{
					return p.Height - PlatformMargin() - 44;
				}));
			// mSeparator is drawn at the same Y as the top edge of the scroll view, overlaying it
			// when visible.
			mLayout.Children.Add(mSeparator,
				Constraint.Constant(0),
				Constraint.RelativeToView(titleLayout, (relativeLayout, view) =>
				{
					return view.Y + view.Height;
				}),
				Constraint.RelativeToParent((p) =>
				{
					return p.Width;
				}));

			// Proportional origin with auto size only takes effect if mLayout is placed in an
			// AbsoluteLayout.
			AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			Content = mLayout;
		}

		/// <summary>
		/// Top offset of the title row: 20 on iOS, 0 on Android and on any other platform.
		/// </summary>
		private double PlatformMargin()
		{
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					return 0;
				case Device.iOS:
					return 20;
			}
			return 0;
		}

		/// <summary>
		/// Used only in the separator test: 3 on Android, 20 on iOS, 0 elsewhere.
		/// </summary>
		private double PlatformMargin2()
		{
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					return 3;
				case Device.iOS:
					return 20;
			}
			return 0;
		}

		/// <summary>
		/// Builds the 290-wide example panel and, as a side effect, sets mELabelHeight and
		/// mExampleHeight, so those fields are valid only after this call.
		/// </summary>
		private RelativeLayout CreateExampleLayout()
		{
			IDependencyUtils utils = DependencyService.Get<IDependencyUtils>();

			RelativeLayout layout = new RelativeLayout();

			// The background is sized to a constant 290 by mExampleHeight, so it does not follow
			// later changes in its children's sizes.
			DordarioShapeView shapeView = new DordarioShapeView
			{
				BackgroundColor = Color.FromRgb(19, 64, 126),
				BorderWidth = 0,
				Corner = new bool[] { true, true, false, false },
				CornerRadius = 2,
				Shape = DordarioShapeView.ShapeType.Round
			};

			DordarioLabel exampleTitle = new DordarioLabel
			{
				AutomationId = "ATLabel_ExapleTitle",
				Text = Resx. AppResources.examples_of_everyday_products,
				Style = SettingsStyle.DescriptionTextStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(15, 0, 15, 0),
				LineSpacingExtra = 3
			};

			DordarioImage figure1 = new DordarioImage
			{
				Source = "cmn_figure_guide02"
			};

			DordarioImage figure2= new DordarioImage
			{
				Source = "cmn_figure_guide03"
			};

			DordarioLabel hoge = new DordarioLabel
			{
				AutomationId = "ATLabel_ExapleText1",
				Text = Resx. AppResources.devices_with_built_in,
				FontSize = 10,
				Margin = new Thickness(0, 0, 0, 0),
				LineSpacingExtra = 3
			};

			DordarioLabel hoge2 = new DordarioLabel
			{
				AutomationId = "ATLabel_ExapleText2",
				Text = Resx.AppResources.permanent_magnets_used_for,
				FontSize = 10,
				Margin = new Thickness(0, 0, 0, 0),
				LineSpacingExtra = 3
			};

			DordarioSeparator separator = new DordarioSeparator();

			DordarioButton button = new DordarioButton
			{
				AutomationId = "ATButton_Detail",
				BackgroundColor = Color.FromRgb(19, 64, 126),
				Spacing = 0
			};

			button.Clicked += delegate (object sender, EventArgs e) {
				// The language is checked on each click, not when the button is built.
				string uri = IsJapanese() ? SYOSAI_JA_URI : SYOSAI_EN_URI;
				Device.OpenUri(new Uri(uri));
			};

			AbsoluteLayout absoluteLayout = new AbsoluteLayout();

			DordarioLabel label = new DordarioLabel
			{
				AutomationId = "ATLabel_Detail",
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
				Text = Resx. AppResources.tap_here_for_details,
				FontSize = 13
			};

			absoluteLayout.Children.Add(label);

			DordarioImage disclosure = new DordarioImage
			{
				Source = "cmn_cell_disclosure_indicator"
			};

			absoluteLayout.Children.Add(disclosure);

			double width = utils.GetMeasureText(label);
			// Total width is 15 padding, text, 10 gap, 10 indicator and 15 padding; e.g. text 200
			// gives 250 and is kept, text 260 gives 310 > 290, so the text is clamped to 240 and
			// the total to 290.
			double absoluteLayoutWidth = 15 + width + 10 + 10 + 15;

			if (absoluteLayoutWidth > 290)
			{
				width = 240;
				absoluteLayoutWidth = 15 + width + 10 + 10 + 15;
			}

			AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.YProportional);
			// The label starts at x 15 and is centered vertically, with its width limited to the
			// measured or clamped value.
			AbsoluteLayout.SetLayoutBounds(label, new Rectangle(15, 0.5, width, AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags(disclosure, AbsoluteLayoutFlags.YProportional);
			// The indicator follows the text after a 10 gap, 10 by 15, also centered vertically.
			AbsoluteLayout.SetLayoutBounds(disclosure, new Rectangle(15 +  width + 10, 0.5, 10, 15));

			AbsoluteLayout.SetLayoutFlags(absoluteLayout, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			// The inner layout is centered in the button at the full button height and the
			// computed width.
			AbsoluteLayout.SetLayoutBounds(absoluteLayout, new Rectangle(0.5, 0.5, absoluteLayoutWidth, 1));

			button.Children.Add(absoluteLayout);

			//本体イメージのラベル高さを取得
			double figureLabel1LabelHeight = utils.GetHeight2(exampleTitle, 260);

			//内磁計のラベルは高さが同じものを選択。長いほうの高さをセット
			double figureLabel2LabelHeight = utils.GetHeight2(hoge, 120);
			double figureSubLabel2LabelHeight = utils.GetHeight2(hoge2, 120);

			// Both captions get the taller height, so they line up and the separator placed under
			// hoge2 also clears hoge.
			if (figureLabel2LabelHeight > figureSubLabel2LabelHeight)
			{
				mELabelHeight = figureLabel2LabelHeight;
			}
			else
			{
				mELabelHeight = figureSubLabel2LabelHeight;
			}

			// Adds the 20 top gap, title, 15 gap, 54 figures, captions, 20 gap, 0.5 and the 40
			// button; e.g. title 20 and captions 30 give 199.5.
			mExampleHeight = (20 + figureLabel1LabelHeight + 15 + 54 + mELabelHeight + 20 + 0.5 + 40);

			layout.Children.Add(shapeView,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.Constant(290),
				Constraint.Constant(mExampleHeight));
			layout.Children.Add(exampleTitle,
				Constraint.Constant(0),
				Constraint.Constant(20),
				Constraint.Constant(290)
			);
			// The figures sit side by side at x 15 and 155, 120 wide each, 13.5 below the title.
			layout.Children.Add(figure1,
				Constraint.Constant(15),
				Constraint.RelativeToView(exampleTitle, (relativeLayout, view) =>
				{
					return view.Y + view.Height + 15 - 1.5;
				}),
				Constraint.Constant(120),
				Constraint.Constant(54));
			layout.Children.Add(figure2,
				Constraint.Constant(155),
				Constraint.RelativeToView(exampleTitle, (relativeLayout, view) =>
				{
					return view.Y + view.Height + 15 - 1.5;
				}),
				Constraint.Constant(120),
				Constraint.Constant(54));
			// Each caption goes under its figure at the shared height mELabelHeight.
			layout.Children.Add(hoge,
				Constraint.RelativeToView(figure1, (relativeLayout, view) =>
				{
					return view.X;
				}),
				Constraint.RelativeToView(figure1, (relativeLayout, view) =>
				{
					return view.Y + view.Height + 5 - 1.5;
				}),
				Constraint.Constant(120),
				Constraint.Constant(mELabelHeight));
			layout.Children.Add(hoge2,
				Constraint.Constant(155),
				Constraint.RelativeToView(figure2, (relativeLayout, view) =>
				{
					return view.Y + view.Height + 5 - 1.5;
				}),
				Constraint.Constant(120),
				Constraint.Constant(mELabelHeight));
			layout.Children.Add(separator,
				Constraint.Constant(0),
				Constraint.RelativeToView(hoge2, (relativeLayout, view) =>
				{
					return view.Y + view.Height + 20 - 1.5;
				}),
				Constraint.RelativeToParent((p) =>
				{
					return p.Width;
				}));
			// The button spans the full panel width, 40 high, directly under the separator, which
			// matches the last term of mExampleHeight.
			layout.Children.Add(button,
				Constraint.RelativeToView(separator, (relativeLayout, view) =>
				{
					return view.X;
				}),
				Constraint.RelativeToView(separator, (relativeLayout, view) =>
				{
					return view.Y + view.Height;
				}),
				Constraint.Constant(290),
				Constraint.Constant(40));

			return layout;
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning false leaves handling of the back button to the default behavior.
			return false;
		}

		protected override void OnAppearingStarted()
		{
			base.OnAppearingStarted();
		}

		protected override void OnDisappearingStarted()
		{
			base.OnDisappearingStarted();
		}

		protected override void OnAppearingFinished()
		{
			base.OnAppearingFinished();
			// User interaction on the navigation is turned back on once the appearing transition
			// has finished.
			Navigation.IsUserInteractionEnable = true;
		}

		public override bool VerifyLayoutCompletion()
		{
			// Layout completion is judged by the base class's stack layout check.
			return VerifyStackLayoutCompletion();
		}
	}
}
