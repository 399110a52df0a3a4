/*
 * Shows a student's course grades from the shared DashBoardViewModel as one tab of a TabbedPage.
 * Grades are fetched on appearance only when the collection is empty. Pull-to-refresh reloads them
 * unless the student's grades are locked for encoding, in which case an alert shows when the lock
 * ends. Both paths show an empty-state placeholder when there are no grades. The full grades page
 * is built once and kept in the main page's page cache.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using DALSALIA.Views.CustomViews;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    public partial class DashGrades : ContentPage
    {
        /// <summary>
        /// Held so the back button can select the first tab.
        /// </summary>
        private TabbedPage parent;

        private DashBoardViewModel viewModel;

        /// <summary>
        /// Set on every item appearance but not read in this class.
        /// </summary>
        private int _lastItemAppearedIdx;
        /// <summary>
        /// Stays 0 until an item with a nonzero index appears. For example, if indices 0 and then 5
        /// appear, it becomes 5 and later items leave it unchanged.
        /// </summary>
        private int _maxInitIdx;
        uint speed = 250;

        public DashGrades(DashBoardViewModel context, TabbedPage parent)
        {
            InitializeComponent();

            BindingContext = viewModel = context;
            Placeholder.IsVisible = false;

            // Each branch resets IsRefreshing itself, since the list's spinner stays on until it
            // is set false.
            GradesListView.RefreshCommand = new Command(async () =>
            {
                if (viewModel.student.IsEncoding)
                {

                    await DisplayAlert("Grades encoding on-going", "You may refresh your grades after the scheduled encoding of grades." +
                        "\n\nLocked until: " + viewModel.student.EndOfEnc, "Ok");
                    this.GradesListView.IsRefreshing = false;

                }
                else
                {
                    await viewModel.ExecuteLoadDataCommand(MenuItemType.Grades, false);
                    this.GradesListView.IsRefreshing = false;

                    if (viewModel.CourseGrades.Any())
                        Placeholder.IsVisible = false;
                    else
                        Placeholder.IsVisible = true;
                }
            });

            GradesListView.ItemAppearing += Handle_ItemAppearing;
            this.parent = parent;
        }

        private MainPage RootPage => Application.Current.MainPage as MainPage;

        void ViewDetails(object sender, EventArgs e)
        {
            var button = (Button)sender;
            try
            {
                // The button's CommandParameter text goes to the detail page, and a null parameter
                // throws here and is reported to App Center. PushAsync isn't awaited, so only
                // errors raised before it returns its task reach the catch.
                Navigation.PushAsync(new GradesDetail(button.CommandParameter.ToString()));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only when nothing is held yet, so returning to the tab doesn't refetch, while
            // UpdateGradesInfo still runs every time.
            if (!viewModel.CourseGrades.Any())
            {
                await viewModel.GetGrades();
            }
            viewModel.UpdateGradesInfo();

            Placeholder.IsVisible = !viewModel.CourseGrades.Any();

            if (Placeholder.IsVisible)
            {
                // Hides the top image at once (1 ms) and drops the lower image. It then wobbles it
                // through rotations of -30, 25, -15, 10, -5 and 0 degrees at 100 ms each, raises
                // it back and blinks the top image in.
                await PlaceholderImageTop.FadeTo(0, 1);
                await PlaceholderImage.TranslateTo(0, -20, 300, Easing.BounceIn);
                await PlaceholderImage.RotateTo(-30, 100);//Move left
                await PlaceholderImage.RotateTo(25, 100);//Move right
                await PlaceholderImage.RotateTo(-15, 100);//<---
                await PlaceholderImage.RotateTo(10, 100);//--->
                await PlaceholderImage.RotateTo(-5, 100);
                await PlaceholderImage.RotateTo(0, 100, Easing.BounceOut);
                await PlaceholderImage.TranslateTo(0, 0, 300, Easing.BounceOut);
                await PlaceholderImageTop.FadeTo(1, 100);

                await PlaceholderImageTop.FadeTo(0, 100);
                await PlaceholderImageTop.FadeTo(1, 150);
            }
        }

        private void ScrollToTop()
        {
            // Needs at least one grade, since First throws on an empty collection.
            GradesListView.ScrollTo(viewModel.CourseGrades.First(), ScrollToPosition.Start, true);
        }

        void ScrollUp(object sender, EventArgs e)
        {
            ScrollToTop();
        }

        void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            ObservableCollection<CourseGradesModel> courseGrades = this.viewModel.CourseGrades;
            int itemAppearedIdx = courseGrades.IndexOf((CourseGradesModel)e.Item);
            if (_maxInitIdx == 0)
            {
                _maxInitIdx = itemAppearedIdx;
            }

            _lastItemAppearedIdx = courseGrades.IndexOf((CourseGradesModel)e.Item);
        }

        public void ShowAll(object sender, EventArgs e)
        {
            var pageName = "GradesView";
            // Reuses the cached page, so repeated taps push the same GradesPageNew instance.
            if (RootPage.viewModel.Pages.ContainsKey(pageName))
            {
                Navigation.PushAsync(RootPage.viewModel.Pages[pageName]);
            }
            else
            {
                var grades = new GradesPageNew();
                RootPage.viewModel.Pages.Add(pageName, grades);

                Navigation.PushAsync(grades);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            // Returning true consumes the back press, so this page isn't popped and the app
            // switches to the first tab instead.
            parent.CurrentPage = parent.Children[0]; // Get back to Dashboard
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
