using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using DALSALIA.Contracts;
using DALSALIA.Models;
using DALSALIA.Services;
using Microsoft.AppCenter.Crashes;

namespace DALSALIA.ViewModels
{
    /// <summary>
    /// Shared by every view model: the local store, the server, the dialogs, the busy state and
    /// the Facebook sign-in state. RunSafe runs a step so that its failure is recorded instead of
    /// thrown.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public RealmsManager realm { get; } = new RealmsManager();
        public ApiManager apiManager { get; } = new ApiManager();
        public IUserDialogs PageDialog => UserDialogs.Instance;
        protected IFacebookService _facebookService;

        bool isBusy;
        bool loaderShown;
        /// <summary>
        /// Clearing it also hides the loader RunSafe showed, so an alert is not left under it.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                if (!value && loaderShown)
                {
                    loaderShown = false;
                    PageDialog.HideLoading();
                }
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        string title;
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(nameof(Title)); }
        }

        /// <summary>
        /// Whether the last RunSafe step finished within its time without an error.
        /// </summary>
        public bool TaskSuccessful { get; protected set; }

        public string Message { get; set; }
        public bool IsLoggedIn { get; set; }
        public FacebookUser FacebookUser { get; set; }
        public ICommand FacebookLoginCommand { get; set; }
        public ICommand FacebookLogoutCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Awaits the task for at most timeoutInSec seconds, with the loader and IsBusy on when
        /// showLoader is set; IsBusy is cleared at the end either way, which ends a pull. An error
        /// or a timeout leaves TaskSuccessful false, is reported to App Center and handed to
        /// onError; the task itself is not stopped by a timeout.
        /// </summary>
        public async Task RunSafe(Task task, bool showLoader = true, string loaderText = null, int timeoutInSec = 30, Action<Exception> onError = null)
        {
            TaskSuccessful = false;
            try
            {
                if (showLoader)
                {
                    IsBusy = true;
                    loaderShown = true;
                    PageDialog.ShowLoading(loaderText);
                }
                if (await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(timeoutInSec))) != task)
                    throw new TimeoutException("No answer within " + timeoutInSec + " seconds");
                await task;
                TaskSuccessful = true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                onError?.Invoke(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
