namespace NordeVex.Ads.Banner 
{
	using System.Collections.Generic;
	using System;
	using UnityEngine;
	using Util;
	
	/// <summary>
	/// Base Class for all Banner Ads.  All Ads have to adhere to this interface.
	/// </summary>
	public abstract class IBannerAd 
	{
		/// <summary>
		/// This is read once, when the class is first used, and is shared by all banners.
		/// </summary>
		protected static bool m_is_debug = Debug.isDebugBuild;
		
		/// <summary>
		/// Banner Position - Top or Bottom.
		/// </summary>
		protected BannerPosition m_position;

		/// <summary>
		/// Whether or not this Ad is valid (has properly been configured).  
		/// If not, all calls to it will throw an Exception.
		/// </summary>
		protected bool m_is_valid;

		/// <summary>
		/// Whether or not this Banner is requested to be show as soon as it is loaded.  Show may be called when the Banner is not loaded, and once it is, it will show.
		/// </summary>
		/// <value><c>true</c> if show when loaded; otherwise, <c>false</c>.</value>
		protected bool ShowWhenLoaded { get; set; }


		/// <summary>
		/// Returns whether or not this Ad is valid or not.
		/// </summary>
		public bool IsValid {
			get { return m_is_valid; }
		}
		
		/// <summary>
		/// When true, the constructor rejects a null or empty ids array before setup runs.
		/// </summary>
		protected abstract bool RequiresArgs { get; }

		/// <summary>
		/// Returns whether or not this Ad type is supported (has been configured) 
		/// by the current settings or not.
		/// </summary>
		public abstract bool IsSupported { get; }
		
		/// <summary>
		/// Returns whether or not this Ad is loading or not.
		/// </summary>
		public bool IsLoading { get; protected set; }
		
		/// <summary>
		/// Returns the screen size of this Ad.  This will be determined by the Ad type.
		/// </summary>
		public abstract Vector2 Size { get; }
		
		#region Abstract Methods
		/// <summary>
		/// Perform setup of the Ad based on any custom ad settings.  If any required ad settings are missing, invalidate this Ad.
		/// </summary>
		/// <param name='settings'>custom settings for this Ad, matching the Dictionary interface of JSON.</param>
		/// <param name='ids'>Ids required by this Ad for values.</param>
		protected abstract void setup(System.Collections.Generic.Dictionary<string, object> settings, params string[] ids);
		
		/// <summary>
		/// Hook up any callbacks required for updating the behavior and state of this Ad.
		/// </summary>
		protected abstract void hookupCallbacks();
		
		/// <summary>
		/// Unhook any callbacks for this Ad.
		/// </summary>
		protected abstract void unhookCallbacks();
		
		/// <summary>
		/// Initialize the state of this Ad and do any network calls to the Ad Provider.
		/// </summary>
		protected abstract void init();


		/// <summary>
		/// Request the Show state for this Ad.
		/// </summary>
		public abstract void show();
		
		/// <summary>
		/// Request the Hide state for this Ad.
		/// </summary>
		public abstract void hide();
		
		/// <summary>
		/// Return whether or not this Ad has loaded or not.
		/// </summary>
		/// <returns><c>true</c> if is loaded; otherwise, <c>false</c>.</returns>
		public abstract bool isLoaded();
		
		/// <summary>
		/// Force the reload of this Ad.  Reloading will force a new network call to the Ad provider.
		/// </summary>
		public abstract void reload();
		
		/// <summary>
		/// Invalidates this Ad and performs any cleanup operations.
		/// </summary>
		public abstract void destroy();		
		#endregion
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NordeVex.Ads.Banner.IBannerAd"/> class.
		/// </summary>
		/// <param name="settings">Custom ad settings.</param>
		/// <param name="position">Banner position (top or bottom).</param>
		/// <param name="ids">Ids required by this Ad.</param>
		public IBannerAd (Dictionary<string, object> settings, BannerPosition position, params string[] ids) {
			// These checks run in the base constructor before setup, so setup implementations can
			// index ids when RequiresArgs is true. Subclass field initializers have already run by
			// then, but subclass constructor bodies have not.
			if(RequiresArgs) {
				if(ids == null || ids.Length == 0) {
					throw new ArgumentException(string.Format("{0} requires an ad id.", GetType().Name));
				}
			}
			
			if(settings == null) {
				// The string passed here becomes the parameter name, not the message.
				throw new ArgumentNullException("Settings cannot be null.");
			}
			
			m_position = position;
			
			// The order matters: setup creates the provider objects, hookupCallbacks attaches to
			// them, and init starts the network load. Reordering these would make callbacks attach
			// to null or miss the load events.
			setup(settings, ids);
			hookupCallbacks();
			init();
		}
		
		/// <summary>
		/// Enforces the validity of this Ad (will throw an Exception if not valid).
		/// </summary>
		protected void enforceValidity() {
			if(!IsValid) {
				throw new AdNotValidException("Ad is no longer valid.");
			}
		}
	}
}
