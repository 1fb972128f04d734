/*
 * Drives the game end to end through a scripted session and checks its economy and its starting
 * room. Each test opens a session in a using block, so it is disposed when the test ends, and sets
 * the coin balance directly on PanelMain.Instance. It then feeds Run commands of the form "tap
 * <name or path>" and "wait <seconds>". Finally it asserts on GameDB entries, PanelMain balances
 * and scene objects. A name with spaces is quoted inside the command string.
 */
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
	public class EconomyTests
	{
		[Fact]
		public void InvestmentIsBoughtAndUpgradedAndEarnsEverySecond ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 1000;
				Session.GiveHyperbits (10);
				s.OpenApp ("Investments");
				s.Run ("tap \"Inv_Item 000\"", "wait 1", "tap goFVButtonBuy", "wait 2");
				InvestmentEntry lottery = GameDB.Instance._dbInvestments [0];
				Assert.Equal (1, lottery.qty);
				Assert.True (lottery.price > lottery.basePrice);
				BigInteger before = PanelMain.Instance._currentBTC;
				s.Run ("wait 10");
				// The asserted gain is 40 coins plus or minus 4 over ten seconds of waiting. That
				// is about four a second with a tenth of margin, counted from the balance after
				// the purchase.
				Assert.InRange (PanelMain.Instance._currentBTC - before, 36, 44);
				s.Run ("tap App02_Investments/FullView/goFVButtonUpgrade", "wait 2");
				Assert.Equal (1, lottery.offlineLevel);
				// Ten hyperbits were given above, so one spent on the offline upgrade leaves 9.
				Assert.Equal (9, PanelMain.Instance._currentHyperbit);
			}
		}

		[Fact]
		public void BuyingWithoutEnoughCoinsChangesNothing ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 10;
				s.OpenApp ("Investments");
				s.Run ("tap \"Inv_Item 000\"", "wait 1", "tap goFVButtonBuy", "wait 1");
				// With only 10 coins the purchase must fail. The quantity stays 0 and the balance
				// is exactly the 10 set above.
				Assert.Equal (0, GameDB.Instance._dbInvestments [0].qty);
				Assert.Equal (new BigInteger (10), PanelMain.Instance._currentBTC);
			}
		}

		[Fact]
		public void BitMinerUpgradeRaisesTapValueAndUnlocksRoomItem ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 100000;
				s.OpenApp ("Upgrades");
				// A locked room item stays out of the room until the BitMiner version unlocks it.
				UpgradeEntry tier2 = GameDB.Instance._dbUpgrade.First (u => u.level == 2 && u.row._era == 1);
				// The row name is wrapped in quotes so that a name with spaces stays a single tap
				// target.
				string row = "\"" + tier2.menuItems.First ().name + "\"";
				s.Run ("tap " + row, "wait 2");
				Assert.False (tier2.isActive);
				float before = PanelMain.Instance._softwareVersion.Version;
				s.Run ("tap _tutorialUpgradesBitminer", "wait 1", "tap App01_Upgrades/FullView/goFVButtonUpgrade", "wait 2");
				Assert.True (PanelMain.Instance._softwareVersion.Version > before);
				// Two more upgrades, each followed by a tap on Button1, must bring the version to
				// exactly 2, after which tier2 must be unlocked and appear in the room.
				for (int i = 0; i < 2; i++)
					s.Run ("tap App01_Upgrades/FullView/goFVButtonUpgrade", "wait 1", "tap Button1", "wait 1");
				Assert.Equal (2f, PanelMain.Instance._softwareVersion.Version);
				Assert.True (tier2.isUnlocked);
				s.Run ("tap " + row, "wait 2");
				Assert.True (tier2.isActive);
			}
		}

		[Fact]
		public void StartingRoomIsBuiltWithItsAnimationsRunning ()
		{
			using (var s = Session.Player ()) {
				var sky = UnityEngine.Object.FindObjectOfType<brivadex.CustomBGScroller> ();
				var lamp = UnityEngine.Object.FindObjectOfType<brivadex.CustomFrameAnimation> ();
				var screen = UnityEngine.Object.FindObjectOfType<brivadex.CustomSpriteAnimation> ();
				Assert.Equal ("Start1_Room_Sky", sky.name);
				float x = sky.transform.localPosition.x;
				var frames = new System.Collections.Generic.HashSet<string> ();
				// Thirty waits of 0.1 s sample the lamp's sprite over three seconds. The set keeps
				// only distinct names, and sorting it makes the check independent of which frame
				// came first.
				for (int i = 0; i < 30; i++) {
					s.Run ("wait 0.1");
					frames.Add (lamp.GetComponent<UISprite> ().spriteName);
				}
				Assert.NotEqual (x, sky.transform.localPosition.x);
				Assert.Equal (new[] { "Start1_Lamp_Off", "Start1_Lamp_On" }, frames.OrderBy (f => f));
				Assert.StartsWith ("Start1_Computer_Screen", screen.GetComponent<UISprite> ().spriteName);
			}
		}
	}
}
