/*
 * Sets up a character store entry. Only CustomizeChar is handled, which takes its hyperbit cost
 * from GameVars. Price is never assigned here, so the dollar label is left as it was.
 */
using System;
using UnityEngine;

public class MenuItemStoreChar : MenuItemBase
{
    public UILabel LabelPrice;
    public UILabel LabelPriceHb;
    public GameObject goButtonPrice;
    public GameObject goButtonHb;
    public UILabel LabelName2;

    [NonSerialized]
    public StoreCharItem type;

    [NonSerialized]
    public int Hyperbits;
    [NonSerialized]
    public float Price;
    [NonSerialized]
    public bool isOwned;

    public void SetItem(StoreCharItem _type)
    {
        type = _type;
        LabelName2.text = string.Empty;
        switch (type)
        {
            case StoreCharItem.CustomizeChar: // just to change appearance, no ability
                {
                    Hyperbits = GameVars.HbCostAvatarChange;
                }
                break;
        }
        Icon.MakePixelPerfect();
        // Labels are written only for positive costs, so a zero cost keeps the prefab's text.
        if (Hyperbits > 0)
            LabelPriceHb.text = Hyperbits.ToString();
        if (Price > 0f)
            LabelPrice.text = string.Format("${0}", Price);

        UpdateItem();
    }
    /// <summary>
    /// The switch has no cases, so this currently does nothing.
    /// </summary>
    public void UpdateItem()
    {
        switch (type)
        {
        }
    }
}
