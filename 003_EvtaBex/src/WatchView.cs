/*
 * Builds an analog watch face on a Xamarin.Forms RelativeLayout from image parts and drives its
 * hands, its per-mode part sets and its flash effects. Create picks a model subclass, which
 * supplies the abstract hand lists and flash size and fills the shared maps. Those maps are
 * mPartsResources (part id to file), mModeChangeHandSetMap (mode to hand images) and
 * mModeChangeImageListMap (mode to images shown only in that mode). Update turns times into
 * HandAngles and rotates the hand images of the current display mode. The mode-change methods copy
 * hand rotations between modes, then switch visibility at once or cross-fade by opacity.
 */
using System;
using System.Collections.Generic;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;
using System.Resources;

namespace EvtaBex
{
	/// <summary>
	/// Subclasses must set mWatchBody before adding any part, because every position constraint is
	/// measured from it, and must create the maps before the mode and hand methods run.
	/// </summary>
	abstract class WatchView : RelativeLayout, IDordarioWorldtimeWatchView
    {
		internal const double MY_WIDTH = 270;
		internal const double MY_HEIGHT = 420;
		const uint MANUALLY_ADJUSTED = 0xFFFB;
		
		/// <summary>
		/// Maps each part id to the image file name that GetImageSource hands to new images.
		/// </summary>
		protected Dictionary<PartsId, string> mPartsResources;

		internal DordarioImage BodyImage { get { return mWatchBody; } }
		protected DordarioImage mWatchBody;
		protected DordarioShapeView mWatchFaceFlash;
		/// <summary>
		/// Zero here; model subclasses override BODY_WIDTH and BODY_HEIGHT.
		/// </summary>
		internal virtual double BODY_WIDTH { get { return (0); } }
		internal virtual double BODY_HEIGHT { get { return (0); } }
		
		/// <summary>
		/// mCurrentWatchMode gates menu mode changes and selects the hand set for flashing, while
		/// mCurrentWatchDisplayMode selects which hand set Update and AdjustHand rotate.
		/// </summary>
		protected WatchMode mCurrentWatchMode;
		protected WatchMode mCurrentWatchDisplayMode;
	  	protected System.DateTime mHomeCityDateTime;
	  	protected System.DateTime mWorldCityDateTime;
		/// <summary>
		/// Per display mode, the hand images by type; a mode with no entry makes the time and hand
		/// methods return without doing anything.
		/// </summary>
		protected Dictionary<WatchMode, Dictionary<HandType, DordarioImage>> mModeChangeHandSetMap;
		/// <summary>
		/// Images listed under a mode are shown only while that mode is displayed; parts added
		/// without registering here stay visible through mode changes.
		/// </summary>
		protected Dictionary<WatchMode, List<DordarioImage>> mModeChangeImageListMap;
		/// <summary>
		/// Fade cache keyed by image file name, built by FadeWatchMode for the pair
		/// mWatchModeFrom/mWatchModeTo; Default in both marks the cache as empty.
		/// </summary>
		protected Dictionary<string, DordarioImage> mImageMapFrom;
		protected Dictionary<string, DordarioImage> mImageMapTo;
		protected WatchMode mWatchModeFrom = WatchMode.Default;
		protected WatchMode mWatchModeTo   = WatchMode.Default;
		
		/// <summary>
		/// Hand types whose rotation CopyHandsRotation carries from one mode's hand set to the
		/// next.
		/// </summary>
		protected abstract List<HandType> HandTypes();
		/// <summary>
		/// Hand types that FlashHands tints.
		/// </summary>
		protected abstract List<HandType> FlashHandTypes();
		/// <summary>
		/// Diameter of the white oval built by AddChildrenRelativeWatchBodyForFlashLayer.
		/// </summary>
		protected abstract double FlashGlassSize();

		protected abstract void InitWatchModelResources();
		
		/// <summary>
		/// Default (99) serves both as the fallback key in the part lookups and as the "no mode"
		/// marker for the fade cache and GetWatchDisplayMode.
		/// </summary>
		internal enum WatchMode
		{
			CasioMenu = 0,   
			CasioMenu_GuideTop_Preconnect,
			CasioMenu_GuideTop_Postconnect,
			CasioMenu_StatusTop,           
			CasioMenu_WorldTimeTop,        
			AdjustHand,                    
			AdjustHand_Select,             
			AdjustHand_Execute_Hand1,
			AdjustHand_Execute_Hand1_2_3,
			AdjustHand_Execute_Hand1_2_6,
			AdjustHand_Execute_Hand2_3_4_6,
			AdjustHand_Execute_Hand2_3_4_7,
			AdjustHand_Execute_Hand3_4_5_7,
			AdjustHand_Execute_Hand4,
			AdjustHand_Execute_Hand5 ,
			AdjustHand_Execute_Hand6_8_9,
			AdjustHand_Execute_Hand7_8_9,
			AdjustHand_Execute_Hand8,
			AdjustHand_Execute_Hand9,
			AdjustHand_Execute_Hand10,
			GuideCategory,
			GuideCate_WorldTime,			
			GuideCate_StopWatch,
			BtOnGuidance,
			GuideDetail_TimeRecept,
			GuideDetail_Connect,
			GuideDetail_ModeChange,
			Default = 99,
		}

