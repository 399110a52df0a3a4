using System;
using DALSALIA.Contracts;
using DALSALIA.Models;
using Xamarin.Facebook.Login;

[assembly: Xamarin.Forms.Dependency(typeof(DALSALIA.Droid.FacebookService))]

namespace DALSALIA.Droid
{
    /// <summary>
    /// Facebook sign-in for the shared code. A cancelled sign-in is reported as an exception,
    /// since the callers take a null exception as a success.
    /// </summary>
    public class FacebookService : IFacebookService
    {
        public void Login(Action<FacebookUser, Exception> OnLoginCompleted)
        {
            var profile = LoginManager.Instance.LogIn();
            if (profile == null)
                OnLoginCompleted(null, new OperationCanceledException("Facebook sign-in was cancelled."));
            else
                OnLoginCompleted(new FacebookUser(profile.Id, profile.Token, "", "", "", ""), null);
        }

        public void Logout()
        {
            LoginManager.Instance.LogOut();
        }
    }
}
