/*
 * Loads the stored course schedules into Items, an observable list the view binds to, through
 * LoadItemsCommand; the student record is read once at construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using DALSALIA.Models;
using Microsoft.AppCenter.Crashes;
using Realms;

namespace DALSALIA.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<CourseSchedule> Items { get; set; }
        public Command LoadItemsCommand { get; set; }
        public StudentModel student;
        private string DayValue;
        private int DayEquivalent;
        public int currIdx;

        public ItemsViewModel()
        {
            student = realm.GetStudent();
            Title = "Browse";
            Items = new ObservableCollection<CourseSchedule>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        public async Task ExecuteLoadItemsCommand()
        {
            // IsBusy acts as a guard, so a run started while another is going returns at once. The
            // finally block resets it even when reading the schedules fails, and the failure is
            // reported to App Center instead of thrown.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                Items.Clear();
                var classes = realm.GetCourseSchedules();
                foreach (var item in classes)
                    Items.Add(item);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
