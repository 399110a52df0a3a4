/*
 * Replaces the renderer for every NavigationPage so its toolbar navigation button is bound to a
 * master-detail drawer. When the renderer is attached to the window, it walks up the Forms tree to
 * the nearest MasterDetailPage, gets that page's renderer as the drawer, and finds its own
 * toolbar. It then installs a MenuClickListener as that toolbar's navigation handler. On a tap,
 * the listener opens the drawer when the page is at the root, then either runs the current page's
 * custom back action or pops a page. UpdateToolbarShadow sets or removes a toolbar shadow on the
 * activity's content frame.
 */
using System;
using DALSALIA.Views;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using XLabs.Forms.Controls;
using XLabs.Forms.Services;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(DALSALIA.Droid.Renderers.NavPageRenderer))]

namespace DALSALIA.Droid.Renderers
{
    public class NavPageRenderer : NavigationPageRenderer
    {
        private Drawable _originalWindowContent;

        public NavPageRenderer(Context context) : base(context)
        {

        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // The walk starts at the parent and stops at the first MasterDetailPage ancestor. If
            // there is none, the method returns and the default toolbar handling stays in place.
            Xamarin.Forms.Element parent = Element.Parent;
            MasterDetailPage detailPage = null;

            while (parent != null)
            {
                if (parent is MasterDetailPage)
                {
                    detailPage = parent as MasterDetailPage;
                    break;
                }

                parent = parent.Parent;
            }

            if (detailPage == null)
                return;

            // If the renderer is missing or of another type, the method returns before touching
            // the toolbar.
            var detailRenderer = Platform.GetRenderer(detailPage) as MasterDetailPageRenderer;
            if (detailRenderer == null)
                return;

            var detail_layout = detailRenderer as DrawerLayout;
            Android.Support.V7.Widget.Toolbar toolbar = null;
            // Only direct children are searched, and the first Toolbar found is used. If none is
            // found, no listener is installed.
            for (int child = 0; child < ChildCount; child++)
            {
                toolbar = GetChildAt(child) as Android.Support.V7.Widget.Toolbar;
                if (toolbar != null)
                    break;
            }


            if (toolbar != null)
            {
                toolbar.SetNavigationOnClickListener(
                    new MenuClickListener(Element, detail_layout)
                );
            }
        }

        void UpdateToolbarShadow(Android.Widget.Toolbar toolbar, bool hasShadow, Activity activity, Drawable windowContent)
        {
            // Null-conditional access means a missing activity, window or decor view leaves
            // content null, and then nothing changes.
            FrameLayout content = activity?.Window?.DecorView?.FindViewById<FrameLayout>(global::Android.Resource.Id.Content);

            if (content != null)
            {
                if (hasShadow && activity != null)
                {
                    // With a shadow, the content frame's foreground becomes a gradient from
                    // transparent to gray and the toolbar's elevation is set to 4. Without one,
                    // the given drawable is restored and the elevation returns to 0.
                    var gd = new GradientDrawable(GradientDrawable.Orientation.RightLeft,
                                                  new int[] { global::Android.Graphics.Color.Transparent.ToArgb(), global::Android.Graphics.Color.Gray.ToArgb() });
                    gd.SetCornerRadius(0f);
                    content.Foreground = gd;
                    toolbar.Elevation = 4;
                }
                else
                {
                    content.Foreground = windowContent;
                    toolbar.Elevation = 0;
                }
            }
        }
    }

    /// <summary>
    /// Handles taps on the toolbar's navigation button. It holds the navigation page whose stack it
    /// checks and the drawer it opens.
    /// </summary>
    class MenuClickListener : Java.Lang.Object, global::Android.Views.View.IOnClickListener
    {
        readonly NavigationPage navigationPage;
        DrawerLayout layout;

        public MenuClickListener(NavigationPage navigationPage, DrawerLayout layout)
        {
            this.navigationPage = navigationPage;
            this.layout = layout;
        }

        public void OnClick(global::Android.Views.View v)
        {
            CustomContentPage content = (navigationPage.CurrentPage as CustomContentPage);

            // A stack of one page counts as root. Opening the drawer does not return, so the back
            // handling below also runs on the same tap.
            if (navigationPage.Navigation.NavigationStack.Count <= 1)
            {
                layout.OpenDrawer((int)GravityFlags.Left);
            }

            // Pages that are not a CustomContentPage make the cast yield null, so they always pop.
            if (content != null)
            {
                // The custom action runs only when the override flag is true and an action is set.
                // Otherwise the top page is popped; for example, with three pages and the override
                // off, the stack drops to two.
                if ((bool)content?.EnableBackButtonOverride && content?.CustomBackButtonAction != null)
                {
                    content?.CustomBackButtonAction();
                }
                else
                {
                    navigationPage?.PopAsync();
                }
            }
            else
            {
                navigationPage?.PopAsync();
            }
        }
    }
}
