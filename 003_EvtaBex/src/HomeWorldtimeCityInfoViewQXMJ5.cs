/*
 * Shows one city's name, date and digital time as a card panel, in a home-time or world-time
 * variant chosen at construction. The constructor builds the caption image, city label, date view
 * and clock, plus a disclosure arrow for world time only. LayoutContents then places them at
 * absolute coordinates for a given width. SetCity fills in a city and re-runs the layout with the
 * last width, so the arrow follows the new name's measured width. Update pushes a new DateTime to
 * the date and clock, and SetIsConnected and SetOpacity dim the whole view to half opacity while
 * disconnected.
 */
using System;
using Xamarin.Forms;

using DORDARIO_UI_Kit;

namespace EvtaBex
{
    internal class HomeWorldtimeCityInfoViewQXMJ5 : AbsoluteLayout, IDordarioClockView
    {
        private readonly bool mIsHometime;
        /// <summary>
        /// Last width given to LayoutContents, kept so SetCity can re-place the children after the
        /// name changes. It stays 0 until LayoutContents is first called, so a SetCity before that
        /// lays out against a width of 0.
        /// </summary>
        private double mLayoutWidth;

        #region public members
        public static readonly double HEIGHT = 129;

        public CardNavigationControl CardNavigation { get; set; }

        internal DordarioImage Caption { get; private set; }
        internal DordarioLabel CityNameLabel { get; private set; }
        internal DordarioImage DisclosureIcon { get; private set; }
        internal DordarioDateView DateView { get; private set; }
        internal DordarioDigitalClockView ClockView { get; private set; }

        public HomeWorldtimeCityInfoViewQXMJ5(CardNavigationControl cardNavigation, bool isHometime)
        {
            mIsHometime = isHometime;
            CardNavigation = cardNavigation;

            string strImage = isHometime ? "cmn_label_hometime" : "cmn_label_worldtime";
            Caption = new DordarioImage { Source = (string)strImage };
            Caption.AutomationId = isHometime ? "ATImage_HT" : "ATImage_WT";
            this.Children.Add(Caption);

            CityNameLabel = new DordarioLabel
            {
                Text = string.Empty,
                DesignFont = DordarioLabel.ROBOTO_MEDIUM,
                FontSize = 15,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.End,
                MaxLines = 1
            };
            CityNameLabel.AutomationId = isHometime ? "ATLabel_HTCity" : "ATLabel_WTCity";
            this.Children.Add(CityNameLabel);

            // The arrow exists only for world time; for home time DisclosureIcon stays null, and
            // SetIsConnected and LayoutContents check for that before touching it.
            if (!mIsHometime)
            {
                DisclosureIcon = new DordarioImage() { AutomationId = "ATImage_Disclosure", Source = "cmn_button_worldtime_arrow" };
                this.Children.Add(DisclosureIcon);
            }

            DateView = new DordarioDateView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Start,
            };
            DateView.AutomationId = isHometime ? "ATLabel_HTDate" : "ATLabel_WTDate";
            this.Children.Add(DateView);

            ClockView = new DordarioDigitalClockView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsSecondTimeVisible = false
            };
            ClockView.AutomationId = isHometime ? "ATLabel_HTClock" : "ATLabel_WTClock";
            this.Children.Add(ClockView);
        }

        internal void SetCity(SyraZo.City city)
        {
            CityNameLabel.Text = city.CityName;
            Update(city.CityTimeInfo.DateTime);
            // The layout has to run again because the arrow's x position comes from the measured
            // width of the label text just set.
            LayoutContents(mLayoutWidth);

            DateView.IsVisible = city.IsVisibleDate;
        }

        internal void SetIsConnected(bool isConnected)
        {
            // A disconnected view drops to half opacity, and the world-time arrow is hidden and
            // disabled so it takes no input.
            Opacity = isConnected ? 1.0 : 0.5;
            if (DisclosureIcon != null)
            {
                DisclosureIcon.IsVisible = isConnected;
                DisclosureIcon.IsEnabled = isConnected;
            }
        }

        public void SetOpacity(double aOpacity, bool isConnected)
        {
            // Scales the connection-based opacity by aOpacity, so 0.8 while disconnected gives
            // 0.4. Unlike SetIsConnected, it leaves the arrow's visibility and enabled state as
            // they are.
            Opacity = (isConnected ? 1.0 : 0.5) * aOpacity;
        }
        #endregion

        #region internal members
        internal void LayoutContents(double width)
        {
            // ロゴ・都市・日付・時計・ディスクロージャの配置
            mLayoutWidth = width;

            #region logo
            const double logoWidth = 86;
            // Rows are centred in the given width: for a width of 360 the caption sits at x = (360
            // - 86) / 2 = 137, and the city label is 320 wide at x = 20, y = 25.
            Rectangle logoBounds = new Rectangle((width - logoWidth) / 2, 0, logoWidth, 10);
            AbsoluteLayout.SetLayoutBounds(Caption, logoBounds);
            #endregion

            #region CityNameLabel
            const double hPadding = 20;
            double cityNameLabelWidth = mLayoutWidth - hPadding * 2;
            Rectangle cityNameLabelBounds = new Rectangle((width - cityNameLabelWidth) / 2, 25, cityNameLabelWidth, 30);
            AbsoluteLayout.SetLayoutBounds(CityNameLabel, cityNameLabelBounds);
            #endregion

            #region DisclosureIcon
            // The arrow sits 10 past the right end of the centred text, using the measured text
            // width capped at the label width. With a 320 label centred at 180 and a name
            // measuring 100, the arrow's x is 180 + 50 + 10 = 240.
            double titleMeasureWidth = Math.Min(cityNameLabelWidth, CardNavigation.MeasureLabelWidth(CityNameLabel));
            double disclosureIconWidth = 10.0;
            Rectangle disclosureIconBounds = new Rectangle(cityNameLabelBounds.Center.X + titleMeasureWidth / 2 + 10, cityNameLabelBounds.Top, disclosureIconWidth, 16);
            if (DisclosureIcon != null)
            {
               AbsoluteLayout.SetLayoutBounds(DisclosureIcon, disclosureIconBounds);
            }
            #endregion

            #region DateLabel
            const double clockHeight = 30;
            // XProportional makes the x value 0.5 a fraction, which centres the auto-sized date.
            // Its top is 30 below the city label's top, which is 55 in the example.
            Rectangle dateLabelBounds = new Rectangle(0.5, cityNameLabelBounds.Top + 15 + 15, AbsoluteLayout.AutoSize, clockHeight);
            AbsoluteLayout.SetLayoutFlags(DateView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(DateView, dateLabelBounds);
            #endregion

            #region ClockLabels
            const double dateHeight = 18;
            const double dateClockPadding = 10;
            // The clock's top is 28 below the date's top, which is 83 in the example, and the
            // clock spans the full width.
            Rectangle clockBounds = new Rectangle(0, dateLabelBounds.Top + dateHeight + dateClockPadding, width, 40);
            AbsoluteLayout.SetLayoutBounds(ClockView, clockBounds);
            #endregion
        }

        /// <summary>
        /// The date and clock get the same DateTime. SetCity calls this with the city's time before
        /// laying out.
        /// </summary>
        public void Update(DateTime aDateTime)
        {
            DateView.Update(aDateTime);
            ClockView.Update(aDateTime);
        }
        #endregion
    }
}
