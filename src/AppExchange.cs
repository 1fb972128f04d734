/*
 * Runs an exchange screen that trades fixed amounts of hyperbits for coin value. Init builds six
 * menu items from one template and sets Instance. OnEnable refuses entry while there is no passive
 * investment base and shows a one-time explanation otherwise. Clicked checks the hyperbit balance
 * and the coin cap before spending and spawning coins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppExchange : AppBase
{
    public static AppExchange Instance;

    public GameObject goMenuItem;
    public UIGrid gridMenu;

    public UILabel LabelTitle;

    /// <summary>
    /// The order of these entries sets both the menu order and the index in each item's name.
    /// </summary>
    List<StoreExchangeItem> lItems = new List<StoreExchangeItem>();

    public override void OnEnable()
    {
        base.OnEnable();

        // Both singletons are read below, so the method stops here if either is missing.
        if (PanelMain.Instance == null || SmartPhone.Instance == null)
            return;

        // With a zero passive base the screen is refused, and the popup's callback sends the phone
        // back to its home screen.
        if (PanelMain.Instance._biPassiveBTCBase == 0 && SmartPhone.Instance.isPhoneOpen)
        {
            PopupWindow.Instance.Show
            (
                PopupWindowStyle.Phone,
                "CLOSED",
                "Please come back after you have bought some investments.",
                string.Empty,
                String.Empty,
                "OK!",
                String.Empty,
                delegate(int a, string b) { SmartPhone.Instance.Click_Home(); }
            );

            return;
        }

        // The flag defaults to 1 and this branch saves 0, so the explanation is shown once, and
        // only while the phone is open.
        if ((SmartPhone.Instance.isPhoneOpen) && (MySettings.LoadMigratePP("ExchangeFirstOpen", SaveKeys.exchangeFirstOpen, 1) == 1))
        {
            MySettings.Save(SaveKeys.exchangeFirstOpen, 0);

            PopupWindow.Instance.Show
            (
                PopupWindowStyle.Phone,
                "EXCHANGE RATES",
                "The exchange rates grow with your investments.\n\nAlways check back here for current rates!",
                string.Empty,
                String.Empty,
                "OK!",
                String.Empty,
                delegate(int a, string b) { }
            );
        }
    }

    /// <summary>
    /// Create all items
    /// </summary>
    public override void Init()
    {
        base.Init();
        Instance = this;

        lItems.Add(StoreExchangeItem.Hb1);
        lItems.Add(StoreExchangeItem.Hb5);
        lItems.Add(StoreExchangeItem.Hb10);
        lItems.Add(StoreExchangeItem.Hb25);
        lItems.Add(StoreExchangeItem.Hb50);
        lItems.Add(StoreExchangeItem.Hb100);

        int iCount = 0;
        foreach (StoreExchangeItem find in lItems)
        {
            GameObject tempObject = null;

            // The first item reuses the template object itself and each later one is a clone
            // placed under the grid, so six items give the template plus five clones.
            if (iCount == 0)
                tempObject = goMenuItem;
            else
                tempObject = QuameFen.ProperClone(goMenuItem, gridMenu.transform);

            // d3 pads the index to three digits, so index 5 gives StoreExchange_Item 005.
            tempObject.name = String.Format("StoreExchange_Item {0:d3}", iCount);

            MenuItemStoreExchange menuItem = tempObject.GetComponent<MenuItemStoreExchange>();
            menuItem.SetItem(find);

            iCount++;
        }

        gridMenu.repositionNow = true;
    }

    /// <summary>
    /// Menu Item Clicked
    /// </summary>
    /// <param name="item"></param>
    public override void Clicked(object item)
    {
        base.Clicked(item);
        // The cast throws if the clicked object is not a MenuItemStoreExchange.
        MenuItemStoreExchange mis = (MenuItemStoreExchange)item;

        // Checks run in order: enough hyperbits, then a balance below the game's biggest number,
        // then a successful spend. Coins are spawned from the title label's object with the item's
        // value only when the spend returns true.
        if (!PanelMain.Instance.HyperbitCheck(mis.Hyperbits, true, IAPSource.Casino))
            return;

        if (PanelMain.Instance._currentBTC >= PanelMain.Instance._biBiggestNumberInGame)
        {
            PopupWindow.Instance.ShowMsg
            (
                PopupWindowStyle.Phone,
                "MAX BALANCE",
                "You are currently at the max game balance."
            );

            return;
        }

        if (PanelMain.Instance.HyperbitSpend(PanelMain.HyperbitSpendType.Exchange, mis.Hyperbits, false, mis.LabelPriceHb.gameObject))
        {
            PanelMain.Instance.SpawnCoin
            (
                CoinSourceType.Exchange,
                PanelMain.SpawnMode.spawnCoinValue,
                0,
                LabelTitle.gameObject,
                mis.biValue
            );
        }
    }
}
