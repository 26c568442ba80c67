/*
 * Wraps a Google Mobile Ads InterstitialAd. setup reads the optional keyword list and creates the
 * first ad object from ids[0]. reload replaces that object and loads it with a request built from
 * fixed and configured keywords. m_consumed lets a loaded ad be shown only once. Closing an ad
 * reports it as shown and immediately loads a replacement. Reward shows are never served; they
 * fail, or throw in debug builds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GoogleMobileAds;
using GoogleMobileAds.Api;


namespace NordeVex.Ads.Interstitial
{
    public class AdmobInterstitial : IInterstitialAd
    {
        protected const string TEST_DEVICE_ID = "YOUR_TEST_DEVICE_ID";

        protected const string KEYWORD_ID = "keywords";

        protected string m_ad_id;
        protected InterstitialAd m_interstitial;

        /// <summary>
        /// Taken from the "keywords" setting with null, empty and non-string entries removed; empty
        /// when the key is absent.
        /// </summary>
        protected string[] m_keywords;

        /// <summary>
        /// True from Show until the next load result, so isLoaded reports false for an ad that has
        /// already been shown.
        /// </summary>
        protected bool m_consumed;
        /// <summary>
        /// True between AdOpened and the end of AdClosed handling.
        /// </summary>
        protected bool m_showing;

        public AdmobInterstitial(Dictionary<string, object> settings, params string[] ids) : base(settings, ids)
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
                return false;
            }
        }

        protected override bool RequiresArgs {
            get {
                return true;
            }
        }

        #region Intialization
        protected override void setup(Dictionary<string, object> settings, params string[] ids)
        {
            if(settings.ContainsKey(KEYWORD_ID)) {
                var settings_keywords = settings[KEYWORD_ID] as List<object>;
                // RemoveAll edits the list held in the settings dictionary itself. Example:
                // ["puzzle", "", 5] becomes ["puzzle"], because `as string` turns 5 into null.
                settings_keywords.RemoveAll(o => string.IsNullOrEmpty(o as string));
                m_keywords = new string[settings_keywords.Count];
                for(int i = 0; i < settings_keywords.Count; i++) {
                    m_keywords[i] = settings_keywords[i] as string;
                }
            } else {
                m_keywords = new string[0];
            }
            m_ad_id = ids[0];
            // The ad object is created but not loaded here; loading starts when the parent's
            // request calls reload.
            m_interstitial = new InterstitialAd(m_ad_id);

            m_is_valid = true;
        }

        protected override void hookupCallbacks()
        {
            if(m_interstitial != null) {
                m_interstitial.AdLoaded += onAdLoaded;
                m_interstitial.AdFailedToLoad += onAdFailedToLoad;
                m_interstitial.AdOpened += onAdOpened;
                m_interstitial.AdClosing += onAdClosing;
                m_interstitial.AdClosed += onAdClosed;
                m_interstitial.AdLeftApplication += onAdLeftApplication;
            }
        }

        protected override void unhookCallbacks()
        {
            // Unhooks only while the wrapper is valid and an ad object exists.
            if(IsValid && m_interstitial != null) {
                DockyardAdManager.Log("Unhooking callbacks");
                m_interstitial.AdLoaded -= onAdLoaded;
                m_interstitial.AdFailedToLoad -= onAdFailedToLoad;
                m_interstitial.AdOpened -= onAdOpened;
                m_interstitial.AdClosing -= onAdClosing;
                m_interstitial.AdClosed -= onAdClosed;
                m_interstitial.AdLeftApplication -= onAdLeftApplication;
            }
        }

        #endregion
        #region Show
        public override void tryShowInterstitial()
        {
            enforceValidity();

            // Example: a loaded, unconsumed ad raises will-show, is marked consumed and is shown;
            // otherwise show-failed lets the parent try its next option.
            if(this.isLoaded()) {
                this.raiseInterstitialWillShow();
                m_consumed = true;
                m_interstitial.Show();
            } else {
                this.raiseInterstitialShowFailed();
            }
        }

        public override void tryShowReward()
        {
            // Debug builds throw InvalidOperationException; other builds report a reward failure
            // so the chain moves on.
            if(Debug.isDebugBuild) {
                throw new InvalidOperationException("Admob ads cannot show reward ads.");
            }
            this.raiseRewardShowFailed();
        }
        #endregion

        protected bool isLoaded()
        {
            return m_interstitial != null && m_interstitial.IsLoaded() && !m_consumed;
        }

        #region Fill_Ad
        /// <summary>
        /// A fresh InterstitialAd is built on each reload; the old one has its callbacks removed
        /// first so it raises no events here, and is destroyed.
        /// </summary>
        public override void reload()
        {
            enforceValidity();

            // m_loading stays true until a load result arrives; clearing m_consumed lets the newly
            // loaded ad be shown.
            m_loading = true;
            m_consumed = false;
            unhookCallbacks();
            m_interstitial.Destroy();
            m_interstitial = new InterstitialAd(m_ad_id);
            hookupCallbacks();
            m_interstitial.LoadAd(requestGoogleAd());
        }

        protected AdRequest requestGoogleAd()
        {
            AdRequest.Builder builder = new AdRequest.Builder();
            // m_is_debug adds the test device entries, and the two fixed keywords always come
            // before the configured ones.
            if(m_is_debug) {
                builder.AddTestDevice(TEST_DEVICE_ID);
                builder.AddTestDevice("test");
            }
            builder.AddKeyword("android");
            builder.AddKeyword("google");

            for(int i = 0; i < m_keywords.Length; i++) {
                builder.AddKeyword(m_keywords[i]);
            }
            return builder.Build();
        }
        #endregion

        public override void destroy()
        {
            // Runs before m_is_valid is cleared, because unhookCallbacks checks IsValid.
            unhookCallbacks();
            m_interstitial.Destroy();
            m_interstitial = null;
            m_consumed = true;
            m_ad_id = null;
            m_keywords = null;
            m_is_valid = false;
            // Drops every completion subscriber, including the parent's handler.
            if(onAdCompleted != null) {
                onAdCompleted = null;
            }
        }


        protected void onAdLeftApplication(object sender, EventArgs e)
        {
        }

        protected void onAdClosed(object sender, EventArgs e)
        {
            // Closing counts as a completed show for the parent, then reloads at once so a later
            // show can find a loaded ad.
            this.raiseInterstitialShown();
            this.reload();
            m_showing = false;
        }

        protected void onAdClosing(object sender, EventArgs e)
        {
        }

        protected void onAdOpened(object sender, EventArgs e)
        {
            m_showing = true;
        }

        protected void onAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            // A failed load only clears the flags; isLoaded stays false, so the next show fails
            // over to another network.
            m_consumed = false;
            m_loading = false;
        }

        protected void onAdLoaded(object sender, EventArgs e)
        {
            m_consumed = false;
            m_loading = false;
        }
    }
}
