using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace DALSALIA.Droid
{
    // This activity helps reduce app boot time if there is something slow.
    // Boot time immediately opens this activity, and this activity starts the actual launcher activity.
    [Activity(Label = "ARIS Mobile", Theme = "@style/Splash", MainLauncher = true)]
    public class SplashActivity : Activity
    {
		override protected void OnCreate(Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);
            // Finishing right after starting MainActivity takes the splash off the back stack, so
            // Back never returns to it.
            StartActivity(typeof(MainActivity));
            Finish();
		}
    }
}
