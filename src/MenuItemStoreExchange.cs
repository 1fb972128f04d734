/*
 * Shows one exchange offer that trades a fixed number of hyperbits for coins. SetItem chooses the
 * hyperbit count, a value multiplier and an icon. UpdateItem computes the coin value from
 * PanelMain's current conversion rate. OnEnable recomputes that value each time the item is shown
 * after SetItem.
 */
using System;
using UnityEngine;
using BBDebug;
using System.Numerics;
using Quamefen;
using BigNum2;

public class MenuItemStoreExchange : MenuItemBase
{
    public UILabel LabelPriceHb;
    public UILabel LabelValue;

    [NonSerialized]
    public StoreExchangeItem type;

    [NonSerialized]
    public int Hyperbits;

    /// <summary>
    /// Value multiplier, which rises from 0.5 for one hyperbit to 3 for a hundred.
    /// </summary>
    private float fPercentBonus = 1f;
    [NonSerialized]
    public BigInteger biValue;

    public void SetItem(StoreExchangeItem _type)
    {
        type = _type;
        LabelValue.gameObject.SetActive(false);

        switch (type)
        {
            case StoreExchangeItem.Hb1:
                fPercentBonus = 0.5f;
                Hyperbits = 1;
                Icon.spriteName = "ExchangeCoin1";
                break;
            case StoreExchangeItem.Hb5:
                fPercentBonus = 1f;
                Hyperbits = 5;
                Icon.spriteName = "ExchangeCoin2";
                break;
            case StoreExchangeItem.Hb10:
                fPercentBonus = 1.5f;
                Hyperbits = 10;
                Icon.spriteName = "ExchangeCoin2";
                break;
            case StoreExchangeItem.Hb25:
                fPercentBonus = 2f;
                Hyperbits = 25;
                Icon.spriteName = "ExchangeCoin3";
                break;
            case StoreExchangeItem.Hb50:
                fPercentBonus = 2.5f;
                Hyperbits = 50;
                Icon.spriteName = "ExchangeCoin3";
                break;
            case StoreExchangeItem.Hb100:
                fPercentBonus = 3f;
                // Only the 100-hyperbit offer shows the extra value label.
                LabelValue.gameObject.SetActive(true);
                Hyperbits = 100;
                Icon.spriteName = "ExchangeCoin4";
                break;
        }
        LabelPriceHb.text = Hyperbits.ToString();

        Icon.MakePixelPerfect();
    }
    public void OnEnable()
    {
        // Skips the calculation while the type is still none.
        if (type != StoreExchangeItem.none)
            UpdateItem();
    }
    public void UpdateItem()
    {
        BigInteger bi = PanelMain.Instance.GetHyperbitBTCConversion();
        // For example, a rate of 1000 with Hb10 gives 1000 × 10 = 10000, times 1.5 gives 15000,
        // and then RoundTo3DigitValue is applied.
        biValue = bi * Hyperbits;
        biValue = BF.ToBigInt(BF.FromBigInt(biValue) * BF.num(fPercentBonus));
        biValue = QuameFen.RoundTo3DigitValue(biValue);
        // Values at or above the game's largest number are capped to it and marked "MAX".
        if (biValue >= PanelMain.Instance._biBiggestNumberInGame)
        {
            biValue = PanelMain.Instance._biBiggestNumberInGame;
            Name.text = string.Format("{0}\nMAX", QuameFen.SizeSuffixBig(biValue, "{0:0.##}"));
        }
        else
        {
            Name.text = string.Format("{0}", QuameFen.SizeSuffixBig(biValue, "{0:0.##}"));
        }
    }
}
