// Stand-ins for the phone plug-ins: Umeng analytics (records nothing beyond a log line) and AndroidStatusBar
// (there is no status bar here). Not the real plug-ins.
namespace Umeng
{
    public static class Analytics
    {
        public static void Event(string eventId)
        {
            UnityEngine.Debug.Log("analytics event " + eventId);
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            UnityEngine.Debug.Log("analytics start");
        }
    }
}

public static class AndroidStatusBar
{
    public enum States
    {
        TranslucentOverContent
    }

    public static States statusBarState { get; set; }

    public static bool dimmed { get; set; }
}
