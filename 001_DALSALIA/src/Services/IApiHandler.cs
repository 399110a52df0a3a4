/*
 * Declares the app's remote calls as Refit methods. Each method sends an HTTP POST relative to the
 * client's base address, with the dictionary encoded as form fields, and turns the response body
 * into the declared return type. Every call except GetHost posts to the same script, so the server
 * can tell them apart only by the form fields the caller puts in the dictionary. The interface
 * holds no state, and Refit supplies its implementation.
 */
using DALSALIA.Models;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALSALIA.Services
{
    public interface IApiHandler
    {
        /// <summary>
        /// Both login calls go to the same script and differ only in the fields the caller
        /// supplies.
        /// </summary>
        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<StudentModel>> LogIn([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<StudentModel>> LogInWithFacebookID ([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// Returns only Task, so any response body is discarded, though a non-success status still
        /// surfaces as an exception from Refit.
        /// </summary>
        [Post("/aris_mobile_v4_upd_crud.php")]
        Task RefreshStudentInfo([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<CourseSchedule>> Schedule([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<SchoolCalendarModel>> Calendar([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// Grades and GradeDetail take a CancellationToken that Refit passes to the HTTP request,
        /// so cancelling aborts the call and the awaited task ends with a cancellation exception.
        /// </summary>
        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<CourseGradesModel>> Grades([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data, System.Threading.CancellationToken token);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<CourseGradeDetailModel>> GradeDetail([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data, System.Threading.CancellationToken token);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<StudentBalanceModel>> StudentBalance([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<OpenSectionsModel>> OpenSections([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<OpenSectionsModel>> AvailableRegularSections([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// This is the only call to a different script; its reply is left untyped.
        /// </summary>
        [Post("/urlHost.php")]
        Task<object> GetHost([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// Left untyped as object, so the caller must inspect or convert the reply itself instead
        /// of receiving a list of models.
        /// </summary>
        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<object> AvailableBlockSections([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<PreAdvisedModel>> PreAdvisedCourses([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// RegisterCourses, SaveTransaction and SubmitIssue need only a JSON array in reply, and
        /// its elements stay untyped.
        /// </summary>
        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<object>> RegisterCourses([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<object>> SaveTransaction([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<PreRegisteredCourseModel>> PreRegisteredCourses([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<IssueModel>> Issues([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<object>> SubmitIssue([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// The response body must deserialize to a JSON boolean, or the call fails with a
        /// deserialization error.
        /// </summary>
        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<bool> CheckSectionCode([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        /// <summary>
        /// Linking and unlinking share one response model and differ only in the form fields sent.
        /// </summary>
        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<FacebookResponseModel> UpdateFacebookId([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<FacebookResponseModel> UnlinkFacebook([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<List<AssessedAmountModel>> AssessedAmount([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/aris_mobile_v4_upd_crud.php")]
        Task<object> GradeSummaries([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);
    }
}
