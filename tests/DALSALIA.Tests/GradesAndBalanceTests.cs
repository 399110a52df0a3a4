/*
 * Drives the app as a separate phone process through Handset.Run and checks the text of the
 * screens it prints. Each run is split on "\n> ", so index k holds the screen that followed the
 * k-th typed command and index 0 holds the opening screen. The constructor gives every test a
 * started server and a signed-in data folder. Some tests then restart the server with edited data
 * through School.StartWith, so the phone's stored grades differ from what a pull brings back.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>Grades and the student balance, run on the phone stand-in.</summary>
    public class GradesAndBalanceTests
    {
        /// <summary>
        /// Each test gets a fresh instance. SignedIn clears the data folder, starts the server, and
        /// copies in the folder of a first sign-in, so only the first test of a run types the
        /// login.
        /// </summary>
        public GradesAndBalanceTests()
        {
            Handset.SignedIn();
        }

        [Fact]
        public void GradesShowEachTermAndLoadWhenNoneAreStored()
        {
            // Reads keep only rows whose stamp equals the stored LastUpdate preference. A stamp
            // that no row carries therefore leaves the grades page with nothing stored, and it
            // loads from the server.
            Preferences.Set("GradesLastUpdate", "none");

            // "menu" then "tap 5" opens the grades. Last keeps only the final screen, the one
            // shown after the load.
            var grades = Handset.Last(Handset.Run("menu", "tap 5", ""));

            Assert.Contains("[1] > 1st Semester | Units Enrolled | 12 | Average Grade | 2.19 | Units Earned | 6", grades);
            Assert.Contains("[3] > 2nd Semester | Units Enrolled | 14 | Average Grade | 1.36 | Units Earned | 11", grades);
        }

        [Fact]
        public void ATermShowsItsCoursesAndSummaryAndACoursesComponents()
        {
            // The commands are menu, grades, the first term, then the second row of that term. So
            // screens[3] is the term's course list and screens[4] is one course's component view.
            var screens = Handset.Run("menu", "tap 5", "tap 1", "tap 2").Split("\n> ");

            Assert.Contains("[3] > CS203 | 4.00 | Object-Oriented Programming | Lec/Lab Units: | 2/1 | Prelim | Midterm | Finals | 2.50 | 2.75", screens[3]);
            Assert.Contains("AVERAGE GRADE:", screens[3]);
            Assert.Contains("== < CS201-R1 ==", screens[4]);
            // The asterisk marks the selected tab, so Prelim is open first.
            Assert.Contains("tabs: [1] *Prelim [2] Midterm [3] Finals", screens[4]);
        }

        [Fact]
        public void PullingReloadsTheGradesFromTheServer()
        {
            // Only the server's copy gains the midterm, finals and final grade. The phone still
            // holds the old row until a pull reloads it.
            School.StartWith(data => data.Replace("\"prelim\": \"2.00\", \"midterm\": \"\", \"finals\": \"\", \"final_grade\": \"\"",
                "\"prelim\": \"2.00\", \"midterm\": \"1.50\", \"finals\": \"1.50\", \"final_grade\": \"1.50\""));

            // The commands run menu(1), grades(2), the course list(3), pull(4), back to the
            // terms(5) and pull(6). Screens 3 and 5 show the stored values, and screens 4 and 6
            // show what each pull brought.
            var screens = Handset.Run("menu", "tap 5", "tap 2", "pull", "back", "pull").Split("\n> ");

            Assert.Contains("[1] > CS202 | - | Algorithms and Complexity", screens[3]);
            Assert.Contains("Grade details have been updated", screens[4]);
            Assert.Contains("[1] > CS202 | 1.50 | Algorithms and Complexity", screens[4]);
            Assert.Contains("0.75", screens[4]);
            // Going back shows the term summary still as stored. The summary is refreshed only by
            // the second pull, on screens[6].
            Assert.Contains("2nd Semester (Current) | Units Enrolled | 6 | Average Grade | - | Units Earned | 0", screens[5]);
            Assert.Contains("2nd Semester (Current) | Units Enrolled | 6 | Average Grade | 0.75 | Units Earned | 3", screens[6]);
        }

        [Fact]
        public void ARefreshIsRefusedDuringEncodingAndCanBeCancelled()
        {
            // The server is restarted with a delay setting, so the pull is still running when
            // "toast" is typed to cancel it.
            School.Start("--delay=3000");
            var cancelled = Handset.Run("menu", "tap 5", "pull", "toast").Split("\n> ");
            Assert.Contains("Updating, Please wait... [Cancel: type toast]", cancelled[3]);
            Assert.Contains("(toast:  Update Cancelled)", cancelled[4]);

            // A non-empty locked-until value makes the pull on the grades page refuse to refresh.
            // The message repeats the stored time.
            School.StartWith(data => data.Replace("\"locked_until\": \"\"", "\"locked_until\": \"2099-01-08 17:00:00\""));
            var locked = Handset.Last(Handset.Run("menu", "tap 5", "pull"));
            Assert.Contains("Grades encoding on-going: You may refresh your grades after the scheduled encoding of grades.", locked);
            Assert.Contains("Locked until: 2099-01-08 17:00:00", locked);
        }

        [Fact]
        public async Task TheBalanceLoadsAndShowsEachPartWithItsTotals()
        {
            // Wiping the folder drops the cached signed-in student. The sign-in below then runs in
            // this process, whose HOME is that same folder, so the phone process started with
            // --data on it opens as the new student.
            Phone.Clear();
            School.StartWith(data => data.Replace("\"locked_until\": \"2027-01-08 17:00:00\"", "\"locked_until\": \"\""));
            await School.SignIn("S2025-00078", "areyes", "shs2026");

            // "tap 6" opens the balance on its first part, and "tap 3" switches to another part.
            // Its PHP 6,850.00 balance matches SetBalanceProperties(1) in PageRulesTests.
            var screens = Handset.Run("menu", "tap 6", "tap 3").Split("\n> ");

            Assert.Contains("Downpayment", screens[2]);
            Assert.Contains("PHP 6,500.00", screens[2]);
            Assert.Contains("Laboratory Breakage Fee", screens[3]);
            Assert.Contains("PHP 6,850.00", screens[3]);
        }
    }
}
