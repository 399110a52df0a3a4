/*
 * A named tab that holds that day's course schedules and a list of all tabs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DALSALIA.Models
{
    public class ScheduleTabbedModel
    {
        public string Name { get; set; }

        public ObservableCollection<CourseSchedule> CoursesForToday { get; set; }

        public IList<ScheduleTabbedModel> All { get; set; }
    }
}
