/*
 * Builds the current era's investment, room upgrade and software version lists from the two data
 * tables, reachable through the static Instance that Awake sets. DBInit loads the era first
 * because both builders filter rows by EraManager.currentEra. It builds investments before
 * upgrades because SoftwareAddTier reads _dbInvestments by level. OnEraChange empties the lists,
 * destroys any primary upgrade objects and rebuilds for the new era, and isReady is set at the end
 * of DBInit.
 */
using BigNum2;
using InitScripts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using GoogleFu;
using UnityEngine;

public class GameDB : MonoBehaviour
{
    public static bool isReady = false;
    public static GameDB Instance;


	[NonSerialized]
	public DB_Investments _gDBInvestments;
	[NonSerialized]
	public DB_RoomUpgrades _gDBUpgrades;	

	private bool _DebugShowVersions = false;

	public List<InvestmentEntry> _dbInvestments = new List<InvestmentEntry>();
	public List<UpgradeEntry> _dbUpgrade = new List<UpgradeEntry>();
	public List<SoftwareEntry> _dbVersions = new List<SoftwareEntry>();

	private void Awake()
	{
		Instance = this; 
	}

	public void DBInit()
	{
		_gDBInvestments = DB_Investments.Instance;
		_gDBUpgrades = DB_RoomUpgrades.Instance;

		EraManager.Init();		
		CreateInvestments();
		CreateUpgrades();

		if (Application.isEditor) DebugTapLevelRatios();
		
		isReady = true;
	}
	
	public void OnEraChange()
	{
		// Both builders only append, so every list is emptied first; _dbVersions is emptied as
		// well, since each new version takes the list's count as its id.
		_dbInvestments.Clear();
		foreach (UpgradeEntry ue in _dbUpgrade)
		{
			if (ue.goPrimary != null) Destroy(ue.goPrimary);
			ue.goPrimary = null;
			ue.lChildren.Clear();
		}
		_dbUpgrade.Clear();
		_dbVersions.Clear();
		
		CreateInvestments();
		CreateUpgrades();
	}

	/// <summary>
	/// Pairs each investment with the next three software versions and rates each version as
	/// versionVal over three taps of the investment value, plus 1. With fValue 1 over 12 seconds,
	/// versionVal is 12; against a value of 4 tapped three times, also 12, the ratio is 2.0x.
	/// </summary>
	private void DebugTapLevelRatios()
	{
		string s = "Level,Version,InvestmentVal,VersionVal,FastClick,Percent\n";
		int indexVer = 0;	
		BigInteger invDblVal = 0;
		double versionVal = 0;
		
		int index = 0;
		int clickAvgPerSec = 3;
		float currentSec = 12f;
		foreach (InvestmentEntry ie in _dbInvestments)
		{
			for (int j = 0; j < 3; j++)
			{
				if (indexVer < _dbVersions.Count)
				{
					SoftwareEntry ver = _dbVersions[indexVer];
					
					if (ver.fValue > 0)
					{
						versionVal = ver.fValue * currentSec;
						BigFloat newR = BF.num(versionVal) / BF.FromBigInt(ie.value * clickAvgPerSec);
						newR = newR + BF.num(1);
						string rs = newR.ToString();
						decimal r = decimal.Parse(rs);
						s += string.Format("{4},{5},{0},{1},{2},{3:0.0}x\n", 
	                        QuameFen.SizeSuffixBig(ie.value * clickAvgPerSec, "{0:0.##}"), QuameFen.SizeSuffixBig(ver.biValue, "{0:0.##}"), QuameFen.SizeSuffix((decimal)versionVal, "{0:0.#}"), 
	                        r, index, ver.Version);
					}
					else
					{
						invDblVal = ver.biValue * (int)currentSec;
						BigFloat newR = BF.FromBigInt(invDblVal) / BF.FromBigInt(ie.value * clickAvgPerSec);
						newR = newR + BF.num(1);
						string rs = newR.ToString();
						decimal r = decimal.Parse(rs);
						s += string.Format("{4},{5},{0},{1},{2},{3:0.0}x\n", 
						                   QuameFen.SizeSuffixBig(ie.value * clickAvgPerSec, "{0:0.##}"), QuameFen.SizeSuffixBig(ver.biValue, "{0:0.##}"), QuameFen.SizeSuffixBig(invDblVal, "{0:0.##}"), 
						                   r, index, ver.Version);
					}					
					indexVer++;
				}
			}
			index++;
		}
	}

