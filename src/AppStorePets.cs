using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AppStorePets : AppBase
{
	public static AppStorePets Instance;

	// UpgradeEntry._id2 from .csv file
	public enum PetIDs
	{
		/// <summary>
		/// Values must match UpgradeEntry row _id2 from the data file; changing one breaks
		/// UnlockPet, GetItemByID and the cat checks.
		/// </summary>
		Dog				= 1,
		Cat				= 2,
		Chinchilla		= 3,
		TRex			= 4,
		BlingBot		= 5,
		Android			= 6,
		Hedo			= 7,
		MiniTM			= 8,
	}

	public GameObject goMenuItem;
	public UIGrid gridMenu;

	private List<MenuItemUpgrades> menuItems = new List<MenuItemUpgrades>();

	public override void OnEnable()
	{
		// when enabing, the main store cat buy asks to open us at game startup;
		// so if we are not ready, do not ask to ResortList since we are uninit
		if(!GameDB.isReady)
			return;

		base.OnEnable();
		ResortList();
		MyAnalytics.DesignEvent("UI:Store:Pets");
	}

	void ResortList()
	{
		// sort by owned first
		foreach(MenuItemUpgrades mi in menuItems)
		{
			// sort unlocked and paid items first...
			if(mi.ue.isUnlocked || mi.ue.row._hbcost > 0)
			{
				if(!mi.gameObject.name.StartsWith("AZ_"))
					mi.gameObject.name = "AZ_"+mi.gameObject.name; // this should sort it first when in A-Z mode
			}
		}

		gridMenu.repositionNow = true;
	}

	// called by app at startup using dictionary and UpgradeEntry.cs
	public override void Init()
	{
		base.Init();

		Instance = this;

		CreateItemList();

		// unlock the cat prematurely so to not confuse them to buy it again on iOS only
		if(PanelMain.Instance._IAPCat)
			UnlockPet(PetIDs.Cat, true);
	}

	// called after IAP store request music: buy, era lock, etc
	public void OnEraChange()
	{
		// cean our old objects created
		foreach(MenuItemUpgrades mi in menuItems)
		{
			Destroy(mi.gameObject);
			mi.ue.menuItems.Remove(mi); // remove from master list by ref
		}

		menuItems.Clear();
		uiScrollView.ResetPosition();
		CreateItemList();
		uiScrollView.ResetPosition();
	}

	// this is called by the pet manager to check for bonuses and is unused for now
	public double GetUnlockedBonus()
	{
		double bonus = 0;

		foreach(MenuItemUpgrades mi in menuItems)
		{
			if(mi.ue.isUnlocked)
			{
				bonus += mi.ue.unlockBonus;
			}
		}

		return bonus;
	}

	/// <summary>
	/// Returns true only if a matching pet was still locked; an already unlocked or unknown id
	/// gives false with no popup.
	/// </summary>
	public bool UnlockPet(PetIDs id, bool bSilent = false)
	{
		foreach(MenuItemUpgrades mi in menuItems)
		{
			if(mi.ue.row._id2 == (int)id && !mi.ue.isUnlocked) // not found problem?
			{
				mi.ue.isUnlocked = true;
				mi.ue.Save();

				// Sorting is skipped while hidden; OnEnable sorts again when the app opens.
				if(gameObject.activeInHierarchy)
					ResortList();

				if(bSilent)
					return true;

				SoundManager.PlaySound(SoundName.fanfare2, 1f, 1f);

				PopupWindow.Instance.Show(
					PopupWindowStyle.RoomUpgrade, 
					"UNLOCKED PET", 
					"Congratulations!!! You have unlocked a new pet:\n[00FF00]" + mi.ue.name + "[FFFFFF]\n\nYou can now SWITCH to it from the Pet Store!", 
					mi.ue.icon, 
					"BACK", 
					string.Empty, 
					"GO!", 
					delegate(int btnID, string btn)
					{
						// Button 3 is the "GO!" button in this popup.
						if(btnID == 3)
						{
							PanelMain.Instance.StartCoroutine(OpenPetStoreCR());
						}
					});

				return true;
			}
		}

		return false;
	}

	IEnumerator OpenPetStoreCR()
	{
		// Waits for the popup to close so the store app does not open beneath it.
		while(PopupWindow.Instance.isVisible)
		{
			yield return new WaitForEndOfFrame();
		}

		// clicked GO button, open store app
		SmartPhone.Instance.OpenExternalApp(BBAppSelection.StorePets);
	}

	void CreateItemList()
	{
		GameObject go;
		MenuItemUpgrades mi;
		int ctr = 0;

		// pass in list to DB
		List<UpgradeEntry> dbUpgrades = PanelMain.Instance._ControllerGameDB._dbUpgrade;

		goMenuItem.SetActive(true); // temp for cloning

		// make a filtered list of all the pets
		List<UpgradeEntry> filtered = new List<UpgradeEntry>();
		foreach(UpgradeEntry ue in dbUpgrades)
		{
			// not a pet slot?
			if(ue.slot != UpgradeSlot.Pet)
				continue;

			filtered.Add(ue);
		}


		foreach(UpgradeEntry ue in filtered)
		{
			go = QuameFen.ProperClone(goMenuItem, gridMenu.transform);
			go.name = string.Format("Unlock_Item {0:d3}", ctr);
			mi = go.GetComponent<MenuItemUpgrades>();

			menuItems.Add(mi);

			mi.storeType = MenuItemUpgrades.StoreType.Pet;
			mi.isUnlockItem = true;

			mi.SetEntry(ue); // pet item

			// this is added. don't forget
			PanelMain.Instance.SettingsDBLoadUpgrade(ue);

			ctr++;
		}

		goMenuItem.SetActive(false);

		// sort passive first?
		ResortList();
	}

	public override void Clicked(object item)
	{
		base.Clicked(item);

		// check special purchase items first -- CAT
		MenuItemUpgrades mi = (MenuItemUpgrades)item;
		// Locked pets with a hyperbit cost are bought here; everything else goes to the upgrades
		// screen.
		if(!mi.ue.isUnlocked && mi.ue.row._hbcost > 0)
		{
			BuyPet( mi );
			return;
		}

		// result in back button call that shows list from enter()
		AppUpgrades.Instance.Clicked(item);
	}

	void BuyPet(MenuItemUpgrades mi)
	{
		// do we have enough?
		if(!PanelMain.Instance.HyperbitCheck(mi.ue.row._hbcost, true, IAPSource.Pets))
			return;

		// spend it silently
		if(!PanelMain.Instance.HyperbitSpend(PanelMain.HyperbitSpendType.Pet, mi.ue.row._hbcost, true, mi.LabelHB.gameObject))
			return;

		// give this new pet!!!
		OnPetPurchased(mi);
	}

	// called by main menu cat store app when iap is purchased, bypass animations
	public void OnCatIAPPurchased()
	{
		// find the cat item
		MenuItemUpgrades mi = GetItemByID(PetIDs.Cat);

		OnPetPurchased(mi);
	}

	public void OnPetPurchased(MenuItemUpgrades mi)
	{
		// cat special custom save version
		if(mi.ue.row._id2 == (int)PetIDs.Cat)
		{
			// The IAPCat flag guards against granting the cat twice, so a repeat purchase call
			// changes nothing.
			if(PanelMain.Instance._IAPCat)
				return;

			MySettings.Save(SaveKeys.IAPCat, true);
			PanelMain.Instance._IAPCat = true;
		}

		mi.ue.isUnlocked = true;
		mi.ue.Save();

		// rebuild entire list of unlock items to move this to top
		ResortList();
		
		// Coin bonuses are recalculated after the unlock is saved so the pet's bonus is counted.
		PanelMain.Instance.UpdateCoinBonuses();
	}

	public void Debug_LockPet(PetIDs petID)
	{
		if(petID == PetIDs.Cat)
		{
			// must set this first so the hyperbit spend save doesn't revert us back to owning
			PanelMain.Instance._IAPCat = false;
			MySettings.Save(SaveKeys.IAPCat, false);
		}

		MenuItemUpgrades mi = GetItemByID(petID);
		mi.ue.isUnlocked = false;
		mi.ue.Save();

		// reset A-Z in case sorting cares
		mi.gameObject.name = mi.gameObject.name.Replace("AZ_", string.Empty);

		ResortList();

		// killers in three comes in as 1x multi, then bonus from room achievement, and then most important: hyperbit upgrades!!!
		PanelMain.Instance.UpdateCoinBonuses();
	}

	void UpdateItemByID(PetIDs petID)
	{
		foreach(MenuItemUpgrades mi in menuItems)
		{
			if(mi.ue.row._id2 == (int)petID)
			{
				mi.UpdateItem();
				break;
			}
		}
	}

	MenuItemUpgrades GetItemByID(PetIDs petID)
	{
		foreach(MenuItemUpgrades mi in menuItems)
		{
			if(mi.ue.row._id2 == (int)petID)
			{
				return mi;
			}
		}

		return null;
	}
}
