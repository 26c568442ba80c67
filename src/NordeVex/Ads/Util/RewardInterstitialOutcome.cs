namespace NordeVex.Ads.Util
{
	/// <summary>
	/// How a reward interstitial ended: watched to the end, closed early, or not shown at all.
	/// </summary>
	public enum RewardInterstitialOutcome
	{
		SUCCESS,
		SKIPPED,
		FAILURE,
	}
}
