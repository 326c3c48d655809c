/*
 * Builds a guide page for one watch model that shows the watch with a guide-line image over it,
 * four stacked balloons and a disconnect label beside them. InitializeView sets up the image and
 * watch bounds and creates an empty label map. SetLabels then creates the views, adds them to the
 * Detail layout and records each in that map. LayoutLabels reads them back by key, stacks the
 * balloons, places the label, sets the content height and finally sets the map to null, so it
 * depends on SetLabels having run first. Every vertical position derives from one watch centre at
 * 54% of the content area height.
 */
using System.Collections.Generic;
using AdobeAnalytics;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using Xamarin.Forms;
using static EvtaBex.GuideCategoryPage;

namespace EvtaBex
{
	class GuideTimeReceptionPageQXMJ8 : GuideSubPage
	{
		/// <summary>
		/// Static, so every instance shares this one-entry list; the page has only the Detail
		/// category.
		/// </summary>
		static readonly List<CateId> mCategories = new List<CateId>(){CateId.Detail};

		const double WATCH_WIDTH = 270f;
		const double WATCH_HEIGHT = 420f;
		const double DETAIL_VIEW_HEIGHT = 462.00000000000006;

		// Picture size of Detail View
		const double LINE_IMAGE_WIDTH = 294.0;
		const double LINE_IMAGE_HEIGHT = 320.0;

		// Top margin from Statusbar bottom to Guideline top.
		const double GUIDE_LINE_TOP_MARGIN = 113.0;

		// Distance from the right edge of the guide line to Balloon Text
		const double LABEL_OFFSET_RIGHT = 105;

		// Distance from the starting point of the guide line to the HX/GW label
		const double LABEL_OFFSET_TOP_RIGHT = 138;

		const double BALLOON_LEFT_MARGIN = 10;
		const double BALLOON_RIGHT_MARGIN = 8;

		// Gap between one objects and next object
		const double BALLOON_INTER_MARGIN = 20;

		enum LabelId
		{
			BlnAdjustResult,
			BlnSmartPhoneTime,
			BlnRadioTime,
			BlnPhoneFinder,
			LblDisconnect,
		}
		/// <summary>
		/// Filled by SetLabels and set to null at the end of LayoutLabels, so it holds views only
		/// between those two calls.
		/// </summary>
		Dictionary<LabelId, View> mDetailLabels;

		/// <summary>
		/// Absolute Y of the watch centre: status bar height plus 54% of the area below it. With a
		/// 20 status bar and a 620 contents area, the area height is 600 and the centre is 20 + 324
		/// = 344.
		/// </summary>
		static double WATCH_CENTER_ABSOLUTE_Y
		{
			get { return DordarioViewConstants.STATUS_BAR_HEIGHT + ( CONTENTS_AREA_HEIGHT * 0.54 ); }
		}
		static double CONTENTS_AREA_HEIGHT
		{
			get {
				// ContentsArea.Height includes the status bar, so it is subtracted to get the
				// usable height.
				return App.Model.Navigation.ContentsArea.Height - DordarioViewConstants.STATUS_BAR_HEIGHT;
			}
		}
		readonly IDependencyUtils mUtil = DependencyService.Get<IDependencyUtils>();

		protected override string ScreenNameForAnalytics
		{
			get {
				return ScreenNameResources.guide_time_adjustment;
			}
		}

		/// <summary>
		/// Turns an absolute centre Y into the top Y of an item of height aHeight, measured below
		/// the status and navigation bars. With centre 344, height 420, status bar 20 and
		/// navigation bar 44: 344 − 210 − 20 − 44 = 70. With aHeight 0 it returns the centre itself
		/// in that frame.
		/// </summary>
		static double CalcWatchTopYpos(double aCenterY, double aHeight)
		{
			return aCenterY - aHeight / 2 - DordarioViewConstants.STATUS_BAR_HEIGHT - DordarioViewConstants.NAVIGATION_BAR_HEIGHT;
		}

		protected override List<CateId> Categories()
		{
			return mCategories;
		}
		protected override double DetailViewHeight()
		{
			return DETAIL_VIEW_HEIGHT;
		}

