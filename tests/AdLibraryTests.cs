/*
 * Drives the ad, store and save code through xUnit facts: each builds an ad object, turns on the
 * static NoFill flags of some or all network classes, and checks which events, callbacks and log
 * lines follow. Ads that show are first locked in DockyardAdManager, which delivers a network's
 * callback to the locked ad and holds at most one lock of each kind at a time. Flags, locks and
 * store events are static and outlive a test, so each fact resets them in a finally block whether
 * its steps pass or throw.
 */
using System.Collections.Generic;
using System.Linq;
using NordeVex.Ads;
using NordeVex.Ads.Util;
using NordeVex.Encryption;
using NordeVex.IAP;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>The studio's ad, store and saving library, over the stand-ins, after the offline start-up.</summary>
public class AdLibraryTests
{
	/// <summary>
	/// xUnit builds a new instance for every fact, so the start-up runs before each test.
	/// </summary>
	public AdLibraryTests() { GameHost.Start(); }

	/// <summary>
	/// Sets or clears no-fill on every network class at once; the flags are static, so callers
	/// clear them in finally or later tests would find no network filling.
	/// </summary>
	static void NoFill(bool on)
	{
		Advertisement.NoFill = AdColony.NoFill = Vungle.NoFill = on;
		GoogleMobileAds.Api.InterstitialAd.NoFill = GoogleMobileAds.Api.BannerView.NoFill = on;
	}

	[Fact]
	public void OfflineSettingsAreTheBuiltInOrderings()
	{
		Assert.True(DockyardAdSettings.IsInit);
		Assert.False(DockyardAdSettings.HasNetworkConnection);
		// With no connection the settings come from the built-in orderings, tried front to back:
		// banners try iad then admob, and rewards use only the three video networks.
		Assert.Equal(new object[] { "iad", "admob" }, DockyardAdSettings.getBannerSettings()["ordering"] as List<object>);
		Assert.Equal(new object[] { "unityads", "adcolony", "iad", "admob", "vungle" }, DockyardAdSettings.getInterstitialSettings()["ordering"] as List<object>);
		Assert.Equal(new object[] { "unityads", "adcolony", "vungle" }, DockyardAdSettings.getRewardSettings()["ordering"] as List<object>);
	}

	[Fact]
	public void InterstitialFallsBackPastANetworkWithNoFill()
	{
		DockyardInterstitialAd ad = new DockyardInterstitialAd();
		bool shown = false, failed = false;
		ad.m_interstitial_shown += () => shown = true;
		ad.m_interstitial_failed += () => failed = true;
		// Only the first interstitial network fails, so the ad has to move down the ordering;
		// AdColony comes next after unityads.
		Advertisement.NoFill = true;
		string log;
		try
		{
			// The ad is locked before showing so the manager hands the network's callback to it.
			DockyardAdManager.lockInterstitial(ad);
			log = GameHost.Log(ad.tryShowInterstitial);
		}
		finally { NoFill(false); DockyardAdManager.unlockInterstitial(); }
		Assert.True(shown);
		Assert.False(failed);
		Assert.Contains("AdColony", log);
	}

	[Fact]
	public void InterstitialFailsWhenNoNetworkFills()
	{
		// Every network is set to no fill before the ad is built, so none of its load attempts can
		// succeed.
		NoFill(true);
		bool shown = false, failed = false;
		try
		{
			DockyardInterstitialAd ad = new DockyardInterstitialAd();
			ad.m_interstitial_shown += () => shown = true;
			ad.m_interstitial_failed += () => failed = true;
			EngineHost.Step();
			DockyardAdManager.lockInterstitial(ad);
			ad.tryShowInterstitial();
		}
		finally { NoFill(false); DockyardAdManager.unlockInterstitial(); }
		Assert.False(shown);
		Assert.True(failed);
	}

	[Fact]
	public void IterativeInterstitialShowsOnTheNthCallThenCountsAgain()
	{
		// Shows on every third call. Trace: calls one and two leave Count at 1 and 2 with nothing
		// shown; call three shows and resets Count to 0; calls four and five count up to 2 again
		// without a second show.
		DockyardIterativeInterstitial ad = new DockyardIterativeInterstitial(3);
		int shown = 0;
		ad.m_shown += () => shown++;
		ad.increaseCounter();
		ad.increaseCounter();
		Assert.Equal(0, shown);
		ad.increaseCounter();
		Assert.Equal(1, shown);
		Assert.Equal(0, ad.Count);
		ad.increaseCounter();
		ad.increaseCounter();
		Assert.Equal(1, shown);
		// The iterative ad leaves no interstitial lock behind after showing.
		Assert.False(DockyardAdManager.IsInterstitialLocked);
	}

