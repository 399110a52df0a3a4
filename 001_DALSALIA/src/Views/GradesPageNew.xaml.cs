/*
 * Shows grades grouped by course and school year, with loading done by GradesViewModel. The first
 * appearance reads stored grades into the list. Pull-to-refresh runs the view model's Refresh with
 * a new cancellation token source and then rebinds the list. While the list is refreshing, row
 * taps, the More button, the custom back action and the hardware back button all call
 * ShowUpdatingToast with that token source instead of navigating. The same view model instance is
 * passed to each GradesTabItem detail page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DALSALIA.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradesPageNew : CustomContentPage
    {
        /// <summary>
        /// Serves as the BindingContext and is shared with every GradesTabItem opened from here.
        /// </summary>
        GradesViewModel viewModel;
        /// <summary>
        /// Replaced by each Refresh call, so the toast always receives the source for the latest
        /// refresh.
        /// </summary>
        CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Set true once the constructor finishes, so the first OnAppearing loads stored grades and
        /// later appearances take the refresh path.
        /// </summary>
        bool InitialLoad = false;

        public GradesPageNew()
        {
            InitializeComponent();
            BindingContext = viewModel = new GradesViewModel();
            NavigationPage.SetHasBackButton(this, true);

            Analytics.TrackEvent("View Grades");
            // Grades the view model loads in the background, when none were stored, show here.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(viewModel.GradeGrouped))
                    GradesListView.ItemsSource = viewModel.GradeGrouped;
            };

            GradesListView.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem at the end raises this event again with null, which this
                // check ignores.
                if (e == null || e.SelectedItem == null) return;
                GradesGrouped item = (GradesGrouped)e.SelectedItem;

                if (!GradesListView.IsRefreshing)
                {
                    await Navigation.PushAsync(new GradesTabItem(item.courseGrades, item, viewModel, false) { Title = item.title + " - " + item.schoolYear });
                } else
                {
                    viewModel.ShowUpdatingToast(cancellationTokenSource);
                }

                ((ListView)sender).SelectedItem = null;
            };

            // The command parameter is ignored, and pull-to-refresh runs the same Refresh method
            // as OnAppearing.
            GradesListView.RefreshCommand = new Command(async (listView) =>
            {
                await Refresh();
            });

            //Custom back button action
            EnableBackButtonOverride = true;
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    if (GradesListView.IsRefreshing)
                    {
                        viewModel.ShowUpdatingToast(cancellationTokenSource);
                    }
                    else
                    {
                        await Navigation.PopAsync(true);
                    }
                };
            }

            InitialLoad = true;
        }

        public async void More(object sender, EventArgs e)
        {
            GradesGrouped item = (GradesGrouped)((ImageButton)sender).CommandParameter;

            if (!GradesListView.IsRefreshing)
            {
                await Navigation.PushAsync(new GradesTabItem(item.courseGrades, item, viewModel, false) { Title = item.title + " - " + item.schoolYear });
            } else
            {
                viewModel.ShowUpdatingToast(cancellationTokenSource);
            }

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (InitialLoad)
            {
                // Waits 250 ms before reading the stored grades.
                await Task.Delay(250);
                viewModel.GetGrades();
                GradesListView.ItemsSource = viewModel.GradeGrouped;
                InitialLoad = false;

                // A null GradeGrouped means nothing was stored, so the "No available grades yet"
                // notice is shown instead of the list.
                if (viewModel.GradeGrouped != null)
                {

                    viewModel.ShowNotif = false;
                }
                else
                {
                    Notif.Text = "No available grades yet";
                    viewModel.ShowNotif = true;
                }
            } else
            {
                // On later appearances, such as returning from a detail page, the page refreshes
                // only when the grouped list is empty.
                if (viewModel.groupedGradesList.Count == 0)
                {
                    await Refresh(); 
                }
            }
        }

        public async Task Refresh()
        {
            GradesListView.IsRefreshing = true;
            cancellationTokenSource = new CancellationTokenSource();
            await viewModel.Refresh(cancellationTokenSource);
            // Setting ItemsSource to null first makes the ListView rebind, even when GradeGrouped
            // is the same collection object.
            GradesListView.ItemsSource = null;
            viewModel.GetGrades();
            GradesListView.ItemsSource = viewModel.GradeGrouped;
            // The list leaves the refreshing state only after the new grades are bound, so
            // navigation stays blocked until then.
            GradesListView.IsRefreshing = false;
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (GradesListView.IsRefreshing)
                {
                    viewModel.ShowUpdatingToast(cancellationTokenSource);
                }
                else
                {
                    await Navigation.PopAsync(true);
                }
            });
            // Returning true consumes the hardware back press, and the queued action decides
            // whether to pop the page.
            return true;
        }
    }
}