		/// <summary>
		/// The category alone fixes a part's default size and offset in the wParts constructor and
		/// decides IsFaceParts and IsFlashHands.
		/// </summary>
		protected enum PartsCate
		{
			 Face  = 0,
			 WorldTimeWindow,   
			 HomeTime24hWindow,   
			 FunctionWindow,         
			 FunctionHand,        
			 WorldTime24hHand, 
			 WorldTimeHands,          
			 HomeTime24hHand,
			 HomeTimeHands,
			 GuideButton,             
			 WatchOutSide,
			 WatchOuterSmall,
			 Outer = 99,
		}

		protected enum PartsId
		{
			L99_w_overlay_sample = 0, 
			L31_w_guide_btns1, 
			L31_w_guide_btns1s, 
			L31_w_guide_btns2, 
			L30_w_guide_btns3, 
			L29_w_guide_btns4, 
			L28_w_guide_btnsr, 
			L28_w_guide_btnsr_01, 
			L28_w_guide_btnsr_02, 
			L27w_guide_connect_gradation, 
			L26_w_guide_connect, 
			L26_w_guide_connect_blue, 
			L25_w_hand_main_s, 
			L25_w_hand_main_s_white, 
			L25_w_hand_main_h, 
			L25_w_hand_main_h_white, 
			L24_w_hand_main_m, 
			L24_w_hand_main_m_white, 
			L23_w_hand_main_h, 
			L23_w_hand_main_h_white, 
			L23_w_hand_main_s, 
			L23_w_hand_main_s_white, 
			L22_w_guide_connect, 
			L22_w_tokiji, 
			L21_w_tokiji, 
			L21_w_tokiji_black, 
			L21_w_tokiji_white, 
			L20_w_hand_cal, 
			L20_w_hand_cal_white, 
			L19_w_hand_24, 
			L19_w_hand_24_white, 
			L18_w_hand_wt_m, 
			L18_w_hand_wt_m_white, 
			L17_w_hand_wt_h, 
			L17_w_hand_wt_h_white, 
			L16_w_hand_pa, 
			L16_w_hand_pa_white, 
			L15_w_base_wt, 
			L15_w_base_wt_blue, 
			L14_w_base_cal, 
			L14_w_base_cal_blue, 
			L14_w_base_cal_guide, 
			L13_w_base_24, 
			L13_w_base_24_blue, 
			L12_w_worldwindow, 
			L12_w_worldwindow_blue, 
			L12_w_worldwindow_zure, 
			L11_w_datewindow, 
			L11_w_datewindow_blue, 
			L11_w_datewindow_zure, 
			L10_w_gage_hour_minute, 
			L10_w_gage_hour_minute_white, 
			L9_w_mojiban, 
			L8_w_mojiban_black, 
			L7_w_datewheel, 
			L7_w_datewheel_blue, 
			L7_w_datewheel_zure, 
			L6_w_worldwheel, 
			L6_w_worldwheel_blue, 
			L6_w_worldwheel_zure, 
			L5_w_base, 
			L4_w_bg, 
			L4_w_bg_01, 
			L4_w_bg_02, 
			L3_w_guide_btns4, 
			L2_w_guide_btns3, 
			L1_w_guide_btns1, 
			L0_w_blank,
		}

		/// <summary>
		/// Describes one image part: which resource, how big, and where it sits as an offset from
		/// the centre of the watch body.
		/// </summary>
		protected class wParts
		{
			protected PartsCate mPartsCategory;
			protected double mSize;

			internal PartsCate PartCategory { get { return( mPartsCategory ); } }
			internal double OffsetX { get; set;}
			internal double OffsetY { get; set;}
			internal PartsId ResId { get; set;}
			internal double Opacity { get; set;}
			internal double Rotation { get; set;}
			internal double Width { get; set;}
			internal double Height { get; set;}

			/// <summary>
			/// True for the face and the three windows, and also for FunctionHand, although that
			/// category is a hand.
			/// </summary>
			internal virtual bool IsFaceParts 
			{
				get { return ( mPartsCategory == PartsCate.Face || 
				               mPartsCategory == PartsCate.WorldTimeWindow || 
				               mPartsCategory == PartsCate.HomeTime24hWindow || 
				               mPartsCategory == PartsCate.FunctionWindow || 
				               mPartsCategory == PartsCate.FunctionHand ); }
			}

