/*
 * Holds one fee line (due, paid, balance) for a list row, with a row colour, and formats each
 * amount as peso text.
 */
using Xamarin.Forms;

namespace DALSALIA.Models
{
    public class EnrollmentModel
    {
        public string Key { get; set; }
        public string Description { get; set; }
        public double Due { get; set; }
        public double Paid { get; set; }
        public double Balance { get; set; }
        public int Order { get; set; }
        public Color RowColor { get; set; }
        public string GetBalance
        {
            // The "#,0.00" format groups thousands and keeps two decimals: 12345.5 gives "PHP
            // 12,345.50", using the current culture's separators.
            get { return $"PHP {Balance.ToString("#,0.00")}"; }
        }
        public string GetDue
        {
            get { return $"PHP {Due.ToString("#,0.00")}"; }
        }
        public string GetPaid
        {
            get { return $"PHP {Paid.ToString("#,0.00")}"; }
        }
    }
}
