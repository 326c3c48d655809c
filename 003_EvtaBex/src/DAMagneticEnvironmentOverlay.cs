/*
 * Builds and animates a full-screen popup showing a magnetic-influence notice with
 * everyday-product examples, a help link, an adjust button and an OK/close control. Nothing is
 * built until both ShowEvent and HideEvent hold handlers; then Update lays out a fixed header, a
 * scrolling content column and the example card from CreateExampleLayout, slides the layout in and
 * raises the show event. The close tap, OK, hardware back and adjust paths all share tapCount, so
 * only the first of them starts HideLayoutAnimation. When that animation finishes, it calls ExecOk
 * or ExecCancel and then raises the hide event, and ClickedNext reports whether the adjust path
 * was the one taken.
 */
using System;
using Xamarin.Forms;
using EvtaBex.Resx;
using DORDARIO_UI_Kit;
using SyraZo;

namespace EvtaBex
{
	internal class DAMagneticEnvironmentOverlay : DordarioPopupBase
	{
		/// <summary>
		/// Help page addresses; the detail button in the example card opens one of them, chosen by
		/// GarrezoAppPage.IsJapanese().
		/// </summary>
		readonly string SYOSAI_JA_URI = "http://support.example/ja/information.php?cid=002&pid=1295";
		readonly string SYOSAI_EN_URI = "http://support.example/en/support/answer.php?cid=009001014002&qid=51557&num=4";
		readonly int FONTSIZE = 16;
		readonly int MINIMUM_FONTSIZE = 12;
		/// <summary>
		/// Passed to AnimUtils.AddAnimation and used as the length in Animation.Commit for both the
		/// show and hide animations.
		/// </summary>
		const uint ANIM_MAX_TIME = 500;
		/// <summary>
		/// Counts close attempts from every close path; each path acts only when its increment
		/// makes this exactly 1, and nothing in this class resets it.
		/// </summary>
		int tapCount;
		ScrollView mScrollView;
		/// <summary>
		/// Copied onto mLine.IsEnabled when Update builds the adjust button.
		/// </summary>
		bool mButtonEnable = true;
		AbsoluteLayout mLayout;
		static string ANIMATION_HANDLE = "ANIMATION_DAME";

		//DAMagneticEnvironmentOverlay interface
		public interface IDAMagneticEnvironment
		{
			void ShowOverlay();
			void HideOverlay();
		}

		public bool ButtonEnable
		{
			// Before Update has built mLine the value is dropped, so only the constructor argument
			// reaches the button at build time.
			set { if (mLine != null)
			    { 
					mLine.IsEnabled = value;
				} 
			}
		}

		IDAMagneticEnvironment mDAMEInterface;

		DordarioButton mBtnOK;
		DordarioImage bgImage;

		string mBackgroundSource;

		DordarioSeparator mSeparator;

		/// <summary>
		/// Taller of the two example caption heights, shared by both caption labels so they line
		/// up.
		/// </summary>
		double mELabelHeight;
		/// <summary>
		/// Total height of the rounded card background behind the example layout, computed in
		/// CreateExampleLayout.
		/// </summary>
		double mExampleHeight;

		DordarioSettingLineButton mLine;

		/// <summary>
		/// Stays 0 unless the adjust button started the close, in which case it is set to 1 before
		/// the hide animation runs.
		/// </summary>
		int mClickedNext;

		/// <summary>
		/// Only stores the enable flag and clears the background; the interface argument is not
		/// kept, and the UI is built later by Update.
		/// </summary>
		public DAMagneticEnvironmentOverlay(bool aButtonEnable, IDAMagneticEnvironment aDAMEInterface = null)
		{
			BackgroundColor = Color.Transparent;
			mButtonEnable = aButtonEnable;
		}

		public event EventHandler OnBackButtonPressed;

