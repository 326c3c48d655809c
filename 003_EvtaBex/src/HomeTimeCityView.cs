/*
 * Builds a home-city clock panel from fixed-position children in an AbsoluteLayout: the city name,
 * the date, a digital clock with seconds, a UTC offset label with a DST indicator image, a
 * separator line, and a daylight-saving block with a caption, a range or status text and a setting
 * button. The constructor places every child at first-guess coordinates. ApplyLayout later moves
 * them using font metrics and text widths measured through the IDependencyUtils service. Update
 * takes a time, refreshes the date and clock, rebuilds the offset and DST texts from the assigned
 * City, and reruns ApplyLayout only when the hour's digit count or the offset text changes. Update
 * does nothing until City is set, and button clicks are passed on through DSTButtonClicked.
 */
using System;
using System.Globalization;

using SyraZo;
using DORDARIO_UI_Kit;

using Xamarin.Forms;

using EvtaBex.Resx;

namespace EvtaBex
{
    internal class HomeTimeCityView : ContentView, IDordarioClockView
    {
        /// <summary>
        /// Layout constants are in layout units. LEFT_MARGIN is both the left inset and, doubled,
        /// the total horizontal inset of the separator. DST_HEIGHT is the height of the block below
        /// the separator that is added to the view's HeightRequest.
        /// </summary>
        private const double LEFT_MARGIN = 15;
        private const double DST_HEIGHT = 59.5;

        private const double CITY_NAME_HEIGHT = 20;
        private const double CITY_NAME_MIN_HEIGHT = 12;

        private const double DATE_HEIGHT = 23;

        private const double CLOCK_HEIGHT = 50;

        private const double TEXT_SIZE = 11;

        private const double BUTTON_HEIGHT = 28;

        /// <summary>
        /// Raised from SummertimeButton_Clicked with the button as sender, so subscribers see the
        /// WorldTimeDSTButton rather than this view.
        /// </summary>
        internal event EventHandler DSTButtonClicked;

        private City mCity;

        private DordarioLabel       mCityCaption;
        private DordarioDateView    mDateView;
        private DordarioDigitalClockView mClockView;

        private DordarioLabel mTimezoneLabel;
        private DordarioImage mDstIndicator;

        private DordarioSeparator mSeparator;

        private DordarioLabel mSummertimeCaption;
        private DordarioLabel mSummertimeRange;

        private WorldTimeDSTButton   mSummertimeButton;

        /// <summary>
        /// Starts at 0, which no real hour can produce (it is always 1 or 2). The first Update
        /// therefore always sees a change and runs ApplyLayout.
        /// </summary>
        private int mOldHourDigits;

        /// <summary>
        /// A fixed culture keeps the offset digits and the formatted DST dates independent of the
        /// device culture.
        /// </summary>
        static private readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        /// <summary>
        /// Write-only. A null value clears mCity but leaves the caption text and button visibility
        /// as they were, and Update then returns without drawing anything.
        /// </summary>
        internal City City
        {
            set
            {
                mCity = value;

                if(mCity != null)
                {
                    mCityCaption.Text = mCity.CityName;
                    // The DST setting button is shown only for cities whose EnabledDstSetting is
                    // true. The range text stays visible either way.
                    mSummertimeButton.IsVisible = mCity.EnabledDstSetting;
                }
            }
        }

        /// <summary>
        /// As a field initializer, this runs before the constructor body, so the font-metric calls
        /// below can already use mUtil.
        /// </summary>
        private readonly IDependencyUtils mUtil = DependencyService.Get<IDependencyUtils>();

