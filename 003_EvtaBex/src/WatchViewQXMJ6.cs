/*
 * Builds and drives a layered watch-face view for one model on top of the WatchView base class.
 * Static part descriptions name an image resource, a size, an offset and an opacity for each
 * layer. Per-instance tables pick which variant of a layer (plain, white, blue or half-opacity) is
 * used in each WatchMode. The constructor fills the resource-name table and creates the body
 * background. It then calls one initializer, chosen by mode, that creates the layers in a fixed
 * order and records the movable hands per mode in mModeChangeHandSetMap. ChangeAdjustHandMode and
 * ChangeGuideCategory later switch the display sub-mode and refresh hands and visibility, but each
 * does nothing unless the view was built for its matching top-level mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	/// <summary>
	/// Supplies this model's part tables, layer order, hand angles and resource names; the
	/// m-prefixed fields used but not declared here, such as mPartsResources, mCurrentWatchMode and
	/// mModeChangeHandSetMap, are inherited.
	/// </summary>
	internal class WatchViewQXMJ6 : WatchView
	{
		internal override double BODY_WIDTH {get{ return MY_WIDTH; }}
		internal override double BODY_HEIGHT {get{ return MY_HEIGHT; }}

		/// <summary>
		/// Returns the same static list on every call: nine hand types, of which the flash list
		/// below keeps all except Datewheel and Function1.
		/// </summary>
		protected override List<HandType> HandTypes()
		{
			return mHandTypes;
		}

		protected override List<HandType> FlashHandTypes()
		{
			return mFlashHandTypes;
		}

		/// <summary>
		/// Equals the 180.0 size that WPartsQXMJ6 gives every Face-category part.
		/// </summary>
		protected override double FlashGlassSize(){ return 180.0; }

		// メンバ変数 //

		private static readonly wParts mParts_Body_Bg = new WPartsQXMJ6(PartsCate.Outer)
		{
            ResId = PartsId.L4_w_bg,
			Width = 270.0,
			Height = 420.0,
			Opacity = 0.4
		};

		/// <summary>
		/// Part descriptions are static, so every view instance shares the same objects, and the
		/// per-mode tables below only reference them. Object initializers run after the WPartsQXMJ6
		/// constructor, so a ResId, Width, Height or Opacity set here overrides what the category
		/// branch assigned.
		/// </summary>
		private static readonly wParts mParts_Face_BaseLayer = new WPartsQXMJ6(PartsCate.Face)
		{
			ResId = PartsId.L5_w_base
		};

		private static readonly wParts mParts_Face_DateWheel = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L7_w_datewheel
		};
		/// <summary>
		/// The blue date wheel is picked by mFace_DateWheel in AdjustHand_Select and
		/// AdjustHand_Execute_Hand5 only.
		/// </summary>
		private static readonly wParts mParts_Face_DateWheel_Blue = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L7_w_datewheel_blue
		};

		private static readonly wParts mParts_Face_Mojiban_Black = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L8_w_mojiban_black
		};
		private static readonly wParts mParts_Face_Mojiban = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L9_w_mojiban
		};
		/// <summary>
		/// Uses the same resource as mParts_Face_Mojiban at Opacity 0.5. Every "Half" part in this
		/// class follows this pattern, while "White" and "Blue" parts point to separate resources.
		/// </summary>
		private static readonly wParts mParts_Face_Mojiban_Half = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L9_w_mojiban,
			Opacity = 0.5
		};

		/// <summary>
		/// HomeTime24hWindow and HomeTime24hHand share one branch in WPartsQXMJ6, so the 24-hour
		/// window and its hand get the same 50.0 size and -38 Y offset.
		/// </summary>
		private static readonly wParts mParts_Face_HomeTimeHour24 = new WPartsQXMJ6(PartsCate.HomeTime24hWindow)
		{
            ResId = PartsId.L13_w_base_24,
		};
		private static readonly wParts mParts_Face_HomeTimeHour24_Blue = new WPartsQXMJ6(PartsCate.HomeTime24hWindow)
		{
			ResId = PartsId.L13_w_base_24_blue,
		};

		/// <summary>
		/// FunctionWindow and FunctionHand also share one branch: 54.0 size and -38 X offset, so
		/// the function hand lines up with this window.
		/// </summary>
		private static readonly wParts mParts_Face_FuncBase = new WPartsQXMJ6(PartsCate.FunctionWindow)
		{
			ResId = PartsId.L14_w_base_cal,
		};
		private static readonly wParts mParts_Face_FuncBase_Blue = new WPartsQXMJ6(PartsCate.FunctionWindow)
		{
			ResId = PartsId.L14_w_base_cal_blue,
		};

		/// <summary>
		/// The world-time window is 70.0 at Y offset +38; the world-time hands use 46.0 at the same
		/// +38 offset.
		/// </summary>
		private static readonly wParts mParts_Face_WTBase = new WPartsQXMJ6(PartsCate.WorldTimeWindow)
		{
            ResId = PartsId.L15_w_base_wt,
		};
		private static readonly wParts mParts_Face_WTBase_Blue = new WPartsQXMJ6(PartsCate.WorldTimeWindow)
		{
            ResId = PartsId.L15_w_base_wt_blue,
		};

		/// <summary>
		/// WorldTime24hHand has its own branch: size 17.0 at offset (26.5, 26.0), unlike the other
		/// world-time hands.
		/// </summary>
		private static readonly wParts mParts_Hand_WorldTimeHour24 = new WPartsQXMJ6(PartsCate.WorldTime24hHand)
		{
            ResId = PartsId.L16_w_hand_pa,
		};
		private static readonly wParts mParts_Hand_WorldTimeHour24_White = new WPartsQXMJ6(PartsCate.WorldTime24hHand)
		{
            ResId = PartsId.L16_w_hand_pa_white,
		};
		private static readonly wParts mParts_Hand_WorldTimeHour24_Half = new WPartsQXMJ6(PartsCate.WorldTime24hHand)
		{
            ResId = PartsId.L16_w_hand_pa,
			Opacity = 0.5
		};

		private static readonly wParts mParts_Hand_WorldTimeHour12 = new WPartsQXMJ6(PartsCate.WorldTimeHands)
		{
            ResId = PartsId.L17_w_hand_wt_h,
		};
		private static readonly wParts mParts_Hand_WorldTimeHour12_White = new WPartsQXMJ6(PartsCate.WorldTimeHands)
		{
            ResId = PartsId.L17_w_hand_wt_h_white,
		};
		private static readonly wParts mParts_Hand_WorldTimeHour12_Half = new WPartsQXMJ6(PartsCate.WorldTimeHands)
		{
            ResId = PartsId.L17_w_hand_wt_h,
			Opacity = 0.5
		};

		private static readonly wParts mParts_Hand_WorldTimeMinute = new WPartsQXMJ6(PartsCate.WorldTimeHands)
		{
            ResId = PartsId.L18_w_hand_wt_m,
		};
		private static readonly wParts mParts_Hand_WorldTimeMinute_White = new WPartsQXMJ6(PartsCate.WorldTimeHands)
		{
            ResId = PartsId.L18_w_hand_wt_m_white,
		};
		private static readonly wParts mParts_Hand_WorldTimeMinute_Half = new WPartsQXMJ6(PartsCate.WorldTimeHands)
		{
            ResId = PartsId.L18_w_hand_wt_m,
			Opacity = 0.5
		};

		private static readonly wParts mParts_Hand_HomeTimeHour24 = new WPartsQXMJ6(PartsCate.HomeTime24hHand)
		{
            ResId = PartsId.L19_w_hand_24,
		};
		private static readonly wParts mParts_Hand_HomeTimeHour24_White = new WPartsQXMJ6(PartsCate.HomeTime24hHand)
		{
            ResId = PartsId.L19_w_hand_24_white,
		};
		private static readonly wParts mParts_Hand_HomeTimeHour24_Half = new WPartsQXMJ6(PartsCate.HomeTime24hHand)
		{
            ResId = PartsId.L19_w_hand_24,
			Opacity = 0.5
		};

		private static readonly wParts mParts_Hand_FuncHand = new WPartsQXMJ6(PartsCate.FunctionHand)
		{
            ResId = PartsId.L20_w_hand_cal
		};
		private static readonly wParts mParts_Hand_FuncHand_White = new WPartsQXMJ6(PartsCate.FunctionHand)
		{
            ResId = PartsId.L20_w_hand_cal_white
		};
		private static readonly wParts mParts_Hand_FuncHand_Half = new WPartsQXMJ6(PartsCate.FunctionHand)
		{
            ResId = PartsId.L20_w_hand_cal,
			Opacity = 0.5
		};

		/// <summary>
		/// Uses the Face category, so the gauge is drawn at 180.0 with no offset, like the dial
		/// layers.
		/// </summary>
		private static readonly wParts mParts_Face_Funji = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L10_w_gage_hour_minute
		};
		private static readonly wParts mParts_Face_Funji_White = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L10_w_gage_hour_minute_white
		};

		/// <summary>
		/// Each table lists only the modes whose look differs, plus a Default entry; the base-class
		/// helpers CreateParts and CreatePartsAndSetModChgLst receive the table together with a
		/// mode.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mFace_DateWheel = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Select,      mParts_Face_DateWheel_Blue },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Face_DateWheel_Blue },
			{ WatchMode.Default,           mParts_Face_DateWheel }
		};
		/// <summary>
		/// Keyed by the top-level AdjustHand mode rather than its sub-modes, matching
		/// InitWatch_forAdjustHand, which builds this layer once with WatchMode.AdjustHand. That
		/// entry stacks the black dial under a half-opacity copy of the normal dial, while the
		/// Default entry is the single plain dial.
		/// </summary>
		private readonly Dictionary<WatchMode, List<wParts>> mFace_MojibanLayer = new Dictionary<WatchMode, List<wParts>>
		{
			{ 
				WatchMode.AdjustHand,
				new List<wParts>{
                    mParts_Face_Mojiban_Black,
					mParts_Face_Mojiban_Half
				}
			},
			{
				WatchMode.Default,
				new List<wParts>{
                    mParts_Face_Mojiban
                }
			}
		};
		/// <summary>
		/// Blue only in AdjustHand_Execute_Hand2_3_4_6, the sub-mode in which ChangeAdjustHandMode
		/// leaves the home-time hands where they are.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mFace_24hBaseLayer = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Face_HomeTimeHour24_Blue },
			{ WatchMode.Default,           mParts_Face_HomeTimeHour24 }
		};

		/// <summary>
		/// Blue only in AdjustHand_Execute_Hand1, the sub-mode in which ChangeAdjustHandMode leaves
		/// the function hand alone.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mFace_FuncBaseLayer = new Dictionary<WatchMode, wParts>
		{
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Face_FuncBase_Blue },
			{ WatchMode.Default,           mParts_Face_FuncBase }
		};

		/// <summary>
		/// Blue in the WorldTimeTop menu sub-mode and in AdjustHand_Execute_Hand7_8_9, the sub-mode
		/// in which the world-time hands are not reset.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mFace_WTBaseLayer = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.CasioMenu_WorldTimeTop, mParts_Face_WTBase_Blue },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9,      mParts_Face_WTBase_Blue },
			{ WatchMode.Default,           mParts_Face_WTBase }
		};

		/// <summary>
		/// This table and the next two use the same pattern: the world-time hands are white in
		/// AdjustHand_Select and Hand7_8_9, half-opacity in Hand1, Hand2_3_4_6 and Hand5, and plain
		/// otherwise.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour24 = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Select,      mParts_Hand_WorldTimeHour24_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_WorldTimeHour24_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_WorldTimeHour24_Half },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_WorldTimeHour24_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_WorldTimeHour24_White },
			{ WatchMode.Default,           mParts_Hand_WorldTimeHour24 }
		};
		private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeHour12 = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Select,      mParts_Hand_WorldTimeHour12_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_WorldTimeHour12_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_WorldTimeHour12_Half },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_WorldTimeHour12_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_WorldTimeHour12_White },
			{ WatchMode.Default,           mParts_Hand_WorldTimeHour12 }
		};
		private readonly Dictionary<WatchMode, wParts> mHand_WorldTimeMinute = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Select,      mParts_Hand_WorldTimeMinute_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_WorldTimeMinute_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_WorldTimeMinute_Half },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_WorldTimeMinute_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_WorldTimeMinute_White },
			{ WatchMode.Default,           mParts_Hand_WorldTimeMinute }
		};

		/// <summary>
		/// White in AdjustHand_Select and Hand2_3_4_6, the sub-mode whose 24-hour base is blue, and
		/// half-opacity in the other execute sub-modes.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour24 = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Select,      mParts_Hand_HomeTimeHour24_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeHour24_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_HomeTimeHour24_White },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeHour24_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_HomeTimeHour24_Half },
			{ WatchMode.Default,           mParts_Hand_HomeTimeHour24 }
		};

		/// <summary>
		/// White in AdjustHand_Select and Hand1, matching the blue function base in Hand1, and
		/// half-opacity in the other execute sub-modes.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mHand_Function = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Select,      mParts_Hand_FuncHand_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_FuncHand_White },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_FuncHand_Half },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_FuncHand_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_FuncHand_Half },
			{ WatchMode.Default,           mParts_Hand_FuncHand }
		};

		/// <summary>
		/// The gauge turns white only in AdjustHand_Execute_Hand2_3_4_6, together with the
		/// home-time hands and the tokiji layer.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mFace_HourMinuteGaugeLayer = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Face_Funji_White },
			{ WatchMode.Default,           mParts_Face_Funji }
		};

		private static readonly wParts mParts_Face_Tokiji = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L21_w_tokiji
		};
		private static readonly wParts mParts_Face_Tokiji_White = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L21_w_tokiji_white
		};
		private static readonly wParts mParts_Face_Tokiji_Half = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L21_w_tokiji,
			Opacity = 0.5
		};
		/// <summary>
		/// Unlike the hands, this layer is half-opacity in AdjustHand_Select; it is white only in
		/// Hand2_3_4_6.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mFace_TokijiLayer = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.AdjustHand_Select, mParts_Face_Tokiji_Half },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Face_Tokiji_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Face_Tokiji_White },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Face_Tokiji_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Face_Tokiji_Half },
			{ WatchMode.Default,           mParts_Face_Tokiji }
		};

		/// <summary>
		/// All three home-time hands use HomeTimeHands: 136.0 in size, centered with no offset.
		/// </summary>
		private static readonly wParts mParts_Hand_HomeTimeSecond = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L23_w_hand_main_s
		};
		private static readonly wParts mParts_Hand_HomeTimeSecond_White = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L23_w_hand_main_s_white
		};
		private static readonly wParts mParts_Hand_HomeTimeSecond_Half = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L23_w_hand_main_s,
			Opacity = 0.5
		};

		private static readonly wParts mParts_Hand_HomeTimeMinute = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L24_w_hand_main_m
		};
		private static readonly wParts mParts_Hand_HomeTimeMinute_White = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L24_w_hand_main_m_white
		};
		private static readonly wParts mParts_Hand_HomeTimeMinute_Half = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L24_w_hand_main_m,
			Opacity = 0.5
		};

		private static readonly wParts mParts_Hand_HomeTimeHour12 = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L25_w_hand_main_h
		};
		private static readonly wParts mParts_Hand_HomeTimeHour12_White = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L25_w_hand_main_h_white
		};
		private static readonly wParts mParts_Hand_HomeTimeHour12_Half = new WPartsQXMJ6(PartsCate.HomeTimeHands)
		{
            ResId = PartsId.L25_w_hand_main_h,
			Opacity = 0.5
		};

		/// <summary>
		/// The three home-time hand tables also switch to white in the top-level menu mode and in
		/// BtOnGuidance, so each one has eight entries.
		/// </summary>
		private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeSecond = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.CasioMenu,            mParts_Hand_HomeTimeSecond_White },
			{ WatchMode.AdjustHand_Select,      mParts_Hand_HomeTimeSecond_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeSecond_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_HomeTimeSecond_White },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeSecond_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_HomeTimeSecond_Half },
			{ WatchMode.BtOnGuidance,            mParts_Hand_HomeTimeSecond_White },
			{ WatchMode.Default,           mParts_Hand_HomeTimeSecond }
		};
		private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeMinute = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.CasioMenu,            mParts_Hand_HomeTimeMinute_White },
			{ WatchMode.AdjustHand_Select,      mParts_Hand_HomeTimeMinute_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeMinute_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_HomeTimeMinute_White },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeMinute_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_HomeTimeMinute_Half },
			{ WatchMode.BtOnGuidance,            mParts_Hand_HomeTimeMinute_White },
			{ WatchMode.Default,           mParts_Hand_HomeTimeMinute }
		};
		private readonly Dictionary<WatchMode, wParts> mHand_HomeTimeHour12 = new Dictionary<WatchMode, wParts> 
		{
			{ WatchMode.CasioMenu,            mParts_Hand_HomeTimeHour12_White },
			{ WatchMode.AdjustHand_Select,      mParts_Hand_HomeTimeHour12_White },
			{ WatchMode.AdjustHand_Execute_Hand1, mParts_Hand_HomeTimeHour12_Half },
			{ WatchMode.AdjustHand_Execute_Hand2_3_4_6, mParts_Hand_HomeTimeHour12_White },
			{ WatchMode.AdjustHand_Execute_Hand5, mParts_Hand_HomeTimeHour12_Half },
			{ WatchMode.AdjustHand_Execute_Hand7_8_9, mParts_Hand_HomeTimeHour12_Half },
			{ WatchMode.BtOnGuidance,            mParts_Hand_HomeTimeHour12_White },
			{ WatchMode.Default,           mParts_Hand_HomeTimeHour12 }
		};

		private static readonly wParts mParts_Face_GuideConnection = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L26_w_guide_connect
		};
		private static readonly wParts mParts_Face_GuideConnection_Blue = new WPartsQXMJ6(PartsCate.Face)
		{
            ResId = PartsId.L26_w_guide_connect_blue
		};

		/// <summary>
		/// List-valued, so it is built through the CreatePartsFromList helpers. The blue connection
		/// guide is used in GuideTop_Preconnect and BtOnGuidance, and the plain one elsewhere.
		/// </summary>
		private readonly Dictionary<WatchMode, List<wParts>> mFace_EffectLayer = new Dictionary<WatchMode, List<wParts>>
		{
			{ 
                WatchMode.CasioMenu_GuideTop_Preconnect,
				new List<wParts>{
                    mParts_Face_GuideConnection_Blue
                }
			},
			{ 
                WatchMode.BtOnGuidance,
				new List<wParts>{
                    mParts_Face_GuideConnection_Blue
                }
			},
			{
				WatchMode.Default,
				new List<wParts>{
                    mParts_Face_GuideConnection
                }
			}
		};

		/// <summary>
		/// No size is set here, so the 244 x 150 from the GuideButton branch applies to all three
		/// button parts.
		/// </summary>
		private static readonly wParts mParts_Body_Button4 = new WPartsQXMJ6(PartsCate.GuideButton)
		{
            ResId = PartsId.L29_w_guide_btns4,
		};
		private static readonly wParts mParts_Body_Button3 = new WPartsQXMJ6(PartsCate.GuideButton)
		{
            ResId = PartsId.L30_w_guide_btns3,
		};
		private static readonly wParts mParts_Body_Button1 = new WPartsQXMJ6(PartsCate.GuideButton)
		{
            ResId = PartsId.L31_w_guide_btns1,
		};

		/// <summary>
		/// GuideCategory shows buttons 1, 3 and 4, GuideDetail_TimeRecept shows only button 1, and
		/// Default shows button 3. In the menu setup, only the two GuideTop sub-modes build these
		/// buttons.
		/// </summary>
		private readonly Dictionary<WatchMode, List<wParts>> mBody_Buttons = new Dictionary<WatchMode, List<wParts>>
		{
			{ 
				WatchMode.GuideCategory,
				new List<wParts>{
                    mParts_Body_Button1,
                    mParts_Body_Button3,
					mParts_Body_Button4
				}
			},
			{ 
				WatchMode.GuideDetail_TimeRecept,
				new List<wParts>{
                    mParts_Body_Button1
                }
			},
			{
				WatchMode.Default,
				new List<wParts>{
                    mParts_Body_Button3
                }
			}
		};

		private static readonly List<HandType> mHandTypes = new List<HandType>()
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
		/// Datewheel and Function1 are left out, so only the seven time hands are listed for the
		/// flash layer.
		/// </summary>
		private static readonly List<HandType> mFlashHandTypes = new List<HandType>()
		{
			HandType.HomeTimeSecond,
			HandType.HomeTimeMinute,
			HandType.HomeTimeHour12,
			HandType.HomeTimeHour24,
			HandType.WorldTimeMinute,
			HandType.WorldTimeHour12,
			HandType.WorldTimeHour24
		};

		// コンストラクタ //
		public WatchViewQXMJ6(WatchMode aWatchMode)
		{
			// Starts a fresh table on each construction, because InitWatchModelResources uses
			// Dictionary.Add, which throws on a repeated key.
			mPartsResources = new Dictionary<PartsId, string>();
			InitWatchModelResources();

			// For these sub-modes the constructor stops here. mCurrentWatchMode is not assigned
			// and no body or parts are created, so the later mode-change methods return at their
			// guards.
			switch (aWatchMode)
			{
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
					return;
			}

			// ChangeAdjustHandMode and ChangeGuideCategory compare against this value. The hand
			// map must exist before the initializers below call Add on it.
			mCurrentWatchMode = aWatchMode;
			mModeChangeHandSetMap = new Dictionary<WatchMode, Dictionary<HandType, DordarioImage>>();
			InitWatchParts(mCurrentWatchMode);

			// The body image is created before any face layer, with its 0.4 opacity taken from
			// mParts_Body_Bg. Outer falls into the default branch of WPartsQXMJ6, so the 270 x 420
			// from the initializer stands.
			mWatchBody = new DordarioImage
			{
				Source = GetImageSource(mParts_Body_Bg),
				Opacity = mParts_Body_Bg.Opacity
			};
			AddChildrenOrigin(mParts_Body_Bg, mWatchBody);

			// The menu, AdjustHand and BtOnGuidance modes add the base face layer before their
			// initializer runs; GuideCategory and every other mode build buttons only, with no
			// face.
			switch (aWatchMode)
			{
				case WatchMode.CasioMenu :
					CreateParts_simple(mParts_Face_BaseLayer);
					InitWatch_forCasioMenu();
					break;

				case WatchMode.AdjustHand :
					CreateParts_simple(mParts_Face_BaseLayer);
					InitWatch_forAdjustHand();
					break;

				case WatchMode.GuideCategory :
					InitWatch_forGuideCategory();
					break;

				case WatchMode.BtOnGuidance :
					CreateParts_simple(mParts_Face_BaseLayer);
					InitWatch_forBlutoothOn();
					break;

				default :
					InitWatch(aWatchMode);
					break;
			}

			// Called last, after every layer of the chosen branch has been created.
			AddChildrenRelativeWatchBodyForFlashLayer();
		}

		internal override double GetDateWheelAngle(int aDay)
		{
			// SCALE_ANGLE is 360 / 31 ≈ 11.613 and FIRST_ANGLE is 0, so day 1 gives 0°, day 5
			// gives 46.45° and day 31 gives 348.39°. There is no range check: day 0 gives −11.61°.
			return DayWheelAngles.FIRST_ANGLE + DayWheelAngles.SCALE_ANGLE * (aDay - 1);
		}

		internal override double GetCalendarAngle(DayOfWeek aDayOfWeek)
		{
			// WEEK_SCALE is 18° and SUN_ANGLE is 306°, with Sunday being 0 in DayOfWeek. Sunday
			// gives 306°, Monday 324°, Wednesday 360° and Saturday 414°; the result is not wrapped
			// to below 360.
			return FuncHandAngles.SUN_ANGLE + FuncHandAngles.WEEK_SCALE * ((int)aDayOfWeek - (int)DayOfWeek.Sunday);
		}

		internal override void FadeCasioMenuMode4SwapCity(double aProgress)
		{
			// Acts only in the WorldTimeTop menu sub-mode. It fades the body from its 0.4 start:
			// progress 0 gives 0.4, 0.5 gives 0.325 and 1 gives 0.25. Progress is not clamped.
			if (mCurrentWatchDisplayMode == WatchMode.CasioMenu_WorldTimeTop)
			{
				mWatchBody.Opacity = 0.4 - 0.15 * aProgress;
			}
		}

		internal override void ChangeAdjustHandMode(WatchMode aWatchMode)
		{
			// Works only on a view built for the top-level AdjustHand mode; for any other view the
			// call is ignored.
			if (mCurrentWatchMode != WatchMode.AdjustHand)
			{
				return;
			}

			mCurrentWatchDisplayMode = aWatchMode;
			// Fetches the hands for the new sub-mode. InitWatch_forAdjustHand registered a
			// separate hand set for each of the five adjust sub-modes.
			Dictionary<HandType, DordarioImage> handMap = GetHandMap(mCurrentWatchDisplayMode);
			// Home-time hands are posed with the HomeTime preset and world-time hands with the
			// AdjustHand preset; the angles themselves live in HandAngles.
			HandAngles homeTimeAngles = new HandAngles(HandAngles.HWType.HomeTime);
			HandAngles adjustHandAngles = new HandAngles(HandAngles.HWType.AdjustHand);

			// Each execute sub-mode leaves one group untouched: the function hand in Hand1, the
			// home-time hands in Hand2_3_4_6, the date wheel in Hand5 and the world-time hands in
			// Hand7_8_9. That group is the one the tables draw white or blue. AdjustHand_Select
			// and any other mode reset all four groups.
			switch (mCurrentWatchDisplayMode)
			{
				case WatchMode.AdjustHand_Execute_Hand1 :
					AdjustHandAnglesHomeTime(handMap, homeTimeAngles);
					AdjustHandAnglesWorldTime(handMap, adjustHandAngles);
					// Day 5 on the date wheel is (5 − 1) × 360 / 31 ≈ 46.45°.
					ChangeImageAngle(handMap, HandType.Datewheel, GetDateWheelAngle(5));
					break;

				case WatchMode.AdjustHand_Execute_Hand2_3_4_6 :
					AdjustHandAnglesWorldTime(handMap, adjustHandAngles);
					// SUN_ANGLE is step 51 of 60, that is 51 × 6 = 306°.
					ChangeImageAngle(handMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
					ChangeImageAngle(handMap, HandType.Datewheel, GetDateWheelAngle(5));
					break;

				case WatchMode.AdjustHand_Execute_Hand5 :
					AdjustHandAnglesHomeTime(handMap, homeTimeAngles);
					AdjustHandAnglesWorldTime(handMap, adjustHandAngles);
					ChangeImageAngle(handMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
					break;

				case WatchMode.AdjustHand_Execute_Hand7_8_9 :
					AdjustHandAnglesHomeTime(handMap, homeTimeAngles);
					ChangeImageAngle(handMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
					ChangeImageAngle(handMap, HandType.Datewheel, GetDateWheelAngle(5));
					break;

				default :
					AdjustHandAnglesHomeTime(handMap, homeTimeAngles);
					AdjustHandAnglesWorldTime(handMap, adjustHandAngles);
					ChangeImageAngle(handMap, HandType.Function1, FuncHandAngles.SUN_ANGLE);
					ChangeImageAngle(handMap, HandType.Datewheel, GetDateWheelAngle(5));
					break;
			}

			// Runs after the angles are set, so visibility is updated for the sub-mode that was
			// just stored.
			ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
		}

		internal override void ChangeGuideCategory(WatchMode aWatchMode)
		{
			// Works only on a view built for the top-level GuideCategory mode.
			if (mCurrentWatchMode != WatchMode.GuideCategory)
			{
				return;
			}

			Log.Debug("", "WatchViewQXMJ6.ChangeGuideCategory({0})", new object[] { aWatchMode });
			mCurrentWatchDisplayMode = aWatchMode;
			ChangePartsVisiblePropertyWOOpacity(mCurrentWatchDisplayMode);
		}

		protected override void InitWatch(WatchMode aWatchMode)
		{
			mCurrentWatchDisplayMode = aWatchMode;
			// Builds only the guide buttons for the given mode; for example,
			// GuideDetail_TimeRecept gets button 1 alone, and a mode without its own entry is
			// handed the same table, which holds a Default list.
			CreatePartsFromList(aWatchMode, mBody_Buttons);
		}

		protected override void InitWatch_forCasioMenu()
		{
			// Created before any SetModChgLst call, since those register per-sub-mode images into
			// it.
			mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

			// Layers that look the same in all four menu sub-modes are created once, with the
			// top-level menu mode.
			DordarioImage dateWheel = CreateParts(WatchMode.CasioMenu, mFace_DateWheel);
			CreatePartsFromList(WatchMode.CasioMenu, mFace_MojibanLayer);
			CreateParts(WatchMode.CasioMenu, mFace_24hBaseLayer);
			CreateParts(WatchMode.CasioMenu, mFace_FuncBaseLayer);
			// The world-time base is created once per menu sub-mode so that each sub-mode has its
			// own image; only WorldTimeTop maps to the blue variant.
			CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_WTBaseLayer);
			CreatePartsAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_WTBaseLayer);
			CreatePartsAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mFace_WTBaseLayer);
			CreatePartsAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mFace_WTBaseLayer);
			DordarioImage worldTimeHour24 = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeHour24);
			DordarioImage worldTimeHour12 = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeHour12);
			DordarioImage worldTimeMinute = CreateParts(WatchMode.CasioMenu, mHand_WorldTimeMinute);
			DordarioImage homeTimeHour24 = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour24);
			DordarioImage funcHand = CreateParts(WatchMode.CasioMenu, mHand_Function);
			CreateParts(WatchMode.CasioMenu, mFace_HourMinuteGaugeLayer);
			CreateParts(WatchMode.CasioMenu, mFace_TokijiLayer);
			DordarioImage homeTimeHour12 = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeHour12);
			DordarioImage homeTimeMinute = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeMinute);
			DordarioImage homeTimeSecond = CreateParts(WatchMode.CasioMenu, mHand_HomeTimeSecond);
			// The effect layer is likewise created per sub-mode, with the blue connection guide in
			// GuideTop_Preconnect.
			CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mFace_EffectLayer);
			CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mFace_EffectLayer);
			CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_StatusTop, mFace_EffectLayer);
			CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_WorldTimeTop, mFace_EffectLayer);
			// The buttons exist only in the two GuideTop sub-modes; StatusTop and WorldTimeTop get
			// none.
			CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Preconnect, mBody_Buttons);
			CreatePartsFromListAndSetModChgLst(WatchMode.CasioMenu_GuideTop_Postconnect, mBody_Buttons);

			// The hands were created once, so one dictionary instance holds them and is shared by
			// reference by all four menu sub-modes below.
			Dictionary<HandType, DordarioImage> handSet = new Dictionary<HandType, DordarioImage>
			{
				{ HandType.Datewheel,           dateWheel },
				{ HandType.WorldTimeHour24, worldTimeHour24 },
				{ HandType.WorldTimeHour12, worldTimeHour12 },
				{ HandType.WorldTimeMinute, worldTimeMinute },
				{ HandType.Function1,            funcHand },
				{ HandType.HomeTimeHour24,  homeTimeHour24 },
				{ HandType.HomeTimeHour12,  homeTimeHour12 },
				{ HandType.HomeTimeMinute,  homeTimeMinute },
				{ HandType.HomeTimeSecond,  homeTimeSecond }
			};
			// Add throws on a duplicate key. This cannot happen here, because the map is new on
			// each construction and this method runs once per view.
			mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Preconnect, handSet);
			mModeChangeHandSetMap.Add(WatchMode.CasioMenu_GuideTop_Postconnect, handSet);
			mModeChangeHandSetMap.Add(WatchMode.CasioMenu_StatusTop, handSet);
			mModeChangeHandSetMap.Add(WatchMode.CasioMenu_WorldTimeTop, handSet);
		}

		protected override void InitWatch_forAdjustHand()
		{
			mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();

			// These five sub-modes each get their own copy of every layer except the dial text.
			WatchMode[] adjustModes =
			{
				WatchMode.AdjustHand_Select,
				WatchMode.AdjustHand_Execute_Hand1,
				WatchMode.AdjustHand_Execute_Hand2_3_4_6,
				WatchMode.AdjustHand_Execute_Hand5,
				WatchMode.AdjustHand_Execute_Hand7_8_9
			};

			Dictionary<WatchMode, Dictionary<HandType, DordarioImage>> handSets = new Dictionary<WatchMode, Dictionary<HandType, DordarioImage>>();
			foreach (WatchMode mode in adjustModes)
			{
				// Empty inner maps are created first, because the assignments below index
				// handSets[mode], which would throw KeyNotFoundException for a missing mode.
				handSets[mode] = new Dictionary<HandType, DordarioImage>();
			}

			// All five copies of one layer are created before the next layer starts, which keeps
			// the layer order the same as in the menu setup; each copy is registered under its own
			// sub-mode.
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.Datewheel] = CreatePartsAndSetModChgLst(mode, mFace_DateWheel);
			}
			// The dial text is built once, for the top-level AdjustHand mode, and is shared by all
			// five sub-modes.
			CreatePartsFromList(WatchMode.AdjustHand, mFace_MojibanLayer);
			foreach (WatchMode mode in adjustModes)
			{
				CreatePartsAndSetModChgLst(mode, mFace_24hBaseLayer);
			}
			foreach (WatchMode mode in adjustModes)
			{
				CreatePartsAndSetModChgLst(mode, mFace_FuncBaseLayer);
			}
			foreach (WatchMode mode in adjustModes)
			{
				CreatePartsAndSetModChgLst(mode, mFace_WTBaseLayer);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.WorldTimeHour24] = CreatePartsAndSetModChgLst(mode, mHand_WorldTimeHour24);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.WorldTimeHour12] = CreatePartsAndSetModChgLst(mode, mHand_WorldTimeHour12);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.WorldTimeMinute] = CreatePartsAndSetModChgLst(mode, mHand_WorldTimeMinute);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.HomeTimeHour24] = CreatePartsAndSetModChgLst(mode, mHand_HomeTimeHour24);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.Function1] = CreatePartsAndSetModChgLst(mode, mHand_Function);
			}
			foreach (WatchMode mode in adjustModes)
			{
				CreatePartsAndSetModChgLst(mode, mFace_HourMinuteGaugeLayer);
			}
			foreach (WatchMode mode in adjustModes)
			{
				CreatePartsAndSetModChgLst(mode, mFace_TokijiLayer);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.HomeTimeHour12] = CreatePartsAndSetModChgLst(mode, mHand_HomeTimeHour12);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.HomeTimeMinute] = CreatePartsAndSetModChgLst(mode, mHand_HomeTimeMinute);
			}
			foreach (WatchMode mode in adjustModes)
			{
				handSets[mode][HandType.HomeTimeSecond] = CreatePartsAndSetModChgLst(mode, mHand_HomeTimeSecond);
			}

			// Each sub-mode gets its own hand set, since every sub-mode owns separate hand images.
			foreach (WatchMode mode in adjustModes)
			{
				mModeChangeHandSetMap.Add(mode, handSets[mode]);
			}
		}

		protected override void InitWatch_forGuideCategory()
		{
			// Builds only the three guide buttons. The display mode is not set here;
			// ChangeGuideCategory sets it later.
			mModeChangeImageListMap = new Dictionary<WatchMode, List<DordarioImage>>();
			CreatePartsFromList(WatchMode.GuideCategory, mBody_Buttons);
		}

		protected override void InitWatch_forBlutoothOn()
		{
			// A single display mode, so parts are created with CreateParts and no per-mode list.
			// The tables give white home-time hands and the blue connection guide for
			// BtOnGuidance.
			mCurrentWatchDisplayMode = WatchMode.BtOnGuidance;

			DordarioImage dateWheel = CreateParts(mCurrentWatchDisplayMode, mFace_DateWheel);
			CreatePartsFromList(mCurrentWatchDisplayMode, mFace_MojibanLayer);
			CreateParts(mCurrentWatchDisplayMode, mFace_24hBaseLayer);
			CreateParts(mCurrentWatchDisplayMode, mFace_FuncBaseLayer);
			CreateParts(mCurrentWatchDisplayMode, mFace_WTBaseLayer);
			DordarioImage worldTimeHour24 = CreateParts(mCurrentWatchDisplayMode, mHand_WorldTimeHour24);
			DordarioImage worldTimeHour12 = CreateParts(mCurrentWatchDisplayMode, mHand_WorldTimeHour12);
			DordarioImage worldTimeMinute = CreateParts(mCurrentWatchDisplayMode, mHand_WorldTimeMinute);
			DordarioImage homeTimeHour24 = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeHour24);
			DordarioImage funcHand = CreateParts(mCurrentWatchDisplayMode, mHand_Function);
			CreateParts(mCurrentWatchDisplayMode, mFace_HourMinuteGaugeLayer);
			CreateParts(mCurrentWatchDisplayMode, mFace_TokijiLayer);
			DordarioImage homeTimeHour12 = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeHour12);
			DordarioImage homeTimeMinute = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeMinute);
			DordarioImage homeTimeSecond = CreateParts(mCurrentWatchDisplayMode, mHand_HomeTimeSecond);
			CreatePartsFromList(mCurrentWatchDisplayMode, mFace_EffectLayer);
			CreatePartsFromList(mCurrentWatchDisplayMode, mBody_Buttons);

			Dictionary<HandType, DordarioImage> handSet = new Dictionary<HandType, DordarioImage>
			{
				{ HandType.Datewheel,           dateWheel },
				{ HandType.WorldTimeHour24, worldTimeHour24 },
				{ HandType.WorldTimeHour12, worldTimeHour12 },
				{ HandType.WorldTimeMinute, worldTimeMinute },
				{ HandType.HomeTimeHour24,  homeTimeHour24 },
				{ HandType.Function1,            funcHand },
				{ HandType.HomeTimeHour12,  homeTimeHour12 },
				{ HandType.HomeTimeMinute,  homeTimeMinute },
				{ HandType.HomeTimeSecond,  homeTimeSecond }
			};
			// Registers the one hand set under BtOnGuidance only.
			mModeChangeHandSetMap.Add(mCurrentWatchDisplayMode, handSet);
		}

		protected override void InitWatchModelResources()
		{
			// Maps each PartsId to its image resource name, with each id added once, since Add
			// throws on a repeat.
			mPartsResources.Add(PartsId.L31_w_guide_btns1, "qx_mj6_watch_guide_btns1");
			mPartsResources.Add(PartsId.L30_w_guide_btns3, "qx_mj6_watch_guide_btns3");
			mPartsResources.Add(PartsId.L29_w_guide_btns4, "qx_mj6_watch_guide_btns4");
			mPartsResources.Add(PartsId.L28_w_guide_btnsr, "qx_mj6_watch_guide_btnsr");
			mPartsResources.Add(PartsId.L26_w_guide_connect, "qx_mj6_watch_guide_connect");
			mPartsResources.Add(PartsId.L26_w_guide_connect_blue, "qx_mj6_watch_guide_connect_blue");
			mPartsResources.Add(PartsId.L25_w_hand_main_h, "qx_mj6_watch_hand_main_h");
			mPartsResources.Add(PartsId.L25_w_hand_main_h_white, "qx_mj6_watch_hand_main_h_wh");
			mPartsResources.Add(PartsId.L24_w_hand_main_m, "qx_mj6_watch_hand_main_m");
			mPartsResources.Add(PartsId.L24_w_hand_main_m_white, "qx_mj6_watch_hand_main_m_wh");
			mPartsResources.Add(PartsId.L23_w_hand_main_s, "qx_mj6_watch_hand_main_s");
			mPartsResources.Add(PartsId.L23_w_hand_main_s_white, "qx_mj6_watch_hand_main_s_wh");
			mPartsResources.Add(PartsId.L21_w_tokiji, "qx_mj6_watch_tokiji");
			mPartsResources.Add(PartsId.L21_w_tokiji_white, "qx_mj6_watch_tokiji_wh");
			mPartsResources.Add(PartsId.L20_w_hand_cal, "qx_mj6_watch_hand_mode");
			mPartsResources.Add(PartsId.L20_w_hand_cal_white, "qx_mj6_watch_hand_mode_wh");
			mPartsResources.Add(PartsId.L19_w_hand_24, "qx_mj6_watch_hand_24");
			mPartsResources.Add(PartsId.L19_w_hand_24_white, "qx_mj6_watch_hand_24_wh");
			mPartsResources.Add(PartsId.L18_w_hand_wt_m, "qx_mj6_watch_hand_wt_m");
			mPartsResources.Add(PartsId.L18_w_hand_wt_m_white, "qx_mj6_watch_hand_wt_m_wh");
			mPartsResources.Add(PartsId.L17_w_hand_wt_h, "qx_mj6_watch_hand_wt_h");
			mPartsResources.Add(PartsId.L17_w_hand_wt_h_white, "qx_mj6_watch_hand_wt_h_wh");
			mPartsResources.Add(PartsId.L16_w_hand_pa, "qx_mj6_watch_hand_ap");
			mPartsResources.Add(PartsId.L16_w_hand_pa_white, "qx_mj6_watch_hand_ap_wh");
			mPartsResources.Add(PartsId.L15_w_base_wt, "qx_mj6_watch_base_wt");
			mPartsResources.Add(PartsId.L15_w_base_wt_blue, "qx_mj6_watch_base_wt_blue");
			mPartsResources.Add(PartsId.L14_w_base_cal, "qx_mj6_watch_base_mode");
			mPartsResources.Add(PartsId.L14_w_base_cal_blue, "qx_mj6_watch_base_mode_blue");
			mPartsResources.Add(PartsId.L13_w_base_24, "qx_mj6_watch_base_24");
			mPartsResources.Add(PartsId.L13_w_base_24_blue, "qx_mj6_watch_base_24_blue");
			mPartsResources.Add(PartsId.L10_w_gage_hour_minute, "qx_mj6_watch_gage_hour_minute");
			mPartsResources.Add(PartsId.L10_w_gage_hour_minute_white, "qx_mj6_watch_gage_hour_minute_wh");
			mPartsResources.Add(PartsId.L9_w_mojiban, "qx_mj6_watch_mojiban");
			mPartsResources.Add(PartsId.L8_w_mojiban_black, "qx_mj6_watch_mojiban_black");
			mPartsResources.Add(PartsId.L7_w_datewheel, "qx_mj6_watch_datewheel");
			mPartsResources.Add(PartsId.L7_w_datewheel_blue, "qx_mj6_watch_datewheel_blue");
			mPartsResources.Add(PartsId.L5_w_base, "qx_mj6_watch_base");
			mPartsResources.Add(PartsId.L4_w_bg, "qx_mj6_watch_bg");
		}

		// 表示切替時の角度調整用の値 //

		private static class DayWheelAngles
		{
			/// <summary>
			/// The date wheel has 31 equal steps of 360 / 31 ≈ 11.613°, and day 1 sits at step 0,
			/// that is 0°.
			/// </summary>
			private const double DEGREE_CIRCLE = 360;
			private const int    STEP_COUNT    = 31;
			private const int    FIRST_SCALE   = 0;
			internal const double SCALE_ANGLE = DEGREE_CIRCLE / STEP_COUNT;
			internal const double FIRST_ANGLE = FIRST_SCALE * SCALE_ANGLE;
		}

		private static class FuncHandAngles
		{
			/// <summary>
			/// The function dial has 60 steps of 6°. Weekdays are 3 steps apart, giving WEEK_SCALE
			/// = 18°, and Sunday is at step 51: 51 × 360 / 60 = 306°.
			/// </summary>
			private const double DEGREE_CIRCLE = 360;
			private const int    STEP_COUNT    = 60;
			private const int    SUN_SCALE     = 51;
			internal const double WEEK_SCALE = DEGREE_CIRCLE / STEP_COUNT * 3;
			internal const double SUN_ANGLE = SUN_SCALE * DEGREE_CIRCLE / STEP_COUNT;
		}

		/// <summary>パーツオブジェクト QXMJ6用</summary>
		private class WPartsQXMJ6 : wParts
		{
			// コンストラクタ //
			internal WPartsQXMJ6(PartsCate aPartCategory) : base(aPartCategory)
			{
				// Sets size and offset by category. Most branches copy mSize into Width and
				// Height; GuideButton sets Width and Height directly without mSize; the default
				// branch sets only the offsets, leaving the size to the object initializer.
				switch (aPartCategory)
				{
					case PartsCate.Face :
						mSize   = 180.0;
						OffsetX = 0.0;
						OffsetY = 0.0;
						Width  = mSize;
						Height = mSize;
						break;

					case PartsCate.WorldTimeWindow :
						mSize   = 70.0;
						OffsetX = 0.0;
						OffsetY = 38; // +38
						Width  = mSize;
						Height = mSize;
						break;

					case PartsCate.WorldTimeHands :
						mSize   = 46.0;
						OffsetX = 0.0;
						OffsetY = 38; // +38
						Width  = mSize;
						Height = mSize;
						break;

					case PartsCate.HomeTime24hWindow :
					case PartsCate.HomeTime24hHand :
						mSize   = 50.0;
						OffsetX = 0.0;
						OffsetY = -38; // -38
						Width  = mSize;
						Height = mSize;
						break;

					case PartsCate.FunctionWindow :
					case PartsCate.FunctionHand :
						mSize   = 54.0;
						OffsetX = -38; // -38
						OffsetY = 0.0;
						Width  = mSize;
						Height = mSize;
						break;

					case PartsCate.WorldTime24hHand :
						mSize   = 17.0;
						OffsetX = 26.5;
						OffsetY = 26.0;
						Width  = mSize;
						Height = mSize;
						break;

					case PartsCate.HomeTimeHands :
						mSize   = 136.0;
						OffsetX = 0.0;
						OffsetY = 0.0;
						Width  = mSize;
						Height = mSize;
						break;

					case PartsCate.GuideButton :
						OffsetX = 0.0;
						OffsetY = 0.0;
						Width  = 244.0;
						Height = 150.0;
						break;
					default :
						OffsetX = 0.0;
						OffsetY = 0.0;
						break;

				}
			}

		}

	}

}
