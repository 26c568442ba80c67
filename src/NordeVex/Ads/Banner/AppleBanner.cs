/*
 * Provides a banner that never becomes usable. setup marks it invalid, and because RequiresArgs is
 * false the base constructor accepts no ids. After that, show, hide and reload throw through
 * enforceValidity. IsSupported and isLoaded report false, Size stays zero, and destroy does
 * nothing.
 */
using UnityEngine;

namespace NordeVex.Ads.Banner {

	public class AppleBanner : IBannerAd 
	{
		protected Vector2 m_size = Vector2.zero;

		public AppleBanner (System.Collections.Generic.Dictionary<string, object> settings,
		                    NordeVex.Ads.Util.BannerPosition position, params string[] ids) 
			: base(settings, position, ids)
		{
		}
		
		protected override bool RequiresArgs
		{
			get { return false; }
		}
		
		public override bool IsSupported 
		{
			get { return false; }
		}
		
		public override Vector2 Size
		{
			get { return m_size; }
		}

		protected override void setup (System.Collections.Generic.Dictionary<string, object> settings, params string[] ids)
		{
			// With this flag false, every public call that checks validity throws
			// AdNotValidException.
			m_is_valid = false;
		}
		
		protected override void init ()
		{
		}
		
		protected override void hookupCallbacks ()
		{
		}
		
		protected override void unhookCallbacks ()
		{
		}

		public override void show ()
		{
			enforceValidity();
		}

		public override void hide ()
		{
			enforceValidity();
		}

		public override bool isLoaded ()
		{
			return false;
		}

		public override void reload ()
		{
			enforceValidity();
		}

		public override void destroy ()
		{
		}
		
		/// <summary>
		/// Clears loading and runs any deferred show, which here only checks validity.
		/// </summary>
		protected void onBannerWasLoaded() {
			IsLoading = false;
			if(ShowWhenLoaded) {
				ShowWhenLoaded = false;
				show();
			}
		}
		
		protected void onBannerWasClicked() {
		}
	}
}
