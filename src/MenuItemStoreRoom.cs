/*
 * Sets up a room store entry. Only the cat is handled, with its name, hyperbit cost, IAP sku, icon
 * and bonus text. UpdateItem reads PanelMain's _IAPCat flag to switch between the for-sale and
 * owned looks.
 */
using System;
using UnityEngine;

public class MenuItemStoreRoom : MenuItemBase
{
    public UILabel LabelPrice;
    public UILabel LabelPriceHb;
    public GameObject goButtonPrice;
    public GameObject goButtonHb;
    public UILabel LabelName2;

    [NonSerialized]
    public StoreRoomItem type;

    [NonSerialized]
    public int Hyperbits;
    [NonSerialized]
    public float Price;
    [NonSerialized]
    public bool isOwned;
    [NonSerialized]
    public IAPsku sku;

    /// <summary>
    /// Keeps the store price so that UpdateItem can write it again; it stays "N/A" until SetPrice
    /// is called.
    /// </summary>
    private string PriceString = "N/A";

    public void SetItem(StoreRoomItem _type)
    {
        type = _type;
        LabelName2.text = string.Empty;
        switch (type)
        {
            case StoreRoomItem.Cat:
                {
                    Name.text = "Adopt a Cat";
                    Hyperbits = 50;
                    sku = IAPsku.Sku_Cat;
                    Icon.spriteName = "IconStore_Cat";
                    LabelName2.text = "+5% Permanent Bonus";
                }
                break;
        }
        Icon.MakePixelPerfect();
        if (Hyperbits > 0)
            LabelPriceHb.text = Hyperbits.ToString();
        LabelPrice.text = PriceString;

        UpdateItem();
    }

    /// <summary>
    /// Stores the price and then redraws, so an unowned cat shows it right away.
    /// </summary>
    public void SetPrice(string price)
    {
        PriceString = price;
        UpdateItem();
    }

    public void UpdateItem()
    {
        switch (type)
        {
            case StoreRoomItem.Cat:
                UpgradeEntry ue = AppUpgrades.Instance.LookupMenuItem(AppUpgrades.ExternalItemType.cat);
                // When owned, the hyperbit button is hidden, the price button moves to y -23, and
                // the upgrade entry is marked unlocked. The price label then shows ue.isActive as
                // text. If the lookup returns null, the label keeps its earlier text.
                if (PanelMain.Instance._IAPCat)
                {
                    isOwned = true;
                    goButtonHb.SetActive(false);
                    goButtonPrice.transform.localPosition = new Vector3(0f, -23f, 0f);

                    if (ue != null)
                    {
                        ue.isUnlocked = true;
                        LabelPrice.text = string.Format("{0}", ue.isActive);
                    }
                }
                else
                {
                    LabelPrice.text = PriceString;
                }
                break;
        }
    }
}
