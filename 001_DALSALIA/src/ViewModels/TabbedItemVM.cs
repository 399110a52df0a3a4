/*
 * Declares TabbedItemVM, a class with only an empty constructor and no other members.
 */
namespace DALSALIA.ViewModels
{
    public class TabbedItemVM
    {
        public TabbedItemVM()
        {
        }
    }
}
