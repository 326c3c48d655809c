/*
 * Shows one city's card on a clock screen, either the home-time or the world-time variant, chosen
 * once in the constructor. The constructor creates the child views, and a disclosure arrow exists
 * only for world time. SetCity fills in the name, date and time, then lays the card out again with
 * the width stored by the last LayoutContents call. LayoutContents positions every child from a
 * single width and asks CardNavigation to measure the drawn city name, so CardNavigation must be
 * set before layout runs. Update is the per-tick refresh of the date and clock.
 */
using System;
using Xamarin.Forms;
using DORDARIO_UI_Kit;
using SyraZo;

namespace EvtaBex
{
    internal class HomeWorldtimeCityInfoViewQXMJ3 : AbsoluteLayout, IDordarioClockView
    {
        /// <summary>
        /// Adds up to 129.
        /// </summary>
        public static readonly double HEIGHT = 95.0 + 25.0 + 3.0 + 3.0 + 3.0;

        bool mIsHometime; // ホームタイムか？
        /// <summary>
        /// Stays 0 until LayoutContents is called, and SetCity lays out again with whatever value
        /// it holds.
        /// </summary>
        double mLayoutWidth; // レイアウトの幅

        /// <summary>
        /// カードナビゲーションを取得／設定
        /// </summary>
        public CardNavigationControl CardNavigation { get; set; } = null;

        /// <summary>
        /// キャプションイメージを取得
        /// </summary>
        internal DordarioImage Caption { get; private set; }

        /// <summary>
        /// 都市名ラベルを取得
        /// </summary>
        internal DordarioLabel CityNameLabel { get; private set; }

        /// <summary>
        /// ディスクロージャーアイコンを取得
        /// </summary>
        internal DordarioImage DisclosureIcon { get; private set; }

        /// <summary>
        /// 日付ビュー
        /// </summary>
        internal DordarioDateView DateView { get; private set; }

        /// <summary>
        /// 時計ビューを取得
        /// </summary>
        internal DordarioDigitalClockView ClockView { get; private set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isHometime">ホームタイムか？falseならワールドタイム</param>
        public HomeWorldtimeCityInfoViewQXMJ3(CardNavigationControl cardNavigation, bool isHometime)
        {
            // Read later to decide whether the disclosure icon was created.
            mIsHometime = isHometime;
            CardNavigation = cardNavigation;

            // キャプション
            var caption = (isHometime) ? "cmn_label_hometime" : "cmn_label_worldtime";
            Caption = new DordarioImage
            {
                Source = caption
            };
            Caption.AutomationId = (isHometime) ? "ATImage_HT" : "ATImage_WT";
            Children.Add(Caption);

            // 都市名
            CityNameLabel = new DordarioLabel
            {
                Text = string.Empty,
                DesignFont = DordarioLabel.ROBOTO_MEDIUM,
                FontSize = 15,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Ellipsize = DordarioLabel.DordarioLabelTruncate.MIDDLE,
                MaxLines = 1
            };
            CityNameLabel.AutomationId = (isHometime) ? "ATLabel_HTCity" : "ATLabel_WTCity";
            Children.Add(CityNameLabel);

            // ディスクロージャーアイコン
            if (!mIsHometime)
            {
                // Home time never gets this icon, so DisclosureIcon stays null there, and
                // SetIsConnected and LayoutContents check for null before using it.
                var disclosureIcon = new DordarioImage();
                disclosureIcon.AutomationId = "ATImage_Disclosure";
                disclosureIcon.Source = "cmn_button_worldtime_arrow";
                DisclosureIcon = disclosureIcon;
                Children.Add(DisclosureIcon);
            }

            // 日付ビュー
            DateView = new DordarioDateView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Start
            };
            DateView.AutomationId = (isHometime) ? "ATLabel_HTDate" : "ATLabel_WTDate";
            Children.Add(DateView);

            // 時計ビュー
            ClockView = new DordarioDigitalClockView
            {
                TextColor = Color.White,
                DesignFont = DordarioLabel.ROBOTO_LIGHT,
                FontSize = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsSecondTimeVisible = false
            };
            ClockView.AutomationId = (isHometime) ? "ATLabel_HTClock" : "ATLabel_WTClock";
            Children.Add(ClockView);
        }

