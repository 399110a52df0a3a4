/*
 * Turns a student's stored balance records into display data: current-term rows, enrollment and
 * debit rows, all other rows, per-instalment amounts, and totals formatted as "PHP" strings. The
 * constructor reads stored records through GetPaymentDetails. When none are stored and IsBusy is
 * false, it executes LoadDataCommand, which awaits Loader.LoadStudentsBalance, reads storage
 * again, then refreshes UpdatedInfo and the current-term totals. SetBalanceProperties takes an
 * origin number and fills TotalAmount, TotalPaid and TotalBalance from one row set, setting a Show
 * flag that also drives IsDataAvailable. A repeating one-minute timer refreshes UpdatedInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using DALSALIA.Utils;
using DALSALIA.Models;

using Xamarin.Forms;

using System.Threading.Tasks;
using System.ComponentModel;

namespace DALSALIA.ViewModels
{
    public class StudentBalanceViewModel : BaseViewModel
    {
        /// <summary>
        /// Read once in the constructor; its id prefix, currentSemester and currentSchoolYear
        /// decide which stored records count as the current term.
        /// </summary>
        public StudentModel student;
        public ObservableCollection<StudentBalanceModel> PaymentDetails { get; set; }
        public ObservableCollection<StudentBalanceModel> EnrollmentPaymentDetails { get; set; }
        public ObservableCollection<StudentBalanceModel> OtherPaymentDetails { get; set; }
        public ObservableCollection<EnrollmentModel> CurrentSemPaymentDetails { get; set; }

        public Command LoadDataCommand { get; set; }

        private string _totalAmount;
        private string _totalPaid;
        private string _totalBalance;

        private string _currentTotalDue;
        private string _currentTotalBalance;
        private string _currentTotalPaid;

        /// <summary>
        /// Running sums that SetBalanceProperties resets and refills on each call; the Total
        /// strings are formatted from them.
        /// </summary>
        private double _totalAmountD;
        private double _totalPaidD;
        private double _totalBalanceD;
        private bool _isDataAvailable;
        private bool _isDataNotAvailable;

        private bool _showCurrent;
        private bool _showEnrollment;
        private bool _showOthers;

        private string _updatedBalanceInfo;

        private string _downPaymentDue;
        private string _downPaymentPaid;
        private string _downPaymentBalance;

        private string _prelimDue;
        private string _prelimPaid;
        private string _prelimBalance;

        private string _midtermDue;
        private string _midtermPaid;
        private string _midtermBalance;

        private string _finalsDue;
        private string _finalsPaid;
        private string _finalsBalance;

        /// <summary>
        /// The setter also sets IsDataNotAvailable to the opposite value, so the two never disagree
        /// after a set.
        /// </summary>
        public bool IsDataAvailable
        {
            get
            {
                return _isDataAvailable;
            }
            set
            {
                _isDataAvailable = value;
                IsDataNotAvailable = !_isDataAvailable;
                OnPropertyChanged("IsDataAvailable");
            }
        }
        /// <summary>
        /// Each Show flag copies its value into IsDataAvailable, so whichever of ShowCurrent,
        /// ShowEnrollment or ShowOthers was set last decides it.
        /// </summary>
        public bool ShowCurrent
        {
            get
            {
                return _showCurrent;
            }
            set
            {
                _showCurrent = value;
                IsDataAvailable = _showCurrent;
                OnPropertyChanged("ShowCurrent");
            }
        }
        public bool ShowEnrollment
        {
            get
            {
                return _showEnrollment;
            }
            set
            {
                _showEnrollment = value;
                IsDataAvailable = _showEnrollment;
                OnPropertyChanged("ShowEnrollment");
            }
        }
        public bool ShowOthers
        {
            get
            {
                return _showOthers;
            }
            set
            {
                _showOthers = value;
                IsDataAvailable = _showOthers;
                OnPropertyChanged("ShowOthers");
            }
        }
        public bool IsDataNotAvailable
        {
            get
            {
                return _isDataNotAvailable;
            }
            set
            {
                _isDataNotAvailable = value;
                OnPropertyChanged("IsDataNotAvailable");
            }
        }

        /// <summary>
        /// Order matters here. The collections must exist before GetPaymentDetails fills them.
        /// LoadDataCommand must be assigned before GetPaymentDetails runs, because that method
        /// executes the command when storage holds no records.
        /// </summary>
        public StudentBalanceViewModel()
        {
            PaymentDetails = new ObservableCollection<StudentBalanceModel>();
            EnrollmentPaymentDetails = new ObservableCollection<StudentBalanceModel>();
            OtherPaymentDetails = new ObservableCollection<StudentBalanceModel>();
            CurrentSemPaymentDetails = new ObservableCollection<EnrollmentModel>();

            IsDataAvailable = false;

            student = realm.GetStudent(null);

            LoadDataCommand = new Command(async (param) =>
            {
                // Shown while the load runs, until UpdateBalanceInfo passes it to
                // TextUtils.GetUpdateInfo and stores the result.
                UpdatedInfo = "•••";
                await RunSafe(ExecuteLoadDataCommand());

                // ExecuteLoadDataCommand has already re-read the records, so these two calls
                // refresh the text and the current-term totals from the new data.
                UpdateBalanceInfo();
                GetCurrentSemTotals();
                return;
            });
            GetPaymentDetails();
            UpdateBalanceInfo();
            GetCurrentSemTotals();

            // re-update every minute
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                Device.BeginInvokeOnMainThread(UpdateBalanceInfo);
                return true; // True = Repeat again, False = Stop the timer
            });
        }

        public string CurrentSemTotalDue
        {
            get { return _currentTotalDue; }
            private set
            {
                _currentTotalDue = value;
                OnPropertyChanged("CurrentSemTotalDue");
            }
        }
        public string CurrentSemTotalBalance
        {
            get { return _currentTotalBalance; }
            private set
            {
                _currentTotalBalance = value;
                OnPropertyChanged("CurrentSemTotalBalance");
            }
        }
        public string CurrentSemTotalPaid
        {
            get { return _currentTotalPaid; }
            private set
            {
                _currentTotalPaid = value;
                OnPropertyChanged("CurrentSemTotalPaid");
            }
        }
        public string TotalAmount
        {
            get { return _totalAmount; }
            private set
            {
                _totalAmount = value;
                OnPropertyChanged("TotalAmount");
            }
        }
        public string TotalPaid
        {
            get { return _totalPaid; }
            private set
            {
                _totalPaid = value;
                OnPropertyChanged("TotalPaid");
            }
        }
        public string TotalBalance
        {
            get { return _totalBalance; }
            private set
            {
                _totalBalance = value;
                OnPropertyChanged("TotalBalance");
            }
        }

        /// <summary>
        /// Each instalment getter returns "PHP 00.00" while its field is null or empty, that is,
        /// until SetPaymentDetails has seen a row with the matching description.
        /// </summary>
        public string PrelimDue
        {
            get
            {
                if (!string.IsNullOrEmpty(this._prelimDue))
                {
                    return _prelimDue;
                }
                return "PHP 00.00";
            }
            private set
            {
                _prelimDue = value;
                OnPropertyChanged("PrelimDue");
            }
        }
        public string PrelimBalance
        {
            get
            {
                if (!string.IsNullOrEmpty(this._prelimBalance))
                {
                    return _prelimBalance;
                }
                return "PHP 00.00";
            }
            private set
            {
                _prelimBalance = value;
                OnPropertyChanged("PrelimBalance");
            }
        }
        public string PrelimPaid
        {
            get
            {
                if (!string.IsNullOrEmpty(this._prelimPaid))
                {
                    return _prelimPaid;
                }
                return "PHP 00.00";
            }
            private set
            {
                _prelimPaid = value;
                OnPropertyChanged("PrelimPaid");
            }
        }

        public string MidtermDue
        {
            get
            {
                if (!string.IsNullOrEmpty(this._midtermDue))
                {
                    return _midtermDue;
                }
                return "PHP 00.00";
            }
            private set
            {
                _midtermDue = value;
                OnPropertyChanged("MidtermDue");
            }
        }
        public string MidtermBalance
        {
            get
            {
                if (!string.IsNullOrEmpty(this._midtermBalance))
                {
                    return _midtermBalance;
                }
                return "PHP 00.00";
            }
            private set
            {
                _midtermBalance = value;
                OnPropertyChanged("MidtermBalance");
            }
        }
        public string MidtermPaid
        {
            get
            {
                if (!string.IsNullOrEmpty(this._midtermPaid))
                {
                    return _midtermPaid;
                }
                return "PHP 00.00";
            }
            private set
            {
                _midtermPaid = value;
                OnPropertyChanged("MidtermPaid");
            }
        }

        public string FinalsDue
        {
            get
            {
                if (!string.IsNullOrEmpty(this._finalsDue))
                {
                    return _finalsDue;
                }
                return "PHP 00.00";
            }
            private set
            {
                _finalsDue = value;
                OnPropertyChanged("FinalsDue");
            }
        }
        public string FinalsBalance
        {
            get
            {
                if (!string.IsNullOrEmpty(this._finalsBalance))
                {
                    return _finalsBalance;
                }
                return "PHP 00.00";
            }
            private set
            {
                _finalsBalance = value;
                OnPropertyChanged("FinalsBalance");
            }
        }
        public string FinalsPaid
        {
            get
            {
                if (!string.IsNullOrEmpty(this._finalsPaid))
                {
                    return _finalsPaid;
                }
                return "PHP 00.00";
            }
            private set
            {
                _finalsPaid = value;
                OnPropertyChanged("FinalsPaid");
            }
        }

        public string DownPaymentDue
        {
            get
            {
                if (!string.IsNullOrEmpty(this._downPaymentDue))
                {
                    return _downPaymentDue;
                }
                return "PHP 00.00";
            }
            private set
            {
                _downPaymentDue = value;
                OnPropertyChanged("DownPaymentDue");
            }
        }
        public string DownPaymentBalance
        {
            get
            {
                if (!string.IsNullOrEmpty(this._downPaymentBalance))
                {
                    return _downPaymentBalance;
                }
                return "PHP 00.00";
            }
            private set
            {
                _downPaymentBalance = value;
                OnPropertyChanged("DownPaymentBalance");
            }
        }
        public string DownPaymentPaid
        {
            get
            {
                if (!string.IsNullOrEmpty(this._downPaymentPaid))
                {
                    return _downPaymentPaid;
                }
                return "PHP 00.00";
            }
            private set
            {
                _downPaymentPaid = value;
                OnPropertyChanged("DownPaymentPaid");
            }
        }

        public string UpdatedInfo
        {
            get { return _updatedBalanceInfo; }
            set
            {
                _updatedBalanceInfo = value;
                OnPropertyChanged("UpdatedInfo");
            }
        }

        private void UpdateBalanceInfo()
        {
            // The model's type name and the current text go in, and the returned text replaces
            // UpdatedInfo.
            UpdatedInfo = TextUtils.GetUpdateInfo(typeof(StudentBalanceModel).ToString(), UpdatedInfo);
        }

        /// <summary>
        /// Only the exact descriptions "Downpayment", "Prelim", "Midterm" and "Finals" are used;
        /// any other row changes nothing. A later row with the same description overwrites an
        /// earlier one's values.
        /// </summary>
        private void SetPaymentDetails(EnrollmentModel data)
        {
            switch (data.Description)
            {
                case "Downpayment":
                    DownPaymentDue = data.GetDue;
                    DownPaymentPaid = data.GetPaid;
                    DownPaymentBalance = data.GetBalance;
                    break;
                case "Prelim":
                    PrelimDue = data.GetDue;
                    PrelimPaid = data.GetPaid;
                    PrelimBalance = data.GetBalance;
                    break;
                case "Midterm":
                    MidtermDue = data.GetDue;
                    MidtermPaid = data.GetPaid;
                    MidtermBalance = data.GetBalance;
                    break;
                case "Finals":
                    FinalsDue = data.GetDue;
                    FinalsPaid = data.GetPaid;
                    FinalsBalance = data.GetBalance;
                    break;
            }
        }

        /// <summary>
        /// Sums the raw amounts of the current-term rows. The "0,0.00" format groups thousands and
        /// keeps at least two integer digits: 1234.5 gives "PHP 1,234.50" and 0 gives "PHP 00.00",
        /// both with the current culture's separators.
        /// </summary>
        public void GetCurrentSemTotals()
        {
            double tPaid = 0;
            double tDue = 0;
            double tBalance = 0;

            foreach(var item in CurrentSemPaymentDetails)
            {
                tPaid += item.Paid;
                tDue += item.Due;
                tBalance += item.Balance;
            }

            CurrentSemTotalBalance = "PHP " + tBalance.ToString("0,0.00");
            CurrentSemTotalDue = "PHP " + tDue.ToString("0,0.00");
            CurrentSemTotalPaid = "PHP " + tPaid.ToString("0,0.00");
        }

        private void GetPaymentDetails()
        {
            // Emptied first, then replaced below by a new collection when records exist; when none
            // exist it stays empty.
            PaymentDetails.Clear();

            var data = realm.GetStudentBalance();

            // With no cached data this starts a server load, which calls back into this method.
            // While that load runs (IsBusy), finding nothing stored starts no further load.
            if(data != null && data.Any())
            {
                PaymentDetails = new ObservableCollection<StudentBalanceModel>(data);

                ObservableCollection<StudentBalanceModel> paymentDetails;

                // Ids starting with "S" keep every record of the current school year (sy1); other
                // ids keep only records matching both the current semester and the school year.
                // The comparison uses the current culture.
                if (student.id.StartsWith("S",StringComparison.CurrentCulture))
                {
                    paymentDetails = new ObservableCollection<StudentBalanceModel>(data.Where(s => s.sy1 == student.currentSchoolYear));
                }
                else
                {
                    paymentDetails = new ObservableCollection<StudentBalanceModel>(data.Where(s => s.semester == student.currentSemester && s.sy1 == student.currentSchoolYear));
                }

                //Current Sem
                var semColor1 = Color.FromHex("#E6E4E1");
                var semColor2 = Color.FromHex("#FFFDFA");
                // Starting from semColor2 makes the first row semColor1, and each row then takes
                // the other color: rows 1, 2 and 3 get #E6E4E1, #FFFDFA, #E6E4E1. The stripes
                // follow the filtered order, since the sort by Order comes afterwards.
                var currentColor = semColor2;

                CurrentSemPaymentDetails.Clear();
                foreach (var item in paymentDetails)
                {
                    // Due is taken from the record's Amount, so current-term sums read Due where
                    // the other row sets read Amount.
                    var dataItem = new EnrollmentModel
                    {
                        Description = item.description,
                        Paid = item.Paid,
                        Due = item.Amount,
                        Balance = item.Balance,
                        RowColor = currentColor == semColor2 ? semColor1 : semColor2,
                        Order = item.order
                    };
                    currentColor = dataItem.RowColor;
                    CurrentSemPaymentDetails.Add(dataItem);
                }

                // Sorts ascending by Order into a new collection instance that replaces the one
                // filled above.
                CurrentSemPaymentDetails = new ObservableCollection<EnrollmentModel>(CurrentSemPaymentDetails.OrderBy(o => o.Order));

                // Each OrderByDescending is a stable sort that becomes the new primary key. The
                // final order is therefore sy1 descending, ties broken by semester descending,
                // then by order descending. Example: rows with (sy1, semester) of (1, 1), (2, 2)
                // and (2, 1) come out as (2, 2), (2, 1), (1, 1).
                EnrollmentPaymentDetails = new ObservableCollection<StudentBalanceModel>(data.Where(s => s.type == "enroll" || s.type == "debit").OrderByDescending(d => d.order).OrderByDescending(d => d.semester).OrderByDescending(d => d.sy1));
                // Every row whose type is neither "enroll" nor "debit", in stored order.
                OtherPaymentDetails = new ObservableCollection<StudentBalanceModel>(data.Where(s => s.type != "enroll" && s.type != "debit"));
            }
            else if (!IsBusy)
            {
                LoadDataCommand.Execute(null);
            }
        }

        /// <summary>
        /// Origin 0 sums the current-term rows and fills the instalment fields, 1 sums the
        /// enrollment and debit rows, and 2 sums the other rows. Any other value leaves all totals
        /// at "PHP 00.00" and IsDataAvailable false.
        /// </summary>
        public void SetBalanceProperties(int origin)
        {
            var dataArray = new List<StudentBalanceModel>();
            // Reset first, so an origin that sets no Show flag ends with IsDataNotAvailable true.
            IsDataAvailable = false;

            // Sums start from zero on each call, so switching origins never carries totals over.
            _totalPaidD = 0;
            _totalPaidD = 0;
            _totalAmountD = 0;
            _totalBalanceD = 0;

            switch (origin)
            {
                case 0: // For current sem balances
                    // With no current-term rows, ShowCurrent becomes false and the totals stay at
                    // zero.
                    if (CurrentSemPaymentDetails.Any())
                    {
                        ShowCurrent = true;
                        foreach (var item in CurrentSemPaymentDetails)
                        {
                            _totalPaidD += item.Paid;
                            _totalAmountD += item.Due;
                            _totalBalanceD += item.Balance;
                            // Fills the matching instalment fields from each row as it is summed.
                            SetPaymentDetails(item);
                        }
                    }
                    else
                    {
                        ShowCurrent = false;
                    }
                    break;

                case 1:
                    // Both of these cases only copy their rows into dataArray; the summing happens
                    // after the switch.
                    dataArray = EnrollmentPaymentDetails.ToList();
                    if(EnrollmentPaymentDetails.Any())
                    {
                        ShowEnrollment = true;
                    }
                    else
                    {
                        ShowEnrollment = false;
                    }
                    break;

                case 2:
                    dataArray = OtherPaymentDetails.ToList();
                    if (OtherPaymentDetails.Any())
                    {
                        ShowOthers = true;
                    }
                    else
                    {
                        ShowOthers = false;
                    }
                    break;
            }

            // Origin 0 is left out because its case already summed the current-term rows. Example:
            // enrollment rows with Amount 1000 and 500.5 give TotalAmount "PHP 1,500.50".
            if(origin != 3 && origin != 0)
            {
                foreach (var item in dataArray)
                {
                    _totalPaidD += item.Paid;
                    _totalAmountD += item.Amount;
                    _totalBalanceD += item.Balance;
                }
            }

            TotalAmount = "PHP " + _totalAmountD.ToString("0,0.00");
            TotalPaid = "PHP " + _totalPaidD.ToString("0,0.00");
            TotalBalance = "PHP " + _totalBalanceD.ToString("0,0.00");
        }

        /// <summary>
        /// Awaits the Loader fetch before re-reading storage, then clears IsBusy so a later empty
        /// read in GetPaymentDetails can start a new load.
        /// </summary>
        public async Task ExecuteLoadDataCommand()
        {
            var loader = new Loader();

            await loader.LoadStudentsBalance();

            GetPaymentDetails();
            IsBusy = false;
        }
    }
}
