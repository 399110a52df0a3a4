/*
 * Represents one class section, filled from JSON and stored as a Realm object. Counts and unit
 * values stay private and are reached only through derived properties: a unit total, formatted
 * count labels, colours from TextUtils, and open, closed and unavailable flags. The raw schedule
 * string is parsed through TextUtils on every read into Schedule entries, and the marker lists
 * turn those entries into start and end marker ids per day.
 */
using DALSALIA.Utils;
using DALSALIA.ViewModels;
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DALSALIA.Models
{
    public class OpenSectionsModel : RealmObject
    {
        [JsonProperty("sec_code")]
        public string subjectCode { get; set; }

        [JsonProperty("subject_id")]
        public string subjectId { get; set; }

        [JsonProperty("description")]
        public string subject { get; set; }

        [JsonProperty("section")]
        public string section { get; set; }

        [JsonProperty("min_stud")]
        private int minimumStudents { get; set; }

        [JsonProperty("max_stud")]
        private int maximumStudents { get; set; }

        [JsonProperty("lec_units")]
        private double lectureUnits { get; set; }

        [JsonProperty("lab_units")]
        private double laboratoryUnits { get; set; }

        [JsonProperty("registered")]
        private int registered { get; set; }

        [JsonProperty("paid")]
        private int paid { get; set; }

        [JsonProperty("schedule")]
        public string schedule { get; set; }

        [JsonProperty("block_section")]
        public string block { get; set; }
        /// <summary>
        /// Reads "N" as Regular and any other value as Block. Setting writes "N" for Regular, "Y"
        /// for Block and an empty string for None, which then reads back as Block.
        /// </summary>
        public SectionType SectionType
        {
            get
            {
                return !block.Equals("N") ? SectionType.Block : SectionType.Regular;
            }
            set
            {
                block = value.Equals(SectionType.None) ? string.Empty : value.Equals(SectionType.Regular) ? "N" : "Y";
            }
        }

        [JsonProperty("show")]
        public string show { get; set; }

        /// <summary>
        /// Sum of lecture and laboratory units, e.g. 2 + 1 gives 3.
        /// </summary>
        public double TotalUnits
        {
            get { return this.lectureUnits + this.laboratoryUnits; }
        }

        /// <summary>
        /// Builds one marker id per parsed schedule entry from its start time's range value and its
        /// day, in schedule order.
        /// </summary>
        public List<string> MarkedStartTime
        {
            get
            {
                List<string> markedStartTime = new List<string>();
                foreach (Schedule sched in ExplodedSched)
                {
                    markedStartTime.Add(TextUtils.GetMarkerId(TextUtils.GetRangeValue(sched.Start_Time), sched.Day));
                }
                return markedStartTime;
            }
        }

        /// <summary>
        /// Mirrors the start markers using each entry's end time, so index i in both lists belongs
        /// to the same entry.
        /// </summary>
        public List<string> MarkedEndTime
        {
            get
            {
                List<string> markedEndTime = new List<string>();
                foreach (Schedule sched in ExplodedSched)
                {
                    markedEndTime.Add(TextUtils.GetMarkerId(TextUtils.GetRangeValue(sched.End_Time), sched.Day));
                }
                return markedEndTime;
            }
        }

        /// <summary>
        /// True when paid and registered differ, when either is zero, or when registration is below
        /// the maximum. For example, 30 paid, 30 registered and a maximum of 30 gives false, while
        /// 29 paid gives true.
        /// </summary>
        public bool IsValidSection
        {
            get
            {
                return (paid != registered || paid == 0 || registered == 0 || registered < maximumStudents) ? true : false;
            }
        }

        public bool ShowMore { get; set; }

        public bool IsVisible { get; set; }

        public string SubjectCode
        {
            get { return subjectCode.TrimEnd(); }
        }

        public string Schedule
        {
            get { return TextUtils.GetSchedules(schedule); }
        }

        public List<Schedule> ExplodedSched
        {
            get { return TextUtils.GetScheduleArray(schedule); }
        }

        public string MinMaxLecLab
        {
            get { return $"Min/Max: {minimumStudents}/{maximumStudents}\n\nLec/Lab: {lectureUnits}/{laboratoryUnits}"; }
        }

        public string PaidMax
        {
            get { return $"PAID: {paid}/{registered}"; }
        }

        public string RegMax
        {
            get { return $"REG: {registered}/{maximumStudents}"; }
        }

        public Color PaidMaxColor
        {
            get { return TextUtils.GetStatusColor(paid, maximumStudents); }
        }

        public Color RegMaxColor
        {
            get { return TextUtils.GetStatusColor(registered, maximumStudents); }
        }

        /// <summary>
        /// Closed once registrations reach the maximum, e.g. 40 of 40.
        /// </summary>
        public bool IsClosed
        {
            get { return registered >= maximumStudents; }
        }

        public bool IsUnavailable
        {
            get { return show.Equals("N"); }
        }

        /// <summary>
        /// Open only when the section is not closed and its show value is not "N".
        /// </summary>
        public bool IsOpen
        {
            get { return !IsClosed && !IsUnavailable; }
        }

        /// <summary>
        /// Returns the instance itself as a property value.
        /// </summary>
        public OpenSectionsModel Section { get { return this; } }

    }
}