			/// <summary>
			/// The four time-hand categories; CreatePartsImage gives these a white mono filter so
			/// FlashHands can tint them. FunctionHand is not among them.
			/// </summary>
			internal virtual bool IsFlashHands 
			{
				get { return ( mPartsCategory == PartsCate.WorldTime24hHand || 
				         			   mPartsCategory == PartsCate.WorldTimeHands	|| 
				         			   mPartsCategory == PartsCate.HomeTime24hHand || 
				         			   mPartsCategory == PartsCate.HomeTimeHands	); }
			}
			
			/// <summary>
			/// Sizes are square and offsets are measured from the body centre. Example:
			/// WorldTimeWindow is 70 by 70, shifted 39.5 down, and HomeTime24hWindow is 56 by 56,
			/// shifted 39 up. GuideButton fills the whole view size (270 by 420). Categories that
			/// reach the default case keep Width and Height at 0 until the caller sets them.
			/// </summary>
			internal wParts(PartsCate parts_category)
			{
				mPartsCategory = parts_category;
				Opacity = 1;

				switch( parts_category )
				{
					case PartsCate.Face:
						mSize   = 196;
						OffsetX = 0;
						OffsetY = 0;
						Width   = mSize;
						Height  = mSize;
						break;
					case PartsCate.WorldTimeWindow:
					case PartsCate.WorldTimeHands:
						mSize   = 70;
						OffsetX = 0;
						OffsetY = 39.5;
						Width   = mSize;
						Height  = mSize;
						break;
					case PartsCate.HomeTime24hWindow: 
					case PartsCate.HomeTime24hHand:
						mSize   = 56;
						OffsetX = 0;
						OffsetY = -39;
						Width   = mSize;
						Height  = mSize;
						break;
					case PartsCate.FunctionWindow:
					case PartsCate.FunctionHand:
						mSize   = 64;
						OffsetX = -39; 
						OffsetY = 0;
						Width   = mSize;
						Height  = mSize;
						break;
					case PartsCate.WorldTime24hHand:
						mSize   = 18;
						OffsetX = -25.5;
						OffsetY = 28.5;
						Width   = mSize;
						Height  = mSize;
						break;
					case PartsCate.HomeTimeHands:
						mSize   = 146; 
						OffsetX = 0;
						OffsetY = 0;
						Width   = mSize;
						Height  = mSize;
						break;
					case PartsCate.GuideButton:
						OffsetX = 0;
						OffsetY = 0;
						Width   = MY_WIDTH;
						Height  = MY_HEIGHT;
						break;
					case PartsCate.WatchOutSide:
						mSize   = 196;
						OffsetX = 0;
						OffsetY = 0;
						Width   = mSize;
						Height  = mSize;
						break;
					default:
						OffsetX = 0;
						OffsetY = 0;
						break;
				}
			}
		}


		/// <summary>
		/// Picks the subclass for the model; any other model gets the QXMJ3 view with
		/// IsVisibleOverlay turned on.
		/// </summary>
		public static WatchView Create(WatchConstants.WatchModel aWatchModel, WatchView.WatchMode aWatchMode)
		{
			switch (aWatchModel)
			{
				case WatchConstants.WatchModel.QXMJ3:
					return new WatchViewQXMJ3(aWatchMode);
				case WatchConstants.WatchModel.QXMJ5:
					return new WatchViewQXMJ5(aWatchMode);
				case WatchConstants.WatchModel.QXMJ6:
					return new WatchViewQXMJ6(aWatchMode);
				case WatchConstants.WatchModel.QXMJ7:
					return new WatchViewQXMJ7(aWatchMode);
				case WatchConstants.WatchModel.QXMJ8:
					return new WatchViewQXMJ8(aWatchMode);
				default:
					return new WatchViewQXMJ3(aWatchMode) {
						IsVisibleOverlay = true,
					};
			}
		}


		protected WatchView()
		{
		}
		
		protected WatchView(WatchMode aWatchMode)
		{
		}
		
		/// <summary>
		/// Home hands are set before world hands; each step returns early, without storing its
		/// time, if the current display mode has no hand set.
		/// </summary>
		public virtual void Update(System.DateTime hometime, System.DateTime worldtime)
		{	
			AdJustHandsHomeTime(hometime);
			AdJustHandsWorldTime(worldtime);
		}


		/// <summary>
		/// Besides the four home hands, this also turns the date wheel and the Function1 hand,
		/// using angles from the virtual day and weekday methods, which return 0 unless a model
		/// overrides them.
		/// </summary>
		protected virtual void AdJustHandsHomeTime(System.DateTime aDateTime)
		{
			var hand_map = GetHandMap(mCurrentWatchDisplayMode);
			if (hand_map == null)
			{
				return;
			}
			mHomeCityDateTime = aDateTime;
			HandAngles angles = new HandAngles(aDateTime);
			double date_angle = GetDateWheelAngle(aDateTime.Day);
			double calendar_angle = GetCalendarAngle(aDateTime.DayOfWeek);

			ChangeImageAngle(hand_map, HandType.HomeTimeHour24, angles.Hour24Angle);
			ChangeImageAngle(hand_map, HandType.HomeTimeHour12, angles.Hour12Angle);
			ChangeImageAngle(hand_map, HandType.HomeTimeMinute, angles.MinuteAngle);
			ChangeImageAngle(hand_map, HandType.HomeTimeSecond, angles.SecondAngle);
			ChangeImageAngle(hand_map, HandType.Datewheel, date_angle);
			ChangeImageAngle(hand_map,  HandType.Function1, calendar_angle);
		}


