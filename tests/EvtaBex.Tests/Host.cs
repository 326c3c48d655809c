using System;
using System.Diagnostics;
using System.IO;

namespace EvtaBex.Tests
{
    // Starts the app through stubs/AndroidHost in its own process, types the commands a user would,
    // and returns what the host printed.
    public sealed class Host : IDisposable
    {
        public string Data { get; } = Path.Combine(Path.GetTempPath(), "evtabex-" + Guid.NewGuid().ToString("N"));

        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"), "--data", Data })
                start.ArgumentList.Add(argument);
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("quit");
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
