/*
 * Registers this renderer for CustomFrame on Android. On each draw pass it sets the frame's native
 * background to the ButtonBackground drawable and does not call the base OnDraw. OnElementChanged
 * only hands off to the base renderer.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DALSALIA.Views.CustomFrame), typeof(DALSALIA.Droid.Renderers.CustomFrameRenderer))]

namespace DALSALIA.Droid.Renderers
{
    public class CustomFrameRenderer : FrameRenderer
    {
        public CustomFrameRenderer(Context context) : base(context)
        {            
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            ViewGroup.SetBackgroundResource(Resource.Drawable.ButtonBackground);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
        }
    }
}
