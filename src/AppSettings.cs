/*
 * Drives the settings screen of the in-game phone: its toggles mirror the sound, notification and
 * email-reward managers, and its buttons restore purchases, reset the era, open the credits or run
 * debug helpers that rewrite game state. OnEnable always returns to the main page and copies each
 * manager's current state into its toggle, and each toggle handler then acts only when the toggle
 * and the manager disagree. Page switches go through OpenPage, which records the visible page in
 * _goLastPage and _currentPage so that the next switch can hide it and the static back-button
 * handler can return from the credits page.
 */
using UnityEngine;
using Prime31;
using Holoville.HOTween;
using Facebook.MiniJSON;
using GoogleFu;
using BitBillions;

public class AppSettings : AppBase
{
	#region VARIABLES
	public UIToggle _ToggleMusic;
	public UIToggle _ToggleSound;
	public UIToggle _ToggleNotifications;
	public UIToggle _ToggleRewards;
	public UILabel _LabelAppVersion;
	Color clrOnShadow;
	Color clrOffShadow;
	#endregion

	#region SINGLETON
	public static AppSettings Instance = null;
	#endregion

	private enum PageName
	{
		Main = 0,
		Credits,
	}
	public GameObject _MainPage;
	public GameObject _CreditsPage;
	PageName _currentPage = PageName.Main;
	GameObject _goLastPage;

	#region START

	//
	// void Awake
	//
	public void Awake()
	{
		Instance = this;
	}

	public override void OnEnable()
	{
		base.OnEnable ();

		// turning on pages
		_MainPage.SetActive (true);
		_CreditsPage.SetActive (false);
		_goLastPage = _MainPage;
		_currentPage = PageName.Main;

		// setting initial values
		_ToggleMusic.value = SoundManager.isMusicEnabled;
		_ToggleSound.value = SoundManager.isSoundEnabled;
		_ToggleNotifications.value = AppNotifications.isNotificationEnabled;
		_ToggleRewards.value = EmailRewards.isEnabled;
	}

	#endregion

	#region FUNCTIONS

	#region SOUND OPTIONS

	//
	// deciding behavior for how toggle music button
	//
	public void Click_MusicToggle()
	{
		// The toggle's value is compared with the manager's state, so MusicToggle flips music only
		// when they differ; when they already match, for example right after OnEnable copied the
		// state in, nothing happens.
		if (_ToggleMusic.value != SoundManager.isMusicEnabled)
		{
			SoundManager.Instance.MusicToggle();
		}
	}
	//
	// deciding behavior for how toggle sound button
	//
	public void Click_SoundToggle()
	{
		if (_ToggleSound.value != SoundManager.isSoundEnabled)
		{
			SoundManager.Instance.SoundToggle();
		}		
	}

	//
	// deciding behavior for how toggle notification button
	//
	public void Click_NotificationToggle()
	{
		if (_ToggleNotifications.value == AppNotifications.isNotificationEnabled)
		{
			return;
		}

		// On iOS 8 or later without a device token, turning notifications on is not applied
		// directly: the toggle is put back to off and the push-enable flow starts instead, while
		// turning them off in this state changes nothing.
		if (PanelMain.iOSMajorVersion >= 8 && !AppNotifications.isDeviceTokenAvailable)
		{
			if (_ToggleNotifications.value)
			{
				_ToggleNotifications.value = false;
				AppFreeStuff.Instance.StartPushEnable();
			}
		}
		else
		{
			AppNotifications.Instance.SetEnable(_ToggleNotifications.value);
		}
	}

	public void Click_TaskEmails()
	{
		if (_ToggleRewards.value != EmailRewards.isEnabled)
		{
			EmailRewards.Instance.ToggleEnable();
		}
	}
	//
	// Restoring Purchase
	//
	public void Click_RestorePurchases()
	{
		MyIAP.RestorePurchases();
		MySocial.SyncAchievementsManual();
	}
	#endregion

	//
	// Reseting Game
	//
	public void Click_ResetGame()
	{
		// From software version 25 the player is sent to the reinvest app instead, and the return
		// means no reset is offered at all in that case.
		if (PanelMain.Instance._softwareVersion.Version >= 25)
		{
			PopupWindow.Instance.Show (PopupWindowStyle.Phone, "REINVEST", "You qualify for Reinvesting!\n\nPlease go there instead.", "App-Icon-ReInvestBig", string.Empty, "GO!", string.Empty
			                           ,(a, b) => {
				SmartPhone.Instance.OpenExternalApp(BBAppSelection.Reinvest,-1);
			});
			return;
		}
		else if (PanelMain.Instance._softwareVersion.Version < 25)
		{
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "RESET WARNING", "If you reset this time era before reaching BitMiner v.25.0, you will not gain a Reinvest Bonus.");
		}

