using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// This is a clone of AppStorePets with slight modifications. It's not merged since it's easier to have them independent.
/// </summary>
public class AppStoreEvents : AppBase
{
	public static AppStoreEvents Instance;

	public enum EventID
	{
		/// <summary>
		/// Start and Christmas2015 share the value -500, so both names compare equal and the event
		/// list matches items whose level is -500.
		/// </summary>
		Start		= -500, // our start of event ID list
		Christmas2015 = -500, // -500ish for store events only. i like this weird number so I can visually separately eras from events. -300 = era #1, -200 = era #2, etc.
		/// <summary>
		/// While _CurrentEventID stays None, no level matches it in CreateItemList, so nothing is
		/// auto-unlocked.
		/// </summary>
		None		= -700, // a ID that means none has set off yet
	}

	public GameObject goMenuItem;
	public UIGrid gridMenu;
	public UILabel labelInfo;

	private List<MenuItemUpgrades> menuItems = new List<MenuItemUpgrades>();
	private EventID 				_CurrentEventID = EventID.None;
	private List<EventID> 			_AllEventIDs = new List<EventID>
	{
		EventID.Start,
	};


	public override void OnEnable()
	{
		// Skips base setup and sorting until the game DB is loaded, because menuItems is empty
		// before Init runs.
		if(!GameDB.isReady)
			return;

		base.OnEnable();
		ResortList();
		MyAnalytics.DesignEvent("UI:Store:Events");

		// Opening the app counts as seeing the new items, so the stored alert flag is cleared.
		MySettings.Save(SaveKeys.eventNewItems, false);
	}

	void ResortList()
	{
		// sort by owned first
		foreach(MenuItemUpgrades mi in menuItems)
		{
			// sort unlocked and paid items first...
			if(mi.ue.isUnlocked || mi.ue.row._hbcost > 0)
			{
				// The prefix is added only once, so calling this repeatedly does not stack
				// "AZ_AZ_".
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
	}

	// called after IAP store request music: buy, era lock, etc
	public void OnEraChange()
	{
		// cean our old objects created
		foreach(MenuItemUpgrades mi in menuItems)
		{
			Destroy(mi.gameObject);
			// The entry keeps its own list of menu items; removing this one stops the entry from
			// updating a destroyed object.
			mi.ue.menuItems.Remove(mi); // remove from master list by ref
		}

		menuItems.Clear();
		// Scroll position is reset before and after the rebuild so the new grid starts at the top.
		uiScrollView.ResetPosition();
		CreateItemList();
		uiScrollView.ResetPosition();
	}

	void CreateItemList()
	{
		GameObject go;
		MenuItemUpgrades mi;
		int ctr = 0;

		// pass in list to DB
		List<UpgradeEntry> dbUpgrades = PanelMain.Instance._ControllerGameDB._dbUpgrade;

		// The template must be active for its clones to come out active; it is hidden again after
		// the loop.
		goMenuItem.SetActive(true); // temp for cloning

		// make a filtered list of all the event items
		List<UpgradeEntry> filtered = new List<UpgradeEntry>();
		bool bNew = false;
		foreach(UpgradeEntry ue in dbUpgrades)
		{
			// not an event?
			if(!_AllEventIDs.Contains((EventID)ue.level))
				continue;

			// Load the saved unlock state first so the current-event check below sees persisted
			// progress.
			PanelMain.Instance.SettingsDBLoadUpgrade(ue); // load from settings (unlocked?)

			// is it untill but we are at the current event ID?
			if(!ue.isUnlocked && ue.level == (int)_CurrentEventID)
			{
				ue.isUnlocked = true;
				bNew = true;
				PanelMain.Instance.SettingsDBSaveUpgrade(ue); // save to settings (unlocked?)
			}

			// do not show locked items in events
			if(!ue.isUnlocked)
				continue;

			// Only unlocked event items are shown, so past events never appear locked.
			filtered.Add(ue);
		}


		foreach(UpgradeEntry ue in filtered)
		{
			go = QuameFen.ProperClone(goMenuItem, gridMenu.transform);
			go.name = string.Format("Event_Item {0:d3}", ctr);
			mi = go.GetComponent<MenuItemUpgrades>();

			menuItems.Add(mi);

			mi.storeType = MenuItemUpgrades.StoreType.Event;
			mi.isUnlockItem = false;

			mi.SetEntry(ue); // event item

			ctr++;
		}

		goMenuItem.SetActive(false);

		// The info label shows only when no event items exist.
		labelInfo.gameObject.SetActive(menuItems.Count == 0);

		// sort passive first?
		ResortList();

		// The alert flag is only ever set here, never cleared, so an earlier unread alert survives
		// a rebuild with nothing new.
		if(bNew)
			MySettings.Save(SaveKeys.eventNewItems, true);
	}

	public void CheckNewItemsAlert()
	{
		bool bNew = MySettings.Load(SaveKeys.eventNewItems, false);
		if(!bNew)
			return;

		// inform main store ;)
		BadgeEnable(true);
	}

	public override void BadgeEnable(bool enable)
	{
		base.BadgeEnable(enable);

		// if anyone calls us, we tell the main store app too cause "event" is never a menu item
		if(enable)
			AppStore.Instance.BadgeEnable(enable);
	}

	public override void Clicked(object item)
	{
		base.Clicked(item);

		// results in back button call that shows list from enter()
		AppUpgrades.Instance.Clicked(item);
	}
}
