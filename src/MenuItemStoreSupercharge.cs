/*
 * SetItem fills one store row for a StoreSuperchargeItem with its name, description and icon. It
 * also sets the price: either a hyperbit price or an in-app sku. It then calls UpdateItem, which
 * works out ownership from PanelMain's flags and picks the price label. SetPrice stores the
 * store's price text for in-app items and refreshes the row. Hyperbits above zero marks a buff
 * paid in hyperbits, while zero means the row is priced through sku and PriceString.
 */
using System;
using UnityEngine;

/// <summary>
/// Row for a supercharge: buffs paid with hyperbits, and permanent boosts sold through in-app
/// purchase.
/// </summary>
public class MenuItemStoreSupercharge : MenuItemBase
{
    /// <summary>
    /// Shows ON/OFF, OWNED, "N Hb" or the store price, as chosen at the end of UpdateItem.
    /// </summary>
    public UILabel LabelPrice;
    public UILabel LabelDesc;
    public GameObject ButtonPrice;

    /// <summary>
    /// These runtime fields are left out of Unity serialization. SetItem and UpdateItem fill them,
    /// so they start at their defaults until SetItem runs.
    /// </summary>
    [NonSerialized]
    public StoreSuperchargeItem type;
    [NonSerialized]
    public int Hyperbits;
    [NonSerialized]
    public bool isOwned;
    [NonSerialized]
    public IAPsku sku;
    /// <summary>
    /// The Windfall pays out this many coins: an hour of the current investment income.
    /// </summary>
    [NonSerialized]
    public System.Numerics.BigInteger biValue;

    /// <summary>
    /// In-app rows that aren't owned show "N/A" until SetPrice supplies the store's text.
    /// </summary>
    private string PriceString = "N/A";

    /// <summary>
    /// True when the offline levels of the current era are permanent.
    /// </summary>
    public static bool OwnOfflinePerm()
    {
        // Each era has its own permanent-offline flag. Any era other than these three returns
        // false.
        switch (EraManager.currentEra)
        {
            case GameEra.Modern: return PanelMain.Instance._IAPPermOffline1;
            case GameEra.Prehistoric: return PanelMain.Instance._IAPPermOffline2;
            case GameEra.Futuretopia: return PanelMain.Instance._IAPPermOffline3;
        }
        return false;
    }

    /// <summary>
    /// The Auto-Miner version of an AutoClicker item, 1 to 5.
    /// </summary>
    int AutoClickerLevel()
    {
        // Subtracting the enum values gives 1 to 5 only while AutoClicker1 to AutoClicker5 are
        // consecutive. AutoClicker3 then gives 3 - 1 + 1 = 3.
        return type - StoreSuperchargeItem.AutoClicker1 + 1;
    }