		protected virtual void AdJustHandsWorldTime(System.DateTime aDateTime)
		{
			var hand_map = GetHandMap(mCurrentWatchDisplayMode);
			if (hand_map == null)
			{
				return;
			}
			mWorldCityDateTime = aDateTime;
			HandAngles angles = new HandAngles(aDateTime);

			ChangeImageAngle(hand_map, HandType.WorldTimeHour24, angles.Hour24Angle);
			ChangeImageAngle(hand_map, HandType.WorldTimeHour12, angles.Hour12Angle);
			ChangeImageAngle(hand_map, HandType.WorldTimeMinute, angles.MinuteAngle);
		}


		/// <summary>
		/// Sets one hand to a given angle in degrees, on the current display mode's hand set only.
		/// </summary>
		internal virtual void AdjustHand(HandType hand_type, double angle)
		{
			var hand_map = GetHandMap(mCurrentWatchDisplayMode);
			if (hand_map == null)
			{
				return;
			}
			ChangeImageAngle(hand_map, hand_type, angle);
		}


		internal virtual void AdjustWorldCity(City aCity)
		{
		}


		internal virtual void AdjustHomeCity(City aCity)
		{
		}


		/// <summary>
		/// The wheel, date, calendar and function-disk angle methods all return 0 here and are
		/// meant to be overridden per model.
		/// </summary>
		internal virtual double GetWorldWheelAngle(City aCity)
		{
			return (0);
		}


		internal virtual double GetDateWheelAngle(int aDay)
		{
			return (0);
		}


		internal virtual double GetCalendarAngle(DayOfWeek aDayOfWeek)
		{
			return (0);
		}


		protected virtual double GetFuncDiskAngle(CityId city_id)
		{
			return (0);
		}
		

		/// <summary>
		/// Turns a clock time into rotation angles in degrees, with the 24-hour, hour and minute
		/// hands also moving between marks as the smaller units advance.
		/// </summary>
		protected class HandAngles
		{
			internal double Hour24Angle { get; set;}
			internal double Hour12Angle { get; set;}
			internal double MinuteAngle { get; set;}
			internal double SecondAngle { get; set;}
			internal System.DateTime Time { get; set;}
			
			internal enum HWType { HomeTime = 0, WorldTime, AdjustHand, StopWatch };

			public HandAngles(int hours, int minutes, int seconds) 
			{
				CalcAngles(hours, minutes, seconds);
			}

			/// <summary>
			/// Fixed preset times per use; an unknown type leaves every angle at 0 and Time at its
			/// default.
			/// </summary>
			public HandAngles(HWType init_type) 
			{
				switch( init_type )
				{
					case HWType.HomeTime:
						CalcAngles(22, 8, 36);
						break;
					case HWType.WorldTime:
						CalcAngles(13, 8, 36);
						break;
					case HWType.AdjustHand:
						CalcAngles(13, 8, 0);
						break;
					case HWType.StopWatch:
						CalcAngles(0, 0, 0);
						break;
					default:
						break;
				}
			}

			public HandAngles(System.DateTime date_time) 
			{
				CalcAngles(date_time.Hour, date_time.Minute, date_time.Second);
			}

			/// <summary>
			/// Worked example for 22:08:36: Hour24 = 330 + 2 = 332, Hour12 = 30·10 + 4 = 304,
			/// Minute = 48 + 3.6 = 51.6, Second = 216. Time carries the same clock time on day 1 of
			/// year 1.
			/// </summary>
			protected void CalcAngles(int hours, int minutes, int seconds)
			{
				// Degree = Time * Degree-Each-Unit + Minite/Second * Degree-Each-Minore-Unit
				this.Hour24Angle = 15 * (hours) + 0.25 * (minutes);
				this.Hour12Angle = 30 * (hours % 12) + 0.5 * (minutes);
				this.MinuteAngle = 6 * (minutes) + 0.1 * (seconds);
				this.SecondAngle = 6 * (seconds);
				this.Time        = new System.DateTime(1, 1, 1, hours, minutes, seconds);
			}
		}

