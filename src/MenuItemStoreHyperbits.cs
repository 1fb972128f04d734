/*
 * Shows one hyperbit purchase pack. SetItem maps the pack to its IAP sku, hyperbit count, icon and
 * bonus percent, then writes the title and description. The price reads "N/A" until SetPrice
 * supplies a store price string.
 */
using System;
using UnityEngine;

public class MenuItemStoreHyperbits : MenuItemBase
{
    public UILabel LabelPrice;
    public UILabel LabelValue;
    public UILabel LabelDesc;
    public UISprite SpriteBBotSpecial;

    [NonSerialized]
    public int Hyperbits;

    /// <summary>
    /// Serialized, but SetItem overwrites it for every listed pack type.
    /// </summary>
    public int PercentMore;
    [NonSerialized]
    public StoreHyberbitItem type;
    [NonSerialized]
    public IAPsku sku;

    public void SetItem(StoreHyberbitItem _type)
    {
        type = _type;
        LabelValue.gameObject.SetActive(false);

        switch (type)
        {
            case StoreHyberbitItem.Hb50:
                sku = IAPsku.Sku_Hb50;
                Hyperbits = 50;
                Icon.spriteName = "Icon_BuyHB1";
                PercentMore = 0;
                break;
            case StoreHyberbitItem.Hb150:
                sku = IAPsku.Sku_Hb150;
                Hyperbits = 150;
                Icon.spriteName = "Icon_BuyHB2";
                PercentMore = 19;
                break;
            case StoreHyberbitItem.Hb350:
                // Only Hb350 and Hb5000 show a tag label, "MOST POPULAR" and "BEST VALUE".
                LabelValue.gameObject.SetActive(true);
                LabelValue.text = "MOST POPULAR";
                sku = IAPsku.Sku_Hb350;
                Hyperbits = 350;
                Icon.spriteName = "Icon_BuyHB3";
                PercentMore = 39;
                break;
            case StoreHyberbitItem.Hb1000:
                sku = IAPsku.Sku_Hb1000;
                Hyperbits = 1000;
                Icon.spriteName = "Icon_BuyHB4";
                PercentMore = 59;
                break;
            case StoreHyberbitItem.Hb2200:
                sku = IAPsku.Sku_Hb2200;
                Hyperbits = 2200;
                Icon.spriteName = "Icon_BuyHB5";
                PercentMore = 79;
                break;
            case StoreHyberbitItem.Hb5000:
                LabelValue.gameObject.SetActive(true);
                LabelValue.text = "BEST VALUE";
                sku = IAPsku.Sku_Hb5000;
                Hyperbits = 5000;
                Icon.spriteName = "Icon_BuyHB6";
                PercentMore = 99;
                break;
        }
        LabelPrice.text = "N/A";
        Name.text = string.Format("{0} Hb", Hyperbits);
        if (PercentMore > 0)
        {
            LabelDesc.text = string.Format("{0}% More Hb", PercentMore);
        }
        else
        {
            LabelDesc.text = string.Empty;
        }
        // Packs of 350 or more show the pet sprite and add a pet line. Hb350 gives "39% More
        // Hb\nIncludes Bling Bot Pet!", while Hb50 gets an empty description and no sprite.
        if (Hyperbits >= 350)
        {
            SpriteBBotSpecial.gameObject.SetActive(true);
            LabelDesc.text += "\nIncludes Bling Bot Pet!";
        }
        else
        {
            SpriteBBotSpecial.gameObject.SetActive(false);
        }
        Icon.MakePixelPerfect();
    }

    /// <summary>
    /// Replaces the "N/A" placeholder; a later SetItem call resets it to "N/A".
    /// </summary>
    public void SetPrice(string price)
    {
        LabelPrice.text = price;
    }


}
