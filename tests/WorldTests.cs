/*
 * xUnit tests that play the game through a scripted Session: each opens one with Session.Player ()
 * inside a using block, sets state straight on singletons such as PanelMain.Instance, then drives
 * it with Run commands like "wait N" and "tap Name" and polls with WaitFor against a time limit.
 * Run returns an empty string when every command went through, or one line per tap that found
 * nothing to touch. Screen is a text dump of object paths and labels that assertions search. A
 * session's Folder lets a later Session reopen the same saved game.
 */
using System;
using System.Linq;
using System.Numerics;
using Xunit;

namespace Tests
{
	public class WorldTests
	{
		[Fact]
		public void DroneBringsABoxThatOpensOnATap ()
		{
			using (var s = Session.Player ()) {
				// The box parent must turn active within the limit before anything is tapped; one
				// tap on it must count exactly one opened box.
				Assert.True (s.WaitFor (() => PanelMain.Instance._BoxParent.activeSelf, 30));
				Assert.True (ShippingBox.isHolding);
				Assert.Contains ("play drone_loop", DarkTonic.MasterAudio.MasterAudio.Played);
				s.Run ("wait 2", "tap _BoxParent", "wait 3");
				Assert.Equal (1, PanelMain.Instance._StatBoxesOpen);
			}
		}

