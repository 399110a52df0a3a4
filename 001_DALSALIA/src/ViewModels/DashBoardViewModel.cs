/*
 * Backs the dashboard: it shows the stored student's profile and the current date, and fills
 * today's classes, this month's activities and current-semester grades from the local realm.
 * ExecuteLoadDataCommand refreshes schedules or grades through Loader and, when the load succeeds,
 * rebuilds the matching collection and its update text. A timer started in the constructor
 * refreshes both update texts on the main thread every minute. Two flags switch between the FB
 * view and the Twitter view, and each is set to the inverse of the other whenever one changes.
 */
using DALSALIA.Models;
using DALSALIA.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public class DashBoardViewModel : BaseViewModel
    {
        public DALSALIA.Models.StudentModel student;
        public Command LoadCourseItemsCommand { get; set; }
        public Command LoadCourseGradeItemsCommand { get; set; }
        public Command ChangeVisibleWebView { get; set; }
        public ICommand ViewAllSched { get; private set; }

        /// <summary>
        /// One token source shared by every load this view model starts.
        /// </summary>
        private CancellationTokenSource tokenSource = new CancellationTokenSource();


        public ObservableCollection<DALSALIA.Models.CourseSchedule> CoursesForToday { get; set; }
        public ObservableCollection<DALSALIA.Models.CourseGradesModel> CourseGrades { get; set; }
        public ObservableCollection<DALSALIA.Models.SchoolCalendarModel> ActivitiesForThisMonth { get; set; }
        
        string _updateSchedInfo;
        string _updateGradesInfo;
        string _courseGradeCount;

        /// <summary>
        /// Label text built by GetGrades, for example "Currently Enrolled Courses (3)" when three
        /// grades match.
        /// </summary>
        public string courseGradeCount
        {
            get
            {
                return _courseGradeCount;
            }
            set
            {
                _courseGradeCount = value;
                OnPropertyChanged("courseGradeCount");
            }
        }

        public DashBoardViewModel()
        {
            // Read once here; every profile property below reads from this instance.
            this.student = realm.GetStudent();

            CoursesForToday = new ObservableCollection<DALSALIA.Models.CourseSchedule>();
            CourseGrades = new ObservableCollection<DALSALIA.Models.CourseGradesModel>();
            ActivitiesForThisMonth = new ObservableCollection<DALSALIA.Models.SchoolCalendarModel>();

            LoadCourseItemsCommand = new Command(async () => await RunSafe(ExecuteLoadDataCommand(MenuItemType.ScheduleTabbed), false));
            LoadCourseGradeItemsCommand = new Command(async () => await ExecuteLoadDataCommand(MenuItemType.Grades, true));
            // The parameter must be a boxed int: 0 shows the FB view, 1 the Twitter view, and any
            // other value changes nothing.
            ChangeVisibleWebView = new Command((viewId) => { ShowWebView((int)viewId); });

            UpdateSchedInfo();
            UpdateGradesInfo();

            // Returning true keeps the timer repeating every minute; the updates are posted to the
            // main thread because they raise property-changed events for bound text.
            Device.StartTimer(TimeSpan.FromMinutes(1),
                      () =>
                      {
                          Device.BeginInvokeOnMainThread(UpdateSchedInfo);
                          Device.BeginInvokeOnMainThread(UpdateGradesInfo);
                          return true;
                      });
        }

        bool _showFBView;
        bool _showTwitterView;
        /// <summary>
        /// The equality guard ends the mutual update: setting ShowFBView to true sets
        /// ShowTwitterView to false, whose setter sets ShowFBView to true again and returns at the
        /// guard.
        /// </summary>
        public bool ShowFBView 
        { 
            get
            {
                return _showFBView;
            }
            set
            {
                if (_showFBView == value)
                    return;
                _showFBView = value;
                ShowTwitterView = !_showFBView;
                OnPropertyChanged("ShowFBView");
            }
        }
        public bool ShowTwitterView 
        {
            get
            {
                return _showTwitterView;
            }
            set
            {
                if (_showTwitterView == value)
                    return;
                _showTwitterView = value;
                ShowFBView = !_showTwitterView;
                OnPropertyChanged("ShowTwitterView");
            }
        }

        void ShowWebView(int id)
        {
            if (id == 0)
            {
                ShowFBView = true;
            }
            else if (id == 1)
            {
                ShowTwitterView = true;
            }
        }

        #region DISPLAY ELEMENTS

        public string StudentName
        {
            get
            {
                return this.student.FullName;
            }
        }
        public string StudentProg
        {
            get
            {
                return this.student.ProgramAndCurriculumYear;
            }
        }
        public string StudentYear
        {
            get
            {
                return this.student.CurrentYearLevel;
            }
        }
        public string CurrentSem
        {
            get
            {
                return this.student.CurrentSchoolYearAndSemester;
            }
        }
        public string Status
        {
            get
            {
                return this.student.EnrollmentStatus;
            }
        }

        /// <summary>
        /// Full weekday name in the current culture; GetSchedule matches each DayCode against it.
        /// </summary>
        public string DayName
        {
            get
            {
                return DateTime.Now.ToString("dddd");
            }
        }

        public string DayName_Year
        {
            get
            {
                return DateTime.Now.ToString("dddd") + ", " + DateTime.Now.ToString("yyyy");
            }
        }
        public string DayVal
        {
            get
            {
                return DateTime.Now.ToString("dd");
            }
        }
        /// <summary>
        /// Month ends with a space, so this gives the full month name, a space and the four-digit
        /// year.
        /// </summary>
        public string MonthYr
        {
            get
            {
                return Month + Year;
            }
        }

        public string Month
        {
            get
            {
                return DateTime.Now.ToString("MMMM ");
            }
        }

        /// <summary>
        /// Abbreviated month name, compared with each activity's StartDateMonth in GetActivities.
        /// </summary>
        public string MMMonth
        {
            get
            {
                return DateTime.Now.ToString("MMM");
            }
        }

        public string Year
        {
            get
            {
                return DateTime.Now.ToString("yyyy");
            }
        }

        /// <summary>
        /// Formats the student's current semester and school year through TextUtils, passing false
        /// as the second argument to each call.
        /// </summary>
        public string SemYear
        {
            get
            {
                return TextUtils.GetSemester(student.currentSemester, false) + ", " + TextUtils.GetSchoolYear(student.currentSchoolYear, false);
            }
        }
        public string UpdatedSchedInfo
        {
            get
            {
                return _updateSchedInfo;
            }
            set
            {
                _updateSchedInfo = value;
                OnPropertyChanged("UpdatedSchedInfo");
            }
        }
        public string UpdatedGradesInfo
        {
            get
            {
                return _updateGradesInfo;
            }
            set
            {
                _updateGradesInfo = value;
                OnPropertyChanged("UpdatedGradesInfo");
            }
        }
        #endregion

        /// <summary>
        /// Passes the model type's full name and the current text to TextUtils.GetUpdateInfo and
        /// stores the result, which raises UpdatedSchedInfo.
        /// </summary>
        public void UpdateSchedInfo()
        {
            this.UpdatedSchedInfo = TextUtils.GetUpdateInfo(typeof(CourseSchedule).ToString(), this.UpdatedSchedInfo);
        }
        public void UpdateGradesInfo()
        {
            this.UpdatedGradesInfo = TextUtils.GetUpdateInfo(typeof(CourseGradesModel).ToString(), this.UpdatedGradesInfo);
        }
        /// <summary>
        /// Rebuilds ActivitiesForThisMonth from realm, keeping the activities whose StartDateMonth
        /// string equals the current abbreviated month name.
        /// </summary>
        public void GetActivities()
        {
            ClearActivites();
            var ActivityList = from d in realm.GetCalendarActivities()
                               where d.StartDateMonth == MMMonth
                               select d;
            if (ActivityList != null && ActivityList.Any())
            {
                foreach (var schedule in ActivityList)
                {
                    this.ActivitiesForThisMonth.Add(schedule);
                }
            }
        }

        public void ClearActivites()
        {
            this.ActivitiesForThisMonth.Clear();
        }
        /// <summary>
        /// Rebuilds CoursesForToday from the realm schedules after ColorUtils.AddColor, keeping one
        /// entry per id and only the ones whose DayCode equals today's weekday name.
        /// </summary>
        public async Task GetSchedule()
        {
            this.CoursesForToday.Clear();
            List<CourseSchedule> GetCourses = realm.GetCourseSchedules();
            if (GetCourses != null && GetCourses.Any())
            {
                foreach (var sched in ColorUtils.AddColor(GetCourses))
                {
                    if (!this.CoursesForToday.Any(c => c.id == sched.id))
                    {
                        if (sched.DayCode.Equals(DayName))
                        {
                            this.CoursesForToday.Add(sched);
                        }
                        
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds CourseGrades from the grades whose syFrom and sem equal the student's current
        /// school year and semester; a grade whose comparison throws, such as one with a null
        /// syFrom, is skipped. The count label is set even when nothing matched, which gives "(0)".
        /// </summary>
        public async Task GetGrades()
        {
            this.CourseGrades.Clear();
            var gradeList = realm.GetCourseGrades();
            if (gradeList != null && gradeList.Any())
            {
                foreach (var grade in gradeList)
                {
                    try
                    {
                        if (grade.syFrom.Equals(student.currentSchoolYear) && grade.sem.Equals(student.currentSemester))
                        {
                            this.CourseGrades.Add(grade);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                
            }

            courseGradeCount = "Currently Enrolled Courses (" + CourseGrades.Count.ToString() + ")";
        }

        
        /// <summary>
        /// Loads the chosen module through Loader with the shared token source. If TaskSuccessful
        /// is true afterwards, it rebuilds that module's collection and refreshes its update text.
        /// Origins other than ScheduleTabbed and Grades load nothing.
        /// </summary>
        public async Task ExecuteLoadDataCommand(MenuItemType origin, bool getGradesDetail = false)
        {
            Loader loader = new Loader();
            switch (origin)
            {
                case MenuItemType.ScheduleTabbed:
                    await RunSafe(loader.LoadAsync(tokenSource, Module.Schedule, realm, false));
                    break;
                case MenuItemType.Grades:
                    await RunSafe(loader.LoadAsync(tokenSource, Module.Grades, realm, false));
                    break;
            }

            if (TaskSuccessful)
            {
                switch (origin)
                {
                    case MenuItemType.ScheduleTabbed:
                        await GetSchedule();
                        UpdateSchedInfo();
                        break;
                    case MenuItemType.Grades:
                        await GetGrades();
                        UpdateGradesInfo();
                        break;
                }
            }

            
        }


    }
}
