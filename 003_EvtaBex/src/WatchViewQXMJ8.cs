/*
 * Builds and animates the on-screen picture of one watch model from layered image parts, choosing
 * which layers, colour variants and hands exist for each WatchMode. The constructor first fills
 * the PartsId-to-resource-name map, then, for top-level modes only, creates the background and
 * calls one of the InitWatch_* methods. Those methods pass the per-mode face, hand and body tables
 * declared below to the inherited creation helpers and register the resulting hand images in
 * mModeChangeHandSetMap. Later, ChangeAdjustHandMode and ChangeGuideCategory switch
 * mCurrentWatchDisplayMode among the sub-modes prepared at construction, reset hand angles through
 * GetDateWheelAngle and GetCalendarAngle, and refresh part visibility. The nested WPartsQXMJ8
 * class fixes each part's size and offset by category, and the static angle classes turn step
 * counts into rotation degrees.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// QXモデルの共通、デフォルト表示に関する処理
    /// </summary>
    internal class WatchViewQXMJ8 : WatchView
    {
        //デフォルト時文字盤サイズW*H
        private const double MY_WIDTH_MINI = 197;
        /// <summary>
        /// Small-body size, in the same units as the part widths. BODY_WIDTH and BODY_HEIGHT use it
        /// in GuideDetail_ModeChange, and the WPartsQXMJ8 constructor gives it to every
        /// WatchOuterSmall part. Changing these two values therefore resizes the small background,
        /// Button1s and Buttonr2 together with the reported body size.
        /// </summary>
        private const double MY_HEIGHT_MINI = 174;
        /// <summary>
        /// Evaluated on every read, not cached. While mCurrentWatchMode is GuideDetail_ModeChange
        /// the body reports 197 x 174; otherwise it reports the inherited MY_WIDTH and MY_HEIGHT.
        /// The constructor does not assign mCurrentWatchMode for the sub-modes it skips, so such
        /// instances report whatever value the field already holds.
        /// </summary>
        internal override double BODY_WIDTH => mCurrentWatchMode == WatchMode.GuideDetail_ModeChange ? MY_WIDTH_MINI : MY_WIDTH;
        /// <summary>
        /// Same condition as BODY_WIDTH. Keep the two conditions identical, or width and height
        /// will describe different bodies.
        /// </summary>
        internal override double BODY_HEIGHT => mCurrentWatchMode == WatchMode.GuideDetail_ModeChange ? MY_HEIGHT_MINI : MY_HEIGHT;

        /// <summary>
        /// ハンドタイプのリスト
        /// </summary>
        protected override List<HandType> HandTypes()
        {
            // Returns the shared static list of nine hand types, not a copy. Every instance
            // therefore sees the same list object, and a caller that changed it would change it
            // for all instances.
            return mHandTypes;
        }

        /// <summary>
        /// 発光アニメーションのハンドタイプのリスト
        /// </summary>
        protected override List<HandType> FlashHandTypes()
        {
            // Seven of the nine hand types: Datewheel and Function1 are absent, so only the
            // home-time and world-time hands are handed over for the flash animation.
            return mFlashHandTypes;
        }

        /// <summary>
        /// フラッシュレイヤーのファグラスのサイズ
        /// </summary>
        /// <returns></returns>
        protected override double FlashGlassSize()
        {
            // Fixed 180, the same square size the WPartsQXMJ8 constructor gives to WatchOutSide
            // parts such as the dial, tokiji and connection images.
            return 180;
        }

        #region Face Layer

        /// <summary>
        /// Each face and hand table below maps a WatchMode to the part used in that mode, and each
        /// carries a WatchMode.Default entry next to its mode-specific variants. Here the Select
        /// and Hand9 keys use the blue date wheel. Hand9 highlights nothing else: every hand table
        /// gives it the half-opacity variants, and the tokiji table does too.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mFace_DateWheel = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Select,mParts_Face_DateWheel_Blue},
            { WatchMode.AdjustHand_Execute_Hand9,mParts_Face_DateWheel_Blue},
            { WatchMode.Default,mParts_Face_DateWheel},
        };

        /// <summary>
        /// Values are lists so that one mode can stack several parts. AdjustHand gets the black
        /// dial at Face size (165) together with the normal dial image at half opacity and
        /// WatchOutSide size (180). InitWatch_forAdjustHand creates this layer once under the
        /// parent AdjustHand key rather than once per sub-mode, so all adjust sub-modes share it.
        /// </summary>
        readonly Dictionary<WatchMode, List<wParts>> mFace_MojibanLayer = new Dictionary<WatchMode, List<wParts>>()
        {
            { WatchMode.AdjustHand ,new List<wParts>() { mParts_Face_Mojiban_Black, mParts_Face_Mojiban_Half } },
            { WatchMode.Default,new List<wParts>() { mParts_Face_Mojiban } },
        };

        /// <summary>
        /// Only the Hand3_4_5_7 sub-mode swaps to the white hour/minute gauge. The same key also
        /// selects the blue 24h base, the white tokiji and the white home-time hands in the other
        /// tables.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mFace_HourMinuteGaugeLayer = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Face_Funji_White },
            { WatchMode.Default,mParts_Face_Funji},
        };

        /// <summary>
        /// Blue 24h base only in Hand3_4_5_7, the same sub-mode in which mHand_HomeTimeHour24 and
        /// the main home-time hands turn white.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mFace_24hBaseLayer = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7,mParts_Face_HomeTimeHour24_Blue},
            { WatchMode.Default,mParts_Face_HomeTimeHour24 },
        };

        /// <summary>
        /// Blue function base only in Hand8, matching the white function hand that mHand_Function
        /// lists for that sub-mode.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mFace_FuncBaseLayer = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Execute_Hand8,mParts_Face_FuncBase_Blue},
            { WatchMode.Default,mParts_Face_FuncBase},
        };

        /// <summary>
        /// Two keys pick the blue world-time base: the world-time menu top, and Hand1_2_6, in which
        /// the three world-time hand tables also switch to white.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mFace_WTBaseLayer = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.CasioMenu_WorldTimeTop, mParts_Face_WTBase_Blue},
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Face_WTBase_Blue},
            { WatchMode.Default, mParts_Face_WTBase},
        };

        /// <summary>
        /// Tokiji variant for each adjust sub-mode: white only in Hand3_4_5_7, half opacity in the
        /// other four, and the plain image under Default. The half variant reuses the plain
        /// resource id with Opacity 0.5 instead of a separate image.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mFace_TokijiLayer = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Select , mParts_Face_Tokiji_Half},
            { WatchMode.AdjustHand_Execute_Hand1_2_6,mParts_Face_Tokiji_Half },
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7 ,mParts_Face_Tokiji_White},
            { WatchMode.AdjustHand_Execute_Hand8 ,mParts_Face_Tokiji_Half},
            { WatchMode.AdjustHand_Execute_Hand9,mParts_Face_Tokiji_Half },
            { WatchMode.Default,mParts_Face_Tokiji },
        };

        /// <summary>
        /// Only the guide preconnect top and BtOnGuidance list the connection graphic. The Default
        /// entry's value is null, not an empty list, so anything that reads the Default value from
        /// this table receives null.
        /// </summary>
        readonly Dictionary<WatchMode, List<wParts>> mFace_EffectLayer = new Dictionary<WatchMode, List<wParts>>()
        {
            { WatchMode.CasioMenu_GuideTop_Preconnect, new List<wParts>() { mParts_Face_GuideConnection }},
            { WatchMode.BtOnGuidance, new List<wParts>() { mParts_Face_GuideConnection }},
            { WatchMode.Default,null },
        };
        #endregion Face Layer


        #region Hand Layer

        /// <summary>
        /// World-time hour hand: white in Select and Hand1_2_6, half opacity in Hand3_4_5_7, Hand8
        /// and Hand9. The minute and 24h world-time tables that follow use exactly the same
        /// pattern, so keep the three tables in step when adding or changing a sub-mode.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour12 = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Select, mParts_Hand_WorldTimeHour12_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_WorldTimeHour12_White},
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.Default,mParts_Hand_WorldTimeHour12 },
        };

        /// <summary>
        /// Same mode-to-variant pattern as mHand_WorldTimeHour12; only the resource ids differ.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_WorldTimeMinute = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Select, mParts_Hand_WorldTimeMinute_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_WorldTimeMinute_White},
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.Default,mParts_Hand_WorldTimeMinute },
        };

        /// <summary>
        /// The 24h world-time hand follows the world-time pattern. Its parts use the
        /// WorldTime24hHand category: a 17-unit image offset to (-40.5, 29).
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour24 = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Select, mParts_Hand_WorldTimeHour24_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_WorldTimeHour24_White},
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.Default,mParts_Hand_WorldTimeHour24 },
        };

        /// <summary>
        /// Function hand: white in Select and Hand8, half opacity in Hand1_2_6, Hand3_4_5_7 and
        /// Hand9. Hand8 is also the only sub-mode with the blue function base.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_Function = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Select, mParts_Hand_FuncHand_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_FuncHand_Half },
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_FuncHand_Half },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_FuncHand_White },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_FuncHand_Half },
            { WatchMode.Default,mParts_Hand_FuncHand },
        };

        /// <summary>
        /// Home-time 24h hand: white in Select and Hand3_4_5_7, half opacity in Hand1_2_6, Hand8
        /// and Hand9. This mirrors the world-time tables with the two sub-modes swapped.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour24 = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.AdjustHand_Select, mParts_Hand_HomeTimeHour24_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_HomeTimeHour24_Half},
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_HomeTimeHour24_White },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_HomeTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_HomeTimeHour24_Half },
            { WatchMode.Default,mParts_Hand_HomeTimeHour24 },
        };

        /// <summary>
        /// Unlike the other hand tables, the three main home-time hands also have white entries for
        /// the menu mode and BtOnGuidance. Those screens pick white hour, minute and second hands,
        /// while the remaining hand tables have no key for either mode.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour12 = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.CasioMenu, mParts_Hand_HomeTimeHour12_White },
            { WatchMode.AdjustHand_Select, mParts_Hand_HomeTimeHour12_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_HomeTimeHour12_Half},
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_HomeTimeHour12_White },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_HomeTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_HomeTimeHour12_Half },
            { WatchMode.BtOnGuidance,mParts_Hand_HomeTimeHour12_White },
            { WatchMode.Default,mParts_Hand_HomeTimeHour12  },
        };

        /// <summary>
        /// Same keys and variants as mHand_HomeTimeHour12.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_HomeTimeMinute = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.CasioMenu, mParts_Hand_HomeTimeMinute_White },
            { WatchMode.AdjustHand_Select, mParts_Hand_HomeTimeMinute_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_HomeTimeMinute_Half},
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_HomeTimeMinute_White },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_HomeTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_HomeTimeMinute_Half },
            { WatchMode.BtOnGuidance,mParts_Hand_HomeTimeMinute_White },
            { WatchMode.Default,mParts_Hand_HomeTimeMinute },
        };

        /// <summary>
        /// Same keys and variants as the home-time hour and minute tables. In every initializer
        /// these three are created last among the hands, in hour, minute, second order.
        /// </summary>
        readonly Dictionary<WatchMode, wParts> mHand_HomeTimeSecond = new Dictionary<WatchMode, wParts>()
        {
            { WatchMode.CasioMenu, mParts_Hand_HomeTimeSecond_White },
            { WatchMode.AdjustHand_Select, mParts_Hand_HomeTimeSecond_White },
            { WatchMode.AdjustHand_Execute_Hand1_2_6, mParts_Hand_HomeTimeSecond_Half},
            { WatchMode.AdjustHand_Execute_Hand3_4_5_7, mParts_Hand_HomeTimeSecond_White },
            { WatchMode.AdjustHand_Execute_Hand8, mParts_Hand_HomeTimeSecond_Half },
            { WatchMode.AdjustHand_Execute_Hand9, mParts_Hand_HomeTimeSecond_Half },
            { WatchMode.BtOnGuidance,mParts_Hand_HomeTimeSecond_White },
            { WatchMode.Default,mParts_Hand_HomeTimeSecond },
        };

        #endregion Hand Layer

        #region Body

        /// <summary>
        /// Button parts for each mode. GuideCategory and GuideDetail_TimeRecept both get the two
        /// full-size guide buttons (245 x 152). GuideDetail_ModeChange gets the small-body pair
        /// Button1s and Buttonr2 (197 x 174), sized like its small background. Default holds
        /// Button2 alone. The menu initializer also passes the two guide-top sub-modes here, and
        /// neither has a key of its own.
        /// </summary>
        readonly Dictionary<WatchMode, List<wParts>> mBody_Buttons = new Dictionary<WatchMode, List<wParts>>()
        {
            {WatchMode.GuideCategory,new List<wParts>() { mParts_Body_Button1,mParts_Body_Button2 } },
            {WatchMode.GuideDetail_TimeRecept,new List<wParts>() { mParts_Body_Button1,mParts_Body_Button2 } },
            {WatchMode.GuideDetail_ModeChange,new List<wParts>() { mParts_Body_Button1s,mParts_Body_Buttonr2 } },
            {WatchMode.Default,new List<wParts>() { mParts_Body_Button2 } },
        };

        #endregion Body

        #region probate

        /// <summary>
        /// This maps each battery level to a function hand angle in degrees. Both charge warnings
        /// are level 5, so they use the empty angle. A level that is not listed here has no entry.
        /// </summary>
        private static readonly Dictionary<WatchConstants.BatteryLevel, double> mBatteryAngles
            = new Dictionary<WatchConstants.BatteryLevel, double>()
        {
            {WatchConstants.BatteryLevel.Level1, FuncHandAngles.BATT_FULL_ANGLE},
            {WatchConstants.BatteryLevel.Unknown, FuncHandAngles.BATT_FULL_ANGLE},
            {WatchConstants.BatteryLevel.Level2, FuncHandAngles.BATT_HIGH_ANGLE},
            {WatchConstants.BatteryLevel.Level3, FuncHandAngles.BATT_MID_ANGLE},
            {WatchConstants.BatteryLevel.Level4, FuncHandAngles.BATT_LOW_ANGLE},
            {WatchConstants.BatteryLevel.Level5, FuncHandAngles.BATT_EMPTY_ANGLE},
            {WatchConstants.BatteryLevel.Level5ChargeNow, FuncHandAngles.BATT_EMPTY_ANGLE},
            {WatchConstants.BatteryLevel.Level5ChargeTry, FuncHandAngles.BATT_EMPTY_ANGLE},
        };

        //
        // 設定値
        //
        private static readonly wParts mParts_Body_Bg = new WPartsQXMJ8(PartsCate.Outer)
        {
            ResId = PartsId.L4_w_bg_01,
            Width = 270,
            Height = 420,
            Opacity = 0.4,
        };

        /// <summary>
        /// Small background for GuideDetail_ModeChange. Its WatchOuterSmall category gives it 197 x
        /// 174 in the constructor. By contrast, mParts_Body_Bg above sets 270 x 420 in its
        /// initializer, because its Outer category falls to the default branch, which sets only
        /// offsets. Both backgrounds have opacity 0.4, the starting value of the menu fade.
        /// </summary>
        private static readonly wParts mParts_Body_Bg2 = new WPartsQXMJ8(PartsCate.WatchOuterSmall)
        {
            ResId = PartsId.L4_w_bg_02,
            Opacity = 0.4,
        };

        /// <summary>
        /// Base face plate. The menu, AdjustHand and BtOnGuidance constructor branches create it
        /// through CreateParts_simple rather than through a mode table; the GuideCategory,
        /// ModeChange and default branches do not create it.
        /// </summary>
        private static readonly wParts mParts_Face_BaseLayer = new WPartsQXMJ8(PartsCate.Face)
        {
            ResId = PartsId.L5_w_base,
        };

        /// <summary>
        /// Normal date wheel: Face category, 165 units, centred. The hand sets map
        /// HandType.Datewheel to the image built from this table, so the wheel's rotation comes
        /// from GetDateWheelAngle.
        /// </summary>
        private static readonly wParts mParts_Face_DateWheel = new WPartsQXMJ8(PartsCate.Face)
        {
            ResId = PartsId.L7_w_datewheel,
        };
        /// <summary>
        /// Blue date wheel with the same size and position, chosen by the Select and Hand9 keys of
        /// mFace_DateWheel.
        /// </summary>
        private static readonly wParts mParts_Face_DateWheel_Blue = new WPartsQXMJ8(PartsCate.Face)
        {
            ResId = PartsId.L7_w_datewheel_blue,
        };


        /// <summary>
        /// The black dial uses the Face category (165), while both dial images below use
        /// WatchOutSide (180). The black disc is therefore smaller than the half-opacity dial
        /// stacked with it.
        /// </summary>
        private static readonly wParts mParts_Face_Mojiban_Black = new WPartsQXMJ8(PartsCate.Face)
        {
            ResId = PartsId.L8_w_mojiban_black,
        };
        private static readonly wParts mParts_Face_Mojiban = new WPartsQXMJ8(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L9_w_mojiban,
        };

        /// <summary>
        /// This half variant keeps the same ResId and only adds Opacity 0.5, so no separate
        /// resource name is registered for it. The same holds for every _Half part in this class.
        /// </summary>
        private static readonly wParts mParts_Face_Mojiban_Half = new WPartsQXMJ8(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L9_w_mojiban,
            Opacity = .5,
        };

        private static readonly wParts mParts_Face_Funji = new WPartsQXMJ8(PartsCate.Face)
        {
            ResId = PartsId.L10_w_gage_hour_minute,
        };

        /// <summary>
        /// The white gauge has its own resource id, so it needs its own entry in
        /// InitWatchModelResources, as every _White and _Blue part does.
        /// </summary>
        private static readonly wParts mParts_Face_Funji_White = new WPartsQXMJ8(PartsCate.Face)
        {
            ResId = PartsId.L10_w_gage_hour_minute_white,
        };

        /// <summary>
        /// HomeTime24hWindow parts are 53 units, shifted -40.5 on Y. The 24h home-time hand (50
        /// units) uses the same offset, so it sits over this window.
        /// </summary>
        private static readonly wParts mParts_Face_HomeTimeHour24 = new WPartsQXMJ8(PartsCate.HomeTime24hWindow)
        {
            ResId = PartsId.L13_w_base_24,
        };
        private static readonly wParts mParts_Face_HomeTimeHour24_Blue = new WPartsQXMJ8(PartsCate.HomeTime24hWindow)
        {
            ResId = PartsId.L13_w_base_24_blue,
        };

        /// <summary>
        /// FunctionWindow parts are 69 units at Y +40.5, exactly the size and offset of the
        /// FunctionHand category, so the function hand covers its base precisely.
        /// </summary>
        private static readonly wParts mParts_Face_FuncBase = new WPartsQXMJ8(PartsCate.FunctionWindow)
        {
            ResId = PartsId.L14_w_base_cal,
        };
        private static readonly wParts mParts_Face_FuncBase_Blue = new WPartsQXMJ8(PartsCate.FunctionWindow)
        {
            ResId = PartsId.L14_w_base_cal_blue,
        };

        /// <summary>
        /// WorldTimeWindow parts are 83 units at X -40.5. The world-time hour and minute hands (40
        /// units) share this centre, while the 24h world-time hand sits at (-40.5, 29).
        /// </summary>
        private static readonly wParts mParts_Face_WTBase = new WPartsQXMJ8(PartsCate.WorldTimeWindow)
        {
            ResId = PartsId.L15_w_base_wt,
        };
        private static readonly wParts mParts_Face_WTBase_Blue = new WPartsQXMJ8(PartsCate.WorldTimeWindow)
        {
            ResId = PartsId.L15_w_base_wt_blue,
        };

        /// <summary>
        /// Tokiji parts are WatchOutSide: 180 units, centred, the size FlashGlassSize also returns.
        /// </summary>
        private static readonly wParts mParts_Face_Tokiji = new WPartsQXMJ8(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L21_w_tokiji,
        };
        private static readonly wParts mParts_Face_Tokiji_White = new WPartsQXMJ8(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L21_w_tokiji_white,
        };
        private static readonly wParts mParts_Face_Tokiji_Half = new WPartsQXMJ8(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L21_w_tokiji,
            Opacity = .5,
        };

        /// <summary>
        /// Connection graphic, used only through the effect table for the guide preconnect top and
        /// BtOnGuidance.
        /// </summary>
        private static readonly wParts mParts_Face_GuideConnection = new WPartsQXMJ8(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L26_w_guide_connect,
        };

        /// <summary>
        /// World-time hands use the WorldTimeHands category: 40 units centred on the world-time
        /// window.
        /// </summary>
        private static readonly wParts mParts_Hand_WorldTimeHour12 = new WPartsQXMJ8(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L17_w_hand_wt_h,
        };
        private static readonly wParts mParts_Hand_WorldTimeHour12_White = new WPartsQXMJ8(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L17_w_hand_wt_h_white,
        };
        private static readonly wParts mParts_Hand_WorldTimeHour12_Half = new WPartsQXMJ8(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L17_w_hand_wt_h,
            Opacity = .5,
        };

        private static readonly wParts mParts_Hand_WorldTimeMinute = new WPartsQXMJ8(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L18_w_hand_wt_m,
        };
        private static readonly wParts mParts_Hand_WorldTimeMinute_White = new WPartsQXMJ8(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L18_w_hand_wt_m_white,
        };
        private static readonly wParts mParts_Hand_WorldTimeMinute_Half = new WPartsQXMJ8(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L18_w_hand_wt_m,
            Opacity = .5,
        };

        /// <summary>
        /// WorldTime24hHand: 17 units at (-40.5, 29), the smallest part in the model.
        /// </summary>
        private static readonly wParts mParts_Hand_WorldTimeHour24 = new WPartsQXMJ8(PartsCate.WorldTime24hHand)
        {
            ResId = PartsId.L16_w_hand_pa,
        };
        private static readonly wParts mParts_Hand_WorldTimeHour24_White = new WPartsQXMJ8(PartsCate.WorldTime24hHand)
        {
            ResId = PartsId.L16_w_hand_pa_white,
        };
        private static readonly wParts mParts_Hand_WorldTimeHour24_Half = new WPartsQXMJ8(PartsCate.WorldTime24hHand)
        {
            ResId = PartsId.L16_w_hand_pa,
            Opacity = .5,
        };

        /// <summary>
        /// FunctionHand category, with the same geometry as the function window beneath it.
        /// </summary>
        private static readonly wParts mParts_Hand_FuncHand = new WPartsQXMJ8(PartsCate.FunctionHand)
        {
            ResId = PartsId.L20_w_hand_cal,
        };
        private static readonly wParts mParts_Hand_FuncHand_White = new WPartsQXMJ8(PartsCate.FunctionHand)
        {
            ResId = PartsId.L20_w_hand_cal_white,
        };
        private static readonly wParts mParts_Hand_FuncHand_Half = new WPartsQXMJ8(PartsCate.FunctionHand)
        {
            ResId = PartsId.L20_w_hand_cal,
            Opacity = .5,
        };


        /// <summary>
        /// HomeTime24hHand: 50 units at (0, -40.5), three units smaller than its 53-unit window.
        /// </summary>
        private static readonly wParts mParts_Hand_HomeTimeHour24 = new WPartsQXMJ8(PartsCate.HomeTime24hHand)
        {
            ResId = PartsId.L19_w_hand_24,
        };
        private static readonly wParts mParts_Hand_HomeTimeHour24_White = new WPartsQXMJ8(PartsCate.HomeTime24hHand)
        {
            ResId = PartsId.L19_w_hand_24_white,
        };
        private static readonly wParts mParts_Hand_HomeTimeHour24_Half = new WPartsQXMJ8(PartsCate.HomeTime24hHand)
        {
            ResId = PartsId.L19_w_hand_24,
            Opacity = .5,
        };

        /// <summary>
        /// The HomeTimeHands category (136 units, centred) is shared by the hour, minute and second
        /// hands, so all three turn about the face centre.
        /// </summary>
        private static readonly wParts mParts_Hand_HomeTimeHour12 = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L23_w_hand_main_h,
        };
        private static readonly wParts mParts_Hand_HomeTimeHour12_White = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L23_w_hand_main_h_white,
        };
        private static readonly wParts mParts_Hand_HomeTimeHour12_Half = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L23_w_hand_main_h,
            Opacity = .5,
        };

        private static readonly wParts mParts_Hand_HomeTimeMinute = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L24_w_hand_main_m,
        };
        private static readonly wParts mParts_Hand_HomeTimeMinute_White = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L24_w_hand_main_m_white,
        };
        private static readonly wParts mParts_Hand_HomeTimeMinute_Half = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L24_w_hand_main_m,
            Opacity = .5,
        };

        private static readonly wParts mParts_Hand_HomeTimeSecond = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L25_w_hand_main_s,
        };
        private static readonly wParts mParts_Hand_HomeTimeSecond_White = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L25_w_hand_main_s_white,
        };
        private static readonly wParts mParts_Hand_HomeTimeSecond_Half = new WPartsQXMJ8(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L25_w_hand_main_s,
            Opacity = .5,
        };

        /// <summary>
        /// GuideButton parts get 245 x 152, centred. The constructor assigns no mSize for this
        /// category, because the part is not square.
        /// </summary>
        private static readonly wParts mParts_Body_Button1 = new WPartsQXMJ8(PartsCate.GuideButton)
        {
            ResId = PartsId.L31_w_guide_btns1,
        };
        private static readonly wParts mParts_Body_Button2 = new WPartsQXMJ8(PartsCate.GuideButton)
        {
            ResId = PartsId.L31_w_guide_btns2,
        };

        /// <summary>
        /// Despite the button naming, Button1s and Buttonr2 use WatchOuterSmall. They therefore
        /// take the 197 x 174 small-body size rather than the GuideButton size.
        /// </summary>
        private static readonly wParts mParts_Body_Button1s = new WPartsQXMJ8(PartsCate.WatchOuterSmall)
        {
            ResId = PartsId.L31_w_guide_btns1s,
        };

        private static readonly wParts mParts_Body_Buttonr1 = new WPartsQXMJ8(PartsCate.GuideButton)
        {
            ResId = PartsId.L28_w_guide_btnsr_01,
        };
        private static readonly wParts mParts_Body_Buttonr2 = new WPartsQXMJ8(PartsCate.WatchOuterSmall)
        {
            ResId = PartsId.L28_w_guide_btnsr_02,
        };

        /// <summary>
        /// Home-time second, minute, 12h and 24h, then world-time minute, 12h and 24h, then
        /// Datewheel and Function1. Every hand set built by the InitWatch_* methods has exactly
        /// these nine keys.
        /// </summary>
        private static readonly List<HandType> mHandTypes =
            new List<HandType>
            {
                    HandType.HomeTimeSecond,
                    HandType.HomeTimeMinute,
                    HandType.HomeTimeHour12,
                    HandType.HomeTimeHour24,
                    HandType.WorldTimeMinute,
                    HandType.WorldTimeHour12,
                    HandType.WorldTimeHour24,
                    HandType.Datewheel,
                    HandType.Function1
            };


        /// <summary>
        /// The same first seven entries as mHandTypes, in the same order.
        /// </summary>
        private static readonly List<HandType> mFlashHandTypes =
            new List<HandType>
            {
                HandType.HomeTimeSecond,
                HandType.HomeTimeMinute,
                HandType.HomeTimeHour12,
                HandType.HomeTimeHour24,
                HandType.WorldTimeMinute,
                HandType.WorldTimeHour12,
                HandType.WorldTimeHour24,
            };

        #endregion probate


        /// <summary>
        /// Part type whose constructor sets mSize, OffsetX, OffsetY, Width and Height from the
        /// category. C# object-initializer assignments run after the constructor, so values written
        /// in an initializer override what the switch set; mParts_Body_Bg's Width and Height rely
        /// on this.
        /// </summary>
        private class WPartsQXMJ8 : wParts
        {
            /// <summary>
            /// The base constructor runs first with the category, then the switch below overwrites
            /// the geometry fields for that category.
            /// </summary>
            internal WPartsQXMJ8(PartsCate aPartCategory) : base(aPartCategory)
            {
                // Three sub-dial centres are used: (-40.5, 0) for world time, (0, -40.5) for the
                // home-time 24h dial and (0, 40.5) for the function dial. All other parts are at
                // (0, 0), except the 24h world-time hand at (-40.5, 29).
                switch (aPartCategory)
                {
                    case PartsCate.Face:
                        // Face parts are square: width and height both take mSize.
                        mSize = 165;
                        OffsetX = 0;
                        OffsetY = 0;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.WorldTimeWindow:
                        mSize = 83;
                        OffsetX = -40.5;
                        OffsetY = 0;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.HomeTime24hWindow:
                        mSize = 53;
                        OffsetX = 0;
                        OffsetY = -40.5;
                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.FunctionWindow:
                        mSize = 69;
                        OffsetX = 0;
                        OffsetY = 40.5;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.FunctionHand:
                        // Identical to FunctionWindow, so the hand and its base coincide.
                        mSize = 69;
                        OffsetX = 0;
                        OffsetY = 40.5;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.HomeTime24hHand:
                        // 50 units against the 53-unit HomeTime24hWindow at the same offset.
                        mSize = 50;
                        OffsetX = 0;
                        OffsetY = -40.5;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.WorldTime24hHand:
                        // X matches the world-time window centre; Y is shifted 29 from it, placing
                        // this small hand off the window's centre.
                        mSize = 17;
                        OffsetX = -40.5;
                        OffsetY = 29;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.WorldTimeHands:
                        // The 40-unit world-time hands share the centre of the 83-unit world-time
                        // window.
                        mSize = 40;
                        OffsetX = -40.5;
                        OffsetY = 0;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.HomeTimeHands:
                        // The 136-unit main hands are centred on the face, inside the 180-unit
                        // outer parts.
                        mSize = 136;
                        OffsetX = 0;
                        OffsetY = 0;

                        Width = mSize;
                        Height = mSize;
                        break;

                    // No mSize assignment here: the size field keeps whatever value the base
                    // constructor gave it, and the part is 245 x 152.
                    case PartsCate.GuideButton:
                        OffsetX = 0;
                        OffsetY = 0;
                        Width = 245;
                        Height = 152;
                        break;
                    case PartsCate.WatchOutSide:
                        // 180 matches FlashGlassSize.
                        mSize = 180;
                        OffsetX = 0;
                        OffsetY = 0;

                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.WatchOuterSmall:
                        // Takes the small-body constants directly and leaves mSize unassigned.
                        OffsetX = 0;
                        OffsetY = 0;
                        //実際の時計のサイズ
                        Width = MY_WIDTH_MINI;
                        Height = MY_HEIGHT_MINI;
                        break;

                    default:
                        // Categories without a case, such as Outer for mParts_Body_Bg, get only
                        // zero offsets; their width and height must come from the object
                        // initializer.
                        OffsetX = 0;
                        OffsetY = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Hand-angle helper. The HomeTime type keeps the base computation unchanged; the WorldTime
        /// type also calls CalcAngles with the fixed arguments 10, 8 and 0 at construction.
        /// </summary>
        private class HandAnglesQXMJ8 : HandAngles
        {
            internal HandAnglesQXMJ8(HWType aType) : base(aType)
            {
                if (aType == HWType.WorldTime)
                {
                    CalcAngles(10, 8, 0);
                }
            }
        }

        /// <summary>
        /// Date-wheel steps: 31 positions around 360 degrees, negated. SCALE_ANGLE is about
        /// -11.6129 degrees per day, and FIRST_ANGLE, day 1 at scale 0, is 0.
        /// </summary>
        private static class DayWheelAngles
        {
            #region private

            private const double DEGREE_CIRCLE = 360;
            /// <summary>
            /// With 31 steps, day 31 lands 30 steps on, at about -348.39 degrees, one step short of
            /// a full turn.
            /// </summary>
            private const int STEP_COUNT = 31;
            private const int FIRST_SCALE = 0;

            #endregion private

            #region internal

            //日付の1表示あたりの角度(360/31)
            internal const double SCALE_ANGLE = DEGREE_CIRCLE / STEP_COUNT * -1;

            //1日の角度
            internal const double FIRST_ANGLE = SCALE_ANGLE * FIRST_SCALE;

            #endregion internal
        }

        /// <summary>
        /// With STEP_COUNT 360, each scale unit is exactly one degree, so the SCALE constants below
        /// already read as angles.
        /// </summary>
        private static class FuncHandAngles
        {
            #region private

            private const double DEGREE_CIRCLE = 360;
            private const int STEP_COUNT = 360;

            //カレンダー位置回転数(水(162度回転))
            private const int SUN_SCALE = 162;

            //SWT位置回転数
            private const int STW_SCALE = 24;

            //バッテリー回転数
            private const int BATT_FULL_SCALE = 246;  //上
            /// <summary>
            /// Battery positions are 12 degrees apart: 246, 234, 222, 210 and 198 from full to
            /// empty.
            /// </summary>
            private const int BATT_HIGH_SCALE = 234;  //曜日
            private const int BATT_MID_SCALE = 222;   //SWT
            private const int BATT_LOW_SCALE = 210;   //HMD
            private const int BATT_EMPTY_SCALE = 198; //下

            #endregion private

            #region internal

            /// <summary>
            /// カレンダー位置1回転時の角度(360/20)
            /// </summary>
            internal const double WEEK_SCALE = DEGREE_CIRCLE / 20 * -1;
            /// <summary>
            /// SUN_ANGLE = 360 / 360 * 162 = 162 degrees. WEEK_SCALE above is 360 / 20 * -1 = -18
            /// degrees per day, so GetCalendarAngle runs from 162 for Sunday down to 54 for
            /// Saturday.
            /// </summary>
            internal const double SUN_ANGLE = DEGREE_CIRCLE / STEP_COUNT * SUN_SCALE;

            //SWT位置回転数
            internal const double STW_ANGLE = DEGREE_CIRCLE / STEP_COUNT * STW_SCALE;

            //バッテリー回転数
            internal const double BATT_FULL_ANGLE = DEGREE_CIRCLE / STEP_COUNT * BATT_FULL_SCALE; //上
            internal const double BATT_HIGH_ANGLE = DEGREE_CIRCLE / STEP_COUNT * BATT_HIGH_SCALE; //曜日
            internal const double BATT_MID_ANGLE = DEGREE_CIRCLE / STEP_COUNT * BATT_MID_SCALE;   //SWT
            internal const double BATT_LOW_ANGLE = DEGREE_CIRCLE / STEP_COUNT * BATT_LOW_SCALE;   //HMD
            /// <summary>
            /// 198 degrees; mBatteryAngles uses this for Level5 and both charge warnings.
            /// </summary>
            internal const double BATT_EMPTY_ANGLE = DEGREE_CIRCLE / STEP_COUNT * BATT_EMPTY_SCALE;   //下

            #endregion internal
        }


        #region Public method

        /// <summary>
        /// Builds the view for one top-level mode. The resource map is created and filled first,
        /// before any GetImageSource call below needs a part's resource. Sub-mode values in the
        /// first case list end construction there: no parts are built and mCurrentWatchMode is not
        /// assigned, so such an instance holds only the resource map.
        /// </summary>
        public WatchViewQXMJ8(WatchMode aWatchMode)
        {
            mPartsResources = new Dictionary<PartsId, string>();
            InitWatchModelResources();
            switch (aWatchMode)
            {
                case WatchMode.CasioMenu_GuideTop_Preconnect:
                case WatchMode.CasioMenu_GuideTop_Postconnect:
                case WatchMode.CasioMenu_StatusTop:
                case WatchMode.CasioMenu_WorldTimeTop:
                case WatchMode.AdjustHand_Select:
                case WatchMode.AdjustHand_Execute_Hand1:
                case WatchMode.AdjustHand_Execute_Hand1_2_3:
                case WatchMode.AdjustHand_Execute_Hand1_2_6:
                case WatchMode.AdjustHand_Execute_Hand2_3_4_6:
                case WatchMode.AdjustHand_Execute_Hand2_3_4_7:
                case WatchMode.AdjustHand_Execute_Hand3_4_5_7:
                case WatchMode.AdjustHand_Execute_Hand4:
                case WatchMode.AdjustHand_Execute_Hand5:
                case WatchMode.AdjustHand_Execute_Hand6_8_9:
                case WatchMode.AdjustHand_Execute_Hand7_8_9:
                case WatchMode.AdjustHand_Execute_Hand8:
                case WatchMode.AdjustHand_Execute_Hand9:
                case WatchMode.AdjustHand_Execute_Hand10:
                case WatchMode.GuideCate_WorldTime:
                case WatchMode.GuideCate_StopWatch:
                    // These are display sub-modes that the change methods switch to once a
                    // top-level view exists; constructing directly with one of them builds
                    // nothing.
                    break;

                default:
                    //常駐に必要なパーツの登録
                    mCurrentWatchMode = aWatchMode;
                    // A new map for each instance. The InitWatch_* methods fill it with
                    // Dictionary.Add, which throws on a repeated key, so each of them must run
                    // only once per instance.
                    mModeChangeHandSetMap = new Dictionary<WatchMode, Dictionary<HandType, DordarioImage>>();

                    //文字盤、BGパーツはchangeMode時に変化しない
                    InitWatchParts(mCurrentWatchMode);

                    switch (aWatchMode)
                    {
                        case WatchMode.CasioMenu:
                            // Menu mode: the full-size background at opacity 0.4, then the base
                            // face plate, then the layers prepared for each menu-top sub-mode.
                            mWatchBody = new DordarioImage
                            {
                                Source = GetImageSource(mParts_Body_Bg),
                                Opacity = mParts_Body_Bg.Opacity,
                            };
                            AddChildrenOrigin(mParts_Body_Bg, mWatchBody);
                            CreateParts_simple(mParts_Face_BaseLayer);
                            InitWatch_forCasioMenu();
                            break;

                        case WatchMode.AdjustHand:
                            // AdjustHand uses the same background and base plate as the menu;
                            // InitWatch_forAdjustHand then builds five parallel part sets.
                            mWatchBody = new DordarioImage
                            {
                                Source = GetImageSource(mParts_Body_Bg),
                                Opacity = mParts_Body_Bg.Opacity,
                            };
                            AddChildrenOrigin(mParts_Body_Bg, mWatchBody);
                            CreateParts_simple(mParts_Face_BaseLayer);
                            InitWatch_forAdjustHand();
                            break;

                        case WatchMode.GuideCategory:
                            // Guide category shows only the background and buttons, with no base
                            // face plate.
                            mWatchBody = new DordarioImage
                            {
                                Source = GetImageSource(mParts_Body_Bg),
                                Opacity = mParts_Body_Bg.Opacity,
                            };
                            AddChildrenOrigin(mParts_Body_Bg, mWatchBody);
                            InitWatch_forGuideCategory();
                            break;

                        case WatchMode.BtOnGuidance:
                            // BtOnGuidance builds a single full face over the base plate, with no
                            // sub-modes.
                            mWatchBody = new DordarioImage
                            {
                                Source = GetImageSource(mParts_Body_Bg),
                                Opacity = mParts_Body_Bg.Opacity,
                            };
                            AddChildrenOrigin(mParts_Body_Bg, mWatchBody);
                            CreateParts_simple(mParts_Face_BaseLayer);
                            InitWatch_forBlutoothOn();
                            break;

                        case WatchMode.GuideDetail_ModeChange:
                            // GuideDetail_ModeChange uses the small background (197 x 174),
                            // matching the body size BODY_WIDTH and BODY_HEIGHT report for this
                            // mode, and has no base plate.
                            mWatchBody = new DordarioImage
                            {
                                Source = GetImageSource(mParts_Body_Bg2),
                                Opacity = mParts_Body_Bg2.Opacity,
                            };
                            AddChildrenOrigin(mParts_Body_Bg2, mWatchBody);
                            InitWatch(aWatchMode);
                            break;

                        default:
                            //上記以外のモードの場合は常に同じ
                            mWatchBody = new DordarioImage
                            {
                                Source = GetImageSource(mParts_Body_Bg),
                                Opacity = mParts_Body_Bg.Opacity,
                            };
                            AddChildrenOrigin(mParts_Body_Bg, mWatchBody);
                            InitWatch(aWatchMode);
                            break;
                    }

                    // Runs last, once the body and its parts have been created by whichever branch
                    // above ran.
                    AddChildrenRelativeWatchBodyForFlashLayer();
                    break;
            }
        }
        #endregion Public method

        /// <summary>
        /// 日回転時の角度
        /// </summary>
        /// <returns>回転後の角度</returns>
        internal override double GetDateWheelAngle(int aDay)
        {
            // Day 5 gives 0 + (-11.6129 * 4), about -46.45 degrees; day 1 gives 0. There is no
            // range check, so day 0 yields about +11.61 and day 32 yields -360, the same position
            // as day 1.
            return DayWheelAngles.FIRST_ANGLE + (DayWheelAngles.SCALE_ANGLE * (aDay - 1));
        }

        /// <summary>
        /// カレンダー回転時の角度
        /// </summary>
        /// <returns>回転後の角度</returns>
        internal override double GetCalendarAngle(DayOfWeek aDayOfWeek)
        {
            // (int)DayOfWeek.Sunday is 0, so the step count equals the enum value. Wednesday (3)
            // gives 162 - 54 = 108 degrees, and Saturday (6) gives 162 - 108 = 54.
            return FuncHandAngles.SUN_ANGLE + (FuncHandAngles.WEEK_SCALE * ((int)aDayOfWeek - (int)DayOfWeek.Sunday));
        }

        /// <summary>
        /// Watch-Renlelorのコンテキストメニューをフェード
        /// </summary>
        /// <param name="aProgress">フェード進行具合</param>
        internal override void FadeCasioMenuMode4SwapCity(double aProgress)
        {
            // Acts only in the world-time menu top; in every other display mode the call changes
            // nothing.
            if (mCurrentWatchDisplayMode == WatchMode.CasioMenu_WorldTimeTop)
            {
                // Linear from 0.40 at progress 0, the background's own opacity, to 0.25 at
                // progress 1; progress 0.5 gives 0.325. Progress values outside 0..1 are not
                // clamped.
                mWatchBody.Opacity = 0.40 - 0.15 * aProgress;
            }
        }

        /// <summary>
        /// 針合わせモードの現在のモードを変更
        /// </summary>
        /// <param name="aWatchMode">画像を含む</param>
        internal override void ChangeAdjustHandMode(WatchMode aWatchMode)
        {
            //RootViewから流れてくる画面遷移を含むWatchModeは無視する
            if (mCurrentWatchMode != WatchMode.AdjustHand) return;

            // The display mode changes first, so the hand map fetched below and the final
            // visibility refresh both use the new sub-mode.
            mCurrentWatchDisplayMode = aWatchMode;

            //変更する時計パーツのリスト
            var myHandSet = GetHandMap(mCurrentWatchDisplayMode);
            // New angle helpers on every call; only the world-time helper runs CalcAngles with the
            // model's fixed arguments.
            var angHomeTime = new HandAnglesQXMJ8(HandAngles.HWType.HomeTime);
            var angWorldTime = new HandAnglesQXMJ8(HandAngles.HWType.WorldTime);

            //１つ前のモードを戻す
            switch (mCurrentWatchDisplayMode)
            {
                // 6->1,2,6->0
                case WatchMode.AdjustHand_Execute_Hand1_2_6:
                    // Hand1_2_6 resets the home-time hands, the function hand to 162 degrees and
                    // the date wheel to day 5 (about -46.45 degrees). The world-time hands keep
                    // their current angles.
                    AdjustHandAnglesHomeTime(myHandSet, angHomeTime);
                    ChangeImageAngle(myHandSet, HandType.Function1, GetCalendarAngle(DayOfWeek.Sunday));
                    ChangeImageAngle(myHandSet, HandType.Datewheel, GetDateWheelAngle(5));
                    break;

                // 2,3,4,7->3,4,5,7->2
                case WatchMode.AdjustHand_Execute_Hand3_4_5_7:
                    // Hand3_4_5_7 is the reverse group: the world-time hands are reset and the
                    // home-time hands are left alone, while the function hand and date wheel reset
                    // as above.
                    AdjustHandAnglesWorldTime(myHandSet, angWorldTime);
                    ChangeImageAngle(myHandSet, HandType.Function1, GetCalendarAngle(DayOfWeek.Sunday));
                    ChangeImageAngle(myHandSet, HandType.Datewheel, GetDateWheelAngle(5));
                    break;

                // 2,3,4,7->1,2,3,6->8
                case WatchMode.AdjustHand_Execute_Hand8:
                    // Hand8 resets both time groups and the date wheel, but leaves the function
                    // hand where it is.
                    AdjustHandAnglesHomeTime(myHandSet, angHomeTime);
                    AdjustHandAnglesWorldTime(myHandSet, angWorldTime);
                    ChangeImageAngle(myHandSet, HandType.Datewheel, GetDateWheelAngle(5));
                    break;

                // 8,9->1,2,3,6->9
                case WatchMode.AdjustHand_Execute_Hand9:
                    // Hand9 resets both time groups and the function hand, but leaves the date
                    // wheel untouched.
                    AdjustHandAnglesHomeTime(myHandSet, angHomeTime);
                    AdjustHandAnglesWorldTime(myHandSet, angWorldTime);
                    ChangeImageAngle(myHandSet, HandType.Function1, GetCalendarAngle(DayOfWeek.Sunday));
                    break;

                //その他(9->10も含む)
                default:
                    // Every other sub-mode resets all four groups. Of the modes reaching this
                    // branch, only Select has a hand set registered by InitWatch_forAdjustHand.
                    AdjustHandAnglesHomeTime(myHandSet, angHomeTime);
                    AdjustHandAnglesWorldTime(myHandSet, angWorldTime);
                    ChangeImageAngle(myHandSet, HandType.Function1, GetCalendarAngle(DayOfWeek.Sunday));
                    ChangeImageAngle(myHandSet, HandType.Datewheel, GetDateWheelAngle(5));
                    break;
            }

            // Runs after the angles are set, for the same display mode.
            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }

        internal override void ChangeGuideCategory(WatchMode aWatchMode)
        {
            //RootViewから流れてくる画面遷移を含むWatchModeは無視する
            if (mCurrentWatchMode != WatchMode.GuideCategory) return;

            // Logged before any state changes, with the requested mode as the only argument.
            Log.Debug(
                    "",
                    "WatchViewQXMJ8.ChangeGuideCategory({0})",
                                        aWatchMode
                                       );

            // No hand angles change here. The guide category view holds only the background and
            // buttons, so the visibility refresh is all that happens.
            mCurrentWatchDisplayMode = aWatchMode;
            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }

        #region protected method

        protected override void InitWatch(WatchMode aWatchMode)
        {
            // The stored display mode is set before the buttons are created and matches the key
            // passed to the table.
            mCurrentWatchDisplayMode = aWatchMode;
            // Only buttons come from here: TimeRecept gets Button1 and Button2, and ModeChange
            // gets Button1s and Buttonr2 at small-body size.
            CreatePartsFromList(aWatchMode, mBody_Buttons);
        }

        /// <summary>
        /// Watch-Renlelor 通常画面
        /// </summary>
        protected override void InitWatch_forCasioMenu()
        {
            //各モード→接続時状態遷移情報に関わるリスト
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // The date-wheel image is kept for the shared hand set. mFace_DateWheel has no key for
            // the menu mode itself.
            DordarioImage funcTopHand = CreateParts(WatchMode.CasioMenu, mFace_DateWheel);
            // Dial, gauge, 24h base and function base are created once under the menu key and are
            // not recorded per sub-mode.
            CreatePartsFromList(WatchMode.CasioMenu, mFace_MojibanLayer);
            CreateParts(WatchMode.CasioMenu, mFace_HourMinuteGaugeLayer);
            CreateParts(WatchMode.CasioMenu, mFace_24hBaseLayer);
            CreateParts(WatchMode.CasioMenu, mFace_FuncBaseLayer);
            // The world-time base is created four times, once per menu-top sub-mode, and recorded
            // under that mode. This lets the world-time top hold the blue variant while the other
            // three sub-modes hold their own copies.
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_WTBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_WTBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mFace_WTBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mFace_WTBaseLayer);
            // Tokiji is created after all base layers and before any hand.
            CreateParts(WatchMode.CasioMenu, mFace_TokijiLayer);

            // World-time hands and the function hand, each kept for the shared hand set.
            DordarioImage funcTopHandWh = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeHour12);
            DordarioImage funcTopHandSl = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeMinute);
            DordarioImage funcTopHand24 = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeHour24);
            DordarioImage funcTopHandW = CreateParts(WatchMode.CasioMenu, mHand_Function);

            // Home-time hands. The hour, minute and second tables list white variants under the
            // menu key.
            DordarioImage funcTopHand24L = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour24);
            DordarioImage funcTopHandH1 = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour12);
            DordarioImage funcTopHandM = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeMinute);
            DordarioImage funcTopHandS = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeSecond);

            //INFO:現状接続時に一定時間表示した画像を非表示にした⇒接続時状態遷移パーツリストに格納

            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_EffectLayer);
            // The effect layer is recorded for each of the four menu-top sub-modes. Only the
            // preconnect key lists the connection graphic in mFace_EffectLayer.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_EffectLayer);
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mFace_EffectLayer);
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mFace_EffectLayer);

            // Buttons are recorded only for the two guide-top sub-modes.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mBody_Buttons);
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mBody_Buttons);

            // One dictionary of nine images, shared by all four menu-top sub-modes.
            var handSetPreconnect = new Dictionary<HandType, DordarioImage>()
            {
                {HandType.Datewheel, funcTopHand},
                {HandType.WorldTimeHour24, funcTopHand24},
                {HandType.WorldTimeHour12, funcTopHandWh},
                {HandType.WorldTimeMinute, funcTopHandSl},
                {HandType.Function1, funcTopHandW},
                {HandType.HomeTimeHour24, funcTopHand24L},
                {HandType.HomeTimeHour12, funcTopHandH1},
                {HandType.HomeTimeMinute, funcTopHandM},
                {HandType.HomeTimeSecond, funcTopHandS}
            };

            // All four keys point at the same dictionary instance, so an angle change made through
            // any one of them moves the same images for all four. Add throws if the key is already
            // present.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Preconnect, handSetPreconnect);
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Postconnect, handSetPreconnect);
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_StatusTop, handSetPreconnect);
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_WorldTimeTop, handSetPreconnect);
        }

        /// <summary>
        /// Watch-Renlelor 針合わせ画面
        /// </summary>
        protected override void InitWatch_forAdjustHand()
        {
            //各モード→接続時状態遷移情報に関わるリスト
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // Each table from here on is created five times, once per adjust sub-mode, and
            // recorded under that sub-mode, giving five independent part sets. The returned images
            // feed the five hand sets below.
            DordarioImage f6FuncTopHand1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_DateWheel);
            DordarioImage f6FuncTopHand2 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mFace_DateWheel);
            DordarioImage f6FuncTopHand3 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mFace_DateWheel);
            DordarioImage f6FuncTopHand4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mFace_DateWheel);
            DordarioImage f6FuncTopHand5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mFace_DateWheel);

            // The dial layer is created once under the parent AdjustHand key and shared by all
            // sub-modes.
            CreatePartsFromList(WatchMode.AdjustHand, mFace_MojibanLayer);
            
            // In the 24h base, the Hand3_4_5_7 copy is the blue one.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_24hBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mFace_24hBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mFace_24hBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mFace_24hBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mFace_24hBaseLayer);

            // In the function base, the Hand8 copy is the blue one.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_FuncBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mFace_FuncBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mFace_FuncBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mFace_FuncBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mFace_FuncBaseLayer);

            // In the world-time base, the Select copy is plain and the Hand1_2_6 copy is blue.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_WTBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mFace_WTBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mFace_WTBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mFace_WTBaseLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mFace_WTBaseLayer);

            // World-time hour hands for the five sub-modes. The suffixes 0 to 4 follow Select,
            // Hand1_2_6, Hand3_4_5_7, Hand8 and Hand9, the same order used for every group below.
            DordarioImage f6FuncTopHandWh0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeHour12);
            DordarioImage f6FuncTopHandWh1 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_WorldTimeHour12);
            DordarioImage f6FuncTopHandWh2 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_WorldTimeHour12);
            DordarioImage f6FuncTopHandWh3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_WorldTimeHour12);
            DordarioImage f6FuncTopHandWh4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_WorldTimeHour12);

            // World-time minute hands, same five sub-modes and order.
            DordarioImage f6FuncTopHandSl0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeMinute);
            DordarioImage f6FuncTopHandSl1 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_WorldTimeMinute);
            DordarioImage f6FuncTopHandSl2 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_WorldTimeMinute);
            DordarioImage f6FuncTopHandSl3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_WorldTimeMinute);
            DordarioImage f6FuncTopHandSl4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_WorldTimeMinute);

            // 24h world-time hands, same five sub-modes and order.
            DordarioImage f6FuncTopHand240 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeHour24);
            DordarioImage f6FuncTopHand241 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_WorldTimeHour24);
            DordarioImage f6FuncTopHand242 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_WorldTimeHour24);
            DordarioImage f6FuncTopHand243 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_WorldTimeHour24);
            DordarioImage f6FuncTopHand244 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_WorldTimeHour24);

            // Function hands; the Select and Hand8 copies are white.
            DordarioImage f6FuncTopHandW0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_Function);
            DordarioImage f6FuncTopHandW1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_Function);
            DordarioImage f6FuncTopHandW2 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_Function);
            DordarioImage f6FuncTopHandW3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_Function);
            DordarioImage f6FuncTopHandW4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_Function);

            // 24h home-time hands; the Select and Hand3_4_5_7 copies are white.
            DordarioImage f6FuncTopHand2400 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeHour24);
            DordarioImage f6FuncTopHand2410 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_HomeTimeHour24);
            DordarioImage f6FuncTopHand2420 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_HomeTimeHour24);
            DordarioImage f6FuncTopHand2430 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_HomeTimeHour24);
            DordarioImage f6FuncTopHand2440 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_HomeTimeHour24);

            // As in InitWatch_forBlutoothOn, and unlike the menu initializer, the gauge and tokiji
            // are created between the 24h home-time hand and the main home-time hands.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_HourMinuteGaugeLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mFace_HourMinuteGaugeLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mFace_HourMinuteGaugeLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mFace_HourMinuteGaugeLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mFace_HourMinuteGaugeLayer);

            // Tokiji: white copy for Hand3_4_5_7, half-opacity copies for the other four
            // sub-modes.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_TokijiLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mFace_TokijiLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mFace_TokijiLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mFace_TokijiLayer);
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mFace_TokijiLayer);

            // Main home-time hands, created last for each sub-mode.
            DordarioImage f6FuncTopHandH10 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeHour12);
            DordarioImage f6FuncTopHandH11 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_HomeTimeHour12);
            DordarioImage f6FuncTopHandH12 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_HomeTimeHour12);
            DordarioImage f6FuncTopHandH13 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_HomeTimeHour12);
            DordarioImage f6FuncTopHandH14 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_HomeTimeHour12);

            DordarioImage f6FuncTopHandM0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeMinute);
            DordarioImage f6FuncTopHandM1 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_HomeTimeMinute);
            DordarioImage f6FuncTopHandM2 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_HomeTimeMinute);
            DordarioImage f6FuncTopHandM3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_HomeTimeMinute);
            DordarioImage f6FuncTopHandM4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_HomeTimeMinute);

            DordarioImage f6FuncTopHandS0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeSecond);
            DordarioImage f6FuncTopHandS1 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_6, mHand_HomeTimeSecond);
            DordarioImage f6FuncTopHandS2 =
                CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand3_4_5_7, mHand_HomeTimeSecond);
            DordarioImage f6FuncTopHandS3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand8, mHand_HomeTimeSecond);
            DordarioImage f6FuncTopHandS4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand9, mHand_HomeTimeSecond);

            //針合わせモード
            //"0. 1,2,3,6,7のモード00（NL）"
            var handSetMode0 = new Dictionary<HandType, DordarioImage>()
            {
                {HandType.Datewheel, f6FuncTopHand1},
                {HandType.WorldTimeHour24, f6FuncTopHand240},
                {HandType.WorldTimeHour12, f6FuncTopHandWh0},
                {HandType.WorldTimeMinute, f6FuncTopHandSl0},
                {HandType.HomeTimeHour24, f6FuncTopHand2400},
                {HandType.Function1, f6FuncTopHandW0},
                {HandType.HomeTimeHour12, f6FuncTopHandH10},
                {HandType.HomeTimeMinute, f6FuncTopHandM0},
                {HandType.HomeTimeSecond, f6FuncTopHandS0}
            };

            //"1. 1,2,3,6,7のモード01"
            var handSetMode1 = new Dictionary<HandType, DordarioImage>()
            {
                {HandType.Datewheel, f6FuncTopHand2},
                {HandType.WorldTimeHour24, f6FuncTopHand241},
                {HandType.WorldTimeHour12, f6FuncTopHandWh1},
                {HandType.WorldTimeMinute, f6FuncTopHandSl1},
                {HandType.HomeTimeHour24, f6FuncTopHand2410},
                {HandType.Function1, f6FuncTopHandW1},
                {HandType.HomeTimeHour12, f6FuncTopHandH11},
                {HandType.HomeTimeMinute, f6FuncTopHandM1},
                {HandType.HomeTimeSecond, f6FuncTopHandS1}
            };

            //"2. 1,2,3,6,7のモード2"
            var handSetMode2 = new Dictionary<HandType, DordarioImage>()
            {
                {HandType.Datewheel, f6FuncTopHand3},
                {HandType.WorldTimeHour24, f6FuncTopHand242},
                {HandType.WorldTimeHour12, f6FuncTopHandWh2},
                {HandType.WorldTimeMinute, f6FuncTopHandSl2},
                {HandType.HomeTimeHour24, f6FuncTopHand2420},
                {HandType.Function1, f6FuncTopHandW2},
                {HandType.HomeTimeHour12, f6FuncTopHandH12},
                {HandType.HomeTimeMinute, f6FuncTopHandM2},
                {HandType.HomeTimeSecond, f6FuncTopHandS2}
            };

            //"3. 1,2,3,6,7のモード3"
            var handSetMode3 = new Dictionary<HandType, DordarioImage>()
            {
                {HandType.Datewheel, f6FuncTopHand4},
                {HandType.WorldTimeHour24, f6FuncTopHand243},
                {HandType.WorldTimeHour12, f6FuncTopHandWh3},
                {HandType.WorldTimeMinute, f6FuncTopHandSl3},
                {HandType.HomeTimeHour24, f6FuncTopHand2430},
                {HandType.Function1, f6FuncTopHandW3},
                {HandType.HomeTimeHour12, f6FuncTopHandH13},
                {HandType.HomeTimeMinute, f6FuncTopHandM3},
                {HandType.HomeTimeSecond, f6FuncTopHandS3}
            };

            //"4. 1,2,3,6,7のモード4"
            var handSetMode4 = new Dictionary<HandType, DordarioImage>()
            {
                {HandType.Datewheel, f6FuncTopHand5},
                {HandType.WorldTimeHour24, f6FuncTopHand244},
                {HandType.WorldTimeHour12, f6FuncTopHandWh4},
                {HandType.WorldTimeMinute, f6FuncTopHandSl4},
                {HandType.HomeTimeHour24, f6FuncTopHand2440},
                {HandType.Function1, f6FuncTopHandW4},
                {HandType.HomeTimeHour12, f6FuncTopHandH14},
                {HandType.HomeTimeMinute, f6FuncTopHandM4},
                {HandType.HomeTimeSecond, f6FuncTopHandS4}
            };

            // Only these five sub-modes get a hand set. Each set holds the nine images created
            // under its own key, so moving hands in one sub-mode leaves the other four untouched.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Select, handSetMode0);
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand1_2_6, handSetMode1);
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand3_4_5_7, handSetMode2);
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand8, handSetMode3);
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand9, handSetMode4);
        }

        /// <summary>
        /// Watch-Renlelor BTJST案内の画面一覧
        /// </summary>
        protected override void InitWatch_forGuideCategory()
        {
            //各モード→接続時状態遷移情報に関わるリスト
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // Only the two guide buttons are created. Nothing is recorded per sub-mode, although
            // the image-list map is reset first.
            CreatePartsFromList(WatchMode.GuideCategory, mBody_Buttons);
        }

        /// <summary>
        /// Watch-Renlelor BT詳細（ボタン操作時表示）
        /// </summary>
        protected override void InitWatch_forBlutoothOn()
        {
            // The display mode is set first, and every create call below passes it. The tables'
            // BtOnGuidance keys then select the white main hands and the connection graphic.
            mCurrentWatchDisplayMode = WatchMode.BtOnGuidance;

            // Plain CreateParts calls with no per-mode recording, because this view has a single
            // state.
            DordarioImage funcTopHand = CreateParts(mCurrentWatchDisplayMode, mFace_DateWheel);
            CreatePartsFromList(mCurrentWatchDisplayMode, mFace_MojibanLayer);
            CreateParts(mCurrentWatchDisplayMode, mFace_24hBaseLayer);
            CreateParts(mCurrentWatchDisplayMode, mFace_FuncBaseLayer);
            CreateParts(mCurrentWatchDisplayMode, mFace_WTBaseLayer);

            DordarioImage funcTopHandWh = CreateParts(mCurrentWatchDisplayMode, mHand_WorldTimeHour12);
            DordarioImage funcTopHandSl = CreateParts(mCurrentWatchDisplayMode, mHand_WorldTimeMinute);
            DordarioImage funcTopHand24 = CreateParts(mCurrentWatchDisplayMode, mHand_WorldTimeHour24);
            DordarioImage funcTopHandW = CreateParts(mCurrentWatchDisplayMode, mHand_Function);
            DordarioImage funcTopHand24L = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeHour24);
            // Gauge and tokiji come after the 24h home-time hand and before the main home-time
            // hands, as in InitWatch_forAdjustHand.
            CreateParts(mCurrentWatchDisplayMode, mFace_HourMinuteGaugeLayer);
            CreateParts(mCurrentWatchDisplayMode, mFace_TokijiLayer);
            DordarioImage funcTopHandH1 = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeHour12);
            DordarioImage funcTopHandM = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeMinute);
            DordarioImage funcTopHandS = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeSecond);

            //INFO:現状詳細ボタンパーツは移行前後で存続
            CreatePartsFromList(mCurrentWatchDisplayMode, mFace_EffectLayer);
            // mBody_Buttons has no BtOnGuidance key.
            CreatePartsFromList(mCurrentWatchDisplayMode, mBody_Buttons);

            // A nine-entry hand set with the same keys as the menu and adjust sets.
            var handSet = new Dictionary<HandType, DordarioImage>()
            {
                {HandType.Datewheel, funcTopHand},
                {HandType.WorldTimeHour24, funcTopHand24},
                {HandType.WorldTimeHour12, funcTopHandWh},
                {HandType.WorldTimeMinute, funcTopHandSl},
                {HandType.HomeTimeHour24, funcTopHand24L},
                {HandType.Function1, funcTopHandW},
                {HandType.HomeTimeHour12, funcTopHandH1},
                {HandType.HomeTimeMinute, funcTopHandM},
                {HandType.HomeTimeSecond, funcTopHandS}
            };

            // Registered under BtOnGuidance only.
            mModeChangeHandSetMap.Add(mCurrentWatchDisplayMode, handSet);
        }

        protected override void InitWatchModelResources()
        {
            // Maps each PartsId to its image resource name. Add throws on a repeated key, so this
            // must run once per dictionary; the constructor creates a fresh dictionary just before
            // calling it. Half-opacity parts reuse their base id and need no entry.
            mPartsResources.Add(PartsId.L31_w_guide_btns1, "qx_mj8_watch_guide_btns1");
            mPartsResources.Add(PartsId.L31_w_guide_btns1s, "qx_mj8_watch_guide_btns1s");
            mPartsResources.Add(PartsId.L31_w_guide_btns2, "qx_mj8_watch_guide_btns2");
            mPartsResources.Add(PartsId.L28_w_guide_btnsr_01, "qx_mj8_watch_guide_btnsr_01");
            mPartsResources.Add(PartsId.L28_w_guide_btnsr_02, "qx_mj8_watch_guide_btnsr_02");
            mPartsResources.Add(PartsId.L25_w_hand_main_s, "qx_mj8_watch_hand_main_s");
            mPartsResources.Add(PartsId.L25_w_hand_main_s_white, "qx_mj8_watch_hand_main_s_wh");
            mPartsResources.Add(PartsId.L24_w_hand_main_m, "qx_mj8_watch_hand_main_m");
            mPartsResources.Add(PartsId.L24_w_hand_main_m_white, "qx_mj8_watch_hand_main_m_wh");
            mPartsResources.Add(PartsId.L23_w_hand_main_h, "qx_mj8_watch_hand_main_h");
            mPartsResources.Add(PartsId.L23_w_hand_main_h_white, "qx_mj8_watch_hand_main_h_wh");
            mPartsResources.Add(PartsId.L19_w_hand_24, "qx_mj8_watch_hand_24");
            mPartsResources.Add(PartsId.L19_w_hand_24_white, "qx_mj8_watch_hand_24_wh");
            // Lookups go by PartsId, so a resource name need not echo its id: the L20 cal ids
            // resolve to names containing hand_mode.
            mPartsResources.Add(PartsId.L20_w_hand_cal, "qx_mj8_watch_hand_mode");
            mPartsResources.Add(PartsId.L20_w_hand_cal_white, "qx_mj8_watch_hand_mode_wh");
            mPartsResources.Add(PartsId.L16_w_hand_pa, "qx_mj8_watch_hand_ap");
            mPartsResources.Add(PartsId.L16_w_hand_pa_white, "qx_mj8_watch_hand_ap_wh");
            mPartsResources.Add(PartsId.L18_w_hand_wt_m, "qx_mj8_watch_hand_wt_m");
            mPartsResources.Add(PartsId.L18_w_hand_wt_m_white, "qx_mj8_watch_hand_wt_m_wh");
            mPartsResources.Add(PartsId.L17_w_hand_wt_h, "qx_mj8_watch_hand_wt_h");
            mPartsResources.Add(PartsId.L17_w_hand_wt_h_white, "qx_mj8_watch_hand_wt_h_wh");
            mPartsResources.Add(PartsId.L26_w_guide_connect, "qx_mj8_watch_guide_connect");
            mPartsResources.Add(PartsId.L21_w_tokiji, "qx_mj8_watch_tokiji");
            mPartsResources.Add(PartsId.L21_w_tokiji_white, "qx_mj8_watch_tokiji_wh");
            mPartsResources.Add(PartsId.L15_w_base_wt, "qx_mj8_watch_base_wt");
            mPartsResources.Add(PartsId.L15_w_base_wt_blue, "qx_mj8_watch_base_wt_blue");
            // Likewise, the L14 cal base ids resolve to names containing base_mode.
            mPartsResources.Add(PartsId.L14_w_base_cal, "qx_mj8_watch_base_mode");
            mPartsResources.Add(PartsId.L14_w_base_cal_blue, "qx_mj8_watch_base_mode_blue");
            mPartsResources.Add(PartsId.L13_w_base_24, "qx_mj8_watch_base_24");
            mPartsResources.Add(PartsId.L13_w_base_24_blue, "qx_mj8_watch_base_24_blue");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute, "qx_mj8_watch_gage_hour_minute");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute_white, "qx_mj8_watch_gage_hour_minute_wh");
            // The L9 dial and L8 black dial have one entry each; the half-opacity dial reuses the
            // L9 entry.
            mPartsResources.Add(PartsId.L9_w_mojiban, "qx_mj8_watch_mojiban");
            mPartsResources.Add(PartsId.L8_w_mojiban_black, "qx_mj8_watch_mojiban_black");
            mPartsResources.Add(PartsId.L7_w_datewheel, "qx_mj8_watch_datewheel");
            mPartsResources.Add(PartsId.L7_w_datewheel_blue, "qx_mj8_watch_datewheel_blue");
            mPartsResources.Add(PartsId.L5_w_base, "qx_mj8_watch_base");
            // Two backgrounds: L4_w_bg_02 is the small-body image used by GuideDetail_ModeChange.
            mPartsResources.Add(PartsId.L4_w_bg_01, "qx_mj8_watch_bg_01");
            mPartsResources.Add(PartsId.L4_w_bg_02, "qx_mj8_watch_bg_02s");
        }

        #endregion protected method
    }
}
