/*
 * Hosts the app's master-detail shell. The constructor sets up a master page kept in a static
 * field and a view model that receives the master's UpdateMenu method as a callback. If the view
 * model reports notNull as false, it sends the user to login, then refreshes the menu and clears
 * stored data through RemoveOutdatedData. NavigateFromMenu turns a menu id into a page pushed onto
 * the Detail page's navigation stack and then hides the master; some of those pages are cached so
 * they are built only once. Logout asks the user to confirm, then runs ClearData through the view
 * model's RunSafe; ClearData wipes the stored student number, pops modal pages, detaches the
 * master and returns to login.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DALSALIA.ViewModels;
using DALSALIA.Models;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace DALSALIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        IUserDialogs userDialogs;
        /// <summary>
        /// Pages cached by menu id so each is built once and reused on later visits; key 0 holds
        /// the Detail page that was set up when the component loaded.
        /// </summary>
        Dictionary<int, Page> MenuPages = new Dictionary<int, Page>();
        public MainViewModel viewModel;
        NavigationPage _navPage;
        bool newSession;
        /// <summary>
        /// Static, so the master page assigned in the constructor is shared with every later
        /// MainPage and is the one whose view model the constructor reads.
        /// </summary>
        public static MasterPage masterPage = null;

        public MainPage()
        {
            userDialogs = UserDialogs.Instance;
            InitializeComponent();
            newSession = true;
            if (Master == null)
            {
                Master = masterPage = new MasterPage();
            }
            // The view model is given the master's UpdateMenu method to call later.
            viewModel = new MainViewModel(masterPage.viewModel.UpdateMenu);
            // Login navigation is started here, but the rest of the constructor still runs
            // afterwards.
            if (!viewModel.notNull)
            {
                App.GoToLogin();
            }
            MasterBehavior = MasterBehavior.SplitOnPortrait;
            MenuPages.Add(0, Detail);
            masterPage.viewModel.UpdateMenu();
            RemoveOutdatedData();
        }

        /// <summary>
        /// Handles four data types, each only when its last-update preference exists. The stored
        /// string is passed to SmartDrop for that model type, so the empty default is never used.
        /// </summary>
        void RemoveOutdatedData()
        {
            if (Preferences.ContainsKey("ScheduleLastUpdate"))
            {
                viewModel.realm.SmartDrop<CourseSchedule>(Preferences.Get("ScheduleLastUpdate", ""));
            }
            if (Preferences.ContainsKey("GradesLastUpdate"))
            {
                viewModel.realm.SmartDrop<CourseGradesModel>(Preferences.Get("GradesLastUpdate", ""));
            }
            if (Preferences.ContainsKey("CalendarLastUpdate"))
            {
                viewModel.realm.SmartDrop<SchoolCalendarModel>(Preferences.Get("CalendarLastUpdate", ""));
            }
            if (Preferences.ContainsKey("BalanceLastUpdate"))
            {
                viewModel.realm.SmartDrop<StudentBalanceModel>(Preferences.Get("BalanceLastUpdate", ""));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public async Task NavigateFromMenu(int id)
        {
            if (id == (int)MenuItemType.Logout)
            {
                await Logout();
            }
            else if (id == (int)MenuItemType.AccountDetails)
            {
                var page = new AccountDetails();
                if (Detail != page)
                {
                    await Detail.Navigation.PushAsync(page); // Navigate To New Page
                    // After a page is pushed, the swipe gesture that opens the master is turned
                    // off.
                    IsGestureEnabled = false;
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await Task.Delay(100);
                    }

                    IsPresented = false;
                }
            }
            else
            {
                // A page is created only the first time its id is seen. Ids not listed here, such
                // as Grades, PreAdvised, PreRegistered and Dashboard, get no MenuPages entry.
                if (!MenuPages.ContainsKey(id))
                {
                    switch (id)
                    {
                        case (int)MenuItemType.ScheduleTabbed:
                            {
                                MenuPages.Add(id, new ScheduleTabbedPage(true, false));
                                break;
                            }
                        case (int)MenuItemType.SchoolCalendar:
                            {
                                MenuPages.Add(id, new CalendarPage());
                                break;
                            }
                        case (int)MenuItemType.Balance:
                            {
                                MenuPages.Add(id, new StudentBalance());
                                break;
                            }
                        case (int)MenuItemType.OpenSection:
                            {
                                MenuPages.Add(id, new OpenSections());
                                break;
                            }
                        case (int)MenuItemType.AccountDetails:
                            {
                                MenuPages.Add(id, new AccountDetails());
                                break;
                            }
                        case (int)MenuItemType.HelpAndSupport:
                            {
                                MenuPages.Add(id, new HelpSupport());
                                break;
                            }
                        case (int)MenuItemType.AVP:
                            {
                                MenuPages.Add(id, new AudioVisualPresentation());
                                break;
                            }
                    }
                }

                // Dashboard pushes nothing; it only hides the master below.
                if (id != (int)MenuItemType.Dashboard)
                {
                    switch (id)
                    {
                        case (int)MenuItemType.Grades:
                            {
                                var menuPage = "GradesView";
                                // The grades page is cached in the view model's Pages under
                                // "GradesView", so the same instance is pushed every time.
                                // PreAdvised and PreRegistered pages are built new on each
                                // selection.
                                if (viewModel.Pages.ContainsKey(menuPage))
                                {
                                    await Detail.Navigation.PushAsync(viewModel.Pages[menuPage]);
                                }
                                else
                                {
                                    var page = new GradesPageNew();
                                    viewModel.Pages.Add(menuPage, page);
                                    await Detail.Navigation.PushAsync(page);
                                }
                                break;
                            }
                        case (int)MenuItemType.PreAdvised:
                            {
                                await Detail.Navigation.PushAsync(new PreAdvisedCourses());
                                break;
                            }
                        case (int)MenuItemType.PreRegistered:
                            {
                                await Detail.Navigation.PushAsync(new PreRegisteredCourses());
                                break;
                            }
                        default:
                            {
                                // This branch depends on MenuPages already holding the id. An id
                                // with no entry here and no case above would throw
                                // KeyNotFoundException.
                                await Detail.Navigation.PushAsync(MenuPages[id]);
                                break;
                            }
                    }
                    IsGestureEnabled = false;
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Task.Delay(100);
                }

                IsPresented = false;
            }
        }

        public async Task Logout()
        {
            // The master is hidden before the confirmation dialog is shown.
            IsPresented = false;
            var answer = await DisplayAlert("Confirm Logout", "Logout now?", "Logout", "Cancel");
            if (answer)
            {
                // ClearData runs inside the view model's RunSafe, which is given a "Logging
                // out..." message.
                await viewModel.RunSafe(ClearData(), true, "Logging out...", 5, null);
            }
        }

        /// <summary>
        /// The order of steps is: clear the student number from both Preferences and application
        /// properties, run the data drops, empty the modal stack, detach the master, then go to
        /// login.
        /// </summary>
        async Task ClearData()
        {
            //Remove Data on Client side 
            if (Preferences.ContainsKey("student_number") || Application.Current.Properties.ContainsKey("student_number"))
            {
                try
                {
                    Preferences.Remove("student_number");
                    // The property is set to an empty string rather than removed and is then
                    // saved. Any exception is swallowed so the logout still goes ahead.
                    Application.Current.Properties["student_number"] = "";
                    await Application.Current.SavePropertiesAsync();
                }
                catch (Exception)
                {
                    //Ignore
                }
            }
            RemoveOutdatedData();
            // Modal pages are popped one at a time until the stack is empty, so none remain after
            // login is shown.
            while (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
            // The master page is detached from this MainPage before the app returns to login.
            Master.Parent = null;
            App.GoToLogin();
        }
    }
}
