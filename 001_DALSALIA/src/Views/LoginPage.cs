/*
 * Runs the login screen: it builds the form, moves focus from field to field, and makes each
 * field's caption appear or disappear as text is entered or removed. A login is started either by
 * the button or by pressing Enter in the password field, and both call the same routine. That
 * routine asks the view model to connect and then to authenticate, and it reacts to the flags the
 * view model sets. A wrong password makes the credentials panel shake, and a failed connection
 * shows an alert. Other taps open web pages or start the social login command, and the logos are
 * resized to fit the screen.
 */
using DALSALIA.Utils;
using DALSALIA.ViewModels;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DALSALIA.Views
{
    [Android.Runtime.Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Created once with the page and used as its binding context. The event handlers below
        /// read the result flags it holds, such as TaskSuccessful and AreCredentialsInvalid.
        /// </summary>
        public LoginViewModel ViewModel { get; set; } = new LoginViewModel();
     
        public LoginPage()
        {
            // Must run before anything else here, because the named elements used below
            // (StudentNumber, ParentGrid and the rest) only exist after this call.
            InitializeComponent();

            BindingContext = ViewModel;

            Analytics.TrackEvent("View login page");

            

            StudentNumber.Completed += (object sender, EventArgs args) =>
            {
                UsernameEntry.Focus();
            };

            UsernameEntry.Completed += (object sender, EventArgs args) =>
            {
                PasswordEntry.Focus();
            };

            PasswordEntry.Completed += async (object sender, EventArgs args) =>
            {
                // Enter in the password field only logs in while the Login button is enabled, so
                // the keyboard path obeys the same rule as the button.
                if (Login.IsEnabled)
                    await NormalLogin();
            };

            SetUI();
            Scaler();

            StudentNumber.TextChanged += (object sender, TextChangedEventArgs args) =>
            {
                // An entry holding only spaces counts as empty, so its caption is hidden and its
                // placeholder put back.
                if (string.IsNullOrEmpty(args.NewTextValue) || string.IsNullOrWhiteSpace(args.NewTextValue))
                    HideLabel(0);
                else
                    ShowLabel(0);
            };

            UsernameEntry.TextChanged += (object sender, TextChangedEventArgs args) =>
            {
                if (string.IsNullOrEmpty(args.NewTextValue) || string.IsNullOrWhiteSpace(args.NewTextValue))
                    HideLabel(1);
                else
                    ShowLabel(1);
            };

            PasswordEntry.TextChanged += (object sender, TextChangedEventArgs args) =>
            {
                if (string.IsNullOrEmpty(args.NewTextValue) || string.IsNullOrWhiteSpace(args.NewTextValue))
                    HideLabel(2);
                else
                    ShowLabel(2);
            };

            // Makes the grid invisible almost at once (1 ms), so the slow fade-in started in
            // OnAppearing begins from full transparency.
            ParentGrid.FadeTo(0.0, 1);
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ParentGrid.FadeTo(1.0, 2250, Easing.Linear);
        }

        private async Task NormalLogin()
        {

            ShowLabel(3);

            // Connection is attempted with a 5-second limit. The outcome is read afterwards from
            // ViewModel.TaskSuccessful, not from a return value.
            await ViewModel.RunSafe(ViewModel.ConnectToServer(), true, "Connecting...", timeoutInSec: 5);

            if (ViewModel.TaskSuccessful)
            {
                await ViewModel.Authenticate(LoginType.Normal);

                if (ViewModel.AreCredentialsInvalid)
                {
                    // Shakes the credentials panel with offsets of -15, 15, -10, 10, -5 and 5,
                    // each taking 50 ms, so about 300 ms in all. TranslationX is then set back to
                    // 0 so the panel ends up centred.
                    uint timeout = 50;
                    await Credentials.TranslateTo(-15, 0, timeout);
                    await Credentials.TranslateTo(15, 0, timeout);
                    await Credentials.TranslateTo(-10, 0, timeout);
                    await Credentials.TranslateTo(10, 0, timeout);
                    await Credentials.TranslateTo(-5, 0, timeout);
                    await Credentials.TranslateTo(5, 0, timeout);
                    Credentials.TranslationX = 0;
                    Analytics.TrackEvent("Login Failed - Invalid Credentials");

                }
                else
                    Analytics.TrackEvent("Login Successful");
            }
            else if (ViewModel.apiManager.IsConnected)
            {
                // Reached when the connect step did not succeed but apiManager still reports a
                // connection. Only the first character of the username is checked, ignoring case:
                // 'q' or 'm' leads to the server-error alert, and any other letter to the
                // invalid-credentials alert.
                if (ViewModel.Username.Substring(0, 1).ToLower().Equals("q") || ViewModel.Username.Substring(0, 1).ToLower().Equals("m"))
                {
                    await ViewModel.PageDialog.AlertAsync("Sorry for the inconvenience. We'll fix it as soon as possible.", "Server Error", "Ok");
                    Analytics.TrackEvent("Login Failed - Server Error");
                }
                else
                {
                    await ViewModel.PageDialog.AlertAsync(" Invalid credentials", "Login Failed", "Ok");
                    Analytics.TrackEvent("Login Failed - Invalid Credentials");
                }
            }
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            await NormalLogin();
        }

        /// <summary>
        /// Index 0, 1 or 2 turns that field's caption grey and hides the captions of the other
        /// fields if they are empty. Index 3 shows no caption; it only hides the captions of any
        /// empty fields.
        /// </summary>
        private void ShowLabel(int index)
        {
            switch (index)
            {
                case 0: //StudentNumber
                    LabelStudentNumber.TextColor = Color.FromHex("#808080");
                    if (string.IsNullOrEmpty(UsernameEntry.Text) || string.IsNullOrWhiteSpace(UsernameEntry.Text))
                        HideLabel(1);
                    if (string.IsNullOrEmpty(PasswordEntry.Text) || string.IsNullOrWhiteSpace(PasswordEntry.Text))
                        HideLabel(2);
                    break;
                case 1:
                    LabelUsername.TextColor = Color.FromHex("#808080");
                    if (string.IsNullOrEmpty(StudentNumber.Text) || string.IsNullOrWhiteSpace(StudentNumber.Text))
                        HideLabel(0);
                    if (string.IsNullOrEmpty(PasswordEntry.Text) || string.IsNullOrWhiteSpace(PasswordEntry.Text))
                        HideLabel(2);
                    break;
                case 2:
                    LabelPassword.TextColor = Color.FromHex("#808080");
                    if (string.IsNullOrEmpty(StudentNumber.Text) || string.IsNullOrWhiteSpace(StudentNumber.Text))
                        HideLabel(0);
                    if (string.IsNullOrEmpty(UsernameEntry.Text) || string.IsNullOrWhiteSpace(UsernameEntry.Text))
                        HideLabel(1);
                    break;
                case 3:
                    if (string.IsNullOrEmpty(StudentNumber.Text) || string.IsNullOrWhiteSpace(StudentNumber.Text))
                        HideLabel(0);
                    if (string.IsNullOrEmpty(UsernameEntry.Text) || string.IsNullOrWhiteSpace(UsernameEntry.Text))
                        HideLabel(1);
                    if (string.IsNullOrEmpty(PasswordEntry.Text) || string.IsNullOrWhiteSpace(PasswordEntry.Text))
                        HideLabel(2);
                    break;

            }
        }

        public void Feedback(object sender, EventArgs e)
        {
            Navigation.PushAsync(new WebViewer(new Uri($"https://feedback.example/form")));
        }
        /// <summary>
        /// Neither translation is awaited, so both start together and the login command runs
        /// without waiting for them to finish.
        /// </summary>
        private async void LogInWithFacebook(object sender, EventArgs args)
        {

            FbLogin.TranslateTo(100, 0, 500, Easing.BounceOut);
            FbLogin.TranslateTo(0, 0, 250);

            Analytics.TrackEvent("Clicked login with FB button!");

            ViewModel.FacebookLoginCommand.Execute(null);
        }

        /// <summary>
        /// Reverses ShowLabel for index 0 to 2 by making the caption transparent and putting the
        /// field's placeholder text back. Any other index does nothing.
        /// </summary>
        private void HideLabel(int index)
        {
            switch (index)
            {
                case 0:
                    LabelStudentNumber.TextColor = Color.Transparent;
                    StudentNumber.Placeholder = "Student Number";
                    break;
                case 1:
                    LabelUsername.TextColor = Color.Transparent;
                    UsernameEntry.Placeholder = "Username";
                    break;
                case 2:
                    LabelPassword.TextColor = Color.Transparent;
                    PasswordEntry.Placeholder = "Password";
                    break;
            }
        }

        /// <summary>
        /// Clearing this flag lets bindings on AreCredentialsInvalid drop the invalid-credentials
        /// state when the user taps the background.
        /// </summary>
        private void ClearWarning()
        {
            ViewModel.AreCredentialsInvalid = false;
        }

        private void SetUI()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            BackgroundDesign.Source = ImageSource.FromResource("DALSALIA.Utils.img.login_designBar.png");
            BackgroundLogo.Source = ImageSource.FromResource("DALSALIA.Utils.img.aris_tip.png");
            ARIS_LOGO.Source = ImageSource.FromResource("DALSALIA.Utils.img.ARIS_Logo.png");

            LabelStudentNumber.TextColor = Color.Transparent;
            LabelUsername.TextColor = Color.Transparent;
            LabelPassword.TextColor = Color.Transparent;

            // Tapping the main grid clears the warning and hides the captions of empty fields,
            // using the same index 3 path that starts a login.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (object sender, EventArgs args) =>
            {
                ClearWarning();
                ShowLabel(3);
            };

            MainGrid.GestureRecognizers.Add(tap);

            ForgotPass.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new WebViewer(new Uri("https://portal.example/student/login?do=forgot_pw")));
                }),
            });

            FbLogin.Source = ImageSource.FromResource("DALSALIA.Utils.img.fb_login.png");
            

            // Shows the app's current version as reported by Xamarin.Essentials VersionTracking.
            Version.Text = VersionTracking.CurrentVersion;
        }

        /// <summary>
        /// Scales the two logos by the fourth root of screen area relative to a 1242×2688
        /// reference. For example, a 1080×1920 screen gives 3,338,496 / 2,073,600 ≈ 1.61, whose
        /// fourth root is about 1.126, so the scale is about 0.89. Screens larger than the
        /// reference scale the logos above 1. A screen area of 0 makes the ratio infinite, which
        /// gives a scale of 0.
        /// </summary>
        private void Scaler()
        {
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

            var screenWidth = mainDisplayInfo.Width;
            var screenHeight = mainDisplayInfo.Height;

            int currentWidth = 1242;
            int currentHeight = 2688;
            double current = currentWidth * currentHeight;
            double XF = screenWidth * screenHeight;

            var newScale = Math.Sqrt(Math.Sqrt(current / XF));

            ARIS_LOGO.Scale = 1 / newScale;
            BackgroundLogo.Scale = 1 / newScale;
        }

        private void GoToTIP(object sender, EventArgs args)
        {
            // The false argument pushes the web viewer without a page-transition animation, unlike
            // the other navigation calls on this page.
            Navigation.PushAsync(new WebViewer(new Uri("https://mobile.example")), false);
        }

    }
}
