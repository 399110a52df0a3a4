// Stand-in for App Center: records what it is given.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }

        /// <summary>
        /// Only records the secret and ignores the services, unlike App Center, which starts them.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) { AppSecret = appSecret; }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static List<string> Events { get; } = new List<string>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (Events) Events.Add(name);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (Errors) Errors.Add(exception);
        }
    }
}
