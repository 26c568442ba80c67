/*
 * Holds an ordered list of banner networks and shows the first usable one, falling back along the
 * list. The constructor reads "ordering" from DockyardAdSettings.getBannerSettings, builds an
 * IBannerAd for each supported iad or admob entry, and calls request to start loading. show and
 * tryShowNext move m_ad_index forward, and request resets it to the first valid, supported option.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NordeVex.Ads.Banner;
using NordeVex.Ads.Util;
namespace NordeVex.Ads
{
	/// <summary>
	/// Provides control a banner ad system
	/// Note that to create the object, call DockyardBannerAdFactory
	/// </summary>
	public class DockyardBannerAd
	{
		protected IBannerAd[] m_ad_options;
		protected int m_ad_index;
		protected BannerPosition m_position;
		public DockyardBannerAd(BannerPosition position)
		{
			m_position = position;
			Dictionary<string, object> settings = DockyardAdSettings.getBannerSettings();
			List<IBannerAd> settingsToProcess = new List<IBannerAd>();
			List<object> jsonOrder = settings["ordering"] as List<object>;
			if(jsonOrder == null){
				throw new AdNotValidException("No ad orders could be found.");
			}
			string network = null;
			for(int i = 0; i < jsonOrder.Count; i++){
				network = jsonOrder[i] as string;
				if(network == null){
					continue;
				}
				// Lowercased so that "IAd" and "iad" both match; other names and non-string
				// entries are skipped.
				network = network.ToLower();
				if(AdSettings.SupportIAdBanner && network.Equals(DockyardAdSettings.IAD_ADS_ID)){
					settingsToProcess.Add(new AppleBanner(settings["iad"] as Dictionary<string, object>, m_position, new string[]{}));
				}else if(AdSettings.HasAdmobBanner && network.Equals(DockyardAdSettings.ADMOB_ADS_ID)){
					settingsToProcess.Add(new AdmobBanner(settings["admob"] as Dictionary<string, object>, m_position, new string[]{AdSettings.AdmobBannerId}));
				}
			}
			m_ad_options = settingsToProcess.ToArray();
			settingsToProcess.Clear();
			settingsToProcess = null;
			request();
		}
		#region Properties
		protected bool IsIndexValid {get {return m_ad_options != null && m_ad_index >= 0 && m_ad_index < m_ad_options.Length;}}
		public bool IsReady {get {return IsIndexValid && CurrentAd.isLoaded();}}
		#endregion
		#region Control Flow Properties
		protected IBannerAd CurrentAd {get {return m_ad_options[m_ad_index];}}
		#endregion
		#region Size
		public Vector2 Size {get; protected set;}
		#endregion
		#region Reload
		protected void request()
		{
			m_ad_index = 0;
			// Skips options that are invalid or unsupported, then reloads the chosen one only if
			// it is neither loaded nor loading. If no option qualifies, the index is left past the
			// end.
			while(IsIndexValid && ( !CurrentAd.IsValid || !CurrentAd.IsSupported))
			{
				m_ad_index++;
			}
			if(!IsIndexValid)
			{
				return;
			}
			if(!CurrentAd.isLoaded() && !CurrentAd.IsLoading)
			{
				CurrentAd.reload();
			}
		}
		/// <summary>
		/// Advances and recurses past options that are neither loaded nor loading: with [iad,
		/// admob] at index 0 and admob loading, admob is shown and true is returned. Size is not
		/// updated on this path.
		/// </summary>
		protected bool tryShowNext()
		{
			m_ad_index++;
			if(!IsIndexValid)
			{
				return false;
			}
			if(!CurrentAd.isLoaded() && !CurrentAd.IsLoading)
			{
				return tryShowNext();
			}
			CurrentAd.show();
			return true;
		}
		#endregion
		#region Show/Hide
		/// <summary>
		/// Shows the ad notation supplied in the SetterAdSettings
		/// </summary>
		public bool show()
		{
			bool had_shown = false;
			if(IsIndexValid && CurrentAd.IsSupported && CurrentAd.IsValid)
			{
				if(!CurrentAd.isLoaded() && !CurrentAd.IsLoading)
				{
					had_shown = tryShowNext();
				}
				else
				{
					CurrentAd.show();
					had_shown = true;
					Size = CurrentAd.Size;
				}
			}
			else
			{
				had_shown = tryShowNext();
			}
			// When nothing could be shown, request resets the index so the next show starts again
			// from the front.
			if(!had_shown)
			{
				request();
			}
			return had_shown;
		}
		public void hide()
		{
			m_ad_index = 0;
			for(int i = 0; i < m_ad_options.Length; i++)
			{
				m_ad_options[i].hide();
			}
		}
		#endregion
	}
}
