/*
 * Shows a battery icon for the current BatteryLevel. For Level5ChargeTry and Level5ChargeNow it
 * can blink the icon by animating Opacity in a repeating cycle, passing each opacity value to an
 * optional callback.
 */
using System;
using SyraZo;
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	public class BatteryIndicatorView : DordarioImage
	{
		/// <summary>
		/// Length of one blink cycle in milliseconds; the keyframe times below are divided by it to
		/// get fractions of the cycle.
		/// </summary>
		static readonly double ANIM_DURATION = 1433;
		readonly IAnimatable mAnimatable;
		string mAnimationHandle;
		bool mRepeat = true;

		WatchConstants.BatteryLevel mBatteryLevel;

		public BatteryIndicatorView(IAnimatable animatable)
		{
			Margin = new Thickness(9, 0, 0, 0);
			mAnimatable = animatable;

			// Assigning through the setter shows the Unknown icon from the start.
			BatteryLevel = WatchConstants.BatteryLevel.Unknown;
		}

		public WatchConstants.BatteryLevel BatteryLevel
		{
			set
			{
				mBatteryLevel = value;
				UpdateIndicatorImage();
			}

			get
			{
				return mBatteryLevel;
			}
		}

		void UpdateIndicatorImage()
		{
			string imageFile = "cmn_icon_battery_0";

			// Level5ChargeTry shares the Level5 icon. A value matching no case keeps the initial
			// battery_0 icon.
			switch (BatteryLevel)
			{
				case WatchConstants.BatteryLevel.Unknown:
					imageFile = "cmn_icon_battery_0";
					break;

				case WatchConstants.BatteryLevel.Level1:
					imageFile = "cmn_icon_battery_6";
					break;

				case WatchConstants.BatteryLevel.Level2:
					imageFile = "cmn_icon_battery_5";
					break;

				case WatchConstants.BatteryLevel.Level3:
					imageFile = "cmn_icon_battery_4";
					break;

				case WatchConstants.BatteryLevel.Level4:
					imageFile = "cmn_icon_battery_3";
					break;

				case WatchConstants.BatteryLevel.Level5:
					imageFile = "cmn_icon_battery_2";
					break;

				case WatchConstants.BatteryLevel.Level5ChargeTry:
					imageFile = "cmn_icon_battery_2";
					break;

				case WatchConstants.BatteryLevel.Level5ChargeNow:
					imageFile = "cmn_icon_battery_1";
					break;
			}

			// A level change stops any running blink and re-arms repeating. Blinking restarts only
			// when StartAnimationIfNecessary is called again.
			StopAnimation();
			mRepeat = true;
			Source = imageFile;
		}

		public void StartAnimationIfNecessary(OnBatteryAnimationHandler aHandler)
		{
			StopAnimationImpl();

			if (BatteryLevel == WatchConstants.BatteryLevel.Level5ChargeNow ||
				BatteryLevel == WatchConstants.BatteryLevel.Level5ChargeTry)
			{
				Animation anim = new Animation();
				const float AP_VALUE = (float)0.0;
				const float AP_OFFSET = (float)1.0;

				// The four linear segments fade 1→0 over 533–667 ms (fractions about 0.372–0.465),
				// back to 1 over 767–933 ms, to 0 over 1033–1133 ms and to 1 over 1267–1433 ms.
				anim.Add(533 / ANIM_DURATION, 667 / ANIM_DURATION, new Animation(v =>
				{
					Opacity = v;

					if (aHandler != null)
					{
						aHandler(v);
					}
				}, AP_OFFSET, AP_VALUE, Easing.Linear));

				anim.Add(767 / ANIM_DURATION, 933 / ANIM_DURATION, new Animation(v =>
				{
					Opacity = v;

					if (aHandler != null)
					{
						aHandler(v);
					}
				}, AP_VALUE, AP_OFFSET, Easing.Linear));

				anim.Add(1033 / ANIM_DURATION, 1133 / ANIM_DURATION, new Animation(v =>
				{
					Opacity = v;

					if (aHandler != null) {
						aHandler(v);
					}
				}, AP_OFFSET, AP_VALUE, Easing.Linear));

				anim.Add(1267 / ANIM_DURATION, 1433 / ANIM_DURATION, new Animation(v =>
				{
					Opacity = v;

					if (aHandler != null) {
						aHandler(v);
					}
				}, AP_VALUE, AP_OFFSET, Easing.Linear));

				// A tick-based name gives each committed cycle its own handle.
				mAnimationHandle = String.Format("batt_ind_{0}", DateTime.Now.Ticks);
				// Runs at 16 ms per frame for one cycle. On finish the handle is cleared and,
				// while mRepeat is still true, the next cycle starts with the same callback.
				anim.Commit(mAnimatable, mAnimationHandle, 16, (uint)ANIM_DURATION, Easing.Linear, (arg1, arg2) =>
				{
					mAnimationHandle = null;

					if (mRepeat)
					{
						StartAnimationIfNecessary(aHandler);
					}
				});
			}
		}

		public void StopAnimation()
		{
			mRepeat = false;
			StopAnimationImpl();
		}

		void StopAnimationImpl()
		{
			if (mAnimationHandle != null)
			{
				// The field is cleared before aborting, so it is already null when AbortAnimation
				// runs.
				string localAnimationHandle = mAnimationHandle;
				mAnimationHandle = null;
				mAnimatable.AbortAnimation(localAnimationHandle);
			}
		}

		public delegate void OnBatteryAnimationHandler(double aOpacity);
	}
}
