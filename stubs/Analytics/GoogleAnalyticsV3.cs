// Stand-in for the Google Analytics V3 Unity plugin: the GoogleAnalyticsV3 component; prints sessions and screens instead of sending them.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("GoogleAnalytics: session started");
    }

    public void StopSession()
    {
        Debug.Log("GoogleAnalytics: session stopped");
    }

    public void LogScreen(string title)
    {
        Debug.Log(string.Format("GoogleAnalytics: screen \"{0}\"", title));
    }
}