	[Fact]
	public void RewardGoesToTheCallbackOnSuccessAndFailureWhenNothingFills()
	{
		DockyardRewardInterstitial reward = new DockyardRewardInterstitial("coins", "gems");
		List<string> outcomes = new List<string>();
		// The id given to show comes back with the outcome, so a caller offering several rewards
		// can tell which one was earned.
		reward.show("gems", (outcome, id) => outcomes.Add(outcome + " " + id));
		NoFill(true);
		// With nothing filling, the same callback receives FAILURE rather than never being called.
		try { reward.show("coins", (outcome, id) => outcomes.Add(outcome + " " + id)); }
		finally { NoFill(false); }
		Assert.Equal(new[] { "SUCCESS gems", "FAILURE coins" }, outcomes);
		Assert.False(DockyardAdManager.IsInterstitialLocked);
	}

	[Fact]
	public void BannerTakesItsFirstValidNetworkAndShowsIt()
	{
		DockyardBannerAd banner = new DockyardBannerAd(BannerPosition.BOTTOM);
		// The banner is not ready until one engine step has let its networks answer.
		Assert.False(banner.IsReady);
		EngineHost.Step();
		Assert.True(banner.IsReady);
		bool shown = false;
		string log = GameHost.Log(() => shown = banner.show());
		Assert.True(shown);
		// Although iad comes first in the banner ordering, the log expects Admob, so iad is passed
		// over here.
		Assert.Contains("Admob: showing placeholder banner", log);
	}

	[Fact]
	public void ManagerRoutesANetworksCallbackToTheLockedAd()
	{
		DockyardInterstitialAd asked = new DockyardInterstitialAd(), locked = new DockyardInterstitialAd();
		int asked_shown = 0, locked_shown = 0;
		asked.m_interstitial_shown += () => asked_shown++;
		locked.m_interstitial_shown += () => locked_shown++;
		DockyardAdManager.lockInterstitial(locked);
		// The asked ad starts the show, but the shown callback reaches only the locked ad.
		try { asked.tryShowInterstitial(); }
		finally { DockyardAdManager.unlockInterstitial(); }
		Assert.Equal(0, asked_shown);
		Assert.Equal(1, locked_shown);
		// A second interstitial lock while one is held throws; the throw leaves the first lock in
		// place, which the next line clears.
		Assert.Throws<System.InvalidOperationException>(() => { DockyardAdManager.lockInterstitial(asked); DockyardAdManager.lockInterstitial(locked); });
		DockyardAdManager.unlockInterstitial();
		// A banner locks beside a locked interstitial, once.
		DockyardBannerAd banner = new DockyardBannerAd(BannerPosition.BOTTOM);
		DockyardAdManager.lockInterstitial(locked);
		try
		{
			DockyardAdManager.lockBanner(banner);
			Assert.True(DockyardAdManager.IsBannerLocked);
			// Locking a banner twice throws, just as with interstitials.
			Assert.Throws<System.InvalidOperationException>(() => DockyardAdManager.lockBanner(banner));
		}
		finally { DockyardAdManager.unlockInterstitial(); DockyardAdManager.unlockBanner(); }
	}

	/// <summary>
	/// Counts AdMob objects still alive in a log: creations matching the first text minus
	/// destructions matching the second. A result of one means each reload destroyed the ad it
	/// replaced.
	/// </summary>
	static int Live(string log, string created, string destroyed)
	{
		return System.Text.RegularExpressions.Regex.Matches(log, "Admob: created " + created).Count - System.Text.RegularExpressions.Regex.Matches(log, "Admob: destroyed " + destroyed).Count;
	}

