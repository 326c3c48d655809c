/*
 * Singleton over a platform status store that reports, per watch identifier, the last adjust and
 * charge dates plus daily-status and self-update histories. For the virtual watch identifier, or
 * whenever the library runs in AutoTest mode, the date and daily-status queries skip the store.
 * They return demo data anchored at Library.Instance.UTCTimeOnEnterVirtualWatchMode instead. The
 * demo history is rebuilt on each call from a fixed table of value pairs, one WatchStatus per day
 * counting backward from that anchor. SelfUpdateStatusList and ReplaceTestData always go to the
 * store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace SyraZo
{
    public class StatusData
    {
        public static StatusData Instance { get; } = new StatusData();

        private readonly IStatusData mStatusData;

        /// <summary>
        /// Used only to format the demo date, so the yyyyMMdd text uses the Gregorian calendar
        /// whatever the device culture is.
        /// </summary>
        private readonly CultureInfo CULTUREINFO_US = new CultureInfo("en-US");

        private StatusData()
        {
            mStatusData = DependencyService.Get<IStatusData>();
        }

        /// <summary>
        /// Either condition is enough: the virtual watch always gets demo data, and in AutoTest
        /// mode every identifier does.
        /// </summary>
        private bool IsUseDemoData(string identifier)
        {
            return "virtual_watch_identifier" == identifier || Library.Instance.RunningMode == RunningMode.AutoTest;
        }

        /// <summary>
        /// In demo mode, both this date and the last charge date equal the moment virtual watch
        /// mode was entered.
        /// </summary>
        public DateTime LastAdjustDate(string identifier)
        {
            if (IsUseDemoData(identifier))
            {
                return Library.Instance.UTCTimeOnEnterVirtualWatchMode;
            }
            return mStatusData.LastAdjustDate(identifier);
        }

        public DateTime LastChargeDate(string identifier)
        {
            if (IsUseDemoData(identifier))
            {
                return Library.Instance.UTCTimeOnEnterVirtualWatchMode;
            }
            return mStatusData.LastChargeDate(identifier);
        }

        public List<WatchStatus> WatchStatusList(string identifier)
        {
            if (IsUseDemoData(identifier))
            {
                return DemoWatchStatusList();
            }
            return mStatusData.WatchStatusList(identifier);
        }

        /// <summary>
        /// There is no demo branch here, so the virtual identifier reaches the store as it is.
        /// </summary>
        public List<SelfUpdateStatus> SelfUpdateStatusList(string identifier)
        {
            return mStatusData.SelfUpdateStatusList(identifier);
        }

        public bool ReplaceTestData(string identifier)
        {
            return mStatusData.ReplaceTestData(identifier);
        }

        // デモ用
        private List<WatchStatus> DemoWatchStatusList()
        {
            // Each pass takes two table values, the first as SelfAdjust and the second as
            // SelfCharge for one day. It starts at the anchor day and steps back one day per pass.
            // So the anchor day gets 2 and 10, the day before gets 1 and 20, and so on. A table of
            // n values yields ceil(n/2) entries, newest first.
            DateTime currentTime = Library.Instance.UTCTimeOnEnterVirtualWatchMode;
            List<WatchStatus> statusList = new List<WatchStatus>();
            for (int i = 0; i < DemoSelfAdjustChargeData.Length; i += 2)
            {
                WatchStatus status = new WatchStatus();
                // Formats the DateTime's own calendar fields with no time-zone conversion, then
                // parses the eight-digit text into the integer Date.
                string dateString = currentTime.ToString("yyyyMMdd", CULTUREINFO_US);
                status.Date = Int32.Parse(dateString);
                status.SelfAdjust = DemoSelfAdjustChargeData[i];
                // Guards an odd-length table; in that case the last entry keeps whatever
                // SelfCharge a new WatchStatus starts with.
                if (i + 1 < DemoSelfAdjustChargeData.Length)
                {
                    status.SelfCharge = DemoSelfAdjustChargeData[i + 1];
                }
                statusList.Add(status);

                // Stepping through DateTime lets month and year boundaries roll over correctly as
                // the history goes backward.
                currentTime = currentTime.AddDays(-1);
            }
            return statusList;
        }

        /// <summary>
        /// Flat list of alternating SelfAdjust and SelfCharge values, newest day first; changing
        /// its length changes how many days of demo history are produced.
        /// </summary>
        private static int[] DemoSelfAdjustChargeData = {
            2, 10, 1, 20, 3, 10, 4, 10, 3, 30, 1, 20, 1, 10, 2, 10, 1, 20, 0, 10, 2, 10, 3, 30, 4, 20, 4, 10, 2, 10, 2, 20, 1, 10,
            4, 10, 5, 30, 2, 20, 2, 10, 1, 10, 3, 20, 3, 10, 1, 10, 1, 30, 3, 20, 2, 10, 1, 9, 2, 10, 0, 9, 0, 9, 1, 20, 4, 10,
            5, 8, 2, 9, 2, 10, 5, 9, 1, 9, 2, 20, 0, 10, 1, 8, 1, 9, 1, 10, 2, 9, 2, 9, 2, 20, 2, 10, 1, 8, 2, 9, 4, 10, 2, 9,
            3, 9, 3, 20, 2, 10, 2, 8, 1, 9, 2, 9, 0, 9, 1, 9, 2, 10, 1, 9, 2, 7, 0, 8, 2, 9, 2, 9, 0, 9, 2, 10, 1, 9, 2, 7, 0,
            8, 2, 9, 2, 9, 1, 9, 2, 10, 3, 9, 3, 7, 2, 8, 4, 9, 2, 9, 4, 9, 2, 10, 2, 9, 3, 7, 2, 8, 2, 9, 4, 9, 2, 9, 2, 10, 3,
            9, 2, 7, 0, 8, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0,
            10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20,
            0, 20, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20, 0, 20, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20, 0, 20, 0, 30, 0,
            20, 0, 10, 0, 20, 0, 20, 0, 20, 0, 20, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30,
            0, 20, 0, 30, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0, 30, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0, 30, 0,
            20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0, 30, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0, 30, 0, 20, 0, 30, 0, 20,
            0, 20, 0, 40, 0, 30, 0, 30, 0, 30, 0, 40, 0, 30, 0, 30, 0, 40, 0, 30, 0, 30, 0, 30, 0, 40, 0, 30, 0, 30, 0, 40, 0,
            30, 0, 30, 0, 30, 0, 40, 0, 30, 0, 30, 0, 40, 0, 30, 0, 30, 0, 30, 0, 40, 0, 30, 0, 30, 0, 40, 0, 30, 0, 30, 0, 30,
            0, 40, 0, 30, 0, 30, 0, 50, 0, 40, 0, 30, 0, 30, 0, 30, 0, 10, 0, 5, 0, 50, 0, 40, 0, 30, 0, 30, 0, 30, 0, 10, 0, 5,
            0, 50, 0, 40, 0, 30, 0, 30, 0, 30, 0, 10, 0, 5, 0, 50, 0, 40, 0, 30, 0, 30, 0, 30, 0, 10, 0, 5, 0, 40, 0, 40, 0, 20,
            0, 30, 0, 20, 0, 9, 0, 6, 0, 40, 0, 40, 0, 20, 0, 30, 0, 20, 0, 9, 0, 6, 0, 40, 0, 40, 0, 20, 0, 30, 0, 20, 0, 9, 0,
            6, 0, 40, 0, 40, 0, 20, 0, 30, 0, 20, 0, 9, 0, 6, 0, 40, 0, 40, 0, 20, 0, 30, 0, 20, 0, 9, 0, 6, 0, 20, 0, 20, 0, 10,
            0, 10, 0, 10, 0, 9, 0, 5, 0, 20, 0, 20, 0, 10, 0, 10, 0, 10, 0, 9, 0, 5, 0, 20, 0, 20, 0, 10, 0, 10, 0, 10, 0, 9, 0,
            5, 0, 20, 0, 20, 0, 10, 0, 10, 0, 10, 0, 9, 0, 5, 0, 20, 0, 20, 0, 10, 0, 10, 0, 10, 0, 9, 0, 5, 0, 10, 0, 20, 0, 10,
            0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 2, 0, 30, 0, 20, 0, 10, 0, 2, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20,
            0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 2, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20,
            0, 10, 0, 2, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30,
            0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 9,
            0, 10, 0, 9, 0, 9, 0, 20, 0, 10, 0, 8, 0, 9, 0, 10, 0, 9, 0, 9, 0, 20, 0, 10, 0, 8, 0, 9, 0, 10, 0, 9, 0, 9, 0, 20, 0,
            10, 0, 8, 0, 9, 0, 10, 0, 9, 0, 9, 0, 20, 0, 10, 0, 8, 0, 9, 0, 9, 0, 9, 0, 9, 0, 10, 0, 9, 0, 7, 0, 8, 0, 9, 0, 9, 0,
            9, 0, 10, 0, 9, 0, 7, 0, 8, 0, 9, 0, 9, 0, 9, 0, 10, 0, 9, 0, 7, 0, 8, 0, 9, 0, 9, 0, 9, 0, 10, 0, 9, 0, 7, 0, 8, 0, 9,
            0, 9, 0, 9, 0, 10, 0, 9, 0, 7, 0, 8, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0,
            30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0, 10, 0, 20, 0, 10, 0, 10, 0, 30, 0, 20, 0, 10, 0,
            20, 0, 20, 0, 20, 0, 20, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20, 0, 20, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20, 0,
            20, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20, 0, 20, 0, 30, 0, 20, 0, 10, 0, 20, 0, 20, 0, 20, 0, 20, 0, 30, 0, 20, 0,
            10, 0, 30, 0, 20, 0, 30, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0, 30, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0,
            30, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0, 30, 0, 20, 0, 30, 0, 20, 0, 10, 0, 30, 0, 20, 0, 30
        };
    }
}
