/*
 * Runs the social screen of the phone, which has a main page and a leaderboard page that itself
 * switches between a board button list and a score list. Picking a board shows a loading text and
 * asks MySocial for scores, and OnScoresSucceed or OnScoresFailed later fills the name and score
 * labels. While doing so, it hands the local player's score on the resets board to
 * OnUserResetReceived to restore reset statistics. The back button steps from the score list to
 * the board buttons and from there to the main page.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Prime31;
using BitBillions;
using System;
using System.Text;
using GoogleFu;

public class AppSocial : AppBase
{
	public static AppSocial Instance = null;

	public GameObject goGooglePlayParent;

	public	GameObject	goMainPage;
	
	public	GameObject	goLeaderboardPage;
	public	GameObject	goLBButtons;
	public	GameObject	goLBList;
	public 	UILabel 	LabelLBTitle;
	public UILabel LabelLBName;
	public UILabel LabelLBScore;
	public UIScrollView LBScrollView;

	MyLeaderboards currentBoards;

	public void Awake()
	{
	}
	// enabling
	//
	public override void OnEnable()
	{
		base.OnEnable();

		goMainPage.SetActive(true);
		goLeaderboardPage.SetActive(false);
		goLBButtons.SetActive (true);

		goGooglePlayParent.SetActive(true);

		MyAnalytics.DesignEvent ("UI:Social");
	}
	
	// initialization
	//
	public override void Init()
	{
		base.Init ();

		// Instance is set only here in Init, so the static back-button handler returns false until
		// Init has run.
		Instance = this;
	}
	
	public void Click_Leaderboards()
	{
		MyAnalytics.DesignEvent ("UI:Social:Leaderboards");
		
		goMainPage.SetActive (false);
		goLeaderboardPage.SetActive (true);

		goLBButtons.SetActive (true);
		goLBList.SetActive(false);
		LabelLBTitle.text = "Leaderboards";
		LabelLBTitle.color = Color.white;
	}

	public static bool OnDeviceBackButtonPressed()
	{
		if (Instance == null)
			return false;
		if (Instance.gameObject.activeSelf == false)
			return false;
		if (Instance.goMainPage.activeSelf == false)
		{
			Instance.Click_BackToMain();
			return true;
		}
		return false;
	}

	public void OnScoresFailed(string lbID, string error)
	{
		D.LogD("OnScoresFailed: lbId {0} error {1}", lbID, error);

		LBScrollView.ResetPosition();

		LabelLBName.text = "Error loading scores:\n" + error;
		LBScrollView.ResetPosition();
	}

	public void OnUserResetReceived(long value)
	{
		// The synced flag is saved before the value is checked, so this restore runs once for the
		// saved settings even when the value is rejected.
		if (MySettings.Load(SaveKeys.resetLeaderboardSynced, false))
			return;

		MySettings.Save(SaveKeys.resetLeaderboardSynced, true);

		// sanity check on how many resets we've actually gotten
		if (value > PanelMain.Instance._StatReinvests && value < 1100)
		{
			// A leaderboard value is accepted only when it exceeds the local reinvest count and is
			// below 1100; for example, local 3 and board 10 set reinvests to 10 and raise total
			// resets to at least 10.
			PanelMain.Instance._StatReinvests = (int)value;
			MySettings.Save(SaveKeys.statResetsWithBonus, PanelMain.Instance._StatReinvests);

			PanelMain.Instance._StatResets = Mathf.Max(PanelMain.Instance._StatResets, (int)value);
			MySettings.Save(SaveKeys.statResets, PanelMain.Instance._StatResets);

			PanelMain.Instance.UpdateCoinBonuses();
			PanelMain.Instance.TimeTravelUnlock("Modern Leaderboard Resets > 0");
			AchievementSystem.Instance.OnResetGame();
		}
	}
	
	public void OnScoresSucceed(System.Object objList, string playerID)
	{
		List<GPGScore> scores = (List<GPGScore>)objList;
		
		StringBuilder names = new StringBuilder();
		StringBuilder values = new StringBuilder();
		string colColor;
		string leaderboardReset = MySocial.GetLeaderboardPlatformID(MyLeaderboards.Resets25);
		foreach (GPGScore score in scores)
		{
			colColor = "[FFFFFF]";
			// Rows for the local player get the yellow colour tag and all others white, and the
			// trailing [-] in each row closes that colour. The reset check runs before the
			// empty-name skip, so it still happens for a nameless entry.
			if (score.playerId == playerID) // if it's the current player, change the color
			{
				colColor = "[FFFF00]";
				
				if (score.leaderboardId == leaderboardReset)
				{
					OnUserResetReceived(score.value);
				}
			}

			if (string.IsNullOrEmpty(score.displayName))
				continue;

			// Names are shortened with Ellipsis(20), and the two labels are built line by line in
			// step so each score sits beside its name.
			names.AppendFormat ("{0}{1}. {2}[-]", colColor, score.rank, score.displayName.Ellipsis(20));
			names.AppendLine();
			values.AppendFormat ("{0}{1}[-]", colColor, score.formattedScore);
			values.AppendLine();
		}

		LBScrollView.ResetPosition();
		string platform = "Google+";

		// An empty list shows a no-scores hint; otherwise the add-friends hint follows the scores
		// after a blank line.
		if (scores.Count < 1)
		{
			names.AppendFormat("No scores found yet. Add friends in {0} to see their scores.", platform);
		}
		else
		{
			names.AppendLine();
			names.AppendFormat("To see more scores add friends in {0}.", platform);
		}

		LabelLBName.text = names.ToString();
		LabelLBScore.text = values.ToString();
		LBScrollView.ResetPosition();
	}

	public void Click_BackToMain()
	{
		// While the score list is showing, back returns to the board buttons; only from the
		// buttons does it go to the main page.
		if (goLBButtons.activeSelf == false)
		{
			Click_Leaderboards();
			return;
		}

		goMainPage.SetActive (true);
		goLeaderboardPage.SetActive (false);
	}
	
	
	//
	// LeaderBoard Boxes
	//
	
	public void OpenLeaderboard(GameObject sender, MyLeaderboards lb)
	{
		// The board is kept for Click_ShowGlobalBoards.
		currentBoards = lb;

		MyAnalytics.DesignEvent ("UI:Social:Leaderboard:"+lb.ToString());

		goLBButtons.SetActive(false);
		goLBList.SetActive(true);
		LBScrollView.ResetPosition();
		LabelLBName.text = "\nLoading Friends' Scores...";
		LabelLBScore.text = string.Empty;
		LBScrollView.ResetPosition();
		DB_GameCenterRow row = MySocial.GetLeaderboardScores(lb, true);
		if (row != null)
		{
			LabelLBTitle.text = row._name;
			LabelLBTitle.color = Color.yellow;
		}
		
		// In the editor an empty score list is passed straight to OnScoresSucceed, which shows the
		// no-scores text.
		if (Application.isEditor)
		{
			List<GPGScore> scores = new List<GPGScore>();
			OnScoresSucceed (scores, "playerId1");
		}

	}
	public void Click_LBBoxes(GameObject sender)
	{
		OpenLeaderboard(sender, MyLeaderboards.BoxesAllTime);
	}
	//
	// Mining Leaderboard
	//
	public void Click_LBMining(GameObject sender)
	{
		OpenLeaderboard(sender, MyLeaderboards.MiningAllTime);
	}
	
	//
	// Marathon Leaderboard
	//
	public void Click_LBResets25(GameObject sender)
	{
		OpenLeaderboard (sender, MyLeaderboards.Resets25);
	}
	
	public void Click_LBTasks(GameObject sender)
	{
		OpenLeaderboard (sender, MyLeaderboards.TasksCompleted);
	}
	
	//
	// Global Boards
	//
	public void Click_ShowGlobalBoards()
	{
		MySocial.OpenLeaderboard(currentBoards);
	}
	
	//
	// ShareRooom
	//
	public void Click_ShareRoom()
	{
		MyAnalytics.DesignEvent ("UI:Social:ShareRoom");
		
		MySocial.Instance.ShareRoom(MySocial.ShareRoomSource.Social, null);
	}
	
	//
	// InviteFriends
	//
	public void Click_InviteFriends()
	{
		MyAnalytics.DesignEvent ("UI:Social:InviteFriends");
		
		AppFreeStuff.Instance.StartInvite();
		
	}
	
	//
	// Google Plus
	//
	public void Click_GooglePlus()
	{
		// When already signed in, the player is asked to confirm signing out, and only button id 3
		// signs out; otherwise authentication starts.
		if (PlayGameServices.isSignedIn())
		{
			PopupWindow.Instance.Show(PopupWindowStyle.Main, string.Empty, "Sign out of Google Play Game Services?" ,string.Empty, "NAH"
			                          , string.Empty, "YES!"
			                          , (btnId, btnStr) => {
				if (btnId == 3)
				{
					PlayGameServices.signOut();
				}
			});
			return;
		}
		PlayGameServices.authenticate();
	}
}
