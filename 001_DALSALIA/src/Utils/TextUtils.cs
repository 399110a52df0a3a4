using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using DALSALIA.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DALSALIA.Utils
{
    /// <summary>
    /// Text helpers shared by the models, view models and pages: request protection, labels for
    /// the server's codes, colours, dates, schedules and requisites.
    /// </summary>
    public static class TextUtils
    {
        static readonly Color Passed = Color.FromHex("#555555");
        static readonly Color Warning = Color.FromHex("#DEAB00");
        static readonly Color Failed = Color.FromHex("#D0021B");
        static readonly Color Good = Color.FromHex("#1E9E5A");
        static readonly Color Neutral = Color.FromHex("#959595");

        // Two-letter day codes the server sends, Monday first; their index + 1 is the grid column.
        static readonly string[] DayCodes = { "Mo", "Tu", "We", "Th", "Fr", "Sa", "Su" };

        #region Requests
        /// <summary>
        /// Protects a request value with the secret shared with the server (Constants.Endpoint.PASS):
        /// AES with a fresh IV, sent as base64 of IV followed by the cipher text. Null stays null,
        /// so the key is left out of the form.
        /// </summary>
        public static string ProtectString(this string value)
        {
            if (value == null)
                return null;
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Constants.Endpoint.PASS));
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }
        #endregion

        #region Text
        /// <summary>
        /// Capitalises the first letter of the text, or of every word when wholeString is false.
        /// </summary>
        public static string UpperCaseFirst(this string text, bool wholeString = true)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            if (wholeString)
                return char.ToUpper(text[0]) + text.Substring(1);
            return string.Join(" ", text.Split(' ').Select(word => UpperCaseFirst(word)));
        }

        public static string GetInitials(string name)
        {
            var words = (name ?? "").Split(new[] { ' ', ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Concat(words.Take(2).Select(word => char.ToUpper(word[0])));
        }

        public static string UpdateLineBreak(string text) =>
            (text ?? "").Replace("<BR>", "\n").Replace("<br>", "\n").Replace("\r\n", "\n");

        public static string GetDeviceInfo() =>
            $"{Device.RuntimePlatform} {Environment.OSVersion.VersionString}, app {VersionTracking.CurrentVersion} ({VersionTracking.CurrentBuild}), " +
            $"{DeviceDisplay.MainDisplayInfo.Width}x{DeviceDisplay.MainDisplayInfo.Height}";

        /// <summary>
        /// Scales a font size to the display against a 1280 by 568 reference area.
        /// </summary>
        public static double FontScaler(double size)
        {
            var display = DeviceDisplay.MainDisplayInfo;
            var ratio = display.Width * display.Height / (1280 * 568);
            return size * (ratio - (ratio - 1) / 2);
        }
        #endregion

        #region Updates
        /// <summary>
        /// Stamps now as the time the data stored under key was last fetched.
        /// </summary>
        public static Task SetLatestUpdate(string key)
        {
            Preferences.Set("LastUpdate:" + key, DateTime.Now.ToString(Constants.DATE_FORMAT, CultureInfo.InvariantCulture));
            return Task.CompletedTask;
        }

        /// <summary>
        /// How long ago the data under key was fetched; the current text stays when there is no stamp.
        /// </summary>
        public static string GetUpdateInfo(string key, string currentText)
        {
            var stamp = Preferences.Get("LastUpdate:" + key, (string)null);
            if (!DateTime.TryParseExact(stamp, Constants.DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out var updated))
                return string.IsNullOrEmpty(currentText) ? "Not yet updated" : currentText;
            var age = DateTime.Now - updated;
            if (age.TotalMinutes < 1)
                return "Updated just now";
            if (age.TotalHours < 1)
                return $"Updated {(int)age.TotalMinutes} minute{((int)age.TotalMinutes == 1 ? "" : "s")} ago";
            if (age.TotalDays < 1)
                return $"Updated {(int)age.TotalHours} hour{((int)age.TotalHours == 1 ? "" : "s")} ago";
            return "Updated on " + updated.ToString(Constants.CALENDAR_DATE);
        }

        public static string GetTimestamp() => "Updated on " + DateTime.Now.ToString("MMM dd, yyyy hh:mm tt");
        #endregion

        #region School codes
        /// <summary>
        /// "1", "2" and "S" (summer); an empty code gives an empty label, any other code itself.
        /// </summary>
        public static string GetSemester(string sem, bool longForm)
        {
            switch (sem?.Trim())
            {
                case null: case "": return "";
                case "1": return longForm ? "1st Semester" : "1st Sem";
                case "2": return longForm ? "2nd Semester" : "2nd Sem";
                case "S": return "Summer";
                default: return sem;
            }
        }

        public static int GetSemIndex(string sem)
        {
            switch (sem)
            {
                case "1": return 1;
                case "2": return 2;
                case "S": return 3;
                default: return 0;
            }
        }

        public static Color GetSemColor(string sem)
        {
            switch (sem)
            {
                case "1": return Color.FromHex("#F5C24C");
                case "2": return Color.FromHex("#FECB2F");
                case "S": return Color.FromHex("#4CAF50");
                default: return Neutral;
            }
        }

        /// <summary>
        /// "2019" gives "S.Y. 2019-2020", or "2019-2020" in the short form.
        /// </summary>
        public static string GetSchoolYear(string sy1, bool longForm)
        {
            if (!int.TryParse(sy1, out int year))
                return sy1 ?? "";
            return (longForm ? "S.Y. " : "") + year + "-" + (year + 1);
        }

        /// <summary>
        /// College levels as ordinals ("2" gives "2nd Year"), senior-high levels as grades ("11"
        /// gives "Grade 11").
        /// </summary>
        public static string GetYearLevel(string yearLevel, bool longForm)
        {
            if (!int.TryParse(yearLevel, out int level))
                return yearLevel ?? "";
            if (level >= 7)
                return "Grade " + level;
            var ordinal = level + (level == 1 ? "st" : level == 2 ? "nd" : level == 3 ? "rd" : "th");
            return longForm ? ordinal + " Year" : ordinal;
        }

        public static string GetTerm(string termId)
        {
            switch (termId)
            {
                case "1": return "Prelim";
                case "2": return "Midterm";
                case "3": return "Finals";
                default: return termId;
            }
        }

        public static string GetEnrollmentStatus(bool enrolled) => enrolled ? "Enrolled" : "Not Enrolled";

        public static Color GetEnrollmentStatusColor(string status) =>
            string.IsNullOrEmpty(status) ? Neutral : status.Trim().ToUpper() == "ENROLLED" ? Good : Graduated(status) ? Passed : Warning;

        public static bool Graduated(string enrollmentStatus) =>
            !string.IsNullOrEmpty(enrollmentStatus) && enrollmentStatus.ToUpper().Contains("GRADUATED");

        /// <summary>
        /// "0" pending, "1" in progress, "2" resolved.
        /// </summary>
        public static string GetIssueStatus(string status)
        {
            switch (status)
            {
                case "0": return "Pending";
                case "1": return "In Progress";
                case "2": return "Resolved";
                default: return status ?? "";
            }
        }

        public static Color GetStatusColor(string status)
        {
            switch (status)
            {
                case "0": return Warning;
                case "1": return Color.FromHex("#2F80ED");
                case "2": return Good;
                default: return Neutral;
            }
        }

        /// <summary>
        /// How full a section is: red when count reaches the maximum, amber from four fifths of it.
        /// </summary>
        public static Color GetStatusColor(int count, int max) =>
            count >= max ? Failed : count >= max * 0.8 ? Warning : Good;

        /// <summary>
        /// Colour of a grade. A point grade up to LOWEST_PASSING_PG passes, INC_PG is amber and
        /// FAILED_PG and above (failed, dropped) are red; a senior-high final grade and a period
        /// grade are percentages that pass from 75, or from 60 when zero-based. Codes that are not
        /// numbers are grey.
        /// </summary>
        public static Color GetGradeColor(string grade, bool isPointGrade, bool isZeroBased, bool isCollege)
        {
            if (!double.TryParse(grade, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                return Neutral;
            if (isPointGrade && isCollege)
            {
                if (value == 0 || value <= Constants.LOWEST_PASSING_PG)
                    return Passed;
                return value == Constants.INC_PG ? Warning : Failed;
            }
            return value >= (isZeroBased ? 60 : 75) ? Passed : Failed;
        }

        /// <summary>
        /// Empty when a period grade is in; otherwise a short note, "INC" style codes kept as they
        /// are, for the grade card.
        /// </summary>
        public static string VerifyGrades(string[] grades, bool hasDetails)
        {
            var given = grades.Where(g => !string.IsNullOrWhiteSpace(g)).ToList();
            if (given.Any(g => double.TryParse(g, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                return "";
            if (given.Any())
                return given.Last().Trim().ToUpper();
            return hasDetails ? "Grades are being encoded" : "No grades yet";
        }

        public static ImageSource GetProfileImage(string photo)
        {
            if (string.IsNullOrWhiteSpace(photo))
                return null;
            if (Uri.TryCreate(photo, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http"))
                return ImageSource.FromUri(uri);
            var bytes = Convert.FromBase64String(photo.Substring(photo.IndexOf(',') + 1));
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }
        #endregion

        #region Dates and days
        public static string DateToString(DateTime date, string format) => date.ToString(format);

        public static DateTime StringToDate(string format, string value) =>
            DateTime.ParseExact(value.Trim(), format, CultureInfo.InvariantCulture);

        /// <summary>
        /// "Mo" … "Su" to the day's name in the current culture, as DateTime's "dddd" gives it.
        /// </summary>
        public static string GetDayName(string dayCode)
        {
            int index = Array.IndexOf(DayCodes, dayCode?.Trim());
            if (index < 0)
                return dayCode;
            return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName((DayOfWeek)((index + 1) % 7));
        }

        /// <summary>
        /// Grid column of a day name: Monday is 1 and Sunday 7; 0 (the time column) when unknown.
        /// </summary>
        public static int GetDayEquivalent(string dayName)
        {
            for (int i = 0; i < DayCodes.Length; i++)
                if (GetDayName(DayCodes[i]) == dayName)
                    return i + 1;
            return 0;
        }
        #endregion

        #region Schedules
        /// <summary>
        /// Entries of a section's schedule, "Mo 08:00 AM-09:30 AM R301", joined by &lt;BR&gt;, as
        /// one per line.
        /// </summary>
        public static string GetSchedules(string schedule) => UpdateLineBreak(schedule).Trim();

        public static List<Schedule> GetScheduleArray(string schedule)
        {
            var list = new List<Schedule>();
            foreach (var entry in GetSchedules(schedule).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var day = entry.Trim().Substring(0, 2);
                var times = entry.Trim().Substring(2).Trim().Split('-');
                if (times.Length < 2)
                    continue;
                list.Add(new Schedule { Day = day, Start_Time = times[0].Trim(), End_Time = string.Join(" ", times[1].Trim().Split(' ').Take(2)) });
            }
            return list;
        }

        /// <summary>
        /// Minutes from midnight of a "hh:mm tt" time.
        /// </summary>
        public static int GetRangeValue(string time) => (int)StringToDate("hh:mm tt", time).TimeOfDay.TotalMinutes;

        /// <summary>
        /// A slot marker: the day code, then the minutes, e.g. "Mo480".
        /// </summary>
        public static string GetMarkerId(int rangeValue, string day) => day + rangeValue;

        /// <summary>
        /// The section's meetings as "start-end" markers joined by ';', for the conflict check.
        /// </summary>
        public static Section MarkedSection(OpenSectionsModel section)
        {
            var starts = section.MarkedStartTime;
            var ends = section.MarkedEndTime;
            return new Section
            {
                Course = section.SubjectCode,
                Schedule = section.Schedule,
                MarkedSections = string.Join(";", starts.Select((start, i) => start + "-" + ends[i]))
            };
        }

        /// <summary>
        /// True when two "start-end" marker pairs fall on the same day and overlap.
        /// </summary>
        public static bool IsTaken(string[] mark, string[] other)
        {
            if (mark.Length < 2 || other.Length < 2 || mark[0].Length < 3 || other[0].Length < 3 || mark[0].Substring(0, 2) != other[0].Substring(0, 2))
                return false;
            int Minutes(string marker) => int.Parse(marker.Substring(2));
            return Minutes(mark[0]) < Minutes(other[1]) && Minutes(other[0]) < Minutes(mark[1]);
        }

        /// <summary>
        /// A "start-end" marker pair back to text, e.g. "Monday 08:00 AM - 09:30 AM".
        /// </summary>
        public static string ExplodeConflict(string conflict)
        {
            var marks = conflict.Split('-');
            string Time(string marker) => DateTime.Today.AddMinutes(int.Parse(marker.Substring(2))).ToString("hh:mm tt", CultureInfo.InvariantCulture);
            return $"{GetDayName(marks[0].Substring(0, 2))} {Time(marks[0])} - {Time(marks[1])}";
        }

        /// <summary>
        /// The block a block course's section code names: "CS204-BSCS3A" gives "BSCS3A".
        /// </summary>
        public static string GetBlockSection(string sectionCode) =>
            sectionCode == null ? null : sectionCode.Substring(sectionCode.LastIndexOf('-') + 1).Trim();

        /// <summary>
        /// Requisites and remarks as comma-separated "P:SUBJECT" (prerequisite), "C:SUBJECT"
        /// (co-requisite) and "GRAD" (graduating students only) tokens. Each kind is keyed by its
        /// letter, and a second one of a kind by the letter and its count ("C2"); other text, such
        /// as a remark that a prerequisite is violated, is not a requisite.
        /// </summary>
        public static Dictionary<string, string> GetRequisites(string requisite, string remarks)
        {
            var parsed = new Dictionary<string, string>();
            var tokens = ((requisite ?? "") + "," + (remarks ?? "")).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0);
            foreach (var token in tokens)
            {
                var parts = token.Split(new[] { ':' }, 2);
                string kind = parts[0].Trim().ToUpper(), value = parts.Length > 1 ? parts[1].Trim() : kind;
                if (kind != "GRAD" && (parts.Length == 1 || (kind != "P" && kind != "C")))
                    continue;
                var key = kind;
                for (int n = 2; parsed.ContainsKey(key); n++)
                    key = kind + n;
                parsed[key] = value;
            }
            return parsed;
        }
        #endregion
    }
}
