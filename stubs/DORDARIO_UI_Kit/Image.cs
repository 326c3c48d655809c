// Stand-in for the UI kit's image: a Forms Image with colour filter, tiling, fit mode and Dispose.
using System;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public class DordarioImage : Image, IDisposable
    {
        public enum FilterMode { None, mono_white }
        public enum FitSizeFlags { None, ByWidth }

        public Color ColorFilter { get; set; }
        public FilterMode ColorFilterMode { get; set; }
        public bool TileImage { get; set; }
        public FitSizeFlags FitSize { get; set; }

        public void Dispose()
        {
            Source = null;
        }
    }
}
