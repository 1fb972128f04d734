/*
 * Checks spending in the phone's stores: casino spins, paid spins and hyperbit packs with no
 * payment, a free-stuff link visit, the exchange, a supercharge buff, pets and a character change.
 * Tests give hyperbits or coins first, tap store items by object name and check the balance each
 * purchase leaves.
 */
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
	public class StoreTests
	{
		[Fact]
		public void DailySpinIsFreeThenStandardSpinCostsAHyperbit ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (5);
				PanelMain.Instance._currentBTC = 100;
				// Buying an investment gives investment income, which the daily free spin needs.
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				// A new day gives a player with investment income a free spin.
				PanelMain.Instance.DailyCapResets ();
				Assert.True (PanelMain.Instance._SpinDailyEnabled);
				s.OpenApp ("Casino");
				// The standard spin taken while the daily spin is available costs nothing:
				// hyperbits stay at 5 or more.
				s.Run ("tap App03_Casino Click_StandardSpin", "wait 1", "tap App03_Casino Click_Spin", "wait 4");
				Assert.False (PanelMain.Instance._SpinDailyEnabled);
				Assert.True (PanelMain.Instance._currentHyperbit >= 5);
				long before = PanelMain.Instance._currentHyperbit;
				// The next spin asks for a hyperbit, confirmed with Button3; the balance is at
				// least one below, as a win may add some.
				s.Run ("tap App03_Casino Click_Spin", "wait 1", "tap Button3", "wait 4");
				Assert.True (PanelMain.Instance._currentHyperbit >= before - 1);
				Assert.Contains ("_LabelCost: Cost: 1", s.Screen);
				// YAY takes the won buff; YES pays the spin asked for above, which the Home button
				// leaves while it runs: it still pays out.
				s.Run ("tap Button2", "wait 1", "tap Button3", "tap SmartPhone Click_Home", "wait 1");
				// After the paid spin ends, exactly one hyperbit is gone.
				Assert.Equal (before - 1, PanelMain.Instance._currentHyperbit);
				// The last casino sound is not the start sound, so the spin ran on past its start.
				Assert.NotEqual ("play casino_start", DarkTonic.MasterAudio.MasterAudio.Played.Last (p => p.StartsWith ("play casino_")));
			}
		}

		[Fact]
		public void PremiumSpinAndHyperbitPacksAreDeclinedUnpaid ()
		{
			using (var s = Session.Player ()) {
				s.OpenApp ("Casino");
				// No purchase is approved here, so the premium spin's purchase fails and nothing
				// is owned.
				s.Run ("tap App03_Casino Click_PremiumSpin", "wait 1", "tap App03_Casino Click_Spin", "wait 2");
				Assert.Contains ("PURCHASE ERROR", s.Screen);
				Assert.Equal (0, PanelMain.Instance.SettingLoadPrefsEnc<int> (SaveKeys.premiumSpinOwned, 0));
				s.Run ("tap Button2", "wait 2", "tap SmartPhone Click_Home", "wait 1");
				long hb = PanelMain.Instance._currentHyperbit;
				s.OpenApp ("StoreGetHyperbits");
				// The hyperbit pack fails the same way and the balance stays.
				s.Run ("tap \"StoreGetHb_Item 000\" Clicked", "wait 2");
				Assert.Contains ("PURCHASE ERROR", s.Screen);
				Assert.Equal (hb, PanelMain.Instance._currentHyperbit);
			}
		}

		[Fact]
		public void FreeStuffRewardsAVisitToItsLink ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (0);
				s.OpenApp ("StoreFreeStuff");
				// Item 005, once confirmed, opens its link, and six seconds later the reward
				// shows.
				s.Run ("tap \"FreeStuff_Item 005\" Clicked", "wait 1", "tap Button3", "wait 6");
				Assert.Contains ("http://x.co/BBLearnBit", UnityEngine.Application.OpenedURLs);
				Assert.Contains ("CONGRATULATIONS", s.Screen);
				s.Run ("tap Button2", "wait 3");
				// The reward is one hyperbit, and the item is saved as claimed with 1.
				Assert.Equal (1, PanelMain.Instance._currentHyperbit);
				Assert.Equal (1, MySettings.Load (SaveKeys.freeStuffLearnBitcoin, 0));
			}
		}

		[Fact]
		public void ExchangeTurnsHyperbitsIntoCoins ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (3);
				PanelMain.Instance._currentBTC = 100;
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				BigInteger before = PanelMain.Instance._currentBTC;
				s.OpenApp ("StoreExchange");
				// Exchanging costs one hyperbit, 3 to 2, for coins.
				s.Run ("tap \"StoreExchange_Item 000\" Clicked", "wait 3");
				Assert.Equal (2, PanelMain.Instance._currentHyperbit);
				Assert.True (PanelMain.Instance._currentBTC > before);
			}
		}

		[Fact]
		public void SuperchargeTapBuffSpendsHyperbitsAndMultipliesTaps ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (10);
				s.OpenApp ("StoreSupercharge");
				s.Run ("tap \"StoreSCharge_Item 003\" Clicked", "wait 1", "tap Button3", "wait 2");
				// The tap buff costs 3 of the 10 hyperbits and closes the phone.
				Assert.Equal (7, PanelMain.Instance._currentHyperbit);
				Assert.Equal (BuffTapType.Tap, PanelMain.Instance._currentTapBuff);
				Assert.False (SmartPhone.Instance.isPhoneOpen);
			}
		}

		[Fact]
		public void CatAndPetsAreBoughtWithHyperbitsAndCharacterChangesCost ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (200);
				s.OpenApp ("StorePets");
				// Pets with id2 2 and then 1 are bought; together they cost 75, leaving 125, and
				// the cat flag is set.
				foreach (int id2 in new[] { 2, 1 }) {
					UpgradeEntry pet = GameDB.Instance._dbUpgrade.First (u => u.slot == UpgradeSlot.Pet && u.row._id2 == id2);
					s.Run ("tap \"" + pet.menuItems.First (m => m.storeType == MenuItemUpgrades.StoreType.Pet).name + "\"", "wait 2");
					Assert.True (pet.isUnlocked);
				}
				Assert.True (PanelMain.Instance._IAPCat);
				Assert.Equal (125, PanelMain.Instance._currentHyperbit);
				// The character store's first item opens the customizer.
				s.Run ("tap SmartPhone Click_Home", "wait 1", "tap SmartPhone Click_OpenApp_StoreCharacter", "wait 1", "tap \"App07_StoreCharacter/StoreSCharge_Item 000\" Clicked", "wait 1");
				Assert.True (Avatar.Instance.isCustomizerOpen);
				s.Run ("tap Avatar Click_Save", "wait 1", "tap Button3", "wait 1");
				// Saving the changed character with Button3 costs 5 hyperbits, 125 to 120.
				Assert.Equal (120, PanelMain.Instance._currentHyperbit);
				Assert.False (Avatar.Instance.isCustomizerOpen);
			}
		}
	}
}