	private void CreateInvestments()
	{
		float eraFactor = 1f;
		
		// Eras without a case keep factor 1; Prehistoric, for example, starts the first price at
		// 65 instead of 50.
		switch (EraManager.currentEra)
		{
		case GameEra.Modern:
			eraFactor = 1f;
			break;
		case GameEra.Prehistoric:
			eraFactor = 1.3f;
			break;
		case GameEra.Futuretopia:
			eraFactor = 1.35f;
			break;
		}
		BigFloat startPrice = BF.num(50d * eraFactor);
		BigFloat startValue = BF.num(4);
		string debugTapLevels = string.Empty;
		float levelMins = 3f;
		float startPriceBase = 1250f;
		float upgradeCostIncrease = 1.3f;
		foreach (DB_InvestmentsRow e in _gDBInvestments.Rows)
		{                
			if (e._era != (int)EraManager.currentEra) continue;
			BigInteger iPrice = BF.ToBigInt(startPrice);
			
			InvestmentEntry ie = new InvestmentEntry();
			ie.level = e._level;
			ie.rowID = e._id;
			ie.name = e._name;
			ie.icon = e._iconname;
			ie.price = iPrice;
			ie.row = e;
			ie.value = BF.ToBigInt(startValue);

			// Starts at 1.3 and grows by 0.155 per entry before rounding: 1.455 gives 1, 1.61
			// gives 2, and the cost reaches 3 at 2.54 on the eighth entry.
			upgradeCostIncrease += 0.155f;
			ie.upgradeCost = (ushort)Mathf.RoundToInt(upgradeCostIncrease);
			ie.levelPercent = 10f;
			
			if (ie.level > 1)
			{
				// Level 1 keeps 3 minutes; each later entry multiplies by 1.2 (3.6, 4.32, 5.18,
				// rounded to 4, 4, 5) until the value passes 50 and is pinned at 60.
				if (levelMins < 60) levelMins *= 1.2f;
				if (levelMins > 50) levelMins = 60;
			}
			ie.levelMins = Mathf.RoundToInt(levelMins);

			ie.value = QuameFen.RoundTo3DigitValue(ie.value);
			ie.price = QuameFen.RoundTo3DigitValue(ie.price);

			ie.basePrice = ie.price;
			ie.baseVal = ie.value;

			if (Application.isEditor) debugTapLevels += string.Format("Item: {0} = {1} Val: {2} Name: {3}\n", ie.level, QuameFen.SizeSuffixBig(ie.price, "{0:0.##}"), QuameFen.SizeSuffixBig(ie.value, "{0:0.##}"), ie.name);

			_dbInvestments.Add(ie);
			
			// The next price uses the current value before it grows: with Modern's factor 1, the
			// second entry gets 4 times 1250 = 5000 with value 24, and the third 24 times 2125 =
			// 51000 with value 144, before QuameFen rounding.
			startPrice = startValue * BF.num(startPriceBase) * BF.num(eraFactor);
			
			if (startPriceBase < 9000) 
				startPriceBase *= 1.7f;
			else
				startPriceBase += 1100;
			
			startValue *= BF.num(6);
		}
	}

