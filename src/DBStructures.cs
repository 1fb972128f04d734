/*
 * Plain data holders for the investment, room upgrade and software version entries that GameDB
 * builds from table rows and keeps in its lists. InvestmentEntry and UpgradeEntry keep the row
 * they came from and save themselves through PanelMain.Instance. UpgradeEntry's hidden, active and
 * unlocked properties refresh every linked menu item, but only when the stored flag actually
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using InitScripts;
using UnityEngine;
// ReSharper disable InconsistentNaming

public class InvestmentEntry
{
	public string name = string.Empty;
	public string icon = string.Empty;

	public int level;
	public int rowID;
	
	public int qty;
	
	public BigInteger value;
	public BigInteger price;
	/// <summary>
	/// Both copy the rounded price and value when GameDB.CreateInvestments creates the entry, so
	/// the starting figures survive later changes to price and value.
	/// </summary>
	public BigInteger basePrice;
	public BigInteger baseVal;

	public int offlineLevel;
	public MenuItemInvestments menuItem;
	public int levelMins;
	public float levelPercent;

	/// <summary>
	/// The default 3 is overwritten for each entry in GameDB.CreateInvestments, where the cost
	/// comes from a running total rounded to an integer.
	/// </summary>
	public ushort upgradeCost = 3;
	public GoogleFu.DB_InvestmentsRow row;
	public void Save()
	{
		PanelMain.Instance.SettingsDBSaveInvestment(this);
	}

	public override string ToString()
	{
		return string.Format("id: {0} name: {1} qty: {2} price: {3} value: {4} level: {5}", 
			level, name, qty, price, QuameFen.SizeSuffixBigRain(value, "{0:0.#}"), offlineLevel);
	}
}


public class RoomItemSlot
{
	public UpgradeSlot slotType;
	public UpgradeEntry ue;
}

public class UpgradeEntry
{
	public string name = string.Empty;
	public string icon = string.Empty;

	public List<MenuItemUpgrades> menuItems = new List<MenuItemUpgrades>();
	
	public int rowID;
	public int level;
	public int legacyID;
	public float versionUnlock;
	public float unlockBonus;
	
	/// <summary>
	/// Writing these public backing fields directly, as Lock does, skips both the change check and
	/// the menu refresh of the matching properties.
	/// </summary>
	public bool _isUnlocked;
	public bool _isActive;
	public bool _isHidden;
	public bool isHidable;

	public UpgradeSlot slot;
	public int roomNum;

	public List<ChildEntry> lChildren = new List<ChildEntry> ();
	public GameObject legacyGameObject;
	public GameObject goPrimary;
	public GameObject[] slotPeers;
	public Hashtable htOnDisable;
	public Hashtable htGlobalOnEnable;

	public GoogleFu.DB_RoomUpgradesRow row;

	public bool isHidden   
	{ 
		get { return _isHidden; }
		set
		{
			if (_isHidden != value)
			{
				_isHidden = value;
				UpdateMenuItems();
			}
		}
	}

	public bool isActive   
	{ 
		get { return _isActive; }
		set
		{
			if (_isActive != value)
			{
				_isActive = value;
				UpdateMenuItems();
			}
		}
	}

	public bool isUnlocked   
	{ 
		get { return _isUnlocked; }
		set
		{
			if (_isUnlocked != value)
			{
				_isUnlocked = value;
				UpdateMenuItems();
			}
		}
	}

	public void UpdateMenuItems()
	{
		menuItems.ForEach(mi => mi.UpdateItem());
	}

	/// <summary>
	/// Clearing all three flags at once refreshes the menu items at most once instead of up to
	/// three times through the properties; the entry is saved whether or not bUpdate asks for a
	/// refresh.
	/// </summary>
	public void Lock(bool bUpdate)
	{
		_isHidden = _isActive = _isUnlocked = false;
		if (bUpdate) UpdateMenuItems();
		Save();
	}

	public void Save()
	{
		PanelMain.Instance.SettingsDBSaveUpgrade(this);
	}

	public override string ToString()
	{
		return string.Format("id: {0} name: {1} versionUnlock: {2:0.0}", level, name, versionUnlock);
	}

	public class ChildEntry 
	{
		public Hashtable ht;
		public GameObject go;
	}
}

public class SoftwareEntry
{
	public int id;	
	public float Version;	
	public float fValue;
	public BigInteger biValue;
	public BigInteger price;
	
	public override string ToString()
	{
		return string.Format("id: {0} ver: {1:0.0} fValue: {2:0.##} biValue: {4} price: {3}", 
			id, Version, fValue, QuameFen.SizeSuffixBig(price, "{0:0.##}"), QuameFen.SizeSuffixBig(biValue, "{0:0.##}"));
	}
}
