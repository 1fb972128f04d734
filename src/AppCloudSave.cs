/*
 * Runs a cloud-save screen that shows when the game was last saved or the last save error, and
 * lets the player save, list, restore and delete cloud saves. Saving and restoring go through
 * Prime31 Play Games snapshots. Listing and deleting go through JCloudDocument coroutines that
 * work on files under "save/" and read per-file timestamps from JCloudData. CloudLoadFileList
 * starts JCloud_GetFiles, which hands its result to OnCloudGotSaveList or OnCloudGetListError.
 * Save outcomes are kept in MySettings keys that UpdateStatus reads back, and OpenPage swaps
 * between the two pages with a grow-in tween.
 */
using System;
using Prime31;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;
using Object = UnityEngine.Object;
using StringBuilder = System.Text.StringBuilder;

/// <summary>
/// Settings screen with a main page and a cloud list page; only one is active at a time, and
/// _goLastPage tracks which one.
/// </summary>
public class AppCloudSave : AppBase
{
    /// <summary>
    /// Static handle set in both Awake and Init; OnDeviceBackButtonPressed reads it and treats null
    /// as "screen not present".
    /// </summary>
    public static AppCloudSave Instance;
	public GameObject _MainPage;
    public GameObject _CloudListPage;
    /// <summary>
    /// Template row. OnCloudGotSaveList reuses it as the first row and clones it for the rest, so
    /// CloudLoadFileList never destroys it.
    /// </summary>
    public GameObject _RestoreMenuItem;
    public UIScrollView _RestoreScrollView;

    public UILabel _LabelRestoreLoading;
    public UILabel _LabelStatus;
    public UIGrid _GridRestore;

    enum PageName
    {
        Main,
        CloudList,
    }

    /// <summary>
    /// Read by OnDeviceBackButtonPressed to decide whether Back returns to the main page or is left
    /// to the caller.
    /// </summary>
    private PageName _currentPage = PageName.Main;
    /// <summary>
    /// Page that OpenPage deactivates before showing the next one; OnEnable must set it before any
    /// OpenPage call.
    /// </summary>
    private GameObject _goLastPage;

    /// <summary>
    /// Rows built by the last OnCloudGotSaveList, including the template as the first entry.
    /// </summary>
    private List<MenuItemCloudSave> restoreList = new List<MenuItemCloudSave>();



    public void Awake()
    {
        Instance = this;
    }

    public override void Init()
    {
        base.Init();

        Instance = this;
    }



    /// <summary>
    /// Every time the screen is shown, it starts on the main page with no animation. It passes true
    /// so a stored error from an earlier session is not shown on entry.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        _MainPage.SetActive(true);
        _CloudListPage.SetActive(false);

        _goLastPage = _MainPage;

        _currentPage = PageName.Main;

