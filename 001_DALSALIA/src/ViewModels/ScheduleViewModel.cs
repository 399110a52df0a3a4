/*
 * Keeps a flat list of all course schedules read from realm. LoadScheduleCommand runs
 * ExecuteLoadItemsCommand, which refills Schedules in place under the IsBusy guard and sends any
 * exception to App Center Crashes instead of throwing. LoadAsync wraps a Task it is given in a new
 * command and executes it at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using DALSALIA.Models;
using DALSALIA.Services;
using DALSALIA.Utils;

namespace DALSALIA.ViewModels
{
    #region ---SCHEDULE VIEWMODEL
    public class ScheduleViewModel : BaseViewModel
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:DALSALIA.ViewModels.ScheduleViewModel"/> class.
        /// </summary>
        public ScheduleViewModel()
        {
            Schedules = new List<CourseSchedule>();

            LoadScheduleCommand = new Command(
                () => ExecuteLoadItemsCommand()
                );
        }
        #endregion

        #region Properties
        public Command LoadSchedules { get; set; }
        /// <summary>
        /// Gets or sets the schedules.
        /// </summary>
        /// <value>The schedules.</value>
        public List<CourseSchedule> Schedules { get; set; }
        #endregion

        #region Load all available course commands
        public Command LoadScheduleCommand { get; set; }
        #endregion

        #region Load all registered course commands
        public Command LoadAsyncCommand { get; set; }
        #endregion

        #region Async Commands
        public void LoadAsync(Task action)
        {
            // The command only awaits the task it was handed, so executing LoadAsyncCommand again
            // awaits the same task and does not start the work again.
            LoadAsyncCommand = new Command(async () => await action);
            LoadAsyncCommand.Execute(null);
        }
        #endregion

        #region Execution Commands
        public void ExecuteLoadItemsCommand()
        {
            // A call that arrives while a load is running returns at once, so two loads cannot
            // interleave their Clear and Add steps.
            if (IsBusy) { return; }

            IsBusy = true;

            // The finally block resets IsBusy even after an error, so one failed read does not
            // block later loads.
            try
            {
                // Schedules is cleared and refilled, so the list reference held by the property
                // never changes.
                Schedules.Clear();

                foreach (CourseSchedule _sched in realm.GetCourseSchedules())
                { Schedules.Add(_sched); }
            }
            catch (Exception exception)
            { Crashes.TrackError(exception); }
            finally
            { IsBusy = false; }
        }
        #endregion
    }
    #endregion
}
