/*
 * Shows reported issues bound to one view model: the activation handler opens the issue-reporting
 * page with that same view model and sets a flag, and on reappearing the page reloads issues if
 * the list is empty or a new issue was reported, then scrolls to the first one.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using DALSALIA.ViewModels;
using DALSALIA.Views.HelpAndSupport;

namespace DALSALIA.Views
{
    public partial class HelpSupport : ContentPage
    {
        HelpAndSupportViewModel viewModel { get; set; }

        bool FromReporting = false;

        public HelpSupport()
        {
            InitializeComponent();
            BindingContext = viewModel = new HelpAndSupportViewModel();
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("View Issues");
        }

        void Handle_Activated(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new AddNewIssue(viewModel));
            // Set after the push starts, so the next OnAppearing knows the user is returning from
            // reporting.
            FromReporting = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(!viewModel.Issues.Any() || (FromReporting && viewModel.NewIssueAvailable))
            {
                viewModel.RefreshIssues.Execute(null);
                // Both flags are cleared so a later reappearance does not reload again.
                FromReporting = false;
                viewModel.NewIssueAvailable = false;
            }

            // The guard keeps Issues[0] from being read when the list is still empty.
            if (viewModel.Issues.Any())
            {
                MainListView.ScrollTo(viewModel.Issues[0], ScrollToPosition.MakeVisible, false);
            }
        }
    }
}
