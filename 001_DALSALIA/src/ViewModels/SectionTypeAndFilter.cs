/*
 * Two section enums: SectionType marks a section as regular, block or neither, and Filter chooses
 * all, open or closed sections.
 */
using DALSALIA.Models;
using DALSALIA.Services;
using DALSALIA.Utils;
using FFImageLoading.Forms;
using MvvmHelpers;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DALSALIA.ViewModels
{
    public enum SectionType
    {
        Regular,
        Block,
        None
    }

    public enum Filter
    {
        All,
        Open,
        Closed
    }
}