		/// <summary>
		/// Values start at 1 and rise by one in declaration order, so c_UNKNOWN is the largest.
		/// </summary>
		protected enum CityId
		{
			 c_UTC = 0x01, 
			 c_LON, 
			 c_PAR, 
			 c_ATH, 
			 c_JED, 
			 c_THR, 
			 c_DXB, 
			 c_KBL, 
			 c_KHI, 
			 c_DEL, 
			 c_KTM, 
			 c_DAC, 
			 c_RGN, 
			 c_BKK, 
			 c_HKG, 
			 c_FNJ, 
			 c_EUC, 
			 c_TYO, 
			 c_ADL, 
			 c_SYD, 
			 c_LDH, 
			 c_NOU, 
			 c_WLG, 
			 c_CHT, 
			 c_TBU, 
			 c_CXI, 
			 c_BAR, 
			 c_PPG, 
			 c_HNL, 
			 c_NHV, 
			 c_ANC, 
			 c_LAX, 
			 c_DEN, 
			 c_CHI, 
			 c_NYC, 
			 c_YHZ, 
			 c_YYT, 
			 c_RIO,
			 c_FEN,
			 c_RAI,
			 c_UNKNOWN
		}

		/// <summary>
		/// Does nothing unless the watch is in the menu mode. The copy runs before the visibility
		/// switch so the new mode's hands appear at the old hands' angles. The fade cache is
		/// cleared afterwards so that the next FadeWatchMode call rebuilds it for a new pair.
		/// </summary>
		internal virtual void ChangeCasioMenuMode(WatchMode aWatchMode)
		{
			if (mCurrentWatchMode != WatchMode.CasioMenu)
			{
				return;
			}
			var displayModeOld = mCurrentWatchDisplayMode;

			mCurrentWatchDisplayMode = aWatchMode;

            // CasioMenuモードの切り替えに伴うHand角度の変更
			CopyHandsRotation(displayModeOld, aWatchMode);
			ChangePartsVisibleProperty(aWatchMode);

			mWatchModeFrom = WatchMode.Default;
			mWatchModeTo   = WatchMode.Default;
			if (mImageMapFrom != null)
			{
				mImageMapFrom.Clear();
				mImageMapFrom = null;
			}
			if (mImageMapTo != null)
			{
				mImageMapTo.Clear();
				mImageMapTo = null;
			}
		}


		/// <summary>
		/// Meant to be called repeatedly with aProgress rising from 0 toward 1. The display mode
		/// itself is not changed; ChangeCasioMenuMode does that when the fade ends.
		/// </summary>
		internal virtual void FadeCasioMenuMode(WatchMode aWatchMode, double aProgress)
		{
			CopyHandsRotation(mCurrentWatchDisplayMode, aWatchMode);
			FadeWatchMode(mCurrentWatchDisplayMode, aWatchMode, aProgress);
		}
		

		/// <summary>
		/// The file-keyed maps are rebuilt only when the mode pair changes, so later calls with the
		/// same pair only set opacities. Two images with the same file under one mode would make
		/// Dictionary.Add throw. Images shared by both modes keep their opacity. At aProgress 0.25,
		/// images only in the source mode get 0.75 and images only in the target mode get 0.25.
		/// Source-only images are not hidden here, even at 1.
		/// </summary>
		private void FadeWatchMode(WatchMode aDisplayModeFrom, WatchMode aDisplayModeTo, double aProgress)
		{
			if ((mWatchModeFrom != aDisplayModeFrom) || (mWatchModeTo != aDisplayModeTo))
			{
				Log.Debug("WatchView", "FadeWatchMode() : aDisplayModeFrom={0}, aDisplayModeTo={1}, aProgress={2}", aDisplayModeFrom, aDisplayModeTo, aProgress);
				mWatchModeFrom = aDisplayModeFrom;
				mImageMapFrom = new Dictionary<string, DordarioImage>();
				List<DordarioImage> modeFromImageList;
				if (mModeChangeImageListMap.TryGetValue(aDisplayModeFrom, out modeFromImageList))
				{
					for (var i=0; i<modeFromImageList.Count; i++)
					{
						var item = modeFromImageList[i];
						var fis = item.Source as FileImageSource;
						mImageMapFrom.Add(fis.File, item);
					}
				}
				
				mWatchModeTo = aDisplayModeTo;
				mImageMapTo = new Dictionary<string, DordarioImage>();
				List<DordarioImage> modeToImageList;
				if (mModeChangeImageListMap.TryGetValue(aDisplayModeTo, out modeToImageList))
				{
					for (var i=0; i<modeToImageList.Count; i++)
					{
						var item = modeToImageList[i];
						var fis = item.Source as FileImageSource;
						mImageMapTo.Add(fis.File, item);
						// Target-only images must be visible before their opacity ramps up; images
						// already in the source mode are left as they are.
						if (!mImageMapFrom.ContainsKey(fis.File))
						{
							item.IsVisible = true;
						}
					}
				}
			}
			
			if ((mImageMapFrom != null) && (mImageMapTo != null))
			{
				// Toモードだけにあるパーツを優先
				foreach (var keyValuePairFrom in mImageMapFrom)
				{
					if (!mImageMapTo.ContainsKey(keyValuePairFrom.Key))
					{
						keyValuePairFrom.Value.Opacity = 1.0 - aProgress;
					}
				}
				foreach (var keyValuePairTo in mImageMapTo)
				{
					if (!mImageMapFrom.ContainsKey(keyValuePairTo.Key))
					{
						keyValuePairTo.Value.Opacity = aProgress;
					}
				}
			}
		}


