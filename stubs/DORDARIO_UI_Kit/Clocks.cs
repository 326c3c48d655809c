// Stand-in for the UI kit's clock views and their updater: labels showing the time they are given, ticked by a Forms timer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public interface IDordarioClockView
    {
        void Update(DateTime aDateTime);
    }

    public interface IDordarioTimeProvider
    {
        DateTime GetTime();
    }

    public interface IDordarioWorldtimeWatchView
    {
        void Update(DateTime hometime, DateTime worldtime);
    }

    // Hour, colon, minute and a smaller second, in one row.
    public class DordarioDigitalClockView : StackLayout
    {
        public static readonly string ThemeKey = "DordarioDigitalClockView";
        public const string TEST_HOUR1 = "0";
        public const string TEST_HOUR2 = "00";
        public const string TEST_SEPARATOR = ":";
        public const string TEST_MINUTE = "00";
        public const string TEST_SECOND = "00";

        DordarioImage mDstImage;
        bool mSummerTime;

        public DordarioLabel HourView { get; } = new DordarioLabel { Text = TEST_HOUR1 };
        public DordarioLabel SeparatorView { get; } = new DordarioLabel { Text = TEST_SEPARATOR };
        public DordarioLabel MinuteView { get; } = new DordarioLabel { Text = TEST_MINUTE };
        public DordarioLabel SecondView { get; } = new DordarioLabel { Text = TEST_SECOND };

        public DordarioDigitalClockView()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
            Children.Add(HourView);
            Children.Add(SeparatorView);
            Children.Add(MinuteView);
            Children.Add(SecondView);
        }

        public string DesignFont
        {
            get => HourView.DesignFont;
            set { foreach (DordarioLabel l in Children) l.DesignFont = value; }
        }

        public double FontSize
        {
            get => HourView.FontSize;
            set => HourView.FontSize = SeparatorView.FontSize = MinuteView.FontSize = value;
        }

        public double SecondFontSize
        {
            get => SecondView.FontSize;
            set => SecondView.FontSize = value;
        }

        public Color TextColor
        {
            get => HourView.TextColor;
            set { foreach (DordarioLabel l in Children) l.TextColor = value; }
        }

        public bool IsSecondTimeVisible
        {
            get => SecondView.IsVisible;
            set => SecondView.IsVisible = value;
        }

        // Shows the daylight-saving mark while summer time is on.
        public bool IsEnableSummerTime
        {
            get => mSummerTime;
            set { mSummerTime = value; if (mDstImage != null) mDstImage.IsVisible = value; }
        }

        public void SetDstImage(DordarioImage aImage)
        {
            mDstImage = aImage;
            mDstImage.IsVisible = mSummerTime;
        }

        public void Update(DateTime aDateTime)
        {
            HourView.Text = aDateTime.Hour.ToString(CultureInfo.InvariantCulture);
            MinuteView.Text = aDateTime.ToString("mm", CultureInfo.InvariantCulture);
            SecondView.Text = aDateTime.ToString("ss", CultureInfo.InvariantCulture);
        }

        public double GetMaxWidth()
        {
            var hour = HourView.Text.Length > 1 ? TEST_HOUR2 : TEST_HOUR1;
            return HourView.GetMesureText(hour) + SeparatorView.GetMesureText(TEST_SEPARATOR)
                + MinuteView.GetMesureText(TEST_MINUTE) + (SecondView.IsVisible ? SecondView.GetMesureText(TEST_SECOND) : 0);
        }

        public double GetFontMetricDescent()
        {
            return SecondView.GetFontMetricDescent();
        }
    }

    public class DordarioDateView : DordarioLabel
    {
        public static new readonly string ThemeKey = "DordarioDateView";

        public void Update(DateTime aDateTime)
        {
            Text = aDateTime.ToString("yyyy/MM/dd ddd", CultureInfo.InvariantCulture);
        }
    }

    // Ticks once a second while running: each registered clock shows its provider's time, each watch view the home and world time.
    public class DordarioClockUpdater : IDisposable
    {
        readonly IDordarioTimeProvider mHomeTime;
        readonly IDordarioTimeProvider mWorldTime;
        readonly Dictionary<IDordarioClockView, IDordarioTimeProvider> mClocks = new Dictionary<IDordarioClockView, IDordarioTimeProvider>();
        readonly List<IDordarioWorldtimeWatchView> mWatches = new List<IDordarioWorldtimeWatchView>();
        int mRun;

        public DordarioClockUpdater(IDordarioTimeProvider aHomeTime, IDordarioTimeProvider aWorldTime)
        {
            mHomeTime = aHomeTime;
            mWorldTime = aWorldTime;
        }

        public bool IsRunning { get; private set; }

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            var run = ++mRun;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!IsRunning || run != mRun)
                    return false;
                UpdateClocks();
                return true;
            });
        }

        public void Stop()
        {
            IsRunning = false;
        }

        public void UpdateClocks()
        {
            foreach (var clock in mClocks.ToList())
                clock.Key.Update(clock.Value.GetTime());
            if (mWatches.Count == 0)
                return;
            var home = mHomeTime.GetTime();
            var world = mWorldTime.GetTime();
            foreach (var watch in mWatches.ToList())
                watch.Update(home, world);
        }

        public void RegisterClock(IDordarioClockView aClock, IDordarioTimeProvider aProvider)
        {
            mClocks[aClock] = aProvider;
        }

        public void UnregisterClock(IDordarioClockView aClock)
        {
            mClocks.Remove(aClock);
        }

        public void UnregisterAllClocks()
        {
            mClocks.Clear();
        }

        public void RegisterWatch(IDordarioWorldtimeWatchView aWatch)
        {
            if (!mWatches.Contains(aWatch))
                mWatches.Add(aWatch);
        }

        public void UnregisterWatch(IDordarioWorldtimeWatchView aWatch)
        {
            mWatches.Remove(aWatch);
        }

        public void Dispose()
        {
            Stop();
            mClocks.Clear();
            mWatches.Clear();
        }
    }
}
