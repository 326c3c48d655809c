/*
 * Builds one watch model's face as stacked images and turns its hands for each screen mode. The
 * constructor fills the map from part id to resource name, builds the body and base layer, then
 * runs one builder for the start mode. Each builder creates every face layer and hand image from
 * static part descriptions, picking a variant per mode from lookup tables. It then stores a map
 * from hand type to image under each mode it serves in mModeChangeHandSetMap. ChangeAdjustHandMode
 * and ChangeGuideCategory later set the current display mode, fetch that mode's hand images and
 * set their angles from the angle constants at the end.
 */
using System.Collections.Generic;
using System;
using SyraZo;
using DORDARIO_UI_Kit;

namespace EvtaBex
{
    /// <summary>
    /// WatchView(RENLELOR)
    /// </summary>
    internal class WatchViewQXMJ5 : WatchView
    {
        #region Support Methods
        /// <summary>
        /// Width and height pass MY_WIDTH and MY_HEIGHT through unchanged. The 270 by 420 size of
        /// the body background image is set on mParts_Body_Bg, not here.
        /// </summary>
        internal override double BODY_WIDTH { get { return MY_WIDTH; } }

        /// <summary>
        /// Same pass-through as BODY_WIDTH, for the height.
        /// </summary>
        internal override double BODY_HEIGHT { get { return MY_HEIGHT; } }

        /// <summary>
        /// The nine hand types that every hand set built below holds an image for: home time
        /// second, minute, 12h and 24h, world time minute, 12h and 24h, the date wheel and the
        /// function hand.
        /// </summary>
        protected override List<HandType> HandTypes()
        {
            // Returns the same static list on every call and for every instance, so a caller that
            // changes the list changes it for all views of this model.
            return mHandTypes;
        }

        /// <summary>
        /// The seven hands used for the flash effect: the same list as HandTypes without Datewheel
        /// and Function1.
        /// </summary>
        protected override List<SyraZo.HandType> FlashHandTypes()
        {
            // Also one shared static list; any change to it is seen by every instance.
            return mFlashHandTypes;
        }

        /// <summary>
        /// Equals the 180 size that WPartsQXMJ5 gives to PartsCate.Face parts, so the flash area
        /// matches the face.
        /// </summary>
        protected override double FlashGlassSize()
        {
            // Fixed for this model; it does not depend on the mode or the current hand angles.
            return 180;
        }

        #region Get Angle

        /// <summary>
        /// 日付に対する日付車の針の角度を算出する
        /// </summary>
        /// <returns>針の角度。</returns>
        /// <param name="aDay">日付。</param>
        internal override double GetDateWheelAngle(int aDay)
        {
            // Each day moves one step of 360/31 ≈ 11.613 degrees from FIRST_ANGLE, which is 0. Day
            // 1 gives 0, day 5 gives 4 × 11.613 ≈ 46.45 and day 31 gives ≈ 348.39. The input is
            // not clamped: day 0 gives −11.613 and day 32 gives 360.
            return DayWheelAngles.FIRST_ANGLE
                 + DayWheelAngles.SCALE_ANGLE * (aDay - 1);
        }

        /// <summary>
        /// 曜日に対する曜日針の角度を算出する
        /// </summary>
        /// <returns>曜日針の角度。</returns>
        /// <param name="aDayOfWeek">曜日。</param>
        internal override double GetCalendarAngle(DayOfWeek aDayOfWeek)
        {
            // Sunday is 0 in System.DayOfWeek, so Sunday lands on SUN_ANGLE (252) and each later
            // day adds WEEK_SCALE (18). Monday gives 270 and Saturday gives 252 + 6 × 18 = 360.
            // Subtracting DayOfWeek.Sunday is a no-op numerically, but it fixes Sunday as the
            // origin.
            return FuncHandAngles.SUN_ANGLE
                 + FuncHandAngles.WEEK_SCALE * ((int)aDayOfWeek - (int)DayOfWeek.Sunday);
        }

        #endregion

        /// <summary>
        /// 針との相関関係を考えて、文字盤の模様をフェードイン・フェードアウトする
        /// </summary>
        /// <param name="aProgress">進捗率。0-1</param>
        internal override void FadeCasioMenuMode4SwapCity(double aProgress)
        {
            // 02_11:都市交換ではワールドタイム針の切り替えにあわせて時字盤の色合いを変化させる
            if (mCurrentWatchDisplayMode == WatchMode.CasioMenu_WorldTimeTop)
            {
                // H->w
                mWatchBody.Opacity = 0.4 - 0.15 * aProgress;
            }
        }

        #endregion

        #region Change Display Mode

        /// <summary>
        /// 針合わせモード中の表示場所切り替え
        /// </summary>
        /// <param name="aWatchMode"></param>
        internal override void ChangeAdjustHandMode(WatchMode aWatchMode)
        {
            // Runs only while the view as a whole is in AdjustHand mode. Otherwise the call is
            // ignored and the display mode stays as it was.
            if (mCurrentWatchMode != WatchMode.AdjustHand) { return; }

            // The display mode is stored before the lookup and the visibility update. Both read
            // it, and so does FadeCasioMenuMode4SwapCity.
            mCurrentWatchDisplayMode = aWatchMode;
            // The hand images asked for here belong to the new display mode.
            // InitWatch_forAdjustHand registers a separate image set for each AdjustHand_Select
            // and AdjustHand_Execute_* mode, so each case below turns only that mode's copies.
            var watch = GetHandMap(mCurrentWatchDisplayMode);

            // 機能優先度：機能情報＞ホームタイム＞その他
            var angleBase = new HandAngles(HandAngles.HWType.HomeTime);
            // The world time hands are set from an AdjustHand angle set rather than WorldTime. The
            // home time hands are set from the HomeTime set created just above.
            var angleAdjust = new HandAngles(HandAngles.HWType.AdjustHand);

            // 機能優先度：機能情報＞ホームタイム＞その他
            switch (mCurrentWatchDisplayMode)
            {
                // Hand1 sets home time, world time and the date wheel (day 5, ≈ 46.45°). The
                // function hand keeps whatever angle it already had.
                case WatchMode.AdjustHand_Execute_Hand1:
                    AdjustHandAnglesHomeTime(watch, angleBase);
                    AdjustHandAnglesWorldTime(watch, angleAdjust);
                    ChangeImageAngle(watch, HandType.Datewheel, GetDateWheelAngle(5));
                    break;
                // The Hand2_3_4_6 case leaves the home time hands unset. It puts the function hand
                // on SUN_ANGLE (252°) and the date wheel on day 5.
                case WatchMode.AdjustHand_Execute_Hand2_3_4_6:
                    AdjustHandAnglesWorldTime(watch, angleAdjust);
                    ChangeImageAngle(watch, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    ChangeImageAngle(watch, HandType.Datewheel, GetDateWheelAngle(5));
                    break;
                // Hand5 sets everything except the date wheel. That is the mode whose date wheel
                // table entry is the blue variant.
                case WatchMode.AdjustHand_Execute_Hand5:
                    AdjustHandAnglesHomeTime(watch, angleBase);
                    AdjustHandAnglesWorldTime(watch, angleAdjust);
                    ChangeImageAngle(watch, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    break;
                // Hand7_8_9 leaves the world time hands unset. This is the mode where the world
                // time window and world time hands use their blue and white variants.
                case WatchMode.AdjustHand_Execute_Hand7_8_9:
                    AdjustHandAnglesHomeTime(watch, angleBase);
                    ChangeImageAngle(watch, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    ChangeImageAngle(watch, HandType.Datewheel, GetDateWheelAngle(5));
                    break;
                // Any other mode, including AdjustHand_Select, gets every hand placed: both time
                // groups, the function hand at 252° and the date wheel at day 5.
                default:
                    AdjustHandAnglesHomeTime(watch, angleBase);
                    AdjustHandAnglesWorldTime(watch, angleAdjust);
                    ChangeImageAngle(watch, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    ChangeImageAngle(watch, HandType.Datewheel, GetDateWheelAngle(5));
                    break;
            }

            // Visibility is switched for the new mode only after the angles are set, so the shown
            // images already have their final angles.
            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }

        /// <summary>
        /// ガイドカテゴリの機能選択モード(スワイプ遷移しない)
        /// </summary>
        /// <param name="aWatchMode"></param>
        internal override void ChangeGuideCategory(WatchMode aWatchMode)
        {
            // Same guard pattern as ChangeAdjustHandMode. It acts only while the overall mode is
            // GuideCategory.
            if (mCurrentWatchMode != WatchMode.GuideCategory) { return; }

            // InitWatch_forGuideCategory registers hand sets only for GuideCate_WorldTime and
            // GuideCate_StopWatch. Those are the two display modes the switch below handles.
            mCurrentWatchDisplayMode = aWatchMode;
            var watch = GetHandMap(mCurrentWatchDisplayMode);

            // 機能優先度：機能情報＞ホームタイム＞その他
            AdjustHandAnglesHomeTime(watch, new HandAngles(HandAngles.HWType.HomeTime));
            // Home time and the date wheel are set for every display mode before the switch. For
            // any mode other than the two cases, they are the only hands that change.
            ChangeImageAngle(watch, HandType.Datewheel, GetDateWheelAngle(5));

            switch (mCurrentWatchDisplayMode)
            {
                // The world time guide puts the function hand on Sunday (252°) and shows world
                // time from the WorldTime angle set.
                case WatchMode.GuideCate_WorldTime:
                    ChangeImageAngle(watch, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    AdjustHandAnglesWorldTime(watch, new HandAngles(HandAngles.HWType.WorldTime));
                    break;
                // The stopwatch guide puts the function hand on STW_ANGLE, 360/60 × 24 = 144°. It
                // feeds the world time hands from the StopWatch angle set and sets the home time
                // second hand to 0. This mode's map holds its own second hand image, so the world
                // time guide's second hand is not moved.
                case WatchMode.GuideCate_StopWatch:
                    ChangeImageAngle(watch, HandType.Function1, FuncHandAngles.STW_ANGLE);
                    AdjustHandAnglesWorldTime(watch, new HandAngles(HandAngles.HWType.StopWatch));
                    ChangeImageAngle(watch, HandType.HomeTimeSecond, 0);
                    break;
            }

            // As in ChangeAdjustHandMode, visibility follows the angle changes.
            ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
        }

        #endregion

        #region Assemble Watch

        #region Simple Layer
        // Foundation layer

        #region Face

        // 日付車
        private readonly Dictionary<WatchMode, wParts> mFace_DateWheel
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Select,          mParts_Face_DateWheel_Blue },
            { WatchMode.AdjustHand_Execute_Hand5,   mParts_Face_DateWheel_Blue },
            { WatchMode.Default,                    mParts_Face_DateWheel },
        };

        // モジバン
        private readonly Dictionary<WatchMode, List<wParts>> mFace_MojibanLayer
            = new Dictionary<WatchMode, List<wParts>>
        {
            {
                WatchMode.AdjustHand,
                new List<wParts>
                {
                    mParts_Face_Mojiban_Black,
                    mParts_Face_Mojiban_Half
                }
            },
            {
                WatchMode.Default,
                new List<wParts> { mParts_Face_Mojiban }
            }
        };

        // ホームタイム24h 窓
        private readonly Dictionary<WatchMode, wParts> mFace_24hBaseLayer
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Face_HomeTimeHour24_Blue },
            { WatchMode.GuideCate_WorldTime,            mParts_Face_HomeTimeHour24_Blue},
            { WatchMode.Default,                        mParts_Face_HomeTimeHour24 },
        };

        // 機能窓
        private readonly Dictionary<WatchMode, wParts> mFace_FuncBaseLayer
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Execute_Hand1, mParts_Face_FuncBase_Blue },
            { WatchMode.GuideCate_WorldTime,      mParts_Face_FuncBase_Guide },
            { WatchMode.GuideCate_StopWatch,      mParts_Face_FuncBase_Blue },
            { WatchMode.Default,                  mParts_Face_FuncBase },
        };

