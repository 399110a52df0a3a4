/*
 * Declares the Batch, SmartUpdate and Normal modes as an enum.
 */
using DALSALIA.Models;
using DALSALIA.Services;
using DALSALIA.Utils;
using Xamarin.Essentials;

namespace DALSALIA.ViewModels
{
    public enum Mode
    {
        Batch,
        SmartUpdate,
        Normal
    }
}
