using System;
using UnityEngine;

/// <summary>
/// Row for a room upgrade, a pet or an event item: locked until its BitMiner version (or
/// purchase), then tapped to switch it into the room.
/// </summary>
public class MenuItemUpgrades : MenuItemBase
{
    public enum StoreType
    {
        Upgrade,
        Pet,
        Event,
    }

    public UILabel LabelStatus;
    public UILabel LabelHB;
    public GameObject goButtonHb;

    [NonSerialized]
    public UpgradeEntry ue;
    [NonSerialized]
    public StoreType storeType = StoreType.Upgrade;
    /// <summary>
    /// Unlock items are bought or earned in their own store rather than by a BitMiner version.
    /// </summary>
    [NonSerialized]
    public bool isUnlockItem;

    /// <summary>
    /// Joins the entry, which refreshes this row whenever its state changes.
    /// </summary>
    public void SetEntry(UpgradeEntry _ue)
    {
        ue = _ue;
        if (!ue.menuItems.Contains(this))
        {
            ue.menuItems.Add(this);
        }
        Name.text = ue.name;
        if (!string.IsNullOrEmpty(ue.icon))
        {
            Icon.spriteName = ue.icon;
        }
        UpdateItem();
    }

    /// <summary>
    /// A locked unlock item sold for hyperbits.
    /// </summary>
    bool HasHbPrice
    {
        get { return isUnlockItem && !ue.isUnlocked && ue.row != null && ue.row._hbcost > 0; }
    }

    /// <summary>
    /// A locked item without a price stays out of the room: the tap only plays the error sound.
    /// </summary>
    public override void Clicked()
    {
        if (!ue.isUnlocked && !HasHbPrice)
        {
            SoundManager.PlaySound(SoundName.UIError);
            return;
        }
        base.Clicked();
    }

    public void UpdateItem()
    {
        if (ue == null) return;

        bool bHbPrice = HasHbPrice;
        goButtonHb.SetActive(bHbPrice);
        if (bHbPrice)
        {
            LabelHB.text = ue.row._hbcost.ToString();
        }

        if (ue.slot == UpgradeSlot.ResetStart)
        {
            LabelStatus.text = "Tap to Revert";
        }
        else if (ue.isActive && !ue.isHidden)
        {
            LabelStatus.text = "[00FF00]ACTIVE";
        }
        else if (ue.isUnlocked)
        {
            LabelStatus.text = "Tap to Switch";
        }
        else if (bHbPrice)
        {
            LabelStatus.text = "Tap to Buy";
        }
        else if (isUnlockItem || ue.versionUnlock < 1f)
        {
            LabelStatus.text = "[cccccc]LOCKED";
        }
        else
        {
            LabelStatus.text = string.Format("[cccccc]Unlocks at BitMiner v.{0:0.0}", ue.versionUnlock);
        }

        Icon.color = (ue.isUnlocked || bHbPrice) ? Color.white : Color.grey;
    }
}
