/*
 * Confirms or cancels unlinking the Facebook account. Confirming closes the popup and then runs
 * the view model's DeleteFbId under RunSafe with a loader, so a failure is recorded rather than
 * thrown.
 */
using System;
using DALSALIA.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace DALSALIA.Views
{
    /// <summary>
    /// Asks for the password an unlink of the Facebook account needs, then unlinks.
    /// </summary>
    public partial class CredentialsPopUp : PopupPage
    {
        AccountDetailsViewModel viewModel;

        public CredentialsPopUp(AccountDetailsViewModel vm)
        {
            InitializeComponent();
            BindingContext = viewModel = vm;
        }

        async void Handle_Unlink(object sender, EventArgs e)
        {
            // The popup closes first, so it is gone even if unlinking fails or times out.
            await PopupNavigation.Instance.RemovePageAsync(this);
            await viewModel.RunSafe(viewModel.DeleteFbId(), true, "Unlinking...");
        }

        async void Handle_Cancel(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
