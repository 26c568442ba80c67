/*
 * Vungle provider. setup requires two ids, Android and iOS, reads optional sound and
 * completion-percent settings, and marks the ad as loading. The ad stays loading until Vungle's
 * cached-ad event calls onCachedAdLoaded. destroy unsubscribes from that event. Both show methods
 * check Vungle.isAdvertAvailable and play the ad, non-incentivized for interstitials and
 * incentivized for rewards.
 */
using System;
using System.Collections.Generic;
using NordeVex.Ads.Util;
using UnityEngine;

namespace NordeVex.Ads.Interstitial
{
    public class VungleInterstitial : IInterstitialAd
    {
        protected const String SOUND_ENABLED_ID = "sound-enabled";
        protected const String PERCENT_COMPLETE_ID = "percent-complete";

        protected String m_android_id;
        protected String m_ios_id;
        protected bool m_incentivized;
        protected bool m_sound_enabled;
        protected String m_reward_item_id;
        protected double m_required_percent = 1.0;

        public VungleInterstitial(Dictionary<String, object> settings, params String[] ids)
            : base(settings, ids)
        { }

        public override bool IsValid { get { return m_is_valid; } }

        public override bool IsSupported { get { return true; } }

        public override bool SupportsRewardAd { get { return true; } }

        protected override bool RequiresArgs { get { return true; } }

        protected override void setup(Dictionary<String, object> settings, params String[] ids)
        {
            // The base constructor already rejected an empty ids array; this adds the need for a
            // second id.
            if (ids.Length < 2)
            {
                throw new ArgumentException(string.Format("{0} requires 2 ad ids.", GetType().Name));
            }

            if (settings.ContainsKey(SOUND_ENABLED_ID))
            {
                // A value that is absent or not a bool falls back to true.
                m_sound_enabled = (settings[SOUND_ENABLED_ID] as bool?) ?? true;
            }
            else
            {
                m_sound_enabled = true;
            }

            if (settings.ContainsKey(PERCENT_COMPLETE_ID))
            {
                // The "as double?" test yields null for a boxed float or int, so a value stored as
                // 0.5f falls back to 1.0.
                m_required_percent = (settings[PERCENT_COMPLETE_ID] as double?) ?? 1.0;
            }
            else
            {
                m_required_percent = 1.0;
            }
            // Caps the value at 1; for example, 1.5 becomes 1. Values below 1, including negative
            // ones, pass through.
            m_required_percent = Mathf.Min(1, (float)m_required_percent);

            m_android_id = ids[0];
            m_ios_id = ids[1];
            // The ad starts as loading, so isLoaded stays false until Vungle reports a cached ad.
            m_loading = true;
            m_is_valid = true;
        }

        protected override void hookupCallbacks()
        {
            // Subscribes to a static event, which holds this instance until destroy calls
            // unhookCallbacks.
            Vungle.onCachedAdAvailableEvent += onCachedAdLoaded;
        }

        protected override void unhookCallbacks()
        {
            Vungle.onCachedAdAvailableEvent -= onCachedAdLoaded;
        }

        public override void tryShowInterstitial()
        {
            enforceValidity();
            if (Vungle.isAdvertAvailable())
            {
                raiseInterstitialWillShow();
                Vungle.setSoundEnabled(m_sound_enabled);
                Vungle.playAd(false, string.Empty);
            }
            else
            {
                raiseInterstitialShowFailed();
            }
        }

        public override void tryShowReward()
        {
            enforceValidity();
            if (Vungle.isAdvertAvailable())
            {
                raiseRewardWillShow();
                Vungle.setSoundEnabled(m_sound_enabled);
                Vungle.playAd(true, string.Empty);
            }
            else
            {
                raiseRewardShowFailed();
            }
        }

        protected bool isLoaded()
        {
            // True only once the cached-ad event has fired and Vungle still reports an ad.
            return !m_loading && Vungle.isAdvertAvailable();
        }

        public override void reload()
        { }

        public override void destroy()
        {
            unhookCallbacks();
            m_android_id = null;
            m_ios_id = null;
            m_is_valid = false;
            m_reward_item_id = null;

            if (onAdCompleted != null)
            {
                onAdCompleted = null;
            }
        }

        protected void onCachedAdLoaded()
        {
            m_loading = false;
        }

        /// <summary>
        /// Passes the stored item id, then clears it so a repeated outcome reports a null id.
        /// </summary>
        protected void rewardCallback(RewardInterstitialOutcome outcome)
        {
            if (onAdCompleted != null)
            {
                onAdCompleted(outcome, m_reward_item_id);
            }
            m_reward_item_id = null;
        }
    }
}
