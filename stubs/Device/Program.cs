// Stand-in for the Android phone: it launches the head's MainLauncher activity as the system
// would, shows the visible page as text after the app settles, and reads the user's commands
// from standard input (piped input works the same):
//   tap N, type N text, pull, back, menu, quit, an empty line (look again), and the answer to an
//   open dialog (one of its choices, or its number).
// Settings, as --name=value: server (the school server's root address, given to
// Constants.Endpoint.ROOT_URL), data (the phone's data folder: preferences, the object store,
// calendars and Application.Properties; kept between starts), calendar (granted or denied, the
// user's answer to the calendar permission), facebook (the Facebook account the user signs in
// with; without it a Facebook sign-in is cancelled).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.OS;

namespace Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = args.Select(a => a.TrimStart('-').Split('=', 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
            string Setting(string name, string fallback) => settings.TryGetValue(name, out var value) ? value : fallback;

            var data = Path.GetFullPath(Setting("data", "phone-data"));
            Directory.CreateDirectory(data);
            // The stand-ins keep the phone's data in the home folder of the process.
            Environment.SetEnvironmentVariable("HOME", data);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            if (settings.ContainsKey("server"))
                DALSALIA.Constants.Endpoint.ROOT_URL = Setting("server", null);
            Plugin.Permissions.PermissionsImplementation.Answer = Setting("calendar", "granted") == "denied"
                ? Plugin.Permissions.Abstractions.PermissionStatus.Denied : Plugin.Permissions.Abstractions.PermissionStatus.Granted;

            Xamarin.Facebook.Login.LoginManager.Account = settings.TryGetValue("facebook", out var account) ? account : null;

            var screen = new Screen();
            var launcher = typeof(DALSALIA.Droid.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            screen.Launch(launcher);
            screen.Settle();
            Console.WriteLine(screen.Show());

            string line;
            while (screen.Running && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                Console.WriteLine("> " + line);
                screen.Do(line.Trim());
                screen.Settle();
                Console.WriteLine(screen.Show());
            }
        }
    }
}
