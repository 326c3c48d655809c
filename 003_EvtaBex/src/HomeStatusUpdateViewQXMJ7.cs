/*
 * Shows an update history: a header label, then a separator band carrying column headings for
 * location, time zone before and after, and summer time, then a vertical scroll list. The
 * constructor lays out the heading cells from the parent's right edge leftward, placing each
 * relative to its neighbour with 0.5-unit gaps left as lines. Update discards and rebuilds the
 * list on each call: one section view per status, then one item view per content entry of that
 * status. The heading cells are constructor locals; only the date label and the list containers
 * are kept as fields.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class HomeStatusUpdateViewQXMJ7 : RelativeLayout
    {
        static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");
        DordarioLabel mDateLabel;
        StackLayout mContentStack;
		ScrollView mTableContent;

		public HomeStatusUpdateViewQXMJ7(bool aOblong, double aWidth, double aHeight)
		{
			Constraint l0 = Constraint.Constant(0);
			Constraint w = Constraint.Constant(App.Model.Navigation.ContentsArea.Width);

			IDordarioTheme theme = App.Model.AppTheme();

			//
			// header
			//
			mDateLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_Subtitle3",
				DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
				FontSize = 19,
				TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
				Text = Resx.AppResources.latest_update
			};

			Constraint l15 = Constraint.Constant(15);
			Constraint t20 = Constraint.Constant(20);

			Children.Add(mDateLabel, l15, t20);

			// --------

			DordarioSeparator mSepatator = new DordarioSeparator()
			{
				HeightRequest = 41.5,
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR)
			};

			Constraint l_mSepatator = l0;
			// The separator is 41.5 high and starts 20 below the date label; the heading cells sit
			// over it and the list starts at its bottom.
			Constraint t_mSepatator = Constraint.RelativeToView(mDateLabel, (parent, sibling) => sibling.Y + sibling.Height + 20);
			Constraint w_mSepatator = w;
			Children.Add(mSepatator, l_mSepatator, t_mSepatator, w_mSepatator);

			// --------

			DordarioLabel mSummerTimeLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_RightTitle",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				FontSize = 10,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				Text = Resx.AppResources.summertime
			};

			// The summer-time column is 89 wide at the right edge; its 2-unit drop from the
			// separator top plus its 39-unit height stays inside the 41.5 band.
			Constraint l_mSummerTimeLabel = Constraint.RelativeToParent((parent) => parent.Width - 89);
			Constraint t_mSummerTimeLabel = Constraint.RelativeToView(mSepatator, (parent, sibling) => sibling.Y + 2);
			Constraint w_mSummerTimeLabel = Constraint.Constant(89);
			Children.Add(mSummerTimeLabel, l_mSummerTimeLabel, t_mSummerTimeLabel, w_mSummerTimeLabel, Constraint.Constant(39));

			DordarioLabel mTimeZoneTitleLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_MiddleHighTitle",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				FontSize = 10,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				Text = Resx.AppResources.time_zone
			};

			// Ends 0.5 before the summer column: 80.5 wide, so it starts at summer.X − 81.
			Constraint l_mTimeZoneTitleLabel = Constraint.RelativeToView(mSummerTimeLabel, (parent, sibling) => sibling.X - 80.5 - 0.5); // 0.5 is line
			Constraint w_mTimeZoneTitleLabel = Constraint.Constant(80.5);
			Constraint h_mTimeZoneTitleLabel = Constraint.Constant(19.25);
			Children.Add(mTimeZoneTitleLabel, l_mTimeZoneTitleLabel, t_mSummerTimeLabel, w_mTimeZoneTitleLabel, h_mTimeZoneTitleLabel);

			DordarioLabel mTimeAfterLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_MiddleRightTitle",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				FontSize = 8,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				Text = Resx.AppResources.after
			};

			// Starts at summer.X − 40.5 and is 40 wide. Its top is the title top plus 19.25 plus
			// 0.5, so it ends at 38.75, inside the 39-unit row.
			Constraint l_mTimeAfterLabel = Constraint.RelativeToView(mSummerTimeLabel, (parent, sibling) => sibling.X - 40 - 0.5); // 0.5 is line
			Constraint t_mTimeAfterLabel = Constraint.RelativeToView(mTimeZoneTitleLabel, (parent, sibling) => sibling.Y + sibling.Height + 0.5);// 0.5 is line
			Constraint w_mTimeAfterLabel = Constraint.Constant(40);
			Constraint h_mTimeAfterLabel = Constraint.Constant(19);
			Children.Add(mTimeAfterLabel, l_mTimeAfterLabel, t_mTimeAfterLabel, w_mTimeAfterLabel, h_mTimeAfterLabel);

			DordarioLabel mTimeBeforLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_MiddleLeftTitle",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				FontSize = 8,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				Text = Resx.AppResources.before
			};

			// Shares the title's left edge at summer.X − 81, is 40 wide and ends at summer.X − 41,
			// which leaves 0.5 before the after label.
			Constraint l_mTimeBeforLabel = l_mTimeZoneTitleLabel;
			Constraint w_mTimeBeforLabel = Constraint.Constant(40);
			Constraint h_mTimeBeforLabel = Constraint.Constant(19);
			Children.Add(mTimeBeforLabel, l_mTimeBeforLabel, t_mTimeAfterLabel, w_mTimeBeforLabel, h_mTimeBeforLabel);

			DordarioLabel mLocationLabel = new DordarioLabel()
			{
				AutomationId = "ATLabel_LeftTitle",
				FontSize = 10,
				TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
				Text = Resx.AppResources.target_countries_regions
			};

			// Width left after the 15 margin and both right columns; for example, 375 − 15 − 80.5
			// − 89 = 190.5. The proportional Y of 0.5 centers the label vertically in its
			// background.
			double l_mLocationLabelWidth = aWidth - 15 - 80.5 - 89;
			AbsoluteLayout.SetLayoutFlags(mLocationLabel, AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds(mLocationLabel, new Rectangle(15, 0.5, l_mLocationLabelWidth, AbsoluteLayout.AutoSize));

			AbsoluteLayout mTimeZoneLabel = new AbsoluteLayout() { BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER)};
			mTimeZoneLabel.Children.Add(mLocationLabel);

			Constraint l_mTimeZoneLabelBkg = l0;
			Constraint t_mTimeZoneLabelBkg = t_mSummerTimeLabel;
			// The background's width equals the title's X minus 0.5, so it stops one line short of
			// the time zone column.
			Constraint w_mTimeZoneLabelBkg = Constraint.RelativeToView(mTimeZoneTitleLabel, (parent, sibling) => sibling.X - 0.5);
			Children.Add(mTimeZoneLabel, l_mTimeZoneLabelBkg, t_mTimeZoneLabelBkg, w_mTimeZoneLabelBkg, Constraint.Constant(39));

			//
			// list
			//
			mContentStack = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};

			mTableContent = new ScrollView()
			{
				Orientation = ScrollOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Content = mContentStack
			};

			Constraint l_mTableContent = l0;
			Constraint t_mTableContent = Constraint.RelativeToView(mSepatator, (parent, sibling) => sibling.Y + sibling.Height);
			// The scroll view fills from the separator's bottom to the parent's bottom.
			Constraint h_mTableContent = Constraint.RelativeToView(mSepatator, (parent, sibling) => parent.Height - (sibling.Y + sibling.Height));
			Children.Add(mTableContent, l_mTableContent, t_mTableContent, w, h_mTableContent);
		}

		internal void Update(List<SelfUpdateStatus> aContents)
		{
			IDordarioTheme theme = App.Model.AppTheme();
			Color backColor = theme.GetBackgroundColor(AppTheme.COLOR_CELL);
			Color separColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR);

			// Rebuilds from scratch each call, so an empty list leaves no rows; a null list throws
			// when the foreach enumerates it.
			mContentStack.Children.Clear();

			// Only the first section gets this icon, because IconSource is set to null after the
			// first status is processed.
			string IconSource = "cmn_icon_new";
			foreach (SelfUpdateStatus updateStatus in aContents)
			{
				DordarioStatusListSectionView mSectionView = new DordarioStatusListSectionView()
				{
					Title = updateStatus.Version,
					IconSource = IconSource
				};
				mSectionView.SetTheme(theme);
				mContentStack.Children.Add(mSectionView);

                foreach (SelfUpdateContent contents in updateStatus.Contents)
				{
					// The target text joins city and country with a comma and no space; the colors
					// are fetched once per call and shared by every row.
					DordarioStatusListItemView mItemView = new DordarioStatusListItemView()
					{
						BackgroundColor = backColor,
						SeparatorColor = separColor,
						TargetText = contents.CityName + "," + contents.CountryName,
						TimeZoneBefor = contents.TimeZoneBefore,
						TimeZoneAfter = contents.TimeZoneAfter,
						SummerTime = contents.SummerTime
					};

					mContentStack.Children.Add(mItemView);
				}
				IconSource = null;
			}
		}
    }
}
