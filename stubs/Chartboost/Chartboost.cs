// Stand-in for the Chartboost Unity SDK (namespace ChartboostSDK): CBExternal, Chartboost, CBLocation, CBImpressionError; serves blank placeholder ads.
using System;

namespace ChartboostSDK
{
    /// <summary>A named place in the game where an ad is shown.</summary>
    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string m_name;

        private CBLocation(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    public enum CBImpressionError
    {
        Internal,
        NoAdFound,
        SessionNotStarted
    }

    /// <summary>Starting the SDK.</summary>
    public static class CBExternal
    {
        public static void init()
        {
            Chartboost.s_initialized = true;
            UnityEngine.Debug.Log("Chartboost: initialized");
        }

        public static void setGameObjectName(string name)
        {
            // Only logged: this stub raises its events directly from the show calls, so the name
            // has no effect, while the real SDK sends its callbacks to that GameObject.
            UnityEngine.Debug.Log(string.Format("Chartboost: messages go to GameObject \"{0}\"", name));
        }
    }

    /// <summary>
    /// Shows: when initialized and filled, didDisplay… then didDismiss… (the placeholder is shown
    /// and closed), otherwise didFailToLoad…; all raised inside the show call.
    /// </summary>
    public static class Chartboost
    {
        /// <summary>Test switch: when true, every show fails with NoAdFound.</summary>
        public static bool NoFill;

        internal static bool s_initialized;

        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        /// <summary>
        /// didCacheInterstitial and didClickInterstitial are never raised by this stub; the real
        /// SDK raises them when an interstitial is cached or tapped.
        /// </summary>
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;


        public static void showInterstitial(CBLocation location)
        {
            if (!s_initialized || NoFill)
            {
                CBImpressionError error = s_initialized ? CBImpressionError.NoAdFound : CBImpressionError.SessionNotStarted;
                UnityEngine.Debug.Log(string.Format("Chartboost: no interstitial at {0}: {1}", location, error));
                if (didFailToLoadInterstitial != null)
                {
                    didFailToLoadInterstitial(location, error);
                }
                return;
            }
            UnityEngine.Debug.Log(string.Format("Chartboost: showing placeholder interstitial at {0}, then dismissing it", location));
            if (didDisplayInterstitial != null)
            {
                didDisplayInterstitial(location);
            }
            if (didDismissInterstitial != null)
            {
                didDismissInterstitial(location);
            }
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!s_initialized || NoFill)
            {
                CBImpressionError error = s_initialized ? CBImpressionError.NoAdFound : CBImpressionError.SessionNotStarted;
                UnityEngine.Debug.Log(string.Format("Chartboost: no rewarded video at {0}: {1}", location, error));
                if (didFailToLoadRewardedVideo != null)
                {
                    didFailToLoadRewardedVideo(location, error);
                }
                return;
            }
            UnityEngine.Debug.Log(string.Format("Chartboost: showing placeholder rewarded video at {0}, then dismissing it", location));
            if (didDisplayRewardedVideo != null)
            {
                didDisplayRewardedVideo(location);
            }
            if (didDismissRewardedVideo != null)
            {
                didDismissRewardedVideo(location);
            }
        }
    }
}
