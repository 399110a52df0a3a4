/*
 * Builds a tabbed dashboard whose three child pages share one DashBoardViewModel, which is also
 * this page's binding context. Each time the page appears, it loads grades and the schedule only
 * if the matching collections are empty. It then registers two pages in the main page's page
 * dictionary, asks the main page to refresh, and listens for that page's presented-state changes.
 * The third tab hides the navigation bar, and the other tabs show it.
 */
namespace DALSALIA.Views {
    using System;
    using System.Linq;
    using Refractored.XamForms.PullToRefresh;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using DALSALIA.ViewModels;
    using XFGloss;
    using DALSALIA.Models;
    
    
    public partial class DashBoard2 : global::Xamarin.Forms.TabbedPage {
        
        private DashBoardViewModel viewModel;

        public DashBoard2() {
            this.InitializeComponent();
            this.BindingContext = viewModel = new DashBoardViewModel();
            BackgroundColor = Color.White;
            var test = new DashSched(viewModel);

        

            try {
                this.Children.Add(test);
                this.Children.Add(new DashGrades(viewModel, this));
                this.Children.Add(new DashSocMed(viewModel, this));                
            }
            catch (Exception) {
            }
            CurrentPageChanged += DashBoard2_CurrentPageChanged;
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("View Dashboard");
        }

        private MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        private void DashBoard2_CurrentPageChanged(object sender, EventArgs e)
        {
            // Children[2] is the third tab added in the constructor, the DashSocMed page.
            if (CurrentPage.Equals(Children[2]))
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, true);
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Fetching only when the collection is empty means a later appearance does not reload
            // data the view model already holds.
            if (!viewModel.CourseGrades.Any())
            {
                    await viewModel.GetGrades();
            }
            if(!viewModel.CoursesForToday.Any())
            {
                    await viewModel.GetSchedule();
            }

                // RootPage is the application's MainPage cast to MainPage. The ContainsKey checks
                // stop a later appearance from adding the same key again.
                if (!RootPage.viewModel.Pages.ContainsKey("SchedPlotted"))
                {
                    RootPage.viewModel.Pages.Add("SchedPlotted",
                        new NavigationPage(new SchedulePage())
                        { Title = "Class Schedule" });
                }

                if (!RootPage.viewModel.Pages.ContainsKey("GradesView"))
                {
                    RootPage.viewModel.Pages.Add("GradesView",
                        new GradesPageNew());
                }


                RootPage.IsGestureEnabled = true;

                RootPage.viewModel.RefreshInfo.Execute(null);


                // Removed first, so each appearance leaves one handler and not one more.
                RootPage.IsPresentedChanged -= Handle_Test;
                RootPage.IsPresentedChanged += Handle_Test;

        }
        
        private void Handle_Test(object sender, System.EventArgs e) {
            var items = (sender as MasterDetailPage).Detail.Navigation.NavigationStack;
            try {
                // The last item in the stack is the page shown on top. An empty stack or a null
                // title throws here, and the catch ignores it.
                if (items[(items.Count - 1)].Title.Equals("Calendar of Activities")) {
                    this.viewModel.ClearActivites();
                }
            }
            catch (System.Exception ) {
            }
        }
    }
}
