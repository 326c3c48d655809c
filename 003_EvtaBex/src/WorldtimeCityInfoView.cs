/*
 * Builds a world-clock city panel and its daylight-saving sub-panel. WorldtimeCityInfoView places
 * a city name, clock, UTC offset label and DST icon in an AbsoluteLayout, and in WTCitySelected
 * mode it also shows country, date and an embedded WorldTimeDstInfoView. Callers set City and then
 * feed times through Update. Update refreshes each child, rebuilds the UTC offset text and re-runs
 * layout when that text or the hour's digit count changes. WorldTimeDstInfoView shows the city's
 * DST period and a setting button, refreshing about once a minute unless its City, visibility or
 * DST setting changes, and it relays button clicks through DSTButtonClicked.
 */
using System;

using Xamarin.Forms;

using DORDARIO_UI_Kit;
using SyraZo;

namespace EvtaBex
{
    /// <summary>
    /// Compact panel with a separator, a caption, the DST period text and a DST setting button, all
    /// positioned once in the constructor for the given width.
    /// </summary>
    internal class WorldTimeDstInfoView : ContentView, IDordarioClockView
    {
        const double TEXT_SIZE = 11;
        const double BOTTOM_MARGIN = 15;
        const double SUMMER_TIME_BUTTON_HEIGHT = 28;

        static readonly string FONT_NAME = DordarioLabel.ROBOTO_LIGHT;

        City mCity;
        DordarioLabel mSummertimeRange;
        WorldTimeDSTButton mSummertimeButton;

