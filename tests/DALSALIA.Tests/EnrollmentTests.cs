/*
 * Takes a signed-in college student through section search, pre-registration, registration with
 * conflicts and block sections, saving, and the fee assessment. The constructor signs in again for
 * each test, since xUnit makes a new instance per test. Each run's transcript is split at "\n> ",
 * so index n is the screen after the n-th command. Several tests then restart the school with
 * edited data and run again on the same phone, which shows both what the app stored and what the
 * server now serves.
 */
using Xunit;

namespace DALSALIA.Tests
{
    /// <summary>Finding sections, pre-registration, registration and fees, run on the phone stand-in by the college student.</summary>
    public class EnrollmentTests
    {
        public EnrollmentTests()
        {
            Handset.SignedIn();
        }

        [Fact]
        public void OpenSectionsAreListedFilteredAndReloaded()
        {
            // Screen 2 is the full list, screen 3 is the list filtered to GE106 (a full section
            // such as GE106-R2 at 45/45 stays listed), and screen 4 follows the pull.
            var screens = Handset.Run("menu", "tap 7", "type 1 GE106", "pull").Split("\n> ");

            Assert.Contains("CS202-R1 | REG: 32/40 | Algorithms and Complexity | PAID: 20/32", screens[2]);
            Assert.Contains("GE106-R2 | REG: 45/45", screens[3]);
            Assert.DoesNotContain("CS202-R1", screens[3]);
            Assert.Contains("Section details have been updated", screens[4]);
        }

        [Fact]
        public void PreRegistrationChecksCoRequisitesSavesAndGoesOnToSections()
        {
            // After the first tap 8, the total shown goes from 18.0 to 15.0. With that selection,
            // tap 17 gets the co-requisite notice at screen 4. After tap 8 again, the same tap
            // reaches the overwrite prompt at screen 7. Save then leads to the proceed question,
            // and Proceed opens Register Courses.
            var screens = Handset.Run("menu", "tap 8", "tap 8", "tap 17", "OK", "tap 8", "tap 17", "Save", "Proceed").Split("\n> ");

            Assert.Contains("18.0", screens[2]);
            Assert.Contains("15.0", screens[3]);
            Assert.Contains("please also register the co-requisites of the following courses:", screens[4]);
            Assert.Contains("Overwrite existing pre-registered courses?", screens[7]);
            Assert.Contains("Proceed to section selection?: Your pre-registered courses have been saved", screens[8]);
            Assert.Contains("== < Register Courses ==", screens[9]);
            Assert.Contains("> FIL101 | Filipino 1", screens[9]);

            // A course's prerequisite, taken before, need not be selected with its co-requisite.
            School.StartWith(data => data.Replace("\"requisite\": \"C:CS205\"", "\"requisite\": \"C:CS205,P:CS201\""));
            // string.Replace edits every course whose requisite text is exactly C:CS205. The
            // second run goes straight to tap 17 and must reach the overwrite prompt.
            Assert.Contains("Overwrite existing pre-registered courses?", Handset.Last(Handset.Run("menu", "tap 8", "tap 17")));
        }

        [Fact]
        public void ACoursesInfoShowsItsRequisites()
        {
            // The requisite "C:CS205" from the data shows as "C: CS205".
            var info = Handset.Last(Handset.Run("menu", "tap 8", "tap 4"));

            Assert.Contains("---- popup ----", info);
            Assert.Contains("C: CS205", info);
        }

        [Fact]
        public void RegisterCoursesListsTheCoursesOrTheConcern()
        {
            var courses = Handset.Last(Handset.Run("menu", "tap 9"));
            // A course with a chosen section lists its schedule. GE106, with none, shows NO
            // SCHEDULE YET.
            Assert.Contains("[2] > CS202-R1 | Algorithms and Complexity | Lec/Lab Units: 3.0/0.0  Schedule:  Mo 08:00 AM-09:30 AM R301", courses);
            Assert.Contains("[8] > GE106 | Readings in Philippine History | Lec/Lab Units: 3.0/0.0  Schedule:  NO SCHEDULE YET", courses);

            // Gives the student two liabilities, so Register Courses shows the concern page in
            // place of the course list.
            School.StartWith(data => data.Replace("\"password\": \"pass1234\", \"liabilities\": \"\"",
                "\"password\": \"pass1234\", \"liabilities\": \"[2026-11-05<BR>Unreturned library book<BR>Office: Library<BR>Return the book@)[2026-11-06<BR>Unpaid fee@)\""));
            var concern = Handset.Last(Handset.Run("menu", "tap 9"));
            Assert.Contains("IN ORDER TO PROCEED PLEASE FIRST RESOLVE THE FOLLOWING:", concern);
            Assert.Contains("Unreturned library book", concern);
            Assert.Contains("Has existing issues/concerns please log-in to the ARIS Web Portal.", concern);
            Assert.DoesNotContain("CS202-R1", concern);
        }