		/// <summary>
		/// The guide image and the watch pass their own heights to CalcWatchTopYpos, so both share
		/// the same vertical centre even though their heights differ (320 and 420).
		/// </summary>
		protected override void InitializeView()
		{
			Title = AppResources.guide_time_adjustment;
			StatusBarBackgroundVisible = true;

			//-------------------- Guide View --------------------
			mGuideContent = new Dictionary<CateId, GuideContent> {
				{
					CateId.Detail,
					new GuideContent {
						CategoryName = "",
						ImageSourceName = "qx_mj8_guide_line_detai_jushin",
						ImagePosX = -147,
						ImagePosY = CalcWatchTopYpos( WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT ),
						ImageWidth = LINE_IMAGE_WIDTH,
						ImageHeight = LINE_IMAGE_HEIGHT,
						LayoutFlags = AbsoluteLayoutFlags.None
					}
				}
			};

			//-------------------- Watch View --------------------
			mWatchView = WatchView.Create( SyraZo.WatchConstants.WatchModel.QXMJ8, WatchView.WatchMode.GuideDetail_TimeRecept );

			// 1st, 2nd, 3rd time adjust
			double wWatchLeft = -135;
			// The left value −135 is minus half of WATCH_WIDTH (270), just as the image's −147 is
			// minus half of LINE_IMAGE_WIDTH (294). This puts both on the same horizontal centre.
			double wWatchTop = CalcWatchTopYpos( WATCH_CENTER_ABSOLUTE_Y, WATCH_HEIGHT );
			AbsoluteLayout.SetLayoutFlags( mWatchView, AbsoluteLayoutFlags.None );
			AbsoluteLayout.SetLayoutBounds( mWatchView, new Rectangle( wWatchLeft, wWatchTop, WATCH_WIDTH, WATCH_HEIGHT ) );

			//-------------------- Balloon View --------------------
			mDetailLabels = new Dictionary<LabelId, View>();
		}

		/// <summary>
		/// Creates four balloons and one plain label, adds each to the Detail layout and registers
		/// it under its LabelId so LayoutLabels can fetch and position it.
		/// </summary>
		protected override void SetLabels()
		{
			GuideBalloonView blnAdjustResult = new GuideBalloonView( GuideBalloonView.WinType.TitleAndLinkNone ) {
				Title = AppResources.guide_short_press,
				TitleAutomationId = "ATLabel_DetailView1Title",
				TitleHorizontalOptions = LayoutOptions.Start,
				Detail = AppResources.guide_the_most_recently_time_adjust_result_2,
				DetailAutomationId = "ATLabel_DetailView1Detail",
				DetailHorizontalOptions = LayoutOptions.Start,
				DetailHorizontalAlignment = TextAlignment.Start
			};
			mDetailLayouts[CateId.Detail].Children.Add( blnAdjustResult );


			// The detail text joins three resource strings with newlines, so this balloon shows
			// three lines and is usually the tallest.
			GuideBalloonView blnSmartPhoneTime = new GuideBalloonView( GuideBalloonView.WinType.TitleAndLinkNone ) {
				Title = AppResources.guide_hold_0_5s,
				TitleAutomationId = "ATLabel_DetailView2Title",
				TitleHorizontalOptions = LayoutOptions.Start,
				Detail = AppResources.guide_time_adjustment_smaetphone_position_c+"\n" + AppResources.guide_when_not_paired + "\n" + AppResources.guide_time_adjustment_radio_position_r,
				DetailAutomationId = "ATLabel_DetailView2Detail",
				DetailHorizontalOptions = LayoutOptions.Start,
				DetailHorizontalAlignment = TextAlignment.Start
			};
			mDetailLayouts[CateId.Detail].Children.Add( blnSmartPhoneTime );


			GuideBalloonView blnRadioTime = new GuideBalloonView( GuideBalloonView.WinType.TitleAndLinkNone ) {
				Title = AppResources.guide_hold_2_5s_a,
				TitleAutomationId = "ATLabel_DetailView3Title",
				TitleHorizontalOptions = LayoutOptions.Start,
				Detail = AppResources.guide_connection,
				DetailAutomationId = "ATLabel_DetailView3Detail",
				DetailHorizontalOptions = LayoutOptions.Start,
				DetailHorizontalAlignment = TextAlignment.Start
			};
			mDetailLayouts[CateId.Detail].Children.Add( blnRadioTime );

			GuideBalloonView blnPhoneFinder = new GuideBalloonView( GuideBalloonView.WinType.TitleAndLinkNone ) {
				Title = AppResources.guide_hold_5s_a,
				TitleAutomationId = "ATLabel_DetailView4Title",
				TitleHorizontalOptions = LayoutOptions.Start,
				Detail = AppResources.guide_phone_finder,
				DetailAutomationId = "ATLabel_DetailView4Detail",
				DetailHorizontalOptions = LayoutOptions.Start,
				DetailHorizontalAlignment = TextAlignment.Start
			};
			mDetailLayouts[CateId.Detail].Children.Add( blnPhoneFinder );

			// A plain label rather than a balloon, so LayoutLabels measures it with GetWidth and
			// GetHeight2 instead of SetWidth and GetHeight.
			var lblDisconnect = new DordarioLabel()
			{
				Text = AppResources.guide_disconnect,
				AutomationId = "ATLabel_DetailViewDisconnect",
				Style = GuideStyle.GuideLabelStyle(),
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.White,
			};
			mDetailLayouts[CateId.Detail].Children.Add( lblDisconnect );

			//--------------------

			mDetailLabels.Add( LabelId.BlnAdjustResult, blnAdjustResult );
			mDetailLabels.Add( LabelId.BlnSmartPhoneTime, blnSmartPhoneTime );
			mDetailLabels.Add( LabelId.BlnRadioTime, blnRadioTime );
			mDetailLabels.Add( LabelId.BlnPhoneFinder, blnPhoneFinder );
			mDetailLabels.Add( LabelId.LblDisconnect, lblDisconnect );
		}

