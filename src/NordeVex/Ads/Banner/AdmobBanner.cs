/*
 * Wraps a Google Mobile Ads smart banner in the IBannerAd contract. The base constructor runs
 * setup, which sizes the banner, filters the keywords and creates a hidden BannerView. It then
 * runs hookupCallbacks and init, which sends the first load request. Load events update m_loaded
 * and IsLoading. A show call made while loading sets ShowWhenLoaded, and onAdLoaded acts on it
 * once the ad arrives, while a failed load triggers reload, which swaps in a fresh view.
 */
using UnityEngine;

namespace NordeVex.Ads.Banner {

	public class AdmobBanner : IBannerAd 
	{
        protected const string TEST_DEVICE_ID = "YOUR_TEST_DEVICE_ID";
        
        protected const string KEYWORD_ID = "keywords";

		protected bool m_loaded;
        protected GoogleMobileAds.Api.BannerView m_banner;
        protected string m_ad_id;
        protected string[] m_keywords;
        protected Vector2 m_size = Vector2.zero;

		public AdmobBanner (System.Collections.Generic.Dictionary<string, object> settings,
		                    NordeVex.Ads.Util.BannerPosition position, params string[] ids) 
			: base(settings, position, ids)
		{
		}
		
		protected override bool RequiresArgs
		{
			get { return true; }
		}
		
		public override bool IsSupported 
		{
			get { return true; }
		}
		
		public override Vector2 Size
		{
			get { return m_size; }
		}
		
		protected override void setup (System.Collections.Generic.Dictionary<string, object> settings, params string[] ids)
		{
			m_size.x = Screen.width;
			
			// This converts pixel height to density-independent units, using 160 dpi as the
			// baseline. On a 1920 px screen at 480 dpi, 1920 / 3 = 640, so the 50 tier applies. If
			// Screen.dpi reports 0, the baseline itself is taken.
			float density = Screen.dpi > 0 ? Screen.dpi / 160 : 1;
			float height = Screen.height / density;
			// Heights in density-independent units above 720 get the 90 tier, 400 through 720 get
			// 50, and anything below 400 gets 32.
			if(height > 720) {
				m_size.y = 90;
			} else if (height >= 400) {
				m_size.y = 50;
			} else {
				m_size.y = 32;
			}
			
			// Converts the tier back to pixels, rounding up: 50 at density 3 gives 150 px, and 32
			// at density 1.5 gives 48 px.
			m_size.y = Mathf.Ceil(m_size.y * density);
			
			if(settings.ContainsKey(KEYWORD_ID)) {
				System.Collections.Generic.List<object> keywords = settings[KEYWORD_ID] as System.Collections.Generic.List<object>;
				// Non-string and empty entries are removed from the list held in settings itself,
				// so the caller's dictionary sees the filtered list too.
				keywords.RemoveAll(delegate(object o) {
					return string.IsNullOrEmpty(o as string);
				});
				m_keywords = new string[keywords.Count];
				for (int i = 0; i < keywords.Count; i++) {
					m_keywords[i] = keywords[i] as string;
				}
			} else {
				m_keywords = new string[0];
			}

            // Only the first id is used; because RequiresArgs is true, the base constructor has
            // already rejected a null or empty ids array.
            m_ad_id = ids[0];
		    m_banner = new GoogleMobileAds.Api.BannerView(m_ad_id, GoogleMobileAds.Api.AdSize.SmartBanner, getPosition());
			// The banner counts as loading from construction, so a show call made before
			// onAdLoaded is deferred instead of displaying an empty view.
			IsLoading = true;
			m_is_valid = true;
            m_banner.Hide();

		}
		
		protected GoogleMobileAds.Api.AdPosition getPosition() 
		{
			switch (m_position) {
				case Util.BannerPosition.BOTTOM:
					return GoogleMobileAds.Api.AdPosition.Bottom;
				case Util.BannerPosition.TOP:
					return GoogleMobileAds.Api.AdPosition.Top;
				default:
				return GoogleMobileAds.Api.AdPosition.Bottom;
			}
		}
		
