/*
 * Checks the dashboard, side menu, calendar, grades and class schedule for a signed-in student,
 * driving the app with scripted commands and reading the transcript split at "\n> ", where piece n
 * is the screen after the n-th command. Some expected values come from outside the transcript: the
 * local store read through RealmsManager, the weekday and month the test runs in, the calendars
 * file in the phone's home folder, and a direct ApiManager call that changes the server before a
 * pull.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DALSALIA.Services;
using DALSALIA.Utils;
using Xamarin.Essentials;
using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>The dashboard, side menu, calendar and class schedule, run on the phone stand-in by a signed-in student.</summary>
    public class DashboardAndScheduleTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a fresh sign-in.
        /// </summary>
        public DashboardAndScheduleTests()
        {
            Handset.SignedIn();
        }

        [Fact]
        public void TheDashboardRefreshesTheStudentAndTheMenuFollowsTheFlags()
        {
            // Writes a stale copy of the student, with another first name, into the local store.
            // The name check passes only if the dashboard replaces that copy with the server's
            // student. Wait() blocks because the test is synchronous.
            var realm = new RealmsManager();
            var stale = realm.GetStudent();
            stale.firstName = "Old";
            stale.enrolled = true;
            realm.Add(stale).Wait();

            var menu = Handset.Last(Handset.Run("menu"));

            Assert.Contains("Dela Cruz, Juan S.", menu);
            Assert.Contains("> Register Courses", menu);
        }

        [Fact]
        public void TheScheduleTabShowsTodaysClassesAndThisMonthsActivities()
        {
            // The expected class depends on the day the test runs: CS202 on Monday or Wednesday,
            // MATH201 on Tuesday or Thursday, and the no-class notice on any other day, such as
            // Saturday.
            var today = DateTime.Now.DayOfWeek;
            var course = today == DayOfWeek.Monday || today == DayOfWeek.Wednesday ? "CS202 | Algorithms and Complexity | 08:00 AM - 09:30 AM | R301"
                : today == DayOfWeek.Tuesday || today == DayOfWeek.Thursday ? "MATH201 | Probability and Statistics | 08:00 AM - 09:30 AM | R205"
                : "No scheduled class for today!";
            var dashboard = Handset.Run();

            Assert.Contains(course, dashboard);
            // Only the month is compared, so an activity from any year in the current month
            // counts. In a month with no activity, the loop checks nothing.
            foreach (var activity in new RealmsManager().GetCalendarActivities().Where(a => DateTime.Parse(a.startDate).Month == DateTime.Now.Month))
                Assert.Contains(activity.name, dashboard);
        }

        [Fact]
        public void TheGradesTabShowsTheCurrentTermAndItsDetails()
        {
            var screens = Handset.Run("tap 2", "tap 6").Split("\n> ");

            Assert.Contains("[5] > CS202 | - | Algorithms and Complexity | Lec/Lab Units: 3/0 | Prelim | Midterm | Finals | 2.00", screens[1]);
            Assert.Contains("== < CS202-R1 ==", screens[2]);
            Assert.Contains("# EXAM | 2.00", screens[2]);
        }

        [Fact]
        public void TheBrowseTabAsksForTheCampusNewsAndSaysWhenItCannotConnect()
        {
            // The news page cannot be reached in this run, so the tab must show the connection
            // notice and no loaded web page.
            var browse = Handset.Last(Handset.Run("tap 3"));

            Assert.Contains("Can't connect to the server!", browse);
            Assert.DoesNotContain("[web page:", browse);
        }

        [Fact]
        public void EverySideMenuEntryOpensItsPage()
        {
            var entries = new[] { (12, "(opened outside the app: http://m.me/SampleCampusPage)"), (3, "== < Calendar of Activities =="),
                (4, "== < Class Schedule =="), (5, "== < Grades =="), (6, "== < Student Balance =="), (7, "== < Available Sections =="),
                (8, "== < Pre-Register Courses =="), (9, "== < Register Courses =="), (10, "== < Audio Visual Presentation =="),
                (11, "== < Issues and Concerns =="), (1, "== < Account Details =="), (2, "tabs: [1] *Schedule") };
            // Each entry becomes menu, tap n, back, and SkipLast drops the final back. With three
            // commands per entry, entry i's page is at index i*3+2: entry 0 (tap 12) is at 2 and
            // entry 1 (tap 3) is at 5.
            var screens = Handset.Run(entries.SelectMany(e => new[] { "menu", "tap " + e.Item1, "back" }).SkipLast(1).ToArray()).Split("\n> ");

            for (var i = 0; i < entries.Length; i++)
                Assert.Contains(entries[i].Item2, screens[i * 3 + 2]);
        }

        [Fact]
        public void TheCalendarListsTheActivitiesAndReloadsThem()
        {
            var screens = Handset.Run("menu", "tap 3", "pull").Split("\n> ");

            Assert.Contains("[4] > 11 | Jan | Start of Classes (2nd Semester)", screens[2]);
            Assert.Contains("[8] > 10 - 15 | May | Final Examinations", screens[3]);
        }

        [Fact]
        public void AnActivityIsAddedToTheDeviceCalendarOnce()
        {
            // Screens 5, 9, 13 and 17 follow the four School choices. The second save of activity
            // 4 is refused at screen 9. Splitting the file at "Name" and subtracting one counts
            // its occurrences, which must be 19.
            var screens = Handset.Run("menu", "tap 3", "tap 4", "Add", "School", "Ok", "tap 4", "Add", "School", "Ok", "tap 1", "Add", "School", "Ok", "tap 1", "Add", "School").Split("\n> ");

            Assert.Contains("Activity saved to School calendar", screens[5]);
            Assert.Contains("This activity is already saved", screens[9]);
            Assert.Contains("Event saved to calendar", screens[13]);
            Assert.Contains("Event Saved: Event saved to calendar", screens[17]);
            Assert.Equal(1 + 1 + 17, File.ReadAllText(Path.Combine(Phone.Home, "calendars.json")).Split("\"Name\"").Length - 1);
        }

        [Fact]
        public void ClassScheduleShowsEachDayAndThePlottedWeek()
        {
            // Screen 2 opens on the Monday tab, screen 3 follows tap 3 and screen 4 shows the
            // plotted week.
            var screens = Handset.Run("menu", "tap 4", "tap 3", "tap 1").Split("\n> ");

            Assert.Contains("tabs: [2] *Monday", screens[2]);
            Assert.Contains("08:00 AM  to  09:30 AM | CS202 | Algorithms and Complexity | R1 | R301", screens[2]);
            Assert.Contains("MATH201 | Probability and Statistics", screens[3]);
            Assert.Contains("MATH201 R1", screens[4]);
        }

        [Fact]
        public async Task PullingReloadsTheScheduleFromTheServer()
        {
            // Stores the school's host under HOST before ApiManager is called. Uri.Authority keeps
            // a non-default port.
            Preferences.Set("HOST", new Uri(Constants.Endpoint.ROOT_URL).Authority);
            // Chunk(2) pairs the flat array into keys and values, for example do_action with
            // save_registered_sections. Each value goes through ProtectString, and the call saves
            // GE106-R3 on the server without the app.
            var saved = await new ApiManager().Action<object>(new[] { "do_action", "save_registered_sections", "student_number", "2022-10045",
                "sy1", "2026", "sem", "2", "reg_seccode", "GE106-R3|GE106|24|A;" }.Chunk(2).ToDictionary(p => p[0], p => (object)p[1].ProtectString()));
            Assert.True((bool)saved.First());

            // Screen 3 still lacks GE106, and screen 4, after the pull, shows it. Only a reload
            // from the server can explain the change.
            var screens = Handset.Run("menu", "tap 4", "tap 7", "pull").Split("\n> ");

            Assert.DoesNotContain("GE106", screens[3]);
            Assert.Contains("GE106 | Readings in Philippine History | R3 | R112", screens[4]);
            Assert.DoesNotContain("(refreshing)", screens[4]);
        }
    }
}
