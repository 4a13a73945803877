// Stand-in for the AppsFlyer SDK: it keeps the events it is asked to track.
using System.Collections.Generic;

public static class AppsFlyer
{
    /// <summary>The names of the events tracked so far (not an SDK member).</summary>
    public static readonly List<string> trackedEvents = new List<string>();

    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string appID) { }
    public static void init(string key, string callbackObject) { }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        trackedEvents.Add(eventName);
    }
}
