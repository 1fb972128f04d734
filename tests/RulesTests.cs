/*
 * Checks the game's limits and refusals: the daily hyperbit cap on boxes, the phone's idle
 * timeout, special delivery, investment prices and their maximum, a purchase blocked by one still
 * pending, the quit time stamp, an unaffordable era and the reinvest badge. Tests put the game at
 * the edge of a rule by setting fields directly, then play on by commands and check that values
 * stayed or changed as the rule demands.
 */
using System;
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
	/// <summary>The rules behind the jobs: caps, limits and the paths that refuse.</summary>
	public class RulesTests
	{
		[Fact]
		public void BoxesPayCoinsOnceTodaysHyperbitCapIsReached ()
		{
			using (var s = Session.Player ()) {
				// Setting today's hyperbits to the cap means no box may add any more.
				PanelMain.Instance._lHBCurrent = PanelMain.Instance._lHBCap;
				long hb = PanelMain.Instance._currentHyperbit;
				for (int i = 0; i < 6; i++) {
					// Each box is waited for up to 40 seconds until shown and held; popups are
					// closed so the tap reaches it.
					Assert.True (s.WaitFor (() => PanelMain.Instance._BoxParent.activeSelf && ShippingBox.isHolding, 40));
					PopupWindow.Instance.CloseAll ();
					s.Run ("wait 1", "tap _BoxParent", "wait 2");
				}
				// After six boxes the hyperbit balance and today's count are both unchanged.
				Assert.Equal (hb, PanelMain.Instance._currentHyperbit);
				Assert.Equal (PanelMain.Instance._lHBCap, PanelMain.Instance._lHBCurrent);
			}
		}

		[Fact]
		public void PhoneClosesAfterAMinuteWithoutTouches ()
		{
			using (var s = Session.Player ()) {
				s.OpenApp ("MoreStats");
				for (int i = 0; i < 3; i++)
					s.Run ("wait 40", "tap CoinSpawnCollider");
				Assert.True (SmartPhone.Instance.isPhoneOpen);
				// 62 seconds without a touch is past the minute, and the phone closes.
				s.Run ("wait 62");
				Assert.False (SmartPhone.Instance.isPhoneOpen);
			}
		}

		[Fact]
		public void SpecialDeliveryBringsBoxesOneAfterAnother ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (20);
				s.OpenApp ("StoreSupercharge");
				// Item 002 costs 15 of the 20 hyperbits given, leaving 5, and starts fast auto
				// mode.
				s.Run ("tap \"StoreSCharge_Item 002\" Clicked", "wait 2");
				Assert.True (ShippingBox.isFastAutoMode);
				Assert.Equal (5, PanelMain.Instance._currentHyperbit);
				for (int i = 0; i < 3; i++) {
					// In fast mode each box is held within 5 seconds of the last.
					Assert.True (s.WaitFor (() => ShippingBox.isHolding, 5));
					PopupWindow.Instance.CloseAll ();
					s.Run ("wait 1", "tap _BoxParent", "wait 1");
				}
				// The saved fast-mode box count reads 17 once three boxes are taken.
				Assert.Equal (17, MySettings.Load (SaveKeys.FastModeBoxes, 0));
			}
		}

		[Fact]
		public void InvestmentPriceRisesWithEachPurchaseAndStopsAtTheMaximum ()
		{
			using (var s = Session.Player ()) {
				InvestmentEntry lottery = GameDB.Instance._dbInvestments [0];
				// Ten to the thirtieth power in coins keeps every purchase here affordable.
				PanelMain.Instance._currentBTC = BigInteger.Pow (10, 30);
				// The second ticket costs 1.15 times the first, 50.
				Assert.True (PanelMain.Instance.Inv_Buy (lottery));
				// The half coin of 57.5 is not kept.
				Assert.Equal (new BigInteger (57), lottery.price);
				BigInteger last = lottery.price;
				for (int i = 0; i < 3; i++) {
					Assert.True (PanelMain.Instance.Inv_Buy (lottery));
					Assert.True (lottery.price > last);
					last = lottery.price;
				}
				// At the most an investment may have, its buy button is off.
				lottery.qty = InitScripts.GameVars.MaxInvestmentQty;
				s.OpenApp ("Investments");
				s.Run ("tap \"Inv_Item 000\"", "wait 1");
				// The buy button is disabled, so the tap is refused and the quantity stays at the
				// maximum.
				Assert.Equal ("button is disabled: goFVButtonBuy\n", s.Run ("tap goFVButtonBuy"));
				Assert.Equal (InitScripts.GameVars.MaxInvestmentQty, lottery.qty);
			}
		}

		[Fact]
		public void NewPurchaseIsRefusedWhileAnEarlierOneAwaitsValidation ()
		{
			using (var s = Session.Player ()) {
				// A stored validation token stands for a purchase still waiting; it is written
				// through the encrypted prefs.
				PanelMain.Instance.SettingSavePrefsEnc (SaveKeys.ValidateREC, "pending-token");
				MyIAP.PurchaseSku (IAPsku.Sku_Hb50, IAPSource.Store);
				s.Run ("wait 1");
				Assert.Contains ("Current transaction still in process.", s.Screen);
				// No billing line in the log shows the purchase never reached the store.
				Assert.DoesNotContain ("[Billing]", s.Log);
			}
		}

		[Fact]
		public void QuitStampsTheServerTimeOfTheQuitNotOfTheStart ()
		{
			using (var s = Session.Player ()) {
				// The session stays open two seconds, so start and quit stamps differ by about 2
				// s, while the check after disposal allows only ±1 s around now.
				System.Threading.Thread.Sleep (2000);
			}
			DateTime saved = DateTime.FromBinary (MySettings.Load (SaveKeys.lastServerDate, 0L));
			Assert.InRange ((DateTime.UtcNow - saved.ToUniversalTime ()).TotalSeconds, -1, 1);
		}

		[Fact]
		public void LockedEraWithoutUnlocksAsksForHyperbits ()
		{
			using (var s = Session.Player ()) {
				Session.GiveHyperbits (10);
				PanelMain.Instance.TimeTravelUnlock ("test");
				// The unlock count is zeroed after the unlock so the era must be paid in
				// hyperbits.
				MySettings.Save (SaveKeys.timeTravelUnlocks, 0);
				s.OpenApp ("TimeTravel");
				s.Run ("tap App15_TimeTravel Click_Next", "wait 1", "tap App15_TimeTravel Click_GO", "wait 1");
				// With 10 hyperbits given, the shortfall shown is 190.
				Assert.Contains ("You need 190 more hyperbits for that.", s.Screen);
				Assert.False (AppTimeTravel.Instance.isEraUnlocked (GameEra.Prehistoric));
			}
		}

		[Fact]
		public void ReinvestBadgeShowsAtVersion25 ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = BigInteger.Pow (10, 40);
				// The second-to-last version is one purchase short of the last.
				PanelMain.Instance._softwareVersion = GameDB.Instance._dbVersions [GameDB.Instance._dbVersions.Count - 2];
				Assert.False (AppReinvest.Instance.isBadgeVisible);
				// Buying the last version turns the badge on.
				Assert.True (PanelMain.Instance.Software_Buy (GameDB.Instance._dbVersions.Last ()));
				Assert.True (AppReinvest.Instance.isBadgeVisible);
			}
		}
	}
}