		string msg = string.Empty;
		msg += string.Format("Resetting allows you to start this time era over.\n\nYou will 'not' lose any Hyperbits or achievements.\n\n");
		msg += string.Format("Continue?");
		PopupWindow.Instance.Show(PopupWindowStyle.TallPhone, "CONFIRM RESET", msg ,"Achiev-Reset", "NAH"
		                          , string.Empty, "RESET!"
		                          , (btnID, str) => {
			// Only button id 3, which matches the third button text RESET!, calls
			// ResetGame(false); any other choice closes the popup without changes.
			if (btnID == 3)
			{
				PanelMain.Instance.ResetGame(false);
			}
		});
	}

	//
	// Credits
	//
	public void Click_Credits(GameObject sender)
	{
		PanelMain.Instance.HiddenHyperbit(SaveKeys.firstCreditsClick, sender);

		OpenPage (sender, PageName.Credits);
	}

	/// <summary>
	/// Returns true when the press was consumed, which happens only when the screen exists, is
	/// active and shows a page other than main, which it switches back to main; in every other case
	/// it returns false and does nothing.
	/// </summary>
	public static bool OnDeviceBackButtonPressed()
	{
		if (Instance == null)
			return false;
		if (Instance.gameObject.activeSelf == false)
			return false;
		if (Instance._currentPage != PageName.Main)
		{
			// A new empty GameObject serves as the tween origin, so the page grows from the world
			// origin. It is destroyed once the page has read its position.
			GameObject goOrigin = new GameObject();
			Instance.OpenPage(goOrigin, PageName.Main);
			GameObject.Destroy(goOrigin);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rebuilds a game state for a level from 0 to 25, and values outside that range return without
	/// changes. Free purchases and fast upgrades are switched on for the duration and switched back
	/// off at the end only if this method turned them on.
	/// </summary>
	public void DebugSetLevel(int lvlMax)
	{
		if (lvlMax < 0 || lvlMax > 25)
			return;
		
		bool backupFree = false;
		if (GameVars.Instance.DebugAllFree == false)
		{
			GameVars.Instance.DebugAllFree = true;
			GameVars.Instance.DebugFastUpgrade = true;
			backupFree = true;
		}

		foreach (InvestmentEntry e in GameDB.Instance._dbInvestments)
		{
			e.qty = 0;
			e.value = e.baseVal;
			e.price = e.basePrice;
			e.offlineLevel = 0;
			e.menuItem.UpdateItem();
		}
		if (lvlMax > 0)
		{
			// automatically buying for all products
			int i = 1; // start at 1 because no devices on 0's
			// Buys three of each investment in list order until lvlMax entries are done: i is 1
			// for the first entry and the pre-increment breaks once it passes lvlMax, so with
			// lvlMax 3 the first three entries are bought (i becomes 2, 3, 4) and the loop stops.
			foreach (InvestmentEntry e in GameDB.Instance._dbInvestments)
			{
				PanelMain.Instance.Inv_Buy(e);
				PanelMain.Instance.Inv_Buy(e);
				PanelMain.Instance.Inv_Buy(e);
				e.menuItem.UpdateItem();
				e.offlineLevel = 5;
				if (++i > lvlMax) // additional code needs updating if you update this
					break;
			}

			// upgrading software juice
			foreach (SoftwareEntry e in GameDB.Instance._dbVersions)
			{
				// Only the software entry whose Version equals lvlMax is bought; if none matches,
				// no software is bought.
				if (e.Version == lvlMax)
				{
					PanelMain.Instance.Software_Buy(e);
					break;
				}
			}

			PanelMain.Instance._currentHyperbit = 0;
			PanelMain.Instance._currentBTC = PanelMain.Instance._biPassiveBTCBase * 300;
		}
		else
		{
			PanelMain.Instance._currentHyperbit = 5;
			PanelMain.Instance._currentBTC = 0;
			PanelMain.Instance.Software_Buy(GameDB.Instance._dbVersions[0]);
		}
		
		// disabling all upgrades just so that we're not unlocking or purchasing them yet
		foreach (UpgradeEntry e in GameDB.Instance._dbUpgrade)
		{
			e._isActive = false;
			e._isUnlocked = false;
			e.UpdateMenuItems();
		}

		PanelMain.Instance.DebugReset();
		AppUpgrades.Instance.UpdateSoftwareDisplay();
		AppUpgrades.Instance.CheckNewUnlocks();
		PanelMain.Instance.HyperbitUpdate(false);
		if (backupFree)
		{
			GameVars.Instance.DebugAllFree = false;
			GameVars.Instance.DebugFastUpgrade = false;
		}

		GameVars.Instance.DebugStats = true;
		PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "DEBUG", "Level Set to " + lvlMax);
	}
	
	public void Submit_Level(UILabel label)
	{
		if (string.IsNullOrEmpty(label.text))
			return;
		if (AppUpgrades.Instance == null)
		{
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "DEBUG", "Please open Upgrades window at least once before running this.");
			return;
		}
		int amt = 0;
		if (int.TryParse(label.text, out amt))
		{
		}
	}

	public void Click_DebugNextDay()
	{
		PanelMain.Instance.DebugNextDay(false);
		SmartPhone.Instance.ClosePhone();
	}

	public void Submit_Hyperbit(UILabel label)
	{
		if (string.IsNullOrEmpty(label.text))
			return;
		
		long amt = 0;
		// Text that does not parse as a long is ignored; otherwise the hyperbit balance is
		// replaced outright rather than added to.
		if (long.TryParse(label.text, out amt))
		{
			PanelMain.Instance._currentHyperbit = amt;
			PanelMain.Instance.HyperbitUpdate ();
		}
	}

	public void Click_DebugAwardOffline()
	{
		PanelMain.Instance.OfflineAward (false, true);
	}
	
	public void Click_DebugAutoTapToggle()
	{
		// Cycles the auto-miner level through 0, 1, 2, 3, 4 and back to 0 (4 increments to 5,
		// which wraps), then saves it and shows it with one decimal, such as 2.0.
		if (++PanelMain.Instance._IAPAutoMinerLevel > 4)
		{
			PanelMain.Instance._IAPAutoMinerLevel = 0;
		}
		MySettings.Save(SaveKeys.IAPAutoMinerLevel, PanelMain.Instance._IAPAutoMinerLevel);
		string show = string.Format("Auto Miner Level: {0:0.0}", PanelMain.Instance._IAPAutoMinerLevel);
		PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "DEBUG", show);
	}

	public void Click_DebugSpawnRandom()
	{
		PanelMain.Instance.DebugSpawnRandom();
	}

	public void Click_DebugFastMode()
	{
		PanelMain.Instance.DebugFastModeToggle();
		// When fast mode ends up on, the auto-miner level is set to 2 in memory only; unlike the
		// auto-tap toggle, this value is not saved here.
		if (PanelMain.Instance._DebugFastMode)
			PanelMain.Instance._IAPAutoMinerLevel = 2;
		PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, string.Empty, "Fast Mode on: " + PanelMain.Instance._DebugFastMode);
	}

	//
	// UI Link Openings, it's clean this way
	//
	public void OpenCreditLink(CreditURLinkClick link)
	{
		string url = string.Empty;
		// Each credit entry maps to a link; an enum value without a case leaves url empty, and the
		// method returns without prompting.
		switch (link)
		{
		case CreditURLinkClick.QuameFen:url = "http://studio.example"; break;
		case CreditURLinkClick.Michael:url = "https://credits-a.example/"; break;
		case CreditURLinkClick.Tim:url = "https://credits-b.example/"; break;
		case CreditURLinkClick.Daniel:url = "http://credits-c.example/"; break;
		case CreditURLinkClick.John:url = "http://credits-d.example"; break;
		case CreditURLinkClick.DVG:url = "http://www.music.example/"; break;
		case CreditURLinkClick.Zalmevel:url = "http://www.publisher.example/"; break;
		case CreditURLinkClick.Whitaker:url = "http://credits-e.example/"; break;
		}
		if (string.IsNullOrEmpty(url))
			return;
		PanelMain.Instance.OpenExternalLinkPrompt (url);

	}
	
	public void Click_Credit_QuameFen()
	{
		OpenCreditLink (CreditURLinkClick.QuameFen);
	}

	public void Click_Credit_Michael()
	{
		OpenCreditLink (CreditURLinkClick.Michael);
	}

	public void Click_Credit_Tim()
	{
		OpenCreditLink (CreditURLinkClick.Tim);
	}

	public void Click_Credit_Daniel()
	{
		OpenCreditLink (CreditURLinkClick.Daniel);
	}

	public void Click_Credit_John()
	{
		OpenCreditLink (CreditURLinkClick.John);
	}

	public void Click_Credit_DVG()
	{
		OpenCreditLink (CreditURLinkClick.DVG);
	}

	public void Click_Credit_Whit()
	{
		OpenCreditLink (CreditURLinkClick.Whitaker);
	}

	public void Click_Credit_Zalmevel()
	{
		OpenCreditLink (CreditURLinkClick.Zalmevel);
	}

	public void Click_Credits_Back(GameObject sender)
	{
		OpenPage (sender, PageName.Main);
	}

	private void OnPageDoneAnimating()
	{
	}
	#region HTWEEN PAGES
	//
	// Opening Pages
	//
	private void OpenPage(GameObject sender, PageName page)
	{
		_currentPage = page;

		HOTween.Kill("_SpinPageAnimation");

		GameObject newPage = null;
		switch (page)
		{
		case PageName.Main: newPage = _MainPage; break;
		case PageName.Credits: newPage = _CreditsPage; break;
		}

		_goLastPage.SetActive(false);
		_goLastPage = newPage;

		newPage.SetActive(true);
		// The new page starts at the sender's world position with zero scale, then tweens over 0.5
		// seconds to local position zero and full scale, so it grows out of the clicked object.
		newPage.transform.position = sender.transform.position;
		newPage.transform.localScale = new Vector3(0f, 0f, 0f);

		HOTween.To (newPage.transform, 0.5f,
		            new TweenParms().Prop ("localPosition", new Vector3 (0, 0, 0))
		            .Prop ("localScale", new Vector3 (1f, 1f, 1f))
		            .Ease(EaseType.EaseOutQuint)
		            .Id("_SpinPageAnimation")
		            .OnComplete(() => {OnPageDoneAnimating();} )
		            );

	}

	#endregion
	#endregion
}
