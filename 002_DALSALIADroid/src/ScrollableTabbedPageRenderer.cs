/*
 * Renders ScheduleTabbedPage on Android with a tab strip that scrolls sideways instead of
 * squeezing every tab into the screen width. Each child the base renderer adds is checked, and the
 * mode is switched as soon as the tab layout appears.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using Xamarin.Forms.Platform.Android.AppCompat;
using static Android.Support.Design.Widget.TabLayout;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DALSALIA.Views.ScheduleTabbedPage), typeof(DALSALIA.Droid.ScrollableTabbedPageRenderer))]

namespace DALSALIA.Droid
{
    public class ScrollableTabbedPageRenderer : TabbedPageRenderer
    {
        public ScrollableTabbedPageRenderer(Context context) : base(context)
        {
        }

        public override void OnViewAdded(global::Android.Views.View child)
        {
            base.OnViewAdded(child);

            if (child is TabLayout tabLayout)
            {
                tabLayout.TabMode = TabLayout.ModeScrollable;
            }
        }
    }

}