		internal virtual void FadeCasioMenuMode4SwapCity(double aProgress)
		{
		}

		
		internal virtual void ChangeAdjustHandMode(WatchMode aWatchMode)
		{
		}


		internal virtual void ChangeGuideCategory(WatchMode aWatchMode)
		{
		}


		/// <summary>
		/// Looks up by mCurrentWatchMode, not by the display mode, and yields null when that mode
		/// has no hand set.
		/// </summary>
		Dictionary<HandType, DordarioImage> HandSetMap()
		{
			return mModeChangeHandSetMap.GetValueOrDefault(mCurrentWatchMode);
		}


		/// <summary>
		/// Tints each flash hand white with aAlpha as the alpha; types missing from the hand set
		/// are skipped.
		/// </summary>
		internal void FlashHands(double aAlpha)
		{
			var handSetMap = HandSetMap();
			foreach (var handType in FlashHandTypes())
			{
				var hand = handSetMap.GetValueOrDefault(handType);
				if (hand != null)
				{
					hand.ColorFilter = Color.FromRgba(255, 255, 255, aAlpha);
				}
			}
		}
		

		/// <summary>
		/// Requires AddChildrenRelativeWatchBodyForFlashLayer to have created mWatchFaceFlash
		/// first.
		/// </summary>
		internal void FlashFace(double aAlpha)
		{
			mWatchFaceFlash.Opacity = aAlpha;
		}

		
		protected virtual void InitWatch(WatchMode aWatchMode)
		{
		}

		
		protected virtual void InitWatch_forCasioMenu()
		{
		}


		protected virtual void InitWatch_forAdjustHand()
		{
		}


		protected virtual void InitWatch_forGuideCategory()
		{
		}

		
		protected virtual void InitWatch_forBlutoothOn()
		{
		}	


		/// <summary>
		/// Passing Default (the parameter's default) means "whatever is displayed now".
		/// </summary>
		protected virtual WatchMode GetWatchDisplayMode(WatchMode watchMode = WatchMode.Default)
		{
			if (watchMode != WatchMode.Default)
			{
				return (watchMode);
			}
			return (mCurrentWatchDisplayMode);
		}


		/// <summary>
		/// Every image registered for a mode becomes visible only when that mode equals
		/// watch_mode_show, and the shown images get full opacity again, undoing any partial fade.
		/// </summary>
		protected void ChangePartsVisibleProperty(WatchMode watch_mode_show)
		{
			var modeList = new List<WatchMode>(mModeChangeImageListMap.Keys);
			for (var i=0; i<modeList.Count; i++)
			{
				var modeKey = modeList[i];
				List<DordarioImage> imageList;
				if (mModeChangeImageListMap.TryGetValue(modeKey, out imageList))
				{
					for (var j=0; j<imageList.Count; j++)
					{
						imageList[j].IsVisible = (modeKey == watch_mode_show);
						if (modeKey == watch_mode_show) imageList[j].Opacity = 1.0;
					}
				}
			}
		}
		

		/// <summary>
		/// Same visibility switch, but opacities are left as they are, for example as a fade left
		/// them.
		/// </summary>
		protected void ChangePartsVisiblePropertyWOOpacity(WatchMode aWatchMode)
		{
			var modeList = new List<WatchMode>(mModeChangeImageListMap.Keys);
			for (var i=0; i<modeList.Count; i++)
			{
				var modeKey = modeList[i];
				List<DordarioImage> imageList;
				if (mModeChangeImageListMap.TryGetValue(modeKey, out imageList))
				{
					for (var j=0; j<imageList.Count; j++)
					{
						imageList[j].IsVisible = (modeKey == aWatchMode);
					}
				}
			}
		}
		

		/// <summary>
		/// Only types from HandTypes() are copied, and only when both modes have that hand. The
		/// same image instance shared by both modes is skipped, since it already holds its
		/// rotation.
		/// </summary>
		protected void CopyHandsRotation(WatchMode watch_mode_from, WatchMode watch_mode_to)
		{
			if (watch_mode_from == watch_mode_to)
			{
				return;
			}
			Dictionary<HandType, DordarioImage> from_map = GetHandMap(watch_mode_from);
			Dictionary<HandType, DordarioImage> to_map   = GetHandMap(watch_mode_to);
			if (from_map == null || to_map == null)
			{
				return;
			}
			foreach (var hand_type in HandTypes())
			{
				var from_hand = from_map.GetValueOrDefault(hand_type);
				var to_hand   = to_map.GetValueOrDefault(hand_type);
				if (from_hand != null && to_hand != null && !from_hand.Equals(to_hand))
				{
					to_hand.Rotation = from_hand.Rotation;
				}
			}
		}


