using Xunit;

namespace EvtaBex.Tests
{
    // Switching, managing and clearing registered watches; guides and the past-notification list.
    public class WatchManagementTests
    {
        [Fact]
        public void ConnectToADifferentWatchDisconnectsAndOpensTheModelSelectPage()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap Connect to a different watch", "tap Disconnect", "tap Ok" });
            Assert.Contains("overlay: BtDisconnectOverlay", Host.Last(output));
            Assert.Contains("page: ModelSelectPage", Host.Last(output));

            // Not connected, the home page's exchange button lists the registered watches.
            var home = host.Run("wait 3", "tap 5");
            Assert.Contains("overlay: BtOnOverlay", Host.Last(home));
            Assert.Contains("\"Connect to new watch\"", Host.Last(home));
        }

        [Fact]
        public void RenameDisconnectAndDeleteTheRegisteredWatch()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap GST-B200", "type My Watch", "tap Disconnect", "tap Ok",
                "wait 1", "tap 7", "tap My Watch", "tap Delete pairing registration", "tap Ok" });
            Assert.Contains("\"Previously registered watch\"", output);
            Assert.Contains("\"No watch is currently registered\"", Host.Last(output));

            var again = host.Run("wait 3");
            Assert.Contains("page: ModelSelectPage", Host.Last(again));
        }

        [Fact]
        public void HelpClearsThePairingOfAWatchOnlyWhenItIsNotConnected()
        {
            using var host = new Host();
            var connected = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap Help", "tap Clear the pairing information" });
            Assert.Contains("\"Pairing information cannot be cleared\"", Host.Last(connected));

            var output = host.Run("wait 3", "tap 7", "tap Help", "tap Clear the pairing information", "tap GST-B200", "tap Delete pairing registration", "tap Ok");
            Assert.Contains("\"There is no pairing information\"", Host.Last(output));
        }

        [Fact]
        public void GuideOpensFromTheConnectGuidanceAndShowsCategoriesAndSubGuides()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, new[] { "tap 16", "tap 3", "tap View guide", "tap Guide stopwatch",
                "tap Guide time adjustment Guide connection Guide phone finder" });
            Assert.Contains("page: GuideCategoryPageQXMJ8", output);
            Assert.Contains("\"Guide start stop\"", output);
            Assert.Contains("page: GuideTimeReceptionPageQXMJ8", Host.Last(output));
        }

        [Fact]
        public void PastNotificationListOpensForTheWatch()
        {
            using var host = new Host();
            var output = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap GST-B200", "tap Past notification list" });
            Assert.Contains("page: SettingsGuidanceListPage", Host.Last(output));
            Assert.Contains("\"There is no notice\"", Host.Last(output));
        }
    }
}
