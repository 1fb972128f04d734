/*
 * Lists the character store items and handles buying them. Init registers the singleton and
 * creates one menu item for each entry in lItems, then asks the grid to reposition. Clicked
 * ignores owned items and, for the customize item, closes the phone and starts the avatar
 * customizer once the hyperbit check passes.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;
using GoogleFu;

public class AppStoreChar : AppBase
{
	public static AppStoreChar Instance = null;
	
	public GameObject goMenuItem;
	public UIGrid gridMenu;
	
	List<StoreCharItem> lItems = new List<StoreCharItem>();
	List<MenuItemStoreChar> lMenuItems = new List<MenuItemStoreChar>();
	
	#region START

	public override void OnEnable()
	{
		base.OnEnable();
		
		MyAnalytics.DesignEvent("UI:Store:Char");
	}
	//
	// void Awake
	//
	public override void Init ()
	{
		base.Init ();
		Instance = this;
		
		lItems.Add (StoreCharItem.CustomizeChar);
		MenuItemStoreChar msc;
		GameObject go;
		int i = 0;
		foreach (StoreCharItem sci in lItems)
		{
			// The first item reuses the template object itself and later ones are clones under the
			// grid, each named with a three-digit index such as 000.
			if (i == 0)
				go = goMenuItem;
			else
				go = QuameFen.ProperClone(goMenuItem, gridMenu.transform);
			
			go.name = string.Format("StoreSCharge_Item {0:d3}", i);
			msc = go.GetComponent<MenuItemStoreChar>();
			msc.SetItem(sci);
			lMenuItems.Add(msc);
			
			i++;
		}
		gridMenu.repositionNow = true;
	}
	
	#endregion
	public override void Clicked (object item)
	{
		base.Clicked (item);
		MenuItemStoreChar w = (MenuItemStoreChar)item;
		if (w.isOwned)
			return;
		StoreCharItem s = w.type;
		switch (s)
		{
		case StoreCharItem.CustomizeChar:
			if (PanelMain.Instance.HyperbitCheck(w.Hyperbits, true, IAPSource.CharCustomize) == false)
				return;

			SmartPhone.Instance.ClosePhone();
			Avatar.Instance.StartCustomizer(false, true);
			break;
		default:
			D.Log("Clicked: " + w.type);
			PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone, "DEBUG", "Not yet implemented.");
			break;
		}
	}
}
