/*
 * Builds the list of latest update information: a title, a separator band carrying a column header
 * (region, time zone split into before and after, summer time), and a vertical scroll area below
 * it. The constructor lays out the header columns from the right edge using fixed widths, leaving
 * half-unit gaps so the separator color shows between cells. Update replaces the scroll content
 * from a list of SelfUpdateStatus. Each status adds a section header titled with its Version,
 * followed by one row per content item, and only the first section gets the new icon.
 */
using System.Collections.Generic;
using System.Globalization;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;


namespace EvtaBex
{
    /// <summary>
    /// 自動更新情報リスト
    /// </summary>

    internal class HomeStatusUpdateViewQXMJ5 : RelativeLayout
    {
        static readonly CultureInfo CULTUREINFO_US = new CultureInfo( "en-US" );


        /// <summary>
        /// Its measured height decides where the separator, and so the header and list, start.
        /// </summary>
        private DordarioLabel mDateLabel;

        /// <summary>
        /// mContentStack is the scroll view's content; Update clears and refills it.
        /// </summary>
        private StackLayout mContentStack;
        private ScrollView mTableContent;


        #region コンストラクタ


        /// <summary>
        /// aWidth is only used to size the region caption; the other widths come from the content
        /// area or the parent.
        /// </summary>
        public HomeStatusUpdateViewQXMJ5( bool aOblong, double aWidth, double aHeight )
        {
            //上端下端はサイズ固定
            var left = Constraint.Constant( 0 );
            var width = Constraint.Constant( App.Model.Navigation.ContentsArea.Width );


            var theme = App.Model.AppTheme();

            //「最新の情報」
            mDateLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Subtitle3",
                DesignFont = theme.GetDesignFont( AppTheme.FONT_ALPHA_LIGHT ),
                FontSize = 19,
                TextColor = theme.GetTextColor( DordarioLabel.ThemeKey ),
                Text = AppResources.latest_update
            };

            //区切り線
            var separator = new DordarioSeparator
            {
                HeightRequest = 41.5,
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_STATUS_UPDATE_SEPARATOR )
            };

