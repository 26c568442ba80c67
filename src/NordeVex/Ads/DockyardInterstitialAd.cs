/*
 * Builds an ordered fallback chain of ad network wrappers from settings and uses it to show a
 * plain interstitial or a reward ad, re-raising the results as its own events. The constructor
 * turns each name in the settings "ordering" list into a wrapper when that network is enabled in
 * AdSettings, and routes every wrapper's show events back to handlers here. m_ad_index is the
 * cursor that request, both show methods and the show-failed handlers share. A failed show
 * advances the cursor and retries until the list runs out. A final failure or a completed show
 * resets the cursor to 0 and unpauses audio.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using NordeVex.Ads.Util;
using NordeVex.Ads.Interstitial;

namespace NordeVex.Ads
{
	public class DockyardInterstitialAd
	{
		/// <summary>
		/// Wrappers in the order of the settings list, so earlier entries are tried first; it is
		/// empty when no listed name matches an enabled network.
		/// </summary>
		protected IInterstitialAd[] m_ad_options;
		/// <summary>
		/// Shared cursor into m_ad_options; destroy sets it to -1 so that IsIndexValid fails
		/// afterwards.
		/// </summary>
		protected int m_ad_index;

		/// <summary>
		/// Set only for reward instances, and invoked from each wrapper's onAdCompleted.
		/// </summary>
		protected Action<RewardInterstitialOutcome, string> m_reward_callback;

		protected bool m_processing = false;

		public DockyardInterstitialAd(Action<RewardInterstitialOutcome, string> reward_callback = null)
		{
			// Must be set before loadSettings, because it selects the reward or interstitial
			// dictionary.
			this.IsReward = reward_callback != null;

			var dict = loadSettings(this.IsReward);
			List<IInterstitialAd> options = new List<IInterstitialAd>();

			// A missing "ordering" key throws from the dictionary indexer, while a value that is
			// not a List<object> becomes null and raises AdNotValidException.
			var orderings = dict["ordering"] as List<object>;
			if(orderings == null) {
				throw new AdNotValidException("No ad orders could be found.");
			}

			string adName = null;
			// Empty and non-string entries are skipped, and names are lowercased before being
			// compared with the ID constants; a name listed twice adds two separate wrappers.
			for(int i = 0; i < orderings.Count; i++) {
				adName = orderings[i] as string;
				if(string.IsNullOrEmpty(adName)) {
					continue;
				}

				adName = adName.ToLower();
				if(AdSettings.SupportIAdInterstitial && adName.Equals(DockyardAdSettings.IAD_ADS_ID)) {
					// Each network reads its own key from dict; a missing key throws from the
					// indexer, while a value that is not a dictionary is passed on as null.
					options.Add(this.setupAd(new AppleInterstitial(dict["iad"] as Dictionary<string, object>)));
				} else if(AdSettings.HasAdmobInterstitial && adName.Equals(DockyardAdSettings.ADMOB_ADS_ID)) {
					options.Add(this.setupAd(new AdmobInterstitial(dict["admob"] as Dictionary<string, object>, AdSettings.AdmobInsterstitialId)));
				} else if(AdSettings.HasUnityAd && adName.Equals(DockyardAdSettings.UNITY_ADS_ID)) {
					options.Add(this.setupAd(new UnityInterstitial(dict["unityads"] as Dictionary<string, object>, AdSettings.UnityAdId)));
				} else if(AdSettings.HasVungle && adName.Equals(DockyardAdSettings.VUNGLE_ADS_ID)) {
					options.Add(this.setupAd(new VungleInterstitial(dict["vungle"] as Dictionary<string, object>, AdSettings.VungleAndroidId, AdSettings.VungleIOSId)));
				} else if(AdSettings.HasAdColony && adName.Equals(DockyardAdSettings.ADCOLONY_ADS_ID)) {
					options.Add(this.setupAd(new AdColonyInterstitial(dict["adcolony"] as Dictionary<string, object>, AdSettings.AdColonyVersion, AdSettings.AdColonyAppId, AdSettings.AdColonyInterstitialZone, AdSettings.AdColonyRewardZone)));
				} else if(AdSettings.HasChartboost && adName.Equals(DockyardAdSettings.CHARTBOOST_ADS_ID)) {
					// Chartboost receives an empty dictionary rather than a section of the
					// settings.
					options.Add(this.setupAd(new ChartBoostInterstitial(new Dictionary<string, object>())));
				}

			}

			m_ad_options = options.ToArray();
			options.Clear();
			options = null;

			// Finds the first usable wrapper and starts it loading; this runs before the reward
			// callback and completion events are attached.
			this.request();

			if(this.IsReward) {
				m_reward_callback += reward_callback;
				// Only reward instances listen for onAdCompleted; the events wired in setupAd
				// apply to every instance.
				for(int i = 0; i < m_ad_options.Length; i++) {
					var ad = m_ad_options[i];
					ad.onAdCompleted += this.onAdCompleted;
				}
			}
		}

		/// <summary>
		/// Subscribes all six show-lifecycle events of the wrapper to this object and returns the
		/// same ad, so it can be added to the list in one expression.
		/// </summary>
		protected T setupAd<T>(T ad) where T : IInterstitialAd
		{
			ad.m_interstitial_will_show += this.onInterstitialWillShow;
			ad.m_interstitial_shown += this.onInterstitialShown;
			ad.m_interstitial_show_failed += this.onInterstitialShowFailed;
			ad.m_reward_will_show += this.onRewardWillShow;
			ad.m_reward_shown += this.onRewardShown;
			ad.m_reward_show_failed += this.onRewardShowFailed;

			return ad;

		}


		/// <summary>
		/// False after destroy, or once a fallback walk has stepped past the last option; CurrentAd
		/// must only be read while this is true.
		/// </summary>
		protected bool IsIndexValid {
			get {
				return m_ad_options != null && m_ad_index >= 0 && m_ad_index < m_ad_options.Length;
			}
		}

		protected IInterstitialAd CurrentAd {
			get {
				return m_ad_options[m_ad_index];
			}
		}

		public bool IsReward {
			get;
			protected set;
		}

		public bool Processing
		{
			get {
				return m_processing;
			}
		}

		protected Dictionary<string, object> loadSettings(bool reward_ad)
		{
			Dictionary<string, object> dict = null;
			if(reward_ad) {
				dict = DockyardAdSettings.getRewardSettings();
			} else {
				dict = DockyardAdSettings.getInterstitialSettings();
			}

			if(dict == null) {
				// A null dictionary from the settings source stops construction here.
				throw new NotImplementedException("Could not pull settings.");
			}

			return dict;
		}

		/// <summary>
		/// Example: with options [apple (IsSupported false), admob (valid)], the cursor moves from
		/// 0 to 1 and admob is reloaded unless it is already loading. Only that one wrapper is
		/// reloaded here. If no option is usable, the cursor ends at Length and nothing loads.
		/// </summary>
		protected void request()
		{ 
			m_ad_index = 0;
			while(this.IsIndexValid && (!this.CurrentAd.IsValid || !this.CurrentAd.IsSupported)) {
				m_ad_index++;
			}

			if(!IsIndexValid) {
				return;
			}

			if(!this.CurrentAd.IsLoading) {
				this.CurrentAd.reload();
			}
		}

		/// <summary>
		/// Recurses past unusable entries. Each wrapper's show either raises will-show or raises
		/// show-failed, and show-failed comes back through onInterstitialShowFailed, which advances
		/// the cursor and calls this again. Example: with 3 options that all fail, the cursor
		/// reaches 3, IsIndexValid is false, and the failed event fires.
		/// </summary>
		public void tryShowInterstitial()
		{
			if(!this.IsIndexValid) {
				this.raiseInterstitialFailed();
				return;
			}

			if(!CurrentAd.IsSupported || !CurrentAd.IsValid) {
				m_ad_index++;
				this.tryShowInterstitial();
				return;
			}

			CurrentAd.tryShowInterstitial();
		}

		/// <summary>
		/// Follows the same walk as tryShowInterstitial, using the wrappers' reward show and the
		/// reward events.
		/// </summary>
		public void tryShowRewardAd()
		{
			if(!this.IsIndexValid) {
				raiseRewardFailed();
				return;
			}

			if(!CurrentAd.IsSupported || !CurrentAd.IsValid) {
				m_ad_index++;
				this.tryShowRewardAd();
				return;
			}

			CurrentAd.tryShowReward();
		}

		protected void onAdCompleted(RewardInterstitialOutcome outcome, string reward_id = null)
		{
			if(this.m_reward_callback != null) {
				this.m_reward_callback(outcome, reward_id);
			}
		}


		public void destroy()
		{
			for(int i = 0; i < m_ad_options.Length; i++) {
				m_ad_options[i].destroy();
			}

			m_ad_options = null;
			m_ad_index = -1;
			m_reward_callback = null;
		}

		protected void pauseAudio()
		{
			// Global pause of all Unity audio, undone when a shown callback or the final failure
			// arrives.
			AudioListener.pause = true;
		}

		protected void unpauseAudio()
		{
			AudioListener.pause = false;
		}

		#region Ad_Callbacks
		internal void onInterstitialWillShow()
		{
			pauseAudio();
			this.raiseInterstitialWillShow();
		}

		internal void onInterstitialShowFailed()
		{
			// A single network's failure is not reported outward; the next option is tried
			// instead.
			m_ad_index++;
			this.tryShowInterstitial();
		}

		internal void onInterstitialShown()
		{
			m_processing = false;
			unpauseAudio();
			this.raiseInterstitialShown();
		}

		internal void onRewardWillShow()
		{
			pauseAudio();
			this.raiseRewardWillShow();
		}

		internal void onRewardShowFailed()
		{
			m_ad_index++;
			this.tryShowRewardAd();
		}

		/// <summary>
		/// Any outcome other than SUCCESS is reported as a reward failure, even though the ad did
		/// display.
		/// </summary>
		internal void onRewardShown(RewardInterstitialOutcome outcome)
		{
			m_processing = false;
			unpauseAudio();

			if(outcome == RewardInterstitialOutcome.SUCCESS) {
				this.raiseRewardShown();
			} else {
				this.raiseRewardFailed();
			}
		}

		#endregion

		#region Event_Handling

		public delegate void alreadyProcessing();
		public event alreadyProcessing m_ad_already_processing;
		protected void raiseAlreadyProcessing()
		{
			if(this.m_ad_already_processing != null) {
				this.m_ad_already_processing();
			}
		}

		public delegate void interstitialAdWillShow();
		public event interstitialAdWillShow m_interstitial_will_show;
		protected void raiseInterstitialWillShow()
		{
			if(this.m_interstitial_will_show != null) {
				this.m_interstitial_will_show();
			}
		}

		public delegate void interstitialAdFailed();
		public event interstitialAdFailed m_interstitial_failed;

		/// <summary>
		/// Resetting to 0 makes the next attempt start from the top of the chain; unpausing undoes
		/// a pause made by an earlier will-show.
		/// </summary>
		protected void raiseInterstitialFailed()
		{
			m_ad_index = 0;
			unpauseAudio();
			if(this.m_interstitial_failed != null) {
				this.m_interstitial_failed();
			}
		}

		public delegate void interstitialAdShown();
		public event interstitialAdShown m_interstitial_shown;

		protected void raiseInterstitialShown()
		{
			// Resetting the cursor makes the next show start again from the first option.
			m_ad_index = 0;
			if(this.m_interstitial_shown != null) {
				this.m_interstitial_shown();
			}
		}

		public delegate void rewardAdWillShow();
		public event rewardAdWillShow m_reward_will_show;
		protected void raiseRewardWillShow()
		{
			if(this.m_reward_will_show != null) {
				this.m_reward_will_show();
			}
		}

		public delegate void rewardAdFailed();
		public event rewardAdFailed m_reward_failed;
		protected void raiseRewardFailed()
		{
			// Follows the same reset-and-unpause rule as raiseInterstitialFailed, applied to the
			// reward path.
			m_ad_index = 0;
			unpauseAudio();
			if(this.m_reward_failed != null) {
				this.m_reward_failed();
			}
		}

		public delegate void rewardAdShown();
		public event rewardAdShown m_reward_shown;
		protected void raiseRewardShown()
		{
			m_ad_index = 0;
			if(this.m_reward_shown != null) {
				this.m_reward_shown();
			}
		}
		#endregion
	}
}
