/*
 * An iAd entry that never shows an ad. setup marks it invalid and IsSupported returns false, so
 * the parent's request and show walks skip it. Direct show calls raise the matching show-failed
 * event, and a reward show throws in debug builds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.iOS;

namespace NordeVex.Ads.Interstitial
{

    public class AppleInterstitial : IInterstitialAd
    {
        protected const string AUTO_REFRESH_ID = "auto-refresh"; 
        protected bool m_auto_refresh;

        public AppleInterstitial(Dictionary<string, object> settings, params string[] ids) : base(settings, ids)
        {
        }

        public override bool IsValid {
            get {
                return m_is_valid;
            }
        }

        public override bool IsSupported {
            get {
                return false;
            }
        }

        public override bool SupportsRewardAd {
            get {
                return false;
            }
        }

        protected override bool RequiresArgs {
            get {
                return false;
            }
        }

        protected override void setup(Dictionary<string, object> settings, params string[] ids)
        {
            // Settings and ids are ignored, and the wrapper stays invalid.
            m_is_valid = false;
        }

        protected override void hookupCallbacks()
        {
        }

        protected override void unhookCallbacks()
        {
        }

        public override void tryShowInterstitial()
        {
            // Reports failure at once so the parent can move to its next option.
            raiseInterstitialShowFailed();
        }

        public override void tryShowReward()
        {
            // Debug builds throw InvalidOperationException; other builds raise the reward failure.
            if(UnityEngine.Debug.isDebugBuild) {
                throw new InvalidOperationException("iAD does not support reward ads.");
            }
            raiseRewardShowFailed();
        }

        protected bool isLoaded()
        {
            return false;
        }

        public override void reload()
        {
        }

        public override void destroy()
        {
            unhookCallbacks();
            m_is_valid = false;
            // Drops all completion subscribers, including the parent's.
            if(onAdCompleted != null) {
                onAdCompleted = null;
            }
        }

        private void onInterstitialWasLoaded()
        {
            m_loading = false;
        }
    }
}