        /// <summary>
        /// 都市を設定．
        /// </summary>
        /// <param name="city">都市</param>
        internal void SetCity(City city)
        {
            CityNameLabel.Text = city.CityName;
            // Pushes the city's current time into the date and clock views, the same way a later
            // Update tick does.
            Update(city.CityTimeInfo.DateTime);
            // Layout must be redone because the disclosure icon's x position depends on the
            // measured width of the new city name.
            LayoutContents(mLayoutWidth);

            DateView.IsVisible = city.IsVisibleDate;
        }

        /// <summary>
        /// Watch接続状態を変更する．
        /// </summary>
        /// <param name="isConnected">true:接続,false:非接続</param>
        internal void SetIsConnected(bool isConnected)
        {
            //非接続の場合は透明度50％
            Opacity = (isConnected) ? 1.0 : 0.5;

            //ディスクロージャーアイコンの表示の有無も設定する．
            if (DisclosureIcon != null)
            {
                // Hidden and disabled together, so a disconnected world-time card shows no arrow
                // and the arrow can't react to taps.
                DisclosureIcon.IsVisible = isConnected;
                DisclosureIcon.IsEnabled = isConnected;
            }
        }



        public void SetOpacity(double aOpacity, bool isConnected)
        {
            // Scales the connection opacity by the caller's factor; for example, 0.8 while
            // disconnected gives 0.5 × 0.8 = 0.4. Unlike SetIsConnected, it leaves the disclosure
            // icon as it is.
            Opacity = (isConnected ? 1.0 : 0.5) * aOpacity;
        }
        /// <summary>
        /// レイアウトを行う．
        /// </summary>
        internal void LayoutContents(double width)
        {
            mLayoutWidth = width;

            // レイアウト
            var marginedContentsWidth = mLayoutWidth - 40;
            
            // キャプション
            var captionRect = new Rectangle((width-86)/2, 0, 86, 10);
            // Centred, 86 wide; with a width of 375 the caption's x is (375 − 86) / 2 = 144.5.
            AbsoluteLayout.SetLayoutBounds(Caption, captionRect);

            //都市名  
            var cityNameRect = new Rectangle((width - marginedContentsWidth) / 2, 25, marginedContentsWidth, 30);
            // Centred at y 25; with a width of 375 this is x 20 and width 335.
            AbsoluteLayout.SetLayoutBounds(CityNameLabel, cityNameRect);

            // Clamped so that a long name, which the label truncates in the middle, can't push the
            // icon past the margin.
            var cityNameActivitySize = Math.Min(marginedContentsWidth, CardNavigation.MeasureLabelWidth(CityNameLabel)); // 実際に都市名が描画されているサイズ
            // Places the icon 10 units right of the name's drawn right edge; with a centre of
            // 187.5 and a measured width of 120, x = 187.5 + 60 + 10 = 257.5.
            var cityNameActivityRect = new Rectangle(cityNameRect.Center.X + cityNameActivitySize / 2 + 10, cityNameRect.Top, 10, 16);

            // ディスクロージャーアイコン
            if (DisclosureIcon != null)
            {
                AbsoluteLayout.SetLayoutBounds(DisclosureIcon, cityNameActivityRect);
            }

            // 日付ビュー
            var dateViewRect = new Rectangle(0.5, cityNameRect.Top +15 + 15, AbsoluteLayout.AutoSize, 30);
            // Only X is proportional, so 0.5 centres the auto-sized date horizontally, while y 55
            // (25 + 30) stays absolute.
            AbsoluteLayout.SetLayoutFlags(DateView, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(DateView, dateViewRect);

            // 時計ビュー
            var clockViewRect = new Rectangle(0, dateViewRect.Top + 18 + 10, width, 40);
            // Placed at y 55 + 28 = 83, spanning the full width, with the clock view centring its
            // own text.
            AbsoluteLayout.SetLayoutBounds(ClockView, clockViewRect);

        }

        public void Update(DateTime aDateTime)
        {
            DateView.Update(aDateTime); // 日付更新
            ClockView.Update(aDateTime); // 時計更新
        }
    }
}
