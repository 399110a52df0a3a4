/*
 * Wraps one term's course grade records and exposes group-level values for display. The term keys,
 * college flag, school year and colour all come from the first entry of courseGrades, so that list
 * must be set and non-empty before any of them is read. The unit and average strings come from a
 * summary record that vm.realm looks up by the first course's syFrom and sem, with "-" for empty
 * fields. The private helpers instead compute totals straight from courseGrades by comparing each
 * parsed PointGrade against Constants thresholds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DALSALIA.Models;
using DALSALIA.ViewModels;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public class GradesGrouped : ObservableCollection<List<CourseGradesModel>>
    {
        /// <summary>
        /// Every derived property reads this list, and its first element supplies the keys for the
        /// summary lookup.
        /// </summary>
        public List<CourseGradesModel> courseGrades;
        public System.Threading.CancellationTokenSource cancellationToken;
        public bool refershing;
        /// <summary>
        /// Returns the instance itself, so a binding path can reach the whole group.
        /// </summary>
        public GradesGrouped Parameter => this;

        /// <summary>
        /// Must be set before summary is read, because realm is reached through it.
        /// </summary>
        public GradesViewModel vm { get; set; }

        public GradesSummaryModel summary
        {
            get
            {
                try
                {
                    // Takes only index 0 of the lookup result. A null vm, an empty courseGrades or
                    // an empty result all throw here and land in the catch.
                    return vm.realm.GetGradeSummary(courseGrades.First().syFrom, courseGrades.First().sem)[0];
                }
                catch (Exception ex)
                {
                    // Any failure yields a blank model instead of an exception, so the bound
                    // properties below never see the error.
                    return new GradesSummaryModel();
                }
            }
        }
        public bool IsFooterVisible { get; set; }

        public bool IsCollege => courseGrades.First().IsCollege;

        public string title { get; set; }
        public string schoolYear => courseGrades.First().SchoolYear;
        public string sysTo => courseGrades.First().syTo;
        /// <summary>
        /// Reads summary twice, and each read runs the realm lookup again. For example,
        /// UnitsEnrolled "21" returns "21", while null or "" returns "-".
        /// </summary>
        public string totalUnitsAllowed
        {
            get
            {
                if (!string.IsNullOrEmpty(summary.UnitsEnrolled))
                {
                    return summary.UnitsEnrolled;
                }
                else
                {
                    return "-";
                }
            }
        }
        public string unitsPassed
        {
            get
            {
                if (!string.IsNullOrEmpty(summary.UnitsEarned))
                {
                    return summary.UnitsEarned;
                }
                else
                {
                    return "-";
                }
            }
        }
        public string unitsFailed
        {
            get
            {
                if (!string.IsNullOrEmpty(summary.UnitsFailed))
                {
                    return summary.UnitsFailed;
                }
                else
                {
                    return "-";
                }
            }            
        }
        public string noFinalExam
        {
            get
            {
                if (!string.IsNullOrEmpty(summary.NoFinaExam))
                {
                    return summary.NoFinaExam;
                }
                else
                {
                    return "-";
                }
            }            
        }
        public string dropped
        {
            get
            {
                if (!string.IsNullOrEmpty(summary.UnitsDropped))
                {
                    return summary.UnitsDropped;
                }
                else
                {
                    return "-";
                }
            }            
        }
        public string unoffDropped
        {
            get
            {
                if (!string.IsNullOrEmpty(summary.Udrp))
                {
                    return summary.Udrp;
                }
                else
                {
                    return "-";
                }
            }            
        }
        public string averageGrade
        {
            get
            {
                if (!string.IsNullOrEmpty(summary.Average))
                {
                    return summary.Average;
                }
                else
                {
                    return "-";
                }
            }
        }
        /// <summary>
        /// Aliases the summary's UnitsEnrolled, not the local TotalUnitsAllowed computation.
        /// </summary>
        public string TotalUnits => totalUnitsAllowed;
        public string UnitsEarned => unitsPassed;
        public Color SemColor => courseGrades.First().SemColor;

        public ImageSource Next => ImageSource.FromResource("DALSALIA.Utils.img.nav_next.png");

        /// <summary>
        /// Only courses marked IsCredited add their TotalUnits to the sum.
        /// </summary>
        private int TotalUnitsAllowed()
        {
            int totalUnits = 0;
            foreach(var c in courseGrades)
            {
                if (c.IsCredited)
                {
                    totalUnits += c.TotalUnits;
                }
            }
            return totalUnits;
        }

        /// <summary>
        /// On this scale a lower point grade is better, so a credited 3-unit course at or below
        /// LOWEST_PASSING_PG adds 3. A grade that fails to parse is skipped by the catch.
        /// </summary>
        private int UnitsPassed()
        {
            int totalUnits = 0;
            foreach(var c in courseGrades)
            {
                try
                {
                    if (!string.IsNullOrEmpty(c.PointGrade))
                    {
                        if (c.IsCredited)
                        {
                            if (double.Parse(c.PointGrade) <= Constants.LOWEST_PASSING_PG)
                            {
                                totalUnits += c.TotalUnits;
                            }
                        }
                    }
                }
                catch (FormatException ex)
                {

                }
            }
            return totalUnits;
        }
        /// <summary>
        /// Counts credited units whose grade falls in the half-open band from FAILED_PG up to, but
        /// not including, OFF_DROPPED_PG.
        /// </summary>
        private int UnitsFailed()
        {
            int totalUnits = 0;
            foreach(var c in courseGrades)
            {
                try
                {
                    if (!string.IsNullOrEmpty(c.PointGrade))
                    {
                        if (c.IsCredited)
                        {
                            if (double.Parse(c.PointGrade) >= Constants.FAILED_PG && double.Parse(c.PointGrade) < Constants.OFF_DROPPED_PG)
                            {
                                totalUnits += c.TotalUnits;
                            }
                        }
                    }
                }
                catch(FormatException ex)
                {

                }
            }
            return totalUnits;
        }
        /// <summary>
        /// Because || short-circuits, PointGrade is parsed only when finalsGrade is present. With
        /// no catch here, a finals grade paired with an empty or non-numeric PointGrade throws.
        /// </summary>
        private int NoFinalExam()
        {
            int totalUnits = 0;
            foreach(var c in courseGrades)
            {
                if (string.IsNullOrEmpty(c.finalsGrade) || double.Parse(c.PointGrade)== Constants.INC_PG)
                {
                    totalUnits += c.TotalUnits;
                }
            }
            return totalUnits;
        }
        /// <summary>
        /// Counts units in the band from OFF_DROPPED_PG up to UNOFF_DROPPED_PG regardless of
        /// IsCredited, and a parse failure propagates to the caller.
        /// </summary>
        private int Dropped()
        {
            int totalUnits = 0;
            foreach (var c in courseGrades)
            {
                if (!string.IsNullOrEmpty(c.PointGrade))
                {
                    if (double.Parse(c.PointGrade)>= Constants.OFF_DROPPED_PG && double.Parse(c.PointGrade) < Constants.UNOFF_DROPPED_PG)
                    {
                        totalUnits += c.TotalUnits;
                    }
                }
            }
            return totalUnits;
        }
        private int UnOffDropped()
        {
            int totalUnits = 0;
            foreach (var c in courseGrades)
            {
                if (!string.IsNullOrEmpty(c.PointGrade))
                {
                    if (double.Parse(c.PointGrade)>= Constants.UNOFF_DROPPED_PG)
                    {
                        totalUnits += c.TotalUnits;
                    }
                }
            }
            return totalUnits;
        }
        /// <summary>
        /// Returns "N/A" unless an average can be formed. A college term divides the unit-weighted
        /// sum by enrolled units: PointGradeXunit values of 6 and 4.5 with UnitsEnrolled "6" give
        /// 10.5/6 = "1.75". Any other term takes the plain mean: 90, 85 and 80 give "85.00".
        /// </summary>
        private string AverageGrade()
        {
            string average = "N/A";
            double totalUnits = 0;
            if (courseGrades.First().IsCollege)
            {
                foreach(CourseGradesModel g in courseGrades)
                {
                    if (string.IsNullOrEmpty(g.PointGrade) == false && string.IsNullOrEmpty(g.finalsGrade) == false)
                    {
                        if (g.IsCredited)
                        {
                            totalUnits += g.PointGradeXunit;
                        }
                    }
                }
                // This guard checks the local unit sum, but the divisor is the summary string.
                // When that string is "-", int.Parse throws a FormatException that nothing here
                // catches.
                if (courseGrades.Sum(g => g.TotalUnits) > 0)
                {
                    average = (Math.Round(totalUnits / int.Parse(totalUnitsAllowed), 2)).ToString("0.00");
                }
            }
            else
            {
                // Only exact "" grades block the mean. A null grade is left out of the sum but
                // still counted in the divisor.
                if (courseGrades.Count(c => c.PointGrade == "") == 0)
                {
                    foreach (var g in courseGrades)
                    {
                        if (string.IsNullOrEmpty(g.PointGrade) == false)
                        {
                            totalUnits += double.Parse(g.PointGrade);
                        }
                    }
                    average = (Math.Round((totalUnits / (courseGrades.Count)), 2)).ToString("0.00");
                }

            }
            return average;
        }
    }
}
