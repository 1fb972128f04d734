/*
 * Wraps the Heyzap SDK for rewarded videos and interstitial ads. Awake starts the SDK and
 * registers one display listener per ad type; ShowVideo and ShowAd run a short coroutine on
 * PanelMain that, if an ad is cached, stores the caller's callback in a static slot and shows the
 * ad, or else shows a no-offers popup and reports noAds. The listeners pause the game while an ad
 * is on screen and fire the stored callback with the result. A rewarded video is fetched again
 * after each result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Heyzap;
using System;

public class VideoMediation : MonoBehaviour
{
    /// <summary>
    /// What the done callbacks of ShowVideo and ShowAd receive.
    /// </summary>
    public enum VideoResult
    {
        noAds = -1,
        failed = 0,
        success = 1,
    }

    public static VideoMediation Instance = null;

    private static URandom.ShuffleBagCollection<MyVideoProviders> shuffleVideo;

    /// <summary>
    /// Pending result callbacks with a VideoResult: success when finished, failed when failed or
    /// skipped, noAds when nothing could be shown. Each is cleared right after it fires, so a
    /// caller hears at most one result per request.
    /// </summary>
    private static System.Action<int> _aDoneVideo;
    /// <summary>
    /// Only one request of each kind can be pending: a new show overwrites the previous callback,
    /// which then never fires.
    /// </summary>
    private static System.Action<int> _aDoneAd;

    private bool _isPaused;

    /// <summary>
    /// When set, TryOpenVideo stores the callback but shows nothing, leaving the request open until
    /// FailVideoNow answers it and clears the flag.
    /// </summary>
    public static bool _DebugFailTimeout;

    void Awake()
    {
        Instance = this;

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
        HZIncentivizedAd.SetDisplayListener(OnIncentivizedCallback);
        HZInterstitialAd.SetDisplayListener(OnInterstitialCallback);
    }

    /// <summary>
    /// Pre-loads a rewarded video after the first frame has ended.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        HZIncentivizedAd.Fetch();
    }

    void OnInterstitialCallback(string adState, string adTag)
    {
        D.LogD("Heyzap OnInterstitialCallback adState={0} adTag={1}", adState, adTag);
        switch (adState)
        {
            case "audio_starting":
            case "show":
                // Both events may arrive for one ad; PauseGame ignores the repeat.
                PauseGame(true);
                break;

            // For interstitials, closing the ad counts as success.
            case "hide":
                PauseGame(false);
                if (_aDoneAd != null)
                {
                    _aDoneAd((int)VideoResult.success);
                    _aDoneAd = null;
                }
                break;

            case "failed":
                if (_aDoneAd != null)
                {
                    _aDoneAd((int)VideoResult.failed);
                    _aDoneAd = null;
                }
                break;
        }
    }

    void OnIncentivizedCallback(string adState, string adTag)
    {
        D.LogD("Heyzap OnIncentivizedCallback adState={0} adTag={1}", adState, adTag);
        switch (adState)
        {
            case "audio_starting":
            case "show":
                PauseGame(true);
                break;

            // Closing only unpauses; the result comes from the incentivized_result events.
            case "hide":
                PauseGame(false);
                break;

            // Each outcome triggers a fresh fetch so a video may be cached for the next request.
            case "incentivized_result_complete":
                if (_aDoneVideo != null)
                {
                    _aDoneVideo((int)VideoResult.success);
                    _aDoneVideo = null;
                }
                HZIncentivizedAd.Fetch();
                break;

            case "failed":
            // A video closed before completion reports failed, the same as a load failure.
            case "incentivized_result_incomplete":
                if (_aDoneVideo != null)
                {
                    _aDoneVideo((int)VideoResult.failed);
                    _aDoneVideo = null;
                }
                HZIncentivizedAd.Fetch();
                break;
        }
    }

    void PauseGame(bool shouldPause)
    {
        // Repeated requests are skipped so PanelMain sees one pause and one resume per ad.
        if (_isPaused == shouldPause)
        {
            return;
        }
        _isPaused = shouldPause;
        PanelMain.Instance.PauseGame(shouldPause);
    }


    /// <summary>
    /// Rebuilds the provider bag from the current weights; providers with a weight of 0 or less are
    /// left out, so WeightChartboost set to 0 means Chartboost is never drawn.
    /// </summary>
    public static void RefreshShuffleBag()
    {
        shuffleVideo = new URandom.ShuffleBagCollection<MyVideoProviders>();
        if (GameVars.WeightVungle > 0)
            shuffleVideo.Add(MyVideoProviders.Vungle, GameVars.WeightVungle);
        if (GameVars.WeightChartboost > 0)
            shuffleVideo.Add(MyVideoProviders.Chartboost, GameVars.WeightChartboost);
        if (GameVars.WeightAdColony > 0)
            shuffleVideo.Add(MyVideoProviders.AdColony, GameVars.WeightAdColony);
        if (GameVars.WeightAppLovin > 0)
            shuffleVideo.Add(MyVideoProviders.AppLovin, GameVars.WeightAppLovin);
    }

    private static void NoVideoAdsAvailable()
    {
        PopupWindow.Instance.Show(
                PopupWindowStyle.Phone,
                "NO VIDEO OFFERS",
                "Sorry, no video offers available at this time.\n\nPlease check back later!",
                string.Empty,
                string.Empty,
                "OK!",
                string.Empty,
                (int iD, string str1) => { }
            );
    }

    private static void NoAdsAvailable()
    {
        PopupWindow.Instance.Show(
                PopupWindowStyle.Phone,
                "NO AD OFFERS",
                "Sorry, no ad offers available at this time.\n\nPlease check back later!",
                string.Empty,
                string.Empty,
                "OK!",
                string.Empty,
                (int iD, string str1) => { }
            );
    }

    /// <summary>
    /// Reports only whether Heyzap has a rewarded video cached; location does not affect the
    /// answer.
    /// </summary>
    public static bool VideoOffersAvailable(MyAdLocation location)
    {
        return HZIncentivizedAd.IsAvailable();
    }

    /// <summary>
    /// Reports only whether Heyzap has an interstitial cached; location does not affect the answer.
    /// </summary>
    public static bool AdOffersAvailable(MyAdLocation location)
    {
        return HZInterstitialAd.IsAvailable();
    }



    public static void ShowAd(MyAdLocation location, MyAdProviders providers, System.Action<int> aDone)
    {
        PanelMain.Instance.EventEnsureTime(5f);
        PanelMain.Instance.StartCoroutine(ShowAdCR(location, providers, aDone));
    }

    /// <summary>
    /// Card events skip the half-second delay. Only the Heyzap interstitial is tried, whatever
    /// providers holds.
    /// </summary>
    public static IEnumerator ShowAdCR(MyAdLocation location, MyAdProviders providers, System.Action<int> aDone)
    {
        if (location != MyAdLocation.cardEvent)
            yield return new WaitForSeconds(0.5f);
        if (TryOpenAd(location, MyAdProviders.AppLovin, aDone))
            yield break;

        NoAdsAvailable();
        // noAds reports that nothing was shown, after the popup has told the player.
        aDone((int)VideoResult.noAds);
    }

    private static bool TryOpenAd(MyAdLocation location, MyAdProviders providers, System.Action<int> aDone)
    {
        D.LogD("TryOpenAd: {0}", providers);
        if (HZInterstitialAd.IsAvailable())
        {
            _aDoneAd = aDone;
            HZInterstitialAd.Show();
            return true;
        }

        return false;
    }



    public static void ShowVideo(MyAdLocation location, MyVideoProviders providers, System.Action<int> aDone)
    {
        PanelMain.Instance.EventEnsureTime(5f);
        PanelMain.Instance.StartCoroutine(ShowVideoCR(location, providers, aDone));
    }

    /// <summary>
    /// After half a second, tries the rewarded video; if none is ready, the player sees the popup
    /// and aDone gets noAds.
    /// </summary>
    public static IEnumerator ShowVideoCR(MyAdLocation location, MyVideoProviders providers, System.Action<int> aDone)
    {
        yield return new WaitForSeconds(0.5f);
        if (TryOpenVideo(location, providers, aDone))
            yield break;
        NoVideoAdsAvailable();
        aDone((int)VideoResult.noAds);
    }
	/// <summary>
	/// Answers a pending video request with resultCode, then refetches; with nothing pending, only
	/// the flag reset and the fetch happen.
	/// </summary>
	public void FailVideoNow(int resultCode)
    {
        if (_aDoneVideo != null)
        {
            _aDoneVideo(resultCode);
            _aDoneVideo = null;
        }
        _DebugFailTimeout = false;//make sure its false, make this failed because of the test script.
        HZIncentivizedAd.Fetch();
    }

    private static bool TryOpenVideo(MyAdLocation location, MyVideoProviders providers, System.Action<int> aDone)
    {
        D.LogD("TryOpenVideo: {0}", providers);
        //wait for debug testing to simulate timeout
        if (_DebugFailTimeout)
        {
            _aDoneVideo = aDone;
            return true;
        }
        if (HZIncentivizedAd.IsAvailable())
        {
            _aDoneVideo = aDone;
            HZIncentivizedAd.Show();
            return true;
        }
        
        // A miss starts a fetch, so a later request may find a video ready.
        HZIncentivizedAd.Fetch();
        return false;
    }

    /// <summary>
    /// Static, so the first-video provider is tried once per run of the app.
    /// </summary>
    private static bool _firstPlayed;

    /// <summary>
    /// Tries MVPFirstVideoView on the very first call, then draws up to ten providers from the bag,
    /// stopping at the first that opens. Each attempt goes through TryOpenVideo, which checks the
    /// Heyzap video whatever provider was drawn.
    /// </summary>
    private static bool FindVideoByWeight(MyAdLocation location, System.Action<int> aDone)
    {
        if (shuffleVideo == null)
            RefreshShuffleBag();
        if (!_firstPlayed)
        {
            _firstPlayed = true;
            if (TryOpenVideo(location, GameVars.MVPFirstVideoView, aDone))
                return true;
        }

        for (int i = 0; i < 10; ++i)
        {
            if (TryOpenVideo(location, shuffleVideo.Next(), aDone))
                return true;
        }
        return false;
    }

}
