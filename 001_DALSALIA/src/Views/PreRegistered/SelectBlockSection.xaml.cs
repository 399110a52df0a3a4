/*
 * Page for choosing a block section: it forwards list taps, button clicks and label taps to one
 * shared view model. It hands that view model the registered-unit total it was given at
 * construction. Sections load when the page appears, but only while the view model holds none.
 */
using System;
using System.Linq;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views.PreRegistered
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectBlockSection : ContentPage
    {
        /// <summary>
        /// Created with the page and used as its binding context, so its loaded sections survive
        /// later appearances.
        /// </summary>
        SelectSectionViewModel viewModel = new SelectSectionViewModel();

        double totalRegUnits;
       
        public SelectBlockSection(double totalRegUnits)
        {
            InitializeComponent();

            this.totalRegUnits = totalRegUnits;
    

            BindingContext = viewModel;
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var thisSection = e.Item as OpenSectionsModel;

            viewModel.HideOrShowCourses(thisSection);
        }

        void SetSection(Object sender, EventArgs e)
        {
            var button = sender as Button;
            var sections = button.CommandParameter as GroupedSections<string, OpenSectionsModel>;

            // The save is awaited on the main thread because the page itself is passed along.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await viewModel.SetBlockSection(sections, this, totalRegUnits);
            });
        }
        void ShowAllCourses(Object sender, EventArgs e)
        {
            // The label's text serves as the key for which group's course view changes.
            var model = ((Label)sender).Text;
            viewModel.UpdateGroupCourseView(model);
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading only when empty keeps returns to this page from reloading the list.
            if (!viewModel.AllBlockSections.Any())
            {
                viewModel.LoadSections.Execute(MainListView);
            }
        }

    }
}
