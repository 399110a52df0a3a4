using System.Diagnostics;
using System.IO;
using System.Linq;

namespace DALSALIA.Tests
{
    /// <summary>
    /// The phone stand-in, started as a user starts it: against the school server the test started,
    /// with the test's data folder, the server's certificate trusted by the phone's process alone,
    /// and the user's commands typed in. Returns every screen it showed.
    /// </summary>
    static class Handset
    {
        public static string Run(params string[] commands) => RunWith(new string[0], commands);

        /// <summary>Runs the phone with more of its settings, such as the Facebook account of its user.</summary>
        public static string RunWith(string[] settings, params string[] commands)
        {
            var repository = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../../.."));
            var build = new DirectoryInfo(System.AppContext.BaseDirectory).Parent.Name;
            var start = new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.Combine(repository, "stubs/Device/bin", build, "net10.0/Device.dll"),
                    "--server=" + Constants.Endpoint.ROOT_URL, "--data=" + Phone.Home },
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                Environment = { ["SSL_CERT_FILE"] = Path.Combine(System.AppContext.BaseDirectory, "cert.pem") },
            };
            foreach (var setting in settings)
                start.ArgumentList.Add(setting);
            using (var phone = Process.Start(start))
            {
                foreach (var command in commands)
                    phone.StandardInput.WriteLine(command);
                phone.StandardInput.Close();
                var errors = phone.StandardError.ReadToEndAsync();
                var screens = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                // What the phone reports of a failure is kept with the screens it showed.
                return screens + errors.Result;
            }
        }

        /// <summary>The last screen of a run.</summary>
        public static string Last(string screens) => screens.Split("\n> ").Last();

        public static readonly string[] SignIn = { "type 1 2022-10045", "type 2 jdelacruz", "type 3 pass1234", "tap 4" };

        static readonly string signedIn = Phone.Home + "-signed-in";

        /// <summary>
        /// Starts the school server and gives the phone the data folder of a first sign-in, made on
        /// the phone once per run.
        /// </summary>
        public static void SignedIn()
        {
            Phone.Clear();
            School.Start();
            if (!Directory.Exists(signedIn))
            {
                Run(SignIn);
                Copy(Phone.Home, signedIn);
            }
            else
                Copy(signedIn, Phone.Home);
        }

        static void Copy(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
