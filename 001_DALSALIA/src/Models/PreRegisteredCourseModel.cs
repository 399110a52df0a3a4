/*
 * A course entry that is persisted with Realm and deserialized from JSON with snake_case keys,
 * keeping every value as a string. Computed properties parse those strings into units, counters,
 * section type and display text, and so assume the strings hold the expected formats. Section
 * state drives several of them: HasSection picks the button label, schedule text, Course_id and
 * Action, while block membership hides the action button. FacebookResponseModel separately holds a
 * success flag and a message from a JSON response.
 */
using DALSALIA.Utils;
using DALSALIA.ViewModels;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using Realms;
using System;

namespace DALSALIA.Models
{
    public class PreRegisteredCourseModel : RealmObject
    {
        /// <summary>
        /// Has no JsonProperty, so JSON maps it by its own name rather than by a snake_case key.
        /// </summary>
        [Preserve]
        public string studentID { get; set; }
        [Preserve]
        [JsonProperty("subject_id")]
        public string id { get; set; }
        [Preserve]
        [JsonProperty("subject_description")]
        public string description { get; set; }
        [Preserve]
        [JsonProperty("counter")]
        public string counter { get; set; }

        [JsonProperty("lec_units")]
        [Preserve]
        public string lectureUnits { get; set; }

        [Preserve]
        [JsonProperty("lab_units")]
        public string laboratoryUnits { get; set; }

        [Preserve]
        [JsonProperty("sec_code")]
        public string sectionCode { get; set; }

        [Preserve]
        [JsonProperty("schedule")]
        public string schedule { get; set; }

        /// <summary>
        /// Private, and read only through MaxUnitsAllowed, which parses it as a double and
        /// truncates, so "21.0" gives 21.
        /// </summary>
        [JsonProperty("max_allowed_units")]
        [Preserve]
        private string allowableUnits { get; set; }

        [Preserve]
        [JsonProperty("balance")]
        public string balance { get; set; }

        [Preserve]
        [JsonProperty("adv_sy1")]
        public string schoolYear { get; set; }

        [Preserve]
        [JsonProperty("adv_sem")]
        public string semester { get; set; }

        [Preserve]
        [JsonProperty("status")]
        public string status { get; set; }

        [JsonProperty("remarks")]
        [Preserve]
        public string remarks { get; set; }

        [Preserve]
        [JsonProperty("liabilities")]
        public string liabilities { get; set; }

        /// <summary>
        /// Compared case-sensitively with "true" in IsCredited, and embedded as raw text in
        /// ClassID.
        /// </summary>
        [JsonProperty("credited")]
        [Preserve]
        private string credited { get; set; }

        /// <summary>
        /// IsTerminal is true only for exactly "Y"; a null value makes the read throw.
        /// </summary>
        [JsonProperty("is_terminal_course")]
        [Preserve]
        private string isTerminal { get; set; }

        [JsonProperty("block_section")]
        [Preserve]
        public string block { get; set; }

        public bool IsTerminal => isTerminal.Equals("Y");

        /// <summary>
        /// Maps block "Y" to Block and "N" to Regular; anything else, including "", reads as None.
        /// The setter writes the inverse, so None stores "".
        /// </summary>
        public SectionType SectionType
        {
            get
            {
                if (block.Equals("Y"))
                {
                    return SectionType.Block;
                }
                else if (block.Equals("N"))
                {
                    return SectionType.Regular;
                }
                else
                {
                    return SectionType.None;
                }
            }
            set
            {
                if (value.Equals(SectionType.None))
                {
                    block = "";
                }
                else if (value.Equals(SectionType.Regular))
                {
                    block = "N";
                }
                else if (value.Equals(SectionType.Block))
                {
                    block = "Y";
                }
            }
        }


        public bool IsValidEntry => !string.IsNullOrEmpty(id);
        public bool HasViolations => !string.IsNullOrEmpty(remarks);

        /// <summary>
        /// Double.Parse uses the current culture and throws on null, empty or non-numeric unit
        /// strings.
        /// </summary>
        double LecUnits => Double.Parse(lectureUnits);
        double LabUnits => Double.Parse(laboratoryUnits);
        public int MaxUnitsAllowed => (int)Double.Parse(allowableUnits);

        /// <summary>
        /// Null or empty counter reads as 0; otherwise Int32.Parse, which throws on text such as
        /// "1.0".
        /// </summary>
        public int Counter
        {
            get
            {
                if (string.IsNullOrEmpty(counter))
                {
                    return 0;
                }
                return Int32.Parse(counter);
            }
        }

