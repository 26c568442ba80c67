using System;
using System.Net;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using NordeVex.Ads.Util;
namespace NordeVex.Ads
{
	public class DockyardAdSettings
	{
		#region IDs
		public const string ADCOLONY_ADS_ID = "adcolony";
		public const string ADMOB_ADS_ID = "admob";
		public const string IAD_ADS_ID = "iad";
		public const string UNITY_ADS_ID = "unityads";
		public const string VUNGLE_ADS_ID = "vungle";
		public const string CHARTBOOST_ADS_ID = "chartboost";
		#endregion
		#region Ad settings path
		public static string URL = "https://promo.studio.example/ads/all/";
		public static string TEST_URL = "http://www.google.com";
		#endregion
		#region Ad types
		protected const string BANNER = "banner";
		protected const string INTERSTITIAL = "interstitial";
		protected const string REWARD = "reward";
		protected const string PROMO = "promo";
		#endregion
		#region BackupSettings
		protected const string BANNER_DEFAULT = "{\"ordering\":[\"iad\",\"admob\"],\"iad\":{\"auto-refresh\":true},\"admob\":{\"keywords\":[\"game\",\"gaming\",\"mobile\",\"usa\"]}}";
		/// <summary>
		/// These built-in JSON orders are used whenever the server is unreachable or leaves a
		/// section out.
		/// </summary>
		protected const string INTERSTITIAL_DEFAULT = "{\"ordering\":[\"unityads\",\"adcolony\",\"iad\",\"admob\",\"vungle\"],\"iad\":{\"auto-refresh\":true},\"admob\":{\"keywords\":[\"game\",\"gaming\",\"mobile\",\"usa\"]},\"unityads\":{\"debug\":\"NONE\",\"precache\":true},\"vungle\":{\"percent-complete\":1.0,\"sound-enabled\":false},\"adcolony\":{}}";
		protected const string REWARD_DEFAULT = "{\"ordering\":[\"unityads\",\"adcolony\",\"vungle\"],\"vungle\":{\"percent-complete\":1.0,\"sound-enabled\":true},\"unityads\":{\"debug\":\"NONE\",\"precache\":true},\"adcolony\":{}}";
		#endregion
		#region private variables
		protected static bool m_init;
		protected static Dictionary<string, object> m_banner_settings;
		protected static Dictionary<string, object> m_interstitial_settings;
		protected static Dictionary<string, object> m_reward_settings;
		#endregion
		#region Properties
		public static bool IsInit
		{
			get{return m_init;}
		}
		public static bool HasNetworkConnection
		{
			get; protected set;
		}
		#endregion
		#region Initialize
		/// <summary>
		/// Defaults are loaded before anything else, so the settings are never null even when the
		/// server call fails.
		/// </summary>
		static DockyardAdSettings()
		{
			useDefaultValues();
		}
		/// <summary>
		/// Initialize the ad configuration settings by requesting the
		/// JSON settings for the game from the promo server
		/// </summary>
		/// <param name="game_name">The id of the game sent to the server</param>
		/// <param name="promo">The promo banner to show or disable, may be null</param>
        public static IEnumerator init(string game_name, CrossAppPromo promo = null)
		{
			
			if(m_init)
			{
				Debug.Log("Already init");
				yield break;
			}
			// The flag is set before the first yield so an overlapping call exits early instead of
			// sending a second request.
			m_init = true;
			// An empty game id disables the promo and ends the coroutine with an exception, before
			// any request is sent.
			if(string.IsNullOrEmpty(game_name)){m_init = true;if(promo != null){promo.disable();} throw new ArgumentNullException("Must pass an actual value to the initialize function.");}
			// This is a blocking HEAD request and stalls the frame until it returns or fails.
			if(hasConnection())
			{
				HasNetworkConnection = true;
				WWWForm form = new WWWForm();
				form.AddField("gid", game_name);
				form.AddField("width", Screen.width);
				form.AddField("height", Screen.height);
				form.AddField("ar", ((float)Screen.width / (float)Screen.height).ToString());
				form.AddField("ori", getOrientation());
				// The time of the last promo shown is sent to the server along with the screen
				// details.
				form.AddField("last_promo", CrossAppPromo.LastPromo.ToString());
				form.AddField("os", "android");
				if(Debug.isDebugBuild)
				{
					DockyardAdManager.Log("Added as testing");
					form.AddField("testing", true.ToString());
				}
				WWW www = new WWW(URL, form);
				yield return www;
				if(!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
				{
					m_init = true;
					DockyardAdManager.Log("Error: {0}", www.error);
					if(promo != null)
					{
						promo.disable();
					}
					yield break;
				}
				Dictionary<string, object> json = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
				if(json != null)
				{
					// A missing or malformed section leaves the built-in defaults in place.
					if(json.ContainsKey(BANNER))
					{
						m_banner_settings = json[BANNER] as Dictionary<string, object>;
						if(m_banner_settings == null)
						{
							useDefaultBanner();
						}
					}
					if(json.ContainsKey(INTERSTITIAL))
					{
						m_interstitial_settings = json[INTERSTITIAL] as Dictionary<string, object>;
						if(m_interstitial_settings == null)
						{
							useDefaultInterstitial();
						}
					}
					if(json.ContainsKey(REWARD))
					{
						m_reward_settings = json[REWARD] as Dictionary<string, object>;
						if(m_reward_settings == null)
						{
							useDefaultReward();
						}
					}
					if(json.ContainsKey(PROMO) && json[PROMO] is Dictionary<string, object> && promo != null)
					{
						Dictionary<string, object> promo_settings = json[PROMO] as Dictionary<string, object>;
						m_init = true;
						// On the first launch no promo is shown; only the server time is stored,
						// so a promo can appear from the next launch on.
						if(CrossAppPromo.LastPromo == 0 && json.ContainsKey("time"))
						{
							DockyardAdManager.Log("Last promo is zero.");
							CrossAppPromo.LastPromo = ((long?)json["time"]).Value;
							promo.disable();
							yield break;
						}
						if(promo_settings.ContainsKey("valid"))
						{
							// The cast to bool? throws unless the value is a JSON boolean.
							if(!((bool?)promo_settings["valid"]).Value)
							{
								promo.disable();
								yield break;
							}
						}
						// MiniJSON gives integers as long, which is why the time is unboxed
						// through long?.
						promo.showPromo(promo_settings["url"] as string, promo_settings["ex_ico_url"] as string, promo_settings["store"] as string, ((long?)promo_settings["time"]).Value);
					}
					else
					{
						if(promo != null)
						{
							m_init = true;
							promo.disable();
						}
					}
				}
				else
				{
					if(promo != null)
					{
						m_init = true;
						promo.disable();
					}
				}
			}
			else
			{
				if(promo != null)
				{
					m_init = true;
					promo.disable();
				}
			}
			m_init = true;
		}
		protected static bool hasConnection()
		{
			// Any exception, such as a DNS or timeout failure, is treated as having no connection.
			WebRequest req = WebRequest.Create(TEST_URL);
			req.Method = "HEAD";
			WebResponse response = null;
			try
			{
				response = req.GetResponse();
				response.Close();
			}
			catch
			{
				response = null;
			}
			return response != null;
		}
		protected static string getOrientation()
		{
			switch(Screen.orientation)
			{
			case ScreenOrientation.LandscapeLeft:
			case ScreenOrientation.LandscapeRight:
				return "landscape";
			case ScreenOrientation.PortraitUpsideDown:
			case ScreenOrientation.Portrait:
				return "portrait";
			}
			// Unknown orientations such as face up or face down are reported as portrait.
			return "portrait";
		}
		public static void enforceInitialized()
		{
			if(!m_init)
			{
				throw new InvalidOperationException("Accessing settings before initialized.");
			}
		}
		protected static void useDefaultValues()
		{
			useDefaultBanner();
			useDefaultInterstitial();
			useDefaultReward();
		}
		protected static void useDefaultBanner()
		{
			m_banner_settings = MiniJSON.Json.Deserialize(BANNER_DEFAULT) as Dictionary<string, object>;
		}
		protected static void useDefaultInterstitial()
		{
			m_interstitial_settings = MiniJSON.Json.Deserialize(INTERSTITIAL_DEFAULT) as Dictionary<string, object>;
		}
		protected static void useDefaultReward()
		{
			m_reward_settings = MiniJSON.Json.Deserialize(REWARD_DEFAULT) as Dictionary<string, object>;
		}
		#endregion
		#region Getters
		/// <summary>
		/// Builds and returns a new dictionary containing the settings of
		/// the desired banner settings
		/// </summary>
		/// <returns>A dictionary containing the custom settings of the desired
		/// banner ad network so that we can initialize the proper ad systems</returns>
		public static Dictionary<string,object> getBannerSettings()
		{
			enforceInitialized();
			// Shallow copies: callers can change the top-level keys, but the nested dictionaries
			// and lists are shared.
			return new Dictionary<string,object>(m_banner_settings);
		}
		/// <summary>
		/// Builds and returns a new dictionary containing the settings of the desired
		/// interstitial ad configurations
		/// </summary>
		/// <returns>A dictionary containing the custom settings of the interstitial 
		/// ad networks so that we can initialize the proper ad systems</returns>
		public static Dictionary<string,object> getInterstitialSettings()
		{
			enforceInitialized();
			return new Dictionary<string,object>(m_interstitial_settings);
		}
		/// <summary>
		/// Builds and returns a new dictionary containing the settings of the desired
		/// reward ad configurations
		/// </summary>
		/// <returns>A dictionary containing the custom settings of the reward
		/// ad networks so that we can initialize the proper ad systems</returns>
		public static Dictionary<string,object> getRewardSettings()
		{
			enforceInitialized();
			return new Dictionary<string,object>(m_reward_settings);
		}
		#endregion
	}
}
