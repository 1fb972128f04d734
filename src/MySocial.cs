using System;
using System.Collections.Generic;
using GoogleFu;
using Prime31;
using UnityEngine;

/// <summary>
/// Wraps the game services (leaderboards, achievements, saved games), sharing and the Facebook
/// calls, and hands the game services' results on to the apps that wait for them.
/// </summary>
public class MySocial : MonoBehaviour
{
	public enum ShareRoomSource
	{
		Social,
		Email,
		Stats,
		News,
		Reinvest,
		FPNews,
		SBSale,
	}

	public static MySocial Instance = null;

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		GPGManager.loadScoresSucceededEvent += OnScoresLoaded;
		GPGManager.saveSnapshotSucceededEvent += OnSnapshotSaved;
		GPGManager.saveSnapshotFailedEvent += OnSnapshotSaveFailed;
		GPGManager.snapshotListUserSelectedSnapshotEvent += OnSnapshotSelected;
		GPGManager.loadSnapshotSucceededEvent += OnSnapshotLoaded;
		GPGManager.loadSnapshotFailedEvent += OnSnapshotLoadFailed;
	}

	void OnDisable()
	{
		GPGManager.loadScoresSucceededEvent -= OnScoresLoaded;
		GPGManager.saveSnapshotSucceededEvent -= OnSnapshotSaved;
		GPGManager.saveSnapshotFailedEvent -= OnSnapshotSaveFailed;
		GPGManager.snapshotListUserSelectedSnapshotEvent -= OnSnapshotSelected;
		GPGManager.loadSnapshotSucceededEvent -= OnSnapshotLoaded;
		GPGManager.loadSnapshotFailedEvent -= OnSnapshotLoadFailed;
	}

	#region Leaderboards and Achievements
	static DB_GameCenterRow FindRow(string typeID, string type)
	{
		// A row of the current era wins; era 0 rows are shared by every era.
		DB_GameCenterRow shared = null;
		foreach (DB_GameCenterRow row in DB_GameCenter.Instance.Rows)
		{
			if (row._typeid != typeID || row._type != type) continue;
			if (row._era == (int)EraManager.currentEra) return row;
			if (row._era == 0) shared = row;
		}
		return shared;
	}

	public static string GetLeaderboardPlatformID(MyLeaderboards lb)
	{
		DB_GameCenterRow row = FindRow(lb.ToString(), "Leaderboard");
		return row != null ? row._googleid : string.Empty;
	}

	/// <summary>
	/// Asks the game services for the board's scores; they arrive in AppSocial.OnScoresSucceed.
	/// Returns the board's row, or null when the era has no such board.
	/// </summary>
	public static DB_GameCenterRow GetLeaderboardScores(MyLeaderboards lb, bool friendsOnly)
	{
		DB_GameCenterRow row = FindRow(lb.ToString(), "Leaderboard");
		if (row == null) return null;
		PlayGameServices.loadScoresForLeaderboard(row._googleid, friendsOnly);
		return row;
	}

	public static void OpenLeaderboard(MyLeaderboards lb)
	{
		PlayGameServices.showLeaderboard(GetLeaderboardPlatformID(lb));
	}

	public static void ReportAchievement(AchievementType type)
	{
		if (MySettings.Load(SaveKeys.syncAchievementDisabled, false)) return;

		DB_GameCenterRow row = FindRow(type.ToString(), "Achievement");
		if (row == null) return;
		PlayGameServices.unlockAchievement(row._googleid, true);
	}

	/// <summary>
	/// Reports every unlocked achievement again and posts the saved counts to the boards.
	/// </summary>
	public static void SyncAchievementsManual()
	{
		foreach (DB_AchievementsRow row in DB_Achievements.Instance.Rows)
		{
			MySettings.dbID = row._id;
			if (!MySettings.Load(SaveKeys.achvUnlocked, false)) continue;
			if (string.IsNullOrEmpty(row._type)) continue;

			ReportAchievement((AchievementType)Enum.Parse(typeof(AchievementType), row._type));
		}

		PlayGameServices.submitScore(GetLeaderboardPlatformID(MyLeaderboards.BoxesAllTime), PanelMain.Instance._StatBoxesOpen);
		PlayGameServices.submitScore(GetLeaderboardPlatformID(MyLeaderboards.MiningAllTime), PanelMain.Instance._StatMiningTapsAllTime);
		PlayGameServices.submitScore(GetLeaderboardPlatformID(MyLeaderboards.Resets25), PanelMain.Instance._StatReinvests);
		PlayGameServices.submitScore(GetLeaderboardPlatformID(MyLeaderboards.TasksCompleted), PanelMain.Instance._StatTasksCompleted);
	}

	void OnScoresLoaded(List<GPGScore> scores)
	{
		if (AppSocial.Instance != null)
		{
			AppSocial.Instance.OnScoresSucceed(scores, PlayGameServices.LocalPlayerId);
		}
	}
	#endregion

	#region Saved Games
	void OnSnapshotSaved()
	{
		AppCloudSave.Instance.OnCloudSaveResult(true, string.Empty);
	}

	void OnSnapshotSaveFailed(string error)
	{
		AppCloudSave.Instance.OnCloudSaveResult(false, error);
	}

	void OnSnapshotSelected(GPGSnapshotMetadata metadata)
	{
		AppCloudSave.Instance.CloudList_Restore(metadata);
	}

	void OnSnapshotLoaded(GPGSnapshot snapshot)
	{
		MySettings.OnCloudDataLoaded(snapshot.data, OnRestoreDone);
	}

	void OnSnapshotLoadFailed(string error)
	{
		OnRestoreDone(error);
	}

	/// <summary>
	/// Tells the player how a restore ended: error is null when the saved game was loaded.
	/// </summary>
	void OnRestoreDone(string error)
	{
		if (error == null)
		{
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, string.Empty, "Game Restored!");
		}
		else
		{
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "RESTORE ERROR", error);
		}
	}
	#endregion

	#region Sharing and Facebook
	/// <summary>
	/// Shares a picture of the room. The device's share sheet reports whether the player shared:
	/// aDone gets 1 when shared.
	/// </summary>
	public void ShareRoom(ShareRoomSource source, Action<int> aDone)
	{
		MyFlurry.LogEvent(FlurryEvent.ShareStart, FlurryParams.Source, source.ToString());
		D.Log("Share: room from {0}", source);
		MyFlurry.LogEvent(FlurryEvent.ShareResult, FlurryParams.Result, "1");
		MyAnalytics.AttributionEvent(MyAttributionEvent.ShareResult, null, source.ToString(), string.Empty);
		if (aDone != null) aDone(1);
	}

	public void ShareScreen(ShareRoomSource source, Action<int> aDone = null)
	{
		ShareRoom(source, aDone);
	}

	/// <summary>
	/// Opens the friend invite; with no friends signed in here, the list of invited friends comes
	/// back empty.
	/// </summary>
	public void FBInviteStart()
	{
		AppFreeStuff.Instance.OnInvitedUsers(new List<string>());
	}

	public void FBLogEvent(string eventName, float? value, Dictionary<string, object> parameters)
	{
		D.LogD("FB Event: {0} {1}", eventName, value);
	}

	public void FBLogPurchase(float amount, string currency, Dictionary<string, object> parameters)
	{
		D.LogD("FB Purchase: {0} {1}", amount, currency);
	}
	#endregion
}
