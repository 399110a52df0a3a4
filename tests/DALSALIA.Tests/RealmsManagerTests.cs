/*
 * Checks RealmsManager's reads, drops and updates against a store in a data folder that is emptied
 * for every test. The signed-in student comes from the "username;id" student_number preference
 * that Phone.SignIn writes. Per-student reads keep only that student's rows, and stamped reads
 * keep only rows whose LastUpdated equals the matching preference. Rows are added through the
 * shared manager and are waited on before each assertion.
 */
using System.Linq;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using Realms;
using Xamarin.Essentials;
using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>
    /// Each test builds one manager on a cleared folder. Some checks open a second manager to see
    /// what was stored.
    /// </summary>
    public class RealmsManagerTests
    {
        readonly RealmsManager realm;

        public RealmsManagerTests()
        {
            Phone.Clear();
            realm = new RealmsManager();
        }

        [Fact]
        public void GetStudentNeedsTheSignedInStudent()
        {
            // Before any sign-in there is no student to match. Once the preference names an id
            // with no stored row, GetStudent returns null again.
            Assert.Null(realm.GetStudent());
            var student = Phone.SignIn(realm);
            Assert.Equal(student.Key, realm.GetStudent().Key);
            Preferences.Set("student_number", "ana;2019-9999");
            Assert.Null(realm.GetStudent());
        }

        [Fact]
        public void ReadsKeepTheStudentsRowsOfTheLastStamp()
        {
            var ana = Phone.SignIn(realm);
            var ben = new StudentModel { Key = "ben2019-0002", id = "2019-0002", username = "ben" };
            // Only rows stamped "new" count as current schedule rows.
            Preferences.Set("ScheduleLastUpdate", "new");
            realm.Add(new RealmObject[]
            {
                new CourseSchedule { Key = "a1", Student = ana, LastUpdated = "new" },
                new CourseSchedule { Key = "a2", Student = ana, LastUpdated = "old" },
                new CourseSchedule { Key = "b1", Student = ben, LastUpdated = "new" },
            }).Wait();
            // a1 is kept. a2 carries the old stamp, and b1 belongs to another student.
            Assert.Equal(new[] { "a1" }, realm.GetCourseSchedules().Select(c => c.Key));

            // Calendar rows have no student, so the stamp alone decides: "Old Day" is dropped.
            Preferences.Set("CalendarLastUpdate", "new");
            realm.Add(new SchoolCalendarModel { name = "Foundation Day", LastUpdated = "new" }).Wait();
            realm.Add(new SchoolCalendarModel { name = "Old Day", LastUpdated = "old" }).Wait();
            Assert.Equal(new[] { "Foundation Day" }, realm.GetCalendarActivities().Select(a => a.name));
        }

        [Fact]
        public void DropsRemoveWhatEachTypeCovers()
        {
            var ana = Phone.SignIn(realm);
            var ben = new StudentModel { Key = "ben2019-0002", id = "2019-0002", username = "ben" };
            realm.Add(new RealmObject[]
            {
                new CourseGradesModel { Key = "g1", student = ana.id, Student = ana },
                new CourseGradesModel { Key = "g2", student = ben.id, Student = ben },
                new StudentBalanceModel { Key = "s1", Student = ana, LastUpdated = "old" },
                new StudentBalanceModel { Key = "s2", Student = ana, LastUpdated = "new" },
                new Section { Course = "CS101-A" },
                new Section { Course = "CS102-A" },
            }).Wait();
            // A new manager's forced batch first drops the signed-in student's rows of its type.
            new RealmsManager().Add(new RealmObject[] { new CourseGradesModel { Key = "g1", student = ana.id, Student = ana } }, true).Wait();

            // Drop removes only the signed-in student's grades. The other student's g2 remains,
            // read here straight from the underlying realm with no filtering.
            realm.Drop(new CourseGradesModel()).Wait();
            Assert.Equal(new[] { "g2" }, realm._realm.All<CourseGradesModel>().Select(g => g.Key));

            // SmartDrop keeps the student's rows of the given stamp and removes the rest.
            realm.SmartDrop<StudentBalanceModel>("new");
            Assert.Equal(new[] { "s2" }, realm._realm.All<StudentBalanceModel>().Select(s => s.Key));

            // DropAll clears every row of the type, with no student or stamp check.
            realm.DropAll(typeof(Section));
            Assert.Empty(realm.GetSection());
        }

        [Fact]
        public void ASectionWaitsForUploadOnlyWhenItDiffersFromTheFirstOne()
        {
            Phone.SignIn(realm);
            realm.Add(new PreRegisteredCourseModel { studentID = "2019-0001", id = "CS101", sectionCode = "CS101-A" }).Wait();
            var course = realm.GetPreRegisteredCourses().Single();

            // secondParam is split on "+", and its first part becomes the new section code. A code
            // other than the one first stored marks the course to be uploaded.
            realm.Update(course, updateType: Mode.Normal, secondParam: "CS101-B+Mo 08:00 AM-09:30 AM R1+Regular");
            Assert.True(course.WaitingForUpload);
            Assert.Equal("CS101-B", course.sectionCode);

            // Returning to the first stored section clears the flag. A new manager reads the
            // change, so it was written to the store.
            realm.Update(course, updateType: Mode.Normal, secondParam: "CS101-A+Tu 08:00 AM-09:30 AM R1+Regular");
            Assert.False(course.WaitingForUpload);
            Assert.Equal("CS101-A", new RealmsManager().GetPreRegisteredCourses().Single().sectionCode);
        }

        [Fact]
        public void BatchUpdateSelectsEveryPreAdvisedCourse()
        {
            Phone.SignIn(realm);
            realm.Add(new RealmObject[]
            {
                new PreAdvisedModel { studentID = "2019-0001", id = "CS101" },
                new PreAdvisedModel { studentID = "2019-0001", id = "CS102" },
            }).Wait();

            // Batch mode needs no object: it marks every pre-advised course of the student as
            // selected. GetPreAdvisedCourses(true) then returns both.
            realm.Update(null, true, Mode.Batch);

            Assert.Equal(2, realm.GetPreAdvisedCourses(true).Count);
        }
    }
}
