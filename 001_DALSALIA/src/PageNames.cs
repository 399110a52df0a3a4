/*
 * Page name constants, each equal to its own identifier through nameof.
 */
namespace DALSALIA
{
    public static class PageNames
    {
        public const string LoginPage = nameof(LoginPage);
        public const string MainPage = nameof(MainPage);
    }
}
