/*
 * Wraps the app's REST calls through Refit and tracks network connectivity for data binding. The
 * constructor subscribes to connectivity changes, so each later change updates IsConnected, raises
 * PropertyChanged and shows a one-second toast. Each request method builds a fresh Refit client
 * for a host taken from Constants, awaits one IApiHandler call and returns its result. Action<T>
 * instead chooses the endpoint from the requested element type. No HTTP client or request state is
 * shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Refit;

using DALSALIA.Models;
namespace DALSALIA.Services
{
    public class ApiManager : INotifyPropertyChanged
    {
        // The models are read with Json.NET, as their JsonProperty names say.
        static readonly RefitSettings settings = new RefitSettings(new NewtonsoftJsonContentSerializer());
        public IUserDialogs _userDialogs = UserDialogs.Instance;
        public IConnectivity connectivity = CrossConnectivity.Current;
        private bool _isConnected;
        public bool IsConnected
        {
            get { return _isConnected; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _isConnected = value;
                OnPropertyChanged(nameof(IsConnected));
            }
        }
        public bool IsReachable { get; set; }


        /// <summary>
        /// The handler is attached before the current state is read, so IsConnected starts from the
        /// plugin's present value and then follows later events.
        /// </summary>
        public ApiManager()
        {
            connectivity.ConnectivityChanged += OnConnectivityChanged;
            IsConnected = connectivity.IsConnected;
        }

        void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsConnected = e.IsConnected;

            if (!e.IsConnected)
            {
                _userDialogs.Toast(" Not connected to the internet", TimeSpan.FromSeconds(1));
            }
            else
            {
                _userDialogs.Toast(" We're back online!", TimeSpan.FromSeconds(1));
            }
        }


        #region HostLink

        /// <summary>
        /// This call targets Constants.Endpoint.ROOT_URL rather than Constants.GetHost() and goes
        /// through HttpLoggingHandler. The text it returns is the ToString form of whatever type
        /// IApiHandler.GetHost yields.
        /// </summary>
        public async Task<string> GetHost(Dictionary<string, object> param)
        {
            HttpClient httpClient = new HttpClient(new HttpLoggingHandler())
            {

                BaseAddress = new Uri(Constants.Endpoint.ROOT_URL),
            };

            var api = RestService.For<IApiHandler>(httpClient, settings);

            var host = await api.GetHost(param);

            return host.ToString();
        }

        public async Task<GradesSummaryResponse> GetGradesSummaries(Dictionary<string, object> param, CancellationToken token = default(CancellationToken))
        {

            var gradeSummaries = await RestService.For<IApiHandler>(Constants.GetHost(), settings).GradeSummaries(param);

            // The Refit result is serialized back to JSON and parsed again with
            // GradesSummaryResponse.FromJson, so the caller gets whatever that parser builds from
            // the same data.
            return GradesSummaryResponse.FromJson(JsonConvert.SerializeObject(gradeSummaries));
        }

        #endregion MyRegion

        public async Task<object> GetThatBlock(Dictionary<string, object> param)
        {
            var block = await RestService.For<IApiHandler>(Constants.GetHost(), settings).AvailableBlockSections(param);

            return block;
        }

        public async Task<List<object>> SubmitIssue(Dictionary<string, object> param)
        {
            var issue = await RestService.For<IApiHandler>(Constants.GetHost(), settings).SubmitIssue(param);

            return issue;
        }

        public async Task<List<object>> SaveSections(Dictionary<string, object> param)
        {
            var schedule = await RestService.For<IApiHandler>(Constants.GetHost(), settings).SaveTransaction(param);

            return schedule;
        }

        public async Task<List<StudentModel>> FacebookLogin(Dictionary<string, object> param)
        {
            var login = await RestService.For<IApiHandler>(Constants.GetHost(), settings).LogInWithFacebookID(param);

            return login;
        }

        public async Task<FacebookResponseModel> LinkToFacebook(Dictionary<string, object> param)
        {
            var login = await RestService.For<IApiHandler>(Constants.GetHost(), settings).UpdateFacebookId(param);

            return login;
        }

        public async Task<FacebookResponseModel> UnlinkFacebook(Dictionary<string, object> param)
        {
            var login = await RestService.For<IApiHandler>(Constants.GetHost(), settings).UnlinkFacebook(param);

            return login;
        }

        /// <summary>
        /// The service's boolean is returned as received. With Refit's default behaviour, a
        /// non-success status surfaces as an ApiException from the await rather than as false.
        /// </summary>
        public async Task<bool> CheckSectionCode(Dictionary<string, object> param)
        {
            var response = await RestService.For<IApiHandler>(Constants.GetHost(), settings).CheckSectionCode(param);

            return response;
        }

        public async Task<List<AssessedAmountModel>> GetAssessedAmount(Dictionary<string, object> param)
        {
            var assessed = await RestService.For<IApiHandler>(Constants.GetHost(), settings).AssessedAmount(param);

            return assessed;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Action the specified param.
        /// </summary>
        /// <returns>The action.</returns>
        /// <param name="param">Parameter.</param>
        public async Task<IEnumerable<T>> Action<T>(Dictionary<string, object> param, CancellationToken token = default(CancellationToken), int counter = 0)
        {
            // Dispatches on typeof(T) to the matching endpoint and casts the returned list to
            // IEnumerable<T>. The cast goes through object because the compiler cannot convert a
            // concrete list type to an open IEnumerable<T>. At run time the cast succeeds only if
            // the returned object implements IEnumerable<T>.
            var host = RestService.For<IApiHandler>(new System.Net.Http.HttpClient(new HttpLoggingHandler())
            {

                BaseAddress = new Uri(Constants.GetHost()),

            }, settings);

            // Type checks are exact equality, so a subclass of a listed model matches nothing and
            // falls through to null.
            var dtype = typeof(T);
            if (dtype.Equals(typeof(StudentModel)))
                return (IEnumerable<T>)(object)await host.LogIn(param);

            if (dtype.Equals(typeof(CourseSchedule)))
                return (IEnumerable<T>)(object)await host.Schedule(param);

            if (dtype.Equals(typeof(SchoolCalendarModel)))
                return (IEnumerable<T>)(object)await host.Calendar(param);

            // Only Grades and GradeDetail are given the cancellation token.
            if (dtype.Equals(typeof(CourseGradesModel)))
                return (IEnumerable<T>)(object)await host.Grades(param, token);

            if (dtype.Equals(typeof(CourseGradeDetailModel)))
                return (IEnumerable<T>)(object)await host.GradeDetail(param, token);

            if (dtype.Equals(typeof(StudentBalanceModel)))
                return (IEnumerable<T>)(object)await host.StudentBalance(param);


            if (dtype.Equals(typeof(OpenSectionsModel)))
            {
                // With counter 1 this calls AvailableRegularSections, for example
                // Action<OpenSectionsModel>(p, counter: 1). The default 0, or any other value,
                // calls OpenSections.
                if (counter != 1)
                    return (IEnumerable<T>)(object)await host.OpenSections(param);
                else
                {
                    return (IEnumerable<T>)(object)await host.AvailableRegularSections(param);
                }

            }

            if (dtype.Equals(typeof(PreAdvisedModel)))
                return (IEnumerable<T>)(object)await host.PreAdvisedCourses(param);


            // Action<object> is the route to RegisterCourses.
            if (dtype.Equals(typeof(object)))
                return (IEnumerable<T>)(object)await host.RegisterCourses(param);


            if (dtype.Equals(typeof(PreRegisteredCourseModel)))
                return (IEnumerable<T>)(object)await host.PreRegisteredCourses(param);


            if (dtype.Equals(typeof(IssueModel)))
            {
                // Issues replace the client created above with one built from the host string
                // alone, without HttpLoggingHandler.
                host = RestService.For<IApiHandler>(Constants.GetHost(), settings);
                return (IEnumerable<T>)(object)await host.Issues(param);
            }


            // Any T not matched above yields null, not an empty sequence.
            return null;
        }


    }
}