        public WorldTimeDstInfoView(double width, bool isChina)
        {
            // 背景のBoxViewはタッチイベントを拾わないようにする。
            InputTransparent = true;

            // Font 設定に問題があるらしく、FontMeticsを正しく取得出来ない。
            // 都度計算するしかないのだがそれでも文字がずれるので、取得した値で無理矢理補正する。
            // Androidは正常に取得できる。
            double fontmetricsDescent = DependencyService.Get<IDependencyUtils>().GetFontMetricsDescent(FONT_NAME, (float)TEXT_SIZE);

            var separator = new DordarioSeparator { Color = Color.FromHex("#015DA5") };
            separator.HeightRequest = 0.5;
            // The separator is a 0.5-high line at the top, inset 15 on each side, which is why its
            // width is the given width minus 30.
            AbsoluteLayout.SetLayoutBounds(separator, new Rectangle(WorldTimeDstInfoView.BOTTOM_MARGIN, 0, width - 30, 0.5));

            var height = SUMMER_TIME_BUTTON_HEIGHT;
            // The button sits inside the right margin. For width 360 it spans x 270 to 345 and y
            // 10.5 to 38.5, so its center is at y 24.5.
            var buttonRect = new Rectangle(width - BOTTOM_MARGIN - 75, 10.5, 75, height);

            // サマータイム 
            var captionLabel = new DordarioLabel
            {
                DesignFont = FONT_NAME,
                FontSize = TEXT_SIZE,
                TextColor = Color.White,
                Text = Resx.AppResources.summer_time_dst,
                AutomationId = "ATLabel_DstCaption"
            };
            double left = BOTTOM_MARGIN;
            // The caption is placed above the button center by 7.5 plus the text size and is
            // corrected by the measured descent. With center 24.5 this gives a top of 6 plus the
            // descent.
            double captionTop = buttonRect.Center.Y - 7.5 - TEXT_SIZE + fontmetricsDescent;
            AbsoluteLayout.SetLayoutBounds(captionLabel, new Rectangle(left, captionTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // サマータイム開始・終了
            mSummertimeRange = new DordarioLabel
            {
                DesignFont = FONT_NAME,
                FontSize = TEXT_SIZE,
                TextColor = Color.White,
                Text = Resx.AppResources.dst_setting_rule_format,
                AutomationId = "ATLabel_DstRule"
            };
            // The range label mirrors the caption below the center. With center 24.5 its top is 32
            // minus the descent.
            double rangeTop = buttonRect.Center.Y + 7.5 - fontmetricsDescent;
            AbsoluteLayout.SetLayoutBounds(mSummertimeRange, new Rectangle(left, rangeTop, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // サマータイムボタン
            mSummertimeButton = new WorldTimeDSTButton
            {
                IsVisible = false,
                AutomationId = "ATButton_Dst"
            };
            // The button starts hidden. Update shows and enables it only when the city's
            // EnabledDstSetting is true.
            mSummertimeButton.Clicked += MSummertimeButton_Clicked;
            AbsoluteLayout.SetLayoutBounds(mSummertimeButton, buttonRect);

            // コンテナに追加。
            var layout = new AbsoluteLayout
            {
                Children =
                {
                    separator,
                    captionLabel,
                    mSummertimeRange,
                    mSummertimeButton
                }
            };

            // The isChina variant switches both labels to black; otherwise they stay white.
            if (isChina)
            {
                captionLabel.TextColor = Color.Black;
                mSummertimeRange.TextColor = Color.Black;
            }
            Content = layout;
        }

        /// <summary>
        /// Detaches the click handler attached in the constructor.
        /// </summary>
        ~WorldTimeDstInfoView()
        {
            mSummertimeButton.Clicked -= MSummertimeButton_Clicked;
        }

        /// <summary>
        /// Fixed panel height. WorldtimeCityInfoView adds it into its own height and sizes this
        /// panel's bounds so they come out to exactly this value.
        /// </summary>
        public static double GetViewHeight()
        {
            return 53.5d;
        }

        public City City
        {
            set
            {
                mCity = value;
                // Resetting the last update time makes the next Update refresh at once, because
                // the gap from MinValue is far above one minute.
                mLastUpdateTime = DateTime.MinValue;
            }
            get
            {
                return mCity;
            }
        }

        public event EventHandler DSTButtonClicked;

        internal WorldTimeDSTButton SummertimeButton
        {
            get { return mSummertimeButton; }
        }

        /// <summary>
        /// MinValue marks that no refresh has happened yet, so the first Update always refreshes.
        /// </summary>
        DateTime mLastUpdateTime = DateTime.MinValue;
        CityConstants.DstSetting mLastDstSetting;

        /// <summary>
        /// Dates are formatted with en-US culture, so the device culture does not change the output
        /// of the resource date pattern.
        /// </summary>
        readonly System.Globalization.CultureInfo CULTUREINFO_US = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// This hides ContentView.IsVisible, so only calls made through a
        /// WorldTimeDstInfoView-typed reference reset the refresh throttle. Calls through a
        /// base-typed reference only change visibility.
        /// </summary>
        public new bool IsVisible
        {
            set
            {
                base.IsVisible = value;
                mLastUpdateTime = DateTime.MinValue;
            }
            get
            {
                return base.IsVisible;
            }
        }

        /// <summary>
        /// Does nothing while City is null. Otherwise it refreshes only at second zero, when the
        /// time differs from the last refresh by more than 60 seconds in either direction, or when
        /// the DST setting changed.
        /// </summary>
        public void Update(DateTime aDateTime)
        {
            if (City == null)
            {
                return;
            }
            // Example: a last refresh at 12:00:30 and a call at 12:00:45 give 15000 ms, so nothing
            // changes unless the setting changed. A call at 12:01:00 refreshes because Second is
            // 0.
            var ms = (aDateTime.Ticks - mLastUpdateTime.Ticks) / TimeSpan.TicksPerMillisecond;
            if (aDateTime.Second == 0 || Math.Abs(ms) > 60 * 1000 || City.DstSetting != mLastDstSetting)
            {
                var dstPeriod = City.DstPeriod;

                // No-DST and fixed-DST cities show a fixed resource text dimmed to half opacity.
                if (dstPeriod.Type == CityConstants.DstPeriodType.NoDst)
                {
                    mSummertimeRange.Text = Resx.AppResources.no_dst;
                    mSummertimeRange.Opacity = 0.5f;
                }
                else if (dstPeriod.Type == CityConstants.DstPeriodType.FixedDst)
                {
                    mSummertimeRange.Text = Resx.AppResources.dst;
                    mSummertimeRange.Opacity = 0.5f;
                }
                else
                {
                    string dateformat = Resx.AppResources.yyyy_mm_dd;
                    string dateBegin = dstPeriod.Begin.ToString(dateformat, CULTUREINFO_US);
                    string dateEnd = dstPeriod.End.ToString(dateformat, CULTUREINFO_US);
                    string rangeseparator = Resx.AppResources.utc_range_separator;
                    // The placeholder order puts the separator between the two dates: begin,
                    // separator, end.
                    mSummertimeRange.Text = string.Format("{0} {2} {1}", dateBegin, dateEnd, rangeseparator);
                    // The date range is shown at full opacity only for the Auto setting; On or Off
                    // dims it.
                    if (City.DstSetting == CityConstants.DstSetting.Auto)
                    {
                        mSummertimeRange.Opacity = 1;
                    }
                    else
                    {
                        mSummertimeRange.Opacity = 0.5f;
                    }
                }

                // There is no default case, so a setting other than these three leaves the button
                // text unchanged.
                switch (City.DstSetting)
                {
                    case CityConstants.DstSetting.Auto:
                        mSummertimeButton.Text = Resx.AppResources.auto;
                        break;
                    case CityConstants.DstSetting.On:
                        mSummertimeButton.Text = Resx.AppResources.on_a;
                        break;
                    case CityConstants.DstSetting.Off:
                        mSummertimeButton.Text = Resx.AppResources.off_a;
                        break;
                }

                // サマータイムボタン
                var isSummerTimeSettingEnabled = City.EnabledDstSetting;
                mSummertimeButton.IsVisible = isSummerTimeSettingEnabled;
                mSummertimeButton.IsEnabled = isSummerTimeSettingEnabled;

                // Stored last, so the next call's time gap and setting comparison both start from
                // this refresh.
                mLastUpdateTime = aDateTime;
                mLastDstSetting = City.DstSetting;
            }
        }

        private void MSummertimeButton_Clicked(object sender, EventArgs e)
        {
            // Forwards the button's own sender and arguments, so handlers receive the button
            // rather than this view.
            DSTButtonClicked?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// City panel with two hand-computed layouts selected by ViewType. Every position is set
    /// through AbsoluteLayout bounds in the Apply methods.
    /// </summary>
    internal class WorldtimeCityInfoView : ContentView, IDordarioClockView
    {
        const double CITY_NAME_TEXT_SIZE = 20;

        const double CITY_NAME_TEXT_MIN_SIZE = 12;
        const double COUNTRY_NAME_TEXT_SIZE = 12;
        const double DATE_TEXT_SIZE = 23;
        const double TIMEZONE_TEXT_SIZE = 11;
        const double CLOCK_TEXT_SIZE = 50;
        const double CLOCK_SECOND_TEXT_SIZE = 25;

        const double TIMEZONE_LEFT_MARGIN = 20;
        const double TIMEZONE_RIGHT_MARGIN = 10;
        const double DST_INFO_TOP_MARGIN = 10;

        static readonly string FONT_NAME = DordarioLabel.ROBOTO_LIGHT;
        static readonly string CITY_COUNTRY_FONT_NAME = DordarioLabel.ROBOTO_REGULAR;

        /// <summary>
        /// Default shows city, clock, offset label and DST icon. WTCitySelected also shows country,
        /// date and the DST info panel.
        /// </summary>
        public enum InfoViewType { Default, WTCitySelected }

        InfoViewType mViewType;
        City mCity;
        
        AbsoluteLayout mLayout;

        DordarioLabel mCityCaption;
        DordarioLabel mCountryCaption;
        DordarioDateView mDateView;
        DordarioDigitalClockView mClockView;

        DordarioLabel mTimezoneLabel;
        DordarioImage mDstIndicator;

        public InfoViewType ViewType
        {
            get
            {
                return mViewType;
            }
            set
            {
                // Only a real change of type marks layout as needed. Setting the same value still
                // reapplies HeightRequest, but LayoutViews then does nothing unless a size change
                // already set the flag.
                mNeedsLayout = !(mViewType == value);
                mViewType = value;
                switch (mViewType)
                {
                    case InfoViewType.Default:
                        // Both cases use ViewHeight, which already depends on the type: 110 for
                        // Default and 208.5 for WTCitySelected.
                        HeightRequest = ViewHeight;
                        break;
                    case InfoViewType.WTCitySelected:
                        HeightRequest = ViewHeight;
                        break;
                }
                LayoutViews();
            }
        }

        public City City 
        {
            set
            {
                mCity = value;
                // Requires a non-null city, because UpdateCity reads its names and time
                // immediately. The timezone label is then hidden for cities whose IsVisibleDate is
                // false.
                UpdateCity();
                mTimezoneLabel.IsVisible = mCity.IsVisibleDate;
            }
            get
            {
                return mCity;
            }
        }

        /// <summary>
        /// Shown only in the WTCitySelected layout. It is public so callers can reach its
        /// DSTButtonClicked event.
        /// </summary>
        public WorldTimeDstInfoView DstInfoView { get; private set; }

        /// <summary>
        /// Starts true so the first LayoutViews call applies a layout.
        /// </summary>
        bool mNeedsLayout = true;
        Double mOldWidth = -1;
        Double mOldHeight = -1;
        /// <summary>
        /// Hour digit count from the last layout or update. A change between 1 and 2 digits makes
        /// Update force a relayout.
        /// </summary>
        int mOldHourDigits = 1;

        public WorldtimeCityInfoView(double width, bool isChina)
        {
            // 背景のBoxViewはタッチイベントを拾わないようにする。
            InputTransparent = true;

            // 都市名
            mCityCaption = new DordarioLabel
            {
                DesignFont = CITY_COUNTRY_FONT_NAME,
                FontSize = CITY_NAME_TEXT_SIZE,
                TextColor = Color.White,
                MinimumFontSize = CITY_NAME_TEXT_MIN_SIZE,
                MaxLines = 1,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.END,
                AutomationId = "ATLabel_City"
            };

            // 国名
            mCountryCaption = new DordarioLabel
            {
                DesignFont = CITY_COUNTRY_FONT_NAME,
                FontSize = COUNTRY_NAME_TEXT_SIZE,
                TextColor = Color.White,
                MaxLines = 1,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.END,
                AutomationId = "ATLabel_Country"
            };

            // 日付
            mDateView = new DordarioDateView
            {
                DesignFont = FONT_NAME,
                FontSize = DATE_TEXT_SIZE,
                TextColor = Color.White,
                AutomationId = "ATLabel_Date"
            };

            mClockView = new DordarioDigitalClockView
            {
                DesignFont = FONT_NAME,
                FontSize = CLOCK_TEXT_SIZE,
                IsSecondTimeVisible = true,
                SecondFontSize = CLOCK_SECOND_TEXT_SIZE,
                TextColor = Color.White,
                AutomationId = "ATClock"
            };

            // Called right after the clock is created, so the seconds margin is set before the
            // first layout.
            LayoutClockView();

            // タイムゾーン
            mTimezoneLabel = new DordarioLabel
            {
                DesignFont = FONT_NAME,
                FontSize = TIMEZONE_TEXT_SIZE,
                TextColor = Color.White,
                Text = "",
                AutomationId = "ATLabel_Timezone"
            };

            // The icon source follows the color scheme; the isChina variant uses its own icon
            // together with black text.
            var dstImageSource = "cmn_icon_dst";
            if (isChina)
            {
                mCityCaption.TextColor = Color.Black;
                mCountryCaption.TextColor = Color.Black;
                mDateView.TextColor = Color.Black;
                mClockView.TextColor = Color.Black;
                mTimezoneLabel.TextColor = Color.Black;
                dstImageSource = "alb_icon_dst";
            }

            // DST
            mDstIndicator = new DordarioImage { Aspect = Aspect.Fill, Source = dstImageSource, AutomationId = "ATImage_Dst" };

            // The embedded DST panel gets the same width and color variant as this view.
            DstInfoView = new WorldTimeDstInfoView(width, isChina);

            // Clockにverticalでの描画位置と、Dstの位置を設定する。
            mClockView.SetDstImage(mDstIndicator);

            // コンテナに追加。
            var layout = new AbsoluteLayout
            {
                Children =
                {
                    mCityCaption,
                    mCountryCaption,
                    mDateView,
                    mClockView,
                    mTimezoneLabel,
                    mDstIndicator,
                    DstInfoView,
                },
            };
            mLayout = layout;
            Content = mLayout;
        }

        /// <summary>
        /// Sums text sizes and gaps in the same order the layout methods stack views. Default gives
        /// 20+20+50+20 = 110. WTCitySelected gives 20+10+12+20+23+10+50+10+53.5 = 208.5.
        /// </summary>
        public static double GetViewHeight(InfoViewType type)
        {
            if (type == InfoViewType.Default)
            {
                // 都市名・時間 = clockViewのheightRequest
                // 間隔だけ考えればOKという･･･。
                return CITY_NAME_TEXT_SIZE + 20 + CLOCK_TEXT_SIZE + 20;
            }
            else // 渡されたtypeがInfoViewType.WTCitySelectedであれば、WTCitySelected専用のViewHeightにする。
            {
                // 都市名・ 国名・日付・ 時間・Summer time表示
                return CITY_NAME_TEXT_SIZE + 10 + COUNTRY_NAME_TEXT_SIZE + 20 + DATE_TEXT_SIZE + 10 + CLOCK_TEXT_SIZE + 10 + WorldTimeDstInfoView.GetViewHeight();
            }
        }

        public double ViewHeight
        {
            get
            {
                return GetViewHeight(ViewType);
            }
        }

        /// <summary>
        /// Pushes the names and the city into the DST panel, which resets that panel's refresh
        /// throttle. It then runs a full Update with the city's own current time.
        /// </summary>
        void UpdateCity()
        {
            mCityCaption.Text = City.CityName;
            mCountryCaption.Text = City.CountryName;
            DstInfoView.City = City;
            Update(City.CityTimeInfo.DateTime);
        }

        /// <summary>
        /// The base layout runs first, and then a size change marks layout as needed. This method
        /// reads City.CityTimeInfo, so City must be set before the first layout pass.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            mNeedsLayout |= !DordarioViewUtils.IsSameSize(mOldWidth, mOldHeight, width, height);

            LayoutViews();

            mOldWidth = width;
            mOldHeight = height;
            // Storing the digit count keeps the next Update from re-triggering layout for the same
            // hour.
            mOldHourDigits = (City.CityTimeInfo.DateTime.Hour < 10) ? 1 : 2;
        }

        /// <summary>
        /// The flag is cleared before the layout is applied, so each request is applied once.
        /// forceLayout applies a layout even when nothing is flagged.
        /// </summary>
        public void LayoutViews(bool forceLayout = false)
        {
            if (mNeedsLayout || forceLayout)
            {
                mNeedsLayout = false;

                switch (ViewType)
                {
                    case InfoViewType.Default:
                        ApplyDefaultLayout();
                        break;
                    case InfoViewType.WTCitySelected:
                        ApplyWTCitySelectedLayout();
                        break;
                }
            }
        }

        void ApplyDefaultLayout()
        {
            // Hides the WTCitySelected-only views. DstInfoView goes through its own IsVisible,
            // which also resets its refresh throttle.
            mCountryCaption.IsVisible = false;
            mDateView.IsVisible = false;
            DstInfoView.IsVisible = false;

            // 描画サイズ決定
            var x = 15.0d;
            var y = 0.0d;
            var w = Width - 30;
            var h = AbsoluteLayout.AutoSize;
            var rect = new Rectangle(x, y, w, h);
            AbsoluteLayout.SetLayoutBounds(mCityCaption, rect);

            // 時刻
            
            var clockViewWidth = mClockView.GetMaxWidth();
            // clockViewとtimezoneLabelのHeightを違くして、clockViewを高くする。
            // そうすれば、clockViewの一番下から20～なら全部の都市で同じになるはず。
            var rect2 = new Rectangle(rect.X, rect.Y + mCityCaption.FontSize + 20, clockViewWidth, AbsoluteLayout.AutoSize);
            // The clock starts below the city name by the caption font size plus 20, and its width
            // is the value GetMaxWidth reports.
            AbsoluteLayout.SetLayoutBounds(mClockView, rect2);

            // タイムゾーン
            var timezoneWidth = mTimezoneLabel.GetMesureText(mTimezoneLabel.Text);

            // clockViewのmetric.Descentを取得しておく。
            var secondsMetricDescent = mClockView.GetFontMetricDescent();
            var tzDescent = mTimezoneLabel.GetFontMetricDescent();
            var tzFontSize = TIMEZONE_TEXT_SIZE;

            // The icon height is also used to lift the label top, so the label and icon share one
            // line.
            var imageSize = 12d;
            // timezoneLabelから出来るだけ離したいので、そうした。
            var top = ((mClockView.Bounds.Bottom - secondsMetricDescent) - imageSize) + tzDescent;

            // The label top is the clock bottom minus the clock's descent and the 12-unit icon
            // height, plus the label's own descent. The label starts 20 right of the clock and is
            // as wide as its measured text.
            var rect3 = new Rectangle(rect2.Right + TIMEZONE_LEFT_MARGIN, top, timezoneWidth, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(mTimezoneLabel, rect3);

            // Dst
            var iw = 28d;
            // The icon is centered on the label's text line: (12 - 11) / 2 lifts it 0.5 above the
            // label top. It sits 10 right of the label and measures 28 by 12.
            var timezoneImageTop = top - (imageSize - tzFontSize) / 2;
            var rect4 = new Rectangle(rect3.Right + TIMEZONE_RIGHT_MARGIN, timezoneImageTop, iw, imageSize);
            AbsoluteLayout.SetLayoutBounds(mDstIndicator, rect4);

            // Reapplies the seconds margin after the views have moved.
            LayoutClockView();
        }

        void ApplyWTCitySelectedLayout()
        {
            mCountryCaption.IsVisible = true;
            mDateView.IsVisible = true;
            DstInfoView.IsVisible = true;

            // 描画サイズ決定
            var x = 15.0d;
            var y = 0.0d;
            var w = Width - 30;
            var h = AbsoluteLayout.AutoSize;
            var cityRect = new Rectangle(x, y, w, h);
            AbsoluteLayout.SetLayoutBounds(mCityCaption, cityRect);

            // Each row sits below the previous one by its text size plus a gap. This puts the
            // country at 30, the date at 62 and the clock at 95, matching the terms in
            // GetViewHeight.
            var countryRect = new Rectangle(cityRect.Left, cityRect.Y + CITY_NAME_TEXT_SIZE + 10, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(mCountryCaption, countryRect);

            var dateRect = new Rectangle(countryRect.Left, countryRect.Y + COUNTRY_NAME_TEXT_SIZE + 20, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(mDateView, dateRect);

            // 時刻
            var clockViewTop = dateRect.Y + DATE_TEXT_SIZE + 10;
            var clockViewWidth = mClockView.GetMaxWidth();

            var clockRect = new Rectangle(dateRect.X, clockViewTop, clockViewWidth, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(mClockView, clockRect);

            // タイムゾーン
            var timezoneWidth = mTimezoneLabel.GetMesureText(mTimezoneLabel.Text);

            var secondsMetricDescent = mClockView.GetFontMetricDescent();
            var tzDescent = mTimezoneLabel.GetFontMetricDescent();
            var tzFontSize = TIMEZONE_TEXT_SIZE;
            var imageSize = 12d;
            // timezoneLabelから出来るだけ離したいので、そうした。
            var top = ((mClockView.Bounds.Bottom - secondsMetricDescent) - imageSize) + tzDescent;

            // The offset label and DST icon follow the same rules as in ApplyDefaultLayout,
            // aligned to the clock placed above.
            var timezoneRect = new Rectangle(clockRect.Right + TIMEZONE_LEFT_MARGIN, top, timezoneWidth, AbsoluteLayout.AutoSize);
            AbsoluteLayout.SetLayoutBounds(mTimezoneLabel, timezoneRect);

            var iw = 28d;
            var timezoneImageTop = top - (imageSize - tzFontSize) / 2;
            var imageRect = new Rectangle(timezoneRect.Right + TIMEZONE_RIGHT_MARGIN, timezoneImageTop, iw, imageSize);

            AbsoluteLayout.SetLayoutBounds(mDstIndicator, imageRect);

            // DstInfo
            var dstInfoViewTop = clockViewTop + CLOCK_TEXT_SIZE + DST_INFO_TOP_MARGIN;
            // The panel starts at 95 + 50 + 10 = 155 and gets the rest of ViewHeight, 208.5 - 155
            // = 53.5, which equals WorldTimeDstInfoView.GetViewHeight(). Changing a gap here
            // without changing GetViewHeight breaks that match.
            var dstInfoViewHeight = ViewHeight - dstInfoViewTop;
            var dstInfoViewRect = new Rectangle(0, dstInfoViewTop, Width, dstInfoViewHeight);
            AbsoluteLayout.SetLayoutBounds(DstInfoView, dstInfoViewRect);

            LayoutClockView();
        }

        /// <summary>
        /// Requires City to be set. The date, clock and DST panel are updated with the passed time,
        /// while the hour digits and the offset come from the city's own time info.
        /// </summary>
        public void Update(DateTime aDateTime)
        {
            var ci = City.CityTimeInfo;

            mDateView.Update(aDateTime);

            // The DST flag is pushed to the clock before its Update, so the same tick already uses
            // it.
            mClockView.IsEnableSummerTime = ci.Dst;
            mClockView.Update(aDateTime);

            DstInfoView.Update(aDateTime);

            // 時の桁数が更新されていたら、レイアウトを行う
            var hourDigits = (ci.DateTime.Hour < 10) ? 1 : 2;
            // Example: going from 9:59 to 10:00 changes the digit count from 1 to 2 and forces a
            // relayout.
            bool layoutViews = !(hourDigits == mOldHourDigits);
            mOldHourDigits = hourDigits;

            string text = "";

            string utc = Resx.AppResources.utc;

            // TimeZone is treated as minutes from UTC. The minute part is taken as an absolute
            // value, so negative offsets still give a positive minute.
            var minute = Math.Abs(ci.TimeZone % 60);
            if (minute == 0)
            {
                // For whole hours the format gives +9 for 540, -5 for -300 and +0 for zero.
                text = utc + (ci.TimeZone / 60).ToString(@"+##;-##;+0");
            }
            else
            {
                // Integer division truncates toward zero, so the sign comes from TimeZone rather
                // than from hour. 330 gives +5:30, -210 gives hour -3 and -3:30, and -30 gives
                // hour 0 but still -0:30.
                var hour = ci.TimeZone / 60;
                if (ci.TimeZone >= 0)
                {
                    text = utc + (string.Format(@"+{0:#0}:{1:00}", hour, minute));
                }
                else
                {
                    text = utc + (string.Format(@"-{0:#0}:{1:00}", -hour, minute));
                }
            }
            // The label width is measured from its text during layout, so changed text forces a
            // relayout.
            if (text != mTimezoneLabel.Text)
            {
                mTimezoneLabel.Text = text;
                layoutViews = true;
            }
            if (layoutViews)
            {
                LayoutViews(true);
            }
        }

        /// <summary>
        /// Aligns the smaller seconds text with the hour text by giving the top-aligned seconds
        /// view a computed top margin.
        /// </summary>
        void LayoutClockView()
        {
            var lib = DependencyService.Get<IDependencyUtils>();
            // Guards the call, although the constructor only calls this method after the clock
            // exists.
            if (mClockView != null)
            {
                var hourView = mClockView.HourView;
                var secondsView = mClockView.SecondView;
                // Top alignment makes the margin the only vertical offset of the seconds text.
                secondsView.VerticalTextAlignment = TextAlignment.Start;

                // clockViewのmetric.Descentを取得しておく。
                var hourMetricDescent = lib.GetFontMetricsDescent(hourView.FontFamily, hourView.FontSize);
                var hourMetricHeight = lib.GetHeight2(hourView, -1);

                var secondsMetricDescent = lib.GetFontMetricsDescent(secondsView.FontFamily, secondsView.FontSize);
                var secondsMetricHeight = lib.GetHeight2(secondsView, -1);

                // 秒の高さと、時の高さの差異を埋める。秒を時と比べて下にずれていて、時よりも下にfontmetricほど余白があるので、その分を考慮して秒を上に上げる。
                secondsView.Margin = new Thickness(0, hourMetricHeight - secondsMetricHeight - (hourMetricDescent - secondsMetricDescent), 0d, 0d);
                // The margin is the height difference minus the descent difference, which levels
                // the two baselines. For example, hour height 60 with descent 12 and seconds
                // height 30 with descent 6 give 30 - 6 = 24. ForceLayout then applies the new
                // margin.
                mClockView.ForceLayout();
            }
        }
    }
}
