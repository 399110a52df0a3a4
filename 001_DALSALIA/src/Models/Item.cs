/*
 * Plain data holder with an id, a text and a description, and no behaviour.
 */
namespace DALSALIA.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }

        public Item()
        {
        }
    }
}
