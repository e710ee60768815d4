// Stand-in for the ad service (interstitial ads cached and shown by PuzzleManager): it shows nothing, it logs.
using UnityEngine;

public static class AdManager {
	/// <summary>
	/// Whether an ad is cached and ready to show.
	/// </summary>
	public static bool adsCached;

	/// <summary>
	/// How many ads were shown (for tests).
	/// </summary>
	public static int adsShown;

	public static void cacheAds() {
		adsCached = true;
	}

	/// <summary>
	/// Logs the ad in place of showing it; the cached ad is used up.
	/// </summary>
	public static void showAd() {
		adsShown++;
		adsCached = false;
		Debug.Log("AdManager: ad " + adsShown + " shown");
	}
}
