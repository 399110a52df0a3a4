/*
 * Carries a single Xamarin.Forms image source for a carousel entry.
 */
using Xamarin.Forms;

namespace DALSALIA.Models
{
    public class LoadingModel
    {
        public ImageSource carouselContent { get; set; }
    }
}
