using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// App Reinvest - starts the era over from BitMiner v.25.0 for a permanent coin bonus, and
/// unlocks one reinvest item (a room upgrade with its own coin bonus) for each reinvest.
/// </summary>
public class AppReinvest : AppBase
{
	public static AppReinvest Instance;

	public UILabel LabelInfo;
	public UILabel LabelButton;

	/// <summary>
	/// Shown over the app when a reinvest unlocks an item.
	/// </summary>
	public GameObject _UnlockPanel;
	public UILabel LabelUnlock;

	// Reinvest items of the current era, in table order: item n needs n + 1 reinvests.
	private List<UpgradeEntry> _lItems = new List<UpgradeEntry>();

	public override void OnEnable()
	{
		base.OnEnable();

		_UnlockPanel.SetActive(false);
		UpdateInfo();
		MyAnalytics.DesignEvent("UI:Reinvest");
	}

	public override void Init()
	{
		base.Init();

		Instance = this;

		_UnlockPanel.SetActive(false);
		CreateItemList();
	}

	public void OnEraChange()
	{
		CreateItemList();
	}

	void CreateItemList()
	{
		_lItems.Clear();
		foreach (UpgradeEntry ue in GameDB.Instance._dbUpgrade)
		{
			if (ue.level != -1 || ue.slot == UpgradeSlot.Pet) continue;
			if (ue.row._era != (int)EraManager.currentEra) continue;

			PanelMain.Instance.SettingsDBLoadUpgrade(ue);
			_lItems.Add(ue);
		}
	}

	/// <summary>
	/// The coin bonus percent of the unlocked reinvest items, for example 20 for one lamp.
	/// </summary>
	public double GetUnlockedBonus()
	{
		double bonus = 0;
		foreach (UpgradeEntry ue in _lItems)
		{
			if (ue.isUnlocked)
			{
				bonus += ue.unlockBonus;
			}
		}
		return bonus;
	}

	void UpdateInfo()
	{
		PanelMain pMain = PanelMain.Instance;
		bool bReady = pMain._softwareVersion.Version >= 25.0f;

		string next = string.Empty;
		UpgradeEntry ueNext = NextLockedItem();
		if (ueNext != null)
		{
			next = string.Format("\n\nNext Unlock: [00FF00]{0}[FFFFFF] (+{1:N0}% Coin)", ueNext.name, ueNext.unlockBonus);
		}

		LabelInfo.text = string.Format("Reinvests: {0}\nReinvest Bonus: +{1:N0}% Coin\nUnlocked Items: +{2:N0}% Coin{3}\n\n{4}",
			pMain._StatReinvests, pMain._StatReinvests * GameVars.ResetBonus, GetUnlockedBonus(), next,
			bReady ? string.Format("Reinvest now for +{0}% more coin earning!", GameVars.ResetBonus)
				   : "Reach BitMiner v.25.0 to reinvest.");
		LabelButton.text = bReady ? "REINVEST!" : "v.25.0 NEEDED";
	}

	UpgradeEntry NextLockedItem()
	{
		foreach (UpgradeEntry ue in _lItems)
		{
			if (!ue.isUnlocked) return ue;
		}
		return null;
	}

	public void Click_Reinvest()
	{
		if (PanelMain.Instance._softwareVersion.Version < 25.0f)
		{
			SoundManager.PlaySound(SoundName.UIError);
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "NOT YET", "Upgrade your BitMiner to v.25.0 to reinvest.");
			return;
		}

		string msg = "Reinvesting starts this era over: your coins, investments and BitMiner go back to the start."
			+ string.Format("\n\nYou keep a permanent +{0}% coin bonus and unlock a new item!", GameVars.ResetBonus);

		PopupWindow.Instance.Show(PopupWindowStyle.Phone, "REINVEST", msg, "App-Icon-ReInvestBig",
			"NAH", string.Empty, "YES!", (btnID, btnStr) =>
			{
				if (btnID == 3)
				{
					DoReinvest();
				}
			});
	}

	void DoReinvest()
	{
		// The item is unlocked first, so the total bonus shown after the reset counts it.
		UpgradeEntry ueNew = UnlockItems(PanelMain.Instance._StatReinvests + 1);
		PanelMain.Instance.ResetGame(true);
		PanelMain.Instance.UpdateCoinBonuses();
		UpdateInfo();

		if (ueNew != null)
		{
			LabelUnlock.text = string.Format("UNLOCKED\n[00FF00]{0}[FFFFFF]\n+{1:N0}% Coin", ueNew.name, ueNew.unlockBonus);
			_UnlockPanel.SetActive(true);
		}
	}

	/// <summary>
	/// Unlocks the items that this many reinvests have earned, and returns the last one unlocked.
	/// </summary>
	UpgradeEntry UnlockItems(int reinvests)
	{
		UpgradeEntry ueLast = null;
		for (int i = 0; i < _lItems.Count && i < reinvests; i++)
		{
			if (_lItems[i].isUnlocked) continue;

			_lItems[i].isUnlocked = true;
			_lItems[i].Save();
			ueLast = _lItems[i];
		}
		return ueLast;
	}

	public void Click_UnlockPanelClose()
	{
		_UnlockPanel.SetActive(false);
	}
}
