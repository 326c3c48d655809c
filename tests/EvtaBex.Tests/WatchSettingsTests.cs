/*
 * Checks that each setting of the connected watch reaches the simulated watch. Each test reaches
 * the watch's settings page through Run, which chains consent, registration and the settings path
 * before the test's own commands. Afterwards Held reads the bytes the watch stored for one key
 * from simulated_watch.json, and the asserts check single bytes or bits. Tests that reuse a Host
 * in a second run depend on the data folder it left behind.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace EvtaBex.Tests
{
    // The connected watch's settings (gear, the watch row): each is sent to the simulated watch.
    public class WatchSettingsTests
    {
        /// <summary>
        /// From home, tap 7 opens the settings list and tapping the registered model's row opens
        /// its settings page.
        /// </summary>
        private static readonly string[] ToWatchSettings = { "tap 7", "wait 1", "tap GST-B200", "wait 1" };

        /// <summary>
        /// Every call starts a fresh process from first run, so a test needs only one call to reach
        /// the page.
        /// </summary>
        private static string Run(Host host, params string[] commands) => host.Run(Host.Consent, Host.Register, ToWatchSettings, commands);

        /// <summary>
        /// System.Text.Json reads each base64 string in Values into a byte array; GetValueOrDefault
        /// returns null for a missing key, which the hand test checks on HandSetMode.
        /// </summary>
        private static byte[] Held(Host host, string key) =>
            JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, byte[]>>>(
                File.ReadAllText(Path.Combine(host.Data, "simulated_watch.json")))["Values"].GetValueOrDefault(key);

        [Fact]
        public void HomeTimeSummerTimeIsSetOn()
        {
            using var host = new Host();
            var output = Run(host, "tap Summer time setting for home time", "wait 1", "tap Auto", "tap On a", "tap Send setting to watch", "wait 1");
            Assert.Contains("Setting completed", Host.Last(output));
            // Byte 4 of the HT slot is the DST setting, and 1 means on.
            Assert.Equal(1, Held(host, "HT")[4]);
        }

        [Fact]
        public void ConnectionDurationIsSetToFiveMinutes()
        {
            using var host = new Host();
            var output = Run(host, "tap Set the time for connecting", "wait 1", "tap Five min", "tap Send setting to watch", "wait 1");
            Assert.Contains("Setting completed", Host.Last(output));
            // Byte 13 of the BLE setting block must hold 5 after Five min is chosen.
            Assert.Equal(5, Held(host, "DordarioSettingForBle")[13]);
        }

        [Fact]
        public void AutomaticTimeAdjustmentIsSwitchedOffAndItsHistoryShown()
        {
            using var host = new Host();
            var output = Run(host, "tap Time adjustment", "wait 1", "tap 7", "tap Send setting to watch", "wait 1");
            // The history heading must be followed directly by item 11, whose text starts with
            // "20".
            Assert.Contains("\"Time adjustment history\"\n11. \"20", Host.Last(output));
            Assert.Contains("7. switch off", Host.Last(output));
            // Switching adjustment off must set the top bit (0x80) of byte 11.
            Assert.Equal(0x80, Held(host, "DordarioSettingForBle")[11] & 0x80);
        }

        [Fact]
        public void HourHandIsMovedOneStepSentAndHandSetModeLeft()
        {
            using var host = new Host();
            // The home-time hour hand (third icon), one step forward, send; Done, then back out.
            var output = Run(host, "tap Adjusting the home positions", "wait 1", "tap 10", "wait 1", "tap 24", "tap Send setting to watch", "wait 2",
                "tap Done", "wait 1", "back", "wait 1");
            // Reads bytes 0 to 2 as one little-endian counter.
            int Step(byte[] counter) => counter[0] | counter[1] << 8 | counter[2] << 16;
            // Adding 8640 before the modulo keeps the result in 0 to 8639 when the counter wraps:
            // normal 0 and current 8639 give (0 - 8639 + 8640) % 8640 = 1.
            Assert.Equal(1, (Step(Held(host, "HandNormalPosition/1")) - Step(Held(host, "HandPosition/1")) + 8640) % 8640);
            // The hand-set mode key must be gone once Done and back leave the adjustment.
            Assert.Null(Held(host, "HandSetMode"));
            Assert.Contains("page: SettingsConnectedWatchPageQXMJ8", Host.Last(output));
        }

        [Fact]
        public void ModeButtonIsSetToStopwatch()
        {
            using var host = new Host();
            var output = Run(host, "tap Mode switch", "wait 1", "tap Guide stopwatch", "tap Send setting to watch", "wait 1");
            Assert.Contains("Setting completed", Host.Last(output));
            // Choosing the stopwatch must set bit 2 of byte 7 in the basic setting block.
            Assert.Equal(2, Held(host, "DordarioSettingForBasic")[7] & 2);
        }

        [Fact]
        public void PhoneFinderSoundIsChosenAndKept()
        {
            using var host = new Host();
            var output = Run(host, "tap Phone finder settings", "wait 1", "tap Sound list", "wait 1", "tap Sound 2", "back", "wait 1");
            Assert.Contains("> play sound: phone_finder_2.ogg", output);
            // After back, the Sound list row is followed by "Sound 2", so the choice was kept.
            Assert.Contains("7. \"Sound list\"\n8. \"Sound 2\"", Host.Last(output));
        }

        [Fact]
        public void PhoneRingsWithThePickedMusicAtTheChosenVolumeWhenTheWatchLooksForIt()
        {
            using var host = new Host();
            var music = Path.Combine(host.Data, "Morning.mp3");
            // The data folder is created here because the file must exist before the host runs;
            // Dispose deletes the folder with it.
            Directory.CreateDirectory(host.Data);
            File.WriteAllText(music, "");
            var output = Run(host, "tap Phone finder settings", "wait 1", "slide 12 0.9", "tap Sound list", "wait 1", "tap Music", "pick " + music,
                "tap Morning", "back", "wait 1", "bluetooth off", "bluetooth on", "wait 1", "watch findphone");
            // The play line must name the picked file's URI and a volume of 800 after the slider
            // was moved to 0.9.
            Assert.Contains($"> play sound: file://{music} (volume 800)", Host.Last(output));
            Assert.Contains("alert:  | Find Me | [Ok]", Host.Last(output));
        }

        [Fact]
        public void CurrentMusicIsDeletedInEditModeAndTheFirstPresetBecomesTheSound()
        {
            using var host = new Host();
            Directory.CreateDirectory(host.Data);
            File.WriteAllText(Path.Combine(host.Data, "Morning.mp3"), "");
            File.WriteAllText(Path.Combine(host.Data, "Evening.mp3"), "");
            string[] toSoundList = { "tap Phone finder settings", "wait 1", "tap Sound list", "wait 1" };
            // 16 is Morning's delete button, listed after its row.
            var output = Run(host, toSoundList.Concat(new[] { "tap Music", $"pick {host.Data}/Morning.mp3 {host.Data}/Evening.mp3", "tap Morning", "tap Edit", "tap 16", "tap Done" }).ToArray());
            // Edit mode prints a delete image right after each music row; this is the item tap 16
            // pressed.
            Assert.Contains("15. cell \"Morning\"\n16. image cmn_sound_delete_btn", output);
            // A new process on the same data folder shows what the deletion saved.
            var later = host.Run(new[] { "wait 3" }, ToWatchSettings, toSoundList);
            // The check image sits just before Sound 1, so the first preset became the sound.
            Assert.Contains("7. image cmn_cell_check\n8. \"Sound 1\"", Host.Last(later));
            // Evening is now the last row and Morning's row is gone.
            Assert.EndsWith("15. cell \"Evening\"", Host.Last(later));
        }
    }
}
