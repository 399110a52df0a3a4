/*
 * Registers a renderer for CustomViewCell that adds nothing, so these cells draw exactly like a
 * standard ViewCell.
 */
using DALSALIA.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomViewCell), typeof(DALSALIA.Droid.Renderers.CustomViewCellRenderer))]

namespace DALSALIA.Droid.Renderers
{
    public class CustomViewCellRenderer : ViewCellRenderer
    {
        public CustomViewCellRenderer()
        {
        }
    }
}
