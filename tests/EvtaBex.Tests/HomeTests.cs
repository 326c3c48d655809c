/*
 * Drives the app host through consent, registration and the world time card, then checks the
 * printed screen and the simulated watch's stored values. Each Run is a separate process on one
 * data folder, so a test can span several runs and read simulated_watch.json after they exit.
 * WatchCity decodes one stored slot into the city number and DST byte that the asserts compare.
 * Host.Last limits a check to what the final command printed, and Substring with LastIndexOf cuts
 * out the part printed after one command.
 */
using System;
using System.IO;
using System.Text.Json;
using Xunit;

namespace EvtaBex.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Opens the home page's world time card; the wait gives the card time to print before the
        /// next command.
        /// </summary>
        private static readonly string[] WorldTimeCard = { "tap World time big", "wait 2" };

        // A city slot of the simulated watch ("HT", "WT1"): its city number and DST setting (0 off, 1 on, 2 auto).
        private static (int CityNo, int Dst) WatchCity(Host host, string slot)
        {
            // The host process has exited by the time this runs, so the file holds the watch state
            // that run left behind.
            using var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(host.Data, "simulated_watch.json")));
            // Values holds base64 strings, one per slot key; GetBytesFromBase64 turns the slot
            // into its raw bytes.
            var value = json.RootElement.GetProperty("Values").GetProperty(slot).GetBytesFromBase64();
            // Bytes 0 to 3 form the city number in the machine's byte order, and byte 4 is the DST
            // setting.
            return (BitConverter.ToInt32(value, 0), value[4]);
        }

        [Fact]
        public void HomeOfTheConnectedWatchShowsItsBatteryAndItsWorldTimeCard()
        {
            using var host = new Host();
            var last = Host.Last(host.Run(Host.Consent, Host.Register, WorldTimeCard));
            Assert.Contains("page: HomePageQXMJ8", last);
            Assert.Contains("image cmn_icon_battery_6", last);
            Assert.Contains("\"UTC\"", last);
            Assert.Contains("image cmn_button_exchange_time", last);
        }

        [Fact]
        public void DemoStatusShowsTheLastCorrectionThenTheLastCharge()
        {
            using var host = new Host();
            // No Register: demo mode is entered from model selection, so no real watch is
            // connected.
            var output = host.Run(Host.Consent, new[] { "tap 4", "wait 1", "tap Demo mode", "wait 1", "tap Ok", "wait 1", "tap 7", "wait 4",
                "tap Self adjust", "wait 1", "tap Self charge", "wait 1" });
            Assert.Contains("page: HomeSatusPageQXMJ3", output);
            Assert.Contains("\"Latest correction date\"", output);
            // Only the last command, tap Self charge, must show the last-charge line.
            Assert.Contains("\"Latest update / ", Host.Last(output));
        }

        [Fact]
        public void WorldTimeCityFromTheListWithSummerTimeOnIsSetOnTheWatch()
        {
            using var host = new Host();
            // Auto then On a switches the city's summer time from automatic to forced on before
            // the city is sent.
            var last = Host.Last(host.Run(Host.Consent, Host.Register, WorldTimeCard, new[] { "tap UTC", "wait 2", "tap 6", "wait 1",
                "tap Paris", "wait 1", "tap Auto", "tap On a", "wait 1", "tap Set this city to the watch", "wait 14" }));
            Assert.Contains("page: HomePageQXMJ8", last);
            Assert.Contains("\"Paris\"", last);
            // WT1 must hold city number 160 with DST 1, which is On as chosen above.
            Assert.Equal((160, 1), WatchCity(host, "WT1"));
        }

        [Fact]
        public void StatusOfAWatchWithNoChargeAndAHomeCityWestOfUtcShowsNoChargeDate()
        {
            using var host = new Host();
            // The first run sets New York as the world city, then tap 40 exchanges home and world
            // and the exchange is sent to the watch.
            host.Run(Host.Consent, Host.Register, WorldTimeCard, new[] { "tap UTC", "wait 2", "tap 6", "wait 1", "tap New York", "wait 1",
                "tap Set this city to the watch", "wait 14", "tap 40", "wait 3", "tap Send setting to watch", "wait 4" });
            // A second start: New York (UTC-5), swapped to home, now comes from the watch.
            var last = Host.Last(host.Run("wait 4", "tap Self charge", "wait 1"));
            // The second run's Self charge screen must leave out the last-charge line.
            Assert.Contains("page: HomeSatusPageQXMJ8", last);
            Assert.DoesNotContain("Latest update", last);
        }

        [Fact]
        public void SwapSendsTheHomeAndWorldCitiesToTheWatchExchanged()
        {
            using var host = new Host();
            // Send is pressed during the preview too, which takes no input; the press after it sends.
            var output = host.Run(Host.Consent, Host.Register, WorldTimeCard, new[] { "tap 40", "wait 3", "tap Send setting to watch", "wait 4",
                "tap Send setting to watch", "wait 4", "tap Status", "wait 1" });
            // After the exchange the HT slot must hold city number 0 and WT1 some other city.
            Assert.Equal(0, WatchCity(host, "HT").CityNo);
            Assert.NotEqual(0, WatchCity(host, "WT1").CityNo);
            // Everything printed from the last "$ wait 4" on, which is after the second send.
            var swapped = output.Substring(output.LastIndexOf("$ wait 4"));
            // Three items in a row: a quoted city, the arrow image and then "UTC", so UTC now sits
            // after the arrow.
            Assert.Matches("\"[^\"]+\"\n\\d+\\. image cmn_button_worldtime_arrow\n\\d+\\. \"UTC\"", swapped);
            Assert.Contains("page: HomePageQXMJ8", Host.Last(output));
            Assert.Contains("\"Self adjust\"", Host.Last(output));
        }

        [Fact]
        public void ANewlyChosenWorldCityShowsTheAutomaticSummerTimeItIsSentWith()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register, WorldTimeCard, new[] { "tap UTC", "wait 2", "tap 6", "wait 1",
                "tap Paris", "wait 1", "tap Auto", "tap Off a", "wait 1", "tap Set this city to the watch", "wait 14",
                "tap Paris", "wait 2", "tap 6", "wait 1", "tap Los Angeles", "wait 1", "tap Set this city to the watch", "wait 8" });
            // The text printed from the Los Angeles tap onward.
            var chosen = output.Substring(output.LastIndexOf("$ tap Los Angeles"));
            // IndexOf starts at 1 to skip this command's own "$", so the cut ends at the next
            // command and covers only the city's detail screen.
            Assert.Contains("\"Auto\"", chosen.Substring(0, chosen.IndexOf("\n$ ", 1)));
            // DST is 2 (auto) even though the earlier Paris send forced it off.
            Assert.Equal((190, 2), WatchCity(host, "WT1"));
        }

        [Fact]
        public void AWorldCityWithAutomaticSummerTimeShowsItsSummerOffsetDuringItsSummerAndOffForcesTheStandardOne()
        {
            // Sydney's or London's summer: one of them is in it on any day.
            var (city, summer, standard) = TimeZoneInfo.FindSystemTimeZoneById("Australia/Sydney").IsDaylightSavingTime(DateTime.UtcNow)
                ? ("Sydney", "\"UTC+11\"\n", "\"UTC+10\"\n") : ("London", "\"UTC+1\"\n", "\"UTC+0\"\n");
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register, WorldTimeCard, new[] { "tap UTC", "wait 2", "tap 6", "wait 1",
                "tap " + city, "wait 1", "tap Auto", "tap Off a", "wait 1" });
            // The slice from the city tap up to the Auto tap shows the city while its summer time
            // is still automatic.
            var auto = output.Substring(output.LastIndexOf("$ tap " + city), output.LastIndexOf("$ tap Auto") - output.LastIndexOf("$ tap " + city));
            Assert.Contains(summer, auto);
            Assert.Contains("image cmn_icon_dst", auto);
            // After Off is chosen, the final screen must show the standard offset and no DST icon.
            Assert.Contains(standard, Host.Last(output));
            Assert.DoesNotContain("image cmn_icon_dst", Host.Last(output));
        }

        [Fact]
        public void TimeZoneChangeIsAnAlertInTheForegroundAndANotificationWhileThePickerIsOpen()
        {
            using var host = new Host();
            // The first zone change happens in the foreground and is dismissed with Ok; the second
            // comes while the Music picker is open.
            var output = host.Run(Host.Consent, Host.Register, new[] { "timezone Asia/Tokyo", "tap Ok", "tap 7", "wait 1", "tap GST-B200", "wait 1",
                "tap Phone finder settings", "wait 1", "tap Sound list", "wait 1", "tap Music", "timezone America/Denver" });
            // The alert has an empty title, the message and one Ok button, separated by " | ".
            Assert.Contains("alert:  | The time zone was changed | [Ok]", output);
            Assert.Contains("> notification (998): The time zone unknown", Host.Last(output));
        }
    }
}
