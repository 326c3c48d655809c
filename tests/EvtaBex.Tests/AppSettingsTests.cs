/*
 * Tests the settings hub by driving a Host with text commands and checking what it prints. The
 * Consented fixture runs the consent flow once, and Start copies that fixture's data folder into
 * each new Host, so every test begins at the splash and not at the terms. Host.Run takes several
 * command lists and runs them in order. After cuts out the output of one command, and Host.Last
 * gives the final part, so assertions can target one screen. Tests that run a Host twice keep its
 * data folder, so the second run sees what the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace EvtaBex.Tests
{
    // The settings hub reached by the gear: demo mode, about, legal texts, consent, hidden pages, brand site, test hooks.
    public class AppSettingsTests : IClassFixture<AppSettingsTests.Consented>
    {
        // One data folder past the first-run consent, copied for each test (which then starts at the splash).
        public sealed class Consented : IDisposable
        {
            /// <summary>
            /// Shared by every test in the class and disposed once, after the last one.
            /// </summary>
            public readonly Host Host = new Host();
            public Consented() => Host.Run(Host.Consent);
            public void Dispose() => Host.Dispose();
        }

        /// <summary>
        /// Only its data folder is read, as the template that Start copies.
        /// </summary>
        private readonly Consented mConsented;
        /// <summary>
        /// Every test starts at the splash, so each run opens with this step before its own
        /// commands.
        /// </summary>
        private static readonly string[] Splash = { "wait 3" };

        public AppSettingsTests(Consented consented) => mConsented = consented;

        /// <summary>
        /// Gives each test its own Host, so no test sees another's changes.
        /// </summary>
        private Host Start()
        {
            var host = new Host();
            // Walks all subfolders and recreates each relative path under the new Host's data
            // folder, so nested files land where the consented state had them.
            foreach (var file in Directory.GetFiles(mConsented.Host.Data, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(host.Data, Path.GetRelativePath(mConsented.Host.Data, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return host;
        }

        /// <summary>
        /// Reaches the about page from the start screen; other command lists are appended to it.
        /// </summary>
        private static readonly string[] About = { "tap 4", "tap About renlelor", "wait 1" };
        /// <summary>
        /// The about steps plus five "tap 19" and a wait, nine commands in all; the hidden-menu
        /// test checks the fourth and fifth of those taps.
        /// </summary>
        private static readonly string[] HiddenMenu = About.Concat(Enumerable.Repeat("tap 19", 5)).Append("wait 1").ToArray();

        // What the host printed after the nth use of a command.
        private static string After(string output, string command, int n = 1)
        {
            // The search for the first match starts at index 0 because at begins at -1.
            var at = -1;
            // Each pass searches from one past the previous match. With n = 2 and "tap 7" used
            // twice, the second pass finds the later use.
            for (var i = 0; i < n; i++)
                at = output.IndexOf("\n$ " + command + "\n", at + 1);
            // The slice ends at the next "\n$ " marker, which is the start of the next command's
            // echo.
            var end = output.IndexOf("\n$ ", at + 1);
            return output.Substring(at, end - at);
        }

        [Fact]
        public void DemoModeShowsAVirtualWatchAndIsLeftByTheUnsetWindowOrBack()
        {
            using var host = Start();
            // The first "tap 7" enters the virtual watch, "tap Unset" leaves it, the second "tap
            // 7" re-enters, and "back" leaves again.
            var output = host.Run(Splash, new[] { "tap 4", "tap Demo mode", "wait 1", "tap Ok", "wait 1",
                "tap 7", "wait 2", "tap Unset", "wait 1", "tap 7", "wait 2", "back", "wait 1" });
            Assert.Contains("start activity for result: Intent { act=android.settings.action.MANAGE_OVERLAY_PERMISSION", output);
            Assert.Contains("page: HomePageQXMJ3", After(output, "tap 7"));
            Assert.Contains("window \"Unset\"", After(output, "tap 7"));
            Assert.Contains("page: SettingsDemoModePage", After(output, "tap Unset"));
            // Leaving through the window must also remove it, not just change the page.
            Assert.DoesNotContain("window", After(output, "tap Unset"));
            Assert.Contains("window \"Unset\"", After(output, "tap 7", 2));
            Assert.Contains("page: SettingsDemoModePage", Host.Last(output));
            Assert.DoesNotContain("window", Host.Last(output));
        }

        [Fact]
        public void AboutShowsTheVersionsAndAReloadWithoutNetworkCannotConnect()
        {
            using var host = Start();
            // The final "tap 9" is the reload, which reports a failed connection because no server
            // folder is set.
            var output = Host.Last(host.Run(Splash, About, new[] { "tap 9", "wait 1" }));
            Assert.Contains("\"1.0.0\"", output);
            Assert.Contains("\"2026.1\"", output);
            Assert.Contains("alert:  | Cannot connect to the server | [Ok]", output);
        }

        [Fact]
        public void ANewerTimeZoneTableFromTheServerIsShownAndTheRegisteredWatchTakesItAtItsNextConnection()
        {
            using var host = Start();
            // Pointing the server at a folder inside the data folder lets the test supply the
            // version file itself.
            host.AirDataServer = Directory.CreateDirectory(Path.Combine(host.Data, "server")).FullName;
            // 2026.2 is newer than the 2026.1 that the about page shows without a server.
            File.WriteAllText(Path.Combine(host.AirDataServer, "dst_version.txt"), "2026.2\n");
            var about = Host.Last(host.Run(Splash, Host.Register, new[] { "tap 7", "tap About renlelor", "wait 1", "tap 9", "wait 1" }));
            Assert.Contains("\"2026.2\"", about);
            Assert.Contains("alert:  | The data was updated | [Ok]", about);

            // The second run is a fresh start on the same data, so the watch registered above is
            // still known and is offered the table on connecting.
            var output = host.Run(Splash, new[] { "tap 5", "tap Connect to new watch", "tap GST-B200", "wait 1", "tap Yes", "wait 1" });
            Assert.Contains("alert: Do you want to update", After(output, "tap GST-B200"));
            Assert.Contains("alert:  | The time zone data was updated | [Yes]", Host.Last(output));
            // The simulated watch stores the value as base64 of its UTF-8 bytes, so the expected
            // text is built the same way.
            Assert.Contains("\"AirData/DstInfo\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes("2026.2")) + "\"",
                File.ReadAllText(Path.Combine(host.Data, "simulated_watch.json")));
        }

        [Fact]
        public void LicencesListEveryLicenceInTheAssetsAndShowItsText()
        {
            using var host = Start();
            var output = host.Run(Splash, About, new[] { "tap User licence agreement", "wait 1", "back", "wait 1", "tap Licenses", "wait 1", "tap 6", "wait 1" });
            Assert.Contains("page: SettingsPolicyPage", output);
            // The licence list must show exactly two entries, each with a disclosure arrow.
            Assert.Equal(2, Regex.Matches(After(output, "tap Licenses"), "cmn_cell_disclosure_indicator").Count);
            Assert.Contains("page: SettingsLicenceTextPage", Host.Last(output));
            Assert.Contains("The MIT License", Host.Last(output));
        }

        [Fact]
        public void ConsentCanBeChangedAndWithdrawnWhichReturnsToTheTerms()
        {
            using var host = Start();
            // Five taps on the full-text link are needed before Ok unlocks the consent checkbox.
            var unlock = Enumerable.Repeat("tap Please check the full text", 5).Append("tap Ok");
            var change = new[] { "tap Change agreement to privacy notice", "wait 1", "tap 6", "wait 1" };
            // The change steps run twice: once to tick the analysis checkbox, and once more to
            // check that it now shows ticked and disabled.
            var output = host.Run(Splash, About, change, unlock.ToArray(), new[] { "tap I agree that dordario may analyze the operating status of the app",
                "tap Ok", "wait 1" }, change, new[] { "back", "wait 1", "tap Withdrawal of agreement contents service suspension", "wait 1", "tap Agree and execute", "wait 1" });
            Assert.Contains("checkbox [x] \"I agree that dordario may analyze the operating status of the app\" (disabled)", After(output, "tap 6", 2));
            Assert.Contains("page: PrivacyPolicyPage", Host.Last(output));
            // A new start still lands on the terms, so the withdrawal was saved and not only
            // shown.
            Assert.Contains("page: PrivacyPolicyPage", Host.Last(host.Run("wait 3")));
        }

        [Fact]
        public void WatchSoftwareDataOpensOnTwoTapsOnTheVersionAndReportsTheFailedDownload()
        {
            using var host = Start();
            // Two taps on the version text open the hidden software page; "tap 6" then starts the
            // download, which fails without a server.
            var output = host.Run(Splash, Host.Register, new[] { "tap 7", "tap About renlelor", "wait 1", "tap 1.0.0", "tap 1.0.0", "wait 1", "tap 6", "wait 1" });
            Assert.Contains("page: SettingsWatchSoftwareData", Host.Last(output));
            Assert.Contains("alert:  | Cannot connect to the server | [Ok]", Host.Last(output));
            // The failure has to be reported as an alert and not as an error line.
            Assert.DoesNotContain("error:", output);
        }

        [Fact]
        public void BrandSiteOpensInTheBrowserAfterConfirming()
        {
            using var host = Start();
            var output = host.Run(Splash, new[] { "tap 4", "tap Go to dordario watch", "tap Ok" });
            Assert.Contains("> open uri: http://www.watch-brand.example/", Host.Last(output));
        }

        [Fact]
        public void HiddenMenuOpensOnTheFifthLogoTapAndItsPagesWork()
        {
            using var host = Start();
            // After the menu opens, the Air Data page's update fails with an alert. The China
            // Support page then sets the country code to CN.
            var output = host.Run(Splash, HiddenMenu, new[] { "tap Air Data", "wait 1", "tap 14", "wait 1", "tap Ok", "back", "wait 1",
                "tap China Support", "wait 1", "tap 8", "tap 10", "tap CN" });
            Assert.Contains("page: SettingsAboutPage", After(output, "tap 19", 4));
            Assert.Contains("page: DordarioMenuTopPage", After(output, "tap 19", 5));
            Assert.Contains("alert:  | Cannot update the watch software | [Ok]", output);
            Assert.DoesNotContain("error:", output);
            // The code shows up as the item after its label in the printed list.
            Assert.Contains("\"Current Country Code\"\n7. \"CN\"", Host.Last(output));
        }

        [Fact]
        public void AutoTestHooksConnectAVirtualWatch()
        {
            using var host = Start();
            // The hooks are invoked by name with arguments: set the mode, read it back, then
            // report a watch as connecting and as connected.
            var output = host.Run(Splash, new[] { "invoke AutoTest_SetRunningMode OCW_S5000", "invoke AutoTest_RunningMode",
                "invoke AutoTest_ConnectingWatch OCW_S5000 w1", "invoke AutoTest_ConnectedWatch OCW_S5000 w1", "wait 5" });
            Assert.Contains("= AutoTest", output);
            Assert.Contains("page: ConnectingPageQXMJ3", output);
            Assert.Contains("page: PPLCertificatePage", Host.Last(output));
        }

        [Fact]
        public void AutoTestWatchFoundIsRegisteredAndConnects()
        {
            using var host = Start();
            // A watch found through the hook raises the same detection popup as a real scan, and
            // its registration then goes on through the connected hook.
            var output = host.Run(Splash, new[] { "invoke AutoTest_SetRunningMode OCW_S5000", "tap 10", "wait 1",
                "invoke AutoTest_OnNewWatchFound OCW_S5000 AA:BB:CC:00:00:02", "tap Register the watch to the app", "wait 1",
                "invoke AutoTest_ConnectedWatch OCW_S5000 AA:BB:CC:00:00:02", "wait 5" });
            Assert.Contains("overlay: DetectWatchPopupQXMJ3", output);
            Assert.Contains("page: PPLCertificatePage", Host.Last(output));
        }
    }
}
