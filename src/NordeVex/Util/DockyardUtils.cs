using UnityEngine;

namespace NordeVex.Util
{
	public static class DockyardUtils
	{
		/// <summary>
		/// Opens a store listing (a market:// or store web address) in the store app or browser.
		/// </summary>
		public static void showStoreListing(string url)
		{
			Application.OpenURL(url);
		}
	}
}
