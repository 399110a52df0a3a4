/*
 * Balance page that remembers which section is on show and, whenever the view model raises
 * UpdatedInfo, shows that section again so fresh data reaches the list; the three button handlers
 * switch between sections 0, 1 and 2.
 */
using System;
using DALSALIA.ViewModels;
using Xamarin.Forms;

namespace DALSALIA.Views
{
    /// <summary>
    /// Shows one of the three balance sections at a time (current term, enrollment, other
    /// charges) with its totals.
    /// </summary>
    public partial class StudentBalance : ContentPage
    {
        StudentBalanceViewModel viewModel;
        int origin;

        public StudentBalance()
        {
            InitializeComponent();
            BindingContext = viewModel = new StudentBalanceViewModel();
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(viewModel.UpdatedInfo))
                    Show(origin);
            };
            Show(0);
        }

        void Show(int section)
        {
            origin = section;
            viewModel.SetBalanceProperties(section);
            // Any value other than 0 or 1 falls to the other-charges list, so 2 is never checked
            // for.
            if (section == 0)
                BalanceList.ItemsSource = viewModel.CurrentSemPaymentDetails;
            else
                BalanceList.ItemsSource = section == 1 ? viewModel.EnrollmentPaymentDetails : viewModel.OtherPaymentDetails;
        }

        void ShowCurrent(object sender, EventArgs e) => Show(0);

        void ShowEnrollment(object sender, EventArgs e) => Show(1);

        void ShowOthers(object sender, EventArgs e) => Show(2);
    }
}