		public string BackgroundSource
		{
			set
			{
				// Stored so Update can apply it again; setting it before Update creates bgImage
				// early, and Update then reuses that instance.
				mBackgroundSource = value;
				if (bgImage == null)
				{
					bgImage = new DordarioImage
					{
						Aspect = Aspect.Fill,
						Source = mBackgroundSource
					};
				}
				else
				{
					bgImage.Source = mBackgroundSource;
				}
			}
		}

		/// <summary>
		/// Runs from the ShowEvent or HideEvent setter once both events have handlers, builds the
		/// whole view tree into Children, starts the show animation and raises OnShowOverlay.
		/// </summary>
		void Update()
		{
			IDordarioTheme appTheme = App.Model.AppTheme();
			// Width handed to the adjust button style; e.g. a WidthRequest of 375 gives 310.
			double itemWidth = WidthRequest - 65;

			IDependencyUtils dependencyUtils = DependencyService.Get<IDependencyUtils>();

			if (bgImage == null)
			{
				bgImage = new DordarioImage
				{
					Aspect = Aspect.Fill,
					Source = mBackgroundSource
				};
			}
			else
			{
				bgImage.Source = mBackgroundSource;
			}

			BoxView toroboView = new BoxView { 
				BackgroundColor = Color.FromRgba(0, 0, 0, 0.3)
			};
			// Invisible 40x40 tap target placed over the close icon; the close recognizer is
			// attached to it near the end of Update.
			BoxView button = new BoxView { AutomationId = "ATView_Close" };

			DordarioImage backButtonImageView = new DordarioImage { Source = "cmn_btn_close_wh" };

			DordarioLabel titleView = new DordarioLabel
			{
				AutomationId = "ATLabel_Title",
				Text = AppResources.possibility_of_magnetic_influence,
				DesignFont = DordarioLabel.HIRA_KAKU_PRO_N_W6,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = FONTSIZE,
				Margin = new Thickness(42, 0, 42, 0),
				MinimumFontSize = MINIMUM_FONTSIZE
			};
			// Thin line under the header, shown by the OK button's position constraint only when
			// the content is taller than the visible area.
			mSeparator = new DordarioSeparator
			{
				IsVisible = false
			};

			RelativeLayout headerLayout = new RelativeLayout();

			headerLayout.Children.Add(titleView,
									   Constraint.Constant(0),
									   Constraint.Constant(0),
									   Constraint.RelativeToParent((p) => { return p.Width; }),
									   Constraint.Constant(44)
									 );


			headerLayout.Children.Add(backButtonImageView,
									  Constraint.Constant(15),
									  Constraint.Constant(12),
									  Constraint.Constant(20),
									  Constraint.Constant(20)
									 );
			// Added after the icon so it sits on top and receives the taps.
			headerLayout.Children.Add(button,
									  Constraint.Constant(0),
									  Constraint.Constant(2),
									  Constraint.Constant(40),
									  Constraint.Constant(40)
									 );

			//Description
			DordarioLabel messageLabel1 = new DordarioLabel
			{
				AutomationId = "ATLabel_Description",
				Text = AppResources.hand_slippage_is_occurring + "\r\n" + AppResources.if_the_watch_receives_strong_magnetism,
				Style = SettingsStyle.DescriptionTextStyle(),
				Margin = new Thickness(15, 0, 15, 0),
				LineSpacingExtra = 3
			};
			RelativeLayout exampleLayout = CreateExampleLayout();

			DordarioLabel messageLabel2 = new DordarioLabel
			{
				AutomationId = "ATView_LinkDescription",
				Text = AppResources.if_the_time_is_still_misaligned,
				Style = SettingsStyle.DescriptionTextStyle(),
				Margin = new Thickness(15, 0, 15, 0),
				LineSpacingExtra = 3
			};

			DordarioSeparator topSeparator = new DordarioSeparator();

			//LinkButton
			DordarioLabel linkLabel = new DordarioLabel
			{
				AutomationId = "ATLabel_Adjust",
				Text = AppResources.adjusting_the_home_positions,
				Style = SettingsStyle.SettingCellNameStyle()
			};

			StackLayout adjustContentLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				Children = {
					linkLabel,
					new DordarioImage { Style = SettingsStyle.SettingCellIndicatorStyle() },
				}
			};

