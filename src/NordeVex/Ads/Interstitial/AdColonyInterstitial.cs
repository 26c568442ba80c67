/*
 * Shows AdColony video ads and V4VC reward ads for the zone ids passed in. IsValid and IsSupported
 * return true unconditionally, so the parent always tries this network. Each show first checks
 * availability for its zone. It then either raises will-show and shows the ad, or raises
 * show-failed so that the parent moves to the next option.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NordeVex.Ads.Interstitial
{
    public class AdColonyInterstitial : IInterstitialAd
    {
        protected bool m_is_reward_ad;

        protected string m_reward_item_id;

        protected string m_video_zone_id;
        protected string m_reward_zone_id;

        /// <summary>
        /// The parent passes the version, the app id, the interstitial zone and the reward zone, in
        /// that order.
        /// </summary>
        public AdColonyInterstitial(Dictionary<string, object> settings, params string[] ids) : base(settings, ids)
        {
        }

        public override bool IsValid {
            get {
                return true;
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
                return true;
            }
        }

        /// <summary>
        /// Reads ids[2] and ids[3], so fewer than four ids throws IndexOutOfRangeException; null
        /// zone ids are left out of the zones list.
        /// </summary>
        protected override void setup(Dictionary<string, object> settings, params string[] ids)
        {
            m_video_zone_id = ids[2];
            m_reward_zone_id = ids[3];

            List<string> zones = new List<string>();
            if(ids[2] != null)
                zones.Add(ids[2]);
            if(ids[3] != null)
                zones.Add(ids[3]);

            m_is_valid = true;
        }

        protected override void hookupCallbacks()
        {
            AdColony.OnAdAvailabilityChange += onAdAvailabilityChange;
        }

        protected override void unhookCallbacks()
        {
            AdColony.OnAdAvailabilityChange -= onAdAvailabilityChange;
        }

        public override void tryShowInterstitial()
        {
            enforceValidity();

            // Availability is checked on every call, so an unfilled zone fails straight away.
            if(AdColony.IsVideoAvailable(m_video_zone_id)) {
                raiseInterstitialWillShow();
                AdColony.ShowVideoAd(m_video_zone_id);
            } else {
                raiseInterstitialShowFailed();
            }
        }

        public override void tryShowReward()
        {
            enforceValidity();

            if(AdColony.IsV4VCAvailable(m_reward_zone_id)) {
                raiseRewardWillShow();
                AdColony.ShowV4VC(false, m_reward_zone_id);
            } else {
                raiseRewardShowFailed();
            }
        }

        /// <summary>
        /// Runs only the validity check; no ad is preloaded.
        /// </summary>
        public override void reload()
        {
            enforceValidity();
        }

        public override void destroy()
        {
            unhookCallbacks();
            m_reward_zone_id = null;
            m_video_zone_id = null;
            m_is_valid = false;
        }

        protected void onAdAvailabilityChange(bool available, string zone_id)
        {
            // Clears the loading flag on any availability change, whatever the zone or value.
            m_loading = false;
        }
    }
}