		protected void AdjustHandAnglesHomeTime(Dictionary<HandType, DordarioImage> hand_map, HandAngles angles)
		{
			ChangeImageAngle(hand_map, HandType.HomeTimeHour24, angles.Hour24Angle);
			ChangeImageAngle(hand_map, HandType.HomeTimeHour12, angles.Hour12Angle);
			ChangeImageAngle(hand_map, HandType.HomeTimeMinute, angles.MinuteAngle);
			ChangeImageAngle(hand_map, HandType.HomeTimeSecond, angles.SecondAngle);
		}


		protected void AdjustHandAnglesWorldTime(Dictionary<HandType, DordarioImage> hand_map, HandAngles angles)
		{
			if (hand_map != null)
			{
				ChangeImageAngle(hand_map, HandType.WorldTimeHour24, angles.Hour24Angle);
				ChangeImageAngle(hand_map, HandType.WorldTimeHour12, angles.Hour12Angle);
				ChangeImageAngle(hand_map, HandType.WorldTimeMinute, angles.MinuteAngle);
			}	
		}


		/// <summary>
		/// A missing map or hand type leaves everything unchanged.
		/// </summary>
		protected void ChangeImageAngle(Dictionary<HandType, DordarioImage> hand_map, HandType hand_type, double angle)
		{
			DordarioImage hand_image = GetHandImage(hand_map, hand_type);
			if (hand_image != null)
			{
				hand_image.Rotation = angle;
			}
		}


		DordarioImage GetHandImage(Dictionary<HandType, DordarioImage> hand_map, HandType hand_type)
		{
			if (hand_map != null)
			{
				DordarioImage hand_image;
				if (hand_map.TryGetValue(hand_type, out hand_image))
				{
					return (hand_image);
				}
				return (null);
			}
			return (null);
		}


		/// <summary>
		/// Unlike CreateParts, this takes the part directly, without looking it up by mode.
		/// </summary>
		protected DordarioImage CreateParts_simple(wParts parts)
		{
			if (parts != null)
			{
				DordarioImage parts_image = CreatePartsImage(parts);
				AddChildrenRelativeWatchBody(parts, parts_image);
				return (parts_image);
			}
			return (null);
		}


		/// <summary>
		/// The part comes from parts_map under watch_mode, or under Default when the mode has no
		/// entry; with neither, nothing is added and null is returned.
		/// </summary>
		protected virtual DordarioImage CreateParts(WatchMode watch_mode, Dictionary<WatchMode, wParts> parts_map)
		{
			wParts parts = GetParts(watch_mode, parts_map);
			if (parts != null)
			{
				DordarioImage parts_image = CreatePartsImage(parts);
				AddChildrenRelativeWatchBody(parts, parts_image);
				return (parts_image);
			}
			return (null);
		}


		protected virtual void CreatePartsFromList(WatchMode watch_mode, Dictionary<WatchMode, List<wParts>> parts_map)
		{
			List<wParts> parts_list = GetPartsList(watch_mode, parts_map);
			if (parts_list != null)
			{
				for ( int i = 0; i < parts_list.Count; i++ )
				{
					wParts parts = (wParts)parts_list[i];
					if( parts != null )
					{
						DordarioImage parts_image = CreatePartsImage(parts);
						AddChildrenRelativeWatchBody(parts, parts_image);
					}
				}
			}
		}


		/// <summary>
		/// Same as CreateParts, and also registers the image under watch_mode, so mode switches
		/// show or hide it.
		/// </summary>
		protected virtual DordarioImage CreatePartsAndSetModChgLst(WatchMode watch_mode, Dictionary<WatchMode, wParts> parts_map)
		{
			wParts parts = GetParts(watch_mode, parts_map);
			if (parts != null)
			{
				DordarioImage parts_image = CreatePartsImage(parts);
				AddChildrenRelativeWatchBody(parts, parts_image);
				AppendModeChangeImageList(watch_mode, parts_image);
				return (parts_image);
			}
			return (null);
		}
		
		
		protected virtual void CreatePartsFromListAndSetModChgLst(WatchMode watch_mode, Dictionary<WatchMode, List<wParts>> parts_map)
		{
			List<wParts> parts_list = GetPartsList(watch_mode, parts_map);
			if (parts_list != null)
			{
				for ( int i = 0; i < parts_list.Count; i++ )
				{
					wParts parts = (wParts)parts_list[i];
					if( parts != null )
					{
						DordarioImage parts_image = CreatePartsImage(parts);
						AddChildrenRelativeWatchBody(parts, parts_image);
						AppendModeChangeImageList(watch_mode, parts_image);
					}
				}
			}
		}


