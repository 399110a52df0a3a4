/*
 * Holds a student profile that is stored in Realm and filled from JSON, with JsonProperty
 * attributes mapping the snake_case fields onto the properties. Raw fields keep the strings as
 * received. The read-only getters below combine and format them for display, several through
 * TextUtils. Photo turns the private photo value into an ImageSource. The nested Menu object
 * carries the per-section flags.
 */
using System;
using Realms;
using Xamarin.Forms;
using Newtonsoft.Json;

using System.Net.Http;
using System.Net.Http.Headers;
using DALSALIA.Utils;

namespace DALSALIA.Models
{
    public class StudentModel : RealmObject
    {
        /// <summary>
        /// Realm primary key. Unlike the fields below, it has no JsonProperty, and it is kept
        /// separate from id, which takes student_number.
        /// </summary>
        [PrimaryKey]
        public string Key { get; set; }
        [JsonProperty("student_number")]
        public string id { get; set; }
        #region KeyInfo
        [JsonProperty("user_id")]
        public string username { get; set; }
        [JsonProperty("last_name")]
        public string lastName { get; set; }
        [JsonProperty("first_name")]
        public string firstName { get; set; }
        [JsonProperty("middle_name")]
        public string middleName { get; set; }
        [JsonProperty("program_id")]
        public string programId { get; set; }
        [JsonProperty("curr_year")]
        public string curriculumYear { get; set; }
        [JsonProperty("year_level")]
        public string yearLevel { get; set; }
        [JsonProperty("gender")]
        public string gender { get; set; }
        [JsonProperty("fb_id")]
        public string facebookId { get; set; }
        [JsonProperty("is_registered")]
        public bool registered { get; set; }
        [JsonProperty("is_enrolled")]
        public bool enrolled { get; set; }
        /// <summary>
        /// Private, yet still filled from JSON because of its JsonProperty attribute. It is only
        /// reached through Photo.
        /// </summary>
        [JsonProperty("photo")]
        private string photo { get; set; }
        #endregion
        #region currentSem
        [JsonProperty("current_sy1")]
        public string currentSchoolYear { get; set; }
        [JsonProperty("current_sem")]
        public string currentSemester { get; set; }
        [JsonProperty("enrollment_status")]
        public string enrollmentStatus { get; set; }
        [JsonProperty("campus")]
        public string campus { get; set; }
        #endregion
        /// <summary>
        /// Nested Realm object filled from the "menu" JSON object.
        /// </summary>
        [JsonProperty("menu")]
        public Menu menu { get; set; }
        [JsonProperty("encoding")]
        public bool IsEncoding { get; set; }
        [JsonProperty("locked_until")]
        public string EndOfEnc { get; set; }

        #region CustomGetter
        /// <summary>
        /// Each part is trimmed, so all three names must be non-null; e.g. "Cruz ", "Ana", "Lopez"
        /// gives "Cruz, Ana Lopez".
        /// </summary>
        public string FullName
        {
            get
            {
                return string.Format("{0}, {1} {2}", lastName.Trim(), firstName.Trim(), middleName.Trim());
            }
        }
        public string Name
        {
            get
            {
                // Keeps only the first character of the trimmed middle name, so the same input
                // gives "Cruz, Ana L.". The middle name needs at least one non-space character.
                return string.Format("{0}, {1} {2}.", lastName.Trim(), firstName.Trim(), middleName.Trim()[0]);
            }
        }
        public string ProgramAndCurriculumYear
        {
            get
            {
                return string.Format("{0} ({1})", programId, curriculumYear);
            }
        }
        /// <summary>
        /// Shows the year level formatted through CurrentYearLevel rather than the raw yearLevel
        /// value.
        /// </summary>
        public string ProgramAndYear
        {
            get
            {
                return string.Format("{0} ({1})", programId, CurrentYearLevel);
            }
        }
        public string CurrentYearLevel
        {
            get
            {
                return TextUtils.GetYearLevel(yearLevel, true);
            }
        }
        public string CurrentSchoolYearAndSemester
        {
            get
            {
                // The second year is the first plus one, e.g. "2019" gives "S.Y. 2019 - 2020
                // (...)". An empty first year shows as "-", and so does the second year of an
                // empty or non-numeric one.
                return string.Format("S.Y. {0} - {1} ({2})", string.IsNullOrEmpty(currentSchoolYear) ? "-" : currentSchoolYear, int.TryParse(currentSchoolYear, out int nextSy) ? (nextSy + 1).ToString() : "-", TextUtils.GetSemester(currentSemester, true));
            }
        }
        public string CurrentSemesterAndSchoolYear
        {
            get
            {
                // The placeholders are swapped, so the semester comes first, then the school year
                // as stored, with no following year added.
                return string.Format("{1} - {0}", currentSchoolYear, TextUtils.GetSemester(currentSemester, false));
            }
        }
        public string EnrollmentStatus
        {
            get
            {
                return TextUtils.GetEnrollmentStatus(enrolled);
            }
        }
        public bool IsGraduated
        {
            get
            {
                return TextUtils.Graduated(enrollmentStatus);
            }
        }
        public ImageSource Photo
        {
            get
            {
                return TextUtils.GetProfileImage(photo);
            }
        }
        #endregion
    }
}
