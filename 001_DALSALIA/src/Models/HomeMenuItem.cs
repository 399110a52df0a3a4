/*
 * Describes one navigation menu entry: its type id, icon, title, heading and divider flag.
 */
using Xamarin.Forms;

namespace DALSALIA.Models
{    
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }
        public ImageSource Icon { get; set; }
        public string Title { get; set; }
        public string Heading { get; set; }
        public bool ShowLine { get; set; }
    }
}