        [Fact]
        public void ASectionIsChosenWithoutConflictAndWaitsForUpload()
        {
            // Screen 3 lists GE106's sections without GE106-R2. Tap 1 picks R1, which conflicts
            // (screen 4). Tap 2 asks about R3 (screen 6), and Register shows R3 in the list with
            // the save button still there (screen 7), so nothing has been uploaded yet.
            var screens = Handset.Run("menu", "tap 9", "tap 9", "tap 1", "Ok", "tap 2", "Register").Split("\n> ");

            Assert.DoesNotContain("GE106-R2", screens[3]);
            Assert.Contains("Conflicts found: GE106-R1's schedule is in conflict with:", screens[4]);
            Assert.Contains("GE106-R3: ", screens[6]);
            Assert.Contains("> GE106-R3 | Readings in Philippine History | Lec/Lab Units: 3.0/0.0  Schedule:  Sa 08:00 AM-11:00 AM R112", screens[7]);
            Assert.Contains("(Save Transaction)", screens[7]);
        }

        [Fact]
        public void AScheduleIsDeletedAfterAsking()
        {
            // Screen 3 is the delete question, screen 4 follows Delete and screen 5 follows OK.
            // The save button stays on both, since the deletion is not yet saved.
            var screens = Handset.Run("menu", "tap 9", "tap 11", "Delete", "OK").Split("\n> ");

            Assert.Contains("Delete Schedule?: MATH201-R1's schedule:", screens[3]);
            Assert.Contains("Schedule Deleted: Schedule for MATH201 deleted.", screens[4]);
            Assert.Contains("(Save Transaction)", screens[4]);
            Assert.Contains("> MATH201 | Probability and Statistics | Lec/Lab Units: 3.0/0.0  Schedule:  NO SCHEDULE YET", screens[5]);
            Assert.Contains("(Save Transaction)", screens[5]);
        }

        [Fact]
        public void ABlockSectionIsChosenAndDeleted()
        {
            // Screen 3 lists block BSCS3A, and after Register (screen 6) its courses appear as
            // block rows. Tap 9 asks to delete the block (screen 7), and after OK (screen 9) the
            // rows are gone and the block button is back.
            var screens = Handset.Run("menu", "tap 9", "tap 12", "tap 1", "tap 2", "Register", "tap 9", "Delete", "OK").Split("\n> ");

            Assert.Contains("# BSCS3A", screens[3]);
            Assert.Contains("> CS204-BSCS3A | [BLOCK SECTION] | Information Management", screens[6]);
            Assert.Contains("> CS205-BSCS3A | [BLOCK SECTION] | Web Systems and Technologies", screens[6]);
            Assert.Contains("Delete BSCS3A's Schedule?", screens[7]);
            Assert.Contains("(Available Block Sections)", screens[9]);
            Assert.DoesNotContain("[BLOCK SECTION]", screens[9]);
        }

        [Fact]
        public void SavingRegistersTheSectionsAndOffersTheFees()
        {
            // The second run reloads Register Courses. The block rows must stay and the save
            // button must be gone, since nothing is pending.
            var screens = Handset.Run("menu", "tap 9", "tap 12", "tap 1", "tap 2", "Register", "tap 10", "Save", "OK", "View Fees").Split("\n> ");

            Assert.Contains("Submitted: Your Sections Have Been Saved", screens[8]);
            Assert.Contains("Tuition Fee (12 units)", screens[10]);

            var reloaded = Handset.Last(Handset.Run("menu", "tap 9"));
            Assert.Contains("> CS204-BSCS3A | [BLOCK SECTION]", reloaded);
            Assert.DoesNotContain("(Save Transaction)", reloaded);
        }

        [Fact]
        public void TheFeesShowTheAssessment()
        {
            // The expected full payment and downpayment are 95% and 30% of the 12,500.00 total.
            var fees = Handset.Last(Handset.Run("menu", "tap 9", "tap 1"));

            Assert.Contains("Tuition Fee (6 units)", fees);
            Assert.Contains("Total: PHP 12,500.00", fees);
            Assert.Contains("Full payment / cash: PHP 11,875.00", fees);
            Assert.Contains("Downpayment: PHP 3,750.00", fees);
        }

        [Fact]
        public void LeavingWithUnsavedChangesAsksFirst()
        {
            // Screen 6 follows back with a deletion unsaved, and Discard leads to the dashboard at
            // screen 7.
            var screens = Handset.Run("menu", "tap 9", "tap 11", "Delete", "OK", "back", "Discard").Split("\n> ");

            Assert.Contains("Discard changes?: You have unsaved changes.", screens[6]);
            Assert.Contains("== ARIS Mobile ==", screens[7]);
        }
    }
}
