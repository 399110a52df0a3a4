// Stand-in for OneSignal: records the tags it is given.
using System.Collections.Generic;

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public Dictionary<string, string> Tags { get; } = new Dictionary<string, string>();

        public void SendTags(IDictionary<string, string> tags)
        {
            foreach (var tag in tags) Tags[tag.Key] = tag.Value;
        }
    }
}
