/*
 * Plays the very first start and the tutorial from a new save folder. The first test reopens the
 * same folder to check that the mined coins load and the welcome is not shown again; the second
 * follows the tutorial's tasks by tapping what each one points at and collecting each reward.
 */
using System;
using System.Numerics;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstStartWelcomesAndTapsMineCoinsThatASecondStartLoads ()
		{
			string folder;
			using (var s = new Session ()) {
				folder = s.Folder;
				// Twelve seconds lets the game boot to the welcome popup.
				s.Run ("wait 12");
				Assert.Contains ("WELCOME NEW PLAYER", s.Screen);
				s.Run ("tap PopupWindow Click_Button2", "wait 2", "tap _LabelCharName set_value Satoshi", "tap Avatar Click_Save",
					"wait 4", "tap SpeechBubble Click_Bubble", "wait 2");
				Assert.Contains ("Mine 50 Bitcoins", s.Screen);
				for (int i = 0; i < 5; i++)
					s.Run ("tap CoinSpawnCollider");
				s.Run ("wait 3");
				// Five taps mine five coins, shown with three decimals.
				Assert.Equal (new BigInteger (5), PanelMain.Instance._currentBTC);
				Assert.Contains ("_LabelBTC: 5.000", s.Screen);
			}
			using (var again = new Session (folder)) {
				// The second session on the same folder loads the save.
				again.Run ("wait 12");
				Assert.Equal (new BigInteger (5), PanelMain.Instance._currentBTC);
				Assert.DoesNotContain ("WELCOME NEW PLAYER", again.Screen);
			}
		}

		[Fact]
		public void TutorialIsPlayedThroughByTheButtonsTheHandPointsAt ()
		{
			using (var s = Session.NewPlayer ()) {
				// The task window is tapped through its reward texts and the next task until it closes.
				Action collect = () => Assert.True (s.WaitFor (() => !TaskSystem.Instance._goParent.activeSelf
					|| s.Run ("tap TaskSystem Click_Window", "wait 2") == null, 8));
				s.Run ("tap TaskSystem Click_Window", "wait 1", "tap TaskSystem Click_Window", "wait 1");
				for (int i = 0; i < 50; i++)
					s.Run ("tap CoinSpawnCollider");
				s.Run ("wait 3");
				Assert.Contains ("COMPLETED!!", s.Screen);
				long hb = PanelMain.Instance._currentHyperbit;
				// Run returns a string, never null, so the condition's second half only taps the
				// window and waits; it ends once the window is closed, within eight tries.
				collect ();
				// The first task rewards one hyperbit.
				Assert.Equal (hb + 1, PanelMain.Instance._currentHyperbit);
				Assert.Contains ("1 Lottery Tickets Left", s.Screen);
				// While the hand points at investments, the upgrades app's button is disabled.
				Assert.Equal ("button is disabled: _tutorialUpgradesApp\n", s.Run ("tap goPhoneButton", "wait 2", "tap _tutorialUpgradesApp"));
				s.Run ("tap _tutorialInvestmentsApp", "wait 2", "tap \"Inv_Item 000\"", "wait 2", "tap goFVButtonBuy", "wait 3");
				collect ();
				s.Run ("tap goFVButtonUpgrade", "wait 3");
				collect ();
				// A minute of play lets the next task complete.
				s.Run ("wait 60");
				collect ();
				Assert.Contains ("Upgrade BitMiner to v.1.3", s.Screen);
				s.Run ("tap _tutorialUpgradesApp", "wait 2", "tap goUpgradeButton", "wait 3");
				collect ();
				// Four tasks are completed by the end.
				Assert.Equal (4, TaskSystem._highestTaskCompleted);
				// The buttons answer again: the popup's GO! opens the Upgrades list.
				Assert.Equal ("", s.Run ("tap Button3", "wait 2"));
				Assert.False (PopupWindow.Instance.isVisible);
			}
		}
	}
}
