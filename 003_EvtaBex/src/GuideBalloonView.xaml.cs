/*
 * Builds a speech-balloon guide view on a RelativeLayout: a rounded background shape that follows
 * the size of a stack container holding a detail label and, depending on WinType, a title label
 * and a link arrow image. The constructor stores the WinType and calls the matching layout
 * builder. GetWidth, GetHeight and SetWidth later switch on that same stored type to apply
 * arithmetic that mirrors each layout's margins. Sizes come from text measured through
 * IDependencyUtils, not from laid-out sizes, so Title and Detail text must be set before
 * measuring. A caller then reads GetWidth and GetHeight and may call SetWidth to narrow the labels
 * to a chosen balloon width.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
	/// <summary>
	/// 各種ガイドの吹き出し画面を統一して表示するクラス
	/// </summary>
	class GuideBalloonView : RelativeLayout
	{
		// ************************************************************
		// 定数の定義
		// ************************************************************
		// Balloon外側マージン
		private const double OUT_MARGIN = 10.0f;
		// リンクパディング
		private const double LINK_PADDING = 5.0f;
		// 改行行間
		private const double LINE_SPACING = 5.0;
		// 内側パディング
		private const double BALLOON_PADDING = 8.0f;
		// 矢印幅
		private const double ARROW_WIDTH = 6.0f;
		// 矢印高さ
		private const double ARROW_HEIGHT = 10.0f;

		// ************************************************************
		// インスタンス変数の定義
		// ************************************************************
		private DordarioShapeView mShape;				// 吹き出し背景のシェイプ
		/// <summary>
		/// The title label is created only by InitLayoutWithTitle, so the Title members read or
		/// write it only for the three TitleAndLink types.
		/// </summary>
		private DordarioLabel mTitle;					// 吹き出しタイトル
		private DordarioLabel mDetail;					// 吹き出し詳細
		/// <summary>
		/// Only InitLayoutNoTitleAndLinkNextPadding assigns this field; the other layouts keep
		/// their arrow in a local, because only the padding layout reads the arrow's right margin
		/// back when measuring.
		/// </summary>
		private DordarioImage mImage;					// 詳細遷移の為の矢印
		/// <summary>
		/// Set once in the constructor; GetWidth, GetHeight and SetWidth switch on it, so their
		/// cases must stay in step with the layout builders.
		/// </summary>
		private WinType mWinType;					// 画面モード

		/// <summary>
		/// ユーティリティ参照
		/// </summary>
		private readonly IDependencyUtils mUtil
			= Xamarin.Forms.DependencyService.Get<IDependencyUtils>();

		// ************************************************************
		// 画面タイプ定義
		// ************************************************************
		internal enum WinType
		{
			/// <summary>
			/// The constructor groups the values: 0 to 2 share InitLayoutWithTitle, and each of the
			/// others has its own builder.
			/// </summary>
			TitleAndLinkNext = 0,		// タイトルと詳細への遷移リンク表示画面
			TitleAndLinkNone = 1,       // タイトルと詳細とリンク表示画面
			TitleAndLinkBack = 2,       // タイトルと詳細とリンク表示画面
			NoTitleAndLinkNext = 3,     // 詳細のみリンク表示画面
			/// <summary>
			/// Only the constructor that takes a Thickness has a case for this value, because its
			/// builder needs the padding.
			/// </summary>
			NoTitleAndLinkNextPadding = 4,	// 詳細のみリンク表示画面
			NoTitleAndLinkAtBottom = 5,	// タイトルなし、下部リンク付き
		}
		

		// ************************************************************
		// コンストラクタ
		// ************************************************************
		/// <summary>
		/// GuideBalloonViewクラスのコンストラクタ
		/// 
		/// </summary>
		///
		public GuideBalloonView(WinType win_type)
		{
			// Stored before the layout is built so that the later sizing methods choose the same
			// branch as the layout chosen here.
			mWinType = win_type;

			switch(win_type)
			{
				case WinType.TitleAndLinkNext:
				case WinType.TitleAndLinkNone:
				case WinType.TitleAndLinkBack:
					InitLayoutWithTitle(win_type);
					break;
				case WinType.NoTitleAndLinkNext:
					InitLayoutNoTitleAndLinkNext();
					break;
				case WinType.NoTitleAndLinkAtBottom:
					InitVLayoutNoTitleAndLinkAtBottom();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// GuideBalloonViewクラスのコンストラクタ
		/// 
		/// </summary>
		///
		public GuideBalloonView(WinType win_type, Thickness padding)
		{
			// The padding argument is read only in the NoTitleAndLinkNextPadding case; for every
			// other type this constructor builds the same layout as the single-argument one.
			mWinType = win_type;

            switch (win_type)
            {
                case WinType.TitleAndLinkNext:
                case WinType.TitleAndLinkNone:
                case WinType.TitleAndLinkBack:
                    InitLayoutWithTitle(win_type);
                    break;
                case WinType.NoTitleAndLinkNext:
                    InitLayoutNoTitleAndLinkNext();
                    break;
                case WinType.NoTitleAndLinkNextPadding:
                    InitLayoutNoTitleAndLinkNextPadding(padding);
                    break;
                case WinType.NoTitleAndLinkAtBottom:
                    InitVLayoutNoTitleAndLinkAtBottom();
                    break;
                default:
                    break;
            }
		}


		/// <summary>
		/// タイトルと詳細とリンク矢印表示時の初期化
		/// </summary>
		/// <param name="link_type">リンクタイプ</param>
		private void InitLayoutWithTitle(WinType link_type)
		{
			// テーマ
			IDordarioTheme theme = App.Model.AppTheme();

			// コンテナ用のスタックレイアウト初期化
			StackLayout container = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Margin = new Thickness(
					0,
					0,
					0,
					0
				),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				Spacing = 0
			};

			// 背景シェイプ初期化
			mShape = new DordarioShapeView
			{
				BorderWidth = 0
			};

			// RelativeLayoutへ配置
			this.Children.Add(mShape,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToView(container, (parent, view) =>
				{
					// The shape's width and height are bound to the container, so the background
					// resizes whenever the container's content changes size.
					return view.Width;
				}),
				Constraint.RelativeToView(container, (parent, view) =>
				{
					return view.Height;
				})
			);

			// タイトル初期化
			mTitle = new DordarioLabel
			{
				HorizontalOptions		= LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment	= TextAlignment.Center,
				Padding = new Thickness(BALLOON_PADDING, 0, BALLOON_PADDING, 0),
				TextColor = theme.GetTextColor(AppTheme.COLOR_GUIDE_BALLOON_TITLE),
				FontSize = 10,
				HeightRequest = 13,		// 吹き出けの上足の高さ
				BackgroundSource = "cmn_guide_balloon",
			};

			// 詳細初期化
			mDetail = new DordarioLabel
			{
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = theme.GetTextColor(AppTheme.COLOR_GUIDE_BALLOON_DETAIL),
				FontSize = 11
			};

			// 各パーツの詳細設定
			if (link_type != WinType.TitleAndLinkNone)
			{
				// The Next and Back variants draw a white rounded background and put the arrow
				// beside the detail in a horizontal sub stack; TitleAndLinkNone takes the else
				// branch below instead.
				this.mShape.BackgroundColor = Color.White;
				this.mShape.CornerRadius = 2;
				// The title gets OUT_MARGIN on its top and sides but none below, so the detail row
				// sits directly under it.
				mTitle.Margin = new Thickness(OUT_MARGIN, OUT_MARGIN, OUT_MARGIN, 0);

                // サブコンテナ用のスタックレイアウト初期化
                StackLayout sub_container = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness(
						0,
						0,
						0,
						0
                    ),
					HorizontalOptions = LayoutOptions.Center,
					Spacing = 0
				};

				// 遷移矢印
				DordarioImage image = new DordarioImage();

				// 各パーツの詳細設定
				if (link_type == WinType.TitleAndLinkNext)
				{
					// For Next the detail is on the left: OUT_MARGIN on its outer left and bottom
					// edges, LINK_PADDING above it and on the side facing the arrow, e.g. left 10,
					// top 5, right 5, bottom 10.
					mDetail.Margin = new Thickness(
						OUT_MARGIN,
						LINK_PADDING,
						LINK_PADDING,
						OUT_MARGIN);

					image.Source = "cmn_arrow_guide_prev";
					image.Margin = new Thickness(
						0,
						LINK_PADDING,
						OUT_MARGIN,
						OUT_MARGIN);

					// Insertion order sets the left-to-right order in the horizontal sub stack, so
					// the detail comes before the arrow here.
					sub_container.Children.Add(mDetail);
					sub_container.Children.Add(image);
				}
				else if (link_type == WinType.TitleAndLinkBack)
				{
					// Back mirrors Next: the arrow comes first with OUT_MARGIN on its left, and
					// the detail takes OUT_MARGIN on its right.
					mDetail.Margin = new Thickness(
						LINK_PADDING,
						LINK_PADDING,
						OUT_MARGIN,
						OUT_MARGIN);
					image.Source = "cmn_arrow_guide_back";
					image.Margin = new Thickness(
						OUT_MARGIN,
						LINK_PADDING,
						0,
						OUT_MARGIN);

					// Adding the image before the detail places the arrow on the left of the text.
					sub_container.Children.Add(image);
					sub_container.Children.Add(mDetail);
				}

				// In the vertical container the title is stacked above the row that holds the
				// detail and the arrow.
				container.Children.Add(mTitle);
				container.Children.Add(sub_container);
			}
			else if (link_type == WinType.TitleAndLinkNone)
			{
				// With a transparent shape no balloon is drawn, so the detail text is set to
				// white, and only LINK_PADDING separates it from the title.
				this.mShape.BackgroundColor = Color.Transparent;
				mTitle.Margin = new Thickness(0, 0, 0, 0);
				mDetail.Margin = new Thickness(0, LINK_PADDING, 0, 0);
				mDetail.TextColor = Color.White;

				container.Children.Add(mTitle);
				container.Children.Add(mDetail);
			}


			// RelativeLayoutへ配置(シェイプより前の階層に表示させるのでこのタイミングで加える必要がある)
			this.Children.Add(container,
				Constraint.Constant(0),					// Left
				Constraint.Constant(0),					// Top
				null,									// width
				null                                    // height
			);
		}


		/// <summary>
		/// 詳細のみでタイトルなしでリンク矢印表示時の初期化
		/// </summary>
		private void InitLayoutNoTitleAndLinkNext()
		{
			// テーマ
			IDordarioTheme theme = App.Model.AppTheme();

			// コンテナ用のスタックレイアウト初期化
			StackLayout container = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(
					0,
					0,
					0,
					0
				),
				Spacing = 0
			};

			// 背景シェイプ初期化
			this.mShape = new DordarioShapeView
			{
				BackgroundColor = Color.White,
				BorderWidth = 0,
				CornerRadius = 2
			};

			// RelativeLayoutへ配置
			this.Children.Add(mShape,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToView(container, (parent, view) =>
				{
					// Same size binding as in the title layout, so the white shape always covers
					// the whole horizontal row.
					return view.Width;
				}),
				Constraint.RelativeToView(container, (parent, view) =>
				{
					return view.Height;
				})
			);

			// 詳細初期化
			mDetail = new DordarioLabel
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(
					OUT_MARGIN,
					OUT_MARGIN,
					LINK_PADDING,
					OUT_MARGIN),
				TextColor = theme.GetTextColor(AppTheme.COLOR_GUIDE_BALLOON_DETAIL),
				FontSize = 11
			};

			// 遷移矢印
			DordarioImage image = new DordarioImage();
			// The arrow has no left margin because the detail already leaves LINK_PADDING on its
			// right; its other edges use OUT_MARGIN, matching the detail's top and bottom.
			image.Margin = new Thickness(
				0,
				OUT_MARGIN,
				OUT_MARGIN,
				OUT_MARGIN);

			image.Source = "cmn_arrow_guide_prev";

			// The detail is added before the arrow, so the text is on the left and the arrow on
			// its right.
			container.Children.Add(mDetail);
			container.Children.Add(image);

			// RelativeLayoutへ配置(シェイプより前の階層に表示させるのでこのタイミングで加える必要がある)
			this.Children.Add(container,
				Constraint.Constant(0),					// Left
				Constraint.Constant(0),					// Top
				null,									// width
				null                                    // height
			);
		}

        /// <summary>
        /// 詳細のみでタイトルなしでリンク矢印表示時の初期化
        /// </summary>
        private void InitLayoutNoTitleAndLinkNextPadding(Thickness padding)
        {
            // テーマ
            IDordarioTheme theme = App.Model.AppTheme();

            // コンテナ用のスタックレイアウト初期化
            StackLayout container = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(
                    0,
                    0,
                    0,
                    0
                ),
                Spacing = 0
            };

            // 背景シェイプ初期化
            this.mShape = new DordarioShapeView
            {
                BackgroundColor = Color.White,
                BorderWidth = 0,
                CornerRadius = 2
            };

            // RelativeLayoutへ配置
            this.Children.Add(mShape,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToView(container, (parent, view) =>
                {
                    // Same size binding as in the other layouts.
                    return view.Width;
                }),
                Constraint.RelativeToView(container, (parent, view) =>
                {
                    return view.Height;
                })
            );

            // 詳細初期化
            mDetail = new DordarioLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(
                    padding.Left,
                    padding.Top,
                    LINK_PADDING,
                    padding.Bottom),
                TextColor = theme.GetTextColor(AppTheme.COLOR_GUIDE_BALLOON_DETAIL),
                FontSize = 11
            };

            // 遷移矢印
            mImage = new DordarioImage();
            // The caller's padding is split between the two children: Left goes to the detail and
            // Right to the arrow, while Top and Bottom go to both. GetWidth and SetWidth read
            // mImage.Margin.Right back in place of OUT_MARGIN.
            mImage.Margin = new Thickness(
                0,
                padding.Top,
                padding.Right,
                padding.Bottom);

            mImage.Source = "cmn_arrow_guide_prev";

            // Text on the left and the arrow on its right, as in InitLayoutNoTitleAndLinkNext.
            container.Children.Add(mDetail);
            container.Children.Add(mImage);

            // RelativeLayoutへ配置(シェイプより前の階層に表示させるのでこのタイミングで加える必要がある)
            this.Children.Add(container,
                Constraint.Constant(0),                 // Left
                Constraint.Constant(0),                 // Top
                null,                                   // width
                null                                    // height
            );
        }


        /// <summary>
        /// タイトルなしで詳細と下部リンク矢印表示時の初期化
        /// </summary>
        private void InitVLayoutNoTitleAndLinkAtBottom()
		{
			// テーマ
			IDordarioTheme theme = App.Model.AppTheme();

			// コンテナ用のスタックレイアウト初期化
			StackLayout container = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Margin = new Thickness(
					0,
					0,
					0,
					0
				),
				Spacing = 0
			};

			// 背景シェイプ初期化
			this.mShape = new DordarioShapeView
			{
				BackgroundColor = Color.White,
				BorderWidth = 0,
				CornerRadius = 2
			};

			// RelativeLayoutへ配置
			this.Children.Add(mShape,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToView(container, (parent, view) =>
				{
					// Same size binding; here the container is vertical, so the shape's height
					// covers both the detail and the arrow below it.
					return view.Width;
				}),
				Constraint.RelativeToView(container, (parent, view) =>
				{
					return view.Height;
				})
			);

			// 詳細初期化
			mDetail = new DordarioLabel
			{
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness(OUT_MARGIN),
				LineSpacingExtra = LINE_SPACING,
				TextColor = theme.GetTextColor(AppTheme.COLOR_GUIDE_BALLOON_DETAIL),
				FontSize = 11
			};

			// 遷移矢印
			DordarioImage image = new DordarioImage();
			// The arrow's margins match those of the horizontal layouts: none on the left,
			// OUT_MARGIN on the other three sides.
			image.Margin = new Thickness(
				0,
				OUT_MARGIN,
				OUT_MARGIN,
				OUT_MARGIN);
			image.VerticalOptions = LayoutOptions.End;
			image.Source = "cmn_arrow_guide_prev";

			// Because the container is vertical, the arrow goes under the end-aligned detail text
			// rather than beside it.
			container.Children.Add(mDetail);
			container.Children.Add(image);

			// RelativeLayoutへ配置(シェイプより前の階層に表示させるのでこのタイミングで加える必要がある)
			this.Children.Add(container,
				Constraint.Constant(0),					// Left
				Constraint.Constant(0),					// Top
				null,									// width
				null                                    // height
			);
		}


		/// <summary>
		/// タイトル
		/// </summary>
		internal string Title
		{
			// Reads mTitle, which exists only for the TitleAndLink types.
			get
			{
				return mTitle.Text;
			}
			set
			{
				// Set this before GetWidth or SetWidth, because GetLabelWidth measures the current
				// Text.
				mTitle.Text = value;
			}
		}


		/// <summary>
		/// タイトル横位置設定
		/// </summary>
		internal LayoutOptions TitleHorizontalOptions
		{
			set
			{
				this.mTitle.HorizontalOptions = value;
			}
			get
			{
				return this.mTitle.HorizontalOptions;
			}
		}


		/// <summary>
		/// 詳細横位置設定
		/// </summary>
		internal LayoutOptions DetailHorizontalOptions
		{
			set
			{
                // Only changes where the label is placed in its stack; GetWidth and SetWidth do
                // not read this value.
                this.mDetail.HorizontalOptions = value;
			}
			get
			{
				return this.mDetail.HorizontalOptions;
			}
		}


		/// <summary>
        /// 詳細吹き出し内横位置設定
        /// </summary>
		internal TextAlignment DetailHorizontalAlignment
		{
			set
			{
				// Aligns text inside the label's own bounds, which matters once SetWidth has
				// narrowed the label.
				this.mDetail.HorizontalTextAlignment = value;
			}
			get
			{
				return this.mDetail.HorizontalTextAlignment;
			}
		}


		/// <summary>
		/// 詳細
		/// </summary>
		internal string Detail
		{
			get
			{
				return mDetail.Text;
			}
			set
			{
				// Set this before measuring; GetLabelWidth measures each line of this text.
				mDetail.Text = value;
			}
		}


		/// <summary>
		/// タイトルのAutoPilot識別子設定
		/// </summary>
		internal string TitleAutomationId
		{
			get
			{
				return mTitle.AutomationId;
			}
			set
			{
				// Forwarded to the label so that automated UI tests can find the title by this
				// identifier.
				mTitle.AutomationId = value;
			}
		}
		/// <summary>
		/// 詳細のAutoPilot識別子設定
		/// </summary>
		internal string DetailAutomationId
		{
			get
			{
				return mDetail.AutomationId;
			}
			set
			{
				// Same as TitleAutomationId, but for the detail label.
				mDetail.AutomationId = value;
			}
		}


		/// <summary>
		/// 幅の取得
		/// </summary>
		internal double GetWidth()
		{
			// それぞれの幅の取得
			double width = 0;
			// The balloon width is the wider of the title row and the detail row, each counted as
			// text plus the margins and extras its layout adds.
			double title_width = 0;
			double detail_width = 0;


			// 画面固有の幅取得
			switch(mWinType)
			{
				// For example, title text 80 with margins 10 + 10 and 2 × BALLOON_PADDING gives 80
				// + 20 + 16 = 116. Detail text 100 with margins 10 + 5, plus ARROW_WIDTH 6 and
				// OUT_MARGIN 10, gives 131, so the width is 131.
				case WinType.TitleAndLinkNext:
				case WinType.TitleAndLinkBack:
					title_width = GetLabelWidth(
						this.mTitle)
						+ GetMarginWidth(mTitle)
						+ BALLOON_PADDING			// 左右に付加した見た目調整用の付加
						+ BALLOON_PADDING;
					detail_width = GetLabelWidth(
						this.mDetail) 
						+ GetMarginWidth(mDetail)
						+ ARROW_WIDTH				// 遷移リンクの矢印幅と、描画調整用付加
						+ OUT_MARGIN;
					width = Math.Max(title_width, detail_width);
					break;
				// The title's 8-point Padding is read from the label itself, and its margins are
				// zero in this layout; the detail has no arrow, so only its margins are added.
				case WinType.TitleAndLinkNone:
					title_width = GetLabelWidth(this.mTitle) 
						+ GetMarginWidth(mTitle)
						+ mTitle.Padding.Left
						+ mTitle.Padding.Right;
					detail_width = GetLabelWidth(this.mDetail)
						+ GetMarginWidth(mDetail);
					width = Math.Max(title_width, detail_width);
					break;
				// The detail margins already hold the left OUT_MARGIN and the LINK_PADDING;
				// ARROW_WIDTH and OUT_MARGIN then stand for the arrow and its right margin.
				case WinType.NoTitleAndLinkNext:
				case WinType.NoTitleAndLinkAtBottom:
					width = GetLabelWidth(
						this.mDetail)
						+ GetMarginWidth(mDetail)
						+ ARROW_WIDTH				// 遷移リンクの矢印幅と、描画調整分の付加
						+ OUT_MARGIN;

					break;
				// The arrow's right margin comes from the caller's padding, so it is read from
				// mImage rather than using OUT_MARGIN.
				case WinType.NoTitleAndLinkNextPadding:
					width = GetLabelWidth(
						this.mDetail)
						+ GetMarginWidth(mDetail)
						+ ARROW_WIDTH				// 遷移リンクの矢印幅と、描画調整分の付加
						+ mImage.Margin.Right;

					break;
				default:
					// Any other type contributes no width.
					width = 0;
					break;
			}

			// WidthRequestが設定されている場合、WidthRequestと比較して、幅を短い方にする
			if (this.WidthRequest > -1)
			{
				// WidthRequest defaults to -1, so the cap applies only once it is set, for example
				// by SetWidth. A computed 131 with WidthRequest 120 returns 120.
				width = Math.Min(width, (double)this.WidthRequest);
			}
			return width;
		}
		/// <summary>
		/// 高さの取得
		/// </summary>
		internal double GetHeight()
		{
            // ユーティリティ参照を取得する
            IDependencyUtils util = Xamarin.Forms.DependencyService.Get<IDependencyUtils>();

			// それぞれの高さの取得
			double height = -1;
			// height starts at -1, but every branch of the switch overwrites it before the return.
			double title_height = 0;
			double detail_height = 0;

			// 画面固有の高さ取得
			WinType win_type = mWinType;
			switch (win_type)
			{
				case WinType.TitleAndLinkNext:
				case WinType.TitleAndLinkBack:
					// height is reused here to hold the label's WidthRequest, or -1 when none is
					// positive, and is passed as GetHeight2's second argument.
					height = mTitle.WidthRequest > 0 ? mTitle.WidthRequest : -1;
					title_height = util.GetHeight2(this.mTitle, height);
					height = mDetail.WidthRequest > 0 ? mDetail.WidthRequest : -1;
					detail_height = util.GetHeight2(this.mDetail, height);
					// The two OUT_MARGINs stand for the title's top margin and the detail's bottom
					// margin. For example, 13 + 30 + 10 + 10 = 63.
					height = title_height + detail_height + OUT_MARGIN + OUT_MARGIN;
					break;
				case WinType.TitleAndLinkNone:
					double width = mTitle.WidthRequest > 0 ? mTitle.WidthRequest : -1;
					double detail = mDetail.WidthRequest > 0 ? mDetail.WidthRequest : -1;
					// LINK_PADDING is the detail's top margin in this layout; the title's margins
					// are zero, so nothing else is added.
					height = this.mUtil.GetHeight2(this.mTitle, width)
							 + LINK_PADDING
							 + this.mUtil.GetHeight2(this.mDetail, detail);
					break;
				case WinType.NoTitleAndLinkNext:
                case WinType.NoTitleAndLinkNextPadding:
				case WinType.NoTitleAndLinkAtBottom:
					height = mDetail.WidthRequest > 0 ? mDetail.WidthRequest : -1;
					// The detail's top and bottom margins are added to the measured text height,
					// for example 30 + 10 + 10 = 50 for NoTitleAndLinkNext.
					height = this.mUtil.GetHeight2(this.mDetail, height)
						+ GetMarginHeight(mDetail); ;
					break;
				default:
					// Any other type reports zero height.
					height = 0;
					break;
			}
			return height;
		}


		/// <summary>
		/// 吹き出し幅と、包含するLabel幅の調整
		/// </summary>
		internal void SetWidth(double balloon_width)
		{
			// 吹き出しの幅を更新
			this.WidthRequest = balloon_width;

			double title_width = 0;
			double detail_width = 0;
			
			// 画面固有の幅取得
			switch(this.mWinType)
			{
				// A label is narrowed only when its row is wider than balloon_width; a label that
				// already fits is left alone.
				case WinType.TitleAndLinkNext:
				case WinType.TitleAndLinkBack:
					// Titleが吹き出しより大きい場合は、Titleの幅を減らす。
					title_width = GetLabelWidth(this.mTitle)
						+ GetMarginWidth(mTitle)
						+ BALLOON_PADDING			// 左右に付加した見た目調整用の付加
						+ BALLOON_PADDING;
					// The subtraction reduces to balloon_width − margins − 16. For example, a
					// title of 200 + 20 + 16 = 236 with a balloon of 150 gets 236 − 20 − 16 − 86 =
					// 114, so GetLabelWidth then returns 114 and the row totals 150.
					if	(title_width > balloon_width)
					{
						// この場合、Title領域は、指定した吹き出し幅-2マージンn
						this.mTitle.WidthRequest = title_width
                            - GetMarginWidth(mTitle)
							- BALLOON_PADDING			// 左右に付加した見た目調整用の付加
							- BALLOON_PADDING
							- (title_width - balloon_width);
					}

					// Detailが吹き出しより大きい場合は、Detailの幅を減らす。
					detail_width = GetLabelWidth(this.mDetail)
						+ GetMarginWidth(mDetail)
						+ ARROW_WIDTH				// 遷移リンクの矢印幅と、描画調整用付加
						+ OUT_MARGIN;
					// As with the title, this equals balloon_width minus the detail margins,
					// ARROW_WIDTH and OUT_MARGIN. For example, 150 − 15 − 6 − 10 = 119.
					if (detail_width > balloon_width)
					{
						// この場合、Detail領域は、指定した吹き出し幅-2マージンn-リンク矢印幅
						this.mDetail.WidthRequest 
							= detail_width 
							- (GetMarginWidth(mDetail)
								+ ARROW_WIDTH
								+ OUT_MARGIN)
							- (detail_width - balloon_width);
					}

					break;
				case WinType.TitleAndLinkNone:
					// Titleが吹き出しより大きい場合は、Titleの幅を減らす。
					title_width = GetLabelWidth(this.mTitle)
						+ BALLOON_PADDING			// 左右に付加した見た目調整用の付加
						+ BALLOON_PADDING;
					// The title's margin is not counted here because it is zero in this layout;
					// the 8-point padding on each side is removed instead.
					if (title_width > balloon_width)
					{
						// この場合、Title領域は、指定した吹き出し幅-2マージンn
						this.mTitle.WidthRequest = title_width
                            - BALLOON_PADDING			// 左右に付加した見た目調整用の付加
							- BALLOON_PADDING
							- (title_width - balloon_width);
					}

					// Detailが吹き出しより大きい場合は、Detailの幅を減らす。
					detail_width = GetLabelWidth(this.mDetail);
					// The detail has no margins or arrow in this layout, so its WidthRequest
					// simply becomes balloon_width.
					if (detail_width > balloon_width)
					{
						// この場合、Detail領域は、指定した吹き出し幅
						this.mDetail.WidthRequest = detail_width - (detail_width - balloon_width);
					}

                    break;
				case WinType.NoTitleAndLinkNext:
				case WinType.NoTitleAndLinkAtBottom:

					// Detailが吹き出しより大きい場合は、Detailの幅を減らす。
					detail_width = GetLabelWidth(this.mDetail) 
						+ GetMarginWidth(mDetail)
						+ ARROW_WIDTH				// 遷移リンクの矢印幅と、描画調整用付加
						+ OUT_MARGIN;
					// This is written directly as balloon_width minus the fixed parts, which gives
					// the same result as the longer form used for Next and Back.
					if (detail_width > balloon_width)
					{
						// この場合、Detail領域は、指定した吹き出し幅-2マージンn-リンク矢印幅
						this.mDetail.WidthRequest
							= balloon_width 
							- (GetMarginWidth(mDetail)
							+ ARROW_WIDTH
							+ OUT_MARGIN);
					}

					break;
                case WinType.NoTitleAndLinkNextPadding:
                    // Detailが吹き出しより大きい場合は、Detailの幅を減らす。
                    detail_width = GetLabelWidth(this.mDetail)
                        + GetMarginWidth(mDetail)
                        + ARROW_WIDTH				// 遷移リンクの矢印幅と、描画調整用付加
                        + this.mImage.Margin.Right;
                    // Uses the arrow's actual right margin so that the sum matches what GetWidth
                    // computes for this type.
                    if (detail_width > balloon_width)
                    {
                        // この場合、Detail領域は、指定した吹き出し幅-2マージンn-リンク矢印幅
                        this.mDetail.WidthRequest
                            = balloon_width
                            - (GetMarginWidth(mDetail)
                            + ARROW_WIDTH
                            + this.mImage.Margin.Right);
                    }

                    break;


                // Other types are left unchanged, apart from the balloon's own WidthRequest set
                // above.
                default:
					break;
			}
		}


		/// <summary>
		/// ラベルの文字としての幅(改行コードを含む場合は、もっとも長い部分)を取得
		/// 本来整数値で来ないといけない幅が小数点付きで来てしまうため、少数部を切り捨てます
		/// </summary>
		/// <value>The width of the label.</value>
		private double GetLabelWidth(DordarioLabel aLabel)
		{
			// Once a label has a WidthRequest, that value is returned instead of the measured
			// text. A label narrowed by an earlier SetWidth therefore measures at that width, so a
			// later SetWidth with a larger width leaves it narrow.
			string font_name = aLabel.DesignFont;
			double font_size = aLabel.FontSize;
			double ret = 0;

			// 指定された幅がある場合はその幅を返す
			if (aLabel.WidthRequest > -1)
			{
				ret = aLabel.WidthRequest;
			}
			else
			{
				double tmp;
				string label = aLabel.Text;
				int idx;

				// 改行コードで分割可能かチェック(改行コードがなければ、indexOf="-1となる)
				while((idx = label.IndexOf("\n")) >= 0) {
					string label2 = label.Substring(0, idx);
					// The rest of the text after the newline becomes the new input, so the loop
					// stops once no newline remains.
					label = label.Substring(idx + "\n".Length);

					tmp = Math.Floor(this.mUtil.GetMeasureText(label2, font_name, font_size));
					ret = Math.Max(tmp, ret);
				}

				// The last line, or the whole text if it has no newline, is measured here, because
				// the loop only measures text that comes before a newline.
				tmp = Math.Floor(this.mUtil.GetMeasureText(label, font_name, font_size));
				ret = Math.Max(tmp, ret);
			}

			return ret;
		}
		/// <summary>
		/// ラベルの余白含んだ横幅設定
		/// </summary>
		/// <value>The width of the label.</value>
		private double GetMarginWidth(DordarioLabel aLabel)
		{
			// Covers horizontal Margin only, not Padding, which is why the sizing methods add the
			// title's 8-point padding separately.
			return aLabel.Margin.Left + aLabel.Margin.Right;
		}
		private double GetMarginHeight(DordarioLabel aLabel)
		{
			// Only GetHeight's no-title branch uses this, adding the detail's top and bottom
			// margins.
			return aLabel.Margin.Top + aLabel.Margin.Bottom;
		}
	}
}
