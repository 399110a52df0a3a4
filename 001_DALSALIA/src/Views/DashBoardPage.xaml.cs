/*
 * Builds the dashboard page, binds it to a new view model and loads today's courses when the page
 * appears with an empty course list.
 */
using Xamarin.Forms;
using DALSALIA.Views;

using Xamarin.Essentials;
using DALSALIA.ViewModels;

namespace DALSALIA.Views
{
    public partial class DashBoardPage : ContentPage
    {
        DashBoardViewModel viewModel;
        public DashBoardPage()
        {
            InitializeComponent();
            // Keeps the view model in a field so OnAppearing can check and refill its course list.
            BindingContext = viewModel = new DashBoardViewModel();

            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var myWidth = mainDisplayInfo.Width / 2.7;

            var mydecimal = myWidth % 1;
            var myHeight = mainDisplayInfo.Height;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The count check stops a reload on each reappearance; if a load leaves the list
            // empty, the next appearance loads again.
            if (viewModel.CoursesForToday.Count == 0)
            {
                viewModel.LoadCourseItemsCommand.Execute(null);
            }
        }
    }
}
