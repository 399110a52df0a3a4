using System.Linq;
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

        public static void Start()
        {
            server?.StopAsync().Wait();
            server = ArisServer.Server.Build(new[] { "--port=0" });
            server.StartAsync().Wait();
            Constants.Endpoint.ROOT_URL = server.Urls.First() + "/aris/";
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(X509CertificateLoader.LoadCertificateFromFile(System.IO.Path.Combine(System.AppContext.BaseDirectory, "cert.pem")));
            }
            Forms.Init(null, null);
        }
    }
}
