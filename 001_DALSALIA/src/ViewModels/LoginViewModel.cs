/*
 * Drives sign-in for two login types: credentials typed into three bound fields, or a Facebook
 * account. The command built in the constructor first asks the server for a host and stores it
 * under the HOST preference, then calls Authenticate, which sends either the fields or the
 * Facebook id through apiManager. On a non-empty reply it saves the first student record to
 * preferences and realm before App.LoadUserData runs. AreCredentialsInvalid is shared state:
 * Authenticate sets it true, the validation result overwrites it, FinalValidation reads it, and
 * any assignment to a field resets it to false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using DALSALIA.Contracts;
using DALSALIA.Models;
using DALSALIA.Utils;
using Com.OneSignal;
using Refit;
using Xamarin.Essentials;
using Xamarin.Forms;
using static DALSALIA.Constants.Endpoint;

namespace DALSALIA.ViewModels
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class LoginViewModel : BaseViewModel
    {
        string _username;
        string _password;
        string _studentNumber;
        string _notification;

        bool _areCredentialsInvalid;
        bool _showLogin;

        public async Task Authenticate(LoginType loginType)
        {
            // Set before any check, so when the normal path stops at the empty-field notice the
            // flag stays true.
            AreCredentialsInvalid = true;

            switch (loginType)
            {
                case LoginType.Normal:
                    Analytics.TrackEvent("Login with ARIS credential");
                    // The tags go out before the field check, so they are sent even when a field
                    // is empty.
                    OneSignal.Current.SendTags(new Dictionary<string, string> { { "AttUID", Username }, { "AttSN", StudentNumber } });
                    // Username and StudentNumber are trimmed by their setters, so spaces alone
                    // arrive here as empty; Password is stored untrimmed, so spaces alone pass
                    // this check.
                    if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(StudentNumber) && !string.IsNullOrEmpty(Password))
                    {
                        // The UserAuthenticated task is created while the argument is built, then
                        // handed to RunSafe with the busy flag and the "Logging in..." text.
                        await RunSafe(UserAuthenticated(loginType), true, "Logging in...");
                    }
                    else
                    {
                        Notification = " All fields are required";
                    }
                    break;
                case LoginType.Facebook:
                    Analytics.TrackEvent("Login with Facebooks");
                    // The Facebook path has no field check; it relies on FacebookUser having been
                    // set by OnLoginCompleted. A failure says the account is not linked.
                    await RunSafe(UserAuthenticated(loginType, "Your Facebook account is not linked to any ARIS Account.\n\nTo link:\n\nLogin (with your ARIS credentials) \n\nMenu -> Account -> Link to Facebook", "Account Not Linked"), true, "Logging in...");
                    break;
            }
        }

        /// <summary>
        /// Each parameter passes through TextUtils.ProtectString. A null or empty reply throws
        /// rather than being saved, so HOST keeps whatever value it had before.
        /// </summary>
        public async Task ConnectToServer()
        {
            var param = new Dictionary<string, object>
            {
                { "do_action",  TextUtils.ProtectString("get_host") },
                { "user_id",  TextUtils.ProtectString(Username) },
                { "upt",  TextUtils.ProtectString("Y") }
            };
            var result = await apiManager.GetHost(param);

            if (!string.IsNullOrEmpty(result))
            {
                Preferences.Set("HOST", result);
            }
            else
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Reads the flag UserAuthenticated has just set. When it is true, this clears IsBusy,
        /// shows the given message and title, and tracks the failure. When it is false, it hands
        /// off to App.LoadUserData, and IsBusy is not cleared here.
        /// </summary>
        async Task FinalValidation(string messsage, string title = "Login Failed")
        {
            if (AreCredentialsInvalid)
            {
                IsBusy = false;
                await PageDialog.AlertAsync(messsage,title);
                Analytics.TrackEvent("Login Failed - Invalid Credentials");
            }
            else
            {
                App.LoadUserData();
            }
        }

        /// <summary>
        /// The message and title only reach FinalValidation. Each caught exception clears IsBusy
        /// and shows an alert: ApiRequestException gets a connection message, while ApiException,
        /// NullReferenceException and TaskCanceledException share one server-error message. Other
        /// exception types propagate to the caller.
        /// </summary>
        async Task UserAuthenticated(LoginType loginType, string message = "Invalid Credentials!", string title = "Login Failed")
        {
            try
            {
                var isAuthenticated = await ValidateCredentials(loginType);
                AreCredentialsInvalid = !isAuthenticated;
                await FinalValidation(message, title);
            }
            catch (ApiRequestException ex)
            {
                IsBusy = false;
                await PageDialog.AlertAsync("Please check your internet connection", 
                    "Can't connect to the server");
            }
            catch (ApiException ex)
            {
                IsBusy = false;
                await PageDialog.AlertAsync("Sorry for the inconvenience. We'll fix it as soon as possible.",
                    "Server Error");
            }
            catch(NullReferenceException ex)
            {
                IsBusy = false;
                await PageDialog.AlertAsync("Sorry for the inconvenience. We'll fix it as soon as possible.", "Server Error");
            }
            catch(TaskCanceledException ex)
            {
                IsBusy = false;
                await PageDialog.AlertAsync("Sorry for the inconvenience. We'll fix it as soon as possible.", "Server Error");
            }
        }

        /// <summary>
        /// Returns true only when the reply holds at least one student, and only the first element
        /// is used. On success, that student's username and id are written to preferences and the
        /// record is stored in realm.
        /// </summary>
        async Task<bool> ValidateCredentials(LoginType loginType)
        {
            List<StudentModel> studentDetails = new List<StudentModel>();

            switch (loginType)
            {
                case LoginType.Normal:
                    var dictNormal = new Dictionary<string, object>
                    {
                        { "do_action", TextUtils.ProtectString("login") },
                        { "student_number", TextUtils.ProtectString(StudentNumber) },
                        { "user_id", TextUtils.ProtectString(Username) },
                        { "password", TextUtils.ProtectString(Password.Trim()) },
                        { "is_beta", TextUtils.ProtectString(Constants.Endpoint.isBeta) }
                    };
                    studentDetails = await apiManager.Action<StudentModel>(dictNormal) as List<StudentModel>;
                    break;
                case LoginType.Facebook:
                    var dictfb = new Dictionary<string, object>
                    {
                        { "do_action", TextUtils.ProtectString("login_using_fb") },
                        { "fb_id",TextUtils.ProtectString(FacebookUser.Id) }
                    };
                    studentDetails = await apiManager.FacebookLogin(dictfb);
                    break;
            }

            if (studentDetails.Count > 0)
            {
                // Username and id are joined by a semicolon; for example, username "u1" and id
                // "42" give "u1;42".
                Preferences.Set("student_number", studentDetails[0].username + ";" + studentDetails[0].id);
                Preferences.Set("user_id", studentDetails[0].username);
                // The realm key is id followed by username, so the same example gives "42u1".
                studentDetails[0].Key = studentDetails[0].id + studentDetails[0].username;
                await realm.Add(studentDetails[0]);
                // The update time is recorded under the StudentModel type name.
                await TextUtils.SetLatestUpdate(typeof(StudentModel).ToString());
                return true;
            }

            return false;
        }

        public string StudentNumber
        {
            get => _studentNumber;
            // Every assignment clears AreCredentialsInvalid, even an unchanged one. A new value is
            // stored trimmed, and LoginBtnListener then recomputes ShowLogin.
            set
            {
                AreCredentialsInvalid = false;
                if (value != _studentNumber)
                {
                    _studentNumber = value.Trim();
                    LoginBtnListener();
                    OnPropertyChanged(nameof(StudentNumber));
                }
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                AreCredentialsInvalid = false;
                if (value != _username)
                {
                    _username = value.Trim();
                    LoginBtnListener();
                    OnPropertyChanged(nameof(Username));
                }
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                AreCredentialsInvalid = false;
                if (value != _password)
                {
                    _password = value;
                    LoginBtnListener();
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public ICommand AuthenticateCommand { get; set; }

        public bool AreCredentialsInvalid
        {
            get { return _areCredentialsInvalid; }
            set
            {
                // Change notification is raised only when the value actually differs.
                if (value == _areCredentialsInvalid)
                    return;
                _areCredentialsInvalid = value;
                OnPropertyChanged(nameof(AreCredentialsInvalid));
            }
        }

        public string Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                _notification = value;
                OnPropertyChanged(nameof(Notification));
            }
        }

        public bool ShowLogin
        {
            get
            {
                return _showLogin;
            }
            set
            {
                _showLogin = value;
                OnPropertyChanged(nameof(ShowLogin));
            }
        }

        /// <summary>
        /// ShowLogin is true only when all three fields contain a non-whitespace character; the
        /// IsNullOrWhiteSpace tests already cover null and empty.
        /// </summary>
        private void LoginBtnListener()
        {
            ShowLogin = !string.IsNullOrEmpty(Username) &&
                !string.IsNullOrEmpty(Password) &&
                !string.IsNullOrEmpty(StudentNumber) &&
                !string.IsNullOrWhiteSpace(Username) &&
                !string.IsNullOrWhiteSpace(Password) &&
                !string.IsNullOrWhiteSpace(StudentNumber);
        }

        /// <summary>
        /// Set from DependencyService in the constructor; the ?. calls skip it when it is null.
        /// </summary>
        private readonly IFacebookService _facebookService;
        public LoginViewModel()
        {
            // The command parameter is cast to LoginType, and Authenticate runs only when the host
            // lookup succeeded. Otherwise, if apiManager reports a connection, a Facebook attempt
            // gets a server-error alert. A normal attempt gets "Invalid credentials" only when
            // Username does not begin with q or m in either case; for other usernames nothing is
            // shown.
            AuthenticateCommand = new Command(async (type) =>
            {
                await RunSafe(ConnectToServer(), true, "Connecting...");

                if (TaskSuccessful)
                {
                    await Authenticate((LoginType)type);
                }
                else if (apiManager.IsConnected)
                {
                    if ((LoginType)type == LoginType.Normal)
                    {
                        if (!Username.Substring(0, 1).ToLower().Equals("q") &&
                            !Username.Substring(0, 1).ToLower().Equals("m"))
                        {
                            await PageDialog.AlertAsync(" Invalid credentials","Login Failed");
                        }
                    }
                    else
                    {
                        await PageDialog.AlertAsync("Sorry for the inconvenience. We'll fix it as soon as possible.",
                            "Server Error");
                    }

                }
            });
            _facebookService = DependencyService.Get<IFacebookService>();
            Message = "Xamarin Forms Facebook Login";
            FacebookLoginCommand = new Command(FacebookLogin);
            FacebookLogoutCommand = new Command(FacebookLogout);
        }

        /// <summary>
        /// Logs out of any earlier session first, ignoring exceptions from that step, then starts
        /// login with OnLoginCompleted as the callback.
        /// </summary>
        private void FacebookLogin()
        {
            try
            {
                FacebookLogout();
            }catch (Exception)
            {

            }
            _facebookService?.Login(OnLoginCompleted);
        }

        private void FacebookLogout()
        {
            _facebookService?.Logout();
            IsLoggedIn = false;
        }

        /// <summary>
        /// On success, stores the user for ValidateCredentials and runs AuthenticateCommand with
        /// LoginType.Facebook, the same host-then-login sequence as a typed login. On error, it
        /// reports to Crashes and shows the message in an alert that is not awaited.
        /// </summary>
        private void OnLoginCompleted(FacebookUser facebookUser, Exception exception)
        {
            if (exception == null)
            {
                FacebookUser = facebookUser;
                AuthenticateCommand.Execute(LoginType.Facebook);
            }
            else
            {
                Crashes.TrackError(exception);
                Application.Current.MainPage.DisplayAlert("Error", exception.Message, "OK");
            }
        }
    }
}
