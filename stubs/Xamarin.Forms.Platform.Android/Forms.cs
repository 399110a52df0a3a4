// Stand-in for the Android half of Xamarin.Forms: Forms.Init hands Xamarin.Forms its platform
// services (the main looper as the UI thread, a ticking animation timer, timers, OpenUri handed to
// the device, Application.Properties kept in a file in the phone's data folder), and
// FormsAppCompatActivity.LoadApplication hands the app to the device that shows it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Addresses the app opened outside itself (Device.OpenUri), for the device to show.</summary>
        public static event Action<Uri> UriOpened;

        /// <summary>
        /// The activity and bundle are ignored in this stub. Xamarin.Forms keeps the activity as
        /// its context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly Looper main = Looper.MainLooper;

            public bool IsInvokeRequired => !main.IsCurrentThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always light in this stub, while Xamarin.Forms on Android follows the device's night
            /// mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => new Handler(main).Post(action);

            public Ticker CreateTicker() => new MainTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size switch { NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Large => 22, NamedSize.Title => 24, NamedSize.Header => 96, _ => 16 };

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                await new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// This stub throws here. Xamarin.Forms on Android returns the application's isolated
            /// storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => UriOpened?.Invoke(uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() { }

            /// <summary>
            /// Every element measures 100 by 40 whatever the constraints, where Xamarin.Forms
            /// measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }

        /// <summary>Sends the animation signals on the main thread every 16 ms while animations run.</summary>
        class MainTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => new Handler(Looper.MainLooper).Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties, kept in a file in the phone's data folder.</summary>
        class PropertiesStore : IDeserializer
        {
            static string File => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "properties.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
                Task.FromResult(System.IO.File.Exists(File)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File))
                    : (IDictionary<string, object>)new Dictionary<string, object>());

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(properties));
                return Task.CompletedTask;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>The application the activity loaded, for the device to show.</summary>
        public static event Action<Application> ApplicationLoaded;

        protected void LoadApplication(Application application) => ApplicationLoaded?.Invoke(application);
    }
}
