/*
 * Represents one student ledger entry mapped from JSON and stored in Realm under a string primary
 * key. Raw string fields, including the private amount and paid, are turned into numbers,
 * peso-formatted text and fallback labels by computed getters on each access, and each entry links
 * to a StudentModel.
 */
using DALSALIA.Utils;
using Newtonsoft.Json;
using Realms;
using System;

namespace DALSALIA.Models
{
    public class StudentBalanceModel : RealmObject
    {

        [PrimaryKey]
        public string Key { get; set; }

        [JsonProperty("orno")]
        public string officialReceipt { get; set; }

        [JsonProperty("refno")]
        public string refNo { get; set; }

        [JsonProperty("date")]
        public string date { get; set; }

        [JsonProperty("description")]
        public string description { get; set; }

        [JsonProperty("acct_indicator")]
        public string indicator { get; set; }

        [JsonProperty("type")]
        public string type { get; set; }

        [JsonProperty("amount")]
        private string amount { get; set; }

        [JsonProperty("amount_paid")]
        private string paid { get; set; }

        [JsonProperty("sem")]
        public string semester { get; set; }

        [JsonProperty("adjustment_reason")]
        public string reason { get; set; }

        [JsonProperty("acct_code_ctr")]
        public int order { get; set; }

        [JsonProperty("sy1")]
        public string sy1 { get; set; }
        /// <summary>
        /// Parses sy1 as an integer and adds one, so a non-numeric or empty sy1 throws here.
        /// </summary>
        public string sy2 { get { return (int.Parse(sy1) + 1).ToString(); } }

        // Computed Properties
        public string Indicator { get { return indicator + ":"; } } // For display purposes only.

        public string SchoolYear {

            get {

                // Checking sy1 first keeps sy2, and its int.Parse, from running when no school
                // year is present.
                if (string.IsNullOrEmpty(sy1))
                    return TextUtils.UpperCaseFirst(type);

                return TextUtils.GetSemester(semester, false) + ", S.Y. " + sy1 + "-" + sy2;

            }
        } 

        /// <summary>
        /// Unlike Paid, an empty amount is not defaulted to zero, and double.Parse throws.
        /// </summary>
        public double Amount { get { return double.Parse(amount); } }

        public double Paid { get { return string.IsNullOrEmpty(paid) ? 0 : double.Parse(paid); } }

        /// <summary>
        /// With amount "1500" and no paid value, Paid is 0 and Balance is 1500.
        /// </summary>
        public double Balance { get { return Amount - Paid; } }

        public string Reason { get { return TextUtils.UpperCaseFirst(reason); } }

        public string Description { get { return string.IsNullOrEmpty(description) ? Reason : description; } } 

        public string BalanceType { get { return TextUtils.UpperCaseFirst(type); } }

        public bool HasDetails { get { return !string.IsNullOrEmpty(officialReceipt); } }

        public string ORNumber { get { return string.IsNullOrEmpty(officialReceipt) ? "####" : officialReceipt; } }

        private DateTime tempDate { get { return Convert.ToDateTime(date); } }

        /// <summary>
        /// The empty check runs first, so tempDate's Convert.ToDateTime is only reached for a
        /// non-empty string.
        /// </summary>
        public string Date { get { return string.IsNullOrEmpty(date) ? "- - -" : TextUtils.DateToString(tempDate, "MM/dd/yyyy"); } }

        /// <summary>
        /// The "#,0.00" format groups thousands and keeps two decimals, so 1234.5 becomes "PHP
        /// 1,234.50", with separators following the current culture.
        /// </summary>
        public string GetBalance { get { return "PHP " + Balance.ToString("#,0.00"); } }

        public string GetAmount { get { return "PHP " + Amount.ToString("#,0.00"); } }

        public string GetPaid { get { return "PHP " + Paid.ToString("#,0.00"); } }

        public string RefNo { get { return "Ref.No: " + refNo; } }
        public string LastUpdated { get; set; }

        public StudentModel Student { get; set; }


    }
}
