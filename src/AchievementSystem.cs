/*
 * Shows queued achievement and task pop-ups and decides when each achievement tier unlocks. Game
 * events call the On* and Do_* checks, which compare game stats with each achievement's
 * RequiredInts and call StandardUnlock or QuietUnlock; both go through UnlockActual. UnlockActual
 * advances the tier, records it, reports it to analytics, and can queue a banner through Show.
 * ShowNext dequeues one entry at a time into the crPopupWindowAnimate coroutine, and CloseWindow
 * (from a tap or the timeout) hides it and pulls the next. The isVisible flag, the shared lEntries
 * queue and currentEntry tie these steps together, so only one pop-up is on screen at once.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Numerics;

public class AchievementSystem : MonoBehaviour {

	public GameObject _goParent;
	public UILabel _LabelContents;
	public UISprite _Icon;
	public UILabel _LabelTitle;
	public UISprite _WindowBG;

	[System.NonSerialized]
	public bool isVisible = false;
	public static bool isBadgeVisible;
	System.Action aDone;

	/// <summary>
	/// One queued pop-up: the text, an optional callback run when it is tapped, and whether it
	/// shows as a completed task instead of an achievement.
	/// </summary>
	public class AchvEntry {
		public string name;
		public System.Action action;
		public bool bTask;
	}
	AchvEntry currentEntry;
	/// <summary>
	/// Pending pop-ups; the head is shown next, and ShowTask and SaveForLater insert at the front
	/// to jump the queue.
	/// </summary>
	List<AchvEntry> lEntries = new List<AchvEntry>();
	
	public static AchievementSystem Instance = null;
	BoxCollider boxCollider;
	void Awake() {
		Instance = this;
		boxCollider = GetComponent<BoxCollider>();
		// The collider stays off until a pop-up is shown, so taps reach OnPress only while a
		// window is up.
		boxCollider.enabled = false;
	}
	
	void OnPress(bool isDown) {
		if (isDown) {
			// Ignores a press unless the idle timer has passed the fast-tap threshold or the phone
			// UI is open, so a tap meant for the game doesn't open the pop-up.
			if ((PanelMain.Instance._timeIdleTimer > GameVars.MinTimeIgnoreFastTaps) || SmartPhone.Instance.isPhoneOpen) {
				Clicked();
			}
		}
	}
	
	void Start() {
		_goParent.SetActive(false);
	}

	public void DebugTestUnlock(AchievementType type, bool bQuiet = false, bool bRelock = false) {			
		var mi = FindAchievementByType(type);
		if (mi== null) { return; }
		if (bRelock) { mi.DebugLock(); }
		if (mi.tierUnlocked >= mi.tierTotal) {
			return;
		}
		if (bQuiet) {
			QuietUnlock(mi);
		} else {
			StandardUnlock(mi);
		}
	}
	
	void Debug_UnlockEverything() {
		foreach (var mi in AppAchievements.Instance.lItems) {
			if (!mi.isUnlocked) {
				StandardUnlock(mi);
			}
		}
	}
	public void Debug_LockEverything() {
		foreach (var mi in AppAchievements.Instance.lItems) {
			if (mi.isUnlocked) {
				mi.DebugLock();
			}
		}
	}
	
	public void SyncEverything()
	{
		// does a full check of all achievements
		// to make sure they're unlocked on load
		
		// special software ones of course
		OnSoftwarePurchase();
		
		// now the normal ones...
		OnUpgradeInv();
		OnBoxOpen();
		OnLoseInvestment();
		OnResetGame();
		
		// bStartup is true here so OnPurchase skips CheckPurchaseCounts for each investment; it
		// runs once below instead.
		foreach (InvestmentEntry ie in GameDB.Instance._dbInvestments) {
			OnPurchase(ie, true);
		}

		CheckPurchaseCounts();

		PanelMain.Instance.UpdateCoinBonuses();
	}


	/// <summary>
	/// Tasks go to the front of the queue and, unlike Show, are never dropped by the size cap.
	/// </summary>
	public void ShowTask(string name, Action action = null)
	{		
        if (TimeTravelSequence.isTraveling) {
            return;
        }
		AchievementSystem.AchvEntry ae = new AchievementSystem.AchvEntry();
		ae.name = name;
		ae.action = action;
		ae.bTask = true;
		Instance.lEntries.Insert(0, ae);
		Instance.ShowNext();		
	}

	// display a little pop-up...
	public void Show(string name, Action action = null)
	{		
        if (TimeTravelSequence.isTraveling) {
            return;
        }

		AchievementSystem.AchvEntry ae = new AchievementSystem.AchvEntry();
		ae.name = name;
		ae.action = action;
		
		// Once more than five entries are waiting, new achievement banners are discarded.
		if(lEntries.Count> 5){
			return;
		}
		
		Instance.lEntries.Add(ae);
		Instance.ShowNext();
	}
	
	public void ShowNext() {
		// Does nothing while a pop-up is showing; CloseWindow calls back here to advance the
		// queue.
		if (isVisible || lEntries.Count == 0) { return; }
		
		AchievementSystem.AchvEntry ae = lEntries[0]; lEntries.Remove(ae);
		StartCoroutine(crPopupWindowAnimate(ae));
	}
	
	IEnumerator crPopupWindowAnimate(AchievementSystem.AchvEntry ae) {
		_WindowBG.spriteName = "Container-PopupSimple" + EraManager.spriteSuffix;
		boxCollider.enabled = true;
		aDone = ae.action;
		currentEntry = ae;
		isVisible = true;
		// Starts 150 units below its resting spot and slides up to -370 over one second.
		_goParent.transform.localPosition = new Vector3(0, -520, 0);
		_goParent.SetActive(true);
		_LabelContents.text = ae.name;
		if (ae.bTask) {
			_LabelTitle.fontSize = 28;
			_LabelTitle.text = "TASK COMPLETE!";
			_Icon.spriteName = "CheckBox_Check";
			_Icon.transform.localPosition = new Vector3(-200,38,0);
			_Icon.transform.localScale = new Vector3(3,3,1);
		} else {
			_LabelTitle.fontSize = 24;
			_LabelTitle.text = "ACHIEVEMENT UNLOCKED!";
			_Icon.spriteName = "Icon-Achievement";
			_Icon.transform.localPosition = new Vector3(-213,29,0);
			_Icon.transform.localScale = new Vector3(2,2,1);
			SoundManager.PlaySound(SoundName.fanfare1, 1f, 1f);
		}
		
		HOTween.Kill(_goParent.transform);
		HOTween.To(_goParent.transform, 1,new TweenParms()
        .Prop("localPosition", new Vector3(0, -370, 0), false)
        .Ease(EaseType.EaseOutQuint)
        .OnComplete( () => {
			} )
        );
		
		// Auto-closes after four seconds; a tap first calls CloseWindow, whose StopAllCoroutines
		// ends this wait.
		yield return new WaitForSeconds(4);
		if (isVisible) {
			CloseWindow(false, true);
		}
		
		
	}
	
	public void ClearQueueAndClose() {
		if (isVisible) {
			CloseWindow(false, false);
		}
		lEntries.Clear();
	}
	
	public void CloseWindow(bool bSave = false, bool bShowNext = true) {
		if (!isVisible) { return; }
		// Stops the auto-close coroutine so it can't close the next pop-up early.
		StopAllCoroutines();
		boxCollider.enabled = false;
		HOTween.Kill(_goParent.transform);
		HOTween.To(_goParent.transform, 1,new TweenParms()
        .Prop("localPosition", new Vector3(0, -520, 0), false)
        .Ease(EaseType.EaseOutQuint)
        .OnComplete( () => {
			// Hides the window only after the slide-out finishes, so it stays visible while it
			// moves.
			_goParent.SetActive(false);
			} )
        );
		
		isVisible = false;
		// bSave puts the current entry back at the head for later instead of advancing; otherwise
		// bShowNext starts the next entry at once.
		if (bSave) {
			SaveForLater(currentEntry);
		} else if (bShowNext) {
			ShowNext();
		}
	}
	
	void SaveForLater(AchvEntry ae) {
		if (ae != null) {
			lEntries.Insert(0, ae);
		}
	}
	
	public void Clicked() {
		if (aDone != null) {
			aDone();
		}
		if (currentEntry != null) {
			// Opens the matching phone app only when the phone is open in full mode with no popup,
			// unlock panel or task block, or when the main panel allows an item to spawn.
			if(
				(SmartPhone.Instance.isPhoneOpen && ! SmartPhone.Instance.isPreviewMode && !PopupWindow.Instance.isVisible 
			   			&& !AppReinvest.Instance._UnlockPanel.gameObject.activeInHierarchy && TaskSystem.Instance.AllowItems())
				|| PanelMain.Instance.GeneralSpawnItemCheck(true)
			){
				if (currentEntry.bTask) {
					SmartPhone.Instance.OpenExternalApp(BBAppSelection.Tasks);
				} else {
					SmartPhone.Instance.OpenExternalApp(BBAppSelection.Achievements);
				}
			}
		}
		
		// The window always closes and advances the queue, whether or not an app opened.
		CloseWindow(false, true);
	}
	
	public void OnPurchase(InvestmentEntry ie, bool bStartup = false) {
		// find out what we've unlocked
		foreach (var mi in AppAchievements.Instance.lItems) {
			if (mi.type == AchievementType.INV && mi.level == ie.level) {
				// found the one...
				if (mi.tierUnlocked >= mi.tierTotal) {
					continue;
				}
				// Unlocks tiers one by one while the owned quantity meets the next threshold. With
				// RequiredInts {1,10,25}, qty 12 and no tiers yet, it unlocks tiers 1 and 2 and
				// stops at 25.
				while (ie.qty >= mi.RequiredInts[mi.tierUnlocked]) {
					StandardUnlock(mi);
					if (mi.tierUnlocked >= mi.tierTotal) { break; }
				}
				// Only the first INV achievement matching this investment's level is checked.
				break;
			}
		}
		// run our second check...
		if (!bStartup) {
			CheckPurchaseCounts();
		}
	}
	
	/// <summary>
	/// Each BUYX tier needs every investment to reach that tier's quantity. The first investment
	/// below it ends the check, and if there are no investments at all, every remaining tier
	/// unlocks.
	/// </summary>
	void CheckPurchaseCounts() {
		var mi = FindAchievementByType(AchievementType.BUYX);
		if (mi == null) { return; }
		while (mi.tierUnlocked < mi.tierTotal) {
			int i = mi.RequiredInts[mi.tierUnlocked];
			foreach (var ie in GameDB.Instance._dbInvestments) {
				if (ie.qty < i) {
					return;
				}
			}
			StandardUnlock(mi);
		}
	}

	public MenuItemAchieve FindAchievementByType(AchievementType type) {
		foreach (var mi in AppAchievements.Instance.lItems) {
			if (mi.type == type) {
				return mi;
			}
		}
		
		D.LogW("FindAchievementByType Missing: {0}", type);
		return null;
	}
	
	public void OnUpgradeInv() {
		var mi = FindAchievementByType(AchievementType.MAXUPGR);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }
		foreach (var ie in GameDB.Instance._dbInvestments) {
			// All investments must have offlineLevel 5 or more for the single unlock.
			if (ie.offlineLevel < 5) {
				return;
			}
		}
		StandardUnlock(mi);
		
	}
	
	public void OnSoftwarePurchase() {
		Do_MINEVER();
		Do_ULESS50();
		Do_STARTER();
	}
	
	void Do_ULESS50() {
		// Unlocks only when the software version is at least 25 and this session has used 101 or
		// fewer mining taps.
		if (PanelMain.Instance._softwareVersion.Version < 25f || PanelMain.Instance._StatMiningTapsThisSession > 101) { return; }
		
		var mi = FindAchievementByType(AchievementType.ULESS50);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }	
		
		StandardUnlock(mi);
	}
	
	void Do_STARTER() {
		// roomChanged is set to 1 by OnSwitchRoomItem, so this unlocks only if the room was never
		// changed.
		int roomChanged = MySettings.LoadMigratePP ("roomChanged", SaveKeys.roomChanged, 0);
		if (PanelMain.Instance._softwareVersion.Version < 25f || roomChanged != 0) { return; }

		var mi = FindAchievementByType(AchievementType.STARTER);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }	

		StandardUnlock(mi);
	}
	
	void Do_MINEVER() {
		var mi = FindAchievementByType(AchievementType.MINEVER);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }	
		// Tiers compare the software version with RequiredInts, unlocking as many as the current
		// version passes.
		while (PanelMain.Instance._softwareVersion.Version >= mi.RequiredInts[mi.tierUnlocked]) {
			StandardUnlock(mi);
			if (mi.tierUnlocked >= mi.tierTotal) { return; }
		}
	}
	
	public void OnBoxOpen() {
		var mi = FindAchievementByType(AchievementType.BOXES);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }
		while (PanelMain.Instance._StatBoxesOpen >= mi.RequiredInts[mi.tierUnlocked]) {
			D.Log("Boxes {0} >= {1}", PanelMain.Instance._StatBoxesOpen, mi.RequiredInts[mi.tierUnlocked]);
			StandardUnlock(mi);
			if (mi.tierUnlocked >= mi.tierTotal) { return; }
		}
	}
	
	/// <summary>
	/// Unlocks without a banner or social report. ULESS50 and STARTER also unlock time travel here.
	/// </summary>
	public void QuietUnlock(MenuItemAchieve mi) {
		D.LogD("Achievement QuietUnlock Synced: {0}", mi.row._description);
		UnlockActual(mi, false, false);
		if (mi.type == AchievementType.ULESS50 || mi.type == AchievementType.STARTER) {
			PanelMain.Instance.TimeTravelUnlock("Sync Achievement ULESS50 or STARTER");
		}
	}
	
	public void StandardUnlock(MenuItemAchieve mi) {
		UnlockActual(mi, true, true);
	}
	
	void ReportToAnalytics(MenuItemAchieve mi) {
		// NUM and INV unlocks are not logged. Other types log an "era_type" string with the new
		// tier number.
		if ((mi.type == AchievementType.NUM) || (mi.type == AchievementType.INV)) {
			return;
		}
		string s = string.Format ("{0}_{1}", EraManager.currentEra.ToString(), mi.type.ToString());
		MyFlurry.LogEvent (FlurryEvent.Achievement, FlurryParams.Type, s, FlurryParams.Tier, mi.tierUnlocked.ToString());
	}
	
	void UnlockActual(MenuItemAchieve mi, bool bShowBanner, bool bReportToGC) {
		if (mi.tierUnlocked >= mi.tierTotal) {
			D.LogW("StandardUnlock - Trying to unlock more tiers than exist! {0}", mi.row._description);
			return;
		}
		// The tier is raised before the banner, so Names[tierUnlocked-1] is the name of the tier
		// just reached.
		mi.tierUnlocked++;
		mi.Unlock();

		AppAchievements.OnUnlock(mi);

		ReportToAnalytics(mi);
		if (bShowBanner) {
			Show(mi.Names[mi.tierUnlocked-1]);
		}

		if (bReportToGC) {
			MySocial.ReportAchievement(mi.type);
		}
	}
	
	public void OnSecondCheck() {
		foreach (var mi in AppAchievements.Instance.lItems) {
			// Skips achievements whose tiers are all unlocked; the others are checked against the
			// current stat for their next tier.
			if (mi.isUnlocked && mi.tierUnlocked >= mi.tierTotal) { continue; }
			switch (mi.type) {
				case AchievementType.MINETAPS:
					if (PanelMain.Instance._StatMiningTapsAllTime >= mi.RequiredInts[mi.tierUnlocked]) {
						StandardUnlock(mi);
					}
					break;
				case AchievementType.MAXBAL:
					// The MAXBAL target depends on the era: one bronto bit in Modern, ten in
					// Prehistoric and Futuretopia, and the game's biggest number in any other era.
					BigInteger biAmt = PanelMain.Instance._biBiggestNumberInGame;
					switch (EraManager.currentEra) {
					case GameEra.Modern:
						biAmt = PanelMain.Instance._biOneBrontoBit;
						break;
					case GameEra.Prehistoric:
					case GameEra.Futuretopia:
						biAmt = PanelMain.Instance._biTenBrontoBit;
						break;
					}

					if (PanelMain.Instance._currentBTC >= biAmt) {
						StandardUnlock(mi);
					}
					break;
				case AchievementType.NUM:
					if (PanelMain.Instance._currentBTC >= mi.biRequired) {
						StandardUnlock(mi);
					}
					break;
				case AchievementType.LUCKY:
					TimeSpan t = TimeSpan.FromSeconds(PanelMain.Instance._StatTimeOnlinePlayed);
					// Unlocks on a 1-in-20000 roll per check, or once 20 hours of online play have
					// built up.
					if (UnityEngine.Random.Range(0,20000) == 1 || t.TotalHours >= 20) {
						StandardUnlock(mi);
					}
					break;
			}
		}
	}
	
	public void OnLoseInvestment() {
		var mi = FindAchievementByType(AchievementType.LOSE5);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }
		while (PanelMain.Instance._StatLoseInvestment >= mi.RequiredInts[mi.tierUnlocked]) {
			StandardUnlock(mi);
			if (mi.tierUnlocked >= mi.tierTotal) { return; }
		}
	}
	
	public void OnResetGame() {
		var mi = FindAchievementByType(AchievementType.RESETX);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }
		while (PanelMain.Instance._StatReinvests >= mi.RequiredInts[mi.tierUnlocked]) {
			D.Log("_StatResetsWithBonus {0} >= {1}", PanelMain.Instance._StatReinvests, mi.RequiredInts[mi.tierUnlocked]);
			StandardUnlock(mi);
			if (mi.tierUnlocked >= mi.tierTotal) { return; }
		}
	}
	
	public void OnSwitchRoomItem(UpgradeEntry ue) {
		if (ue.slot == UpgradeSlot.Room) {
			// Any room change is saved, even when it does not lead to the MOVEDT achievement.
			MySettings.Save(SaveKeys.roomChanged, 1);
			D.Log("Room Changed!");
		}
		// In each known era, only the era's own move item can lead to the achievement; other eras
		// skip this check.
		switch (EraManager.currentEra) {
			case GameEra.Modern:
				if (ue.icon != "IconUp-MoveToCity") { return; }
				break;
			case GameEra.Prehistoric:
				if (ue.icon != "IU_Era2_TreetopEstates") { return; }
				break;
			case GameEra.Futuretopia:
				if (ue.icon != "IU_Era3_AsteroidEstate") { return; }
				break;			
		}
		var mi = FindAchievementByType(AchievementType.MOVEDT);
		if (mi == null) { return; }
		if (mi.tierUnlocked >= mi.tierTotal) { return; }
		// MOVEDT also needs the player to own none of any investment.
		foreach (var ie in GameDB.Instance._dbInvestments) {
			if (ie.qty > 0) {
				D.Log("owns {0} > 0", ie.name);
				return;
			}
		}
		StandardUnlock(mi);
	}
	
	/// <summary>
	/// Cached on the first call so each tap-rate report doesn't search the list again.
	/// </summary>
	MenuItemAchieve miTapFast;
	int _tapFastTimes = 0;
	public void OnTapsPerSecond(float tapsPerSec) {
		if (miTapFast == null) {
			miTapFast = FindAchievementByType(AchievementType.TAPFAST);
		}
		if (miTapFast == null) { return; }
		if (miTapFast.tierUnlocked >= miTapFast.tierTotal) { return; }
		
		var minTapsPerSec = GameVars.TapFastPerSec;
		
		// Needs five reports in a row at or above the threshold; any slower report resets the
		// count to zero.
		if (tapsPerSec >= minTapsPerSec) {
			_tapFastTimes++;
			if (_tapFastTimes >= 5) {
				StandardUnlock(miTapFast);	
			}
		} else {
			_tapFastTimes = 0;
		}		
	}
	
	public static void BadgeEnable(bool enable) {
		// Acts only on a change. Turning the badge on is refused while the achievements app is
		// active.
		if (enable != isBadgeVisible) {
			if (AppAchievements.Instance.gameObject.activeInHierarchy && enable) {
				// don't allow
				return;
			}
			isBadgeVisible = enable;			
			PanelMain.Instance.BadgeSetStatus();
		}
	}

	public double GetAwardBonuses() {
		if (AppAchievements.Instance == null || AppAchievements.Instance.lItems == null) { return 0d; }

		double d = 0d;
		foreach (var mi in AppAchievements.Instance.lItems) {			
			// Each achievement adds the bonus of its highest unlocked tier as a fraction. Bonuses
			// of 5 and 10 give 0.15 returned and 15 stored in _currentBonusTotal.
			if (mi.tierUnlocked > 0 && mi.hasBonus) {
				var rb = mi.RewardBonuses[mi.tierUnlocked-1];
				if ( rb > 0 ) {
					d += (mi.RewardBonuses[mi.tierUnlocked-1] / 100f);
				} 
			}
		}
		
		_currentBonusTotal = d * 100d;

		return d;
	}

	public static double _currentBonusTotal = 0d;
	

}
