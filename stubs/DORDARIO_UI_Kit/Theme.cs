// Stand-in for the UI kit's theme contracts: the application supplies colours, fonts, images and texts by key.
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public enum BaseThemeColor { White }

    public interface IDordarioTheme
    {
        Color GetTextColor(string aControlName);
        Color GetBackgroundColor(string aControlName);
        string GetDesignFont(string aControlName);
        string GetImageString(string aControlName);
        string GetText(string aControlName);
    }

    // Implemented by the Application: the theme, and page creation by class name (restoring saved pages).
    public interface IDordarioUIKit
    {
        IDordarioTheme GetTheme();
        DordarioContentPage CreateInstance(string aClassName);
    }
}
