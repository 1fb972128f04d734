/*
 * Shows a bottom-centred MoPub banner for a fixed time and reports the outcome to PanelMain and
 * EmailRewards. ShowBannerAd opens a request, and the MoPub load and fail events move it forward.
 * Failed requests are retried from a coroutine, and Update closes the banner once its timer runs
 * out. The static isRequesting and isBannerVisible flags, with the private _gotFirstAd and
 * _retryCount, are the request state these methods share. Start picks the banner size and the
 * height offset from screen density, and onAdLoadedEvent expects it to have run.
 */
using UnityEngine;
using System.Collections;

public class AdMoPubManager : MonoBehaviour
{
	public static bool useLeaderboard = false;

	/// <summary>
	/// Set in Awake; the last instance to wake replaces any earlier one.
	/// </summary>
	public static AdMoPubManager Instance = null;

	void Awake()
	{
		Instance = this;
	}

	// --------------------------------------------------------------
	
	public static bool isBannerVisible = false;

	/// <summary>
	/// True from ShowBannerAd until CloseBannerAd; RetryAd, Update and the fail handler act only
	/// while it is set.
	/// </summary>
	public static bool isRequesting = false;

	// --------------------------------------------------------------
	public static float xAdOffset = 50f;  // Banner offset, scaled by UIRoot.pixelSizeAdjustment
	/// <summary>
	/// Marks that the current request's load was already handled, so later load events don't
	/// restart the timer and later failures aren't retried.
	/// </summary>
	private bool _gotFirstAd = false;

	/// <summary>
	/// Screen width in density-independent units, computed in Start.
	/// </summary>
	public static float xLogicalWidth = 0f;
	private float _ScreenLogicalPixel = 1f;
	private int _retryMax = 2;
	private int _retryCount = 0;
	// --------------------------------------------------------------

	void Start()
	{
		// --------------------------------------------------------------
		MoPub.reportApplicationOpen(AppRater.AppBitcoinBillionaireID);

		// --------------------------------------------------------------
		_ScreenLogicalPixel = Screen.dpi / 160f; // Logical pixel size
		// Screen.dpi is 0 when the device can't report it, so the clamp keeps the division sane.
		// Example: 320 dpi gives 2, so a 1440-pixel-wide screen is 720 units and keeps the normal
		// banner, while 1536 pixels gives 768 and switches to the leaderboard.
		if(_ScreenLogicalPixel < 1f) { _ScreenLogicalPixel = 1f; } // Logical pixels can't be < 1f
		xLogicalWidth = Screen.width / _ScreenLogicalPixel;
		D.LogD("MoPub Logical Screen Width {0} Logical Pixel: {1}", xLogicalWidth, _ScreenLogicalPixel);
		// 728 is the width of the standard leaderboard ad size, so the leaderboard is chosen only
		// when it fits.
		if (xLogicalWidth >= 728f) 
		{ 
			useLeaderboard = true; 
		}

		// --------------------------------------------------------------
		xAdOffset = Mathf.Floor(UIRoot.list[0].pixelSizeAdjustment * xAdOffset);
		// --------------------------------------------------------------
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps MoPub events from reaching a disabled
	/// component; the two lists must stay in step.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impression and click events
		MoPubManager.onAdLoadedEvent += onAdLoadedEvent;
		MoPubManager.onAdFailedEvent += onAdFailedEvent;
		MoPubManager.onAdClickedEvent += onAdClickedEvent;
		MoPubManager.onAdExpandedEvent += onAdExpandedEvent;
		MoPubManager.onAdCollapsedEvent += onAdCollapsedEvent;
	}

	void OnDisable()
	{
		// Remove all listeners
		MoPubManager.onAdLoadedEvent -= onAdLoadedEvent;
		MoPubManager.onAdFailedEvent -= onAdFailedEvent;
		MoPubManager.onAdClickedEvent -= onAdClickedEvent;
		MoPubManager.onAdExpandedEvent -= onAdExpandedEvent;
		MoPubManager.onAdCollapsedEvent -= onAdCollapsedEvent;
	}

	/// <summary>
	/// bRetry is true only from RetryAd; it increments _retryCount instead of resetting it, which
	/// is what lets onAdFailedEvent stop after _retryMax retries.
	/// </summary>
	public void ShowBannerAd(bool bRetry=false)
	{
		isRequesting = true;
		_gotFirstAd = false;
		
		if(!bRetry) 
		{
			_retryCount = 0;
		} else { 
			_retryCount++; 
		}

		// In the editor no SDK call is made. A coin flip calls the load handler with height 100 or
		// the fail handler at once, so the whole flow, retries included, can still run.
		if(Application.isEditor)
		{
			if(UnityEngine.Random.Range(0,2) == 1)
			{
				onAdLoadedEvent(100f);
			}

			else
			{
				onAdFailedEvent();
			} 

			return;
		}

		// --------------------------------------------------------------
		CreateBanner();
		// --------------------------------------------------------------
	}

