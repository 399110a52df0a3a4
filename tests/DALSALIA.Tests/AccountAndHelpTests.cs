using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>Facebook sign-in, the account, help and support, and the presentations, run on the phone stand-in.</summary>
    public class AccountAndHelpTests
    {
        [Fact]
        public void ALinkedFacebookAccountSignsInAndAnUnlinkedOneIsToldOnce()
        {
            // A cleared phone opens signed out. RunWith's --facebook= argument names the Facebook
            // account of the sign-in: 999 belongs to no student in the school data.
            Phone.Clear();
            School.Start();
            var unlinked = Handset.RunWith(new[] { "--facebook=999" }, "tap 6", "OK").Split("\n> ");
            Assert.Contains("Account Not Linked: Your Facebook account is not linked to any ARIS Account.", unlinked[1]);
            // Screen 2 follows OK. No dialog there means the notice is not shown a second time.
            Assert.DoesNotContain("---- dialog ----", unlinked[2]);

            var linked = Handset.Last(Handset.RunWith(new[] { "--facebook=10223344556677889" }, "tap 6", "menu"));
            Assert.Contains("Reyes, Ana L. | 1st Sem - 2026 | STEM (Grade 12)", linked);
        }

        [Fact]
        public void AccountDetailsShowTheStudentAndReloadIt()
        {
            Handset.SignedIn();
            // The data changes after the sign-in, so ENROLLED shows only if the student is fetched
            // again.
            School.StartWith(data => data.Replace("\"enrollment_status\": \"NOT ENROLLED\"", "\"enrollment_status\": \"ENROLLED\""));

            var details = Handset.Last(Handset.Run("menu", "tap 1", "pull"));

            Assert.Contains("Dela Cruz, Juan Santos", details);
            Assert.Contains("BSCS (2022)", details);
            Assert.Contains("STATUS\n  ENROLLED", details);
        }

        [Fact]
        public void LinkingKeepsThePhonesFacebookAccount()
        {
            Handset.SignedIn();

            // Screen 2 is the account page before linking, screen 3 the result of its first
            // button, and screen 4 the page after Ok, with unlinking now offered.
            var linked = Handset.RunWith(new[] { "--facebook=5550001" }, "menu", "tap 1", "tap 1", "Ok").Split("\n> ");

            Assert.Contains("[1] (Link to Facebook)", linked[2]);
            Assert.Contains("Success!: You can now login to ARIS mobile using the linked Facebook Account.", linked[3]);
            Assert.Contains("[1] (Unlink Facebook Account)", linked[4]);
        }

        [Fact]
        public void UnlinkingNeedsTheRightPassword()
        {
            Handset.SignedIn();
            School.StartWith(data => data.Replace("\"gender\": \"M\", \"fb_id\": \"\"", "\"gender\": \"M\", \"fb_id\": \"5550001\""));

            // With the account linked through fb_id, the password "nope" is refused at screen 6.
            // The retry with pass1234, the password in the school data, succeeds at screen 11, and
            // the page offers linking again at screen 12.
            var screens = Handset.Run("menu", "tap 1", "tap 1", "Unlink", "type 1 nope", "tap 2", "Ok",
                "tap 1", "Unlink", "type 1 pass1234", "tap 2", "Ok").Split("\n> ");

            Assert.Contains("[2] (Unlink)", screens[4]);
            Assert.Contains("Cannot Unlink!", screens[6]);
            Assert.Contains("Succcess!: Your Facebook account is now unlinked", screens[11]);
            Assert.Contains("[1] (Link to Facebook)", screens[12]);
        }

        [Fact]
        public void HelpListsTheIssuesAndReloadsThem()
        {
            Handset.SignedIn();

            var screens = Handset.Run("menu", "tap 11", "pull").Split("\n> ");

            Assert.Contains("[2] > Report Id: 1002 | Date Submitted: 2026-12-10 20:41:07 | PENDING | Summary | Class schedule not showing", screens[2]);
            Assert.Contains("IN PROGRESS | Summary | Wrong grade in GE105", screens[3]);
            Assert.DoesNotContain("(refreshing)", screens[3]);

            // The served issue list becomes empty. Report 1002 must still appear exactly once:
            // Split giving two pieces means one match.
            School.StartWith(data => data.Replace("\"issues\": [", "\"issues\": [], \"old_issues\": ["));
            var stored = Handset.Last(Handset.Run("menu", "tap 11", "pull"));
            Assert.Equal(2, stored.Split("Report Id: 1002").Length);
        }

        [Fact]
        public void AReportNeedsATopicAndADescriptionAndShowsInTheList()
        {
            Handset.SignedIn();

            // Submit is disabled at screen 3 and enabled once both fields are typed (screen 5).
            // After the success notice, back shows the new report 1003 at screen 9.
            var screens = Handset.Run("menu", "tap 11", "tap 1", "type 1 Fees page", "type 2 The total is wrong", "tap 3", "Submit", "Ok", "back").Split("\n> ");

            Assert.Contains("[3] (Submit) disabled", screens[3]);
            Assert.Contains("[3] (Submit)\n", screens[5]);
            Assert.Contains("Success: Issue submitted successfully!", screens[7]);
            Assert.Contains("[2] > Report Id: 1003 |", screens[9]);
            Assert.Contains("| PENDING | Summary | Fees page | Description | The total is wrong", screens[9]);
        }

        [Fact]
        public void ThePresentationsOpen()
        {
            Handset.SignedIn();

            // Screen 2 lists the presentations, and screens 3 and 5 show the page opened by each.
            var screens = Handset.Run("menu", "tap 10", "tap 1", "back", "tap 2").Split("\n> ");

            Assert.Contains("School Hymn", screens[2]);
            Assert.Contains("[web page: https://www.school.example/?q=hymn]", screens[3]);
            Assert.Contains("[web page: https://www.school.example/?q=march]", screens[5]);
        }
    }
}
