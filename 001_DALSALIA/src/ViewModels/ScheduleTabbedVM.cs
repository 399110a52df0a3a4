/*
 * Builds seven weekday groups of course schedules for a tabbed view. The constructor fills dayList
 * with Monday to Sunday and creates seven ScheduleTabbedModel objects. UpdateUI then gives each
 * model the day name at the same index, fills its courses through GetSchedules, and republishes
 * the models into tabbedSched.All. RefreshData awaits the loader, sets up colors again and reruns
 * UpdateUI, so the same seven models are refilled rather than recreated.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Windows.Input;

using Xamarin.Forms;
using DALSALIA.Models;
using DALSALIA.Utils;
using DALSALIA.Services;

namespace DALSALIA.ViewModels
{
    #region ---SCHEDULE TABBED VM
    public class ScheduleTabbedVM : BaseViewModel
    {
        #region Load all courses command
        public ICommand LoadScheduleCommand { get; set; }
        #endregion

        #region Courses of the day
        public ScheduleTabbedModel tabbedSched = new ScheduleTabbedModel();
        #endregion

        /// <summary>
        /// scheduleTabbedModelsList and dayList are read by the same index in UpdateUI, so entry i
        /// is named after dayList[i]; the model list must never be longer than dayList.
        /// </summary>
        List<ScheduleTabbedModel> scheduleTabbedModelsList = new List<ScheduleTabbedModel>();
        List<string> dayList = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DALSALIA.ViewModels.ScheduleTabbedVM"/> class.
        /// </summary>
        public ScheduleTabbedVM()
        {
            // All must exist before UpdateUI clears and refills it.
            tabbedSched.All = new ObservableCollection<ScheduleTabbedModel>();

            // AddToList has to run before UpdateUI, because with both lists empty the loop adds
            // nothing.
            AddToList();

            UpdateUI();
        }

        void UpdateUI()
        {
            // Clearing first stops repeated calls, such as the one from RefreshData, from adding
            // the seven models twice.
            tabbedSched.All.Clear();

            for (int i = 0; i < scheduleTabbedModelsList.Count; i++)
            {
                scheduleTabbedModelsList[i].Name = dayList[i];
                scheduleTabbedModelsList[i].CoursesForToday = GetSchedules(scheduleTabbedModelsList[i].Name);

                tabbedSched.All.Add(scheduleTabbedModelsList[i]);
            }
        }

        /// <summary>
        /// Refreshs the data.
        /// </summary>
        public async Task RefreshData()
        {
            var loader = new Loader();

            // UpdateUI runs only after this load has completed, so the realm read in GetSchedules
            // comes after it.
            await loader.LoadCourseSchedule();

            ColorUtils.AddToColorList();

            UpdateUI();
        }

        /// <summary>
        /// Adds to list.
        /// </summary>
        public void AddToList()
        {
            ColorUtils.AddToColorList();

            dayList.Add("Monday");
            dayList.Add("Tuesday");
            dayList.Add("Wednesday");
            dayList.Add("Thursday");
            dayList.Add("Friday");
            dayList.Add("Saturday");
            dayList.Add("Sunday");

            // The list starts empty on the constructor's call, so this adds exactly seven models,
            // one per day name.
            do
            { scheduleTabbedModelsList.Add(new ScheduleTabbedModel()); }
            while (scheduleTabbedModelsList.Count < 7);

        }

        ObservableCollection<CourseSchedule> GetSchedules (string dayName) {
            ObservableCollection<CourseSchedule> list = new ObservableCollection<CourseSchedule>();

            foreach (var d in ColorUtils.AddColor(realm.GetCourseSchedules()))
            { 
                // The first two letters of the day name, for example "Mo" from "Monday", go to
                // TextUtils.GetDayName, and that result is compared with each schedule's DayCode.
                if (d.DayCode.Equals(TextUtils.GetDayName(dayName.Substring(0, 2))))
                {
                    // Keeps only the first schedule per course code for the day, so a course that
                    // meets twice on one day appears once in the tab.
                    bool found = false;
                    foreach (var l in list)
                    {
                        if (l.code.Equals(d.code))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found) { list.Add(d); }
                }
            }

            return list;
        }
    }
    #endregion
}
