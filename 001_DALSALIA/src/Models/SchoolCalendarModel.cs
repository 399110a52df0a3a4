/*
 * Holds one school-calendar activity read from JSON and stored in Realm, keeping its dates as raw
 * strings. Read-only getters parse those strings on every access and build display text from them:
 * a formatted date, its split month, day and year parts, a combined duration and a
 * semicolon-joined parameter. Nothing is cached, so each getter reparses, and an unparsable date
 * string makes every date-based getter throw.
 */
using Realms;
using System;
using Newtonsoft.Json;
using DALSALIA.Utils;

namespace DALSALIA.Models
{
    public class SchoolCalendarModel : RealmObject
    {

        [JsonProperty("activity_id")]
        public string id { get; set; }

        [JsonProperty("activity")]
        public string name { get; set; }

        [JsonProperty("sched_from")]
        public string startDate { get; set; }

        [JsonProperty("sched_to")]
        public string endDate { get; set; }

        public string ExternalID { get; set; }

        public string LastUpdated { get; set; }

        /// <summary>
        /// Both formatted getters feed GetComponent, which expects three space-separated parts in
        /// this pattern.
        /// </summary>
        public string StartDateFormatted { get { return TextUtils.DateToString(StartDate, "MMM dd, yyyy"); } }

        public string EndDateFormatted { get { return TextUtils.DateToString(EndDate, "MMM dd, yyyy"); } }

        public double FontSize { get { return isSameDay ? 40 : 20; } }

        //For Date Sorting
        public DateTime StartDate { get { return DateTime.Parse(startDate); } }

        public DateTime EndDate { get { return DateTime.Parse(endDate); } }

        public string StartDateMonth { get { return GetComponent(0, true); } }

        public string StartDateDay { get { return GetComponent(1, true); } }

        public string StartDateYear { get { return GetComponent(2, true); } }

        public string EndDateMonth { get { return GetComponent(0, false); } }

        public string EndDateDay { get { return GetComponent(1, false); } }

        public string EndDateYear { get { return GetComponent(2, false); } }

        /// <summary>
        /// Compares full DateTime values, time of day included, so two different times on one
        /// calendar day count as different.
        /// </summary>
        private bool isSameDay { get { return StartDate.CompareTo(EndDate) == 0; } }

        public string DurationNoMonth
        {
            get
            {
                if (!isSameDay) return StartDateDay.Trim() + " - " + EndDateDay.Trim();
                else return StartDateDay.Trim();
            }
        }

        /// <summary>
        /// Splitting a value in the "MMM dd, yyyy" shape yields the month, "dd," and the year;
        /// index 1 swaps the comma for a space, which leaves a trailing space that callers trim.
        /// </summary>
        private string GetComponent(int index, bool isStartDate = true) {

            if (isStartDate) {

                string[] starts = StartDateFormatted.Split(' ');

                if (index == 1) return starts[index].Replace(',', ' ');
                else return starts[index];

            } else {

                string[] ends = EndDateFormatted.Split(' ');

                if (index == 1) return ends[index].Replace(',', ' ');
                else return ends[index];
            }
        } 

        public string Duration
        {
            get
            {
                if (!isSameDay) return StartDateFormatted.Trim() + " - " + EndDateFormatted.Trim();
                else return StartDateFormatted;

            }
        }

        public string Parameter { get { return Duration + ";" + name + ";" + id; } } 
    }
}
