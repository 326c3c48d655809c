/*
 * Builds the on-screen watch picture for one watch model out of stacked image parts, and re-skins
 * it when the display mode changes. Static part definitions give each image its resource ID, size
 * and opacity. Per-mode tables pick which part variant is drawn in each WatchMode. The constructor
 * fills the PartsId-to-resource-name map, builds the body image, then builds one layer stack for
 * the requested mode. Hand images are grouped per display mode in mModeChangeHandSetMap, so
 * ChangeAdjustHandMode can rotate the date wheel and hands of the set it switches to.
 */
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
    /// <summary>
    /// Model-specific subclass of WatchView. The base class calls the overrides here (tables,
    /// sizes, InitWatch variants) and owns the shared state they fill: mPartsResources,
    /// mModeChangeHandSetMap, mModeChangeImageListMap, mCurrentWatchMode and
    /// mCurrentWatchDisplayMode.
    /// </summary>
    internal class WatchViewQXMJ7 : WatchView
    {
        // Parts サイズ
        internal override double BODY_WIDTH
        {
            get { return MY_WIDTH; }
        }
        internal override double BODY_HEIGHT
        {
            get { return MY_HEIGHT; }
        }
        // テーブル ---------------------------
        protected override List<HandType> HandTypes()
        {
            return mHandTypes;
        }
        /// <summary>
        /// Same hands as HandTypes minus Datewheel, so the flash layer covers only the second,
        /// minute and 12-hour hands.
        /// </summary>
        protected override List<HandType> FlashHandTypes()
        {
            return mFlashHandTypes;
        }
        /// <summary>
        /// 180 equals the side length WPartsQXMJ7 gives every Face part, so the flash glass matches
        /// the dial images.
        /// </summary>
        protected override double FlashGlassSize()
        {
            return 180; // ハードコードしといて様子見
        }

        // テーブル ---------------------------
        private readonly Dictionary<WatchMode, wParts> mFace_DateWheel =
            new Dictionary<WatchMode, wParts>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.AdjustHand_Select, mParts_Face_DateWheel_Blue},
                {WatchMode.AdjustHand_Execute_Hand4, mParts_Face_DateWheel_Blue},
                {WatchMode.Default, mParts_Face_DateWheel},
            };

        /// <summary>
        /// List-valued table, so one mode can stack several images. In AdjustHand the black mojiban
        /// is drawn together with the normal mojiban at opacity 0.5. The Default entry holds only
        /// the plain mojiban.
        /// </summary>
        private readonly Dictionary<WatchMode, List<wParts>> mFace_MojibanLayer =
            new Dictionary<WatchMode, List<wParts>>()
            {
                {WatchMode.AdjustHand, new List<wParts>{mParts_Face_Mojiban_Black, mParts_Face_Mojiban_Half}},
                {WatchMode.Default, new List<wParts>{mParts_Face_Mojiban}},
                // WatchMode, リソースIDとブラシの変換テーブル
            };

        /// <summary>
        /// Apart from Default, only AdjustHand_Execute_Hand1_2_3 has its own variant here (the
        /// white gauge).
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mFace_HourMinuteGaugeLayer =
            new Dictionary<WatchMode, wParts>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.AdjustHand_Execute_Hand1_2_3, mParts_Face_Funji_White},
                {WatchMode.Default, mParts_Face_Funji},
            };

        /// <summary>
        /// Select and Hand4 share the 0.5-opacity tokiji, while Hand1_2_3 uses the separate white
        /// image. Those are the three AdjustHand display modes built in InitWatch_forAdjustHand.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mFace_TokijiLayer =
            new Dictionary<WatchMode, wParts>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.AdjustHand_Select, mParts_Face_Tokiji_Half},
                {WatchMode.AdjustHand_Execute_Hand1_2_3, mParts_Face_Tokiji_White},
                {WatchMode.AdjustHand_Execute_Hand4, mParts_Face_Tokiji_Half},
                {WatchMode.Default, mParts_Face_Tokiji},
            };

        /// <summary>
        /// The second-hand table and the two that follow have the same keys and the same pattern.
        /// They use the white image in the menu, Select, Hand1_2_3 and Bluetooth-guidance modes,
        /// the 0.5-opacity image in Hand4, and the plain image for Default. Keep the three in step
        /// when adding a mode.
        /// </summary>
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeSecond =
            new Dictionary<WatchMode, wParts>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.CasioMenu, mParts_Hand_HomeTimeSecond_White},
                {WatchMode.AdjustHand_Select, mParts_Hand_HomeTimeSecond_White},
                {WatchMode.AdjustHand_Execute_Hand1_2_3, mParts_Hand_HomeTimeSecond_White},
                {WatchMode.AdjustHand_Execute_Hand4, mParts_Hand_HomeTimeSecond_Half},
                {WatchMode.BtOnGuidance, mParts_Hand_HomeTimeSecond_White},
                {WatchMode.Default, mParts_Hand_HomeTimeSecond}
            };

        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeMinute =
            new Dictionary<WatchMode, wParts>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.CasioMenu, mParts_Hand_HomeTimeMinute_White},
                {WatchMode.AdjustHand_Select, mParts_Hand_HomeTimeMinute_White},
                {WatchMode.AdjustHand_Execute_Hand1_2_3, mParts_Hand_HomeTimeMinute_White},
                {WatchMode.AdjustHand_Execute_Hand4, mParts_Hand_HomeTimeMinute_Half},
                {WatchMode.BtOnGuidance, mParts_Hand_HomeTimeMinute_White},
                {WatchMode.Default, mParts_Hand_HomeTimeMinute}
            };

        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour12 =
            new Dictionary<WatchMode, wParts>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.CasioMenu, mParts_Hand_HomeTimeHour12_White},
                {WatchMode.AdjustHand_Select, mParts_Hand_HomeTimeHour12_White},
                {WatchMode.AdjustHand_Execute_Hand1_2_3, mParts_Hand_HomeTimeHour12_White},
                {WatchMode.AdjustHand_Execute_Hand4, mParts_Hand_HomeTimeHour12_Half},
                {WatchMode.BtOnGuidance, mParts_Hand_HomeTimeHour12_White},
                {WatchMode.Default, mParts_Hand_HomeTimeHour12}
            };

        /// <summary>
        /// Holds only a Default entry, with the guide-connect image. InitWatch_forCasioMenu and
        /// InitWatch_forBlutoothOn both request it.
        /// </summary>
        private readonly Dictionary<WatchMode, List<wParts>> mFace_EffectLayer =
            new Dictionary<WatchMode, List<wParts>>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.Default, new List<wParts>{mParts_Face_GuideConnection}},
            };
        /// <summary>
        /// The four guide modes get the single guide button image. The Default entry is a null list
        /// rather than an empty one.
        /// </summary>
        private readonly Dictionary<WatchMode, List<wParts>> mBody_Buttons =
            new Dictionary<WatchMode, List<wParts>>()
            {
                // WatchMode, リソースIDとブラシの変換テーブル
                {WatchMode.CasioMenu_GuideTop_Preconnect, new List<wParts>{mParts_Body_Button1}},
                {WatchMode.CasioMenu_GuideTop_Postconnect, new List<wParts>{mParts_Body_Button1}},
                {WatchMode.BtOnGuidance,  new List<wParts>{mParts_Body_Button1}},
                {WatchMode.GuideDetail_TimeRecept, new List<wParts>{mParts_Body_Button1}},
                {WatchMode.Default, null},
            };
        /// <summary>
        /// Two paths exist. For the modes listed in the first switch, only the resource map is
        /// prepared. For every other mode, the full part tree is built here and the method ends
        /// with the flash layer attached.
        /// </summary>
        public WatchViewQXMJ7(WatchMode aWatchMode)
        {
            // Must be created before InitWatchModelResources, which Adds into it. Because it uses
            // Dictionary.Add, the resource map is only ever filled once per instance, on this
            // fresh dictionary.
            mPartsResources = new Dictionary<PartsId, string>();

            InitWatchModelResources();

            switch (aWatchMode)
            {
                // The plain menu and AdjustHand modes are not in this list. They fall to default
                // and are built by the inner switch below.
                case WatchMode.CasioMenu_GuideTop_Preconnect:
                case WatchMode.CasioMenu_GuideTop_Postconnect:
                case WatchMode.CasioMenu_StatusTop:
                case WatchMode.CasioMenu_WorldTimeTop:
                case WatchMode.AdjustHand_Select:
                case WatchMode.AdjustHand_Execute_Hand1:
                case WatchMode.AdjustHand_Execute_Hand1_2_3:
                case WatchMode.AdjustHand_Execute_Hand2_3_4_6:
                case WatchMode.AdjustHand_Execute_Hand2_3_4_7:
                case WatchMode.AdjustHand_Execute_Hand4:
                case WatchMode.AdjustHand_Execute_Hand5:
                case WatchMode.AdjustHand_Execute_Hand6_8_9:
                case WatchMode.AdjustHand_Execute_Hand7_8_9:
                case WatchMode.AdjustHand_Execute_Hand10:
                case WatchMode.GuideCate_WorldTime:
                case WatchMode.GuideCate_StopWatch:
                    // 時計本体は外で作ってInitWatch()に渡すので独自初期化不要
                    break;
                default:
                    // IniWatch()内でWatchModeごとに利用するウォッチパーツを作成
                    mCurrentWatchMode = aWatchMode;

                    // Created before any InitWatch_for* call, because those methods Add their hand
                    // sets into it.
                    mModeChangeHandSetMap = new Dictionary<WatchMode, Dictionary<HandType, DordarioImage>>();

                    InitWatchParts(mCurrentWatchMode);

                    // The body image takes the Bg part's opacity of 0.4 and is added before any
                    // face layer.
                    mWatchBody = new DordarioImage
                    {
                        Source = GetImageSource(mParts_Body_Bg),
                        Opacity = mParts_Body_Bg.Opacity
                    };
                    AddChildrenOrigin(mParts_Body_Bg, mWatchBody);

                    // どのModeもフェイス画面が基本なので、いつでも取れるよう共通親に登録しておく

                    switch (aWatchMode)
                    {
                        // The three named modes first create the base face layer, then their own
                        // layer stack. Every other mode creates the base face layer, then goes
                        // through InitWatch, which adds only the body buttons.
                        case WatchMode.CasioMenu:
                            // All three named branches and the default branch call
                            // CreateParts_simple on the base layer first. The branches differ only
                            // in what follows it.
                            CreateParts_simple(mParts_Face_BaseLayer);
                            InitWatch_forCasioMenu();
                            break;
                        case WatchMode.AdjustHand:
                            CreateParts_simple(mParts_Face_BaseLayer);
                            InitWatch_forAdjustHand();
                            break;
                        case WatchMode.BtOnGuidance:
                            CreateParts_simple(mParts_Face_BaseLayer);
                            InitWatch_forBlutoothOn();
                            break;
                        default:
                            CreateParts_simple(mParts_Face_BaseLayer);
                            InitWatch(aWatchMode);
                            break;
                    }

                    // Runs last, after every face and hand image for the mode has been created.
                    AddChildrenRelativeWatchBodyForFlashLayer();
                    break;
            }
        }

        /// <summary>
        /// The angle grows by 360/31 degrees per day from FIRST_ANGLE 0. For example, day 1 gives
        /// 0, day 5 gives 4 × 11.6129 ≈ 46.45, and day 31 gives ≈ 348.39. There is no range check,
        /// so day 0 yields about −11.61.
        /// </summary>
        internal override double GetDateWheelAngle(int aDay)
        {
            return DayWheelAngles.FIRST_ANGLE +
                   (DayWheelAngles.SCALE_ANGLE * (aDay - 1)); // 日付位置
        }

        internal override void ChangeAdjustHandMode(WatchMode aWatchMode)
        {
            // Only an instance built in AdjustHand mode has the Select, Hand1_2_3 and Hand4 hand
            // sets, so any other instance ignores the call.
            if (mCurrentWatchMode != WatchMode.AdjustHand)
            {
                return;
            }

            mCurrentWatchDisplayMode = aWatchMode;

            // Picks the image set registered for the new display mode, so the rotations below only
            // touch that mode's own copies of the hands and date wheel.
            Dictionary<HandType, DordarioImage> handMap = GetHandMap(mCurrentWatchDisplayMode);
            var hmHandAngles = new HandAngles(HandAngles.HWType.HomeTime);
            // Three cases. Hand1_2_3 sets only the date wheel. Hand4 sets only the home-time
            // hands. Every other display mode, including Select, sets both.
            switch (mCurrentWatchDisplayMode)
            {
                default:
                    // The date wheel is always placed at day 5 here, which is 46.45 degrees by
                    // GetDateWheelAngle.
                    AdjustHandAnglesHomeTime(handMap, hmHandAngles);
                    ChangeImageAngle(handMap, HandType.Datewheel, GetDateWheelAngle(5));
                    break;
                // The hand images of this set are not rotated by this method, so they keep
                // whatever angle they already had.
                case WatchMode.AdjustHand_Execute_Hand1_2_3:
                    ChangeImageAngle(handMap, HandType.Datewheel, GetDateWheelAngle(5));
                    break;
                case WatchMode.AdjustHand_Execute_Hand4:
                    AdjustHandAnglesHomeTime(handMap, hmHandAngles);
                    break;
            }

            // Runs after the angle changes, in every case, to switch which mode's images are
            // shown.
            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }
        internal override void ChangeGuideCategory(WatchMode aWatchMode)
        {
            // Only instances built in GuideCategory mode react. No angles change here, only
            // visibility.
            if (mCurrentWatchMode != WatchMode.GuideCategory)
            {
                return;
            }
            mCurrentWatchDisplayMode = aWatchMode;
            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }

        /// <summary>
        /// Default path from the constructor. It records the display mode and adds only the body
        /// buttons, using the Default entry of mBody_Buttons for modes other than the four guide
        /// modes.
        /// </summary>
        protected override void InitWatch(WatchMode aWatchMode)
        {
            mCurrentWatchDisplayMode = aWatchMode;

            CreatePartsFromList(aWatchMode, mBody_Buttons);
        }

        /// <summary>
        /// One shared set of hands for the menu. Only the effect layer and buttons are tied to
        /// specific guide-top modes through mModeChangeImageListMap, which is recreated here.
        /// </summary>
        protected override void InitWatch_forCasioMenu()
        {
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            DordarioImage day = CreateParts(WatchMode.CasioMenu, mFace_DateWheel);
            CreatePartsFromList(WatchMode.CasioMenu, mFace_MojibanLayer);
            CreateParts(WatchMode.CasioMenu, mFace_HourMinuteGaugeLayer);
            CreateParts(WatchMode.CasioMenu, mFace_TokijiLayer);
            // The guide-connect effect is registered under Preconnect only, not Postconnect.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_EffectLayer);
            DordarioImage phH = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour12);
            DordarioImage phM = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeMinute);
            DordarioImage phS = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeSecond);
            // Buttons are created twice, once under Preconnect and once under Postconnect, giving
            // two separate image lists.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mBody_Buttons);
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mBody_Buttons);
            // The same dictionary instance is added under three modes below. A rotation done
            // through any of those modes moves the same four images.
            Dictionary<HandType, DordarioImage> mapForCasioMenu = new Dictionary<HandType, DordarioImage>
            {
                {HandType.Datewheel, day},
                {HandType.HomeTimeHour12, phH},
                {HandType.HomeTimeMinute, phM},
                {HandType.HomeTimeSecond, phS},
            };

            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Preconnect, mapForCasioMenu);
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Postconnect, mapForCasioMenu);
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_StatusTop, mapForCasioMenu);
        }

        /// <summary>
        /// Builds three full copies of the date wheel, gauge, tokiji and each hand, one per
        /// AdjustHand display mode (Select, Hand1_2_3, Hand4). Only the mojiban layer is shared.
        /// </summary>
        protected override void InitWatch_forAdjustHand()
        {
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            {
                // Select and Hand4 take the blue date wheel from mFace_DateWheel. Each call yields
                // a separate image registered under its mode.
                DordarioImage dayPh0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_DateWheel);
                DordarioImage dayPh1To3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_3, mFace_DateWheel);
                DordarioImage dayPh4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand4, mFace_DateWheel);
                // Created once under AdjustHand, which selects the black plus half-opacity mojiban
                // pair. It is not tied to any display-mode list.
                CreatePartsFromList(WatchMode.AdjustHand, mFace_MojibanLayer);
                {
                    CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_HourMinuteGaugeLayer);
                    CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_3, mFace_HourMinuteGaugeLayer);
                    CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand4, mFace_HourMinuteGaugeLayer);
                    CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_TokijiLayer);
                    CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_3, mFace_TokijiLayer);
                    CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand4, mFace_TokijiLayer);
                }
                // The image names encode the set: 0 for Select, 1To3 for Hand1_2_3 and 4 for
                // Hand4. They are wired into the matching maps below.
                DordarioImage phH0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeHour12);
                DordarioImage phH1To3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_3, mHand_HomeTimeHour12);
                DordarioImage phH4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand4, mHand_HomeTimeHour12);
                DordarioImage phM0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeMinute);
                DordarioImage phM1To3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_3, mHand_HomeTimeMinute);
                DordarioImage phM4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand4, mHand_HomeTimeMinute);
                DordarioImage phS0 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeSecond);
                DordarioImage phS1To3 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1_2_3, mHand_HomeTimeSecond);
                DordarioImage phS4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand4, mHand_HomeTimeSecond);

                {
                    // Each map must hold every HandType key that ChangeAdjustHandMode rotates,
                    // namely Datewheel plus the three home-time hands.
                    Dictionary<HandType, DordarioImage> mapFor0 = new Dictionary<HandType, DordarioImage>
                    {
                        {HandType.Datewheel, dayPh0},
                        {HandType.HomeTimeHour12, phH0},
                        {HandType.HomeTimeMinute, phM0},
                        {HandType.HomeTimeSecond, phS0},
                    };
                    mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Select, mapFor0);
                }

                {
                    Dictionary<HandType, DordarioImage> mapFor1_2_3 = new Dictionary<HandType, DordarioImage>
                    {
                        {HandType.Datewheel, dayPh1To3},
                        {HandType.HomeTimeHour12, phH1To3},
                        {HandType.HomeTimeMinute, phM1To3},
                        {HandType.HomeTimeSecond, phS1To3},
                    };
                    mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand1_2_3, mapFor1_2_3);
                }


                {
                    Dictionary<HandType, DordarioImage> mapFor4 = new Dictionary<HandType, DordarioImage>
                    {
                        {HandType.Datewheel, dayPh4},
                        {HandType.HomeTimeHour12, phH4},
                        {HandType.HomeTimeMinute, phM4},
                        {HandType.HomeTimeSecond, phS4},
                    };
                    mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand4, mapFor4);
                }
            }
        }

        /// <summary>
        /// Single fixed display mode. It uses plain CreateParts and does not recreate
        /// mModeChangeImageListMap, so nothing here is registered for per-mode visibility
        /// switching.
        /// </summary>
        protected override void InitWatch_forBlutoothOn()
        {
            mCurrentWatchDisplayMode = WatchMode.BtOnGuidance;

            DordarioImage day = CreateParts(mCurrentWatchDisplayMode, mFace_DateWheel);
            CreatePartsFromList(mCurrentWatchDisplayMode, mFace_MojibanLayer);
            CreateParts(mCurrentWatchDisplayMode, mFace_HourMinuteGaugeLayer);
            CreateParts(mCurrentWatchDisplayMode, mFace_TokijiLayer);
            // Unlike the menu setup, the effect layer here is created without a mode list, using
            // the Default entry.
            CreatePartsFromList(mCurrentWatchDisplayMode, mFace_EffectLayer);
            DordarioImage phH = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeHour12);
            DordarioImage phM = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeMinute);
            DordarioImage phS = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeSecond);
            CreatePartsFromList(mCurrentWatchDisplayMode, mBody_Buttons);
            Dictionary<HandType, DordarioImage> mapForBluetoothGuide = new Dictionary<HandType, DordarioImage>
            {
                {HandType.Datewheel, day},
                {HandType.HomeTimeHour12, phH},
                {HandType.HomeTimeMinute, phM},
                {HandType.HomeTimeSecond, phS},
            };

            // Adds under BtOnGuidance. The constructor reaches this method once per instance, so
            // the key is added only once.
            mModeChangeHandSetMap.Add(mCurrentWatchDisplayMode, mapForBluetoothGuide);
        }

        /// <summary>
        /// Maps each PartsId to an image resource name through 19 Adds; a repeated ID would make
        /// Dictionary.Add throw. The half-opacity parts reuse the same IDs as their full parts, so
        /// they need no entries of their own.
        /// </summary>
        protected override void InitWatchModelResources()
        {
            mPartsResources.Add(PartsId.L31_w_guide_btns1, "qx_mj7_watch_guide_btns1");
            mPartsResources.Add(PartsId.L28_w_guide_btnsr, "qx_mj7_watch_guide_btnsr");
            mPartsResources.Add(PartsId.L25_w_hand_main_h, "qx_mj7_watch_hand_main_h");
            mPartsResources.Add(PartsId.L25_w_hand_main_h_white, "qx_mj7_watch_hand_main_h_wh");
            mPartsResources.Add(PartsId.L24_w_hand_main_m, "qx_mj7_watch_hand_main_m");
            mPartsResources.Add(PartsId.L24_w_hand_main_m_white, "qx_mj7_watch_hand_main_m_wh");
            mPartsResources.Add(PartsId.L23_w_hand_main_s, "qx_mj7_watch_hand_main_s");
            mPartsResources.Add(PartsId.L23_w_hand_main_s_white, "qx_mj7_watch_hand_main_s_wh");
            mPartsResources.Add(PartsId.L22_w_guide_connect, "qx_mj7_watch_guide_connect");
            mPartsResources.Add(PartsId.L21_w_tokiji, "qx_mj7_watch_tokiji");
            mPartsResources.Add(PartsId.L21_w_tokiji_white, "qx_mj7_watch_tokiji_wh");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute, "qx_mj7_watch_gage_hour_minute");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute_white, "qx_mj7_watch_gage_hour_minute_wh");
            mPartsResources.Add(PartsId.L9_w_mojiban, "qx_mj7_watch_mojiban");
            mPartsResources.Add(PartsId.L8_w_mojiban_black, "qx_mj7_watch_mojiban_black");
            mPartsResources.Add(PartsId.L7_w_datewheel, "qx_mj7_watch_datewheel");
            mPartsResources.Add(PartsId.L7_w_datewheel_blue, "qx_mj7_watch_datewheel_blue");
            mPartsResources.Add(PartsId.L5_w_base, "qx_mj7_watch_base");
            mPartsResources.Add(PartsId.L4_w_bg, "qx_mj7_watch_bg");
        }

        // WatchParts定義 ---------------------------
        private static readonly wParts mParts_Body_Bg = new WPartsQXMJ7(PartsCate.Outer)
        {
            ResId = PartsId.L4_w_bg,
            Width = 270,
            Height = 420,
            Opacity = 0.4,
        };
        private static readonly wParts mParts_Face_BaseLayer =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L5_w_base };
        private static readonly wParts mParts_Face_DateWheel =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L7_w_datewheel };
        private static readonly wParts mParts_Face_DateWheel_Blue =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L7_w_datewheel_blue };

        private static readonly wParts mParts_Face_Mojiban_Black =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L8_w_mojiban_black };
        private static readonly wParts mParts_Face_Mojiban =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L9_w_mojiban };
        /// <summary>
        /// Same resource as mParts_Face_Mojiban. Only the opacity differs, so it is a separate part
        /// object for the table.
        /// </summary>
        private static readonly wParts mParts_Face_Mojiban_Half =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L9_w_mojiban, Opacity = 0.5 };

        private static readonly wParts mParts_Face_Funji =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L10_w_gage_hour_minute };
        private static readonly wParts mParts_Face_Funji_White =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L10_w_gage_hour_minute_white };

        private static readonly wParts mParts_Face_Tokiji =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L21_w_tokiji };
        private static readonly wParts mParts_Face_Tokiji_White =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L21_w_tokiji_white };
        private static readonly wParts mParts_Face_Tokiji_Half =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L21_w_tokiji, Opacity = 0.5 };

        private static readonly wParts mParts_Hand_HomeTimeSecond =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L23_w_hand_main_s };
        private static readonly wParts mParts_Hand_HomeTimeSecond_White =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L23_w_hand_main_s_white };
        private static readonly wParts mParts_Hand_HomeTimeSecond_Half =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L23_w_hand_main_s, Opacity = 0.5 };

        private static readonly wParts mParts_Hand_HomeTimeMinute =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L24_w_hand_main_m };
        private static readonly wParts mParts_Hand_HomeTimeMinute_White =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L24_w_hand_main_m_white };
        private static readonly wParts mParts_Hand_HomeTimeMinute_Half =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L24_w_hand_main_m, Opacity = 0.5 };

        private static readonly wParts mParts_Hand_HomeTimeHour12 =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L25_w_hand_main_h };
        private static readonly wParts mParts_Hand_HomeTimeHour12_White =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L25_w_hand_main_h_white };
        private static readonly wParts mParts_Hand_HomeTimeHour12_Half =
            new WPartsQXMJ7(PartsCate.HomeTimeHands) { ResId = PartsId.L25_w_hand_main_h, Opacity = 0.5 };

        private static readonly wParts mParts_Face_GuideConnection =
            new WPartsQXMJ7(PartsCate.Face) { ResId = PartsId.L22_w_guide_connect };

        private static readonly wParts mParts_Body_ButtonR =
            new WPartsQXMJ7(PartsCate.GuideButton) { ResId = PartsId.L28_w_guide_btnsr };
        private static readonly wParts mParts_Body_Button1 =
            new WPartsQXMJ7(PartsCate.GuideButton) { ResId = PartsId.L31_w_guide_btns1 };

        /// <summary>
        /// The constructor sets size and offsets from the category. Object initializers at each use
        /// run afterwards, so their Width, Height and Opacity override these. For example, Bg ends
        /// up 270×420 at 0.4.
        /// </summary>
        private class WPartsQXMJ7 : wParts
        {
            internal WPartsQXMJ7(PartsCate aPartCategory)
                : base(aPartCategory)
            {
                switch (aPartCategory)
                {
                    case PartsCate.Face:
                        // Face parts are 180 square, matching FlashGlassSize.
                        mSize = 180;
                        OffsetX = 0;
                        OffsetY = 0;
                        Width = mSize;
                        Height = mSize;
                        break;
                    case PartsCate.HomeTimeHands:
                        mSize = 136;
                        OffsetX = 0;
                        OffsetY = 0;
                        Width = mSize;
                        Height = mSize;
                        break;
                    // The button size is set directly, and mSize is not touched here.
                    case PartsCate.GuideButton:
                        OffsetX = 0;
                        OffsetY = 0;
                        Width = 244;
                        Height = 150;
                        break;
                    // Outer parts get only zero offsets, so their size must come from the
                    // initializer, as Bg's does.
                    default:
                        OffsetX = 0;
                        OffsetY = 0;
                        break;
                }
            }
        }

        /* 各時計で共通だが、個別に扱えるよう独自に定義しておく */
        // テーブル ---------------------------
        private static readonly List<HandType> mHandTypes = new List<HandType>{
            HandType.HomeTimeSecond,
            HandType.HomeTimeMinute,
            HandType.HomeTimeHour12,
            HandType.Datewheel,
        };
        /// <summary>
        /// Both lists are static and shared by all instances. HandTypes also includes Datewheel,
        /// which this list leaves out.
        /// </summary>
        private static readonly List<HandType> mFlashHandTypes = new List<HandType>{
            HandType.HomeTimeSecond,
            HandType.HomeTimeMinute,
            HandType.HomeTimeHour12,
        };

        /// <summary>
        /// 日付ホイールの情報
        /// 時計が変わったら変える必要が出てくる
        /// ※目盛りは31個とする
        /// </summary>
        private static class DayWheelAngles
        {
            // 1周
            private const double DEGREE_CIRCLE = 360.0;
            // 目盛りの数
            private const int STEP_COUNT = 31;
            // 先頭の目盛り
            private const int FIRST_SCALE = 0;

            /// <summary>
            /// 1目盛りの角度、スケール幅 
            /// カレンダー回転部を何度回転させればカレンダーの1目盛り文字送りが出来るか
            /// </summary>
            internal const double SCALE_ANGLE = DEGREE_CIRCLE / STEP_COUNT;

            /// <summary>
            /// 0目盛り目の角度、開始位置
            /// ※実際の左右位置は1日＝日付ホイール原点より左右に日付が1つズレている位置なので角度の調整が必要になる
            /// 1目盛り目位置は原点位置を樹枝0°とし右に＋、左に-までの±180° までの絶対指示角度がデフォルト
            /// </summary>
            internal const double FIRST_ANGLE = 0.0;
        }
    }
}
