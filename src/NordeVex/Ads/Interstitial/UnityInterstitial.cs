/*
 * Unity Ads provider. setup reads an optional "precache" flag and a "debug" level name from the
 * settings and writes them to the global Advertisement settings. Both show methods check that the
 * SDK is initialized and the zone is ready, raise the will-show event, and show with results sent
 * to DockyardAdManager.unityAdCallback; otherwise they raise the failed event. No SDK callbacks
 * are hooked, and reload does nothing.
 */
using System;
using System.Collections.Generic;
using NordeVex.Ads.Util;
using UnityEngine;
using UnityEngine.Advertisements;

namespace NordeVex.Ads.Interstitial
{
    public class UnityInterstitial : IInterstitialAd
    {
        protected const String REWARD_VIDEO = "rewardedVideoZone";
        protected const String PRECACHE_ID = "precache";
        protected const String DEBUG_ID = "debug";

        protected String m_ad_id;
        protected String m_return_item_id;

        protected bool m_allow_precache = true;
        protected bool m_pauses = true;

        public UnityInterstitial(Dictionary<String, object> settings, params String[] ids)
            : base(settings, ids)
        { }

        public override bool IsValid { get { return m_is_valid; } }

        public override bool IsSupported { get { return Advertisement.isSupported; } }

        public override bool SupportsRewardAd { get { return true; } }

        protected override bool RequiresArgs { get { return true; } }

        protected override void setup(Dictionary<String, object> settings, params String[] ids)
        {
            if (settings.ContainsKey(PRECACHE_ID))
            {
                // A value that is absent or not a bool falls back to true.
                m_allow_precache = (settings[PRECACHE_ID] as bool?) ?? true;
            }
            else
            {
                m_allow_precache = true;
            }

            Advertisement.DebugLevel debug_level = Advertisement.DebugLevel.NONE;
            if (settings.ContainsKey(DEBUG_ID))
            {
                try
                {
                    // Enum.Parse is case-sensitive and throws on a null or unknown name; for
                    // example, a non-string value gives null, the parse throws, and the catch
                    // falls back to NONE.
                    debug_level = (Advertisement.DebugLevel)Enum.Parse(typeof(Advertisement.DebugLevel), settings[DEBUG_ID] as String);
                }
                catch
                {
                    debug_level = Advertisement.DebugLevel.NONE;
                }
            }
            else
            {
                debug_level = Advertisement.DebugLevel.NONE;
            }

            // These are static SDK settings, so the most recently constructed instance decides
            // them for all.
            Advertisement.allowPrecache = m_allow_precache;
            Advertisement.debugLevel = debug_level;

            // Only the first id is kept; the base constructor has already ensured at least one
            // exists.
            m_ad_id = ids[0];
            m_is_valid = true;
        }

        protected override void hookupCallbacks()
        { }
        protected override void unhookCallbacks()
        { }

        public override void tryShowInterstitial()
        {
            enforceValidity();
            // A null zone asks about the default placement.
            if (Advertisement.isInitialized && Advertisement.isReady(null))
            {
                raiseInterstitialWillShow();
                var options = new ShowOptions();
                options.pause = m_pauses;
                //Fire the adCallbackHandler on return
                options.resultCallback = DockyardAdManager.unityAdCallback;
                Advertisement.Show(null, options);
            }
            else
            {
                raiseInterstitialShowFailed();
            }
        }

        public override void tryShowReward()
        {
            enforceValidity();
            if (Advertisement.isInitialized && Advertisement.isReady(REWARD_VIDEO))
            {
                DockyardAdManager.Log("Unity Ads will show.");
                raiseRewardWillShow();
                // Rewarded ads always use the fixed REWARD_VIDEO zone, not m_ad_id.
                Advertisement.Show(REWARD_VIDEO, new ShowOptions { pause = m_pauses, resultCallback = DockyardAdManager.unityAdCallback });
            }
            else
            {
                raiseRewardShowFailed();
            }
        }

        public override void reload()
        { }

        /// <summary>
        /// After destroy, IsValid is false, so enforceValidity throws in debug builds on any later
        /// show.
        /// </summary>
        public override void destroy()
        {
            m_ad_id = null;
            m_is_valid = false;
            m_return_item_id = null;

            if (onAdCompleted != null)
            {
                onAdCompleted = null;
            }
        }

        /// <summary>
        /// Passes the stored item id, then clears it so a second outcome reports a null id.
        /// </summary>
        protected void rewardCallback(RewardInterstitialOutcome outcome)
        {
            if (onAdCompleted != null)
            {
                onAdCompleted(outcome, m_return_item_id);
            }
            m_return_item_id = null;
        }
    }
}
