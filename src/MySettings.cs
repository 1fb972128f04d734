/*
 * Stores game settings in Unity PlayerPrefs under keys built from a SaveKeys value, an era, and
 * for database-backed keys the static dbID. Each typed Load first copies a missing key from
 * PanelMain's older settings store when isLegacyMode is on, then reads it; Save writes ints and
 * floats natively, bools as 1/0 ints, and long, double and BigInteger values as Base64 strings.
 * Cloud backup walks every era and every SaveKeys value, then each investment, room upgrade and
 * achievement row, and uses GetSaveKeyType to decide how each value is read; the result is encoded
 * as UTF-8 JSON. OnCloudDataLoaded walks the same keys in the same order to write the values back
 * and reload game state. dbID is shared mutable state that GetKeyString reads, so it has to be set
 * to the right row id before any database key is built.
 */
using System;
using System.Text;
using System.Numerics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MySettings
{
	/// <summary>
	/// GetKeyString reads this only for the DB investment, DB upgrade and achievement keys. The
	/// cloud routines set it to -1 before their generic pass and then to each row's _id before
	/// building that row's keys.
	/// </summary>
	public static int dbID; // helper for setting upgrades/achievements from cloud
	public MySettings()
	{

	}


	/// <summary>
	/// Every key string from GetKeyString starts with this prefix, so changing it makes all values
	/// already stored unreachable through this class.
	/// </summary>
	public static string prefixString = "BBDAT_";
	/// <summary>
	/// While true, any Load that finds its key missing first saves PanelMain's older value under
	/// the new key, so the migration runs at most once per key.
	/// </summary>
	public static bool isLegacyMode=true;

	/// <summary>
	/// Slot names from CloudGetSaveSlotName are built as this prefix, the slot number, an
	/// underscore and the install id, for example BBSave2_417.
	/// </summary>
	public static string _CloudSavePrefix = "BBSave";
	public static string _CloudListName = "BBList";


	#region Load/Save Methods
	/// <summary>
	/// Passes GameEra.none, so the key resolves to the era that is current at call time.
	/// </summary>
	public static int Load (SaveKeys key, int def)
	{
		return LoadEra (key, def, GameEra.none);
	}

	/// <summary>
	/// An era of none falls back to EraManager.currentEra inside GetKeyString. The legacy migration
	/// below saves through Save, which always uses the current era, so it runs only when era is none
	/// or the current era; another era's missing key reads def.
	/// </summary>
	public static int LoadEra (SaveKeys key, int def, GameEra era)
	{
		// The same era has to be passed when saving, or the value lands under a different key than
		// this reads.
		string skey = GetKeyString (key, era);

		// migrate from old settings
		if (isLegacyMode && !PlayerPrefs.HasKey (skey) && (era == GameEra.none || era == EraManager.currentEra))
		{
			// load old value stores in original PlayerPrefs
			Save (key, PanelMain.Instance.SettingLoad<int> (key, def));	
		}

		// PlayerPrefs returns def when the key is still missing, for example another era's key.
		return PlayerPrefs.GetInt (skey, def);

	}

	/// <summary>
	/// Unlike LoadEra this takes no era, so both the migration Save and the read use the current
	/// era's key.
	/// </summary>
	public static string Load (SaveKeys key, string def)
	{
		string skey = GetKeyString (key);

        if (isLegacyMode && !PlayerPrefs.HasKey (skey))
        {
            // load old value stores in original PlayerPrefs
            Save(key, PanelMain.Instance.SettingLoad<string>(key, def));
        }

		// After a legacy migration the key exists, so def is returned here only when legacy mode
		// is off and nothing was ever saved.
		return PlayerPrefs.GetString (skey, def);
	}

	/// <summary>
	/// Booleans are stored as ints, so any nonzero stored value reads as true.
	/// </summary>
	public static bool Load (SaveKeys key, bool def)
	{
		string skey = GetKeyString (key);
        // migrate from old settings
        if (isLegacyMode && !PlayerPrefs.HasKey (skey))
		{
            // load old value stores in original PlayerPrefs
			Save (key, PanelMain.Instance.SettingLoad<bool> (key, def));	
		}

		// The default is encoded the same way as Save(bool) encodes values, so a missing key
		// returns def unchanged.
		int intDef = def ? 1 : 0;
		int i = PlayerPrefs.GetInt (skey, intDef);
		return i != 0;

	}

	/// <summary>
	/// Longs are stored as Base64 text of BitConverter's 8 bytes, not with SetInt, because
	/// PlayerPrefs ints are only 32 bits.
	/// </summary>
	public static long Load (SaveKeys key, long def)
	{
		string skey = GetKeyString (key);
		if (isLegacyMode && !PlayerPrefs.HasKey (skey))
		{
            // load old value stores in original PlayerPrefs
			Save (key, PanelMain.Instance.SettingLoad<long> (key, def));	
		}

        // new migrate from PanelMain
        if (!PlayerPrefs.HasKey(skey))
            return def;

        // Decoding fails on text that is not valid Base64 or on fewer than 8 decoded bytes; either
        // exception falls through to def.
        try
        {
            // On a little-endian device, Save(key, 1L) writes bytes 01 00 00 00 00 00 00 00 as
            // "AQAAAAAAAAA=", which decodes back to 1 here.
            byte[] bytes = Convert.FromBase64String(PlayerPrefs.GetString (skey));
            return BitConverter.ToInt64 (bytes, 0);
        }
        catch(Exception e)
        {

        }

        // Reached only when the stored text could not be turned into a long.
        return def;
	}

	/// <summary>
	/// Floats use PlayerPrefs' own float storage, so only the legacy copy step is needed before the
	/// read.
	/// </summary>
	public static float Load (SaveKeys key, float def)
	{
		string skey = GetKeyString (key);
		if (isLegacyMode && !PlayerPrefs.HasKey (skey))
		{
            // load old value stores in original PlayerPrefs
			Save (key, PanelMain.Instance.SettingLoad<float> (key, def));	
		}
		return PlayerPrefs.GetFloat (skey, def);

	}

	/// <summary>
	/// Doubles use the same 8-byte Base64 scheme as longs, so a double reads back exactly, without
	/// float rounding.
	/// </summary>
	public static double Load (SaveKeys key, double def)
	{
		string skey = GetKeyString (key);
		if (isLegacyMode && !PlayerPrefs.HasKey (skey))
		{
            // load old value stores in original PlayerPrefs
			Save (key, PanelMain.Instance.SettingLoad<double> (key, def));	
		}

        // new migrate from PanelMain
        if (!PlayerPrefs.HasKey(skey))
            return def;

        try
        {
            byte[] bytes = Convert.FromBase64String(PlayerPrefs.GetString(skey));
            return BitConverter.ToDouble(bytes, 0);
        }
        catch (Exception e)
        {

        }


        return def;

	}

	/// <summary>
	/// The legacy store holds BigIntegers as raw bytes, so the old value is fetched with def's
	/// bytes as its default and converted before it is saved in the Base64 form.
	/// </summary>
	public static BigInteger Load (SaveKeys key, BigInteger def)
	{
		string skey = GetKeyString (key);
		if (isLegacyMode && !PlayerPrefs.HasKey (skey))
		{
            // load old value stores in original PlayerPrefs
            // convert BigInteger 
			Save (key, new BigInteger (PanelMain.Instance.SettingLoadRaw (key, def.ToByteArray ())));	
		}

        // A missing key returns def without decoding.
        if (!PlayerPrefs.HasKey(skey))
            return def;

        // A stored empty string decodes to zero bytes, and new BigInteger of an empty array is
        // zero, so that case returns 0 rather than def.
        try
        {
            byte[] bytes = Convert.FromBase64String(PlayerPrefs.GetString(skey));
            // The bytes are the two's-complement little-endian form from ToByteArray; for example
            // 255 is stored as FF 00 ("/wA="), with the extra zero byte keeping it positive.
            return new BigInteger(bytes);
        }
        catch (Exception e)
        {

        }


        return def;

	}


	/// <summary>
	/// Every Save overload calls GetKeyString without an era, so it always writes the current era's
	/// key; values for other eras can only be written by the cloud restore.
	/// </summary>
	public static void Save (SaveKeys key, int val)
	{		
		PlayerPrefs.SetInt (GetKeyString (key), val);
	}

	public static void Save (SaveKeys key, string val)
	{
		PlayerPrefs.SetString (GetKeyString (key), val);
	}

	public static void Save (SaveKeys key, float val)
	{
		PlayerPrefs.SetFloat (GetKeyString (key), val);
	}

	/// <summary>
	/// The bytes follow the device's byte order, the same order Load(long) uses to read them back.
	/// </summary>
	public static void Save (SaveKeys key, long val)
	{
        // Converted to byte[] encoded 64
        byte[] bytes = BitConverter.GetBytes(val);
        	
		PlayerPrefs.SetString (GetKeyString (key), Convert.ToBase64String(bytes));
	}

	public static void Save (SaveKeys key, double val)
	{
        // Converted to byte[] encoded 64
        byte[] bytes = BitConverter.GetBytes(val);

        PlayerPrefs.SetString (GetKeyString (key), Convert.ToBase64String(bytes));
	}

	public static void Save (SaveKeys key, BigInteger val)
	{
		PlayerPrefs.SetString (GetKeyString (key), Convert.ToBase64String (val.ToByteArray ()));
	}


	/// <summary>
	/// Stored as 1 or 0 so that Load(bool) and the cloud Integer path, which copies ints as text,
	/// both handle it.
	/// </summary>
	public static void Save (SaveKeys key, bool val)
	{
		int i = val ? 1 : 0;
		PlayerPrefs.SetInt (GetKeyString (key), i);

	}


	/// <summary>
	/// Removes only the current era's key; the same setting stored for other eras stays.
	/// </summary>
	public static void Delete (SaveKeys key)
	{
		PlayerPrefs.DeleteKey (GetKeyString (key));
	}
	/// <summary>
	/// PlayerPrefs changes can stay in memory until this flush or until the application quits.
	/// </summary>
	public static void SaveToDisk ()
	{
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Moves an int stored under a free-form old key into skNew and deletes the old key, so later
	/// calls find nothing to move. The Save comes before the Load, so Load then returns the moved
	/// value. Without an old key this behaves like Load(skNew, def), including the legacy
	/// migration.
	/// </summary>
	public static int LoadMigratePP (string oldKey, SaveKeys skNew, int def)
	{
		if (PlayerPrefs.HasKey (oldKey))
		{
			int i = PlayerPrefs.GetInt (oldKey);
			PlayerPrefs.DeleteKey (oldKey);
			Save (skNew, i);
			D.Log ("LoadMigratePP Migrated {0} to {1} = {2}", oldKey, skNew, i);
		}
		return Load (skNew, def);
	}
	#endregion




	#region SaveKeys and PlayerPrefs

	/// <summary>
	/// With prefix BBDAT_, dbID 12 and a key whose enum value is n, the results are: investment
	/// keys BBDAT_DBI_12-n, upgrade keys BBDAT_DBU_12-n, per-era upgrade keys BBDAT_DBU_12-Ee-n for
	/// era value e, achievement keys BBDAT_ACHV_12-n, an era-specific key in a non-Modern era
	/// BBDAT_Ee-n, and every other case BBDAT_n.
	/// </summary>
	public static string GetKeyString (SaveKeys sk, GameEra era = GameEra.none)
	{    
        // Resolving none here means the same call returns different keys after
        // EraManager.currentEra changes.
        if (era == GameEra.none)
        {
            era = EraManager.currentEra;
        }

        switch (sk)
        {
            case SaveKeys.DBInvestmentQty:
            case SaveKeys.DBInvestmentOfflineLevel:
            case SaveKeys.DBInvestmentPrice:

                // Investment keys ignore the era, so every era shares one value per row.
                return string.Format("{0}DBI_{1}-{2}", prefixString, dbID, (int)sk);

            case SaveKeys.DBUpgradeActive:
            case SaveKeys.DBUpgradeUnlocked:
            case SaveKeys.DBUpgradeHidden:

                return string.Format("{0}DBU_{1}-{2}", prefixString, dbID, (int)sk);
            case SaveKeys.DBUpgradeActiveEra:
            case SaveKeys.DBUpgradeHiddenEra:

                // These two keys are the only ones that keep the era in the key even for Modern,
                // so each era, Modern included, has its own value per row.
                return string.Format("{0}DBU_{1}-E{2}-{3}", prefixString, dbID, (int)era, (int)sk);


            case SaveKeys.achvUnlocked:
        case SaveKeys.achvTierUnlocked:
        case SaveKeys.achvAlertOn:

            return string.Format ("{0}ACHV_{1}-{2}", prefixString, dbID, (int)sk);
            default:
                // Modern and non-era keys share the plain format, so an era-specific key in Modern
                // has the same key string it would have if it were not era-specific.
                if (era != GameEra.Modern && IsKeyEraSpecific(sk))
                {
                    return string.Format("{0}E{1}-{2}", prefixString, (int)era, (int)sk);
                }
                else
                {
                    return string.Format("{0}{1}", prefixString, (int)sk);
                }
        }


	}
    /// <summary>
    /// Decides which default-branch keys get separate values per era, and which keys the cloud
    /// routines copy for non-Modern eras. Adding a key here moves its non-Modern storage to a new
    /// key string, so values already saved under the plain key stop being read in those eras. The
    /// two DBUpgrade*Era entries do not change GetKeyString, which handles them earlier; they let
    /// the cloud routines through for non-Modern eras.
    /// </summary>
    public static bool IsKeyEraSpecific (SaveKeys sk)
    {
        switch (sk)
        {
            case SaveKeys.statTasksCompleted:
            case SaveKeys.taskGenGoalCoinTotal:
            case SaveKeys.currentBTCTaskTap:
            case SaveKeys.taskSkipDisabled:
            case SaveKeys.currentBTC:
            case SaveKeys.softwareVersion:
            case SaveKeys.lastPause:
            case SaveKeys.taskStageCompleted:
                

            case SaveKeys.taskTotalStages:
            case SaveKeys.statLoseInvestment:
            case SaveKeys.statResets:
            case SaveKeys.statResetsWithBonus:
            case SaveKeys.statMiningTapsSession:            
            case SaveKeys.taskGenType:
            case SaveKeys.taskGenGoalItem:
            case SaveKeys.taskGenGoalTotal:   
            case SaveKeys.taskGenGoalTotalBig:
            case SaveKeys.taskGenGoalVersion:
            case SaveKeys.lastServerDate:
            case SaveKeys.taskSkipCount:
            case SaveKeys.taskGenGoalRewardType:
            case SaveKeys.statTimeOnlineThisEra:
            case SaveKeys.investLastScrollY:
            case SaveKeys.taskBadgeVisible:
            case SaveKeys.taskGenGoalReward:


            case SaveKeys.DBUpgradeActiveEra:
            case SaveKeys.DBUpgradeHiddenEra:

            case SaveKeys.lastPauseDate:
            case SaveKeys.roomChanged:

            case SaveKeys.statTimeOnlineThisEraReinvest:
                return true;
        }
        return false;
    }
    /// <summary>
    /// Adds one PlayerPrefs value to the cloud dictionary, keyed by its full key string for the
    /// given era.
    /// </summary>
    static void CloudItemAdd(SaveKeys sk, Dictionary<string,string> dict, GameEra era)
    {
        string sKey = GetKeyString(sk, era);
        string sValue = string.Empty;
        // A key that is not era-specific resolves to the same key string in every era, so it is
        // only taken on the Modern pass.
        if(era != GameEra.Modern && !IsKeyEraSpecific(sk))
        {
            return;
        }

        // The key type decides both how the value is read and whether it is included at all.
        var skType = GetSaveKeyType (sk);
        switch (skType)
        {
            // Encrypted values come from PanelMain rather than PlayerPrefs, so they are read even
            // when sKey itself is absent.
            case SaveKeyType.Encrypted:
                switch (sk)
                {
                    case SaveKeys.currentHyperbit:
                        sValue = PanelMain.Instance._currentHyperbit.ToString ();
                        break;
                    case SaveKeys.premiumSpinOwned:
                        sValue = PanelMain.Instance.SettingLoadPrefsEnc<int> (SaveKeys.premiumSpinOwned, 0).ToString ();
                        break;
                }
                break;
            // Missing keys become null, and null is dropped below, so the backup holds only values
            // that exist.
            case SaveKeyType.String:
                if (PlayerPrefs.HasKey (sKey))
                {
                    sValue = PlayerPrefs.GetString (sKey);
                }
                else
                {
                    sValue = null;
                }
                break;
            // The float is stored as its ToString text and parsed back with float.TryParse on
            // restore.
            case SaveKeyType.Float:
                if (PlayerPrefs.HasKey (sKey))
                {
                    sValue = PlayerPrefs.GetFloat (sKey).ToString ();
                }
                else
                {
                    sValue = null;
                }
                break;
            // Bools saved through Save(bool) are Integer keys here, so they travel as "0" or "1".
            case SaveKeyType.Integer:
                if (PlayerPrefs.HasKey (sKey))
                {
                    sValue = PlayerPrefs.GetInt (sKey).ToString ();
                }
                else
                {
                    sValue = null;
                }
                break;

            // Skip keys, including the cloud bookkeeping keys, are never written to the backup.
            case SaveKeyType.Skip:
                return;

            // Unknown keys, and any type GetSaveKeyType does not return, are left out with a
            // warning.
            default:
                D.LogW ("CloudAdd unhandled SaveKeyType {0}, skipping", skType);
                return;

        }


        // When a key string comes up twice, the first value added is kept.
        if(dict.ContainsKey(sKey))
        {
            D.LogW("CloudAdd already contains key {0}, skipping", sKey);
            return;
        }

        // An empty stored string is dropped along with missing values, so it is not part of the
        // backup.
        if(string.IsNullOrEmpty(sValue))
        {
            return;
        }
        dict.Add(sKey, sValue);
    }



    /// <summary>
    /// Maps each key to the way the cloud routines read and write it. Integer covers both ints and
    /// 1/0 bools. String keys are copied as raw text, so Base64-encoded longs, doubles and
    /// BigIntegers round-trip unchanged. A SaveKeys value with no case here logs an error and
    /// returns Unknown, which leaves it out of cloud saves and restores.
    /// </summary>
    static SaveKeyType GetSaveKeyType(SaveKeys sk)
    {

        switch (sk)
        {
            #region Encrypted
            case SaveKeys.currentHyperbit:
            case SaveKeys.premiumSpinOwned:
                return SaveKeyType.Encrypted;
            #endregion
            #region String
            case SaveKeys.reviewVersionPromptNew:
            case SaveKeys.lastPlayedVersionNew:
                return SaveKeyType.String;

            case SaveKeys.currentBTC:
            case SaveKeys.taskGenGoalCoinTotal:
            case SaveKeys.currentBTCTaskTap:
            case SaveKeys.DBInvestmentPrice:
                return SaveKeyType.String;

            case SaveKeys.statTimeOnlinePlayed:
            case SaveKeys.statTimeOnlineThisEra:
            case SaveKeys.statTimeOnlineThisEraReinvest:
                return SaveKeyType.String;

            case SaveKeys.hbToday:
            case SaveKeys.randomEventHb:
            case SaveKeys.randomEventMod:
            case SaveKeys.statBoxOpens:
            case SaveKeys.statMiningTaps:
            case SaveKeys.statMiningTapsSession:

            case SaveKeys.taskGenGoalTotalBig:
            case SaveKeys.lastServerSettingUpdate:
			case SaveKeys.statTasksCompleted:
            case SaveKeys.lastSelfiePrompt:
            case SaveKeys.statUnboxedHbAllTime:
            case SaveKeys.lastVunglePlayedDate:
                return SaveKeyType.String;
            #endregion
            #region Float
            case SaveKeys.randomEventMinutes:
            case SaveKeys.passiveBuffLeft:
            case SaveKeys.taskGenGoalVersion:
            case SaveKeys.lastPlayedVersion:
            case SaveKeys.reviewVersionPrompt:
            case SaveKeys.buffTurboMinerLeft:
            case SaveKeys.investLastScrollY:
                return SaveKeyType.Float;
            #endregion
            #region Integer
            case SaveKeys.softwareVersion:
            case SaveKeys.randomEventPicked:
            case SaveKeys.passiveBuffType:
            case SaveKeys.passiveBuffMod:            
            case SaveKeys.highestTaskCompleted:
            case SaveKeys.taskStageCompleted:
                
            case SaveKeys.statLoseInvestment:
           
            case SaveKeys.statResets:
            case SaveKeys.statResetsWithBonus:
                
            case SaveKeys.charShirtColor:
            case SaveKeys.charHairColor:
            case SaveKeys.charSkinColor:
            case SaveKeys.charShirtType:
            case SaveKeys.charHairType:
            case SaveKeys.charHatType:
            case SaveKeys.charGender:
            case SaveKeys.IAPAutoMinerLevel:
            case SaveKeys.charFacialHairType:
            case SaveKeys.charFacialHairColor:
            case SaveKeys.charGlassesType:
                
            case SaveKeys.taskGenType:
            case SaveKeys.taskGenGoalItem:
            case SaveKeys.taskGenGoalTotal:   

            case SaveKeys.premiumVideoCount:
            case SaveKeys.emailVideoCount:
            case SaveKeys.emailBannerCount:


            case SaveKeys.taskGenGoalReward:    
                
            case SaveKeys.reviewBuildPrompt:
            case SaveKeys.taskSkipCount:
            case SaveKeys.taskGenGoalRewardType:
                
            case SaveKeys.DBInvestmentQty:
            case SaveKeys.DBInvestmentOfflineLevel:
                
            case SaveKeys.EraCurrent:

            case SaveKeys.emailAdCount:
            case SaveKeys.roomChanged:
            case SaveKeys.exchangeFirstOpen:

            case SaveKeys.achvUnlocked:
            case SaveKeys.achvTierUnlocked:
            case SaveKeys.achvAlertOn:
                
            case SaveKeys.buffTurboMinerMod:
            case SaveKeys.mainSeed:
            case SaveKeys.lastPlayedBundleCode:
            case SaveKeys.timeTravelPrompts:
            case SaveKeys.FastModeBoxes:
            case SaveKeys.timeTravelUnlocks:
                case SaveKeys.timeTravelLastUnlocked:
                return SaveKeyType.Integer;
            #endregion
            #region Integer Bool
            case SaveKeys.firstPlay:
            case SaveKeys.SoundMuted:
            case SaveKeys.MusicMuted:
            case SaveKeys.dailySpin:
            case SaveKeys.randomEventUp:
            case SaveKeys.cardVideoPrompt:
            case SaveKeys.freeStuffFacebook:
            case SaveKeys.freeStuffTwitter:
            case SaveKeys.freeStuffLearnBitcoin:
            case SaveKeys.freeStuffInviteFriends:
            case SaveKeys.freeStuffEnablePush:
            case SaveKeys.freeStuffBannerAds:
            case SaveKeys.settingNotifications:
            case SaveKeys.firstResetWithBonus:
            case SaveKeys.IAPHbDoubler:
            case SaveKeys.IAPCoinDoubler:
            case SaveKeys.settingsEmailRewards:
            case SaveKeys.settingRemoteNotifications:
            case SaveKeys.taskBadgeVisible:
            case SaveKeys.emailPushPrompt:
            case SaveKeys.emailInvitePrompt:
            case SaveKeys.reviewPromptToday:
            case SaveKeys.IAPCat:
            case SaveKeys.firstAchievementClick:            
            case SaveKeys.firstCreditsClick:
            case SaveKeys.firstStoreClick:
            case SaveKeys.firstHelpLastPage:
            case SaveKeys.firstRandomEventCard:
            case SaveKeys.IAPAutoMinerEnabled:
            case SaveKeys.DBUpgradeActive:
            case SaveKeys.DBUpgradeUnlocked:
            case SaveKeys.DBUpgradeHidden:
            case SaveKeys.firstTimeTravel:
            case SaveKeys.freeStuffRedditSub:
            case SaveKeys.firstOpenReinvest:
            case SaveKeys.timeTravelUnlocked:
            case SaveKeys.resetLeaderboardSynced:
            case SaveKeys.hintReinvestProgress:
            case SaveKeys.firstHbCheatCheck:
            case SaveKeys.firstReinvestUnlock:
            case SaveKeys.syncAchievementDisabled:
            case SaveKeys.freeStuffCoinbaseWallet:
            case SaveKeys.timeTravelUnlockPrompt:
            case SaveKeys.timeTravelMigrationMultipleEras:

            case SaveKeys.timeTravelPrehistoricUnlocked:
            case SaveKeys.timeTravelFuturetopiaUnlocked:

            case SaveKeys.IAPOfflinePerm1:
            case SaveKeys.IAPOfflinePerm2:
            case SaveKeys.IAPOfflinePerm3:
            case SaveKeys.DBUpgradeActiveEra:

            case SaveKeys.firstEventSnow:

            case SaveKeys.eventNewItems:

            case SaveKeys.DBUpgradeHiddenEra:

                return SaveKeyType.Integer;
            #endregion
            #region Skip
            case SaveKeys.charName:
            case SaveKeys.ValidateREC:
            case SaveKeys.ValidatePID:
            case SaveKeys.ValidateTID:
            case SaveKeys.ValidateSKU:

            case SaveKeys.cloudLastRestoreUptime:
            case SaveKeys.cloudLastSlotUsed:
            case SaveKeys.cloudLastSlotSwitch:
            case SaveKeys.cloudSaveDate:
            case SaveKeys.cloudSaveError:
            case SaveKeys.cloudSaveLastAttempt:
            case SaveKeys.cloudInstallID:

                return SaveKeyType.Skip;
            #endregion
            #region obsolete
            
            // obsolete
            case SaveKeys.currentLevel:
            case SaveKeys.currentLevelSeconds:
            case SaveKeys.taskTotalStages:
                
            case SaveKeys.charOtherType:
            case SaveKeys.charFaceType:
            case SaveKeys.charFaceColor:

            case SaveKeys.none: // keep here!

            case SaveKeys.premiumVideoMax:

            case SaveKeys.freeStuffPushPrompt:
            case SaveKeys.freeStuffInvitePrompt:

            case SaveKeys.firstEmailReward:
            case SaveKeys.taskSkipDisabled:     
            case SaveKeys.hbLastReboot:
            case SaveKeys.lastRebootDate:
                return SaveKeyType.Skip;
            #endregion
            #region Server/End of day sync
            // These are saved upon night status change begin/end
            // They must be updated when logging in
            // Must only be modified when EndDay is done
            case SaveKeys.lastPause:
            case SaveKeys.lastPauseDate:
            case SaveKeys.hbMidnight:
            case SaveKeys.hbStarted:
            case SaveKeys.hbStartedDate:
            case SaveKeys.lastServerDate:
            case SaveKeys.hbServerDate:
                return SaveKeyType.Skip;
                    #endregion
            default:
                D.LogE ("GetSaveKeyType unhandled key {0}", sk);
                return SaveKeyType.Unknown;
        }

    }
    





    /// <summary>
    /// The cloud routines act on Integer, Float, String, Encrypted and Skip; any other value is
    /// skipped with a warning.
    /// </summary>
    public enum SaveKeyType : int
    {
        Integer,
        BigInteger,
        Double,
        Float,
        String,
        Encrypted,
        Skip,
        Unknown
    }
    #endregion






    #region Cloud Stuff

    /// <summary>
    /// Rotates through slots 1 to 3, moving on at most once per call when at least an hour has
    /// passed since the last switch. For example, with slot 3 and a switch 90 minutes ago, the
    /// result is slot 1, and the switch time is reset to now. The slot is joined with a per-install
    /// id so that different installs use different names.
    /// </summary>
    public static string CloudGetSaveSlotName(bool bManual)
    {
        int nSlot = Load(SaveKeys.cloudLastSlotUsed, 1);
        long lastSwitch = Load(SaveKeys.cloudLastSlotSwitch, 0L);
        // Zero means no switch time was ever stored; starting the clock now means the first call
        // keeps the stored slot (1 by default).
        if (lastSwitch == 0L)
        {
            // ToBinary keeps the DateTime's Kind, so FromBinary below restores a local time that
            // can be compared with DateTime.Now.
            lastSwitch = DateTime.Now.ToBinary();
            Save(SaveKeys.cloudLastSlotSwitch, lastSwitch);
        }

        DateTime switchDate = DateTime.FromBinary(lastSwitch);
        TimeSpan timeSinceSwitch = DateTime.Now.Subtract(switchDate);

        D.LogD("Time Elapsed since last slot switch {0} Current Slot {1}", timeSinceSwitch, nSlot);
        // switch every hour
        if (timeSinceSwitch.TotalHours >= 1)
        {
            nSlot++;
            if (nSlot > 3)
                nSlot = 1;

            D.LogD("Switching Slots to {0}", nSlot);
            Save(SaveKeys.cloudLastSlotUsed, nSlot);
            Save(SaveKeys.cloudLastSlotSwitch, DateTime.Now.ToBinary());
        }


        int installID = Load(SaveKeys.cloudInstallID, 0);
        // Zero means no id has been stored yet; Random.Range with int bounds excludes the maximum,
        // so the id is 1 to 9998 and never 0.
        if (installID == 0)
        {
            // generate a new ID just for this install
            installID = UnityEngine.Random.Range(1, 9999);
            Save(SaveKeys.cloudInstallID, installID);
        }

        return string.Format("{0}{1}_{2}", _CloudSavePrefix, nSlot, installID);

    }

    /// <summary>
    /// Builds the backup in a fixed order: every era with every key (database keys built with dbID
    /// -1), then each database row with dbID set to that row. OnCloudDataLoaded repeats this order
    /// so that each key string it looks up matches one written here.
    /// </summary>
    public static byte[] CloudCreateSave()
    {
        // add all values from playerprefs to an array and encode as json string
		Dictionary<string, string> ht = new Dictionary<string, string>();

        // Keys are built with this value until the row loops assign real ids.
        dbID = -1;// reset
        foreach(GameEra era in Enum.GetValues(typeof(GameEra)))
        {
            // Era none would resolve to the current era and repeat one of the real eras, so only
            // concrete eras are walked.
            if (era == GameEra.none || era == GameEra.last)
                continue;
            
            foreach (SaveKeys sk in Enum.GetValues(typeof(SaveKeys)))
            {
                CloudItemAdd (sk, ht, era);
            }
        }
        // Save data from database(investments)
        foreach(var row in GoogleFu.DB_Investments.Instance.Rows)
        {
            // Has to be set before the CloudItemAdd calls, because GetKeyString reads it to build
            // each row's keys.
            dbID = row._id;

            CloudItemAdd (SaveKeys.DBInvestmentQty, ht, GameEra.Modern);
            CloudItemAdd (SaveKeys.DBInvestmentOfflineLevel, ht, GameEra.Modern);
            CloudItemAdd (SaveKeys.DBInvestmentPrice, ht, GameEra.Modern);
        }

        // Save data from database(Room Upgrades)
        foreach(var row in GoogleFu.DB_RoomUpgrades.Instance.Rows)
        {
            dbID = row._id;

            // Unlocked state is not per era, so it is saved once per row on the Modern pass.
            CloudItemAdd (SaveKeys.DBUpgradeUnlocked, ht, GameEra.Modern);

            // time travel upgrades have level -500 and below
            if (row._level <= -500)
            {
                // For these rows, active and hidden flags are stored separately for every era,
                // Modern included.
                foreach (GameEra era in Enum.GetValues(typeof(GameEra)))
                {
                    if (era == GameEra.none || era == GameEra.last)
                        continue;
                
                    CloudItemAdd (SaveKeys.DBUpgradeActiveEra, ht, era);
                    CloudItemAdd (SaveKeys.DBUpgradeHiddenEra, ht, era);
                }
            }
            else
            {
                // Other upgrades keep one active and hidden value shared across eras.
                CloudItemAdd (SaveKeys.DBUpgradeActive, ht, GameEra.Modern);
                CloudItemAdd (SaveKeys.DBUpgradeHidden, ht, GameEra.Modern);
            }
        }

        // Save data from database(Achievements)
        foreach(var row in GoogleFu.DB_Achievements.Instance.Rows)
        {
            dbID = row._id;

            CloudItemAdd (SaveKeys.achvUnlocked, ht, GameEra.Modern);
            CloudItemAdd (SaveKeys.achvTierUnlocked, ht, GameEra.Modern);
            CloudItemAdd (SaveKeys.achvAlertOn, ht, GameEra.Modern);
        }

        // Every value in the dictionary is a string, so the JSON is a flat object mapping key
        // strings to string values.
        string json = MyMiniJSON.JSON.jsonEncode (ht);
        return Encoding.UTF8.GetBytes (json);
    }

    /// <summary>
    /// Writes one backed-up value into PlayerPrefs; it mirrors CloudItemAdd's era filter and type
    /// mapping so the same key strings are looked up.
    /// </summary>
    static void CloudItemLoad(Hashtable ht, SaveKeys sk, GameEra eraLoad)
    {
        string sKey = GetKeyString(sk, eraLoad);
        if(eraLoad != GameEra.Modern && !IsKeyEraSpecific(sk))
        {
            return;
        }
        var skType = GetSaveKeyType (sk);
        if(skType == SaveKeyType.Skip)
        {
            return;
        }

        // Hashtable returns null for a missing key, so a value absent from the backup leaves the
        // current PlayerPrefs value untouched rather than deleting it.
        string sVal = ht [sKey] as string;
        if (sVal == null)
        {
            if (Application.isEditor)
            {
                D.LogW ("CloudLoadItem null key {0} ({1})", sk, sKey);
            }
            return;
        }

        int nVal = 0;
        long lVal = 0;
        float fVal = 0;
        switch (skType)
        {
            #region Encrypted
            // Encrypted values go back through PanelMain's encrypted store: currentHyperbit as a
            // long and premiumSpinOwned as an int. Text that does not parse is ignored.
            case SaveKeyType.Encrypted:
                switch (sk)
                {
                    case SaveKeys.currentHyperbit:
                        if (Int64.TryParse (sVal, out lVal))
                        {
                            PanelMain.Instance.SettingSavePrefsEnc (SaveKeys.currentHyperbit, lVal);
                        }
                        break;
                    case SaveKeys.premiumSpinOwned:
                        if (int.TryParse (sVal, out nVal))
                        {
                            PanelMain.Instance.SettingSavePrefsEnc (SaveKeys.premiumSpinOwned, nVal);
                        }
                        break;
                }
                break;
            #endregion
            #region String/Float/Integer
            // Written back verbatim, so Base64-encoded longs, doubles and BigIntegers decode
            // exactly as before.
            case SaveKeyType.String:
                PlayerPrefs.SetString (sKey, sVal);
                break;

            // A float or int that fails to parse is skipped, and the existing value stays.
            case SaveKeyType.Float:
                if (float.TryParse (sVal, out fVal))
                {
                    PlayerPrefs.SetFloat (sKey, fVal);
                }

                break;
            case SaveKeyType.Integer:
                // Save data from database
                if (int.TryParse (sVal, out nVal))
                {
                    PlayerPrefs.SetInt (sKey, nVal);
                }

                break;
            #endregion
            default:
                D.LogW ("CloudAdd unhandled SaveKeyType {0}, skipping", skType);
                return;
        }
    }

    /// <summary>
    /// Stores the current uptime in seconds as the reference point for the next
    /// CloudRestoreTimerCheck.
    /// </summary>
    public static void CloudRestoreTimerReset()
    {
        long upTime = PanelMain.Instance.GetUpTimeSeconds();
        Save(SaveKeys.cloudLastRestoreUptime, upTime);        
    }
    /// <summary>
    /// Returns true when a restore is allowed. Restores are allowed when no restore time was stored
    /// (0), or when at least HoursPerCloudRestore hours of uptime have passed since the last one.
    /// For example, with 2 hours (7200 s), a last uptime of 1000 and a current uptime of 4600, 3600
    /// s have passed, so a popup shows one hour left and the method returns false.
    /// </summary>
    public static bool CloudRestoreTimerCheck()
    {
        long lastUptime = Load(SaveKeys.cloudLastRestoreUptime, 0L);
        long secondsPassed = PanelMain.Instance.GetUpTimeSeconds() - lastUptime;
        D.LogD("Seconds Passed: {0}", secondsPassed);
        // An uptime lower than the stored one resets the reference; because lastUptime is still
        // the old positive value, the check below then blocks with the full wait.
        if (secondsPassed < 0)
        {
            // probably reboot so just reset timer
            CloudRestoreTimerReset();
            secondsPassed = 0;
        }
        long checkSeconds = 3600 * GameVars.HoursPerCloudRestore;
        if (lastUptime > 0 && secondsPassed < checkSeconds)
        {
            string sErrorMsg;
            // In debug mode the popup still reports the numbers, but the restore goes ahead.
            if (GameVars.Instance.DebugMode || GameVars.Instance.DebugMenu)
            {
                sErrorMsg = string.Format("Debug mode is skipping restore timer check.\n\n(Seconds Passed: {0} < {1})", secondsPassed, checkSeconds);
                PopupWindow.Instance.Show(PopupWindowStyle.Phone, string.Empty, sErrorMsg, string.Empty, string.Empty, "OK!", string.Empty, null);
                return true;
            }

            // The remaining wait is the full interval minus the seconds already passed.
            TimeSpan diff = TimeSpan.FromSeconds(checkSeconds - secondsPassed);

            sErrorMsg = string.Format("It's too soon since your last restore.\n\nPlease try again in:\n{0}", QuameFen.TimeSpanString(diff));
            PopupWindow.Instance.Show(PopupWindowStyle.Phone, string.Empty, sErrorMsg, string.Empty, string.Empty, "OK!", string.Empty, null);
            return false;

        }
        return true;
    }

    /// <summary>
    /// Restores a cloud JSON blob into PlayerPrefs, then reloads game state. aDone gets null on
    /// success, after the reloads, or an error message on failure.
    /// </summary>
    public static void OnCloudDataLoaded(byte[] data, Action<string> aDone)
    {
        // Any exception, including a null data argument or a failure in a reload step after keys
        // were written, is reported and its message passed to aDone; values already written stay
        // in PlayerPrefs.
        try
        {
            D.LogD("OnCloudDataLoaded size {0}", data.Length);
            string jsonString = Encoding.UTF8.GetString(data);
            var ht = MyMiniJSON.JSON.jsonDecode(jsonString) as Hashtable;
            // jsonDecode yields a Hashtable only for a JSON object, so invalid text or a top-level
            // array or value ends the restore here before anything is written.
            if (ht == null)
            {
                // report error
                aDone.Invoke("Invalid or corrupt data returned from cloud: 1");
                Debug.LogError("OnCloudDataLoaded : Couldn't cast/load json hashtable");
                return;
            }

            string str = "JSON: ";
            foreach (DictionaryEntry d in ht)
            {
                str += string.Format("{0} = {1}, ", d.Key, d.Value);
            }

            // Runs before any restored value is written.
            PanelMain.Instance.TimeTravelReset();
                                                                       
            // Matches CloudCreateSave, so the generic pass builds database keys with -1 here as it
            // did there.
            dbID = -1;// reset

            foreach (GameEra era in Enum.GetValues(typeof(GameEra)))
            {
                if (era == GameEra.none || era == GameEra.last)
                    continue;

                D.LogD("OnCloudDataLoaded Load Era: {0}", era);
                foreach (SaveKeys sk in Enum.GetValues(typeof(SaveKeys)))
                {
                    CloudItemLoad (ht, sk, era);
                }
            }


            // Each row sets dbID before its loads, with the same keys and eras in the same order
            // as CloudCreateSave, so that each lookup matches a key string written in the backup.
            foreach (var row in GoogleFu.DB_Investments.Instance.Rows)
            {
                dbID = row._id;

                CloudItemLoad (ht, SaveKeys.DBInvestmentQty, GameEra.Modern);
                CloudItemLoad (ht, SaveKeys.DBInvestmentOfflineLevel, GameEra.Modern);
                CloudItemLoad (ht, SaveKeys.DBInvestmentPrice, GameEra.Modern);

            }
            foreach (var row in GoogleFu.DB_RoomUpgrades.Instance.Rows)
            {
                dbID = row._id;

                CloudItemLoad (ht, SaveKeys.DBUpgradeUnlocked, GameEra.Modern);

                if (row._level <= -500)
                {
                    foreach (GameEra era in Enum.GetValues(typeof(GameEra)))
                    {
                        if (era == GameEra.none || era == GameEra.last)
                            continue;

                        CloudItemLoad (ht, SaveKeys.DBUpgradeActiveEra, era);
                        CloudItemLoad (ht, SaveKeys.DBUpgradeHiddenEra, era);
                    }
                }
                else
                {
                    CloudItemLoad (ht, SaveKeys.DBUpgradeActive, GameEra.Modern);
                    CloudItemLoad (ht, SaveKeys.DBUpgradeHidden, GameEra.Modern);
                }
            }
            foreach (var row in GoogleFu.DB_Achievements.Instance.Rows)
            {
                dbID = row._id;

                CloudItemLoad (ht, SaveKeys.achvUnlocked, GameEra.Modern);
                CloudItemLoad (ht, SaveKeys.achvTierUnlocked, GameEra.Modern);
                CloudItemLoad (ht, SaveKeys.achvAlertOn, GameEra.Modern);
            }

            // Reset right after all keys are written, so the next CloudRestoreTimerCheck counts
            // from this restore.
            CloudRestoreTimerReset();

            // These calls run only after every key has been written. aDone(null) comes after them,
            // so a caller sees success only once they have all returned.
            PanelMain.Instance.BuffPassiveDone();
            EraManager.Instance.ReloadEra(false, true);
            Avatar.Instance.ReloadAvatar();

            // daily caps need special init
            PanelMain.Instance.DailyCapInit();

            PanelMain.Instance.TimeTravelCheckAutoUnlock();
            PanelMain.Instance.TimeTravelCheckMigratePreMultipleEras();

            // restore ok
            aDone.Invoke(null);
        }
        catch(Exception ex)
        {
            Bugsnag.Notify(ex);
            D.LogD("OnCloudDataLoaded Exception: {0}", ex.Message);
            aDone.Invoke(ex.Message);
        }
    }
    #endregion
}
