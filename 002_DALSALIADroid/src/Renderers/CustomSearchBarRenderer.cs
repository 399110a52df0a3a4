/*
 * Replaces the renderer for every SearchBar. When the native control is first created, it clears
 * the background of one layout nested inside it, found by fixed child positions.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(DALSALIA.Droid.Renderers.CustomSearchBarRenderer))]

namespace DALSALIA.Droid.Renderers
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            // OldElement is null only on first attach, so a reused renderer is left alone. If the
            // native layout differs from the expected nesting, a cast yields null and the chain
            // throws.
            if (e.OldElement == null)
            {
                (((Control.GetChildAt(0) as LinearLayout).GetChildAt(2) as LinearLayout).GetChildAt(1) as LinearLayout).Background = null;
            }
        }
    }
}
