using System;
using DALSALIA.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace DALSALIA.Views
{
    /// <summary>
    /// Shows the assessed fees the registration view model computed: each fee, the total, and the
    /// full and installment payment with its breakdown.
    /// </summary>
    public partial class AmountPopUp : PopupPage
    {
        public AmountPopUp(PreRegisteredCoursesViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
            NoFees.IsVisible = !vm.IsAmountAvailable;
        }

        async void Handle_Close(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
