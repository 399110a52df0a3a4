/*
 * Shows a schedule as a tabbed page with one tab per schedule entry from the view model, and
 * switches to a plotted layout by pushing a navigation page. The constructor creates the view
 * model before RefreshUI rebuilds the tabs from it. The plotted page is cached in the root page's
 * dictionary so later switches reuse it.
 */
using DALSALIA.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleTabbedPage : TabbedPage
    {
        ScheduleTabbedVM viewModel;
        bool isModal;

        /// <summary>
        /// ChangeLayout relies on this, so the application's main page must be a MainPage.
        /// </summary>
        MainPage RootPage => Application.Current.MainPage as MainPage;
        public Command ChangeLayoutCommand { get; set; }

        public ScheduleTabbedPage(bool showNavBar = true, bool isModal = false)
        {
            InitializeComponent();

            // Must come before RefreshUI, which reads tabbedSched from it.
            viewModel = new ScheduleTabbedVM();            

            RefreshUI(); //redraw UI

            NavigationPage.SetHasNavigationBar(this, showNavBar);
            this.isModal = isModal;

            Analytics.TrackEvent("View Schedule");
        }


        public void RefreshUI()
        {
            // Clearing first lets RefreshUI be called again without duplicating tabs.
            Children.Clear();
            //Logic for tabs
            foreach (var tab in viewModel.tabbedSched.All)
            {
                // The second argument is true from the fifth tab on, because four tabs are already
                // present then.
                var newPage = new ScheduleTabItem(tab.CoursesForToday, Children.Count >= 4, viewModel, this)
                {
                    Title = tab.Name
                };
                Children.Add(newPage);
            }
        }
  
        public void ChangeLayout(object sender, EventArgs e)
        {
            // Logic for Plotted Layout Button            
            string pageName = "SchedPlotted";
            // The first switch builds and caches the page, and later switches push that same
            // instance.
            if (RootPage.viewModel.Pages.ContainsKey(pageName))
            {
                Navigation.PushAsync(RootPage.viewModel.Pages[pageName]); //Allows us to swtich between plotted and list view
            }
            else
            {
                var page = new SchedulePage();
                var newPage = new NavigationPage(page)
                {
                    Title = "Class Schedule"
                };
                //Adds to the dictionary if not already present
                RootPage.viewModel.Pages.Add(pageName, newPage);
                Navigation.PushAsync(newPage);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Children != null && Children.Count > 0)
            {
                // Each time the page appears, it returns to the first tab.
                CurrentPage = Children.First();
            }
        }
    }
}
