/*
 * Builds the main screen's state from the stored student. It tags the notification device with
 * student details and a campus type, and exposes RefreshInfo. That command re-fetches the host and
 * student info, loads grades only when none are stored, and then calls the action passed to the
 * constructor.
 */
using Xamarin.Forms;
using System.Windows.Input;
using DALSALIA.Utils;
using Com.OneSignal;
using DALSALIA.Models;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using System.Linq;
using System;
using Xamarin.Essentials;
using static DALSALIA.Constants.Endpoint;

namespace DALSALIA.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        public ICommand RefreshInfo { get; set; }
        public Dictionary<string, Page> Pages { get; set; }
        public bool notNull = false;

        Loader loader;

        public MainViewModel(System.Action toExecute)
        {
            var student = realm.GetStudent();

            // An id starting with s or S gives "SHS"; any other gives "COLLEGE". For example,
            // "S123" gives SHS and "2019" gives COLLEGE.
            var campus = student.id.Substring(0, 1).ToLower().Equals("s") ? "SHS" : "COLLEGE";
            notNull = student != null ? true : false;

            loader = new Loader();
            Pages = new Dictionary<string, Page>();
            OneSignal.Current.SendTags(new Dictionary<string, string>
                    {
                    { "SID", student.id },
                    { "Username", student.username },
                    { "Enrollment status", student.enrollmentStatus },
                    { "Campus", student.campus },
                    { "Build", VersionTracking.CurrentBuild },
                    { "Type", campus }
                    });

            RefreshInfo = new Command(async () =>
            {
                // The info refresh runs without a busy message; only the grade step shows
                // "Refreshing...".
                await RunSafe(Refresh(student.username), false, null);
                await RunSafe(RefreshGradesIfNeeded(student), true, "Refreshing...");
                toExecute.Invoke();
            });
        }
        private async Task Refresh(string user)
        {
            await ConnectToServer(user);
            await loader.RefreshStudentInfo();
        }

        async Task RefreshGradesIfNeeded(StudentModel student)
        {
            // Grades are fetched only when the stored summary is null or empty, so existing grades
            // are left as they are.
            if (realm.GetGradeSummary() == null || realm.GetGradeSummary().Any() == false)
            {
                IsBusy = true;
                var l = new Loader();

                // While encoding is on, the alert replaces the load and the method returns before
                // reaching the IsBusy reset.
                if (student.IsEncoding)
                {
                    PageDialog.Alert("You may refresh your grades after the scheduled encoding of grades.\n\nLocked until: " + student.EndOfEnc,
                    "Grades encoding on-going", "Ok");
                    return;
                }
                    await l.LoadAsync(new System.Threading.CancellationTokenSource(), Module.Grades, realm);

                IsBusy = false;
            }
        }
        /// <summary>
        /// Unlike the login version, a null or empty reply is silently ignored, leaving HOST
        /// unchanged.
        /// </summary>
        private async Task ConnectToServer(string user)
        {
            var param = new Dictionary<string, object>
            {
                { "do_action",  TextUtils.ProtectString("get_host") },
                { "user_id",  TextUtils.ProtectString(user) },
                { "upt",  TextUtils.ProtectString("Y") }
            };
            var result = await apiManager.GetHost(param);

            if (!string.IsNullOrEmpty(result))
            {
                Preferences.Set("HOST", result);
            }
        }
    }
}
