/*
 * Shows a page of courses to pre-register. The constructor builds one PreAdvisedViewModel over
 * MainListView and binds the page to it, and the event handlers pass checkbox toggles, info taps
 * and submission on to that view model. Each allowed toggle updates both the selected courses and
 * the unit total. The list is filled only on the first appearance, and only when the view model
 * reports the user as not graduated.
 */
using DALSALIA.Models;
using DALSALIA.ViewModels;
using DALSALIA.Views.PreAdvised;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreAdvisedCourses : ContentPage
    {
        PreAdvisedViewModel viewModel;

        public PreAdvisedCourses()
        {
            InitializeComponent();

            viewModel = new PreAdvisedViewModel(MainListView);

            BindingContext = viewModel;
            Analytics.TrackEvent("Pre-registration");
        }

        void Handle_IsCheckedChangeAll(object sender, System.EventArgs e)
        {
        }

        void ShowCourseInfos(object sender, System.EventArgs e)
        {
            var url = ((ImageButton)sender).CommandParameter.ToString();
            Navigation.PushPopupAsync(new CourseInfo(url));
        }

        void Handle_Submit(object sender, System.EventArgs e)
        {
            Analytics.TrackEvent("Sumbit courses to pre-register");
            viewModel.PreRegisterCommand.Execute(this);
        }

        void Handle_IsCheckedChanged(object sender, System.EventArgs e)
        {
            int num;
            var checkbox = (Plugin.InputKit.Shared.Controls.CheckBox)sender;
            var item = checkbox.CommandParameter as PreAdvisedModel;
            if(item.AllowSelection)
            {
                // ClassID holds three '='-separated fields: an id, a unit count and a flag. For
                // example, "X=3=true" toggles id X and adds or removes 3 units, while "X=3=false"
                // toggles X with 0 units.
                string[] arrayCourseID = item.ClassID.Split(new [] { '=' });
                var isLabOrLec = arrayCourseID[2].Equals("true") ? true : false;
                // A unit count that fails to parse leaves num at 0.
                Int32.TryParse(arrayCourseID[1], out num);
                viewModel.UpdateSelectedCourses(arrayCourseID[0], checkbox.IsChecked, Mode.Normal, false);
                var tempUnit = 0;
                if(isLabOrLec)
                    tempUnit = num;
                viewModel.UpdateTotalUnits(false, checkbox.IsChecked, tempUnit);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The flag is set even when nothing is loaded, so later appearances never load the
            // list.
            if (!viewModel.loaded)
            {
                if (viewModel.IsNotGraduated)
                {
                    await viewModel.UpdateUI(MainListView, true);
                }
                viewModel.loaded = true;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
