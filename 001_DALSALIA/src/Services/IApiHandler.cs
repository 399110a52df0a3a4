using System;
using Refit;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading;
using DALSALIA.Models;

namespace DALSALIA.Services
{
    /// <summary>
    /// Every call sends and expects JSON; Refit serializes each body dictionary as a JSON object
    /// whose keys become the request field names.
    /// </summary>
    [Headers("Content-Type: application/json", "Accept: application/json")]
    public interface IApiHandler
    {
        /// <summary>
        /// Both login calls return a list rather than one student, so callers must handle an empty
        /// list as a failed sign-in.
        /// </summary>
        [Post("/api/Login")]
        Task<List<StudentModel>> LogIn([Body] Dictionary<string, object> data);

        [Post("/api/LoginWithFacebook")]
        Task<List<StudentModel>> LogInWithFacebookID([Body] Dictionary<string, object> data);

        [Post("/api/RefreshStudentInfo")]
        Task RefreshStudentInfo([Body] Dictionary<string, object> data);

        [Post("/api/Schedule")]
        Task<List<CourseSchedule>> Schedule([Body] Dictionary<string, object> data);

        [Post("/api/Calendar")]
        Task<List<SchoolCalendarModel>> Calendar([Body] Dictionary<string, object> data);

        /// <summary>
        /// The cancellation token lets a pending grades request be abandoned, for example when the
        /// user leaves the page before it returns.
        /// </summary>
        [Post("/api/MyGrades")]
        Task<List<CourseGradesModel>> Grades([Body] Dictionary<string, object> data, CancellationToken token);

        [Post("/api/GradeDetail")]
        Task<List<CourseGradeDetailModel>> GradeDetail([Body] Dictionary<string, object> data, CancellationToken token);

        [Post("/api/StudentBalance")]
        Task<List<StudentBalanceModel>> StudentBalance([Body] Dictionary<string, object> data);

        [Post("/api/OpenSections")]
        Task<List<OpenSectionsModel>> OpenSections([Body] Dictionary<string, object> data);

        [Post("/api/AvailableRegularSections")]
        Task<List<OpenSectionsModel>> AvailableRegularSections([Body] Dictionary<string, object> data);

        /// <summary>
        /// Returns an untyped object; the caller must convert the raw JSON itself, as
        /// BlockSectionModel.FromJson does for block sections.
        /// </summary>
        [Post("/api/GetBlockHost")]
        Task<Object> GetHost([Body] Dictionary<string, object> data);

        [Post("/api/AvailableBlockSections")]
        Task<Object> AvailableBlockSections([Body] Dictionary<string, object> data);

        [Post("/api/PreAdvisedCourses")]
        Task<List<PreAdvisedModel>> PreAdvisedCourses([Body] Dictionary<string, object> data);

        [Post("/api/Register")]
        Task<List<object>> RegisterCourses([Body] Dictionary<string, object> data);

        [Post("/api/SaveTransaction")]
        Task<List<object>> SaveTransaction([Body] Dictionary<string, object> data);

        [Post("/api/PreRegisteredCourses")]
        Task<List<PreRegisteredCourseModel>> PreRegisteredCourses([Body] Dictionary<string, object> data);

        [Post("/api/Issues")]
        Task<List<IssueModel>> Issues([Body] Dictionary<string, object> data);

        [Post("/api/SubmitIssue")]
        Task<List<object>> SubmitIssue([Body] Dictionary<string, object> data);

        /// <summary>
        /// The body is read as a bare JSON boolean, so the server must answer true or false rather
        /// than an object.
        /// </summary>
        [Post("/api/CheckSectionCode")]
        Task<bool> CheckSectionCode([Body] Dictionary<string, object> data);

        [Post("/api/UpdateFacebookID")]
        Task<FacebookResponseModel> UpdateFacebookId([Body] Dictionary<string, object> data);

        [Post("/api/UnlinkFacebook")]
        Task<FacebookResponseModel> UnlinkFacebook([Body] Dictionary<string, object> data);

        [Post("/api/AssessedAmount")]
        Task<List<AssessedAmountModel>> AssessedAmount([Body] Dictionary<string, object> data);

        /// <summary>
        /// Summaries come back untyped, leaving the shape to be interpreted by the caller.
        /// </summary>
        [Post("/api/GradeSummaries")]
        Task<Object> GradeSummaries([Body] Dictionary<string, object> data);
    }
}
