/*
 * Runs the store page that sells hyperbit packs. Init fills a grid with one menu item per pack,
 * OnEnable refreshes their price labels from the store each time the page shows, and Clicked
 * starts a purchase for the tapped item. OnPurchaseSucceded turns a sku into a hyperbit amount,
 * may unlock a pet, and spawns that many coins. The debug free-IAP path calls it directly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Numerics;

public class AppGetHyperbits : AppBase
{
	/// <summary>
	/// Assigned in Init, so it stays null until Init has run.
	/// </summary>
	public static AppGetHyperbits Instance;

	public GameObject goMenuItem;
	public UIGrid gridMenu;
	public UILabel LabelTitle;

	//---------------------------------------------
	//Objects
	List< StoreHyberbitItem > lItems = new List< StoreHyberbitItem >();
	/// <summary>
	/// Menu item components in the same order as lItems. OnEnable walks this list to refresh
	/// prices.
	/// </summary>
	List< MenuItemStoreHyperbits > mItems = new List< MenuItemStoreHyperbits >();
	
	public override void OnEnable ()
	{
		base.OnEnable ();
		// Update IAP Prices
		foreach(MenuItemStoreHyperbits mi in mItems){
			// The price is only overwritten when the store returned details with a non-empty
			// localized string. Otherwise the item keeps its previous price text.
			PurchasableItem pi = MyIAP.GetItemDetails( mi.sku );
			if(pi != null && !String.IsNullOrEmpty( pi.localizedPriceString )){
				mi.SetPrice( pi.localizedPriceString );
			}
		}

        MyAnalytics.DesignEvent("UI:Store:Hyperbits");
    }
	
	//---------------------------------------------
	public override void Init ()
	{
		base.Init (); //Always call
		Instance = this; 
		
		lItems.Add(StoreHyberbitItem.Hb50);
		lItems.Add(StoreHyberbitItem.Hb150);
		lItems.Add(StoreHyberbitItem.Hb350);
		lItems.Add(StoreHyberbitItem.Hb1000);
		lItems.Add(StoreHyberbitItem.Hb2200);
		lItems.Add(StoreHyberbitItem.Hb5000);

		MenuItemStoreHyperbits _mi;
		GameObject _go;
		int iCount = 0;
		foreach (StoreHyberbitItem si in lItems) 
		{
			// The first pack reuses the template object itself, and each further pack gets a clone
			// parented to the grid, so six packs give the template plus five clones.
			if(iCount == 0){ _go = goMenuItem;  }
			else            { _go = goMenuItem.ProperClone(gridMenu.transform); }	
			
			// Names are zero-padded to three digits; for example, index 2 becomes "StoreGetHb_Item
			// 002".
			_go.name = string.Format("StoreGetHb_Item {0:d3}", iCount);
			
			_mi = _go.GetComponent<MenuItemStoreHyperbits>();
			
			_mi.SetItem(si);
			iCount++;
            mItems.Add(_mi);
        }

		gridMenu.repositionNow = true;
	}
	
	//---------------------------------------------
	public override void Clicked ( object item )
	{
		base.Clicked (item);
		
		MenuItemStoreHyperbits mi = (MenuItemStoreHyperbits) item;


        // The IAP-disabled flag takes precedence over the free-IAP flag. With neither set, the
        // real store purchase runs.
        if (GameVars.Instance.DebugIAPDisabled)
        {
            PopupWindow.Instance.ShowIAPDisabled();
        }
        else
        {

            if (GameVars.Instance.DebugIAPFree)
            {
                string _msg = string.Format("Buy {0} Hyperbits?\n\nNOTE: IAP is free in this build.", mi.Hyperbits);
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, "DEBUG", _msg, string.Empty, "NO", string.Empty, "YES!",
                    (int btnID, string btn) =>
                    {
                        // Only button id 3, the YES! choice, grants the pack. NO does nothing.
                        if (btnID == 3)
                        {
                            OnPurchaseSucceded(mi.sku);
                        }
                    });
            }
            else
            {
                MyIAP.PurchaseSku(mi.sku, IAPSource.Store);
            }

        }
	}




    // ------------------------------------------------ ON PURCHASE SUCCEEDED
    public void OnPurchaseSucceded(IAPsku skuType)
    {
		// A sku not listed below leaves this at 0, so no pet unlocks and SpawnCoin is given 0.
		long hyperbits = 0;
        switch (skuType)
        {                     
            case IAPsku.Sku_Hb50: hyperbits = 50; break;
            case IAPsku.Sku_Hb150: hyperbits = 150; break;
			// The 250 and 500 skus are mapped here even though Init does not offer those packs.
			case IAPsku.Sku_Hb250: hyperbits = 250; break;
            case IAPsku.Sku_Hb500: hyperbits = 500; break; 
            case IAPsku.Sku_Hb1000: hyperbits = 1000; break;
			case IAPsku.Sku_Hb2200: hyperbits = 2200; break;	
			case IAPsku.Sku_Hb5000: hyperbits = 5000; break;
			case IAPsku.Sku_Hb350: hyperbits = 350; break;
			
			
        }

		// This is a threshold on the amount. The 350, 500, 1000, 2200 and 5000 packs all unlock
		// the pet, while 50, 150 and 250 do not.
		if(hyperbits>=350){
			// Unlock Money Pet
			AppStorePets.Instance.UnlockPet(AppStorePets.PetIDs.BlingBot);
		}

		PanelMain.Instance.SpawnCoin(CoinSourceType.IAPPack, PanelMain.SpawnMode.spawnHyperbit, hyperbits, LabelTitle.gameObject);

	}	
	
}
