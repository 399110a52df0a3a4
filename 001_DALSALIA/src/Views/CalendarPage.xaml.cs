/*
 * Lists school calendar activities and turns a tapped row or an image button into a call to the
 * view model's add-event command. The constructor builds the view model around MainList and wires
 * row selection. OnAppearing fills the list on first show. Both handlers split a
 * semicolon-separated parameter before executing AddEventCommand.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        CalendarViewModel viewModel;

        public CalendarPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new CalendarViewModel(MainList);

            Analytics.TrackEvent("View Calendar");

            MainList.ItemSelected += MainList_ItemSelected;
        }

        private void MainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Skips deselection, including the reset after each tap, and taps made while the list
            // is refreshing.
            if (e == null || e.SelectedItem == null || ((ListView)sender).IsRefreshing)
                return;

            var selectedActivity = (SchoolCalendarModel)e.SelectedItem;
            // Selection is cleared afterward so the same row can be tapped again.
            viewModel.AddEventCommand.Execute(selectedActivity.Parameter.Split(';'));
            ((ListView)sender).SelectedItem = null;
        }
        
        private void AddCalendarEvent(object sender, EventArgs e)
        {
            var parameter = (sender as ImageButton).CommandParameter.ToString().Split(';');
            viewModel.AddEventCommand.Execute(parameter);
        }
        
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await Task.Delay(250);

            // ItemsSource is bound only once; later appearances keep the same collection.
            if (MainList.ItemsSource == null)
            {
                viewModel.GetAllActivities();
                MainList.ItemsSource = viewModel.Activities;
            }
            // Runs on every appearance while the collection stays empty.
            if (viewModel.Activities.Count == 0)
            {
                viewModel.LoadActivities.Execute(null);
            }
        }
    }
}