		/// <summary>
		/// Stacks the balloons top to bottom with a 20 gap, each starting where the previous one
		/// ended. If the heights are 60, 90, 50 and 50, the tops are y, y+80, y+190 and y+260, and
		/// the content height becomes y+260+50+30.
		/// </summary>
		protected override void LayoutLabels()
		{
			// Label positions are relative to images
			IDependencyUtils util = DependencyService.Get<IDependencyUtils>();

			// The x value is half the image width plus the left margin (147 + 10 = 157). The y
			// value is the image top plus the 113 guide-line margin.
			Point screenPosMaru1 = ToScreenPositonLeft( LINE_IMAGE_WIDTH / 2, BALLOON_LEFT_MARGIN, GUIDE_LINE_TOP_MARGIN, 0, 0 );
			double x = screenPosMaru1.X;
			double y = screenPosMaru1.Y;
			// Each balloon spans from x to the right edge of the contents area, less the 8 right
			// margin.
			double width = App.Model.Navigation.ContentsArea.Width - x - BALLOON_RIGHT_MARGIN;

			var blnAdjustResult = ( GuideBalloonView )mDetailLabels.GetValueOrDefault( LabelId.BlnAdjustResult );
			blnAdjustResult.SetWidth( width );
			// The height is read only after SetWidth, because the text wraps according to the
			// width.
			double height0 = blnAdjustResult.GetHeight();
			AbsoluteLayout.SetLayoutFlags( blnAdjustResult, AbsoluteLayoutFlags.None );
			AbsoluteLayout.SetLayoutBounds( blnAdjustResult, new Rectangle( x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			var blnSmartPhoneTime = ( GuideBalloonView )mDetailLabels.GetValueOrDefault( LabelId.BlnSmartPhoneTime );
			blnSmartPhoneTime.SetWidth( width );
			double height1 = blnSmartPhoneTime.GetHeight();

			// The y value moves past the previous balloon's measured height; each balloon is
			// measured before its predecessor's height is added.
			y += height0 + BALLOON_INTER_MARGIN;

			AbsoluteLayout.SetLayoutFlags( blnSmartPhoneTime, AbsoluteLayoutFlags.None );
			AbsoluteLayout.SetLayoutBounds( blnSmartPhoneTime, new Rectangle( x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			var blnRadioTime = ( GuideBalloonView )mDetailLabels.GetValueOrDefault( LabelId.BlnRadioTime );
			blnRadioTime.SetWidth( width );
			double height2 = blnRadioTime.GetHeight();

			y += height1 + BALLOON_INTER_MARGIN;

			AbsoluteLayout.SetLayoutFlags( blnRadioTime, AbsoluteLayoutFlags.None );
			AbsoluteLayout.SetLayoutBounds( blnRadioTime, new Rectangle( x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			var blnPhoneFinder = ( GuideBalloonView )mDetailLabels.GetValueOrDefault( LabelId.BlnPhoneFinder );
			blnPhoneFinder.SetWidth( width );
			double height3 = blnPhoneFinder.GetHeight();

			y += height2 + BALLOON_INTER_MARGIN;

			AbsoluteLayout.SetLayoutFlags( blnPhoneFinder, AbsoluteLayoutFlags.None );
			AbsoluteLayout.SetLayoutBounds( blnPhoneFinder, new Rectangle( x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			// Disconnect
			double guideTopEnd = CalcWatchTopYpos( WATCH_CENTER_ABSOLUTE_Y, 0 );
			var lblDisconnect = ( DordarioLabel )mDetailLabels.GetValueOrDefault( LabelId.LblDisconnect );
			// The measured width is padded by 1, and the height is then measured at that padded
			// width.
			double lblDisc_width = GetWidth( lblDisconnect ) + 1;
			double lblDisc_height = util.GetHeight2( lblDisconnect, lblDisc_width );
			// Passing height 0 gives the watch centre in the layout frame. ToScreenPositonTopRight
			// then puts the label's centre 100 right of x 0 and its bottom 138 above that centre.
			Point screenPosMaru4 = ToScreenPositonTopRight( guideTopEnd, 100, LABEL_OFFSET_TOP_RIGHT, lblDisc_width, lblDisc_height );
			AbsoluteLayout.SetLayoutFlags( lblDisconnect, AbsoluteLayoutFlags.None );
			AbsoluteLayout.SetLayoutBounds( lblDisconnect, new Rectangle( screenPosMaru4.X, screenPosMaru4.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

			double bottomMargin = 30;
			// The content height runs to the bottom of the last balloon plus 30, so the
			// phone-finder balloon's own height is counted here.
			double allDetailViewHeight = y + height3 + bottomMargin;
			// Without this height request, the guide layout would not grow to hold the stacked
			// balloons.
			mGuideContentLayout.HeightRequest = allDetailViewHeight;

			// Drops the map; the views stay referenced by the layout's children.
			mDetailLabels = null;
		}

		/// <summary>
		/// Returns the image-relative point as an absolute point: x is aXOffset + aX, and y is the
		/// guide image top + aY. The size arguments do not affect the result.
		/// </summary>
		Point ToScreenPositonLeft( double aXOffset, double aX, double aY, double aSizeWidth, double aSizeHeight )
		{
			double wRootY = CalcWatchTopYpos( WATCH_CENTER_ABSOLUTE_Y, LINE_IMAGE_HEIGHT );

			// Offset aXOffset is the relative x coordinate of image with respect to the Watch Bound.
			return new Point(
				aXOffset + aX,
				wRootY + aY );
		}

		/// <summary>
		/// Centres the label horizontally on aX and puts its bottom aY above aYOffset. A 60×20
		/// label with aX 100, aY 138 and aYOffset 150 gives (70, −8) before CheckScreenRightMargin
		/// adjusts it against the width.
		/// </summary>
		Point ToScreenPositonTopRight( double aYOffset, double aX, double aY, double aSizeWidth, double aSizeHeight )
		{
			double wRootX = 0;
			double wRootY = aYOffset;

			double wPosX = wRootX - ( aSizeWidth / 2 ) + aX;
			double wPosY = wRootY - aSizeHeight - aY;

			Point screenPos = CheckScreenRightMargin( wPosX, wPosY, aSizeWidth );
			return screenPos;
		}
	}
}