	private void CreateUpgrades()
	{
		SoftwareEntry seTemp;
		UpgradeEntry ueTemp;
		bool bIsThisEra;

		int numTiers = 0;
		// The first pass counts this era's levelled rows so that the row whose level equals the
		// count is treated as the last tier, which relies on those levels running from 1 to
		// numTiers.
		foreach (DB_RoomUpgradesRow e in _gDBUpgrades.Rows)
		{
			bIsThisEra = e._era == (int)EraManager.currentEra;
			if (bIsThisEra && e._level >= 1) numTiers++;
		}
		
		int roomNum = 1;
		foreach (DB_RoomUpgradesRow e in _gDBUpgrades.Rows)
		{
			// Spaces and slashes are stripped, so a name such as "Desk Chair" parses as DeskChair;
			// a name that still doesn't match makes Enum.Parse throw and stops the whole build.
			string slotName = e._slotname.Replace(" ", string.Empty).Replace("/", string.Empty);
			UpgradeSlot slot = (UpgradeSlot) System.Enum.Parse(typeof(UpgradeSlot), slotName);
			bIsThisEra = e._era == (int)EraManager.currentEra;
			
			// Kept rows are pets from any era, era 0 rows and current era rows; rows with empty
			// _data are dropped before any tier or entry is made.
			if (slot != UpgradeSlot.Pet && !bIsThisEra && e._era != 0) continue;
			if (string.IsNullOrEmpty(e._data)) continue;

			if (e._level >= 1 && bIsThisEra)
			{
				seTemp = new SoftwareEntry();
				seTemp.id = _dbVersions.Count;
				seTemp.Version = e._level;
				SoftwareAddTier(seTemp, e._level, (e._level == numTiers));
			}
			
			ueTemp = new UpgradeEntry();
			
			ueTemp.rowID = e._id;
			ueTemp.row = e;
			ueTemp.legacyID = e._oldid;
			ueTemp.level = e._level;
			ueTemp.name = e._name;
			ueTemp.icon = e._iconname;			
			ueTemp.versionUnlock = e._version;
			ueTemp.slot = slot;
			if (ueTemp.slot == UpgradeSlot.Room) ueTemp.roomNum = roomNum++;

			if (ueTemp.level ==-1)
				ueTemp.unlockBonus = GetItemBonus(ueTemp);
			else
				ueTemp.unlockBonus = 0f;

			_dbUpgrade.Add(ueTemp);
		}
	}

