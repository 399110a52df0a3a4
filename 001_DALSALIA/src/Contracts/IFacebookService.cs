/*
 * Contract for Facebook sign-in: Login reports a user or an exception through a callback.
 */
using System;
using DALSALIA.Models;

namespace DALSALIA.Contracts
{
    public interface IFacebookService
    {
        void Login(Action<FacebookUser, Exception> OnLoginCompleted);
        void Logout();
    }
}
