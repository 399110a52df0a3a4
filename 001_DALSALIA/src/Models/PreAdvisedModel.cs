/*
 * A Realm-stored record of one pre-advised course row for a student, filled from JSON whose keys
 * are mostly numeric strings. Its getters turn the stored strings into display text, unit totals
 * and selection flags. HasRequisites and AllowSelection run TextUtils.GetRequisites over requisite
 * and remarks again on each read. The unit getters parse text to double on each read, so
 * lectureUnits, laboratoryUnits and allowed_units must hold numeric text.
 */
using System;
using DALSALIA.Utils;
using Realms;
using Newtonsoft.Json;

namespace DALSALIA.Models
{
    /// <summary>
    /// For Realm
    /// </summary>
    [Realms.Preserve(true, false)]
    public class PreAdvisedModel : RealmObject
    {
        [Realms.Preserve]
        public PreAdvisedModel() { }

        /// <summary>
        /// This property has no JsonProperty, so Newtonsoft matches it by its own name.
        /// </summary>
        [Preserve]
        public string studentID { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [Preserve]
        [JsonProperty("0")]
        public string id { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        [JsonProperty("2")]
        [Preserve]
        public string description { get; set; }     /// <summary>     /// Counter     /// </summary>
        [JsonProperty("1")]
        [Preserve]
        public string counter { get; set; }

        /// <summary>
        /// Year
        /// </summary>
        [JsonProperty("3")]
        [Preserve]
        string year { get; set; }

        /// <summary>
        /// Semester
        /// </summary>
        [JsonProperty("4")]
        [Preserve]
        string semester { get; set; }

        /// <summary>
        /// Credited
        /// </summary>
        [JsonProperty("5")]
        [Preserve]
        string credited { get; set; }

        /// <summary>
        /// Lecture Units
        /// </summary>
        [JsonProperty("6")]
        [Preserve]
        string lectureUnits { get; set; }

        /// <summary>
        /// Laboratory Units
        /// </summary>
        [JsonProperty("7")]
        [Preserve]
        string laboratoryUnits { get; set; }

        /// <summary>
        /// Remarks
        /// </summary>
        [JsonProperty("25")]
        [Preserve]
        string remarks { get; set; }

        /// <summary>
        /// Total Allowed Units
        /// </summary>
        [JsonProperty("total_allowed_units")]
        [Preserve]
        string allowed_units { get; set; }

        /// <summary>
        /// Requisite
        /// </summary>
        [JsonProperty("requisite")]
        [Preserve]
        string requisite { get; set; }

        /// <summary>
        /// Elective
        /// </summary>
        [JsonProperty("elective")]
        [Preserve]
        string elective { get; set; }

        [Preserve]
        public bool IsSelected { get; set; }

        /// <summary>
        /// The match is ordinal and case-sensitive, so only the lowercase "violates" counts.
        /// </summary>
        public bool HasViolations => remarks.Contains("violates");

        public bool HasRequisites
        {
            // Selection is allowed only for non-graduating
            get
            {
                var xReqs = TextUtils.GetRequisites(requisite, remarks);
                // True when the parsed requisites have a "C" key, or when AllowSelection is false.
                // A course marked "GRAD" therefore always reports requisites.
                var hasPrerequisites = xReqs.ContainsKey("C") || !AllowSelection;
                return hasPrerequisites;
            }
        }

        public bool AllowSelection
        {
            get
            {
                var xReqs = TextUtils.GetRequisites(requisite, remarks);
                // Selection is refused only when GetRequisites yields a "GRAD" key.
                return xReqs.ContainsKey("GRAD") ? false : true;
            }
        }
        
        /// <summary>
        /// double.Parse uses the current culture, so the decimal separator depends on the device
        /// locale.
        /// </summary>
        private double LecUnits => double.Parse(lectureUnits);
        private double LabUnits => double.Parse(laboratoryUnits);

        /// <summary>
        /// One non-empty field among the four is enough to make the entry valid.
        /// </summary>
        public bool IsValidEntry => !string.IsNullOrEmpty(description) 
            || !string.IsNullOrEmpty(id) 
            || !string.IsNullOrEmpty(year) 
            || !string.IsNullOrEmpty(semester);

        /// <summary>
        /// For example, lecture "3" and lab "1" give "3.0/1.0".
        /// </summary>
        public string LecLab => LecUnits.ToString("0.0") + "/" + LabUnits.ToString("0.0");

        public double TotalUnits => LecUnits + LabUnits;

        /// <summary>
        /// For example, id "X", units 3 and 1, and credited "true" give "X=4=true".
        /// </summary>
        public string ClassID => id + "=" + TotalUnits.ToString() + "=" + credited;

        /// <summary>
        /// This is an exact match, so "True" reads as not credited.
        /// </summary>
        public bool IsCredited => credited.Equals("true");

        /// <summary>
        /// A null or empty remark shows the default text.
        /// </summary>
        public string Remarks => string.IsNullOrEmpty(remarks) ? "OKAY TO ENROLL" : remarks;

        public string Infos => requisite + "%" + elective + "%" + remarks;

        public string Requisites => requisite;

        public double TotalAllowedUnits => double.Parse(allowed_units);

        public PreAdvisedModel AllData => this;
    }
}
