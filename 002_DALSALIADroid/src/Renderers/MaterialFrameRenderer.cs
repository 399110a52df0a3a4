/*
 * Registers this renderer for MaterialFrame on Android. On each draw pass it sets the frame's
 * native background to the MaterialFrame drawable and skips the base OnDraw. OnElementChanged only
 * hands off to the base renderer.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DALSALIA.MaterialFrame), typeof(DALSALIA.Droid.Renderers.MaterialFrameRenderer))]

namespace DALSALIA.Droid.Renderers
{
    public class MaterialFrameRenderer : FrameRenderer
    {
        public MaterialFrameRenderer(Context context) : base(context)
        {            
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            ViewGroup.SetBackgroundResource(Resource.Drawable.MaterialFrame);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
        }
    }
}
