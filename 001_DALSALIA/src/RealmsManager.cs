/*
 * Wraps one local Realm database for the signed-in student, adding, updating, reading and deleting
 * its records. GetStudent reads the stored "student_number" pair, sets currentUserId and
 * currentUserName, and reopens _realm. Most readers and Drop then filter on those two fields, so
 * GetStudent must run before them. Several readers also keep only records whose LastUpdated
 * matches a timestamp saved in Preferences. Add can clear a type's existing rows through Drop
 * before writing, and SmartDrop removes rows whose stamp no longer matches.
 */
using System;
using System.Collections.Generic;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using Microsoft.AppCenter.Crashes;
using Realms;
using Acr.UserDialogs;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DALSALIA
{
    public class RealmsManager
    {
        /// <summary>
        /// Shared Realm instance. GetRealmInstance and both Add overloads replace it with a fresh
        /// instance, so a caller should not hold on to an earlier value.
        /// </summary>
        public Realm _realm;
        /// <summary>
        /// Filled by GetStudent from the second part of the stored "student_number" value. Drop,
        /// GetAllIssues, GetStudentBalance and the pre-advised and pre-registered readers filter on
        /// it.
        /// </summary>
        private string currentUserId;
        /// <summary>
        /// Filled by GetStudent from the first part of the stored "student_number" value. It is
        /// compared with the username of related Student records.
        /// </summary>
        private string currentUserName;
        private IUserDialogs userDialogs;
        private StudentModel currentStudent;

        /// <summary>
        /// Used to open every instance. The schema version must match the model classes in use, and
        /// because ShouldDeleteIfMigrationNeeded is false the stored file is kept rather than
        /// deleted when the schema differs.
        /// </summary>
        public RealmConfiguration config;

        public RealmsManager()
        {
            userDialogs = UserDialogs.Instance;
            config = new RealmConfiguration
            {
                SchemaVersion = 33,
                ShouldDeleteIfMigrationNeeded = false
            };

            // Create an instance of the database and migrate data
            GetRealmInstance();
        }

        /// <summary>
        /// Opens a Realm from config and stores it in _realm, replacing any earlier instance held
        /// by the field.
        /// </summary>
        public void GetRealmInstance()
        {
            _realm = Realm.GetInstance(config);
        }

        /// <summary>
        /// Writes one object. With forceDrop, it first deletes the stored records of the item's
        /// type through Drop. When update is true, an object whose primary key already exists is
        /// overwritten instead of duplicated.
        /// </summary>
        public async Task Add(RealmObject item, bool update = true, bool forceDrop = false)
        {
            // Reopens the database with the current instance's configuration before writing.
            _realm = Realm.GetInstance(_realm.Config);
            if (forceDrop)
            {
                // Drop filters on currentUserId and currentUserName, which GetStudent sets.
                GetStudent();
                await Drop(item);
            }

            // Both branches add the item in a synchronous write transaction with the caller's
            // update flag.
            if (GetStudent() == null || forceDrop)
            {
                _realm.Write(() =>
                {
                    _realm.Add(item, update);
                });
            }
            else
            {
                _realm.Write(() =>
                {
                    _realm.Add(item, update);
                });
            }
        }
        /// <summary>
        /// Writes many objects. With forceDrop, the type of the first item decides which records
        /// Drop clears, so an empty sequence makes First throw.
        /// </summary>
        public async Task Add(IEnumerable<RealmObject> items, bool forceDrop = false)
        {
            _realm = Realm.GetInstance(_realm.Config);
            if (forceDrop)
            {
                GetStudent();
                await Drop(items.First());
            }
            // When there is no current student, or after a forced drop, the items are inserted in
            // a background write with update false. Adding an item whose primary key is already
            // stored then makes the write throw.
            if (GetStudent() == null || forceDrop)
            {
                await _realm.WriteAsync(tempReal =>
                {
                    foreach (RealmObject item in items)
                    {
                        tempReal.Add(item, false);
                    }
                });
            }

            else
            {
                // Otherwise each item is upserted (update true) inside one synchronous
                // transaction.
                _realm.Write(() =>
                {
                    int counter = 0;
                    foreach (RealmObject item in items)
                    {
                        _realm.Add(item, true);
                        counter++;
                    }
                });
            }
        }


        /// <summary>
        /// Changes fields of a managed object inside one write transaction, committed at the end.
        /// In Normal mode the runtime type of realm picks which field changes: IsSelected for
        /// PreAdvisedModel, ExternalID for SchoolCalendarModel, and section data for
        /// PreRegisteredCourseModel. Other types are left unchanged, though the transaction still
        /// commits.
        /// </summary>
        public void Update(
            RealmObject realm,
            bool firstParam = false,
            Mode updateType = Mode.Normal,
            string secondParam = null)
        {
            using (var transaction = _realm.BeginWrite())
            {
                if (updateType == Mode.Batch)
                {
                    // Batch mode ignores the passed object and sets IsSelected on every pre-advised
                    // course of the current student at once.
                    var temp = GetPreAdvisedCourses(false);
                    foreach (var resource in temp)
                    {
                        resource.IsSelected = firstParam;
                    }
                } else if (updateType == Mode.Normal) {
                    // Exact type equality is used, so a subclass of these models matches none of
                    // the branches.
                    if (realm.GetType().Equals(typeof(PreAdvisedModel)))
                    {
                        ((PreAdvisedModel)realm).IsSelected = firstParam;
                    }
                    else if (realm.GetType().Equals(typeof(SchoolCalendarModel)))
                    {
                        ((SchoolCalendarModel)realm).ExternalID = secondParam;
                    }
                    else if (realm.GetType().Equals(typeof(PreRegisteredCourseModel)))
                    {
                        //The value of secondParam after the split is <sectionCode>+<schedule>+<Section Type>
                        string[] tagsx = secondParam.Split('+');
                        string sectionSelected = tagsx[0];
                        string scheduleSelected = tagsx[1];
                        SectionType type;
                        // If the third part does not name a SectionType member, TryParse leaves
                        // type at the enum's default value and the update continues.
                        Enum.TryParse(tagsx[2], out type);
                        PreRegisteredCourseModel temp = ((PreRegisteredCourseModel)realm);

                        // The first edit of a course records its current sectionCode as
                        // InitialSection. Later edits compare against that value and not against
                        // the latest selection.
                        if (!temp.InitSecSet)
                        {
                            temp.InitialSection = temp.sectionCode;
                            temp.InitSecSet = true;
                        }

                        var origSec = temp.InitialSection;
                        // Example: initial section "S1". Choosing "S2" sets WaitingForUpload to
                        // true, and choosing "S1" again sets it back to false.
                        if (sectionSelected.Equals(origSec))
                        {
                            temp.WaitingForUpload = false;
                        }
                        else
                        {
                            //This is sent out to web server if the current value of section doesn't match the initial value
                            temp.WaitingForUpload = true;
                        }
                        temp.schedule = scheduleSelected;
                        temp.sectionCode = sectionSelected;
                        temp.SectionType = type;
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Finds the StudentModel of the signed-in user. The realmInstance argument is not read;
        /// the method reopens _realm itself. Any failure, such as a missing key or a value with
        /// fewer than two ';' parts, is reported to Crashes and gives null.
        /// </summary>
        public StudentModel GetStudent(Realm realmInstance = null)
        {
            try
            {
                GetRealmInstance();
                string[] tags;
                // Preferences is read first. The older Application.Current.Properties value is
                // used only when Preferences lacks the key, and it is then copied into Preferences
                // so the next call takes the first branch.
                if (Preferences.ContainsKey("student_number"))
                {
                    tags = Preferences.Get("student_number", "").Split(';');
                } else
                {
                    tags = Application.Current.Properties["student_number"].ToString().Split(';');
                    Preferences.Set("student_number", tags[0]+";"+tags[1]);
                    Preferences.Set("user_id", tags[0]);
                }
                // The stored format is "<username>;<id>". For "abc;42", currentUserName becomes
                // "abc" and currentUserId becomes "42".
                currentUserId = tags[1];
                currentUserName = tags[0];

                // A student matches only when both id and username agree. If no record matches,
                // FirstOrDefault gives null.
                StudentModel student = _realm.All<StudentModel>().Where(
                    o => o.id == currentUserId && o.username == currentUserName
                    ).FirstOrDefault();

                return student;

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns grade details linked to the current student, narrowed to one section when
        /// sectionCode is non-empty. Returns null if the query throws.
        /// </summary>
        public List<CourseGradeDetailModel> GetGradeDetails(string sectionCode = null)
        {
            var student = GetStudent();
            try
            {
                if (!string.IsNullOrEmpty(sectionCode))
                {
                    return _realm.All<CourseGradeDetailModel>().Where(g => g.Student == student && g.sectionCode == sectionCode).ToList();
                }
                return _realm.All<CourseGradeDetailModel>().Where(g => g.Student == student).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the schedules of the current student that carry the "ScheduleLastUpdate" stamp.
        /// If that preference is missing, the comparison is against null and nothing matches. On an
        /// exception, for example a null student, the error is tracked and the list built so far is
        /// returned.
        /// </summary>
        public List<CourseSchedule> GetCourseSchedules()
        {
            var student = GetStudent();
            var toReturn = new List<CourseSchedule>();
            try
            {
                // Every schedule is loaded and then filtered in memory on the related Student's id
                // and username.
                List<CourseSchedule> tempReturn = _realm.All<CourseSchedule>().ToList();
                if( tempReturn.Any()) {
                    foreach( var u in tempReturn){
                        if(
                            u.Student.id.Equals(student.id) && u.Student.username.Equals(student.username) 
                            && u.LastUpdated.Equals(Preferences.Get("ScheduleLastUpdate", (string)null))
                         ) {
                            toReturn.Add(u);
                        }
                    }
                }
                return toReturn;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return toReturn;
            }
        }


        /// <summary>
        /// Returns the first Section whose Course equals sec_code. When there is no match, First
        /// throws, and the catch turns that into null.
        /// </summary>
        public Section GetSection(string sec_code)
        {
            var student = GetStudent();

            try
            {
                var courses = _realm.All<Section>().Where(c => c.Course == sec_code).ToList();

                return courses.First();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns every stored Section without filtering by student, or null on error.
        /// </summary>
        public List<Section> GetSection()
        {
            var student = GetStudent();

            try
            {
                var courses = _realm.All<Section>().ToList();

                return courses;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns calendar entries stamped with the "CalendarLastUpdate" preference, sorted by
        /// StartDate from earliest. Entries with an empty LastUpdated are skipped. Any error gives
        /// an empty list, not null.
        /// </summary>
        public List<SchoolCalendarModel> GetCalendarActivities()
        {
            var student = GetStudent();

            try
            {
                var toReturn = new List<SchoolCalendarModel>();
                var activities = _realm.All<SchoolCalendarModel>().ToList();
                var tempDate = Preferences.Get("CalendarLastUpdate", "");
                if (activities != null && activities.Any())
                {
                    foreach (var act in activities)
                    {
                        if(!string.IsNullOrEmpty( act.LastUpdated ) && act.LastUpdated.Equals(tempDate))
                            toReturn.Add(act);
                    }
                }
                return toReturn.OrderBy(c => c.StartDate).ToList();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return new List<SchoolCalendarModel>();
            }
        }

        /// <summary>
        /// Returns the first calendar entry whose name equals activity. With no match, First throws
        /// and the method returns null.
        /// </summary>
        public SchoolCalendarModel GetCalendarActivity(string activity)
        {
            var student = GetStudent();

            try
            {
                var courses = _realm.All<SchoolCalendarModel>().Where(c => c.name == activity).ToList();

                return courses.First();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns issues whose Student matches the id and username that GetStudent has just set.
        /// Returns null on error.
        /// </summary>
        public List<IssueModel> GetAllIssues(string studentId)
        {
            var student = GetStudent();

            try
            {

                var returnItems = _realm.All<IssueModel>().Where(i => i.Student.id == currentUserId && i.Student.username == currentUserName);

                return returnItems.ToList();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns grade summaries of the current student, narrowed to one school year and semester
        /// only when both are non-empty. There is no try block here, so an exception such as a null
        /// student reaches the caller.
        /// </summary>
        public List<GradesSummaryModel> GetGradeSummary(string sy1 = null, string sem = null)
        {
            var student = GetStudent();

            var toReturn = new List<GradesSummaryModel>();
            if (!string.IsNullOrEmpty(sy1) && !string.IsNullOrEmpty(sem))
            {
                List<GradesSummaryModel> tempReturn = _realm.All<GradesSummaryModel>().Where(
                    c => c.Sy1 == sy1 && c.Sem == sem
                ).ToList();
                if (tempReturn.Any())
                {
                    foreach (var u in tempReturn)
                    {
                        if (
                            u.Student.id.Equals(student.id) && u.Student.username.Equals(student.username)
                            )
                        {
                            toReturn.Add(u);
                        }
                    }
                }
            }
            else
            {
                List<GradesSummaryModel> tempReturn = _realm.All<GradesSummaryModel>().ToList();
                if (tempReturn.Any())
                {
                    foreach (var u in tempReturn)
                    {
                        if (u.Student.id.Equals(student.id) && u.Student.username.Equals(student.username))
                        {
                            toReturn.Add(u);
                        }
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Returns course grades of the current student, narrowed by syFrom and sem only when
        /// schoolYear and semester are both non-empty. The key argument is not read. On an
        /// exception, the error is tracked and whatever was collected so far is returned.
        /// </summary>
        public List<CourseGradesModel> GetCourseGrades(string schoolYear = null, string semester = null, string key = null)
        {

            var student = GetStudent();

            var toReturn = new List<CourseGradesModel>();

            try
            {
                if (!string.IsNullOrEmpty(schoolYear) && !string.IsNullOrEmpty(semester))
                {

                    List<CourseGradesModel> tempReturn = _realm.All<CourseGradesModel>().Where(
                        c => c.syFrom == schoolYear && c.sem == semester
                    ).ToList();
                    if (tempReturn.Any())
                    {
                        foreach (var u in tempReturn)
                        {
                            if (
                                u.Student.id.Equals(student.id) && u.Student.username.Equals(student.username)
                                )
                            {
                                toReturn.Add(u);
                            }
                        }
                    }
                }
                else
                {
                    List<CourseGradesModel> tempReturn = _realm.All<CourseGradesModel>().ToList();
                    int counter = 0;
                    if (tempReturn.Any())
                    {
                        foreach (var u in tempReturn)
                        {
                            if (u.Student.id.Equals(student.id) && u.Student.username.Equals(student.username))
                            {
                                counter++;
                                toReturn.Add(u);
                            }
                        }
                    }
                }
                return toReturn;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return toReturn;
            }
        }

        /// <summary>
        /// Returns balance records of the current user that carry the "BalanceLastUpdate" stamp.
        /// Returns null on error, unlike the schedule and calendar readers, which return lists.
        /// </summary>
        public List<StudentBalanceModel> GetStudentBalance()
        {
            var student = GetStudent();

            try
            {
                var lastUpdate = Preferences.Get("BalanceLastUpdate", "");
                var toReturn = new List<StudentBalanceModel>();

                var temp = _realm.All<StudentBalanceModel>().ToList();
                foreach (var item in temp)
                {
                    if (item.Student.id.Equals(currentUserId) && item.Student.username.Equals(currentUserName) && item.LastUpdated.Equals(lastUpdate))
                    {
                        toReturn.Add(item);
                    }
                }
                return toReturn;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns every open section regardless of student, or null on error.
        /// </summary>
        public List<OpenSectionsModel> GetOpenSections()
        {
            var student = GetStudent();

            try
            {
                return _realm.All<OpenSectionsModel>().ToList();

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns the current user's pre-advised courses ordered by id. When getSelected is true,
        /// only those with IsSelected set are returned. Update's Batch mode uses the unselected
        /// form to reach all of them.
        /// </summary>
        public List<PreAdvisedModel> GetPreAdvisedCourses(bool getSelected = false)
        {
            var student = GetStudent();

            try
            {
                if (!getSelected)
                {
                    return _realm.All<PreAdvisedModel>()
                        .Where(c => c.studentID == currentUserId)
                        .OrderBy(c => c.id)
                        .ToList();
                }
                else
                {
                    return _realm.All<PreAdvisedModel>()
                        .Where(c => c.studentID == currentUserId && c.IsSelected)
                        .OrderBy(c => c.id)
                        .ToList();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        /// <summary>
        /// Returns the pre-registered courses whose studentID equals currentUserId, or null on
        /// error.
        /// </summary>
        public List<PreRegisteredCourseModel> GetPreRegisteredCourses()
        {
            var student = GetStudent();

            try
            {
                return _realm.All<PreRegisteredCourseModel>()
                    .Where(c => c.studentID == currentUserId)
                    .ToList();

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return null;
            }
        }

        //Use this method to drop all records of the given type
        public void DropAll(Type type)
        {
            // Only Section and CourseGradesModel are handled. These are cleared for all students
            // in one transaction, and any other type is ignored.
            if (type.Equals(typeof(Section)))
            {
                var courses = _realm.All<Section>();
                if (courses.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(courses);
                    });
                }
            }
            else if (type.Equals(typeof(CourseGradesModel)))
            {
                var courses = _realm.All<CourseGradesModel>();
                if (courses.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(courses);
                    });
                }
            }
        }

        //Use this method to drop based on lastUpdated from server.
        public void SmartDrop<T>(string latestUpdate)
        {
            // Keeps only records stamped with latestUpdate, removing every other record of the
            // type for all students. Calendar and balance entries are each removed in their own
            // write transaction. Errors are tracked and end the pass early.
            var type = typeof(T);
            if (type.Equals(typeof(CourseSchedule)))
            {
                try
                {
                    //If you miss the latestUpdate time on a day the schedule's not dropped
                    var course = _realm.All<CourseSchedule>().ToList();
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
            else if (type.Equals(typeof(SchoolCalendarModel)))
            {
                try
                {
                    var activities = _realm.All<SchoolCalendarModel>().ToList();
                    foreach (var record in activities)
                    {
                        if (record.LastUpdated != latestUpdate)
                        {
                            _realm.Write(() =>
                                _realm.Remove(record)
                            );
                        }
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
            else if (type.Equals(typeof(StudentBalanceModel)))
            {
                try
                {
                    var activities = _realm.All<StudentBalanceModel>().ToList();
                    foreach (var record in activities)
                    {
                        if (record.LastUpdated != latestUpdate)
                        {
                            _realm.Write(() =>
                                _realm.Remove(record)
                            );
                        }
                    }
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
        }

        //We need the codes below to clean up database and remove data when a new student logs in 

        //This method deletes the stored data of the item's type
        public async Task Drop(RealmObject item)
        {
            // Picks the records to delete by the exact runtime type of item. Schedules, course
            // grades, balances, pre-advised and pre-registered courses are limited to the current
            // user, which relies on an earlier GetStudent call. Grade details and open sections
            // are cleared for everyone. Sections are limited to those sharing item's Course.
            var type = item.GetType();

            if (type.Equals(typeof(CourseSchedule)))
            {
                var course = _realm.All<CourseSchedule>()
                    .Where(c => c.student == currentUserId && 
                        c.Student.username==currentUserName);
                if (course.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(course);
                    });
                }
            }
            else if (type.Equals(typeof(Section)))
            {
                var _item = item as Section;
                var course = _realm.All<Section>()
                    .Where(c => c.Course == _item.Course);
                if (course.ToList().Any())
                {

                    // Each matching Section is removed in its own write transaction, not in one
                    // batch as the other types are.
                    foreach (var obj in course)
                    {
                        _realm.Write(() =>
                        {
                            _realm.Remove(obj);
                        });
                        
                    }

                }
            }
            else if (type.Equals(typeof(CourseGradesModel)))
            {
                var course = _realm.All<CourseGradesModel>()
                    .Where(c => c.student == currentUserId && 
                        c.Student.username==currentUserName);
                if (course.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(course);
                    });
                }
            }
            else if (type.Equals(typeof(CourseGradeDetailModel)))
            {
                // Grade details are not filtered by student, so every stored detail is removed.
                var course = _realm.All<CourseGradeDetailModel>();
                if (course.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(course);
                    });
                }
            }
            else if (type.Equals(typeof(StudentBalanceModel)))
            {
                var account = _realm.All<StudentBalanceModel>()
                    .Where(c => 
                    c.Student.id == currentUserId && 
                    c.Student.username==currentUserName
                    );
                if (account.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(account);
                    });
                }
            }
            else if (type.Equals(typeof(OpenSectionsModel)))
            {
                // Open sections are shared data, so all of them are removed whichever user is
                // signed in.
                var sections = _realm.All<OpenSectionsModel>();
                if (sections.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(sections);
                    });
                }
            }
            else if (type.Equals(typeof(PreAdvisedModel)))
            {
                var sections = _realm.All<PreAdvisedModel>().Where(c => c.studentID == currentUserId);
                if (sections.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(sections);
                    });
                }
            }
            else if (type.Equals(typeof(PreRegisteredCourseModel)))
            {
                var sections = _realm.All<PreRegisteredCourseModel>().Where(c => c.studentID == currentUserId);
                if (sections.ToList().Any())
                {
                    _realm.Write(() =>
                    {
                        _realm.RemoveRange(sections);
                    });
                }
            }
        }
    }
}
