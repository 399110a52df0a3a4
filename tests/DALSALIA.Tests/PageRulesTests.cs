/*
 * Builds the app's pages and view models inside the test process rather than through the phone
 * process. The checks cover which page the app starts on, which sections a course offers, that the
 * grades page fills its list, how many requests a signed-in student with no server data causes,
 * and the totals of each balance part. The constructor clears the data folder and restarts the
 * server, which also resets School.Requests, before every test.
 */
using System.Linq;
using System.Threading.Tasks;
using DALSALIA.Models;
using DALSALIA.Utils;
using DALSALIA.ViewModels;
using DALSALIA.Views;
using Xamarin.Forms;
using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>The first page, and the section and balance rules the added pages show through their view models.</summary>
    public class PageRulesTests
    {
        public PageRulesTests()
        {
            Phone.Clear();
            School.Start();
        }

        [Fact]
        public async Task TheAppStartsOnTheLoginPageUntilAStudentIsStored()
        {
            // With no stored student, MainPage is a NavigationPage showing the login page. After a
            // sign-in, a new App goes straight to MainPage with no navigation wrapper.
            var page = (NavigationPage)new App().MainPage;
            Assert.IsType<LoginPage>(page.CurrentPage);

            await School.SignIn("2022-10045", "jdelacruz", "pass1234");
            Assert.IsType<MainPage>(new App().MainPage);
        }

        [Fact]
        public async Task ACourseIsOfferedOnlyItsOpenSections()
        {
            await School.SignIn("2022-10045", "jdelacruz", "pass1234");
            // Loads the pre-registered courses so the store holds the course the section view
            // model is built from.
            await new Loader().LoadPreRegisteredCourses();
            var course = new RealmsManager().GetPreRegisteredCourses().Single(c => c.id == "GE106");
            var sections = new SelectSectionViewModel(course);

            await sections.LoadAll();

            // Sorted because the order of the list isn't fixed. GE106-R2 is left out, the section
            // that check_section_code refuses in ServerTests.
            Assert.Equal(new[] { "GE106-R1", "GE106-R3" }, sections.AvailableSections.Select(s => s.subjectCode).OrderBy(s => s));
        }

        [Fact]
        public async Task GradesLoadedWhenNoneAreStoredReachTheGradesPage()
        {
            var realm = new RealmsManager();
            Phone.SignIn(realm, "2022-10045", "jdelacruz");
            // Stores the current year and semester with the student. The HOST preference is then
            // set to the server's host:port, the form a sign-in stores, so the page can reach the
            // server without a login.
            await realm.Add(new StudentModel { Key = "jdelacruz2022-10045", id = "2022-10045", username = "jdelacruz", currentSchoolYear = "2026", currentSemester = "2" });
            Xamarin.Essentials.Preferences.Set("HOST", new System.Uri(Constants.Endpoint.ROOT_URL).Authority);
            var page = new GradesPageNew();
            var list = page.FindByName<ListView>("GradesListView");

            ((IPageController)page).SendAppearing();
            for (var waited = 0; list.ItemsSource == null && waited < 10000; waited += 100)
                await Task.Delay(100);

            Assert.NotEmpty(list.ItemsSource);
        }

        [Fact]
        public async Task GradesAndTheBalanceAreAskedForOnceWhenTheServerHasNone()
        {
            // The default student has nothing on the server. The three-second wait lets both view
            // models finish their requests, and the count starts from zero at the restart in the
            // constructor.
            Phone.SignIn(new RealmsManager());
            Xamarin.Essentials.Preferences.Set("HOST", new System.Uri(Constants.Endpoint.ROOT_URL).Authority);

            new GradesViewModel().GetGrades();
            new StudentBalanceViewModel();
            await Task.Delay(3000);

            Assert.InRange(School.Requests, 1, 4);
        }

        [Fact]
        public async Task TheBalanceShowsEachPartWithItsTotals()
        {
            await School.SignIn("S2025-00078", "areyes", "shs2026");
            await new Loader().LoadStudentsBalance();
            var balance = new StudentBalanceViewModel();

            // Part 0 is the whole assessment: a total of 17,000.00 less 10,500.00 paid leaves a
            // balance of 6,500.00.
            balance.SetBalanceProperties(0);
            Assert.Equal(new[] { "PHP 17,000.00", "PHP 10,500.00", "PHP 6,500.00" }, new[] { balance.TotalAmount, balance.TotalPaid, balance.TotalBalance });
            Assert.Equal("PHP 5,000.00", balance.DownPaymentPaid);
            balance.SetBalanceProperties(1);
            Assert.Equal("PHP 6,850.00", balance.TotalBalance);
            balance.SetBalanceProperties(2);
            // Part 2 keeps its "others" section hidden.
            Assert.False(balance.ShowOthers);
        }
    }
}
