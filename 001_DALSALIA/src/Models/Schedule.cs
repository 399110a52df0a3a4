/*
 * Stores one class meeting in Realm, with the day and start and end times kept as strings.
 */
using Realms;

namespace DALSALIA.Models
{
    public class Schedule : RealmObject
    {
        [Preserve]
        public string Day { get; set; }
        [Preserve]
        public string Start_Time { get; set; }
        [Preserve]
        public string End_Time { get; set; }
    }
}
