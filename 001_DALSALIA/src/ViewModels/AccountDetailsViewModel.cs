/*
 * Shows a student's account details and links or unlinks a Facebook account for the student.
 * UpdateStudentInfo copies the student record from realm into bindable properties and then wires
 * the Facebook commands through SetUpFB. Linking goes from FacebookLogin to the OnLoginCompleted
 * callback and then to AddFbId. Unlinking asks for confirmation and opens a CredentialsPopUp bound
 * to this view model, whose Password property DeleteFbId sends. After a successful server change,
 * both paths reload the data through ExecuteRefreshStudentInfo, which runs UpdateStudentInfo
 * again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DALSALIA.Contracts;
using DALSALIA.Models;
using DALSALIA.Utils;
using DALSALIA.Views;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Refit;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public class AccountDetailsViewModel : BaseViewModel
    {
        #region variable declaration
        private string btnText;
        private string _password;

        private string name;
        private string sid;
        private string uid;
        private string program;
        private string yearLevel;
        private string schoolYearSem;
        private string enrollmentStatus;
        private string lastUpdate;

        private bool linkedToFB;
        private bool notLinkedToFB;

        private ImageSource profImg;

        private Color statusColor;
        #endregion

        #region properties
        public bool IsNotLinkedToFB
        {
            set { notLinkedToFB = value; OnPropertyChanged(nameof(IsNotLinkedToFB)); }
            get { return notLinkedToFB; }
        }

        /// <summary>
        /// The setter keeps IsNotLinkedToFB as the inverse of this value, so views can bind to
        /// either flag. It also resets BtnTextFb to "Link to Facebook" on every set, including when
        /// the value is true.
        /// </summary>
        public bool IsLinkedToFB
        {
            set
            {
                linkedToFB = value;
                IsNotLinkedToFB = !linkedToFB;
                BtnTextFb = $"Link to Facebook";
                OnPropertyChanged(nameof(IsLinkedToFB));
            }
            get { return linkedToFB; }
        }

        public string BtnTextFb
        {
            set { btnText = value; OnPropertyChanged(nameof(BtnTextFb)); }
            get { return btnText; }
        }

        public string StudentName
        {
            set { name = value; OnPropertyChanged(nameof(StudentName));  }
            get { return name; }
        }

        public string Username
        {
            set { uid = value; OnPropertyChanged(nameof(Username)); }
            get { return uid; }
        }

        public string StudentNumber
        {
            set { sid = value; OnPropertyChanged(nameof(StudentNumber)); }
            get { return sid; }
        }

        public string Program
        {
            set { program = value; OnPropertyChanged(nameof(Program)); }
            get { return program; }
        }

        public string YearLevel
        {
            set { yearLevel = value; OnPropertyChanged(nameof(YearLevel)); }
            get { return yearLevel; }
        }

        public string SchoolYearSem
        {
            set { schoolYearSem = value; OnPropertyChanged(nameof(SchoolYearSem)); }
            get { return schoolYearSem; }
        }

        public string Status
        {
            set { enrollmentStatus = value; OnPropertyChanged(nameof(Status)); }
            get { return enrollmentStatus; }
        }

        public Color StatusColor
        {
            set { statusColor = value; OnPropertyChanged(nameof(StatusColor)); }
            get { return statusColor; }
        }

        /// <summary>
        /// Logs out first and ignores any exception from that, so each login starts without a
        /// previous session. If _facebookService is null, neither call runs and no login happens.
        /// </summary>
        private void FacebookLogin()
        {
            try
            {
                FacebookLogout();
            }
            catch (Exception)
            {
            }

            _facebookService?.Login(OnLoginCompleted);
        }

        private void FacebookLogout()
        {
            // IsLoggedIn is cleared even when no Facebook service is available.
            _facebookService?.Logout();
            IsLoggedIn = false;
        }

        public string Password
        {
            set { _password = value; OnPropertyChanged(nameof(Password)); }
            get { return _password; }
        }

        /// <summary>
        /// Every value, including the action name, is passed through TextUtils.ProtectString before
        /// it is sent. Password must already be set, normally through the credentials popup.
        /// </summary>
        public async Task DeleteFbId()
        {

            var request = new System.Collections.Generic.Dictionary<string, object>
            {
                {"do_action", TextUtils.ProtectString("delete_fb_id")},
                {"password", TextUtils.ProtectString(Password)},
                {"student_number",TextUtils.ProtectString(sid) },
                {"user_id", TextUtils.ProtectString(uid) }
            };

            FacebookResponseModel response = await apiManager.UnlinkFacebook(request);

            // The details are refreshed before the alert appears, so the screen shows the unlinked
            // state behind it.
            if (response != null && response.success)
            {
                await ExecuteRefreshStudentInfo();
                PageDialog.Alert(response.message, "Succcess!", "Ok");
            }
            else
            {
                // A null response is treated as a server error. A response with success false
                // shows a fixed validation message instead of response.message.
                var message = response != null ? "\nValidation failed." : "Sorry for the inconvenience. We'll fix it as soon as possible.";
                var caption = response != null ? "Cannot Unlink!" : "Server Error!";
                PageDialog.Alert(message, caption, "Ok");
            }
        }

        public async Task AddFbId(string fbId)
        {
            var request = new System.Collections.Generic.Dictionary<string, object>
            {
                {"do_action", TextUtils.ProtectString("update_fb_id")},
                {"student_number",TextUtils.ProtectString(sid) },
                {"user_id", TextUtils.ProtectString(uid) },
                {"fb_id", TextUtils.ProtectString(fbId)  }
            };

            // The fbId comes from the logged-in FacebookUser and is sent together with the student
            // number and the user id.
            FacebookResponseModel response = await apiManager.LinkToFacebook(request);

            if (response != null && response.success)
            {
                await RunSafe(ExecuteRefreshStudentInfo(), false);
                // This must run after the refresh, because UpdateStudentInfo sets IsLinkedToFB and
                // that resets the button text to "Link to Facebook".
                BtnTextFb = $"Linked as {FacebookUser.FirstName} {FacebookUser.LastName}";
                PageDialog.Alert("You can now login to ARIS mobile using the linked Facebook Account.", "Success!", "Ok");
            }
            else
            {
                // Unlike DeleteFbId, a failed response here shows the server's own message.
                var message = response != null ? response.message : "Sorry for the inconvenience. We'll fix it as soon as possible.";
                var caption = response != null ? "Linking Failed!" : "Server Error!";
                PageDialog.Alert(message, caption, "Ok");
            }
        }
        private async Task UnlinkFacebook(Page parent)
        {
            if (await PageDialog.ConfirmAsync("If you unlink, you won't be able to login using Facebook until you link this ARIS account to a Facebook account.", "Unlink Facebook account?", "Unlink", "Cancel"))
            {
                // The password is cleared so the popup starts with an empty field.
                Password = string.Empty;
                await parent.Navigation.PushPopupAsync(new CredentialsPopUp(this));
            }
        }

        /// <summary>
        /// This is the callback passed to _facebookService.Login. On success it stores the user,
        /// marks IsLoggedIn and links the user's Id while the "Updating..." loader shows.
        /// </summary>
        private async void OnLoginCompleted(FacebookUser facebookUser, Exception exception)
        {
            if (exception == null)
            {
                FacebookUser = facebookUser;
                string fbId = FacebookUser.Id;
                IsLoggedIn = true;

                await RunSafe(AddFbId(fbId),loaderText:"Updating...");
            }
            else
            {
                // The error is reported to App Center. The alert task is discarded, so the
                // callback does not wait for the user to dismiss it.
                Crashes.TrackError(exception);
                _ = Application.Current.MainPage.DisplayAlert("Error", exception.Message, "OK");
            }
        }
        #endregion

        #region commands
        public System.Windows.Input.ICommand RefreshStudentInfo { get; set; }

        public Command UnlinkFacebookAccount { set; get; }
        #endregion

        public StudentModel student { get; set; }

        /// <summary>
        /// The student data and the Facebook commands are set up before the refresh command is
        /// created.
        /// </summary>
        public AccountDetailsViewModel() : base()
        {
            UpdateStudentInfo();

            RefreshStudentInfo = new Command(async () => {
                await RunSafe(ExecuteRefreshStudentInfo());
            });

            TimeSpan time = TimeSpan.FromMinutes(1);
            // Because the callback returns true, the timer repeats every minute for as long as the
            // app runs. The update is sent to the main thread because it raises PropertyChanged
            // for a bound property.
            Device.StartTimer(time, () => {
                Device.BeginInvokeOnMainThread(GetLatestUpdate);
                return true;
            });
        }

        public string LastUpdate
        {
            set { lastUpdate = value; OnPropertyChanged(nameof(LastUpdate)); }
            get { return lastUpdate; }
        }

        public ImageSource ProfileImg
        {
            set { profImg = value; OnPropertyChanged(nameof(ProfileImg)); }
            get { return profImg; }
        }

        private void GetLatestUpdate()
        {
            // The StudentModel type name and the current text are passed in, and the result
            // replaces LastUpdate.
            LastUpdate = TextUtils.GetUpdateInfo(typeof(StudentModel).ToString(), LastUpdate);
        }

        private void UpdateStudentInfo()
        {
            // This expects realm to hold a student record. Each following property set raises its
            // own PropertyChanged.
            student = realm.GetStudent();
            StudentName = student.FullName;
            Program = student.ProgramAndCurriculumYear;
            StudentNumber = student.id;
            YearLevel = student.CurrentYearLevel;
            SchoolYearSem = student.CurrentSchoolYearAndSemester;
            Status = student.enrollmentStatus;
            Username = student.username;
            // The status color is computed from Status after Status has been assigned.
            StatusColor = TextUtils.GetEnrollmentStatusColor(Status);
            ProfileImg = student.Photo;
            // A null or empty facebookId counts as not linked.
            IsLinkedToFB = !string.IsNullOrEmpty(student.facebookId);
            GetLatestUpdate();
            // SetUpFB runs on every refresh, so the service and the commands are replaced each
            // time.
            SetUpFB();
        }

        private void SetUpFB()
        {
            _facebookService = DependencyService.Get<IFacebookService>(DependencyFetchTarget.GlobalInstance);
            Message = "Xamarin Forms Facebook Login";

            FacebookLoginCommand = new Command(FacebookLogin);
            FacebookLogoutCommand = new Command(FacebookLogout);
            // The command parameter is cast to Page, so binding anything else throws an
            // InvalidCastException.
            UnlinkFacebookAccount = new Command(async (parent) => {
                await UnlinkFacebook((Page)parent);
            });
        }

        public async Task ExecuteRefreshStudentInfo()
        {
            Loader loader = new Loader();
            // If Loader.RefreshStudentInfo returns false, the current values stay and a one-second
            // toast is shown.
            if (await loader.RefreshStudentInfo())
            {
                UpdateStudentInfo();
            }
            else
            {
                PageDialog.Toast("Update failed, please try again later",TimeSpan.FromSeconds(1));
            }
        }

        

    }
}
