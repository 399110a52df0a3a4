using System.Linq;
using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>Start, sign-in, the first download, the login page's links and logout, run on the phone stand-in.</summary>
    public class StartAndSignInTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every fact; clearing the
        /// phone before School.Start means no test sees a student stored by another.
        /// </summary>
        public StartAndSignInTests()
        {
            Phone.Clear();
            School.Start();
        }

        [Fact]
        public void AStoredStudentStartsOnTheDashboard()
        {
            // A bare Run shows the start screen, first the login page with Log in disabled, then,
            // after sign-in, the dashboard with the Schedule tab marked by "*" because the student
            // is now stored.
            Assert.Contains("[4] (Log in) disabled", Handset.Run());
            Handset.Run(Handset.SignIn);

            Assert.Contains("tabs: [1] *Schedule [2] Grades [3] Browse", Handset.Run());
        }

        [Fact]
        public void SignInDownloadsAndOpensTheDashboardAndAWrongPasswordIsRefused()
        {
            // The password "nope" is wrong, so tapping Log in (control 4) must show the refusal.
            var refused = Handset.Last(Handset.Run("type 1 2022-10045", "type 2 jdelacruz", "type 3 nope", "tap 4"));
            Assert.Contains("Login Failed: Invalid Credentials!", refused);

            // The password is not typed again here, so Log in stays disabled after the refusal.
            var emptied = Handset.Last(Handset.Run("type 1 2022-10045", "type 2 jdelacruz"));
            Assert.Contains("[4] (Log in) disabled", emptied);

            var dashboard = Handset.Last(Handset.Run(Handset.SignIn));
            Assert.Contains("== ARIS Mobile ==", dashboard);
            Assert.Contains("Your Classes For Today", dashboard);
        }

        [Fact]
        public void TheFirstDownloadStoresTheStudentsData()
        {
            Handset.Run(Handset.SignIn);
            var realm = new RealmsManager();

            // The exact counts match the data served after School.Start, so changing that data
            // means changing these numbers.
            Assert.Equal("2022-10045", realm.GetStudent().id);
            Assert.Equal(4, realm.GetCourseSchedules().Count);
            Assert.Equal(12, realm.GetCourseGrades().Count);
            Assert.Equal(3, realm.GetGradeSummary().Count);
            Assert.Equal(8, realm.GetCalendarActivities().Count);
            Assert.NotEmpty(realm.GetStudentBalance());
            Assert.NotEmpty(realm.GetOpenSections());
            Assert.NotEmpty(realm.GetPreAdvisedCourses());
            Assert.Equal(5, realm.GetPreRegisteredCourses().Count);
        }

        [Fact]
        public void TheLoginPageLinksOpenInTheWebViewer()
        {
            // Each "back" returns to the login page so that the next tap hits a login-page link;
            // only the page opened by tap 7 is on the last screen.
            var screens = Handset.Run("tap 5", "back", "tap 8", "back", "tap 7");

            Assert.Contains("[web page: https://portal.example/student/login?do=forgot_pw]", screens);
            Assert.Contains("[web page: https://feedback.example/form]", screens);
            Assert.Contains("[web page: https://mobile.example/]", Handset.Last(screens));
        }

        [Fact]
        public void ThePasswordEyeShowsAndHidesThePassword()
        {
            // Splitting on "\n> " gives one piece per command, so index 1 follows the typing, 2
            // the first eye tap and 3 the second.
            var screens = Handset.Run("type 3 pass1234", "tap 3", "tap 3").Split("\n> ");

            Assert.Contains("[Password: ********] (eye", screens[1]);
            Assert.Contains("[Password: pass1234] (eye", screens[2]);
            Assert.Contains("[Password: ********] (eye", screens[3]);
        }

        [Fact]
        public void LogoutAsksThenReturnsToTheLoginPage()
        {
            Handset.Run(Handset.SignIn);
            // The menu leads to the confirmation prompt, and "Logout" answers it; the later bare
            // Run checks that the logout lasts.
            var screens = Handset.Run("menu", "tap 1", "tap 2", "Logout");

            Assert.Contains("Confirm Logout: Logout now?", screens);
            Assert.Contains("[4] (Log in) disabled", Handset.Last(screens));
            Assert.Contains("[4] (Log in) disabled", Handset.Run());
        }
    }
}
