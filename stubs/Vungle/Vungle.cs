// Stand-in for the Vungle Unity SDK: the static Vungle class; plays blank placeholder video ads.
using System;

/// <summary>
/// init reports a cached ad at the start of the next frame (unless NoFill); playAd raises
/// onAdStartedEvent, onAdViewedEvent(full length, full length) and onAdEndedEvent inside the call.
/// </summary>
public static class Vungle
{
    /// <summary>Test switch: when true, no ad is ever cached or available.</summary>
    public static bool NoFill;

    public static event Action onCachedAdAvailableEvent;
    public static event Action onAdStartedEvent;
    public static event Action onAdEndedEvent;
    public static event Action<double, double> onAdViewedEvent;

    /// <summary>Length in seconds of the placeholder video.</summary>
    private const double AD_LENGTH = 15.0;

    private static bool s_initialized;
    private static bool s_sound_enabled = true;


    public static void init(string androidId, string iosId)
    {
        s_initialized = true;
        UnityEngine.Debug.Log(string.Format("Vungle: initialized with app id {0} (iOS {1})", androidId, iosId));
        UnityEngine.EngineHost.Post(delegate {
            if (!isAdvertAvailable())
            {
                UnityEngine.Debug.Log("Vungle: no ad to cache");
                return;
            }
            UnityEngine.Debug.Log("Vungle: placeholder ad cached");
            if (onCachedAdAvailableEvent != null)
            {
                onCachedAdAvailableEvent();
            }
        });
    }

    public static bool isAdvertAvailable()
    {
        return s_initialized && !NoFill;
    }

    public static void setSoundEnabled(bool enabled)
    {
        s_sound_enabled = enabled;
        UnityEngine.Debug.Log(string.Format("Vungle: sound {0}", enabled ? "on" : "off"));
    }

    public static void playAd(bool incentivized, string user)
    {
        if (!isAdvertAvailable())
        {
            UnityEngine.Debug.Log("Vungle: no ad available; nothing played");
            return;
        }
        UnityEngine.Debug.Log(string.Format("Vungle: playing placeholder {0}video ad ({1}s, sound {2})",
            incentivized ? "incentivized " : string.Empty, AD_LENGTH, s_sound_enabled ? "on" : "off"));
        if (onAdStartedEvent != null)
        {
            onAdStartedEvent();
        }
        if (onAdViewedEvent != null)
        {
            onAdViewedEvent(AD_LENGTH, AD_LENGTH);
        }
        if (onAdEndedEvent != null)
        {
            onAdEndedEvent();
        }
    }
}
