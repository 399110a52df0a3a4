/*
 * Replaces the renderer for every ListView so that the native list never takes part in nested
 * scrolling.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ListView), typeof(DALSALIA.Droid.Renderers.MaterialListViewRenderer))]

namespace DALSALIA.Droid.Renderers
{
    public class MaterialListViewRenderer : ListViewRenderer
    {
        public MaterialListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            // This runs after the base call, because the base call creates the native control that
            // is written to here.
            Control.NestedScrollingEnabled = false;
        }
    }
}
