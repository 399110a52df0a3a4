/*
 * Names the app's functional modules, with None meaning no module.
 */
namespace DALSALIA.Utils
{
    public enum Module
    {
        Grades,
        Schedule,
        Balance,
        Account,
        OpenSections,
        None
    }
}