		[Fact]
		public void RandomCardEventPaysOutThePickedCard ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 1000;
				// Each economy test first sets 1000 BTC directly and buys the first investment
				// before any event is shown.
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				// A card event is offered as an icon; a tap on it deals the cards, and none is dealt before.
				Assert.Equal ("nothing there takes a touch: RandomCardsIcon\n", s.Run ("tap RandomCardsIcon"));
				RandomEvent.Instance.Show ();
				s.Run ("wait 2");
				Assert.True (RandomCardsIcon.Instance._goParent.activeSelf);
				s.Run ("tap RandomCardsIcon");
				Assert.True (s.WaitFor (() => RandomEvent.Instance.isVisible, 5));
				// Button3 stays inactive until a card is picked, so Run reports it instead of
				// tapping.
				Assert.Equal ("no active object: Button3\n", s.Run ("tap Button3"));
				s.Run ("wait 2", "tap Card1BG", "wait 4");
				Assert.Contains ("RandomEvent/Panel/CardBigParent/CardBigLabelResult", s.Screen);
				s.Run ("tap Button3", "wait 3");
				Assert.False (RandomEvent.Instance.isVisible);
				// Load falls back to 0, so this holds only while the stored firstRandomEventCard
				// value reads 0.
				Assert.Equal (1, MySettings.Load (SaveKeys.firstRandomEventCard, 0) + 1);
			}
		}

		[Fact]
		public void RevealedCardsTakeAPickAndPayTheCardAtThatPlace ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 1000;
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				Session.GiveHyperbits (5);
				RandomEvent.Instance.Show ();
				s.Run ("wait 2", "tap RandomCardsIcon", "wait 2", "tap ButtonReveal", "wait 3");
				// GiveHyperbits put 5 in, and the reveal leaves 4, so it costs one.
				Assert.Equal (4, PanelMain.Instance._currentHyperbit);
				RandomEvent card = RandomEvent.Instance;
				string[] revealed = { card.Card1Icon.spriteName, card.Card2Icon.spriteName, card.Card3Icon.spriteName };
				// Run returns an empty string here, meaning the tap on Card2BG found its target.
				Assert.Equal ("", s.Run ("tap Card2BG", "wait 4"));
				Assert.Equal (revealed [1], card.CardBigIcon.spriteName);
				string result = card.CardBigLabelResult.text;
				// A second pick after the first must leave the result label as it was: the first
				// pick stands.
				s.Run ("tap Card1BG", "wait 1");
				Assert.Equal (result, card.CardBigLabelResult.text);
				Assert.Equal ("Lose 1/4 of your Bitcoins!", result);
				BigInteger before = PanelMain.Instance._currentBTC;
				// Button3 applies the picked card, so the balance must drop below the value read
				// just before.
				s.Run ("tap Button3", "wait 3");
				Assert.False (card.isVisible);
				Assert.True (PanelMain.Instance._currentBTC < before);
			}
		}

		[Fact]
		public void EmailArrivesAndItsRewardIsCollected ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 1000;
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				Assert.Equal ("nothing there takes a touch: EmailRewards\n", s.Run ("tap EmailRewards"));
				// Until the version is set to the third entry of _dbVersions, the EmailRewards
				// icon takes no tap.
				PanelMain.Instance._softwareVersion = GameDB.Instance._dbVersions [2];
				Assert.True (s.WaitFor (() => EmailRewards.Instance._goParent.activeSelf, 200));
				Assert.Contains ("UI Root/EmailRewards/_goParent/_LabelAction: OPEN", s.Screen);
				s.Run ("wait 1", "tap EmailRewards", "wait 2");
				Assert.Contains ("NEW EMAIL", s.Screen);
				Assert.DoesNotContain ("_EmailRewards/_LabelAction", s.Screen);
				Assert.Contains ("PopupWindow/Panel/_EmailRewards/_LabelFrom: From:", s.Screen);
				// Button3 collects the reward, which must be logged as an "EmailReward" analytics
				// event.
				s.Run ("tap Button3", "wait 5");
				Assert.Contains ("EmailReward", FlurryAnalytics.Events);
				// This email asks for a banner ad, which the ad network shows.
				Assert.True (MoPub.BannerShown);
				// A failed refresh leaves the shown banner counted once.
				MoPubManager.Failed ();
				s.Run ("wait 11");
				Assert.Equal (1, EmailRewards._BannerViewCount);
			}
		}

		[Fact]
		public void OfflineEarningsArePaidAfterTimeAway ()
		{
			string folder;
			using (var s = Session.Player ()) {
				// The folder is kept outside the using block so the second session loads the same
				// save.
				folder = s.Folder;
				PanelMain.Instance._currentBTC = 1000;
				InvestmentEntry lottery = GameDB.Instance._dbInvestments [0];
				PanelMain.Instance.Inv_Buy (lottery);
				Session.GiveHyperbits (5);
				// With five hyperbits, one upgrade raises the lottery's offlineLevel from zero to
				// 1.
				PanelMain.Instance.Inv_Upgrade (lottery, null);
				Assert.Equal (1, lottery.offlineLevel);
				s.Run ("wait 3");
			}
			// Thirty minutes pass before the next start.
			MySettings.Save (SaveKeys.lastServerDate, DateTime.Now.AddMinutes (-30).ToBinary ());
			// PlayerPrefs.Save writes the backdated date before the new session reads it.
			UnityEngine.PlayerPrefs.Save ();
			using (var again = new Session (folder)) {
				// The pet that the finished tutorial unlocks is announced first.
				again.Run ("wait 12");
				Assert.Contains ("UNLOCKED PET", again.Screen);
				// Button1 closes the pet popup; the offline rewards only reach their visible state
				// after it.
				again.Run ("tap Button1");
				Assert.True (again.WaitFor (() => OfflineRewards._state == OfflineRewards.ThisState.visible, 20));
				again.Run ("wait 1", "tap OfflineRewards", "wait 2");
				Assert.Contains ("OFFLINE EARNINGS", again.Screen);
				BigInteger before = PanelMain.Instance._currentBTC;
				// Button2 collects the offline earnings, which must raise the balance.
				again.Run ("tap Button2", "wait 3");
				Assert.True (PanelMain.Instance._currentBTC > before);
			}
		}

		[Fact]
		public void NewsTickerAndSpeechBubbleTalk ()
		{
			using (var s = Session.Player ()) {
				Assert.True (s.WaitFor (() => NewsTicker.Instance.Ticker.gameObject.activeInHierarchy && NewsTicker.Instance.Ticker.text.Length > 0, 30));
				// The news feed pages back with its buttons and closes with its X.
				s.Run ("wait 20", "tap NewsTicker Click_Feed", "wait 1");
				string latest = PopupWindow.Instance.LabelContent.text;
				s.Run ("tap ButtonPrev", "wait 1");
				// ButtonPrev must show a different entry from the newest one.
				Assert.NotEqual (latest, PopupWindow.Instance.LabelContent.text);
				s.Run ("tap ButtonX", "wait 1");
				Assert.False (PopupWindow.Instance.isVisible);
				// A message between two lines is not cut off by the next line.
				Assert.True (s.WaitFor (() => !NewsTicker.Instance.Ticker.gameObject.activeSelf, 60));
				// The era message is given while the ticker is hidden, and eleven seconds later it
				// must be the ticker's text.
				NewsTicker.Instance.OnEraChange ("Time travel!");
				s.Run ("wait 11");
				Assert.Equal ("Time travel!", NewsTicker.Instance.Ticker.text);
				s.Run ("tap Avatar", "wait 3");
				Assert.True (SpeechBubble.Instance.isVisible);
				Assert.Contains ("SpeechBubbleParent/LabelSpeechBubble", s.Screen);
				// A new message, given before the last one typed its first letter or before its delay
				// ran out, is the only one written.
				SpeechBubble.Show ("First words");
				s.Run ("wait 0.02");
				SpeechBubble.Show ("Second words");
				s.Run ("wait 0.3");
				// xUnit takes the expected prefix first, so the bubble's text, possibly only
				// partly typed, must be a prefix of "Second words".
				Assert.StartsWith (SpeechBubble.Instance.LabelSpeechBubble.text, "Second words");
				SpeechBubble.Show ("Late words", 1);
				s.Run ("wait 0.5");
				// "Late words" waits one second before typing; "Third words" comes at half a
				// second, inside that delay, and must be the only text left.
				SpeechBubble.Show ("Third words");
				s.Run ("wait 3");
				Assert.Equal ("Third words", SpeechBubble.Instance.LabelSpeechBubble.text);
			}
		}

		[Fact]
		public void PauseSchedulesLocalNotifications ()
		{
			using (var s = Session.Player ()) {
				PanelMain.Instance._currentBTC = 1000;
				PanelMain.Instance.Inv_Buy (GameDB.Instance._dbInvestments [0]);
				Session.GiveHyperbits (5);
				PanelMain.Instance.Inv_Upgrade (GameDB.Instance._dbInvestments [0], null);
				s.Run ("wait 3");
				// The recorded schedule is cleared first so only notifications made by the pause
				// count.
				Prime31.EtceteraAndroid.Scheduled.Clear ();
				// The pause is sent as OnApplicationPause(true) to every object, as the engine
				// would.
				UnityEngine.PlayerLoop.SendToAll ("OnApplicationPause", true);
				Assert.NotEmpty (Prime31.EtceteraAndroid.Scheduled);
			}
		}
	}
}
