/*
 * Shows one term's course grades in a pull-to-refresh list, with a summary footer bound to the
 * term's group. The constructor stores the course list, group and view model, then builds the
 * controls; a waiting label stays visible until the page first appears. OnAppearing waits briefly,
 * then Load binds the list and hides the label, and this happens only once. A pull to refresh
 * reloads through the view model when connected, then rebinds the list and footer to the matching
 * refreshed group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using DALSALIA.Views.CustomViews;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DALSALIA.Views
{
    public partial class GradesTabItem : ContentPage
    {

        /// <summary>
        /// This is the page's binding context and the footer's data; each refresh replaces it with
        /// the group that has the same title and school year.
        /// </summary>
        GradesGrouped groupModel;

        private ListView MainListView;
        private LabelWithScaler Notif;

        public GradesViewModel viewModel
        {
            get; set;
        }
        Lazy<ObservableCollection<CourseGradesModel>> source = new Lazy<ObservableCollection<CourseGradesModel>>();
        List<CourseGradesModel> itemSource = new List<CourseGradesModel>();

        List<CourseGradesModel> courseGrades;
        private CancellationTokenSource currentCancellationToken = new CancellationTokenSource();
        private List<CancellationTokenSource> ActiveTokens;

        public GradesTabItem(List<CourseGradesModel> courseGrades, GradesGrouped groupModel, GradesViewModel viewModel, bool addPadding = false)
        {
            InitializeComponent();

            this.groupModel = groupModel;
            this.courseGrades = courseGrades;
            this.viewModel = viewModel;
            this.groupModel.IsFooterVisible = true;
            BindingContext = groupModel;

            // The list stays hidden and only the waiting label shows until the first OnAppearing
            // calls Load.
            Notif.IsVisible = true;
            MainListView.IsVisible = false;

            // When offline, the command shows a toast and clears the spinner itself, because
            // otherwise only Refresh turns it off.
            MainListView.RefreshCommand = new Command(async () =>
            {
                if (viewModel.apiManager.IsConnected)
                {
                    await Refresh();

                }
                else
                {
                    viewModel.apiManager._userDialogs.Toast(" Not connected to the internet");
                    MainListView.IsRefreshing = false;
                }

            });
        }

        /// <summary>
        /// The list and the waiting label share one grid cell, so their visibility decides which
        /// one shows; the footer is bound to the whole binding context.
        /// </summary>
        private void InitializeComponent()
        {
            var grid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 5)
            };

            MainListView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                StyleId = "MainListView",
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                RefreshControlColor = Color.FromHex("#FECB2F"),
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = CreateGradeItemTemplate(),
                FooterTemplate = new DataTemplate(new SummaryTemplate().LoadDataTemplate)
            };
            MainListView.SetBinding(ListView.FooterProperty, ".");
            grid.Children.Add(MainListView);

            Notif = new LabelWithScaler
            {
                StyleId = "Notif",
                Text = "Just a moment...",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            grid.Children.Add(Notif);

            Content = grid;
        }

        private bool InitialLoad = true;
        public async Task Refresh()
        {

            MainListView.IsRefreshing = true;
            // Each refresh makes a new token source and hands it to the view model.
            currentCancellationToken = new CancellationTokenSource();
            await viewModel.Refresh(currentCancellationToken);
            MainListView.ItemsSource = null;
            // GetGrades rebuilds groupedGradesList, and the lookup below uses First, which throws
            // if no group with this title and school year remains.
            viewModel.GetGrades();
            // The refreshed group of this term replaces the courses and summary it was opened with.
            groupModel = viewModel.groupedGradesList.First(g => g.title == groupModel.title && g.schoolYear == groupModel.schoolYear);
            groupModel.IsFooterVisible = true;
            BindingContext = groupModel;
            MainListView.ItemsSource = courseGrades = groupModel.courseGrades;
            MainListView.IsRefreshing = false;

        }

        /// <summary>
        /// Swaps the cell's gesture recognizers for a single empty tap recognizer.
        /// </summary>
        private void NoHighlight(object sender, EventArgs e)
        {
            ViewCell view = (ViewCell)sender;
            view.View.GestureRecognizers.Clear();
            view.View.GestureRecognizers.Add(new TapGestureRecognizer());
        }

        void ViewDetails(object sender, EventArgs e)
        {
            try
            {
                Button b = (Button)sender;
                // The parameter is turned into a string for the detail page; an error here, such
                // as a null parameter or a sender that is not a Button, is reported to App Center
                // instead of being thrown.
                Navigation.PushAsync(new GradesDetail(b.CommandParameter.ToString()));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        private void Load()
        {
            MainListView.ItemsSource = itemSource = courseGrades;
            // Load runs once, so this handler is attached once; it clears the selection after
            // every pick.
            MainListView.ItemSelected += (sender, e) =>
            {
                if (e is object)
                {
                    MainListView.SelectedItem = null;
                }
            };
            MainListView.IsVisible = true;
            groupModel.IsFooterVisible = true;
            MainListView.IsPullToRefreshEnabled = true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (InitialLoad)
            {
                // Load runs after a 150 ms delay, and the flag then stops later appearances from
                // reloading or attaching the handler again.
                await Task.Delay(150);

                Load();

                InitialLoad = false;
                Notif.IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Waits the given milliseconds, then runs the action.
        /// </summary>
        protected async Task WaitAndExecute(int milisec, Action actionToExecute)
        {
            await Task.Delay(milisec);
            actionToExecute.Invoke();
        }
    }

}