			AbsoluteLayout.SetLayoutFlags(adjustContentLayout, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(adjustContentLayout, new Rectangle(0, 0, 1, 1));

			mLine = new DordarioSettingLineButton
			{
				AutomationId = "ATButton_Adjust",
				Style = SettingsStyle.SettingHelpButton(linkLabel, itemWidth),

			};

			mLine.Children.Add(adjustContentLayout);

			// Counts as a close attempt only if it is the first; it hides with state 0, which
			// later runs ExecOk rather than ExecCancel.
			mLine.Clicked += (sender, e) =>
			{
				if (++tapCount != 1)
				{
					return;
				}
				mClickedNext = 1;
				HideLayoutAnimation(mLayout, 0);
			};
			mLine.IsEnabled = mButtonEnable;

			DordarioSeparator topSeparator2 = new DordarioSeparator();

			//OK Button
			mBtnOK = new DordarioButton()
			{
				AutomationId = "ATButton_OK",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = appTheme.GetTextColor(AppTheme.COLOR_SEND_WATCH),
				Text = AppResources.ok,
				FontSize = 14,
				Spacing = 0
			};

			mBtnOK.Clicked += (sender, e) =>
			{
				tapCount++;
				if (tapCount == 1)
				{
					BackButtonPressed(this, new EventArgs());
				}
			};

			BoxView blackView = new BoxView();

			RelativeLayout contentLayout = new RelativeLayout();

			contentLayout.Children.Add(messageLabel1,
										Constraint.Constant(0),
										Constraint.Constant(45),
										Constraint.RelativeToParent((p) => { return p.Width; }),
										null);

			// Centers the fixed 290-wide example card; e.g. a WidthRequest of 375 gives x = 42.5.
			contentLayout.Children.Add(exampleLayout,
										Constraint.Constant((WidthRequest - 290) / 2),
										Constraint.RelativeToView(messageLabel1, (relativeLayout, view) =>
										{
											// Each content row's Y comes from the row above it (Y
											// + Height + gap), so removing or reordering a row
											// breaks every constraint that names it.
											return view.Y + view.Height + 30 - 1.5;
										}),
										Constraint.Constant(290),
										null);

			contentLayout.Children.Add(messageLabel2,
										Constraint.Constant(0),
										Constraint.RelativeToView(exampleLayout, (relativeLayout, view) =>
										{
											return view.Y + view.Height + 30 - 1.5;
										}),
										Constraint.RelativeToParent((p) => { return p.Width; }),
										null);

			contentLayout.Children.Add(topSeparator,
										Constraint.Constant(0),
										Constraint.RelativeToView(messageLabel2, (relativeLayout, view) =>
										{
											return view.Y + view.Height + 20;
										}),
										Constraint.Constant(WidthRequest));

			contentLayout.Children.Add(mLine,
										Constraint.Constant(0),
										Constraint.RelativeToView(topSeparator, (relativeLayout, view) =>
										{
											return view.Y + view.Height;
										}),
										Constraint.RelativeToParent((p) => { return p.Width; }),
										null);

			contentLayout.Children.Add(topSeparator2,
										Constraint.Constant(0),
										Constraint.RelativeToView(mLine, (relativeLayout, view) =>
										{
											return view.Y + view.Height;
										}),
										Constraint.Constant(WidthRequest));

			//Button position
			contentLayout.Children.Add(mBtnOK,
										Constraint.Constant(15),
										Constraint.RelativeToView(topSeparator2, (relativeLayout, view) =>
										{
											// Bottom of the OK button if it sat 30 below the
											// separator: 30 gap + 50 height + 15 bottom padding.
											double btn_top = view.Y + view.Height + 30 + 50 + 15;
											// Visible height under the 44-high header, less the
											// platform top margin.
											double my_height = (HeightRequest - (TopMarginForPlatform1() + 44));
											// E.g. HeightRequest 600 on iOS gives 556; a separator
											// bottom of 400 gives 495, which fits, so the button
											// is pinned at 556 - 65 = 491 and the header line is
											// hidden. A separator bottom of 500 gives 595, so the
											// button follows the content at 530 and the line shows
											// because the content scrolls.
											if (btn_top > my_height)
											{
												mSeparator.IsVisible = true;
												return view.Y + view.Height + 30;
											}
											else
											{
												mSeparator.IsVisible = false;
												return HeightRequest - (TopMarginForPlatform1() + 44) - 50 - 15;
											}
										}),
										Constraint.RelativeToParent((p) => { return p.Width - 30; }),
										Constraint.Constant(50)
									  );

			// 15-high spacer under the OK button so the scroll content ends with padding below it.
			contentLayout.Children.Add(blackView,
										Constraint.Constant(0),
										Constraint.RelativeToView(mBtnOK, (relativeLayout, view) =>
										{
											return view.Y + view.Height;
										}),
										Constraint.RelativeToParent((p) => { return p.Width - 30; }),
										Constraint.Constant(15));

			//ScrollView
			mScrollView = new ScrollView
			{
				Content = contentLayout
			};


			//Layoutを整える
			mLayout = new AbsoluteLayout();

			AbsoluteLayout.SetLayoutBounds(bgImage, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, HeightRequest));
			mLayout.Children.Add(bgImage);