            //対象地域ヘッダ
            var labelUpperCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_LeftTitle",
                FontSize = 10,
                TextColor = theme.GetTextColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                Text = AppResources.target_countries_regions
            };

            // Only Y is proportional: 0.5 centers the caption vertically in upperFrame, while x
            // stays absolute at 15.
            AbsoluteLayout.SetLayoutFlags( labelUpperCaption, AbsoluteLayoutFlags.YProportional );
            // Leaves room for the left margin (15), the time-zone column (80.5) and the
            // summer-time column (89), e.g. aWidth 375 gives 190.5.
            double textWidth = aWidth - 15 - 80.5 - 89;
            AbsoluteLayout.SetLayoutBounds( labelUpperCaption, new Rectangle( 15, 0.5, textWidth, AbsoluteLayout.AutoSize ) );

            var upperFrame = new AbsoluteLayout
            {
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER )
            };
            // The caption sits inside a frame that carries the header background color across the
            // whole left cell.
            upperFrame.Children.Add( labelUpperCaption );

            var ATLabel_MiddleHighTitle = new DordarioLabel
            {
                AutomationId = "ATLabel_MiddleHighTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                FontSize = 10,
                TextColor = theme.GetTextColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                Text = AppResources.time_zone
            };

            var ATLabel_MiddleLeftTitle = new DordarioLabel
            {
                AutomationId = "ATLabel_MiddleLeftTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                FontSize = 8,
                TextColor = theme.GetTextColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                Text = AppResources.before
            };

            var ATLabel_MiddleRightTitle = new DordarioLabel
            {
                AutomationId = "ATLabel_MiddleRightTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                FontSize = 8,
                TextColor = theme.GetTextColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                Text = AppResources.after
            };

            var ATLabel_RightTitle = new DordarioLabel
            {
                AutomationId = "ATLabel_RightTitle",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = theme.GetBackgroundColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                FontSize = 10,
                TextColor = theme.GetTextColor( AppTheme.COLOR_STATUS_UPDATE_LIST_HEADER ),
                Text = AppResources.summertime
            };

            // Spacing 0 keeps the section headers and rows flush; the rows draw their own
            // separator color.
            mContentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            mTableContent = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = mContentStack
            };


            Children.Add( mDateLabel,
                          xConstraint : Constraint.Constant( 15 ),
                          yConstraint : Constraint.Constant( 20 )
            );

            // The separator is 41.5 high and the header cells start at its Y + 2 and are 39 high,
            // so 2 units of separator color show above them and 0.5 below.
            Children.Add( separator,
                          xConstraint : left,
                          yConstraint : Constraint.RelativeToView( mDateLabel, ( parent, sibling ) => sibling.Y + sibling.Height + 20 ),
                          widthConstraint : width
            );

            // Rightmost column, 89 wide: with a parent 375 wide it starts at 286.
            Children.Add( ATLabel_RightTitle,
                          xConstraint : Constraint.RelativeToParent( ( parent ) => parent.Width - 89 ),
                          yConstraint : Constraint.RelativeToView( separator, ( parent, sibling ) => sibling.Y + 2 ),
                          widthConstraint : Constraint.Constant( 89 ),
                          heightConstraint : Constraint.Constant( 39 )
            );

            // Starts 81 left of the right column (80.5 width + 0.5 gap), e.g. 286 - 81 = 205, and
            // fills the top half of the two-row cell.
            Children.Add( ATLabel_MiddleHighTitle,
                          xConstraint : Constraint.RelativeToView( ATLabel_RightTitle, ( parent, sibling ) => sibling.X - 80.5 - 0.5 ),
                          yConstraint : Constraint.RelativeToView( separator, ( parent, sibling ) => sibling.Y + 2 ),
                          widthConstraint : Constraint.Constant( 80.5 ),
                          heightConstraint : Constraint.Constant( 19.25 )
            );

            // "Before" sits under the time-zone title, 0.5 below it, from x 205 to 245 in the
            // example.
            Children.Add( ATLabel_MiddleLeftTitle,
                          xConstraint : Constraint.RelativeToView( ATLabel_RightTitle, ( parent, sibling ) => sibling.X - 80.5 - 0.5 ),
                          yConstraint : Constraint.RelativeToView( ATLabel_MiddleHighTitle, ( parent, sibling ) => sibling.Y + sibling.Height + 0.5 ),
                          widthConstraint : Constraint.Constant( 40 ),
                          heightConstraint : Constraint.Constant( 19 )
            );

            // "After" starts at 286 - 40.5 = 245.5, leaving a 0.5 gap on each side of it.
            Children.Add( ATLabel_MiddleRightTitle,
                          xConstraint : Constraint.RelativeToView( ATLabel_RightTitle, ( parent, sibling ) => sibling.X - 40 - 0.5 ),
                          yConstraint : Constraint.RelativeToView( ATLabel_MiddleHighTitle, ( parent, sibling ) => sibling.Y + sibling.Height + 0.5 ),
                          widthConstraint : Constraint.Constant( 40 ),
                          heightConstraint : Constraint.Constant( 19 )
            );

            // Ends 0.5 before the time-zone column, e.g. width 205 - 0.5 = 204.5, so a thin line
            // of separator color divides the cells.
            Children.Add( upperFrame,
                          xConstraint : left,
                          yConstraint : Constraint.RelativeToView( separator, ( parent, sibling ) => sibling.Y + 2 ),
                          widthConstraint : Constraint.RelativeToView( ATLabel_MiddleHighTitle, ( parent, sibling ) => sibling.X - 0.5 ),
                          heightConstraint : Constraint.Constant( 39 )
            );

            // Fills from the separator's bottom to the parent's bottom, so the list scrolls under
            // a fixed header.
            Children.Add( mTableContent,
                          xConstraint : left,
                          yConstraint : Constraint.RelativeToView( separator, ( parent, sibling ) => sibling.Y + sibling.Height ),
                          widthConstraint : width,
                          heightConstraint : Constraint.RelativeToView( separator, ( parent, sibling ) => parent.Height - ( sibling.Y + sibling.Height ) )
            );

        }


        #endregion


        #region パブリックメソッド


        /// <summary>
        /// aContents must not be null, since foreach over null throws. An empty list leaves the
        /// table empty.
        /// </summary>
        internal void Update( List<SelfUpdateStatus> aContents )
        {
            // The theme is read on every call, so rebuilt rows take the current colors.
            var theme = App.Model.AppTheme();

            Color backColor = theme.GetBackgroundColor( AppTheme.COLOR_CELL );
            Color separatorColor = theme.GetBackgroundColor( AppTheme.COLOR_STATUS_UPDATE_SEPARATOR );

            // Cleared first, so repeated calls replace the rows instead of appending to them.
            mContentStack.Children.Clear();

            // Only the first section gets this icon; the key is set to null after the first pass.
            string imageKey = "cmn_icon_new";

            foreach ( SelfUpdateStatus regionStatus in aContents )
            {
                // Each status gets a header even when its Contents list is empty.
                var caption = new DordarioStatusListSectionView
                {
                    Title = regionStatus.Version,
                    IconSource = imageKey
                };
                // Section headers take the theme through SetTheme, while rows get their colors set
                // directly.
                caption.SetTheme( theme );
                mContentStack.Children.Add( caption );

                // The target text joins city and country with a comma and no space, e.g.
                // "Paris,France".
                foreach ( SelfUpdateContent item in regionStatus.Contents )
                {
                    //項目数繰り返す
                    var content = new DordarioStatusListItemView
                    {
                        BackgroundColor = backColor,
                        SeparatorColor = separatorColor,
                        TargetText = $"{item.CityName},{item.CountryName}",
                        TimeZoneBefor = item.TimeZoneBefore,
                        TimeZoneAfter = item.TimeZoneAfter,
                        SummerTime = item.SummerTime
                    };

                    mContentStack.Children.Add( content );
                }

                imageKey = null;
            }
        }


        #endregion


    }
}
