// Stand-in for the UI kit's world-time map view: draws no map, holds the cities, the selection and the view state, raises the events.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public delegate void OnMapStartedHandler();

    public class CityInfo
    {
        public int CityNo { get; set; }
        public string CityName { get; set; }
        public int Group { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Timezone { get; set; }
    }

    public interface IWorldtimeMapView : IDisposable
    {
        event OnMapStartedHandler MapStarted;
        event Action<int> CityClicked;
        event Action CityFocusLost;
        event Action<GestureStatus> MapDragged;
        event Action<GestureStatus, float> MapScaled;
        bool IsMapStarted { get; }
        DordarioWorldtimeMapView.ViewParams MapViewParams { get; set; }
        float MapScale { get; set; }
        bool OtherCitiesVisible { get; set; }
        bool IsTimezoneHighlight { get; set; }
        int SelectedCityNo { get; set; }
        float VerticalCenterOffset { get; }
        Point LastMovedCoord { get; }
        void StartMapView(List<CityInfo> aCities);
        void StopMapView();
        void CancelSelection();
        void SetTimezoneHighlight(bool aHighlight);
        void SetVerticalCenterOffset(float aOffset, bool aAnimated);
        void MoveTo(double aLatitude, double aLongitude, float aVerticalOffset, bool aAnimated, long aDuration, int aTimezone);
    }

    public class DordarioWorldtimeMapView : View, IWorldtimeMapView, IDordarioShadowableView
    {
        public class ViewParams
        {
            public Color BackgroundColor { get; set; }
            public Color CityNameColor { get; set; }
            public Color UnfocusedCityNameColor { get; set; }
            public Color UnfocusedMarkerColor { get; set; }
            public Color DotGroundColor { get; set; }
            public Color DotTzColor { get; set; }
            public float DotSize { get; set; }
            public float DotInnerSide { get; set; }
            public string MarkerImage { get; set; }
            public string SelectedMarkerImage { get; set; }
            public int SelectedMarkerSize { get; set; }
            public string SelectedCityNameTypeface { get; set; }
            public int SelectedCityNameTextSize { get; set; }
            public int SelectedCityNameMargin { get; set; }
            public float VerticalCenterOffset { get; set; }
        }

        readonly Rectangle mRect;
        ViewParams mParams = new ViewParams();

        public event OnMapStartedHandler MapStarted;
        public event Action<int> CityClicked;
        public event Action CityFocusLost;
        public event Action<GestureStatus> MapDragged;
        public event Action<GestureStatus, float> MapScaled;

        public DordarioWorldtimeMapView(Rectangle aRect)
        {
            mRect = aRect;
            SelectedCityNo = -1;
        }

        public List<CityInfo> Cities { get; private set; }
        public bool IsMapStarted { get; private set; }
        public float MapScale { get; set; }
        public bool OtherCitiesVisible { get; set; }
        public bool IsTimezoneHighlight { get; set; }
        public int SelectedCityNo { get; set; }
        public float VerticalCenterOffset { get; private set; }
        public Point LastMovedCoord { get; private set; }

        public ViewParams MapViewParams
        {
            get => mParams;
            set { mParams = value; VerticalCenterOffset = value.VerticalCenterOffset; }
        }

        // The map becomes ready asynchronously, as a real map does once its tiles are loaded.
        public void StartMapView(List<CityInfo> aCities)
        {
            Cities = aCities;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Cities != aCities || IsMapStarted)
                    return;
                IsMapStarted = true;
                MapStarted?.Invoke();
            });
        }

        public void StopMapView()
        {
            IsMapStarted = false;
            Cities = null;
        }

        public void CancelSelection()
        {
            SelectedCityNo = -1;
        }

        public void SetTimezoneHighlight(bool aHighlight)
        {
            IsTimezoneHighlight = aHighlight;
        }

        public void SetVerticalCenterOffset(float aOffset, bool aAnimated)
        {
            VerticalCenterOffset = aOffset;
        }

        // The map centres the given point, shifted by the offset; LastMovedCoord is where it now is on the view.
        public void MoveTo(double aLatitude, double aLongitude, float aVerticalOffset, bool aAnimated, long aDuration, int aTimezone)
        {
            var width = Width > 0 ? Width : mRect.Width;
            var height = Height > 0 ? Height : mRect.Height;
            LastMovedCoord = new Point(width / 2, height / 2 + aVerticalOffset);
        }

        // What a finger tapping a city marker does: -1 when no city of the map has that number.
        public void SendCityClicked(int aCityNo)
        {
            if (!IsEnabled || !IsMapStarted)
                return;
            var cityNo = Cities.Exists(c => c.CityNo == aCityNo) ? aCityNo : -1;
            if (cityNo != -1)
                SelectedCityNo = cityNo;
            CityClicked?.Invoke(cityNo);
        }

        // No map is rendered here, so no picture is written; the name of the snapshot is returned.
        public Task<string> CreateShadowImageAsync(string aFileName)
        {
            return Task.FromResult(aFileName);
        }

        public void Dispose()
        {
            StopMapView();
        }
    }

    public class AlbWorldtimeMapView : DordarioWorldtimeMapView
    {
        public AlbWorldtimeMapView(Rectangle aRect, string aApiKey) : base(aRect)
        {
        }

        public Point LogoPosition { get; set; }
    }
}
