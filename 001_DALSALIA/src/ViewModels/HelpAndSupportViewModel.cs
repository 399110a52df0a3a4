/*
 * Backs the help and support page: it lists the student's reported issues and submits new ones to
 * the server. RefreshIssues fetches issues from the API, saves them to Realm and mirrors them into
 * Issues, falling back to the stored copies when the reply is empty or the call fails. The Topic
 * and Description setters trim leading spaces and recompute EnableSubmit. SubmitIssue asks the
 * user to confirm, then posts both fields along with student and device details. A one-minute
 * timer keeps the last-update text current.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using DALSALIA.Models;
using DALSALIA.Utils;
using Xamarin.Forms;
using System.Collections.Generic;
using Realms;

namespace DALSALIA.ViewModels
{
    public class HelpAndSupportViewModel : BaseViewModel
    {
        private string _noticeText;
        /// <summary>
        /// Read once in the constructor; its id, username and other fields fill every request and
        /// the local issue lookup.
        /// </summary>
        private StudentModel student;
        public ObservableCollection<IssueModel> Issues { get; set; }

        public Command RefreshIssues { get; set; }
        public Command SubmitIssue { get; set; }

        public string NoticeText
        {
            get => _noticeText;
            set
            {
                _noticeText = value;
                OnPropertyChanged(nameof(NoticeText));
            }
        }

        private bool enableSubmit;
        public bool EnableSubmit
        {
            get => enableSubmit;
            set
            {
                enableSubmit = value;
                OnPropertyChanged(nameof(EnableSubmit));
            }
        }

        string _gradesInfo;
        public string UpdatedIssuesInfo
        {
            get { return _gradesInfo; }
            set
            {
                _gradesInfo = value;
                OnPropertyChanged("UpdatedIssuesInfo");
            }
        }

        string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                // TrimStart turns whitespace-only input into an empty string, so EnableSubmit
                // stays false; a null value would throw here, so reset it with string.Empty, as
                // Submit does.
                _description = value.TrimStart();
                UpdateSubmitBtn();
                OnPropertyChanged(nameof(Description));
            }
        }

        string _topic;
        public string Topic
        {
            get { return _topic; }
            set
            {
                _topic = value.TrimStart();
                UpdateSubmitBtn();
                OnPropertyChanged(nameof(Topic));
            }
        }

        public bool NewIssueAvailable { get; set; }

        public HelpAndSupportViewModel()
        {
            student = realm.GetStudent();
            Issues = new ObservableCollection<IssueModel>();
            RefreshIssues = new Command(async () => await RunSafe(LoadAllIssues(), false, null, 5));
            // The command parameter must be a Page because it is cast directly, so any other
            // object throws InvalidCastException. Its DisplayAlert asks for confirmation, and
            // Submit runs only when the user taps Submit.
            SubmitIssue = new Command(async (_parent) =>
            {
                var parent = (Page)_parent;
                bool answer = await parent.DisplayAlert("Submit Report?", "After submission, this report will be verified and assessed accordingly.", "Submit", "Cancel");
                if (answer)
                    await RunSafe(Submit(parent), true, "Submitting...", 5);
            });

            // Fills UpdatedIssuesInfo at once, so the label is set before the first timer tick a
            // minute later.
            UpdateInfo();

            // Refreshes update info every 1 minute
            Device.StartTimer(TimeSpan.FromMinutes(1), () =>
            {
                Device.BeginInvokeOnMainThread(UpdateInfo);
                return true; // True = Repeat again, False = Stop the timer
            });
        }

        /// <summary>
        /// Fetch: all past reported issues of this student.
        /// </summary>
        private async Task LoadAllIssues()
        {
            try
            {
                var param = new Dictionary<string, object>()
                {
                    { "do_action", TextUtils.ProtectString("get_issues")},
                    { "student_number", TextUtils.ProtectString(student.id)},
                    { "user_id", TextUtils.ProtectString(student.username)},
                    { "is_beta", TextUtils.ProtectString(Constants.Endpoint.isBeta)}
                };
                var response = await apiManager.Action<IssueModel>(param);
                // A non-empty reply replaces the list: each issue is linked to the student, saved
                // to Realm and shown. The update time is then stored under the IssueModel type
                // name, the same key UpdateInfo reads, so the label reflects this fetch.
                if (response != null && response.Any())
                {
                    Issues.Clear();
                    foreach (var issue in response)
                    {
                        issue.Student = student;
                        await realm.Add(issue, true);
                        Issues.Add(issue);
                    }
                    await TextUtils.SetLatestUpdate( typeof(IssueModel).ToString());
                    UpdateInfo();
                }
                // Fetch locally, if null
                else
                {
                    GetIssuesFromRealm();
                }
            }
            catch(Exception e)
            {
                // Display no internet
                PageDialog.Toast("Please check your internet connection", TimeSpan.FromSeconds(3));

                // A failed fetch still shows whatever issues were stored earlier, after the toast
                // and before the error is reported to App Center.
                GetIssuesFromRealm();
                Crashes.TrackError(e);
            }
        }

        private void GetIssuesFromRealm()
        {
            // Clearing first means a null or empty result leaves Issues empty instead of keeping
            // the previous entries.
            Issues.Clear();
            var issues = realm.GetAllIssues(student.id);
            if(issues != null && issues.Any())
            {
                foreach(var issue in issues)
                {
                    Issues.Add(issue);
                }
            }
        }

        private void UpdateSubmitBtn()
        {
            // EnableSubmit is true only when both Topic and Description contain a non-whitespace
            // character; with Topic "Login" and Description " " it stays false.
            if (!string.IsNullOrEmpty(Topic) && !string.IsNullOrWhiteSpace(Topic) &&
                !string.IsNullOrEmpty(Description) && !string.IsNullOrWhiteSpace(Description))
                EnableSubmit = true;
            else
                EnableSubmit = false;
        }

        private void UpdateInfo()
        {
            // Passes the current text as the second argument to TextUtils.GetUpdateInfo, keyed by
            // the IssueModel type name that LoadAllIssues stores after a fetch.
            UpdatedIssuesInfo = TextUtils.GetUpdateInfo(typeof(IssueModel).ToString(), UpdatedIssuesInfo);
        }

        ///<summary>
        ///Submit an report/issue to ARIS Staff
        ///</summary>
        ///<returns>
        ///<b>Display success alert</b> if succeeded
        ///<br />otherwise display transaction failed alert.
        ///</returns>
        private async Task Submit(Page parent)
        {
            string deviceInfo = TextUtils.GetDeviceInfo();

            // Topic and Description are trimmed at the end here; their setters already trimmed
            // them at the start.
            var param = new Dictionary<string, object>()
            {
                { "do_action", TextUtils.ProtectString("submit_report")},
                { "student_number", TextUtils.ProtectString(student.id)},
                { "student_name", TextUtils.ProtectString(student.FullName)},
                { "user_id", TextUtils.ProtectString(student.username)},
                { "program_id", TextUtils.ProtectString(student.programId)},
                { "year_level", TextUtils.ProtectString(student.CurrentYearLevel)},
                { "campus", TextUtils.ProtectString(student.campus)},
                { "device_info", TextUtils.ProtectString(deviceInfo)},
                { "description", TextUtils.ProtectString(Description.TrimEnd())},
                { "subject", TextUtils.ProtectString(Topic.TrimEnd())}
            };
            try
            {
                var error = await apiManager.SubmitIssue(param);
                // Success is shown only when SubmitIssue returns at least one element; an empty
                // result shows no alert and keeps the typed text. Clearing both fields through
                // their setters turns EnableSubmit off again.
                if (error.Any())
                {
                    await parent.DisplayAlert("Success", "Issue submitted successfully!", "Ok");
                    NewIssueAvailable = true;
                    Description = string.Empty;
                    Topic = string.Empty;
                }
            }
            catch(Newtonsoft.Json.JsonSerializationException e)// Can't parse, the server responsed other than Json format
            {
                // A reply that isn't JSON is only reported; the user sees no alert in this case.
                Crashes.TrackError(e);
            }
            catch (Refit.ApiException e) // Server Error
            {
                Crashes.TrackError(e);
                await parent.DisplayAlert("Transaction Failed","Can't Connect to the Server", "Ok");
            }
            catch (Refit.ApiRequestException e) // No internet
            {
                Crashes.TrackError(e);
                await parent.DisplayAlert("Transaction Failed", "Can't Connect to the Server", "Ok");
            }
        }
    }
}
