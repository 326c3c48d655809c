/*
 * Builds one fixed-height card for a home-time or world-time city, placing all parts by absolute
 * bounds: a caption image, a one-line city name, a date, a digital clock and, for world time only,
 * a disclosure arrow. The owner calls LayoutContents with the available width, and SetCity and
 * Update supply the data. SetCity runs layout again with the stored width because the arrow sits
 * just past the measured name. Connection state only changes opacity and, for world time, shows or
 * hides the arrow.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    internal class HomeWorldtimeCityInfoViewQXMJ8 : AbsoluteLayout, IDordarioClockView
    {
        internal DORDARIO_UI_Kit.DordarioImage Caption { get; private set; }

        internal DORDARIO_UI_Kit.DordarioLabel CityNameLabel { get; private set; }

        internal DORDARIO_UI_Kit.DordarioImage DisclosureIcon { get; private set; }

        internal DORDARIO_UI_Kit.DordarioDateView DateView { get; private set; }

        internal DORDARIO_UI_Kit.DordarioDigitalClockView ClockView { get; private set; }

        public CardNavigationControl CardNavigation { get; set; }

        /// <summary>
        /// Card height in layout units; the clock placed by LayoutContents ends at 123 (83 + 40),
        /// inside this height.
        /// </summary>
        public static readonly double HEIGHT = 129;

        private readonly bool mIsHometime;
        /// <summary>
        /// Width from the last LayoutContents call; it stays 0 until that call, and SetCity reuses
        /// it.
        /// </summary>
        private double mLayoutWidth;

        /// <summary>
        /// cardNavigation is stored as CardNavigation, which LayoutContents calls, so it must be
        /// set (here or later) before LayoutContents runs.
        /// </summary>
        public HomeWorldtimeCityInfoViewQXMJ8(CardNavigationControl cardNavigation, bool isHometime)
        {
            mIsHometime = isHometime;
            CardNavigation = cardNavigation;

            var captionImageKey = isHometime ? "cmn_label_hometime" : "cmn_label_worldtime";
            Caption = new DordarioImage
            {
                Source = captionImageKey
            };
            Caption.AutomationId = isHometime ? "ATImage_HT" : "ATImage_WT";
            Children.Add(Caption);

            CityNameLabel = new DordarioLabel
            {
                Text = string.Empty,
                DesignFont = DordarioLabel.ROBOTO_MEDIUM,
                FontSize = 15.0,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.TRUNCATE_TAIL,
                MaxLines = 1
            };
            CityNameLabel.AutomationId = isHometime ? "ATLabel_HTCity" : "ATLabel_WTCity";
            Children.Add(CityNameLabel);

            // Only world-time cards get the arrow, so DisclosureIcon stays null for home time and
            // each later use checks for null.
            if (!mIsHometime)
            {
                DisclosureIcon = new DordarioImage
                {
                    AutomationId = "ATImage_Disclosure",
                    Source = "cmn_button_worldtime_arrow"
                };
                Children.Add(DisclosureIcon);
            }

            DateView = new DordarioDateView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 18.0,
                VerticalTextAlignment = TextAlignment.Start,
            };
            DateView.AutomationId = isHometime ? "ATLabel_HTDate" : "ATLabel_WTDate";
            Children.Add(DateView);

            ClockView = new DordarioDigitalClockView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 40.0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsSecondTimeVisible = false
            };
            ClockView.AutomationId = isHometime ? "ATLabel_HTClock" : "ATLabel_WTClock";
            Children.Add(ClockView);
        }

        internal void SetCity(City city)
        {
            CityNameLabel.Text = city.CityName;

            Update(city.CityTimeInfo.DateTime);
            // Running layout again after the text changes moves the arrow to match the new name's
            // measured width.
            LayoutContents(mLayoutWidth);

            DateView.IsVisible = city.IsVisibleDate;
        }

        internal void SetIsConnected(Boolean isConnected)
        {
            // Disconnected cards are drawn at half opacity, and their arrow is hidden and disabled
            // so it cannot be tapped.
            Opacity = isConnected ? 1.0 : 0.5;

            if (DisclosureIcon != null)
            {
                DisclosureIcon.IsVisible = isConnected;
                DisclosureIcon.IsEnabled = isConnected;
            }
        }

        public void SetOpacity(double aOpacity, bool isConnected)
        {
            // Multiplies the connection factor by aOpacity; for example, 0.8 while disconnected
            // gives 0.5 × 0.8 = 0.4. The arrow's visibility is left unchanged.
            Opacity = (isConnected ? 1.0 : 0.5) * aOpacity;
        }

        internal void LayoutContents(double width)
        {
            mLayoutWidth = width;

            var disclosureWidth = 40.0;
            // The name gets the full width minus 40 and is centered; for example, width 360 gives
            // a 320-wide label at x 20.
            var cityNameWidth = mLayoutWidth - disclosureWidth;

            var captionLayout = new Rectangle((width - 86) / 2, 0, 86, 10);
            AbsoluteLayout.SetLayoutBounds(Caption, captionLayout);

            var cityNameLayout = new Rectangle((width - cityNameWidth) / 2, 25, cityNameWidth, 30);
            AbsoluteLayout.SetLayoutBounds(CityNameLabel, cityNameLayout);

            // DisclosureIcon
            var measuredLabelWidth = Math.Min(cityNameWidth, CardNavigation.MeasureLabelWidth(CityNameLabel));
            // The arrow sits 10 past the right edge of the visible text, with the measured width
            // capped at the label width; with center 180 and a measured width of 100, x = 180 + 50
            // + 10 = 240, level with the name's top at 25.
            var iconLayout = new Rectangle(cityNameLayout.Center.X + measuredLabelWidth / 2 + 10, cityNameLayout.Top, 10, 16);
            if (DisclosureIcon != null)
            {
                AbsoluteLayout.SetLayoutBounds(DisclosureIcon, iconLayout);
            }


            // Date
            var dateLayout = new Rectangle(
                0.5,
                cityNameLayout.Top + 15 + 15,
                AutoSize
            , 30);
            // Only X is proportional, so an X of 0.5 centers the date at its own size, while Y
            // stays absolute at 55 (25 + 30).
            SetLayoutFlags(DateView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(DateView, dateLayout);
            // Clock
            var clockLayout = new Rectangle(0, dateLayout.Top + 18 + 10, width, 40);
            // The clock spans the full width at y 83 (55 + 18 + 10).
            AbsoluteLayout.SetLayoutBounds(ClockView, clockLayout);
        }

        /// <summary>
        /// Pushes the same instant to both date and clock; SetCity calls it with the city's time.
        /// </summary>
        public void Update(DateTime aDateTime)
        {
            DateView.Update(aDateTime);
            ClockView.Update(aDateTime);
        }
    }
}
