/*
 * Navigation targets. Values are implicit, so reordering or inserting members changes their
 * underlying integers.
 */
namespace DALSALIA.Models
{
    public enum MenuItemType
    {
        Dashboard,
        Dashboard3,
        SchoolCalendar,
        About,
        Balance,
        ScheduleTabbed,
        Logout,
        Login2,
        Grades,
        OpenSection,
        PreAdvised,
        AccountDetails,
        PreRegistered,
        HelpAndSupport,
        AVP
    }
}
