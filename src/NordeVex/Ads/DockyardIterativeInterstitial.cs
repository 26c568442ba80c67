/*
 * Counts game events and shows a plain interstitial once the count reaches a required threshold.
 * It owns a non-reward DockyardInterstitialAd. increaseCounter locks the interstitial through
 * DockyardAdManager and starts the fallback chain once the threshold is met and the ad is not
 * processing. The count resets only when an ad is about to show. Both failure and success unlock
 * the interstitial and are re-raised as this class's own events.
 */
using UnityEngine;

using NordeVex.Ads;

namespace NordeVex.Ads
{
    public class DockyardIterativeInterstitial
    {
        protected int m_count;
        protected int m_required_count = 3;
        protected DockyardInterstitialAd m_interstitial;

        /// <summary>
        /// Example with the default of 3: the third increaseCounter call starts a show; a value of
        /// 0 or less throws ArgumentException.
        /// </summary>
        public DockyardIterativeInterstitial(int required_count = 3)
        {
            this.m_required_count = required_count;

            if(this.RequiredCount <= 0) {
                throw new System.ArgumentException("Required Count must be greater than 0.");
            }

            // The no-argument constructor selects the interstitial settings, so constructing this
            // object can throw while those settings load.
            m_interstitial = new DockyardInterstitialAd();

            hookupCallbacks();
        }

        public int Count {
            get {
                return m_count;
            }
        }

        public int RequiredCount {
            get {
                return m_required_count;
            }
        }

        /// <summary>
        /// Uses &gt;=, so calls made after the threshold keep triggering attempts until the count
        /// is reset.
        /// </summary>
        public bool IsCountMet {
            get {
                return this.m_count >= this.RequiredCount;
            }
        }

        protected void hookupCallbacks()
        {
            m_interstitial.m_ad_already_processing += this.onAdAlreadyProcessing;
            m_interstitial.m_interstitial_will_show += this.onInterstitialWillShow;
            m_interstitial.m_interstitial_failed += this.onInterstitialFailed;
            m_interstitial.m_interstitial_shown += this.onInterstitialShown;
            // The reward events feed the same handlers, so both kinds of outcome are reported the
            // same way.
            m_interstitial.m_reward_will_show += this.onInterstitialWillShow;
            m_interstitial.m_reward_failed += this.onInterstitialFailed;
            m_interstitial.m_reward_shown += this.onInterstitialShown;
        }

        protected void unhookCallbacks()
        {

        }
        /// <summary>
        /// Example with a required count of 3: calls 1 and 2 only count. Call 3 locks and shows. If
        /// that show fails, the count stays at 3, so call 4 tries again.
        /// </summary>
        public void increaseCounter()
        {
            m_count++;

            if(this.IsCountMet && !m_interstitial.Processing) {
                DockyardAdManager.lockInterstitial(m_interstitial);
                m_interstitial.tryShowInterstitial();
            }
        }

        public void resetCount()
        {
            m_count = 0;
        }

        #region Event_Handling

        public delegate void OnAlreadyProcessing();
        public event OnAlreadyProcessing m_already_processing;
        private void onAdAlreadyProcessing()
        {
            DockyardAdManager.Log("==== Iterative Interstitial Already processing");
            if(this.m_already_processing != null) {
                this.m_already_processing();
            }
        }

        public delegate void OnWillShow();
        public event OnWillShow m_will_show;
        private void onInterstitialWillShow()
        {
            DockyardAdManager.Log("==== Iterative Interstitial Will Show");
            if(this.m_will_show != null) {
                this.m_will_show();
            }
            // Resetting here, and not on failure, means only an ad that actually begins showing
            // restarts the count.
            resetCount();
        }

        public delegate void OnShowFailed();
        public event OnShowFailed m_show_failed;
        private void onInterstitialFailed()
        {
            DockyardAdManager.Log("==== Iterative Interstitial Failed");
            if(this.m_show_failed != null) {
                this.m_show_failed();
            }
            // Releases the lock taken in increaseCounter; the shown handler releases it too.
            DockyardAdManager.unlockInterstitial();
        }

        public delegate void OnShown();
        public event OnShown m_shown;

        private void onInterstitialShown()
        {
            DockyardAdManager.Log("==== Iterative Interstitial shown");
            if(this.m_shown != null) {
                this.m_shown();
            }
            DockyardAdManager.unlockInterstitial();
        }

		#endregion
	}
}
