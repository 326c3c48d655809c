using System;
using System.IO;
using Xunit;

namespace EvtaBex.Tests
{
    public class ConnectionTests
    {
        // What the host printed after that command, up to the next one.
        private static string After(string output, string command)
        {
            var start = output.IndexOf("\n$ " + command + "\n", StringComparison.Ordinal);
            Assert.True(start >= 0, "no command " + command);
            var end = output.IndexOf("\n$ ", start + 1, StringComparison.Ordinal);
            return output.Substring(start, (end < 0 ? output.Length : end) - start);
        }

        [Fact]
        public void RegisteringTheWatchFoundShowsItsModelAndEndsOnItsHomePagePaired()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register);
            Assert.Contains("overlay: DetectWatchPopupQXMJ8", After(output, "tap 10"));
            var connecting = After(output, "tap Register the watch to the app");
            Assert.Contains("page: ConnectingPageQXMJ3", connecting);
            Assert.Contains("\"GST-B200\"", connecting);
            Assert.Contains("page: HomePageQXMJ8", Host.Last(output));
            Assert.Contains("\"Paired\"", File.ReadAllText(Path.Combine(host.Data, "simulated_watch.json")));
        }

        [Fact]
        public void ARegisteredWatchReconnectsOnASecondStartAndItsDisconnectIsShown()
        {
            using var host = new Host();
            host.Run(Host.Consent, Host.Register);
            var output = host.Run("wait 3", "tap 5", "tap Connect to new watch", "tap GST-B200", "wait 5",
                "tap 8", "tap GST-B200", "tap Disconnect", "tap Ok");
            Assert.Contains("page: ConnectingPageQXMJ3", After(output, "tap GST-B200"));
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
            Assert.Contains("\"No.D05A00000001\"", After(output, "wait 8"));
            Assert.Contains("page: SettingsCertificatePage", Host.Last(output));
            Assert.Contains("\"No.D05A00000001\"", Host.Last(output));
        }

        [Fact]
        public void BluetoothOffShowsItsPopupUntilBluetoothIsBackOn()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, new[] { "bluetooth off", "bluetooth on" });
            Assert.Contains("overlay: BtOffPopup", After(output, "bluetooth off"));
            Assert.Contains("page: ModelSelectPage", Host.Last(output));
            Assert.DoesNotContain("BtOffPopup", Host.Last(output));
        }
    }
}
