/*
 * Plays the phone's apps through a Session: each test starts from a player past the tutorial, taps
 * named objects by command and checks game state and screen text afterwards. Commands run in
 * order, and each "wait" lets the game play on for that many seconds, so a tap's effect is only
 * checked after the wait that follows it. The cloud test opens a second Session on the first one's
 * folder, which boots the same save again as a restart would.
 */
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
	public class PhoneAppTests
	{
		[Fact]
		public void SkippedTaskIsReplacedByANewOne ()
		{
			using (var s = Session.Player ()) {
				// The main screen's task label opens the app; its skip button shows after a first reinvest.
				s.Run ("tap _LabelTaskStatus", "wait 2");
				Assert.True (AppTasks.Instance.gameObject.activeInHierarchy);
				// Before any reinvest the skip button is inactive, so the command's output names
				// it instead of tapping it.
				Assert.Equal ("no active object: _SkipButton\n", s.Run ("tap _SkipButton"));
				// The count is set directly rather than by playing through a reinvest, and the app
				// is reopened before the skip is tried.
				PanelMain.Instance._StatReinvests = 1;
				s.Run ("tap SmartPhone Click_Home", "wait 2");
				s.OpenApp ("Tasks");
				// Button3 confirms the skip; the saved skip count going from its default 0 to 1
				// shows one skip was recorded.
				s.Run ("tap _SkipButton", "wait 1", "tap Button3", "wait 3");
				Assert.Equal (1, MySettings.Load (SaveKeys.taskSkipCount, 0));
			}
		}

		[Fact]
		public void StatsShowThePlayersCounts ()
		{
			using (var s = Session.Player ()) {
				// Three taps on the coin collider give the stats screen counts to show; the check
				// is only that the Mining Taps row is present.
				for (int i = 0; i < 3; i++)
					s.Run ("tap CoinSpawnCollider");
				s.Run ("wait 2");
				s.OpenApp ("MoreStats");
				Assert.Contains ("Mining Taps", s.Screen);
			}
		}

		[Fact]
		public void SettingsToggleMusicAndSoundAndShowCredits ()
		{
			using (var s = Session.Player ()) {
				s.OpenApp ("MoreSettings");
				// Each toggle flips one setting, so after one tap each, both sound and music are
				// off.
				s.Run ("tap _ToggleSound", "wait 1", "tap _ToggleMusic", "wait 1");
				Assert.False (SoundManager.isSoundEnabled);
				// Turning sound off also mutes the audio mixer and is saved under the SoundMuted
				// key.
				Assert.True (DarkTonic.MasterAudio.MasterAudio.MixerMuted);
				Assert.False (SoundManager.isMusicEnabled);
				Assert.True (MySettings.Load (SaveKeys.SoundMuted, false));
				// A second tap on the sound toggle turns sound back on; music is left off.
				s.Run ("tap _ToggleSound", "wait 1");
				Assert.True (SoundManager.isSoundEnabled);
				s.Run ("tap App20_MoreSettings Click_Credits", "wait 1");
				Assert.True (AppSettings.Instance._CreditsPage.activeSelf);
			}
		}

		[Fact]
		public void SettingsResetStartsTheEraOver ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 500;
				// Buying one investment gives the reset something to clear: its quantity must
				// return to 0.
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				s.OpenApp ("MoreSettings");
				s.Run ("tap App20_MoreSettings Click_ResetGame", "wait 1");
				Assert.Contains ("RESET WARNING", s.Screen);
				// The warning is answered with Button2 and the next popup with Button3; only then
				// is the state checked.
				s.Run ("tap Button2", "wait 1", "tap Button3", "wait 2");
				Assert.Equal (BigInteger.Zero, PanelMain.Instance._currentBTC);
				Assert.Equal (0, GameDB.Instance._dbInvestments [0].qty);
				// A reset counts in its own statistic and clears the reinvest count.
				Assert.Equal (1, PanelMain.Instance._StatResets);
				Assert.Equal (0, PanelMain.Instance._StatReinvests);
				Assert.Contains ("TIME ERA RESET", s.Screen);
			}
		}

		[Fact]
		public void CloudSaveIsRestoredOverLaterProgressOnceADayAndTheSignInIsKept ()
		{
			string folder;
			using (var s = Session.Player ()) {
				folder = s.Folder;
				// The balance is set and saved so the cloud save holds 777.
				PanelMain.Instance._currentBTC = 777;
				PanelMain.Instance.SettingsBalanceSave ();
				s.OpenApp ("CloudSave");
				s.Run ("tap App17_CloudSave Click_SaveCloud", "wait 1", "tap Button3", "wait 2");
				// The first save round leaves the player signed in to the game service; the save
				// date is checked only after the second round.
				Assert.True (Prime31.PlayGameServices.isSignedIn ());
				s.Run ("tap App17_CloudSave Click_SaveCloud", "wait 1", "tap Button3", "wait 2");
				Assert.NotEqual (0L, MySettings.Load (SaveKeys.cloudSaveDate, 0L));
				// Lowering the saved balance to 5 makes the restore visible: it must bring back
				// 777.
				PanelMain.Instance._currentBTC = 5;
				PanelMain.Instance.SettingsBalanceSave ();
				s.Run ("tap App17_CloudSave Click_LoadCloud", "wait 1", "tap Button3", "wait 3");
				Assert.Contains ("Game Restored!", s.Screen);
				Assert.Equal (new BigInteger (777), PanelMain.Instance._currentBTC);
			}
			// After a restart the player is still signed in, and a second restore the same day is refused.
			using (var again = new Session (folder)) {
				// Twelve seconds lets the restarted game finish booting, the same wait a first
				// start uses; popups from the start are then closed so the phone can be opened.
				again.Run ("wait 12");
				Assert.True (Prime31.PlayGameServices.isSignedIn ());
				PopupWindow.Instance.CloseAll ();
				PanelMain.Instance._currentBTC = 5;
				again.OpenApp ("CloudSave");
				again.Run ("tap App17_CloudSave Click_LoadCloud", "wait 1", "tap Button3", "wait 3");
				Assert.Contains ("It's too soon since your last restore.", again.Screen);
				// The refused restore leaves the balance at 5.
				Assert.Equal (new BigInteger (5), PanelMain.Instance._currentBTC);
			}
		}

		[Fact]
		public void SocialShowsLeaderboardScoresAndSharesTheRoom ()
		{
			using (var s = Session.Player ()) {
				// Signing in first lets the achievement sync carry the count of 12 opened boxes to
				// the leaderboard.
				Prime31.PlayGameServices.authenticate ();
				PanelMain.Instance._StatBoxesOpen = 12;
				MySocial.SyncAchievementsManual ();
				s.OpenApp ("Social");
				s.Run ("tap App18_Social Click_Leaderboards", "wait 1", "tap App18_Social Click_LBBoxes", "wait 1");
				// The score is shown inside colour markup, so the text is matched with it.
				Assert.Contains ("LabelLBScore: [FFFF00]12", s.Screen);
				s.Run ("tap App18_Social Click_ShareRoom", "wait 1");
				// Sharing is checked through the log, which the session collects from the console.
				Assert.Contains ("Share: room from Social", s.Log);
			}
		}

		[Fact]
		public void HelpPagesTurnAndMoreShowsDebugOnlyWhenEnabled ()
		{
			using (var s = Session.Player ()) {
				s.OpenApp ("MoreHelp");
				// The help page is told apart by its content label's text, so turning the page
				// must change that text.
				string first = AppHelpTitle ();
				s.Run ("tap App22_MoreHelp Click_Next", "wait 1");
				Assert.NotEqual (first, AppHelpTitle ());
				s.Run ("tap SmartPhone Click_Home", "wait 1", "tap SmartPhone Click_OpenApp_More", "wait 1");
				AppMore more = UnityEngine.Object.FindObjectOfType<AppMore> ();
				// The same More app object is checked on both openings; the debug flag is set
				// while the phone is at home and shows once More is opened again.
				Assert.False (more.goDebugApp.activeSelf);
				s.Run ("tap SmartPhone Click_Home", "wait 1");
				InitScripts.GameVars.Instance.DebugMenu = true;
				s.Run ("tap SmartPhone Click_OpenApp_More", "wait 1");
				Assert.True (more.goDebugApp.activeSelf);
			}
		}

		/// <summary>
		/// Reads the content text of the first help app found in the scene.
		/// </summary>
		static string AppHelpTitle ()
		{
			return UnityEngine.Object.FindObjectOfType<AppHelp> ()._LabelContent.text;
		}

		[Fact]
		public void DebugMenuMovesToTheNextDayAndItsCodeShowsTheFpsCounter ()
		{
			using (var s = Session.Player ()) {
				// With the debug menu off, the debug app's button is no touch target, so the
				// command refuses it.
				Assert.Equal ("not a touch: Click_OpenApp_MoreDebug on SmartPhone\n", s.Run ("tap SmartPhone Click_OpenApp_MoreDebug"));
				InitScripts.GameVars.Instance.DebugMenu = true;
				s.OpenApp ("MoreDebug");
				// Before the unlock code, the extra debug buttons are inactive.
				Assert.Equal ("no active object: Click_Jump246\n", s.Run ("tap Click_Jump246"));
				s.Run ("tap Click_NextDay", "wait 2");
				Assert.Contains ("Next Day!", s.Screen);
				// The unlock code typed into its input shows every debug button; one shows the FPS counter.
				Assert.DoesNotContain ("FPSCounter_NGUI", s.Screen);
				// The code is typed with set_value before the FPS toggle is tapped; the counter
				// then reads 60.0.
				s.Run ("tap Input_Code set_value 903583", "wait 1", "tap Click_ToggleFPS", "wait 1");
				Assert.True (AppDebug.isFullUnlocked);
				Assert.Contains ("FPSCounter_NGUI: 60.0", s.Screen);
			}
		}
	}
}
