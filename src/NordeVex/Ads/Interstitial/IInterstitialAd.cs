/*
 * Base for ad providers that show interstitial and rewarded ads. The constructor checks its
 * arguments, then calls the subclass's setup and then hookupCallbacks, in that order. Subclasses
 * implement show, reload and destroy. Their protected raise helpers log and fire the matching
 * public events. onAdCompleted hands a reward outcome and an item id back to the caller.
 */
using System;
using System.Collections.Generic;
using NordeVex.Ads.Util;
using UnityEngine;

namespace NordeVex.Ads.Interstitial
{
    public abstract class IInterstitialAd
    {
        /// <summary>
        /// Static, so it is read once for all providers.
        /// </summary>
        protected static bool m_is_debug = Debug.isDebugBuild;

        protected bool m_is_valid;
        protected bool m_loading;
        public event interstitialWillShow m_interstitial_will_show;
        public event interstitialShowFailed m_interstitial_show_failed;
        public event interstitialShown m_interstitial_shown;
        public event rewardWillShow m_reward_will_show;
        public event rewardShowFailed m_reward_show_failed;
        public event rewardShown m_reward_shown;
        public delegate void interstitialWillShow();
        public delegate void interstitialShowFailed();
        public delegate void interstitialShown();
        public delegate void rewardWillShow();
        public delegate void rewardShowFailed();
        public delegate void rewardShown(RewardInterstitialOutcome outcome);

        /// <summary>
        /// ids must be non-empty only when RequiresArgs is true; settings must never be null.
        /// </summary>
        public IInterstitialAd(Dictionary<String, object> settings, params String[] ids)
        {
            // RequiresArgs is read from the base constructor before the subclass constructor body
            // runs, so its override must return a constant.
            if (RequiresArgs)
            {
                if (ids == null || ids.Length == 0)
                {
                    throw new ArgumentException(string.Format("{0} requires an ad id.", GetType().Name));
                }
            }
            if (settings == null)
            {
                throw new ArgumentNullException("Settings cannot be null.");
            }

            // Subclass fields get their initializers before this call, but the subclass
            // constructor body has not run yet.
            setup(settings, ids);
            hookupCallbacks();
        }

        public abstract bool IsValid { get; }
        public abstract bool IsSupported { get; }
        public abstract bool SupportsRewardAd { get; }
        protected abstract bool RequiresArgs { get; }

        protected abstract void setup(Dictionary<String, object> settings, params String[] ids);
        protected abstract void hookupCallbacks();
        protected abstract void unhookCallbacks();

        public abstract void tryShowInterstitial();
        public abstract void tryShowReward();
        public abstract void reload();
        public abstract void destroy();

        public bool IsLoading { get { return m_loading; } }
        /// <summary>
        /// Set by the caller. Subclasses invoke it with the outcome and the stored item id.
        /// </summary>
        public System.Action<RewardInterstitialOutcome, String> onAdCompleted
        {
            get;
            set;
        }

        /// <summary>
        /// Checks only in debug builds. In release builds an invalid ad goes on without throwing.
        /// </summary>
        protected void enforceValidity()
        {
            if (Debug.isDebugBuild)
            {
                if (!IsValid)
                {
                    throw new AdNotValidException("Ad is no longer valid.");
                }
            }
        }

        protected void raiseInterstitialWillShow()
        {
            DockyardAdManager.Log("Raising Interstitial Show: {0}", GetType().Name);
            // Each raise helper logs first, then invokes the event only when it has subscribers,
            // because invoking a null event throws.
            if (m_interstitial_will_show != null)
            {
                m_interstitial_will_show();
            }
        }

        protected void raiseInterstitialShowFailed()
        {
            DockyardAdManager.Log("Raising Interstitial Show Failed: {0}", GetType().Name);
            if (m_interstitial_show_failed != null)
            {
                m_interstitial_show_failed();
            }
        }

        protected void raiseInterstitialShown()
        {
            DockyardAdManager.Log("Raising Interstitial Shown: {0}", GetType().Name);
            if (m_interstitial_shown != null)
            {
                m_interstitial_shown();
            }
        }

        protected void raiseRewardWillShow()
        {
            DockyardAdManager.Log("Raising Reward Show: {0}", GetType().Name);
            if (m_reward_will_show != null)
            {
                m_reward_will_show();
            }
        }

        protected void raiseRewardShowFailed()
        {
            DockyardAdManager.Log("Raising Reward Show Failed: {0}", GetType().Name);
            if (m_reward_show_failed != null)
            {
                m_reward_show_failed();
            }
        }

        protected void raiseRewardShown(RewardInterstitialOutcome outcome)
        {
            DockyardAdManager.Log("Raising Reward Shown: {0}", GetType().Name);
            if (m_reward_shown != null)
            {
                m_reward_shown(outcome);
            }
        }
    }
}
