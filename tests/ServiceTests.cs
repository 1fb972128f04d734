/*
 * Checks the game's work with outside services: store purchases and their validation, server
 * settings and time, video ads, the rating prompt, analytics and sounds, saving and loading, and a
 * pet moving in the room. A test stages a service answer or a saved state first, then plays on and
 * checks balances, saved keys, recorded events and screen text.
 */
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
	public class ServiceTests
	{
		[Fact]
		public void ApprovedPurchaseIsValidatedAndAwardedAndRestoreFindsNothing ()
		{
			using (var s = Session.Player ()) {
				// Starting at 0 hyperbits lets the award be checked as at least 50.
				Session.GiveHyperbits (0);
				s.OpenApp ("StoreGetHyperbits");
				// The next purchase is approved with a receipt whose JSON holds a purchase token;
				// the test after this one shows validation fails without it.
				Unibiller.ApproveNextPurchaseForTest ("{\"json\":\"{\\\"purchaseToken\\\":\\\"token-1\\\"}\",\"signature\":\"sig\"}");
				s.Run ("tap \"StoreGetHb_Item 000\" Clicked", "wait 3");
				// A purchase also unlocks time travel early, and says so before the award.
				Assert.Contains ("TIME TRAVEL UNLOCKED", s.Screen);
				// Button2 closes the unlock notice; the award then comes within ten seconds.
				s.Run ("tap Button2");
				Assert.True (s.WaitFor (() => PanelMain.Instance._currentHyperbit >= 50, 10));
				// Once validated, the pending token is cleared to empty, which a later purchase
				// needs to go ahead.
				Assert.Empty (PanelMain.Instance.SettingLoadPrefsEnc<string> (SaveKeys.ValidateREC, string.Empty));
				Assert.Contains ("IAPSuccess", FlurryAnalytics.Events);
				PopupWindow.Instance.CloseAll ();
				// Restore is reached through the Settings app after closing popups, and it reports
				// success.
				s.Run ("wait 2", "tap SmartPhone Click_Home", "wait 1", "tap SmartPhone Click_OpenApp_MoreSettings", "wait 1",
					"tap App20_MoreSettings Click_RestorePurchases", "wait 3");
				Assert.Contains ("Restored purchases successfully!", s.Screen);
			}
		}

		[Fact]
		public void PurchaseWithoutATokenFailsValidation ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (0);
				s.OpenApp ("StoreGetHyperbits");
				// An empty receipt carries no token, so validation fails and no hyperbits are
				// added.
				Unibiller.ApproveNextPurchaseForTest ("{}");
				s.Run ("tap \"StoreGetHb_Item 000\" Clicked", "wait 4");
				Assert.Contains ("PURCHASE ERROR", s.Screen);
				Assert.Equal (0, PanelMain.Instance._currentHyperbit);
			}
		}

		[Fact]
		public void ServerSettingsAndTimeAreReadFromTheServer ()
		{
			using (var s = Session.Player ()) {
				// The log line counts 11 server setting entries.
				Assert.Contains ("ServerSettings: Updated! Entries = 11", s.Log);
				Assert.Equal (MyVideoProviders.AppLovin, InitScripts.GameVars.MVPFirstVideoView);
				// Each server setting is kept in player prefs under SS_ and its key's number; the
				// weight read here is 1.
				Assert.Equal ("1", UnityEngine.PlayerPrefs.GetString ("SS_" + (int)ServerSettings.SSKeys.WeightAppLovin));
				Assert.True (ServerSettings.LastServerTime.HasValue);
				// Server time must be within five minutes of local time either way.
				Assert.InRange ((System.DateTime.Now - ServerSettings.LastServerTime.Value).TotalMinutes, -5, 5);
			}
		}

		[Fact]
		public void VideoAdDoublesACard ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 1000;
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				RandomEvent.Instance.Show ();
				// The event is shown directly; the taps open it, pick the second card, take the
				// video with Button1 and confirm with Button3, and one watched ad is counted.
				s.Run ("wait 2", "tap RandomCardsIcon", "wait 3", "tap Card2BG", "wait 4", "tap Button1", "wait 1", "tap Button3", "wait 4");
				Assert.Equal (1, Heyzap.HZIncentivizedAd.Watched);
			}
		}

		[Fact]
		public void RatingPromptLeadsToTheStoreReviewPage ()
		{
			using (var s = Session.Player ()) {
				// Past the tutorial two tasks are done, and the third, "Unbox 1 Hyperbits", is done now.
				TaskSystem._highestTaskCompleted = 6;
				PanelMain.Instance._StatUnboxedHbAllTime += 1;
				// Collecting the completed task and skipping on raises the highest task to 7 and
				// shows the rating prompt.
				s.Run ("wait 2", "tap _taskComplete", "wait 2", "tap _SkipButton", "wait 3");
				Assert.Equal (7, TaskSystem._highestTaskCompleted);
				Assert.Contains ("LOVE IT!", s.Screen);
				// Two Button3 taps accept the prompt and its follow-up, which opens a store review
				// link.
				s.Run ("tap Button3", "wait 2", "tap Button3", "wait 2");
				Assert.Contains (UnityEngine.Application.OpenedURLs, u => u.StartsWith ("market://details"));
			}
		}

		[Fact]
		public void GameplayIsReportedToAnalyticsAndSoundsArePlayed ()
		{
			using (var s = Session.Player ()) {
				s.Run ("tap CoinSpawnCollider", "wait 2");
				PanelMain.Instance._currentBTC = 1000;
				s.OpenApp ("Upgrades");
				// Upgrading the miner in the Upgrades app records a software purchase event.
				s.Run ("tap _tutorialUpgradesBitminer", "wait 1", "tap App01_Upgrades/FullView/goFVButtonUpgrade", "wait 2");
				Assert.Contains ("SoftwareBuy", FlurryAnalytics.Events);
				s.Run ("tap SmartPhone Click_Home", "wait 1", "tap SmartPhone Click_OpenApp_Social", "wait 1");
				Assert.Contains ("UI:Social", GameAnalyticsSDK.GameAnalytics.Events);
				// The cash register sound is among those played during these steps.
				Assert.Contains ("play CashRegister", DarkTonic.MasterAudio.MasterAudio.Played);
			}
		}

		[Fact]
		public void InvestmentsUpgradesAndBalanceAreSavedAndLoaded ()
		{
			string folder;
			using (var s = Session.Player ()) {
				folder = s.Folder;
				PanelMain.Instance._currentBTC = 100000;
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				// Version index 1 is bought and saved; after the restart it reads back as 1, with
				// version number 1.3.
				PanelMain.Instance.Software_Buy (GameDB.Instance._dbVersions [1]);
				s.Run ("wait 2");
				Assert.Equal ("Unbox 1 Hyperbits", TaskSystem.Instance._LabelTask.text);
			}
			// A save from before the eras were migrated, with time travel unlocked.
			MySettings.Save (SaveKeys.timeTravelUnlocked, true);
			// PlayerPrefs are flushed so the restart reads the key.
			UnityEngine.PlayerPrefs.Save ();
			using (var again = new Session (folder)) {
				// The restart boots for twelve seconds, the same as a first start.
				again.Run ("wait 12");
				Assert.Equal (1, MySettings.Load (SaveKeys.softwareVersion, 0));
				Assert.Equal ("Unbox 1 Hyperbits", TaskSystem.Instance._LabelTask.text);
				Assert.Equal (2, GameDB.Instance._dbInvestments [0].qty);
				Assert.Equal (1.3f, PanelMain.Instance._softwareVersion.Version, 3);
				// The balance stays above 90000: the 100000 set less what the purchases spent.
				Assert.True (PanelMain.Instance._currentBTC > 90000);
				// The character name typed at the first start is kept.
				Assert.Equal ("Satoshi", Avatar.Instance.CharName);
			}
		}

		[Fact]
		public void PetWalksInTheRoom ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (100);
				s.OpenApp ("StorePets");
				UpgradeEntry dog = GameDB.Instance._dbUpgrade.First (u => u.slot == UpgradeSlot.Pet && u.row._id2 == 1);
				string item = dog.menuItems.First (m => m.storeType == MenuItemUpgrades.StoreType.Pet).name;
				// The pet's item is tapped twice, two seconds apart, after which the dog upgrade
				// is active.
				s.Run ("tap \"" + item + "\"", "wait 2", "tap \"" + item + "\"", "wait 3");
				Assert.True (dog.isActive);
				PetWalk walker = dog.goPrimary.GetComponent<PetWalk> ();
				Assert.Equal (PetWalk.PetType.Dog, walker.petType);
				float x = walker.transform.localPosition.x;
				s.Run ("wait 2");
				// Its x position changing within two seconds shows it walks.
				Assert.NotEqual (x, walker.transform.localPosition.x);
			}
		}
	}
}
