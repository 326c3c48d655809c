// Stand-in for the UI kit's web view, entry, slider, flip-animation image and demo-escape button keys, on Xamarin.Forms.
using System;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public class DordarioWebView : WebView
    {
        public Point ScrollPosition { get; private set; }

        public event Action<Point> Scrolled;

        // What a finger scrolling the page does.
        public void SendScrolled(Point aPosition)
        {
            ScrollPosition = aPosition;
            Scrolled?.Invoke(aPosition);
        }
    }

    public class DordarioEntry : Entry
    {
        public static readonly string ThemeKey = "DordarioEntry";
    }

    public class DordarioSlider : Slider
    {
        public Color ThumbTintColor { get => ThumbColor; set => ThumbColor = value; }
        public Color MinimumTrackTintColor { get => MinimumTrackColor; set => MinimumTrackColor = value; }
        public Color MaximumTrackTintColor { get => MaximumTrackColor; set => MaximumTrackColor = value; }
    }

    // Plays FlipAnimationImageCount frames of FlipAnimationSource; here it holds the settings.
    public class DordarioFlipAnimationImage : Image
    {
        public string FlipAnimationSource { get; set; }
        public int FlipAnimationImageCount { get; set; }
        public int FlipAnimationDuration { get; set; }
        public int FlipAnimationRepeatCount { get; set; }
    }

    public static class DordarioDemoEscapeButton
    {
        public static readonly string ThemeKey = "DordarioDemoEscapeButton";
    }
}