		/// <summary>
		/// Opacity and Rotation are copied from the part once; later changes to the wParts do not
		/// reach the image.
		/// </summary>
		protected DordarioImage CreatePartsImage(wParts parts)
		{
			if (parts != null)
			{
				DordarioImage parts_image = new DordarioImage()
				{
					Source = this.GetImageSource(parts),
					Opacity = parts.Opacity,
					Rotation = parts.Rotation,
				};

				if (parts.IsFlashHands)
				{
					parts_image.ColorFilterMode = DordarioImage.FilterMode.mono_white;
				}
				return (parts_image);
			}
			return null;
		}


		/// <summary>
		/// The list for a mode is created the first time an image is registered for it.
		/// </summary>
		protected void AppendModeChangeImageList(WatchMode watch_mode, DordarioImage parts_image)
		{
			List<DordarioImage> imageList;
			if (!mModeChangeImageListMap.TryGetValue(watch_mode, out imageList))
			{
				imageList = new List<DordarioImage>();
				mModeChangeImageListMap.Add(watch_mode, imageList);
			}
			imageList.Add(parts_image);
		}


		/// <summary>
		/// Falls back to the Default entry, so one part can serve every mode that lacks its own.
		/// </summary>
		protected wParts GetParts(WatchMode watch_mode, Dictionary<WatchMode, wParts> parts_dict)
		{
			wParts parts;

			if (!parts_dict.TryGetValue(watch_mode, out parts))
			{
				if (!parts_dict.TryGetValue(WatchMode.Default, out parts))
				{
					return (null);
				}
			}
			return( parts );
		}


		List<wParts> GetPartsList(WatchMode watch_mode, Dictionary<WatchMode, List<wParts>> parts_dict)
		{
			List<wParts> partsList;
			if (!parts_dict.TryGetValue(watch_mode, out partsList))
			{
				if (!parts_dict.TryGetValue(WatchMode.Default, out partsList))
				{
					return (null);
				}
			}
			return( partsList );
		}


		protected Dictionary<HandType, DordarioImage> GetHandMap(WatchMode display_watch_mode)
		{
			Dictionary<HandType, DordarioImage> hand_map;
			if (mModeChangeHandSetMap.TryGetValue(display_watch_mode, out hand_map))
			{
				return (hand_map);
			}
			return (null);
		}


		/// <summary>
		/// Centres the part on the watch body, then shifts it by the part's offsets; constraints
		/// are re-evaluated on layout, so the part follows the body. Example with a body at 0,0
		/// sized 270 by 420 and a 70-pixel part with OffsetY 39.5: x = 135 − 35 = 100 and y = 210 −
		/// 35 + 39.5 = 214.5.
		/// </summary>
		protected void AddChildrenRelativeWatchBody(wParts parts, View parts_image)
		{
			this.Children.Add(parts_image,
							  Constraint.RelativeToView(mWatchBody, (parent, sibling) => {return (sibling.X + (sibling.Width / 2)  - parts.Width  /2 + parts.OffsetX);} ),
							  Constraint.RelativeToView(mWatchBody, (parent, sibling) => {return (sibling.Y + (sibling.Height / 2) - parts.Height /2 + parts.OffsetY);} ),
							  Constraint.Constant(parts.Width),
							  Constraint.Constant(parts.Height));
		}

		/// <summary>
		/// The oval starts fully transparent and is centred on the body the same way as the parts;
		/// FlashFace later changes only its opacity.
		/// </summary>
		protected void AddChildrenRelativeWatchBodyForFlashLayer()
		{
			var size = FlashGlassSize();
			mWatchFaceFlash = new DordarioShapeView()
			{
				BackgroundColor = Color.White,
				WidthRequest = size,
				HeightRequest = size,
				Opacity = 0.0,
				Shape = DordarioShapeView.ShapeType.oval,
			};
			this.Children.Add(mWatchFaceFlash,
							  Constraint.RelativeToView(mWatchBody, (parent, sibling) => {return (sibling.X + (sibling.Width / 2)  - size/2);} ),
							  Constraint.RelativeToView(mWatchBody, (parent, sibling) => {return (sibling.Y + (sibling.Height / 2) - size/2);} ),
							  Constraint.Constant(size),
							  Constraint.Constant(size));
		}
		

		/// <summary>
		/// Pins the image to the layout's top-left corner instead of the watch body.
		/// </summary>
		protected void AddChildrenOrigin(wParts parts, DordarioImage parts_image)
		{
			this.Children.Add(parts_image,
							  Constraint.Constant(0),
							  Constraint.Constant(0),
							  Constraint.Constant(parts.Width),
							  Constraint.Constant(parts.Height));
		}


		/// <summary>
		/// A ResId with no entry in mPartsResources does not throw; the image gets an empty file
		/// name instead.
		/// </summary>
		protected string GetImageSource(wParts parts)
		{
			string res;
			if (!mPartsResources.TryGetValue(parts.ResId, out res)) res = "";
			return res;
		}


		protected virtual void InitWatchParts(WatchMode aWatchMode)
		{
		}
    }
}
