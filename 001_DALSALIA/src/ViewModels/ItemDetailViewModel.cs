/*
 * Holds one Item for a detail view, taking its Text as the page title.
 */
using DALSALIA.Models;

namespace DALSALIA.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public Item Item { get; set; }
        public ItemDetailViewModel(Item item = null)
        {
            Title = item?.Text;
            Item = item;
        }
    }
}
