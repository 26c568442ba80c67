// Stand-in for the AdColony Unity SDK: AdColony, AdColonyAd and ADCVideoZoneType; serves blank placeholder videos.
using System;
using System.Collections.Generic;

/// <summary>Kinds of AdColony zone (used by ADCVideoZone).</summary>
public enum ADCVideoZoneType
{
    None,
    Interstitial,
    V4VC
}

/// <summary>Details of a finished AdColony video.</summary>
public class AdColonyAd
{
    public bool shown;

    public string toString()
    {
        return string.Format("AdColonyAd(shown: {0})", shown);
    }
}

/// <summary>
/// Once configured, every configured zone has a placeholder video (unless NoFill). Configure
/// reports each zone's availability at the start of the next frame; show results are raised
/// inside the show call.
/// </summary>
public static class AdColony
{
    /// <summary>Test switch: when true, no zone has a video (nothing available, shows fail).</summary>
    public static bool NoFill;

    public static event Action OnVideoStarted;
    public static event Action<bool> OnVideoFinished;
    public static event Action<AdColonyAd> OnVideoFinishedWithInfo;
    public static event Action<bool, string, int> OnV4VCResult;
    public static event Action<bool, string> OnAdAvailabilityChange;

    private const string V4VC_CURRENCY = "credits";
    private const int V4VC_AMOUNT = 1;

    private static bool s_configured;
    private static readonly HashSet<string> s_zones = new HashSet<string>();


    public static void Configure(string version, string appId, params string[] zoneIds)
    {
        s_configured = true;
        List<string> zones = new List<string>();
        if (zoneIds != null)
        {
            foreach (string zone in zoneIds)
            {
                if (!string.IsNullOrEmpty(zone))
                {
                    s_zones.Add(zone);
                    zones.Add(zone);
                }
            }
        }
        UnityEngine.Debug.Log(string.Format("AdColony: configured app {0} (version {1}) with zones [{2}]", appId, version, string.Join(", ", zones)));
        foreach (string zone in zones)
        {
            string zone_id = zone;
            UnityEngine.EngineHost.Post(delegate {
                bool available = IsVideoAvailable(zone_id);
                UnityEngine.Debug.Log(string.Format("AdColony: zone {0} availability: {1}", zone_id, available));
                if (OnAdAvailabilityChange != null)
                {
                    OnAdAvailabilityChange(available, zone_id);
                }
            });
        }
    }

    public static bool IsVideoAvailable(string zone)
    {
        return s_configured && !NoFill && zone != null && s_zones.Contains(zone);
    }

    public static bool IsV4VCAvailable(string zone)
    {
        return IsVideoAvailable(zone);
    }

    /// <summary>Raises OnVideoStarted then OnVideoFinished(true); OnVideoFinished(false) when no video.</summary>
    public static bool ShowVideoAd(string zone)
    {
        if (!IsVideoAvailable(zone))
        {
            UnityEngine.Debug.Log(string.Format("AdColony: no video available in zone {0}", zone));
            if (OnVideoFinished != null)
            {
                OnVideoFinished(false);
            }
            return false;
        }
        UnityEngine.Debug.Log(string.Format("AdColony: showing placeholder video ad in zone {0}", zone));
        if (OnVideoStarted != null)
        {
            OnVideoStarted();
        }
        if (OnVideoFinished != null)
        {
            OnVideoFinished(true);
        }
        return true;
    }

    /// <summary>Raises only OnV4VCResult: (true, currency, amount) when shown, else (false, "", 0).</summary>
    public static bool ShowV4VC(bool popup, string zone)
    {
        if (!IsV4VCAvailable(zone))
        {
            UnityEngine.Debug.Log(string.Format("AdColony: no V4VC video available in zone {0}", zone));
            if (OnV4VCResult != null)
            {
                OnV4VCResult(false, string.Empty, 0);
            }
            return false;
        }
        UnityEngine.Debug.Log(string.Format("AdColony: showing placeholder V4VC video in zone {0}; reward {1} {2}", zone, V4VC_AMOUNT, V4VC_CURRENCY));
        if (OnV4VCResult != null)
        {
            OnV4VCResult(true, V4VC_CURRENCY, V4VC_AMOUNT);
        }
        return true;
    }
}
