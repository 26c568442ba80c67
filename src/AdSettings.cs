using UnityEngine;

public class AdSettings : ScriptableObject {

	private const string RESOURCE_NAME = "AdSettings";
	private const string RESOURCE_DIR = "NordeVex/Resources";
	private const string RESOURCE_EXT = ".asset";

	private static AdSettings m_instance = null;
	private static AdSettings Instance {
		get {
			if (m_instance == null) {
				// Resources.Load finds the asset only when it sits under a Resources folder with
				// this name. The result is cached, so edits to the asset after the first read are
				// not seen until m_instance is reset.
				m_instance = Resources.Load(RESOURCE_NAME) as AdSettings;
				if(m_instance == null){
					// With no asset found, a blank instance is used. Its unset string fields are
					// null, so every Has* check returns false instead of throwing.
					m_instance = ScriptableObject.CreateInstance<AdSettings>();
				}
			}
			return m_instance;
		}
	}
	
	#region AdColony
	[Header("AdColony Settings")]
	[SerializeField] private string m_adColonyAndroidId;
	[Tooltip("Android Interstitial Zone")]
	[SerializeField] private string m_adColonyAndroidInterstitialZone;
	[Tooltip("Android Reward Zone")]
	[SerializeField] private string m_adColonyAndroidRewardZone;
	[SerializeField] private string m_adColonyIOSId;
	[Tooltip("iOS Interstitial Zone")]
	[SerializeField] private string m_adColonyIOSInterstitialZone;
	[Tooltip("iOS Reward Zone")]
	[SerializeField] private string m_adColonyIOSRewardZone;
	
	/// <summary>
	/// The AdColony version string.
	/// </summary>
	public static string AdColonyVersion {
		get { return "1.0,google"; }
	}
	
	/// <summary>
	/// Whether or not AdColony is supported.
	/// </summary>
	public static bool HasAdColony {
		get {
			// AdColony counts as configured with an app id plus at least one of the two zones. A
			// missing zone still shows up as a null entry in AdColonyZones.
			return AdColonyAppId != null &&
				(AdColonyInterstitialZone != null || AdColonyRewardZone != null);
		}
	}
	
	/// <summary>
	/// The app id for AdColony, otherwise null;
	/// </summary>
	public static string AdColonyAppId {
		get {
            // Only the Android fields are read here and in the other id getters; the iOS fields
            // are serialized but never returned by this class.
            return Instance.m_adColonyAndroidId;
		}
	}
	
	/// <summary>
	/// Gets the AdColony zones (interstitial/reward).
	/// </summary>
	public static string[] AdColonyZones {
		get {
            // The order is fixed: index 0 is the interstitial zone and index 1 the reward zone.
            // Either entry may be null.
            return new string[] { Instance.m_adColonyAndroidInterstitialZone, Instance.m_adColonyAndroidRewardZone };
		}
	}
	
	/// <summary>
	/// The AdColony interstitial zone id.
	/// </summary>
	public static string AdColonyInterstitialZone {
		get {
            return Instance.m_adColonyAndroidInterstitialZone;
		}
	}
	
	/// <summary>
	/// The AdColony reward zone id.
	/// </summary>
	public static string AdColonyRewardZone {
		get {
            return Instance.m_adColonyAndroidRewardZone;
		}
	}
	#endregion
	
	#region Admob
	[Header("Admob Settings")]
	[SerializeField] private string m_admobAndroidBannerId;
	[SerializeField] private string m_admobAndroidInterstitialId;
	[SerializeField] private string m_admobIOSBannerId;
	[SerializeField] private string m_admobIOSInterstitialId;
	
	/// <summary>
	/// Whether or not Admob Banners are supported.
	/// </summary>
	public static bool HasAdmobBanner {
		// This checks for null only. A field that was edited and then cleared in the inspector may
		// hold an empty string, which still counts as supported.
		get { return AdmobBannerId != null; }
	}
	
	/// <summary>
	/// The Admob Banner app id.
	/// </summary>
	public static string AdmobBannerId {
		get {
            return Instance.m_admobAndroidBannerId;
		}
	}
	
	/// <summary>
	/// Whether or not Admob Interstitials are supported.
	/// </summary>
	public static bool HasAdmobInterstitial {
		get { return AdmobInsterstitialId != null; }
	}
	
	/// <summary>
	/// The Admob Interstitial ad id.
	/// </summary>
	public static string AdmobInsterstitialId {
		get {
            return Instance.m_admobAndroidInterstitialId;
		}
	}
	#endregion
	
	#region iAd
	[Header("iAD Settings")]
	[SerializeField] private bool m_supportIADBanner;
	[SerializeField] private bool m_supportIADInterstitial;
	
	/// <summary>
	/// Whether or not IAd Banners are supported.
	/// </summary>
	public static bool SupportIAdBanner {
		get {
            // Always false, whatever the serialized m_supportIAd* flags hold.
            return false;
		}
	}
	
	/// <summary>
	/// Whether or not IAd Interstitials are supported.
	/// </summary>
	public static bool SupportIAdInterstitial {
		get {
            return false;
		}
	}
	#endregion
	
	#region Chartboost
	[Header("Chartboost Settings")]
	[Tooltip("App Id")]
	[SerializeField] private string m_chartboostAndroidAppId;
	[Tooltip("App Signature")]
	[SerializeField] private string m_chartboostAndroidAppSignature;
	[Tooltip("App Id")]
	[SerializeField] private string m_chartboostIOSAppId;
	[Tooltip("App Signature")]
	[SerializeField] private string m_chartboostIOSSignature;
	#endregion
	
	/// <summary>
	/// Whether or not Chartboost is supported.
	/// </summary>
	public static bool HasChartboost {
		get {
			// Chartboost needs both the app id and the signature; either one alone reports it as
			// unsupported.
			return ChartboostAppId != null && ChartboostSignature != null;
		}
	}
	
	/// <summary>
	/// The Chartboost app id.
	/// </summary>
	public static string ChartboostAppId {
		get {
            return Instance.m_chartboostAndroidAppId;
		}
	}
	
	/// <summary>
	/// The Chartboost app signature.
	/// </summary>
	public static string ChartboostSignature {
		get {
            return Instance.m_chartboostAndroidAppSignature;
		}
	}
	
	#region Vungle
	[Header("Vungle Settings")]
	[SerializeField] private string m_vungleAndroidId;
	[SerializeField] private string m_vungleIOSId;
	
	/// <summary>
	/// Whether or not Vungle is supported.
	/// </summary>
	public static bool HasVungle {
		get {
			// Only the Android id decides support, even though VungleIOSId is exposed as well.
			return VungleAndroidId != null;
		}
	}
	
	/// <summary>
	/// The android Vungle id.
	/// </summary>
	public static string VungleAndroidId {
		get {
            return Instance.m_vungleAndroidId;
		}
	}
	
	/// <summary>
	/// The ios Vungle id.
	/// </summary>
	public static string VungleIOSId {
		get {
            return Instance.m_vungleIOSId;
		}
	}
	#endregion

    [Header("Unity Settings")]
    [SerializeField] private string m_unityAndroidId;
    [SerializeField] private string m_unityIOSId;

    public static bool HasUnityAd
    {
        get
        {
            return UnityAdId != null;
        }
    }

    public static string UnityAdId
    {

        get {
            return Instance.m_unityAndroidId;
        }
    }
}