        /// <summary>
        /// For units "3" and "1" this gives "3.0/1.0" followed by two newlines.
        /// </summary>
        public string LecLab => LecUnits.ToString("0.0") + "/" + LabUnits.ToString("0.0") + "\n\n";
        /// <summary>
        /// The sum is truncated, not rounded: 2.5 + 0 gives 2.
        /// </summary>
        public int TotalUnits => (int)(LecUnits + LabUnits);
        /// <summary>
        /// With id "MATH1", units 3 and credited "true", this gives "MATH1=3=true".
        /// </summary>
        public string ClassID => id + "=" + TotalUnits.ToString() + "=" + credited;
        public bool IsCredited => credited.Equals("true");
        public bool HasSection => !string.IsNullOrEmpty(sectionCode);
        public string ButtonText => !HasSection ? "Check for Available Sections" : "Delete Schedule";
        /// <summary>
        /// Uses the raw counter string, not Counter, so an empty counter yields "MATH1:".
        /// </summary>
        public string parameter => id + ":" + counter;
        /// <summary>
        /// Falls back to the subject id until a section code is set.
        /// </summary>
        public string Course_id => string.IsNullOrEmpty(sectionCode) ? id : sectionCode;
        public string Schedule => !HasSection ? "NO SCHEDULE YET, SELECT A SECTION FIRST" : TextUtils.GetSchedules(schedule);
        [Preserve]
        public bool WaitingForUpload { get; set; } = false;
        public bool ShowActionButton => !IsBlock;
        [Preserve]
        public string InitialSection { get; set; }
        [Preserve]
        public bool InitSecSet { get; set; } = false;
        public bool IsBlock => SectionType.Equals(SectionType.Block);
        /// <summary>
        /// "A" when a section code is present, otherwise "D".
        /// </summary>
        public string Action => !string.IsNullOrEmpty(sectionCode) ? "A" : "D";
        /// <summary>
        /// Splits the raw text into entries on "@)", then each entry on "&lt;BR&gt;". The entry
        /// "#d&lt;BR&gt;Fee&lt;BR&gt;a&lt;BR&gt;b" becomes "1.) Liability: Fee\nDate issued:
        /// d\na\nb". An entry with fewer than four parts throws inside the try and gets the fixed
        /// notice instead. A null liabilities value throws before the loop.
        /// </summary>
        public string Liabilities
        {
            get
            {
                string text = string.Empty;
                string[] delim = { "@)" };
                string[] dataArr = liabilities.Split(delim, StringSplitOptions.RemoveEmptyEntries);
                string[] delim2 = { "<BR>" };
                int liabCtr = 1;
                foreach (string data in dataArr)
                {
                    if (!string.IsNullOrEmpty(data))
                    {
                        string[] liabData;
                        string liability;
                        // A malformed entry adds the notice below, unnumbered, and the counter does
                        // not advance, so the numbering stays consecutive.
                        try
                        {
                            liabData = data.Split(delim2, StringSplitOptions.RemoveEmptyEntries);
                            liability = "Liability: " + liabData[1] + "\nDate issued: " + liabData[0].Substring(1) + "\n" + liabData[2] + "\n" + liabData[3];
                            // The first numbered entry has no leading separator; each later one is
                            // preceded by a blank line.
                            if (string.IsNullOrEmpty(text))
                            {
                                text = liabCtr.ToString() + ".) " + liability;
                            }
                            else
                            {
                                text += "\n\n" + liabCtr.ToString() + ".) " + liability;
                            }
                            liabCtr++;
                        }
                        catch (Exception)
                        {
                            liability = "Has existing issues/concerns please log-in to the ARIS Web Portal.";
                            text += (string.IsNullOrEmpty(text) ? "" : "\n\n") + liability;
                        }
                    }
                }

                return text;
            }
        }

        /// <summary>
        /// Picks an embedded SVG resource: the upload icon while WaitingForUpload is set, otherwise
        /// the check icon.
        /// </summary>
        public SvgImageSource Status => WaitingForUpload ? SvgImageSource.FromResource("DALSALIA.Utils.icons.cloud_upload.svg") : SvgImageSource.FromResource("DALSALIA.Utils.icons.check-circle.svg");

        public PreRegisteredCourseModel Course => this;

    }

    public class FacebookResponseModel
    {
        [JsonProperty("success")]
        public bool success { get; set; }
        [JsonProperty("message")]
        public string message { get; set; }
    } 
}
