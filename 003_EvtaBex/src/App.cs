/*
 * Sets up the application: the constructor applies the locale, creates the theme and the model,
 * and shows the model's navigation page without a bar. It also keeps static screen size data and
 * builds pages from a type name.
 */
using System;
using Xamarin.Forms;
using SyraZo;
using SyraZo.Native;
using DORDARIO_UI_Kit;
using EvtaBex.Resx;
using System.Collections.Concurrent;

namespace EvtaBex
{
	public class App : Xamarin.Forms.Application, IDordarioUIKit
	{
		public static double __ScreenWidth { get; set; }
		public static double __ScreenHeight { get; set; }

		public enum AppScreenType
		{
			ScreenType16_9,
			ScreenType4_3
		}

		public static AppScreenType ScreenType { get; set; }

		public static AppModel Model
		{
			get
			{
				// Returns null when there is no current application; the cast throws if the
				// current application is some other Application type.
				var currApp = (App)App.Current;
				return currApp?.mModel;
			}
		}

		private AppModel mModel;

		private IDordarioTheme mTheme;

		public static bool ProcessDigitalAttentionNextConnected { get; set; }

		public App()
		{
			DependencyService.Get<ILocalize>().SetLocale();
			this.mTheme = new AppTheme();
			this.mModel = new AppModel(null);
			NavigationPage.SetHasNavigationBar(this.mModel.Navigation, false);
			MainPage = this.mModel.Navigation;
		}

		protected override void OnStart()
		{

		}

		protected override void OnSleep()
		{

		}

		protected override void OnResume()
		{

		}

		public IDordarioTheme GetTheme()
		{
			return mTheme;
		}

		public static void UpdateScreenType()
		{
			// Height over width above 1.5 counts as 16:9, so 1920 / 1080 ≈ 1.78 gives 16:9 and
			// 1024 / 768 ≈ 1.33 gives 4:3. Both sizes must be set first.
			ScreenType = (__ScreenHeight / __ScreenWidth) > 1.5 ? AppScreenType.ScreenType16_9 : AppScreenType.ScreenType4_3;
		}

		public DordarioContentPage CreateInstance(string aClassName)
		{
			// aClassName needs to be a name Type.GetType can resolve, usually assembly-qualified;
			// the type needs a public parameterless constructor and must derive from
			// DordarioContentPage, or the cast fails.
			Type target = Type.GetType(aClassName);
			var instance = (DordarioContentPage)Activator.CreateInstance(target);
			return instance;
		}
	}
}
