namespace NordeVex.Ads.Util
{
	/// <summary>
	/// Where a banner sits on the screen.
	/// </summary>
	public enum BannerPosition
	{
		TOP,
		BOTTOM,
	}
}