        /// <summary>
        /// aWidth fixes WidthRequest and the separator width. isChina selects the DST icon and
        /// forces black text after the theme colors are applied. Positions set here are provisional
        /// until ApplyLayout runs.
        /// </summary>
        public HomeTimeCityView(double aWidth, bool isChina)
        {
            Log.Debug("", "HomeTimeCityView.HomeTimeCityView({0})", aWidth);

            IDordarioTheme theme = App.Model.AppTheme();

            mCityCaption = new DordarioLabel
            {
                AutomationId = "ATLabel_CityCaption",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_REGULAR),
                FontSize = CITY_NAME_HEIGHT,
                TextColor  = theme.GetTextColor(DordarioLabel.ThemeKey),
                MinimumFontSize = CITY_NAME_MIN_HEIGHT,
                MaxLines = 1,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.Marquee
            };
            // AutoSize width and height with no layout flags mean absolute coordinates and natural
            // size. Every child below follows this same pattern.
            Rectangle cityrect = new Rectangle(LEFT_MARGIN, 0,
                                               AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mCityCaption, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mCityCaption, cityrect);

            mDateView = new DordarioDateView
            {
                AutomationId = "ATDate_DateView",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = DATE_HEIGHT,
                TextColor = theme.GetTextColor(DordarioDateView.ThemeKey)
            };
            Rectangle daterect = new Rectangle(LEFT_MARGIN, 62,
                                               AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mDateView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mDateView, daterect);

            mClockView = new DordarioDigitalClockView
            {
                AutomationId = "ATClock_ClockView",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = CLOCK_HEIGHT,
                TextColor = theme.GetTextColor(DordarioDigitalClockView.ThemeKey),
                IsSecondTimeVisible = true,
                SecondFontSize = 25,
            };
            // Provisional top of the clock. The timezone label sits at 87.8 + 50 - 11 = 126.8, so
            // its bottom roughly lines up with the bottom of the clock's text box.
            double topColon = 87.8;
            Rectangle clockrect = new Rectangle(LEFT_MARGIN, topColon,
                                                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mClockView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mClockView, clockrect);

            mTimezoneLabel = new DordarioLabel
            {
                AutomationId = "ATLabel_Timezone",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = TEXT_SIZE,
                TextColor = theme.GetTextColor(AppTheme.COLOR_WORLD_HOME_TIMEZONE),
                Text = AppResources.utc + "+0"
            };
            // The x offsets 175 and 229 are fixed guesses. ApplyLayout replaces them with offsets
            // based on the measured clock width.
            Rectangle tzrect = new Rectangle(LEFT_MARGIN + 175, topColon + CLOCK_HEIGHT - TEXT_SIZE,
                                             AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mTimezoneLabel, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mTimezoneLabel, tzrect);

            string dstIcon = isChina ? "alb_icon_dst" : "cmn_icon_dst";
            mDstIndicator = new DordarioImage
            {
                AutomationId = "ATImage_DSTIndicator",
                Aspect = Aspect.Fill,
                WidthRequest = BUTTON_HEIGHT,
                HeightRequest = 12.0,
                Source = dstIcon
            };

            Rectangle dstrect = new Rectangle(LEFT_MARGIN + 229, topColon + CLOCK_HEIGHT - TEXT_SIZE,
                                             AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mDstIndicator, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mDstIndicator, dstrect);

            // The clock view receives the indicator image. The image is still added to this layout
            // separately below, and it is positioned by this view.
            mClockView.SetDstImage(mDstIndicator);

            // The separator is 10 below the clock box: 87.8 + 50 + 10 = 147.8. The view's total
            // height becomes 147.8 + 59.5 = 207.3.
            double topSeparator = topColon + CLOCK_HEIGHT + 10;
            mSeparator = new DordarioSeparator()
            {
                HeightRequest = 0.5,
                BackgroundColor = theme.GetBackgroundColor(DordarioSeparator.ThemeKey)
            };
            Rectangle seprect = new Rectangle(LEFT_MARGIN, topSeparator,
                                              aWidth - LEFT_MARGIN * 2, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSeparator, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSeparator, seprect);

            mSummertimeCaption = new DordarioLabel
            {
                AutomationId = "ATLable_SummertimeCaption",
                FontSize = TEXT_SIZE,
                TextColor = theme.GetTextColor(AppTheme.COLOR_WORLD_HOME_SUMMERTIME),
                Text = AppResources.summer_time_dst,
            };

