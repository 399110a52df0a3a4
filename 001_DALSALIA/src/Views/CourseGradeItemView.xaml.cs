/*
 * Displays one course's grades by binding to the given model, and opens a detail page for its
 * section code when ViewDetails fires.
 */
using DALSALIA.ViewModels;
using DALSALIA.Models;
using Xamarin.Forms;
using System;

namespace DALSALIA.Views
{
    public partial class CourseGradeItemView : ContentView
    {
        CourseGradesModel courseGrades;
        public CourseGradeItemView(CourseGradesModel courseGrades)
        {
            InitializeComponent();

            // Kept in a field so ViewDetails can read the section code.
            BindingContext = this.courseGrades = courseGrades;
        }

        void ViewDetails(object sender, EventArgs args)
        {
            Navigation.PushAsync(new GradesDetail(courseGrades.sectionCode));
        }
    }
}
