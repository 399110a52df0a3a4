/*
 * Gives the about page its view model, with only its title set.
 */
namespace DALSALIA.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
        }
    }
}
