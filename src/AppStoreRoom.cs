using UnityEngine;
using System.Collections.Generic;

public class AppStoreRoom : AppBase
{
	public static AppStoreRoom Instance;

	public GameObject goMenuItem;
	public UIGrid gridMenu;

	private List<MenuItemStoreRoom> lMenuItems = new List<MenuItemStoreRoom>();

	public override void OnEnable()
	{
		base.OnEnable();

		UpdateItems();
	}

	public override void Init()
	{
		base.Init();

		Instance = this;
		goMenuItem.SetActive(false);

		gridMenu.repositionNow = true;
	}

	public void ClickedHb(object item)
	{
		MenuItemStoreRoom mi = (MenuItemStoreRoom)item;

		// Owned items ignore hyperbit clicks so currency is never spent twice.
		if(mi.isOwned)
			return;

		switch(mi.type)
		{
		case StoreRoomItem.Cat:
			BuyCatHb(mi);
			break;
		}
	}

	public void ClickedIAP(object item)
	{
		MenuItemStoreRoom mi = (MenuItemStoreRoom)item;
		
		if(mi.isOwned)
		{
			AppUpgrades.Instance.ExternalSwitch(AppUpgrades.ExternalItemType.cat);
			mi.UpdateItem(); // fresh owner state
			return;
		}

		switch(mi.type)
		{
		case StoreRoomItem.Cat:
			BuyCatIAP(mi);
			break;
		}
	}

	void BuyCatHb(MenuItemStoreRoom mi)
	{
		// do we have enough?
		if(!PanelMain.Instance.HyperbitCheck(mi.Hyperbits, true, IAPSource.Pets))
			return;
		
		// spend it silently
		if(!PanelMain.Instance.HyperbitSpend(PanelMain.HyperbitSpendType.Cat, mi.Hyperbits, true, mi.LabelPriceHb.gameObject))
			return;

		// give this new pet!!!
		OnCatPurchased();
	}

	void BuyCatIAP(MenuItemStoreRoom mi)
	{
		// The disabled check comes before the free check, so disabling wins when both are set.
		if(GameVars.Instance.DebugIAPDisabled)
		{
			PopupWindow.Instance.ShowIAPDisabled();
			return;
		}

		if(GameVars.Instance.DebugIAPFree)
		{
			// debug IAP for sound test, etc
			string s = string.Format("Buy {0}?\n\nNOTE: IAP is free in this build.",
			                         mi.Name.text);
			
			PopupWindow.Instance.Show(
				PopupWindowStyle.Phone, "DEBUG", s, string.Empty, "NO", string.Empty, "YES!",
				delegate(int btnID, string btn)
				{
					// Button 3 is the "YES!" button; "NO" does nothing.
					if(btnID == 3)
					{
						OnCatPurchased();
					}
				});
			
			return;
		}

		
		// trigger IAP request!
		MyIAP.PurchaseSku(IAPsku.Sku_Cat, IAPSource.Pets);
	}

	// our MyIAPThing will call this after purchase success event / cedits added so we don't have multiple places to do this
	public void OnCatPurchased()
	{
		// Several purchase paths call this, and the flag makes sure the grant and popup happen
		// only once.
		if(PanelMain.Instance._IAPCat)
			return;

		MySettings.Save(SaveKeys.IAPCat, true);
		PanelMain.Instance._IAPCat = true;

		UpdateItem(StoreRoomItem.Cat);

		// The bonus is recalculated only after _IAPCat is set, so the cat bonus is included.
		PanelMain.Instance.UpdateCoinBonuses();

		PopupWindow.Instance.Show(
			PopupWindowStyle.Phone, "PURCHASED", "You now own a cat and added a permanent 5% coin earning bonus!\n\nCheck Stats for more info.", string.Empty, string.Empty, "OK!", string.Empty,
			delegate(int btnID, string btnStr)
			{
				// launch cat switcher?
				if(gameObject.activeInHierarchy)
					AppUpgrades.Instance.ExternalSwitch(AppUpgrades.ExternalItemType.cat);
			});

		// no bling done here cause the whole menu is hidden permenantly in this case
	}

	void UpdateItem(StoreRoomItem type)
	{
		foreach(MenuItemStoreRoom mi in lMenuItems)
		{
			if(mi.type == type)
			{
				mi.UpdateItem();
				break;
			}
		}
	}

	void UpdateItems()
	{
		foreach(MenuItemStoreRoom mi in lMenuItems)
		{
			PurchasableItem pi = MyIAP.GetItemDetails(mi.sku);
			// Without a store price, for example before the product list loads, the item falls
			// back to its plain display.
			if(pi != null && !string.IsNullOrEmpty(pi.localizedPriceString))
			{
				mi.SetPrice(pi.localizedPriceString);
			}
			else
			{
				// no price? do simple version
				mi.UpdateItem();
			}

			// Only the first item is priced; any later items are skipped.
			break; // only 1 item for now
		}
	}
}
