/*
 * String-keyed page navigation contract: page types are registered under keys with Configure, then
 * shown by key as normal or modal pages, optionally with a parameter.
 */
using System.Threading.Tasks;

namespace DALSALIA.Services
{
    public interface INavigationService
    {
        /// <summary>
        /// Key of the page currently shown.
        /// </summary>
        string CurrentPageKey { get; }

        void Configure(string pageKey, System.Type pageType);

        Task GoBack();
        Task NavigateModalAsync(string pageKey, bool animated = true);
        Task NavigateModalAsync(string pageKey, object parameter, bool animated = true);
        Task NavigateAsync(string pageKey, bool animated = true);
        Task NavigateAsync(string pageKey, object parameter, bool animated = true);
    }
}
