/*
 * Shows one investment entry's name, quantity, price and per-second value. SetEntry links the
 * entry back to this item through ie.menuItem and draws it. UpdateItem redraws everything, while
 * UpdateBonus redraws only the value label, scaled by PanelMain's logged bonus.
 */
using System;
using Quamefen;
using System.Numerics;
using UnityEngine;
using BBDebug;
using BigNum2;

public class MenuItemInvestments : MenuItemBase
{
    [NonSerialized] public InvestmentEntry ie;
    public UILabel Qty;
    public UILabel Price;
    public UILabel Value;

    private double lastBonusRun = -1d;

    public void SetEntry(InvestmentEntry _ie)
    {
        ie = _ie;
        ie.menuItem = this;
        Icon.spriteName = ie.icon;
        UpdateItem();
    }

    public void UpdateItem()
    {
        // An offline level above 0 shows in green. An owned entry without one shows "No Offline
        // Earning", and an entry with neither keeps a blank second line.
        if (ie.qty > 0 || ie.offlineLevel > 0)
        {
            if (ie.offlineLevel > 0)
            {
                Name.text = string.Format("{0}\n[sup][00ff00]Offline Level {1}", ie.name, ie.offlineLevel);
            }
            else
            {
                Name.text = string.Format("{0}\n[sup][cccccc]No Offline Earning", ie.name);
            }
        }
        else
        {
            Name.text = string.Format("{0}\n", ie.name);
        }

        Qty.text = string.Format("{0}", ie.qty);
        // At or above GameVars.MaxInvestmentQty the price reads "MAX" instead of a number.
        if (ie.qty >= GameVars.MaxInvestmentQty)
        {
            Price.text = "MAX";
        }
        else
        {
            Price.text = QuameFen.SizeSuffixBig(ie.price, "{0:0.##}");
        }

        UpdateBonus();

        // A grey icon marks investments not yet owned.
        if (ie.qty == 0)
        {
            Icon.color = Color.grey;
        }
        else
        {
            Icon.color = Color.white;
        }
    }
    /// <summary>
    /// Update value bonus
    /// </summary>
    public void UpdateBonus()
    {
        // Skips work when the logged bonus matches the last one drawn; lastBonusRun starts at -1,
        // below any bonus, so the first call draws.
        double dBonus = PanelMain.Instance._lastBonusLogged;

        if (lastBonusRun == dBonus)
        {
            // bonus not changed.
            return;
        }
        lastBonusRun = dBonus;
        BigInteger bi = ie.value;

        // Because the early return compares only the bonus, a change in ie.value alone does not
        // redraw Value. A bonus of 1.0 or less shows the raw value; for example, value 200 with
        // bonus 1.5 becomes 300 before RoundTo3DigitValue.
        if (dBonus > 1.0d)
        {
            BigFloat bf = BF.FromBigInt(ie.value);
            bi = BF.ToBigInt(bf * BF.num(dBonus));
            bi = QuameFen.RoundTo3DigitValue(bi);
        }
        Value.text = string.Format("+{0}/sec", QuameFen.SizeSuffixBig(bi, "{0:0.##}"));
    }
}