	public void CreateBanner()
	{
		D.LogD("MoPub: CreateBanner()");
		
		string adUnitMedium = "YOUR_MOPUB_BANNER_AD_UNIT_ID";
		string adUnitLeader = "YOUR_MOPUB_LEADERBOARD_AD_UNIT_ID";

		if (useLeaderboard)
		{ 
			MoPub.createBanner(adUnitLeader, MoPubAdPosition.BottomCenter);
		} else {
			// ---------------- Normal Banners ----------------
			MoPub.createBanner(adUnitMedium, MoPubAdPosition.BottomCenter);
		}
	}

	/// <summary>
	/// Resets all request state and tells PanelMain the banner is gone before destroying the native
	/// banner; the editor skips only the SDK call.
	/// </summary>
	public void CloseBannerAd()
	{
		isBannerVisible = false;
		isRequesting = false;
		_gotFirstAd = false;
		PanelMain.Instance.OnBannerVisible(false);
		if(Application.isEditor) { return; }
		MoPub.destroyBanner();
	}

	// --------------------------------------------------------------
	float _timerAd;
	void Update()
	{
		// Both flags must be set, so the timer runs only for a banner that loaded during an open
		// request; _timerAd is set in onAdLoadedEvent.
		if(!isBannerVisible) { return; }
		if(!isRequesting) { return; }
		if(Time.time >= _timerAd)
		{
			// Closing first clears isRequesting, so later frames return early and
			// OnBannerComplete(true) is sent once.
			CloseBannerAd();
			EmailRewards.Instance.OnBannerComplete(true);
		}
	}                                                                          

	// --------------------------------------------------------------
	// MoPub Event Handlers

	void onAdLoadedEvent(float height)
	{
		Debug.Log("MoPub: onAdLoadedEvent");
		// Set even when no request is open; only the block below depends on the request state.
		isBannerVisible = true;

		// First, check if we received the ad, verify banner is there, then we can act:
		if(isRequesting && !_gotFirstAd)
		{
			// A height of 0 keeps the previous offset. Example: height 50, logical pixel 2 gives
			// 100; with pixelSizeAdjustment 0.5, Ceil(50) is 50, plus 1 is 51. In the editor the
			// raw height is scaled instead.
			if(height > 0f)
			{
				// --------------------------------------------------------------
				xAdOffset = height;
				xAdOffset = xAdOffset * _ScreenLogicalPixel;
				if(Application.isEditor) { xAdOffset = height; }
				xAdOffset = Mathf.Ceil(xAdOffset * UIRoot.list[0].pixelSizeAdjustment);
				// --------------------------------------------------------------

				xAdOffset = xAdOffset + 1f;
			}
			D.LogD("MoPub height: {0} xAddOffset: {1} Pixel Size: {2}", 
			          height, xAdOffset, UIRoot.list[0].pixelSizeAdjustment);

			_gotFirstAd = true;
			PanelMain.Instance.OnBannerVisible(true);
			EmailRewards.Instance.OnNewBannerVisible();
			// The banner must stay up for BannerAdSeconds plus 5 seconds before Update ends it as
			// complete.
			_timerAd = Time.time + (GameVars.BannerAdSeconds + 5f);
		}
	}

	IEnumerator RetryAd()
	{
		D.LogD("MoPub: Retrying (Sleep for a bit)");

		yield return new WaitForSeconds(10f);
		// The request may have been closed during the wait; the retry is then dropped.
		if(!isRequesting) { yield break; }

		D.LogD("MoPub: Retrying {0}", _retryCount);
		ShowBannerAd(true); // same as destroy and create again
	}

	void onAdFailedEvent()
	{
		Debug.Log("MoPub: onAdFailedEvent");

		// Retries go first: with _retryMax 2, the third failure of a request ends it. A failure
		// after the first ad has shown is not retried.
		if(!_gotFirstAd && _retryCount < _retryMax)
		{
			StartCoroutine(RetryAd());
			return;
		}

		// Reached when retries are spent or an ad had already loaded. Only an open request with no
		// loaded ad is reported as failed and closed.
		if(isRequesting && !_gotFirstAd)
		{
			EmailRewards.Instance.OnBannerComplete(false); // Since failed, inform them to let them request again
			CloseBannerAd(); // Only close if not already loaded, as they should watch the full ad
		}
	}

	void onAdClickedEvent()
	{
		Debug.Log("MoPub: onAdClickedEvent");
	}

	void onAdExpandedEvent()
	{
		Debug.Log("MoPub: onAdExpandedEvent");
	}

	void onAdCollapsedEvent()
	{
		Debug.Log("MoPub: onAdCollapsedEvent");
	} 
}
