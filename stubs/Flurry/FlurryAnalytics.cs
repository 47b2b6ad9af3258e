// Stand-in for the Flurry analytics plug-in: a session start is printed.
using UnityEngine;

namespace KHD
{
    public class FlurryAnalytics
    {
        static readonly FlurryAnalytics instance = new FlurryAnalytics();
        public static FlurryAnalytics Instance { get { return instance; } }

        public void StartSession(string iosKey, string androidKey, bool sendCrashReports)
        {
            Debug.Log("[analytics] session started with key " + androidKey);
        }
    }
}
