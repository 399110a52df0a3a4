using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DALSALIA.ViewModels;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;

namespace DALSALIA.Tests
{
    /// <summary>
    /// The school server stand-in with its data as shipped, started afresh on a free port for
    /// each test, the app pointed at it and its certificate trusted by the phone's data folder
    /// of this test process alone.
    /// </summary>
    static class School
    {
        static WebApplication server;
        static int port;

        /// <summary>The requests the server has answered since it last started.</summary>
        public static int Requests;

        /// <summary>Every restart keeps the first one's port, so a phone's stored host stays valid.</summary>
        public static void Start(params string[] settings)
        {
            server?.StopAsync().Wait();
            server = ArisServer.Server.Build(settings.Append("--port=" + port).ToArray());
            Requests = 0;
            server.Use(async (context, next) => { Interlocked.Increment(ref Requests); await next(); });
            server.StartAsync().Wait();
            port = new System.Uri(server.Urls.First()).Port;
            Constants.Endpoint.ROOT_URL = server.Urls.First() + "/aris/";
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(X509CertificateLoader.LoadCertificateFromFile(System.IO.Path.Combine(System.AppContext.BaseDirectory, "cert.pem")));
            }
            Forms.Init(null, null);
        }

        /// <summary>Starts the server on a copy of its data that the test changes first.</summary>
        public static void StartWith(System.Func<string, string> change)
        {
            var file = Path.Combine(Phone.Home, "school.json");
            File.WriteAllText(file, change(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "data.json"))));
            Start("--data=" + file);
        }

        /// <summary>
        /// Starts the app and signs in through its login view model, as the login page does. The
        /// loading page that a sign-in opens is waited for until it hands over to the main page,
        /// so that none of its loads runs on into a later test's data folder.
        /// </summary>
        public static async Task<LoginViewModel> SignIn(string number, string username, string password)
        {
            new App();
            var login = new LoginViewModel { StudentNumber = number, Username = username, Password = password };
            await login.ConnectToServer();
            await login.Authenticate(LoginType.Normal);
            for (var waited = 0; Application.Current.MainPage is Views.LoadingPage && waited < 60000; waited += 100)
                await Task.Delay(100);
            return login;
        }
    }
}
