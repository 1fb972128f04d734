/*
 * Drives a debug menu in which a grid of buttons is trimmed on first enable, showing every button
 * only after the unlock code has been typed into the code field and otherwise just the first five
 * and the last one. Button handlers call into other game singletons, and most flip a shared flag
 * and report its new value in a popup. The code field sends each entered text through a switch to
 * a one-shot action, and the bonus field parses a float into a shared modifier. The video and ad
 * test helpers show a popup for the success or failed result passed to their mediation callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppDebug : AppBase
{
    /// <summary>
    /// Used twice: compared against CurrentCode to decide how many buttons to show, and as a case
    /// label in Input_CodeOnChange.
    /// </summary>
    private const string _DebugUnlockCode = "903583";

    public GameObject _PanelFPS;

    public UIGrid _ButtonGrid;

    private bool _bFirstTime = true;

    /// <summary>
    /// Static so other code can read it without the instance; only UpdateDebugList sets it, to true
    /// when the full button list was shown.
    /// </summary>
    public static bool isFullUnlocked;

    public static AppDebug Instance = null;

    /// <summary>
    /// Starts empty, so the first UpdateDebugList call from OnEnable always shows the restricted
    /// list.
    /// </summary>
    private string CurrentCode = String.Empty;

    public void Awake()
    {
        
    }

    public override void Init()
    {
        // Instance is assigned only here, so code reading AppDebug.Instance before Init has run
        // sees null.
        base.Init();
        Instance = this;
    }

    /// <summary>
    /// Main Menu & Debug Menu open
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        // The button filter runs on the first enable only; after that the list changes only when
        // the unlock code is entered.
        if (_bFirstTime)
        {
            UpdateDebugList();
            _bFirstTime = false;
        }
    }

    /// <summary>
    /// With the wrong code every child is hidden, then children 0 to 4 and the last child are shown
    /// again, so the grid needs at least five children; with exactly six, all stay visible.
    /// hideInactive is turned off while the children are read so that buttons hidden by an earlier
    /// call are also returned, and it is turned back on before the grid repositions.
    /// </summary>
    void UpdateDebugList()
    {
        _ButtonGrid.hideInactive = false;
        List<Transform> tList = _ButtonGrid.GetChildList();
        foreach (Transform t in tList)
        {
            if (CurrentCode != _DebugUnlockCode)
            {
                t.gameObject.SetActive(false);
            }
            else
            {
                t.gameObject.SetActive(true);
            }
        }

        if (CurrentCode != _DebugUnlockCode)
        {
            tList[0].gameObject.SetActive(true);
            tList[1].gameObject.SetActive(true);
            tList[2].gameObject.SetActive(true);
            tList[3].gameObject.SetActive(true);
            tList[4].gameObject.SetActive(true);
            tList[tList.Count - 1].gameObject.SetActive(true);
            isFullUnlocked = false;
        }
        else
        {
            isFullUnlocked = true;
        }

        _ButtonGrid.hideInactive = true;
        _ButtonGrid.repositionNow = true;

    }
    #region INPUT CLICKED

    public void Click_FreshEra()
    {
        PanelMain.Instance.Debug_FreshEra();
    }

    public void Click_MaxOffline()
    {
        PanelMain.Instance.OfflineAward(false, true);
    }

    public void Click_NextDay()
    {
        PanelMain.Instance.DebugNextDay(false);
    }

    public void Click_SpawnEmail()
    {
        SmartPhone.Instance.ClosePhone();

        EmailRewards.Instance.SpawnEmail();
    }

    public void Click_SpawnCards()
    {
        SmartPhone.Instance.ClosePhone();

        RandomEvent.Instance.Show();
    }

    /// <summary>
    /// Toggles the unlock based on the saved flag. Locking also deletes the stored reason that code
    /// 841 displays and turns off the time travel badge, while unlocking records a reason string
    /// and shows the unlock info. The popup prints the inverse of the loaded flag, which is the new
    /// state.
    /// </summary>
    public void Click_TimeTravelUnlock()
    {
        Boolean bUnlocked = MySettings.Load(SaveKeys.timeTravelUnlocked, false);

        if (bUnlocked)
        {
            PlayerPrefs.DeleteKey("DEBUG_TimeTravelReason");
            PanelMain.Instance.Debug_TimeTravelLock();
            AppTimeTravel.Instance.BadgeEnable(false);
        }
        else
        {
            PanelMain.Instance.TimeTravelUnlock("Debug Unlock");
            PanelMain.Instance.TimeTravelShowUnlockInfo(true);
        }

        String msg = String.Format("Time Travel Unlocked:\n\n{0}", (bUnlocked == false));

        PopupWindow.Instance.Show(
            PopupWindowStyle.Main,
            "DEBUG",
            msg,
            String.Empty,
            String.Empty,
            "OK!",
            String.Empty,
            delegate(int btnID, string result) { /* Do Nothing */ });
    }

    public void Click_HeyZap()
    {
        Heyzap.HeyzapAds.ShowMediationTestSuite();
    }

    public void Click_Vungle()
    {
        DebugTestVideo(MyVideoProviders.Vungle);
    }

    public void Click_AdColony()
    {
        DebugTestVideo(MyVideoProviders.AdColony);
    }

    public void Click_Chartboost()
    {
        DebugTestVideo(MyVideoProviders.Chartboost);
    }

    public void Click_AppLovin()
    {
        DebugTestVideo(MyVideoProviders.AppLovin);
    }

    public void Click_Ad()
    {
        DebugTestAd(MyAdProviders.all);
    }

    public void Click_VideoAd()
    {
        DebugTestVideo(MyVideoProviders.all);
    }

    /// <summary>
    /// Only requests the banner; the popup text is the same whether or not it loads.
    /// </summary>
    public void Click_Banner()
    {
        AdMoPubManager.Instance.ShowBannerAd(false);

        String msg = "Attempting to load Banner";

        PopupWindow.Instance.Show(
        PopupWindowStyle.Main,
        "DEBUG",
        msg,
        String.Empty,
        String.Empty,
        "OK!",
        String.Empty,
        delegate(int btnID, string result) { /* Do Nothing */ });
    }

    /// <summary>
    /// Each toggle handler flips a GameVars flag and then prints the flipped value, so a flag that
    /// was false shows True.
    /// </summary>
    public void Click_ToggleFree()
    {
        GameVars.Instance.DebugAllFree = !GameVars.Instance.DebugAllFree;

        String msg = String.Format("All Non-IAP Purchases Free:\n\n{0}", GameVars.Instance.DebugAllFree);

        PopupWindow.Instance.Show(
        PopupWindowStyle.Main,
        "DEBUG",
        msg,
        String.Empty,
        String.Empty,
        "OK!",
        String.Empty,
        delegate(int btnID, string result) { /* Do Nothing */ });
    }

    public void Click_ToggleIAPFree()
    {
        GameVars.Instance.DebugIAPFree = !GameVars.Instance.DebugIAPFree;

        String msg = String.Format("IAP Purchases Free:\n\n{0}", GameVars.Instance.DebugIAPFree);

        PopupWindow.Instance.Show(
            PopupWindowStyle.Main,
            "DEBUG",
            msg,
            String.Empty,
            String.Empty,
            "OK!",
            String.Empty,
            delegate(int btnID, string result) { /* Do Nothing */ });
    }

    public void Click_ToggleFastUpgrade()
    {
        GameVars.Instance.DebugFastUpgrade = !GameVars.Instance.DebugFastUpgrade;

        String msg = String.Format("Fast Ugrade Mode:\n\n{0}", GameVars.Instance.DebugFastUpgrade);

        PopupWindow.Instance.Show(
            PopupWindowStyle.Main,
            "DEBUG",
            msg,
            String.Empty,
            String.Empty,
            "OK!",
            String.Empty,
            delegate(int btnID, string result) { /* Do Nothing */ });
    }

    public void Click_Jump246()
    {
        PanelMain.Instance.Debug_Jump246();

        String msg = String.Format("You are now BitMiner 24.6");

        PopupWindow.Instance.Show(
            PopupWindowStyle.Main,
            "DEBUG",
            msg,
            String.Empty,
            String.Empty,
            "OK!",
            String.Empty,
            delegate(int btnID, string result) { /* Do Nothing */ });
    }

    public void Click_ToggleFastTasks()
    {
        GameVars.Instance.DebugFastTasks = !GameVars.Instance.DebugFastTasks;

        String msg = String.Format("Fast Task Mode:\n\n{0}", GameVars.Instance.DebugFastTasks);

        PopupWindow.Instance.Show(
            PopupWindowStyle.Main,
            "DEBUG",
            msg,
            String.Empty,
            String.Empty,
            "OK!",
            String.Empty,
            delegate(int btnID, string result) { /* Do Nothing */ });
    }

    public void Click_ToggleFPS()
    {
        // activeSelf ignores parent objects, so this flips the panel's own flag even while a
        // parent is inactive.
        _PanelFPS.gameObject.SetActive(!_PanelFPS.gameObject.activeSelf);
    }

    public void Click_ToggleFramerate()
    {
        // Any rate other than 30, including an unset one, becomes 30; only 30 becomes 60.
        if (Application.targetFrameRate == 30)
        {
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 30;
        }
    }
    #endregion

    #region INPUT TEXT

    public void Input_BonusOnChange(UILabel sender)
    {
        // TryParse writes straight into the shared GameVars.ResetBonusDebug. On unparseable text
        // that field is set to 0, but UpdateCoinBonuses is not called.
        if (Single.TryParse(sender.text, out GameVars.ResetBonusDebug))
        {
            D.LogD("Changing Reset Bonus Modifier To: {0}", GameVars.ResetBonusDebug);
            PanelMain.Instance.UpdateCoinBonuses();
        }
    }

    public void Input_CodeOnChange(UILabel sender)
    {
        // The text is stored before the switch, so UpdateDebugList in the unlock case sees the
        // matching code. Any text that matches no case shows an error popup.
        CurrentCode = sender.text;

        String message = String.Empty;

        switch (CurrentCode)
        {
            case _DebugUnlockCode:
                // Because CurrentCode now equals the unlock code, every button becomes visible and
                // isFullUnlocked is set to true.
                UpdateDebugList();
                break;

            case "838":

                AppFreeStuff.Instance.Debug_ResetAllFreeStuff();
                message = String.Format("All Free Stuff Reset to Unclaimed.");

                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });
                break;

            case "839":
                // bSync is the inverse of the stored disabled flag and is saved as the new
                // disabled flag, so each entry toggles it. Example: stored false gives bSync true,
                // syncing becomes disabled, no manual sync runs and the popup shows False.
                Boolean bSync = !MySettings.Load(SaveKeys.syncAchievementDisabled, false);
                MySettings.Save(SaveKeys.syncAchievementDisabled, bSync);

                if (!bSync)
                    MySocial.SyncAchievementsManual();
                
                message = String.Format("Achievement Syncing:\n{0}", !bSync);
                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });
                break;

            case "840":

                PanelMain.Instance.DailyCapResets();
                PanelMain.Instance.BuffPassiveDone();
                message = "Day and Investment buffs have been reset.";

                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });
                break;

            case "841":

                // Returns N/A when nothing is stored; the time travel lock in
                // Click_TimeTravelUnlock deletes this key.
                String reason = PlayerPrefs.GetString("DEBUG_TimeTravelReason", "N/A");
                message = String.Format("Last Reason Time Travel Unlocked Was:\n\n{0}", reason);

                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });

                break;

            case "641":
                PanelMain.Instance.OnTutorialComplete(false);

                message = "OnTutorialComplete() Was Called";

                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });
                break;

            case "642":
                PanelMain.Instance.Debug_TimeMoney();

                // _debugTimeMoney is read after Debug_TimeMoney has been called, so the popup
                // shows the state that call leaves behind.
                message = String.Format("Money Timer Running = {0}\n\nNOTE: Will display every 10 seconds until you disable. Make sure to not tap screen, open boxes, etc, or will invalidate results.", PanelMain.Instance._debugTimeMoney);

                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });
                break;

            case "643":

                // The only code case that shows no popup of its own.
                AppRater.StartRatingCheck(true);

                break;

            case "644":

                AppNotifications.Instance.Debug_LocalScheduleTest(10);
                message = "Local Notification scheduled for 10 seconds from now.\n\nGo to Home Screen or Lock Device to see.";

                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });

                break;

            case "645":

                // A static flag on VideoMediation, so the toggle affects every later mediation
                // call, not just the tests here.
                VideoMediation._DebugFailTimeout = !VideoMediation._DebugFailTimeout;

                message = String.Format("VideoMediation Debug Fail Timer Mode = {0}", VideoMediation._DebugFailTimeout);

                PopupWindow.Instance.Show(
                    PopupWindowStyle.Main,
                    "DEBUG",
                    message,
                    String.Empty,
                    String.Empty,
                    "OK!",
                    String.Empty,
                    delegate(int btnID, string result) { /* Do Nothing */ });

                break;

            default:
                message = String.Format("Unrecognized debug code: {0}", CurrentCode);

                PopupWindow.Instance.Show(
                PopupWindowStyle.Main,
                "ERROR",
                message,
                "PhoneBadgeAlert",
                String.Empty,
                "OK!",
                String.Empty,
                delegate(int btnID, string result) { /* Do Nothing */ });

                break;
        }
    }

    #endregion 

    /// <summary>
    /// Debug Test Video Ad
    /// </summary>
    void DebugTestVideo(MyVideoProviders mvp)
    {
        // Video and ad are both requested at the email reward location. EventEnsureTime(50) runs
        // for every result. Success opens a main-style popup, failed opens a phone-style popup,
        // and any other result shows nothing.
        D.LogD("Showing Video Ad: " + mvp);
        VideoMediation.ShowVideo(MyAdLocation.emailReward, mvp, delegate(int result)
        {
            PanelMain.Instance.EventEnsureTime(50);

            if (result == (int)VideoMediation.VideoResult.success)
            {
                PopupWindow.Instance.Show(PopupWindowStyle.Main, "DEBUG", "Video Completed!", 
                    String.Empty, String.Empty, "OK!", String.Empty, delegate(int btnID, string result2) { /* Do Nothing */ });
            }
            else if (result == (int)VideoMediation.VideoResult.failed)
            {
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DEBUG", "Video Reward Did Not Complete!"
                    , String.Empty, String.Empty, "OK", String.Empty, delegate(int btnID, string result3) {  });
            }
        }
        );
    }

    /// <summary>
    /// Debug Test Ad
    /// </summary>
    void DebugTestAd(MyAdProviders mvp)
    {
        // Follows the same flow as DebugTestVideo but goes through ShowAd with an ad provider; the
        // result is still compared against VideoMediation.VideoResult values.
        D.LogD("Showing Ad: " + mvp);
        VideoMediation.ShowAd(MyAdLocation.emailReward, mvp, delegate(int result)
        {
            PanelMain.Instance.EventEnsureTime(50);

            if (result == (int)VideoMediation.VideoResult.success)
            {
                PopupWindow.Instance.Show(PopupWindowStyle.Main, "DEBUG", "Ad Completed!",
                    String.Empty, String.Empty, "OK!", String.Empty, delegate(int btnID, string result2) { /* Do Nothing */ });
            }
            else if (result == (int)VideoMediation.VideoResult.failed)
            {
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DEBUG", "Ad Reward Did Not Complete!"
                    , String.Empty, String.Empty, "OK", String.Empty, delegate(int btnID, string result3) { });
            }
        }
        );
    }
}
