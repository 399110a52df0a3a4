/*
 * A Realm-stored course grade record filled from JSON, whose computed properties turn the raw
 * strings into display text, colors and unit totals. Grade, semester and notification logic is
 * delegated to TextUtils, and PointGrade uses the removal grade in place of a final grade that
 * parses as zero. The field pg is shared scratch space written by both PointGrade and ShowBtn.
 */
using System;
using DALSALIA.Utils;
using Newtonsoft.Json;
using Realms;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
namespace DALSALIA.Models
{
    public class CourseGradesModel : RealmObject
    {
        #region Properties

        [PrimaryKey]
        public string Key { get; set; }

        [JsonProperty("counter")]
        public string counter { set; get; }
        [JsonProperty("student_number")]
        public string student { set; get; }
        [JsonProperty("sec_code")]
        public string sectionCode { set; get; }
        public string SubjectId => subjectId;

        [JsonProperty("subject_id")]
        public string subjectId { set; get; }
        [JsonProperty("descriptive_title")]
        public string description { set; get; }

        [JsonProperty("prelim")]
        public string prelimGrade { set; get; }
        [JsonProperty("midterm")]
        public string midtermGrade { set; get; }
        [JsonProperty("finals")]
        public string finalsGrade { set; get; }

        /// <summary>
        /// Being private, these are set only by JSON deserialization through JsonProperty and are
        /// read through PointGrade, ShowBtn and IsCredited.
        /// </summary>
        [JsonProperty("final_grade")]
        private string pointGrade { set; get; }
        [JsonProperty("removal_grade")]
        private string removalGrade { set; get; }

        [JsonProperty("lec_units")]
        public double lectureUnits { set; get; }
        [JsonProperty("lab_units")]
        public double laboratoryUnits { set; get; }
        [JsonProperty("sem")]
        public string sem { set; get; }

        [JsonProperty("sy1")]
        public string syFrom { set; get; }
        /// <summary>
        /// Throws if syFrom is null or not an integer; for example "2020" gives "2021".
        /// </summary>
        public string syTo => (int.Parse(syFrom) + 1).ToString();
        [JsonProperty("credited")]
        private string credited { set; get; }
        public string sySem { set; get; }
        [JsonProperty("zero_base")]
        public string zeroBase { set; get; }
        public string LastUpdated { set; get; }

        public StudentModel Student { set; get; }
        #endregion
        #region UI Logic
        public string SchoolYearFrom => syFrom;
        /// <summary>
        /// Throws when student is null or empty; a leading "s" or "S" marks senior high.
        /// </summary>
        public bool IsSeniorHigh => student.Substring(0, 1).ToLower().Equals("s");
        public bool IsCollege => !IsSeniorHigh;
        /// <summary>
        /// A null or blank sem is shown as "Transferred".
        /// </summary>
        public string Semester => !string.IsNullOrEmpty(sem) && !string.IsNullOrWhiteSpace(sem) ? sem : "Transferred";
        public Color SemColor => TextUtils.GetSemColor(sem);
        public int Index => TextUtils.GetSemIndex(sem);
        public Color TextColorPG => TextUtils.GetGradeColor(PointGrade, true, IsZeroBased, IsCollege);
        public Color TextColorPrelim => TextUtils.GetGradeColor(prelimGrade, false, IsZeroBased, true);
        public Color TextColorMidterm => TextUtils.GetGradeColor(midtermGrade, false, IsZeroBased, true);
        public Color TextColorFinals => TextUtils.GetGradeColor(finalsGrade, false, IsZeroBased, true);
        /// <summary>
        /// A missing value counts as credited, as does an exact, case-sensitive "Y"; any other
        /// value does not.
        /// </summary>
        public bool IsCredited => string.IsNullOrEmpty(credited) || credited.Equals("Y");
        public bool IsZeroBased => string.IsNullOrEmpty(zeroBase) || zeroBase.Equals("Y");
        public string SchoolYearAndSemester =>
            !syTo.Equals(syFrom)
                ? $"SY {syFrom} - {syTo}, {TextUtils.GetSemester(sem, true)}"
                : $"SY {syFrom} {TextUtils.GetSemester(sem, true)}";

        /// <summary>
        /// For syFrom "2020" this gives "S.Y. 2020 - 2021".
        /// </summary>
        public string SchoolYear =>
            !syTo.Equals(syFrom) ? $"S.Y. {syFrom} - {syTo}" : $"S.Y. {int.Parse(syFrom) - 1} - {syTo}";

        /// <summary>
        /// The cast truncates, so 2.5 lecture plus 1 lab unit gives 3.
        /// </summary>
        public int TotalUnits => (int)(lectureUnits + laboratoryUnits);
        public string PointGrade
        {
            get
            {
                // With no final grade a dash is shown; a non-numeric one such as "INC" is returned
                // as is.
                if (string.IsNullOrEmpty(pointGrade)) return "-";
                if (!double.TryParse(pointGrade, out pg)) return pointGrade;

                // A zero final grade is replaced by removalGrade when present, so "0" with removal
                // "3.0" gives "3.0"; otherwise the text "0" is returned.
                return pg == 0 ? !string.IsNullOrEmpty(removalGrade) ? removalGrade : pg.ToString() : pointGrade;
            }
        }
        /// <summary>
        /// Throws when PointGrade is "-" or otherwise not numeric.
        /// </summary>
        public double PointGradeXunit => TotalUnits * double.Parse(PointGrade);
        public string LecLab =>
            $"{Convert.ToDecimal(lectureUnits)}/{Convert.ToDecimal(laboratoryUnits)}";

        double pg;
        public bool HasDetails { set; get; }
        public string NLecLab => "Lec/Lab Units: " +
                                 $"{Convert.ToDecimal(lectureUnits)}/{Convert.ToDecimal(laboratoryUnits)}";
        public bool IsGradesAvailable => string.IsNullOrEmpty(Notification);
        public bool ShowNotif => !string.IsNullOrEmpty(Notification);
        /// <summary>
        /// A numeric final grade shows the button whenever HasDetails is set; otherwise it also
        /// needs a Notification of at most three characters.
        /// </summary>
        public bool ShowBtn => double.TryParse(pointGrade, out pg) ? HasDetails :
            Notification.Length <= 3 ? HasDetails : false;
        public string Notification =>
            TextUtils.VerifyGrades(grades, HasDetails);
        /// <summary>
        /// Throws if sem is null; only the exact value "S" has no midterm.
        /// </summary>
        public bool HasMidterm => !sem.Equals("S");
        /// <summary>
        /// The order prelim, midterm, finals is the order handed to VerifyGrades.
        /// </summary>
        private string[] grades => new[] { prelimGrade, midtermGrade, finalsGrade };

        #endregion
    }
}
