/*
 * Holds one assessed-amount row from JSON; the private amount text is parsed as a double and then
 * reformatted for display.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DALSALIA.Models
{
    public class AssessedAmountModel
    {
        [JsonProperty("amount")]
        private string _amount { get; set; }

        [JsonProperty("account")]
        public string Description { get; set; }

        [JsonProperty("indicator")]
        public string Indicator { get; set; }

        public double amountd => double.Parse(_amount);

        /// <summary>
        /// For example, 1234.5 becomes 1,234.50 in a culture that uses comma grouping.
        /// </summary>
        public string Amount => amountd.ToString("0,0.00");

        public Color RowColor { get; set; }
    }
}
