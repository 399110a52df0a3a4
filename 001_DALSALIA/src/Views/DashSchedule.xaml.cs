/*
 * Shows today's courses and this month's activities from a dashboard view model that the caller
 * passes in and that also serves as the binding context. A placeholder image is shown instead of
 * the list whenever the view model has no courses for today. Both pull-to-refresh and each
 * appearance of the page reload data through the view model and then reset that placeholder. The
 * tap handlers push the calendar or the full schedule page onto the navigation stack.
 */
using System;
using System.Collections.Generic;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;

namespace DALSALIA.Views
{

    public partial class DashSched : ContentPage
    {
        public DashBoardViewModel viewModel;

        List<Label> LabelList;

        public DashSched(DashBoardViewModel context)
        {
            InitializeComponent();
            LabelList = new List<Label>();

            BindingContext = viewModel = context;

            // Reloads schedule data, stops the refresh spinner and then shows the placeholder only
            // when CoursesForToday is empty.
            ScheduleListView.RefreshCommand = new Command(async () =>
            {
                await viewModel.ExecuteLoadDataCommand(MenuItemType.ScheduleTabbed, false);
                                ScheduleListView.IsRefreshing = false;
                if (viewModel.CoursesForToday.Any())
                {
                    Placeholder.IsVisible = false;
                }
                else
                {
                    Placeholder.IsVisible = true;
                }
            });
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            var width = mainDisplayInfo.Width;
            var height = mainDisplayInfo.Height;
            // Starts hidden; refresh or OnAppearing sets it once data is known.
            Placeholder.IsVisible = false;
        }


        /// <summary>
        /// Uses as, so this is null when the application's main page is another type.
        /// </summary>
        MainPage RootPage => Application.Current.MainPage as MainPage;
        void OnTappedShowCalendar(object sender, EventArgs args)
        {

            viewModel.ClearActivites();
            Navigation.PushAsync(new CalendarPage());
        }

        private void SetFontSize(double size)
        {
            DayLabel.FontSize = size;
            DateYear.FontSize = size;
        }
        private void AddLabelList()
        {
            LabelList.Add(DayLabel);
            LabelList.Add(DateYear);
            LabelList.Add(ClassLabel);
            LabelList.Add(LatestSchedUpdate);
            // Each call appends the four labels again, so a second call scales each label twice.
            Scaler();
        }
        void Scaler()
        {
            foreach (var item in LabelList)
            {
                // Scales the label's current size, so repeated runs compound the result.
                item.FontSize = DALSALIA.Utils.TextUtils.FontScaler(item.FontSize);
            }
        }

        async void pa()
        {
            await viewModel.ExecuteLoadDataCommand(MenuItemType.ScheduleTabbed, false);
            ScheduleListView.IsRefreshing = false;
            if (viewModel.CoursesForToday.Any())
            {
                Placeholder.IsVisible = false;
            }
            else
            {
                Placeholder.IsVisible = true;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Refetches and rebinds activities when the list was never bound or the current list
            // is empty.
            if (ActivityDisplay.ItemsSource == null || !viewModel.ActivitiesForThisMonth.Any())
            {
                viewModel.GetActivities();
                ActivityDisplay.ItemsSource = viewModel.ActivitiesForThisMonth;
            }

            // The schedule is fetched only when there are no courses yet, but UpdateSchedInfo runs
            // on every appearance.
            if (!viewModel.CoursesForToday.Any())
                await viewModel.GetSchedule();
            viewModel.UpdateSchedInfo();
            Placeholder.IsVisible = !viewModel.CoursesForToday.Any();
            if (Placeholder.IsVisible)
            {
                // Pivots near the image's top centre: it starts tilted 50 degrees, then swings to
                // -15 over 400 ms and to 10 over 300 ms, and finally settles at 0 over 700 ms with
                // a bounce, each step awaited in turn.
                PlaceHolderImage.AnchorX = 0.5;
                PlaceHolderImage.AnchorY = 0.2;
                PlaceHolderImage.Rotation = 50;
                await PlaceHolderImage.RotateTo(-15, 400);
                await PlaceHolderImage.RotateTo(10, 300);
                await PlaceHolderImage.RotateTo(0, 700, Easing.BounceOut);
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        public void ShowAll(object sender, EventArgs e)
        {
            RootPage.IsGestureEnabled = false;
            Navigation.PushAsync(new ScheduleTabbedPage(true, true));
        }
    }
}
