/*
 * Fetches the student's academic and account records from the remote API through apiManager and
 * writes them into the local realm store. Each Load method builds a parameter dictionary whose
 * values all go through ProtectString, awaits the API, and stamps returned records with the cached
 * student, a composite Key and a shared timestamp. It then stores them and records the update
 * through TextUtils.SetLatestUpdate and Preferences. The constructor reads the student and both
 * identifiers once, and every later request reuses them. LoadAsync drives a user refresh: it picks
 * loaders by module, turns failures and cancellation into toasts, and clears IsBusy at the end.
 */
using DALSALIA.Models;
using DALSALIA.ViewModels;
using DALSALIA.Views;
using Microsoft.AppCenter.Crashes;
using Plugin.Calendars;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DALSALIA.Utils
{
    public class Loader : BaseViewModel
    {
        private StudentModel student;
        /// <summary>
        /// Second ';'-separated part of the stored "student_number" preference; sent as the
        /// student_number parameter by most loaders.
        /// </summary>
        private string studentID;
        /// <summary>
        /// Stored "user_id" preference; sent as the user_id parameter.
        /// </summary>
        private string studentNumber;

        /// <summary>
        /// The as-cast gives null when the current main page is not a MainPage.
        /// </summary>
        private MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        public Loader()
        {
            student = realm.GetStudent();
            // The stored value must contain at least one ';'. The default "" splits into a single
            // element, so indexing [1] would throw here.
            studentID = Preferences.Get("student_number", "").Split(';')[1];
            studentNumber = Preferences.Get("user_id", "");
        }

        /// <summary>
        /// Runs the loaders for one module and reports each outcome as a toast instead of
        /// rethrowing. The Balance and Account cases load nothing.
        /// </summary>
        public async Task<bool> LoadAsync(CancellationTokenSource cancellationToken, Module module = Module.None, RealmsManager realm = null, bool hasLoadingIndicator = false, Acr.UserDialogs.IProgressDialog progressDialog = null)
        {
            try
            {
                switch (module)
                {
                    case Module.Grades:
                        // While grades are being encoded, the refresh is refused: the caller's
                        // token source is cancelled and the method returns before any request is
                        // made.
                        if (student.IsEncoding)
                        {
                            cancellationToken.Cancel();
                            PageDialog.Alert("You may refresh your grades after the scheduled encoding of grades.\n\nLocked until: " + student.EndOfEnc, "Grades encoding on-going", "Ok");
                            return IsBusy;
                        }
                        // Details are loaded before grades because LoadGrades looks up stored
                        // details by section code to set HasDetails. Summaries get no progress
                        // dialog, so only the first two steps advance it.
                        await LoadGradeDetails(cancellationToken.Token, progressDialog, "refresh");
                        await LoadGrades(cancellationToken.Token, progressDialog, "refresh");
                        await LoadGradeSummaries(cancellationToken.Token, null, "refresh");
                        PageDialog.Toast(" Grade details have been updated");
                        break;
                    case Module.OpenSections:
                        await LoadOpenSections();
                        PageDialog.Toast("Section details have been updated");
                        break;
                    case Module.Schedule:
                        await LoadCourseSchedule();
                        // The existing "SchedPlotted" entry is removed first, so the following Add
                        // does not meet a duplicate key and the page is rebuilt from the fresh
                        // schedule.
                        if (RootPage.viewModel.Pages.ContainsKey("SchedPlotted"))
                        {
                            RootPage.viewModel.Pages.Remove("SchedPlotted");
                        }

                        this.RootPage.viewModel.Pages.Add("SchedPlotted", new NavigationPage(new SchedulePage()) { Title = "Class Schedule" });
                        PageDialog.Toast(" Course schedule have been updated");
                        break;
                    case Module.Balance:
                        break;
                    case Module.Account:
                        break;
                }
            }
            catch (OperationCanceledException x)
            {
                Crashes.TrackError(x);
                PageDialog.Toast(" Update Cancelled");
            }
            catch (Refit.ApiRequestException hX)
            {
                PageDialog.Toast("Please check your internet connection", TimeSpan.FromSeconds(5));
                Crashes.TrackError(hX);
                // TaskSuccessful is set to false only for API request failures; the other catch
                // blocks leave it unchanged.
                TaskSuccessful = false;
            }
            catch (Exception x)
            {
                Crashes.TrackError(x);
                PageDialog.Toast(" Update failed, Please try again.");
            }
            finally
            {
                // The finally block runs on every path, including the early return during
                // encoding.
                if (IsBusy)
                {
                    IsBusy = false;
                }
            }

            return IsBusy;
        }

        /// <summary>
        /// Refreshes the cached student's own record, using student.id and student.username rather
        /// than the preference-derived identifiers. It returns true only when at least one record
        /// comes back.
        /// </summary>
        public async Task<bool> RefreshStudentInfo()
        {
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "refresh_student_info".ProtectString() },
                { "student_number", student.id.ProtectString() },
                { "user_id", student.username.ProtectString() }
            };
            // The type pattern is false for a null result as well as for a non-list, so both lead
            // to false.
            if (await apiManager.Action<StudentModel>(doParams) is List<StudentModel> studentInfo && studentInfo.Any())
            {
                // Key joins id and username; for example, id "123" and username "abc" give
                // "123abc".
                studentInfo.First().Key = studentInfo.First().id + studentInfo.First().username;
                await realm.Add(studentInfo.First());
                await TextUtils.SetLatestUpdate(typeof(StudentModel).ToString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the stored class schedule.
        /// </summary>
        public async Task LoadCourseSchedule()
        {
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_schedule".ProtectString() },
                { "student_number", studentID.ProtectString() },
                { "user_id", studentNumber.ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };
            var schedules = await apiManager.Action<CourseSchedule>(doParams);
            // ScheduleLastUpdate is only set when rows arrive, but SetLatestUpdate below runs even
            // for an empty result.
            if (schedules.Any())
            {
                var marked = DateTime.Now.ToString();
                Preferences.Set("ScheduleLastUpdate", marked);
                foreach (CourseSchedule mSchedule in schedules)
                {
                    // Key joins student id, course code, day code and duration, so one course
                    // meeting on several days or time slots yields distinct rows.
                    mSchedule.Key = $"{student.id}{mSchedule.code}{mSchedule.DayCode}{mSchedule.Duration}";
                    mSchedule.Student = student;
                    mSchedule.LastUpdated = marked;
                    await realm.Add(mSchedule);
                }
            }
            await TextUtils.SetLatestUpdate(typeof(CourseSchedule).ToString());
        }

        /// <summary>
        /// Loads per-term grade summaries. The source is forced to "login" until the "LatestGS"
        /// flag has been written. That flag is written only after the whole loop finishes
        /// uncancelled, so an interrupted first load is retried as "login".
        /// </summary>
        public async Task LoadGradeSummaries(CancellationToken token = default, Acr.UserDialogs.IProgressDialog progressDialog = null, string source = "refresh")
        {
            if (!Preferences.ContainsKey("LatestGS"))
            {
                source = "login";
            }

            var newGradesSummary = new List<GradesSummaryModel>();
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_grades_summary".ProtectString() },
                { "student_number", studentID.ProtectString() },
                { "maxsysem", (student.currentSchoolYear + ":" + student.currentSemester).ProtectString() },
                { "source", source.ProtectString() },
                { "user_id", studentNumber.ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };


            var gsExtended = await apiManager.GetGradesSummaries(doParams, token);
            var gradesSummaries = gsExtended.Records.GradesSummary;

            // Cancellation is checked after the request and before any timestamp or store write,
            // so a cancelled call leaves no partial update stamp.
            token.ThrowIfCancellationRequested();
            var marked = DateTime.Now.ToString();
            Preferences.Set("GradeSummaryLastUpdate", marked);

            // Summaries are stored in ascending Sy1 order.
            foreach (var mGrade in gradesSummaries.OrderBy(s => s.Sy1))
            {
                token.ThrowIfCancellationRequested();
                mGrade.Student = student;
                // Key is student id + Sy1 + Sy2 + Sem; for example, "123", "2019", "2020", "1"
                // give "123201920201".
                mGrade.Key = mGrade.Student.id + mGrade.Sy1 + mGrade.Sy2 + mGrade.Sem;
                mGrade.LastUpdated = marked;

                // These fields arrive URL-encoded and are decoded before storage.
                mGrade.Average = System.Web.HttpUtility.UrlDecode(mGrade.Average);
                mGrade.UnitsEarned = System.Web.HttpUtility.UrlDecode(mGrade.UnitsEarned);
                mGrade.UnitsDropped = System.Web.HttpUtility.UrlDecode(mGrade.UnitsDropped);
                mGrade.UnitsFailed = System.Web.HttpUtility.UrlDecode(mGrade.UnitsFailed);
                mGrade.Udrp = System.Web.HttpUtility.UrlDecode(mGrade.Udrp);

                if (!string.IsNullOrEmpty(mGrade.Key))
                {
                    await realm.Add(mGrade);
                    newGradesSummary.Add(mGrade);
                }
            }

            token.ThrowIfCancellationRequested();

            Preferences.Set("LatestGS", true);
        }

        /// <summary>
        /// Loads course grades. It follows the same "login" versus "refresh" rule keyed on the
        /// "LatestGrades" flag, and advances the optional progress dialog by one per course.
        /// </summary>
        public async Task LoadGrades(CancellationToken token = default, Acr.UserDialogs.IProgressDialog progressDialog = null, string source = "refresh")
        {
            var addProgress = progressDialog != null;

            if (!Preferences.ContainsKey("LatestGrades"))
            {
                source = "login";
            }

            var newGrades = new List<CourseGradesModel>();
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_grades".ProtectString() },
                { "student_number", studentID.ProtectString() },
                { "maxsysem", (student.currentSchoolYear + ":" + student.currentSemester).ProtectString() },
                { "source", source.ProtectString() },
                { "user_id", studentNumber.ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };


            if (addProgress)
            {
                progressDialog.PercentComplete += 1;
            }

            // The token is passed to the request, so a cancellation during the call surfaces as
            // OperationCanceledException.
            var grades = await apiManager.Action<CourseGradesModel>(doParams, token);

            token.ThrowIfCancellationRequested();
            var marked = DateTime.Now.ToString();
            Preferences.Set("GradesLastUpdate", marked);

            var incr = 0;
            foreach (var mCourse in grades)
            {
                if (addProgress)
                {
                    progressDialog.PercentComplete += 1;
                }

                token.ThrowIfCancellationRequested();

                // Reads grade details already in the store for this section; LoadAsync loads
                // details first so this sees fresh data.
                var mGradeDetails = realm.GetGradeDetails(mCourse.sectionCode);
                mCourse.Student = student;
                mCourse.LastUpdated = marked;
                mCourse.HasDetails = mGradeDetails != null && mGradeDetails.Any();
                // The regex strips spaces, underscores, parentheses, dots and hyphens. For
                // example, id "2019-001", username "abc", subject "CS 101", counter 1, sem 2,
                // syFrom 2019 and section "A_1" give "2019001ABCCS101122019A1".
                mCourse.Key = Regex.Replace(mCourse.Student.id + mCourse.Student.username.ToUpper() + mCourse.subjectId + mCourse.counter + mCourse.sem + mCourse.syFrom + mCourse.sectionCode, "[ _().-]", "");

                if (!string.IsNullOrEmpty(mCourse.Key))
                {
                    await realm.Add(mCourse);
                    incr += 1;
                    newGrades.Add(mCourse);
                }
            }

            token.ThrowIfCancellationRequested();

            if (addProgress)
            {
                // Adds whatever remains to reach 100; at 37 percent it adds 63.
                progressDialog.PercentComplete += (100 - progressDialog.PercentComplete); // Fill progress to 100;
            }

            await TextUtils.SetLatestUpdate(typeof(CourseGradesModel).ToString());
            Preferences.Set("LatestGrades", true);
        }

        /// <summary>
        /// Loads grade component details. Unlike the grades loader, it stores them in one batched
        /// Add after filtering, and sets "LatestGD" only when at least one detail was returned.
        /// </summary>
        public async Task LoadGradeDetails(CancellationToken token = default, Acr.UserDialogs.IProgressDialog progressDialog = null, string source = "refresh")
        {
            var addProgress = progressDialog != null;

            // Until the first load has stored grade details ("LatestGD"), the request goes out as
            // "login".
            if (!Preferences.ContainsKey("LatestGD"))
            {
                source = "login";
            }

            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_grade_details".ProtectString() },
                { "student_number", studentID.ProtectString() },
                { "maxsysem", (student.currentSchoolYear + ":" + student.currentSemester).ProtectString() },
                { "source", source.ProtectString() },
                { "user_id", studentNumber.ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };


            if (addProgress)
            {
                progressDialog.PercentComplete += 1;
            }

            var gradeDetails = await apiManager.Action<CourseGradeDetailModel>(doParams, token);
            token.ThrowIfCancellationRequested();

            if (gradeDetails.Any())
            {
                var newGradeDetails = new List<CourseGradeDetailModel>();
                foreach (var mDetail in gradeDetails)
                {
                    if (addProgress)
                    {
                        progressDialog.PercentComplete += 1;
                    }

                    token.ThrowIfCancellationRequested();

                    mDetail.Student = student;
                    try
                    {
                        // If building the key or decoding formula_desc throws, the error is
                        // tracked and the loop continues. The detail is then kept only if Key
                        // already holds a non-empty value.
                        mDetail.Key = Regex.Replace(mDetail.Student.id + mDetail.Student.username.ToUpper() + mDetail.subjectId + mDetail.counter + mDetail.componentId + mDetail.headerId + mDetail.sem + mDetail.syFrom, @"\s+", "");
                        mDetail.formula_desc = WebUtility.UrlDecode(mDetail.formula_desc);
                    }
                    catch (Exception x)
                    {
                        Crashes.TrackError(x);
                    }
                    if (!string.IsNullOrEmpty(mDetail.Key))
                    {
                        newGradeDetails.Add(mDetail);
                    }
                }
                token.ThrowIfCancellationRequested();

                // The whole filtered list is written in a single call instead of per record.
                await realm.Add(newGradeDetails, false);

                if (addProgress)
                {
                    progressDialog.PercentComplete += 1;
                }
                await TextUtils.SetLatestUpdate(typeof(CourseGradeDetailModel).ToString());
                token.ThrowIfCancellationRequested();
                Preferences.Set("LatestGD", true);
            }
        }

        /// <summary>
        /// Loads account balance entries. The timestamp and SetLatestUpdate are only written when
        /// at least one entry arrives.
        /// </summary>
        public async Task LoadStudentsBalance()
        {
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_student_balance".ProtectString() },
                { "student_number", studentID.ProtectString() },
                { "user_id", studentNumber.ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };
            var balances = await apiManager.Action<StudentBalanceModel>(doParams);
            if (balances.Any())
            {
                var marked = DateTime.Now.ToString();
                Preferences.Set("BalanceLastUpdate", marked);
                foreach (var mBalance in balances)
                {
                    mBalance.Student = student;
                    // Key is the student's Key + refNo + indicator, so one reference number can
                    // hold several rows distinguished by indicator.
                    mBalance.Key = student.Key + mBalance.refNo + mBalance.indicator;
                    mBalance.LastUpdated = marked;
                    await realm.Add(mBalance);
                }
                await TextUtils.SetLatestUpdate(typeof(StudentBalanceModel).ToString());
            }
        }

        /// <summary>
        /// Open sections are requested without student identifiers and stored without being linked
        /// to the student; nothing is written when the result is null or empty.
        /// </summary>
        public async Task LoadOpenSections()
        {
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_open_sections".ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };
            var schedules = await apiManager.Action<OpenSectionsModel>(doParams);
            if (schedules != null && schedules.Any())
            {
                await realm.Add(schedules, true);
                await TextUtils.SetLatestUpdate(typeof(OpenSectionsModel).ToString());
            }
        }

        /// <summary>
        /// Keeps only pre-advised courses that are valid and have no violations. Each kept course
        /// is tagged with studentID and marked selected.
        /// </summary>
        public async Task LoadPreAdvisedCourses()
        {
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_pre_advised_courses".ProtectString() },
                { "student_number", studentID.ProtectString() },
                { "user_id", studentNumber.ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };
            var preAdvised = await apiManager.Action<PreAdvisedModel>(doParams);
            var withStudent = new List<PreAdvisedModel>();
            if (preAdvised.Any())
            {
                foreach (var mAdvised in preAdvised)
                {
                    if (mAdvised.IsValidEntry && !mAdvised.HasViolations)
                    {
                        mAdvised.studentID = studentID;
                        mAdvised.IsSelected = true;
                        withStudent.Add(mAdvised);
                    }
                }

                await realm.Add(withStudent, true);
                // The update is recorded under the list type's name, not the model type's name
                // used by the other loaders.
                await TextUtils.SetLatestUpdate(withStudent.GetType().ToString());
            }
        }

        /// <summary>
        /// Keeps only valid pre-registered courses, tags each with studentID, and stores them in
        /// one call.
        /// </summary>
        public async Task LoadPreRegisteredCourses()
        {
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_pre_registered_courses".ProtectString() },
                { "student_number", studentID.ProtectString() },
                { "user_id", studentNumber.ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };
            var preRegistered = await apiManager.Action<PreRegisteredCourseModel>(doParams);
            if (preRegistered.Any())
            {
                var withStudent = new List<PreRegisteredCourseModel>();
                foreach (var mRegistered in preRegistered)
                {
                    if (mRegistered.IsValidEntry)
                    {
                        mRegistered.studentID = studentID;
                        withStudent.Add(mRegistered);
                    }
                }

                await realm.Add(withStudent, true);
                await TextUtils.SetLatestUpdate(withStudent.GetType().ToString());
            }
        }

        /// <summary>
        /// Loads the academic calendar, which is not tied to the student.
        /// </summary>
        public async Task LoadSchoolCalendar()
        {
            var doParams = new Dictionary<string, object>
            {
                { "do_action", "get_academic_calendar".ProtectString() },
                { "is_beta", Constants.Endpoint.isBeta.ProtectString() }
            };
            var schedules = await apiManager.Action<SchoolCalendarModel>(doParams);
            var marked = DateTime.Now.ToString();
            // CalendarLastUpdate is written before the result is checked, so it is stamped even
            // when no entries come back.
            Preferences.Set("CalendarLastUpdate", marked);
            if (schedules != null && schedules.Any())
            {
                foreach (var mSchedule in schedules)
                {
                    mSchedule.LastUpdated = marked;
                    await realm.Add(mSchedule);
                }
            }

            await TextUtils.SetLatestUpdate(schedules.GetType().ToString());
        }
    }
}
