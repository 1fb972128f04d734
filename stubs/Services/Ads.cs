// Stand-ins for the ad networks (MoPub banners, Heyzap videos and interstitials). Ads are not
// rebuilt: a banner reports itself loaded, a video or interstitial is available once fetched, and
// showing one reports it shown, watched to the end and hidden through the listener.
using System;
using UnityEngine;

public enum MoPubAdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

public static class MoPub
{
	public static bool BannerShown { get; private set; }
	public static void reportApplicationOpen (string iTunesAppId) { }
	public static void createBanner (string adUnitId, MoPubAdPosition position)
	{
		BannerShown = true;
		Debug.Log ("[Ads] banner " + adUnitId);
		MoPubManager.Loaded (50f);
	}
	public static void destroyBanner () { BannerShown = false; }
}

public static class MoPubManager
{
	public static event Action<float> onAdLoadedEvent;
	public static event Action onAdFailedEvent;
	public static event Action onAdClickedEvent;
	public static event Action onAdExpandedEvent;
	public static event Action onAdCollapsedEvent;
	internal static void Loaded (float height) { onAdLoadedEvent?.Invoke (height); }
	/// <summary>The network reports that the shown banner failed to load its next ad.</summary>
	public static void Failed () { onAdFailedEvent?.Invoke (); }
}

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void Start (string publisherId, int options) { }
		public static bool OnBackPressed () { return false; }
		public static void ShowMediationTestSuite () { Debug.Log ("[Ads] mediation test suite"); }
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener (string state, string tag);
		static AdDisplayListener listener;
		static bool fetched;
		/// <summary>How many videos were watched to the end.</summary>
		public static int Watched { get; private set; }

		public static void SetDisplayListener (AdDisplayListener l) { listener = l; }
		public static void Fetch () { fetched = true; }
		public static bool IsAvailable () { return fetched; }
		public static void Show ()
		{
			if (!fetched) {
				listener?.Invoke ("failed", "");
				return;
			}
			fetched = false;
			Watched++;
			Debug.Log ("[Ads] video shown and watched");
			listener?.Invoke ("show", "");
			listener?.Invoke ("incentivized_result_complete", "");
			listener?.Invoke ("hide", "");
		}
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener (string state, string tag);
		static AdDisplayListener listener;
		public static void SetDisplayListener (AdDisplayListener l) { listener = l; }
		public static void Fetch () { }
		public static bool IsAvailable () { return true; }
		public static void Show ()
		{
			Debug.Log ("[Ads] interstitial shown");
			listener?.Invoke ("show", "");
			listener?.Invoke ("hide", "");
		}
	}
}
