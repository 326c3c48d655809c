// Stand-in for Android: the UI kit's Android half (DORDARIO_UI_Kit.ViewUtils, DORDARIO_UI_Kit.Droid) and the
// Adobe, Fabric and Crashlytics Android calls the app makes.
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;

namespace DORDARIO_UI_Kit
{
    // Converts between dp and the screen's pixels.
    public static class ViewUtils
    {
        public static Context Context { get; private set; }
        static float Density => Resources.System.DisplayMetrics.Density;

        public static void Init(Context context) => Context = context;

        public static Android.Util.Size GetScreenSizeDp() =>
            new Android.Util.Size((int)(Resources.System.DisplayMetrics.WidthPixels / Density), (int)(Resources.System.DisplayMetrics.HeightPixels / Density));

        public static Rect DpToPixels(int x, int y, int width, int height) =>
            new Rect(Px(x), Px(y), Px(x + width), Px(y + height));

        static int Px(int dp) => (int)System.Math.Round(dp * Density);
    }
}

namespace DORDARIO_UI_Kit.Droid
{
    public class DordarioApplicationActivity
    {
        public DordarioApplicationActivity(Activity activity) { Activity = activity; }
        public Activity Activity { get; private set; }
        public IBundleHolder BundleHolder { get; set; }
        public void Destroy() { Activity = null; BundleHolder = null; }

        public interface IBundleHolder
        {
            Bundle Bundle { get; }
        }
    }
}

namespace Com.Adobe.Mobile
{
    public static class Config
    {
        public static Context Context { get; private set; }
        public static void SetContext(Context context) => Context = context;
    }
}

namespace Fabric
{
    public static class Fabric
    {
        public static void With(Context context, params object[] kits) { }
    }
}

namespace Crashlytics
{
    public class Crashlytics
    {
        public static void HandleManagedExceptions(bool enable) { }
        public static void SetBool(string key, bool value) { }
    }
}
