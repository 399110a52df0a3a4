/*
 * Holds one reported issue, filled from JSON by the attribute names and stored as a Realm object
 * keyed by Id. The raw description and status stay as stored strings. Read-only properties derive
 * display values from them on every read: the description is split on a double BR marker into the
 * issue text and the device details, and the status is mapped through TextUtils to a label and a
 * colour.
 */
using DALSALIA.Utils;
using Newtonsoft.Json;
using Realms;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DALSALIA.Models
{
    public class IssueModel : RealmObject
    {
        [JsonProperty("id")]
        [PrimaryKey]
        public string Id { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("description")]
        public string _Description { get; set; }

        [JsonProperty("date_submitted")]
        public string DateSubmitted { get; set; }

        [JsonProperty("note")]
        public string Response { get; set; }

        [JsonProperty("stat")]
        private string _Status { get; set; }

        public string _Summary { get; set; }

        /// <summary>
        /// Splitting with None keeps empty pieces, so "a&lt;BR&gt;&lt;BR&gt;" gives the two entries
        /// "a" and "".
        /// </summary>
        private string[] DescriptionContent
        {
            get { return _Description.Split(new string[] { "<BR><BR>" }, 
                    StringSplitOptions.None); }
        }

        public string Status
        {
            get { return TextUtils.GetIssueStatus(_Status).ToUpper(); }
        }

        public string Description
        {
            get { return DescriptionContent[0]; }
        }

        public string DeviceInfo
        {
            get { return DescriptionContent[1]; }
        }

        public Color StatusColor
        {
            get { return TextUtils.GetStatusColor(_Status); }
        }

        public bool HasDescription
        {
            get { return !string.IsNullOrEmpty(Description); }
        }

        public bool HasRemarks
        {
            get { return !string.IsNullOrEmpty(Response); }
        }

        public StudentModel Student { get; set; }
    }
}
