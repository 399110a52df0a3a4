/*
 * Distinguishes the two ways a user can sign in: normal credentials or Facebook.
 */
using DALSALIA.Models;
using DALSALIA.Services;
using DALSALIA.Utils;
using MvvmHelpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;

namespace DALSALIA.ViewModels
{
    public enum LoginType
    {
        Normal,
        Facebook
    }
}