		/// <summary>
		/// Builds a request with test devices in debug builds, two fixed keywords, and then the
		/// configured keywords in their list order.
		/// </summary>
		protected GoogleMobileAds.Api.AdRequest requestGoogleAd() 
		{
			GoogleMobileAds.Api.AdRequest.Builder builder = new GoogleMobileAds.Api.AdRequest.Builder();
			
			if(m_is_debug) {
				builder.AddTestDevice(TEST_DEVICE_ID);
				builder.AddTestDevice("test");
			}
			builder.AddKeyword("android").AddKeyword("google");
			for (int i = 0; i < m_keywords.Length; i++) {
				builder.AddKeyword(m_keywords[i]);
			}
			return builder.Build();
		}
		
		protected override void init ()
		{
		    m_banner.LoadAd(requestGoogleAd());
		}
		
		protected override void hookupCallbacks ()
		{
            m_banner.AdLoaded += onAdLoaded;
            m_banner.AdFailedToLoad += onAdFailedToLoad;
            m_banner.AdOpened += onAdOpened;
            m_banner.AdClosing += onAdClosing;
            m_banner.AdClosed += onAdClosed;
            m_banner.AdLeftApplication += onAdLeftApplication;
		}
		
		protected override void unhookCallbacks ()
		{
            // Handlers are detached only while the ad is valid and still holds a view.
            if (IsValid && m_banner != null) {
                m_banner.AdLoaded -= onAdLoaded;
                m_banner.AdFailedToLoad -= onAdFailedToLoad;
                m_banner.AdOpened -= onAdOpened;
                m_banner.AdClosing -= onAdClosing;
                m_banner.AdClosed -= onAdClosed;
                m_banner.AdLeftApplication -= onAdLeftApplication;
            }
		}

		public override void show ()
		{
			enforceValidity();
			// When a load is in flight, the request is remembered and onAdLoaded performs the
			// show; otherwise the view is shown directly.
			if(IsLoading && !isLoaded()) {
				ShowWhenLoaded = true;
				return;
			}
            m_banner.Show();
		}

		public override void hide ()
		{
			enforceValidity();
            m_banner.Hide();
		}

		public override bool isLoaded ()
		{
			return m_loaded;
		}

		public override void reload ()
		{
			enforceValidity();
			// A banner that already holds an ad is left as it is; otherwise a new view replaces
			// the old one and a new request is sent.
			if(!isLoaded()) {
				m_loaded = false;
				// Callbacks must be unhooked before m_banner is replaced, or the old view would
				// keep calling into this object; the old view is then destroyed.
				unhookCallbacks();
				m_banner.Destroy();
                m_banner = new GoogleMobileAds.Api.BannerView(m_ad_id, GoogleMobileAds.Api.AdSize.SmartBanner, getPosition());
				hookupCallbacks();
                m_banner.LoadAd(requestGoogleAd());
				IsLoading = true;
			}
		}

		/// <summary>
		/// Clears every reference and marks the ad invalid, so later show, hide and reload calls
		/// throw through enforceValidity.
		/// </summary>
		public override void destroy ()
		{
			unhookCallbacks();
            m_banner.Destroy();
            m_banner = null;
            m_keywords = null;
		    m_ad_id = null;
			m_loaded = false;
			m_is_valid = false;
		}

        protected void onAdLeftApplication(object sender, System.EventArgs e)
        {
        }

        protected void onAdClosed(object sender, System.EventArgs e)
        {
        }

        protected void onAdClosing(object sender, System.EventArgs e)
        {
        }

        protected void onAdOpened(object sender, System.EventArgs e)
        {
        }

        protected void onAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
        {
			// With m_loaded false, reload always builds a new view and sends another request,
			// setting IsLoading back to true.
			m_loaded = false;
            IsLoading = false;
            reload();
        }

        protected void onAdLoaded(object sender, System.EventArgs e)
        {
            // Marks the ad loaded, then carries out any show that was deferred while loading.
            m_loaded = true;
            IsLoading = false;
            if (ShowWhenLoaded) {
                ShowWhenLoaded = false;
                show();
            }
        }
	}
}
