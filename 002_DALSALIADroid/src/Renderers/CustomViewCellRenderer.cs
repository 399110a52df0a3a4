using DALSALIA.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DALSALIA.Droid.Renderers
{
    /// <summary>
    /// Adds nothing to ViewCellRenderer; every cell is rendered by the base class.
    /// </summary>
    public class CustomViewCellRenderer : ViewCellRenderer
    {
        public CustomViewCellRenderer()
        {
        }
    }
}
