using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace EvtaBex.Tests
{
    // Starts the app through stubs/AndroidHost in its own process, types the commands a user would,
    // and returns what the host printed.
    public sealed class Host : IDisposable
    {
        private static readonly string[] UnlockByFiveTaps = Enumerable.Repeat("tap Please check the full text", 5).Append("tap Ok").ToArray();

        // First run: past the splash, the terms of use and the privacy notice (mandatory consent only).
        public static readonly string[] Consent = new[] { "wait 3" }
            .Concat(UnlockByFiveTaps).Append("tap Agree to all and continue").Append("wait 1")
            .Concat(UnlockByFiveTaps).Append("tap I agree that dordario may provide functions for information collection")
            .Append("tap Ok").Append("wait 1").ToArray();

        // From the model select page: the first model, register the watch found, accept its certificate.
        public static readonly string[] Register = { "tap 10", "wait 1", "tap Register the watch to the app", "wait 8", "tap Ok", "wait 2" };

        public string Data { get; } = Path.Combine(Path.GetTempPath(), "evtabex-" + Guid.NewGuid().ToString("N"));

        // The simulated watch's model (--watch-model); the host's default when null.
        public string WatchModel { get; init; }

        // The folder that stands in for the air-data server (--airdata-server), if any.
        public string AirDataServer { get; set; }

        public string Run(params string[][] commands) => Run(commands.SelectMany(c => c).ToArray());

        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"), "--data", Data }
                .Concat(WatchModel == null ? new string[0] : new[] { "--watch-model", WatchModel })
                .Concat(AirDataServer == null ? new string[0] : new[] { "--airdata-server", AirDataServer }))
                start.ArgumentList.Add(argument);
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output + error.Result;
        }

        // What the host printed after the last command before quit: from its "$ command" line on.
        public static string Last(string output)
        {
            var quit = output.LastIndexOf("\n$ quit", StringComparison.Ordinal);
            var last = output.LastIndexOf("\n$ ", quit - 1, StringComparison.Ordinal);
            return output.Substring(last, quit - last);
        }

        public void Dispose()
        {
            if (Directory.Exists(Data))
                Directory.Delete(Data, true);
        }
    }
}
