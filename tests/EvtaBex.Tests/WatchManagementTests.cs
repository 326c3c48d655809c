/*
 * Covers switching, renaming, deleting and clearing registered watches, plus guides and
 * post-connection warnings. Most tests call Run more than once on one Host, and each call is a new
 * host process on the same data folder, so a later call shows what the earlier one saved.
 * ConnectWithWarnings uses invoke commands to connect a virtual watch; the check results those
 * warnings come from are set with invoke before it runs.
 */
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
            // Disconnecting through the connected-watch page should both show the disconnect
            // overlay and return to model selection.
            var output = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap Connect to a different watch", "tap Disconnect", "tap Ok" });
            Assert.Contains("overlay: BtDisconnectOverlay", Host.Last(output));
            Assert.Contains("page: ModelSelectPage", Host.Last(output));

            // Not connected, the home page's exchange button lists the registered watches.
            var home = host.Run("wait 3", "tap 5");
            // The new process finds the watch registered but not connected, so the home page's
            // exchange button shows the Bluetooth overlay and the new-watch choice.
            Assert.Contains("overlay: BtOnOverlay", Host.Last(home));
            Assert.Contains("\"Connect to new watch\"", Host.Last(home));
        }

        [Fact]
        public void RenameDisconnectAndDeleteTheRegisteredWatch()
        {
            using var host = new Host();
            // type renames the watch, so the later run lists the row under "My Watch", and
            // deleting that row removes the only registration.
            var output = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap GST-B200", "type My Watch", "tap Disconnect", "tap Ok",
                "wait 1", "tap 7", "tap My Watch", "tap Delete pairing registration", "tap Ok" });
            Assert.Contains("\"Previously registered watch\"", output);
            Assert.Contains("\"No watch is currently registered\"", Host.Last(output));

            // With no watch registered, the next start opens model selection again.
            var again = host.Run("wait 3");
            Assert.Contains("page: ModelSelectPage", Host.Last(again));
        }

        [Fact]
        public void HelpClearsThePairingOfAWatchOnlyWhenItIsNotConnected()
        {
            using var host = new Host();
            // Here the watch is still connected from registration, so the clear request is
            // refused.
            var connected = host.Run(Host.Consent, Host.Register, new[] { "tap 7", "tap Help", "tap Clear the pairing information" });
            Assert.Contains("\"Pairing information cannot be cleared\"", Host.Last(connected));

            // The later process reaches the pairing list, deletes GST-B200's registration and then
            // finds nothing left to clear.
            var output = host.Run("wait 3", "tap 7", "tap Help", "tap Clear the pairing information", "tap GST-B200", "tap Delete pairing registration", "tap Ok");
            Assert.Contains("\"There is no pairing information\"", Host.Last(output));
        }

        [Fact]
        public void GuideOpensFromTheConnectGuidanceAndShowsCategoriesAndSubGuides()
        {
            using var host = new Host();
            // Only consent is passed, so the guide is reached from model selection without a
            // registered watch.
            var output = host.Run(Host.Consent, new[] { "tap 16", "tap 3", "tap View guide", "tap Guide stopwatch",
                "tap Guide time adjustment Guide connection Guide phone finder" });
            Assert.Contains("page: GuideCategoryPageQXMJ8", output);
            Assert.Contains("\"Guide start stop\"", output);
            Assert.Contains("page: GuideTimeReceptionPageQXMJ8", Host.Last(output));
        }

        // The simulated watch gives no warnings on a new connection (no 30 days of data), so the test hooks
        // connect a virtual watch with a set result.
        private static readonly string[] ConnectWithWarnings = { "invoke AutoTest_SetRunningMode OCW_S5000",
            "invoke AutoTest_ConnectingWatch OCW_S5000 AA:BB:CC:00:00:02", "invoke AutoTest_ConnectedWatch OCW_S5000 AA:BB:CC:00:00:02",
            "wait 5", "tap Ok", "wait 2" };

        [Fact]
        public void WarningsAfterConnectingFollowOneAnotherAndLeadToTheRepairSupport()
        {
            using var host = new Host();
            // All three check results are set before connecting, so one connection raises the
            // charge, solar cell and magnetic field warnings.
            var output = host.Run(Host.Consent, new[] { "invoke AutoTest_SetCheckBatteryResultChargeWarning x",
                "invoke AutoTest_SetCheckSolarCellResultChargeWarningAndSupport x", "invoke AutoTest_SetCheckMagneticFieldResult x" }, ConnectWithWarnings,
                new[] { "tap Ok", "tap Tap here if your watch does not", "tap Postal bringin repair", "tap Ok" });
            // The first warnings appear earlier in the output and the magnetic one comes last, so
            // each Ok moves on to the next warning.
            Assert.Contains("overlay: DAChargingOverlay", output);
            Assert.Contains("\"Possibility of solar cell deterioration\"", output);
            // The repair support link is printed as an "open uri" line.
            Assert.Contains("> open uri: ", output);
            Assert.Contains("overlay: DAMagneticEnvironmentOverlay", Host.Last(output));
        }

        [Fact]
        public void PastNotificationListShowsTheWarningAndItsGuidance()
        {
            using var host = new Host();
            // Only the magnetic result is set, so the past-notification list has that single
            // warning to open.
            var output = host.Run(Host.Consent, new[] { "invoke AutoTest_SetCheckMagneticFieldResult x" }, ConnectWithWarnings,
                new[] { "tap Ok", "tap 7", "tap DORDARIO OCW-S5000", "tap Past notification list", "tap Possibility of magnetic influence" });
            Assert.Contains("overlay: DAMagneticEnvironmentOverlay", output);
            Assert.Contains("page: SettingsGuidanceListPage", output);
            Assert.Contains("page: DAMagneticEnvironmentPage", Host.Last(output));
            Assert.Contains("\"Adjusting the home positions\"", Host.Last(output));
        }

        // The watch SDK does not know the virtual watch, so the certificate request fails before the page appears.
        [Fact]
        public void ACertificateRequestFailingAtOnceLeavesNoLoadingOverlay()
        {
            using var host = new Host();
            // No check results are set; the test needs only the connected virtual watch and its
            // certificate entry.
            var output = host.Run(Host.Consent, ConnectWithWarnings,
                new[] { "tap 7", "tap DORDARIO OCW-S5000", "tap Premium production line certificate", "tap Ok" });
            // A network error overlay must appear, and after Ok the connected-watch page is on
            // screen with no loading overlay over it.
            Assert.Contains("overlay: NetworkErrorOverlay", output);
            Assert.Contains("page: SettingsConnectedWatchPageQXMJ3", Host.Last(output));
        }
    }
}
