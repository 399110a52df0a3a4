using System;
using DALSALIA.ViewModels;
using Xamarin.Forms;

namespace DALSALIA.Views.HelpAndSupport
{
    /// <summary>
    /// The report form of Help and Support; it shares that page's view model, so a submitted
    /// report shows in the list when the user comes back.
    /// </summary>
    public partial class AddNewIssue : ContentPage
    {
        HelpAndSupportViewModel viewModel;

        public AddNewIssue(HelpAndSupportViewModel vm)
        {
            InitializeComponent();
            BindingContext = viewModel = vm;
        }

        void Handle_Submit(object sender, EventArgs e)
        {
            viewModel.SubmitIssue.Execute(this);
        }
    }
}
