/*
 * Boolean flags named after menu sections, stored in Realm. StudentModel holds one, deserialized
 * from its "menu" JSON field. No JsonProperty attributes are set, so JSON keys must match these
 * property names.
 */
using Realms;

namespace DALSALIA.Models
{
    public class Menu: RealmObject
    {
        public bool account_details { get; set; }
        public bool dashboard { get; set; }
        public bool calendar { get; set; }
        public bool class_schedule { get; set; }
        public bool grades { get; set; }
        public bool student_balance { get; set; }
        public bool prereg { get; set; }
        public bool register { get; set; }
        public bool available_section { get; set; }
        public bool audio_visual_presentation { get; set; }
        public bool help_support { get; set; }
    }
}