			AbsoluteLayout.SetLayoutBounds(toroboView, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, HeightRequest));
			mLayout.Children.Add(toroboView);

			AbsoluteLayout.SetLayoutBounds(headerLayout, new Rectangle(0, TopMarginForPlatform2(), WidthRequest, 44));
			mLayout.Children.Add(headerLayout);

			// The scroll view starts under the 44-high header, so only the content column scrolls
			// while the header stays fixed.
			AbsoluteLayout.SetLayoutBounds(mScrollView, new Rectangle(0, TopMarginForPlatform2() + 44, WidthRequest, HeightRequest - TopMarginForPlatform2() - 44));
			mLayout.Children.Add(mScrollView);

			AbsoluteLayout.SetLayoutBounds(mSeparator, new Rectangle(0, TopMarginForPlatform2() + 44, WidthRequest, 0.5));
			mLayout.Children.Add(mSeparator);

			AbsoluteLayout.SetLayoutFlags(mLayout, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds(mLayout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize)); 
			Children.Add(mLayout);

			TapGestureRecognizer overlayRecognizer = new TapGestureRecognizer { AutomationId = "ATRecognizer_Close" };
			// Runs when the invisible box over the close icon is tapped.
			overlayRecognizer.Tapped += (sender, e) =>
			{
				// tapCount is shared with SendBackButtonPressed and the OK and adjust buttons, so only
				// the first of them starts the hide. Later taps do nothing.
				tapCount++;
				if (tapCount == 1)
				{
					BackButtonPressed(this, new EventArgs());
				}
			};
			button.GestureRecognizers.Add(overlayRecognizer);

			// The show animation sets the layout's opacity to 0 first, so it never appears at full
			// opacity before sliding in.
			ShowLayoutAnimation(mLayout);

