// Stand-in for the UI kit's small views and helpers: separator, shape view, constants, view utilities.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public static class DordarioViewConstants
    {
        public const double STATUS_BAR_HEIGHT = 24;
        public const double NAVIGATION_BAR_HEIGHT = 44;
    }

    public static class DordarioViewUtils
    {
        public static bool IsSameSize(double aWidth1, double aHeight1, double aWidth2, double aHeight2)
        {
            return Math.Abs(aWidth1 - aWidth2) < 0.5 && Math.Abs(aHeight1 - aHeight2) < 0.5;
        }
    }

    // Members are reached through `using static`; callers name none.
    public static class GeneralDialog
    {
    }

    public interface IDordarioShadowableView
    {
        // Renders the view's shadow into an image file and returns its path.
        Task<string> CreateShadowImageAsync(string aFileName);
    }

    public class DordarioSeparator : BoxView
    {
        public static readonly string ThemeKey = "DordarioSeparator";

        public DordarioSeparator()
        {
            HeightRequest = 1;
        }
    }

    public class DordarioShapeView : BoxView
    {
        public enum ShapeType
        {
            Rectangle, RoundRect, Oval,
            Box = Rectangle, BOX = Rectangle, ROUND_RECT = RoundRect, oval = Oval, Round = Oval, ROUND = Oval
        }

        public ShapeType Shape { get; set; }
        public double BorderWidth { get; set; }
        public double BorderRadius { get; set; }
        // Which corners are rounded: top-left, top-right, bottom-right, bottom-left.
        public bool[] Corner { get; set; }
    }
}