            // The caption's top is 147.8 + 11 - 0.5 = 158.3.
            Rectangle captionrect = new Rectangle(LEFT_MARGIN, topSeparator + TEXT_SIZE - 0.5,
                                                  AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSummertimeCaption, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSummertimeCaption, captionrect);

            mSummertimeRange = new DordarioLabel
            {
                AutomationId = "ATLabel_SummertimeRange",
                DesignFont = theme.GetDesignFont(AppTheme.FONT_ALPHA_LIGHT),
                FontSize = TEXT_SIZE,
                TextColor = theme.GetTextColor(AppTheme.COLOR_WORLD_HOME_SUMMERTIME),
                Text = AppResources.no_dst,
            };

            // This is the vertical step from the caption to the range text: the text size minus
            // the caption font's descent, plus 15. For example, a descent of 3 gives (11 - 3) + 15
            // = 23, which puts the range at 181.3.
            double delta = (TEXT_SIZE - mUtil.GetFontMetricsDescent(mSummertimeCaption.DesignFont,
                                                                    mSummertimeCaption.FontSize)) +
                            LEFT_MARGIN;
            Rectangle rangerect = new Rectangle(LEFT_MARGIN, topSeparator + TEXT_SIZE - 0.5 + delta,
                                                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSummertimeRange, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSummertimeRange, rangerect);

            mSummertimeButton = new WorldTimeDSTButton
            {
                AutomationId = "ATButton_Summertime"
            };
            mSummertimeButton.Clicked += (this.SummertimeButton_Clicked);

            double delta2 = TEXT_SIZE - mUtil.GetFontMetricsDescent(mSummertimeRange.DesignFont,
                                                                    mSummertimeRange.FontSize);
            // The button's top is placed so its 28-unit height ends near the range text's
            // baseline. With a descent of 3 again, 181.3 + (11 - 3) - 28 = 161.3. Its x position
            // leaves 75 units plus the margin at the right edge.
            double buttony = topSeparator + TEXT_SIZE - 0.5 + delta + delta2 - BUTTON_HEIGHT;
            Rectangle buttonrect = new Rectangle(aWidth - LEFT_MARGIN - 75, buttony,
                                                 AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSummertimeButton, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSummertimeButton, buttonrect);

            // Children are added in this order, and later children draw over earlier ones where
            // their bounds overlap.
            AbsoluteLayout layout = new AbsoluteLayout();

            layout.Children.Add(mCityCaption);
            layout.Children.Add(mDateView);
            layout.Children.Add(mClockView);
            layout.Children.Add(mTimezoneLabel);
            layout.Children.Add(mDstIndicator);
            layout.Children.Add(mSeparator);
            layout.Children.Add(mSummertimeCaption);
            layout.Children.Add(mSummertimeRange);
            layout.Children.Add(mSummertimeButton);

            Content = layout;
            WidthRequest = aWidth;
            HeightRequest = topSeparator + DST_HEIGHT;

            // These black overrides run after the theme colors, so they replace them. The
            // separator and the button keep their theme look.
            if(isChina)
            {
                mCityCaption.TextColor = Color.Black;
                mDateView.TextColor = Color.Black;
                mClockView.TextColor = Color.Black;
                mTimezoneLabel.TextColor = Color.Black;
                mSummertimeCaption.TextColor = Color.Black;
                mSummertimeRange.TextColor = Color.Black;
            }
        }

        /// <summary>
        /// The finalizer runs only when the view is garbage collected. It detaches the click
        /// handler from the button.
        /// </summary>
        ~HomeTimeCityView()
        {
            mSummertimeButton.Clicked -= (this.SummertimeButton_Clicked);
        }

