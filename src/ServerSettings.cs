/*
 * Downloads a JSON settings file, caches each recognised value in PlayerPrefs and pushes it into
 * GameVars, and separately fetches the server time. Start first replays every cached value through
 * OnUpdatedItem, then forces a download and begins the time request; resuming the app asks for
 * more downloads, throttled by a saved timestamp. Downloaded entries go through SaveAndUpdateKey
 * into the cache and back through OnUpdatedItem, so a key behaves the same whether it came from
 * disk or network. Two keys hold campaign JSON that ServerCampaignLoad turns into a
 * ServerCampaignSettings, which ServerCampaignShow shows once per id and whose clicks
 * ServerCampaignClickAction handles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MyMiniJSON;
using System;

using UnityEngine.Analytics;

public class ServerSettings : MonoBehaviour
{
    /// <summary>
    /// Entry names must match the downloaded JSON keys exactly, and each entry's integer value
    /// forms its PlayerPrefs key ("SS_" plus the number), so inserting or reordering entries would
    /// point existing keys at other cached values.
    /// </summary>
    public enum SSKeys
    {
        none = 0,       //0
        EventVideoViewsMax,
        EmailVideoViewsMax,
        AdViewsMax,
        EmailBannerViewsMax,
        VungleTimerSeconds,
        WeightVungle,
        WeightChartboost,
        WeightAdColony,
        WeightAppLovin,
        MVPFirstVideoView,
        CoinbaseFSEnabled,
        StoreBadgeEnabled_Unused,
        QuameFenNews_V2,
        StoreBadgeSale,
    }

    public static ServerSettings Instance;

    private bool _VerboseLog = false;

    /// <summary>
    /// True while a settings download is in flight; UpdateSettings returns early while it is set,
    /// so only one download runs at a time.
    /// </summary>
    static public bool isUpdating;

    static public string URL = "https://settings.example/files/settingsAndroid_CU1.dat";

    static public string URLTime = "https://settings.example/CheckTime.php";

    /// <summary>
    /// Starts true so GetServerTime callers that arrive before the first time request ends wait for
    /// it; SetServerTimeResult clears it whether or not a time was obtained.
    /// </summary>
    public static bool isCheckingServerTime = true;

    /// <summary>
    /// Server time at the moment LastUptimeSecs was sampled; null until a request succeeds, and
    /// null again after all attempts of a request fail.
    /// </summary>
    public static DateTime? LastServerTime;

    /// <summary>
    /// Uptime in seconds recorded together with LastServerTime, used to advance the stored time
    /// without another request.
    /// </summary>
    public static long LastUptimeSecs;

    /// <summary>
    /// Latest store-badge sale campaign, or null when none loaded, it is disabled, already viewed
    /// or invalid; rebuilt each time the StoreBadgeSale key is applied.
    /// </summary>
    public static ServerCampaignSettings _SBSale;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Replays cached values before any download, so GameVars holds the last known server
        // values from the first frame; keys never cached keep their GameVars defaults, and none
        // and StoreBadgeEnabled_Unused have no case.
        foreach (SSKeys key in Enum.GetValues(typeof(SSKeys)))
        {
            OnUpdatedItem(key);
        }
        // Forced, so the first download ignores the throttle interval.
        UpdateSettings(true);
        StartCoroutine(GetServerTimeCR());
    }
 
    void OnApplicationPause(bool pause)
    {
        // Resume events in the first two seconds are ignored; Start has already forced a download.
        if (Time.time < 2f)
            return;
        // Only a resume (pause false) asks for settings, and UpdateSettings still applies the
        // throttle.
        if (!pause)
        {
            UpdateSettings();
        }
    }
    #region ServerTimeCheck
    public void GetServerTime(Action<DateTime?> aDone)
    {
        // While the first time request is still running, the callback is deferred until it ends.
        if (isCheckingServerTime)
        {
            StartCoroutine(GetServerTimeWaitCR(aDone));
        }
        else if (LastServerTime != null)
        {        
            // Advances the stored time by the uptime elapsed since it was fetched: with
            // LastServerTime 12:00:00 sampled at uptime 1000 s and current uptime 1090 s, the
            // callback gets 12:01:30.
            long UptimeSecDelta = PanelMain.Instance.GetUpTimeSeconds() - LastUptimeSecs;
            DateTime dtResult = ((DateTime)LastServerTime).AddSeconds(UptimeSecDelta);
            aDone(dtResult);
        }
        else
        {
            // Reached after all attempts failed; callers must handle null.
            aDone(null);
        }
    }

    IEnumerator GetServerTimeWaitCR(Action<DateTime?> aDone)
    {
        // Polls every 0.2 seconds; any number of waiters can poll at once and each gets the same
        // result.
        while (isCheckingServerTime)
        {
            yield return new WaitForSeconds(.2f);
        }
        aDone(LastServerTime);
    }

    void SetServerTimeResult(DateTime? dtResult, Action<DateTime?> aDone)
    {
        LastServerTime = dtResult;
        // Uptime is sampled together with the time so GetServerTime can extrapolate later.
        LastUptimeSecs = PanelMain.Instance.GetUpTimeSeconds();
        isCheckingServerTime = false;
        if (aDone != null)
            aDone(dtResult);
    }
    /// <summary>
    /// Makes up to three attempts; an attempt with no connectivity, a network error or an
    /// unparsable body waits three seconds and counts toward the three. The first parsed response
    /// is converted to local time and stored; if none succeeds the stored result is null. Start
    /// runs it once without a callback.
    /// </summary>
    IEnumerator GetServerTimeCR(Action<DateTime?> aDone = null)
    {
        int retryMax = 3;

        for (int i = 0; i < retryMax; i++)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(3f);
            }
            else
            {
                using (WWW www = new WWW(URLTime))
                {

                    yield return www;
                    // An error falls through to the three-second wait and the next attempt.
                    if (www.error != null)
                    {
                        //retry
                    }
                    else
                    {
                        DateTime dt;
                        // A body that does not parse as a date is treated like an error and
                        // retried.
                        if (DateTime.TryParse(www.text, out dt))
                        {
                            dt = dt.ToLocalTime();
                            SetServerTimeResult(dt, aDone);
                            yield break;
                        }
                    }
                }
                yield return new WaitForSeconds(3f);
            }
        }
        // Reached after three failed attempts, roughly nine seconds of waiting plus request time.
        SetServerTimeResult(null, aDone);

    }
    #endregion
    /// <summary>
    /// Starts a download unless one is running; without bForce it also skips when the last
    /// successful download is newer than GameVars.ServerSettingIntervalMinutes.
    /// </summary>
    void UpdateSettings(bool bForce = false)
    {
        if (isUpdating)
            return;
        if (!bForce)
        {
            long nSavedTicks = MySettings.Load(SaveKeys.lastServerSettingUpdate, (long)0);
            // A missing timestamp loads as 0, which FromBinary turns into the minimum date, so the
            // difference is huge and the first unforced call downloads.
            DateTime dtSaved = DateTime.FromBinary(nSavedTicks);
            TimeSpan nDiff = DateTime.Now.Subtract(dtSaved);
            // Example: with an interval of 60 minutes and a last download 45 minutes ago nothing
            // happens; at 61 minutes a download starts.
            if (nDiff.TotalMinutes < GameVars.ServerSettingIntervalMinutes)
                return;

            //reset this here instead of in Awake(), because Awake may exit this method early
            EmailRewards._didCheckNoodleNews = false;
        }

        // Set before the coroutine starts so a second call in the same frame returns early.
        isUpdating = true;
        StartCoroutine(UpdateSettingsCR());
    }

    IEnumerator UpdateSettingsCR()
    {
        // Waits without limit, rechecking every five seconds, while the device reports no
        // connectivity; isUpdating stays true throughout, so no other download starts meanwhile.
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("ServerSettings: No Internet Connection, Waiting 5 seconds to retry");
            yield return new WaitForSeconds(5f);
        }

        if (_VerboseLog)
            D.LogD("ServerSettings: URL: {0}", URL);
        using (WWW www = new WWW(URL))
        {
            yield return www;

            // Cleared as soon as the request ends, before any parsing, so error and bad-JSON exits
            // also allow the next download.
            isUpdating = false;
            // Failures return before the timestamp is saved, so the next resume tries again
            // regardless of the interval.
            if (www.error != null)
            {
                D.LogD("ServerSettings: Error {0}", www.error);
                yield break;
            }
            string strJson = System.Text.Encoding.UTF8.GetString(www.bytes);
            Hashtable ht = JSON.jsonDecode(strJson) as Hashtable;
            if (ht == null)
            {
                D.LogD("ServerSettings: JSON null");
                yield break;
            }
            D.LogD("ServerSettings: Updated! Entries = {0}", ht.Count);
            foreach (DictionaryEntry entry in ht)
            {
                // Nested objects, such as campaign definitions, are re-encoded to JSON text so
                // they can be cached as strings and decoded later by ServerCampaignLoad.
                if (entry.Value is Hashtable)
                {
                    SaveAndUpdateKey(entry.Key.ToString(), JSON.jsonEncode(entry.Value));
                }
                else
                {
                    // Scalars are cached by their string form; a number decoded as double 5
                    // becomes "5" and parses as an int later, while 5.5 would fail to parse and
                    // leave the GameVars value unchanged.
                    SaveAndUpdateKey(entry.Key.ToString(), entry.Value.ToString());
                }
            }
        }

        // Only a complete, parsed download updates the throttle timestamp.
        MySettings.Save(SaveKeys.lastServerSettingUpdate, DateTime.Now.ToBinary());
        // Rebuilds the video provider bag because the Weight values may have changed.
        VideoMediation.RefreshShuffleBag();
    }

    /// <summary>
    /// Copies one cached value into its GameVars field. Each case passes the current GameVars value
    /// as the default, so a missing or unparsable cache entry leaves the field as it is.
    /// </summary>
    void OnUpdatedItem(SSKeys key)
    {
        switch (key)
        {
            case SSKeys.EventVideoViewsMax:
                GameVars.EventVideoViewsMax = GetCachedInt(key, GameVars.EventVideoViewsMax);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.EventVideoViewsMax);
                break;
            case SSKeys.EmailVideoViewsMax:
                GameVars.EmailVideoViewsMax = GetCachedInt(key, GameVars.EmailVideoViewsMax);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.EmailVideoViewsMax);
                break;
            case SSKeys.AdViewsMax:
                GameVars.AdViewsMax = GetCachedInt(key, GameVars.AdViewsMax);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.AdViewsMax);
                break;
            case SSKeys.EmailBannerViewsMax:
                GameVars.EmailBannerViewsMax = GetCachedInt(key, GameVars.EmailBannerViewsMax);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.EmailBannerViewsMax);
                break;
            case SSKeys.VungleTimerSeconds:
                GameVars.VungleTimerSeconds = GetCachedInt(key, GameVars.VungleTimerSeconds);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.VungleTimerSeconds);
                break;
            case SSKeys.WeightVungle:
                GameVars.WeightVungle = GetCachedInt(key, GameVars.WeightVungle);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.WeightVungle);
                break;
            case SSKeys.WeightChartboost:
                GameVars.WeightChartboost = GetCachedInt(key, GameVars.WeightChartboost);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.WeightChartboost);
                break;
            case SSKeys.WeightAdColony:
                GameVars.WeightAdColony = GetCachedInt(key, GameVars.WeightAdColony);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.WeightAdColony);
                break;
            case SSKeys.WeightAppLovin:
                GameVars.WeightAppLovin = GetCachedInt(key, GameVars.WeightAppLovin);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.WeightAppLovin);
                break;
            case SSKeys.MVPFirstVideoView:
                // The provider is cached as its enum's integer value and cast back.
                GameVars.MVPFirstVideoView = (MyVideoProviders)GetCachedInt(key, (int)GameVars.MVPFirstVideoView);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.MVPFirstVideoView);
                break;
            case SSKeys.CoinbaseFSEnabled:
                GameVars.SS_CoinbaseEnabled = GetCachedInt(key, GameVars.SS_CoinbaseEnabled);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.SS_CoinbaseEnabled);
                break;
            case SSKeys.StoreBadgeSale:
                GameVars.SS_StoreBadgeSale = GetCachedString(key, GameVars.SS_StoreBadgeSale);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.SS_StoreBadgeSale);
                // The sale campaign is rebuilt from the fresh JSON and the store badges are reset
                // to match.
                LoadStoreBadgeSale();
                break;
            case SSKeys.QuameFenNews_V2:
                GameVars.SS_QuameFenNews = GetCachedString(key, GameVars.SS_QuameFenNews);
                if (_VerboseLog)
                    D.LogD("ServerSettings: {0}={1}", key, GameVars.SS_QuameFenNews);
                break;
        }
    }
    /// <summary>
    /// Applies the cached sale campaign to store badges. When no campaign loads it returns without
    /// touching any badge. Otherwise the five section badges are cleared, the AppStore badge is lit
    /// and the section matching storeBadge is lit: storeBadge 4 lights AppStore and AppStorePets,
    /// while values above 5 light AppStore alone.
    /// </summary>
    void LoadStoreBadgeSale()
    {
        _SBSale = ServerCampaignLoad(IAPSource.SBSale);
        if (_SBSale == null)
            return;

        //ensure no badge
        AppGetHyperbits.Instance.BadgeEnable(false);
        AppSupercharge.Instance.BadgeEnable(false);
        AppFreeStuff.Instance.BadgeEnable(false);
        AppStorePets.Instance.BadgeEnable(false);
        AppStoreChar.Instance.BadgeEnable(false);

        //if no badge enabled no sale today
        if (_SBSale.storeBadge < 1)
        {
            return;
        }

        AppStore.Instance.BadgeEnable(true);

        switch (_SBSale.storeBadge)
        {
            case 1:
                AppGetHyperbits.Instance.BadgeEnable(true);
                break;
            case 2:
                AppSupercharge.Instance.BadgeEnable(true);
                break;
            case 3:
                AppFreeStuff.Instance.BadgeEnable(true);
                break;
            case 4:
                AppStorePets.Instance.BadgeEnable(true);
                break;
            case 5:
                AppStoreChar.Instance.BadgeEnable(true);
                break;
        }
    }

    /// <summary>
    /// Maps a phone app to the storeBadge number used by sale campaigns, matching the cases in
    /// LoadStoreBadgeSale; StoreEvents gets 6, which has no section badge there, and apps outside
    /// the store get 0, which a loaded sale never holds.
    /// </summary>
    public static int SmartphoneAppToStoreBadgeID(BBAppSelection app)
    {
        switch (app)
        {
            case BBAppSelection.StoreHyperbits: return 1;
            case BBAppSelection.StoreSupercharge: return 2;
            case BBAppSelection.StoreFreeStuff: return 3;
            case BBAppSelection.StorePets: return 4;
            case BBAppSelection.StoreCharacter: return 5;
            case BBAppSelection.StoreEvents: return 6;
            default: return 0;
        }
    }

    /// <summary>
    /// Parses keyString as an SSKeys name, caches val and applies it at once. Names not in SSKeys
    /// make Enum.Parse throw and are logged and dropped.
    /// </summary>
    public void SaveAndUpdateKey(string keyString, string val)
    {
        SSKeys key;
        try
        {
            key = (SSKeys)Enum.Parse(typeof(SSKeys), keyString);
        }
        catch
        {
            D.LogW("ServerKeyEnumNotFound: {0}", keyString);
            return;
        }
        // The cache key uses the enum's number: AdViewsMax, the third entry after none, is stored
        // under "SS_3".
        PlayerPrefs.SetString("SS_" + (int)key, val);
        if (_VerboseLog)
            D.LogD("ServerSettings: Update {0}={1}", key, val);
        OnUpdatedItem(key);
    }

    /// <summary>
    /// Returns def when the key was never cached or its text is not a whole int, e.g. "abc".
    /// </summary>
    public static int GetCachedInt(SSKeys key, int def)
    {
        // A null default lets a missing key be told apart from a cached empty string.
        string str = PlayerPrefs.GetString("SS_" + (int)key, null);
        if (str == null)
            return def;
        int val;
        if (Int32.TryParse(str, out val))
            return val;
        return def;
    }

    public static string GetCachedString(SSKeys key, string def)
    {
        // Unlike GetCachedInt, any cached text, even an empty string, replaces def.
        string str = PlayerPrefs.GetString("SS_" + (int)key, null);
        if (str == null)
            return def;
        return str;
    }

	/// <summary>
	/// Builds a campaign from the JSON cached in GameVars for FPNews or SBSale, returning null for
	/// other sources and whenever a check fails: the text must be a JSON object with a boolean
	/// enabled set true, a numeric id above the last viewed id, a boolean skipNewbs, for SBSale a
	/// numeric storeBadge of at least 1, and all seven text and button fields as strings.
	/// </summary>
	public static ServerCampaignSettings ServerCampaignLoad(IAPSource source)
	{
		string strJson = string.Empty;
		switch (source)
		{
			case IAPSource.FPNews: strJson = GameVars.SS_QuameFenNews; break;
			case IAPSource.SBSale: strJson = GameVars.SS_StoreBadgeSale; break;
			default: return null;
		}

		var scs = new ServerCampaignSettings();
		scs.source = source;

		if (string.IsNullOrEmpty(strJson))
        {
            D.LogW("ServerCampaignLoad: Empty Json {0}", strJson);
            return null;
        }
       
        Hashtable campaign = JSON.jsonDecode(strJson) as Hashtable;
        if (campaign == null)
        {
            D.LogW("ServerCampaignLoad: Invalid Json {0}", strJson);
            return null;
        }
        try
        {
            // A missing or non-boolean enabled fails the unboxing cast and lands in the catch, so
            // it counts as invalid rather than disabled.
            if (!((bool)campaign["enabled"]))
            {
                D.Log("ServerCampaignLoad: Campaign Disabled");
                return null;
            }
        }
        catch
        {
            D.LogW("ServerCampaignLoad: Invalid enabled {0}", campaign["enabled"]);
            return null;
        }
        try
        {
            // JSON numbers arrive as double and the id is truncated, so 8.9 becomes 8; a missing
            // or string id throws and is rejected.
            scs.id = (int)((double)campaign["id"]);
        }
        catch
        {
            D.LogW("ServerCampaignLoad: Invalid ID {0}", campaign["id"]);
            return null;
        }
        // PlayerPrefs "<source>_Viewed" holds the id last shown for this source, 0 if none. With 7
        // stored, id 7 or lower is rejected and id 8 loads; an id of 0 or below never loads.
        if (PlayerPrefs.GetInt(string.Format("{0}_Viewed", scs.source), 0) >= scs.id)
        {
            D.Log("ServerCampaignLoad: Already Shown: {0}-{1}", source, scs.id);
            return null;
        }
        try
        {
            // skipNewbs must be present as a boolean even when false. When true, players with
            // software version below 3, no reinvests and time travel still locked are skipped.
            if ((bool)campaign["skipNewbs"])
            {
                bool timeTravelUnlocked = MySettings.Load(SaveKeys.timeTravelUnlocked, false);
                if (PanelMain.Instance._softwareVersion.Version < 3f && PanelMain.Instance._StatReinvests < 1 && !timeTravelUnlocked)
                {
                    D.Log("ServerCampaignLoad: skipping newb {0}", scs);
                    return null;
                }
            }
        }
        catch
        {
            D.LogW("ServerCampaignLoad: skipNewbs invalid {0}", campaign["skipNewbs"]);
            return null;
        }
        if (source == IAPSource.SBSale)
        {
            try
            {
                // storeBadge picks the section LoadStoreBadgeSale lights; below 1 means no sale.
                scs.storeBadge = (int)((double)campaign["storeBadge"]);

                if (scs.storeBadge < 1)
                {
                    D.LogW("ServerCampaignLoad: Campaign Disabled scs.storeBadge < 1 = {0}", scs.storeBadge);
                    return null;
                }

            }
            catch
            {
                D.LogW("ServerCampaignLoad: Invalid Store Badge {0}", campaign["storeBadge"]);
                return null;
            }
        }

        // Each field is required; one missing or non-string field drops the whole campaign.
        if (!ServerCampaignGetStringField(campaign, "title", out scs.title))
            return null;
        if (!ServerCampaignGetStringField(campaign, "content", out scs.content))
            return null;
        if (!ServerCampaignGetStringField(campaign, "icon", out scs.icon))
            return null;
        if (!ServerCampaignGetStringField(campaign, "btn1", out scs.btn1))
            return null;
        if (!ServerCampaignGetStringField(campaign, "btn2", out scs.btn2))
            return null;
        if (!ServerCampaignGetStringField(campaign, "btn1Action", out scs.btn1Action))
            return null;
        if (!ServerCampaignGetStringField(campaign, "btn2Action", out scs.btn2Action))
            return null;

        return scs;
    }

    static bool ServerCampaignGetStringField(Hashtable json, string field, out string fieldValue)
    {
        // The as cast gives null both for a missing key and for a value of another JSON type, such
        // as a number, so either fails.
        fieldValue = json[field] as string;
        if (fieldValue == null)
        {
            D.Log("ServerCampaignGetStringField: Invalid {1} = {0}", field, json[field]);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reports whether the player already owns sku. AutoMiner levels are cumulative: at level 3,
    /// Sku_AutoMiner1 to Sku_AutoMiner3 count as owned while 4 and 5 do not. SKUs without a case
    /// return false.
    /// </summary>
    static bool ServerCampaignOwnSku(IAPsku sku)
    {
        switch (sku)
        {
            case IAPsku.Sku_AutoMiner1: if (PanelMain.Instance._IAPAutoMinerLevel >= 1) return true; break;
            case IAPsku.Sku_AutoMiner2: if (PanelMain.Instance._IAPAutoMinerLevel >= 2) return true; break;
            case IAPsku.Sku_AutoMiner3: if (PanelMain.Instance._IAPAutoMinerLevel >= 3) return true; break;
            case IAPsku.Sku_AutoMiner4: if (PanelMain.Instance._IAPAutoMinerLevel >= 4) return true; break;
            case IAPsku.Sku_AutoMiner5: if (PanelMain.Instance._IAPAutoMinerLevel >= 5) return true; break;
            case IAPsku.Sku_CoinDoubler: return PanelMain.Instance._IAPCoinDoubler;
            case IAPsku.Sku_HbDoubler: return PanelMain.Instance._IAPHbDoubler;
            case IAPsku.Sku_OfflinePerm1: return PanelMain.Instance._IAPPermOffline1;
            case IAPsku.Sku_OfflinePerm2: return PanelMain.Instance._IAPPermOffline2;
            case IAPsku.Sku_OfflinePerm3: return PanelMain.Instance._IAPPermOffline3;
        }
        return false;
    }

    /// <summary>
    /// Storing the id makes ServerCampaignLoad reject this campaign and any with an equal or lower
    /// id.
    /// </summary>
    static void ServerCampaignSetViewed(ServerCampaignSettings scs)
    {
        PlayerPrefs.SetInt(string.Format("{0}_Viewed", scs.source), scs.id);
    }

    /// <summary>
    /// Marks the campaign viewed before the popup appears, so it will not load again even if the
    /// popup is never answered. It edits scs in place: sessionEnabled is turned off and any button
    /// whose action is a SKU the player owns becomes a SHARE button.
    /// </summary>
    public static void ServerCampaignShow(ServerCampaignSettings scs, System.Action<int> OnDone = null)
    {
        ServerCampaignSetViewed(scs);
        scs.sessionEnabled = false;

        var sku = ServerCampaignCheckForSku(scs.btn1Action);
        // none covers actions that are URLs, keywords or names that are not IAPsku values.
        if (sku != IAPsku.none && ServerCampaignOwnSku(sku))
        {
            scs.btn1 = "SHARE";
            scs.btn1Action = "share";
        }
        sku = ServerCampaignCheckForSku(scs.btn2Action);
        if (sku != IAPsku.none && ServerCampaignOwnSku(sku))
        {
            scs.btn2 = "SHARE";
            scs.btn2Action = "share";
        }
        PanelMain.Instance.EventEnsureTime(15f);
        // The popup's middle button text is empty; button IDs 1 and 3 map to btn1 and btn2.
        PopupWindow.Instance.Show(
            PopupWindowStyle.PushMsg,
            scs.title,
            scs.content,
            scs.icon,
            scs.btn1,
            string.Empty,
            scs.btn2,
            (btnID, btnStr) =>
            {
                // The click action runs on PanelMain's coroutine runner because this method is
                // static; OnDone then receives the raw popup button ID, whichever button it was.
                if (btnID == 1) PanelMain.Instance.StartCoroutine(ServerCampaignClickAction(scs, 1));
                else if (btnID == 3) PanelMain.Instance.StartCoroutine(ServerCampaignClickAction(scs, 2));

                if (OnDone != null) OnDone(btnID);
            }
        );
    }

    /// <summary>
    /// Returns the IAPsku named by actionInfo, or none when it does not start with "Sku_" or names
    /// no IAPsku; a failed parse is reported to Bugsnag.
    /// </summary>
    static IAPsku ServerCampaignCheckForSku(string actionInfo)
    {
        IAPsku result = IAPsku.none;
        if (actionInfo.StartsWith("Sku_"))
        {
            try
            {
                result = (IAPsku)Enum.Parse(typeof(IAPsku), actionInfo);
            }
            catch (Exception e)
            {
                Bugsnag.Notify(e, "invalid server setting SKU");
                return result;
            }
        }
        return result;
    }

    /// <summary>
    /// Logs an analytics event such as "SBSale:Click:8:BUY", then acts on the button's action
    /// string: a string starting with http is opened as a URL, a Sku_ name starts a purchase, close
    /// ends, share shares the screen under the campaign's source, and supercharges or hyperbits
    /// open that store section. Any other string does nothing beyond the event.
    /// </summary>
    public static IEnumerator ServerCampaignClickAction(ServerCampaignSettings scs, int btnNum)
    {
        string btnText;
        string actionInfo;
        if (btnNum == 1)
        {
            btnText = scs.btn1;
            actionInfo = scs.btn1Action;
        }
        else
        {
            btnText = scs.btn2;
            actionInfo = scs.btn2Action;
        }
        // An analytics exception is reported and does not stop the click action.
        try
        {
            MyAnalytics.DesignEvent(string.Format("{0}:Click:{1}:{2}", scs.source, scs.id, btnText));
        }
        catch (Exception e)
        {
            Bugsnag.Notify(e, "analytic failure");
        }
        // Prefixes are checked before the keywords, so an action starting with http or Sku_ never
        // reaches the switches.
        if (actionInfo.StartsWith("http"))
        {
            yield return new WaitForSeconds(0.5f);
           D.Log("ServerCampaignClickAction: Will Open URL: " + actionInfo);
            Application.OpenURL(actionInfo);
            yield break;
        }
        else if (actionInfo.StartsWith("Sku_"))
        {
            var sku = ServerCampaignCheckForSku(actionInfo);
            if (sku == IAPsku.none)
                yield break;

            yield return new WaitForSeconds(0.5f);

            D.Log("ServerCampaignClickAction: Will Try Purchase SKU: " + sku);
            MyIAP.PurchaseSku(sku, scs.source, false);
            yield break;
        }

        switch (actionInfo)
        {
            case "close":
                yield break;
            case "share":
                if (scs.source == IAPSource.FPNews)
                    MySocial.Instance.ShareScreen(MySocial.ShareRoomSource.FPNews, null);
                else
                    MySocial.Instance.ShareScreen(MySocial.ShareRoomSource.SBSale, null);
                yield break;
        }
        yield return new WaitForSeconds(0.2f);
        switch (actionInfo)
        {
            case "supercharges": SmartPhone.Instance.OpenExternalApp(BBAppSelection.StoreSupercharge, -1); break;
            case "hyperbits": SmartPhone.Instance.OpenExternalApp(BBAppSelection.StoreHyperbits, -1); break;
        }
    }
}
