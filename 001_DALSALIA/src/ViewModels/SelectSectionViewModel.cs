/*
 * Lets a student choose a section for one pre-registered course (the constructor that takes a
 * course) or register a whole block section (the parameterless constructor). LoadAll shows a
 * connecting notice and runs ExecuteLoadAvailableSections, which sends the request chosen by
 * secType and fills AvailableSections; in block mode it also fills AvailableBlockSections,
 * BlockSectionsId and the grouped AllBlockSections. Registration goes through HasNoConflict, which
 * collects time clashes into conflictedSections for ShowConflicts. If nothing clashes, the user
 * confirms, and the section is stored and currentCourse updated. UpdateGroupCourseView, DoWork,
 * HideOrShowCourses and UpdateGroup change display flags, then remove and reinsert items so the
 * grouped list redraws.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using DALSALIA.Models;
using DALSALIA.Services;
using DALSALIA.Utils;
using Newtonsoft.Json;
using Refit;
using System.Net.Http;

namespace DALSALIA.ViewModels
{
    #region ---SELECT SECTION VIEWMODEL
    public class SelectSectionViewModel : BaseViewModel
    {

        /// <summary>
        /// The block group expanded most recently. UpdateGroupCourseView uses it to collapse the
        /// old group when another one is tapped.
        /// </summary>
        GroupedSections<string, OpenSectionsModel> _PrevSec = null;
        bool _headerFrame;
        bool _notice;
        string _notice_text;
        string _updateInfo;

        /// <summary>
        /// Copied from the course in the regular constructor and sent with the available-sections
        /// request; the block constructor leaves it unset.
        /// </summary>
        string counter;

        StudentModel student;

        /// <summary>
        /// The course that realm.Update changes on registration. SetBlockSection reassigns it for
        /// each course just before calling UpdateCourse, so that order of calls matters.
        /// </summary>
        PreRegisteredCourseModel currentCourse;

        //Properties
        public Filter CurrentFilter { get; set; }
        /// <summary>
        /// Shared result list for conflict checks: HasNoConflict only appends to it and
        /// ShowConflicts reads it, so every caller clears it before checking.
        /// </summary>
        List<Section> conflictedSections = new List<Section>();

        /// <summary>
        /// Set by the constructor; it decides which request ExecuteLoadAvailableSections sends and
        /// which error dialogs appear.
        /// </summary>
        SectionType secType;
        public ObservableCollection<OpenSectionsModel> AvailableSections { get; set; }

        #region Constructor for regular sections
        /// <summary>
        /// Initializes a new instance of the <see cref="T:DALSALIA.ViewModels.SelectSectionViewModel"/> class.
        /// </summary>
        /// <param name="course">Course.</param>
        public SelectSectionViewModel(PreRegisteredCourseModel course)
        {
            currentCourse = course;

            // subject_id and counter are the course-specific fields of the regular
            // available-sections request.
            subject_id = currentCourse.id;
            counter = currentCourse.counter;

            student = realm.GetStudent();

            secType = SectionType.Regular;

            AvailableSections = new ObservableCollection<OpenSectionsModel>();
            LoadSections = new Command(async () => await LoadAll());
        }
        #endregion

        /// <summary>
        /// Example: tapping A when nothing is open expands A. Tapping A again toggles it through
        /// DoWork(A, true, false). Tapping B next collapses A and expands B. If no group has the
        /// key, blockSection is null, DoWork ignores it, and _PrevSec becomes null.
        /// </summary>
        public void UpdateGroupCourseView(string section)
        {
            GroupedSections<string, OpenSectionsModel> blockSection = null;
            blockSection = AllBlockSections.FirstOrDefault(c => c.Key == section);

            if (_PrevSec == blockSection)
            { DoWork(blockSection, true, false); } 
            else
            {
                if (_PrevSec != null)
                { DoWork(_PrevSec, false, false); }
                DoWork(blockSection, false, true);
            }
               
            _PrevSec = blockSection;
        }

        /// <summary>
        /// With IsSameItem true, each item's IsVisible and the group's IsExpanded are flipped.
        /// Otherwise both are set to IsVisible. ShowMore ends up true for visible items and false
        /// for hidden ones.
        /// </summary>
        private void DoWork(GroupedSections<string, OpenSectionsModel> blockSection, bool IsSameItem, bool IsVisible)
        {
            if (blockSection != null)
            {
                int _s = AllBlockSections.IndexOf(blockSection);

                // The loop walks a copy because items are removed from blockSection and reinserted
                // while it runs.
                var _list = blockSection.ToList();

                lock (_list)
                {
                    foreach (OpenSectionsModel _section in _list)
                    {
                        var _item = blockSection.First(c => c.subjectCode == _section.subjectCode);
                        int _row = blockSection.IndexOf(_item);

                        _item.IsVisible = IsSameItem ? !_item.IsVisible : IsVisible;
                        _item.ShowMore = true;

                        if (!_item.IsVisible) { _item.ShowMore = false; }

                        // Removing an item and reinserting it at the same row makes the
                        // ObservableCollection raise change events, so the row redraws with its
                        // new flags.
                        blockSection.Remove(_item);
                        blockSection.Insert(_row, _item);
                    }

                    blockSection.IsExpanded = IsSameItem ? !blockSection.IsExpanded : IsVisible;
                }

                // The same remove-and-insert at the outer level makes AllBlockSections announce
                // the changed group at its original index.
                AllBlockSections.Remove(blockSection);
                AllBlockSections.Insert(_s, blockSection);
            }
        }

        #region Block sections VM
        /// <summary>
        /// Checks run in order. First, every course in the block must already be pre-registered.
        /// Second, the block's units plus totalReg must not exceed the limit. Third, no course may
        /// clash with a stored section. Only then are the combined schedules shown for confirmation
        /// and each matching course registered. Each failed check ends with an alert, and nothing
        /// is stored.
        /// </summary>
        public async Task SetBlockSection(GroupedSections<string, OpenSectionsModel> blockSection, Page parent, double totalReg)
        {
            //Normal courses
            bool hadChecked = false;
            string checkerMessage = string.Empty;

            List<OpenSectionsModel> allCourses = blockSection.ListOfCourses;
            List<string> blockNormalCourses = new List<string>();

            var preRegcourses = realm.GetPreRegisteredCourses();
            string allSchedules = string.Empty;

            // For each course, a missing pre-registration is recorded and the course's schedule is
            // appended to allSchedules, the text of the confirmation dialog.
            foreach (OpenSectionsModel course in allCourses)
            {
                if (!(preRegcourses.Any(c => c.id == course.subjectId)))
                {
                    blockNormalCourses.Add(course.subjectId + " - " + course.subject + "\n");
                    hadChecked = true;
                }

                string CourseCode = course.SubjectCode;

                // The first schedule starts with one newline; later ones are separated by three.
                if (string.IsNullOrEmpty(allSchedules))
                {
                    allSchedules = "\n" + CourseCode + ":\n" + TextUtils.UpdateLineBreak(course.Schedule);
                }
                else
                {
                    allSchedules += "\n\n\n" + CourseCode + ":\n" + TextUtils.UpdateLineBreak(course.Schedule);
                }
            }

            if (!(hadChecked))
            {
                // The unit limit is taken from the first pre-registered course returned by realm.
                int defaultMaxUnits = preRegcourses.First().MaxUnitsAllowed;
                double blockSectionUnits = blockSection.Sum(c => c.TotalUnits);
                double preRegUnits = totalReg;

                // Example: a block of 18 units plus totalReg 6 gives 24. With MaxUnitsAllowed 21
                // the alert shows 24 against 21 and nothing is registered.
                double totalUnits = blockSectionUnits + preRegUnits;

                if (totalUnits > defaultMaxUnits)
                {
                    hadChecked = true;
                    checkerMessage = string.Empty;

                    checkerMessage = "Registering this block section will exceed the maximum units allowed.";
                    checkerMessage += "\n\nExpected Total Units: " + totalUnits;
                    checkerMessage += "\n\nMax. Allowed Units: " + defaultMaxUnits;

                    await parent.DisplayAlert("Can't Proceed!", checkerMessage, "Ok");

                } else {

                    // Cleared once, then each course's HasNoConflict call appends to it, so the
                    // list holds the clashes of all block courses together. The boolean result is
                    // not used; conflictedSections.Any() makes the decision.
                    conflictedSections.Clear();

                    foreach (OpenSectionsModel _section in allCourses)
                    {
                        HasNoConflict(TextUtils.MarkedSection(_section));
                    }

                    if (conflictedSections.Any())
                    {
                        await ShowConflicts(parent, allCourses.First(), SectionType.Block);
                    }
                    else if (await parent.DisplayAlert(blockSection.Key + "'s Schedule", allSchedules, "Register", "Cancel"))
                    {
                        //seedDb for the rest of the courses
                        foreach (PreRegisteredCourseModel course in preRegcourses)
                        {
                            currentCourse = course;

                            var courseSection = allCourses.FirstOrDefault(c => c.subjectId == course.id);
                            if (courseSection != null)
                            { await UpdateCourse(courseSection, parent, Mode.Normal, SectionType.Block); }
                        }

                        // The page is popped once, after every matching course has been stored.
                        await parent.Navigation.PopAsync();
                    }
                }

            } else
            {
                checkerMessage = string.Empty;

                // With several missing courses a heading comes before the list. With exactly one,
                // "is not pre-registered." follows that entry. Each entry already ends in a
                // newline and gets one more.
                if (blockNormalCourses.Count > 1)
                {
                    checkerMessage = "The following courses are not pre-registered: \n\n";
                }

                foreach (string pin in blockNormalCourses)
                {
                    checkerMessage += pin + "\n";
                }

                if (blockNormalCourses.Count == 1)
                {
                    checkerMessage += "is not pre-registered.";
                }

                await parent.DisplayAlert("Can't Proceed! [Course Conflict]", checkerMessage, "Ok");
            }
        }

        void CheckForBlockSections() { }

        /// <summary>
        /// Hides the or show courses.
        /// </summary>
        /// <param name="sec_code">Sec code.</param>
        internal void HideOrShowCourses(OpenSectionsModel sec_code)
        {

            if (sec_code != null)
            {
                string section = sec_code.section;

                // The lookup uses only section and subjectCode, so the stored model is changed
                // even if sec_code is a different object carrying the same values.
                OpenSectionsModel _section = AllBlockSections.Where(c => c.Key == section).FirstOrDefault().Where(c => c.subjectCode == sec_code.subjectCode).FirstOrDefault();

                _section.ShowMore = !_section.ShowMore;

                UpdateGroup(_section);
            }
        }

        /// <summary>
        /// Updates the group.
        /// </summary>
        /// <param name="sec_code">Sec code.</param>
        private void UpdateGroup(OpenSectionsModel sec_code)
        {
            string section = sec_code.section;

            GroupedSections<string, OpenSectionsModel> group = AllBlockSections.Where(c => c.Key == section).FirstOrDefault();
            var course = group.Where(c => c.subjectCode == sec_code.subjectCode).FirstOrDefault();

            // Removing and reinserting at the same index raises change events, so the row redraws
            // with its new ShowMore value.
            int index = group.IndexOf(course);

            group.Remove(course);
            group.Insert(index, course);
        }

        #region Load Sections Commands
        public ICommand LoadSections { get; set; }
        #endregion

        #region Properties
        public string subject_id { get; set; }
        public string sectionType { get; set; }
        /// <summary>
        /// Maps each block key from the server to its courses. Only block mode fills it.
        /// </summary>
        public Dictionary<string, OpenSectionsModel[]> AvailableBlockSections { get; set; }
        public ObservableCollection<string> BlockSectionsId { get; set; }
        /// <summary>
        /// Groups built from each course's own section field; every group view method reads and
        /// rewrites this collection.
        /// </summary>
        public ObservableCollection<GroupedSections<string, OpenSectionsModel>> AllBlockSections { get; set; }

        /// <summary>
        /// Each of these setters raises PropertyChanged with its own property name, so bound labels
        /// update.
        /// </summary>
        public string NoticeText
        {
            get { return _notice_text; }
            set
            {
                _notice_text = value;
                OnPropertyChanged("NoticeText");
            }
        }

        public bool HeaderFrame
        {
            get { return _headerFrame; }
            set
            {
                _headerFrame = value;
                OnPropertyChanged("HeaderFrame");
            }
        }

        public bool Notice
        {
            get { return _notice; }
            set
            {
                _notice = value;
                OnPropertyChanged("Notice");
            }
        }

        public string UpdateInfo
        {
            get { return _updateInfo; }
            set
            {
                _updateInfo = value;
                OnPropertyChanged("UpdateInfo");
            }
        }
        #endregion

        public ObservableCollection<string> BlockSections { get; set; } = new ObservableCollection<string>();
        #endregion

        #region Constructor for Block sections
        /// <summary>
        /// Initializes a new instance of the <see cref="T:DALSALIA.ViewModels.SelectSectionViewModel"/> class.
        /// </summary>
        public SelectSectionViewModel()
        {
            // subject_id, counter and currentCourse stay unset here; SetBlockSection supplies
            // currentCourse for each course.
            secType = SectionType.Block;
            student = realm.GetStudent();

            AvailableBlockSections = new Dictionary<string, OpenSectionsModel[]>();
            BlockSectionsId = new ObservableCollection<string>();
            AllBlockSections = new ObservableCollection<GroupedSections<string, OpenSectionsModel>>();
            AvailableSections = new ObservableCollection<OpenSectionsModel>();

            LoadSections = new Command<object>(async (object _listView) => { ListView listView = (ListView)_listView; await LoadAll(); });
        }
        #endregion

        #region Private Functions
        public async Task LoadAll()
        {
            // These placeholders show before the request starts. ExecuteLoadAvailableSections
            // later sets UpdateInfo to a timestamp, and on errors replaces NoticeText.
            Notice = true;
            NoticeText = "Connecting to server...";
            UpdateInfo = "•••";

            await RunSafe(ExecuteLoadAvailableSections(), false);
        }

        #region Check for Conflicts
        /// <summary>
        /// Slots are split on ';' and each slot on '-'. Every slot of the candidate is compared
        /// through TextUtils.IsTaken with every slot of every section from realm.GetSection(). Each
        /// clash appends the stored section with the slot it clashed on, so one stored section can
        /// be listed several times. Returns true only if no comparison clashed, including when
        /// there are no stored sections.
        /// </summary>
        bool HasNoConflict(Section section)
        {
            List<Section> MYSECTIONS = realm.GetSection();

            string[] marked_sections = section.MarkedSections.Split(new[] { ';' });

            var boolList = new List<bool>();

            for (int i = 0; i < marked_sections.Count(); i++)
            {
                string markedSection = marked_sections[i];

                foreach (var item in MYSECTIONS)
                {
                    string[] marked_sections_from_regs = item.MarkedSections.Split(new[] { ';' });

                    for (int j = 0; j < marked_sections_from_regs.Count(); j++)
                    {
                        string[] mark = markedSection.Split(new[] { '-' });
                        string[] mark2 = marked_sections_from_regs[j].Split(new[] { '-' });

                        boolList.Add(TextUtils.IsTaken(mark, mark2));

                        // Tests the result that was just added, so each clash is recorded as soon
                        // as it is found.
                        if (boolList.ElementAt(boolList.Count - 1))
                        {
                            conflictedSections.Add(new Section { Course = item.Course, Schedule = item.Schedule, MarkedSections = item.MarkedSections, Conflict = marked_sections_from_regs[j] });
                        }
                    }
                }
            }

            return !boolList.Contains(true);
        }

        /// <summary>
        /// Regular mode does a conflict check, a confirmation dialog and a server check with
        /// CheckSectionCode. Only if that check succeeds is the section stored, currentCourse
        /// updated and the page popped. Block mode skips all three steps, because SetBlockSection
        /// has already checked conflicts and units.
        /// </summary>
        public async Task UpdateCourse(OpenSectionsModel section, Page parent, Mode updateType = Mode.Normal, SectionType sectionType = SectionType.Regular)
        {
            // Example: subject code X1 with schedule S in a Block section gives "X1+S+Block",
            // which realm.Update receives as secondParam.
            string _param = section.SubjectCode + "+" + section.schedule + "+" + section.SectionType.ToString();
            var param = _param;

            if (sectionType.Equals(SectionType.Regular))
            {
                conflictedSections.Clear();

                if (!HasNoConflict(TextUtils.MarkedSection(section)))
                {
                    await ShowConflicts(parent, section);
                }

                else if (await parent.DisplayAlert(section.SubjectCode, "\nSchedule(s): \n\n" + section.Schedule + "\n", "Register", "Cancel"))
                {
                    // Both values pass through TextUtils.ProtectString, like every request
                    // parameter in this class.
                    var parameters = new Dictionary<string, object>()
                    {
                        {"do_action", TextUtils.ProtectString("check_section_code") },
                        {"sec_code", TextUtils.ProtectString(section.SubjectCode) },
                    };

                    var transaction = await apiManager.CheckSectionCode(parameters);

                    // A false result is shown as a full section, then the section list is reloaded
                    // from the server.
                    if (transaction)
                    {
                        // The section is stored before the course is updated and the page closed.
                        await realm.Add(TextUtils.MarkedSection(section));
                        realm.Update(currentCourse, updateType: updateType, secondParam: param);

                        await parent.Navigation.PopAsync();
                    }

                    else
                    {
                        await parent.DisplayAlert("Transaction Failed", "Section is already full!", "Reload");
                        await LoadAll();
                    }   
                }
            } else
            {
                await realm.Add(TextUtils.MarkedSection(section));
                realm.Update(currentCourse, updateType: updateType, secondParam: param);
            }
        } 

        /// <summary>
        /// Each conflict adds the course name and TextUtils.ExplodeConflict of the clashing slot.
        /// The title is singular only for exactly one conflict. Regular mode names the subject
        /// code; block mode names the section.
        /// </summary>
        async Task ShowConflicts(Page parent, OpenSectionsModel section, SectionType sectionType = SectionType.Regular)
        {
            string str = string.Empty;
            string titleMessage = string.Empty;

            foreach (Section c in conflictedSections)
            {
                str += "\n" + c.Course + "\n" + TextUtils.ExplodeConflict(c.Conflict) + "\n";
            }

            titleMessage = (conflictedSections.Count > 1) ? "Conflicts found" : "Conflict found";

            if (sectionType.Equals(SectionType.Regular))
            { await parent.DisplayAlert(titleMessage, section.SubjectCode + "'s schedule is in conflict with:\n" + str, "Ok"); }
            else
            { await parent.DisplayAlert(titleMessage, section.section + "'s schedule is in conflict with:\n" + str, "Ok"); }
        }
        #endregion
        #endregion

        #region Class Helpers
        /// <summary>
        /// Copies the given sections into Items under a Course label.
        /// </summary>
        class GroupSections : ObservableCollection<Section>
        {
            /// <summary>
            /// Gets the course.
            /// </summary>
            /// <value>The course.</value>
            public string Course { get; private set; }
            /// <summary>
            /// Gets the schedules.
            /// </summary>
            /// <value>The schedules.</value>
            public string Schedules { get; private set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="T:DALSALIA.ViewModels.SelectSectionViewModel.GroupSections"/> class.
            /// </summary>
            /// <param name="course">Course.</param>
            /// <param name="schedules">Schedules.</param>
            public GroupSections(string course, IEnumerable<Section> schedules)
            {
                Course = course;

                foreach (Section pInfo in schedules)
                { Items.Add(pInfo); }
            }
        }
        #endregion

        #region Overriden Private Functions
        /// <summary>
        /// Regular mode sends student and course fields and keeps only returned sections that are
        /// valid and not unavailable. Block mode parses the reply into key-to-courses pairs and
        /// rebuilds all the block collections. Failures are sent to Crashes and shown as dialogs,
        /// and none is rethrown.
        /// </summary>
        async Task ExecuteLoadAvailableSections()
        {
            try
            {
                switch (secType)
                {
                    case SectionType.Regular:
                        var type = new Dictionary<string, object>()
                        {
                            {"do_action", TextUtils.ProtectString("get_available_sections") },
                            {"student_number", TextUtils.ProtectString(student.id) },
                            {"enr_sy1", TextUtils.ProtectString(student.currentSchoolYear) },
                            {"enr_sem", TextUtils.ProtectString(student.currentSemester) },
                            {"program_id", TextUtils.ProtectString(student.programId) },
                            {"curr_year", TextUtils.ProtectString(student.curriculumYear) },
                            {"subject_id", TextUtils.ProtectString(subject_id) },
                            {"counter", TextUtils.ProtectString(counter) },
                        };

                        var sections = await apiManager.Action<OpenSectionsModel>(type);

                        // An empty reply leaves the sections already shown in place.
                        if (sections.Any())
                        {
                            AvailableSections.Clear();

                            foreach (var section in sections)
                            {
                                if (section.IsValidSection && !section.IsUnavailable)
                                {
                                    AvailableSections.Add(section);
                                }
                            }
                        }
                        break;

                    case SectionType.Block:
                        var param = new Dictionary<string, object>()
                                {
                                    {"do_action", TextUtils.ProtectString("get_available_block_sections") },
                                    {"program_id", TextUtils.ProtectString(student.programId) },
                                    {"curr_year", TextUtils.ProtectString(student.curriculumYear) },
                                    {"year_level", TextUtils.ProtectString(student.yearLevel) },
                                    {"enr_sem", TextUtils.ProtectString(student.currentSemester) },
                                    {"enr_sy1", TextUtils.ProtectString(student.currentSchoolYear) },
                                };

                        var result = await apiManager.GetThatBlock(param);

                        // An error inside this parse block leaves the lists unchanged and shows the
                        // same dialog as a server error.
                        try
                        {
                            var blockSections = BlockSectionModel.FromJson(result.ToString());

                            if (blockSections.Any())
                            {
                                AvailableSections.Clear();
                                AllBlockSections.Clear();
                                BlockSectionsId.Clear();

                                foreach (var item in blockSections)
                                {
                                    OpenSectionsModel[] courses = item.Value;

                                    foreach (var _section in courses)
                                    {
                                        _section.ShowMore = true;
                                        AvailableSections.Add(_section);
                                    }

                                    // The indexer overwrites an existing key instead of throwing;
                                    // this dictionary is not cleared, so keys from earlier loads
                                    // remain.
                                    AvailableBlockSections[item.Key] = courses;
                                    BlockSectionsId.Add(item.Key);
                                }

                                // The old groups were just cleared, so the last expanded group
                                // must be forgotten.
                                _PrevSec = null;

                                // Grouping uses each course's section field, not the dictionary
                                // key. LINQ keeps groups in the order their keys first appear.
                                var GroupedCourses = from item in AvailableSections
                                                     group item by item.section into itemsGrouped
                                                     select new GroupedSections<string, OpenSectionsModel>(itemsGrouped.Key, itemsGrouped);

                                foreach (var item in GroupedCourses)
                                {
                                    AllBlockSections.Add(item);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);

                            await PageDialog.AlertAsync(
                                    "Sorry for the inconvenience. We'll fix it as soon as possible.",
                                    "Something is not right",
                                    "Ok"
                                    );
                        }
                        break;
                }
            } 
            catch (ApiRequestException ex)
            {
                // A failed request shows a connection dialog and leaves that message in the
                // notice.
                Crashes.TrackError(ex);

                await PageDialog.AlertAsync(
                    "Please check your internet connection", 
                    "Can't connect to the server", 
                    "Ok"
                    );

                NoticeText = "Can't connect to the server";

            } 
            catch (JsonSerializationException ex)
            {
                // A parse error in block mode is caught by the inner try first, so this handler
                // sees JSON errors from the regular request. In block mode it only records the
                // error.
                Crashes.TrackError(ex);

                if (secType.Equals(SectionType.Regular))
                {
                    await PageDialog.AlertAsync(
                            "There is no available section for this course yet.",
                            "No available sections",
                            "Ok"
                            );

                    NoticeText = "There is no available section for this course yet.";
                }

            } 
            catch (ApiException ex)
            {
                Crashes.TrackError(ex);

                await PageDialog.AlertAsync(
                        "Sorry for the inconvenience. We'll fix it as soon as possible.",
                        "Something is not right",
                        "Ok"
                        );

                NoticeText = "Something is not right.\nSorry for the inconvenience. We'll fix it as soon as possible.";
            }
            finally
            {
                // The timestamp updates on success and after every caught error alike.
                UpdateInfo = TextUtils.GetTimestamp();
            }
        }
        #endregion
    }
    #endregion
}