	[Fact]
	public void AdmobReloadsDestroyTheAdTheyReplace()
	{
		string log = GameHost.Log(() =>
		{
			GoogleMobileAds.Api.BannerView.NoFill = true;
			try
			{
				new DockyardBannerAd(BannerPosition.BOTTOM);
				// With banner views never filling, five steps let the banner reload over and over,
				// each reload creating a new view.
				for (int i = 0; i < 5; i++) EngineHost.Step();
			}
			finally { NoFill(false); }
			NordeVex.Ads.Interstitial.AdmobInterstitial ad = new NordeVex.Ads.Interstitial.AdmobInterstitial(DockyardAdSettings.getInterstitialSettings()["admob"] as Dictionary<string, object>, AdSettings.AdmobInsterstitialId);
			ad.reload();
			EngineHost.Step();
			ad.tryShowInterstitial();
		});
		Assert.Contains("Admob: showing placeholder interstitial", log);
		// However many reloads ran, exactly one banner view and one interstitial remain
		// undestroyed.
		Assert.Equal(1, Live(log, "SmartBanner banner view", "banner"));
		Assert.Equal(1, Live(log, "interstitial", "interstitial"));
	}

	[Fact]
	public void StoreInitChainCompletesWithTheBillingProductsAndPurchasesAnswerUnpaid()
	{
		GameObject go = new GameObject("Store");
		IAPStoreFront store = go.AddComponent<IAPStoreFront>();
		// The product id list is a private instance field, so it is set by reflection before init
		// reads it.
		typeof(IAPStoreFront).GetField("m_android_product_ids", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(store, new[] { "gold" });
		IAP.AddTestProduct("gold", "Gold", "0.99", "A pile of gold", "USD");
		List<string> products = null;
		int completed = 0, purchases = -1;
		// The init and purchases-loaded events are static, so the handlers are removed in finally
		// to keep them from firing in later tests.
		IAPStoreFront.InitCompletedEvent on_completed = () => completed++;
		IAPStoreFront.LoadedAndroidPurchases on_loaded = (bought, found) => { purchases = bought.Count; products = found.Select(p => p.ProductId + " " + p.Price).ToList(); };
		IAPStoreFront.m_init_completed += on_completed;
		IAPStoreFront.m_android_purchases_loaded += on_loaded;
		List<string> answers = new List<string>();
		try
		{
			Assert.True(IAPStoreFront.init());
			store.purchaseConsumable("gold", (paid, message) => answers.Add("consumable " + paid));
			store.purchaseNonConsumable("gold", (paid, message) => answers.Add("non-consumable " + paid));
			store.restoreCompletedTransactions(message => answers.Add("restored: " + message));
		}
		finally
		{
			IAPStoreFront.m_init_completed -= on_completed;
			IAPStoreFront.m_android_purchases_loaded -= on_loaded;
			Object.Destroy(go);
			IAP.Reset();
		}
		Assert.Equal(1, completed);
		// No purchases are owned, and the one registered product comes back with its price as
		// "gold 0.99".
		Assert.Equal(0, purchases);
		Assert.Equal(new[] { "gold 0.99" }, products);
		// Both purchase kinds answer their callback, each reporting unpaid.
		Assert.Equal("consumable False", answers[0]);
		Assert.Equal("non-consumable False", answers[1]);
		Assert.StartsWith("restored: ", answers[2]);
	}

	[Fact]
	public void SavedValuesReadBackAndMissingOrTamperedOnesGiveTheDefault()
	{
		Encryption.WriteEncrypted("TestBest", 1234);
		Assert.Equal(1234, Encryption.ReadEncrypted("TestBest", 0));
		Assert.Equal(7, Encryption.ReadEncrypted("TestMissing", 7));
		string stored = PlayerPrefs.GetString("TestBest");
		// The stored string is encrypted, so the plain number must not appear in it.
		Assert.DoesNotContain("1234", stored);
		// Swaps the last four characters for AAAA or BBBB, whichever differs from what is there,
		// so the stored text is sure to change.
		PlayerPrefs.SetString("TestBest", stored.Substring(0, stored.Length - 4) + (stored.EndsWith("AAAA") ? "BBBB" : "AAAA"));
		// A value that no longer decrypts gives the caller's default.
		Assert.Equal(-1, Encryption.ReadEncrypted("TestBest", -1));
		ProtectedInt combo = new ProtectedInt(1, 1);
		// The increment works on the protected value, which then reads back as a plain int.
		++combo;
		Assert.Equal(2, (int)combo);
	}
}
