/*
 * Runs a student's pre-registered courses screen. It fetches the courses from the server through
 * apiManager and stores the valid rows and their marked sections in the local realm. It then
 * rebuilds the bound PreRegisteredCourses collection and the unit labels from that store in
 * UpdateList. OriginalList records each course's section at load time: HasUnsavedChanges compares
 * against it, and saving falls back to its prevSection values. Deleting schedules changes realm
 * first, so UpdateList and HasUnsavedChanges must run afterwards to refresh the screen. When no
 * balance or liability blocks the student, or after a submitted save, the assessed fees are
 * fetched and split by indicator into fee lines, payment options and installment amounts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using DALSALIA.Models;
using DALSALIA.Utils;
using DALSALIA.Views;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Realms;
using Refit;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public class PreRegisteredCoursesViewModel : BaseViewModel
    {
        /// <summary>
        /// Read from realm in the constructor; its id, username, school year and semester are sent
        /// with every server request made here.
        /// </summary>
        StudentModel student;
        string _maxUnits,
             _totalRegisteredUnits,
             _issues, _balance;

        bool _headerFrame,
            _notice,
            _updateInfo,
            _showBalance,
            _showIssues,
             _showConcern,
            _hasBlockSection,
            _hasRegBlockSection;


        string
            _totalUnits,
            _totalPreAdvisedUnits,
            _updatedPreAdvised,
            _notice_text,
            _toAdd,
            _blockSectionBtnText;

        bool _isSaveVisible;

        /// <summary>
        /// Page used for the "Can't Save" alert and for navigation; when the student has no courses
        /// and chooses to pre-register, it is removed from the navigation stack after
        /// PreAdvisedCourses is pushed.
        /// </summary>
        Page Parent;

        /// <summary>
        /// Raw rows from the get_assessed_amount request; GetAssessedAmount partitions them by
        /// their Indicator value.
        /// </summary>
        public List<AssessedAmountModel> AssessedAmounts;

        string
            _totalAssessedAmount;

        string
            _fullPayMode,
            _installmentPayMode,
            _downpayment,
            _prelimAmount,
            _midtermAmount,
            _finalsAmount;

        bool hasAssessedAmount;

        /// <summary>
        /// One History per valid course from the last server load, with section and prevSection
        /// both set to the loaded section code. It is cleared and refilled only in
        /// ExecuteLoadPreRegisteredCourses, so it keeps the server state while the user edits
        /// sections locally.
        /// </summary>
        public List<History> OriginalList = new List<History>();


        /// <summary>
        /// Rebuilt from realm by UpdateList, ordered by course id; LoadUI clears it when a balance
        /// or liability blocks the student, but the realm copy stays.
        /// </summary>
        public ObservableCollection<PreRegisteredCourseModel> PreRegisteredCourses { get; set; }

        /// <summary>
        /// Replaced with a new collection, not cleared, each time GetAssessedAmount runs; it holds
        /// only the indicator "A" fee rows with alternating row colors.
        /// </summary>
        public ObservableCollection<AssessedAmountModel> AllFees { get; set; } = new ObservableCollection<AssessedAmountModel>();

        /// <summary>
        /// Set once in the constructor; when false, ExecuteLoadPreRegisteredCourses shows a
        /// congratulation and makes no request.
        /// </summary>
        public bool IsNotGraduated { get; set; }

        public ICommand LoadPreRegisteredCourses { get; set; }
        /// <summary>
        /// The command parameter must be an Action array with at least two entries: index 0 runs
        /// after the user chooses to view fees, and index 1 is kept in UpdateToolbar.
        /// </summary>
        public ICommand SaveSections { get; set; }

        /// <summary>
        /// Captured from the save command parameter before the confirmation dialog; it is invoked
        /// after a submitted save when any course has a section.
        /// </summary>
        Action UpdateToolbar;

        public bool HasBlockSections
        {
            get => _hasBlockSection;
            set
            {
                _hasBlockSection = value;
                OnPropertyChanged(nameof(HasBlockSections));
            }
        }

        public string BlockSectionBtnTxt
        {
            get => _blockSectionBtnText;
            set
            {
                _blockSectionBtnText = value;
                OnPropertyChanged(nameof(BlockSectionBtnTxt));
            }
        }

        public string Balance
        {
            get => _balance;
            set
            {
                _balance = value;
                OnPropertyChanged(nameof(Balance));
            }
        }

        public string Issues
        {
            get => _issues;
            set
            {
                _issues = value;
                OnPropertyChanged(nameof(Issues));
            }
        }


        public bool ShowIssues
        {
            get => _showIssues;
            set
            {
                _showIssues = value;
                OnPropertyChanged(nameof(ShowIssues));
            }
        }
        public bool ShowConcern
        {
            get => _showConcern;
            set
            {
                _showConcern = value;
                OnPropertyChanged(nameof(ShowConcern));
            }
        }

        public bool ShowBalance
        {
            get => _showBalance;
            set
            {
                _showBalance = value;
                OnPropertyChanged(nameof(ShowBalance));
            }
        }

        public string NoticeText
        {
            get => _notice_text;
            set
            {
                _notice_text = value;
                OnPropertyChanged(nameof(NoticeText));
            }
        }

        public string TotalPreAdvisedUnits
        {
            get => _totalPreAdvisedUnits;
            set
            {
                _totalPreAdvisedUnits = value;
                OnPropertyChanged(nameof(TotalPreAdvisedUnits));
            }
        }

        public double OutstandingBalance { get; set; }

        public bool HeaderFrame
        {
            get { return _headerFrame; }
            set
            {
                _headerFrame = value;
                OnPropertyChanged(nameof(HeaderFrame));
            }
        }

        public bool Notice
        {
            get => _notice;
            set
            {
                _notice = value;
                OnPropertyChanged(nameof(Notice));
            }
        }

        public bool UpdateInfo
        {
            get => _updateInfo;
            set
            {
                _updateInfo = value;
                OnPropertyChanged(nameof(UpdateInfo));
            }
        }

        /// <summary>
        /// Built once in the constructor from the student's school year and upper-cased semester
        /// text, joined by a space.
        /// </summary>
        public string SySem { get; set; }
        public string MaxUnits
        {
            get => _maxUnits;
            set
            {
                _maxUnits = value;
                OnPropertyChanged(nameof(MaxUnits));
            }
        }

        public string TotalRegUnits
        {
            get => _totalRegisteredUnits;
            set
            {
                _totalRegisteredUnits = value;
                OnPropertyChanged(nameof(TotalRegUnits));
            }
        }

        /// <summary>
        /// Read-only display form of the unit count to add; UpdateToAdd sets it.
        /// </summary>
        public string ToAdd
        {
            get
            {
                // Null or empty is returned unchanged, so nothing is shown; a value such as "3.0"
                // is shown as "(+3.0)".
                if (string.IsNullOrEmpty(_toAdd))
                {
                    return _toAdd;
                }

                return $"(+{_toAdd})";
            }
            set
            {
                _toAdd = value;
                OnPropertyChanged(nameof(ToAdd));
            }
        }

        public bool IsSaveVisible
        {
            get { return _isSaveVisible; }
            set
            {
                _isSaveVisible = value;
                OnPropertyChanged(nameof(IsSaveVisible));
            }
        }

        /// <summary>
        /// Sets up the commands and initial labels only; no server request happens until
        /// LoadPreRegisteredCourses or LoadUI runs.
        /// </summary>
        public PreRegisteredCoursesViewModel(Page _parent)
        {
            Parent = _parent;
            student = realm.GetStudent();
            SySem = TextUtils.GetSchoolYear(student.currentSchoolYear, true) + " " + TextUtils.GetSemester(student.currentSemester, true).ToUpper();
            // Drops every stored Section record; ExecuteLoadPreRegisteredCourses drops them again
            // before each load.
            realm.DropAll(typeof(Section));

            IsNotGraduated = !student.IsGraduated;
            PreRegisteredCourses = new ObservableCollection<PreRegisteredCourseModel>();
            LoadPreRegisteredCourses = new Command(async () => await LoadUI());
            // Runs the fee request through RunSafe; nothing is fetched until the command is
            // executed.
            ExecuteGetAssessedAmount = new Command(async () => await RunSafe(ExecuteLoadAssessedAmount()));

            SaveSections = new Command(async (_tasks) =>
            {
                // A parameter that is not an Action array makes tasks null, and the next line then
                // throws.
                var tasks = (_tasks as Action[]);
                UpdateToolbar = tasks[1];
                // UpdateToolbar is already stored when the user cancels here, but nothing is sent
                // to the server.
                if (await PageDialog.ConfirmAsync("Saving this transaction will update the schedule of your pre-registered courses.", "Save Transaction", "Save"))
                {
                    await RunSafe(ExecuteSaveRegisteredSection(tasks[0]), true, "Saving...");
                }
            });

            // Starts with the notice visible and every unit label at "0.0" until a load replaces
            // them.
            Notice = true;
            NoticeText = "Connecting to server...";
            UpdateMaxUnits(0);
            UpdateTotalReg(0);
            UpdateTotalPreAdvised(0);
        }

        /// <summary>
        /// Enrolled students only get the "YOU ARE ALREADY ENROLLED" notice. Otherwise the courses
        /// are loaded, and the first row's balance and Liabilities decide what happens next. A
        /// balance above zero or any liability text hides the list and shows the concern panel
        /// instead. With neither, the header is shown and the fees are loaded.
        /// </summary>
        public async Task LoadUI(ListView listView = null)
        {
            Notice = true;
            NoticeText = "Connecting to server...";
            if (!student.enrolled)
            {
                await RunSafe(ExecuteLoadPreRegisteredCourses());

                if (PreRegisteredCourses.Any())
                {
                    UpdateInfo = true;
                    // Parsed from the first row and rounded to two places, so a balance of "0.004"
                    // becomes 0.00 and does not count as owing; double.Parse throws on null or
                    // non-numeric text.
                    double outStandingBalance = Math.Round(double.Parse(PreRegisteredCourses.First().balance), 2);
                    var liability = PreRegisteredCourses.First().Liabilities;
                    if (!string.IsNullOrEmpty(PreRegisteredCourses.First().Liabilities) || outStandingBalance > 0)
                    {
                        Notice = false;
                        ShowConcern = true;
                        HeaderFrame = false;
                        // Only the bound collection is emptied; the courses stored in realm are
                        // kept.
                        PreRegisteredCourses.Clear();

                        if (outStandingBalance > 0)
                        {
                            ShowBalance = true;
                            // The "0,0.00" format groups thousands, so 1234.5 is shown as "PHP.
                            // 1,234.50".
                            Balance = $"PHP. {(outStandingBalance.ToString("0,0.00"))}";
                        }

                        if (!string.IsNullOrEmpty(liability))
                        {
                            ShowIssues = true;
                            Issues = liability;
                        }

                        NoticeText = NoticeText.ToUpper();
                    }
                    else
                    {
                        Notice = false;
                        HeaderFrame = true;

                        // Fees are fetched only on this path, where the student has no balance and
                        // no liability.
                        await RunSafe(ExecuteLoadAssessedAmount());
                    }
                }
                else
                {
                    // No valid courses: the notice stays visible with whatever text the load left,
                    // such as the no-course or connection message.
                    HeaderFrame = false;
                    Notice = true;
                    UpdateInfo = false;
                }
            }
            else
            {
                NoticeText = "YOU ARE ALREADY ENROLLED";
            }
        }

        /// <summary>
        /// Formats whole units with one decimal place, so 21 is shown as "21.0"; the two methods
        /// below do the same.
        /// </summary>
        public void UpdateMaxUnits(int max)
        {
            MaxUnits = max.ToString("0.0");
        }

        public void UpdateTotalReg(int total)
        {
            TotalRegUnits = total.ToString("0.0");
        }

        public void UpdateTotalPreAdvised(int total)
        {
            TotalPreAdvisedUnits = (total).ToString("0.0");
        }

        /// <summary>
        /// Zero leaves ToAdd as it was; it is not cleared.
        /// </summary>
        public void UpdateToAdd(int value)
        {
            if (value != 0)
            {
                ToAdd = value.ToString("0.0");
            }
        }


        /// <summary>
        /// Returns true when the user picks "Discard" and false on "Cancel"; it changes no state
        /// itself.
        /// </summary>
        public async Task<bool> OnBackButtonPressed(Page parentView)
        {
            var title = "Discard changes?";
            var positiveActionText = "Discard";
            var negativeActionText = "Cancel";
            var message = $"You have unsaved changes. Going back will discard the changes you made in this transaction.";

            return await parentView.DisplayAlert(title, message, positiveActionText, negativeActionText);

        }


        /// <summary>
        /// A terminal course that is not part of the block and still has a section stops the block
        /// delete, and the dialog lists each such course. Otherwise the user confirms one delete
        /// for every block course that has a section. At least one such block course is expected,
        /// because the nested method calls First on them.
        /// </summary>
        public async Task HandlBlockSectionDeleteAction(Page parent)
        {
            // Both queries are deferred, so each use re-reads PreRegisteredCourses as it is at
            // that moment.
            var terminalCourses = PreRegisteredCourses.Where(c => c.IsTerminal && !c.IsBlock);
            var blockCourses = PreRegisteredCourses.Where(c => c.HasSection && c.IsBlock);

            if (terminalCourses.Any())
            {
                var courses = string.Empty;
                var unproceiableCourses = terminalCourses.Where(c => c.HasSection);
                if (unproceiableCourses.Any())
                {
                    foreach (var course in unproceiableCourses)
                    {
                        // Builds one "id description" line per blocking course for the alert text.
                        courses += $"{course.id} {course.description}\n";
                    }
                }

                if (unproceiableCourses.Any())
                {
                    await parent.DisplayAlert("Can't Proceed", $"In order to proceed, delete the schedule of the following terminal courses: \n{courses}", "Ok");
                }
                else
                {
                    await _BlockSectionDeleteProceed();
                }
            }
            else
            {
                await _BlockSectionDeleteProceed();
            }

            async Task _BlockSectionDeleteProceed()
            {

                string affectedCourses = string.Empty;
                // The dialog titles use the block name derived from the first block course's
                // section code.
                var section = TextUtils.GetBlockSection(blockCourses.First().sectionCode);
                // The courses are copied into a list before any delete, so the delete loop does
                // not enumerate the deferred blockCourses query while DeleteSchedule updates those
                // courses.
                var ToremoveList = new List<PreRegisteredCourseModel>();
                foreach (var course in blockCourses)
                {
                    ToremoveList.Add(course);
                    affectedCourses += $"\n\n{course.id}-{course.description}";
                }

                var confirm = await parent.DisplayAlert($"Delete {section}'s Schedule?", $"Affected courses:{affectedCourses}", "Delete", "Cancel");

                if (confirm)
                {
                    foreach (var course in ToremoveList)
                    {
                        // No page is passed here; only Regular courses ask for their own
                        // confirmation, and this single dialog covers the block.
                        await DeleteSchedule(course);
                    }

                    var message = $"Schedule for: {affectedCourses} deleted.\n\nYou can now select a new schedule.";
                    await parent.DisplayAlert($"{section}'s Schedule Deleted", message, "OK");
                    // Rebuilds the list from realm, then recomputes whether the edits differ from
                    // OriginalList.
                    UpdateList();
                    IsSaveVisible = HasUnsavedChanges();
                }
            }
        }

        /// <summary>
        /// Removes a course's chosen section locally. The cached Section is dropped and the course
        /// is updated in realm. Only Regular courses confirm, refresh the list and report the
        /// result, and these use the parent page. Nothing is sent to the server until the user
        /// saves.
        /// </summary>
        public async Task DeleteSchedule(PreRegisteredCourseModel course, Page parent = null)
        {
            // Concatenates to "++None": two empty parts and SectionType.None, separated by "+".
            var _param = string.Empty + "+" + string.Empty + "+" + SectionType.None.ToString();
            bool regular = course.SectionType.Equals(SectionType.Regular);
            bool confirm = true;
            if (regular)
            {
                confirm = await parent.DisplayAlert("Delete Schedule?", $"{course.Course_id}'s schedule:\n\n{course.Schedule}", "Delete", "Cancel");
            }

            if (confirm)
            {
                // The cached Section is dropped only when realm has one for this code.
                var activeSection = realm.GetSection(course.sectionCode);
                if (activeSection != null)
                {
                    await realm.Drop(activeSection);
                }

                realm.Update(course, false, Mode.Normal, _param);
                if (regular)
                {
                    UpdateList();
                    IsSaveVisible = HasUnsavedChanges();
                    await parent.DisplayAlert("Schedule Deleted", $"Schedule for {course.id} deleted.\nYou can now select a new schedule.", "OK");
                }
            }
        }

        /// <summary>
        /// Saving runs in two phases. First, every course that has a section code is checked with
        /// the server, one awaited request at a time. If any check fails, the full or closed codes
        /// are listed and nothing is saved. Otherwise one string is built and sent, and the courses
        /// are reloaded. On success the user is offered the fee view.
        /// </summary>
        async Task ExecuteSaveRegisteredSection(Action task)
        {
            var _preRegCourses = PreRegisteredCourses;
            StringBuilder toSave = new StringBuilder();

            var invalidCourses = new List<PreRegisteredCourseModel>();
            foreach (var course in _preRegCourses)
            {
                if (!string.IsNullOrEmpty(course.sectionCode))
                {
                    var parameters = new Dictionary<string, object>()
                {
                    {"do_action", TextUtils.ProtectString("check_section_code")},
                    {"sec_code", TextUtils.ProtectString(course.sectionCode)},
                };

                    // Each course with a section code costs one CheckSectionCode request; courses
                    // without a code are not checked.
                    if (!await apiManager.CheckSectionCode(parameters))
                    {
                        invalidCourses.Add(course);
                    }
                }
            }

            if (!invalidCourses.Any())
            {
                foreach (var course in _preRegCourses)
                {
                    var _action = course.Action;
                    // Action "A" sends the course's current section code.
                    if (_action.Equals("A"))
                    {
                        toSave.Append(course.sectionCode);
                    }
                    else
                    {
                        // Other actions send the section recorded when the courses were loaded;
                        // First throws if this course id is missing from OriginalList.
                        var _prevSection = OriginalList.First(c => c.course_id == course.id).prevSection;
                        if (!string.IsNullOrEmpty(_prevSection))
                        {
                            toSave.Append(_prevSection);
                        }
                        else
                        {
                            // When no section was recorded, "NONE" is sent and the action becomes
                            // "A".
                            _action = "A";
                            toSave.Append("NONE");
                        }
                    }
                    // Each course adds "section|id|counter|action;", for example "S1|C1|2|A;" for
                    // section S1, course C1, counter 2 and action A.
                    toSave.Append("|").Append(course.id).Append("|").Append(course.counter).Append("|").Append(_action).Append(";");
                }

                var _param = new Dictionary<string, object>
                {
                    {"do_action", TextUtils.ProtectString("save_registered_sections")},

                    { "student_number", TextUtils.ProtectString(student.id)},
                    { "sy1", TextUtils.ProtectString(student.currentSchoolYear)},
                    { "sem", TextUtils.ProtectString(student.currentSemester)},
                    { "reg_seccode", TextUtils.ProtectString(toSave.ToString())},
                    { "is_beta", TextUtils.ProtectString(Constants.Endpoint.isBeta)}
                };

                // The response is read as a list whose element 0 is a boolean success flag and
                // element 1 is the message to show.
                var data = await apiManager.Action<object>(_param) as List<object>;

                // Only checks that the first element has string text; element 0 is then cast to
                // bool, and true gives the "Submitted" title.
                if (data.First().ToString().Any())
                {
                    var title = ((bool)data[0]) ? "Submitted" : "Transaction Failed";

                    // justSaved skips the unsaved-changes prompt, and the reload refreshes
                    // OriginalList to the saved state.
                    await ExecuteLoadPreRegisteredCourses(true);
                    var message = "This pre-enrollment is valid only if it tallies with the official posting of Course Schedule. \n\nThis pre-enrollment does not entitle the student a reserved slot and the registered courses shall be considered enrolled only if PAYMENT IS MADE on time.";
                    IsBusy = false;
                    // The server message is shown under the success or failure title.
                    await PageDialog.AlertAsync(data[1].ToString().UpperCaseFirst(wholeString: false), title);
                    if (title.Equals("Submitted"))
                    {
                        if (PreRegisteredCourses.Any(c => c.HasSection))
                        {
                            // The toolbar callback runs before the payment prompt, and only when a
                            // saved course has a section.
                            UpdateToolbar();
                            if (await PageDialog.ConfirmAsync(message, "Payment", "View Fees", "Later"))
                            {
                                // Fees are fetched before tasks[0] runs, so that action sees the
                                // new fee values.
                                await ExecuteLoadAssessedAmount();
                                task();
                            }
                        }
                    }
                }
                else
                {
                    // An empty first element only shows a toast; no reload or alert follows.
                    PageDialog.Toast("Server Error");
                }
            }
            else
            {
                // Lists each rejected section code on its own line after a leading blank line.
                var msg = "\n";
                foreach (var course in invalidCourses)
                {
                    msg += $"\n{course.sectionCode}";
                }

                await Parent.DisplayAlert("Can't Save", $"The following sections are already full/closed: {msg}", "Ok");
            }
        }

        /// <summary>
        /// Returns true at the first course whose current section code differs from the one in
        /// OriginalList. For example, "S1" recorded and "" now gives true. It returns false when
        /// realm holds no courses or nothing differs. It also returns false on any exception, for
        /// example when SingleOrDefault finds two History rows with the same course id.
        /// </summary>
        public bool HasUnsavedChanges()
        {
            var _courses = realm.GetPreRegisteredCourses();
            try
            {
                if (_courses != null && _courses.Any())
                {
                    foreach (var course in PreRegisteredCourses)
                    {
                        var currentCourse = OriginalList.SingleOrDefault(c => c.course_id == course.id);
                        // The static Equals treats two nulls as equal but null and "" as
                        // different; courses with no History row are never counted as changed.
                        if (currentCourse != null && !Equals(currentCourse.section, course.sectionCode))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Clears the list and refills it from realm, ordered by id. Every course's TotalUnits goes
        /// into the pre-advised total. Only credited courses that have a section go into the
        /// registered total. For example, a credited 3-unit course with a section and a 3-unit
        /// course without one give "3.0" registered and "6.0" pre-advised. When realm is empty, the
        /// list is cleared but the labels and button text keep their old values.
        /// </summary>
        public void UpdateList(bool toAdd = false)
        {
            PreRegisteredCourses.Clear();
            var _courses = realm.GetPreRegisteredCourses().OrderBy(c => c.id);
            var mUnits = 0;
            var tUnits = 0;
            if (_courses.Any())
            {

                foreach (var course in _courses)
                {
                    tUnits += course.TotalUnits;

                    if (course.HasSection && course.IsCredited)
                    {
                        mUnits += course.TotalUnits;
                    }

                    PreRegisteredCourses.Add(course);

                }

                // The button text switches to delete mode when any listed course is part of a
                // block.
                if (PreRegisteredCourses.Any(c => c.IsBlock))
                {
                    BlockSectionBtnTxt = "Delete Block Section";
                }
                else
                {
                    BlockSectionBtnTxt = "Available Block Sections";
                }

                // The maximum is read from the first course in id order.
                UpdateMaxUnits(_courses.First().MaxUnitsAllowed);

                UpdateTotalReg(mUnits);

                UpdateTotalPreAdvised(tUnits);
            }
        }

        /// <summary>
        /// Fetches the courses from the server and replaces the realm store and OriginalList with
        /// them. When unsaved edits exist and this is not the reload after a save, the user must
        /// confirm first. Invalid entries are skipped. For each course that has a section and no
        /// balance, its section is looked up and stored marked in realm. Errors are reported by
        /// type, and the save button is always hidden afterwards.
        /// </summary>
        async Task ExecuteLoadPreRegisteredCourses(bool justSaved = false)
        {
            bool proceed = true;
            ShowConcern = false;

            if (IsNotGraduated)
            {
                if (HasUnsavedChanges() && !justSaved)
                {
                    proceed = await PageDialog.ConfirmAsync("You have unsaved changes. Reloading will discard the changes you made in this transaction.", "Reload courses?", "Reload");
                }

                if (proceed)
                {
                    try
                    {
                        // Stored Section records are dropped before the request and again once
                        // data arrives.
                        realm.DropAll(typeof(Section));
                        var _param = new Dictionary<string, object>
                    {
                        {"do_action", TextUtils.ProtectString("get_pre_registered_courses")},

                        { "student_number", TextUtils.ProtectString(student.id)},
                        { "user_id", TextUtils.ProtectString(student.username)},
                        { "enr_sy1", TextUtils.ProtectString(student.currentSchoolYear)},
                        { "enr_sem", TextUtils.ProtectString(student.currentSemester)},
                        { "is_beta", TextUtils.ProtectString(Constants.Endpoint.isBeta)}
                    };

                        var data = await apiManager.Action<PreRegisteredCourseModel>(_param);
                        if (data.Any())
                        {
                            NoticeText = "Retrieving data...";

                            // The concern flag comes from the first row's balance rounded to two
                            // places.
                            ShowConcern = Math.Round(double.Parse(data.First().balance), 2) > 0;

                            realm.DropAll(typeof(Section));
                            var withStudent = new List<PreRegisteredCourseModel>();
                            OriginalList.Clear();

                            SelectSectionViewModel sectionVM;

                            foreach (var course in data)
                            {

                                // Rows that are not IsValidEntry are neither stored nor recorded
                                // in OriginalList.
                                if (course.IsValidEntry)
                                {
                                    course.studentID = student.id;
                                    withStudent.Add(course);
                                    // section and prevSection both start as the loaded code;
                                    // HasUnsavedChanges and the save string build on these values.
                                    OriginalList.Add(new History { course_id = course.id, button_text = course.ButtonText, section = course.sectionCode, prevSection = course.sectionCode });

                                    // Courses with a section and no balance load their section
                                    // list, the block sections or the course's own, and store the
                                    // matching section marked in realm. Each such course makes one
                                    // LoadAll call, awaited in turn.
                                    if (course.HasSection && Math.Round(double.Parse(course.balance), 2) <= 0)
                                    {
                                        sectionVM = course.IsBlock ? new SelectSectionViewModel() : new SelectSectionViewModel(course);
                                        {
                                            await sectionVM.LoadAll();
                                            if (sectionVM.AvailableSections.Any())
                                            {
                                                var availableSection = sectionVM.AvailableSections.FirstOrDefault(c => c.SubjectCode == course.sectionCode);
                                                if (availableSection != null)
                                                {
                                                    await realm.Add(TextUtils.MarkedSection(availableSection), false, true);

                                                    foreach (var section in realm.GetSection(course.sectionCode).MarkedSections.Split(';'))
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // All valid courses are written to realm before UpdateList reads them
                            // back.
                            await realm.Add(withStudent, true);
                            // Block sections are looked up only when no balance concern was found.
                            if (!ShowConcern)
                            {
                                sectionVM = new SelectSectionViewModel();
                                await sectionVM.LoadAll();
                                HasBlockSections = sectionVM.BlockSectionsId.Any();
                            }
                            UpdateList();

                            var uDtoast = new ToastConfig(" Data has been updated") { Duration = TimeSpan.FromSeconds(2) };
                            PageDialog.Toast(uDtoast);
                        }
                        else
                        {
                            // No courses: the user may go straight to PreAdvisedCourses, and this
                            // page then leaves the navigation stack.
                            if (await PageDialog.ConfirmAsync("You have no pre-registered course yet.", "Do you want to Pre-Register?", "Pre-Register"))
                            {
                                await Parent.Navigation.PushAsync(new PreAdvisedCourses());
                                Parent.Navigation.RemovePage(Parent);
                            }

                            NoticeText = "You have no pre-registered course yet.";
                        }
                    }
                    catch (ApiRequestException httpException)
                    {
                        // Request failures are logged to App Center and shown as a connection
                        // problem.
                        Crashes.TrackError(httpException);
                        await PageDialog.AlertAsync("Please check your internet connection", "Can't connect to the server", "Ok");
                        NoticeText = "Can't connect to the server";
                    }
                    catch (JsonSerializationException jsonEx)
                    {
                        // A response that cannot be deserialized is reported as enrollment not
                        // being open.
                        Crashes.TrackError(jsonEx);
                        await PageDialog.AlertAsync("Enrollment is not on-going.", "Can't Proceed!", "Ok");
                        NoticeText = "Enrollment is not on-going.";
                    }
                    catch (ApiException ex)
                    {
                        // Other API errors are logged and shown as a generic error.
                        Crashes.TrackError(ex);
                        await PageDialog.AlertAsync("Sorry for the inconvenience. We'll fix it as soon as possible.", "Something is not right", "Ok");
                        NoticeText = $"Something is not right.\nSorry for the inconvenience. We'll fix it as soon as possible.";
                    }
                    finally
                    {
                        // Runs on success and on every caught failure, so the save button stays
                        // hidden until new edits make it visible.
                        IsSaveVisible = false;
                    }
                }
            }
            else
            {
                // Graduates get only this message; no request is made and OriginalList is not
                // touched.
                await PageDialog.AlertAsync("Caps off to you Graduate! Well done!", "Congratulations!", "Yay!");
                NoticeText = NoticeText = "No pre-registered courses for graduate students";
            }
        }

        /// <summary>
        /// Rows with indicator "B"; element 0 is used as the full-payment amount and element 1 as
        /// the installment amount.
        /// </summary>
        public ObservableCollection<AssessedAmountModel> PaymentOptions { get; set; }
        /// <summary>
        /// Rows with indicator "C"; elements 0 to 3 are read as downpayment, prelim, midterm and
        /// finals.
        /// </summary>
        public ObservableCollection<AssessedAmountModel> InstallmentBreakdown { get; set; }

        public bool IsAmountAvailable
        {
            get { return hasAssessedAmount; }
            set
            {
                hasAssessedAmount = value;
                OnPropertyChanged(nameof(IsAmountAvailable));
            }
        }

        public string TotalAssessedAmount
        {
            get => _totalAssessedAmount;
            set
            {
                _totalAssessedAmount = value;
                OnPropertyChanged(nameof(TotalAssessedAmount));
            }
        }

        public string FullPaymentOrCashAmount
        {
            get => _fullPayMode;
            set
            {
                _fullPayMode = value;
                OnPropertyChanged(nameof(FullPaymentOrCashAmount));
            }
        }

        public string InstallmentAmount
        {
            get => _installmentPayMode;
            set
            {
                _installmentPayMode = value;
                OnPropertyChanged(nameof(InstallmentAmount));
            }
        }

        public string DownpaymentAmount
        {
            get => _downpayment;
            set
            {
                _downpayment = value;
                OnPropertyChanged(nameof(DownpaymentAmount));
            }
        }

        public string PrelimAmount
        {
            get => _prelimAmount;
            set
            {
                _prelimAmount = value;
                OnPropertyChanged(nameof(PrelimAmount));
            }
        }

        public string MidtermAmount
        {
            get => _midtermAmount;
            set
            {
                _midtermAmount = value;
                OnPropertyChanged(nameof(MidtermAmount));
            }
        }

        public string FinalsAmount
        {
            get => _finalsAmount;
            set
            {
                _finalsAmount = value;
                OnPropertyChanged(nameof(FinalsAmount));
            }
        }

        public ICommand ExecuteGetAssessedAmount { get; set; }

        /// <summary>
        /// Splits AssessedAmounts by Indicator: "A" for the fee lines, "B" for payment options and
        /// "C" for installments. At least two "B" rows and four "C" rows must exist, or the
        /// indexers below throw ArgumentOutOfRangeException.
        /// </summary>
        void GetAssessedAmount()
        {
            var data = new ObservableCollection<AssessedAmountModel>(AssessedAmounts.Where(f => f.Indicator == "A"));
            PaymentOptions = new ObservableCollection<AssessedAmountModel>(AssessedAmounts.Where(f => f.Indicator == "B"));
            InstallmentBreakdown = new ObservableCollection<AssessedAmountModel>(AssessedAmounts.Where(f => f.Indicator == "C"));

            Color color1 = Color.FromHex("#E6E4E1");
            Color color2 = Color.FromHex("#FFFFFF");
            // Starting from white makes the first fee row grey, so rows alternate #E6E4E1,
            // #FFFFFF, #E6E4E1 and so on.
            Color previousColor = color2;
            AllFees = new ObservableCollection<AssessedAmountModel>();
            foreach (AssessedAmountModel item in data)
            {
                item.RowColor = previousColor.Equals(color2) ? color1 : color2;
                previousColor = item.RowColor;

                AllFees.Add(item);
            }

            IsAmountAvailable = AllFees.Any();
            // Sums amountd over the "A" rows only; 1500.5 and 250 give "1,750.50".
            TotalAssessedAmount = (AllFees.Sum(fee => fee.amountd)).ToString("0,0.00");
            FullPaymentOrCashAmount = PaymentOptions[0].Amount;
            InstallmentAmount = PaymentOptions[1].Amount;
            DownpaymentAmount = InstallmentBreakdown[0].Amount;
            PrelimAmount = InstallmentBreakdown[1].Amount;
            MidtermAmount = InstallmentBreakdown[2].Amount;
            FinalsAmount = InstallmentBreakdown[3].Amount;

        }

        /// <summary>
        /// Fetches the assessed amounts for the student's current school year and semester. An
        /// empty result leaves all fee properties as they were.
        /// </summary>
        async Task ExecuteLoadAssessedAmount()
        {
            var parameters = new Dictionary<string, object>
            {
                {"do_action", TextUtils.ProtectString("get_assessed_amount")},

                { "student_number", TextUtils.ProtectString(student.id)},
                { "user_id", TextUtils.ProtectString(student.username)},
                { "sy1", TextUtils.ProtectString(student.currentSchoolYear)},
                { "sem", TextUtils.ProtectString(student.currentSemester)}
            };

            AssessedAmounts = await apiManager.GetAssessedAmount(parameters);

            if (AssessedAmounts.Any())
            {
                GetAssessedAmount();
            }
        }
    }
}
