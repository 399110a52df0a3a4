/*
 * Exercises sign-in, each Loader load, and ApiManager's direct actions against a freshly started
 * server. Every request is a dictionary built by Ask, with an action name and values passed
 * through ProtectString. Several tests call Connect first, because the action calls rely on the
 * HOST preference it stores. Dialogs the app raises are captured in a list so refusals can be
 * checked by title and message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DALSALIA.Models;
using DALSALIA.Services;
using DALSALIA.Utils;
using DALSALIA.ViewModels;
using DALSALIA.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>Sign-in, the loads and the writes, through the app's own code against the school server stand-in.</summary>
    public class ServerTests
    {
        /// <summary>
        /// Filled through the Shown event of the dialogs implementation that the constructor
        /// installs as UserDialogs.Instance. App code that shows a dialog adds it here.
        /// </summary>
        readonly List<Dialog> shown = new List<Dialog>();
        readonly ApiManager api = new ApiManager();

        public ServerTests()
        {
            Phone.Clear();
            School.Start();
            var dialogs = new UserDialogsImpl();
            dialogs.Shown += shown.Add;
            UserDialogs.Instance = dialogs;
        }

        /// <summary>The host lookup every session starts with.</summary>
        async Task Connect() => Preferences.Set("HOST", await api.GetHost(Ask("get_host", "user_id", "jdelacruz", "upt", "Y")));

        /// <summary>
        /// Pairs are read as name, value, name, value. An odd count fails on pairs[i + 1], and a
        /// repeated name keeps its last value.
        /// </summary>
        static Dictionary<string, object> Ask(string action, params string[] pairs)
        {
            var param = new Dictionary<string, object> { { "do_action", action.ProtectString() } };
            for (var i = 0; i < pairs.Length; i += 2)
                param[pairs[i]] = pairs[i + 1].ProtectString();
            return param;
        }

        [Fact]
        public async Task SignInWithGoodCredentialsStoresTheStudentAndLoads()
        {
            await School.SignIn("2022-10045", "jdelacruz", "pass1234");

            // A successful sign-in stores the student, the "username;id" preference, the host the
            // server gave, and the loaded grades, then opens MainPage.
            Assert.Equal("Dela Cruz, Juan Santos", new RealmsManager().GetStudent().FullName);
            Assert.Equal("jdelacruz;2022-10045", Preferences.Get("student_number", ""));
            Assert.StartsWith("127.0.0.1:", Preferences.Get("HOST", ""));
            Assert.NotEmpty(new RealmsManager().GetCourseGrades());
            Assert.IsType<MainPage>(Application.Current.MainPage);
        }

        [Fact]
        public async Task AWrongPasswordOrABlankFieldIsRefused()
        {
            // SignIn returns the view model even when the login fails, so the same form can be
            // reused below.
            var login = await School.SignIn("2022-10045", "jdelacruz", "wrong");
            Assert.Null(new RealmsManager().GetStudent());
            Assert.Contains(shown, d => d.Message == "Invalid Credentials!" && d.Title == "Login Failed");

            // With one field blank, the login button is hidden, and Authenticate sets a notice
            // instead of calling the server. The notice starts with a space.
            login.Password = "";
            Assert.False(login.ShowLogin);
            await login.Authenticate(LoginType.Normal);
            Assert.Equal(" All fields are required", login.Notification);
        }

        [Fact]
        public async Task EachLoadStoresWhatTheServerHoldsForTheStudent()
        {
            await School.SignIn("2022-10045", "jdelacruz", "pass1234");
            var loader = new Loader();
            var realm = new RealmsManager();

            // The grade loads take a cancellation token, no second argument, and "login" as the
            // source.
            await loader.LoadGradeDetails(default(CancellationToken), null, "login");
            await loader.LoadGrades(default(CancellationToken), null, "login");
            await loader.LoadGradeSummaries(default(CancellationToken), null, "login");
            await loader.LoadCourseSchedule();
            await loader.LoadOpenSections();
            await loader.LoadSchoolCalendar();
            await loader.LoadStudentsBalance();
            await loader.LoadPreAdvisedCourses();
            await loader.LoadPreRegisteredCourses();

            Assert.Equal(12, realm.GetCourseGrades().Count);
            Assert.Equal(10, realm.GetGradeDetails().Count);
            // Ordered by the year and semester strings joined. The latest term, still ungraded,
            // sorts last and has an empty average.
            Assert.Equal(new[] { "1.36", "2.19", "" }, realm.GetGradeSummary().OrderBy(s => s.Sy1 + s.Sem).Select(s => s.Average));
            Assert.Equal(new[] { "Mo", "Th", "Tu", "We" }, realm.GetCourseSchedules().Select(s => s.dayCode).Distinct().OrderBy(d => d));
            Assert.Contains(realm.GetOpenSections(), s => s.subjectCode == "GE106-R2");
            Assert.Equal(8, realm.GetCalendarActivities().Count);
            // Every balance row of this student is zero.
            Assert.All(realm.GetStudentBalance(), b => Assert.Equal(0, b.Balance));
            Assert.DoesNotContain(realm.GetPreAdvisedCourses(), c => c.id == "MATH202");
            // Courses with no chosen section carry an empty code and are filtered out.
            Assert.Equal(new[] { "CS202-R1", "MATH201-R1" }, realm.GetPreRegisteredCourses().Where(c => c.sectionCode != "").Select(c => c.sectionCode).OrderBy(c => c));
        }

        [Fact]
        public async Task APreRegistrationSaveShowsInThePreRegisteredCourses()
        {
            await Connect();
            // Courses are sent as code|number, each followed by "{}". The first item of the result
            // is the success flag.
            var saved = (await api.Action<object>(Ask("save_pre_registered_course", "student_number", "2022-10045", "user_id", "jdelacruz",
                "sy1", "2026", "sem", "2", "prereg_courses", "CS202|21{}CS204|22{}CS205|23{}", "is_beta", "N"))).ToList();
            var courses = await api.Action<PreRegisteredCourseModel>(Ask("get_pre_registered_courses", "student_number", "2022-10045",
                "user_id", "jdelacruz", "is_beta", "N"));

            Assert.True((bool)saved[0]);
            Assert.Equal(new[] { "CS202", "CS204", "CS205" }, courses.Select(c => c.id).OrderBy(c => c));
            Assert.Equal("CS202-R1", courses.Single(c => c.id == "CS202").sectionCode);
        }

        [Fact]
        public async Task ASubmittedIssueShowsFirstInTheIssues()
        {
            await Connect();
            var mine = Ask("get_issues", "student_number", "2022-10045", "user_id", "jdelacruz", "is_beta", "N");
            // The count before the submit shows that exactly one issue was added and that the
            // newest comes first.
            var before = (await api.Action<IssueModel>(mine)).Count();
            await api.SubmitIssue(Ask("submit_report", "student_number", "2022-10045", "user_id", "jdelacruz",
                "subject", "Fees page", "description", "The total is wrong", "device_info", "Android 14"));
            var issues = (await api.Action<IssueModel>(mine)).ToList();

            Assert.Equal("Fees page", issues[0].Summary);
            Assert.Equal("Android 14", issues[0].DeviceInfo);
            Assert.Equal(before + 1, issues.Count);
        }

        [Fact]
        public async Task AFullSectionIsRefusedAndSavesKeepTheRules()
        {
            await Connect();
            // GE106-R2 is refused and GE106-R3 accepted, matching the sections offered in
            // PageRulesTests.
            Assert.False(await api.CheckSectionCode(Ask("check_section_code", "sec_code", "GE106-R2")));
            Assert.True(await api.CheckSectionCode(Ask("check_section_code", "sec_code", "GE106-R3")));

            // Posts one save for the same student and term, with one named value, and returns the
            // result as a list whose first item is the success flag.
            async Task<List<object>> Save(string action, string name, string value) =>
                (await api.Action<object>(Ask(action, "student_number", "2022-10045", "user_id", "jdelacruz", "sy1", "2026", "sem", "2", name, value))).ToList();
            // The first three saves are refused. Only the last registration is accepted, and its
            // fees are assessed next.
            Assert.False((bool)(await Save("save_pre_registered_course", "prereg_courses", "CS204|22{}"))[0]);
            Assert.False((bool)(await Save("save_pre_registered_course", "prereg_courses", "MATH202|25{}"))[0]);
            Assert.False((bool)(await Save("save_registered_sections", "reg_seccode", "CS202-R1|CS202|21|A;GE106-R1|GE106|24|A;"))[0]);
            Assert.True((bool)(await Save("save_registered_sections", "reg_seccode", "CS202-R1|CS202|21|A;GE106-R3|GE106|24|A;MATH201-R1|MATH201|15|D;"))[0]);

            var fees = await api.GetAssessedAmount(Ask("get_assessed_amount", "student_number", "2022-10045", "user_id", "jdelacruz", "sy1", "2026", "sem", "2"));
            Assert.Equal("Tuition Fee (6 units)", fees[0].Description);
        }

        [Fact]
        public async Task AFacebookLinkSignsInAndAnUnlinkNeedsThePassword()
        {
            await Connect();
            // The order matters. The id is linked to one student and then refused for a second. It
            // signs in the first, a wrong password fails to unlink it, the right one succeeds, and
            // afterwards the id finds no student.
            var link = await api.LinkToFacebook(Ask("update_fb_id", "student_number", "2022-10045", "user_id", "jdelacruz", "fb_id", "5550001"));
            var taken = await api.LinkToFacebook(Ask("update_fb_id", "student_number", "S2025-00078", "user_id", "areyes", "fb_id", "5550001"));
            var signedIn = await api.FacebookLogin(Ask("login_using_fb", "fb_id", "5550001"));
            var wrong = await api.UnlinkFacebook(Ask("delete_fb_id", "student_number", "2022-10045", "user_id", "jdelacruz", "password", "nope"));
            var unlinked = await api.UnlinkFacebook(Ask("delete_fb_id", "student_number", "2022-10045", "user_id", "jdelacruz", "password", "pass1234"));

            Assert.True(link.success);
            Assert.False(taken.success);
            Assert.Equal("2022-10045", signedIn.Single().id);
            Assert.False(wrong.success);
            Assert.True(unlinked.success);
            Assert.Empty(await api.FacebookLogin(Ask("login_using_fb", "fb_id", "5550001")));
        }
    }
}
