using System.Linq;
using Xamarin.Forms;

namespace DALSALIA.Views
{
    public class CustomViewCell : ViewCell
    {
        /// <summary>
        /// Leaves the view with exactly one TapGestureRecognizer, which has no command or handler
        /// attached. View is set after construction, so this runs when the cell appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (View.GestureRecognizers.Any())
            {
                View.GestureRecognizers.Clear();
            }
            View.GestureRecognizers.Add(new TapGestureRecognizer());
        }
    }
}
