/*
 * Builds the layered image stack for one watch face and turns its hands, wheels and disc to angles
 * derived from a city, a day number or a weekday. Static wParts fields describe each image, and
 * per-mode dictionaries choose which variant of a layer a given WatchMode shows. The constructor
 * fills the resource-name table first. It then either stops early for a sub-mode, or creates the
 * body, the base layer, one of four part sets, the flash layer and a hidden overlay. Each init
 * method records per-mode hand sets in mModeChangeHandSetMap, which the angle and mode-switch
 * methods later reach through GetHandMap.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// QXM-J3ウィジット
    /// 【説　明】ウォッチ形状の生成を行う
    /// </summary>
    class WatchViewQXMJ3 : WatchView
    {
        /// <summary>
        /// Adds nothing to wParts beyond passing the category through. Every part field below is
        /// this type, configured by an object initializer that sets ResId and, where needed, size,
        /// Opacity or Rotation.
        /// </summary>
        private class WPartsQXMJ3 : wParts
        {
            /// <summary>
            /// Only forwards aPartCategory to the base constructor; every other setting of a part
            /// comes from the initializer at its field.
            /// </summary>
            internal WPartsQXMJ3(PartsCate aPartCategory) : base(aPartCategory)
            {

            }
        }

        ///=========================================================================================
        /// private 定数
        private static class DayWheelAngles
        {
            /// <summary>
            /// 360 / 31 ≈ 11.6129 degrees per day step. DEGREE_CIRCLE is a double, so the division
            /// is done in floating point and the int STEP_COUNT does not truncate it. C# resolves
            /// these constants regardless of whether they are declared above or below their use.
            /// </summary>
            internal const double SCALE_ANGLE = DEGREE_CIRCLE / STEP_COUNT;

            /// <summary>
            /// -4 × 11.6129 ≈ -46.4516 degrees, the angle GetDateWheelAngle returns for day 1. Four
            /// steps later, day 5 lands on exactly 0 degrees.
            /// </summary>
            internal const double FIRST_ANGLE = SCALE_ANGLE * FIRST_SCALE;

            private const double DEGREE_CIRCLE = 360.0;
            /// <summary>
            /// Thirty-one steps give one step per possible day number, so day 31 is the last
            /// position before the wheel would come back round to day 1.
            /// </summary>
            private const int STEP_COUNT = 31;
            private const int FIRST_SCALE = -4;
        }

        /// <summary>
        /// Holds the function-disc angles as ready-made literals. GetFuncDiskAngle and the fixed
        /// disc positions in the mode-switch methods read only the three internal values.
        /// </summary>
        private static class FuncDiscAngles
        {
            /// <summary>
            /// Degrees per city step on the function disc. GetFuncDiskAngle multiplies a city's
            /// scale from mCityScaleTable by this value, e.g. scale 17 gives 119.85 degrees and
            /// scale -6 gives -42.3 degrees.
            /// </summary>
            internal const double SCALE_ANGLE = 7.05;
            /// <summary>
            /// -105.75 equals -15 × SCALE_ANGLE, the same angle GetFuncDiskAngle returns for
            /// c_UNKNOWN (scale -15). The explicit DOT_ANGLE paths in AdjustWorldCity and the
            /// c_UNKNOWN fallback in GetWorldWheelAngle therefore reach one and the same disc
            /// position.
            /// </summary>
            internal const double DOT_ANGLE = -105.75;
            /// <summary>
            /// Twenty-one steps of SCALE_ANGLE below zero (-21 × 7.05 = -148.05, shown with
            /// floating-point rounding). ChangeGuideCategory parks the function disc here for
            /// GuideCate_StopWatch.
            /// </summary>
            internal const double STW_ANGLE = -148.04999999999998;

            private const double DEGREE_CIRCLE = 360.0;
            private const int STEP_COUNT = 2400;
            private const int DOT_SCALE = 705;
            private const int STW_SCALE = 987;
        }

        /// <summary>
        /// Angles for the Function1 hand, which GetCalendarAngle drives by weekday and several mode
        /// switches park at SUN_ANGLE.
        /// </summary>
        private static class FuncHandAngles
        {
            /// <summary>
            /// 18 degrees per weekday step. GetCalendarAngle adds it once for each day after
            /// Sunday, so Saturday sits 6 × 18 = 108 degrees past SUN_ANGLE.
            /// </summary>
            internal const double SCALE_ANGLE = 18.0;

            //日曜日
            internal const double SUN_ANGLE = DEGREE_CIRCLE / STEP_COUNT * SUN_SCALE;

            private const double DEGREE_CIRCLE = 360.0;
            private const int STEP_COUNT = 60;
            /// <summary>
            /// With 60 steps of 6 degrees, step 40 puts SUN_ANGLE at 360 / 60 × 40 = 240 degrees.
            /// The division runs first in double, so no precision is lost before the multiply.
            /// </summary>
            private const int SUN_SCALE = 40;
        }

        /// <summary>
        /// Two fixed positions for the home-time second hand, both measured in 6-degree steps of a
        /// 60-step circle.
        /// </summary>
        private static class HomeTimeSecondAngles
        {
            /// <summary>
            /// 13 × 6 = 78 degrees. InitWatch writes the literal 78.0 to HomeTimeSecond for both
            /// guide-detail modes, and that literal matches this value.
            /// </summary>
            internal const double CONNECT_ANGLE = DEGREE_CIRCLE / STEP_COUNT * CONNECT_SCALE;
            /// <summary>
            /// 4 × 6 = 24 degrees. This is the fixed Rotation of
            /// mParts_Hand_HomeTimeSecond_Connection, the second-hand part that sits in the
            /// GuideDetail_Connect window list.
            /// </summary>
            internal const double GUIDE_ANGLE = DEGREE_CIRCLE / STEP_COUNT * GUIDE_SCALE;

            private const double DEGREE_CIRCLE = 360.0;
            private const int STEP_COUNT = 60;
            private const int CONNECT_SCALE = 13;
            private const int GUIDE_SCALE = 4;
        }

        ///=========================================================================================
        /// internal 定数

        internal override double BODY_WIDTH { get { return MY_WIDTH; } }
        /// <summary>
        /// Both size overrides return MY_WIDTH and MY_HEIGHT unchanged. The background part carries
        /// its own 270 × 420 Width and Height, and these properties do not read them.
        /// </summary>
        internal override double BODY_HEIGHT { get { return MY_HEIGHT; } }

        ///=========================================================================================
        /// private 定数
        private const uint MANUALLY_ADJUSTED = 0xFFFB;

        ///========================================================================================
        /// private static readonly メンバー変数

        // 都市ナンバー格納テーブル
        private static readonly Dictionary<uint, CityId> mCityNoTable = new Dictionary<uint, CityId>() {
            { 0u, CityId.c_UTC },
            { 160u, CityId.c_LON },
            { 220u, CityId.c_PAR },
            { 19u, CityId.c_ATH },
            { 133u, CityId.c_JED },
            { 278u, CityId.c_THR },
            { 91u, CityId.c_DXB },
            { 136u, CityId.c_KBL },
            { 139u, CityId.c_KHI },
            { 82u, CityId.c_DEL },
            { 140u, CityId.c_KTM },
            { 86u, CityId.c_DAC },
            { 303u, CityId.c_RGN },
            { 28u, CityId.c_BKK },
            { 122u, CityId.c_HKG },
            { 234u, CityId.c_FNJ },
            { 310u, CityId.c_EUC },
            { 281u, CityId.c_TYO },
            { 5u, CityId.c_ADL },
            { 271u, CityId.c_SYD },
            { 311u, CityId.c_LDH },
            { 205u, CityId.c_NOU },
            { 299u, CityId.c_WLG },
            { 63u, CityId.c_CHT },
            { 208u, CityId.c_TBU },
            { 147u, CityId.c_CXI },
            { 313u, CityId.c_BAR },
            { 215u, CityId.c_PPG },
            { 123u, CityId.c_HNL },
            { 314u, CityId.c_NHV },
            { 12u, CityId.c_ANC },
            { 161u, CityId.c_LAX },
            { 84u, CityId.c_DEN },
            { 66u, CityId.c_CHI },
            { 202u, CityId.c_NYC },
            { 113u, CityId.c_YHZ },
            { 268u, CityId.c_YYT },
            { 241u, CityId.c_RIO },
            { 98u, CityId.c_FEN },
            { 233u, CityId.c_RAI }
        };

        // タイムゾーン→都市変換テーブル
        private static readonly Dictionary<int, CityId> mCityTimezoneTable = new Dictionary<int, CityId>() {
            { 0, CityId.c_LON },
            { 60, CityId.c_PAR },
            { 120, CityId.c_ATH },
            { 180, CityId.c_JED },
            { 210, CityId.c_THR },
            { 240, CityId.c_DXB },
            { 270, CityId.c_KBL },
            { 300, CityId.c_KHI },
            { 330, CityId.c_DEL },
            { 345, CityId.c_KTM },
            { 360, CityId.c_DAC },
            { 390, CityId.c_RGN },
            { 420, CityId.c_BKK },
            { 480, CityId.c_HKG },
            { 510, CityId.c_FNJ },
            { 525, CityId.c_EUC },
            { 540, CityId.c_TYO },
            { 570, CityId.c_ADL },
            { 600, CityId.c_SYD },
            { 630, CityId.c_LDH },
            { 660, CityId.c_NOU },
            { 720, CityId.c_WLG },
            { 765, CityId.c_CHT },
            { 780, CityId.c_TBU },
            { 840, CityId.c_CXI },
            { -720, CityId.c_BAR },
            { -660, CityId.c_PPG },
            { -600, CityId.c_HNL },
            { -570, CityId.c_NHV },
            { -540, CityId.c_ANC },
            { -480, CityId.c_LAX },
            { -420, CityId.c_DEN },
            { -360, CityId.c_CHI },
            { -300, CityId.c_NYC },
            { -240, CityId.c_YHZ },
            { -210, CityId.c_YYT },
            { -180, CityId.c_RIO },
            { -120, CityId.c_FEN },
            { -60, CityId.c_RAI }
        };

        // 都市用目盛りテーブル
        private static readonly Dictionary<CityId, int> mCityScaleTable = new Dictionary<CityId, int>() {
            { CityId.c_UTC, 0 },
            { CityId.c_LON, 1 },
            { CityId.c_PAR, 2 },
            { CityId.c_ATH, 3 },
            { CityId.c_JED, 4 },
            { CityId.c_THR, 5 },
            { CityId.c_DXB, 6 },
            { CityId.c_KBL, 7 },
            { CityId.c_KHI, 8 },
            { CityId.c_DEL, 9 },
            { CityId.c_KTM, 10 },
            { CityId.c_DAC, 11 },
            { CityId.c_RGN, 12 },
            { CityId.c_BKK, 13 },
            { CityId.c_HKG, 14 },
            { CityId.c_FNJ, 15 },
            { CityId.c_EUC, 16 },
            { CityId.c_TYO, 17 },
            { CityId.c_ADL, 18 },
            { CityId.c_SYD, 19 },
            { CityId.c_LDH, 20 },
            { CityId.c_NOU, 21 },
            { CityId.c_WLG, 22 },
            { CityId.c_CHT, 23 },
            { CityId.c_TBU, 24 },
            { CityId.c_CXI, 25 },
            { CityId.c_BAR, -14 },
            { CityId.c_PPG, -13 },
            { CityId.c_HNL, -12 },
            { CityId.c_NHV, -11 },
            { CityId.c_ANC, -10 },
            { CityId.c_LAX, -9 },
            { CityId.c_DEN, -8 },
            { CityId.c_CHI, -7 },
            { CityId.c_NYC, -6 },
            { CityId.c_YHZ, -5 },
            { CityId.c_YYT, -4 },
            { CityId.c_RIO, -3 },
            { CityId.c_FEN, -2 },
            { CityId.c_RAI, -1 },

            //適当に-15を入れる。本当は、GMTの位置。-15は、時刻手合わせでの使用を想定している
            { CityId.c_UNKNOWN, -15 },
        };

        ///========================================================================================
        /// private static readonly メンバー変数

        /// -------------------------------------------------------------------------------

        //ボディ
        private static readonly wParts mParts_Body_Bg =
            new WPartsQXMJ3(PartsCate.Outer)
            {
                ResId = PartsId.L4_w_bg,
                Width = 270,
                Height = 420,
                Opacity = 0.45,
            };

        //文字板
        private static readonly wParts mParts_Face_BaseLayer =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L5_w_base
            };

        //デイトホイール黒 ※当該ID名はホイールパーツの基準ID
        private static readonly wParts mParts_Face_DateWheel =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L7_w_datewheel
            };
        //デイトホイール青 ※当該ID名はホイールパーツの基準ID
        private static readonly wParts mParts_Face_DateWheel_Blue = 
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L7_w_datewheel_blue
            };
        //デイトホイール色違い(黒) ※当該ID名はホイールパーツの基準ID
        private static readonly wParts mParts_Face_DateWheel_Adjust =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L7_w_datewheel_zure,
            };
        //ワールドタイムホイール黒 ※当該ID名はホイールパーツの基準ID
        private static readonly wParts mParts_Face_WorldWheel =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L6_w_worldwheel
            };
        //ワールドタイムホイール青 ※当該ID名はホイールパーツの基準ID
        private static readonly wParts mParts_Face_WorldWheel_Blue = 
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L6_w_worldwheel_blue
            };
        //ワールドタイムホイール色違い(黒) ※当該ID名はホイールパーツの基準ID
        private static readonly wParts mParts_Face_WorldWheel_Adjust =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L6_w_worldwheel_zure,
            };

        //時刻合わせルミ用 文字板本体
        private static readonly wParts mParts_Face_MojibanBlack =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L8_w_mojiban_black
            };
        //時刻合わせ 以外 文字板本体
        private static readonly wParts mParts_Face_Mojiban =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L9_w_mojiban
            };
        //文字板半透明
        private static readonly wParts mParts_Face_Mojiban_Half =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L9_w_mojiban,
                Opacity = 0.5,
            };
        //デイトウィンドウ黒
        private static readonly wParts mParts_Face_DateWindow =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L11_w_datewindow
            };
        //デイトウィンドウ青
        private static readonly wParts mParts_Face_DateWindow_Blue =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L11_w_datewindow_blue
            };
        //デイトウィンドウ色違い（黒）
        private static readonly wParts mParts_Face_DateWindow_Adjust =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L11_w_datewindow_zure,
            };
        //ワールドウィンドウ黒
        private static readonly wParts mParts_Face_WorldWindow =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L12_w_worldwindow
            };
        //ワールドウィンドウ青
        private static readonly wParts mParts_Face_WorldWindow_Blue =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L12_w_worldwindow_blue
            };
        //ワールドウィンドウ色違い（黒）
        private static readonly wParts mParts_Face_WorldWindow_Adjust =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L12_w_worldwindow_zure,
            };
        //ワールドウィンドウ黒半透明
        private static readonly wParts mParts_Face_WorldWindow_Half =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L12_w_worldwindow,
                Opacity = 0.5,
            };
        //24時間窓板黒
        private static readonly wParts mParts_Face_HomeTimeHour24 =
            new WPartsQXMJ3(PartsCate.HomeTime24hWindow)
            {
                ResId = PartsId.L13_w_base_24
            };
        //24時間窓板青
        private static readonly wParts mParts_Face_HomeTimeHour24_Blue =
            new WPartsQXMJ3(PartsCate.HomeTime24hWindow)
            {
                ResId = PartsId.L13_w_base_24_blue
            };
        //ファンクション窓板黒
        private static readonly wParts mParts_Face_FuncHand =
            new WPartsQXMJ3(PartsCate.FunctionWindow)
            {
                ResId = PartsId.L14_w_base_cal
            };
        //ファンクション窓板青
        private static readonly wParts mParts_Face_FuncHand_Blue =
            new WPartsQXMJ3(PartsCate.FunctionWindow)
            {
                ResId = PartsId.L14_w_base_cal_blue
            };
        //ファンクション窓板ガイド
        private static readonly wParts mParts_Face_FuncHand_Guide =
            new WPartsQXMJ3(PartsCate.FunctionWindow)
            {
                ResId = PartsId.L14_w_base_cal_guide
            };
        //ワールド窓板黒
        private static readonly wParts mParts_Face_WTBase =
            new WPartsQXMJ3(PartsCate.WorldTimeWindow)
            {
                ResId = PartsId.L15_w_base_wt
            };
        //ワールド窓板青
        private static readonly wParts mParts_Face_WTBase_Blue =
            new WPartsQXMJ3(PartsCate.WorldTimeWindow)
            {
                ResId = PartsId.L15_w_base_wt_blue
            };
        //24時間針
        private static readonly wParts mParts_Hand_WorldTimeHour24 =
            new WPartsQXMJ3(PartsCate.WorldTime24hHand)
            {
                ResId = PartsId.L16_w_hand_pa
            };
        //24時間針色違い（白）
        private static readonly wParts mParts_Hand_WorldTimeHour24_White =
            new WPartsQXMJ3(PartsCate.WorldTime24hHand)
            {
                ResId = PartsId.L16_w_hand_pa_white
            };
        //24時間針半透明
        private static readonly wParts mParts_Hand_WorldTimeHour24_Half =
            new WPartsQXMJ3(PartsCate.WorldTime24hHand)
            {
                ResId = PartsId.L16_w_hand_pa,
                Opacity = 0.5
            };
        //12時間針
        private static readonly wParts mParts_Hand_WorldTimeHour12 =
            new WPartsQXMJ3(PartsCate.WorldTimeHands)
            {
                ResId = PartsId.L17_w_hand_wt_h
            };
        //12時間針色違い（白）
        private static readonly wParts mParts_Hand_WorldTimeHour12_White =
            new WPartsQXMJ3(PartsCate.WorldTimeHands)
            {
                ResId = PartsId.L17_w_hand_wt_h_white
            };
        //12時間針半透明
        private static readonly wParts mParts_Hand_WorldTimeHour12_Half =
            new WPartsQXMJ3(PartsCate.WorldTimeHands)
            {
                ResId = PartsId.L17_w_hand_wt_h,
                Opacity = 0.5
            };
        //分針
        private static readonly wParts mParts_Hand_WorldTimeMinute =
            new WPartsQXMJ3(PartsCate.WorldTimeHands)
            {
                ResId = PartsId.L18_w_hand_wt_m
            };
        //分針色違い（白）
        private static readonly wParts mParts_Hand_WorldTimeMinute_White =
            new WPartsQXMJ3(PartsCate.WorldTimeHands)
            {
                ResId = PartsId.L18_w_hand_wt_m_white
            };
        //分針半透明
        private static readonly wParts mParts_Hand_WorldTimeMinute_Half =
            new WPartsQXMJ3(PartsCate.WorldTimeHands)
            {
                ResId = PartsId.L18_w_hand_wt_m,
                Opacity = 0.5
            };
        //24時間針（ホームタイム）黒
        private static readonly wParts mParts_Hand_HomeTimeHour24 =
            new WPartsQXMJ3(PartsCate.HomeTime24hHand)
            {
                ResId = PartsId.L19_w_hand_24
            };
        //24時間針（ホームタイム）色違い（白）
        private static readonly wParts mParts_Hand_HomeTimeHour24_White =
            new WPartsQXMJ3(PartsCate.HomeTime24hHand)
            {
                ResId = PartsId.L19_w_hand_24_white
            };
        //24時間針（ホームタイム）半透明
        private static readonly wParts mParts_Hand_HomeTimeHour24_Half =
            new WPartsQXMJ3(PartsCate.HomeTime24hHand)
            {
                ResId = PartsId.L19_w_hand_24,
                Opacity = 0.5
            };
        //ファンクション針黒
        private static readonly wParts mParts_Hand_FuncHand =
            new WPartsQXMJ3(PartsCate.FunctionHand)
            {
                ResId = PartsId.L20_w_hand_cal
            };
        //ファンクション針色違い（白）
        private static readonly wParts mParts_Hand_FuncHand_White =
            new WPartsQXMJ3(PartsCate.FunctionHand)
            {
                ResId = PartsId.L20_w_hand_cal_white
            };
        //ファンクション針半透明
        private static readonly wParts mParts_Hand_FuncHand_Half =
            new WPartsQXMJ3(PartsCate.FunctionHand)
            {
                ResId = PartsId.L20_w_hand_cal,
                Opacity = 0.5
            };
        //時刻合わせ黒 ※当該名はBGパーツの基準ID
        private static readonly wParts mParts_Face_Funji =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L10_w_gage_hour_minute
            };

        //時刻合わせ色違い（白） ※当該名はBGパーツの基準ID
        private static readonly wParts mParts_Face_Funji_White =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L10_w_gage_hour_minute_white,
            };


        //時刻合わせ時の都市テロイド黒 ※当該名はBGパーツの基準ID
        private static readonly wParts mParts_Face_Tokiji_Black =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L21_w_tokiji_black
            };
        //通常時の都市テロイド ※当該名はBGパーツの基準ID
        private static readonly wParts mParts_Face_Tokiji =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L22_w_tokiji,
            };
        //通常時の都市テロイド半透明 ※当該名はBGパーツの基準ID
        private static readonly wParts mParts_Face_Tokiji_Half =
            new WPartsQXMJ3(PartsCate.Face)
            {
                ResId = PartsId.L22_w_tokiji,
                Opacity=0.5,
            };
        //12時間針（ホームタイム）黒
        private static readonly wParts mParts_Hand_HomeTimeHour12 =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L23_w_hand_main_h
            };
        //12時間針（ホームタイム）色違い（白）
        private static readonly wParts mParts_Hand_HomeTimeHour12_White =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L23_w_hand_main_h_white
            };
        //12時間針（ホームタイム）半透明
        private static readonly wParts mParts_Hand_HomeTimeHour12_Half =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L23_w_hand_main_h,
                Opacity = 0.5
            };
        //分針（ホームタイム）黒
        private static readonly wParts mParts_Hand_HomeTimeMinute =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L24_w_hand_main_m
            };
        //分針（ホームタイム）色違い（白）
        private static readonly wParts mParts_Hand_HomeTimeMinute_White =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L24_w_hand_main_m_white
            };
        //分針（ホームタイム）半透明
        private static readonly wParts mParts_Hand_HomeTimeMinute_Half =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L24_w_hand_main_m,
                Opacity = 0.5
            };
        //接続効果レイヤー
        private static readonly wParts mParts_Face_GuideConnection =
            new WPartsQXMJ3(PartsCate.WatchOutSide)
            {
                ResId = PartsId.L26_w_guide_connect
            };
        //ガイド接続グラデーション
        private static readonly wParts mParts_Face_GuideGradation =
            new WPartsQXMJ3(PartsCate.WatchOutSide)
            {
                ResId = PartsId.L27w_guide_connect_gradation,
            };
        //秒針( ホームタイム)
        private static readonly wParts mParts_Hand_HomeTimeSecond =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L25_w_hand_main_s
            };
        //秒針( ホームタイム)色違い(白)
        private static readonly wParts mParts_Hand_HomeTimeSecond_White =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L25_w_hand_main_s_white
            };
        //秒針( ホームタイム)半透明
        private static readonly wParts mParts_Hand_HomeTimeSecond_Half =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L25_w_hand_main_s,
                Opacity = 0.5
            };
        //秒針( ホームタイム)接続用(回転付き)
        private static readonly wParts mParts_Hand_HomeTimeSecond_Connection =
            new WPartsQXMJ3(PartsCate.HomeTimeHands)
            {
                ResId = PartsId.L25_w_hand_main_s,
                Rotation = HomeTimeSecondAngles.GUIDE_ANGLE
            };
        //ボタン graphic_1
        private static readonly wParts mParts_Body_Button1 =
            new WPartsQXMJ3(PartsCate.GuideButton)
            {
                ResId = PartsId.L1_w_guide_btns1
            };
        //ボタン graphic_3
        private static readonly wParts mParts_Body_Button3 =
            new WPartsQXMJ3(PartsCate.GuideButton)
            {
                ResId = PartsId.L2_w_guide_btns3
            };
        //ボタン graphic_4
        private static readonly wParts mParts_Body_Button4 =
            new WPartsQXMJ3(PartsCate.GuideButton)
            {
                ResId = PartsId.L3_w_guide_btns4
            };
        
        //インジケータ
        private static readonly wParts mParts_Overlay_Sample =
            new WPartsQXMJ3(PartsCate.Outer)
            {
                ResId = PartsId.L99_w_overlay_sample,
                Width = 196,
                Height = 32,
            };
        /// <summary>
        /// Picks the world-wheel image for each mode: blue for WorldTimeTop and GuideCategory, the
        /// adjust variant for AdjustHand_Select and Hand10, and black under Default. These per-mode
        /// tables are instance fields, but their values are the static part objects. The same
        /// wParts instance is therefore reached from several modes and from every watch instance.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mFace_WorldWheel =
            new Dictionary<WatchMode, wParts> {
                { WatchMode.CasioMenu_WorldTimeTop , mParts_Face_WorldWheel_Blue},
                { WatchMode.GuideCategory , mParts_Face_WorldWheel_Blue},
                { WatchMode.AdjustHand_Select , mParts_Face_WorldWheel_Adjust},
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Face_WorldWheel_Adjust},
                { WatchMode.Default , mParts_Face_WorldWheel},
            };
        /// <summary>
        /// Only AdjustHand_Select and Hand5 pick the adjust date wheel; the only other key in this
        /// table is Default.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mFace_DateWheel =
            new Dictionary<WatchMode, wParts> {
                { WatchMode.AdjustHand_Select , mParts_Face_DateWheel_Adjust},
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Face_DateWheel_Adjust},
                { WatchMode.Default , mParts_Face_DateWheel},
            };
        /// <summary>
        /// Values are lists so that one mode can stack several images. AdjustHand draws the black
        /// mojiban and then the same L9 image as the plain one at 0.5 opacity; Default draws only
        /// the opaque L9 image. The key is the parent AdjustHand mode, matching the single
        /// CreatePartsFromList call that shares one mojiban across all adjust sub-modes.
        /// </summary>
        private readonly 
            Dictionary<WatchMode, List<wParts>> mFace_MojibanLayer =
            new Dictionary<WatchMode, List<wParts>> { 
                {
                    WatchMode.AdjustHand,
                    new List<wParts> { 
                        mParts_Face_MojibanBlack,
                        mParts_Face_Mojiban_Half
                    }
                },
                {
                    WatchMode.Default,
                    new List<wParts>{ 
                        mParts_Face_Mojiban,                       
                    }
                }
            };




        /// <summary>
        /// Uses three looks for the world-time 24-hour hand. It is plain black for the menu-top
        /// modes and BtOnGuidance, and white for AdjustHand_Select, Hand6_8_9 and Default. Every
        /// other adjust-execute mode and both guide-detail modes get the 0.5-opacity variant. The
        /// hour and minute tables below repeat this split key for key, so the world-time hands only
        /// match if all three tables keep the same entries.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour24 =
            new Dictionary<WatchMode, wParts> {
                { WatchMode.CasioMenu_GuideTop_Preconnect, mParts_Hand_WorldTimeHour24},
                { WatchMode.CasioMenu_GuideTop_Postconnect, mParts_Hand_WorldTimeHour24},
                { WatchMode.CasioMenu_StatusTop,  mParts_Hand_WorldTimeHour24},
                { WatchMode.AdjustHand_Select , mParts_Hand_WorldTimeHour24_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_WorldTimeHour24_Half},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_WorldTimeHour24_Half },
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_WorldTimeHour24_Half},
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_WorldTimeHour24_White},
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_WorldTimeHour24_Half },
                { WatchMode.BtOnGuidance, mParts_Hand_WorldTimeHour24},
                { WatchMode.GuideDetail_Connect, mParts_Hand_WorldTimeHour24_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_WorldTimeHour24_Half},
                { WatchMode.Default , mParts_Hand_WorldTimeHour24_White},
            };
        /// <summary>
        /// Same key set and the same black, white and half split as mHand_WorldTimeHour24, using
        /// the L17 hour-hand images.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour12 =
            new Dictionary<WatchMode, wParts> {
                { WatchMode.CasioMenu_GuideTop_Preconnect,  mParts_Hand_WorldTimeHour12},
                { WatchMode.CasioMenu_GuideTop_Postconnect,  mParts_Hand_WorldTimeHour12},
                { WatchMode.CasioMenu_StatusTop,  mParts_Hand_WorldTimeHour12},
                { WatchMode.AdjustHand_Select , mParts_Hand_WorldTimeHour12_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_WorldTimeHour12_Half},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_WorldTimeHour12_Half  },
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_WorldTimeHour12_Half },
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_WorldTimeHour12_White },
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_WorldTimeHour12_Half },
                { WatchMode.BtOnGuidance, mParts_Hand_WorldTimeHour12},
                { WatchMode.GuideDetail_Connect, mParts_Hand_WorldTimeHour12_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_WorldTimeHour12_Half},
                { WatchMode.Default , mParts_Hand_WorldTimeHour12_White},
            };
        /// <summary>
        /// Same key set again, with the L18 minute-hand images. Hand6_8_9 is the one execute mode
        /// whose world-time hands stay white rather than half-transparent in all three tables.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeMinute =
            new Dictionary<WatchMode, wParts> {
                { WatchMode.CasioMenu_GuideTop_Preconnect,  mParts_Hand_WorldTimeMinute},
                { WatchMode.CasioMenu_GuideTop_Postconnect, mParts_Hand_WorldTimeMinute},
                { WatchMode.CasioMenu_StatusTop, mParts_Hand_WorldTimeMinute},
                { WatchMode.AdjustHand_Select , mParts_Hand_WorldTimeMinute_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_WorldTimeMinute_Half},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_WorldTimeMinute_Half  },
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_WorldTimeMinute_Half},
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_WorldTimeMinute_White },
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_WorldTimeMinute_Half},
                { WatchMode.BtOnGuidance, mParts_Hand_WorldTimeMinute},
                { WatchMode.GuideDetail_Connect, mParts_Hand_WorldTimeMinute_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_WorldTimeMinute_Half},
                { WatchMode.Default , mParts_Hand_WorldTimeMinute_White},
            };
        
        /// <summary>
        /// Hand2_3_4_7 is the only mode given the white hour-minute gauge. The init methods create
        /// this part once per sub-mode for AdjustHand, and once under the parent mode for the other
        /// builders.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mFace_HourMinuteGaugeLayer =
            new Dictionary<WatchMode, wParts>{
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Face_Funji_White},
                { WatchMode.Default ,mParts_Face_Funji },               
            };
        /// <summary>
        /// Each list holds the date window, world window, 24-hour plate, function plate and
        /// world-time plate in that order; only the colour variants differ between modes.
        /// WorldTimeTop and both GuideCate modes use blue plates. The adjust modes swap in the
        /// adjust date and world windows and turn one plate blue for Hand1, Hand2_3_4_7 and
        /// Hand6_8_9. GuideDetail_Connect appends a sixth entry, the second-hand part rotated to 24
        /// degrees.
        /// </summary>
        private readonly Dictionary<WatchMode, List<wParts>> mFace_WindowLayer =
            new Dictionary<WatchMode, List<wParts>>{
                {
                    WatchMode.CasioMenu_WorldTimeTop, 
                    new List<wParts> { 
                        mParts_Face_DateWindow,
                        mParts_Face_WorldWindow_Blue,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase_Blue,
                    }
                },                
                {
                    WatchMode.AdjustHand_Select,
                    new List<wParts> {
                        mParts_Face_DateWindow_Adjust,
                        mParts_Face_WorldWindow_Adjust,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase,                       
                    }
                },             
                {
                    WatchMode.AdjustHand_Execute_Hand1, 
                    new List<wParts> {
                        mParts_Face_DateWindow_Adjust,
                        mParts_Face_WorldWindow_Adjust,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand_Blue,
                        mParts_Face_WTBase,                       
                    }
                },                
                {
                    WatchMode.AdjustHand_Execute_Hand2_3_4_7, 
                    new List<wParts> {
                        mParts_Face_DateWindow_Adjust,
                        mParts_Face_WorldWindow_Adjust,
                        mParts_Face_HomeTimeHour24_Blue,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase,                       
                    }
                },    
                {
                    WatchMode.AdjustHand_Execute_Hand5, 
                    new List<wParts> {
                        mParts_Face_DateWindow_Adjust,
                        mParts_Face_WorldWindow_Adjust,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase,                       
                    }
                },                
                {
                    WatchMode.AdjustHand_Execute_Hand6_8_9, 
                    new List<wParts> {
                        mParts_Face_DateWindow_Adjust,
                        mParts_Face_WorldWindow_Adjust,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase_Blue,                       
                    }
                },                
                {
                    WatchMode.AdjustHand_Execute_Hand10, 
                    new List<wParts> {
                        mParts_Face_DateWindow_Adjust,
                        mParts_Face_WorldWindow_Adjust,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase,                       
                    }
                },                
                {
                    WatchMode.GuideCate_WorldTime,
                    new List<wParts> {
                        mParts_Face_DateWindow,
                        mParts_Face_WorldWindow_Blue,
                        mParts_Face_HomeTimeHour24_Blue,
                        mParts_Face_FuncHand_Guide,
                        mParts_Face_WTBase_Blue,
                    }
                },
                {
                    WatchMode.GuideCate_StopWatch,
                    new List<wParts> {
                        mParts_Face_DateWindow,
                        mParts_Face_WorldWindow_Blue,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase_Blue,
                    }
                },
                {
                    WatchMode.GuideDetail_Connect,
                    new List<wParts> {
                        mParts_Face_DateWindow,
                        mParts_Face_WorldWindow,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase,
                        mParts_Hand_HomeTimeSecond_Connection,
                    }
                },
                {
                    WatchMode.GuideDetail_TimeRecept,
                    new List<wParts> {
                        mParts_Face_DateWindow,
                        mParts_Face_WorldWindow_Half,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase,                        
                    }
                },
                {
                    WatchMode.Default , 
                    new List<wParts> {
                        mParts_Face_DateWindow,
                        mParts_Face_WorldWindow,
                        mParts_Face_HomeTimeHour24,
                        mParts_Face_FuncHand,
                        mParts_Face_WTBase,                        
                    }
                },
            };

        /// <summary>
        /// Carries the parent menu key as well as sub-mode keys, because the four-sub-mode builder
        /// creates one shared function hand under that parent key. In the adjust modes, Select and
        /// Hand1 keep the white hand and the later execute modes use the half variant.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mHand_Function =
            new Dictionary<WatchMode, wParts>{
                { WatchMode.CasioMenu,  mParts_Hand_FuncHand},
                { WatchMode.AdjustHand_Select , mParts_Hand_FuncHand_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_FuncHand_White},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_FuncHand_Half},
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_FuncHand_Half},
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_FuncHand_Half},
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_FuncHand_Half},
                { WatchMode.BtOnGuidance, mParts_Hand_FuncHand},
                { WatchMode.GuideCate_StopWatch, mParts_Hand_FuncHand_Half},
                { WatchMode.GuideDetail_Connect, mParts_Hand_FuncHand_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_FuncHand_Half},
                { WatchMode.Default , mParts_Hand_FuncHand_White},
            };
        /// <summary>
        /// Like mHand_Function, this table carries the parent menu key for the one shared hand.
        /// Among the adjust modes only Select and Hand2_3_4_7 show it white; the others use the
        /// 0.5-opacity image, as do StopWatch and both guide-detail modes.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour24 =
            new Dictionary<WatchMode, wParts>{
                { WatchMode.CasioMenu,  mParts_Hand_HomeTimeHour24},
                { WatchMode.AdjustHand_Select , mParts_Hand_HomeTimeHour24_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeHour24_Half},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_HomeTimeHour24_White  },
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeHour24_Half },
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_HomeTimeHour24_Half },
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_HomeTimeHour24_Half },
                { WatchMode.BtOnGuidance, mParts_Hand_HomeTimeHour24},
                { WatchMode.GuideCate_StopWatch, mParts_Hand_HomeTimeHour24_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_HomeTimeHour24_Half},
                { WatchMode.GuideDetail_Connect, mParts_Hand_HomeTimeHour24_Half},
                { WatchMode.Default , mParts_Hand_HomeTimeHour24_White},
            };
        /// <summary>
        /// Every list draws the black tokiji first and then an L22 image over it. Only Hand2_3_4_7
        /// and Default use the opaque L22 image; every other listed mode uses the 0.5-opacity one.
        /// </summary>
        private readonly Dictionary<WatchMode,List<wParts>> mFace_TokijiLayer = 
            new Dictionary<WatchMode, List<wParts>>{
                {
                    WatchMode.AdjustHand_Select ,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
                {
                    WatchMode.AdjustHand_Execute_Hand1,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
               {
                    WatchMode.AdjustHand_Execute_Hand2_3_4_7,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji,
                    }
                },
               {
                    WatchMode.AdjustHand_Execute_Hand5,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
               {
                    WatchMode.AdjustHand_Execute_Hand6_8_9,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
               {
                    WatchMode.AdjustHand_Execute_Hand10,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
               {
                    WatchMode.GuideCate_WorldTime,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
               {
                    WatchMode.GuideDetail_Connect,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
               {
                    WatchMode.GuideDetail_TimeRecept,
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji_Half,
                    }
                },
               {
                    WatchMode.Default , 
                    new List<wParts>{
                        mParts_Face_Tokiji_Black,
                        mParts_Face_Tokiji,
                    }
                },
            };
        /// <summary>
        /// GuideCategory is a key because the guide builder creates one hour hand under that parent
        /// mode and shares it by both sub-modes. Select and Hand2_3_4_7 show white; the other
        /// execute and guide modes show the half variant.
        /// </summary>
        private readonly Dictionary<WatchMode,wParts> mHand_HomeTimeHour12=
            new Dictionary<WatchMode, wParts>{
                { WatchMode.AdjustHand_Select , mParts_Hand_HomeTimeHour12_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeHour12_Half},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_HomeTimeHour12_White  },
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeHour12_Half },
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_HomeTimeHour12_Half },
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_HomeTimeHour12_Half },
                { WatchMode.GuideCategory, mParts_Hand_HomeTimeHour12_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_HomeTimeHour12_Half},
                { WatchMode.GuideDetail_Connect, mParts_Hand_HomeTimeHour12_Half },
                { WatchMode.Default , mParts_Hand_HomeTimeHour12_White},
            };
        /// <summary>
        /// Same keys and the same white or half choices as mHand_HomeTimeHour12, applied to the L24
        /// minute hand, which the guide sub-modes likewise share.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeMinute = 
            new Dictionary<WatchMode, wParts>{
                { WatchMode.AdjustHand_Select , mParts_Hand_HomeTimeMinute_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeMinute_Half},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_HomeTimeMinute_White  },
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeMinute_Half },
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_HomeTimeMinute_Half },
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_HomeTimeMinute_Half },
                { WatchMode.GuideCategory, mParts_Hand_HomeTimeMinute_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_HomeTimeMinute_Half},
                { WatchMode.GuideDetail_Connect, mParts_Hand_HomeTimeMinute_Half },
                { WatchMode.Default , mParts_Hand_HomeTimeMinute_White},
            };
        /// <summary>
        /// The only mode table in this class without a Default entry. It lists the connect effect
        /// for GuideTop_Preconnect and BtOnGuidance and adds the gradation for GuideDetail_Connect.
        /// The menu builder also requests this table for GuideTop_Postconnect, which has no key
        /// here.
        /// </summary>
        private readonly Dictionary<WatchMode,List<wParts>> mFace_EffectLayer =
            new Dictionary<WatchMode, List<wParts>>{
                {
                    WatchMode.CasioMenu_GuideTop_Preconnect, 
                    new List<wParts>{ 
                        mParts_Face_GuideConnection,
                    }
                },
                {
                    WatchMode.BtOnGuidance, 
                    new List<wParts>{ 
                        mParts_Face_GuideConnection,
                    }
                },
                {
                    WatchMode.GuideDetail_Connect, 
                    new List<wParts>{ 
                        mParts_Face_GuideConnection,
                        mParts_Face_GuideGradation,
                    }
                },
            };
        //秒針( ホームタイム)
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeSecond =
            new Dictionary<WatchMode, wParts>{
                { WatchMode.AdjustHand_Select , mParts_Hand_HomeTimeSecond_White},
                { WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeSecond_Half},
                { WatchMode.AdjustHand_Execute_Hand2_3_4_7, mParts_Hand_HomeTimeSecond_White  },
                { WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeSecond_Half },
                { WatchMode.AdjustHand_Execute_Hand6_8_9, mParts_Hand_HomeTimeSecond_Half },
                { WatchMode.AdjustHand_Execute_Hand10, mParts_Hand_HomeTimeSecond_Half },
                { WatchMode.GuideCate_WorldTime, mParts_Hand_HomeTimeSecond_Half},
                { WatchMode.GuideDetail_TimeRecept, mParts_Hand_HomeTimeSecond_Half},
                { WatchMode.Default , mParts_Hand_HomeTimeSecond_White},
            };
        /// <summary>
        /// GuideCategory shows buttons 1, 3 and 4, GuideDetail_TimeRecept shows only button 1, and
        /// Default shows only button 3. The two GuideTop sub-modes request this table without
        /// having keys of their own.
        /// </summary>
        private readonly Dictionary<WatchMode, List<wParts>> mBody_Buttons =
            new Dictionary<WatchMode, List<wParts>> {
                 {
                    WatchMode.GuideCategory, 
                    new List<wParts>{
                        mParts_Body_Button1,
                        mParts_Body_Button3,
                        mParts_Body_Button4,
                    }
                },
                 {
                    WatchMode.GuideDetail_TimeRecept, 
                    new List<wParts>{
                        mParts_Body_Button1,
                    }
                },
                {
                    WatchMode.Default,
                    new List<wParts>{
                        mParts_Body_Button3,                        
                    }
                },
             };

        ///========================================================================================
        /// private static readonly メンバー変数
        private static readonly List<HandType> mHandTypes =
            new List<HandType> {
                HandType.HomeTimeSecond,
                HandType.HomeTimeMinute,
                HandType.HomeTimeHour12,
                HandType.HomeTimeHour24,
                HandType.WorldTimeMinute,
                HandType.WorldTimeHour12,
                HandType.WorldTimeHour24,
                HandType.Datewheel,
                HandType.Function1,
                HandType.FunctionDisc1
            };
        /// <summary>
        /// mHandTypes above lists all ten types that appear as keys in every hand set built here.
        /// This list keeps the seven home-time and world-time hands and leaves out Datewheel,
        /// Function1 and FunctionDisc1.
        /// </summary>
        private static readonly List<HandType> mFlashHandTypes =
            new List<HandType> {
                HandType.HomeTimeSecond,
                HandType.HomeTimeMinute,
                HandType.HomeTimeHour12,
                HandType.HomeTimeHour24,
                HandType.WorldTimeMinute,
                HandType.WorldTimeHour12,
                HandType.WorldTimeHour24
            };

        ///========================================================================================
        /// internal メンバー変数
        internal bool IsVisibleOverlay
        {
            get { return mIsVisibleOverlay; }
            // An assignment is dropped while mOverlaySample is null. That is the case during
            // construction until the overlay is created, and for good after the constructor's
            // early return, so the flag then stays false.
            set
            {
                // The inequality check makes a repeated assignment of the same value a no-op, so
                // the backing field and the image's IsVisible always change together.
                if (mOverlaySample != null && mIsVisibleOverlay != value)
                {
                    mIsVisibleOverlay = value;
                    mOverlaySample.IsVisible = mIsVisibleOverlay;
                }
            }
        }
        /// <summary>
        /// Assigned last in the constructor, after the flash layer; it stays null when the
        /// constructor returns early for a sub-mode.
        /// </summary>
        private DordarioImage mOverlaySample = null;

        /// <summary>
        /// Starts false and is copied to the overlay right after the overlay is created, so the
        /// overlay begins hidden.
        /// </summary>
        private bool mIsVisibleOverlay = false; //インジケータ表示/非表示

        ///========================================================================================
        /// private メンバー関数

        //時計針メソッド
        protected override List<HandType> HandTypes()
        {
            // Returns the shared static list itself rather than a new list, so any change a caller
            // makes to it affects every instance of this view.
            return mHandTypes;
        }
        protected override List<HandType> FlashHandTypes()
        {
            // Returns the seven-entry list of time hands; the date wheel, function hand and
            // function disc are not part of it.
            return mFlashHandTypes;
        }



        //文字板フラッシュのサイズ取得
        protected override double FlashGlassSize()
        {
            // Returns a fixed 196 that is not read from any part; it equals the Width given to
            // mParts_Overlay_Sample.
            return 196;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aWatchMode">起動Activity情報(タップ・スワイプの判定に使用します)</param>
        public WatchViewQXMJ3(WatchMode aWatchMode)
        {
            
            // Must be created before InitWatchModelResources, which calls Add on this dictionary.
            // Both lines run even when the mode check below returns early, so the resource table
            // is always filled.
            mPartsResources = new Dictionary<PartsId, string>(); 
            InitWatchModelResources();

            // Any sub-mode in this list ends construction immediately. mCurrentWatchMode is not
            // assigned, mModeChangeHandSetMap is not created, no image is added and the overlay
            // stays null. A full build needs one of the three parent modes, or a standalone mode
            // that InitWatch handles.
            switch (aWatchMode)
            {
                case WatchMode.CasioMenu_GuideTop_Preconnect:
                case WatchMode.CasioMenu_GuideTop_Postconnect:
                case WatchMode.CasioMenu_StatusTop:
                case WatchMode.CasioMenu_WorldTimeTop:
                case WatchMode.AdjustHand_Select:
                case WatchMode.AdjustHand_Execute_Hand1:
                // Hand2_3_4_6 and Hand7_8_9 appear only in this check; no part table and no init
                // method in this class uses either mode.
                case WatchMode.AdjustHand_Execute_Hand2_3_4_6:
                case WatchMode.AdjustHand_Execute_Hand2_3_4_7:
                case WatchMode.AdjustHand_Execute_Hand5:
                case WatchMode.AdjustHand_Execute_Hand6_8_9:
                case WatchMode.AdjustHand_Execute_Hand7_8_9:
                case WatchMode.AdjustHand_Execute_Hand10:
                case WatchMode.GuideCate_WorldTime:
                case WatchMode.GuideCate_StopWatch:
                    return;
            }

            // Assigned before InitWatchParts and the init methods run. ChangeAdjustHandMode and
            // ChangeGuideCategory later compare it with their parent mode to decide whether they
            // act at all.
            mCurrentWatchMode = aWatchMode;

            // Every init method Adds one hand set per mode it builds, so the map has to exist
            // before the switch below. A new map per instance keeps one watch's hand sets apart
            // from another's.
            mModeChangeHandSetMap = new Dictionary<WatchMode, Dictionary<HandType, DordarioImage>>();

            // Runs with mCurrentWatchMode already assigned, after the body-independent resource
            // table and before any face part is created.
            InitWatchParts(mCurrentWatchMode);


            //  Body
            mWatchBody = new DordarioImage() { Source = GetImageSource(mParts_Body_Bg), Opacity = mParts_Body_Bg.Opacity };

            // The body image takes its source and its 0.45 opacity from mParts_Body_Bg and is
            // attached before any face part. The fade method below overwrites this Opacity while
            // WorldTimeTop is displayed.
            AddChildrenOrigin(mParts_Body_Bg, mWatchBody);

            // FaceBaseLayer
            CreateParts_simple(mParts_Face_BaseLayer);

            // The three parent modes build several sub-mode image sets at once; any other mode
            // builds a single set through InitWatch. Only InitWatch assigns
            // mCurrentWatchDisplayMode; none of the three parent-mode builders in this class does.
            switch (aWatchMode)
            {
                case WatchMode.CasioMenu: // CMトップ画面
                    InitWatch_forCasioMenu();
                    break;
                case WatchMode.AdjustHand: // 時刻あわせ画面
                    InitWatch_forAdjustHand();
                    break;
                case WatchMode.GuideCategory: // GUIDEカテゴリ画面
                    InitWatch_forGuideCategory();
                    break;
                // Reached by every mode that is neither in the early-return list nor a parent
                // mode, e.g. GuideDetail_Connect or GuideDetail_TimeRecept.
                default:
                    InitWatch(aWatchMode);
                    break;
            }

            // Runs after every face and hand part exists and before the overlay, so the overlay is
            // the last image this constructor adds.
            AddChildrenRelativeWatchBodyForFlashLayer();

            // CreateParts_simple returns the image, which is kept so that IsVisibleOverlay can
            // toggle it later.
            mOverlaySample = CreateParts_simple(mParts_Overlay_Sample);
            // mIsVisibleOverlay is still false here, because the setter ignored any earlier
            // assignment while mOverlaySample was null.
            mOverlaySample.IsVisible = mIsVisibleOverlay;
        }

        /// <summary>
        /// 都市情報から針のズレを調節する
        /// </summary>
        /// <param name="aCity">都市情報</param>
        internal override void AdjustWorldCity(City aCity)
        {
            // Works on the hand set of mCurrentWatchDisplayMode only. Where sub-modes own separate
            // disc images, as in the menu and adjust builds, only the disc of the sub-mode shown
            // now turns. If no hand set is found, nothing changes.
            var lHandMap = GetHandMap(mCurrentWatchDisplayMode);
            if (lHandMap == null) { return; }
            // A null city leaves the disc where it is, unlike GetWorldWheelAngle, which maps null
            // to c_UNKNOWN and returns an angle.
            if (aCity == null) { return; }
            // The MANUALLY_ADJUSTED city number bypasses both lookup tables and parks the disc at
            // DOT_ANGLE, -105.75 degrees.
            if (aCity.CityNo == MANUALLY_ADJUSTED) {
                ChangeImageAngle(lHandMap, HandType.FunctionDisc1, FuncDiscAngles.DOT_ANGLE);
                return;
            }

            CityId lCityId;
            // The first lookup is by city number. For example CityNo 281 → c_TYO → scale 17 → 17 ×
            // 7.05 = 119.85 degrees, and CityNo 0 → c_UTC → scale 0 → 0 degrees.
            if (mCityNoTable.TryGetValue(aCity.CityNo, out lCityId))
            {
                ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(lCityId));
            }
            else
            {
                // For a city number that is not in the table, DstSetting is set to Off on the
                // object returned by Clone. Its CityTimeInfo.TimeZone is then read and matched
                // against mCityTimezoneTable.
                var lCityTmp = aCity.Clone; //都市ナンバー外都市は、時差１５分単位を期待する
                lCityTmp.DstSetting = CityConstants.DstSetting.Off;
                // Only exact keys match. For example TimeZone -300 → c_NYC → scale -6 → -42.3
                // degrees, while any value absent from the table drops to DOT_ANGLE.
                if (mCityTimezoneTable.TryGetValue(lCityTmp.CityTimeInfo.TimeZone, out lCityId))
                {
                    ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(lCityId));
                }
                else
                {
                    // 想定外都市→ロケーション探しモードのこと？
                    ChangeImageAngle(lHandMap, HandType.FunctionDisc1, FuncDiscAngles.DOT_ANGLE);
                }
            }
        }
        

        /// <summary>
        /// ワールドホイールの角度取得
        /// </summary>
        /// <param name="aCity">都市情報</param>
        /// <returns>ファンクションディスクの角度</returns>
        internal override double GetWorldWheelAngle(City aCity)
        {
            // Resolves a CityId through the same chain as AdjustWorldCity, but returns the angle
            // instead of turning a hand. Null, MANUALLY_ADJUSTED and unmatched cities all end as
            // c_UNKNOWN, whose scale -15 gives -105.75, the same value as DOT_ANGLE.
            CityId lCityId;
            if (aCity == null) { lCityId = CityId.c_UNKNOWN; }
            else if (aCity.CityNo == MANUALLY_ADJUSTED) { lCityId = CityId.c_UNKNOWN; }
            else if (!mCityNoTable.TryGetValue(aCity.CityNo, out lCityId))
            {
                // A failed TryGetValue has already set lCityId to its default value. The timezone
                // lookup or the c_UNKNOWN assignment below overwrites it before it is used.
                var lCityTmp = aCity.Clone; //都市ナンバー外都市は、時差１５分単位を期待する
                lCityTmp.DstSetting = CityConstants.DstSetting.Off;
                if (!mCityTimezoneTable.TryGetValue(lCityTmp.CityTimeInfo.TimeZone, out lCityId))
                {
                    // 想定外都市→ロケーション探しモードのこと？
                    lCityId = CityId.c_UNKNOWN;
                }
            }
            // Every CityId this method can produce has an entry in mCityScaleTable, so the zero
            // fallback inside GetFuncDiskAngle is not reached from here.
            return GetFuncDiskAngle(lCityId);
        }

        /// <summary>
        /// デイトホイールの角度
        /// </summary>
        /// <param name="aDay">"日"を示す数</param>
        /// <returns>角度</returns>
        internal override double GetDateWheelAngle(int aDay)
        {
            // Day 1 sits at FIRST_ANGLE and each later day adds 360/31. Day 5 gives -46.45 + 4 ×
            // 11.61 = 0, and day 31 gives about 301.94. The input is not range-checked, so day 0
            // gives about -58.06 and day 32 about 313.55.
            return DayWheelAngles.FIRST_ANGLE + DayWheelAngles.SCALE_ANGLE * (aDay - 1);
        }

        //休日表日時針
        internal override double GetCalendarAngle(DayOfWeek aDayOfWeek)
        {
            // Subtracting DayOfWeek.Sunday (value 0) turns the enum into a 0-based offset. Sunday
            // gives 240 degrees, Wednesday 240 + 3 × 18 = 294 and Saturday 348.
            return FuncHandAngles.SUN_ANGLE + FuncHandAngles.SCALE_ANGLE * ((int)aDayOfWeek - (int)DayOfWeek.Sunday);
        }

        internal override void FadeCasioMenuMode4SwapCity(double aProgress)
        {
            // Opacity falls linearly from 0.4 at progress 0 to 0.25 at progress 1 (0.325 at 0.5),
            // and only while WorldTimeTop is displayed. Progress outside 0..1 is not clamped, so 2
            // gives 0.1; in every other mode the body keeps its current opacity.
            if(mCurrentWatchDisplayMode == WatchMode.CasioMenu_WorldTimeTop)
                mWatchBody.Opacity = 0.4 - 0.15 * aProgress;
        }

        internal override void ChangeAdjustHandMode(WatchMode aWatchMode)
        {
            // Only a watch built for the AdjustHand parent mode has the per-sub-mode hand sets
            // this method switches between. Any other watch returns here without change.
            if (mCurrentWatchMode != WatchMode.AdjustHand) { return; }

            // Stored before GetHandMap and the visibility update, so both act on the newly chosen
            // sub-mode.
            mCurrentWatchDisplayMode = aWatchMode;

            var lHandMap = GetHandMap(mCurrentWatchDisplayMode);
            var ltmpHomeAngles = new HandAngles(HandAngles.HWType.HomeTime);
            // Two fresh angle sources per call: the HomeTime type feeds the home-time hands and
            // the AdjustHand type feeds the world-time hands.
            var ltmpWTAngles = new HandAngles(HandAngles.HWType.AdjustHand);

            // Each adjust sub-mode owns its own ten images, so a hand a branch leaves out keeps
            // whatever angle that sub-mode's image last received. Hand1 skips the function hand,
            // Hand2_3_4_7 the home-time hands, Hand5 the date wheel, Hand6_8_9 the world-time
            // hands and Hand10 the function disc.
            switch (mCurrentWatchDisplayMode)
            {
                case WatchMode.AdjustHand_Execute_Hand1:
                    {
                        AdjustHandAnglesHomeTime(lHandMap, ltmpHomeAngles);
                        AdjustHandAnglesWorldTime(lHandMap, ltmpWTAngles);
                        // Day 5 puts the date wheel at 0 degrees (see GetDateWheelAngle). c_UTC
                        // has scale 0, so the function disc goes to 0 degrees as well.
                        ChangeImageAngle(lHandMap, HandType.Datewheel, GetDateWheelAngle(5));
                        ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));

                        break;
                    }
                case WatchMode.AdjustHand_Execute_Hand2_3_4_7:
                    {
                        AdjustHandAnglesWorldTime(lHandMap, ltmpWTAngles);
                        // SUN_ANGLE parks the function hand at 240 degrees, the Sunday position of
                        // GetCalendarAngle.
                        ChangeImageAngle(lHandMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                        ChangeImageAngle(lHandMap, HandType.Datewheel, GetDateWheelAngle(5));
                        ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));

                        break;
                    }
                case WatchMode.AdjustHand_Execute_Hand5:
                    {
                        AdjustHandAnglesHomeTime(lHandMap, ltmpHomeAngles);
                        AdjustHandAnglesWorldTime(lHandMap, ltmpWTAngles);
                        ChangeImageAngle(lHandMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                        ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));
                        break;
                    }
                case WatchMode.AdjustHand_Execute_Hand6_8_9:
                    {
                        AdjustHandAnglesHomeTime(lHandMap, ltmpHomeAngles);
                        ChangeImageAngle(lHandMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                        ChangeImageAngle(lHandMap, HandType.Datewheel, GetDateWheelAngle(5));
                        ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));
                        break;
                    }
                case WatchMode.AdjustHand_Execute_Hand10:
                    {
                        AdjustHandAnglesHomeTime(lHandMap, ltmpHomeAngles);
                        AdjustHandAnglesWorldTime(lHandMap, ltmpWTAngles);
                        ChangeImageAngle(lHandMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                        ChangeImageAngle(lHandMap, HandType.Datewheel, GetDateWheelAngle(5));
                        break;
                    }
                // Handles AdjustHand_Select and every mode without its own case, including
                // Hand2_3_4_6 and Hand7_8_9. This branch sets all five groups: home time, world
                // time, function hand, date wheel and disc.
                default: // AdjustHand_Select
                    {
                        AdjustHandAnglesHomeTime(lHandMap, ltmpHomeAngles);
                        AdjustHandAnglesWorldTime(lHandMap, ltmpWTAngles);
                        ChangeImageAngle(lHandMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                        ChangeImageAngle(lHandMap, HandType.Datewheel, GetDateWheelAngle(5));
                        ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));
                        break;
                    }
            }

            // Runs after all angles are in place and switches the visible parts over to the newly
            // stored display mode.
            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }

        internal override void ChangeGuideCategory(WatchMode aWatchMode)
        {
            // Runs only on a watch built for the GuideCategory parent mode; every other watch
            // returns unchanged.
            if (mCurrentWatchMode != WatchMode.GuideCategory) { return; }

            mCurrentWatchDisplayMode = aWatchMode;

            var lHandMap = GetHandMap(mCurrentWatchDisplayMode);
            // Home-time hands, function hand and date wheel are set for every sub-mode before the
            // switch, so even a mode with no case below still gets them.
            AdjustHandAnglesHomeTime(lHandMap, new HandAngles(HandAngles.HWType.HomeTime));

            ChangeImageAngle(lHandMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
            ChangeImageAngle(lHandMap, HandType.Datewheel, GetDateWheelAngle(5));

            // FunctionDisc1, Datewheel, HomeTimeHour12 and HomeTimeMinute are single images that
            // both guide sub-modes share. Moving the disc to STW_ANGLE in the stopwatch case also
            // moves the disc the world-time set points at; the world-time case puts it back to 0
            // degrees (c_UTC).
            switch (mCurrentWatchDisplayMode)
            {
                case WatchMode.GuideCate_WorldTime:
                    {
                        AdjustHandAnglesWorldTime(lHandMap, new HandAngles(HandAngles.HWType.WorldTime));
                        ChangeImageAngle(lHandMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));
                        break;
                    }
                case WatchMode.GuideCate_StopWatch:
                    {
                        // The StopWatch angle type drives the world-time hands of the stopwatch
                        // set, which are separate images from those of the world-time set.
                        AdjustHandAnglesWorldTime(lHandMap, new HandAngles(HandAngles.HWType.StopWatch));
                        // Only the stopwatch set's own second hand is zeroed; GuideCate_WorldTime
                        // has a separate second-hand image.
                        ChangeImageAngle(lHandMap, HandType.HomeTimeSecond, 0);
                        // -148.05 degrees, 21 steps of 7.05 below zero.
                        ChangeImageAngle(lHandMap, HandType.FunctionDisc1, FuncDiscAngles.STW_ANGLE);
                        break;
                    }
            }

            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }
        protected override void InitWatch(WatchMode aWatchMode)
        {
            // Set first, so that the single mode this watch was built for is also the displayed
            // mode that GetHandMap and AdjustWorldCity use.
            mCurrentWatchDisplayMode = aWatchMode;

            // ファンクションディス
            DordarioImage lFuncDisk = CreateParts(aWatchMode, mFace_WorldWheel);

            // デイトサブダイヤル
            DordarioImage lDateSubdial = CreateParts(aWatchMode, mFace_DateWheel);

            // 文字板
            CreatePartsFromList(aWatchMode, mFace_MojibanLayer);

            // ウィンドウ
            CreatePartsFromList(aWatchMode, mFace_WindowLayer);

            // ワールドタイム24時間針
            DordarioImage lWorldTime24HourHand = CreateParts(aWatchMode, mHand_WorldTimeHour24);

            // ワールドタイム時針
            DordarioImage lWorldTimeHourHand = CreateParts(aWatchMode, mHand_WorldTimeHour12);

            // ワールドタイム分針
            DordarioImage lWorldTimeMinuteHand = CreateParts(aWatchMode, mHand_WorldTimeMinute);

            // ホームタイム24時間針
            DordarioImage lHomeTime24HourHand = CreateParts(aWatchMode, mHand_HomeTimeHour24);

            // ファンクション針
            DordarioImage lFuncHand = CreateParts(aWatchMode, mHand_Function);

            // 時刻あわせ「ぶんじ」
            CreateParts(aWatchMode, mFace_HourMinuteGaugeLayer);

            // 時刻教示
            CreatePartsFromList(aWatchMode, mFace_TokijiLayer);

            // ホームタイム時計針
            DordarioImage lHomeTimeHourHand = CreateParts(aWatchMode, mHand_HomeTimeHour12);

            // ホームタイム分針
            DordarioImage lHomeTimeMinuteHand = CreateParts(aWatchMode, mHand_HomeTimeMinute);

            // ホームタイム秒針
            DordarioImage lHomeTimeSecondHand = CreateParts(aWatchMode, mHand_HomeTimeSecond);

            // 針制御用マップ(main)の追加
            CreatePartsFromList(aWatchMode, mFace_EffectLayer);
            // Effect and button parts are requested last. Their images are not kept in locals,
            // because no hand set refers to them and no method here turns them.
            CreatePartsFromList(aWatchMode, mBody_Buttons);

            // Maps each of the ten HandTypes to the image created for it above. This is the set
            // the angle methods receive from GetHandMap for aWatchMode.
            var handSetMap = new Dictionary<HandType, DordarioImage> {
                {HandType.FunctionDisc1, lFuncDisk },
                {HandType.Datewheel , lDateSubdial },
                {HandType.WorldTimeHour24, lWorldTime24HourHand },
                {HandType.WorldTimeHour12, lWorldTimeHourHand },
                {HandType.WorldTimeMinute, lWorldTimeMinuteHand },
                {HandType.HomeTimeHour24, lHomeTime24HourHand },
                {HandType.Function1, lFuncHand },
                {HandType.HomeTimeHour12, lHomeTimeHourHand },
                {HandType.HomeTimeMinute, lHomeTimeMinuteHand },
                {HandType.HomeTimeSecond, lHomeTimeSecondHand }
            }; 
            // Dictionary.Add throws ArgumentException if this mode already has a hand set, so each
            // mode can be initialized only once per watch.
            mModeChangeHandSetMap.Add(aWatchMode, handSetMap);

           

            // Only the two guide-detail modes get starting angles here. For any other standalone
            // mode the images keep the angles they were created with.
            switch (aWatchMode)
            {
                case WatchMode.GuideDetail_TimeRecept: // GUIDE詳細・時刻受信画面
                    // 時刻
                    AdjustHandAnglesHomeTime(handSetMap, new HandAngles(HandAngles.HWType.HomeTime));

                    // 初期都市ここのみ
                    AdjustHandAnglesWorldTime(handSetMap, new HandAngles(HandAngles.HWType.WorldTime));
                    ChangeImageAngle(handSetMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    ChangeImageAngle(handSetMap, HandType.Datewheel, GetDateWheelAngle(5));
                    ChangeImageAngle(handSetMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));
                    // 78.0 degrees matches HomeTimeSecondAngles.CONNECT_ANGLE (13 × 6).
                    ChangeImageAngle(handSetMap, HandType.HomeTimeSecond, 78.0);
                    break;

                // Same angles as GuideDetail_TimeRecept. In this mode the window list also holds
                // the second-hand part at a fixed 24 degrees, so two second-hand images sit at
                // different angles.
                case WatchMode.GuideDetail_Connect: // GUIDE詳細・接続画面
                    // 時刻
                    AdjustHandAnglesHomeTime(handSetMap, new HandAngles(HandAngles.HWType.HomeTime));

                    // 初期都市ここのみ
                    AdjustHandAnglesWorldTime(handSetMap, new HandAngles(HandAngles.HWType.WorldTime));
                    ChangeImageAngle(handSetMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    ChangeImageAngle(handSetMap, HandType.Datewheel, GetDateWheelAngle(5));
                    ChangeImageAngle(handSetMap, HandType.FunctionDisc1, GetFuncDiskAngle(CityId.c_UTC));
                    // Again 78 degrees, the same value as CONNECT_ANGLE.
                    ChangeImageAngle(handSetMap, HandType.HomeTimeSecond, 78.0);
                    break;
            }
        }
        protected override void InitWatch_forCasioMenu()
        {
            // A new image-list map is assigned before any SetModChgLst variant runs. Each of the
            // three parent-mode builders does this, while InitWatch does not.
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // Buttons are created only for the two GuideTop sub-modes; StatusTop and WorldTimeTop
            // get none.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mBody_Buttons);
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mBody_Buttons);

            //ファンクションディス
            DordarioImage lConnect_FuncDisk =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_WorldWheel);
            // Each sub-mode gets its own world-wheel image. Among these four, only WorldTimeTop
            // has a key of its own in mFace_WorldWheel, which selects the blue variant.
            DordarioImage lGuideHmc_FuncDisk =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_WorldWheel);
            // The StatusTop disc is a separate image, so turning it does not move the disc of any
            // other sub-mode.
            DordarioImage lSettingItem_FuncDisk =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mFace_WorldWheel);
            // WorldTimeTop's disc comes from the blue entry in mFace_WorldWheel.
            DordarioImage lTimeAdjust_FuncDisk =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mFace_WorldWheel);

            //デイトサブダイヤル
            DordarioImage lDateSubdial =
                CreateParts(WatchMode.CasioMenu, mFace_DateWheel);

            // 文字板
            CreatePartsFromList(WatchMode.CasioMenu, mFace_MojibanLayer);

            // ぶんじ
            CreateParts(WatchMode.CasioMenu, mFace_HourMinuteGaugeLayer);

            // ウィンドウ
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_WindowLayer);
            // Window lists are built per sub-mode; only WorldTimeTop has its own entry in
            // mFace_WindowLayer.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_WindowLayer);
            // StatusTop gets its own window images, taken from the table's Default list.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mFace_WindowLayer);
            // WorldTimeTop's windows use the blue world window and world-time plate listed for it.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mFace_WindowLayer);

            //ワールドタイム24時間針
            DordarioImage lConnect_WT24hHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mHand_WorldTimeHour24);
            // The three world-time hands are created once for each of the four sub-modes, giving
            // twelve separate images in total.
            DordarioImage lGuideHmc_WT24hHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mHand_WorldTimeHour24);
            // The StatusTop world-time hands have keys in all three world-time tables and use the
            // plain black images.
            DordarioImage lSettingItem_WT24hHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mHand_WorldTimeHour24);
            // WorldTimeTop has no key in the world-time hand tables, unlike the other three
            // sub-modes here.
            DordarioImage lTimeAdjust_WT24hHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mHand_WorldTimeHour24);

            //ワールドタイム時針
            DordarioImage lConnect_WTHHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mHand_WorldTimeHour12);
            // The GuideTop_Postconnect hour hand is a separate image from the Preconnect one,
            // although both use the same black variant.
            DordarioImage lGuideHmc_WTHHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mHand_WorldTimeHour12);
            // StatusTop's hour hand, one of four separate world-time hour hands.
            DordarioImage lSettingItem_WTHHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mHand_WorldTimeHour12);
            // The WorldTimeTop hour hand is the last of the four per-sub-mode hour hands.
            DordarioImage lTimeAdjust_WTHHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mHand_WorldTimeHour12);

            //ワールドタイム分針
            DordarioImage lConnect_WTMHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mHand_WorldTimeMinute);
            // The minute hands follow the same one-per-sub-mode pattern as the wheel and the other
            // world-time hands.
            DordarioImage lGuideHmc_WTMHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mHand_WorldTimeMinute);
            // The StatusTop minute hand uses the black L18 variant.
            DordarioImage lSettingItem_WTMHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mHand_WorldTimeMinute);
            // The WorldTimeTop minute hand completes the per-sub-mode images. From here on, the
            // hands are created once under the parent mode and shared.
            DordarioImage lTimeAdjust_WTMHand =
                CreatePartsAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mHand_WorldTimeMinute);

            //ホームタイム24時間針
            DordarioImage lHT24hHand =
                CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour24);

            //ファンクション針
            DordarioImage lFuncHand =
                CreateParts(WatchMode.CasioMenu, mHand_Function);

            //時刻教示
            CreatePartsFromList(WatchMode.CasioMenu, mFace_TokijiLayer);

            //ホームタイム時計針
            DordarioImage lHTHHand =
                CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour12);

            //ホームタイム分針
            DordarioImage lHTMHand =
                CreateParts(WatchMode.CasioMenu, mHand_HomeTimeMinute);

            //ホームタイム秒針
            DordarioImage lHTSHand =
                CreateParts(WatchMode.CasioMenu, mHand_HomeTimeSecond);

            // Effects are requested for both GuideTop sub-modes, but mFace_EffectLayer has a key
            // only for Preconnect.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_EffectLayer);
            // Postconnect requests the effect table as well; StatusTop and WorldTimeTop never do.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_EffectLayer);

            // 針制御用マップの追加

            var mapping = new Dictionary<HandType, DordarioImage>{
                                    {HandType.FunctionDisc1, lConnect_FuncDisk},
                                    {HandType.Datewheel, lDateSubdial},
                                    {HandType.WorldTimeHour24, lConnect_WT24hHand},
                                    {HandType.WorldTimeHour12, lConnect_WTHHand},
                                    {HandType.WorldTimeMinute, lConnect_WTMHand},
                                    {HandType.HomeTimeHour24, lHT24hHand},
                                    {HandType.Function1, lFuncHand},
                                    {HandType.HomeTimeHour12, lHTHHand},
                                    {HandType.HomeTimeMinute, lHTMHand},
                                    {HandType.HomeTimeSecond, lHTSHand}
            };
            // Four hand sets follow. They differ only in FunctionDisc1 and the three world-time
            // hands; the date wheel and all home-time and function hands point at shared images,
            // so turning one of those in any sub-mode moves it in all four.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Preconnect, mapping);

            mapping =new Dictionary<HandType, DordarioImage> {
                                    {HandType.FunctionDisc1, lGuideHmc_FuncDisk},
                                    {HandType.Datewheel, lDateSubdial},
                                    {HandType.WorldTimeHour24, lGuideHmc_WT24hHand},
                                    {HandType.WorldTimeHour12, lGuideHmc_WTHHand},
                                    {HandType.WorldTimeMinute, lGuideHmc_WTMHand},
                                    {HandType.HomeTimeHour24, lHT24hHand},
                                    {HandType.Function1, lFuncHand},
                                    {HandType.HomeTimeHour12, lHTHHand},
                                    {HandType.HomeTimeMinute, lHTMHand},
                                    {HandType.HomeTimeSecond, lHTSHand}
            };
            // Postconnect set: its own disc and world-time hands, with the shared rest.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Postconnect, mapping);

            mapping =new Dictionary<HandType, DordarioImage> {
                                    {HandType.FunctionDisc1, lSettingItem_FuncDisk},
                                    {HandType.Datewheel, lDateSubdial},
                                    {HandType.WorldTimeHour24, lSettingItem_WT24hHand},
                                    {HandType.WorldTimeHour12, lSettingItem_WTHHand},
                                    {HandType.WorldTimeMinute, lSettingItem_WTMHand},
                                    {HandType.HomeTimeHour24, lHT24hHand},
                                    {HandType.Function1, lFuncHand},
                                    {HandType.HomeTimeHour12, lHTHHand},
                                    {HandType.HomeTimeMinute, lHTMHand},
                                    {HandType.HomeTimeSecond, lHTSHand}
            };
            // StatusTop set, built the same way.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_StatusTop, mapping);

            mapping =new Dictionary<HandType, DordarioImage> {
                                    {HandType.FunctionDisc1, lTimeAdjust_FuncDisk},
                                    {HandType.Datewheel, lDateSubdial},
                                    {HandType.WorldTimeHour24, lTimeAdjust_WT24hHand},
                                    {HandType.WorldTimeHour12, lTimeAdjust_WTHHand},
                                    {HandType.WorldTimeMinute, lTimeAdjust_WTMHand},
                                    {HandType.HomeTimeHour24, lHT24hHand},
                                    {HandType.Function1, lFuncHand},
                                    {HandType.HomeTimeHour12, lHTHHand},
                                    {HandType.HomeTimeMinute, lHTMHand},
                                    {HandType.HomeTimeSecond, lHTSHand}
            };
            // WorldTimeTop set; FadeCasioMenuMode4SwapCity acts only while this sub-mode is
            // displayed.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_WorldTimeTop, mapping);
        }
        protected override void InitWatch_forAdjustHand()
        {
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // ワールドタイムホイール
            DordarioImage lFuncDisk_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_WorldWheel);
            // Every adjust sub-mode gets a separate image for every hand and wheel, unlike the
            // other parent builders. Only the mojiban, created once under AdjustHand, is shared.
            DordarioImage lFuncDisk_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_WorldWheel);
            // The Hand2_3_4_7 wheel uses the Default entry's black image, because mFace_WorldWheel
            // has no key for this mode.
            DordarioImage lFuncDisk_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mFace_WorldWheel);
            // The Hand5 world wheel is separate from the one in the Hand5 date-wheel set created
            // below.
            DordarioImage lFuncDisk_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_WorldWheel);
            // Hand6_8_9 world wheel, one of six separate disc images.
            DordarioImage lFuncDisk_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mFace_WorldWheel);
            // The Hand10 world wheel uses the adjust variant listed in mFace_WorldWheel.
            DordarioImage lFuncDisk_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mFace_WorldWheel);

            // デイトホイール
            DordarioImage lDate_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_DateWheel);
            // Date wheels are also per sub-mode, so GetDateWheelAngle(5) must be applied in each
            // branch of ChangeAdjustHandMode that wants day 5 shown.
            DordarioImage lDate_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_DateWheel);
            // The Hand2_3_4_7 date wheel has no key in mFace_DateWheel.
            DordarioImage lDate_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mFace_DateWheel);
            // Hand5 uses the adjust date wheel, and ChangeAdjustHandMode leaves its angle
            // unchanged in that branch.
            DordarioImage lDate_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_DateWheel);
            // Hand6_8_9 date wheel, a separate image.
            DordarioImage lDate_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mFace_DateWheel);
            // Hand10 date wheel, the last of the six.
            DordarioImage lDate_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mFace_DateWheel);

            // 文字板
            CreatePartsFromList(WatchMode.AdjustHand, mFace_MojibanLayer);

            // ぶんじ
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_HourMinuteGaugeLayer);
            // The hour-minute gauge is created for each sub-mode, so Hand2_3_4_7 can show its
            // white variant while the others show black.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_HourMinuteGaugeLayer);
            // This is the one call that picks the white gauge.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mFace_HourMinuteGaugeLayer);
            // Hand5 gauge, black.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_HourMinuteGaugeLayer);
            // Hand6_8_9 gauge, black.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mFace_HourMinuteGaugeLayer);
            // Hand10 gauge, black.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mFace_HourMinuteGaugeLayer);

            // ウィンドウ
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_WindowLayer);
            // Window lists per sub-mode. Hand1 turns the function plate blue.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_WindowLayer);
            // Hand2_3_4_7 turns the 24-hour plate blue.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mFace_WindowLayer);
            // Hand5 keeps all plates black.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_WindowLayer);
            // Hand6_8_9 turns the world-time plate blue.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mFace_WindowLayer);
            // Hand10 keeps all plates black.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mFace_WindowLayer);

            //ワールドタイム24時間針
            DordarioImage lWT24hHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeHour24);
            // World-time 24-hour hand for Hand1, half-transparent in mHand_WorldTimeHour24.
            DordarioImage lWT24hHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_WorldTimeHour24);
            // Half-transparent for Hand2_3_4_7.
            DordarioImage lWT24hHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_WorldTimeHour24);
            // Half-transparent for Hand5.
            DordarioImage lWT24hHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_WorldTimeHour24);
            // White for Hand6_8_9, the branch that does not set world-time angles.
            DordarioImage lWT24hHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_WorldTimeHour24);
            // Half-transparent for Hand10.
            DordarioImage lWT24hHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_WorldTimeHour24);


            // ワールドタイム時計針
            DordarioImage lWTHHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeHour12);
            // Per-sub-mode world-time hour hands, with the same visual split as the 24-hour hands.
            DordarioImage lWTHHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_WorldTimeHour12);
            // Hand2_3_4_7 hour hand.
            DordarioImage lWTHHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_WorldTimeHour12);
            // Hand5 hour hand.
            DordarioImage lWTHHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_WorldTimeHour12);
            // Hand6_8_9 hour hand, white.
            DordarioImage lWTHHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_WorldTimeHour12);
            // Hand10 hour hand.
            DordarioImage lWTHHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_WorldTimeHour12);

            // ワールドタイム分針
            DordarioImage lWTMHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeMinute);
            // Per-sub-mode world-time minute hands.
            DordarioImage lWTMHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_WorldTimeMinute);
            // Hand2_3_4_7 minute hand.
            DordarioImage lWTMHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_WorldTimeMinute);
            // Hand5 minute hand.
            DordarioImage lWTMHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_WorldTimeMinute);
            // Hand6_8_9 minute hand, white.
            DordarioImage lWTMHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_WorldTimeMinute);
            // Hand10 minute hand.
            DordarioImage lWTMHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_WorldTimeMinute);

            //ホームタイム24時間針
            DordarioImage lHT24hHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeHour24);
            // Per-sub-mode home-time 24-hour hands; only Select and Hand2_3_4_7 use the white
            // variant.
            DordarioImage lHT24hHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeHour24);
            // Hand2_3_4_7 24-hour hand, white, though that branch does not set home-time angles.
            DordarioImage lHT24hHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_HomeTimeHour24);
            // Hand5 24-hour hand, half.
            DordarioImage lHT24hHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeHour24);
            // Hand6_8_9 24-hour hand, half.
            DordarioImage lHT24hHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_HomeTimeHour24);
            // Hand10 24-hour hand, half.
            DordarioImage lHT24hHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_HomeTimeHour24);


            //ファンクションの針
            DordarioImage lFuncHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_Function);
            // Per-sub-mode function hands. Hand1 shows white, and the Hand1 branch is the one that
            // leaves Function1's angle unchanged.
            DordarioImage lFuncHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_Function);
            // Hand2_3_4_7 function hand, half.
            DordarioImage lFuncHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_Function);
            // Hand5 function hand, half.
            DordarioImage lFuncHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_Function);
            // Hand6_8_9 function hand, half.
            DordarioImage lFuncHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_Function);
            // Hand10 function hand, half.
            DordarioImage lFuncHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_Function);

            //時刻教示
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_TokijiLayer);
            // Tokiji lists per sub-mode; only Hand2_3_4_7 gets the opaque L22 layer.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_TokijiLayer);
            // This is the call that picks the opaque layer.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mFace_TokijiLayer);
            // Hand5 tokiji, half.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_TokijiLayer);
            // Hand6_8_9 tokiji, half.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mFace_TokijiLayer);
            // Hand10 tokiji, half.
            CreatePartsFromListAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mFace_TokijiLayer);

            //ホームタイム時計針
            DordarioImage lHTHHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeHour12);
            // Per-sub-mode home-time hour hands, with the same white or half split as the 24-hour
            // hands.
            DordarioImage lHTHHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeHour12);
            // Hand2_3_4_7 hour hand, white.
            DordarioImage lHTHHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_HomeTimeHour12);
            // Hand5 hour hand, half.
            DordarioImage lHTHHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeHour12);
            // Hand6_8_9 hour hand, half.
            DordarioImage lHTHHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_HomeTimeHour12);
            // Hand10 hour hand, half.
            DordarioImage lHTHHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_HomeTimeHour12);

            //ホームタイム分針
            DordarioImage lHTMHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeMinute);
            // Per-sub-mode home-time minute hands.
            DordarioImage lHTMHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeMinute);
            // Hand2_3_4_7 minute hand, white.
            DordarioImage lHTMHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_HomeTimeMinute);
            // Hand5 minute hand.
            DordarioImage lHTMHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeMinute);
            // Hand6_8_9 minute hand.
            DordarioImage lHTMHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_HomeTimeMinute);
            // Hand10 minute hand.
            DordarioImage lHTMHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_HomeTimeMinute);

            //ホームタイム秒針
            DordarioImage lHTSHand_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeSecond);
            // Per-sub-mode home-time second hands. mHand_HomeTimeSecond lists all six adjust
            // modes.
            DordarioImage lHTSHand_TokijiMody = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeSecond);
            // Hand2_3_4_7 second hand, white.
            DordarioImage lHTSHand_houtatusikanmeimodorito = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_7, mHand_HomeTimeSecond);
            // Hand5 second hand, half.
            DordarioImage lHTSHand_NattCity_LN = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeSecond);
            // Hand6_8_9 second hand, half.
            DordarioImage lHTSHand_NattCity_OV = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand6_8_9, mHand_HomeTimeSecond);
            // Hand10 second hand, half.
            DordarioImage lHTSHand_Kakunin = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand10, mHand_HomeTimeSecond);

            // 針制御用マップの追加

            var map = new Dictionary<HandType, DordarioImage>{
                                {HandType.FunctionDisc1, lFuncDisk_Select},
                                {HandType.Datewheel, lDate_Select},
                                {HandType.WorldTimeHour24, lWT24hHand_Select},
                                {HandType.WorldTimeHour12, lWTHHand_Select},
                                {HandType.WorldTimeMinute, lWTMHand_Select},
                                {HandType.HomeTimeHour24, lHT24hHand_Select},
                                {HandType.Function1, lFuncHand_Select},
                                {HandType.HomeTimeHour12, lHTHHand_Select},
                                {HandType.HomeTimeMinute, lHTMHand_Select},
                                {HandType.HomeTimeSecond, lHTSHand_Select}
            }; 
            // Six hand sets follow, one per sub-mode, and no image is shared between them.
            // ChangeAdjustHandMode therefore has to set each hand it wants positioned inside each
            // branch.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Select, map);

            map = new Dictionary<HandType, DordarioImage>{
                                {HandType.FunctionDisc1, lFuncDisk_TokijiMody},
                                {HandType.Datewheel, lDate_TokijiMody},
                                {HandType.WorldTimeHour24, lWT24hHand_TokijiMody},
                                {HandType.WorldTimeHour12, lWTHHand_TokijiMody},
                                {HandType.WorldTimeMinute, lWTMHand_TokijiMody},
                                {HandType.HomeTimeHour24, lHT24hHand_TokijiMody},
                                {HandType.Function1, lFuncHand_TokijiMody},
                                {HandType.HomeTimeHour12, lHTHHand_TokijiMody},
                                {HandType.HomeTimeMinute, lHTMHand_TokijiMody},
                                {HandType.HomeTimeSecond, lHTSHand_TokijiMody}
            };
            // Hand1 set.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand1, map);

            map = new Dictionary<HandType, DordarioImage>{
                                {HandType.FunctionDisc1, lFuncDisk_houtatusikanmeimodorito},
                                {HandType.Datewheel, lDate_houtatusikanmeimodorito},
                                {HandType.WorldTimeHour24, lWT24hHand_houtatusikanmeimodorito},
                                {HandType.WorldTimeHour12, lWTHHand_houtatusikanmeimodorito},
                                {HandType.WorldTimeMinute, lWTMHand_houtatusikanmeimodorito},
                                {HandType.HomeTimeHour24, lHT24hHand_houtatusikanmeimodorito},
                                {HandType.Function1, lFuncHand_houtatusikanmeimodorito},
                                {HandType.HomeTimeHour12, lHTHHand_houtatusikanmeimodorito},
                                {HandType.HomeTimeMinute, lHTMHand_houtatusikanmeimodorito},
                                {HandType.HomeTimeSecond, lHTSHand_houtatusikanmeimodorito}
            };
            // Hand2_3_4_7 set.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand2_3_4_7, map);

            map = new Dictionary<HandType, DordarioImage>{
                                {HandType.FunctionDisc1, lFuncDisk_NattCity_LN},
                                {HandType.Datewheel, lDate_NattCity_LN},
                                {HandType.WorldTimeHour24, lWT24hHand_NattCity_LN},
                                {HandType.WorldTimeHour12, lWTHHand_NattCity_LN},
                                {HandType.WorldTimeMinute, lWTMHand_NattCity_LN},
                                {HandType.HomeTimeHour24, lHT24hHand_NattCity_LN},
                                {HandType.Function1, lFuncHand_NattCity_LN},
                                {HandType.HomeTimeHour12, lHTHHand_NattCity_LN},
                                {HandType.HomeTimeMinute, lHTMHand_NattCity_LN},
                                {HandType.HomeTimeSecond, lHTSHand_NattCity_LN}
            };
            // Hand5 set.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand5, map);

            map = new Dictionary<HandType, DordarioImage>{
                                {HandType.FunctionDisc1, lFuncDisk_NattCity_OV},
                                {HandType.Datewheel, lDate_NattCity_OV},
                                {HandType.WorldTimeHour24, lWT24hHand_NattCity_OV},
                                {HandType.WorldTimeHour12, lWTHHand_NattCity_OV},
                                {HandType.WorldTimeMinute, lWTMHand_NattCity_OV},
                                {HandType.HomeTimeHour24, lHT24hHand_NattCity_OV},
                                {HandType.Function1, lFuncHand_NattCity_OV},
                                {HandType.HomeTimeHour12, lHTHHand_NattCity_OV},
                                {HandType.HomeTimeMinute, lHTMHand_NattCity_OV},
                                {HandType.HomeTimeSecond, lHTSHand_NattCity_OV}
            };
            // Hand6_8_9 set.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand6_8_9, map);

            map = new Dictionary<HandType, DordarioImage>{
                                {HandType.FunctionDisc1, lFuncDisk_Kakunin},
                                {HandType.Datewheel, lDate_Kakunin},
                                {HandType.WorldTimeHour24, lWT24hHand_Kakunin},
                                {HandType.WorldTimeHour12, lWTHHand_Kakunin},
                                {HandType.WorldTimeMinute, lWTMHand_Kakunin},
                                {HandType.HomeTimeHour24, lHT24hHand_Kakunin},
                                {HandType.Function1, lFuncHand_Kakunin},
                                {HandType.HomeTimeHour12, lHTHHand_Kakunin},
                                {HandType.HomeTimeMinute, lHTMHand_Kakunin},
                                {HandType.HomeTimeSecond, lHTSHand_Kakunin}
            };
            // Hand10 set. Hand2_3_4_6 and Hand7_8_9 get no set here.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand10, map);
        }
        protected override void InitWatch_forGuideCategory()
        {
            // The image-list map is created fresh before the per-sub-mode calls below.
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // The buttons, world wheel, date wheel, mojiban, gauge, home-time hour hand and
            // home-time minute hand are created once under GuideCategory and shared by both
            // sub-modes. The buttons come from the GuideCategory entry, i.e. buttons 1, 3 and 4.
            CreatePartsFromList(WatchMode.GuideCategory, mBody_Buttons);
            // ファンクションディス
            DordarioImage lConnect_FuncDisk = CreateParts(WatchMode.GuideCategory, mFace_WorldWheel);
            // デイトサブダイヤル
            DordarioImage lConnect_Date = CreateParts(WatchMode.GuideCategory, mFace_DateWheel);
            // 文字板
            CreatePartsFromList(WatchMode.GuideCategory, mFace_MojibanLayer);
            // ぶんじ
            CreateParts(WatchMode.GuideCategory, mFace_HourMinuteGaugeLayer);
            //ウィンドウ
            CreatePartsFromListAndSetModChgLst(WatchMode.GuideCate_WorldTime, mFace_WindowLayer);
            // Window lists per sub-mode: WorldTime uses the guide function plate and a blue
            // 24-hour plate, and StopWatch uses black plates for both.
            CreatePartsFromListAndSetModChgLst(WatchMode.GuideCate_StopWatch, mFace_WindowLayer);
            //ワールドタイム24時間針
            DordarioImage lConnect_WT24hHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_WorldTimeHour24);
            // World-time hands are separate per sub-mode, so the StopWatch angles set in
            // ChangeGuideCategory leave the world-time sub-mode's hands alone.
            DordarioImage lConnect_NorMal_WT24hHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_WorldTimeHour24);
            //ワールドタイム時針
            DordarioImage lConnect_WTHHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_WorldTimeHour12);
            // StopWatch hour hand, separate from the WorldTime one.
            DordarioImage lConnect_NorMal_WTHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_WorldTimeHour12);
            //ワールドタイム分針
            DordarioImage lConnect_WTMHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_WorldTimeMinute);
            // StopWatch minute hand, separate from the WorldTime one.
            DordarioImage lConnect_NorMal_WTMHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_WorldTimeMinute);
            //ホームタイム24時間針 
            DordarioImage lConnect_HT24hHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_HomeTimeHour24);
            // StopWatch 24-hour hand, half in mHand_HomeTimeHour24.
            DordarioImage lConnect_NorMal_HT24hHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_HomeTimeHour24);
            //ファンクション針
            DordarioImage lConnect_FuncHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_Function);
            // StopWatch function hand, half in mHand_Function.
            DordarioImage lConnect_NorMal_FuncHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_Function);
            //時刻教示
            CreatePartsFromListAndSetModChgLst(WatchMode.GuideCate_WorldTime, mFace_TokijiLayer);
            // Tokiji per sub-mode; only GuideCate_WorldTime has its own entry in
            // mFace_TokijiLayer.
            CreatePartsFromListAndSetModChgLst(WatchMode.GuideCate_StopWatch, mFace_TokijiLayer);
            //ホームタイム時計針
            DordarioImage lConnect_HTHHand = CreateParts(WatchMode.GuideCategory, mHand_HomeTimeHour12);
            //ホームタイム分針
            DordarioImage lConnect_HTMHand = CreateParts(WatchMode.GuideCategory, mHand_HomeTimeMinute); ;
            //ホームタイム秒針
            DordarioImage lConnect_HTSHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_HomeTimeSecond);
            // Second hands are per sub-mode, so zeroing the stopwatch second hand does not touch
            // the world-time one.
            DordarioImage lConnect_NorMal_HTSHand = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_HomeTimeSecond);


            //針制御用マップ(Connect)の追加

            var mapping = new Dictionary<HandType, DordarioImage>{
                                {HandType.FunctionDisc1, lConnect_FuncDisk},
                                {HandType.Datewheel , lConnect_Date},
                                {HandType.WorldTimeHour24, lConnect_WT24hHand},
                                {HandType.WorldTimeHour12, lConnect_WTHHand},
                                {HandType.WorldTimeMinute, lConnect_WTMHand},
                                {HandType.HomeTimeHour24, lConnect_HT24hHand},
                                {HandType.Function1, lConnect_FuncHand},
                                {HandType.HomeTimeHour12, lConnect_HTHHand},
                                {HandType.HomeTimeMinute, lConnect_HTMHand},
                                {HandType.HomeTimeSecond, lConnect_HTSHand}
            };
            // The world-time set shares the disc, date wheel, hour hand and minute hand with the
            // stopwatch set below.
            mModeChangeHandSetMap.Add(WatchMode.GuideCate_WorldTime, mapping);

            //針制御用マップ(Connect)の追加
            mapping =new Dictionary<HandType, DordarioImage> {
                                {HandType.FunctionDisc1, lConnect_FuncDisk},
                                {HandType.Datewheel, lConnect_Date},
                                {HandType.WorldTimeHour24, lConnect_NorMal_WT24hHand},
                                {HandType.WorldTimeHour12, lConnect_NorMal_WTHand},
                                {HandType.WorldTimeMinute, lConnect_NorMal_WTMHand},
                                {HandType.HomeTimeHour24, lConnect_NorMal_HT24hHand},
                                {HandType.Function1, lConnect_NorMal_FuncHand},
                                {HandType.HomeTimeHour12, lConnect_HTHHand},
                                {HandType.HomeTimeMinute, lConnect_HTMHand},
                                {HandType.HomeTimeSecond, lConnect_NorMal_HTSHand}
            };
            // The stopwatch set reuses lConnect_FuncDisk, lConnect_Date, lConnect_HTHHand and
            // lConnect_HTMHand from the world-time set.
            mModeChangeHandSetMap.Add(WatchMode.GuideCate_StopWatch, mapping);
        }


        protected override double GetFuncDiskAngle(CityId city_id)
        {
            int scale;
            // The TryGetValue result is not checked. On a miss, scale stays 0, so an unlisted
            // CityId yields 0 degrees, the same as c_UTC.
            mCityScaleTable.TryGetValue(city_id, out scale);
            // Positive scales 1..25 turn one way and negative -1..-15 the other. For example c_CXI
            // 25 → 176.25, c_BAR -14 → -98.7 and c_UNKNOWN -15 → -105.75.
            return scale * FuncDiscAngles.SCALE_ANGLE;
        }

        protected override void InitWatchModelResources()
        {
            // Dictionary.Add throws on a duplicate key, so each PartsId may appear only once.
            // Every ResId used by the part fields above has an entry, and parts that share a ResId
            // with a different Opacity resolve to the same name.
            mPartsResources.Add(PartsId.L99_w_overlay_sample, "qx_mj3_watch_is_sample");
            mPartsResources.Add(PartsId.L27w_guide_connect_gradation, "qx_mj3_watch_guide_connect_gradation");
            mPartsResources.Add(PartsId.L26_w_guide_connect, "qx_mj3_watch_guide_connect");
            mPartsResources.Add(PartsId.L25_w_hand_main_s, "qx_mj3_watch_hand_main_s");
            mPartsResources.Add(PartsId.L25_w_hand_main_s_white, "qx_mj3_watch_hand_main_s_white");
            mPartsResources.Add(PartsId.L24_w_hand_main_m, "qx_mj3_watch_hand_main_m");
            mPartsResources.Add(PartsId.L24_w_hand_main_m_white, "qx_mj3_watch_hand_main_m_white");
            mPartsResources.Add(PartsId.L23_w_hand_main_h, "qx_mj3_watch_hand_main_h");
            mPartsResources.Add(PartsId.L23_w_hand_main_h_white, "qx_mj3_watch_hand_main_h_white");
            mPartsResources.Add(PartsId.L22_w_tokiji, "qx_mj3_watch_tokiji");
            mPartsResources.Add(PartsId.L21_w_tokiji_black, "qx_mj3_watch_tokiji_black");
            mPartsResources.Add(PartsId.L20_w_hand_cal, "qx_mj3_watch_hand_cal");
            mPartsResources.Add(PartsId.L20_w_hand_cal_white, "qx_mj3_watch_hand_cal_white");
            mPartsResources.Add(PartsId.L19_w_hand_24, "qx_mj3_watch_hand_24");
            mPartsResources.Add(PartsId.L19_w_hand_24_white, "qx_mj3_watch_hand_24_white");
            mPartsResources.Add(PartsId.L18_w_hand_wt_m, "qx_mj3_watch_hand_wt_m");
            mPartsResources.Add(PartsId.L18_w_hand_wt_m_white, "qx_mj3_watch_hand_wt_m_white");
            mPartsResources.Add(PartsId.L17_w_hand_wt_h, "qx_mj3_watch_hand_wt_h");
            mPartsResources.Add(PartsId.L17_w_hand_wt_h_white, "qx_mj3_watch_hand_wt_h_white");
            mPartsResources.Add(PartsId.L16_w_hand_pa, "qx_mj3_watch_hand_pa");
            mPartsResources.Add(PartsId.L16_w_hand_pa_white, "qx_mj3_watch_hand_pa_white");
            mPartsResources.Add(PartsId.L15_w_base_wt, "qx_mj3_watch_base_wt");
            mPartsResources.Add(PartsId.L15_w_base_wt_blue, "qx_mj3_watch_base_wt_blue");
            mPartsResources.Add(PartsId.L14_w_base_cal, "qx_mj3_watch_base_cal");
            mPartsResources.Add(PartsId.L14_w_base_cal_blue, "qx_mj3_watch_base_cal_blue");
            mPartsResources.Add(PartsId.L14_w_base_cal_guide, "qx_mj3_watch_base_cal_guide");
            mPartsResources.Add(PartsId.L13_w_base_24, "qx_mj3_watch_base_24");
            mPartsResources.Add(PartsId.L13_w_base_24_blue, "qx_mj3_watch_base_24_blue");
            mPartsResources.Add(PartsId.L12_w_worldwindow, "qx_mj3_watch_worldwindow");
            mPartsResources.Add(PartsId.L12_w_worldwindow_blue, "qx_mj3_watch_worldwindow_blue");
            mPartsResources.Add(PartsId.L12_w_worldwindow_zure, "qx_mj3_watch_worldwindow_zure");
            mPartsResources.Add(PartsId.L11_w_datewindow, "qx_mj3_watch_datewindow");
            mPartsResources.Add(PartsId.L11_w_datewindow_blue, "qx_mj3_watch_datewindow_blue");
            mPartsResources.Add(PartsId.L11_w_datewindow_zure, "qx_mj3_watch_datewindow_zure");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute, "qx_mj3_watch_gage_hour_minute");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute_white, "qx_mj3_watch_gage_hour_minute_white");
            mPartsResources.Add(PartsId.L9_w_mojiban, "qx_mj3_watch_mojiban");
            mPartsResources.Add(PartsId.L8_w_mojiban_black, "qx_mj3_watch_mojiban_black");
            mPartsResources.Add(PartsId.L7_w_datewheel, "qx_mj3_watch_datewheel");
            mPartsResources.Add(PartsId.L7_w_datewheel_blue, "qx_mj3_watch_datewheel_blue");
            mPartsResources.Add(PartsId.L7_w_datewheel_zure, "qx_mj3_watch_datewheel_zure");
            mPartsResources.Add(PartsId.L6_w_worldwheel, "qx_mj3_watch_worldheel");
            mPartsResources.Add(PartsId.L6_w_worldwheel_blue, "qx_mj3_watch_worldheel_blue");
            mPartsResources.Add(PartsId.L6_w_worldwheel_zure, "qx_mj3_watch_worldheel_zure");
            mPartsResources.Add(PartsId.L5_w_base, "qx_mj3_watch_base");
            mPartsResources.Add(PartsId.L4_w_bg, "qx_mj3_watch_bg");
            mPartsResources.Add(PartsId.L3_w_guide_btns4, "qx_mj3_watch_guide_btns4");
            mPartsResources.Add(PartsId.L2_w_guide_btns3, "qx_mj3_watch_guide_btns3");
            mPartsResources.Add(PartsId.L1_w_guide_btns1, "qx_mj3_watch_guide_btns1");
        }
    }
}