			OnBackButtonPressed += BackButtonPressed;
			ExecShowOverlay();
		}
		/// <summary>
		/// Builds the 290-wide example card: caption, two 120x54 images with labels beneath, a
		/// separator and a centered detail link button. It also stores the caption and card heights
		/// that the fixed-size constraints below need.
		/// </summary>
		RelativeLayout CreateExampleLayout()
		{
			IDordarioTheme appTheme = App.Model.AppTheme();
			IDependencyUtils dependencyUtils = DependencyService.Get<IDependencyUtils>();

			RelativeLayout contentLayout = new RelativeLayout();

			DordarioShapeView baseView = new DordarioShapeView
			{
				BackgroundColor = appTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
				BorderWidth = 0,
				Corner = new bool[] { true, true, false, false },
				CornerRadius = 2,
				Shape = DordarioShapeView.ShapeType.ROUND_RECT,
			};
            DordarioLabel baseLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_ExapleTitle",
				Text = AppResources.examples_of_everyday_products,
				Style = SettingsStyle.DescriptionTextStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(15, 0, 15, 0),
				LineSpacingExtra = 3
			};

			DordarioImage image1 = new DordarioImage
			{
				Source = "cmn_figure_guide02"
			};
			DordarioImage image2 = new DordarioImage
			{
				Source = "cmn_figure_guide03"
			};

			DordarioLabel imageLabel1 = new DordarioLabel
			{
                AutomationId = "ATLabel_ExapleText1",
				Text = AppResources.devices_with_built_in,
				FontSize = 10,
				Margin = new Thickness(0, 0, 0, 0),
				LineSpacingExtra = 3
			};

			DordarioLabel imageLabel2 = new DordarioLabel
			{
                AutomationId = "ATLabel_ExapleText2",
				Text = AppResources.permanent_magnets_used_for,
				FontSize = 10,
				Margin = new Thickness(0, 0, 0, 0),
				LineSpacingExtra = 3
			};

			DordarioSeparator bottomSeparator = new DordarioSeparator();

			//Detail Button
			DordarioButton detailButton = new DordarioButton()
			{

				AutomationId = "ATButton_Detail",
				BackgroundColor = appTheme.GetBackgroundColor(AppTheme.COLOR_CELL),
				Spacing = 0
			};
			detailButton.Clicked += (sender, e) =>
			{
				string uri = GarrezoAppPage.IsJapanese() ? SYOSAI_JA_URI : SYOSAI_EN_URI;
				Xamarin.Forms.Device.OpenUri(new Uri(uri));
			};

			AbsoluteLayout al = new AbsoluteLayout();
			DordarioLabel detailLabel = new DordarioLabel
			{
				AutomationId = "ATLabel_Detail",
				VerticalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
				Text = AppResources.tap_here_for_details,
				FontSize = 13
			};
			al.Children.Add(detailLabel);

			DordarioImage detailImageView = new DordarioImage
			{
				Source = "cmn_cell_disclosure_indicator"
			};
			al.Children.Add(detailImageView);

			//テキストの幅を取得
			double detailWidth;
			// Measured text width sets the link label and arrow positions so the pair can be
			// centered inside the button.
			detailWidth = dependencyUtils.GetMeasureText(detailLabel);
			double totalWidth = 15 + detailWidth + 10 + 10 + 15;
			// Padding 15 + text + 10 gap + 10 arrow + 15 padding; e.g. text 200 gives 250, which
			// fits, while text 260 gives 310, so the text is clamped to 240 and the total becomes
			// 290.
			if (totalWidth > 290)
			{
				detailWidth = 240;
				totalWidth = 15 + detailWidth + 10 + 10 + 15;
			}

			AbsoluteLayout.SetLayoutFlags(detailLabel, AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds(detailLabel, new Rectangle(15, 0.5, detailWidth, AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags(detailImageView, AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds(detailImageView, new Rectangle(15 + detailWidth + 10, 0.5, 10, 15));

			AbsoluteLayout.SetLayoutFlags(al, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			// Proportional position 0.5, 0.5 centers the totalWidth-wide group; height proportion
			// 1 fills the button.
			AbsoluteLayout.SetLayoutBounds(al, new Rectangle(0.5, 0.5, totalWidth, 1));

			detailButton.Children.Add(al);


			double toroTextHeight;
			// Text heights are measured at the widths the labels get below: 260 for the caption
			// and 120 for each image label.
			toroTextHeight = dependencyUtils.GetHeight2(baseLabel, 260);
			double tensyokuTextHeight1;
			tensyokuTextHeight1 = dependencyUtils.GetHeight2(imageLabel1, 120);
			double tensyokuTextHeight2;
			tensyokuTextHeight2 = dependencyUtils.GetHeight2(imageLabel2, 120);

			// Both image labels get the taller height, e.g. 28 and 42 give 42, so the separator
			// tied to imageLabel2 always lies below the longer caption.
			if (tensyokuTextHeight1 > tensyokuTextHeight2)
			{
				mELabelHeight = tensyokuTextHeight1;
			}
			else
			{
				mELabelHeight = tensyokuTextHeight2;
			}

			// Mirrors the vertical chain below: top 20, caption, 15 gap, 54 image, captions, 20
			// gap, 0.5 separator, 40 button. E.g. caption 40 and labels 42 give 231.5.
			mExampleHeight = 20 + toroTextHeight + 15 + 54 + mELabelHeight + 20 + 0.5 + 40;

			contentLayout.Children.Add(baseView,
										Constraint.Constant(0),
										Constraint.Constant(0),
										Constraint.Constant(290),
										Constraint.Constant(mExampleHeight)
									   );

			contentLayout.Children.Add(baseLabel,
										Constraint.Constant(0),
										Constraint.Constant(20),
										Constraint.Constant(290),
										null);

			contentLayout.Children.Add(image1,
										Constraint.Constant(15),
										Constraint.RelativeToView(baseLabel, (relativeLayout, view) =>
										{
											return view.Y + view.Height + 15 - 1.5;
										}),
										Constraint.Constant(120),
										Constraint.Constant(54)
									  );

			contentLayout.Children.Add(image2,
										Constraint.Constant(155),
										Constraint.RelativeToView(baseLabel, (relativeLayout, view) =>
										{
											return view.Y + view.Height + 15 - 1.5;
										}),
										Constraint.Constant(120),
										Constraint.Constant(54)
									  );
			contentLayout.Children.Add(imageLabel1,
										Constraint.RelativeToView(image1, (relativeLayout, view) =>
										{
											return view.X;
										}),
										Constraint.RelativeToView(image1, (relativeLayout, view) =>
										{
											return view.Y + view.Height + 5 - 1.5;
										}),
										Constraint.Constant(120),
										Constraint.Constant(mELabelHeight)
									  );
			// Left edge 155 is the second column: 15 + 120 image + 20 gap.
			contentLayout.Children.Add(imageLabel2,
										Constraint.Constant(155),
										Constraint.RelativeToView(image2, (relativeLayout, view) =>
										{
											return view.Y + view.Height + 5 - 1.5;
										}),
										Constraint.Constant(120),
										Constraint.Constant(mELabelHeight)
									  );

			contentLayout.Children.Add(bottomSeparator,
										Constraint.Constant(0),
										Constraint.RelativeToView(imageLabel2, (relativeLayout, view) =>
										{
											return view.Y + view.Height + 20 - 1.5;
										}),
										Constraint.RelativeToParent((p) => { return p.Width; }),
										null);


			contentLayout.Children.Add(detailButton,
										Constraint.RelativeToView(bottomSeparator, (relativeLayout, view) =>
										{
											return view.X;
										}),
										Constraint.RelativeToView(bottomSeparator, (relativeLayout, view) =>
										{
											return view.Y + view.Height;
										}),
										Constraint.Constant(290),
										Constraint.Constant(40)
									  );

			return contentLayout;
		}

		public int ClickedNext 
		{
			get { return mClickedNext; }
		}

		/// <summary>
		/// The hardware back path goes through the same tapCount check and always reports the press
		/// as handled.
		/// </summary>
		public override bool SendBackButtonPressed()
		{
			tapCount++;
			if (tapCount == 1)
			{
				BackButtonPressed(this, new EventArgs());
			}
			return true;
		}


		/// <summary>
		/// Removes itself from OnBackButtonPressed, then hides with state 1 so ExecCancel runs
		/// after the animation.
		/// </summary>
		void BackButtonPressed(object sender, EventArgs e)
		{
			OnBackButtonPressed -= BackButtonPressed;
			HideLayoutAnimation(mLayout, 1);
		}

		void ShowLayoutAnimation(View aLayout)
		{
			if (aLayout != null)
			{
				Animation animation = new Animation();

				aLayout.Opacity = 0;
				Action<double> onOpacityChange = v => { aLayout.Opacity = v; };
				AnimUtils.AddAnimation(animation, onOpacityChange, ANIM_MAX_TIME, 50, 200, 0, 1, Easing.Linear);

				Action<double> onTranslationYChange = v => { aLayout.TranslationY = v; };
				// Slides the layout in from one content-area height below its resting place up to
				// 0 while fading it in.
				AnimUtils.AddAnimation(animation, onTranslationYChange, ANIM_MAX_TIME, 50, 200, App.Model.Navigation.ContentsArea.Height, 0, Easing.Linear);

				animation.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME);
			}
		}

		/// <summary>
		/// Close state 0 runs ExecOk and 1 runs ExecCancel, each followed by the hide event; any
		/// other value, including the default 9, only animates out.
		/// </summary>
		void HideLayoutAnimation(View aLayout, int aCloseState = 9)
		{
			if (aLayout != null)
			{
				Animation animation = new Animation();

				Action<double> onOpacityChange = v => { aLayout.Opacity = v; };
				AnimUtils.AddAnimation(animation, onOpacityChange, ANIM_MAX_TIME, 50, 200, 1, 0, Easing.Linear);

				Action<double> onTranslationYChange = v => { aLayout.TranslationY = v; };
				AnimUtils.AddAnimation(animation, onTranslationYChange, ANIM_MAX_TIME, 50, 200, 0, App.Model.Navigation.ContentsArea.Height, Easing.Linear);

				// The state is acted on in the finished callback, so the OK/cancel handling and
				// the hide event come only after the slide-out completes.
				animation.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME, null,
					(p1, p2) =>
					{
						if (aCloseState == 0)
						{
							ExecOk();
							ExecHideOverlay();
						}
						else if (aCloseState == 1)
						{
							ExecCancel();
							ExecHideOverlay();
						}
					}
				);
			}
		}

		public event EventHandler OnShowOverlay;

		/// <summary>
		/// Null clears every show handler, and any other value is added; the view is built once
		/// both show and hide handlers are present.
		/// </summary>
		public EventHandler ShowEvent
		{
			set
			{
				if (value == null)
				{
					OnShowOverlay = null;
				} 
				else
				{
					OnShowOverlay += value;
				} 
				// Update rebuilds and adds a new layout each time this is true, so setting more
				// handlers after both are present builds the view again.
				if (OnShowOverlay != null && OnHideOverlay != null)
				{
					Update();
				}
			}
		}


		public event EventHandler OnHideOverlay;

		public EventHandler HideEvent
		{
			set
			{
				if (value == null)
				{
					OnHideOverlay = null;
				}
				else
				{
					OnHideOverlay += value;
				}
				if (OnShowOverlay != null && OnHideOverlay != null)
				{
					Update();
				}
			}
		}

		public void ExecShowOverlay()
		{
			if (OnShowOverlay != null)
			{
				OnShowOverlay(this, new EventArgs());
			}
		}

		public void ExecHideOverlay()
		{
			if (OnHideOverlay != null)
			{
				OnHideOverlay(this, new EventArgs());
			}
		}

		/// <summary>
		/// A popup erased by the base class also raises the hide event, so hide handlers run even
		/// when no close animation did.
		/// </summary>
		protected override void ExecErased()
		{
			base.ExecErased();
			ExecHideOverlay();
		}

		/// <summary>
		/// Extra top margin in the OK button position math: 0 on iOS, 3 on every other platform.
		/// </summary>
		double TopMarginForPlatform1()
		{
			if (Device.RuntimePlatform == Device.iOS)
				return 0;
			return 3;
		}

		double TopMarginForPlatform2()
		{
			return 0;
		}
	}
}
