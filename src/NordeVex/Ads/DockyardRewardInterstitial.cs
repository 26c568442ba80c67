/*
 * Shows reward ads through a reward-mode DockyardInterstitialAd and reports the outcome together
 * with a reward id. show stores the caller's callback and picks the reward id, then locks the
 * interstitial and starts the reward fallback chain. The shown and failed events unlock it and
 * pass SUCCESS or FAILURE to giveItemOnClose, which forwards the outcome and id to the callback.
 * giveItemOnClose is also the wrapper's completion callback.
 */
using UnityEngine;
using System;
using NordeVex.Ads;

using NordeVex.Ads.Util;

namespace NordeVex.Ads
{
    public class DockyardRewardInterstitial
    {
		#region Settings
		protected DockyardInterstitialAd m_interstitial;

		/// <summary>
		/// Pool of reward ids from the constructor; when it is null or empty, HasRewardItems is
		/// false.
		/// </summary>
		protected string[] m_rewards;
		protected string m_reward_id;
		/// <summary>
		/// Replaced on every show call, and cleared when the call passes no callback.
		/// </summary>
		protected Action<RewardInterstitialOutcome, string> m_reward_callback;

		protected bool m_rewards_item = true;
		#endregion

		public DockyardRewardInterstitial(params string[] rewards)
		{
			// Passing a callback makes the wrapped ad a reward instance, which uses the reward
			// settings.
			m_interstitial = new DockyardInterstitialAd(giveItemOnClose);

			if(rewards == null || rewards.Length == 0) {
				m_rewards_item = false;
			}
			m_rewards = rewards;

			hookupCallbacks();
		}


		public bool HasRewardItems {
			get {
				return m_rewards_item;
			}
		}

		#region Interstitial_Setup
		protected void hookupCallbacks()
		{
			m_interstitial.m_ad_already_processing += this.onAdAlreadyProcessing;
			m_interstitial.m_interstitial_will_show += this.onInterstitialWillShow;
			m_interstitial.m_interstitial_failed += this.onInterstitialFailed;
			m_interstitial.m_interstitial_shown += this.onInterstitialShown;
			m_interstitial.m_reward_will_show += this.onInterstitialWillShow;
			m_interstitial.m_reward_failed += this.onInterstitialFailed;
			m_interstitial.m_reward_shown += this.onInterstitialShown;
		}

		#endregion

		#region Show
		public void show(string reward_id, Action<RewardInterstitialOutcome, string> reward_callback = null)
		{
			// The callback is swapped before the Processing check, so a call made while an ad is
			// processing still replaces it, even though no new ad starts.
			m_reward_callback = null;
			if(reward_callback != null) {
				m_reward_callback = reward_callback;
			}
			if(m_interstitial.Processing) {
				return;
			}

			if(string.IsNullOrEmpty(reward_id)) {
				// Example: with rewards {"gems","coins"}, the integer Random.Range(0, 2) excludes
				// its upper bound and returns 0 or 1; with no rewards, the id is null.
				m_reward_id = (m_rewards != null && m_rewards.Length > 0) ? m_rewards[UnityEngine.Random.Range(0, m_rewards.Length)] : null;
			} else {
				m_reward_id = reward_id;
			}

			DockyardAdManager.lockInterstitial(m_interstitial);
			m_interstitial.tryShowRewardAd();
		}
		#endregion


		/// <summary>
		/// Called by wrapper completion and by both result handlers; each call overwrites
		/// m_reward_id with the id it receives.
		/// </summary>
		protected void giveItemOnClose(RewardInterstitialOutcome outcome, string reward_id)
		{
			m_reward_id = reward_id;
			if(this.m_reward_callback != null) {
				this.m_reward_callback(outcome, reward_id);
			}
		}

		#region Event_Handling
		public delegate void OnAlreadyProcessing();
		public event OnAlreadyProcessing m_already_processing;

		protected void onAdAlreadyProcessing()
		{
			DockyardAdManager.Log("Ad already processing");
			if(this.m_already_processing != null) {
				this.m_already_processing();
			}
		}

		public delegate void OnWillShow();
		public event OnWillShow m_will_show;

		protected void onInterstitialWillShow()
		{
			DockyardAdManager.Log("==== Reward Will Show");
			if(this.m_will_show != null) {
				this.m_will_show();
			}
		}

		public delegate void OnShowFailed();
		public event OnShowFailed m_show_failed;

		private void onInterstitialFailed()
		{
			DockyardAdManager.Log("==== Reward Failed");
			if(this.m_show_failed != null) {
				this.m_show_failed();
			}
			DockyardAdManager.unlockInterstitial();
			// A failure carries the last chosen reward id to the callback.
			this.giveItemOnClose(RewardInterstitialOutcome.FAILURE, this.m_reward_id);
		}

		public delegate void OnShown(string reward);
		public event OnShown m_shown;
		private void onInterstitialShown()
		{
			DockyardAdManager.Log("==== Reward shown");
			if(this.m_shown != null) {
				this.m_shown(this.m_reward_id);
			}
			DockyardAdManager.unlockInterstitial();
			// Order: shown event, then unlock, then the SUCCESS callback.
			this.giveItemOnClose(RewardInterstitialOutcome.SUCCESS, this.m_reward_id);
		}
		#endregion
	}
}
