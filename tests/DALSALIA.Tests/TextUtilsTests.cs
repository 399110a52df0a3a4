/*
 * Checks the text and colour helpers in TextUtils and the model properties built on them. The
 * cases use worked inputs: school codes turned into names, grades and section fill turned into
 * colours, requisite strings split into keys, and schedule text turned into minute ranges that are
 * compared for clashes. Request protection is checked only for what it must not return.
 */
using DALSALIA.Models;
using DALSALIA.Utils;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace DALSALIA.Tests
{
    public class TextUtilsTests
    {
        [Fact]
        public void SchoolCodesHaveTheirNames()
        {
            // The bool picks the long or short form: "1" with true gives "1st Semester", "2" with
            // false gives "2nd Sem", and null gives an empty string.
            Assert.Equal("1st Semester", TextUtils.GetSemester("1", true));
            Assert.Equal("2nd Sem", TextUtils.GetSemester("2", false));
            Assert.Equal("Summer", TextUtils.GetSemester("S", true));
            Assert.Equal("", TextUtils.GetSemester(null, true));
            Assert.Equal("3rd Year", TextUtils.GetYearLevel("3", true));
            Assert.Equal("Grade 11", TextUtils.GetYearLevel("11", true));
            Assert.Equal("S.Y. 2019-2020", TextUtils.GetSchoolYear("2019", true));
            Assert.Equal("S.Y. 2026 - 2027 (2nd Semester)", new StudentModel { currentSchoolYear = "2026", currentSemester = "2" }.CurrentSchoolYearAndSemester);
            // An empty school year still yields the "S.Y." text, with dashes where the years would
            // be.
            Assert.Equal("S.Y. - - - (2nd Semester)", new StudentModel { currentSchoolYear = "", currentSemester = "2" }.CurrentSchoolYearAndSemester);
            Assert.Equal("RESOLVED", JsonConvert.DeserializeObject<IssueModel>("{\"stat\":\"2\"}").Status);
        }

        [Fact]
        public void GradesAreColouredByTheirStanding()
        {
            Color passed = TextUtils.GetGradeColor("3.00", true, true, true);
            Assert.NotEqual(passed, TextUtils.GetGradeColor("5.00", true, true, true));
            Assert.NotEqual(passed, TextUtils.GetGradeColor("4.00", true, true, true));
            Assert.NotEqual(TextUtils.GetGradeColor("4.00", true, true, true), TextUtils.GetGradeColor("5.00", true, true, true));
            // With the flags (true, false, false), the pass line falls between "74" and "75".
            Assert.Equal(passed, TextUtils.GetGradeColor("75", true, false, false));
            Assert.NotEqual(passed, TextUtils.GetGradeColor("74", true, false, false));
            Assert.Equal(passed, TextUtils.GetGradeColor("60", false, true, true));
        }

        [Fact]
        public void SectionFullnessIsColoured()
        {
            Assert.NotEqual(TextUtils.GetStatusColor(10, 40), TextUtils.GetStatusColor(40, 40));
            // 40 of 40 and 41 of 40 share a colour, so an over-full section looks the same as a
            // full one, while 10 of 40 differs.
            Assert.Equal(TextUtils.GetStatusColor(40, 40), TextUtils.GetStatusColor(41, 40));
        }

        [Fact]
        public void RequisitesAreParsedFromRequisitesAndRemarks()
        {
            // A repeated "C" key is stored as "C2", and the remark "GRAD" becomes a key of its
            // own.
            var parsed = TextUtils.GetRequisites("P:MATH201, C:CS205, C:CS206", "GRAD");
            Assert.Equal("MATH201", parsed["P"]);
            Assert.Equal("CS205", parsed["C"]);
            Assert.Equal("CS206", parsed["C2"]);
            Assert.True(parsed.ContainsKey("GRAD"));
            Assert.False(JsonConvert.DeserializeObject<PreAdvisedModel>("{\"requisite\":\"P:MATH201\",\"25\":\"GRAD\"}").AllowSelection);
            // With empty requisites, a "violates prerequisite" remark adds no entries.
            Assert.Empty(TextUtils.GetRequisites("", "violates prerequisite: MATH201"));
        }

        [Fact]
        public void SchedulesAreReadAndCheckedForConflicts()
        {
            var raw = "Mo 08:00 AM-09:30 AM R301<BR>We 01:00 PM-02:30 PM R302";
            Assert.Equal("Mo 08:00 AM-09:30 AM R301\nWe 01:00 PM-02:30 PM R302", TextUtils.GetSchedules(raw));
            var first = TextUtils.GetScheduleArray(raw)[1];
            Assert.Equal(("We", "01:00 PM", "02:30 PM"), (first.Day, first.Start_Time, first.End_Time));
            Assert.Equal("Monday", TextUtils.GetDayName("Mo"));
            Assert.Equal(7, TextUtils.GetDayEquivalent(TextUtils.GetDayName("Su")));

            var marked = TextUtils.MarkedSection(new OpenSectionsModel { subjectCode = "CS101-A ", schedule = raw });
            Assert.Equal("CS101-A", marked.Course);
            // Each time becomes minutes from midnight: 08:00 AM is 8×60 = 480, 09:30 AM is 570,
            // 01:00 PM is 13×60 = 780 and 02:30 PM is 870.
            Assert.Equal("Mo480-Mo570;We780-We870", marked.MarkedSections);
            // 540–600 overlaps 480–570, but 570–600 only meets it at 570 and is not taken, so
            // sharing an end point is no clash; a different day never clashes.
            Assert.True(TextUtils.IsTaken("Mo540-Mo600".Split('-'), "Mo480-Mo570".Split('-')));
            Assert.False(TextUtils.IsTaken("Mo570-Mo600".Split('-'), "Mo480-Mo570".Split('-')));
            Assert.False(TextUtils.IsTaken("Tu480-Tu570".Split('-'), "Mo480-Mo570".Split('-')));
            Assert.Equal("Monday 08:00 AM - 09:30 AM", TextUtils.ExplodeConflict("Mo480-Mo570"));
        }

        [Fact]
        public void RequestValuesAreProtected()
        {
            var once = "get_host".ProtectString();
            Assert.NotEqual("get_host", once);
            // Two calls on the same text give different results, so a test cannot compare against
            // a fixed protected value.
            Assert.NotEqual(once, "get_host".ProtectString());
            Assert.Null(TextUtils.ProtectString(null));
        }
    }
}
