using DALSALIA.Models;
using DALSALIA.ViewModels;
using Xamarin.Forms;

namespace DALSALIA.Views.PreRegistered
{
    /// <summary>
    /// Lists the regular sections of one pre-registered course; the tapped one is given to the
    /// course, and the view model closes the page when it is accepted.
    /// </summary>
    public partial class SelectSection : ContentPage
    {
        SelectSectionViewModel viewModel;

        public SelectSection(PreRegisteredCourseModel course)
        {
            InitializeComponent();
            BindingContext = viewModel = new SelectSectionViewModel(course);
            // The notice ("Connecting to server...", or why there is none) shows while no section is listed.
            viewModel.AvailableSections.CollectionChanged += (sender, e) => viewModel.Notice = viewModel.AvailableSections.Count == 0;
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await viewModel.UpdateCourse((OpenSectionsModel)e.Item, this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (viewModel.AvailableSections.Count == 0)
                viewModel.LoadSections.Execute(null);
        }
    }
}