	/// <summary>
	/// The row's _id2 takes precedence over the slot: 2 gives 30 and 6 gives 0; otherwise Pet gives
	/// 40, Computer and DeskChair give 30, the other listed slots give 20 and anything else gives
	/// 0.
	/// </summary>
	private float GetItemBonus(UpgradeEntry ue)
	{
		float bonus = 20f;
		switch (ue.row._id2)
		{
		case 2:
			return bonus * 1.5f;
		case 6:
			return 0f;
		}

		switch (ue.slot)
		{
		case UpgradeSlot.Bookcase:
			return bonus;
		case UpgradeSlot.Computer:
			return bonus * 1.5f;
		case UpgradeSlot.DeskChair:
			return bonus * 1.5f;
		case UpgradeSlot.Lamp:
			return bonus;
		case UpgradeSlot.Pet:
			return bonus * 2f;
		case UpgradeSlot.PetBed:
			return bonus;
		case UpgradeSlot.PictureFrame:
			return bonus;
		case UpgradeSlot.Poster:
			return bonus;
		case UpgradeSlot.SideDesk:
			return bonus;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Steps the version by 0.3 and carries one kind of power: a positive fVal grows fValue and
	/// leaves biValue at 0, otherwise biValue grows and fValue stays 0. Float powers of 2 or less
	/// snap to quarters, so 1.3 becomes 1.25, and larger ones snap to whole numbers.
	/// </summary>
	private SoftwareEntry SoftwareNextVersion(SoftwareEntry se, float fVal, BigInteger biVal, BigInteger biPrice)
	{
		SoftwareEntry seNew = new SoftwareEntry();
		seNew.Version = se.Version + 0.3f;
		seNew.id = _dbVersions.Count;
		
		if (fVal > 0)
		{
			seNew.fValue = se.fValue + fVal;
			if (seNew.fValue > 2)
				seNew.fValue = Mathf.RoundToInt(seNew.fValue);
			else
				seNew.fValue = (float) System.Math.Round(seNew.fValue * 4, MidpointRounding.ToEven) / 4f;
		}
		else
		{
			seNew.biValue = se.biValue + biVal;
		}

		seNew.price = se.price + biPrice;

		if (seNew.biValue == 666) seNew.biValue = 667; // HAS to be exact as the investment with same level, or it will show for a second then remove

		if (seNew.Version == 1.3f) seNew.price = 200; // SPECIAL CASE FOR BOTTOM PROGRESS BAR TO LOOK CORRECT IN v1.3
		
		seNew.price = QuameFen.RoundTo3DigitValue(seNew.price);
		seNew.biValue = QuameFen.RoundTo3DigitValue(seNew.biValue);
		if (_DebugShowVersions) D.Log(seNew);
		
		return seNew;
	}
	
	/// <summary>
	/// Adds the tier built from the investment at index level - 1, priced at three times that
	/// investment's price with 0.4 times its value as power. Unless isLast, it then adds two tiers
	/// that step toward the next investment by a fifth of the price gap. At level 1 the gap is
	/// 15000 - 150 before rounding, so a step is 2970, though a version equal to 1.3 is priced at
	/// 200.
	/// </summary>
	private void SoftwareAddTier(SoftwareEntry se, int level, bool isLast)
	{	
		float softwareAddedV1, softwareAddedV2;

		// --------- CURRENT INVESTMENT AS GUIDE
		InvestmentEntry ie = _dbInvestments[level-1];
		
		BigInteger iePower = ie.value;
		
		softwareAddedV1 = 0.4f; 
		softwareAddedV2 = 0.4f;

		int nextPriceMultiplier = 3;
		int priceMultiplier = 3;
		float powerSteps = 6f;
		float priceSteps = 5f;

		BigFloat bfPowerV1 = BF.FromBigInt(iePower) * BF.num(softwareAddedV1);
		iePower = BF.ToBigInt(bfPowerV1);
		
		se.price = ie.price * priceMultiplier;

		// Powers under 10 go into fValue as whole numbers and larger ones into biValue; level 1
		// then forces fValue to 1.
		if (iePower < 10) // Make floats into ints
			se.fValue = (int)iePower;
		else
			se.biValue = iePower;

		if (level == 1) se.fValue = 1;

		se.price = QuameFen.RoundTo3DigitValue(se.price);
		se.biValue = QuameFen.RoundTo3DigitValue(se.biValue);
		
		_dbVersions.Add(se);

		if (_DebugShowVersions) D.Log(se);
		
		if (isLast) return; // DON'T ADD EXTRA TIERS ON LAST LEVEL OF ERA
		
		// ---------- NEXT INVESTMENT AS GUIDE
		InvestmentEntry ieNext = _dbInvestments[level];
		
		BigInteger iePowerNext = ieNext.value;
		
		BigFloat bfPowerV2 = BF.FromBigInt(iePowerNext) * BF.num(softwareAddedV2);
		iePowerNext = BF.ToBigInt(bfPowerV2);
		
		float diffFloat = 0;
		// diffFloat stays 0 for large powers, which sends SoftwareNextVersion down the BigInteger
		// branch; sPower uses integer division by 6.
		if (iePower < 10) // Floats are turned into Ints - so range is too small for careful diffs.
			diffFloat = (float)(iePowerNext - iePower) / powerSteps;

		BigInteger sPower = (iePowerNext - iePower) / (int)powerSteps;

		BigInteger sPrice = (ieNext.price * nextPriceMultiplier - ie.price * priceMultiplier) / (int)priceSteps;
		
		// ----- NEXT TIERS
		
		SoftwareEntry se1 = SoftwareNextVersion(se, diffFloat, sPower, sPrice);
		_dbVersions.Add(se1);
		se1 = SoftwareNextVersion(se1, diffFloat, sPower, sPrice);
		_dbVersions.Add(se1);
	}
}
