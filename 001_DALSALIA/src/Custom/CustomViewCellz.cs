using System.Linq;
using Xamarin.Forms;

namespace DALSALIA.Custom
{
    public class CustomViewCellz : ViewCell
    {
        /// <summary>
        /// Leaves the view with exactly one TapGestureRecognizer, which has no command or handler
        /// attached.
        /// </summary>
        public CustomViewCellz()
        {
            if (View.GestureRecognizers.Any())
            {
                View.GestureRecognizers.Clear();
            }
            View.GestureRecognizers.Add(new TapGestureRecognizer());
        }
    }
}
