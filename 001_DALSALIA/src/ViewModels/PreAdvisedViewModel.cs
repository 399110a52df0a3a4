/*
 * Drives a page that loads a student's pre-advised courses from the server, keeps them in the
 * local Realm store and in PreAdvisedCourses, tallies their units and submits the chosen ones as
 * pre-registered courses. UpdateUI runs ExecuteLoadPreAdvisedCourses, which filters the server
 * list, writes it to Realm and then rebuilds the collection and unit totals through
 * GetPreAdvisedCourses before the visibility flags are set. Selection changes reach Realm through
 * UpdateSelectedCourses and the unit label through UpdateTotalUnits, while GetSelectedCourses
 * reads the selection back from Realm. PreRegisterCommand checks co-requisites against that stored
 * selection, then ExecutePreRegisterCourses posts it, refreshes the stored pre-registered courses
 * and may move on to the section page after ResetAsync. The student read in the constructor
 * supplies the identifiers sent with every request.
 */
using DALSALIA.Models;
using DALSALIA.Utils;
using DALSALIA.Views;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Realms;
using Refit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public class PreAdvisedViewModel : BaseViewModel
    {
        /// <summary>
        /// Running unit total behind TotalUnits; GetPreAdvisedCourses zeroes it, and every other
        /// change goes through UpdateTotalUnits.
        /// </summary>
        private double _totalUnitsInt;
        /// <summary>
        /// Unit total captured at the end of GetPreAdvisedCourses, so AllSelected can tell whether
        /// the total has moved since the list was loaded.
        /// </summary>
        private double _defaultTotalUnits;
        /// <summary>
        /// Holds the assigned limit already raised by buffer, not the raw value from the course.
        /// </summary>
        private double _totalAllowedUnits;
        private string _totalUnits;
        private string _updatedPreAdvised;
        private string _notice_text;
        public bool loaded = false;       
        /// <summary>
        /// Read once in the constructor; its id, username, school year and semester go into every
        /// request and stamp every stored course.
        /// </summary>
        StudentModel student;

        private bool _headerFrame;
        private bool _notice;
        private bool _updateInfo;
        /// <summary>
        /// Kept for the LoadPreAdvisedCourses command, which has no parameter of its own to receive
        /// the list.
        /// </summary>
        private ListView listView;
        public ObservableCollection<PreAdvisedModel> PreAdvisedCourses { get; set; }

        public bool IsNotGraduated { get; set; }

        private bool _noneSelected;
        public bool IsIndeterminate;
        /// <summary>
        /// Cleared while ExecutePreRegisterCourses is handling a submission and set again once the
        /// server reply has a non-empty first element.
        /// </summary>
        public bool reset = true;
        /// <summary>
        /// Added to every value assigned to TotalAllowedUnits.
        /// </summary>
        int buffer = 9;

        public double TotalAllowedUnits
        {
            get { return _totalAllowedUnits; }
            set
            {
                // Assigning 24 stores 33; because the getter returns the raised value, reading it
                // and assigning it back would add 9 again.
                _totalAllowedUnits = value + buffer;
                OnPropertyChanged("TotalAllowedUnits");
            }
        }

        public string NoticeText
        {
            get { return _notice_text; }
            set
            {
                _notice_text = value;
                OnPropertyChanged("NoticeText");
            }
        }

        public string TotalUnits
        {
            get { return _totalUnits; }
            set
            {
                _totalUnits = value;
                OnPropertyChanged("TotalUnits");
            }
        }

        #region Commands
        public Command LoadPreAdvisedCourses { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// UpdateUI turns these three flags on and off together after each load to switch between
        /// the course header and the notice.
        /// </summary>
        public bool HeaderFrame { get => _headerFrame; set { _headerFrame = value; OnPropertyChanged("HeaderFrame"); } }
        public bool Notice { get => _notice; set { _notice = value; OnPropertyChanged("Notice"); } }
        public bool UpdateInfo { get => _updateInfo; set { _updateInfo = value; OnPropertyChanged("UpdateInfo"); } }
        /// <summary>
        /// Built once in the constructor from the student's current school year and semester, with
        /// the semester upper-cased.
        /// </summary>
        public string SySem { get; set; }

        /// <summary>
        /// The notice stays visible while loading; if the load leaves any course, the list scrolls
        /// to the first one and the header replaces the notice, otherwise the notice stays with
        /// whatever NoticeText the load set.
        /// </summary>
        public async Task UpdateUI(ListView listview, bool initial = false)
        {
            Notice = true;
            NoticeText = "Connecting to server...";
            await RunSafe(ExecuteLoadPreAdvisedCourses(initial));
            if (PreAdvisedCourses.Any())
            {
                listview.ScrollTo(PreAdvisedCourses.First(), ScrollToPosition.Start, true);
                HeaderFrame = true;
                UpdateInfo = true;
                Notice = false;
            }
            else
            {
                HeaderFrame = false;
                Notice = true;
                UpdateInfo = false;
            }
        }

        #endregion

        /// <summary>
        /// Everything that needs the student, including IsNotGraduated and SySem, is taken from
        /// Realm here, so the student must already be stored before this view model is built.
        /// </summary>
        public PreAdvisedViewModel(ListView _listView)
        {
            this.listView = _listView;
            student = realm.GetStudent();
            IsNotGraduated = !student.IsGraduated;
            PreAdvisedCourses = new ObservableCollection<PreAdvisedModel>();
            SySem = $"{TextUtils.GetSchoolYear(student.currentSchoolYear, true)} {TextUtils.GetSemester(student.currentSemester, true).ToUpper()}";

            // Calls UpdateUI with initial left false, so a reload with stored selections first
            // asks the user to confirm.
            LoadPreAdvisedCourses = new Command(async () =>
            {
                await UpdateUI(listView);
            });

            // The command parameter is cast to Page and later used for navigation, so it must be
            // the page that hosts this view model.
            PreRegisterCommand = new Command<object>(async (parent) =>
            {
                var action = true;
                Page _parentPage = (Page)parent;
                // The selection comes from Realm, not from PreAdvisedCourses, so it reflects what
                // UpdateSelectedCourses has stored.
                List<PreAdvisedModel> courses = GetSelectedCourses();
                List<PreAdvisedModel> coreqss = new List<PreAdvisedModel>();

                if (courses.Any())
                {
                    foreach (var course in courses)
                    {
                        var _requisites = course.Requisites;
                        if (!string.IsNullOrEmpty(_requisites))
                        {
                            var parsed_requisite = TextUtils.GetRequisites(_requisites, course.Remarks);
                            // The loop is entered only when the key exactly "C" is present, even
                            // though the filter inside also accepts other keys starting with "C".
                            if (parsed_requisite.ContainsKey("C"))
                            {
                                // Only the co-requisites ("C", "C2", ...) are compared to the
                                // selected course ids; a prerequisite was taken before.
                                foreach (var requisite in parsed_requisite.Where(r => r.Key.StartsWith("C")).Select(r => r.Value))
                                {
                                    // A course is listed once, at its first co-requisite that is
                                    // not among the selected ids; with only course A selected and
                                    // A needing B, A is listed and its remaining co-requisites are
                                    // skipped.
                                    if (!courses.Any(c => c.id == requisite) && !coreqss.Contains(course))
                                    {
                                        coreqss.Add(course);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Submission goes ahead only when every selected course has all its
                    // co-requisites selected too.
                    if (!coreqss.Any())
                    {
                        // The overwrite warning appears only when pre-registered courses are
                        // already stored locally; otherwise action stays true and the save runs
                        // without asking.
                        if (realm.GetPreRegisteredCourses().Any())
                        {
                            action = await PageDialog.ConfirmAsync("You have existing pre-registered courses. Saving will overwrite these courses and you may be required to undergo the validation process again.", "Overwrite existing pre-registered courses?", "Save", "Cancel");
                        }

                        if (action)
                        {
                            await RunSafe(ExecutePreRegisterCourses(_parentPage), true, "Submitting...");
                        }
                    }
                    else
                    {
                        // Each listed id is preceded by a newline, so courses A and B give
                        // "\nA\nB" under the alert text.
                        string _courses = string.Empty;

                        foreach (PreAdvisedModel pam in coreqss)
                        {
                            _courses = _courses + "\n" + pam.id;
                        }

                        await PageDialog.AlertAsync($"In order to proceed, please also register the co-requisites of the following courses:\n{_courses}", "Check your data", "OK");
                    }
                }
                else
                {
                    await PageDialog.AlertAsync("Please select at least one (1) course to pre-register.", "No course selected", "OK");
                }
            });

            LoadPreRegisteredCourses = new Command(async () =>
            {
                await ExecuteLoadPreRegisteredCourses();
            });
        }

        public ICommand PreRegisterCommand { get; set; }
        public ICommand LoadPreRegisteredCourses { get; set; }

        /// <summary>
        /// True right after a load; with 18 units loaded, deselecting a 3-unit course leaves 15,
        /// which no longer matches, so it turns false.
        /// </summary>
        public bool AllSelected
        {
            get { return _totalUnitsInt == _defaultTotalUnits; }
        }

        public bool NoneSelected { get => _noneSelected; set { _noneSelected = value; OnPropertyChanged("NoneSelected"); } }

        public string UpdatedInfo
        {
            get
            {
                return _updatedPreAdvised;
            }
            set
            {
                _updatedPreAdvised = value;
                OnPropertyChanged("UpdatedInfo");
            }
        }

        /// <summary>
        /// Uses the collection's type name as the key, the same key ExecuteLoadPreAdvisedCourses
        /// passes to TextUtils.SetLatestUpdate just before calling this.
        /// </summary>
        private void UpdatedCoursesInfo()
        {
            UpdatedInfo = TextUtils.GetUpdateInfo(PreAdvisedCourses.GetType().ToString(), UpdatedInfo);
        }

        #region Get Stuff from Realm Database
        public List<PreAdvisedModel> GetSelectedCourses()
        {
            // Callers get the stored state, so a selection only counts here after it has been
            // written through realm.Update.
            return realm.GetPreAdvisedCourses(true);
        }

        /// <summary>
        /// Normal changes one course and throws from First when no course with that id belongs to
        /// the student; Batch hands realm.Update a null course; SmartUpdate updates each course
        /// whose IsSelected differs from the requested value.
        /// </summary>
        public void UpdateSelectedCourses(string id, bool selected, Mode updateType = Mode.Normal, bool reset = false)
        {
            switch (updateType)
            {
                case Mode.Normal:
                    PreAdvisedModel course = PreAdvisedCourses.First(c => c.id == id && c.studentID == student.id);
                    realm.Update(course, selected, Mode.Normal);
                    break;
                case Mode.Batch:
                    realm.Update(null, selected, updateType);
                    break;
                case Mode.SmartUpdate:
                    // !c.IsSelected == selected picks the courses that are in the opposite state,
                    // so selected = true picks the unselected ones.
                    var courses = PreAdvisedCourses.Where(c => c.studentID == student.id && !c.IsSelected == selected);
                    foreach (PreAdvisedModel course_ in courses)
                    {
                        realm.Update(course_, selected, Mode.Normal);
                    }
                    break;
            }

        }

        /// <summary>
        /// With reset the total is set to _unitsToAdd, which is 0 by default; otherwise it is
        /// raised or lowered by it, so 12 plus 3 shows as "15.0".
        /// </summary>
        public void UpdateTotalUnits(bool reset = false, bool add = true, int _unitsToAdd = 0)
        {
            if (!reset)
            {
                if (add) // add
                {
                    _totalUnitsInt += _unitsToAdd;
                }
                else // subtract
                {
                    _totalUnitsInt -= _unitsToAdd;
                }
            }
            else
            {
                _totalUnitsInt = _unitsToAdd;
            }

            // Becomes true when at least one stored selected course has IsSelected set, and is
            // recomputed on every call.
            NoneSelected = GetSelectedCourses().Any(c => c.IsSelected);
            TotalUnits = $"{_totalUnitsInt.ToString("0.0")}";
        }
        #endregion

        #region Execute Load and Pre-Register Advised Courses
        /// <summary>
        /// Rebuilds the collection from Realm; only credited, selectable courses count toward the
        /// total, and each unit value is cast to int, so 3.5 adds 3.
        /// </summary>
        void GetPreAdvisedCourses()
        {
            PreAdvisedCourses.Clear();
            _totalUnitsInt = 0;

            foreach (PreAdvisedModel cs in realm.GetPreAdvisedCourses())
            {
                if (cs.IsCredited && cs.AllowSelection)
                {
                    UpdateTotalUnits(false, true, (int)cs.TotalUnits);
                }

                // Assigned for every course, so the last course's limit, plus buffer, is the one
                // kept; with no courses the previous limit stays.
                TotalAllowedUnits = cs.TotalAllowedUnits;

                PreAdvisedCourses.Add(cs);
            }

            _defaultTotalUnits = _totalUnitsInt;
        }

        /// <summary>
        /// Sends the stored selection as one string of "id|counter{}" entries, so courses A
        /// (counter 2) and B (counter 1) give "A|2{}B|1{}".
        /// </summary>
        async Task ExecutePreRegisterCourses(Page parent)
        {
            StringBuilder course_list = new StringBuilder();

            if (GetSelectedCourses().Any())
            {
                reset = false;

                foreach (PreAdvisedModel pam in GetSelectedCourses())
                {
                    course_list.Append(pam.id);
                    course_list.Append("|").Append(pam.counter).Append("{}");
                }

                var parameters = new Dictionary<string, object>
                {
                    { "do_action", ("save_pre_registered_course").ProtectString() },
                    { "student_number", student.id.ProtectString() },
                    { "user_id", student.username.ProtectString() },
                    { "sy1", student.currentSchoolYear.ProtectString() },
                    { "sem", student.currentSemester.ProtectString() },
                    { "prereg_courses", course_list.ToString().ProtectString() },
                    { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
                };

                var response = await apiManager.Action<object>(parameters);

                // The reply is read as a list whose first item is a bool success flag and whose
                // second is the message shown to the user.
                var _response = (response as List<object>);

                if (_response.First().ToString().Any())
                {
                    // The stored pre-registered courses are refreshed before either dialog,
                    // whether the save succeeded or not.
                    await ExecuteLoadPreRegisteredCourses();
                    string title = (bool)_response[0] ? "Submitted" : "Transaction Failed";

                    if ((bool)_response[0])
                    {
                        var proceed = await PageDialog.ConfirmAsync($"{_response[1].ToString().UpperCaseFirst()}", "Proceed to section selection?", "Proceed", "Cancel");

                        if (proceed)
                        {
                            // The section page is pushed before this page is removed, so the new
                            // page is on the stack and the back history no longer leads here.
                            await parent.Navigation.PushAsync(new PreRegisteredCourses());
                            // Clears the pre-advised state only after the user chose to proceed; a
                            // cancelled dialog keeps the selection.
                            await ResetAsync();
                            parent.Navigation.RemovePage(parent);
                        }
                    }
                    else
                    {
                        await PageDialog.AlertAsync($"{_response[1].ToString().UpperCaseFirst()}", title, "OK");
                    }

                    reset = true;
                }
                else
                {
                    PageDialog.Toast("Server Error");
                }
            }
            else
            {
                await PageDialog.AlertAsync("Please select at least one (1) course to pre-register.", "No course selected", "OK");
            }
        }

        /// <summary>
        /// Keeps only valid entries, stamps each with the student's id and writes them to Realm; an
        /// empty reply leaves the store as it was, and any exception is sent to Crashes.TrackError
        /// without reaching the caller.
        /// </summary>
        async Task ExecuteLoadPreRegisteredCourses()
        {
            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "do_action", ("get_pre_registered_courses").ProtectString() },
                    { "student_number", student.id.ProtectString() },
                    { "user_id", student.username.ProtectString() },
                    { "enr_sy1", student.currentSchoolYear.ProtectString() },
                    { "enr_sem", student.currentSemester.ProtectString() },
                    { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
                };

                IEnumerable<PreRegisteredCourseModel> courses = await apiManager.Action<PreRegisteredCourseModel>(parameters);

                if (courses.Any())
                {

                    List<PreRegisteredCourseModel> prcList = new List<PreRegisteredCourseModel>();

                    foreach (PreRegisteredCourseModel prc in courses)
                    {
                        if (prc.IsValidEntry)
                        {
                            prc.studentID = student.id;
                            prcList.Add(prc);
                        }
                    }

                    await realm.Add(prcList, true);
                }
            }
            catch (Exception _error)
            {
                Crashes.TrackError(_error);
            }
        }

        /// <summary>
        /// Drops the first stored pre-advised course through realm.Drop, then empties the
        /// collection and resets the total to 0, which shows as "0.0".
        /// </summary>
        public async Task ResetAsync()
        {
            if (realm.GetPreAdvisedCourses().Any())
            {
                await realm.Drop(realm.GetPreAdvisedCourses().First());
            }

            PreAdvisedCourses.Clear();
            UpdateTotalUnits(true, true);
        }

        /// <summary>
        /// Graduates get a message and no request; otherwise a non-initial reload with stored
        /// selections needs confirmation, and a cancel returns before the request and the finally
        /// block.
        /// </summary>
        public async Task ExecuteLoadPreAdvisedCourses(bool Initial = false)
        {
            object holder = default;
            var proceed = true;

            if (IsNotGraduated)
            {
                if (GetSelectedCourses().Any() && !Initial)
                {
                    proceed = await PageDialog.ConfirmAsync("Reloading will undo your current selection(s)", "Reload courses?", "Reload", "Cancel");
                }

                if (proceed)
                {

                    try
                    {
                        int errortype = 0;

                        try
                        {
                            var parameters = new Dictionary<string, object>
                            {
                                { "do_action", ("get_pre_advised_courses").ProtectString() },
                                { "student_number", student.id.ProtectString() },
                                { "user_id", student.username.ProtectString() },
                                { "enr_sy1", student.currentSchoolYear.ProtectString() },
                                { "enr_sem", student.currentSemester.ProtectString() },
                                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
                            };

                            IEnumerable<PreAdvisedModel> courses = await apiManager.Action<PreAdvisedModel>(parameters);

                            if (courses.Any())
                            {
                                List<PreAdvisedModel> validated_courses = new List<PreAdvisedModel>();

                                foreach (PreAdvisedModel pam in courses)
                                {
                                    // Null, invalid and violating entries are left out, and every
                                    // selectable course starts selected, so a fresh load selects
                                    // all it can.
                                    if (pam != null && pam.IsValidEntry && !pam.HasViolations)
                                    {
                                        pam.studentID = student.id;

                                        if (pam.AllowSelection)
                                        {
                                            pam.IsSelected = true;
                                        }

                                        validated_courses.Add(pam);
                                    }
                                }

                                // The courses are written before GetPreAdvisedCourses runs because
                                // that method reads the collection and totals back from Realm.
                                await realm.Add(validated_courses, true);

                                GetPreAdvisedCourses();
                                ToastConfig toast = new ToastConfig($" Data has been updated")
                                {
                                    Duration = System.TimeSpan.FromSeconds(2)
                                };
                                PageDialog.Toast(toast);
                            }
                            else
                            {
                                NoticeText = "No pre-advised courses";
                            }
                        }
                        catch (ApiRequestException exception)
                        {
                            holder = exception;
                            errortype = 1;
                        }
                        catch (JsonSerializationException exception)
                        {
                            holder = exception;
                            errortype = 2;
                        }
                        catch (ApiException exception)
                        {
                            holder = exception;
                            errortype = 3;
                        }

                        // Each caught type is reported and mapped to its own alert and notice;
                        // errortype stays 0 on success, and any other exception type leaves the
                        // method after the finally block runs.
                        switch (errortype)
                        {
                            case 1:
                                Crashes.TrackError((ApiRequestException)holder);
                                await PageDialog.AlertAsync("Please check your internet connection", "Can't connect to the server", "Ok");
                                NoticeText = "Can't connect to the server";
                                break;
                            case 2:
                                Crashes.TrackError((JsonSerializationException)holder);
                                await PageDialog.AlertAsync("Schedule for Pre-Registration is not on-going.", "Pre-Registration is not on-going.", "Ok");
                                NoticeText = "Schedule for Pre-Registration is not on-going.";
                                break;
                            case 3:
                                Crashes.TrackError((ApiException)holder);
                                await PageDialog.AlertAsync("Sorry for the inconvenience. We'll fix it as soon as possible.", "Something is not right", "Ok");
                                NoticeText = "Something is not right.\nSorry for the inconvenience. We'll fix it as soon as possible.";
                                break;
                        }
                    }
                    finally
                    {
                        // Runs after success, a handled error or an unhandled exception, so
                        // UpdatedInfo is refreshed on every attempted load.
                        await TextUtils.SetLatestUpdate(PreAdvisedCourses.GetType().ToString());
                        UpdatedCoursesInfo();
                    }
                }
            }
            else
            {
                await PageDialog.AlertAsync("Caps off to you Graduate! Well done!", "Congratulations!", "Yay!");
                NoticeText = NoticeText = "No pre-advised courses for graduate students";
            }
        }
        #endregion
    }

    /// <summary>
    /// Plain data holder for a course id, a button label, a section and the section before it, all
    /// as strings.
    /// </summary>
    public class History
    {
        public string course_id { get; set; }
        public string button_text { get; set; }
        public string section { get; set; }
        public string prevSection { get; set; }
    }
}
