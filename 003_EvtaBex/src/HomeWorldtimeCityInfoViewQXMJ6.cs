/*
 * Builds one block of a time card, stacking a caption image, a one-line city name, a date view and
 * a digital clock inside an AbsoluteLayout, plus a disclosure arrow only when the block is for
 * world time. The constructor creates the children, and LayoutContents positions them for a given
 * width. SetCity fills in the name and time and then lays out again with the last width it was
 * given. Update refreshes only the date and clock for a new time. SetIsConnected and SetOpacity
 * dim the whole block when the watch is disconnected.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// 時刻設定後カードのHometime/Worldtime表示レイアウト
    /// </summary>
    class HomeWorldtimeCityInfoViewQXMJ6 : AbsoluteLayout, IDordarioClockView
    {
        public CardNavigationControl CardNavigation { get; set; }
        /// <summary>
        /// Fixed at construction, this flag decides whether a disclosure arrow exists, so
        /// DisclosureIcon stays null for the home-time block and every later use checks for null.
        /// </summary>
        readonly bool mIsHometime;
        /// <summary>
        /// Holds the last width passed to LayoutContents, which SetCity reuses; it is 0 until
        /// LayoutContents has run once.
        /// </summary>
        double mLayoutWidth = 0;

        internal DordarioImage Caption { get; private set; }
        internal DordarioLabel CityNameLabel { get; private set; }
        internal DordarioImage DisclosureIcon { get; private set; }
        internal DordarioDateView DateView { get; private set; }
        internal DordarioDigitalClockView ClockView { get; private set; }

        public static readonly double HEIGHT = 129;

        public HomeWorldtimeCityInfoViewQXMJ6(CardNavigationControl cardNavigation, bool isHometime)
        {
            mIsHometime = isHometime;
            CardNavigation = cardNavigation;
            // The caption image and every AutomationId below are chosen by the same flag, so
            // home-time and world-time blocks get distinct test ids.
            string iconKey = isHometime ? "cmn_label_hometime" : "cmn_label_worldtime";
            Caption = new DordarioImage { Source = iconKey };
            Caption.AutomationId = (isHometime ? "ATImage_HT" : "ATImage_WT");
            Children.Add(Caption);

            CityNameLabel = new DordarioLabel
            {
                Text = string.Empty,
                DesignFont = DordarioLabel.ROBOTO_MEDIUM,
                FontSize = 15,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.TailTruncation,
                MaxLines = 1
            };
            CityNameLabel.AutomationId = (isHometime ? "ATLabel_HTCity" : "ATLabel_WTCity");
            Children.Add(CityNameLabel);

            // Only the world-time block gets the arrow.
            if (!mIsHometime)
            {
                DisclosureIcon = new DordarioImage() { AutomationId = "ATImage_Disclosure", Source = "cmn_button_worldtime_arrow" };
                Children.Add(DisclosureIcon);
            }

            DateView = new DordarioDateView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Start
            };
            DateView.AutomationId = (isHometime ? "ATLabel_HTDate" : "ATLabel_WTDate");
            Children.Add(DateView);

            ClockView = new DordarioDigitalClockView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsSecondTimeVisible = false
            };
            ClockView.AutomationId = (isHometime ? "ATLabel_HTClock" : "ATLabel_WTClock");
            Children.Add(ClockView);
        }

        internal void SetCity(City city)
        {
            CityNameLabel.Text = city.CityName;
            Update(city.CityTimeInfo.DateTime);
            // Layout must run again after the text changes, because the arrow's x position depends
            // on the measured width of the new city name.
            LayoutContents(mLayoutWidth);
            DateView.IsVisible = city.IsVisibleDate;
        }

        internal void SetIsConnected(bool isConnected)
        {
            // Replaces the opacity outright, discarding any factor applied earlier by SetOpacity.
            Opacity = isConnected ? 1.0 : 0.5;
            if(DisclosureIcon != null)
            {
                DisclosureIcon.IsVisible = isConnected;
                DisclosureIcon.IsEnabled = isConnected;
            }
        }

        public void SetOpacity(double aOpacity, bool isConnected)
        {
            // For example, aOpacity 0.4 while disconnected gives 0.5 × 0.4 = 0.2.
            Opacity = (isConnected ? 1.0 : 0.5) * aOpacity;
        }

        internal void LayoutContents(double width)
        {
            mLayoutWidth = width;

            double disclosureW = 40;
            // The city label is 40 narrower than the block, which leaves room for the arrow; with
            // width 360 the label is 320 wide, starting at x 20.
            double cityNameW = mLayoutWidth - disclosureW;

            var captionBounds = new Rectangle((width - 86) / 2, 0, 86, 10);
            AbsoluteLayout.SetLayoutBounds(Caption, captionBounds);

            var cityNameBounds = new Rectangle((width - cityNameW) / 2, 25, cityNameW, 30);
            AbsoluteLayout.SetLayoutBounds(CityNameLabel, cityNameBounds);

            // The arrow sits just past the right edge of the text that is actually drawn, capped
            // at the label width. With width 360 and a measured text width of 100, the label
            // center is at 180 and x is 180 + 50 + 10 = 240. The arrow is 10 wide and 16 high,
            // aligned with the label top.
            double awCityNameWidth = Math.Min(cityNameW, CardNavigation.MeasureLabelWidth(CityNameLabel));
            var xPostionCity = cityNameBounds.Center.X + awCityNameWidth / 2 + disclosureW / 4;
            var disclosureBounds = new Rectangle(xPostionCity, cityNameBounds.Top, disclosureW / 4, 16);
            if(DisclosureIcon != null)
            {
                AbsoluteLayout.SetLayoutBounds(DisclosureIcon, disclosureBounds);
            }

            // Only X is proportional, so 0.5 centers the auto-sized date horizontally while Y
            // stays absolute at 25 + 30 = 55.
            var dateBounds = new Rectangle(0.5, cityNameBounds.Top + 15 + 15, AbsoluteLayout.AutoSize, 30);
            AbsoluteLayout.SetLayoutFlags(DateView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(DateView, dateBounds);

            // The clock spans the full width at y 55 + 28 = 83, so with height 40 its bottom is at
            // 123.
            var clockBounds = new Rectangle(0, dateBounds.Top + 18 + 10, width, 40);
            AbsoluteLayout.SetLayoutBounds(ClockView, clockBounds);
        }

        public void Update(DateTime aDateTime)
        {
            // Both views get the same instant, and no layout pass follows.
            DateView.Update(aDateTime);
            ClockView.Update(aDateTime);
        }
    }
}