    public void SetItem(StoreSuperchargeItem _type)
    {
        type = _type;
        // Both price fields are cleared first so a reused row doesn't keep the previous item's
        // hyperbit price or sku.
        sku = IAPsku.none;
        Hyperbits = 0;
        switch (type)
        {
            case StoreSuperchargeItem.Windfall:
                Name.text = "Windfall";
                LabelDesc.text = "Instantly collect 1 hour of investment income";
                Hyperbits = 10;
                Icon.spriteName = "IconSC_Windfall";
                break;
            case StoreSuperchargeItem.TurboMiner:
                Name.text = "Turbo Miner";
                LabelDesc.text = string.Format("Auto-tap {0}/sec for {1} minutes", GameVars.BUFF_AutoTapSpeed, GameVars.BUFF_AutoTapMinutes);
                Hyperbits = 10;
                Icon.spriteName = "IconSC_TurboMiner";
                break;
            case StoreSuperchargeItem.SpecialDelivery:
                Name.text = "Special Delivery";
                LabelDesc.text = "20 shipping boxes, one after another";
                Hyperbits = 15;
                Icon.spriteName = "IconSC_SpecialDelivery";
                break;
            case StoreSuperchargeItem.TapBuff:
                Name.text = "Tap Frenzy";
                LabelDesc.text = string.Format("{0}x tap value for {1} seconds", GameVars.SpinTapX, GameVars.SpinTapSeconds);
                Hyperbits = 3;
                Icon.spriteName = "IconSC_TapBuff";
                break;
            case StoreSuperchargeItem.InvestBuff:
                Name.text = "Investment Boost";
                LabelDesc.text = string.Format("{0}x investment income for {1} minutes", GameVars.SpinPassiveX, GameVars.SpinPassiveMins);
                Hyperbits = 3;
                Icon.spriteName = "IconSC_InvestBuff";
                break;
            case StoreSuperchargeItem.AutoClicker1:
            case StoreSuperchargeItem.AutoClicker2:
            case StoreSuperchargeItem.AutoClicker3:
            case StoreSuperchargeItem.AutoClicker4:
            case StoreSuperchargeItem.AutoClicker5:
                // The level picks from both arrays at level - 1. AutoClicker2 gives level 2, speed
                // IAP_AutoTapSpeed2, sku Sku_AutoMiner2 and the name "Auto-Miner 2.0".
                int level = AutoClickerLevel();
                float[] speeds = { GameVars.IAP_AutoTapSpeed1, GameVars.IAP_AutoTapSpeed2, GameVars.IAP_AutoTapSpeed3, GameVars.IAP_AutoTapSpeed4, GameVars.IAP_AutoTapSpeed5 };
                IAPsku[] skus = { IAPsku.Sku_AutoMiner1, IAPsku.Sku_AutoMiner2, IAPsku.Sku_AutoMiner3, IAPsku.Sku_AutoMiner4, IAPsku.Sku_AutoMiner5 };
                Name.text = string.Format("Auto-Miner {0}.0", level);
                LabelDesc.text = string.Format("Hold finger to auto-tap ({0}/sec)", speeds[level - 1]);
                sku = skus[level - 1];
                Icon.spriteName = "IconSC_AutoMiner";
                break;
            case StoreSuperchargeItem.CoinDoubler:
                Name.text = "Coin Doubler";
                LabelDesc.text = "Double coin earning forever";
                sku = IAPsku.Sku_CoinDoubler;
                Icon.spriteName = "IconSC_CoinDoubler";
                break;
            case StoreSuperchargeItem.HbDoubler:
                Name.text = "Hyperbit Doubler";
                LabelDesc.text = "Double box hyperbits to 50/day forever";
                sku = IAPsku.Sku_HbDoubler;
                Icon.spriteName = "IconSC_HbDoubler";
                break;
            case StoreSuperchargeItem.OfflinePerm:
                Name.text = "Offline Permanent";
                LabelDesc.text = "Offline levels survive reinvests in this era";
                // The sku depends on the current era, so UpdateItem reads it again each time and
                // the row follows an era change.
                sku = AppSupercharge.OfflinePermSkuFromEra();
                Icon.spriteName = "IconSC_OfflinePermanent";
                break;
        }
        // Resizes the icon to the newly set sprite's own size.
        Icon.MakePixelPerfect();
        UpdateItem();
    }

    public void SetPrice(string price)
    {
        PriceString = price;
        UpdateItem();
    }

    public void UpdateItem()
    {
        PanelMain pMain = PanelMain.Instance;
        // Ownership is recomputed on every call. Rows that match no case, such as the hyperbit
        // buffs, are never owned.
        isOwned = false;
        switch (type)
        {
            case StoreSuperchargeItem.AutoClicker1:
            case StoreSuperchargeItem.AutoClicker2:
            case StoreSuperchargeItem.AutoClicker3:
            case StoreSuperchargeItem.AutoClicker4:
            case StoreSuperchargeItem.AutoClicker5:
                // A higher level owns the lower ones too. With _IAPAutoMinerLevel 3, the rows for
                // levels 1, 2 and 3 show as owned and 4 and 5 don't.
                isOwned = pMain._IAPAutoMinerLevel >= AutoClickerLevel();
                break;
            case StoreSuperchargeItem.CoinDoubler: isOwned = pMain._IAPCoinDoubler; break;
            case StoreSuperchargeItem.HbDoubler: isOwned = pMain._IAPHbDoubler; break;
            case StoreSuperchargeItem.OfflinePerm:
                sku = AppSupercharge.OfflinePermSkuFromEra();
                isOwned = OwnOfflinePerm();
                break;
            case StoreSuperchargeItem.Windfall:
                // The income is taken as a per-second amount: times 3600 seconds gives the hour
                // that Windfall pays, for example 5 × 3600 = 18000.
                biValue = pMain._biPassiveBTCAdjusted * 3600;
                break;
        }

        if (isOwned)
        {
            switch (type)
            {
                case StoreSuperchargeItem.AutoClicker1:
                case StoreSuperchargeItem.AutoClicker2:
                case StoreSuperchargeItem.AutoClicker3:
                case StoreSuperchargeItem.AutoClicker4:
                case StoreSuperchargeItem.AutoClicker5:
                    // An owned Auto-Miner can be switched, so its label shows the shared enabled
                    // flag rather than OWNED.
                    LabelPrice.text = PanelMain._IAPAutoMinerEnabled ? "ON" : "OFF";
                    break;
                default:
                    LabelPrice.text = "OWNED";
                    break;
            }
        }
        else if (Hyperbits > 0)
        {
            LabelPrice.text = string.Format("{0} Hb", Hyperbits);
        }
        else
        {
            // In-app items that aren't owned show the store price text.
            LabelPrice.text = PriceString;
        }
    }
}
