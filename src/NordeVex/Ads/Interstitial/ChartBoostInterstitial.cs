/*
 * Shows Chartboost interstitials or rewarded videos at the default location. m_reward records
 * which kind was requested last, so willDisplayVideo raises the matching will-show event. The
 * load-failure handlers raise the interstitial or reward show-failed event. The wrapper is always
 * supported and becomes valid in setup.
 */
using UnityEngine;
using System.Collections.Generic;
using ChartboostSDK;

namespace NordeVex.Ads.Interstitial
{
    public class ChartBoostInterstitial : IInterstitialAd
    {
        /// <summary>
        /// Set by each show call and read when the video is about to display.
        /// </summary>
        protected bool m_reward;

        public ChartBoostInterstitial(Dictionary<string, object> settings, params string[] ids) : base(settings, ids)
        {
        }

        public override bool IsValid {
            get {
                return m_is_valid;
            }
        }

        public override bool IsSupported {
            get {
                return true;
            }
        }

        public override bool SupportsRewardAd {
            get {
                return true;
            }
        }

        protected override bool RequiresArgs {
            get {
                return false;
            }
        }

        protected override void setup(Dictionary<string, object> settings, params string[] ids)
        {
            // Settings and ids are ignored; the parent passes an empty dictionary.
            m_is_valid = true;
        }

        protected override void hookupCallbacks()
        {
        }

        protected override void unhookCallbacks()
        {
        }

        public override void tryShowInterstitial()
        {
            enforceValidity();
            m_reward = false;
            DockyardAdManager.Log("Trying to show chartboost.");
			// No availability check is made here; a failure surfaces only through the failure
			// handlers.
			Chartboost.showInterstitial(CBLocation.Default);
        }

        public override void tryShowReward()
        {
            enforceValidity();
            m_reward = true;
			Chartboost.showRewardedVideo(CBLocation.Default);
           
        }

        /// <summary>
        /// Does nothing, so the parent's request call does not preload an ad.
        /// </summary>
        public override void reload()
        {
        }

        public override void destroy()
        {
            unhookCallbacks();
            m_is_valid = false;
        }

		void willDisplayVideo (CBLocation location)
		{
			Debug.Log(string.Format("(ADS) Chartboost Will display video {0}", GetHashCode()));
			// Picks the event from the most recent show call.
			if (m_reward) {
				this.raiseRewardWillShow ();
			} else {
				this.raiseInterstitialWillShow ();
			}
		}
			
		void onFailedToload (CBLocation location, CBImpressionError error)
		{
			Debug.Log("(ADS) Chartboost Interstitial Failed to load");
			this.raiseInterstitialShowFailed ();
		}

		void onFailedToLoadReward (CBLocation location, CBImpressionError error)
		{
			Debug.Log("(ADS) Chartboost Reward failed to load.");
			this.raiseRewardShowFailed ();
		}
    }
}
