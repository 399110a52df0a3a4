using DALSALIA.Models;
using DALSALIA.Utils;
using Acr.UserDialogs;
using MvvmHelpers;
using Realms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    /// <summary>
    /// Shows stored course grades grouped by school year and semester, and keeps the "last updated"
    /// text fresh.
    /// </summary>
    public class GradesViewModel : BaseViewModel
    {
        RealmsManager realm = new RealmsManager();
        public string EarnedUnits { get; set; }
        StudentModel student;
        public ObservableCollection<GradesGrouped> groupedGradesList = new ObservableCollection<GradesGrouped>();
        public ObservableCollection<IGrouping<string, GradesGrouped>> GradeGrouped { get; set; }
        CancellationTokenSource cancellationToken = new CancellationTokenSource();
        public GradesViewModel()
        {
            student = realm.GetStudent();
            // Sets the update text once now, since the timer below first fires only after a
            // minute.
            UpdateGradesInfo();

            // Refreshes update info every 1 minute
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                Device.BeginInvokeOnMainThread(UpdateGradesInfo);
                return true; // True = Repeat again, False = Stop the timer
            });
            // The notice stays visible until GetGrades finds stored grades.
            ShowNotif = true;
        }

        public void GetGrades()
        {
            // Reads only what is already stored. Refreshing from the server happens in Refresh or
            // in the empty branch below.
            var grades = realm.GetCourseGrades();
            if (grades.Any())
            {
                ShowNotif = false;
                // One inner list per SchoolYearAndSemester, newest first, ordered by the syFrom of
                // each group's first item.
                var grp = grades.GroupBy(u => u.SchoolYearAndSemester).OrderByDescending(c => c.First().syFrom).Select(g => g.ToList()).ToList();
                groupedGradesList = GetSummary(grp);
                // Regroups the semester entries by schoolYear, so each year header holds its
                // semesters. The sysTo ordering decides which year comes first.
                GradeGrouped = new ObservableCollection<IGrouping<string, GradesGrouped>>(groupedGradesList.OrderByDescending(c => c.sysTo).GroupBy(g => g.schoolYear).ToList());
            }
            else
            {
                // With nothing stored, this loads grade details and then grades in the background,
                // and then, if grades were saved, calls itself again on the main thread to rebuild
                // from them and tells the page that GradeGrouped changed.
                var loader = new Loader();
                Task.Run(async () =>
                {
                    await loader.LoadGradeDetails(cancellationToken.Token, null, "refresh");
                    await loader.LoadGrades(cancellationToken.Token, null, "refresh");
                    if (realm.GetCourseGrades().Any())
                        Device.BeginInvokeOnMainThread(() => { GetGrades(); OnPropertyChanged(nameof(GradeGrouped)); });
                });
            }
        }

        private void GetEarnedUnits(string sy1, string sem)
        {
            // Expects at least one summary row for this year and semester. First() throws on an
            // empty result.
            EarnedUnits = realm.GetGradeSummary(sy1, sem).First().UnitsEarned;
        }

        string _updateGradesInfo;
        public string UpdatedGradesInfo
        {
            get { return _updateGradesInfo; }
            set
            {
                _updateGradesInfo = value;
                OnPropertyChanged("UpdatedGradesInfo");
            }
        }

        bool _notif;
        public bool ShowNotif
        {
            get { return _notif; }
            set
            {
                _notif = value;
                OnPropertyChanged("ShowNotif");
            }
        }

        ///<summary>
        ///Toggles loading animation
        ///</summary>
        ///<param name="show">
        ///"true" the loading animation will appear
        ///"false" the loading animation disappears
        ///</param>
        public void ShowLoading(bool show = true)
        {
            if (show)
                UserDialogs.Instance.ShowLoading();
            else
                UserDialogs.Instance.HideLoading();
        }

        public void ShowUpdatingToast(CancellationTokenSource cancellationToken)
        {
            ToastConfig toast = new ToastConfig(" Updating, Please wait...")
            {
                Action = new ToastAction
                {
                    Text = "Cancel",
                    Action = () =>
                    {
                        CancelUpdate(cancellationToken);

                    }
                },
                Duration = TimeSpan.FromSeconds(5)
            };
            PageDialog.Toast(toast);
        }

        ///<summary>
        ///Updates the grades
        ///</summary>
        public async Task Refresh(CancellationTokenSource tokenSource)
        {
            IsBusy = true;
            var loader = new Loader();
            if (student.IsEncoding)
            { 
                PageDialog.Alert("You may refresh your grades after the scheduled encoding of grades." + "\n\n" + $"Locked until: {student.EndOfEnc}", "Grades encoding on-going", "Ok");
            }
            else
            {
                // The toast's Cancel action cancels this same token source, which stops the
                // LoadAsync below.
                ShowUpdatingToast(tokenSource);
                await loader.LoadAsync(tokenSource, Module.Grades, realm);
                // Runs after the load so the text shows the new update time.
                UpdateGradesInfo();
            }
            IsBusy = false;
        }

        private void UpdateGradesInfo()
        {
            UpdatedGradesInfo = TextUtils.GetUpdateInfo(typeof(CourseGradesModel).ToString(), UpdatedGradesInfo);
        }

        ///<summary>
        ///Terminates the current cancel token, thus stoping any active 
        ///updates of this module.
        /// <br />It won't have any effect when module is
        /// not being actively updated
        ///</summary>
        private void CancelUpdate(CancellationTokenSource tokenSource)
        {
            // Also clears IsBusy right away, without waiting for Refresh to finish.
            tokenSource.Cancel();
            IsBusy = false;
        }
        /// <summary>
        /// <b>CAUTION: </b>Be mindful as it throws a exception when 
        /// certain <br />parameters lead to a <b>null</b> value
        /// </summary>
        private ObservableCollection<GradesGrouped> GetSummary(List<List<CourseGradesModel>> grouped)
        {
            // The current semester is labelled per platform: Android appends " (Current)", iOS
            // shows "Current Sem". Any other platform gets a null title.
            string GetTitle (List<CourseGradesModel> items) {
                switch (Device.RuntimePlatform) {
                    case Device.Android:
                        //Checks if student's current sem is initialized
                        if (string.IsNullOrEmpty(student.currentSchoolYear) || string.IsNullOrEmpty(student.currentSemester)) {
                            // If the student's current term is unknown, no group is marked
                            // current. "---" is used when the semester has no name.
                            var sem = TextUtils.GetSemester(items.First().Semester, true);
                            return (!string.IsNullOrEmpty(sem)) ? sem : "---";
                        }
                        //If true, returns the current sem to string
                        else if (student.currentSchoolYear.Equals(items.First().SchoolYearFrom)
                            && student.currentSemester.Equals(items.First().Semester))
                        {
                            return TextUtils.GetSemester(items.First().Semester, true) + " (Current)";
                        }
                        //Else, returns the name of the sem
                        else
                        {
                            return TextUtils.GetSemester(items.First().Semester, true);
                        }
                    case Device.iOS:
                        //Checks if student's current sem is initialized
                        if (string.IsNullOrEmpty(student.currentSchoolYear) || string.IsNullOrEmpty(student.currentSemester)) {
                            var sem = TextUtils.GetSemester(items.First().Semester, true);
                            return (!string.IsNullOrEmpty(sem)) ? sem : "---";
                        }
                        //If true, returns the current sem to string
                        else if (student.currentSchoolYear.Equals(items.First().SchoolYearFrom)
                            && student.currentSemester.Equals(items.First().Semester))
                        {
                            return "Current Sem";
                        }
                        //Else, returns the name of the sem
                        else
                        {
                            return TextUtils.GetSemester(items.First().Semester, true);
                        }
                }
                return null;
            }

            var grades = new ObservableCollection<GradesGrouped>();
            foreach (var courses in grouped)
            {
                var grp = new GradesGrouped()
                {
                    courseGrades = courses,
                    title = GetTitle(courses),
                    vm = this
                };
                grades.Add(grp);
            }
            return grades;
        }

        /// <summary>
        /// The end year is ignored. For example, ("2019", "2020", "1st Sem") gives "1st Sem
        /// (2019)".
        /// </summary>
        internal static string FormatSemesterLabel(string from, string to, string sem)
        {
            return sem + " (" + from + ")";
        }
    }
}
