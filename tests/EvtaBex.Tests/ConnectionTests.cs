/*
 * Tests watch connection flows with fresh Hosts, so each test runs the consent flow itself before
 * registering. Host.Register drives scanning and registration. After cuts out one command's output
 * and fails with a message when that command never ran. Some tests also read simulated_watch.json
 * in the data folder to check what the simulated watch stored.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace EvtaBex.Tests
{
    public class ConnectionTests
    {
        // What the host printed after that command, up to the next one.
        private static string After(string output, string command)
        {
            // Ordinal search, so the match does not depend on culture rules.
            var start = output.IndexOf("\n$ " + command + "\n", StringComparison.Ordinal);
            Assert.True(start >= 0, "no command " + command);
            var end = output.IndexOf("\n$ ", start + 1, StringComparison.Ordinal);
            // If no later command follows, the slice runs to the end of the output.
            return output.Substring(start, (end < 0 ? output.Length : end) - start);
        }

        [Fact]
        public void RegisteringTheWatchFoundShowsItsModelAndEndsOnItsHomePagePaired()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register);
            // The "tap 10" step inside Host.Register brings up the detection popup, whose suffix
            // names the watch's family.
            Assert.Contains("overlay: DetectWatchPopupQXMJ8", After(output, "tap 10"));
            var connecting = After(output, "tap Register the watch to the app");
            Assert.Contains("page: ConnectingPageQXMJ3", connecting);
            Assert.Contains("\"GST-B200\"", connecting);
            Assert.Contains("page: HomePageQXMJ8", Host.Last(output));
            Assert.Contains("\"Paired\"", File.ReadAllText(Path.Combine(host.Data, "simulated_watch.json")));
        }

        [Fact]
        public void AWatchOfAnotherFamilyIsRegisteredAndOpensItsFamilysWatchSettings()
        {
            // Only the simulated model changes; the same registration steps then lead to a
            // different family's pages.
            using var host = new Host { WatchModel = "GA-1100" };
            var output = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap GA-1100" });
            Assert.Contains("overlay: DetectWatchPopupQXMJ5", After(output, "tap 10"));
            // The first "wait 2" in the run is where the connected home page appears.
            Assert.Contains("page: HomePageQXMJ5", After(output, "wait 2"));
            Assert.Contains("page: SettingsConnectedWatchPageQXMJ5", Host.Last(output));
            Assert.Contains("entry \"GA-1100\"", Host.Last(output));
        }

        [Fact]
        public void ARegisteredWatchReconnectsOnASecondStartListsItsNewestTimeAdjustmentFirstAndItsDisconnectIsShown()
        {
            using var host = new Host();
            host.Run(Host.Consent, Host.Register);
            // The second run starts at the splash with the watch already registered, so connecting
            // goes straight to the home page, with no certificate page.
            var output = host.Run("wait 3", "tap 5", "tap Connect to new watch", "tap GST-B200", "wait 5",
                "tap 8", "tap GST-B200", "tap Time adjustment", "back", "tap Disconnect", "tap Ok");
            Assert.Contains("page: ConnectingPageQXMJ3", After(output, "tap GST-B200"));
            // Captures the first two entries under the history heading, in their listed order.
            var history = Regex.Match(After(output, "tap Time adjustment"), "\"Time adjustment history\"\n11\\. \"(.+)\"\n12\\. \"(.+)\"");
            // The first entry must compare greater than the second by ordinal text order.
            Assert.True(string.CompareOrdinal(history.Groups[1].Value, history.Groups[2].Value) > 0, "the newest first");
            Assert.DoesNotContain("PPLCertificatePage", output);
            Assert.Contains("page: HomePageQXMJ8", After(output, "wait 5"));
            Assert.Contains("\"Communications with the watch terminated\"", Host.Last(output));
            Assert.Contains("page: HomePageQXMJ8", Host.Last(output));
        }

        [Fact]
        public void TheCertificateShowsTheWatchSerialAfterRegisteringAndFromTheWatchSettings()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap GST-B200", "tap Premium production line certificate", "wait 1" });
            // The first "wait 8" in the run is where registration shows the certificate with the
            // serial.
            Assert.Contains("\"No.D05A00000001\"", After(output, "wait 8"));
            Assert.Contains("page: SettingsCertificatePage", Host.Last(output));
            Assert.Contains("\"No.D05A00000001\"", Host.Last(output));
        }

        [Fact]
        public void BluetoothOffShowsItsPopupUntilBluetoothIsBackOnAndDropsTheWatch()
        {
            using var host = new Host();
            // Bluetooth is toggled once before registering, at the model selection page, and once
            // after, with the watch connected.
            var output = host.Run(Host.Consent, new[] { "bluetooth off", "bluetooth on" }, Host.Register, new[] { "bluetooth off", "bluetooth on" });
            Assert.Contains("overlay: BtOffPopup", After(output, "bluetooth off"));
            // Turning Bluetooth back on closes the popup and returns to the page it covered.
            Assert.Contains("page: ModelSelectPage", After(output, "bluetooth on"));
            Assert.DoesNotContain("BtOffPopup", After(output, "bluetooth on"));
            // The watch's home shows it disconnected: no battery, the button to the registered watches.
            Assert.Contains("page: HomePageQXMJ8", Host.Last(output));
            Assert.DoesNotContain("cmn_icon_battery", Host.Last(output));
            Assert.Contains("image cmn_barbutton_exchange", Host.Last(output));
        }
    }
}
