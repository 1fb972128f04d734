/*
 * Builds and runs the supercharge store list. Init fills a fixed list of item kinds and gives each
 * kind its own menu item, reusing the template object for the first and cloning it for the rest.
 * OnEnable refreshes prices and states each time the panel is shown. Clicked routes a tapped item
 * by kind: hyperbit-priced items are checked, spent through PanelMain and applied at once, while
 * real-money items go through MyIAP or through a confirm popup when GameVars.DebugIAPFree is set.
 * The On...Purchased methods save each unlock with MySettings, mirror it into PanelMain and
 * refresh the matching menu item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class AppSupercharge : AppBase
{
	/// <summary>
	/// Assigned in Init; it stays null until then.
	/// </summary>
	public static AppSupercharge Instance;

	/// <summary>
	/// Template menu item already placed in the grid. Init uses it as the first entry and clones it
	/// for every other entry, so the template itself ends up showing Windfall.
	/// </summary>
	public GameObject goMenuItem;
	public UIGrid gridMenu;
	public UILabel LabelTitle;

	/// <summary>
	/// Item kinds in the order their menu entries are created; each kind appears once, which
	/// UpdateItem relies on.
	/// </summary>
	List<StoreSuperchargeItem> lItems = new List<StoreSuperchargeItem> ();
	/// <summary>
	/// Filled in the same order as lItems. UpdateItem and UpdateList reach the menu entries only
	/// through this list, so both do nothing before Init has run.
	/// </summary>
	List<MenuItemStoreSupercharge> lMenuItems = new List<MenuItemStoreSupercharge>();

	public override void OnEnable()
	{
		base.OnEnable ();
		// Refreshing on every enable, not only in Init, picks up ownership and store prices that
		// changed while the panel was hidden.
		UpdateList ();
		MyAnalytics.DesignEvent ("UI:Store:Supercharge");
	}

	public override void Init()
	{
		base.Init ();
		Instance = this;

		lItems.Add (StoreSuperchargeItem.Windfall);
		lItems.Add (StoreSuperchargeItem.TurboMiner);
		lItems.Add (StoreSuperchargeItem.SpecialDelivery);
		lItems.Add (StoreSuperchargeItem.TapBuff);
		lItems.Add (StoreSuperchargeItem.InvestBuff);
		lItems.Add (StoreSuperchargeItem.AutoClicker1);
		lItems.Add (StoreSuperchargeItem.AutoClicker2);
		lItems.Add (StoreSuperchargeItem.AutoClicker3);
		lItems.Add (StoreSuperchargeItem.AutoClicker4);
		lItems.Add (StoreSuperchargeItem.AutoClicker5);
		lItems.Add (StoreSuperchargeItem.CoinDoubler);
		lItems.Add (StoreSuperchargeItem.HbDoubler);
		lItems.Add (StoreSuperchargeItem.OfflinePerm);

		GameObject go;
		MenuItemStoreSupercharge m;
		// Index 0 reuses the template, and the index also forms the object name. For example,
		// TapBuff is fourth in the list, so its entry is named "StoreSCharge_Item 003".
		int i = 0; 
		foreach (StoreSuperchargeItem item in lItems) {
			if (i == 0) {
				go = goMenuItem;
			} else {
				go = QuameFen.ProperClone (goMenuItem, gridMenu.transform);
			}
			go.name = string.Format ("StoreSCharge_Item {0:d3}", i);
			m = go.GetComponent<MenuItemStoreSupercharge> ();
			m.SetItem (item);
			lMenuItems.Add(m);
			i++;
		}
		// Asks the NGUI grid to lay out the newly added children.
		gridMenu.repositionNow = true;
	}

	public override void Clicked(object item)
	{
		base.Clicked (item);
		// Callers pass the tapped MenuItemStoreSupercharge; any other type throws
		// InvalidCastException here.
		MenuItemStoreSupercharge mi = (MenuItemStoreSupercharge)item;

		// Owned items are never bought again. Only the auto-clicker kinds react, by flipping the
		// shared auto-miner switch and saving it; every other owned kind ignores the click.
		if (mi.isOwned) {
			switch (mi.type) {
			case StoreSuperchargeItem.AutoClicker1:
			case StoreSuperchargeItem.AutoClicker2:
			case StoreSuperchargeItem.AutoClicker3:
			case StoreSuperchargeItem.AutoClicker4:
			case StoreSuperchargeItem.AutoClicker5:
				PanelMain._IAPAutoMinerEnabled = !PanelMain._IAPAutoMinerEnabled;
				MySettings.Save (SaveKeys.IAPAutoMinerEnabled, PanelMain._IAPAutoMinerEnabled);
				mi.UpdateItem ();
				break;
			}
			return;
		}

		// A TurboMiner buy is refused while PanelMain._timeBuffTurboMinerFinished is above zero.
		if (mi.type == StoreSuperchargeItem.TurboMiner)
		{
			if (PanelMain._timeBuffTurboMinerFinished > 0)
			{
				return;
			}
		}

		switch (mi.type) {
		case StoreSuperchargeItem.InvestBuff:
		case StoreSuperchargeItem.TapBuff:
		case StoreSuperchargeItem.TurboMiner:
		case StoreSuperchargeItem.Windfall:
		case StoreSuperchargeItem.SpecialDelivery:
			{
				// A failed HyperbitCheck ends the click with nothing spent. Each branch below
				// calls HyperbitSpend itself, so hyperbits are taken only after that branch's own
				// guards pass.
				if (PanelMain.Instance.HyperbitCheck (mi.Hyperbits, true, IAPSource.Supercharge) == false)
				{
					return;
				}

				switch (mi.type) {
				case StoreSuperchargeItem.Windfall:
					// Blocks a second windfall while PerformWindfallCR is still spawning coins.
					if (isWindfallAnimating)
					{
						return;
					}

					// Checked before spending, so a player already at the max balance keeps their
					// hyperbits.
					if (PanelMain.Instance._currentBTC >= PanelMain.Instance._biBiggestNumberInGame)
					{
						PopupWindow.Instance.ShowMsg(PopupWindowStyle.Phone,
							"MAX BALANCE", 
							"You are currently at the max game balance.");
						return;
					}

					if (PanelMain.Instance.HyperbitSpend (PanelMain.HyperbitSpendType.SC_Windfall, mi.Hyperbits, true, mi.ButtonPrice.gameObject) == false)
					{
						return;
					}

					// The coroutine runs on PanelMain rather than on this panel, so disabling this
					// app does not stop the coin spawning.
					PanelMain.Instance.StartCoroutine(PerformWindfallCR(mi));
					break;

				case StoreSuperchargeItem.SpecialDelivery:
					// If fast auto mode is already on, the click is ignored and nothing is spent.
					if (ShippingBox.isFastAutoMode)
					{
						return;
					}

					if (PanelMain.Instance.HyperbitSpend (PanelMain.HyperbitSpendType.SC_SpecialDelivery, mi.Hyperbits, true, mi.ButtonPrice.gameObject) == false)
					{
						return;
					}

					// The open box is closed before fast auto mode is turned on and the box count
					// is saved.
					PanelMain.Instance.BoxClose ();

					ShippingBox.isFastAutoMode = true;
					MySettings.Save (SaveKeys.FastModeBoxes, 20);
					SmartPhone.Instance.ClosePhone ();
					break;
				case StoreSuperchargeItem.TurboMiner:
					
					if (PanelMain.Instance.HyperbitSpend (PanelMain.HyperbitSpendType.SC_TurboMiner, mi.Hyperbits, true, mi.ButtonPrice.gameObject) == false)
					{
						return;
					}

					// The duration is passed in seconds. For example, a BUFF_AutoTapMinutes of 5
					// gives 300.
					PanelMain.Instance.BuffTurboMinerStart (GameVars.BUFF_AutoTapMinutes*60, GameVars.BUFF_AutoTapSpeed, false);

					break;
				case StoreSuperchargeItem.InvestBuff:

					if (PanelMain.Instance.HyperbitSpend (PanelMain.HyperbitSpendType.SC_InvestBuff, mi.Hyperbits, true, mi.ButtonPrice.gameObject) == false)
					{
						return;
					}

					// As with TurboMiner, SpinPassiveMins is converted to seconds.
					PanelMain.Instance.BuffStartPassive (GameVars.SpinPassiveMins*60, GameVars.SpinPassiveX, false);
					break;

				case StoreSuperchargeItem.TapBuff:

					// TapBuff asks first. Hyperbits are spent only in the callback when button 3,
					// START!, is pressed; CANCEL spends nothing.
					PopupWindow.Instance.Show(PopupWindowStyle.Phone,
						"FINGERS READY?", 
						"Tap START when ready!",
						string.Empty,
						"CANCEL", string.Empty, 
						"START!", 
						delegate(int btnID, string result) {
							
							if (btnID == 3)
							{
								if (PanelMain.Instance.HyperbitSpend (PanelMain.HyperbitSpendType.SC_TapBuff, mi.Hyperbits, true, mi.ButtonPrice.gameObject) == false)
								{
									return;
								}

								SmartPhone.Instance.ClosePhone();
								PanelMain.Instance.BuffStartTap(GameVars.SpinTapSeconds, GameVars.SpinTapX);
							}
						}
					);
					break;
				}
		}
			break;

		// Real-money items skip the hyperbit checks and go to their purchase starters.
		case StoreSuperchargeItem.AutoClicker1:
		case StoreSuperchargeItem.AutoClicker2:
		case StoreSuperchargeItem.AutoClicker3:
		case StoreSuperchargeItem.AutoClicker4:
		case StoreSuperchargeItem.AutoClicker5:
			BuyAutoClickerStart (mi);
			break;

		case StoreSuperchargeItem.HbDoubler:
			BuyHbDoublerStart (mi);
			break;

		case StoreSuperchargeItem.OfflinePerm:
			BuyOfflinePermStart (mi);
			break;

		case StoreSuperchargeItem.CoinDoubler:
			BuyCoinDoublerStart (mi);
			break;

		default:

			D.Log (string.Format ("Clicked: {0}", mi.type));
			PopupWindow.Instance.ShowMsg (PopupWindowStyle.Phone, "DEBUG", "Not yet implemented.");
			break;
		}

	}

	/// <summary>
	/// Set true for the whole run of PerformWindfallCR; Clicked reads it to refuse overlapping
	/// windfalls.
	/// </summary>
	bool isWindfallAnimating = false;
	IEnumerator PerformWindfallCR(MenuItemStoreSupercharge mi)
	{
		isWindfallAnimating = true;
		int spawns = 20;
		// Integer division drops any remainder. For example, a biValue of 1005 gives 50 per coin,
		// so 1000 is paid out over 20 spawns.
		System.Numerics.BigInteger biPerSpawn = (mi.biValue / spawns);
		for (int i = 0; i < spawns; i++)
		{
			PanelMain.Instance.SpawnCoin (CoinSourceType.SC_Windfall, 
				PanelMain.SpawnMode.spawnCoinValue, 	// Spawn Mode
				0, 										// Double value
				LabelTitle.gameObject, 					// Popup go
				biPerSpawn);							// Custom value (windfall amount)

			// 20 spawns, 0.1 s apart, make the animation last about two seconds.
			yield return new WaitForSeconds(0.1f);
		}
		isWindfallAnimating = false;
	}

	/// <summary>
	/// Maps the current era to its offline-perm SKU; any other era gives IAPsku.none.
	/// </summary>
	public static IAPsku OfflinePermSkuFromEra()
	{
		IAPsku ski = IAPsku.none;
		switch (EraManager.currentEra) {
		case GameEra.Modern:
			ski = IAPsku.Sku_OfflinePerm1;
			break;
		case GameEra.Prehistoric:
			ski = IAPsku.Sku_OfflinePerm2;
			break;
		case GameEra.Futuretopia:
			ski = IAPsku.Sku_OfflinePerm3;
			break;
		}
		return ski;
	}
	void BuyOfflinePermStart(MenuItemStoreSupercharge mi)
	{
		// The SKU comes from the era current at click time, so the purchase applies to the era
		// being played.
		IAPsku ski = OfflinePermSkuFromEra ();

		// Every real-money starter uses the same three routes: a disabled notice, a confirm popup
		// that grants the item directly, or a real store purchase through MyIAP.
		if (GameVars.Instance.DebugIAPDisabled)
		{
			PopupWindow.Instance.ShowIAPDisabled();
		}
		else if (GameVars.Instance.DebugIAPFree)
		{
			string msg = string.Format("Buy {0}?\n\nNOTE: IAP is free in this build.", mi.Name.text);
			PopupWindow.Instance.Show(PopupWindowStyle.Phone,
					"DEBUG", 
					msg,
					string.Empty,
					"NO", string.Empty, 
					"YES!", 
					delegate(int btnID, string btn) {
						if (btnID == 3)
						{
							// ski is captured by the delegate, so the era read at click time is
							// still used if the popup is answered later.
							OnOfflinePermPurchased(ski);
						}
					}
				);
		} else {
			// Nothing is granted here; only the confirm-popup route calls OnOfflinePermPurchased
			// directly.
			MyIAP.PurchaseSku (ski, IAPSource.Supercharge, false);
		}
	}

	void BuyHbDoublerStart(MenuItemStoreSupercharge mi)
	{
		if (GameVars.Instance.DebugIAPDisabled)
		{
			PopupWindow.Instance.ShowIAPDisabled();
		}
		else if (GameVars.Instance.DebugIAPFree)
		{
			string msg = string.Format("Buy {0}?\n\nNOTE: IAP is free in this build.", mi.Name.text);
			PopupWindow.Instance.Show(PopupWindowStyle.Phone,
				"DEBUG", 
				msg,
				string.Empty,
				"NO", string.Empty, 
				"YES!", 
				delegate(int btnID, string btn) {
					if (btnID == 3)
					{
						OnHbDoublerPurchased();
					}
				}
			);
		} else {
			MyIAP.PurchaseSku (IAPsku.Sku_HbDoubler, IAPSource.Supercharge, false);
		}
	}

	/// <summary>
	/// Refreshes the first entry of the given kind. Kinds are unique in lItems, so that entry is
	/// the only one.
	/// </summary>
	void UpdateItem(StoreSuperchargeItem type)
	{
		foreach (MenuItemStoreSupercharge mi in lMenuItems)
		{
			if (mi.type == type)
			{
				mi.UpdateItem ();
				break;
			}
		}
	}

	/// <summary>
	/// Each known SKU returns early if its flag is already set, so a repeat call saves nothing and
	/// shows no popup. A SKU outside the three cases keeps era as none and still refreshes the item
	/// and shows the message.
	/// </summary>
	public void OnOfflinePermPurchased(IAPsku sku)
	{
		GameEra era = GameEra.none;
		switch (sku) {
		case IAPsku.Sku_OfflinePerm1:
			if (PanelMain.Instance._IAPPermOffline1)
			{
				return;
			}
			MySettings.Save (SaveKeys.IAPOfflinePerm1, true);
			PanelMain.Instance._IAPPermOffline1 = true;
			era = GameEra.Modern;
			break;
		case IAPsku.Sku_OfflinePerm2:
			if (PanelMain.Instance._IAPPermOffline2)
			{
				return;
			}
			MySettings.Save (SaveKeys.IAPOfflinePerm2, true);
			PanelMain.Instance._IAPPermOffline2 = true;
			era = GameEra.Prehistoric;
			break;
		case IAPsku.Sku_OfflinePerm3:
			if (PanelMain.Instance._IAPPermOffline3)
			{
				return;
			}
			MySettings.Save (SaveKeys.IAPOfflinePerm3, true);
			PanelMain.Instance._IAPPermOffline3 = true;
			era = GameEra.Futuretopia;
			break;
		}
		// The enum formats by name, for example "Modern".
		string msg = string.Format ("Offline investment levels are now permanent in {0} Era!\n\nThey will no longer reset when you Reinvest or Reset this era.", era);
		UpdateItem (StoreSuperchargeItem.OfflinePerm);
		PopupWindow.Instance.Show (PopupWindowStyle.Phone, "PURCHASED", msg, "IconSC_OfflinePermanentBig", string.Empty, "OK!", string.Empty, null);
	}

	/// <summary>
	/// A repeat call returns before anything is saved. Otherwise it persists the flag, sets it on
	/// PanelMain and raises _lHBCap to GameVars.HyperbitCapIAP.
	/// </summary>
	public void OnHbDoublerPurchased()
	{
		if (PanelMain.Instance._IAPHbDoubler)
		{
			return;
		}
		MySettings.Save (SaveKeys.IAPHbDoubler, true);
		PanelMain.Instance._IAPHbDoubler = true;
		PanelMain.Instance._lHBCap = GameVars.HyperbitCapIAP;
		UpdateItem (StoreSuperchargeItem.HbDoubler);
		PopupWindow.Instance.Show (PopupWindowStyle.Phone, "PURCHASED", "Daily box hyperbits are now doubled to 50 forever!", "IconSC_HbDoublerBig", string.Empty, "OK!", string.Empty, null);
	}

	void BuyCoinDoublerStart(MenuItemStoreSupercharge mi)
	{
		if (GameVars.Instance.DebugIAPDisabled)
		{
			PopupWindow.Instance.ShowIAPDisabled();
		}
		else if (GameVars.Instance.DebugIAPFree)
		{
			string msg = string.Format("Buy {0}?\n\nNOTE: IAP is free in this build.", mi.Name.text);
			PopupWindow.Instance.Show(PopupWindowStyle.Phone,
				"DEBUG", 
				msg,
				string.Empty,
				"NO", string.Empty, 
				"YES!", 
				delegate(int btnID, string btn) {
					if (btnID == 3)
					{
						OnCoinDoublerPurchased();
					}
				}
			);
		} else {
			MyIAP.PurchaseSku (IAPsku.Sku_CoinDoubler, IAPSource.Supercharge, false);
		}
	}

	public void OnCoinDoublerPurchased()
	{
		if (PanelMain.Instance._IAPCoinDoubler)
		{
			return;
		}
		MySettings.Save (SaveKeys.IAPCoinDoubler, true);
		PanelMain.Instance._IAPCoinDoubler = true;
		// Called after the flag is set, so the bonus recalculation sees the doubler.
		PanelMain.Instance.UpdateCoinBonuses ();
		UpdateItem (StoreSuperchargeItem.CoinDoubler);
		PopupWindow.Instance.Show (PopupWindowStyle.Phone, "PURCHASED", "Coin earning is doubled forever!", "IconSC_CoinDoublerBig", string.Empty, "OK!", string.Empty, null);
	}

	/// <summary>
	/// Real purchases map each AutoClicker kind to its SKU, while the confirm route passes mi.sku
	/// instead.
	/// </summary>
	void BuyAutoClickerStart(MenuItemStoreSupercharge mi)
	{
		if (GameVars.Instance.DebugIAPDisabled)
		{
			PopupWindow.Instance.ShowIAPDisabled();
		}
		else if (GameVars.Instance.DebugIAPFree)
		{
			string msg = string.Format("Buy {0}?\n\nNOTE: IAP is free in this build.", mi.Name.text);
			PopupWindow.Instance.Show(PopupWindowStyle.Phone,
				"DEBUG", 
				msg,
				string.Empty,
				"NO", string.Empty, 
				"YES!", 
				delegate(int btnID, string btn) {
					if (btnID == 3)
					{
						OnAutoClickerPurchased(mi.sku);
					}
				}
			);
		} else {
			switch (mi.type) {
			case StoreSuperchargeItem.AutoClicker1:
				MyIAP.PurchaseSku (IAPsku.Sku_AutoMiner1, IAPSource.Supercharge, false);
				break;
			case StoreSuperchargeItem.AutoClicker2:
				MyIAP.PurchaseSku (IAPsku.Sku_AutoMiner2, IAPSource.Supercharge, false);
				break;
			case StoreSuperchargeItem.AutoClicker3:
				MyIAP.PurchaseSku (IAPsku.Sku_AutoMiner3, IAPSource.Supercharge, false);
				break;
			case StoreSuperchargeItem.AutoClicker4:
				MyIAP.PurchaseSku (IAPsku.Sku_AutoMiner4, IAPSource.Supercharge, false);
				break;
			case StoreSuperchargeItem.AutoClicker5:
				MyIAP.PurchaseSku (IAPsku.Sku_AutoMiner5, IAPSource.Supercharge, false);
				break;
			}
		}
	}

	/// <summary>
	/// The level only rises: a SKU at or below the current level leaves it unchanged and shows no
	/// popup. For example, buying level 2 at level 3 keeps 3. In every case the level is saved and
	/// the auto miner is switched on and saved.
	/// </summary>
	public void OnAutoClickerPurchased(IAPsku sku)
	{
		switch (sku)
		{
		case IAPsku.Sku_AutoMiner1:
			if (PanelMain.Instance._IAPAutoMinerLevel < 1)
			{
				PanelMain.Instance._IAPAutoMinerLevel = 1;
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "PURCHASED", "Auto Miner 1.0 Installed!\n\nYou can now hold one finger down to auto-mine!\n\nNOTE: Auto Miner 2.0 is now available for purchase.", "IconSC_AutoMinerBig", string.Empty, "OK!", string.Empty, null);
			}
			break;
		case IAPsku.Sku_AutoMiner2:
			if (PanelMain.Instance._IAPAutoMinerLevel < 2)
			{
				PanelMain.Instance._IAPAutoMinerLevel = 2;
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "PURCHASED", "Upgraded to Auto Miner 2.0!\n\nNOTE: Auto Miner 3.0 is now available for purchase.", "IconSC_AutoMinerBig", string.Empty, "OK!", string.Empty, null);
			}
			break;
		case IAPsku.Sku_AutoMiner3:
			if (PanelMain.Instance._IAPAutoMinerLevel < 3)
			{
				PanelMain.Instance._IAPAutoMinerLevel = 3;
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "PURCHASED", "Upgraded to Auto Miner 3.0!\n\nNOTE: Auto Miner 4.0 is now available for purchase.", "IconSC_AutoMinerBig", string.Empty, "OK!", string.Empty, null);
			}
			break;
		case IAPsku.Sku_AutoMiner4:
			if (PanelMain.Instance._IAPAutoMinerLevel < 4)
			{
				PanelMain.Instance._IAPAutoMinerLevel = 4;
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "PURCHASED", "Upgraded to Auto Miner 4.0!\n\nNOTE: Auto Miner 5.0 is now available for purchase.", "IconSC_AutoMinerBig", string.Empty, "OK!", string.Empty, null);
			}
			break;
		case IAPsku.Sku_AutoMiner5:
			if (PanelMain.Instance._IAPAutoMinerLevel < 5)
			{
				PanelMain.Instance._IAPAutoMinerLevel = 5;
				PopupWindow.Instance.Show(PopupWindowStyle.Phone, "PURCHASED", "Upgraded to Auto Miner 5.0!", "IconSC_AutoMinerBig", string.Empty, "OK!", string.Empty, null);
			}
			break;
		}
		MySettings.Save (SaveKeys.IAPAutoMinerLevel, PanelMain.Instance._IAPAutoMinerLevel);
		PanelMain._IAPAutoMinerEnabled = true;
		MySettings.Save (SaveKeys.IAPAutoMinerEnabled, PanelMain._IAPAutoMinerEnabled);
		// Refreshes every entry, so all auto-clicker items are updated, not only the one bought.
		UpdateList ();
	}

	/// <summary>
	/// Items without a SKU refresh from game state. SKU items show the store's localized price when
	/// MyIAP returns one, and otherwise fall back to UpdateItem.
	/// </summary>
	void UpdateList()
	{
		foreach (MenuItemStoreSupercharge mi in lMenuItems) 
		{
			if (mi.sku == IAPsku.none)
			{
				mi.UpdateItem ();
				continue;
			}

			PurchasableItem item = MyIAP.GetItemDetails (mi.sku);
			if (item != null && string.IsNullOrEmpty(item.localizedPriceString) == false)
			{
				mi.SetPrice (item.localizedPriceString);
			} else {
				mi.UpdateItem ();
			}
		}

		// Coroutines cannot start on an inactive object, and purchase handlers can call this
		// method while the panel is hidden.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ResetScrollViewCR());
		
		}
	}

	/// <summary>
	/// Waits two frame ends before repositioning the grid and two more before resetting the scroll
	/// view, so the reset happens after the grid has laid out the refreshed items.
	/// </summary>
	IEnumerator ResetScrollViewCR()
	{
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		gridMenu.repositionNow = true;
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		uiScrollView.ResetPosition ();
	}
}
