/*
 * Runs the loading screen by starting the next scene loading in the background and holding it back
 * until the cross-app promo has finished and ad setup has run. When the promo finishes, Google
 * Play Games is activated and sign-in begins, and the sign-in callback then moves on to ad setup.
 * The store's init event also leads to ad setup. Ad setup sets the init flag and tries the scene
 * switch, while a repeating timer animates the loading images.
 */
using UnityEngine;
using System.Collections;
using NordeVex.Ads;
using NordeVex.IAP;
using NordeVex.Encryption;
using UnityEngine.SocialPlatforms;

public class LoadSceneManager : MonoBehaviour
{
	public const string GAME_ID = "Grappling Garry";
	private const string ENCRYPTION_TOKEN = "ENCRYPTION_TOKEN_PLACEHOLDER";

	#region Unity Specific
	
	public CrossAppPromo m_cross_app_promo;
	private bool m_promo_finished = false;
	private bool m_init_finished = false;
	
	private AsyncOperation m_level_loading;
	[SerializeField]private string m_next_level = string.Empty;
	
	public GoogleAnalyticsV3 m_google_analytics;
	
	public SpriteRenderer[] m_load_images;
	protected int m_load_count;

	public Transform m_cloud_parent;
	public Sprite[] m_clouds;

	[SerializeField] private int m_target_frame_rate = 60;

	#endregion
	
	void Awake()
	{
		Encryption.SetToken(ENCRYPTION_TOKEN);

		if (m_target_frame_rate > 0)
		{
			Application.targetFrameRate = m_target_frame_rate;
		}

		DontDestroyOnLoad(m_google_analytics.gameObject);
		
		IAPStoreFront.m_init_completed += onStoreInitComplete;
		CrossAppPromo.promo_finished += promoFinished;

		// Fires at once and then every 0.25 s to step the loading images.
		InvokeRepeating("updateLoading", 0, 0.25f);
		
		Input.multiTouchEnabled = false;

		// Gives the world position of the viewport's top-right corner. The cloud area is this
		// corner mirrored around the world origin.
		Vector2 visible_boundry = Camera.main.ViewportToWorldPoint(Vector3.one);
		Transform temp;
		Vector2 x_range = new Vector2(-visible_boundry.x, visible_boundry.x);
		Vector2 y_range = new Vector2(-visible_boundry.y, visible_boundry.y);
		// Only some children are shown. Each one shown gets a random sprite from m_clouds and a
		// random position inside that area before it is activated.
		for (int i = 0; i < Random.Range(0, m_cloud_parent.childCount); i++)
		{
			temp = m_cloud_parent.GetChild(i);
			(temp.renderer as SpriteRenderer).sprite = m_clouds[Random.Range(0, m_clouds.Length)];
			temp.transform.position = new Vector2(Random.Range(x_range.x, x_range.y),
			                                      Random.Range(y_range.x, y_range.y));
			temp.gameObject.SetActive(true);
		}
	}
	
	protected void updateLoading()
	{
		for (int i = 0; i < m_load_images.Length; i++)
		{
			// Lights images 0 up to m_load_count mod length. With three images, counts 0, 1, 2 and
			// 3 light one, two, three and then one image again. With no images the loop body never
			// runs.
			if (i <= m_load_count % m_load_images.Length)
			{
				m_load_images[i].enabled = true;
			}
			else
			{
				m_load_images[i].enabled = false;
			}
		}
		m_load_count++;
	}

	void Start()
	{		
		StartCoroutine(initalizeAdsAndTransition());
	}
	
	private IEnumerator initalizeAdsAndTransition()
	{
		//preload next level while ads are init'ed
		m_level_loading = Application.LoadLevelAsync(m_next_level);
		// The scene keeps loading but stays held back until tryLevelSwitch sets this to true.
		m_level_loading.allowSceneActivation = false;
		
		//init analytics
		m_google_analytics.StartSession();
		
		//initialize ad settings singleton
		yield return StartCoroutine(DockyardAdSettings.init(GAME_ID, m_cross_app_promo));
	}
	
	private void promoFinished()
	{
		m_promo_finished = true;
		CrossAppPromo.promo_finished -= promoFinished;

		GooglePlayGames.PlayGamesPlatform.Activate();

		//init store
		Social.Active.Authenticate(Social.localUser, (bool success) => {
			// Runs whatever the sign-in result is, so a failed login still lets loading go on.
			onStoreInitComplete();
		});
	}
	
	private void onStoreInitComplete()
	{
		// Unsubscribing stops later store events from running this again.
		IAPStoreFront.m_init_completed -= onStoreInitComplete;
		
		setupAdRemoval();
		
		//init ads
		StartCoroutine(adLoading());
		// loadAds also runs after the ad manager coroutine finishes, so loading can go ahead
		// without waiting on the ad network; the ads are made on the first call only.
		loadAds();
	}
	
	
	private void tryLevelSwitch()
	{
		//only activate loading if everything is finished
		if(m_level_loading != null && !m_level_loading.allowSceneActivation && m_promo_finished && m_init_finished)
		{
			// Because allowSceneActivation is checked first, activation is requested only once,
			// even if both completions arrive again.
			m_level_loading.allowSceneActivation = true;
		}
	}
	
	private void setupAdRemoval()
	{
		//no ad removal currently
	}
	
	private IEnumerator adLoading()
	{
		DockyardAdManager.m_logging = true;

		yield return StartCoroutine(DockyardAdManager.initialize("Chartboost"));
		
		loadAds();
	}

	private void loadAds()
	{
		if(DockyardAdSettings.HasNetworkConnection && !adsRemoved() && !m_init_finished)
		{
			GameManager.m_banner = new DockyardBannerAd(NordeVex.Ads.Util.BannerPosition.BOTTOM);
			GameManager.m_banner.hide();
			
			GameManager.m_interstitial = new DockyardIterativeInterstitial(3);
		}
		// This is set even with no network connection, so the scene switch never waits on ads.
		m_init_finished = true;
		tryLevelSwitch();
	}
	
	private bool adsRemoved()
	{
		return false;
	}
}
