// Stand-in for Android's part in starting the app: creates MyApplication and MainActivity as Android
// does, pumps the main loop, reads one command a line and prints the screen after each.
// Usage: AndroidHost [--data FOLDER] [--watch-model MODEL] [--watch-name NAME] [--airdata-server FOLDER]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using EvtaBex.Droid;
using Java.Interop;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "appdata";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--watch-model": Com.Dordario.Syrazo.Ble.Client.SimulatedWatch.Model = args[i + 1]; break;
                    case "--watch-name": Com.Dordario.Syrazo.Ble.Client.SimulatedWatch.Name = args[i + 1]; break;
                    case "--airdata-server": Com.Dordario.Syrazo.Airdata.FileUploader.ServerFolder = Path.GetFullPath(args[i + 1]); break;
                }
            }
            Context.DataFolder = Path.GetFullPath(data);
            Realms.RealmConfiguration.DefaultDirectory = Path.Combine(Context.DataFolder, "files");
            Directory.CreateDirectory(Realms.RealmConfiguration.DefaultDirectory);
            var screen = new Screen();
            HostLog.Added += entry => Console.WriteLine("> " + entry);

            // On a device the runtime builds the Application around a live Java object, but here
            // the handle is zero. The host calls OnCreate itself and pumps the loop before any
            // activity exists, which is the order Android keeps.
            var application = new MyApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            MainLoop.Pump();
            var activity = new MainActivity();
            // A null saved state matches a fresh launch on Android. A restart after the process
            // was killed would pass a bundle, which this host never does.
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            MainLoop.RunFor(TimeSpan.FromSeconds(1));
            screen.Print();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.WriteLine("$ " + line);
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
                try
                {
                    switch (command)
                    {
                        case "tap": screen.Tap(argument); break;
                        case "type": screen.Type(argument); break;
                        // On a phone the back key first goes through the window's key dispatch,
                        // where views and dialogs can take it. Here OnBackPressed is called
                        // directly, so nothing gets the key earlier.
                        case "back": activity.OnBackPressed(); break;
                        case "wait": MainLoop.RunFor(TimeSpan.FromSeconds(double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture))); break;
                        case "invoke": Invoke(activity, argument); break;
                        case "bluetooth": BluetoothAdapter.Enabled = argument == "on"; break;
                        case "location": Android.Locations.LocationManager.Enabled = argument == "on"; break;
                        case "timezone": Java.Util.TimeZone.SetDefault(argument); break;
                        case "watch": Com.Dordario.Syrazo.Ble.Client.SimulatedWatch.PressConnectButton(argument == "findphone" ? 2 : argument == "connect" ? 0 : throw new ArgumentException("watch connect|findphone")); break;
                        case "slide": screen.Slide(argument); break;
                        case "pick": activity.AnswerPicker(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(f => "file://" + Path.GetFullPath(f)).ToArray()); break;
                        case "quit":
                            activity.PerformPause();
                            activity.PerformStop();
                            activity.PerformDestroy();
                            MainLoop.Pump();
                            return 0;
                        default: Console.WriteLine("unknown command: " + command); break;
                    }
                }
                catch (Exception e) when (!(e is TargetInvocationException))
                {
                    Console.WriteLine("error: " + e.Message);
                }
                MainLoop.RunFor(TimeSpan.FromMilliseconds(700));
                screen.Print();
            }
            return 0;
        }

        // Calls the activity's [Export] method of that name, as a UI-test driver does; a method taking several
        // arguments gets ARG split at its spaces.
        private static void Invoke(MainActivity activity, string argument)
        {
            var parts = argument.Split(' ', 2);
            var method = typeof(MainActivity).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .First(m => m.GetCustomAttribute<ExportAttribute>()?.Name == parts[0]);
            var parameters = method.GetParameters();
            var args = parameters.Length == 0 ? null : (parts.Length > 1 ? parts[1] : "").Split(' ', parameters.Length);
            var values = args?.Select((arg, i) => Convert.ChangeType(arg, parameters[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            var result = method.Invoke(activity, values);
            if (result != null)
                Console.WriteLine("= " + result);
        }
    }
}
