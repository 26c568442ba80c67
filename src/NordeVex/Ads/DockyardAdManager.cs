/*
 * Starts the configured ad networks and forwards their SDK callbacks to whichever interstitial or
 * banner currently holds the lock. initialize merges the interstitial and reward orderings from
 * DockyardAdSettings, subscribes handlers to AdColony, Chartboost and Vungle events, and
 * configures each network that both has project settings and appears in the merged ordering. An
 * interstitial calls lockInterstitial before showing and unlockInterstitial afterwards, and
 * between those calls network events are translated into its onInterstitial and onReward
 * callbacks. Events that arrive while nothing is locked are logged and dropped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NordeVex.Ads;
using NordeVex.Ads.Banner;
using NordeVex.Ads.Interstitial;
using NordeVex.Ads.Util;
namespace NordeVex.Ads
{
	/// <summary>
	/// Dockyard ad manager.
	/// </summary>
	public static class DockyardAdManager
	{
		private const int UNLOCKED_ID = -1;
		
		/// <summary>
		/// True if the interstitial is currently locked and
		/// being shown on screen
		/// </summary>
		public static bool IsInterstitialLocked {get {return m_active_interstitial != null;}}
		/// <summary>
		/// True if the banner is currently locked and beign
		/// shown on screen
		/// </summary>
		public static bool IsBannerLocked {get {return m_active_banner != null;}}

		/// <summary>
		/// The current interstitial being manage and is locked
		/// </summary>
		private static DockyardInterstitialAd m_active_interstitial = null;
		/// <summary>
		/// The current banner being managed and is locked
		/// </summary>
		private static DockyardBannerAd m_active_banner;

		/// <summary>
		/// True if want to spam log messages
		/// </summary>
		public static bool m_logging;
		/// <summary>
		/// Set once Chartboost begins displaying an interstitial or rewarded video and cleared only
		/// by unlockInterstitial; while it is set, Chartboost load-failure events are ignored, so a
		/// failure report cannot follow a display that already started for the locked ad.
		/// </summary>
		private static bool m_chartboost_flag;

		/// <summary>
		/// Set by initialize only after both orderings are read, so handlers are subscribed at most
		/// once; if reading throws, it stays false and a later call tries again.
		/// </summary>
		private static bool m_init;

		/// <summary>
		/// Formats message with p first and then adds the "(ADS)" prefix; when m_logging is false
		/// it returns before any formatting is done.
		/// </summary>
		public static void Log(string message, params object[] p)
		{
			if(!m_logging)
			{
				return;
			}
			UnityEngine.Debug.Log(string.Format("(ADS) {0}", string.Format(message, p)));
		}
		#region Initialize
		/// <summary>
		/// Initializes all the services that are used for the mobile games.
		/// Note that initialization is only done for the ones that have been
		/// settings files placed in the project
		/// </summary>
		/// <param name="chartboost_name">
		/// Since Chartboost doesn't know what to do with namespaces, we need
		/// to explicitly pass the name of the class that will handle the 
		/// Chartboost framework information
		/// </param>
		public static IEnumerator initialize(string chartboost_name){
			// Guards against repeated calls; the flag is set once the orders are read.
			if(m_init)
			{
				yield break;
			}
			List<object> ordering = new List<object>();
			List<object> interstitial_ordering = DockyardAdSettings.getInterstitialSettings()["ordering"] as List<object>;
			List<object> reward_ordering = DockyardAdSettings.getRewardSettings()["ordering"] as List<object>;
			// Both orderings must be lists; otherwise this throws before m_init is set. The
			// settings getters also throw if DockyardAdSettings.init has not run yet.
			if(interstitial_ordering == null || reward_ordering == null){
				throw new Util.AdNotValidException("No ad orders could be found.");
			}
			ordering.AddRange(interstitial_ordering);
			ordering.AddRange(reward_ordering);
			// Removes duplicates while keeping first-seen order: interstitial [unityads, adcolony,
			// vungle] plus reward [unityads, vungle] gives [unityads, adcolony, vungle].
			// Non-string entries become null through the as cast and are kept once.
			List<string> ad_systems = new List<string>();
			foreach(object o in ordering)
			{
				if(!ad_systems.Contains(o as string))
				{
					Log("Adding {0}", o as string);
					ad_systems.Add(o as string);
				}
			}
			
			// Set before subscribing, so a repeated call returns at the top instead of adding each
			// handler a second time.
			m_init = true;
			hookupAdColony();
			hookupChartboost();
			hookupVungle();
			hookupUnityAds();
			hookupAdmob();
			hookupIAD();
			
			// A network is configured only when AdSettings reports it present and the merged
			// ordering lists its id; Chartboost also needs a non-null object name.
			if(AdSettings.HasAdColony && ad_systems.Contains(DockyardAdSettings.ADCOLONY_ADS_ID))
			{
				AdColony.Configure(AdSettings.AdColonyVersion, AdSettings.AdColonyAppId, AdSettings.AdColonyZones);
			}
			if(AdSettings.HasChartboost && chartboost_name != null && ad_systems.Contains(DockyardAdSettings.CHARTBOOST_ADS_ID))
			{
				ChartboostSDK.CBExternal.init();
				ChartboostSDK.CBExternal.setGameObjectName(chartboost_name);
			}
			if(AdSettings.HasVungle && ad_systems.Contains(DockyardAdSettings.VUNGLE_ADS_ID))
			{
				Vungle.init(AdSettings.VungleAndroidId, AdSettings.VungleIOSId);
			}
			if(AdSettings.HasUnityAd && ad_systems.Contains(DockyardAdSettings.UNITY_ADS_ID))
			{
				UnityEngine.Advertisements.Advertisement.Initialize(AdSettings.UnityAdId, false);
			}
		}
		
		/// <summary>
		/// Hookups the ad colony.
		/// </summary>
		private static void hookupAdColony()
		{
			AdColony.OnVideoStarted 		+= onAdColonyVideoStarted;
			AdColony.OnVideoFinished 		+= onAdColonyVideoFinished;
			AdColony.OnVideoFinishedWithInfo 	+= onAdColonyVideoFinishedWithInfo;
			AdColony.OnV4VCResult 			+= onAdColonyV4VCResult;
		}
		/// <summary>
		/// Hookups the chartboost.
		/// </summary>
		private static void hookupChartboost()
		{
			ChartboostSDK.Chartboost.didDisplayInterstitial += onChartboostDisplayingInterstitial;
			ChartboostSDK.Chartboost.didDismissInterstitial += onChartboostDidDisplayInterstitial;
			ChartboostSDK.Chartboost.didFailToLoadInterstitial += onChartboostInterstitialFailed;
			ChartboostSDK.Chartboost.didDisplayRewardedVideo += onChartboostDisplayingReward;
			ChartboostSDK.Chartboost.didDismissRewardedVideo += onChartboostDidDisplayReward;
			ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += onChartboostRewardFailed;
			
			// These lambdas only log. They are added alongside the named handlers, so
			// didDismissInterstitial and didDisplayInterstitial each run both.
			ChartboostSDK.Chartboost.didCacheInterstitial += (ChartboostSDK.CBLocation loc) => {
				Log("Chartboost interstitial cached.");
			};
			ChartboostSDK.Chartboost.didClickInterstitial += (ChartboostSDK.CBLocation loc) => {
				Log("Chartboost interstitial clicked.");
			};
			ChartboostSDK.Chartboost.didDismissInterstitial += (ChartboostSDK.CBLocation loc) => {
				Log("Chartboost interstitial dismissed.");
			};
			ChartboostSDK.Chartboost.didDisplayInterstitial += (ChartboostSDK.CBLocation loc) => {
				Log("Chartboost interstitial displayed.");
			};
		}
		/// <summary>
		/// Hookups the unity ads.
		/// </summary>
		private static void hookupUnityAds()
		{
		}
		/// <summary>
		/// Hookups the vungle.
		/// </summary>
		private static void hookupVungle()
		{
			Vungle.onAdStartedEvent += onVungleAdStarted;
			Vungle.onAdEndedEvent += onVungleAdEnded;
			Vungle.onAdViewedEvent += onVungleAdViewed;
		}
		/// <summary>
		/// Hookup Admob
		/// </summary>
		private static void hookupAdmob()
		{
		}
		/// <summary>
		/// Hookup iAd
		/// </summary>
		private static void hookupIAD()
		{
		}
		#endregion
		#region Interstitial Control
		/// <summary>
		/// Only one interstitial can hold the lock; locking again before unlockInterstitial throws
		/// InvalidOperationException, while locking null leaves the manager unlocked.
		/// </summary>
		public static void lockInterstitial(DockyardInterstitialAd ad)
		{
			if(IsInterstitialLocked)
			{
				throw new InvalidOperationException("Interstitial ad already locked");
			}
			m_active_interstitial = ad;
		}
		/// <summary>
		/// Clears the lock unconditionally and resets the Chartboost display flag, so load failures
		/// are reported again for the next locked ad.
		/// </summary>
		public static void unlockInterstitial()
		{
			m_active_interstitial = null;
			m_chartboost_flag = false;
		}
		#endregion
		#region Banner Control
		/// <summary>
		/// Follows the same single-holder rule as the interstitial lock; banners and interstitials
		/// are locked independently of each other.
		/// </summary>
		public static void lockBanner(DockyardBannerAd ad)
		{
			if(IsBannerLocked)
			{
				throw new InvalidOperationException("Banner ad already locked");
			}
			m_active_banner = ad;
		}
		public static void unlockBanner()
		{
			m_active_banner = null;
		}
		#endregion
		#region AdColony EventHandlers
		private static void onAdColonyVideoStarted()
		{
			Log("AdColony Video Started");
		}
		/// <summary>
		/// AdColony reports only a shown flag: true maps to onInterstitialShown and false to
		/// onInterstitialShowFailed, with no IsReward check.
		/// </summary>
		private static void onAdColonyVideoFinished(bool shown)
		{
			Log("AdColony Video Finished. Shown: {0}", shown);
			if(m_active_interstitial == null)
			{
				return;
			}
			if(shown)
				m_active_interstitial.onInterstitialShown();
			else
				m_active_interstitial.onInterstitialShowFailed();
		}
		private static void onAdColonyVideoFinishedWithInfo(AdColonyAd info)
		{
			Log("AdColony Video Finished With Info: {0}", info.toString());
			if(m_active_interstitial == null)
			{
				return;
			}
			if(info.shown)
				m_active_interstitial.onInterstitialShown();
			else
				m_active_interstitial.onInterstitialShowFailed();
		}
		/// <summary>
		/// V4VC results go to the reward callbacks: success maps to SUCCESS, and any failure maps
		/// to onRewardShowFailed. Currency and amount are only logged.
		/// </summary>
		private static void onAdColonyV4VCResult(bool success, string currency, int amount)
		{
			Log("AdColony V4VC. Successs: {0}, Currency: {1}, Amount: {2}", success, currency, amount);
			if(m_active_interstitial == null)
			{
				return;
			}
			if(success)
				m_active_interstitial.onRewardShown(RewardInterstitialOutcome.SUCCESS);
			else
				m_active_interstitial.onRewardShowFailed();
		}
		#endregion
		#region Chartboost EventHandlers
		private static void onChartboostWillDisplayVideo(ChartboostSDK.CBLocation location)
		{
			Log("Chartboost Will Display Video");
			if(m_active_interstitial == null)
			{
				return;
			}
			m_chartboost_flag = true;
			if(m_active_interstitial.IsReward)
				m_active_interstitial.onRewardWillShow();
			else
				m_active_interstitial.onInterstitialWillShow();
		}
		private static bool onChartboostShouldDisplayInterstitial(ChartboostSDK.CBLocation location)
		{
			Log("Should display interstitial.");
			if(m_active_interstitial == null)
			{
				return true;
			}
			m_active_interstitial.onInterstitialWillShow();
			return true;
		}
		private static bool onChartboostShouldDisplayReward(ChartboostSDK.CBLocation location)
		{
			Log("Should display reward.");
			if(m_active_interstitial == null)
			{
				return true;
			}
			m_active_interstitial.onRewardWillShow();
			return true;
		}
		/// <summary>
		/// Load failures are ignored once m_chartboost_flag shows that a display has already begun
		/// for the current lock.
		/// </summary>
		private static void onChartboostInterstitialFailed(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError err)
		{
			Log("Chartboost Interstitial Failed To Load.");
			if(m_active_interstitial == null || m_chartboost_flag)
			{
				return;
			}
			m_active_interstitial.onInterstitialShowFailed();
		}
		private static void onChartboostRewardFailed(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError err)
		{
			Log("Chartboost Reward Failed To Load");
			if(m_active_interstitial == null || m_chartboost_flag)
			{
				return;
			}
			m_active_interstitial.onRewardShowFailed();
		}
		/// <summary>
		/// Subscribed to Chartboost's rewarded-video dismiss event, so every dismissal of a locked
		/// reward counts as a completed reward.
		/// </summary>
		private static void onChartboostDidDisplayReward(ChartboostSDK.CBLocation location)
		{
			Log("Chartboost Reward Closed");
			if(m_active_interstitial == null)
			{
				return;
			}
			m_active_interstitial.onRewardShown(RewardInterstitialOutcome.SUCCESS);
		}
		/// <summary>
		/// Subscribed to Chartboost's interstitial dismiss event, so shown is reported when the
		/// interstitial closes.
		/// </summary>
		private static void onChartboostDidDisplayInterstitial(ChartboostSDK.CBLocation location)
		{
			Log("Chartboost Interstitial Closed");
			if(m_active_interstitial == null)
			{
				return;
			}
			m_active_interstitial.onInterstitialShown();
		}
		/// <summary>
		/// Sets the flag even when nothing is locked, and it stays set until unlockInterstitial
		/// runs.
		/// </summary>
		private static void onChartboostDisplayingInterstitial(ChartboostSDK.CBLocation location)
		{
			m_chartboost_flag = true;
			if(m_active_interstitial != null)
				m_active_interstitial.onInterstitialWillShow();
		}
		private static void onChartboostDisplayingReward(ChartboostSDK.CBLocation location)
		{
			m_chartboost_flag = true;
			if(m_active_interstitial != null)
				m_active_interstitial.onRewardWillShow();
		}
		#endregion
		#region Unit Ads EventHandlers
		/// <summary>
		/// This one null check covers the three helpers below, which use m_active_interstitial
		/// without checking it themselves. Any result other than Finished or Skipped counts as a
		/// failure.
		/// </summary>
		internal static void unityAdCallback(UnityEngine.Advertisements.ShowResult result)
		{
			Log("UnityAds ShowResult: {0}", result);
			if(m_active_interstitial == null)
			{
				return;
			}
			switch(result)
			{
			case UnityEngine.Advertisements.ShowResult.Failed:
				onUnityAdFailed();
				break;
			case UnityEngine.Advertisements.ShowResult.Finished:
				onUnityAdFinished();
				break;
			case UnityEngine.Advertisements.ShowResult.Skipped:
				onUnityAdSkipped();
				break;
			default:
				onUnityAdFailed();
				break;
			}
		}
		/// <summary>
		/// Unity Ad has failed
		/// </summary>
		private static void onUnityAdFailed()
		{
			Log("Unity Ads failed on callback.");
			if(m_active_interstitial.IsReward)
				m_active_interstitial.onRewardShowFailed();
			else
				m_active_interstitial.onInterstitialShowFailed();
		}
		/// <summary>
		/// Unity Ad has finished
		/// </summary>
		private static void onUnityAdFinished()
		{
			if(m_active_interstitial.IsReward)
				m_active_interstitial.onRewardShown(RewardInterstitialOutcome.SUCCESS);
			else
				m_active_interstitial.onInterstitialShown();
		}
		/// <summary>
		/// Unity Ad has been skipped
		/// </summary>
		private static void onUnityAdSkipped()
		{
			// A skipped reward reports SKIPPED, while a skipped plain interstitial still counts as
			// shown.
			if(m_active_interstitial.IsReward)
				m_active_interstitial.onRewardShown(RewardInterstitialOutcome.SKIPPED);
			else
				m_active_interstitial.onInterstitialShown();
		}
		#endregion
		#region Vungle EvenHandlers
		private static void onVungleAdStarted()
		{
			Log("Vungle Ad Started");
		}
		/// <summary>
		/// The reward outcome compares watch time with duration: 12 of 30 seconds gives SKIPPED,
		/// and 30 of 30 gives SUCCESS. Plain interstitials always report shown.
		/// </summary>
		private static void onVungleAdViewed(double time_watched, double total_duration)
		{
			Log("Vungle Ad Viewed. Time Watched: {0}, Total Duration: {1}", time_watched, total_duration);
			if(m_active_interstitial == null)
			{
				return;
			}
			if(m_active_interstitial.IsReward)
				m_active_interstitial.onRewardShown((time_watched < total_duration ? RewardInterstitialOutcome.SKIPPED : RewardInterstitialOutcome.SUCCESS));
			else
				m_active_interstitial.onInterstitialShown();
		}
		private static void onVungleAdEnded()
		{
			Log("Vungle Ad Ended");
		}
		#endregion
	}
}
