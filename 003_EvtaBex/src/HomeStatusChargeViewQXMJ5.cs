/*
 * Builds a fixed-layout status panel with two parts: an upper dark area holding a subtitle, a
 * last-update label, a description and a week graph, and a lower frame with a centered caption,
 * body text and battery meter. The constructor computes every position once, from the content-area
 * width and from label heights measured through a platform service. Labels under the subtitle are
 * placed relative to their siblings, so the measured heights carry down the column. Update later
 * fills in the timestamp and battery level, and the remaining members forward animation, opacity
 * and visibility to the graph, the meter or the lower panel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using EvtaBex.Resx;


namespace EvtaBex
{
    /// <summary>
    /// ステータスメニュー(ソーラー充電量表示など)
    /// </summary>

    internal class HomeStatusChargeViewQXMJ5 : RelativeLayout
    {
        /// <summary>
        /// Fixed culture, so the timestamp's month names and number formatting follow en-US
        /// whatever the device culture is.
        /// </summary>
        static readonly CultureInfo CULTUREINFO_US = new CultureInfo( "en-US" );


        private readonly string mIdentifier;

        /// <summary>
        /// Stays empty until Update receives a timestamp other than DateTime.MinValue.
        /// </summary>
        private DordarioLabel mDateTimeLabel;

        /// <summary>
        /// Kept as fields so that Update, the animation methods and the opacity and visibility
        /// setters can reach these views after construction.
        /// </summary>
        private DordarioGraphView mGraphView;
        private DordarioBatteryMeter mBatteryMeter;

        /// <summary>
        /// Kept so that IsBatteryMeterVisible can hide the caption, the body and the meter
        /// together.
        /// </summary>
        private RelativeLayout mUnderPanel;


        #region コンストラクタ     


        /// <summary>
        /// aOblong selects the taller layout values (upper height 325 instead of 290, graph top 101
        /// instead of 86, caption-to-body gap 15 instead of 5). aIdentifier and aToday only feed
        /// the HomeStatusUtils calls that build the week graph.
        /// </summary>
        public HomeStatusChargeViewQXMJ5( bool aOblong, string aIdentifier, DateTime aToday )
        {
            // The lower frame starts at this y and takes the rest of the parent's height.
            double upperHeight = aOblong ? 325 : 290;

            // Read once; every width below is a constant built from it, so a later change of the
            // content area is not followed.
            double parentWidth = App.Model.Navigation.ContentsArea.Width;

            //上端下端はサイズ固定
            var top = Constraint.Constant( 0 );
            var left = Constraint.Constant( 0 );
            var width = Constraint.Constant( parentWidth );


            // Measures text before layout. The code compares the height measured at the column
            // width with the one measured at -1 to tell whether the text takes more height at that
            // width.
            var iUtils = DependencyService.Get<IDependencyUtils>();
            var theme = App.Model.AppTheme();


            //画用背景
            var upperPanel = new AbsoluteLayout
            {
                BackgroundColor = Color.FromHex( "#0B2346" )
            };

            //「ソーラー充電量」
            var AT_Subtitle = new DordarioLabel
            {
                AutomationId = "ATLabel_Subtitle2",
                DesignFont = theme.GetDesignFont( AppTheme.FONT_ALPHA_LIGHT ),
                FontSize = 19,
                LineSpacingExtra = 0,
                TextColor = theme.GetTextColor( DordarioLabel.ThemeKey ),
                Text = AppResources.solar_charging_power
            };

            //最終更新日時
            mDateTimeLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_DateTime",
                DesignFont = theme.GetDesignFont( AppTheme.FONT_ALPHA_LIGHT ),
                FontSize = 9,
                TextColor = Color.FromHex( "#CCCCCC" )
            };
            //説明文
            var AT_Body = new DordarioLabel
            {
                AutomationId = "ATLabel_Body2",
                FontSize = 9,
                LineSpacingExtra = 3,
                TextColor = Color.FromHex( "#CCCCCC" ),
                Text = AppResources.displays_the_amount
            };

            //グラフ
            var data = new List<double>();
            // Fills the data list in place; the list object then becomes the graph's data.
            HomeStatusUtils.CreateGraphEdgePoint( aIdentifier, data, DordarioGraphView.GraphState.Week, aToday );

            // The total count is passed to the graph separately from the data list.
            int dataCount = HomeStatusUtils.StatusCount( aIdentifier, DordarioGraphView.GraphState.Week, aToday );

            var labelHorizontal = new List<string>();
            HomeStatusUtils.CreateHorizontalLabelStrings( aIdentifier, labelHorizontal, DordarioGraphView.GraphState.Week, aToday );

            var labelVertical = new List<string>();
            HomeStatusUtils.CreateVerticalLabelStrings( aIdentifier, labelVertical, DordarioGraphView.GraphState.Week, aToday );

            // All five HomeStatusUtils calls and State use GraphState.Week, so switching the
            // period means changing every one of them together.
            mGraphView = new DordarioGraphView
            {
                State = DordarioGraphView.GraphState.Week,
                GraphTodayPoint = theme.GetImageString( AppTheme.IMAGE_STATUS_GRAPH_POINT ),
                TitleLabelText = HomeStatusUtils.CreateTitleLabelString( DordarioGraphView.GraphState.Week ),
                PeriodLabelText = HomeStatusUtils.CreatePeriodLabelString( DordarioGraphView.GraphState.Week ),
                LevelLabelText = HomeStatusUtils.CreateLevelLabelString( DordarioGraphView.GraphState.Week ),
                GraphData = data,
                TotalDataCount = dataCount,
                HorizontalPeriodLabelText = labelHorizontal,
                VerticalPeriodLabelText = labelVertical
            };


            //下部枠

            var underCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_UnderCaption",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont( AppTheme.FONT_ALPHA_LIGHT ),
                FontSize = 19,
                TextColor = theme.GetTextColor( DordarioLabel.ThemeKey ),
                Text = AppResources.battery_level
            };

            var underBody = new DordarioLabel
            {
                AutomationId = "ATLabel_UnderBody",
                HorizontalTextAlignment = TextAlignment.Center,
                DesignFont = theme.GetDesignFont( AppTheme.FONT_ALPHA_LIGHT ),
                FontSize = 10,
                TextColor = Color.FromHex( "#CCCCCC" ),
                Text = AppResources.display_current_batterys
            };

            mBatteryMeter = new DordarioBatteryMeter
            {
                State = DordarioBatteryMeter.MetterState.Normal,
                FrameImage = "cmn_figure_battery_base",
                GageImage = "cmn_figure_battery_line",
                GageImageLow = "cmn_figure_battery_line_red",
                Round = 6,
                MaskedMargin = new Thickness( 0, 36, 0, 15 )
            };


            mUnderPanel = new RelativeLayout();

            // Centered horizontally: with a parent 375 wide and a caption 120 wide, x = (375 -
            // 120) / 2 = 127.5.
            mUnderPanel.Children.Add( underCaption,
                xConstraint: Constraint.RelativeToParent( ( parent ) => ( parent.Width - underCaption.Width ) / 2 ),
                yConstraint: top
            );
            // Measured once here and captured by the body's constraint. Subtracting the descent
            // measures the gap from the text baseline, e.g. h2 24, d2 5, oblong: body top =
            // caption.Y + 24 - 5 + 15 = caption.Y + 34.
            double h2 = iUtils.GetHeight2( underCaption, -1 );
            double d2 = iUtils.GetFontMetricsDescent( underCaption.DesignFont, underCaption.FontSize );

            mUnderPanel.Children.Add( underBody,
                xConstraint: Constraint.RelativeToParent( ( parent ) => ( parent.Width - underBody.Width ) / 2 ),
                yConstraint: Constraint.RelativeToView( underCaption, ( parent, sibling ) => sibling.Y + h2 - d2 + ( aOblong ? 15 : 5 ) )
            );
            // Same baseline-based spacing for the meter, with a fixed gap of 10 below the body
            // text.
            double h3 = iUtils.GetHeight2( underBody, -1 );
            double d3 = iUtils.GetFontMetricsDescent( underBody.DesignFont, underBody.FontSize );

            mUnderPanel.Children.Add( mBatteryMeter,
                xConstraint: Constraint.RelativeToParent( ( parent ) => ( parent.Width - mBatteryMeter.Width ) / 2 ),
                yConstraint: Constraint.RelativeToView( underBody, ( parent, sibling ) => sibling.Y + h3 - d3 + 10 ),
                 widthConstraint : Constraint.Constant(240),
                 heightConstraint : Constraint.Constant(32)
            );

            // Position 0.5,0.5 with auto size centers the whole caption, body and meter group
            // inside underFrame, both horizontally and vertically.
            AbsoluteLayout.SetLayoutFlags( mUnderPanel, AbsoluteLayoutFlags.PositionProportional );
            AbsoluteLayout.SetLayoutBounds( mUnderPanel, new Rectangle( 0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );

            var underFrame = new AbsoluteLayout();

            underFrame.Children.Add( mUnderPanel );


            // Dark background over the full width and upperHeight; the texts and the graph are
            // placed on top of it.
            Children.Add( upperPanel,
                          xConstraint : left,
                          yConstraint : top,
                          widthConstraint : width,
                          heightConstraint : Constraint.Constant( upperHeight )
            );

            // Left and right margins of 15; e.g. width 375 leaves 345 for the texts.
            double textWidth = parentWidth - 15 - 15;
            // heightTgt is the height at the column width and heightOrg the height measured at -1;
            // a larger heightTgt means the text needs more height at that width.
            double heightTgt1 = iUtils.GetHeight2( AT_Subtitle, textWidth );
            double heightOrg1 = iUtils.GetHeight2( AT_Subtitle, -1 );

            Children.Add( AT_Subtitle,
                          xConstraint : Constraint.Constant( 15 ),
                          yConstraint : Constraint.Constant( 20 ),
                          widthConstraint : Constraint.Constant( textWidth ),
                          heightConstraint : Constraint.Constant( heightTgt1 )
            );

            double heightTgt2 = iUtils.GetHeight2( AT_Body, textWidth );
            double heightOrg2 = iUtils.GetHeight2( AT_Body, -1 );

            double gapAfterSubtitle, gapAfterDateTime;

            // When both the subtitle and the body take more height, both gaps shrink to 5. When
            // only the subtitle does, the gaps are 5 and 15. Otherwise, including when only the
            // body grows, they are 10 and 15.
            if ( heightTgt1 > heightOrg1 && heightTgt2 > heightOrg2 )
            {
                gapAfterSubtitle = 5;
                gapAfterDateTime = 5;
            }
            else if ( heightTgt1 > heightOrg1 )
            {
                gapAfterSubtitle = 5;
                gapAfterDateTime = 15;
            }
            else
            {
                gapAfterSubtitle = 10;
                gapAfterDateTime = 15;
            }

            // y = subtitle bottom minus its font descent plus the gap. There is no height
            // constraint, so the label sizes itself to its text.
            Children.Add( mDateTimeLabel,
                          xConstraint : Constraint.Constant( 15 ),
                          yConstraint : Constraint.RelativeToView( AT_Subtitle,
                                                                   ( parent, sibling ) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + gapAfterSubtitle ),
                          widthConstraint : Constraint.Constant( textWidth )
            );

            // The body's height is fixed to its height measured at the column width (heightTgt2).
            Children.Add( AT_Body,
                          xConstraint : Constraint.Constant( 15 ),
                          yConstraint : Constraint.RelativeToView( mDateTimeLabel,
                                                                   ( parent, sibling ) => sibling.Y + sibling.Height - ((DordarioLabel)sibling).GetFontMetricDescent() + gapAfterDateTime ),
                          widthConstraint : Constraint.Constant( textWidth ),
                          heightConstraint : Constraint.Constant( heightTgt2 )
            );

            // Fixed top inside the upper area. A null height constraint leaves the graph's height
            // to its own size request.
            Children.Add( mGraphView,
                xConstraint : left,
                yConstraint : Constraint.Constant( aOblong ? 101 : 86 ),
                widthConstraint : Constraint.Constant( parentWidth ),
                heightConstraint : null
            );

            // Fills from upperHeight to the parent's bottom, e.g. parent 700 and upperHeight 290
            // give a height of 410.
            Children.Add( underFrame,
                          xConstraint : left,
                          yConstraint : Constraint.Constant( upperHeight ),
                          widthConstraint : Constraint.Constant( parentWidth ),
                          heightConstraint : Constraint.RelativeToParent( (parent)=> parent.Height - upperHeight )
            );

        }


        #endregion


        #region パブリックメソッド   


        /// <summary>
        /// 受信時のデータ反映
        /// </summary>
        public void Update( DateTime aDateTime, int aBatteryLevel )
        {
            // DateTime.MinValue means "no timestamp", and the label keeps its previous text.
            if ( aDateTime != DateTime.MinValue )
            {
                // The format pattern comes from the resources and is applied with the en-US
                // culture.
                string dateTimeString = aDateTime.ToString( AppResources.mmm_dd_yyyy_h_mm_ss, CULTUREINFO_US );
                mDateTimeLabel.Text = $"{AppResources.latest_update} / {dateTimeString}";
            }

            // A negative level is ignored and the meter keeps its last value; 0 is still applied.
            if ( 0 <= aBatteryLevel )
            {
                mBatteryMeter.BatteryLevel = aBatteryLevel;
            }
        }


        /// <summary>
        /// グラフ等を再表示したときに表示するアニメーション
        /// </summary>
        internal void StartAnimation()
        {
            // The graph and meter animations are started back to back, so they run together.
            mGraphView.StartAnimation();
            mBatteryMeter.StartAnimation();
        }

        /// <summary>
        /// Resets the same two animations that StartAnimation starts.
        /// </summary>
        internal void ResetAnimation()
        {
            mGraphView.ResetAnimation();
            mBatteryMeter.ResetAnimation();
        }


        /// <summary>
        /// ウィジェットを周回しながら表示するとき用
        /// </summary>
        internal double ChildrenOpacity
        {
            // Write-only. Only the graph and meter change; the labels and backgrounds keep full
            // opacity.
            set
            {
                mGraphView.Opacity = value;
                mBatteryMeter.Opacity = value;
            }
        }

        internal bool IsChildrenVisible
        {
            // Hides the graph and the meter only; the lower caption and body stay visible.
            set
            {
                mGraphView.IsVisible = value;
                mBatteryMeter.IsVisible = value;
            }
        }

        internal bool IsBatteryMeterVisible
        {
            set
            {
                // Hides the whole lower group (caption, body and meter), unlike IsChildrenVisible,
                // which hides only the meter inside it.
                mUnderPanel.IsVisible = value;
            }
        }


        #endregion


    }
}