        UpdateStatus(true);
    }



    /// <summary>
    /// Builds the status label from stored values. When onEnable is true, any stored error is
    /// ignored and the last successful save time is shown instead. A stored date of 0 means no save
    /// has been recorded and shows "N/A". The [ffff00]...[-] markup is NGUI colour tagging for the
    /// yellow heading.
    /// </summary>
    public void UpdateStatus(bool onEnable)
    {
        string sResult = string.Empty;
        _LabelStatus.text = string.Empty;

        long binLastSaveDate = MySettings.Load(SaveKeys.cloudSaveDate, 0L);
        string lastSaveError = MySettings.Load(SaveKeys.cloudSaveError, string.Empty);

        if (binLastSaveDate != 0)
        {
            DateTime date = DateTime.FromBinary(binLastSaveDate);

            // Compares only the local calendar day. A save from earlier today reads "Today " plus
            // the time pattern; older saves show the short date first.
            if (date.Date == DateTime.Now.Date)
            {
                sResult = "Today " + date.ToString(QuameFen.GetTimePattern());
            }
            else
            {
                sResult = date.ToShortDateString() + " " + date.ToString(QuameFen.GetTimePattern());
            }
        }

        // The error only wins when the screen is active and the call comes from a save result, so
        // background save failures update storage without touching a hidden label.
        if (this.gameObject.activeInHierarchy && !onEnable && !string.IsNullOrEmpty(lastSaveError))
        {
            _LabelStatus.text = string.Format("[ffff00]Error:[-]\n{0}", lastSaveError);
        }
        else if (string.IsNullOrEmpty(sResult))
        {
            _LabelStatus.text = string.Format("[ffff00]Last Cloud Save:[-]\n{0}", "N/A");
        }
        else
        {
            _LabelStatus.text = string.Format("[ffff00]Last Cloud Save:[-]\n{0}", sResult);
        }
    }

    /// <summary>
    /// Records the date only on success but always stores the error passed in, so a later call with
    /// an empty error replaces an older message. It then refreshes the label with onEnable false so
    /// a new error can appear.
    /// </summary>
    public void OnCloudSaveResult(bool didSucceed, string error)
    {
        D.LogD("OnCloudSaveResult didSucceed={0} error={1}", didSucceed, error);

        if (didSucceed)
        {
            MySettings.Save(SaveKeys.cloudSaveDate, DateTime.Now.ToBinary());
        }

        MySettings.Save(SaveKeys.cloudSaveError, error);

        UpdateStatus(false);
    }


    public void Click_LoadCloud(GameObject sender)
    {
        // When the player is not signed in, this returns after showing the sign-in prompt; the
        // load is not retried after signing in.
        if (!CloudCheckAvailability())
        {
            return;
        }

        Prime31.PlayGameServices.showSnapshotList(10, "Load Saved Game", false, true);
    }

    /// <summary>
    /// Always true in the editor. On device, when not signed in, it shows a popup and returns false
    /// whichever button is chosen, so the caller's action stops and the player must repeat it after
    /// signing in. Button id 3 is the one acted on, as in every popup in this class.
    /// </summary>
    bool CloudCheckAvailability()
    {
        if (Application.isEditor)
        {
            // Editor Bypass
            return true;
        }

        if (!Prime31.PlayGameServices.isSignedIn())
        {
            string sMsg = "You must be signed into Google Play Game Services for this operation. Would you like to try now?";

            PopupWindow.Instance.Show(
                PopupWindowStyle.Phone,
                "Not Signed In",
                sMsg,
                string.Empty,
                "NAH",
                string.Empty,
                "YES!",
                delegate (int btnID, string btnString)
                {
                    if (btnID == 3)
                    {
                        D.LogD("Trying to authenticate on GPlay");
                        Prime31.PlayGameServices.authenticate();
                    }
                }
            );

            return false;
        }

        return true;
    }

    /// <summary>
    /// Resets the list UI to a loading state before the asynchronous fetch. It destroys every
    /// cloned row but keeps the template, because the next OnCloudGotSaveList needs it for row 0
    /// and as the clone source.
    /// </summary>
    void CloudLoadFileList()
    {
        if (!CloudCheckAvailability())
        {
            return;
        }

        _RestoreScrollView.ResetPosition();

        _RestoreScrollView.gameObject.SetActive(false);
        _LabelRestoreLoading.gameObject.SetActive(true);
        _LabelRestoreLoading.text = "Loading Data from Cloud...";

        foreach (MenuItemCloudSave item in restoreList)
        {
            if (item.gameObject != _RestoreMenuItem)
            {
                Destroy(item.gameObject);
            }
        }

        // Cleared after destruction so the list never holds destroyed rows when the coroutine
        // refills it.
        restoreList.Clear();

        StartCoroutine(JCloud_GetFiles());
    }

    void OnCloudGetListError(string error)
    {
        _LabelRestoreLoading.text = "Error: " + error;
    }


    /// <summary>
    /// Fills the list from the fetched files. With an empty list, the scroll view stays hidden and
    /// only the "No Cloud Data Found." message remains.
    /// </summary>
    void OnCloudGotSaveList(List<BBCloudSaveFile> saveFiles)
    {
        if (saveFiles.Count < 1)
        {
            _LabelRestoreLoading.text = "No Cloud Data Found.";
            return;
        }

        _RestoreScrollView.gameObject.SetActive(true);
        _RestoreScrollView.ResetPosition();
        _LabelRestoreLoading.gameObject.SetActive(false);

        // Newest first. Files whose stored date could not be read carry DateTime.MinValue and sort
        // last.
        saveFiles = saveFiles.OrderByDescending(o => o.dtModified).ToList();
        int i = 0;

        GameObject go;
        MenuItemCloudSave mi;

        foreach (BBCloudSaveFile item in saveFiles)
        {
            if (i == 0)
            {
                go = _RestoreMenuItem;
            }
            else
            {
                go = QuameFen.ProperClone(_RestoreMenuItem, _GridRestore.transform);
            }

            // Zero-padded index: rows 0, 1 and 12 are named "Restore_Item 000", "Restore_Item 001"
            // and "Restore_Item 012".
            go.name = string.Format("Restore_Item {0:d3}", i);

            mi = go.GetComponent<MenuItemCloudSave>();

            mi.LabelDevice.text = string.Format("Device:\n{0}", item.deviceName);

            if (item.dtModified.Date == DateTime.Now.Date)
            {
                mi.LabelName.text = "Today " + item.dtModified.ToString(QuameFen.GetTimePattern());
            }
            else
            {
                mi.LabelName.text = item.dtModified.ToShortDateString() + " " + item.dtModified.ToString(QuameFen.GetTimePattern());
            }

            // Keeps the file record on the row; CloudList_Delete later reads its fileName.
            mi.bbCloudItem = item;

            i++;

            restoreList.Add(mi);
        }

        // Repositions once after all rows exist, then resets scrolling so the list starts at the
        // top.
        _GridRestore.repositionNow = true;
        _RestoreScrollView.ResetPosition();
    }



    /// <summary>
    /// Asks for confirmation, then calls CloudSaveAttempt with bUserInitiated true, which skips the
    /// 10-minute throttle.
    /// </summary>
    public void Click_SaveCloud()
    {
        if (!CloudCheckAvailability())
        {
            return;
        }

        string sMsg = "Your game is automatically saved to the cloud periodically when possible, but you can attempt to create a new save now."
            + "\n\nNote: " + "Depending on your data connection, it can take a little time to be visible on other devices.";

        PopupWindow.Instance.Show(
            PopupWindowStyle.Phone,
            "Cloud Save",
            sMsg,
            "IconSettings-Cloud",
            "NAH",
            string.Empty,
            "SAVE!",
            delegate (int btnID, string btnStr)
            {
                if (btnID == 3)
                {
                    CloudSaveAttempt(true);
                }
            }
        ) ;
    }


    /// <summary>
    /// Automatic calls (both flags false) are throttled. If the last attempt was 6.5 minutes ago,
    /// it logs "Too Soon = 6.50" and returns without changing the label or the stored attempt time.
    /// Outside the editor, nothing here reports a result after saveSnapshot, so the label keeps
    /// "Attempting To Save" until OnCloudSaveResult is called.
    /// </summary>
    public void CloudSaveAttempt(bool bUserInitiated = false, bool bSkipTimer = false)
    {
        D.LogD("CloudSaveAttempt Starting. bUserInitiated={0}", bUserInitiated);

        if (!bUserInitiated && !bSkipTimer)
        {
            // Check Last Attempt Timer
            long binLastAttempt = MySettings.Load(SaveKeys.cloudSaveLastAttempt, 0L);

            if (binLastAttempt != 0)
            {
                DateTime lastAttemptDate = DateTime.FromBinary(binLastAttempt);

                TimeSpan span = DateTime.Now.Subtract(lastAttemptDate);

                if (span.TotalMinutes < 10)
                {
                    D.LogD("CloudSaveAttempt: Too Soon = {0:F2} Mins since last", span.TotalMinutes);
                    return;
                }
            }
        }



        _LabelStatus.text = string.Format("Attempting To Save");

        // Stamped before the sign-in check, so an attempt that fails for not being signed in still
        // starts a new 10-minute window.
        MySettings.Save(SaveKeys.cloudSaveLastAttempt, DateTime.Now.ToBinary());

        if (!Prime31.PlayGameServices.isSignedIn() && !Application.isEditor)
        {
            string sMsg = "Not signed into Google Play Game Services. Click Save for More Info";
            OnCloudSaveResult(false, sMsg);
            return;
        }

        string sFullSaveName = string.Empty;
        byte[] save = MySettings.CloudCreateSave();

        // rgx keeps letters, digits, spaces and hyphens for the readable description. rgxSafe
        // keeps only letters and digits for the file name, so a character name cannot add an extra
        // "__" separator. For example, "Sir Bob-2!" becomes "Sir Bob-2" and "SirBob2".
        Regex rgx = new Regex("[^a-zA-Z0-9 -]");
        Regex rgxSafe = new Regex("[^a-zA-Z0-9]");

        string charNameSafe = rgx.Replace(Avatar.Instance.CharName, string.Empty);
        string charNameSafeFileName = rgxSafe.Replace(Avatar.Instance.CharName, string.Empty);

        string description = string.Format("Device: {0} ({1})", PanelMain.Instance._DeviceModelSafe, charNameSafe);

        // Uses three "__"-separated parts: slot, device and character. JCloud_GetFiles skips any
        // name that does not split into exactly three parts, and it shows the middle part as the
        // device.
        sFullSaveName = string.Format("{0}__{1}__{2}", MySettings.CloudGetSaveSlotName(true), PanelMain.Instance._DeviceModelSafeFileName, charNameSafeFileName);


        Prime31.PlayGameServices.saveSnapshot(
            sFullSaveName,
            true,
            save,
            description,
            GPGSnapshotConflictPolicy.MOST_RECENTLY_MODIFIED
        );

        // In the editor, saveSnapshot does not produce a real save, so the attempt is reported as
        // failed immediately to update the label.
        if (Application.isEditor)
        {
            OnCloudSaveResult(false, "Android Not Functional In Editor");
        }
    }

    /// <summary>
    /// item must be a Prime31.GPGSnapshotMetadata; the cast only runs after the player confirms.
    /// MySettings.CloudRestoreTimerCheck can stop the restore before the warning popup appears.
    /// </summary>
    public void CloudList_Restore(object item)
    {
        if (!CloudCheckAvailability())
        {
            return;
        }

        bool bCheckSuccess = MySettings.CloudRestoreTimerCheck();

        if (!bCheckSuccess) return;

        string sMsg = string.Format("This will OVERWRITE your current game.\n\nNOTE: You can only perform a restore ONCE EVERY {0} HOURS per device.", GameVars.HoursPerCloudRestore);

        PopupWindow.Instance.Show(
            PopupWindowStyle.Phone,
            "Restore Game",
            sMsg,
            "IconSettings-Cloud",
            "NAH",
            string.Empty,
            "RESTORE!",
            delegate (int btnID, string btnString)
            {
                if (btnID == 3)
                {
                    // Set before the snapshot load begins.
                    MySettings.Save(SaveKeys.firstHbCheatCheck, true);

                    _RestoreScrollView.ResetPosition();

                    _RestoreScrollView.gameObject.SetActive(false);
                    _LabelRestoreLoading.gameObject.SetActive(true);
                    _LabelRestoreLoading.text = "Loading Data from Cloud...";

                    Prime31.GPGSnapshotMetadata metadata = (Prime31.GPGSnapshotMetadata)item;

                    // Loads by snapshot name. This method does not handle the load result; the
                    // loading label stays up until other code changes it.
                    Prime31.PlayGameServices.loadSnapshot(metadata.name);
                }
            }
        );
    }

    public void Click_Back(GameObject sender)
    {
        OpenPage(sender, PageName.Main);
    }


    /// <summary>
    /// item must be a MenuItemCloudSave; the cast runs first, even when the availability check then
    /// stops the delete.
    /// </summary>
    public void CloudList_Delete(object item)
    {
        MenuItemCloudSave mi = (MenuItemCloudSave)item;

        D.Log("CloudList_Delete {0}", mi.LabelName.text);

        if (!CloudCheckAvailability())
        {
            return;
        }

        string sMsg = "Are you sure you wish to delete this save game from the cloud?";

        PopupWindow.Instance.Show(
            PopupWindowStyle.Phone,
            "Delete Game",
            sMsg,
            "IconSettings-Cloud",
            "NAH",
            string.Empty,
            "DELETE!",
            delegate (int btnID, string btnString)
            {
                if (btnID == 3)
                {
                    _RestoreScrollView.ResetPosition();

                    _RestoreScrollView.gameObject.SetActive(false);
                    _LabelRestoreLoading.gameObject.SetActive(true);
                    _LabelRestoreLoading.text = "Deleting Data from Cloud...";

                    // When the coroutine passes a null error, the delete succeeded and the list is
                    // rebuilt from the cloud. Otherwise the error replaces the loading text and
                    // the list stays hidden.
                    this.StartCoroutine(JCloud_DeleteFile(
                        mi.bbCloudItem.fileName,
                        delegate(string error)
                        {
                            if (error != null)
                            {
                                _LabelRestoreLoading.text = string.Format("Error: {0}", error);
                            }
                            else
                            {
                                PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, string.Empty, "Save Game Deleted!");
                                CloudLoadFileList();
                            }
                        }
                    ));
                }
            }
        );
    }



    /// <summary>
    /// Returns true only when the screen is active on its sub-page and has just switched back to
    /// the main page; false lets the caller handle Back.
    /// </summary>
    public static bool OnDeviceBackButtonPressed()
    {
		if (Instance == null)
		{
			return false;
		}

        if (!Instance.gameObject.activeSelf)
        {
            return false;
        }

        if (Instance._currentPage != PageName.Main)
        {
            // Still show main page, growing from a new empty GameObject at the world origin that
            // is destroyed once the page has read its position.
            GameObject goOrigin = new GameObject();
            Instance.OpenPage(goOrigin, PageName.Main);
            GameObject.Destroy(goOrigin);
            return true;
        }

        return false;
    }



    /// <summary>
    /// Waits half a second, then lists "save/" and polls each frame until the operation finishes. A
    /// DocumentNotFound error is treated as an empty list, not a failure.
    /// </summary>
    IEnumerator JCloud_GetFiles()
    {
        D.LogD("iCloud document storage avail: {0}", JCloudDocument.PollCloudDocumentAvailability());

        yield return new WaitForSeconds(0.5f);

        var operation = JCloudDocument.DirectoryGetFiles("save/");

        while (!operation.finished)
        {
            yield return null;
        }

        List<BBCloudSaveFile> saveFiles = new List<BBCloudSaveFile>();

        if (!operation.success)
        {
            if (operation.error != null &&
                operation.error == JCloudDocumentError.DocumentNotFound)
            {
                OnCloudGotSaveList(saveFiles);

                // No files
                yield break;
            }

            D.LogW("JCloud_GetFiles DirectoryGetFiles OpError: {0}", operation.error);

            if (operation.error != null)

            {
                OnCloudGetListError(operation.error.ToString());
            }
            else
            {
                OnCloudGetListError("Failed to load list from cloud.");
            }
            
            yield break;
        }

        // The result must be a string array; anything else is reported as invalid data.
        string[] files = operation.result as string[];

        if (files == null)
        {
            D.LogW("JCloud_GetFiles DirectoryGetFiles string[] Cast Error");
            OnCloudGetListError("Invalid cloud data received.");
            yield break;
        }

        // Load File Date for each Data File
        foreach (string file in files)
        {
            // Normalises placeholder names by removing one leading "." and any ".icloud". For
            // example, ".Slot1__Phone__Bob.dat.icloud" becomes "Slot1__Phone__Bob.dat".
            string _pFile = file;

            if (_pFile.StartsWith("."))
            {
                _pFile = _pFile.Remove(0, 1);
            }

            if (_pFile.EndsWith(".icloud"))
            {
                _pFile = _pFile.Replace(".icloud", string.Empty);
            }

            string[] fileParts = _pFile.Split(new string[] { "__" }, StringSplitOptions.None);

            if (fileParts.Length != 3)
            {
                D.LogW("JCloud_GetFiles Skipping Non Save File1 {0}", _pFile);
                continue;
            }

            // Only names whose first segment starts with MySettings._CloudSavePrefix count as
            // saves.
            if (!fileParts[0].StartsWith(MySettings._CloudSavePrefix))
            {
                D.LogW("JCloud_GetFiles Skipping Non Save File2 {0}", _pFile);
                continue;
            }

            // Builds the same key JCloud_SaveFile writes: the name without ".dat", passed through
            // Truncate(60).
            string sKeyFile = _pFile.Replace(".dat", string.Empty).Truncate(60);

            D.LogD("JCloud - Getting Date for File: {0}", sKeyFile);

            // A missing key defaults to "0", and an unparseable value also falls back to 0. Both
            // become DateTime.MinValue.
            string sDateBinary = JCloudData.GetString(sKeyFile, "0");

            long lDate = 0;
            DateTime dtModified;

            if (long.TryParse(sDateBinary, out lDate))
            {
                dtModified = DateTime.FromBinary(lDate);
            }
            else
            {
                dtModified = DateTime.FromBinary(0);
            }

            BBCloudSaveFile newFile = new BBCloudSaveFile();
            // Keeps ".dat" in fileName, so JCloud_DeleteFile's "save/{0}" addresses the real file.
            newFile.fileName = _pFile;
            newFile.dtModified = dtModified;
            newFile.deviceName = fileParts[1];

            saveFiles.Add(newFile);
        }

        OnCloudGotSaveList(saveFiles);
    }
    /// <summary>
    /// One listed cloud file: its name as stored under "save/", the timestamp read from JCloudData,
    /// and the device segment of its name.
    /// </summary>
    public class BBCloudSaveFile
    {
        public string fileName;
        public DateTime dtModified;
        public string deviceName;
    }

    /// <summary>
    /// Reads "save/{sName}" after a half-second delay. It reports failures through aDone with a
    /// message: an operation error, or null or zero-length bytes. Valid bytes are passed unchanged
    /// to MySettings.OnCloudDataLoaded together with aDone.
    /// </summary>
    IEnumerator JCloud_LoadFile(string sName, Action<string> aDone)
    {
        yield return new WaitForSeconds(0.5f);

        D.LogD("iCloud document storage avail: {0}", JCloudDocument.PollCloudDocumentAvailability());

        string sFile = string.Format("save/{0}", sName);

        D.LogD("JCloud Loading Save File {0}", sFile);

        var operation = JCloudDocument.FileReadAllBytes(sFile);

        while (!operation.finished)
        {
            yield return null;
        }

        if (operation.error.HasValue)
        {
            aDone(string.Format("Loading Data: {0}", operation.error.Value));
            D.LogD("JCloud Load FileReadAllBytes Error: {0}", operation.error.Value);
            yield break;
        }

        byte[] gameBytes = operation.result as byte[];

        if (gameBytes == null || gameBytes.Length == 0)
        {
            aDone("Invalid or corrupt data");
            D.LogD("JCloud Got Empty Data");
            yield break;
        }

        // Decoded only to log the length, which is a character count, not a byte count.
        string sData = Encoding.UTF8.GetString(gameBytes);

        D.LogD("JCloud Loaded Data: {0}", sData.Length);

        MySettings.OnCloudDataLoaded(gameBytes, aDone);
    }

    /// <summary>
    /// Deletes "save/{sName}", where sName includes its extension. aDone gets the error text on
    /// failure and null on success; callers test for null.
    /// </summary>
    IEnumerator JCloud_DeleteFile(string sName, Action<string> aDone)
    {
        yield return new WaitForSeconds(0.5f);

        D.LogD("iCloud document storage avail: {0}", JCloudDocument.PollCloudDocumentAvailability());

        string sFile = string.Format("save/{0}", sName);

        D.LogD("JCloud Deleting Save File {0}", sFile);

        var operation = JCloudDocument.FileDelete(sFile);

        while (!operation.finished)
        {
            yield return null;
        }

        if (operation.error.HasValue)
        {
            aDone(string.Format("{0}", operation.error.Value));
            D.LogD("JCloud FileDelete Error: {0}", operation.error.Value);
            yield break;
        }

        aDone(null);
    }

    /// <summary>
    /// sName has no extension; ".dat" is appended here. This ensures the "save" folder exists,
    /// creating it if needed, writes the bytes, and then records the write time.
    /// </summary>
    IEnumerator JCloud_SaveFile(byte[] data, string sName, Action<string> aDone)
    {
        D.LogD("iCloud document storage avail: {0}", JCloudDocument.PollCloudDocumentAvailability());

        string sFile = string.Format("save/{0}.dat", sName);

        var operation = JCloudDocument.DirectoryExists("save");

        while (!operation.finished)
        {
            yield return null;
        }

        if (operation.error.HasValue)
        {
            aDone(string.Format("Could not check if directory exists: {0}", operation.error.Value));
            D.LogD("JCloud Save DirectoryExists Error: {0}", operation.error.Value);
            yield break;
        }

        // Reached only when the existence check had no error, so the result is expected to be a
        // bool.
        if (!((bool)operation.result))
        {
            operation = JCloudDocument.DirectoryCreate("save");

            while (!operation.finished)
            {
                yield return null;
            }

            if (operation.error.HasValue)
            {
                D.LogD("JCloud Save DirectoryCreate Error: {0}", operation.error.Value);
                aDone(string.Format("Error Creating Save Folder: {0}", operation.error.Value));
                yield break;
            }
        }

        operation = JCloudDocument.FileWriteAllBytes(sFile, data);

        while (!operation.finished)
        {
            yield return null;
        }

        if (operation.error.HasValue)
        {
            D.LogD("JCloud Save FileWriteAllBytes Error: {0}", operation.error.Value);
            aDone(string.Format("Error Writing File: {0}", operation.error.Value));
            yield break;
        }

        D.LogD("JCloud Saved Success: {0}", operation.result);

        // Save File Date
        D.LogD("JCloud - Saving Date for File: {0}", sName.Truncate(60));

        // Stores the write time keyed by the truncated name, which is the key JCloud_GetFiles
        // rebuilds from the file name. Save persists the key store before success is reported.
        JCloudData.SetString(sName.Truncate(60), DateTime.Now.ToBinary().ToString());
        JCloudData.Save();

        aDone(null);
    }



    void OnPageDoneAnimating()
    {
        if (_currentPage == PageName.CloudList)
        {
            
        }
    }

    /// <summary>
    /// Kills any running page tween by id first, so a new switch cannot be overridden by an
    /// unfinished one. The next page starts at the sender's world position at zero scale, then
    /// tweens to local origin and full scale over 0.5 seconds.
    /// </summary>
    void OpenPage(GameObject sender, PageName page)
    {
        _currentPage = page;

        // Open this page
        HOTween.Kill("_SpinPageAnimation");

        GameObject goNextPage = null;

        switch (page)
        {
            case PageName.Main:
                goNextPage = _MainPage;
                break;

            case PageName.CloudList:
                goNextPage = _CloudListPage;
                break;
        }

        // Opening the page that is already showing deactivates and reactivates it, which replays
        // the animation.
        _goLastPage.SetActive(false);
        _goLastPage = goNextPage;


        goNextPage.SetActive(true);
        // Placing the page at the sender makes it grow out of the pressed control;
        // OnDeviceBackButtonPressed passes an object at the world origin instead.
        goNextPage.transform.position = sender.transform.position;
        goNextPage.transform.localScale = new Vector3(0f, 0f, 0f);

        HOTween.To(goNextPage.transform, 0.5f, new TweenParms()
            .Prop("localPosition", new Vector3(0f, 0f, 0f))
            .Prop("localScale", new Vector3(1f, 1f, 1f))
            .Ease(EaseType.EaseOutQuint)
            .Id("_SpinPageAnimation")
            .OnComplete(delegate
                {
                    OnPageDoneAnimating();
                }
            )
        );
    }
}
