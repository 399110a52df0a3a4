using Xamarin.Forms;

namespace DALSALIA.Views.CustomViews
{
    /// <summary>
    /// A Label that pages scale to the display with TextUtils.FontScaler.
    /// </summary>
    public class LabelWithScaler : Label
    {
    }
}