        // ワールドタイム窓
        private readonly Dictionary<WatchMode, wParts> mFace_WTBaseLayer
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.CasioMenu_WorldTimeTop,         mParts_Face_WTBase_Blue },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,   mParts_Face_WTBase_Blue },
            { WatchMode.GuideCategory,                  mParts_Face_WTBase_Blue },
            { WatchMode.Default,                        mParts_Face_WTBase },
        };

        #endregion

        #region Hand

        // ワールドタイム白針24時間
        private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour24
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Select,               mParts_Hand_WorldTimeHour24_White },
            { WatchMode.AdjustHand_Execute_Hand1,        mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6,  mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand5,        mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,    mParts_Hand_WorldTimeHour24_White },
            { WatchMode.GuideCategory,                   mParts_Hand_WorldTimeHour24_White },
            { WatchMode.GuideDetail_Connect,             mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.GuideDetail_TimeRecept,          mParts_Hand_WorldTimeHour24_Half },
            { WatchMode.Default,                         mParts_Hand_WorldTimeHour24 },
        };

        // ワールドタイム時針
        private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour12
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Select,               mParts_Hand_WorldTimeHour12_White },
            { WatchMode.AdjustHand_Execute_Hand1,        mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6,  mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand5,        mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,    mParts_Hand_WorldTimeHour12_White },
            { WatchMode.GuideCategory,                   mParts_Hand_WorldTimeHour12_White },
            { WatchMode.GuideDetail_Connect,             mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.GuideDetail_TimeRecept,          mParts_Hand_WorldTimeHour12_Half },
            { WatchMode.Default,                         mParts_Hand_WorldTimeHour12 },
        };

        // ワールドタイム分針
        private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeMinute
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Select,               mParts_Hand_WorldTimeMinute_White },
            { WatchMode.AdjustHand_Execute_Hand1,        mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6,  mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand5,        mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,    mParts_Hand_WorldTimeMinute_White },
            { WatchMode.GuideCategory,                   mParts_Hand_WorldTimeMinute_White },
            { WatchMode.GuideDetail_Connect,             mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.GuideDetail_TimeRecept,          mParts_Hand_WorldTimeMinute_Half },
            { WatchMode.Default,                         mParts_Hand_WorldTimeMinute },
        };

        // ホームタイム 24時間針
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour24
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Select,               mParts_Hand_HomeTimeHour24_White },
            { WatchMode.AdjustHand_Execute_Hand1,        mParts_Hand_HomeTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6,  mParts_Hand_HomeTimeHour24_White },
            { WatchMode.AdjustHand_Execute_Hand5,        mParts_Hand_HomeTimeHour24_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,    mParts_Hand_HomeTimeHour24_Half },
            { WatchMode.GuideCate_WorldTime,             mParts_Hand_HomeTimeHour24_White},
            { WatchMode.GuideCate_StopWatch,             mParts_Hand_HomeTimeHour24_Half},
            { WatchMode.GuideDetail_TimeRecept,          mParts_Hand_HomeTimeHour24_Half },
            { WatchMode.GuideDetail_Connect,             mParts_Hand_HomeTimeHour24_Half },
            { WatchMode.Default,                         mParts_Hand_HomeTimeHour24 },
        };

        // 機能針
        private readonly Dictionary<WatchMode, wParts> mHand_Function
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Select,               mParts_Hand_FuncHand_White },
            { WatchMode.AdjustHand_Execute_Hand1,        mParts_Hand_FuncHand_White },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6,  mParts_Hand_FuncHand_Half },
            { WatchMode.AdjustHand_Execute_Hand5,        mParts_Hand_FuncHand_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,    mParts_Hand_FuncHand_Half },
            { WatchMode.GuideCategory,                   mParts_Hand_FuncHand_White },
            { WatchMode.GuideDetail_Connect,             mParts_Hand_FuncHand_Half },
            { WatchMode.GuideDetail_TimeRecept,          mParts_Hand_FuncHand_Half },
            { WatchMode.Default,                         mParts_Hand_FuncHand },
        };
        #endregion
        // Secondary layer

        #region Face
        // フンジ・ジガン
        private readonly Dictionary<WatchMode, wParts> mFace_HourMinuteGaugeLayer
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Face_Funji_White },
            { WatchMode.Default,                        mParts_Face_Funji },
        };

        // トキジ
        private readonly Dictionary<WatchMode, wParts> mFace_TokijiLayer
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.AdjustHand_Select,              mParts_Face_Tokiji_Half},
            { WatchMode.AdjustHand_Execute_Hand1,       mParts_Face_Tokiji_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Face_Tokiji_White },
            { WatchMode.AdjustHand_Execute_Hand5,       mParts_Face_Tokiji_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,   mParts_Face_Tokiji_Half },
            { WatchMode.GuideCategory,                  mParts_Face_Tokiji_Half},
            { WatchMode.GuideDetail_Connect,            mParts_Face_Tokiji_Half },
            { WatchMode.GuideDetail_TimeRecept,         mParts_Face_Tokiji_Half },
            { WatchMode.Default,                        mParts_Face_Tokiji },
        };
        #endregion
        #region Hand

        // ホームタイム秒針
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeSecond
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.CasioMenu,                      mParts_Hand_HomeTimeSecond_White},
            { WatchMode.AdjustHand_Select,              mParts_Hand_HomeTimeSecond_White},
            { WatchMode.AdjustHand_Execute_Hand1,       mParts_Hand_HomeTimeSecond_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_HomeTimeSecond_White},
            { WatchMode.AdjustHand_Execute_Hand5,       mParts_Hand_HomeTimeSecond_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,   mParts_Hand_HomeTimeSecond_Half },
            { WatchMode.GuideCate_WorldTime,            mParts_Hand_HomeTimeSecond_Half},
            { WatchMode.GuideCate_StopWatch,            mParts_Hand_HomeTimeSecond_White},
            { WatchMode.GuideDetail_TimeRecept,         mParts_Hand_HomeTimeSecond_Half },
            { WatchMode.GuideDetail_Connect,            mParts_Hand_HomeTimeSecond_White},
            { WatchMode.BtOnGuidance,                   mParts_Hand_HomeTimeSecond_White},
            { WatchMode.Default,                        mParts_Hand_HomeTimeSecond },
        };

        // ホームタイム分針
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeMinute
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.CasioMenu,                      mParts_Hand_HomeTimeMinute_White},
            { WatchMode.AdjustHand_Select,              mParts_Hand_HomeTimeMinute_White},
            { WatchMode.AdjustHand_Execute_Hand1,       mParts_Hand_HomeTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_HomeTimeMinute_White},
            { WatchMode.AdjustHand_Execute_Hand5,       mParts_Hand_HomeTimeMinute_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,   mParts_Hand_HomeTimeMinute_Half },
            { WatchMode.GuideCategory,                  mParts_Hand_HomeTimeMinute_Half},
            { WatchMode.GuideDetail_TimeRecept,         mParts_Hand_HomeTimeMinute_Half },
            { WatchMode.GuideDetail_Connect,            mParts_Hand_HomeTimeMinute_Half },
            { WatchMode.BtOnGuidance,                   mParts_Hand_HomeTimeMinute_White},
            { WatchMode.Default,                        mParts_Hand_HomeTimeMinute },
        };

        // ホームタイム時針
        private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour12
            = new Dictionary<WatchMode, wParts>
        {
            { WatchMode.CasioMenu,                      mParts_Hand_HomeTimeHour12_White},
            { WatchMode.AdjustHand_Select,              mParts_Hand_HomeTimeHour12_White},
            { WatchMode.AdjustHand_Execute_Hand1,       mParts_Hand_HomeTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_HomeTimeHour12_White},
            { WatchMode.AdjustHand_Execute_Hand5,       mParts_Hand_HomeTimeHour12_Half },
            { WatchMode.AdjustHand_Execute_Hand7_8_9,   mParts_Hand_HomeTimeHour12_Half },
            { WatchMode.GuideCategory,                  mParts_Hand_HomeTimeHour12_Half},
            { WatchMode.GuideDetail_TimeRecept,         mParts_Hand_HomeTimeHour12_Half },
            { WatchMode.GuideDetail_Connect,            mParts_Hand_HomeTimeHour12_Half },
            { WatchMode.BtOnGuidance,                   mParts_Hand_HomeTimeHour12_White},
            { WatchMode.Default,                        mParts_Hand_HomeTimeHour12 },
        };
        #endregion
        #endregion

        #region Flash Layer

        // エフェクト
        private readonly Dictionary<WatchMode, List<wParts>> mFace_EffectLayer
            = new Dictionary<WatchMode, List<wParts>>()
        {
            {
                WatchMode.CasioMenu_GuideTop_Preconnect,
                new List<wParts>{ mParts_Face_GuideConnection }
            },
            {
                WatchMode.BtOnGuidance,
                new List<wParts>{ mParts_Face_GuideConnection }
            },
            {
                WatchMode.GuideDetail_Connect,
                new List<wParts>
                {
                    mParts_Hand_HomeTimeSecond_Connection,
                    mParts_Face_GuideConnection,
                    mParts_Face_GuideGradation
                }
            },
        };

        #endregion

        #region Body Layer

        // ボディ(ボタン)
        private readonly Dictionary<WatchMode, List<wParts>> mBody_Buttons
            = new Dictionary<WatchMode, List<wParts>>()
        {
            {
                WatchMode.GuideCategory,
                new List<wParts>
                {
                    mParts_Body_Button1,
                    mParts_Body_Button3,
                    mParts_Body_Button4,
                }
            },
            {
                WatchMode.GuideDetail_TimeRecept,
                new List<wParts> { mParts_Body_Button1 }
            },
            {
                WatchMode.Default,
                new List<wParts> { mParts_Body_Button3 }
            },
        };

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="aWatchMode"></param>
        public WatchViewQXMJ5(WatchMode aWatchMode)
        {
            // Add Watch Resource
            mPartsResources = new Dictionary<PartsId, string>();
            // mPartsResources is created just before this call, and InitWatchModelResources uses
            // Dictionary.Add. Running it a second time against the same map would throw on the
            // first repeated PartsId.
            InitWatchModelResources();

            // Modes in the first group are sub-modes that only the multi-mode builders create.
            // Constructing with one of them fills the resource map and nothing else. No images are
            // built, mCurrentWatchMode is not assigned here and mModeChangeHandSetMap is not
            // created here.
            switch (aWatchMode)
            {
                // ホームタイム画像(切替アニメーションを生成しない)
                case WatchMode.CasioMenu_GuideTop_Preconnect:
                // Hand2_3_4_7, Hand6_8_9 and Hand10 are listed with the other sub-modes, but none
                // of the part tables in this class has a key for them.
                case WatchMode.CasioMenu_GuideTop_Postconnect:
                case WatchMode.CasioMenu_StatusTop:
                case WatchMode.CasioMenu_WorldTimeTop:
                case WatchMode.AdjustHand_Select:
                case WatchMode.AdjustHand_Execute_Hand1:
                case WatchMode.AdjustHand_Execute_Hand2_3_4_6:
                case WatchMode.AdjustHand_Execute_Hand2_3_4_7:
                case WatchMode.AdjustHand_Execute_Hand5:
                case WatchMode.AdjustHand_Execute_Hand6_8_9:
                case WatchMode.AdjustHand_Execute_Hand7_8_9:
                case WatchMode.AdjustHand_Execute_Hand10:
                case WatchMode.GuideCate_WorldTime:
                case WatchMode.GuideCate_StopWatch:
                    // Falling out of the switch here also skips
                    // AddChildrenRelativeWatchBodyForFlashLayer.
                    break;

                // 初期状態
                default:
                    // Only the default branch records the overall mode. ChangeAdjustHandMode and
                    // ChangeGuideCategory test this value, so they act only on a view built with
                    // AdjustHand or GuideCategory.
                    mCurrentWatchMode = aWatchMode;
                    // Every builder Adds its mode keys to this new map. A key may be added only
                    // once, because Dictionary.Add throws on duplicates.
                    mModeChangeHandSetMap
                        = new Dictionary<WatchMode, Dictionary<SyraZo.HandType, DORDARIO_UI_Kit.DordarioImage>>();

                    #region 各針画像設定
                    // Parts are set up for the start mode before any image is created from them
                    // below.
                    InitWatchParts(mCurrentWatchMode);
                    #endregion

                    // ボディ
                    mWatchBody = new DordarioImage()
                    {
                        Source = GetImageSource(mParts_Body_Bg),
                        Opacity = mParts_Body_Bg.Opacity,
                    };

                    // The body image is created with mParts_Body_Bg's opacity of 0.4, the same
                    // starting value FadeCasioMenuMode4SwapCity uses at progress 0. It is attached
                    // first, so the face layers that follow are added after it.
                    AddChildrenOrigin(mParts_Body_Bg, mWatchBody);

                    // 共通(一番下の階層)
                    CreateParts_simple(mParts_Face_BaseLayer);

                    // The face base layer is already in place. This switch picks the builder for
                    // the next layers: three builders each cover a family of sub-modes, and every
                    // other mode gets the single-mode InitWatch.
                    switch (aWatchMode)
                    {
                        case WatchMode.CasioMenu:
                            // Builds the images for the four CasioMenu_*Top sub-modes at once.
                            InitWatch_forCasioMenu();
                            break;

                        case WatchMode.AdjustHand:
                            // Builds the five AdjustHand_Select and AdjustHand_Execute_* image
                            // sets at once.
                            InitWatch_forAdjustHand();
                            break;

                        case WatchMode.GuideCategory:
                            // Builds the two GuideCate_* image sets at once.
                            InitWatch_forGuideCategory();
                            break;

                        // Any other mode, such as GuideDetail_Connect or BtOnGuidance, gets
                        // exactly one hand set, keyed by that mode.
                        default:
                            // 各モード専用
                            InitWatch(aWatchMode);
                            // The flash layer step below runs for every mode that reached the
                            // default branch, whichever builder ran.
                            break;
                    }

                    // 4.光の演出レイヤー
                    AddChildrenRelativeWatchBodyForFlashLayer();

                    // Ends the default branch. The flash layer has been attached last, after all
                    // face, hand and button images.
                    break;
            }
        }

        /// <summary>
        /// 時計本体(ふち)単位の画像設定を再構成する。
        /// </summary>
        /// <param name="aWatchMode">モード。</param>
        protected override void InitWatch(WatchMode aWatchMode)
        {
            // 画面モードを記録
            mCurrentWatchDisplayMode = aWatchMode;

            // 日付車
            var imgFace_DateWheel = CreateParts(aWatchMode, mFace_DateWheel);

            // モジバン(白文字化があるため 通常モードと切替アニメーションモードで別に作成)
            CreatePartsFromList(aWatchMode, mFace_MojibanLayer);

            // ホームタイム24h 窓
            CreateParts(aWatchMode, mFace_24hBaseLayer);

            // 機能窓
            CreateParts(aWatchMode, mFace_FuncBaseLayer);

            // ワールドタイム窓
            CreateParts(aWatchMode, mFace_WTBaseLayer);

            // ワールドタイム白針24時間
            var imgHand_WorldTimeHour24 = CreateParts(aWatchMode, mHand_WorldTimeHour24);

            // ワールドタイム時針
            var imgHand_WorldTimeHour12 = CreateParts(aWatchMode, mHand_WorldTimeHour12);

            // ワールドタイム分針
            var imgHand_WorldTimeMinute = CreateParts(aWatchMode, mHand_WorldTimeMinute);

            // ホームタイム 24時間針
            var imgHand_HomeTimeHour24 = CreateParts(aWatchMode, mHand_HomeTimeHour24);

            // 機能針
            var imgHand_Function = CreateParts(aWatchMode, mHand_Function);

            // フンジ・ジガン
            CreateParts(aWatchMode, mFace_HourMinuteGaugeLayer);

            // トキジ
            CreateParts(aWatchMode, mFace_TokijiLayer);

            // ホームタイム時針
            var imgHand_HomeTimeHour12 = CreateParts(aWatchMode, mHand_HomeTimeHour12);

            // ホームタイム分針
            var imgHand_HomeTimeMinute = CreateParts(aWatchMode, mHand_HomeTimeMinute);

            // ホームタイム秒針
            var imgHand_HomeTimeSecond = CreateParts(aWatchMode, mHand_HomeTimeSecond);

            #region 連携登録

            // エフェクト
            CreatePartsFromList(aWatchMode, mFace_EffectLayer);

            // ボディ
            CreatePartsFromList(aWatchMode, mBody_Buttons);

            // 連携登録
            var HandSet = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24 },
                { HandType.Function1, imgHand_Function },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond },
            };

            // All nine hand types are registered under the one mode passed in. Calling InitWatch
            // again with the same mode against this map would throw from Dictionary.Add. The parts
            // above are created in the same order that the three multi-mode builders use.
            mModeChangeHandSetMap.Add(aWatchMode, HandSet);

            #endregion

            // Only the two guide detail modes get fixed angles at build time. Every other mode
            // keeps its images at whatever rotation they were created with until something else
            // turns them.
            switch (aWatchMode)
            {
                // TimeRecept places home and world time hands from their angle sets and the
                // function hand on Sunday (252°). It puts the date wheel on day 5 (≈ 46.45°) and
                // the second hand on CONNECT_ANGLE, 360/60 × 12 = 72°.
                case WatchMode.GuideDetail_TimeRecept:
                    AdjustHandAnglesHomeTime(HandSet, new HandAngles(HandAngles.HWType.HomeTime));
                    AdjustHandAnglesWorldTime(HandSet, new HandAngles(HandAngles.HWType.WorldTime));
                    ChangeImageAngle(HandSet, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    ChangeImageAngle(HandSet, HandType.Datewheel, GetDateWheelAngle(5));
                    ChangeImageAngle(HandSet, HandType.HomeTimeSecond, HomeTimeSecondAngles.CONNECT_ANGLE);
                    break;
                // Connect does the same as TimeRecept. Its effect layer also adds a second hand
                // image, mParts_Hand_HomeTimeSecond_Connection, pre-rotated to GUIDE_ANGLE (18°),
                // on top of the main second hand at 72°.
                case WatchMode.GuideDetail_Connect:
                    AdjustHandAnglesHomeTime(HandSet, new HandAngles(HandAngles.HWType.HomeTime));
                    AdjustHandAnglesWorldTime(HandSet, new HandAngles(HandAngles.HWType.WorldTime));
                    ChangeImageAngle(HandSet, HandType.Function1, FuncHandAngles.SUN_ANGLE);
                    ChangeImageAngle(HandSet, HandType.Datewheel, GetDateWheelAngle(5));
                    ChangeImageAngle(HandSet, HandType.HomeTimeSecond, HomeTimeSecondAngles.CONNECT_ANGLE);
                    break;
            }
        }

        /// <summary>
        /// Builds one shared image set for the four CasioMenu_*Top sub-modes. Only the world time
        /// window, the effect layer and the button images are made per sub-mode through
        /// CreatePartsAndSetModChgLst. mModeChangeImageListMap is replaced with a new map first, so
        /// lists from an earlier build are dropped. mModeChangeHandSetMap is not created here, so
        /// the constructor's default branch must have created it before this runs.
        /// </summary>
        protected override void InitWatch_forCasioMenu()
        {
            // 致命的な原因を限定するため、創作と分離しておく。
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // 共通(二番目の階層)
            /* 
             * ModeChangeImageListに該当する場合は 
             * ExecuteModeChangeAnimationにおいてOpacityを操作する、下、3行とも
            */

            // 日付車
            var imgFace_DateWheel = CreateParts(WatchMode.CasioMenu, mFace_DateWheel);
            // モジバン(白文字化があるため 通常モードと切替アニメーションモードで別に作成)
            CreatePartsFromList(WatchMode.CasioMenu, mFace_MojibanLayer);
            // ホームタイム24h 窓
            CreateParts(WatchMode.CasioMenu, mFace_24hBaseLayer);
            // 機能窓
            CreateParts(WatchMode.CasioMenu, mFace_FuncBaseLayer);

            // ワールドタイム窓
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_WTBaseLayer);
            // One world time window image is created per sub-mode. In mFace_WTBaseLayer only
            // CasioMenu_WorldTimeTop has its own key, the blue window; the other three sub-modes
            // have no entry of their own.
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_WTBaseLayer);
            // Status top is built the same way, from the same window table.
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mFace_WTBaseLayer);
            // World time top is the one sub-mode whose window is blue. FadeCasioMenuMode4SwapCity
            // also acts only in this display mode.
            CreatePartsAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mFace_WTBaseLayer);

            // 針(ワールドタイム、ホームタイム)
            var imgHand_WorldTimeHour24 = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeHour24);
            // These hand images are looked up with the CasioMenu key. Among the hand tables, only
            // the three home time hand tables (hour, minute and second) have a CasioMenu entry,
            // all white. The world time and function tables have none.
            var imgHand_WorldTimeHour12 = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeHour12);
            // Same CasioMenu lookup for the world time minute hand, which has no CasioMenu entry
            // of its own.
            var imgHand_WorldTimeMinute = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeMinute);
            // The home time 24h table has no CasioMenu key either.
            var imgHand_HomeTimeHour24 = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour24);
            // The function hand table likewise has no CasioMenu key.
            var imgHand_Function = CreateParts(WatchMode.CasioMenu, mHand_Function);

            // フンジ・ジガン
            CreateParts(WatchMode.CasioMenu, mFace_HourMinuteGaugeLayer);
            // トキジ
            CreateParts(WatchMode.CasioMenu, mFace_TokijiLayer);

            // 時分秒
            var imgHand_HomeTimeHour12 = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour12);
            // White variant: mHand_HomeTimeMinute maps CasioMenu to
            // mParts_Hand_HomeTimeMinute_White.
            var imgHand_HomeTimeMinute = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeMinute);
            // White variant too. This is the last hand image created, so it is the one added after
            // every other hand.
            var imgHand_HomeTimeSecond = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeSecond);

            // 演出
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_EffectLayer);

            // ボディ(ボタン画像)
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mBody_Buttons);
            // Buttons are made for the two guide top sub-modes only. mBody_Buttons has no key for
            // either of them; its keys are GuideCategory, GuideDetail_TimeRecept and Default.
            CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mBody_Buttons);

            var HandSet = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute },
                { HandType.Function1, imgHand_Function },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24 },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond },
            };
            // One dictionary object is stored under all four keys. Turning a hand through any
            // CasioMenu_*Top mode moves the same image seen by the other three.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Preconnect, HandSet);
            // Same shared set for Postconnect.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Postconnect, HandSet);
            // Same shared set for StatusTop.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_StatusTop, HandSet);
            // Same shared set for WorldTimeTop, the last of the four keys added.
            mModeChangeHandSetMap.Add(WatchMode.CasioMenu_WorldTimeTop, HandSet);
        }

        /// <summary>
        /// Builds a complete, separate copy of every hand and most face layers for each of five
        /// adjust modes, registering them with CreatePartsAndSetModChgLst. Only the dial layer
        /// (mojiban) is shared. Like the CasioMenu builder, it starts from a new
        /// mModeChangeImageListMap and relies on the constructor having created
        /// mModeChangeHandSetMap.
        /// </summary>
        protected override void InitWatch_forAdjustHand()
        {
            // 致命的な原因を限定するため、創作と分離しておく。
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // 共通(二番目の階層) AdjustHand中
            var imgFace_DateWheel_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_DateWheel);
            // Date wheel per sub-mode: mFace_DateWheel gives the blue wheel to AdjustHand_Select
            // and Hand5. The other three adjust keys have no entry of their own.
            var imgFace_DateWheel_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_DateWheel);
            // Same date wheel lookup for the Hand2_3_4_6 set.
            var imgFace_DateWheel_2t4 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mFace_DateWheel);
            // Hand5 is one of the two adjust keys with the blue date wheel.
            var imgFace_DateWheel_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_DateWheel);
            // Hand7_8_9 has no date wheel entry of its own.
            var imgFace_DateWheel_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mFace_DateWheel);

            // 共通(二番目の階層) AdjustHand中であれば
            CreatePartsFromList(WatchMode.AdjustHand, mFace_MojibanLayer);

            // 24h window per sub-mode: only Hand2_3_4_6 has its own entry in mFace_24hBaseLayer,
            // the blue window. These images are stored only through CreatePartsAndSetModChgLst's
            // list; the return value is not kept.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_24hBaseLayer);
            // Hand1's 24h window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_24hBaseLayer);
            // Hand2_3_4_6 is the adjust mode that gets the blue 24h window.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mFace_24hBaseLayer);
            // Hand5's 24h window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_24hBaseLayer);
            // Hand7_8_9's 24h window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mFace_24hBaseLayer);

            // Function window per sub-mode: only Hand1 has its own entry in mFace_FuncBaseLayer,
            // the blue window.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_FuncBaseLayer);
            // Hand1 is the adjust mode that gets the blue function window.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_FuncBaseLayer);
            // Hand2_3_4_6's function window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mFace_FuncBaseLayer);
            // Hand5's function window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_FuncBaseLayer);
            // Hand7_8_9's function window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mFace_FuncBaseLayer);

            // World time window per sub-mode: only Hand7_8_9 has its own entry in
            // mFace_WTBaseLayer, the blue window.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_WTBaseLayer);
            // Hand1's world time window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_WTBaseLayer);
            // Hand2_3_4_6's world time window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mFace_WTBaseLayer);
            // Hand5's world time window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_WTBaseLayer);
            // Hand7_8_9 is the adjust mode that gets the blue world time window.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mFace_WTBaseLayer);

            // ワールドタイム白針24時間
            var imgHand_WorldTimeHour24_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeHour24);
            // World time 24h hand: white for Select and Hand7_8_9, half opacity (0.5) for Hand1,
            // Hand2_3_4_6 and Hand5. The returned images feed the five hand sets below.
            var imgHand_WorldTimeHour24_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_WorldTimeHour24);
            // Half-opacity 24h hand for Hand2_3_4_6.
            var imgHand_WorldTimeHour24_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_WorldTimeHour24);
            // Half-opacity 24h hand for Hand5.
            var imgHand_WorldTimeHour24_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_WorldTimeHour24);
            // White 24h hand for Hand7_8_9.
            var imgHand_WorldTimeHour24_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_WorldTimeHour24);

            // ワールドタイム時針
            var imgHand_WorldTimeHour12_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeHour12);
            // World time hour hand follows the same pattern as the 24h hand: half opacity for
            // Hand1, Hand2_3_4_6 and Hand5, white otherwise.
            var imgHand_WorldTimeHour12_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_WorldTimeHour12);
            // Half-opacity hour hand for Hand2_3_4_6.
            var imgHand_WorldTimeHour12_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_WorldTimeHour12);
            // Half-opacity hour hand for Hand5.
            var imgHand_WorldTimeHour12_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_WorldTimeHour12);
            // White hour hand for Hand7_8_9.
            var imgHand_WorldTimeHour12_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_WorldTimeHour12);

            // ワールドタイム分針
            var imgHand_WorldTimeMinute_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_WorldTimeMinute);
            // World time minute hand: half opacity for Hand1, Hand2_3_4_6 and Hand5, white for
            // Select and Hand7_8_9.
            var imgHand_WorldTimeMinute_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_WorldTimeMinute);
            // Half-opacity minute hand for Hand2_3_4_6.
            var imgHand_WorldTimeMinute_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_WorldTimeMinute);
            // Half-opacity minute hand for Hand5.
            var imgHand_WorldTimeMinute_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_WorldTimeMinute);
            // White minute hand for Hand7_8_9.
            var imgHand_WorldTimeMinute_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_WorldTimeMinute);

            // ホームタイム 24時間針
            var imgHand_HomeTimeHour24_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeHour24);
            // Home time 24h hand: white for Select and Hand2_3_4_6, half opacity for Hand1, Hand5
            // and Hand7_8_9.
            var imgHand_HomeTimeHour24_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeHour24);
            // White 24h hand for Hand2_3_4_6.
            var imgHand_HomeTimeHour24_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_HomeTimeHour24);
            // Half-opacity 24h hand for Hand5.
            var imgHand_HomeTimeHour24_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeHour24);
            // Half-opacity 24h hand for Hand7_8_9.
            var imgHand_HomeTimeHour24_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_HomeTimeHour24);

            // 機能針
            var imgHand_Function_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_Function);
            // Function hand: white for Select and Hand1, half opacity for Hand2_3_4_6, Hand5 and
            // Hand7_8_9.
            var imgHand_Function_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_Function);
            // Half-opacity function hand for Hand2_3_4_6.
            var imgHand_Function_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_Function);
            // Half-opacity function hand for Hand5.
            var imgHand_Function_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_Function);
            // Half-opacity function hand for Hand7_8_9.
            var imgHand_Function_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_Function);

            // フンジ・ジガン
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_HourMinuteGaugeLayer);
            // Hour and minute gauge (funji): mFace_HourMinuteGaugeLayer has its own white entry
            // only for Hand2_3_4_6.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_HourMinuteGaugeLayer);
            // Hand2_3_4_6 gets the white gauge.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mFace_HourMinuteGaugeLayer);
            // Hand5's gauge has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_HourMinuteGaugeLayer);
            // Hand7_8_9's gauge has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mFace_HourMinuteGaugeLayer);

            // トキジ
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mFace_TokijiLayer);
            // Hour markers (tokiji): white for Hand2_3_4_6 and half opacity for every other adjust
            // mode, including Select.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mFace_TokijiLayer);
            // White hour markers for Hand2_3_4_6.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mFace_TokijiLayer);
            // Half-opacity hour markers for Hand5.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mFace_TokijiLayer);
            // Half-opacity hour markers for Hand7_8_9.
            CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mFace_TokijiLayer);

            // ホームタイム時針
            var imgHand_HomeTimeHour12_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeHour12);
            // Home time hour hand: white for Select and Hand2_3_4_6, half opacity for Hand1, Hand5
            // and Hand7_8_9.
            var imgHand_HomeTimeHour12_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeHour12);
            // White hour hand for Hand2_3_4_6.
            var imgHand_HomeTimeHour12_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_HomeTimeHour12);
            // Half-opacity hour hand for Hand5.
            var imgHand_HomeTimeHour12_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeHour12);
            // Half-opacity hour hand for Hand7_8_9.
            var imgHand_HomeTimeHour12_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_HomeTimeHour12);

            // ホームタイム分針
            var imgHand_HomeTimeMinute_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeMinute);
            // Home time minute hand uses the same white and half split as the hour hand.
            var imgHand_HomeTimeMinute_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeMinute);
            // White minute hand for Hand2_3_4_6.
            var imgHand_HomeTimeMinute_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_HomeTimeMinute);
            // Half-opacity minute hand for Hand5.
            var imgHand_HomeTimeMinute_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeMinute);
            // Half-opacity minute hand for Hand7_8_9.
            var imgHand_HomeTimeMinute_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_HomeTimeMinute);

            // ホームタイム秒針
            var imgHand_HomeTimeSecond_Select = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Select, mHand_HomeTimeSecond);
            // Home time second hand also uses the same split. This builder adds no effect or
            // button images.
            var imgHand_HomeTimeSecond_1 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand1, mHand_HomeTimeSecond);
            // White second hand for Hand2_3_4_6.
            var imgHand_HomeTimeSecond_2t4t6 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand2_3_4_6, mHand_HomeTimeSecond);
            // Half-opacity second hand for Hand5.
            var imgHand_HomeTimeSecond_5 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand5, mHand_HomeTimeSecond);
            // Half-opacity second hand for Hand7_8_9.
            var imgHand_HomeTimeSecond_7t9 = CreatePartsAndSetModChgLst(WatchMode.AdjustHand_Execute_Hand7_8_9, mHand_HomeTimeSecond);

            // 連携登録
            var HandSet_Select = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel_Select },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24_Select },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12_Select },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute_Select },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24_Select },
                { HandType.Function1, imgHand_Function_Select },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12_Select },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute_Select },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond_Select },
            };

            // Each hand set holds only the images created for its own sub-mode. Turning a hand in
            // one adjust mode leaves the other four copies where they were.
            var HandSet_1 = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel_1 },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24_1 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12_1 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute_1 },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24_1 },
                { HandType.Function1, imgHand_Function_1 },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12_1 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute_1 },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond_1 },
            };

            // The Hand2_3_4_6 set takes its date wheel from imgFace_DateWheel_2t4, the image
            // created for AdjustHand_Execute_Hand2_3_4_6.
            var HandSet_2t4t6 = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel_2t4 },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24_2t4t6 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12_2t4t6 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute_2t4t6 },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24_2t4t6 },
                { HandType.Function1, imgHand_Function_2t4t6 },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12_2t4t6 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute_2t4t6 },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond_2t4t6 },
            };

            // Images built for Hand5, whose date wheel is the blue variant.
            var HandSet_5 = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel_5 },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24_5 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12_5 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute_5 },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24_5 },
                { HandType.Function1, imgHand_Function_5 },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12_5 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute_5 },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond_5 },
            };

            // Images built for Hand7_8_9, whose world time window and hands use the blue and white
            // variants.
            var HandSet_7t9 = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel_7t9 },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24_7t9 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12_7t9 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute_7t9 },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24_7t9 },
                { HandType.Function1, imgHand_Function_7t9 },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12_7t9 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute_7t9 },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond_7t9 },
            };

            // Five distinct sets under five keys. ChangeAdjustHandMode fetches one of these
            // through GetHandMap whenever the display mode changes.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Select, HandSet_Select);
            // Hand1's own set.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand1, HandSet_1);
            // Hand2_3_4_6's own set.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand2_3_4_6, HandSet_2t4t6);
            // Hand5's own set.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand5, HandSet_5);
            // Hand7_8_9's own set, the last key added.
            mModeChangeHandSetMap.Add(WatchMode.AdjustHand_Execute_Hand7_8_9, HandSet_7t9);
        }

        /// <summary>
        /// Builds images for the two guide category modes. Most images are created once under the
        /// GuideCategory key and shared. The 24h window, function window, home time 24h hand and
        /// home time second hand are created separately for GuideCate_WorldTime and
        /// GuideCate_StopWatch. mModeChangeImageListMap is replaced first, and
        /// mModeChangeHandSetMap must already exist.
        /// </summary>
        protected override void InitWatch_forGuideCategory()
        {
            // 致命的な原因を限定するため、創作と分離しておく。
            mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

            // 共通(二番目の階層) GuideCategory中
            var imgFace_DateWheel = CreateParts(WatchMode.GuideCategory, mFace_DateWheel);

            // 共通(二番目の階層) GuideCategory中であれば
            CreatePartsFromList(WatchMode.GuideCategory, mFace_MojibanLayer);

            // 24h window: mFace_24hBaseLayer gives GuideCate_WorldTime the blue window and has no
            // GuideCate_StopWatch entry.
            CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mFace_24hBaseLayer);
            // The stopwatch guide's 24h window has no entry of its own.
            CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mFace_24hBaseLayer);

            // Function window: the world time guide gets mParts_Face_FuncBase_Guide (resource
            // L14_w_base_cal_guide), and the stopwatch guide gets the blue window.
            CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mFace_FuncBaseLayer);
            // Stopwatch guide function window: the blue variant.
            CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mFace_FuncBaseLayer);

            // Shared world time window: mFace_WTBaseLayer maps GuideCategory to the blue window.
            // The table keys line up with the mode each call passes, GuideCategory for shared
            // parts and GuideCate_* for per-mode ones.
            CreateParts(WatchMode.GuideCategory, mFace_WTBaseLayer);

            // ワールドタイム白針24時間
            var imgHand_WorldTimeHour24 = CreateParts(WatchMode.GuideCategory, mHand_WorldTimeHour24);

            // ワールドタイム時針
            var imgHand_WorldTimeHour12 = CreateParts(WatchMode.GuideCategory, mHand_WorldTimeHour12);

            // ワールドタイム分針
            var imgHand_WorldTimeMinute = CreateParts(WatchMode.GuideCategory, mHand_WorldTimeMinute);

            // ホームタイム 24時間針
            var imgHand_HomeTimeHour24_WT = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_HomeTimeHour24);
            // Home time 24h hand: white for the world time guide (_WT) and half opacity for the
            // stopwatch guide (_RT).
            var imgHand_HomeTimeHour24_RT = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_HomeTimeHour24);

            // 機能針
            var imgHand_Function = CreateParts(WatchMode.GuideCategory, mHand_Function);

            // フンジ・ジガン
            CreateParts(WatchMode.GuideCategory, mFace_HourMinuteGaugeLayer);

            // トキジ
            CreateParts(WatchMode.GuideCategory, mFace_TokijiLayer);

            // ホームタイム時針
            var imgHand_HomeTimeHour12 = CreateParts(WatchMode.GuideCategory, mHand_HomeTimeHour12);

            // ホームタイム分針
            var imgHand_HomeTimeMinute = CreateParts(WatchMode.GuideCategory, mHand_HomeTimeMinute);

            // ホームタイム秒針
            var imgHand_HomeTimeSecond_WT = CreatePartsAndSetModChgLst(WatchMode.GuideCate_WorldTime, mHand_HomeTimeSecond);
            // Home time second hand: half opacity for the world time guide and white for the
            // stopwatch guide. ChangeGuideCategory later sets this _RT image to 0° in stopwatch
            // mode.
            var imgHand_HomeTimeSecond_RT = CreatePartsAndSetModChgLst(WatchMode.GuideCate_StopWatch, mHand_HomeTimeSecond);

            // ボディ(ボタン画像)
            CreatePartsFromList(WatchMode.GuideCategory, mBody_Buttons);

            // 連携登録(各モードで必要なパーツ(##_WTは各画像と針のgetter))
            var HandSet_WT = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24_WT },
                { HandType.Function1, imgHand_Function },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond_WT },
            };

            // The two sets share every image except HomeTimeHour24 and HomeTimeSecond. Turning any
            // other hand in one guide mode also moves it in the other.
            var HandSet_RT = new Dictionary<HandType, DordarioImage>
            {
                { HandType.Datewheel, imgFace_DateWheel },
                { HandType.WorldTimeHour24, imgHand_WorldTimeHour24 },
                { HandType.WorldTimeHour12, imgHand_WorldTimeHour12 },
                { HandType.WorldTimeMinute, imgHand_WorldTimeMinute },
                { HandType.HomeTimeHour24, imgHand_HomeTimeHour24_RT },
                { HandType.Function1, imgHand_Function },
                { HandType.HomeTimeHour12, imgHand_HomeTimeHour12 },
                { HandType.HomeTimeMinute, imgHand_HomeTimeMinute },
                { HandType.HomeTimeSecond, imgHand_HomeTimeSecond_RT },
            };

            // World time guide's set; ChangeGuideCategory reaches it through GetHandMap.
            mModeChangeHandSetMap.Add(WatchMode.GuideCate_WorldTime, HandSet_WT);
            // Stopwatch guide's set, the last key added.
            mModeChangeHandSetMap.Add(WatchMode.GuideCate_StopWatch, HandSet_RT);
        }

        #endregion

        #region QX-MJ5 Watch Model Resources
        /// <summary>
        /// Maps every PartsId used by this model's parts to an image resource name. Each Add must
        /// use a new key; a repeated PartsId throws ArgumentException.
        /// </summary>
        protected override void InitWatchModelResources()
        {
            // Button guide images, numbered L31 down to L28. Only btns1, btns3 and btns4 have
            // matching wParts fields below.
            mPartsResources.Add(PartsId.L31_w_guide_btns1, "qx_mj5_watch_guide_btns1");
            mPartsResources.Add(PartsId.L30_w_guide_btns3, "qx_mj5_watch_guide_btns3");
            mPartsResources.Add(PartsId.L29_w_guide_btns4, "qx_mj5_watch_guide_btns4");
            mPartsResources.Add(PartsId.L28_w_guide_btnsr, "qx_mj5_watch_guide_btnsr");
            // The connect gradation and connect images back mParts_Face_GuideGradation and
            // mParts_Face_GuideConnection, used only by the effect layer table.
            mPartsResources.Add(PartsId.L27w_guide_connect_gradation, "qx_mj5_watch_guide_connect_gradation");
            mPartsResources.Add(PartsId.L26_w_guide_connect, "qx_mj5_watch_guide_connect");
            // White variants pair the same id stem with a _white suffix and resolve to names
            // ending in _wh. Half-opacity parts reuse the plain id and set Opacity instead.
            mPartsResources.Add(PartsId.L25_w_hand_main_h, "qx_mj5_watch_hand_main_h");
            mPartsResources.Add(PartsId.L25_w_hand_main_h_white, "qx_mj5_watch_hand_main_h_wh");
            mPartsResources.Add(PartsId.L24_w_hand_main_m, "qx_mj5_watch_hand_main_m");
            mPartsResources.Add(PartsId.L24_w_hand_main_m_white, "qx_mj5_watch_hand_main_m_wh");
            mPartsResources.Add(PartsId.L23_w_hand_main_s, "qx_mj5_watch_hand_main_s");
            mPartsResources.Add(PartsId.L23_w_hand_main_s_white, "qx_mj5_watch_hand_main_s_wh");
            mPartsResources.Add(PartsId.L21_w_tokiji, "qx_mj5_watch_tokiji");
            mPartsResources.Add(PartsId.L21_w_tokiji_white, "qx_mj5_watch_tokiji_wh");
            // The L20 cal hand ids resolve to the "mode" hand images.
            mPartsResources.Add(PartsId.L20_w_hand_cal, "qx_mj5_watch_hand_mode");
            mPartsResources.Add(PartsId.L20_w_hand_cal_white, "qx_mj5_watch_hand_mode_wh");
            mPartsResources.Add(PartsId.L19_w_hand_24, "qx_mj5_watch_hand_24");
            mPartsResources.Add(PartsId.L19_w_hand_24_white, "qx_mj5_watch_hand_24_wh");
            mPartsResources.Add(PartsId.L18_w_hand_wt_m, "qx_mj5_watch_hand_wt_m");
            mPartsResources.Add(PartsId.L18_w_hand_wt_m_white, "qx_mj5_watch_hand_wt_m_wh");
            mPartsResources.Add(PartsId.L17_w_hand_wt_h, "qx_mj5_watch_hand_wt_h");
            mPartsResources.Add(PartsId.L17_w_hand_wt_h_white, "qx_mj5_watch_hand_wt_h_wh");
            // The L16 ids are the world time 24h hand used by mParts_Hand_WorldTimeHour24 and its
            // white and half variants.
            mPartsResources.Add(PartsId.L16_w_hand_pa, "qx_mj5_watch_hand_ap");
            mPartsResources.Add(PartsId.L16_w_hand_pa_white, "qx_mj5_watch_hand_ap_wh");
            mPartsResources.Add(PartsId.L15_w_base_wt, "qx_mj5_watch_base_wt");
            mPartsResources.Add(PartsId.L15_w_base_wt_blue, "qx_mj5_watch_base_wt_blue");
            // The L14 cal window ids also resolve to "mode" images. The guide id
            // L14_w_base_cal_guide maps to the second blue image.
            mPartsResources.Add(PartsId.L14_w_base_cal, "qx_mj5_watch_base_mode");
            mPartsResources.Add(PartsId.L14_w_base_cal_blue, "qx_mj5_watch_base_mode_blue");
            mPartsResources.Add(PartsId.L14_w_base_cal_guide, "qx_mj5_watch_base_mode_blue2");
            mPartsResources.Add(PartsId.L13_w_base_24, "qx_mj5_watch_base_24");
            mPartsResources.Add(PartsId.L13_w_base_24_blue, "qx_mj5_watch_base_24_blue");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute, "qx_mj5_watch_gage_hour_minute");
            mPartsResources.Add(PartsId.L10_w_gage_hour_minute_white, "qx_mj5_watch_gage_hour_minute_wh");
            // L9 serves both the plain dial and its half-opacity copy. L8 is the black dial
            // stacked under it in AdjustHand.
            mPartsResources.Add(PartsId.L9_w_mojiban, "qx_mj5_watch_mojiban");
            mPartsResources.Add(PartsId.L8_w_mojiban_black, "qx_mj5_watch_mojiban_black");
            mPartsResources.Add(PartsId.L7_w_datewheel, "qx_mj5_watch_datewheel");
            mPartsResources.Add(PartsId.L7_w_datewheel_blue, "qx_mj5_watch_datewheel_blue");
            // Base layer (mParts_Face_BaseLayer) and body background (mParts_Body_Bg), the first
            // two images the constructor places.
            mPartsResources.Add(PartsId.L5_w_base, "qx_mj5_watch_base");
            // L4, the body background, is the last entry added.
            mPartsResources.Add(PartsId.L4_w_bg, "qx_mj5_watch_bg");
        }

        #endregion

        #region Parts

        /// <summary>
        /// Sets size and position for a part from its category alone. Field initializers on each
        /// part run after this constructor, so a part that sets Width, Height or Opacity there
        /// overrides these values. mParts_Body_Bg does this with 270 by 420.
        /// </summary>
        private class WPartsQXMJ5 : wParts
        {
            /// <summary>
            /// The category passes to the base constructor first, then the switch below sets size
            /// and offsets.
            /// </summary>
            internal WPartsQXMJ5(PartsCate aPartCategory) : base(aPartCategory)
            {
                var partCate = aPartCategory;

                // Each listed category gets a square of mSize with an offset from the face centre.
                // Unlisted categories fall to default.
                switch (partCate)
                {
                    case PartsCate.Face:
                        // Full face: 180 square with no offset, matching FlashGlassSize.
                        mSize = 180.0;
                        OffsetX = 0.0;
                        OffsetY = 0.0;
                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.WorldTimeWindow:
                    case PartsCate.WorldTimeHands:
                        // World time window and its hour and minute hands share a 76 square,
                        // shifted 39.5 on Y.
                        mSize = 76.0;
                        OffsetX = 0.0;
                        OffsetY = 39.5;
                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.HomeTime24hWindow:
                    case PartsCate.HomeTime24hHand:
                        // Home time 24h window and hand: 60 square, shifted −39.5 on Y, the
                        // opposite way from the world time window.
                        mSize = 60.0;
                        OffsetX = 0.0;
                        OffsetY = -39.5;
                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.FunctionWindow:
                    case PartsCate.FunctionHand:
                        // Function window and hand: 70 square, shifted −39.5 on X.
                        mSize = 70.0;
                        OffsetX = -39.5;
                        OffsetY = 0.0;
                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.WorldTime24hHand:
                        // World time 24h hand: 20 square, shifted 27.5 on X and 27.0 on Y. It does
                        // not share the world time window's centre.
                        mSize = 20.0;
                        OffsetX = 27.5;
                        OffsetY = 27.0;
                        Width = mSize;
                        Height = mSize;
                        break;

                    case PartsCate.HomeTimeHands:
                        // Home time hour, minute and second hands: 160 square, centred.
                        // mParts_Face_GuideGradation also uses this category.
                        mSize = 160.0;
                        OffsetX = 0.0;
                        OffsetY = 0.0;
                        Width = mSize;
                        Height = mSize;
                        break;

                    // Guide buttons are not square, so mSize is left unset.
                    case PartsCate.GuideButton:
                        //width 248 * height 160
                        OffsetX = 0;
                        OffsetY = 0;
                        Width = 248;
                        Height = 160;
                        break;

                    case PartsCate.WatchOutSide:
                        // Outside dial layers (mojiban, gauge, hour markers and guide connection):
                        // 186 square, centred, slightly larger than the 180 face.
                        mSize = 186.0;
                        OffsetX = 0.0;
                        OffsetY = 0.0;
                        Width = mSize;
                        Height = mSize;
                        break;

                    // Other categories, such as Outer, get zero offsets only. Width, Height and
                    // mSize must come from the part's own initializer.
                    default:
                        OffsetX = 0.0;
                        OffsetY = 0.0;
                        break;
                }
            }
        }

        #region 各針創作資材

        /// <summary>
        /// ボディ背景
        /// </summary>
        private static readonly wParts mParts_Body_Bg
            = new WPartsQXMJ5(PartsCate.Outer)
        {
            ResId = PartsId.L4_w_bg,
            Width = 270.0,
            Height = 420.0,
            Opacity = 0.4,
        };

        /// <summary>
        /// 下層の模様
        /// </summary>
        private static readonly wParts mParts_Face_BaseLayer
            = new WPartsQXMJ5(PartsCate.Face)
        {
            ResId = PartsId.L5_w_base,
        };

        // 日付車通常
        private static readonly wParts mParts_Face_DateWheel
            = new WPartsQXMJ5(PartsCate.Face)
        {
            ResId = PartsId.L7_w_datewheel,
        };

        // 日付車
        private static readonly wParts mParts_Face_DateWheel_Blue
            = new WPartsQXMJ5(PartsCate.Face)
        {
            ResId = PartsId.L7_w_datewheel_blue,
        };

        // モジバン
        private static readonly wParts mParts_Face_Mojiban_Black
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L8_w_mojiban_black,
        };

        // モジバン
        private static readonly wParts mParts_Face_Mojiban
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L9_w_mojiban,
        };

        // モジバン
        private static readonly wParts mParts_Face_Mojiban_Half
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L9_w_mojiban,
            Opacity = 0.5,
        };

        // ホームタイム24h 窓
        private static readonly wParts mParts_Face_HomeTimeHour24
            = new WPartsQXMJ5(PartsCate.HomeTime24hWindow)
        {
            ResId = PartsId.L13_w_base_24,
        };

        // ホームタイム24h 窓
        private static readonly wParts mParts_Face_HomeTimeHour24_Blue
            = new WPartsQXMJ5(PartsCate.HomeTime24hWindow)
        {
            ResId = PartsId.L13_w_base_24_blue,
        };

        // 機能窓
        private static readonly wParts mParts_Face_FuncBase
            = new WPartsQXMJ5(PartsCate.FunctionWindow)
        {
            ResId = PartsId.L14_w_base_cal,
        };

        // 機能窓
        private static readonly wParts mParts_Face_FuncBase_Blue
            = new WPartsQXMJ5(PartsCate.FunctionWindow)
        {
            ResId = PartsId.L14_w_base_cal_blue,
        };

        // 機能窓
        private static readonly wParts mParts_Face_FuncBase_Guide
            = new WPartsQXMJ5(PartsCate.FunctionWindow)
        {
            ResId = PartsId.L14_w_base_cal_guide,
        };

        // ワールドタイム窓
        private static readonly wParts mParts_Face_WTBase
            = new WPartsQXMJ5(PartsCate.WorldTimeWindow)
        {
            ResId = PartsId.L15_w_base_wt,
        };

        // ワールドタイム窓
        private static readonly wParts mParts_Face_WTBase_Blue
            = new WPartsQXMJ5(PartsCate.WorldTimeWindow)
        {
            ResId = PartsId.L15_w_base_wt_blue,
        };

        // ワールドタイム白針24時間
        private static readonly wParts mParts_Hand_WorldTimeHour24
            = new WPartsQXMJ5(PartsCate.WorldTime24hHand)
        {
            ResId = PartsId.L16_w_hand_pa,
        };

        // ワールドタイム白針24時間
        private static readonly wParts mParts_Hand_WorldTimeHour24_White
            = new WPartsQXMJ5(PartsCate.WorldTime24hHand)
        {
            ResId = PartsId.L16_w_hand_pa_white,
        };

        // ワールドタイム白針24時間
        private static readonly wParts mParts_Hand_WorldTimeHour24_Half
            = new WPartsQXMJ5(PartsCate.WorldTime24hHand)
        {
            ResId = PartsId.L16_w_hand_pa,
            Opacity = 0.5,
        };

        // ワールドタイム時針
        private static readonly wParts mParts_Hand_WorldTimeHour12
            = new WPartsQXMJ5(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L17_w_hand_wt_h,
        };

        // ワールドタイム時針
        private static readonly wParts mParts_Hand_WorldTimeHour12_White
            = new WPartsQXMJ5(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L17_w_hand_wt_h_white,
        };

        // ワールドタイム時針
        private static readonly wParts mParts_Hand_WorldTimeHour12_Half
            = new WPartsQXMJ5(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L17_w_hand_wt_h,
            Opacity = 0.5,
        };

        // ワールドタイム分針
        private static readonly wParts mParts_Hand_WorldTimeMinute
            = new WPartsQXMJ5(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L18_w_hand_wt_m,
        };

        // ワールドタイム分針
        private static readonly wParts mParts_Hand_WorldTimeMinute_White
            = new WPartsQXMJ5(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L18_w_hand_wt_m_white,
        };

        // ワールドタイム分針
        private static readonly wParts mParts_Hand_WorldTimeMinute_Half
            = new WPartsQXMJ5(PartsCate.WorldTimeHands)
        {
            ResId = PartsId.L18_w_hand_wt_m,
            Opacity = 0.5,
        };

        // ホームタイム 24時間針
        private static readonly wParts mParts_Hand_HomeTimeHour24
            = new WPartsQXMJ5(PartsCate.HomeTime24hHand)
        {
            ResId = PartsId.L19_w_hand_24,
        };

        // ホームタイム 24時間針
        private static readonly wParts mParts_Hand_HomeTimeHour24_White
            = new WPartsQXMJ5(PartsCate.HomeTime24hHand)
        {
            ResId = PartsId.L19_w_hand_24_white,
        };

        // ホームタイム 24時間針
        private static readonly wParts mParts_Hand_HomeTimeHour24_Half
            = new WPartsQXMJ5(PartsCate.HomeTime24hHand)
        {
            ResId = PartsId.L19_w_hand_24,
            Opacity = 0.5,
        };

        // 機能針
        private static readonly wParts mParts_Hand_FuncHand
            = new WPartsQXMJ5(PartsCate.FunctionHand)
        {
            ResId = PartsId.L20_w_hand_cal,
        };

        // 機能針
        private static readonly wParts mParts_Hand_FuncHand_White
            = new WPartsQXMJ5(PartsCate.FunctionHand)
        {
            ResId = PartsId.L20_w_hand_cal_white,
        };

        // 機能針
        private static readonly wParts mParts_Hand_FuncHand_Half
            = new WPartsQXMJ5(PartsCate.FunctionHand)
        {
            ResId = PartsId.L20_w_hand_cal,
            Opacity = 0.5,
        };

        // フンジ・ジガン
        private static readonly wParts mParts_Face_Funji
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L10_w_gage_hour_minute,
        };

        // フンジ・ジガン
        private static readonly wParts mParts_Face_Funji_White
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L10_w_gage_hour_minute_white,
        };

        // トキジ
        private static readonly wParts mParts_Face_Tokiji
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L21_w_tokiji,
        };

        // トキジ
        private static readonly wParts mParts_Face_Tokiji_White
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L21_w_tokiji_white,
        };

        // トキジ
        private static readonly wParts mParts_Face_Tokiji_Half
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L21_w_tokiji,
            Opacity = 0.5,
        };

        // ホームタイム秒針
        private static readonly wParts mParts_Hand_HomeTimeSecond
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L23_w_hand_main_s,
        };

        // ホームタイム秒針
        private static readonly wParts mParts_Hand_HomeTimeSecond_White
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L23_w_hand_main_s_white,
        };


        // ホームタイム秒針
        private static readonly wParts mParts_Hand_HomeTimeSecond_Half
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L23_w_hand_main_s,
            Opacity = 0.5,
        };

        // ホームタイム秒針
        private static readonly wParts mParts_Hand_HomeTimeSecond_Connection
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L23_w_hand_main_s,
            Rotation = HomeTimeSecondAngles.GUIDE_ANGLE,
        };

        // ホームタイム分針
        private static readonly wParts mParts_Hand_HomeTimeMinute
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L24_w_hand_main_m,
        };

        // ホームタイム分針
        private static readonly wParts mParts_Hand_HomeTimeMinute_White
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L24_w_hand_main_m_white,
        };

        // ホームタイム分針
        private static readonly wParts mParts_Hand_HomeTimeMinute_Half
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L24_w_hand_main_m,
            Opacity = 0.5,
        };

        // ホームタイム時針
        private static readonly wParts mParts_Hand_HomeTimeHour12
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L25_w_hand_main_h,
        };

        // ホームタイム時針
        private static readonly wParts mParts_Hand_HomeTimeHour12_White
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L25_w_hand_main_h_white,
        };

        // ホームタイム時針
        private static readonly wParts mParts_Hand_HomeTimeHour12_Half
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L25_w_hand_main_h,
            Opacity = 0.5,
        };

        // コネクトアニメーション
        private static readonly wParts mParts_Face_GuideConnection
            = new WPartsQXMJ5(PartsCate.WatchOutSide)
        {
            ResId = PartsId.L26_w_guide_connect,
        };

        // コネクトアニメーション
        private static readonly wParts mParts_Face_GuideGradation
            = new WPartsQXMJ5(PartsCate.HomeTimeHands)
        {
            ResId = PartsId.L27w_guide_connect_gradation,
        };

        // ボタンガイド
        private static readonly wParts mParts_Body_Button4
            = new WPartsQXMJ5(PartsCate.GuideButton)
        {
            ResId = PartsId.L29_w_guide_btns4,
        };

        // ボタンガイド
        private static readonly wParts mParts_Body_Button3
            = new WPartsQXMJ5(PartsCate.GuideButton)
        {
            ResId = PartsId.L30_w_guide_btns3,
        };

        // ボタンガイド
        private static readonly wParts mParts_Body_Button1
            = new WPartsQXMJ5(PartsCate.GuideButton)
        {
            ResId = PartsId.L31_w_guide_btns1,
        };

        #endregion

        // 針の種類
        private static readonly List<HandType> mHandTypes = new List<HandType>
        {
            HandType.HomeTimeSecond,
            HandType.HomeTimeMinute,
            HandType.HomeTimeHour12,
            HandType.HomeTimeHour24,
            HandType.WorldTimeMinute,
            HandType.WorldTimeHour12,
            HandType.WorldTimeHour24,
            HandType.Datewheel,
            HandType.Function1,
        };

        // フラッシュで使われる針
        private static readonly List<HandType> mFlashHandTypes = new List<HandType>
        {
            HandType.HomeTimeSecond,
            HandType.HomeTimeMinute,
            HandType.HomeTimeHour12,
            HandType.HomeTimeHour24,
            HandType.WorldTimeMinute,
            HandType.WorldTimeHour12,
            HandType.WorldTimeHour24,
        };

        #region Static Param
        /// <summary>
        /// Date wheel positions: 31 equal steps round 360°, so one step is 360/31 ≈ 11.613° and day
        /// 1 sits at step 0.
        /// </summary>
        private static class DayWheelAngles
        {
            private const double DEGREE_CIRCLE = 360;
            private const int STEP_COUNT = 31;
            private const int FIRST_SCALE = 0;
            /// <summary>
            /// DEGREE_CIRCLE is a double, so 360/31 is computed in floating point, ≈ 11.6129, not
            /// integer 11.
            /// </summary>
            internal const double SCALE_ANGLE = DEGREE_CIRCLE / STEP_COUNT;
            /// <summary>
            /// FIRST_SCALE is 0, so FIRST_ANGLE is 0 and GetDateWheelAngle reduces to SCALE_ANGLE ×
            /// (day − 1).
            /// </summary>
            internal const double FIRST_ANGLE = SCALE_ANGLE * FIRST_SCALE;
        }

        /// <summary>
        /// Function hand dial in 60 steps of 6°. Sunday is at step 42 (252°) and the stopwatch at
        /// step 24 (144°).
        /// </summary>
        private static class FuncHandAngles
        {
            private const double DEGREE_CIRCLE = 360;
            private const int STEP_COUNT = 60;
            private const int SUN_SCALE = 42;
            private const int STW_SCALE = 24;
            /// <summary>
            /// One weekday is 18° (three 6° steps). GetCalendarAngle adds it per day after Sunday,
            /// reaching 360° on Saturday.
            /// </summary>
            internal const double WEEK_SCALE = 18;
            /// <summary>
            /// 360 / 60 × 42 = 252°, used as the function hand's rest position in the adjust, guide
            /// and guide detail modes.
            /// </summary>
            internal const double SUN_ANGLE = DEGREE_CIRCLE / STEP_COUNT * SUN_SCALE;
            /// <summary>
            /// 360 / 60 × 24 = 144°, used only by ChangeGuideCategory's stopwatch case.
            /// </summary>
            internal const double STW_ANGLE = DEGREE_CIRCLE / STEP_COUNT * STW_SCALE;
        }

        /// <summary>
        /// Second hand positions in 60 steps of 6°: the connect position at step 12 and the guide
        /// position at step 3.
        /// </summary>
        private static class HomeTimeSecondAngles
        {
            private const double DEGREE_CIRCLE = 360;
            private const int STEP_COUNT = 60;
            private const int CONNECT_SCALE = 12;
            private const int GUIDE_SCALE = 3;
            /// <summary>
            /// 360 / 60 × 12 = 72°, set on the main second hand in GuideDetail_TimeRecept and
            /// GuideDetail_Connect.
            /// </summary>
            internal const double CONNECT_ANGLE = DEGREE_CIRCLE / STEP_COUNT * CONNECT_SCALE;
            /// <summary>
            /// 360 / 60 × 3 = 18°, baked into mParts_Hand_HomeTimeSecond_Connection's Rotation at
            /// initialization rather than applied by a call.
            /// </summary>
            internal const double GUIDE_ANGLE = DEGREE_CIRCLE / STEP_COUNT * GUIDE_SCALE;
        }
        #endregion

        #endregion
    }
}
