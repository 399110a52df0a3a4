/*
 * A tab page that lists course schedules and supports pull-to-refresh. A refresh runs the view
 * model's reload, then restores the parent tabbed page's toolbar item and reselects the tab that
 * was open. The schedule collection is bound to the list the first time the page appears.
 */
using DALSALIA.Models;
using DALSALIA.ViewModels;

using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScheduleTabItem : ContentPage
	{
        /// <summary>
        /// The parent's first toolbar item, held so it can be taken off during a refresh and put
        /// back afterwards.
        /// </summary>
        private ToolbarItem item;
        public System.Collections.ObjectModel.ObservableCollection<CourseSchedule> schedules;

        public ScheduleTabItem(System.Collections.ObjectModel.ObservableCollection<CourseSchedule> schedules, bool addPadding = false, ScheduleTabbedVM vm = null, ScheduleTabbedPage parent = null)
        {
            InitializeComponent();
            // Applies the 60-unit top margin only when padding is requested and the app runs on
            // iOS.
            if (addPadding && Device.RuntimePlatform.Equals("iOS"))
            {
                this.CoursesForToday.Margin = new Thickness(0, 60, 0, 0);
            }
            this.BindingContext = vm;
            this.schedules = schedules;

            this.CoursesForToday.RefreshCommand = new Command(async () =>
            {
                // Records the tab's position first so the same index can be selected again after
                // the refresh.
                int page = parent.Children.IndexOf(parent.CurrentPage);

                parent.ToolbarItems.Remove(item);

                await vm.RunSafe(vm.RefreshData(), false, null);
                if (vm.TaskSuccessful)
                {
                    vm.PageDialog.Toast(" Course schedule have been updated");
                }

                // The toolbar item and tab selection come back only if the refreshed data has any
                // entries.
                if (vm.tabbedSched.All.Any())
                {
                    parent.ToolbarItems.Add(item);
                    parent.RefreshUI();
                    parent.CurrentPage = parent.Children[page];
                }
            });

            // Runs before any refresh can fire, so the command sees this value; parent must be
            // non-null with at least one toolbar item.
            item = parent.ToolbarItems[0];
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Binds the collection only on the first appearance; later appearances keep the
            // existing source.
            if (this.CoursesForToday.ItemsSource == null)
            {
                this.CoursesForToday.ItemsSource = this.schedules;
            }
        }
    }
}
