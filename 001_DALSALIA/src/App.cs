using DALSALIA.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace DALSALIA
{
    /// <summary>
    /// Starts on the dashboard when a student is stored, otherwise on the login page. The root
    /// page is replaced, not pushed, when the user logs in or out.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            AppCenter.Start("android=" + Constants.APP_CENTER_ANDROID_KEY + ";ios=" + Constants.APP_CENTER_iOS_KEY, typeof(Analytics), typeof(Crashes));
            if (new RealmsManager().GetStudent() != null)
                MainPage = new MainPage();
            else
                GoToLogin();
        }

        public static void GoToLogin()
        {
            Current.MainPage = new NavigationPage(new LoginPage());
        }

        /// <summary>
        /// The dashboard root stays unwrapped, since pages cast MainPage to it.
        /// </summary>
        public static void GoToMain()
        {
            if (!(Current.MainPage is MainPage))
                Current.MainPage = new MainPage();
        }

        public static void LoadUserData()
        {
            Current.MainPage = new LoadingPage();
        }
    }
}
