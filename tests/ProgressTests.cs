/*
 * Checks how a player moves on: reinvesting, travelling to another era, rebuilding each era's data
 * and unlocking achievements. Each test sets balances or versions directly on the game's single
 * instances, drives the apps by tap commands and checks saved keys, statistics and screen text.
 */
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
	public class ProgressTests
	{
		[Fact]
		public void ReinvestStartsTheEraOverWithABonusAndAnUnlockedItem ()
		{
			using (var s = Session.Player ()) {
				// A large balance and the last software version meet the reinvest's conditions.
				PanelMain.Instance._currentBTC = 123456;
				PanelMain.Instance._softwareVersion = GameDB.Instance._dbVersions.Last ();
				s.OpenApp ("Reinvest");
				Assert.Contains ("REINVEST!", s.Screen);
				// Button3 confirms the reinvest; afterwards the balance is 0 and the software
				// version is back at 1.
				s.Run ("tap App16_Reinvest Click_Reinvest", "wait 1", "tap Button3", "wait 2");
				Assert.Equal (1, PanelMain.Instance._StatReinvests);
				Assert.Equal (BigInteger.Zero, PanelMain.Instance._currentBTC);
				Assert.Equal (1f, PanelMain.Instance._softwareVersion.Version);
				// The reinvest unlocks an item whose bonus is 20, and the overall bonus modifier
				// is at least 1.3.
				Assert.Equal (20d, AppReinvest.Instance.GetUnlockedBonus ());
				Assert.True (PanelMain.Instance.GetBonusModifier () >= 1.3d);
				Assert.Contains ("REINVESTED", s.Screen);
			}
		}

		[Fact]
		public void ReinvestBeforeVersion25IsRefused ()
		{
			using (var s = Session.Player ()) {
				s.OpenApp ("Reinvest");
				// A new player is still on an early version, so the app answers NOT YET and the
				// reinvest count stays 0.
				s.Run ("tap App16_Reinvest Click_Reinvest", "wait 1");
				Assert.Contains ("NOT YET", s.Screen);
				Assert.Equal (0, PanelMain.Instance._StatReinvests);
			}
		}

		[Fact]
		public void TimeTravelUnlocksAnEraAndTravelsThere ()
		{
			using (var s = Session.Player ()) {
				Assert.True (PanelMain.Instance.TimeTravelUnlock ("test"));
				s.OpenApp ("TimeTravel");
				// The first GO on the next era, confirmed, unlocks it; a second GO is needed to
				// travel.
				s.Run ("tap App15_TimeTravel Click_Next", "wait 1", "tap App15_TimeTravel Click_GO", "wait 1", "tap Button3", "wait 1");
				Assert.True (AppTimeTravel.Instance.isEraUnlocked (GameEra.Prehistoric));
				s.Run ("tap App15_TimeTravel Click_GO", "wait 1", "tap Button3", "wait 1");
				// Travel takes a few seconds: it is running right after the confirm and over four
				// seconds later.
				Assert.True (TimeTravelSequence.isTraveling);
				s.Run ("wait 4");
				Assert.False (TimeTravelSequence.isTraveling);
				Assert.Equal (GameEra.Prehistoric, EraManager.currentEra);
				Assert.Equal ("Shiny Rocks", GameDB.Instance._dbInvestments [0].name);
				// The current era is saved as a number, with 1 as the default read here.
				Assert.Equal (GameEra.Prehistoric, (GameEra)MySettings.Load (SaveKeys.EraCurrent, 1));
			}
		}

		[Fact]
		public void EveryEraBuildsItsInvestmentsVersionsAndRoom ()
		{
			using (var s = Session.Player ()) {
				foreach (GameEra era in new[] { GameEra.Prehistoric, GameEra.Futuretopia, GameEra.Modern }) {
					int errors = UnityEngine.Debug.ErrorCount;
					// Each era change must log no new errors.
					EraManager.Instance.ChangeEra (era);
					s.Run ("wait 2");
					Assert.Equal (errors, UnityEngine.Debug.ErrorCount);
					Assert.Equal (25, GameDB.Instance._dbInvestments.Count);
					// Each era has 25 investments and 25 × 3 − 2 = 73 software versions.
					Assert.Equal (25 * 3 - 2, GameDB.Instance._dbVersions.Count);
					Assert.All (GameDB.Instance._dbInvestments, ie => Assert.Equal ((int)era, ie.row._era));
					// An active room upgrade of the era must exist, so the room is rebuilt too.
					Assert.NotNull (GameDB.Instance._dbUpgrade.FirstOrDefault (u => u.slot == UpgradeSlot.Room && u.isActive && u.row._era == (int)era));
				}
			}
		}

		[Fact]
		public void AchievementUnlocksAndShowsInTheApp ()
		{
			using (var s = Session.Player ()) {
				// A hundred taps reach the first tier of the mining-taps achievement.
				for (int i = 0; i < 100; i++)
					s.Run ("tap CoinSpawnCollider");
				s.Run ("wait 3");
				MenuItemAchieve taps = AchievementSystem.Instance.FindAchievementByType (AchievementType.MINETAPS);
				Assert.True (taps.isUnlocked);
				Assert.Contains ("ACHIEVEMENT UNLOCKED!", s.Screen);
				s.OpenApp ("Achievements");
				// The achievement's menu item is tapped by its object name, quoted since the name
				// may hold spaces.
				s.Run ("tap \"" + taps.name + "\" Clicked", "wait 1");
				Assert.Contains ("Tapper", s.Screen);
				// The next tier's count is in its text, and the bonus is a percent of the coins.
				Assert.Contains ("Next Tier: Mine with 1000 taps", s.Screen);
				Assert.Contains ("+2% Current (+5% @ Tier 2)", s.Screen);
				// The total bonus is 2, matching the +2% shown, compared to three decimal places.
				Assert.Equal (2d, AchievementSystem._currentBonusTotal, 3);
			}
		}
	}
}
