// Stand-in for the Unity Ads SDK (namespace UnityEngine.Advertisements): Advertisement, ShowOptions, ShowResult; shows blank placeholder ads.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    /// <summary>
    /// Once initialized every placement is ready (unless NoFill). Show calls the result callback
    /// inside the call: Finished when ready, otherwise Failed.
    /// </summary>
    public static class Advertisement
    {
        public enum DebugLevel
        {
            NONE,
            ERROR,
            WARNING,
            INFO,
            DEBUG
        }

        /// <summary>Test switch: when true, no placement is ever ready and shows fail.</summary>
        public static bool NoFill;

        public static bool isSupported { get { return true; } }

        public static bool isInitialized { get; private set; }

        public static bool allowPrecache { get; set; } = true;

        public static DebugLevel debugLevel { get; set; }



        public static void Initialize(string appId, bool testMode)
        {
            isInitialized = true;
            Debug.Log(string.Format("UnityAds: initialized game {0} (test mode {1}, precache {2}, debug level {3})", appId, testMode, allowPrecache, debugLevel));
        }

        /// <summary>A null placement means the default one.</summary>
        public static bool isReady(string placementId = null)
        {
            return isInitialized && !NoFill;
        }

        public static void Show(string placementId = null, ShowOptions options = null)
        {
            string placement = placementId ?? "(default)";
            ShowResult result;
            if (isReady(placementId))
            {
                Debug.Log(string.Format("UnityAds: showing placeholder ad in placement {0}", placement));
                result = ShowResult.Finished;
            }
            else
            {
                Debug.Log(string.Format("UnityAds: placement {0} is not ready; nothing shown", placement));
                result = ShowResult.Failed;
            }
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }
}
