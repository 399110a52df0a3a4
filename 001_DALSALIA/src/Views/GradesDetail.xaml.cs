/*
 * Shows one section's grade details as a tabbed page, with one tab per detail group from the view
 * model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using Xamarin.Essentials;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradesDetail : TabbedPage
    {
        GradesDetailViewModel viewModel;
        public GradesDetail(string sectionCode)
        {
            InitializeComponent();

            BindingContext = viewModel = new GradesDetailViewModel(sectionCode);

            this.Title = sectionCode;
            List<List<CourseGradeDetailModel>> gradesDetail = viewModel.gradesDetail;

            // Keeps every tab loaded on Android, so switching tabs does not rebuild their pages.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetOffscreenPageLimit(On<Xamarin.Forms.PlatformConfiguration.Android>(), gradesDetail.Count);

            // Tabs follow the list's order; an empty list leaves the page without tabs.
            foreach(List<CourseGradeDetailModel> item in gradesDetail)
            {
                Children.Add(new GradesDetailTabItem(item));
            }

        }
    }
}
