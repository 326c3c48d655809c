// Stand-in for the UI kit's status graphs and battery meter: they draw nothing here, they hold the values they are given.
using System.Collections.Generic;
using Xamarin.Forms;

namespace DORDARIO_UI_Kit
{
    public class DordarioGraphView : AbsoluteLayout
    {
        // Solar: self-adjustment counts, Charge: charge level, Attachment: the home card's adjustment graph.
        // The other names are the spellings the model-specific views use for the same three graphs.
        public enum GraphState
        {
            Solar, Charge, Attachment,
            Initial = Solar, Normal = Solar, GS_WEEKLY = Solar, Day = Solar,
            MultiDay = Charge, Week = Charge, POWER = Charge, Battery = Charge, StateSolarCharging = Charge,
            WEEK = Attachment, State4 = Attachment, Period30 = Attachment, Status_Adjust = Attachment, Adjustment = Attachment,
        }

        public static readonly string ThemeKeyLine = "DordarioGraphView.Line";
        public static readonly string ThemeKeyCurrent = "DordarioGraphView.Current";

        public GraphState State { get; set; }
        public List<double> GraphData { get; set; }
        public int TotalDataCount { get; set; }
        public ImageSource GraphTodayPoint { get; set; }
        public string TitleLabelText { get; set; }
        public string PeriodLabelText { get; set; }
        public string LevelLabelText { get; set; }
        public List<string> HorizontalPeriodLabelText { get; set; }
        public List<string> VerticalPeriodLabelText { get; set; }

        public void StartAnimation()
        {
        }

        public void ResetAnimation()
        {
        }
    }

    public class DordarioHomeStatusGraphView : AbsoluteLayout
    {
        public static readonly string ThemeKey_Label = "DordarioHomeStatusGraphView.Label";
        public static readonly string ThemeKey_CurrentLine = "DordarioHomeStatusGraphView.CurrentLine";

        public DordarioGraphView.GraphState State { get; set; }
        public List<double> GraphData { get; set; }
        public int TotalDataCount { get; set; }
        public List<string> VerticalPeriodLabelText { get; set; }
        public ImageSource GraphFrame { get; set; }
        public ImageSource GraphMask { get; set; }
        public ImageSource GraphTodayPoint { get; set; }

        public void Clear()
        {
        }

        public void DrawGraphFrame()
        {
        }

        public void StartAnimation()
        {
        }

        public void ResetAnimation()
        {
        }
    }

    public static class DordarioGraphImage
    {
        public static readonly string ThemeKey = "DordarioGraphImage";
        public static readonly string ThemeKeyOffset = "DordarioGraphImage.Offset";
    }

    public class DordarioBatteryMeter : ContentView
    {
        // Normal: the large meter of the charge views, Full: the small meter of the home status cards.
        public enum MetterState
        {
            Normal, Full,
            NORMAL = Normal, StateNormal = Normal, BatteryFlashing = Normal,
            RUN = Full, State1 = Full, Level1 = Full,
        }

        public MetterState State { get; set; }
        public int BatteryLevel { get; set; }
        public string FrameImage { get; set; }
        public string GageImage { get; set; }
        public string GageImageLow { get; set; }
        public double Round { get; set; }
        public Thickness MaskedMargin { get; set; }

        public void StartAnimation()
        {
        }

        public void ResetAnimation()
        {
        }
    }
}
