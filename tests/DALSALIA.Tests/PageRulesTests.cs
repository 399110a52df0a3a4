using System.Linq;
using System.Threading.Tasks;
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
            var page = (NavigationPage)new App().MainPage;
            Assert.IsType<LoginPage>(page.CurrentPage);

            await School.SignIn("2022-10045", "jdelacruz", "pass1234");
            Assert.IsType<MainPage>(new App().MainPage);
        }

        [Fact]
        public async Task ACourseIsOfferedOnlyItsOpenSections()
        {
            await School.SignIn("2022-10045", "jdelacruz", "pass1234");
            await new Loader().LoadPreRegisteredCourses();
            var course = new RealmsManager().GetPreRegisteredCourses().Single(c => c.id == "GE106");
            var sections = new SelectSectionViewModel(course);

            await sections.LoadAll();

            Assert.Equal(new[] { "GE106-R1", "GE106-R3" }, sections.AvailableSections.Select(s => s.subjectCode).OrderBy(s => s));
        }

        [Fact]
        public async Task TheBalanceShowsEachPartWithItsTotals()
        {
            await School.SignIn("S2025-00078", "areyes", "shs2026");
            await new Loader().LoadStudentsBalance();
            var balance = new StudentBalanceViewModel();

            balance.SetBalanceProperties(0);
            Assert.Equal(new[] { "PHP 17,000.00", "PHP 10,500.00", "PHP 6,500.00" }, new[] { balance.TotalAmount, balance.TotalPaid, balance.TotalBalance });
            Assert.Equal("PHP 5,000.00", balance.DownPaymentPaid);
            balance.SetBalanceProperties(1);
            Assert.Equal("PHP 6,850.00", balance.TotalBalance);
            balance.SetBalanceProperties(2);
            Assert.False(balance.ShowOthers);
        }
    }
}
