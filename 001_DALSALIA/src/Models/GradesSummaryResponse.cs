/*
 * Deserializes a grades reply whose top-level records object holds a student number and a list of
 * GradesSummaryModel entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALSALIA.Models
{
    public class GradesSummaryResponse
    {
        [JsonProperty("records")]
        public Records Records { get; set; }

        /// <summary>
        /// FromJson reads the whole reply in one call with the shared Converter.Settings.
        /// </summary>
        public static GradesSummaryResponse FromJson(string json) => JsonConvert.DeserializeObject<GradesSummaryResponse>(json, Converter.Settings);
    }

    public class Records
    {
        [JsonProperty("student_number")]
        public string StudentNumber { get; set; }

        /// <summary>
        /// Entries come back unmanaged and must be added to a realm before they are stored.
        /// </summary>
        [JsonProperty("grades_summary")]
        public List<GradesSummaryModel> GradesSummary { get; set; }
    }
}
