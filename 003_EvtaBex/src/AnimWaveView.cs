/*
 * Draws three stacked wave layers, each a pair of identical images side by side, and animates
 * them. Initialize must run first: it reads WidthRequest and HeightRequest once, builds the layers
 * and adds them. StartAnimation combines a looping slide and a vertical squeeze for every layer
 * into one Animation under a fixed name, and AbortAnimation stops it by that name.
 */
using DORDARIO_UI_Kit;
using Xamarin.Forms;

namespace EvtaBex
{
	public class AnimWaveView : AbsoluteLayout
	{
		private int WAVELENGTH;
		private int WAVE_HEIGHT;
		/// <summary>
		/// Length given to every looping part and to Commit, in milliseconds: 600 × 1000 = 600000,
		/// which is ten minutes.
		/// </summary>
		const uint ANIM_MAX_TIME = 600 * 1000;

		private Layout mWave1;
		private Layout mWave2;
		private Layout mWave3;

		static string ANIMATION_HANDLE = "ANIMATION_WAVE_VIEW";

		public AnimWaveView()
		{
		}

		public void Initialize()
		{
			// These are read only here, so WidthRequest and HeightRequest must be set before this
			// call, and later changes to them are not picked up.
			WAVELENGTH = (int)WidthRequest;
			WAVE_HEIGHT = (int)HeightRequest;

			int WAVE_WIDTH = WAVELENGTH * 2;

			var wavef1 = new DordarioImage()
			{
								Aspect = Aspect.Fill,
				Source = "cmn_loading_01.png",
			};
			AbsoluteLayout.SetLayoutFlags(wavef1, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			// A proportional X places the child at X × (parent width − child width). In a layer 2
			// × WAVELENGTH wide, X = 0 puts a tile at 0 and X = 1 puts it at WAVELENGTH, so the
			// two tiles fill the layer edge to edge at full height.
			AbsoluteLayout.SetLayoutBounds(wavef1, new Rectangle(0, 0, WAVELENGTH, 1));
			var wavef2 = new DordarioImage()
			{
								Aspect = Aspect.Fill,
				Source = "cmn_loading_01.png",
			};
			AbsoluteLayout.SetLayoutFlags(wavef2, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			AbsoluteLayout.SetLayoutBounds(wavef2, new Rectangle(1, 0, WAVELENGTH, 1));

			mWave1 = new AbsoluteLayout
			{
				Children = { wavef1, wavef2 },
			};
			AbsoluteLayout.SetLayoutFlags(mWave1, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(mWave1, new Rectangle(0, 0, WAVE_WIDTH, WAVE_HEIGHT));

			var wavef3 = new DordarioImage()
			{
								Aspect = Aspect.Fill,
				Source = "cmn_loading_02.png",
			};
			AbsoluteLayout.SetLayoutFlags(wavef3, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			AbsoluteLayout.SetLayoutBounds(wavef3, new Rectangle(0, 0, WAVELENGTH, 1));
			var wavef4 = new DordarioImage()
			{
								Aspect = Aspect.Fill,
				Source = "cmn_loading_02.png",
			};
			AbsoluteLayout.SetLayoutFlags(wavef4, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			AbsoluteLayout.SetLayoutBounds(wavef4, new Rectangle(1, 0, WAVELENGTH, 1));

			mWave2 = new AbsoluteLayout
			{
				Children = { wavef3, wavef4 }
			};
			AbsoluteLayout.SetLayoutFlags(mWave2, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(mWave2, new Rectangle(0, 0, WAVE_WIDTH, WAVE_HEIGHT));

			var wavef5 = new DordarioImage()
			{
								Aspect = Aspect.Fill,
				Source = "cmn_loading_03.png",
			};
			AbsoluteLayout.SetLayoutFlags(wavef5, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			AbsoluteLayout.SetLayoutBounds(wavef5, new Rectangle(0, 0, WAVELENGTH, 1));
			var wavef6 = new DordarioImage()
			{
								Aspect = Aspect.Fill,
				Source = "cmn_loading_03.png",
			};
			AbsoluteLayout.SetLayoutFlags(wavef6, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
			AbsoluteLayout.SetLayoutBounds(wavef6, new Rectangle(1, 0, WAVELENGTH, 1));

			mWave3 = new AbsoluteLayout
			{
				Children = { wavef5, wavef6 }
			};
			AbsoluteLayout.SetLayoutFlags(mWave3, AbsoluteLayoutFlags.None);
			AbsoluteLayout.SetLayoutBounds(mWave3, new Rectangle(0, 0, WAVE_WIDTH, WAVE_HEIGHT));

			// The order of adding sets the stacking: mWave3 is at the back and mWave1 is at the
			// front.
			Children.Add(mWave3);
			Children.Add(mWave2);
			Children.Add(mWave1);
		}

		public void StartAnimation()
		{
			int WAVE_WIDTH = WAVELENGTH * 2;
			var view = this;
			var anim = new Animation();

			uint ANIM_TRANSLATION_DURATION1 = 13400;
			uint ANIM_TRANSLATION_DURATION2 = 26800;
			uint ANIM_TRANSLATION_DURATION3 = 48400;
		
			// Each layer slides by up to one WAVELENGTH, which is one tile width, so a fully
			// shifted layer shows the same picture as an unshifted one. mWave1 moves right from
			// −WAVELENGTH to 0, and the other two move left from 0 to −WAVELENGTH at their own
			// durations.
			AnimUtils.AddLoopAnimation(anim, v => {
								mWave1.TranslationX = v - WAVELENGTH;
			}, ANIM_MAX_TIME, ANIM_TRANSLATION_DURATION1, 0, WAVELENGTH, Easing.Linear);
			AnimUtils.AddLoopAnimation(anim, v => {
								mWave2.TranslationX = -v;
			}, ANIM_MAX_TIME, ANIM_TRANSLATION_DURATION2, 0, WAVELENGTH, Easing.Linear);
			AnimUtils.AddLoopAnimation(anim, v => {
								mWave3.TranslationX = -v;
			}, ANIM_MAX_TIME, ANIM_TRANSLATION_DURATION3, 0, WAVELENGTH, Easing.Linear);

			// wave1
			uint ANIM_DURATION = 1700;
			AnimUtils.AddLoopAnimation(anim, v => {
				// The layer shrinks by v while its top moves down by v / 2, so it stays centred
				// vertically. With WAVE_HEIGHT 100 and v at its peak of 17, the layer spans y =
				// 8.5 to 91.5.
				AbsoluteLayout.SetLayoutBounds(mWave1, new Rectangle(0, v / 2, WAVE_WIDTH, WAVE_HEIGHT - v));
				var bounds = view.Bounds;
				// Lays the children out again within the current bounds so that the changed layout
				// bounds are applied while the animation runs.
				view.Layout(view.Bounds);
			}, ANIM_MAX_TIME, 0, ANIM_DURATION * 2, ANIM_DURATION, 0, WAVE_HEIGHT * 0.17, Easing.CubicOut);
			// This is the second call for the same layer: its range runs back from the peak to 0
			// with CubicIn, and it passes ANIM_DURATION where the first call passes 0.
			AnimUtils.AddLoopAnimation(anim, v => {
				AbsoluteLayout.SetLayoutBounds(mWave1, new Rectangle(0, v / 2, WAVE_WIDTH, WAVE_HEIGHT - v));
				var bounds = view.Bounds;
				view.Layout(view.Bounds);
			}, ANIM_MAX_TIME, ANIM_DURATION, ANIM_DURATION * 2, ANIM_DURATION, WAVE_HEIGHT * 0.17, 0, Easing.CubicIn);

			// wave2
			uint ANIM_DURATION2 = 1300;
			AnimUtils.AddLoopAnimation(anim, v => {
				AbsoluteLayout.SetLayoutBounds(mWave2, new Rectangle(0, v / 2, WAVE_WIDTH, WAVE_HEIGHT - v));
				var bounds = view.Bounds;
				view.Layout(view.Bounds);
			}, ANIM_MAX_TIME, 0, ANIM_DURATION2 * 2, ANIM_DURATION2, 0, WAVE_HEIGHT * 0.33, Easing.CubicOut);
			AnimUtils.AddLoopAnimation(anim, v => {
				AbsoluteLayout.SetLayoutBounds(mWave2, new Rectangle(0, v / 2, WAVE_WIDTH, WAVE_HEIGHT - v));
				var bounds = view.Bounds;
				view.Layout(view.Bounds);
			}, ANIM_MAX_TIME, ANIM_DURATION2, ANIM_DURATION2 * 2, ANIM_DURATION2, WAVE_HEIGHT * 0.33, 0, Easing.CubicIn);

			// wave3
			uint ANIM_DURATION3 = 1000;
			AnimUtils.AddLoopAnimation(anim, v => {
				AbsoluteLayout.SetLayoutBounds(mWave3, new Rectangle(0, v / 2, WAVE_WIDTH, WAVE_HEIGHT - v));
				var bounds = view.Bounds;
				view.Layout(view.Bounds);
			}, ANIM_MAX_TIME, 0, ANIM_DURATION3 * 2, ANIM_DURATION3, 0, WAVE_HEIGHT * 0.33, Easing.CubicOut);
			AnimUtils.AddLoopAnimation(anim, v => {
				AbsoluteLayout.SetLayoutBounds(mWave3, new Rectangle(0, v / 2, WAVE_WIDTH, WAVE_HEIGHT - v));
				var bounds = view.Bounds;
				view.Layout(view.Bounds);
			}, ANIM_MAX_TIME, ANIM_DURATION3, ANIM_DURATION3 * 2, ANIM_DURATION3, WAVE_HEIGHT * 0.33, 0, Easing.CubicIn);

			// Runs all the added parts together, one step every 20 ms, for ANIM_MAX_TIME.
			anim.Commit(this, ANIMATION_HANDLE, 20, ANIM_MAX_TIME);
		}

		public void AbortAnimation()
		{
			// This calls the Xamarin.Forms extension that takes an animation name, not this
			// method, so there is no recursion.
			this.AbortAnimation(ANIMATION_HANDLE);
		}
	}
}
