/*
 * Realm-persisted record of four plain strings for a course section, with no computed members.
 */
using Realms;

namespace DALSALIA.Models
{
    public class Section : RealmObject
    {
        public string Course { get; set; }

        public string Schedule { get; set; }

        public string MarkedSections { get; set; }

        public string Conflict { get; set; }

    }
}