        /// <summary>
        /// Repositions the clock, timezone label, DST indicator, separator, DST texts and button
        /// from measured font metrics, then calls UpdateChildrenLayout so the new bounds take
        /// effect. Update calls it when the hour digit count or the offset text changes.
        /// </summary>
        internal void ApplyLayout()
        {
            Log.Debug("", "HomeTimeCityView.ApplyLayout()");

            double daterow = mUtil.GetFontMetricsDescent(mDateView.DesignFont,
                                                         mDateView.FontSize);

            DordarioLabel label = mClockView.HourView;
            // The value of GetHeight2 for the hour label, minus that label's descent, gives
            // headingDescent. This is then subtracted from CLOCK_HEIGHT to get timeHeight.
            double headingHeight = mUtil.GetHeight2(label, -1);
            double subDescent = mUtil.GetFontMetricsDescent(label.DesignFont,
                                                            label.FontSize);

            double headingDescent = headingHeight - subDescent;
            double timeHeight = (CLOCK_HEIGHT) -
                                (headingDescent);

            // The clock's top is derived from the date row's descent and timeHeight. For example,
            // a date descent of 5 and a timeHeight of 30 give 85 - 5 + 10 - 30 = 60.
            double topColon = 85 - daterow + 10 - timeHeight;
            Rectangle clockrect = new Rectangle(LEFT_MARGIN, topColon,
                                                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mClockView, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mClockView, clockrect);

            // The width is taken from sample strings, so the timezone label moves only when the
            // hour's digit count changes, not on every tick.
            double maxWidth = GetMaxWidth(mClockView);
            double clockDescent = GetFontMetricDescent(mClockView);
            double tzheight = mUtil.GetFontMetricsDescent(mTimezoneLabel.DesignFont,
                                                          mTimezoneLabel.FontSize);
            double tzheihgt2 = TEXT_SIZE;
            double offset = CITY_NAME_MIN_HEIGHT;
            // The label's y comes from the clock's current Bounds.Bottom, adjusted by the clock
            // descent, the label descent and a 12-unit offset. Its x leaves a 20-unit gap after
            // the measured clock width.
            double tzy = mClockView.Bounds.Bottom - clockDescent + tzheight - offset;
            Rectangle tzrect = new Rectangle(LEFT_MARGIN + maxWidth + CITY_NAME_HEIGHT, tzy,
                                             AbsoluteLayout.AutoSize, tzheihgt2);
            AbsoluteLayout.SetLayoutFlags(mTimezoneLabel, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mTimezoneLabel, tzrect);

            double textWidth = mUtil.GetMeasureText(mTimezoneLabel);
            // With a text height of 11 and an offset of 12, this moves the indicator 0.5 above the
            // label's top. The indicator is drawn 28 wide and 12 high, 10 units to the right of
            // the measured offset text.
            double dsty = tzy + (tzheihgt2 - offset) / 2;
            Rectangle dstrect = new Rectangle(LEFT_MARGIN + maxWidth + CITY_NAME_HEIGHT + textWidth + 10,
                                             dsty, BUTTON_HEIGHT, offset);
            AbsoluteLayout.SetLayoutFlags(mDstIndicator, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mDstIndicator, dstrect);

            // Sets the seconds label's bottom margin after the clock's bounds are assigned, then
            // forces the clock to relayout internally.
            LayoutClockView(mClockView);

            // The layout below the clock repeats the constructor's scheme. Here the separator
            // width comes from the actual Width instead of the constructor's aWidth.
            double topSeparator = topColon + CLOCK_HEIGHT + 10;
            Rectangle seprect = new Rectangle(LEFT_MARGIN, topSeparator,
                                              Width - LEFT_MARGIN * 2, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSeparator, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSeparator, seprect);

            Rectangle captionrect = new Rectangle(LEFT_MARGIN, topSeparator + TEXT_SIZE - 0.5,
                                                  AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSummertimeCaption, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSummertimeCaption, captionrect);

            double delta = (TEXT_SIZE - mUtil.GetFontMetricsDescent(mSummertimeCaption.DesignFont,
                                                                    mSummertimeCaption.FontSize)) +
                            LEFT_MARGIN;
            Rectangle rangerect = new Rectangle(LEFT_MARGIN, topSeparator + TEXT_SIZE - 0.5 + delta,
                                                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSummertimeRange, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSummertimeRange, rangerect);

            // Unlike in the constructor, the button is anchored to the laid-out bottom of the
            // range label. It ends at that label's bottom minus its font descent.
            double delta2 = mUtil.GetFontMetricsDescent(mSummertimeRange.DesignFont,
                                                        mSummertimeRange.FontSize);
            double buttony = mSummertimeRange.Bounds.Bottom - delta2 - BUTTON_HEIGHT;
            Rectangle buttonrect = new Rectangle(WidthRequest - LEFT_MARGIN - 75, buttony,
                                                 AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutFlags(mSummertimeButton, AbsoluteLayoutFlags.None);
            AbsoluteLayout.SetLayoutBounds(mSummertimeButton, buttonrect);

            UpdateChildrenLayout();
        }

        /// <summary>
        /// Skips all work while no city is set or the view is hidden. Hidden views keep their old
        /// texts until the next visible Update.
        /// </summary>
        public void Update(DateTime aDateTime)
        {
            if (mCity == null || !IsVisible)
                return;

            CityTimeInfo cityTimeInfo = mCity.CityTimeInfo;

            mDateView.Update(aDateTime);

            mClockView.IsEnableSummerTime = cityTimeInfo.Dst;
            mClockView.Update(aDateTime);

            // The digit count follows the city's own time in CityTimeInfo, not the aDateTime
            // argument. For example, 9:59 becomes 10:00 when the count goes from 1 to 2, which
            // triggers a relayout.
            int hourDigits = cityTimeInfo.DateTime.Hour < 10 ? 1 : 2;
            bool doChanged = hourDigits != mOldHourDigits;
            mOldHourDigits = hourDigits;

            string buf = "";
            string utcBuf = AppResources.utc;
            // TimeZone is treated as minutes. C# remainder keeps the dividend's sign, so Abs is
            // needed: for -210, -210 % 60 is -30, which gives 30.
            int diff = Math.Abs(cityTimeInfo.TimeZone % 60);
            if (diff == 0)
            {
                // For whole hours, the three-section format writes positive values with "+",
                // negative values with "-" and zero as "+0". For example, 120 gives "+2", -300
                // gives "-5" and 0 gives "+0".
                buf = utcBuf + (cityTimeInfo.TimeZone / 60).ToString("+##;-##;+0", CULTUREINFO_US);
            }
            else
            {
                // Integer division truncates toward zero, so the sign is written explicitly
                // instead of being taken from hour. For -30, hour is 0, and the negative branch
                // still produces "-0:30". For 330 the result is "+5:30", and for -210 it is
                // "-3:30".
                int hour = cityTimeInfo.TimeZone / 60;
                if (cityTimeInfo.TimeZone >= 0)
                {
                    buf = utcBuf + string.Format("+{0:#0}:{1:00}", hour, diff);
                }
                else
                {
                    buf = utcBuf + string.Format("-{0:#0}:{1:00}", -hour, diff);
                }
            }
            // A text change marks the layout as dirty because the DST indicator's x depends on the
            // measured width of this label.
            if (buf != mTimezoneLabel.Text)
            {
                mTimezoneLabel.Text = buf;
                doChanged = true;
            }

            string summertimeRange = "";
            double opacity = 0;
            DstPeriod period = mCity.DstPeriod;
            // With no DST or fixed DST, a status word is shown at half opacity. Only a dated
            // period can reach full opacity, and only when the setting is Auto.
            if(period.Type == CityConstants.DstPeriodType.NoDst)
            {
                summertimeRange = AppResources.no_dst;
                opacity = .5;
            }
            else if(period.Type == CityConstants.DstPeriodType.FixedDst)
            {
                summertimeRange = AppResources.dst;
                opacity = .5;
            }
            else
            {
                // Both dates use the format string from resources, applied with the US culture.
                // They are joined as "begin / end", with the '/' passed as argument {2}.
                string format = AppResources.yyyy_mm_dd;
                string begin = period.Begin.ToString(format, CULTUREINFO_US);
                string end = period.End.ToString(format, CULTUREINFO_US);

                summertimeRange = String.Format("{0} {2} {1}", begin, end, '/');
                if(mCity.DstSetting == CityConstants.DstSetting.Auto)
                {
                    opacity = 1;
                }
                else
                {
                    opacity = 0.5;
                }
            }

            if(summertimeRange != mSummertimeRange.Text)
            {
                mSummertimeRange.Text = summertimeRange;
            }

            string value = "";
            // Any DstSetting outside these three cases leaves value empty, and the button then
            // shows no text.
            switch(mCity.DstSetting)
            {
                case CityConstants.DstSetting.Auto:
                    value = AppResources.auto;
                    break;
                case CityConstants.DstSetting.On:
                    value = AppResources.on_a;
                    break;
                case CityConstants.DstSetting.Off:
                    value = AppResources.off_a;
                    break;
            }

            // The range opacity is written only inside this block, when the button text changes.
            // Opacity changes caused by a different period type alone wait until the button text
            // also changes.
            if(value != mSummertimeButton.Text)
            {
                mSummertimeRange.Opacity = opacity;
                mSummertimeButton.Text = value;
            }

            if (doChanged)
                ApplyLayout();
        }

        /// <summary>
        /// Forwards the click only when there are subscribers. There is no other handling here.
        /// </summary>
        void SummertimeButton_Clicked(object sender, EventArgs e)
        {
            if (DSTButtonClicked != null)
                DSTButtonClicked(sender, e);
        }

        /// <summary>
        /// Gives the seconds label a bottom margin equal to the hour font's descent minus the
        /// seconds font's descent. For example, descents of 12 and 6 give a margin of 6.
        /// ForceLayout makes the clock apply the margin right away.
        /// </summary>
        private void LayoutClockView(DordarioDigitalClockView aClockView)
        {
            DordarioLabel hour = aClockView.HourView;
            DordarioLabel second = aClockView.SecondView;

            double hourDescent = mUtil.GetFontMetricsDescent(hour.DesignFont, hour.FontSize);
            double secondDescent = mUtil.GetFontMetricsDescent(second.DesignFont, second.FontSize);

            double delta = hourDescent - secondDescent;
            second.Margin = new Thickness(0, 0, 0, delta);
            aClockView.ForceLayout();
        }

        /// <summary>
        /// Measures the clock's sample strings for hour, separator, minute and second with each
        /// label's own font and size, and sums the four widths. The two-digit hour sample is used
        /// when the current hour text is longer than one character.
        /// </summary>
        private double GetMaxWidth(DordarioDigitalClockView aClockView)
        {
            DordarioLabel hour = aClockView.HourView;
            DordarioLabel minute = aClockView.MinuteView;
            DordarioLabel second = aClockView.SecondView;
            DordarioLabel colon = aClockView.SeparatorView;

            string testHour = hour.Text.Length > 1 ?
                DordarioDigitalClockView.TEST_HOUR2 : DordarioDigitalClockView.TEST_HOUR1;

            double widthHour = mUtil.GetMeasureText(testHour, hour.DesignFont,
                                                              hour.FontSize);
            double widthColon = mUtil.GetMeasureText(DordarioDigitalClockView.TEST_SEPARATOR, colon.DesignFont,
                                                                                           colon.FontSize);
            double widthMinute = mUtil.GetMeasureText(DordarioDigitalClockView.TEST_MINUTE, minute.DesignFont,
                                                                                         minute.FontSize);
            double widthSecond = mUtil.GetMeasureText(DordarioDigitalClockView.TEST_SECOND, second.DesignFont,
                                                                                         second.FontSize);

            return widthHour + widthColon + widthMinute + widthSecond;
        }

        /// <summary>
        /// Returns the descent of the hour label's font. ApplyLayout uses it as the clock's descent
        /// when placing the timezone label.
        /// </summary>
        private double GetFontMetricDescent(DordarioDigitalClockView aClockView)
        {
            DordarioLabel hour = aClockView.HourView;

            return mUtil.GetFontMetricsDescent(hour.DesignFont, hour.FontSize);
        }
    }
}
