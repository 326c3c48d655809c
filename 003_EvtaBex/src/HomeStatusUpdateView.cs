/*
 * Shows a time-zone update table: a latest-update title, a fixed grid header laid over a separator
 * strip, and a scrolling stack of version sections with their region rows. The constructor builds
 * the header once. The right and centre columns have fixed widths and are anchored to the right
 * edge and to each other, so the left column takes whatever width remains. Update replaces the
 * whole table content from a list of SelfUpdateStatus entries. It can be called repeatedly because
 * it clears the stack first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    class HomeStatusUpdateView : RelativeLayout
    {
        static readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        DordarioLabel mDateLabel;
        /// <summary>
        /// mContentStack is the scroll view's content and the only part Update changes.
        /// </summary>
        StackLayout mContentStack;
        ScrollView mTableContent;

        public HomeStatusUpdateView(bool aOblong, double aWidth, double aHeight)
        {
            var zeroConstraint = Constraint.Constant(0);
            var widthConstraint = Constraint.Constant(App.Model.Navigation.ContentsArea.Width);

            var theme = App.Model.AppTheme();

            mDateLabel = new DordarioLabel()
            {
                AutomationId = "ATLabel_Subtitle3",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = 19,
                TextColor = theme.GetTextColor(DordarioLabel.ThemeKey),
                Text = Resx.AppResources.latest_update
            };

            // The header cells are laid over this 41.5 high strip and leave 0.5 gaps between them,
            // so its background shows between the cells as grid lines.
            var separator = new DordarioSeparator()
            {
                HeightRequest = 41.5,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR)
            };

            var zoneCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftTitle",
                FontSize = 10,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = Resx.AppResources.target_countries_regions
            };

            // YProportional makes only the Y of 0.5 a fraction, which centres the text vertically
            // in the left cell; X 15 and the width stay absolute.
            AbsoluteLayout.SetLayoutFlags(zoneCaption, AbsoluteLayoutFlags.YProportional);
            // The text width excludes the left margin and the centre and right columns; for aWidth
            // 375 it is 375 - 15 - 80.5 - 89 = 190.5.
            var zoneWidth = aWidth - 15 - 80.5 - 89;
            AbsoluteLayout.SetLayoutBounds(zoneCaption, new Rectangle(15, 0.5, zoneWidth, AbsoluteLayout.AutoSize));

            var leftCaption = new AbsoluteLayout()
            {
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER)
            };
            leftCaption.Children.Add(zoneCaption);

            var centerHighCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_MiddleHighTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 10,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = Resx.AppResources.time_zone
            };

            var centerLowCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_MiddleLeftTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 8,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = Resx.AppResources.before
            };

            var rightCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_MiddleRightTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 8,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = Resx.AppResources.after
            };

            var rightAltCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_RightTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                FontSize = 10,
                TextColor = theme.GetTextColor(AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER),
                Text = Resx.AppResources.summertime
            };

            // Spacing 0 keeps sections and rows flush; the rows carry their own SeparatorColor.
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

            var titleConstraint = Constraint.Constant(15);
            var dateConstraint = Constraint.Constant(20);

            // The title sits at 15, 20 with its own size; the separator starts 20 below its bottom
            // edge.
            Children.Add(mDateLabel, titleConstraint, dateConstraint, null, null);

            var separatorConstraint = Constraint.RelativeToView(mDateLabel, (parent, sibling) => { return sibling.Y + sibling.Height + 20; });
            Children.Add(separator, zeroConstraint, separatorConstraint, widthConstraint, null);

            // Header cells start 2 below the separator top. The full-height cells are 39 high and
            // end 41 into the 41.5 strip.
            var captionConstraint = Constraint.RelativeToView(separator, (parent, sibling) => { return sibling.Y + 2; });
            var captionHeightConstraint = Constraint.Constant(39);
            // The right column is 89 wide and flush with the parent's right edge. The other cells
            // are positioned from it, so they follow the parent width at layout time.
            var rightCaptionConstraint = Constraint.RelativeToParent((parent) => { return parent.Width - 89; });
            var rightCaptionWidthConstraint = Constraint.Constant(89);

            Children.Add(rightAltCaption, rightCaptionConstraint, captionConstraint, rightCaptionWidthConstraint, captionHeightConstraint);

            // The centre column ends 0.5 left of the right column. With the right column at 286,
            // it starts at 286 - 80.5 - 0.5 = 205.
            var centerCaptionConstraint = Constraint.RelativeToView(rightAltCaption, (parent, sibling) => { return sibling.X - 80.5 - 0.5; });
            var centerCaptionWidthConstraint = Constraint.Constant(80.5);
            var centerHighHeightConstraint = Constraint.Constant(19.25);

            Children.Add(centerHighCaption, centerCaptionConstraint, captionConstraint, centerCaptionWidthConstraint, centerHighHeightConstraint);

            // The lower header row starts 0.5 below the 19.25 high time zone cell and is 19 high.
            var captionBottomConstraint = Constraint.RelativeToView(centerHighCaption, (parent, sibling) => { return sibling.Y + sibling.Height + 0.5; });
            var subCenterCellWidthConstraint = Constraint.Constant(40);
            var captionBottomHeightConstraint = Constraint.Constant(19);

            Children.Add(centerLowCaption, centerCaptionConstraint, captionBottomConstraint, subCenterCellWidthConstraint, captionBottomHeightConstraint);

            // The centre column splits into two 40 wide cells: before at its left edge (205 to
            // 245) and after at rightColumn.X - 40.5 (245.5). This leaves 0.5 between the two
            // cells and 0.5 before the right column.
            var rightCaptionBottomConstraint = Constraint.RelativeToView(rightAltCaption, (parent, sibling) => { return sibling.X - 40 - 0.5; });
            Children.Add(rightCaption, rightCaptionBottomConstraint, captionBottomConstraint, subCenterCellWidthConstraint, captionBottomHeightConstraint);

            // The left cell starts at 0, so using centre X - 0.5 as its width leaves a 0.5 gap:
            // 204.5 in the example above.
            var leftCaptionConstraint = Constraint.RelativeToView(centerHighCaption, (parent, sibling) => { return sibling.X - 0.5; });
            Children.Add(leftCaption, zeroConstraint, captionConstraint, leftCaptionConstraint, captionHeightConstraint);

            // The scroll view runs from the separator's bottom to the parent's bottom, taking all
            // remaining height.
            var topTableConstraint = Constraint.RelativeToView(separator, (parent, sibling) => { return sibling.Y + sibling.Height; });
            var topTableHeightConstraint = Constraint.RelativeToView(separator, (parent, sibling) => { return parent.Height - (sibling.Y + sibling.Height); });

            Children.Add(mTableContent, zeroConstraint, topTableConstraint, widthConstraint, topTableHeightConstraint);
        }

        /// <summary>
        /// Rebuilds the table from scratch. After clearing the stack, each status adds a section
        /// header titled with its version, followed by one row per content entry, in list order. An
        /// empty list leaves the table empty. aContents and every Contents must be non-null for the
        /// foreach loops.
        /// </summary>
        internal void Update(List<SelfUpdateStatus> aContents)
        {
            var theme = App.Model.AppTheme();
            var colorCell = theme.GetBackgroundColor(AppTheme.COLOR_CELL);
            var colorSeparator = theme.GetBackgroundColor(AppTheme.COLOR_STATUS_UPDATE_SEPARATOR);

            mContentStack.Children.Clear();
            var iconSource = "cmn_icon_new";
            foreach (var status in aContents)
            {
                var section = new DordarioStatusListSectionView()
                {
                    Title = status.Version,
                    IconSource = iconSource
                };
                section.SetTheme(theme);
                mContentStack.Children.Add(section);

                foreach (var content in status.Contents)
                {
                    // The target text joins city and country with a comma and no space; a city A
                    // and a country B give "A,B".
                    var item = new DordarioStatusListItemView()
                    {
                        BackgroundColor = colorCell,
                        SeparatorColor = colorSeparator,
                        TargetText = content.CityName + "," + content.CountryName,
                        TimeZoneBefor = content.TimeZoneBefore,
                        TimeZoneAfter = content.TimeZoneAfter,
                        SummerTime = content.SummerTime
                    };
                    mContentStack.Children.Add(item);
                }
                // Clearing the icon after the first pass means only the first section shows the
                // new icon.
                iconSource = null;
            }
        }
    }
}
